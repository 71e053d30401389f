// Stand-in for the Project Online client object model (Microsoft.ProjectServer.Client): only the members EltaVo calls.
// Objects are read from the Project Server stand-in (stubs/ProjectServer) through ClientRuntimeContext's XML protocol.
// Enumerated values (ProjectType, DependencyType, ConstraintType, TaskType...) are plain ints here: the callers only cast them to int.
// PublishedTask.ActualOvertimeWork is a TimeSpan here (a duration string in the real model) so that MPPWork takes it.
using System;
using Microsoft.SharePoint.Client;

namespace Microsoft.ProjectServer.Client
{
    public class ProjectContext : ClientContext
    {
        private ProjectCollection projects;

        /// <summary>
        /// These four collections add no members in this stub, whereas the library's
        /// ProjectResourceCollection and PublishedTaskCollection also look items up by id through
        /// GetByGuid.
        /// </summary>
        public ProjectContext(string webFullUrl) : base(webFullUrl) { }

        public ProjectCollection Projects
        {
            get
            {
                if (projects == null) projects = ClientObject.Create<ProjectCollection>(this, "projects");
                return projects;
            }
        }
    }

    public class ProjectCollection : ClientObjectCollection<PublishedProject>
    {
        /// <summary>The project with that id; not loaded until it is passed to Load.</summary>
        public PublishedProject GetByGuid(Guid uid)
        {
            return ClientObject.Create<PublishedProject>(Context, "projects('" + uid.ToString("D") + "')");
        }
    }

    public class PublishedProject : ClientObject
    {
        public Guid Id { get { return GetValue<Guid>("Id"); } }
        public string Name { get { return GetValue<string>("Name"); } }
        public string CurrencySymbol { get { return GetValue<string>("CurrencySymbol"); } }
        public int ProjectType { get { return GetValue<int>("ProjectType"); } }
        public int WeekStartDay { get { return GetValue<int>("WeekStartDay"); } }
        public int FiscalYearStartMonth { get { return GetValue<int>("FiscalYearStartMonth"); } }
        public int MinutesPerDay { get { return GetValue<int>("MinutesPerDay"); } }
        public int MinutesPerWeek { get { return GetValue<int>("MinutesPerWeek"); } }
        public int DefaultWorkFormat { get { return GetValue<int>("DefaultWorkFormat"); } }
        public int CurrencyDigits { get { return GetValue<int>("CurrencyDigits"); } }
        public int CurrencyPosition { get { return GetValue<int>("CurrencyPosition"); } }
        public decimal WinprojVersion { get { return GetValue<decimal>("WinprojVersion"); } }
        public bool IsCheckedOut { get { return GetValue<bool>("IsCheckedOut"); } }
        public bool SplitInProgress { get { return GetValue<bool>("SplitInProgress"); } }
        public DateTime LastSavedDate { get { return GetValue<DateTime>("LastSavedDate"); } }
        public DateTime CreatedDate { get { return GetValue<DateTime>("CreatedDate"); } }
        public DateTime StatusDate { get { return GetValue<DateTime>("StatusDate"); } }
        public DateTime DefaultStartTime { get { return GetValue<DateTime>("DefaultStartTime"); } }
        public DateTime DefaultFinishTime { get { return GetValue<DateTime>("DefaultFinishTime"); } }
        public double DefaultOvertimeRate { get { return GetValue<double>("DefaultOvertimeRate"); } }
        public double DefaultStandardRate { get { return GetValue<double>("DefaultStandardRate"); } }
        public Calendar Calendar { get { return GetChild<Calendar>("Calendar", "calendar"); } }
        public User CheckedOutBy { get { return GetChild<User>("CheckedOutBy", "checkedoutby"); } }
        public ProjectResourceCollection ProjectResources { get { return GetChild<ProjectResourceCollection>("ProjectResources", "projectresources"); } }
        public PublishedTaskCollection Tasks { get { return GetChild<PublishedTaskCollection>("Tasks", "tasks"); } }
        public PublishedTaskLinkCollection TaskLinks { get { return GetChild<PublishedTaskLinkCollection>("TaskLinks", "tasklinks"); } }
        public PublishedAssignmentCollection Assignments { get { return GetChild<PublishedAssignmentCollection>("Assignments", "assignments"); } }
    }

    public class Calendar : ClientObject
    {
        public string Name { get { return GetValue<string>("Name"); } }
    }

    public class ProjectResource : ClientObject
    {
        public Guid Id { get { return GetValue<Guid>("Id"); } }
        public string Name { get { return GetValue<string>("Name"); } }
        public string Email { get { return GetValue<string>("Email"); } }
        public string Group { get { return GetValue<string>("Group"); } }
        public string Initials { get { return GetValue<string>("Initials"); } }
        public string MaterialLabel { get { return GetValue<string>("MaterialLabel"); } }
        public string Notes { get { return GetValue<string>("Notes"); } }
        public string Phonetics { get { return GetValue<string>("Phonetics"); } }
        public bool IsGenericResource { get { return GetValue<bool>("IsGenericResource"); } }
        public bool IsOverAllocated { get { return GetValue<bool>("IsOverAllocated"); } }
        public double ActualCost { get { return GetValue<double>("ActualCost"); } }
        public double ActualOvertimeCost { get { return GetValue<double>("ActualOvertimeCost"); } }
        public double BaselineCost { get { return GetValue<double>("BaselineCost"); } }
        public double BudetCostWorkPerformed { get { return GetValue<double>("BudetCostWorkPerformed"); } }
        public double BudgetedCostWorkScheduled { get { return GetValue<double>("BudgetedCostWorkScheduled"); } }
        public double Cost { get { return GetValue<double>("Cost"); } }
        public double CostVarianceAtCompletion { get { return GetValue<double>("CostVarianceAtCompletion"); } }
        public double OvertimeCost { get { return GetValue<double>("OvertimeCost"); } }
        public double RemainingCost { get { return GetValue<double>("RemainingCost"); } }
        public double RemainingOvertimeCost { get { return GetValue<double>("RemainingOvertimeCost"); } }
        public double ScheduleCostVariance { get { return GetValue<double>("ScheduleCostVariance"); } }
        public TimeSpan ActualOvertimeWorkTimeSpan { get { return GetValue<TimeSpan>("ActualOvertimeWorkTimeSpan"); } }
        public TimeSpan ActualWorkTimeSpan { get { return GetValue<TimeSpan>("ActualWorkTimeSpan"); } }
        public TimeSpan BaselineWorkTimeSpan { get { return GetValue<TimeSpan>("BaselineWorkTimeSpan"); } }
        public TimeSpan OvertimeWorkTimeSpan { get { return GetValue<TimeSpan>("OvertimeWorkTimeSpan"); } }
        public TimeSpan PeakWorkTimeSpan { get { return GetValue<TimeSpan>("PeakWorkTimeSpan"); } }
        public TimeSpan RegularWorkTimeSpan { get { return GetValue<TimeSpan>("RegularWorkTimeSpan"); } }
        public TimeSpan RemainingOvertimeWorkTimeSpan { get { return GetValue<TimeSpan>("RemainingOvertimeWorkTimeSpan"); } }
        public TimeSpan RemainingWorkTimeSpan { get { return GetValue<TimeSpan>("RemainingWorkTimeSpan"); } }
        public TimeSpan WorkTimeSpan { get { return GetValue<TimeSpan>("WorkTimeSpan"); } }
        public DateTime AvailableFrom { get { return GetValue<DateTime>("AvailableFrom"); } }
        public DateTime AvailableTo { get { return GetValue<DateTime>("AvailableTo"); } }
        public DateTime Start { get { return GetValue<DateTime>("Start"); } }
        public DateTime Finish { get { return GetValue<DateTime>("Finish"); } }
        public int PercentWorkComplete { get { return GetValue<int>("PercentWorkComplete"); } }
    }

    public class PublishedTask : ClientObject
    {
        public Guid Id { get { return GetValue<Guid>("Id"); } }
        public string Name { get { return GetValue<string>("Name"); } }
        public string Notes { get { return GetValue<string>("Notes"); } }
        public string Contact { get { return GetValue<string>("Contact"); } }
        public string OutlinePosition { get { return GetValue<string>("OutlinePosition"); } }
        public string WorkBreakdownStructure { get { return GetValue<string>("WorkBreakdownStructure"); } }
        public int Priority { get { return GetValue<int>("Priority"); } }
        public int OutlineLevel { get { return GetValue<int>("OutlineLevel"); } }
        public int PercentComplete { get { return GetValue<int>("PercentComplete"); } }
        public int PercentWorkComplete { get { return GetValue<int>("PercentWorkComplete"); } }
        public int PercentPhysicalWorkComplete { get { return GetValue<int>("PercentPhysicalWorkComplete"); } }
        public int CostVariancePercentage { get { return GetValue<int>("CostVariancePercentage"); } }
        public int ScheduleVariancePercentage { get { return GetValue<int>("ScheduleVariancePercentage"); } }
        public int ConstraintType { get { return GetValue<int>("ConstraintType"); } }
        public int FixedCostAccrual { get { return GetValue<int>("FixedCostAccrual"); } }
        public int TaskType { get { return GetValue<int>("TaskType"); } }
        public bool IsCritical { get { return GetValue<bool>("IsCritical"); } }
        public bool IsEffortDriven { get { return GetValue<bool>("IsEffortDriven"); } }
        public bool IsExternalTask { get { return GetValue<bool>("IsExternalTask"); } }
        public bool IsMarked { get { return GetValue<bool>("IsMarked"); } }
        public bool IsMilestone { get { return GetValue<bool>("IsMilestone"); } }
        public bool IsOverAllocated { get { return GetValue<bool>("IsOverAllocated"); } }
        public bool IsRecurring { get { return GetValue<bool>("IsRecurring"); } }
        public bool IsRolledUp { get { return GetValue<bool>("IsRolledUp"); } }
        public bool IsSubProject { get { return GetValue<bool>("IsSubProject"); } }
        public bool IsSubProjectReadOnly { get { return GetValue<bool>("IsSubProjectReadOnly"); } }
        public bool IsSummary { get { return GetValue<bool>("IsSummary"); } }
        public bool LevelingAdjustsAssignments { get { return GetValue<bool>("LevelingAdjustsAssignments"); } }
        public bool LevelingCanSplit { get { return GetValue<bool>("LevelingCanSplit"); } }
        public double ActualCost { get { return GetValue<double>("ActualCost"); } }
        public double ActualOvertimeCost { get { return GetValue<double>("ActualOvertimeCost"); } }
        public double BaselineCost { get { return GetValue<double>("BaselineCost"); } }
        public double BudgetedCostWorkPerformed { get { return GetValue<double>("BudgetedCostWorkPerformed"); } }
        public double BudgetedCostWorkScheduled { get { return GetValue<double>("BudgetedCostWorkScheduled"); } }
        public double Cost { get { return GetValue<double>("Cost"); } }
        public double CostVariance { get { return GetValue<double>("CostVariance"); } }
        public double EstimateAtCompletion { get { return GetValue<double>("EstimateAtCompletion"); } }
        public double FixedCost { get { return GetValue<double>("FixedCost"); } }
        public double OvertimeCost { get { return GetValue<double>("OvertimeCost"); } }
        public double RemainingCost { get { return GetValue<double>("RemainingCost"); } }
        public double RemainingOvertimeCost { get { return GetValue<double>("RemainingOvertimeCost"); } }
        public double ScheduleCostVariance { get { return GetValue<double>("ScheduleCostVariance"); } }
        public double CostPerformanceIndex { get { return GetValue<double>("CostPerformanceIndex"); } }
        public double SchedulePerformanceIndex { get { return GetValue<double>("SchedulePerformanceIndex"); } }
        public DateTime ActualFinish { get { return GetValue<DateTime>("ActualFinish"); } }
        public DateTime ActualStart { get { return GetValue<DateTime>("ActualStart"); } }
        public DateTime BaselineFinish { get { return GetValue<DateTime>("BaselineFinish"); } }
        public DateTime BaselineStart { get { return GetValue<DateTime>("BaselineStart"); } }
        public DateTime ConstraintStartEnd { get { return GetValue<DateTime>("ConstraintStartEnd"); } }
        public DateTime Created { get { return GetValue<DateTime>("Created"); } }
        public DateTime Deadline { get { return GetValue<DateTime>("Deadline"); } }
        public DateTime EarliestFinish { get { return GetValue<DateTime>("EarliestFinish"); } }
        public DateTime EarliestStart { get { return GetValue<DateTime>("EarliestStart"); } }
        public DateTime Finish { get { return GetValue<DateTime>("Finish"); } }
        public DateTime LatestFinish { get { return GetValue<DateTime>("LatestFinish"); } }
        public DateTime LatestStart { get { return GetValue<DateTime>("LatestStart"); } }
        public DateTime PreLevelingFinish { get { return GetValue<DateTime>("PreLevelingFinish"); } }
        public DateTime PreLevelingStart { get { return GetValue<DateTime>("PreLevelingStart"); } }
        public DateTime Resume { get { return GetValue<DateTime>("Resume"); } }
        public DateTime Start { get { return GetValue<DateTime>("Start"); } }
        public DateTime Stop { get { return GetValue<DateTime>("Stop"); } }
        public TimeSpan ActualDurationTimeSpan { get { return GetValue<TimeSpan>("ActualDurationTimeSpan"); } }
        public TimeSpan ActualWorkTimeSpan { get { return GetValue<TimeSpan>("ActualWorkTimeSpan"); } }
        public TimeSpan BaselineDurationTimeSpan { get { return GetValue<TimeSpan>("BaselineDurationTimeSpan"); } }
        public TimeSpan BaselineWorkTimeSpan { get { return GetValue<TimeSpan>("BaselineWorkTimeSpan"); } }
        public TimeSpan DurationTimeSpan { get { return GetValue<TimeSpan>("DurationTimeSpan"); } }
        public TimeSpan FinishSlackTimeSpan { get { return GetValue<TimeSpan>("FinishSlackTimeSpan"); } }
        public TimeSpan FreeSlackTimeSpan { get { return GetValue<TimeSpan>("FreeSlackTimeSpan"); } }
        public TimeSpan LevelingDelayTimeSpan { get { return GetValue<TimeSpan>("LevelingDelayTimeSpan"); } }
        public TimeSpan OvertimeWorkTimeSpan { get { return GetValue<TimeSpan>("OvertimeWorkTimeSpan"); } }
        public TimeSpan RegularWorkTimeSpan { get { return GetValue<TimeSpan>("RegularWorkTimeSpan"); } }
        public TimeSpan RemainingDurationTimeSpan { get { return GetValue<TimeSpan>("RemainingDurationTimeSpan"); } }
        public TimeSpan RemainingOvertimeWorkTimeSpan { get { return GetValue<TimeSpan>("RemainingOvertimeWorkTimeSpan"); } }
        public TimeSpan RemainingWorkTimeSpan { get { return GetValue<TimeSpan>("RemainingWorkTimeSpan"); } }
        public TimeSpan StartSlackTimeSpan { get { return GetValue<TimeSpan>("StartSlackTimeSpan"); } }
        public TimeSpan TotalSlackTimeSpan { get { return GetValue<TimeSpan>("TotalSlackTimeSpan"); } }
        public TimeSpan WorkTimeSpan { get { return GetValue<TimeSpan>("WorkTimeSpan"); } }
        public TimeSpan ActualOvertimeWork { get { return GetValue<TimeSpan>("ActualOvertimeWork"); } }
        public PublishedProject SubProject { get { return GetChild<PublishedProject>("SubProject", "subproject"); } }
    }

    public class PublishedTaskLink : ClientObject
    {
        public int DependencyType { get { return GetValue<int>("DependencyType"); } }
        public PublishedTask Start { get { return GetChild<PublishedTask>("Start", "start"); } }
        public PublishedTask End { get { return GetChild<PublishedTask>("End", "end"); } }
    }

    public class PublishedAssignment : ClientObject
    {
        public double ActualCost { get { return GetValue<double>("ActualCost"); } }
        public double BaselineCost { get { return GetValue<double>("BaselineCost"); } }
        public double Cost { get { return GetValue<double>("Cost"); } }
        public DateTime ActualFinish { get { return GetValue<DateTime>("ActualFinish"); } }
        public DateTime ActualStart { get { return GetValue<DateTime>("ActualStart"); } }
        public DateTime BaselineFinish { get { return GetValue<DateTime>("BaselineFinish"); } }
        public DateTime BaselineStart { get { return GetValue<DateTime>("BaselineStart"); } }
        public DateTime Created { get { return GetValue<DateTime>("Created"); } }
        public DateTime Finish { get { return GetValue<DateTime>("Finish"); } }
        public DateTime Resume { get { return GetValue<DateTime>("Resume"); } }
        public DateTime Start { get { return GetValue<DateTime>("Start"); } }
        public TimeSpan ActualWorkTimeSpan { get { return GetValue<TimeSpan>("ActualWorkTimeSpan"); } }
        public TimeSpan BaselineWorkTimeSpan { get { return GetValue<TimeSpan>("BaselineWorkTimeSpan"); } }
        public TimeSpan DelayTimeSpan { get { return GetValue<TimeSpan>("DelayTimeSpan"); } }
        public TimeSpan OvertimeWorkTimeSpan { get { return GetValue<TimeSpan>("OvertimeWorkTimeSpan"); } }
        public TimeSpan WorkTimeSpan { get { return GetValue<TimeSpan>("WorkTimeSpan"); } }
        public string Notes { get { return GetValue<string>("Notes"); } }
        public PublishedTask Task { get { return GetChild<PublishedTask>("Task", "task"); } }
        public ProjectResource Resource { get { return GetChild<ProjectResource>("Resource", "resource"); } }
    }

    public class ProjectResourceCollection : ClientObjectCollection<ProjectResource>
    {
    }

    public class PublishedTaskCollection : ClientObjectCollection<PublishedTask>
    {
    }

    public class PublishedTaskLinkCollection : ClientObjectCollection<PublishedTaskLink>
    {
    }

    public class PublishedAssignmentCollection : ClientObjectCollection<PublishedAssignment>
    {
    }
}
