/*
 * Builds the Sort menu for one view. It loads the language, opens the project file and looks up
 * the named view to read its first sort criterion and its item type. It then adds either the task
 * or the resource sort items, marking the one whose value matches the criterion as checked. Each
 * item, the separator and the final "Sort by..." entry are added only when
 * MenuItemsPacket.isEnabled allows their key, so the list may be shorter or even empty.
 */
using System.Web;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;

namespace Velvario.Web.AJAX
{
    public class SortMenuItemsPacket : Packet
    {
        public ArrayList menuItems;

        public SortMenuItemsPacket(string ViewName) : base()
        {
            ErrorMessage = "";
            Error = false;
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ViewData m_view = null;
            // This starting value matches none of the comparisons below, so when no view is found
            // no item is checked.
            int SortCriteria = 65535;
            if (ViewName != null)
            {
                if (mppFile != null)
                {
                    // An unknown view name may give a null view here, in which case the default
                    // sort criterion is kept.
                    m_view = mppFile.Views[ViewName];
                    if (m_view != null)
                        SortCriteria = m_view.Sort_Criteria_1;
                }
            }

            // Any view whose item type is not Resource gets the task menu, and so does the case
            // with no view at all.
            bool bTaskView = true;
            if (m_view != null)
            {
                if (m_view.ItemsType == ClassType.Resource)
                {
                    bTaskView = false;
                }
            }

            menuItems = new ArrayList();
            MenuItem menuItem = new MenuItem();
            if (bTaskView)
            {
                menuItem = new MenuItem();
                menuItem.id = "SortByStartDateMenuItem";
                menuItem.enabled = true;
                // Each task item is checked when the criterion equals its own value (35, 36, 25, 5
                // or 23). The number in its SortByField action is its position, 0 to 4, not that
                // criterion.
                if (SortCriteria == 35)
                {
                    menuItem.isChecked = true;
                }
                // Titles here are fixed English text, not Lang lookups.
                menuItem.title = "by Start Date";
                menuItem.action = "SortByField(0)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_StartDate"))
                  this.menuItems.Add(menuItem);

                menuItem = new MenuItem();
                menuItem.id = "SortByFinishDateMenuItem";
                menuItem.enabled = true;
                if (SortCriteria == 36)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = "by Finish Date";
                menuItem.action = "SortByField(1)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_FinishDate"))
                   this.menuItems.Add(menuItem);

                menuItem = new MenuItem();
                menuItem.id = "SortByPriorityMenuItem";
                menuItem.enabled = true;
                if (SortCriteria == 25)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = "by Priority";
                menuItem.action = "SortByField(2)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_Priority"))
                  this.menuItems.Add(menuItem);

                menuItem = new MenuItem();
                menuItem.id = "SortByCostMenuItem";
                menuItem.enabled = true;
                if (SortCriteria == 5)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = "by Cost";
                menuItem.action = "SortByField(3)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_Cost"))
                  this.menuItems.Add(menuItem);

                menuItem = new MenuItem();
                menuItem.id = "SortByIDMenuItem";
                menuItem.enabled = true;
                if (SortCriteria == 23)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = "by ID";
                menuItem.action = "SortByField(4)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_ID"))
                   this.menuItems.Add(menuItem);
            }
            else
            {
                // Resource items use the actions 5 to 7, separate from the task items' 0 to 4, and
                // check against the criteria 1, 12 and 0.
                menuItem = new MenuItem();
                menuItem.id = "SortByNameMenuItem";
                menuItem.enabled = true;
                if (SortCriteria == 1)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = "by Name";
                menuItem.action = "SortByField(5)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_Name"))
                  this.menuItems.Add(menuItem);

                menuItem = new MenuItem();
                // Same id and isEnabled key as the task Cost item, but with a different action and
                // criterion.
                menuItem.id = "SortByCostMenuItem";
                menuItem.enabled = true;
                if (SortCriteria == 12)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = "by Cost";
                menuItem.action = "SortByField(6)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_Cost"))
                 this.menuItems.Add(menuItem);

                menuItem = new MenuItem();
                menuItem.id = "SortByIDMenuItem";
                menuItem.enabled = true;
                if (SortCriteria == 0)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = "by ID";
                menuItem.action = "SortByField(7)";
                if (MenuItemsPacket.isEnabled("kProject_Sort_ID"))
                 this.menuItems.Add(menuItem);
            }

            menuItem = new MenuItem("separator");

            // The separator is added under the same key as the By ID items, not under the key of
            // the "Sort by..." entry that follows it.
            if (MenuItemsPacket.isEnabled("kProject_Sort_ID"))
                this.menuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.id = "SortByMenuItem";
            menuItem.enabled = true;
            menuItem.imageURL = "Images/menu/Sort.gif";
            menuItem.title = "Sort by...";
            // Unlike the items above, this entry opens the sort dialog instead of sorting
            // directly, and it carries an icon.
            menuItem.action = "OpenSortDialog()";
            if (MenuItemsPacket.isEnabled("kProject_Sort_SortBy"))
             this.menuItems.Add(menuItem);
        }
    }
}
