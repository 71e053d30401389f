/*
 * Builds the Outline menu: a Show All item, a separator, and one item for each outline level from
 * 1 to 9. The entry matching the level stored in the session is marked checked. Titles come from
 * the loaded language, and MenuItemsPacket.isEnabled decides whether each group of items is added
 * at all.
 */
using System;
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class OutlineMenuItemsPacket : Packet
    {
        public ArrayList menuItems;
        public int OutlineLevel;
        public bool HasKeepOutline;

        public OutlineMenuItemsPacket()
            : base()
        {
            HasKeepOutline = true;
            this.ErrorMessage = "";
            this.Error = false;
            // Unboxing cast: the session must hold an int under this key, otherwise the
            // constructor throws.
            OutlineLevel = (int)HttpContext.Current.Session["OutlineLevel"];
            Lang lang = Utils.LoadLanguage();
            menuItems = new ArrayList();
            MenuItem menuItem = new MenuItem();

            menuItem = new MenuItem();
            menuItem.id = "ShowAllMenuItem";
            menuItem.enabled = true;
            menuItem.title = Utils.LangValue(lang, "kProject_ShowAll");
            // Show All sends and checks the value 1000, outside the 1 to 9 range used below, so at
            // most one item ends up checked.
            menuItem.action = "ShowOutlineLevel(1000)";
            if (OutlineLevel == 1000)
            {
                menuItem.isChecked = true;
            }
            if (MenuItemsPacket.isEnabled("kProject_Show_All"))
                this.menuItems.Add(menuItem);

            menuItem = new MenuItem("separator");

            // The separator uses the same key as Show All, so both appear or neither does.
            if (MenuItemsPacket.isEnabled("kProject_Show_All"))
                this.menuItems.Add(menuItem);

            // The template is fetched once. Each level replaces %1 with its number, so a template
            // of "Level %1" gives "Level 4" when i is 4.
            string blah = Utils.LangValue(lang, "kProject_ShowOutlineLevel");

            for (int i = 1; i <= 9; ++i)
            {
                menuItem = new MenuItem();
                menuItem.id = "ShowOutlineLevel" + i + "MenuItem";
                menuItem.enabled = true;
                if (OutlineLevel == i)
                {
                    menuItem.isChecked = true;
                }
                menuItem.title = blah.Replace("%1", i.ToString());
                menuItem.action = "ShowOutlineLevel(" + i.ToString() + ")";
                // The key does not depend on i, so all nine level items are added or none are.
                if (MenuItemsPacket.isEnabled("kProject_Show_Levels"))
                    this.menuItems.Add(menuItem);
            }
        }
    }
}
