/*
 * Holds the caption and product text for an about dialog, on top of Packet's error and session
 * fields; only attendantsLabel starts set, to an empty string.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

    using Velvario.MPPPCL.Util;
	using Velvario.MPPPCL.Mpp;
    using Velvario.MPPPCL.TP;
    using Velvario.MPPPCL.Support.Collections;


    public class AboutPacket : Packet
	{
		public string titleLabel;
		public string actionButtonLabel;
		public string versionLabel;
		public string productName;
		
		public string copyrightLabel;
		public string copyrightTextLabel;

		public string licensesLabel;
		public string sessionsLabel;

        public string attendantsLabel = "";
	}
}
