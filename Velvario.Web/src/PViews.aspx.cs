/*
 * Serves the project viewer page and its AJAX web methods. Page_Load first finishes cloud sign-in
 * flows: a Google Drive picker return, a pending picker open and an OAuth code redemption. It then
 * decides which project file to open from the query string or session, and fills the header
 * labels. Most static WebMethods reload the language and the working file through Utils on each
 * call, then change or render one view. Requests pass state to each other through session keys
 * such as isSwitchFilter, isInEditMode, OutlineLevel, cloudSource and the stored cloud consumers,
 * so call order matters: FilterBy or ApplyInteractiveFilterValues set the filter that a later
 * SwitchUpperView keeps and renders. Views and filters are addressed by English names that
 * GetViewNameByEnglishName and GetFilterByEnglishName turn into the file's localized ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using DotNetOpenAuth.Messaging;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Utils = Velvario.Web.Utils;
using Velvario.Web.AJAX;
using System.Web.UI.WebControls;
using Velvario.MPPPCL.Report;

namespace Velvario.Web
{
    public partial class PViews : System.Web.UI.Page
    {
        /// <summary>
        /// Language that Page_Load gets from Utils.LoadLanguage; LoadLabels uses it for every label
        /// text.
        /// </summary>
        protected Lang lang;
        /// <summary>
        /// Working file fetched at the end of Page_Load's try block; null when there is none, and
        /// LoadLabels then blanks the title and duration labels.
        /// </summary>
        protected MPPFile mppFile;
        /// <summary>
        /// Theme name chosen on each load from the user agent; it stays iOS_theme unless an
        /// Android, Windows or IEMobile marker is found.
        /// </summary>
        protected String osTheme;
        /// <summary>
        /// Turns off caching before base initialization: no-cache, no-store and an expiry at
        /// DateTime.MinValue, a moment long past, so browsers and proxies fetch the page again on
        /// every visit.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
            Response.Cache.SetExpires(DateTime.MinValue);
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }

        /// <summary>
        /// Runs in stages, and several of them can end the request with a redirect: picker return,
        /// pending picker open, OAuth code redemption, then theme, file resolution, view setup and
        /// labels. The session writes at the very end run whether or not the try block failed,
        /// unless the license redirect fired.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
           

            // A 'state' value can be the picker's JSON or a plain OAuth state. A failed parse only
            // clears deserailized, so the request falls through, and the code-redemption stage can
            // then read the same value as a cloud type.
            if (Request["state"] != null)
            {
                // Google drive picker return (See GDPViews.aspx.js for more detail)
                var serializer = new JavaScriptSerializer();
                var deserailized = true;
                Dictionary<string, object> fileData = null;
                
                try
                {
                    // JavaScriptSerializer turns a JSON object into Dictionary<string, object> and
                    // a JSON array into object[], which the casts below rely on.
                    fileData = (Dictionary<string, object>)serializer.DeserializeObject(Request["state"]);
                }
                catch (Exception)
                {
                   deserailized = false; 
                }

                // The parsed state must contain an 'action' entry. For 'open' it must also hold
                // 'ids', an array whose first element is a string id. Only that first id is kept,
                // so a pick of several files opens one.
                if (deserailized && fileData["action"].ToString() == "open")
                {
                    var ids = (object[])fileData["ids"];
                    var fileId = (string)ids[0];
                    Session["openGoogleDriveFileId"] = fileId;

                    // Redirecting to the bare path drops the picker's query string; the next GET
                    // then finds openGoogleDriveFileId in session and takes the branch below.
                    Response.Redirect(Request.Path);
                    Response.End();
                    return;
                }
            }
            // Needs Session googledriveConsumer from earlier in the session, because its config
            // supplies the endpoints, the app key and the secret used to build the client.
            if (Session["openGoogleDriveFileId"] != null)
            {
                // First time loading this page after google drive picker return

                // re-create the Google Drive Client
                var googledriveConsumer = Session["googledriveConsumer"] as DorvaTix.CloudStorageConsumer;
                // The OAuth 2.0 client is rebuilt on every request from the consumer's stored
                // config; only the consumer object is kept in session.
                var client = new DotNetOpenAuth.OAuth2.WebServerClient(new DotNetOpenAuth.OAuth2.AuthorizationServerDescription
                {
                    AuthorizationEndpoint = new Uri(googledriveConsumer.config.authorizeUri),
                    TokenEndpoint = new Uri(googledriveConsumer.config.tokenUri),
                    ProtocolVersion = DotNetOpenAuth.OAuth2.ProtocolVersion.V20,
                },
                googledriveConsumer.config.appKey,
                googledriveConsumer.config.appSecret);

                // This is a workaround for a known DotNetOpenAuth issue
                client.ClientCredentialApplicator = DotNetOpenAuth.OAuth2.ClientCredentialApplicator.PostParameter(googledriveConsumer.config.appSecret);
                
                // This is called in the context of the OAuth callback
                var authState = client.ProcessUserAuthorization();
                // ProcessUserAuthorization gives null when this request carries no authorization
                // response. On the first pass the user is therefore sent to the authorization
                // endpoint. On the return pass, with the response present and the file id still in
                // session, the else branch runs.
                if (authState == null)
                {
                    // there's been no authentication. kick the user to the endpoint...
                    string[] scopesArray = null;
                    if(googledriveConsumer.config.scope != null)
                    {
                        // Scopes may be separated by '+' or ';', so "a+b;c" gives three scopes. A
                        // null scope passes null scopes to the request.
                        scopesArray = googledriveConsumer.config.scope.Split('+', ';');
                    }

                    // The callback URL is the current URL minus any oauth_ or action arguments, so
                    // the return lands here without the picker's leftovers.
                    var returnToUrl = MessagingUtilities.GetRequestUrlFromContext()
                        .StripQueryArgumentsWithPrefix("oauth_")
                        .StripQueryArgumentsWithPrefix("action");    // A param called "action" is also added by the file picker

                    var authorizationRequest = client.PrepareRequestUserAuthorization(scopesArray, returnToUrl);

                    // this does the redirection to front-side OAuth endpoint
                    authorizationRequest.Send();
                    
                } else
                {
                    // The token is kept on the session's consumer object. A null token sends the
                    // browser back, through an inline script, to Session url, the path this page
                    // recorded on an earlier load.
                    googledriveConsumer.token.access_token = authState.AccessToken;
                    if(googledriveConsumer.token.access_token == null)
                    {
                        Response.Write(@"<script>window.location.href = '" + Session["url"] + @"'</script>");
                        Response.Flush();
                        Response.End();
                        return;
                    }
                    // Opens the picked file and then clears the id, so later loads of the page
                    // skip this stage.
                    OpenCloudDocument("googledrive", (string)Session["openGoogleDriveFileId"]);
                    Session["openGoogleDriveFileId"] = null;
                }
            }

            // An OAuth 'code' parameter is redeemed for a token. The cloud type comes from Session
            // postedCloudType, else from Session cloudSource (set by the file-resolution stage of
            // an earlier load), else from the 'state' parameter. With none of these the code is
            // ignored.
            if (Request["code"] != null)
            {
                var cloudType = (Session["postedCloudType"] != null) ? Session["postedCloudType"].ToString()
                    : (Session["cloudSource"] != null) ? Session["cloudSource"].ToString() : Request["state"];
                if (cloudType != null)
                {
                    var code = Request["code"];
                    // The redirect URI is the request URL without its query, and the same value
                    // goes to the token exchange and to the redirect. OAuth 2.0 requires the token
                    // request's redirect_uri to match the authorization request's, and the
                    // redirect also clears the code from the address bar.
                    var redirect_uri = Request.Url.GetLeftPart(UriPartial.Path);

                    switch (cloudType.ToLower())
                    {
                        // Matching uses the lower-cased type, so "OneDrive" and "onedrive" both
                        // land here. The consumer is Session CurrentOneDriveConsumer when set,
                        // otherwise onedrivebusinessConsumer.
                        case "onedrive":
                            // coming from position saying "Connect to Onedrive"
                            var onedriveConsumer = (DorvaTix.CloudStorageConsumer)(HttpContext.Current.Session["CurrentOneDriveConsumer"] ?? HttpContext.Current.Session["onedrivebusinessConsumer"]);
                            onedriveConsumer.RedeemCodeForAccessToken(code, redirect_uri);
                            Response.Redirect(redirect_uri);

                            break;
                        // SharePoint redemption also needs the site URL. The file-resolution stage
                        // stores it in Session SharepointURL when a SharePoint path is opened, and
                        // the key must exist for the ToString call.
                        case "sharepoint":
                            // coming from position saying "Connect to Sharepoint"
                            var sharepointConsumer = (DorvaTix.SharepointConsumer)HttpContext.Current.Session["sharepointConsumer"];
                            var sharepointUrl = HttpContext.Current.Session["SharepointURL"].ToString();
                            sharepointConsumer.RedeemCodeForAccessToken(code, redirect_uri, sharepointUrl);
                            Response.Redirect(redirect_uri);

                            break;
                        default:
                            // Other types find their consumer by a naming rule: the lower-cased
                            // type plus "Consumer", so "Box" gives "boxConsumer". With no such
                            // consumer nothing is redeemed, no redirect happens and the page loads
                            // as usual.
                            var cloudConsumer = Session[cloudType.ToLower() + "Consumer"] as DorvaTix.CloudStorageConsumer;
                            if (cloudConsumer == null) break;
                            cloudConsumer.RedeemCodeForAccessToken(code, redirect_uri);
                            Response.Redirect(redirect_uri);

                            break;
                    }
                }
            }
            

            // Remembered so the Google Drive token-failure branch can send the browser back to
            // this page.
            Session["url"] = Request.Path;

            // Select the OS theme
            osTheme = "iOS_theme";
            // Android is tested first, so a user agent that names both Android and Windows gets
            // android_theme.
            if (Request.UserAgent.IndexOf("Android") > -1)
            {
                osTheme = "android_theme";
            }
            else if (Request.UserAgent.IndexOf("Windows") > -1 || Request.UserAgent.IndexOf("IEMobile") > -1)
            {
                osTheme = "windows_theme";
            }

            var language = new Lang();
            // The date format saved to session at the end is always "d", the .NET short date
            // pattern.
            var mppDateFormat = "d";
            var languageName = "en";
            
            // The file comes from the mppfile query parameter, else from Session pinfile, else
            // from an empty string, which skips opening below.
            String path = Request["mppfile"] != null ? Request["mppfile"] : (String)Session["pinfile"];
            if (path == null) path = string.Empty;            
            String pass = Request["pass"] != null ? Request["pass"] : "";
            var cloudsource = "";
            if (path.IndexOf("://", StringComparison.Ordinal) != -1) // just in case they try to enter it manually
            {
                var cloud = path.Substring(0, path.IndexOf("://", StringComparison.Ordinal));
                DorvaTix.CloudStorageConsumer cloudStorageConsumer = null;
                switch(cloud)
                {
                    case "GoogleDrive":
                        cloudStorageConsumer = new DorvaTix.GoogleDriveConsumer();
                        break;
                    case "OneDrive":
                        cloudStorageConsumer = new DorvaTix.OneDriveConsumer();
                        break;
                    case "Box":
                        cloudStorageConsumer = new DorvaTix.BoxConsumer();
                        break;
                    case "Dropbox":
                        cloudStorageConsumer = new DorvaTix.DropboxConsumer();
                        break;
                    case "SharePoint":
                        cloudStorageConsumer = new DorvaTix.SharepointConsumer();
                        break;
                }
                if(cloudStorageConsumer != null)
                {
                    // Only recognized cloud paths are unescaped. Setting cloudsource stops the
                    // local open below, and the same value is stored in session for the
                    // code-redemption stage of a later request.
                    path = Uri.UnescapeDataString(path);
                    Session["cloudSource"] = cloudsource = cloud;
                    if (cloud.ToLower() != "sharepoint")
                    {
                        // Non-SharePoint clouds keep only the item's unique id in Session resid;
                        // this consumer instance is used only to parse the parameter.
                        Session["resid"] = cloudStorageConsumer.GetUniqueIdFromUrlParam(path);
                    }
                    else
                    {
                        // For SharePoint the path itself becomes the cloud item's Id, and the
                        // consumer's authorizeUri is stored as SharepointURL, the value SharePoint
                        // code redemption reads later.
                        Session["resid"] = path = cloudStorageConsumer.GetCloudItemFromParam(path).Id;
                        HttpContext.Current.Session["SharepointURL"] = cloudStorageConsumer.config.authorizeUri;
                    }
                }
            }
            try
            {
                // These session reads replace the defaults set above. With an empty session they
                // become null, and the null values are written back at the end of the method.
                languageName = (String)Session["languageName"];
                language = Session["language"] as Lang;
                // The page's lang field comes from Utils.LoadLanguage, separately from the session
                // 'language' read just above; the view-name strings below use the session one.
                this.lang = Utils.LoadLanguage();

                // Only local paths open here, because cloud paths go through the cloud flows
                // instead. Opening a local file also switches edit mode off.
                if (!string.IsNullOrEmpty(path) && string.IsNullOrEmpty(cloudsource))
                {
                    HttpContext.Current.Session["isInEditMode"] = false;
                        
                    // The password comes from the 'pass' parameter, or an empty string when it is
                    // absent.
                    var file = Utils.OpenMppFile(path, pass, language);
                    file.Path = path;
                    
                    var passSubProjects = new SortedList();
                    // Sub-project passwords come from every query key that starts with "passSub".
                    // For example ?passSub1=abc adds key passSub1 with value abc, and the sorted
                    // list orders them by key.
                    foreach (var pass2 in Request.QueryString.AllKeys)
                    {
                        if (pass2.StartsWith("passSub"))
                        {
                            passSubProjects.Add(pass2, Request.QueryString[pass2]);
                        }
                    }
                    Utils.OpenMPPSubprojects(passSubProjects);
                }

                // Localized names of the standard views are cached in session under fixed keys.
                Session["sGanttChart"] = Utils.LangValue(language, "kView_Gantt_Chart");
                Session["sTaskSheet"] = Utils.LangValue(language, "kView_Task_Sheet");
                Session["sCalendar"] = Utils.LangValue(language, "kView_Calendar");
                Session["sTaskUsage"] = Utils.LangValue(language, "kView_Task_Usage");
                Session["sResourceUsage"] = Utils.LangValue(language, "kView_Resource_Usage");
                Session["sResourceSheet"] = Utils.LangValue(language, "kView_Resource_Sheet");
                // The empty path and password form is the one the web methods below use to reach
                // the working file. The result may be null, and SetupViews and LoadLabels both
                // accept that.
                this.mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                // Adds the derived PTask and PDefault views before the labels are drawn, so later
                // view switches can find them by name.
                SetupViews(this.mppFile, lang);
                LoadLabels();
            }
            catch (Exception ex)
            {
                // A message containing ProblemWithLicense sends the user to the start page with
                // licenseexceeded=true. Any other error is kept in Session error and the page
                // still renders.
                if (ex.Message.IndexOf("ProblemWithLicense") != -1)
                {
                    Response.Redirect("default.aspx?licenseexceeded=true");
                    return;
                }
                Session["error"] = ex.Message;
            }

            // These writes also run after a caught error. Edit mode is reset to off on every full
            // page load, and GetTaskDetails reads it.
            Session["mppDateFormat"] = mppDateFormat;
            Session["languageName"] = languageName;
            Session["language"] = language;
            Session["showEditableFields"] = true;
            Session["isInEditMode"] = false;
        }

        /// <summary>
        /// Maps a fixed English filter name to the filter object in the working file whose name
        /// equals the localized text for that filter and whose item type matches. Six names stand
        /// for task filters and three for resource filters.
        /// </summary>
        public static Velvario.MPPPCL.Mpp.Filter GetFilterByEnglishName(string sFilterName)
        {
            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            // With no working file the result is null.
            if (file == null) return null;

            var allTasks = Utils.LangValue(lang, "kFRMFilter_Filters_AllTasks");
            var critical = Utils.LangValue(lang, "kFRMFilter_Filters_Critical");
            var milestones = Utils.LangValue(lang, "kFRMFilter_Filters_Milestones");
            var summary = Utils.LangValue(lang, "kFRMFilter_Filters_SummaryTasks");
            var rangeR = Utils.LangValue(lang, "kFRMFilter_Filters_ResourceRange");
            var rangeD = Utils.LangValue(lang, "kFRMFilter_Filters_DateRange");
            var overHours = Utils.LangValue(lang, "kFRMFilter_Filters_OverallocatedResources");
            var allRes = Utils.LangValue(lang, "kFRMFilter_Filters_AllResources");

            Filter allTasksF = null, criticalF = null, milestonesF = null, taskSummaryF = null, rangeRF = null,
                rangeDF = null, overHoursF = null, allResF = null;

            // Each filter is tested against the eight name and type pairs in turn, and continue
            // stops at the first match. When two filters share a name and type, the later one
            // stays in the slot.
            foreach (Filter fil in file.Filters)
            {
                if (fil.Name == allTasks && fil.Type == ClassType.Task)
                {
                    allTasksF = fil;
                    continue;
                }
                if (fil.Name == critical && fil.Type == ClassType.Task)
                {
                    criticalF = fil;
                    continue;
                }
                if (fil.Name == milestones && fil.Type == ClassType.Task)
                {
                    milestonesF = fil;
                    continue;
                }
                if (fil.Name == summary && fil.Type == ClassType.Task)
                {
                    taskSummaryF = fil;
                    continue;
                }
                if (fil.Name == rangeR && fil.Type == ClassType.Resource)
                {
                    rangeRF = fil;
                    continue;
                }
                if (fil.Name == overHours && fil.Type == ClassType.Resource)
                {
                    overHoursF = fil;
                    continue;
                }
                if (fil.Name == allRes && fil.Type == ClassType.Resource)
                {
                    allResF = fil;
                    continue;
                }
                if (fil.Name == rangeD && fil.Type == ClassType.Task)
                {
                    rangeDF = fil;
                    continue;
                }
            }
            // Side effect on the working file: an empty DefaultFilterName becomes "All Tasks", the
            // value SwitchUpperView compares filter names against.
            if (string.IsNullOrEmpty(file.DefaultFilterName)) file.DefaultFilterName = "All Tasks";
            switch (sFilterName)
            {
                case "All Tasks":
                    return allTasksF;
                case "Critical":
                    return criticalF;
                case "Milestones":
                    return milestonesF;
                case "Summary Tasks":
                    return taskSummaryF;
                case "Resource Range...":
                    return rangeRF;
                case "Date Range...":
                    return rangeDF;
                case "Overallocated Resources":
                    return overHoursF;
                case "All Resources":
                    return allResF;
                // Unknown names fall back to the All Tasks filter, which is null if the file has
                // no task filter under its localized name.
                default:
                    return allTasksF;
            }
        }
        /// <summary>
        /// Translates one of seven fixed English view names into the current language's view name,
        /// the key form that file.Views uses. Any other input, including a name that is already
        /// localized into a language other than English, returns the error text, and callers then
        /// use that text as the view name.
        /// </summary>
        public static string GetViewNameByEnglishName(string sView, Lang language)
        {
            switch (sView)
            {
                case "Calendar": return Utils.LangValue(language, "kView_Calendar");
                case "Gantt Chart": return Utils.LangValue(language, "kView_Gantt_Chart");
                case "PTask Sheet": return Utils.LangValue(language, "kView_PTask_Sheet");
                case "Task Usage": return Utils.LangValue(language, "kView_Task_Usage");
                case "Resource Usage": return Utils.LangValue(language, "kView_Resource_Usage");
                case "PDefault View": return Utils.LangValue(language, "kView_PDefault_View");
                case "Resource Sheet": return Utils.LangValue(language, "kView_Resource_Sheet");
                default:
                    return "Error: international view name not found";
            }
        }
        /// <summary>
        /// Adds two views to the file's own ones: a PTask sheet cloned from the Gantt chart, and a
        /// PDefault view cloned from the Task Sheet or, when that is missing, from the Gantt chart.
        /// It returns early when both already exist, so repeat calls on the same file do nothing.
        /// The Gantt chart view must exist under its localized name.
        /// </summary>
        public static void SetupViews(MPPFile mppFile, Lang lang)
        {
            if (mppFile == null) return;
            var gantViewName = Utils.LangValue(lang, "kView_Gantt_Chart");
            var taskSheetViewName = Utils.LangValue(lang, "kView_Task_Sheet");
            var pTask = Utils.LangValue(lang, "kView_PTask_Sheet");
            var pDefault = Utils.LangValue(lang, "kView_PDefault_View");

            if (mppFile.Views.ContainsKey(pTask) && mppFile.Views.ContainsKey(pDefault)) return;

            var datanull = mppFile.Views[gantViewName];
            // The clone gets the Gantt view's own task and resource lists assigned back, so both
            // views refer to the same list objects. Only the screen type, name, file and filter
            // differ.
            var pres = (ViewData)datanull.Clone();
            pres.ScreenType = ScreenTypes.PTasks;
            pres.AllTasks = datanull.AllTasks;
            pres.AllResources = datanull.AllResources;
            pres.Name = pTask;
            pres.mFile = mppFile;
            pres.Filter = GetFilterByEnglishName("All Tasks");
            pres.FilterName = Utils.LangValue(lang, "kFRMFilter_Filters_AllTasks");

            // Copies each task's Gantt style entry under the new view name, so the PTask sheet has
            // the same per-task formats. Tasks without a Gantt style get none.
            foreach (Task varT in pres.AllTasks)
            {
                var pre = (Format)varT.Styles[datanull.Name];
                if (pre != null)
                    varT.Styles.Add(pTask, pre);
            }
            mppFile.Views.Add(pres.Name, pres);
            ViewData database;
            try
            {
                // Falls back to the Gantt chart when the Task Sheet lookup gives null or throws.
                database = mppFile.Views[taskSheetViewName] ?? mppFile.Views[gantViewName];
            }
            catch
            {
                database = mppFile.Views[gantViewName];
            }
            pres = (ViewData)database.Clone();
            pres.ScreenType = ScreenTypes.PDefaultScreen;
            pres.AllTasks = database.AllTasks;
            pres.AllResources = database.AllResources;
            pres.Name = pDefault;
            pres.mFile = mppFile;
            // Both derived views start with the All Tasks filter and its localized name.
            pres.Filter = GetFilterByEnglishName("All Tasks");
            pres.FilterName = Utils.LangValue(lang, "kFRMFilter_Filters_AllTasks");
            mppFile.Views.Add(pres.Name, pres);
        }

        /// <summary>
        /// Fills the three header controls found by id. ProjectTitle and ProjectDurationInfo are
        /// blanked when no file is open. SelectLanguage always gets backtext and languagetext
        /// attributes, and gets visible text only when there is no file.
        /// </summary>
        public void LoadLabels()
        {
            var projectTitle = (this.FindControl("ProjectTitle") as Label);
            if (this.mppFile != null)
            {
                projectTitle.Text = mppFile.ProjectHeader.ProjectTab;
            }
            else
            {
                projectTitle.Text = "";
            }

            var selectLanguage = (this.FindControl("SelectLanguage") as HyperLink);
            selectLanguage.Attributes.Add("backtext", Utils.LangValue(lang, "PVP_Back"));
            selectLanguage.Attributes.Add("languagetext", Utils.LangValue(lang, "PVP_SelectLanguage"));

            if (this.mppFile == null)
            {
                selectLanguage.Text = Utils.LangValue(lang, "PVP_SelectLanguage");
            }
            var projectDurationInfo = this.FindControl("ProjectDurationInfo") as Label;
            if (this.mppFile != null)
            {
                Utils.LangValue(lang, "kTaskFieldColumn_Start");
                var start = Utils.LangValue(lang, "kTaskFieldColumn_Start");
                var finish = Utils.LangValue(lang, "kTaskFieldColumn_Finish");
                var duration = Utils.LangValue(lang, "kTaskFieldColumn_Duration");

                // Unique ID 0 is the project summary task; SwitchUpperView removes that same entry
                // when the summary is hidden, so its dates span the project. The text alternates
                // labels and values: start label, short start date, finish label, short finish
                // date, duration label, duration.
                var task = ((Task)mppFile.TasksUniqueIDs[0]);
                var startString = task.Start.ToShortDateString();
                var finishString = task.Finish.ToShortDateString();
                var durationString = task.Duration.ToString();
                projectDurationInfo.Text = start + " " + startString + " " + finish + " " + finishString + " " + duration + " " + durationString;
            }
            else
            {
                projectDurationInfo.Text = "";
            }
        }

        /// <summary>
        /// Activates a view and prepares its lists for the client. It picks the view's filter,
        /// resets filter and sort when asked, drops hidden external and summary tasks, then sorts
        /// and filters or highlights. Finally it builds the packet for the view's screen type.
        /// upperView and viewName arrive as English names and are localized first.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SwitchViewPacket SwitchUpperView(string upperView, string viewName, string pixelsPerRow, bool resetFilter)
        {
            var returnPacket = new SwitchViewPacket();

            // Parsed before the try block, so a non-numeric value throws out of the method instead
            // of coming back as an error packet.
            var pixRows = Int32.Parse(pixelsPerRow);

            try
            {
                var lang = Utils.LoadLanguage();
                upperView = GetViewNameByEnglishName(upperView, lang);
                viewName = GetViewNameByEnglishName(viewName, lang);

                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

                // With no working file an empty packet comes back, without the error flag set.
                if (file == null) return returnPacket;

                var view = file.Views[viewName];
                file.ActiveViewData = view;

                if (file.ActiveViewData == null)
                {
                    throw new Exception("The view name '" + viewName + "' does not exist in the file.");
                }
                // The screen type is captured before any filter or sort work; it chooses the
                // packet builder at the end.
                var screenTypeBefore = view.ScreenType;
                
                // FilterBy and ApplyInteractiveFilterValues set this flag to true. The unboxing
                // needs the key in session; if it is missing, the cast throws and the method
                // returns an error packet.
                var isSwitchFilter = (bool)System.Web.HttpContext.Current.Session["isSwitchFilter"];

                Filter eqfil = null;
                // Among filters of the view's item type: before any filter switch, the last one
                // named DefaultFilterName wins. After a switch, the first one named like the
                // view's FilterName wins and ends the loop. Until the loop ends, a view with no
                // filter gets the first same-type filter that has no rows, and its Highlight flag
                // comes from HighlightFilter.
                foreach (Filter fil in file.Filters)
                {
                    if (fil.Type == view.ItemsType)
                    {
                        if (!isSwitchFilter)
                        {
                            if (fil.Name == file.DefaultFilterName)
                            {
                                eqfil = fil;
                            }
                        }
                        if (isSwitchFilter)
                        {
                            if (fil.Name == view.FilterName)
                            {
                                eqfil = fil;
                                break;
                            }
                        }
                    }
                    if (view.Filter == null)
                    {
                        if ((fil.Type == view.ItemsType) && (fil.Rows.Count == 0))
                        {
                            view.Filter = fil;
                            view.Highlight = view.HighlightFilter;
                        }
                    }
                }
                // A matching filter replaces whatever the fallback picked, and FilterName is
                // synced with it.
                if (eqfil != null)
                {
                    view.Filter = eqfil;
                    view.FilterName = eqfil.Name;
                }

                var d = Utils.LangValue(lang, "kFRMFilter_Filters_DateRange");
                var r = Utils.LangValue(lang, "kFRMFilter_Filters_ResourceRange");

                // With resetFilter set, the Date Range filter reverts to All Tasks when viewName
                // equals "PTask Sheet". The Resource Range filter does the same when viewName
                // equals "Resource Usage".
                if ((viewName == "PTask Sheet" && resetFilter == true && view.FilterName == d) ||
                    (viewName == "Resource Usage" && resetFilter == true && view.FilterName == r))
                {
                    view.FilterName = Utils.LangValue(lang, "kFRMFilter_Filters_AllTasks");
                    view.Filter = GetFilterByEnglishName("All Tasks");
                }
                bool reset;
                // A full reset happens only when the lower view differs from the upper one and the
                // caller asked for a reset. Task views get All Tasks and SortByField index 4,
                // resource views get All Resources and index 7, both ascending.
                if ((upperView != viewName) && (resetFilter == true))
                {
                    reset = true;
                }
                else
                {
                    reset = false;
                }
                if (reset)
                {
                    if (view.ItemsType == ClassType.Task)
                    {
                        view.FilterName = Utils.LangValue(lang, "kFRMFilter_Filters_AllTasks");
                        view.Filter = GetFilterByEnglishName("All Tasks");
                        SortByField(4, 1, view.Name);
                    }
                    else
                    {
                        view.FilterName = Utils.LangValue(lang, "kFRMFilter_Filters_AllResources");
                        view.Filter = GetFilterByEnglishName("All Resources");
                        SortByField(7, 1, view.Name);
                    }
                }
                // The outline level returns to 0 on every switch. The page number resets to 1 only
                // when Session Pagination_Reset is true, and that key must exist for the unboxing.
                System.Web.HttpContext.Current.Session["OutlineLevel"] = 0;
                if ((bool)System.Web.HttpContext.Current.Session["Pagination_Reset"])
                {
                    System.Web.HttpContext.Current.Session["Pagination_CurrentPage"] = 1;
                }

                if (view.ItemsType == ClassType.Task)
                {
                    // Works on a clone of the file's task list, so removing hidden tasks leaves
                    // file.AllTasks intact.
                    var allTasksView = (ArrayList)file.AllTasks.Clone();
                    var externalTasksToBeRemoved = new ArrayList();
                    // External tasks are dropped when the header hides their kind: an external
                    // predecessor when predecessors are hidden, an external successor when
                    // successors are hidden.
                    if (!file.ProjectHeader.ShowExternalPredecessors || !file.ProjectHeader.ShowExternalSuccessors)
                    {
                        foreach (Task t in allTasksView)
                        {
                            if (t.ExternalTask.Bool)
                            {
                                if ((t.ExternalPredecessor && !file.ProjectHeader.ShowExternalPredecessors) ||
                                    (t.ExternalSuccessor && !file.ProjectHeader.ShowExternalSuccessors))
                                {
                                    externalTasksToBeRemoved.Add(t);
                                }
                            }
                        }
                    }

                    // External tasks with a negative VisibleID are dropped whatever the header
                    // flags say.
                    foreach (Task t in allTasksView)
                    {
                        if (t.ExternalTask.Bool && t.VisibleID < 0)
                        {
                            externalTasksToBeRemoved.Add(t);
                        }
                    }

                    if (externalTasksToBeRemoved.Count > 0)
                    {
                        foreach (Task t in externalTasksToBeRemoved)
                        {
                            allTasksView.Remove(t);
                        }
                    }

                    var allTasks = allTasksView;
                    
                    // The project summary, held under unique ID 0, is removed unless the header
                    // asks to show it.
                    if (!file.ProjectHeader.ShowProjectSummaryTask && file.TasksUniqueIDs.Contains(0))
                    {
                        var temp = (Task)file.TasksUniqueIDs[0];
                        allTasks.Remove(temp);
                    }

                    // AllTasks and the sort source get separate copies. The sorter then orders the
                    // view, and AllItemsSorted is copied again as the input for filtering.
                    view.AllTasks = (ArrayList)allTasks.Clone();
                    view.m_allTasksViewsSortFilter = (ArrayList)allTasks.Clone();
                    var sorter = new SortFunctions(view.ItemsType, file);
                    sorter.Sort(view);
                    allTasks = (ArrayList)view.AllItemsSorted.Clone();

                    // In highlight mode every task stays in m_allTasksViewsFilter, and matching
                    // tasks get the view name added to Highlighted. Otherwise the filtered subset
                    // becomes m_allTasksViewsFilter and those tasks have the view name removed
                    // from Highlighted. AllItems is the full sorted list in both cases.
                    if (view.Highlight)
                    {
                        var toHighlight = view.Filter.FilterList(allTasks, view.Highlight, view.Name);
                        view.m_allTasksViewsFilter = allTasks;
                        view.AllItems = allTasks;
                        foreach (Task task in toHighlight)
                        {
                            task.Highlighted.Add(view.Name);
                        }
                    }
                    else
                    {
                        view.m_allTasksViewsFilter = view.Filter.FilterList(allTasks, view.Highlight, view.Name);
                        view.AllItems = allTasks;
                        foreach (Task t in view.m_allTasksViewsFilter)
                        {
                            t.Highlighted.Remove(view.Name);
                        }
                    }
                    // The auto-filter list starts as a copy of whatever the filter step left.
                    view.m_allTasksViewsSortFilterAutoFilter = (ArrayList)view.m_allTasksViewsFilter.Clone();
                }
                else
                {
                    // Resource views follow the same pattern. In highlight mode AllResources keeps
                    // every sorted resource and matches are marked; otherwise AllResources becomes
                    // the filtered subset and the marks are cleared from it.
                    var sorter = new SortFunctions(view.ItemsType, file);
                    sorter.Sort(view);
                    var allResources = (ArrayList)view.AllItemsSorted.Clone();
                    ArrayList resources;

                    if (view.Highlight)
                    {
                        view.m_allResourcesViewsSortFilter = view.Filter.FilterList(allResources, view.Highlight, view.Name);
                        resources = view.m_allResourcesViewsSortFilter;
                        view.AllResources = allResources;
                        view.AllItems = allResources;
                        foreach (Resource res in resources)
                        {
                            res.Highlighted.Add(view.Name);
                        }
                    }
                    else
                    {
                        view.m_allResourcesViewsSortFilter = view.Filter.FilterList(allResources, view.Highlight, view.Name);
                        view.AllResources = view.m_allResourcesViewsSortFilter;
                        view.AllItems = allResources;

                        foreach (Resource res in view.AllResources)
                        {
                            res.Highlighted.Remove(view.Name);
                        }
                    }
                }
                if (view.ItemsType == ClassType.Resource)
                {
                    // Resource views call reprocessResourceData after their lists have been
                    // rebuilt.
                    file.reprocessResourceData();
                }

                // Each screen type has its own packet builder. The three task form types share
                // InitializeTaskForm, and the two resource form types share
                // InitializeResourceForms. Only the Gantt builder gets the row height. An unlisted
                // type throws and ends up as an error packet.
                switch(screenTypeBefore)
                {
                    case ScreenTypes.PDefaultScreen:
                        returnPacket = View.ViewManager.InitializePDefaultView(file, view, view.FilterName);
                        // The packet from the PDefault builder gets its viewType set here.
                        returnPacket.viewType = ScreenTypes.PDefaultScreen;
                        break;
                    case ScreenTypes.PTasks:
                        returnPacket = View.ViewManager.InitializePTaskSheet(file, view, view.FilterName);
                        break;
                    case ScreenTypes.GanttChart:
                        returnPacket = View.ViewManager.InitializePGanttChart(file, view, view.FilterName, pixRows);
                        break;
                    case ScreenTypes.PResourceList:
                        returnPacket = View.ViewManager.InitializePResourceSheet(file, view, view.FilterName);
                        break;
                    case ScreenTypes.NetworkDiagram:
                        returnPacket = View.ViewManager.InitializeNetworkDiagram(file, view, view.FilterName);
                        break;
                    case ScreenTypes.ResourceGraph:
                        returnPacket = View.ViewManager.InitializeResourceGraph(file, view, view.FilterName);
                        break;
                    case ScreenTypes.PResourceUsage:
                        returnPacket = View.ViewManager.InitializePResourceUsage(file, view, view.FilterName);
                        break;
                    case ScreenTypes.TaskUsage:
                        returnPacket = View.ViewManager.InitializeTaskUsage(file, view, view.FilterName);
                        break;
                    case ScreenTypes.Calendar:
                        returnPacket = View.ViewManager.InitializeCalendar(file, view, view.FilterName);
                        break;
                    case ScreenTypes.PTaskForm:
                        returnPacket = View.ViewManager.InitializeTaskForm(file, view, view.FilterName);
                        break;
                    case ScreenTypes.Task:
                        returnPacket = View.ViewManager.InitializeTaskForm(file, view, view.FilterName);
                        break;
                    case ScreenTypes.PTaskTask:
                        returnPacket = View.ViewManager.InitializeTaskForm(file, view, view.FilterName);
                        break;
                    case ScreenTypes.Resource:
                        returnPacket = View.ViewManager.InitializeResourceForms(file, view, view.FilterName);
                        break;
                    case ScreenTypes.ResourceSheet:
                        returnPacket = View.ViewManager.InitializeResourceForms(file, view, view.FilterName);
                        break;
                    default:
                        throw new Exception("View not implemented yet.");
                }
                
                // The working file's ID goes back with every successful packet.
                returnPacket.mppID = file.ID.ToString();
            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
            }
            return returnPacket;
        }

        /// <summary>
        /// Builds the details packet for one task from the localized Task Sheet view. Editing is
        /// offered only when the file is editable and Session isInEditMode is true. The per-field
        /// flags use the field ids that SetFieldValue accepts: 14 for the name, 94 for the notes,
        /// 32 for percent complete. Exceptions are not caught here.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SwitchViewPacket GetTaskDetails(int taskID, string viewName)
        {
            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            var sTaskUsage = Utils.LangValue(lang, "kView_Task_Sheet");
            var dbData = file.Views[sTaskUsage];
            var returnView = new View.TaskDetailsView(file, dbData, taskID);
            var pack = (TaskDetailsPacket)returnView.GetSwitchViewPacket();
            var inEditMode = (bool)System.Web.HttpContext.Current.Session["isInEditMode"];
            if (file.IsEditable && inEditMode == true)
            {
                pack.EditingAllowed = true;
                pack.TaskNameEditable = file.IsFieldEditable(14);
                pack.NotesEditable = file.IsFieldEditable(94);
                pack.PercentEditable = file.IsFieldEditable(32);
            }
            else
            {
                pack.EditingAllowed = false;
            }
            return pack;
        }

        /// <summary>
        /// Shows the outline down to a level. Collapsed tasks above the level are expanded,
        /// expanded tasks at exactly the level are collapsed, and deeper tasks keep their state.
        /// With level 2, a collapsed level-1 task opens and an expanded level-2 task closes. The
        /// level is also kept in Session OutlineLevel, which SwitchUpperView resets to 0.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SuccessPacket ShowOutlineLevel(int level)
        {
            var returnPacket = new SuccessPacket();
            try
            {
                var lang = Utils.LoadLanguage();
                HttpContext.Current.Session["OutlineLevel"] = level;
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                foreach (Task task in file.AllTasks)
                {
                    if (task.Collapsed && task.OutlineLevel < level)
                    {
                        task.Collapsed = false;
                    }
                    if ((!task.Collapsed) && (task.OutlineLevel == level))
                    {
                        task.Collapsed = true;
                    }
                }

            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
                return returnPacket;
            }
            return returnPacket;
        }
        [System.Web.Services.WebMethod()]
        public static SuccessPacket OpenUrl(string urlAddress)
        {
            // Handled entirely by the Views class.
            return Views.OpenUrl(urlAddress);
        }

        [System.Web.Services.WebMethod()]
        public static OpenFilePacket NewFile()
        {
            return View.ViewManager.OpenFile(String.Empty);
        }

        [System.Web.Services.WebMethod()]
        public static void CloseFile()
        {
            Views.CloseFile();
        }
        /// <summary>
        /// Switches the session language. When the code loads a language and a session exists, the
        /// Lang object goes into Session language and a language cookie is set. An unknown code
        /// changes nothing and still returns success.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SuccessPacket ChangeLanguageTo(String lang)
        {
            var returnPacket = new SuccessPacket();
            try
            {
                var language = Utils.LoadLanguage(lang);
                var response = HttpContext.Current.Response;
                if (language != null)
                {
                    var session = System.Web.HttpContext.Current.Session;
                    if (session != null)
                    {
                        session["language"] = language;
                        Utils.SetLanguageCookie(response, lang);
                    }                    
                }

            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
                return returnPacket;
            }
            return returnPacket;
        }

        /// <summary>
        /// Collects localized labels for the options dialog into one packet. The language loads
        /// outside the try, so only lookup errors are reported inside the packet.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static PVPOptionsDialogItems GetLanguageItems()
        {
            var data = new PVPOptionsDialogItems();
            var lang = Utils.LoadLanguage();
            try
            {
                data.Critical = Utils.LangValue(lang, "kFRMFilter_Filters_Critical");
                data.FilterFor = Utils.LangValue(lang, "kProject_Filter");
                data.FinishDate = Utils.LangValue(lang, "kFRMSort_ByFinish");
                data.ID = Utils.LangValue(lang, "kFRMFormViews_ListColumn_ID");
                data.Milestones = Utils.LangValue(lang, "kFRMFilter_Filters_Milestones");
                data.OutlineLevel = Utils.LangValue(lang, "kInsertColumn_OutlineLevel");
                data.OverallocatedResources = Utils.LangValue(lang, "kFRMFilter_Filters_OverallocatedResources");
                data.Resource = Utils.LangValue(lang, "kFRMRep_Resource");
                data.ResourceCost = Utils.LangValue(lang, "kFRMFormViews_MenuItem_ResourceCost");
                data.ResourceName = Utils.LangValue(lang, "kInsertColumn_ResourceNames");
                data.Sort = Utils.LangValue(lang, "kProject_Sort");
                data.SortBy = Utils.LangValue(lang, "kFRMSort_SortBy");
                data.StartDate = Utils.LangValue(lang, "kFRMSort_ByStart");
                data.Summary = Utils.LangValue(lang, "kFRMFilter_Filters_SummaryTasks");
                data.TaskName = Utils.LangValue(lang, "kTaskFieldColumn_Name");
                return data;
            }
            catch (Exception exc)
            {
                data.Error = true;
                data.ErrorMessage = exc.Message;
                return data;
            }
        }

        /// <summary>
        /// Localized labels for the zoom dialog. The three-month and two-week texts are built by
        /// prefixing a count, so "3 " comes before the custom-months label.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static PVPZoomToDialogItems GetLanguageItemsZoomToDialog()
        {
            var data = new PVPZoomToDialogItems();
            var lang = Utils.LoadLanguage();
            try
            {
                data.EntireProject = Utils.LangValue(lang, "kFRMZoom_Entire");
                data.OneMonth = Utils.LangValue(lang, "kFRMZoom_Month");
                data.OneWeek = Utils.LangValue(lang, "kFRMZoom_Week");
                data.OneYear = Utils.LangValue(lang, "kFRMZoom_Year");
                data.ThreeMonth = "3 " + Utils.LangValue(lang, "kFRMZoom_Custom_Months");
                data.TwoWeek = "2 " + Utils.LangValue(lang, "kFRMZoom_Custom_Weeks");
                return data;
            }
            catch (Exception exc)
            {
                data.Error = true;
                data.ErrorMessage = exc.Message;
                return data;
            }
        }

        /// <summary>
        /// Computes the pixel width the client should give a view's timeline, together with the
        /// timescale height. y is an extra GanttUnit.GetStep argument: -1 by default, 50 for usage
        /// views and 45 for the resource graph.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static ViewParametersPacket GetViewParameters(String viewname)
        {
            int y = -1;
            bool special = false;
            int width;
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                var vi = file.Views[viewname];
                var time_s = vi.Timescale;

                DateTime startD = file.ProjectHeader.StartDate;
                DateTime finishD = file.ProjectHeader.FinishDate;

                // Project start and finish are widened through Utils to the timescale's boundaries
                // before the span is measured.
                startD = Utils.CorrectStartDate(startD, vi.Timescale);
                finishD = Utils.CorrectFinishDate(finishD, vi.Timescale);
                if ((vi.ScreenType == ScreenTypes.TaskUsage) || (vi.ScreenType == ScreenTypes.PResourceUsage))
                {
                    y = 50;
                    special = true;
                }
                if (vi.ScreenType == ScreenTypes.ResourceGraph)
                {
                    y = 45;
                }
                var step = Velvario.Web.Print.Gantt_Chart.GanttUnit.GetStep(time_s.BottomTier.Units, time_s.Size, time_s.BottomTier.Count, time_s.BottomTier.Units == time_s.MiddleTier.Units && time_s.BottomTier.Count == time_s.MiddleTier.Count, 100, y);
                // The width is the span in days times the step, never below 1200. For example, 100
                // days at step 20 gives 2000, then 2300 after the extra 300 that non-usage views
                // get. 30 days at step 20 gives 600, which is raised to 1200 and then becomes
                // 1500.
                width = Math.Max(1200, Convert.ToInt32((finishD - startD).TotalDays * step));
                // Usage views instead use a fixed span times 50: 14 days gives 700 for task usage,
                // and 21 days gives 1050 for resource usage.
                if (special)
                {
                    if (vi.ScreenType == ScreenTypes.TaskUsage)
                    {
                        width = Convert.ToInt32(new TimeSpan(14, 0, 0, 0).TotalDays * y);
                    }
                    else
                    {
                        width = Convert.ToInt32(new TimeSpan(21, 0, 0, 0).TotalDays * y);
                    }
                }
                else
                {
                    width += 300;
                }

                var pack = new ViewParametersPacket { ViewName = viewname, Width = width, TimescaleHeight = vi.Timescale.Height };
                return pack;
            }
            catch (Exception exc)
            {
                var pack = new ViewParametersPacket();
                pack.Error = true;
                pack.ErrorMessage = exc.Message;
                return pack;
            }
        }

        /// <summary>
        /// Returns the localized timescale dialog labels together with the view's current tier
        /// settings. It also sends the project start date, the week start day and the header colour
        /// held in Session header_rgb.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static InitTimescaleDialog InitTimeScaleDialog(String viewName)
        {
            var outgoing = new InitTimescaleDialog();
            try
            {
                var Lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, Lang);
                var data = file.Views[viewName];
                outgoing.BottomTier = Utils.LangValue(Lang, "kFRMTimescale_Bottom_Tier");
                outgoing.BottomTierFormatting = Utils.LangValue(Lang, "kFRMTimescale_BottomTierForm");
                outgoing.Cancel = Utils.LangValue(Lang, "kCancel");
                outgoing.Count = Utils.LangValue(Lang, "kFRMTimescale_Count");
                outgoing.MiddleTier = Utils.LangValue(Lang, "kFRMTimescale_Middle_Tier");
                outgoing.MiddleTierFormatting = Utils.LangValue(Lang, "kFRMTimescale_MiddleTierForm");
                outgoing.TopTier = Utils.LangValue(Lang, "kFRMTimescale_Top_Tier");
                outgoing.TopTierFormatting = Utils.LangValue(Lang, "kFRMTimescale_TopTierForm");
                outgoing.Ok = Utils.LangValue(Lang, "kOK");
                outgoing.Preview = Utils.LangValue(Lang, "kFRMTimescale_Preview");
                outgoing.Show = Utils.LangValue(Lang, "kFRMTimescale_Show");
                outgoing.Size = Utils.LangValue(Lang, "kFRMTimescale_Size");
                outgoing.Timescale = Utils.LangValue(Lang, "kFormat_Timescale");
                outgoing.Units = Utils.LangValue(Lang, "kFRMTimescale_Units");
                outgoing.Hours = Utils.LangValue(Lang, "kFRMTimescale_Hours");
                outgoing.Days = Utils.LangValue(Lang, "kFRMTimescale_Days");
                outgoing.Weeks = Utils.LangValue(Lang, "kFRMTimescale_Weeks");
                outgoing.ThirdOfMonths = Utils.LangValue(Lang, "kFRMTimescale_Thirds_of_Months");
                outgoing.Months = Utils.LangValue(Lang, "kFRMTimescale_Months");
                outgoing.Quarter = Utils.LangValue(Lang, "kFRMTimescale_Quarters");
                outgoing.HalfYears = Utils.LangValue(Lang, "kFRMTimescale_Half_Years");
                outgoing.Years = Utils.LangValue(Lang, "kFRMTimescale_Years");
                outgoing.OneTier = Utils.LangValue(Lang, "kFRMTimescale_One_Tier");
                outgoing.TwoTier = Utils.LangValue(Lang, "kFRMTimescale_Two_Tiers");
                outgoing.ThreeTier = Utils.LangValue(Lang, "kFRMTimescale_Three_Tiers");
                outgoing.StartDate = file.ProjectHeader.StartDate.ToString();
                outgoing.WeekStartDay = file.ProjectHeader.WeekStartDay.ToString();
                outgoing.HeaderRGB = (String)HttpContext.Current.Session["header_rgb"];
                outgoing.ErrorTimescale = Utils.LangValue(Lang, "kFRMTimescale_ErrMsg");



                var timescale = data.Timescale;
                outgoing.NumberOfTiersValue = timescale.Show.ToString();
                outgoing.TimescaleSizeValue = timescale.Size.ToString();
                outgoing.TopTierUnitsCountValue = timescale.TopTier.Count.ToString();
                // Units are sent as the enum value minus one, so enum value 3 goes out as "2".
                // Counts, size and tier count go out unchanged.
                outgoing.TopTierUnitsValue = ((int)timescale.TopTier.Units - 1).ToString();
                outgoing.MiddleTierUnitsCountValue = timescale.MiddleTier.Count.ToString();
                outgoing.MiddleTierUnitsValue = ((int)timescale.MiddleTier.Units - 1).ToString();
                outgoing.BottomTierUnitsCountValue = timescale.BottomTier.Count.ToString();
                outgoing.BottomTierUnitsValue = ((int)timescale.BottomTier.Units - 1).ToString();

                return outgoing;
            }
            catch (Exception exc)
            {
                outgoing.Error = true;
                outgoing.ErrorMessage = exc.Message;
                return outgoing;
            }
        }
        /// <summary>
        /// Writes the dialog's tier settings into the named view's timescale. The units arrive as
        /// raw UnitsTypes values and are cast directly. Show and HeightRows both take the tier
        /// count.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SuccessPacket UpdateTimescaleValues(int tiers, int size, int middleUnits, int middleUnitsCount,
            int bottomUnits, int bottomUnitsCount, int topUnits, int topUnitsCount, String viewName)
        {
            var returnPacket = new SuccessPacket();
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                var data = file.Views[viewName];
                var timescale = data.Timescale;

                timescale.Show = tiers;
                timescale.HeightRows = tiers;
                timescale.Size = size;
                timescale.BottomTier.Units = (UnitsTypes)bottomUnits;
                timescale.BottomTier.Count = bottomUnitsCount;
                timescale.MiddleTier.Units = (UnitsTypes)middleUnits;
                timescale.MiddleTier.Count = middleUnitsCount;
                timescale.TopTier.Units = (UnitsTypes)topUnits;
                timescale.TopTier.Count = topUnitsCount;
                // Repair runs once all three tiers are set, before the timescale is assigned back
                // to the view.
                timescale.Repair();
                data.Timescale = timescale;
            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
                return returnPacket;
            }
            return returnPacket;
        }

        /// <summary>
        /// Builds the HTML for the dependency links of a Gantt view. It creates one GanttLocation
        /// per visible task, placed in pixels from the corrected project start, and hands them with
        /// the tasks to Utils.HtmlForGanttLinks. Any error inside the try gives an empty string.
        /// Errors before it, such as a non-numeric pixelsPerRow, reach the caller.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static String GetLinks(String viewname, String pixelsPerRow)
        {
            String sReturn = "";
            var pixRows = Int32.Parse(pixelsPerRow);
            var strbufResult = new StringBuilder();
            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            var vi = file.Views[viewname];
            var time_s = vi.Timescale;

            var step = Velvario.Web.Print.Gantt_Chart.GanttUnit.GetStep(time_s.BottomTier.Units, time_s.Size, time_s.BottomTier.Count, time_s.BottomTier.Units == time_s.MiddleTier.Units && time_s.BottomTier.Count == time_s.MiddleTier.Count, 100);
            // minStep is the smaller of the step and the bottom tier's unit size. The flag passed
            // to both calls is true when the bottom and middle tiers have the same units and
            // count.
            var minStep = Math.Min(step, Velvario.Web.Print.Gantt_Chart.GanttUnit.GetUnitSize(time_s.BottomTier.Units, time_s.Size, time_s.BottomTier.Units == time_s.MiddleTier.Units && time_s.BottomTier.Count == time_s.MiddleTier.Count, 100));

            var startD = Utils.CorrectStartDate(file.ProjectHeader.StartDate, vi.Timescale);
            int level = 1;
            int count = 55;
            var zeroDate = file.ProjectHeader.StartDate;

            // Only the tasks Utils counts as visible in this view get locations, and the array is
            // sized to match.
            var visibleTasks = Utils.GetVisibleTasksForView(vi);

            try
            {
                var VIEW_ITEMS = new ArrayList();
                Utils.GanttLocation[] m_GanttLocations = new Utils.GanttLocation[visibleTasks.Count];
                int m_iGLI = 0;
                int i; // line index
                DateTime minD, maxD, s, f;

                // The task date range from Utils is computed and trimmed to midnight, but minD is
                // then replaced by the corrected project start. That start becomes the x origin
                // for every location, with minStep as the pixels-per-day step.
                var ppd = Utils.PixelsPerDay(vi);
                Utils.GetStartAndFinishDatesForTasksInView(out minD, out maxD, vi, vi.Timescale, ppd);
                Utils.SetTime000(ref minD);
                Utils.SetTime000(ref maxD);
                Utils.CorrectStartAndFinishDates(ref minD, ref maxD, vi.Timescale);

                step = Velvario.Web.Print.Gantt_Chart.GanttUnit.GetStep(time_s.BottomTier.Units, time_s.Size, time_s.BottomTier.Count, time_s.BottomTier.Units == time_s.MiddleTier.Units && time_s.BottomTier.Count == time_s.MiddleTier.Count, 100);
                minStep = Math.Min(step, Velvario.Web.Print.Gantt_Chart.GanttUnit.GetUnitSize(time_s.BottomTier.Units, time_s.Size, time_s.BottomTier.Units == time_s.MiddleTier.Units && time_s.BottomTier.Count == time_s.MiddleTier.Count, 100));

                startD = Utils.CorrectStartDate(file.ProjectHeader.StartDate, vi.Timescale);

                step = minStep;
                minD = startD;

                // Locations are built in task order. Each one gets the previous location, and the
                // first gets null.
                for (i = 0; i < visibleTasks.Count; i++)
                {
                    var line = i + 1;
                    var task = visibleTasks[i];
                    VIEW_ITEMS.Add(task);

                    // when 'Milestone' is true, 'Start' and 'Finish' are wrongly (MPP Format) considered to have a value
                    s = (DateTime)(task.Milestone.Bool ? task.Finish : task.Start);
                    f = (DateTime)task.Finish;
                    if (task.IsNull)
                    {
                        // Null tasks get a placeholder location from 0 to 1 built through the
                        // other constructor, so indexes stay aligned with VIEW_ITEMS.
                        m_GanttLocations[m_iGLI] = new Utils.GanttLocation(0, 1, line > 1 ? (m_GanttLocations[m_iGLI - 1]) : null, vi, task, true);
                    }
                    else
                        m_GanttLocations[m_iGLI] = new Utils.GanttLocation((long)Utils.GetPixels2(minD, step, s), (long)Utils.GetPixels2(minD, step, f), line > 1 ? (m_GanttLocations[m_iGLI - 1]) : null, vi, task, pixRows);
                    m_iGLI++;
                }

                var sb = new StringBuilder("");
                // Links are rendered for every view item, from index 0 to the count, into sb.
                Utils.HtmlForGanttLinks(file, VIEW_ITEMS, minD, maxD, m_GanttLocations, step, 0, VIEW_ITEMS.Count,
                    sb, 0, vi, 1, pixRows);
                sReturn = sb.ToString();
            }
            catch (Exception)
            {
            }
            return sReturn;
        }



        /// <summary>
        /// Returns one table row per view item, each holding a task bar image.
        /// DrawTaskbarHandler.ashx draws the image from the view name, task id, size, row layout,
        /// offset and file ID carried in its URL. Each row is as tall as the number of rows the
        /// task needs in this view.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static String GetTaskbars(String viewname, String pixelsPerRow)
        {
            var pixRows = Int32.Parse(pixelsPerRow);
            var sb = new StringBuilder();
            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            var vi = file.Views[viewname];
            var time_s = vi.Timescale;

            var step = Velvario.Web.Print.Gantt_Chart.GanttUnit.GetStep(time_s.BottomTier.Units, time_s.Size, time_s.BottomTier.Count, time_s.BottomTier.Units == time_s.MiddleTier.Units && time_s.BottomTier.Count == time_s.MiddleTier.Count, 100);
            var minStep = Math.Min(step, Velvario.Web.Print.Gantt_Chart.GanttUnit.GetUnitSize(time_s.BottomTier.Units, time_s.Size, time_s.BottomTier.Units == time_s.MiddleTier.Units && time_s.BottomTier.Count == time_s.MiddleTier.Count, 100));

            var startD = Utils.CorrectStartDate(file.ProjectHeader.StartDate, vi.Timescale);

            var start = file.ProjectHeader.StartDate;
            // bagDate is the project start with its hours removed (the minutes stay); it is the
            // origin for the handler's Offset parameter.
            var bagDate = new DateTime(start.AddHours(-1 * file.ProjectHeader.StartDate.Hour).Ticks);

            int horizo = 0, width = 0, StartHorizo = 0;
            String sHTML = "";
            int iRows = 1;
            int iHeight = pixRows - 1;
            int iRowHei = iRows * iHeight;
            var bStyle = 0;

            // Items come from Utils by view name, not from the visible-task list GetLinks uses.
            var VIEW_ITEMS = Utils.GetViewItems(vi.Name);

            foreach (Task ta in VIEW_ITEMS)
            {
                var task = ta;
                // Row height is rows times (pixelsPerRow - 1): with 21 pixels per row and a task
                // needing 2 rows, the row is 40 px high.
                iRows = Utils.NumberOfRowsForTaskForView(task, vi);
                iHeight = pixRows - 1;
                iRowHei = iRows * iHeight;

                // The row class idr plus UniqueID lets client script find a task's row. Hidden
                // tasks stay in the markup with display:none.
                sb.Append("<tr class='");
                sb.Append("idr");
                sb.Append(task.UniqueID);

                sb.Append(" GanttRow' ");
                sb.Append("style='height:");
                sb.Append(iRowHei);
                sb.Append("px ");
                if (task.IsHidden)
                {
                    sb.Append(";display:none");
                }
                sb.Append(" ' >"); //end of tr
                sb.Append("<td class='GanttRow' >");

                // Null tasks get a plain spacer image so the rows stay aligned with the grid.
                if (task == null || task.IsNull)
                {
                    sb.Append("<img class='GanttRow' src='Images/pix.gif' />");
                    sb.Append("</td></tr>");
                }
                else if (bStyle > 0)
                {
                    sHTML = "";
                    var bagDateminusprojectStartDate = bagDate.Subtract(startD);
                    StartHorizo = (int)(Math.Floor(bagDateminusprojectStartDate.TotalDays) * step) - 33;
                    StartHorizo += (int)(Math.Floor(task.Metrics.Start) * step);
                    width = (int)(Math.Ceiling(task.Metrics.Finish - task.Metrics.Start) * step) - 10;
                    if (bStyle == 2)
                    {
                        var def = (vi.GLayout.DateFormatType == 255) ? file.OptionsViewDate.Default : vi.GLayout.DateFormatType;
                        sHTML = (task.Finish).ToString(def);
                    }
                    if (bStyle >= 3) sHTML = task.ResourceNames.ToString();
                    if (bStyle != 2)
                    {
                        sb.Append("<img ");
                        sb.Append("src='");
                        sb.Append("Images/StandardBars/");
                        sb.Append(bStyle);
                        sb.Append("s.gif");
                        sb.Append("' ");
                        sb.Append("style='");
                        sb.Append("position:relative;");
                        sb.Append("left:");
                        sb.Append(StartHorizo);
                        sb.Append(";");
                        sb.Append("' ");
                        sb.Append(" />");
                    }
                    if (width <= 0)
                    {
                        width = 1;
                    }

                    sb.Append("<img ");
                    sb.Append("src='");
                    sb.Append("Images/StandardBars/");
                    sb.Append(bStyle);
                    sb.Append(".gif");
                    sb.Append("' ");
                    sb.Append("style='");
                    sb.Append("position:relative;");
                    sb.Append("left:");
                    sb.Append(StartHorizo);
                    sb.Append(";");
                    if (bStyle != 2)
                    {
                        sb.Append("width:");
                        sb.Append(width);
                        sb.Append(";");
                    }
                    sb.Append("height:" + (pixRows - 1) + "px;");
                    sb.Append("' ");
                    sb.Append("alt='");
                    sb.Append("task");
                    sb.Append(task.UniqueID);
                    sb.Append("' ");
                    sb.Append("title='");
                    sb.Append(" ");
                    sb.Append(HttpUtility.HtmlEncode(task.Name));
                    sb.Append("\n Start: ");
                    sb.Append((task.Start).ToString());
                    sb.Append(" Duration: ");
                    sb.Append((task.Duration).ToString());
                    sb.Append("\n Finish: ");
                    sb.Append((task.Finish).ToString());
                    sb.Append("' ");
                    sb.Append(" />");
                    if (bStyle != 2)
                    {
                        sb.Append("<img ");
                        sb.Append("src='");
                        sb.Append("Images/StandardBars/");
                        sb.Append(bStyle);
                        sb.Append("e.gif");
                        sb.Append("' ");
                        sb.Append("style='");
                        sb.Append("position:relative;");
                        sb.Append("left:");
                        sb.Append(StartHorizo);
                        sb.Append(";");
                        sb.Append("' ");
                        sb.Append(" />");
                    }
                    if (sHTML != string.Empty)
                    {
                        sb.Append("<span ");
                        sb.Append("style='");
                        sb.Append("position:relative;");
                        sb.Append("left:");
                        sb.Append(StartHorizo);
                        sb.Append(";");
                        sb.Append("top:-10px;");
                        sb.Append("font-weight:bold;");
                        sb.Append("'>");
                        sb.Append(sHTML);
                        sb.Append("</span>");
                    }
                    sb.Append("</td></tr>");
                }
                else
                {
                    // A 1x1 bitmap supplies the Graphics object that ComputeBarTextLength needs.
                    // The task's left and right text lengths are reset to -1 before the call, and
                    // both drawing objects are disposed right after it.
                    var earlier = new System.Drawing.Bitmap(1, 1);
                    var bitmapFX = System.Drawing.Graphics.FromImage(earlier);
                    task.LeftBarTextLength = task.RightBarTextLength = -1;
                    EltaVo.DrawTask.ComputeBarTextLength(task, file, bitmapFX, new System.Drawing.SizeF(step, vi.GLayout.BarHeight), file.OptionsViewDate.Default, vi.Name, true, lang, new System.Drawing.Point(100, 100), null);
                    bitmapFX.Dispose();
                    earlier.Dispose();
                    var from = (DateTime)task.Start;
                    var to = (DateTime)task.Finish;
                    // Applies only with RoundBars, a bottom tier of days or coarser, and distinct
                    // start and finish. A non-milestone or summary task is moved back to midnight
                    // when its start is at the default start time, or an hour earlier with the
                    // same minute. With an 8:00 default, a 7:00 or 8:00 start becomes 0:00.
                    if (vi.GLayout.RoundBars)
                    {
                        if (((int)vi.Timescale.BottomTier.Units >= (int)UnitsTypes.Days) && (from != to))
                        {
                            if ((!task.Milestone.Bool) || task.Summary.Bool)
                            {
                                if (from.Hour == file.DateTimeSettings.DefaultStartTimeAsDate.Hour || from.Hour == file.DateTimeSettings.DefaultStartTimeAsDate.Hour - 1)
                                {
                                    if (from.Minute == file.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                    {
                                        from = from.AddHours(-1 * from.Hour);
                                    }
                                }
                            }
                        }
                    }

                    // Milestones use the finish for both ends.
                    if (task.Milestone.Bool)
                    {
                        from = to;
                    }
                    // Widens the image to fit bar text. It reaches back (30 + left text length) /
                    // step days, but not before the project start, and forward (50 + right text
                    // length) / step days. With step 20 and a 70 px left text, from moves 5 days
                    // earlier.
                    from = from.AddDays(-(30 + (int)task.LeftBarTextLength) / step);
                    if (startD > from) from = startD;
                    to = to.AddDays((50 + (int)task.RightBarTextLength) / step);
                    // Pixel distance between the widened ends at this step.
                    width = Utils.GetDistanceInPixels(from, to, step);
                    {
                        // Adds one step per started week of the span, capped at 7, plus 1 pixel. A
                        // 20-day span gives 20 / 7 + 1 = 3 extra steps.
                        var kst = to - @from;
                        var t_i = kst.Days / 7 + 1;
                        if (t_i > 7)
                        {
                            t_i = 7;
                        }
                        width = Convert.ToInt32((width + (step * t_i)) + 1);
                    }
                    // StartHorizo is the CSS left shift, measured from the corrected project start
                    // and reduced by 7 px. horizo is the offset from bagDate that the handler
                    // receives.
                    StartHorizo = Utils.GetDistanceInPixels(startD, from, step) - 7;
                    horizo = (int)((from - bagDate).TotalDays * step);
                    sb.Append("<img ");
                    sb.Append("src='");
                    sb.Append("Handlers/DrawTaskbarHandler.ashx?ViewName=");
                    sb.Append(viewname);


                    sb.Append("&TaskId=");
                    sb.Append(task.UniqueID);
                    sb.Append("&Width=");
                    sb.Append(width);
                    sb.Append("&Height=");
                    sb.Append(iRowHei);
                    sb.Append("&Rows=");
                    sb.Append(iRows);
                    sb.Append("&RowHeight=");
                    sb.Append(iHeight);
                    sb.Append("&Offset=");
                    sb.Append(horizo);
                    sb.Append("&MPPID=");
                    sb.Append(file.ID.ToString());
                    sb.Append("' ");
                    sb.Append("style='");
                    sb.Append("position:relative;");
                    sb.Append("left:");
                    sb.Append(StartHorizo);
                    sb.Append("px' ");
                    sb.Append("alt='");
                    sb.Append("task");
                    sb.Append(task.UniqueID);
                    sb.Append("' ");
                    sb.Append("title='");
                    sb.Append(" ");

                    sb.Append(HttpUtility.HtmlEncode(task.Name));
                    sb.Append("\n Start: ");
                    sb.Append((task.Start).ToString());
                    sb.Append(" Duration: ");
                    sb.Append((task.Duration).ToString());
                    sb.Append("\n Finish: ");
                    sb.Append((task.Finish).ToString());

                    sb.Append("' ");
                    sb.Append("class='GanttRow' ");
                    sb.Append(" />");
                    sb.Append("</td></tr>");
                }
            }


            return sb.ToString();
        }

        [System.Web.Services.WebMethod()]
        public static TaskDependencyPacket GetTaskDependencyPackage()
        {
            return Views.GetTaskDependencyPackage();
        }

        /// <summary>
        /// Lists two-week period labels for the usage view navigator, ending with a "Next" item
        /// when the list is full. Without a pivot, periods start at the project start and no
        /// "Previous" item appears. With isNext, they start 14 days after the pivot, but no later
        /// than one day before the finish. With isPrevious, they start 70 days before the pivot,
        /// and "Previous" is added unless that start is at or before the project start.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static UsageViewItemsPacket GetUsageViewPeriods(string viewName, bool isNext, bool isPrevious, string pivot)
        {
            var outgoing = new UsageViewItemsPacket();
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                var startD = file.ProjectHeader.StartDate; // Just in case something goes wrong while calculating items, 
                var finishD = file.ProjectHeader.FinishDate; // these two dates becomes them.
                var minD = startD;
                var goPrevious = true;
                DateTime pivotDate;
                if (pivot != "")
                {
                    pivotDate = DateTime.Now;
                    // A pivot that does not parse leaves startD at the project start with
                    // goPrevious still true, so the list still begins with "Previous". When both
                    // isNext and isPrevious are set, isPrevious decides the start.
                    if (DateTime.TryParse(pivot, out pivotDate))
                    {
                        if (isNext)
                        {
                            startD = pivotDate.AddDays(2 * 7);
                            if (startD > finishD) startD = finishD.AddDays(-1);
                        }
                        if (isPrevious)
                        {
                            startD = pivotDate.AddDays(10 * -1 * 7);
                            if (startD <= minD)
                            {
                                goPrevious = false;
                            }
                        }
                    }
                }
                else goPrevious = false;
                // Items are added until the finish is passed or the count exceeds 4. With
                // "Previous" first that means four dates and then "Next"; without it, five dates
                // and then "Next". If the finish comes first, no "Next" is added.
                while (startD < finishD)
                {
                    if (goPrevious)
                    {
                        var item = new UsageViewItem { Period = "Previous" };
                        outgoing.Items.Add(item);
                        goPrevious = false;
                    }

                    if (outgoing.Items.Count > 4)
                    {
                        var item = new UsageViewItem { Period = "Next" };
                        outgoing.Items.Add(item);
                        break;
                    }
                    // Each label is the MPPDate text of its period start, formatted through the
                    // file.
                    var item0 = new UsageViewItem { Period = ((MPPDate)new MPPDate(file, startD)).ToString() };
                    startD = startD.AddDays(2 * 7);
                    outgoing.Items.Add(item0);
                }
            }
            catch (Exception exc)
            {
                outgoing.Error = true;
                outgoing.ErrorMessage = exc.Message;
                return outgoing;
            }
            return outgoing;
        }

        /// <summary>
        /// Parses the period as a date and builds a usage view starting there: resource usage or
        /// task usage, depending on the view's item type. The view name is used as given, without
        /// localization. A bad date or any other item type gives an "Invalid period" packet.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SwitchViewPacket SwitchToUsagePeriod(string viewName, string period)
        {
            var date = new DateTime();
            Velvario.Web.View.ISwitchView returnView = null;

            if (DateTime.TryParse(period, out date))
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                var view = file.Views[viewName];
                if (view.ItemsType == ClassType.Resource)
                {
                    returnView = new View.PResourceUsageView(date, file, view);
                }
                if (view.ItemsType == ClassType.Task)
                {
                    returnView = new View.TaskUsageView(date, file, view);
                }
            }
            if (returnView == null)
            {
                var packet = new SwitchViewPacket();
                packet.Error = true;
                packet.ErrorMessage = "Invalid period";
                return packet;
            }
            return returnView.GetSwitchViewPacket();
        }

        /// <summary>
        /// Builds the calendar view for the first day of the given month. An out-of-range month or
        /// year throws from the DateTime constructor straight to the caller.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SwitchViewPacket ChangeCalendarViewPeriod(int month, int year)
        {
            var period = new DateTime(year, month, 1);
            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            var sCalendar = GetViewNameByEnglishName("Calendar", lang);
            var view = file.Views[sCalendar];
            Velvario.Web.View.ISwitchView returnView = new View.CalendarView(period, file, view);
            return returnView.GetSwitchViewPacket();
        }

        /// <summary>
        /// Sets the view's first sort criterion. A client index from 0 to 8 maps to a fixed field
        /// code, and any other index throws and comes back as an error packet. The order is
        /// ascending only when isAscending is 1. viewName is expected in English and is localized
        /// here. Only Sort_Criteria_1 and its direction change.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SuccessPacket SortByField(int sortBy, int isAscending, string viewName)
        {
            var returnPacket = new SuccessPacket();
            bool ascending;
            if (isAscending == 1)
            {
                ascending = true;
            }
            else
            {
                ascending = false;
            }
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                viewName = GetViewNameByEnglishName(viewName, lang);
                var view = file.Views[viewName];
                switch (sortBy)
                {
                    case 0:
                        view.Sort_Criteria_1 = 35;
                        break;
                    case 1:
                        view.Sort_Criteria_1 = 36;
                        break;
                    case 2:
                        view.Sort_Criteria_1 = 25;
                        break;
                    case 3:
                        view.Sort_Criteria_1 = 5;
                        break;
                    case 4:
                        view.Sort_Criteria_1 = 23;
                        break;
                    case 5:
                        view.Sort_Criteria_1 = 1;
                        break;
                    case 6:
                        view.Sort_Criteria_1 = 12;
                        break;
                    case 7:
                        view.Sort_Criteria_1 = 0;
                        break;
                    case 8:
                        view.Sort_Criteria_1 = 14;
                        break;
                    default:
                        throw new Exception("Sort criteria not identified!!");
                }
                view.Sort_Criteria_1_Ascending = (bool)ascending;
            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
                return returnPacket;
            }
            return returnPacket;
        }

        /// <summary>
        /// Sets up to three sort criteria from column titles chosen in the sort dialog. A criterion
        /// can be the plain localized title or "Title (custom name)" for a named custom field; the
        /// latter is mapped back to its plain title. Each criterion stores the index of the
        /// matching column, or 65535 when empty, and keeps its old value when nothing matches.
        /// Directions are ascending only for the string "1".
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SuccessPacket SortByOptions(bool keepOutline, string isAscending1, string isAscending2,
            string isAscending3, string criteria1, string criteria2, string criteria3, String viewName)
        {
            var returnPacket = new SuccessPacket();

            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                viewName = GetViewNameByEnglishName(viewName, lang);

                var view = file.Views[viewName];
                var columnTitles = new ColumnTitles(lang);
                var list = new SortedList();
                var excludedTasksFields = new ArrayList();

                view.Sort.KeepOutlineStructure = keepOutline;

                if (isAscending1 == "1")
                {
                    view.Sort_Criteria_1_Ascending = true;
                }
                else
                {
                    view.Sort_Criteria_1_Ascending = false;
                }

                if (isAscending2 == "1")
                {
                    view.Sort_Criteria_2_Ascending = true;
                }
                else
                {
                    view.Sort_Criteria_2_Ascending = false;
                }
                if (isAscending3 == "1")
                {
                    view.Sort_Criteria_3_Ascending = true;
                }
                else
                {
                    view.Sort_Criteria_3_Ascending = false;
                }

                if (view.ItemsType == ClassType.Task)
                {
                    // Maps each named custom field's plain column title to "title (name)". A
                    // column titled Text1 with custom name Owner gives key Text1 and value "Text1
                    // (Owner)". SortedList.Add throws on a repeated title, which ends in an error
                    // packet.
                    foreach (int num in file.Task_Custom_Fields.Keys)
                    {
                        var name = ((CustomField)file.Task_Custom_Fields[num]).Name;
                        if (name != "" && ColumnTitles.TASK_COLUMNS_KEYS[num] != null)
                        {
                            var str3 = columnTitles.TASK_COLUMNS[num];
                            var str4 = str3 + " (" + name + ")";
                            list.Add(str3, str4);
                        }
                    }

                    view.Sort.KeepOutlineStructure = keepOutline;
                    // Task sorting also sets Session OutlineLevel to 999.
                    System.Web.HttpContext.Current.Session["OutlineLevel"] = 999;
                    // Scans every task column that has a key. A criterion takes the index of the
                    // last column whose title matches, so the index counts over all columns, keyed
                    // or not.
                    for (var i = 0; i < columnTitles.TASK_COLUMNS.Count; i++)
                    {
                        if (ColumnTitles.TASK_COLUMNS_KEYS[i] != null)
                        {
                            if (criteria1 == "")
                            {
                                view.Sort_Criteria_1 = 65535;
                            }
                            else if (((list.ContainsValue(criteria1) && columnTitles.TASK_COLUMNS[i] == ((string)list.GetKey(list.IndexOfValue(criteria1))).ToString()) || (!list.ContainsValue(criteria1) && columnTitles.TASK_COLUMNS[i] == criteria1)))
                            {
                                view.Sort_Criteria_1 = i;
                            }
                            if (criteria2 != "")
                            {
                                if (((list.ContainsValue(criteria2) && columnTitles.TASK_COLUMNS[i] == ((string)list.GetKey(list.IndexOfValue(criteria2))).ToString())) || (!list.ContainsValue(criteria2) && columnTitles.TASK_COLUMNS[i] == criteria2))
                                {
                                    view.Sort_Criteria_2 = i;
                                }
                            }
                            else
                            {
                                view.Sort_Criteria_2 = 65535;
                            }
                            if (criteria3 != "")
                            {
                                if (((list.ContainsValue(criteria3) && columnTitles.TASK_COLUMNS[i] == ((string)list.GetKey(list.IndexOfValue(criteria3))).ToString()) || (!list.ContainsValue(criteria3) && columnTitles.TASK_COLUMNS[i] == criteria3)))
                                {
                                    view.Sort_Criteria_3 = i;
                                }
                            }
                            else
                            {
                                view.Sort_Criteria_3 = 65535;
                            }
                        }
                    }
                }
                else
                {
                    // Resource views repeat the task logic against the resource column titles and
                    // leave OutlineLevel alone.
                    foreach (int num2 in file.Resource_Custom_Fields.Keys)
                    {
                        var name = ((CustomField)file.Resource_Custom_Fields[num2]).Name;
                        if (name != "" && ColumnTitles.RESOURCE_COLUMNS_KEYS[num2] != null)
                        {
                            var str5 = columnTitles.RESOURCE_COLUMNS[num2];
                            var str6 = str5 + " (" + name + ")";
                            list.Add(str5, str6);
                        }
                    }

                    for (var i = 0; i < columnTitles.RESOURCE_COLUMNS.Count; i++)
                    {
                        if (ColumnTitles.RESOURCE_COLUMNS_KEYS[i] != null)
                        {
                            if (criteria1 == "")
                            {
                                view.Sort_Criteria_1 = 65535;
                            }
                            else if ((list.ContainsValue(criteria1) && columnTitles.RESOURCE_COLUMNS[i] == ((string)list.GetKey(list.IndexOfValue(criteria1))).ToString()) || (!list.ContainsValue(criteria1) && columnTitles.RESOURCE_COLUMNS[i] == criteria1))
                            {
                                view.Sort_Criteria_1 = i;
                            }
                            if (criteria2 != "")
                            {
                                if ((list.ContainsValue(criteria2) && columnTitles.RESOURCE_COLUMNS[i] == ((string)list.GetKey(list.IndexOfValue(criteria2))).ToString()) || (!list.ContainsValue(criteria2) && columnTitles.RESOURCE_COLUMNS[i] == criteria2))
                                {
                                    view.Sort_Criteria_2 = i;
                                }
                            }
                            else
                            {
                                view.Sort_Criteria_2 = 65535;
                            }
                            if (criteria3 != "")
                            {
                                if ((list.ContainsValue(criteria3) && columnTitles.RESOURCE_COLUMNS[i] == ((string)list.GetKey(list.IndexOfValue(criteria3))).ToString()) || (!list.ContainsValue(criteria3) && columnTitles.RESOURCE_COLUMNS[i] == criteria3))
                                {
                                    view.Sort_Criteria_3 = i;
                                }
                            }
                            else
                            {
                                view.Sort_Criteria_3 = 65535;
                            }
                        }

                    }

                }
            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
                return returnPacket;
            }
            return returnPacket;
        }
        /// <summary>
        /// Applies a filter chosen by English name to a view. If the filter requests values, it
        /// returns the dialog description instead and leaves the view's filter as it is until
        /// ApplyInteractiveFilterValues. A filter of another item type is ignored, and the packet
        /// reports success with nothing changed.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static InitFilterPacket FilterBy(String viewName, String filterName)
        {
            var returnPacket = new InitFilterPacket();
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                viewName = GetViewNameByEnglishName(viewName, lang);
                var view = file.Views[viewName];
                Filter tmp_fil = null;
                tmp_fil = GetFilterByEnglishName(filterName);
                Filter fil = null;
                if (tmp_fil != null)
                {
                    if (tmp_fil.Type == view.ItemsType)
                    {
                        fil = tmp_fil;
                        // Set as soon as a matching filter is found, even before the dialog is
                        // answered; SwitchUpperView then keeps the view's own filter name.
                        System.Web.HttpContext.Current.Session["isSwitchFilter"] = true;
                    }
                }
                if (fil != null)
                {
                    if (!fil.RequestValues)
                    {
                        view.Filter = fil;
                        view.FilterName = fil.Name;
                    }
                    else
                    {
                        GetInterativeFiltersData(file, fil, returnPacket);
                    }
                }
            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
                return returnPacket;
            }
            return returnPacket;
        }
        /// <summary>
        /// Returns the string "true" when a file is open and editable, otherwise the localized
        /// kUpdate_Save_Msg text.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static String IsEditable()
        {
            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            if (file == null || file.IsEditable == false)
            {
                return lang.ValueForKey("kUpdate_Save_Msg");
            }
            return "true";
        }

        /// <summary>
        /// Finds the task by UniqueID with a linear scan. Only for an editable file does it write
        /// one of three fields; every other case returns false.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static bool SetFieldValue(string task_id, string field_id, string info)
        {
            // save changes to file data; true when the edit took
            try
            {
                var taskID = Int32.Parse(task_id);
                var fieldID = Int32.Parse(field_id);
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                var tasks = file.AllTasks;
                Task task = null;
                for (var i = 0; i < tasks.Count; i++)
                {
                    if (((Task)tasks[i]).UniqueID == taskID)
                    {
                        task = ((Task)tasks[i]);
                        break;
                    }
                }

                if (task != null && !task.IsNull)
                {
                    if (file.IsEditable)
                        switch (fieldID)
                        {
                            case 14:
                                task.Name = info;
                                return true;
                            // Percent input may carry a % sign, so "45%" becomes 45. Values
                            // outside 0 to 100, or text that is not a number, leave the task as it
                            // is and return false.
                            case 32:
                                info = info.Replace("%", "");
                                decimal value;
                                if (decimal.TryParse(info, out value))
                                {
                                    if (value >= 0 && value <= 100)
                                    {
                                        task.PercentComplete = new MPPPercent(file, value);
                                        return true;
                                    }
                                }
                                break;
                            // Notes are stored twice: as RTF built by the file, and as plain text.
                            case 94:
                                task.Notes = file.GetNotesRTF(info);
                                task.NotesText = info;
                                return true;
                            default: break;
                        }
                }
            }
            catch (Exception exc)
            {
                // Exceptions go on to the caller instead of turning into false.
                throw exc;
            }
            return false;
        }

        [System.Web.Services.WebMethod()]
        public static void UnlockFileForEditing()
        {
            // With edit mode off, GetTaskDetails stops offering edits.
            HttpContext.Current.Session["isInEditMode"] = false;
        }

        [System.Web.Services.WebMethod()]
        public static EmailChangesSummaryPacket EmailChangesSummaryDialog()
        {
            return Views.EmailChangesSummaryDialog();
        }

        [System.Web.Services.WebMethod()]
        public static bool SendEmailChangesSummary(string content, string recipients)
        {
            return Views.SendEmailChangesSummary(content, recipients);
        }

        [System.Web.Services.WebMethod()]
        public static void DiscardEmailChangesSummary()
        {
            Views.DiscardEmailChangesSummary();
        }

        #region FilterByValues

        /// <summary>
        /// Describes the input dialog for a filter that requests values. There is one entry per
        /// field-value operand, in row order, each with the control that suits its data type.
        /// UpdateInteractiveFilterValues walks the rows the same way, so the client's answers must
        /// come back in this order.
        /// </summary>
        private static void GetInterativeFiltersData(Velvario.MPPPCL.Mpp.MPPFile mFile, Velvario.MPPPCL.Mpp.Filter mFil, InitFilterPacket returnPacket)
        {
            returnPacket.HasDialog = true;
            String tmp_title = mFil.Name;
            returnPacket.FilterName = tmp_title;
            // The title drops a trailing "...", so "Date Range..." becomes "Date Range";
            // FilterName keeps the full name.
            if (tmp_title.Length > 3)
                if (tmp_title.Substring(tmp_title.Length - 3).Equals("..."))
                    tmp_title = tmp_title.Substring(0, tmp_title.Length - 3);
            returnPacket.Title = tmp_title;

            ArrayList filValues = new ArrayList();
            ArrayList sendRows = new ArrayList();
            int row_count = 0;
            // FilterRows gets one row number per collected value, counting only rows that have
            // field values: rows with two, zero and one values give 1, 1, 2. sendRows stays
            // parallel to filValues, so each value finds its row by index.
            foreach (Filter.Row fil_row in mFil.Rows)
            {
                bool first = true;
                foreach (FilterValue fil_val in fil_row.Values)
                {
                    if (fil_val.ValueType == FilterValue.ValueTypes.FieldValue)
                    {
                        filValues.Add(fil_val);
                        if (first)
                        {
                            row_count++;
                        }
                        returnPacket.FilterRows.Add(row_count);
                        sendRows.Add(fil_row);
                        first = false;
                    }
                }
            } // -> got all the values
            int it_index = 0;
            foreach (FilterValue fv_temp in filValues)
            {
                FilterDialogEntry new_entry = new FilterDialogEntry();
                new_entry.EntryMessage = fv_temp.Text;
                switch (fv_temp.DataType)
                {
                    // Boolean and text-list fields become combo boxes, filled by GetList from the
                    // field's MPPFields type.
                    case FilterValue.DataTypes.Bool:
                        {
                            Filter.Row fil_row = ((Filter.Row)sendRows[it_index]);
                            System.Type entriesType = Velvario.MPPPCL.Mpp.MPPFields.GetType(fil_row.FieldID, mFil.Type);
                            ArrayList lstcbo = new ArrayList();
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Strings;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Combo;

                            lstcbo = GetList(entriesType, fil_row.FieldID, mFil.Type, mFile);
                            new_entry.ComboEntries = lstcbo;
                            break;
                        }
                    case FilterValue.DataTypes.TextList:
                        {
                            Filter.Row fil_row = ((Filter.Row)sendRows[it_index]);
                            System.Type entriesType = Velvario.MPPPCL.Mpp.MPPFields.GetType(fil_row.FieldID, mFil.Type);
                            ArrayList lstcbo = new ArrayList();
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Strings;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Combo;

                            lstcbo = GetList(entriesType, fil_row.FieldID, mFil.Type, mFile);
                            new_entry.ComboEntries = lstcbo;
                            break;
                        }
                    case FilterValue.DataTypes.Percentage:
                        {
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Decimals;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Textbox;
                            break;
                        }
                    case FilterValue.DataTypes.Integer:
                        {
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Integers;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Textbox;
                            break;
                        }
                    case FilterValue.DataTypes.Unsigned16:
                        {
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Integers;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Textbox;
                            break;
                        }
                    case FilterValue.DataTypes.Unsigned32:
                        {
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Integers;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Textbox;
                            break;
                        }
                    // Null-typed values still add an entry, with only the message set.
                    case FilterValue.DataTypes.Null:
                        {
                            break;
                        }
                    case FilterValue.DataTypes.MPPDateFormated:
                        {
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Dates;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.DatetimePicker;
                            break;
                        }
                    case FilterValue.DataTypes.MPPDate:
                        {
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Dates;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.DatetimePicker;
                            break;
                        }
                    // Local text uses a combo box only when the field's type is MPPTextList;
                    // otherwise it uses a text box.
                    case FilterValue.DataTypes.LocalText:
                        {
                            Filter.Row fil_row = ((Filter.Row)sendRows[it_index]);
                            System.Type entriesType = Velvario.MPPPCL.Mpp.MPPFields.GetType(fil_row.FieldID, mFil.Type);
                            if (entriesType == typeof(Velvario.MPPPCL.Mpp.MPPTextList))
                            {
                                ArrayList lstcbo = new ArrayList();
                                new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Strings;
                                new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Combo;
                                

                                lstcbo = GetList(entriesType, fil_row.FieldID, mFil.Type, mFile);
                                new_entry.ComboEntries = lstcbo;
                                
                            }
                            else
                            {
                                new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Strings;
                                new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Textbox;
                            }
                            break;
                        }
                    default:
                        {
                            new_entry.EntryType = Velvario.Web.AJAX.FilterValueType.Strings;
                            new_entry.EntryControl = Velvario.Web.AJAX.FilterControlType.Textbox;
                            break;
                        }
                }
                // it_index advances for every value, so it keeps pointing at the matching row in
                // sendRows.
                it_index++;
                returnPacket.FiltersRequestValues.Add(new_entry);
            }
        }

        /// <summary>
        /// Writes the dialog answers into the filter's value operands. When all of them parse, the
        /// filter becomes the view's filter and isSwitchFilter is set. Values that did parse stay
        /// written into the filter even when another fails and an error packet comes back. Filters
        /// of another item type are skipped without an error.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SuccessPacket ApplyInteractiveFilterValues(System.Collections.ArrayList values, String viewName, String filterName)
        {
            var returnPacket = new SuccessPacket();
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                viewName = GetViewNameByEnglishName(viewName, lang);
                var view = file.Views[viewName];
                Filter tmp_fil = null;
                tmp_fil = GetFilterByEnglishName(filterName);
                Filter fil = null;
                if (tmp_fil != null)
                {
                    if (tmp_fil.Type == view.ItemsType)
                        fil = tmp_fil;
                }
                if (fil != null)
                {
                    bool canApply = UpdateInteractiveFilterValues(fil, file, values);
                    if (canApply)
                    {
                        view.Filter = fil;
                        view.FilterName = fil.Name;
                        System.Web.HttpContext.Current.Session["isSwitchFilter"] = true;
                    }
                    else
                    {
                        returnPacket.Error = true;
                        returnPacket.ErrorMessage = "Invalid values , cannot apply filter";
                        return returnPacket;
                    }
                }
            }
            catch (Exception exc)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exc.Message;
                return returnPacket;
            }
            return returnPacket;
        }
        
        /// <summary>
        /// Pairs each value with a field-value operand by position, in the row order
        /// GetInterativeFiltersData used, and converts it by data type. Returns false if any number
        /// or date fails to parse. Fewer values than operands makes the index lookup throw, and the
        /// caller turns that into an error packet.
        /// </summary>
        protected static bool UpdateInteractiveFilterValues(Filter mFil, MPPFile mppFile, System.Collections.ArrayList values)
        {
            bool success = true;
            ArrayList fil_vals = new ArrayList();
            ArrayList sendRows = new ArrayList();
            ArrayList filmTableChangeFieldRowLocations = new ArrayList();
            var rowCount = 0;
            foreach (Filter.Row fil_row in mFil.Rows)
            {
                var first = true;
                foreach (FilterValue fil_val in fil_row.Values)
                {
                    if (fil_val.ValueType == FilterValue.ValueTypes.FieldValue)
                    {
                        fil_vals.Add(fil_val);
                        if (first)
                        {
                            rowCount++;
                        }
                        filmTableChangeFieldRowLocations.Add(rowCount);
                        sendRows.Add(fil_row);
                        first = false;
                    }
                }
            }
            var index = 0;
            foreach (FilterValue fil_val in fil_vals)
            {
                switch (fil_val.DataType)
                {
                    case FilterValue.DataTypes.Bool:
                        {
                            fil_val.Value = (String)values[index];
                            break;
                        }
                    case FilterValue.DataTypes.TextList:
                        {
                            fil_val.Value = (String)values[index];
                            break;
                        }
                    // Percentages are scaled by 100 and rounded, so "0.456" is stored as 46.
                    case FilterValue.DataTypes.Percentage:
                        {
                            double temp = 0;
                            if (double.TryParse((String)values[index], out temp))
                                fil_val.Value = Math.Round(temp * 100);
                            else
                                success = false;
                            break;
                        }
                    case FilterValue.DataTypes.Integer:
                        {
                            int temp = 0;
                            if (int.TryParse((String)values[index], out temp))
                                fil_val.Value = temp;
                            else
                                success = false;
                            break;
                        }
                    case FilterValue.DataTypes.Unsigned16:
                        {
                            int temp = 0;
                            if (int.TryParse((String)values[index], out temp))
                                fil_val.Value = temp;
                            else
                                success = false;
                            break;
                        }
                    case FilterValue.DataTypes.Null:
                        {
                            break;
                        }
                    case FilterValue.DataTypes.MPPDateFormated:
                        {
                            DateTime temp = new DateTime();
                            if (DateTime.TryParse((String)values[index], out temp))
                                fil_val.Value = temp;
                            else
                                success = false;
                            break;
                        }
                    case FilterValue.DataTypes.MPPDate:
                        {
                            DateTime temp = new DateTime();
                            if (DateTime.TryParse((String)values[index], out temp))
                                fil_val.Value = temp;
                            else
                                success = false;
                            break;
                        }
                    case FilterValue.DataTypes.LocalText:
                        {
                            fil_val.Value = (String)values[index];
                            break;
                        }
                    // Other types, Unsigned32 among them, are parsed as int.
                    default:
                        {
                            int temp = 0;
                            if (int.TryParse((String)values[index], out temp))
                                fil_val.Value = temp;
                            else
                                success = false;
                            break;
                        }

                }
                // The index advances for every operand, Null ones included, so positions stay
                // aligned with the dialog entries.
                index++;
            }
            return success;
        }
        
        /// <summary>
        /// Chooses the combo list by the field's data type: text-list values, task types or boolean
        /// values. Any other type gives an empty list.
        /// </summary>
        private static ArrayList GetList(System.Type mDataType, int mFieldID, Velvario.MPPPCL.Mpp.ClassType mType, Velvario.MPPPCL.Mpp.MPPFile mpp)
        {
            var aL = new ArrayList();
            
            if (mDataType == typeof(Velvario.MPPPCL.Mpp.MPPTextList))
            {
                aL = Velvario.MPPPCL.Mpp.MPPTextList.GetList(mFieldID, mType, mpp);
            }
            else if (mDataType == typeof(Velvario.MPPPCL.Mpp.MPPTaskType))
            {
                aL = Velvario.MPPPCL.Mpp.MPPTaskType.GetList(mpp);
            }
            else if (mDataType == typeof(Velvario.MPPPCL.Mpp.MPPBool))
            {
                aL = Velvario.MPPPCL.Mpp.MPPBool.GetList(mpp);
            }
         
            return aL;
        }

        #endregion FilterByValues

        [System.Web.Services.WebMethod()]
        public static String ShortLanguage()
        {
            var lang = Utils.LoadLanguage();
            // The current language's short code, upper-cased.
            return lang.ShortLanguage.ToUpper();
        }

        [System.Web.Services.WebMethod()]
        public static Boolean IsAuthCloud(String cloud)
        {
            return Views.IsAuthCloud(cloud);
        }

        [System.Web.Services.WebMethod()]
        public static String IsOneDriveBusinessSharedLink()
        {
            return Views.IsOneDriveBusinessSharedLink();
        }

        [System.Web.Services.WebMethod()]
        public static SuccessPacket OpenCloudDocument(String cloud, String fileId)
        {
            return Views.OpenCloudDocument(cloud, fileId);
        }

        public static Boolean OpenForCompare(Stream fileStream, String fileName)
        {
            return Views.OpenForCompare(fileStream, fileName);
        }

        [Obsolete("This method is based on the old SharePoint model. The one in CloudStorage_PCL library is used instead and it requires no special treatment for SharePoint")]
        [System.Web.Services.WebMethod()]
        public static SuccessPacket OpenSharepointDocument(String fileId)
        {
            return Views.OpenSharepointDocument(fileId);
        }

        [System.Web.Services.WebMethod()]
        public static Boolean SharepointAuth(String username, String password)
        {
            return Views.SharepointAuth(username, password);
        }

        [System.Web.Services.WebMethod()]
        public static String IsAuthSharepoint()
        {
            return Views.IsAuthSharepoint();
        }

        [System.Web.Services.WebMethod()]
        public static String SetSharepointUrlAndAction(String url, String action)
        {
            return Views.SetSharepointUrlAndAction(url, action);
        }

        [System.Web.Services.WebMethod()]
        public static Boolean IsAuthProjectOnline()
        {
            return Views.IsAuthProjectOnline();
        }
        [System.Web.Services.WebMethod()]
        public static List<DorvaTix.CloudItem> ListFilesInFolder(String cloud, string folderId, String[] extensions)
        {
            return Views.ListFilesInFolder(cloud, folderId, extensions);
        }
        [System.Web.Services.WebMethod()]
        public static String ChangesWereMade()
        {
            // Reports "true" on every call.
            return "true";
        }
        [System.Web.Services.WebMethod()]
        public static SuccessPacket CanQuickSave()
        {
            return Views.CanQuickSave();
        }
        [System.Web.Services.WebMethod()]
        public static SaveCloudFilePacket QuickSaveDoc()
        {
            return Views.QuickSaveDoc();
        }

        [System.Web.Services.WebMethod()]
        public static SaveCloudFilePacket SaveCloudOverwriteDocument(String cloud, String name, String fileId, String saveType)
        {
            return Views.SaveCloudOverwriteDocument(cloud, name, fileId, saveType);
        }

        /// <summary>
        /// After the Views update message, re-adds the derived PTask and PDefault views to the
        /// working file. SetupViews returns at once when both already exist.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static String UpdateMessage()
        {
            var message = Views.UpdateMessage();
            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(null, null, lang);
            SetupViews(file, lang);
            return message;
        }

        [System.Web.Services.WebMethod()]
        public static OneDriveChooseAccountPacket OneDriveChooseAccount()
        {
            return Views.OneDriveChooseAccount();
        }

        [System.Web.Services.WebMethod()]
        public static String SetOneDriveAccountType(String accountType, String action)
        {
            return Views.SetOneDriveAccountType(accountType, action);
        }

        [System.Web.Services.WebMethod()]
        public static Velvario.Web.AJAX.CloudFilePickerPacket GetFilePickerLabels(String cloudService)
        {
            return Views.GetFilePickerLabels(cloudService);
        }

        [System.Web.Services.WebMethod()]
        public static String SignOut(String cloudService)
        {
            return Views.SignOut(cloudService);
        }
        
        /// <summary>
        /// When the active view is named "PDefault View", makes the localized Gantt chart active,
        /// or the first view in the collection when there is no Gantt chart. The items of the new
        /// active view are filled if they were never built.
        /// </summary>
        private static void prepareForSave()
        {

            var lang = Utils.LoadLanguage();
            var file = Utils.OpenMppFile(null, null, lang);
            if (file.ActiveViewData.Name == "PDefault View")
            {
                var viewname = GetViewNameByEnglishName("Gantt Chart", lang);
                if (file.Views.ContainsKey(viewname))
                {
                    file.ActiveViewData = file.Views[viewname];
                }
                else
                {
                    var viewEnumerator = file.Views.Values.GetEnumerator();
                    viewEnumerator.MoveNext();
                    file.ActiveViewData = viewEnumerator.Current;
                }

                if (file.ActiveViewData.AllItems == null)
                {
                    file.ActiveViewData.Fill();
                }
            }

        }

        /// <summary>
        /// Looks up a resource by ID, not UniqueID. IDs above the resource count, and IDs that
        /// match no resource or a null one, give "Invalid id"; otherwise only the name is returned.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static PResourcePropertiesPacket ResourceProperties(int resourceId)
        {
            var returnPack = new PResourcePropertiesPacket();
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                var resources = file.AllResources;
                // The count check rejects only IDs above the count; smaller IDs still go through
                // the scan, which may find nothing.
                if (resourceId > resources.Count)
                {
                    returnPack.Error = true;
                    returnPack.ErrorMessage = "Invalid id";
                    return returnPack;
                }
                Resource resource = null;
                for (var i = 0; i < resources.Count; i++)
                {
                    if (((Resource)resources[i]).ID == resourceId)
                    {
                        resource = ((Resource)resources[i]);
                        break;
                    }
                }
                if (resource == null || resource.IsNull)
                {
                    returnPack.Error = true;
                    returnPack.ErrorMessage = "Invalid id";
                    return returnPack;
                }
                returnPack.ResourceName = resource.Name;
                return returnPack;
            }
            catch (Exception exc)
            {
                returnPack.Error = true;
                returnPack.ErrorMessage = exc.Message;
                return returnPack;
            }
        }
        #region ZoomTo

        /// <summary>
        /// Either steps the view's timescale one notch finer or coarser, or applies a preset.
        /// zoomIn alone zooms in and zoomOut alone zooms out. With both or neither, the selection
        /// number picks the preset: 1 or 2 is days under weeks, 3 is weeks under months, 7 is
        /// months under years, each with the middle count from selectionCount. 6 fits the entire
        /// project. Other numbers change nothing.
        /// </summary>
        [System.Web.Services.WebMethod()]
        public static SuccessPacket ZoomTo(bool zoomIn, bool zoomOut, int selectionNumber, string selectionArgument,
            String selectionCount, String viewName, int width)
        {
            var returnP = new SuccessPacket();
            try
            {
                var lang = Utils.LoadLanguage();
                var file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
                var theView = file.Views[viewName];
                var mTimescale = theView.Timescale;
                if (zoomIn && !zoomOut)
                {
                    ZoomIn(file, mTimescale);
                    return returnP;
                }
                else
                {
                    if (!zoomIn)
                    {
                        if (zoomOut)
                        {
                            ZoomOut(file, mTimescale);
                            return returnP;
                        }
                    }
                    double totalTimeDays = 1;
                    DateTime minStart = DateTime.MaxValue;
                    DateTime maxFinish = DateTime.MinValue;
                    var minimumEditingSize = width / 36;
                    if (selectionNumber == 6)
                    {
                        totalTimeDays = file.ProjectHeader.FinishDate.Subtract(file.ProjectHeader.StartDate).TotalDays;
                    }
                    if (selectionNumber == 1 || selectionNumber == 2)
                    {
                        mTimescale.BottomTier.Units = UnitsTypes.Days;
                        mTimescale.MiddleTier.Units = UnitsTypes.Weeks;
                        mTimescale.BottomTier.Count = 1;
                        // selectionCount must be an integer; a parse failure becomes an error
                        // packet.
                        mTimescale.MiddleTier.Count = int.Parse(selectionCount);
                    }
                    if (selectionNumber == 3)
                    {
                        mTimescale.BottomTier.Units = UnitsTypes.Weeks;
                        mTimescale.MiddleTier.Units = UnitsTypes.Months;
                        mTimescale.BottomTier.Count = 1;
                        mTimescale.MiddleTier.Count = int.Parse(selectionCount);
                    }
                    if (selectionNumber == 7)
                    {
                        mTimescale.BottomTier.Units = UnitsTypes.Months;
                        mTimescale.MiddleTier.Units = UnitsTypes.Years;
                        mTimescale.BottomTier.Count = 1;
                        mTimescale.MiddleTier.Count = int.Parse(selectionCount);
                    }
                    // Entire-project presets by span: under 130 days, a two-week bottom tier under
                    // months. Between 130 and 500 days, months under quarters. Between 500 and
                    // 1000 days, quarters under years. Above 1000 days, half-years under years.
                    if (selectionNumber == 6)
                    {
                        if (totalTimeDays < 130)
                        {
                            mTimescale.BottomTier.Units = UnitsTypes.Weeks;
                            mTimescale.MiddleTier.Units = UnitsTypes.Months;
                            mTimescale.BottomTier.Count = 2;
                            mTimescale.MiddleTier.Count = 1;
                        }
                        else if (totalTimeDays < 500 && totalTimeDays > 130)
                        {
                            mTimescale.BottomTier.Units = UnitsTypes.Months;
                            mTimescale.MiddleTier.Units = UnitsTypes.Quarters;
                            mTimescale.BottomTier.Count = 1;
                            mTimescale.MiddleTier.Count = 1;
                        }
                        else if (totalTimeDays < 1000 && totalTimeDays > 500)
                        {
                            mTimescale.BottomTier.Units = UnitsTypes.Quarters;
                            mTimescale.MiddleTier.Units = UnitsTypes.Years;
                            mTimescale.BottomTier.Count = 1;
                            mTimescale.MiddleTier.Count = 1;
                        }

                        else if (totalTimeDays > 1000)
                        {
                            mTimescale.BottomTier.Units = UnitsTypes.Half_Years;
                            mTimescale.MiddleTier.Units = UnitsTypes.Years;
                            mTimescale.BottomTier.Count = 1;
                            mTimescale.MiddleTier.Count = 1;
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                returnP.Error = true;
                returnP.ErrorMessage = exc.Message;
            }
            return returnP;
        }

        /// <summary>
        /// Moves each tier one step finer in the UnitsTypes order while keeping the tiers apart.
        /// The top tier moves only if it differs from the middle tier, the middle only if it
        /// differs from the bottom, and the bottom stops at Minutes. Each test reads the lower tier
        /// before that tier moves, so tiers at positions 4, 4, 3 (top, middle, bottom) become 4, 3,
        /// 2.
        /// </summary>
        private static void ZoomIn(MPPFile mFile, Timescale mTimescale)
        {
            if (mTimescale.TopTier.Units != mTimescale.MiddleTier.Units)
            {
                mTimescale.TopTier.Units =(UnitsTypes)((int)mTimescale.TopTier.Units - 1);
                // Labels return to the default for their tier, numbered 3 for top, 2 for middle
                // and 1 for bottom.
                mTimescale.TopTier.Label = mFile.DatePattern.GetTimescaleDefaultID(3, mTimescale.TopTier.Units);
            }
            if (mTimescale.MiddleTier.Units != mTimescale.BottomTier.Units)
            {
                mTimescale.MiddleTier.Units = (UnitsTypes)((int)mTimescale.MiddleTier.Units - 1);
                mTimescale.MiddleTier.Label = mFile.DatePattern.GetTimescaleDefaultID(2, mTimescale.MiddleTier.Units);
            }
            if (mTimescale.BottomTier.Units != UnitsTypes.Minutes)
            {
                mTimescale.BottomTier.Units = (UnitsTypes)((int)mTimescale.BottomTier.Units - 1);
                mTimescale.BottomTier.Label = mFile.DatePattern.GetTimescaleDefaultID(1, mTimescale.BottomTier.Units);
            }
            // When GanttUnit.Compare rejects the bottom and middle settings, the bottom count
            // takes the middle count.
            if (!Velvario.Web.Print.Gantt_Chart.GanttUnit.Compare(mTimescale.BottomTier.Units, mTimescale.BottomTier.Count, mTimescale.MiddleTier.Units, mTimescale.MiddleTier.Count))
            {
                mTimescale.BottomTier.Count = mTimescale.MiddleTier.Count;
            }
        }

        /// <summary>
        /// Works the reverse way from ZoomIn. The bottom tier moves one step coarser only while it
        /// differs from the middle tier, which is checked before the middle moves. The middle and
        /// top tiers each move up until they reach Years. When no tier is near Years, positions 2,
        /// 3, 4 (bottom, middle, top) become 3, 4, 5. The label and count handling matches ZoomIn.
        /// </summary>
        public static void ZoomOut(MPPFile mFile, Timescale mTimescale)
        {
            if (mTimescale.BottomTier.Units != mTimescale.MiddleTier.Units)
            {
                mTimescale.BottomTier.Units = (UnitsTypes)((int)mTimescale.BottomTier.Units + 1);
                mTimescale.BottomTier.Label = mFile.DatePattern.GetTimescaleDefaultID(1, mTimescale.BottomTier.Units);
            }
            if (mTimescale.MiddleTier.Units != UnitsTypes.Years)
            {
                mTimescale.MiddleTier.Units = (UnitsTypes)((int)mTimescale.MiddleTier.Units + 1);
                mTimescale.MiddleTier.Label = mFile.DatePattern.GetTimescaleDefaultID(2, mTimescale.MiddleTier.Units);
            }
            if (mTimescale.TopTier.Units != UnitsTypes.Years)
            {
                mTimescale.TopTier.Units = (UnitsTypes)((int)mTimescale.TopTier.Units + 1);
                mTimescale.TopTier.Label = mFile.DatePattern.GetTimescaleDefaultID(3, mTimescale.TopTier.Units);
            }
            if (!Velvario.Web.Print.Gantt_Chart.GanttUnit.Compare(mTimescale.BottomTier.Units, mTimescale.BottomTier.Count, mTimescale.MiddleTier.Units, mTimescale.MiddleTier.Count))
            {
                mTimescale.BottomTier.Count = mTimescale.MiddleTier.Count;
            }
        }
        #endregion ZoomTo
    }
}
