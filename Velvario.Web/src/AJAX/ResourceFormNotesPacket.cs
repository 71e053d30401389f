/*
 * Returns a resource's notes to the client. Notes starts as an empty string and the error state
 * starts cleared.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ResourceFormNotesPacket : Packet
    {
        public string Notes;

        public ResourceFormNotesPacket()
            : base()
        {

            Error = false;
            ErrorMessage = "";
            Notes = "";
        }
    }
}
