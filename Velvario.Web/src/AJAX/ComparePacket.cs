/*
 * Collects the localized captions for a project compare dialog in the constructor: the title,
 * field labels, buttons and the names of the table kinds on offer. Every value comes from the
 * language passed in; nothing here reads the project.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	using EltaVo;
	using Velvario.MPPPCL.Mpp;
	using Velvario.MPPPCL.Util;
	using Velvario.Web.View;

	/// <summary>
	/// Summary description for ComparePacket.
	/// </summary>
	public class ComparePacket : Packet
	{
		public string Title;

		public string Project;
		public string Select;
		public string Column;
		public string Table;
		public string Browse;

		public string OK;
		public string Cancel;

		public string TableCost;
		public string TableEntry;
		public string TableHyperlink;
		public string TableSchedule;
		public string TableSummary;
		public string TableTracking;
		public string TableUsage;
		public string TableVariance;
		public string TableWork;

		public ComparePacket (Lang lang)
		{
			Title = lang.ValueForKey ("kCompare_Title");

			Project = lang.ValueForKey ("kCompare_Project");
			Select = lang.ValueForKey ("kCompare_Select");
			Column = lang.ValueForKey ("kCompare_Column");
			// A colon is appended to the table caption, so a value of Table becomes Table:.
			Table = lang.ValueForKey ("kTable") + ":";
			Browse = lang.ValueForKey ("kCompare_Browse");

			// The buttons go through Utils.LangValue, while the other captions call
			// lang.ValueForKey directly.
			OK = Utils.LangValue (lang, "kOK");
			Cancel = Utils.LangValue (lang, "kCancel");

			TableCost = lang.ValueForKey ("kTable_Cost");
			TableEntry = lang.ValueForKey ("kTable_Entry");
			TableHyperlink = lang.ValueForKey ("kTable_Hyperlink");
			TableSchedule = lang.ValueForKey ("kTable_Schedule");
			TableSummary = lang.ValueForKey ("kTable_Summary");
			TableTracking = lang.ValueForKey ("kTable_Tracking");
			TableUsage = lang.ValueForKey ("kTable_Usage");
			TableVariance = lang.ValueForKey ("kTable_Variance");
			TableWork = lang.ValueForKey ("kTable_Work");
		}
	}
}
