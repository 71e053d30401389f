/*
 * Sends a list of assignment bars along with Packet's error and session fields; the constructor
 * starts the list empty so callers can add bars without a null check.
 */
namespace Velvario.Web.AJAX
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Web;

	using Velvario.MPPPCL.Mpp;
    using Velvario.MPPPCL.Util;
	using Velvario.Web.View;
	using Velvario.MPPPCL.TP;

	public class AssignmentBarsPacket : Packet
	{
		public IList<AssignmentBar> assignmentBars;

		public AssignmentBarsPacket () : base ()
		{
			assignmentBars = new List<AssignmentBar> ();
		}
	}
}
