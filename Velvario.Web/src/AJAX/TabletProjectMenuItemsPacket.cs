/*
 * Builds the ordered list of Project menu entries for the tablet layout from the current project
 * file and the named view. The constructor loads the language, opens the project file, and gives
 * up with menuItems null when that fails. Otherwise it builds each MenuItem with an id, a label
 * with shortcut text and a client action, then appends it in display order. Most entries are
 * appended only when MenuItemsPacket.isEnabled approves their language key. The information entry,
 * the table entry and the middle separator are always appended, and two entries are enabled by the
 * current view's screen type.
 */
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class TabletProjectMenuItemsPacket : Packet
    {
        /// <summary>
        /// Entries in the order the menu shows them; null when the project file could not be
        /// opened.
        /// </summary>
        public Velvario.MPPPCL.Support.Collections.ArrayList menuItems;
        public TabletProjectMenuItemsPacket(string currentViewName)
        {
            Velvario.MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
            // A null result means there is no project to describe, so the packet ends up with no
            // item list at all.
            Velvario.MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            if (mppFile == null)
            {
                menuItems = null;
                return;
            }
            Velvario.MPPPCL.Mpp.ViewData currentView = null;
            // A null view name skips the lookup, so currentView stays null and the two
            // view-dependent entries below keep the enabled value MenuItem starts with.
            if (currentViewName != null)
            {
                currentView = mppFile.Views[currentViewName];
            }
            // Starts empty so the table label still builds without a current view, with nothing
            // after its colon.
            string tableName = "";
            if (currentView != null)
            {
                tableName = currentView.Table.Name;
            }
            menuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

            MenuItem item;
            item = new MenuItem();
            item.id = "ProjectSortMenuItem";
            item.enabled = true;
            item.imageURL = "Images/menu/Sort.gif";
            item.title = Utils.LangValue(lang, "kProject_Sort") + "... (Ctrl+S)";
            item.action = "ShowTabletSubmenu(1)";
            // Each gated entry is built even when its key is disabled and is simply not appended,
            // so the packet lists only permitted commands.
            if (MenuItemsPacket.isEnabled("kProject_Sort"))
                menuItems.Add(item);

            // Gated by the same key as Sort, so this separator never appears without the entry it
            // follows.
            item = new MenuItem("separator");
            if (MenuItemsPacket.isEnabled("kProject_Sort"))
                menuItems.Add(item);

            item = new MenuItem();
            item.id = "ProjectFilterMenuItem";
            item.enabled = true;
            item.imageURL = "Images/menu/Filter.gif";
            item.title = Utils.LangValue(lang, "kProject_Filter") + " (Ctrl+Shift+F)";
            item.action = "ShowMoreFiltersDialog()";
            item.hasSubmenu = false;
            if (MenuItemsPacket.isEnabled("kProject_Filter"))
                menuItems.Add(item);

            item = new MenuItem();
            item.id = "ShowMenuItem";
            // Enabled follows the permission, then is forced off when the session's OutlineLevel
            // is 999, so the entry can be listed yet disabled.
            item.enabled = MenuItemsPacket.isEnabled("kProject_Show");
            // The session must hold an int under OutlineLevel here, as the unboxing cast requires
            // it.
            if ((int)System.Web.HttpContext.Current.Session["OutlineLevel"] == 999)
                item.enabled = false;
            item.title = Utils.LangValue(lang, "kProject_Show") + "... (Ctrl+Shift+S)";
            item.action = "ShowTabletSubmenu(3)";
            if (MenuItemsPacket.isEnabled("kProject_Show"))
                menuItems.Add(item);

            item = new MenuItem();
            item.id = "TaskResourceInformationMenuItem";
            // Enabled only for the five screen types listed, disabled for any other; with no
            // current view the flag is left untouched.
            if (currentView != null)
                if (currentView.ScreenType == Velvario.MPPPCL.Mpp.ScreenTypes.GanttChart || currentView.ScreenType == Velvario.MPPPCL.Mpp.ScreenTypes.TaskSheet || currentView.ScreenType == Velvario.MPPPCL.Mpp.ScreenTypes.TaskDetails || currentView.ScreenType == Velvario.MPPPCL.Mpp.ScreenTypes.TaskUsage || currentView.ScreenType == Velvario.MPPPCL.Mpp.ScreenTypes.CalendarView)
                    item.enabled = true;
                else
                    item.enabled = false;
            item.title = Utils.LangValue(lang, "kProject_TaskResInfo") + " (Ctrl+Shift+I)";
            item.action = "ShowTaskResourceInfo()";
            // Appended with no permission check.
            menuItems.Add(item);

            item = new MenuItem();
            item.id = "ProjectInformationMenuItem";
            item.enabled = true;
            item.title = Utils.LangValue(lang, "kProject_Information") + " (Ctrl+Shift+P)";
            item.action = "ProjectInformation()";
            if (MenuItemsPacket.isEnabled("kProject_Information"))
                menuItems.Add(item);

            // Always appended, splitting the project commands from the view commands.
            item = new MenuItem("separator");
            menuItems.Add(item);

            item = new MenuItem();
            item.id = "ViewTableMenuItem";
            // Same five screen types as the information entry, written as a switch.
            if (currentView != null)
                switch (currentView.ScreenType)
                {
                    case Velvario.MPPPCL.Mpp.ScreenTypes.GanttChart:
                    case Velvario.MPPPCL.Mpp.ScreenTypes.TaskSheet:
                    case Velvario.MPPPCL.Mpp.ScreenTypes.TaskDetails:
                    case Velvario.MPPPCL.Mpp.ScreenTypes.TaskUsage:
                    case Velvario.MPPPCL.Mpp.ScreenTypes.CalendarView:
                        item.enabled = true;
                        break;
                    default:
                        item.enabled = false;
                        break;
                }
            item.title = Utils.LangValue(lang, "kView_Table") + ":" + tableName + ".../t (Ctrl+Shift+T)";
            item.action = "ShowTabletSubmenu(2)";
            menuItems.Add(item);

            item = new MenuItem();
            item.id = "ViewZoomMenuItem";
            item.enabled = true;
            item.title = Utils.LangValue(lang, "kView_Zoom") + "/t (Ctrl+Shift+Z)";
            item.action = "OpenZoomDialog()";
            if (MenuItemsPacket.isEnabled("kView_Zoom"))
                menuItems.Add(item);
        }
    }
}
