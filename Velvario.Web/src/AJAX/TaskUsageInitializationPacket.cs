/*
 * Initial data for the task usage view, split into a left grid with header and rows and a right
 * grid of rows. The constructor fixes the view type and task class, stores the names, creates both
 * row lists empty and leaves the three cells null.
 */
using Velvario.MPPPCL.Mpp;
using System.Collections.Generic;

namespace Velvario.Web.AJAX
{
    public class TaskUsageInitializationPacket : SwitchViewPacket
    {
        public GridRow leftViewHeader;
        public List<GridRow> leftViewRows;
        public List<GridRow> rightViewRows;
        /// <summary>
        /// Kept apart from the row lists; null until the caller sets them.
        /// </summary>
        public GridCell StandardWorking;
        public GridCell NonWorkingCell;
        public GridCell StandardChildCell;

        public TaskUsageInitializationPacket(string viewName, string defaultFilterName)
            : base()
        {
            viewType = ScreenTypes.TaskUsage;
            classType = ClassType.Task;
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
            leftViewRows = new List<GridRow>();
            rightViewRows = new List<GridRow>();
            StandardWorking = null;
            NonWorkingCell = null;
            StandardChildCell = null;
        }
    }
}
