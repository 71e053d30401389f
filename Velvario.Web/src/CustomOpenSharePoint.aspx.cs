/*
 * Does all its work in cmdSubmit_Click, since Page_Load is empty. That handler reads an uploaded
 * .mpp file fully into memory and sends the bytes, with the UploaderPassword app setting, to the
 * uploader service. It then writes a script into the response that opens tViews.aspx in a new
 * window, with the identifier the service returned as the mppfile query value.
 */
using System;
using System.Configuration;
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
    public class CustomOpenSharePoint : System.Web.UI.Page
    {
        protected HtmlForm formOpen;
        protected System.Web.UI.ScriptManager ScriptManager;
        protected FileUpload txtMPPFile;
        protected Button cmdSubmit;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void cmdSubmit_Click(object sender, EventArgs e)
        {

            if (txtMPPFile.HasFile)
            {
                if (txtMPPFile.FileName.ToLower().EndsWith(".mpp"))
                {
                    // The buffer is sized from the stream's Length, so it holds the whole upload
                    // at once.
                    byte[] data = new byte[txtMPPFile.PostedFile.InputStream.Length];
                    // Rewinds the stream so the read starts at the first byte, not wherever an
                    // earlier reader left it.
                    txtMPPFile.PostedFile.InputStream.Position = 0;
                    txtMPPFile.PostedFile.InputStream.Read(data, 0, data.Length);

                    Velvario.Web.Files.Uploader up = new Files.Uploader();
                    string login=ConfigurationManager.AppSettings["UploaderPassword"].ToString();
                    string lsMPPOid = up.UploadFile(data,login);

                    string script = "<script>window.open('tViews.aspx?mppfile=" + lsMPPOid + "');</script>";

                    Response.Write(script);

                }
            }

        }
    }
}
