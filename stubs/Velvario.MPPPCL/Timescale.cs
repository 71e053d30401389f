#pragma warning disable
namespace Velvario.MPPPCL.Mpp
{
    public class MPPDatePattern {
        public int GetTimescaleDefaultID(int p0, global::Velvario.MPPPCL.Mpp.UnitsTypes p1) { throw null; }
    }
    public class OptionsViewDate {
        public OptionsViewDate(global::Velvario.MPPPCL.Mpp.Lang p0) { }
        public string DateTemplate { get; set; }
        public int Default { get; set; }
        public string GetDate(object p0, int p1, global::Velvario.MPPPCL.Mpp.MPPFile p2) { throw null; }
        public string GetDefaultDate(System.DateTime p0, global::Velvario.MPPPCL.Mpp.MPPFile p1) { throw null; }
        public int GetID(int p0) { throw null; }
        public string GetPattern() { throw null; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList OrderList { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.ArrayList Patterns { get; set; }
    }
    public enum TimeUnit { Minute, Hour, Day, Week, Month, Year, Days }
    public class Timescale {
        public Timescale() { }
        public global::Velvario.MPPPCL.Mpp.TimescaleTier BottomTier { get; set; }
        public int BottomYearStartMonth { get; set; }
        public void Copy(global::Velvario.MPPPCL.Mpp.Timescale p0) { }
        public int Height { get; set; }
        public int HeightRows { get; set; }
        public global::Velvario.MPPPCL.Mpp.TimescaleTier MiddleTier { get; set; }
        public void Repair() { }
        public int Show { get; set; }
        public int Size { get; set; }
        public global::Velvario.MPPPCL.Mpp.TimescaleTier TopTier { get; set; }
        public int WeekStart { get; set; }
    }
    public class TimescaleTier {  // name invented
        public int Count { get; set; }
        public int Label { get; set; }
        public global::Velvario.MPPPCL.Mpp.UnitsTypes Units { get; set; }
    }
    public enum TimescaleUnits { Hours, Days }
    public enum UnitsTypes { Days, Weeks, Months, Years, Quarters, Half_Years, Minutes, OneWeek, ThirdOfMonth, Quarter, None, HalfYear, ThreeMonth, Hour, Day, Week, Month, Minute, Year, MINUTES, HOURS, HALF_DAYS, DAYS, WEEKS, TWO_WEEKS, MONTHS, QUARTERS, HALF_YEARS }
}
