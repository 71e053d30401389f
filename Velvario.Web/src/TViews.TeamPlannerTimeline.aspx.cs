/*
 * Builds HTML for a team planner chart on the server and hands it to page scripts through static
 * web methods. GetTaskbarsTeamPlanner walks the visible resources of the active view and turns
 * each scheduled assignment into an absolutely positioned bar, with over-allocation shading where
 * it applies. It stacks resources by accumulating row counts. GetUnassignedAssignments renders
 * assignments that have no resource as a table of relatively positioned bars below a given height.
 * Both methods reopen the project through Utils.OpenMppFile, derive the same pixels-per-day step
 * from the view's timescale and share GetWeekendDays for partly complete bars. The other web
 * methods forward timeline, cloud and translation requests to Views, or read and write session
 * state.
 */
using System;
using System.Text;
using System.Drawing;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Velvario.Web.AJAX;
using System.Web;
using System.Web.Services;
using System.Collections.Generic;


namespace Velvario.Web
{
	/// <summary>
	/// Displays the team planner view, with a drawing of all the user's assigned task bar, grouped by resource.
	/// </summary>	
	public partial class TViews : System.Web.UI.Page
	{
		protected string jsTrialMessage = "";
		protected string PageTitle = Global.ProductName;
		protected string PageHeader = Global.ProductName;
		protected string MSPSProjectName = "";

		/// <summary>
		/// Returns one AssignmentBar per scheduled assignment of every visible resource, each
		/// carrying its row, pixel offset, width and prebuilt HTML. Row numbers run on across
		/// resources: a resource whose highest used row index is 2 takes three rows, so the next
		/// resource starts three rows lower.
		/// </summary>
		[WebMethod]
		public static AssignmentBarsPacket GetTaskbarsTeamPlanner()
		{
			AssignmentBarsPacket assignmentBarsHTML = new AssignmentBarsPacket();

			Lang lang = Utils.LoadLanguage();
			MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
			ViewData viewData = mppFile.ActiveViewData;
			Timescale timescale = viewData.Timescale;

			float stepSize;
			// Pixels per day of timeline; every day count below is multiplied by it. The fourth
			// argument tells GetStep whether the bottom and middle tiers use the same unit and
			// count.
			stepSize = Web.Print.Gantt_Chart.GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
			DateTime oldStartDate = mppFile.ProjectHeader.StartDate;
			DateTime start = oldStartDate;
			// start is the project start as moved by CorrectStartDate to fit the timescale.
			// Offsets add the gap between it and the real project start so that bars line up with
			// the drawn scale.
			start = Utils.CorrectStartDate(start, viewData.Timescale);

			DateTime Start = oldStartDate;
			// Project start date cut to midnight; all assignment day counts are measured from it.
			DateTime startYear = new DateTime(Start.Year, Start.Month, Start.Day);

			// Rows already used by earlier resources. It is added to each assignment's row so that
			// resources stack without overlapping.
			int rows = 0;

			// The visible items are cast to Resource in the loop, so this view must list resources
			// only.
			object[] resources = Utils.GetViewVisibleItems(viewData.Name);
			List<AssignmentBar> assignmentBars = new List<AssignmentBar>();

			foreach (Resource resource in resources)
			{
				ResourceTPDCollection tpdList = resource.TPDList;
				// Working copy of the resource's TPD entries. Over-allocated entries are removed
				// from it once drawn, so each is drawn for one assignment only.
				ArrayList savedtpdList = new ArrayList();
				List<ResourceAssignment> scheduledAssignments = resource.RollupAssignments.Scheduled;

				// One list per layout row, indexed by assignment row. An assignment row at or
				// beyond RollupAssignments.Rows would throw. The array's length sets the height of
				// the over-allocation layers.
				ArrayList[] assignmentRowsList = new ArrayList[resource.RollupAssignments.Rows];
				for(int i = 0; i < resource.RollupAssignments.Rows; i++)
				{
					assignmentRowsList[i] = new ArrayList();
				}

				// Highest row index used by this resource; it decides how many rows the resource
				// takes.
				int barRowHeightMax = 0;

				foreach (TPD tpd in tpdList)
				{
					savedtpdList.Add(tpd);
				}

				foreach(ResourceAssignment assignment in scheduledAssignments)
				{
					int offset = 0;
					int width = 0;

					AssignmentBar assignmentBar = new AssignmentBar();
					assignmentBars.Add(assignmentBar);

					int taskRow = assignment.Row;

					// Collapsed resources draw every assignment on row 0.
					if (assignment.Resource.Collapsed)
						taskRow = 0;

					assignmentRowsList[taskRow].Add(assignment);

					if (barRowHeightMax < taskRow)
						barRowHeightMax = taskRow;

					int barLines = viewData.TPLayout.Textlines;
					// Textlines must be at least 1 and within the bounds of
					// BarHeightListTeamPlanner.
					int barHeightPx = ViewData.BarHeightListTeamPlanner[barLines - 1];

					Double daysElapsedStart = (assignment.Start - startYear).TotalDays;
					Double daysElapsedFinish = (assignment.Finish - startYear).TotalDays;
					

					// For hour-level scales, a position is whole days times stepSize plus the part
					// of the day after 8:00 stretched by 24/9, so 8:00 falls at a day step's left
					// edge and 17:00 at its right. Example with stepSize 90 and a start at 13:00:
					// (13/24 - 8/24) * 24/9 = 5/9, which gives 50 px into that day. Width is the
					// finish position minus the start position.
					if (timescale.BottomTier.Units >= TimescaleUnits.Hours)
					{
						offset  = (int) (Math.Floor((oldStartDate.Subtract(start)).TotalDays) * stepSize);
						int offsetFinish = offset;
						offset += (int) (Math.Floor(daysElapsedStart) * stepSize);
						offset += (int) (stepSize * (daysElapsedStart - Math.Floor(daysElapsedStart) - 8D/24D) * 24D/9D);

						offsetFinish += (int) (Math.Floor(daysElapsedFinish) * stepSize);
						offsetFinish += (int) (stepSize * (daysElapsedFinish - Math.Floor(daysElapsedFinish) - 8D/24D)* 24D/9D);

						width = offsetFinish - offset;
					}
					else
					{
						// For day-level and coarser scales, a bar starts at the whole day of its
						// start. Width counts whole calendar days between the start and finish
						// dates: Monday 9:00 to Wednesday 17:00 gives 2 * stepSize, and a
						// same-date assignment gets width 0.
						DateTime day = new DateTime(oldStartDate.Year,  oldStartDate.Month, oldStartDate.Day,  0, 0, 0);

						offset  = (int) ((day.Subtract(start)).TotalDays * stepSize);
						offset += (int) (Math.Floor(daysElapsedStart) * stepSize);

						width = (int)((assignment.Finish.Date - assignment.Start.Date).TotalDays * stepSize);

						// A finish date before the start date would give a negative width, so it
						// is clamped to 0.
						if (width <= 0)
							width = 0;
					}
					
					// The task's own format for this view, if it has bar styles, takes precedence
					// over the view-wide bar styles.
					Format format = (Format) assignment.Task.Styles[viewData.Name];
					BarStyleTeamPlanner barStyle = null;
					BarStyleTeamPlanner barStyleOver = null;
					string base_Color = "";
					string base_Border = "";
					// Default fill for the progress layer when no style supplies one.
					string fill_Over_AssignColor = "#262626";
					string textColor = "";

					// Check if it's a stylized task
					if (format != null && format.HasBarStyles)
					{
						// Get the first Bar style for this task
						barStyle = (BarStyleTeamPlanner) format.BarStyles[0];

						Color thisColor = Color.FromArgb(barStyle.Fill_Color);
						// The second fill is the first fill with each channel reduced by 20 and
						// floored at 0, so (100, 10, 200) becomes (80, 0, 180). The three-argument
						// FromArgb makes it fully opaque.
						Color over = Color.FromArgb((thisColor.R < 20 ? 0: thisColor.R-20), (thisColor.G < 20 ? 0: thisColor.G-20), (thisColor.B < 20 ? 0: thisColor.B-20));

						barStyleOver = new BarStyleTeamPlannerEx(over.ToArgb(), barStyle.Border_Color);
					}
					else
					{
						// Now loop through all the bar styles and get the ones that apply.
						// We loop through and let later styles override the previous ones.
						foreach (BarStyleTeamPlanner barStyleTmp in (List<object>) viewData.BarStyles)
						{
							// The "Slipped Task" barstyle is special, so let's skip it.
							if (barStyleTmp.Bar_Type == 3)
								continue;

							// Every matching style is applied in order, so the last match wins.
							// Type 2 goes to barStyleOver and any other type goes to barStyle.
							if (assignment.CheckStyleTeamPlanner(barStyleTmp.Bar_Type))
							{
								if (barStyleTmp.Bar_Type != 2)
									barStyle = barStyleTmp;
								else
									barStyleOver = barStyleTmp;
							}
						}
					}

					// Check if we have found a style that applies to this activity;
					// if so, extract the colors.
					if (barStyle != null)
					{
						base_Color  = ColorTranslator.ToHtml(Utils.GetColor(barStyle.Fill_Color, true));
						base_Border = ColorTranslator.ToHtml(Utils.GetColor(barStyle.Border_Color, true));
						// Text color follows the main fill. The second fill chooses it only if no
						// main style matched, and black is used further down if neither did.
						textColor = Utils.GetTextColor(Utils.GetColor(barStyle.Fill_Color, true));
					}

					if (barStyleOver != null)
					{
						fill_Over_AssignColor = ColorTranslator.ToHtml(Utils.GetColor(barStyleOver.Fill_Color, true));
						
						if (textColor == "")
							textColor = Utils.GetTextColor(Utils.GetColor(barStyleOver.Fill_Color, true));
					}

					// Puts the taskbar's properties on the assignmentBar, to send to the client
					assignmentBar.TaskUniqueID = assignment.TaskUniqueId;
					assignmentBar.ResourceUniqueID = assignment.ResourceUniqueID;
					assignmentBar.Offset = offset;
					assignmentBar.InsideText = assignment.TaskName;
					assignmentBar.Width = width;
					assignmentBar.PercentComplete = (int)assignment.Task.PercentComplete;

					// Row across all resources; it is multiplied by barHeightPx + 2 to get the
					// bar's top.
					assignmentBar.Row = taskRow + rows;
					assignmentBar.Height = barHeightPx;


					// OVER ALLOCATION
					if (assignment.Row == 0)
					{
						// Over-allocation shading is drawn only from row-0 assignments. An
						// over-allocated TPD counts unless an unscheduled assignment overlaps its
						// period. A counted TPD is removed from savedtpdList, and i-- keeps the
						// index on the next entry, so later assignments of the same resource do
						// not draw it again.
						for (int i = 0; i < savedtpdList.Count; i++)
						{
							TPD tpd = (TPD)savedtpdList[i];
							if (tpd.Overallocated)	// If overallocated
							{
								bool isOverAllocated = true;

								// Any unscheduled assignment whose dates overlap the TPD period
								// cancels the shading for that TPD.
								foreach(ResourceAssignment unscheduledAssignment in resource.RollupAssignments.Unscheduled)
								{
									if (unscheduledAssignment.Finish.Date > tpd.Start && unscheduledAssignment.Start.Date < tpd.Finish)
									{
										isOverAllocated = false;
										break;
									}
								}

								if (isOverAllocated)
								{
									DateTime Start2 = assignment.Start.Date;
									DateTime Finish = assignment.Finish.Date;
									DateTime Finish2 = Finish.AddDays(1);
									// The layer spans from the start date through the end of the
									// finish date: Monday to Wednesday gives (Wednesday + 1 day -
									// Monday) = 3 days times stepSize. Both ends are measured from
									// the project start and only their difference is used; the
									// left edge comes from the bar's offset.
									double offset2 = (Start2 - Start).TotalDays;
									double width2 = (Finish2 - Start).TotalDays;

									if (!Double.IsNaN(offset2))
										offset2 *= stepSize;

									if (!Double.IsNaN(width2))
										width2 *= stepSize;

									// The height covers every layout row of the resource, and the
									// top sits 2 px above the bar's row.
									int divHeight = assignmentRowsList.Length * barHeightPx;
									int divWidth = (int) (width2 - offset2);

									assignmentBar.OverAllocationHTML = "";
									
									StringBuilder overAllocationSb = new StringBuilder();

									overAllocationSb.Append("<div id='" + assignment.TaskUniqueId + "OverAllocationLayer" + "'");
									overAllocationSb.Append("style='background-color:#FFC0CB;");
									overAllocationSb.Append("border-top:2px solid red;");
									overAllocationSb.Append("border-bottom:2px solid red;");
									overAllocationSb.Append("height:" + divHeight + "px;");
									overAllocationSb.Append("width:" + divWidth + "px;");
									overAllocationSb.Append("position:absolute;");
									overAllocationSb.Append("left:" + offset + "px;");
									overAllocationSb.Append("top:" + (assignmentBar.Row*(barHeightPx + 2) - 2) + "px;'>");
									overAllocationSb.Append("</div>");

									assignmentBar.OverAllocationHTML += overAllocationSb.ToString();
									
									savedtpdList.Remove(tpd);
									i--;
								}
							}
						}

						
					}

					// The wrapper clips the bar to one row height, which is the bar plus a 2 px
					// gap.
					StringBuilder sb = new StringBuilder();
					sb.Append("<div style='max-height:" + (barHeightPx + 2) + "px; overflow:hidden;'>");
					
					// At 0 or 100 percent the bar is a single layer in fill_Over_AssignColor
					// spanning the full width. Otherwise it is split into a progress layer and a
					// remaining layer.
					if(assignment.Task.PercentComplete.Percent == 0 || assignment.Task.PercentComplete.Percent == 100)
					{
						sb.Append("<div id='" + assignment.TaskUniqueId + "ExtraLayer" + "'");
						sb.Append("class='AssignmentBar'");
						sb.Append("style='background-color:" + fill_Over_AssignColor + ";");
						sb.Append("border:1px solid " + base_Border + ";");
						sb.Append("height:" + (barHeightPx-2) + "px;"); 
						sb.Append("width:" + width + "px;");
						sb.Append("position:absolute;");
						sb.Append("z-index:1;");
						sb.Append("left:" + offset + "px;");
						sb.Append("top:" + (assignmentBar.Row*(barHeightPx + 2))+ "px;'>");
						sb.Append("</div>");

						if (textColor == "")
							textColor = "#000000";

						// The text layer sits over the bar at the same position. The tooltip and
						// the name are HTML-encoded before insertion.
						sb.Append("<div id='" + assignment.TaskUniqueId + "TextLayer" + "'");
						sb.Append("class='AssignedScheduledAssignment'");
						sb.Append("style='width:" + width + "px;");
						sb.Append("height:" + (barHeightPx - 2 )  +"px;");
						sb.Append("position:absolute;");
						sb.Append("z-index:1;");
						sb.Append("left:" + offset + "px;");
						sb.Append("top:" + (assignmentBar.Row*(barHeightPx + 2))+ "px;");
						sb.Append("overflow:hidden;");
						sb.Append("-moz-user-select: none;");
						sb.Append("font-size:12px;");
						sb.Append("font-family:Arial;");
						sb.Append("color:" + textColor + ";'");
						sb.Append("title=\"" + HttpUtility.HtmlAttributeEncode(assignment.TooltipText) + "\">");
						sb.Append(HttpUtility.HtmlEncode(assignment.TaskName));
						sb.Append("</div>");
						sb.Append("</div>");
					}
					else
					{
						// The progress layer width is the completed share of the bar: width 300 at
						// 40 percent gives 120 px, leaving 180 px for the base layer.
						int workingPercent = (int)(width * assignment.Task.PercentComplete.Percent / 100);
						int baseLayerWidth = width - workingPercent;
						
						// DayOfWeek runs from Sunday = 0 to Saturday = 6. A finish weekday lower
						// than the start weekday therefore means the span wraps past a weekend, as
						// from Thursday to Monday.
						bool lastDayWE = (assignment.Finish.Date.DayOfWeek < assignment.Start.Date.DayOfWeek);

						int weekendDays = GetWeekendDays(assignment.Start.Date, assignment.Finish.Date);

						if (lastDayWE)
						{
							// In that case the percentage applies only to non-weekend pixels, and
							// the weekend pixels are added to the progress part. With width 500,
							// stepSize 100, 2 weekend days and 50 percent, (500 - 200) * 50 / 100
							// + 200 = 350 px of progress and 150 px of base.
							workingPercent = (int)((width - weekendDays * (int)stepSize) * assignment.Task.PercentComplete.Percent / 100);
							workingPercent += weekendDays * (int)stepSize;
							baseLayerWidth = width - workingPercent;
						}
						sb.Append("<div id='" + assignment.TaskUniqueId + "ExtraLayer" + "'");
						sb.Append("class='AssignmentBar'");
						sb.Append("style='background-color:" + fill_Over_AssignColor + ";");
						sb.Append("border:1px solid " + base_Border + ";");
						sb.Append("height:" + (barHeightPx - 2) + "px;"); 
						sb.Append("width:" + workingPercent + "px;");
						sb.Append("position:absolute;");
						sb.Append("z-index:1;");
						sb.Append("left:" + offset + "px;");
						sb.Append("top:" + (assignmentBar.Row * (barHeightPx + 2)) + "px;'>");
						sb.Append("</div>");
						sb.Append("<div id='" + assignment.TaskUniqueId + "BaseLayer" + "'");
						sb.Append("class='AssignmentBar'");
						sb.Append("style='background-color:" + base_Color  + ";");
						sb.Append("border:1px solid " + base_Border + ";");
						sb.Append("height:" + (barHeightPx - 2) + "px;"); 
						sb.Append("width:" + baseLayerWidth + "px;");
						sb.Append("position:absolute;");
						sb.Append("z-index:1;");
						// The base layer starts right after the progress layer.
						sb.Append("left:" + (workingPercent + offset)+  "px;");
						sb.Append("top:" + (assignmentBar.Row * (barHeightPx + 2))+ "px;'>");
						sb.Append("</div>");

						if (textColor == "")
							textColor = "#000000";

						sb.Append("<div id='" + assignment.TaskUniqueId + "TextLayer" + "'");
						sb.Append("class='AssignedScheduledAssignment'");
						sb.Append("style='width:" + width + "px;");
						sb.Append("height:" + (barHeightPx  - 2) + "px;");
						sb.Append("position:absolute;");
						sb.Append("z-index:1;");
						sb.Append("left:" + offset + "px;");
						sb.Append("top:" + ( assignmentBar.Row*(barHeightPx + 2)) + "px;");
						sb.Append("overflow:hidden;");
						sb.Append("-moz-user-select: none;");
						sb.Append("font-size:12px;");
						sb.Append("font-family:Arial;");
						sb.Append("color:" + textColor + ";'");
						sb.Append("title=\"" + HttpUtility.HtmlAttributeEncode(assignment.TooltipText) + "\">");
						sb.Append(HttpUtility.HtmlEncode(assignment.TaskName));
						sb.Append("</div>");
						sb.Append("</div>");
					}

					assignmentBar.HTML = sb.ToString();
				}

				// The resource takes barRowHeightMax + 1 rows.
				rows += barRowHeightMax;
				rows++;
			}

			assignmentBarsHTML.assignmentBars = assignmentBars;

			return (assignmentBarsHTML);
		}

		/// <summary>
		/// Returns an HTML table with one row per scheduled, non-milestone assignment that has no
		/// resource, or an empty string when there are none. 20 px is added to heightOffset before
		/// it becomes the table's relative top. Positions use the same timescale math as
		/// GetTaskbarsTeamPlanner.
		/// </summary>
		[WebMethod]
		public static string GetUnassignedAssignments(int heightOffset)
		{
		
			Lang lang = Utils.LoadLanguage();
			MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
			ViewData viewData = mppFile.ActiveViewData;
			Timescale timescale = viewData.Timescale;

			float stepSize;
			stepSize = Web.Print.Gantt_Chart.GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
			DateTime oldStartDate = mppFile.ProjectHeader.StartDate;
			DateTime start = oldStartDate;
			start = Utils.CorrectStartDate(start, viewData.Timescale);

			DateTime Start = oldStartDate;
			DateTime startYear = new DateTime(Start.Year, Start.Month, Start.Day);


			ArrayList allResourceAssignments = mppFile.AllResourceAssignments;
            ArrayList unassignedAssignments = new ArrayList();

			foreach (ResourceAssignment assignment in allResourceAssignments)
			{
				if (assignment.Resource == null && !assignment.IsUnscheduled && !(bool)assignment.Task.Milestone)
				{
					Task task = assignment.Task;
									         
		            // When the layout has a rollup level, the bar is drawn for the ancestor at
		            // that outline level: with Rollup 2, a level-4 task climbs to its level-2
		            // parent. The loop also stops at level 1.
		            if (viewData.TPLayout.Rollup != 0) 
		            {
						while (viewData.TPLayout.Rollup < task.OutlineLevel && task.OutlineLevel > 1)
						{  
							task = task.ParentTask;
						} 
					}

					// A rolled-up task gets a new ResourceAssignment built from the ancestor and
					// the original assignment; otherwise the original assignment is used.
					ResourceAssignment subAssignment = (task != assignment.Task) ? new ResourceAssignment(task, assignment) : assignment;
		            unassignedAssignments.Add(subAssignment);
				}
			}

			if (unassignedAssignments.Count == 0)
				return "";
			heightOffset +=20;
			StringBuilder sb = new StringBuilder("<table id='UnassignedBarsTable' style='position:relative; top:" + (heightOffset) + "px; width:100%;'>");
			Double daysElapsedStart;
			Double daysElapsedFinish;
			int offset;
			int width;
			int barLines;
			int barHeightPx;

			barLines = viewData.TPLayout.Textlines;
			barHeightPx = ViewData.BarHeightListTeamPlanner[barLines - 1];

			
			
			foreach (ResourceAssignment uAssignment in unassignedAssignments)
			{

				daysElapsedStart  = (uAssignment.Start - startYear).TotalDays;
				daysElapsedFinish = (uAssignment.Finish - startYear).TotalDays;

				if (timescale.BottomTier.Units >= TimescaleUnits.Hours)
				{
					offset  = (int) (Math.Floor((oldStartDate.Subtract(start)).TotalDays) * stepSize);
					int offsetFinish = offset;
					offset += (int) (Math.Floor(daysElapsedStart) * stepSize);
					offset += (int) (stepSize * (daysElapsedStart - Math.Floor(daysElapsedStart) - 8D/24D) * 24D/9D);

					offsetFinish += (int) (Math.Floor(daysElapsedFinish) * stepSize);
					offsetFinish += (int) (stepSize * (daysElapsedFinish - Math.Floor(daysElapsedFinish) - 8D/24D)* 24D/9D);

					width = offsetFinish - offset;
				}
				else
				{

					DateTime day = new DateTime(oldStartDate.Year,  oldStartDate.Month, oldStartDate.Day,  0, 0, 0);

					offset  = (int) ((day.Subtract(start)).TotalDays * stepSize);
					offset += (int) (Math.Floor(daysElapsedStart) * stepSize);
									
					
					width = (int)((uAssignment.Finish.Date - uAssignment.Start.Date).TotalDays * stepSize);

					if (width <= 0)
						width = 0;

				}

				Format format = (Format) uAssignment.Task.Styles[viewData.Name];
				BarStyleTeamPlanner barStyle = null;
				BarStyleTeamPlanner barStyleOver = null;
				string base_Color = "";
				string base_Border = "";
				// Unlike the team planner bars, there is no default progress color here. Without a
				// matching style, the progress layer gets an empty background color.
				string fill_Over_AssignColor = "";
				string textColor = "";

				// Check if it's a stylized task
				if (format != null && format.HasBarStyles)
				{
					// Get the first Bar style for this task
					barStyle = (BarStyleTeamPlanner) format.BarStyles[0];

					Color thisColor = Color.FromArgb(barStyle.Fill_Color);
					Color over = Color.FromArgb((thisColor.R < 20 ? 0: thisColor.R-20), (thisColor.G < 20 ? 0: thisColor.G-20), (thisColor.B < 20 ? 0: thisColor.B-20));

					barStyleOver = new BarStyleTeamPlannerEx(over.ToArgb(), barStyle.Border_Color);
				}
				else
				{
					// Now loop through all the bar styles and get the ones that apply.
					// We loop through and let later styles override the previous ones.
					foreach (BarStyleTeamPlanner barStyleTmp in (List<object>) viewData.BarStyles)
					{
					    // The "Slipped Task" barstyle is special, so let's skip it.
					    if (barStyleTmp.Bar_Type == 3)
						    continue;

						if (uAssignment.CheckStyleTeamPlanner(barStyleTmp.Bar_Type))
						{
							if (barStyleTmp.Bar_Type != 2)
								barStyle = barStyleTmp;
							else
								barStyleOver = barStyleTmp;
						}
					}
				}

				// Check if we have found a style that applies to this activity;
				// if so, extract the colors.
				if (barStyle != null)
				{
					base_Color  = ColorTranslator.ToHtml(Utils.GetColor(barStyle.Fill_Color, true));
					base_Border = ColorTranslator.ToHtml(Utils.GetColor(barStyle.Border_Color, true));
					textColor = Utils.GetTextColor(Utils.GetColor(barStyle.Fill_Color, true));
				}

				if (barStyleOver != null)
				{
					fill_Over_AssignColor = ColorTranslator.ToHtml(Utils.GetColor(barStyleOver.Fill_Color, true));

					if (textColor == "")
						textColor = Utils.GetTextColor(Utils.GetColor(barStyleOver.Fill_Color, true));
				}

				// At 0 or 100 percent the single layer uses base_Color, not the progress color.
				if(uAssignment.Task.PercentComplete.Percent == 0 || uAssignment.Task.PercentComplete.Percent == 100)
				{
					sb.Append("<tr><td>");
					// The layers are relatively positioned, so each later layer is pulled up by
					// barHeightPx per earlier layer (-barHeightPx, then -2 * barHeightPx) to stack
					// on the first. The wrapper clips the leftover flow height to barHeightPx + 3.
					sb.Append("<div style='max-height:" + (barHeightPx+3) + "px; overflow:hidden;'>");
					sb.Append("<div id='" + uAssignment.TaskUniqueId + "ExtraLayer" + "'");
					sb.Append("class='AssignmentBar'");
					sb.Append("style='background-color:" + base_Color + ";");
					sb.Append("border:1px solid " + base_Border + ";");
					sb.Append("height:" + (barHeightPx) + "px;"); 
					sb.Append("width:" + width + "px;");
					sb.Append("position:relative;");
					sb.Append("left:" + (offset) + "px;'>");
					sb.Append("</div>");

					if (textColor == "")
						textColor = "#000000";

					sb.Append("<div id='" + uAssignment.TaskUniqueId + "TextLayer" + "'");
					sb.Append("class='UnassignedScheduledAssignment'");
					sb.Append("style='width:" + width + "px;");
					sb.Append("height:" + barHeightPx + "px;");
					sb.Append("position:relative; top:" + (-barHeightPx) + "px;");
					sb.Append("left:" + offset + "px;");
					sb.Append("overflow:hidden;");
					sb.Append("-moz-user-select: none;");
					sb.Append("font-size:12px;");
					sb.Append("font-family:Arial;");
					sb.Append("color:" + textColor + ";'");
					sb.Append("title=\"" + HttpUtility.HtmlAttributeEncode(uAssignment.TooltipText) + "\">");
					sb.Append(HttpUtility.HtmlEncode(uAssignment.TaskName));
					sb.Append("</div>");
					sb.Append("</td></tr>");
				}
				else
				{
					bool lastDayWE = (uAssignment.Finish.Date.DayOfWeek < uAssignment.Start.Date.DayOfWeek);
					int weekendDays = GetWeekendDays(uAssignment.Start.Date, uAssignment.Finish.Date);

					int workingPercent = (int)(width * uAssignment.Task.PercentComplete.Percent / 100);

					int baseLayerWidth = width - workingPercent;

					int workingPercent_lastWE = 0;
					int baseLayerWidth_lastWE = 0;

					// This is the same weekend adjustment as for the team planner bars. It is kept
					// in separate variables, and lastDayWE picks between the plain and adjusted
					// values for each layer.
					if (lastDayWE)
					{
						workingPercent_lastWE = (int)((width - weekendDays * (int)stepSize) * uAssignment.Task.PercentComplete.Percent / 100);
						workingPercent_lastWE += weekendDays * (int)stepSize;
						baseLayerWidth_lastWE = width - workingPercent_lastWE;
					}

					

					sb.Append("<tr><td>");
					sb.Append("<div style='max-height:" + (barHeightPx + 3) + "px; overflow:hidden;'>");
					sb.Append("<div id='" + uAssignment.TaskUniqueId + "ExtraLayer" + "'");
					sb.Append("class='AssignmentBar'");
					sb.Append("style='background-color:" + fill_Over_AssignColor + ";");
					sb.Append("border:1px solid " + base_Border + ";");
					sb.Append("height:" + (barHeightPx) + "px;"); 
					sb.Append("width:" + ((!lastDayWE) ? workingPercent : workingPercent_lastWE) + "px;");
					sb.Append("position:relative;");
					sb.Append("left:" + (offset) + "px;'>");
					sb.Append("</div>");
					sb.Append("<div id='" + uAssignment.TaskUniqueId + "BaseLayer" + "'");
					sb.Append("class='AssignmentBar'");
					sb.Append("style='background-color:" + base_Color  + ";");
					sb.Append("border:1px solid " + base_Border + ";");
					sb.Append("height:" + (barHeightPx) + "px;"); 
					sb.Append("width:" + ((!lastDayWE) ? baseLayerWidth : baseLayerWidth_lastWE) +  "px;");
					sb.Append("position:relative; top:" + (-barHeightPx) + "px;");
					sb.Append("left:" + ((!lastDayWE) ? (workingPercent + offset) : (workingPercent_lastWE + offset))+  "px;'>");
					sb.Append("</div>");

					if (textColor == "")
						textColor = "#000000";

					sb.Append("<div id='" + uAssignment.TaskUniqueId + "TextLayer" + "'");
					sb.Append("class='UnassignedScheduledAssignment'");
					sb.Append("style='width:" + width + "px;");
					sb.Append("height:" + barHeightPx + "px;");
					sb.Append("position:relative; top:" + (-2 * barHeightPx)+ "px;");
					sb.Append("left:" + offset + "px;");
					sb.Append("overflow:hidden;");
					sb.Append("-moz-user-select: none;");
					sb.Append("font-size:12px;");
					sb.Append("font-family:Arial;");
					sb.Append("color:" + textColor + ";'");
					sb.Append("title=\"" + HttpUtility.HtmlAttributeEncode(uAssignment.TooltipText) + "\">");
					sb.Append(HttpUtility.HtmlEncode(uAssignment.TaskName));
					sb.Append("</div>");
					sb.Append("</td></tr>");
				}
			}
			sb.Append("</table>");

			return sb.ToString();
		}

		/// <summary>
		/// Counts Saturdays and Sundays one day at a time, from from (inclusive) to to (exclusive);
		/// it returns 0 when to is not after from. Friday to the following Tuesday gives 2. Times
		/// of day are kept, so callers pass bare dates.
		/// </summary>
		public static int GetWeekendDays(DateTime from, DateTime to)
		{
			int weekendDays = 0;

			for (DateTime day = from; day < to; day = day.AddDays(1))
				if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
					weekendDays ++;
		
			return weekendDays;
		}

		#region Timeline view

		/// <summary>
		/// Timeline requests are forwarded unchanged to Views.
		/// </summary>
		[WebMethod]
		public static TimelineBarsPacket GetTaskbarsTimeline()
		{
			return Views.GetTaskbarsTimeline();
		}

		[WebMethod]
		public static AddTasksToTimelinePacket AddTasksToTimelineDialog()
		{
			return Views.AddTasksToTimelineDialog();
		}

		[WebMethod]
		public static void AddSelectedTasksToTimeline(string idsString)
		{
			Views.AddSelectedTasksToTimeline(idsString);
		}

		#endregion

		#region Cloud Services

		/// <summary>
		/// Cloud service requests are forwarded to Views with the service name as given.
		/// </summary>
		[WebMethod]
		public static CloudFilePickerPacket GetFilePickerLabels(string cloudService)
		{
			return Views.GetFilePickerLabels(cloudService);
		}

		[WebMethod]
		public static string SignOut(string cloudService)
		{
			return Views.SignOut(cloudService);
		}

		#endregion

		#region Tablet menu items

		/// <summary>
		/// Picks the submenu set from the project in session: the task/resource form set when the
		/// active view lists tasks, and the assignment form set otherwise. With no project in
		/// session, it picks the task/resource form set.
		/// </summary>
		[WebMethod]
		public static TabletSubmenuPacket GetSubmenusNames()
		{
			TabletSubmenuPacket submenuNames;
			MPPFile currentMppFile = (MPPFile) HttpContext.Current.Session["mppFile"];
			if (currentMppFile != null)
			{
				if (currentMppFile.ActiveViewData.ItemsType == ClassType.Task)
					submenuNames = new TabletSubmenuPacket(TabletSubmenuPacket.CalledFrom.TaskForm_ResourceForm);	
				else
					submenuNames = new TabletSubmenuPacket(TabletSubmenuPacket.CalledFrom.AssignmentForm);
			}
			else
			{
				submenuNames = new TabletSubmenuPacket(TabletSubmenuPacket.CalledFrom.TaskForm_ResourceForm);	
			}
			return (submenuNames);
		}

		/// <summary>
		/// Returns the string "true" or "false", not a bool. It is "true" only for the Gantt, task
		/// usage, team planner, calendar and resource usage screen types.
		/// </summary>
		[WebMethod]
		public static string GetTaskResourceInfoName(string viewName)
		{
			Lang lang = Utils.LoadLanguage();
			MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);   
			ViewData view = mppFile.Views[viewName];

			switch (view.ScreenType)
			{
				case ScreenTypes.Gantt:
				case ScreenTypes.TaskUsage:
				case ScreenTypes.TeamPlanner:
				case ScreenTypes.Calendar:
				case ScreenTypes.ResourceUsage:
					return "true";
				default:
					return "false";
			}
		}

		[WebMethod]
		public static TabletProjectMenuItemsPacket GetProjectMenuItems(string currentViewName)
		{
			TabletProjectMenuItemsPacket menuItems = new TabletProjectMenuItemsPacket(currentViewName);
			return menuItems;
		}

		#endregion

		/// <summary>
		/// Drops the first 22 characters of imageData, HTML-decodes the rest and stores the
		/// Base64-decoded bytes in session under "image", replacing any earlier image. Input
		/// shorter than 22 characters, or input that is not valid Base64, throws.
		/// </summary>
		[WebMethod]
		public static void UploadImage(string imageData)
		{
			string imageSrc = HttpUtility.HtmlDecode(imageData.Substring(22));
			byte[] image = Convert.FromBase64String(imageSrc);
			HttpContext.Current.Session["image"] = image;
		}

		[WebMethod]
		public static string GetTranslatedValueForKey(string keyName)
		{
			return Views.GetTranslatedValueForKey(keyName);
		}
	}
}
