using System.Web;
using Velvario.Web.AJAX;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Holds the labels for a zoom choice dialog, from one week up to the entire project. All six
    /// strings start empty for a caller to fill.
    /// </summary>
    public class PVPZoomToDialogItems : SwitchViewPacket
    {
        public string OneWeek;
        public string TwoWeek;
        public string OneMonth;
        public string ThreeMonth;
        public string OneYear;
        public string EntireProject;


        public PVPZoomToDialogItems() : base()
        {
            OneMonth = "";
            OneWeek = "";
            OneYear = "";
            ThreeMonth = "";
            TwoWeek = "";
            EntireProject = "";
        }
    }
}
