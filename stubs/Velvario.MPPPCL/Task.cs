// Part of the stand-in for the maker's class library (Velvario.MPPPCL): tasks, their outline, links, bars and field texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.MPPPCL.Mpp
{
    /// <summary>
    /// Resource names (or initials, or groups) of a task: the key is the name, the value the
    /// units text shown in brackets ("50%", "2 kg"); empty for 100%. Text: "Ann,Bob[50%]".
    /// </summary>
    public class Anon_TaskResourceList : System.Collections.Generic.SortedList<string, string>
    {
        /// <summary>Adds a name once; empty names and repeats are left out.</summary>
        public new void Add(string key, string value)
        {
            if (string.IsNullOrEmpty(key) || ContainsKey(key))
                return;
            base.Add(key, value ?? "");
        }

        public static explicit operator string(Anon_TaskResourceList l)
        {
            return l == null ? null : l.ToString();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in this)
            {
                if (sb.Length > 0)
                    sb.Append(',');
                sb.Append(kv.Key);
                if (!string.IsNullOrEmpty(kv.Value))
                    sb.Append('[').Append(kv.Value).Append(']');
            }
            return sb.ToString();
        }
    }

    public class Anon_Task_GroupStyle
    {
        public TextStyle Style { get; set; }
    }

    /// <summary>A task's bar in days from the chart origin (MPPFile.EarliestStart, at midnight).</summary>
    public class Anon_Task_Metrics
    {
        public double Finish { get; set; }
        /// <summary>Pairs of (start, end) days of the gaps of a split task; null when not split.</summary>
        public double[] Splits { get; set; }
        public double Start { get; set; }
    }

    /// <summary>Where the task's row was last drawn, and its dates for progress lines.</summary>
    public class Anon_Task_ProgressLineStart
    {
        internal Task Owner;

        public int Bottom { get; set; }
        public System.Drawing.Point Middle { get; set; }
        public bool TaskVisible { get; set; }
        public int Top { get; set; }

        /// <summary>The baseline start for progress lines relative to the baseline (TSB), else the start.</summary>
        public MPPDate Start(ProgressLinesRelationTo.ValueEnum relation)
        {
            return relation == ProgressLinesRelationTo.ValueEnum.TSB ? Owner.BaselineStart : Owner.Start;
        }

        public MPPDate Finish(ProgressLinesRelationTo.ValueEnum relation)
        {
            return relation == ProgressLinesRelationTo.ValueEnum.TSB ? Owner.BaselineFinish : Owner.Finish;
        }

        /// <summary>Days from the chart origin to Start(relation).</summary>
        public double MetricStart(ProgressLinesRelationTo.ValueEnum relation)
        {
            MPPDate d = Start(relation);
            return d != null && d.IsValid() ? Task.Days(Owner.ParentFile, d.Date) : 0;
        }
    }

    /// <summary>Time-phased work of a task that has no resource (the "Unassigned" row of usage views).</summary>
    public class Anon_Task_TPDList
    {
        internal Task Owner;

        /// <summary>Work in the interval (MPXDuration in thousandths of a minute, shown in hours).</summary>
        public MPXDuration GetDurationForInterval(DateTime start, DateTime finish)
        {
            MPXDuration total = new MPXDuration(0, (int)TimeUnitsEnum.Hours);
            foreach (ResourceAssignment ra in Owner.ResourceAssignments)
            {
                if (ra == null || ra.Resource != null)
                    continue;
                MPXDuration d = ra.TPDList.GetDurationForInterval(start, finish);
                total.Duration += d.Duration;
                total.Overallocated |= d.Overallocated;
            }
            return total;
        }
    }

    public class RecurringTask
    {
        public string CalendarName { get; set; }
        public int DailyBoxComboIndex { get; set; }
        public int DailyBoxRadioIndex { get; set; }
        public MPPDuration Duration { get; set; }
        public string DurationType { get; set; }
        public DateTime FinishDate { get; set; }
        public int LengthRadioIndex { get; set; }
        public int MonthlyBoxBottomRadioFrequencyComboIndex { get; set; }
        public int MonthlyBoxDayComboIndex { get; set; }
        public int MonthlyBoxDayIndex { get; set; }
        public int MonthlyBoxFirstLastComboIndex { get; set; }
        public int MonthlyBoxRadioIndex { get; set; }
        public int MonthlyBoxTopRadioFrequencyComboIndex { get; set; }
        public int NumberOfOccurrences { get; set; }
        public int RecurranceType { get; set; }
        public DateTime StartDate { get; set; }
        public int WeeklyBoxComboIndex { get; set; }
        public string WeeklyBoxDayOfWeekIndex { get; set; }
        public DateTime YearlyBoxDate { get; set; }
        public int YearlyBoxDayComboIndex { get; set; }
        public int YearlyBoxFirstLastComboIndex { get; set; }
        public int YearlyBoxMonthComboIndex { get; set; }
        public int YearlyBoxRadioIndex { get; set; }
    }

    /// <summary>Fills unset value fields of a new task, resource or assignment with empty values.</summary>
    internal static class ItemDefaults
    {
        static readonly Dictionary<Type, Action<object, MPPFile>> fillers = new Dictionary<Type, Action<object, MPPFile>>();

        internal static void Fill(object item, MPPFile file)
        {
            Action<object, MPPFile> fill;
            lock (fillers)
            {
                if (!fillers.TryGetValue(item.GetType(), out fill))
                {
                    fill = Build(item.GetType());
                    fillers[item.GetType()] = fill;
                }
            }
            fill(item, file);
        }

        /// <summary>Compiles "if (x.P == null) x.P = new T(file, empty)" for every value property of the type.</summary>
        static Action<object, MPPFile> Build(Type type)
        {
            ParameterExpression itemParam = Expression.Parameter(typeof(object), "item");
            ParameterExpression fileParam = Expression.Parameter(typeof(MPPFile), "file");
            ParameterExpression typed = Expression.Variable(type, "x");
            List<Expression> body = new List<Expression>();
            body.Add(Expression.Assign(typed, Expression.Convert(itemParam, type)));
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length != 0)
                    continue;
                Expression empty = Empty(p.PropertyType, fileParam);
                if (empty == null)
                    continue;
                MemberExpression prop = Expression.Property(typed, p);
                body.Add(Expression.IfThen(Expression.Equal(prop, Expression.Constant(null, p.PropertyType)), Expression.Assign(prop, empty)));
            }
            return Expression.Lambda<Action<object, MPPFile>>(Expression.Block(new[] { typed }, body), itemParam, fileParam).Compile();
        }

        static Expression Empty(Type t, ParameterExpression file)
        {
            if (t == typeof(MPPBool))
                return Expression.New(t.GetConstructor(new[] { typeof(MPPFile), typeof(bool) }), file, Expression.Constant(false));
            if (t == typeof(MPPDate))
                return Expression.New(t.GetConstructor(new[] { typeof(MPPFile), typeof(DateTime) }), file, Expression.Constant(DateTime.MinValue));
            if (t == typeof(MPPDuration) || t == typeof(MPPWork) || t == typeof(MPPCost) || t == typeof(MPPNumber) || t == typeof(MPPPercent))
                return Expression.New(t.GetConstructor(new[] { typeof(MPPFile), typeof(object) }), file, Expression.Constant(0, typeof(object)));
            return null;
        }
    }

    public class Task
    {
        sealed class OutlineState
        {
            internal int Count = -1;
            internal bool Dirty = true;
        }

        static readonly ConditionalWeakTable<MPPFile, OutlineState> outlines = new ConditionalWeakTable<MPPFile, OutlineState>();

        MPPFile parentFile;
        Task parentTask;
        ArrayList childTasks = new ArrayList();
        int outlineLevel;
        bool hidden;
        double[] splits;
        MPPStatusType status;
        bool? hrefDangerous;
        readonly Anon_TaskResourceList resourceNames = new Anon_TaskResourceList();
        readonly Anon_TaskResourceList resourceInitials = new Anon_TaskResourceList();
        readonly Anon_TaskResourceList resourceGroup = new Anon_TaskResourceList();
        Anon_Task_ProgressLineStart progressLineStart;
        Anon_Task_TPDList tpdList;

        public Task()
        {
            ResourceAssignments = new ArrayList();
            Highlighted = new ArrayList();
            Styles = new Hashtable();
            Predecessors = new MPPRelationList();
            Successors = new MPPRelationList();
            Notes = NotesText = "";
            progressLineStart = new Anon_Task_ProgressLineStart { Owner = this };
            tpdList = new Anon_Task_TPDList { Owner = this };
        }

        /// <summary>A task of the file, its value fields set to empty values.</summary>
        internal Task(MPPFile file)
            : this()
        {
            ParentFile = file;
        }

        /// <summary>Setting the file fills the task's unset value fields with empty values of that file.</summary>
        public MPPFile ParentFile
        {
            get { return parentFile; }
            set
            {
                parentFile = value;
                if (value != null)
                {
                    ItemDefaults.Fill(this, value);
                    if (ConstraintType == null) ConstraintType = new MPPConstraintType(value, ConstraintTypeEnum.AsSoonAsPossible);
                    if (Type == null) Type = new MPPTaskType(value, 0);
                    if (TaskMode == null) TaskMode = new MPPTaskMode(value, MPPTaskModeEnum.kMPPTaskModeAuto);
                    MarkOutlineChanged(value);
                }
            }
        }

        // ---- Outline ----

        public int OutlineLevel
        {
            get { return outlineLevel; }
            set
            {
                outlineLevel = value;
                MarkOutlineChanged(parentFile);
            }
        }

        /// <summary>The summary task above (the project summary task for a top-level task).</summary>
        public Task ParentTask
        {
            get { EnsureOutline(); return parentTask; }
            set { parentTask = value; }
        }

        public ArrayList ChildTasks
        {
            get { EnsureOutline(); return childTasks; }
            set { childTasks = value ?? new ArrayList(); }
        }

        /// <summary>All tasks below this one in the outline, in file order.</summary>
        public ArrayList RollupTasks
        {
            get
            {
                ArrayList list = new ArrayList();
                AddDescendants(this, list, 0);
                return list;
            }
            set { }
        }

        static void AddDescendants(Task task, ArrayList list, int depth)
        {
            if (depth > 100)
                return;
            foreach (Task child in task.ChildTasks)
            {
                list.Add(child);
                AddDescendants(child, list, depth + 1);
            }
        }

        /// <summary>True when a summary task above is collapsed.</summary>
        public bool IsHidden
        {
            get
            {
                if (hidden)
                    return true;
                int depth = 0;
                for (Task t = ParentTask; t != null && depth < 100; t = t.ParentTask, depth++)
                {
                    if (t.Collapsed)
                        return true;
                }
                return false;
            }
            set { hidden = value; }
        }

        static void MarkOutlineChanged(MPPFile file)
        {
            if (file != null)
                outlines.GetOrCreateValue(file).Dirty = true;
        }

        void EnsureOutline()
        {
            MPPFile file = parentFile;
            if (file == null || file.AllTasks == null)
                return;
            OutlineState state = outlines.GetOrCreateValue(file);
            if (state.Dirty || state.Count != file.AllTasks.Count)
                LinkOutline(file);
        }

        /// <summary>Sets parent and children of every task from the order and outline levels of MPPFile.AllTasks.</summary>
        internal static void LinkOutline(MPPFile file)
        {
            OutlineState state = outlines.GetOrCreateValue(file);
            state.Dirty = false;
            state.Count = file.AllTasks.Count;
            List<Task> stack = new List<Task>();
            foreach (object o in file.AllTasks)
            {
                Task t = o as Task;
                if (t == null)
                    continue;
                t.childTasks = new ArrayList();
                t.parentTask = null;
                if (t.IsNull)
                    continue;
                while (stack.Count > 0 && stack[stack.Count - 1].outlineLevel >= t.outlineLevel)
                    stack.RemoveAt(stack.Count - 1);
                if (stack.Count > 0)
                {
                    t.parentTask = stack[stack.Count - 1];
                    t.parentTask.childTasks.Add(t);
                }
                stack.Add(t);
            }
        }

        // ---- Lists kept by the task ----

        public ArrayList ResourceAssignments { get; set; }
        public ArrayList Highlighted { get; set; }
        public Hashtable Styles { get; set; }
        public MPPRelationList Predecessors { get; set; }
        public MPPRelationList Successors { get; set; }
        public MPPRelationList UniqueIDPredecessors { get { return Predecessors; } set { if (value != null) Predecessors = value; } }
        public MPPRelationList UniqueIDSuccessors { get { return Successors; } set { if (value != null) Successors = value; } }
        public MPPRelationList WBSPredecessors { get { return Predecessors; } set { if (value != null) Predecessors = value; } }
        public MPPRelationList WBSSuccessors { get { return Successors; } set { if (value != null) Successors = value; } }

        /// <summary>Names of the assigned resources, with units other than 100% in brackets.</summary>
        public Anon_TaskResourceList ResourceNames
        {
            get { SyncResourceLists(); return resourceNames; }
            set { }
        }

        public Anon_TaskResourceList ResourceInitials
        {
            get { SyncResourceLists(); return resourceInitials; }
            set { }
        }

        public Anon_TaskResourceList ResourceGroup
        {
            get { SyncResourceLists(); return resourceGroup; }
            set { }
        }

        /// <summary>Rebuilds the three lists from the assignments when they no longer match them.</summary>
        void SyncResourceLists()
        {
            if (ResourceAssignments == null)
                return;
            HashSet<string> names = new HashSet<string>();
            foreach (object o in ResourceAssignments)
            {
                ResourceAssignment ra = o as ResourceAssignment;
                if (ra != null && ra.Resource != null && !string.IsNullOrEmpty(ra.Resource.Name))
                    names.Add(ra.Resource.Name);
            }
            if (names.Count == resourceNames.Count && names.IsSubsetOf(resourceNames.Keys))
                return;
            resourceNames.Clear();
            resourceInitials.Clear();
            resourceGroup.Clear();
            foreach (object o in ResourceAssignments)
            {
                ResourceAssignment ra = o as ResourceAssignment;
                if (ra == null || ra.Resource == null)
                    continue;
                Resource r = ra.Resource;
                decimal units = ra.Units != null ? ra.Units.Percent : 100;
                string text = "";
                if (r.IsWork())
                    text = units == 100 ? "" : ra.Units.ToString();
                else if (r.Type.ResourceType == MPPResourceTypeEnum.Material)
                    text = ((units / 100).ToString("0.##", CultureInfo.CurrentCulture) + " " + (r.MaterialLabel ?? "")).Trim();
                resourceNames.Add(r.Name, text);
                resourceInitials.Add(r.Initials, "");
                resourceGroup.Add(r.Group, "");
            }
        }

        // ---- Computed fields ----

        public bool HasBaseline
        {
            get { return (BaselineStart != null && BaselineStart.IsValid()) || (BaselineFinish != null && BaselineFinish.IsValid()); }
            set { }
        }

        /// <summary>The task has an assignment without a resource.</summary>
        public bool Unassigned
        {
            get
            {
                foreach (object o in ResourceAssignments)
                {
                    ResourceAssignment ra = o as ResourceAssignment;
                    if (ra != null && ra.Resource == null)
                        return true;
                }
                return false;
            }
            set { }
        }

        /// <summary>No resource is assigned to the task.</summary>
        public bool IsUnassigned
        {
            get
            {
                foreach (object o in ResourceAssignments)
                {
                    ResourceAssignment ra = o as ResourceAssignment;
                    if (ra != null && ra.Resource != null)
                        return false;
                }
                return true;
            }
            set { }
        }

        /// <summary>True when the hyperlink would run script (javascript:, vbscript:, data:).</summary>
        public bool isHyperlinkHrefDangerous
        {
            get { return hrefDangerous ?? IsDangerousLink(HyperlinkHref) || IsDangerousLink(HyperlinkAddress); }
            set { hrefDangerous = value; }
        }

        internal static bool IsDangerousLink(string href)
        {
            if (string.IsNullOrEmpty(href))
                return false;
            StringBuilder sb = new StringBuilder();
            foreach (char c in href)
            {
                if (!char.IsWhiteSpace(c) && !char.IsControl(c))
                    sb.Append(char.ToLowerInvariant(c));
            }
            string s = sb.ToString();
            return s.StartsWith("javascript:", StringComparison.Ordinal) || s.StartsWith("vbscript:", StringComparison.Ordinal)
                || s.StartsWith("data:", StringComparison.Ordinal);
        }

        /// <summary>
        /// Complete at 100%; a future task when it starts after the status date (today when the
        /// project has none); late when its % complete is below the share of its working time
        /// before the status date; on schedule otherwise.
        /// </summary>
        public MPPStatusType Status
        {
            get
            {
                if (status != null)
                    return status;
                decimal pct = PercentComplete != null ? PercentComplete.Percent : 0;
                MPPStatusTypeEnum value;
                if (pct >= 100)
                    value = MPPStatusTypeEnum.Complete;
                else
                {
                    DateTime statusDate = DateTime.Today;
                    if (parentFile != null && parentFile.ProjectHeader != null && parentFile.ProjectHeader.DateStatus != DateTime.MinValue)
                        statusDate = parentFile.ProjectHeader.DateStatus;
                    DateTime start = Start != null ? Start.Date : DateTime.MinValue;
                    DateTime finish = Finish != null ? Finish.Date : DateTime.MinValue;
                    if (start >= statusDate)
                        value = MPPStatusTypeEnum.FutureTask;
                    else
                    {
                        MPXCalendar cal = CalendarOf(this);
                        double total = cal.WorkingMinutes(start, finish);
                        double due = total <= 0 ? 100 : 100 * cal.WorkingMinutes(start, statusDate < finish ? statusDate : finish) / total;
                        value = (double)pct + 0.0001 < due ? MPPStatusTypeEnum.Late : MPPStatusTypeEnum.OnSchedule;
                    }
                }
                return new MPPStatusType(parentFile, value);
            }
            set { status = value; }
        }

        // ---- Bars ----

        /// <summary>The day 0 of bar positions: MPPFile.EarliestStart at midnight (else the project start).</summary>
        internal static DateTime Origin(MPPFile file)
        {
            if (file != null)
            {
                if (file.EarliestStart > DateTime.MinValue)
                    return file.EarliestStart.Date;
                if (file.ProjectHeader != null && file.ProjectHeader.StartDate > DateTime.MinValue)
                    return file.ProjectHeader.StartDate.Date;
            }
            return DateTime.Today;
        }

        /// <summary>Days (with fraction) from the chart origin to the date.</summary>
        internal static double Days(MPPFile file, DateTime date)
        {
            return (date - Origin(file)).TotalDays;
        }

        /// <summary>The task's calendar, else the project calendar, else the standard calendar.</summary>
        internal static MPXCalendar CalendarOf(Task task)
        {
            if (task != null && task.TaskCalendar != null)
                return task.TaskCalendar;
            MPXCalendar cal = ProjectCalendar(task != null ? task.ParentFile : null);
            return cal;
        }

        static MPXCalendar standard;

        internal static MPXCalendar ProjectCalendar(MPPFile file)
        {
            MPXCalendar cal = null;
            if (file != null)
                cal = file.GetProjectCalendar();
            return cal ?? (standard ?? (standard = MPXCalendar.CreateStandard("Standard")));
        }

        public Anon_Task_Metrics Metrics
        {
            get
            {
                Anon_Task_Metrics m = new Anon_Task_Metrics();
                if (Start != null && Start.IsValid())
                    m.Start = Days(parentFile, Start.Date);
                if (Finish != null && Finish.IsValid())
                    m.Finish = Days(parentFile, Finish.Date);
                else
                    m.Finish = m.Start;
                m.Splits = splits;
                return m;
            }
            set { splits = value != null ? value.Splits : null; }
        }

        public Anon_Task_ProgressLineStart ProgressLineStart
        {
            get { return progressLineStart; }
            set { if (value != null) { progressLineStart = value; value.Owner = this; } }
        }

        public Anon_Task_TPDList TPDList
        {
            get { return tpdList; }
            set { if (value != null) { tpdList = value; value.Owner = this; } }
        }

        /// <summary>
        /// Whether a Gantt bar style applies to the task: every condition of show (CheckStyleShow
        /// bits, in the order of Microsoft Project's Bar Styles list) holds and none of hide does.
        /// Slack is no condition (it marks a slack bar).
        /// </summary>
        public static bool CheckStyleGantt(Task task, long show, long hide)
        {
            if (task == null || task.IsNull)
                return false;
            for (int bit = 0; bit < 31; bit++)
            {
                long flag = 1L << bit;
                if ((show & flag) != 0 && !task.Meets(flag))
                    return false;
                if ((hide & flag) != 0 && flag != (long)CheckStyleShow.Slack && task.Meets(flag))
                    return false;
            }
            return true;
        }

        bool Meets(long flag)
        {
            bool milestone = Milestone != null && Milestone.Bool;
            bool summary = Summary != null && Summary.Bool;
            decimal pct = PercentComplete != null ? PercentComplete.Percent : 0;
            if (flag >= (long)CheckStyleShow.Flag1 && flag < (long)CheckStyleShow.RolledUp)
            {
                int n = 1;
                for (long f = (long)CheckStyleShow.Flag1; f < flag; f <<= 1)
                    n++;
                PropertyInfo p = typeof(Task).GetProperty("Flag" + n);
                MPPBool b = p.GetValue(this, null) as MPPBool;
                return b != null && b.Bool;
            }
            switch (flag)
            {
                case (long)CheckStyleShow.Normal: return !milestone && !summary;
                case (long)CheckStyleShow.Milestone: return milestone;
                case (long)CheckStyleShow.Summary: return summary;
                case (long)CheckStyleShow.Critical: return Critical != null && Critical.Bool;
                case (long)CheckStyleShow.Noncritical: return Critical == null || !Critical.Bool;
                case (long)CheckStyleShow.Marked: return Marked != null && Marked.Bool;
                case (long)CheckStyleShow.Finished: return pct >= 100;
                case (long)CheckStyleShow.InProgress: return pct > 0 && pct < 100;
                case (long)CheckStyleShow.NotFinished: return pct < 100;
                case (long)CheckStyleShow.NotStarted: return pct <= 0;
                case (long)CheckStyleShow.StartedLate: return Compare(Start, BaselineStart) > 0;
                case (long)CheckStyleShow.FinishedLate: return Compare(Finish, BaselineFinish) > 0;
                case (long)CheckStyleShow.StartedEarly: return Compare(Start, BaselineStart) < 0 && Compare(Start, BaselineStart) != int.MinValue;
                case (long)CheckStyleShow.FinishedEarly: return Compare(Finish, BaselineFinish) < 0 && Compare(Finish, BaselineFinish) != int.MinValue;
                case (long)CheckStyleShow.StartedOnTime: return Compare(Start, BaselineStart) == 0;
                case (long)CheckStyleShow.FinishedOnTime: return Compare(Finish, BaselineFinish) == 0;
                case (long)CheckStyleShow.RolledUp: return Rollup != null && Rollup.Bool;
                case (long)CheckStyleShow.ProjectSummary: return UniqueID == 0 && OutlineLevel == 0;
                case (long)CheckStyleShow.Split: return splits != null && splits.Length > 0;
                case (long)CheckStyleShow.External: return ExternalTask != null && ExternalTask.Bool;
                default: return true;
            }
        }

        /// <summary>Compares two dates; int.MinValue when either is missing.</summary>
        static int Compare(MPPDate a, MPPDate b)
        {
            if (a == null || b == null || !a.IsValid() || !b.IsValid())
                return int.MinValue;
            return a.Date.CompareTo(b.Date);
        }

        /// <summary>
        /// The pixel range of a bar style from its "from" and "to" fields, width pixels a day
        /// from the chart origin. Field 119 is "complete through" (the start plus % complete of
        /// the working time), 372 the same for physical % complete, 21/22 the finish plus the
        /// free/total slack. A deadline (437) counts only with showDeadline. False when a date
        /// is missing or the range runs backwards.
        /// </summary>
        public static bool SetDrawStartFinish(Task task, ref double x, ref double y, object styleFrom, object styleTo, float width, bool showDeadline)
        {
            if (task == null || task.IsNull)
                return false;
            DateTime from, to;
            if (!task.BarDate(ToInt(styleFrom), showDeadline, out from) || !task.BarDate(ToInt(styleTo), showDeadline, out to))
                return false;
            if (to < from)
                return false;
            x = Days(task.parentFile, from) * width;
            y = Days(task.parentFile, to) * width;
            return true;
        }

        static int ToInt(object value)
        {
            if (value == null || value is bool)
                return -1;
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return -1;
            }
        }

        bool BarDate(int fieldId, bool showDeadline, out DateTime date)
        {
            date = DateTime.MinValue;
            MPXCalendar cal;
            switch (fieldId)
            {
                case 119:
                case 372:
                {
                    if (Start == null || !Start.IsValid() || Finish == null || !Finish.IsValid())
                        return false;
                    MPPPercent p = fieldId == 119 ? PercentComplete : PhysicalPercentComplete;
                    double pct = p != null ? (double)p.Percent / 100 : 0;
                    cal = CalendarOf(this);
                    date = pct >= 1 ? Finish.Date : cal.AddWorkingMinutes(Start.Date, cal.WorkingMinutes(Start.Date, Finish.Date) * pct, false);
                    return true;
                }
                case 21:
                case 22:
                {
                    MPPDuration slack = fieldId == 21 ? FreeSlack : TotalSlack;
                    if (Finish == null || !Finish.IsValid() || slack == null)
                        return false;
                    double minutes = slack.Elapsed ? 0 : slack.Minutes;
                    if (slack.Elapsed)
                    {
                        date = Finish.Date.AddMinutes(slack.Minutes);
                        return true;
                    }
                    cal = CalendarOf(this);
                    date = minutes > 0 ? cal.AddWorkingMinutes(Finish.Date, minutes, false) : Finish.Date;
                    return true;
                }
                case 437:
                    if (!showDeadline)
                        return false;
                    break;
            }
            MPPDate d = MPPFields.GetValue(fieldId, this) as MPPDate;
            if (d == null || !d.IsValid())
                return false;
            date = d.Date;
            return true;
        }

        /// <summary>The pixel range of a date range, width pixels a day from the chart origin.</summary>
        public void SetDrawStartFinish(out double x, out double y, DateTime start, DateTime finish, float width, ViewData view)
        {
            x = Days(parentFile, start) * width;
            y = Days(parentFile, finish) * width;
        }

        /// <summary>
        /// Remembers where the task's bar was drawn (x to y in the row at offset, height high),
        /// and the row's top, bottom and middle (at the chart origin) for progress lines.
        /// markerOnly (a style with no middle and end shape) keeps an earlier bar's range.
        /// </summary>
        public void SetDrawProps(int x, int y, MPPPoint offset, int height, bool markerOnly)
        {
            if (!markerOnly || DrawFinish <= DrawStart || DrawOffset == null)
            {
                DrawStart = x;
                DrawFinish = y;
            }
            DrawOffset = offset;
            DrawHeight = height;
            int ox = offset != null ? offset.X : 0;
            int oy = offset != null ? offset.Y : 0;
            progressLineStart.Top = oy;
            progressLineStart.Bottom = oy + height;
            progressLineStart.Middle = new System.Drawing.Point(ox, oy + height / 2);
            progressLineStart.TaskVisible = true;
        }

        /// <summary>
        /// Days from the chart origin to the task's progress point for progress lines: its start
        /// plus % complete of its working time (against the baseline dates for a baseline view).
        /// </summary>
        public float GetMetricPercentCompleteForDate(DateTime date, ViewData view)
        {
            ProgressLinesRelationTo.ValueEnum relation = ProgressLinesRelationTo.ValueEnum.Actual;
            if (view != null && view.ProgressLines != null && view.ProgressLines.ProgressLinesRelationTo != null)
                relation = view.ProgressLines.ProgressLinesRelationTo.Value;
            MPPDate s = progressLineStart.Start(relation);
            MPPDate f = progressLineStart.Finish(relation);
            if (s == null || !s.IsValid())
                return 0;
            DateTime point = s.Date;
            if (f != null && f.IsValid() && f.Date > s.Date)
            {
                double pct = PercentComplete != null ? (double)PercentComplete.Percent / 100 : 0;
                MPXCalendar cal = CalendarOf(this);
                point = pct >= 1 ? f.Date : cal.AddWorkingMinutes(s.Date, cal.WorkingMinutes(s.Date, f.Date) * Math.Max(0, pct), false);
            }
            return (float)Days(parentFile, point);
        }

        // ---- Field texts ----

        /// <summary>
        /// The text of a task field (an int field id; anything else gives ""), dates in the given
        /// date format. A blank row shows only its ID.
        /// </summary>
        public string GetTaskFieldText(object field, int datePattern, Lang lang)
        {
            int id = ToInt(field);
            FieldInfo f = MPPFields.Find(id, ClassType.Task);
            if (f == null || id == 205 || id == 1121 || (IsNull && id != 23))
                return "";
            if (lang == null && parentFile != null)
                lang = parentFile.Lang;
            object value = f.Property != null ? f.Property.GetValue(this, null) : null;
            string text = MPPFields.Format(f, value, datePattern, lang);
            // Options > Show outline number: the name comes after the task's outline number ("1.2 Name").
            if (id == 14 && UniqueID != 0 && !string.IsNullOrEmpty(OutlineNumber) && parentFile != null && parentFile.ProjectHeader.ShowOutlineNumber)
                return OutlineNumber + " " + text;
            return text;
        }

        // ---- Building ----

        public object Clone()
        {
            Task copy = (Task)MemberwiseClone();
            copy.progressLineStart = new Anon_Task_ProgressLineStart { Owner = copy };
            copy.tpdList = new Anon_Task_TPDList { Owner = copy };
            return copy;
        }

        /// <summary>Links the task after a predecessor (finish-to-start, no lag until changed).</summary>
        public MPPRelation addPredecessor(Task predecessor, MPPFile file)
        {
            if (Predecessors == null)
                Predecessors = new MPPRelationList();
            return AddRelation(Predecessors, predecessor, file ?? parentFile);
        }

        /// <summary>Links the task before a successor (finish-to-start, no lag until changed).</summary>
        public MPPRelation addSuccessor(Task successor, MPPFile file)
        {
            if (Successors == null)
                Successors = new MPPRelationList();
            return AddRelation(Successors, successor, file ?? parentFile);
        }

        static MPPRelation AddRelation(MPPRelationList list, Task other, MPPFile file)
        {
            MPPRelation rel = new MPPRelation();
            rel.RelTask = other;
            rel.Type = RelationEnum.FS;
            rel.Duration = new MPPDuration(file, (object)0);
            list.Add(rel);
            return rel;
        }

        /// <summary>A new assignment without a resource (also listed in MPPFile.AllResourceAssignments).</summary>
        public ResourceAssignment addResourceAssignment()
        {
            return addResourceAssignment(null);
        }

        /// <summary>A new assignment of the resource (the resource's own list is filled by Resource.addResourceAssignment).</summary>
        public ResourceAssignment addResourceAssignment(Resource resource)
        {
            ResourceAssignment ra = new ResourceAssignment(this, null);
            ra.Resource = resource;
            if (resource != null && resource.ResourceCalendar != null)
                ra.Calendar = resource.ResourceCalendar;
            ResourceAssignments.Add(ra);
            if (parentFile != null && parentFile.AllResourceAssignments != null && !parentFile.AllResourceAssignments.Contains(ra))
                parentFile.AllResourceAssignments.Add(ra);
            return ra;
        }

        // ---- Stored fields ----

        public MPPCost ACWP { get; set; }
        public MPPCost ActualCost { get; set; }
        public MPPDuration ActualDuration { get; set; }
        public MPPDate ActualFinish { get; set; }
        public MPPCost ActualOvertimeCost { get; set; }
        public MPPWork ActualOvertimeWork { get; set; }
        public MPPWork ActualOvertimeWorkProtected { get; set; }
        public MPPDate ActualStart { get; set; }
        public MPPWork ActualWork { get; set; }
        public MPPWork ActualWorkProtected { get; set; }
        public MPPCost BCWP { get; set; }
        public MPPCost BCWS { get; set; }
        public bool BarRefresh { get; set; }
        public MPPCost Baseline10Cost { get; set; }
        public MPPDuration Baseline10Duration { get; set; }
        public MPPDate Baseline10Finish { get; set; }
        public MPPDate Baseline10Start { get; set; }
        public MPPWork Baseline10Work { get; set; }
        public MPPCost Baseline1Cost { get; set; }
        public MPPDuration Baseline1Duration { get; set; }
        public MPPDate Baseline1Finish { get; set; }
        public MPPDate Baseline1Start { get; set; }
        public MPPWork Baseline1Work { get; set; }
        public MPPCost Baseline2Cost { get; set; }
        public MPPDuration Baseline2Duration { get; set; }
        public MPPDate Baseline2Finish { get; set; }
        public MPPDate Baseline2Start { get; set; }
        public MPPWork Baseline2Work { get; set; }
        public MPPCost Baseline3Cost { get; set; }
        public MPPDuration Baseline3Duration { get; set; }
        public MPPDate Baseline3Finish { get; set; }
        public MPPDate Baseline3Start { get; set; }
        public MPPWork Baseline3Work { get; set; }
        public MPPCost Baseline4Cost { get; set; }
        public MPPDuration Baseline4Duration { get; set; }
        public MPPDate Baseline4Finish { get; set; }
        public MPPDate Baseline4Start { get; set; }
        public MPPWork Baseline4Work { get; set; }
        public MPPCost Baseline5Cost { get; set; }
        public MPPDuration Baseline5Duration { get; set; }
        public MPPDate Baseline5Finish { get; set; }
        public MPPDate Baseline5Start { get; set; }
        public MPPWork Baseline5Work { get; set; }
        public MPPCost Baseline6Cost { get; set; }
        public MPPDuration Baseline6Duration { get; set; }
        public MPPDate Baseline6Finish { get; set; }
        public MPPDate Baseline6Start { get; set; }
        public MPPWork Baseline6Work { get; set; }
        public MPPCost Baseline7Cost { get; set; }
        public MPPDuration Baseline7Duration { get; set; }
        public MPPDate Baseline7Finish { get; set; }
        public MPPDate Baseline7Start { get; set; }
        public MPPWork Baseline7Work { get; set; }
        public MPPCost Baseline8Cost { get; set; }
        public MPPDuration Baseline8Duration { get; set; }
        public MPPDate Baseline8Finish { get; set; }
        public MPPDate Baseline8Start { get; set; }
        public MPPWork Baseline8Work { get; set; }
        public MPPCost Baseline9Cost { get; set; }
        public MPPDuration Baseline9Duration { get; set; }
        public MPPDate Baseline9Finish { get; set; }
        public MPPDate Baseline9Start { get; set; }
        public MPPWork Baseline9Work { get; set; }
        public MPPCost BaselineCost { get; set; }
        public MPPDuration BaselineDuration { get; set; }
        public MPPDate BaselineFinish { get; set; }
        public MPPDate BaselineStart { get; set; }
        public MPPWork BaselineWork { get; set; }
        public MPPBookingType BookingType { get; set; }
        public MPPNumber CPI { get; set; }
        public MPPCost CV { get; set; }
        public MPPPercent CVPercent { get; set; }
        public bool Collapsed { get; set; }
        public MPPBool Confirmed { get; set; }
        public MPPDate ConstraintDate { get; set; }
        public MPPConstraintType ConstraintType { get; set; }
        public string Contact { get; set; }
        public MPPCost Cost { get; set; }
        public MPPCost Cost1 { get; set; }
        public MPPCost Cost10 { get; set; }
        public MPPCost Cost2 { get; set; }
        public MPPCost Cost3 { get; set; }
        public MPPCost Cost4 { get; set; }
        public MPPCost Cost5 { get; set; }
        public MPPCost Cost6 { get; set; }
        public MPPCost Cost7 { get; set; }
        public MPPCost Cost8 { get; set; }
        public MPPCost Cost9 { get; set; }
        public MPPCost CostVariance { get; set; }
        public MPPDate Created { get; set; }
        public MPPBool Critical { get; set; }
        public MPPDate Date1 { get; set; }
        public MPPDate Date10 { get; set; }
        public MPPDate Date2 { get; set; }
        public MPPDate Date3 { get; set; }
        public MPPDate Date4 { get; set; }
        public MPPDate Date5 { get; set; }
        public MPPDate Date6 { get; set; }
        public MPPDate Date7 { get; set; }
        public MPPDate Date8 { get; set; }
        public MPPDate Date9 { get; set; }
        public MPPDate Deadline { get; set; }
        public int DrawFinish { get; set; }
        public int DrawHeight { get; set; }
        public MPPPoint DrawOffset { get; set; }
        public int DrawStart { get; set; }
        public MPPDuration Duration { get; set; }
        public MPPDuration Duration1 { get; set; }
        public MPPDuration Duration10 { get; set; }
        public MPPDuration Duration2 { get; set; }
        public MPPDuration Duration3 { get; set; }
        public MPPDuration Duration4 { get; set; }
        public MPPDuration Duration5 { get; set; }
        public MPPDuration Duration6 { get; set; }
        public MPPDuration Duration7 { get; set; }
        public MPPDuration Duration8 { get; set; }
        public MPPDuration Duration9 { get; set; }
        public MPPDuration DurationVariance { get; set; }
        public MPPCost EAC { get; set; }
        public MPPDate EarlyFinish { get; set; }
        public MPPDate EarlyStart { get; set; }
        public MPPEarnedValueMethod EarnedValueMethod { get; set; }
        public MPPBool EffortDriven { get; set; }
        public MPPBool Estimated { get; set; }
        public bool ExternalPredecessor { get; set; }
        public string ExternalProjectPath { get; set; }
        public bool ExternalSuccessor { get; set; }
        public MPPBool ExternalTask { get; set; }
        public int ExternalTask_ID { get; set; }
        public int ExternalTask_UID { get; set; }
        public MPPDate Finish { get; set; }
        public MPPDate Finish1 { get; set; }
        public MPPDate Finish10 { get; set; }
        public MPPDate Finish2 { get; set; }
        public MPPDate Finish3 { get; set; }
        public MPPDate Finish4 { get; set; }
        public MPPDate Finish5 { get; set; }
        public MPPDate Finish6 { get; set; }
        public MPPDate Finish7 { get; set; }
        public MPPDate Finish8 { get; set; }
        public MPPDate Finish9 { get; set; }
        public MPPDuration FinishSlack { get; set; }
        public MPPDuration FinishVariance { get; set; }
        public MPPCost FixedCost { get; set; }
        public MPPAccrueType FixedCostAccrual { get; set; }
        public MPPBool Flag1 { get; set; }
        public MPPBool Flag10 { get; set; }
        public MPPBool Flag11 { get; set; }
        public MPPBool Flag12 { get; set; }
        public MPPBool Flag13 { get; set; }
        public MPPBool Flag14 { get; set; }
        public MPPBool Flag15 { get; set; }
        public MPPBool Flag16 { get; set; }
        public MPPBool Flag17 { get; set; }
        public MPPBool Flag18 { get; set; }
        public MPPBool Flag19 { get; set; }
        public MPPBool Flag2 { get; set; }
        public MPPBool Flag20 { get; set; }
        public MPPBool Flag3 { get; set; }
        public MPPBool Flag4 { get; set; }
        public MPPBool Flag5 { get; set; }
        public MPPBool Flag6 { get; set; }
        public MPPBool Flag7 { get; set; }
        public MPPBool Flag8 { get; set; }
        public MPPBool Flag9 { get; set; }
        public MPPDuration FreeSlack { get; set; }
        public MPPBool GroupBySummary { get; set; }
        public Anon_Task_GroupStyle GroupStyle { get; set; }
        public MPPBool HideBar { get; set; }
        public string Hyperlink { get; set; }
        public string HyperlinkAddress { get; set; }
        public string HyperlinkHref { get; set; }
        public string HyperlinkSubAddress { get; set; }
        public int ID { get; set; }
        public MPPBool IgnoreResourceCalendar { get; set; }
        public bool IsNull { get; set; }
        public bool IsSubproject { get; set; }
        public bool IsSubprojectLoaded { get; set; }
        public MPPDate LateFinish { get; set; }
        public MPPDate LateStart { get; set; }
        public int LeftBarTextLength { get; set; }
        public MPPBool LevelAssignments { get; set; }
        public MPPBool LevelingCanSplit { get; set; }
        public MPPDuration LevelingDelay { get; set; }
        public MPPBool LinkedFields { get; set; }
        public MPPBool Marked { get; set; }
        public MPPBool Milestone { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string NotesText { get; set; }
        public MPPNumber Number1 { get; set; }
        public MPPNumber Number10 { get; set; }
        public MPPNumber Number11 { get; set; }
        public MPPNumber Number12 { get; set; }
        public MPPNumber Number13 { get; set; }
        public MPPNumber Number14 { get; set; }
        public MPPNumber Number15 { get; set; }
        public MPPNumber Number16 { get; set; }
        public MPPNumber Number17 { get; set; }
        public MPPNumber Number18 { get; set; }
        public MPPNumber Number19 { get; set; }
        public MPPNumber Number2 { get; set; }
        public MPPNumber Number20 { get; set; }
        public MPPNumber Number3 { get; set; }
        public MPPNumber Number4 { get; set; }
        public MPPNumber Number5 { get; set; }
        public MPPNumber Number6 { get; set; }
        public MPPNumber Number7 { get; set; }
        public MPPNumber Number8 { get; set; }
        public MPPNumber Number9 { get; set; }
        public int Objects { get; set; }
        public int OldUniqueID { get; set; }
        public string OutlineCode1 { get; set; }
        public string OutlineCode10 { get; set; }
        public string OutlineCode2 { get; set; }
        public string OutlineCode3 { get; set; }
        public string OutlineCode4 { get; set; }
        public string OutlineCode5 { get; set; }
        public string OutlineCode6 { get; set; }
        public string OutlineCode7 { get; set; }
        public string OutlineCode8 { get; set; }
        public string OutlineCode9 { get; set; }
        public int OutlineLevelOriginal { get; set; }
        public string OutlineNumber { get; set; }
        public MPPBool Overallocated { get; set; }
        public MPPCost OvertimeCost { get; set; }
        public MPPWork OvertimeWork { get; set; }
        public MPPPercent PercentComplete { get; set; }
        public MPPPercent PercentWorkComplete { get; set; }
        public MPPPercent PhysicalPercentComplete { get; set; }
        public MPPDate PreleveledFinish { get; set; }
        public MPPDate PreleveledStart { get; set; }
        public int Priority { get; set; }
        public string Project { get; set; }
        public MPPBool Recurring { get; set; }
        public RecurringTask RecurringTask { get; set; }
        public MPPWork RegularWork { get; set; }
        public MPPCost RemainingCost { get; set; }
        public MPPDuration RemainingDuration { get; set; }
        public MPPCost RemainingOvertimeCost { get; set; }
        public MPPWork RemainingOvertimeWork { get; set; }
        public MPPWork RemainingWork { get; set; }
        public MPPBool ResponsePending { get; set; }
        public MPPDate Resume { get; set; }
        public int RightBarTextLength { get; set; }
        public MPPBool Rollup { get; set; }
        public MPPNumber SPI { get; set; }
        public MPPCost SV { get; set; }
        public MPPPercent SVPercent { get; set; }
        public int Standard { get; set; }
        public MPPDate Start { get; set; }
        public MPPDate Start1 { get; set; }
        public MPPDate Start10 { get; set; }
        public MPPDate Start2 { get; set; }
        public MPPDate Start3 { get; set; }
        public MPPDate Start4 { get; set; }
        public MPPDate Start5 { get; set; }
        public MPPDate Start6 { get; set; }
        public MPPDate Start7 { get; set; }
        public MPPDate Start8 { get; set; }
        public MPPDate Start9 { get; set; }
        public MPPDuration StartSlack { get; set; }
        public MPPDuration StartVariance { get; set; }
        public MPPDate Stop { get; set; }
        public SubprojectInfo SubPrjInfo { get; set; }
        public string SubprojectFile { get; set; }
        public MPPBool SubprojectReadonly { get; set; }
        public MPPBool Summary { get; set; }
        public MPXCalendar TaskCalendar { get; set; }
        public MPPTaskMode TaskMode { get; set; }
        public MPPBool TeamStatusPending { get; set; }
        public string Text1 { get; set; }
        public string Text10 { get; set; }
        public string Text11 { get; set; }
        public string Text12 { get; set; }
        public string Text13 { get; set; }
        public string Text14 { get; set; }
        public string Text15 { get; set; }
        public string Text16 { get; set; }
        public string Text17 { get; set; }
        public string Text18 { get; set; }
        public string Text19 { get; set; }
        public string Text2 { get; set; }
        public string Text20 { get; set; }
        public string Text21 { get; set; }
        public string Text22 { get; set; }
        public string Text23 { get; set; }
        public string Text24 { get; set; }
        public string Text25 { get; set; }
        public string Text26 { get; set; }
        public string Text27 { get; set; }
        public string Text28 { get; set; }
        public string Text29 { get; set; }
        public string Text3 { get; set; }
        public string Text30 { get; set; }
        public string Text4 { get; set; }
        public string Text5 { get; set; }
        public string Text6 { get; set; }
        public string Text7 { get; set; }
        public string Text8 { get; set; }
        public string Text9 { get; set; }
        public int TimelineRow { get; set; }
        public MPPDuration TotalSlack { get; set; }
        public MPPTaskType Type { get; set; }
        public int UniqueID { get; set; }
        public MPPBool UpdateNeeded { get; set; }
        public MPPCost VAC { get; set; }
        public int VisibleID { get; set; }
        public string WBS { get; set; }
        public MPPWork Work { get; set; }
        public MPPWork WorkVariance { get; set; }
    }
}
