using System;
using System.Collections.Generic;

using EltaVo;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;

namespace Velvario.Web.View
{
    /// <summary>
    /// Opens plans and builds the packet that initializes each screen. Screens with a view class
    /// get it from that class; the grids of the desktop sheets, the Gantt chart and the team
    /// planner, the resource graph and the timeline are filled here from the view's own table and
    /// items (filter, collapse and pages already applied by Utils).
    /// </summary>
    public static class ViewManager
    {
        /// <summary>
        /// An empty path starts a new plan (the template's views, tables and filters, no tasks);
        /// otherwise the path is opened (the session's plan when it is the one named). Errors go
        /// into the packet.
        /// </summary>
        public static OpenFilePacket OpenFile(string path)
        {
            OpenFilePacket packet;
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file;
                if (string.IsNullOrEmpty(path))
                    file = Utils.OpenMppFile(StreamUtils.GetReadStream(MPPFile.AppPath + string.Format("\\start{0}.dat", lang.ShortLanguage)), "Project1", string.Empty, lang);
                else
                    file = Utils.OpenMppFile(path, string.Empty, lang);

                // Made once the plan is in the session, so SessionExpired is false.
                packet = new OpenFilePacket();
                packet.Initialize(file);
                packet.mppFileName = file.mFileName;
                packet.pageTitle = Global.ProductName;
                packet.pageHeader = file.ProjectHeader.ProjectTab;
                packet.hasExternalLinks = file.ExternalLinkedTasks != null && file.ExternalLinkedTasks.Count > 0;
                packet.hasResourcePool = !string.IsNullOrEmpty(file.ResourcePool.mResourcePoolPath);
                packet.bookingTypeValues = new string[] { Utils.LangValue(lang, "kBooking_Committed"), Utils.LangValue(lang, "kBooking_Proposed") };

                packet.viewBarItems = new ViewBarItemsCollection();
                foreach (ViewData view in file.Views.Values)
                {
                    if (view.ShowInMenu)
                        packet.viewBarItems.Add(new ViewBarItem(view.ScreenType, view.Name));
                }
                packet.viewBarItems.Add(new ViewBarItem(ScreenTypes.MoreViews, Utils.LangValue(lang, "kView_MoreViews")));
            }
            catch (Exception ex)
            {
                packet = new OpenFilePacket();
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
            }
            return packet;
        }

        /// <summary>
        /// Adds a row per visible task or resource of the view to rows, with the columns of the
        /// view's table, and returns the header row.
        /// </summary>
        private static GridRow FillGrid(MPPFile file, ViewData view, List<GridRow> rows)
        {
            GridColumnCollection columns = new GridColumnCollection(file, view);
            if (view.ItemsType == ClassType.Task)
            {
                foreach (Task task in Utils.GetVisibleTasksForView(view))
                    rows.Add(columns.GetRow(task));
            }
            else
            {
                foreach (Resource resource in Utils.GetViewVisibleItems(view.Name))
                    rows.Add(columns.GetRow(resource));
            }
            return columns.GetHeaderRow();
        }

        public static SwitchViewPacket InitializeTaskSheet(MPPFile file, ViewData view, string filterName)
        {
            TaskSheetInitializationPacket packet = new TaskSheetInitializationPacket(view.Name, filterName);
            packet.header = FillGrid(file, view, packet.rows);
            return packet;
        }

        public static SwitchViewPacket InitializeGanttChart(MPPFile file, ViewData view, string filterName)
        {
            GanttChartInitializationPacket packet = new GanttChartInitializationPacket(view.Name, filterName);
            packet.header = FillGrid(file, view, packet.rows);
            return packet;
        }

        public static SwitchViewPacket InitializeResourceSheet(MPPFile file, ViewData view, string filterName)
        {
            ResourceSheetInitializationPacket packet = new ResourceSheetInitializationPacket(view.Name, filterName);
            packet.header = FillGrid(file, view, packet.rows);
            return packet;
        }

        public static SwitchViewPacket InitializeTeamPlanner(MPPFile file, ViewData view, string filterName)
        {
            TeamPlannerViewInitializationPacket packet = new TeamPlannerViewInitializationPacket(view.Name, filterName);
            packet.header = FillGrid(file, view, packet.rows);
            return packet;
        }

        /// <summary>
        /// The resources the graph is drawn for, in the order of the view.
        /// </summary>
        public static SwitchViewPacket InitializeResourceGraph(MPPFile file, ViewData view, string filterName)
        {
            ResourceGraphInitializationPacket packet = new ResourceGraphInitializationPacket(view.Name, filterName);
            foreach (Resource resource in Utils.GetViewVisibleItems(view.Name))
                packet.resources.Add(new ResourceGraphResource(view, resource));
            return packet;
        }

        /// <summary>
        /// The timeline's bars come with GetTaskbarsTimeline; the packet only switches the screen.
        /// </summary>
        public static SwitchViewPacket InitializeTimeline(MPPFile file, ViewData view, string filterName)
        {
            return new TimelineInitializationPacket(view.Name, filterName);
        }

        public static SwitchViewPacket InitializeNetworkDiagram(MPPFile file, ViewData view, string filterName)
        {
            return new NetworkDiagramView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializeResourceUsage(MPPFile file, ViewData view, string filterName)
        {
            return new PResourceUsageView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializeTaskUsage(MPPFile file, ViewData view, string filterName)
        {
            return new TaskUsageView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializeCalendar(MPPFile file, ViewData view, string filterName)
        {
            return new CalendarView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializeTaskForm(MPPFile file, ViewData view, string filterName)
        {
            return new TaskFormView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializeResourceForms(MPPFile file, ViewData view, string filterName)
        {
            return new ResourceFormView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializePDefaultView(MPPFile file, ViewData view, string filterName)
        {
            return new PDefaultView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializePTaskSheet(MPPFile file, ViewData view, string filterName)
        {
            return new PTaskSheetView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializePGanttChart(MPPFile file, ViewData view, string filterName, int pixRows)
        {
            return new PGanttChartView(file, view, filterName, pixRows).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializePResourceSheet(MPPFile file, ViewData view, string filterName)
        {
            return new PResourceSheetView(file, view, filterName).GetSwitchViewPacket();
        }

        public static SwitchViewPacket InitializePResourceUsage(MPPFile file, ViewData view, string filterName)
        {
            return new PResourceUsageView(file, view, filterName).GetSwitchViewPacket();
        }
    }
}
