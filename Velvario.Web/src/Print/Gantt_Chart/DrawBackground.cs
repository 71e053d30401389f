using System;
using System.Drawing;
using System.Windows.Forms;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Gantt_Chart
{
    /// <summary>
    /// The background of the Gantt chart from <c>start</c> (x = 0): white, with the time that is
    /// not working time of the plan's calendar shaded, at GanttUnit's pixels per day. Whole days
    /// are shaded; with hours or minutes on the bottom tier, every hour without working time.
    /// </summary>
    public class DrawBackground
    {
        static readonly Color NonWorking = Color.FromArgb(230, 230, 230);

        readonly ViewData view;
        readonly Timescale timescale;
        readonly DateTime start;
        readonly int height;
        readonly int width;

        /// <summary>Width in pixels of one bottom-tier label at 100 % (-1: the unit's base width).</summary>
        public int mUnitSize = -1;

        public DrawBackground(ViewData view, Timescale timescale, DateTime start, DateTime projectStart, Panel panel, int height, int width)
        {
            this.view = view;
            this.timescale = timescale ?? view.Timescale;
            this.start = start;
            this.height = height;
            this.width = width;
        }

        /// <summary>Draws the background; <paramref name="clear"/> paints it white first.</summary>
        public void Draw(Graphics g, bool clear)
        {
            if (clear)
            {
                g.Clear(Color.White);
            }
            TimescaleTier bottom = timescale.BottomTier;
            double pixelsPerDay = Utils.PixelsPerDay(timescale, mUnitSize);
            MPXCalendar calendar = view != null && view.mFile != null ? view.mFile.GetProjectCalendar() : null;
            if (pixelsPerDay < 1 || calendar == null)
            {
                return;
            }
            TimeSpan step = bottom.Units == UnitsTypes.Minutes || bottom.Units == UnitsTypes.Hours || bottom.Units == UnitsTypes.HALF_DAYS
                ? TimeSpan.FromHours(1) : TimeSpan.FromDays(1);
            DateTime cell = step.TotalDays < 1 ? GanttUnit.SetStart(start, UnitsTypes.Hours, 1, 0) : start.Date;
            using (SolidBrush shade = new SolidBrush(NonWorking))
            {
                for (; (cell - start).TotalDays * pixelsPerDay < width; cell = cell.Add(step))
                {
                    if (calendar.isWorkingRange(cell, cell.Add(step)))
                    {
                        continue;
                    }
                    float left = (float)((cell - start).TotalDays * pixelsPerDay);
                    float right = (float)((cell.Add(step) - start).TotalDays * pixelsPerDay);
                    g.FillRectangle(shade, left, 0, right - left, height);
                }
            }
        }
    }
}
