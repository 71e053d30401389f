/*
 * Lays out and prints a report of each project calendar's weekly working hours, followed by that
 * calendar's exceptions. WorkingDays loads one calendar at a time into shared fields through
 * FillCalendars. WorkingDaysPrintComputations walks every calendar and splits their rows into
 * pages, each stored as a list of global row indexes. PrintPage maps a page's first row index back
 * to its calendar, reloads that calendar and draws the day and exception rows of its slice.
 * FillCalendars overwrites MCalendar and both lists, so whichever method called it last decides
 * their contents; the layout is built lazily and dropped by ResetPagesCounters.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using Velvario.Web.Print;
using Velvario.MPPPCL.Mpp;
using Velvario.Web;
using ArrayList = Velvario.MPPPCL.Support.Collections.ArrayList;

namespace Velvario.Web.HReports {
	public class WorkingDays : ReportBase, Velvario.PrintEngine.IPrintable {
		public struct rpDefinition {
			private string mReportName;
			public string Name {
				get {
					return mReportName;
				}
				set {
					mReportName = value;
				}
			}
			private string mCompany;
			public string Company {
				get {
					return mCompany;
				}
				set {
					mCompany = value;
				}
			}
		}
		/// <summary>
		/// Only its Name is read here, to name the report and its page settings.
		/// </summary>
		public rpDefinition Definition;
		private Velvario.MPPPCL.Mpp.MPPFile mFile;
		public MPPFile mppReportFile {
			get {
				return mFile;
			}
		}
		/// <summary>
		/// Calendar most recently loaded by FillCalendars; PrintPage reads its name and asks it
		/// which days are working days.
		/// </summary>
		private MPXCalendar MCalendar;

		/// <summary>
		/// Holds seven entries, one per day number 1 to 7, and is refilled on every FillCalendars
		/// call.
		/// </summary>
		private Velvario.MPPPCL.Support.Collections.ArrayList mBaseCalendar = new Velvario.MPPPCL.Support.Collections.ArrayList();
		public Velvario.MPPPCL.Support.Collections.ArrayList BaseCalendar {
			get {
				return mBaseCalendar;
			}
		}
		private Velvario.MPPPCL.Support.Collections.ArrayList mExceptions = new Velvario.MPPPCL.Support.Collections.ArrayList();
		public Velvario.MPPPCL.Support.Collections.ArrayList ExceptionsCal {
			get {
				return mExceptions;
			}
		}
		/// <summary>
		/// Indexed from 0, so the entry at index i labels day number i + 1 as passed to
		/// getCalendarHours and isWorkingDay; the name also completes the language key "kDay_" plus
		/// the name.
		/// </summary>
		private string[] daysMed = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

		private string sTitle;
		private string sCompany;
		private string sBaseCalendar;
		bool IsProcessed;
		public System.Drawing.Font fTitleFont;
		public System.Drawing.Font fDetailsFont;

		/// <summary>
		/// The constructor loads calendar 0 at once through ProcessFile, so the file must hold at
		/// least one calendar; settings supplies the printable size that every later layout starts
		/// from.
		/// </summary>
		public WorkingDays(MPPFile _file, Velvario.Web.Print.PrinterSettingsWeb settings, rpDefinition _Definition, ClassType _ClassType)
			: base(_file) {
			mFile = _file;

			ReportType = ReportTypesEnum.rtSummary;
			ReportDest = ReportDestinationEnum.rdWin;
			ReportImg = ReportImageEnum.riSummaryBoxed;
			Name = _Definition.Name;
			ParentFile = _file;
			ViewData _ViewData = new ViewData();
			_ViewData.mFile = _file;
			PageSettings = new Web.Print.AdvancedPrintSettings_NoPrinter(SettingType.Report, (ScreenTypes)(-1), _ViewData);
			PageSettings.ReportName = Name;
			PageSettings.HasBorder = true;
			PageSettings.HasTimescale = false;
			PageSettings.HasPrintButton = true;
			PageSettings.HasPrintPreviewButton = true;
			PageSettings.HasScaling = true;
			PageSettings.HasScalingFitInto = false;
			PageSettings.Borders = BordersType.None;
			_ViewData.AdvancedPrintSettings = PageSettings;
			_ViewData.Header_RTF_Left = "";
			_ViewData.Header_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16&[Report] &[AsOf] &[Date]\\par&[Project Title]\\par&[Manager]\\par\\par}";
			_ViewData.Header_RTF_Right = "";
			_ViewData.Footer_RTF_Left = "";
			_ViewData.Footer_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16 Page &[Page]\\par}";
			_ViewData.Footer_RTF_Right = "";

			fTitleFont = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Regular);
			fDetailsFont = new System.Drawing.Font("Arial", 7, System.Drawing.FontStyle.Regular);

			Definition = _Definition;
			ReportClassType = _ClassType;
			// Both start equal; AvailablePageSize may later be reduced by PageSettings.PrintStart,
			// while mBasePageSize keeps the unreduced size.
			AvailablePageSize = settings.UsefulSizePixels;
			mBasePageSize = AvailablePageSize;
			ProcessFile();
		}

		/// <summary>
		/// Casts calendar IdCalendar to MPXCalendar and copies its seven day-hour records and all
		/// its exceptions into the shared lists, clearing them first so no rows of a previous
		/// calendar remain.
		/// </summary>
		public void FillCalendars(int IdCalendar) {
			MCalendar = (MPXCalendar)mFile.Calendars[IdCalendar];

			mBaseCalendar.Clear();
			for (int x = 1; x < 8; x++) {
				this.mBaseCalendar.Add(MCalendar.getCalendarHours(x));
			}

			mExceptions.Clear();
			foreach (MPXCalendarException c in MCalendar.CalendarExceptions.Values) {
				mExceptions.Add(c);
			}
		}

		/// <summary>
		/// Runs once from the constructor; sBaseCalendar and sCompany come from calendar 0 and the
		/// project header.
		/// </summary>
		public void ProcessFile() {
			FillCalendars(0);

			sBaseCalendar = MCalendar.Name;
			sCompany = mFile.ProjectHeader.Company;
		}

		WorkingDaysPrintComputations _computations;
		private Size mBasePageSize;
		/// <summary>
		/// Builds the page layout on first access and reuses it until ResetPagesCounters clears it;
		/// zoom is 100 on both axes unless scaling is AdjustTo, in which case both take the
		/// AdjustTo percentage.
		/// </summary>
		public WorkingDaysPrintComputations Computations {
			get {
				if (this._computations == null) {
					Point zoom = new Point(100, 100);
					if (this.PageSettings.Scaling == ScalingType.AdjustTo)
						zoom = new Point(this.PageSettings.AdjustTo, this.PageSettings.AdjustTo);
					// Restarts from the base size so the adjustment PrintStart makes through its
					// ref argument is applied once rather than stacked on an earlier one.
					this.AvailablePageSize = this.mBasePageSize;
					this.PageSettings.PrintStart(ref this.AvailablePageSize);
					this._computations = new WorkingDaysPrintComputations(this, zoom, this.PageSettings, this.AvailablePageSize);
					// Compute calls FillCalendars for every calendar, so afterwards the shared
					// calendar fields hold the last calendar.
					this._computations.Compute();
				}
				return this._computations;
			}
		}

		/// <summary>
		/// Drops any cached layout and records the new printable size, so the next Computations
		/// access lays out pages for it.
		/// </summary>
		public void PrintStart(System.Drawing.Rectangle UsefullPageSize) {
			ResetPagesCounters();
			AvailablePageSize = UsefullPageSize.Size;
			mBasePageSize = AvailablePageSize;
			PageSettings.PrintStart(ref AvailablePageSize);
			PageSettings.ReportName = this.Name;
		}

		public void PrintEnd() {
			ResetPagesCounters();
		}

		public int NumberOfColumns {
			get {
				return this.Computations.NumberOfColumns;
			}
		}


		public bool HasDataToPrint {
			get {
				return this.Computations.NumberOfRows > 0;
			}
		}


		public int NumberOfRows {
			get {
				return this.Computations.NumberOfRows;
			}
		}


		/// <summary>
		/// Disposes and forgets the cached layout; the next read of Computations, NumberOfPages,
		/// NumberOfRows or NumberOfColumns recomputes it.
		/// </summary>
		public void ResetPagesCounters() {
			if (this._computations != null) {
				this._computations.Dispose();
				this._computations = null;
			}
		}


		string Velvario.PrintEngine.IPrintable.Name {
			get { return this.Name; }
		}

		public bool PrintBlankPages {
			get {
				return false;
			}
		}


		/// <summary>
		/// Print in the built-in printed document (.NET Framework)
		/// </summary>
		public void PrintPage(PrintPageEventArgs e, int index) {
			this.PageSettings.PrintPage(ref e, this, index);

			// index selects the page entry directly, so it is a zero-based position in PagesInfo.
			PageInfoSimpleReport pageInfo = (PageInfoSimpleReport)this.Computations.PagesInfo[index];
			int zoomV = pageInfo.Zoom.Y;
			int zoom = pageInfo.Zoom.X;

			Point pCurrent = e.MarginBounds.Location;
			Graphics g = e.Graphics;
			StringFormat S = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit);
			// Row height is the height of a sample string in the details font plus 3 pixels, the
			// same measure Compute uses, so drawn rows match the layout.
			int rowHeight = (int)g.MeasureString("ifgpqyYjJxW", this.fDetailsFont, 1000, S).Height + 3;

			if (this.fDetailsFont == null)
				this.fDetailsFont = new System.Drawing.Font("Arial", 7f);
			Font F = this.fDetailsFont;
			// When zoomed, the font restarts at twice its size above 100 percent or at its own
			// size otherwise, then shrinks in half-point steps until a sample line is shorter than
			// the zoomed row height or the size reaches 2; the original font is restored at the
			// end.
			if (zoomV != 100) {
				float size = (zoomV > 100 ? 2 : 1) * F.Size;
				this.fDetailsFont = new Font(F.Name, size, F.Style);
				while (size > 2f && g.MeasureString("ifgpqyYjJxW", this.fDetailsFont).Height >= rowHeight * zoomV / 100) {
					this.fDetailsFont = new Font(F.Name, size, F.Style);
					size -= 0.5f;
				}
			}

			// Leaves four unzoomed rows below the margin, matching the TopOffset that Compute
			// reserves.
			pCurrent.Y += 4 * rowHeight;
			int yiBase = pCurrent.Y;
			int iBase = 0;
			// Finds the page's calendar: iBase adds up each calendar's rows (days plus exceptions
			// plus 6) until the page's first row lies inside the current one, and FillCalendars
			// leaves that calendar loaded. With 7 days and 3 exceptions the first calendar spans
			// rows 0 to 15, so a page starting at row 16 stops at calendar 1 with iBase 16.
			for (int i = 0; i < this.mFile.Calendars.Count; i++) {
				this.FillCalendars(i);
				int calendarRows = this.mBaseCalendar.Count + this.mExceptions.Count + 6;
				if ((int)pageInfo.GridRowsIndexes[0] < iBase + calendarRows || i == this.mFile.Calendars.Count)
					break;
				iBase += calendarRows;
			}
			// Only a page starting exactly at a calendar's first row draws the base calendar
			// title, the headings and the seven day rows; later pages of that calendar go straight
			// to exceptions.
			if ((int)pageInfo.GridRowsIndexes[0] == iBase) {
				g.DrawLine(Pens.Black, pCurrent.X, pCurrent.Y, pCurrent.X + AvailablePageSize.Width, pCurrent.Y);
				this.DrawARow(g, ref pCurrent, AvailablePageSize.Width * zoom / 100, rowHeight * zoomV / 100, ParentFile.Lang.ValueForKey("kReports_Working_BaseCalendar") + ": ", MCalendar.Name, fDetailsFont);
				this.DrawARow(g, ref pCurrent, AvailablePageSize.Width * zoom / 100, rowHeight * zoomV / 100, ParentFile.Lang.ValueForKey("kReports_Working_Day"), ParentFile.Lang.ValueForKey("kReports_Working_Hours"), fDetailsFont);
				g.DrawLine(Pens.Black, pCurrent.X, pCurrent.Y, pCurrent.X + AvailablePageSize.Width, pCurrent.Y);

				int iDay = -1;
				foreach (MPXCalendarHours CHour in this.mBaseCalendar) {
					iDay++;
					string shours = this.ParentFile.Lang.ValueForKey("kReports_Working_NonWorking");
					string sday = this.ParentFile.Lang.ValueForKey("kDay_" + daysMed[iDay]);
					// Non-working days keep the localized non-working text; working days show both
					// time ranges in short time format.
					if (this.MCalendar.isWorkingDay(iDay + 1)) {
						shours = CHour.FromTime1.ToString("t") + " - " + CHour.ToTime1.ToString("t") + ", " + CHour.FromTime2.ToString("t") + " - " + CHour.ToTime2.ToString("t");
					}
					this.DrawARow(g, ref pCurrent, AvailablePageSize.Width * zoom / 100, rowHeight * zoomV / 100, sday, shours, fDetailsFont);
				}
			}
			// Exception headings are drawn on every page of the calendar, which is why Compute
			// reserves room for repeated headings after a page break.
			g.DrawLine(Pens.Black, pCurrent.X, pCurrent.Y, pCurrent.X + AvailablePageSize.Width, pCurrent.Y);
			this.DrawARow(g, ref pCurrent, AvailablePageSize.Width * zoom / 100, rowHeight * zoomV / 100, ParentFile.Lang.ValueForKey("kReports_Working_Exception"), "", fDetailsFont);
			this.DrawARow(g, ref pCurrent, AvailablePageSize.Width * zoom / 100, rowHeight * zoomV / 100, ParentFile.Lang.ValueForKey("kReports_Working_Date"), ParentFile.Lang.ValueForKey("kReports_Working_Hours"), fDetailsFont);
			g.DrawLine(Pens.Black, pCurrent.X, pCurrent.Y, pCurrent.X + AvailablePageSize.Width, pCurrent.Y);

			// Turns global row indexes into exception positions. With 15-pixel rows, zoom 100 and
			// a 300-pixel page, Compute puts rows 0 to 14 on the first page, so iEndLine is 14 -
			// 10 = 4 and exceptions 0 to 3 are drawn; the next page starts at row 15, so
			// iStartLine is 15 - 11 = 4 and drawing resumes at exception 4.
			int iStartLine = ((int)pageInfo.GridRowsIndexes[0] <= iBase) ? 0 : Math.Max(0, (int)pageInfo.GridRowsIndexes[0] - iBase - 11);
			int iEndLine = Math.Min(this.mExceptions.Count, (int)pageInfo.GridRowsIndexes[pageInfo.GridRowsIndexes.Count - 1] - iBase - 10);
			for (int lineCount = iStartLine; lineCount < iEndLine; lineCount++) {

				MPXCalendarException CExc = (MPXCalendarException)this.mExceptions[lineCount];
				String sDate, sHours;
				// Multi-day exceptions show a from - to range and single-day ones a single date,
				// both formatted by the project's date options.
				if (CExc.FromDate.Date != CExc.ToDate.Date) {
					sDate = this.mFile.OptionsViewDate.GetDefaultDate(CExc.FromDate, this.mFile) + " - " + this.mFile.OptionsViewDate.GetDefaultDate(CExc.ToDate, this.mFile);
				} else {
					sDate = this.mFile.OptionsViewDate.GetDefaultDate(CExc.FromDate, this.mFile);
				}
				sHours = this.ParentFile.Lang.ValueForKey("kReports_Working_NonWorking");
				if (CExc.IsWorking) {
					sHours = CExc.FromTime1.ToString("t") + " - " + CExc.ToTime1.ToString("t") + ", " + CExc.FromTime2.ToString("t") + " - " + CExc.ToTime2.ToString("t");
				}
				this.DrawARow(g, ref pCurrent, AvailablePageSize.Width * zoom / 100, rowHeight * zoomV / 100, sDate, sHours, fDetailsFont);
			}
			// Side borders run from the line below the top offset down to the last row drawn.
			g.DrawLine(Pens.Black, pCurrent.X, yiBase, pCurrent.X, pCurrent.Y);
			g.DrawLine(Pens.Black, pCurrent.X + AvailablePageSize.Width, yiBase, pCurrent.X + AvailablePageSize.Width, pCurrent.Y);
			g.DrawLine(Pens.Black, pCurrent.X, pCurrent.Y, pCurrent.X + AvailablePageSize.Width, pCurrent.Y);

			// Restores the font replaced by the zoom adjustment so each page starts from the same
			// size.
			this.fDetailsFont = F;
		}


		/// <summary>
		/// Draws a two-column row at pCurrent and moves it down by Height. The first box starts 2
		/// pixels in and spans half the width, the second starts at a third of the width and spans
		/// two thirds; each is moved down 3 pixels and made 4 shorter.
		/// </summary>
		private void DrawARow(Graphics g, ref Point pCurrent, int Width, int Height, string Col1, string Col2, Font F) {
			Color cText = Color.Black;

			StringFormat sf = new StringFormat();
			Rectangle r;
			r = new Rectangle(pCurrent.X + 2, pCurrent.Y, Width / 2, Height + 1);
			r.Y += 3;
			r.Width += 1;
			r.Height -= 4;
			// Text is skipped when the box is 3 pixels or less either way or the string is empty,
			// and any exception from DrawString is swallowed so one row cannot stop the page.
			if (r.Width > 3 && r.Height > 3) {
				if (Col1.Length > 0) {
					try {
						g.DrawString(Col1.Trim(), F, new SolidBrush(cText), r, sf);
					} catch {
					}
				}
			}

			r = new Rectangle(pCurrent.X + Width / 3, pCurrent.Y, 2 * Width / 3, Height + 1);
			r.Y += 3;
			r.Width += 1;
			r.Height -= 4;
			if (r.Width > 3 && r.Height > 3) {
				if (Col2.Length > 0) {
					try {
						g.DrawString(Col2.Trim(), F, new SolidBrush(cText), r, sf);
					} catch {
					}
				}
			}

			pCurrent.Y += Height;
		}

		public bool IsPageBlank(int index) {
			return false;
		}

		public void SetPageIsBlank(int index) {
		}

		/// <summary>
		/// The explicit interface member returns null; the class itself works through its other
		/// PageSettings member.
		/// </summary>
		System.Drawing.Printing.PageSettings Velvario.PrintEngine.IPrintable.PageSettings {
			get { return null; }
		}



		public int NumberOfPages {
			get {
				return this.Computations.NumberOfPages;
			}
		}
	}


	/// <summary>
	/// Splits the report's rows into pages for one page size and zoom; PagesInfo and the counts
	/// below are valid only after Compute has run.
	/// </summary>
	public class WorkingDaysPrintComputations : IDisposable {
		public Velvario.MPPPCL.Support.Collections.ArrayList PagesInfo = new Velvario.MPPPCL.Support.Collections.ArrayList();
		public AdvancedPrintSettings m_AdvancedPrintSettings;
		public Point Zoom;
		public Size PageSize;
		public WorkingDays SReport;
		private int m_NumberOfColumns;

		public WorkingDaysPrintComputations(WorkingDays _Report, Point _Zoom, AdvancedPrintSettings _AdvancedPrintSettings, Size _UsefulPageSize) {
			this.PageSize = _UsefulPageSize;
			this.SReport = _Report;
			this.Zoom = _Zoom;
			this.m_AdvancedPrintSettings = _AdvancedPrintSettings;
		}

		/// <summary>
		/// Measures on a 1x1 bitmap's Graphics, so no printer is needed; TopOffset uses the
		/// unzoomed height while rows use the zoomed one.
		/// </summary>
		public void Compute() {
			Bitmap b = new Bitmap(1, 1);
			Graphics g = Graphics.FromImage(b);
			StringFormat S = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit);
			float RowHeight = g.MeasureString("ifgpqyYjJxW", this.SReport.fDetailsFont, 1000, S).Height + 3;
			float TopOffset = 4 * RowHeight;
			RowHeight = RowHeight * this.Zoom.Y / 100.0f;

			int iDetails = 0;
			int iAllItems = 0;
			ArrayList arrColumnsIndexes = new ArrayList();
			ArrayList arrPageRowsIndexes = new ArrayList();
			ArrayList arrPagesRowsIndexes = new ArrayList();
			int iUsedColumnsCount = 0;
			int iUsedRowsCount = 0;

			// The layout has a single column whose list holds index 0, and every page shares it.
			arrPageRowsIndexes.Add(0);
			iUsedColumnsCount++;
			arrColumnsIndexes.Add(arrPageRowsIndexes);

			int iUsedHeight = (int)TopOffset;
			arrPageRowsIndexes = new ArrayList();

			//PROCESS ALL ITEMS
			for (int i = 0; i < this.SReport.mppReportFile.Calendars.Count; i++) {
				// Each calendar adds its seven day rows, its exceptions and 6 heading rows,
				// numbered on from the previous calendar through iDetails.
				this.SReport.FillCalendars(i);
				iAllItems = this.SReport.BaseCalendar.Count + this.SReport.ExceptionsCal.Count + 6;

				for (int iRow = 0; iRow < iAllItems; iRow++) {
					// A row starts a new page when it plus half a row would pass the page height;
					// the new page begins below the top offset plus three rows of repeated
					// headings, and the row causing the break is listed without adding its height.
					if ((iUsedHeight + RowHeight + RowHeight / 2) > this.PageSize.Height) {
						iUsedHeight = (int)(TopOffset + 3 * RowHeight);//Repetir header con FechaBaseCalendar
						iUsedRowsCount++;
						arrPagesRowsIndexes.Add(arrPageRowsIndexes);
						arrPageRowsIndexes = new ArrayList();
						arrPageRowsIndexes.Add(iDetails + iRow);
					} else {
						iUsedHeight += (int)RowHeight;
						arrPageRowsIndexes.Add((iDetails + iRow));
					}
				}
				// Remaining rows are closed as a page, so each calendar begins on a fresh page.
				if (arrPageRowsIndexes.Count > 0) {
					arrPagesRowsIndexes.Add(arrPageRowsIndexes);
					iUsedRowsCount++;
					iUsedHeight = (int)TopOffset;
					arrPageRowsIndexes = new ArrayList();
				}
				iDetails += iAllItems;
			}
			PagesInfo.Clear();

			PageInfoSimpleReport piNew;
			// With one column, page i gets PageIndex i + 1 and the i-th row list.
			for (int i = 0; i < iUsedRowsCount; i++) {
				for (int j = 0; j < iUsedColumnsCount; j++) {
					piNew = new PageInfoSimpleReport();
					piNew.PageIndex = iUsedColumnsCount * i + j + 1;
					piNew.ColumnIndex = j + 1;
					piNew.GridColumnsIndexes = (ArrayList)arrColumnsIndexes[j];
					piNew.GridRowsIndexes = (ArrayList)arrPagesRowsIndexes[i];
					PagesInfo.Add(piNew);
				}
			}
			this.m_NumberOfColumns = iUsedColumnsCount;
			g.Dispose();
			b.Dispose();
		}


		public int NumberOfPages {
			get {
				return this.PagesInfo.Count;
			}
		}


		/// <summary>
		/// Pages divided by columns, rounded up; 0 before Compute has run.
		/// </summary>
		public int NumberOfRows {
			get {
				if (m_NumberOfColumns == 0)
					return 0;
				return (this.PagesInfo.Count % m_NumberOfColumns == 0 ? 0 : 1) + this.PagesInfo.Count / m_NumberOfColumns;
			}
		}


		public int NumberOfColumns {
			get {
				return m_NumberOfColumns;
			}
		}


		public void Dispose() {
		}
	}
}
