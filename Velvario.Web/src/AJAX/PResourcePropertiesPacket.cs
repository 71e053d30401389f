/*
 * Returns a resource's name to the client. ResourceName stays null until set, and the error state
 * starts cleared.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class PResourcePropertiesPacket : Packet
    {
        public string ResourceName;

        public PResourcePropertiesPacket()
            : base()
        {

            Error = false;
            ErrorMessage = "";

        }
    }
}
