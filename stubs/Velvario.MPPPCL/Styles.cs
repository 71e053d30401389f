// Part of the stand-in for the maker's library (Velvario.MPPPCL): bar styles, drawings, colours, fonts, indicators, progress lines.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Velvario.MPPPCL.Mpp
{
    // Numbers in bar styles and drawings are Microsoft Project's public constants; the names
    // below (BarMiddleShapes, BarEndShapes, BarEndTypes, FillPatterns, ProjectColors) are what a
    // template may write instead of the number (StyleNames.Parse).

    /// <summary>Middle shape of a Gantt bar (PjBarShape).</summary>
    internal enum BarMiddleShapes
    {
        None = 0, Rectangle = 1, RectangleTop = 2, RectangleMiddle = 3, RectangleBottom = 4,
        LineTop = 5, LineMiddle = 6, LineBottom = 7,
    }

    /// <summary>Start or end shape of a Gantt bar, also progress-line points (PjBarEndShape).</summary>
    internal enum BarEndShapes
    {
        None = 0, HouseUp = 1, HouseDown = 2, Diamond = 3, TriangleUp = 4, TriangleDown = 5,
        TriangleRight = 6, TriangleLeft = 7, ArrowUp = 8, CaretDownTop = 9, CaretUpBottom = 10,
        Line = 11, Square = 12, CircleDiamond = 13, ArrowDown = 14, CircleTriangleUp = 15,
        CircleTriangleDown = 16, CircleArrowUp = 17, CircleArrowDown = 18, Circle = 19, Star = 20,
        LeftBracket = 21, RightBracket = 22, LeftFade = 23, RightFade = 24,
    }

    /// <summary>How a start or end shape is painted (PjBarType).</summary>
    internal enum BarEndTypes { Solid = 0, Framed = 1, Dashed = 2 }

    /// <summary>Fill pattern of a bar middle, a drawing or a background (PjFillPattern).</summary>
    internal enum FillPatterns
    {
        Hollow = 0, Solid = 1, LightFill = 2, MediumFill = 3, DarkFill = 4, DiagonalLeft = 5,
        DiagonalRight = 6, DiagonalCross = 7, LineVertical = 8, LineHorizontal = 9, LineCross = 10,
    }

    /// <summary>The standard colours by index (PjColor); 16 is automatic.</summary>
    internal enum ProjectColors
    {
        Automatic = 0, Black = 1, Red = 2, Yellow = 3, Lime = 4, Aqua = 5, Blue = 6, Fuchsia = 7,
        White = 8, Maroon = 9, Green = 10, Olive = 11, Navy = 12, Purple = 13, Teal = 14, Gray = 15,
        Silver = 16,
    }

    /// <summary>Reads a style number written as a number or as one of the names above.</summary>
    internal static class StyleNames
    {
        /// <summary>The value of <paramref name="text"/>: an integer, or a name of <typeparamref name="T"/> (any case); fallback when neither.</summary>
        internal static int Parse<T>(string text, int fallback) where T : struct
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return fallback;
            }
            int number;
            if (int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            T value;
            if (Enum.TryParse(text.Trim(), true, out value))
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            return fallback;
        }
    }

    /// <summary>
    /// A bar style of the Gantt chart. Style_ShowForTasks / Style_HideForTasks are the task kinds
    /// it applies to (flags, see Task.CheckStyleGantt); Style_From / Style_To the fields (ids) the
    /// bar runs between; Style_Row the bar row (0 = the first); Bar_Type the kind of bar (2 = split); the shapes,
    /// types, patterns and colours as above (Color_RGB != 0: the colours are RGB values); Bar_Left
    /// .. Bar_Inside the fields (ids, 65535 = none) shown as text around the bar.
    /// </summary>
    public class BarStyleGanttChart : BarStyleGanttChartEx
    {
        public int Style_ShowForTasks { get; set; }
        public long Style_HideForTasks { get; set; }
        public int Style_From { get; set; }
        public int Style_To { get; set; }
        public int Style_Row { get; set; }
    }

    /// <summary>A bar style of one task (Format.BarStyles): replaces the view's style with the same Bar_Type.</summary>
    public class BarStyleGanttChartEx
    {
        public int Bar_Type { get; set; }
        public int Start_Shape { get; set; }
        public int Start_Type { get; set; }
        public int Start_Color { get; set; }
        public int Middle_Shape { get; set; }
        public int Middle_Pattern { get; set; }
        public int Middle_Color { get; set; }
        public int End_Shape { get; set; }
        public int End_Type { get; set; }
        public int End_Color { get; set; }
        public int Color_RGB { get; set; }
        public int Bar_Left { get; set; }
        public int Bar_Right { get; set; }
        public int Bar_Top { get; set; }
        public int Bar_Bottom { get; set; }
        public int Bar_Inside { get; set; }
    }

    /// <summary>A bar style of the team planner: kind of bar (see CheckStyleTeamPlanner) and ARGB colours.</summary>
    public class BarStyleTeamPlanner
    {
        public int Bar_Type { get; set; }
        public int Fill_Color { get; set; }
        public int Border_Color { get; set; }
    }

    /// <summary>A team-planner style made on the fly from a fill and a border colour (ARGB).</summary>
    public class BarStyleTeamPlannerEx : BarStyleTeamPlanner
    {
        public BarStyleTeamPlannerEx(int fillColor, int borderColor)
        {
            Fill_Color = fillColor;
            Border_Color = borderColor;
        }
    }

    /// <summary>The look of a timeline bar: back colour and text colour (ARGB) and the text style (may be null).</summary>
    public class BarStyleTimeline
    {
        public BarStyleTimeline(int backColor, int color, TextStyleEx textStyle)
        {
            BackColor = backColor;
            Color = color;
            TextStyle = textStyle;
        }

        public int BackColor { get; private set; }
        public int Color { get; private set; }
        public TextStyleEx TextStyle { get; private set; }
    }

    /// <summary>
    /// A drawing object of the Gantt chart (line, arrow, oval, rectangle, polygon, arc, text box):
    /// size, polygon points (MPPPoint), line colour and width, fill colour and pattern, arc
    /// orientation (0..3) and text.
    /// </summary>
    public class Drawing
    {
        public Drawing()
        {
            Coordinates = new global::Velvario.MPPPCL.Support.Collections.ArrayList();
            Text = string.Empty;
        }

        public int Type { get; set; }
        public double SizeWidth { get; set; }
        public double SizeHeight { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Coordinates { get; set; }
        public int Line_Color { get; set; }
        public int Line_Line { get; set; }
        public int Fill_Color { get; set; }
        public int Fill_Pattern { get; set; }
        public int Orientation { get; set; }
        public string Text { get; set; }

        public enum ShapeTypes { kLine, kArrow, kOval, kRect, kPolygon, kArc, kText }
    }

    public class MPPPoint
    {
        public MPPPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>Font style flags, the same values as System.Drawing.FontStyle.</summary>
    [Flags]
    public enum MPPFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8,
    }

    /// <summary>A font: family name, size in points, style.</summary>
    public class MPPFont
    {
        public MPPFont(string name, float size, MPPFontStyle style)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public string Name { get; set; }
        public float Size { get; set; }
        public MPPFontStyle Style { get; set; }
    }

    /// <summary>A colour as an ARGB value.</summary>
    public class MPPColor
    {
        readonly int argb;

        MPPColor(int argb)
        {
            this.argb = argb;
        }

        public static MPPColor FromArgb(int argb)
        {
            return new MPPColor(argb);
        }

        public int ToArgb()
        {
            return argb;
        }
    }

    /// <summary>The standard colours of Microsoft Project by index (PjColor).</summary>
    public class MPPColors
    {
        // The site's order (TimescaleUtils.ColorItems): 0 automatic, drawn as silver like 16.
        static readonly Color[] Table =
        {
            System.Drawing.Color.Silver, System.Drawing.Color.Black, System.Drawing.Color.Red,
            System.Drawing.Color.Yellow, System.Drawing.Color.Lime, System.Drawing.Color.Aqua,
            System.Drawing.Color.Blue, System.Drawing.Color.Fuchsia, System.Drawing.Color.White,
            System.Drawing.Color.Maroon, System.Drawing.Color.Green, System.Drawing.Color.Olive,
            System.Drawing.Color.Navy, System.Drawing.Color.Purple, System.Drawing.Color.Teal,
            System.Drawing.Color.Gray, System.Drawing.Color.Silver,
        };

        /// <summary>
        /// With <paramref name="rgb"/> the value is an (A)RGB colour (a zero alpha byte counts as
        /// opaque); otherwise an index 0..16 of the standard colours in the order of
        /// <see cref="ProjectColors"/>; any other index is black.
        /// </summary>
        public static MPPColor GetColor(int color, bool rgb)
        {
            if (rgb)
            {
                return MPPColor.FromArgb((color & unchecked((int)0xFF000000)) == 0 ? color | unchecked((int)0xFF000000) : color);
            }
            if (color >= 0 && color < Table.Length)
            {
                return MPPColor.FromArgb(Table[color].ToArgb());
            }
            return MPPColor.FromArgb(System.Drawing.Color.Black.ToArgb());
        }
    }

    /// <summary>A background: fore and back colour and a fill pattern (PjFillPattern).</summary>
    public class MPPBackground
    {
        public MPPColor ForeColor { get; set; }
        public MPPColor BackColor { get; set; }
        public int Pattern { get; set; }
    }

    /// <summary>The test of a graphical-indicator criterion (Project's Graphical Indicators dialog).</summary>
    internal enum IndicatorTest
    {
        Equals, NotEquals, GreaterThan, GreaterOrEqual, LessThan, LessOrEqual,
        Within, NotWithin, Contains, NotContains, ContainsExactly,
    }

    /// <summary>One criterion: the test, its value(s) (text as typed; Within uses Value and Value2) and the image it shows.</summary>
    internal class IndicatorCriterion
    {
        internal IndicatorTest Test;
        internal string Value;
        internal string Value2;
        internal int ImageId;
    }

    /// <summary>
    /// The graphical indicators of a custom field: for the field (FieldId, a field id of the task
    /// table) an ordered list of criteria for normal rows, and optionally for summary rows and the
    /// project summary row (when those lists are empty the one before applies). The first
    /// criterion the task's value meets gives the image: an index of the indicator images
    /// (GraphicalIndicatorsImages); 0 when none is met.
    /// </summary>
    public class GraphicalIndicators
    {
        internal int FieldId;
        internal readonly List<IndicatorCriterion> Criteria = new List<IndicatorCriterion>();
        internal readonly List<IndicatorCriterion> SummaryCriteria = new List<IndicatorCriterion>();
        internal readonly List<IndicatorCriterion> ProjectSummaryCriteria = new List<IndicatorCriterion>();

        public int GetImageID(Task task)
        {
            if (task == null || task.IsNull)
            {
                return 0;
            }
            List<IndicatorCriterion> criteria = Criteria;
            bool summary = task.Summary != null && task.Summary.Bool;
            if (summary && SummaryCriteria.Count > 0)
            {
                criteria = SummaryCriteria;
            }
            if (task.OutlineLevel == 0 && ProjectSummaryCriteria.Count > 0)
            {
                criteria = ProjectSummaryCriteria;
            }
            object value = FieldValue(task);
            foreach (IndicatorCriterion criterion in criteria)
            {
                if (Meets(value, criterion))
                {
                    return criterion.ImageId;
                }
            }
            return 0;
        }

        object FieldValue(Task task)
        {
            return MPPFields.GetValue(FieldId, task);
        }

        static bool Meets(object value, IndicatorCriterion criterion)
        {
            switch (criterion.Test)
            {
                case IndicatorTest.Contains:
                    return Text(value).IndexOf(criterion.Value ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case IndicatorTest.NotContains:
                    return Text(value).IndexOf(criterion.Value ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) < 0;
                case IndicatorTest.ContainsExactly:
                    return Text(value).IndexOf(criterion.Value ?? string.Empty, StringComparison.Ordinal) >= 0;
                case IndicatorTest.Within:
                    return Compare(value, criterion.Value) >= 0 && Compare(value, criterion.Value2) <= 0;
                case IndicatorTest.NotWithin:
                    return Compare(value, criterion.Value) < 0 || Compare(value, criterion.Value2) > 0;
            }
            int order = Compare(value, criterion.Value);
            switch (criterion.Test)
            {
                case IndicatorTest.Equals: return order == 0;
                case IndicatorTest.NotEquals: return order != 0;
                case IndicatorTest.GreaterThan: return order > 0;
                case IndicatorTest.GreaterOrEqual: return order >= 0;
                case IndicatorTest.LessThan: return order < 0;
                default: return order <= 0;
            }
        }

        /// <summary>Orders a field value against a criterion value: as numbers, dates or yes/no when both are, else as text.</summary>
        static int Compare(object value, string test)
        {
            test = test ?? string.Empty;
            object plain = Plain(value);
            if (plain is bool)
            {
                bool wanted;
                if (TryBool(test, out wanted))
                {
                    return ((bool)plain).CompareTo(wanted);
                }
            }
            else if (plain is DateTime)
            {
                DateTime wanted;
                if (DateTime.TryParse(test, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out wanted) ||
                    DateTime.TryParse(test, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out wanted))
                {
                    return ((DateTime)plain).CompareTo(wanted);
                }
            }
            else if (plain is double)
            {
                double wanted;
                if (TryNumber(test, out wanted))
                {
                    return ((double)plain).CompareTo(wanted);
                }
            }
            return string.Compare(Text(value), test.Trim(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>A field value as bool, DateTime, double or string.</summary>
        static object Plain(object value)
        {
            if (value == null) return string.Empty;
            if (value is MPPBool) return ((MPPBool)value).Bool;
            if (value is MPPDate) return ((MPPDate)value).Date;
            if (value is MPPNumber) return Convert.ToDouble(((MPPNumber)value).Number, CultureInfo.InvariantCulture);
            if (value is MPPCost) return Convert.ToDouble(((MPPCost)value).Cost, CultureInfo.InvariantCulture);
            if (value is MPPPercent) return Convert.ToDouble(((MPPPercent)value).Percent, CultureInfo.InvariantCulture);
            if (value is MPPDuration) return Convert.ToDouble(((MPPDuration)value).Duration, CultureInfo.InvariantCulture);
            if (value is MPPWork) return Convert.ToDouble(((MPPWork)value).Work, CultureInfo.InvariantCulture);
            if (value is bool || value is DateTime) return value;
            if (value is string)
            {
                double number;
                return TryNumber((string)value, out number) ? (object)number : value;
            }
            if (value is IConvertible)
            {
                try
                {
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        static string Text(object value)
        {
            object plain = Plain(value);
            return plain is string ? (string)plain : Convert.ToString(plain, CultureInfo.CurrentCulture);
        }

        static bool TryNumber(string text, out double number)
        {
            text = (text ?? string.Empty).Trim().TrimEnd('%');
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number) ||
                double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number);
        }

        static bool TryBool(string text, out bool value)
        {
            string t = text.Trim();
            if (t.Equals("yes", StringComparison.OrdinalIgnoreCase) || t.Equals("true", StringComparison.OrdinalIgnoreCase) || t == "1")
            {
                value = true;
                return true;
            }
            if (t.Equals("no", StringComparison.OrdinalIgnoreCase) || t.Equals("false", StringComparison.OrdinalIgnoreCase) || t == "0")
            {
                value = false;
                return true;
            }
            value = false;
            return false;
        }
    }

    /// <summary>
    /// One progress line: its status date (Data), x position in pixels (Left), label text
    /// (Title), whether it is the line at the current/status date or a selected date, and whether
    /// it is shown.
    /// </summary>
    public class ProgressLineDataItem
    {
        public DateTime Data { get; set; }
        public int Left { get; set; }
        public string Title { get; set; }
        public ProgressLineType Type { get; set; }
        public bool Visible { get; set; }

        public enum ProgressLineType { Current, Selected }
    }

    /// <summary>How progress lines are drawn: pens and point shapes for the current line and for all other lines.</summary>
    public class ProgressLinesLineStyle
    {
        public ProgressLinesLineStyle()
        {
            LineTypeCurrent = (int)LinePointShapeEnum.cSolidLine;
            LineColorCurrent = (int)ProjectColors.Red;
            LinePointShapeCurrent = (int)BarEndShapes.Circle;
            LinePointColorCurrent = (int)ProjectColors.Red;
            LineTypeAllOther = (int)LinePointShapeEnum.cSolidLine;
            LineColorAllOther = (int)ProjectColors.Blue;
            LinePointShapeAllOther = (int)BarEndShapes.None;
            LinePointColorAllOther = (int)ProjectColors.Blue;
        }

        /// <summary>True: the colours are RGB values; false: standard colour indexes (MPPColors).</summary>
        public bool ColorRGB { get; set; }

        /// <summary>Line type of the current line (LinePointShapeEnum).</summary>
        public int LineTypeCurrent { get; set; }
        public int LineColorCurrent { get; set; }
        public int LinePointShapeCurrent { get; set; }
        public int LinePointColorCurrent { get; set; }
        /// <summary>Line type of all other lines (LinePointShapeEnum).</summary>
        public int LineTypeAllOther { get; set; }
        public int LineColorAllOther { get; set; }
        public int LinePointShapeAllOther { get; set; }
        public int LinePointColorAllOther { get; set; }

        /// <summary>A progress-line colour: RGB or a standard colour index (see MPPColors.GetColor).</summary>
        public static MPPColor GetColor(int color, bool rgb)
        {
            return MPPColors.GetColor(color, rgb);
        }

        public enum LinePointShapeEnum { cNone, cSolidLine, cDashLine1, cDashLine2, cDashLine3, cDashLine4 }
    }

    /// <summary>Whether progress lines are measured against the actual plan or the baseline (TSB).</summary>
    public class ProgressLinesRelationTo
    {
        public ValueEnum Value { get; set; }

        public enum ValueEnum { Actual, TSB }
    }

    /// <summary>The shape of the progress lines.</summary>
    public class ProgressLinesType
    {
        public TypeEnum Type { get; set; }

        public enum TypeEnum { cAtAnyDate, cAtADate, cBetweenDates, cBetweenDatesWithDropLines }
    }

    /// <summary>Whether the dates of progress lines are written, and in which font.</summary>
    public class Anon_ProgressLines_ProgressLinesDateDisplay
    {
        public Anon_ProgressLines_ProgressLinesDateDisplay()
        {
            Label = new MPPFont("Arial", 8f, MPPFontStyle.Regular);
        }

        public bool Show { get; set; }
        public MPPFont Label { get; set; }
    }

    /// <summary>The progress lines of a view: their dates (SortedList date -> ProgressLineDataItem) and how they are drawn.</summary>
    public class ProgressLines
    {
        public ProgressLines()
        {
            ProgressLineDates = new global::Velvario.MPPPCL.Support.Collections.SortedList();
            ProgressLinesDateDisplay = new Anon_ProgressLines_ProgressLinesDateDisplay();
            ProgressLinesLineStyle = new ProgressLinesLineStyle();
            ProgressLinesRelationTo = new ProgressLinesRelationTo();
            ProgressLinesType = new ProgressLinesType();
        }

        public global::Velvario.MPPPCL.Support.Collections.SortedList ProgressLineDates { get; set; }
        public Anon_ProgressLines_ProgressLinesDateDisplay ProgressLinesDateDisplay { get; set; }
        public ProgressLinesLineStyle ProgressLinesLineStyle { get; set; }
        public ProgressLinesRelationTo ProgressLinesRelationTo { get; set; }
        public ProgressLinesType ProgressLinesType { get; set; }

        /// <summary>
        /// Adds (or replaces) the line of a date, shown, titled with the date in the file's default
        /// date format, at x = (date - origin) in days * pixelsPerDay.
        /// </summary>
        internal ProgressLineDataItem Add(DateTime date, ProgressLineDataItem.ProgressLineType type, MPPFile file,
            DateTime origin, double pixelsPerDay)
        {
            var item = new ProgressLineDataItem
            {
                Data = date,
                Type = type,
                Visible = true,
                Left = (int)Math.Round((date - origin).TotalDays * pixelsPerDay),
                Title = file != null && file.OptionsViewDate != null
                    ? file.OptionsViewDate.GetDefaultDate(date, file)
                    : date.ToString("d", CultureInfo.InvariantCulture),
            };
            ProgressLineDates[date] = item;
            return item;
        }
    }

    // Page setup of a view (header/footer of printed pages); the code only names the types.
    public class MPPPageSetup
    {
    }

    public class MPPPageSetupHeader
    {
    }

    public class MPPPageSetupFooter
    {
    }
}
