/*
 * Reports a successful operation. The message and the editable-field text start empty, extraInfo
 * stays null, and the error state starts cleared.
 */
using System.Web;

namespace Velvario.Web.AJAX
{
    public class SuccessPacket:Packet
    {
        public string SuccessMessage = "";
        public string EditableFields = "";
        public string extraInfo;

        public SuccessPacket()
            : base()
        {
            Error = false;
            this.ErrorMessage = "";
        }
    }
}
