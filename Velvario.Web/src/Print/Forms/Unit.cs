using System;
using System.Drawing;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.Print.Gantt_Chart;

namespace Velvario.Web.Print.Forms
{
    /// <summary>
    /// The time scale of the resource graph: one column per bottom unit (index 3 day, 2 week,
    /// 1 month, 0 year, from the bottom tier of the file's active view), <see cref="width"/> pixels
    /// wide, under a top row of the next larger unit. hDate/hDateBottom are where the screen
    /// starts (top and bottom unit), pDate/pDateBottom where the page being printed starts, and
    /// pZoom the print zoom in percent.
    /// </summary>
    public class Unit
    {
        const int RowHeight = 17;

        static readonly UnitsTypes[] Units = { UnitsTypes.Years, UnitsTypes.Months, UnitsTypes.Weeks, UnitsTypes.Days };

        private MPPFile file;
        private Timescale timescale;
        public int width;
        public int bottomUnitsIndex;
        public int pZoom = 100;
        public DateTime hDate, hDateBottom, pDate, pDateBottom;

        /// <summary>The scale from the file's active view, starting at <paramref name="date"/> on screen (and in print when <paramref name="print"/>).</summary>
        public Unit(MPPFile file, DateTime date, bool print)
        {
            this.file = file;
            timescale = file != null && file.ActiveViewData != null ? file.ActiveViewData.Timescale : new Timescale();
            UnitsTypes units = timescale.BottomTier.Units;
            bottomUnitsIndex = units <= UnitsTypes.Days || units == UnitsTypes.HALF_DAYS ? 3
                : units <= UnitsTypes.ThirdOfMonth || units == UnitsTypes.TWO_WEEKS ? 2
                : units < UnitsTypes.Years ? 1 : 0;
            width = GanttUnit.GetUnitSize(Bottom, timescale.Size, false, 100, false, 45);
            hDateBottom = GanttUnit.SetStart(date, Bottom, timescale.BottomYearStartMonth, timescale.WeekStart);
            hDate = GanttUnit.SetStart(hDateBottom, Top, timescale.BottomYearStartMonth, timescale.WeekStart);
            if (print)
            {
                pDate = date;
                SetPDateBottom(false);
                SetPDateTop();
            }
        }

        UnitsTypes Bottom
        {
            get { return Units[bottomUnitsIndex]; }
        }

        UnitsTypes Top
        {
            get { return Units[Math.Max(0, bottomUnitsIndex - 1)]; }
        }

        /// <summary>Moves the print start on by the whole columns that fit in <paramref name="pixels"/> at the print zoom.</summary>
        public void AddPDateBottom(int pixels)
        {
            pDateBottom = GanttUnit.AddUnit(pDateBottom, Bottom, Math.Max(1, pixels / Math.Max(1, width * pZoom / 100)));
        }

        /// <summary>The print date becomes the start of the top unit that holds the print's first column.</summary>
        public void SetPDateTop()
        {
            pDate = GanttUnit.SetStart(pDateBottom, Top, timescale.BottomYearStartMonth, timescale.WeekStart);
        }

        /// <summary>The print's first column: the bottom unit holding pDate, or with <paramref name="next"/> the first one starting at or after it.</summary>
        public void SetPDateBottom(bool next)
        {
            pDateBottom = GanttUnit.SetStart(pDate, Bottom, timescale.BottomYearStartMonth, timescale.WeekStart);
            if (next && pDateBottom < pDate)
            {
                pDateBottom = GanttUnit.AddUnit(pDateBottom, Bottom, 1);
            }
        }

        /// <summary>True when the print has reached <paramref name="date"/>.</summary>
        public bool IsOver(DateTime date)
        {
            return pDateBottom >= date;
        }

        /// <summary>Columns needed from <paramref name="from"/> to cover up to <paramref name="to"/>.</summary>
        public int GetDistanceInUnits(DateTime from, DateTime to)
        {
            DateTime first = GanttUnit.SetStart(from, Bottom, timescale.BottomYearStartMonth, timescale.WeekStart);
            int count = GanttUnit.UnitsDif(first, to, Bottom);
            return GanttUnit.AddUnit(first, Bottom, count) < to ? count + 1 : count;
        }

        /// <summary>The end of the last page: <paramref name="start"/> on by whole pages of <paramref name="unitsPerPage"/> columns covering <paramref name="end"/>.</summary>
        public DateTime NormalizeEndDate(DateTime start, DateTime end, int unitsPerPage)
        {
            unitsPerPage = Math.Max(1, unitsPerPage);
            int pages = Math.Max(1, (GetDistanceInUnits(start, end) + unitsPerPage - 1) / unitsPerPage);
            DateTime first = GanttUnit.SetStart(start, Bottom, timescale.BottomYearStartMonth, timescale.WeekStart);
            return GanttUnit.AddUnit(first, Bottom, pages * unitsPerPage);
        }

        /// <summary>Paints the drawing area white.</summary>
        public void DrawWhiteBackground(Graphics g)
        {
            g.FillRectangle(Brushes.White, g.VisibleClipBounds);
        }

        /// <summary>
        /// Draws the two rows of the scale at <paramref name="corner"/>, the top row from
        /// <paramref name="date"/>, the columns from hDateBottom (pDateBottom at the print zoom
        /// when <paramref name="printing"/>), with the column lines down the graph to its bottom
        /// (to the peak units band when <paramref name="peakUnits"/>).
        /// </summary>
        public void DrawHeader(Graphics g, DateTime date, Point corner, int hWidth, int hHeight, bool printing, bool peakUnits, OptionsViewDate dates)
        {
            DateTime first = printing ? pDateBottom : hDateBottom;
            int columnWidth = Math.Max(1, printing ? width * pZoom / 100 : width);
            int bottomY = corner.Y + hHeight - (peakUnits ? 32 : 0);
            System.Globalization.DateTimeFormatInfo names = DateNames.For(file != null ? file.Lang : null);
            using (Font font = new Font("Arial", 8f))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                for (int i = 0; i * columnWidth < hWidth; i++)
                {
                    DateTime cell = GanttUnit.AddUnit(first, Bottom, i);
                    int x = corner.X + i * columnWidth;
                    g.DrawString(Label(cell, Bottom, 1, dates, names), font, Brushes.Black, new RectangleF(x, corner.Y + RowHeight, columnWidth, RowHeight), format);
                    g.DrawLine(Pens.LightGray, x + columnWidth, corner.Y + 2 * RowHeight, x + columnWidth, bottomY);
                    g.DrawLine(Pens.Black, x + columnWidth, corner.Y + RowHeight, x + columnWidth, corner.Y + 2 * RowHeight);
                }
                Region clip = g.Clip;
                g.SetClip(new Rectangle(corner.X, corner.Y, hWidth, 2 * RowHeight));
                for (DateTime cell = date; X(cell, first, columnWidth) < hWidth; )
                {
                    DateTime next = GanttUnit.AddUnit(cell, Top, 1);
                    float left = corner.X + X(cell, first, columnWidth), right = corner.X + X(next, first, columnWidth);
                    g.DrawString(Label(cell, Top, 2, dates, names), font, Brushes.Black, new RectangleF(left, corner.Y, right - left, RowHeight), format);
                    g.DrawLine(Pens.Black, right, corner.Y, right, corner.Y + RowHeight);
                    cell = next;
                }
                g.Clip = clip;
                g.DrawLine(Pens.Black, corner.X, corner.Y + RowHeight, corner.X + hWidth, corner.Y + RowHeight);
                g.DrawLine(Pens.Black, corner.X, corner.Y + 2 * RowHeight, corner.X + hWidth, corner.Y + 2 * RowHeight);
            }
        }

        /// <summary>x of <paramref name="date"/> in columns of <paramref name="columnWidth"/> pixels from <paramref name="first"/>.</summary>
        float X(DateTime date, DateTime first, int columnWidth)
        {
            int whole = GanttUnit.UnitsDif(first, date, Bottom);
            DateTime cell = GanttUnit.AddUnit(first, Bottom, whole);
            if (cell > date)
            {
                cell = GanttUnit.AddUnit(first, Bottom, --whole);
            }
            DateTime next = GanttUnit.AddUnit(cell, Bottom, 1);
            return (float)((whole + (date - cell).TotalDays / (next - cell).TotalDays) * columnWidth);
        }

        /// <summary>Weeks show a date in the plan's date formats (Jan 28, '02 above, Jan 28 below); other units their tier's default label.</summary>
        string Label(DateTime date, UnitsTypes units, int tier, OptionsViewDate dates, System.Globalization.DateTimeFormatInfo names)
        {
            if (units == UnitsTypes.Weeks && dates != null)
            {
                return dates.GetDate(date, tier == 2 ? 5 : 7, file);
            }
            return MPPDatePattern.FormatLabel(MPPDatePattern.DefaultLabel(tier, units), date, units, names, file != null ? file.Lang : null,
                file != null ? file.ProjectHeader.StartDate : date, timescale.WeekStart, timescale.BottomYearStartMonth);
        }
    }
}
