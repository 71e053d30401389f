/*
 * Carries a task's resource work entries in a list that starts empty, with the inherited error
 * state cleared.
 */
namespace Velvario.Web.AJAX
{
    public class TaskFormResourceWorkPacket : Packet
    {
        public Velvario.MPPPCL.Support.Collections.ArrayList ResourceWorkItems;
        public TaskFormResourceWorkPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            ResourceWorkItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }
}
