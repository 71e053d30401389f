namespace Velvario.Web
{
    public partial class PViews
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmMainForm;
        protected global::System.Web.UI.ScriptManager ScriptManager;
        protected global::System.Web.UI.WebControls.HyperLink SelectLanguage;
        protected global::System.Web.UI.WebControls.Label ProjectTitle;
        protected global::System.Web.UI.WebControls.Label ProjectDurationInfo;
        protected global::System.Web.UI.WebControls.HyperLink Help;
        protected global::System.Web.UI.WebControls.HyperLink Open;
        protected global::System.Web.UI.WebControls.HyperLink ViewsLink;
        protected global::System.Web.UI.WebControls.HyperLink Options;
        protected global::System.Web.UI.WebControls.HyperLink Home;
        protected global::System.Web.UI.WebControls.HyperLink Update;
        protected global::System.Web.UI.WebControls.HyperLink HyperLink1;
        protected global::System.Web.UI.WebControls.HyperLink HyperLink2;
    }
}
