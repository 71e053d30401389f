/*
 * Lists the projects offered by the session's central-server object and opens one picked either by
 * a hidden-field post with Operation set to OPEN or by a project name in the "project" query
 * string. The list is fetched on first load and kept in ViewState for postbacks. Opening builds an
 * MSPCID=(id) connection string for Utils.OpenMppFile, then registers a client script that calls
 * Open with the encoded file name, or Close when no file was returned.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using EltaVo;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;
using A = Velvario.MPPPCL.Drawing.Api;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Export;
namespace Velvario.Web
{
    public class MSPCentralProjects : Page
    {

        protected Lang lang = new Lang();

        protected string Title = "";

        protected string LoggedUserName = "";

        protected ArrayList Projects = new ArrayList();

        #region MSPCProjects

        protected HtmlForm frmOpenODBC;
        protected HtmlInputHidden SortByField, SortByType, ProjectID, Operation;
        protected HtmlInputButton btnOpen;

        #endregion MSPCProjects

        #region Page

        protected void Page_Load(object sender, EventArgs e)
        {
            lang = Utils.LoadLanguage();
            SetLanguage();

            bool openProject = !string.IsNullOrEmpty(Request.QueryString["project"]);

            // Postbacks restore the list from ViewState instead of asking the server again, so
            // NameToID and the count check see the list that was first rendered.
            if (!IsPostBack)
                GetProjects();
            else
                Projects = (ArrayList)ViewState["Projects"];
            if (Projects.Count <= 0)
            {
                btnOpen.Visible = false;
            }

            if (Operation.Value == "OPEN" || openProject)
            {
                if (openProject)
                {
                    // Maps the query-string name to an ID over the loaded list; an unmatched name
                    // gives "", so nothing below runs.
                    this.ProjectID.Value = NameToID(this.Request.QueryString["project"]);

                }
                if (ProjectID.Value != "")
                {
                    // A ProjectID of "42" becomes the connection string "MSPCID=(42)".
                    int lProjectID = int.Parse(ProjectID.Value);
                    string psConnectType = "MSPCID=(" + lProjectID.ToString() + ")";

                    MPPFile openFile = Utils.OpenMppFile(psConnectType, string.Empty, lang);
                    string sScript = string.Empty;
                    if (openFile != null)
                    {
                        // URL-encoding the file name keeps it usable inside the quoted script
                        // argument.
                        sScript = "<script>Open('" + HttpUtility.UrlEncode(openFile.mFileName) + "');</script>";
                    }
                    else
                    {
                        sScript = "<script>Close();</script>";
                    }
                    this.ClientScript.RegisterStartupScript(typeof(Page), "closescript", sScript);

                }
            }
        }

        private bool GetProjects()
        {
            EltaVo.MPPCentral centObj = (EltaVo.MPPCentral)Session["MSPCentral"];

            SortedList lProjects = centObj.GetProjects();
            Projects.AddRange(lProjects.Values);

            // Save Projects in ViewState
            ViewState["Projects"] = Projects;

            return true;
        }

        /// <summary>
        /// Compares names exactly, and with duplicate names the last match in the list wins.
        /// </summary>
        private string NameToID(string name)
        {
            string result = "";
            foreach (EltaVo.MPPCentral.Project pr in Projects)
            {
                if (pr.Name == name)
                    result = pr.ID.ToString();
            }

            return result;
        }

        private void WriteError(string sMessage, System.Drawing.Color clColor)
        {
            string sScript;

            sScript = string.Format("<SCRIPT language='javascript'>alert('{0}')</SCRIPT>",
                sMessage.Replace(Environment.NewLine, "\\n"));
            ClientScript.RegisterStartupScript(typeof(Page), "ErrorMessage", sScript);
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        #endregion Page

        private void SetLanguage()
        {
            if (lang != null)
            {   // Set Text
                Title = Utils.LangValue(lang, "kFRMMSP");
                this.btnOpen.Value = Utils.LangValueAp(lang, "kOpen");
            }
        }
    }
}
