using System;
using System.Drawing;
using System.Globalization;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Gantt_Chart
{
    /// <summary>
    /// The timescale above the Gantt chart: the shown tiers (top to bottom) as rows of labelled
    /// cells from <c>start</c> (x = 0) to the right edge, at GanttUnit's pixels per day (so the
    /// cells line up with the bars). Labels use each tier's label format, the plan's language
    /// and the project start (for "from start" labels).
    /// </summary>
    public class DrawHeader
    {
        static readonly Color Grid = Color.FromArgb(171, 171, 171);

        readonly ViewData view;
        readonly Timescale timescale;
        readonly DateTime start;
        readonly DateTime projectStart;
        readonly int height;
        readonly int width;

        /// <summary>Width in pixels of one bottom-tier label at 100 % (-1: the unit's base width).</summary>
        public int mUnitSize = -1;

        public DrawHeader(ViewData view, Timescale timescale, DateTime start, DateTime projectStart, object panel, int height, int width)
        {
            this.view = view;
            this.timescale = timescale ?? view.Timescale;
            this.start = start;
            this.projectStart = projectStart;
            this.height = height;
            this.width = width;
        }

        /// <summary>Draws the tiers; <paramref name="clear"/> paints the background white first.</summary>
        public void Draw(Graphics g, bool clear)
        {
            if (clear)
            {
                g.Clear(Color.White);
            }
            TimescaleTier[] tiers = timescale.ShownTiers();
            double pixelsPerDay = Utils.PixelsPerDay(timescale, mUnitSize);
            Lang lang = view != null && view.mFile != null ? view.mFile.Lang : null;
            DateTimeFormatInfo names = DateNames.For(lang);
            float rowHeight = height / (float)tiers.Length;

            using (Pen grid = new Pen(Grid))
            using (Font font = new Font("Arial", 8f, FontStyle.Regular, GraphicsUnit.Point))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                for (int row = 0; row < tiers.Length; row++)
                {
                    float top = row * rowHeight;
                    DrawTier(g, tiers[row], top, rowHeight, pixelsPerDay, names, lang, grid, font, format);
                    g.DrawLine(grid, 0, top + rowHeight - 1, width, top + rowHeight - 1);
                }
            }
        }

        void DrawTier(Graphics g, TimescaleTier tier, float top, float rowHeight, double pixelsPerDay,
            DateTimeFormatInfo names, Lang lang, Pen grid, Font font, StringFormat format)
        {
            int count = Math.Max(1, tier.Count);
            if (tier.SpanDays * pixelsPerDay < 2)
            {
                return;
            }
            DateTime cell = GanttUnit.SetStart(start, tier.Units, timescale.BottomYearStartMonth, timescale.WeekStart);
            while (true)
            {
                DateTime next = GanttUnit.AddUnit(cell, tier.Units, count);
                float left = (float)((cell - start).TotalDays * pixelsPerDay);
                float right = (float)((next - start).TotalDays * pixelsPerDay);
                if (left >= width || next <= cell)
                {
                    break;
                }
                if (right > 0)
                {
                    string text = MPPDatePattern.FormatLabel(tier.Label, cell, tier.Units, names, lang, projectStart,
                        timescale.WeekStart, timescale.BottomYearStartMonth);
                    RectangleF box = new RectangleF(left + 1, top, right - left - 2, rowHeight - 1);
                    Region clip = g.Clip;
                    g.SetClip(box);
                    g.DrawString(text, font, Brushes.Black, box, format);
                    g.Clip = clip;
                    g.DrawLine(grid, right - 1, top, right - 1, top + rowHeight - 1);
                }
                cell = next;
            }
        }
    }
}
