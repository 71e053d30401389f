using System;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.HReports;

namespace Velvario.Web.Print
{
    /// <summary>
    /// The page of one print run, read from the page-setup cookies (HPV*) that PrintManager and
    /// AbstractPrintFrames set and the page setup dialog changes; for a view (sc) or a report (rb).
    /// </summary>
    public class PrinterSettingsWeb
    {
        public ScreenControl sc;
        public ReportBase rb;
        public bool isReport { get { return rb != null; } }

        /// <summary>The whole sheet in pixels at PrintManager.DPI, turned for landscape.</summary>
        public Size PageSizePixels;
        /// <summary>The sheet less its margins.</summary>
        public Size UsefulSizePixels;
        public int MarginLeft, MarginTop, MarginRight, MarginBottom;

        public PrinterSettingsWeb(Page page, MPPFile mpp, ScreenControl sc)
        {
            this.sc = sc;
            PageSize a4 = Array.Find(PageSetup.GetPageSizes(null), p => p.Name == "A4");
            string[] size = (Cookie(page, "HPVPageSize") ?? "").ToUpper().Replace("%2C", ",").Split(',');
            int w = PageSetup.intParse(size[0], 0), h = size.Length > 1 ? PageSetup.intParse(size[1], 0) : 0;
            if (w <= 0 || h <= 0) { w = a4.SizePixels.Width; h = a4.SizePixels.Height; }
            bool landscape = "true".Equals(Cookie(page, "HPVPageOrientationLanscape"), StringComparison.OrdinalIgnoreCase);
            PageSizePixels = landscape ? new Size(Math.Max(w, h), Math.Min(w, h)) : new Size(Math.Min(w, h), Math.Max(w, h));

            // Margins are in centimetres or inches, as the page setup shows them (1 inch by default).
            double pixelsPerUnit = "true".Equals(Cookie(page, "HPVPageUnitsCentimeters"), StringComparison.OrdinalIgnoreCase) ? PrintManager.DPI / 2.54 : PrintManager.DPI;
            MarginLeft = Margin(page, "HPVMarginsLeft", pixelsPerUnit);
            MarginTop = Margin(page, "HPVMarginsTop", pixelsPerUnit);
            MarginRight = Margin(page, "HPVMarginsRight", pixelsPerUnit);
            MarginBottom = Margin(page, "HPVMarginsBottom", pixelsPerUnit);
            UsefulSizePixels = new Size(PageSizePixels.Width - MarginLeft - MarginRight, PageSizePixels.Height - MarginTop - MarginBottom);

            // The page setup's "borders on every page" or "none".
            if (sc != null && sc.PageSettings != null && Cookie(page, "HPVMarginsEveryPage") != null)
                sc.PageSettings.Borders = Cookie(page, "HPVMarginsEveryPage") == "0" ? BordersType.None : BordersType.Default;
            // The view's pages are laid out on this page, so the print dialog's page count (PrintForm,
            // Actions querynumberofpages) is that of the pages then drawn.
            if (sc != null && sc.PageSettings != null)
                sc.PrintStart(new Rectangle(new Point(MarginLeft, MarginTop), UsefulSizePixels));
        }

        private static string Cookie(Page page, string name)
        {
            System.Web.HttpCookie cookie = page.Request.Cookies[name];
            return cookie == null ? null : page.Server.UrlDecode(cookie.Value);
        }

        private static int Margin(Page page, string name, double pixelsPerUnit)
        {
            double value;
            if (!double.TryParse((Cookie(page, name) ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value < 0) value = 1;
            return (int)Math.Round(value * pixelsPerUnit);
        }
    }
}
