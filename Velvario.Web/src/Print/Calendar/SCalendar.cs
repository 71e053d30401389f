/*
 * Prints a month calendar of the plan's tasks. FillItems drops null and summary tasks and records
 * the earliest start and latest finish. Months counts the calendar months between those two,
 * Layout makes one page for every PerPage months, and DrawPage draws each month of a page in its
 * share of the height through DrawMonth. Layout and DrawPage rely on FillItems having set first
 * and last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Calendar
{
    /// <summary>
    /// The calendar printed: the months from the first task's start to the last finish, one or two a
    /// page (PrintMonthsPerPage), each with its title (PrintTitle) and a week a row; a day lists the
    /// tasks (not summaries) that run on it, as many as its cell holds.
    /// </summary>
    public class SCalendar : ScreenControl
    {
        /// <summary>
        /// Set by FillItems. With no tasks they stay at MaxValue and MinValue, and Months returns 0
        /// for the empty list, so they are never used.
        /// </summary>
        DateTime first, last;

        public SCalendar()
            : base(null, false)
        {
        }

        protected override void FillItems()
        {
            base.FillItems();
            Items.RemoveAll(item => ((Task)item).IsNull || ((Task)item).Summary.Bool);
            first = DateTime.MaxValue;
            last = DateTime.MinValue;
            foreach (Task task in Items)
            {
                // Only the year and month of first and last are used later.
                first = task.Start.Date < first ? task.Start.Date : first;
                last = task.Finish.Date > last ? task.Finish.Date : last;
            }
        }

        /// <summary>
        /// Counts calendar months inclusively. With first in November and last in the following
        /// February: 1 * 12 + 2 - 11 + 1 = 4.
        /// </summary>
        int Months { get { return Items.Count == 0 ? 0 : (last.Year - first.Year) * 12 + last.Month - first.Month + 1; } }

        /// <summary>
        /// Settings other than 1 or 2 are clamped: 0 gives 1, and 3 gives 2.
        /// </summary>
        int PerPage { get { return Math.Max(1, Math.Min(2, PageSettings.PrintMonthsPerPage)); } }

        protected override List<PrintedPage> Layout(Size body)
        {
            List<PrintedPage> list = new List<PrintedPage>();
            // Makes one page per PerPage months. For example, 5 months at 2 a page gives pages
            // starting at months 0, 2 and 4, and the last page holds one month.
            for (int month = 0; month < Months; month += PerPage)
            {
                list.Add(new PrintedPage { First = month });
            }
            return list;
        }

        protected override void DrawPage(Graphics g, Size body, PrintedPage page)
        {
            int height = body.Height / PerPage;
            // Stops at Months, so the last page may hold fewer months than PerPage.
            for (int i = 0; i < PerPage && page.First + i < Months; i++)
            {
                DateTime month = new DateTime(first.Year, first.Month, 1).AddMonths(page.First + i);
                DrawMonth(g, month, new Rectangle(0, i * height, body.Width, height - 8));
            }
        }

        void DrawMonth(Graphics g, DateTime month, Rectangle area)
        {
            Lang lang = File.Lang;
            using (Font title = new Font("Arial", 12, FontStyle.Bold))
            using (Font bold = new Font("Arial", 8, FontStyle.Bold))
            using (Font font = new Font("Arial", 7))
            using (StringFormat line = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter })
            {
                int top = area.Y;
                if (PageSettings.PrintTitle)
                {
                    // The key comes from the invariant English month name, such as kMth_March, and
                    // is followed by the year.
                    g.DrawString(lang.ValueForKey("kMth_" + CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month.Month)) + " " + month.Year,
                        title, Brushes.Black, area.X, top);
                    top += 26;
                }
                // Seven columns and six week rows share the height left under the title and the
                // 18-pixel day header.
                int weekStart = View.Timescale.WeekStart, width = area.Width / 7, rowHeight = (area.Bottom - top - 18) / 6;
                for (int d = 0; d < 7; d++)
                {
                    // weekStart is a DayOfWeek number, where 0 is Sunday. With weekStart 1 the
                    // columns run Monday to Sunday, using keys such as kDay_Monday.
                    DayOfWeek day = (DayOfWeek)((weekStart + d) % 7);
                    g.FillRectangle(Brushes.Gainsboro, area.X + d * width, top, width, 18);
                    g.DrawString(lang.ValueForKey("kDay_" + day), bold, Brushes.Black, new RectangleF(area.X + d * width + 2, top + 2, width - 4, 16), line);
                }
                top += 18;
                // Backs up to the start of the week. For a month beginning on a Thursday (4) with
                // weekStart 1, it goes back (4 - 1 + 7) % 7 = 3 days, to the Monday.
                DateTime date = month.AddDays(-(((int)month.DayOfWeek - weekStart + 7) % 7));
                // 42 cells, six weeks, hold any month together with its leading days. Days from
                // other months are drawn grey in the regular font.
                for (int cell = 0; cell < 42; cell++, date = date.AddDays(1))
                {
                    Rectangle r = new Rectangle(area.X + (cell % 7) * width, top + (cell / 7) * rowHeight, width, rowHeight);
                    g.DrawRectangle(Pens.Gray, r);
                    g.DrawString(date.Day.ToString(), date.Month == month.Month ? bold : font, date.Month == month.Month ? Brushes.Black : Brushes.Gray, r.X + 2, r.Y + 2);
                    int y = r.Y + 16;
                    foreach (Task task in Items)
                    {
                        // Each task spanning the date gets a 13-pixel strip, in Items order, while
                        // one still fits in the cell. Later tasks for that day are not shown.
                        if (task.Start.Date.Date <= date && task.Finish.Date.Date >= date && y + 12 <= r.Bottom)
                        {
                            g.FillRectangle(Brushes.LightSteelBlue, r.X + 2, y, r.Width - 4, 11);
                            g.DrawString(task.Name, font, Brushes.Black, new RectangleF(r.X + 3, y, r.Width - 6, 12), line);
                            y += 13;
                        }
                    }
                }
            }
        }
    }
}
