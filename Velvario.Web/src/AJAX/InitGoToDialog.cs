/*
 * Carries the captions, button text and four messages for a go-to dialog, starting with no error.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	/// <summary>
	/// Summary description for InitGoToDialog.
	/// </summary>
	public class InitGoToDialog : Packet
	{
		public string Name;
		public string DateLabel;
		public string ID;
		public string OK;
		public string Cancel;
        public string message1;
		public string message2;
        public string message3;
        public string message4;

		public InitGoToDialog ()
		{
			Error = false;
			ErrorMessage = "";
		}
	}
}
