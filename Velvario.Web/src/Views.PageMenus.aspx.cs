/*
 * Serves a page whose normal load only forwards the browser to tViews.aspx, so the real work is in
 * the static web methods that browser script calls with JSON. These methods share per-user session
 * state: display flags, the language, the open project file, cloud storage consumers stored under
 * "<cloud>Consumer" or "CurrentOneDriveConsumer", a "fileLocation" record and one-shot compare
 * flags. Menu methods turn language keys and app settings into translated labels with "hidden_"
 * prefixes and state markers. The cloud methods check authorization, list folders and open a
 * document, which may be diverted into a comparison with the project already open. Quick save
 * re-serializes the open project, overwrites the remote file and then updates "fileLocation" with
 * what the service returns.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Globalization;
using System.Web.Security;
using System.Web.SessionState;
using System.Windows.Forms;

using EltaVo;
using DorvaTix;

using Microsoft.Win32;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using Velvario.Web.Presentations;
using System.Net;
using System.Web;
using System.Web.UI;

namespace Velvario.Web
{
    public partial class Views : System.Web.UI.Page
    {
        /// <summary>
        /// Protected fields that ASP.NET binds to the markup controls with matching IDs when the
        /// page is compiled.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm frmMainForm;
        protected System.Web.UI.ScriptManager ScriptManager;

        /// <summary>
        /// Raises the Init event and disables caching of the page.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            // Runs before the cache settings so the page is set up first; base.OnInit comes last,
            // after the response headers are configured.
            InitializeComponent();
            // Together these three calls mark the response no-cache, no-store and already expired,
            // with DateTime.MinValue as an expiry in the past, so browsers and proxies fetch the
            // page again each time.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
            Response.Cache.SetExpires(DateTime.MinValue);
            base.OnInit(e);
        }

        /// <summary>
        /// Empty body; OnInit still calls it before the cache settings are applied.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Keeps the incoming query string on the redirect: "file=a" gives
            // "tViews.aspx?file=a", and no query gives plain "tViews.aspx".
            string q = string.Empty;
            if (! string.IsNullOrEmpty(ClientQueryString)) 
                q = "?" + ClientQueryString;

            // Passing true ends the response, so in classic ASP.NET nothing after this call runs;
            // the return only ends the method formally.
            Response.Redirect("tViews.aspx" + q, true);
            return;
        }

        /// <summary>
        /// Shows the item.
        /// </summary>
        /// <param name="Item">The item.</param>
        /// <returns></returns>
        protected bool ShowItemBool(string Item)
        {
            // The setting key is "Show" + Item, so Item "Menu" reads "ShowMenu"; only a value of
            // "yes" in any case gives true, while "true", an empty value or a missing key all give
            // false.
            string tmp = ConfigurationManager.AppSettings["Show" + Item];
            return ((tmp != null) && (tmp.ToLower() == "yes"));
        }

        
        // methods called using JSON from Views.aspx

        #region Validation Methods

        /// <summary>
        /// Services the initialize when page is finished loading.
        /// </summary>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static InitializationPacket Initialize()
        {
            // Fills the packet the client requests once the page has loaded, taking most of its
            // values from the current session.
            InitializationPacket ip = new InitializationPacket();
            HttpSessionState session = HttpContext.Current.Session;

            // These keys must already hold bool values in the session; a missing key makes the
            // unboxing cast throw instead of giving false.
            ip.showMenu = (bool)session["showMenu"];
            ip.showTitle = (bool)session["showTitle"];
            ip.showToolbar = (bool)session["showToolbar"];
            ip.showViewBar = (bool)session["showViewBar"];
            ip.themePath = (string)session["sThemePath"];
            ip.isHppMode = Global.HPPMode;
            ip.isTablet = (bool)session["tabletMode"];

            // The presentation fields are filled only when the session names a presentation id
            // that the presentation manager still knows; otherwise they keep their packet
            // defaults.
            string presentationId = (string)session["presentationId"];
            
            if (!String.IsNullOrEmpty(presentationId) && PresentationManager.Instance.HasPresentation(presentationId))
            {
                Presentation presentation = PresentationManager.Instance.GetPresentation(presentationId);
                
                // Suggests the next free-looking user number: a presentation with two users so far
                // gives "User3".
                ip.suggestedUsername = "User" + (presentation.UserList.Count + 1);
                ip.presentationId = presentationId;
                ip.isPacketFromPresentation = true;
                // Presenter status is decided by this session's id, so the same browser session
                // keeps its role across calls.
                ip.isPresenter = presentation.IsPresenter(session.SessionID);

                Lang lang = Utils.LoadLanguage();

                ip.welcomeMessage = Utils.LangValue(lang, "kShare_JoinPresentation");
                ip.pleaseInputUsername = Utils.LangValue(lang, "kShare_PleaseInputUsername");
                ip.joinPresentation = Utils.LangValue(lang, "kShare_Welcome");
            }

            // A non-empty "error" value in the session is sent to the client as the packet's
            // error; this method does not clear it, so it is returned again on the next call.
            if (session["error"] != null && ! String.IsNullOrEmpty(session["error"].ToString()))
            {
                ip.Error = true;
                ip.ErrorMessage = session["error"].ToString();
	        }
            return ip;
        }
        #endregion

        #region Toolbar and Menu services

        /// <summary>
        /// Returns a packet built only by its own constructor; nothing here reads the session or
        /// the project.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static ToolbarItemsPacket GetToolbarItems()
        {
            ToolbarItemsPacket ret = new ToolbarItemsPacket();            
            return ret;
        }

        /// <summary>
        /// Services the get menu items.
        /// </summary>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static MenuItemsPacket GetMenuItems()
        {
            String currentViewName;

            // The packet is built around the display name of the active view of the open project.
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);

	        if( mppFile != null && mppFile.ActiveViewData != null ) 
            {
                ViewData activeView = mppFile.ActiveViewData;
                currentViewName = activeView.ToString();
    	    } 
            else
            {
		        // When no file could be opened or it has no active view, the localized Gantt chart
		        // name is used instead, so the menu always has a view name.
		        currentViewName = Utils.LangValue(lang, "kView_Gantt_Chart");
	        }

            MenuItemsPacket items = new MenuItemsPacket(currentViewName);
            return items;
        }

        /// <summary>
        /// Services the get filter menu items.
        /// </summary>
        /// <param name="currentViewName"></param>
        /// <param name="parentIndicator"></param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static FilterMenuItemsPacket GetFilterMenuItems(string currentViewName, string parentIndicator)
        {
            FilterMenuItemsPacket items = new FilterMenuItemsPacket(currentViewName, parentIndicator);
            return items;
        }

        /// <summary>
        /// Services the get outline menu items.
        /// </summary>
        /// <param name="viewName"></param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static OutlineMenuItemsPacket GetOutlineMenuItems(string viewName)
        {
            // Any exception from opening the file or looking up the view is caught below and
            // returned through Error and ErrorMessage rather than thrown.
            OutlineMenuItemsPacket ret = new OutlineMenuItemsPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                ViewData view = mppFile.Views[viewName];

                ret.HasKeepOutline = view.Sort.KeepOutlineStructure;

                // The final HasKeepOutline comes from this switch on the English view name,
                // compared exactly with its case: the five listed views get false and any other
                // name gets true.
                switch (viewName)
                {
                    case "Calendar":
                    case "Task Usage":
                    case "Resource Sheet":
                    case "Resource Graph":
                    case "Resource Usage":
                
                        ret.HasKeepOutline = false;
                        break;

                    default:

                        ret.HasKeepOutline = true;
                        break;
                }
            }

            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Services the get sort menu items.
        /// </summary>
        /// <param name="ViewName"></param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static SortMenuItemsPacket GetSortMenuItems(string ViewName)
        {
            // Delegates all menu building to the packet's constructor for the given view name.
            SortMenuItemsPacket items = new SortMenuItemsPacket(ViewName);
            return items;

        }

        /// <summary>
        /// Services the get view menu items.
        /// </summary>
        /// <param name="currentViewName"></param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static ViewMenuItemsPacket GetViewMenuItems(string currentViewName)
        {
            // Delegates all menu building to the packet's constructor for the current view name.
            ViewMenuItemsPacket items = new ViewMenuItemsPacket(currentViewName);
            return items;
        }

        /// <summary>
        /// Services the initialize menu items.
        /// </summary>
        /// <param name="toolBarTips"></param>
        /// <param name="hpvToolbar"></param>
        /// <param name="menuAllow"></param>
        /// <param name="projectSortLang"></param>
        /// <param name="projectSortResLang"></param>
        /// <param name="animMenuKeys"></param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static InitMenuPacket InitMenuItems(String[] toolBarTips, String[] hpvToolbar,
                String[] menuAllow, String[] projectSortLang, String[] projectSortResLang,
                String[] animMenuKeys)
        {
            // Each output array has the same length as its input, so the client can match results
            // to its own arrays by index.
            InitMenuPacket items = new InitMenuPacket();

            string[] MenuLang = new string[toolBarTips.Length];
            Lang lang = Utils.LoadLanguage();

            // Null entries in toolBarTips are left null in MenuLang; the others are replaced by
            // their translation.
            for (int i = 0; i < toolBarTips.Length; i++)
                if (toolBarTips[i] != null)
                    MenuLang[i] = Utils.LangValue(lang, toolBarTips[i]);

            // Each entry is space separated with at least three parts: the first two are app
            // setting keys checked by isHidden and the third is the text kept; "kA kB icon" gives
            // "hidden_icon" when the setting kA is "false".
            string[] newHppvToolbar = new string[hpvToolbar.Length];
            for (int i = 0; i < hpvToolbar.Length; i++)
            {
                if (hpvToolbar[i] != null)
                {
                    string[] parts = hpvToolbar[i].Split(' ');
                    // Entries with fewer than three parts leave a null at that index.
                    if (parts.Length >= 3)
                    {
                        newHppvToolbar[i] = isHidden(parts[0], parts[1]) + parts[2];
                    }
                }
            }
            items.HPVToolbar = newHppvToolbar;

            // Helper for translate js Item
            string[] newMenuAllow = new string[menuAllow.Length];
            // GetState gives null, "0" or "null" for each key, see GetState.
            for (int i = 0; i < menuAllow.Length; i++)
            {
                newMenuAllow[i] = GetState(menuAllow[i]);
            }

            // Helper for translate js Item
            MenuItemResults[] newProjectSortOptTask = new MenuItemResults[projectSortLang.Length];
            // A null key gives "gotonext" as a marker in place of a label and leaves two unset; a
            // real key gives the hidden prefix plus its translation, and its state.
            for (int i = 0; i < projectSortLang.Length; i++)
            {
                newProjectSortOptTask[i] = new MenuItemResults();
                if (projectSortLang[i] != null)
                {
                    newProjectSortOptTask[i].one = isHidden(projectSortLang[i], null) + Utils.LangValue(lang, projectSortLang[i]);
                    newProjectSortOptTask[i].two = GetState(projectSortLang[i]);
                }
                else
                    newProjectSortOptTask[i].one = "gotonext";
            }

            // Helper for translate js Item
            MenuItemResults[] newProjectSortOptRes = new MenuItemResults[projectSortResLang.Length];
            // Same mapping as the task sort list above, applied to the resource sort keys.
            for (int i = 0; i < projectSortResLang.Length; i++)
            {
                newProjectSortOptRes[i] = new MenuItemResults();
                if (projectSortResLang[i] != null)
                {
                    newProjectSortOptRes[i].one = isHidden(projectSortResLang[i], null) + Utils.LangValue(lang, projectSortResLang[i]);
                    newProjectSortOptRes[i].two = GetState(projectSortResLang[i]);
                }
                else
                    newProjectSortOptRes[i].one = "gotonext";
            }

            // Helper for translate js Item
            MenuItemResults[][] newAnimeMenuResults = new MenuItemResults[animMenuKeys.Length][];
            // Each entry is a space separated key list and becomes one row of the jagged result;
            // entries must be non-null because Split is called on them directly.
            for (int i = 0; i < animMenuKeys.Length; i++)
            {
                string[] s = animMenuKeys[i].Split(' ');

                newAnimeMenuResults[i] = new MenuItemResults[s.Length];
                for (int j = 0; j < s.Length; j++)
                {
                    newAnimeMenuResults[i][j] = new MenuItemResults();
                    newAnimeMenuResults[i][j].one = isHidden(s[j], null) + Utils.LangValue(lang, s[j]);
                    newAnimeMenuResults[i][j].two = GetState(s[j]);
                    // Keeps the raw key beside its translated label so the client can still
                    // identify the item.
                    newAnimeMenuResults[i][j].three = s[j];
                }
            }

            items.AnimeMenuResults = newAnimeMenuResults;
            items.ProjectSortResourceLang = newProjectSortOptRes;
            items.ProjectSortTaskLang = newProjectSortOptTask;
            items.MenuAllow = newMenuAllow;
            // The theme name is fixed here rather than taken from the session.
            items.sTheme = "Standard";
            items.TBTips = MenuLang;
            items.EmailPrompt = Utils.LangValue(lang, "kFile_SendByEmail_ScriptPrompt");
            items.EditGoToTasksLanguage = Utils.LangValue(lang, "kFRMProject_Edit_GoTo_PageX");
            items.EditGoToResourcesLanguage = Utils.LangValue(lang, "kFRMProject_Edit_GoTo_PageX_Resources");
            items.FilterMenu = Utils.LangValue(lang, "kProject_Filter");
            items.ViewNameLanguage = ViewNames(lang);
            // Requires a Lang object under the session key "language"; the cast throws when
            // another type is stored there.
            items.LanguageName = ((Lang) HttpContext.Current.Session["language"]).Language;
            // The Show entry gets both its hidden prefix and its state, read from the same app
            // setting.
            items.IsHiddenProjectShow = isHidden("kProject_Show", null);
            items.ProjectOutlineLevel = Utils.LangValue(lang, "kProject_ShowOutlineLevel");
            items.ProjectShowState = GetState("kProject_Show");
            // The ellipsis is appended after translation, so translations should not include one.
            items.ColumnsInsertColumn = Utils.LangValue(lang, "kFRMInsertColumn_InsertColumn") + "...";
            items.ColumnsHideColumn = Utils.LangValue(lang, "kFRMInsertColumn_HideColumn");

            return items;
        }

        /// <summary>
        /// Returns the eight localized view names in a fixed order; callers receive them only as a
        /// positional array.
        /// </summary>
        public static string[] ViewNames(Lang lang)
        {
            return new string[] {  Utils.LangValue(lang,"kView_Gantt_Chart"),
                                   Utils.LangValue(lang,"kView_Tracking_Gantt"), 
                                   Utils.LangValue(lang,"kView_Resource_Sheet"), 
                                   Utils.LangValue(lang,"kView_Resource_Graph"), 
                                   Utils.LangValue(lang,"kView_Network_Diagram"), 
                                   Utils.LangValue(lang,"kView_Calendar"),
                                   Utils.LangValue(lang,"kView_Task_Usage"), 
                                   Utils.LangValue(lang,"kView_Resource_Usage")
            };
        }

        /// <summary>
        /// Returns the prefix "hidden_" or an empty string, which callers put in front of a label.
        /// </summary>
        public static string isHidden(string _key, string _pkey)
        {
            // When the key has no setting the result is "" at once and the parent key is never
            // checked.
            string ret = ConfigurationManager.AppSettings[_key];
            if (ret == null)
                return "";

            // The comparison ignores case, so "False" and "FALSE" also hide the item.
            if (ret.ToLower() == "false")
                return "hidden_";

            // The parent key is consulted only when the item's own setting exists and is not
            // "false": own "true" with parent "FALSE" gives "hidden_", while a missing own setting
            // with parent "false" gives "".
            if (_pkey != null)
            {
                ret = ConfigurationManager.AppSettings[_pkey];
                if (ret != null && ret.ToLower() == "false")
                    return "hidden_";
            }
            return "";
        }

        /// <summary>
        /// Helper to reorganize the menu items to translate
        /// </summary>
        /// <param name="_key">Key value.</param>
        public static string GetState(string _key)
        {
            // Three outcomes for the client: a null reference when the key has no setting, "0"
            // when it is "false" in any case, and the literal string "null" for every other value.
            string ret = ConfigurationManager.AppSettings[_key];
            if (ret == null)
                return null;

            if (ret.ToLower() == "false")
                return "0";

            // This is the four-letter string, not a null reference, so after JSON serialization
            // the client sees the text "null" and not a JSON null.
            return "null";
        }

        #endregion

        #region Language Methods

        [System.Web.Services.WebMethod]
        public static string ShortLanguage()
        {
            // Returns the language's short code in upper case, such as "en" becoming "EN".
            Lang lang = Utils.LoadLanguage();
            return lang.ShortLanguage.ToUpper();
        }

        #endregion Language Methods

        /// <summary>
        /// Returns true if authorized to the given cloud source.
        /// </summary>
        /// <param name="cloud">The cloud.</param>
        /// <returns>bool value indicating authorization status</returns>
        [System.Web.Services.WebMethod]
        public static bool IsAuthCloud(string cloud)
        {
            // The cloud name is matched without regard to case; SharePoint and OneDrive have their
            // own checks and every other name goes to the generic consumer lookup.
            if (cloud.ToLower() == "sharepoint")
            {
                // IsAuthSharepoint returns "true", a stored URL or "false", and only "true" counts
                // as authorized here.
                return IsAuthSharepoint() == "true";
            }
            else if (cloud.ToLower() == "onedrive")
            { 
                // The OneDrive consumer is tested for null first, because IsAuthOneDrive casts it
                // and calls it without a check.
                if (HttpContext.Current.Session["CurrentOneDriveConsumer"] == null)
                {
                    return false;
                }

                return IsAuthOneDrive() == "true";
            }
            // Other clouds use the session key "<lowercase name>Consumer", so "Dropbox" reads
            // "dropboxConsumer"; with no consumer there the as-cast gives null and the TokenIsOk
            // call throws.
            return (HttpContext.Current.Session[cloud.ToLower() + "Consumer"] as CloudStorageConsumer).TokenIsOk();
        }
        

        /// <summary>
        /// Returns a string if the session has a OneDriveBusinessForWebConsumer
        /// </summary>
        /// <returns>string "true" or "false"</returns>
        [System.Web.Services.WebMethod]
        public static string IsOneDriveBusinessSharedLink()
        {
            // The is test is false both for another consumer type and for a missing consumer, so
            // the answer is "false" in either case.
            return (HttpContext.Current.Session["CurrentOneDriveConsumer"] is DorvaTix.OneDriveBusinessForWebConsumer)
                ? "true"
                : "false";
        }
        
        /// <summary>
        /// Given the id of a file on a cloud storage solution (Dropbox, Box.net, etc.),
        /// this function obtains the contents of the file and processes it for the browser.
        /// </summary>
        /// <param name="cloud">The cloud.</param>
        /// <param name="fileId">The file id.</param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static SuccessPacket OpenCloudDocument(string cloud, string fileId)
        {
            HttpSessionState session = HttpContext.Current.Session;

            //Reset Session keys containing unrequired state, so that a previously selected file is not overwritten later
            session["resid"] = null;
            session["cloudSource"] = null;

            // Created before the try block so both catch blocks can fill in its error fields.
            SuccessPacket ret = new SuccessPacket();
            Lang lang = Utils.LoadLanguage();

            try
            {
                CloudStorageConsumer consumer = null;
                

                // OneDrive uses the single current consumer key, which can hold the business
                // variant tested in IsOneDriveBusinessSharedLink; other clouds use "<lowercase
                // name>Consumer".
                if (cloud.ToLower() == "onedrive")
                {
                    consumer = session["CurrentOneDriveConsumer"] as CloudStorageConsumer;
                }
                else
                {
                    consumer = session[cloud.ToLower() + "Consumer"] as CloudStorageConsumer;
                }
                // Downloads the file first; a missing consumer makes this call throw and the
                // general catch reports it.
                CloudFileData d = consumer.GetDocument(new CloudItem { Id = fileId });

                //If we are trying to compare we cannot open a new file
                if (OpenForCompare(d.fileStream, d.cloudItem.Name))
                {
                    // Returns an empty success packet when the download was used for a comparison,
                    // so the file location and recent files list are not changed.
                    return ret;
                }

                //else continue as normal

                MPPFile f = Utils.OpenMppFile(d.fileStream, d.cloudItem.Name, String.Empty, lang);

                // The consumer name "OneDrive(business)" is mapped to OneDrive by hand because it
                // is not an enum member name; other names are parsed case-insensitively, so
                // "dropbox" gives Dropbox, and a name with no matching member makes Enum.Parse
                // throw an ArgumentException that the general catch reports.
                FileLocation fl = new FileLocation
                {
                    locationType = consumer.name == "OneDrive(business)"
                        ? FileLocation.FileLocationType.OneDrive
                        : (FileLocation.FileLocationType)Enum.Parse(typeof(FileLocation.FileLocationType), consumer.name, true)
                };

                // Chooses what is stored as the file's id or path for each location type.
                switch (fl.locationType)
                {
                    case FileLocation.FileLocationType.Dropbox:
                        // Dropbox stores the consumer's actualFileId rather than the id that was
                        // passed in.
                        fl.fileIdOrPath = (consumer as DropboxConsumer).actualFileId;
                        break;
                    case FileLocation.FileLocationType.OneDrive:
                        // The business OneDrive consumer stores the item's full path, while the
                        // personal one keeps the id that was passed in.
                        fl.fileIdOrPath = session["CurrentOneDriveConsumer"] is OneDriveBusinessForWebConsumer
                                            ? d.cloudItem.FullPath
                                            : fileId;
                        break;
                    case FileLocation.FileLocationType.Box:
                        /* fall through */
                    default:
                        fl.fileIdOrPath = fileId;
                        break;
                }

                fl.fileUniqueId = d.cloudItem.UniqueId;
                fl.fileVersion = d.cloudItem.fileVersion;

                // Called only after the type, id or path, unique id and version have all been set.
                fl.Commit();

                // Only cloud locations are added, and only when the session already has a
                // RecentFiles list; no new list is created here.
                if (fl.IsCloudLocation())
                {
                    HttpResponse response = HttpContext.Current.Response;
                    RecentFiles list = session["RecentFiles"] as RecentFiles;

                    if (list != null)
                    {
                        // The session entry and the cookie are both updated so the recent files
                        // list is kept in both places.
                        list.Add(new RecentFiles.RecentFileInfo(consumer.name, f.mFileName, ShareLink()));
                        session["RecentFiles"] = list;
                        Utils.SetRecentFilesCookie(response, list);
                    }
                }
            }
            catch (WebException webe)
            {
                // The response is null when the request failed before any HTTP reply arrived, and
                // then only the generic message below applies.
                HttpWebResponse resp = webe.Response as HttpWebResponse;
                if (resp != null)
                {
                    // 404 and 403 both give the localized no-permission text with the cloud name
                    // filled in, so a 403 from "box" names "box".
                    if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.Forbidden)
                    {
                        ret.Error = true;
                        ret.ErrorMessage = String.Format(lang.ValueForKey("kUpdate_NoPermissionToView"), cloud);
                    }
                }
                // Any other status, or no response at all, falls back to the exception's own
                // message.
                if (!ret.Error)
                {
                    ret.Error = true;
                    ret.ErrorMessage = webe.Message;
                }
            }
            catch ( Exception exc)
            {
                // Covers all other failures, including a missing consumer, a failed parse and
                // unknown location names.
                ret.Error = true;
                ret.ErrorMessage = exc.Message;
            }
            return ret;
        }

        /// <summary>
        /// Given a stream of mpp data and a fileName, opens file for compare and returns true. 
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>True if opened for compare</returns>
        public static bool OpenForCompare(Stream fileStream, string fileName)
        {
            // Returns true when it took the stream as the second file of a pending comparison, and
            // false when the caller should open the stream as usual.
            bool forCompare = false;

            //If we are trying to compare we cannot open a new file
            if ((bool)HttpContext.Current.Session["OpenCompareStarted"])
            {
                forCompare = true;
                // The flag is cleared as soon as it is seen, so only the first file opened after a
                // compare starts is used; later opens proceed normally. The session key must hold
                // a bool, since a missing value makes the unboxing cast throw.
                HttpContext.Current.Session["OpenCompareStarted"] = false;
            }

            if (forCompare)
            {
                Lang lang = Utils.LoadLanguage();
                // The comparison table name was stored in the session when the compare began.
                String table = (String)HttpContext.Current.Session["OpenCompareTable"];

                //Open the new mpp file
                MPPFile mppFile1 = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                // The second file takes the language of the first, and the stream is read in by
                // Reprocess rather than by the constructor.
                MPPFile mppFile2 = new MPPFile(fileName, 0, mppFile1.Lang);

                //Read data from stream.
                mppFile2.Reprocess(fileStream);
                mppFile2.Project = fileName;
                // The view date option is copied so dates in both files are shown the same way
                // during the compare.
                mppFile2.OptionsViewDate = mppFile1.OptionsViewDate;
                mppFile1.Compare(mppFile2, table);

                //set the comparison table
                String viewTable = lang.ValueForKey("kCompare_Table")
                    + (String)HttpContext.Current.Session["OpenCompareTable"];

                // The task sheet is looked up by its localized view name and switched to the
                // comparison table, whose name is the localized prefix joined with the session's
                // table name.
                ViewData vd = mppFile1.Views[lang.ValueForKey("kView_Task_Sheet")];

                vd.Table = new Table(viewTable, false, mppFile1.Lang);
                vd.TableName = vd.Table.Name;
                // Sets the timescale to three header rows for the comparison view.
                vd.Timescale.HeightRows = 3;

                // Clearing first means the file's task list holds only the view's tasks afterward,
                // with no duplicates of the old ones.
                mppFile1.AllTasks.Clear();
                mppFile1.AllTasks.AddRange(vd.AllTasks);

                // The top and bottom default view names are both set to this view.
                mppFile1.DefaultViewName = mppFile1.DefaultViewBottomName = vd.Name;
            }

            return forCompare;
        }

        /// <summary>
        /// Given auth credentials, performs office365 authentication for sharepoint, and sets various session keys.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static bool SharepointAuth(string username, string password)
        {
            // Signs in with the session's SharePoint URL and the given credentials.
            SharepointOnline s = new SharepointOnline(
                (string)HttpContext.Current.Session["SharepointURL"],
                username,
                password);

            // Expects an existing SharePoint consumer in the session; the direct cast throws when
            // the key holds another type.
            SharepointConsumer consumer = (SharepointConsumer)HttpContext.Current.Session["sharepointConsumer"];
            consumer.config.authorizeUri = (string)HttpContext.Current.Session["SharepointURL"];

            // Copies both claim cookies from the sign-in into the consumer so later requests can
            // use them.
            consumer.FedAuth = s.ClaimsHelper.FedAuth;
            consumer.rtFa = s.ClaimsHelper.rtFA;

            // Returns true whenever the method finishes without throwing.
            return true;
        }

        /// <summary>
        /// Given a sharepoint URL, sets session keys appropriately.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>The authorization URL, or an empty string on failure</returns>
        [System.Web.Services.WebMethod]
        public static string SetSharepointUrlAndAction(string url, string action)
        {
            // Returns the authorization URL, or "" when building it fails.
            string ret = "";
            // A null url is not equal to "" and takes this branch as well, storing null as the
            // URL.
            if (url != "")
            {
                // Records the URL and the pending action so the flow can resume on the request
                // that follows authorization.
                HttpContext.Current.Session["SharepointURL"] = url;
                HttpContext.Current.Session["backFromAuth"] = true;
                HttpContext.Current.Session["postedCloudType"] = "sharepoint";
                HttpContext.Current.Session["postedCloudAction"] = action;
            }
            else if ((HttpContext.Current.Session["SharepointURL"] != null)
                && (HttpContext.Current.Session["cloudSource"] == null))
            {
                // With no new URL, the flow resumes only when a URL was stored before and no cloud
                // source is set, and the action defaults to "open".
                HttpContext.Current.Session["backFromAuth"] = true;
                HttpContext.Current.Session["postedCloudType"] = "sharepoint";
                HttpContext.Current.Session["postedCloudAction"] = (action == null) ? "open" : action;
            }

            try
            {
                // Any exception, such as a missing consumer, is swallowed and leaves the empty
                // string as the result.
                SharepointConsumer consumer = (SharepointConsumer)HttpContext.Current.Session["sharepointConsumer"];
                ret = "https://login.microsoftonline.com/common/oauth2/authorize?response_type=code&client_id=" + consumer.config.appKey
                    + "&redirect_uri=";
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Check if authorized to use Sharepoint
        /// </summary>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static string IsAuthSharepoint()
        {
            // Returns three kinds of value: "true" when the token is valid, otherwise the stored
            // SharePoint URL, or "false" when no URL is known.
            string url = "";

            //The session key may be empty; fall back to the cookie.
            if (HttpContext.Current.Session["SharepointURL"] == null)
            {
                // The cookie is read only when the session has no URL, and the result, even "", is
                // copied into the session, so the cookie is not read again later in that session.
                if (HttpContext.Current.Request.Cookies["SharepointURL"] != null)
                    url = HttpContext.Current.Request.Cookies["SharepointURL"].Value;
                HttpContext.Current.Session["SharepointURL"] = url;
            }
            else
                url = (string)HttpContext.Current.Session["SharepointURL"];

            // Expects a consumer in the session; with none the as-cast gives null and TokenIsOk
            // throws.
            CloudStorageConsumer consumer = HttpContext.Current.Session["sharepointConsumer"] as CloudStorageConsumer;

            //Check if the access token is still valid, if so return true
            if (consumer.TokenIsOk())
            {
                return "true";
            }

            //If not then proceed
            //Return the sharepoint url as it was before, or "false" if it is empty
           return (url != String.Empty) ? url : "false";
        }

        /// <summary>
        /// Check if authorized to use OneDrive
        /// </summary>
        /// <returns></returns>
        private static string IsAuthOneDrive()
        {
            //Check if the access token is still valid, if so return true
            if (((CloudStorageConsumer)HttpContext.Current.Session["CurrentOneDriveConsumer"]).TokenIsOk())
            {
                // IsAuthCloud checks that the consumer exists before calling this method, so the
                // cast above gets a non-null value on that path.
                return "true";
            }
            //If not then proceed
            else
            {
                return "false";
            }
        }

        /// <summary>
        /// Determines the authentication status of ProjectOnline consumer.
        /// </summary>
        /// <returns>The authentication status</returns>
        [System.Web.Services.WebMethod]
        public static bool IsAuthProjectOnline()
        {
            // Only the presence of the authorization state is checked; its content is not
            // examined.
            return (HttpContext.Current.Session["ProjectOnlineAuthorizationState"] != null);
        }

        /// <summary>
        /// Lists the files in folder.
        /// </summary>
        /// <param name="cloud">string indicating cloud to get files from.</param>
        /// <param name="folderId">id of the folder</param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static List<CloudItem> ListFilesInFolder(string cloud, string folderId, string[] extensions)
        {
            // A null list of extensions defaults to the three project file types.
            if (extensions == null)
                extensions = new[] { @".mpp", @".mpx", @".xml" };

            IDictionary<string, string> dicIdLookup = null;

            // Project Online files come from MPPCentral as an id-to-name dictionary, and the extra
            // lookup object is kept in the session under "MSPCentral".
            if (cloud.ToLower() == "projectonline")
            {
                Object idLookup;
                dicIdLookup = EltaVo.MPPCentral.GetMppFiles(HttpContext.Current.Session["ProjectOnlineAuthorizationState"], out idLookup);
                HttpContext.Current.Session["MSPCentral"] = idLookup;
            }
            if( dicIdLookup != null )
            {
                List<CloudItem> items = new List<CloudItem>();
                // Builds the list from the dictionary and returns it, so no consumer is used for
                // Project Online; a null dictionary falls through to the consumer lookup under
                // "projectonlineConsumer".
                foreach( var i in dicIdLookup)
                    items.Add(new CloudItem { Id = i.Key, Name = i.Value });
                return items;
            }


            CloudStorageConsumer consumer = null;

            // Same consumer key rule as in OpenCloudDocument.
            if (cloud.ToLower() == "onedrive")
            {
                consumer = HttpContext.Current.Session["CurrentOneDriveConsumer"] as CloudStorageConsumer;
            }
            else
            {
                consumer = HttpContext.Current.Session[cloud.ToLower() + "Consumer"] as CloudStorageConsumer;
            }

            // check RootFolder
            if (folderId == null)
            {
                // A null folder id means the consumer's root folder.
                folderId = consumer.getRootFolderId();
            }

            try
            {
                // A WebException is not thrown to the caller; the service's response body becomes
                // the Name of a one-item list, so a caller has to tell it apart from a real
                // listing.
                return consumer.ListFilesInFolder(folderId, extensions);
            }

            catch (WebException webe)
            {
                // return the error response of the service as a single item
                return new List<CloudItem> { new CloudItem { Name = new StreamReader(webe.Response.GetResponseStream()).ReadToEnd()} };
            }
        }

        #region quick save and other cloud services

        /// <summary>
        /// Returns a string indicating if a user has permissions to a quick save of the doc
        /// </summary>
        /// <returns>a success packet and/or error</returns>
        [System.Web.Services.WebMethod]
        public static SuccessPacket CanQuickSave()
        {
            // Builds the message the client shows before a quick save and records the location
            // type as extraInfo.
            Lang lang = Utils.LoadLanguage();
            FileLocation fl = (FileLocation)HttpContext.Current.Session["fileLocation"];
            SuccessPacket sp = new SuccessPacket();
            
            // A missing location and any non-cloud location get the network viewer message and
            // extraInfo set to the type name, or "" when there is no location.
            if( (fl == null) || !fl.IsCloudLocation() )
            {
                sp.extraInfo = (fl != null ) ? fl.locationType.ToString() : "";
                sp.SuccessMessage = Utils.LangValue(lang, "kEmailChanges_ViewerNetwork");

                // track percent changes
                if (fl != null && fl.locationType == FileLocation.FileLocationType.Upload)
                { 
                    try
                    {
                        MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                        Task TP;
                        // Finds the project summary task: the existing ProjectTask, else the task
                        // with unique id 0, which is then cached into ProjectTask, else the first
                        // task in AllTasks.
                        if (mppFile.ProjectTask == null)
                        {
                            if (mppFile.TasksUniqueIDs.Contains(0))
                            {
                                TP = mppFile.ProjectTask = (Task)mppFile.TasksUniqueIDs[0];
                            }
                            else
                            {
                                TP = (Task)mppFile.AllTasks[0];
                            }
                        }
                        else
                        {
                            TP = mppFile.ProjectTask;
                        }

                        // Percent is rounded to a whole number, so 42.6 gives 43, and -1 means no
                        // task was found.
                        int percentAfter = (TP != null) ? (int)Math.Round(TP.PercentComplete.Percent) : -1;
                        // The session must hold an int under "oldProjectPercent"; a missing value
                        // makes the unboxing cast throw, which the catch swallows.
                        int percentBefore = (int)HttpContext.Current.Session["oldProjectPercent"];
                        String perValue = null;

                        // When the value changed, the session value is updated: before 40 and
                        // after 43 stores 43; before -1 uses the "changed to" text with no old
                        // value.
                        if (percentAfter != percentBefore)
                        {
                            if (percentBefore != -1)
                            {
                                perValue += String.Format(Utils.LangValue(lang, "kUpdate_ProgressChangedFromTo"), percentBefore, percentAfter);
                            }
                            else
                            {
                                perValue = String.Format(Utils.LangValue(lang, "kUpdate_ProgressChangedTo"), percentAfter);
                            }
                            HttpContext.Current.Session["oldProjectPercent"] = percentAfter;
                        }
                        else
                        {
                            perValue = String.Format(Utils.LangValue(lang, "kUpdate_ProgressRemainsEqual"), percentAfter);
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Cloud locations get the saving message and their type name as extraInfo.
                sp.SuccessMessage = Utils.LangValue(lang, "kFile_SavingMsg");
                sp.extraInfo = fl.locationType.ToString();
            }
 
            return sp;
        }

        /// <summary>
        /// Quicksaves the doc.
        /// </summary>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static SaveCloudFilePacket QuickSaveDoc()
        {
            // Saves the open project back to its stored cloud location; a missing location throws
            // inside the try and is returned as an error.
            SaveCloudFilePacket ret = new SaveCloudFilePacket();
            try
            {
                FileLocation fl = (FileLocation)HttpContext.Current.Session["fileLocation"];
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);

                String saveType = "mpp";

                // Trailing dots are trimmed only from names that end in "." and not in ".mpp" or
                // ".mpx": "Plan." and "Plan.." both become "Plan", while "Plan.xml" is left as is.
                if (( ! mppFile.mFileName.EndsWith(".mpp")) && 
                    ( ! mppFile.mFileName.EndsWith(".mpx")) &&
                    (mppFile.mFileName.EndsWith("."))
                    )
                {
                    mppFile.mFileName = mppFile.mFileName.TrimEnd('.');
                }
                    
                // Uses the stored location type as the cloud name, the project tab as the name and
                // the stored id or path, and always saves as "mpp".
                ret = SaveCloudOverwriteDocument(fl.locationType.ToString(), mppFile.ProjectHeader.ProjectTab, fl.fileIdOrPath, saveType);
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
            }

            return ret;
        }

        /// <summary>
        /// Saves the document to the cloud, overwriting the given file
        /// </summary>
        /// <param name="cloud">string indicating the cloud location</param>
        /// <param name="name">string name of the document</param>
        /// <param name="fileId">the id of the file to overwrite</param>
        /// <param name="saveType">the format to save in</param>
        /// <returns>the saved file information or error</returns>
        [System.Web.Services.WebMethod]
        public static SaveCloudFilePacket SaveCloudOverwriteDocument(string cloud, string name, string fileId, string saveType)
        {

            // A null or blank save type defaults to "mpp".
            if (saveType == null || saveType.Trim() == String.Empty)
            {
                saveType = @"mpp";
            }

            SaveCloudFilePacket ret = new SaveCloudFilePacket();
            try
            {
                FileLocation fl = (FileLocation) HttpContext.Current.Session["fileLocation"];
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);

                //begin to construct the params
                MemoryStream ms = new MemoryStream();
                string contentType = null;
                // Lower-casing and trimming dots make ".MPP" match "mpp"; any other value matches
                // no case, so nothing is written and contentType stays null.
                switch (saveType.ToLower().Trim('.'))
                {
                    case "mpp":
                        // One retry after truncating the stream discards any partial output from
                        // the first attempt; a second failure goes to the outer catch.
                        try
                        {
                            mppFile.Save(ms, "MPP");
                        }
                        catch 
                        {
                            ms.SetLength(0);
                            mppFile.Save(ms, "MPP");
                        }

                        contentType = "application/vnd.ms-project";
                        break;
                    case "xml":
                        // XML is saved once with no retry.
                        mppFile.Save(ms, "XML");
                        contentType = "application/xml";
                        break;
                }

                //now call save service
                ms.Position = 0;
                // The stream was rewound to zero just before this call so the upload reads from
                // the start of what Save wrote; the consumer key follows the same OneDrive rule as
                // elsewhere.
                CloudItem cloudItem = (HttpContext.Current.Session[cloud.ToLower() == "onedrive" ? "CurrentOneDriveConsumer" : cloud.ToLower() + "Consumer"] as CloudStorageConsumer)
                    .SaveOverwriteDocument(ms, fileId, contentType);

                // The location is refreshed from the returned item, whose id can differ from the
                // one passed in, and the type is parsed from the cloud name without regard to
                // case.
                fl.fileIdOrPath = cloudItem.Id;
                fl.fileUniqueId = cloudItem.UniqueId;
                fl.fileVersion = cloudItem.fileVersion;
                fl.locationType = (FileLocation.FileLocationType)
                    Enum.Parse(typeof(FileLocation.FileLocationType), cloud, true);
                fl.Commit();


                // The default viewer message is set only when SuccessMessage is still empty.
                if (ret.SuccessMessage == null)
                {
                    ret.SuccessMessage = Utils.LangValue(lang, "kEmailChanges_Viewer");
                }
                
                ret.mppFileName = cloudItem.Name;
                // Title example: product "P", file "a.mpp" and cloud "box" give "P - a.mpp (box)".
                ret.pageTitle = Global.ProductName + " - " + ret.mppFileName + " (" + cloud + ")";
                ret.pageHeader = Global.ProductName + " - " + mppFile.ProjectHeader.ProjectTab;


                // clear changes flag
                HttpContext.Current.Session["changesWereMade"] = false;

                // track percent changes
                Task TP;
                // The same summary task lookup as in CanQuickSave; here it runs inside the try, so
                // an exception after the upload still sets Error on the returned packet.
                if (mppFile.ProjectTask == null)
                {
                    if (mppFile.TasksUniqueIDs.Contains(0))
                    {
                        TP = mppFile.ProjectTask = (Task)mppFile.TasksUniqueIDs[0];
                    }
                    else
                    {
                        TP = (Task)mppFile.AllTasks[0];
                    }
                }
                else
                {
                    TP = mppFile.ProjectTask;
                }

                int percentAfter = (TP != null) ? (int)Math.Round(TP.PercentComplete.Percent) : -1;
                int percentBefore = (int)HttpContext.Current.Session["oldProjectPercent"];
                String perValue = null;

                // Updates the stored percent when it changed, keeping the session value in step
                // with the saved file.
                if (percentAfter != percentBefore)
                {
                    if (percentBefore != -1)
                    {
                        perValue += String.Format(Utils.LangValue(lang, "kUpdate_ProgressChangedFromTo"), percentBefore, percentAfter);
                    }
                    else
                    {
                        perValue = String.Format(Utils.LangValue(lang, "kUpdate_ProgressChangedTo"), percentAfter);
                    }
                    HttpContext.Current.Session["oldProjectPercent"] = percentAfter;
                }
                else
                {
                    perValue = String.Format(Utils.LangValue(lang, "kUpdate_ProgressRemainsEqual"), percentAfter);
                }
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
            }

            return ret;
        }

        [System.Web.Services.WebMethod]
        public static void SetOnTaskUpdate(bool value)
        {
            // Stores the flag under "OnTaskUpdate" in the session; nothing in this class reads it
            // back.
            HttpContext.Current.Session["OnTaskUpdate"] = value;
        }

        #endregion
    }
}
