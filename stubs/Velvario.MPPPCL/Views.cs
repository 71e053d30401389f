// Part of the stand-in for the maker's library (Velvario.MPPPCL): views, tables, columns, filters, sorting and the view definitions (GlobalXml).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using ArrayList = Velvario.MPPPCL.Support.Collections.ArrayList;
using Hashtable = Velvario.MPPPCL.Support.Collections.Hashtable;

namespace Velvario.MPPPCL.Mpp
{
    // ------------------------------------------------------------------ enums

    /// <summary>
    /// Bits of a Gantt bar style's Style_ShowForTasks / Style_HideForTasks (Task.CheckStyleGantt):
    /// the kinds of task a bar is shown for (every bit of the show mask must hold) or hidden for
    /// (no bit of the hide mask may hold), in the order of Microsoft Project's Bar Styles list.
    /// Midpoints is the milestone bit; Slack is no condition but marks a bar drawn as slack.
    /// </summary>
    [Flags]
    public enum CheckStyleShow
    {
        Normal = 1 << 0,
        Milestone = 1 << 1,
        Midpoints = Milestone,
        Summary = 1 << 2,
        Critical = 1 << 3,
        Noncritical = 1 << 4,
        Marked = 1 << 5,
        Finished = 1 << 6,
        InProgress = 1 << 7,
        NotFinished = 1 << 8,
        NotStarted = 1 << 9,
        StartedLate = 1 << 10,
        FinishedLate = 1 << 11,
        StartedEarly = 1 << 12,
        FinishedEarly = 1 << 13,
        StartedOnTime = 1 << 14,
        FinishedOnTime = 1 << 15,
        Flag1 = 1 << 16,
        Flag2 = 1 << 17,
        Flag3 = 1 << 18,
        Flag4 = 1 << 19,
        Flag5 = 1 << 20,
        Flag6 = 1 << 21,
        Flag7 = 1 << 22,
        Flag8 = 1 << 23,
        Flag9 = 1 << 24,
        Flag10 = 1 << 25,
        Rollup = 1 << 26,
        RolledUp = Rollup,
        ProjectSummary = 1 << 27,
        Split = 1 << 28,
        External = 1 << 29,
        Slack = 1 << 30,
    }

    /// <summary>What a view, filter, table or field is about. Task, Tasks and TypeTask are one kind.</summary>
    public enum ClassType
    {
        Task = 0,
        Tasks = Task,
        TypeTask = Task,
        Resource = 1,
        TypeResource = Resource,
        Standard = 2,
    }

    public enum ColumnHeights { SmallHeader, NormalHeader, LargeHeader }

    /// <summary>Timescale units compared with a tier's Units: above kDateChar_days the tier is coarser than days.</summary>
    public enum DateChars { kDateChar_days = (int)UnitsTypes.Days }

    /// <summary>ViewData.GLayout.DateFormatType value meaning "the file's default date format".</summary>
    public enum DateTimeFormatType { UseDefault = 255 }

    /// <summary>Which of the (up to three) working-time intervals of a day.</summary>
    public enum IntervalType { REGULAR, TWO, THREE }

    public enum LegendType { EveryPage, LegendPage, None }

    /// <summary>
    /// The kind of screen a view shows. The code spells one screen several ways; the spellings of
    /// one screen share a value (the numbers of the public PjViewScreen where there is one).
    /// Names that no code switch pairs with a screen of their own meaning keep values of their own.
    /// </summary>
    public enum ScreenTypes
    {
        None = 0,

        Gantt = 1,
        GanttChart = Gantt,
        GANTT_CHART = Gantt,
        GanttPert = Gantt,

        Network = 2,
        NetworkDiagram = Network,
        NETWORK_DIAGRAM = Network,
        PERT = Network,
        NetworkDiagramList = Network,

        TaskForm = 4,
        PTaskForm = TaskForm,

        TaskSheet = 5,
        TASK_SHEET = TaskSheet,
        Table = TaskSheet,
        Tasks = TaskSheet,

        ResourceForm = 6,
        Resource = ResourceForm,

        ResourceSheet = 7,
        RESOURCE_SHEET = ResourceSheet,

        ResourceGraph = 8,
        RESOURCE_GRAPH = ResourceGraph,

        TaskDetailsForm = 10,
        TaskDetails = TaskDetailsForm,
        TaskDetail = TaskDetailsForm,
        Task = TaskDetailsForm,

        TaskNameForm = 11,
        TaskView = TaskNameForm,
        ResourcePlanning = TaskNameForm,
        PTaskTask = TaskNameForm,

        ResourceView = 12,
        ResourceDetails = ResourceView,

        Calendar = 13,
        CalendarView = Calendar,
        CALENDAR = Calendar,

        TaskUsage = 14,
        TASK_USAGE = TaskUsage,
        RESOURCE_ALLOCATION_TABLE = TaskUsage,

        ResourceUsage = 15,
        RESOURCE_USAGE = ResourceUsage,
        RESOURCE_SHEET2 = ResourceUsage,
        PResourceUsage = ResourceUsage,

        Timeline = 16,
        TIMELINE = Timeline,

        TeamPlanner = 17,
        kScreenTeamPlanner = TeamPlanner,
        cTeamPlanner = TeamPlanner,
        TEAM_PLANNER = TeamPlanner,
        TeamPlannerView = TeamPlanner,
        Team_Planner = TeamPlanner,
        TimeScale = TeamPlanner,

        TRACKING_GANTT = 100,
        TRACKINGGANTT = TRACKING_GANTT,
        DETAIL_GANTT = 101,
        TASK_ENTRY = 102,
        RESOURCE_ALLOCATION = 103,
        COSTTABLE = 104,
        GANTTCHART_LEFTWEEK = 105,
        GANTTCHART_FULLWEEK = 106,
        GanttList = 107,
        PERTChart = 108,
        PTasks = 120,
        PDefaultScreen = 121,
        PResourceList = 122,
        AgendaResource = 130,
        AgendaTask = 131,
        ResourceSheetFlat = 140,
        TaskSheetFlat = 141,
        StickySheet = 142,
        MethodTimeline = 143,
        AllTypes = 150,
        MoreViews = 151,
    }

    // ------------------------------------------------------------------ view parts

    /// <summary>Gantt layout of a view (the Layout dialog).</summary>
    public class Anon_ViewData_GLayout
    {
        public Anon_ViewData_GLayout()
        {
            BarHeight = 12;
            DateFormatType = (int)global::Velvario.MPPPCL.Mpp.DateTimeFormatType.UseDefault;
            LinkType = (LinkTypeEnum)1;
            ShowSplit = true;
        }

        public bool AllwaysRollup { get; set; }
        public int BarHeight { get; set; }
        public int DateFormatType { get; set; }
        public bool HideRollup { get; set; }
        public LinkTypeEnum LinkType { get; set; }
        public bool RoundBars { get; set; }
        public bool ShowSplit { get; set; }

        internal Anon_ViewData_GLayout Copy()
        {
            return (Anon_ViewData_GLayout)MemberwiseClone();
        }
    }

    /// <summary>Sort options of a view other than the criteria.</summary>
    public class Anon_ViewData_Sort
    {
        public Anon_ViewData_Sort()
        {
            KeepOutlineStructure = true;
        }

        public bool KeepOutlineStructure { get; set; }

        internal Anon_ViewData_Sort Copy()
        {
            return (Anon_ViewData_Sort)MemberwiseClone();
        }
    }

    /// <summary>Team Planner layout of a view.</summary>
    public class Anon_ViewData_TPLayout
    {
        public Anon_ViewData_TPLayout()
        {
            Textlines = 1;
        }

        /// <summary>The bar height in pixels for the number of text lines.</summary>
        public int BarHeightTeamPlanner
        {
            get
            {
                int[] list = ViewData.BarHeightListTeamPlanner;
                int i = Math.Max(1, Math.Min(Textlines, list.Length));
                return list[i - 1];
            }
        }

        public bool HideUnassigned { get; set; }
        public bool HideUnscheduled { get; set; }
        /// <summary>Outline level tasks roll up to (0: none).</summary>
        public int Rollup { get; set; }
        public int Textlines { get; set; }

        internal Anon_ViewData_TPLayout Copy()
        {
            return (Anon_ViewData_TPLayout)MemberwiseClone();
        }
    }

    // ------------------------------------------------------------------ tables and columns

    /// <summary>One column of a table: the field it shows (65535: none), width in characters, alignments (1 left, 2 center, 3 right).</summary>
    public class Column
    {
        public Column(Table parent)
        {
            Parent = parent;
            FieldType = ViewHelpers.NoField;
            Width = 10;
            AlignTitle = 2;
            AlignData = 1;
            Header = ColumnHeights.NormalHeader;
        }

        public Column(Table parent, int fieldId, int width, int align, ColumnHeights header, string title)
            : this(parent)
        {
            FieldType = fieldId;
            Width = width;
            AlignData = align;
            Header = header;
            Title = title;
        }

        public Column(Table parent, int fieldId, int width, int alignTitle, int alignData, string title, bool textWrapping)
            : this(parent)
        {
            FieldType = fieldId;
            Width = width;
            AlignTitle = alignTitle;
            AlignData = alignData;
            Title = title;
            TextWrapping = textWrapping;
        }

        public int AlignData { get; set; }
        public int AlignTitle { get; set; }
        /// <summary>The field id shown.</summary>
        public int FieldType { get; set; }
        /// <summary>The field is an enterprise extra field (file.*_Enterprise_Extra_Fields).</summary>
        public bool IsExtra { get; set; }
        public Table Parent { get; set; }
        public bool TextWrapping { get; set; }
        /// <summary>Own title; null or empty shows the field's title.</summary>
        public string Title { get; set; }
        public int Width { get; set; }
        internal ColumnHeights Header { get; set; }
        /// <summary>The language key the title came from (null when none).</summary>
        internal string TitleKey { get; set; }

        internal Column Copy(Table parent)
        {
            var c = (Column)MemberwiseClone();
            c.Parent = parent;
            return c;
        }
    }

    /// <summary>A named list of columns for task or resource views.</summary>
    public class Table
    {
        public Table()
        {
            Name = string.Empty;
            Columns = new ArrayList();
            ShowInMenu = true;
        }

        /// <summary>
        /// The table of that name from the template's definitions (matched by its language name, its
        /// key or its English name, e.g. "Entry" or "Task Update"); a name that starts with the
        /// language's kCompare_Table text takes the columns of the table named after it.
        /// Without such a table the new table has no columns.
        /// </summary>
        public Table(string name, bool resourceFlag, Lang lang)
            : this()
        {
            Name = name ?? string.Empty;
            ResourceFlag = resourceFlag;
            GlobalXml global = MPPFile.Global;
            Table source = MPPFile.FindCompareTable(Name);
            if (source == null && global != null)
            {
                source = global.FindTable(Name, resourceFlag, lang);
            }
            if (source == null && global != null && lang != null)
            {
                string prefix = lang.ValueForKey("kCompare_Table");
                if (!string.IsNullOrEmpty(prefix) && Name.StartsWith(prefix, StringComparison.Ordinal) && Name.Length > prefix.Length)
                {
                    source = global.FindTable(Name.Substring(prefix.Length), resourceFlag, lang);
                }
            }
            if (source != null)
            {
                NameKey = Name == source.Name ? source.NameKey : null;
                ShowInMenu = source.ShowInMenu;
                foreach (Column c in source.Columns)
                {
                    Columns.Add(c.Copy(this));
                }
            }
        }

        public ArrayList Columns { get; set; }
        public string Name { get; set; }
        /// <summary>A resource table (true) or a task table.</summary>
        public bool ResourceFlag { get; set; }
        public bool ShowInMenu { get; set; }
        /// <summary>The language key the name came from (null when named otherwise).</summary>
        internal string NameKey { get; set; }
    }

    /// <summary>The title of a field in one file: its language title and the file's own name for it.</summary>
    public class ColumnTitle
    {
        public ColumnTitle()
        {
            Name = string.Empty;
            CustomName = string.Empty;
        }

        public string CustomName { get; set; }
        /// <summary>The file names the field (CustomName).</summary>
        public bool HasCustom { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The field titles of one language by field id (TASK_COLUMNS, RESOURCE_COLUMNS), and the
    /// language keys of the titles by field id (TASK_COLUMNS_KEYS, RESOURCE_COLUMNS_KEYS), for the
    /// fields of the field table (MPPFields).
    /// </summary>
    public class ColumnTitles
    {
        static Hashtable taskKeys;
        static Hashtable resourceKeys;

        public ColumnTitles(Lang lang)
        {
            TASK_COLUMNS = Titles(TASK_COLUMNS_KEYS, lang);
            RESOURCE_COLUMNS = Titles(RESOURCE_COLUMNS_KEYS, lang);
        }

        public Dictionary<int, string> RESOURCE_COLUMNS { get; set; }
        public Dictionary<int, string> TASK_COLUMNS { get; set; }

        public static Hashtable RESOURCE_COLUMNS_KEYS
        {
            get
            {
                if (resourceKeys == null)
                {
                    resourceKeys = Keys(ClassType.Resource);
                }
                return resourceKeys;
            }
        }

        public static Hashtable TASK_COLUMNS_KEYS
        {
            get
            {
                if (taskKeys == null)
                {
                    taskKeys = Keys(ClassType.Task);
                }
                return taskKeys;
            }
        }

        /// <summary>The id of the field with that title (case ignored), -1 when none has it.</summary>
        public int GetFieldIDByTitle(ClassType type, string title)
        {
            if (title == null)
            {
                return -1;
            }
            Dictionary<int, string> titles = type == ClassType.Resource ? RESOURCE_COLUMNS : TASK_COLUMNS;
            Hashtable keys = type == ClassType.Resource ? RESOURCE_COLUMNS_KEYS : TASK_COLUMNS_KEYS;
            string wanted = title.Trim();
            foreach (KeyValuePair<int, string> kv in titles)
            {
                if (keys[kv.Key] != null && string.Equals(kv.Value, wanted, StringComparison.CurrentCultureIgnoreCase))
                {
                    return kv.Key;
                }
            }
            return -1;
        }

        static Hashtable Keys(ClassType type)
        {
            var keys = new Hashtable();
            foreach (FieldInfo f in MPPFields.All(type))
            {
                if (f.Id >= 0 && f.Id < ViewHelpers.NoField && keys[f.Id] == null)
                {
                    keys[f.Id] = f.TitleKey;
                }
            }
            return keys;
        }

        static Dictionary<int, string> Titles(Hashtable keys, Lang lang)
        {
            var ids = new List<int>();
            foreach (int id in keys.Keys)
            {
                ids.Add(id);
            }
            ids.Sort();
            var titles = new Dictionary<int, string>(ids.Count);
            foreach (int id in ids)
            {
                string key = (string)keys[id];
                titles[id] = lang == null ? key : lang.ValueForKey(key);
            }
            return titles;
        }
    }

    // ------------------------------------------------------------------ filters

    /// <summary>
    /// A filter: rows "And/Or field test value(s)", And binding closer than Or. A value is a constant,
    /// another field of the same item, or asked of the user (an interactive filter: RequestValues).
    /// </summary>
    public class Filter
    {
        public Filter()
        {
            Name = string.Empty;
            Rows = new ArrayList();
            ShowInMenu = true;
            Type = ClassType.Task;
        }

        public string Name { get; set; }

        /// <summary>The filter asks for values before it is applied.</summary>
        public bool RequestValues
        {
            get
            {
                foreach (Row row in Rows)
                {
                    foreach (FilterValue v in row.Values)
                    {
                        if (v.ValueType == FilterValue.ValueTypes.Interactive)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>The rows (Filter.Row); none: every item passes.</summary>
        public ArrayList Rows { get; set; }
        public bool ShowInMenu { get; set; }
        public ClassType Type { get; set; }
        /// <summary>Without highlighting, the summary tasks above a passing task are kept too.</summary>
        internal bool ShowSummaryRows { get; set; }
        internal string NameKey { get; set; }

        /// <summary>
        /// The items that pass, in the order given. With highlight the passing items alone (the
        /// caller marks them); otherwise the passing items plus, when the filter keeps summary rows,
        /// the summary tasks above them, so a sorted outline stays whole. The view name is the one
        /// the caller marks highlights with: the items lose that view's earlier marks, so the
        /// caller's marks are this filter's alone.
        /// </summary>
        public ArrayList FilterList(ArrayList items, bool highlight, string viewName)
        {
            var result = new ArrayList();
            if (items == null)
            {
                return result;
            }
            foreach (object item in items)
            {
                ArrayList marks = item is Task ? ((Task)item).Highlighted : item is Resource ? ((Resource)item).Highlighted : null;
                if (marks != null)
                {
                    marks.RemoveAll(name => Equals(name, viewName));
                }
            }
            if (Rows.Count == 0)
            {
                result.AddRange(items);
                return result;
            }

            var passing = new HashSet<object>(SameItem.Instance);
            foreach (object item in items)
            {
                if (Matches(item))
                {
                    passing.Add(item);
                }
            }

            if (!highlight && ShowSummaryRows)
            {
                var parents = new List<object>();
                foreach (object item in passing)
                {
                    var task = item as Task;
                    for (Task p = task == null ? null : task.ParentTask; p != null; p = p.ParentTask)
                    {
                        parents.Add(p);
                    }
                }
                foreach (object p in parents)
                {
                    passing.Add(p);
                }
            }

            foreach (object item in items)
            {
                if (passing.Contains(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>The item passes the rows (blank rows never pass a filter with rows).</summary>
        internal bool Matches(object item)
        {
            if (item == null || ViewHelpers.IsBlank(item))
            {
                return false;
            }
            // Or of groups of rows joined by And.
            bool any = false;
            bool group = true;
            bool first = true;
            foreach (Row row in Rows)
            {
                if (!first && row.Or)
                {
                    any |= group;
                    group = true;
                }
                first = false;
                if (group)
                {
                    group = row.Test(item);
                }
            }
            return any || group;
        }

        /// <summary>One row of a filter.</summary>
        public class Row
        {
            public Row()
            {
                Values = new ArrayList();
                Condition = Tests.Equals;
            }

            public int FieldID { get; set; }
            /// <summary>The values (FilterValue): one, or two for within / not within.</summary>
            public ArrayList Values { get; set; }
            /// <summary>Joined to the rows before it by Or (true) or And.</summary>
            internal bool Or { get; set; }
            internal Tests Condition { get; set; }

            /// <summary>
            /// The value to compare the item's field with: another field's value, or a written or
            /// answered value in the field's terms (durations and work as minutes, a number for a
            /// cost in hundredths as the pages store answers, a text for a cost as an amount).
            /// </summary>
            object Resolve(FilterValue value, object item)
            {
                object v = value.Resolve(item);
                if (value.ValueType == FilterValue.ValueTypes.Field || v == null)
                {
                    return v;
                }
                return ViewHelpers.InFieldTerms(MPPFields.GetValue(FieldID, item), v, item);
            }

            internal enum Tests { Equals, NotEquals, Greater, GreaterOrEqual, Less, LessOrEqual, Within, NotWithin, Contains, NotContains, ContainsExactly }

            internal bool Test(object item)
            {
                object field = ViewHelpers.Comparable(FieldID, item);
                object a = Values.Count > 0 ? Resolve((FilterValue)Values[0], item) : null;
                switch (Condition)
                {
                    case Tests.Equals:
                        return ViewHelpers.Ordered(field, a, item) == 0;
                    case Tests.NotEquals:
                        return ViewHelpers.Ordered(field, a, item) != 0;
                    case Tests.Greater:
                        return ViewHelpers.Ordered(field, a, item) > 0;
                    case Tests.GreaterOrEqual:
                        return ViewHelpers.Ordered(field, a, item) >= 0;
                    case Tests.Less:
                        return ViewHelpers.Ordered(field, a, item) < 0;
                    case Tests.LessOrEqual:
                        return ViewHelpers.Ordered(field, a, item) <= 0;
                    case Tests.Within:
                    case Tests.NotWithin:
                        {
                            object b = Values.Count > 1 ? Resolve((FilterValue)Values[1], item) : a;
                            int? lo = ViewHelpers.Ordered(field, a, item);
                            int? hi = ViewHelpers.Ordered(field, b, item);
                            bool within = lo >= 0 && hi <= 0;
                            return Condition == Tests.Within ? within : !within;
                        }
                    case Tests.Contains:
                    case Tests.NotContains:
                        {
                            string text = ViewHelpers.FieldText(FieldID, item);
                            string part = ViewHelpers.TextOf(a);
                            bool contains = part.Length == 0 || text.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) >= 0;
                            return Condition == Tests.Contains ? contains : !contains;
                        }
                    case Tests.ContainsExactly:
                        {
                            string text = ViewHelpers.FieldText(FieldID, item);
                            string part = ViewHelpers.TextOf(a);
                            foreach (string piece in text.Split(new[] { ',', ';' }))
                            {
                                if (string.Equals(piece.Trim(), part.Trim(), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                }
                return false;
            }
        }
    }

    /// <summary>One value of a filter row.</summary>
    public class FilterValue
    {
        public FilterValue()
        {
            Text = string.Empty;
            DataType = DataTypes.Null;
            ValueType = ValueTypes.Constant;
        }

        /// <summary>The kind of data the value holds (from the row's field type).</summary>
        public DataTypes DataType { get; set; }
        /// <summary>For an interactive value the question asked; otherwise the value as written.</summary>
        public string Text { get; set; }
        /// <summary>The value: a constant, the answer given to the question, or (Field) the id of the field compared with.</summary>
        public object Value { get; set; }
        public ValueTypes ValueType { get; set; }
        /// <summary>The language key of an interactive value's question.</summary>
        internal string TextKey { get; set; }

        /// <summary>The value to compare with, for that item.</summary>
        internal object Resolve(object item)
        {
            if (ValueType == ValueTypes.Field)
            {
                int id;
                return ViewHelpers.TryInt(Value, out id) ? ViewHelpers.Comparable(id, item) : null;
            }
            return Value;
        }

        public enum DataTypes { Null, Bool, TextList, Percentage, Integer, Unsigned16, Unsigned32, MPPDateFormated, MPPDate, LocalText }

        /// <summary>
        /// Constant: a value written in the filter; Field: another field of the item; REQUEST,
        /// Interactive and FieldValue are the code's three spellings of a value asked of the user.
        /// </summary>
        public enum ValueTypes { Constant = 0, REQUEST = 1, Interactive = REQUEST, FieldValue = REQUEST, Field = 2 }
    }

    /// <summary>The values a filter row's field can be given (for the dialog that asks them).</summary>
    public class FilterValues
    {
        public FilterValues(Filter filter, MPPFile file)
        {
            this.filter = filter;
            this.file = file;
        }

        public MPPFile file { get; set; }
        public Filter filter { get; set; }

        /// <summary>The choices of a list-like field type (text list, flag, task type); empty for any other type.</summary>
        public ArrayList GetList(Type dataType, int fieldId, ClassType type)
        {
            if (dataType == typeof(MPPTextList))
            {
                return MPPTextList.GetList(fieldId, type, file);
            }
            if (dataType == typeof(MPPBool))
            {
                return MPPBool.GetList(file);
            }
            if (dataType == typeof(MPPTaskType))
            {
                return MPPTaskType.GetList(file);
            }
            return new ArrayList();
        }
    }

    // ------------------------------------------------------------------ sorting

    /// <summary>Sorts a view's items by its sort criteria.</summary>
    public class SortFunctions
    {
        readonly ClassType type;
        readonly MPPFile file;

        public SortFunctions(ClassType type, MPPFile file)
        {
            this.type = type;
            this.file = file;
        }

        /// <summary>
        /// Fills view.AllItemsSorted: for task views the view's AllTasks (the file's tasks when
        /// unset), for resource views the file's resources, ordered by Sort_Criteria_1..3 (65535:
        /// unused) and then by their order in the list. With Sort.KeepOutlineStructure tasks are
        /// sorted among their siblings and stay under their summary task.
        /// </summary>
        public void Sort(ViewData view)
        {
            ArrayList source;
            if (type == ClassType.Resource)
            {
                source = file != null ? file.AllResources : view.AllResources;
            }
            else
            {
                source = view.AllTasks ?? (file == null ? null : file.AllTasks);
            }
            var items = new List<object>();
            bool hideSummaries = type != ClassType.Resource && file != null && !file.ProjectHeader.ShowSummaryTasks;
            if (source != null)
            {
                foreach (object o in source)
                {
                    // Options > Show summary tasks off: the view lists no summary task (the project summary task has its own option).
                    Task t = o as Task;
                    if (hideSummaries && t != null && t.UniqueID != 0 && t.Summary != null && t.Summary.Bool) continue;
                    items.Add(o);
                }
            }

            var keys = new List<KeyValuePair<int, bool>>();
            AddKey(keys, view.Sort_Criteria_1, view.Sort_Criteria_1_Ascending);
            AddKey(keys, view.Sort_Criteria_2, view.Sort_Criteria_2_Ascending);
            AddKey(keys, view.Sort_Criteria_3, view.Sort_Criteria_3_Ascending);

            var sorted = new ArrayList();
            if (keys.Count == 0)
            {
                sorted.AddRange(items);
            }
            else if (type != ClassType.Resource && (view.Sort == null || view.Sort.KeepOutlineStructure))
            {
                SortOutline(items, keys, sorted);
            }
            else
            {
                sorted.AddRange(SortFlat(items, keys));
            }
            view.AllItemsSorted = sorted;
        }

        void AddKey(List<KeyValuePair<int, bool>> keys, int field, bool ascending)
        {
            if (field >= 0 && field != ViewHelpers.NoField)
            {
                keys.Add(new KeyValuePair<int, bool>(field, ascending));
            }
        }

        static List<object> SortFlat(List<object> items, List<KeyValuePair<int, bool>> keys)
        {
            var rows = new List<SortRow>(items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                var row = new SortRow { Item = items[i], Index = i, Values = new object[keys.Count] };
                for (int k = 0; k < keys.Count; k++)
                {
                    row.Values[k] = ViewHelpers.IsBlank(row.Item) ? null : ViewHelpers.Comparable(keys[k].Key, row.Item);
                }
                rows.Add(row);
            }
            rows.Sort((x, y) =>
            {
                for (int k = 0; k < keys.Count; k++)
                {
                    int c = ViewHelpers.CompareForSort(x.Values[k], y.Values[k]);
                    if (c != 0)
                    {
                        // Empty values go last whatever the direction.
                        if (x.Values[k] == null || y.Values[k] == null)
                        {
                            return c;
                        }
                        return keys[k].Value ? c : -c;
                    }
                }
                return x.Index.CompareTo(y.Index);
            });
            var result = new List<object>(rows.Count);
            foreach (SortRow r in rows)
            {
                result.Add(r.Item);
            }
            return result;
        }

        static void SortOutline(List<object> items, List<KeyValuePair<int, bool>> keys, ArrayList sorted)
        {
            var present = new HashSet<object>(items, SameItem.Instance);
            var children = new Dictionary<object, List<object>>(SameItem.Instance);
            var roots = new List<object>();
            foreach (object item in items)
            {
                var task = item as Task;
                Task parent = task == null ? null : task.ParentTask;
                if (parent != null && present.Contains(parent))
                {
                    List<object> list;
                    if (!children.TryGetValue(parent, out list))
                    {
                        list = new List<object>();
                        children[parent] = list;
                    }
                    list.Add(item);
                }
                else
                {
                    roots.Add(item);
                }
            }
            AddSorted(roots, children, keys, sorted);
        }

        static void AddSorted(List<object> siblings, Dictionary<object, List<object>> children, List<KeyValuePair<int, bool>> keys, ArrayList sorted)
        {
            foreach (object item in SortFlat(siblings, keys))
            {
                sorted.Add(item);
                List<object> list;
                if (children.TryGetValue(item, out list))
                {
                    AddSorted(list, children, keys, sorted);
                }
            }
        }

        class SortRow
        {
            public object Item;
            public int Index;
            public object[] Values;
        }
    }

    /// <summary>Orders tasks by ID (then unique ID): the order of a plan.</summary>
    public class TaskComparer : System.Collections.IComparer
    {
        public TaskComparer() { }

        public int Compare(object x, object y)
        {
            var a = x as Task;
            var b = y as Task;
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            int c = a.ID.CompareTo(b.ID);
            return c != 0 ? c : a.UniqueID.CompareTo(b.UniqueID);
        }
    }

    /// <summary>Orders names as people read them: case ignored, runs of digits by their number ("a9" before "a10").</summary>
    public class NamesComparer : System.Collections.IComparer
    {
        public NamesComparer() { }

        public int Compare(object x, object y)
        {
            string a = x == null ? string.Empty : x.ToString();
            string b = y == null ? string.Empty : y.ToString();
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int si = i, sj = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string na = a.Substring(si, i - si).TrimStart('0');
                    string nb = b.Substring(sj, j - sj).TrimStart('0');
                    if (na.Length != nb.Length)
                    {
                        return na.Length < nb.Length ? -1 : 1;
                    }
                    int n = string.CompareOrdinal(na, nb);
                    if (n != 0)
                    {
                        return n < 0 ? -1 : 1;
                    }
                }
                else
                {
                    int c = string.Compare(a.Substring(i, 1), b.Substring(j, 1), StringComparison.CurrentCultureIgnoreCase);
                    if (c != 0)
                    {
                        return c;
                    }
                    i++;
                    j++;
                }
            }
            int rest = (a.Length - i).CompareTo(b.Length - j);
            return rest != 0 ? rest : string.Compare(a, b, StringComparison.CurrentCulture);
        }
    }

    // ------------------------------------------------------------------ formats and text styles

    /// <summary>An item's own formatting in one view (Task.Styles[viewName]): bar styles and text styles by field id (65535: the whole row).</summary>
    public class Format
    {
        public Format()
        {
            BarStyles = new ArrayList();
            TextStyles = new Dictionary<object, object>();
        }

        public ArrayList BarStyles { get; set; }
        public bool HasBarStyles { get { return BarStyles != null && BarStyles.Count > 0; } }
        public bool HasTextStyles { get { return TextStyles != null && TextStyles.Count > 0; } }
        /// <summary>TextStyleEx by field id (int).</summary>
        public Dictionary<object, object> TextStyles { get; set; }
    }

    /// <summary>
    /// A text style: font, colour (a colour index 0..16, 16 automatic, or with colorRGB an RGB value),
    /// background colour and pattern.
    /// </summary>
    public class TextStyle
    {
        public TextStyle(string fontName, float fontSize, int color, int backColor, int backPattern, bool bold, bool italic, bool underline)
        {
            FontName = fontName;
            Size = fontSize;
            Color = color;
            this.backColor = backColor;
            this.backPattern = backPattern;
            Bold = bold;
            Italic = italic;
            Underline = underline;
        }

        public TextStyle(string fontName, int fontSize, int color, int backColor, int backPattern, bool bold, bool italic, bool underline, int colorRGB)
            : this(fontName, (float)fontSize, color, backColor, backPattern, bold, italic, underline)
        {
            ColorRGB = colorRGB;
        }

        public bool Bold { get; set; }
        public MPPColor CellBackColor { get { return MPPColors.GetColor(backColor, false); } }
        public MPPColor CellColor { get { return MPPColors.GetColor(Color, ColorRGB != 0); } }
        public MPPFont CellFont { get { return new MPPFont(FontName, Size, (MPPFontStyle)((Bold ? 1 : 0) | (Italic ? 2 : 0) | (Underline ? 4 : 0))); } }
        public string FontName { get; set; }
        public int FontSize { get { return (int)Math.Round(Size); } }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public int backColor { get; set; }
        public int backPattern { get; set; }
        internal float Size { get; set; }
        internal int Color { get; set; }
        internal int ColorRGB { get; set; }
    }

    /// <summary>An item's own text style (in Format.TextStyles).</summary>
    public class TextStyleEx
    {
        public bool Bold { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public int backColor { get; set; }
        public int backPattern { get; set; }
        public int color { get; set; }
        /// <summary>Non-zero: color is an RGB value, not a colour index.</summary>
        public int colorRGB { get; set; }
    }

    // ------------------------------------------------------------------ views

    /// <summary>A file's views by name; a name the file doesn't hold gives null (the pages check for null).</summary>
    public class ViewDictionary : Dictionary<string, ViewData>
    {
        public new ViewData this[string name]
        {
            get
            {
                ViewData view;
                return name != null && TryGetValue(name, out view) ? view : null;
            }
            set { base[name] = value; }
        }
    }

    /// <summary>
    /// A view of a file: its screen, table, filter, sort, layouts, timescale, text and bar styles,
    /// and the lists of items it shows (filled by Fill or by the page switching to it).
    /// </summary>
    public class ViewData
    {
        static readonly float[] barHeightList = { 6, 8, 10, 12, 14, 18, 24 };
        static readonly int[] barHeightListTeamPlanner = { 22, 36, 50, 64, 78 };

        public ViewData()
        {
            Name = string.Empty;
            FilterName = string.Empty;
            TableName = string.Empty;
            ItemsType = ClassType.Task;
            ScreenType = ScreenTypes.Gantt;
            GLayout = new Anon_ViewData_GLayout();
            TPLayout = new Anon_ViewData_TPLayout();
            Sort = new Anon_ViewData_Sort();
            Group = new Anon_MPPFile_ActiveViewData_Group();
            Group.Name = string.Empty;
            Timescale = new Timescale();
            ProgressLines = new ProgressLines();
            BarStyles = new ArrayList();
            TextStyles = ViewHelpers.DefaultTextStyles();
            TextTop = new int[4];
            TextBottom = new int[4];
            Header_RTF_Left = Header_RTF_Center = Header_RTF_Right = string.Empty;
            Footer_RTF_Left = Footer_RTF_Center = Footer_RTF_Right = string.Empty;
            Sort_Criteria_1 = Sort_Criteria_2 = Sort_Criteria_3 = ViewHelpers.NoField;
            Sort_Criteria_1_Ascending = Sort_Criteria_2_Ascending = Sort_Criteria_3_Ascending = true;
            ShowInMenu = true;
            MinRowHeight = GLayout.BarHeight;
        }

        public object AdvancedPrintSettings { get; set; }
        /// <summary>Every item of the view in display order (sorted, not filtered).</summary>
        public ArrayList AllItems { get; set; }
        /// <summary>The items in sort order (set by SortFunctions.Sort).</summary>
        public ArrayList AllItemsSorted { get; set; }
        public ArrayList AllResources { get; set; }
        public ArrayList AllTasks { get; set; }
        /// <summary>The bar heights (pixels) the Gantt layout offers.</summary>
        public static float[] BarHeightList { get { return barHeightList; } }
        /// <summary>The Team Planner bar height (pixels) for 1, 2, ... lines of text.</summary>
        public static int[] BarHeightListTeamPlanner { get { return barHeightListTeamPlanner; } }
        /// <summary>Gantt views: BarStyleGanttChart; Team Planner: BarStyleTeamPlanner.</summary>
        public ArrayList BarStyles { get; set; }
        public Filter Filter { get; set; }
        public string FilterName { get; set; }
        public string Footer_RTF_Center { get; set; }
        public string Footer_RTF_Left { get; set; }
        public string Footer_RTF_Right { get; set; }
        public Anon_ViewData_GLayout GLayout { get; set; }
        public Anon_MPPFile_ActiveViewData_Group Group { get; set; }
        public string Header_RTF_Center { get; set; }
        public string Header_RTF_Left { get; set; }
        public string Header_RTF_Right { get; set; }
        /// <summary>The filter highlights passing items instead of hiding the others.</summary>
        public bool Highlight { get; set; }
        /// <summary>The view's own choice between highlighting and hiding.</summary>
        public bool HighlightFilter { get; set; }
        public bool IsTaskUpdate { get; set; }
        public ClassType ItemsType { get; set; }
        /// <summary>The row height (pixels) the view's fonts are meant for.</summary>
        public float MinRowHeight { get; set; }
        public string Name { get; set; }
        /// <summary>The view's name (GetMenuItems names the active view by it).</summary>
        public override string ToString() { return Name; }
        public ProgressLines ProgressLines { get; set; }
        public ScreenTypes ScreenType { get; set; }
        public bool ShowInMenu { get; set; }
        public Anon_ViewData_Sort Sort { get; set; }
        /// <summary>Field id sorted by first (65535: none).</summary>
        public int Sort_Criteria_1 { get; set; }
        public bool Sort_Criteria_1_Ascending { get; set; }
        public int Sort_Criteria_2 { get; set; }
        public bool Sort_Criteria_2_Ascending { get; set; }
        public int Sort_Criteria_3 { get; set; }
        public bool Sort_Criteria_3_Ascending { get; set; }
        public Anon_ViewData_TPLayout TPLayout { get; set; }
        public Table Table { get; set; }
        public string TableName { get; set; }
        public object Tag { get; set; }
        /// <summary>Lines of bar text below the bars of each bar row (1..4).</summary>
        public int[] TextBottom { get; set; }
        /// <summary>The view's text styles by item (which item is which depends on the screen).</summary>
        public TextStyle[] TextStyles { get; set; }
        /// <summary>Lines of bar text above the bars of each bar row (1..4).</summary>
        public int[] TextTop { get; set; }
        public Timescale Timescale { get; set; }
        public MPPFile mFile { get; set; }
        public ArrayList m_allResourcesViewsSortFilter { get; set; }
        public ArrayList m_allTasksViewsFilter { get; set; }
        public ArrayList m_allTasksViewsSortFilter { get; set; }
        public ArrayList m_allTasksViewsSortFilterAutoFilter { get; set; }
        /// <summary>The language key the name came from (null when named otherwise).</summary>
        internal string NameKey { get; set; }

        /// <summary>
        /// A copy of the view with its own layouts, sort options, timescale and lists of bar and text
        /// styles; the table, filter, styles and item lists are shared.
        /// </summary>
        public object Clone()
        {
            var v = (ViewData)MemberwiseClone();
            v.GLayout = GLayout == null ? null : GLayout.Copy();
            v.TPLayout = TPLayout == null ? null : TPLayout.Copy();
            v.Sort = Sort == null ? null : Sort.Copy();
            if (Group != null)
            {
                v.Group = new Anon_MPPFile_ActiveViewData_Group();
                v.Group.Name = Group.Name;
            }
            if (Timescale != null)
            {
                v.Timescale = new Timescale();
                Timescale.Copy(v.Timescale);
            }
            if (BarStyles != null)
            {
                v.BarStyles = new ArrayList();
                v.BarStyles.AddRange(BarStyles);
            }
            v.TextStyles = TextStyles == null ? null : (TextStyle[])TextStyles.Clone();
            v.TextTop = TextTop == null ? null : (int[])TextTop.Clone();
            v.TextBottom = TextBottom == null ? null : (int[])TextBottom.Clone();
            return v;
        }

        /// <summary>
        /// Fills the view's lists from its file as the pages do when they switch to it: the items
        /// (tasks without hidden external tasks and, unless shown, the project summary task; or the
        /// resources) sorted by the view's sort (AllItemsSorted, AllItems), then put through the
        /// view's filter, keeping outline order and the summary tasks above passing tasks
        /// (m_allTasksViewsFilter / m_allResourcesViewsSortFilter). With Highlight every item stays
        /// and the passing ones are marked as highlighted in this view.
        /// </summary>
        public void Fill()
        {
            MPPFile file = mFile;
            if (file == null)
            {
                return;
            }
            var sorter = new SortFunctions(ItemsType, file);
            if (ItemsType == ClassType.Resource)
            {
                sorter.Sort(this);
                ArrayList sorted = Copy(AllItemsSorted);
                ArrayList passing = Filter == null ? Copy(sorted) : Filter.FilterList(sorted, Highlight, Name);
                m_allResourcesViewsSortFilter = passing;
                AllResources = Highlight ? sorted : passing;
                AllItems = sorted;
                Mark(sorted, passing);
            }
            else
            {
                ArrayList tasks = VisibleTasks(file);
                AllTasks = Copy(tasks);
                m_allTasksViewsSortFilter = Copy(tasks);
                sorter.Sort(this);
                ArrayList sorted = Copy(AllItemsSorted);
                ArrayList passing = Filter == null ? Copy(sorted) : Filter.FilterList(sorted, Highlight, Name);
                m_allTasksViewsFilter = Highlight ? sorted : passing;
                AllItems = sorted;
                m_allTasksViewsSortFilterAutoFilter = Copy(m_allTasksViewsFilter);
                Mark(sorted, passing);
            }
        }

        /// <summary>With Highlight marks the passing items as highlighted in this view; otherwise clears the marks.</summary>
        void Mark(ArrayList all, ArrayList passing)
        {
            foreach (object item in all)
            {
                ArrayList marks = item is Task ? ((Task)item).Highlighted : item is Resource ? ((Resource)item).Highlighted : null;
                if (marks != null)
                {
                    marks.Remove(Name);
                }
            }
            if (!Highlight)
            {
                return;
            }
            foreach (object item in passing)
            {
                ArrayList marks = item is Task ? ((Task)item).Highlighted : item is Resource ? ((Resource)item).Highlighted : null;
                if (marks != null && !marks.Contains(Name))
                {
                    marks.Add(Name);
                }
            }
        }

        static ArrayList VisibleTasks(MPPFile file)
        {
            var tasks = new ArrayList();
            if (file.AllTasks == null)
            {
                return tasks;
            }
            ProjectHeader header = file.ProjectHeader;
            bool showPredecessors = header == null || header.ShowExternalPredecessors;
            bool showSuccessors = header == null || header.ShowExternalSuccessors;
            bool showProjectSummary = header != null && header.ShowProjectSummaryTask;
            foreach (Task t in file.AllTasks)
            {
                bool external = t.ExternalTask != null && t.ExternalTask.Bool;
                if (external)
                {
                    bool predecessor = t.ExternalPredecessor;
                    bool successor = t.ExternalSuccessor;
                    if ((predecessor && !showPredecessors) || (successor && !showSuccessors) || t.VisibleID < 0)
                    {
                        continue;
                    }
                }
                if (t.UniqueID == 0 && !showProjectSummary)
                {
                    continue;
                }
                tasks.Add(t);
            }
            return tasks;
        }

        static ArrayList Copy(ArrayList list)
        {
            var copy = new ArrayList();
            if (list != null)
            {
                copy.AddRange(list);
            }
            return copy;
        }
    }

    // ------------------------------------------------------------------ helpers

    /// <summary>Field values and their comparison for filters and sorting.</summary>
    internal static class ViewHelpers
    {
        /// <summary>The field id meaning "no field" (an unused sort criterion, a column without field).</summary>
        internal const int NoField = 65535;

        internal static bool IsBlank(object item)
        {
            var task = item as Task;
            if (task != null)
            {
                return task.IsNull;
            }
            var resource = item as Resource;
            return resource != null && resource.IsNull;
        }

        static MPPFile FileOf(object item)
        {
            var task = item as Task;
            if (task != null)
            {
                return task.ParentFile;
            }
            var resource = item as Resource;
            return resource == null ? null : resource.ParentFile;
        }

        /// <summary>The field's value of the item, made comparable: DateTime, double, bool, string or null (no value).</summary>
        internal static object Comparable(int id, object item)
        {
            if (item == null)
            {
                return null;
            }
            object raw = MPPFields.GetValue(id, item);
            object value = Normalize(raw);
            if (value == null && raw != null)
            {
                // A value of no plain kind (a list of names, a type...): its text.
                value = FieldText(id, item);
            }
            return value;
        }

        /// <summary>A value as DateTime, double, bool or string; null for none or an unknown kind.</summary>
        internal static object Normalize(object v)
        {
            if (v == null)
            {
                return null;
            }
            if (v is string)
            {
                return v;
            }
            if (v is bool)
            {
                return v;
            }
            if (v is DateTime)
            {
                var d = (DateTime)v;
                return d == DateTime.MinValue || d == DateTime.MaxValue ? (object)null : d;
            }
            var date = v as MPPDate;
            if (date != null)
            {
                return Normalize(date.Date);
            }
            var flag = v as MPPBool;
            if (flag != null)
            {
                return flag.Bool;
            }
            var percent = v as MPPPercent;
            if (percent != null)
            {
                return (double)percent.Percent;
            }
            var number = v as MPPNumber;
            if (number != null)
            {
                return (double)number.Number;
            }
            var cost = v as MPPCost;
            if (cost != null)
            {
                return (double)cost.Cost;
            }
            var duration = v as MPPDuration;
            if (duration != null)
            {
                return duration.Minutes;
            }
            var work = v as MPPWork;
            if (work != null)
            {
                return work.Minutes;
            }
            if (v is Enum)
            {
                return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            }
            if (v is int || v is long || v is short || v is byte || v is uint || v is ushort || v is ulong || v is sbyte
                || v is double || v is float || v is decimal)
            {
                return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            }
            return null;
        }

        /// <summary>A written or answered value in the terms Comparable gives the field's value (raw).</summary>
        internal static object InFieldTerms(object raw, object test, object item)
        {
            if (raw is MPPDuration || raw is MPPWork)
            {
                string text = test is string ? (string)test : Convert.ToString(Normalize(test) ?? test, CultureInfo.CurrentCulture);
                if (string.IsNullOrWhiteSpace(text))
                {
                    return null;
                }
                MPPFile file = FileOf(item);
                return raw is MPPDuration ? new MPPDuration(file, text.Trim()).Minutes : new MPPWork(file, text.Trim()).Minutes;
            }
            if (raw is MPPCost && !(test is string))
            {
                double hundredths;
                return TryDouble(test, out hundredths) ? hundredths / 100 : (object)null;
            }
            return test;
        }

        /// <summary>The field's text as the item shows it.</summary>
        internal static string FieldText(int id, object item)
        {
            MPPFile file = FileOf(item);
            Lang lang = file == null ? null : file.Lang;
            int format = file == null || file.OptionsViewDate == null ? 0 : file.OptionsViewDate.Default;
            return MPPFields.GetText(id, item, format, lang) ?? string.Empty;
        }

        internal static string TextOf(object v)
        {
            if (v == null)
            {
                return string.Empty;
            }
            if (v is DateTime)
            {
                return ((DateTime)v).ToString(CultureInfo.CurrentCulture);
            }
            return Convert.ToString(v, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        internal static bool TryInt(object v, out int value)
        {
            double d;
            if (TryDouble(v, out d))
            {
                value = (int)Math.Round(d);
                return true;
            }
            value = 0;
            return false;
        }

        static bool TryDouble(object v, out double value)
        {
            value = 0;
            object n = v is string ? v : Normalize(v);
            if (n is double)
            {
                value = (double)n;
                return true;
            }
            if (n is bool)
            {
                value = (bool)n ? 1 : 0;
                return true;
            }
            var s = n as string;
            if (s == null)
            {
                return false;
            }
            s = s.Trim().TrimEnd('%').Trim();
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol, CultureInfo.CurrentCulture, out value);
        }

        static bool TryDate(object v, out DateTime value)
        {
            value = DateTime.MinValue;
            object n = v is string ? v : Normalize(v);
            if (n is DateTime)
            {
                value = (DateTime)n;
                return true;
            }
            var s = n as string;
            return s != null
                && (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                    || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out value));
        }

        static bool TryBool(object v, object item, out bool value)
        {
            value = false;
            object n = v is string ? v : Normalize(v);
            if (n is bool)
            {
                value = (bool)n;
                return true;
            }
            if (n is double)
            {
                value = (double)n != 0;
                return true;
            }
            var s = n as string;
            if (s == null)
            {
                return false;
            }
            s = s.Trim();
            MPPFile file = FileOf(item);
            ArrayList names = file == null ? null : MPPBool.GetList(file);
            if (names != null && names.Count >= 2)
            {
                if (string.Equals(s, Convert.ToString(names[0], CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase))
                {
                    value = true;
                    return true;
                }
                if (string.Equals(s, Convert.ToString(names[1], CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            switch (s.ToLowerInvariant())
            {
                case "yes":
                case "true":
                case "1":
                    value = true;
                    return true;
                case "no":
                case "false":
                case "0":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// How a (comparable) field value orders against a test value: below, equal or above zero;
        /// null when they can't be compared. A test date without time of day compares by day.
        /// An empty field equals only an empty test value.
        /// </summary>
        internal static int? Ordered(object field, object test, object item)
        {
            bool emptyTest = test == null || (test is string && ((string)test).Length == 0);
            if (field == null || (field is string && ((string)field).Length == 0))
            {
                return emptyTest ? 0 : (int?)null;
            }
            if (field is DateTime)
            {
                DateTime t;
                if (!TryDate(test, out t))
                {
                    return null;
                }
                var f = (DateTime)field;
                return t.TimeOfDay == TimeSpan.Zero ? Math.Sign(f.Date.CompareTo(t.Date)) : Math.Sign(f.CompareTo(t));
            }
            if (field is bool)
            {
                bool t;
                if (!TryBool(test, item, out t))
                {
                    return null;
                }
                return ((bool)field).CompareTo(t);
            }
            if (field is double)
            {
                double t;
                if (!TryDouble(test, out t))
                {
                    return null;
                }
                return Math.Sign(((double)field).CompareTo(t));
            }
            return Math.Sign(string.Compare(TextOf(field), TextOf(Normalize(test) ?? test), StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>Orders two comparable values; null (no value) after any value.</summary>
        internal static int CompareForSort(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : 1) : -1;
            }
            if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a).CompareTo((DateTime)b);
            }
            if (a is double && b is double)
            {
                return ((double)a).CompareTo((double)b);
            }
            if (a is bool && b is bool)
            {
                return ((bool)a).CompareTo((bool)b);
            }
            return string.Compare(TextOf(a), TextOf(b), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>Sixteen plain styles (Arial 8), for views the definitions give none.</summary>
        internal static TextStyle[] DefaultTextStyles()
        {
            var styles = new TextStyle[16];
            for (int i = 0; i < styles.Length; i++)
            {
                styles[i] = new TextStyle("Arial", 8f, 0, 16, 1, false, false, false);
            }
            return styles;
        }
    }

    /// <summary>Equality by reference (items in sets and dictionaries).</summary>
    internal sealed class SameItem : IEqualityComparer<object>
    {
        internal static readonly SameItem Instance = new SameItem();

        public new bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(object obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
    // ------------------------------------------------------------------ view definitions

    /// <summary>
    /// The view definitions of a file: its views, tables and filters with their layouts, sorts,
    /// timescales, text and bar styles. In a file they are the ViewDefinitions element of the
    /// MSPDI document (same namespace), an extension of the format; names in it are language keys
    /// (kView_Gantt_Chart ...) or plain names. A file without one takes those of MPPFile.Global,
    /// the definitions kept from the template (start{ShortLanguage}.dat).
    /// </summary>
    public class GlobalXml
    {
        internal static readonly XNamespace Ns = "http://schemas.microsoft.com/project";

        /// <summary>No definitions: files read with it as MPPFile.Global get no views of their own.</summary>
        public GlobalXml()
        {
        }

        /// <summary>Keeps the definitions of that file (the template) for the files read after.</summary>
        public GlobalXml(MPPFile file)
        {
            if (file != null)
            {
                var root = new XElement(Ns + "Project");
                WriteViewDefinitions(file, root);
                Definitions = root.Element(Ns + "ViewDefinitions");
            }
        }

        /// <summary>The definitions kept (a ViewDefinitions element), or null.</summary>
        internal XElement Definitions { get; private set; }

        /// <summary>
        /// Fills the file's Tables, Filters, Views (by language name) and ActiveViewData, and unless
        /// already set DefaultViewName, DefaultViewBottomName and DefaultFilterName, from the
        /// root's ViewDefinitions element, or from MPPFile.Global when the root (or no root) has
        /// none. Each view is then filled from the file's items (ViewData.Fill).
        /// </summary>
        internal static void ReadViewDefinitions(MPPFile file, XElement root)
        {
            if (file == null)
            {
                return;
            }
            XElement defs = root == null ? null : root.Element(Ns + "ViewDefinitions");
            if (defs == null && MPPFile.Global != null)
            {
                defs = MPPFile.Global.Definitions;
            }
            Lang lang = file.Lang;

            var tables = new ArrayList();
            var filters = new ArrayList();
            var views = new ViewDictionary();
            if (defs != null)
            {
                foreach (XElement e in Children(defs, "Tables", "Table"))
                {
                    tables.Add(ReadTable(e, lang));
                }
                foreach (XElement e in Children(defs, "Filters", "Filter"))
                {
                    filters.Add(ReadFilter(e, lang));
                }
                foreach (XElement e in Children(defs, "Views", "View"))
                {
                    ViewData view = ReadView(e, file, tables, filters);
                    if (!views.ContainsKey(view.Name))
                    {
                        views.Add(view.Name, view);
                    }
                }
            }
            file.Tables = tables;
            file.Filters = filters;
            file.Views = views;

            string defaultView = defs == null ? null : Text(lang, (string)defs.Attribute("DefaultView"));
            string bottomView = defs == null ? null : Text(lang, (string)defs.Attribute("DefaultBottomView"));
            string defaultFilter = defs == null ? null : Text(lang, (string)defs.Attribute("DefaultFilter"));
            if (string.IsNullOrEmpty(file.DefaultViewName) || !views.ContainsKey(file.DefaultViewName))
            {
                file.DefaultViewName = defaultView != null && views.ContainsKey(defaultView) ? defaultView : FirstKey(views);
            }
            if (string.IsNullOrEmpty(file.DefaultViewBottomName) || !views.ContainsKey(file.DefaultViewBottomName))
            {
                file.DefaultViewBottomName = bottomView != null && views.ContainsKey(bottomView) ? bottomView : file.DefaultViewName;
            }
            if (string.IsNullOrEmpty(file.DefaultFilterName))
            {
                file.DefaultFilterName = defaultFilter;
            }
            ViewData active;
            file.ActiveViewData = file.DefaultViewName != null && views.TryGetValue(file.DefaultViewName, out active) ? active : null;

            foreach (ViewData view in views.Values)
            {
                view.Fill();
            }
        }

        /// <summary>Writes the file's views, tables and filters as the root's ViewDefinitions element (replacing one there).</summary>
        internal static void WriteViewDefinitions(MPPFile file, XElement root)
        {
            if (file == null || root == null)
            {
                return;
            }
            foreach (XElement old in new List<XElement>(root.Elements(Ns + "ViewDefinitions")))
            {
                old.Remove();
            }
            Lang lang = file.Lang;
            var defs = new XElement(Ns + "ViewDefinitions");
            SetAttr(defs, "DefaultView", ViewKey(file, file.DefaultViewName));
            SetAttr(defs, "DefaultBottomView", ViewKey(file, file.DefaultViewBottomName));
            SetAttr(defs, "DefaultFilter", FilterKey(file, file.DefaultFilterName));

            var tables = new XElement(Ns + "Tables");
            if (file.Tables != null)
            {
                foreach (Table t in file.Tables)
                {
                    tables.Add(WriteTable(t, lang));
                }
            }
            var filters = new XElement(Ns + "Filters");
            if (file.Filters != null)
            {
                foreach (Filter f in file.Filters)
                {
                    filters.Add(WriteFilter(f, lang));
                }
            }
            var views = new XElement(Ns + "Views");
            if (file.Views != null)
            {
                foreach (ViewData v in file.Views.Values)
                {
                    views.Add(WriteView(v, lang));
                }
            }
            defs.Add(tables, filters, views);
            root.Add(defs);
        }

        /// <summary>A copy of the kept table of that name (language name, key, or the key's English name) and kind.</summary>
        internal Table FindTable(string name, bool resourceFlag, Lang lang)
        {
            if (Definitions == null || name == null)
            {
                return null;
            }
            foreach (XElement e in Children(Definitions, "Tables", "Table"))
            {
                string key = (string)e.Attribute("Name") ?? string.Empty;
                if ((ReadType(e) == ClassType.Resource) != resourceFlag)
                {
                    continue;
                }
                if (NameMatches(name, key, lang, "kTable_"))
                {
                    return ReadTable(e, lang);
                }
            }
            return null;
        }

        // ---------------------------------------------------------------- reading

        static IEnumerable<XElement> Children(XElement defs, string list, string item)
        {
            XElement parent = defs.Element(Ns + list);
            return parent == null ? new XElement[0] : parent.Elements(Ns + item);
        }

        static Table ReadTable(XElement e, Lang lang)
        {
            var t = new Table();
            t.NameKey = (string)e.Attribute("Name") ?? string.Empty;
            t.Name = Text(lang, t.NameKey);
            t.ResourceFlag = ReadType(e) == ClassType.Resource;
            t.ShowInMenu = Bool(e, "ShowInMenu", true);
            foreach (XElement c in e.Elements(Ns + "Column"))
            {
                var column = new Column(t);
                column.FieldType = Int(c, "Field", ViewHelpers.NoField);
                column.Width = Int(c, "Width", 10);
                column.AlignTitle = Align(c, "AlignTitle", 2);
                column.AlignData = Align(c, "AlignData", 1);
                column.TextWrapping = Bool(c, "Wrap", false);
                column.IsExtra = Bool(c, "Extra", false);
                column.Header = Enum(c, "Header", ColumnHeights.NormalHeader);
                string title = (string)c.Attribute("Title");
                if (title != null)
                {
                    column.TitleKey = title;
                    column.Title = Text(lang, title);
                }
                t.Columns.Add(column);
            }
            return t;
        }

        static Filter ReadFilter(XElement e, Lang lang)
        {
            var f = new Filter();
            f.NameKey = (string)e.Attribute("Name") ?? string.Empty;
            f.Name = Text(lang, f.NameKey);
            f.Type = ReadType(e);
            f.ShowInMenu = Bool(e, "ShowInMenu", true);
            f.ShowSummaryRows = Bool(e, "SummaryRows", false);
            foreach (XElement r in e.Elements(Ns + "Row"))
            {
                var row = new Filter.Row();
                row.FieldID = Int(r, "Field", ViewHelpers.NoField);
                row.Or = string.Equals((string)r.Attribute("Join"), "Or", StringComparison.OrdinalIgnoreCase);
                row.Condition = Enum(r, "Test", Filter.Row.Tests.Equals);
                FilterValue.DataTypes dataType = DataTypeOf(MPPFields.GetType(row.FieldID, f.Type));
                foreach (XElement v in r.Elements())
                {
                    var value = new FilterValue { DataType = dataType };
                    string local = v.Name.LocalName;
                    if (local == "Ask")
                    {
                        value.ValueType = FilterValue.ValueTypes.Interactive;
                        value.TextKey = v.Value;
                        value.Text = Text(lang, v.Value);
                    }
                    else if (local == "Field")
                    {
                        value.ValueType = FilterValue.ValueTypes.Field;
                        int id;
                        value.Value = int.TryParse(v.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? id : ViewHelpers.NoField;
                        value.Text = v.Value;
                    }
                    else if (local == "Value")
                    {
                        value.ValueType = FilterValue.ValueTypes.Constant;
                        value.Value = v.Value;
                        value.Text = v.Value;
                    }
                    else
                    {
                        continue;
                    }
                    row.Values.Add(value);
                }
                f.Rows.Add(row);
            }
            return f;
        }

        static FilterValue.DataTypes DataTypeOf(Type type)
        {
            if (type == typeof(MPPBool) || type == typeof(bool))
            {
                return FilterValue.DataTypes.Bool;
            }
            if (type == typeof(MPPTextList))
            {
                return FilterValue.DataTypes.TextList;
            }
            if (type == typeof(MPPPercent))
            {
                return FilterValue.DataTypes.Percentage;
            }
            if (type == typeof(MPPDate) || type == typeof(DateTime))
            {
                return FilterValue.DataTypes.MPPDate;
            }
            if (type == typeof(string))
            {
                return FilterValue.DataTypes.LocalText;
            }
            return FilterValue.DataTypes.Integer;
        }

        static ViewData ReadView(XElement e, MPPFile file, ArrayList tables, ArrayList filters)
        {
            Lang lang = file.Lang;
            var v = new ViewData();
            v.mFile = file;
            v.NameKey = (string)e.Attribute("Name") ?? string.Empty;
            v.Name = Text(lang, v.NameKey);
            v.ScreenType = Enum(e, "Screen", ScreenTypes.Gantt);
            v.ItemsType = ReadType(e);
            v.ShowInMenu = Bool(e, "ShowInMenu", true);
            v.HighlightFilter = Bool(e, "HighlightFilter", false);
            v.Highlight = v.HighlightFilter;
            v.Group.Name = Text(lang, (string)e.Attribute("Group") ?? "kGroup_No_Group");

            bool resource = v.ItemsType == ClassType.Resource;
            string tableKey = (string)e.Attribute("Table");
            foreach (Table t in tables)
            {
                if (t.ResourceFlag == resource && tableKey != null && (t.NameKey == tableKey || t.Name == Text(lang, tableKey)))
                {
                    v.Table = t;
                    break;
                }
            }
            v.TableName = v.Table != null ? v.Table.Name : Text(lang, tableKey ?? string.Empty);

            string filterKey = (string)e.Attribute("Filter");
            Filter all = null;
            foreach (Filter f in filters)
            {
                if (f.Type != v.ItemsType)
                {
                    continue;
                }
                if (all == null && f.Rows.Count == 0)
                {
                    all = f;
                }
                if (v.Filter == null && filterKey != null && (f.NameKey == filterKey || f.Name == Text(lang, filterKey)))
                {
                    v.Filter = f;
                }
            }
            if (v.Filter == null || v.Filter.RequestValues)
            {
                // A filter that asks for values is not applied until it has them.
                v.Filter = all;
            }
            v.FilterName = v.Filter != null ? v.Filter.Name : string.Empty;

            XElement sort = e.Element(Ns + "Sort");
            if (sort != null)
            {
                v.Sort_Criteria_1 = Int(sort, "Field1", ViewHelpers.NoField);
                v.Sort_Criteria_2 = Int(sort, "Field2", ViewHelpers.NoField);
                v.Sort_Criteria_3 = Int(sort, "Field3", ViewHelpers.NoField);
                v.Sort_Criteria_1_Ascending = Bool(sort, "Ascending1", true);
                v.Sort_Criteria_2_Ascending = Bool(sort, "Ascending2", true);
                v.Sort_Criteria_3_Ascending = Bool(sort, "Ascending3", true);
                v.Sort.KeepOutlineStructure = Bool(sort, "KeepOutline", true);
            }

            XElement layout = e.Element(Ns + "GanttLayout");
            if (layout != null)
            {
                v.GLayout.BarHeight = Int(layout, "BarHeight", v.GLayout.BarHeight);
                v.GLayout.DateFormatType = Int(layout, "DateFormat", v.GLayout.DateFormatType);
                v.GLayout.LinkType = (LinkTypeEnum)Int(layout, "LinkType", (int)v.GLayout.LinkType);
                v.GLayout.RoundBars = Bool(layout, "RoundBars", v.GLayout.RoundBars);
                v.GLayout.ShowSplit = Bool(layout, "ShowSplit", v.GLayout.ShowSplit);
                v.GLayout.AllwaysRollup = Bool(layout, "AlwaysRollup", v.GLayout.AllwaysRollup);
                v.GLayout.HideRollup = Bool(layout, "HideRollup", v.GLayout.HideRollup);
            }
            v.MinRowHeight = v.GLayout.BarHeight;

            XElement planner = e.Element(Ns + "TeamPlannerLayout");
            if (planner != null)
            {
                v.TPLayout.HideUnassigned = Bool(planner, "HideUnassigned", false);
                v.TPLayout.HideUnscheduled = Bool(planner, "HideUnscheduled", false);
                v.TPLayout.Rollup = Int(planner, "Rollup", 0);
                v.TPLayout.Textlines = Math.Max(1, Math.Min(Int(planner, "TextLines", 1), ViewData.BarHeightListTeamPlanner.Length));
            }

            XElement timescale = e.Element(Ns + "Timescale");
            if (timescale != null)
            {
                ReadTimescale(timescale, v.Timescale);
            }
            if (file.ProjectHeader != null && file.ProjectHeader.WeekStartDay >= 0 && file.ProjectHeader.WeekStartDay <= 6)
            {
                v.Timescale.WeekStart = file.ProjectHeader.WeekStartDay;
            }

            XElement textStyles = e.Element(Ns + "TextStyles");
            if (textStyles != null)
            {
                v.TextStyles = ReadTextStyles(textStyles);
            }

            XElement bars = e.Element(Ns + "BarStyles");
            if (bars != null)
            {
                foreach (XElement b in bars.Elements())
                {
                    if (b.Name == Ns + "Bar")
                    {
                        v.BarStyles.Add(ReadGanttBar(b));
                        int row = Math.Max(1, Math.Min(Int(b, "Row", 1), v.TextTop.Length)) - 1;
                        if (Int(b, "Top", ViewHelpers.NoField) != ViewHelpers.NoField)
                        {
                            v.TextTop[row] = 1;
                        }
                        if (Int(b, "Bottom", ViewHelpers.NoField) != ViewHelpers.NoField)
                        {
                            v.TextBottom[row] = 1;
                        }
                    }
                    else if (b.Name == Ns + "TeamPlannerBar")
                    {
                        var bar = new BarStyleTeamPlanner();
                        bar.Bar_Type = Int(b, "Type", 0);
                        bar.Fill_Color = Argb(b, "Fill", unchecked((int)0xFF8DB4E2));
                        bar.Border_Color = Argb(b, "Border", unchecked((int)0xFF4F81BD));
                        v.BarStyles.Add(bar);
                    }
                }
            }

            XElement page = e.Element(Ns + "PageSetup");
            if (page != null)
            {
                v.Header_RTF_Left = (string)page.Attribute("HeaderLeft") ?? string.Empty;
                v.Header_RTF_Center = (string)page.Attribute("HeaderCenter") ?? string.Empty;
                v.Header_RTF_Right = (string)page.Attribute("HeaderRight") ?? string.Empty;
                v.Footer_RTF_Left = (string)page.Attribute("FooterLeft") ?? string.Empty;
                v.Footer_RTF_Center = (string)page.Attribute("FooterCenter") ?? string.Empty;
                v.Footer_RTF_Right = (string)page.Attribute("FooterRight") ?? string.Empty;
            }
            return v;
        }

        static void ReadTimescale(XElement e, Timescale ts)
        {
            ts.Show = Int(e, "Tiers", ts.Show);
            ts.HeightRows = ts.Show;
            ts.Size = Int(e, "Size", ts.Size);
            ts.WeekStart = Int(e, "WeekStart", ts.WeekStart);
            ts.BottomYearStartMonth = Int(e, "YearStartMonth", ts.BottomYearStartMonth);
            ReadTier(e.Element(Ns + "Top"), ts.TopTier);
            ReadTier(e.Element(Ns + "Middle"), ts.MiddleTier);
            ReadTier(e.Element(Ns + "Bottom"), ts.BottomTier);
            ts.Repair();
        }

        static void ReadTier(XElement e, TimescaleTier tier)
        {
            if (e == null || tier == null)
            {
                return;
            }
            tier.Units = Enum(e, "Units", tier.Units);
            tier.Count = Int(e, "Count", tier.Count);
            // Without a label of its own the tier gets its unit's default label (Timescale.Repair).
            tier.Label = Int(e, "Label", -1);
        }

        static TextStyle[] ReadTextStyles(XElement e)
        {
            int count = Math.Max(16, Int(e, "Count", 16));
            foreach (XElement s in e.Elements(Ns + "Style"))
            {
                count = Math.Max(count, Int(s, "Item", 0) + 1);
            }
            var styles = new TextStyle[count];
            for (int i = 0; i < count; i++)
            {
                styles[i] = ReadTextStyle(null, e);
            }
            foreach (XElement s in e.Elements(Ns + "Style"))
            {
                int item = Int(s, "Item", -1);
                if (item >= 0)
                {
                    styles[item] = ReadTextStyle(s, e);
                }
            }
            return styles;
        }

        /// <summary>A text style from the element's attributes, each falling back to the defaults element's.</summary>
        static TextStyle ReadTextStyle(XElement s, XElement defaults)
        {
            Func<string, string> attr = name =>
            {
                XAttribute a = s == null ? null : s.Attribute(name);
                if (a == null)
                {
                    a = defaults.Attribute(name);
                }
                return a == null ? null : a.Value;
            };
            float size;
            if (!float.TryParse(attr("Size") ?? "8", NumberStyles.Float, CultureInfo.InvariantCulture, out size))
            {
                size = 8f;
            }
            bool rgb = Flag(attr("RGB"), false);
            var style = new TextStyle(
                attr("Font") ?? "Arial",
                size,
                rgb ? Argb(attr("Color"), 0) : StyleNames.Parse<ProjectColors>(attr("Color"), (int)ProjectColors.Black),
                StyleNames.Parse<ProjectColors>(attr("BackColor"), (int)ProjectColors.Automatic),
                StyleNames.Parse<FillPatterns>(attr("Pattern"), (int)FillPatterns.Solid),
                Flag(attr("Bold"), false),
                Flag(attr("Italic"), false),
                Flag(attr("Underline"), false));
            style.ColorRGB = rgb ? 1 : 0;
            return style;
        }

        static BarStyleGanttChart ReadGanttBar(XElement b)
        {
            var bar = new BarStyleGanttChart();
            bar.Bar_Type = Int(b, "Type", 0);
            bar.Style_Row = Int(b, "Row", 1) - 1;
            bar.Style_ShowForTasks = (int)Flags(b, "ShowFor");
            bar.Style_HideForTasks = Flags(b, "HideFor");
            bar.Style_From = Int(b, "From", 35);
            bar.Style_To = Int(b, "To", 36);
            bool rgb = Bool(b, "RGB", false);
            bar.Color_RGB = rgb ? 1 : 0;
            bar.Start_Shape = StyleNames.Parse<BarEndShapes>((string)b.Attribute("Start"), 0);
            bar.Start_Type = StyleNames.Parse<BarEndTypes>((string)b.Attribute("StartType"), 0);
            bar.Start_Color = BarColor(b, "StartColor", rgb);
            bar.Middle_Shape = StyleNames.Parse<BarMiddleShapes>((string)b.Attribute("Middle"), 0);
            bar.Middle_Pattern = StyleNames.Parse<FillPatterns>((string)b.Attribute("Pattern"), (int)FillPatterns.Solid);
            bar.Middle_Color = BarColor(b, "MiddleColor", rgb);
            bar.End_Shape = StyleNames.Parse<BarEndShapes>((string)b.Attribute("End"), 0);
            bar.End_Type = StyleNames.Parse<BarEndTypes>((string)b.Attribute("EndType"), 0);
            bar.End_Color = BarColor(b, "EndColor", rgb);
            bar.Bar_Left = Int(b, "Left", ViewHelpers.NoField);
            bar.Bar_Right = Int(b, "Right", ViewHelpers.NoField);
            bar.Bar_Top = Int(b, "Top", ViewHelpers.NoField);
            bar.Bar_Bottom = Int(b, "Bottom", ViewHelpers.NoField);
            bar.Bar_Inside = Int(b, "Inside", ViewHelpers.NoField);
            return bar;
        }

        static int BarColor(XElement b, string name, bool rgb)
        {
            string text = (string)b.Attribute(name);
            return rgb ? Argb(text, 0) : StyleNames.Parse<ProjectColors>(text, (int)ProjectColors.Black);
        }

        // ---------------------------------------------------------------- writing

        static XElement WriteTable(Table t, Lang lang)
        {
            var e = new XElement(Ns + "Table",
                new XAttribute("Name", KeyOrName(t.NameKey, t.Name, lang)),
                new XAttribute("Type", t.ResourceFlag ? "Resource" : "Task"),
                new XAttribute("ShowInMenu", t.ShowInMenu ? "1" : "0"));
            foreach (Column c in t.Columns)
            {
                var col = new XElement(Ns + "Column",
                    new XAttribute("Field", c.FieldType),
                    new XAttribute("Width", c.Width),
                    new XAttribute("AlignTitle", c.AlignTitle),
                    new XAttribute("AlignData", c.AlignData));
                if (!string.IsNullOrEmpty(c.Title))
                {
                    col.Add(new XAttribute("Title", KeyOrName(c.TitleKey, c.Title, lang)));
                }
                if (c.TextWrapping)
                {
                    col.Add(new XAttribute("Wrap", "1"));
                }
                if (c.IsExtra)
                {
                    col.Add(new XAttribute("Extra", "1"));
                }
                if (c.Header != ColumnHeights.NormalHeader)
                {
                    col.Add(new XAttribute("Header", c.Header.ToString()));
                }
                e.Add(col);
            }
            return e;
        }

        static XElement WriteFilter(Filter f, Lang lang)
        {
            var e = new XElement(Ns + "Filter",
                new XAttribute("Name", KeyOrName(f.NameKey, f.Name, lang)),
                new XAttribute("Type", f.Type == ClassType.Resource ? "Resource" : "Task"),
                new XAttribute("ShowInMenu", f.ShowInMenu ? "1" : "0"));
            if (f.ShowSummaryRows)
            {
                e.Add(new XAttribute("SummaryRows", "1"));
            }
            bool first = true;
            foreach (Filter.Row row in f.Rows)
            {
                var r = new XElement(Ns + "Row");
                if (!first)
                {
                    r.Add(new XAttribute("Join", row.Or ? "Or" : "And"));
                }
                first = false;
                r.Add(new XAttribute("Field", row.FieldID), new XAttribute("Test", row.Condition.ToString()));
                foreach (FilterValue v in row.Values)
                {
                    if (v.ValueType == FilterValue.ValueTypes.Interactive)
                    {
                        r.Add(new XElement(Ns + "Ask", KeyOrName(v.TextKey, v.Text, lang)));
                    }
                    else if (v.ValueType == FilterValue.ValueTypes.Field)
                    {
                        r.Add(new XElement(Ns + "Field", Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        r.Add(new XElement(Ns + "Value", ValueText(v.Value)));
                    }
                }
                e.Add(r);
            }
            return e;
        }

        static XElement WriteView(ViewData v, Lang lang)
        {
            var e = new XElement(Ns + "View",
                new XAttribute("Name", KeyOrName(v.NameKey, v.Name, lang)),
                new XAttribute("Screen", v.ScreenType.ToString()),
                new XAttribute("Type", v.ItemsType == ClassType.Resource ? "Resource" : "Task"));
            if (v.Table != null)
            {
                e.Add(new XAttribute("Table", KeyOrName(v.Table.NameKey, v.Table.Name, lang)));
            }
            else if (!string.IsNullOrEmpty(v.TableName))
            {
                e.Add(new XAttribute("Table", v.TableName));
            }
            if (v.Filter != null)
            {
                e.Add(new XAttribute("Filter", KeyOrName(v.Filter.NameKey, v.Filter.Name, lang)));
            }
            e.Add(new XAttribute("ShowInMenu", v.ShowInMenu ? "1" : "0"));
            if (v.HighlightFilter)
            {
                e.Add(new XAttribute("HighlightFilter", "1"));
            }
            if (v.Group != null && !string.IsNullOrEmpty(v.Group.Name) && v.Group.Name != Text(lang, "kGroup_No_Group"))
            {
                e.Add(new XAttribute("Group", v.Group.Name));
            }
            e.Add(new XElement(Ns + "Sort",
                new XAttribute("Field1", v.Sort_Criteria_1),
                new XAttribute("Ascending1", v.Sort_Criteria_1_Ascending ? "1" : "0"),
                new XAttribute("Field2", v.Sort_Criteria_2),
                new XAttribute("Ascending2", v.Sort_Criteria_2_Ascending ? "1" : "0"),
                new XAttribute("Field3", v.Sort_Criteria_3),
                new XAttribute("Ascending3", v.Sort_Criteria_3_Ascending ? "1" : "0"),
                new XAttribute("KeepOutline", v.Sort == null || v.Sort.KeepOutlineStructure ? "1" : "0")));
            if (v.GLayout != null)
            {
                e.Add(new XElement(Ns + "GanttLayout",
                    new XAttribute("BarHeight", v.GLayout.BarHeight),
                    new XAttribute("DateFormat", v.GLayout.DateFormatType),
                    new XAttribute("LinkType", (int)v.GLayout.LinkType),
                    new XAttribute("RoundBars", v.GLayout.RoundBars ? "1" : "0"),
                    new XAttribute("ShowSplit", v.GLayout.ShowSplit ? "1" : "0"),
                    new XAttribute("AlwaysRollup", v.GLayout.AllwaysRollup ? "1" : "0"),
                    new XAttribute("HideRollup", v.GLayout.HideRollup ? "1" : "0")));
            }
            if (v.TPLayout != null)
            {
                e.Add(new XElement(Ns + "TeamPlannerLayout",
                    new XAttribute("HideUnassigned", v.TPLayout.HideUnassigned ? "1" : "0"),
                    new XAttribute("HideUnscheduled", v.TPLayout.HideUnscheduled ? "1" : "0"),
                    new XAttribute("Rollup", v.TPLayout.Rollup),
                    new XAttribute("TextLines", v.TPLayout.Textlines)));
            }
            if (v.Timescale != null)
            {
                Timescale ts = v.Timescale;
                e.Add(new XElement(Ns + "Timescale",
                    new XAttribute("Tiers", ts.Show),
                    new XAttribute("Size", ts.Size),
                    new XAttribute("WeekStart", ts.WeekStart),
                    new XAttribute("YearStartMonth", ts.BottomYearStartMonth),
                    WriteTier("Top", ts.TopTier),
                    WriteTier("Middle", ts.MiddleTier),
                    WriteTier("Bottom", ts.BottomTier)));
            }
            if (v.TextStyles != null)
            {
                var styles = new XElement(Ns + "TextStyles", new XAttribute("Count", v.TextStyles.Length));
                for (int i = 0; i < v.TextStyles.Length; i++)
                {
                    TextStyle s = v.TextStyles[i];
                    if (s == null)
                    {
                        continue;
                    }
                    styles.Add(new XElement(Ns + "Style",
                        new XAttribute("Item", i),
                        new XAttribute("Font", s.FontName ?? "Arial"),
                        new XAttribute("Size", s.Size.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("Color", s.ColorRGB != 0 ? ArgbText(s.Color) : s.Color.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("BackColor", s.backColor),
                        new XAttribute("Pattern", s.backPattern),
                        new XAttribute("Bold", s.Bold ? "1" : "0"),
                        new XAttribute("Italic", s.Italic ? "1" : "0"),
                        new XAttribute("Underline", s.Underline ? "1" : "0"),
                        new XAttribute("RGB", s.ColorRGB != 0 ? "1" : "0")));
                }
                e.Add(styles);
            }
            if (v.BarStyles != null && v.BarStyles.Count > 0)
            {
                var bars = new XElement(Ns + "BarStyles");
                foreach (object o in v.BarStyles)
                {
                    var g = o as BarStyleGanttChart;
                    if (g != null)
                    {
                        bool rgb = g.Color_RGB != 0;
                        Func<int, string> color = c => rgb ? ArgbText(c) : c.ToString(CultureInfo.InvariantCulture);
                        bars.Add(new XElement(Ns + "Bar",
                            new XAttribute("Type", g.Bar_Type),
                            new XAttribute("Row", g.Style_Row + 1),
                            new XAttribute("ShowFor", ((CheckStyleShow)g.Style_ShowForTasks).ToString()),
                            new XAttribute("HideFor", ((CheckStyleShow)(int)g.Style_HideForTasks).ToString()),
                            new XAttribute("From", g.Style_From),
                            new XAttribute("To", g.Style_To),
                            new XAttribute("RGB", rgb ? "1" : "0"),
                            new XAttribute("Start", g.Start_Shape),
                            new XAttribute("StartType", g.Start_Type),
                            new XAttribute("StartColor", color(g.Start_Color)),
                            new XAttribute("Middle", g.Middle_Shape),
                            new XAttribute("Pattern", g.Middle_Pattern),
                            new XAttribute("MiddleColor", color(g.Middle_Color)),
                            new XAttribute("End", g.End_Shape),
                            new XAttribute("EndType", g.End_Type),
                            new XAttribute("EndColor", color(g.End_Color)),
                            new XAttribute("Left", g.Bar_Left),
                            new XAttribute("Right", g.Bar_Right),
                            new XAttribute("Top", g.Bar_Top),
                            new XAttribute("Bottom", g.Bar_Bottom),
                            new XAttribute("Inside", g.Bar_Inside)));
                        continue;
                    }
                    var t = o as BarStyleTeamPlanner;
                    if (t != null)
                    {
                        bars.Add(new XElement(Ns + "TeamPlannerBar",
                            new XAttribute("Type", t.Bar_Type),
                            new XAttribute("Fill", ArgbText(t.Fill_Color)),
                            new XAttribute("Border", ArgbText(t.Border_Color))));
                    }
                }
                e.Add(bars);
            }
            var page = new XElement(Ns + "PageSetup");
            SetAttr(page, "HeaderLeft", v.Header_RTF_Left);
            SetAttr(page, "HeaderCenter", v.Header_RTF_Center);
            SetAttr(page, "HeaderRight", v.Header_RTF_Right);
            SetAttr(page, "FooterLeft", v.Footer_RTF_Left);
            SetAttr(page, "FooterCenter", v.Footer_RTF_Center);
            SetAttr(page, "FooterRight", v.Footer_RTF_Right);
            if (page.HasAttributes)
            {
                e.Add(page);
            }
            return e;
        }

        static XElement WriteTier(string name, TimescaleTier tier)
        {
            if (tier == null)
            {
                return null;
            }
            return new XElement(Ns + name,
                new XAttribute("Units", tier.Units.ToString()),
                new XAttribute("Count", tier.Count),
                new XAttribute("Label", tier.Label));
        }

        // ---------------------------------------------------------------- small parts

        /// <summary>The text of a name or key: the language's value for a key, the name itself otherwise.</summary>
        static string Text(Lang lang, string key)
        {
            if (key == null)
            {
                return null;
            }
            return lang == null ? key : lang.ValueForKey(key);
        }

        /// <summary>The key when the name is still the key's text in the language, else the name.</summary>
        static string KeyOrName(string key, string name, Lang lang)
        {
            if (!string.IsNullOrEmpty(key) && Text(lang, key) == name)
            {
                return key;
            }
            return name ?? string.Empty;
        }

        /// <summary>
        /// The name matches the key: it is the key, the key's text in the language, or the English
        /// name the key is made of (kTable_Task_Update: "Task Update"), case ignored.
        /// </summary>
        static bool NameMatches(string name, string key, Lang lang, string prefix)
        {
            if (string.Equals(name, key, StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, Text(lang, key), StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            if (key.StartsWith(prefix, StringComparison.Ordinal))
            {
                string english = key.Substring(prefix.Length).Replace('_', ' ');
                return string.Equals(name, english, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        static string ViewKey(MPPFile file, string name)
        {
            ViewData v;
            if (name != null && file.Views != null && file.Views.TryGetValue(name, out v))
            {
                return KeyOrName(v.NameKey, v.Name, file.Lang);
            }
            return name;
        }

        static string FilterKey(MPPFile file, string name)
        {
            if (name != null && file.Filters != null)
            {
                foreach (Filter f in file.Filters)
                {
                    if (f.Name == name)
                    {
                        return KeyOrName(f.NameKey, f.Name, file.Lang);
                    }
                }
            }
            return name;
        }

        static string FirstKey(Dictionary<string, ViewData> views)
        {
            foreach (string key in views.Keys)
            {
                return key;
            }
            return null;
        }

        static void SetAttr(XElement e, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                e.Add(new XAttribute(name, value));
            }
        }

        static ClassType ReadType(XElement e)
        {
            return string.Equals((string)e.Attribute("Type"), "Resource", StringComparison.OrdinalIgnoreCase) ? ClassType.Resource : ClassType.Task;
        }

        static int Int(XElement e, string name, int fallback)
        {
            int value;
            string text = (string)e.Attribute(name);
            return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        static bool Bool(XElement e, string name, bool fallback)
        {
            return Flag((string)e.Attribute(name), fallback);
        }

        static bool Flag(string text, bool fallback)
        {
            if (text == null)
            {
                return fallback;
            }
            text = text.Trim();
            return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)
                || (text != "0" && !string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) && fallback);
        }

        static T Enum<T>(XElement e, string name, T fallback) where T : struct
        {
            T value;
            string text = (string)e.Attribute(name);
            return text != null && System.Enum.TryParse(text.Trim(), true, out value) ? value : fallback;
        }

        /// <summary>Alignment 1 left, 2 center, 3 right, as a number or a word.</summary>
        static int Align(XElement e, string name, int fallback)
        {
            string text = ((string)e.Attribute(name) ?? string.Empty).Trim().ToLowerInvariant();
            switch (text)
            {
                case "left": return 1;
                case "center": return 2;
                case "right": return 3;
            }
            return Int(e, name, fallback);
        }

        static long Flags(XElement e, string name)
        {
            string text = (string)e.Attribute(name);
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }
            CheckStyleShow value;
            string names = string.Join(",", text.Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries));
            if (System.Enum.TryParse(names, true, out value))
            {
                return (long)value;
            }
            long number;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
        }

        /// <summary>An ARGB colour written #AARRGGBB or #RRGGBB (opaque), or as a decimal number.</summary>
        static int Argb(XElement e, string name, int fallback)
        {
            return Argb((string)e.Attribute(name), fallback);
        }

        static int Argb(string text, int fallback)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return fallback;
            }
            text = text.Trim();
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                uint value;
                string hex = text.Substring(1);
                if (uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    return unchecked((int)(hex.Length <= 6 ? value | 0xFF000000 : value));
                }
                return fallback;
            }
            int number;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : fallback;
        }

        static string ArgbText(int argb)
        {
            return "#" + unchecked((uint)argb).ToString("X8", CultureInfo.InvariantCulture);
        }

        static string ValueText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
