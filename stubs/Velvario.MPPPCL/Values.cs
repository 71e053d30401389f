// Part of the stand-in for the maker's library (Velvario.MPPPCL): the field value classes and their texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.MPPPCL.Mpp
{
    // Enums. Where the code spells one meaning several ways, the spellings share one value.

    /// <summary>Constraint types, valued as in Microsoft Project (0 ASAP ... 7 FNLT).</summary>
    public enum ConstraintTypeEnum
    {
        AsSoonAsPossible = 0, AsLateAsPossible = 1, MustStartOn = 2, MustFinishOn = 3,
        StartNoEarlierThan = 4, StartNoLaterThan = 5, FinishNoEarlierThan = 6, FinishNoLaterThan = 7,
        AS_SOON_AS_POSSIBLE = AsSoonAsPossible, ASAP = AsSoonAsPossible, MSO = MustStartOn, MFO = MustFinishOn,
        SNET = StartNoEarlierThan, SNLT = StartNoLaterThan, FNET = FinishNoEarlierThan, FNLT = FinishNoLaterThan
    }

    /// <summary>Kind of an MPXDuration built from a raw value (only its default is used).</summary>
    public enum DurationType { Default }

    /// <summary>How the Gantt chart draws links (Layout dialog).</summary>
    public enum LinkTypeEnum { NoLinks = 0, EndToStart = 1, EndToTop = 2 }

    public enum MPPBookingTypeEnum { Committed = 0, Proposed = 1, COMMITTED = Committed, ProportionalBooking = Proposed }

    /// <summary>Cost rate tables A to E are 0 to 4.</summary>
    public enum MPPCostRateTableEnum { CostRateTableA = 0, CostRateTable0 = CostRateTableA }

    public enum MPPEarnedValueMethodEnum { PERCENT_COMPLETE = 0 }

    /// <summary>Resource types as the code numbers them: 0 work, 1 material.</summary>
    public enum MPPResourceTypeEnum { Work = 0, Material = 1, Cost = 2, MATERIAL = Material, MaterialResource = Material, tyMaterial = Material }

    /// <summary>Task status, valued as Microsoft Project's Status field.</summary>
    public enum MPPStatusTypeEnum { Complete = 0, OnSchedule = 1, Late = 2, FutureTask = 3 }

    public enum MPPTaskModeEnum { kMPPTaskModeAuto = 0, kMPPTaskModeManual = 1 }

    public enum MPPWorkgroupEnum { Default = 0, DEFAULT = Default }

    /// <summary>Link types, valued as in Microsoft Project (0 FF, 1 FS, 2 SF, 3 SS).</summary>
    public enum RelationEnum { FF = 0, FS = 1, SF = 2, SS = 3 }

    /// <summary>
    /// Time units. The int unit codes of the library (MPPWork.Type, MPXDuration.Type, MPXRate,
    /// MPPUtility.getDurationUnits, Options.Schedule.DurationTypeUnits/WorkTypeUnits) are these values.
    /// </summary>
    public enum TimeUnitsEnum { Minutes = 0, Hours = 1, Days = 2, Weeks = 3, Months = 4, Years = 5, Percentage = 6, DAY = Days, PERCENT = Percentage }

    /// <summary>Unit arithmetic and texts shared by the value classes.</summary>
    internal static class ValueText
    {
        // Language key parts of the unit labels: kDate_{variant}_{part}, plural kDate_{variant}_{part}s.
        static readonly string[] UnitKeys = { "Min", "Hr", "Day", "Wk", "Mon", "Yr" };

        internal static Lang LangOf(Lang lang, MPPFile file)
        {
            return lang ?? (file == null ? null : file.Lang);
        }

        internal static string Text(Lang lang, string key)
        {
            return lang == null ? key : lang.ValueForKey(key);
        }

        internal static CultureInfo Culture(Lang lang)
        {
            return lang != null && lang.CurrentCulture != null ? lang.CurrentCulture : CultureInfo.CurrentCulture;
        }

        internal static string Number(decimal value, Lang lang)
        {
            return value.ToString("0.##", Culture(lang));
        }

        internal static double MinutesPerDay(MPPFile file)
        {
            return file == null ? 480 : file.MinutesPerDay;
        }

        internal static double MinutesPerWeek(MPPFile file)
        {
            return file == null ? 2400 : file.MinutesPerWeek;
        }

        internal static int DaysPerMonth(MPPFile file)
        {
            return file == null ? 20 : file.DaysPerMonth;
        }

        /// <summary>Minutes in one unit; elapsed units count calendar time (a day is 24 hours).</summary>
        internal static double MinutesPer(TimeUnitsEnum unit, bool elapsed, MPPFile file)
        {
            switch (unit)
            {
                case TimeUnitsEnum.Minutes: return 1;
                case TimeUnitsEnum.Hours: return 60;
                case TimeUnitsEnum.Days: return elapsed ? 1440 : MinutesPerDay(file);
                case TimeUnitsEnum.Weeks: return elapsed ? 10080 : MinutesPerWeek(file);
                case TimeUnitsEnum.Months: return elapsed ? 43200 : MinutesPerDay(file) * DaysPerMonth(file);
                case TimeUnitsEnum.Years: return elapsed ? 525600 : MinutesPerWeek(file) * 52;
                default: return 1;
            }
        }

        /// <summary>Which of the three labels of a unit the file shows (Tools > Options: m/min/minute ...).</summary>
        static int Variant(MPPFile file, TimeUnitsEnum unit)
        {
            Anon_MPPFile_Options_Edit edit = file == null || file.Options == null ? null : file.Options.Edit;
            if (edit == null)
            {
                return unit == TimeUnitsEnum.Days ? 2 : 1;
            }
            switch (unit)
            {
                case TimeUnitsEnum.Minutes: return edit.TimeUnits_Minutes;
                case TimeUnitsEnum.Hours: return edit.TimeUnits_Hours;
                case TimeUnitsEnum.Days: return edit.TimeUnits_Days;
                case TimeUnitsEnum.Weeks: return edit.TimeUnits_Weeks;
                case TimeUnitsEnum.Months: return edit.TimeUnits_Months;
                default: return edit.TimeUnits_Years;
            }
        }

        static bool SpaceBeforeLabel(MPPFile file)
        {
            return file == null || file.Options == null || file.Options.Edit == null || file.Options.Edit.TimeUnits_AddSpaceBeforeLabel;
        }

        /// <summary>The label of a unit in the file's variant, plural when the amount is not 1.</summary>
        internal static string UnitLabel(Lang lang, MPPFile file, TimeUnitsEnum unit, bool plural)
        {
            string key = "kDate_" + Math.Max(0, Math.Min(2, Variant(file, unit))) + "_" + UnitKeys[(int)unit];
            if (plural && lang != null)
            {
                string text = lang.ValueForKey(key + "s");
                if (text != key + "s")
                {
                    return text;
                }
            }
            return Text(lang, key);
        }

        /// <summary>An amount with its unit as the file shows it, e.g. "5 days", "2.5 edays?", "10%".</summary>
        internal static string Amount(decimal amount, TimeUnitsEnum unit, bool elapsed, bool estimated, Lang lang, MPPFile file)
        {
            string number = Number(amount, lang);
            string text;
            if (unit == TimeUnitsEnum.Percentage)
            {
                text = number + (elapsed ? Text(lang, "kDate_Elapsed") : "") + "%";
            }
            else
            {
                string label = UnitLabel(lang, file, unit, Math.Abs(amount) != 1);
                text = number + (SpaceBeforeLabel(file) ? " " : "") + (elapsed ? Text(lang, "kDate_Elapsed") : "") + label;
            }
            return estimated ? text + "?" : text;
        }

        /// <summary>A sum of money with the file's currency symbol, digits and symbol placement.</summary>
        internal static string Currency(decimal amount, MPPFile file, Lang lang)
        {
            CultureInfo culture = Culture(lang);
            CurrencySettings cs = file == null ? null : file.CurrencySettings;
            int digits = cs == null ? 2 : Math.Max(0, Math.Min(10, cs.CurrencyDigits));
            string symbol = cs == null || cs.CurrencySymbol == null ? culture.NumberFormat.CurrencySymbol : cs.CurrencySymbol;
            string number = Math.Abs(amount).ToString("N" + digits, culture);
            string text;
            switch (cs == null ? 0 : cs.SymbolPosition)
            {
                case 1: text = number + symbol; break;
                case 2: text = symbol + " " + number; break;
                case 3: text = number + " " + symbol; break;
                default: text = symbol + number; break;
            }
            return amount < 0 ? "-" + text : text;
        }

        /// <summary>Default unit of durations (Options.Schedule.DurationTypeUnits), days without options.</summary>
        internal static TimeUnitsEnum DurationUnits(MPPFile file)
        {
            if (file == null || file.Options == null || file.Options.Schedule == null)
            {
                return TimeUnitsEnum.Days;
            }
            return ValidUnit(file.Options.Schedule.DurationTypeUnits, TimeUnitsEnum.Days);
        }

        /// <summary>Default unit of work (Options.Schedule.WorkTypeUnits), hours without options.</summary>
        internal static TimeUnitsEnum WorkUnits(MPPFile file)
        {
            if (file == null || file.Options == null || file.Options.Schedule == null)
            {
                return TimeUnitsEnum.Hours;
            }
            return ValidUnit(file.Options.Schedule.WorkTypeUnits, TimeUnitsEnum.Hours);
        }

        internal static TimeUnitsEnum ValidUnit(int code, TimeUnitsEnum fallback)
        {
            return code >= 0 && code <= (int)TimeUnitsEnum.Years ? (TimeUnitsEnum)code : fallback;
        }

        /// <summary>
        /// Microsoft Project duration format code (3 m, 4 em, 5 h, 6 eh, 7 d, 8 ed, 9 w, 10 ew, 11 mo,
        /// 12 emo, 15 y, 16 ey, 19 %, 20 e%; +32 marks an estimate) to unit, elapsed and estimated.
        /// Any other code (-1, 0, 21 ...) gives false.
        /// </summary>
        internal static bool FromFormat(int format, out TimeUnitsEnum unit, out bool elapsed, out bool estimated)
        {
            estimated = format >= 35 && format <= 53;
            int code = estimated ? format - 32 : format;
            elapsed = code % 2 == 0;
            switch (code)
            {
                case 3: case 4: unit = TimeUnitsEnum.Minutes; return true;
                case 5: case 6: unit = TimeUnitsEnum.Hours; return true;
                case 7: case 8: unit = TimeUnitsEnum.Days; return true;
                case 9: case 10: unit = TimeUnitsEnum.Weeks; return true;
                case 11: case 12: unit = TimeUnitsEnum.Months; return true;
                case 15: case 16: unit = TimeUnitsEnum.Years; return true;
                case 19: case 20: unit = TimeUnitsEnum.Percentage; return true;
                default: unit = TimeUnitsEnum.Days; elapsed = false; return false;
            }
        }

        static readonly Regex IsoDuration = new Regex(
            @"^(-)?P(?:(\d+(?:\.\d+)?)D)?(?:T(?:(\d+(?:\.\d+)?)H)?(?:(\d+(?:\.\d+)?)M)?(?:(\d+(?:\.\d+)?)S)?)?$",
            RegexOptions.IgnoreCase);
        static readonly Regex NumberAndLabel = new Regex(@"^([-+]?[\d.,\s\u00a0]*\d|[-+]?[\d.,]+)\s*(.*)$");

        /// <summary>
        /// Reads a duration text: XML form ("PT8H30M0S") or the shown form ("5 days", "2.5h", "3 edays?",
        /// "0"). A text without a label is in the given unit. Gives false for text it cannot read.
        /// </summary>
        internal static bool Parse(string text, Lang lang, MPPFile file, TimeUnitsEnum defaultUnit,
            out double minutes, out TimeUnitsEnum unit, out bool elapsed, out bool estimated)
        {
            minutes = 0;
            unit = defaultUnit;
            elapsed = false;
            estimated = false;
            text = (text ?? "").Trim();
            if (text.Length == 0)
            {
                return false;
            }
            Match iso = IsoDuration.Match(text);
            if (iso.Success && text.Length > 1)
            {
                minutes = Group(iso, 2) * 1440 + Group(iso, 3) * 60 + Group(iso, 4) + Group(iso, 5) / 60;
                if (iso.Groups[1].Success)
                {
                    minutes = -minutes;
                }
                return true;
            }
            if (text.EndsWith("?"))
            {
                estimated = true;
                text = text.Substring(0, text.Length - 1).TrimEnd();
            }
            Match m = NumberAndLabel.Match(text);
            double amount;
            if (!m.Success || !TryNumber(m.Groups[1].Value, lang, out amount))
            {
                return false;
            }
            string label = m.Groups[2].Value.Trim();
            if (label.Length > 0 && !FindLabel(label, lang, file, out unit, out elapsed))
            {
                return false;
            }
            minutes = unit == TimeUnitsEnum.Percentage ? amount : amount * MinutesPer(unit, elapsed, file);
            return true;
        }

        static double Group(Match m, int i)
        {
            return m.Groups[i].Success ? double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture) : 0;
        }

        static bool TryNumber(string s, Lang lang, out double value)
        {
            s = s.Replace(" ", "").Replace("\u00a0", "");
            return double.TryParse(s, NumberStyles.Number, Culture(lang), out value)
                || double.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        static bool FindLabel(string label, Lang lang, MPPFile file, out TimeUnitsEnum unit, out bool elapsed)
        {
            unit = TimeUnitsEnum.Days;
            elapsed = false;
            if (label == "%")
            {
                unit = TimeUnitsEnum.Percentage;
                return true;
            }
            string e = Text(lang, "kDate_Elapsed");
            for (int pass = 0; pass < 2; pass++)
            {
                string rest = label;
                if (pass == 1)
                {
                    if (e.Length == 0 || !label.StartsWith(e, StringComparison.CurrentCultureIgnoreCase))
                    {
                        break;
                    }
                    rest = label.Substring(e.Length).Trim();
                    if (rest == "%")
                    {
                        unit = TimeUnitsEnum.Percentage;
                        elapsed = true;
                        return true;
                    }
                }
                for (int u = 0; u < UnitKeys.Length; u++)
                {
                    for (int v = 0; v <= 2; v++)
                    {
                        string key = "kDate_" + v + "_" + UnitKeys[u];
                        if (string.Equals(rest, Text(lang, key), StringComparison.CurrentCultureIgnoreCase)
                            || string.Equals(rest, Text(lang, key + "s"), StringComparison.CurrentCultureIgnoreCase))
                        {
                            unit = (TimeUnitsEnum)u;
                            elapsed = pass == 1;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>A number of any numeric type (or numeric text) as a double.</summary>
        internal static double ToDouble(object value)
        {
            if (value == null)
            {
                return 0;
            }
            string s = value as string;
            if (s != null)
            {
                double d;
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        internal static decimal ToDecimal(object value)
        {
            if (value == null || value is string)
            {
                value = ToDouble(value);
            }
            try
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                double d = ToDouble(value);
                return double.IsNaN(d) ? 0 : d > 0 ? decimal.MaxValue : decimal.MinValue;
            }
        }

        /// <summary>The text of a coded value from a list of language keys (index = code).</summary>
        internal static string Coded(int code, MPPFile file, params string[] keys)
        {
            return Coded(code, LangOf(null, file), keys);
        }

        internal static string Coded(int code, Lang lang, params string[] keys)
        {
            return code >= 0 && code < keys.Length ? Text(lang, keys[code]) : code.ToString(CultureInfo.InvariantCulture);
        }

        internal static ArrayList List(MPPFile file, params string[] keys)
        {
            ArrayList list = new ArrayList(keys.Length);
            foreach (string key in keys)
            {
                list.Add(Text(LangOf(null, file), key));
            }
            return list;
        }
    }

    /// <summary>A date field; DateTime.MinValue (or MaxValue) means "NA".</summary>
    public class MPPDate
    {
        readonly MPPFile file;

        public MPPDate(MPPFile file, DateTime date)
        {
            this.file = file;
            Date = date;
        }

        public DateTime Date { get; set; }

        public long Ticks
        {
            get { return Date.Ticks; }
        }

        public bool IsValid()
        {
            return Date != DateTime.MinValue && Date != DateTime.MaxValue;
        }

        public static implicit operator DateTime(MPPDate d)
        {
            return d == null ? DateTime.MinValue : d.Date;
        }

        /// <summary>The date in one of the file's date formats (OptionsViewDate ids).</summary>
        public string ToString(int format)
        {
            if (!IsValid())
            {
                return ValueText.Text(ValueText.LangOf(null, file), "kNA");
            }
            if (file != null && file.OptionsViewDate != null)
            {
                return file.OptionsViewDate.GetDate(Date, format, file);
            }
            return Date.ToString("g", ValueText.Culture(ValueText.LangOf(null, file)));
        }

        /// <summary>The date in the file's default date format.</summary>
        public override string ToString()
        {
            return ToString(file != null && file.OptionsViewDate != null ? file.OptionsViewDate.Default : 0);
        }

        public string ToShortDateString()
        {
            return IsValid() ? Date.ToShortDateString() : ValueText.Text(ValueText.LangOf(null, file), "kNA");
        }
    }

    /// <summary>A Yes/No field.</summary>
    public class MPPBool
    {
        readonly MPPFile file;

        public MPPBool(MPPFile file, bool value)
        {
            this.file = file;
            Bool = value;
        }

        public bool Bool { get; set; }

        public static implicit operator bool(MPPBool b)
        {
            return b != null && b.Bool;
        }

        public override string ToString()
        {
            return ValueText.Text(ValueText.LangOf(null, file), Bool ? "kYes" : "kNo");
        }

        /// <summary>The values a filter can ask for: Yes, No.</summary>
        public static ArrayList GetList(MPPFile file)
        {
            return ValueText.List(file, "kYes", "kNo");
        }
    }

    /// <summary>A number field (Number1..20, CPI, SPI ...).</summary>
    public class MPPNumber
    {
        readonly MPPFile file;

        public MPPNumber(MPPFile file, object value)
        {
            this.file = file;
            Number = ValueText.ToDecimal(value);
        }

        public decimal Number { get; set; }

        public override string ToString()
        {
            return Number.ToString("0.##########", ValueText.Culture(ValueText.LangOf(null, file)));
        }
    }

    /// <summary>A cost field, in the file's currency units.</summary>
    public class MPPCost
    {
        readonly MPPFile file;

        public MPPCost(MPPFile file, object value)
        {
            this.file = file;
            Cost = ValueText.ToDecimal(value);
        }

        public decimal Cost { get; set; }

        public static MPPCost operator -(MPPCost a, MPPCost b)
        {
            return new MPPCost(a != null ? a.file : b == null ? null : b.file, (a == null ? 0 : a.Cost) - (b == null ? 0 : b.Cost));
        }

        /// <summary>The cost with the file's currency symbol, digits and placement, e.g. "$1,200.00".</summary>
        public override string ToString()
        {
            return ValueText.Currency(Cost, file, ValueText.LangOf(null, file));
        }
    }

    /// <summary>
    /// A duration. It is kept as working minutes (calendar minutes when elapsed) and shown in its
    /// unit with the file's minutes per day/week; a percentage (lag) keeps its percent.
    /// </summary>
    public class MPPDuration
    {
        readonly MPPFile file;
        double minutes;
        bool elapsed;
        bool estimated;

        /// <summary>value: a TimeSpan (working time), a text ("PT8H0M0S", "5 days", "0") or a number in tenths of a minute; shown in the file's duration unit.</summary>
        public MPPDuration(MPPFile file, object value)
            : this(file, value, -1)
        {
        }

        /// <summary>
        /// value: a number in tenths of a minute (tenths of a percent for a % format), a TimeSpan,
        /// a text or another MPPDuration; format: a Microsoft Project duration format code (3 m,
        /// 5 h, 7 d, 9 w, 11 mo, 19 %, even codes elapsed, +32 estimated), -1 for the file's unit.
        /// </summary>
        public MPPDuration(MPPFile file, object value, int format)
        {
            this.file = file;
            TimeUnitsEnum unit;
            bool hasFormat = ValueText.FromFormat(format, out unit, out elapsed, out estimated);
            Type = hasFormat ? unit : ValueText.DurationUnits(file);
            MPPDuration other = value as MPPDuration;
            if (other != null)
            {
                minutes = other.minutes;
                estimated = estimated || other.estimated;
                if (!hasFormat)
                {
                    Type = other.Type;
                    elapsed = other.elapsed;
                }
            }
            else if (value is TimeSpan)
            {
                minutes = ((TimeSpan)value).TotalMinutes;
            }
            else if (value is string)
            {
                TimeUnitsEnum parsedUnit;
                bool parsedElapsed, parsedEstimated;
                if (ValueText.Parse((string)value, ValueText.LangOf(null, file), file, Type, out minutes, out parsedUnit, out parsedElapsed, out parsedEstimated) && !hasFormat)
                {
                    Type = parsedUnit;
                    elapsed = parsedElapsed;
                    estimated = parsedEstimated;
                }
            }
            else
            {
                minutes = ValueText.ToDouble(value) / 10;
            }
        }

        /// <summary>value in tenths of a minute, format as above, estimated: shown with "?".</summary>
        public MPPDuration(MPPFile file, int value, int format, bool estimated)
            : this(file, (object)value, format)
        {
            this.estimated = this.estimated || estimated;
        }

        /// <summary>The amount in its unit (Type), e.g. 2.5 for "2.5 days".</summary>
        public decimal Duration
        {
            get { return ValueText.ToDecimal(Type == TimeUnitsEnum.Percentage ? minutes : minutes / ValueText.MinutesPer(Type, elapsed, file)); }
            set { minutes = Type == TimeUnitsEnum.Percentage ? (double)value : (double)value * ValueText.MinutesPer(Type, elapsed, file); }
        }

        public TimeUnitsEnum Type { get; set; }

        /// <summary>Working minutes (calendar minutes when elapsed; percent for a percentage).</summary>
        internal double Minutes
        {
            get { return minutes; }
        }

        internal bool Elapsed
        {
            get { return elapsed; }
        }

        /// <summary>The duration as Microsoft Project shows it, e.g. "5 days", "3 edays", "2 wks?".</summary>
        public string ToString(Lang lang)
        {
            return ValueText.Amount(Duration, Type, elapsed, estimated, ValueText.LangOf(lang, file), file);
        }

        public override string ToString()
        {
            return ToString(null);
        }
    }

    /// <summary>Work, kept as minutes and shown in the file's work unit (Options.Schedule.WorkTypeUnits).</summary>
    public class MPPWork
    {
        readonly MPPFile file;
        readonly Resource resource;
        double minutes;

        /// <summary>value: a number in thousandths of a minute (Project Server's work), a TimeSpan, a text ("PT8H0M0S", "8 hrs") or an MPPWork.</summary>
        public MPPWork(MPPFile file, object value)
        {
            this.file = file;
            Type = (int)ValueText.WorkUnits(file);
            MPPWork other = value as MPPWork;
            if (other != null)
            {
                minutes = other.minutes;
                resource = other.resource;
            }
            else if (value is TimeSpan)
            {
                minutes = ((TimeSpan)value).TotalMinutes;
            }
            else if (value is string)
            {
                TimeUnitsEnum unit;
                bool elapsed, estimated;
                ValueText.Parse((string)value, ValueText.LangOf(null, file), file, (TimeUnitsEnum)Type, out minutes, out unit, out elapsed, out estimated);
            }
            else
            {
                minutes = ValueText.ToDouble(value) / 1000;
            }
        }

        /// <summary>Work of a resource in thousandths of a minute; for a material resource one unit is 60000 (one hour).</summary>
        public MPPWork(MPPFile file, double value, Resource resource)
            : this(file, value)
        {
            this.resource = resource;
        }

        /// <summary>The work in tenths of a minute.</summary>
        public int MppValue
        {
            get { return (int)Math.Round(minutes * 10); }
        }

        /// <summary>The unit the work is shown in (a TimeUnitsEnum value).</summary>
        public int Type { get; set; }

        /// <summary>The amount in its unit (Type), e.g. 8 for "8 hrs".</summary>
        public decimal Work
        {
            get { return ValueText.ToDecimal(minutes / ValueText.MinutesPer(ValueText.ValidUnit(Type, TimeUnitsEnum.Hours), false, file)); }
        }

        /// <summary>Working minutes.</summary>
        internal double Minutes
        {
            get { return minutes; }
        }

        public static MPPWork operator -(MPPWork a, MPPWork b)
        {
            MPPWork w = new MPPWork(a != null ? a.file : b == null ? null : b.file,
                ((a == null ? 0 : a.minutes) - (b == null ? 0 : b.minutes)) * 1000);
            if (a != null)
            {
                w.Type = a.Type;
            }
            return w;
        }

        /// <summary>The work as Microsoft Project shows it, e.g. "8 hrs"; a material resource's work as units and its label.</summary>
        public string ToString(Lang lang)
        {
            lang = ValueText.LangOf(lang, file);
            if (resource != null && resource.Type != null && resource.Type.ResourceType == MPPResourceTypeEnum.Material)
            {
                string label = (resource.MaterialLabel ?? "").Trim();
                return ValueText.Number(ValueText.ToDecimal(minutes / 60), lang) + (label.Length > 0 ? " " + label : "");
            }
            return ValueText.Amount(Work, ValueText.ValidUnit(Type, TimeUnitsEnum.Hours), false, false, lang, file);
        }

        public override string ToString()
        {
            return ToString(null);
        }
    }

    /// <summary>A percentage (% Complete, assignment units ...).</summary>
    public class MPPPercent
    {
        readonly MPPFile file;

        public MPPPercent(MPPFile file, object value)
        {
            this.file = file;
            Percent = ValueText.ToDecimal(value);
        }

        public decimal Percent { get; set; }

        public static explicit operator int(MPPPercent p)
        {
            return p == null ? 0 : (int)Math.Round(p.Percent, MidpointRounding.AwayFromZero);
        }

        public override string ToString()
        {
            return ValueText.Number(Percent, ValueText.LangOf(null, file)) + "%";
        }
    }

    /// <summary>
    /// A resource rate: an amount per hour, shown per the rate format (Microsoft Project's
    /// StandardRateFormat: 1 m, 2 h, 3 d, 4 w, 5 mo, 7 y, 8 material; other codes show per hour).
    /// </summary>
    public class MPPRate
    {
        readonly MPPFile file;
        readonly double perHour;
        readonly int format;

        public MPPRate(MPPFile file, double perHour)
            : this(file, perHour, 2)
        {
        }

        public MPPRate(MPPFile file, double perHour, int format)
        {
            this.file = file;
            this.perHour = perHour;
            this.format = format;
        }

        /// <summary>The amount per hour (per unit of a material).</summary>
        internal double PerHour
        {
            get { return perHour; }
        }

        /// <summary>The rate as Microsoft Project shows it, e.g. "$40.00/hr"; a material rate without unit.</summary>
        public string ToString(Lang lang)
        {
            lang = ValueText.LangOf(lang, file);
            if (format == 8)
            {
                return ValueText.Currency(ValueText.ToDecimal(perHour), file, lang);
            }
            TimeUnitsEnum unit;
            switch (format)
            {
                case 1: unit = TimeUnitsEnum.Minutes; break;
                case 3: unit = TimeUnitsEnum.Days; break;
                case 4: unit = TimeUnitsEnum.Weeks; break;
                case 5: unit = TimeUnitsEnum.Months; break;
                case 7: unit = TimeUnitsEnum.Years; break;
                default: unit = TimeUnitsEnum.Hours; break;
            }
            decimal amount = ValueText.ToDecimal(perHour * ValueText.MinutesPer(unit, false, file) / 60);
            return ValueText.Currency(amount, file, lang) + "/" + ValueText.UnitLabel(lang, file, unit, false);
        }

        public override string ToString()
        {
            return ToString(null);
        }
    }

    /// <summary>Task type: 0 Fixed Units, 1 Fixed Duration, 2 Fixed Work.</summary>
    public class MPPTaskType
    {
        static readonly string[] Keys = { "kTaskType_FixedUnits", "kTaskType_FixedDuration", "kTaskType_FixedWork" };
        readonly MPPFile file;

        public MPPTaskType(MPPFile file, int type)
        {
            this.file = file;
            TaskType = type;
        }

        public int TaskType { get; set; }

        public override string ToString()
        {
            return ValueText.Coded(TaskType, file, Keys);
        }

        /// <summary>The values a filter can ask for, in code order.</summary>
        public static ArrayList GetList(MPPFile file)
        {
            return ValueText.List(file, Keys);
        }
    }

    /// <summary>Constraint type of a task.</summary>
    public class MPPConstraintType
    {
        static readonly string[] Keys = { "kConstraint_ASAP", "kConstraint_ALAP", "kConstraint_MSO", "kConstraint_MFO",
            "kConstraint_SNET", "kConstraint_SNLT", "kConstraint_FNET", "kConstraint_FNLT" };
        readonly MPPFile file;

        /// <summary>type: a ConstraintTypeEnum or its number.</summary>
        public MPPConstraintType(MPPFile file, object type)
        {
            this.file = file;
            Type = (ConstraintTypeEnum)Convert.ToInt32(type, CultureInfo.InvariantCulture);
        }

        public ConstraintTypeEnum Type { get; set; }

        public override string ToString()
        {
            return ValueText.Coded((int)Type, file, Keys);
        }
    }

    /// <summary>Resource type: 0 work, 1 material.</summary>
    public class MPPResourceType
    {
        readonly MPPFile file;

        public MPPResourceType(MPPFile file, int type)
        {
            this.file = file;
            ResourceType = (MPPResourceTypeEnum)type;
        }

        public MPPResourceTypeEnum ResourceType { get; set; }

        public override string ToString()
        {
            return ValueText.Coded((int)ResourceType, file, "kFRMResSheet_Work", "kFRMResSheet_Material", "kFRMResSheet_Cost");
        }
    }

    /// <summary>Booking type: 0 committed, 1 proposed.</summary>
    public class MPPBookingType
    {
        readonly MPPFile file;
        readonly int type;

        /// <summary>type: an MPPBookingTypeEnum or its number.</summary>
        public MPPBookingType(MPPFile file, object type)
        {
            this.file = file;
            this.type = Convert.ToInt32(type, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return ValueText.Coded(type, file, "kBooking_Committed", "kBooking_Proposed");
        }
    }

    /// <summary>When a resource's costs accrue: 0 start, 1 prorated, 2 end.</summary>
    public class MPPAccrueAt
    {
        readonly MPPFile file;

        public MPPAccrueAt(MPPFile file, int accrueAt)
        {
            this.file = file;
            AccrueAt = accrueAt;
        }

        public int AccrueAt { get; set; }

        public override string ToString()
        {
            return ValueText.Coded(AccrueAt, file, "kAccrue_Start", "kAccrue_Prorated", "kAccrue_Finish");
        }
    }

    /// <summary>When a task's fixed cost accrues: 0 start, 1 prorated, 2 end (no file: its text needs the language).</summary>
    public class MPPAccrueType
    {
        readonly int accrueType;

        public MPPAccrueType(int accrueType)
        {
            this.accrueType = accrueType;
        }

        internal int Value
        {
            get { return accrueType; }
        }

        internal string ToString(Lang lang)
        {
            return ValueText.Coded(accrueType, lang, "kAccrue_Start", "kAccrue_Prorated", "kAccrue_Finish");
        }

        public override string ToString()
        {
            return accrueType.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Work contour of an assignment: 0 flat ... 8 contoured, as in Microsoft Project.</summary>
    public class MPPWorkContour
    {
        static readonly string[] Keys = { "kContour_Flat", "kContour_BackLoaded", "kContour_FrontLoaded", "kContour_DoublePeak",
            "kContour_EarlyPeak", "kContour_LatePeak", "kContour_Bell", "kContour_Turtle", "kContour_Contoured" };
        readonly MPPFile file;

        public MPPWorkContour(MPPFile file, int contour)
        {
            this.file = file;
            WorkContour = contour;
        }

        public int WorkContour { get; set; }

        public override string ToString()
        {
            return ValueText.Coded(WorkContour, file, Keys);
        }
    }

    /// <summary>Cost rate table of an assignment or resource: 0 to 4 are A to E.</summary>
    public class MPPCostRateTable
    {
        readonly int table;

        /// <summary>table: an MPPCostRateTableEnum or its number.</summary>
        public MPPCostRateTable(MPPFile file, object table)
        {
            this.table = Convert.ToInt32(table, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return table >= 0 && table <= 4 ? ((char)('A' + table)).ToString() : table.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Workgroup of a resource: 0 default, 1 none, 2 e-mail, 3 web.</summary>
    public class MPPWorkgroup
    {
        readonly MPPFile file;
        readonly int workgroup;

        /// <summary>workgroup: an MPPWorkgroupEnum or its number.</summary>
        public MPPWorkgroup(MPPFile file, object workgroup)
        {
            this.file = file;
            this.workgroup = Convert.ToInt32(workgroup, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return ValueText.Coded(workgroup, file, "kWorkgroup_Default", "kWorkgroup_None", "kWorkgroup_Email", "kWorkgroup_Web");
        }
    }

    /// <summary>Earned value method of a task: 0 % complete, 1 physical % complete.</summary>
    public class MPPEarnedValueMethod
    {
        readonly MPPFile file;
        readonly int method;

        /// <summary>method: an MPPEarnedValueMethodEnum or its number.</summary>
        public MPPEarnedValueMethod(MPPFile file, object method)
        {
            this.file = file;
            this.method = Convert.ToInt32(method, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return ValueText.Coded(method, file, "kEarnedValue_PercentComplete", "kEarnedValue_PhysicalPercentComplete");
        }
    }

    /// <summary>Status of a task (Complete, On Schedule, Late, Future Task).</summary>
    public class MPPStatusType
    {
        readonly MPPFile file;

        public MPPStatusType(MPPFile file, MPPStatusTypeEnum status)
        {
            this.file = file;
            StatusType = status;
        }

        public MPPStatusTypeEnum StatusType { get; set; }

        public override string ToString()
        {
            return ValueText.Coded((int)StatusType, file, "kStatus_Complete", "kStatus_OnSchedule", "kStatus_Late", "kStatus_FutureTask");
        }
    }

    /// <summary>Task mode: auto or manually scheduled.</summary>
    public class MPPTaskMode
    {
        readonly MPPFile file;

        public MPPTaskMode(MPPFile file, MPPTaskModeEnum mode)
        {
            this.file = file;
            TaskMode = mode;
        }

        public MPPTaskModeEnum TaskMode { get; set; }

        public override string ToString()
        {
            return ValueText.Coded((int)TaskMode, file, "kTaskMode_Auto", "kTaskMode_Manual");
        }
    }

    /// <summary>Pick lists of text fields.</summary>
    public class MPPTextList
    {
        /// <summary>
        /// The different texts a field holds in the file (tasks, or resources for a resource class),
        /// sorted; empty texts are left out. The tasks' Resource Names field lists the resources' names.
        /// </summary>
        public static ArrayList GetList(int fieldId, ClassType type, MPPFile file)
        {
            ArrayList list = new ArrayList();
            if (file == null)
            {
                return list;
            }
            bool resources = type == ClassType.Resource || type == ClassType.TypeResource;
            bool resourceNames = !resources && fieldId == 49;
            if (resourceNames)
            {
                fieldId = 1;
            }
            ArrayList items = resources || resourceNames ? file.AllResources : file.AllTasks;
            int dateFormat = file.OptionsViewDate != null ? file.OptionsViewDate.Default : 0;
            List<string> texts = new List<string>();
            if (items != null)
            {
                foreach (object item in items)
                {
                    string text = null;
                    Task task = item as Task;
                    Resource resource = item as Resource;
                    if (task != null && !task.IsNull)
                    {
                        text = task.GetTaskFieldText(fieldId, dateFormat, file.Lang);
                    }
                    else if (resource != null && !resource.IsNull)
                    {
                        text = resource.GetResourceFieldText(fieldId, dateFormat, file.Lang);
                    }
                    if (!string.IsNullOrEmpty(text) && !texts.Contains(text))
                    {
                        texts.Add(text);
                    }
                }
            }
            texts.Sort(StringComparer.CurrentCulture);
            list.AddRange(texts);
            return list;
        }
    }

    public class MPPUtility
    {
        /// <summary>A Microsoft Project duration format code (3 m, 5 h, 7 d, 9 w, 11 mo, 15 y; elapsed and estimated alike) as a TimeUnitsEnum value; days for any other code.</summary>
        public static int getDurationUnits(int format)
        {
            TimeUnitsEnum unit;
            bool elapsed, estimated;
            ValueText.FromFormat(format, out unit, out elapsed, out estimated);
            return (int)unit;
        }

        /// <summary>Text stored as bytes (UTF-8, or UTF-16 with its byte-order mark), cut at the first NUL.</summary>
        public static string getString(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return string.Empty;
            }
            string text;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(new System.IO.MemoryStream(data), System.Text.Encoding.UTF8, true))
            {
                text = reader.ReadToEnd();
            }
            int nul = text.IndexOf('\0');
            return nul >= 0 ? text.Substring(0, nul) : text;
        }
    }

    /// <summary>
    /// A time-phased amount (e.g. a resource's work in a timescale period). Duration is in
    /// thousandths of a minute (MPPWork.MppValue * 100); Type is the unit it is shown in
    /// (a TimeUnitsEnum value, 1 = hours).
    /// </summary>
    public class MPXDuration
    {
        public MPXDuration(double duration, int type)
        {
            Duration = duration;
            Type = type;
        }

        public MPXDuration(int type, int duration, DurationType kind)
        {
            Duration = duration;
            Type = type;
        }

        public double Duration { get; set; }

        public int Type { get; set; }

        public bool Overallocated { get; set; }

        /// <summary>Set for a material resource: the amount is shown as units (one unit = one hour) with this label.</summary>
        public string ResourceMaterialLabel { get; set; }

        public string ToString(Lang lang, MPPFile file)
        {
            lang = ValueText.LangOf(lang, file);
            double minutes = Duration / 1000;
            if (ResourceMaterialLabel != null)
            {
                string label = ResourceMaterialLabel.Trim();
                return ValueText.Number(ValueText.ToDecimal(minutes / 60), lang) + (label.Length > 0 ? " " + label : "");
            }
            TimeUnitsEnum unit = ValueText.ValidUnit(Type, TimeUnitsEnum.Hours);
            return ValueText.Amount(ValueText.ToDecimal(minutes / ValueText.MinutesPer(unit, false, file)), unit, false, false, lang, file);
        }
    }

    /// <summary>A rate given per a time unit (a TimeUnitsEnum value, 1 = per hour).</summary>
    public class MPXRate
    {
        public MPXRate(double amount, int units)
        {
            Amount = amount;
            Units = units;
        }

        internal double Amount { get; private set; }

        internal int Units { get; private set; }
    }

    /// <summary>A file that can't be read.</summary>
    public class MPXException : Exception
    {
        public MPXException(string message)
            : base(message)
        {
        }

        public MPXException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
