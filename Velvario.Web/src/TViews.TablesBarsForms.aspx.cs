/*
 * Serves the AJAX calls of the project views page as static web methods, each answering one
 * browser request. These cover switching a view's table, filling the table picker dialog, changing
 * the theme, toggling outline rows, placing Gantt bars, drawing dependency links, building
 * resource allocation columns and returning calendar or form view packets. Most methods first load
 * the language through Utils.LoadLanguage and open the project through Utils.OpenMppFile, then
 * find the view by name in mppFile.Views and change or read those objects. GetTaskbars builds the
 * bar geometry for a whole view and GetTaskbar repeats it for one task, so a refreshed bar lands
 * where the full render put it. Most methods turn an exception into a packet with Error set, but
 * the collapse, taskbar, form and calendar methods let exceptions propagate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Text;
using System.Drawing;
using System.Collections.Generic;

using System.Data.SqlClient;

using Velvario.Web.View;
using Velvario.Web.Print.Gantt_Chart;
using Velvario.Web.Print;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;

using System.Web.Script.Serialization;
using EltaVo;
using WebService = System.Web.Services.WebService;
using ArrayList = Velvario.MPPPCL.Support.Collections.ArrayList;

namespace Velvario.Web
{
	public partial class TViews : System.Web.UI.Page
	{
        #region AJAX Methods
    /// <summary>
    /// Sets the view's table to the first table in the file whose name matches and whose resource
    /// flag matches the view's item type. If no table matches, the view is left unchanged and the
    /// packet still reports success. Only an exception sets Error, and it carries the exception
    /// message.
    /// </summary>
    [WebMethod]
    public static SuccessPacket SwitchToTable(string tableName, string viewName)
    {
      SuccessPacket packet = new SuccessPacket();
      try
      {
        Lang cultureInfo = Utils.LoadLanguage();
        MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
        // The view is looked up by its display name, so viewName has to match a key of
        // mppFile.Views exactly.
        ViewData currentView = mppFile.Views[viewName]; 
        Table table = null;

        // A resource view may only take a resource table, and a task view only a task table.
        // Because of this, a task table and a resource table with the same name never get mixed
        // up.
        bool flag = false;
        if (currentView.ItemsType == ClassType.Resource)
        {
          flag = true;
        }
        // The loop stops at the first match, so with duplicate names the earliest table in
        // mppFile.Tables wins.
        for (int i = 0; i < mppFile.Tables.Count; i++)
        {
          Table temp = (Table)mppFile.Tables[i];
          if (temp.Name == tableName && flag == temp.ResourceFlag)
          {
            table = temp;
            break;
          }
        }
        if (table != null)
        {
          currentView.Table = table;
        }
      }
      catch (Exception ex)
      {
        packet.Error = true;
        packet.ErrorMessage = ex.Message;
        return packet;
      }
      return packet;
    }

    /// <summary>
    /// Fills the table picker dialog with localized labels and two name lists, one of task tables
    /// and one of resource tables. In each list the table of the active view comes first.
    /// </summary>
    [WebMethod]
    public static InitMoreTablesDialog MoreTablesDialog(string viewName)
    {
      InitMoreTablesDialog packet = new InitMoreTablesDialog();
      try
      {
        Lang cultureInfo = Utils.LoadLanguage();
        MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
        ViewData currentView = mppFile.Views[viewName];
        // isResourceView tells the client which of the two lists applies to the view being edited.
        if (currentView.ItemsType == ClassType.Resource)
        {
          packet.isResourceView = true;
        }
        else
        {
          packet.isResourceView = false;
        }
        // Each label is looked up by its language key, so the dialog shows text in the user's
        // language.
        packet.Apply = Utils.LangValue(cultureInfo, "kApply");
        packet.Cancel = Utils.LangValue(cultureInfo, "kCancel");
        packet.Resource = Utils.LangValue(cultureInfo, "kFRMTableMore_Resource");
        packet.Tables = Utils.LangValue(cultureInfo, "kFRMTableMore_Tables");
        packet.Task = Utils.LangValue(cultureInfo, "kFRMTableMore_Task");
        packet.Title = Utils.LangValue(cultureInfo, "kTableMore");
        ArrayList tables = mppFile.Tables;
        ArrayList sortedTaskTables = new ArrayList();
        ArrayList sortedResourceTables = new ArrayList();
        // The selected table is taken from ActiveViewData, not from the view named by viewName, so
        // the highlighted entry follows the active view.
        string tableName = mppFile.ActiveViewData.Table.Name;
        for (int i = 0; i < tables.Count; i++ )
        {
          Table tempTable = (Table)tables[i];

          // The match is by name only. A task table and a resource table with that name both move
          // to the front of their own list, and both selected flags are then set.
          if (tempTable.Name.Equals(tableName))
          {
            if (tempTable.ResourceFlag)
            {
              // Inserting at index 0 puts the current table first. If several tables of one kind
              // share that name, the later ones end up ahead of the earlier ones.
              sortedResourceTables.Insert(0, tempTable.Name);
              packet.selectedResourceTable = true;
            }
            else
            {
              sortedTaskTables.Insert(0, tempTable.Name);
              packet.selectedTaskTable = true;
            }
          }
          else
          {
            // All other tables keep the order they have in mppFile.Tables within their own list.
            if (tempTable.ResourceFlag)
            {
              sortedResourceTables.Add(tempTable.Name);
            }
            else
            {
              sortedTaskTables.Add(tempTable.Name);
            }
          }
        }
        packet.ResourceTables = sortedResourceTables;
        packet.TaskTables = sortedTaskTables;
      }
      catch (Exception ex)
      {
        packet.Error = true;
        packet.ErrorMessage = ex.Message;
        return packet;
      }
      return packet;
    }

    /// <summary>
    /// Applies the named theme through Utils.LoadTheme. Any failure comes back to the client as an
    /// error packet and is not thrown.
    /// </summary>
    [WebMethod]
    public static SuccessPacket ChangeTheme(string themeName)
    {
      SuccessPacket packet = new SuccessPacket();

      try
      {
        Utils.LoadTheme(themeName);
      }
      catch (Exception ex)
      {
        packet.Error = true;
        packet.ErrorMessage = ex.Message;
        return packet;
      }
      return packet;
    }
        /// <summary>
        /// Toggles a summary task in a Gantt grid and returns, in ErrorMessage, the rows the client
        /// must show or hide. Even on success this field carries data rather than an error.
        /// </summary>
        [WebMethod]
    public static Packet GridRowCollapse(int id, string viewName)
    {
      Lang cultureInfo = Utils.LoadLanguage();
      MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
      ViewData currentView = mppFile.Views[viewName];

      // Collapsing only makes sense when the outline order is kept. A view sorted without it gets
      // an error packet, and the task is not changed.
      if (!currentView.Sort.KeepOutlineStructure)
      {
        return new Packet { Error = true, ErrorMessage = "Tasks can't be collapsed or expanded while the view is sorted without keeping the outline structure." };
      }

      // When no task has this unique id, the method falls through to the "Cannot find task"
      // packet.
      Task task = mppFile.getTaskByUniqueID(id);
      string rreferincette;

      if (task != null)
      {
        rreferincette = "";
        // For a summary task the list holds the unique ids of its children, each followed by a
        // colon. The trailing colon is then removed. For example, children 5 and 6, where 6 is
        // expanded and has child 7, give "5:6:7:" and then "5:6:7".
        if (task.Summary.Bool)
        {
          // The list is built before Collapsed is flipped, and it reads the children's own flags.
          // Because of that the same ids come back whether the summary is being opened or closed.
          rreferincette = CreateToggleList(task, rreferincette);
          if (rreferincette.Length > 0)
          {
            rreferincette = rreferincette.Remove(rreferincette.Length - 1);
          }
          // The toggle happens only for summary tasks. A plain task returns an empty list and
          // keeps its state.
          task.Collapsed = !task.Collapsed;
        }
        else if (task.IsSubproject)
        {
          // A subproject row returns "Sub:", its unique id, a colon, and the file name after the
          // last backslash of the path. For example, "plans\child.mpp" for uid 12 gives
          // "Sub:12:child.mpp". A path with no backslash gives LastIndexOf -1, so Substring(0)
          // keeps the whole path.
          rreferincette = string.Format("Sub:{0}:", task.UniqueID);
          rreferincette += task.SubPrjInfo.SubProjectPath.Substring(task.SubPrjInfo.SubProjectPath.LastIndexOf("\\") + 1);
        }
        return new Packet() { Error = false, ErrorMessage = rreferincette };
      }
      return new Packet { Error = true, ErrorMessage = string.Format("Cannot find task with id: {0}.", id) };
    }
		
		//Returns the children task uid's of a task for quickly collapsing and expanding
		private static string CreateToggleList(Task task, string cList)
		{
			// Walks the children depth first, adding each child's unique id with a colon after it.
			// It only descends into children that are not collapsed, so the rows under a collapsed
			// child, which are already hidden, are left out.
			foreach (Task child in task.ChildTasks)
			{
				cList = cList + child.UniqueID + ":";
				if (!child.Collapsed)
				{
					cList = CreateToggleList(child, cList);
				}
			}
			return cList;
		}

    /// <summary>
    /// Flips the Collapsed flag of the resource with the given unique id. Unlike the task toggles,
    /// there is no sort check, and no list of rows is returned.
    /// </summary>
    [WebMethod]
    public static Packet TeamPlannerRowCollpase(int id, string viewName)
    {
      Lang cultureInfo = Utils.LoadLanguage();
      MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
      ViewData currentView = mppFile.Views[viewName];

      Resource resource = mppFile.getResourceByUniqueID(id);
      if (resource != null)
      {
        resource.Collapsed = !resource.Collapsed;
        return new Packet { Error = false };
      }
      return new Packet { Error = true, ErrorMessage = string.Format("Cannot find resource with id: {0}.", id) };
    }

    /// <summary>
    /// Toggles the Collapsed flag of a task for the network diagram. It is refused, as in
    /// GridRowCollapse, when the view is sorted without keeping the outline structure.
    /// </summary>
    [WebMethod]
    public static Packet NetworkDiagramCollapse(int id, string viewName)
    {
      Lang cultureInfo = Utils.LoadLanguage();
      MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
      ViewData currentView = mppFile.Views[viewName];

      if(!currentView.Sort.KeepOutlineStructure)
      {
        return new Packet { Error = true, ErrorMessage = "Tasks can't be collapsed or expanded while the view is sorted without keeping the outline structure." };
      }

      Task task = mppFile.getTaskByUniqueID(id);

      if (task != null)
      {
        // Any task with this unique id is flipped, summary or not, and the default Packet goes
        // back with no row list.
        task.Collapsed = !task.Collapsed;
        return new Packet();
      }
      return new Packet { Error = true, ErrorMessage = string.Format("Cannot find task with id: {0}.", id) };
    }

    /// <summary>
    /// Works out the geometry of one task's bar so the client can redraw just that bar. The result
    /// is its pixel width, height, left offset, draw offset, row count, tooltip and bar text. A
    /// missing or null task returns an empty TaskbarPacket.
    /// </summary>
    [WebMethod]
    public static TaskbarPacket GetTaskbar(string viewname, int taskId)
    {
      Lang cultureInfo = Utils.LoadLanguage();
      MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
      ViewData currentView = mppFile.Views[viewname];
      Timescale timescale = currentView.Timescale;
      Task task = mppFile.getTaskByUniqueID(taskId);
      if (task == null || task.IsNull)
      {
        return new TaskbarPacket();
      }
      // pixelsPerDay depends on the bottom tier's unit and count and on the timescale size. The
      // boolean argument tells GanttUnit whether the bottom and middle tiers use the same unit and
      // count.
      float pixelsPerDay = GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
      float pixelsPerSmallest = Math.Min(pixelsPerDay, (float)GanttUnit.GetUnitSize(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100, false, -1));
      DateTime viewStartDate = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, currentView.Timescale);

      int leftOffsetInPixels = 0;
      int barWidth = 0;
      int taskbarLocation = 0;
      string barText = "";
      // A task that wraps to several rows in this view gets a taller bar. With 2 rows the height
      // is 2 × 21 = 42 pixels.
      int rows = Utils.NumberOfRowsForTaskForView(task, currentView);
      int rowHeight = 21;
      int barHeight = rows * rowHeight;

      DateTime start = mppFile.ProjectHeader.StartDate;

      // The task's Standard style is used only when this view is the file's default view. In any
      // other view standard is 0, and the measured path below is taken.
      int standard = mppFile.DefaultViewName == currentView.Name ? task.Standard : 0;

      if (standard > 0)
      {
        barText = "";
        TimeSpan difference = start.Subtract(viewStartDate);
        // The offset is the number of whole days from the view start to the project start, plus
        // the whole days of Metrics.Start, times pixelsPerDay. For example, with 20 px/day, 3 days
        // and Metrics.Start 2.4: 3 × 20 − 33 = 27, then 27 + 2 × 20 = 67.
        leftOffsetInPixels = (int)(Math.Floor(difference.TotalDays) * pixelsPerDay) - 33;
        leftOffsetInPixels += (int)(Math.Floor(task.Metrics.Start) * pixelsPerDay);
        // The width rounds the span up to whole days. With Metrics.Start 2.4 and Metrics.Finish
        // 5.1, the span 2.7 becomes 3, so the width is 3 × 20 − 10 = 50.
        barWidth = (int)(Math.Ceiling(task.Metrics.Finish - task.Metrics.Start) * pixelsPerDay) - 10;
        if (standard == 2)
        {
          // A DateFormatType of 255 falls back to the file's default date format, and any other
          // value is used as given.
          int formatType = currentView.GLayout.DateFormatType == 255 ? mppFile.OptionsViewDate.Default : currentView.GLayout.DateFormatType;
          barText = task.Finish.ToString(formatType);
        }
        if (standard >= 3)
        {
          // For standard 3 and above the text is the task's resource names. Standard 1 keeps an
          // empty text.
          barText = task.ResourceNames.ToString();
        }
      }
      else
      {
        const int leftBarTextDistanceThreshold = 30;
        const int rightBarTextDistanceThreshold = 50;
        const int viewDateRange = 7;
        // A 1×1 bitmap exists only to give ComputeBarTextLength a Graphics object to measure text
        // with. Both are disposed right after the call.
        Bitmap bitmap = new Bitmap(1, 1);
        Graphics graphics = Graphics.FromImage(bitmap);

        DateTime startDateWithoutText = (DateTime)task.Start;
        DateTime endDateWithoutText = (DateTime)task.Finish;
        // Both lengths are set to -1 before ComputeBarTextLength runs. The values it leaves on the
        // task then stretch the bar's span to the left and to the right.
        task.LeftBarTextLength = task.RightBarTextLength = -1;
        DrawTask.ComputeBarTextLength(task, mppFile, graphics, new SizeF(pixelsPerDay, (float)currentView.GLayout.BarHeight), mppFile.OptionsViewDate.Default, currentView.Name, true, cultureInfo, new Point(100, 100), null);
        graphics.Dispose();
        bitmap.Dispose();
        // The bar is placed as GetTaskbars places it, so a refreshed bar stays where the full render drew it.
        if (currentView.GLayout.RoundBars && (int)currentView.Timescale.BottomTier.Units >= 2 && !(startDateWithoutText == endDateWithoutText))
        {
          // Snapping to midnight applies to ordinary bars and to summaries, but not to plain
          // milestones.
          if (!task.Milestone.Bool || task.Summary.Bool)
          {
            // A start at the default start hour, or one hour before it, with the same minutes
            // qualifies. For example, with a default start of 08:00, a task starting at 08:00 or
            // 07:00 moves back to 00:00 of that day.
            if (startDateWithoutText.Hour == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour || startDateWithoutText.Hour == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour - 1)
            {
              if (startDateWithoutText.Minute == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
              {
                startDateWithoutText = startDateWithoutText.AddHours(-1 * startDateWithoutText.Hour);
              }
            }
          }
        }
        // A milestone's span starts at its finish, so the space reserved for text is measured
        // around that single point.
        if (task.Milestone.Bool)
        {
          startDateWithoutText = endDateWithoutText;
        }
        // The start moves back by the left text gap of 30 plus the measured left text, converted
        // from pixels to days. With 20 px/day and a left text of 50, it moves (30 + 50) / 20 = 4
        // days earlier.
        startDateWithoutText = startDateWithoutText.AddDays(-(leftBarTextDistanceThreshold + task.LeftBarTextLength) / pixelsPerDay);
        // The span never starts before the view start, so the left offset below cannot go negative
        // because of text.
        if (viewStartDate > startDateWithoutText)
        {
          startDateWithoutText = viewStartDate;
        }
        // The finish moves forward by 50 plus the right text length, in days. The float cast keeps
        // fractional days in the result.
        endDateWithoutText = endDateWithoutText.AddDays((float)(rightBarTextDistanceThreshold + task.RightBarTextLength) / pixelsPerDay);
        barWidth = Utils.GetDistanceInPixels(startDateWithoutText, endDateWithoutText, pixelsPerDay);
        // Each started week adds one extra day's width, up to 7 weeks. A 10 day span gives 10 / 7
        // + 1 = 2 weeks, so the width grows by 2 × pixelsPerDay + 1.
        int weeks = (endDateWithoutText - startDateWithoutText).Days / 7 + 1;
        if (weeks > viewDateRange)
        {
          weeks = viewDateRange;
        }
        barWidth = Convert.ToInt32((float)barWidth + (pixelsPerDay * weeks) + 1);
        // The left offset is measured from the view start, but the draw offset below is measured
        // from project start midnight. The two can therefore differ when the view starts earlier.
        leftOffsetInPixels = Utils.GetDistanceInPixels(viewStartDate, startDateWithoutText, pixelsPerDay) - 5;

        // As in GetTaskbars, this offset is measured from midnight of the project start day.
        taskbarLocation = (int)((startDateWithoutText - start.AddHours(-1 * start.Hour)).TotalDays * pixelsPerDay);
      }
      // Only the task name is HTML-encoded. The start, duration and finish are appended as their
      // own ToString output, and line breaks separate the fields.
      StringBuilder toolTip = new StringBuilder("");
      toolTip.Append(" ");
      toolTip.Append(HttpUtility.HtmlEncode(task.Name));
      toolTip.Append("\n Start: ");
      toolTip.Append(task.Start.ToString());
      toolTip.Append(" Duration: ");
      toolTip.Append(task.Duration.ToString());
      toolTip.Append("\n Finish: ");
      toolTip.Append(task.Finish.ToString());
      return new TaskbarPacket
      {
        ViewName = viewname,
        TaskId = taskId,
        Width = barWidth,
        Height = barHeight,
        Offset = leftOffsetInPixels,
        DrawOffset = taskbarLocation,
        Rows = rows,
        RowHeight = rowHeight,
        Tooltip = toolTip.ToString(),
        Text = barText,
        Standard = standard
      };
    }
    /// <summary>
    /// Builds one HTML table row per item of the view, with a bar image in each. The images of
    /// non-standard bars are requested from DrawTaskbarHandler.ashx, with the geometry GetTaskbar
    /// also computes. The rows are returned as one concatenated string.
    /// </summary>
    [WebMethod]
    public static string GetTaskbars(string viewname)
    {
      // All rows are appended to this single builder. The caller gets every row in view order,
      // with no wrapping table element.
      StringBuilder rreferincetteSB = new StringBuilder();

      Lang cultureInfo = Utils.LoadLanguage();
      MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
      ViewData currentView = mppFile.Views[viewname];
      Timescale timescale = currentView.Timescale;

      float pixelsPerDay = GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
      float pixelsPerSmallest = Math.Min(pixelsPerDay, (float)GanttUnit.GetUnitSize(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100, false, -1));
      DateTime viewStartDate = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, currentView.Timescale);

      DateTime start = mppFile.ProjectHeader.StartDate;

      // Midnight of the project start day. The draw offset is measured from here.
      DateTime startDate = start.AddHours(-1 * mppFile.ProjectHeader.StartDate.Hour);
      // These hold values carried between loop passes. Every pass on the measured path overwrites
      // width, offsets and rows before using them.
      int leftOffsetInPixels = 0;
      int barWidth = 0;
      int taskbarLocation = 0;
      string barText = "";
      int rows = 1;
      int rowHeight = 21;
      int barHeight = rows * rowHeight;
      int standard = 0;

      // Utils.GetViewItems gives the items in display order, so the rows line up with the grid
      // rows beside the chart.
      object[] viewItems = Utils.GetViewItems(currentView.Name);
      foreach (Task each in viewItems)
      {
        // Each row's height is the task's row count times 21, so wrapped tasks stay level with
        // their grid rows.
        rows = Utils.NumberOfRowsForTaskForView(each, currentView);
        barHeight = rows * rowHeight;
        // The "idr" plus unique id class lets the client find a task's row, as the collapse
        // methods need when they return unique ids to show or hide.
        rreferincetteSB.Append("<tr class='");
        rreferincetteSB.Append("idr");
        rreferincetteSB.Append(each.UniqueID);
        rreferincetteSB.Append(" GanttRow' "); //I changed it to global because it is not in the table class so we can't set just
        rreferincetteSB.Append("style='height:");//1 cell in the <tr> to the taskbar height. So I set the height for the entire row here.
        rreferincetteSB.Append(barHeight);
        rreferincetteSB.Append("px ");
        // Hidden tasks still get a row, kept with display:none so row positions stay stable when
        // they are expanded later.
        if (each.IsHidden)
        {
          rreferincetteSB.Append(";display:none");
        }
        rreferincetteSB.Append(" ' ");
        // Double-clicking a row calls the client function ShowTaskPropertiesDialog with the task's
        // unique id.
        rreferincetteSB.Append("ondblclick='ShowTaskPropertiesDialog(");
        rreferincetteSB.Append(each.UniqueID);
        rreferincetteSB.Append(")'>");

        rreferincetteSB.Append("<td class='GanttRow' >");

        // A blank item gets a transparent placeholder image, so the row keeps its height and the
        // rows below stay aligned.
        if (each == null || each.IsNull)
        {
          rreferincetteSB.Append("<img class='GanttRow' src='Images/pix.gif' />");
          rreferincetteSB.Append("</td></tr>");
          continue;
        }
        if (standard > 0)
        {
          barText = "";
          TimeSpan difference = startDate.Subtract(viewStartDate);
          leftOffsetInPixels = (int)(Math.Floor(difference.TotalDays) * pixelsPerDay) - 33;
          leftOffsetInPixels += (int)(Math.Floor(each.Metrics.Start) * pixelsPerDay);
          barWidth = (int)(Math.Ceiling(each.Metrics.Finish - each.Metrics.Start) * pixelsPerDay) - 10;
          if (standard == 2)
          {
            int formatType = currentView.GLayout.DateFormatType == 255 ? mppFile.OptionsViewDate.Default : currentView.GLayout.DateFormatType;
            barText = each.Finish.ToString(formatType);
          }
          if (standard >= 3)
          {
            barText = each.ResourceNames.ToString();
          }
          if (standard != 2)
          {
            rreferincetteSB.Append("<img ");
            rreferincetteSB.Append("src='");
            rreferincetteSB.Append("Images/StandardBars/");
            rreferincetteSB.Append(standard);
            rreferincetteSB.Append("s.gif");
            rreferincetteSB.Append("' ");
            rreferincetteSB.Append("style='");
            rreferincetteSB.Append("position:relative;");
            rreferincetteSB.Append("left:");
            rreferincetteSB.Append(leftOffsetInPixels);
            rreferincetteSB.Append(";");
            rreferincetteSB.Append("' ");
            rreferincetteSB.Append(" />");
          }
          if (barWidth <= 0)
          {
            barWidth = 1;
          }
          rreferincetteSB.Append("<img ");
          rreferincetteSB.Append("src='");
          rreferincetteSB.Append("Images/StandardBars/");
          rreferincetteSB.Append(standard);
          rreferincetteSB.Append(".gif");
          rreferincetteSB.Append("' ");
          rreferincetteSB.Append("style='");
          rreferincetteSB.Append("position:relative;");
          rreferincetteSB.Append("left:");
          rreferincetteSB.Append(leftOffsetInPixels);
          rreferincetteSB.Append(";");
          if (standard != 2)
          {
            rreferincetteSB.Append("width:");
            rreferincetteSB.Append(barWidth);
            rreferincetteSB.Append(";");
          }
          rreferincetteSB.Append("height:21px;");
          rreferincetteSB.Append("' ");
          rreferincetteSB.Append("alt='");
          rreferincetteSB.Append("task");
          rreferincetteSB.Append(each.UniqueID);
          rreferincetteSB.Append("' ");
          rreferincetteSB.Append("title='");
					rreferincetteSB.Append(" ");
					rreferincetteSB.Append(HttpUtility.HtmlEncode(each.Name));
          rreferincetteSB.Append("\n Start: ");
          rreferincetteSB.Append(each.Start.ToString());
          rreferincetteSB.Append(" Duration: ");
          rreferincetteSB.Append(each.Duration.ToString());
          rreferincetteSB.Append("\n Finish: ");
          rreferincetteSB.Append(each.Finish.ToString());
          rreferincetteSB.Append("' ");
          rreferincetteSB.Append(" />");
          if (standard != 2)
          {
            rreferincetteSB.Append("<img ");
            rreferincetteSB.Append("src='");
            rreferincetteSB.Append("Images/StandardBars/");
            rreferincetteSB.Append(standard);
            rreferincetteSB.Append("e.gif");
            rreferincetteSB.Append("' ");
            rreferincetteSB.Append("style='");
            rreferincetteSB.Append("position:relative;");
            rreferincetteSB.Append("left:");
            rreferincetteSB.Append(leftOffsetInPixels);
            rreferincetteSB.Append(";");
            rreferincetteSB.Append("' ");
            rreferincetteSB.Append(" />");
          }
          if (barText != String.Empty)
          {
            rreferincetteSB.Append("<span ");
            rreferincetteSB.Append("style='");
            rreferincetteSB.Append("position:relative;");
            rreferincetteSB.Append("left:");
            rreferincetteSB.Append(leftOffsetInPixels);
            rreferincetteSB.Append(";");
            rreferincetteSB.Append("top:-10px;");
            rreferincetteSB.Append("font-weight:bold;");
            rreferincetteSB.Append("'>");
            rreferincetteSB.Append(barText);
            rreferincetteSB.Append("</span>");
          }
          rreferincetteSB.Append("</td></tr>");
        }
        else
        {
          const int leftBarTextDistanceThreshold = 30;
          const int rightBarTextDistanceThreshold = 50;
          const int viewDateRange = 7;
          // The bitmap and Graphics are made for each task and disposed right after measuring, so
          // no drawing resources outlive one pass.
          Bitmap bitmap = new Bitmap(1, 1);
          Graphics graphics = Graphics.FromImage(bitmap);

          each.LeftBarTextLength = each.RightBarTextLength = -1; // Used to mark as uncomputed.
          DrawTask.ComputeBarTextLength(each, mppFile, graphics, new SizeF(pixelsPerDay, (float)currentView.GLayout.BarHeight), mppFile.OptionsViewDate.Default, currentView.Name, true, cultureInfo, new Point(100, 100), null);
          graphics.Dispose();
          bitmap.Dispose();
          DateTime startDateWithoutText = (DateTime)each.Start;
          DateTime endDateWithoutText = (DateTime)each.Finish;

          // The rounding, milestone, text padding and week steps below match GetTaskbar step for
          // step. Changing one without the other makes single-bar refreshes drift from the full
          // render.
          if (currentView.GLayout.RoundBars && (int)currentView.Timescale.BottomTier.Units >= 2 && !(startDateWithoutText == endDateWithoutText))
          {
            if (!each.Milestone.Bool || each.Summary.Bool)
            {
              if (startDateWithoutText.Hour == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour || startDateWithoutText.Hour == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour - 1)
              {
                if (startDateWithoutText.Minute == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                {
                  startDateWithoutText = startDateWithoutText.AddHours(-1 * startDateWithoutText.Hour);
                }
              }
            }
          }
          if (each.Milestone.Bool)
          {
            startDateWithoutText = endDateWithoutText;
          }
          // As in GetTaskbar, the start moves back by (30 + left text length) / pixelsPerDay days
          // and is then held at the view start.
          startDateWithoutText = startDateWithoutText.AddDays(-(leftBarTextDistanceThreshold + each.LeftBarTextLength) / pixelsPerDay);
          if (viewStartDate > startDateWithoutText)
          {
            startDateWithoutText = viewStartDate;
          }
          endDateWithoutText = endDateWithoutText.AddDays((float)(rightBarTextDistanceThreshold + each.RightBarTextLength) / pixelsPerDay);
          barWidth = Utils.GetDistanceInPixels(startDateWithoutText, endDateWithoutText, pixelsPerDay);
          // As in GetTaskbar, one extra day's width is added per started week, capped at
          // viewDateRange, which is 7.
          int weeks = (endDateWithoutText - startDateWithoutText).Days / 7 + 1;
          if (weeks > viewDateRange)
          {
            weeks = viewDateRange;
          }
          barWidth = Convert.ToInt32((float)barWidth + (pixelsPerDay * weeks) + 1);
          leftOffsetInPixels = Utils.GetDistanceInPixels(viewStartDate, startDateWithoutText, pixelsPerDay) - 5;
          // startDate is project start midnight. With 20 px/day and a span starting 2.5 days after
          // it, the draw offset is 50 pixels.
          taskbarLocation = (int)((startDateWithoutText - startDate).TotalDays * pixelsPerDay);

          // The handler receives the measured width, height, rows, row height, draw offset and
          // file id, so it can draw the bar image to match this row.
          rreferincetteSB.Append("<img ");
          rreferincetteSB.Append("src='");
          rreferincetteSB.Append("Handlers/DrawTaskbarHandler.ashx?");
          rreferincetteSB.Append("ViewName=");
          // The view name is URL-encoded, so names with spaces or symbols survive as a query
          // value.
          rreferincetteSB.Append(HttpContext.Current.Server.UrlEncode(viewname));
          rreferincetteSB.Append("&TaskId=");
          rreferincetteSB.Append(each.UniqueID);
          rreferincetteSB.Append("&Width=");
          rreferincetteSB.Append(barWidth);
          rreferincetteSB.Append("&Height=");
          rreferincetteSB.Append(barHeight);
          rreferincetteSB.Append("&Rows=");
          rreferincetteSB.Append(rows);
          rreferincetteSB.Append("&RowHeight=");
          rreferincetteSB.Append(rowHeight);
          rreferincetteSB.Append("&Offset=");
          rreferincetteSB.Append(taskbarLocation);
          rreferincetteSB.Append("&MPPID=");
          rreferincetteSB.Append(mppFile.ID.ToString());
          // When BarRefresh is set, the current ticks are added as a query value. The image URL
          // then changes, and the browser cannot reuse a cached copy.
          if (each.BarRefresh)
          {
            rreferincetteSB.Append("&Refresh=");
            rreferincetteSB.Append(DateTime.Now.Ticks.ToString());
          }
          // The CSS left offset shifts the image from the view start, while the Offset query value
          // tells the handler where the bar sits inside the image.
          rreferincetteSB.Append("' ");
          rreferincetteSB.Append("style='");
          rreferincetteSB.Append("position:relative;");
          rreferincetteSB.Append("left:");
          rreferincetteSB.Append(leftOffsetInPixels);
          rreferincetteSB.Append("px' ");
          rreferincetteSB.Append("alt='");
          rreferincetteSB.Append("task");
          rreferincetteSB.Append(each.UniqueID);
          rreferincetteSB.Append("' ");
          rreferincetteSB.Append("title='");
          rreferincetteSB.Append(" ");
          rreferincetteSB.Append(HttpUtility.HtmlEncode(each.Name));
          rreferincetteSB.Append("\n Start: ");
          rreferincetteSB.Append(each.Start.ToString());
          rreferincetteSB.Append(" Duration: ");
          rreferincetteSB.Append(each.Duration.ToString());
          rreferincetteSB.Append("\n Finish: ");
          rreferincetteSB.Append(each.Finish.ToString());
          rreferincetteSB.Append("' ");
          rreferincetteSB.Append("class='GanttRow' ");
          rreferincetteSB.Append(" />");
          rreferincetteSB.Append("</td></tr>");
        }
      }
      return rreferincetteSB.ToString();
    }
    /// <summary>
    /// Returns HTML for the dependency link lines between the visible tasks of a view. It computes
    /// each task's pixel span, then passes all spans to Utils.HtmlForGanttLinks.
    /// </summary>
    [WebMethod]
    public static string GetLinks(string viewname)
    {
      string rreferincette = "";
      StringBuilder content = new StringBuilder();
      Lang cultureInfo = Utils.LoadLanguage();
      MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
      ViewData currentView = mppFile.Views[viewname];
      Timescale timescale = currentView.Timescale;

      float pixelsPerDay = GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
      float pixelsPerSmallest = Math.Min(pixelsPerDay, (float)GanttUnit.GetUnitSize(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100, false, -1));
      DateTime viewStartDate = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, currentView.Timescale);

      int rowHeight = 21;

      DateTime start = mppFile.ProjectHeader.StartDate;

      // Only visible tasks are placed, so links to collapsed or hidden tasks are left to
      // Utils.HtmlForGanttLinks to handle.
      IList<Task> tasks = Utils.GetVisibleTasksForView(currentView);
      try
      {
        ArrayList sortedTasks = new ArrayList();
        // There is one location per visible task. ttext and curr advance together, so
        // ganttLocations[i] belongs to tasks[i].
        Utils.GanttLocation[] ganttLocations = new Utils.GanttLocation[tasks.Count];
        int ttext = 0, curr;
        DateTime viewStart, viewFinish;
        float viewPixelsPerDay = Utils.PixelsPerDay(currentView);
        // viewFinish is taken from the range of tasks in the view and trimmed to midnight.
        // viewStart from the same call is replaced a few lines down.
        Utils.GetStartAndFinishDatesForTasksInView(out viewStart, out viewFinish, currentView, currentView.Timescale, viewPixelsPerDay, false);
        Utils.SetTime000(ref viewStart);
        Utils.SetTime000(ref viewFinish);
        Utils.CorrectStartAndFinishDates(ref viewStart, ref viewFinish, currentView.Timescale);
        pixelsPerDay = GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
        pixelsPerSmallest = Math.Min(pixelsPerDay, (float)GanttUnit.GetUnitSize(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100, false, -1));
        viewStartDate = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, currentView.Timescale);
        viewPixelsPerDay = pixelsPerDay;
        // Setting viewStart to the corrected project start gives the link pixels the same origin
        // as the bars' left offsets in GetTaskbars.
        viewStart = viewStartDate;
        for (curr = 0; curr < tasks.Count; curr++)
        {
          Task currentTask = tasks[curr];
          sortedTasks.Add(currentTask);
          // Milestones are placed at their finish for both ends, as the bars are, so a link meets
          // the milestone symbol.
          DateTime startDateWithoutText = (DateTime)(currentTask.Milestone.Bool ? currentTask.Finish : currentTask.Start);
          DateTime endDateWithoutText = (DateTime)currentTask.Finish;
          // A blank row gets a span from pixel 0 to 1 so it still takes up its place in the chain.
          if (currentTask.IsNull)
          {
            // Each location is given the previous one, or null for the first task. The link
            // drawing can therefore work from neighbouring rows.
            ganttLocations[ttext] = new Utils.GanttLocation(0, 1, (curr > 0) ? ganttLocations[ttext - 1] : null, currentView, currentTask);
          }
          else
            ganttLocations[ttext] = new Utils.GanttLocation(Utils.GetPixels2(viewStart, viewPixelsPerDay, startDateWithoutText), Utils.GetPixels2(viewStart, viewPixelsPerDay, endDateWithoutText), (curr > 0) ? ganttLocations[ttext - 1] : null, currentView, currentTask);
          ttext++;
        }

        StringBuilder html = new StringBuilder("");
        // All tasks, from index 0 to the last, are passed together, so the links are drawn in one
        // pass over the whole view.
        Utils.HtmlForGanttLinks(mppFile, sortedTasks, viewStart, viewFinish, ganttLocations, viewPixelsPerDay, 0, sortedTasks.Count, html, 0, currentView, 1);
        rreferincette = html.ToString();
      }
      catch (Exception e) {
        // On any exception the result stays empty, and the client receives an empty string instead
        // of an error.
        string errorMessage = e.Message;
      }
      return rreferincette;
    }
			
    /// <summary>
    /// Hands the request to Views.GetViewParameters, which builds the packet for the named view.
    /// </summary>
    [WebMethod]
    public static ViewParametersPacket GetViewParameters(String viewname)
    {
      return Views.GetViewParameters(viewname);
    }
	/// <summary>
	/// Builds the daily peak usage of one resource for the resource graph, one column per calendar
	/// day, over at least 1200 pixels. Any exception comes back as an error packet.
	/// </summary>
	[WebMethod]
    public static ResourceAllocationPacket GetResourceAllocation(string viewname, int uniqueId)
    {
      try
      {
        Lang cultureInfo = Utils.LoadLanguage();
        MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
        ViewData currentView = mppFile.Views[viewname];

        var timescale = currentView.Timescale;
      
        var resource = mppFile.getResourceByUniqueID(uniqueId);
        // The resource is stored in the view's Tag, so later work on this view can find which
        // resource the graph shows.
        currentView.Tag = resource;
        
        // A material resource is one that is not a work resource. The client gets this through
        // IsMaterial.
        bool isMaterial = !resource.IsWork();

        // Working days are judged by the project calendar, not by a calendar of the resource.
        MPXCalendar resCalendar = mppFile.GetProjectCalendar();

        var startingDate = mppFile.ProjectHeader.StartDate;
        var finishDate = mppFile.ProjectHeader.FinishDate;
        startingDate = Utils.CorrectStartDate(startingDate, currentView.Timescale);
        finishDate = Utils.CorrectFinishDate(finishDate, currentView.Timescale);
      
        const float columnWidth = 45.0f;
        // For example, a 10 day project needs 10 × 45 = 450 pixels, so the 1200 pixel minimum
        // applies. Columns 0 to 26 are then produced, because 26 × 45 = 1170 < 1200 and 27 × 45 =
        // 1215 is not.
        var requiredWidth = Math.Max(1200, Convert.ToInt32((finishDate - startingDate).TotalDays * columnWidth));

        int columnIndex = 0;
        var maxPeakUnits = new decimal(0);

        var allocations = new List<ResourceAllocation>();
        // Each pass is one calendar day. columnIndex grows on non-working days too, so every
        // column stays tied to its date.
        for (var columnDate = startingDate; (columnDate - startingDate).TotalDays * columnWidth < requiredWidth; columnDate = columnDate.AddDays(1), columnIndex++)
        {
          // Non-working days produce no column data and do not count towards the peak.
          if (resCalendar.isWorkingDate(columnDate))
          {
            // PeakUnits is the highest usage from TPDList in that day, scaled by 100 into a
            // percentage, next to the resource's MaxUnits percent.
            var model = new ResourceAllocation
            {
              ColumnIndex = columnIndex,
              MaxUnits = resource.MaxUnits.Percent,
              PeakUnits = (decimal)((double)resource.TPDList.GetIntervalPeak(columnDate, columnDate.AddDays(1))) * 100
            };


            // Only days with usage above zero are sent, so the packet holds only the columns that
            // need drawing.
            if (model.PeakUnits > 0)
            {
              allocations.Add(model);
            }

            // The peak covers all working days, letting the client scale the graph's height to its
            // largest bar.
            maxPeakUnits = Math.Max(maxPeakUnits, model.PeakUnits);
          }
        }
        // ColumnWidth is sent as well, so the client can place each allocation at ColumnIndex × 45
        // pixels.
        var packet = new ResourceAllocationPacket
          {
            ColumnWidth = columnWidth,
            MaxPeakUnits = maxPeakUnits,
            IsMaterial = isMaterial
          };
        packet.Allocations.AddRange(allocations);
        return packet;
      }
      catch (Exception ex)
      {
        return new ResourceAllocationPacket {Error = true, ErrorMessage = ex.Message};
      }
    }
    /// <summary>
    /// Returns the calendar view packet for the given month and year, starting at day 1 of that
    /// month. A month outside 1 to 12 makes the DateTime constructor throw, and that exception is
    /// not caught here.
    /// </summary>
    [WebMethod]
    public static SwitchViewPacket ChangeCalendarViewPeriod(int month, int year)
    {
      var date = new DateTime(year, month, 1);
      
      var cultureInfo = Utils.LoadLanguage();
      var mPPFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);
      
      // This always uses the calendar view (its name in the user's language), whatever view the page is showing.
      var currentViewName = Utils.LangValue(cultureInfo, "kView_Calendar");
      // The view is looked up by the localized name of the calendar view, so it depends on the
      // language loaded above.
      var currentView = mPPFile.Views[currentViewName];

      ISwitchView view = new CalendarView(date, mPPFile, currentView);

      return view.GetSwitchViewPacket();
    }

    /// <summary>
    /// Builds the task form packet through TaskFormView for the given task, passing isNext along to
    /// choose between the form's stepping behaviours.
    /// </summary>
    [WebMethod]
    public static SwitchViewPacket GetTaskFormPacket(int taskID, bool isNext, string viewName)
    {
      var cultureInfo = Utils.LoadLanguage();
      var mPPFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);

      var currentView = mPPFile.Views[viewName];

      ISwitchView view = new TaskFormView(mPPFile, currentView, taskID, isNext);

      return view.GetSwitchViewPacket();
    }

    /// <summary>
    /// Same as GetTaskFormPacket, but uses the TaskFormView constructor without isNext, for showing
    /// the given task directly.
    /// </summary>
    [WebMethod]
    public static SwitchViewPacket GetTaskFormPacket2(int taskID, string viewName)
    {
      var cultureInfo = Utils.LoadLanguage();
      var mPPFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);

      var currentView = mPPFile.Views[viewName];

      ISwitchView view = new TaskFormView(mPPFile, currentView, taskID);

      return view.GetSwitchViewPacket();
    }

    /// <summary>
    /// Builds the resource form packet through ResourceFormView for the given resource, passing
    /// isNext along like the task form does.
    /// </summary>
    [WebMethod]
    public static SwitchViewPacket GetResourceFormPacket(int resourceID, bool isNext, string viewName)
    {
      var cultureInfo = Utils.LoadLanguage();
      var mPPFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);

      var currentView = mPPFile.Views[viewName];

      ISwitchView view = new ResourceFormView(mPPFile, currentView, resourceID, isNext);

      return view.GetSwitchViewPacket();
    }

    /// <summary>
    /// Same as GetResourceFormPacket, but uses the ResourceFormView constructor without isNext.
    /// </summary>
    [WebMethod]
    public static SwitchViewPacket GetResourceFormPacket2(int resourceID, string viewName)
    {
      var cultureInfo = Utils.LoadLanguage();
      var mPPFile = Utils.OpenMppFile(string.Empty, string.Empty, cultureInfo);

      var currentView = mPPFile.Views[viewName];

      ISwitchView view = new ResourceFormView(mPPFile, currentView, resourceID);

      return view.GetSwitchViewPacket();
    }

    #endregion
	}
}
