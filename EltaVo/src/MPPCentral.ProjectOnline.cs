/*
 * Fills an in-memory MPP project from a project published on Project Server, read through the
 * Microsoft.ProjectServer.Client (CSOM) API. ProcessOnline finds the published project, loads its
 * resources, tasks, task links and assignments from the server, and copies header, calendar,
 * work-time and currency settings into the file. It then creates one MPP resource per server
 * resource and one MPP task per server task, numbering each group from 1 in server order. Two
 * Guid-keyed SortedLists map server ids to the new objects, so the later link and assignment
 * passes can connect tasks and resources by server id. The task pass also widens the header's
 * start, finish, actual and baseline bounds. After sorting tasks and rebuilding the ID indexes,
 * the method adds links and assignments, calls reprocessTaskData, and reports load progress from 1
 * up to 75.
 */
using System;
using Microsoft.ProjectServer.Client;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using MPPTask = Velvario.MPPPCL.Mpp.Task;
using MPPResource = Velvario.MPPPCL.Mpp.Resource;
using MPPResourceAssignment = Velvario.MPPPCL.Mpp.ResourceAssignment;

namespace EltaVo
{
    public partial class MPPCentral
    {
        #region ProcessOnline
        /// <summary>
        /// Builds the project inside file from the server project stored under _ProjectID in
        /// Projects. Resources and tasks are appended with addResource and addTask. Header bounds
        /// such as StartDate are initialised only when their year is before 1980, so dates already
        /// in file's header take part in the min/max comparisons. Exceptions from CSOM queries or
        /// from duplicate SortedList keys are not caught here, so a failure part-way can leave file
        /// partly filled.
        /// </summary>
        private void ProcessOnline(MPPFile file, int _ProjectID)
        {
            // Both variables are reused. In the resource and task passes they hold the object
            // being built; in the assignment pass they hold lookup results, which may be null.
            MPPTask _task;
            MPPResource _resource;

            // The resource pass checks this list with each resource's UniqueID. If it holds an
            // entry for that number, the entry is used as the resource's calendar instead of the
            // project calendar.
            var I2 = new ArrayList();
            // Maps each server task Guid to the MPPTask created for it. The link and assignment
            // passes resolve server task references through this map. SortedList.Add throws on a
            // duplicate key, so a Guid repeated in project.Tasks stops the load.
            var I3 = new SortedList();
            // Maps each server resource Guid to the MPPResource created for it. Only the
            // assignment pass reads it. Duplicate Guids throw on Add, as with the task map.
            var I4 = new SortedList();
            // The first progress report, raised before any server round trip so listeners see that
            // loading has started.
            file.RaiseLoadProgressChanged(1);

            // Projects is indexed by _ProjectID and the entry is cast to Project. Its UID is the
            // Guid that identifies the published project on the server.
            var _project_ = (Project)Projects[_ProjectID];
            // GetByGuid returns a proxy for the project. The loop then enumerates
            // CSOMProject.Projects and, if an item has the same Id, uses that instance instead. If
            // no item matches, the GetByGuid proxy is kept. Enumerating a CSOM collection requires
            // that it was loaded earlier in the same client context.
            PublishedProject project = CSOMProject.Projects.GetByGuid(_project_.UID);
            foreach (var p in CSOMProject.Projects)
            {
                if (p.Id == _project_.UID)
                {
                    project = p;
                    break;
                }
            }
            // Each Load is followed by its own ExecuteQuery, so the four collections cost four
            // server round trips. A collection's AreItemsAvailable, checked before each pass
            // below, only becomes true after its query has run.
            project.Context.Load(project.ProjectResources);
            project.Context.ExecuteQuery();

            project.Context.Load(project.Tasks);
            project.Context.ExecuteQuery();

            project.Context.Load(project.TaskLinks);
            project.Context.ExecuteQuery();

            project.Context.Load(project.Assignments);
            project.Context.ExecuteQuery();

            // Progress reaches 5 once all four collections have arrived.
            file.RaiseLoadProgressChanged(5);

            // Options is replaced with a new instance built from an empty byte array. This must
            // happen before the schedule work units are written further down, because those writes
            // go into this new instance.
            file.Options = new Options(new byte[0]);
            // Every header and settings copy is guarded by IsPropertyAvailable. Reading a CSOM
            // property the server did not return throws, so a missing property leaves file's
            // existing value in place instead of failing the load. ProjectTab set here is later
            // copied into each resource's Project field.
            if (project.IsPropertyAvailable("Name"))
            {
                file.ProjectHeader.ProjectTab = project.Name;
            }
            if (project.IsPropertyAvailable("Calendar"))
            {
                file.ProjectHeader.Calendar = project.Calendar.ServerObjectIsNull != null ? project.Calendar.Name : "Standard";
            }
            if (project.IsPropertyAvailable("CreatedDate"))
            {
                file.ProjectHeader.DateCreated = project.CreatedDate;
            }
            if (project.IsPropertyAvailable("LastSavedDate"))
            {
                file.ProjectHeader.DateLastUpdated = project.LastSavedDate;
            }
            if (project.IsPropertyAvailable("StatusDate"))
            {
                file.ProjectHeader.DateStatus = project.StatusDate;
            }
            if (project.IsPropertyAvailable("WeekStartDay"))
            {
                // WeekStartDay and FiscalYearStartMonth are CSOM enums. Casting them to int passes
                // their numeric values through unchanged.
                file.ProjectHeader.WeekStartDay = (int)project.WeekStartDay;
            }
            if (project.IsPropertyAvailable("FiscalYearStartMonth"))
            {
                file.ProjectHeader.FiscalYear = (int)project.FiscalYearStartMonth;
            }
            var dateTimeSettings = file.DateTimeSettings;
            if (project.IsPropertyAvailable("DefaultStartTime"))
            {
                // The project's default start and finish times are copied from the server into the
                // file's date-time settings.
                dateTimeSettings.setDefaultStartTime = project.DefaultStartTime;
            }
            if (project.IsPropertyAvailable("DefaultFinishTime"))
            {
                dateTimeSettings.setDefaultEndTime = project.DefaultFinishTime;
            }
            var defaultSettings = file.DefaultSettings;
            if (project.IsPropertyAvailable("MinutesPerDay"))
            {
                // Minutes become hours as a float. For example, 480 minutes per day gives 8.0, 450
                // gives 7.5, and 2400 minutes per week gives 40.0.
                defaultSettings.setDefaultHoursInDay = ((float)project.MinutesPerDay) / 60f;
            }
            if (project.IsPropertyAvailable("MinutesPerWeek"))
            {
                defaultSettings.setDefaultHoursInWeek = ((float)project.MinutesPerWeek) / 60f;
            }
            if (project.IsPropertyAvailable("DefaultOvertimeRate"))
            {
                // Both the overtime rate and the standard rate are cast to double and wrapped with
                // the same second argument, 1.
                defaultSettings.setDefaultOvertimeRate = new MPXRate((double)project.DefaultOvertimeRate, 1);
            }
            if (project.IsPropertyAvailable("DefaultStandardRate"))
            {
                defaultSettings.setDefaultStandardRate = new MPXRate((double)project.DefaultStandardRate, 1);
            }
            if (project.IsPropertyAvailable("DefaultWorkFormat"))
            {
                // DefaultWorkFormat is used twice. Here it is stored as a raw int. Further down,
                // MPPUtility.getDurationUnits maps the same value into
                // Options.Schedule.WorkTypeUnits.
                defaultSettings.setDefaultWorkUnits = (int)project.DefaultWorkFormat;
            }
            if (project.IsPropertyAvailable("DefaultSplitInProgress"))
            {
                defaultSettings.setSplitInProgressTasks = project.SplitInProgress;
            }
            var currencySettings = file.CurrencySettings;
            if (project.IsPropertyAvailable("CurrencyDigits"))
            {
                // The currency digits, symbol and position are copied one by one. Each is skipped
                // when the server did not return it.
                currencySettings.CurrencyDigits = project.CurrencyDigits;
            }
            if (project.IsPropertyAvailable("CurrencySymbol"))
            {
                currencySettings.CurrencySymbol = project.CurrencySymbol;
            }
            if (project.IsPropertyAvailable("CurrencyPosition"))
            {
                currencySettings.SymbolPosition = (int)project.CurrencyPosition;
            }
            // Runs after all three currency settings, so the format it builds reflects the digits,
            // symbol and position copied above. Calling it earlier would miss them.
            file.UpdateCurrencyFormat();
            if (project.IsPropertyAvailable("DefaultWorkFormat"))
            {
                // Writes into the Options instance created above. Replacing Options after this
                // line would discard the units.
                file.Options.Schedule.WorkTypeUnits = MPPUtility.getDurationUnits((int)project.DefaultWorkFormat);
            }
            // Progress reaches 20 once header and settings are copied.
            file.RaiseLoadProgressChanged(20);

            // resourceCalendar is chosen once per resource and is reused in the assignment pass as
            // the calendar given to each assignment. AStart records whether the chosen calendar
            // came from I2.
            MPXCalendar resourceCalendar;
            bool AStart;
            // count numbers resources from 1. It is reset before the task pass and again before
            // the assignment pass, so resources, tasks and assignments each start at 1. For
            // example, 3 resources and 5 tasks give resources 1 to 3 and tasks 1 to 5.
            int count = 0;

            // When the resource collection is not available, no resources are created. Every
            // assignment is then built without a resource, because the I4 lookup fails.
            if (project.ProjectResources.AreItemsAvailable)
            {

                foreach (var resource in project.ProjectResources)
                {
                    count++;

                    // addResource creates the resource inside file. The server Id is registered in
                    // I4 at once, so the assignment pass can find this object later.
                    _resource = file.addResource();
                    I4.Add(resource.Id, _resource);
                    // UniqueID and ID both equal the resource's position in the server
                    // enumeration. The server Guid is not stored on the resource, so within this
                    // method I4 is the only link back to the server resource.
                    _resource.UniqueID = count;
                    _resource.ID = count;
                    _resource.IsNull = false;

                    // Both are reset for each resource, so one resource's calendar choice never
                    // carries over to the next.
                    resourceCalendar = null;
                    AStart = false;
                    if (I2.Contains(_resource.UniqueID))
                    {
                        resourceCalendar = (MPXCalendar)I2[_resource.UniqueID];
                        AStart = true;
                    }
                    else
                    {
                        // When no I2 entry exists, the project calendar is used. Resources that
                        // take this branch all share the same calendar object and base calendar
                        // name.
                        resourceCalendar = file.GetProjectCalendar();
                    }

                    // The resource fields fall into two groups. Some are copied from the server:
                    // costs, work TimeSpans, availability, start and finish, email, group,
                    // initials, names, notes and variance figures. The rest get fixed defaults:
                    // zero costs and numbers, empty strings, false flags, DateTime.MinValue dates
                    // and zero durations.
                    _resource.AccrueAt = new MPPAccrueAt(file, 0);
                    _resource.ActualCost = new MPPCost(file, resource.ActualCost);
                    // The actual start and finish are not taken from the server. They get
                    // DateTime.MinValue, the value this method uses for every empty date field.
                    _resource.ActualFinish = new MPPDate(file, DateTime.MinValue);
                    _resource.ActualOvertimeCost = new MPPCost(file, resource.ActualOvertimeCost);
                    _resource.ActualOvertimeWork = new MPPWork(file, resource.ActualOvertimeWorkTimeSpan);
                    _resource.ActualStart = new MPPDate(file, DateTime.MinValue);
                    _resource.ActualWork = new MPPWork(file, resource.ActualWorkTimeSpan);
                    _resource.ACWP = new MPPCost(file, (long)0);
                    // Every zero duration on a resource is built with a second argument of -1. The
                    // task baseline durations further down use 3 instead.
                    _resource.AssignmentDelay = new MPPDuration(file, 0, -1);
                    _resource.Assignment = new MPPBool(file, false);
                    // AssignmentFinish is DateTime.MaxValue and AssignmentStart is
                    // DateTime.MinValue, so the stored assignment range spans the whole
                    // representable time line.
                    _resource.AssignmentFinish = new MPPDate(file, DateTime.MaxValue);
                    _resource.AssignmentStart = new MPPDate(file, DateTime.MinValue);
                    _resource.AssignmentUnits = new MPPPercent(file, 0);
                    _resource.AvailableFrom = new MPPDate(file, resource.AvailableFrom);
                    _resource.AvailableTo = new MPPDate(file, resource.AvailableTo);
                    // The base calendar is the name of whichever calendar was chosen above.
                    _resource.BaseCalendar = resourceCalendar.Name;
                    _resource.BaselineCost = new MPPCost(file, resource.BaselineCost);
                    _resource.BaselineFinish = new MPPDate(file, DateTime.MinValue);
                    _resource.BaselineStart = new MPPDate(file, DateTime.MinValue);
                    _resource.BaselineWork = new MPPWork(file, resource.BaselineWorkTimeSpan);
                    // The earned-value figures BCWP and BCWS come from the server's performed and
                    // scheduled budget costs. ACWP and VAC stay at zero.
                    _resource.BCWP = new MPPCost(file, resource.BudetCostWorkPerformed);
                    _resource.BCWS = new MPPCost(file, resource.BudgetedCostWorkScheduled);
                    _resource.BookingType = new MPPBookingType(file, 0);
                    _resource.CanLevel = new MPPBool(file, true);
                    _resource.Code = "";
                    _resource.Confirmed = new MPPBool(file, false);
                    _resource.Cost = new MPPCost(file, resource.Cost);
                    _resource.CostPerUse = new MPPCost(file, (long)0);
                    _resource.CostRateTable = new MPPCostRateTable(file, 0);
                    // The custom Cost1 to Cost10 fields are built from a decimal zero. ACWP,
                    // CostPerUse and the enterprise costs use a long zero. Both give zero, but
                    // through different MPPCost constructors.
                    _resource.Cost1 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost2 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost3 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost4 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost5 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost6 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost7 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost8 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost9 = new MPPCost(file, new decimal((int)0));
                    _resource.Cost10 = new MPPCost(file, new decimal((int)0));
                    _resource.CV = new MPPCost(file, resource.CostVarianceAtCompletion);
                    _resource.Date1 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date2 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date3 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date4 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date5 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date6 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date7 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date8 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date9 = new MPPDate(file, DateTime.MinValue);
                    _resource.Date10 = new MPPDate(file, DateTime.MinValue);
                    _resource.Duration1 = new MPPDuration(file, 0, -1);
                    _resource.Duration2 = new MPPDuration(file, 0, -1);
                    _resource.Duration3 = new MPPDuration(file, 0, -1);
                    _resource.Duration4 = new MPPDuration(file, 0, -1);
                    _resource.Duration5 = new MPPDuration(file, 0, -1);
                    _resource.Duration6 = new MPPDuration(file, 0, -1);
                    _resource.Duration7 = new MPPDuration(file, 0, -1);
                    _resource.Duration8 = new MPPDuration(file, 0, -1);
                    _resource.Duration9 = new MPPDuration(file, 0, -1);
                    _resource.Duration10 = new MPPDuration(file, 0, -1);
                    // The email address is copied from the server resource as-is.
                    _resource.EmailAddress = resource.Email;
                    _resource.EnterpriseBaseCalendar = new MPPBool(file, false);
                    _resource.EnterpriseCost1 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost2 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost3 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost4 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost5 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost6 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost7 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost8 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost9 = new MPPCost(file, (long)0);
                    _resource.EnterpriseCost10 = new MPPCost(file, (long)0);
                    _resource.EnterpriseDate1 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate2 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate3 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate4 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate5 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate6 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate7 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate8 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate9 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate10 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate11 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate12 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate13 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate14 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate15 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate16 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate17 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate18 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate19 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate20 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate21 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate22 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate23 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate24 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate25 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate26 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate27 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate28 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate29 = new MPPDate(file, DateTime.MinValue);
                    _resource.EnterpriseDate30 = new MPPDate(file, DateTime.MinValue);
                    // All enterprise custom durations, flags, numbers, outline codes and texts get
                    // fixed empty defaults. No enterprise custom field values are read from the
                    // server here.
                    _resource.EnterpriseDuration1 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration2 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration3 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration4 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration5 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration6 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration7 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration8 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration9 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseDuration10 = new MPPDuration(file, 0, -1);
                    _resource.EnterpriseFlag1 = new MPPBool(file, false);
                    _resource.EnterpriseFlag2 = new MPPBool(file, false);
                    _resource.EnterpriseFlag3 = new MPPBool(file, false);
                    _resource.EnterpriseFlag4 = new MPPBool(file, false);
                    _resource.EnterpriseFlag5 = new MPPBool(file, false);
                    _resource.EnterpriseFlag6 = new MPPBool(file, false);
                    _resource.EnterpriseFlag7 = new MPPBool(file, false);
                    _resource.EnterpriseFlag8 = new MPPBool(file, false);
                    _resource.EnterpriseFlag9 = new MPPBool(file, false);
                    _resource.EnterpriseFlag10 = new MPPBool(file, false);
                    _resource.EnterpriseFlag11 = new MPPBool(file, false);
                    _resource.EnterpriseFlag12 = new MPPBool(file, false);
                    _resource.EnterpriseFlag13 = new MPPBool(file, false);
                    _resource.EnterpriseFlag14 = new MPPBool(file, false);
                    _resource.EnterpriseFlag15 = new MPPBool(file, false);
                    _resource.EnterpriseFlag16 = new MPPBool(file, false);
                    _resource.EnterpriseFlag17 = new MPPBool(file, false);
                    _resource.EnterpriseFlag18 = new MPPBool(file, false);
                    _resource.EnterpriseFlag19 = new MPPBool(file, false);
                    _resource.EnterpriseFlag20 = new MPPBool(file, false);
                    _resource.EnterpriseNumber1 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber2 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber3 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber4 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber5 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber6 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber7 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber8 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber9 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber10 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber11 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber12 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber13 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber14 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber15 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber16 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber17 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber18 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber19 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber20 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber21 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber22 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber23 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber24 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber25 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber26 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber27 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber28 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber29 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber30 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber31 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber32 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber33 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber34 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber35 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber36 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber37 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber38 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber39 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseNumber40 = new MPPNumber(file, new decimal((int)0));
                    _resource.EnterpriseRequiredValues = new MPPBool(file, false);
                    // Resource outline codes are set to empty strings. The task pass sets its
                    // outline codes to null instead.
                    _resource.EnterpriseResourceOutlineCode1 = "";
                    _resource.EnterpriseResourceOutlineCode2 = "";
                    _resource.EnterpriseResourceOutlineCode3 = "";
                    _resource.EnterpriseResourceOutlineCode4 = "";
                    _resource.EnterpriseResourceOutlineCode5 = "";
                    _resource.EnterpriseResourceOutlineCode6 = "";
                    _resource.EnterpriseResourceOutlineCode7 = "";
                    _resource.EnterpriseResourceOutlineCode8 = "";
                    _resource.EnterpriseResourceOutlineCode9 = "";
                    _resource.EnterpriseResourceOutlineCode10 = "";
                    _resource.EnterpriseResourceOutlineCode11 = "";
                    _resource.EnterpriseResourceOutlineCode12 = "";
                    _resource.EnterpriseResourceOutlineCode13 = "";
                    _resource.EnterpriseResourceOutlineCode14 = "";
                    _resource.EnterpriseResourceOutlineCode15 = "";
                    _resource.EnterpriseResourceOutlineCode16 = "";
                    _resource.EnterpriseResourceOutlineCode17 = "";
                    _resource.EnterpriseResourceOutlineCode18 = "";
                    _resource.EnterpriseResourceOutlineCode19 = "";
                    _resource.EnterpriseResourceOutlineCode20 = "";
                    _resource.EnterpriseResourceOutlineCode21 = "";
                    _resource.EnterpriseResourceOutlineCode22 = "";
                    _resource.EnterpriseResourceOutlineCode23 = "";
                    _resource.EnterpriseResourceOutlineCode24 = "";
                    _resource.EnterpriseResourceOutlineCode25 = "";
                    _resource.EnterpriseResourceOutlineCode26 = "";
                    _resource.EnterpriseResourceOutlineCode27 = "";
                    _resource.EnterpriseResourceOutlineCode28 = "";
                    _resource.EnterpriseResourceOutlineCode29 = "";
                    _resource.EnterpriseTeamMember = new MPPBool(file, false);
                    _resource.EnterpriseText1 = "";
                    _resource.EnterpriseText2 = "";
                    _resource.EnterpriseText3 = "";
                    _resource.EnterpriseText4 = "";
                    _resource.EnterpriseText5 = "";
                    _resource.EnterpriseText6 = "";
                    _resource.EnterpriseText7 = "";
                    _resource.EnterpriseText8 = "";
                    _resource.EnterpriseText9 = "";
                    _resource.EnterpriseText10 = "";
                    _resource.EnterpriseText11 = "";
                    _resource.EnterpriseText12 = "";
                    _resource.EnterpriseText13 = "";
                    _resource.EnterpriseText14 = "";
                    _resource.EnterpriseText15 = "";
                    _resource.EnterpriseText16 = "";
                    _resource.EnterpriseText17 = "";
                    _resource.EnterpriseText18 = "";
                    _resource.EnterpriseText19 = "";
                    _resource.EnterpriseText20 = "";
                    _resource.EnterpriseText21 = "";
                    _resource.EnterpriseText22 = "";
                    _resource.EnterpriseText23 = "";
                    _resource.EnterpriseText24 = "";
                    _resource.EnterpriseText25 = "";
                    _resource.EnterpriseText26 = "";
                    _resource.EnterpriseText27 = "";
                    _resource.EnterpriseText28 = "";
                    _resource.EnterpriseText29 = "";
                    _resource.EnterpriseText30 = "";
                    _resource.EnterpriseText31 = "";
                    _resource.EnterpriseText32 = "";
                    _resource.EnterpriseText33 = "";
                    _resource.EnterpriseText34 = "";
                    _resource.EnterpriseText35 = "";
                    _resource.EnterpriseText36 = "";
                    _resource.EnterpriseText37 = "";
                    _resource.EnterpriseText38 = "";
                    _resource.EnterpriseText39 = "";
                    _resource.EnterpriseText40 = "";
                    _resource.EnterpriseUniqueID = 0;
                    _resource.Finish = new MPPDate(file, resource.Finish);
                    _resource.Finish1 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish2 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish3 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish4 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish5 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish6 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish7 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish8 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish9 = new MPPDate(file, DateTime.MinValue);
                    _resource.Finish10 = new MPPDate(file, DateTime.MinValue);
                    _resource.Flag1 = new MPPBool(file, false);
                    _resource.Flag2 = new MPPBool(file, false);
                    _resource.Flag3 = new MPPBool(file, false);
                    _resource.Flag4 = new MPPBool(file, false);
                    _resource.Flag5 = new MPPBool(file, false);
                    _resource.Flag6 = new MPPBool(file, false);
                    _resource.Flag7 = new MPPBool(file, false);
                    _resource.Flag8 = new MPPBool(file, false);
                    _resource.Flag9 = new MPPBool(file, false);
                    _resource.Flag10 = new MPPBool(file, false);
                    _resource.Flag11 = new MPPBool(file, false);
                    _resource.Flag12 = new MPPBool(file, false);
                    _resource.Flag13 = new MPPBool(file, false);
                    _resource.Flag14 = new MPPBool(file, false);
                    _resource.Flag15 = new MPPBool(file, false);
                    _resource.Flag16 = new MPPBool(file, false);
                    _resource.Flag17 = new MPPBool(file, false);
                    _resource.Flag18 = new MPPBool(file, false);
                    _resource.Flag19 = new MPPBool(file, false);
                    _resource.Flag20 = new MPPBool(file, false);
                    // Generic comes from the server's IsGenericResource. Group, initials and
                    // material label are copied as strings.
                    _resource.Generic = new MPPBool(file, resource.IsGenericResource);
                    _resource.Group = resource.Group;
                    _resource.GroupBySummary = new MPPBool(file, false);
                    _resource.Hyperlink = "";
                    _resource.HyperlinkAddress = "";
                    _resource.HyperlinkSubAddress = "";
                    // The sub-address is appended after "#" only when it is non-empty. With both
                    // parts empty here, the href is "". An address "plan.mpp" with sub-address
                    // "T1" would give "plan.mpp#T1".
                    _resource.HyperlinkHref = _resource.HyperlinkSubAddress == "" ? _resource.HyperlinkAddress : _resource.HyperlinkAddress + "#" + _resource.HyperlinkSubAddress;
                    _resource.Inactive = new MPPBool(file, false);
                    _resource.Initials = resource.Initials;
                    _resource.LevelingDelay = new MPPDuration(file, 0, -1);
                    _resource.LinkedFields = new MPPBool(file, false);
                    _resource.MaterialLabel = resource.MaterialLabel;
                    // MaxUnits is fixed at 100 for every resource. The server's value is not read.
                    _resource.MaxUnits = new MPPPercent(file, 100);
                    _resource.Name = resource.Name;
                    // NotesText must be set before Notes, because Notes is built by GetNotesRTF
                    // from that plain text.
                    _resource.NotesText = resource.Notes;
                    _resource.Notes = file.GetNotesRTF(_resource.NotesText);
                    _resource.Number1 = new MPPNumber(file, 0d);
                    _resource.Number2 = new MPPNumber(file, 0d);
                    _resource.Number3 = new MPPNumber(file, 0d);
                    _resource.Number4 = new MPPNumber(file, 0d);
                    _resource.Number5 = new MPPNumber(file, 0d);
                    _resource.Number6 = new MPPNumber(file, 0d);
                    _resource.Number7 = new MPPNumber(file, 0d);
                    _resource.Number8 = new MPPNumber(file, 0d);
                    _resource.Number9 = new MPPNumber(file, 0d);
                    _resource.Number10 = new MPPNumber(file, 0d);
                    _resource.Number11 = new MPPNumber(file, 0d);
                    _resource.Number12 = new MPPNumber(file, 0d);
                    _resource.Number13 = new MPPNumber(file, 0d);
                    _resource.Number14 = new MPPNumber(file, 0d);
                    _resource.Number15 = new MPPNumber(file, 0d);
                    _resource.Number16 = new MPPNumber(file, 0d);
                    _resource.Number17 = new MPPNumber(file, 0d);
                    _resource.Number18 = new MPPNumber(file, 0d);
                    _resource.Number19 = new MPPNumber(file, 0d);
                    _resource.Number20 = new MPPNumber(file, 0d);
                    _resource.OutlineCode1 = "";
                    _resource.OutlineCode2 = "";
                    _resource.OutlineCode3 = "";
                    _resource.OutlineCode4 = "";
                    _resource.OutlineCode5 = "";
                    _resource.OutlineCode6 = "";
                    _resource.OutlineCode7 = "";
                    _resource.OutlineCode8 = "";
                    _resource.OutlineCode9 = "";
                    _resource.OutlineCode10 = "";
                    // Overallocated, overtime cost and overtime work are taken from the server.
                    // OvertimeRate stays at zero.
                    _resource.Overallocated = new MPPBool(file, resource.IsOverAllocated);
                    _resource.OvertimeCost = new MPPCost(file, resource.OvertimeCost);
                    _resource.OvertimeRate = new MPPRate(file, (double)0);
                    _resource.OvertimeWork = new MPPWork(file, resource.OvertimeWorkTimeSpan);
                    // Peak is the server's peak work TimeSpan expressed in hours. For example, a
                    // span of 1 day 4 hours has TotalHours of 28, which is passed to MPPPercent.
                    _resource.Peak = new MPPPercent(file, resource.PeakWorkTimeSpan.TotalHours);
                    _resource.Phonetics = resource.Phonetics;
                    _resource.PercentWorkComplete = new MPPPercent(file, resource.PercentWorkComplete);
                    // Copies the ProjectTab set from project.Name above. If Name was not
                    // available, this is whatever ProjectTab held before.
                    _resource.Project = file.ProjectHeader.ProjectTab;
                    // Custom field to associate resources with their enterprise RBS (ie: Cost Center)
                    _resource.RBS = "";
                    _resource.RegularWork = new MPPWork(file, resource.RegularWorkTimeSpan);
                    _resource.RemainingCost = new MPPCost(file, resource.RemainingCost);
                    _resource.RemainingOvertimeCost = new MPPCost(file, resource.RemainingOvertimeCost);
                    _resource.RemainingOvertimeWork = new MPPWork(file, resource.RemainingOvertimeWorkTimeSpan);
                    _resource.RemainingWork = new MPPWork(file, resource.RemainingWorkTimeSpan);
                    _resource.ResponsePending = new MPPBool(file, false);
                    // The resource keeps a reference to the chosen calendar object. The rename
                    // below runs only when the calendar came from I2. The shared project calendar
                    // keeps its name, since AStart is false in that case.
                    _resource.ResourceCalendar = resourceCalendar;
                    if (AStart)
                    {
                        _resource.ResourceCalendar.Name = _resource.Name;
                    }
                    // The standard rate and overtime rate are both zero. Rates are not copied from
                    // the server resource.
                    _resource.StandardRate = new MPPRate(file, (double)0, 0);
                    _resource.Start = new MPPDate(file, resource.Start);
                    _resource.Start1 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start2 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start3 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start4 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start5 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start6 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start7 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start8 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start9 = new MPPDate(file, DateTime.MinValue);
                    _resource.Start10 = new MPPDate(file, DateTime.MinValue);
                    // SV takes the server's schedule cost variance, and CV above takes its cost
                    // variance at completion.
                    _resource.SV = new MPPCost(file, resource.ScheduleCostVariance);
                    _resource.TaskSummaryName = "";
                    _resource.TeamStatusPending = new MPPBool(file, false);
                    _resource.Text1 = "";
                    _resource.Text2 = "";
                    _resource.Text3 = "";
                    _resource.Text4 = "";
                    _resource.Text5 = "";
                    _resource.Text6 = "";
                    _resource.Text7 = "";
                    _resource.Text8 = "";
                    _resource.Text9 = "";
                    _resource.Text10 = "";
                    _resource.Text11 = "";
                    _resource.Text12 = "";
                    _resource.Text13 = "";
                    _resource.Text14 = "";
                    _resource.Text15 = "";
                    _resource.Text16 = "";
                    _resource.Text17 = "";
                    _resource.Text18 = "";
                    _resource.Text19 = "";
                    _resource.Text20 = "";
                    _resource.Text21 = "";
                    _resource.Text22 = "";
                    _resource.Text23 = "";
                    _resource.Text24 = "";
                    _resource.Text25 = "";
                    _resource.Text26 = "";
                    _resource.Text27 = "";
                    _resource.Text28 = "";
                    _resource.Text29 = "";
                    _resource.Text30 = "";
                    // Type is derived from MaterialLabel. A label such as "kg" gives 1, while a
                    // null or empty label gives 0.
                    _resource.Type = new MPPResourceType(file, string.IsNullOrEmpty(resource.MaterialLabel) ? 0 : 1);
                    _resource.UpdateNeeded = new MPPBool(file, false);
                    _resource.VAC = new MPPCost(file, (long)0);
                    _resource.WindowsUserAccount = "";
                    // Work, regular work, remaining work and their overtime variants all come from
                    // the server's TimeSpan properties.
                    _resource.Work = new MPPWork(file, resource.WorkTimeSpan);
                    _resource.Workgroup = new MPPWorkgroup(file, 0);
                }
            }
            // Progress reaches 30 after the resource pass. count is then reset so task numbering
            // starts again at 1.
            file.RaiseLoadProgressChanged(30);
            count = 0;

            // When the task collection is not available, no tasks are created. The link and
            // assignment passes then find nothing in I3.
            if (project.Tasks.AreItemsAvailable)
            {
                foreach (var __tasks in project.Tasks)
                {
                    count++;

                    // addTask creates the task in file, and I3 maps the server task Guid to it for
                    // the link and assignment passes.
                    _task = file.addTask();
                    I3.Add(__tasks.Id, _task);
                    // UniqueID, ID and VisibleID all equal the task's position in the server
                    // enumeration. The server's outline structure is kept only through
                    // OutlineLevel and OutlinePosition.
                    _task.UniqueID = count;
                    _task.ID = count;
                    _task.VisibleID = _task.ID;
                    // Actual cost, duration, dates and work come from the server.
                    // ActualOvertimeWork passes the server's ActualOvertimeWork property rather
                    // than a TimeSpan variant, so a different MPPWork overload is used.
                    _task.ActualCost = new MPPCost(file, __tasks.ActualCost);
                    _task.ActualDuration = new MPPDuration(file, __tasks.ActualDurationTimeSpan);
                    _task.ActualFinish = new MPPDate(file, __tasks.ActualFinish);
                    _task.ActualOvertimeCost = new MPPCost(file, __tasks.ActualOvertimeCost);
                    _task.ActualOvertimeWork = new MPPWork(file, __tasks.ActualOvertimeWork);
                    _task.ActualStart = new MPPDate(file, __tasks.ActualStart);
                    _task.ActualWork = new MPPWork(file, __tasks.ActualWorkTimeSpan);
                    _task.ACWP = new MPPCost(file, (long)0);
                    // Only baseline 0 cost, duration, dates and work come from the server.
                    // Baselines 1 to 10 are all zero, with DateTime.MinValue dates.
                    _task.BaselineCost = new MPPCost(file, __tasks.BaselineCost);
                    _task.Baseline1Cost = new MPPCost(file, (long)0);
                    _task.Baseline2Cost = new MPPCost(file, (long)0);
                    _task.Baseline3Cost = new MPPCost(file, (long)0);
                    _task.Baseline4Cost = new MPPCost(file, (long)0);
                    _task.Baseline5Cost = new MPPCost(file, (long)0);
                    _task.Baseline6Cost = new MPPCost(file, (long)0);
                    _task.Baseline7Cost = new MPPCost(file, (long)0);
                    _task.Baseline8Cost = new MPPCost(file, (long)0);
                    _task.Baseline9Cost = new MPPCost(file, (long)0);
                    _task.Baseline10Cost = new MPPCost(file, (long)0);
                    _task.BaselineDuration = new MPPDuration(file, __tasks.BaselineDurationTimeSpan);
                    // Baselines 1 to 10 are zero durations built with a second argument of 3. The
                    // resource pass uses -1 for its zero durations.
                    _task.Baseline1Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline2Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline3Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline4Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline5Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline6Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline7Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline8Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline9Duration = new MPPDuration(file, 0, 3);
                    _task.Baseline10Duration = new MPPDuration(file, 0, 3);
                    _task.BaselineFinish = new MPPDate(file, __tasks.BaselineFinish);
                    _task.Baseline1Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline2Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline3Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline4Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline5Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline6Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline7Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline8Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline9Finish = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline10Finish = new MPPDate(file, DateTime.MinValue);
                    _task.BaselineStart = new MPPDate(file, __tasks.BaselineStart);
                    _task.Baseline1Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline2Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline3Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline4Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline5Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline6Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline7Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline8Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline9Start = new MPPDate(file, DateTime.MinValue);
                    _task.Baseline10Start = new MPPDate(file, DateTime.MinValue);
                    _task.BaselineWork = new MPPWork(file, __tasks.BaselineWorkTimeSpan);
                    _task.Baseline1Work = new MPPWork(file, (long)0);
                    _task.Baseline2Work = new MPPWork(file, (long)0);
                    _task.Baseline3Work = new MPPWork(file, (long)0);
                    _task.Baseline4Work = new MPPWork(file, (long)0);
                    _task.Baseline5Work = new MPPWork(file, (long)0);
                    _task.Baseline6Work = new MPPWork(file, (long)0);
                    _task.Baseline7Work = new MPPWork(file, (long)0);
                    _task.Baseline8Work = new MPPWork(file, (long)0);
                    _task.Baseline9Work = new MPPWork(file, (long)0);
                    _task.Baseline10Work = new MPPWork(file, (long)0);
                    _task.BCWP = new MPPCost(file, __tasks.BudgetedCostWorkPerformed);
                    _task.BCWS = new MPPCost(file, __tasks.BudgetedCostWorkScheduled);
                    _task.BookingType = new MPPBookingType(file, 0);
                    _task.Confirmed = new MPPBool(file, false);
                    // The constraint date comes from ConstraintStartEnd, and the constraint type
                    // enum is cast to its int value.
                    _task.ConstraintDate = new MPPDate(file, __tasks.ConstraintStartEnd);
                    _task.ConstraintType = new MPPConstraintType(file, (int)__tasks.ConstraintType);
                    _task.Contact = __tasks.Contact;
                    _task.Cost = new MPPCost(file, __tasks.Cost);
                    // CPI and SPI are the server's performance indexes, stored as MPPNumber
                    // values.
                    _task.CPI = new MPPNumber(file, __tasks.CostPerformanceIndex);
                    _task.Created = new MPPDate(file, __tasks.Created);
                    _task.Critical = new MPPBool(file, __tasks.IsCritical);
                    _task.CV = new MPPCost(file, __tasks.CostVariance);
                    _task.CVPercent = new MPPPercent(file, __tasks.CostVariancePercentage);
                    _task.Deadline = new MPPDate(file, __tasks.Deadline);
                    _task.Estimated = new MPPBool(file, false);
                    // Duration comes from DurationTimeSpan. Estimated is false for every task,
                    // whatever the server reports.
                    _task.Duration = new MPPDuration(file, __tasks.DurationTimeSpan);
                    _task.EAC = new MPPCost(file, __tasks.EstimateAtCompletion);
                    _task.EarlyFinish = new MPPDate(file, __tasks.EarliestFinish);
                    _task.EarlyStart = new MPPDate(file, __tasks.EarliestStart);
                    _task.EarnedValueMethod = new MPPEarnedValueMethod(file, 0);
                    _task.EffortDriven = new MPPBool(file, __tasks.IsEffortDriven);
                    _task.ExternalTask = new MPPBool(file, __tasks.IsExternalTask);
                    _task.Finish = new MPPDate(file, __tasks.Finish);
                    _task.FinishSlack = new MPPDuration(file, __tasks.FinishSlackTimeSpan);
                    _task.FixedCost = new MPPCost(file, __tasks.FixedCost);
                    // FixedCostAccrual is the only field in this block constructed without the
                    // file argument. The server enum is cast to int.
                    _task.FixedCostAccrual = new MPPAccrueType((int)__tasks.FixedCostAccrual);
                    _task.Flag1 = new MPPBool(file, false);
                    _task.Flag2 = new MPPBool(file, false);
                    _task.Flag3 = new MPPBool(file, false);
                    _task.Flag4 = new MPPBool(file, false);
                    _task.Flag5 = new MPPBool(file, false);
                    _task.Flag6 = new MPPBool(file, false);
                    _task.Flag7 = new MPPBool(file, false);
                    _task.Flag8 = new MPPBool(file, false);
                    _task.Flag9 = new MPPBool(file, false);
                    _task.Flag10 = new MPPBool(file, false);
                    _task.Flag11 = new MPPBool(file, false);
                    _task.Flag12 = new MPPBool(file, false);
                    _task.Flag13 = new MPPBool(file, false);
                    _task.Flag14 = new MPPBool(file, false);
                    _task.Flag15 = new MPPBool(file, false);
                    _task.Flag16 = new MPPBool(file, false);
                    _task.Flag17 = new MPPBool(file, false);
                    _task.Flag18 = new MPPBool(file, false);
                    _task.Flag19 = new MPPBool(file, false);
                    _task.Flag20 = new MPPBool(file, false);
                    // Free slack here, and start, finish and total slack elsewhere in this block,
                    // come from the server's TimeSpan slack properties.
                    _task.FreeSlack = new MPPDuration(file, __tasks.FreeSlackTimeSpan);
                    _task.GroupBySummary = new MPPBool(file, false);
                    _task.HideBar = new MPPBool(file, false);
                    _task.Hyperlink = "";
                    _task.HyperlinkAddress = "";
                    _task.HyperlinkSubAddress = "";
                    _task.HyperlinkHref = _task.HyperlinkSubAddress == "" ? _task.HyperlinkAddress : _task.HyperlinkAddress + "#" + _task.HyperlinkSubAddress;
                    _task.IgnoreResourceCalendar = new MPPBool(file, false);
                    // IsNull is false for every task created in this loop. Each one therefore
                    // takes the non-null path in the header update below and in the backward walk
                    // after sorting.
                    _task.IsNull = (bool)new MPPBool(file, false);
                    // A task is treated as a subproject only when the server flags it as one and
                    // its SubProject Guid is available and non-empty. Otherwise IsSubproject is
                    // false.
                    bool APartOne = __tasks.IsSubProject;
                    Guid APartTwo = __tasks.IsPropertyAvailable("SubProject") ? __tasks.SubProject.Id : System.Guid.Empty;
                    if (APartOne && APartTwo != System.Guid.Empty)
                    {
                        APartOne = false;
                        _task.IsSubproject = (bool)new MPPBool(file, true);
                        // Searches every loaded project for one whose UID equals the subproject
                        // Guid. The first match is used and the loop stops.
                        foreach (Project Project2 in Projects.Values)
                        {
                            if (Project2.UID == APartTwo)
                            {
                                APartOne = true;
                                _task.SubPrjInfo = new SubprojectInfo();
                                // The path is a fixed prefix plus the project name. For example, a
                                // project named "Build" gives "<>/Build". The same string is
                                // stored as mPath, SubProjectPath, SubProjectLocalPath and
                                // SubprojectFile.
                                _task.SubPrjInfo.mPath = "<>/" + Project2.Name;
                                _task.SubPrjInfo.fileExists = true;
                                _task.SubPrjInfo.SubProjectPath = _task.SubPrjInfo.mPath;
                                _task.SubPrjInfo.ID = Project2.ID;
                                _task.SubPrjInfo.SubProjectLocalPath = _task.SubPrjInfo.mPath;
                                _task.SubprojectFile = _task.SubPrjInfo.mPath;
                                // The subproject info records this task's UniqueID, and
                                // file.SubProjectsInfo is keyed by that same number.
                                _task.SubPrjInfo.TaskUniqueId = _task.UniqueID;
                                _task.OldUniqueID = _task.UniqueID;
                                file.SubProjectsInfo.Add(_task.UniqueID, _task.SubPrjInfo);
                                break;
                            }
                        }
                        // The final subproject flag is whether a matching project was found. The
                        // true value set before the search is provisional. A server subproject
                        // whose Guid is not in Projects ends up false.
                        _task.IsSubproject = (bool)new MPPBool(file, APartOne);
                    }
                    else
                    {
                        _task.IsSubproject = (bool)new MPPBool(file, false);
                    }
                    _task.LateFinish = new MPPDate(file, __tasks.LatestFinish);
                    _task.LateStart = new MPPDate(file, __tasks.LatestStart);
                    _task.LevelAssignments = new MPPBool(file, __tasks.LevelingAdjustsAssignments);
                    _task.LevelingCanSplit = new MPPBool(file, __tasks.LevelingCanSplit);
                    _task.LevelingDelay = new MPPDuration(file, __tasks.LevelingDelayTimeSpan);
                    _task.LinkedFields = new MPPBool(file, false);
                    _task.Marked = new MPPBool(file, __tasks.IsMarked);
                    _task.Milestone = new MPPBool(file, __tasks.IsMilestone);
                    _task.Name = __tasks.Name;
                    _task.NotesText = __tasks.Notes;
                    _task.Notes = file.GetNotesRTF(_task.NotesText);
                    _task.Number1 = new MPPNumber(file, new decimal((int)0));
                    _task.Number2 = new MPPNumber(file, new decimal((int)0));
                    _task.Number3 = new MPPNumber(file, new decimal((int)0));
                    _task.Number4 = new MPPNumber(file, new decimal((int)0));
                    _task.Number5 = new MPPNumber(file, new decimal((int)0));
                    _task.Number6 = new MPPNumber(file, new decimal((int)0));
                    _task.Number7 = new MPPNumber(file, new decimal((int)0));
                    _task.Number8 = new MPPNumber(file, new decimal((int)0));
                    _task.Number9 = new MPPNumber(file, new decimal((int)0));
                    _task.Number10 = new MPPNumber(file, new decimal((int)0));
                    _task.Number11 = new MPPNumber(file, new decimal((int)0));
                    _task.Number12 = new MPPNumber(file, new decimal((int)0));
                    _task.Number13 = new MPPNumber(file, new decimal((int)0));
                    _task.Number14 = new MPPNumber(file, new decimal((int)0));
                    _task.Number15 = new MPPNumber(file, new decimal((int)0));
                    _task.Number16 = new MPPNumber(file, new decimal((int)0));
                    _task.Number17 = new MPPNumber(file, new decimal((int)0));
                    _task.Number18 = new MPPNumber(file, new decimal((int)0));
                    _task.Number19 = new MPPNumber(file, new decimal((int)0));
                    _task.Number20 = new MPPNumber(file, new decimal((int)0));
                    // Task outline codes are null, not empty strings as on resources.
                    _task.OutlineCode1 = null;
                    _task.OutlineCode2 = null;
                    _task.OutlineCode3 = null;
                    _task.OutlineCode4 = null;
                    _task.OutlineCode5 = null;
                    _task.OutlineCode6 = null;
                    _task.OutlineCode7 = null;
                    _task.OutlineCode8 = null;
                    _task.OutlineCode9 = null;
                    _task.OutlineCode10 = null;
                    // OutlineLevel comes from the server, and OutlineLevelOriginal keeps a copy of
                    // it. The backward walk after sorting reads these levels.
                    _task.OutlineLevel = _task.ID == 0 ? 0 : __tasks.OutlineLevel;
                    _task.OutlineLevelOriginal = _task.OutlineLevel;
                    _task.Overallocated = new MPPBool(file, __tasks.IsOverAllocated);
                    // OutlineNumber is the server's OutlinePosition string.
                    _task.OutlineNumber = __tasks.OutlinePosition;
                    _task.OvertimeCost = new MPPCost(file, __tasks.OvertimeCost);
                    _task.OvertimeWork = new MPPWork(file, __tasks.OvertimeWorkTimeSpan);
                    _task.PercentComplete = new MPPPercent(file, __tasks.PercentComplete);
                    _task.PercentWorkComplete = new MPPPercent(file, __tasks.PercentWorkComplete);
                    _task.PhysicalPercentComplete = new MPPPercent(file, __tasks.PercentPhysicalWorkComplete);
                    // Predecessors and Successors start as empty relation lists. The link pass
                    // fills them after all tasks exist.
                    _task.Predecessors = new MPPRelationList();
                    _task.PreleveledFinish = new MPPDate(file, __tasks.PreLevelingFinish);
                    _task.PreleveledStart = new MPPDate(file, __tasks.PreLevelingStart);
                    // Priority is copied from the server. The header takes it only in the
                    // numbered-zero case handled below.
                    _task.Priority = __tasks.Priority;
                    // Tasks get an empty Project field, while resources get the project name.
                    _task.Project = "";
                    _task.Recurring = new MPPBool(file, __tasks.IsRecurring);
                    _task.RegularWork = new MPPWork(file, __tasks.RegularWorkTimeSpan);
                    _task.RemainingCost = new MPPCost(file, __tasks.RemainingCost);
                    _task.RemainingDuration = new MPPDuration(file, __tasks.RemainingDurationTimeSpan);
                    _task.RemainingOvertimeCost = new MPPCost(file, __tasks.RemainingOvertimeCost);
                    _task.RemainingOvertimeWork = new MPPWork(file, __tasks.RemainingOvertimeWorkTimeSpan);
                    _task.RemainingWork = new MPPWork(file, __tasks.RemainingWorkTimeSpan);
                    _task.ResponsePending = new MPPBool(file, false);
                    _task.Resume = new MPPDate(file, __tasks.Resume);
                    _task.Rollup = new MPPBool(file, __tasks.IsRolledUp);
                    _task.SPI = new MPPNumber(file, __tasks.SchedulePerformanceIndex);
                    _task.Start = new MPPDate(file, __tasks.Start);
                    _task.StartSlack = new MPPDuration(file, __tasks.StartSlackTimeSpan);
                    _task.Start1 = new MPPDate(file, DateTime.MinValue);
                    _task.Start2 = new MPPDate(file, DateTime.MinValue);
                    _task.Start3 = new MPPDate(file, DateTime.MinValue);
                    _task.Start4 = new MPPDate(file, DateTime.MinValue);
                    _task.Start5 = new MPPDate(file, DateTime.MinValue);
                    _task.Start6 = new MPPDate(file, DateTime.MinValue);
                    _task.Start7 = new MPPDate(file, DateTime.MinValue);
                    _task.Start8 = new MPPDate(file, DateTime.MinValue);
                    _task.Start9 = new MPPDate(file, DateTime.MinValue);
                    _task.Start10 = new MPPDate(file, DateTime.MinValue);
                    _task.Stop = new MPPDate(file, __tasks.Stop);
                    _task.SubprojectFile = "";
                    _task.SubprojectReadonly = new MPPBool(file, __tasks.IsSubProjectReadOnly);
                    _task.Successors = new MPPRelationList();
                    // Summary comes from the server's IsSummary. The schedule and cost variances
                    // are also copied as values and percentages.
                    _task.Summary = new MPPBool(file, __tasks.IsSummary);
                    _task.SV = new MPPCost(file, __tasks.ScheduleCostVariance);
                    _task.SVPercent = new MPPPercent(file, __tasks.ScheduleVariancePercentage);
                    _task.TeamStatusPending = new MPPBool(file, false);
                    _task.Text1 = "";
                    _task.Text2 = "";
                    _task.Text3 = "";
                    _task.Text4 = "";
                    _task.Text5 = "";
                    _task.Text6 = "";
                    _task.Text7 = "";
                    _task.Text8 = "";
                    _task.Text9 = "";
                    _task.Text10 = "";
                    _task.Text11 = "";
                    _task.Text12 = "";
                    _task.Text13 = "";
                    _task.Text14 = "";
                    _task.Text15 = "";
                    _task.Text16 = "";
                    _task.Text17 = "";
                    _task.Text18 = "";
                    _task.Text19 = "";
                    _task.Text20 = "";
                    _task.Text21 = "";
                    _task.Text22 = "";
                    _task.Text23 = "";
                    _task.Text24 = "";
                    _task.Text25 = "";
                    _task.Text26 = "";
                    _task.Text27 = "";
                    _task.Text28 = "";
                    _task.Text29 = "";
                    _task.Text30 = "";
                    _task.TotalSlack = new MPPDuration(file, __tasks.TotalSlackTimeSpan);
                    // The server TaskType enum is cast to int for MPPTaskType.
                    _task.Type = new MPPTaskType(file, (int)__tasks.TaskType);
                    // UniqueIDPredecessors and WBSPredecessors hold the same list instance as
                    // Predecessors, and the successor properties do the same. Anything added to
                    // one list is visible through all three.
                    _task.UniqueIDPredecessors = _task.Predecessors;
                    _task.UniqueIDSuccessors = _task.Successors;
                    _task.UpdateNeeded = new MPPBool(file, false);
                    _task.VAC = new MPPCost(file, (long)0);
                    string awbs = __tasks.WorkBreakdownStructure;
                    // An empty or null WBS code from the server is stored as null. Any other value
                    // is kept.
                    _task.WBS = (awbs == "" || awbs == null || awbs == string.Empty) ? null : awbs;
                    _task.WBSPredecessors = _task.Predecessors;
                    _task.WBSSuccessors = _task.Successors;
                    _task.Work = new MPPWork(file, __tasks.WorkTimeSpan);
                    // For a task numbered 0 while the header is still marked first, this copies
                    // the task's priority into the header. It also records whether the task's
                    // constraint type code is 0 as StartSoon.
                    if (_task.UniqueID == 0 && file.ProjectHeader.IsFirst)
                    {
                        file.ProjectHeader.Priority = _task.Priority;
                        file.ProjectHeader.StartSoon = (_task.ConstraintType.Type == 0);
                    }
                    // Each task created above has a UniqueID of at least 1 and IsNull false, so
                    // this block runs for every one of them and clears IsFirst.
                    if (_task.UniqueID >= 0 && _task.IsNull == false)
                    {
                        file.ProjectHeader.IsFirst = false;
                        // A header date with a year before 1980 counts as unset and takes the
                        // first task's value. After that, start keeps the earliest value and
                        // finish keeps the latest. For example, tasks starting on days 10, 5 and 8
                        // leave the header start at day 5.
                        if (file.ProjectHeader.StartDate.Year < 1980)
                        {
                            file.ProjectHeader.StartDate = _task.Start.Date;
                        }
                        if (file.ProjectHeader.FinishDate.Year < 1980)
                        {
                            file.ProjectHeader.FinishDate = _task.Finish.Date;
                        }
                        if (_task.Start.Date.Ticks < file.ProjectHeader.StartDate.Ticks)
                        {
                            file.ProjectHeader.StartDate = _task.Start.Date;
                        }
                        if (_task.Finish.Date.Ticks > file.ProjectHeader.FinishDate.Ticks)
                        {
                            file.ProjectHeader.FinishDate = _task.Finish.Date;
                        }
                        // The actual start counts only when IsValid reports it set. The header
                        // keeps the earliest valid actual start seen.
                        if (_task.ActualStart.IsValid())
                        {
                            if (file.ProjectHeader.ActualStart.Year < 1980)
                            {
                                file.ProjectHeader.ActualStart = _task.ActualStart.Date;
                            }
                            if (_task.ActualStart.Date.Ticks < file.ProjectHeader.ActualStart.Ticks)
                            {
                                file.ProjectHeader.ActualStart = _task.ActualStart.Date;
                            }
                        }
                        // The baseline start defaults to the project start and follows it whenever
                        // the start moves earlier. It also drops to any earlier valid task
                        // baseline start, so it ends as the earliest of the project start and all
                        // baseline starts.
                        if (file.ProjectHeader.BaselineStart.Year < 1980)
                        {
                            file.ProjectHeader.BaselineStart = file.ProjectHeader.StartDate;
                        }
                        if (file.ProjectHeader.StartDate.Ticks < file.ProjectHeader.BaselineStart.Ticks)
                        {
                            file.ProjectHeader.BaselineStart = file.ProjectHeader.StartDate;
                        }
                        if (_task.BaselineStart.IsValid())
                        {
                            if (_task.BaselineStart.Date.Ticks < file.ProjectHeader.BaselineStart.Ticks)
                            {
                                file.ProjectHeader.BaselineStart = _task.BaselineStart.Date;
                            }
                        }
                        // The header keeps the latest valid actual finish of all tasks, and the
                        // year-before-1980 check seeds it from the first valid value.
                        if (_task.ActualFinish.IsValid())
                        {
                            if (file.ProjectHeader.ActualFinish.Year < 1980)
                            {
                                file.ProjectHeader.ActualFinish = _task.ActualFinish.Date;
                            }
                            if (_task.ActualFinish.Date.Ticks > file.ProjectHeader.ActualFinish.Ticks)
                            {
                                file.ProjectHeader.ActualFinish = _task.ActualFinish.Date;
                            }
                        }
                        // This mirrors the baseline start logic. The baseline finish ends as the
                        // latest of the project finish and every valid task baseline finish.
                        if (file.ProjectHeader.BaselineFinish.Year < 1980)
                        {
                            file.ProjectHeader.BaselineFinish = file.ProjectHeader.FinishDate;
                        }
                        if (file.ProjectHeader.FinishDate.Ticks > file.ProjectHeader.BaselineFinish.Ticks)
                        {
                            file.ProjectHeader.BaselineFinish = file.ProjectHeader.FinishDate;
                        }
                        if (_task.BaselineFinish.IsValid())
                        {
                            if (_task.BaselineFinish.Date.Ticks > file.ProjectHeader.BaselineFinish.Ticks)
                            {
                                file.ProjectHeader.BaselineFinish = _task.BaselineFinish.Date;
                            }
                        }
                    }
                }
            }
            // Tasks are sorted with TaskComparer before the indexes are rebuilt. The backward walk
            // below carries outline levels in this sorted order.
            TaskComparer ATaskComparerConstructor = new TaskComparer();
            file.AllTasks.Sort(ATaskComparerConstructor);

            // Both indexes are rebuilt from scratch while walking from the last task to the first.
            // When UniqueIDs or IDs repeat, the first task seen wins, which is the one nearest the
            // end of AllTasks.
            file.TasksUniqueIDs = new SortedList();
            file.TasksIDs = new SortedList();
            int AOutlineLevel = 0;
            MPPTask AMPPTask;
            for (int I = file.AllTasks.Count - 1; I >= 0; I--)
            {
                AMPPTask = (MPPTask)file.AllTasks[I];
                if (!file.TasksUniqueIDs.ContainsKey(AMPPTask.UniqueID))
                {
                    file.TasksUniqueIDs.Add(AMPPTask.UniqueID, AMPPTask);
                }
                if (!file.TasksIDs.ContainsKey(AMPPTask.ID))
                {
                    file.TasksIDs.Add(AMPPTask.ID, AMPPTask);
                }
                // A null task takes the outline level of the nearest non-null task after it in
                // sorted order, or 0 if none follows. For example, with A at level 2, then a null
                // row, then B at level 3, the walk sets 3 from B, gives the null row 3, then reads
                // 2 from A.
                if (AMPPTask.IsNull == true)
                {
                    AMPPTask.OutlineLevel = AOutlineLevel;
                    // Chained assignments give several properties one shared instance: a single
                    // false MPPBool, a single zero duration, a single date at the project start
                    // and a single zero cost.
                    AMPPTask.Marked = AMPPTask.Milestone = AMPPTask.Critical = AMPPTask.HideBar = AMPPTask.Rollup = AMPPTask.Summary = new MPPBool(file, false);
                    AMPPTask.BaselineDuration = AMPPTask.Duration = new MPPDuration(file, 0, 0);
                    // The date is the header start computed in the task pass, so null rows sit at
                    // the project's earliest start.
                    AMPPTask.BaselineStart = AMPPTask.BaselineFinish = AMPPTask.Start = AMPPTask.Finish = new MPPDate(file, file.ProjectHeader.StartDate);
                    AMPPTask.Deadline = new MPPDate(file, DateTime.MinValue);
                    AMPPTask.Name = "";
                    AMPPTask.Priority = 0;
                    AMPPTask.Type = new MPPTaskType(file, 0);
                    AMPPTask.BaselineCost = AMPPTask.Cost = new MPPCost(file, 0L);
                }
                else
                {
                    AOutlineLevel = AMPPTask.OutlineLevel;
                }
            }
            // Progress reaches 50 once tasks are created, sorted and indexed.
            file.RaiseLoadProgressChanged(50);
            // Links are processed after every task exists, because both ends of a link are looked
            // up in I3.
            if (project.TaskLinks.AreItemsAvailable)
            {
                foreach (PublishedTaskLink taskLink in project.TaskLinks)
                {
                    // Each link costs two more server round trips: one to load its start task and
                    // one to load its end task.
                    taskLink.Context.Load(taskLink.Start);
                    taskLink.Context.ExecuteQuery();
                    taskLink.Context.Load(taskLink.End);
                    taskLink.Context.ExecuteQuery();
                    // The non-generic SortedList indexer returns null for a key it lacks. Both
                    // ends of a link are therefore expected to be tasks of this project that were
                    // registered in I3.
                    var from = (MPPTask)I3[taskLink.Start.Id];
                    var to = (MPPTask)I3[taskLink.End.Id];
                    // The server dependency type is cast to int and then to RelationEnum.
                    // Predecessor and successor records get the same type.
                    var type = (int)(taskLink.DependencyType);
                    MPPRelation predecessor;
                    // The link is recorded in both directions: as a predecessor on the end task
                    // and as a successor on the start task. Both records get a zero lag.
                    predecessor = to.addPredecessor(@from, file);
                    predecessor.Type = (RelationEnum)type;
                    predecessor.Duration = new MPPDuration(file, new TimeSpan(0));
                    MPPRelation successor;
                    successor = @from.addSuccessor(to, file);
                    successor.Type = (RelationEnum)type;
                    successor.Duration = new MPPDuration(file, new TimeSpan(0));
                }
            }

            // Progress reaches 55 after all links are added.
            file.RaiseLoadProgressChanged(55);

            // count now numbers assignments from 1. It is used both as the assignment's UniqueID
            // and as its key in AssignmentsByAssignID.
            count = 0; // re-use the count variable

            if (project.Assignments.AreItemsAvailable)
            {
                foreach (var assignment in project.Assignments)
                {
                    count++;
                    // Each assignment costs two more round trips, so that the task and resource
                    // references can be read.
                    assignment.Context.Load(assignment.Task);
                    assignment.Context.ExecuteQuery();
                    assignment.Context.Load(assignment.Resource);
                    assignment.Context.ExecuteQuery();
                    // An Id that was not returned becomes Guid.Empty. The Contains checks then
                    // normally fail, leaving the task or resource lookup null.
                    var taskid = assignment.Task.IsPropertyAvailable("Id") ? assignment.Task.Id : System.Guid.Empty;
                    var resourceid = assignment.Resource.IsPropertyAvailable("Id") ? assignment.Resource.Id : System.Guid.Empty;
                    _task = I3.Contains(taskid) ? (MPPTask)I3[taskid] : null;
                    _resource = I4.Contains(resourceid) ? (MPPResource)I4[resourceid] : null;
                    // An assignment whose task is not in I3 is skipped. count still advances for
                    // it, so numbering can have gaps. For example, if the second of three
                    // assignments is skipped, the others get 1 and 3.
                    if (_task != null)
                    {
                        MPPResourceAssignment resourceAssignment;
                        if (_resource != null)
                        {
                            // The new assignment is attached to both the task and the resource, so
                            // each side lists it.
                            resourceAssignment = _task.addResourceAssignment(_resource);
                            _resource.addResourceAssignment(resourceAssignment);
                            // A resource whose type code is 2 lends its own calendar to the
                            // assignment. Any other type uses the project calendar.
                            if ((int)(_resource.Type.ResourceType) == 2)
                            {
                                resourceCalendar = _resource.ResourceCalendar;
                            }
                            else
                            {
                                resourceCalendar = file.GetProjectCalendar();
                            }
                        }
                        else
                        {
                            // When the resource is not found, the assignment is added to the task
                            // without a resource and uses the project calendar.
                            resourceAssignment = _task.addResourceAssignment();
                            resourceCalendar = file.GetProjectCalendar();
                        }
                        resourceAssignment.AssignmentUniqueID = count;
                        resourceAssignment.ActualCost = new MPPCost(file, assignment.ActualCost);
                        resourceAssignment.ActualFinish = new MPPDate(file, assignment.ActualFinish);
                        // This reads Units as it stands after addResourceAssignment, because Units
                        // is only assigned further down. Moving that assignment above this line
                        // would change the peak value. For example, 100 percent gives a peak of 1.
                        resourceAssignment.AssignmentPeakUnits = resourceAssignment.Units.Percent / 100M;
                        resourceAssignment.ActualStart = new MPPDate(file, assignment.ActualStart);
                        resourceAssignment.ActualWork = new MPPWork(file, assignment.ActualWorkTimeSpan);
                        resourceAssignment.BaselineCost = new MPPCost(file, assignment.BaselineCost);
                        resourceAssignment.BaselineFinish = new MPPDate(file, assignment.BaselineFinish);
                        resourceAssignment.BaselineStart = new MPPDate(file, assignment.BaselineStart);
                        resourceAssignment.BaselineWork = new MPPWork(file, assignment.BaselineWorkTimeSpan);
                        // This is the calendar chosen in the branches above for this assignment.
                        resourceAssignment.Calendar = resourceCalendar;
                        resourceAssignment.Cost = new MPPCost(file, assignment.Cost);
                        resourceAssignment.Created = new MPPDate(file, assignment.Created);
                        resourceAssignment.Delay = new MPPDuration(file, assignment.DelayTimeSpan);
                        resourceAssignment.Finish = new MPPDate(file, assignment.Finish);
                        resourceAssignment.LinkedFields = new MPPBool(file, false);
                        resourceAssignment.NotesText = assignment.Notes;
                        // Notes is built from NotesText, so the plain text must be set first, as
                        // in the task and resource passes.
                        resourceAssignment.Notes = file.GetNotesRTF(resourceAssignment.NotesText);
                        resourceAssignment.OvertimeWork = new MPPWork(file, assignment.OvertimeWorkTimeSpan);
                        // The resume date is stored as the raw server DateTime, without the
                        // MPPDate wrapper used for the other dates.
                        resourceAssignment.resumeDate = assignment.Resume;
                        resourceAssignment.Start = new MPPDate(file, assignment.Start);
                        // Units is fixed at 100 for every assignment. The server's units are not
                        // read.
                        resourceAssignment.Units = new MPPPercent(file, 100);
                        resourceAssignment.Work = new MPPWork(file, assignment.WorkTimeSpan);
                        resourceAssignment.WorkContour = new MPPWorkContour(file, 0);
                        // When the number is already present, the existing entry is kept and this
                        // assignment is not indexed. It stays attached to its task and resource.
                        if (!file.AssignmentsByAssignID.ContainsKey(count))
                        {
                            file.AssignmentsByAssignID.Add(count, resourceAssignment);
                        }
                    }
                }
            }

            // Runs only after tasks, links and assignments are all in place. Progress then stops
            // at 75 within this method.
            reprocessTaskData(file);
            file.RaiseLoadProgressChanged(75);
        }
        #endregion ProcessOnline
    }
}
