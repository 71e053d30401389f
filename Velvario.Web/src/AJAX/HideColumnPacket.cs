using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Labels of the hide column dialog and the titles of the active table's columns; the list
    /// starts empty.
    /// </summary>
    public class HideColumnPacket : Packet
    {
        public string titleLabel;
        public string actionButtonLabel;
        public string cancelButtonLabel;
        public ArrayList columns;

        public HideColumnPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            columns = new ArrayList();
        }
    }
}
