namespace Velvario.Web.AJAX
{
	using System.Web;

    using Velvario.MPPPCL.Util;
    using Velvario.MPPPCL.Mpp;

	/// <summary>
	/// Summary description for AcceptLicensePacket.
	/// </summary>
	public class AcceptLicensePacket : Packet
	{
		/// <summary>
		/// Both labels stay null until the caller fills them in.
		/// </summary>
		public string licenseTypeLabel;
		public string licenseMessageLabel;
	}
}
