// Part of the stand-in for the maker's library (Velvario.MPPPCL): writes an MPPFile as Microsoft Project XML (MSPDI).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

// (A file that was read keeps its elements; only values that changed or were computed are written over them.)
namespace Velvario.MPPPCL.Mpp
{
    internal static class MspdiWriter
    {
        static readonly XNamespace Ns = MspdiFields.Ns;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static XElement Write(MPPFile file)
        {
            XElement root = file.SourceRoot != null ? new XElement(file.SourceRoot) : new XElement(Ns + "Project");
            WriteProject(file, root);

            List<XElement> calendars = new List<XElement>();
            foreach (MPXCalendar cal in file.Calendars)
            {
                MspdiSource source;
                calendars.Add(file.Sources.TryGetValue(cal, out source) && source.Element != null ? new XElement(source.Element) : CalendarElement(cal));
            }
            ReplaceList(root, "Calendars", calendars);

            List<XElement> tasks = new List<XElement>();
            HashSet<Task> written = new HashSet<Task>(ReferenceComparer<Task>.Instance);
            foreach (Task t in file.AllTasks)
            {
                if (!written.Add(t)) continue;
                tasks.Add(TaskElement(file, t));
            }
            ReplaceList(root, "Tasks", tasks);

            List<XElement> resources = new List<XElement>();
            foreach (Resource r in file.AllResources)
            {
                resources.Add(ResourceElement(file, r));
            }
            ReplaceList(root, "Resources", resources);

            List<XElement> assignments = new List<XElement>();
            foreach (ResourceAssignment ra in file.AllResourceAssignments)
            {
                if (ra.Task != null && written.Contains(ra.Task)) assignments.Add(AssignmentElement(file, ra));
            }
            ReplaceList(root, "Assignments", assignments);
            return root;
        }

        // ---- element helpers ----

        // Sets (text), removes (null) or adds a child in its place of the sequence.
        static void SetChild(XElement parent, string name, string text, string[] order)
        {
            XElement child = parent.Element(Ns + name);
            if (text == null)
            {
                if (child != null) child.Remove();
                return;
            }
            if (child != null)
            {
                child.Value = text;
                return;
            }
            InsertOrdered(parent, new XElement(Ns + name, text), order);
        }

        // Adds an element before the first child that comes later in the sequence (after the others of its name).
        static void InsertOrdered(XElement parent, XElement element, string[] order)
        {
            int index = Array.IndexOf(order, element.Name.LocalName);
            foreach (XElement c in parent.Elements())
            {
                int i = Array.IndexOf(order, c.Name.LocalName);
                if (i > index && index >= 0)
                {
                    c.AddBeforeSelf(element);
                    return;
                }
            }
            parent.Add(element);
        }

        static string[] Order(MspdiField[] fields)
        {
            string[] order = new string[fields.Length];
            for (int i = 0; i < fields.Length; i++) order[i] = fields[i].Xml;
            return order;
        }

        static readonly string[] TaskOrder = Order(MspdiFields.TaskFields);
        static readonly string[] ResourceOrder = Order(MspdiFields.ResourceFields);
        static readonly string[] AssignmentOrder = Order(MspdiFields.AssignmentFields);
        static readonly string[] BaselineOrder = Order(MspdiFields.BaselineFields);
        static readonly string[] LinkOrder = { "PredecessorUID", "Type", "CrossProject", "CrossProjectName", "LinkLag", "LagFormat" };

        static void ReplaceList(XElement root, string name, List<XElement> items)
        {
            XElement list = root.Element(Ns + name);
            if (list == null)
            {
                if (items.Count == 0) return;
                list = new XElement(Ns + name);
                InsertOrdered(root, list, MspdiFields.ProjectOrder);
            }
            list.RemoveNodes();
            foreach (XElement item in items) list.Add(item);
        }

        // Writes the table's fields whose values changed since reading (all set fields of an item made in memory).
        static void PatchFields(MPPFile file, object item, XElement e, MspdiField[] fields, string[] order, MspdiSource source)
        {
            foreach (MspdiField f in fields)
            {
                if (f.Info == null) continue;
                object current = f.Info.GetValue(item, null);
                object old;
                if (source != null && source.Values.TryGetValue(f.Property, out old) && Equals(old, current))
                {
                    continue;
                }
                if (source == null && (current == null || (current is string && ((string)current).Length == 0)))
                {
                    continue;
                }
                bool ok;
                string text = MspdiFields.Format(file, f.Kind, current, out ok);
                if (!ok) continue;
                SetChild(e, f.Xml, text, order);
                MPPDuration d = current as MPPDuration;
                if (f.OwnsFormat && d != null)
                {
                    SetChild(e, f.FormatXml, MspdiFields.DurationFormatCode(d).ToString(Inv), order);
                }
            }
        }

        static bool Changed(MspdiSource source, string key, object current)
        {
            object old;
            if (source == null)
            {
                return true;
            }
            return !source.Values.TryGetValue(key, out old) || !Equals(old, current);
        }

        static void PatchNotes(MspdiSource source, XElement e, string notesText, string notes, string[] order)
        {
            string text = null;
            if (Changed(source, "NotesText", notesText))
            {
                text = notesText;
            }
            else if (Changed(source, "Notes", notes))
            {
                text = MPPFile.NotesText(notes);
            }
            else
            {
                return;
            }
            SetChild(e, "Notes", string.IsNullOrEmpty(text) ? null : text, order);
        }

        // ---- project ----

        // The project's values as element texts (null: not written).
        internal static Dictionary<string, string> ProjectTexts(MPPFile file)
        {
            Dictionary<string, string> v = new Dictionary<string, string>();
            ProjectHeader h = file.ProjectHeader;
            v["Title"] = h.ProjectTab;
            v["Subject"] = Empty(h.Subject);
            v["Category"] = Empty(h.Category);
            v["Company"] = Empty(h.Company);
            v["Manager"] = Empty(h.Manager);
            v["Author"] = Empty(h.Author);
            v["CreationDate"] = Date(h.DateCreated);
            v["LastSaved"] = Date(h.DateLastUpdated);
            v["ScheduleFromStart"] = MspdiFields.FormatBool(h.StartSoon);
            v["StartDate"] = Date(h.StartDate);
            v["FinishDate"] = Date(h.FinishDate);
            v["FYStartDate"] = h.FiscalYear.ToString(Inv);
            CurrencySettings cs = file.CurrencySettings;
            v["CurrencyDigits"] = cs.CurrencyDigits.ToString(Inv);
            v["CurrencySymbol"] = cs.CurrencySymbol;
            v["CurrencyCode"] = Empty(cs.getCurrencyName());
            v["CurrencySymbolPosition"] = cs.SymbolPosition.ToString(Inv);
            MPXCalendar cal = null;
            foreach (MPXCalendar c in file.Calendars)
            {
                if (c.Name == h.Calendar && c.BaseCalendar == null) { cal = c; break; }
            }
            v["CalendarUID"] = cal == null ? null : cal.UniqueID.ToString(Inv);
            v["DefaultStartTime"] = MspdiFields.FormatTime(file.DateTimeSettings.DefaultStartTimeAsDate);
            v["DefaultFinishTime"] = MspdiFields.FormatTime(file.DateTimeSettings.DefaultEndTimeAsDate);
            v["MinutesPerDay"] = ((int)Math.Round(file.MinutesPerDay)).ToString(Inv);
            v["MinutesPerWeek"] = ((int)Math.Round(file.MinutesPerWeek)).ToString(Inv);
            v["DaysPerMonth"] = file.DaysPerMonth.ToString(Inv);
            DefaultSettings ds = file.DefaultSettings;
            v["DefaultStandardRate"] = ds.setDefaultStandardRate == null ? null : MspdiFields.FormatDecimal((decimal)ds.setDefaultStandardRate.Amount);
            v["DefaultOvertimeRate"] = ds.setDefaultOvertimeRate == null ? null : MspdiFields.FormatDecimal((decimal)ds.setDefaultOvertimeRate.Amount);
            int durationUnits = file.Options != null && file.Options.Schedule != null ? file.Options.Schedule.DurationTypeUnits : ds.setDefaultDurationUnits;
            int workUnits = file.Options != null && file.Options.Schedule != null ? file.Options.Schedule.WorkTypeUnits : ds.setDefaultWorkUnits;
            v["DurationFormat"] = (3 + 2 * Math.Max(0, Math.Min(4, durationUnits))).ToString(Inv);
            v["WorkFormat"] = (1 + Math.Max(0, Math.Min(4, workUnits))).ToString(Inv);
            v["SplitsInProgressTasks"] = MspdiFields.FormatBool(ds.setSplitInProgressTasks);
            v["TaskUpdatesResource"] = MspdiFields.FormatBool(ds.setUpdatingTaskStatusUpdatesResourceStatus);
            v["WeekStartDay"] = h.WeekStartDay.ToString(Inv);
            v["StatusDate"] = Date(h.DateStatus);
            return v;
        }

        static string Empty(string s)
        {
            return string.IsNullOrEmpty(s) ? null : s;
        }

        static string Date(DateTime d)
        {
            return MspdiFields.IsNoDate(d) ? null : MspdiFields.FormatDate(d);
        }

        static void WriteProject(MPPFile file, XElement root)
        {
            Dictionary<string, string> now = ProjectTexts(file);
            Dictionary<string, string> before = file.ProjectTextsAsRead;
            if (file.SourceRoot == null)
            {
                SetChild(root, "SaveVersion", "14", MspdiFields.ProjectOrder);
                SetChild(root, "Name", Empty(file.Project), MspdiFields.ProjectOrder);
            }
            foreach (KeyValuePair<string, string> pair in now)
            {
                string old;
                if (before != null && before.TryGetValue(pair.Key, out old) && old == pair.Value)
                {
                    continue;
                }
                SetChild(root, pair.Key, pair.Value, MspdiFields.ProjectOrder);
            }
            WriteCustomFieldDefinitions(file, root);
        }

        // Definitions of custom fields that have an alias but none in the file yet.
        static void WriteCustomFieldDefinitions(MPPFile file, XElement root)
        {
            List<CustomField> fields = new List<CustomField>();
            foreach (object o in file.Task_Custom_Fields.Values) fields.Add((CustomField)o);
            foreach (object o in file.Resource_Custom_Fields.Values) fields.Add((CustomField)o);
            XElement list = root.Element(Ns + "ExtendedAttributes");
            foreach (CustomField field in fields)
            {
                if (field.FieldID == 0 || string.IsNullOrEmpty(field.FieldName)) continue;
                XElement found = null;
                if (list != null)
                {
                    foreach (XElement ea in list.Elements(Ns + "ExtendedAttribute"))
                    {
                        if (MspdiFields.ParseInt(MspdiFields.Text(ea, "FieldID")) == field.FieldID) { found = ea; break; }
                    }
                }
                if (found != null)
                {
                    if ((MspdiFields.Text(found, "Alias") ?? "") != (field.Name ?? ""))
                    {
                        SetChild(found, "Alias", Empty(field.Name), new[] { "FieldID", "FieldName", "Alias" });
                    }
                    continue;
                }
                if (list == null)
                {
                    list = new XElement(Ns + "ExtendedAttributes");
                    InsertOrdered(root, list, MspdiFields.ProjectOrder);
                }
                XElement def = new XElement(Ns + "ExtendedAttribute",
                    new XElement(Ns + "FieldID", field.FieldID.ToString(Inv)),
                    new XElement(Ns + "FieldName", field.FieldName));
                if (!string.IsNullOrEmpty(field.Name)) def.Add(new XElement(Ns + "Alias", field.Name));
                list.Add(def);
            }
        }

        // ---- calendars made in memory ----

        static XElement CalendarElement(MPXCalendar cal)
        {
            XElement e = new XElement(Ns + "Calendar",
                new XElement(Ns + "UID", cal.UniqueID.ToString(Inv)),
                new XElement(Ns + "Name", cal.Name ?? ""),
                new XElement(Ns + "IsBaseCalendar", MspdiFields.FormatBool(cal.BaseCalendar == null)),
                new XElement(Ns + "BaseCalendarUID", (cal.BaseCalendar == null ? -1 : cal.BaseCalendar.UniqueID).ToString(Inv)));
            XElement days = new XElement(Ns + "WeekDays");
            for (int day = 1; day <= 7; day++)
            {
                List<TimeSpan[]> intervals = cal.DayIntervals(day);
                days.Add(new XElement(Ns + "WeekDay",
                    new XElement(Ns + "DayType", day.ToString(Inv)),
                    new XElement(Ns + "DayWorking", MspdiFields.FormatBool(intervals.Count > 0)),
                    WorkingTimes(intervals)));
            }
            e.Add(days);
            if (cal.CalendarExceptions != null && cal.CalendarExceptions.Count > 0)
            {
                XElement exceptions = new XElement(Ns + "Exceptions");
                foreach (MPXCalendarException ex in cal.CalendarExceptions.Values)
                {
                    exceptions.Add(new XElement(Ns + "Exception",
                        new XElement(Ns + "EnteredByOccurrences", "0"),
                        new XElement(Ns + "TimePeriod",
                            new XElement(Ns + "FromDate", MspdiFields.FormatDate(ex.FromDate)),
                            new XElement(Ns + "ToDate", MspdiFields.FormatDate(ex.ToDate))),
                        new XElement(Ns + "Occurrences", "1"),
                        new XElement(Ns + "Name", ""),
                        new XElement(Ns + "Type", "1"),
                        new XElement(Ns + "DayWorking", MspdiFields.FormatBool(ex.IsWorking)),
                        ex.IsWorking ? WorkingTimes(ex.Intervals) : null));
                }
                e.Add(exceptions);
            }
            return e;
        }

        static XElement WorkingTimes(List<TimeSpan[]> intervals)
        {
            if (intervals.Count == 0)
            {
                return null;
            }
            XElement times = new XElement(Ns + "WorkingTimes");
            foreach (TimeSpan[] t in intervals)
            {
                times.Add(new XElement(Ns + "WorkingTime",
                    new XElement(Ns + "FromTime", Time(t[0])),
                    new XElement(Ns + "ToTime", Time(t[1]))));
            }
            return times;
        }

        static string Time(TimeSpan t)
        {
            return t >= TimeSpan.FromDays(1) ? "00:00:00" : t.ToString(@"hh\:mm\:ss", Inv);
        }

        // ---- tasks ----

        static XElement TaskElement(MPPFile file, Task t)
        {
            MspdiSource source;
            file.Sources.TryGetValue(t, out source);
            XElement e = source != null ? new XElement(source.Element) : new XElement(Ns + "Task");
            PatchFields(file, t, e, MspdiFields.TaskFields, TaskOrder, source);
            if (Changed(source, "TaskCalendar", t.TaskCalendar) && (source != null || t.TaskCalendar != null))
            {
                SetChild(e, "CalendarUID", (t.TaskCalendar == null ? -1 : t.TaskCalendar.UniqueID).ToString(Inv), TaskOrder);
            }
            PatchNotes(source, e, t.NotesText, t.Notes, TaskOrder);
            if (Changed(source, "ExternalProjectPath", t.ExternalProjectPath) && !string.IsNullOrEmpty(t.ExternalProjectPath))
            {
                SetChild(e, "ExternalTaskProject", t.ExternalProjectPath + "\\" + t.ExternalTask_ID.ToString(Inv), TaskOrder);
            }
            if (Changed(source, "SubPrjInfo", t.SubPrjInfo) && t.SubPrjInfo != null && !string.IsNullOrEmpty(t.SubPrjInfo.mSubprojectPath))
            {
                SetChild(e, "SubprojectName", t.SubPrjInfo.mSubprojectPath, TaskOrder);
            }
            WriteLinks(file, t, e, source);
            WriteExtendedAttributes(file, t, e, source, file.Task_Custom_Fields, TaskOrder);
            WriteBaselines(file, t, e, source, 10, TaskOrder);
            return e;
        }

        // "uid:type:lag:format;" of the task's predecessors (lag in tenths of a minute or percent).
        internal static string LinkSignature(MPPFile file, Task t)
        {
            StringBuilder sb = new StringBuilder();
            if (t.Predecessors != null)
            {
                foreach (MPPRelation rel in t.Predecessors)
                {
                    sb.Append(RelationSignature(rel)).Append(';');
                }
            }
            return sb.ToString();
        }

        static string RelationSignature(MPPRelation rel)
        {
            long lag = rel.Duration == null ? 0 : (long)Math.Round(rel.Duration.Minutes * 10);
            int format = rel.Duration == null ? 7 : MspdiFields.DurationFormatCode(rel.Duration);
            return (rel.RelTask == null ? -1 : rel.RelTask.UniqueID).ToString(Inv) + ":" + ((int)rel.Type).ToString(Inv) + ":"
                + lag.ToString(Inv) + ":" + format.ToString(Inv);
        }

        static string ElementSignature(XElement link)
        {
            int format = MspdiFields.ParseInt(MspdiFields.Text(link, "LagFormat")) ?? 7;
            if (format >= 35) format -= 32;
            return (MspdiFields.ParseInt(MspdiFields.Text(link, "PredecessorUID")) ?? -1).ToString(Inv) + ":"
                + (MspdiFields.ParseInt(MspdiFields.Text(link, "Type")) ?? 1).ToString(Inv) + ":"
                + (MspdiFields.ParseInt(MspdiFields.Text(link, "LinkLag")) ?? 0).ToString(Inv) + ":" + format.ToString(Inv);
        }

        static void WriteLinks(MPPFile file, Task t, XElement e, MspdiSource source)
        {
            if (source != null && source.LinkSignature == LinkSignature(file, t))
            {
                return;
            }
            foreach (XElement old in new List<XElement>(e.Elements(Ns + "PredecessorLink")))
            {
                old.Remove();
            }
            if (t.Predecessors == null)
            {
                return;
            }
            foreach (MPPRelation rel in t.Predecessors)
            {
                if (rel.RelTask == null) continue;
                XElement original;
                if (source != null && source.Links != null && source.Links.TryGetValue(rel, out original) && ElementSignature(original) == RelationSignature(rel))
                {
                    InsertOrdered(e, new XElement(original), TaskOrder);
                    continue;
                }
                XElement link = new XElement(Ns + "PredecessorLink");
                SetChild(link, "PredecessorUID", rel.RelTask.UniqueID.ToString(Inv), LinkOrder);
                SetChild(link, "Type", ((int)rel.Type).ToString(Inv), LinkOrder);
                SetChild(link, "CrossProject", "0", LinkOrder);
                SetChild(link, "LinkLag", rel.Duration == null ? "0" : ((long)Math.Round(rel.Duration.Minutes * 10)).ToString(Inv), LinkOrder);
                SetChild(link, "LagFormat", (rel.Duration == null ? 7 : MspdiFields.DurationFormatCode(rel.Duration)).ToString(Inv), LinkOrder);
                InsertOrdered(e, link, TaskOrder);
            }
        }

        // Custom field values of the fields the file defines (ExtendedAttribute with FieldID and Value).
        static void WriteExtendedAttributes(MPPFile file, object item, XElement e, MspdiSource source, Support.Collections.SortedList definitions, string[] order)
        {
            Type type = item.GetType();
            foreach (object o in definitions.Values)
            {
                CustomField field = (CustomField)o;
                if (field.FieldID == 0 || string.IsNullOrEmpty(field.FieldName)) continue;
                PropertyInfo p = type.GetProperty(field.FieldName);
                MspdiKind kind = MspdiFields.CustomKind(field.FieldName);
                if (p == null || kind == MspdiKind.None) continue;
                object current = p.GetValue(item, null);
                object old = null;
                bool had = source != null && source.Values.TryGetValue("EA:" + field.FieldName, out old);
                if (had ? Equals(old, current) : (current == null || (current is string && ((string)current).Length == 0)))
                {
                    continue;
                }
                bool ok;
                string text = MspdiFields.Format(file, kind, current, out ok);
                if (!ok) continue;
                XElement found = null;
                foreach (XElement ea in e.Elements(Ns + "ExtendedAttribute"))
                {
                    if (MspdiFields.ParseInt(MspdiFields.Text(ea, "FieldID")) == field.FieldID) { found = ea; break; }
                }
                if (text == null || (kind == MspdiKind.Text && text.Length == 0))
                {
                    if (found != null) found.Remove();
                    continue;
                }
                if (found == null)
                {
                    found = new XElement(Ns + "ExtendedAttribute", new XElement(Ns + "FieldID", field.FieldID.ToString(Inv)));
                    InsertOrdered(e, found, order);
                }
                string[] eaOrder = { "FieldID", "Value", "ValueGUID", "DurationFormat" };
                SetChild(found, "Value", text, eaOrder);
                MPPDuration d = current as MPPDuration;
                if (d != null)
                {
                    SetChild(found, "DurationFormat", MspdiFields.DurationFormatCode(d).ToString(Inv), eaOrder);
                }
            }
        }

        // Baseline values that changed (Baseline Number 0 for BaselineStart ..., n for Baseline{n}Start ...).
        static void WriteBaselines(MPPFile file, object item, XElement e, MspdiSource source, int last, string[] order)
        {
            Type type = item.GetType();
            for (int number = 0; number <= last; number++)
            {
                XElement baseline = null;
                foreach (XElement b in e.Elements(Ns + "Baseline"))
                {
                    if ((MspdiFields.ParseInt(MspdiFields.Text(b, "Number")) ?? 0) == number) { baseline = b; break; }
                }
                foreach (MspdiField f in MspdiFields.BaselineFields)
                {
                    if (f.Property == null) continue;
                    string name = string.Format(Inv, f.Property, number == 0 ? "" : number.ToString(Inv));
                    PropertyInfo p = type.GetProperty(name);
                    if (p == null) continue;
                    object current = p.GetValue(item, null);
                    object old = null;
                    bool had = source != null && source.Values.TryGetValue("BL:" + name, out old);
                    if (had ? Equals(old, current) : !HasValue(current))
                    {
                        continue;
                    }
                    bool ok;
                    string text = MspdiFields.Format(file, f.Kind, current, out ok);
                    if (!ok) continue;
                    if (baseline == null)
                    {
                        if (text == null) continue;
                        baseline = new XElement(Ns + "Baseline", new XElement(Ns + "Number", number.ToString(Inv)));
                        InsertOrdered(e, baseline, order);
                    }
                    SetChild(baseline, f.Xml, text, BaselineOrder);
                    MPPDuration d = current as MPPDuration;
                    if (f.OwnsFormat && d != null)
                    {
                        SetChild(baseline, f.FormatXml, MspdiFields.DurationFormatCode(d).ToString(Inv), BaselineOrder);
                    }
                }
            }
        }

        // Whether a baseline value of an item made in memory holds anything (a date, a non-zero amount).
        static bool HasValue(object value)
        {
            DateTime d;
            if (value is MPPDate) return MspdiFields.TryDate((MPPDate)value, out d);
            if (value is MPPDuration) return ((MPPDuration)value).Minutes != 0;
            if (value is MPPWork) return ((MPPWork)value).Minutes != 0;
            if (value is MPPCost) return ((MPPCost)value).Cost != 0;
            return false;
        }

        // ---- resources ----

        static XElement ResourceElement(MPPFile file, Resource r)
        {
            MspdiSource source;
            file.Sources.TryGetValue(r, out source);
            XElement e = source != null ? new XElement(source.Element) : new XElement(Ns + "Resource");
            PatchFields(file, r, e, MspdiFields.ResourceFields, ResourceOrder, source);
            if (Changed(source, "Type", r.Type) && r.Type != null)
            {
                int code = (int)r.Type.ResourceType;
                SetChild(e, "Type", (code == (int)MPPResourceTypeEnum.Material ? 0 : code == (int)MPPResourceTypeEnum.Cost ? 2 : 1).ToString(Inv), ResourceOrder);
                SetChild(e, "IsCostResource", code == (int)MPPResourceTypeEnum.Cost ? "1" : (source == null ? null : "0"), ResourceOrder);
            }
            if (Changed(source, "ResourceCalendar", r.ResourceCalendar) && (source != null || r.ResourceCalendar != null))
            {
                SetChild(e, "CalendarUID", (r.ResourceCalendar == null ? -1 : r.ResourceCalendar.UniqueID).ToString(Inv), ResourceOrder);
            }
            PatchNotes(source, e, r.NotesText, r.Notes, ResourceOrder);
            WriteExtendedAttributes(file, r, e, source, file.Resource_Custom_Fields, ResourceOrder);
            WriteBaselines(file, r, e, source, 10, ResourceOrder);
            return e;
        }

        // ---- assignments ----

        static XElement AssignmentElement(MPPFile file, ResourceAssignment ra)
        {
            MspdiSource source;
            file.Sources.TryGetValue(ra, out source);
            XElement e = source != null ? new XElement(source.Element) : new XElement(Ns + "Assignment");
            PatchFields(file, ra, e, MspdiFields.AssignmentFields, AssignmentOrder, source);
            string taskUid = ra.Task.UniqueID.ToString(Inv);
            string resourceUid = (ra.Resource == null ? -65535 : ra.Resource.UniqueID).ToString(Inv);
            if (MspdiFields.Text(e, "TaskUID") != taskUid) SetChild(e, "TaskUID", taskUid, AssignmentOrder);
            if (MspdiFields.Text(e, "ResourceUID") != resourceUid) SetChild(e, "ResourceUID", resourceUid, AssignmentOrder);
            PatchNotes(source, e, ra.NotesText, ra.Notes, AssignmentOrder);
            WriteBaselines(file, ra, e, source, 0, AssignmentOrder);
            return e;
        }
    }
}
