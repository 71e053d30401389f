/*
 * Builds a printable project summary from an MPP file, drawn as label and value pairs in two
 * columns under Dates, Duration, Work, Costs and status headings. The constructor sets up the
 * print settings and centered header and footer, keeps the usable page size, then calls
 * ProcessFile. ProcessFile reads every figure once from the task at index 0 of AllTasks into
 * strings, and counts resources and tasks by status. Page layout comes lazily from the
 * Computations property, which builds and caches a SummaryReportPrintComputations object;
 * PrintStart, PrintEnd and ResetPagesCounters dispose that cache so the next access rebuilds it.
 * PrintPage draws the same stored values through DrawARow, with fonts resized only for the page
 * being drawn.
 */
using System;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Mpp;
using System.Drawing;
using Velvario.Web.Print;
using Velvario.MPPPCL.Support;

namespace Velvario.Web.HReports
{
  /// <summary>
  /// Every value this report prints is copied into fields when it is constructed, so later edits to
  /// the MPP file do not show up until a new instance is created.
  /// </summary>
  public class SummaryReport : ReportBase, Velvario.PrintEngine.IPrintable
  {
    /// <summary>
    /// Carries the report's definition. The constructor reads only Name from it and stores the
    /// whole struct in Definition; being a struct, it is copied when assigned.
    /// </summary>
    public struct rpDefinition
    {
      private string mReportName;
      private string mCompany;
      private ArrayList mArrFonts;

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
      public ArrayList ArrFonts
      {
        get { return mArrFonts; }
        set { mArrFonts = value; }
      }
    }

    /// <summary>
    /// Holds a copy of the definition passed to the constructor, so changing the caller's struct
    /// afterwards does not affect it.
    /// </summary>
    public rpDefinition Definition;

    private MPPFile mReportFile;
    /// <summary>
    /// Cast from index 0 of AllTasks. ProcessFile dereferences it without a null check, so that
    /// entry must be a Task.
    /// </summary>
    private Task mInitialTask;

    private string sTReportName;
    private string sTCompany;

    /// <summary>
    /// Display strings filled by ProcessFile and drawn by PrintPage. Some names do not match their
    /// contents: sWBaselineStart holds ActualWork, sCBaselineStart holds BaselineCost,
    /// sCBaselineWork holds ActualCost and sCWorkVariance holds CostVariance.
    /// </summary>
    string sDateStartDate;
    string sDateFinishDate;
    string sDateBaseLineStart;
    string sDateBaseLineFinish;
    string sDateActualStart;
    string sDateActualFinish;
    string sDateStartVariance;
    string sDateFinishVariance;
    string sDurScheduleFrom;
    string sDurRemaining;
    string sDurDateBaseline;
    string sDurDateActual;
    string sDurDateVariance;
    string sDurPercentComplete;
    string sWScheduleFrom;
    string sWScheduleRemaining;
    string sWBaselineStart;
    string sWBaselineWork;
    string sWWorkVariance;
    string sWPercentageComplete;
    string sCScheduleFrom;
    string sCScheduleRemaining;
    string sCBaselineStart;
    string sCBaselineWork;
    string sCWorkVariance;
    string sCPercentageComplete;
    /// <summary>
    /// Resource counts. Work resources are split into overallocated and not overallocated, material
    /// resources are counted apart, and the total is the sum of the three.
    /// </summary>
    int mRes_Overallocated;
    int mRes_Work;
    int mRes_Material;
    int mRes_Total;

    /// <summary>
    /// Task counts by completion, filled by the loop at the end of ProcessFile.
    /// </summary>
    int mTask_NotStarted;
    int mTask_Completed;
    int mTask_InProgress;
    int mTask_Total;

    /// <summary>
    /// These fonts are public and mutable. PrintPage swaps them for zoom-scaled copies while it
    /// draws and puts the originals back at the end.
    /// </summary>
    public Font fTitleFont = new Font("Arial", 10, FontStyle.Regular);
    public Font fHeaderFont = new Font("Arial", 9, FontStyle.Bold);
    public Font fDetailsFont = new Font("Arial", 8, FontStyle.Regular);

    #region Constructor
    public SummaryReport(MPPFile _file, PrinterSettingsWeb settings, rpDefinition _Definition, ClassType _ClassType)
      : base(_file)
    {
      mReportFile = _file;

      mInitialTask = (Task)mReportFile.AllTasks[0];
      this.ReportType = ReportTypesEnum.rtSummary;
      this.ReportDest = ReportDestinationEnum.rdWin;
      this.ReportImg = ReportImageEnum.riSummary;
      this.Name = _Definition.Name;

      this.ParentFile = _file;

      // The view data and the print settings point at each other: the settings are built from vd,
      // and vd.AdvancedPrintSettings is then set back to them.
      ViewData vd = new ViewData();
      vd.mFile = _file;
      this.PageSettings = new AdvancedPrintSettings_NoPrinter(SettingType.Report, ScreenTypes.MethodTimeline, vd);
      this.PageSettings.ReportName = this.Name;
      this.PageSettings.ViewName = this.Name;
      this.PageSettings.HasBorder = true;
      this.PageSettings.HasTimescale = false;
      this.PageSettings.HasPrintButton = true;
      this.PageSettings.HasPrintPreviewButton = true;
      this.PageSettings.HasScaling = true;
      this.PageSettings.HasScalingFitInto = false;
      this.PageSettings.Borders = BordersType.None;
      vd.AdvancedPrintSettings = this.PageSettings;

      vd.Header_RTF_Left = "";
      // Only the center header has content: an RTF block with centered placeholder tokens for
      // report, date, project title and manager. The left and right parts are empty.
      vd.Header_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16&[Report] &[AsOf] &[Date]\\par&[Project Title]\\par&[Manager]\\par\\par}";
      vd.Header_RTF_Right = "";

      vd.Footer_RTF_Left = "";
      // The centered footer carries a page token. The left and right parts are left empty.
      vd.Footer_RTF_Center = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Arial;}}{\\*\\generator Riched20 5.50.30.2002;}\\viewkind4\\uc1\\pard\\qc\\f0\\fs16 Page &[Page]\\par}";
      vd.Footer_RTF_Right = "";

      this.Definition = _Definition;
      this.ReportClassType = _ClassType;
      // mBasePageSize keeps the unreduced size, so that Computations can start again from it each
      // time before PageSettings.PrintStart takes off the header and footer.
      this.AvailablePageSize = settings.UsefulSizePixels;
      this.mBasePageSize = this.AvailablePageSize;

      ProcessFile();
    }
    #endregion

    #region GetUnitsByType
    /// <summary>
    /// Maps a time unit to its short label, for example Weeks to "wks". Any value not listed
    /// returns an empty string.
    /// </summary>
    private string GetUnitsByType(TimeUnitsEnum ut)
    {
      switch (ut)
      {
        case TimeUnitsEnum.Minutes:
          return "mins";
        case TimeUnitsEnum.Hours:
          return "hrs";
        case TimeUnitsEnum.Days:
          return "days";
        case TimeUnitsEnum.Weeks:
          return "wks";
        case TimeUnitsEnum.Years:
          return "yrs";
        case TimeUnitsEnum.Percentage:
          return "%";
        case TimeUnitsEnum.Months:
          return "mths";
        default:
          return "";
      }
    }
    #endregion  //GetUnitsByType

    #region ProcessFile
    /// <summary>
    /// Copies the figures from the task at index 0 into strings. Where a duration, work, cost or
    /// percent is null, a zero-valued object built with the same file is formatted instead, so the
    /// cell shows a formatted zero rather than nothing.
    /// </summary>
    private void ProcessFile()
    {
      this.sTReportName = mReportFile.ProjectHeader.ProjectTab;
      this.sTCompany = mReportFile.ProjectHeader.Company;

      //Project information
      this.sDateStartDate = mInitialTask.Start.ToString();
      // The plain dates use ToString() with no language argument. The variances just below pass
      // mReportFile.Lang.
      this.sDateFinishDate = mInitialTask.Finish.ToString();
      this.sDateBaseLineStart = mInitialTask.BaselineStart.ToString();
      this.sDateBaseLineFinish = mInitialTask.BaselineFinish.ToString();
      this.sDateActualStart = mInitialTask.ActualStart.ToString();
      this.sDateActualFinish = mInitialTask.ActualFinish.ToString();
      this.sDateStartVariance = mInitialTask.StartVariance.ToString(mReportFile.Lang);
      this.sDateFinishVariance = mInitialTask.FinishVariance.ToString(mReportFile.Lang);

      // A missing duration is replaced by an MPPDuration built from ParentFile with a value of 0,
      // and formatted with the file's language like a real one.
      this.sDurScheduleFrom = mInitialTask.Duration != null ? mInitialTask.Duration.ToString(mReportFile.Lang) : (new MPPDuration(this.ParentFile, 0, -1)).ToString(mReportFile.Lang);
      this.sDurRemaining = mInitialTask.RemainingDuration != null ? mInitialTask.RemainingDuration.ToString(mReportFile.Lang) : (new MPPDuration(this.ParentFile, 0, -1)).ToString(mReportFile.Lang);
      this.sDurDateBaseline = mInitialTask.BaselineDuration != null ? mInitialTask.BaselineDuration.ToString(mReportFile.Lang) : (new MPPDuration(this.ParentFile, 0, -1)).ToString(mReportFile.Lang);
      this.sDurDateActual = mInitialTask.ActualDuration != null ? mInitialTask.ActualDuration.ToString(mReportFile.Lang) : (new MPPDuration(this.ParentFile, 0, -1)).ToString(mReportFile.Lang);
      this.sDurDateVariance = mInitialTask.DurationVariance != null ? mInitialTask.DurationVariance.ToString(mReportFile.Lang) : (new MPPDuration(this.ParentFile, 0, -1)).ToString(mReportFile.Lang);
      // Percent values are formatted without the language argument, unlike durations and work.
      this.sDurPercentComplete = mInitialTask.PercentComplete != null ? mInitialTask.PercentComplete.ToString() : (new MPPPercent(this.ParentFile, 0)).ToString();

      this.sWScheduleFrom = mInitialTask.Work != null ? mInitialTask.Work.ToString(mReportFile.Lang) : (new MPPWork(this.ParentFile, 0)).ToString(mReportFile.Lang);
      this.sWScheduleRemaining = mInitialTask.RemainingWork != null ? mInitialTask.RemainingWork.ToString(mReportFile.Lang) : (new MPPWork(this.ParentFile, 0)).ToString(mReportFile.Lang);
      this.sWBaselineWork = mInitialTask.BaselineWork != null ? mInitialTask.BaselineWork.ToString(mReportFile.Lang) : (new MPPWork(this.ParentFile, 0)).ToString(mReportFile.Lang);
      // ActualWork goes into sWBaselineStart. PrintPage draws this field beside the WorkActual
      // label.
      this.sWBaselineStart = mInitialTask.ActualWork != null ? mInitialTask.ActualWork.ToString(mReportFile.Lang) : (new MPPWork(this.ParentFile, 0)).ToString(mReportFile.Lang);
      this.sWWorkVariance = mInitialTask.WorkVariance != null ? mInitialTask.WorkVariance.ToString(mReportFile.Lang) : (new MPPWork(this.ParentFile, 0)).ToString(mReportFile.Lang);
      this.sWPercentageComplete = mInitialTask.PercentWorkComplete != null ? mInitialTask.PercentWorkComplete.ToString() : (new MPPPercent(this.ParentFile, 0)).ToString();

      // Costs are formatted with the parameterless ToString(), so no language is passed to them.
      this.sCScheduleFrom = mInitialTask.Cost != null ? mInitialTask.Cost.ToString() : (new MPPCost(this.ParentFile, 0)).ToString();
      this.sCScheduleRemaining = mInitialTask.RemainingCost != null ? mInitialTask.RemainingCost.ToString() : (new MPPCost(this.ParentFile, 0)).ToString();
      this.sCBaselineStart = mInitialTask.BaselineCost != null ? mInitialTask.BaselineCost.ToString() : (new MPPCost(this.ParentFile, 0)).ToString();
      // ActualCost goes into sCBaselineWork. PrintPage draws this field beside the CostsActual
      // label.
      this.sCBaselineWork = mInitialTask.ActualCost != null ? mInitialTask.ActualCost.ToString() : (new MPPCost(this.ParentFile, 0)).ToString();
      this.sCWorkVariance = mInitialTask.CostVariance != null ? mInitialTask.CostVariance.ToString() : (new MPPCost(this.ParentFile, 0)).ToString();
      this.sCPercentageComplete = mInitialTask.PhysicalPercentComplete != null ? mInitialTask.PhysicalPercentComplete.ToString() : (new MPPPercent(this.ParentFile, 0)).ToString();

      // The counters are zeroed before counting, so each run of ProcessFile counts from scratch.
      this.mRes_Material = this.mRes_Overallocated = this.mRes_Total = this.mRes_Work = 0;
      ArrayList resources = mReportFile.AllResources;
      for (int i = 0; i < resources.Count; i++)
      {
        Resource res = resources[i] as Resource;
        // Entries flagged IsNull are left out of every count.
        if (!res.IsNull)
        {
          // A work resource whose Overallocated is null counts in neither work bucket, so it is
          // also left out of the total. For example, three work resources with Overallocated true,
          // false and null give 1 overallocated, 1 work and a total of 2.
          if (res.IsWork())
          {
            if (!res.IsNull && res.Overallocated != null)
            {
              if (res.Overallocated.Bool) this.mRes_Overallocated++;
              else this.mRes_Work++;
            }
          }
          else this.mRes_Material++;
        }
      }
      // The total is derived from the buckets, not from resources.Count, so skipped entries do not
      // inflate it.
      this.mRes_Total = this.mRes_Work + this.mRes_Overallocated + this.mRes_Material;

      // The loop starts at index 0, so the task that supplies the project figures is also counted
      // in the task status totals.
      ArrayList tasks = mReportFile.AllTasks;
      double perc = 0;
      this.mTask_Completed = this.mTask_InProgress = this.mTask_NotStarted = this.mTask_Total = 0;
      // A task is sorted by its percent complete: 0 means not started, exactly 100 means
      // completed, and any other value means in progress; a missing percent counts as 0. Null
      // entries are skipped. The total is the sum of the three counts.
      for (int i = 0; i < tasks.Count; i++)
      {
        // The null check comes before the cast and the IsNull test, so a null slot is skipped
        // instead of being dereferenced.
        if (tasks[i] == null || ((Task)tasks[i]).IsNull) continue;
        // The percent is converted to a single and compared exactly with 0 and 100. For example,
        // 99.5 counts as in progress and 100.0 as completed.
        perc = ((Task)tasks[i]).PercentComplete != null ? System.Convert.ToSingle(((Task)tasks[i]).PercentComplete.Percent) : 0;
        if (perc == 0) mTask_NotStarted++;
        else if (perc == 100) mTask_Completed++;
        else mTask_InProgress++;
      }
      this.mTask_Total = mTask_NotStarted + mTask_InProgress + mTask_Completed;
    }
    #endregion  //ProcessFile


    #region Computations and misc
    /// <summary>
    /// Cached layout. Null means it must be rebuilt on the next access; ResetPagesCounters sets it
    /// back to null.
    /// </summary>
    SummaryReportPrintComputations _computations = null;
    private Size mBasePageSize;
    public SummaryReportPrintComputations Computations
    {
      get
      {
        if (this._computations == null)
        {
          // The default zoom is 100% on both axes. With AdjustTo scaling, the same percent is used
          // for X and Y, so 75 gives (75, 75).
          Point zoom = new Point(100, 100);
          if (this.PageSettings.Scaling == ScalingType.AdjustTo)
          {
            zoom = new Point(this.PageSettings.AdjustTo, this.PageSettings.AdjustTo);
          }
          // The print settings take the header and footer off the base size (once) before the
          // computations take it.
          this.AvailablePageSize = this.mBasePageSize;
          PageSettings.PrintStart(ref this.AvailablePageSize);
          // The computations receive this report, the zoom and the reduced page size, and work out
          // the row, column and page counts and the PagesInfo that PrintPage reads.
          this._computations = new SummaryReportPrintComputations(this, zoom, PageSettings, this.AvailablePageSize);
          this._computations.Compute();
        }
        return this._computations;
      }
    }

    /// <summary>
    /// Drops any cached layout first, takes the new usable size as the base, then reduces
    /// AvailablePageSize. The next Computations access resets to that base before reducing again,
    /// so the reduction is never applied twice.
    /// </summary>
    public void PrintStart(Rectangle UsefullPageSize)
    {
      ResetPagesCounters();
      this.AvailablePageSize = UsefullPageSize.Size;
      this.mBasePageSize = this.AvailablePageSize;
      PageSettings.PrintStart(ref this.AvailablePageSize);
      // The report name is written again here, so the settings carry this report's Name for this
      // print run.
      this.PageSettings.ReportName = this.Name;
    }
    /// <summary>
    /// Drops the cached layout, so a later print rebuilds it against whatever page size is current
    /// then.
    /// </summary>
    public void PrintEnd()
    {
      ResetPagesCounters();
    }

    #region Properties
    /// <summary>
    /// This property, like NumberOfRows, HasDataToPrint and NumberOfPages, builds the computations
    /// on first access.
    /// </summary>
    public int NumberOfColumns
    {
      get
      {
        return this.Computations.NumberOfColumns;
      }
    }
    /// <summary>
    /// True only when the computations produce at least one row.
    /// </summary>
    public bool HasDataToPrint
    {
      get
      {
        return this.Computations.NumberOfRows > 0;
      }
    }
    public int NumberOfRows
    {
      get
      {
        return this.Computations.NumberOfRows;
      }
    }
    #endregion //Properties

    #region Methods
    /// <summary>
    /// Disposes the cached computations and clears the reference, so the next Computations access
    /// builds a new one.
    /// </summary>
    public void ResetPagesCounters()
    {
      if (this._computations != null)
      {
        this._computations.Dispose();
        this._computations = null;
      }
    }
    #endregion //Methods
    #endregion   //Computations and misc

    #region Printable methods
    /// <summary>
    /// This explicit IPrintable name returns null. It is separate from the Name set in the
    /// constructor.
    /// </summary>
    string Velvario.PrintEngine.IPrintable.Name
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Blank pages are never printed. This agrees with IsPageBlank, which reports no page as blank.
    /// </summary>
    public bool PrintBlankPages
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// PageSettings.PrintPage runs first and receives the event args by reference. From the page
    /// info only the zoom is used; every page draws the same content, starting at the top-left
    /// corner of the margin bounds.
    /// </summary>
    public void PrintPage(System.Drawing.Printing.PrintPageEventArgs e, int index)
    {
      PageSettings.PrintPage(ref e, this, index);

      PageInfoSimpleReport pageInfo = (PageInfoSimpleReport)Computations.PagesInfo[index];
      Point pageOffSet = new Point(0, 0);

      Graphics g = e.Graphics;

      // Zoom values are percentages, so 100 means unscaled.
      int heightZoom = pageInfo.Zoom.Y; // 100 = 100 %
      int widthZoom = pageInfo.Zoom.X; // 100 = 100 %

      Point offSet = e.MarginBounds.Location;

      //Calculate font height
      StringFormat ft = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit);
      // Row heights are measured with the unscaled fonts, using sample text with tall and
      // descending letters plus 3 px of padding. These heights set the vertical step between rows.
      int FHeight = (int)g.MeasureString("ifgpqyYjJxW", this.fHeaderFont, 1000, ft).Height + 3;
      int FDetHeight = (int)g.MeasureString("ifgpqyYjJxW", this.fDetailsFont, 1000, ft).Height + 3;

      if (this.fHeaderFont == null)
      {
        this.fHeaderFont = new Font("Arial", 9);
      }
      if (this.fDetailsFont == null)
      {
        this.fDetailsFont = new Font("Arial", 8);
      }

      // Keeps the original fonts so they can be restored at the end of the page. The scaled sizes
      // below are worked out from these, not from fonts left over from a previous page.
      Font fh = this.fHeaderFont;
      Font fd = this.fDetailsFont;

      //Zoom affect the header height
      if (heightZoom != 100)
      {
        // The starting size is double the original above 100% zoom, and the original otherwise.
        // Each pass builds the font at the current size, then lowers the size by 0.5 pt, until
        // "Duration" measures lower than the scaled row height or the size reaches 2. For example,
        // FHeight 18 at 50% gives a target below 9 px, checked with integer math (18*50/100 = 9).
        float newFS = (heightZoom > 100 ? 2 : 1) * fh.Size;
        this.fHeaderFont = new Font(fh.Name, newFS, fh.Style);
        while (newFS > 2 && g.MeasureString("Duration", this.fHeaderFont).Height >= (FHeight * heightZoom / 100))
        {
          this.fHeaderFont = new Font(fh.Name, newFS, fh.Style);
          newFS -= 0.5f;
        }
        //Zoom affect the details height
        float newFS2 = (heightZoom > 100 ? 2 : 1) * fd.Size;
        this.fDetailsFont = new Font(fd.Name, newFS2, fd.Style);
        // The details font is fitted the same way, but measured against the baseline duration text
        // instead of a fixed word.
        while (newFS2 > 2 && g.MeasureString(this.sDurDateBaseline, this.fDetailsFont).Height >= (FDetHeight * heightZoom / 100))
        {
          this.fDetailsFont = new Font(fd.Name, newFS2, fd.Style);
          newFS2 -= 0.5f;
        }
      }

      // The first section starts four unscaled row heights below the top margin. All later steps
      // also use the unscaled FHeight; only the height and width of each row's box scale with
      // zoom.
      offSet.Y += 4 * FHeight;

      //Dates
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Dates"].ToString(), "", "", "", fHeaderFont); offSet.Y += FHeight;
      g.DrawLine(System.Drawing.Pens.Black, offSet.X, offSet.Y, offSet.X + AvailablePageSize.Width, offSet.Y);
      // Each row draws a label and value in the left half and another label and value in the right
      // half.
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Start"].ToString(), sDateStartDate, mReportFile.Lang.HPVDictionary["kReports_Summary_Finish"].ToString(), sDateFinishDate, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_BaselineStart"].ToString(), sDateBaseLineStart, mReportFile.Lang.HPVDictionary["kReports_Summary_BaselineFinish"].ToString(), sDateBaseLineFinish, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_ActualStart"].ToString(), sDateActualStart, mReportFile.Lang.HPVDictionary["kReports_Summary_ActualFinish"].ToString(), sDateActualFinish, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_StartVariance"].ToString(), sDateStartVariance, mReportFile.Lang.HPVDictionary["kReports_Summary_FinishVariance"].ToString(), sDateFinishVariance, fDetailsFont); offSet.Y += FHeight;

      offSet.Y += FHeight;
      // The Duration section follows the same heading, rule and three-row pattern, with one blank
      // row height before it.
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Duration"].ToString(), "", "", "", fHeaderFont); offSet.Y += FHeight;
      g.DrawLine(System.Drawing.Pens.Black, offSet.X, offSet.Y, offSet.X + AvailablePageSize.Width, offSet.Y);
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_DurationScheduled"].ToString(), sDurScheduleFrom, mReportFile.Lang.HPVDictionary["kReports_Summary_DurationRemaining"].ToString(), sDurRemaining, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_DurationBaseline"].ToString(), sDurDateBaseline, mReportFile.Lang.HPVDictionary["kReports_Summary_DurationActual"].ToString(), sDurDateActual, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_DurationVariance"].ToString(), sDurDateVariance, mReportFile.Lang.HPVDictionary["kReports_Summary_DurationPercentComplete"].ToString(), sDurPercentComplete, fDetailsFont); offSet.Y += FHeight;

      offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Work"].ToString(), "", "", "", fHeaderFont); offSet.Y += FHeight;
      g.DrawLine(System.Drawing.Pens.Black, offSet.X, offSet.Y, offSet.X + AvailablePageSize.Width, offSet.Y);
      // Work rows: scheduled and remaining, baseline and actual, then variance and percent
      // complete.
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_WorkScheduled"].ToString(), sWScheduleFrom, mReportFile.Lang.HPVDictionary["kReports_Summary_WorkRemaining"].ToString(), sWScheduleRemaining, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_WorkBaseline"].ToString(), sWBaselineWork, mReportFile.Lang.HPVDictionary["kReports_Summary_WorkActual"].ToString(), sWBaselineStart, fDetailsFont);  offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_WorkVariance"].ToString(), sWWorkVariance, mReportFile.Lang.HPVDictionary["kReports_Summary_WorkPercentComplete"].ToString(), sWPercentageComplete, fDetailsFont); offSet.Y += FHeight;

      offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Costs"].ToString(), "", "", "", fHeaderFont); offSet.Y += FHeight;
      g.DrawLine(System.Drawing.Pens.Black, offSet.X, offSet.Y, offSet.X + AvailablePageSize.Width, offSet.Y);
      // Cost rows pair scheduled with remaining, baseline with actual, and variance with a
      // percent-complete label.
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_CostsScheduled"].ToString(), sCScheduleFrom, mReportFile.Lang.HPVDictionary["kReports_Summary_CostsRemaining"].ToString(), sCScheduleRemaining, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_CostsBaseline"].ToString(), sCBaselineStart, mReportFile.Lang.HPVDictionary["kReports_Summary_CostsActual"].ToString(), sCBaselineWork, fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_CostsVariance"].ToString(), sCWorkVariance, mReportFile.Lang.HPVDictionary["kReports_Summary_CostsPercentComplete"].ToString(), "", fDetailsFont); offSet.Y += FHeight;

      offSet.Y += FHeight;
      // The status heading fills both labels, so tasks are listed on the left and resources on the
      // right.
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_TaskStatus"].ToString(), "", mReportFile.Lang.HPVDictionary["kReports_Summary_ResourceStatus"].ToString(), "", fHeaderFont); offSet.Y += FHeight;
      g.DrawLine(System.Drawing.Pens.Black, offSet.X, offSet.Y, offSet.X + AvailablePageSize.Width, offSet.Y);
      // The counts from ProcessFile are drawn as plain integers.
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Tasksnotyetstarted"].ToString(), mTask_NotStarted.ToString(), mReportFile.Lang.HPVDictionary["kReports_Summary_Workresources"].ToString(), mRes_Work.ToString(), fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Tasksinprogress"].ToString(), mTask_InProgress.ToString(), mReportFile.Lang.HPVDictionary["kReports_Summary_Overallocatedworkresources"].ToString(), mRes_Overallocated.ToString(), fDetailsFont); offSet.Y += FHeight;
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Taskscompleted"].ToString(), mTask_Completed.ToString(), mReportFile.Lang.HPVDictionary["kReports_Summary_Materialresources"].ToString(), mRes_Material.ToString(), fDetailsFont); offSet.Y += FHeight;
      // Both totals are the sums computed in ProcessFile, not raw list lengths.
      DrawARow(g, offSet.X, offSet.Y, AvailablePageSize.Width * widthZoom / 100, FHeight * heightZoom / 100, mReportFile.Lang.HPVDictionary["kReports_Summary_Totaltasks"].ToString(), mTask_Total.ToString(), mReportFile.Lang.HPVDictionary["kReports_Summary_Totalresources"].ToString(), mRes_Total.ToString(), fDetailsFont); offSet.Y += FHeight;

      //restore original fonts
      this.fHeaderFont = fh;
      this.fDetailsFont = fd;
    }

    /// <summary>
    /// Splits the row width into halves. Col1 is placed at the left edge; Col2 is right-aligned to
    /// end 20 px before the middle; Col3 starts at the middle; Col4 is right-aligned to the right
    /// edge. Each box moves down 2 px, grows 1 px wider and 4 px shorter. A cell is drawn only when
    /// its box is larger than 3 px each way and its text is not empty, and any exception from
    /// drawing is swallowed.
    /// </summary>
    void DrawARow(Graphics g, int x, int y, int Width, int Height, string Col1, string Col2, string Col3, string Col4, Font F)
    {
      StringFormat fm = new StringFormat();
      Color textColor = Color.Black;
      Rectangle fSize = new Rectangle(x, y, Width / 2, Height);

      fSize.Y += 2;
      fSize.Width += 1;
      fSize.Height -= 4;
      // The height test means a row must be at least 8 px tall before the 4 px is taken off;
      // smaller rows draw nothing.
      if (fSize.Width > 3 && fSize.Height > 3 && Col1.Length > 0)
      {
        try
        {
          g.DrawString(Col1.Trim(), F, new SolidBrush(textColor), fSize, fm);
        }
        catch
        {
        }
      }

      int i;

      // Col2 is measured untrimmed but drawn trimmed. For example, x=50, Width=600 and a width of
      // 80 give a box from 250, 81 px wide.
      SizeF fff = g.MeasureString(Col2, F);
      i = (int)fff.Width;

      fSize = new Rectangle(x + Width / 2 - i - 20, y, i, Height);
      fSize.Y += 2;
      fSize.Width += 1;
      fSize.Height -= 4;
      if (fSize.Width > 3 && fSize.Height > 3 && Col2.Length > 0)
      {
        try
        {
          g.DrawString(Col2.Trim(), F, new SolidBrush(textColor), fSize, fm);
        }
        catch
        {
        }
      }

      // Col3's box mirrors Col1's, starting at the horizontal midpoint.
      fSize = new Rectangle(x + Width / 2, y, Width / 2, Height);
      fSize.Y += 2;
      fSize.Width += 1;
      fSize.Height -= 4;

      if (fSize.Width > 3 && fSize.Height > 3 && Col3.Length > 0)
      {
        try
        {
          g.DrawString(Col3.Trim(), F, new SolidBrush(textColor), fSize, fm);
        }
        catch
        {
        }
      }

      // Col4's box ends exactly at x + Width. For example, Width 600 at x=50 with text 60 px wide
      // starts the box at 590.
      int l = (int)g.MeasureString(Col4, F).Width;
      fSize = new Rectangle(x + Width - l, y, l, Height);
      fSize.Y += 2;
      fSize.Width += 1;
      fSize.Height -= 4;
      if (fSize.Width > 3 && fSize.Height > 3 && Col4.Length > 0)
      {
        try
        {
          g.DrawString(Col4.Trim(), F, new SolidBrush(textColor), fSize, fm);
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// No page is ever reported as blank.
    /// </summary>
    public bool IsPageBlank(int index)
    {
      return false;
    }

    public void SetPageIsBlank(int index)
    {
    }

    #region Hide
    /// <summary>
    /// This explicit IPrintable member returns null. It is separate from the PageSettings object
    /// this class uses for layout and printing.
    /// </summary>
    System.Drawing.Printing.PageSettings Velvario.PrintEngine.IPrintable.PageSettings
    {
      get
      {
        return null;
      }
    }
    #endregion //Hide
    #endregion   //Printable methods


    #region Hide
    /// <summary>
    /// Reading the page count triggers the lazy build of the computations if it has not happened
    /// yet.
    /// </summary>
    public int NumberOfPages
    {
      get
      {
        return this.Computations.NumberOfPages;
      }
    }
    #endregion
  }

}
