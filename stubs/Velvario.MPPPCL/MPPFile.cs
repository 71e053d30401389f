// Part of the stand-in for the maker's library (Velvario.MPPPCL): the project file, its settings and links.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Velvario.MPPPCL.Mpp
{
    public class Anon_MPPFile_ActiveViewData_Group {  // name unknown: anonymous type of a member
        public string Name { get; set; }
    }

    /// <summary>Tools > Options, Edit: the label variant of each time unit (0, 1, 2) and the space before it.</summary>
    public class Anon_MPPFile_Options_Edit {  // name unknown: anonymous type of a member
        public bool TimeUnits_AddSpaceBeforeLabel { get; set; }
        public int TimeUnits_Days { get; set; }
        public int TimeUnits_Hours { get; set; }
        public int TimeUnits_Minutes { get; set; }
        public int TimeUnits_Months { get; set; }
        public int TimeUnits_Weeks { get; set; }
        public int TimeUnits_Years { get; set; }
    }

    /// <summary>Tools > Options, Schedule: the units durations and work are entered in (TimeUnitsEnum values).</summary>
    public class Anon_MPPFile_Options_Schedule {  // name unknown: anonymous type of a member
        public int DurationTypeUnits { get; set; }
        public int WorkTypeUnits { get; set; }
    }

    /// <summary>The currency of the file: digits, symbol, placement (0 "$1", 1 "1$", 2 "$ 1", 3 "1 $") and ISO code.</summary>
    public class CurrencySettings {
        // The codes the options dialog lists; CurrencyName is an index into them.
        internal static readonly string[] Codes = { "AUD", "BRL", "CAD", "CHF", "CNY", "DKK", "EUR", "GBP", "HKD", "HUF",
            "JPY", "MXN", "NOK", "NZD", "RON", "SEK", "USD", "ZAR" };
        int currencyName = Array.IndexOf(Codes, "USD");

        public int CurrencyDigits { get; set; } = 2;

        /// <summary>Index of the currency code in the options dialog's list.</summary>
        public int CurrencyName
        {
            get { return currencyName; }
            set
            {
                currencyName = value;
                if (value >= 0 && value < Codes.Length)
                {
                    Code = Codes[value];
                }
            }
        }

        public string CurrencySymbol { get; set; } = "$";
        public int SymbolPosition { get; set; }

        /// <summary>The ISO currency code (MSPDI CurrencyCode).</summary>
        internal string Code { get; set; } = "USD";

        public string getCurrencyName() {
            return Code;
        }

        internal void SetCode(string code)
        {
            Code = code;
            currencyName = Array.IndexOf(Codes, code);
        }
    }

    /// <summary>A custom field of the file: its alias (Name) from the MSPDI extended attribute definitions.</summary>
    public class CustomField {
        public int CustomAttribute { get; set; }
        public global::Velvario.MPPPCL.Mpp.GraphicalIndicators Indicators { get; set; }
        public string Name { get; set; } = "";
        /// <summary>The full MSPDI field id (e.g. 188743731 for task Text1).</summary>
        internal int FieldID { get; set; }
        /// <summary>The field's property name (e.g. Text1).</summary>
        internal string FieldName { get; set; }
    }

    /// <summary>The custom field definitions of a file by field id; a missing id gives null.</summary>
    public class CustomFieldList : global::Velvario.MPPPCL.Support.Collections.SortedList {
        public new CustomField this[object key]
        {
            get { return (CustomField)base[key]; }
            set { base[key] = value; }
        }
    }

    /// <summary>Default start and end of a working day; the set... properties are how the importers set them.</summary>
    public class DateTimeSettings {
        public System.DateTime DefaultEndTimeAsDate { get { return setDefaultEndTime; } }
        public System.DateTime DefaultStartTimeAsDate { get { return setDefaultStartTime; } }
        public System.DateTime setDefaultEndTime { get; set; } = DateTime.MinValue.AddHours(17);
        public System.DateTime setDefaultStartTime { get; set; } = DateTime.MinValue.AddHours(8);
    }

    /// <summary>Calendar options and default rates; the set... properties are how the importers set them.</summary>
    public class DefaultSettings {
        public int DefaultHoursInDay { get { return (int)Math.Round(setDefaultHoursInDay); } }
        public int DefaultHoursInWeek { get { return (int)Math.Round(setDefaultHoursInWeek); } }
        public int setDefaultDurationUnits { get; set; } = (int)TimeUnitsEnum.Days;
        public float setDefaultHoursInDay { get; set; } = 8;
        public float setDefaultHoursInWeek { get; set; } = 40;
        public global::Velvario.MPPPCL.Mpp.MPXRate setDefaultOvertimeRate { get; set; } = new MPXRate(0, (int)TimeUnitsEnum.Hours);
        public global::Velvario.MPPPCL.Mpp.MPXRate setDefaultStandardRate { get; set; } = new MPXRate(0, (int)TimeUnitsEnum.Hours);
        public int setDefaultWorkUnits { get; set; } = (int)TimeUnitsEnum.Hours;
        public bool setSplitInProgressTasks { get; set; } = true;
        public bool setUpdatingTaskStatusUpdatesResourceStatus { get; set; } = true;
        /// <summary>Days per month (MSPDI DaysPerMonth).</summary>
        internal int DaysPerMonth { get; set; } = 20;
    }

    /// <summary>
    /// One link of a local task with a task of another project. LocalTask is this file's
    /// placeholder of the other project's task; RemoteTask that task as the other file has it now.
    /// </summary>
    public class ExternalLink {
        public global::Velvario.MPPPCL.Mpp.Task LocalTask { get; set; }

        /// <summary>The task of the other file, null when that file could not be opened.</summary>
        internal Task RemoteTask { get; set; }
        /// <summary>The relation in this file, null for a link found only in the other file.</summary>
        public MPPRelation Relation { get; set; }
        public LinkType Type { get; set; }
        /// <summary>True for a link that the other file has and this file doesn't yet.</summary>
        public bool IsNew { get; set; }
        /// <summary>This file's own task at the other end of the link.</summary>
        internal Task OwnTask { get; set; }
        /// <summary>Names of the fields (Name, Start, Finish, Duration, PercentComplete) where the placeholder differs.</summary>
        public List<string> Differences { get; private set; } = new List<string>();

        /// <summary>Finds the other file's task again in a newer copy of that file and compares.</summary>
        public void RecomputeDifferences(global::Velvario.MPPPCL.Mpp.MPPFile p0) {
            RemoteTask = null;
            if (p0 != null && LocalTask != null)
            {
                RemoteTask = p0.getTaskByUniqueID(LocalTask.ExternalTask_UID) ?? p0.getTaskByID(LocalTask.ExternalTask_ID);
            }
            ComputeDifferences();
        }

        internal void ComputeDifferences()
        {
            Differences.Clear();
            if (LocalTask == null || RemoteTask == null)
            {
                return;
            }
            if (LocalTask.Name != RemoteTask.Name) Differences.Add("Name");
            if (((DateTime)LocalTask.Start) != ((DateTime)RemoteTask.Start)) Differences.Add("Start");
            if (((DateTime)LocalTask.Finish) != ((DateTime)RemoteTask.Finish)) Differences.Add("Finish");
            if (Minutes(LocalTask.Duration) != Minutes(RemoteTask.Duration)) Differences.Add("Duration");
            if (Percent(LocalTask.PercentComplete) != Percent(RemoteTask.PercentComplete)) Differences.Add("PercentComplete");
        }

        /// <summary>Copies the other file's values into the placeholder; a new link gets its relation.</summary>
        internal void Accept(MPPFile file)
        {
            if (RemoteTask != null && LocalTask != null)
            {
                LocalTask.Name = RemoteTask.Name;
                LocalTask.Start = RemoteTask.Start == null ? null : new MPPDate(file, RemoteTask.Start.Date);
                LocalTask.Finish = RemoteTask.Finish == null ? null : new MPPDate(file, RemoteTask.Finish.Date);
                LocalTask.Duration = RemoteTask.Duration == null ? null : new MPPDuration(file, RemoteTask.Duration, MspdiFields.DurationFormatCode(RemoteTask.Duration));
                LocalTask.PercentComplete = RemoteTask.PercentComplete == null ? null : new MPPPercent(file, RemoteTask.PercentComplete.Percent);
            }
            if (IsNew && OwnTask != null && LocalTask != null)
            {
                MPPRelation rel = Type == LinkType.Predecessor
                    ? MPPRelation.Link(file, LocalTask, OwnTask, RelationEnum.FS, null)
                    : MPPRelation.Link(file, OwnTask, LocalTask, RelationEnum.FS, null);
                Relation = rel;
                IsNew = false;
            }
            Differences.Clear();
        }

        static double Minutes(MPPDuration d)
        {
            return d == null ? 0 : Math.Round(d.Minutes, 3);
        }

        static decimal Percent(MPPPercent p)
        {
            return p == null ? 0 : p.Percent;
        }
    }

    /// <summary>A task of this file with its links to tasks of other projects.</summary>
    public class ExternalLinkedTask {
        readonly MPPFile file;

        public ExternalLinkedTask(global::Velvario.MPPPCL.Mpp.MPPFile p0, global::Velvario.MPPPCL.Mpp.Task p1) {
            file = p0;
            Task = p1;
            ExternalLinks = new Support.Collections.ArrayList();
        }

        internal Task Task { get; private set; }

        public global::Velvario.MPPPCL.Support.Collections.ArrayList ExternalLinks { get; set; }

        /// <summary>Adds a link: the local placeholder, the other file's task (null when not opened), the relation and its direction.</summary>
        public void addExternalLink(global::Velvario.MPPPCL.Mpp.Task p0, global::Velvario.MPPPCL.Mpp.Task p1, global::Velvario.MPPPCL.Mpp.MPPRelation p2, global::Velvario.MPPPCL.Mpp.LinkType p3) {
            addExternalLink(p0, p1, p2, p3, false);
        }

        /// <summary>As above; isNew marks a link the other file has and this file doesn't yet.</summary>
        public void addExternalLink(global::Velvario.MPPPCL.Mpp.Task p0, global::Velvario.MPPPCL.Mpp.Task p1, object p2, global::Velvario.MPPPCL.Mpp.LinkType p3, bool p4) {
            ExternalLink link = new ExternalLink();
            link.LocalTask = p0;
            link.RemoteTask = p1;
            link.Relation = p2 as MPPRelation;
            link.Type = p3;
            link.IsNew = p4;
            link.OwnTask = Task;
            link.ComputeDifferences();
            ExternalLinks.Add(link);
        }
    }

    public enum LinkType { Successor, Predecessor }

    public class MPPExportFormat {
    }

    /// <summary>
    /// A project plan. It is read from and written to Microsoft Project XML (MSPDI); a binary
    /// .mpp is refused. The Project Server importers build one in memory (addTask, addResource,
    /// ... then PostProcessing).
    /// </summary>
    public class MPPFile {
        static int lastId;

        /// <summary>A new, empty file (path, an id or 0 for a new one, language); Reprocess reads its contents.</summary>
        public MPPFile(string p0, int p1, global::Velvario.MPPPCL.Mpp.Lang p2) {
            Init(p0, p2);
            ID = p1 != 0 ? p1 : Interlocked.Increment(ref lastId);
        }

        /// <summary>Reads a file from a stream (stream, path, language, read only).</summary>
        public MPPFile(System.IO.Stream p0, string p1, global::Velvario.MPPPCL.Mpp.Lang p2, bool p3) {
            Init(p1, p2);
            ID = Interlocked.Increment(ref lastId);
            Reprocess(p0);
            if (p3)
            {
                IsEditable = false;
            }
        }

        void Init(string path, Lang lang)
        {
            Lang = lang;
            Path = path ?? "";
            ProjectPath = Path;
            mFileName = Path;
            Project = System.IO.Path.GetFileName(Path.Replace('\\', '/'));
            OptionsViewDate = lang != null ? new OptionsViewDate(lang) : null;
            DatePattern = new MPPDatePattern();
            Clear();
        }

        /// <summary>Empties the file: no tasks, resources, calendars, default settings.</summary>
        void Clear()
        {
            AllTasks = new Support.Collections.ArrayList();
            AllResources = new Support.Collections.ArrayList();
            AllResourceAssignments = new Support.Collections.ArrayList();
            AssignmentsByAssignID = new Support.Collections.Hashtable();
            Calendars = new Support.Collections.ArrayList();
            TasksIDs = new Support.Collections.SortedList();
            TasksUniqueIDs = new Support.Collections.SortedList();
            SubProjectsInfo = new Support.Collections.SortedList();
            ExternalLinkedTasks = new Support.Collections.SortedList();
            Task_Custom_Fields = new CustomFieldList();
            Resource_Custom_Fields = new CustomFieldList();
            Task_Enterprise_Extra_Fields = new Support.Collections.ArrayList();
            Resource_Enterprise_Extra_Fields = new Support.Collections.ArrayList();
            Views = new ViewDictionary();
            Tables = new Support.Collections.ArrayList();
            Filters = new Support.Collections.ArrayList();
            ProjectHeader = new ProjectHeader();
            CurrencySettings = new CurrencySettings();
            DateTimeSettings = new DateTimeSettings();
            DefaultSettings = new DefaultSettings();
            Options = new Options(new byte[0]);
            ResourcePool = new ResourcePoolInfo();
            poolAssignments.Clear();
            ProjectTask = null;
            EarliestStart = DateTime.MinValue;
            IsEditable = true;
            Sources = new Dictionary<object, MspdiSource>(ReferenceComparer.Instance);
            SourceRoot = null;
            ProjectTextsAsRead = null;
            columnsTask = null;
            columnsResource = null;
            UpdateCurrencyFormat();
        }

        // ---- statics ----

        /// <summary>The folder of the library's own files (the site's bin folder).</summary>
        public static string AppPath { get; set; }
        /// <summary>The folder of settings files.</summary>
        public static string SettingsPath { get; set; }
        /// <summary>The template of views, tables, filters and bar styles (start{lang}.dat).</summary>
        public static global::Velvario.MPPPCL.Mpp.GlobalXml Global { get; set; }
        public static global::Velvario.MPPPCL.Mpp.GlobalXml Global98 { get; set; }

        // ---- identity ----

        /// <summary>Identifies this opened file (page methods send it to the browser).</summary>
        public int ID { get; set; }
        public global::Velvario.MPPPCL.Mpp.Lang Lang { get; set; }
        /// <summary>Where the file was opened from.</summary>
        public string Path { get; set; }
        /// <summary>The path of the project as other projects refer to it (external links, subprojects).</summary>
        public string ProjectPath { get; set; }
        /// <summary>The file name shown for the project.</summary>
        public string mFileName { get; set; }
        /// <summary>The name of the project file.</summary>
        public string Project { get; set; }
        /// <summary>False for files opened read only.</summary>
        public bool IsEditable { get; set; }

        // ---- contents ----

        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllTasks { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllResources { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllResourceAssignments { get; set; }
        /// <summary>Assignments by their unique id.</summary>
        public global::Velvario.MPPPCL.Support.Collections.Hashtable AssignmentsByAssignID { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Calendars { get; set; }
        /// <summary>Tasks by ID.</summary>
        public global::Velvario.MPPPCL.Support.Collections.SortedList TasksIDs { get; set; }
        /// <summary>Tasks by unique ID.</summary>
        public global::Velvario.MPPPCL.Support.Collections.SortedList TasksUniqueIDs { get; set; }
        /// <summary>The project summary task (unique ID 0), when the file has one.</summary>
        public global::Velvario.MPPPCL.Mpp.Task ProjectTask { get; set; }
        /// <summary>The earliest start of the project and its tasks.</summary>
        public System.DateTime EarliestStart { get; set; }
        /// <summary>SubprojectInfo of inserted projects by task unique ID.</summary>
        public global::Velvario.MPPPCL.Support.Collections.SortedList SubProjectsInfo { get; set; }
        public global::Velvario.MPPPCL.Mpp.ResourcePoolInfo ResourcePool { get; set; }
        /// <summary>ExternalLinkedTask by task ID (filled by the caller's link scan).</summary>
        public global::Velvario.MPPPCL.Support.Collections.SortedList ExternalLinkedTasks { get; set; }
        /// <summary>CustomField by field id (low 16 bits) of task custom fields with a definition in the file.</summary>
        public CustomFieldList Task_Custom_Fields { get; set; }
        public CustomFieldList Resource_Custom_Fields { get; set; }
        /// <summary>Titles of enterprise fields by field id (none in MSPDI files read here).</summary>
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Task_Enterprise_Extra_Fields { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Resource_Enterprise_Extra_Fields { get; set; }

        // ---- settings ----

        public global::Velvario.MPPPCL.Mpp.ProjectHeader ProjectHeader { get; set; }
        public global::Velvario.MPPPCL.Mpp.CurrencySettings CurrencySettings { get; set; }
        public global::Velvario.MPPPCL.Mpp.DateTimeSettings DateTimeSettings { get; set; }
        public global::Velvario.MPPPCL.Mpp.DefaultSettings DefaultSettings { get; set; }
        public global::Velvario.MPPPCL.Mpp.Options Options { get; set; }
        public global::Velvario.MPPPCL.Mpp.OptionsViewDate OptionsViewDate { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPDatePattern DatePattern { get; set; }

        internal double MinutesPerDay
        {
            get { return DefaultSettings != null && DefaultSettings.setDefaultHoursInDay > 0 ? DefaultSettings.setDefaultHoursInDay * 60.0 : 480; }
        }

        internal double MinutesPerWeek
        {
            get { return DefaultSettings != null && DefaultSettings.setDefaultHoursInWeek > 0 ? DefaultSettings.setDefaultHoursInWeek * 60.0 : 2400; }
        }

        internal int DaysPerMonth
        {
            get { return DefaultSettings != null && DefaultSettings.DaysPerMonth > 0 ? DefaultSettings.DaysPerMonth : 20; }
        }

        // ---- views (filled from the file or the template by GlobalXml.ReadViewDefinitions) ----

        public global::Velvario.MPPPCL.Mpp.ViewData ActiveViewData { get; set; }
        public global::Velvario.MPPPCL.Mpp.ViewDictionary Views { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Tables { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Filters { get; set; }
        public string DefaultViewName { get; set; }
        public string DefaultViewBottomName { get; set; }
        public string DefaultFilterName { get; set; }
        /// <summary>Whether the window shows a second view below the first.</summary>
        public bool WindowSplit { get; set; }

        ColumnTitles columnTitles;
        Dictionary<int, ColumnTitle> columnsTask;
        Dictionary<int, ColumnTitle> columnsResource;

        /// <summary>Titles of the task and resource fields in the file's language.</summary>
        public global::Velvario.MPPPCL.Mpp.ColumnTitles Column_Titles {
            get
            {
                if (columnTitles == null)
                {
                    columnTitles = new ColumnTitles(Lang);
                }
                return columnTitles;
            }
            set { columnTitles = value; }
        }

        /// <summary>Title of every task field by field id, with the file's custom field alias.</summary>
        public System.Collections.Generic.Dictionary<int, global::Velvario.MPPPCL.Mpp.ColumnTitle> ColumnsTask {
            get
            {
                if (columnsTask == null)
                {
                    columnsTask = BuildColumns(Column_Titles.TASK_COLUMNS, Task_Custom_Fields);
                }
                return columnsTask;
            }
            set { columnsTask = value; }
        }

        public System.Collections.Generic.Dictionary<int, global::Velvario.MPPPCL.Mpp.ColumnTitle> ColumnsResource {
            get
            {
                if (columnsResource == null)
                {
                    columnsResource = BuildColumns(Column_Titles.RESOURCE_COLUMNS, Resource_Custom_Fields);
                }
                return columnsResource;
            }
            set { columnsResource = value; }
        }

        static Dictionary<int, ColumnTitle> BuildColumns(Dictionary<int, string> titles, Support.Collections.SortedList custom)
        {
            Dictionary<int, ColumnTitle> columns = new Dictionary<int, ColumnTitle>();
            if (titles == null)
            {
                return columns;
            }
            foreach (KeyValuePair<int, string> title in titles)
            {
                ColumnTitle column = new ColumnTitle();
                column.Name = title.Value;
                CustomField field = custom == null ? null : custom[title.Key] as CustomField;
                column.CustomName = field == null ? "" : field.Name ?? "";
                column.HasCustom = column.CustomName.Length > 0;
                columns[title.Key] = column;
            }
            return columns;
        }

        /// <summary>Titles of all task fields, sorted (sort and page setup lists).</summary>
        public global::Velvario.MPPPCL.Support.Collections.ArrayList TaskFields {
            get { return SortedTitles(Column_Titles.TASK_COLUMNS); }
            set { }
        }

        public global::Velvario.MPPPCL.Support.Collections.ArrayList ResourceFields {
            get { return SortedTitles(Column_Titles.RESOURCE_COLUMNS); }
            set { }
        }

        static Support.Collections.ArrayList SortedTitles(Dictionary<int, string> titles)
        {
            List<string> list = new List<string>();
            if (titles != null)
            {
                foreach (string title in titles.Values)
                {
                    if (!string.IsNullOrEmpty(title) && !list.Contains(title))
                    {
                        list.Add(title);
                    }
                }
            }
            list.Sort(StringComparer.CurrentCulture);
            Support.Collections.ArrayList result = new Support.Collections.ArrayList(list.Count);
            result.AddRange(list);
            return result;
        }

        // ---- the file as read ----

        /// <summary>Elements as read and values as made from them, by task, resource, assignment and calendar.</summary>
        internal Dictionary<object, MspdiSource> Sources { get; private set; }
        /// <summary>The Project element as read (null for a file made in memory).</summary>
        internal XElement SourceRoot { get; set; }
        /// <summary>The project's values as element texts when read (MspdiWriter.ProjectTexts).</summary>
        internal Dictionary<string, string> ProjectTextsAsRead { get; set; }

        // ---- reading and writing ----

        /// <summary>Reads the file's contents from a stream of Microsoft Project XML.</summary>
        public void Reprocess(System.IO.Stream p0) {
            if (p0 == null)
            {
                throw new MPXException("No file to read.");
            }
            MemoryStream data = new MemoryStream();
            p0.CopyTo(data);
            byte[] bytes = data.ToArray();
            if (bytes.Length >= 8 && bytes[0] == 0xD0 && bytes[1] == 0xCF && bytes[2] == 0x11 && bytes[3] == 0xE0)
            {
                throw new MPXException("\"" + System.IO.Path.GetFileName(Path.Replace('\\', '/')) + "\" is a binary Microsoft Project (.mpp) file, which this viewer can't read. "
                    + "Save the plan in Microsoft Project as XML (File > Save As > XML Format) and open that file.");
            }
            XDocument doc;
            try
            {
                data.Position = 0;
                doc = XDocument.Load(data);
            }
            catch (Exception ex)
            {
                throw new MPXException("\"" + System.IO.Path.GetFileName(Path.Replace('\\', '/')) + "\" is not a Microsoft Project XML file: " + ex.Message, ex);
            }
            XElement root = doc.Root;
            if (root == null || root.Name != MspdiFields.Ns + "Project")
            {
                throw new MPXException("\"" + System.IO.Path.GetFileName(Path.Replace('\\', '/')) + "\" is not a Microsoft Project XML file (its root must be a Project element in namespace "
                    + MspdiFields.Ns.NamespaceName + ").");
            }
            Clear();
            SourceRoot = new XElement(root);
            MspdiReader.Read(this, root);
            GlobalXml.ReadViewDefinitions(this, root);
        }

        /// <summary>Writes the file as Microsoft Project XML ("MPP" and "XML" both write it).</summary>
        public void Save(System.IO.MemoryStream p0, string p1) {
            XElement root = MspdiWriter.Write(this);
            GlobalXml.WriteViewDefinitions(this, root);
            XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root);
            using (StreamWriter writer = new StreamWriter(new NonClosingStream(p0), new UTF8Encoding(false)))
            {
                doc.Save(writer);
            }
        }

        /// <summary>Same as Save.</summary>
        public void Export(System.IO.MemoryStream p0, string p1) {
            Save(p0, p1);
        }

        public void Dispose() {
            AllTasks.Clear();
            AllResources.Clear();
            AllResourceAssignments.Clear();
            AssignmentsByAssignID.Clear();
            Calendars.Clear();
            TasksIDs.Clear();
            TasksUniqueIDs.Clear();
            Sources.Clear();
            SourceRoot = null;
        }

        // ---- building ----

        /// <summary>A new task at the end of the file.</summary>
        public global::Velvario.MPPPCL.Mpp.Task addTask() {
            Task task = new Task();
            task.ParentFile = this;
            PrepareTask(task);
            AllTasks.Add(task);
            return task;
        }

        /// <summary>A new resource at the end of the file.</summary>
        public global::Velvario.MPPPCL.Mpp.Resource addResource() {
            Resource resource = new Resource(this, false);
            resource.ParentFile = this;
            PrepareResource(resource);
            AllResources.Add(resource);
            return resource;
        }

        /// <summary>A new base calendar with the next free unique id; the caller adds it to Calendars.</summary>
        public global::Velvario.MPPPCL.Mpp.MPXCalendar addBaseCalendar() {
            MPXCalendar calendar = new MPXCalendar();
            calendar.UniqueID = NextCalendarUid();
            calendar.ResourceID = -1;
            return calendar;
        }

        /// <summary>A new resource calendar based on the base calendar with the given unique id; the caller adds it to Calendars.</summary>
        public global::Velvario.MPPPCL.Mpp.MPXCalendar addResourceCalendar(int p0) {
            MPXCalendar calendar = new MPXCalendar();
            calendar.UniqueID = NextCalendarUid();
            calendar.BaseCalendar = getBaseCalendarByUniqueID(p0) ?? GetProjectCalendar();
            return calendar;
        }

        int NextCalendarUid()
        {
            int max = 0;
            foreach (MPXCalendar cal in Calendars)
            {
                max = Math.Max(max, cal.UniqueID);
            }
            return max + 1;
        }

        internal void PrepareTask(Task task)
        {
            if (task.Predecessors == null) task.Predecessors = new MPPRelationList();
            if (task.Successors == null) task.Successors = new MPPRelationList();
            if (task.UniqueIDPredecessors == null) task.UniqueIDPredecessors = task.Predecessors;
            if (task.UniqueIDSuccessors == null) task.UniqueIDSuccessors = task.Successors;
            if (task.WBSPredecessors == null) task.WBSPredecessors = task.Predecessors;
            if (task.WBSSuccessors == null) task.WBSSuccessors = task.Successors;
            if (task.ResourceAssignments == null) task.ResourceAssignments = new Support.Collections.ArrayList();
            if (task.Highlighted == null) task.Highlighted = new Support.Collections.ArrayList();
        }

        internal void PrepareResource(Resource resource)
        {
            if (resource.ResourceAssignments == null) resource.ResourceAssignments = new Support.Collections.ArrayList();
            if (resource.Highlighted == null) resource.Highlighted = new Support.Collections.ArrayList();
        }

        // ---- lookups ----

        public global::Velvario.MPPPCL.Mpp.Task getTaskByUniqueID(int p0) {
            return FindTask(TasksUniqueIDs, p0, t => t.UniqueID);
        }

        public global::Velvario.MPPPCL.Mpp.Task getTaskByID(int p0) {
            return FindTask(TasksIDs, p0, t => t.ID);
        }

        /// <summary>The task under that key in the index, else the first task whose key matches.</summary>
        Task FindTask(Support.Collections.SortedList index, int key, Func<Task, int> keyOf)
        {
            Task task = index == null ? null : index[key] as Task;
            if (task != null)
            {
                return task;
            }
            foreach (Task t in AllTasks)
            {
                if (keyOf(t) == key)
                {
                    return t;
                }
            }
            return null;
        }

        public global::Velvario.MPPPCL.Mpp.Resource getResourceByUniqueID(int p0) {
            foreach (Resource r in AllResources)
            {
                if (r.UniqueID == p0)
                {
                    return r;
                }
            }
            return null;
        }

        public global::Velvario.MPPPCL.Mpp.MPXCalendar getBaseCalendarByUniqueID(int p0) {
            foreach (MPXCalendar cal in Calendars)
            {
                if (cal.UniqueID == p0)
                {
                    return cal;
                }
            }
            return null;
        }

        /// <summary>
        /// The project calendar (named by ProjectHeader.Calendar); the first base calendar when no
        /// calendar has that name; a new "Standard" calendar when the file has none.
        /// </summary>
        public global::Velvario.MPPPCL.Mpp.MPXCalendar GetProjectCalendar() {
            string name = ProjectHeader.Calendar;
            MPXCalendar first = null;
            foreach (MPXCalendar cal in Calendars)
            {
                if (cal.BaseCalendar == null && first == null)
                {
                    first = cal;
                }
                if (name != null && cal.Name == name && cal.BaseCalendar == null)
                {
                    return cal;
                }
            }
            if (first != null)
            {
                return first;
            }
            MPXCalendar standard = MPXCalendar.CreateStandard(string.IsNullOrEmpty(name) ? "Standard" : name);
            standard.UniqueID = NextCalendarUid();
            standard.ResourceID = -1;
            Calendars.Add(standard);
            if (string.IsNullOrEmpty(ProjectHeader.Calendar))
            {
                ProjectHeader.Calendar = standard.Name;
            }
            return standard;
        }

        public static global::Velvario.MPPPCL.Mpp.Task[] ToArrayOfTasks(global::Velvario.MPPPCL.Support.Collections.ArrayList p0) {
            Task[] tasks = new Task[p0 == null ? 0 : p0.Count];
            for (int i = 0; i < tasks.Length; i++)
            {
                tasks[i] = (Task)p0[i];
            }
            return tasks;
        }

        /// <summary>Plain notes text as RTF (the form the Notes fields hold).</summary>
        public string GetNotesRTF(string p0) {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
            string text = (p0 ?? "").Replace("\r\n", "\n").Replace('\r', '\n');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': rtf.Append(@"\\"); break;
                    case '{': rtf.Append(@"\{"); break;
                    case '}': rtf.Append(@"\}"); break;
                    case '\n': rtf.Append(@"\par "); break;
                    case '\t': rtf.Append(@"\tab "); break;
                    default:
                        if (c > 127)
                        {
                            rtf.Append(@"\u").Append(((int)(short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                        }
                        else
                        {
                            rtf.Append(c);
                        }
                        break;
                }
            }
            return rtf.Append('}').ToString();
        }

        /// <summary>Plain text of RTF notes.</summary>
        internal static string NotesText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.StartsWith(@"{\rtf"))
            {
                return rtf ?? "";
            }
            StringBuilder text = new StringBuilder();
            int depth = 0;
            int skipDepth = -1;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{') { depth++; continue; }
                if (c == '}') { if (depth == skipDepth) skipDepth = -1; depth--; continue; }
                if (c == '\\')
                {
                    if (i + 1 < rtf.Length && (rtf[i + 1] == '\\' || rtf[i + 1] == '{' || rtf[i + 1] == '}'))
                    {
                        if (skipDepth < 0) text.Append(rtf[i + 1]);
                        i++;
                        continue;
                    }
                    int start = ++i;
                    while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                    string word = rtf.Substring(start, i - start);
                    int numStart = i;
                    while (i < rtf.Length && (char.IsDigit(rtf[i]) || rtf[i] == '-')) i++;
                    string num = rtf.Substring(numStart, i - numStart);
                    if (i < rtf.Length && rtf[i] != ' ') i--;
                    if (word == "fonttbl" || word == "colortbl" || word == "stylesheet" || word == "info" || word == "pict")
                    {
                        skipDepth = depth;
                    }
                    else if (skipDepth < 0)
                    {
                        if (word == "par" || word == "line") text.Append('\n');
                        else if (word == "tab") text.Append('\t');
                        else if (word == "u" && num.Length > 0)
                        {
                            text.Append((char)(ushort)short.Parse(num, CultureInfo.InvariantCulture));
                            if (i + 1 < rtf.Length && rtf[i + 1] == '?') i++;
                        }
                    }
                    continue;
                }
                if (skipDepth < 0 && c != '\r' && c != '\n')
                {
                    text.Append(c);
                }
            }
            return text.ToString().TrimEnd('\n');
        }

        // Fields the viewer may change in a file open for update: Name, Notes (15, and 94 as the phone page asks),
        // Duration, % Complete, Start, Finish.
        static readonly int[] EditableFields = { 14, 15, 29, 32, 35, 36, 94 };

        /// <summary>Whether a task field (id) may be changed in this file.</summary>
        public bool IsFieldEditable(int p0) {
            return IsEditable && Array.IndexOf(EditableFields, p0) >= 0;
        }

        /// <summary>Makes the currency settings usable after they were set: digits 0 to 10, a placement of 0 to 3, a symbol.</summary>
        public void UpdateCurrencyFormat() {
            CurrencySettings cs = CurrencySettings;
            cs.CurrencyDigits = Math.Max(0, Math.Min(10, cs.CurrencyDigits));
            cs.SymbolPosition = Math.Max(0, Math.Min(3, cs.SymbolPosition));
            if (cs.CurrencySymbol == null)
            {
                cs.CurrencySymbol = "";
            }
        }

        /// <summary>Records how far loading has got (percent).</summary>
        public void RaiseLoadProgressChanged(int p0) {
            LoadProgress = Math.Max(0, Math.Min(100, p0));
        }

        /// <summary>Load progress in percent (RaiseLoadProgressChanged).</summary>
        internal int LoadProgress { get; private set; }

        /// <summary>
        /// Completes a file after its tasks, resources and assignments were read or built: task
        /// order, lookups, outline (parents, children, summary flags, outline numbers), the project
        /// summary task, the list of assignments and the project's dates.
        /// </summary>
        public void PostProcessing() {
            foreach (Task task in AllTasks)
            {
                if (task.ParentFile == null) task.ParentFile = this;
                PrepareTask(task);
            }
            foreach (Resource resource in AllResources)
            {
                if (resource.ParentFile == null) resource.ParentFile = this;
                PrepareResource(resource);
            }
            // Tasks in ID order (a stable sort: equal IDs keep their order).
            List<Task> byId = AllTasks.Cast<Task>().OrderBy(t => t.ID).ToList();
            AllTasks.Clear();
            foreach (Task task in byId) AllTasks.Add(task);

            TasksIDs = new Support.Collections.SortedList();
            TasksUniqueIDs = new Support.Collections.SortedList();
            foreach (Task task in AllTasks)
            {
                if (!TasksUniqueIDs.ContainsKey(task.UniqueID)) TasksUniqueIDs.Add(task.UniqueID, task);
                if (!TasksIDs.ContainsKey(task.ID)) TasksIDs.Add(task.ID, task);
            }
            ProjectTask = TasksUniqueIDs[0] as Task;
            BuildOutline();
            BuildAssignmentLists();

            UpdateProjectDates();
            // A file built in memory (the Project Server importers) has no definitions of its own: the template's.
            if (SourceRoot == null) GlobalXml.ReadViewDefinitions(this, null);
            RaiseLoadProgressChanged(100);
        }

        // The project's start and finish from its tasks when unset, the earliest start, a title.
        internal void UpdateProjectDates()
        {
            DateTime start = DateTime.MaxValue, finish = DateTime.MinValue;
            foreach (Task task in AllTasks)
            {
                if (task.IsNull) continue;
                DateTime d;
                if (MspdiFields.TryDate(task.Start, out d) && d < start) start = d;
                if (MspdiFields.TryDate(task.Finish, out d) && d > finish) finish = d;
            }
            if (ProjectHeader.StartDate.Year < 1980 && start != DateTime.MaxValue) ProjectHeader.StartDate = start;
            if (ProjectHeader.FinishDate.Year < 1980 && finish != DateTime.MinValue) ProjectHeader.FinishDate = finish;
            EarliestStart = ProjectHeader.StartDate.Year < 1980 || (start != DateTime.MaxValue && start < ProjectHeader.StartDate)
                ? (start == DateTime.MaxValue ? DateTime.Today : start) : ProjectHeader.StartDate;
            if (string.IsNullOrEmpty(ProjectHeader.ProjectTab))
            {
                ProjectHeader.ProjectTab = System.IO.Path.GetFileNameWithoutExtension(Project ?? "");
            }
        }

        // Parents and children from the outline levels in ID order (level 1 tasks are children of the project summary task),
        // then outline numbers where the file has none.
        void BuildOutline()
        {
            Task.LinkOutline(this);
            NumberOutline(AllTasks);
            foreach (Task task in AllTasks)
            {
                if (task.OutlineLevelOriginal == 0) task.OutlineLevelOriginal = task.OutlineLevel;
            }
        }

        // Outline numbers for tasks without one: the parent's number and the place among its children ("2.1").
        void NumberOutline(Support.Collections.ArrayList tasks)
        {
            int top = 0;
            foreach (Task task in tasks)
            {
                if (task.IsNull) continue;
                Task parent = task.ParentTask;
                bool topLevel = parent == null || (parent.UniqueID == 0 && parent.OutlineLevel == 0);
                if (task.UniqueID == 0 && task.OutlineLevel == 0) continue;
                if (topLevel && parent == null) top++;
                if (!string.IsNullOrEmpty(task.OutlineNumber)) continue;
                int place = parent == null ? top : parent.ChildTasks.IndexOf(task) + 1;
                task.OutlineNumber = (topLevel ? "" : (parent.OutlineNumber ?? "") + ".") + place.ToString(CultureInfo.InvariantCulture);
            }
            if (ProjectTask != null && string.IsNullOrEmpty(ProjectTask.OutlineNumber)) ProjectTask.OutlineNumber = "0";
        }

        // AllResourceAssignments and AssignmentsByAssignID from the tasks' assignments.
        void BuildAssignmentLists()
        {
            List<ResourceAssignment> seen = new List<ResourceAssignment>();
            HashSet<object> known = new HashSet<object>(ReferenceComparer.Instance);
            foreach (Task task in AllTasks)
            {
                foreach (ResourceAssignment ra in task.ResourceAssignments)
                {
                    if (!known.Add(ra)) continue;
                    if (ra.ParentFile == null) ra.ParentFile = this;
                    if (ra.Task == null) ra.Task = task;
                    if (ra.Resource != null)
                    {
                        PrepareResource(ra.Resource);
                        if (!ra.Resource.ResourceAssignments.Contains(ra)) ra.Resource.ResourceAssignments.Add(ra);
                    }
                    if (ra.Calendar == null)
                    {
                        ra.Calendar = ra.Resource != null && ra.Resource.ResourceCalendar != null ? ra.Resource.ResourceCalendar : GetProjectCalendar();
                    }
                    seen.Add(ra);
                }
            }
            AllResourceAssignments.Clear();
            foreach (ResourceAssignment ra in seen)
            {
                AllResourceAssignments.Add(ra);
                if (!AssignmentsByAssignID.ContainsKey(ra.AssignmentUniqueID))
                {
                    AssignmentsByAssignID.Add(ra.AssignmentUniqueID, ra);
                }
            }
        }

        /// <summary>Rebuilds each resource's list of assignments from the tasks (after tasks changed).</summary>
        public void reprocessResourceData() {
            foreach (Resource resource in AllResources)
            {
                PrepareResource(resource);
                resource.ResourceAssignments.Clear();
            }
            BuildAssignmentLists();
            foreach (ResourceAssignment ra in poolAssignments) ra.Resource.ResourceAssignments.Add(ra);
        }

        // ---- external links ----

        /// <summary>Takes over the other projects' values into every external link (Links Between Projects, Accept All).</summary>
        public void AcceptAllDifferences() {
            if (ExternalLinkedTasks == null)
            {
                return;
            }
            foreach (ExternalLinkedTask linked in ExternalLinkedTasks.GetValueList())
            {
                foreach (ExternalLink link in linked.ExternalLinks)
                {
                    link.Accept(this);
                }
            }
        }

        // ---- compare ----

        /// <summary>The rows of the last comparison (Compare).</summary>
        internal Support.Collections.ArrayList CompareRows { get; set; }

        static readonly Dictionary<string, Table> compareTables = new Dictionary<string, Table>();

        /// <summary>
        /// The comparison table of that name ("Compare Entry" ...) made by Compare, or null. Its
        /// columns depend only on the table compared, so all files share it.
        /// </summary>
        internal static Table FindCompareTable(string name)
        {
            lock (compareTables)
            {
                Table table;
                return name != null && compareTables.TryGetValue(name, out table) ? table : null;
            }
        }

        internal static void AddCompareTable(Table table)
        {
            lock (compareTables)
            {
                compareTables[table.Name] = table;
            }
        }

        /// <summary>
        /// Compares this file with an earlier version: the Task Sheet view gets one row per task
        /// of either file, and the table "Compare {table}" shows each field of the given table with
        /// its previous value beside it, and the kind of change.
        /// </summary>
        public void Compare(global::Velvario.MPPPCL.Mpp.MPPFile p0, string p1) {
            MspdiCompare.Compare(this, p0, p1);
        }

        // ---- resource pool ----

        /// <summary>The assignments in the pool's other projects of the resources shared with it (OpenResourcePool).</summary>
        readonly List<ResourceAssignment> poolAssignments = new List<ResourceAssignment>();

        /// <summary>The resource information that a resource shared with a pool takes from the pool.</summary>
        static readonly string[] PoolFields = { "Initials", "Group", "Code", "EmailAddress", "MaterialLabel", "WindowsUserAccount", "Workgroup", "Type",
            "MaxUnits", "AvailableFrom", "AvailableTo", "StandardRate", "OvertimeRate", "CostPerUse", "AccrueAt", "CanLevel", "Generic", "Inactive", "BookingType", "Notes", "NotesText" };

        /// <summary>
        /// Takes in the resource pool this project shares its resources with: each resource of this
        /// project that the pool holds (by name) takes the pool's resource information, and its
        /// assignments in the other projects (the pool's tasks but the external tasks of this
        /// project, known by its file name) count in its work, its load and its overallocation.
        /// </summary>
        public void OpenResourcePool(global::Velvario.MPPPCL.Mpp.MPPFile p0) {
            string name = SourceRoot == null ? null : MspdiFields.Text(SourceRoot, "Name");
            List<Resource> sharing = new List<Resource>();
            poolAssignments.Clear();
            foreach (Resource resource in AllResources)
            {
                Resource shared = resource.IsNull ? null : p0.AllResources.Cast<Resource>().FirstOrDefault(r => !r.IsNull && r.Name == resource.Name);
                if (shared == null) continue;
                sharing.Add(resource);
                foreach (string field in PoolFields)
                {
                    System.Reflection.PropertyInfo property = typeof(Resource).GetProperty(field);
                    property.SetValue(resource, property.GetValue(shared, null), null);
                }
                foreach (ResourceAssignment ra in shared.ResourceAssignments)
                {
                    string project = ra.Task.ExternalProjectPath == null ? null : System.IO.Path.GetFileName(ra.Task.ExternalProjectPath.Replace('\\', '/'));
                    if (project != null && (string.Equals(project, Project, StringComparison.OrdinalIgnoreCase) || string.Equals(project, name, StringComparison.OrdinalIgnoreCase))) continue;
                    ra.Resource = resource;
                    ra.ResourceUniqueID = resource.UniqueID;
                    poolAssignments.Add(ra);
                }
            }
            reprocessResourceData();
            foreach (Resource resource in sharing)
            {
                resource.Work = new MPPWork(this, TimeSpan.FromMinutes(resource.ResourceAssignments.Cast<ResourceAssignment>().Sum(ra => ra.Work == null ? 0 : ra.Work.Minutes)));
                resource.Overallocated = new MPPBool(this, resource.Overallocated.Bool || resource.TPDList.GetIntervalOverallocation(DateTime.MinValue, DateTime.MaxValue));
            }
        }
    }

    /// <summary>A link of a task with another task (its predecessor or successor), its type and lag.</summary>
    public class MPPRelation {
        /// <summary>The task at the other end.</summary>
        public global::Velvario.MPPPCL.Mpp.Task RelTask { get; set; }
        /// <summary>The lag.</summary>
        public global::Velvario.MPPPCL.Mpp.MPPDuration Duration { get; set; }
        public global::Velvario.MPPPCL.Mpp.RelationEnum Type { get; set; }

        /// <summary>The type as the link tables show it: FS, SS, FF or SF.</summary>
        public string TypeString {
            get { return Type.ToString(); }
            set { }
        }

        /// <summary>Links predecessor to successor both ways (each gets a relation naming the other) and gives the successor's.</summary>
        internal static MPPRelation Link(MPPFile file, Task predecessor, Task successor, RelationEnum type, MPPDuration lag)
        {
            if (lag == null)
            {
                lag = new MPPDuration(file, 0, 7);
            }
            file.PrepareTask(predecessor);
            file.PrepareTask(successor);
            MPPRelation pred = new MPPRelation();
            pred.RelTask = predecessor;
            pred.Type = type;
            pred.Duration = lag;
            successor.Predecessors.Add(pred);
            MPPRelation succ = new MPPRelation();
            succ.RelTask = successor;
            succ.Type = type;
            succ.Duration = lag;
            predecessor.Successors.Add(succ);
            return pred;
        }
    }

    /// <summary>A task's predecessors or successors.</summary>
    public class MPPRelationList {
        readonly List<MPPRelation> items = new List<MPPRelation>();

        public MPPRelationList() { }

        public global::Velvario.MPPPCL.Mpp.MPPRelation this[int p0] {
            get { return items[p0]; }
            set { items[p0] = value; }
        }

        public System.Collections.IEnumerator GetEnumerator() {
            return items.GetEnumerator();
        }

        public int Count {
            get { return items.Count; }
            set { }
        }

        internal void Add(MPPRelation relation)
        {
            items.Add(relation);
        }

        internal bool Remove(MPPRelation relation)
        {
            return items.Remove(relation);
        }

        internal void Clear()
        {
            items.Clear();
        }

        /// <summary>The links as the Predecessors field shows them ("2,5SS+1 day").</summary>
        public override string ToString()
        {
            return MPPFields.Relations(this, 47, null);
        }
    }

    /// <summary>Tools > Options settings kept with the file.</summary>
    public class Options {
        /// <summary>Options from a settings block; an empty block gives Microsoft Project's defaults.</summary>
        public Options(byte[] p0) {
            Edit = new Anon_MPPFile_Options_Edit();
            Edit.TimeUnits_Minutes = 1;
            Edit.TimeUnits_Hours = 1;
            Edit.TimeUnits_Days = 2;
            Edit.TimeUnits_Weeks = 1;
            Edit.TimeUnits_Months = 1;
            Edit.TimeUnits_Years = 1;
            Edit.TimeUnits_AddSpaceBeforeLabel = true;
            Schedule = new Anon_MPPFile_Options_Schedule();
            Schedule.DurationTypeUnits = (int)TimeUnitsEnum.Days;
            Schedule.WorkTypeUnits = (int)TimeUnitsEnum.Hours;
        }

        public global::Velvario.MPPPCL.Mpp.Anon_MPPFile_Options_Edit Edit { get; set; }
        public global::Velvario.MPPPCL.Mpp.Anon_MPPFile_Options_Schedule Schedule { get; set; }
    }

    /// <summary>Project information and file properties.</summary>
    public class ProjectHeader {
        public System.DateTime ActualFinish { get; set; }
        public System.DateTime ActualStart { get; set; }
        public string Author { get; set; } = "";
        public bool AutoAcceptExternalChanges { get; set; }
        public System.DateTime BaselineFinish { get; set; }
        public System.DateTime BaselineStart { get; set; }
        /// <summary>Name of the project calendar.</summary>
        public string Calendar { get; set; }
        public string Category { get; set; } = "";
        public string Comments { get; set; } = "";
        public string Company { get; set; } = "";
        public System.DateTime DateCreated { get; set; }
        public System.DateTime DateLastUpdated { get; set; }
        public System.DateTime DateStatus { get; set; }
        public string DocumentContents { get; set; } = "";
        public System.DateTime FinishDate { get; set; }
        /// <summary>First month of the fiscal year (1 = January).</summary>
        public int FiscalYear { get; set; } = 1;
        public string HyperlinkBase { get; set; } = "";
        public bool IndentName { get; set; } = true;
        /// <summary>True until the importers have seen the first task.</summary>
        public bool IsFirst { get; set; } = true;
        public string Keywords { get; set; } = "";
        public string Manager { get; set; } = "";
        public int Priority { get; set; } = 500;
        /// <summary>The project's title (shown as the page header).</summary>
        public string ProjectTab { get; set; } = "";
        public bool ShowExternalPredecessors { get; set; } = true;
        public bool ShowExternalSuccessors { get; set; } = true;
        public bool ShowOutlineNumber { get; set; }
        public bool ShowOutlineSymbol { get; set; } = true;
        public bool ShowProjectSummaryTask { get; set; }
        public bool ShowSummaryTasks { get; set; } = true;
        public System.DateTime StartDate { get; set; }
        /// <summary>Scheduled from the start date (true) or from the finish date.</summary>
        public bool StartSoon { get; set; } = true;
        public string Subject { get; set; } = "";
        /// <summary>First day of the week (0 = Sunday).</summary>
        public int WeekStartDay { get; set; }
    }

    /// <summary>Where the resource pool (sharer file) of the project is.</summary>
    public class ResourcePoolInfo {
        /// <summary>The path found to open (set by the caller's search).</summary>
        public string BrowsePath { get { return mResourcePoolBrowsePath; } }
        public string ResourcePoolLocalPath { get { return mResourcePoolLocalPath; } }
        public bool mFileExists { get; set; }
        public string mResourcePoolBrowsePath { get; set; }
        public string mResourcePoolLocalPath { get; set; }
        /// <summary>The pool's path as the file records it.</summary>
        public string mResourcePoolPath { get; set; }
        public string mResourcePoolRelativePath { get; set; }
    }

    /// <summary>Where an inserted project (subproject) is: as recorded, relative to the parent, next to the parent.</summary>
    public class SubprojectInfo {
        public SubprojectInfo() { }
        public int ID { get; set; }
        /// <summary>The path chosen to open (same as mPath).</summary>
        public string SubProjectLocalPath { get { return mPath; } set { mPath = value; } }
        /// <summary>The path as the parent file records it (same as mSubprojectPath).</summary>
        public string SubProjectPath { get { return mSubprojectPath; } set { mSubprojectPath = value; } }
        public int TaskUniqueId { get; set; }
        public bool fileExists { get; set; }
        public string mLocalPath { get; set; }
        /// <summary>The parent project's recorded path.</summary>
        public string mParentProject { get; set; }
        /// <summary>Where the parent project was opened from.</summary>
        public string mParentProjectLocal { get; set; }
        public string mPath { get; set; }
        public string mRelativePath { get; set; }
        public string mSubprojectPath { get; set; }
    }

    /// <summary>A stream wrapper that leaves the wrapped stream open when disposed.</summary>
    internal sealed class NonClosingStream : Stream
    {
        readonly Stream inner;
        internal NonClosingStream(Stream inner) { this.inner = inner; }
        public override bool CanRead { get { return inner.CanRead; } }
        public override bool CanSeek { get { return inner.CanSeek; } }
        public override bool CanWrite { get { return inner.CanWrite; } }
        public override long Length { get { return inner.Length; } }
        public override long Position { get { return inner.Position; } set { inner.Position = value; } }
        public override void Flush() { inner.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return inner.Seek(offset, origin); }
        public override void SetLength(long value) { inner.SetLength(value); }
        public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
        protected override void Dispose(bool disposing) { inner.Flush(); }
    }

    /// <summary>Compares objects by reference (tasks and resources as dictionary keys).</summary>
    internal sealed class ReferenceComparer : IEqualityComparer<object>
    {
        internal static readonly ReferenceComparer Instance = new ReferenceComparer();
        public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
        public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
    }

    internal sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
    {
        internal static readonly ReferenceComparer<T> Instance = new ReferenceComparer<T>();
        public bool Equals(T x, T y) { return ReferenceEquals(x, y); }
        public int GetHashCode(T obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
    }

    /// <summary>An element as read from the file and the property values made from it.</summary>
    internal sealed class MspdiSource
    {
        internal XElement Element;
        /// <summary>Property values as read (or defaulted), by property name.</summary>
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        /// <summary>Element names the file holds.</summary>
        internal readonly HashSet<string> Present = new HashSet<string>();
        /// <summary>Numbers read (minutes of durations and work, costs, percents) by element name.</summary>
        internal readonly Dictionary<string, double> Numbers = new Dictionary<string, double>();
        /// <summary>Predecessor links as read: relation -> element.</summary>
        internal Dictionary<MPPRelation, XElement> Links;
        /// <summary>The links' signature as read.</summary>
        internal string LinkSignature;
    }
}
