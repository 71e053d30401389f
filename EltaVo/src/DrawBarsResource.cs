/*
 * Draws two overlays of a schedule view with System.Drawing: progress lines across the task rows
 * of a Gantt-style chart, and the bars of one resource row in a team-planner view.
 * ProgressLinesDraw is the entry point for progress lines. For each visible progress date it gets
 * a pen, point shape and point colour from SetColorTools, walks the view's tasks in order, and
 * places each task's progress point with GetProgressLineStart. The four line types differ only in
 * how those points join the vertical at the date's x position, and date labels are painted last,
 * over the lines. DrawResource.DrawBar paints overallocation bands on the first row, then passes
 * each scheduled assignment on the requested row to DrawAssignment.DrawBar.
 */
using System;
using System.Drawing;
using Velvario.MPPPCL.Tools;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.WindowsForm;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Mpp;


namespace EltaVo
{
    /// <summary>
    /// Every member is static and keeps no state, so all drawing inputs arrive as parameters and
    /// the methods can be called in any order.
    /// </summary>
    public class DrawProgressLines
    {
        /// <summary>
        /// Builds a pen whose colour comes from DrawShape.ScreenGantt.GetColor and whose dash
        /// pattern is chosen by reading mShape as a LinePointShapeEnum value. Dash lengths
        /// alternate dash and gap in units of the pen width, so {9, 5, 3, 6} gives a 9-long dash, a
        /// 5 gap, a 3 dash and a 6 gap, then repeats. Unknown values fall back to a solid line, and
        /// the caller owns the returned pen.
        /// </summary>
        public static Pen GetPen(int mColor, int mShape, bool mColorRGB)
        {
            Pen mPen = new Pen(Color.Transparent);
            mPen.Color = DrawShape.ScreenGantt.GetColor(mColor, mColorRGB);
            switch((ProgressLinesLineStyle.LinePointShapeEnum)mShape)
            {
                case ProgressLinesLineStyle.LinePointShapeEnum.cNone:
                    // This overrides the colour set above, so cNone still returns a pen but every
                    // line drawn with it is invisible; it must stay after that assignment.
                    mPen.Color = Color.Transparent;
                    break;
                case ProgressLinesLineStyle.LinePointShapeEnum.cSolidLine:
                    mPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                case ProgressLinesLineStyle.LinePointShapeEnum.cDashLine1:
                    mPen.DashPattern = new float[]{18, 6};
                    break;
                case ProgressLinesLineStyle.LinePointShapeEnum.cDashLine2:
                    mPen.DashPattern  = new float[]{3, 3};
                    break;
                case ProgressLinesLineStyle.LinePointShapeEnum.cDashLine3:
                    mPen.DashPattern = new float[]{9, 5, 3, 6};
                    break;
                case ProgressLinesLineStyle.LinePointShapeEnum.cDashLine4:
                    mPen.DashPattern  = new float[]{9,3,3,3,3,3};
                    break;
                default:
                    mPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }
            return mPen;
        }
        /// <summary>
        /// Pen for the line at the current date, built from the current-date colour and line type
        /// together with the style's RGB flag.
        /// </summary>
        public static Pen GetPenCurrent(ProgressLinesLineStyle line)
        {
            return GetPen(line.LineColorCurrent, (int)line.LineTypeCurrent, line.ColorRGB);
        }
        /// <summary>
        /// Lines for every date other than the current one use the line type set for them. Their
        /// colour comes from LineColorAllOther.
        /// </summary>
        public static Pen GetPenOther(ProgressLinesLineStyle line)
        {
            return GetPen(line.LineColorAllOther, (int)line.LineTypeAllOther, line.ColorRGB);
        }
        /// <summary>
        /// Chooses between the current-date and all-other settings of the one line style by the
        /// item's Type; any type other than Current takes the all-other settings. It returns a new
        /// pen plus the marker shape and colour codes that ProgressLinesDraw later passes to
        /// PStartEnd.
        /// </summary>
        public static void SetColorTools(ProgressLines progresslines, ProgressLineDataItem mItem, out Pen mPen, out int mPointShape, out int mPointColor)
        {
            mPen = (mItem.Type == ProgressLineDataItem.ProgressLineType.Current) ? GetPenCurrent((ProgressLinesLineStyle)progresslines.ProgressLinesLineStyle) : GetPenOther((ProgressLinesLineStyle)progresslines.ProgressLinesLineStyle);
            mPointShape = (mItem.Type == ProgressLineDataItem.ProgressLineType.Current) ? progresslines.ProgressLinesLineStyle.LinePointShapeCurrent : progresslines.ProgressLinesLineStyle.LinePointShapeAllOther;
            mPointColor = (mItem.Type == ProgressLineDataItem.ProgressLineType.Current) ? progresslines.ProgressLinesLineStyle.LinePointColorCurrent : progresslines.ProgressLinesLineStyle.LinePointColorAllOther;
        }
        /// <summary>
        /// mItem.Left is the date's x position and AreaSize.Height is the bottom of the drawing;
        /// mWidth and mUnitSize only pass through to GetProgressLineStart to turn metric values
        /// into pixels. A type outside the four handled cases draws no lines, but labels are still
        /// drawn.
        /// </summary>
        public static void ProgressLinesDraw(ProgressLines progresslines, MPPFile mFile, Graphics g, ViewData mView, Size AreaSize, float mWidth, float mUnitSize)
        {
            switch(progresslines.ProgressLinesType.Type)
            {
                // Each task row gets its own spike: a straight vertical at the date through rows
                // without a progress point, or a V from the row's top out to the point and back to
                // the row's bottom. mTop remembers where the last visible row ended, so the
                // closing line can run from there down to the bottom of the area.
                case ProgressLinesType.TypeEnum.cAtAnyDate:
                    foreach(ProgressLineDataItem mItem in progresslines.ProgressLineDates.Values)
                    {
                        if(mItem.Visible == true)
                        {
                            Pen mPen;
                            int mPointShape;
                            int mPointColor;
                            SetColorTools(progresslines, mItem, out mPen, out mPointShape, out mPointColor);
                            int mTop = 0;
                            foreach (Task mTask in mView.AllTasks)
                            {
                                if (mTask.ProgressLineStart.TaskVisible == true)
                                {
                                    MPPDate mStart = mTask.ProgressLineStart.Start(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    MPPDate mFinish = mTask.ProgressLineStart.Finish(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    // A task is drawn straight when the date lies before its start
                                    // day, or when it is 100% complete and its finish day is on or
                                    // before the date. A null PercentComplete never counts as
                                    // finished, and a task with an empty Middle point has nothing
                                    // to anchor a V to.
                                    bool mBeforeStart = (DateTime.Compare(mItem.Data, mStart.Date.Date) < 0);
                                    bool mAfterFinish = ((mTask.PercentComplete == null) ? false : mTask.PercentComplete.Percent == 100 && !(DateTime.Compare(mFinish.Date.Date, mItem.Data) > 0));
                                    bool mSegment = (mTask.ProgressLineStart.Middle.IsEmpty == false && mBeforeStart == false && mAfterFinish == false);
                                    // When progress is measured against the baseline (TSB), tasks
                                    // without a baseline have nothing to measure, so they get the
                                    // straight vertical.
                                    bool mHide = (mView.ProgressLines.ProgressLinesRelationTo.Value == ProgressLinesRelationTo.ValueEnum.TSB && mTask.HasBaseline == false);
                                    if (mSegment == false || mHide == true)
                                    {
                                        g.DrawLine(mPen, mItem.Left, (int)mTask.ProgressLineStart.Top, mItem.Left, (int)mTask.ProgressLineStart.Bottom);
                                        mTop = (int)mTask.ProgressLineStart.Bottom;
                                    }
                                    else
                                    {
                                        Point mSegmentStart = GetProgressLineStart(mTask, mFile, mItem.Data, mView, mWidth, mUnitSize);
                                        g.DrawLine(mPen, mItem.Left, (int)mTask.ProgressLineStart.Top, (int)mSegmentStart.X, (int)mSegmentStart.Y);
                                        g.DrawLine(mPen, (int)mSegmentStart.X, (int)mSegmentStart.Y, mItem.Left, (int)mTask.ProgressLineStart.Bottom);
                                        mTop = (int)mTask.ProgressLineStart.Bottom;
                                        // The marker is 12 pixels tall and drawn from 6 above the
                                        // point, so it is centred vertically on the progress
                                        // point.
                                        DrawShape.ScreenGantt.PStartEnd(g, mPointShape, (int)DrawShape.MilestoneStyle.cNone, mPointColor, (int)mSegmentStart.X, (int)mSegmentStart.Y - 6, 12, progresslines.ProgressLinesLineStyle.ColorRGB);
                                    }
                                }
                            }
                            // With no visible tasks mTop is still 0 and this single line is the
                            // whole progress line; no line is drawn between the top of the area
                            // and the first row's Top.
                            g.DrawLine(mPen, mItem.Left, mTop, mItem.Left, AreaSize.Height);
                        }
                    }
                    break;
                // Joins the progress points of qualifying tasks into one polyline. It starts at
                // the top of the area at the date's x, runs from point to point down the rows,
                // returns to the date's x at the last qualifying row's bottom, and drops to the
                // bottom of the area. Tasks that are before start, finished, hidden or without a
                // Middle point are left out of the chain, not drawn as verticals.
                case ProgressLinesType.TypeEnum.cAtADate:
                    foreach(ProgressLineDataItem mItem in progresslines.ProgressLineDates.Values)
                    {
                        if(mItem.Visible == true)
                        {
                            Pen mPen;
                            int mPointShape;
                            int mPointColor;
                            SetColorTools(progresslines, mItem, out mPen, out mPointShape, out mPointColor);
                            Task mPreviousTask = null;
                            int mPreviousX = 0;
                            int mPreviousY = 0;
                            foreach (Task mTask in mView.AllTasks)
                            {
                                if(mTask.ProgressLineStart.TaskVisible == true)
                                {
                                    MPPDate mStart = mTask.ProgressLineStart.Start(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    MPPDate mFinish = mTask.ProgressLineStart.Finish(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    bool mBeforeStart = (DateTime.Compare(mItem.Data, mStart.Date.Date) < 0);
                                    bool mAfterFinish = ((mTask.PercentComplete == null) ? false : mTask.PercentComplete.Percent == 100 && !(DateTime.Compare(mFinish.Date.Date, mItem.Data) > 0));
                                    bool mSegment = (mTask.ProgressLineStart.Middle.IsEmpty == false && mBeforeStart == false && mAfterFinish == false);
                                    bool mHide = (mView.ProgressLines.ProgressLinesRelationTo.Value == ProgressLinesRelationTo.ValueEnum.TSB && mTask.HasBaseline == false);
                                    if (mSegment == true && mHide == false)
                                    {
                                        Point mSegmentStart = GetProgressLineStart(mTask, mFile, mItem.Data, mView, mWidth, mUnitSize);
                                        if (mPreviousTask == null)
                                        {
                                            // The first link runs from y 0 at the date's x to the
                                            // first qualifying point, so the line enters from the
                                            // top of the chart.
                                            g.DrawLine(mPen, (int)mItem.Left, (int)0, (int)mSegmentStart.X, (int)mSegmentStart.Y);
                                            mPreviousTask = mTask;
                                            mPreviousX = mSegmentStart.X;
                                            mPreviousY = mSegmentStart.Y;
                                        }
                                        else
                                        {
                                            // The start of this leg is the previous qualifying
                                            // task's point, recomputed for the same date and view.
                                            Point mSegmentPreviousStart = GetProgressLineStart(mPreviousTask, mFile, mItem.Data, mView, mWidth, mUnitSize);
                                            if (mTask.ProgressLineStart.Middle.IsEmpty == false)
                                            {
                                                g.DrawLine(mPen, mSegmentPreviousStart.X, mSegmentPreviousStart.Y, mSegmentStart.X, mSegmentStart.Y);
                                                mPreviousTask = mTask;
                                                mPreviousX = mSegmentStart.X;
                                                mPreviousY = mSegmentStart.Y;
                                            }
                                        }
                                        DrawShape.ScreenGantt.PStartEnd(g, mPointShape, (int)DrawShape.MilestoneStyle.cNone, mPointColor, mSegmentStart.X, mSegmentStart.Y - 6, 12, progresslines.ProgressLinesLineStyle.ColorRGB);
                                    }
                                }
                            }
                            // mPreviousTask stays null when no task qualified, and only a
                            // full-height vertical at the date is drawn; otherwise the chain is
                            // closed back to the date's x at the last qualifying row's bottom.
                            if(mPreviousTask != null)
                            {
                                g.DrawLine(mPen, mPreviousX, mPreviousY, mItem.Left, mPreviousTask.ProgressLineStart.Bottom);
                                g.DrawLine(mPen, mItem.Left, mPreviousTask.ProgressLineStart.Bottom, mItem.Left, AreaSize.Height);
                            }
                            else
                            {
                                g.DrawLine(mPen, mItem.Left, (int)0, mItem.Left, AreaSize.Height);
                            }
                        }
                    }
                    break;
                // Like the any-date form, but each progress point becomes a 12-pixel vertical gap.
                // The leg from the row top ends 6 pixels above the point, the leg back to the row
                // bottom starts 6 below it, and a short vertical joins them. For a point at (300,
                // 140) the legs end at y 134 and start at y 146, with a vertical from 134 to 146
                // at x 300.
                case ProgressLinesType.TypeEnum.cBetweenDates:
                    foreach(ProgressLineDataItem mItem in progresslines.ProgressLineDates.Values)
                    {
                        if(mItem.Visible == true)
                        {
                            Pen mPen;
                            int mPointShape;
                            int mPointColor;
                            SetColorTools(progresslines, mItem, out mPen, out mPointShape, out mPointColor);
                            int mTop = 0;
                            foreach (Task mTask in mView.AllTasks)
                            {
                                if (mTask.ProgressLineStart.TaskVisible == true)
                                {
                                    MPPDate mStart = mTask.ProgressLineStart.Start(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    MPPDate mFinish = mTask.ProgressLineStart.Finish(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    // Here the start is compared with mStart.Date as it stands,
                                    // without the further .Date used by the first two modes, so
                                    // any time of day in that value takes part in the comparison;
                                    // the finish test still uses the day.
                                    bool mBeforeStart = (DateTime.Compare(mItem.Data, mStart.Date) < 0);
                                    bool mAfterFinish = ((mTask.PercentComplete == null) ? false : mTask.PercentComplete.Percent == 100 && !(DateTime.Compare(mFinish.Date.Date, mItem.Data) > 0));
                                    bool mSegment = (mTask.ProgressLineStart.Middle.IsEmpty == false && mBeforeStart == false && mAfterFinish == false);
                                    bool mHide = (mView.ProgressLines.ProgressLinesRelationTo.Value == ProgressLinesRelationTo.ValueEnum.TSB && mTask.HasBaseline == false);
                                    if (mSegment == false || mHide == true)
                                    {
                                        g.DrawLine(mPen, mItem.Left, (int)mTask.ProgressLineStart.Top, mItem.Left, (int)mTask.ProgressLineStart.Bottom);
                                        mTop = (int)mTask.ProgressLineStart.Bottom;
                                    }
                                    else
                                    {
                                        Point mSegmentStart = GetProgressLineStart(mTask, mFile, mItem.Data, mView, mWidth, mUnitSize);
                                        g.DrawLine(mPen, mItem.Left, (int)mTask.ProgressLineStart.Top, mSegmentStart.X, mSegmentStart.Y - 6);
                                        g.DrawLine(mPen, mSegmentStart.X, mSegmentStart.Y + 6, mItem.Left, (int)mTask.ProgressLineStart.Bottom);
                                        g.DrawLine(mPen, mSegmentStart.X, mSegmentStart.Y - 6, mSegmentStart.X, mSegmentStart.Y + 6);
                                        DrawShape.ScreenGantt.PStartEnd(g, mPointShape, (int)DrawShape.MilestoneStyle.cNone, mPointColor, mSegmentStart.X, mSegmentStart.Y - 6, 12, progresslines.ProgressLinesLineStyle.ColorRGB);
                                        // After a point, mTop is the bottom of its 12-pixel stub
                                        // rather than the row's bottom, so the closing vertical
                                        // after the loop starts at that height.
                                        mTop = mSegmentStart.Y + 6;
                                    }
                                }
                            }
                            g.DrawLine(mPen, mItem.Left, mTop, mItem.Left, AreaSize.Height);
                        }
                    }
                    break;
                // Chains the points like the at-a-date form, but shows each point as a 12-pixel
                // vertical stub, with each leg running from the bottom of one stub to the top of
                // the next. The first qualifying task also gets a drop line down the date's x from
                // the top of the area to its stub top, plus a leg from the date at its row top to
                // the stub. mPreviousY stores the stub bottom, not the point.
                case ProgressLinesType.TypeEnum.cBetweenDatesWithDropLines:
                    foreach(ProgressLineDataItem mItem in progresslines.ProgressLineDates.Values)
                    {
                        if(mItem.Visible == true)
                        {
                            Pen mPen;
                            int mPointShape;
                            int mPointColor;
                            SetColorTools(progresslines, mItem, out mPen, out mPointShape, out mPointColor);
                            Task mPreviousTask = null;
                            int mPreviousX = 0;
                            int mPreviousY = 0;
                            foreach (Task mTask in mView.AllTasks)
                            {
                                if(mTask.ProgressLineStart.TaskVisible == true)
                                {
                                    MPPDate mStart = mTask.ProgressLineStart.Start(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    MPPDate mFinish = mTask.ProgressLineStart.Finish(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                    bool mBeforeStart = (DateTime.Compare(mItem.Data, mStart.Date) < 0);
                                    bool mAfterFinish = ((mTask.PercentComplete == null) ? false : mTask.PercentComplete.Percent == 100 && !(DateTime.Compare(mFinish.Date.Date, mItem.Data) > 0));
                                    bool mSegment = (mTask.ProgressLineStart.Middle.IsEmpty == false && mBeforeStart == false && mAfterFinish == false);
                                    bool mHide = (mView.ProgressLines.ProgressLinesRelationTo.Value == ProgressLinesRelationTo.ValueEnum.TSB && mTask.HasBaseline == false);
                                    if (mSegment == true && mHide == false)
                                    {
                                        Point mSegmentStart = GetProgressLineStart(mTask, mFile, mItem.Data, mView, mWidth, mUnitSize);
                                        if (mPreviousTask == null)
                                        {
                                            g.DrawLine(mPen, (int)mItem.Left, (int)0, (int)mItem.Left, mSegmentStart.Y - 6);
                                            g.DrawLine(mPen, (int)mItem.Left, (int)mTask.ProgressLineStart.Top, mSegmentStart.X, mSegmentStart.Y - 6);
                                            g.DrawLine(mPen, mSegmentStart.X, mSegmentStart.Y - 6, mSegmentStart.X, mSegmentStart.Y + 6);
                                            mPreviousTask = mTask;
                                            mPreviousX = mSegmentStart.X;
                                            mPreviousY = mSegmentStart.Y + 6;
                                        }
                                        else if (mTask.ProgressLineStart.Middle.IsEmpty == false)
                                        {
                                            Point mSegmentPreviousStart = GetProgressLineStart(mPreviousTask, mFile, mItem.Data, mView, mWidth, mUnitSize);
                                            g.DrawLine(mPen, mSegmentPreviousStart.X, mSegmentPreviousStart.Y + 6, mSegmentStart.X, mSegmentStart.Y - 6);
                                            g.DrawLine(mPen, mSegmentStart.X, mSegmentStart.Y - 6, mSegmentStart.X, mSegmentStart.Y + 6);
                                            mPreviousTask = mTask;
                                            mPreviousX = mSegmentStart.X;
                                            mPreviousY = mSegmentStart.Y + 6;
                                        }
                                        DrawShape.ScreenGantt.PStartEnd(g, mPointShape, (int)DrawShape.MilestoneStyle.cNone, mPointColor, mSegmentStart.X, mSegmentStart.Y - 6, 12, progresslines.ProgressLinesLineStyle.ColorRGB);
                                    }
                                }
                            }
                            // Closes with a horizontal from the last stub's bottom back to the
                            // date's x, then a vertical down to the area bottom. With no
                            // qualifying task both stored values are still 0, so a date at x 250
                            // gives (0,0) to (250,0) and then (250,0) down to the full height.
                            g.DrawLine(mPen, mPreviousX, mPreviousY, mItem.Left, mPreviousY);
                            g.DrawLine(mPen, mItem.Left, mPreviousY, mItem.Left, AreaSize.Height);
                        }
                    }
                    break;
            }
            // Labels are drawn after every line so each label box covers the lines beneath it. The
            // box colour is the same colour number as the date's line, converted through
            // ProgressLinesLineStyle.GetColor and ConvertMPP.Color rather than the pen's GetColor.
            if(progresslines.ProgressLinesDateDisplay.Show == true)
            {
                foreach (ProgressLineDataItem mItem in progresslines.ProgressLineDates.Values)
                {
                    if(mItem.Visible == true)
                    {
                        string mTitle = mItem.Title;
                        int mColor = (mItem.Type == ProgressLineDataItem.ProgressLineType.Current) ? progresslines.ProgressLinesLineStyle.LineColorCurrent : progresslines.ProgressLinesLineStyle.LineColorAllOther;
                        SolidBrush mph = new SolidBrush(ConvertMPP.Color(ProgressLinesLineStyle.GetColor(mColor, progresslines.ProgressLinesLineStyle.ColorRGB)));
                        Size mSize = System.Windows.Forms.TextRenderer.MeasureText(mTitle, ConvertMPP.Font(progresslines.ProgressLinesDateDisplay.Label));
                        // The box is centred on the date's x, 3 pixels wider than the measured
                        // text on each side and 1 pixel below the top. For example, text 40 wide
                        // at x 200 gives a box from x 177 to 223.
                        Rectangle mRect = new Rectangle(mItem.Left - (mSize.Width / 2) - 3, 1, mSize.Width + 6, mSize.Height);
                        StringFormat mStrFormat = new StringFormat();
                        mStrFormat.Alignment = StringAlignment.Center;
                        mStrFormat.LineAlignment = StringAlignment.Center;
                        // The white fill comes before the outline and text so the label stays
                        // readable over the lines drawn earlier.
                        g.FillRectangle(Brushes.White, mRect);
                        g.DrawRectangle(new Pen(mph), mRect);
                        g.DrawString(mTitle, ConvertMPP.Font(progresslines.ProgressLinesDateDisplay.Label), mph, mRect, mStrFormat);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a task's progress point for a date as an offset from its Middle point: x adds a
        /// pixel distance to Middle.X and y is Middle's own. Ordinary tasks use the metric percent
        /// complete for the date scaled by mWidth.
        /// </summary>
        public static Point GetProgressLineStart(Task task, MPPFile mFile, DateTime mDate, ViewData mView, float mWidth, float mUnitSize)
        {
            double xPoint;
            if (task.Milestone.Bool == false)
            {
                xPoint = task.GetMetricPercentCompleteForDate(mDate, mView) * mWidth;
            }
            else
            {
                double mMilesStart = task.ProgressLineStart.MetricStart(mView.ProgressLines.ProgressLinesRelationTo.Value);
                double mMilesPoint = mMilesStart * mWidth;
                // Milestones use their start point rounded up to a whole number of mUnitSize
                // steps: the point is divided by mUnitSize and truncated, one step is added if
                // anything was cut off, and the result is cast to int. For mMilesPoint 25 and
                // mUnitSize 10 that is 2 + 1 = 3 steps, or 30 pixels; 20 stays 20.
                xPoint = (int)(((int)(mMilesPoint / mUnitSize) + (((int)(mMilesPoint / mUnitSize) == (mMilesPoint / mUnitSize)) ? 0 : 1)) * mUnitSize);
            }
            return new Point(task.ProgressLineStart.Middle.X + (int)xPoint, (int)task.ProgressLineStart.Middle.Y);
        }
    }
    public class DrawResource
    {
        /// <summary>
        /// Draws row mRow of a resource in the team-planner view. A resource made by a group style
        /// gets a single placeholder bar; any other resource gets overallocation bands on row 0 and
        /// then its scheduled assignments for that row. mSize.Width is pixels per day, mSize.Height
        /// is the height of one row, and bands span all rows of the resource.
        /// </summary>
        public static void DrawBar(Resource res, System.Drawing.Graphics g, MPPFile mFile, bool isPrinting, ViewData mView, SizeF mSize, Point mOffset, int mDatePattern, int mRow, bool mShowDeadline, float mUnitSize, bool mDrawText, bool is3D)
        {
            // Returns without drawing for a missing view, a null resource or any other screen
            // type.
            if(mView == null || res.IsNull == true || mView.ScreenType != ScreenTypes.cTeamPlanner) return;
            ArrayList mBarStyles = mView.BarStyles;
            Format mBarStyle = (Format)res.Styles[mView.Name];

            if(mView.ScreenType == ScreenTypes.cTeamPlanner)
            {
                if (res.IsCreatedByAGroupStyle == true)
                {
                    // A group-created resource gets one fixed-colour bar from 0 to 10000, as tall
                    // as all its rows, with no text, and nothing else is drawn for it.
                    DrawShape.ScreenTeamPlanner.Bar(g, 12320767, 12320767, 0, 10000, mOffset, (int)mSize.Height * res.RollupAssignments.Rows, mSize.Width, "", false, false, false, false);
                } 
                else
                {
                
                    // The view's first bar style must be a BarStyleTeamPlanner; its fill colour
                    // paints the overallocation bands. An empty list or another type in that slot
                    // makes this line throw.
                    BarStyleTeamPlanner mBarStyleTeamPlanner = (BarStyleTeamPlanner)mBarStyles[0];

                    // Band positions are counted in days from the day of the file's earliest
                    // start.
                    DateTime mProjectStart = res.ParentFile.EarliestStart.Date;
                
                    // Bands are drawn only on the call for row 0, and their height covers every
                    // row of the resource.
                    if(mRow == 0)
                    {
                        foreach (TPD mTPD in res.TPDList)
                        {
                            if(mTPD.Overallocated == true)
                            {
                                bool mDraw = true;
                                // An overallocated period is left undrawn when any unscheduled
                                // assignment overlaps it. Both comparisons are strict, so an
                                // assignment ending exactly at the period's start does not block
                                // it.
                                foreach (ResourceAssignment mResAssignment in res.RollupAssignments.Unscheduled)
                                {
                                    if((mResAssignment.Finish.Date > mTPD.Start) && (mResAssignment.Start.Date < mTPD.Finish))
                                    {
                                        mDraw = false;
                                        break;
                                    }
                                }
                                if(mDraw == true)
                                {
                                    double mStart = (mTPD.Start.Date-mProjectStart).TotalDays;
                                    // Finish adds one day so the band covers the whole last day. A
                                    // period from day 2 to day 3 after the project start gives 2
                                    // to 4, which at 20 pixels per day is x 40 to 80.
                                    double mFinish = (mTPD.Finish.Date.AddDays(1)-mProjectStart).TotalDays;
                                    mStart = (!Double.IsNaN(mStart)) ? mStart * mSize.Width : mStart;
                                    mFinish = (!Double.IsNaN(mFinish)) ? mFinish * mSize.Width : mFinish;
                                    DrawShape.ScreenTeamPlanner.Bar(g, mBarStyleTeamPlanner.Fill_Color, 255, (int)mStart, (int)mFinish, mOffset, (int)mSize.Height * res.RollupAssignments.Rows, mSize.Width, "", false, false, false, false);
                                }
                            }
                        }
                    }

                    // Assignments flagged unscheduled are skipped even though they sit in the
                    // Scheduled list. When the resource is collapsed, every assignment is drawn on
                    // each call, whatever its Row.
                    foreach (ResourceAssignment mAssignment in res.RollupAssignments.Scheduled)
                    {
                        if(mAssignment.IsUnscheduled == false)
                        {
                            if(mAssignment.Row == mRow || res.Collapsed == true)
                            {
                                // Bar shape, text and 3D look are left to DrawAssignment.DrawBar,
                                // which gets the same row, offset and view settings.
                                DrawAssignment.DrawBar(mAssignment, g, mFile, isPrinting, mView, mSize, mOffset, mDatePattern, mRow, mShowDeadline, mUnitSize, mDrawText, is3D);
                            }
                        }
                    }
                }
            }
        }
    }
}
