/*
 * Fills the captions of a cloud document picker and records the current file location type from
 * the session. It then tries to read the signed-in user's name for the named cloud service; any
 * failure there is swallowed and leaves the name empty.
 */
using System;
using System.Web;

using Velvario.MPPPCL.Mpp;
using DorvaTix;
using Velvario.Web;

namespace Velvario.Web.AJAX
{
    public class CloudFilePickerPacket : Packet
    {
        public string ChooseDocumentLabel;
        public string OpenButtonLabel;
        public string SignOutLabel;
        
        public string CurrentLocation;
        public string UsernameLabel = "";

        public CloudFilePickerPacket(string cloudService)
        {
            Lang lang = Utils.LoadLanguage();

            ChooseDocumentLabel = Utils.LangValue(lang, "kChooseDocument");
            OpenButtonLabel = Utils.LangValue(lang, "kFile_Open");
            SignOutLabel = Utils.LangValue(lang, "kSignOut");

            FileLocation fileLocation = (FileLocation)(HttpContext.Current.Session["fileLocation"]);

            // Empty when the session holds no file location.
            CurrentLocation = fileLocation != null ? fileLocation.locationType.ToString() : "";

            try
            {
                CloudStorageConsumer consumer;
                // OneDrive has its own session key. Other services use the lowercased name plus
                // "Consumer", e.g. Box becomes boxConsumer.
                if (cloudService.ToLower() == "onedrive")
                {
                    consumer = HttpContext.Current.Session["CurrentOneDriveConsumer"] as CloudStorageConsumer;
                }
                else
                {
                    consumer = HttpContext.Current.Session[cloudService.ToLower() + "Consumer"] as CloudStorageConsumer;
                }
                                
                UsernameLabel = consumer.GetUser().Name;
            }
            catch
            {
            }    
        }
    }
}
