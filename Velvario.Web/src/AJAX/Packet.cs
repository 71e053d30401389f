/*
 * Base class for the AJAX packets. SessionExpired is fixed at construction, set to true when the
 * session holds no mppFile entry.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

    using Velvario.MPPPCL.Mpp;
	using Velvario.MPPPCL.Util;
	using EltaVo;

	public class Packet
	{
        public bool Error = false;
		public string ErrorMessage;
		public bool SessionExpired = HttpContext.Current.Session["mppFile"] == null;

		public bool IsPacketFromPresentation;
		public string CustomInfo;

	}
}
