using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using DotNetOpenAuth.Messaging;
using Velvario.MPPPCL.JSON;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Print;
using Velvario.MPPPCL.Support.Collections;
using Velvario.Web.AJAX;
using Velvario.Web.Presentations;
using DorvaTix;
using System.Web.Services;
using System.Collections.Generic;
using EltaVo;
using Share = System.Web.SessionState.HttpSessionState;

namespace Velvario.Web
{
    public partial class TViews : Page
    {
        protected Lang ag;
        protected System.Web.UI.HtmlControls.HtmlForm frmMainForm;
        protected ScriptManager ScriptManager;

        /// <summary>
        /// Caching is turned off and the page is marked already expired, so browsers and proxies
        /// don't serve a stored copy and every visit reruns the session-driven logic in Page_Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
            Response.Cache.SetExpires(DateTime.MinValue);
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Steps run in a fixed order: Google Drive open request, pending Google Drive open, OAuth
        /// code return, PIN gate, then file selection and opening. Each redirect stops the rest of
        /// the method, so only a request that gets past every earlier step reaches the session
        /// writes at the end.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["state"] != null)
            {

                var serialiser = new System.Web.Script.Serialization.JavaScriptSerializer();

                var converted = true;
                Dictionary<string, object> obj = null;
                // A state value that is not a JSON object either fails to parse or fails the cast
                // to a dictionary; both leave converted false, and the page then carries on as a
                // normal load.
                try
                {
                    // create a desrialized object from the json request.query["state"] string.
                    obj = (Dictionary<string, object>)serialiser.DeserializeObject(Request["state"]);
                }
                catch (Exception)
                {
                    converted = false;
                }
                if (converted && obj["action"].ToString() == "open")
                {
                    // JavaScriptSerializer returns JSON arrays as object arrays, so the cast to
                    // dynamic[] holds at run time; only the first id in the list is used.
                    var driveId = (string)((dynamic[])obj["ids"])[0];

                    // put the id in the session and save it.
                    Session["openGoogleDriveFileId"] = driveId;
                    // Redirecting to the bare path drops the state query, so the next request
                    // reaches the session check below with the file id stored. Redirect with its
                    // default argument already ends the response.
                    Response.Redirect(Request.Path);
                    Response.End();
                    return;
                }
            }

            // A pending Google Drive id survives across the OAuth round trip because it lives in
            // session; it is cleared only after OpenCloudDocument has been called.
            if (Session["openGoogleDriveFileId"] != null)
            {
                //open the google drive file, check to see if we are signed in

                var consumer = Session["googledriveConsumer"] as CloudStorageConsumer;
                var serverDescription = new DotNetOpenAuth.OAuth2.AuthorizationServerDescription
                {
                    AuthorizationEndpoint = new Uri(consumer.config.authorizeUri),
                    TokenEndpoint = new Uri(consumer.config.tokenUri),
                    ProtocolVersion = DotNetOpenAuth.OAuth2.ProtocolVersion.V20,
                };
                // The app secret is sent as a POST parameter when the authorization code is
                // exchanged for a token.
                var client = new DotNetOpenAuth.OAuth2.WebServerClient(serverDescription, consumer.config.appKey, consumer.config.appSecret)
                {
                    ClientCredentialApplicator = DotNetOpenAuth.OAuth2.ClientCredentialApplicator.PostParameter(consumer.config.appSecret),
                };
                // ProcessUserAuthorization yields null when the request carries no authorization
                // response, which is the case on the first pass after the redirect above.
                DotNetOpenAuth.OAuth2.IAuthorizationState authState = null;
                // process the results
                authState = client.ProcessUserAuthorization();

                // if there was no auth state then make a request for auth.
                if (authState == null)
                {
                    string[] scopes = null;
                    if (consumer.config.scope != null)
                    {
                        // The scope setting may join scopes with '+' or ';', so "a+b;c" becomes
                        // the three scopes a, b and c.
                        scopes = consumer.config.scope.Split(new[] { '+', ';' });
                    }
                    // build a url that returns us to this page and reauthorizes.
                    var url = MessagingUtilities.GetRequestUrlFromContext().StripQueryArgumentsWithPrefix("oauth_").StripQueryArgumentsWithPrefix("action");

                    // The return URL has query arguments starting with "oauth_" or "action"
                    // stripped, so the provider sends the user back to this page without stale
                    // parameters from an earlier round.
                    var message = client.PrepareRequestUserAuthorization(scopes, url);
                    message.Send();
                }
                else
                {
                    // we've already authenticated so get the token from the auth process.
                    consumer.token.access_token = authState.AccessToken;
                    if (consumer.token.access_token == null)
                    {
                        // With no access token, a script sends the browser to Session["url"], the
                        // last page path recorded further down. The value is JavaScript-string
                        // encoded because it is placed inside a quoted script literal.
                        Response.Write("<script>window.location.href = '" + HttpUtility.JavaScriptStringEncode(Session["url"] as string) + "'</script>");
                        Response.Flush();
                        Response.End();
                        return;
                    }
                    OpenCloudDocument("googledrive", (string)Session["openGoogleDriveFileId"]);
                    // The pending id is cleared so that later loads in this session don't open the
                    // same file again.
                    Session["openGoogleDriveFileId"] = null;
                }
            }


            // handle cloudstorage OAuth return. Forward the code from the OAuth return to the cloudStorage consumer.
            if (Request["code"] != null)
            {
                // The provider name comes from Session["postedCloudType"] first, then
                // Session["cloudSource"], then the request's state value. For example, with no
                // posted type and cloudSource "Dropbox", the value "dropbox" falls to the default
                // case, which looks up Session["dropboxConsumer"].
                var serviceProvider = Session["postedCloudType"] != null
                    ? Session["postedCloudType"].ToString()
                    : Session["cloudSource"] != null ? Session["cloudSource"].ToString() : Request["state"];

                if (serviceProvider != null)
                {
                    var code = Request["code"];
                    // GetLeftPart(UriPartial.Path) keeps scheme, host and path but drops the
                    // query. The same value is both the redirect URI given to the consumer and the
                    // redirect target, so the code parameter disappears from the address after
                    // redemption.
                    var fullPath = Request.Url.GetLeftPart(UriPartial.Path);
                    switch (serviceProvider.ToLower())
                    {
                        case "onedrive":
                            {
                                // OneDrive redemption goes through whichever consumer
                                // Session["CurrentOneDriveConsumer"] holds. For a
                                // "OneDrive(business)" file, the code further down stores the
                                // business consumer there and rewrites cloudSource to "OneDrive",
                                // so business returns also arrive in this case.
                                var consumer = (CloudStorageConsumer)HttpContext.Current.Session["CurrentOneDriveConsumer"];
                                consumer.RedeemCodeForAccessToken(code, fullPath);
                                Response.Redirect(fullPath);
                            }
                            break;
                        case "sharepoint":
                            {
                                var consumer = (SharepointConsumer)HttpContext.Current.Session["sharepointConsumer"];
                                // Session["SharepointURL"] is set further down when a SharePoint
                                // path is requested, from that consumer's authorize URI.
                                var url = HttpContext.Current.Session["SharepointURL"].ToString();
                                consumer.RedeemCodeForAccessToken(code, fullPath, url);
                                Response.Redirect(fullPath);
                            }
                            break;
                        default:
                            {
                                var consumer = Session[serviceProvider.ToLower() + "Consumer"] as CloudStorageConsumer;
                                // The break leaves the switch when no consumer is stored under the
                                // provider's name, so the page simply continues with a normal
                                // load.
                                if (consumer == null) break;
                                consumer.RedeemCodeForAccessToken(code, fullPath);
                                Response.Redirect(fullPath);
                            }
                            break;
                    }
                }
            }

            HttpContext.Current.Response.AddHeader("p3p", "CP=\"IDC DSP COR ADM DEVi TAIi PSA PSD IVAi IVDi CONi HIS OUR IND CNT\"");
            // When a PIN is required and not yet validated, the requested file name is kept in
            // Session["pinfile"] so that a later load of this page can fall back to it once the
            // PIN has been accepted.
            if ( (bool)Application["PINRequired"] && !(bool)Session["PINValid"])
            {
                Session["pinfile"] = (Request["mppfile"] != null) ? Request["mppfile"] : "";
                Session["pinviews"] = false;
                Response.Redirect("Default.aspx");
                return;
            }

            // Recorded only after the PIN gate, so it always holds a page that passed the gate;
            // the Google Drive branch above sends the browser back here when no token is obtained.
            Session["url"] = Request.Path;

            // This fresh Lang is what gets stored in session at the end if the try block fails
            // before the session language is read.
            var lang = new Lang();
            ag = Utils.LoadLanguage();
            
            // Both are defaults; languageName is replaced by the session value inside the try
            // block, while the date format stays "d".
            var mppDateFormat = "d";
            var languageName = "en";

            var usePresentation = false;
            
            string strPresentation = string.Empty;
            if (HttpContext.Current.Request.Params["Presentation"] != null)
            {
                strPresentation = HttpContext.Current.Request.Params["Presentation"].ToString();
            }

            //Initializing file, language and presentation id.
            if (!string.IsNullOrEmpty(strPresentation) && PresentationManager.Instance.HasPresentation(strPresentation))
            {
                var currentPresentation = PresentationManager.Instance.GetPresentation(strPresentation);
                Session["mppFile"] = currentPresentation.MppFile;
                Session["lang"] = currentPresentation.Language;
                Session["presentationId"] = strPresentation;

                usePresentation = true;
            }

            // The mppfile query value wins over the file saved at the PIN prompt, and a missing
            // value becomes empty so the string checks below never meet null.
            var fileToOpen = Request["mppfile"] != null
                ? Request["mppfile"]
                : (string) Session["pinfile"];
            if (fileToOpen == null)
            {
                fileToOpen = string.Empty;
            }

            var pass = Request["pass"] != null ? Request["pass"] : "";

            // Create RecentFiles so it can be used
            if (Session["RecentFiles"] == null)
            {
                var recentFiles = new RecentFiles();
                if (Request.Browser.Cookies && Request.Cookies["RecentFiles"] != null)
                {
                    recentFiles.InitializeFromClientSideCookie(Request.Cookies["RecentFiles"].Value);
                }
                Session["RecentFiles"] = recentFiles;
            }

            var error = "";
            // Each flag reads the appSettings key "Show" plus the item name, so "ViewBar" checks
            // ShowViewBar, and only a case-insensitive "yes" turns it on. The toolbar is always
            // off on this page.
            var bShowViewBar = ShowItemBool("ViewBar");
            var bShowTitle = ShowItemBool("Title");
            var bShowMenu = ShowItemBool("Menu");
            var bShowToolbar = false;

            //following if/else block 'OpenWebFile' based on fileToOpen
            if (fileToOpen.IndexOf("://", StringComparison.Ordinal) != -1)
            {
                var cloudType = fileToOpen.Substring(0, fileToOpen.IndexOf("://", StringComparison.Ordinal));
                CloudStorageConsumer consumer = null;
                switch (cloudType)
                {
                    case "GoogleDrive":
                        consumer = new GoogleDriveConsumer();
                        break;
                    case "OneDrive":
                        consumer = new OneDriveConsumer();
                        break;
                    case "OneDrive(business)":
                        consumer = new OneDriveBusinessForWebConsumer();
                        break;
                    case "Box":
                        consumer = new BoxConsumer();
                        break;
                    case "Dropbox":
                        consumer = new DropboxConsumer();
                        break;
                    case "SharePoint":
                        consumer = new SharepointConsumer();
                        break;
                    case "ProjectServer":
                        {
                            // Project Server paths never create a consumer. If not logged in, a
                            // non-empty error blocks the open below and the unescaped project name
                            // is kept. Otherwise the name is turned into an id of the form
                            // MSPCID=(id), and an empty id sets the error instead.
                            bool bLoggedIn = MSPCentralLogon.LoggedIn();
                            if (!bLoggedIn)
                            {
                                error = cloudType;
                                MSPSProjectName = Uri.UnescapeDataString(fileToOpen.Substring(fileToOpen.IndexOf("://") + 3));
                            }
                            else
                            {
                                fileToOpen = Uri.UnescapeDataString(fileToOpen.Substring(fileToOpen.IndexOf("://") + 3));
                                String id = MSPCentralLogon.NameToID(fileToOpen);
                                if (id != "")
                                {
                                    fileToOpen = "MSPCID=(" + MSPCentralLogon.NameToID(fileToOpen) + ")";
                                }
                                else
                                    error = cloudType;
                            }
                        }
                        break;
                }
                // For cloud consumers, error is set to the cloud type so that the direct open
                // below is skipped. The client instead receives cloudSource and resid through
                // Initialize and opens the file from there. The consumer created here is used only
                // to parse the path and is never stored in session.
                if (null != consumer) {
	                fileToOpen = Uri.UnescapeDataString(fileToOpen);
	                Session["cloudSource"] = error = cloudType;
	                if (cloudType.ToLower() != "sharepoint") {
	                    if (cloudType.ToLower() == "onedrive(business)") {
	                        // For a business file the parsed item id becomes both the file and
	                        // resid. The session business consumer becomes the current OneDrive
	                        // consumer, and the source is reported as "OneDrive" so that both the
	                        // client and the OAuth return path treat it under that name.
	                        Session["resid"] = fileToOpen = consumer.GetCloudItemFromParam(fileToOpen).Id;
	                        HttpContext.Current.Session["CurrentOneDriveConsumer"] = HttpContext.Current.Session["onedrivebusinessConsumer"];
	                        Session["cloudSource"] = error = "OneDrive";
	                    } else {
	                        if (cloudType.ToLower() == "onedrive") {
	                            HttpContext.Current.Session["CurrentOneDriveConsumer"] = HttpContext.Current.Session["onedriveConsumer"];
	                        }
	                        // For Google Drive, Box, Dropbox and personal OneDrive only resid is
	                        // derived; fileToOpen keeps the unescaped path, although the non-empty
	                        // error still prevents it from being opened here.
	                        Session["resid"] = consumer.GetUniqueIdFromUrlParam(fileToOpen);
	                    }
	                } else {
	                    // SharePoint keeps the item id and records the consumer's authorize URI,
	                    // which the OAuth return path passes to RedeemCodeForAccessToken together
	                    // with the code.
	                    Session["resid"] = fileToOpen = consumer.GetCloudItemFromParam(fileToOpen).Id;
	                    HttpContext.Current.Session["SharepointURL"] = consumer.config.authorizeUri;
	                }
	            }
            }

	        try {
				Global.License.IsValid();
				if ( Global.License.Result == Velvario.MPPPCL.Support.License.LicenseLogic.LicenseType.Trial ) {
					// The %1 placeholder in the trial message is replaced by the number of trial
					// days left, for example 12.
					jsTrialMessage += Utils.LangValue(ag, "kFRMHeader_TrialViewsRemaining").Replace("%1",	Global.License.DaysRemaining().ToString() );
					jsTrialMessage += "<BR />";
					jsTrialMessage += Utils.LangValue(ag, "kFRMHeader_LicenseError_Trial_2").Replace("\"", "'");
				}

				var theme = System.Configuration.ConfigurationManager.AppSettings["Theme"];
                // A configured theme that fails to load for any reason falls back to
                // "StandardRibbon"; a failure of that fallback goes to the outer catch.
                try {
                    Utils.LoadTheme(theme);
                } catch {
                    theme = "StandardRibbon";
                    Utils.LoadTheme(theme);
                }
				languageName = (string) Session["languageName"];

				lang = Session["language"] as Lang;

				if (usePresentation) {
					OpenFile ();
				}

	            // A file is opened only when a path is present and no cloud or Project Server step
	            // set error.
	            if (!string.IsNullOrEmpty(fileToOpen) && string.IsNullOrEmpty(error)) {
	                var file = Utils.OpenMppFile(fileToOpen, pass, lang);
	                file.Path = fileToOpen;

	                // Every query key beginning with "passSub", such as passSub1 and passSub2, is
	                // collected with its value, kept in key order by the sorted list, and handed
	                // to Utils.OpenMPPSubprojects.
	                var subs = new SortedList();
	                foreach (var skey in Request.QueryString.AllKeys) {
	                    if (skey.StartsWith("passSub")) subs.Add(skey, Request.QueryString[skey]);
	                }

	                Utils.OpenMPPSubprojects( subs );
                    // Single quotes in the path are escaped as \' before the whole path is
                    // URL-encoded into the title.
                    this.PageTitle = Global.ProductName + " - " + HttpUtility.UrlEncode(fileToOpen.Replace("'", "\\'"));
	                this.PageHeader = file.ProjectHeader.ProjectTab;
	            }
	        } catch (Exception ex) {
	            // Errors mentioning ProblemWithLicense send the user to the start page with
	            // licenseexceeded=true. Any other error message is kept in Session["error"], which
	            // Initialize returns to the client.
	            if (ex.Message.IndexOf("ProblemWithLicense", StringComparison.Ordinal) != -1) {
	                Response.Redirect("default.aspx?licenseexceeded=true");
	                return;
	            }
	            Session["error"] = ex.Message;
	        }

	        // These session values are written on every load that reaches this point, including
	        // after a caught error, and Initialize and InitMenuItems cast them back without null
	        // checks for most of them.
	        Session["mppDateFormat"] = mppDateFormat;
	        Session["languageName"] = languageName;
	        Session["language"] = lang;
	        Session["showViewBar"] = bShowViewBar;
	        Session["showTitle"] = bShowTitle;
	        Session["showMenu"] = bShowMenu;
	        Session["showToolbar"] = bShowToolbar;

            // when set to true this will disable the 'drag to move outline level' invisible button over most of the columns (ID thru Wks)
	        Session["tabletMode"] = true;

            //Show fields toggle defaults to turned on in external viewers
            Session["showEditableFields"] = true;
        }

        /// <summary>
        /// Rebuilds the shared template data for a language from the file
        /// start&lt;ShortLanguage&gt;.dat in MPPFile.AppPath; for a ShortLanguage of "en" the file
        /// is AppPath plus "\starten.dat". Both static globals hold empty GlobalXml instances while
        /// the file is read and are only filled from it afterwards, so if reading throws they stay
        /// empty.
        /// </summary>
        public static void SetGlobals( Lang lang ) {
	        MPPFile.Global98 = new GlobalXml();
	        MPPFile.Global = new GlobalXml();
	        string path = MPPFile.AppPath +
	                      string.Format( "\\start{0}.dat", lang.ShortLanguage );
	        MPPFile file = new MPPFile( path, 0, lang);
	        file.OptionsViewDate = new OptionsViewDate( lang );
	        file.Reprocess( StreamUtils.GetReadStream( path ) ); 
            MPPFile.Global98 = new GlobalXml( file );
            MPPFile.Global = new GlobalXml( file );
	    }

        /// <summary>
        /// Missing keys and any value other than a case-insensitive "yes" give false.
        /// </summary>
        protected bool ShowItemBool(string Item)
        {
            var config = System.Configuration.ConfigurationManager.AppSettings["Show" + Item];
            return config != null && config.ToLower() == "yes";
        }

        #region Web Methods

        /// <summary>
        /// Collects the page's session state for the client script. showMenu, showToolbar,
        /// showViewBar and tabletMode are unboxed directly, so Page_Load must have stored them
        /// first; showTitle alone tolerates a missing value.
        /// </summary>
        [WebMethod]
        public static InitializationPacket Initialize()
        {
            var packet = new InitializationPacket();
            var session = System.Web.HttpContext.Current.Session;
            packet.showMenu = (bool)session["showMenu"];
            packet.showTitle = session["showTitle"] != null && (bool)session["showTitle"];
            packet.showToolbar = (bool)session["showToolbar"];
            packet.showViewBar = (bool)session["showViewBar"];
            packet.themePath = (string)session["sThemePath"];
            packet.isHppMode = Global.HPPMode;
            packet.isTablet = (bool)session["tabletMode"];

            var strPresentation = (string)session["presentationId"];

            //Initializing file, language and presentation id.
            if (!string.IsNullOrEmpty(strPresentation) && PresentationManager.Instance.HasPresentation(strPresentation))
            {
                var currentPresentation = PresentationManager.Instance.GetPresentation(strPresentation);
                // The suggested name counts the users already present, so two existing users give
                // "User3"; presenter status is decided by this session's id.
                packet.suggestedUsername = "User" + (currentPresentation.UserList.Count + 1);
                packet.presentationId = strPresentation;
                packet.isPacketFromPresentation = true;
                packet.isPresenter = currentPresentation.IsPresenter(session.SessionID);

                var language = Utils.LoadLanguage();
                packet.welcomeMessage = Utils.LangValue(language, "kShare_JoinPresentation");
                packet.pleaseInputUsername = Utils.LangValue(language, "kShare_PleaseInputUsername");
                packet.joinPresentation = Utils.LangValue(language, "kShare_Welcome");
            }


            // A non-empty resid means Page_Load chose a cloud file, and the client is given the
            // source and item id to open it itself.
            if (session["resid"] != null && !string.IsNullOrEmpty(session["resid"].ToString()))
            {
                packet.cloudLocation = session["cloudSource"].ToString();
                packet.sharedFileId = session["resid"].ToString();
            }
            else
            {
                // clear the error if this is a local document opening
                var language = Utils.LoadLanguage();
                // For local opens, a stored error is cleared when it starts with the first 15
                // characters of the localized no-permission message, so that message is not shown
                // when opening a local document.
                if (session["error"] != null &&
                    session["error"].ToString().StartsWith(language.ValueForKey("kUpdate_NoPermissionToView").Substring(0, 15))) {
                    session["error"] = null;
                }
            }
            if (session["error"] != null && !string.IsNullOrEmpty(session["error"].ToString()))
            {
                packet.Error = true;
                packet.ErrorMessage = session["error"].ToString();
            }
            return packet;
        }

        [WebMethod]
        public static ToolbarItemsPacket GetToolbarItems()
        {
            var packet = new ToolbarItemsPacket();

            return packet;
        }

        [WebMethod]
        public static MenuItemsPacket GetMenuItems()
        {
            // Utils.OpenMppFile is called with an empty path and password; when that yields no
            // file or no active view data, the localized Gantt Chart name is used as the view name
            // instead.
            string viewName;
            var lang = Utils.LoadLanguage();
            var mpp = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            if (mpp != null && mpp.ActiveViewData != null)
            {
                var data = mpp.ActiveViewData;
                viewName = data.ToString();
            }
            else
            {
                viewName = Utils.LangValue(lang, "kView_Gantt_Chart");
            }
            var packet = new MenuItemsPacket(viewName);
            return packet;
        }

        [WebMethod]
        public static FilterMenuItemsPacket GetFilterMenuItems(string currentViewName, string parentIndicator)
        {
            var packet = new FilterMenuItemsPacket(currentViewName, parentIndicator);
            return packet;

        }

        [WebMethod]
        public static OutlineMenuItemsPacket GetOutlineMenuItems(string viewName)
        {
            var packet = new OutlineMenuItemsPacket();

            try
            {
                var lang = Utils.LoadLanguage();
                var mpp = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                var view = mpp.Views[viewName];
                packet.HasKeepOutline = view.Sort.KeepOutlineStructure;
                // The final outline flag depends only on the view name: Calendar, the two Usage
                // views, Resource Sheet and Resource Graph give false and every other name gives
                // true. The view is still looked up first, so a failure there ends in the catch.
                switch (viewName)
                {
                    case "Calendar":
                    case "Task Usage":
                    case "Resource Usage":
                    case "Resource Sheet":
                    case "Resource Graph":
                        packet.HasKeepOutline = false;
                        break;
                    default:
                        //keep outline structure is only valid when viewing the tasks (not calendar, usage, resources, graphs)
                        packet.HasKeepOutline = true;
                        break;
                }
                
            }
            catch (Exception e)
            {
                // Any failure while opening the project or reading the view is returned in the
                // packet instead of propagating to the client call.
                packet.Error = true;
                packet.ErrorMessage = e.Message;
                return packet;
            }
            return packet;
        }

        [WebMethod]
        public static SortMenuItemsPacket GetSortMenuItems(string ViewName)
        {
            var packet = new SortMenuItemsPacket(ViewName);
            return packet;
        }

        [WebMethod]
        public static ViewMenuItemsPacket GetViewMenuItems(string currentViewName)
        {
            var packet = new ViewMenuItemsPacket(currentViewName);
            return packet;

        }

        /// <summary>
        /// Every input array is mapped index by index to an output array of the same length, so the
        /// client can match results to its own keys by position.
        /// </summary>
        [WebMethod]
        public static InitMenuPacket InitMenuItems(string[] toolBarTips, string[] hpvToolbar, string[] menuAllow, string[] projectSortLang, string[] projectSortResLang, string[] animMenuKeys)
        {
            var packet = new InitMenuPacket();
            var tbTips = new string[toolBarTips.Length];

            var lang = Utils.LoadLanguage();

            for (var i = 0; i < toolBarTips.Length; i++)
            {
                if (toolBarTips[i] != null)
                {
                    // Null tip keys stay null in the result; every other key is replaced by its
                    // language string.
                    tbTips[i] = Utils.LangValue(lang, toolBarTips[i]);
                }
            }

            var hpvtoolbar = new string[hpvToolbar.Length];
            for (var i = 0; i < hpvToolbar.Length; i++)
            {
                if (hpvToolbar[i] != null)
                {
                    // Each entry is read as three space-separated parts: a key, a parent key and
                    // the text to show. "kA kB Open" with kB set to "false" gives "hidden_Open".
                    // Entries with fewer than three parts stay null.
                    var parms = hpvToolbar[i].Split(new[] { ' ' });
                    if (parms.Length >= 3)
                    {
                        hpvtoolbar[i] = isHidden(parms[0], parms[1]) + parms[2];
                    }
                }
            }
            packet.HPVToolbar = hpvtoolbar;

            var menuAllowItems = new string[menuAllow.Length];
            for (var i = 0; i < menuAllow.Length; i++)
            {
                // Each key maps to null when the setting is missing, "0" when it is "false", and
                // otherwise the text "null".
                menuAllowItems[i] = GetState(menuAllow[i]);
            }

            var sortTaskItems = new MenuItemResults[projectSortLang.Length];
            for (var i = 0; i < projectSortLang.Length; i++)
            {
                sortTaskItems[i] = new MenuItemResults();
                if (projectSortLang[i] != null)
                {
                    sortTaskItems[i].one = isHidden(projectSortLang[i], null) +
                                          Utils.LangValue(lang, projectSortLang[i]);
                    sortTaskItems[i].two = GetState(projectSortLang[i]);
                }
                else
                {
                    // A null key yields the marker "gotonext" with no state; the same holds for
                    // the resource sort list below.
                    sortTaskItems[i].one = "gotonext";
                }
            }

            var sortResourceItems = new MenuItemResults[projectSortResLang.Length];
            for (var i = 0; i < projectSortResLang.Length; i++)
            {
                sortResourceItems[i] = new MenuItemResults();
                if (projectSortResLang[i] != null)
                {
                    sortResourceItems[i].one = isHidden(projectSortResLang[i], null) +
                                              Utils.LangValue(lang, projectSortResLang[i]);
                    sortResourceItems[i].two = GetState(projectSortResLang[i]);
                }
                else
                {
                    sortResourceItems[i].one = "gotonext";
                }

            }

            var animemenu = new MenuItemResults[animMenuKeys.Length][];

            for (var i = 0; i < animMenuKeys.Length; i++)
            {
                // Each string is split on spaces into one row of the jagged result, so rows can
                // differ in length. Each item carries the hidden prefix plus language text, the
                // state, and the raw key.
                var keyparms = animMenuKeys[i].Split(new[] { ' ' });
                animemenu[i] = new MenuItemResults[keyparms.Length];
                for (var j = 0; j < keyparms.Length; j++)
                {
                    animemenu[i][j] = new MenuItemResults();
                    animemenu[i][j].one = isHidden(keyparms[j], null) + Utils.LangValue(lang, keyparms[j]);
                    animemenu[i][j].two = GetState(keyparms[j]);
                    animemenu[i][j].three = keyparms[j];
                }
            }

            packet.AnimeMenuResults = animemenu;
            packet.ProjectSortResourceLang = sortResourceItems;
            packet.ProjectSortTaskLang = sortTaskItems;
            packet.MenuAllow = menuAllowItems;
            packet.sTheme = "Standard";
            packet.TBTips = tbTips;
            packet.EmailPrompt = Utils.LangValue(lang, "kFile_SendByEmail_ScriptPrompt");
            packet.EditGoToTasksLanguage = Utils.LangValue(lang, "kFRMProject_Edit_GoTo_PageX");
            packet.EditGoToResourcesLanguage = Utils.LangValue(lang, "kFRMProject_Edit_GoTo_PageX_Resources");
            packet.FilterMenu = Utils.LangValue(lang, "kProject_Filter");
            packet.ViewNameLanguage = ViewNames(lang);
            // Casts Session["language"], which Page_Load stores on every load that gets past the
            // PIN gate.
            packet.LanguageName = ((Lang)(HttpContext.Current.Session["language"])).Language;
            packet.IsHiddenProjectShow = isHidden("kProject_Show", null);
            packet.ProjectOutlineLevel = Utils.LangValue(lang, "kProject_ShowOutlineLevel");
            packet.ProjectShowState = GetState("kProject_Show");
            packet.ColumnsInsertColumn = Utils.LangValue(lang, "kFRMInsertColumn_InsertColumn") + "...";
            packet.ColumnsHideColumn = Utils.LangValue(lang, "kFRMInsertColumn_HideColumn");
            
            return packet;
        }

        /// <summary>
        /// Returns the eight localized view names in a fixed order, shown by the inline names;
        /// callers depend on that order.
        /// </summary>
        public static string[] ViewNames(Lang lang)
        {
            var viewNames = new [] {
                Utils.LangValue(lang, "kView_Gantt_Chart"),  // ganttChart
                Utils.LangValue(lang, "kView_Tracking_Gantt"),  // trackingGantt
                Utils.LangValue(lang, "kView_Resource_Sheet"),  // resourceSheet
                Utils.LangValue(lang, "kView_Resource_Graph"),  // resourceGraph
                Utils.LangValue(lang, "kView_Network_Diagram"),  // networkDiagram
                Utils.LangValue(lang, "kView_Calendar"),  // calendar
                Utils.LangValue(lang, "kView_Task_Usage"),  // taskUsage
                Utils.LangValue(lang, "kView_Resource_Usage")  // resourceUsage
            };
            return viewNames;
        }

        /// <summary>
        /// Get whether a menu items script config value is present and set to true or false and output the 
        /// correct CSS class for showing or hiding the item
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_pkey"></param>
        /// <returns>returns either string empty or "hidden_" string</returns>
        public static string isHidden(string _key, string _pkey)
        {
            //true = show, false = hide
            var sShow = System.Configuration.ConfigurationManager.AppSettings[_key];
            // A missing setting means shown. The parent key is consulted only when the item's own
            // key is present and not "false". For example, kA="true" with parent kB="false" gives
            // "hidden_", while a missing kA gives "" whatever kB holds.
            if (sShow == null) return "";
            if (sShow.ToLower() == "false") return "hidden_";
            if (_pkey != null)
            {
                sShow = System.Configuration.ConfigurationManager.AppSettings[_pkey];
                if (sShow != null && sShow.ToLower() == "false") return "hidden_";
            }
            return "";
        }

        public static string GetState(string _key)
        {
            //true = show, false = hide
            var sShow = System.Configuration.ConfigurationManager.AppSettings[_key];
            if (sShow == null) return null;
            if (sShow.ToLower() == "false") return "0";
            // The literal text "null" is returned, not a null reference, so the client can tell a
            // present setting from a missing one.
            return "null";
        }

        [WebMethod]
        public static string ShortLanguage()
        {
            var lang = Utils.LoadLanguage();
            return lang.ShortLanguage.ToUpper();
        }

        [WebMethod]
        public static bool IsAuthCloud(string cloud)
        {
            return Views.IsAuthCloud(cloud);
        }

        [WebMethod]
        public static string IsOneDriveBusinessSharedLink()
        {
            return Views.IsOneDriveBusinessSharedLink();
        }

        /// <summary>
        /// Page_Load also calls this directly during the Google Drive flow, so it runs inside a
        /// full page request as well as from script.
        /// </summary>
        [WebMethod]
        public static SuccessPacket OpenCloudDocument(string cloud, string fileId)
        {
            return Velvario.Web.Views.OpenCloudDocument(cloud, fileId);
        }

        /// <summary>
        /// Without the WebMethod attribute this is callable only from server code, not as a page
        /// method from the client.
        /// </summary>
        public static bool OpenForCompare(System.IO.Stream fileStream, string fileName)
        {
            return Velvario.Web.Views.OpenForCompare(fileStream, fileName);
        }

        [WebMethod]
        [Obsolete("This method is based on the old SharePoint model. The one in CloudStorage_PCL library is used instead and it requires no special treatment for SharePoint")]
        public static SuccessPacket OpenSharepointDocument(string fileId)
        {
            return Velvario.Web.Views.OpenSharepointDocument(fileId);
        }

        [WebMethod]
        public static bool SharepointAuth(string username, string password)
        {
            return Velvario.Web.Views.SharepointAuth(username, password);
        }

        [WebMethod]
        public static string IsAuthSharepoint()
        {
            return Views.IsAuthSharepoint();
        }

        [WebMethod]
        public static string SetSharepointUrlAndAction(string url, string action)
        {
            return Views.SetSharepointUrlAndAction(url, action);
        }

        [WebMethod]
        public static bool IsAuthProjectOnline()
        {
            return Velvario.Web.Views.IsAuthProjectOnline();
        }

        [WebMethod]

        public static List<CloudItem> ListFilesInFolder(string cloud, string folderId,
            string[] extensions)
        {
            return Velvario.Web.Views.ListFilesInFolder(cloud, folderId, extensions);
        }

        [WebMethod]
        public static SuccessPacket CanQuickSave()
        {
            return Velvario.Web.Views.CanQuickSave();
        }

        [WebMethod]
        public static SaveCloudFilePacket QuickSaveDoc()
        {
            return Velvario.Web.Views.QuickSaveDoc();
        }

        [WebMethod]
        public static SaveCloudFilePacket SaveCloudOverwriteDocument(string cloud, string name, string fileId, string saveType)
        {
            return Velvario.Web.Views.SaveCloudOverwriteDocument(cloud, name, fileId, saveType);
        }

        [WebMethod]
        [Obsolete("This method is based on the old SharePoint model. The one in CloudStorage_PCL library is used instead and it requires no special treatment for SharePoint")]
        public static SaveCloudFilePacket SaveSharepointDocument(string name, string saveType, string fileId = null, bool fromQuickSave = false)
        {
            return Velvario.Web.Views.SaveSharepointDocument(name, saveType, fileId, fromQuickSave);
        }

        [WebMethod]
        public static string UpdateMessage()
        {
            return Velvario.Web.Views.UpdateMessage();
        }
        [WebMethod]
        public static OneDriveChooseAccountPacket OneDriveChooseAccount()
        {
            return Velvario.Web.Views.OneDriveChooseAccount();
        }
        [WebMethod]
        public static string SetOneDriveAccountType(string accountType, string action)
        {
            return Velvario.Web.Views.SetOneDriveAccountType(accountType, action);
        }

        #region File Sharing
        [WebMethod]
        public static string ShareLink()
        {
            return Views.ShareLink();
        }

        [WebMethod]
        public static string EmailLink()
        {
            return Views.EmailLink();
        }

        [WebMethod]
        public static Velvario.Web.AJAX.EmailChangesSummaryPacket EmailChangesSummaryDialog()
        {
            return Velvario.Web.Views.EmailChangesSummaryDialog();
        }

        [WebMethod]
        public static bool SendEmailChangesSummary(string content, string recipients)
        {
            return Velvario.Web.Views.SendEmailChangesSummary(content, recipients);
        }

        [WebMethod]
        public static void DiscardEmailChangesSummary()
        {
            Velvario.Web.Views.DiscardEmailChangesSummary();
        }
        #endregion
        #endregion
    }
}
