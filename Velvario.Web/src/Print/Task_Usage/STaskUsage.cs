/*
 * Builds the task usage sheet's rows and draws its chart cells. FillItems runs first: it expands
 * the base items into rows with their assignments, replaces Items, and swaps in a fresh
 * TUCachedColumns. DrawChartRow then reads the work of each visible timescale cell from that
 * cache, so it relies on FillItems having set Cache.
 */
using System.Collections.Generic;
using System.Drawing;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Task_Usage
{
    /// <summary>
    /// The task usage printed: the table, a row per task and under it a row per assignment, and in
    /// the chart each row's work per cell of the timescale (TUCachedColumns); overallocated work in red.
    /// </summary>
    public class STaskUsage : ScreenControl
    {
        protected TUCachedColumns Cache;

        public STaskUsage(MPPFile file, string indicatorsBinaryFile)
            : base(file, true)
        {
        }

        public override bool HasTimescale { get { return true; } }

        /// <summary>
        /// Called on every FillItems; an override can supply another column cache for the same view
        /// and file.
        /// </summary>
        protected virtual TUCachedColumns NewCache()
        {
            return new TUCachedColumns(View, File);
        }

        /// <summary>The view's items, each followed by its assignments unless it is collapsed.</summary>
        protected override void FillItems()
        {
            base.FillItems();
            List<object> rows = new List<object>();
            foreach (object item in Items)
            {
                rows.Add(item);
                Task task = item as Task;
                Resource resource = item as Resource;
                if ((task != null && !task.Collapsed) || (resource != null && !resource.Collapsed))
                {
                    foreach (ResourceAssignment assignment in task != null ? task.ResourceAssignments : resource.ResourceAssignments)
                    {
                        // Under a task, an assignment without a resource name is skipped, as
                        // CreateColumn keeps no work for it; under a resource, every assignment is
                        // listed.
                        if (resource != null || assignment.ResourceName != "")
                        {
                            rows.Add(assignment);
                        }
                    }
                }
            }
            Items = rows;
            // The previous cache's columns were worked out for the old rows, so it is emptied and
            // replaced; the new one fills each column on first lookup.
            if (Cache != null)
            {
                Cache.Dispose();
            }
            Cache = NewCache();
        }

        protected override int RowHeightOf(object item)
        {
            return RowHeight;
        }

        protected override void DrawChartRow(Graphics g, object item, Rectangle row)
        {
            RectangleF clip = g.ClipBounds;
            using (Font font = new Font("Arial", 6.5f))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
            {
                // Cells holds the boundaries, so cell i runs from Cells[i - 1] to Cells[i]: for
                // example, 5 boundaries give 4 cells.
                for (int i = 1; i < Cells.Count; i++)
                {
                    float left = X(Cells[i - 1]), right = X(Cells[i]);
                    // A cell wholly outside the clip is skipped before its lookup, since the first
                    // lookup of a period works out that column for every item.
                    if (right < clip.Left || left > clip.Right)
                    {
                        continue;
                    }
                    g.DrawRectangle(Pens.LightGray, left, row.Y, right - left, row.Height - 1);
                    MPXDuration work = Cache.GetDuration(item, Cells[i - 1], Cells[i]);
                    // Zero work leaves the cell blank.
                    if (work != null && work.Duration != 0)
                    {
                        g.DrawString(work.ToString(File.Lang, File), font, work.Overallocated ? Brushes.Red : Brushes.Black,
                            new RectangleF(left, row.Y, right - left - 2, row.Height), format);
                    }
                }
            }
        }
    }
}
