/*
 * Carries a resource's cost entries to the client in a list that starts empty, with the error
 * state cleared.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ResourceFormResourceCostPacket : Packet
    {
        public ArrayList ResourceCostItems;

        public ResourceFormResourceCostPacket()
            : base()
        {

            Error = false;
            ErrorMessage = "";
            ResourceCostItems = new ArrayList();
        }
    }
}
