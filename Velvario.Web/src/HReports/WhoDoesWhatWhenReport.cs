/*
 * Prints a crosstab of resources against days. Each non-material resource is listed, followed by
 * its assignments, and each day column shows the work for that row. The constructor sets up page
 * settings, header and footer text and the font, then fills Items from the project file. Page
 * layout lives in a WhoDoesWhatWhenReportPrintComputations that is built lazily on first access
 * and dropped by PrintStart and ResetPagesCounters, so later accesses recompute with the current
 * size and zoom. PrintPage looks up a page's date range and item range and draws the grid, the day
 * header and the items.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;


using Velvario.PrintEngine;
using Velvario.Web.Print;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.HReports
{
	public class WhoDoesWhatWhenReport : ReportBase, IPrintable
	{

		/// <summary>
		/// Supplies the name returned through IPrintable.Name.
		/// </summary>
		public rpDefinition Definition;

        /// <summary>
        /// Source of the resources, the project start and finish dates, and the language used to
        /// format work values.
        /// </summary>
        private MPPFile mReportFile;

		//header variables
		private string sTReportName;
		private string sTCompany;
		/// <summary>
		/// Set from the project header in ProcessFile; together with dtFinishDate it bounds the day
		/// columns that Compute splits into pages.
		/// </summary>
		private DateTime dtStartDate;
		private DateTime dtFinishDate;
		
        //data
        public ArrayList Items;
        

		//crosstab properties
		public Font fReportFont;

        /// <summary>
        /// A value type, so the copy assigned to Definition is independent of the caller's
        /// variable.
        /// </summary>
        public struct rpDefinition
        {
            private string mReportName;
            private string mCompany;
            public string Name
            {
                get { return mReportName; }
                set { mReportName = value; }
            }
            public string Company
            {
                get { return mCompany; }
                set { mCompany = value; }
            }
        }

		
        #region Header data methods

        public DateTime StartDate
        {
            get
            {
                return dtStartDate;
            }
        }
        public DateTime FinishDate
        {
            get
            {
                return dtFinishDate;
            }
        }
        #endregion

        /// <summary>
        /// Order matters here. Items must exist and the page sizes must be set before ProcessFile
        /// runs as the last step and fills Items.
        /// </summary>
        public WhoDoesWhatWhenReport(MPPFile _file, Velvario.Web.Print.PrinterSettingsWeb settings, WhoDoesWhatWhenReport.rpDefinition _Definition, ClassType _ClassType) : base(_file)
		{
            mReportFile = _file;
		
			//set up report type
			ReportType = ReportTypesEnum.rtCrosstab;
			ReportDest = ReportDestinationEnum.rdWin;
			ReportImg = ReportImageEnum.riCrossTab;
			Name = _Definition.Name;
			ParentFile = _file;

			//set up print properties
            Velvario.MPPPCL.Mpp.ViewData MyView;
            // This ViewData only carries the file and the print settings. PageSettings is built
            // from it and then attached back to it.
            MyView = new Velvario.MPPPCL.Mpp.ViewData();
            MyView.mFile = _file;

            PageSettings = new Velvario.Web.Print.AdvancedPrintSettings_NoPrinter(Velvario.Web.Print.SettingType.Report,
                    Velvario.MPPPCL.Mpp.ScreenTypes.AllTypes, MyView);
            PageSettings.ReportName = Name;
			PageSettings.ViewName = Name;
			PageSettings.HasBorder = true;
			PageSettings.HasTimescale = false;
			PageSettings.HasPrintButton = true;
			PageSettings.HasPrintPreviewButton = true;
			PageSettings.HasScaling = true;
			PageSettings.HasScalingFitInto = false;
            PageSettings.Borders = BordersType.None;
            MyView.AdvancedPrintSettings = PageSettings;

            MyView.Header_RTF_Left = "";
            // Centered RTF header in 8-point Arial; the &[...] tokens are literal text inside the
            // string.
            MyView.Header_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16&[Report] &[AsOf] &[Date]\\par&[Project Title]\\par&[Manager]\\par\\par}";
            MyView.Header_RTF_Right = "";
            MyView.Footer_RTF_Left = "";
            MyView.Footer_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16 Page &[Page]\\par}";
            MyView.Footer_RTF_Right = "";

			// The same font is used to measure rows in Compute and to draw them, so the measured
			// heights and widths match the drawn text.
			fReportFont = new System.Drawing.Font("Arial", 8, FontStyle.Regular);

            Definition = _Definition;
			

            //data
            Items = new ArrayList();


            ReportClassType = _ClassType;

            // mBasePageSize keeps the unadjusted size, because PageSettings.PrintStart receives
            // AvailablePageSize by ref.
            AvailablePageSize = settings.UsefulSizePixels;
            mBasePageSize = AvailablePageSize;
			
			

            ProcessFile();
		}

        /// <summary>
        /// Reprocesses the file's resource data before reading it. It then appends each kept
        /// resource, immediately followed by its assignments. DrawItem and Compute tell the two
        /// kinds apart by runtime type, so only Resource and ResourceAssignment objects may appear
        /// in Items.
        /// </summary>
        private void ProcessFile()
        { 
            //Create an x-tab-style report, thinking a calendar. each
   			//week or month, would display the work next to the resources with a grand
            //total for the week or month

            mReportFile.reprocessResourceData();
    

            sTReportName = mReportFile.ProjectHeader.ProjectTab;
            sTCompany = mReportFile.ProjectHeader.Company;
            dtStartDate = mReportFile.ProjectHeader.StartDate;
            dtFinishDate = mReportFile.ProjectHeader.FinishDate;

            foreach (Resource irResource in mReportFile.AllResources)
            {
                //Ignore Material resources
                if ((int)irResource.Type.ResourceType != (int)MPPResourceTypeEnum.tyMaterial)
                {
                    //resource information
                    Items.Add(irResource);
                    //task information
                    foreach (ResourceAssignment MyResourceAssignment in irResource.ResourceAssignments)
                    {
                        Items.Add(MyResourceAssignment);
                    }
                }
            }
        }

        #region Print Page Enumeration

        /// <summary>
        /// Built once and cached. Zoom is 100% on both axes unless scaling is AdjustTo, in which
        /// case both axes use the AdjustTo percentage. The available size is reset from
        /// mBasePageSize first, so a rebuild starts from the unadjusted size and not from one
        /// already passed through PrintStart.
        /// </summary>
        public WhoDoesWhatWhenReportPrintComputations Computations
        {
            get
            {
                if (_computations == null)
                {
                    Point m_Zoom = new Point(100, 100);
                    if (PageSettings.Scaling == ScalingType.AdjustTo)
                    {
                        m_Zoom = new Point(PageSettings.AdjustTo, PageSettings.AdjustTo);
                    }
                    AvailablePageSize = mBasePageSize;
                    PageSettings.PrintStart(ref AvailablePageSize);
                    _computations = new WhoDoesWhatWhenReportPrintComputations(this, m_Zoom, PageSettings, AvailablePageSize);
                    _computations.Compute();
                }

                return _computations;
            }
        }
        WhoDoesWhatWhenReportPrintComputations _computations;
        private Size mBasePageSize;

        /// <summary>
        /// Drops the cached layout and records the new base size. The next access to Computations
        /// then lays pages out for this page size.
        /// </summary>
        public void PrintStart(Rectangle UsefullPageSize)
		{
            ResetPagesCounters();

            AvailablePageSize = UsefullPageSize.Size;
            mBasePageSize = AvailablePageSize;

            PageSettings.PrintStart(ref AvailablePageSize);
			
			//for the case when report name was change at print settings
			PageSettings.ReportName = Name;
		}

		public void PrintEnd()
		{
			ResetPagesCounters();
		}

        public int NumberOfColumns
        {
            get
            {
                return Computations.NumberOfColumns;
            }
        }

        /// <summary>
        /// Reading this forces the layout to be computed if it is not cached.
        /// </summary>
        public bool HasDataToPrint
		{
			get
			{
				return Computations.NumberOfRows > 0;
			}
		}
        public int NumberOfRows
		{
			get
			{
				return Computations.NumberOfRows;
			}
		}
		/// <summary>
		/// Disposes and clears the cached layout; the Computations property rebuilds it on next
		/// use.
		/// </summary>
		public void ResetPagesCounters()
		{
            if (_computations != null)
            {
                _computations.Dispose();
                _computations = null;
            }
		}

		#endregion

		#region IPrintable implementation
        /// <summary>
        /// Explicit implementation, so the IPrintable name comes from Definition even if the base
        /// Name differs.
        /// </summary>
        string IPrintable.Name
		{
			get
			{
				return Definition.Name;
			}
		}

		/// <summary>
		/// Together with IsPageBlank returning false, every page is treated as having content.
		/// </summary>
		public bool PrintBlankPages
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// index is zero-based into PagesInfo. A page's GridColumnsIndexes holds its start and
        /// finish dates, and GridRowsIndexes holds its first and last item indexes, both inclusive.
        /// The day header is drawn at the top margin and items start one row height below it.
        /// </summary>
        public void PrintPage(PrintPageEventArgs e, int index)
        {
            PageSettings.PrintPage(ref e, this, index);
            //find the page index
            PageInfoSimpleReport m_PageInfoChart = (PageInfoSimpleReport)Computations.PagesInfo[index];

            Graphics g = e.Graphics;

            Point pOffset = e.MarginBounds.Location;
            
            DateTime ItemStartDate = (DateTime) m_PageInfoChart.GridColumnsIndexes[0];
            DateTime ItemFinishDate = (DateTime)m_PageInfoChart.GridColumnsIndexes[1];

            int StartItem = (int)m_PageInfoChart.GridRowsIndexes[0];
            int EndItem = (int)m_PageInfoChart.GridRowsIndexes[1];

            DrawGridLines(g, pOffset, ItemStartDate, ItemFinishDate, Computations.ItemHeight, Computations.DateColumnWidth, Computations.TasksWidth);
            DrawTimeScale(g, pOffset, ItemStartDate, ItemFinishDate, Computations.ItemHeight, Computations.DateColumnWidth, Computations.TasksWidth);

            pOffset.Y += Computations.ItemHeight;

            // Inclusive loop, matching the inclusive last index that Compute stores.
            for (int i = StartItem; i <= EndItem; i++)
            {
                DrawItem(g, pOffset, Items[i], ItemStartDate, ItemFinishDate, Computations.ItemHeight, Computations.DateColumnWidth, Computations.TasksWidth);
                pOffset.Y += Computations.ItemHeight;
            }
        }
        /// <summary>
        /// The day count is the ceiling of the date span, so 3.5 days gives 4 columns. It draws a
        /// bottom line one page height below the top, a line under the header row, the left edge,
        /// the separator after the task column, and a line after each day column. pOffset is a
        /// struct copy, so moving it here does not affect the caller.
        /// </summary>
        void DrawGridLines(Graphics g, Point pOffset, DateTime ItemStartDate,
                                DateTime ItemFinishDate, int ItemHeight, int DateColumnWidth, int TasksWidth)
        {
            int DaysColumn = (int)Math.Ceiling((ItemFinishDate - ItemStartDate).TotalDays);
            g.DrawLine(Pens.Black, pOffset.X, pOffset.Y + AvailablePageSize.Height, pOffset.X + TasksWidth + DaysColumn * DateColumnWidth,
                        pOffset.Y + AvailablePageSize.Height);
            pOffset.Y += ItemHeight;
            g.DrawLine(Pens.Black, pOffset.X, pOffset.Y, pOffset.X + TasksWidth + DaysColumn * DateColumnWidth, pOffset.Y);

            g.DrawLine(Pens.Black, pOffset.X, pOffset.Y, pOffset.X, pOffset.Y + AvailablePageSize.Height - ItemHeight);
            pOffset.X += TasksWidth;
            g.DrawLine(Pens.Black, pOffset.X, pOffset.Y, pOffset.X, pOffset.Y + AvailablePageSize.Height - ItemHeight);
            for (int DayIndex = 0; DayIndex < DaysColumn; DayIndex++)
            {
                pOffset.X += DateColumnWidth;
                g.DrawLine(Pens.Black, pOffset.X, pOffset.Y, pOffset.X, pOffset.Y + AvailablePageSize.Height - ItemHeight);
            }
        }
        /// <summary>
        /// Draws one boxed MM/dd cell per day after the task column. For example, a start of Jan 1
        /// 00:00 and a finish of Jan 4 00:00 give cells for Jan 1, 2 and 3, matching the column
        /// count in DrawGridLines.
        /// </summary>
        void DrawTimeScale(Graphics g, Point pOffset, DateTime ItemStartDate,
                                DateTime ItemFinishDate, int ItemHeight, int DateColumnWidth, int TasksWidth)
        {

            //task column
            pOffset.X += TasksWidth;

            //draw the time scale columns

            DateTime WorkingDate = ItemStartDate;
            while (WorkingDate < ItemFinishDate)
            {
                g.DrawRectangle(Pens.Black, new Rectangle(pOffset, new Size(DateColumnWidth, ItemHeight)));
                g.DrawString(string.Format("{0:MM/dd}", WorkingDate), fReportFont, Brushes.Black, (float)pOffset.X, (float)pOffset.Y);
                WorkingDate = WorkingDate.AddDays(1);
                pOffset.X += DateColumnWidth;
            }
        }

        /// <summary>
        /// Labels are indented by two spaces for resources and five for assignments, the same
        /// strings Compute measures for the task column width. A resource row also gets a
        /// horizontal line across its top edge.
        /// </summary>
        void DrawItem(Graphics g, Point pOffset, 
            
            object Item, DateTime ItemStartDate, DateTime ItemFinishDate, int ItemHeight, int DateColumnWidth, int TasksWidth)
        {
            String ItemName;
            bool bIsResource = false;
            
            int DaysColumn = (int)Math.Ceiling((ItemFinishDate - ItemStartDate).TotalDays);

            if (Item.GetType() == typeof(Resource))
            {
                Resource MyResource = (Resource)Item;
                ItemName = "  " + MyResource.Name;
                bIsResource = true;
            }
            else
            {
                ResourceAssignment MyResourceAssignment = (ResourceAssignment)Item;
                ItemName = "     " + MyResourceAssignment.Task.Name;
            }

            if (bIsResource)
            {
                g.DrawLine(Pens.Black, pOffset.X, pOffset.Y, pOffset.X + TasksWidth + DaysColumn * DateColumnWidth, pOffset.Y);
            }
            //resource title
            g.DrawString(ItemName, fReportFont, Brushes.Black, pOffset.X, pOffset.Y + 1);
            pOffset.X += TasksWidth;

            DateTime WorkingDate = ItemStartDate;
            while (WorkingDate < ItemFinishDate)
            {
                double WorkForThisDate = 0;

                // A resource's daily figure is the sum over all its assignments for the interval
                // [day, day+1); an assignment uses only its own. A null duration counts as 0.
                if (bIsResource)
                {
                    Resource MyResource = (Resource)Item;
                    foreach (ResourceAssignment MyResourceAssignment in MyResource.ResourceAssignments)
                    {
                        MPXDuration dur;
                        dur = MyResourceAssignment.TPDList.GetDurationForInterval(WorkingDate, WorkingDate.AddDays(1));
                        WorkForThisDate += dur != null ? dur.Duration : 0;
                    }
                }
                else
                {
                    ResourceAssignment MyResourceAssignment = (ResourceAssignment)Item;
                    MPXDuration dur;
                    dur = MyResourceAssignment.TPDList.GetDurationForInterval(WorkingDate, WorkingDate.AddDays(1));
                    WorkForThisDate = dur != null ? dur.Duration : 0;
                }

                // The daily total is turned into duration text in the file's language and passed
                // to MPPWork. It is then rebuilt as an MPXDuration of the file's default work type
                // from MppValue * 100, which is what gets printed.
                MPXDuration d = new MPXDuration(WorkForThisDate, 1);
                MPPWork w = new MPPWork(mReportFile, d.ToString(mReportFile.Lang, mReportFile));

                d = new MPXDuration((int)new MPPWork(mReportFile, 0).Type, w.MppValue * 100, default(DurationType));

                // Days with no work are left blank.
                if (d.Duration > 0)
                {
                    g.DrawString(d.ToString(mReportFile.Lang, mReportFile), fReportFont, Brushes.Black,
                        new RectangleF((float)pOffset.X, (float)pOffset.Y, (float)DateColumnWidth, (float)ItemHeight));
                }

                pOffset.X += DateColumnWidth;
                WorkingDate = WorkingDate.AddDays(1);
            }
        }

        public bool IsPageBlank(int index)
        {
            return false;
        }
        public void SetPageIsBlank(int index)
        {
        }
        /// <summary>
        /// Returns null; the settings that are actually used are the report's AdvancedPrintSettings
        /// in PageSettings.
        /// </summary>
        System.Drawing.Printing.PageSettings IPrintable.PageSettings
        {
            get
            {
                return null;
            }
        }
        public int NumberOfPages
        {
            get
            {
                return Computations.NumberOfPages;
            }
        }
        #endregion
	}

    /// <summary>
    /// Holds the page layout for WhoDoesWhatWhenReport, which sets Zoom and PageSize from its page
    /// settings. The report's Computations property calls Compute once per instance, and PagesInfo
    /// is not cleared here.
    /// </summary>
    public class WhoDoesWhatWhenReportPrintComputations : IDisposable
    {
        public ArrayList PagesInfo = new ArrayList();

        private int m_NumberOfColumns;
        /// <summary>
        /// Day columns are a fixed 40 units wide and are not scaled by zoom.
        /// </summary>
        private int m_DateColumnWidth = 40;
        private int m_TasksWidth;
        private int m_ItemHeight;


        public Velvario.Web.Print.AdvancedPrintSettings m_AdvancedPrintSettings;
        public Point Zoom;
        public Size PageSize;
        public WhoDoesWhatWhenReport SReport;

        public WhoDoesWhatWhenReportPrintComputations(WhoDoesWhatWhenReport _Report, Point _Zoom, Velvario.Web.Print.AdvancedPrintSettings _AdvancedPrintSettings, Size _UsefulPageSize)
        {
            PageSize = _UsefulPageSize;
            SReport = _Report;
            Zoom = _Zoom;
            m_AdvancedPrintSettings = _AdvancedPrintSettings;
        }
        
        public void Compute()
        {
            Bitmap bmTemp = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bmTemp);
            StringFormat sf = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit);
            //compute crosstab dimensions
            
            //V5.1.304.xxxb row height was not appropriatly affected by zoom
            //height
            SizeF sz;
            sz = g.MeasureString("ifgpqyYjJxW", SReport.fReportFont, 1000, sf);
            float localHeight;
            localHeight = sz.Height + 2 * 1;
            localHeight = (localHeight * Zoom.Y) / 100;
            // Truncated after zooming: for example, 15 at 150% gives 22.5, which becomes 22.
            m_ItemHeight = (int)localHeight;


            //tasks width
            float TasksWidth;
            TasksWidth = 0;
            // Finds the widest label among all items, including the indentation that DrawItem
            // adds, measured at 100%.
            foreach (object item in  SReport.Items)
            {
                float SpecificWidth = 0;
                if (item.GetType() == typeof(Resource))
                {
                    Resource MyResource = (Resource)item;
                    SizeF s1 = g.MeasureString("  " + MyResource.Name, SReport.fReportFont);
                    SpecificWidth = s1.Width;
                }
                else
                {
                    ResourceAssignment MyResourceAssignment = (ResourceAssignment)item;
                    SpecificWidth = g.MeasureString("     " + MyResourceAssignment.Task.Name, SReport.fReportFont).Width;
                }
                if (SpecificWidth > TasksWidth)
                {
                    TasksWidth = SpecificWidth;
                }
            }
            // The width is truncated before zooming: 120.7 at 150% gives 120 * 150 / 100 = 180.
            m_TasksWidth = (int)TasksWidth * Zoom.X / 100;

            int RowsPerPage;
            // The row height is already zoomed, and rows are drawn on the page as it is.
            RowsPerPage = PageSize.Height / m_ItemHeight;

            // The number of day columns that fit beside the (zoomed) task column, at the width the
            // day columns are drawn; this must be at least 1, or the division below fails.
            int ColumnsPerPage = (PageSize.Width - m_TasksWidth) / m_DateColumnWidth;
            

            
            int NumberOfRows;
            // Counts the date slices. For example, 30 days at 10 days per slice gives 30 / 10 + 1
            // = 4.
            NumberOfRows = (SReport.FinishDate - SReport.StartDate).Days / ColumnsPerPage + 1;

            int NumberOfColumns;
            // Counts the item groups, with one row per page kept for the day header. For example,
            // 50 items with RowsPerPage 11 hold 10 items per page, giving 5 groups.
            NumberOfColumns =(SReport.Items.Count / (RowsPerPage - 1) + (SReport.Items.Count % (RowsPerPage - 1) == 0 ? 0 : 1));


            int RowIndex;
            // The outer loop runs over item groups and the inner loop over date slices. Pages
            // therefore cover every date slice of one item group before moving on, with PageIndex
            // = NumberOfRows * RowIndex + ColumnIndex + 1.
            for(RowIndex = 0;RowIndex < NumberOfColumns; RowIndex++)
            {
                DateTime m_ItemStartDate = SReport.StartDate;
                int ColumnIndex;
                for(ColumnIndex = 0;ColumnIndex < NumberOfRows; ColumnIndex++)
                {
                    PageInfoSimpleReport p;
                    p = new PageInfoSimpleReport();
                    p.PageIndex = NumberOfRows * RowIndex + ColumnIndex + 1;
                    p.ColumnIndex = ColumnIndex + 1;

                    p.GridColumnsIndexes = new ArrayList();
                    p.GridColumnsIndexes.Add(m_ItemStartDate);

                    // A slice ends ColumnsPerPage days after its start, but never after the
                    // project finish date.
                    m_ItemStartDate = m_ItemStartDate.AddDays(ColumnsPerPage);
                    if (m_ItemStartDate > SReport.FinishDate)
                    {
                        p.GridColumnsIndexes.Add(SReport.FinishDate);
                    }
                    else
                    {
                        p.GridColumnsIndexes.Add(m_ItemStartDate);
                    }
                    p.GridRowsIndexes = new ArrayList();
                    // The first item is RowIndex * (RowsPerPage - 1). The last is clamped to the
                    // final item: with 25 items, 10 per page and RowIndex 2, the range is 20 to
                    // 24.
                    p.GridRowsIndexes.Add(RowIndex * (RowsPerPage - 1));

                    if (((RowIndex + 1) * (RowsPerPage - 1)) > SReport.Items.Count)
                    {
                        p.GridRowsIndexes.Add(SReport.Items.Count - 1);
                    }
                    else
                    {
                        p.GridRowsIndexes.Add((RowIndex + 1) * (RowsPerPage - 1) - 1);
                    }
                    PagesInfo.Add(p);
                }
            }

            // Stores the date-slice count. With 5 item groups and 4 slices there are 20 pages, so
            // NumberOfColumns returns 4 and NumberOfRows returns 20 / 4 = 5.
            m_NumberOfColumns = NumberOfRows;
            g.Dispose();
            bmTemp.Dispose();
        }

        public int NumberOfPages
        {
            get
            {
                return PagesInfo.Count;
            }
        }

        public int DateColumnWidth
        {
            get
            {
                return m_DateColumnWidth;
            }
        }
        public int ItemHeight
        {
            get
            {
                return m_ItemHeight;
            }
        }
        public int TasksWidth
        {
            get
            {
                return m_TasksWidth;
            }
        }
        /// <summary>
        /// Ceiling of pages divided by date slices, which is the number of item groups. Before
        /// Compute it returns 0 instead of dividing by zero.
        /// </summary>
        public int NumberOfRows
        {
            get
            {
                if (m_NumberOfColumns == 0)
                {
                    return 0;
                }
                return (PagesInfo.Count % m_NumberOfColumns == 0 ? 0 : 1) + PagesInfo.Count / m_NumberOfColumns;
            }
        }

        public int NumberOfColumns
        {
            get
            {
                return m_NumberOfColumns;
            }
        }

        #region Dispose Methods and Finalizer
        /// <summary>
        /// Holds nothing to release: Compute disposes its own Graphics and bitmap.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
