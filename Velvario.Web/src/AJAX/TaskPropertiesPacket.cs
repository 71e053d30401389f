/*
 * Carries one task's properties dialog to the page: four flags, its fields as display strings, and
 * lists of custom fields, predecessors and resources. The constructor clears the inherited error
 * state and creates Lang.
 */
using System.Web;
using Velvario.Web.AJAX;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Task properties dialog data; the localized captions are kept separately in Lang. The arrays
    /// stay null until they are assigned.
    /// </summary>
    public class TaskPropertiesPacket : Packet
    {
        public bool IsRecurringTaskSummary;
        public bool MarkTaskAsMilestone;
        public bool HideTaskBar;
        public bool RollUpGantt;
        public string Name;
        public string Start;
        public string Finish;
        public string Duration;
        public string Notes;
        public string PercentComplete;
        public string Priority;
        public string Deadline;
        public string ConstraintType;
        public string ConstraintDate;
        public string TaskType;
        public string WBSCode;
        public string Calendar;
        public TaskPropertiesLangPacket Lang;
        public TaskPropertiesCustomField[] CustomFields;
        public TaskPropertiesPredecesor[] Predecesors;
        public TaskPropertiesResources[] Resources;

        public TaskPropertiesPacket()
            : base()
        {
            Error = false;
            ErrorMessage = "";
            // Lang is created here, unlike the arrays, so its captions can be filled in at once
            // without a null check.
            Lang = new TaskPropertiesLangPacket();
        }
    }
}
