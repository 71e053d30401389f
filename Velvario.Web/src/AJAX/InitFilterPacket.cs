/*
 * Carries the setup for applying a filter: the filter name, whether a dialog is needed, the dialog
 * title and rows, and the requested values. Both lists start empty.
 */
namespace Velvario.Web.AJAX
{
    using Velvario.MPPPCL.Support.Collections;
	using System.Web;

	/// <summary>
	/// Summary description for InitFilterPacket.
	/// </summary>
	public class InitFilterPacket : Packet
	{
		public bool HasDialog;
		public string Title;

		public string FilterName;
		public ArrayList FiltersRequestValues;
		public ArrayList FilterRows;

		public InitFilterPacket ()
		{
			Error = false;
			ErrorMessage = "";
			Title = "";
			HasDialog = false;
			FiltersRequestValues = new ArrayList ();
			FilterRows = new ArrayList ();
		}
	}
}
