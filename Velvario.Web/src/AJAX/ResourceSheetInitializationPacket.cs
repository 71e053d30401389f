/*
 * Opens a resource sheet view. The constructor fixes the screen type and the item type to
 * resources, records the names and starts an empty row list; header stays null until set.
 */
using System.Collections.Generic;
using System.Web;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class ResourceSheetInitializationPacket : SwitchViewPacket
    {
        public GridRow header;
        public List<GridRow> rows;


        public ResourceSheetInitializationPacket(string viewName, string defaultFilterName)
        {
            viewType = ScreenTypes.ResourceSheet;
            classType = ClassType.Resource;
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
            rows = new List<GridRow>();
        }

    }
}
