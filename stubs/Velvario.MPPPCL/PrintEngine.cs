#pragma warning disable
namespace Velvario.PrintEngine
{
    public interface IPrintable {
        string Name { get; }
        System.Drawing.Printing.PageSettings PageSettings { get; }
        bool PrintBlankPages { get; }
        void PrintPage(System.Drawing.Printing.PrintPageEventArgs e, int index);
        bool IsPageBlank(int index);
        void SetPageIsBlank(int index);
        int NumberOfPages { get; }
        bool HasDataToPrint { get; }
        void PrintStart(System.Drawing.Rectangle p0);
        void ResetPagesCounters();
    }
}
