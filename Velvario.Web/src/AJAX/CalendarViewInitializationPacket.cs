/*
 * Initial data for switching to the calendar view, marked as a standard-class calendar screen: the
 * days and tasks to draw, the shown month and year, localized month and weekday names, and the
 * date format.
 */
namespace Velvario.Web.AJAX
{
	using System.Collections.Generic;

	using Velvario.MPPPCL.Mpp;
	using EltaVo;
	using Velvario.Web.View;

	public class CalendarViewInitializationPacket : SwitchViewPacket
	{
		public List<CalendarDay> days;
		public List<CalendarViewTask> tasks;
		public string month;
		public string year;
		public string[] months;
		public string[] weekdays;
		public string startDate;
		public string dateFormatPattern;

		public CalendarViewInitializationPacket (string viewName, string defaultFilterName)
		{
			viewType = ScreenTypes.Calendar;
			classType = ClassType.Standard;

			// Sized for twelve month names and seven weekday names; every slot starts null until
			// filled.
			months = new string[12];
			weekdays = new string[7];

			this.viewName = viewName;
			this.defaultFilterName = defaultFilterName;
			month = "";
			year = "";
			dateFormatPattern = "";
			days = new List<CalendarDay> ();
			tasks = new List<CalendarViewTask> ();
		}
	}
}
