using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using Velvario.MPPPCL.Mpp;
using Velvario.PrintEngine;
using Velvario.Web.Print.Gantt_Chart;

namespace Velvario.Web.Print
{
    /// <summary>
    /// A view printed on pages: what the print pages print for a view (AbstractViews.ScreenControl
    /// makes one per view). The view is one sheet: the table (Grid) with a row per item and, where the
    /// view has a timescale, the chart right of it (the tiers above, each row's bars or values in its
    /// row). Views that are no table draw their own sheet (SheetSize, XEdges, YEdges, DrawSheet) or
    /// their own pages (Layout, DrawPage). The sheet is cut across and down into pages of the page
    /// body (the page setup's page less margins, header and footer, at its scaling), at column, unit
    /// and row edges; the titles and the timescale repeat at the top of every page, the first columns
    /// on the left when the page setup asks (PrintColumns). Pages go across, then down; the legend
    /// (every page or a page of its own) and the task notes follow as the page setup asks.
    /// </summary>
    public abstract class ScreenControl : System.Windows.Forms.Control, IPrintable
    {
        /// <summary>Row height (pixels) of the table and the chart, as the Gantt chart's rows on screen.</summary>
        protected const int RowHeight = Utils.GanttRowHeight;

        public bool is3D = true;
        public bool Filled;
        /// <summary>The page setup of the view; made with the view and kept with it.</summary>
        public AdvancedPrintSettings PageSettings;

        protected MPPFile File;
        /// <summary>The table part, for the views that have one (made by Fill; also a child control, which the page setup looks for).</summary>
        protected GridControl Grid;
        /// <summary>The printed rows: tasks, resources, assignments, or what the view puts in a row.</summary>
        protected List<object> Items = new List<object>();
        /// <summary>Views with a timescale: the chart's dates, its x (the table's width), scale and bottom-tier cells.</summary>
        protected DateTime ChartStart, ChartFinish;
        protected int ChartLeft, ChartWidth, OriginX;
        protected float PixelsPerDay, UnitSize;
        protected List<DateTime> Cells = new List<DateTime>();

        private readonly bool hasGrid;
        private ViewData view;
        private List<int> rowTops = new List<int> { 0 };
        private Size body;
        private float scale = 1;
        private List<PrintedPage> pages;

        /// <summary>A page: a piece of the sheet (Area), the legend page, or task notes (First, Count); or a view's own page (First).</summary>
        protected class PrintedPage
        {
            public Rectangle Area;
            public bool Legend, Blank;
            public int First, Count;
            public List<Task> Notes;
        }

        protected ScreenControl(MPPFile file, bool hasGrid)
        {
            File = file;
            this.hasGrid = hasGrid;
            // Until a print run gives the page, an A4 page less margins of an inch.
            Size a4 = Array.Find(PrintManager.PageSizes, p => p.Name == "A4").SizePixels;
            body = new Size(a4.Width - 2 * PrintManager.DPI, a4.Height - 2 * PrintManager.DPI);
        }

        public ViewData View
        {
            get { return view; }
            set
            {
                if (value != null && value != view)
                {
                    PageSettings = new AdvancedPrintSettings_NoPrinter(SettingType.View, value.ScreenType, value);
                }
                view = value;
            }
        }

        /// <summary>The view has a timescale, so the print dialog offers its dates.</summary>
        public virtual bool HasTimescale { get { return false; } }

        /// <summary>The view's rows are tasks in a table, so the page setup offers to print their notes.</summary>
        public bool CanViewTaskNotes { get { return hasGrid && view != null && view.ItemsType == ClassType.Task; } }

        /// <summary>Takes the view's rows from the plan (the view with that name, else the one set).</summary>
        public void Fill(MPPFile file, string viewName)
        {
            File = file;
            ViewData named;
            if (file.Views.TryGetValue(viewName ?? "", out named))
            {
                View = named;
            }
            Name = View.Name;
            if (hasGrid)
            {
                if (Grid != null)
                {
                    Controls.Remove(Grid);
                }
                Grid = new GridControl(View);
                Controls.Add(Grid);
            }
            Items = new List<object>();
            FillItems();
            rowTops = new List<int> { 0 };
            foreach (object item in Items)
            {
                rowTops.Add(rowTops[rowTops.Count - 1] + RowHeightOf(item));
            }
            Filled = true;
            pages = null;
        }

        /// <summary>The items the view lists (sorted and filtered), without tasks under collapsed summaries.</summary>
        protected virtual void FillItems()
        {
            IList list = View.ItemsType == ClassType.Resource ? View.AllResources : View.m_allTasksViewsSortFilterAutoFilter;
            if (list == null)
            {
                View.Fill();
                list = View.ItemsType == ClassType.Resource ? View.AllResources : View.m_allTasksViewsSortFilterAutoFilter;
            }
            foreach (object item in list)
            {
                if (!(item is Task) || !((Task)item).IsHidden)
                {
                    Items.Add(item);
                }
            }
        }

        /// <summary>A task takes a row for each of its bar rows or wrapped lines.</summary>
        protected virtual int RowHeightOf(object item)
        {
            return item is Task ? Utils.NumberOfRowsForTaskForView((Task)item, View) * RowHeight : RowHeight;
        }

        protected int DatePattern
        {
            get { return View.GLayout.DateFormatType == 255 ? File.OptionsViewDate.Default : View.GLayout.DateFormatType; }
        }

        /// <summary>The x of a date in the chart.</summary>
        protected float X(DateTime date)
        {
            return ChartLeft + (float)(date - ChartStart).TotalDays * PixelsPerDay;
        }

        #region IPrintable

        public int NumberOfPages { get { return Pages.Count; } }

        public bool HasDataToPrint { get { return Filled && Items.Count > 0; } }

        bool IPrintable.PrintBlankPages { get { return PageSettings.PrintBlankPages; } }

        PageSettings IPrintable.PageSettings { get { return null; } }

        /// <summary>Lays the pages out in the printable area of a page (less the header and footer).</summary>
        public void PrintStart(Rectangle usefulPageSize)
        {
            Size size = usefulPageSize.Size;
            PageSettings.PrintStart(ref size);
            // PrintPage's body is 2 pixels lower still (the frame under the header and footer).
            body = new Size(size.Width, size.Height - 2);
            pages = null;
        }

        public void PrintEnd()
        {
            pages = null;
        }

        public void ResetPagesCounters()
        {
            pages = null;
        }

        public void PrintPage(PrintPageEventArgs e, int index)
        {
            PageSettings.PrintPage(ref e, this, index);
            if (index < 0 || index >= Pages.Count)
            {
                return;
            }
            GraphicsState state = e.Graphics.Save();
            e.Graphics.TranslateTransform(e.MarginBounds.X, e.MarginBounds.Y);
            DrawPage(e.Graphics, e.MarginBounds.Size, Pages[index]);
            e.Graphics.Restore(state);
        }

        public bool IsPageBlank(int index)
        {
            return index >= 0 && index < Pages.Count && Pages[index].Blank;
        }

        public void SetPageIsBlank(int index)
        {
            if (index >= 0 && index < Pages.Count)
            {
                Pages[index].Blank = true;
            }
        }

        #endregion

        #region Pages

        private List<PrintedPage> Pages
        {
            get
            {
                if (pages == null)
                {
                    pages = Filled ? Layout(body) : new List<PrintedPage>();
                    pages.AddRange(NotesPages(body));
                }
                return pages;
            }
        }

        private float Scaling
        {
            get { return PageSettings.Scaling == ScalingType.Adjust ? Math.Max(10, PageSettings.AdjustTo) / 100f : 1; }
        }

        private int LegendBand
        {
            get { return PageSettings.HasLegend && PageSettings.PrintLegend == LegendType.EveryPage ? LegendHeight : 0; }
        }

        /// <summary>The sheet's pages for a page body of that size (pixels).</summary>
        protected virtual List<PrintedPage> Layout(Size body)
        {
            scale = Scaling;
            SetChart((int)(body.Width / scale));
            Size sheet = SheetSize;
            if (PageSettings.Scaling == ScalingType.Fit)
            {
                scale = Math.Min(PageSettings.FitTo.Width * body.Width / (float)Math.Max(1, sheet.Width),
                    PageSettings.FitTo.Height * body.Height / (float)Math.Max(1, sheet.Height + (HeaderHeight + LegendBand) * PageSettings.FitTo.Height));
            }
            List<int> xs, ys;
            while (true)
            {
                scale = Math.Max(0.05f, scale);
                int width = (int)(body.Width / scale);
                xs = Cuts(XEdges, width, RepeatWidth(width));
                ys = Cuts(YEdges, (int)(body.Height / scale) - HeaderHeight - LegendBand, 0);
                if (PageSettings.Scaling != ScalingType.Fit || scale <= 0.05f
                    || (xs.Count - 1 <= PageSettings.FitTo.Width && ys.Count - 1 <= PageSettings.FitTo.Height))
                {
                    break;
                }
                scale *= 0.95f;
            }
            List<PrintedPage> list = new List<PrintedPage>();
            for (int j = 1; j < ys.Count; j++)
            {
                for (int i = 1; i < (PageSettings.PrintLeftColumnOfPagesOnly ? Math.Min(2, xs.Count) : xs.Count); i++)
                {
                    PrintedPage page = new PrintedPage { Area = Rectangle.FromLTRB(xs[i - 1], ys[j - 1], xs[i], ys[j]) };
                    page.Blank = IsBlank(page.Area);
                    if (!page.Blank || PageSettings.PrintBlankPages)
                    {
                        list.Add(page);
                    }
                }
            }
            if (PageSettings.HasLegend && PageSettings.PrintLegend == LegendType.LegendPage && LegendHeight > 0)
            {
                list.Add(new PrintedPage { Legend = true });
            }
            return list;
        }

        /// <summary>Page boundaries along one side: as far as fits, back to the last edge within reach (cut anywhere when none is).</summary>
        private static List<int> Cuts(List<int> edges, int room, int repeat)
        {
            List<int> cuts = new List<int> { 0 };
            int total = edges.Count == 0 ? 0 : edges[edges.Count - 1];
            for (int p = 0; p < total; )
            {
                int limit = p + Math.Max(16, room - (p > 0 ? repeat : 0));
                int next = limit >= total ? total : edges.FindLast(e => e > p && e <= limit);
                p = next > p ? next : limit;
                cuts.Add(p);
            }
            return cuts;
        }

        /// <summary>Width of the first columns repeated on the pages right of them (none when they would take half the page).</summary>
        private int RepeatWidth(int pageWidth)
        {
            int width = Grid == null || !PageSettings.PrintColumns ? 0 : Grid.WidthOf(Math.Min(PageSettings.PrintColumnsCount, Grid.Shown));
            return width < pageWidth / 2 ? width : 0;
        }

        protected virtual void DrawPage(Graphics g, Size body, PrintedPage page)
        {
            if (page.Notes != null)
            {
                DrawNotes(g, body, page);
                return;
            }
            g.ScaleTransform(scale, scale);
            Size room = new Size((int)(body.Width / scale), (int)(body.Height / scale));
            if (page.Legend)
            {
                DrawLegend(g, new Rectangle(0, 0, room.Width, LegendHeight));
                return;
            }
            int repeat = page.Area.X > 0 ? RepeatWidth(room.Width) : 0;
            int head = HeaderHeight;
            Piece(g, new Rectangle(0, -head, repeat, head), 0, 0);
            Piece(g, new Rectangle(page.Area.X, -head, page.Area.Width, head), repeat, 0);
            Piece(g, new Rectangle(0, page.Area.Y, repeat, page.Area.Height), 0, head);
            Piece(g, page.Area, repeat, head);
            if (LegendBand > 0)
            {
                DrawLegend(g, new Rectangle(0, room.Height - LegendBand, room.Width, LegendBand));
            }
        }

        /// <summary>Draws the area of the sheet at (x, y) of the page body.</summary>
        private void Piece(Graphics g, Rectangle area, int x, int y)
        {
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            GraphicsState state = g.Save();
            g.TranslateTransform(x - area.X, y - area.Y);
            g.IntersectClip(area);
            DrawSheet(g, area);
            g.Restore(state);
        }

        #endregion

        #region The sheet: table and chart

        /// <summary>
        /// The table's printed columns (all, or as many as fit the page, half the page beside a chart,
        /// when the page setup prints only those on screen) and the chart's dates (the page setup's,
        /// at the middle tier's units), scale and cells.
        /// </summary>
        protected virtual void SetChart(int pageWidth)
        {
            ChartLeft = Grid == null ? 0 : Grid.Show(PageSettings.PrintAllColumns || !PageSettings.HasAllColumns, HasTimescale ? pageWidth / 2 : pageWidth);
            Cells.Clear();
            if (!HasTimescale)
            {
                return;
            }
            Timescale ts = View.Timescale;
            bool dates = PageSettings.Timescale == TimescaleType.Dates;
            DateTime start = dates ? PageSettings.TimescaleStart : PageSettings.TimescaleAllStart;
            DateTime finish = dates ? PageSettings.TimescaleFinish : PageSettings.TimescaleAllFinish;
            Utils.CorrectStartAndFinishDates(ref start, ref finish, ts);
            PixelsPerDay = Utils.PixelsPerDay(View);
            UnitSize = Math.Min(PixelsPerDay, GanttUnit.GetUnitSize(ts.BottomTier.Units, ts.Size,
                ts.BottomTier.Units == ts.MiddleTier.Units && ts.BottomTier.Count == ts.MiddleTier.Count, 100));
            ChartStart = start;
            for (DateTime cell = start; Cells.Count < 20000; cell = GanttUnit.AddUnit(cell, ts.BottomTier.Units, Math.Max(1, ts.BottomTier.Count)))
            {
                Cells.Add(cell);
                if (cell >= finish)
                {
                    break;
                }
            }
            ChartFinish = Cells[Cells.Count - 1];
            ChartWidth = (int)Math.Ceiling(X(ChartFinish)) - ChartLeft;
            DateTime origin = File.EarliestStart > DateTime.MinValue ? File.EarliestStart.Date : File.ProjectHeader.StartDate.Date;
            OriginX = (int)Math.Round(X(origin));
        }

        protected virtual int HeaderHeight { get { return Math.Max(30, View.Timescale.Height); } }

        protected virtual Size SheetSize { get { return new Size(ChartLeft + ChartWidth, rowTops[rowTops.Count - 1]); } }

        /// <summary>Where a page may end across: after a column, at a cell of the timescale.</summary>
        protected virtual List<int> XEdges
        {
            get
            {
                List<int> edges = Grid == null ? new List<int>() : Grid.Edges();
                foreach (DateTime cell in Cells)
                {
                    edges.Add((int)Math.Ceiling(X(cell)));
                }
                return edges;
            }
        }

        /// <summary>Where a page may end down: after a row.</summary>
        protected virtual List<int> YEdges { get { return rowTops; } }

        /// <summary>Draws what of the sheet lies in the area: the titles and timescale above y = 0, the rows below.</summary>
        protected virtual void DrawSheet(Graphics g, Rectangle area)
        {
            bool chart = HasTimescale && area.Right > ChartLeft;
            if (area.Y < 0)
            {
                if (Grid != null)
                {
                    Grid.DrawTitles(g, HeaderHeight);
                }
                if (chart)
                {
                    DrawTimescale(g, Math.Max(area.X, ChartLeft), area.Right);
                }
                return;
            }
            if (chart)
            {
                GraphicsState state = g.Save();
                g.TranslateTransform(ChartLeft, area.Y);
                new DrawBackground(View, null, ChartStart, File.ProjectHeader.StartDate, null, area.Height, ChartWidth).Draw(g, false);
                g.Restore(state);
            }
            for (int i = 0; i < Items.Count; i++)
            {
                Rectangle row = Rectangle.FromLTRB(ChartLeft, rowTops[i], ChartLeft + ChartWidth, rowTops[i + 1]);
                if (row.Y >= area.Bottom || row.Bottom <= area.Y)
                {
                    continue;
                }
                if (Grid != null && area.X < ChartLeft)
                {
                    Grid.DrawRow(g, Items[i], row.Y, row.Height);
                }
                if (chart)
                {
                    DrawChartRow(g, Items[i], row);
                }
            }
        }

        /// <summary>The tiers from x to right, drawn apart so that their labels stay in the piece.</summary>
        private void DrawTimescale(Graphics g, int x, int right)
        {
            using (Bitmap tiers = new Bitmap(Math.Max(1, right - x), HeaderHeight))
            using (Graphics tg = Graphics.FromImage(tiers))
            {
                tg.TranslateTransform(ChartLeft - x, 0);
                new DrawHeader(View, View.Timescale, ChartStart, File.ProjectHeader.StartDate, null, HeaderHeight, ChartWidth).Draw(tg, true);
                g.DrawImage(tiers, x, -HeaderHeight, tiers.Width, tiers.Height);
                g.DrawLine(Pens.Gray, x, -1, right, -1);
            }
        }

        /// <summary>Draws an item's bars or values in its row of the chart.</summary>
        protected virtual void DrawChartRow(Graphics g, object item, Rectangle row)
        {
        }

        /// <summary>Nothing of the rows in the area is in the chart's dates there (a page of the chart only).</summary>
        protected virtual bool IsBlank(Rectangle area)
        {
            if (!HasTimescale || area.X < ChartLeft)
            {
                return false;
            }
            DateTime from = ChartStart.AddDays((area.X - ChartLeft) / PixelsPerDay);
            DateTime to = ChartStart.AddDays((area.Right - ChartLeft) / PixelsPerDay);
            for (int i = 0; i < Items.Count; i++)
            {
                if (rowTops[i] < area.Bottom && rowTops[i + 1] > area.Y && HasDataIn(Items[i], from, to))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The item runs in the dates (a task or an assignment; a resource by its assignments).</summary>
        protected virtual bool HasDataIn(object item, DateTime from, DateTime to)
        {
            Task task = item as Task;
            if (task != null)
            {
                return !task.IsNull && task.Start != null && task.Finish != null && task.Start.Date < to && task.Finish.Date >= from;
            }
            ResourceAssignment assignment = item as ResourceAssignment;
            if (assignment != null)
            {
                return assignment.Start != null && assignment.Finish != null && assignment.Start.Date < to && assignment.Finish.Date >= from;
            }
            Resource resource = item as Resource;
            if (resource != null)
            {
                foreach (object a in resource.ResourceAssignments)
                {
                    if (HasDataIn(a, from, to))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        protected virtual int LegendHeight { get { return 0; } }

        protected virtual void DrawLegend(Graphics g, Rectangle area)
        {
        }

        #endregion

        #region Notes

        /// <summary>After the view, a task's notes under its ID and name, as many as fit a page.</summary>
        private List<PrintedPage> NotesPages(Size body)
        {
            List<PrintedPage> list = new List<PrintedPage>();
            if (!Filled || !CanViewTaskNotes || !PageSettings.PrintNotes)
            {
                return list;
            }
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            using (Font font = new Font("Arial", 8))
            {
                int y = body.Height;
                foreach (object item in Items)
                {
                    Task task = item as Task;
                    if (task == null || string.IsNullOrEmpty(task.NotesText))
                    {
                        continue;
                    }
                    int height = 24 + (int)g.MeasureString(task.NotesText, font, body.Width - 20).Height;
                    if (y + height > body.Height && (list.Count == 0 || y > 0))
                    {
                        list.Add(new PrintedPage { Notes = new List<Task>() });
                        y = 0;
                    }
                    list[list.Count - 1].Notes.Add(task);
                    y += height;
                }
            }
            return list;
        }

        private void DrawNotes(Graphics g, Size body, PrintedPage page)
        {
            using (Font font = new Font("Arial", 8))
            using (Font bold = new Font("Arial", 8, FontStyle.Bold))
            {
                float y = 0;
                foreach (Task task in page.Notes)
                {
                    g.DrawString(task.ID + "  " + task.Name, bold, Brushes.Black, 0, y);
                    SizeF text = g.MeasureString(task.NotesText, font, body.Width - 20);
                    g.DrawString(task.NotesText, font, Brushes.Black, new RectangleF(20, y + 18, body.Width - 20, text.Height + 2));
                    y += 24 + text.Height;
                }
            }
        }

        #endregion
    }
}
