/*
 * Answers page-method calls from the views page: it fills the More Filters and More Tables
 * dialogs, applies filters and tables to a view, collapses outline rows, changes the theme, and
 * builds the Gantt bar and link HTML. Apart from ChangeTheme, every method loads the language,
 * opens the project through Utils.OpenMppFile and usually looks up a view by name, then reads or
 * changes that file object. Six methods catch exceptions and return them in the packet's Error and
 * ErrorMessage fields. The collapse and taskbar methods do not catch, and GetLinks returns an
 * empty string on failure. GetTaskbars emits one table row per view item with an image URL for the
 * bar handler, and GetTaskbar repeats the same geometry for a single task so a refreshed bar lines
 * up with the full render.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Collections;
using System.Collections.Generic;

using SD = System.Data;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Text;
using Velvario.Web;

using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using Velvario.Web.Print.Gantt_Chart;
using EltaVo;

using ColdPrint = Velvario.MPPPCL.Mpp;

namespace Velvario.Web
{
    public partial class Views : System.Web.UI.Page
    {
        /// <summary>
        /// Static WebMethod on a Page, so client script can call it as an ASP.NET page method and
        /// receive the packet serialized. It fills the More Filters dialog with localized labels
        /// and with the project's filter names, split into task and resource lists.
        /// </summary>
        [WebMethod]
        public static InitMoreFiltersPacket InitMoreFiltersDialog()

        {
            // The packet is created before the try, so a failure still returns it with whatever
            // labels were already set, plus the error.
            InitMoreFiltersPacket P = new InitMoreFiltersPacket();
            try
            {
                Lang L = Utils.LoadLanguage();
                MPPFile mF = Utils.OpenMppFile("", "", L);
                P.Title = Utils.LangValue(L, "kFRMMoreFilters");
                P.FiltersLable = Utils.LangValue(L, "kFRMMoreFilters_Filters");
                P.Task = Utils.LangValue(L, "kFRMRep_Task");
                P.Resource = Utils.LangValue(L, "kFRMRep_Resource");
                // Unlike the other labels, this one is a fixed English string and is not looked up
                // in the language table.
                P.Highlight = "Highlight";
                P.Apply = Utils.LangValue(L, "kApply");
                P.Cancel = Utils.LangValue(L, "kCancel");

                // Only Task and Resource filters are collected; a filter of any other ClassType
                // appears in neither list. Duplicate names are kept as they come.
                foreach (Filter mFil in mF.Filters)
                {
                    if (mFil.Type == ClassType.Task)
                        P.TaskFilters.Add(mFil.Name);
                    if (mFil.Type == ClassType.Resource)
                        P.ResourceFilters.Add(mFil.Name);
                }
                // Both lists are ordered with the same NamesComparer, so the dialog shows each
                // list in that comparer's order rather than the file's order.
                NamesComparer comp = new NamesComparer();
                P.ResourceFilters.Sort(comp);
                P.TaskFilters.Sort(comp);
            }
            catch (Exception e)
            {
                P.Error = true;
                P.ErrorMessage = e.Message;
            }
            return P;
        }


        /// <summary>
        /// Applies a filter chosen in the dialog, with the user's interactive values, to the named
        /// view. The filter is only switched when UpdateInteractiveFilterValues accepts the values.
        /// </summary>
        [WebMethod]
        public static SuccessPacket ApplyInteractiveFilterValues(System.Collections.ArrayList values, string viewName, string filterName)
        {
            SuccessPacket S = new SuccessPacket();
            try
            {
                Lang L = Utils.LoadLanguage();
                MPPFile mF = Utils.OpenMppFile("", "", L);
                ViewData mV = mF.Views[viewName];
                // The lookup needs both the name and the view's item type to match, so a task view
                // never takes a resource filter with the same name. The first match wins.
                Filter mFil = null;
                foreach (Filter f in mF.Filters)
                {
                    if (f.Type == mV.ItemsType && f.Name == filterName)
                    {
                        mFil = f;
                        break;
                    }
                }
                // If no filter matches, the method returns a packet without an error and leaves
                // the view unchanged.
                if (mFil != null)
                {
                    // The values are written into the filter before it is attached to the view. A
                    // false result leaves the view's filter and the session flags unchanged and
                    // reports invalid values.
                    if (UpdateInteractiveFilterValues(mFil, mF, values))
                    {
                        mV.Filter = mFil;
                        mV.FilterName = mFil.Name;
                        // The session flags tell later requests that the filter was switched, and whether it
                        // highlights (as the dialog's start, FilterBy or FilterAndHighlight, left the view).
                        HttpContext.Current.Session["isSwitchFilter"] = true;
                        HttpContext.Current.Session["isHighlightFilter"] = mV.Highlight;
                    }
                    else
                    {
                        S.Error = true;
                        S.ErrorMessage = "Invalid values , cannot apply filter";
                        return S;
                    }
                }
            }
            catch (Exception e)
            {
                S.Error = true;
                S.ErrorMessage = e.Message;
                return S;
            }
            return S;
        }

        /// <summary>
        /// Thin wrapper that passes the filter, file and value list straight to
        /// TViews.UpdateInteractiveFilterValues and returns its result unchanged.
        /// </summary>
        protected static bool UpdateInteractiveFilterValues(Filter mFil, MPPFile mppFile, System.Collections.ArrayList values)
        {
            return TViews.UpdateInteractiveFilterValues(mFil, mppFile, values);
        }

        /// <summary>
        /// Shows tasks down to the given outline level. For grid views it does this by collapsing
        /// and expanding tasks. For a network diagram it sets the layout rollup instead.
        /// </summary>
        [WebMethod]
        public static SuccessPacket ShowOutlineLevel(int level)
        {
            SuccessPacket S = new SuccessPacket();
            try
            {
                Lang L = Utils.LoadLanguage();
                MPPFile mF = Utils.OpenMppFile("", "", L);

                if (mF.ActiveViewData.ScreenType != ScreenTypes.NetworkDiagram)
                {
                    // The level is kept in session so later requests can read the outline level
                    // that was last chosen.
                    HttpContext.Current.Session["OutlineLevel"] = level;

                    // The two tests give this trace for level 2: a collapsed level-1 task is
                    // expanded so its children show, and an expanded level-2 task is collapsed so
                    // its children hide. Tasks deeper than the level keep their own state but stay
                    // hidden under a collapsed parent.
                    foreach (Task T in mF.AllTasks)
                    {
                        if (T.Collapsed && T.OutlineLevel < level)
                            T.Collapsed = false;
                        if (!T.Collapsed && T.OutlineLevel == level)
                            T.Collapsed = true;
                    }
                }
                else
                    mF.ActiveViewData.TPLayout.Rollup = level == 1000 ? 0 : level;
            }
            catch (Exception e)
            {
                S.Error = true;
                S.ErrorMessage = e.Message;
                return S;
            }
            return S;
        }

        /// <summary>
        /// Switches the named view to the table with the given name. A table only matches when its
        /// ResourceFlag equals whether the view shows resources.
        /// </summary>
        [WebMethod]
        public static SuccessPacket SwitchToTable(string tableName, string viewName)
        {
            SuccessPacket S = new SuccessPacket();
            try
            {
                Lang L = Utils.LoadLanguage();
                MPPFile mF = Utils.OpenMppFile("", "", L);
                ViewData mV = mF.Views[viewName];
                ColdPrint.Table mT = null;
                bool isResourceTable = false;

                if (mV.ItemsType == ClassType.Resource)
                    isResourceTable = true;

                // The tables collection is untyped, so each entry is cast to ColdPrint.Table
                // before its Name and ResourceFlag are read. The first match wins.
                for (int i = 0; i < mF.Tables.Count; i++)
                {
                    if (((ColdPrint.Table)mF.Tables[i]).Name == tableName
                        && isResourceTable == ((ColdPrint.Table)mF.Tables[i]).ResourceFlag)
                    {
                        mT = (ColdPrint.Table)mF.Tables[i];
                        break;
                    }
                }
                // When no table matches, the view keeps its table and the call still reports
                // success.
                if (mT != null)
                    mV.Table = mT;
            }
            catch (Exception e)
            {
                S.Error = true;
                S.ErrorMessage = e.Message;
                return S;
            }
            return S;
        }

        /// <summary>
        /// Fills the More Tables dialog with localized labels, a flag for resource views, and the
        /// project's table names split by ResourceFlag.
        /// </summary>
        [WebMethod]
        public static InitMoreTablesDialog MoreTablesDialog(string viewName)
        {
            InitMoreTablesDialog S = new InitMoreTablesDialog();
            try
            {
                Lang L = Utils.LoadLanguage();
                MPPFile mF = Utils.OpenMppFile("", "", L);
                ViewData mV = mF.Views[viewName];
                // The flag tells the dialog which of the two lists applies to this view.
                if (mV.ItemsType == ClassType.Resource)
                    S.isResourceView = true;
                else
                    S.isResourceView = false;
                S.Apply = Utils.LangValue(L, "kApply");
                S.Cancel = Utils.LangValue(L, "kCancel");
                S.Resource = Utils.LangValue(L, "kFRMTableMore_Resource");
                S.Tables = Utils.LangValue(L, "kFRMTableMore_Tables");
                S.Task = Utils.LangValue(L, "kFRMTableMore_Task");
                S.Title = Utils.LangValue(L, "kTableMore");


                Velvario.MPPPCL.Support.Collections.ArrayList allTables = mF.Tables;
                Velvario.MPPPCL.Support.Collections.ArrayList taskTables = new Velvario.MPPPCL.Support.Collections.ArrayList();
                Velvario.MPPPCL.Support.Collections.ArrayList resourceTables = new Velvario.MPPPCL.Support.Collections.ArrayList();
                // The current table name comes from the active view, not from the view named in
                // the call.
                String currentTableName = mF.ActiveViewData.TableName;

                // The current table is inserted at the front of its list and every other table is
                // appended. The sort below then reorders both lists.
                for (int i = 0; i < allTables.Count; i++)
                {
                    ColdPrint.Table t = (ColdPrint.Table)allTables[i];
                    if (t.Name.Equals(currentTableName))
                    {
                        if (t.ResourceFlag)
                            resourceTables.Insert(0, t.Name);
                        else
                            taskTables.Insert(0, t.Name);
                    }
                    else
                        if (t.ResourceFlag)
                            resourceTables.Add(t.Name);
                        else
                            taskTables.Add(t.Name);
                }


                // The two lists are sorted with the same comparer as the filter lists and returned
                // as the library's own ArrayList type.
                NamesComparer comp = new NamesComparer();
                taskTables.Sort(comp);
                resourceTables.Sort(comp);
                S.ResourceTables = resourceTables;
                S.TaskTables = taskTables;    

            }
            catch (Exception e)
            {
                S.Error = true;
                S.ErrorMessage = e.Message;
                return S;
            }
            return S;
        }

        /// <summary>
        /// Loads the named theme through Utils.LoadTheme. Any exception it throws is returned in
        /// the packet instead of escaping.
        /// </summary>
        [WebMethod]
        public static SuccessPacket ChangeTheme(string themeName)
        {
            SuccessPacket S = new SuccessPacket();
            try
            {
                Utils.LoadTheme(themeName);
            }
            catch (Exception e)
            {
                S.Error = true;
                S.ErrorMessage = e.Message;
                return S;
            }
            return S;
        }

        /// <summary>
        /// Toggles a grid row's collapsed state. On success the packet's ErrorMessage carries the
        /// row IDs the client must show or hide, with Error false.
        /// </summary>
        [WebMethod]
        public static Packet GridRowCollapse(int id, string viewName)
        {
            Lang L = Utils.LoadLanguage();
            MPPFile mF = Utils.OpenMppFile("", "", L);
            ViewData mV = mF.Views[viewName];
            // Collapsing only makes sense while rows keep their outline order, so a view sorted
            // without keeping the structure is refused before any task is touched.
            if (!mV.Sort.KeepOutlineStructure)
            {
                return new Packet()
                {
                    Error = true,
                    ErrorMessage = "Tasks can't be collapsed or expanded while the view is sorted without keeping the outline structure."
                };
            }
            else
            {
                Task task = mF.getTaskByUniqueID(id);
                if (task != null)
                {
                    string clist = "";
                    // For a summary task, the list of descendant rows is built before Collapsed is
                    // flipped. For example, children 6 and 7, where 6 is expanded and has child 8,
                    // give "6:8:7:", and the trailing colon is trimmed to "6:8:7".
                    if(task.Summary.Bool) {
                        clist = CreateToggleList(task, clist);
                        // The colon is only trimmed when the list is non-empty, so a summary task
                        // without children yields an empty string.
                        if (clist.Length > 0) clist = clist.Remove(clist.Length - 1);
                        task.Collapsed = ! task.Collapsed;
                    } else if(task.IsSubproject) {
                        clist = "Sub:"+task.UniqueID+":";
                        clist += task.SubPrjInfo.SubProjectPath.Substring(task.SubPrjInfo.SubProjectPath.LastIndexOf("\\")+1);
                    }
                    // The ID list travels in ErrorMessage, so the client has to read that field
                    // even when Error is false.
                    return new Packet() { Error = false , ErrorMessage = clist};
                }
                else
                {
                    // An unknown ID returns an error packet and changes nothing.
                    return new Packet() { Error = true, ErrorMessage = string.Format("Cannot find task with id: {0}.", id) };
                }
            }

        }

        /// <summary>
        /// Walks a task's children depth-first and adds each child's UniqueID followed by a colon.
        /// It only descends into children that are not collapsed, because a collapsed child's own
        /// rows stay hidden either way.
        /// </summary>
        private static String CreateToggleList(Task task, string cList)
        {
            foreach (Task ct in task.ChildTasks)
            {
                cList += ct.UniqueID + ":";
                if (!ct.Collapsed)
                {
                    // The accumulated string is passed in and returned, so the order of the IDs is
                    // the order the rows appear under the toggled task.
                    cList = CreateToggleList(ct, cList);
                }
            }
            return cList;
        }

        /// <summary>
        /// Flips one resource's Collapsed flag for the team planner. Unlike the task versions, this
        /// method does not check the view's sort.
        /// </summary>
        [WebMethod]
        public static Packet TeamPlannerRowCollpase(int id, string viewName)
        {
            Lang L = Utils.LoadLanguage();
            MPPFile mF = Utils.OpenMppFile("", "", L);
            ViewData mV = mF.Views[viewName];
            
            Resource res = mF.getResourceByUniqueID(id);
            if (res != null)
            {
                res.Collapsed = !res.Collapsed;
                return new Packet() { Error = false };
            }
            else
            {
                return new Packet() { Error = true, ErrorMessage = string.Format("Cannot find resource with id: {0}.", id) };
            }
        }

        /// <summary>
        /// Flips a task's Collapsed flag for the network diagram after the same sort check used by
        /// GridRowCollapse. It returns an empty packet, so no row list is sent.
        /// </summary>
        [WebMethod]
        public static Packet NetworkDiagramCollapse(int id, string viewName)
        {
            Lang L = Utils.LoadLanguage();
            MPPFile mF = Utils.OpenMppFile("", "", L);

            ViewData mV = mF.Views[viewName];
            if (!mV.Sort.KeepOutlineStructure)
            {
                return new Packet()
                {
                    Error = true,
                    ErrorMessage = "Tasks can't be collapsed or expanded while the view is sorted without keeping the outline structure."
                };
            }
            else
            {

                Task task = mF.getTaskByUniqueID(id);
                if (task != null)
                {
                    task.Collapsed = !task.Collapsed;
                    return new Packet();
                }
                else
                {
                    return new Packet() { Error = true, ErrorMessage = string.Format("Cannot find task with id: {0}.", id) };
                }
            }

        }

        /// <summary>
        /// Recomputes the size, position and tooltip of one task's bar image, so the client can
        /// replace a single bar without rebuilding the whole chart.
        /// </summary>
        [WebMethod]
        public static TaskbarPacket GetTaskbar(string viewname, int taskId)
        {
            Lang L = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile("", "", L);
            ViewData viewData = mppFile.Views[viewname];
            Timescale timescale = viewData.Timescale;

            Task task = mppFile.getTaskByUniqueID(taskId);


            // A missing or null task gets an empty packet with default values rather than an
            // error.
            if (task == null || task.IsNull)
                return new TaskbarPacket() ;

            float unitSize1 = 0.0f;

            DateTime viewStart;
            // stepW is the pixel width per day used in every position below. The fourth argument
            // is true only when the bottom and middle tiers share both unit and count.
            float stepW = GanttUnit.GetStep(timescale.BottomTier.Units,
                                            timescale.Size,
                                            timescale.BottomTier.Count,
                                            timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count,
                                            100);
            unitSize1 = Math.Min(stepW, GanttUnit.GetUnitSize(timescale.BottomTier.Units,
                                                              timescale.Size,
                                                              timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count,
                                                              100,
                                                              false,
                                                              -1));
            // All pixel offsets are measured from this corrected view start, not from the raw
            // project start date.
            viewStart = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, viewData.Timescale);

            int xo = 0;
            int w = 0;
            int o = 0;
            string txt = "";
            int rows = Utils.NumberOfRowsForTaskForView(task, viewData);
            int rowH = 21;
            // The image height follows the number of rows the task occupies in this view, at 21
            // pixels per row; for example, 2 rows give 42.
            int h = rows * rowH;

            DateTime taskStart = mppFile.ProjectHeader.StartDate;

            // Task.Standard is only used in the project's default view; in any other view the bar
            // takes the drawn-image path.
            int standard = mppFile.DefaultViewName == viewData.Name ? task.Standard : 0;
            if (standard > 0)
            {
                txt = "";
                TimeSpan span = taskStart.Subtract(viewStart);
                // Worked example with stepW 20: a project start 3 days after the view start gives
                // 3×20−33 = 27. Metrics.Start 2.5 floors to 2 and adds 40, so xo is 67.
                xo = (int)(Math.Floor(span.TotalDays) * stepW) - 33;
                xo += (int)(Math.Floor(task.Metrics.Start) * stepW);
                // The duration is rounded up to whole days; for example, 1.2 days becomes 2, so w
                // = 2×20−10 = 30.
                w = (int)(Math.Ceiling(task.Metrics.Finish - task.Metrics.Start) * stepW) - 10;
                if (standard == 2)
                {
                    // The view's own date format is used unless it is UseDefault, in which case
                    // the file's default date option applies.
                    int dateFmt = viewData.GLayout.DateFormatType == (int)DateTimeFormatType.UseDefault
                                                                   ? mppFile.OptionsViewDate.Default
                                                                   : viewData.GLayout.DateFormatType;
                    txt = task.Finish.ToString(dateFmt);
                }
                // Levels 3 and above show the resource names; level 1 leaves the text empty.
                if (standard >= 3)
                {
                    txt = task.ResourceNames.ToString();
                }
            }
            else
            {
                // A 1×1 bitmap supplies a Graphics object only so that ComputeBarTextLength can
                // measure the text beside the bar.
                Bitmap b = new Bitmap(1, 1);
                Graphics g = Graphics.FromImage(b);
                DateTime t0 = (DateTime)task.Start;
                DateTime t1 = (DateTime)task.Finish;
                // Both lengths are reset to −1 before the call, so the values read afterwards come
                // from this measurement and not from an earlier one.
                task.LeftBarTextLength = task.RightBarTextLength = -1;
                DrawTask.ComputeBarTextLength(task, mppFile, g, new SizeF(stepW, (float)viewData.GLayout.BarHeight), mppFile.OptionsViewDate.Default, viewData.Name, true, L, new Point(100, 100), (Font)null);
                g.Dispose();
                b.Dispose();
                // The bar is placed as GetTaskbars places it, so a refreshed bar stays where the
                // full render drew it.
                if (viewData.GLayout.RoundBars && timescale.BottomTier.Units >= TimescaleUnits.Days && t0 != t1)
                {
                    // The rounding test covers ordinary and summary bars but skips plain
                    // milestones. A start at the default start hour, or one hour before it, with
                    // the same minute, is moved to midnight of that day.
                    if (!task.Milestone.Bool || task.Summary.Bool)
                    {
                        if (t0.Hour == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour ||
                            t0.Hour == (mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour - 1))
                        {
                            if (t0.Minute == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                t0 = t0.AddHours(-1 * t0.Hour);
                        }
                    }
                }
                // A milestone is placed at its finish, so its image starts from the finish date.
                if (task.Milestone.Bool) t0 = t1;
                // The pixel margins are converted to days by dividing by stepW. With stepW 20 and
                // a left text of 50 pixels, (30+50)/20 moves t0 back 4 days.
                t0 = t0.AddDays(-(30 + task.LeftBarTextLength) / stepW);
                // The image never starts before the view start, so left text that would fall off
                // the chart is cut off.
                if (viewStart > t0)
                    t0 = viewStart;
                // The right side gets 50 pixels plus the right text, converted to days the same
                // way.
                t1 = t1.AddDays((50 + task.RightBarTextLength) / stepW);
                w = Utils.GetDistanceInPixels(t0, t1, stepW);
                // Extra width of one step per started week, capped at 7 steps. For example, 10
                // days give 10/7+1 = 2, so w grows by 2×stepW plus one pixel.
                int n = (t1 - t0).Days / 7 + 1;
                if (n > 7)
                    n = 7;
                w = Convert.ToInt32(w + stepW * n + 1f);
                // Offset is the CSS left position of the image, shifted 5 pixels left like the
                // rows from GetTaskbars.
                xo = Utils.GetDistanceInPixels(viewStart, t0, stepW) - 5;
                // DrawOffset is measured from midnight of the project start day, not from
                // viewStart, so it can differ from Offset when the view start was adjusted by
                // CorrectStartDate.
                o = (int)((t0 - taskStart.AddHours(-1 * taskStart.Hour)).TotalDays * stepW);
            }
            // The tooltip uses the same layout as the title attribute in GetTaskbars. The task
            // name is HTML-encoded; the dates are added as their ToString text.
            StringBuilder sb = new StringBuilder("");
            //make a tooltip
            sb.Append(" ");
            sb.Append(HttpUtility.HtmlEncode(task.Name));
            sb.Append("\n Start: ");
            sb.Append(task.Start.ToString());
            sb.Append(" Duration: ");
            sb.Append(task.Duration.ToString());
            sb.Append("\n Finish: ");
            sb.Append(task.Finish.ToString());

            // Standard is returned so the client can tell which placement was used for Offset and
            // Width.
            return new TaskbarPacket()
            {
                ViewName = viewname,
                TaskId = taskId,
                Width = w,
                Height = h,
                Offset = xo,
                DrawOffset = o,
                Rows = rows,
                RowHeight = rowH,
                Tooltip = sb.ToString(),
                Text = txt,
                Standard = standard
            };
        }

        /// <summary>
        /// Builds the HTML table rows for the Gantt bars of every item in the view. Each row holds
        /// one image whose URL asks the taskbar handler to draw that bar.
        /// </summary>
        [WebMethod]
        public static string GetTaskbars(string viewname)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            Lang L = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile("", "", L);
            ViewData viewData = mppFile.Views[viewname];
            Timescale timescale = viewData.Timescale;
            float unitSize1 = 0.0f;
            DateTime viewStart;
            // Scale and view start are computed as in GetTaskbar, so both methods give the same
            // pixel positions for a task.
            float stepW = GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
            unitSize1 = Math.Min(stepW, GanttUnit.GetUnitSize(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100, false, -1));
            viewStart = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, viewData.Timescale);
            DateTime taskStart = mppFile.ProjectHeader.StartDate;
            // Strip the hour from the project start so DrawOffset values are measured from
            // midnight of the start day.
            taskStart = taskStart.AddHours(-1 * mppFile.ProjectHeader.StartDate.Hour);
            int xo = 0;
            int w = 0;
            int o = 0;
            string txt = "";
            int rows = 1;
            int rowH = 21;
            int h = rows * rowH;
            int standard = 0;
            // The items come from Utils.GetViewItems for the view's name and are read as tasks in
            // that order.
            object[] items = Utils.GetViewItems(viewData.Name);
            foreach (Task task in items)
            {
                rows = Utils.NumberOfRowsForTaskForView(task, viewData);

                h = rows * rowH;

                // The class "idr" plus the UniqueID lets client code find a task's row, for
                // example the rows in GridRowCollapse's ID list.
                html.Append("<tr class='");
                html.Append("idr");
                html.Append(task.UniqueID);
                html.Append(" GanttRow' ");
                html.Append("style='height:");
                html.Append(h);
                html.Append("px ");
                // Hidden tasks still get a row, but with display:none, so the row order matches
                // the view's items.
                if (task.IsHidden)
                    html.Append(";display:none");
                html.Append(" ' >");

                html.Append("<td class='GanttRow' >");

                if (task == null || task.IsNull)
                {
                    html.Append("<img class='GanttRow' src='Images/pix.gif' />");
                    html.Append("</td></tr>");
                }
                else if (standard > 0)
                {
                    txt = "";
                    TimeSpan span = taskStart.Subtract(viewStart);
                    o = (int)(Math.Floor(span.TotalDays) * stepW) - 33;
                    o += (int)(Math.Floor(task.Metrics.Start) * stepW);
                    w = (int)(Math.Ceiling(task.Metrics.Finish - task.Metrics.Start) * stepW) - 10;
                    if (standard == 2)
                    {
                        int dateFmt = viewData.GLayout.DateFormatType == (int)DateTimeFormatType.UseDefault ? mppFile.OptionsViewDate.Default : viewData.GLayout.DateFormatType;
                        txt = task.Finish.ToString(dateFmt);
                    }
                    if (standard >= 3)
                        txt = task.ResourceNames.ToString();
                    if (standard != 2)
                    {
                        html.Append("<img ");
                        html.Append("src='");
                        html.Append("Images/StandardBars/");
                        html.Append(standard);
                        html.Append("s.gif");
                        html.Append("' ");
                        html.Append("style='");
                        html.Append("position:relative;");
                        html.Append("left:");
                        html.Append(o);
                        html.Append(";");
                        html.Append("' ");
                        html.Append(" />");
                    }
                    if (w <= 0) w = 1;
                    html.Append("<img ");
                    html.Append("src='");
                    html.Append("Images/StandardBars/");
                    html.Append(standard);
                    html.Append(".gif");
                    html.Append("' ");
                    html.Append("style='");
                    html.Append("position:relative;");
                    html.Append("left:");
                    html.Append(o);
                    html.Append(";");
                    if (standard != 2)
                    {
                        html.Append("width:");
                        html.Append(w);
                        html.Append(";");
                    }
                    html.Append("height:21px;");
                    html.Append("' ");
                    html.Append("alt='");
                    html.Append("task");
                    html.Append(task.UniqueID);
                    html.Append("' ");
                    html.Append("title='");

                    html.Append(" ");
                    html.Append(HttpUtility.HtmlEncode(task.Name));
                    html.Append("\n Start: ");
                    html.Append(task.Start.ToString());
                    html.Append(" Duration: ");
                    html.Append(task.Duration.ToString());
                    html.Append("\n Finish: ");
                    html.Append(task.Finish.ToString());

                    html.Append("' ");
                    html.Append(" />");
                    if (standard != 2)
                    {
                        html.Append("<img ");
                        html.Append("src='");
                        html.Append("Images/StandardBars/");
                        html.Append(standard);
                        html.Append("e.gif");
                        html.Append("' ");
                        html.Append("style='");
                        html.Append("position:relative;");
                        html.Append("left:");
                        html.Append(o);
                        html.Append(";");
                        html.Append("' ");
                        html.Append(" />");
                    }
                    if (txt != String.Empty)
                    {
                        html.Append("<span ");
                        html.Append("style='");
                        html.Append("position:relative;");
                        html.Append("left:");
                        html.Append(o);
                        html.Append(";");
                        html.Append("top:-10px;");
                        html.Append("font-weight:bold;");
                        html.Append("'>");
                        html.Append(txt);
                        html.Append("</span>");
                    }
                    html.Append("</td></tr>");
                }
                else
                {
                    // The using blocks dispose of the measuring bitmap and Graphics as soon as the
                    // bar text has been measured.
                    using (Bitmap b = new Bitmap(1, 1))
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        task.LeftBarTextLength = task.RightBarTextLength = -1;
                        DrawTask.ComputeBarTextLength(task, mppFile, g, new SizeF(stepW, (float)viewData.GLayout.BarHeight), mppFile.OptionsViewDate.Default, viewData.Name, true, L, new Point(100, 100), (Font)null);
                    }

                    DateTime t0 = (DateTime)task.Start;
                    DateTime t1 = (DateTime)task.Finish;

                    // Same rounding to midnight as in GetTaskbar, so the start edge matches on
                    // both paths.
                    if (viewData.GLayout.RoundBars && timescale.BottomTier.Units >= TimescaleUnits.Days && t0 != t1)
                    {
                        if (!task.Milestone.Bool || task.Summary.Bool)
                        {
                            // round down the LeftBarText Start
                            if (t0.Hour == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour ||
                                t0.Hour == (mppFile.DateTimeSettings.DefaultStartTimeAsDate.Hour - 1))
                            {
                                if (t0.Minute == mppFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                    t0 = t0.AddHours(-1 * t0.Hour);
                            }
                        }
                    }

                    if (task.Milestone.Bool) t0 = t1;
                    // The start and end margins, the clamp to the view start, and the weekly extra
                    // width below follow the same arithmetic as GetTaskbar.
                    t0 = t0.AddDays(-(30 + task.LeftBarTextLength) / stepW);
                    if (viewStart > t0) t0 = viewStart;
                    t1 = t1.AddDays((50 + task.RightBarTextLength) / stepW);

                    w = Utils.GetDistanceInPixels(t0, t1, stepW);
                    int n = (t1 - t0).Days / 7 + 1;
                    if (n > 7)
                        n = 7;

                    w = Convert.ToInt32(w + stepW * n + 1f);
                    // The image is shifted 5 pixels left of the computed position.
                    xo = Utils.GetDistanceInPixels(viewStart, t0, stepW) - 5;

                    // Because taskStart was moved to midnight above, this equals the DrawOffset
                    // that GetTaskbar computes for the same task.
                    o = (int)((t0 - taskStart).TotalDays * stepW);

                    html.Append("<img ");
                    html.Append("src='");
                    // The handler gets every value it needs to draw the bar: size, rows, row
                    // height and the draw offset. The view name is URL-encoded because it is user
                    // text.
                    html.Append("Handlers/DrawTaskbarHandler.ashx?ViewName=" + HttpUtility.UrlEncode(viewname) + "&TaskId=" + task.UniqueID + "&Width=" + w + "&Height=" + h + "&Rows=" + rows + "&RowHeight=" + rowH + "&Offset=" + o);
                    // MPPID identifies the project file, so the handler draws from the same file
                    // as this page.
                    html.Append("&MPPID=" + mppFile.ID.ToString());
                    // When BarRefresh is set, the current ticks make the URL differ from any
                    // earlier request, so the browser cannot reuse a cached image of the old bar.
                    if (task.BarRefresh)
                        html.Append("&Refresh=" + DateTime.Now.Ticks.ToString());
                    html.Append("' ");

                    html.Append("style='");
                    html.Append("position:relative;");
                    html.Append("left:");
                    // Positioning uses xo, measured from the view start, while the handler
                    // receives o, measured from the project start day; the two are kept apart on
                    // purpose.
                    html.Append(xo);
                    html.Append("px' ");
                    html.Append("alt='");
                    html.Append("task");
                    html.Append(task.UniqueID);
                    html.Append("' ");
                    html.Append("title='");

                    html.Append(" ");
                    html.Append(HttpUtility.HtmlEncode(task.Name));
                    html.Append("\n Start: ");
                    html.Append(task.Start.ToString());
                    html.Append(" Duration: ");
                    html.Append(task.Duration.ToString());
                    html.Append("\n Finish: ");
                    html.Append(task.Finish.ToString());

                    html.Append("' ");
                    html.Append("class='GanttRow' ");
                    html.Append(" />");
                    html.Append("</td></tr>");
                }
            }
            return html.ToString();
        }


        /// <summary>
        /// Builds the HTML for the dependency links between the visible tasks of a view, from one
        /// pixel location per task.
        /// </summary>
        [WebMethod]
        public static string GetLinks(string viewname)
        {
            string ret = "";
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            Lang L = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile("", "", L);
            ViewData viewData = mppFile.Views[viewname];
            Timescale timescale = viewData.Timescale;
            float unitSize1 = 0.0f;
            DateTime viewStart;
            float stepW = GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
            unitSize1 = Math.Min(stepW, GanttUnit.GetUnitSize(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100, false, -1));
            viewStart = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, viewData.Timescale);
            int h = 1;
            int rowH = 21;
            DateTime taskStart = mppFile.ProjectHeader.StartDate;

            // Only visible tasks are used, and location i belongs to row i, so the array lines up
            // with the rendered rows.
            IList<Task> viewItems = Utils.GetVisibleTasksForView(viewData);

            try
            {
                Velvario.MPPPCL.Support.Collections.ArrayList tasks = new Velvario.MPPPCL.Support.Collections.ArrayList();
                Utils.GanttLocation[] tmpLoc = new Utils.GanttLocation[viewItems.Count];
                int locIndex = 0;
                float pixelsPerDay = Utils.PixelsPerDay(viewData);
                DateTime minFinish,maxFinish;
                // The earliest and latest finish dates for the view are found, then passed through
                // SetTime000 and CorrectStartAndFinishDates before use.
                Utils.GetStartAndFinishDatesForTasksInView(out minFinish, out maxFinish, viewData, viewData.Timescale, pixelsPerDay, false);
                Utils.SetTime000(ref minFinish);
                Utils.SetTime000(ref maxFinish);
                Utils.CorrectStartAndFinishDates(ref minFinish, ref maxFinish, viewData.Timescale);
               
                stepW = GanttUnit.GetStep(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Count, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100);
                unitSize1 = Math.Min(stepW, GanttUnit.GetUnitSize(timescale.BottomTier.Units, timescale.Size, timescale.BottomTier.Units == timescale.MiddleTier.Units && timescale.BottomTier.Count == timescale.MiddleTier.Count, 100, false, -1));
                viewStart = Utils.CorrectStartDate(mppFile.ProjectHeader.StartDate, viewData.Timescale);
                
                float pixelsPerDay_ = stepW;
                // Pixel positions are measured from the corrected view start, with stepW as pixels
                // per day, to match the bars drawn by GetTaskbars.
                minFinish = viewStart;
                for (int i = 0; i < viewItems.Count; ++i)
                {
                    // h is one-based, so h > 1 means a previous location exists to chain to; the
                    // first row passes null.
                    h = i + 1;
                    Task task = viewItems[i];
                    tasks.Add(task);
                    // A milestone uses its finish for both ends, so its location covers a single
                    // point.
                    DateTime t0 = (DateTime)(task.Milestone.Bool ? task.Finish : task.Start);
                    DateTime t1 = (DateTime)task.Finish;
                    // A null task keeps a placeholder location; other tasks get theirs from
                    // the task dates.
                    if (task.IsNull)
                    {
                        // The null row's placeholder spans pixels 0 to 1 and stays in the chain,
                        // so the rows after it keep their positions.
                        tmpLoc[locIndex] = new Utils.GanttLocation(0, 1, h > 1 ? tmpLoc[locIndex - 1] : null, viewData, task);
                    }
                    else
                        tmpLoc[locIndex] = new Utils.GanttLocation(Utils.GetPixels2(minFinish, pixelsPerDay_, t0), Utils.GetPixels2(minFinish, pixelsPerDay_, t1), h > 1 ? tmpLoc[locIndex - 1] : null, viewData, task);
                    locIndex++;
                }
                StringBuilder sb = new StringBuilder("");
                // All the tasks, from index 0 to the full count, are rendered with their locations
                // into sb, which then becomes the returned HTML.
                Utils.HtmlForGanttLinks(mppFile, tasks, minFinish, maxFinish, tmpLoc, pixelsPerDay_, 0, tasks.Count, sb, 0, viewData, 1);
                ret = sb.ToString();
            }
            catch (Exception)
            {
            }
            // Any exception inside the try leaves ret empty, so the caller receives an empty
            // string instead of an error.
            return ret;
        }
    }
}
