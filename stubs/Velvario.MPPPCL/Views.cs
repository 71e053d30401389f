#pragma warning disable
namespace Velvario.MPPPCL.Mpp
{
    public class Anon_ViewData_GLayout {  // name unknown: anonymous type of a member
        public bool AllwaysRollup { get; set; }
        public int BarHeight { get; set; }
        public int DateFormatType { get; set; }
        public bool HideRollup { get; set; }
        public global::Velvario.MPPPCL.Mpp.LinkTypeEnum LinkType { get; set; }
        public bool RoundBars { get; set; }
        public bool ShowSplit { get; set; }
    }
    public class Anon_ViewData_Sort {  // name unknown: anonymous type of a member
        public bool KeepOutlineStructure { get; set; }
    }
    public class Anon_ViewData_TPLayout {  // name unknown: anonymous type of a member
        public int BarHeightTeamPlanner { get; set; }
        public bool HideUnassigned { get; set; }
        public bool HideUnscheduled { get; set; }
        public int Rollup { get; set; }
        public int Textlines { get; set; }
    }
    public enum CheckStyleShow { Midpoints, Slack, Rollup }
    public enum ClassType { Resource, Task, TypeTask, TypeResource, Standard, Tasks }
    public class Column {
        public Column(global::Velvario.MPPPCL.Mpp.Table p0) { }
        public Column(global::Velvario.MPPPCL.Mpp.Table p0, int p1, int p2, int p3, global::Velvario.MPPPCL.Mpp.ColumnHeights p4, string p5) { }
        public Column(global::Velvario.MPPPCL.Mpp.Table p0, int p1, int p2, int p3, int p4, string p5, bool p6) { }
        public int AlignData { get; set; }
        public int AlignTitle { get; set; }
        public int FieldType { get; set; }
        public bool IsExtra { get; set; }
        public global::Velvario.MPPPCL.Mpp.Table Parent { get; set; }
        public bool TextWrapping { get; set; }
        public string Title { get; set; }
        public int Width { get; set; }
    }
    public enum ColumnHeights { LargeHeader, NormalHeader, SmallHeader }
    public class ColumnTitle {
        public string CustomName { get; set; }
        public bool HasCustom { get; set; }
        public string Name { get; set; }
    }
    public class ColumnTitles {
        public ColumnTitles(global::Velvario.MPPPCL.Mpp.Lang p0) { }
        public int GetFieldIDByTitle(global::Velvario.MPPPCL.Mpp.ClassType p0, string p1) { throw null; }
        public System.Collections.Generic.Dictionary<int, string> RESOURCE_COLUMNS { get; set; }
        public static global::Velvario.MPPPCL.Support.Collections.Hashtable RESOURCE_COLUMNS_KEYS { get; set; }
        public System.Collections.Generic.Dictionary<int, string> TASK_COLUMNS { get; set; }
        public static global::Velvario.MPPPCL.Support.Collections.Hashtable TASK_COLUMNS_KEYS { get; set; }
    }
    public enum DateChars { kDateChar_days }
    public enum DateTimeFormatType { UseDefault }
    public class Filter {
        public global::Velvario.MPPPCL.Support.Collections.ArrayList FilterList(global::Velvario.MPPPCL.Support.Collections.ArrayList p0, bool p1, string p2) { throw null; }
        public string Name { get; set; }
        public bool RequestValues { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Rows { get; set; }
        public bool ShowInMenu { get; set; }
        public global::Velvario.MPPPCL.Mpp.ClassType Type { get; set; }
        public class Row {
            public int FieldID { get; set; }
            public global::Velvario.MPPPCL.Support.Collections.ArrayList Values { get; set; }
        }
    }
    public class FilterValue {
        public global::Velvario.MPPPCL.Mpp.FilterValue.DataTypes DataType { get; set; }
        public string Text { get; set; }
        public object Value { get; set; }
        public global::Velvario.MPPPCL.Mpp.FilterValue.ValueTypes ValueType { get; set; }
        public enum DataTypes { Bool, TextList, Percentage, Integer, Unsigned16, Unsigned32, Null, MPPDateFormated, MPPDate, LocalText }
        public enum ValueTypes { REQUEST, Interactive, FieldValue }
    }
    public class FilterValues {
        public FilterValues(global::Velvario.MPPPCL.Mpp.Filter p0, global::Velvario.MPPPCL.Mpp.MPPFile p1) { }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList GetList(System.Type p0, int p1, global::Velvario.MPPPCL.Mpp.ClassType p2) { throw null; }
        public global::Velvario.MPPPCL.Mpp.MPPFile file { get; set; }
        public global::Velvario.MPPPCL.Mpp.Filter filter { get; set; }
    }
    public class Format {
        public global::Velvario.MPPPCL.Support.Collections.ArrayList BarStyles { get; set; }
        public bool HasBarStyles { get; set; }
        public bool HasTextStyles { get; set; }
        public object TextStyles { get; set; }
    }
    public class GlobalXml {
        public GlobalXml() { }
        public GlobalXml(global::Velvario.MPPPCL.Mpp.MPPFile p0) { }
    }
    public enum IntervalType { REGULAR, TWO, THREE }
    public enum LegendType { EveryPage, LegendPage, None }
    public class NamesComparer : System.Collections.IComparer {
        public int Compare(object x, object y) { throw null; }
        public NamesComparer() { }
    }
    public enum ScreenTypes { kScreenTeamPlanner, cTeamPlanner, Gantt, PERT, Timeline, TimeScale, Table, ResourceSheet, Network, ResourceGraph, ResourceUsage, TaskUsage, TeamPlanner, Calendar, TaskForm, TaskView, TaskDetail, ResourceForm, ResourceView, TEAM_PLANNER, TASK_ENTRY, RESOURCE_ALLOCATION, TRACKING_GANTT, TIMELINE, DETAIL_GANTT, GANTT_CHART, RESOURCE_SHEET, RESOURCE_SHEET2, TASK_SHEET, RESOURCE_ALLOCATION_TABLE, COSTTABLE, TeamPlannerView, GanttChart, TaskSheet, NetworkDiagram, CalendarView, TaskDetails, ResourcePlanning, ResourceDetails, PTasks, PDefaultScreen, PResourceList, PResourceUsage, PTaskForm, Task, PTaskTask, Resource, Team_Planner, NetworkDiagramList, GanttList, PERTChart, AgendaResource, AgendaTask, TASK_USAGE, RESOURCE_USAGE, CALENDAR, RESOURCE_GRAPH, NETWORK_DIAGRAM, GanttPert, ResourceSheetFlat, TaskSheetFlat, StickySheet, GANTTCHART_LEFTWEEK, GANTTCHART_FULLWEEK, TRACKINGGANTT, MethodTimeline, AllTypes, None, TaskDetailsForm, TaskNameForm, Tasks, MoreViews }
    public class SortFunctions {
        public SortFunctions(global::Velvario.MPPPCL.Mpp.ClassType p0, global::Velvario.MPPPCL.Mpp.MPPFile p1) { }
        public void Sort(global::Velvario.MPPPCL.Mpp.ViewData p0) { }
    }
    public class Table {
        public Table() { }
        public Table(string p0, bool p1, global::Velvario.MPPPCL.Mpp.Lang p2) { }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Columns { get; set; }
        public string Name { get; set; }
        public bool ResourceFlag { get; set; }
        public bool ShowInMenu { get; set; }
    }
    public class TaskComparer : System.Collections.IComparer {
        public int Compare(object x, object y) { throw null; }
        public TaskComparer() { }
    }
    public class TextStyle {
        public TextStyle(string p0, float p1, int p2, int p3, int p4, bool p5, bool p6, bool p7) { }
        public TextStyle(string p0, int p1, int p2, int p3, int p4, bool p5, bool p6, bool p7, int p8) { }
        public bool Bold { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPColor CellBackColor { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPColor CellColor { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPFont CellFont { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public int backColor { get; set; }
        public int backPattern { get; set; }
    }
    public class TextStyleEx {
        public bool Bold { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public int backColor { get; set; }
        public int backPattern { get; set; }
        public int color { get; set; }
        public int colorRGB { get; set; }
    }
    public class ViewData {
        public ViewData() { }
        public object AdvancedPrintSettings { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllItems { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllItemsSorted { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllResources { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllTasks { get; set; }
        public static float[] BarHeightList { get; set; }
        public static int[] BarHeightListTeamPlanner { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList BarStyles { get; set; }
        public object Clone() { throw null; }
        public void Fill() { }
        public global::Velvario.MPPPCL.Mpp.Filter Filter { get; set; }
        public string FilterName { get; set; }
        public string Footer_RTF_Center { get; set; }
        public string Footer_RTF_Left { get; set; }
        public string Footer_RTF_Right { get; set; }
        public global::Velvario.MPPPCL.Mpp.Anon_ViewData_GLayout GLayout { get; set; }
        public global::Velvario.MPPPCL.Mpp.Anon_MPPFile_ActiveViewData_Group Group { get; set; }
        public string Header_RTF_Center { get; set; }
        public string Header_RTF_Left { get; set; }
        public string Header_RTF_Right { get; set; }
        public bool Highlight { get; set; }
        public bool HighlightFilter { get; set; }
        public bool IsTaskUpdate { get; set; }
        public global::Velvario.MPPPCL.Mpp.ClassType ItemsType { get; set; }
        public float MinRowHeight { get; set; }
        public string Name { get; set; }
        public global::Velvario.MPPPCL.Mpp.ProgressLines ProgressLines { get; set; }
        public global::Velvario.MPPPCL.Mpp.ScreenTypes ScreenType { get; set; }
        public bool ShowInMenu { get; set; }
        public global::Velvario.MPPPCL.Mpp.Anon_ViewData_Sort Sort { get; set; }
        public int Sort_Criteria_1 { get; set; }
        public bool Sort_Criteria_1_Ascending { get; set; }
        public int Sort_Criteria_2 { get; set; }
        public bool Sort_Criteria_2_Ascending { get; set; }
        public int Sort_Criteria_3 { get; set; }
        public bool Sort_Criteria_3_Ascending { get; set; }
        public global::Velvario.MPPPCL.Mpp.Anon_ViewData_TPLayout TPLayout { get; set; }
        public global::Velvario.MPPPCL.Mpp.Table Table { get; set; }
        public string TableName { get; set; }
        public object Tag { get; set; }
        public int[] TextBottom { get; set; }
        public Velvario.MPPPCL.Mpp.TextStyle[] TextStyles { get; set; }
        public int[] TextTop { get; set; }
        public global::Velvario.MPPPCL.Mpp.Timescale Timescale { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPFile mFile { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList m_allResourcesViewsSortFilter { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList m_allTasksViewsFilter { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList m_allTasksViewsSortFilter { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList m_allTasksViewsSortFilterAutoFilter { get; set; }
    }
}
