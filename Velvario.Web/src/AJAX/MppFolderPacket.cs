/*
 * Returns folder options to the client as one string. Options stays null until a caller sets it,
 * and the error state starts cleared.
 */
using System.Web;
using Velvario.Web.AJAX;
using EltaVo;


namespace Velvario.Web.AJAX
{
    public class MppFolderPacket : Packet
    {
        public string Options;


        public MppFolderPacket()
            : base()
        {

            Error = false;
            ErrorMessage = "";
        }
    }
}
