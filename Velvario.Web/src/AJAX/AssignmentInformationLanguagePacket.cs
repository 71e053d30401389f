/*
 * Holds the captions for an assignment information dialog: one string per field label, plus tab,
 * title and button text. It does not derive from Packet, so it carries no error or session state
 * of its own.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	public class AssignmentInformationLanguagePacket
	{
		public string General;
		public string Tracking;
		public string Notes;
		public string Close;
		public string Title;

		public string Task;
		public string Resource;

		public string Work;
		public string WorkComplete;
		public string ActualWork;
		public string RemainingWork;
		public string ActualStart;
		public string ActualFinish;
		public string ActualCost;
		public string CostRateTable;
		public string Units;
		public string WorkContour;
		public string Start;
		public string Finish;
		public string BookingType;
		public string Cost;
		public string AssignmentOwner;

		/// <summary>
		/// Every caption starts empty, so a label that is never filled in reads as empty text
		/// rather than null.
		/// </summary>
		public AssignmentInformationLanguagePacket()
		{
			General = "";
			Tracking = "";
			Notes = "";
			Close = "";
			Title = "";
			Task = "";
			Resource = "";
			Work = "";
			WorkComplete = "";
			ActualWork = "";
			RemainingWork = "";
			ActualStart = "";
			ActualFinish = "";
			ActualCost = "";
			CostRateTable = "";
			Units = "";
			WorkContour = "";
			Start = "";
			Finish = "";
			BookingType = "";
			Cost = "";
			AssignmentOwner = "";
		}
	}
}
