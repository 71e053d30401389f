/*
 * Holds the initial values of the task form view for one task, built on SwitchViewPacket. The
 * constructor marks it as task data and stores the view and default filter names. It clears the
 * navigation and effort flags and sets the text fields to empty, except the two baseline dates.
 */
namespace Velvario.Web.AJAX
{
    public class TaskFormsViewInitializationPacket : SwitchViewPacket
    {
        public bool EfortDriven;
        public bool HasPrevious;
        public bool HasNext;
        public int ID;
        public int TaskID;
        public string Duration;
        public string TaskName;
        public string Start;
        public string Finish;
        public string StartBaseline;
        public string FinishBaseline;
        public string StartActual;
        public string FinishActual;
        public string TaskType;
        public string PercentComplete;
        public string Priority;
        public string WBSCode;
        public string ConstraintName;
        public string ConstraintDate;

        /// <summary>
        /// TaskID is not set here and stays 0 until filled.
        /// </summary>
        public TaskFormsViewInitializationPacket(string viewName, string defaultFilterName)
            : base()
        {
            ID = 0;
            classType = Velvario.MPPPCL.Mpp.ClassType.Task;
            this.viewName = viewName;
            EfortDriven = false;
            HasNext = false;
            HasPrevious = false;
            Priority = "";
            Duration = "";
            TaskName = "";
            Start = "";
            Finish = "";
            ConstraintDate = "";
            ConstraintName = "";
            StartActual = "";
            FinishActual = "";
            // Baseline dates start as the literal N/A rather than empty, so that text shows until
            // a value is filled in.
            StartBaseline = "N/A";
            FinishBaseline = "N/A";
            TaskType = "";
            WBSCode = "";
            PercentComplete = "";
            this.defaultFilterName = defaultFilterName;
        }
    }
}
