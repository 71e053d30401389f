/*
 * Records where a file came from (path or ID, unique ID, version, user and source type) and keeps
 * the current one in ASP.NET session state under "fileLocation". The constructor clears any stored
 * location, so the usual order is to construct, fill the fields, then Commit.
 */
namespace Velvario.Web
{
	public class FileLocation
	{
		public string fileIdOrPath;
		public string fileUniqueId;
		public string fileVersion;
		public string user;
		public enum FileLocationType { GoogleDrive, Dropbox, Box, OneDrive, Basecamp, URL, Upload, ProjectOnline, SharePoint, Unknown, Local };
		public FileLocationType locationType = FileLocationType.Unknown;

		public FileLocation()
		{
			FileLocation.ClearLocation();
		}

		/// <summary>
		/// With no argument, this acts only when a session location exists. It then resets
		/// OnTaskUpdate and changesWereMade to false and clears the entry. With an argument, only
		/// the session entry is cleared.
		/// </summary>
		public static void ClearLocation(FileLocation location = null)
		{
			if (location == null)
			{
				if (System.Web.HttpContext.Current == null)
				{
					return;
				}
				object loc = System.Web.HttpContext.Current.Session["fileLocation"];
				if (loc == null)
				{
					return;
				}
				location = (FileLocation) System.Web.HttpContext.Current.Session["fileLocation"];
				System.Web.HttpContext.Current.Session["OnTaskUpdate"] = false;
				System.Web.HttpContext.Current.Session["changesWereMade"] = false;
			}
			if (System.Web.HttpContext.Current != null)
			{
				System.Web.HttpContext.Current.Session["fileLocation"] = null;
			}
		}
		public void Commit()
		{
			// Commit stores this instance by reference and needs a current HttpContext.
			System.Web.HttpContext.Current.Session["fileLocation"] = this;
		}
		public bool IsCloudLocation()
		{
			// URL, Upload, ProjectOnline, Basecamp, Local and Unknown count as non-cloud here.
			return (this.locationType == FileLocationType.GoogleDrive ||
					this.locationType == FileLocationType.OneDrive ||
					this.locationType == FileLocationType.Dropbox ||
					this.locationType == FileLocationType.Box || 
					this.locationType == FileLocationType.SharePoint);
		}

	}
}
