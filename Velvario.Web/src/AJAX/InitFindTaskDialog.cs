/*
 * Carries the captions of a find task dialog: search fields, match options, directions, comparison
 * operators, searchable columns and a message. The error state starts clear, and the captions
 * start null.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	/// <summary>
	/// Summary description for InitFindTaskDialog.
	/// </summary>
	public class InitFindTaskDialog : Packet
	{
		public string FindTask;

		public string FindWhat;
		public string LookIn;
		public string Text;

		public string Search;
		public string MatchCase;

		public string Close;

		public string Down;
		public string Up;

		public string Contains;
		public string Equals;
		public string DoesNotEqual;
		public string DoesNotContain;

		public string Name;
		public string Notes;
		public string ResourceName;

		public string Message;

		public InitFindTaskDialog ()
		{
			Error = false;
			ErrorMessage = "";
		}
	}
}
