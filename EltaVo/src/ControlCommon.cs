using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velvario.MPPPCL.Mpp;
using System.Collections;
using System.Drawing;

namespace EltaVo
{
    /// <summary>
    /// Orders strings case-insensitively, character by character, except that when the first
    /// difference is a pair of digits the longer digit run wins, so "a10" sorts after "a9". Both
    /// arguments must be non-null strings: the casts throw for other types, and Length throws on
    /// null.
    /// </summary>
    public class NameComparer : IComparer
    {
        #region IComparer Members

        /// <summary>
        /// Сравнивает 2 строки с учетом нечисловых и чисело
        /// </summary>
        public int Compare(object x, object y)
        {
            string pX = (string)x;
            string pY = (string)y;
            // pPoint marks a first digit difference that directly follows digit-dot on both sides;
            // pNambers is set once the first difference is a digit pair, and the loop then keeps
            // scanning to see which digit run is longer.
            bool pPoint = false;
            int pResult = 0;
            // Only the common prefix is scanned; characters beyond the shorter length are handled
            // after the loop.
            int pLen = Math.Min(pX.Length, pY.Length);
            bool pNambers = false;
            for (int pI = 0; pI < pLen; pI++)
            {
                // In number mode, indexes where both strings still hold digits are skipped; the
                // first index where either does not ends the run.
                if (pNambers)
                {
                    if (Char.IsDigit(pX[pI]) && Char.IsDigit(pY[pI]))
                        continue;
                    else
                    {
                        // Outside the dotted case, the string whose digit run continues has the
                        // larger number and wins whatever the first digit said. Example: "a12b" vs
                        // "a9cd" gives -1 at index 1, then '2' against 'c' turns it into 1. If
                        // neither run continues, the first differing digit decides.
                        if (!pPoint)
                        {
                            if (Char.IsDigit(pX[pI])) pResult = 1;
                            if (Char.IsDigit(pY[pI])) pResult = -1;
                        }
                        else
                        {
                            // pResult already holds the first differing digit's result here, so
                            // after a point digits compare position by position.
                            if (pResult == 0)
                            {
                                if (Char.IsDigit(pX[pI])) pResult = -1;
                                if (Char.IsDigit(pY[pI])) pResult = 1;
                            }
                        }
                        pNambers = false;
                        break;
                    }
                }
                // A difference that is not a digit pair decides the result at once.
                if (Char.ToLower(pX[pI]) != Char.ToLower(pY[pI]))
                {
                    pResult = Char.ToLower(pX[pI]) < Char.ToLower(pY[pI]) ? -1 : 1;
                    if (Char.IsDigit(pX[pI]) && Char.IsDigit(pY[pI]))
                    {
                        pNambers = true;
                        // pI > 1 keeps the index pI - 2 inside both strings.
                        if (pI > 1)
                            if (pX[pI - 1] == '.' && pY[pI - 1] == '.' && Char.IsDigit(pX[pI - 2]) && Char.IsDigit(pY[pI - 2]))
                                pPoint = true;
                    }
                    else
                        break;
                }
            }
            // The loop ended inside a digit run: a digit right after the common length means that
            // string's number is longer. Example: "a10" vs "a9" gives -1 at index 1, then '0' at
            // index 2 of "a10" makes it 1.
            if (pNambers)
            {
                if (pX.Length > pLen)
                    if (Char.IsDigit(pX[pLen])) pResult = 1;
                if (pY.Length > pLen)
                    if (Char.IsDigit(pY[pLen])) pResult = -1;
            }
            // With an equal common prefix the longer string sorts after; equal lengths return 0,
            // so "ABC" and "abc" compare equal.
            if (pResult == 0)
            {
                if (pX.Length > pLen) pResult = 1;
                if (pY.Length > pLen) pResult = -1;
            }
            return pResult;
        }

        #endregion
    }

    public class ControlUtils
    {
        /// <summary>
        /// Rebuilds the combo list: an optional default entry first, then one formatted sample date
        /// per ID in options.OrderList order. index follows the position of the item just added, so
        /// SelectedIndex lines up with it.
        /// </summary>
        public static void Fill(MPPFile file, OptionsViewDate options, ComboBox Combo, int SelectedID, bool ShowDefault)
        {
            int index = 0;
            Combo.Items.Clear();
            if (ShowDefault)
            {
                Combo.Items.Add(file.Lang.HPVDictionary["kTools_Options_View_DateDefault"].ToString());
                // The default entry is selected for SelectedID 0xff or for an ID absent from
                // options.Patterns; a matching ID met later in OrderList still overrides it.
                if ((SelectedID == 0xff) || (!options.Patterns.Contains(SelectedID)))
                    Combo.SelectedIndex = index;
                index++;
            }
            // With no match and no default entry, the selection stays as Clear left it.
            foreach (int ID in options.OrderList.Values)
            {
                Combo.Items.Add(options.GetDate(options.DateTemplate, ID, file));
                if (ID == SelectedID) Combo.SelectedIndex = index;
                index++;
            }
        }

        /// <summary>
        /// Shows a modal FilterValuesDialog over fv and returns how the user closed it.
        /// </summary>
        public static DialogResult ShowDialog(FilterValues fv)
        {
            FilterValuesDialog filter = new FilterValuesDialog(fv);
            return filter.ShowDialog();
        }
    }

    public class ConvertMPP
    {
        /// <summary>
        /// The value must hold an MPPPoint, or the cast throws.
        /// </summary>
        public static System.Drawing.Point Point(object mpppoint)
        {
            return ConvertMPP.Point((MPPPoint)mpppoint);
        }
        public static System.Drawing.Point Point(MPPPoint mpppoint)
        {
            return new System.Drawing.Point(mpppoint.X, mpppoint.Y);
        }
        public static MPPPoint MPPPoint(System.Drawing.Point point)
        {
            return new MPPPoint(point.X, point.Y);
        }
        /// <summary>
        /// The size is read in points because of GraphicsUnit.Point; the style is mapped through
        /// FontStyle below.
        /// </summary>
        public static System.Drawing.Font Font(MPPFont mppfont)
        {
            System.Drawing.Font font;
            System.Drawing.FontStyle fs = ConvertMPP.FontStyle(mppfont.Style);
            font = new System.Drawing.Font(mppfont.Name, (float)mppfont.Size, fs, System.Drawing.GraphicsUnit.Point);
            return font;
        }
        public static MPPFont MPPFont(System.Drawing.Font font)
        {
            MPPFont mppfont;
            MPPFontStyle mppfs = ConvertMPP.MPPFontStyle(font.Style);
            mppfont = new MPPFont(font.Name, font.Size, mppfs);
            return mppfont;
        }
        /// <summary>
        /// A plain numeric cast, so every flag bit carries over unchanged and the two enums must
        /// share values.
        /// </summary>
        public static System.Drawing.FontStyle FontStyle(MPPFontStyle mppfontstyle)
        {
            return (System.Drawing.FontStyle)mppfontstyle;
        }
        public static MPPFontStyle MPPFontStyle(System.Drawing.FontStyle fontstyle)
        {
            return (MPPFontStyle)fontstyle;
        }
        /// <summary>
        /// Colors pass through a packed ARGB integer in both directions.
        /// </summary>
        public static System.Drawing.Color Color(MPPColor mppcolor)
        {
            return System.Drawing.Color.FromArgb(mppcolor.ToArgb());
        }
        public static MPPColor MPPColor(System.Drawing.Color color)
        {
            return Velvario.MPPPCL.Mpp.MPPColor.FromArgb(color.ToArgb());
        }
        public static System.Drawing.Drawing2D.HatchBrush HatchBrush(MPPBackground mppbackground)
        {
            System.Drawing.Color foreColor = ConvertMPP.Color(mppbackground.ForeColor);
            System.Drawing.Color backColor = ConvertMPP.Color(mppbackground.BackColor);
            return DrawShape.ScreenGantt.GetHatchBrush(mppbackground.Pattern, ref foreColor, ref backColor);
        }
        /// <summary>
        /// Maps 1, 2 and 3 to Left, Center and Right; 0, negatives and any other value fall back to
        /// Left.
        /// </summary>
        public static HorizontalAlignment IntToHA(int mAlign)
        {
            HorizontalAlignment ha = HorizontalAlignment.Left;
            switch (mAlign)
            {
                case 1: ha = HorizontalAlignment.Left; break;
                case 2: ha = HorizontalAlignment.Center; break;
                case 3: ha = HorizontalAlignment.Right; break;
            }
            return ha;
        }
    }

    public class DrawAssignment
    {
        /// <summary>
        /// Decides whether a Team Planner bar style of type mType applies to ra. The result starts
        /// true and only the listed types can veto it. Type 3 never matches; type 2 needs recorded
        /// actual work; type 4 fails only when an ExternalTask flag exists and is false. Type 6
        /// needs a task mode that is not manual, while type 7 rejects one that is set and not
        /// manual, so a missing task mode counts as manual for both. Other values return true.
        /// </summary>
        public static bool CheckStyleTeamPlanner(ResourceAssignment ra, long mType)
        {
            bool pResult = true;
            // Reference date for type 5: the project status date, or today when it is unset
            // (MinValue).
            DateTime pfdt = ra.ParentFile.ProjectHeader.DateStatus != DateTime.MinValue ? ra.ParentFile.ProjectHeader.DateStatus : DateTime.Today;
            if (mType == 3) pResult = false;
            if (mType == 2)
                if (ra.ActualWork == null || ra.ActualWork.Work == 0)
                    pResult = false;
            if (mType == 4)
                if (ra.Task.ExternalTask != null)
                    if (!ra.Task.ExternalTask.Bool)
                        pResult = false;
            if (mType == 6)
                if (ra.Task.TaskMode == null || ra.Task.TaskMode.TaskMode == MPPTaskModeEnum.kMPPTaskModeManual)
                    pResult = false;
            if (mType == 7)
                if (ra.Task.TaskMode != null && ra.Task.TaskMode.TaskMode != MPPTaskModeEnum.kMPPTaskModeManual)
                    pResult = false;
            // Type 5 fails when the task starts on or after the reference date or has a set finish
            // on or after it. It passes for tasks lying wholly before that date, and when Start or
            // Stop is missing.
            if (mType == 5)
                if (ra.Task.Start != null && ra.Task.Stop != null)
                    if (ra.Task.Start.Date >= pfdt || (ra.Task.Stop.Date != DateTime.MinValue && ra.Task.Stop.Date >= pfdt))
                        pResult = false;
            return pResult;
        }

        /// <summary>
        /// Turns a date range into x offsets from the file's earliest start, taken at midnight, at
        /// mStep units per day. Example: start two days later and finish five days later with mStep
        /// 10 give 20 and 50, trimmed to 49. TimeSpan.TotalDays is never NaN, so false comes only
        /// from a NaN mStep.
        /// </summary>
        private static bool SetDrawStartFinish(ResourceAssignment ra, out double mStart, out double mFinish, DateTime StartDate, DateTime FinishDate, float mStep, ViewData mView)
        {
            mStart = mFinish = double.NaN;
            DateTime pStartTime = ra.ParentFile.EarliestStart.Date;
            // For bottom-tier units above days, times snap to whole days. The && binds so that the
            // seconds must equal the default start's, and either the hour is earlier or the hour
            // and minute both match; the start then moves to midnight.
            if ((DateChars)mView.Timescale.BottomTier.Units > DateChars.kDateChar_days)
            {
                if ((StartDate.Hour < ra.ParentFile.DateTimeSettings.DefaultStartTimeAsDate.Hour) ||
                    ((StartDate.Hour == ra.ParentFile.DateTimeSettings.DefaultStartTimeAsDate.Hour)
                        && (StartDate.Minute == ra.ParentFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                        ) && (StartDate.Second == ra.ParentFile.DateTimeSettings.DefaultStartTimeAsDate.Second))
                    StartDate = StartDate.Date;
                // A finish at or after the default end hour rounds up to the next midnight, so
                // that day is covered in full.
                if (FinishDate.Hour >= ra.ParentFile.DateTimeSettings.DefaultEndTimeAsDate.Hour)
                    FinishDate = FinishDate.Date.AddDays(1);
            }
            mStart = (StartDate - pStartTime).TotalDays;
            mFinish = (FinishDate - pStartTime).TotalDays;
            if (!double.IsNaN(mStart))
                mStart = mStart * mStep;
            if (!double.IsNaN(mFinish))
            {
                mFinish = mFinish * mStep;
                // One unit is trimmed off the end only when the bar is longer than one unit, so
                // the trimmed end stays past the start.
                if (mFinish > mStart + 1)
                    mFinish = mFinish - 1;
            }
            return ((!double.IsNaN(mStart)) && (!double.IsNaN(mFinish)));
        }

        /// <summary>
        /// Draws one row of an assignment bar and does nothing outside a Team Planner view. Styles
        /// come either from a task-specific Format or from the view's bar styles. The main bar (bs)
        /// and a bar from the start to ra.resumeDate (bss) are then painted in layers.
        /// </summary>
        public static void DrawBar(ResourceAssignment ra, Graphics g, MPPFile mFile, bool isPrinting, ViewData mView, SizeF mSize, System.Drawing.Point mOffset, int mDatePattern, int mRow, bool mShowDeadline, float mUnitSize, bool mDrawText, bool is3D)
        {
            if (mView == null) return;
            if (mView.ScreenType != ScreenTypes.kScreenTeamPlanner) return;
            // Number of rows the resource's rollup spans, or 1 without a resource; mRow is
            // compared with 0 and rr - 1 to flag the first and last row.
            int rr = ra.Resource != null ? ra.Resource.RollupAssignments.Rows : 1;
            Format format;
            BarStyleTeamPlanner bs = null;
            BarStyleTeamPlanner bss = null;
            Velvario.MPPPCL.Support.Collections.ArrayList bss2;
            bss2 = mView.BarStyles;
            // Task-specific formats are looked up by view name; a null result falls back to the
            // view's styles.
            format = (Format)ra.Task.Styles[mView.Name];
            ScreenTypes mScreenType = mView.ScreenType;
            if (mScreenType == ScreenTypes.kScreenTeamPlanner)
            {
                if (format != null && format.HasBarStyles)
                {
                    // Only the format's first style is used. bss becomes a darker, fully opaque
                    // copy with each RGB channel lowered by 20 and clamped at 0, and with the same
                    // border. Example: fill (100, 10, 200) becomes (80, 0, 180).
                    bs = (BarStyleTeamPlanner)format.BarStyles[0];
                    Color pcolor = Color.FromArgb(bs.Fill_Color);
                    bss = new BarStyleTeamPlannerEx(
                        Color.FromArgb(pcolor.R < 20 ? 0 : pcolor.R - 20, 
                        pcolor.G < 20 ? 0 : pcolor.G - 20,
                        pcolor.B < 20 ? 0 : pcolor.B - 20).ToArgb(),
                        bs.Border_Color);
                }
                else
                {
                    // View styles are tested in order, and a later match replaces an earlier one:
                    // the last passing type-2 style becomes bss, and the last other passing style
                    // becomes bs.
                    foreach (BarStyleTeamPlanner v in bss2)
                    {
                        // Type 3 styles are never bs or bss. On the first row they paint each
                        // overallocated TPD period, from its start to the day after its finish,
                        // with the height multiplied by rr so the band spans the whole rollup.
                        if (v.Bar_Type == 3)
                            foreach (TPD tpd in ra.TPDList)
                            {
                                if (mRow == 0 && tpd.Overallocated)
                                {
                                    SetDrawStartFinish(ra, out double rs, out double rf, tpd.Start.Date, tpd.Finish.Date.AddDays(1), mSize.Width, mView);
                                    DrawShape.ScreenTeamPlanner.Bar(g, v.Fill_Color, 0xff, (int)rs, (int)rf, mOffset, (int)mSize.Height * rr, mSize.Width, ra.Task.Name, false, false, false, false);
                                }
                            }
                        else
                            if (CheckStyleTeamPlanner(ra, v.Bar_Type))
                            {
                                if (v.Bar_Type != 2)
                                    bs = v;
                                else
                                    bss = v;
                            }
                    }
                }
                // bs is drawn before and after bss with the last two flags swapped, so the bss bar
                // is layered between two passes of the main bar.
                if (bs != null)
                {
                    SetDrawStartFinish(ra, out double rs, out double rf, ra.Start.Date, ra.Finish.Date, mSize.Width, mView);
                    // The geometry of the first bs pass is stored on the assignment; it is not
                    // updated when no bs style applies.
                    ra.DrawStart = (int)rs;
                    ra.DrawFinish = (int)rf;
                    ra.DrawOffset = EltaVo.ConvertMPP.MPPPoint(mOffset);
                    ra.DrawHeight = (int)mSize.Height;
                    DrawShape.ScreenTeamPlanner.Bar(g, bs.Fill_Color, bs.Border_Color, (int)rs, (int)rf, mOffset, (int)mSize.Height, mSize.Width, ra.Task.Name, mRow == 0, mRow == rr - 1, true, false);
                }
                if (bss != null)
                {
                    SetDrawStartFinish(ra, out double rs, out double rf, ra.Start.Date, ra.resumeDate, mSize.Width, mView);
                    // rf <= 0, as for a resume date at or before the file's earliest start, skips
                    // the bar.
                    if (rf > 0)
                        DrawShape.ScreenTeamPlanner.Bar(g, bss.Fill_Color, bss.Border_Color, (int)rs, (int)rf, mOffset, (int)mSize.Height, mSize.Width, ra.Task.Name, mRow == 0, mRow == rr - 1, true, false);
                }
                if (bs != null)
                {
                    SetDrawStartFinish(ra, out double rs, out double rf, ra.Start.Date, ra.Finish.Date, mSize.Width, mView);
                    DrawShape.ScreenTeamPlanner.Bar(g, bs.Fill_Color, bs.Border_Color, (int)rs, (int)rf, mOffset, (int)mSize.Height, mSize.Width, ra.Task.Name, mRow == 0, mRow == rr - 1, false, true);
                }
            }
        }
    }

    public class DrawDrawing
    {
        /// <summary>
        /// Возвращает перо для рисования фигур 
        /// </summary>
        public static System.Drawing.Pen GetPen(Drawing drawing)
        {
            System.Drawing.Color color = EltaVo.DrawShape.ScreenGantt.GetColor(drawing.Line_Color);
            return new System.Drawing.Pen(color, (float)drawing.Line_Line);
        }
        /// <summary>
        /// Возвращает кисть для рисования фигур 
        /// </summary>
        public static System.Drawing.Drawing2D.HatchBrush GetBrush(Drawing drawing)
        {
            System.Drawing.Color color = EltaVo.DrawShape.ScreenGantt.GetColor(drawing.Fill_Color);
            // The background is transparent, so only the hatch pattern in the fill color is
            // painted.
            System.Drawing.Color color2 = System.Drawing.Color.Transparent;
            return DrawShape.ScreenGantt.GetHatchBrush(drawing.Fill_Pattern, ref color, ref color2);
        }
        /// <summary>
        /// Рисует Фигуру MPPDrawing
        /// </summary> 
        /// <param name="TopLeftOffset">Значения смещения фигур на план-графике</param>
        /// <param name="Zoom">Размеры логических единиц для заданного масштаба</param>
        public static void Draw(Drawing drawing, Graphics g, System.Drawing.Point TopLeftOffset, System.Drawing.Point Zoom)
        {
            // Sizes scale by Zoom / 100 on each axis; for example, SizeWidth 200 at Zoom.X 50
            // gives 100. The points array has one slot per stored coordinate, so lines, arrows and
            // rectangles need at least two coordinates and ovals at least one. Unknown types draw
            // nothing.
            System.Drawing.Pen pen = DrawDrawing.GetPen(drawing);
            System.Drawing.Drawing2D.HatchBrush brush = DrawDrawing.GetBrush(drawing);
            System.Drawing.Point[] points = new System.Drawing.Point[drawing.Coordinates.Count];
            switch (drawing.Type)
            {
                case (int)Drawing.ShapeTypes.kLine:
                    points[0].X = TopLeftOffset.X;
                    points[0].Y = TopLeftOffset.Y;
                    points[1].X = TopLeftOffset.X + (int)((double)drawing.SizeWidth * (double)Zoom.X / 100);
                    points[1].Y = TopLeftOffset.Y + (int)((double)drawing.SizeHeight * (double)Zoom.Y / 100);
                    g.DrawLine(pen, points[0], points[1]);
                    break;
                case (int)Drawing.ShapeTypes.kArrow:
                    points[0].X = TopLeftOffset.X;
                    points[0].Y = TopLeftOffset.Y;
                    points[1].X = TopLeftOffset.X + (int)((double)drawing.SizeWidth * (double)Zoom.X / 100);
                    points[1].Y = TopLeftOffset.Y + (int)((double)drawing.SizeHeight * (double)Zoom.Y / 100);
                    g.DrawLine(pen, points[0], points[1]);
                    // Slope of the scaled line; a vertical line would divide by zero, so num is 0
                    // there and the direction is fixed below.
                    float num;
                    if (points[0].X == points[1].X)
                        num = 0;
                    else
                        num = (float)(points[1].Y - points[0].Y) / (float)(points[1].X - points[0].X);
                    // (dx, dy) is the unit vector along the line, normalized from (1, num).
                    float dx = (float)(1 / Math.Sqrt(1 + num * num));
                    float dy = (float)(num / Math.Sqrt(1 + num * num));
                    if (points[1].X == points[0].X)
                    {
                        dx = 0;
                        // For a vertical line the direction comes from the Y order of the first
                        // two stored coordinates, not from the scaled points.
                        dy = ConvertMPP.Point(drawing.Coordinates[0]).Y < ConvertMPP.Point(drawing.Coordinates[1]).Y ? 1 : -1;
                    }
                    else
                        if (points[1].X < points[0].X)
                        {
                            dx = -dx;
                            dy = -dy;
                        }
                    // The arrowhead is an equilateral triangle around the end point, with each
                    // vertex 5 units away: the tip lies along (dx, dy) and the others are rotated
                    // by ±120° (cos -0.5, sin 0.866025). For a rightward line the offsets truncate
                    // to (5, 0), (-2, 4) and (-2, -4).
                    System.Drawing.Point[] polygon = new System.Drawing.Point[3];
                    polygon[0].X = (int)(5 * dx) + points[1].X;
                    polygon[0].Y = (int)(5 * dy) + points[1].Y;
                    polygon[1].X = (int)(-0.5 * dx * 5 - 0.866025 * dy * 5) + points[1].X;
                    polygon[1].Y = (int)(0.866025 * dx * 5 + (-0.5) * dy * 5) + points[1].Y;
                    polygon[2].X = (int)(-0.5 * dx * 5 - (-0.866025) * dy * 5) + points[1].X;
                    polygon[2].Y = (int)((-0.866025) * dx * 5 + (-0.5) * dy * 5) + points[1].Y;
                    // A cross hatch with both colors set to the line color gives a solid fill.
                    System.Drawing.Drawing2D.HatchBrush br = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Cross, DrawShape.ScreenGantt.GetColor(drawing.Line_Color), DrawShape.ScreenGantt.GetColor(drawing.Line_Color));
                    g.FillPolygon(br, polygon);
                    break;
                case (int)Drawing.ShapeTypes.kOval:
                    points[0].X = TopLeftOffset.X;
                    points[0].Y = TopLeftOffset.Y;
                    g.FillEllipse(brush, points[0].X, points[0].Y, (int)((double)drawing.SizeWidth * (double)Zoom.X / 100),
                        (int)((double)drawing.SizeHeight * (double)Zoom.Y / 100));
                    // The fill is always painted; the outline only when the line width is
                    // positive.
                    if (drawing.Line_Line > 0)
                        g.DrawEllipse(pen, points[0].X, points[0].Y, (int)((double)drawing.SizeWidth * (double)Zoom.X / 100),
                        (int)((double)drawing.SizeHeight * (double)Zoom.Y / 100));
                    break;
                case (int)Drawing.ShapeTypes.kRect:
                    points[0].X = TopLeftOffset.X;
                    points[0].Y = TopLeftOffset.Y;
                    points[1].X = TopLeftOffset.X + (int)((double)drawing.SizeWidth * (double)Zoom.X / 100);
                    points[1].Y = TopLeftOffset.Y + (int)((double)drawing.SizeHeight * (double)Zoom.Y / 100);
                    g.FillRectangle(brush, points[0].X, points[0].Y, points[1].X - points[0].X, points[1].Y - points[0].Y);
                    if (drawing.Line_Line > 0)
                        g.DrawRectangle(pen, points[0].X, points[0].Y, points[1].X - points[0].X, points[1].Y - points[0].Y);
                    break;
                case (int)Drawing.ShapeTypes.kPolygon:
                    for (int i = 0; i < drawing.Coordinates.Count; i++)
                    {
                        // Polygon scaling uses integer arithmetic and truncates; for example, X 33
                        // at Zoom.X 50 gives 16.
                        points[i].X = TopLeftOffset.X + ConvertMPP.Point(drawing.Coordinates[i]).X * Zoom.X / 100;
                        points[i].Y = TopLeftOffset.Y + ConvertMPP.Point(drawing.Coordinates[i]).Y * Zoom.Y / 100;
                    }
                    g.FillPolygon(brush, points);
                    // The outline needs a positive width and more than two points; the fill is
                    // painted regardless.
                    if ((drawing.Line_Line > 0) && (points.Length > 2))
                        g.DrawPolygon(pen, points);
                    break;
                case (int)Drawing.ShapeTypes.kArc:
                    // The arc's bounding box is twice its size, so the quarter pie fills exactly
                    // SizeWidth by SizeHeight; orientation picks the quadrant and moves the box
                    // back by the scaled size.
                    points = new System.Drawing.Point[2];
                    points[1].X = (int)((double)drawing.SizeWidth * 2 * (double)Zoom.X / 100);
                    points[1].Y = (int)((double)drawing.SizeHeight * 2 * (double)Zoom.Y / 100);
                    // Every orientation places the quarter pie in the same SizeWidth by SizeHeight
                    // rectangle at TopLeftOffset. Only the corner holding the circle's center
                    // changes: top-right for 0, bottom-right for 1, bottom-left for 2 and top-left
                    // for 3. Other values draw nothing, and DrawArc outlines only the curve, not
                    // the radii.
                    switch (drawing.Orientation)
                    {
                        case 0:
                            points[0].X = TopLeftOffset.X;
                            points[0].Y = TopLeftOffset.Y - (int)((double)drawing.SizeHeight * (double)Zoom.Y / 100);
                            g.FillPie(brush, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 90, 90);
                            if (drawing.Line_Line > 0)
                                g.DrawArc(pen, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 90, 90);
                            break;
                        case 1:
                            points[0].X = TopLeftOffset.X;
                            points[0].Y = TopLeftOffset.Y;
                            g.FillPie(brush, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 180, 90);
                            if (drawing.Line_Line > 0)
                                g.DrawArc(pen, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 180, 90);
                            break;
                        case 2:
                            points[0].X = TopLeftOffset.X - (int)((double)drawing.SizeWidth * (double)Zoom.X / 100);
                            points[0].Y = TopLeftOffset.Y;
                            g.FillPie(brush, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 270, 90);
                            if (drawing.Line_Line > 0)
                                g.DrawArc(pen, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 270, 90);
                            break;
                        case 3:
                            points[0].X = TopLeftOffset.X - (int)((double)drawing.SizeWidth * (double)Zoom.X / 100);
                            points[0].Y = TopLeftOffset.Y - (int)((double)drawing.SizeHeight * (double)Zoom.Y / 100);
                            g.FillPie(brush, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 0, 90);
                            if (drawing.Line_Line > 0)
                                g.DrawArc(pen, new Rectangle(points[0].X, points[0].Y, points[1].X, points[1].Y), 0, 90);
                            break;
                    }
                    break;
                case (int)Drawing.ShapeTypes.kText:
                    // The text box is filled and optionally outlined, then the text is
                    // word-wrapped inside it in black Arial 8 with no padding, so the text size
                    // does not follow the zoom.
                    Rectangle pRect = new Rectangle(TopLeftOffset.X, TopLeftOffset.Y, (int)(drawing.SizeWidth * Zoom.X / 100d),
                        (int)(drawing.SizeHeight * Zoom.Y / 100d));
                    g.FillRectangle(brush, pRect);
                    if (drawing.Line_Line > 0)
                        g.DrawRectangle(pen, pRect);
                    TextFormatFlags flags = TextFormatFlags.Default;
                    flags |= TextFormatFlags.WordBreak;
                    flags |= TextFormatFlags.NoPadding;
                    TextRenderer.DrawText(g, drawing.Text, new System.Drawing.Font("Arial", 8), pRect, Color.Black, flags);
                    break;
            }
        }
    }
}
