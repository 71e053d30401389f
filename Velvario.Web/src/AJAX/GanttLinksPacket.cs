/*
 * Carries the Gantt chart links to draw, starting with an empty list.
 */
namespace Velvario.Web.AJAX
{
	using System.Collections.Generic;
	using System.Web;

	using Velvario.MPPPCL.Mpp;
	using EltaVo;

	public class GanttLinksPacket : SwitchViewPacket
	{		
		public List<GanttChartLink> links;

		public GanttLinksPacket () : base()
		{
			links = new List<GanttChartLink>();
		}
	}
}
