/*
 * Builds the localized labels for a dialog that asks which kind of OneDrive account to sign in
 * with.
 */
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class OneDriveChooseAccountPacket : Packet
    {
        public string LabelTitle;
        public string LabelWhatSignIn;
        public string LabelOneDriveDescription;
        public string LabelOneDriveBusinessDescription;
        public string LabelCancelButton;

        public OneDriveChooseAccountPacket()
            : base()
        {
            // The language is loaded once and reused for all five lookups, so every label comes
            // from that one loaded language.
            var language = Utils.LoadLanguage();

            LabelTitle = Utils.LangValue(language, "kOneDrive_ChooseAccountType");
            LabelWhatSignIn = Utils.LangValue(language, "kOneDrive_WhatSignIn");
            LabelOneDriveDescription = Utils.LangValue(language, "kOneDrive_MicrosoftAccount");
            LabelOneDriveBusinessDescription = Utils.LangValue(language, "kOneDrive_WorkSchoolAccount");
            LabelCancelButton = Utils.LangValue(language, "kCancel");
        }
    }
}
