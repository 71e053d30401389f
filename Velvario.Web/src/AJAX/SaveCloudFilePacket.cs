/*
 * Reports a saved cloud file's name, page text and success message. The constructor sets nothing,
 * so all four stay null.
 */
using System.Web;

namespace Velvario.Web.AJAX
{
    public class SaveCloudFilePacket : Packet
    {
        public string mppFileName;
        public string pageTitle;
        public string pageHeader;
        public string SuccessMessage;
        public SaveCloudFilePacket() { }
    }
}
