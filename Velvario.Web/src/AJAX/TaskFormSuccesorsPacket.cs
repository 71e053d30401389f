/*
 * Carries a task's successor entries in a list that starts empty, so it is never null, with the
 * inherited error state cleared.
 */
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class TaskFormSuccesorsPacket : Packet
    {
        public Velvario.MPPPCL.Support.Collections.ArrayList SuccesorsItems;
        public TaskFormSuccesorsPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            SuccesorsItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }

    }
}
