/*
 * Carries a resource's schedule entries to the client in a list that starts empty, with the error
 * state cleared.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ResourceFormResourceSchedulePacket : Packet
    {
        public ArrayList ResourceScheduleItems;


        public ResourceFormResourceSchedulePacket()
            : base()
        {
            ResourceScheduleItems = new ArrayList();
            Error = false;
            ErrorMessage = "";
        }
    }
}
