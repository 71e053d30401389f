using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Rows for the task form's resource cost table; the list starts empty.
    /// </summary>
    public class TaskFormResourceCostPacket : Packet
    {
        public ArrayList ResourceCostItems;

        public TaskFormResourceCostPacket()
            : base()
        {

            Error = false;
            ErrorMessage = "";
            ResourceCostItems = new ArrayList();
        }
    }
}
