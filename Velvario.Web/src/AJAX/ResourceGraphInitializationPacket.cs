/*
 * Opens a resource graph view. The constructor fixes the screen type to the resource graph and the
 * item type to resources, records the view and filter names, and starts an empty resource list.
 */
using System.Collections.Generic;
using System.Web;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class ResourceGraphInitializationPacket : SwitchViewPacket
    {
        public List<ResourceGraphResource> resources;


        public ResourceGraphInitializationPacket(string viewName, string defaultFilterName)
        {
            viewType = ScreenTypes.ResourceGraph;
            classType = ClassType.Resource;
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
            resources = new List<ResourceGraphResource>();
        }

    }
}
