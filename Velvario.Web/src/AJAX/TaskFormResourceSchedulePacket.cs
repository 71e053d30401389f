/*
 * Carries a task's resource schedule entries in a list that starts empty, with the inherited error
 * state cleared.
 */
namespace Velvario.Web.AJAX
{
    public class TaskFormResourceSchedulePacket : Packet
    {
        public Velvario.MPPPCL.Support.Collections.ArrayList ResourceScheduleItems;
        public TaskFormResourceSchedulePacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            ResourceScheduleItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }
}
