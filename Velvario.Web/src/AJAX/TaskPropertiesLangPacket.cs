/*
 * Holds the localized labels of the task properties dialog: its section titles, then the field
 * labels for general, predecessor, resource, advanced and custom field data, plus the buttons. It
 * is a plain class, not a Packet, so it carries no error state. The constructor only sets each
 * label to an empty string, leaving the caller to fill them.
 */
using System;

namespace Velvario.Web.AJAX
{
    public class TaskPropertiesLangPacket
    {
        public string TaskInformation;
        public string General;
        public string Predecessors;
        public string Resources;
        public string Advanced;
        public string Notes;
        public string CustomField;

        public string Name;
        public string Duration;
        public string PercentComplete;
        public string Priority;
        public string Dates;
        public string Start;
        public string Finish;

        public string OK;
        public string Cancel;

        public string RollUpGannt;
        public string HideTaskBar;

        public string TaskName;
        public string Lag;
        public string Type;

        public string ResourceName;
        public string AssignmentOwner;
        public string Units;
        public string Cost;

        public string Deadline;
        public string ConstraintType;
        public string ConstraintDate;
        public string TaskType;
        public string Calendar;
        public string WBSCode;
        public string MarkTaskAsMilestone;

        public string CustomFieldName;
        public string Value;

        /// <summary>
        /// Every field starts as an empty string, so a label the caller never fills is empty rather
        /// than null.
        /// </summary>
        public TaskPropertiesLangPacket()
        {
            TaskInformation = "";
            General = "";
            Predecessors = "";
            Resources = "";
            Advanced = "";
            Notes = "";
            CustomField = "";

            Name = "";
            Duration = "";
            PercentComplete = "";
            Priority = "";
            Dates = "";
            Start = "";
            Finish = "";

            OK = "";
            Cancel = "";

            RollUpGannt = "";
            HideTaskBar = "";

            TaskName = "";
            Lag = "";
            Type = "";

            ResourceName = "";
            AssignmentOwner = "";
            Units = "";
            Cost = "";

            Deadline = "";
            ConstraintType = "";
            ConstraintDate = "";
            TaskType = "";
            Calendar = "";
            WBSCode = "";
            MarkTaskAsMilestone = "";

            CustomFieldName = "";
            Value = "";
        }
    }
}
