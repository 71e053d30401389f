/*
 * Builds the Team Planner chart for the browser through two page methods that reopen the current
 * project on every call and share no state between calls. GetTaskbarsTeamPlanner walks the active
 * view's visible resources, turns each scheduled assignment's dates into pixel offsets and widths,
 * picks colours from task or view bar styles, and returns absolutely positioned HTML layers in a
 * packet. GetUnassignedAssignments applies the same date-to-pixel rules and colour choice to
 * scheduled assignments with no resource and returns them as one HTML table.
 * FindChildAssignmentPercentComplete supplies progress for rolled-up rows, and GetWeekendDays
 * counts weekend days in a date range.
 */
using System;
using System.Drawing;
using System.Web.Services;
using System.Web.UI;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;
using Velvario.Web.AJAX;
using Velvario.Web.Print.Gantt_Chart;

namespace Velvario.Web
{
    public partial class Views : Page
    {
        /// <summary>
        /// Handle an ajax request for loading the content for the team planner taskbars
        /// </summary>
        /// <returns>The packet holding the assignment bars</returns>
        [WebMethod]
        public static AssignmentBarsPacket GetTaskbarsTeamPlanner()
        {
            // Each non-milestone scheduled assignment adds one bar to the list below, and the list
            // is attached to this packet only after every resource has been processed.
            var assignmentBarsPacket = new AssignmentBarsPacket();

            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            ViewData viewData = mppFile.ActiveViewData;
            Timescale ts = viewData.Timescale;
            float step;

            double pos1;
            double pos2;
            ArrayList barStyles = viewData.BarStyles;
            // Every visible item is cast to Resource in the loop below, so this view's visible
            // items must all be resources or the cast throws.
            object[] items = Utils.GetViewVisibleItems(viewData.Name);
            var allTasks = new ArrayList();

            var assignmentBarsList = new System.Collections.Generic.List<AssignmentBar>();

            // First grid row of the current resource; it grows by the rows each resource uses, so
            // bars of later resources sit below earlier ones.
            int resourceOffset = 0;
            int resourceOffsetIndex = 0;

            // Every position below multiplies a count of days by this value, so it acts as pixels
            // per day for the current bottom timescale tier.
            step = GanttUnit.GetStep(ts.BottomTier.Units,
                                        ts.Size,
                                        ts.BottomTier.Count,
                                        ts.BottomTier.Units == ts.MiddleTier.Units && ts.BottomTier.Count == ts.MiddleTier.Count,
                                        100);

            DateTime projectStart = mppFile.ProjectHeader.StartDate;
            DateTime projectStartCorrected = projectStart;
            projectStartCorrected = Utils.CorrectStartDate(projectStartCorrected, viewData.Timescale);
            DateTime projectStartCorrectedDay = projectStart;
            // Assignment start, finish and resume offsets are all measured in days from midnight
            // of the project start day; for example, a start at 14:00 on the project's first day
            // gives startOFF 0.583.
            var projectStartCorrectedDayMidnight = new DateTime(projectStartCorrectedDay.Year,
                                                                projectStartCorrectedDay.Month,
                                                                projectStartCorrectedDay.Day);

            // Resources are laid out in the order the view returns them, and each one gets a block
            // of rows starting at resourceOffset.
            foreach (Resource res in items)
            {
                ResourceTPDCollection tpds = res.TPDList;
                var tpdList = new ArrayList();

                // Generate grid for this resource
                // First make sure we have equal number of columns in each row
                System.Collections.Generic.List<ResourceAssignment> scheduledAssignments = res.RollupAssignments.Scheduled;
                // One list per rollup row; an assignment's Row is used as an index into this
                // array, so it must be below RollupAssignments.Rows.
                var assignmentRows = new ArrayList[res.RollupAssignments.Rows];

                for (int i = 0; i < res.RollupAssignments.Rows; i++)
                {
                    assignmentRows[i] = new ArrayList();
                }

                int maxCols = 0;
                // The time-phased periods are copied into a list so that an overallocated period
                // can be removed once its layer has been drawn.
                foreach (TPD tpd in tpds)
                {
                    tpdList.Add(tpd);
                }

                foreach (ResourceAssignment rollupAssignment in scheduledAssignments)
                {
                    // Milestones are skipped before a bar is created, so they add no bar and do
                    // not count toward the rows this resource uses.
                    if (rollupAssignment.Task.Milestone)
                    {
                        continue;
                    }

                    int offset1 = 0; // offset for the task bar relative to the start of the project
                    int width = 0;     // width of the task bar (from start to finish)
                    int resumeWidth = 0; // width of the remaining portion

                    var assignmentBar = new AssignmentBar();
                    assignmentBarsList.Add(assignmentBar);

                    int rollupRow = rollupAssignment.Row;
                    // When the resource is collapsed, all its assignments are drawn on its first
                    // row, so they overlap on one line.
                    if (rollupAssignment.Resource.Collapsed)
                    {
                        rollupRow = 0;
                    }

                    assignmentRows[rollupRow].Add(rollupAssignment);

                    // maxCols holds the highest row index used by this resource; after the loop it
                    // sets how far resourceOffset moves for the next resource.
                    if (maxCols < rollupRow)
                    {
                        maxCols = rollupRow;
                    }

                    int timeHeight = viewData.TPLayout.Textlines;
                    // Bar height comes from a table indexed by the layout's number of text lines,
                    // so Textlines must be at least 1 and within that table's range.
                    int height = ViewData.BarHeightListTeamPlanner[timeHeight - 1];

                    // Fractional days from the day origin; the whole part picks the day cell and
                    // the fraction gives the time within the day.
                    double startOFF = (rollupAssignment.Start - projectStartCorrectedDayMidnight).TotalDays;
                    double finishOFF = (rollupAssignment.Finish - projectStartCorrectedDayMidnight).TotalDays;
                    // Start, finish and resumeDate are all used with their time part.
                    double resumeOFF = (rollupAssignment.resumeDate - projectStartCorrectedDayMidnight).TotalDays;

                    //if timescale in day or hour don't consider start and end day
                    //the rest won't show hours properly unless you scroll 
                    if ((int)ts.BottomTier.Units >= (int)TimescaleUnits.Hours)
                    {
                        DateTime projectStartDay = projectStart;
                        TimeSpan ts1 = projectStartDay.Subtract(projectStartCorrected);
                        // Shifts the origin by the whole days between the timescale-aligned start
                        // and the real project start; pos1End and pos2Start begin from the same
                        // shift.
                        offset1 = (int)(Math.Floor(ts1.TotalDays) * step);
                        int pos1End = offset1;
                        int pos2Start = offset1;

                        offset1 += (int)(Math.Floor(startOFF) * step);
                        // The fraction of the day after 08:00 is scaled by 24/9, so 08:00 lands at
                        // the start of a day cell and 17:00 at its end. Example with step 100 and
                        // startOFF 2.5 (day 2, 12:00): 200 plus (0.5 - 0.333) * 2.667 * 100 = 44,
                        // giving 244. Times before 08:00 give a negative part, and the int cast
                        // truncates toward zero.
                        offset1 += (int)(step * (startOFF - Math.Floor(startOFF) - (8d / 24)) * 24.0 / 9.0);

                        pos1End += (int)(Math.Floor(finishOFF) * step);
                        pos1End += (int)(step * (finishOFF - Math.Floor(finishOFF) - (8d / 24)) * 24.0 / 9.0);
                        pos2Start += (int)(Math.Floor(resumeOFF) * step);
                        pos2Start += (int)(step * (resumeOFF - Math.Floor(resumeOFF) - (8d / 24)) * 24.0 / 9.0);

                        // Both widths are measured from the bar's left edge; resumeWidth is the
                        // span from the start to the resume date.
                        width = pos1End - offset1;
                        resumeWidth = pos2Start - offset1;
                    }

                    else
                    {
                        // For coarser timescales, start times are dropped and bars snap to whole
                        // days from the aligned origin.
                        var projectStartDayMidnight = new DateTime(projectStart.Year, projectStart.Month, projectStart.Day, 0, 0, 0);

                        TimeSpan difference = projectStartDayMidnight.Subtract(projectStartCorrected);
                        offset1 = (int)((difference.TotalDays) * step);
                        offset1 += (int)(Math.Floor(startOFF) * step);

                        // Width counts whole calendar days between the start and finish dates.
                        // Example: a start on Monday 09:00 and a finish on Wednesday 17:00 give 2
                        // days, so with step 100 the width is 200 and the finish day itself adds
                        // nothing.
                        width = (int)((rollupAssignment.Finish.Date - rollupAssignment.Start.Date).TotalDays * step);
                        // Unlike the width, this keeps the resume date's time but drops the start
                        // time, so the progress part can end partway through a day.
                        resumeWidth = (int)((rollupAssignment.resumeDate - rollupAssignment.Start.Date).TotalDays * step);
                        // Both widths are clamped at zero so that a finish or resume date before
                        // the start never gives negative CSS widths.
                        if (width < 0)
                        {
                            width = 0;
                        }

                        if (resumeWidth < 0)
                        {
                            resumeWidth = 0;
                        }
                    }


                    // A task-level format for this view, when it has bar styles, takes priority
                    // over the view's shared bar styles.
                    Format rollupFormat = (Format)rollupAssignment.Task.Styles[viewData.Name];
                    BarStyleTeamPlanner bStyle = null;
                    BarStyleTeamPlanner bEStyle = null;

                    string baseFillColor = "";
                    string baseBorderColor = "";
                    string extraFillColor = "#262626";
                    string textColor = "";

                    if (rollupFormat != null && rollupFormat.HasBarStyles)
                    {
                        bStyle = (BarStyleTeamPlanner)rollupFormat.BarStyles[0];
                        var fillColorExts = Color.FromArgb(bStyle.Fill_Color);
                        // The extra layer uses the fill colour darkened by 20 per channel, with
                        // each channel floored at 0; for example, (100, 15, 200) becomes (80, 0,
                        // 180).
                        var extraStyle = Color.FromArgb(fillColorExts.R < 20 ? 0 : fillColorExts.R - 20, fillColorExts.G < 20 ? 0 : fillColorExts.G - 20, fillColorExts.B < 20 ? 0 : fillColorExts.B - 20);
                        bEStyle = new BarStyleTeamPlannerEx(extraStyle.ToArgb(), bStyle.Border_Color);
                    }

                    else
                    {
                        // Every matching style is checked in order, so the last matching
                        // non-type-2 style becomes the base style and the last matching type-2
                        // style becomes the extra layer.
                        foreach (BarStyleTeamPlanner barStyle in barStyles)
                        {
                            if (barStyle.Bar_Type == 3)
                            {
                                continue; //ignore summary bars
                            }

                            // The assignment decides whether a bar type applies to it; styles it
                            // rejects are skipped.
                            if (!rollupAssignment.CheckStyleTeamPlanner(barStyle.Bar_Type))
                            {
                                continue;
                            }

                            if (barStyle.Bar_Type != 2)
                            {
                                bStyle = barStyle;
                            }

                            else
                            {
                                bEStyle = barStyle; // extra layer for progress and duration edits
                            }
                        }
                    }

                    if (bStyle != null)
                    {
                        // Colours are converted to HTML form; the text colour is derived from the
                        // base fill so the label contrasts with the bar behind it.
                        baseFillColor = System.Drawing.ColorTranslator.ToHtml(Utils.GetColor(bStyle.Fill_Color, true));
                        baseBorderColor = System.Drawing.ColorTranslator.ToHtml(Utils.GetColor(bStyle.Border_Color, true));

                        textColor = Utils.GetTextColor(Utils.GetColor(bStyle.Fill_Color, true));
                    }

                    // With no extra style, extraFillColor keeps its #262626 default here.
                    if (bEStyle != null)
                    {
                        extraFillColor =
                            System.Drawing.ColorTranslator.ToHtml(Utils.GetColor(bEStyle.Fill_Color, true));

                        // The extra layer's fill decides the text colour only when no base style
                        // was found; if neither style exists, black is used later.
                        if (textColor == "")
                        {
                            textColor = Utils.GetTextColor(Utils.GetColor(bEStyle.Fill_Color, true));
                        }
                    }

                    assignmentBar.TaskUniqueID = rollupAssignment.TaskUniqueId;
                    assignmentBar.ResourceUniqueID = rollupAssignment.ResourceUniqueID;

                    assignmentBar.Offset = offset1;
                    assignmentBar.InsideText = rollupAssignment.TaskName;
                    assignmentBar.Width = width;
                    assignmentBar.PercentComplete = (int)rollupAssignment.Task.PercentComplete;
                    // The global row is this resource's local row plus the rows taken by all
                    // earlier resources.
                    assignmentBar.Row = rollupRow + resourceOffset;
                    assignmentBar.Height = height;


                    #region Overallocation

                    // First render overallocation background if applicable.
                    if (rollupAssignment.Row == 0)
                    {
                        // Overallocation layers are built only for assignments on the resource's
                        // first row and span the full height of all its rows.
                        for (int y = 0; y < tpdList.Count; y++)
                        {
                            var tpd = (TPD)tpdList[y];
                            if (!tpd.Overallocated)
                            {
                                continue;
                            }

                            bool overallocate = true;
                            // A period is skipped when any unscheduled assignment overlaps it,
                            // meaning that assignment's finish date is after the period start and
                            // its start date is before the period end.
                            foreach (ResourceAssignment assignment in res.RollupAssignments.Unscheduled)
                            {
                                if (assignment.Finish.Date <= tpd.Start ||
                                    assignment.Start.Date >= tpd.Finish)
                                {
                                    continue;
                                }

                                overallocate = false;
                                break;
                            }

                            if (!overallocate)
                            {
                                continue;
                            }

                            DateTime wiggleStart = rollupAssignment.Start.Date;
                            // The end is the day after the finish date, so the finish day is
                            // covered in full.
                            DateTime wiggleEnd = rollupAssignment.Finish.Date.AddDays(1);

                            pos1 = (wiggleStart - projectStart).TotalDays;
                            pos2 = (wiggleEnd - projectStart).TotalDays;
                            if (!double.IsNaN(pos1))
                            {
                                pos1 *= step;
                            }

                            if (!double.IsNaN(pos2))
                            {
                                pos2 *= step;
                            }

                            // The layer covers every rollup row of this resource, for example 3
                            // rows of 20 px give 60 px.
                            int tpdHeight = (res.RollupAssignments.Rows * height);
                            int tpdWidth = (int)(pos2 - pos1);
                            assignmentBar.OverAllocationHTML = "";

                            var overallocationHTML = new System.Text.StringBuilder();
                            overallocationHTML.Append("<div id='");
                            overallocationHTML.Append(rollupAssignment.TaskUniqueId + "OverAllocationLayer");
                            overallocationHTML.Append("'");
							overallocationHTML.Append("style='background-color:#FFC0CB;");
							overallocationHTML.Append("border-top:2px solid red;");
							overallocationHTML.Append("border-bottom:2px solid red;");
							overallocationHTML.Append("height:");
							overallocationHTML.Append(tpdHeight + "px;");
							overallocationHTML.Append("width:" + tpdWidth + "px;");
							overallocationHTML.Append("position:absolute;");
							overallocationHTML.Append("left:" + offset1 + "px;");
							// Each grid row is height+2 px tall; the layer starts 2 px above the
							// bar's row so its red top border sits above the bar.
							overallocationHTML.Append("top:" + (((assignmentBar.Row) * (height+2)) - 2) + "px;'>");
							overallocationHTML.Append("</div>");

                            assignmentBar.OverAllocationHTML += overallocationHTML.ToString();
                            // Removing the period means no later assignment of this resource draws
                            // it again; y-- keeps the index on the element that moved into this
                            // slot.
                            tpdList.Remove(tpd);
                            y--;
                        }
                    }

                    #endregion

                    #region Task bars

                    var taskbarHTML = new System.Text.StringBuilder();

                    // The wrapper clips everything to one row's height, height+2 px, and the
                    // layers inside are positioned absolutely against the chart.
                    taskbarHTML.Append("<div style='max-height:" + (height + 2) + "px; overflow:hidden;'>");
                    decimal percentComplete = rollupAssignment.Task.PercentComplete.Percent;
                    // For rolled-up resources, progress comes from a matching child assignment
                    // rather than from the rolled-up task.
                    if (res.RollupLevel != 0)
                    {
                        percentComplete = FindChildAssignmentPercentComplete(res.ResourceAssignments, rollupAssignment);
                    }

                    // With no progress or full progress, one coloured layer covers the whole bar;
                    // any other value splits the bar into a progress part and a remaining part.
                    if (percentComplete == 0 || percentComplete == 100)
                    {
                        taskbarHTML.Append("<div id='");
                        taskbarHTML.Append(rollupAssignment.TaskUniqueId + "ExtraLayer");
                        taskbarHTML.Append("'");
                        taskbarHTML.Append("class='AssignmentBar'");
						taskbarHTML.Append("style='background-color:"+ extraFillColor + ";");
						taskbarHTML.Append("border:1px solid " + baseBorderColor + ";");
						taskbarHTML.Append("height:");
						// Height is reduced by 2 so that the 1 px border on each side keeps the
						// outer height equal to the bar height; for example, height 20 gives 18 px
						// plus 2 px of border.
						taskbarHTML.Append((height - 2) + "px;");
						taskbarHTML.Append("width:" + width + "px;");
						taskbarHTML.Append("position:absolute;");
						taskbarHTML.Append("z-index:1;");
						taskbarHTML.Append("left:" + offset1 + "px;");
						// Rows are height+2 px apart; for example, Row 3 with height 20 gives top
						// 66.
						taskbarHTML.Append("top:" + (assignmentBar.Row * (height+2)) + "px;'>");
						taskbarHTML.Append("</div>");

                        if (textColor == "")
                        {
                            textColor = "#000000";
                        }

                        taskbarHTML.Append("<div id='");
						taskbarHTML.Append(rollupAssignment.TaskUniqueId + "TextLayer");
						taskbarHTML.Append("'");
						taskbarHTML.Append("class='AssignedScheduledAssignment'");
						// The text layer spans the full bar width and comes after the colour
						// layers with the same z-index, so it is painted above them.
						taskbarHTML.Append("style='width:" + width + "px;");
						taskbarHTML.Append("height:");
						taskbarHTML.Append((height - 2) + "px;");
						taskbarHTML.Append("position:absolute;");
						taskbarHTML.Append("z-index:1;");
						taskbarHTML.Append("left:" + offset1 + "px;");
						taskbarHTML.Append("top:" + (assignmentBar.Row * (height+2)) + "px;");
						taskbarHTML.Append("overflow:hidden;");
						taskbarHTML.Append("-moz-user-select: none;");
						taskbarHTML.Append("font-size:12px;");
						taskbarHTML.Append("font-family:Arial;");
						taskbarHTML.Append("color:" + textColor + ";'");
						// The tooltip and task name are HTML-encoded so that quotes and angle
						// brackets in task data do not break the markup.
						taskbarHTML.Append("title=\"" + System.Web.HttpUtility.HtmlEncode(rollupAssignment.TooltipText) + "\">");
						taskbarHTML.Append(System.Web.HttpUtility.HtmlEncode(rollupAssignment.TaskName));
						taskbarHTML.Append("</div>");

						taskbarHTML.Append("</div>");
                    }

                    else
                    {
                        taskbarHTML.Append("<div id='");
                        taskbarHTML.Append(rollupAssignment.TaskUniqueId + "ExtraLayer");
                        taskbarHTML.Append("'");
                        taskbarHTML.Append("class='AssignmentBar'");
						taskbarHTML.Append("style='background-color:" + extraFillColor + ";");
						taskbarHTML.Append("border:1px solid " + baseBorderColor + ";");
						taskbarHTML.Append("height:");
						taskbarHTML.Append((height - 2) + "px;");
						// The darker extra layer covers the span from the start to the resume
						// date.
						taskbarHTML.Append("width:" + resumeWidth + "px;");
						taskbarHTML.Append("position:absolute;");
						taskbarHTML.Append("z-index:1;");
						taskbarHTML.Append("left:" + offset1 + "px;");
						taskbarHTML.Append("top:" + (assignmentBar.Row * (height+2)) + "px;'>");
						taskbarHTML.Append("</div>");

                        taskbarHTML.Append("<div id='");
						taskbarHTML.Append(rollupAssignment.TaskUniqueId + "BaseLayer");
						taskbarHTML.Append("'");
						taskbarHTML.Append("class='AssignmentBar'");
						taskbarHTML.Append("style='background-color:" + baseFillColor + ";");
						taskbarHTML.Append("border:1px solid " + baseBorderColor + ";");
						taskbarHTML.Append("height:");
						taskbarHTML.Append((height - 2) + "px;");
						// The base layer begins where the extra layer ends and fills the rest of
						// the bar; for example, width 300 and resumeWidth 120 give a base layer at
						// left offset1+120 with width 180.
						taskbarHTML.Append("width:" + (width - resumeWidth) + "px;");
						taskbarHTML.Append("position:absolute;");
						taskbarHTML.Append("z-index:1;");
						taskbarHTML.Append("left:" + (resumeWidth + offset1) + "px;");
						taskbarHTML.Append("top:" + (assignmentBar.Row * (height+2)) + "px;'>");
						taskbarHTML.Append("</div>");

                        if (textColor == "")
                        {
                            textColor = "#000000";
                        }

                        taskbarHTML.Append("<div id='");
						taskbarHTML.Append(rollupAssignment.TaskUniqueId + "TextLayer");
						taskbarHTML.Append("'");
						taskbarHTML.Append("class='AssignedScheduledAssignment'");
						taskbarHTML.Append("style='width:" + width + "px;");
						taskbarHTML.Append("height:");
						taskbarHTML.Append((height - 2) + "px;");
						taskbarHTML.Append("position:absolute;");
						taskbarHTML.Append("z-index:1;");
						taskbarHTML.Append("left:" + offset1 + "px;");
						taskbarHTML.Append("top:" + (assignmentBar.Row * (height+2)) + "px;");
						taskbarHTML.Append("overflow:hidden;");
						taskbarHTML.Append("-moz-user-select: none;");
						taskbarHTML.Append("font-size:12px;");
						taskbarHTML.Append("font-family:Arial;");
						taskbarHTML.Append("color:" + textColor + ";'");
						taskbarHTML.Append("title=\"" + System.Web.HttpUtility.HtmlEncode(rollupAssignment.TooltipText) + "\">");
						taskbarHTML.Append(System.Web.HttpUtility.HtmlEncode(rollupAssignment.TaskName));
						taskbarHTML.Append("</div>");

						taskbarHTML.Append("</div>");
					}

                    // Only the finished HTML is stored on the bar; the StringBuilder is discarded.
                    assignmentBar.HTML = taskbarHTML.ToString();

                    #endregion
                }

                allTasks.Add(assignmentRows);

                // The offset advances by the highest row index used plus one; for example, rows 0
                // to 2 move it by 3, and a resource with no bars still takes one row.
                resourceOffset += maxCols;
                resourceOffsetIndex++;

                resourceOffset++;
            }

            assignmentBarsPacket.assignmentBars = assignmentBarsList;
            return assignmentBarsPacket;
        }

		/// <summary>
		/// Returns the progress of the first assignment in the list whose start and finish fall on
		/// the same calendar dates as the rolled-up assignment, comparing dates only and ignoring
		/// times. If none matches, the rolled-up task's own progress is used.
		/// </summary>
		private static decimal FindChildAssignmentPercentComplete(ArrayList arrayList, ResourceAssignment assignment)
		{
			foreach (ResourceAssignment resourceAssignment in arrayList)
			{
				if (resourceAssignment.Start.Date.Equals(assignment.Start.Date))
				{
					if (resourceAssignment.Finish.Date.Equals(assignment.Finish.Date))
					{
						return resourceAssignment.Task.PercentComplete.Percent;
					}
				}
			}

			return assignment.Task.PercentComplete.Percent;
		}

        /// <summary>
        /// Returns an HTML table with one row per scheduled non-milestone assignment that has no
        /// resource, or an empty string when there are none. heightOffset moves the table down
        /// below the resource grid.
        /// </summary>
        [WebMethod]
        public static string GetUnassignedAssignments(int heightOffset)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            ViewData viewData = mppFile.ActiveViewData;
            Timescale ts = viewData.Timescale;
            int pos1;
            int width = 0;
            int resumeWidth = 0;

            ArrayList barStyles = viewData.BarStyles;
            // Every assignment in the file is scanned, not only those visible in the view.
            ArrayList resourceAssignments = mppFile.AllResourceAssignments;
            ArrayList unAssignments = new ArrayList();

            float step = GanttUnit.GetStep(ts.BottomTier.Units,
                                            ts.Size,
                                            ts.BottomTier.Count,
                                            ts.BottomTier.Units == ts.MiddleTier.Units && ts.BottomTier.Count == ts.MiddleTier.Count,
                                            100);

            DateTime projectStart = mppFile.ProjectHeader.StartDate;
            DateTime projectStartCorrected = projectStart;
            projectStartCorrected = Utils.CorrectStartDate(projectStartCorrected, viewData.Timescale);
            DateTime projectStartCorrectedDay = projectStart;
            var projectStartCorrectedDayMidnight = new DateTime(projectStartCorrectedDay.Year, projectStartCorrectedDay.Month, projectStartCorrectedDay.Day);

            foreach (ResourceAssignment assignment in resourceAssignments)
            {
                // Assignments with a resource, unscheduled assignments and milestones are left
                // out.
                if (assignment.Resource != null || assignment.IsUnscheduled || assignment.Task.Milestone)
                {
                    continue;
                }

                Task customTask = assignment.Task;
                if (viewData.TPLayout.Rollup != 0)
                {
                    // When a rollup level is set, the loop climbs parents until the task's outline
                    // level is no deeper than that level, stopping at level 1. Example: with
                    // rollup 1, a level-3 task moves to its level-2 parent and then to the level-1
                    // parent.
                    for (; viewData.TPLayout.Rollup < customTask.OutlineLevel && customTask.OutlineLevel > 1; customTask = customTask.ParentTask)
                    {
                    }
                }

                // A rolled-up task is wrapped in a new assignment built from the ancestor task and
                // the original assignment; otherwise the original is used as is.
                ResourceAssignment item = customTask != assignment.Task ? new ResourceAssignment(customTask, assignment) : assignment;
                unAssignments.Add(item);
            }

            if (unAssignments.Count == 0)
            {
                return "";
            }

            // The table is placed 20 px lower than the offset given by the caller.
            heightOffset += 20;
            var unassignedBarsTable = new System.Text.StringBuilder();
			unassignedBarsTable.Append("<table id='UnassignedBarsTable' style='position:relative; top:" + heightOffset + "px; width:100%;'>");

            int timeHeight = viewData.TPLayout.Textlines;
            // Every row uses the same bar height, taken from the layout's text-line count as in
            // the resource chart.
            int height = ViewData.BarHeightListTeamPlanner[timeHeight - 1];

            foreach (ResourceAssignment assignment in unAssignments)
            {
                double startOFF = (assignment.Start - projectStartCorrectedDayMidnight).TotalDays;
                double finishOFF = (assignment.Finish - projectStartCorrectedDayMidnight).TotalDays;
                double resumeOFF = (assignment.resumeDate - projectStartCorrectedDayMidnight).TotalDays;

                //if timescale in day or hour don't consider start and end day
                //the rest won't show hours properly unless you scroll 
                if ((int)ts.BottomTier.Units >= (int)TimescaleUnits.Hours)
                {
                    DateTime projectStartDay = projectStart;
                    TimeSpan ts1 = projectStartDay.Subtract(projectStartCorrected);
                    // Same date-to-pixel rules as the resource chart: whole days times step, plus
                    // the 08:00 to 17:00 fraction scaled by 24/9 on fine timescales.
                    pos1 = (int)(Math.Floor(ts1.TotalDays) * step);

                    int pos1End = pos1;
                    int pos2Start = pos1;

                    pos1 += (int)(Math.Floor(startOFF) * step);
                    pos1 += (int)(step * (startOFF - Math.Floor(startOFF) - (8d / 24)) * 24.0 / 9.0);

                    pos1End += (int)(Math.Floor(finishOFF) * step);
                    pos1End += (int)(step * (finishOFF - Math.Floor(finishOFF) - (8d / 24)) * 24.0 / 9.0);
                    pos2Start += (int)(Math.Floor(resumeOFF) * step);
                    pos2Start += (int)(step * (resumeOFF - Math.Floor(resumeOFF) - (8d / 24)) * 24.0 / 9.0);

                    width = pos1End - pos1;
                    resumeWidth = pos2Start - pos1;
                }

                else
                {
                    var projectStartDayMidnight = new DateTime(projectStart.Year, projectStart.Month, projectStart.Day, 0, 0, 0);

                    TimeSpan difference = projectStartDayMidnight.Subtract(projectStartCorrected);
                    pos1 = (int)(difference.TotalDays * step);
                    pos1 += (int)(Math.Floor(startOFF) * step);

                    // Whole-date width, clamped at zero below, exactly as for the resource bars.
                    width = (int)((assignment.Finish.Date - assignment.Start.Date).TotalDays * step);
                    resumeWidth = (int)((assignment.resumeDate - assignment.Start.Date).TotalDays * step);

                    if (width < 0)
                    {
                        width = 0;
                    }

                    if (resumeWidth < 0)
                    {
                        resumeWidth = 0;
                    }
                }

                Format unassignedformat = (Format)assignment.Task.Styles[viewData.Name];
                BarStyleTeamPlanner bStyle = null;
                BarStyleTeamPlanner bEStyle = null;

                string baseFillColor = "";
                string baseBorderColor = "";
                // Here the default extra colour is empty, so with no type-2 style and no task
                // format the progress layer gets an empty background-color.
                string extraFillColor = "";
                string textColor = "";

                if (unassignedformat != null && unassignedformat.HasBarStyles)
                {
                    bStyle = (BarStyleTeamPlanner)unassignedformat.BarStyles[0];
                    var fillColorExts = Color.FromArgb(bStyle.Fill_Color);
                    var extraStyle = Color.FromArgb(fillColorExts.R < 20 ? 0 : fillColorExts.R - 20, fillColorExts.G < 20 ? 0 : fillColorExts.G - 20, fillColorExts.B < 20 ? 0 : fillColorExts.B - 20);
                    bEStyle = new BarStyleTeamPlannerEx(extraStyle.ToArgb(), bStyle.Border_Color);
                }

                else
                {
                    foreach (BarStyleTeamPlanner barStyle in barStyles)
                    {
                        if (barStyle.Bar_Type == 3)
                        {
                            continue; // ignore summary bars
                        }

                        if (!assignment.CheckStyleTeamPlanner(barStyle.Bar_Type))
                        {
                            continue;
                        }

                        if (barStyle.Bar_Type != 2)
                        {
                            bStyle = barStyle;
                        }

                        else
                        {
                            bEStyle = barStyle; // extra layer for progress and duration edits
                        }
                    }
                }

                if (bStyle != null)
                {
                    baseFillColor = System.Drawing.ColorTranslator.ToHtml(Utils.GetColor(bStyle.Fill_Color, true));
                    baseBorderColor = System.Drawing.ColorTranslator.ToHtml(Utils.GetColor(bStyle.Border_Color, true));

                    textColor = Utils.GetTextColor(Utils.GetColor(bStyle.Fill_Color, true));
                }

                if (bEStyle != null)
                {
                    extraFillColor = System.Drawing.ColorTranslator.ToHtml(Utils.GetColor(bEStyle.Fill_Color, true));
                    if (textColor == "")
                    {
                        textColor = Utils.GetTextColor(Utils.GetColor(bEStyle.Fill_Color, true));
                    }
                }

				// Progress is taken directly from the task; no child lookup is done for unassigned
				// rows.
				if (assignment.Task.PercentComplete.Percent == 0 || assignment.Task.PercentComplete.Percent == 100)
				{
					unassignedBarsTable.Append("<tr><td>");


					unassignedBarsTable.Append("<div style='max-height:" + (height + 3) + "px; overflow:hidden;'>");
					unassignedBarsTable.Append("<div id='");
					unassignedBarsTable.Append(assignment.TaskUniqueId + "ExtraLayer");
					unassignedBarsTable.Append("'");
					unassignedBarsTable.Append("class='AssignmentBar'");
					// In the single-layer case this layer is filled with the base colour, not the
					// extra colour used for the resource chart.
					unassignedBarsTable.Append("style='background-color:" + baseFillColor + ";");
					unassignedBarsTable.Append("border:1px solid " + baseBorderColor + ";");
					unassignedBarsTable.Append("height:");
					unassignedBarsTable.Append(height + "px;");
					unassignedBarsTable.Append("width:" + width + "px;");
					unassignedBarsTable.Append("position:relative;");
					unassignedBarsTable.Append("left:" + pos1 + "px;'>");
					unassignedBarsTable.Append("</div>");

					if (textColor == "")
					{
						textColor = "#000000";
					}

					unassignedBarsTable.Append("<div id='");
					unassignedBarsTable.Append(assignment.TaskUniqueId + "TextLayer");
					unassignedBarsTable.Append("'");
					unassignedBarsTable.Append("class='UnassignedScheduledAssignment'");
					unassignedBarsTable.Append("style='width:" + width + "px;");
					unassignedBarsTable.Append("height:");
					unassignedBarsTable.Append(height + "px;");
					unassignedBarsTable.Append("position:relative; top:");
					// Layers are positioned relatively and stack vertically, so the text layer is
					// pulled up by one bar height to sit over the colour layer.
					unassignedBarsTable.Append(-height + "px;");
					unassignedBarsTable.Append("left:" + pos1 + "px;");
					unassignedBarsTable.Append("overflow:hidden;");
					unassignedBarsTable.Append("-moz-user-select: none;");
					unassignedBarsTable.Append("font-size:12px;");
					unassignedBarsTable.Append("font-family:Arial;");
					unassignedBarsTable.Append("color:" + textColor + ";'");
					unassignedBarsTable.Append("title=\"" + System.Web.HttpUtility.HtmlEncode(assignment.TooltipText) + "\">");
					unassignedBarsTable.Append(System.Web.HttpUtility.HtmlEncode(assignment.TaskName));
					unassignedBarsTable.Append("</div>");
					unassignedBarsTable.Append("</td></tr>");
				}

				else
				{
					unassignedBarsTable.Append("<tr><td>");

					// The wrapper is 3 px taller than one bar and hides the space the stacked
					// relative layers would otherwise leave below.
					unassignedBarsTable.Append("<div style='max-height:" + (height + 3) + "px; overflow:hidden;'>");
					unassignedBarsTable.Append("<div id='");
					unassignedBarsTable.Append(assignment.TaskUniqueId + "ExtraLayer");
					unassignedBarsTable.Append("'");
					unassignedBarsTable.Append("class='AssignmentBar'");
					unassignedBarsTable.Append("style='background-color:" + extraFillColor + ";");
					unassignedBarsTable.Append("border:1px solid " + baseBorderColor + ";");
					unassignedBarsTable.Append("height:");
					unassignedBarsTable.Append(height + "px;");
					unassignedBarsTable.Append("width:" + resumeWidth + "px;");
					unassignedBarsTable.Append("position:relative;");
					unassignedBarsTable.Append("left:" + pos1 + "px;'>");
					unassignedBarsTable.Append("</div>");

					unassignedBarsTable.Append("<div id='");
					unassignedBarsTable.Append(assignment.TaskUniqueId + "BaseLayer");
					unassignedBarsTable.Append("'");
					unassignedBarsTable.Append("class='AssignmentBar'");
					unassignedBarsTable.Append("style='background-color:" + baseFillColor + ";");
					unassignedBarsTable.Append("border:1px solid " + baseBorderColor + ";");
					unassignedBarsTable.Append("height:");
					unassignedBarsTable.Append(height + "px;");
					unassignedBarsTable.Append("width:" + (width - resumeWidth) + "px;");
					unassignedBarsTable.Append("position:relative; top:");
					// The base layer is raised by one bar height to sit beside the progress layer
					// on the same line.
					unassignedBarsTable.Append(-height + "px;");
					unassignedBarsTable.Append("left:" + (resumeWidth + pos1) + "px;'>");
					unassignedBarsTable.Append("</div>");

					if (textColor == "")
					{
						textColor = "#000000";
					}

					unassignedBarsTable.Append("<div id='");
					unassignedBarsTable.Append(assignment.TaskUniqueId + "TextLayer");
					unassignedBarsTable.Append("'");
					unassignedBarsTable.Append("class='UnassignedScheduledAssignment'");
					unassignedBarsTable.Append("style='width:" + width + "px;");
					unassignedBarsTable.Append("height:");
					unassignedBarsTable.Append(height + "px;");
					unassignedBarsTable.Append("position:relative; top:");
					// The text layer comes third in the stack, so it is raised by two bar heights
					// to cover the bar line.
					unassignedBarsTable.Append(-2 * (height) + "px;");
					unassignedBarsTable.Append("left:" + pos1 + "px;");
					unassignedBarsTable.Append("overflow:hidden;");
					unassignedBarsTable.Append("-moz-user-select: none;");
					unassignedBarsTable.Append("font-size:12px;");
					unassignedBarsTable.Append("font-family:Arial;");
					unassignedBarsTable.Append("color:" + textColor + ";'");
					unassignedBarsTable.Append("title=\"" + System.Web.HttpUtility.HtmlEncode(assignment.TooltipText) + "\">");
					unassignedBarsTable.Append(System.Web.HttpUtility.HtmlEncode(assignment.TaskName));
					unassignedBarsTable.Append("</div>");
					unassignedBarsTable.Append("</td></tr>");
				}
            }

			// The table closes after the last row; an empty result was already returned earlier,
			// so an empty table is never emitted.
			unassignedBarsTable.Append("</table>");
            return unassignedBarsTable.ToString();
        }

        /// <summary>
        /// Counts the Saturdays and Sundays in [from, to), stepping one day at a time from from,
        /// time part included; it returns 0 when from is not before to. Example: Friday to the
        /// following Monday visits Friday, Saturday and Sunday, giving 2.
        /// </summary>
        private static int GetWeekendDays(DateTime from, DateTime to)
        {
            int weekendDays = 0;
            for (DateTime day = from; day < to; day = day.AddDays(1))
            {
                if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                {
                    weekendDays++;
                }
            }

            return weekendDays;
        }
    }
}
