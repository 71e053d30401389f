/*
 * Carries one assignment's fields as display strings, its own error flag and message, and a nested
 * caption set; it does not derive from Packet.
 */
namespace Velvario.Web.AJAX
{
	using System.Web; 

	/// <summary>
	/// Summary description for AssignmentInformationnPacket.
	/// </summary>
	public class AssignmentInformationPacket
	{
		public bool Error;
		public string ErrorMessage;

		public string Task;
		public string Resource;

		public string Notes;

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

		public AssignmentInformationLanguagePacket Lang;

		/// <summary>
		/// Only the error state and the caption set are initialized here; the value fields stay
		/// null until a caller fills them.
		/// </summary>
		public AssignmentInformationPacket()
		{
			Error = false;
			ErrorMessage = "";
			Lang = new AssignmentInformationLanguagePacket();
		}
	}
}
