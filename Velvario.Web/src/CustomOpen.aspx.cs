/*
 * Accepts an uploaded project file on postback and, when its name ends in .mpp in any letter case,
 * passes its stream, its name and the session's language to Utils.OpenMppFile, then redirects to
 * tViews.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Velvario.MPPPCL.Import;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support;

namespace Velvario.Web
{
    public class CustomOpen : System.Web.UI.Page
    {
        protected HtmlForm formOpen;
        protected FileUpload txtMPPFile;
        protected Button cmdSubmit;

        protected void Page_Load(object sender, EventArgs e)
        {

            if (this.IsPostBack)
            {

                if (txtMPPFile.HasFile)
                {
                    // Lowercasing first lets names such as PLAN.MPP pass; any other upload, or
                    // none, just shows the form again with no message.
                    if (txtMPPFile.FileName.ToLower().EndsWith(".mpp"))
                    {
                        Lang lang = Session["language"] as Lang;
                        Utils.OpenMppFile(txtMPPFile.PostedFile.InputStream, txtMPPFile.PostedFile.FileName, "", lang);
                        Response.Redirect("tViews.aspx");

                    }
                }

            }

        }
    }
}
