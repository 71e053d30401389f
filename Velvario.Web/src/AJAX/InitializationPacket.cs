/*
 * Carries the page startup settings: which bars to show, the theme path, mode flags, presentation
 * details and cloud or shared file identifiers. The class is marked serializable, and its fields
 * start at their default values.
 */
namespace Velvario.Web.AJAX
{
	using System;
	using System.Web;

	[Serializable]
	public class InitializationPacket : Packet
	{
		public bool showViewBar;
		public bool showTitle;
		public bool showMenu;
		public bool showToolbar;
		public string themePath;
		public bool isHppMode;
		public bool isTablet;
		public bool isPacketFromPresentation;
		public bool isPresenter;
		public string suggestedUsername;
		public string presentationId;
		public string welcomeMessage;
		public string pleaseInputUsername;
		public string joinPresentation;
		public string cloudLocation;
		public string sharedFileId;
	}
}
