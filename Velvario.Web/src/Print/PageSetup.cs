using System;
using System.Web.UI.WebControls;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.HReports;

namespace Velvario.Web.Print
{
    /// <summary>
    /// Base of the page setup dialog (Migrated_PageSetup), with the helpers the print pages share.
    /// </summary>
    public abstract class PageSetup : System.Web.UI.Page
    {
        protected MPPFile mpp;
        protected ScreenControl sc;
        protected ReportBase rb;
        protected PageSize[] PageSizes;

        /// <summary>The paper sizes offered; there are no printers on the server, so always PrintManager's.</summary>
        public static PageSize[] GetPageSizes(object printerSettings)
        {
            return PrintManager.PageSizes;
        }

        public static int intParse(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, out value) ? value : defaultValue;
        }

        /// <summary>The date of a month list (values 1-12) and day and year boxes; throws on a date that does not exist.</summary>
        public static DateTime LoadDateFromControls(DropDownList month, TextBox day, TextBox year)
        {
            return new DateTime(int.Parse(year.Text), int.Parse(month.SelectedValue), int.Parse(day.Text));
        }

        public static void SetDateToControls(DateTime date, DropDownList month, TextBox day, TextBox year)
        {
            month.SelectedValue = date.Month.ToString();
            day.Text = date.Day.ToString();
            year.Text = date.Year.ToString();
        }

        public abstract void SetControls();
        public abstract void LoadFromControls();
        public abstract bool HasTimescale { get; }
        public abstract bool HasLegend { get; }
        public abstract bool HasNotes { get; }
        public abstract bool HasGrid { get; }
        public abstract bool HasCalendar { get; }
        public abstract bool HasControlOfType(System.Windows.Forms.Control c, Type t);
    }
}
