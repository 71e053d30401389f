/*
 * Initial data for a task sheet view: a header row and body rows, with the view type, task class
 * and names fixed by the constructor; rows starts empty while header stays null until set.
 */
using Velvario.MPPPCL.Mpp;
using System.Collections.Generic;

namespace Velvario.Web.AJAX
{
    public class TaskSheetInitializationPacket : SwitchViewPacket
    {
        public GridRow header;
        public List<GridRow> rows;

        /// <summary>
        /// These labels default to empty at declaration.
        /// </summary>
        public string kUpdate = "";
        public string kExit = "";

        public TaskSheetInitializationPacket(string viewName, string defaultFilterName)
            : base()
        {
            viewType = ScreenTypes.TaskSheet;
            classType = ClassType.Task;
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
            rows = new List<GridRow>();
        }
    }
}
