/*
 * One resource row of the task properties dialog; all four values are kept as text and start
 * empty.
 */
namespace Velvario.Web.AJAX
{
    public class TaskPropertiesResources
    {
        public string ResourceName;
        public string AssignmentOwner;
        public string Units;
        public string Cost;
        public TaskPropertiesResources()
        {
            ResourceName = "";
            AssignmentOwner = "";
            Units = "";
            Cost = "";
        }
    }
}
