using System;
using Velvario.MPPPCL.Mpp;
using System.Drawing;

namespace EltaVo
{
    /// <summary>
    /// Static helpers only; the class keeps no state of its own and records results on the Task
    /// passed in.
    /// </summary>
    public class DrawTask
    {
        /// <summary>
        /// Finds the span of timescale units a task's bars and side text cover, as Width for the
        /// leftmost unit and Height for the rightmost. Every view bar style whose show/hide filter
        /// accepts the task is checked, whatever its row. Only Gantt views are measured; other
        /// screen types and null tasks get the starting value back.
        /// </summary>
        public static Size GetMinMax(Task task, Graphics g, Velvario.MPPPCL.Mpp.MPPFile mFile,
            string mView, SizeF mSize, int mDatePattern, Lang mLang, int mUnitSize)
        {
            // The seed keeps Width at most -1 and Height at least 1, because each bar can only
            // lower Width or raise Height.
            Size min = new Size(-1, 1);
            if (task.IsNull)
            {
                return min;
            }

            // The view is looked up by name, so mView must name an existing view in mFile.Views.
            Velvario.MPPPCL.Support.Collections.ArrayList bars = mFile.Views[mView].BarStyles;
            TextStyle[] styles = mFile.Views[mView].TextStyles;


            // A null entry means the task has no overrides for this view, and the view's own bar
            // style is used.
            Format mStyle = (Format)task.Styles[mView];
            ScreenTypes screenType = mFile.Views[mView].ScreenType;
            double x = 0, y = 0;

            if (screenType == ScreenTypes.Gantt)
            {
                // Each bar style is measured on its own, and the widest result across all of them
                // is kept.
                foreach (BarStyleGanttChart bar in bars)
                {
                    if (Task.CheckStyleGantt(task, bar.Style_ShowForTasks, bar.Style_HideForTasks))
                    {
                        BarStyleGanttChartEx barStyle = null;
                        if (mStyle != null)
                        {
                            if (mStyle.HasBarStyles)
                            {
                                // The first override whose Bar_Type matches the view style wins. A
                                // null entry throws here, while DrawBar skips null entries
                                // instead.
                                foreach (BarStyleGanttChartEx mLoop in mStyle.BarStyles)
                                {
                                    if (mLoop == null)
                                    {
                                        throw new Exception("mLoop is null");
                                    }
                                    if (mLoop.Bar_Type == bar.Bar_Type)
                                    {
                                        barStyle = mLoop;
                                        break;
                                    }
                                }
                            }
                        }
                        // The deadline flag is passed as true, so bar styles that depend on it are
                        // measured the same way as when drawing with deadlines shown.
                        if (Task.SetDrawStartFinish(task, ref x, ref y, bar.Style_From, bar.Style_To, mSize.Width, true))
                        {
                            string sStruct_Left = "";
                            string sStruct_Right = "";
                            // Slot 8 holds the left-text style and slot 9 the right-text style,
                            // the same slots DrawBar uses.
                            TextStyle styleLeft = styles[8];
                            _ = styles[12];
                            TextStyle styleRight = styles[9];
                            _ = styles[10];
                            _ = styles[11];
                            if (barStyle != null)
                            {
                                // Override field choices take precedence over the view style's
                                // fields when the task has a matching override.
                                sStruct_Left = task.GetTaskFieldText(barStyle.Bar_Left, mDatePattern, mLang);
                                sStruct_Right = task.GetTaskFieldText(barStyle.Bar_Right, mDatePattern, mLang);
                                task.GetTaskFieldText(barStyle.Bar_Top, mDatePattern, mLang);
                                task.GetTaskFieldText(barStyle.Bar_Bottom, mDatePattern, mLang);
                            }
                            else
                            {
                                sStruct_Left = task.GetTaskFieldText(bar.Bar_Left, mDatePattern, mLang);
                                sStruct_Right = task.GetTaskFieldText(bar.Bar_Right, mDatePattern, mLang);
                                task.GetTaskFieldText(bar.Bar_Top, mDatePattern, mLang);
                                task.GetTaskFieldText(bar.Bar_Bottom, mDatePattern, mLang);
                            }

                            int measure = 0;
                            // An empty left text adds no margin at all, so the bar start alone
                            // sets the left bound.
                            if (sStruct_Left != "")
                            {
                                SizeF mWidth = g.MeasureString(sStruct_Left, ConvertMPP.Font(styleLeft.CellFont));
                                measure = (int)mWidth.Width;
                                measure = measure + 15; // TextPositionArea(4) + PositionOffset(6)(from busy arrow) + 5;
                            }
                            // Example: bar start x=10, text 50 wide plus 15 gives 65, unit 20.
                            // (10-65)/20 = -2.75 is truncated toward zero to -2, and minus 1 gives
                            // -3. Since -3 < -1, Width becomes -3.
                            int left = (int)((x - measure) / mUnitSize) - 1;
                            if (left < min.Width) min.Width = left;
                            measure = 0;
                            if (sStruct_Right != "")
                            {
                                measure = (int)g.MeasureString(sStruct_Right, ConvertMPP.Font(styleRight.CellFont)).Width;
                                // The right side gets a fixed 10-pixel margin, smaller than the
                                // left side's.
                                measure = measure + 10;
                            }
                            // Example: bar end y=300, text 40+10=50, unit 20. 350/20 = 17.5 is
                            // truncated to 17, and plus 1 gives 18 as the rightmost unit.
                            int right = (int)((y + measure) / mUnitSize) + 1;
                            if (right > min.Height) min.Height = right;
                        }
                    }
                }
            }
            return min;
        }

        /// <summary>
        /// Finds where a progress-line point lies on the task's bar in row mRow. The first bar
        /// style accepted by the filter whose Style_From is 35 and Style_To is 35 or 36 is used.
        /// The result is mOffset shifted along X by the computed distance and down by half the bar
        /// height. Returns false, with mOffsetRet left at (0,0), when no bar style qualifies.
        /// </summary>
        public static bool GetTaskStartPoint(Task task, Velvario.MPPPCL.Mpp.MPPFile mFile, ViewData mView, float mWidth,
        Point mOffset, int mRow, float mUnitSize, out Point mOffsetRet)
        {
            bool ret = false;
            mOffsetRet = new Point();

            foreach (BarStyleGanttChart bar in mView.BarStyles)
            {
                if (bar.Style_Row == mRow && Task.CheckStyleGantt(task, bar.Style_ShowForTasks, bar.Style_HideForTasks) && bar.Style_From == 35)
                {
                    if (bar.Style_To == 35 || bar.Style_To == 36)
                    {
                        // The bar is skipped only when all four hold at once: the layout both
                        // always-rolls-up and hides rollups, and the task is a collapsed summary.
                        if (!mView.GLayout.AllwaysRollup || !mView.GLayout.HideRollup || !task.Summary.Bool || !task.Collapsed)
                        {
                            double point;
                            // A milestone's point sits at the bar's origin, so its distance is
                            // zero.
                            if (task.Milestone.Bool)
                            {
                                point = 0;
                            }
                            else
                            {
                                // The metric is expressed in units, and multiplying by mWidth
                                // turns it into pixels. Example: 2.5 × 40 = 100.
                                double metrics = task.ProgressLineStart.MetricStart(mView.ProgressLines.ProgressLinesRelationTo.Value);
                                point = ((double)metrics) * mWidth;
                            }
                            // Rounding applies only with RoundBars set and a bottom tier of hours
                            // or coarser, matching the start rounding in DrawBar.
                            if (mView.GLayout.RoundBars && (int)mView.Timescale.BottomTier.Units >= (int)TimescaleUnits.Hours)
                            {
                                if (task.Start.Date.Hour == mFile.DateTimeSettings.DefaultStartTimeAsDate.Hour &&
                                    task.Start.Date.Minute == mFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                {
                                    // Floors the distance to a whole unit when the task starts at
                                    // the file's default start time. Example: 100 with unit 30
                                    // gives (int)3.33 = 3, so 90.
                                    point = ((int)((point) / mUnitSize)) * mUnitSize;
                                }
                            }
                            mOffsetRet.X = mOffset.X + (int)point;
                            mOffsetRet.Y = mOffset.Y + mView.GLayout.BarHeight / 2;
                            ret = true;
                            // The first matching bar style ends the search, so later styles in the
                            // same row are ignored.
                            break;
                        }
                    }
                }
            }
            return ret;
        }

            /// <summary>
            /// Flat-bar entry point; it forwards to the full overload with is3D set to false.
            /// </summary>
            public static void DrawBar(Task task, Graphics g, Velvario.MPPPCL.Mpp.MPPFile mFile, bool isPrinting, ViewData mView, SizeF mSize,
            Point mOffset, int mDatePattern, int mRow,
            bool mShowDeadline, float mUnitSize, bool mDrawText)
        {
            DrawBar(task, g, mFile, isPrinting, mView, mSize, mOffset, mDatePattern, mRow, mShowDeadline, mUnitSize, mDrawText, false);
        }

        /// <summary>
        /// Same as DrawBar but draws bars through BarS3D.
        /// </summary>
        public static void DrawBar3D(Task task, Graphics g, Velvario.MPPPCL.Mpp.MPPFile mFile, bool isPrinting, ViewData mView, SizeF mSize,
            Point mOffset, int mDatePattern, int mRow, bool mShowDeadline, float mUnitSize, bool mDrawText)
        {
            DrawBar(task, g, mFile, isPrinting, mView, mSize, mOffset, mDatePattern, mRow, mShowDeadline, mUnitSize, mDrawText, true);
        }

        /// <summary>
        /// Paints one row (mRow) of a task's bars. For Gantt, each row-matching bar style is
        /// positioned, optionally snapped to unit boundaries, drawn with its shapes, and labelled.
        /// A summary that fails a style's filter can instead draw its rollup subtasks with that
        /// style. Timeline draws a single coloured bar with a name and date range. The task's draw
        /// geometry and text lengths are updated along the way.
        /// </summary>
        public static void DrawBar(Task task, Graphics g, Velvario.MPPPCL.Mpp.MPPFile mFile, bool isPrinting, ViewData mView, SizeF mSize,
            Point mOffset, int mDatePattern, int mRow, bool mShowDeadline, float mUnitSize, bool mDrawText, bool is3D)
        {
            double x = 0, y = 0;
            // The null checks come before any view field is read, so a null view or task draws
            // nothing.
            if (mView == null || task.IsNull) return;
            if (mView.ScreenType == ScreenTypes.Gantt || mView.ScreenType == ScreenTypes.PERT || mView.ScreenType == ScreenTypes.Timeline)
            {
                Velvario.MPPPCL.Support.Collections.ArrayList bars = mView.BarStyles;
                TextStyle[] styles = mView.TextStyles;

                // Looked up by the view's name, the same key GetMinMax receives as a string.
                Format mStyle = (Format)task.Styles[mView.Name];
                // Cleared on every call so this row's widest text wins. With mDrawText false they
                // stay -1, which makes ComputeBarTextLength recompute them later.
                task.LeftBarTextLength = task.RightBarTextLength = -1;
                ScreenTypes screenType = mView.ScreenType;
                switch (screenType)
                {
                    #region OnScreenTypes.Gantt

                    case ScreenTypes.Gantt:
                        // x and y are shared across all bar styles, and each SetDrawStartFinish
                        // call overwrites them with that style's start and end.
                        foreach (BarStyleGanttChart bar in bars)
                        {
                            // Unlike GetMinMax and ComputeBarTextLength, only styles assigned to
                            // the requested row are drawn here.
                            if (bar.Style_Row == mRow)
                            {
                                if (Task.CheckStyleGantt(task, bar.Style_ShowForTasks, bar.Style_HideForTasks))
                                {
                                    if (!mView.GLayout.AllwaysRollup || !mView.GLayout.HideRollup || !task.Summary.Bool || !task.Collapsed)
                                    {
                                        if (Task.SetDrawStartFinish(task, ref x, ref y, bar.Style_From, bar.Style_To, mSize.Width, mShowDeadline))
                                        {
                                            // Bar type 2 is dropped when the layout's ShowSplit is
                                            // off.
                                            if (bar.Bar_Type == 2 && !mView.GLayout.ShowSplit) continue;

                                            // By default the task's own split array is passed
                                            // through unchanged; a rounded copy replaces it only
                                            // in the snapping branch below.
                                            double[] splits = task.Metrics.Splits;

                                            // Snapping to unit boundaries happens only with
                                            // RoundBars on and a bottom tier of hours or coarser.
                                            if (mView.GLayout.RoundBars && (int)mView.Timescale.BottomTier.Units >= (int)TimescaleUnits.Hours)
                                            {
                                                // && binds tighter than ||, so this reads as zero
                                                // width, or a non-summary milestone whose masked
                                                // Midpoints flag equals 2.
                                                if (x == y || task.Milestone.Bool && !task.Summary.Bool && (bar.Style_ShowForTasks & (long)CheckStyleShow.Midpoints) == 2)
                                                {
                                                    // Rounds y up to the next unit multiple and
                                                    // collapses x onto it. Example: y=47, unit 20 gives
                                                    // (int)2.35 = 2, which is not exact, so 3 and then
                                                    // 60.
                                                    y = (int)((((int)(y / mUnitSize)) + (((int)(y / mUnitSize)) == (y / mUnitSize) ? 0 : 1)) * mUnitSize);
                                                    x = y;
                                                }
                                                else
                                                {
                                                    if (task.Finish.Date.Hour == mFile.DateTimeSettings.DefaultEndTimeAsDate.Hour &&
                                                        task.Finish.Date.Minute == mFile.DateTimeSettings.DefaultEndTimeAsDate.Minute)
                                                    {
                                                        // Finish rounding up applies to every Style_To
                                                        // except 119, 372 and 35, which get their own
                                                        // handling below.
                                                        if (bar.Style_To != 119 &&
                                                            bar.Style_To != 372 &&
                                                            bar.Style_To != 35)
                                                            y = (((int)(y / mUnitSize)) + (((int)(y / mUnitSize)) == (y / mUnitSize) ? 0 : 1)) * mUnitSize;


                                                        if (bar.Style_To == 119 ||
                                                            bar.Style_To == 372)
                                                        {
                                                            // A fractional finish is pushed toward the next unit
                                                            // in proportion to percent complete. Example: Finish
                                                            // 4.25, unit 20, 50% gives (1-0.25) × 20/100 × 50 =
                                                            // 7.5.
                                                            y += (int)task.Metrics.Finish == task.Metrics.Finish ? 0d : (1d - (task.Metrics.Finish - (int)task.Metrics.Finish)) * mUnitSize / 100d * (double)task.PercentComplete.Percent;
                                                        }
                                                        if (bar.Style_To == 35)
                                                        {
                                                            // For Style_To 35, y is floored to a whole unit
                                                            // instead of rounded up.
                                                            y = ((int)(y / mUnitSize)) * mUnitSize;
                                                        }
                                                    }
                                                    // The start is snapped when its hour equals the
                                                    // default start hour or the hour before, and its
                                                    // minute equals the default minute.
                                                    if (task.Start.Date.Hour == (mFile.DateTimeSettings.DefaultStartTimeAsDate.Hour) ||
                                                        task.Start.Date.Hour == (mFile.DateTimeSettings.DefaultStartTimeAsDate.Hour) - 1)
                                                    {
                                                        if (task.Start.Date.Minute == mFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                                        {
                                                            if (bar.Style_From != 36)
                                                            {
                                                                // Casting to int truncates toward zero, so positive
                                                                // x is floored directly. Negative x takes one extra
                                                                // unit off when not exact. Example: x=-47, unit 20
                                                                // gives -2, then -3, so -60.
                                                                if (x >= 0)
                                                                    x = ((int)(x / mUnitSize)) * mUnitSize;
                                                                else
                                                                    x = (((int)(x / mUnitSize)) + (((int)(x / mUnitSize)) == (x / mUnitSize) ? 0 : -1)) * mUnitSize;
                                                            }
                                                            else
                                                            {
                                                                // For Style_From 36, x is rounded up to the next
                                                                // unit instead of down.
                                                                x = (((int)(x / mUnitSize)) + (((int)(x / mUnitSize)) == (x / mUnitSize) ? 0 : 1)) * mUnitSize;

                                                            }
                                                        }
                                                    }

                                                    if (task.Metrics.Splits != null)
                                                    {
                                                        // A new array is built so rounding does not change
                                                        // task.Metrics.Splits. Entries are read in start/end
                                                        // pairs, so the length is expected to be even.
                                                        splits = new Double[task.Metrics.Splits.Length];
                                                        for (int i = 0; i < splits.Length; i += 2)
                                                        {
                                                            // Each split start is rounded up and each split end
                                                            // down, so each split segment stays within its
                                                            // unrounded bounds.
                                                            splits[i] = Math.Ceiling(task.Metrics.Splits[i]);
                                                            splits[i + 1] = Math.Floor(task.Metrics.Splits[i + 1]);
                                                        }
                                                    }
                                                }
                                            }
                                            BarStyleGanttChartEx barStyle = null;

                                            if (mStyle != null)
                                            {
                                                if (mStyle.HasBarStyles)
                                                {
                                                    // The first non-null override whose Bar_Type matches
                                                    // this view style replaces it for shapes, colours
                                                    // and text fields.
                                                    foreach (BarStyleGanttChartEx mLoop in mStyle.BarStyles)
                                                    {
                                                        if (mLoop != null)
                                                        {
                                                            if (mLoop.Bar_Type == bar.Bar_Type)
                                                            {
                                                                barStyle = mLoop;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The five text slots are indexed directly, so the
                                            // view's TextStyles must have at least 13 entries.
                                            TextStyle styleLeft = styles[8];
                                            TextStyle styleInside = styles[12];
                                            TextStyle styleRight = styles[9];
                                            TextStyle styleTop = styles[10];
                                            TextStyle styleBottom = styles[11];
                                            string sStruct_Left = "";
                                            string sStruct_Inside = "";
                                            string sStruct_Right = "";
                                            string sStruct_Top = "";
                                            string sStruct_Bottom = "";
                                            bool bDrawProps;
                                            if (barStyle != null)
                                            {
                                                if (is3D)
                                                {
                                                    // The slack flag comes from the view bar style's
                                                    // show mask even when an override supplies the
                                                    // shapes and colours.
                                                    DrawShape.ScreenGantt.BarS3D(g, barStyle.Start_Shape, barStyle.Start_Type, barStyle.Start_Color,
                                                        barStyle.Middle_Shape, barStyle.Middle_Pattern, barStyle.Middle_Color,
                                                        barStyle.End_Shape, barStyle.End_Type, barStyle.End_Color,
                                                        (int)x, (int)y, mOffset, (int)mSize.Height, splits,
                                                        (bar.Style_ShowForTasks & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                        mSize.Width, mView.GLayout.ShowSplit, barStyle.Color_RGB);
                                                }
                                                else
                                                {
                                                    DrawShape.ScreenGantt.BarS(g, barStyle.Start_Shape, barStyle.Start_Type, barStyle.Start_Color,
                                                        barStyle.Middle_Shape, barStyle.Middle_Pattern, barStyle.Middle_Color,
                                                        barStyle.End_Shape, barStyle.End_Type, barStyle.End_Color,
                                                        (int)x, (int)y, mOffset, (int)mSize.Height, splits,
                                                        (bar.Style_ShowForTasks & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                        mSize.Width, mView.GLayout.ShowSplit, barStyle.Color_RGB);
                                                }
                                                sStruct_Left = task.GetTaskFieldText(barStyle.Bar_Left, mDatePattern, mFile.Lang);
                                                sStruct_Inside = task.GetTaskFieldText(barStyle.Bar_Inside, mDatePattern, mFile.Lang);
                                                sStruct_Right = task.GetTaskFieldText(barStyle.Bar_Right, mDatePattern, mFile.Lang);
                                                sStruct_Top = task.GetTaskFieldText(barStyle.Bar_Top, mDatePattern, mFile.Lang);
                                                sStruct_Bottom = task.GetTaskFieldText(barStyle.Bar_Bottom, mDatePattern, mFile.Lang);
                                                // bDrawProps is true only when both the middle and
                                                // end shapes are 0.
                                                bDrawProps = barStyle.Middle_Shape == 0 && barStyle.End_Shape == 0;
                                            }
                                            else
                                            {
                                                if (is3D)
                                                {
                                                    DrawShape.ScreenGantt.BarS3D(g, bar.Start_Shape, bar.Start_Type, bar.Start_Color,
                                                        bar.Middle_Shape, bar.Middle_Pattern, bar.Middle_Color, bar.End_Shape,
                                                        bar.End_Type, bar.End_Color, (int)x, (int)y, mOffset, (int)mSize.Height, splits,
                                                        (bar.Style_ShowForTasks & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                        mSize.Width, mView.GLayout.ShowSplit, bar.Color_RGB);
                                                }
                                                else
                                                {
                                                    DrawShape.ScreenGantt.BarS(g, bar.Start_Shape, bar.Start_Type, bar.Start_Color,
                                                        bar.Middle_Shape, bar.Middle_Pattern, bar.Middle_Color, bar.End_Shape,
                                                        bar.End_Type, bar.End_Color, (int)x, (int)y, mOffset, (int)mSize.Height, splits,
                                                        (bar.Style_ShowForTasks & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                        mSize.Width, mView.GLayout.ShowSplit, bar.Color_RGB);
                                                }
                                                sStruct_Left = task.GetTaskFieldText(bar.Bar_Left, mDatePattern, mFile.Lang);
                                                sStruct_Inside = task.GetTaskFieldText(bar.Bar_Inside, mDatePattern, mFile.Lang);
                                                sStruct_Right = task.GetTaskFieldText(bar.Bar_Right, mDatePattern, mFile.Lang);
                                                sStruct_Top = task.GetTaskFieldText(bar.Bar_Top, mDatePattern, mFile.Lang);
                                                sStruct_Bottom = task.GetTaskFieldText(bar.Bar_Bottom, mDatePattern, mFile.Lang);
                                                bDrawProps = bar.Middle_Shape == 0 && bar.End_Shape == 0;
                                            }

                                            // Geometry is recorded whether or not text is drawn,
                                            // so later hit testing sees the last bar style drawn
                                            // for this task.
                                            task.SetDrawProps((int)x, (int)y, ConvertMPP.MPPPoint(mOffset), (int)mSize.Height, bDrawProps);
                                            // Text is drawn only when all five text styles exist;
                                            // otherwise the text lengths stay as they were.
                                            if (styleLeft != null && styleInside != null && styleRight != null && styleTop != null && styleBottom != null)
                                            {
                                                int iBarTextLengthLeft = 0;
                                                int iBarTextLengthRight = 0;
                                                if (mDrawText)
                                                {
                                                    DrawShape.ScreenGantt.Text(mView, g, sStruct_Left, ConvertMPP.Font(styleLeft.CellFont),
                                                        ConvertMPP.Color(styleLeft.CellColor), sStruct_Inside, ConvertMPP.Font(styleInside.CellFont),
                                                        ConvertMPP.Color(styleInside.CellColor), sStruct_Right, ConvertMPP.Font(styleRight.CellFont),
                                                        ConvertMPP.Color(styleRight.CellColor), sStruct_Top, ConvertMPP.Font(styleTop.CellFont),
                                                        ConvertMPP.Color(styleTop.CellColor), sStruct_Bottom, ConvertMPP.Font(styleBottom.CellFont),
                                                        ConvertMPP.Color(styleBottom.CellColor), (int)x, (int)y, mOffset, (int)mSize.Height,
                                                        out iBarTextLengthLeft, out iBarTextLengthRight, isPrinting);
                                                    // Several bar styles in the same row can label the
                                                    // task, and the widest left and right text across
                                                    // them is kept.
                                                    if (task.LeftBarTextLength < iBarTextLengthLeft) task.LeftBarTextLength = iBarTextLengthLeft;
                                                    if (task.RightBarTextLength < iBarTextLengthRight)
                                                        task.RightBarTextLength = iBarTextLengthRight;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if ((bar.Style_ShowForTasks & (long)CheckStyleShow.Rollup) == (long)CheckStyleShow.Rollup)
                                {
                                    // Reached only when the task fails the bar's own filter but
                                    // the style has the Rollup flag. The task must be a summary
                                    // and either marked Rollup or in a layout that always rolls
                                    // up.
                                    if (task.Summary.Bool && (task.Rollup.Bool || mView.GLayout.AllwaysRollup))
                                    {
                                        // Unlike the direct-bar test, this one requires Collapsed.
                                        // Rollups are hidden only when both layout flags are set
                                        // and the summary is expanded.
                                        if (!mView.GLayout.AllwaysRollup || !mView.GLayout.HideRollup || task.Collapsed)
                                        {
                                            foreach (Task t2 in task.RollupTasks)
                                            {
                                                // Rollup entries need a parent task and a UniqueID
                                                // other than -1 to be drawn.
                                                if (!t2.IsNull && t2.ParentTask != null && t2.UniqueID != -1)
                                                {
                                                    // A subtask under a recurring parent is drawn only
                                                    // when that parent is the task being drawn.
                                                    if (t2.ParentTask.Recurring == null || (!t2.ParentTask.Recurring.Bool || t2.ParentTask == task))
                                                    {
                                                        if (t2.Rollup.Bool || mView.GLayout.AllwaysRollup)
                                                        {
                                                            // The Rollup bit is cleared so the subtask is tested
                                                            // against the style's remaining show conditions.
                                                            long showrbs = bar.Style_ShowForTasks & ~((long)(CheckStyleShow.Rollup));
                                                            long hidrbs = bar.Style_HideForTasks;

                                                            Format rstyle = (Format)t2.Styles[mView.Name];

                                                            if (Task.CheckStyleGantt(t2, showrbs, hidrbs))
                                                            {
                                                                // x and y now hold the subtask's span, replacing
                                                                // whatever an earlier style or subtask left there.
                                                                if (Task.SetDrawStartFinish(t2, ref x, ref y, bar.Style_From, bar.Style_To, mSize.Width, mShowDeadline))
                                                                {
                                                                    // This continue moves to the next rollup subtask,
                                                                    // not to the next bar style.
                                                                    if (bar.Bar_Type == 2 && !mView.GLayout.ShowSplit) continue;
                                                                    // Rollup snapping depends on RoundBars alone,
                                                                    // without the hour-tier check used for the task's
                                                                    // own bars.
                                                                    if (mView.GLayout.RoundBars)
                                                                    {
                                                                        if (x == y || t2.Milestone.Bool && (bar.Style_ShowForTasks & (long)CheckStyleShow.Midpoints) == 2)
                                                                        {
                                                                            // A zero-width rollup starting at the default start
                                                                            // time is floored to a unit and y collapses onto it;
                                                                            // otherwise both snap up to the next unit.
                                                                            if (t2.Start.Date.Hour == mFile.DateTimeSettings.DefaultStartTimeAsDate.Hour &&
                                                                                t2.Start.Date.Minute == mFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                                                            {
                                                                                x = (int)(((int)(x / mUnitSize)) * mUnitSize);
                                                                                y = x;
                                                                            }
                                                                            else
                                                                            {
                                                                                y = (int)((((int)(y / mUnitSize)) + (((int)(y / mUnitSize)) == (y / mUnitSize) ? 0 : 1)) * mUnitSize);
                                                                                x = y;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Same finish rounding up and start flooring as the
                                                                            // direct branch, but with no Style_To exceptions and
                                                                            // no percent-complete shift.
                                                                            if (t2.Finish.Date.Hour == mFile.DateTimeSettings.DefaultEndTimeAsDate.Hour &&
                                                                                t2.Finish.Date.Minute == mFile.DateTimeSettings.DefaultEndTimeAsDate.Minute)
                                                                                y = ((int)(y / mUnitSize) + (((int)(y / mUnitSize)) == (y / mUnitSize) ? 0 : 1)) * mUnitSize;
                                                                            if (t2.Start.Date.Hour == mFile.DateTimeSettings.DefaultStartTimeAsDate.Hour &&
                                                                                t2.Start.Date.Minute == mFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                                                                x = ((int)(x / mUnitSize)) * mUnitSize;
                                                                        }
                                                                    }
                                                                    BarStyleGanttChartEx rbar = null;

                                                                    if (rstyle != null)
                                                                    {
                                                                        if (rstyle.HasBarStyles)
                                                                        {
                                                                            // Overrides come from the subtask's own Format for
                                                                            // this view, not from the summary task's.
                                                                            foreach (BarStyleGanttChartEx mLoop in rstyle.BarStyles)
                                                                            {
                                                                                if (mLoop != null)
                                                                                {
                                                                                    if (mLoop.Bar_Type == bar.Bar_Type)
                                                                                    {
                                                                                        rbar = mLoop;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }

                                                                    TextStyle styleLeft = styles[8];
                                                                    TextStyle styleInside = styles[12];
                                                                    TextStyle styleRight = styles[9];
                                                                    TextStyle styleTop = styles[10];
                                                                    TextStyle styleBottom = styles[11];
                                                                    string sStruct_Left = "";
                                                                    string sStruct_Inside = "";
                                                                    string sStruct_Right = "";
                                                                    string sStruct_Top = "";
                                                                    string sStruct_Bottom = "";
                                                                    bool bDrawProps;
                                                                    if (rbar != null)
                                                                    {
                                                                        if (is3D)
                                                                        {
                                                                            // Rollup bars use the subtask's unrounded split
                                                                            // array, and the slack flag is taken from the
                                                                            // reduced show mask.
                                                                            DrawShape.ScreenGantt.BarS3D(g, rbar.Start_Shape, rbar.Start_Type, rbar.Start_Color,
                                                                                rbar.Middle_Shape, rbar.Middle_Pattern, rbar.Middle_Color,
                                                                                rbar.End_Shape, rbar.End_Type, rbar.End_Color,
                                                                                (int)x, (int)y, mOffset, (int)mSize.Height, t2.Metrics.Splits,
                                                                                (showrbs & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                                                mSize.Width, mView.GLayout.ShowSplit, rbar.Color_RGB);
                                                                        }
                                                                        else
                                                                        {
                                                                            DrawShape.ScreenGantt.BarS(g, rbar.Start_Shape, rbar.Start_Type, rbar.Start_Color,
                                                                                rbar.Middle_Shape, rbar.Middle_Pattern, rbar.Middle_Color,
                                                                                rbar.End_Shape, rbar.End_Type, rbar.End_Color,
                                                                                (int)x, (int)y, mOffset, (int)mSize.Height, t2.Metrics.Splits,
                                                                                (showrbs & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                                                mSize.Width, mView.GLayout.ShowSplit);
                                                                        }
                                                                        sStruct_Left = t2.GetTaskFieldText(rbar.Bar_Left, mDatePattern, mFile.Lang);
                                                                        sStruct_Inside = t2.GetTaskFieldText(rbar.Bar_Inside, mDatePattern, mFile.Lang);
                                                                        sStruct_Right = t2.GetTaskFieldText(rbar.Bar_Right, mDatePattern, mFile.Lang);
                                                                        sStruct_Top = t2.GetTaskFieldText(rbar.Bar_Top, mDatePattern, mFile.Lang);
                                                                        sStruct_Bottom = t2.GetTaskFieldText(rbar.Bar_Bottom, mDatePattern, mFile.Lang);
                                                                        bDrawProps = rbar.Middle_Shape == 0 && rbar.End_Shape == 0;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (is3D)
                                                                        {
                                                                            DrawShape.ScreenGantt.BarS3D(g, bar.Start_Shape, bar.Start_Type, bar.Start_Color,
                                                                                bar.Middle_Shape, bar.Middle_Pattern, bar.Middle_Color,
                                                                                bar.End_Shape, bar.End_Type, bar.End_Color,
                                                                                (int)x, (int)y, mOffset, (int)mSize.Height, t2.Metrics.Splits,
                                                                                (showrbs & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                                                mSize.Width, mView.GLayout.ShowSplit, bar.Color_RGB);
                                                                        }
                                                                        else
                                                                        {
                                                                            DrawShape.ScreenGantt.BarS(g, bar.Start_Shape, bar.Start_Type, bar.Start_Color,
                                                                                bar.Middle_Shape, bar.Middle_Pattern, bar.Middle_Color,
                                                                                bar.End_Shape, bar.End_Type, bar.End_Color,
                                                                                (int)x, (int)y, mOffset, (int)mSize.Height, t2.Metrics.Splits,
                                                                                (showrbs & (long)CheckStyleShow.Slack) == (long)CheckStyleShow.Slack,
                                                                                mSize.Width, mView.GLayout.ShowSplit, bar.Color_RGB);
                                                                        }
                                                                        sStruct_Left = t2.GetTaskFieldText(bar.Bar_Left, mDatePattern, mFile.Lang);
                                                                        sStruct_Inside = t2.GetTaskFieldText(bar.Bar_Inside, mDatePattern, mFile.Lang);
                                                                        sStruct_Right = t2.GetTaskFieldText(bar.Bar_Right, mDatePattern, mFile.Lang);
                                                                        sStruct_Top = t2.GetTaskFieldText(bar.Bar_Top, mDatePattern, mFile.Lang);
                                                                        sStruct_Bottom = t2.GetTaskFieldText(bar.Bar_Bottom, mDatePattern, mFile.Lang);
                                                                        bDrawProps = bar.Middle_Shape == 0 && bar.End_Shape == 0;
                                                                    }
                                                                    // Geometry is stored on the summary task, so each
                                                                    // rollup subtask overwrites the previous values.
                                                                    task.SetDrawProps((int)x, (int)y, ConvertMPP.MPPPoint(mOffset), (int)mSize.Height, bDrawProps);
                                                                    if (styleLeft != null && styleInside != null && styleRight != null && styleTop != null && styleBottom != null)
                                                                    {
                                                                        if (mDrawText)
                                                                        {
                                                                            DrawShape.ScreenGantt.Text(mView, g, sStruct_Left, ConvertMPP.Font(styleLeft.CellFont),
                                                                                ConvertMPP.Color(styleLeft.CellColor), sStruct_Inside, ConvertMPP.Font(styleInside.CellFont),
                                                                                ConvertMPP.Color(styleInside.CellColor), sStruct_Right, ConvertMPP.Font(styleRight.CellFont),
                                                                                ConvertMPP.Color(styleRight.CellColor), sStruct_Top, ConvertMPP.Font(styleTop.CellFont), ConvertMPP.Color(styleTop.CellColor),
                                                                                sStruct_Bottom, ConvertMPP.Font(styleBottom.CellFont), ConvertMPP.Color(styleBottom.CellColor), (int)x, (int)y,
                                                                                mOffset, (int)mSize.Height, out int bl, out int br, isPrinting);
                                                                            // Rollup labels widen the summary task's text
                                                                            // lengths, not the subtask's.
                                                                            if (task.LeftBarTextLength < bl) task.LeftBarTextLength = bl;
                                                                            if (task.RightBarTextLength < br) task.RightBarTextLength = br;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    #endregion OnScreenTypes.Gantt

                    case ScreenTypes.Timeline:
                        {
                            // A task with its own bar styles for this view is not drawn on the
                            // timeline at all.
                            if (mStyle != null && mStyle.HasBarStyles)
                                return;
                            BarStyleTimeline bar;
                            TextStyleEx def = null;
                            // Only the first text style value found in the task's Format is used;
                            // if it is not a TextStyleEx, the defaults stay.
                            if (task.Styles != null && task.Styles[mView.Name] != null && ((Format)task.Styles[mView.Name]).HasTextStyles)
                            {
                                foreach (System.Collections.Generic.KeyValuePair<object, object> kvp in ((Format)task.Styles[mView.Name]).TextStyles)
                                {
                                    def = kvp.Value as TextStyleEx;
                                    break;
                                }
                            }

                            // default background color
                            int backColor = -2102281;
                            // default color (black)
                            int color = -16777216;
                            if (def != null)
                            {
                                // Each channel is darkened by 20 and clamped at 0, and the
                                // three-argument FromArgb makes the colour fully opaque. Example:
                                // R=10, G=200 becomes R=0, G=180.
                                Color old = Color.FromArgb(def.backColor);
                                Color br = Color.FromArgb(old.R < 20 ? 0 : old.R - 20,
                                                        old.G < 20 ? 0 : old.G - 20,
                                                        old.B < 20 ? 0 : old.B - 20);
                                backColor = br.ToArgb();
                                old = Color.FromArgb(def.color);
                                br = Color.FromArgb(old.R < 20 ? 0 : old.R - 20,
                                                        old.G < 20 ? 0 : old.G - 20,
                                                        old.B < 20 ? 0 : old.B - 20);
                                color = br.ToArgb();
                            }
                            bar = new BarStyleTimeline(backColor,   // backcolor
                                                   color,   // color
                                                   def);
                            // This overload derives pixel start and end from the task's dates and
                            // the view, and overwrites x and y.
                            task.SetDrawStartFinish(out x, out y, task.Start.Date, task.Finish.Date, mSize.Width, mView);
                            // Remember the calculated draw values to use them in mouse move etc.
                            task.DrawStart = (int)x;
                            task.DrawFinish = (int)y;
                            task.DrawOffset = ConvertMPP.MPPPoint(mOffset);
                            task.DrawHeight = (int)mSize.Height;
                            // The two leading spaces pad the text away from the bar; "ddd" gives
                            // the abbreviated day name in the current culture.
                            string LeftText = "  " + task.Name;
                            string RightText = "  " +
                                        task.Start.Date.ToString("ddd") + " " + task.Start.Date.ToShortDateString() +
                                        " - " + task.Finish.Date.ToString("ddd") + " " + task.Finish.Date.ToShortDateString();
                            // A milestone becomes a point with only its start date as text. When
                            // printing, it is skipped after its geometry has already been stored.
                            if ((bool)task.Milestone)
                            {
                                y = x;
                                RightText = task.Start.Date.ToString("ddd") + " " + task.Start.Date.ToShortDateString();
                                if (isPrinting)
                                    return;
                            }
                             // Row 0 is passed as true for two of the flags, so the first row is
                             // drawn differently from later rows.
                             DrawShape.ScreenTimeline.Bar(g, bar, (int)x, (int)y, mOffset,
                                    (int)mSize.Height, mSize.Width, LeftText, RightText,
                                    mRow == 0,
                                    mRow == 0, true, true, (bool)task.Milestone
                                        );
                            break;
                        }

                    // PERT views pass the screen-type check but draw nothing.
                    case ScreenTypes.PERT:
                    default:
                        break;
                }
            }
            return;
        }

        /// <summary>
        /// Variant with mShowDeadline false and no font, so deadline-dependent bar ends are ignored
        /// in the measurement.
        /// </summary>
        public static  void ComputeBarTextLengthND(Task task, Velvario.MPPPCL.Mpp.MPPFile mFile, Graphics g, SizeF mSize, int mDatePattern, String mView, Lang mLang, Point Zoom)
        {
            ComputeBarTextLength(task, mFile, g, mSize, mDatePattern, mView, false, mLang, Zoom, null);
        }
        /// <summary>
        /// Variant with mShowDeadline true and no explicit font.
        /// </summary>
        public static void ComputeBarTextLength(Task task, Velvario.MPPPCL.Mpp.MPPFile mFile, Graphics g, SizeF mSize, int mDatePattern, String mView, Lang mLang, Point Zoom)
        {
            ComputeBarTextLength(task, mFile, g, mSize, mDatePattern, mView, true, mLang, Zoom, null);
        }

        /// <summary>
        /// Estimates how far a task's bar text and slack reach beyond the bar on each side, in
        /// pixels, and stores the results as the task's LeftBarTextLength and RightBarTextLength.
        /// Every view bar style accepted by the filter counts, whatever its row. The font, when
        /// null, may be built once from the row height and then reused for all texts.
        /// </summary>
        public static void ComputeBarTextLength(Task task, Velvario.MPPPCL.Mpp.MPPFile mFile, Graphics g, SizeF mSize, int mDatePattern, String mView, bool mShowDeadline, Lang mLang, Point Zoom, Font font)
        {
            // Returns early once both lengths are known, so a caller must reset them to -1, as
            // DrawBar does, to force a fresh estimate.
            if (task.LeftBarTextLength != -1 && task.RightBarTextLength != -1) return;

            Format mStyle;
            Velvario.MPPPCL.Support.Collections.ArrayList bars;
            TextStyle[] styles;
            double x = 0, y = 0;

            // Any failure is rethrown with a method prefix; only the message text is carried over,
            // not the original exception.
            try
            {
                bars = mFile.Views[mView].BarStyles;
                styles = mFile.Views[mView].TextStyles;
                mStyle = (Format)task.Styles[mView];

                foreach (BarStyleGanttChart bar in bars)
                {
                    if (Task.CheckStyleGantt(task, bar.Style_ShowForTasks, bar.Style_HideForTasks))
                    {
                        BarStyleGanttChartEx barStyle = null;
                        if (mStyle != null)
                        {
                            if (mStyle.HasBarStyles)
                            {
                                // The first override with the same Bar_Type supplies the text
                                // fields in place of the view style's.
                                foreach (BarStyleGanttChartEx mLoop in mStyle.BarStyles)
                                {
                                    if (mLoop.Bar_Type == bar.Bar_Type)
                                    {
                                        barStyle = mLoop;
                                        break;
                                    }
                                }
                            }
                        }
                        try
                        {
                            if (Task.SetDrawStartFinish(task, ref x, ref y, bar.Style_From, bar.Style_To, mSize.Width, mShowDeadline))
                            {
                                string sStruct_Left = "";
                                string sStruct_Right = "";
                                string sStruct_Top = "";
                                string sStruct_Bottom = "";
                                // Only the four outer text slots are measured, because inside text
                                // does not extend the bar.
                                TextStyle styleLeft = styles[8];
                                TextStyle styleRight = styles[9];
                                TextStyle styleTop = styles[10];
                                TextStyle styleBottom = styles[11];
                                if (barStyle != null)
                                {
                                    sStruct_Left = task.GetTaskFieldText(barStyle.Bar_Left, mDatePattern, mLang);
                                    sStruct_Right = task.GetTaskFieldText(barStyle.Bar_Right, mDatePattern, mLang);
                                    sStruct_Top = task.GetTaskFieldText(barStyle.Bar_Top, mDatePattern, mLang);
                                    sStruct_Bottom = task.GetTaskFieldText(barStyle.Bar_Bottom, mDatePattern, mLang);
                                }
                                else
                                {
                                    sStruct_Left = task.GetTaskFieldText(bar.Bar_Left, mDatePattern, mLang);
                                    sStruct_Right = task.GetTaskFieldText(bar.Bar_Right, mDatePattern, mLang);
                                    sStruct_Top = task.GetTaskFieldText(bar.Bar_Top, mDatePattern, mLang);
                                    sStruct_Bottom = task.GetTaskFieldText(bar.Bar_Bottom, mDatePattern, mLang);
                                }

                                // With no font given and a row height that differs from the view's
                                // minimum, the left-text font is scaled. Example: 8pt with height
                                // 30 and minimum 20 gives 12pt. Since font is a parameter, it
                                // stays set for later bar styles and is used for all four texts.
                                if((font == null) && mSize.Height != mFile.Views[mView].MinRowHeight)
                                    font = new Font(styleLeft.CellFont.Name, (float)((styleLeft.CellFont.Size * mSize.Height) / mFile.Views[mView].MinRowHeight), ConvertMPP.FontStyle(styleLeft.CellFont.Style), GraphicsUnit.Point);
                                // Bar width in pixels, truncated; it offsets the top and bottom
                                // text, which is centred on the bar.
                                int mBarWidth = (int)(y - x);
                                // Measured widths get a 3% margin plus 2 pixels. Example: 100
                                // measured becomes 2 + 103 = 105.
                                int mTopTextWidth = 2 + (int)(1.03 * ((g.MeasureString(sStruct_Top, (font == null) ? ConvertMPP.Font(styleTop.CellFont) : font)).Width));
                                int mBottomTextWidth = 2 + (int)(1.03 * ((g.MeasureString(sStruct_Bottom, (font == null) ? ConvertMPP.Font(styleBottom.CellFont) : font)).Width));
                                // Centred text sticks out by half the difference on each side.
                                // Example: 105 text over a 45 bar gives 30; narrower text gives a
                                // negative overhang.
                                mTopTextWidth = (mTopTextWidth - mBarWidth) / 2;
                                mBottomTextWidth = (mBottomTextWidth - mBarWidth) / 2;
                                int mMiddleTextWidth = Math.Max(mTopTextWidth, mBottomTextWidth);
                                int mLeftTextWidth = 2 + (int)(1.03 * ((g.MeasureString(sStruct_Left, ( font == null)? ConvertMPP.Font(styleLeft.CellFont) : font)).Width));
                                int mRightTextWidth = 2 + (int)(1.03 * ((g.MeasureString(sStruct_Right, (font == null) ? ConvertMPP.Font(styleRight.CellFont) : font)).Width));
                                // The result can only grow, starting from -1, across all accepted
                                // bar styles.
                                task.LeftBarTextLength = Math.Max(task.LeftBarTextLength, Math.Max(mMiddleTextWidth, mLeftTextWidth));
                                task.RightBarTextLength = Math.Max(task.RightBarTextLength, Math.Max(mMiddleTextWidth, mRightTextWidth));

                                // Negative total slack extends the left side by its size times the
                                // truncated mSize.Width; otherwise slack extends the right side.
                                // Example: slack -3 with width 24 gives 72 on the left.
                                if (task.TotalSlack.Duration < 0)
                                    task.LeftBarTextLength = Math.Max(task.LeftBarTextLength, (int)task.TotalSlack.Duration * -1 * (int)mSize.Width);
                                else
                                    task.RightBarTextLength = Math.Max(task.RightBarTextLength, (int)task.TotalSlack.Duration * (int)mSize.Width);

                                // Positive free slack can also widen the right side, again scaled
                                // by mSize.Width.
                                if (task.FreeSlack.Duration > 0)
                                    task.RightBarTextLength = Math.Max(task.RightBarTextLength, (int)task.FreeSlack.Duration * (int)mSize.Width);

                            }
                        }
                        catch (Exception ex)
                        {
                            // The inner prefix ends up inside the outer one, giving
                            // "Task.ComputeBarTextLength: SetDrawStartFinish: " before the
                            // message.
                            throw new Exception("SetDrawStartFinish: " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Task.ComputeBarTextLength: " + ex.Message);
            }
            // Only the right length is capped at 300 pixels; the left length is left uncapped.
            if (task.RightBarTextLength > 300) task.RightBarTextLength = 300;
        }
    }
}
