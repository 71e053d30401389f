using System;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print
{
    /// <summary>
    /// Base of the e-mail page (Migrated_SendEmail): a view's mail carries the view's print pages
    /// as a PDF, made here before the page reads it from the session.
    /// </summary>
    public class SendEmail : System.Web.UI.Page
    {
        protected string mppfile;
        protected MPPFile mpp;

        protected override void OnLoad(EventArgs e)
        {
            Session["PrintPDFContent"] = null;
            if (Convert.ToString(Session["ShareLinkForEmail"]) == "" && Convert.ToString(Session["EmailChangesSummary"]) == "")
            {
                // A view that cannot be printed is sent without the attachment.
                try { PrintPage.MakePDF(this); }
                catch (Exception) { Session["PrintPDFContent"] = null; }
            }
            base.OnLoad(e);
        }
    }
}
