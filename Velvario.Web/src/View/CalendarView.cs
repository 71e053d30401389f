/*
 * Builds the data for a five-week calendar grid over a project view. A CalendarView is made either
 * without a date, so that GetSwitchViewPacket opens on the week of the earliest visible task, or
 * with a chosen date. GetSwitchViewPacket finds the Sunday that starts the grid and keeps the leaf
 * tasks that overlap its 35 days, clipping those that run past either edge. It then lays out 35
 * CalendarDay cells and wraps each task that starts in a cell as a CalendarViewTask. Failures are
 * caught and reported inside the returned packet instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvario.Web.AJAX;

namespace Velvario.Web.View
{
    public class CalendarView : ISwitchView
    {
        private Velvario.MPPPCL.Mpp.MPPFile m_file;

        private Velvario.MPPPCL.Mpp.ViewData m_view;

		/// <summary>
		/// Date the header month and year come from. The 1900 value set by the first constructor is
		/// only a placeholder, since GetSwitchViewPacket replaces it when no date was selected.
		/// </summary>
		private DateTime m_startDate;
        /// <summary>
        /// Chooses which start rule GetSwitchViewPacket uses.
        /// </summary>
        private bool hasSelectedDate;
        private string defaultFilterName;//set if view is created from calendar tool - to apply the same filtering to the calendar view
        
        /// <summary>Creates CalendarView from calendar tool - default start is set to 1900,1,1. CalendarViewInitializationPacket updates object with start from starting time</summary>
        /// <param name="file">file holding tasks</param>
        /// <param name="view">view holding tasks</param>
        public CalendarView(Velvario.MPPPCL.Mpp.MPPFile file, Velvario.MPPPCL.Mpp.ViewData view, string defaultFilterName)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            m_file = file;
            m_view = view;
			m_startDate = new DateTime (1900, 1, 1);//null equivalent
            hasSelectedDate = false;//using default timeframe
            this.defaultFilterName = defaultFilterName;

        }

        /// <summary>Creates CalendarView starting from a selected date; the shown range begins on the Sunday of that date's week.</summary>
        public CalendarView(DateTime date, Velvario.MPPPCL.Mpp.MPPFile file, Velvario.MPPPCL.Mpp.ViewData view)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            // On this path defaultFilterName stays null, so the packet carries no filter name.
            m_file = file;
            m_view = view;

            m_startDate = date;
            hasSelectedDate = true;
        }

        /// <summary>
        /// Reading Language from m_file resource file
        /// </summary>
        /// <param name="returnPacket"></param>
        private void LangInit(CalendarViewInitializationPacket returnPacket)
        {
            // Slots follow month number minus one, which GetSwitchViewPacket relies on when it
            // picks the header month. The packet's arrays must already hold 12 months and 7
            // weekdays.
            returnPacket.months[0] = Utils.LangValue(m_file.Lang, "kMth_January");

            returnPacket.months[1] = Utils.LangValue(m_file.Lang, "kMth_February");

            returnPacket.months[2] = Utils.LangValue(m_file.Lang, "kMth_March");

            returnPacket.months[3] = Utils.LangValue(m_file.Lang, "kMth_April");

            returnPacket.months[4] = Utils.LangValue(m_file.Lang, "kMth_May");

            returnPacket.months[5] = Utils.LangValue(m_file.Lang, "kMth_June");

            returnPacket.months[6] = Utils.LangValue(m_file.Lang, "kMth_July");

            returnPacket.months[7] = Utils.LangValue(m_file.Lang, "kMth_August");

            returnPacket.months[8] = Utils.LangValue(m_file.Lang, "kMth_September");

            returnPacket.months[9] = Utils.LangValue(m_file.Lang, "kMth_October");

            returnPacket.months[10] = Utils.LangValue(m_file.Lang, "kMth_November");

            returnPacket.months[11] = Utils.LangValue(m_file.Lang, "kMth_December");

            // Weekdays start at Sunday (index 0), matching the Sunday-first columns of the grid.
            returnPacket.weekdays[0] = Utils.LangValue(m_file.Lang, "kDay_Sunday");

            returnPacket.weekdays[1] = Utils.LangValue(m_file.Lang, "kDay_Monday");

            returnPacket.weekdays[2] = Utils.LangValue(m_file.Lang, "kDay_Tuesday");

            returnPacket.weekdays[3] = Utils.LangValue(m_file.Lang, "kDay_Wednesday");

            returnPacket.weekdays[4] = Utils.LangValue(m_file.Lang, "kDay_Thursday");

            returnPacket.weekdays[5] = Utils.LangValue(m_file.Lang, "kDay_Friday");

            returnPacket.weekdays[6] = Utils.LangValue(m_file.Lang, "kDay_Saturday");
        }

        /// <summary>
        /// Get tasks, days and languages to display CalendarView
        /// </summary>
        /// <returns></returns>
        public SwitchViewPacket GetSwitchViewPacket()
        {
            // The packet is created before the try, so it is still returned with the view name if
            // building fails.
            CalendarViewInitializationPacket returnPacket = new CalendarViewInitializationPacket(m_view.Name, defaultFilterName);

            try
            {
                IList<Velvario.MPPPCL.Mpp.Task> viewTasks = Utils.GetVisibleTasksForView(m_view);
                List<Velvario.MPPPCL.Mpp.Task> filteredTasks = new List<MPPPCL.Mpp.Task>();
                List<CalendarViewTask> tasks = new List<CalendarViewTask>();
                List<CalendarDay> days = new List<CalendarDay>();

				DateTime returnDate = new DateTime();
				if (!hasSelectedDate)
				{
					// With no tasks the project start is used. Otherwise the loop below finds the
					// earliest task start, seeded with the first task.
					if (viewTasks.Count > 0)
						returnDate = viewTasks[0].Start.Date;
					else
						returnDate = m_file.ProjectHeader.StartDate;

					//calendar view starts at the earliest task start date
					foreach (Velvario.MPPPCL.Mpp.Task t in viewTasks)
						if (t.Start.Date < returnDate)
							returnDate = t.Start.Date;

					// The earliest start is stored before rolling back, so the header shows its
					// month even when that Sunday falls in the previous month.
					m_startDate = returnDate;
					//looping back to the Sunday of the day calendar opens
					while (returnDate.DayOfWeek != DayOfWeek.Sunday)
						returnDate = returnDate.AddDays(-1);
				}
				else //starting from date selected
				{
					returnDate = m_startDate;
					// A Wednesday rolls back three days; a Sunday stays as it is.
					while (returnDate.DayOfWeek != DayOfWeek.Sunday)
						returnDate = returnDate.AddDays(-1);
				}
				
				//setting dates shown in calendar
				DateTime endDate = new DateTime(returnDate.Year, returnDate.Month, returnDate.Day).AddDays(34.0);

                // endDate is midnight of the 35th day (Sunday plus 34), with the time stripped.
                // Only leaf tasks are kept: those inside the range as they are, and clones whose
                // ends are moved when they cross an edge. Tasks wholly before or after the range
                // are dropped.
                foreach (Velvario.MPPPCL.Mpp.Task t in viewTasks)
                    if (t.ChildTasks.Count == 0)
					{
						//if task is ongoing, it is shown from 8:00 of the first day in range
						if (t.Start.Date < returnDate && t.Finish.Date >= returnDate)
						{
							// Clipping is done on a clone rather than on t. UniqueID is copied so
							// the calendar entry keeps the source's ID. The start becomes 8:00 of
							// the first grid day, and a finish past the range becomes 17:00 of the
							// last day.
							Velvario.MPPPCL.Mpp.Task clone = (Velvario.MPPPCL.Mpp.Task)t.Clone();
							clone.UniqueID = t.UniqueID;
							if (clone.Start != null && clone.Finish != null)
							{
								clone.Start.Date = returnDate.AddHours(8);
								if (t.Finish.Date > endDate)
									clone.Finish.Date = endDate.AddHours(17.0);
								filteredTasks.Add(clone);
							}
						}
						else if (t.Start.Date >= returnDate && t.Finish.Date <= endDate)
							filteredTasks.Add(t);
						else if (t.Start.Date >= returnDate && t.Start.Date <= endDate && t.Finish.Date > endDate) //if starts in range and ends outside range
						{
							// The task starts inside the grid but ends after it, so only the
							// finish is clipped, to 17:00 of the last day.
							Velvario.MPPPCL.Mpp.Task clone = (Velvario.MPPPCL.Mpp.Task)t.Clone();
							clone.UniqueID = t.UniqueID;
							if (clone.Start != null && clone.Finish != null)
							{
								clone.Finish.Date = endDate.AddHours(17.0);
								filteredTasks.Add(clone);
							}
						}
					}
                
                DateTime date = new DateTime(returnDate.Year, returnDate.Month, returnDate.Day);

                //adding calendar days
                for (int i = 0; i < 35; i++)
                {
                    CalendarDay day = new CalendarDay(date);
                    // X is the week row and Y the weekday column: i = 9 gives (1, 2), the Tuesday
                    // of the second week.
                    day.position = new System.Drawing.Point(i / 7, i % 7);
                    // A task is attached only to the cell of its start day; how far it spans is
                    // carried by its cell range instead.
                    foreach (Velvario.MPPPCL.Mpp.Task t in filteredTasks)
                        if (t.Start.Date.Year == date.Year)
                            if (t.Start.Date.Month == date.Month)
                                if (t.Start.Date.Day == date.Day)
                                {
                                    CalendarViewTask task = new CalendarViewTask(t);
                                    day.AddTask(task);
                                    task.StartCellID = i;
                                    // EndCellID adds the span in whole days: a task starting in
                                    // cell 3 and finishing two days later ends in cell 5. Because
                                    // finishes were limited to the last day, it stays at most 34.
                                    task.EndCellID = i + (t.Finish.Date.Date - t.Start.Date.Date).Days;
                                    tasks.Add(task);
                                }
                    days.Add(day);
                    date = date.AddDays(1);
                }
                
                returnPacket.year = m_startDate.Year.ToString();
                LangInit(returnPacket);
                // Month runs from 1 to 12, so subtracting one gives the months index that LangInit
                // filled.
                returnPacket.month = returnPacket.months[m_startDate.Month - 1];
                returnPacket.days = days;
                returnPacket.tasks = tasks;

				// The first Sunday of the grid is sent as a short date string in the current
				// culture's format.
				returnPacket.startDate = returnDate.ToShortDateString();

				returnPacket.dateFormatPattern = m_file.OptionsViewDate.GetPattern().ToLower();   
            }
            catch (Exception x)
            {
                // A failure keeps whatever fields were already set and flags the packet, so
                // callers must check Error rather than catch exceptions.
                returnPacket.Error = true;
                returnPacket.ErrorMessage = x.Message;
               
            }
            
            return returnPacket;
        }
    }

    /// <summary>
    /// Information about a task for each entry
    /// </summary>
    public class CalendarViewTask
    {
        public double StartPercent;
        public double EndPercent;
        public string Duration { get; set; }
		public int ID {get; private set; }
		public string Name { get; private set; }
        public int StartCellID { get; set; }
        public int EndCellID { get; set; }
        public string Milestone;

        /// <summary>
        /// Create task with day information
        /// </summary>
        /// <param name="task"></param>
        public CalendarViewTask(Velvario.MPPPCL.Mpp.Task task)
        {
            // Name shows the task name with its duration after " ; ", except for milestones.
            Duration = task.Duration.ToString();

            Name = task.Name + " ; " + Duration;

            double startTime;
            double endTime;

            // Only whole hours are used; minutes are dropped. The percentages treat the day as
            // eight hours from 8 to 17 and remove one more hour when the span crosses noon: start
            // 8 gives (17-8-1)/8 = 1.0, and start 13 gives 0.5.
            startTime = task.Start.Date.Hour;

            endTime = task.Finish.Date.Hour;

            //finding percent for each task to fill out the day cell properly
            StartPercent = (startTime <= 12) ? (17.0 - startTime - 1) / 8.0 : (17.0 - startTime) / 8.0;
            // End 12 gives (12-8)/8 = 0.5, and end 17 gives (17-8-1)/8 = 1.0.
            EndPercent = (endTime <= 12) ? (endTime - 8.0) / 8.0 : (endTime - 8.0 - 1) / 8.0; 

            // Bool.ToString yields "True" or "False", so this string test picks out milestones,
            // whose name drops the duration.
            Milestone = task.Milestone.Bool.ToString();
            if (Milestone == "True")
                Name = task.Name;

            // The entry is identified by UniqueID, and clones carry the value of their source.
            ID = task.UniqueID;
        }

    }

    /// <summary>
    /// Holds day information for each day cell
    /// </summary>
    public class CalendarDay
    {
        public string date, day, month, year, weekday;
        public System.Drawing.Point position;
        public List<string> tasks;

        public CalendarDay(DateTime m_date)
        {
            // On the first of each month, a space and the culture's abbreviated month name are
            // appended, which marks month changes in the grid.
            date = m_date.Day.ToString();
            if (m_date.Day == 1)
            {
                string monthprefix = " ";
                monthprefix += m_date.ToString("MMM");
                date += monthprefix;
            }
            // day, month and year are zero-padded. weekday is the English enum name, not one of
            // the translated names from LangInit.
            day = m_date.ToString("dd");
            month = m_date.ToString("MM");
            year = m_date.ToString("yyyy");
            weekday = m_date.DayOfWeek.ToString();
            tasks = new List<string>();
            // position starts at (0, 0), and GetSwitchViewPacket sets the real cell.
            position = new System.Drawing.Point();
        }

        public void AddTask(CalendarViewTask task)
        {
            // Only the name is stored, so the day's list has the " ; duration" text but no cell
            // range.
            tasks.Add(task.Name);
        }
    }
}
