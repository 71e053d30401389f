/*
 * Carries a task's predecessor entries in a list that starts empty, so it is never null, with the
 * inherited error state cleared.
 */
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class TaskFormPredecesorsPacket : Packet
    {
        public Velvario.MPPPCL.Support.Collections.ArrayList PredecesorsItems;
        public TaskFormPredecesorsPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            PredecesorsItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }
}
