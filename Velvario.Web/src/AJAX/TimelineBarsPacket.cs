/*
 * Carries the bars of a timeline view, each a TimelineBar with its task's unique id, timeline row,
 * name, date text and style map, plus labels and a row count. The packet starts with an empty bar
 * list and offers CompareTasks to order tasks by start day.
 */
using Velvario.MPPPCL.Mpp;
using System;
using System.Collections.Generic;

namespace Velvario.Web.AJAX
{
    public class TimelineBarsPacket : Packet
    {
        //Temp(Setting for display labels for timeline task bars)
        public bool DisplaysLabel;

        public IList<TimelineBar> TimelineBars;
        public int Rows;
        public string StartText;
        public string FinishText;
        public string StartLabel;
        public string FinishLabel;
        public string AddTasksLabel;

        public TimelineBarsPacket()
            : base()
        {
            TimelineBars = new List<TimelineBar>();
        }

        /// <summary>
        /// Compares only the date part of Start, so tasks starting at 09:00 and 17:00 on one day
        /// compare as equal; a negative result means x starts on an earlier day. Its signature fits
        /// Comparison&lt;Task&gt;.
        /// </summary>
        public static int CompareTasks(Task x, Task y)
        {
            return x.Start.Date.CompareTo(y.Start.Date);
        }
    }

    [Serializable()]
    public class TimelineBar
    {
        private int _taskUniqueId;
        private int _timelineRow;
        private string _taskName;
        private string _taskDates;
        private string _html;
        /// <summary>
        /// The constructor stores the caller's dictionary reference, so later changes to that
        /// dictionary show here.
        /// </summary>
        private Dictionary<string, string> _barStyle;

        public int TaskUniqueId
        {
            get { return _taskUniqueId; }
            set { _taskUniqueId = value; }
        }
        public int TimelineRow
        {
            get { return _timelineRow; }
            set { _timelineRow = value; }
        }
        public string TaskName
        {
            get { return _taskName; }
            set { _taskName = value; }
        }
        public string TaskDates
        {
            get { return _taskDates; }
            set { _taskDates = value; }
        }
        public string Html
        {
            get { return _html; }
            set { _html = value; }
        }
        public Dictionary<string, string> BarStyle
        {
            get { return _barStyle; }
            set { _barStyle = value; }
        }

        /// <summary>
        /// Html is not set here and stays null until assigned.
        /// </summary>
        public TimelineBar(int uniqueId, int row, string name, string dates, Dictionary<string, string> style)
        {
            TaskUniqueId = uniqueId;
            TimelineRow = row;
            TaskName = name;
            TaskDates = dates;
            BarStyle = style;
        }
    }
}
