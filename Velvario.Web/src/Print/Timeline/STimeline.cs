/*
 * Packs the view's tasks into timeline rows and draws them. FillItems sorts the non-null tasks and
 * puts each into the first row where it fits, adding one item per new row that holds the row's
 * index. DrawChartRow and HasDataIn turn that index back into the row's tasks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EltaVo;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;

namespace Velvario.Web.Print.Timeline
{
    /// <summary>
    /// The timeline printed: under the timescale, the view's tasks as bars (EltaVo's DrawTask), in
    /// rows as on screen: by start, each task in the first row where no other task's bar overlaps it.
    /// </summary>
    public class STimeline : ScreenControl
    {
        readonly List<List<Task>> rows = new List<List<Task>>();

        public STimeline(MPPFile file)
            : base(file, false)
        {
        }

        public override bool HasTimescale { get { return true; } }

        protected override void FillItems()
        {
            List<Task> tasks = new List<Task>();
            foreach (Task task in View.AllTasks ?? new Velvario.MPPPCL.Support.Collections.ArrayList())
            {
                if (!task.IsNull)
                {
                    tasks.Add(task);
                }
            }
            tasks.Sort(TimelineBarsPacket.CompareTasks);
            rows.Clear();
            foreach (Task task in tasks)
            {
                // A milestone goes into the first row there is. Any other task fits a row when no
                // non-milestone task in it overlaps by whole days: a task ending the day another
                // starts still fits, since 5 > 5 is false.
                List<Task> row = rows.Find(r => task.Milestone.Bool || !r.Exists(v => !v.Milestone.Bool && task.Finish.Date > v.Start.Date && task.Start.Date < v.Finish.Date));
                if (row == null)
                {
                    rows.Add(row = new List<Task>());
                    // The item is the row's index, not a task; it is cast back to an int when
                    // drawing.
                    Items.Add(rows.Count - 1);
                }
                row.Add(task);
            }
        }

        protected override int RowHeightOf(object item)
        {
            return 35;
        }

        protected override void DrawChartRow(Graphics g, object item, Rectangle row)
        {
            foreach (Task task in rows[(int)item])
            {
                // Bars are 5 pixels shorter than the 35-pixel row and start 2 pixels down.
                DrawTask.DrawBar(task, g, File, true, View, new SizeF(PixelsPerDay, row.Height - 5), new Point(OriginX, row.Y + 2),
                    DatePattern, 0, false, UnitSize, true, is3D);
            }
        }

        protected override bool HasDataIn(object item, DateTime from, DateTime to)
        {
            // A row has data in the range when any of its tasks has data by the base test.
            return rows[(int)item].Exists(task => base.HasDataIn(task, from, to));
        }
    }
}
