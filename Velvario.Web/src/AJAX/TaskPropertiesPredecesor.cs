/*
 * One predecessor row of the task properties dialog: ID, lag, type and task name, starting at 0
 * and empty strings.
 */
using System;

namespace Velvario.Web.AJAX
{
    public class TaskPropertiesPredecesor
    {
        public int ID;
        public string Lag;
        public string Type;
        public string TaskName;
        public TaskPropertiesPredecesor()
        {
            ID = 0;
            Lag = "";
            Type = "";
            TaskName = "";
        }
    }
}
