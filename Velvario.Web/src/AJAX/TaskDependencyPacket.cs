/*
 * Carries the localized labels for a task dependency dialog; the constructor clears the error
 * state inherited from Packet and then fills every label from the given language.
 */
using System;

namespace Velvario.Web.AJAX
{
    public class TaskDependencyPacket : Packet
    {
        public string Title;
        public string From;
        public string To;
        public string Type;
        public string Lag;
        public string Delete;

        public string Ok;
        public string Cancel;

        public TaskDependencyPacket(Velvario.MPPPCL.Mpp.Lang lang)
            : base()
        {
            Error = false;
            ErrorMessage = "";
            SetLanguage(lang);
        }

        /// <summary>
        /// The first five labels come from lang.ValueForKey and the rest through Utils.LangValue;
        /// lang must not be null, since its method is called directly.
        /// </summary>
        private void SetLanguage(Velvario.MPPPCL.Mpp.Lang lang)
        {
            Title = lang.ValueForKey("kTask_Dependency");
            From = lang.ValueForKey("kFRMPageSetup_View_Dates_From");
            To = lang.ValueForKey("kFRMPageSetup_View_Dates_To");
            Type = lang.ValueForKey("kFRMProperties_General_Type");
            Lag = lang.ValueForKey("kLag");
            Delete = Utils.LangValue(lang, "kDelete");

            Ok = Utils.LangValue(lang, "kOK");
            Cancel = Utils.LangValue(lang, "kCancel");

        }
    }
}
