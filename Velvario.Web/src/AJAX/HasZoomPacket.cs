/*
 * Reports zoom availability; HasZoom is computed once in the constructor and does not follow later
 * changes.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	public class HasZoomPacket : Packet
	{
		public bool HasZoomIn;
		public bool HasZoomOut;
		public bool HasZoom;

		public HasZoomPacket ()
		{
			Error = false;
			ErrorMessage = "";
			HasZoomIn = false;
			HasZoomOut = false;
			HasZoom = HasZoomIn && HasZoomOut;
		}
	}
}
