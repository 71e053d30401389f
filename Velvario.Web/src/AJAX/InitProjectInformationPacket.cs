using System.Web;
using Velvario.Web.AJAX;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Project information dialog: localized captions and the plan's dates, calendar, priority and
    /// scheduling direction, all as display strings.
    /// </summary>
    public class InitProjectInformationPacket : Packet
    {
        public string LangCalendar;
        public string LangCurrentdate;
        public string LangFinishdate;
        public string LangPriority;
        public string LangSchedulefrom;
        public string LangStartdate;
        public string LangStatusdate;
        public string LangClose;
        public string LangProjectStatistics;

        public string FinishDate;
        public string StartDate;
        public string StatusDate;
        public string Calendar;
        public string Priority;
        public string ScheduleForm;
        public string LabelTask;
        public string title;

        public InitProjectInformationPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
        }
    }
}
