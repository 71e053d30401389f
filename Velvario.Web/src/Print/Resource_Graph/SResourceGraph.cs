using System;
using System.Collections.Generic;
using System.Drawing;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Resource_Graph
{
    /// <summary>
    /// The resource graph printed: the view's resource (the first one when none is chosen) drawn by
    /// ResGraph, page after page across the page setup's dates at its scaling.
    /// </summary>
    public class SResourceGraph : ScreenControl
    {
        ResGraph graph;

        public SResourceGraph()
            : base(null, false)
        {
        }

        public override bool HasTimescale { get { return true; } }

        protected override void FillItems()
        {
            base.FillItems();
            if (View.Tag == null)
            {
                View.Tag = Items.Find(item => !((Resource)item).IsNull);
            }
            if (graph != null)
            {
                graph.Dispose();
            }
            graph = new ResGraph(File);
            graph.Generate(800, 400, true);
        }

        /// <summary>
        /// Prints the pages from the first (ResGraph goes on from the page before) up to the index,
        /// that one on g (when given), until the last; gives the number of pages printed.
        /// </summary>
        int PrintTo(Graphics g, Size body, int index)
        {
            bool dates = PageSettings.Timescale == TimescaleType.Dates, more = true, blank;
            int zoom = PageSettings.Scaling == ScalingType.Adjust ? Math.Max(10, PageSettings.AdjustTo) : 100, count = 0;
            graph.prevLine = -1;
            using (Bitmap scratch = new Bitmap(Math.Max(1, body.Width), Math.Max(1, body.Height)))
            using (Graphics sg = Graphics.FromImage(scratch))
            {
                for (; count <= index && more; count++)
                {
                    more = graph.Print(count == index && g != null ? g : sg, dates ? PageSettings.TimescaleStart : PageSettings.TimescaleAllStart,
                        dates ? PageSettings.TimescaleFinish : PageSettings.TimescaleAllFinish, Point.Empty, body.Width, body.Height, zoom, out blank);
                }
            }
            return count;
        }

        protected override List<PrintedPage> Layout(Size body)
        {
            List<PrintedPage> list = new List<PrintedPage>();
            for (int count = PrintTo(null, body, 499); list.Count < count; )
            {
                list.Add(new PrintedPage { First = list.Count });
            }
            return list;
        }

        protected override void DrawPage(Graphics g, Size body, PrintedPage page)
        {
            PrintTo(g, body, page.First);
        }
    }
}
