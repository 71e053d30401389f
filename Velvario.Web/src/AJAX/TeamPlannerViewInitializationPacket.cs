/*
 * Initial data for the team planner view: a header row and body rows, marked as resource data,
 * with rows starting empty and header null until set.
 */
using Velvario.MPPPCL.Mpp;
using System.Collections.Generic;

namespace Velvario.Web.AJAX
{
    public class TeamPlannerViewInitializationPacket : SwitchViewPacket
    {
        public GridRow header;
        public List<GridRow> rows;

        public TeamPlannerViewInitializationPacket(string viewName, string defaultFilterName)
            : base()
        {
            viewType = ScreenTypes.TeamPlanner;
            // Resource, not Task, unlike the other view packets in this set.
            classType = ClassType.Resource;
            this.viewName = viewName;
            this.defaultFilterName = defaultFilterName;
            rows = new List<GridRow>();
        }
    }
}
