/*
 * Initial data for switching to the Gantt view: a header row, the grid rows and the task links;
 * the constructor starts rows empty and leaves header and links null.
 */
namespace Velvario.Web.AJAX
{
	using System.Collections.Generic;

	using Velvario.MPPPCL.Mpp;
	using EltaVo;

	public class GanttChartInitializationPacket : SwitchViewPacket
	{
		public GridRow header;
		public List<GridRow> rows;

        public string TaskLinks;

        public GanttChartInitializationPacket (string viewName, string defaultFilterName)
		{
			viewType = ScreenTypes.Gantt;
			classType = ClassType.Standard;

			this.viewName = viewName;
			this.defaultFilterName = defaultFilterName;
			rows = new List<GridRow> ();
		}
	}
}
