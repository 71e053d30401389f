/*
 * Serves the AJAX calls of the timeline view and a few related page calls. GetTaskbarsTimeline
 * turns the active view's task list into rows and absolutely positioned HTML for bars and
 * milestones. AddSelectedTasksToTimeline replaces that same AllTasks list with the tasks the user
 * picked. The remaining methods return dialog data, cloud picker labels, a cloud sign-out endpoint
 * or a translated string. Each method opens the project again through Utils and loads the language
 * again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Velvario.MPPPCL.Mpp;                            //  MPP file classes
using Velvario.MPPPCL;
using Velvario.Web.Print;
using Velvario.MPPPCL.CloudStorage;
using Velvario.PrintEngine;

namespace Velvario.Web
{
	public partial class Views : System.Web.UI.Page
	{
		protected string jsTrialMessage = "";
		/// <summary>
		/// The page title and header both start as the global product name.
		/// </summary>
		protected string PageTitle = Global.ProductName;
		protected string PageHeader = Global.ProductName;

		[System.Web.Services.WebMethod]
		public static Velvario.Web.AJAX.TimelineBarsPacket GetTaskbarsTimeline()
		{
			Velvario.Web.AJAX.TimelineBarsPacket returnValue = new Velvario.Web.AJAX.TimelineBarsPacket();
			try
			{
				Velvario.MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
				Velvario.MPPPCL.Mpp.MPPFile mpp = Utils.OpenMppFile("", "", lang);
				ViewData view = mpp.ActiveViewData;
				Timescale timescale = view.Timescale;

				//  Get all tasks shown on the timeline
				Velvario.MPPPCL.Support.Collections.ArrayList tasks = view.AllTasks;

				//  Get scale step in points
				float step_size = Velvario.Web.Print.Gantt_Chart.GanttUnit.GetStep(
					timescale.BottomTier.Units,
					timescale.Size,
					timescale.BottomTier.Count,
					(timescale.BottomTier.Units == timescale.MiddleTier.Units) && (timescale.BottomTier.Count == timescale.MiddleTier.Count),
					100);

				DateTime projectStart = mpp.ProjectHeader.StartDate;
				// chartStart is the project start snapped to the timescale. The gap between
				// chartStart and the project start shifts every bar to the right.
				DateTime chartStart = Utils.CorrectStartDate(projectStart, view.Timescale);
				// Task start and finish offsets are counted in days from the project start cut to
				// midnight.
				DateTime startDay = new DateTime(projectStart.Year, projectStart.Month, projectStart.Day);

				returnValue.AddTasksLabel = lang.ValueForKey("kTimeline_AddTasksLabel");
				// Each date is shown as the abbreviated day name and then the short date, both in
				// the current culture.
				returnValue.StartText = mpp.ProjectHeader.StartDate.Date.ToString("ddd") + " " + mpp.ProjectHeader.StartDate.Date.ToShortDateString();
				returnValue.FinishText = mpp.ProjectHeader.FinishDate.Date.ToString("ddd") + " " + mpp.ProjectHeader.FinishDate.Date.ToShortDateString();
				returnValue.StartLabel = lang.ValueForKey("kTaskFieldColumn_Start");
				returnValue.FinishLabel = lang.ValueForKey("kTaskFieldColumn_Finish");

				// With no tasks the packet still reports one row and sets DisplaysLabel, so the
				// client has room to show the add-tasks label.
				if (tasks == null || tasks.Count == 0)
				{
					returnValue.Rows = 1;
					returnValue.DisplaysLabel = true;
				}
				else
				{
					List<Task> plotTasks = new List<Task>();
					List<Task> sortTasks = new List<Task>();
					int maxRow = 1;
					foreach (Task t in tasks)
					{
						// Every row is reset to 1 before layout, so a row left on the task object
						// by an earlier call does not carry over.
						t.TimelineRow = 1;
						sortTasks.Add(t);
					}
					// Rows are handed out in the order CompareTasks gives. That order decides
					// which of two overlapping tasks keeps the lower row.
					sortTasks.Sort(Velvario.Web.AJAX.TimelineBarsPacket.CompareTasks);
					sortTasks.Sort(Velvario.Web.AJAX.TimelineBarsPacket.CompareTasks);

					foreach (Task t in sortTasks)
					{
						// The task is checked in one pass against the tasks already placed. An
						// overlapping non-milestone at or below the task's row moves it one row
						// below. Example with day numbers: A 1–5 gets row 1 and B 3–7 overlaps it,
						// so B gets row 2. C 6–8 does not overlap A but overlaps B, so C gets row
						// 3. Milestones always keep row 1.
						foreach (Task v in plotTasks)
							if (!t.Milestone.Bool && !v.Milestone.Bool && t.Finish.Date > v.Start.Date && t.Start.Date < v.Finish.Date && v.TimelineRow >= t.TimelineRow)
								t.TimelineRow = v.TimelineRow + 1;
						plotTasks.Add(t);
						if (t.TimelineRow > maxRow)
							maxRow = t.TimelineRow;
					}

					// Rows is one more than the lowest bar row, and milestones are drawn on that
					// extra row. Example: bars on rows 1 and 2 give Rows 3.
					returnValue.Rows = ++maxRow;

					foreach (Task t in plotTasks)
					{
						//  Calculate location of task bar
						double t_Start = (t.Start.Date - startDay).TotalDays;
						double t_Finish = (t.Finish.Date - startDay).TotalDays;
						int task_Left;
						int task_Width;
						// For day or coarser tiers, each end is whole days times step_size plus
						// (fraction of the day minus 1/3) times 24/9 of a step. A fraction of 1/3
						// adds nothing and 17/24 adds a full step. Left and right both start from
						// the same chart offset, so the width is right minus left.
						if (timescale.BottomTier.Units >= TimeUnit.Days)
						{
							task_Left = (int)(Math.Floor(projectStart.Subtract(chartStart).TotalDays) * step_size);
							int task_Right = task_Left;
							task_Left += (int)(Math.Floor(t_Start) * step_size);
							task_Left += (int)(step_size * (t_Start - Math.Floor(t_Start) - (1.0 / 3.0)) * 24.0 / 9.0);
							task_Right += (int)(Math.Floor(t_Finish) * step_size);
							task_Right += (int)(step_size * (t_Finish - Math.Floor(t_Finish) - (1.0 / 3.0)) * 24.0 / 9.0);
							task_Width = task_Right - task_Left;
						}
						else
						{
							// For tiers finer than days the fractional day offset is scaled
							// directly. A finish before the start gives a width clamped to 0.
							DateTime startTop = new DateTime(projectStart.Year, projectStart.Month, projectStart.Day, 0, 0, 0);
							task_Left = (int)(startTop.Subtract(chartStart).TotalDays * step_size);
							task_Left += (int)(t_Start * step_size);
							task_Width = (int)(t.Finish.Date.Subtract(t.Start.Date).TotalDays * step_size);
							if (task_Width < 0)
								task_Width = 0;
						}

						//  Get task style
						TextStyleEx style = null;
						// These defaults apply when the task has no text style for this view.
						System.Drawing.Color color = System.Drawing.Color.FromArgb(255, 0xDF, 0xEB, 0xF7);
						System.Drawing.Color text_color = System.Drawing.Color.Black;
						string fontName = "Arial";
						bool italic = false;
						bool bold = false;
						bool underline = false;

						if (!t.Milestone.Bool)
						{
							// Only the first text style stored under the active view's name is
							// read. If that entry is not a TextStyleEx, the defaults stay.
							if (t.Styles != null && t.Styles[view.Name] != null && ((Format)t.Styles[view.Name]).HasTextStyles)
								foreach (System.Collections.Generic.KeyValuePair<object, object> textStyle in (System.Collections.Generic.Dictionary<object, object>)((Format)t.Styles[view.Name]).TextStyles)
								{
									style = textStyle.Value as Velvario.MPPPCL.Mpp.TextStyleEx;
									break;
								}
							if (style != null)
							{
								System.Drawing.Color c = System.Drawing.Color.FromArgb(style.backColor);
								// The back and text colours are darkened by 20 per channel, with a
								// floor of 0. Example: (10, 100, 255) becomes (0, 80, 235).
								color = System.Drawing.Color.FromArgb(c.R < 20 ? 0 : c.R - 20, c.G < 20 ? 0 : c.G - 20, c.B < 20 ? 0 : c.B - 20);
								c = System.Drawing.Color.FromArgb(style.color);
								text_color = System.Drawing.Color.FromArgb(c.R < 20 ? 0 : c.R - 20, c.G < 20 ? 0 : c.G - 20, c.B < 20 ? 0 : c.B - 20);
								fontName = (!string.IsNullOrEmpty(style.FontName)) ? style.FontName : fontName;
								italic = style.Italic;
								bold = style.Bold;
								underline = style.Underline;
							}
						}

						//  Create task's info tooltip text
						StringBuilder sb = new StringBuilder();
						// If formatting a field throws, the tooltip keeps whatever text was
						// already appended. Milestones get only the name and the start.
						try
						{
							sb.Append(System.Web.HttpUtility.HtmlEncode(t.Name));
							sb.Append("\n\n");
							sb.Append("Task Start: ");
							sb.Append(t.Start);
							if (!t.Milestone.Bool)
							{
								sb.Append("\n");
								sb.Append("Task Finish: ");
								sb.Append(t.Finish);
								sb.Append("\n");
								sb.Append("Duration: ");
								sb.Append(t.Duration);
								sb.Append("\n");
								sb.Append("% Complete: ");
								sb.Append(t.PercentComplete.Percent.ToString());
								sb.Append("%");
							}
						}
						catch (Exception)
						{
						}
						string toolTip = sb.ToString();

						//  Form a task's name
						string taskDates = "  " + t.Start.Date.ToString("ddd") + " " + t.Start.Date.ToShortDateString();
						// A milestone shows only its start date.
						if (!t.Milestone.Bool)
							taskDates += " - " + t.Finish.Date.ToString("ddd") + " " + t.Finish.Date.ToShortDateString();
						// Names and dates both start with two spaces.
						string taskName = "  " + t.Name;

						//  Create new TimelineBar structure
						Velvario.Web.AJAX.TimelineBar timelineBar = new Velvario.Web.AJAX.TimelineBar(t.UniqueID, t.TimelineRow, taskName, taskDates, null);
						returnValue.TimelineBars.Add(timelineBar);

						if (!t.Milestone.Bool)
						{
							//  Form task bar HTML
							sb = new StringBuilder();
							// The outer div clips the bar at 35px, the same as the row pitch. The
							// top is (row − 1) × 35, so row 3 sits at 70px.
							sb.Append("<div style='max-height:35px; overflow:hidden;'>");
							sb.Append("<div id='");
							sb.Append(t.UniqueID + "TimelineBar");
							sb.Append("'");
							sb.Append("class='TimelineBar'");
							sb.Append("title='" + toolTip + "'");
							sb.Append("style='background-color:" + System.Drawing.ColorTranslator.ToHtml(color) + ";");
							if (italic)
								sb.Append("font-style:italic;");
							if (underline)
								sb.Append("text-decoration:underline;");
							sb.Append("font-family:&#39;" + HttpUtility.HtmlEncode(fontName) + "&#39;;");
							sb.Append("color:" + System.Drawing.ColorTranslator.ToHtml(text_color) + ";");
							sb.Append("width:" + task_Width + "px;");
							sb.Append("left:" + task_Left + "px;");
							sb.Append("top:" + (t.TimelineRow - 1) * 35 + "px;'>");
							sb.Append("<div class='TimelineBarFirstLine' style='width:" + (task_Width - 4) + "px;");
							sb.Append("height:18px; overflow:hidden;");
							// The name line is bold when no style was found or the style is bold.
							// The dates line is bold only when the style is bold.
							if (style == null || bold)
								sb.Append("font-weight:bold;");
							sb.Append("text-decoration:inherit;");
							sb.Append("position:absolute;");
							sb.Append("left:3px; top:1px;'>");
							sb.Append(HttpUtility.HtmlEncode(timelineBar.TaskName));
							sb.Append("</div>");
							sb.Append("<div class='TimelineBarSecondLine' style='width:" + (task_Width - 4) + "px;");
							sb.Append("height:17px; overflow:hidden;");
							if (bold)
								sb.Append("font-weight:bold;");
							sb.Append("text-decoration:inherit;");
							sb.Append("position:absolute;");
							sb.Append("left:3px;");
							sb.Append("top:19px;'>");
							sb.Append(timelineBar.TaskDates);
							sb.Append("</div>");
							sb.Append("</div>");
							sb.Append("</div>");
							timelineBar.Html = sb.ToString();
						}
						else
						{
							//  Task object is a milestone								
							sb = new StringBuilder();
							// Milestone parts hang off the extra row's top and are shifted left of
							// task_Left. Example with Rows 3 (top 70): the diamond is at 63, the
							// rule at 78, the name at 110 and the date at 128.
							sb.Append("<img src='Images/TimelineMilestone.png' alt='diamond' style='height:14px; width:14px; z-index:90; overflow:hidden; position:absolute; left:" + (task_Left - 8) + "px; top:" + ((int)(returnValue.Rows - 1) * 35 - 7) + "px'/>");
							sb.Append("<hr width='1' size='30' style='position:absolute; left:" + (task_Left - 2) + "px; top:" + ((int)(returnValue.Rows - 1) * 35 + 8) + "px'>");
							sb.Append("<div id='" + t.UniqueID + "TimelineMilestoneName' class='TimelineMilestone' title='" + toolTip + "' style='height:18px;");
							sb.Append("left:" + (task_Left - 52) + "px; top:" + ((int)(returnValue.Rows - 1) * 35 + 40) + "px;'>");
							sb.Append(HttpUtility.HtmlEncode(timelineBar.TaskName));
							sb.Append("</div>");
							sb.Append("<div id='" + t.UniqueID + "TimelineMilestoneDate' class='TimelineMilestone' title='" + toolTip + "' style='height:17px;");
							sb.Append("left:" + (task_Left - 52) + "px; top:" + ((int)(returnValue.Rows - 1) * 35 + 58) + "px;'>");
							sb.Append(timelineBar.TaskDates);
							sb.Append("</div>");
							timelineBar.Html = sb.ToString();
						}
					}
				}
			}
			catch (Exception x)
			{
				// Any exception sets Error with its message. Fields filled before the failure stay
				// in the packet.
				returnValue.Error = true;
				returnValue.ErrorMessage = x.Message;
			}
			return returnValue;
		}

		[System.Web.Services.WebMethod]
		public static Velvario.Web.AJAX.AddTasksToTimelinePacket AddTasksToTimelineDialog()
		{
			Velvario.Web.AJAX.AddTasksToTimelinePacket returnValue = new Velvario.Web.AJAX.AddTasksToTimelinePacket();
			try
			{
				//  Create dialog's tree of nodes
				returnValue.CreateTasksTreeNode();
			}
			catch (Exception x)
			{
				returnValue.Error = true;
				returnValue.ErrorMessage = x.Message;
			}
			return returnValue;
		}

		[System.Web.Services.WebMethod]
		public static void AddSelectedTasksToTimeline(string idsString)
		{

			Velvario.MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
			Velvario.MPPPCL.Mpp.MPPFile mpp = Utils.OpenMppFile("", "", lang);
			ViewData view = mpp.ActiveViewData;
			// The view's list is replaced, not appended to. Example: "12#x#15" adds tasks 12 and
			// 15 if they are found and skips "x". An empty string adds nothing. This method has no
			// try/catch, so a null idsString throws to the caller.
			view.AllTasks = new Velvario.MPPPCL.Support.Collections.ArrayList();

			string[] ids = idsString.Split('#');
			int uniqueId;
			foreach (string s in ids)
			{
				bool ok = int.TryParse(s, out uniqueId);
				if (ok)
				{
					Task t = mpp.getTaskByID(uniqueId);
					if (t != null)
						view.AllTasks.Add(t);
				}
			}
		}

		[System.Web.Services.WebMethod]
		public static Velvario.Web.AJAX.CloudFilePickerPacket GetFilePickerLabels(string cloudService)
		{
			Velvario.Web.AJAX.CloudFilePickerPacket returnValue = new AJAX.CloudFilePickerPacket(cloudService);
			return returnValue;
		}

		[System.Web.Services.WebMethod]
		public static string SignOut(string cloudService)
		{
			DorvaTix.CloudStorageConsumer signInConsumer;
			// The service name is compared in lower case. OneDrive reads a fixed session key and
			// also clears it. Other services read "<lowercase name>Consumer", for example
			// "googledriveConsumer", and their entry is left in the session.
			if (cloudService.ToLower() == "onedrive")
			{
				signInConsumer = System.Web.HttpContext.Current.Session["CurrentOneDriveConsumer"] as DorvaTix.CloudStorageConsumer;
				System.Web.HttpContext.Current.Session["CurrentOneDriveConsumer"] = null;
			}
			else
				signInConsumer = System.Web.HttpContext.Current.Session[cloudService.ToLower() + "Consumer"] as DorvaTix.CloudStorageConsumer;
			// Nobody signed in to that service (an expired session, an unknown name): there is nothing to sign out of.
			string requestUriToSignOut = signInConsumer == null ? "" : signInConsumer.GetLogOutEndpoint();
			return requestUriToSignOut;
		}

		[System.Web.Services.WebMethod]
		public static string GetTranslatedValueForKey(string keyName)
		{
			Velvario.MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
			return Utils.LangValue(lang, keyName);
		}
	}
}
