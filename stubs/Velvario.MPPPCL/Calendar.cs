#pragma warning disable
namespace Velvario.MPPPCL.Mpp
{
    public class MPXCalendar {
        public global::Velvario.MPPPCL.Mpp.MPXCalendar BaseCalendar { get; set; }
        public string BaseCalendarName { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList CalendarExceptions { get; set; }
        public double GetIntervalDuration(System.DateTime p0, System.DateTime p1) { throw null; }
        public string Name { get; set; }
        public int ResourceID { get; set; }
        public void SetWorkingDay(int p0, bool p1) { }
        public int UniqueID { get; set; }
        public global::Velvario.MPPPCL.Mpp.MPXCalendarException addCalendarException() { throw null; }
        public global::Velvario.MPPPCL.Mpp.MPXCalendarHours addCalendarHours(int p0) { throw null; }
        public global::Velvario.MPPPCL.Mpp.MPXCalendarHours getCalendarHours(int p0) { throw null; }
        public bool isWorkingDate(System.DateTime p0) { throw null; }
        public bool isWorkingDay(int p0) { throw null; }
        public bool isWorkingRange(System.DateTime p0, System.DateTime p1) { throw null; }
    }
    public class MPXCalendarException {
        public System.DateTime FromDate { get; set; }
        public System.DateTime FromTime1 { get; set; }
        public System.DateTime FromTime2 { get; set; }
        public bool IsWorking { get; set; }
        public void SetInterval(System.DateTime p0, System.DateTime p1, global::Velvario.MPPPCL.Mpp.IntervalType p2) { }
        public System.DateTime ToDate { get; set; }
        public System.DateTime ToTime1 { get; set; }
        public System.DateTime ToTime2 { get; set; }
    }
    public class MPXCalendarHours {
        public System.DateTime FromTime1 { get; set; }
        public System.DateTime FromTime2 { get; set; }
        public void SetInterval(System.DateTime p0, System.DateTime p1, global::Velvario.MPPPCL.Mpp.IntervalType p2) { }
        public System.DateTime ToTime1 { get; set; }
        public System.DateTime ToTime2 { get; set; }
    }
}
