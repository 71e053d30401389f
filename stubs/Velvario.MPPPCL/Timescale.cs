// Part of the stand-in for the maker's library (Velvario.MPPPCL): timescales, tier units and labels, date formats.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// The site's timescale drawing (GanttUnit, DrawHeader, DrawBackground) steps dates and labels tiers with the arithmetic below.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Velvario.Web")]

namespace Velvario.MPPPCL.Mpp
{
    /// <summary>
    /// Unit of a timescale tier, ordered from fine to coarse (the zoom code steps by -1/+1 and the
    /// timescale dialog lists Hours..Years as value - 1). The other spellings the code uses are
    /// the same units under another name. HALF_DAYS and TWO_WEEKS are extra units of the zoom
    /// dialog and sort after Years.
    /// </summary>
    public enum UnitsTypes
    {
        Minutes = 0,
        Hours = 1,
        Days = 2,
        Weeks = 3,
        ThirdOfMonth = 4,
        Months = 5,
        Quarters = 6,
        Half_Years = 7,
        Years = 8,
        HALF_DAYS = 9,
        TWO_WEEKS = 10,

        Minute = Minutes,
        MINUTES = Minutes,
        None = Minutes,
        Hour = Hours,
        HOURS = Hours,
        Day = Days,
        DAYS = Days,
        Week = Weeks,
        WEEKS = Weeks,
        OneWeek = Weeks,
        Month = Months,
        MONTHS = Months,
        Quarter = Quarters,
        QUARTERS = Quarters,
        ThreeMonth = Quarters,
        HalfYear = Half_Years,
        HALF_YEARS = Half_Years,
        Year = Years,
    }

    /// <summary>Tier units under the names some callers compare tier units with (same values).</summary>
    public static class TimescaleUnits
    {
        public const UnitsTypes Hours = UnitsTypes.Hours;
        public const UnitsTypes Days = UnitsTypes.Days;
    }

    /// <summary>Tier units under the names some callers compare tier units with (same values).</summary>
    public static class TimeUnit
    {
        public const UnitsTypes Minute = UnitsTypes.Minutes;
        public const UnitsTypes Hour = UnitsTypes.Hours;
        public const UnitsTypes Day = UnitsTypes.Days;
        public const UnitsTypes Days = UnitsTypes.Days;
        public const UnitsTypes Week = UnitsTypes.Weeks;
        public const UnitsTypes Month = UnitsTypes.Months;
        public const UnitsTypes Year = UnitsTypes.Years;
    }

    /// <summary>One tier of a timescale: its unit, how many units one label spans, and the label format.</summary>
    public class TimescaleTier
    {
        public TimescaleTier()
            : this(UnitsTypes.Days, 1, MPPDatePattern.DefaultLabel(1, UnitsTypes.Days))
        {
        }

        internal TimescaleTier(UnitsTypes units, int count, int label)
        {
            Units = units;
            Count = count;
            Label = label;
        }

        public UnitsTypes Units { get; set; }

        /// <summary>Number of units one label spans (1 or more).</summary>
        public int Count { get; set; }

        /// <summary>Label format: a Microsoft Project PjDateLabel value (e.g. 20 = M, T, W).</summary>
        public int Label { get; set; }

        internal TimescaleTier Clone()
        {
            return new TimescaleTier(Units, Count, Label);
        }

        /// <summary>Nominal length of one label in days (unit length times count).</summary>
        internal double SpanDays
        {
            get { return TimescaleMath.NominalDays(Units) * Math.Max(1, Count); }
        }
    }

    /// <summary>
    /// The timescale of a view: three tiers (top, middle, bottom), how many are shown (1 = middle,
    /// 2 = middle and bottom, 3 = all), the zoom size in percent, week start (0 = Sunday) and the
    /// first month of the (fiscal) year (1 = January).
    /// </summary>
    public class Timescale
    {
        /// <summary>Height in pixels of one header row.</summary>
        internal const int RowHeight = 14;

        public Timescale()
        {
            TopTier = new TimescaleTier(UnitsTypes.Months, 1, MPPDatePattern.DefaultLabel(3, UnitsTypes.Months));
            MiddleTier = new TimescaleTier(UnitsTypes.Weeks, 1, MPPDatePattern.DefaultLabel(2, UnitsTypes.Weeks));
            BottomTier = new TimescaleTier(UnitsTypes.Days, 1, MPPDatePattern.DefaultLabel(1, UnitsTypes.Days));
            Show = 2;
            HeightRows = 2;
            Size = 100;
            WeekStart = 0;
            BottomYearStartMonth = 1;
        }

        public TimescaleTier TopTier { get; set; }
        public TimescaleTier MiddleTier { get; set; }
        public TimescaleTier BottomTier { get; set; }

        /// <summary>Number of tiers shown: 1 (middle), 2 (middle, bottom) or 3 (top, middle, bottom).</summary>
        public int Show { get; set; }

        /// <summary>Number of header rows.</summary>
        public int HeightRows { get; set; }

        /// <summary>Height of the header in pixels: 2 + 14 per row, as the grid draws its column headers.</summary>
        public int Height
        {
            get { return 2 + Math.Max(1, HeightRows) * RowHeight; }
        }

        /// <summary>Zoom of the bottom tier's columns in percent (25..1000).</summary>
        public int Size { get; set; }

        /// <summary>First day of the week, 0 = Sunday .. 6 = Saturday.</summary>
        public int WeekStart { get; set; }

        /// <summary>First month of the year for years, half years and quarters, 1 = January.</summary>
        public int BottomYearStartMonth { get; set; }

        /// <summary>Copies this timescale into <paramref name="target"/> (tiers are copied, not shared).</summary>
        public void Copy(Timescale target)
        {
            if (target == null)
            {
                return;
            }
            target.TopTier = TopTier == null ? null : TopTier.Clone();
            target.MiddleTier = MiddleTier == null ? null : MiddleTier.Clone();
            target.BottomTier = BottomTier == null ? null : BottomTier.Clone();
            target.Show = Show;
            target.HeightRows = HeightRows;
            target.Size = Size;
            target.WeekStart = WeekStart;
            target.BottomYearStartMonth = BottomYearStartMonth;
        }

        /// <summary>
        /// Puts the timescale into a usable state: missing tiers get the defaults, unknown units and
        /// counts below 1 are replaced, Show/Size/WeekStart/year start are brought into range, an
        /// upper tier shorter than the tier below it takes that tier's unit and count, and a label
        /// that does not belong to its tier's unit is reset to the unit's default label.
        /// </summary>
        public void Repair()
        {
            var defaults = new Timescale();
            if (TopTier == null) TopTier = defaults.TopTier;
            if (MiddleTier == null) MiddleTier = defaults.MiddleTier;
            if (BottomTier == null) BottomTier = defaults.BottomTier;

            RepairTier(BottomTier, defaults.BottomTier.Units);
            RepairTier(MiddleTier, defaults.MiddleTier.Units);
            RepairTier(TopTier, defaults.TopTier.Units);

            if (MiddleTier.SpanDays < BottomTier.SpanDays)
            {
                MiddleTier.Units = BottomTier.Units;
                MiddleTier.Count = BottomTier.Count;
            }
            if (TopTier.SpanDays < MiddleTier.SpanDays)
            {
                TopTier.Units = MiddleTier.Units;
                TopTier.Count = MiddleTier.Count;
            }

            RepairLabel(TopTier, 3);
            RepairLabel(MiddleTier, 2);
            RepairLabel(BottomTier, 1);

            if (Show < 1) Show = 1;
            if (Show > 3) Show = 3;
            if (HeightRows < 1) HeightRows = Show;
            if (Size <= 0) Size = 100;
            if (Size < 25) Size = 25;
            if (Size > 1000) Size = 1000;
            if (WeekStart < 0 || WeekStart > 6) WeekStart = 0;
            if (BottomYearStartMonth < 1 || BottomYearStartMonth > 12) BottomYearStartMonth = 1;
        }

        static void RepairTier(TimescaleTier tier, UnitsTypes defaultUnits)
        {
            if (!TimescaleMath.IsKnown(tier.Units))
            {
                tier.Units = defaultUnits;
            }
            if (tier.Count < 1)
            {
                tier.Count = 1;
            }
        }

        static void RepairLabel(TimescaleTier tier, int tierNumber)
        {
            if (!MPPDatePattern.IsLabelFor(tier.Label, tier.Units))
            {
                tier.Label = MPPDatePattern.DefaultLabel(tierNumber, tier.Units);
            }
        }

        /// <summary>The tiers shown, top first (Show 1 = middle; 2 = middle, bottom; 3 = all).</summary>
        internal TimescaleTier[] ShownTiers()
        {
            var bottom = BottomTier ?? new TimescaleTier();
            var middle = MiddleTier ?? bottom;
            var top = TopTier ?? middle;
            if (Show >= 3) return new[] { top, middle, bottom };
            if (Show == 2) return new[] { middle, bottom };
            return new[] { middle };
        }
    }

    /// <summary>Stepping and aligning dates by tier units.</summary>
    internal static class TimescaleMath
    {
        internal static bool IsKnown(UnitsTypes units)
        {
            return units >= UnitsTypes.Minutes && units <= UnitsTypes.TWO_WEEKS;
        }

        /// <summary>Length of one unit in days (months 30, quarters 91, half years 182, years 365).</summary>
        internal static double NominalDays(UnitsTypes units)
        {
            switch (units)
            {
                case UnitsTypes.Minutes: return 1.0 / 1440.0;
                case UnitsTypes.Hours: return 1.0 / 24.0;
                case UnitsTypes.HALF_DAYS: return 0.5;
                case UnitsTypes.Weeks: return 7;
                case UnitsTypes.TWO_WEEKS: return 14;
                case UnitsTypes.ThirdOfMonth: return 10;
                case UnitsTypes.Months: return 30;
                case UnitsTypes.Quarters: return 91;
                case UnitsTypes.Half_Years: return 182;
                case UnitsTypes.Years: return 365;
                default: return 1;
            }
        }

        /// <summary>Width in pixels of one bottom-tier label at 100 %.</summary>
        internal static int BaseWidth(UnitsTypes units)
        {
            switch (units)
            {
                case UnitsTypes.Minutes: return 20;
                case UnitsTypes.Hours: return 36;
                case UnitsTypes.HALF_DAYS: return 36;
                case UnitsTypes.Weeks: return 60;
                case UnitsTypes.TWO_WEEKS: return 60;
                case UnitsTypes.ThirdOfMonth: return 30;
                case UnitsTypes.Months: return 40;
                case UnitsTypes.Quarters: return 40;
                case UnitsTypes.Half_Years: return 40;
                case UnitsTypes.Years: return 40;
                default: return 24;
            }
        }

        /// <summary>Months in one unit for the month-based units, 0 for the others.</summary>
        static int MonthsIn(UnitsTypes units)
        {
            switch (units)
            {
                case UnitsTypes.Months: return 1;
                case UnitsTypes.Quarters: return 3;
                case UnitsTypes.Half_Years: return 6;
                case UnitsTypes.Years: return 12;
                default: return 0;
            }
        }

        /// <summary>Start of the unit that holds <paramref name="date"/>.</summary>
        internal static DateTime StartOf(DateTime date, UnitsTypes units, int weekStart, int yearStartMonth)
        {
            switch (units)
            {
                case UnitsTypes.Minutes:
                    return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                case UnitsTypes.Hours:
                    return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
                case UnitsTypes.HALF_DAYS:
                    return date.Date.AddHours(date.Hour < 12 ? 0 : 12);
                case UnitsTypes.Weeks:
                case UnitsTypes.TWO_WEEKS:
                    return date.Date.AddDays(-((7 + (int)date.DayOfWeek - weekStart % 7) % 7));
                case UnitsTypes.ThirdOfMonth:
                    return new DateTime(date.Year, date.Month, date.Day < 11 ? 1 : date.Day < 21 ? 11 : 21);
                case UnitsTypes.Months:
                case UnitsTypes.Quarters:
                case UnitsTypes.Half_Years:
                case UnitsTypes.Years:
                    int months = MonthsIn(units);
                    int sinceYearStart = (date.Month - YearStart(yearStartMonth) + 12) % 12;
                    return new DateTime(date.Year, date.Month, 1).AddMonths(-(sinceYearStart % months));
                default:
                    return date.Date;
            }
        }

        /// <summary>
        /// <paramref name="date"/> moved on by <paramref name="count"/> units. Thirds of months go
        /// from the start of the third that holds the date (days 1, 11 and 21).
        /// </summary>
        internal static DateTime Add(DateTime date, UnitsTypes units, int count)
        {
            switch (units)
            {
                case UnitsTypes.Minutes: return date.AddMinutes(count);
                case UnitsTypes.Hours: return date.AddHours(count);
                case UnitsTypes.HALF_DAYS: return date.AddHours(12.0 * count);
                case UnitsTypes.Weeks: return date.AddDays(7.0 * count);
                case UnitsTypes.TWO_WEEKS: return date.AddDays(14.0 * count);
                case UnitsTypes.ThirdOfMonth:
                    int index = ThirdIndex(date) + count;
                    int monthIndex = index / 3;
                    if (index % 3 < 0) monthIndex--;
                    int third = index - monthIndex * 3;
                    return new DateTime(1, 1, 1).AddMonths(monthIndex).AddDays(third * 10);
                case UnitsTypes.Months:
                case UnitsTypes.Quarters:
                case UnitsTypes.Half_Years:
                case UnitsTypes.Years:
                    return date.AddMonths(MonthsIn(units) * count);
                default:
                    return date.AddDays(count);
            }
        }

        /// <summary>Whole units from the unit holding <paramref name="from"/> to the unit holding <paramref name="to"/>.</summary>
        internal static int UnitsBetween(DateTime from, DateTime to, UnitsTypes units, int weekStart, int yearStartMonth)
        {
            DateTime a = StartOf(from, units, weekStart, yearStartMonth);
            DateTime b = StartOf(to, units, weekStart, yearStartMonth);
            int months = MonthsIn(units);
            if (months > 0)
            {
                return ((b.Year - a.Year) * 12 + b.Month - a.Month) / months;
            }
            if (units == UnitsTypes.ThirdOfMonth)
            {
                return ThirdIndex(b) - ThirdIndex(a);
            }
            return (int)Math.Round((b - a).TotalDays / NominalDays(units));
        }

        static int ThirdIndex(DateTime date)
        {
            return ((date.Year - 1) * 12 + date.Month - 1) * 3 + (date.Day < 11 ? 0 : date.Day < 21 ? 1 : 2);
        }

        internal static int YearStart(int yearStartMonth)
        {
            return yearStartMonth >= 1 && yearStartMonth <= 12 ? yearStartMonth : 1;
        }

        /// <summary>The unit whose labels a tier of <paramref name="units"/> uses.</summary>
        internal static UnitsTypes LabelFamily(UnitsTypes units)
        {
            if (units == UnitsTypes.HALF_DAYS) return UnitsTypes.Hours;
            if (units == UnitsTypes.TWO_WEEKS) return UnitsTypes.Weeks;
            return units;
        }
    }

    /// <summary>
    /// Timescale label formats. A label id is a Microsoft Project PjDateLabel value; this class
    /// knows the defaults per tier and unit and turns a date into label text.
    /// </summary>
    public class MPPDatePattern
    {
        /// <summary>The default label for a tier (3 top, 2 middle, 1 bottom) of the given unit.</summary>
        public int GetTimescaleDefaultID(int tier, UnitsTypes units)
        {
            return DefaultLabel(tier, units);
        }

        internal static int DefaultLabel(int tier, UnitsTypes units)
        {
            bool bottom = tier == 1;
            switch (TimescaleMath.LabelFamily(units))
            {
                case UnitsTypes.Minutes: return bottom ? 34 : 33;       // 0, 1, 2 / 8:00 AM
                case UnitsTypes.Hours: return bottom ? 31 : 28;         // 8AM / Mon Jan 28, 8 AM
                case UnitsTypes.Weeks: return bottom ? 15 : 13;         // Jan 27 / Jan 27, '02
                case UnitsTypes.ThirdOfMonth: return bottom ? 136 : 142; // 1, 11, 21 / Jan 1
                case UnitsTypes.Months: return bottom ? 10 : 7;         // Jan / January 2002
                case UnitsTypes.Quarters: return bottom ? 6 : 3;        // Q1 / Qtr 1, 2002
                case UnitsTypes.Half_Years: return bottom ? 127 : 126;  // H1 / H1 '02
                case UnitsTypes.Years: return 0;                        // 2002
                default: return bottom ? 20 : 23;                       // S, M, T / Mon Jan 28
            }
        }

        /// <summary>True when <paramref name="label"/> is a known label for tiers of <paramref name="units"/>.</summary>
        internal static bool IsLabelFor(int label, UnitsTypes units)
        {
            LabelFormat format;
            return Labels.TryGetValue(label, out format) && format.Family == TimescaleMath.LabelFamily(units);
        }

        /// <summary>
        /// Label text of the interval of a tier that starts at <paramref name="date"/>. An unknown
        /// label id, or one of another unit, gives the unit's default label (middle-tier style).
        /// Names of months and days come from <paramref name="names"/>; words of labels (Qtr, Half,
        /// Day...) from the language (keys kTimescale_Qtr etc., English when missing).
        /// </summary>
        internal static string FormatLabel(int label, DateTime date, UnitsTypes units, DateTimeFormatInfo names, Lang lang,
            DateTime projectStart, int weekStart, int yearStartMonth)
        {
            if (!IsLabelFor(label, units))
            {
                label = DefaultLabel(2, units);
            }
            LabelFormat format = Labels[label];
            switch (format.Kind)
            {
                case LabelKind.Pattern:
                    return date.ToString(format.Text, names);
                case LabelKind.DayLetter:
                    return names.GetDayName(date.DayOfWeek).Substring(0, 1);
                case LabelKind.DayTwoLetters:
                    return names.GetShortestDayName(date.DayOfWeek);
                case LabelKind.MonthLetter:
                    return names.GetMonthName(date.Month).Substring(0, 1);
                case LabelKind.DayOfYear:
                    return date.DayOfYear.ToString(names);
                case LabelKind.WeekNumber:
                    return names.Calendar.GetWeekOfYear(date, names.CalendarWeekRule, (DayOfWeek)(weekStart % 7)).ToString(names);
                case LabelKind.InYear:
                    int months = format.Family == UnitsTypes.Quarters ? 3 : 6;
                    int number = ((date.Month - TimescaleMath.YearStart(yearStartMonth) + 12) % 12) / months + 1;
                    return Fill(format.Text, number, date, lang, names);
                default:
                    int n = TimescaleMath.UnitsBetween(projectStart, date, format.Family, weekStart, yearStartMonth);
                    return Fill(format.Text, n >= 0 ? n + 1 : n, date, lang, names);
            }
        }

        /// <summary>Fills {n}, {yyyy}, {yy} and {Word} (a label word through the language) of a label template.</summary>
        static string Fill(string template, int number, DateTime date, Lang lang, DateTimeFormatInfo names)
        {
            var sb = new StringBuilder();
            int i = 0;
            while (i < template.Length)
            {
                int open = template.IndexOf('{', i);
                if (open < 0)
                {
                    sb.Append(template, i, template.Length - i);
                    break;
                }
                int close = template.IndexOf('}', open);
                sb.Append(template, i, open - i);
                string token = template.Substring(open + 1, close - open - 1);
                if (token == "n") sb.Append(number.ToString(names));
                else if (token == "yyyy") sb.Append(date.ToString("yyyy", names));
                else if (token == "yy") sb.Append(date.ToString("yy", names));
                else sb.Append(DateNames.Word(lang, token));
                i = close + 1;
            }
            return sb.ToString();
        }

        enum LabelKind { Pattern, DayLetter, DayTwoLetters, MonthLetter, DayOfYear, WeekNumber, InYear, FromStart }

        struct LabelFormat
        {
            public UnitsTypes Family;
            public LabelKind Kind;
            public string Text;
        }

        static readonly Dictionary<int, LabelFormat> Labels = BuildLabels();

        static Dictionary<int, LabelFormat> BuildLabels()
        {
            var t = new Dictionary<int, LabelFormat>();
            Action<int, UnitsTypes, LabelKind, string> add = (id, family, kind, text) =>
                t[id] = new LabelFormat { Family = family, Kind = kind, Text = text };
            const LabelKind P = LabelKind.Pattern;
            const LabelKind Q = LabelKind.InYear;
            const LabelKind S = LabelKind.FromStart;

            add(0, UnitsTypes.Years, P, "yyyy");
            add(1, UnitsTypes.Years, P, "\\'yy");
            add(75, UnitsTypes.Years, P, "yy");
            add(48, UnitsTypes.Years, S, "{Year} {n}");
            add(73, UnitsTypes.Years, S, "Y{n}");
            add(74, UnitsTypes.Years, S, "{n}");

            add(124, UnitsTypes.Half_Years, Q, "{Half} {n}, {yyyy}");
            add(125, UnitsTypes.Half_Years, Q, "{Half} {n}");
            add(126, UnitsTypes.Half_Years, Q, "H{n} '{yy}");
            add(127, UnitsTypes.Half_Years, Q, "H{n}");
            add(128, UnitsTypes.Half_Years, Q, "{n}");
            add(129, UnitsTypes.Half_Years, Q, "{n}H{yy}");
            add(130, UnitsTypes.Half_Years, S, "{Half} {n}");
            add(131, UnitsTypes.Half_Years, S, "H{n}");
            add(132, UnitsTypes.Half_Years, S, "{n}");

            add(3, UnitsTypes.Quarters, Q, "{Qtr} {n}, {yyyy}");
            add(4, UnitsTypes.Quarters, Q, "Q{n} '{yy}");
            add(5, UnitsTypes.Quarters, Q, "{Qtr} {n}");
            add(6, UnitsTypes.Quarters, Q, "Q{n}");
            add(51, UnitsTypes.Quarters, Q, "{n}Q{yy}");
            add(62, UnitsTypes.Quarters, Q, "{n}");
            add(46, UnitsTypes.Quarters, S, "{Quarter} {n}");
            add(65, UnitsTypes.Quarters, S, "Q{n}");
            add(66, UnitsTypes.Quarters, S, "{n}");

            add(7, UnitsTypes.Months, P, "MMMM yyyy");
            add(8, UnitsTypes.Months, P, "MMM \\'yy");
            add(9, UnitsTypes.Months, P, "MMMM");
            add(10, UnitsTypes.Months, P, "MMM");
            add(11, UnitsTypes.Months, LabelKind.MonthLetter, null);
            add(57, UnitsTypes.Months, P, "%M");
            add(85, UnitsTypes.Months, P, "M \\'yy");
            add(86, UnitsTypes.Months, P, "M/yy");
            add(44, UnitsTypes.Months, S, "{Month} {n}");
            add(60, UnitsTypes.Months, S, "M{n}");
            add(61, UnitsTypes.Months, S, "{n}");

            add(136, UnitsTypes.ThirdOfMonth, P, "%d");
            add(139, UnitsTypes.ThirdOfMonth, P, "M/d");
            add(142, UnitsTypes.ThirdOfMonth, P, "MMM d");
            add(144, UnitsTypes.ThirdOfMonth, P, "MMMM d");
            add(145, UnitsTypes.ThirdOfMonth, P, "M/d/yy");
            add(149, UnitsTypes.ThirdOfMonth, P, "MMMM d, yyyy");

            add(12, UnitsTypes.Weeks, P, "MMMM d, yyyy");
            add(13, UnitsTypes.Weeks, P, "MMM d, \\'yy");
            add(14, UnitsTypes.Weeks, P, "MMMM d");
            add(15, UnitsTypes.Weeks, P, "MMM d");
            add(16, UnitsTypes.Weeks, P, "M/d/yy");
            add(17, UnitsTypes.Weeks, P, "M/d");
            add(50, UnitsTypes.Weeks, LabelKind.WeekNumber, null);
            add(87, UnitsTypes.Weeks, P, "%d");
            add(88, UnitsTypes.Weeks, P, "ddd d");
            add(90, UnitsTypes.Weeks, P, "ddd M/d");
            add(93, UnitsTypes.Weeks, P, "ddd MMM d");
            add(100, UnitsTypes.Weeks, P, "ddd M/d/yy");
            add(42, UnitsTypes.Weeks, S, "{Week} {n}");
            add(69, UnitsTypes.Weeks, S, "W{n}");
            add(70, UnitsTypes.Weeks, S, "{n}");

            add(18, UnitsTypes.Days, P, "dddd");
            add(19, UnitsTypes.Days, P, "ddd");
            add(20, UnitsTypes.Days, LabelKind.DayLetter, null);
            add(119, UnitsTypes.Days, LabelKind.DayTwoLetters, null);
            add(21, UnitsTypes.Days, P, "%d");
            add(22, UnitsTypes.Days, P, "ddd MMMM d \\'yy");
            add(23, UnitsTypes.Days, P, "ddd MMM d");
            add(24, UnitsTypes.Days, P, "MMM d \\'yy");
            add(25, UnitsTypes.Days, P, "MMM d");
            add(26, UnitsTypes.Days, P, "M/d/yy");
            add(27, UnitsTypes.Days, P, "M/d");
            add(52, UnitsTypes.Days, P, "ddd M/d/yy");
            add(105, UnitsTypes.Days, P, "ddd d");
            add(108, UnitsTypes.Days, P, "ddd M/d");
            add(111, UnitsTypes.Days, P, "ddd MMMM d");
            add(118, UnitsTypes.Days, LabelKind.DayOfYear, null);
            add(40, UnitsTypes.Days, S, "{Day} {n}");
            add(55, UnitsTypes.Days, S, "D{n}");
            add(56, UnitsTypes.Days, S, "{n}");

            add(28, UnitsTypes.Hours, P, "ddd MMM d, h tt");
            add(29, UnitsTypes.Hours, P, "MMM d, h tt");
            add(30, UnitsTypes.Hours, P, "h:mm tt");
            add(31, UnitsTypes.Hours, P, "htt");
            add(32, UnitsTypes.Hours, P, "%h");
            add(120, UnitsTypes.Hours, P, "M/d h tt");
            add(38, UnitsTypes.Hours, S, "{Hour} {n}");
            add(78, UnitsTypes.Hours, S, "H{n}");
            add(79, UnitsTypes.Hours, S, "{n}");

            add(33, UnitsTypes.Minutes, P, "h:mm tt");
            add(34, UnitsTypes.Minutes, P, "%m");
            add(36, UnitsTypes.Minutes, S, "{Minute} {n}");
            add(82, UnitsTypes.Minutes, S, "M{n}");
            add(83, UnitsTypes.Minutes, S, "{n}");
            return t;
        }
    }

    /// <summary>Month and day names of a language, and the words used in labels.</summary>
    internal static class DateNames
    {
        static readonly string[] MonthKeys =
        {
            "kMth_January", "kMth_February", "kMth_March", "kMth_April", "kMth_May", "kMth_June",
            "kMth_July", "kMth_August", "kMth_September", "kMth_October", "kMth_November", "kMth_December",
        };

        static readonly string[] DayKeys =
        {
            "kDay_Sunday", "kDay_Monday", "kDay_Tuesday", "kDay_Wednesday", "kDay_Thursday", "kDay_Friday", "kDay_Saturday",
        };

        /// <summary>
        /// Date names for a language: its culture (en-US when it has none), with the full month and
        /// day names taken from the language's kMth_ and kDay_ keys where the file has them.
        /// </summary>
        internal static DateTimeFormatInfo For(Lang lang)
        {
            CultureInfo culture = lang == null ? null : lang.CurrentCulture;
            if (culture == null)
            {
                culture = CultureInfo.GetCultureInfo("en-US");
            }
            var names = (DateTimeFormatInfo)culture.DateTimeFormat.Clone();
            if (lang == null)
            {
                return names;
            }
            string[] months = (string[])names.MonthNames.Clone();
            for (int i = 0; i < 12; i++)
            {
                string text = Text(lang, MonthKeys[i]);
                if (text != null) months[i] = text;
            }
            string[] days = (string[])names.DayNames.Clone();
            for (int i = 0; i < 7; i++)
            {
                string text = Text(lang, DayKeys[i]);
                if (text != null) days[i] = text;
            }
            names.MonthNames = months;
            names.MonthGenitiveNames = months;
            names.DayNames = days;
            return names;
        }

        /// <summary>A word of a timescale label through the language (key kTimescale_Word), else the English word.</summary>
        internal static string Word(Lang lang, string word)
        {
            return Text(lang, "kTimescale_" + word) ?? word;
        }

        static string Text(Lang lang, string key)
        {
            if (lang == null)
            {
                return null;
            }
            string text = lang.ValueForKey(key);
            return string.IsNullOrEmpty(text) || text == key ? null : text;
        }
    }

    /// <summary>
    /// The date formats of Tools > Options > View (Microsoft Project PjDateFormat values 0..20):
    /// the .NET pattern of each (Patterns[id]), their order in the pick list (OrderList: position
    /// to id), the sample date shown in the list (DateTemplate) and the chosen default (Default).
    /// </summary>
    public class OptionsViewDate
    {
        /// <summary>Id meaning "the default format" (PjDateFormat pjDateDefault).</summary>
        internal const int DefaultId = 255;

        static readonly string[] FormatPatterns =
        {
            "M/d/yy h:mm tt",           // 0  1/28/02 12:33 PM
            "M/d/yy",                   // 1  1/28/02
            "MMMM d, yyyy h:mm tt",     // 2  January 28, 2002 12:33 PM
            "MMMM d, yyyy",             // 3  January 28, 2002
            "MMM d h:mm tt",            // 4  Jan 28 12:33 PM
            "MMM d, \\'yy",             // 5  Jan 28, '02
            "MMMM d",                   // 6  January 28
            "MMM d",                    // 7  Jan 28
            "ddd M/d/yy h:mm tt",       // 8  Mon 1/28/02 12:33 PM
            "ddd M/d/yy",               // 9  Mon 1/28/02
            "ddd MMM d, \\'yy",         // 10 Mon Jan 28, '02
            "ddd h:mm tt",              // 11 Mon 12:33 PM
            "M/d",                      // 12 1/28
            "%d",                       // 13 28
            "h:mm tt",                  // 14 12:33 PM
            "ddd MMM d",                // 15 Mon Jan 28
            "ddd M/d",                  // 16 Mon 1/28
            "ddd d",                    // 17 Mon 28
            "M/d",                      // 18 W5/2 (week/day; GetDate writes it, the pattern is the nearest date pattern)
            "M/d/yy h:mm tt",           // 19 W5/2/02 12:33 PM (likewise)
            "M/d/yyyy",                 // 20 1/28/2002
        };

        static readonly int[] ListOrder = { 0, 1, 20, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 };

        readonly Lang lang;
        Lang namesLang;
        CultureInfo namesCulture;
        DateTimeFormatInfo names;

        public OptionsViewDate(Lang lang)
        {
            this.lang = lang;
            Patterns = new global::Velvario.MPPPCL.Support.Collections.ArrayList();
            foreach (string pattern in FormatPatterns)
            {
                Patterns.Add(pattern);
            }
            OrderList = new global::Velvario.MPPPCL.Support.Collections.SortedList();
            for (int i = 0; i < ListOrder.Length; i++)
            {
                OrderList.Add(i, ListOrder[i]);
            }
            DateTemplate = "2002-01-28T12:33:00";
            Default = 1;
        }

        /// <summary>The id of the default date format.</summary>
        public int Default { get; set; }

        /// <summary>The sample date (invariant text) shown for each format in the pick lists.</summary>
        public string DateTemplate { get; set; }

        /// <summary>.NET date pattern of each format, indexed by format id.</summary>
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Patterns { get; set; }

        /// <summary>Format ids in pick-list order, keyed by list position.</summary>
        public global::Velvario.MPPPCL.Support.Collections.SortedList OrderList { get; set; }

        /// <summary>The format id at a pick-list position; a position outside the list gives Default.</summary>
        public int GetID(int position)
        {
            if (OrderList == null || position < 0 || position >= OrderList.Count)
            {
                return Default;
            }
            return Convert.ToInt32(OrderList.GetByIndex(position), CultureInfo.InvariantCulture);
        }

        /// <summary>The .NET pattern of the default format.</summary>
        public string GetPattern()
        {
            return Pattern(Default);
        }

        /// <summary>A date in the default format.</summary>
        public string GetDefaultDate(DateTime date, MPPFile file)
        {
            return GetDate(date, Default, file);
        }

        /// <summary>
        /// A date (DateTime, MPPDate, or invariant date text such as DateTemplate) in format
        /// <paramref name="id"/> (255 or an unknown id: the default format), with the month and day
        /// names of the file's language.
        /// </summary>
        public string GetDate(object date, int id, MPPFile file)
        {
            DateTime value;
            if (date is DateTime)
            {
                value = (DateTime)date;
            }
            else if (date is MPPDate)
            {
                value = ((MPPDate)date).Date;
            }
            else if (date == null)
            {
                return string.Empty;
            }
            else if (!DateTime.TryParse(Convert.ToString(date, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture,
                DateTimeStyles.AllowWhiteSpaces, out value))
            {
                return Convert.ToString(date, CultureInfo.InvariantCulture);
            }

            if (!IsKnown(id))
            {
                id = IsKnown(Default) ? Default : 1;
            }
            DateTimeFormatInfo dateNames = Names(file != null && file.Lang != null ? file.Lang : lang);
            if (id == 18 || id == 19)
            {
                int weekStart = file != null && file.ProjectHeader != null ? file.ProjectHeader.WeekStartDay % 7 : 0;
                int week = dateNames.Calendar.GetWeekOfYear(value, CalendarWeekRule.FirstDay, (DayOfWeek)weekStart);
                int day = ((int)value.DayOfWeek - weekStart + 7) % 7 + 1;
                string text = "W" + week.ToString(CultureInfo.InvariantCulture) + "/" + day.ToString(CultureInfo.InvariantCulture);
                return id == 18 ? text : text + "/" + value.ToString("yy h:mm tt", dateNames);
            }
            return value.ToString(Pattern(id), dateNames);
        }

        bool IsKnown(int id)
        {
            return Patterns != null && id >= 0 && id < Patterns.Count;
        }

        string Pattern(int id)
        {
            if (!IsKnown(id))
            {
                id = IsKnown(Default) ? Default : 1;
            }
            return Convert.ToString(Patterns[id], CultureInfo.InvariantCulture);
        }

        DateTimeFormatInfo Names(Lang language)
        {
            CultureInfo culture = language == null ? null : language.CurrentCulture;
            if (names == null || !ReferenceEquals(language, namesLang) || !ReferenceEquals(culture, namesCulture))
            {
                names = DateNames.For(language);
                namesLang = language;
                namesCulture = culture;
            }
            return names;
        }
    }
}
