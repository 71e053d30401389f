/*
 * Prepares an email changes dialog. It restores the last recipients from a request cookie and the
 * summary text and user from the session, loads captions from the given language, then tries to
 * read the open project's file name and the short language code. Each restored value falls back to
 * an empty string when its cookie or session entry is missing.
 */
using System;
using System.Web;

using Velvario.MPPPCL.Mpp;
using EltaVo;
using Velvario.MPPPCL.Util;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Summary description for EmailChangesPacket.
    /// </summary>
    public class EmailChangesSummaryPacket : Packet
    {
        public string recipientsList;
        public string changesContent;
        public string currentUser;
        public string currentFileName;
        public string currentLanguage;

        public string titleLabel;
        public string sendLabel;
        public string previewLabel;
        public string cancelLabel;

        public string recipientsLabel;
        public string customMessageLabel;
        public string recipientsDescription;
        public string customMessageDescription;
        public string previewDescription;

        public EmailChangesSummaryPacket(Lang lang)
            : base()
        {
            //previous values from cookies or empty strings
            this.recipientsList = (HttpContext.Current.Request.Cookies["TaskUpdateRecipients"] != null) ?
                HttpContext.Current.Request.Cookies["TaskUpdateRecipients"].Value : "";
            // Session values are turned into text with ToString, so the dialog receives the text
            // form of whatever object the session holds.
            this.changesContent = (HttpContext.Current.Session["TaskUpdateSummaryContent"] != null) ?
                HttpContext.Current.Session["TaskUpdateSummaryContent"].ToString() : "";
            this.currentUser = (HttpContext.Current.Session["TaskUpdateUser"] != null) ?
                HttpContext.Current.Session["TaskUpdateUser"].ToString() : "";

            //laguage
            this.recipientsLabel = lang.ValueForKey("kEmailChanges_Recipients");
            // Sample addresses are appended after the localized description to show that entries
            // are separated by commas.
            this.recipientsDescription = lang.ValueForKey("kEmailChanges_RecipientsDescription") + " (ex. user1@mail.example, user2@mail.example):";
            this.customMessageLabel = lang.ValueForKey("kEmailChanges_CustomMessage");
            this.customMessageDescription = lang.ValueForKey("kEmailChanges_CustomMessageDescription");
            this.previewDescription = lang.ValueForKey("kEmailChanges_PreviewDescription");
            this.titleLabel = lang.ValueForKey("kEmailChanges_Title");
            this.sendLabel = lang.ValueForKey("kFile_SendByEmail_Send");
            this.previewLabel = lang.ValueForKey("kEmailChanges_Preview");
            this.cancelLabel = lang.ValueForKey("kCancel");

            //form values
            try
            {
                // If opening the project throws, the error is swallowed and both currentFileName
                // and currentLanguage stay null, even though the language itself is already
                // loaded.
                MPPFile mppProject = Velvario.Web.Utils.OpenMppFile(String.Empty, String.Empty, lang);
                this.currentFileName = mppProject.mFileName;
                this.currentLanguage = lang.ShortLanguage;
            }
            catch
            {
            }
        }
    }
}
