/*
 * Carries a task's resource entries in a list that starts empty, so it is never null, with the
 * inherited error state cleared.
 */
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class TaskFormResourcesPacket : Packet
    {
        public Velvario.MPPPCL.Support.Collections.ArrayList ResourceItems;
        public TaskFormResourcesPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            ResourceItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }
}
