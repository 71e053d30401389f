/*
 * Backs the administration page that edits the web application's settings: it shows the stored
 * values in localized controls and writes them back when the Apply button is pressed. On a first
 * request, Page_Load reads the configured language, SetLanguage fills the captions, tab names and
 * help entries, and LoadValues copies settings, language files, registry ODBC data sources and the
 * web.config identity into controls and JavaScript-ready strings. The button handler runs
 * SaveValues, which writes every control back through the same AppSettings instance and then edits
 * web.config and two SharePoint web part files. It then reloads language and values so the page
 * shows what was stored. mLang must be loaded before LoadValues runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using Microsoft.Win32;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL;
using System.Xml;
using Velvario.MPPPCL.Util;

namespace Velvario.Web.Admin
{
	public class _Default1 : System.Web.UI.Page
	{
        /// <summary>
        /// Only theme offered in the theme drop-down; LoadValues selects it only when the stored
        /// "Theme" setting equals it exactly, case included.
        /// </summary>
        private static readonly string[] ThemeValues = new string[] { "StandardRibbon" };

		/// <summary>
		/// Created anew in every Page_Load, so the click handler, which runs after Page_Load, reads
		/// and writes the same instance that SaveValues later saves.
		/// </summary>
		private AppSettings mAppSettings;
        /// <summary>
        /// Set only on a first request or after Apply; on other postbacks it stays null, so nothing
        /// else may use it then. LoadValues also reuses this object to read every language file, so
        /// after LoadValues it holds the last file read, not the default language.
        /// </summary>
        private Velvario.MPPPCL.Mpp.Lang mLang;

        /// <summary>
        /// Stored language setting, re-read in LoadValues and after saving so the drop-down
        /// selection matches what is stored.
        /// </summary>
        protected string DefaultLanguage;
        protected string mOk, mCancel;

		#region Javascript
        /// <summary>
        /// Localized tab captions in tab order; the indexes 0 to 7 line up with the numbered
        /// caption blocks in SetLanguage and with tab numbers 1 to 8 in ShortDescriptions.
        /// </summary>
        protected List<string> TabNames;
        /// <summary>
        /// One entry per option, in the order tabs and options are listed in SetLanguage; each
        /// pairs a help anchor with a short localized description.
        /// </summary>
        protected List<HelpEntry> ShortDescriptions;
        protected string lblTitleResouceUsage, lblTitlePrint, lblAdd, lblRemove, lblTestConnection, lblSharePointMessage;
		/// <summary>
		/// JavaScript array literals of DSN names and a lowercase "true"/"false" flag, built in
		/// LoadValues; they are protected so the page markup can emit them.
		/// </summary>
		protected string AllowDSNList, DenyDSNList, AllDSNList, radioDSNAll;
        /// <summary>
        /// Count of entries in Global.Users at page load, taken on every request.
        /// </summary>
        protected int ConectedUsers;
		protected string AlertMessage;

        /// <summary>
        /// Pairs a short option description with a link into the localized help page, anchored by
        /// tab and option number.
        /// </summary>
        public class HelpEntry
        {
            /// <summary>
            /// Placeholders are language folder, tab number and option number; the anchor has the
            /// form T{tab}_{option}.
            /// </summary>
            private const string LINK_PATTERN = "../Help/{0}/WebHelp/How_to_configure_HPV_Web_Server.htm#T{1}_{2}";

            private string mHelpLink;
            private string mToolTip;

            public string HelpLink
            {
                get { return mHelpLink; }
            }
            public string ToolTip
            {
                get { return mToolTip; }
            }

            /// <summary>
            /// Builds the link once at construction; for example, language "en", tab 2 and option 3
            /// give "../Help/en/WebHelp/How_to_configure_HPV_Web_Server.htm#T2_3".
            /// </summary>
            public HelpEntry(string mLang, int mTabID, int mOptionID, string mToolTip)
            {
                mHelpLink = String.Format(LINK_PATTERN, mLang, mTabID, mOptionID);
                this.mToolTip = mToolTip;
            }
        }
		#endregion

        #region Controls
        protected HtmlForm frmAdmin;
        protected CheckBox checkLoadSubprojects;
        protected CheckBox checkAllowNetworkPaths;
        protected CheckBox checkDisableCaching;
        protected CheckBox checkPrintOptimization;
        protected Label labelMaxPrintJobs;
        protected TextBox textMaxPrintJobs;
        protected Label labelDefaultPrintPages;
        protected TextBox textDefaultPrintPages;
        protected CheckBox checkUseSessionTimeout;
        protected Label labelSessionTimeout;
        protected TextBox textSessionTimeout;
        protected Label labelApplicationURL;
        protected TextBox textApplicationURL;
        protected Label labelExitRedirect;
        protected TextBox textExitRedirect;
        protected CheckBox checkUsePagination;
        protected Label lblMaxTask;
        protected TextBox textMaxTask;
        protected Label lblMaxResource;
        protected TextBox textMaxResource;
        protected CheckBox checkShowBarFormat;
        protected CheckBox checkShowTitle;
        protected CheckBox checkShowMenu;
        protected CheckBox checkShowToolbar;
        protected CheckBox checkShowViewBar;
        protected CheckBox checkMergeResources;
        protected Label labelWeeksDisplayed;
        protected TextBox txtNrWeeksDisplayed;
        protected CheckBox checkCurrentDateWeek;
        protected CheckBox checkShowUnassigned;
        protected CheckBox checkUseHierarchical;
        protected Label labelSMTPServer;
        protected TextBox textSMTPServer;
        protected Label labelMailFrom;
        protected TextBox textMailFrom;
        protected Label labelMailBody;
        protected TextBox textMailBody;
        protected Label labelShow;
        protected Label labelHide;
        protected ListBox listMenuEnabled;
        protected ListBox listMenuDisabled;
        protected TextBox textShow;
        protected TextBox textHide;
        protected Label labelDefaultLanguage;
        protected DropDownList DropListDefaultLanuage;
        protected Label labelTheme;
        protected DropDownList DropListThemes;
        protected CheckBox checkShowLinkOnTop;
        protected Label labelMPPPath;
        protected ListBox listMPPPath;
        protected TextBox textMPPPath;
        protected TextBox textServerLink;
        protected RadioButton radioAllDSN;
        protected RadioButton radioAllowedDSN;
        protected Label labelAlow;
        protected Label labelDeny;
        protected ListBox listODBCAllow;
        protected ListBox listODBCDeny;
        protected TextBox textAllow;
        protected Label labelSharePointUserName;
        protected TextBox textSharePointUserName;
        protected Label labelSharePointPassword;
        protected TextBox textSharePointPassword;
        protected Button btnOK;
        #endregion

        /// <summary>
        /// Wires the Apply button before base.OnInit so the handler is attached before ASP.NET
        /// raises postback events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            btnOK.Click += new EventHandler(btnOK_Click);
        }

        /// <summary>
        /// Localized text and control values are filled only on a first request; on a postback the
        /// controls keep their posted values so SaveValues can read them, and btnOK_Click reloads
        /// both after saving.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ConectedUsers = Global.Users.Count;
            // Must run on every request, postbacks included, because SaveValues and btnOK_Click
            // rely on this instance.
            mAppSettings = new AppSettings();


            if (!IsPostBack)
            {
                DefaultLanguage = mAppSettings.Get("Language");
                // mLang must be loaded here before SetLanguage and LoadValues, which both read
                // localized text through it.
                mLang = Utils.LoadLanguage(DefaultLanguage);

                SetLanguage();

                LoadValues();
            }
        }
        /// <summary>
        /// Fills the page title, button captions, tab names, help entries and every control caption
        /// from the current mLang; the numbered blocks below follow the tab order, [0] being the
        /// General tab.
        /// </summary>
        private void SetLanguage()
        {
            Title = Utils.LangValue(mLang, "kAdmin");
            mOk = Utils.LangValue(mLang, "kApply");
            mCancel = Utils.LangValue(mLang, "kCancel");
            AlertMessage = Utils.LangValue(mLang, "kAdmin_Alert");

            #region Javascript
            // Eight tab captions, matching the eight tab numbers used for the help entries below.
            TabNames = new List<string>();
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_General"));
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_View"));
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_Email"));
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_Menus"));
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_Appearance"));
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_MPPFoldersPath"));
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_ODBC"));
            TabNames.Add(Utils.LangValueAp(mLang, "kAdmin_SharePoint"));

            // Each entry's tab and option numbers must match the help page anchors; adding an
            // option means adding an entry in the same position with the next option number.
            ShortDescriptions = new List<HelpEntry>();
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 1, Utils.LangValueAp(mLang, "kAdmin_General_LoadSubprojects_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 2, Utils.LangValueAp(mLang, "kAdmin_General_AllowNetworkPaths_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 3, Utils.LangValueAp(mLang, "kAdmin_General_DisableCaching_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 4, Utils.LangValueAp(mLang, "kAdmin_General_PrintOptimization_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 5, Utils.LangValueAp(mLang, "kAdmin_General_MaxPrintJobs_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 6, Utils.LangValueAp(mLang, "kAdmin_General_DefaultPrintPages_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 7, Utils.LangValueAp(mLang, "kAdmin_General_UseSessionTimeout_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 8, Utils.LangValueAp(mLang, "kAdmin_General_SessionTimeout_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 9, Utils.LangValueAp(mLang, "kAdmin_General_ApplicationURL_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 1, 10, Utils.LangValueAp(mLang, "kAdmin_General_LogOffRedirect_SD")));

            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 1, Utils.LangValueAp(mLang, "kAdmin_General_UsePagination_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 2, Utils.LangValueAp(mLang, "kAdmin_General_TaskPagination_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 3, Utils.LangValueAp(mLang, "kAdmin_General_ResourcePagination_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 4, Utils.LangValueAp(mLang, "kAdmin_General_ShowBarFormat_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 5, Utils.LangValueAp(mLang, "kAdmin_General_ShowTitle_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 6, Utils.LangValueAp(mLang, "kAdmin_General_ShowMenu_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 7, Utils.LangValueAp(mLang, "kAdmin_General_ShowToolbar_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 8, Utils.LangValueAp(mLang, "kAdmin_General_ShowViewBar_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 9, Utils.LangValueAp(mLang, "kAdmin_General_MergeResources_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 10, Utils.LangValueAp(mLang, "kAdmin_General_WeeksDisplayed_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 11, Utils.LangValueAp(mLang, "kAdmin_General_CurrentDateWeek_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 12, Utils.LangValueAp(mLang, "kAdmin_General_ShowUnassigned_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 2, 13, Utils.LangValueAp(mLang, "kAdmin_General_UseHierarchical_SD")));

            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 3, 1, Utils.LangValueAp(mLang, "kAdmin_ServerLink_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 3, 2, Utils.LangValueAp(mLang, "kAdmin_General_MailFrom_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 3, 3, Utils.LangValueAp(mLang, "kAdmin_EmailBody_SD")));

            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 4, 1, Utils.LangValueAp(mLang, "kAdmin_Menus_SD")));

            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 5, 1, Utils.LangValueAp(mLang, "kAdmin_Appearance_DefaultLanguage_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 5, 2, Utils.LangValueAp(mLang, "kAdmin_Appearance_Theme_SD")));
            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 5, 3, Utils.LangValueAp(mLang, "kAdmin_Appearance_ShowLinkOnTop_SD")));

            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 6, 1, Utils.LangValueAp(mLang, "kAdmin_MPPFoldersPath_SD")));

            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 7, 1, Utils.LangValueAp(mLang, "kAdmin_ODBC_SD")));

            ShortDescriptions.Add(new HelpEntry(mLang.ShortLanguage, 8, 1, Utils.LangValueAp(mLang, "kAdmin_SharePoint_SD")));
            #endregion

            //[0]
            checkLoadSubprojects.Text = Utils.LangValue(mLang, "kAdmin_General_LoadSubprojects");
            checkAllowNetworkPaths.Text = Utils.LangValue(mLang, "kAdmin_General_AllowNetworkPaths");
            checkDisableCaching.Text = Utils.LangValue(mLang, "kAdmin_General_DisableCaching");
            lblTitlePrint = Utils.LangValue(mLang, "kAdmin_General_Print");
            checkPrintOptimization.Text = Utils.LangValue(mLang, "kAdmin_General_PrintOptimization");
            labelMaxPrintJobs.Text = Utils.LangValue(mLang, "kAdmin_General_MaxPrintJobs");
            labelDefaultPrintPages.Text = Utils.LangValue(mLang, "kAdmin_General_DefaultPrintPages");
            checkUseSessionTimeout.Text = Utils.LangValue(mLang, "kAdmin_General_UseSessionTimeout");
            labelSessionTimeout.Text = Utils.LangValue(mLang, "kAdmin_General_SessionTimeout");
            labelApplicationURL.Text = Utils.LangValue(mLang, "kAdmin_General_ApplicationURL");
            labelExitRedirect.Text = Utils.LangValue(mLang, "kAdmin_General_LogOffRedirect");

            //[1]
            checkUsePagination.Text = Utils.LangValue(mLang, "kAdmin_General_UsePagination");
            lblMaxTask.Text = Utils.LangValue(mLang, "kAdmin_General_TaskPagination");
            lblMaxResource.Text = Utils.LangValue(mLang, "kAdmin_General_ResourcePagination");
            checkShowBarFormat.Text = Utils.LangValue(mLang, "kAdmin_General_ShowBarFormat");
            checkShowTitle.Text = Utils.LangValue(mLang, "kAdmin_General_ShowTitle");
            checkShowMenu.Text = Utils.LangValue(mLang, "kAdmin_General_ShowMenu");
            checkShowToolbar.Text = Utils.LangValue(mLang, "kAdmin_General_ShowToolbar");
            checkShowViewBar.Text = Utils.LangValue(mLang, "kAdmin_General_ShowViewBar");
            lblTitleResouceUsage = Utils.LangValue(mLang, "kAdmin_General_ResourceUsage");
            checkMergeResources.Text = Utils.LangValue(mLang, "kAdmin_General_MergeResources");
            labelWeeksDisplayed.Text = Utils.LangValue(mLang, "kAdmin_General_WeeksDisplayed");
            checkCurrentDateWeek.Text = Utils.LangValue(mLang, "kAdmin_General_CurrentDateWeek");
            checkShowUnassigned.Text = Utils.LangValue(mLang, "kAdmin_General_ShowUnassigned");
            checkUseHierarchical.Text = Utils.LangValue(mLang, "kAdmin_General_UseHierarchical");


            //[2]
            labelSMTPServer.Text = Utils.LangValue(mLang, "kAdmin_General_SMTPServer");
            labelMailFrom.Text = Utils.LangValue(mLang, "kAdmin_General_MailFrom");
            labelMailBody.Text = Utils.LangValue(mLang, "kAdmin_EmailBody");

            //[3]
            labelShow.Text = Utils.LangValue(mLang, "kAdmin_Menus_Show");
            labelHide.Text = Utils.LangValue(mLang, "kAdmin_Menus_Hide");

            //[4]
            labelDefaultLanguage.Text = Utils.LangValue(mLang, "kAdmin_Appearance_DefaultLanguage");
            labelTheme.Text = Utils.LangValue(mLang, "kAdmin_Appearance_Theme");
            checkShowLinkOnTop.Text = Utils.LangValue(mLang, "kAdmin_Appearance_ShowLinkOnTop");

            //[5]
            labelMPPPath.Text = Utils.LangValue(mLang, "kAdmin_MPPFoldersPath_ListPath");
            lblAdd = Utils.LangValue(mLang, "kAdmin_ServerLink_Add");
            lblRemove = Utils.LangValue(mLang, "kAdmin_ServerLink_Remove");
            lblTestConnection = Utils.LangValue(mLang, "kAdmin_TestConnection");

            //[6]
            radioAllDSN.Text = Utils.LangValue(mLang, "kAdmin_ODBC_AllDSNList");
            radioAllowedDSN.Text = Utils.LangValue(mLang, "kAdmin_ODBC_AllowDSNList");
            labelAlow.Text = Utils.LangValue(mLang, "kAdmin_ODBC_AllowDSN");
            labelDeny.Text = Utils.LangValue(mLang, "kAdmin_ODBC_DenyDSN");

            //[7]
            labelSharePointUserName.Text = Utils.LangValue(mLang, "kAdmin_SharePoint_Username");
            labelSharePointPassword.Text = Utils.LangValue(mLang, "kAdmin_SharePoint_Password");
            lblSharePointMessage = Utils.LangValue(mLang, "kAdmin_SharePoint_Message");
        }

        /// <summary>
        /// Copies stored settings into the controls and builds the menu, language, theme, server
        /// path, ODBC and SharePoint data for the page. Boolean settings are compared after
        /// lowercasing, so "Yes" and "yes" both tick a box.
        /// </summary>
        private void LoadValues()
        {
            #region General
            // These keys are stored as "Yes"/"No" by SaveValues, so they are tested against "yes";
            // anything else, including an empty value, leaves the box unticked.
            checkLoadSubprojects.Checked = (mAppSettings.Get("LoadSubprojects").ToString().ToLower() == "yes");
            checkAllowNetworkPaths.Checked = (mAppSettings.Get("AllowNetworkPaths").ToString().ToLower() == "yes");
            checkDisableCaching.Checked = (mAppSettings.Get("DisableCaching").ToString().ToLower() == "yes");

            checkPrintOptimization.Checked = (mAppSettings.Get("PrintOptimization").ToString().ToLower() == "yes");
            textMaxPrintJobs.Text = mAppSettings.Get("MaxPrintJobs").ToString();
            textDefaultPrintPages.Text = mAppSettings.Get("DefaultPrintPages").ToString();

            checkUseSessionTimeout.Checked = (mAppSettings.Get("Session_UseTimeout").ToString().ToLower() == "yes");
            textSessionTimeout.Text = mAppSettings.Get("Session_Timeout").ToString();
            textApplicationURL.Text = mAppSettings.Get("UrlLocation").ToString();
            textExitRedirect.Text = mAppSettings.Get("LogOff_RedirectTo").ToString();
            #endregion

            #region View
            checkUsePagination.Checked = (mAppSettings.Get("Pagination_Enabled").ToString().ToLower() == "yes");
            textMaxTask.Text = mAppSettings.Get("Pagination_TasksPageSize").ToString();
            textMaxResource.Text = mAppSettings.Get("Pagination_ResourcesPageSize").ToString();
            checkShowBarFormat.Checked = (mAppSettings.Get("BarFormat_Enabled").ToString().ToLower() == "yes");
            checkShowTitle.Checked = (mAppSettings.Get("ShowTitle").ToString().ToLower() == "yes");
            checkShowMenu.Checked = (mAppSettings.Get("ShowMenu").ToString().ToLower() == "yes");
            checkShowToolbar.Checked = (mAppSettings.Get("ShowToolbar").ToString().ToLower() == "yes");
            checkShowViewBar.Checked = (mAppSettings.Get("ShowViewBar").ToString().ToLower() == "yes");
            // The resource usage keys are stored as "true"/"false" by SaveValues, so these compare
            // against "true" rather than "yes".
            checkMergeResources.Checked = (mAppSettings.Get("ResourceUsage_MergeResources").ToString().ToLower() == "true");
            txtNrWeeksDisplayed.Text = mAppSettings.Get("ResourceUsage_NumberOfWeeksDisplayed").ToString();
            checkCurrentDateWeek.Checked = (mAppSettings.Get("ResourceUsage_DisplayCurrentDateWeek").ToString().ToLower() == "true");
            checkShowUnassigned.Checked = (mAppSettings.Get("ResourceUsage_ShowUnassigned_FilterResourceName").ToString().ToLower() == "true");
            checkUseHierarchical.Checked = (mAppSettings.Get("ResourceUsage_UseHierarchicalDisplay").ToString().ToLower() == "true");
            #endregion

            #region Mail
            textSMTPServer.Text = mAppSettings.Get("SMTPServerName").ToString();
            textMailFrom.Text = mAppSettings.Get("MailSender").ToString();
            textMailBody.Text = mAppSettings.Get("MailBody").ToString();
            #endregion

            #region Menus
            // Both lists are cleared first because this method runs again after Apply, and the old
            // items would otherwise stay.
            listMenuEnabled.Items.Clear();
            listMenuDisabled.Items.Clear();

			// Maps each menu key already seen to its localized caption, so a nested key can prefix
			// its caption with the captions of its parents.
			SortedList sdOld = new SortedList();
            foreach (string str in System.Configuration.ConfigurationManager.AppSettings)
            {
                // Every appSettings key starting with "k" is treated as a menu entry, in the order
                // the keys appear in the configuration.
                if (str.StartsWith("k")) 
                {
                    ListItem item = new ListItem();
                    string txt = Utils.LangValue(mLang, str);
                    string[] values = str.Split("_".ToCharArray());
                    // A key without "_" starts a new top-level menu, so the map is cleared and
                    // only that menu's own keys can act as parents of the entries that follow it.
                    if (values.Length == 1)
                    {
                        sdOld.Clear();
                        sdOld.Add(str, txt);
                    }
                    
                    else
                    {
                        // For a key such as "kFile_Open_Recent" the prefixes "kFile", "kFile_Open"
                        // and "kFile_Open_Recent" are tried in turn; each one found in the map
                        // adds its caption and " - ", giving for example "File - Open - Recent".
                        StringBuilder sbOldKey = new StringBuilder();
                        StringBuilder sbNewKey = new StringBuilder();

                        foreach (string w in values)
                        {
                            sbNewKey.Append(w);
                            string k = sbNewKey.ToString();
                            if (sdOld.Contains(k)) 
                            {
                                sbOldKey.Append(sdOld[k]);
                                sbOldKey.Append(" - ");
                            }
                            sbNewKey.Append("_");
                        }
                        // Added after the prefix loop, so a key never matches itself and its
                        // deeper children can use its plain caption.
                        sdOld.Add(str, txt);

                        sbOldKey.Append(txt);
                        txt = sbOldKey.ToString();

                    }

                    item.Text = txt;
                    item.Value = str;

                    // A menu stored as "true" goes to the enabled list, anything else to the
                    // disabled list; the item value keeps the raw key so SaveValues can write it
                    // back.
                    if ((mAppSettings.Get(str).ToString().ToLower() == "true"))
                    {
                        // An enabled item whose caption is exactly "File" is left out of both
                        // lists.
                        if (!item.Text.Equals("File")) listMenuEnabled.Items.Add(item);
                    }
                    else
                    {
                        listMenuDisabled.Items.Add(item);
                    }
                }
            }

            #endregion



            #region Appearance
            // The menu section above must stay before this one, because the language loop below
            // reloads mLang from each language file in turn.
            string LanguageLocation = Server.MapPath("..\\Languages\\");
            DefaultLanguage = mAppSettings.Get("Language");


            DirectoryInfo dirInfo = new System.IO.DirectoryInfo(LanguageLocation);
            FileInfo[] fileInfo = dirInfo.GetFiles();
            DropListDefaultLanuage.Items.Clear();
            for (int i = 0; i < fileInfo.Length; i++)
            {
                // Only files whose name starts with a letter are read as language files.
                if (Char.IsLetter(fileInfo[i].Name[0]))
                {
                    // Loading into the shared mLang replaces its contents; the drop-down text is
                    // the language name read from the file.
                    mLang.LoadLangFile(EltaVo.StreamUtils.GetReadStream(fileInfo[i].FullName));
                    DropListDefaultLanuage.Items.Add(mLang.Language);

                    // Case-insensitive prefix match: stored "English" selects a file whose
                    // language is "English (US)". When several files match, the last one read
                    // stays selected.
                    if (mLang.Language.ToLower().IndexOf(DefaultLanguage.ToLower()) == 0)
                    {
                        DropListDefaultLanuage.SelectedIndex = DropListDefaultLanuage.Items.Count - 1;
                    }
                }
            }
            string DefaultTheme = mAppSettings.Get("Theme");
            DropListThemes.Items.Clear();
            foreach (string s in ThemeValues)
            {
                DropListThemes.Items.Add(s);
                if (s == DefaultTheme)
                {
                    DropListThemes.SelectedIndex = DropListThemes.Items.Count - 1;
                }
            }

            checkShowLinkOnTop.Checked = (mAppSettings.Get("ShowLinkOnTop").ToString().ToLower() == "yes");
            #endregion

            #region MPP Paths
            ListItem item2;
            int itemNo = 1;
            // Server paths are stored as ServerLink1, ServerLink2 and so on; reading stops at the
            // first number whose value comes back empty.
            string location = mAppSettings.Get("ServerLink" + itemNo);
            listMPPPath.Items.Clear();
            while (location != string.Empty)
            {
                item2 = new ListItem();
                item2.Text = location;
                listMPPPath.Items.Add(item2);
                itemNo++;
                location = mAppSettings.Get("ServerLink" + itemNo);
            }
            #endregion

            #region DSN
            #region DSN List
            // "yes" means every DSN is usable; radioDSNAll holds the flag as lowercase "true" or
            // "false" for the page script.
            bool radioAll = (mAppSettings.Get("ODBC_USE").ToLower() == "yes");
            radioDSNAll = Convert.ToString(radioAll).ToLower();
            // The allowed list is stored comma-separated; entries are trimmed below so "A, B"
            // matches DSNs named "A" and "B".
            string[] sDSNList = mAppSettings.Get("ODBC_ALLOWED_DSN_LIST").Split(",".ToCharArray());
            StringBuilder sAllowDSNList = new StringBuilder("[");
            StringBuilder sDenyDSNList = new StringBuilder("[");
            StringBuilder sAllDSNList = new StringBuilder("[");

            // The value names of this registry key are the machine's system ODBC data source
            // names; the key is opened read-only, and when it is missing all three lists stay
            // empty.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(
                "SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources", false);
            if (key != null)
            {
                // Holds the trimmed allowed names once each so the duplicate check and lookups
                // below use a single entry per name.
                SortedList sl = new SortedList();
                for (int i = 0; i < sDSNList.Length; i++)
                {
                    sDSNList[i] = sDSNList[i].Trim(); //remove whitespaces
                    if (!sl.ContainsKey(sDSNList[i]))
                    {
                        sl.Add(sDSNList[i], sDSNList[i]);
                    }
                }

                // Each DSN goes to the allow or deny list and always to the full list. With
                // allowed "A, B" and DSNs A and C the results are "['A']", "['C']" and
                // "['A','C']".
                string[] keyValues = key.GetValueNames();
                for (int i = 0; i < keyValues.Length; i++)
                {
                    if (sl.ContainsKey(keyValues[i]))
                    {
                        sAllowDSNList.Append("'");
                        sAllowDSNList.Append(keyValues[i]);
                        sAllowDSNList.Append("',");
                    }
                    else
                    {
                        sDenyDSNList.Append("'");
                        sDenyDSNList.Append(keyValues[i]);
                        sDenyDSNList.Append("',");
                    }
                    sAllDSNList.Append("'");
                    sAllDSNList.Append(keyValues[i]);
                    sAllDSNList.Append("',");
                }

                // Each list is "[" when empty, so a length above 1 means at least one entry ends
                // with a trailing comma to drop.
                if (sAllowDSNList.Length > 1)
                {
                    sAllowDSNList.Remove(sAllowDSNList.Length - 1, 1); //remove last comma
                }
                if (sDenyDSNList.Length > 1)
                {
                    sDenyDSNList.Remove(sDenyDSNList.Length - 1, 1); //remove last comma
                }
                if (sAllDSNList.Length > 1)
                {
                    sAllDSNList.Remove(sAllDSNList.Length - 1, 1); //remove last comma
                }
            }

            // The closing bracket is added even when the registry key is missing, so each string
            // is always a valid array literal, "[]" at least.
            sAllowDSNList.Append("]");
            sDenyDSNList.Append("]");
            sAllDSNList.Append("]");

            AllowDSNList = sAllowDSNList.ToString();
            DenyDSNList = sDenyDSNList.ToString();
            AllDSNList = sAllDSNList.ToString();
            #endregion
            #endregion

            #region SharePoint User
            // Reads the impersonation account from web.config; the identity element and its
            // impersonate attribute must exist, since only the user name and password reads are
            // guarded.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Server.MapPath("../web.config"));
            string xmlPath = "/configuration/system.web/identity";
            XmlNode node = xmlDoc.SelectSingleNode(xmlPath);
            XmlAttribute identity = node.Attributes["impersonate"];
            // The account is shown only while impersonation is on; otherwise both fields are
            // blanked.
            if (identity.Value == "true")
            {
                // A missing userName or password attribute throws here, and the catch falls back
                // to blank fields.
                try
                {
                    XmlAttribute uName = node.Attributes["userName"];
                    XmlAttribute uPwd = node.Attributes["password"];
                    textSharePointUserName.Text = uName.Value;
                    // The password goes into the rendered value attribute rather than Text, so the
                    // field shows the stored password on the page.
                    textSharePointPassword.Attributes.Add("value", uPwd.Value);
                }
                catch
                {
                    textSharePointUserName.Text = "";
                    textSharePointPassword.Attributes.Add("value", "");
                }
            }
            else
            {
                textSharePointUserName.Text = "";
                textSharePointPassword.Attributes.Add("value", "");
            }
            #endregion
        }

        /// <summary>
        /// Writes every control back into mAppSettings, saves it, then updates the identity in
        /// web.config. The boolean spellings written here, "Yes"/"No" or "true"/"false", must match
        /// what LoadValues compares against.
        /// </summary>
        private void SaveValues()
        {
            #region General
            mAppSettings.Set("LoadSubprojects", checkLoadSubprojects.Checked ? "Yes" : "No");
            mAppSettings.Set("AllowNetworkPaths", checkAllowNetworkPaths.Checked ? "Yes" : "No");
            mAppSettings.Set("DisableCaching", checkDisableCaching.Checked ? "Yes" : "No");

            mAppSettings.Set("PrintOptimization", checkPrintOptimization.Checked ? "Yes" : "No");
            mAppSettings.Set("MaxPrintJobs", textMaxPrintJobs.Text);
            mAppSettings.Set("DefaultPrintPages", textDefaultPrintPages.Text);

            mAppSettings.Set("Session_UseTimeout", checkUseSessionTimeout.Checked ? "Yes" : "No");
            mAppSettings.Set("Session_Timeout", textSessionTimeout.Text);
            mAppSettings.Set("UrlLocation", textApplicationURL.Text);
            mAppSettings.Set("LogOff_RedirectTo", textExitRedirect.Text);
            // The application URL is also written into the two SharePoint web part files; failures
            // there are swallowed and do not stop the save.
            SetBrowseOnlyDWP(textApplicationURL.Text);
            SetDropDownDWP(textApplicationURL.Text);
            #endregion

            #region View
            mAppSettings.Set("Pagination_Enabled", checkUsePagination.Checked ? "Yes" : "No");
            mAppSettings.Set("Pagination_TasksPageSize", textMaxTask.Text);
            mAppSettings.Set("Pagination_ResourcesPageSize", textMaxResource.Text);
            mAppSettings.Set("BarFormat_Enabled", checkShowBarFormat.Checked ? "Yes" : "No");
            mAppSettings.Set("ShowTitle", checkShowTitle.Checked ? "Yes" : "No");
            mAppSettings.Set("ShowMenu", checkShowMenu.Checked ? "Yes" : "No");
            mAppSettings.Set("ShowToolbar", checkShowToolbar.Checked ? "Yes" : "No");
            mAppSettings.Set("ShowViewBar", checkShowViewBar.Checked ? "Yes" : "No");
            mAppSettings.Set("ResourceUsage_MergeResources", checkMergeResources.Checked ? "true" : "false");
            mAppSettings.Set("ResourceUsage_NumberOfWeeksDisplayed", txtNrWeeksDisplayed.Text);
            mAppSettings.Set("ResourceUsage_DisplayCurrentDateWeek", checkCurrentDateWeek.Checked ? "true" : "false");
            mAppSettings.Set("ResourceUsage_ShowUnassigned_FilterResourceName", checkShowUnassigned.Checked ? "true" : "false");
            mAppSettings.Set("ResourceUsage_UseHierarchicalDisplay", checkUseHierarchical.Checked ? "true" : "false");
            #endregion

            #region Mail
            mAppSettings.Set("SMTPServerName", textSMTPServer.Text);
            mAppSettings.Set("MailSender", textMailFrom.Text);
            mAppSettings.Set("MailBody", textMailBody.Text);
            #endregion

            #region Menus
            // textShow and textHide hold menu keys joined by "-". For example "kFile-kView_Zoom"
            // sets both keys to "true"; empty pieces from leading, trailing or doubled hyphens are
            // skipped.
            string[] show = textShow.Text.Split("-".ToCharArray());
            foreach (string str in show)
            {
                if (str != string.Empty)
                {
                    mAppSettings.Set(str, "true");
                }
            }
            // Hidden keys are written after shown ones, so a key present in both lists ends up
            // "false".
            string[] hide = textHide.Text.Split("-".ToCharArray());
            foreach (string str in hide)
            {
                if (str != string.Empty)
                {
                    mAppSettings.Set(str, "false");
                }
            }
            #endregion

            #region Appearance

            mAppSettings.Set("Language", DropListDefaultLanuage.SelectedValue);
            mAppSettings.Set("Theme", DropListThemes.SelectedValue);
            mAppSettings.Set("ShowLinkOnTop", checkShowLinkOnTop.Checked ? "Yes" : "No");

            #endregion

            #region MPP Path
            // Deletes ServerLink1, ServerLink2 and so on until a removal fails, so the whole
            // numbered run is cleared before it is rewritten.
            int itemsCount = 1;
            while (mAppSettings.Remove("ServerLink" + itemsCount)) { itemsCount++; }

            // The list arrives joined by "*" with a leading "*", so element 0 is empty. For
            // example "*\\a*\\b" gives three elements, and the loop writes ServerLink2 = "\\b",
            // then ServerLink1 = "\\a".
            string[] values = textServerLink.Text.Split("*".ToCharArray());
            // The new entries are inserted with the "server link" comment as their anchor; the
            // comment is created when it is missing.
            object theKey = mAppSettings.GetComment("server link");
            if (theKey == null)
            {
                theKey = mAppSettings.CreateComment("server link");
            }
            // Counts down from the last element to 1; element 0 is never written, and an empty
            // element is skipped without renumbering the others.
            itemsCount = values.Length - 1; // there is an * in the beginning
            while (itemsCount > 0)
            {
                string value = values[itemsCount];
                if (value != string.Empty)
                {
                    mAppSettings.Insert("ServerLink" + itemsCount, value, theKey);
                }
                itemsCount--;
            }
            #endregion

            #region DSN
            mAppSettings.Set("ODBC_USE", radioAllDSN.Checked ? "Yes" : "No");
            // In all-DSN mode the stored allowed list is left as it was, so switching back to
            // restricted mode shows the earlier selection.
            if (!radioAllDSN.Checked)
            {
                mAppSettings.Set("ODBC_ALLOWED_DSN_LIST", textAllow.Text);
            }
            #endregion

            // Application settings are saved before web.config is edited below, so they are stored
            // even if that edit throws.
            mAppSettings.Save();

            #region SharePoint User
            // The credentials are written only when the user name or password differs from
            // web.config; a change also creates any missing attribute and turns impersonation on.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Server.MapPath("../web.config"));
            string xmlPath = "/configuration/system.web/identity";
            XmlNode xNode = xmlDoc.SelectSingleNode(xmlPath);
            XmlAttribute xIdentity = xNode.Attributes["impersonate"];
            XmlAttribute xEnable = xNode.Attributes["userName"];
            XmlAttribute xPwd = xNode.Attributes["password"];
            if (textSharePointUserName.Text != (xEnable == null ? "" : xEnable.Value) || textSharePointPassword.Text != (xPwd == null ? "" : xPwd.Value))
            {
                if (xEnable == null) xEnable = xNode.Attributes.Append(xmlDoc.CreateAttribute("userName"));
                if (xPwd == null) xPwd = xNode.Attributes.Append(xmlDoc.CreateAttribute("password"));
                xEnable.Value = textSharePointUserName.Text;
                xPwd.Value = textSharePointPassword.Text;
                xIdentity.Value = "true";
            }
            // web.config is written back even when nothing changed. ASP.NET watches this file and
            // by default restarts the application when it is saved.
            xmlDoc.Save(Server.MapPath("../web.config"));
            #endregion
        }

        protected void SetBrowseOnlyDWP(string newURL)
        {
            try
            {
                FileStream fs;
                string streamRow;

                // The whole file is read into memory first because the StreamWriter below
                // truncates the same path when it opens.
                fs = new System.IO.FileStream(Server.MapPath(@"../SharePoint/ProjectViewer_DropDown.dwp"), FileMode.Open);
                byte[] byteArray = new byte[fs.Length];
                fs.Read(byteArray, 0, byteArray.Length);
                fs.Close();
                using (MemoryStream rStream = new MemoryStream(byteArray))
                using (StreamReader sReader = new StreamReader(rStream))
                using (StreamWriter sWriter = new StreamWriter(Server.MapPath(@"../SharePoint/ProjectViewer_DropDown.dwp")))
                {
                    if (!newURL.EndsWith("/")) newURL = newURL + "/";
                    while (!sReader.EndOfStream) //reading
                    {
                        streamRow = sReader.ReadLine();
                        // The whole matching line is replaced with two-space indentation, so
                        // anything else on that line is lost.
                        if (streamRow.Contains("url=") || streamRow.Contains("url ="))
                        {
                            streamRow = "  url=\"" + newURL + "\";";
                        }
                        sWriter.WriteLine(streamRow); //writing
                    }
                    sReader.Close();
                    sWriter.Close();
                }
            }
            catch { }

        }

        /// <summary>
        /// Rewrites ProjectViewer_BrowseOnly.dwp so each line containing "ContentLink" points to
        /// CustomOpenSharePoint.aspx under the given URL. It reads the file into memory before
        /// reopening it for writing, and any error is swallowed.
        /// </summary>
        protected void SetDropDownDWP(string newURL)
        {
            try
            {
                FileStream fs;
                string streamRow;

                fs = new System.IO.FileStream(Server.MapPath(@"../SharePoint/ProjectViewer_BrowseOnly.dwp"), FileMode.Open);
                byte[] byteArray = new byte[fs.Length];
                fs.Read(byteArray, 0, byteArray.Length);
                fs.Close();
                using (MemoryStream rStream = new MemoryStream(byteArray))
                using (StreamReader sReader = new StreamReader(rStream))
                using (StreamWriter sWriter = new StreamWriter(Server.MapPath(@"../SharePoint/ProjectViewer_BrowseOnly.dwp")))
                {
                    if (!newURL.EndsWith("/")) newURL = newURL + "/";
                    while (!sReader.EndOfStream) //reading
                    {
                        streamRow = sReader.ReadLine();
                        if (streamRow.Contains("ContentLink"))
                        {
                            streamRow = "<ContentLink xmlns=\"http://schemas.microsoft.com/WebPart/v2/PageViewer\">" + newURL + "CustomOpenSharePoint.aspx</ContentLink>";
                        }
                        sWriter.WriteLine(streamRow); //writing
                    }
                    sReader.Close();
                    sWriter.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs after Page_Load on a postback, when mLang is still null; it saves first, then loads
        /// the newly stored language and refills the page.
        /// </summary>
        protected void btnOK_Click(object sender, EventArgs e)
        {
            SaveValues();

            // Re-read after saving so a language just picked in the drop-down takes effect on this
            // response.
            DefaultLanguage = mAppSettings.Get("Language");

            Utils.SetLanguage(this, DefaultLanguage);
            // Must be loaded before SetLanguage and LoadValues, which both read localized text
            // through mLang.
            mLang = Utils.LoadLanguage(DefaultLanguage);
            SetLanguage();
            // Refills every control from the saved settings, so the page shows the values that
            // were actually stored.
            LoadValues();
        }
    }
}
