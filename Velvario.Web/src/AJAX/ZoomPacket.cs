/*
 * A packet holding a zoom percentage that starts at 100, plus string fields named after zoom
 * choices and timescale units, which the constructor leaves null; the constructor only clears the
 * inherited error state.
 */
using Velvario.MPPPCL.Mpp;
using System.Web;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ZoomPacket : Packet
    {
        public string Title;
        public int Zoom = 100;
        public string ZoomTo;
        public string OneWeek;
        public string OneMonth;
        public string TwoWeeks;
        public string ThreeMonths;
        public string Weeks;
        public string Months;
        public string SelectedTask;
        public string EntireProject;
        public string Custom;
        public string Days;
        public string ThirdOfMonths;
        public string Quarters;
        public string Halfs;
        public string Years;
        public string OneYear;
        
        public ZoomPacket()
        {
            Error = false;
            ErrorMessage = "";
        }
    }
}
