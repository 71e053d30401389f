/*
 * Opens a network diagram view. The constructor fixes the screen type to the network diagram and
 * the item type to tasks, records the view, filter and zoom values, and starts empty task and line
 * lists for the caller to fill.
 */
using System.Collections.Generic;
using System.Web;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class NetworkDiagramInitializationPacket : SwitchViewPacket
    {
        public List<NetworkDiagramTask> tasks;
        public List<NetworkDiagramLine> lines;
        public int Zoom;


        public NetworkDiagramInitializationPacket(string viewName, string defaultFilterName, int zoom)
        {
            viewType = ScreenTypes.NetworkDiagram;
            classType = ClassType.Task;
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
            tasks = new List<NetworkDiagramTask>();
            lines = new List<NetworkDiagramLine>();
            Zoom = zoom;
        }

    }
}
