/*
 * Carries a view-picking dialog to the client: its localized title, button labels and list of view
 * names. Every text field starts empty and the error flag starts cleared.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;



namespace Velvario.Web.AJAX
{
    public class MoreViewsPacket : Packet
    {
        public string title;
        public string viewString;
        public string applyString;
        public string closeString;
        public string[] viewNames;


        public MoreViewsPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            title = "";
            viewString = "";
            // viewNames stays null, not an empty array, until a caller fills it, so the client
            // must allow for a missing list.
            viewNames = null;
            closeString = "";
            applyString = "";
        }
    }
}
