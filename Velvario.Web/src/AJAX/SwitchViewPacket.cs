using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Base of the packets that switch the page to a view: the view's name and screen, the kind of
    /// items it shows, the filter it starts with and the plan it belongs to.
    /// </summary>
    public class SwitchViewPacket : Packet
    {
        public string viewName;
        public string defaultFilterName;
        public string mppID;
        public ScreenTypes viewType;
        public ClassType classType;

        public SwitchViewPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            // During an online presentation the view's packet says so, and asks for the user's name while there is
            // none (what SwitchUpperView marks before the view's packet replaces its own).
            IsPacketFromPresentation = !string.IsNullOrEmpty(HttpContext.Current.Session["presentationId"] as string);
            if (IsPacketFromPresentation && string.IsNullOrEmpty(HttpContext.Current.Session["presentationName"] as string))
            {
                CustomInfo = "NeedsId";
            }
        }
    }
}
