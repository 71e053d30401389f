/*
 * One toolbar button or separator, with its id, image, label, client action and optional submenu
 * items.
 */
using Velvario.MPPPCL.Support.Collections;
using System;
using System.Web;

namespace Velvario.Web.AJAX
{
    public class ToolbarItem : Packet
    {
        public string id;
        public bool enabled;
        public string imageURL;
        public string title;
        public string action;
        public bool hasSubmenu;
        public Velvario.MPPPCL.Support.Collections.ArrayList submenuItems;

        public ToolbarItem()
            : base()
        {
            hasSubmenu = false;
            submenuItems = null;
        }

        /// <summary>
        /// Fills fields only for the type "separator"; any other string leaves every field at its
        /// default, null or false. type must not be null, since Equals is called on it.
        /// </summary>
        public ToolbarItem(string type)
        {
            if (type.Equals("separator"))
            {
                id = "ToolbarSeparator";
                enabled = true;
                imageURL = "Images/toolbar/Separator.gif";
                title = null;
                // The action is the script no-op void(0), so activating the separator does
                // nothing.
                action = "void(0)";
                hasSubmenu = false;
                submenuItems = null;
            }
        }
    }
}
