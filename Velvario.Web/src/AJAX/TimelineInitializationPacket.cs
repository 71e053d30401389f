/*
 * Initial data for the timeline view: it fixes the view type as Timeline and the class as task and
 * stores the view and default filter names.
 */
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class TimelineInitializationPacket : SwitchViewPacket
    {
        public TimelineInitializationPacket(string viewName, string defaultFilterName)
            : base()
        {
            viewType = ScreenTypes.Timeline;
            classType = ClassType.Task;
            
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
        }
    }
}
