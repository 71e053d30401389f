/*
 * Builds the list of toolbar buttons sent to the page. Each entry holds an id, an image path, a
 * localized title and a script call string. The constructor does all the work: it loads the
 * language once and appends items in display order, with separators between groups. Each item is
 * added only if isEnabled finds its appSettings key missing or set to anything but "false". The
 * last item, Show, reads the OutlineLevel session value and takes its submenu from
 * OutlineMenuItemsPacket, so the constructor needs a current HTTP context with that session entry
 * set.
 */
using System;
using System.Configuration;
using System.Linq;
using Velvario.MPPPCL.Mpp;
using System.Web;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Support;

namespace Velvario.Web.AJAX
{
    public class ToolbarItemsPacket : Packet
    {
        /// <summary>
        /// Holds ToolbarItem objects and separators in the order they are appended below, which is
        /// the order the buttons appear in the packet.
        /// </summary>
        public ArrayList toolbarItems;

        /// <summary>
        /// Builds every item even when its setting turns it off; the isEnabled check at the end of
        /// each block decides whether the finished object joins the list.
        /// </summary>
        public ToolbarItemsPacket()
        {
            Lang lang = Utils.LoadLanguage();
            // The list must exist before the first Add below, and starts empty so a fully disabled
            // configuration yields an empty toolbar rather than null.
            toolbarItems = new ArrayList();

            // open project
            ToolbarItem item = new ToolbarItem();
            item.id = "OpenFileToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Open.gif";
            item.title = Utils.LangValue(lang, "kFile_Open");
            // The action is a script call string stored as text; the button carries it and does
            // not run it here.
            item.action = "ShowOpenSubmenu()";
            // With kFile_Open set to "false" in appSettings the item is built but dropped; any
            // other value, or no entry at all, keeps it.
            if (isEnabled("kFile_Open")) toolbarItems.Add(item);
            
            // open url
            item = new ToolbarItem();
            // Each block reassigns item to a fresh ToolbarItem, so setting fields here never
            // alters an entry already added to the list.
            item.id = "OpenFileFromURLToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/OpenURL.gif";
            item.title = Utils.LangValue(lang, "kFile_OpenURL");
            item.action = "OpenFileFromURLDialog()";
            if (isEnabled("kFile_OpenURL")) toolbarItems.Add(item);

            // open google drive
            item = new ToolbarItem();
            item.id = "OpenFileFromGDocsToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Google.gif";
            item.title = Utils.LangValue(lang, "kFile_OpenGoogle");
            // The escaped quotes produce the text OpenFromCloud("GoogleDrive"), so the provider
            // name reaches the call as a quoted string; the other cloud items differ only in that
            // name.
            item.action = "OpenFromCloud(\"GoogleDrive\")";
            if (isEnabled("kFile_OpenGoogle")) toolbarItems.Add(item);

            // open basecamp
            item = new ToolbarItem();
            item.id = "OpenFileFromBaseCampToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/BaseCamp.gif";
            item.title = Utils.LangValue(lang, "kFile_OpenBaseCamp");
            item.action = "OpenFromCloud(\"Basecamp\")";
            if (isEnabled("kFile_OpenBaseCamp")) toolbarItems.Add(item);

            // open onedrive
            item = new ToolbarItem();
            item.id = "OpenFileFromOneDriveToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/onedrive.gif";
            item.title = Utils.LangValue(lang, "kFile_OpenOneDrive");
            item.action = "OpenFromCloud(\"OneDrive\")";
            if (isEnabled("kFile_OpenOneDrive")) toolbarItems.Add(item);

            // openDropx
            item = new ToolbarItem();
            item.id = "OpenFileFromDropBoxToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/dropbox.gif";
            item.title = Utils.LangValue(lang, "kFile_OpenDropbox");
            item.action = "OpenFromCloud(\"Dropbox\")";
            if (isEnabled("kFile_OpenDropbox")) toolbarItems.Add(item);
            
            // open box
            item = new ToolbarItem();
            item.id = "OpenFileFromBoxToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/box.png";
            item.title = Utils.LangValue(lang, "kFile_OpenBox");
            item.action = "OpenFromCloud(\"Box\")";
            if (isEnabled("kFile_OpenBox")) toolbarItems.Add(item);

            // Separator
            item = new ToolbarItem("separator");
            // This divider follows the Box item but is gated by the kFile_OpenDropbox key, so it
            // appears or disappears with that setting.
            if (isEnabled("kFile_OpenDropbox")) toolbarItems.Add(item);

            // freq odbc connections
            item = new ToolbarItem();
            item.id = "OpenFileViaODBCToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/ODBC.gif";
            item.title = Utils.LangValue(lang, "kFile_ODBC");
            item.action = "OpenODBC()";
            if (isEnabled("kFile_ODBC")) toolbarItems.Add(item);

            // msp central
            item = new ToolbarItem();
            item.id = "OpenMSProjectServerToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/MSPCentral.gif";
            item.title = Utils.LangValue(lang, "kFile_MSPC");
            item.action = "OpenMSPSDialog()";
            if (isEnabled("kFile_MSPC")) toolbarItems.Add(item);

            // Open from Server Link
            item = new ToolbarItem();
            item.id = "OpenServerLinkToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/ServerLink.gif";
            item.title = Utils.LangValue(lang, "kFile_ServerLink");
            item.action = "OpenMppFolderPath()";
            if (isEnabled("kFile_ServerLink")) toolbarItems.Add(item);

            // Separator
            item = new ToolbarItem("separator");
            // The divider after the file-opening group shares the kFile_ServerLink key with the
            // item just above it.
            if (isEnabled("kFile_ServerLink")) toolbarItems.Add(item);

            // print page setup
            item = new ToolbarItem();
            item.id = "PrintPageSetupToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/PageSetup.gif";
            item.title = Utils.LangValue(lang, "kFile_PageSetup");
            item.action = "PrintPageSetup()";
            if (isEnabled("kFile_PageSetup")) toolbarItems.Add(item);

            // print preview
            item = new ToolbarItem();
            item.id = "PrintPreviewToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/PrintPreview.gif";
            item.title = Utils.LangValue(lang, "kFile_PrintPreview");
            item.action = "PrintPreviewForm()";
            if (isEnabled("kFile_PrintPreview")) toolbarItems.Add(item);

            // print
            item = new ToolbarItem();
            item.id = "PrintFormToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Print.gif";
            item.title = Utils.LangValue(lang, "kFile_Print");
            item.action = "PrintForm()";
            if (isEnabled("kFile_Print")) toolbarItems.Add(item);

            // Separator
            item = new ToolbarItem("separator");
            // Shares the kFile_Print key, so turning printing off removes both the Print button
            // and this divider.
            if (isEnabled("kFile_Print")) toolbarItems.Add(item);

            // send by email
            item = new ToolbarItem();
            item.id = "SendByEmailToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Letter.gif";
            item.title = Utils.LangValue(lang, "kFile_SendByEmail");
            item.action = "EmailAddressForm()";
            if (isEnabled("kFile_SendByEmail")) toolbarItems.Add(item);

            // Separator
            item = new ToolbarItem("separator");
            // Shares kFile_SendByEmail with the email button above, so both go together.
            if (isEnabled("kFile_SendByEmail")) toolbarItems.Add(item);

            // zoom in
            item = new ToolbarItem();
            item.id = "ZoomInToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/ZoomIn.gif";
            item.title = Utils.LangValue(lang, "kToolbar_ZoomIn");
            // Zoom in passes true then false as the first two arguments and zoom out passes false
            // then true; the three trailing zeros are the same for both buttons.
            item.action = "zoomHandler(true, false, 0, 0 ,0)";
            // Both zoom buttons are gated by the single kView_Zoom key, not by their own title
            // keys.
            if (isEnabled("kView_Zoom")) toolbarItems.Add(item);

            // zoom out
            item = new ToolbarItem();
            item.id = "ZoomOutToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/ZoomOut.gif";
            item.title = Utils.LangValue(lang, "kToolbar_ZoomOut");
            item.action = "zoomHandler(false,true, 0, 0 ,0)";
            if (isEnabled("kView_Zoom")) toolbarItems.Add(item);

            // Separator
            item = new ToolbarItem("separator");
            // The divider after the zoom buttons is gated by kToolbar_ZoomOut, a key separate from
            // kView_Zoom, so it stays visible unless that key is set to "false".
            if (isEnabled("kToolbar_ZoomOut")) toolbarItems.Add(item);           

            // find
            item = new ToolbarItem();
            item.id = "FindToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Find.gif";
            item.title = Utils.LangValue(lang, "kEdit_Find");
            item.action = "ShowFindTaskDialog()";
            if (isEnabled("kEdit_Find")) toolbarItems.Add(item);

            // sort by
            item = new ToolbarItem();
            item.id = "SortByToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Sort.gif";
            item.title = Utils.LangValue(lang, "kProject_Sort");
            item.action = "OpenSortDialog()";
            if (isEnabled("kProject_Sort")) toolbarItems.Add(item);

            // filter
            item = new ToolbarItem();
            item.id = "FilterToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Filter.gif";
            item.title = Utils.LangValue(lang, "kProject_Filter");
            item.action = "ShowMoreFiltersDialog()";
            if (isEnabled("kProject_Filter")) toolbarItems.Add(item);

            // insert column
            item = new ToolbarItem();
            item.id = "InsertColumnToolbarItem";
            item.enabled = true;
            item.imageURL = "Images/toolbar/Columns.gif";
            item.title = Utils.LangValue(lang, "kInsert_Column");
            item.action = "InsertColumnDialog()";
            if (isEnabled("kInsert_Column")) toolbarItems.Add(item);

            // Separator
            item = new ToolbarItem("separator");
            // Shares kInsert_Column with the Insert Column button above.
            if (isEnabled("kInsert_Column")) toolbarItems.Add(item);

            // show
            item = new ToolbarItem();
            item.id = "ShowToolbarItem";
            item.enabled = true;
            // The cast unboxes the session value, so the OutlineLevel entry must exist and hold an
            // int or this throws; the value 999 disables the Show item.
            if ((int)HttpContext.Current.Session["OutlineLevel"] == 999) item.enabled = false;
            // A null image makes Show a text-only item.
            item.imageURL = null;
            item.title = Utils.LangValue(lang, "kProject_Show");
            item.action = "DefaultHandler()";
            
            // The outline submenu is built from its own packet; when that packet's menuItems is
            // null, Show keeps no submenu but is still added.
            OutlineMenuItemsPacket outlinepacket = new OutlineMenuItemsPacket();
            if(outlinepacket.menuItems != null)
            {
                item.hasSubmenu = true;
                item.submenuItems = outlinepacket.menuItems;
            }
            if (isEnabled("kProject_Show")) toolbarItems.Add(item);          
        }

        /// <summary>
        /// Only a value that lowercases to "false" disables a key. A missing key, an empty string,
        /// or values such as "0" or "no" all return true.
        /// </summary>
        public static bool isEnabled(string key)
        {
            string tmp = ConfigurationManager.AppSettings[key];

            if (tmp == null) return true;

            if (tmp.ToLower() == "false") return false;

            return true;
        }
    }
}
