/*
 * Static web methods on the Views page answer the client's AJAX calls, and most of them open the
 * project through Utils.OpenMppFile with the loaded language, look up a view by name and return a
 * packet built from it. They cover the view width and per-day resource allocation for drawing, the
 * task, resource and calendar form packets, print checks, zoom, and the tables of the task form.
 * Zoom works in two ways: the view named "Network Diagram" keeps a percentage in the session key
 * "Zoom", while timescale views are zoomed by changing their Timescale tiers in place through
 * ZoomIn and ZoomOut. InitZoomPacket and ViewHasZoom read the same session key. Most methods catch
 * any exception and return it as Error and ErrorMessage on the packet, but the form, calendar,
 * print-engine and print-check methods have no try block, so their exceptions reach the web method
 * caller.
 */
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using Velvario.Web.Print;
using Velvario.Web.Print.Gantt_Chart;
using Velvario.Web.View;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;
namespace Velvario.Web
{
    public partial class Views : System.Web.UI.Page
    {
        /// <summary>
        /// returns the View Width, the Timescale Height and whether unassigned items are hidden
        /// </summary>
        /// <param name="viewname"> name of viewweb</param>
        [System.Web.Services.WebMethod]
        public static ViewParametersPacket GetViewParameters(string viewname)
        {
            // Width per day of the timeline; the total width below is TotalDays times this value.
            float sizeColumn;
            try
            {
                // Any exception from here on, such as from a failed load or view lookup, is turned
                // into an error packet by the catch.
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                ViewData viewData = mFile.Views[viewname];
                Timescale timeScale = viewData.Timescale;

                var StartDate = mFile.ProjectHeader.StartDate;
                var FinishDate = mFile.ProjectHeader.FinishDate;

                // Stays -1 for view types other than agenda and task usage, and is passed to
                // GetStep as it is.
                int PreferedMaxWidth = -1;
                bool hideAgenda = false;
                bool hideUnassigned = false;
                // Calendar views only shift the start by one day and keep the raw finish; other
                // views have both dates adjusted to the timescale by Utils before the span is
                // measured.
                if (viewData.ScreenType == ScreenTypes.Calendar)
                {
                    StartDate = StartDate.AddDays(1);
                }
                else
                {
                    StartDate = Utils.CorrectStartDate(StartDate, viewData.Timescale);
                    FinishDate = Utils.CorrectFinishDate(FinishDate, viewData.Timescale);
                }

                // Both agenda views cap the column at 50 and later replace the computed width with
                // a fixed span.
                if (viewData.ScreenType == ScreenTypes.AgendaResource || viewData.ScreenType == ScreenTypes.AgendaTask)
                {
                    PreferedMaxWidth = 50;
                    hideAgenda = true;
                }

                if (viewData.ScreenType == ScreenTypes.TaskUsage)
                {
                    PreferedMaxWidth = 45;
                }

                if (viewData.ScreenType == ScreenTypes.ResourceUsage)
                {
                    // Only resource usage views report HideUnassigned; every other type sends
                    // false.
                    hideUnassigned = viewData.TPLayout.HideUnassigned;
                }

                // The fourth argument is true when the bottom and middle tiers have the same units
                // and count; the result is the per-day step used for the width.
                sizeColumn = GanttUnit.GetStep(timeScale.BottomTier.Units, timeScale.Size, timeScale.BottomTier.Count, timeScale.BottomTier.Units == timeScale.MiddleTier.Units && timeScale.BottomTier.Count == timeScale.MiddleTier.Count, 100, PreferedMaxWidth);

                // The width is at least 1200. For example, a 60-day span at a step of 15 gives
                // 900, which is raised to 1200 and then becomes 1500 after the 300 added below.
                int width = Math.Max(1200, Convert.ToInt32((FinishDate - StartDate).TotalDays * sizeColumn));
                // Agenda widths ignore the project dates and the 1200 floor: resource agenda is 14
                // × 50 = 700 and task agenda is 21 × 50 = 1050.
                if (hideAgenda)
                {
                    if (viewData.ScreenType == ScreenTypes.AgendaResource)
                        width = Convert.ToInt32(new TimeSpan(14, 0, 0, 0).TotalDays * PreferedMaxWidth);
                    else
                        width = Convert.ToInt32(new TimeSpan(21, 0, 0, 0).TotalDays * PreferedMaxWidth);

                }
                else
                {
                    // Non-agenda views get a fixed 300 added on top of the timeline width.
                    width += 300;
                }
                return new AJAX.ViewParametersPacket
                {
                    ViewName = viewname,
                    Width = width,
                    TimescaleHeight = viewData.Timescale.Height,
                    HideUnassigned = hideUnassigned
                };
            }
            catch (Exception ex)
            {
                // Only the exception message is returned; ViewName, Width and the other fields
                // keep their defaults.
                return new AJAX.ViewParametersPacket { Error = true, ErrorMessage = ex.Message };
            }

        }

        /// <summary>
        /// Builds one entry per working day on which a resource is loaded, so the client can draw
        /// its allocation over the project's columns at a fixed column width of 45.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.ResourceAllocationPacket GetResourceAllocation(string viewname, int uniqueId)
        {
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                ViewData viewData = mFile.Views[viewname];
                Timescale timeScale = viewData.Timescale;

                // If this lookup gives null, the next lines throw and the catch returns an error
                // packet.
                Resource resource = mFile.getResourceByUniqueID(uniqueId);
                viewData.Tag = resource;
                // A resource that is not a work resource is reported as material.
                bool isMaterial = !resource.IsWork();

                MPXCalendar calendar = mFile.GetProjectCalendar();

                var StartDate = mFile.ProjectHeader.StartDate;
                var FinishDate = mFile.ProjectHeader.FinishDate;

                StartDate = Utils.CorrectStartDate(StartDate, viewData.Timescale);
                FinishDate = Utils.CorrectFinishDate(FinishDate, viewData.Timescale);

                int PreferedMaxWidth = 45;
                float sizeColumn;
                // The column width is fixed here rather than taken from GanttUnit.GetStep as in
                // GetViewParameters.
                sizeColumn = PreferedMaxWidth;

                // As in GetViewParameters, the width has a floor of 1200. For example, a 10-day
                // project gives 450, which is raised to 1200.
                int width = Math.Max(1200, Convert.ToInt32((FinishDate - StartDate).TotalDays * sizeColumn));

                int column = 0;
                decimal maxPeak = 0;
                List<ResourceAllocation> allocations = new List<ResourceAllocation>();
                DateTime start = StartDate;
                // The loop walks one day per column until the column's left edge reaches the
                // width, so it can run past FinishDate. With width 1200 and step 45 it runs while
                // days < 26.67, which covers days 0 to 26 (27 columns).
                while ((start - StartDate).TotalDays * sizeColumn < width)
                {
                    // Non-working days add no entry but still advance the column, so ColumnIndex
                    // stays in step with the day grid.
                    if (calendar.isWorkingDate(start))
                    {
                        ResourceAllocation allocation = new ResourceAllocation();
                        allocation.ColumnIndex = column;
                        allocation.MaxUnits = resource.MaxUnits.Percent;
                        // The peak over the one-day interval starting at start is scaled to a
                        // percent, so 0.5 becomes 50.
                        allocation.PeakUnits = (decimal)(double)resource.TPDList.GetIntervalPeak(start, start.AddDays(1)) * 100;
                        // Days with no load are left out, so the client gets a sparse list keyed
                        // by ColumnIndex.
                        if (allocation.PeakUnits > 0)
                        {
                            allocations.Add(allocation);
                        }
                        // maxPeak only counts working days and stays 0 when the resource has no
                        // load.
                        maxPeak = Math.Max(maxPeak, allocation.PeakUnits);
                    }
                    start = start.AddDays(1);
                    column++;
                }

                AJAX.ResourceAllocationPacket packet = new AJAX.ResourceAllocationPacket();
                packet.ColumnWidth = sizeColumn;
                packet.MaxPeakUnits = maxPeak;
                packet.IsMaterial = isMaterial;
                packet.Allocations.AddRange(allocations);
                return packet;
            }
            catch (Exception ex)
            {
                return new AJAX.ResourceAllocationPacket { Error = true, ErrorMessage = ex.Message };
            }
        }

        [System.Web.Services.WebMethod]
        public static AJAX.SwitchViewPacket ChangeCalendarViewPeriod(int month, int year)
        {
            // The DateTime constructor throws for a month outside 1–12 or an invalid year, and
            // with no try block the exception reaches the caller.
            DateTime visibleDate = new DateTime(year, month, 1);
            Lang lang = Utils.LoadLanguage();
            MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            // Always uses the calendar view (its name in the user's language), whatever view is active.
            string viewName = Utils.LangValue(lang, "kView_Calendar");
            ViewData viewData = mFile.Views[viewName];
            ISwitchView switchView = new CalendarView(visibleDate, mFile, viewData);
            return switchView.GetSwitchViewPacket();
        }

        /// <summary>
        /// The isNext flag is passed unchanged to TaskFormView; exceptions are not caught here.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.SwitchViewPacket GetTaskFormPacket(int taskID, bool isNext, string viewName)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ViewData viewData = mFile.Views[viewName];
            ISwitchView switchView = new TaskFormView(mFile, viewData, taskID, isNext);
            return switchView.GetSwitchViewPacket();
        }

        /// <summary>
        /// Same as GetTaskFormPacket, but uses the TaskFormView constructor that takes no isNext
        /// flag.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.SwitchViewPacket GetTaskFormPacket2(int taskID, string viewName)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ViewData viewData = mFile.Views[viewName];
            ISwitchView switchView = new TaskFormView(mFile, viewData, taskID);
            return switchView.GetSwitchViewPacket();
        }

        /// <summary>
        /// Resource counterpart of GetTaskFormPacket, passing isNext to ResourceFormView;
        /// exceptions are not caught here.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.SwitchViewPacket GetResourceFormPacket(int resourceID, bool isNext, string viewName)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ViewData viewData = mFile.Views[viewName];
            ISwitchView switchView = new ResourceFormView(mFile, viewData, resourceID, isNext);
            return switchView.GetSwitchViewPacket();
        }
        /// <summary>
        /// Same as GetResourceFormPacket, but uses the ResourceFormView constructor without isNext.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.SwitchViewPacket GetResourceFormPacket2(int resourceID, string viewName)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ViewData viewData = mFile.Views[viewName];
            ISwitchView switchView = new ResourceFormView(mFile, viewData, resourceID);
            return switchView.GetSwitchViewPacket();
        }
        /// <summary>
        /// Built only from the language; no project file is opened.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.TaskDependencyPacket GetTaskDependencyPackage()
        {
            Lang lang = Utils.LoadLanguage();
            return new AJAX.TaskDependencyPacket(lang);
        }
        /// <summary>
        /// Returns an empty packet once PrintManager has run; exceptions are not caught.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.Packet InitializePrintEngine()
        {
            PrintManager.InitializePrintEngine();
            return new Packet();
        }
        /// <summary>
        /// Reports an error when there is nothing to print: either no project could be opened, or
        /// the active view has no items of the kind it shows.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.Packet CheckDataForPrint()
        {
            Packet packet = new Packet();
            MPPFile mFile = Utils.OpenMppFile("", "", Utils.LoadLanguage());
            if (mFile == null)
            {
                packet.Error = true;
                // This message is fixed English text, because no project, and so no language from
                // it, is available here.
                packet.ErrorMessage = "Please open a project first, then try again!";
            }
            else
            {
                // Task views are checked against AllTasks; a view of any other item type is
                // checked against AllResources.
                if (mFile.ActiveViewData.ItemsType == ClassType.Task)
                {
                    if (mFile.ActiveViewData.AllTasks.Count == 0)
                    {
                        packet.Error = true;

                    }
                }
                else if (mFile.ActiveViewData.AllResources.Count == 0)
                {
                    packet.Error = true;
                }
                if (packet.Error)
                {
                    // The localized message is set only for the empty-data cases; the no-project
                    // message above is kept as it is.
                    packet.ErrorMessage = Utils.LangValue(mFile.Lang, "kFRMMain_MessageNoDataPrint");
                }
            }
            return packet;
        }

        #region ZOOM Packets
        /// <summary>
        /// Fills the zoom dialog's labels from the language and adds the network zoom percentage
        /// stored in the session, if there is one.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.ZoomPacket InitZoomPacket()
        {
            AJAX.ZoomPacket packet = new AJAX.ZoomPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                packet.Title = Utils.LangValue(lang, "kView_Zoom");
                packet.ZoomTo = Utils.LangValue(lang, "kFRMZoom_ZoomTo");
                packet.Weeks = Utils.LangValue(lang, "kFRMZoom_Custom_Weeks");
                packet.Months = Utils.LangValue(lang, "kFRMZoom_Custom_Months");
                packet.SelectedTask = Utils.LangValue(lang, "kFRMZoom_SelectedTasks");
                packet.EntireProject = Utils.LangValue(lang, "kFRMZoom_Entire");
                packet.Custom = Utils.LangValue(lang, "kFRMZoom_Custom");
                packet.Days = Utils.LangValue(lang, "kFRMZoom_Custom_Days");
                packet.Weeks = Utils.LangValue(lang, "kFRMZoom_Custom_Weeks");
                packet.ThirdOfMonths = Utils.LangValue(lang, "kFRMZoom_Custom_Thirds_of_Months");
                packet.Months = Utils.LangValue(lang, "kFRMZoom_Custom_Months");
                packet.Quarters = Utils.LangValue(lang, "kFRMZoom_Custom_Quarters");
                packet.Halfs = Utils.LangValue(lang, "kFRMZoom_Custom_HalfYears");
                packet.Years = Utils.LangValue(lang, "kFRMZoom_Custom_Years");
                packet.OneMonth = Utils.LangValue(lang, "kFRMZoom_Month");
                packet.OneWeek = Utils.LangValue(lang, "kFRMZoom_Week");
                packet.TwoWeeks = Utils.LangValue(lang, "kFRMZoom_2Weeks");
                packet.ThreeMonths = Utils.LangValue(lang, "kFRMZoom_3Months");
                packet.OneYear = Utils.LangValue(lang, "kFRMZoom_Year");
                // Zoom is copied only when the session holds a value, and that value must be a
                // boxed int or the cast throws into the catch.
                if (HttpContext.Current.Session["Zoom"] != null)
                    packet.Zoom = (int)HttpContext.Current.Session["Zoom"];
                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }
        /// <summary>
        /// Either steps the zoom in or out, when exactly one of zoomIn and zoomOut is true, or
        /// applies a selected zoom given by selectionNumber.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.SuccessPacket ZoomTo(bool zoomIn, bool zoomOut, int selectionNumber, string selectionArgument, string selectionCount, string viewName, int width)
        {
            AJAX.SuccessPacket packet = new AJAX.SuccessPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                ViewData viewData = mFile.Views[viewName];

                int zoomFlag;

                // The percentage path is chosen by this exact view name, not by ScreenType as in
                // ViewHasZoom.
                if (viewName == "Network Diagram")
                {
                    // The stored zoom is read only for a step in or out. With no zoom stored in
                    // the session yet it is 100, as the network diagram view starts.
                    zoomFlag = 0;
                    if (zoomIn != zoomOut)
                        zoomFlag = (int)(HttpContext.Current.Session["Zoom"] ?? 100);
                    // Zoom in moves to the next higher step of 50, 75, 100, 150, 200. For example
                    // 80 becomes 100, 30 becomes 50, and 200 or more stays unchanged.
                    if (zoomIn == true && zoomOut == false)
                    {
                        if (zoomFlag < 50)
                            zoomFlag = 50;
                        else if (zoomFlag < 75)
                            zoomFlag = 75;
                        else if (zoomFlag < 100)
                            zoomFlag = 100;
                        else if (zoomFlag < 150)
                            zoomFlag = 150;
                        else if (zoomFlag < 200)
                            zoomFlag = 200;

                        HttpContext.Current.Session["Zoom"] = zoomFlag;
                        return packet;
                    }
                    else
                        if (zoomIn == false)
                            if (zoomOut == true)
                            {
                                // Zoom out moves to the next lower step of 150, 100, 75, 50, 25.
                                // For example 120 becomes 100, and 25 or less stays unchanged.
                                if (zoomFlag > 150)
                                    zoomFlag = 150;
                                else if (zoomFlag > 100)
                                    zoomFlag = 100;
                                else if (zoomFlag > 75)
                                    zoomFlag = 75;
                                else if (zoomFlag > 50)
                                    zoomFlag = 50;
                                else if (zoomFlag > 25)
                                    zoomFlag = 25;

                                HttpContext.Current.Session["Zoom"] = zoomFlag;
                                return packet;
                            }

                    // Selection 7 takes a custom percentage from selectionCount, and a failed
                    // parse leaves zoomFlag at 0. Any other selection number is used directly as
                    // the percentage.
                    if (selectionNumber == 7)
                    {
                        int.TryParse(selectionCount, out zoomFlag);
                    }
                    else
                    {
                        zoomFlag = selectionNumber;
                    }

                    // The result is clamped to 15–200, and 0 or less means 100. For example "abc"
                    // gives 0 and then 100, "5" gives 15, and "300" gives 200.
                    if (zoomFlag <= 0)
                    {
                        zoomFlag = 100;
                    }
                    if (zoomFlag < 15)
                    {
                        zoomFlag = 15;
                    }
                    if (zoomFlag > 200)
                    {
                        zoomFlag = 200;
                    }
                    HttpContext.Current.Session["Zoom"] = zoomFlag;
                    return packet;
                }

                // Every other view zooms by changing this Timescale object in place.
                Timescale oTimescale = viewData.Timescale;

                // When both flags are true or both are false, neither branch runs and the
                // selection path below is used instead.
                if (zoomIn == true && zoomOut == false)
                {
                    ZoomIn(mFile, oTimescale);
                    return packet;
                }
                else
                    if (zoomIn == false)
                        if (zoomOut == true)
                        {
                            ZoomOut(mFile, oTimescale);
                            return packet;
                        }

                // days stays 1 for any selection number other than 1–6.
                double days = 1;
                double zoom = 1;
                int preferedMaxWidth;

                DateTime oStart = DateTime.MaxValue;
                DateTime oFinish = DateTime.MinValue;

                // Integer division: a width of 1080 gives 30. A width under 36 gives 0, and then
                // the double division below gives infinity or NaN, so no tier branch matches and
                // the timescale is left unchanged.
                preferedMaxWidth = width / 36;

                if (selectionNumber == 1)
                {
                    days = 7;
                }

                if (selectionNumber == 2)
                {
                    days = 14;
                }

                //zoom to month
                if (selectionNumber == 3)
                {
                    days = 30;
                }

                //zoom to quarter
                if (selectionNumber == 4)
                {
                    days = 91;
                }

                //zoom to fit project
                if (selectionNumber == 5)
                {
                    days = mFile.ProjectHeader.FinishDate.Subtract(mFile.ProjectHeader.StartDate).TotalDays;
                }
                // Selection 6 measures from the earliest task start date to the latest task finish
                // date. If no task qualifies, MinValue minus MaxValue gives a large negative span,
                // which leads to the hour/day branch below.
                if (selectionNumber == 6)
                {
                    foreach (object oObject in mFile.AllTasks)
                    {
                        if (oObject != null)
                        {
                            if (oObject is Task)
                            {
                                Task oTask = (Task)oObject;
                                if (!oTask.IsNull)
                                {
                                    if (oTask.Start.Ticks < oStart.Ticks)
                                    {
                                        oStart = oTask.Start.Date;
                                    }

                                    if (oTask.Finish.Ticks > oFinish.Ticks)
                                    {
                                        oFinish = oTask.Finish.Date;
                                    }
                                }
                            }
                        }
                    }
                    days = oFinish.Subtract(oStart).TotalDays;
                }
                // Days per preferred column decides the tiers. With preferedMaxWidth 30, 14 days
                // give 0.47 (day/week), 30 days give 1.0 and 91 days give 3.03 (both week/month),
                // and 365 days give 12.2, which leaves the timescale unchanged.
                zoom = days / preferedMaxWidth;

                if (zoom < 0.25)
                {
                    oTimescale.BottomTier.Units = UnitsTypes.Hour;
                    oTimescale.MiddleTier.Units = UnitsTypes.Day;
                    oTimescale.BottomTier.Count = 1;
                    oTimescale.MiddleTier.Count = 1;
                }

                // The ranges overlap: for a zoom from 1 to below 5 this block runs first and the
                // next block overrides it, so the later check wins.
                if (zoom >= 0.25 && zoom < 5)
                {
                    oTimescale.BottomTier.Units = UnitsTypes.Day;
                    oTimescale.MiddleTier.Units = UnitsTypes.Week;
                    oTimescale.BottomTier.Count = 1;
                    oTimescale.MiddleTier.Count = 1;
                }

                // These branches set only the bottom and middle units and counts; unlike ZoomIn
                // and ZoomOut, they leave the top tier and the labels alone.
                if (zoom >= 1 && zoom < 8)
                {
                    oTimescale.BottomTier.Units = UnitsTypes.Week;
                    oTimescale.MiddleTier.Units = UnitsTypes.Month;
                    oTimescale.BottomTier.Count = 1;
                    oTimescale.MiddleTier.Count = 1;
                }
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
            }
            return packet;
        }
        /// <summary>
        /// Tells the client whether zoom in and zoom out are available for a view, so it can enable
        /// the controls.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.HasZoomPacket ViewHasZoom(string viewName)
        {
            AJAX.HasZoomPacket packet = new AJAX.HasZoomPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                ViewData ovData = mFile.Views[viewName];
                Timescale oTimescale = ovData.Timescale;

                switch (ovData.ScreenType)
                {
                    // Network views use the session percentage, and the timescale checks below
                    // still run on that view's Timescale.
                    case ScreenTypes.Network:
                        // The limits 200 and 25 match the ends of the network ladder in ZoomTo.
                        // No zoom stored in the session counts as 100.
                        packet.HasZoomIn = (int)(HttpContext.Current.Session["Zoom"] ?? 100) < 200;
                        packet.HasZoomOut = (int)(HttpContext.Current.Session["Zoom"] ?? 100) > 25;
                        break;
                    case ScreenTypes.Gantt:
                    case ScreenTypes.TaskUsage:
                    case ScreenTypes.ResourceUsage:
                    case ScreenTypes.AgendaResource:
                    case ScreenTypes.AgendaTask:
                        packet.HasZoomIn = true;
                        packet.HasZoomOut = true;
                        break;
                    default:
                        packet.HasZoomIn = false;
                        packet.HasZoomOut = false;
                        break;
                }

                // Zoom in stops once the bottom tier is a single hour or is already minutes, which
                // are the finest units ZoomIn handles.
                if (packet.HasZoomIn == true)
                {
                    if (oTimescale.BottomTier.Units == UnitsTypes.Hour && oTimescale.BottomTier.Count == 1)
                    {
                        packet.HasZoomIn = false;
                    }
                    if (oTimescale.BottomTier.Units == UnitsTypes.Minute)
                    {
                        packet.HasZoomIn = false;
                    }
                }
                // Zoom out stops at a bottom tier of several years or any unit ordered after Year;
                // this relies on the declaration order of UnitsTypes.
                if (packet.HasZoomOut == true)
                {
                    if (oTimescale.BottomTier.Units == UnitsTypes.Year && oTimescale.BottomTier.Count > 1)
                    {
                        packet.HasZoomOut = false;
                    }
                    if (oTimescale.BottomTier.Units > UnitsTypes.Year)
                    {
                        packet.HasZoomOut = false;
                    }
                }

                packet.HasZoom = packet.HasZoomIn || packet.HasZoomOut;
                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }
        /// <summary>
        /// Makes each tier one step finer by decrementing its UnitsTypes value and resets its label
        /// to the default for that tier (3 top, 2 middle, 1 bottom). Top is handled first and
        /// compared with the middle tier's old units, and middle with the bottom tier's old units,
        /// so a tier that equals the one below it stays put. The bottom tier stops at Minute.
        /// </summary>
        public static void ZoomIn(MPPFile mFile, Timescale mTimescale)
        {
            if (mTimescale.TopTier.Units != mTimescale.MiddleTier.Units)
            {
                mTimescale.TopTier.Units = mTimescale.TopTier.Units - 1;
                mTimescale.TopTier.Label = mFile.DatePattern.GetTimescaleDefaultID(3, mTimescale.TopTier.Units);
            }

            if (mTimescale.MiddleTier.Units != mTimescale.BottomTier.Units)
            {
                mTimescale.MiddleTier.Units = mTimescale.MiddleTier.Units - 1;
                mTimescale.MiddleTier.Label = mFile.DatePattern.GetTimescaleDefaultID(2, mTimescale.MiddleTier.Units);
            }

            if (mTimescale.BottomTier.Units != UnitsTypes.Minute)
            {
                mTimescale.BottomTier.Units = mTimescale.BottomTier.Units - 1;
                mTimescale.BottomTier.Label = mFile.DatePattern.GetTimescaleDefaultID(1, mTimescale.BottomTier.Units);
            }

            // When GanttUnit.Compare reports that the bottom and middle units and counts do not
            // match, the bottom count is set to the middle count.
            if (GanttUnit.Compare(mTimescale.BottomTier.Units, mTimescale.BottomTier.Count, mTimescale.MiddleTier.Units, mTimescale.MiddleTier.Count) == false)
            {
                mTimescale.BottomTier.Count = mTimescale.MiddleTier.Count;
            }
        }
        /// <summary>
        /// Reverse of ZoomIn, working from the bottom up: bottom becomes one step coarser unless it
        /// already equals the middle tier's old units, and middle and top become coarser unless
        /// they are already Quarter. Each changed tier gets its default label, and the bottom count
        /// is then aligned with the middle count the same way as in ZoomIn.
        /// </summary>
        public static void ZoomOut(MPPFile mFile, Timescale mTimescale)
        {
            if (mTimescale.BottomTier.Units != mTimescale.MiddleTier.Units)
            {
                mTimescale.BottomTier.Units = mTimescale.BottomTier.Units + 1;
                mTimescale.BottomTier.Label = mFile.DatePattern.GetTimescaleDefaultID(1, mTimescale.BottomTier.Units);
            }

            if (mTimescale.MiddleTier.Units != UnitsTypes.Quarter)
            {
                mTimescale.MiddleTier.Units = mTimescale.MiddleTier.Units + 1;
                mTimescale.MiddleTier.Label = mFile.DatePattern.GetTimescaleDefaultID(2, mTimescale.MiddleTier.Units);
            }

            if (mTimescale.TopTier.Units != UnitsTypes.Quarter)
            {
                mTimescale.TopTier.Units = mTimescale.TopTier.Units + 1;
                mTimescale.TopTier.Label = mFile.DatePattern.GetTimescaleDefaultID(3, mTimescale.TopTier.Units);
            }
            if (GanttUnit.Compare(mTimescale.BottomTier.Units, mTimescale.BottomTier.Count, mTimescale.MiddleTier.Units, mTimescale.MiddleTier.Count) == false)
            {
                mTimescale.BottomTier.Count = mTimescale.MiddleTier.Count;
            }
        }
        #endregion

        /// <summary>
        /// Lists the task's resource assignments for the task form; an unknown task returns an
        /// empty packet with no error.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.TaskFormResourcesPacket GetTaskFormResourcesTable(int taskId)
        {
            AJAX.TaskFormResourcesPacket packet = new AJAX.TaskFormResourcesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Task taskObj = Utils.GetTaskWithID(mFile, taskId);
                if (taskObj == null)
                {
                    return packet;
                }
                // The count comes from ResourceNames while the items are read from
                // ResourceAssignments, so the loop relies on both having the same length.
                int count = taskObj.ResourceNames.Count();
                TaskFormResourceItem taskFormResourceItem;
                if (count > 0)
                {

                    for (int i = 0; i < count; i++)
                    {
                        taskFormResourceItem = new TaskFormResourceItem();
                        taskFormResourceItem.ID = ((ResourceAssignment)taskObj.ResourceAssignments[i]).ResourceUniqueID;
                        taskFormResourceItem.ResourceName = ((ResourceAssignment)taskObj.ResourceAssignments[i]).ResourceName;
                        taskFormResourceItem.Work = ((ResourceAssignment)taskObj.ResourceAssignments[i]).Work.ToString(lang);
                        // Concatenation turns the units into text, and a null value would give an
                        // empty string.
                        taskFormResourceItem.Units = ((ResourceAssignment)taskObj.ResourceAssignments[i]).Units + "";
                        packet.ResourceItems.Add(taskFormResourceItem);

                    }
                }
                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }

        /// <summary>
        /// Lists the task's predecessors by task ID, name, relation type and lag; an unknown task
        /// returns an empty packet with no error.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.TaskFormPredecesorsPacket GetTaskFormPredecesorsTable(int taskId)
        {
            AJAX.TaskFormPredecesorsPacket packet = new AJAX.TaskFormPredecesorsPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Task taskObj = Utils.GetTaskWithID(mFile, taskId);
                if (taskObj == null)
                {
                    return packet;
                }
                int count = taskObj.Predecessors.Count;
                TaskFormPredecesorItem taskFormPredecesorItem;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        taskFormPredecesorItem = new TaskFormPredecesorItem();
                        taskFormPredecesorItem.ID = taskObj.Predecessors[i].RelTask.ID;
                        taskFormPredecesorItem.PredecesorName = taskObj.Predecessors[i].RelTask.Name;
                        taskFormPredecesorItem.Type = taskObj.Predecessors[i].TypeString;
                        MPPRelation predecessore = taskObj.Predecessors[i];
                        // A relation with no duration is shown as a zero duration built for the
                        // task's file, so the lag column always holds a formatted value.
                        taskFormPredecesorItem.Lag = predecessore.Duration != null ?
                            predecessore.Duration.ToString(lang) :
                            new MPPDuration(taskObj.ParentFile, "0").ToString(lang);
                        packet.PredecesorsItems.Add(taskFormPredecesorItem);
                    }
                }
                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }
        /// <summary>
        /// Mirror of the predecessor table, built from the task's Successors.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.TaskFormSuccesorsPacket GetTaskFormSuccesorsTable(int taskId)
        {
            AJAX.TaskFormSuccesorsPacket packet = new AJAX.TaskFormSuccesorsPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Task taskObj = Utils.GetTaskWithID(mFile, taskId);
                if (taskObj == null)
                {
                    return packet;
                }
                int count = taskObj.Successors.Count;
                TaskFormSuccesorItem taskFormSuccesorItem;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        taskFormSuccesorItem = new TaskFormSuccesorItem();
                        taskFormSuccesorItem.ID = taskObj.Successors[i].RelTask.ID;
                        taskFormSuccesorItem.SuccesorName = taskObj.Successors[i].RelTask.Name;
                        taskFormSuccesorItem.Type = taskObj.Successors[i].TypeString;
                        MPPRelation successor = taskObj.Successors[i];
                        taskFormSuccesorItem.Lag = successor.Duration != null ?
                            successor.Duration.ToString(lang) :
                            new MPPDuration(taskObj.ParentFile, "0").ToString(lang);

                        packet.SuccesorsItems.Add(taskFormSuccesorItem);
                    }
                }

                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }
        /// <summary>
        /// Lists each assignment's work, delay and start and finish dates for the task form's
        /// schedule table; an unknown task returns an empty packet.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AJAX.TaskFormResourceSchedulePacket GetTaskFormResourceScheduleTable(int taskId)
        {
            AJAX.TaskFormResourceSchedulePacket packet = new AJAX.TaskFormResourceSchedulePacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Task taskObj = Utils.GetTaskWithID(mFile, taskId);
                if (taskObj == null)
                {
                    return packet;
                }
                int count = taskObj.ResourceNames.Count();
                ResourceScheduleItem resourceScheduleItem;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        resourceScheduleItem = new ResourceScheduleItem();
                        resourceScheduleItem.ID = ((ResourceAssignment)taskObj.ResourceAssignments[i]).ResourceUniqueID;
                        resourceScheduleItem.ResourceName = ((ResourceAssignment)taskObj.ResourceAssignments[i]).ResourceName;
                        resourceScheduleItem.Work = ((ResourceAssignment)taskObj.ResourceAssignments[i]).Work.ToString(lang);
                        MPPDuration duration = ((ResourceAssignment)taskObj.ResourceAssignments[i]).Delay;
                        // Delay is set only when the assignment has one; otherwise the item keeps
                        // its default.
                        if (duration != null)
                        {
                            resourceScheduleItem.Delay = duration.ToString(lang);
                        }
                        // In .NET custom formats, "/" is replaced by the current culture's date
                        // separator, and the text is then passed through
                        // Utils.CheckDateCorrection.
                        resourceScheduleItem.Finish = Utils.CheckDateCorrection(((ResourceAssignment)taskObj.ResourceAssignments[i]).Finish.Date.ToString("MM/dd/yyyy"));
                        // Leveling delay and RD are always sent empty.
                        resourceScheduleItem.LevelingDelay = "";
                        resourceScheduleItem.RD = "";
                        resourceScheduleItem.Start = Utils.CheckDateCorrection(((ResourceAssignment)taskObj.ResourceAssignments[i]).Start.Date.ToString("MM/dd/yyyy"));
                        packet.ResourceScheduleItems.Add(resourceScheduleItem);
                    }
                }

                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }


    }
}
