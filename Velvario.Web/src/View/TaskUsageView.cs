/*
 * Builds the task usage display for a project view: a left grid with one row per task, each
 * followed by its named resource assignments, and a right grid of fixed-width time columns showing
 * the work in each period. GetSwitchViewPacket is the entry point. It first calls CalculateData to
 * fill the item list and the column cache, then turns each item into a left row and a matching
 * right row. CalculateData also spreads assignment work over the project calendar's working days
 * and adds the daily totals to the task and its ancestor tasks.
 */
using System;
using System.Collections.Generic;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using Velvario.Web.Print;
using Velvario.Web.Print.Gantt_Chart;
using Velvario.Web.View;
using System.Web;

namespace Velvario.Web.View
{
    public class TaskUsageView : ISwitchView
    {
        /// <summary>
        /// Project the view reads from; both constructors reject null here, and the project
        /// calendar and header dates come from it.
        /// </summary>
        private MPPFile file;
        private ViewData view;
        private bool isPredefinedStart;
        /// <summary>
        /// Used only when isPredefinedStart is true, replacing the project start as the first chart
        /// column.
        /// </summary>
        private DateTime predefinedStart;
        /// <summary>
        /// Filled by CalculateData in display order: a task, then its assignment items, then the
        /// next task.
        /// </summary>
        private List<UsageItem> items;
        /// <summary>
        /// Built again on each CalculateData call; it supplies the per-column durations shown in
        /// the right grid.
        /// </summary>
        private Velvario.Web.Print.Task_Usage.TUCachedColumns cache;
        private string defaultFilterName;

        /// <summary>
        /// Chart starts at the project start, aligned to the timescale; the filter name is passed
        /// on in the packet.
        /// </summary>
        public TaskUsageView(MPPFile file, ViewData view, string defaultFilterName)
        {
            if (file == null) { throw new ArgumentNullException("file"); }
            if (view == null) { throw new ArgumentNullException("view"); }
            this.file = file;
            this.view = view;
            this.isPredefinedStart = false;
            this.defaultFilterName = defaultFilterName;
        }

        /// <summary>
        /// Chart starts at the given time. defaultFilterName stays null, so the packet gets a null
        /// filter name.
        /// </summary>
        public TaskUsageView(DateTime start, MPPFile file, ViewData view)
        {
            if (file == null) { throw new ArgumentNullException("file"); }
            if (view == null) { throw new ArgumentNullException("view"); }
            this.file = file;
            this.view = view;
            this.isPredefinedStart = true;
            this.predefinedStart = start;
        }

        /// <summary>
        /// Rebuilds items and cache from scratch, so repeated calls discard earlier results. Only
        /// tasks where IsNull is false are listed, and assignments with an empty resource name are
        /// skipped.
        /// </summary>
        private void CalculateData()
        {
            this.cache = new Velvario.Web.Print.Task_Usage.TUCachedColumns(this.view,
                this.file);

            items = new List<UsageItem>();

            #region Fill list

            foreach (Task t in view.AllTasks)
            {
                if (!t.IsNull)
                {
                    UsageItem taskitem = new UsageItem();
                    taskitem.Item = t;
                    taskitem.Type = UsageItemTypes.TASK;
                    // Names are HTML-encoded here because they go into markup sent to the browser.
                    taskitem.ItemName =  HttpUtility.HtmlEncode(t.Name);

                    taskitem.TotalWork = (float)t.Work.Work;
                    items.Add(taskitem);
                    foreach (ResourceAssignment ra in t.ResourceAssignments)
                    {
                        if (ra.ResourceName != "")
                        {

                            UsageItem raitem = new UsageItem(taskitem);
                            raitem.Item = ra;
                            raitem.Type = UsageItemTypes.ASSIGNMENT;
                            raitem.ItemName = HttpUtility.HtmlEncode(ra.Resource.Name);
                       
                            raitem.TotalWork = (float)ra.Work.Work;
                            // Work is spread from the assignment's start to its finish, but the
                            // amount per day depends on the task's duration and unit, not on the
                            // assignment's own work.
                            MPPDate start = ((ResourceAssignment)raitem.Item).Start;
                            MPPDate end = ((ResourceAssignment)raitem.Item).Finish;

                            // The first step runs from the exact start time to the next midnight;
                            // later steps cover whole days, because time becomes nextTime at the
                            // end of each pass.
                            DateTime time = (DateTime)start;
                            DateTime nextTime = start.Date.AddDays(1);
                            bool isWorking;

                            MPXCalendar cal = file.GetProjectCalendar();

                            decimal d_work = ((Task)taskitem.Item).Duration.Duration;
                            TimeUnitsEnum units = ((Task)taskitem.Item).Duration.Type;

                            // Compares dates only, so the finish day is included whatever its time
                            // of day.
                            while (time.Date.CompareTo(end.Date) <= 0)
                            {
                                // The range is shrunk by 1 ms at each end so that the boundary
                                // instants do not count. Days the project calendar marks as
                                // non-working get no entry in workPerDay.
                                isWorking = cal.isWorkingRange(time.AddMilliseconds(1), nextTime.AddMilliseconds(-1));

                                if (isWorking)
                                {
                                    decimal allocationWorkForDay = 0;
                                    // Percent durations give each working day duration ×
                                    // units/100. Day durations give 8 × units/100 per day until
                                    // the remaining duration is used up. Any other unit leaves 0.
                                    if (units.Equals(TimeUnitsEnum.PERCENT))
                                    {
                                        allocationWorkForDay = d_work * ((decimal)((ResourceAssignment)raitem.Item).Units.Percent / 100);
                                    }
                                    else if (units.Equals(TimeUnitsEnum.DAY))
                                    {
                                        // Example: a 2.5-day task at 100% gets 8 on the first
                                        // working day (2.5 left, then 1.5), 8 on the second (0.5
                                        // left), 8 × 0.5 = 4 on the third, and 0 after that.
                                        if (d_work > 1)
                                        {
                                            allocationWorkForDay = 8 * ((decimal)((ResourceAssignment)raitem.Item).Units.Percent / 100);
                                            d_work--;
                                        }
                                        else
                                        {
                                            allocationWorkForDay = 8 * ((decimal)((ResourceAssignment)raitem.Item).Units.Percent / 100) * d_work;
                                            d_work = 0;
                                        }
                                    }

                                    // The key is the year followed by the day of the year, e.g.
                                    // "202445" for day 45 of 2024. Each date is visited once per
                                    // assignment, so Add meets no duplicate key.
                                    raitem.workPerDay.Add(time.Year.ToString() + time.DayOfYear.ToString(), allocationWorkForDay);

                                    // Several assignments of one task can fall on the same day, so
                                    // the task's total adds to an existing entry.
                                    if (taskitem.workPerDay.ContainsKey(time.Year.ToString() + time.DayOfYear.ToString()))
                                    {
                                        taskitem.workPerDay[time.Year.ToString() + time.DayOfYear.ToString()] += allocationWorkForDay;
                                    }
                                    else
                                    {
                                        taskitem.workPerDay.Add(time.Year.ToString() + time.DayOfYear.ToString(), allocationWorkForDay);
                                    }

                                    //propagate time to parent levels
                                    Task pt = ((Task)taskitem.Item);
                                    UsageItem pitem = new UsageItem();

                                    // Walks up through every ancestor until a null parent or one
                                    // with UniqueID 0. Each level adds the same daily amount, so a
                                    // grandparent's total includes the work of all its
                                    // descendants.
                                    while (pt.ParentTask != null && pt.ParentTask.UniqueID != 0)
                                    {
                                        pt = pt.ParentTask;

                                        // Parents are matched by task unique ID, taking the TASK
                                        // item with that ID; only tasks already in items can
                                        // receive the rolled-up work.
                                        foreach (UsageItem it in items)
                                        {
                                            if (it.Type == UsageItemTypes.TASK && ((Task)it.Item).UniqueID.Equals(pt.UniqueID))
                                            {
                                                pitem = it;
                                                break;
                                            }
                                        }

                                        if (pitem.Item != null)
                                        {

                                            if (items[items.LastIndexOf(pitem)].workPerDay.ContainsKey(time.Year.ToString() + time.DayOfYear.ToString()))
                                            {
                                                items[items.LastIndexOf(pitem)].workPerDay[time.Year.ToString() + time.DayOfYear.ToString()] += allocationWorkForDay;
                                            }
                                            else
                                            {
                                                items[items.LastIndexOf(pitem)].workPerDay.Add(time.Year.ToString() + time.DayOfYear.ToString(), allocationWorkForDay);
                                            }
                                        }
                                    }
                                }

                                time = nextTime;
                                nextTime = nextTime.AddDays(1);
                            }

                          
                            // The assignment row is added only after its days are spread, so it
                            // comes right after its task and any earlier assignments of that task.
                            items.Add(raitem);
                        
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Returns the AJAX packet: the header and left rows from GridColumnCollection, the right
        /// timeline rows, and one template cell each for empty working, empty non-working and empty
        /// child cells.
        /// </summary>
        public Velvario.Web.AJAX.SwitchViewPacket GetSwitchViewPacket()
        {
            Velvario.Web.AJAX.TaskUsageInitializationPacket packet = new Velvario.Web.AJAX.TaskUsageInitializationPacket(this.view.Name,
                this.defaultFilterName);

            Timescale timescale = this.view.Timescale;
            MPXCalendar cal = file.GetProjectCalendar();

            DateTime startTime = this.file.ProjectHeader.StartDate;
            DateTime endTime = this.file.ProjectHeader.FinishDate;

            /*
             * Truncate the start and end dates to the start of the
             * start and end units of the file. (ie: if the timescale
             * is months, the start time will be the first extant day
             * of the beginning month and the end time will be the
             * last extant day of the last month.)
             */

            startTime = Utils.CorrectStartDate(startTime, this.view.Timescale);
            endTime = Utils.CorrectFinishDate(endTime, this.view.Timescale);

            // A predefined start replaces the aligned project start as given, without aligning it
            // to the timescale.
            if (isPredefinedStart) {
                startTime = this.predefinedStart;
            }

            DateTime currentTime;
            float columnWidth = 50.0f;
            // 14 × 50 = 700 pixels. The column loop below stops at that width, so every row gets
            // exactly 14 columns whatever the timescale unit.
            float chartWidth = (float)(new TimeSpan(14 /*days*/, 0, 0, 0)).TotalDays * columnWidth;
            float currentWidth = 0;
            MPXDuration duration;
            // Maps each column's start time to whether it is working. Every row uses the same
            // columns, so the calendar is checked only while building the first row.
            Dictionary<DateTime, bool> cachedWorking = new Dictionary<DateTime, bool>();
            bool working = false;
            // Must run before the item loop, because it fills items and cache.
            this.CalculateData();

            GridColumnCollection gcc = new GridColumnCollection(this.file, this.view);

            packet.leftViewHeader = gcc.GetHeaderRow();

            foreach (UsageItem t in this.items)
            {
                currentWidth = 0;
                currentTime = startTime;
                GridRow r = gcc.GetRow(t, true);

                packet.leftViewRows.Add(r);

                GridRow groute = new GridRow();
                // Row flags start true. Each cell can only clear them, so a flag that is still set
                // at the end holds for all 14 cells.
                bool
                    nonworking = true,
                    standardWorking = true,
                    standardChild = true;

                groute.Height = r.Height;
                groute.Id = r.Id;

                if (t.Parent != null)
                {
                    groute.CssClass = CssClasses.TaskUsageItemRow; 
                }
                else
                {
                    groute.CssClass = CssClasses.TaskUsageChildRow;
                }

                while (currentWidth < chartWidth)
                {
                    // Each column spans the bottom tier's unit times its count, starting where the
                    // previous column ended. This reuses endTime, so the aligned finish date
                    // computed above is not used.
                    endTime = GanttUnit.AddUnit(currentTime, this.view.Timescale.BottomTier.Units,
                        this.view.Timescale.BottomTier.Count);

                    switch (t.Type)
                    {
                        case UsageItemTypes.RESOURCE: 
                        case UsageItemTypes.TASK: 
                        case UsageItemTypes.RESOURCE_RP: 
                        case UsageItemTypes.TASK_RP:
                        case UsageItemTypes.ASSIGNMENT:
                        case UsageItemTypes.ASSIGNMENT_RP:  
                        duration = cache.GetDuration(
                                t.Item, currentTime, endTime);
                            break;
                        // Item types not listed above get no duration, which gives an empty cell.
                        default:
                            duration = null;
                            break;
                    }

                    if (!cachedWorking.ContainsKey(currentTime))
                    {
                        working = cal.isWorkingRange(currentTime.AddMilliseconds(1),
                            endTime.AddMilliseconds(-1));
                        cachedWorking.Add(currentTime, working);
                    }
                    else
                    {
                        working = cachedWorking[currentTime];
                    }

                    GridCell tcell = new GridCell();
                    tcell.Height = groute.Height;
                    // The cell is 6 pixels narrower than the 50-pixel column step.
                    tcell.Width = (int)columnWidth - 6;
                    // A zero or missing duration shows as an empty string, and the flag checks
                    // below depend on that.
                    tcell.Content = duration != null && duration.Duration > 0 ? duration.ToString(
                            this.file.Lang, this.file) : String.Empty;
                    tcell.Style = new Dictionary<string, string>();
                    // Non-working periods use the non-working class for every row. Working periods
                    // use one class for top-level rows and another for child rows.
                    tcell.CssClass =  
                        (working) ?
                            (t.Parent == null ?
                                CssClasses.TaskUsageItemCell : CssClasses.TaskUsageChildCell) : CssClasses.TaskUsageItemCell_NonWorking;

                    // An empty working cell in a top-level row clears the row's non-working and
                    // child flags. The first such cell becomes the packet's standard working
                    // template.
                    if (working && tcell.Content == String.Empty && t.Parent == null)
                    {
                        tcell.IsStandardWorking = true;
                        tcell.IsStandardNonWorking = false;
                        nonworking = false;
                        standardChild = false;
                        if (packet.StandardWorking == null)
                        {
                            packet.StandardWorking = tcell;
                        }
                    }

                    // An empty non-working cell in a top-level row clears only the child flag. So
                    // a row of empty cells that mixes working and non-working columns still ends
                    // with standardWorking set.
                    if (!working && tcell.Content == String.Empty && t.Parent == null)
                    {
                        tcell.IsStandardNonWorking = true;
                        tcell.IsStandardWorking = false;
                        tcell.IsStandardChild = false;
                        standardChild = false;
                        if (packet.NonWorkingCell == null)
                        {
                            packet.NonWorkingCell = tcell;
                        }

                    }

                    // Empty cells in child rows count as child cells whether or not the period is
                    // working. They clear the row's working and non-working flags.
                    if (tcell.Content == String.Empty && t.Parent != null)
                    {
                        tcell.IsStandardNonWorking = false;
                        tcell.IsStandardWorking = false;
                        tcell.IsStandardChild = true;
                        nonworking = false;
                        standardWorking = false;
                        if (packet.StandardChildCell == null)
                        {
                            packet.StandardChildCell = tcell;
                        }
                    }

                    // A cell with content clears all three flags, so the row is not treated as
                    // uniform.
                    if (tcell.Content != String.Empty)
                    {
                        tcell.IsStandardWorking = false;
                        tcell.IsStandardNonWorking = false;
                        tcell.IsStandardChild = false;
                        standardWorking = false;
                        nonworking = false;
                        standardChild = false;
                    }

                    groute.Add(tcell);

                    currentTime = endTime;
                    currentWidth += columnWidth;
                }

                // A top-level row whose 14 cells are all empty and non-working ends with both
                // nonworking and standardWorking still true. Here standardWorking is cleared so
                // that only one kind applies.
                if (nonworking)
                {
                    standardWorking = false;
                }

                // A child row whose cells are all empty keeps standardChild. It loses
                // standardWorking here so the row is marked as a child row only.
                if (standardChild)
                {
                    standardWorking = false;
                }

                groute.IsStandardNonWorking = nonworking;
                groute.IsStandardWorking = standardWorking;
                groute.IsStandardChild = standardChild;

                packet.rightViewRows.Add(groute);
            }

            return packet;
        }

    }
}
