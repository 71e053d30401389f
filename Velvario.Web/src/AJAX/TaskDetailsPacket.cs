/*
 * Holds one task's values for the task details view on top of the view-switching data of
 * SwitchViewPacket. The constructor marks the packet as task data, records the view and default
 * filter names, and sets the main text fields to empty strings.
 */
namespace Velvario.Web.AJAX
{
    public class TaskDetailsPacket : SwitchViewPacket
    {
        public bool EfortDriven;
        public bool HasPrevious;
        public bool HasNext;
        public int ID;
        public int TaskID;
        public string TaskName;
        public string Start;
        public string Finish;
        public string Duration;
        public string PercentComplete;
        public string Notes;
        public string Resources;
        public string Work;
        public string Predecessors;
        public string sDuration;
        public string sStart;
        public string sFinish;
        public string sWork;
        public string sResources;
        public string sNotes;
        public string sPercentComplete;
        public string sPredecessors;
        public bool EditingAllowed;
        public bool TaskNameEditable;
        public bool PercentEditable;
        public bool NotesEditable;
        public bool IsSummaryTask;

        /// <summary>
        /// Work and the s-prefixed strings are not set here and stay null until filled; TaskID and
        /// the flags keep their defaults of 0 and false.
        /// </summary>
        public TaskDetailsPacket(string viewName, string defaultFilterName)
            : base()
        {
            ID = 0;
            classType = Velvario.MPPPCL.Mpp.ClassType.Task;
            this.viewName = viewName;
            Duration = "";
            TaskName = "";
            Start = "";
            Finish = "";
            PercentComplete = "";
            this.defaultFilterName = defaultFilterName;
            Notes = "";
            Resources = "";
            Predecessors = "";
        }
    }
}
