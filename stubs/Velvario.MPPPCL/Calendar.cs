// Part of the stand-in for the maker's class library (Velvario.MPPPCL): calendars and working time.
using System;
using System.Collections.Generic;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.MPPPCL.Mpp
{
    /// <summary>
    /// A working-time calendar. Days are numbered as in Microsoft Project XML: 1 = Sunday ...
    /// 7 = Saturday. A day that was never set follows the base calendar, and a calendar without
    /// a base follows the standard calendar (Monday to Friday, 8:00-12:00 and 13:00-17:00).
    /// Exceptions come first: the calendar's own, then the base calendar's.
    /// </summary>
    public class MPXCalendar
    {
        private readonly bool?[] workingDays = new bool?[8];
        private readonly MPXCalendarHours[] dayHours = new MPXCalendarHours[8];
        private string baseCalendarName;
        private int nextExceptionKey;

        public MPXCalendar()
        {
            CalendarExceptions = new SortedList();
        }

        public MPXCalendar BaseCalendar { get; set; }

        public string BaseCalendarName
        {
            get { return BaseCalendar != null ? BaseCalendar.Name : baseCalendarName; }
            set { baseCalendarName = value; }
        }

        /// <summary>Exceptions in the order they were added (the key is that order).</summary>
        public SortedList CalendarExceptions { get; set; }

        public string Name { get; set; }
        public int ResourceID { get; set; }
        public int UniqueID { get; set; }

        /// <summary>The standard calendar: Monday to Friday, 8:00-12:00 and 13:00-17:00.</summary>
        internal static MPXCalendar CreateStandard(string name)
        {
            MPXCalendar cal = new MPXCalendar();
            cal.Name = name;
            for (int day = 1; day <= 7; day++)
            {
                bool working = day != 1 && day != 7;
                cal.SetWorkingDay(day, working);
                MPXCalendarHours hours = cal.addCalendarHours(day);
                if (working)
                {
                    hours.AddInterval(new TimeSpan(8, 0, 0), new TimeSpan(12, 0, 0));
                    hours.AddInterval(new TimeSpan(13, 0, 0), new TimeSpan(17, 0, 0));
                }
            }
            return cal;
        }

        public void SetWorkingDay(int day, bool working)
        {
            if (day >= 1 && day <= 7)
                workingDays[day] = working;
        }

        /// <summary>Starts a new, empty set of hours for the day (replacing any earlier one).</summary>
        public MPXCalendarHours addCalendarHours(int day)
        {
            MPXCalendarHours hours = new MPXCalendarHours();
            if (day >= 1 && day <= 7)
                dayHours[day] = hours;
            return hours;
        }

        /// <summary>The day's hours: its own, else the base calendar's, else the standard ones.</summary>
        public MPXCalendarHours getCalendarHours(int day)
        {
            return GetCalendarHours(day, 0);
        }

        MPXCalendarHours GetCalendarHours(int day, int depth)
        {
            if (day < 1 || day > 7)
                return null;
            if (dayHours[day] != null && (workingDays[day] != true || dayHours[day].Intervals.Count > 0))
                return dayHours[day];
            if (workingDays[day] == null && BaseCalendar != null && BaseCalendar != this && depth < 10)
                return BaseCalendar.GetCalendarHours(day, depth + 1);
            MPXCalendarHours standard = new MPXCalendarHours();
            foreach (TimeSpan[] interval in DayIntervals(day))
                standard.AddInterval(interval[0], interval[1]);
            return standard;
        }

        public MPXCalendarException addCalendarException()
        {
            MPXCalendarException ex = new MPXCalendarException();
            CalendarExceptions.Add(nextExceptionKey++, ex);
            return ex;
        }

        public bool isWorkingDay(int day)
        {
            return day >= 1 && day <= 7 && DayIntervals(day).Count > 0;
        }

        public bool isWorkingDate(DateTime date)
        {
            return GetDateIntervals(date).Count > 0;
        }

        /// <summary>True when there is any working time between start and finish.</summary>
        public bool isWorkingRange(DateTime start, DateTime finish)
        {
            return WorkingMinutes(start, finish) > 0;
        }

        /// <summary>Working hours between start and finish (0 when finish is not after start).</summary>
        public double GetIntervalDuration(DateTime start, DateTime finish)
        {
            return WorkingMinutes(start, finish) / 60.0;
        }

        /// <summary>Working intervals of one weekday, ignoring exceptions.</summary>
        internal List<TimeSpan[]> DayIntervals(int day)
        {
            return DayIntervals(day, 0);
        }

        private List<TimeSpan[]> DayIntervals(int day, int depth)
        {
            bool? working = workingDays[day];
            if (working == false)
                return new List<TimeSpan[]>();
            if (working == true && dayHours[day] != null && dayHours[day].Intervals.Count > 0)
                return dayHours[day].Intervals;
            if (BaseCalendar != null && BaseCalendar != this && depth < 10)
            {
                if (working == null || BaseCalendar.DayIntervals(day, depth + 1).Count > 0)
                    return BaseCalendar.DayIntervals(day, depth + 1);
            }
            return StandardIntervals(working == true || (working == null && day != 1 && day != 7));
        }

        private static List<TimeSpan[]> StandardIntervals(bool working)
        {
            List<TimeSpan[]> list = new List<TimeSpan[]>();
            if (working)
            {
                list.Add(new[] { new TimeSpan(8, 0, 0), new TimeSpan(12, 0, 0) });
                list.Add(new[] { new TimeSpan(13, 0, 0), new TimeSpan(17, 0, 0) });
            }
            return list;
        }

        /// <summary>The exception covering the date: this calendar's first, then the base's.</summary>
        internal MPXCalendarException FindException(DateTime date)
        {
            MPXCalendar cal = this;
            for (int depth = 0; cal != null && depth < 10; depth++)
            {
                foreach (MPXCalendarException ex in cal.CalendarExceptions.Values)
                {
                    if (ex.Covers(date))
                        return ex;
                }
                cal = cal.BaseCalendar == cal ? null : cal.BaseCalendar;
            }
            return null;
        }

        /// <summary>Working intervals of the date (times of day), exceptions included.</summary>
        internal List<TimeSpan[]> GetDateIntervals(DateTime date)
        {
            MPXCalendarException ex = FindException(date);
            if (ex != null)
            {
                if (!ex.IsWorking)
                    return new List<TimeSpan[]>();
                return ex.Intervals.Count > 0 ? ex.Intervals : StandardIntervals(true);
            }
            return DayIntervals((int)date.DayOfWeek + 1);
        }

        /// <summary>Working minutes between start and finish.</summary>
        internal double WorkingMinutes(DateTime start, DateTime finish)
        {
            if (finish <= start)
                return 0;
            double total = 0;
            for (DateTime day = start.Date; day < finish; day = day.AddDays(1))
            {
                foreach (TimeSpan[] interval in GetDateIntervals(day))
                {
                    DateTime from = day + interval[0];
                    DateTime to = day + interval[1];
                    if (from < start) from = start;
                    if (to > finish) to = finish;
                    if (to > from)
                        total += (to - from).TotalMinutes;
                }
                if (day.Year >= 9999)
                    break;
            }
            return total;
        }

        /// <summary>
        /// The moment reached after the given working minutes from start. With nextStart the
        /// result moves on to the start of the next working interval when it falls at the end of
        /// one (the start of a following period); otherwise it stays at that end (a finish).
        /// </summary>
        internal DateTime AddWorkingMinutes(DateTime start, double minutes, bool nextStart)
        {
            double left = Math.Max(0, minutes);
            DateTime day = start.Date;
            // Ten years without working time means the calendar has none at all.
            for (int i = 0; i < 3660; i++, day = day.AddDays(1))
            {
                foreach (TimeSpan[] interval in GetDateIntervals(day))
                {
                    DateTime from = day + interval[0];
                    DateTime to = day + interval[1];
                    if (to <= start)
                        continue;
                    if (from < start) from = start;
                    double available = (to - from).TotalMinutes;
                    if (left < available || (left == available && !nextStart))
                        return from.AddMinutes(left);
                    left -= available;
                }
            }
            return start.AddMinutes(minutes);
        }

        /// <summary>Sorts a set of intervals, turning an end at midnight into 24:00.</summary>
        internal static TimeSpan[] MakeInterval(DateTime from, DateTime to)
        {
            TimeSpan f = from.TimeOfDay;
            TimeSpan t = to.TimeOfDay;
            if (t <= f)
                t = t.Add(TimeSpan.FromDays(1));
            if (t > TimeSpan.FromDays(1))
                t = TimeSpan.FromDays(1);
            return new[] { f, t };
        }

        internal static void SetIntervalAt(List<TimeSpan[]> list, int index, DateTime from, DateTime to)
        {
            TimeSpan[] interval = MakeInterval(from, to);
            while (list.Count <= index)
                list.Add(null);
            list[index] = interval;
            list.RemoveAll(i => i == null);
            list.Sort((a, b) => a[0].CompareTo(b[0]));
        }

        internal static int IntervalIndex(IntervalType type)
        {
            switch (type)
            {
                case IntervalType.TWO: return 1;
                case IntervalType.THREE: return 2;
                default: return 0;
            }
        }

        internal static void SetTimeAt(List<TimeSpan[]> list, int index, bool end, DateTime value)
        {
            DateTime from = end ? TimeAt(list, index, false) : value;
            DateTime to = end ? value : (index < list.Count ? TimeAt(list, index, true) : value);
            SetIntervalAt(list, index, from, to);
        }

        internal static DateTime TimeAt(List<TimeSpan[]> list, int index, bool end)
        {
            if (index >= list.Count)
                return DateTime.MinValue;
            TimeSpan t = list[index][end ? 1 : 0];
            if (t >= TimeSpan.FromDays(1))
                t = TimeSpan.Zero;
            return DateTime.MinValue.Add(t);
        }
    }

    /// <summary>
    /// A date range that works differently from the normal week: non-working, or working with
    /// its own hours (8:00-12:00 and 13:00-17:00 when none are given).
    /// </summary>
    public class MPXCalendarException : MPXCalendarHours
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public bool IsWorking { get; set; }

        /// <summary>
        /// Whether the exception covers the day of the given date. A ToDate exactly at midnight
        /// after FromDate ends the day before.
        /// </summary>
        internal bool Covers(DateTime date)
        {
            DateTime last = ToDate;
            if (last > FromDate && last.TimeOfDay == TimeSpan.Zero)
                last = last.AddTicks(-1);
            if (last < FromDate)
                last = FromDate;
            return date.Date >= FromDate.Date && date.Date <= last.Date;
        }
    }

    /// <summary>The working hours of one weekday (up to three intervals through SetInterval).</summary>
    public class MPXCalendarHours
    {
        internal readonly List<TimeSpan[]> Intervals = new List<TimeSpan[]>();

        public DateTime FromTime1 { get { return MPXCalendar.TimeAt(Intervals, 0, false); } set { MPXCalendar.SetTimeAt(Intervals, 0, false, value); } }
        public DateTime ToTime1 { get { return MPXCalendar.TimeAt(Intervals, 0, true); } set { MPXCalendar.SetTimeAt(Intervals, 0, true, value); } }
        public DateTime FromTime2 { get { return MPXCalendar.TimeAt(Intervals, 1, false); } set { MPXCalendar.SetTimeAt(Intervals, 1, false, value); } }
        public DateTime ToTime2 { get { return MPXCalendar.TimeAt(Intervals, 1, true); } set { MPXCalendar.SetTimeAt(Intervals, 1, true, value); } }

        public void SetInterval(DateTime from, DateTime to, IntervalType type)
        {
            MPXCalendar.SetIntervalAt(Intervals, MPXCalendar.IntervalIndex(type), from, to);
        }

        /// <summary>Adds one more working interval (times of day).</summary>
        internal void AddInterval(TimeSpan from, TimeSpan to)
        {
            Intervals.Add(MPXCalendar.MakeInterval(DateTime.MinValue.Add(from), DateTime.MinValue.Add(to)));
            Intervals.Sort((a, b) => a[0].CompareTo(b[0]));
        }
    }
}
