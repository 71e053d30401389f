/*
 * Builds the View menu from the currently open project file. The one-argument constructor lists
 * every view marked ShowInMenu, split into task and resource views and sorted by name, then adds
 * More Views. Outside tablet mode it also adds a Table submenu, filtered to the current view's
 * kind, and a Zoom item. The two-argument constructor lists a fixed set of localized view names
 * followed by More Views. Both set menuItems to null when no file is open and gate items through
 * MenuItemsPacket.isEnabled. The static helpers map view names to table availability and screen
 * types to icon paths.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Velvario.MPPPCL.Mpp;
using System.Web;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ViewMenuItemsPacket : Packet
    {
        /// <summary>
        /// Null when no project file could be opened; otherwise menu entries in display order.
        /// </summary>
        public ArrayList menuItems;

        public ViewMenuItemsPacket(string currentViewName)
        {
            Lang lang = Utils.LoadLanguage();
            // A missing tabletMode session entry counts as not tablet; the cast requires any
            // stored value to be a bool.
            bool tablet = HttpContext.Current.Session["tabletMode"] != null && (bool)HttpContext.Current.Session["tabletMode"];
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            if (file == null)
            {
                menuItems = null;
                return;
            }
            ViewData currentView = null;
            if (currentViewName != null) currentView = file.Views[currentViewName];
            // Stays empty when there is no current view, so the table item's title ends with the
            // localized label and a bare colon.
            string menuTable = "";
            if (currentView != null) menuTable = currentView.Table.Name;
            menuItems = new ArrayList();

            // Both lists are ordered by EltaVo.NameComparer on the view name, and each name maps
            // to the view's ScreenType, which is later cast to ScreenTypes for the icon.
            SortedList taskViews = new SortedList(new EltaVo.NameComparer());
            SortedList resourceViews = new SortedList(new EltaVo.NameComparer());

            foreach (ViewData viewData in file.Views.Values)
            {
                if (viewData.ShowInMenu)
                {
                    // Any item type other than Tasks, including resource types, goes into the
                    // resource list.
                    if (viewData.ItemsType == ClassType.Tasks)
                    {
                        taskViews.Add(viewData.Name, viewData.ScreenType);
                    }
                    else
                    {
                        resourceViews.Add(viewData.Name, viewData.ScreenType);
                    }
                }
            }            

            
            // task views
            foreach (string item in taskViews.Keys)
            {
                MenuItem viewMenuItem = new MenuItem();
                viewMenuItem.id = item + "_ViewMenuItem";
                viewMenuItem.enabled = true;
                // Checked only when the view name equals currentViewName exactly, since string
                // equality here is ordinal and case-sensitive.
                if (currentViewName == item) viewMenuItem.isChecked = true;
                viewMenuItem.title = item;
                viewMenuItem.imageURL = GetImageNameByType((ScreenTypes)taskViews[item]);
                // JavaScriptStringEncode escapes quotes and backslashes in the view name, so a
                // name with a double quote stays inside the quoted argument.
                viewMenuItem.action = "SetOnTaskUpdate(false); SwitchView(\"" + HttpUtility.JavaScriptStringEncode(item) + "\")";
                // The key is checked per item but is the same for all, so setting kView_TaskViews
                // to "false" drops every task view.
                if (MenuItemsPacket.isEnabled("kView_TaskViews")) menuItems.Add(viewMenuItem);
            }

            // Separator
            if (!tablet)
            {
                // Separators are left out entirely in tablet mode.
                MenuItem seperator = new MenuItem("separator");
                if (MenuItemsPacket.isEnabled("kView_TaskViews")) menuItems.Add(seperator);
            }

            // resource views
            foreach (string item in resourceViews.Keys)
            {
                MenuItem viewMenuItem = new MenuItem();
                viewMenuItem.id = item + "_ViewMenuItem";
                viewMenuItem.enabled = true;
                if (currentViewName == item) viewMenuItem.isChecked = true;
                viewMenuItem.title = item;
                viewMenuItem.imageURL = GetImageNameByType((ScreenTypes)resourceViews[item]);
                viewMenuItem.action = "SetOnTaskUpdate(false); SwitchView(\"" + HttpUtility.JavaScriptStringEncode(item) + "\")";
                if (MenuItemsPacket.isEnabled("kView_ResourceViews")) menuItems.Add(viewMenuItem);
            }

            // Separator
            if (!tablet)
            {
                MenuItem seperator = new MenuItem("separator");
                // The divider after the resource views is gated by kView_TaskViews, not
                // kView_ResourceViews.
                if (MenuItemsPacket.isEnabled("kView_TaskViews")) menuItems.Add(seperator);
            }

            MenuItem newItem = new MenuItem();
            newItem.id = "MoreViewsMenuItem";
            newItem.enabled = true;
            newItem.imageURL = "Images/ribbon/View/ViewsMore.png";
            newItem.title = Utils.LangValue(lang, "kView_MoreViews");
            newItem.action = "MoreViewsDialog()";
            if (MenuItemsPacket.isEnabled("kView_MoreViews")) menuItems.Add(newItem);

            //Table name menu
            if (!tablet)
            {
                newItem = new MenuItem();
                newItem.id = "ViewTableMenuItem";
                // The lookup compares English view names, so a current view named Calendar or Team
                // Planner gets a disabled Table item with no submenu.
                newItem.enabled = ViewHasChangeTable(currentViewName);
                newItem.title = Utils.LangValue(lang, "kView_Table") + ":" + menuTable;
                newItem.action = "void(0)";
                if (newItem.enabled)
                {
                    newItem.hasSubmenu = true;
                    newItem.submenuItems = new ArrayList();
                    ArrayList tables = file.Tables;
                    bool taskViewItems = false;
                    // taskViewItems stays false when currentViewName is null or in neither list,
                    // so resource tables are offered in that case.
                    if (currentViewName != null)
                    {
                        if (taskViews.ContainsKey(currentViewName)) taskViewItems = true;
                        if (resourceViews.ContainsKey(currentViewName)) taskViewItems = false;
                    }
                    for (int tableNo = 0; tableNo < tables.Count;tableNo++)
                    {
                        Table t = (Table)tables[tableNo];
                        if (t.ShowInMenu)
                        {
                            // Task tables (ResourceFlag false) are listed only for a task view,
                            // and resource tables only otherwise; a table is never listed for
                            // both.
                            if (t.ResourceFlag == false)
                            {
                                if (taskViewItems)
                                {
                                    MenuItem tableMenuItem = new MenuItem();
                                    tableMenuItem.id = "Table" + t.Name;
                                    tableMenuItem.enabled = newItem.enabled;
                                    // The current view's table is checked by exact name match.
                                    if (currentView != null && t.Name == currentView.Table.Name) tableMenuItem.isChecked = true;
                                    tableMenuItem.title = t.Name;
                                    tableMenuItem.action = "SwitchToTable(\"" + HttpUtility.JavaScriptStringEncode(t.Name) + "\")";
                                    if (MenuItemsPacket.isEnabled("kView_Table_Tables")) newItem.submenuItems.Add(tableMenuItem);
                                }
                            }
                            if (t.ResourceFlag == true && taskViewItems == false)
                            {
                                MenuItem tableMenuItem = new MenuItem();
                                tableMenuItem.id = "Table" + t.Name;
                                tableMenuItem.enabled = newItem.enabled;
                                if (currentView != null && t.Name == currentView.Table.Name) tableMenuItem.isChecked = true;
                                tableMenuItem.title = t.Name;
                                tableMenuItem.action = "SwitchToTable(\"" + HttpUtility.JavaScriptStringEncode(t.Name) + "\")";
                                if (MenuItemsPacket.isEnabled("kView_Table_Tables")) newItem.submenuItems.Add(tableMenuItem);
                            }
                        }
                    }
                    MenuItem moreItem = new MenuItem();
                    moreItem.id = "TableMoreTables";
                    moreItem.enabled = newItem.enabled;
                    moreItem.title = Utils.LangValue(lang, "kView_Table_More");
                    moreItem.action = "OpenMoreTablesDialog()";
                    if (MenuItemsPacket.isEnabled("kView_Table_More")) newItem.submenuItems.Add(moreItem);
                    // If kView_Table_Tables and kView_Table_More are both off, nothing is added,
                    // and the Table item shows no submenu even though it is enabled.
                    newItem.hasSubmenu = newItem.submenuItems.Count > 0;
                }
                else
                {
                    newItem.hasSubmenu = false;
                }

                // Table View
                if (MenuItemsPacket.isEnabled("kView_Table")) menuItems.Add(newItem);

                // Separator
                newItem = new MenuItem("separator");
                if (MenuItemsPacket.isEnabled("kView_Table")) menuItems.Add(newItem);

                // Zoom Dialog
                newItem = new MenuItem();
                newItem.id = "ViewZoomMenuItem";
                newItem.enabled = true;
                newItem.title = Utils.LangValue(lang, "kView_Zoom");
                newItem.action = "OpenZoomDialog()";
                if (MenuItemsPacket.isEnabled("kView_Zoom")) menuItems.Add(newItem);
            }
            else
            {
                // In tablet mode newItem still refers to the More Views item already added, so
                // this clears that item's submenu flag.
                newItem.hasSubmenu = false;
            }
        }

        /// <summary>
        /// Builds a shorter view menu from fixed localized names instead of the file's views;
        /// groupViews is not read in the body.
        /// </summary>
        public ViewMenuItemsPacket(string currentViewName, bool groupViews)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            if (file == null)
            {
                menuItems = null;
                return;
            }
            ViewData currentView = null;
            if (currentViewName != null) currentView = file.Views[currentViewName];           
            menuItems = new ArrayList();

            SortedList taskViews = new SortedList(new NamesComparer());            
            SortedList resourceViews = new SortedList(new NamesComparer());

            // Keys are localized strings sorted by NamesComparer, so order and the isChecked match
            // depend on the active language's texts.
            taskViews.Add(lang.ValueForKey("kView_Gantt_Chart"), ScreenTypes.Gantt);
            taskViews.Add(lang.ValueForKey("kView_Task_Usage"), ScreenTypes.TaskUsage);
            taskViews.Add(lang.ValueForKey("kView_Network_Diagram"), ScreenTypes.Network);
            taskViews.Add(lang.ValueForKey("kView_Calendar"), ScreenTypes.Calendar);

            resourceViews.Add(lang.ValueForKey("kView_Team_Planner"), ScreenTypes.TeamPlanner);
            resourceViews.Add(lang.ValueForKey("kView_Resource_Usage"), ScreenTypes.ResourceUsage);
            resourceViews.Add(lang.ValueForKey("kView_Resource_Sheet"), ScreenTypes.ResourceSheet);

            // task views
            foreach (string item in taskViews.Keys)
            {
                MenuItem viewMenuItem = new MenuItem();
                viewMenuItem.id = item + "_ViewMenuItem";
                viewMenuItem.enabled = true;
                if (currentViewName == item) viewMenuItem.isChecked = true;
                viewMenuItem.title = item;
                viewMenuItem.imageURL = GetImageNameByType((ScreenTypes)taskViews[item]);
                viewMenuItem.action = "SetOnTaskUpdate(false); SwitchView(\"" + HttpUtility.JavaScriptStringEncode(item) + "\")";
                if (MenuItemsPacket.isEnabled("kView_TaskViews")) menuItems.Add(viewMenuItem);
            }

            // resource views
            foreach (string item in resourceViews.Keys)
            {
                MenuItem viewMenuItem = new MenuItem();
                viewMenuItem.id = item + "_ViewMenuItem";
                viewMenuItem.enabled = true;
                if (currentViewName == item) viewMenuItem.isChecked = true;
                viewMenuItem.title = item;
                viewMenuItem.imageURL = GetImageNameByType((ScreenTypes)resourceViews[item]);
                viewMenuItem.action = "SetOnTaskUpdate(false); SwitchView(\"" + HttpUtility.JavaScriptStringEncode(item) + "\")";
                if (MenuItemsPacket.isEnabled("kView_ResourceViews")) menuItems.Add(viewMenuItem);
            }

            MenuItem newItem = new MenuItem();
            newItem.id = "MoreViewsMenuItem";
            newItem.enabled = true;
            newItem.imageURL = "Images/ribbon/View/ViewsMore.png";
            newItem.title = Utils.LangValue(lang, "kView_MoreViews");
            newItem.action = "MoreViewsDialog()";
            if (MenuItemsPacket.isEnabled("kView_MoreViews")) menuItems.Add(newItem);

            // The More Views item is the same object already in the list, so this flag change
            // shows in the packet.
            newItem.hasSubmenu = false;
        }

        /// <summary>
        /// Same rule as the toolbar version: only a value that lowercases to "false" disables a
        /// key. The constructors in this class call MenuItemsPacket.isEnabled instead.
        /// </summary>
        public static bool isEnabled(string key)
        {
            string tmp = ConfigurationManager.AppSettings[key];

            if (tmp == null) return true;

            if (tmp.ToLower() == "false") return false;

            return true;
        }

       
        /// <summary>
        /// Returns false only for the four listed English names; any other name, including null,
        /// returns true.
        /// </summary>
        public static bool ViewHasChangeTable(String viewName)
        {
            bool retVal = true;

            switch (viewName)
            {
                case "Calendar":
                case "Resource Graph":
                case "Network Diagram":
                case "Team Planner":
                    retVal = false;
                    break;
                default:
                    retVal = true;
                    break;
            }

            return retVal;
        }        

        /// <summary>
        /// Types without a case fall to the default icon; TeamPlanner, for example, returns
        /// GanttChartView.png.
        /// </summary>
        public static string GetImageNameByType(ScreenTypes mScreenType)
        {
            string image = "";
            switch (mScreenType)
            {
                case ScreenTypes.ResourceGraph:
                    image = "Images/ribbon/View/ResourceOtherViewGallery.png";
                    break;
                case ScreenTypes.Gantt:                    
                    image = "Images/ribbon/View/GanttChartViewGallery.png";
                    break;
                case ScreenTypes.Network:
                    image = "Images/ribbon/View/NetworkDiagramViewGallery.png";
                    break;
                case ScreenTypes.Tasks:                    
                    image = "Images/ribbon/View/TaskViewsOtherGallery.png";
                    break;                                       
                case ScreenTypes.MoreViews:
                    image = "Images/ribbon/View/ViewsMoreGallery.png";
                    break;
                case ScreenTypes.ResourceSheet:
                    image = "Images/ribbon/View/ResourceSheetViewGallery.png";
                    break;
                case ScreenTypes.Calendar:
                    image = "Images/ribbon/View/CalendarViewGallery.png";
                    break;
                case ScreenTypes.TaskUsage:
                    image = "Images/ribbon/View/TaskUsageViewGallery.png";
                    break;
                case ScreenTypes.ResourceUsage:
                    image = "Images/ribbon/View/ResourceUsageViewGallery.png";
                    break;
                default:
                    image = "Images/ribbon/View/GanttChartView.png";
                    break;
            }
            return image;
        }
    }
}
