/*
 * Carries a task's notes text, starting empty with no error set.
 */
namespace Velvario.Web.AJAX
{
    public class TaskFormNotesPacket : Packet
    {
        public string Notes;
        public TaskFormNotesPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            Notes = "";
        }
    }
}
