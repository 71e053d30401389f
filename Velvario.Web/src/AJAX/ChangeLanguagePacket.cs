/*
 * Carries the captions, the language list and the default choice for a language selection dialog,
 * starting with no error.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	public class ChangeLanguagePacket : Packet
	{
		public string OkButton;
		public string title;
		public string CancelButton;
		public string SelectLanguage;
		public string[] Languages;
		public string DefaultLanguage;

		public ChangeLanguagePacket()
			: base ()
		{
			Error = false;
			ErrorMessage = "";
		}
	}
}
