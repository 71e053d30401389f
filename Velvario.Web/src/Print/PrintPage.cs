using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Web.UI;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Velvario.PrintEngine;

namespace Velvario.Web.Print
{
    /// <summary>
    /// Base of the page that sends one print page as an image (Migrated_PrintPage); also makes the
    /// PDF of all print pages that the PDF export and the e-mail attachment read from the session.
    /// </summary>
    public class PrintPage : Page
    {
        protected string mError;

        /// <summary>Page pageIndex (from 1) of the view or report of the settings, from the cache or drawn anew.</summary>
        protected static Bitmap GetImage(Page page, PrinterSettingsWeb settings, int pageIndex)
        {
            Bitmap image = AbstractPrintFrames.GetImage(page, pageIndex);
            if (image != null) return image;
            IPrintable print = settings.isReport ? (IPrintable)settings.rb : settings.sc;
            Rectangle margins = new Rectangle(new Point(settings.MarginLeft, settings.MarginTop), settings.UsefulSizePixels);
            print.PrintStart(margins);
            image = new Bitmap(settings.PageSizePixels.Width, settings.PageSizePixels.Height);
            image.SetResolution(PrintManager.DPI, PrintManager.DPI);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                print.PrintPage(new PrintPageEventArgs(g, margins, new Rectangle(Point.Empty, settings.PageSizePixels), null), Math.Max(pageIndex, 1) - 1);
            }
            AbstractPrintFrames.AddToCache(page, pageIndex, image);
            return image;
        }

        /// <summary>
        /// The print pages of the request's view or report (mppfile, Report, ReportName) as a PDF, kept
        /// in Session["PrintPDFContent"] with its page count in Session["PrintPDFPageCount"].
        /// </summary>
        public static byte[] MakePDF(Page page)
        {
            AbstractPrintFrames.InitializeEngine(page);
            PrinterSettingsWeb settings;
            int count = AbstractPrintFrames.InitializeDataAfterEngine(page, out settings).NumberOfPages;
            PdfDocument pdf = new PdfDocument();
            for (int i = 1; i <= count; i++)
            {
                MemoryStream png = new MemoryStream();
                GetImage(page, settings, i).Save(png, ImageFormat.Png);
                PdfPage pdfPage = pdf.AddPage();
                pdfPage.Width = XUnit.FromPoint(settings.PageSizePixels.Width * 72.0 / PrintManager.DPI);
                pdfPage.Height = XUnit.FromPoint(settings.PageSizePixels.Height * 72.0 / PrintManager.DPI);
                using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
                    g.DrawImage(XImage.FromStream(png), 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
            }
            MemoryStream result = new MemoryStream();
            pdf.Save(result);
            page.Session["PrintPDFContent"] = result.ToArray();
            page.Session["PrintPDFPageCount"] = count;
            return result.ToArray();
        }
    }
}
