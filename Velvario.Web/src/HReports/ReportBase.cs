using System.Drawing;
using System.Drawing.Printing;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Velvario.PrintEngine;
using Velvario.Web.Print;

namespace Velvario.Web.HReports
{
    public enum ReportTypesEnum { rtSummary, rtCrosstab }

    public enum ReportDestinationEnum { rdWin }

    public enum ReportImageEnum { riSummary, riSummaryBoxed, riCrossTab }

    /// <summary>What one printed page of a simple report holds: its rows and columns, and its zoom in percent.</summary>
    public class PageInfoSimpleReport
    {
        public ArrayList GridRowsIndexes;
        public ArrayList GridColumnsIndexes;
        public Point Zoom = new Point(100, 100);
        public int ColumnIndex;
        public int PageIndex;

        /// <summary>The row after the last row of the page.</summary>
        public int LastRowIndex
        {
            get { return GridRowsIndexes == null || GridRowsIndexes.Count == 0 ? 0 : (int)GridRowsIndexes[GridRowsIndexes.Count - 1] + 1; }
        }
    }

    /// <summary>
    /// Base of the printed reports (HReports.GetReport): the report's file, name and page settings.
    /// Each report lays out and draws its own pages and implements IPrintable again; the base alone
    /// is a report with nothing to print.
    /// </summary>
    public abstract class ReportBase : IPrintable
    {
        public ReportTypesEnum ReportType;
        public ReportDestinationEnum ReportDest;
        public ReportImageEnum ReportImg;
        public ClassType ReportClassType;
        public MPPFile ParentFile;
        public AdvancedPrintSettings PageSettings;
        /// <summary>The printable area of a page, less the header and footer once printing starts.</summary>
        public Size AvailablePageSize;

        public string Name { get; set; }

        protected ReportBase(MPPFile file)
        {
            ParentFile = file;
        }

        System.Drawing.Printing.PageSettings IPrintable.PageSettings { get { return null; } }
        bool IPrintable.PrintBlankPages { get { return false; } }
        bool IPrintable.HasDataToPrint { get { return false; } }
        int IPrintable.NumberOfPages { get { return 0; } }
        void IPrintable.PrintStart(Rectangle usefulPageSize) { AvailablePageSize = usefulPageSize.Size; }
        void IPrintable.ResetPagesCounters() { }
        void IPrintable.PrintPage(PrintPageEventArgs e, int index) { }
        bool IPrintable.IsPageBlank(int index) { return true; }
        void IPrintable.SetPageIsBlank(int index) { }
    }
}
