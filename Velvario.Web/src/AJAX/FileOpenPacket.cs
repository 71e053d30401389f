/*
 * Lists the ways a file can be opened in the open file dialog. For each source, the constructor
 * loads a caption and asks MenuItemsPacket.isEnabled, using the same key, whether to show it. It
 * counts the shown sources into NrOfOpenOptions and also loads a caption for open errors.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	/// <summary>
	/// Summary description for FileOpenPacket.
	/// </summary>
	public class FileOpenPacket : Packet
	{
		public string OpenUrl;
		public bool ShowOpenUrl;

		public string OpenGoogle;
		public bool ShowOpenGoogle;

		public string OpenBasecamp;
		public bool ShowOpenBasecamp;

		public string OpenOneDrive;
		public bool ShowOpenOneDrive;

		public string OpenDropbox;
		public bool ShowOpenDropbox;

		public string OpenBox;
		public bool ShowOpenBox;

		public string OpenODBC;
		public bool ShowOpenODBC;

		public string OpenMSPC;
		public bool ShowOpenMSPC;

		public string OpenMSPCOnline;
		public bool ShowOpenMSPCOnline;

		public string OpenLocal;
		public bool ShowOpenLocal;

		public string OpenSharepointServer;
		public bool ShowOpenSharepointServer;

		public string OpenSharepointOnline;
		public bool ShowOpenSharepointOnline;

		public string OpenError;

		public int NrOfOpenOptions;

		public FileOpenPacket ()
		{
			// Goes up by one for each enabled source: with all twelve sources enabled it reaches
			// 12, and with none it stays 0.
			int count = 0;
			Velvario.MPPPCL.Mpp.Lang lang = Velvario.Web.Utils.LoadLanguage();

			OpenDropbox = Utils.LangValue (lang, "kFile_OpenDropbox");
			// Caption and visibility share one key, so disabling that key hides the option and
			// lowers the count.
			ShowOpenDropbox = MenuItemsPacket.isEnabled ("kFile_OpenDropbox");
			if (ShowOpenDropbox) count++;
			
			OpenGoogle = Utils.LangValue (lang, "kFile_OpenGoogle");
			ShowOpenGoogle = MenuItemsPacket.isEnabled ("kFile_OpenGoogle");
			if (ShowOpenGoogle) count++;

			OpenBox = Utils.LangValue (lang, "kFile_OpenBox");
			ShowOpenBox = MenuItemsPacket.isEnabled ("kFile_OpenBox");
			if (ShowOpenBox) count++;


			OpenOneDrive = Utils.LangValue (lang, "kFile_OpenOneDrive");
			ShowOpenOneDrive = MenuItemsPacket.isEnabled ("kFile_OpenOneDrive");
			if (ShowOpenOneDrive) count++;

			// The key is spelled kFile_OpenBaseCamp, with a capital C, unlike the field name.
			OpenBasecamp = Utils.LangValue (lang, "kFile_OpenBaseCamp");
			ShowOpenBasecamp = MenuItemsPacket.isEnabled ("kFile_OpenBaseCamp");
			if (ShowOpenBasecamp) count++;

			OpenUrl = Utils.LangValue (lang, "kFile_OpenURL");
			ShowOpenUrl = MenuItemsPacket.isEnabled ("kFile_OpenURL");
			if (ShowOpenUrl) count++;

			OpenODBC = Utils.LangValue (lang, "kFile_ODBC");
			ShowOpenODBC = MenuItemsPacket.isEnabled ("kFile_ODBC");
			if (ShowOpenODBC) count++;

			OpenMSPC = Utils.LangValue (lang, "kFile_MSPC");
			ShowOpenMSPC = MenuItemsPacket.isEnabled ("kFile_MSPC");
			if (ShowOpenMSPC) count++;

			OpenMSPCOnline = Utils.LangValue (lang, "kFile_MSPConline");
			ShowOpenMSPCOnline = MenuItemsPacket.isEnabled ("kFile_MSPConline");
			if (ShowOpenMSPCOnline) count++;

			OpenLocal = Utils.LangValue (lang, "kFile_OpenLocal");
			ShowOpenLocal = MenuItemsPacket.isEnabled ("kFile_OpenLocal");
			if (ShowOpenLocal) count++;

			OpenSharepointServer = Utils.LangValue (lang, "kFile_SharepointServer");
			ShowOpenSharepointServer = MenuItemsPacket.isEnabled ("kFile_SharepointServer");
			if (ShowOpenSharepointServer) count++;

			OpenSharepointOnline = Utils.LangValue (lang, "kFile_SharepointOnline");
			ShowOpenSharepointOnline = MenuItemsPacket.isEnabled ("kFile_SharepointOnline");
			if (ShowOpenSharepointOnline) count++;


			// The error caption has no show flag and does not affect the count.
			OpenError = Utils.LangValue (lang, "kFile_OpenError");

			NrOfOpenOptions = count;
		}
	}
}
