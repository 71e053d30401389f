/*
 * Sets up application-wide and per-session state for the web app. Application_Start runs once,
 * filling static fields and Application entries (mode, connection string, promo images, PIN and
 * locale flags, ODBC settings) from appSettings, creating the license object and mapping the
 * persistent-connection route. Session_Start then reads that Application state and further
 * appSettings to give each new session its language, theme, mail, pagination and view settings,
 * plus one configured OAuth consumer per cloud storage service. Session_End clears the session's
 * file location and removes the session from the shared Users registry, so it depends on
 * Application_Start having created Users.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Support.License;
using DorvaTix;
using EltaVo;
using Microsoft.Win32;

namespace Velvario.Web
{
	/// <summary>
	/// Its static fields last for the whole app domain and are filled in Application_Start, so
	/// reading them before that event runs gives null or the initial values.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		// --- consts and static data ---
		public static HttpApplicationState GlobalApp = null;
		/// <summary>
		/// Registry of sessions created at startup; Session_End calls RemoveSession on it with each
		/// ending session's ID.
		/// </summary>
		public static UsersManagement Users = null;
		/// <summary>
		/// License state built once at startup from the stored key and install date; null before
		/// Application_Start.
		/// </summary>
		public static LicenseLogic License = null;

		//VelvarioProject Server
		public static bool HPPMode = false;

		// Application Update
		public static bool AllowUpdate = true;

		/// <summary>
		/// Static initializers run in declaration order when the class is first touched, and
		/// HPPMode is already false by then, so these four strings take the second branch; setting
		/// HPPMode later does not recompute them.
		/// </summary>
		public static string ProductName = HPPMode ? "Velvario Project Server" : "Project Viewer 365";
        public static string Copyright = HPPMode ? "Copyright © 2002-2016 Velvario" : "Copyright © 2002-2016 Sample Vendor";
        public static string Company = HPPMode ? "Velvario" : "Sample Vendor";
		public static string URL = HPPMode ? "http://www.velvario.com" : "http://www.vendor-b.example";

		/// <summary>
		/// Enterprise server
		/// </summary>
		public static bool Enterprise = false;
				
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			components = new System.ComponentModel.Container();
		}
		
		private void Application_Start(Object sender, EventArgs e)
		{
			GlobalApp = Application;
			// Print controls must not make the request threads wait on a Windows Forms message loop (outgoing calls hung).
			System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;

			Users = new UsersManagement(true);

			string App_Key = LicenseSettings.ReadKey();
			// The restriction type follows the static Enterprise flag, which is false unless it is
			// changed before this point, giving Workgroup.
			License = new LicenseLogic(
				App_Key,
				LicenseLogic.PlatformType.Web,
				LicenseLogic.ApplicationType.Desktop,
				LicenseLogic.ProductType.Project,
				LicenseLogic.VersionType.Standard,
				(Global.Enterprise) ? LicenseLogic.RestrictionType.EnterpriseServer : LicenseLogic.RestrictionType.Workgroup,
				LicenseSettings.InstallDate(),
				0
			);

			//Add Mode to application
			NameValueCollection oConfig = System.Configuration.ConfigurationManager.AppSettings;
			// Adds whatever appSettings holds, which is null when the key is absent; the check
			// below turns null or empty into an empty string so the ToString calls that follow
			// cannot throw.
			Application.Add("ApplicationMode", oConfig["ApplicationMode"]);

			if (Application["ApplicationMode"] == null || Application["ApplicationMode"].ToString() == "")
			{
				Application["ApplicationMode"] = "";
			}
			
			// Only the exact, case-sensitive modes PPV and HPVHOSTING get a Connection entry; in
			// other modes Application["Connection"] is never added.
			if (Application["ApplicationMode"].ToString() == "PPV" || Application["ApplicationMode"].ToString() == "HPVHOSTING")
			{
				Application.Add("Connection", oConfig["SQLConnectionString"]);
			}

			// The promo list is always stored, even when empty, because Session_Start casts
			// Application["Promo"] and reads its Count.
			SortedList oPromo = new SortedList();
			Application.Add("Promo", oPromo);
			if (Application["ApplicationMode"].ToString() == "DEMO")
			{
				// Walks demo_promo_1, demo_promo_2 and so on, stopping at the first missing key;
				// an empty value skips that number without ending the loop. With 1="a", 2="" and
				// 3="b" and no 4, the list gets promo1.png mapped to a and promo3.png mapped to b.
				for (int imageIndex = 1; oConfig["demo_promo_" + imageIndex.ToString()] != null; imageIndex++)
				{
					string url = oConfig["demo_promo_" + imageIndex.ToString()];
					if (url != string.Empty)
					{
						oPromo.Add("Images/promo" + imageIndex.ToString() + ".png", url);
					}
				}
			}

			// The PINRequired key must exist, because ToLower is called on its value directly; the
			// match ignores case, whereas UseClientLocale on the next line needs the exact text
			// "Yes".
			Application.Add("PINRequired", oConfig["PINRequired"].ToLower()=="yes");
			// Stored as a boxed bool; Session_Start casts it back with (bool) to decide whether to
			// force the session LCID.
			Application.Add("UseClientLocale", (oConfig["UseClientLocale"]=="Yes") ? true : false);

			Application.Add("ODBC_USE", oConfig["ODBC_USE"]);
			Application.Add("ODBC_ALLOWED_DSN_LIST", oConfig["ODBC_ALLOWED_DSN_LIST"]);
			// Empty DSN list shared by all sessions; nothing in this method fills it.
			System.Collections.SortedList oDSN = new System.Collections.SortedList();
			Application.Add("DSN", oDSN);

			// Both paths point at the app domain's relative search path, the folder ASP.NET probes
			// for private assemblies.
			Velvario.MPPPCL.Mpp.MPPFile.AppPath = 
				System.AppDomain.CurrentDomain.RelativeSearchPath;
			Velvario.MPPPCL.Mpp.MPPFile.SettingsPath = 
				System.AppDomain.CurrentDomain.RelativeSearchPath;

			// Routes "echo" and any "echo/..." subpath to PresentationConnection as a persistent
			// connection.
			SignalR.RouteExtensions.MapConnection<Velvario.Web.PresentationConnection>(
				System.Web.Routing.RouteTable.Routes, "echo", "echo/{*operation}");
		}

		/// <summary>
		/// No application-level work on shutdown, on errors or per request; cleanup is done per
		/// session in Session_End instead.
		/// </summary>
		private void Application_End(Object sender, EventArgs e)
		{
		}

		private void Application_Error(Object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Builds the new session's state in a fixed order: PIN check, version, language and
		/// culture, theme, mail, timeout, view flags, pagination, cloud consumers, then a random
		/// promo pick.
		/// </summary>
		private void Session_Start(Object sender, EventArgs e)
		{
			bool PINValid = false;
			// A session counts as PIN-validated only if a PIN cookie is present and Utils.CheckPIN
			// accepts its value; otherwise PINValid stays false.
			if (HttpContext.Current.Request.Cookies["PIN"] != null)
			{
				PINValid = Utils.CheckPIN(HttpContext.Current.Request.Cookies["PIN"].Value);
			}

			Session.Add("PINValid", PINValid);
			
			NameValueCollection oConfig = System.Configuration.ConfigurationManager.AppSettings;
			
			Assembly a = Assembly.GetExecutingAssembly();
			// Four-part version of the executing assembly, such as 1.2.3.4.
			string Version = a.GetName().Version.ToString();

			Session.Add("Version", Version);

			Velvario.MPPPCL.Mpp.Lang UserLang;
			
			string strDefaultLang = oConfig["Language"];
			// The configured language is passed in and the loaded Lang's ShortLanguage replaces
			// it, so the cookie and languageName hold the value LoadLanguage settled on rather
			// than the raw setting.
			UserLang = Utils.LoadLanguage(strDefaultLang);
			strDefaultLang = UserLang.ShortLanguage;
									
			//Coookie
			Utils.SetLanguageCookie(Response, strDefaultLang);

			//session.LCID is using in our EncodeText function
			if (!(bool)Application["UseClientLocale"])
			{
				// Setting HttpSessionState.LCID also sets the current thread's culture, so later
				// formatting on this request uses the language's culture.
				Session.LCID = UserLang.ApplicationCulture.LCID;
			}

			// Captured after the LCID step so it reflects the thread culture that step may have
			// set.
			UserLang.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
		
			Session.Add("languageName", strDefaultLang);
			Session.Add("language", UserLang);
			
			string strDefaultTheme = oConfig["Theme"];
			// If the configured theme fails to load, StandardRibbon is tried instead; a failure on
			// that second try is not caught and escapes Session_Start.
			try
			{
				Utils.LoadTheme(strDefaultTheme);
			}
			catch
			{
				strDefaultTheme = "StandardRibbon";
				Utils.LoadTheme(strDefaultTheme);
			}
			
			//Email settings
			string SMTPServerName	= oConfig["SMTPServerName"];
			// Convert.ToInt32 returns 0 for a missing SMTPServerPort, while SMTPServerSSL must be
			// present because ToLower is called on its value.
			int    SMTPServerPort	= Convert.ToInt32(oConfig["SMTPServerPort"]);
			bool   SMTPServerSSL	= (oConfig["SMTPServerSSL"].ToLower() == "yes") ? true : false;
			string SMTPServerUser	= oConfig["SMTPServerUser"];
			string SMTPServerPassword = oConfig["SMTPServerPassword"];
			string MailSender		= oConfig["MailSender"];
			string MailBCC			= oConfig["MailBCC"];
			string MailBody			= oConfig["MailBody"];
			string UrlLocation      = oConfig["UrlLocation"];

			Session.Add("SMTP", SMTPServerName);
			Session.Add("SMTPPort", SMTPServerPort);
			Session.Add("SMTPSSL", SMTPServerSSL);
			Session.Add("SMTPUser", SMTPServerUser);
			Session.Add("SMTPPass", SMTPServerPassword);
			Session.Add("MailSender", MailSender);
			Session.Add("MailBCC", MailBCC);
			Session.Add("MailBody", MailBody);
			Session.Add("EmailLocation", UrlLocation);
			
			//Session Timeout
			string strSessionTimeout = oConfig["Session_UseTimeout"];
			// Session_Timeout is parsed with int.Parse even when Session_UseTimeout is not "Yes",
			// so it must hold an integer; the value, in minutes, is applied only for an exact
			// "Yes".
			int Session_Timeout = int.Parse(oConfig["Session_Timeout"]);
			if(strSessionTimeout=="Yes")
			{
				Session.Timeout = Session_Timeout;
			}

			string strLogOffRedirectTo = oConfig["LogOff_RedirectTo"];
			string strBarFormatEnabled = oConfig["BarFormat_Enabled"];
			string strShowLinkOnTop=oConfig["ShowLinkOnTop"];
			string strLoadSubprojects=oConfig["LoadSubprojects"];
			string strAllowNetworkPaths = oConfig["AllowNetworkPaths"];
			string strDisableCaching = oConfig["DisableCaching"];
			Session.Add("LogOff_RedirectTo", strLogOffRedirectTo);
			// Each flag is true only for the exact, case-sensitive text "Yes"; "yes" or a missing
			// key gives false.
			Session.Add("BarFormat_Enabled", (strBarFormatEnabled=="Yes")?true:false);
			Session.Add("ShowLinkOnTop", (strShowLinkOnTop=="Yes")?true:false);
			Session.Add("LoadSubprojects", (strLoadSubprojects=="Yes")?true:false);
			Session.Add("AllowNetworkPaths", (strAllowNetworkPaths=="Yes") ? true : false);
			Session.Add("DisableCaching", (strDisableCaching=="Yes") ? true : false);
			
			Session.Add("OpenResourcePool", true);

			Session.Add("MSPCentral", new MPPCentral());
            Session.Add("OpenResourcePoolStarted",false);
            Session.Add("OpenLinksBetweenStarted",false);
            Session.Add("OpenCompareStarted",false);
            Session.Add("OpenCompareTable", "Entry");

			Session.Add("LinksBetweenProjectType",-1);
			Session.Add("LinksBetweenProjectValue","");
			
			Session.Add("isSwitchFilter",false);
			Session.Add("isHighlightFilter",false);
			Session.Add("OutlineLevel",0);
			
			string strPaginationEnabled=oConfig["Pagination_Enabled"];
			string strTasksPageSize=oConfig["Pagination_TasksPageSize"];
			string strResourcesPageSize=oConfig["Pagination_ResourcesPageSize"];
			Session.Add("Pagination_Enabled",strPaginationEnabled=="Yes");
			// A missing page-size key becomes 0 through Convert.ToInt32; paging starts on page 1
			// with no reset pending.
			Session.Add("Pagination_TasksPageSize",Convert.ToInt32(strTasksPageSize));
			Session.Add("Pagination_ResourcesPageSize",Convert.ToInt32(strResourcesPageSize));
			Session.Add("Pagination_CurrentPage",1);
			Session.Add("Pagination_Reset",false);

			Session.Add("presentationId", String.Empty);
			Session.Add("presentationName", String.Empty);

			// One OAuth consumer per storage service is created for each session, with client
			// credentials from appSettings and fixed authorize and token endpoints; Google Drive,
			// OneDrive and Basecamp also get a scope or application name, and SharePoint gets only
			// a token endpoint.
			DropboxConsumer dropboxConsumer = new DropboxConsumer();
			dropboxConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["DropBoxAppKey"];
			dropboxConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["DropBoxAppSecret"];
			dropboxConsumer.config.authorizeUri = "https://www.dropbox.com/1/oauth2/authorize";
			dropboxConsumer.config.tokenUri = "https://api.dropbox.com/1/oauth2/token";
			Session["dropboxConsumer"] = dropboxConsumer;

			BoxConsumer boxConsumer = new BoxConsumer();
			boxConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["BoxClientId"];
			boxConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["BoxClientSecret"];
			boxConsumer.config.authorizeUri = "https://www.box.com/api/oauth2/authorize";
			boxConsumer.config.tokenUri = "https://www.box.com/api/oauth2/token";
			Session["boxConsumer"] = boxConsumer;

			GoogleDriveConsumer googleDriveConsumer = new GoogleDriveConsumer();
			googleDriveConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["googleConsumerKey"];
			googleDriveConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["googleConsumerSecret"];
			googleDriveConsumer.config.authorizeUri = "https://accounts.google.com/o/oauth2/auth?prompt=select_account";
			googleDriveConsumer.config.tokenUri = "https://accounts.google.com/o/oauth2/token";
			googleDriveConsumer.config.scope = "https://www.googleapis.com/auth/drive+https://www.googleapis.com/auth/drive.install";
			Session["googledriveConsumer"] = googleDriveConsumer;
			OneDriveConsumer oneDriveConsumer = new OneDriveConsumer();
			// OneDrive credentials start as null and are assigned further down, once the request
			// host is known.
			oneDriveConsumer.config.appKey = null;
			oneDriveConsumer.config.appSecret = null;
			oneDriveConsumer.config.authorizeUri = "https://login.live.com/oauth20_authorize.srf";
			oneDriveConsumer.config.tokenUri = "https://login.live.com/oauth20_token.srf";
			oneDriveConsumer.config.scope = "wl.skydrive_update wl.contacts_skydrive";
			Session["onedriveConsumer"] = oneDriveConsumer;

			OneDriveBusinessForWebConsumer oneDriveBusinessForWebConsumer = new OneDriveBusinessForWebConsumer();
			oneDriveBusinessForWebConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["oneDriveBusinessAppKey"];
			oneDriveBusinessForWebConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["oneDriveBusinessAppSecret"];
			oneDriveBusinessForWebConsumer.config.authorizeUri = "https://login.microsoftonline.com/common/oauth2/authorize";
			oneDriveBusinessForWebConsumer.config.tokenUri = "https://login.microsoftonline.com/common/oauth2/token";
			Session["onedrivebusinessConsumer"] = oneDriveBusinessForWebConsumer;
			SharepointConsumer sharepointConsumer = new SharepointConsumer();
			sharepointConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["sharePointAppKey"];
			sharepointConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["sharePointAppSecret"];
			sharepointConsumer.config.tokenUri = "https://login.microsoftonline.com/common/oauth2/token";
			Session["sharepointConsumer"] = sharepointConsumer;
			BasecampConsumer basecampConsumer = new BasecampConsumer();
			basecampConsumer.appName = System.Configuration.ConfigurationManager.AppSettings["baseCampApplicationName"];
			basecampConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["baseCampClientConsumerKey"];
			basecampConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["baseCampConsumerSecret"];
			basecampConsumer.config.authorizeUri = "https://launchpad.37signals.com/authorization/new?type=web_server";
			basecampConsumer.config.tokenUri = "https://launchpad.37signals.com/authorization/token?type=web_server";
			Session["basecampConsumer"] = basecampConsumer;
			
			string hostName = System.Web.HttpContext.Current.Request.Url.Authority;
			// Default OneDrive credentials; the host checks below replace them only when both keys
			// of the matching alternative pair exist.
			oneDriveConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["pp365OneDriveClientId"];
			oneDriveConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["pp365OneDriveClientSecret"];

			// The test is a case-sensitive substring match on Request.Url.Authority, which
			// includes any port, so "localhost:8080" matches as well. Development hosts may swap
			// both OneDrive and Basecamp credentials, while the other listed host swaps only
			// OneDrive.
			if (hostName.Contains("devhost.example") || hostName.Contains("localhost"))
			{
				if (System.Configuration.ConfigurationManager.AppSettings["planetariaOneDriveClientId"] != null &&
					System.Configuration.ConfigurationManager.AppSettings["planetariaOneDriveClientSecret"] != null)
				{
					oneDriveConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["planetariaOneDriveClientId"];
					oneDriveConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["planetariaOneDriveClientSecret"];
				}

				if (System.Configuration.ConfigurationManager.AppSettings["localhostBaseCampClientConsumerKey"] != null &&
				System.Configuration.ConfigurationManager.AppSettings["localhostBaseCampConsumerSecret"] != null)
				{
					basecampConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["localhostBaseCampClientConsumerKey"].ToString();
					basecampConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["localhostBaseCampConsumerSecret"].ToString();
				}
			}
			else if (hostName.Contains("customer.example"))
			{
				if (System.Configuration.ConfigurationManager.AppSettings["goberkOneDriveClientId"] != null &&
					System.Configuration.ConfigurationManager.AppSettings["goberkOneDriveClientSecret"] != null)
				{
					oneDriveConsumer.config.appKey = System.Configuration.ConfigurationManager.AppSettings["goberkOneDriveClientId"];
					oneDriveConsumer.config.appSecret = System.Configuration.ConfigurationManager.AppSettings["goberkOneDriveClientSecret"];
				}
			}

			// Random.Next excludes its upper bound, so with 3 promo entries imageId is 0, 1 or 2,
			// and the image path and URL are taken from that same index. Outside DEMO mode the
			// list is empty and neither Promo_Image nor Promo_URL is added.
			SortedList promoImages = (SortedList)Application["Promo"];
			if (promoImages.Count > 0)
			{
				Random rand = new Random();
				int imageId = rand.Next(0, promoImages.Count);
				Session.Add("Promo_Image", promoImages.GetKey(imageId));
				Session.Add("Promo_URL", promoImages.GetByIndex(imageId));
			}
		}

		private void Session_End(Object sender, EventArgs e)
		{
			// ClearLocation is called even when no fileLocation was stored, in which case it
			// receives null; the session is then removed from Users by its ID.
			object o = Session["fileLocation"];
			FileLocation fileLoc = null;

			if (o != null)
				fileLoc = (FileLocation) o;

			FileLocation.ClearLocation(fileLoc);
			
			Users.RemoveSession(Session.SessionID);
		}
	}
}
