namespace Velvario.Web
{
    public partial class License
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::System.Web.UI.WebControls.Label lblLicenseTypeText;

        protected global::System.Web.UI.WebControls.Label lblLicenseType;

        protected global::System.Web.UI.WebControls.Label lblGetLicense;

        protected global::System.Web.UI.WebControls.TextBox tbKey;

        protected global::System.Web.UI.WebControls.Button btnAccept;

        protected global::System.Web.UI.WebControls.Label lblNotValid;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvKey;

        protected global::System.Web.UI.WebControls.HyperLink hlClose;
    }
}
