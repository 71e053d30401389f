using System.Collections.Generic;
using System.Drawing;
using EltaVo;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Gantt_Chart
{
    /// <summary>
    /// The Gantt chart printed: the table, and each task's bars in its rows of the chart (EltaVo's
    /// DrawTask, in the view's bar styles); the legend shows the project, the date and a sample of
    /// each bar style with the tasks it is for.
    /// </summary>
    public class SGanttChart : ScreenControl
    {
        public SGanttChart(MPPFile file, string indicatorsBinaryFile)
            : base(file, true)
        {
        }

        public override bool HasTimescale { get { return true; } }

        protected override void DrawChartRow(Graphics g, object item, Rectangle row)
        {
            Task task = item as Task;
            int bar = View.GLayout.BarHeight;
            // The bar rows (0 to 3) of the view's bar styles, a row each.
            for (int r = 0; task != null && (r + 1) * RowHeight <= row.Height; r++)
            {
                DrawTask.DrawBar(task, g, File, true, View, new SizeF(PixelsPerDay, bar),
                    new Point(OriginX, row.Y + r * RowHeight + (RowHeight - bar) / 2), DatePattern, r, true, UnitSize, true, is3D);
            }
        }

        /// <summary>One of each kind of bar (the view's bar styles by Bar_Type).</summary>
        List<BarStyleGanttChart> LegendStyles()
        {
            List<BarStyleGanttChart> styles = new List<BarStyleGanttChart>();
            foreach (BarStyleGanttChart style in View.BarStyles)
            {
                if (!styles.Exists(s => s.Bar_Type == style.Bar_Type))
                {
                    styles.Add(style);
                }
            }
            return styles;
        }

        protected override int LegendHeight { get { return 12 + 20 * ((LegendStyles().Count + 2) / 3); } }

        protected override void DrawLegend(Graphics g, Rectangle area)
        {
            g.FillRectangle(Brushes.White, area);
            g.DrawRectangle(Pens.Gray, area.X, area.Y, area.Width - 1, area.Height - 1);
            int bar = View.GLayout.BarHeight, left = area.X + area.Width / 4, column = (area.Right - left) / 3, i = 0;
            using (Font font = new Font("Arial", 8))
            {
                g.DrawString(File.ProjectHeader.ProjectTab + "\n" + System.DateTime.Today.ToShortDateString(), font, Brushes.Black,
                    new RectangleF(area.X + 6, area.Y + 6, left - area.X - 12, area.Height - 12));
                foreach (BarStyleGanttChart style in LegendStyles())
                {
                    Point at = new Point(left + (i % 3) * column, area.Y + 6 + (i / 3) * 20);
                    DrawShape.ScreenGantt.BarS(g, style.Start_Shape, style.Start_Type, style.Start_Color, style.Middle_Shape, style.Middle_Pattern,
                        style.Middle_Color, style.End_Shape, style.End_Type, style.End_Color, 6, 36, at, bar, null, false, 1, false, style.Color_RGB);
                    string title;
                    if (style.Style_ShowForTasks == 0)
                    {
                        File.Column_Titles.TASK_COLUMNS.TryGetValue(style.Style_From, out title);
                    }
                    else
                    {
                        title = ((CheckStyleShow)style.Style_ShowForTasks).ToString();
                    }
                    g.DrawString(title, font, Brushes.Black, new RectangleF(at.X + 48, at.Y, column - 50, 16));
                    i++;
                }
            }
        }
    }
}
