/*
 * Opens a resource usage view with two grids. The constructor fixes the screen type and the item
 * type to resources, records the names and creates empty left and right row lists. The left header
 * stays null until set.
 */
using System.Collections.Generic;
using System.Web;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class ResourceUsageInitializationPacket : SwitchViewPacket
    {
        public GridRow leftViewHeader;
        public List<GridRow> leftViewRows;
        public List<GridRow> rightViewRows;


        public ResourceUsageInitializationPacket(string viewName, string defaultFilterName)
        {
            viewType = ScreenTypes.ResourceUsage;
            classType = ClassType.Resource;
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
            leftViewRows = new List<GridRow>();
            rightViewRows = new List<GridRow>();
        }

    }
}
