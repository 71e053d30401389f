/*
 * Serves a JPEG preview of the left, center and right texts of a page header or footer. Page_Load
 * picks header or footer from the query string and reads the three texts from cookies. It converts
 * each text to RTF and passes them to the DrawHF method of the session's printer settings,
 * choosing the report or the other page settings. It then writes the image to the response, or
 * sends a blank white image when the session holds no settings.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Velvario;
using Velvario.Web;
using Velvario.Web.Print;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

public partial class Print_headerpreview : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentType = "image/jpeg";
        Response.Clear();
        Velvario.Web.Print.PrinterSettingsWeb ps = Session["PrinterSettingsWeb"] as Velvario.Web.Print.PrinterSettingsWeb;
        String sHeaderLeft = "";
        String sHeaderCenter = "";
        String sHeaderRight = "";
        // These dimensions size both the bitmap and the area DrawHF is told to fill, so the two
        // must stay equal.
        int iHeight = 70;
        int iWidth = 466;
        string sPart = "header";
        // Any part value other than "header", such as "footer", selects the footer cookies.
        if (Request.QueryString["part"] != null)
        {
            sPart = Request.QueryString["part"].ToString();
        }
        Font font = new Font("Arial", 16);
        SolidBrush brush = new SolidBrush(Color.Black);
        HttpCookie cookie;
        if (sPart == "header") cookie = Request.Cookies["HPVRtfHeader_Left"];
        else cookie = Request.Cookies["HPVRtfFooter_Left"];
        // A missing cookie leaves the text empty; present values are URL-decoded before use.
        if (cookie != null) sHeaderLeft = Server.UrlDecode(cookie.Value);
        if (sPart == "header") cookie = Request.Cookies["HPVRtfHeader_Center"];
        else cookie = Request.Cookies["HPVRtfFooter_Center"];
        if (cookie != null) sHeaderCenter = Server.UrlDecode(cookie.Value);
        if (sPart == "header") cookie = Request.Cookies["HPVRtfHeader_Right"];
        else cookie = Request.Cookies["HPVRtfFooter_Right"];
        if (cookie != null) sHeaderRight = Server.UrlDecode(cookie.Value);

        using (Bitmap bitmap = new Bitmap(iWidth, iHeight))
        {
            using (RichTextBox rtb = new RichTextBox())
            {
                // Setting Text and reading Rtf back turns plain text into an RTF document,
                // escaping characters that RTF treats as markup.
                rtb.Text = sHeaderLeft;
                sHeaderLeft = rtb.Rtf;

                rtb.Text = sHeaderCenter;
                sHeaderCenter = rtb.Rtf;

                rtb.Text = sHeaderRight;
                sHeaderRight = rtb.Rtf;
            }

            if (ps == null)
            {
                // Without printer settings (session expired) the preview is left blank, as DrawHF leaves an empty part.
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.White);
            }
            else if (ps.isReport)
            {
                ps.rb.PageSettings.DrawHF(bitmap, ps.rb.PageSettings.mFile, sHeaderLeft, sHeaderCenter, sHeaderRight, iWidth, iHeight, true);
            }
            else {
                ps.sc.PageSettings.DrawHF(bitmap, ps.sc.PageSettings.mFile, sHeaderLeft, sHeaderCenter, sHeaderRight, iWidth, iHeight, true);
            }        
            
            // The image is written straight into the response stream.
            bitmap.Save(Response.OutputStream, System.Drawing.Imaging.ImageFormat.Jpeg);

        }
    }
}
