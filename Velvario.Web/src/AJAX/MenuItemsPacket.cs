/*
 * Builds the application's menu tree for one request as nested MenuItem objects held in menuItems,
 * each with an id, a localized title, an enabled flag, an icon path and a JavaScript action string
 * for the browser. The constructor reads the language, theme, outline level and tablet flag from
 * the ASP.NET session, then builds one of two layouts: a tablet ribbon of uppercase tabs, or a
 * classic drop-down menu bar. For most entries, isEnabled decides whether the entry is added and
 * often whether it is enabled; it reads an appSettings key and treats anything other than an
 * explicit false as on. Several tablet entries also depend on the current view's screen type,
 * resolved from the opened MPP file by name. ViewHasChangeTable and IsIE7 supply the table-change
 * and browser checks used along the way.
 */
using System.Collections.Generic;
using System.Web;
using Velvario.MPPPCL;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using System.Configuration;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// A Packet whose payload is the menuItems tree. All the work happens in the constructor, so
    /// creating an instance is what builds the menu. Session or configuration changes made
    /// afterwards are not reflected in an existing instance.
    /// </summary>
    public class MenuItemsPacket : Packet
    {
        /// <summary>
        /// Top-level entries in display order. Each element's submenuItems holds its children. In
        /// the tablet File tab, one nested list holds an InitProjectInformationPacket instead of a
        /// MenuItem, so code walking this tree should not assume every element is a MenuItem.
        /// </summary>
        public Velvario.MPPPCL.Support.Collections.ArrayList menuItems;

        /// <summary>
        /// viewName picks the view whose screen type gates the view-dependent tablet entries. It
        /// may be null; then vd stays null and those entries fall back to configuration alone or to
        /// MenuItem defaults. The session must already hold sTheme, OutlineLevel and tabletMode. On
        /// the tablet path with recent files on, it must also hold RecentFiles, because these are
        /// read without checks.
        /// </summary>
        public MenuItemsPacket(string viewName)
        {
            // The language is loaded once. Every title below goes through Utils.LangValue with
            // this object and a resource key. The tablet Help entry also embeds its ShortLanguage.
            Lang lang = Utils.LoadLanguage();
            // sTheme is only compared against the four theme names in the classic Appearance
            // submenu. A missing session entry gives null, so no theme item is checked.
            string sTheme = (string)HttpContext.Current.Session["sTheme"];
            // Unboxing to int throws if OutlineLevel is absent from the session. The classic Show
            // entry reads the same session value again instead of using this local.
            int outlineLevel = (int)HttpContext.Current.Session["OutlineLevel"];

            // Chooses between the tablet ribbon and the classic menu bar below. Like OutlineLevel,
            // the value must be present in the session, because unboxing a missing value throws.
            bool tabletMode = (bool)HttpContext.Current.Session["tabletMode"];
            // The browser type string from the request. It is used only on the classic path, where
            // IsIE7 decides whether the Share menu is built at all.
            string detectedBrowser = HttpContext.Current.Request.Browser.Type;

            // Created empty before branching. Each tab or top-level menu is appended only after
            // its children are filled in, so the order of appends is the on-screen order.
            menuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

            // This instance feeds the project header in the tablet File tab. The tablet Task
            // section reassigns mppFile by opening the file again, and the Window section reads
            // whichever instance is current at that point.
            MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            // Starts null and is assigned only inside the tablet Task section. So when kTaskMenu
            // is off, and on the whole classic path, every view check below sees no view and takes
            // its null branch.
            ViewData vd = null;

            // Tablet path, which builds uppercase ribbon tabs. Most tabs are skipped entirely when
            // their top key is off. Many children are added with their computed enabled flag so
            // the client can show them disabled instead of hiding them.
            if (tabletMode == true)
            {
                // Scratch string reused for each tab's uppercased localized title before it is
                // assigned.
                string srtLocal = "";

                MenuItem mainMenu;
                MenuItem baseMenuItem;
                // pItem and pItemOpenRecent hold third-level entries. Each is replaced with a new
                // instance before use, so no item object ends up shared between two parents.
                MenuItem pItem = new MenuItem();
                MenuItem pItemOpenRecent = new MenuItem();

                #region "File"

                // The File tab is appended to menuItems only when kFile is on. In that case it
                // always gets a submenu list.
                MenuItem fileMenu = new MenuItem();
                fileMenu.id = "FileMainMenuItem";
                fileMenu.enabled = isEnabled("kFile");
                srtLocal = Utils.LangValue(lang, "kFile").ToUpper();
                fileMenu.title = srtLocal;
                // void(0) is a no-op in the browser, so a tab's own action does nothing and only
                // its submenu matters.
                fileMenu.action = "void(0)";

                if (fileMenu.enabled)
                {
                    //Enable submenus
                    fileMenu.hasSubmenu = true;
                    fileMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    //File properties
                    MenuItem menuFile = new MenuItem();
                    // The properties entry has a submenu, but its only child is the project
                    // information packet built below, not a clickable menu item.
                    menuFile.id = "FilePropertiesMenuItem";
                    menuFile.enabled = isEnabled("kFile_Properties");
                    menuFile.title = Utils.LangValue(lang, "kFile_Info");
                    menuFile.imageURL = "Images/ribbon/icon.png";
                    menuFile.hasSubmenu = true;
                    menuFile.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    InitProjectInformationPacket fileInfo = new InitProjectInformationPacket();
                    // All project fields are read inside this try. A failure while reading the
                    // header, including a null mppFile dereference, is reported through Error and
                    // ErrorMessage instead of aborting the whole menu. The packet is added to the
                    // submenu in either case.
                    try
                    {
                        // The header is read once into a local, and every date, calendar and
                        // priority value below comes from it.
                        Velvario.MPPPCL.Mpp.ProjectHeader PrjHeader = mppFile.ProjectHeader;
                        fileInfo.LangCalendar = Utils.LangValue(lang, "kFRMProperties_Calendar");
                        fileInfo.LangCurrentdate = Utils.LangValue(lang, "kFRMProperties_Currentdate");
                        fileInfo.LangFinishdate = Utils.LangValue(lang, "kFRMProperties_Finishdate");
                        fileInfo.LangPriority = Utils.LangValue(lang, "kFRMProperties_Priority");
                        fileInfo.LangSchedulefrom = Utils.LangValue(lang, "kFRMProperties_Schedulefrom");
                        fileInfo.LangStartdate = Utils.LangValue(lang, "kFRMProperties_Startdate");
                        // The status-date label has each backslash-apostrophe pair turned back
                        // into a plain apostrophe before it is sent. The other labels are used as
                        // returned.
                        fileInfo.LangStatusdate = Utils.LangValue(lang, "kFRMProperties_Statusdate").Replace("\\'", "'");
                        // Finish, start and status dates are formatted as two-digit month,
                        // two-digit day and four-digit year separated by slashes. Each is then
                        // passed through Utils.CheckDateCorrection.
                        fileInfo.FinishDate = Utils.CheckDateCorrection(PrjHeader.FinishDate.ToString("MM/dd/yyyy"));
                        fileInfo.StartDate = Utils.CheckDateCorrection(PrjHeader.StartDate.ToString("MM/dd/yyyy"));
                        fileInfo.Calendar = PrjHeader.Calendar.ToString();
                        fileInfo.Priority = PrjHeader.Priority.ToString();
                        fileInfo.StatusDate = Utils.CheckDateCorrection(PrjHeader.DateStatus.ToString("MM/dd/yyyy"));
                        // StartSoon picks between two label pairs. True gives the
                        // schedule-from-start and soon labels; false gives the
                        // schedule-from-finish and late labels.
                        if (PrjHeader.StartSoon)
                        {
                            fileInfo.ScheduleForm = Utils.LangValue(lang, "kFRMProperties_Schedulefrom_start");
                            fileInfo.LabelTask = Utils.LangValue(lang, "kFRMProperties_Schedulefrom_soon");
                        }
                        else
                        {
                            fileInfo.ScheduleForm = Utils.LangValue(lang, "kFRMProperties_Schedulefrom_finish");
                            fileInfo.LabelTask = Utils.LangValue(lang, "kFRMProperties_Schedulefrom_late");
                        }
                        fileInfo.title = Utils.LangValue(lang, "kProject_Information");
                        fileInfo.LangClose = Utils.LangValue(lang, "kFile_Close");
                    }
                    catch (System.Exception exc)
                    {
                        fileInfo.Error = true;
                        fileInfo.ErrorMessage = exc.Message;
                    }
                    // The packet is built even when kFile_Properties is off. Only attaching the
                    // properties entry to File is gated, on the next line.
                    menuFile.submenuItems.Add(fileInfo);
                    if (isEnabled("kFile_Properties")) { fileMenu.submenuItems.Add(menuFile); }

                    //Open
                    menuFile = new MenuItem();
                    // The Open entry is always enabled and always has a submenu. It is attached to
                    // File only after all its sources are added, and only if kFile_Open is on.
                    menuFile.id = "OpenFileMenuItem";
                    menuFile.enabled = true;
                    menuFile.title = Utils.LangValue(lang, "kFile_Open");
                    menuFile.hasSubmenu = true;
                    menuFile.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                    //Open recent
                    baseMenuItem = new MenuItem();
                    // Recent files get their own nested submenu. The entry is added only when
                    // kFile_OpenRecent is on, so a disabled list is absent, not greyed.
                    baseMenuItem.id = "OpenRecent";
                    baseMenuItem.enabled = isEnabled("kFile_OpenRecent");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_Recent");
                    baseMenuItem.imageURL = "Images/ribbon/file/Recent.png";
                    if (baseMenuItem.enabled)
                    {
                        // The recent entry is attached to Open before it is filled. Because the
                        // same object is referenced, the items added below still appear under it.
                        menuFile.submenuItems.Add(baseMenuItem);
                        baseMenuItem.hasSubmenu = true;
                        baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                        // The as-cast gives null if the session entry is missing or of another
                        // type. The foreach then dereferences it without a check, so RecentFiles
                        // must be in the session whenever kFile_OpenRecent is on.
                        RecentFiles _rList = HttpContext.Current.Session["RecentFiles"] as RecentFiles;
                        int i = 0;
                        foreach (RecentFiles.RecentFileInfo item in _rList.List)
                        {
                            pItemOpenRecent = new MenuItem();
                            // Ids are numbered by position through i: the first recent file is
                            // RecentFile0, the second RecentFile1, and so on.
                            pItemOpenRecent.id = "RecentFile" + i;
                            pItemOpenRecent.title = item.FileName;
                            pItemOpenRecent.imageURL = item.ImageUrl;
                            // The action sets window.location.href to the stored URL, so choosing
                            // the item loads that file's page. The title and icon come from the
                            // same stored entry.
                            pItemOpenRecent.action = "window.location.href=\"" + item.Url + "\";";

                            baseMenuItem.submenuItems.Add(pItemOpenRecent);
                            i++;
                        }
                    }

                    //Open from local disk
                    baseMenuItem = new MenuItem();
                    // Each open source follows the same pattern: its own key sets enabled, and the
                    // item is added only when enabled, so a disabled source is absent. Most
                    // sources have an empty action. URL is the exception and calls
                    // OpenFileFromURLDialog.
                    baseMenuItem.id = "OpenFromLocal";
                    baseMenuItem.enabled = isEnabled("kFile_OpenLocal");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_OpenLocal"); ;
                    baseMenuItem.imageURL = "Images/ribbon/file/Computer.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from URL
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromURL";
                    baseMenuItem.enabled = isEnabled("kFile_OpenURL");
                    // The URL, SharePoint Online, Project Server, Box, OneDrive, Dropbox, Google
                    // Drive and BaseCamp titles are literal text and do not go through LangValue.
                    baseMenuItem.title = "URL";
                    baseMenuItem.imageURL = "Images/ribbon/file/url.png";
                    baseMenuItem.action = "OpenFileFromURLDialog()"; ;
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from Sharepoint online
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromSharepointOnline";
                    // kFile_SharepointOnline also controls the SharePoint entry under Connect
                    // Account, so one setting affects both places.
                    baseMenuItem.enabled = isEnabled("kFile_SharepointOnline");
                    baseMenuItem.title = "SharePoint Online";
                    baseMenuItem.imageURL = "Images/ribbon/file/sharepoint.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from MSPC
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromMSPC";
                    // This source shares kFile_ProjectServer with the Project Server entry under
                    // Connect Account. Turning the key off removes both.
                    baseMenuItem.enabled = isEnabled("kFile_ProjectServer");
                    baseMenuItem.title = "Project Server";
                    baseMenuItem.imageURL = "Images/ribbon/file/ProjectOnline.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from BoxCloud
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromBoxCloud";
                    baseMenuItem.enabled = isEnabled("kFile_OpenBox");
                    baseMenuItem.title = "Box";
                    baseMenuItem.imageURL = "Images/ribbon/file/box.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from OneDriveCloud
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromOneDriveCloud";
                    baseMenuItem.enabled = isEnabled("kFile_OpenOneDrive");
                    baseMenuItem.title = "OneDrive";
                    baseMenuItem.imageURL = "Images/ribbon/file/OneDrive.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from DropBoxCloud
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromDropBoxCloud";
                    baseMenuItem.enabled = isEnabled("kFile_OpenDropbox");
                    baseMenuItem.title = "Dropbox";
                    baseMenuItem.imageURL = "Images/ribbon/file/dropbox.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from GoogleDriveCloud
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromGoogleDriveCloud";
                    baseMenuItem.enabled = isEnabled("kFile_OpenGoogle");
                    baseMenuItem.title = "Google Drive";
                    baseMenuItem.imageURL = "Images/ribbon/file/GoogleDrive.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    //Open from BaseCampCloud
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenFromBaseCampCloud";
                    baseMenuItem.enabled = isEnabled("kFile_OpenBaseCamp");
                    baseMenuItem.title = "BaseCamp";
                    baseMenuItem.imageURL = "Images/ribbon/file/basecamp.png";
                    baseMenuItem.action = "";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }
                     
                    //Open a sample project
                    baseMenuItem = new MenuItem();
                    // The sample project entry has no configuration key. It is always enabled and
                    // always added to Open.
                    baseMenuItem.id = "OpenFromSampleProject";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kSampleProject");
                    baseMenuItem.imageURL = "Images/Phone/wip/sampleMpp.png";
                    baseMenuItem.action = "";
                    menuFile.submenuItems.Add(baseMenuItem);

                    // Open is attached only here, after all its children. With kFile_Open off, the
                    // whole Open tree is dropped, including recent files and every cloud source.
                    if (isEnabled("kFile_Open")) { fileMenu.submenuItems.Add(menuFile); }


                    //Print
                    menuFile = new MenuItem();
                    // The Print submenu's enabled flag comes from kFile_Print. That same flag
                    // decides below whether the submenu is attached at all.
                    menuFile.id = "PrintSubMenu";
                    menuFile.enabled = isEnabled("kFile_Print");
                    menuFile.title = Utils.LangValue(lang, "kFRMPrint");
                    menuFile.hasSubmenu = true;
                    menuFile.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                    //Page Setup
                    baseMenuItem = new MenuItem();
                    // Page Setup, Print Preview and Print each have their own key. Each is added
                    // only when enabled, so the Print submenu can end up with fewer than three
                    // entries.
                    baseMenuItem.id = "PrintMenuPageSetup";
                    baseMenuItem.enabled = isEnabled("kFile_PageSetup");
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMPageSetup_PageSetup");
                    baseMenuItem.imageURL = "Images/ribbon/file/PageSetup.png";
                    // Each print action calls its dialog function and then clicks the element with
                    // class OrbButton, in that order. The same two-step pattern is used by the
                    // share, account and options entries below.
                    baseMenuItem.action = "PrintPageSetup(); $(\".OrbButton\").click();";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }
                    //Print Preview
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "PrintMenuPagePreview";
                    baseMenuItem.enabled = isEnabled("kFile_PrintPreview");
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMPageSetup_PrintPreview");
                    baseMenuItem.imageURL = "Images/ribbon/file/PrintPreview.png";
                    baseMenuItem.action = "PrintPreviewForm(); $(\".OrbButton\").click();";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }
                    //Print
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "PrintMenuPrint";
                    baseMenuItem.enabled = isEnabled("kFile_Print");
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMPrint");
                    baseMenuItem.imageURL = "Images/ribbon/file/Print.png";
                    baseMenuItem.action = "PrintForm(); $(\".OrbButton\").click();";
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    // Attachment follows the submenu's own flag, which is kFile_Print. kFile_Print
                    // also gates the Print child, so that child and its parent appear together.
                    if (menuFile.enabled) { fileMenu.submenuItems.Add(menuFile); }


                    //Share
                    menuFile = new MenuItem();
                    // The Share submenu's flag and its attachment at the end both come from
                    // kFile_Share. Its three children are nested one level deeper, each with a
                    // single inner item.
                    menuFile.id = "ShareMenuItem";
                    menuFile.enabled = isEnabled("kFile_Share");
                    menuFile.imageURL = "Images/ribbon/file/email.png";
                    menuFile.title = Utils.LangValue(lang, "kFile_Share");
                    menuFile.hasSubmenu = true;
                    menuFile.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                    //ShareLink
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ShareLinkMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_ShareLink");
                    baseMenuItem.imageURL = "Images/ribbon/ShareLink.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ShareLink");
                    baseMenuItem.action = "void(0)";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    // The inner share-link item repeats its parent's key. Its id is the localized
                    // ShareLink title, so the id changes with the selected language.
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_ShareLink");
                    pItem.enabled = isEnabled("kFile_ShareLink");
                    pItem.title = Utils.LangValue(lang, "kFile_Share_ShareLink_Line1");
                    pItem.imageURL = "Images/ribbon/ShareLink.png";
                    pItem.action = "ShareLinkDialog(); $(\".OrbButton\").click();";
                    baseMenuItem.submenuItems.Add(pItem);
                    // The inner item is always put in its parent. Only attaching the parent to
                    // Share depends on the key, so the inner item's own flag only matters when the
                    // parent is present.
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }
                    
                    //EmailLink
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "EmailLinkMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_EmailLink");
                    baseMenuItem.imageURL = "Images/ribbon/EmailLink.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_EmailLink");
                    baseMenuItem.action = "void(0)";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_EmailLink");
                    pItem.enabled = isEnabled("kFile_EmailLink");
                    pItem.title = Utils.LangValue(lang, "kFile_Share_EmailLink_Line1");
                    pItem.imageURL = "Images/ribbon/EmailLink.png";
                    pItem.action = "EmailLinkDialog(); $(\".OrbButton\").click();";
                    baseMenuItem.submenuItems.Add(pItem);
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }
                   
                    //Send by email
                    baseMenuItem = new MenuItem();
                    // Send by email takes both its enabled flag and its attachment from
                    // kFile_Print, not from a share key. Its inner item, with the literal id Send
                    // PDF, uses the same key.
                    baseMenuItem.id = "SendByEmailMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_Print");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_Share_Email_Attachment");
                    baseMenuItem.imageURL = "Images/ribbon/file/email.png";
                    baseMenuItem.action = "void(0)";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = "Send PDF";
                    pItem.enabled = isEnabled("kFile_Print");
                    pItem.title = Utils.LangValue(lang, "kFile_Share_Email_Info");
                    pItem.imageURL = "Images/ribbon/file/email.png";
                    pItem.action = "EmailAddressForm(); $(\".OrbButton\").click();";
                    baseMenuItem.submenuItems.Add(pItem);
                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    if (isEnabled("kFile_Share")) { fileMenu.submenuItems.Add(menuFile); }


                    //Exports
                    menuFile = new MenuItem();
                    // The Exports submenu is built whether or not kFile_Export is on, and is
                    // attached to File only if it is on.
                    menuFile.id = "ExportsMenuItem";
                    menuFile.enabled = isEnabled("kFile_Export");
                    menuFile.title = Utils.LangValue(lang, "kExport");
                    menuFile.hasSubmenu = true;
                    menuFile.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                    //Send to MPP
                    baseMenuItem = new MenuItem();
                    // Unlike the other File groups, each export format here is always added to
                    // Exports regardless of its key. The key only sets enabled on the format and
                    // its inner item.
                    baseMenuItem.id = "ExportToMPPMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_Export_ToMPP");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ExportToMPP");
                    baseMenuItem.action = "";
                    baseMenuItem.imageURL = "Images/ribbon/Team/ExportFile.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_ExportToMPP");
                    pItem.enabled = isEnabled("kFile_Export_ToMPP");
                    pItem.title = Utils.LangValue(lang, "kFile_Export_MPP_Line1");
                    pItem.imageURL = "Images/ribbon/Team/ExportFile.png";
                    // The MPP, XML, Excel and PowerPoint exports set window.location to
                    // Handlers/FileDownloadHandler.ashx with a fileType query value; Excel
                    // requests CSV. The PDF and image exports call client functions instead.
                    pItem.action = "window.location = \"Handlers/FileDownloadHandler.ashx?fileType=MPP\"";
                    baseMenuItem.submenuItems.Add(pItem);
                    menuFile.submenuItems.Add(baseMenuItem);
                   
                    //Send to XML
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ExportToXMLMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_Export_ToXML");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ExportToXML");
                    baseMenuItem.action = "";
                    baseMenuItem.imageURL = "Images/ribbon/Team/ExportXml.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_ExportToXML");
                    pItem.enabled = isEnabled("kFile_Export_ToXML");
                    pItem.title = Utils.LangValue(lang, "kFile_Export_XML_Line1");
                    pItem.imageURL = "Images/ribbon/Team/ExportXml.png";
                    pItem.action = "window.location = \"Handlers/FileDownloadHandler.ashx?fileType=XML\"";
                    baseMenuItem.submenuItems.Add(pItem);
                    menuFile.submenuItems.Add(baseMenuItem);

                    //Send to PDF
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ExportToXMLMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_Export_ToPDF");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ExportToPDF");
                    baseMenuItem.action = "";
                    baseMenuItem.imageURL = "Images/ribbon/Team/ExportDashboard.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_ExportToPDF");
                    pItem.enabled = isEnabled("kFile_Export_ToPDF");
                    pItem.title = Utils.LangValue(lang, "kFile_Export_PDF_Line1");
                    pItem.imageURL = "Images/ribbon/Team/ExportDashboard.png";
                    pItem.action = "ExportToPDF()";
                    baseMenuItem.submenuItems.Add(pItem);
                    menuFile.submenuItems.Add(baseMenuItem);

                    //Send to Excel
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ExportToExcelMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_Export_ToExcel");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ExportToExcel");
                    baseMenuItem.action = "";
                    baseMenuItem.imageURL = "Images/ribbon/file/ExportExcel.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_ExportToExcel");
                    pItem.enabled = isEnabled("kFile_Export_ToExcel");
                    pItem.title = Utils.LangValue(lang, "kFile_Export_Excel_Line1");
                    pItem.imageURL = "Images/ribbon/file/ExportExcel.png";
                    pItem.action = "window.location = \"Handlers/FileDownloadHandler.ashx?fileType=CSV\"";
                    baseMenuItem.submenuItems.Add(pItem);
                    menuFile.submenuItems.Add(baseMenuItem);

                    //Send to Image
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ExportToExcelMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_Export_ToImage");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ExportToImage");
                    baseMenuItem.action = "";
                    baseMenuItem.imageURL = "Images/ribbon/Team/ExportImage.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_ExportToImage");
                    pItem.enabled = isEnabled("kFile_Export_ToImage");
                    pItem.title = Utils.LangValue(lang, "kFile_Export_Image_Line1");
                    pItem.imageURL = "Images/ribbon/Team/ExportImage.png";
                    pItem.action = "ExportToPNG2()";
                    baseMenuItem.submenuItems.Add(pItem);
                    menuFile.submenuItems.Add(baseMenuItem);

                    //Send to PPT
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ExportToPPTMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_Export_ToPPT");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ExportToPowerPoint");
                    baseMenuItem.action = "";
                    baseMenuItem.imageURL = "Images/ribbon/Team/ExportPresentation.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_ExportToPowerPoint");
                    pItem.enabled = isEnabled("kFile_Export_ToPPT");
                    pItem.title = Utils.LangValue(lang, "kFile_Export_PowerPoint_Line1");
                    pItem.imageURL = "Images/ribbon/Team/ExportPresentation.png";
                    pItem.action = "window.location = \"Handlers/FileDownloadHandler.ashx?fileType=PPT\"";
                    baseMenuItem.submenuItems.Add(pItem);
                    menuFile.submenuItems.Add(baseMenuItem);

                    // Exports is attached only if kFile_Export is on, even though every format
                    // under it was built above.
                    if (isEnabled("kFile_Export")) { fileMenu.submenuItems.Add(menuFile); }

                    //File Close
                    menuFile = new MenuItem();
                    // Close is added whether or not kFile_Close is on; the key only sets its
                    // enabled flag.
                    menuFile.id = "FileCloseMenuItem";
                    menuFile.enabled = isEnabled("kFile_Close");
                    menuFile.title = Utils.LangValue(lang, "kFile_Close");
                    // The action embeds the session's LogOff_RedirectTo value between double
                    // quotes. If the entry is missing, string concatenation contributes nothing in
                    // its place.
                    menuFile.action = "Exit(\"" + HttpContext.Current.Session["LogOff_RedirectTo"] + "\")";
                    fileMenu.submenuItems.Add(menuFile);

                    //Separator
                    menuFile = new MenuItem();
                    // An entry with an empty title and the id SeparatorMenuItem serves as the
                    // divider in the tablet File tab. The classic path uses the
                    // MenuItem("separator") constructor instead.
                    menuFile.id = "SeparatorMenuItem";
                    menuFile.enabled = true;
                    menuFile.title = "";
                    fileMenu.submenuItems.Add(menuFile);

                    //Connect Account
                    menuFile = new MenuItem();
                    // Connect Account is attached only when kFile_Accounts is on. Each child is
                    // added only when its own key is on, so Connect Account can be attached with
                    // an empty submenu.
                    menuFile.id = "AccountsMenuItem";
                    menuFile.enabled = isEnabled("kFile_Accounts");
                    menuFile.title = Utils.LangValue(lang, "kFile_Connect");
                    menuFile.hasSubmenu = true;
                    menuFile.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                    //From Project Server/Microsoft Project...
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "CollaborationProjectServerOptionsMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_ProjectServer");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_Account_ProjectServer");
                    // OptionsDialog gets a different argument per entry: 4 for Project Server, 5
                    // for SharePoint and 0 for general options. Each parent and its inner item
                    // share the same action.
                    baseMenuItem.action = "OptionsDialog(4); $(\".OrbButton\").click();";
                    baseMenuItem.imageURL = "Images/ribbon/file/ProjectOnline.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = Utils.LangValue(lang, "kFile_Account_ProjectServer");
                    pItem.enabled = isEnabled("kFile_ProjectServer");
                    pItem.title = Utils.LangValue(lang, "kFile_ProjectServerText");
                    pItem.imageURL = "Images/ribbon/file/ProjectOnline.png";
                    pItem.action = "OptionsDialog(4); $(\".OrbButton\").click();";
                    baseMenuItem.submenuItems.Add(pItem);

                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }
                   
                    //From Sharepoint...
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "CollaborationSharepointOptionsMenuItem";
                    baseMenuItem.enabled = isEnabled("kFile_SharepointOnline");
                    baseMenuItem.title = "SharePoint Online";
                    baseMenuItem.action = "OptionsDialog(5); $(\".OrbButton\").click();";
                    baseMenuItem.imageURL = "Images/ribbon/file/SharePoint.png";
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    pItem = new MenuItem();
                    pItem.id = "SharePoint Online";
                    // The inner SharePoint item reads kFile_Sharepoint for its enabled flag, while
                    // the parent reads kFile_SharepointOnline. The two flags can therefore differ.
                    pItem.enabled = isEnabled("kFile_Sharepoint");
                    pItem.title = Utils.LangValue(lang, "kFile_SharepointText");
                    pItem.imageURL = "Images/ribbon/file/SharePoint.png";
                    pItem.action = "OptionsDialog(5); $(\".OrbButton\").click();";
                    baseMenuItem.submenuItems.Add(pItem);

                    if (baseMenuItem.enabled) { menuFile.submenuItems.Add(baseMenuItem); }

                    if (menuFile.enabled) { fileMenu.submenuItems.Add(menuFile); }
                    
                    //Options
                    menuFile = new MenuItem();
                    // Options has no submenu. It is added only when kFile_Options is on and is the
                    // last File entry.
                    menuFile.id = "OptionsMenuItem";
                    menuFile.enabled = isEnabled("kFile_Options");
                    menuFile.title = Utils.LangValue(lang, "kTools_OptionsTitle");
                    menuFile.imageURL = "Images/ribbon/options.png";
                    menuFile.action = "OptionsDialog(0); $(\".OrbButton\").click();";

                    if (menuFile.enabled) { fileMenu.submenuItems.Add(menuFile); }

                    // File is appended first, so it is the leftmost tab. The remaining tabs follow
                    // in the order of the regions below.
                    menuItems.Add(fileMenu);
                }

                #endregion

                #region Task

                // From here on, each tab gets an empty submenu list before the enabled check. A
                // disabled tab still has this list but is never appended to menuItems.
                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "TaskMainMenuItem";
                mainMenu.enabled = isEnabled("kTaskMenu");
                srtLocal = Utils.LangValue(lang, "kFRMRep_Task").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                if (mainMenu.enabled)
                {
                    // Inside this branch the key is already known to be on, so hasSubmenu is
                    // always true here. The same holds for the Resource, Report, Project, Format
                    // and Help tabs.
                    mainMenu.hasSubmenu = isEnabled("kTaskMenu");

                    //Task Information
                    baseMenuItem = new MenuItem();
                    // Task Information and Notes both open their client dialog through
                    // ShowTaskResourceInfo or ShowTaskResourceNotes. The Resource tab calls the
                    // same two functions.
                    baseMenuItem.id = "TaskInformationMenuItem";
                    // The file is reopened here, replacing the instance opened at the start of the
                    // constructor. The Window section later reads WindowSplit from this new
                    // instance.
                    mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                    // vd is set only when a view name was given and the file opened. If the Views
                    // lookup yields null, vd stays null and the checks below take their no-view
                    // path.
                    if (viewName != null && mppFile != null)
                    {
                        vd = mppFile.Views[viewName];
                    }

                    if (vd != null)
                    {
                        // Task information applies to task views. On Gantt, Task Sheet and Task
                        // Usage it follows kTaskMenu_TaskInfo; on any other known screen it is
                        // disabled. With no view it keeps MenuItem's default enabled value.
                        switch (vd.ScreenType)
                        {
                            case Velvario.MPPPCL.Mpp.ScreenTypes.Gantt:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskSheet:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskUsage:
                                baseMenuItem.enabled = isEnabled("kTaskMenu_TaskInfo");
                                break;
                            default:
                                baseMenuItem.enabled = false;
                                break;
                        }
                    }
                    baseMenuItem.title = Utils.LangValue(lang, "kProject_TaskInfo");
                    baseMenuItem.action = "ShowTaskResourceInfo()";
                    baseMenuItem.imageURL = "Images/ribbon/Task/TaskInformation.png";
                    // Adding the entry depends only on the key, not on the screen type. On a
                    // resource view it is present but disabled.
                    if (isEnabled("kTaskMenu_TaskInfo")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Notes
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "TaskNotesMenuItem";
                    // Notes uses the same task-view rule as Task Information, with
                    // kTaskMenu_TaskNotes as its key.
                    if (vd != null)
                    {
                        switch (vd.ScreenType)
                        {
                            case Velvario.MPPPCL.Mpp.ScreenTypes.Gantt:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskSheet:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskUsage:
                                baseMenuItem.enabled = isEnabled("kTaskMenu_TaskNotes");
                                break;
                            default:
                                baseMenuItem.enabled = false;
                                break;
                        }
                    }
                    baseMenuItem.title = Utils.LangValue(lang, "kProject_TaskNotes");
                    baseMenuItem.action = "ShowTaskResourceNotes()";
                    baseMenuItem.imageURL = "Images/ribbon/Task/TaskNotes.png";
                    if (isEnabled("kTaskMenu_TaskNotes")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Find
                    baseMenuItem = new MenuItem();
                    // Find and Go To do not depend on the view. Each one's key sets both its
                    // enabled flag and whether it is added.
                    baseMenuItem.id = "EditFindMenuItem";
                    baseMenuItem.enabled = isEnabled("kTaskMenu_Find");
                    baseMenuItem.imageURL = "Images/ribbon/Task/Find.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMFindTask_Find");
                    baseMenuItem.action = "ShowFindTaskDialog()";
                    if (isEnabled("kTaskMenu_Find")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Go To
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "EditGoToMenuItem";
                    baseMenuItem.enabled = isEnabled("kTaskMenu_GoTo");
                    baseMenuItem.title = Utils.LangValue(lang, "kEdit_GoTo");
                    baseMenuItem.action = "ShowGoToDialog()";
                    baseMenuItem.imageURL = "Images/ribbon/Task/GoTo.png";
                    if (isEnabled("kTaskMenu_GoTo")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    // The Task tab is appended only now, after Find and Go To. Its children keep
                    // the order they were added in.
                    menuItems.Add(mainMenu);
                }

                #endregion

                #region Resource

                // The Resource tab follows the same tab pattern as Task, keyed on kResourceMenu,
                // and reuses the vd resolved in the Task section.
                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "ResourceMainMenuItem";
                mainMenu.enabled = isEnabled("kResourceMenu");
                srtLocal = Utils.LangValue(lang, "kFRMTableMore_Resource").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                if (mainMenu.enabled)
                {
                    mainMenu.hasSubmenu = isEnabled("kResourceMenu");

                    //ResourceInformation
                    bool vdEnabled = true;
                    // vdEnabled starts true, so both resource entries are enabled when no view is
                    // known. A known view enables them only on Resource Sheet, Team Planner and
                    // Resource Usage screens. For example, on a Gantt view both entries are
                    // present, if their keys are on, but disabled.
                    if (vd != null)
                    {
                        switch (vd.ScreenType)
                        {
                            case Velvario.MPPPCL.Mpp.ScreenTypes.ResourceSheet:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TeamPlanner:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.ResourceUsage:
                                vdEnabled = true;
                                break;
                            default:
                                vdEnabled = false;
                                break;
                        }
                    }
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ResourceInformationMenuItem";
                    baseMenuItem.enabled = vdEnabled; ;
                    baseMenuItem.title = Utils.LangValue(lang, "kProject_ResInfo");
                    baseMenuItem.action = "ShowTaskResourceInfo()";
                    baseMenuItem.imageURL = "Images/ribbon/Resource/ResourceInformation.png";
                    // The add check uses kResourceMenu_ResInfo, while enabled comes only from the
                    // screen type. So this key can remove the entry but never greys it.
                    if (isEnabled("kResourceMenu_ResInfo")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Resource Notes
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ResourceNotesMenuItem";
                    baseMenuItem.enabled = vdEnabled;
                    baseMenuItem.title = Utils.LangValue(lang, "kProject_ResNotes");
                    baseMenuItem.action = "ShowTaskResourceNotes()";
                    baseMenuItem.imageURL = "Images/ribbon/Resource/ResourceNotes.png";
                    // Resource notes follow the same split: the screen type sets enabled and
                    // kResourceMenu_ResNotes decides whether the entry is added.
                    if (isEnabled("kResourceMenu_ResNotes")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    menuItems.Add(mainMenu);
                }

                #endregion

                #region Report

                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "ReportsMainMenuItem";
                // The tab's enabled flag and hasSubmenu both come from the kReports
                // configuration key.
                mainMenu.enabled = isEnabled("kReports");
                srtLocal = Utils.LangValue(lang, "kView_Reports").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                // The Report tab is built only when kReports is on. Compare and Dashboard are then
                // gated by their own keys.
                if (mainMenu.enabled)
                {
                    mainMenu.hasSubmenu = isEnabled("kReports");

                    //Compare
                    baseMenuItem = new MenuItem();
                    // Compare opens the upload dialog for a second file through OpenUploadCompare.
                    // Its key sets both enabled and whether it is added.
                    baseMenuItem.id = "FileCompareMenuItem";
                    baseMenuItem.enabled = isEnabled("kReports_Compare");
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_Compare");
                    baseMenuItem.imageURL = "Images/ribbon/Report/Compare.png";
                    baseMenuItem.action = "OpenUploadCompare()";
                    if (isEnabled("kReports_Compare")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Dashboard
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "OpenDashboardMenuItem";
                    baseMenuItem.enabled = isEnabled("kReports_Dashboard");
                    baseMenuItem.imageURL = "Images/ribbon/Report/dashboard.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kDashboard");
                    baseMenuItem.action = "OpenDashboardDialog()";
                    if (isEnabled("kReports_Dashboard")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Overview
                    baseMenuItem = new MenuItem();
                    // The four report entries from here on have no configuration key. Whenever the
                    // Report tab is built they are always added and enabled. Each action first
                    // calls OpenReportsDialog and then the function for its report page.
                    baseMenuItem.id = "ReportsMenuOverviewItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMReports_Overview");
                    baseMenuItem.imageURL = "Images/ribbon/Report/Overview.png";
                    baseMenuItem.action = "OpenReportsDialog();ShowReportsOverviewDialog()";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    //Current Activities
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ReportsMenuCurrentActivitiesItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMReports_CurrentActivities");
                    baseMenuItem.imageURL = "Images/ribbon/Report/Activities.png";
                    baseMenuItem.action = "OpenReportsDialog();ShowReportsCurrentActivitiesDialog()";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    //Costs
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ReportsMenuCostsItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMReports_Costs");
                    baseMenuItem.imageURL = "Images/ribbon/Report/Costs.png";
                    baseMenuItem.action = "OpenReportsDialog();ShowReportsCostsDialog()";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    //Assignments
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ReportsMenuAssignmentsItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMReports_Assignments");
                    baseMenuItem.imageURL = "Images/ribbon/Report/Assignments.png";
                    baseMenuItem.action = "OpenReportsDialog();ShowReportsAssignmentsDialog()";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    //Custom
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ReportsMenuCustomItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMReports_Custom");
                    baseMenuItem.imageURL = "Images/ribbon/Report/Custom.png";
                    baseMenuItem.action = "OpenReportsDialog();ShowReportsCustomDialog()";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    // The Report tab ends with Compare and Dashboard, if their keys allow them,
                    // followed by the four fixed report entries.
                    menuItems.Add(mainMenu);
                }

                #endregion

                #region Project

                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "ProjectMainMenuItem";
                // The Project tab is keyed on kProject. Its galleries open tablet submenus instead
                // of server-built lists.
                mainMenu.enabled = isEnabled("kProject");
                srtLocal = Utils.LangValue(lang, "kProject").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                if (mainMenu.enabled)
                {
                    mainMenu.hasSubmenu = isEnabled("kProject");

                    //Outline gallery
                    baseMenuItem = new MenuItem();
                    // Outline, Sort and Filter are enabled when their key is on and the view is
                    // not a Timeline. With no view, only the key matters. For example,
                    // kProject_Sort on with a Timeline view gives a Sort entry that is present but
                    // disabled.
                    baseMenuItem.id = "ProjectOutlineMenuItem";
                    baseMenuItem.enabled = isEnabled("kProject_Outline") && (vd == null || vd.ScreenType != Velvario.MPPPCL.Mpp.ScreenTypes.Timeline);
                    baseMenuItem.title = Utils.LangValue(lang, "kProject_Outline");
                    baseMenuItem.imageURL = "Images/ribbon/Project/OutlineGallery.png";
                    // Outline, Sort, Filter and Table open client submenus through
                    // ShowTabletSubmenu with the indices 3, 1, 7 and 2. The classic Appearance
                    // entry uses 4.
                    baseMenuItem.action = "ShowTabletSubmenu(3)";
                    // Outline alone is marked hasSubmenu with an empty list. Nothing is added to
                    // that list in this constructor.
                    baseMenuItem.hasSubmenu = true;
                    baseMenuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    if (isEnabled("kProject_Outline")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Sort gallery
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ProjectSortMenuItem";
                    baseMenuItem.enabled = isEnabled("kProject_Sort") && (vd == null || vd.ScreenType != Velvario.MPPPCL.Mpp.ScreenTypes.Timeline);
                    baseMenuItem.imageURL = "Images/ribbon/Project/SortGallery.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kProject_Sort");
                    baseMenuItem.action = "ShowTabletSubmenu(1)";
                    if (isEnabled("kProject_Sort")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Filter gallery
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ProjectFilterMenuItem";
                    baseMenuItem.enabled = isEnabled("kProject_Filter") && (vd == null || vd.ScreenType != Velvario.MPPPCL.Mpp.ScreenTypes.Timeline);
                    baseMenuItem.imageURL = "Images/ribbon/Project/FiltersGallery.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMFilter");
                    baseMenuItem.action = "ShowTabletSubmenu(7)";
                    if (isEnabled("kProject_Filter")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Table gallery
                    string tableName = "";
                    // The Table title shows the current table: the localized label, a colon and
                    // vd.Table.Name. When no view is known, nothing follows the colon.
                    if (vd != null)
                    {
                        tableName = vd.Table.Name;
                    }
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ViewTableMenuItem";
                    // ViewHasChangeTable reopens the file and resolves viewName itself. It
                    // therefore decides enabled even when vd is null here, for example when the
                    // Task tab is off.
                    baseMenuItem.enabled = ViewHasChangeTable(viewName);
                    baseMenuItem.title = Utils.LangValue(lang, "kTable") + ":" + tableName;
                    baseMenuItem.imageURL = "Images/ribbon/Project/TablesGallery.png";
                    baseMenuItem.action = "ShowTabletSubmenu(2)";
                    // The Table entry is added whenever kProject_Table is on. On screens where
                    // ViewHasChangeTable returns false it appears disabled.
                    if (isEnabled("kProject_Table")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Zoom +/-
                    //Zoom in
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ZoomInMenuItem";
                    baseMenuItem.enabled = isEnabled("kProject_ZoomIn");
                    baseMenuItem.title = Utils.LangValue(lang, "kToolbar_ZoomIn");
                    baseMenuItem.imageURL = "Images/ribbon/Project/zoomin.png";
                    // Zoom in and Zoom out call the same handler with the first two flags swapped:
                    // true then false for in, false then true for out. The remaining three
                    // arguments are zero.
                    baseMenuItem.action = "zoomHandler(true, false, 0, 0 ,0)";
                    // Zoom in and Zoom out are added only when enabled, which here is the same
                    // key. So a disabled zoom button is absent, not greyed.
                    if (baseMenuItem.enabled) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Zoom out
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ZoomOutMenuItem";
                    baseMenuItem.enabled = isEnabled("kProject_ZoomOut"); ;
                    baseMenuItem.title = Utils.LangValue(lang, "kToolbar_ZoomOut");
                    baseMenuItem.imageURL = "Images/ribbon/Project/zoomout.png";
                    baseMenuItem.action = "zoomHandler(false,true, 0, 0 ,0)";
                    if (baseMenuItem.enabled) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Zoom
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ViewZoomMenuItem";
                    baseMenuItem.enabled = isEnabled("kProject_Zoom");
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMZoom");
                    baseMenuItem.imageURL = "Images/ribbon/Project/Zoom.png";
                    baseMenuItem.action = "OpenZoomDialog()";
                    // The Zoom dialog entry, like Project Information below, is added whenever its
                    // key is on, with that key as its enabled flag.
                    if (isEnabled("kProject_Zoom")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    //Project Information
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ProjectInformationMenuItem";
                    baseMenuItem.enabled = isEnabled("kProject_Information");
                    baseMenuItem.title = Utils.LangValue(lang, "kProject_Information");
                    baseMenuItem.imageURL = "Images/Menus/Project/ProjectInformation.png";
                    baseMenuItem.action = "ProjectInformation()";
                    if (isEnabled("kProject_Information")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    menuItems.Add(mainMenu);
                }

                #endregion

                #region View

                // The View tab is keyed on kView. Its submenu is built entirely by
                // ViewMenuItemsPacket.
                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "ViewMainMenuItem";
                mainMenu.enabled = isEnabled("kView");
                srtLocal = Utils.LangValue(lang, "kView").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                // The packet is built for the same view name, with true as its second argument.
                // This tab is appended even when kView is off, in that case with enabled false and
                // no submenu items.
                ViewMenuItemsPacket viewPacket = new ViewMenuItemsPacket(viewName, true);
                if (viewPacket.menuItems != null && isEnabled("kView"))
                {
                    mainMenu.hasSubmenu = isEnabled("kView");
                    // The packet's list object is assigned directly as this tab's submenu,
                    // replacing the empty list created above.
                    mainMenu.submenuItems = viewPacket.menuItems;
                }
                menuItems.Add(mainMenu);

                #endregion

                #region Team

                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "TeamMainMenuItem";
                mainMenu.enabled = isEnabled("kTeam");
                srtLocal = Utils.LangValue(lang, "kTeam").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";
                // Team sets hasSubmenu from its key before the enabled check, while the other tabs
                // set it inside their branch. The submenu list is then replaced with a new empty
                // one.
                mainMenu.hasSubmenu = isEnabled("kTeam");
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                if (mainMenu.enabled)
                {
                    baseMenuItem = new MenuItem();
                    // Each Team entry's own key sets both its enabled flag and whether it is
                    // added. The email and link titles reuse File tab resource keys.
                    baseMenuItem.id = "LinksBetweenProjectsMenuItem";
                    baseMenuItem.enabled = isEnabled("kTeam_LinksBetweenProjects");
                    baseMenuItem.imageURL = "Images/ribbon/Team/LinksBetweenProjects.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kTools_LinksBetweenProjects");
                    baseMenuItem.action = "OpenLinkBetweenProjectDialog()";
                    if (isEnabled("kTeam_LinksBetweenProjects"))
                    {
                        mainMenu.submenuItems.Add(baseMenuItem);
                    }

                    baseMenuItem = new MenuItem();
                    // The ids SendByEmailMenuItem, EmailLinkMenuItem and ShareLinkMenuItem also
                    // occur in the File tab's Share group. The Team versions call their dialogs
                    // directly, without the OrbButton click.
                    baseMenuItem.id = "SendByEmailMenuItem";
                    baseMenuItem.enabled = isEnabled("kTeam_SendByEmail");
                    baseMenuItem.imageURL = "Images/ribbon/Team/email.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_Share_Email_Attachment");
                    baseMenuItem.action = "EmailAddressForm()";
                    if (isEnabled("kTeam_SendByEmail"))
                    {
                        mainMenu.submenuItems.Add(baseMenuItem);
                    }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "EmailLinkMenuItem";
                    baseMenuItem.enabled = isEnabled("kTeam_EmailLink");
                    baseMenuItem.imageURL = "Images/ribbon/EmailLink.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_EmailLink");
                    baseMenuItem.action = "EmailLinkDialog()";
                    if (isEnabled("kTeam_EmailLink"))
                    {
                        mainMenu.submenuItems.Add(baseMenuItem);
                    }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "ShareLinkMenuItem";
                    baseMenuItem.enabled = isEnabled("kTeam_ShareLink");
                    baseMenuItem.imageURL = "Images/ribbon/ShareLink.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFile_ShareLink");
                    baseMenuItem.action = "ShareLinkDialog()";
                    if (isEnabled("kTeam_ShareLink"))
                    {
                        mainMenu.submenuItems.Add(baseMenuItem);
                    }

                    menuItems.Add(mainMenu);
                }

                #endregion

                #region Format

                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "FormatMainMenuItem";
                mainMenu.enabled = isEnabled("kFormat");
                srtLocal = Utils.LangValue(lang, "kFormat").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                if (mainMenu.enabled)
                {
                    mainMenu.hasSubmenu = isEnabled("kFormat");

                    // Insert Column and Hide Column are disabled on the eight listed screen types:
                    // Network Diagram, the three task forms, Resource Graph, Team Planner,
                    // Calendar and Timeline. Any other screen, or no view, follows
                    // kFormat_InsertColumn.
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "InsertColumnMenuItem";
                    if (vd != null)
                    {
                        switch (vd.ScreenType)
                        {
                            case Velvario.MPPPCL.Mpp.ScreenTypes.NetworkDiagram:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskForm:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.ResourceGraph:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TeamPlanner:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskDetailsForm:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskNameForm:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.Calendar:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.Timeline:
                                baseMenuItem.enabled = false;
                                break;
                            default:
                                baseMenuItem.enabled = isEnabled("kFormat_InsertColumn");
                                break;
                        }
                    }
                    else
                    {
                        baseMenuItem.enabled = isEnabled("kFormat_InsertColumn");
                    }
                    baseMenuItem.imageURL = "Images/ribbon/format/ColumnInsert.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMInsertColumn_InsertColumn");
                    baseMenuItem.action = "InsertColumnDialog()";
                    // The entry is added whenever its key is on, so on the excluded screens it
                    // appears disabled. The Hide entry below follows the same rule with
                    // kFormat_Hide.
                    if (isEnabled("kFormat_InsertColumn")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "EditHideMenuItem";
                    if (vd != null)
                    {
                        switch (vd.ScreenType)
                        {
                            case Velvario.MPPPCL.Mpp.ScreenTypes.NetworkDiagram:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskForm:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.ResourceGraph:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TeamPlanner:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskDetailsForm:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskNameForm:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.Calendar:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.Timeline:
                                baseMenuItem.enabled = false;
                                break;
                            default:
                                baseMenuItem.enabled = isEnabled("kFormat_Hide");
                                break;
                        }
                    }
                    else
                    {
                        baseMenuItem.enabled = isEnabled("kFormat_Hide");
                    }
                    baseMenuItem.imageURL = "Images/ribbon/format/ColumnHide.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMInsertColumn_HideColumn");
                    baseMenuItem.action = "HideColumnDialog()";
                    if (isEnabled("kFormat_Hide")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "TimescaleMenuItem";
                    // Timescale is enabled only on Gantt, Team Planner, Task Usage and Resource
                    // Usage; any other known screen disables it. With no view it keeps MenuItem's
                    // default. kFormat_Timescale only controls whether it is added.
                    if (vd != null)
                    {
                        switch (vd.ScreenType)
                        {
                            case Velvario.MPPPCL.Mpp.ScreenTypes.Gantt:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TeamPlanner:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.TaskUsage:
                            case Velvario.MPPPCL.Mpp.ScreenTypes.ResourceUsage:
                                baseMenuItem.enabled = true;
                                break;
                            default:
                                baseMenuItem.enabled = false;
                                break;
                        }
                    }
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMTimescale");
                    baseMenuItem.action = "ShowTimescaleDialog()";
                    baseMenuItem.imageURL = "Images/ribbon/format/timescale.png";
                    if (isEnabled("kFormat_Timescale")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "LayoutMenuItem";
                    if (vd != null)
                    {
                        // Layout needs both a Gantt or Team Planner screen and kFormat_Layout.
                        // With no view it is disabled outright, unlike Insert Column and Hide,
                        // which fall back to their keys.
                        switch (vd.ScreenType)
                        {
                            case ScreenTypes.Gantt:
                            case ScreenTypes.TeamPlanner:
                                baseMenuItem.enabled = isEnabled("kFormat_Layout");
                                break;
                            default:
                                baseMenuItem.enabled = false;
                                break;
                        }
                    }
                    else
                    {
                        baseMenuItem.enabled = false;
                    }
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMLayout");
                    baseMenuItem.imageURL = "Images/ribbon/format/Layout.png";
                    baseMenuItem.action = "LayoutDialog()";
                    if (isEnabled("kFormat_Layout"))
                    {
                        mainMenu.submenuItems.Add(baseMenuItem);
                    }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "LanguageMenuItem";
                    // The language entry does not depend on the view. Its key sets both enabled
                    // and whether it is added, and its action opens the language dialog.
                    baseMenuItem.enabled = isEnabled("kFormat_Language");
                    baseMenuItem.title = Utils.LangValue(lang, "kFRMSelectLanguage");
                    baseMenuItem.imageURL = "Images/ribbon/Language.png";
                    baseMenuItem.action = "ChangeLanguageDlg()";
                    if (isEnabled("kFormat_Language")) { mainMenu.submenuItems.Add(baseMenuItem); }

                    menuItems.Add(mainMenu);
                }

                #endregion

                #region Window

                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "WindowMainMenuItem";
                mainMenu.enabled = isEnabled("kWindow");
                srtLocal = Utils.LangValue(lang, "kWindow").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                if (mainMenu.enabled)
                {
                    // Window has no per-entry keys; only kWindow gates the tab. hasSubmenu is set
                    // directly to true, and Full Screen is always enabled and added.
                    mainMenu.hasSubmenu = true;

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "WindowSplitMenuItem";
                    // Split and Remove split depend on the file's split state. A split file shows
                    // only Remove split. An unsplit file on a non-Timeline view shows only Split.
                    // An unsplit file on a Timeline view shows neither. A null mppFile counts as
                    // not split.
                    if ((mppFile != null && mppFile.WindowSplit) || (vd != null && vd.ScreenType == Velvario.MPPPCL.Mpp.ScreenTypes.Timeline))
                    {
                        baseMenuItem.enabled = false;
                    }
                    else
                    {
                        baseMenuItem.enabled = true;
                    }
                    baseMenuItem.title = Utils.LangValue(lang, "kWindow_Split");
                    baseMenuItem.imageURL = "Images/ribbon/Window/Split.png";
                    baseMenuItem.action = "SplitWindowClicktViews()";
                    // Both window entries are added only when enabled, so their state shows up as
                    // presence or absence, not greying.
                    if (baseMenuItem.enabled) { mainMenu.submenuItems.Add(baseMenuItem); }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "WindowRemoveSplitMenuItem";
                    // Remove split depends only on WindowSplit and ignores the view type, so a
                    // split file on a Timeline view still offers it.
                    if (mppFile != null && mppFile.WindowSplit)
                    {
                        baseMenuItem.enabled = true;
                    }
                    else
                    {
                        baseMenuItem.enabled = false;
                    }
                    baseMenuItem.title = Utils.LangValue(lang, "kWindow_RemoveSplit");
                    baseMenuItem.imageURL = "Images/ribbon/Window/Split.png";
                    baseMenuItem.action = "RemoveSplitWindowClicktViews()";
                    if (baseMenuItem.enabled) { mainMenu.submenuItems.Add(baseMenuItem); }

                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "WindowFullScreenMenuItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kWindow_FullScreen");
                    baseMenuItem.imageURL = "Images/ribbon/Window/FullScreen.png";
                    baseMenuItem.action = "FullScreen()";
                    if (baseMenuItem.enabled) { mainMenu.submenuItems.Add(baseMenuItem); }

                    menuItems.Add(mainMenu);
                }

                #endregion

                #region Help

                mainMenu = new MenuItem();
                mainMenu.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
                mainMenu.id = "HelpMainMenuItem";
                mainMenu.enabled = isEnabled("kHelp");
                srtLocal = Utils.LangValue(lang, "kHelp").ToUpper();
                mainMenu.title = srtLocal;
                mainMenu.action = "void(0)";

                if (mainMenu.enabled)
                {
                    mainMenu.hasSubmenu = isEnabled("kHelp");
                    //HHV Help
                    baseMenuItem = new MenuItem();
                    // Help has no key and is always added. Its action embeds the language's short
                    // code between double quotes, so help opens for the current language.
                    baseMenuItem.id = "HPPHelpMenuItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.imageURL = "Images/ribbon/Help/Help.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kHelp_HPVHelp");
                    baseMenuItem.action = "HelpDialog(\"" + lang.ShortLanguage + "\")";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    //Register
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "RegisterMenuItem";
                    // Register is always added; kHelp_Register only sets its enabled flag. About
                    // has no key and is always enabled and added.
                    baseMenuItem.enabled = isEnabled("kHelp_Register");
                    baseMenuItem.imageURL = "Images/ribbon/Help/Register.png";
                    baseMenuItem.title = Utils.LangValue(lang, "kHelp_Register");
                    baseMenuItem.action = "LicenseDialog()";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    //About
                    baseMenuItem = new MenuItem();
                    baseMenuItem.id = "HPPAboutMenuItem";
                    baseMenuItem.enabled = true;
                    baseMenuItem.title = Utils.LangValue(lang, "kHelp_About");
                    baseMenuItem.imageURL = "Images/ribbon/Help/About.png";
                    baseMenuItem.action = "AboutDialog()";
                    mainMenu.submenuItems.Add(baseMenuItem);

                    // Help is the last tablet tab. The classic Update entry has no counterpart on
                    // this path.
                    menuItems.Add(mainMenu);
                }

                #endregion
}
            else
            {

                //File
                MenuItem menuFile = new MenuItem();
                // Classic path. Each top-level menu is always enabled and gets hasSubmenu true up
                // front, but is appended to menuItems only if its own key is on. Children are
                // enabled, and only their keys decide whether they are added.
                menuFile.id = "FileMainMenuItem";
                menuFile.enabled = true;
                menuFile.title = Utils.LangValue(lang, "kFile");
                menuFile.action = "void(0)";
                menuFile.hasSubmenu = true;
                menuFile.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Open
                MenuItem menuItem = new MenuItem();
                menuItem.id = "OpenFileMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/Open.gif";
                // The title appends a literal English " from..." to the localized Open text. The
                // action shows the open submenu on the client.
                menuItem.title = Utils.LangValue(lang, "kFile_Open") + " from...";
                menuItem.action = "ShowOpenSubmenu()";
                if (isEnabled("kFile_Open")) { menuFile.submenuItems.Add(menuItem); }

                //ServerLink
                menuItem = new MenuItem();
                menuItem.id = "OpenServerLinkMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/ServerLink.gif";
                menuItem.title = Utils.LangValue(lang, "kFile_ServerLink");
                menuItem.action = "OpenMppFolderPath()";
                if (isEnabled("kFile_ServerLink")) { menuFile.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                // Each separator here follows the key of the item just above it, so an item and
                // its divider appear or vanish together. For example, kFile_ServerLink off removes
                // both the server link and this divider.
                if (isEnabled("kFile_ServerLink")) { menuFile.submenuItems.Add(menuItem); }

                //Page Setup
                menuItem = new MenuItem();
                menuItem.id = "PrintPageSetupMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/PageSetup.gif";
                menuItem.title = Utils.LangValue(lang, "kFile_PageSetup");
                menuItem.action = "PrintPageSetup()";
                if (isEnabled("kFile_PageSetup")) { menuFile.submenuItems.Add(menuItem); }

                //Print Preview
                menuItem = new MenuItem();
                menuItem.id = "PrintPreviewMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/PrintPreview.gif";
                menuItem.title = Utils.LangValue(lang, "kFile_PrintPreview");
                menuItem.action = "PrintPreviewForm()";
                if (isEnabled("kFile_PrintPreview")) { menuFile.submenuItems.Add(menuItem); }

                //Print
                menuItem = new MenuItem();
                menuItem.id = "PrintFormMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/Print.gif";
                menuItem.title = Utils.LangValue(lang, "kFile_Print");
                menuItem.action = "PrintForm()";
                if (isEnabled("kFile_Print")) { menuFile.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                // The divider after Print uses kFile_Print only. If Print is off but Page Setup or
                // Print Preview is on, no divider follows them.
                if (isEnabled("kFile_Print")) { menuFile.submenuItems.Add(menuItem); }


                //Compare
                menuItem = new MenuItem();
                menuItem.id = "FileCompareMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kFile_Compare");
                menuItem.action = "OpenUploadCompare()";
                if (isEnabled("kFile_Compare")) { menuFile.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                if (isEnabled("kFile_Compare")) { menuFile.submenuItems.Add(menuItem); }

                //Project properties
                menuItem = new MenuItem();
                menuItem.id = "FilePropertiesMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kFile_Properties");
                menuItem.action = "OpenFilePropertiesDialog()";
                if (isEnabled("kFile_Properties")) { menuFile.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                if (isEnabled("kFile_Properties")) { menuFile.submenuItems.Add(menuItem); }

                //Exit
                menuItem = new MenuItem();
                // Exit builds its action the same way as the tablet Close entry, embedding
                // LogOff_RedirectTo between double quotes.
                menuItem.id = "FilePropertiesMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/Exit.gif";
                menuItem.title = Utils.LangValue(lang, "kFile_Exit");
                menuItem.action = "Exit(\"" + HttpContext.Current.Session["LogOff_RedirectTo"] + "\")";
                if (isEnabled("kFile_Exit")) { menuFile.submenuItems.Add(menuItem); }

                // File is appended only if kFile is on. The children were still built above, but
                // they are dropped along with it.
                if (isEnabled("kFile")) { menuItems.Add(menuFile); }

                //Edit
                MenuItem menuEdit = new MenuItem();
                // Edit holds Hide, Find and Go To. Only the entry after Hide is followed by a
                // divider.
                menuEdit.id = "EditMainMenuItem";
                menuEdit.enabled = true;
                menuEdit.title = Utils.LangValue(lang, "kEdit");
                menuEdit.action = "void(0)";
                menuEdit.hasSubmenu = true;
                menuEdit.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Hide column
                menuItem = new MenuItem();
                menuItem.id = "EditHideMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kEdit_Hide");
                menuItem.action = "HideColumnDialog()";
                if (isEnabled("kEdit_Hide")) { menuEdit.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                if (isEnabled("kEdit_Hide")) { menuEdit.submenuItems.Add(menuItem); }

                //Find
                menuItem = new MenuItem();
                menuItem.id = "EditFindMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/find.gif";
                menuItem.title = Utils.LangValue(lang, "kEdit_Find");
                menuItem.action = "ShowFindTaskDialog()";
                if (isEnabled("kEdit_Find")) { menuEdit.submenuItems.Add(menuItem); }

                //Go to
                menuItem = new MenuItem();
                menuItem.id = "EditGoToMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kEdit_GoTo");
                menuItem.action = "ShowGoToDialog()";
                if (isEnabled("kEdit_GoTo")) { menuEdit.submenuItems.Add(menuItem); }

                if (isEnabled("kEdit")) { menuItems.Add(menuEdit); }

                //View
                MenuItem menuView = new MenuItem();
                menuView.id = "ViewMainMenuItem";
                menuView.enabled = true;
                menuView.title = Utils.LangValue(lang, "kView");
                menuView.action = "void(0)";
                // A null view name typed as string is passed, so the view list is built without a
                // current view. The menu gets a submenu only if the packet returned a list, and
                // that list object is used directly.
                ViewMenuItemsPacket viewPacket = new ViewMenuItemsPacket((string)null);
                if (viewPacket.menuItems != null)
                {
                    menuView.hasSubmenu = true;
                    menuView.submenuItems = viewPacket.menuItems;
                }
                // The View menu is appended only if kView is on, regardless of whether the packet
                // produced items.
                if (isEnabled("kView")) { menuItems.Add(menuView); }

                //Insert
                MenuItem menuInsert = new MenuItem();
                menuInsert.id = "InsertMainMenuItem";
                // Insert holds only Insert Column, which opens the same client dialog as the
                // tablet Format entry.
                menuInsert.enabled = true;
                menuInsert.title = Utils.LangValue(lang, "kInsert");
                menuInsert.action = "void(0)";
                menuInsert.hasSubmenu = true;
                menuInsert.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Insert column
                menuItem = new MenuItem();
                menuItem.id = "InsertColumnMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/toolbar/Columns.gif";
                menuItem.title = Utils.LangValue(lang, "kInsert_Column");
                menuItem.action = "InsertColumnDialog()";
                if (isEnabled("kInsert_Column")) { menuInsert.submenuItems.Add(menuItem); }

                if (isEnabled("kInsert")) { menuItems.Add(menuInsert); }

                //Format
                MenuItem menuFormat = new MenuItem();
                menuFormat.id = "FormatMainMenuItem";
                menuFormat.enabled = true;
                menuFormat.title = Utils.LangValue(lang, "kFormat");
                menuFormat.action = "void(0)";
                menuFormat.hasSubmenu = true;
                menuFormat.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Timescale
                menuItem = new MenuItem();
                // Unlike the tablet Timescale and Layout entries, the classic ones do not look at
                // the view. Each key alone decides whether the entry is added.
                menuItem.id = "TimescaleMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kFormat_Timescale");
                menuItem.action = "ShowTimescaleDialog()";
                if (isEnabled("kFormat_Timescale")) { menuFormat.submenuItems.Add(menuItem); }

                //Layout
                menuItem = new MenuItem();
                menuItem.id = "LayoutMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kFormat_Layout");
                menuItem.action = "LayoutDialog()";
                if (isEnabled("kFormat_Layout")) { menuFormat.submenuItems.Add(menuItem); }

                if (isEnabled("kFormat")) { menuItems.Add(menuFormat); }

                //Tools
                MenuItem menuTools = new MenuItem();
                // Tools collects links between projects, options, appearance and language.
                // Dividers follow the links and options entries under those entries' keys.
                menuTools.id = "ToolsMainMenuItem";
                menuTools.enabled = true;
                menuTools.title = Utils.LangValue(lang, "kTools");
                menuTools.action = "void(0)";
                menuTools.hasSubmenu = true;
                menuTools.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Links Between Projects
                menuItem = new MenuItem();
                menuItem.id = "LinksBetweenProjectsMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kTools_LinksBetweenProjects");
                menuItem.action = "OpenLinkBetweenProjectDialog()";
                if (isEnabled("kTools_LinksBetweenProjects")) { menuTools.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                if (isEnabled("kTools_LinksBetweenProjects")) { menuTools.submenuItems.Add(menuItem); }

                //Options
                menuItem = new MenuItem();
                menuItem.id = "OptionsMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kTools_Options");
                menuItem.action = "OptionsDialog(0)";
                if (isEnabled("kTools_Options")) { menuTools.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                if (isEnabled("kTools_Options")) { menuTools.submenuItems.Add(menuItem); }

                //Appearance
                menuItem = new MenuItem();
                // Inside this branch tabletMode is false, so the title has no trailing dots and
                // the action is void(0). The submenu holds the theme choices.
                menuItem.id = "AppearanceMenuItem";
                menuItem.enabled = true;
                menuItem.title = (tabletMode) ? Utils.LangValue(lang, "kTools_Appearance") + "..." : Utils.LangValue(lang, "kTools_Appearance");
                menuItem.action = (tabletMode) ? "ShowTabletSubmenu(4)" : "void(0)";
                menuItem.hasSubmenu = true;
                menuItem.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Appearance - XP Blue
                MenuItem pItem = new MenuItem();
                // Each theme copies the Appearance entry's enabled flag, which is always true
                // here.
                pItem.id = "XPBlueThemeMenuItem";
                pItem.enabled = menuItem.enabled;
                // A theme is checked when the session sTheme equals its name exactly. For example,
                // sTheme XPBlue checks only this entry. The comparison is case-sensitive, and at
                // most one of the four names can match.
                if (sTheme == "XPBlue") { pItem.isChecked = true; }
                pItem.title = Utils.LangValue(lang, "kTools_Appearance_XPBlue");
                pItem.action = "SetTheme(\"XPBlue\")";
                if (isEnabled("kTools_Appearance_XPBlue")) { menuItem.submenuItems.Add(pItem); }

                //Appearance - XP Silver
                pItem = new MenuItem();
                pItem.id = "XPSilverThemeMenuItem";
                pItem.enabled = menuItem.enabled;
                if (sTheme == "XPSilver") { pItem.isChecked = true; }
                pItem.title = Utils.LangValue(lang, "kTools_Appearance_XPSilver");
                pItem.action = "SetTheme(\"XPSilver\")";
                if (isEnabled("kTools_Appearance_XPSilver")) { menuItem.submenuItems.Add(pItem); }

                //Appearance - Xp Green
                pItem = new MenuItem();
                pItem.id = "XPGreenThemeMenuItem";
                pItem.enabled = menuItem.enabled;
                if (sTheme == "XPGreen") { pItem.isChecked = true; }
                pItem.title = Utils.LangValue(lang, "kTools_Appearance_XPGreen");
                pItem.action = "SetTheme(\"XPGreen\")";
                if (isEnabled("kTools_Appearance_XPGreen")) { menuItem.submenuItems.Add(pItem); }

                //Appearance - Standard
                pItem = new MenuItem();
                pItem.id = "StandardThemeMenuItem";
                pItem.enabled = menuItem.enabled;
                if (sTheme == "Standard") { pItem.isChecked = true; }
                pItem.title = Utils.LangValue(lang, "kTools_Appearance_Standard");
                pItem.action = "SetTheme(\"Standard\")";
                if (isEnabled("kTools_Appearance_Standard")) { menuItem.submenuItems.Add(pItem); }
                // hasSubmenu is recomputed from the count. If all four theme keys are off,
                // Appearance has no submenu but is still added when kTools_Appearance is on.
                menuItem.hasSubmenu = menuItem.submenuItems.Count > 0;

                if (isEnabled("kTools_Appearance")) { menuTools.submenuItems.Add(menuItem); }

                //Language
                menuItem = new MenuItem();
                menuItem.id = "LanguageMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kTools_Language");
                menuItem.action = "ChangeLanguageDlg()";
                if (isEnabled("kTools_Language")) { menuTools.submenuItems.Add(menuItem); }

                // Tools is appended only if kTools is on. Language is its last entry and has no
                // divider before it.
                if (isEnabled("kTools")) { menuItems.Add(menuTools); }

                //Project
                MenuItem menuProject = new MenuItem();
                menuProject.id = "ProjectMainMenuItem";
                menuProject.enabled = true;
                menuProject.title = Utils.LangValue(lang, "kProject");
                menuProject.action = "void(0)";
                menuProject.hasSubmenu = true;
                menuProject.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Sort
                menuItem = new MenuItem();
                // Sort, Filter and Show take their submenus from packets. hasSubmenu is first set
                // true and then overwritten by whether the packet returned any items, so an empty
                // list leaves it false. A null list keeps MenuItem's defaults.
                menuItem.id = "ProjectSortMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/Sort.gif";
                menuItem.title = Utils.LangValue(lang, "kProject_Sort");
                menuItem.action = "OpenSortDialog()";
                SortMenuItemsPacket sortPacket = new SortMenuItemsPacket(null);
                if (sortPacket.menuItems != null)
                {
                    menuItem.hasSubmenu = true;
                    menuItem.submenuItems = sortPacket.menuItems;
                    menuItem.hasSubmenu = menuItem.submenuItems.Count > 0;
                }
                if (isEnabled("kProject_Sort")) { menuProject.submenuItems.Add(menuItem); }
                menuItem = new MenuItem("separator");
                // The divider after Sort shares the kProject_Sort key. Filter has no divider after
                // it.
                if (isEnabled("kProject_Sort")) { menuProject.submenuItems.Add(menuItem); }

                //Filter
                menuItem = new MenuItem();
                menuItem.id = "ProjectFilterMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/ribbon/Project/FiltersGallery.png";
                menuItem.title = Utils.LangValue(lang, "kProject_Filter");
                menuItem.action = "ShowMoreFiltersDialog()";
                // The filter packet gets a null view and the literal Submenu as its second
                // argument. Its list becomes the Filter submenu when it is not null.
                FilterMenuItemsPacket filterPacket = new FilterMenuItemsPacket(null, "Submenu");
                if (filterPacket.menuItems != null)
                {
                    menuItem.hasSubmenu = true;
                    menuItem.submenuItems = filterPacket.menuItems;
                    menuItem.hasSubmenu = menuItem.submenuItems.Count > 0;
                }
                if (isEnabled("kProject_Filter")) { menuProject.submenuItems.Add(menuItem); }

                //Show Tasks, etc...
                menuItem = new MenuItem();
                menuItem.id = "ShowMenuItem";
                menuItem.enabled = isEnabled("kProject_Show");
                // Show is disabled when the session OutlineLevel equals 999 or the view is a
                // Timeline, even with kProject_Show on. vd is always null on this path, so only
                // the OutlineLevel test can take effect here.
                if ((int)HttpContext.Current.Session["OutlineLevel"] == 999 || (vd != null && vd.ScreenType == Velvario.MPPPCL.Mpp.ScreenTypes.Timeline))
                {
                    menuItem.enabled = false;
                }
                menuItem.title = Utils.LangValue(lang, "kProject_Show");
                menuItem.action = "void(0)";
                // OutlineMenuItemsPacket takes no arguments and supplies the Show submenu. Its
                // count decides hasSubmenu, as for Sort and Filter.
                OutlineMenuItemsPacket packet = new OutlineMenuItemsPacket();
                if (packet.menuItems != null)
                {
                    menuItem.hasSubmenu = true;
                    menuItem.submenuItems = packet.menuItems;
                    menuItem.hasSubmenu = (menuItem.submenuItems.Count > 0) ? true : false;
                }
                if (isEnabled("kProject_Show")) { menuProject.submenuItems.Add(menuItem); }


                //Project Information
                menuItem = new MenuItem();
                menuItem.id = "ProjectInformationMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kProject_Information");
                menuItem.action = "ProjectInformation()";
                if (isEnabled("kProject_Information")) { menuProject.submenuItems.Add(menuItem); }

                // Project is appended only if kProject is on. Its children appear in the order
                // Sort, divider, Filter, Show, Project Information.
                if (isEnabled("kProject")) { menuItems.Add(menuProject); }

                //Share
                MenuItem menuShare = new MenuItem();
                menuShare.id = "ShareMainMenuItem";
                menuShare.enabled = true;
                menuShare.title = Utils.LangValue(lang, "kShare");
                menuShare.action = "void(0)";
                menuShare.hasSubmenu = true;
                menuShare.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Send by email
                menuItem = new MenuItem();
                // Send by email is added only when kFile_SendByEmail is on. Its parent Share menu
                // is still built whether or not this key is on.
                menuItem.id = "SendByEmailMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/Letter.gif";
                menuItem.title = Utils.LangValue(lang, "kFile_SendByEmail");
                menuItem.action = "EmailAddressForm()";
                if (isEnabled("kFile_SendByEmail")) { menuShare.submenuItems.Add(menuItem); }

                // The whole Share menu, including Send by email, is added only when IsIE7 is
                // false. Unlike most classic menus it has no top-level key. On an IE7-type
                // browser, Send by email therefore does not appear anywhere.
                if (!IsIE7(detectedBrowser))
                {
                    //Separator
                    menuItem = new MenuItem("separator");
                    menuShare.submenuItems.Add(menuItem);

                    //Start online presentation
                    menuItem = new MenuItem();
                    menuItem.id = "StartPresentationMenuItem";
                    // Start and Stop read the same session entry with opposite tests, so exactly
                    // one is enabled. A null or empty presentationId enables Start; any non-empty
                    // value enables Stop.
                    menuItem.enabled = string.IsNullOrEmpty((string)HttpContext.Current.Session["presentationId"]);
                    menuItem.title = Utils.LangValue(lang, "kShare_StartOnlinePresentation");
                    menuItem.action = "StartPresentationDialog()";
                    menuShare.submenuItems.Add(menuItem);

                    //Stop online presentation
                    menuItem = new MenuItem();
                    menuItem.id = "StopPresentationMenuItem";
                    menuItem.enabled = !string.IsNullOrEmpty((string)HttpContext.Current.Session["presentationId"]);
                    menuItem.title = Utils.LangValue(lang, "kShare_StopOnlinePresentation");
                    menuItem.action = "TriggerStopPresentation()";
                    menuShare.submenuItems.Add(menuItem);

                    menuItems.Add(menuShare);
                }

                //Dashboard
                MenuItem menuDashboard = new MenuItem();
                // Dashboard has no configuration key on this path. It is always appended, with its
                // single Open entry.
                menuDashboard.id = "DashboardMainMenuItem";
                menuDashboard.enabled = true;
                menuDashboard.title = Utils.LangValue(lang, "kDashboard");
                menuDashboard.action = "void(0)";
                menuDashboard.hasSubmenu = true;
                menuDashboard.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Open dashboard
                menuItem = new MenuItem();
                menuItem.id = "OpenDashboardMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kDashboard_Open");
                menuItem.action = "OpenDashboardDialog()";
                menuDashboard.submenuItems.Add(menuItem);

                menuItems.Add(menuDashboard);

                //Reports
                MenuItem menuReports = new MenuItem();
                // Reports is gated by kReports. Its only child, which opens the reports dialog, is
                // gated by kReports_Reports, so the menu can be appended empty.
                menuReports.id = "ReportsMainMenuItem";
                menuReports.enabled = true;
                menuReports.title = Utils.LangValue(lang, "kReports");
                menuReports.action = "void(0)";
                menuReports.hasSubmenu = true;
                menuReports.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Reports
                menuItem = new MenuItem();
                menuItem.id = "ReportsMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kReports_Reports");
                menuItem.action = "OpenReportsDialog()";
                if (isEnabled("kReports_Reports")) { menuReports.submenuItems.Add(menuItem); }

                if (isEnabled("kReports")) { menuItems.Add(menuReports); }

                //Collaborate
                MenuItem menuCollaborate = new MenuItem();
                // Collaborate holds only the collaboration options entry, which opens
                // OptionsDialog with 3. The menu and its entry have separate keys.
                menuCollaborate.id = "CollaborateMainMenuItem";
                menuCollaborate.enabled = true;
                menuCollaborate.title = Utils.LangValue(lang, "kTools_Options_Collaborate");
                menuCollaborate.action = "void(0)";
                menuCollaborate.hasSubmenu = true;
                menuCollaborate.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Options
                menuItem = new MenuItem();
                menuItem.id = "CollaborationOptionsMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kFRMCentralInfo_Collaboration_Options");
                menuItem.action = "OptionsDialog(3)";
                if (isEnabled("kCollaborate_Options")) { menuCollaborate.submenuItems.Add(menuItem); }

                if (isEnabled("kCollaborate")) { menuItems.Add(menuCollaborate); }

                //Window
                MenuItem menuWindow = new MenuItem();
                menuWindow.id = "WindowMainMenuItem";
                menuWindow.enabled = true;
                menuWindow.title = Utils.LangValue(lang, "kWindow");
                menuWindow.action = "void(0)";
                menuWindow.hasSubmenu = true;
                menuWindow.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //Split
                menuItem = new MenuItem();
                // Split and Remove split are both gated by kWindow_Split. On this path they do not
                // depend on the file's split state.
                menuItem.id = "WindowSplitMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kWindow_Split");
                menuItem.action = "SplitWindowClick()";
                if (isEnabled("kWindow_Split")) { menuWindow.submenuItems.Add(menuItem); }

                //Remove split
                menuItem = new MenuItem();
                menuItem.id = "WindowRemoveSplitMenuItem";
                menuItem.enabled = true;
                // Remove split starts hidden, but it is always present alongside Split. The client
                // can reveal it without the menu being rebuilt.
                menuItem.hidden = true;
                menuItem.title = Utils.LangValue(lang, "kWindow_RemoveSplit");
                menuItem.action = "RemoveSplitWindowClick()";
                if (isEnabled("kWindow_Split")) { menuWindow.submenuItems.Add(menuItem); }

                if (isEnabled("kWindow")) { menuItems.Add(menuWindow); }

                // Update appears only when Global.AllowUpdate is true. It sets no submenu, and its
                // action calls UpdateDialog.
                if (Global.AllowUpdate)
                {
                    MenuItem menuUpdate = new MenuItem();
                    menuUpdate.id = "UpdateMainMenuItem";
                    menuUpdate.enabled = true;
                    menuUpdate.title = Utils.LangValue(lang, "kUpdate");
                    menuUpdate.action = "UpdateDialog()";
                    menuItems.Add(menuUpdate);
                }

                //Help
                MenuItem menuHelp = new MenuItem();
                menuHelp.id = "HelpMainMenuItem";
                menuHelp.enabled = true;
                menuHelp.title = Utils.LangValue(lang, "kHelp");
                menuHelp.action = "void(0)";
                menuHelp.hasSubmenu = true;
                menuHelp.submenuItems = new Velvario.MPPPCL.Support.Collections.ArrayList();

                //HHP Help
                menuItem = new MenuItem();
                menuItem.id = "HPPHelpMenuItem";
                menuItem.enabled = true;
                menuItem.imageURL = "Images/menu/HpvHelp.ico";
                menuItem.title = Utils.LangValue(lang, "kHelp_HPVHelp");
                menuItem.action = "HelpDialog(\"" + lang.ShortLanguage + "\")";
                // Help, Register and About each have their own key. The divider after Help uses
                // kHelp_HPVHelp, and the menu as a whole is gated by kHelp.
                if (isEnabled("kHelp_HPVHelp")) { menuHelp.submenuItems.Add(menuItem); }

                //Separator
                menuItem = new MenuItem("separator");
                if (isEnabled("kHelp_HPVHelp")) { menuHelp.submenuItems.Add(menuItem); }

                //Register
                menuItem = new MenuItem();
                menuItem.id = "RegisterMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kHelp_Register");
                menuItem.action = "LicenseDialog()";
                if (isEnabled("kHelp_Register")) { menuHelp.submenuItems.Add(menuItem); }

                //About
                menuItem = new MenuItem();
                menuItem.id = "HPPAboutMenuItem";
                menuItem.enabled = true;
                menuItem.title = Utils.LangValue(lang, "kHelp_About");
                menuItem.action = "AboutDialog()";
                if (isEnabled("kHelp_About")) { menuHelp.submenuItems.Add(menuItem); }

                if (isEnabled("kHelp")) { menuItems.Add(menuHelp); }
            }
        }

        /// <summary>
        /// Reads the named key from appSettings. A missing key returns true, so features are on by
        /// default. Only the value false, in any letter case, returns false. Examples: an absent
        /// key gives true, FALSE gives false, and no or 0 gives true.
        /// </summary>
        public static bool isEnabled(string key)
        {
            string value = System.Configuration.ConfigurationManager.AppSettings[key];
            if (value == null)
            {
                return true;
            }
            else
            {
                // ToLower makes False and FALSE match too. Any other text falls through to true.
                if (value.ToLower() == "false")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// True when the upper-cased browser type contains both IE and the digit 7 anywhere. For
        /// example, IE7 gives true and IE8 gives false. Because it is a substring test, a type such
        /// as IE70 also gives true. name must not be null, since ToUpper is called on it.
        /// </summary>
        public  static bool IsIE7(string name)
        {
            return (name.ToUpper().Contains("IE") && name.ToUpper().Contains("7"));
        }

        /// <summary>
        /// Decides whether the table gallery entry is enabled for a view. On each call it loads the
        /// language, opens the MPP file again and resolves the view by name. A resolved view is
        /// judged by its screen type; otherwise the decision falls back on a case-sensitive match
        /// of the name itself.
        /// </summary>
        public static bool ViewHasChangeTable(string viewName)
        {
            // Defaults to true, so any screen type or name not listed below allows a table change.
            bool flag = true;
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

            ViewData vd = null;
            // A null viewName, or a file that did not open, leaves vd null and sends the decision
            // to the name switch further down.
            if (viewName != null && file != null)
            {
                vd = file.Views[viewName];
            }

            if (vd != null)
            {
                switch (vd.ScreenType)
                {
                    // Network Diagram, Resource Graph, Team Planner, Calendar and Timeline screens
                    // never allow a table change.
                    case Velvario.MPPPCL.Mpp.ScreenTypes.NetworkDiagram:
                    case ScreenTypes.ResourceGraph:
                    case ScreenTypes.TeamPlanner:
                        flag = false;
                        break;

                    case Velvario.MPPPCL.Mpp.ScreenTypes.TaskSheet:
                        // A Task Sheet allows a table change unless the view reports IsTaskUpdate.
                        // For example, IsTaskUpdate true gives false.
                        flag = !vd.IsTaskUpdate;
                        break;

                    case Velvario.MPPPCL.Mpp.ScreenTypes.Calendar:
                    case Velvario.MPPPCL.Mpp.ScreenTypes.Timeline:
                        flag = false;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // The fallback matches exact, case-sensitive names only, so calendar in lower case
                // returns true. A null viewName matches no case and also returns true.
                switch (viewName)
                {
                    case "Calendar":
                    case "Resource Graph":
                    case "Network Diagram":
                    case "Team Planner":
                    case "Timeline":
                        flag = false;
                        break;
                    default:
                        break;
                }
            }

            return flag;

        }
    }
}
