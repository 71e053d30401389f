// Part of the stand-in for the maker's library (Velvario.MPPPCL): reads Microsoft Project XML (MSPDI) into an MPPFile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace Velvario.MPPPCL.Mpp
{
    internal static class MspdiReader
    {
        static readonly XNamespace Ns = MspdiFields.Ns;

        internal static void Read(MPPFile file, XElement root)
        {
            file.RaiseLoadProgressChanged(1);
            ReadProject(file, root);
            Dictionary<int, string> customNames = ReadCustomFieldDefinitions(file, root);
            Dictionary<int, MPXCalendar> calendars = ReadCalendars(file, root);
            file.ProjectTextsAsRead = MspdiWriter.ProjectTexts(file);
            file.RaiseLoadProgressChanged(10);

            Dictionary<int, Resource> resources = new Dictionary<int, Resource>();
            foreach (XElement e in Children(root, "Resources", "Resource"))
            {
                Resource r = ReadResource(file, e, calendars, customNames);
                resources[r.UniqueID] = r;
            }
            file.RaiseLoadProgressChanged(25);

            Dictionary<int, Task> tasks = new Dictionary<int, Task>();
            List<KeyValuePair<Task, XElement>> taskElements = new List<KeyValuePair<Task, XElement>>();
            foreach (XElement e in Children(root, "Tasks", "Task"))
            {
                Task t = ReadTask(file, e, calendars, customNames);
                tasks[t.UniqueID] = t;
                taskElements.Add(new KeyValuePair<Task, XElement>(t, e));
            }
            file.RaiseLoadProgressChanged(50);

            foreach (KeyValuePair<Task, XElement> pair in taskElements)
            {
                ReadLinks(file, pair.Key, pair.Value, tasks);
            }
            file.RaiseLoadProgressChanged(60);

            foreach (XElement e in Children(root, "Assignments", "Assignment"))
            {
                ReadAssignment(file, e, tasks, resources);
            }
            file.RaiseLoadProgressChanged(75);

            file.PostProcessing();
            MspdiSchedule.Complete(file);
            file.UpdateProjectDates();
            file.RaiseLoadProgressChanged(100);
        }

        static IEnumerable<XElement> Children(XElement root, string list, string item)
        {
            XElement e = root.Element(Ns + list);
            return e == null ? new XElement[0] : e.Elements(Ns + item);
        }

        // ---- project ----

        static void ReadProject(MPPFile file, XElement root)
        {
            ProjectHeader h = file.ProjectHeader;
            string title = MspdiFields.Text(root, "Title");
            string name = MspdiFields.Text(root, "Name");
            h.ProjectTab = !string.IsNullOrEmpty(title) ? title
                : !string.IsNullOrEmpty(name) ? System.IO.Path.GetFileNameWithoutExtension(name)
                : System.IO.Path.GetFileNameWithoutExtension((file.Project ?? "").Replace('\\', '/'));
            h.Subject = MspdiFields.Text(root, "Subject") ?? "";
            h.Category = MspdiFields.Text(root, "Category") ?? "";
            h.Company = MspdiFields.Text(root, "Company") ?? "";
            h.Manager = MspdiFields.Text(root, "Manager") ?? "";
            h.Author = MspdiFields.Text(root, "Author") ?? "";
            h.DateCreated = MspdiFields.ParseDate(MspdiFields.Text(root, "CreationDate")) ?? DateTime.MinValue;
            h.DateLastUpdated = MspdiFields.ParseDate(MspdiFields.Text(root, "LastSaved")) ?? DateTime.MinValue;
            string fromStart = MspdiFields.Text(root, "ScheduleFromStart");
            h.StartSoon = fromStart == null || MspdiFields.ParseBool(fromStart);
            h.StartDate = MspdiFields.ParseDate(MspdiFields.Text(root, "StartDate")) ?? DateTime.MinValue;
            h.FinishDate = MspdiFields.ParseDate(MspdiFields.Text(root, "FinishDate")) ?? DateTime.MinValue;
            h.FiscalYear = MspdiFields.ParseInt(MspdiFields.Text(root, "FYStartDate")) ?? 1;
            h.WeekStartDay = MspdiFields.ParseInt(MspdiFields.Text(root, "WeekStartDay")) ?? 0;
            h.DateStatus = MspdiFields.ParseDate(MspdiFields.Text(root, "StatusDate")) ?? DateTime.MinValue;
            // The resource pool the project shares its resources with, which Project XML does not carry: a
            // ResourcePool element (an extension of the format, same namespace) with the pool's path as recorded.
            file.ResourcePool.mResourcePoolPath = MspdiFields.Text(root, "ResourcePool");

            CurrencySettings cs = file.CurrencySettings;
            cs.CurrencyDigits = MspdiFields.ParseInt(MspdiFields.Text(root, "CurrencyDigits")) ?? 2;
            cs.CurrencySymbol = MspdiFields.Text(root, "CurrencySymbol") ?? "$";
            // MSPDI: 0 "$1", 1 "1$", 2 "$ 1", 3 "1 $" - the options dialog's order.
            cs.SymbolPosition = MspdiFields.ParseInt(MspdiFields.Text(root, "CurrencySymbolPosition")) ?? 0;
            string code = MspdiFields.Text(root, "CurrencyCode");
            if (!string.IsNullOrEmpty(code))
            {
                cs.SetCode(code);
            }
            file.UpdateCurrencyFormat();

            DateTimeSettings dt = file.DateTimeSettings;
            TimeSpan? start = MspdiFields.ParseTimeOfDay(MspdiFields.Text(root, "DefaultStartTime"));
            TimeSpan? finish = MspdiFields.ParseTimeOfDay(MspdiFields.Text(root, "DefaultFinishTime"));
            if (start.HasValue) dt.setDefaultStartTime = DateTime.MinValue.Add(start.Value);
            if (finish.HasValue) dt.setDefaultEndTime = DateTime.MinValue.Add(finish.Value);

            DefaultSettings ds = file.DefaultSettings;
            int? minutesPerDay = MspdiFields.ParseInt(MspdiFields.Text(root, "MinutesPerDay"));
            int? minutesPerWeek = MspdiFields.ParseInt(MspdiFields.Text(root, "MinutesPerWeek"));
            int? daysPerMonth = MspdiFields.ParseInt(MspdiFields.Text(root, "DaysPerMonth"));
            if (minutesPerDay > 0) ds.setDefaultHoursInDay = minutesPerDay.Value / 60f;
            if (minutesPerWeek > 0) ds.setDefaultHoursInWeek = minutesPerWeek.Value / 60f;
            if (daysPerMonth > 0) ds.DaysPerMonth = daysPerMonth.Value;
            decimal? standardRate = MspdiFields.ParseDecimal(MspdiFields.Text(root, "DefaultStandardRate"));
            decimal? overtimeRate = MspdiFields.ParseDecimal(MspdiFields.Text(root, "DefaultOvertimeRate"));
            if (standardRate.HasValue) ds.setDefaultStandardRate = new MPXRate((double)standardRate.Value, (int)TimeUnitsEnum.Hours);
            if (overtimeRate.HasValue) ds.setDefaultOvertimeRate = new MPXRate((double)overtimeRate.Value, (int)TimeUnitsEnum.Hours);
            string split = MspdiFields.Text(root, "SplitsInProgressTasks");
            if (split != null) ds.setSplitInProgressTasks = MspdiFields.ParseBool(split);
            string updates = MspdiFields.Text(root, "TaskUpdatesResource");
            if (updates != null) ds.setUpdatingTaskStatusUpdatesResourceStatus = MspdiFields.ParseBool(updates);

            // Duration format codes (7 = days); WorkFormat 1 m, 2 h, 3 d, 4 w, 5 mo.
            int? durationFormat = MspdiFields.ParseInt(MspdiFields.Text(root, "DurationFormat"));
            int? workFormat = MspdiFields.ParseInt(MspdiFields.Text(root, "WorkFormat"));
            if (durationFormat.HasValue)
            {
                ds.setDefaultDurationUnits = MPPUtility.getDurationUnits(durationFormat.Value);
                file.Options.Schedule.DurationTypeUnits = ds.setDefaultDurationUnits;
            }
            if (workFormat.HasValue)
            {
                ds.setDefaultWorkUnits = MPPUtility.getDurationUnits(1 + 2 * workFormat.Value);
                file.Options.Schedule.WorkTypeUnits = ds.setDefaultWorkUnits;
            }
        }

        // Custom field definitions: FieldID -> property name (Text1 ...), and the aliases as CustomFields.
        static Dictionary<int, string> ReadCustomFieldDefinitions(MPPFile file, XElement root)
        {
            Dictionary<int, string> names = new Dictionary<int, string>();
            foreach (XElement e in Children(root, "ExtendedAttributes", "ExtendedAttribute"))
            {
                int? id = MspdiFields.ParseInt(MspdiFields.Text(e, "FieldID"));
                string name = (MspdiFields.Text(e, "FieldName") ?? "").Replace(" ", "");
                if (!id.HasValue)
                {
                    continue;
                }
                names[id.Value] = name;
                CustomField field = new CustomField();
                field.FieldID = id.Value;
                field.FieldName = name;
                field.Name = MspdiFields.Text(e, "Alias") ?? "";
                int prefix = id.Value >> 16;
                Support.Collections.SortedList list = prefix == 0x0C40 ? file.Resource_Custom_Fields
                    : prefix == 0x0B40 ? file.Task_Custom_Fields : null;
                if (list != null)
                {
                    list[id.Value & 0xFFFF] = field;
                }
            }
            return names;
        }

        // ---- calendars ----

        static Dictionary<int, MPXCalendar> ReadCalendars(MPPFile file, XElement root)
        {
            Dictionary<int, MPXCalendar> byUid = new Dictionary<int, MPXCalendar>();
            List<KeyValuePair<MPXCalendar, XElement>> read = new List<KeyValuePair<MPXCalendar, XElement>>();
            foreach (XElement e in Children(root, "Calendars", "Calendar"))
            {
                MPXCalendar cal = new MPXCalendar();
                cal.UniqueID = MspdiFields.ParseInt(MspdiFields.Text(e, "UID")) ?? 0;
                cal.Name = MspdiFields.Text(e, "Name") ?? "";
                cal.ResourceID = -1;
                byUid[cal.UniqueID] = cal;
                read.Add(new KeyValuePair<MPXCalendar, XElement>(cal, e));
                file.Calendars.Add(cal);
                MspdiSource source = new MspdiSource();
                source.Element = e;
                file.Sources[cal] = source;
            }
            foreach (KeyValuePair<MPXCalendar, XElement> pair in read)
            {
                MPXCalendar cal = pair.Key;
                XElement e = pair.Value;
                bool isBase = MspdiFields.ParseBool(MspdiFields.Text(e, "IsBaseCalendar") ?? "1");
                int? baseUid = MspdiFields.ParseInt(MspdiFields.Text(e, "BaseCalendarUID"));
                MPXCalendar baseCal;
                if (!isBase && baseUid.HasValue && byUid.TryGetValue(baseUid.Value, out baseCal) && baseCal != cal)
                {
                    cal.BaseCalendar = baseCal;
                }
                ReadWeekDays(cal, e);
                ReadExceptions(cal, e);
            }
            int? projectCalendar = MspdiFields.ParseInt(MspdiFields.Text(root, "CalendarUID"));
            MPXCalendar projectCal;
            if (projectCalendar.HasValue && byUid.TryGetValue(projectCalendar.Value, out projectCal))
            {
                file.ProjectHeader.Calendar = projectCal.Name;
            }
            file.GetProjectCalendar();
            return byUid;
        }

        static void ReadWeekDays(MPXCalendar cal, XElement e)
        {
            XElement weekDays = e.Element(Ns + "WeekDays");
            if (weekDays == null)
            {
                return;
            }
            foreach (XElement day in weekDays.Elements(Ns + "WeekDay"))
            {
                int type = MspdiFields.ParseInt(MspdiFields.Text(day, "DayType")) ?? -1;
                bool working = MspdiFields.ParseBool(MspdiFields.Text(day, "DayWorking"));
                List<TimeSpan[]> times = WorkingTimes(day);
                if (type >= 1 && type <= 7)
                {
                    cal.SetWorkingDay(type, working);
                    MPXCalendarHours hours = cal.addCalendarHours(type);
                    foreach (TimeSpan[] t in working ? DefaultTimes(times) : times)
                    {
                        hours.AddInterval(t[0], t[1]);
                    }
                }
                else if (type == 0)
                {
                    // Exceptions of files before Project 2007: a day type 0 with a time period.
                    XElement period = day.Element(Ns + "TimePeriod");
                    DateTime? from = period == null ? null : MspdiFields.ParseDate(MspdiFields.Text(period, "FromDate"));
                    DateTime? to = period == null ? null : MspdiFields.ParseDate(MspdiFields.Text(period, "ToDate"));
                    if (from.HasValue && to.HasValue)
                    {
                        AddException(cal, from.Value, to.Value, working, times);
                    }
                }
            }
        }

        static void ReadExceptions(MPXCalendar cal, XElement e)
        {
            XElement exceptions = e.Element(Ns + "Exceptions");
            if (exceptions == null)
            {
                return;
            }
            foreach (XElement ex in exceptions.Elements(Ns + "Exception"))
            {
                XElement period = ex.Element(Ns + "TimePeriod");
                DateTime? from = period == null ? null : MspdiFields.ParseDate(MspdiFields.Text(period, "FromDate"));
                DateTime? to = period == null ? null : MspdiFields.ParseDate(MspdiFields.Text(period, "ToDate"));
                if (!from.HasValue || !to.HasValue)
                {
                    continue;
                }
                bool working = MspdiFields.ParseBool(MspdiFields.Text(ex, "DayWorking"));
                List<TimeSpan[]> times = WorkingTimes(ex);
                int type = MspdiFields.ParseInt(MspdiFields.Text(ex, "Type")) ?? 1;
                int periodEvery = Math.Max(1, MspdiFields.ParseInt(MspdiFields.Text(ex, "Period")) ?? 1);
                switch (type)
                {
                    case 2:
                    {
                        // Yearly on a day of a month (Month 0 = January).
                        int month = (MspdiFields.ParseInt(MspdiFields.Text(ex, "Month")) ?? (from.Value.Month - 1)) + 1;
                        int monthDay = MspdiFields.ParseInt(MspdiFields.Text(ex, "MonthDay")) ?? from.Value.Day;
                        for (int year = from.Value.Year; year <= to.Value.Year; year++)
                        {
                            if (month < 1 || month > 12 || monthDay > DateTime.DaysInMonth(year, month)) continue;
                            DateTime d = new DateTime(year, month, monthDay);
                            if (d >= from.Value.Date && d <= to.Value) AddException(cal, d, d.AddDays(1).AddMinutes(-1), working, times);
                        }
                        break;
                    }
                    case 4:
                    {
                        // Monthly on a day of the month, every Period months.
                        int monthDay = MspdiFields.ParseInt(MspdiFields.Text(ex, "MonthDay")) ?? from.Value.Day;
                        DateTime month = new DateTime(from.Value.Year, from.Value.Month, 1);
                        for (int i = 0; month <= to.Value; i++, month = month.AddMonths(1))
                        {
                            if (i % periodEvery != 0 || monthDay > DateTime.DaysInMonth(month.Year, month.Month)) continue;
                            DateTime d = month.AddDays(monthDay - 1);
                            if (d >= from.Value.Date && d <= to.Value) AddException(cal, d, d.AddDays(1).AddMinutes(-1), working, times);
                        }
                        break;
                    }
                    case 6:
                    {
                        // Weekly on the days of DaysOfWeek (bit 0 Sunday ... bit 6 Saturday), every Period weeks.
                        int days = MspdiFields.ParseInt(MspdiFields.Text(ex, "DaysOfWeek")) ?? 0;
                        DateTime weekStart = from.Value.Date.AddDays(-(int)from.Value.DayOfWeek);
                        for (DateTime d = from.Value.Date; d <= to.Value; d = d.AddDays(1))
                        {
                            int week = (int)((d - weekStart).TotalDays / 7);
                            if (week % periodEvery == 0 && (days & (1 << (int)d.DayOfWeek)) != 0)
                            {
                                AddException(cal, d, d.AddDays(1).AddMinutes(-1), working, times);
                            }
                        }
                        break;
                    }
                    case 3:
                    case 5:
                        // Yearly or monthly on a weekday position (first Monday ...): not taken over.
                        break;
                    default:
                        // Daily (every day of the period) and the rest: one range.
                        AddException(cal, from.Value, to.Value, working, times);
                        break;
                }
            }
        }

        static void AddException(MPXCalendar cal, DateTime from, DateTime to, bool working, List<TimeSpan[]> times)
        {
            MPXCalendarException ex = cal.addCalendarException();
            ex.FromDate = from;
            ex.ToDate = to;
            ex.IsWorking = working;
            if (working)
            {
                foreach (TimeSpan[] t in DefaultTimes(times))
                {
                    ex.AddInterval(t[0], t[1]);
                }
            }
        }

        static List<TimeSpan[]> WorkingTimes(XElement parent)
        {
            List<TimeSpan[]> list = new List<TimeSpan[]>();
            XElement times = parent.Element(Ns + "WorkingTimes");
            if (times == null)
            {
                return list;
            }
            foreach (XElement t in times.Elements(Ns + "WorkingTime"))
            {
                TimeSpan? from = MspdiFields.ParseTimeOfDay(MspdiFields.Text(t, "FromTime"));
                TimeSpan? to = MspdiFields.ParseTimeOfDay(MspdiFields.Text(t, "ToTime"));
                if (from.HasValue && to.HasValue)
                {
                    list.Add(new[] { from.Value, to.Value });
                }
            }
            return list;
        }

        // A working day without times works the standard hours.
        static List<TimeSpan[]> DefaultTimes(List<TimeSpan[]> times)
        {
            if (times.Count > 0)
            {
                return times;
            }
            List<TimeSpan[]> list = new List<TimeSpan[]>();
            list.Add(new[] { new TimeSpan(8, 0, 0), new TimeSpan(12, 0, 0) });
            list.Add(new[] { new TimeSpan(13, 0, 0), new TimeSpan(17, 0, 0) });
            return list;
        }

        // ---- fields ----

        // Reads the table's fields of one element into the item; every field the file doesn't hold gets its empty value.
        static MspdiSource ReadFields(MPPFile file, object item, XElement e, MspdiField[] fields)
        {
            MspdiSource source = new MspdiSource();
            source.Element = e;
            file.Sources[item] = source;
            int durationFormat = MspdiFields.ParseInt(MspdiFields.Text(e, "DurationFormat")) ?? 7;
            foreach (MspdiField f in fields)
            {
                if (f.Info == null)
                {
                    if (e.Element(Ns + f.Xml) != null)
                    {
                        source.Present.Add(f.Xml);
                    }
                    continue;
                }
                XElement child = e.Element(Ns + f.Xml);
                int format = f.FormatXml == null ? durationFormat : (MspdiFields.ParseInt(MspdiFields.Text(e, f.FormatXml)) ?? (f.Kind == MspdiKind.Rate ? 2 : durationFormat));
                object value;
                if (child != null)
                {
                    source.Present.Add(f.Xml);
                    value = MspdiFields.Parse(file, f.Kind, child.Value, format);
                    Remember(source, f.Kind, f.Xml, child.Value);
                }
                else
                {
                    value = f.Kind == MspdiKind.Text && f.Xml != "Name" ? null : EmptyValue(file, f.Kind, format, f.Info.PropertyType);
                }
                if (value != null || (!f.Info.PropertyType.IsValueType && child != null) || f.Kind == MspdiKind.Text)
                {
                    f.Info.SetValue(item, value, null);
                }
                source.Values[f.Property] = f.Info.GetValue(item, null);
            }
            return source;
        }

        // Keeps the numbers the schedule completion needs (minutes, money, percent).
        static void Remember(MspdiSource source, MspdiKind kind, string name, string text)
        {
            double? number = null;
            switch (kind)
            {
                case MspdiKind.Duration:
                case MspdiKind.Work:
                    number = MspdiFields.ParseDurationMinutes(text);
                    break;
                case MspdiKind.Cost:
                    decimal? cost = MspdiFields.ParseDecimal(text);
                    number = cost.HasValue ? (double)cost.Value / 100 : (double?)null;
                    break;
                case MspdiKind.Percent:
                case MspdiKind.Tenths:
                    decimal? d = MspdiFields.ParseDecimal(text);
                    number = d.HasValue ? (double)d.Value : (double?)null;
                    break;
            }
            if (number.HasValue)
            {
                source.Numbers[name] = number.Value;
            }
        }

        // The value of a field the file leaves out: NA dates, zero amounts, "No", empty texts.
        internal static object EmptyValue(MPPFile file, MspdiKind kind, int format, Type type)
        {
            switch (kind)
            {
                case MspdiKind.Text: return "";
                case MspdiKind.Date: return new MPPDate(file, DateTime.MinValue);
                case MspdiKind.PlainDate: return DateTime.MinValue;
                case MspdiKind.Flag: return new MPPBool(file, false);
                case MspdiKind.Duration:
                case MspdiKind.Tenths:
                case MspdiKind.Thousandths: return MspdiFields.NewDuration(file, 0, format);
                case MspdiKind.Work:
                case MspdiKind.WorkThousandths: return new MPPWork(file, TimeSpan.Zero);
                case MspdiKind.Cost: return new MPPCost(file, 0m);
                case MspdiKind.Percent: return new MPPPercent(file, 0);
                case MspdiKind.Units: return new MPPPercent(file, 100);
                case MspdiKind.Number: return new MPPNumber(file, 0m);
                case MspdiKind.TaskType:
                case MspdiKind.Constraint:
                case MspdiKind.Contour: return MspdiFields.Parse(file, kind, "0", format);
                case MspdiKind.AccrueAt: return MspdiFields.Parse(file, kind, "3", format);
                case MspdiKind.Rate: return new MPPRate(file, 0, 2);
            }
            return null;
        }

        // Custom field values: ExtendedAttribute FieldID/Value to Text1, Number2 ... by the file's definitions.
        static void ReadExtendedAttributes(MPPFile file, object item, XElement e, MspdiSource source, Dictionary<int, string> customNames)
        {
            Type type = item.GetType();
            foreach (XElement ea in e.Elements(Ns + "ExtendedAttribute"))
            {
                int? id = MspdiFields.ParseInt(MspdiFields.Text(ea, "FieldID"));
                string name;
                if (!id.HasValue || !customNames.TryGetValue(id.Value, out name) || string.IsNullOrEmpty(name))
                {
                    continue;
                }
                PropertyInfo p = type.GetProperty(name);
                MspdiKind kind = MspdiFields.CustomKind(name);
                if (p == null || kind == MspdiKind.None)
                {
                    continue;
                }
                int format = MspdiFields.ParseInt(MspdiFields.Text(ea, "DurationFormat")) ?? 7;
                object value = MspdiFields.Parse(file, kind, MspdiFields.Text(ea, "Value") ?? "", format);
                if (value != null && p.PropertyType.IsInstanceOfType(value))
                {
                    p.SetValue(item, value, null);
                    source.Values["EA:" + name] = value;
                }
            }
            // Values of the other defined fields as they are now, so that only changes get written.
            foreach (string name in customNames.Values)
            {
                PropertyInfo p = string.IsNullOrEmpty(name) ? null : type.GetProperty(name);
                if (p != null && !source.Values.ContainsKey("EA:" + name))
                {
                    source.Values["EA:" + name] = p.GetValue(item, null);
                }
            }
        }

        // Baselines: Baseline Number 0 to BaselineStart ..., Number n to Baseline{n}Start ...
        static void ReadBaselines(MPPFile file, object item, XElement e, MspdiSource source)
        {
            Type type = item.GetType();
            foreach (XElement b in e.Elements(Ns + "Baseline"))
            {
                int number = MspdiFields.ParseInt(MspdiFields.Text(b, "Number")) ?? 0;
                int format = MspdiFields.ParseInt(MspdiFields.Text(b, "DurationFormat")) ?? 7;
                foreach (MspdiField f in MspdiFields.BaselineFields)
                {
                    if (f.Property == null) continue;
                    XElement child = b.Element(Ns + f.Xml);
                    if (child == null) continue;
                    string name = string.Format(CultureInfo.InvariantCulture, f.Property, number == 0 ? "" : number.ToString(CultureInfo.InvariantCulture));
                    PropertyInfo p = type.GetProperty(name);
                    if (p == null) continue;
                    object value = MspdiFields.Parse(file, f.Kind, child.Value, format);
                    if (value != null && p.PropertyType.IsInstanceOfType(value))
                    {
                        p.SetValue(item, value, null);
                        source.Values["BL:" + name] = value;
                    }
                }
            }
            // Values of the baselines the file leaves out as they are now, so that only changes get written.
            for (int number = 0; number <= 10; number++)
            {
                foreach (MspdiField f in MspdiFields.BaselineFields)
                {
                    if (f.Property == null) continue;
                    string name = string.Format(CultureInfo.InvariantCulture, f.Property, number == 0 ? "" : number.ToString(CultureInfo.InvariantCulture));
                    PropertyInfo p = type.GetProperty(name);
                    if (p != null && !source.Values.ContainsKey("BL:" + name))
                    {
                        source.Values["BL:" + name] = p.GetValue(item, null);
                    }
                }
            }
        }

        // ---- resources ----

        static Resource ReadResource(MPPFile file, XElement e, Dictionary<int, MPXCalendar> calendars, Dictionary<int, string> customNames)
        {
            Resource r = file.addResource();
            MspdiSource source = ReadFields(file, r, e, MspdiFields.ResourceFields);
            // MSPDI types: 0 material, 1 work, 2 cost (or IsCostResource); the library's: 0 work, 1 material.
            int xmlType = MspdiFields.ParseInt(MspdiFields.Text(e, "Type")) ?? 1;
            if (MspdiFields.ParseBool(MspdiFields.Text(e, "IsCostResource"))) xmlType = 2;
            r.Type = new MPPResourceType(file, xmlType == 0 ? (int)MPPResourceTypeEnum.Material : xmlType == 2 ? (int)MPPResourceTypeEnum.Cost : (int)MPPResourceTypeEnum.Work);
            source.Values["Type"] = r.Type;
            int? calendarUid = MspdiFields.ParseInt(MspdiFields.Text(e, "CalendarUID"));
            MPXCalendar cal;
            if (calendarUid.HasValue && calendars.TryGetValue(calendarUid.Value, out cal))
            {
                r.ResourceCalendar = cal;
                if (cal.BaseCalendar != null)
                {
                    cal.ResourceID = r.UniqueID;
                    if (string.IsNullOrEmpty(cal.Name)) cal.Name = r.Name;
                }
            }
            source.Values["ResourceCalendar"] = r.ResourceCalendar;
            r.BaseCalendar = r.ResourceCalendar == null ? file.GetProjectCalendar().Name
                : r.ResourceCalendar.BaseCalendar != null ? r.ResourceCalendar.BaseCalendarName : r.ResourceCalendar.Name;
            ReadNotes(file, e, source, text => { r.NotesText = text; r.Notes = file.GetNotesRTF(text); });
            source.Values["NotesText"] = r.NotesText;
            source.Values["Notes"] = r.Notes;
            r.Project = file.ProjectHeader.ProjectTab;
            ReadExtendedAttributes(file, r, e, source, customNames);
            ReadBaselines(file, r, e, source);
            return r;
        }

        // Notes: the plain text and its RTF; nothing when the file has none.
        static void ReadNotes(MPPFile file, XElement e, MspdiSource source, Action<string> set)
        {
            string notes = MspdiFields.Text(e, "Notes");
            if (notes != null)
            {
                source.Present.Add("Notes");
                set(notes);
            }
        }

        // ---- tasks ----

        static Task ReadTask(MPPFile file, XElement e, Dictionary<int, MPXCalendar> calendars, Dictionary<int, string> customNames)
        {
            Task t = file.addTask();
            MspdiSource source = ReadFields(file, t, e, MspdiFields.TaskFields);
            t.VisibleID = t.ID;
            t.OutlineLevelOriginal = t.OutlineLevel;
            t.Project = "";
            int? calendarUid = MspdiFields.ParseInt(MspdiFields.Text(e, "CalendarUID"));
            MPXCalendar cal;
            if (calendarUid.HasValue && calendars.TryGetValue(calendarUid.Value, out cal))
            {
                t.TaskCalendar = cal;
            }
            source.Values["TaskCalendar"] = t.TaskCalendar;
            ReadNotes(file, e, source, text => { t.NotesText = text; t.Notes = file.GetNotesRTF(text); });
            source.Values["NotesText"] = t.NotesText;
            source.Values["Notes"] = t.Notes;

            // External (cross-project) task: "path\ID" of the task in the other project.
            string external = MspdiFields.Text(e, "ExternalTaskProject");
            if (!string.IsNullOrEmpty(external))
            {
                string path = external;
                int id = 0;
                int slash = external.LastIndexOf('\\');
                if (slash > 0 && int.TryParse(external.Substring(slash + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    path = external.Substring(0, slash);
                }
                t.ExternalProjectPath = path;
                t.ExternalTask_ID = id;
                t.ExternalTask_UID = id;
            }
            source.Values["ExternalProjectPath"] = t.ExternalProjectPath;

            // Inserted project.
            string subproject = MspdiFields.Text(e, "SubprojectName");
            if (t.IsSubproject && !string.IsNullOrEmpty(subproject))
            {
                SubprojectInfo info = new SubprojectInfo();
                info.ID = t.ID;
                info.TaskUniqueId = t.UniqueID;
                info.mSubprojectPath = subproject;
                info.mPath = subproject;
                info.mParentProject = file.ProjectPath;
                info.mParentProjectLocal = file.Path;
                t.SubPrjInfo = info;
                file.SubProjectsInfo[t.UniqueID] = info;
            }
            source.Values["SubPrjInfo"] = t.SubPrjInfo;

            ReadExtendedAttributes(file, t, e, source, customNames);
            ReadBaselines(file, t, e, source);
            XElement recurring = e.Element(Ns + "RecurringTask");
            if (recurring != null)
            {
                t.RecurringTask = ReadRecurringTask(file, t, recurring);
            }
            return t;
        }

        // The pattern of a recurring task, which Project XML does not carry: a RecurringTask element
        // in the task (an extension of the format, same namespace) whose attributes are named as the
        // RecurringTask fields (dates and durations as in Project XML, day flags Sunday first).
        static RecurringTask ReadRecurringTask(MPPFile file, Task t, XElement e)
        {
            RecurringTask r = new RecurringTask();
            r.CalendarName = "";
            r.Duration = new MPPDuration(file, 0);
            r.DurationType = "7";
            r.StartDate = t.Start;
            r.FinishDate = r.YearlyBoxDate = t.Finish;
            r.WeeklyBoxDayOfWeekIndex = "0000000";
            foreach (PropertyInfo p in typeof(RecurringTask).GetProperties())
            {
                string text = (string)e.Attribute(p.Name);
                if (text == null) continue;
                if (p.PropertyType == typeof(int)) p.SetValue(r, int.Parse(text, CultureInfo.InvariantCulture));
                else if (p.PropertyType == typeof(DateTime)) p.SetValue(r, DateTime.Parse(text, CultureInfo.InvariantCulture));
                else if (p.PropertyType == typeof(MPPDuration)) p.SetValue(r, new MPPDuration(file, text));
                else p.SetValue(r, text);
            }
            return r;
        }

        // Predecessor links: type (0 FF, 1 FS, 2 SF, 3 SS) and lag in tenths of a minute (tenths of a percent for % formats).
        static void ReadLinks(MPPFile file, Task t, XElement e, Dictionary<int, Task> tasks)
        {
            MspdiSource source = file.Sources[t];
            source.Links = new Dictionary<MPPRelation, XElement>();
            foreach (XElement link in e.Elements(Ns + "PredecessorLink"))
            {
                int? uid = MspdiFields.ParseInt(MspdiFields.Text(link, "PredecessorUID"));
                Task pred;
                if (!uid.HasValue || !tasks.TryGetValue(uid.Value, out pred) || pred == t)
                {
                    continue;
                }
                int type = MspdiFields.ParseInt(MspdiFields.Text(link, "Type")) ?? 1;
                if (type < 0 || type > 3) type = 1;
                int lag = MspdiFields.ParseInt(MspdiFields.Text(link, "LinkLag")) ?? 0;
                int format = MspdiFields.ParseInt(MspdiFields.Text(link, "LagFormat")) ?? 7;
                MPPRelation rel = MPPRelation.Link(file, pred, t, (RelationEnum)type, MspdiFields.NewDuration(file, lag, format));
                source.Links[rel] = link;
                if (MspdiFields.ParseBool(MspdiFields.Text(link, "CrossProject")))
                {
                    if (pred.ExternalTask) pred.ExternalPredecessor = true;
                }
            }
            source.LinkSignature = MspdiWriter.LinkSignature(file, t);
        }

        // ---- assignments ----

        static void ReadAssignment(MPPFile file, XElement e, Dictionary<int, Task> tasks, Dictionary<int, Resource> resources)
        {
            int? taskUid = MspdiFields.ParseInt(MspdiFields.Text(e, "TaskUID"));
            int? resourceUid = MspdiFields.ParseInt(MspdiFields.Text(e, "ResourceUID"));
            Task t;
            if (!taskUid.HasValue || !tasks.TryGetValue(taskUid.Value, out t))
            {
                return;
            }
            Resource r = null;
            if (resourceUid.HasValue)
            {
                resources.TryGetValue(resourceUid.Value, out r);
            }
            ResourceAssignment ra = r != null ? t.addResourceAssignment(r) : t.addResourceAssignment();
            if (r != null)
            {
                file.PrepareResource(r);
                if (!r.ResourceAssignments.Contains(ra))
                {
                    r.addResourceAssignment(ra);
                }
            }
            if (!t.ResourceAssignments.Contains(ra))
            {
                t.ResourceAssignments.Add(ra);
            }
            ra.ParentFile = file;
            ra.Task = t;
            ra.Resource = r;
            ra.TaskUniqueId = t.UniqueID;
            ra.TaskName = t.Name;
            ra.ResourceUniqueID = r != null ? r.UniqueID : (resourceUid ?? -65535);
            ra.ResourceName = r != null ? r.Name : "";
            MspdiSource source = ReadFields(file, ra, e, MspdiFields.AssignmentFields);
            ra.Calendar = r != null && r.ResourceCalendar != null ? r.ResourceCalendar : (t.TaskCalendar ?? file.GetProjectCalendar());
            ReadNotes(file, e, source, text => { ra.NotesText = text; ra.Notes = file.GetNotesRTF(text); });
            source.Values["NotesText"] = ra.NotesText;
            source.Values["Notes"] = ra.Notes;
            ReadBaselines(file, ra, e, source);
            ReadTimephasedWork(file, ra, e);
        }

        // Time-phased work (type 1 remaining work, 2 actual work) as TPDs: each period's minutes spread over its working time.
        static void ReadTimephasedWork(MPPFile file, ResourceAssignment ra, XElement e)
        {
            if (ra.Resource == null || ra.Calendar == null)
            {
                return;
            }
            if (ra.TPDList == null)
            {
                ra.TPDList = new Anon_ResourceAssignment_TPDList();
            }
            DateTime assignmentStart;
            if (!MspdiFields.TryDate(ra.Start, out assignmentStart))
            {
                return;
            }
            MPXCalendar cal = ra.Resource.ResourceCalendar ?? ra.Calendar;
            foreach (XElement td in e.Elements(Ns + "TimephasedData"))
            {
                int type = MspdiFields.ParseInt(MspdiFields.Text(td, "Type")) ?? 0;
                if (type != 1 && type != 2)
                {
                    continue;
                }
                DateTime? start = MspdiFields.ParseDate(MspdiFields.Text(td, "Start"));
                DateTime? finish = MspdiFields.ParseDate(MspdiFields.Text(td, "Finish"));
                double? work = MspdiFields.ParseDurationMinutes(MspdiFields.Text(td, "Value"));
                if (!start.HasValue || !finish.HasValue || !work.HasValue || work.Value == 0)
                {
                    continue;
                }
                int total = (int)Math.Round(ra.Calendar.GetIntervalDuration(start.Value, finish.Value) * 60.0);
                if (total == 0)
                {
                    continue;
                }
                int before = (int)Math.Round(ra.Calendar.GetIntervalDuration(assignmentStart, start.Value) * 60.0);
                ra.TPDList.Add(new TPD(total + before, (int)Math.Round(work.Value), before, 0, work.Value / total, false, cal, ra, ra.Resource));
            }
        }
    }
}
