/*
 * Describes one input of a filter dialog: its name, prompt, value type, control kind and optional
 * combo entries, which start empty, unspecified or null.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	using EltaVo;
	using Velvario.MPPPCL.Mpp;
	using Velvario.MPPPCL.Support.Collections;

	public class FilterDialogEntry
	{
		public string EntryName;
		public string EntryMessage;
		public FilterValueType EntryType;
		public FilterControlType EntryControl;
		public ArrayList ComboEntries;

		public FilterDialogEntry ()
		{
			EntryName = "";
			EntryMessage = "";
			EntryType = FilterValueType.NotSpecified;
			EntryControl = FilterControlType.NotSpecified;
			ComboEntries = null;
		}
	}
}
