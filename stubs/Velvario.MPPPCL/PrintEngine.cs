// Part of the stand-in for the maker's library (Velvario.PrintEngine): the paged printing contract the site's reports implement.
namespace Velvario.PrintEngine
{
    /// <summary>Something printed page by page (SummaryReport, WhoDoesWhatWhenReport, WorkingDays, ScreenControl).</summary>
    public interface IPrintable
    {
        string Name { get; }

        System.Drawing.Printing.PageSettings PageSettings { get; }

        bool PrintBlankPages { get; }

        bool HasDataToPrint { get; }

        int NumberOfPages { get; }

        /// <summary>Lays the pages out in the printable area of a page.</summary>
        void PrintStart(System.Drawing.Rectangle usefulPageSize);

        void ResetPagesCounters();

        void PrintPage(System.Drawing.Printing.PrintPageEventArgs e, int index);

        bool IsPageBlank(int index);

        void SetPageIsBlank(int index);
    }
}
