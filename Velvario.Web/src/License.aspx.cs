/*
 * Shows the current license state and lets an administrator enter a new key. Page_Load takes a
 * snapshot of the global license result and fills all labels through SetLanguage. SetLanguage also
 * sets the lang field, which btnAccept_Click relies on later in the page lifecycle. An accepted
 * key is written to web.config through LicenseSettings and replaces Global.License for the whole
 * application.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Velvario.MPPPCL.Support.License;
using System.Net.NetworkInformation;
using Velvario.MPPPCL.Mpp;
using System.Web.Configuration;
using System.IO;

namespace Velvario.Web
{
    public partial class License : System.Web.UI.Page
    {
        /// <summary>
        /// License result captured at load and shown as the current type before any new key is
        /// tried.
        /// </summary>
        LicenseLogic.LicenseType mLT;
        MPPPCL.Mpp.Lang lang;

        protected void Page_Load(object sender, EventArgs e)
        {
            mLT = Global.License.Result;
            
            SetLanguage();
        }

        protected void btnAccept_Click(object sender, EventArgs e)
        {
            // An empty key is ignored without feedback here; the rfvKey validator carries the
            // message for that case.
            if (tbKey.Text.Length == 0)
            {
                return;
            }
            // The candidate key is validated with the current user count passed in, and only on
            // success is it saved and made the global license.
            LicenseLogic loc = new LicenseLogic(tbKey.Text, Global.License.currentProduct, 0);
            if (loc.IsValid(Global.Users.Count))
            {
                LicenseSettings.SaveKey(tbKey.Text);
                Global.License = loc;
                lblNotValid.Text = Utils.LangValue(lang, "kLicense_Text1");
                lblNotValid.Visible = true;
            }
            else
            {
                lblNotValid.Text = Utils.LangValue(lang, "kLicense_Text2");
                lblNotValid.Visible = true;
            }

            // The type label shows the candidate key's text even when that key was rejected.
            lblLicenseType.Text = loc.GetLicenseText(true);
        }

        void SetLanguage()
        {
            lang = Utils.LoadLanguage();

            lblLicenseTypeText.Text = Utils.LangValue(lang, "kFRMRegister_CurrentLicenseType") + ":";
            lblLicenseType.Text = mLT.ToString();

            string key = Global.HPPMode == true ? "kFRMRegister_GetLicenseHPP" : "kFRMRegister_GetLicense";
            lblGetLicense.Text = Utils.LangValue(lang, key);
            rfvKey.ErrorMessage = Utils.LangValue(lang, "kLicense_Text3");
            Image1.ImageUrl = Global.HPPMode == true ? "..\\Images\\HPS_title_block.png" : "..\\Images\\PVS_title_block.png";
            string text = "";
            // The user-limit warning appears only when the user count exactly equals the license
            // maximum, with %1 replaced by that maximum; an INVALID license overrides it with its
            // own text.
            if (Global.License.GetMaxUsers() == (Global.Users.Count))
            {
                text = Utils.LangValue(lang, "kLicense_Text4").Replace("%1", Global.License.GetMaxUsers().ToString());
            }
            if (Global.License.Result == LicenseLogic.LicenseType.INVALID)
            {
                text = Utils.LangValue(lang, "kLicense_Text5");
            }
            lblError.Text = text;
            btnAccept.Text = Utils.LangValue(lang, "kOK");

        }
    }

    public class LicenseSettings
    {

        public static string ReadKey()
        {
            string retVal = "";
            string key = "License_Key";

            // Opens the application's root web.config; if the appSettings section is missing, the
            // method returns an empty string.
            System.Configuration.Configuration rootWebConfigurationObj = WebConfigurationManager.OpenWebConfiguration("~");
            AppSettingsSection appSettingsSection = (AppSettingsSection)rootWebConfigurationObj.GetSection("appSettings");
            if (appSettingsSection != null)
            {
                if (appSettingsSection.Settings[key].Value != String.Empty)
                {
                    retVal = appSettingsSection.Settings[key].Value;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Expects a License_Key entry to already exist in appSettings, and saves the whole
        /// configuration file after setting it.
        /// </summary>
        public static void SaveKey(string strValue)
        {
            string key = "License_Key";

            System.Configuration.Configuration rootWebConfigurationObj = WebConfigurationManager.OpenWebConfiguration("~");
            AppSettingsSection appSettingsSection = (AppSettingsSection)rootWebConfigurationObj.GetSection("appSettings");
            if (appSettingsSection != null)
            {
                appSettingsSection.Settings[key].Value = strValue;
                rootWebConfigurationObj.Save();
            }
        }

        public static DateTime InstallDate()
        {
            // The install date is the creation date of the library under ~/bin, falling back to a
            // ..\bin path resolved against the current request; only the date part is returned.
            FileInfo fi = new FileInfo(HttpContext.Current.Server.MapPath("~/bin/VelvarioMPP_PCL.dll"));
            if (!fi.Exists)
            {
                fi = new FileInfo(HttpContext.Current.Server.MapPath("..\\bin\\VelvarioMPP_PCL.dll"));
            }
            return fi.CreationTime.Date;
        }

    }

}
