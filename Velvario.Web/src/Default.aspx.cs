using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Velvario.MPPPCL.Drawing;
using Velvario.MPPPCL.Import;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support;
using Velvario.Web;

public class _Default : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Label labelInvalid;
    protected TextBox PIN;
    protected CheckBox remember;

    protected void Page_Load(object sender, EventArgs e)
    {
        //Total P3P Header value is 28 characters
        HttpContext.Current.Response.AddHeader("p3p", "CP=\"IDC DSP COR ADM DEVi TAIi PSA PSD IVAi IVDi CONi HIS OUR IND CNT\"");
        // Verify if we need to validate a pin code to be able
        // to access the application
        if (IsPostBack)
        {
            // Verify if the entered PIN is valid
            bool pinValid = Velvario.Web.Utils.CheckPIN(PIN.Text);
            // Stores the result of the PIN
            Session["PINValid"] = pinValid;

            // Show message if the PIN was invalid!
            labelInvalid.Visible = !pinValid;
            if (pinValid && remember.Checked)
            {
                // Store a cookie to reuse the PIN
                HttpCookie cookPIN = new HttpCookie("PIN", PIN.Text);
                cookPIN.Expires = DateTime.Now.AddMonths(6);
                cookPIN.HttpOnly = true;
                cookPIN.Secure = Request.IsSecureConnection;
                HttpContext.Current.Response.Cookies.Add(cookPIN);
            }
        }
        // Check if we need to do the validation at all!
        if ((bool)Application["PINRequired"])
        {
            // Check if the user entered a valid PIN already...
            if ((bool)Session["PINValid"])
            {
                // Page won't be shown and we will redirect to viewing page
                Response.Redirect("tViews.aspx");
            }
            // Otherwise this page will show with the PIN entry...
        }
        else
        {
            // Just automatically redirect as no PIN is required
            Response.Redirect("tViews.aspx");
        }
    }
}
