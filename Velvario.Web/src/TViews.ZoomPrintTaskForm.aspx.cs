/*
 * Static page methods marked [WebMethod] answer the client script's calls for print checks, zoom
 * dialog text and zoom state, timescale stepping, and the tables and notes of the task and
 * resource forms. Most of them reopen the current project with Utils.OpenMppFile(empty, empty,
 * language) and copy values into a packet; the zoom and form methods catch exceptions and return
 * the message in Error/ErrorMessage. For the network diagram, zoom is an integer percent kept in
 * session under "Zoom", which InitZoomPacket, ZoomTo and ViewHasZoom read or write. Other views
 * are zoomed by changing the tier units of the view's Timescale through ZoomIn and ZoomOut.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.Print;
using Velvario.Web.Print.Gantt_Chart;
using Velvario.Web.View;
using System.Drawing.Imaging;
using System.Web.Configuration;
using System.Web.Script.Services;
using System.Web.Services;
using System.Data.SqlClient;
using System.Net.Mail;

namespace Velvario.Web
{
    public partial class TViews : System.Web.UI.Page
    {
        /// <summary>
        /// Passes through whatever Views.GetTaskDependencyPackage builds; there is no try/catch
        /// here, so any exception goes straight back to the AJAX caller.
        /// </summary>
        [WebMethod]
        public static TaskDependencyPacket GetTaskDependencyPackage()
        {
            return Views.GetTaskDependencyPackage();
        }
                                                                                        
        /// <summary>
        /// Starts the print engine and returns an empty Packet whose Error flag is left unset;
        /// exceptions are not caught here.
        /// </summary>
        [WebMethod]
        public static Packet InitializePrintEngine()
        {
            PrintManager.InitializePrintEngine();
            return new Packet();
        }

        [WebMethod]
        public static Packet CheckDataForPrint()
        {
            // The packet comes back without an error unless a data check below fails.
            Packet packet = new Packet();

            // A non-empty "ShareLinkForEmail" session value skips every check, so the request
            // passes without opening a file.
            if (HttpContext.Current.Session["ShareLinkForEmail"] == null || HttpContext.Current.Session["ShareLinkForEmail"].ToString() == "")
            {

                MPPFile mFile = Utils.OpenMppFile("", "", Utils.LoadLanguage());

                // With no file there is no file language to read, and the message is fixed English
                // text rather than a lookup.
                if (mFile == null)
                {
                    packet.Error = true;
                    packet.ErrorMessage = "Please open a project first, then try again!";
                    return packet;
                }
                // The active view's item type picks the collection to test: task views need at
                // least one task in AllTasks, and every other item type needs at least one
                // resource in AllResources.
                if (mFile.ActiveViewData.ItemsType == ClassType.Task)
                {
                    if (mFile.ActiveViewData.AllTasks.Count == 0)
                    {
                        packet.Error = true;
                    }
                }
                else
                {
                    if (mFile.ActiveViewData.AllResources.Count == 0)
                    {
                        packet.Error = true;
                    }
                }

                // Both empty cases share one localized message, read with the file's own language.
                if (packet.Error)
                {
                    packet.ErrorMessage = Utils.LangValue(mFile.Lang, "kFRMMain_MessageNoDataPrint");
                    return packet;
                }
            }
            return packet;
        }

        [WebMethod]
        public static ZoomPacket InitZoomPacket()
        {
            // Fills a packet with the localized captions of the zoom dialog plus the current
            // network diagram percent, if one is stored.
            ZoomPacket zoomPacket = new ZoomPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();


                zoomPacket.Title = Utils.LangValue(lang, "kView_Zoom");
                zoomPacket.ZoomTo = Utils.LangValue(lang, "kFRMZoom_ZoomTo");
                zoomPacket.Weeks = Utils.LangValue(lang, "kFRMZoom_Custom_Weeks");
                zoomPacket.Months = Utils.LangValue(lang, "kFRMZoom_Custom_Months");
                zoomPacket.SelectedTask = Utils.LangValue(lang, "kFRMZoom_SelectedTasks");
                zoomPacket.EntireProject = Utils.LangValue(lang, "kFRMZoom_Entire");
                zoomPacket.Custom = Utils.LangValue(lang, "kFRMZoom_Custom");
                zoomPacket.Days = Utils.LangValue(lang, "kFRMZoom_Custom_Days");
                zoomPacket.Weeks = Utils.LangValue(lang, "kFRMZoom_Custom_Weeks");
                zoomPacket.ThirdOfMonths = Utils.LangValue(lang, "kFRMZoom_Custom_Thirds_of_Months");
                zoomPacket.Months = Utils.LangValue(lang, "kFRMZoom_Custom_Months");
                zoomPacket.Quarters = Utils.LangValue(lang, "kFRMZoom_Custom_Quarters");
                zoomPacket.Halfs = Utils.LangValue(lang, "kFRMZoom_Custom_HalfYears");
                zoomPacket.Years = Utils.LangValue(lang, "kFRMZoom_Custom_Years");
                zoomPacket.OneMonth = Utils.LangValue(lang, "kFRMZoom_Month");
                zoomPacket.OneWeek = Utils.LangValue(lang, "kFRMZoom_Week");
                zoomPacket.TwoWeeks = Utils.LangValue(lang, "kFRMZoom_2Weeks");
                zoomPacket.ThreeMonths = Utils.LangValue(lang, "kFRMZoom_3Months");
                zoomPacket.OneYear = Utils.LangValue(lang, "kFRMZoom_Year");

                // Zoom is only set once a value is in session; ZoomTo stores a boxed int, so the
                // unboxing cast holds, and any failure here is reported through the catch below.
                if (HttpContext.Current.Session["Zoom"] != null)
                    zoomPacket.Zoom = (int)HttpContext.Current.Session["Zoom"];
            }
            catch (Exception ex)
            {
                zoomPacket.Error = true;
                zoomPacket.ErrorMessage = ex.Message;
                return zoomPacket;
            }
            return zoomPacket;
        }

        [WebMethod]
        public static SuccessPacket ZoomTo(bool zoomIn, bool zoomOut, int selectionNumber, string selectionArgument,
            string selectionCount, string viewName, int width)
        {
            // Applies one zoom request to the named view: a step in, a step out, or a
            // preset/custom choice given by selectionNumber.
            SuccessPacket successPacket = new SuccessPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                // An unknown view name or a null file makes a dereference throw, and that is
                // reported through the catch as an error packet.
                ViewData view = mFile.Views[viewName];
                int zoom;

                // The network diagram is matched by its view name here, while ViewHasZoom matches
                // it by ScreenType; its zoom lives only in session and never touches a Timescale.
                if (viewName == "Network Diagram")
                {
                    // The stored percent is read only for a step in or out. With no "Zoom" in
                    // session yet it is 100, as the network diagram view starts.
                    zoom = 0;
                    if (zoomIn != zoomOut)
                        zoom = (int)(HttpContext.Current.Session["Zoom"] ?? 100);

                    // Zooming in moves to the next stop above the current percent among 50, 75,
                    // 100, 150 and 200: 100 goes to 150, 120 goes to 150, 40 goes to 50, and 200
                    // stays at 200.
                    if (zoomIn && !zoomOut)
                    {
                        if (zoom < 50) zoom = 50;
                        else if (zoom < 75) zoom = 75;
                        else if (zoom < 100) zoom = 100;
                        else if (zoom < 150) zoom = 150;
                        else if (zoom < 200) zoom = 200;

                        HttpContext.Current.Session["Zoom"] = zoom;
                        return successPacket;
                    }
                    else
                    {
                        // Zooming out moves to the next stop below among 150, 100, 75, 50 and 25:
                        // 200 goes to 150, 120 goes to 100, 60 goes to 50, and anything at 25 or
                        // below stays as it is.
                        if (!zoomIn && zoomOut)
                        {
                            if (zoom > 150) zoom = 150;
                            else if (zoom > 100) zoom = 100;
                            else if (zoom > 75) zoom = 75;
                            else if (zoom > 50) zoom = 50;
                            else if (zoom > 25) zoom = 25;

                            HttpContext.Current.Session["Zoom"] = zoom;
                            return successPacket;
                        }
                    }

                    // When neither step applies (both flags equal), selection 7 takes a percent
                    // typed as text; a string that does not parse gives 0 through TryParse.
                    if (selectionNumber == 7) //CUSTOM
                    {
                        int temp;
                        int.TryParse(selectionCount, out temp);
                        zoom = temp;
                    }
                    else
                    {
                        // Any other selection number is itself used as the percent.
                        zoom = selectionNumber;
                    }

                    // The percent is clamped in order: zero or negative becomes 100, then the
                    // range is 15 to 200, so "abc" gives 100, "10" gives 15 and "300" gives 200.
                    if (zoom <= 0) zoom = 100;
                    if (zoom < 15) zoom = 15;
                    if (zoom > 200) zoom = 200;
                    HttpContext.Current.Session["Zoom"] = zoom;
                    return successPacket;
                }

                // Every other view zooms by changing the tier units of its Timescale in place.
                Timescale ts = view.Timescale;

                // A single step in or out returns at once and skips the width-based fitting below.
                if (zoomIn && !zoomOut)
                {
                    ZoomIn(mFile, ts);
                    return successPacket;
                }
                else if (!zoomIn && zoomOut)
                {
                    ZoomOut(mFile, ts);
                    return successPacket;
                }

                // zoomDays stays 1 for selection numbers outside 1 to 6, such as 7 or 0.
                Double zoomDays = 1;
                Double weight = 1;

                // Each interval is 36 pixels of the given width, using integer division: a width
                // of 720 gives 20 intervals. A width below 36 gives 0, and the double division
                // below then yields Infinity (or NaN when zoomDays is 0), which matches none of
                // the weight ranges and leaves the timescale unchanged.
                int intervals = (int)(width / 36);

                // Presets 1 to 4 are fixed spans of 7, 14, 30 and 91 days.
                if (selectionNumber == 1) zoomDays = (double)7;
                if (selectionNumber == 2) zoomDays = (double)14;
                if (selectionNumber == 3) zoomDays = (double)30;
                if (selectionNumber == 4) zoomDays = (double)91;
                //entire project
                if (selectionNumber == 5) zoomDays = (double)mFile.ProjectHeader.FinishDate.Subtract(mFile.ProjectHeader.StartDate).TotalDays;

                // This span runs from the earliest start date to the latest finish date over every
                // non-null Task in mFile.AllTasks.
                if (selectionNumber == 6)
                //selected tasks
                {
                    long minDate = DateTime.MaxValue.Ticks;
                    long maxDate = DateTime.MinValue.Ticks;

                    foreach (object o in mFile.AllTasks)
                    {
                        if (o != null && o is Task)
                        {
                            Task t = (Task)o;
                            if (!t.IsNull)
                            {
                                // The comparison uses the full timestamp but stores the date-only
                                // ticks. With no tasks the extremes stay at MaxValue and MinValue,
                                // the span comes out hugely negative, and the weight falls into
                                // the days range.
                                if (t.Start.Ticks < minDate) minDate = t.Start.Date.Ticks;
                                if (t.Finish.Ticks > maxDate) maxDate = t.Finish.Date.Ticks;
                            }
                        }
                    }

                    zoomDays = (new DateTime(maxDate)).Subtract(new DateTime(minDate)).TotalDays;
                }

                // weight is days per 36-pixel interval; for example, 7 days over 20 intervals
                // gives 0.35, and 30 days over 20 gives 1.5.
                weight = zoomDays / intervals;

                // Below 0.25 days per interval, the bottom tier shows single days under a one-week
                // middle tier.
                if (weight < 0.25)
                {
                    ts.BottomTier.Units = UnitsTypes.Days;
                    ts.MiddleTier.Units = UnitsTypes.OneWeek;
                    ts.BottomTier.Count = 1;
                    ts.MiddleTier.Count = 1;
                }

                // This range overlaps the next one: for weights from 1 to under 5 both blocks run,
                // and the later one wins, so 0.35 ends as weeks over thirds of months.
                if (weight >= 0.25 && weight < 5)
                {
                    ts.BottomTier.Units = UnitsTypes.OneWeek;
                    ts.MiddleTier.Units = UnitsTypes.ThirdOfMonth;
                    ts.BottomTier.Count = 1;
                    ts.MiddleTier.Count = 1;
                }

                // This block runs last and so wins for 1 to under 8: 1.5 ends as thirds of months
                // over quarters. A weight of 8 or more matches no block, and the tiers stay
                // unchanged.
                if (weight >= 1 && weight < 8)
                {
                    ts.BottomTier.Units = UnitsTypes.ThirdOfMonth;
                    ts.MiddleTier.Units = UnitsTypes.Quarter;
                    ts.BottomTier.Count = 1;
                    ts.MiddleTier.Count = 1;
                }
            }
            catch (Exception ex)
            {
                successPacket.Error = true;
                successPacket.ErrorMessage = ex.Message;
            }
            return successPacket;
        }

        [WebMethod]
        public static HasZoomPacket ViewHasZoom(string viewName)
        {
            // Tells the client whether zoom in and zoom out buttons should be enabled for the
            // named view.
            HasZoomPacket zoomPacket = new HasZoomPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ViewData view = mFile.Views[viewName];
                Timescale ts = view.Timescale;

                switch (view.ScreenType)
                {
                    // For the network diagram list, the session percent (100 when unset) can still
                    // go in while under 200 and out while over 25, the same bounds that ZoomTo
                    // snaps to.
                    case ScreenTypes.NetworkDiagramList: zoomPacket.HasZoomIn = ((int)(HttpContext.Current.Session["Zoom"] ?? 100)) < 200;
                        zoomPacket.HasZoomOut = ((int)(HttpContext.Current.Session["Zoom"] ?? 100)) > 25;
                        break;
                    // Timescale-based screens start with both directions enabled, and all other
                    // screen types get neither.
                    case ScreenTypes.GanttList:
                    case ScreenTypes.Gantt:
                    case ScreenTypes.PERTChart:
                    case ScreenTypes.ResourceUsage:
                    case ScreenTypes.TaskUsage:
                zoomPacket.HasZoomIn = true;
                zoomPacket.HasZoomOut = true;
                break;
            default: zoomPacket.HasZoomIn = false;
                zoomPacket.HasZoomOut = false;
                break;
                }

                // The tier checks below run for any screen type that is still enabled, including
                // the network diagram, and they use the view's bottom tier.
                if (zoomPacket.HasZoomIn)
                {
                    // A bottom tier of one day, or of None, has no smaller step for ZoomIn to go
                    // to, because ZoomIn lowers units by decrementing the enum.
                    if (ts.BottomTier.Units == UnitsTypes.Days && ts.BottomTier.Count == 1)
                        zoomPacket.HasZoomIn = false;

                    if (ts.BottomTier.Units == UnitsTypes.None)
                        zoomPacket.HasZoomIn = false;

                    
                }
                if (zoomPacket.HasZoomOut)
                {
                    // No zoom out is offered once the bottom tier is HalfYear with a count above
                    // 1, or has any unit ordered after HalfYear.
                    if (ts.BottomTier.Units == UnitsTypes.HalfYear && ts.BottomTier.Count > 1)
                        zoomPacket.HasZoomOut = false;

                    if (ts.BottomTier.Units > UnitsTypes.HalfYear)
                        zoomPacket.HasZoomOut = false;

                    
                }

                // HasZoom is set when at least one direction is still enabled.
                zoomPacket.HasZoom = zoomPacket.HasZoomIn || zoomPacket.HasZoomOut;

            }
            catch (Exception ex)
            {
                zoomPacket.Error = true;
                zoomPacket.ErrorMessage = ex.Message;
                return zoomPacket;
            }
            return zoomPacket;
        }

        /// <summary>
        /// Zooms the timescale in by one step on each tier.
        /// </summary>
        public static void ZoomIn(MPPFile mFile, Timescale mTimescale)
        {
            #region ZoomIn
            // Tiers are updated from top to bottom, and each is compared with the tier below it
            // before that tier has moved. The top tier steps down only while it differs from the
            // middle tier, and the middle only while it differs from the bottom, so the upper
            // tiers do not step below the tier beneath them. This relies on UnitsTypes being
            // ordered from small to large units.
            if (mTimescale.TopTier.Units != mTimescale.MiddleTier.Units)
            {
                mTimescale.TopTier.Units--;
                // Each changed tier gets its default date label, with the tier index passed as 3
                // for the top, 2 for the middle and 1 for the bottom.
                mTimescale.TopTier.Label = mFile.DatePattern.GetTimescaleDefaultID(3, mTimescale.TopTier.Units);
            }

            if (mTimescale.MiddleTier.Units != mTimescale.BottomTier.Units)
            {
                mTimescale.MiddleTier.Units--;
                mTimescale.MiddleTier.Label = mFile.DatePattern.GetTimescaleDefaultID(2, mTimescale.MiddleTier.Units);
            }

            // None is the floor for the bottom tier; ViewHasZoom stops offering zoom in at that
            // point or at one day.
            if (mTimescale.BottomTier.Units != UnitsTypes.None)
            {
                mTimescale.BottomTier.Units--;
                mTimescale.BottomTier.Label = mFile.DatePattern.GetTimescaleDefaultID(1, mTimescale.BottomTier.Units);
            }

            // When GanttUnit.Compare rejects the bottom unit and count against the middle unit and
            // count, the bottom count is reset to the middle count.
            if (!GanttUnit.Compare(mTimescale.BottomTier.Units, mTimescale.BottomTier.Count, mTimescale.MiddleTier.Units, mTimescale.MiddleTier.Count))
            {
                mTimescale.BottomTier.Count = mTimescale.MiddleTier.Count;
            }
            #endregion
        }

        /// <summary>
        /// Zooms the timescale out by one step on each tier, reverse of ZoomIn.
        /// </summary>
        public static void ZoomOut(MPPFile mFile, Timescale mTimescale)
        {
            #region ZoomOut
            // The bottom tier steps up only while it differs from the middle tier, and it is
            // checked before the middle moves.
            if (mTimescale.BottomTier.Units != mTimescale.MiddleTier.Units)
            {
                mTimescale.BottomTier.Units++;
                mTimescale.BottomTier.Label = mFile.DatePattern.GetTimescaleDefaultID(1, mTimescale.BottomTier.Units);
            }

            // The middle and top tiers stop stepping up once they reach ThreeMonth; the bottom
            // tier has no such cap here and is bounded only by the middle tier.
            if (mTimescale.MiddleTier.Units != UnitsTypes.ThreeMonth)
            {
                mTimescale.MiddleTier.Units++;
                mTimescale.MiddleTier.Label = mFile.DatePattern.GetTimescaleDefaultID(2, mTimescale.MiddleTier.Units);
            }

            if (mTimescale.TopTier.Units != UnitsTypes.ThreeMonth)
            {
                mTimescale.TopTier.Units++;
                mTimescale.TopTier.Label = mFile.DatePattern.GetTimescaleDefaultID(3, mTimescale.TopTier.Units);
            }

            // Uses the same count reset as ZoomIn after the units have changed.
            if (!GanttUnit.Compare(mTimescale.BottomTier.Units, mTimescale.BottomTier.Count, mTimescale.MiddleTier.Units, mTimescale.MiddleTier.Count))
            {
                mTimescale.BottomTier.Count = mTimescale.MiddleTier.Count;
            }
            #endregion
        }

        [WebMethod]
        public static TaskFormResourcesPacket GetTaskFormResourcesTable(int taskId)
        {
            // Builds one row per resource assignment for the task form's resources grid.
            TaskFormResourcesPacket resourcesPacket = new TaskFormResourcesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                // An unknown task ID returns an empty packet without the Error flag, so the client
                // simply shows an empty table.
                Task task = Utils.GetTaskWithID(mFile, taskId);
                if (task == null)
                {
                    return resourcesPacket;
                }
                // The loop bound comes from ResourceNames, but the rows are read from
                // ResourceAssignments at the same index, so the two must line up; an index past
                // the assignments throws and is reported through the catch.
                int count = task.ResourceNames.Count();
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ResourceAssignment assignment = (ResourceAssignment)task.ResourceAssignments[i];
                        TaskFormResourceItem item = new TaskFormResourceItem();
                        item.ID = assignment.ResourceUniqueID;
                        item.ResourceName = assignment.ResourceName;
                        // Work is formatted with the user's language, while Units uses plain
                        // ToString.
                        item.Work = assignment.Work.ToString(lang);
                        item.Units = assignment.Units.ToString();
                        resourcesPacket.ResourceItems.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                resourcesPacket.Error = true;
                resourcesPacket.ErrorMessage = ex.Message;
                return resourcesPacket;
            }

            return resourcesPacket;
        }

        [WebMethod]
        public static TaskFormPredecesorsPacket GetTaskFormPredecesorsTable(int taskId)
        {
            TaskFormPredecesorsPacket predPacket = new TaskFormPredecesorsPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                Task task = Utils.GetTaskWithID(mFile, taskId);
                if (task == null)
                {
                    return predPacket;
                }
                // Each predecessor relation gives the related task's ID and name, the link type
                // text and the lag.
                int count = task.Predecessors.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        TaskFormPredecesorItem item = new TaskFormPredecesorItem();
                        item.ID = task.Predecessors[i].RelTask.ID;
                        item.PredecesorName = task.Predecessors[i].RelTask.Name;
                        item.Type = task.Predecessors[i].TypeString;
                        MPPRelation pred = task.Predecessors[i];
                        // A relation without a duration is shown as a zero lag, built from "0"
                        // against the task's file and formatted in the user's language.
                        item.Lag = pred.Duration != null ? pred.Duration.ToString(lang) : new MPPDuration(task.ParentFile, "0").ToString(lang) ;
                        predPacket.PredecesorsItems.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                predPacket.Error = true;
                predPacket.ErrorMessage = ex.Message;
                return predPacket;
            }

            return predPacket;
        }

        [WebMethod]
        public static TaskFormSuccesorsPacket GetTaskFormSuccesorsTable(int taskId)
        {
            TaskFormSuccesorsPacket succPacket = new TaskFormSuccesorsPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                Task task = Utils.GetTaskWithID(mFile, taskId);
                if (task == null)
                {
                    return succPacket;
                }
                // This mirrors the predecessor table, reading from task.Successors instead.
                int count = task.Successors.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        TaskFormSuccesorItem item = new TaskFormSuccesorItem();
                        item.ID = task.Successors[i].RelTask.ID;
                        item.SuccesorName = task.Successors[i].RelTask.Name;
                        item.Type = task.Successors[i].TypeString;
                        MPPRelation succ = task.Successors[i];
                        // A missing duration is shown as zero lag, as in the predecessor table.
                        item.Lag = succ.Duration != null ? succ.Duration.ToString(lang) : new MPPDuration(task.ParentFile, "0").ToString(lang);
                        succPacket.SuccesorsItems.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                succPacket.Error = true;
                succPacket.ErrorMessage = ex.Message;
                return succPacket;
            }

            return succPacket;
        }

        [WebMethod]
        public static TaskFormResourceSchedulePacket GetTaskFormResourceScheduleTable(int taskId)
        {
            TaskFormResourceSchedulePacket resSchedulePacket = new TaskFormResourceSchedulePacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                Task task = Utils.GetTaskWithID(mFile, taskId);
                if (task == null)
                {
                    return resSchedulePacket;
                }
                // The loop bound comes from ResourceNames while rows come from ResourceAssignments
                // by the same index, as in the resources table.
                int count = task.ResourceNames.Count();
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ResourceAssignment assignment = (ResourceAssignment)task.ResourceAssignments[i];
                        ResourceScheduleItem item = new ResourceScheduleItem();
                        item.ID = assignment.ResourceUniqueID;
                        item.ResourceName = assignment.ResourceName;
                        item.Work = assignment.Work.ToString(lang);
                        // Delay is left unset when the assignment has none.
                        if (assignment.Delay != null)
                        {
                            item.Delay = assignment.Delay.ToString(lang); 
                        }
                        // In a .NET custom date format the "/" stands for the culture's date
                        // separator; the formatted date then goes through
                        // Utils.CheckDateCorrection before it is sent.
                        item.Finish = Utils.CheckDateCorrection(assignment.Finish.Date.ToString("MM/dd/yyyy"));
                        // Leveling delay and RD are always sent as empty strings.
                        item.LevelingDelay = "";
                        item.RD = "";
                        item.Start = Utils.CheckDateCorrection(assignment.Start.Date.ToString("MM/dd/yyyy")); 
                        resSchedulePacket.ResourceScheduleItems.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                resSchedulePacket.Error = true;
                resSchedulePacket.ErrorMessage = ex.Message;
                return resSchedulePacket;
            }

            return resSchedulePacket;
        }

        [WebMethod]
        public static TaskFormResourceWorkPacket GetTaskFormResourceWorkTable(int taskId)
        {
            TaskFormResourceWorkPacket resWorkPacket = new TaskFormResourceWorkPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                Task task = Utils.GetTaskWithID(mFile, taskId);
                if (task == null)
                {
                    return resWorkPacket;
                }
                int count = task.ResourceNames.Count();
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ResourceAssignment assignment = (ResourceAssignment)task.ResourceAssignments[i];
                        ResourceWorkItem item = new ResourceWorkItem();
                        item.ID = assignment.ResourceUniqueID;
                        item.ResourceName = assignment.ResourceName;
                        item.Work = assignment.Work.ToString(lang);
                        item.Units = assignment.Units.ToString();
                        // Actual and remaining work are filled only when actual work exists;
                        // otherwise both stay unset.
                        MPPWork actWork = assignment.ActualWork;
                        if (actWork != null)
                        {
                            item.ActualWork = actWork.ToString(lang);
                            // Remaining work is total work minus actual work, formatted with plain
                            // ToString rather than with the language like the other work values.
                            item.RemainingWork = (assignment.Work - actWork).ToString();
                        }

                        MPPWork basWork = assignment.BaselineWork;
                        if (basWork != null)
                        {
                            item.BaselineWork = basWork.ToString(lang);
                        }

                        // Baseline and overtime work are each optional and left unset when
                        // missing.
                        MPPWork ovrWork = assignment.OvertimeWork;
                        if (ovrWork != null)
                        {
                            item.OvertimeWork = ovrWork.ToString(lang);
                        }
                        resWorkPacket.ResourceWorkItems.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                resWorkPacket.Error = true;
                resWorkPacket.ErrorMessage = ex.Message;
                return resWorkPacket;
            }

            return resWorkPacket;
        }

        [WebMethod]
        public static TaskFormResourceCostPacket GetTaskFormResourceCostTable(int taskId)
        {
            TaskFormResourceCostPacket resCostPacket = new TaskFormResourceCostPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                Task task = Utils.GetTaskWithID(mFile, taskId);
                if (task == null)
                {
                    return resCostPacket;
                }
                int count = task.ResourceNames.Count();
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ResourceAssignment assignment = (ResourceAssignment)task.ResourceAssignments[i];
                        ResourceCostItem item = new ResourceCostItem();
                        item.ID = assignment.ResourceUniqueID;
                        item.ResourceName = assignment.ResourceName;
                        item.Units = assignment.Units.ToString();
                        // Cost values are sent as the plain ToString of the Cost amount, without
                        // language formatting.
                        item.Cost = assignment.Cost.Cost.ToString();
                        MPPCost baselineCost = assignment.BaselineCost;
                        if (baselineCost != null)
                        {
                            item.BaselineCost = baselineCost.Cost.ToString();
                        }

                        // Remaining cost is cost minus actual cost: cost 500 and actual 200 give
                        // 300. With no actual cost, remaining equals the full cost string.
                        MPPCost actualCost = assignment.ActualCost;
                        if(actualCost != null)
                        {
                            item.ActualCost = actualCost.Cost.ToString();
                            item.RemainingCost = (assignment.Cost.Cost - actualCost.Cost).ToString();
                        }
                        else
                        {
                            item.RemainingCost = item.Cost;
                        }
                        resCostPacket.ResourceCostItems.Add(item);
                    }
                }

            }
            catch (Exception ex)
            {
                resCostPacket.Error = true;
                resCostPacket.ErrorMessage = ex.Message;
                return resCostPacket;
            }

            return resCostPacket;
        }

        [WebMethod]
        public static TaskFormNotesPacket GetTaskFormNotesTable(int taskId)
        {
            TaskFormNotesPacket notesPacket = new TaskFormNotesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                Task task = Utils.GetTaskWithID(mFile, taskId);
                if (task == null)
                {
                    return notesPacket;
                }
                // Notes are returned as the task's plain NotesText; an unknown ID leaves them
                // unset without an error.
                notesPacket.Notes = task.NotesText; 

            }
            catch (Exception ex)
            {
                notesPacket.Error = true;
                notesPacket.ErrorMessage = ex.Message;
                return notesPacket;
            }

            return notesPacket;
        }

        [WebMethod]
        public static ResourceFormNotesPacket GetResourceFormNotes(int resourceId)
        {
            ResourceFormNotesPacket notesPacket = new ResourceFormNotesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);


                // Resources are looked up by ID the same way tasks are; an unknown ID returns an
                // empty packet without an error.
                Resource resource = Utils.GetResourceWithID(mFile,resourceId);
                if (resource == null)
                {
                    return notesPacket;
                }
                notesPacket.Notes = resource.NotesText; 

            }
            catch (Exception ex)
            {
                notesPacket.Error = true;
                notesPacket.ErrorMessage = ex.Message;
                return notesPacket;
            }

            return notesPacket;
        }
    }



}
