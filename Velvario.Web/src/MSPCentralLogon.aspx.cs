/*
 * Shows a logon form for a project server whose URL and account mode come from request cookies,
 * using a central-server object that the session holds under "MSPCentral". On first load it checks
 * those cookies and tests the connection. If the session object already carries a logon cookie, it
 * goes straight to the projects page; if not, it fills in the server label and a suggested
 * username. The Go button logs on with the typed credentials and, on success, remembers the
 * username in a cookie and redirects to the projects page. Failures show a client-side alert that
 * also posts CloseModalDialog to the parent window.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;

using EltaVo;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;
using A = Velvario.MPPPCL.Drawing.Api;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Export;
namespace Velvario.Web
{
    public class MSPCentralLogon : Page
    {
        protected string URL = "about:blank";
        private Lang lang;
        /// <summary>
        /// Localized texts filled by SetLanguage; mServer carries a $URL$ placeholder that is later
        /// replaced with the server address. All three stay null if no language loads.
        /// </summary>
        private string mServer, mNoUrl, mConnectionError;

        #region MSPCLogon

        protected string Title;
        protected HtmlForm Form1;
        protected Label lblServer, lblUsername;
        protected TextBox txtUsername;
        protected Label lblPassword;
        protected TextBox txtPassword;
        protected Button btnGo;
        protected Label lblError;
        protected Button btnCancel;

        #endregion MSPCLogon

        #region Page

        protected void Page_Load(object sender, EventArgs e)
        {
            // Must run before CheckPreconditions and SetWebBrowser, because they use the messages
            // and server text it fills in.
            SetLanguage();

            // Checks and form filling run only on the first request; on postbacks the controls
            // keep their posted values and btnGo_Click handles the logon.
            if (!IsPostBack && CheckPreconditions())
                SetWebBrowser();

            // Runs after SetWebBrowser may have filled txtUsername, so focus goes to the password
            // box when a name is already present.
            SetFocus();
        }



        protected void btnGo_Click(object sender, System.EventArgs e)
        {
            // Stays empty when either cookie is missing or logon is skipped, so the error label is
            // cleared rather than showing a message.
            string sError = "";
            EltaVo.MPPCentral centObj = (EltaVo.MPPCentral)Session["MSPCentral"];

            if (Request.Cookies["MSPCProjectServerURL"] != null &&
                Request.Cookies["MSPCWindowsUserAccount"] != null)
                // Logon to PS
                if (centObj.LogonToPS(Request.Cookies["MSPCProjectServerURL"].Value,
                    Request.Cookies["MSPCWindowsUserAccount"].Value.ToLower() == "true", txtUsername.Text, txtPassword.Text, out sError))
                {   // Go to Projects screen
                    // Response.Redirect ends the request here, so the error label below is only
                    // set when logon fails or is skipped.
                    ShowProjects();
                }

            lblError.Text = sError;
        }

        protected override void OnInit(EventArgs e)
        {
            // Attaches the Go handler before base.OnInit, so it is in place before postback events
            // are raised.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            btnGo.Click += new EventHandler(btnGo_Click);
        }

        #endregion Page

        private void SetLanguage()
        {
            lang = Utils.LoadLanguage();

            if (lang != null)
            {   // Set Text
                Title = lang.HPVDictionary["kFRMCentralLogon"].ToString();

                btnCancel.Text = Utils.LangValue(lang, "kCancel");
                lblUsername.Text = lang.HPVDictionary["kFRMMSP_Login_Username"].ToString() + ":";
                lblPassword.Text = lang.HPVDictionary["kFRMMSP_Login_Password"].ToString() + ":";
                mServer = lang.HPVDictionary["kFRMCentralLogon_Server"].ToString();
                mNoUrl = lang.HPVDictionary["kFRMCentralLogon_NoURL"].ToString();
                mConnectionError = lang.HPVDictionary["kFRMCentralLogon_MsgErrConnection"].ToString();
                // Removes the placeholder so the label shows the bare text until SetWebBrowser
                // inserts the actual address.
                lblServer.Text = mServer.Replace("$URL$", "");
            }
        }

        private void WriteError(string sMessage)
        {
            string sScript;

            // Newlines become \n escapes so the message stays on one line inside the JavaScript
            // string; after the alert, the script posts CloseModalDialog to the parent, targeting
            // the page's own origin.
            sScript = string.Format("<SCRIPT language='javascript'>alert(\"{0}\");var curDomain = location.protocol + '//' + location.host; var commandString = 'CloseModalDialog'; parent.postMessage(commandString,curDomain);</SCRIPT>",
                sMessage.Replace(Environment.NewLine, "\\n"));
            RegisterStartupScript("ErrorMessage", sScript);
        }

        #region CheckPreconditions

        private bool CheckPreconditions()
        {
            bool bReturn = false;

            // Stops on three cookie cases: no MSPCCollaborateUsing cookie, that cookie equal to
            // "2", or an empty server URL.
            if (Request.Cookies["MSPCCollaborateUsing"] == null ||
               Request.Cookies["MSPCCollaborateUsing"].Value == "2" ||
               Request.Cookies["MSPCProjectServerURL"].Value == string.Empty)
            {
                WriteError(mNoUrl);
                return false;
            }


            EltaVo.MPPCentral centObj = (EltaVo.MPPCentral)Session["MSPCentral"];

            // Check Connection
            uint iConnectionStatus = centObj.TestConnection(
                Request.Cookies["MSPCProjectServerURL"].Value, true);

            // Any nonzero status from TestConnection is treated as failure.
            if (iConnectionStatus != 0) // Test Connection failed
            {
                WriteError(mConnectionError);
                return false;
            }

            

            // Check if User is already logged on or if we need to logon first
            if (centObj.mCookie == string.Empty)
                bReturn = true;
            else
                ShowProjects();

            // True only when the session object has no logon cookie yet, meaning the form must be
            // shown; otherwise ShowProjects has already redirected.
            return bReturn;
        }

        /// <summary>
        /// Runs the same checks as CheckPreconditions but writes nothing and never redirects,
        /// returning true only when the connection test passes and a logon cookie exists. Being
        /// static, it reads the request and session from HttpContext.Current.
        /// </summary>
        public static bool LoggedIn()
        {
            HttpRequest Request = System.Web.HttpContext.Current.Request;
            System.Web.SessionState.HttpSessionState Session = System.Web.HttpContext.Current.Session;

            if (Request.Cookies["MSPCCollaborateUsing"] == null ||
               Request.Cookies["MSPCCollaborateUsing"].Value == "2" ||
               Request.Cookies["MSPCProjectServerURL"].Value == string.Empty)
                return false;

            EltaVo.MPPCentral centObj = (EltaVo.MPPCentral)Session["MSPCentral"];

            // Check Connection
            uint iConnectionStatus = centObj.TestConnection(
                Request.Cookies["MSPCProjectServerURL"].Value, true);

            if (iConnectionStatus != 0) // Test Connection failed
                return false;

            // Check if User is already logged on or if we need to logon first
            if (centObj.mCookie == string.Empty)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Scans every project from the session object and returns the ID of the last one whose
        /// Name matches exactly, or an empty string when none matches.
        /// </summary>
        public static string NameToID(string name)
        {
            string result = "";

            EltaVo.MPPCentral centObj = (EltaVo.MPPCentral)System.Web.HttpContext.Current.Session["MSPCentral"];

            SortedList projects = centObj.GetProjects();

            foreach (EltaVo.MPPCentral.Project pr in projects.Values)
            {
                if (pr.Name == name)
                    result = pr.ID.ToString();
            }

            return result;
        }

        #endregion CheckPreconditions

        #region SetWebBrowser

        private void SetWebBrowser()
        {
            string sServerURL = Request.Cookies["MSPCProjectServerURL"].Value;
            lblServer.Text = mServer.Replace("$URL$", sServerURL);

            // Cancel closes the dialog on the client only, with the same parent message WriteError
            // sends, so it causes no postback.
            btnCancel.Attributes.Add("onclick", "var curDomain = location.protocol + '//' + location.host; var commandString = 'CloseModalDialog'; parent.postMessage(commandString,curDomain);");

            // Password logon suggests the MSPCUsername cookie, or "Administrator" when it is
            // absent or empty; Windows account logon suggests GetUsername's result, or
            // "Anonymous".
            if (Request.Cookies["MSPCWindowsUserAccount"].Value.ToLower() != "true")
                txtUsername.Text = Request.Cookies["MSPCUsername"] != null && Request.Cookies["MSPCUsername"].Value != string.Empty ? Request.Cookies["MSPCUsername"].Value : "Administrator";
            else
                txtUsername.Text = GetUsername() != string.Empty ? GetUsername() : "Anonymous";
        }

        private void SetFocus()
        {
            if (txtUsername.Text != string.Empty)
                RegisterStartupScript("SetFocus", "<SCRIPT language='javascript'>document.getElementById('txtPassword').focus();</SCRIPT>");
            else
                RegisterStartupScript("SetFocus", "<SCRIPT language='javascript'>document.getElementById('txtUsername').focus();</SCRIPT>");
        }

        #endregion SetWebBrowser


        #region ShowProjects

        private void ShowProjects()
        {
            // Remember Username 
            SetUsername();

            // Swaps only the page name in the raw URL, so the query string carries over to the
            // projects page.
            Response.Redirect(Request.RawUrl.Replace("MSPCentralLogon", "MSPCentralProjects"));
        }

        #endregion ShowProjects


        #region IO

        private string GetUsername()
        {
            // Prefers the remembered MSPCWindowsUsername cookie, then the server's LOGON_USER
            // variable, and returns an empty string when neither gives a name.
            if (Request.Cookies["MSPCWindowsUsername"] != null && Request.Cookies["MSPCWindowsUsername"].Value != string.Empty)
                return Request.Cookies["MSPCWindowsUsername"].Value;
            else if (Request.ServerVariables["LOGON_USER"] != string.Empty)
                return Request.ServerVariables["LOGON_USER"];
            else
                return "";
        }

        private void SetUsername()
        {
            HttpCookie cookie = null;
            // The account mode picks the cookie that GetUsername and SetWebBrowser read back
            // later; both live for a year at path "/" so other pages can read them too.
            if (Request.Cookies["MSPCWindowsUserAccount"].Value.ToLower() != "true")
            {   // Password-based login => store username in MSPCUsername
                cookie = new HttpCookie("MSPCUsername", txtUsername.Text);
                cookie.Path = "/";
                cookie.Expires = System.DateTime.Now.AddYears(1);
                Response.Cookies.Add(cookie);
            }
            else
            {
                cookie = new HttpCookie("MSPCWindowsUsername", txtUsername.Text);
                cookie.Path = "/";
                cookie.Expires = System.DateTime.Now.AddYears(1);
                Response.Cookies.Add(cookie);
            }
        }
        #endregion IO
    }
}
