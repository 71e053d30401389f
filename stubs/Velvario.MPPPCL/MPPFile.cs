#pragma warning disable
namespace Velvario.MPPPCL.Mpp
{
    public class Anon_MPPFile_ActiveViewData_Group {  // name unknown: anonymous type of a member
        public string Name { get; set; }
    }
    public class Anon_MPPFile_Options_Edit {  // name unknown: anonymous type of a member
        public bool TimeUnits_AddSpaceBeforeLabel { get; set; }
        public int TimeUnits_Days { get; set; }
        public int TimeUnits_Hours { get; set; }
        public int TimeUnits_Minutes { get; set; }
        public int TimeUnits_Months { get; set; }
        public int TimeUnits_Weeks { get; set; }
        public int TimeUnits_Years { get; set; }
    }
    public class Anon_MPPFile_Options_Schedule {  // name unknown: anonymous type of a member
        public int DurationTypeUnits { get; set; }
        public int WorkTypeUnits { get; set; }
    }
    public class CurrencySettings {
        public int CurrencyDigits { get; set; }
        public int CurrencyName { get; set; }
        public string CurrencySymbol { get; set; }
        public int SymbolPosition { get; set; }
        public string getCurrencyName() { throw null; }
    }
    public class CustomField {
        public int CustomAttribute { get; set; }
        public global::Velvario.MPPPCL.Mpp.GraphicalIndicators Indicators { get; set; }
        public string Name { get; set; }
    }
    public class DateTimeSettings {
        public System.DateTime DefaultEndTimeAsDate { get; set; }
        public System.DateTime DefaultStartTimeAsDate { get; set; }
        public System.DateTime setDefaultEndTime { get; set; }
        public System.DateTime setDefaultStartTime { get; set; }
    }
    public class DefaultSettings {
        public int DefaultHoursInDay { get; set; }
        public int DefaultHoursInWeek { get; set; }
        public int setDefaultDurationUnits { get; set; }
        public float setDefaultHoursInDay { get; set; }
        public float setDefaultHoursInWeek { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPXRate setDefaultOvertimeRate { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPXRate setDefaultStandardRate { get; set; }
        public int setDefaultWorkUnits { get; set; }
        public bool setSplitInProgressTasks { get; set; }
        public bool setUpdatingTaskStatusUpdatesResourceStatus { get; set; }
    }
    public class ExternalLink {
        public global::Velvario.MPPPCL.Mpp.Task LocalTask { get; set; }
        public void RecomputeDifferences(global::Velvario.MPPPCL.Mpp.MPPFile p0) { }
    }
    public class ExternalLinkedTask {
        public ExternalLinkedTask(global::Velvario.MPPPCL.Mpp.MPPFile p0, global::Velvario.MPPPCL.Mpp.Task p1) { }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList ExternalLinks { get; set; }
        public void addExternalLink(global::Velvario.MPPPCL.Mpp.Task p0, global::Velvario.MPPPCL.Mpp.Task p1, global::Velvario.MPPPCL.Mpp.MPPRelation p2, global::Velvario.MPPPCL.Mpp.LinkType p3) { }
        public void addExternalLink(global::Velvario.MPPPCL.Mpp.Task p0, global::Velvario.MPPPCL.Mpp.Task p1, object p2, global::Velvario.MPPPCL.Mpp.LinkType p3, bool p4) { }
    }
    public enum LinkType { Successor, Predecessor }
    public class MPPExportFormat {
    }
    public class MPPFields {
        public static System.Type GetType(int p0, global::Velvario.MPPPCL.Mpp.ClassType p1) { throw null; }
        public static void SetResourcePropertyValue(int p0, global::Velvario.MPPPCL.Mpp.Resource p1, object p2) { }
        public static void SetTaskPropertyValue(int p0, global::Velvario.MPPPCL.Mpp.Task p1, object p2) { }
    }
    public class MPPFile {
        public MPPFile(string p0, int p1, global::Velvario.MPPPCL.Mpp.Lang p2) { }
        public MPPFile(System.IO.Stream p0, string p1, global::Velvario.MPPPCL.Mpp.Lang p2, bool p3) { }
        public void AcceptAllDifferences() { }
        public global::Velvario.MPPPCL.Mpp.ViewData ActiveViewData { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllResourceAssignments { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllResources { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList AllTasks { get; set; }
        public static string AppPath { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.Hashtable AssignmentsByAssignID { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Calendars { get; set; }
        public global::Velvario.MPPPCL.Mpp.ColumnTitles Column_Titles { get; set; }
        public System.Collections.Generic.Dictionary<int, global::Velvario.MPPPCL.Mpp.ColumnTitle> ColumnsResource { get; set; }
        public System.Collections.Generic.Dictionary<int, global::Velvario.MPPPCL.Mpp.ColumnTitle> ColumnsTask { get; set; }
        public void Compare(global::Velvario.MPPPCL.Mpp.MPPFile p0, string p1) { }
        public global::Velvario.MPPPCL.Mpp.CurrencySettings CurrencySettings { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPPDatePattern DatePattern { get; set; }
        public global::Velvario.MPPPCL.Mpp.DateTimeSettings DateTimeSettings { get; set; }
        public string DefaultFilterName { get; set; }
        public global::Velvario.MPPPCL.Mpp.DefaultSettings DefaultSettings { get; set; }
        public string DefaultViewBottomName { get; set; }
        public string DefaultViewName { get; set; }
        public void Dispose() { }
        public System.DateTime EarliestStart { get; set; }
        public void Export(System.IO.MemoryStream p0, string p1) { }
        public global::Velvario.MPPPCL.Support.Collections.SortedList ExternalLinkedTasks { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Filters { get; set; }
        public string GetNotesRTF(string p0) { throw null; }
        public global::Velvario.MPPPCL.Mpp.MPXCalendar GetProjectCalendar() { throw null; }
        public static global::Velvario.MPPPCL.Mpp.GlobalXml Global { get; set; }
        public static global::Velvario.MPPPCL.Mpp.GlobalXml Global98 { get; set; }
        public int ID { get; set; }
        public bool IsEditable { get; set; }
        public bool IsFieldEditable(int p0) { throw null; }
        public global::Velvario.MPPPCL.Mpp.Lang Lang { get; set; }
        public global::Velvario.MPPPCL.Mpp.Options Options { get; set; }
        public global::Velvario.MPPPCL.Mpp.OptionsViewDate OptionsViewDate { get; set; }
        public string Path { get; set; }
        public void PostProcessing() { }
        public string Project { get; set; }
        public global::Velvario.MPPPCL.Mpp.ProjectHeader ProjectHeader { get; set; }
        public string ProjectPath { get; set; }
        public global::Velvario.MPPPCL.Mpp.Task ProjectTask { get; set; }
        public void RaiseLoadProgressChanged(int p0) { }
        public void Reprocess(System.IO.Stream p0) { }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList ResourceFields { get; set; }
        public global::Velvario.MPPPCL.Mpp.ResourcePoolInfo ResourcePool { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList Resource_Custom_Fields { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Resource_Enterprise_Extra_Fields { get; set; }
        public void Save(System.IO.MemoryStream p0, string p1) { }
        public static string SettingsPath { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList SubProjectsInfo { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Tables { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList TaskFields { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList Task_Custom_Fields { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Task_Enterprise_Extra_Fields { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList TasksIDs { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList TasksUniqueIDs { get; set; }
        public static global::Velvario.MPPPCL.Mpp.Task[] ToArrayOfTasks(global::Velvario.MPPPCL.Support.Collections.ArrayList p0) { throw null; }
        public void UpdateCurrencyFormat() { }
        public System.Collections.Generic.Dictionary<string, global::Velvario.MPPPCL.Mpp.ViewData> Views { get; set; }
        public bool WindowSplit { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPXCalendar addBaseCalendar() { throw null; }
        public global::Velvario.MPPPCL.Mpp.Resource addResource() { throw null; }
        public global::Velvario.MPPPCL.Mpp.MPXCalendar addResourceCalendar(int p0) { throw null; }
        public global::Velvario.MPPPCL.Mpp.Task addTask() { throw null; }
        public global::Velvario.MPPPCL.Mpp.MPXCalendar getBaseCalendarByUniqueID(int p0) { throw null; }
        public global::Velvario.MPPPCL.Mpp.Resource getResourceByUniqueID(int p0) { throw null; }
        public global::Velvario.MPPPCL.Mpp.Task getTaskByID(int p0) { throw null; }
        public global::Velvario.MPPPCL.Mpp.Task getTaskByUniqueID(int p0) { throw null; }
        public string mFileName { get; set; }
        public void reprocessResourceData() { }
    }
    public class MPPRelation {
        public global::Velvario.MPPPCL.Mpp.MPPDuration Duration { get; set; }
        public global::Velvario.MPPPCL.Mpp.Task RelTask { get; set; }
        public global::Velvario.MPPPCL.Mpp.RelationEnum Type { get; set; }
        public string TypeString { get; set; }
    }
    public class MPPRelationList {
        public MPPRelationList() { }
        public global::Velvario.MPPPCL.Mpp.MPPRelation this[int p0] { get { throw null; } set { } }
        public System.Collections.IEnumerator GetEnumerator() { throw null; }
        public int Count { get; set; }
    }
    public class Options {
        public Options(byte[] p0) { }
        public global::Velvario.MPPPCL.Mpp.Anon_MPPFile_Options_Edit Edit { get; set; }
        public global::Velvario.MPPPCL.Mpp.Anon_MPPFile_Options_Schedule Schedule { get; set; }
    }
    public class ProjectHeader {
        public System.DateTime ActualFinish { get; set; }
        public System.DateTime ActualStart { get; set; }
        public string Author { get; set; }
        public bool AutoAcceptExternalChanges { get; set; }
        public System.DateTime BaselineFinish { get; set; }
        public System.DateTime BaselineStart { get; set; }
        public string Calendar { get; set; }
        public string Category { get; set; }
        public string Comments { get; set; }
        public string Company { get; set; }
        public System.DateTime DateCreated { get; set; }
        public System.DateTime DateLastUpdated { get; set; }
        public System.DateTime DateStatus { get; set; }
        public string DocumentContents { get; set; }
        public System.DateTime FinishDate { get; set; }
        public int FiscalYear { get; set; }
        public string HyperlinkBase { get; set; }
        public bool IndentName { get; set; }
        public bool IsFirst { get; set; }
        public string Keywords { get; set; }
        public string Manager { get; set; }
        public int Priority { get; set; }
        public string ProjectTab { get; set; }
        public bool ShowExternalPredecessors { get; set; }
        public bool ShowExternalSuccessors { get; set; }
        public bool ShowOutlineNumber { get; set; }
        public bool ShowOutlineSymbol { get; set; }
        public bool ShowProjectSummaryTask { get; set; }
        public bool ShowSummaryTasks { get; set; }
        public System.DateTime StartDate { get; set; }
        public bool StartSoon { get; set; }
        public string Subject { get; set; }
        public int WeekStartDay { get; set; }
    }
    public class ResourcePoolInfo {
        public string BrowsePath { get; set; }
        public string ResourcePoolLocalPath { get; set; }
        public bool mFileExists { get; set; }
        public string mResourcePoolBrowsePath { get; set; }
        public string mResourcePoolLocalPath { get; set; }
        public string mResourcePoolPath { get; set; }
        public string mResourcePoolRelativePath { get; set; }
    }
    public class SubprojectInfo {
        public SubprojectInfo() { }
        public int ID { get; set; }
        public string SubProjectLocalPath { get; set; }
        public string SubProjectPath { get; set; }
        public int TaskUniqueId { get; set; }
        public bool fileExists { get; set; }
        public string mLocalPath { get; set; }
        public string mParentProject { get; set; }
        public string mParentProjectLocal { get; set; }
        public string mPath { get; set; }
        public string mRelativePath { get; set; }
        public string mSubprojectPath { get; set; }
    }
}
