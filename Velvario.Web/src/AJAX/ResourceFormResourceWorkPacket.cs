/*
 * Carries a resource's work entries to the client in a list that starts empty, with the error
 * state cleared.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ResourceFormResourceWorkPacket : Packet
    {
        public ArrayList ResourceWorkItems;


        public ResourceFormResourceWorkPacket()
            : base()
        {
            ResourceWorkItems = new ArrayList();
            Error = false;
            ErrorMessage = "";
        }
    }
}
