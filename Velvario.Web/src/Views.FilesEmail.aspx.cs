/*
 * Static web methods of the Views page that act on the plan held in the ASP.NET session: opening a
 * plan from a server folder, a URL, a cloud share link or ODBC, starting or closing a plan,
 * entering task update mode, building share links, preparing the compare report, and tracking
 * edits. Each method gets the current plan with Utils.OpenMppFile and an empty path, and the open
 * methods record where the plan came from in a FileLocation that UpdateMessage, ShareLink and
 * SaveSharepointDocument later read from the "fileLocation" session key. Other state also passes
 * between calls through session keys, among them "changesWereMade", the cloud consumer entries and
 * the email summary flags. Failures are mostly reported in the returned packet's Error and
 * ErrorMessage rather than thrown.
 */
using System;
using System.IO;
using System.Globalization;
using System.Web;
using Velvario.Web.View;
using Velvario.Web.AJAX;
using DorvaTix;
using System.Web.Services;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web
{
	public partial class Views : System.Web.UI.Page
    {
        /************** WEB METHODS *********************/
        [WebMethod]
        public static string UpdateMessage()
        {
            // Puts the session's plan into task update mode and returns the name of the view to
            // switch to; every message it returns instead starts with a colon, so a caller can
            // tell it from a view name.
            Lang l = Utils.LoadLanguage();

            MPPFile mf = Utils.OpenMppFile(string.Empty, string.Empty, l);
            if (mf == null)
            {
                // With no plan loaded, the message keeps real line breaks, while the message at
                // the end of the method turns them into "<br>".
                return ":" + HttpUtility.HtmlDecode(l.ValueForKey("kUpdate_Msg2")).Replace("\\n", "\n");
            }
            if (mf.IsEditable)
            {
                try
                {
                    FileLocation fileLocation = (FileLocation)HttpContext.Current.Session["fileLocation"];
                    if (fileLocation != null)
                    {
                        // Only these five location types get a permission check and a version
                        // check; for any other type the plan is switched to task update mode as it
                        // stands.
                        if (fileLocation.locationType == FileLocation.FileLocationType.Local
                            ||
                            fileLocation.locationType == FileLocation.FileLocationType.Box
                            ||
                            fileLocation.locationType == FileLocation.FileLocationType.OneDrive
                            ||
                            fileLocation.locationType == FileLocation.FileLocationType.Dropbox
                            ||
                            fileLocation.locationType == FileLocation.FileLocationType.SharePoint
                            )
                        {
                            string cloudtype = fileLocation.locationType.ToString().ToLower();
                            // For OneDrive the consumer the user chose in SetOneDriveAccountType
                            // (personal or business) wins; otherwise the entry is keyed by the
                            // lowercased type, for example "dropboxConsumer".
                            object consumerEntry = cloudtype == "onedrive" && HttpContext.Current.Session["CurrentOneDriveConsumer"] != null ? HttpContext.Current.Session["CurrentOneDriveConsumer"] : HttpContext.Current.Session[cloudtype + "Consumer"];
                            CloudStorageConsumer cloudconsumer = consumerEntry as CloudStorageConsumer;
                            if (cloudconsumer != null && !cloudconsumer.HasPermissionToEditFile(fileLocation.fileIdOrPath))
                            {
                                // A OneDrive plan gets its own message, and every other type gets
                                // the plain forbidden text.
                                return cloudtype != "onedrive" ? ":" + l.ValueForKey("kUpdate_Forbidden") : ":" + l.ValueForKey("kUpdate_OneDriveLimitations");
                            }
                            // Editable fields stay hidden while the cloud copy is compared and
                            // perhaps reloaded, and are shown again further down only once the
                            // plan is in edit mode.
                            HttpContext.Current.Session["showEditableFields"] = false;
                            CloudItem item = cloudconsumer != null ? cloudconsumer.GetFileMetadata(fileLocation.fileIdOrPath) : null;
                            
                            // A version that differs from the one stored when the plan was opened
                            // means the cloud file has changed since then.
                            if (item != null && item.fileVersion != fileLocation.fileVersion)
                            {
                                // reopen the file first
                                // it could've been changed at the meantime
                                OpenCloudDocument(cloudtype, fileLocation.fileIdOrPath);

                                // following the reopen, the change tracking is initialized
                                // so set it back to false
                                HttpContext.Current.Session["changesWereMade"] = false;
                            }

                            // Fetches the session's plan again so that the task sheet changed
                            // below belongs to the plan OpenCloudDocument reloaded, and not to the
                            // copy read at the top of the method.
                            mf = Utils.OpenMppFile(String.Empty, string.Empty, l);
                            HttpContext.Current.Session["isInEditMode"] = true;
                            HttpContext.Current.Session["showEditableFields"] = true;
                        }
                    }
                    HttpContext.Current.Session["OnTaskUpdate"] = true;
                    // Gives the Task Sheet view the "Task Update" table and marks the view, so the
                    // returned view name opens that table.
                    ViewData view = mf.Views[l.ValueForKey("kView_Task_Sheet")];
                    view.Table = new Table("Task Update", false, l);
                    view.TableName = view.Table.Name;
                    view.IsTaskUpdate = true;

                    return view.Name;
                }
                catch
                {
                }
            }
            // Reached when the plan is not editable, and also when the task update block above
            // throws, because its catch is empty.
            return ":" + (mf != null && mf.IsEditable ? l.ValueForKey("kUpdate_Msg1").Replace("\\n", "<br>") : HttpUtility.HtmlDecode(l.ValueForKey("kUpdate_Msg2")).Replace("\\n", "<br>"));
        }

        [WebMethod]
        public static OneDriveChooseAccountPacket OneDriveChooseAccount()
        {
            // The packet is built by its own constructor; the method takes no input.
            return new OneDriveChooseAccountPacket();
        }

        [WebMethod]
        public static string SetOneDriveAccountType(string accountType, string action)
        {
            string authUri = "";
            // An accountType other than "regular" or "business" changes nothing and returns an
            // empty string.
            switch (accountType)
            {
                case "regular":
                    // For a personal account the personal consumer becomes the current one and no
                    // authorization URI is needed, so an empty string is returned.
                    HttpContext.Current.Session["CurrentOneDriveConsumer"] = HttpContext.Current.Session["onedriveConsumer"];
                    break;
                case "business":
                    HttpContext.Current.Session["CurrentOneDriveConsumer"] = HttpContext.Current.Session["onedrivebusinessConsumer"];
                    // These flags let the next page load after the business sign-in know which
                    // cloud and which action ("saveas" limits the file picker to .MPP) the request
                    // was for.
                    HttpContext.Current.Session["backFromAuth"] = true;
                    HttpContext.Current.Session["postedCloudType"] = "onedrive";
                    if (action != "") HttpContext.Current.Session["postedCloudAction"] = action;
                    if (action == "saveas") HttpContext.Current.Session["postedFileExtensions"] = ".MPP";

                    OneDriveBusinessForWebConsumer consumer = HttpContext.Current.Session["CurrentOneDriveConsumer"] as OneDriveBusinessForWebConsumer;
                    // Returns the authorize URI with response_type, the app's client_id and an
                    // empty redirect_uri parameter at the end.
                    authUri = consumer.config.authorizeUri + "?response_type=code&client_id=" + consumer.config.appKey + "&redirect_uri=";
                    break;
            }
            return authUri;
        }

		[Obsolete("This method is based on the old SharePoint model. The one in CloudStorage_PCL library is used instead and it requires no special treatment for SharePoint")]
		[WebMethod]
		public static SuccessPacket OpenSharepointDocument(string fileId)
		{
			// Opens the SharePoint document fileId with the consumer stored under
			// "SharepointAuthorizationState" and records its location for the save below.
			SuccessPacket s = new SuccessPacket();
			try
			{
				EltaVo.SharepointOnline cloudConsumer = (EltaVo.SharepointOnline)HttpContext.Current.Session["SharepointAuthorizationState"];
				System.IO.Stream spFile = cloudConsumer.GetDocument(fileId);
				System.IO.Stream stream = spFile;
				Lang l = Utils.LoadLanguage();
				// The file name is everything after the last "/" of fileId, for example "plan.mpp"
				// from "/Docs/plan.mpp".
				string fileName = fileId.Substring(fileId.LastIndexOf("/") + 1);
				MPPFile mf = Utils.OpenMppFile(stream, fileName, string.Empty, l);
				
				FileLocation fileLocation = new FileLocation();
				fileLocation.locationType = FileLocation.FileLocationType.SharePoint;
				fileLocation.fileIdOrPath = fileId;
				// The site URL joined to fileId is what SaveSharepointDocument parses back into a
				// Uri, so it must remain an absolute URL.
				fileLocation.fileUniqueId = cloudConsumer.site.Url + fileId;
				fileLocation.Commit();
			}
			catch (Exception ex)
			{
				s.Error = true;
				s.ErrorMessage = ex.Message;
			}
			return s;
		}

		[Obsolete("This method is based on the old SharePoint model. The one in CloudStorage_PCL library is used instead and it requires no special treatment for SharePoint")]
		[WebMethod]
		public static SaveCloudFilePacket SaveSharepointDocument(string name, string saveType, string fileId = null, bool fromQuickSave = false)
		{
			// Serializes the session's plan as MPP or XML and uploads it over the SharePoint
			// document recorded in fileLocation.fileUniqueId.
			Lang l = Utils.LoadLanguage();
			SaveCloudFilePacket packet = new SaveCloudFilePacket();

			// A missing or blank saveType means "mpp"; the value is lowercased, so "XML" and "xml"
			// are the same.
			if (saveType == null || saveType.Trim() == string.Empty) saveType = "mpp";
			saveType = saveType.ToLower();
			try
			{
				MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, l);

				if (name == null) name = "NewHPP365File";
				// The extension is added only if it is not there yet, so "plan" becomes "plan.mpp"
				// and "plan.MPP" stays as it is.
				if (!(name.ToLower().EndsWith("." + saveType))) name += "." + saveType;

				byte[] arrBytes = null;
				MemoryStream stream = new MemoryStream();
				// Only "mpp" and "xml" produce bytes; for any other type arrBytes stays null and
				// building ms1 throws, which ends in the general catch below.
				switch (saveType)
				{
					case "mpp":
						stream = new MemoryStream();
						try
						{
							// An MPP save that throws is tried once more into a fresh stream, so
							// bytes from the failed attempt are not kept; a second failure goes to
							// the outer catch.
							mppFile.Save(stream, "MPP");
						}
						catch
						{
							stream = new MemoryStream();
							mppFile.Save(stream, "MPP");
						}
						arrBytes = stream.ToArray();
						break;
					case "xml":
						stream = new MemoryStream();
						mppFile.Save(stream, "XML");
						arrBytes = stream.ToArray();
						break;
				}
				EltaVo.SharepointOnline cloudConsumer = (EltaVo.SharepointOnline)HttpContext.Current.Session["SharepointAuthorizationState"];
				string uniqueId = ((FileLocation)HttpContext.Current.Session["fileLocation"]).fileUniqueId;
				// AbsolutePath drops the site's scheme and host, leaving the server-relative path
				// the update call is given.
				Uri uri = new Uri(uniqueId);
				System.IO.MemoryStream ms1 = new System.IO.MemoryStream(arrBytes);
				cloudConsumer.UpdateDocument(uri.AbsolutePath, ms1);
				if (packet.SuccessMessage == null) packet.SuccessMessage = Utils.LangValue(l, "kFile_SavedMsg");
				packet.mppFileName = mppFile.mFileName;
				packet.pageTitle = Global.ProductName + " - " + mppFile.mFileName + " (SharePoint)";
				packet.pageHeader = Global.ProductName + " - " + mppFile.ProjectHeader.ProjectTab;
				// After a successful upload the plan counts as unchanged again, so ChangesWereMade
				// reports "false".
				HttpContext.Current.Session["changesWereMade"] = false;
			}
			catch (System.Net.WebException)
			{
				// A web error from the upload is shown as the forbidden message and not as the raw
				// exception text.
				packet.Error = true;
				packet.ErrorMessage = Utils.LangValue(l, "kUpdate_Forbidden");
			}
			catch (Exception exc)
			{
				packet.Error = true;
				packet.ErrorMessage = exc.Message;
			}

			return packet;
		}



        [WebMethod]
        public static string ShareLink()
        {
            Lang l = Utils.LoadLanguage();
            // The not-supported message is returned unless a branch below builds a link; a missing
            // location, a missing consumer or an unhandled type all keep it.
            string result = l.ValueForKey("kShareLink_LocationNotSupported");
            if (HttpContext.Current.Session["fileLocation"] != null)
            {
                FileLocation fileLocation = (FileLocation)HttpContext.Current.Session["fileLocation"];
                switch (fileLocation.locationType)
                {
                    case FileLocation.FileLocationType.OneDrive:
                        CloudStorageConsumer cloudConsumer = HttpContext.Current.Session["CurrentOneDriveConsumer"] as CloudStorageConsumer;
                        if (cloudConsumer != null)
                        {
                            string baseUrl = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
                            // Removes this web method's name from the request path, so that
                            // ".../Views.aspx/ShareLink" becomes ".../Views.aspx" and the link
                            // opens the page itself.
                            baseUrl = baseUrl.Replace("/ShareLink", "").Replace("/EmailLink", "").Replace("/OpenCloudDocument", "");
                            result = baseUrl + "?mppFile=" + cloudConsumer.GenerateShareUrlParam(new CloudItem { Id = fileLocation.fileIdOrPath, FullPath = fileLocation.fileIdOrPath });
                        }
                        break;
					case FileLocation.FileLocationType.GoogleDrive:
					case FileLocation.FileLocationType.Dropbox:
                    case FileLocation.FileLocationType.Box:
                    case FileLocation.FileLocationType.SharePoint:
                        {
							string type = fileLocation.locationType.ToString().ToLower();
                            // These services build a link only when IsAuthCloud accepts the
                            // lowercased type; otherwise the message stays.
                            if (!IsAuthCloud(type)) break;
                            CloudStorageConsumer consumer = HttpContext.Current.Session[type.ToLower() + "Consumer"] as CloudStorageConsumer;
                            if (consumer != null)
                            {
                                string baseUrl = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
                                baseUrl = baseUrl.Replace("/ShareLink", "").Replace("/EmailLink", "").Replace("/OpenCloudDocument", "");
                                result = baseUrl + "?mppFile=" + consumer.GenerateShareUrlParam(new CloudItem { Id = fileLocation.fileIdOrPath, FullPath = fileLocation.fileIdOrPath });
							}
                            break;
                        }
					case FileLocation.FileLocationType.ProjectOnline:
						{
							string baseUrl = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
							baseUrl = baseUrl.Replace("/ShareLink", "").Replace("/EmailLink", "").Replace("/OpenCloudDocument", "");
							// Project Online links carry the stored id or path unencoded, with no
							// consumer involved.
							result = baseUrl + "?mppFile=" + fileLocation.fileIdOrPath;
						}
						break;
                }
			}
            return result;
        }

        [WebMethod]
        public static string EmailLink()
        {
            string url = ShareLink();
            // Only a real link (case-insensitive "http" at the start) is kept for the email; the
            // not-supported message is returned but not stored.
            if (url.StartsWith("http", true, new CultureInfo("en-US")))
            {
                HttpContext.Current.Session["ShareLinkForEmail"] = url;
            }
            return url;
        }

        [WebMethod]
        public static EmailChangesSummaryPacket EmailChangesSummaryDialog()
        {
            Lang l = Utils.LoadLanguage();
            EmailChangesSummaryPacket result = new EmailChangesSummaryPacket(l);
            return result;
        }

        [WebMethod]
        public static bool SendEmailChangesSummary(string content, string recipients)
        {
            // The summary flag and its content stay in the session until
            // DiscardEmailChangesSummary clears them.
            HttpContext.Current.Session["EmailChangesSummary"] = true;
            HttpContext.Current.Session["TaskUpdateSummaryContent"] = content;

            if (!string.IsNullOrEmpty(recipients))
            {
                // Recipients are remembered in a site-wide cookie that lasts one year; an empty
                // value leaves any earlier cookie untouched.
                HttpCookie cookie = new HttpCookie("TaskUpdateRecipients", recipients);
                cookie.Path = "/";
                cookie.Expires = System.DateTime.Now.AddYears(1);
                HttpContext.Current.Response.Cookies.Add(cookie);
            }

            // Reads back the flag set above, so the result is always true.
            return (bool)HttpContext.Current.Session["EmailChangesSummary"];
        }

        [WebMethod]
        public static void DiscardEmailChangesSummary()
        {
            HttpContext.Current.Session["EmailChangesSummary"] = null;
            HttpContext.Current.Session["TaskUpdateSummaryContent"] = null;
            // Also clears "TaskUpdateUser", which is not set by any method here.
            HttpContext.Current.Session["TaskUpdateUser"] = null;
        }

        [WebMethod]
        public static OpenFilePacket NewFile()
        {
            // An empty path makes ViewManager.OpenFile start a blank plan from the language
            // template.
            return ViewManager.OpenFile(String.Empty);
        }

        [WebMethod]
        public static void CloseFile()
        {
            // Dropping the plan and its location first means the blank plan that follows has no
            // cloud or URL source attached.
            HttpContext.Current.Session["mppFile"] = null;
            HttpContext.Current.Session["fileLocation"] = null;
            // The packet for the blank plan is built but not returned.
            NewFile();
        }

        [WebMethod]
        public static OpenFilePacket OpenFile()
        {
            // Rebuilds the open-file packet for the plan already in the session, or for a blank
            // plan when there is none.
            Lang l = Utils.LoadLanguage();
            MPPFile mf = Utils.OpenMppFile(string.Empty, string.Empty, l);

            if (mf != null)
            {
                OpenFilePacket result = ViewManager.OpenFile(mf.mFileName);
                string fileName = mf.Path.Substring(mf.Path.LastIndexOf("\\") + 1);
                // The title gets the file name only when a "." appears after the first character,
                // so "plan.mpp" is added, while "plan" or ".mpp" is not.
                if (fileName.IndexOf(".") > 0) //filename has a valid extension
                {
                    result.pageTitle = result.pageTitle + " - " + fileName;
                    result.pageHeader = mf.ProjectHeader.ProjectTab;
                }

                FileLocation fileLocation = (FileLocation)HttpContext.Current.Session["fileLocation"];
                // A plan with no recorded source gets an Unknown location, so later reads of
                // "fileLocation" find an object.
                if (fileLocation == null)
                {
                    fileLocation = new FileLocation();
                    fileLocation.locationType = FileLocation.FileLocationType.Unknown;
                    fileLocation.Commit();
                }

                return result;
            }
            else
            {
                return ViewManager.OpenFile(String.Empty);
            }
        }

        [WebMethod]
        public static SuccessPacket OpenUrl(string urlAddress)
        {
            // Share links of the six cloud types are not downloaded here: their source and id are
            // stored in the session and the packet asks the client to reload. Any other URL is
            // downloaded and opened as a plan.
            SuccessPacket packet = new SuccessPacket();
            Stream stream = null;
            MemoryStream ms;
            string fileName = string.Empty;
            string[] tmpArr = urlAddress.Split('/');
            string matchStr = "";
            // The file name is the last "/" segment, so a URL ending in "/" gives an empty name
            // and the extension lookup below throws into the catch.
            fileName = tmpArr[tmpArr.Length - 1];
            MPPFile mf;
            try
            {
                if(urlAddress.Contains("?mppFile=GoogleDrive://")
					||
					urlAddress.Contains("?mppFile=OneDrive://")
					||
                    urlAddress.Contains("?mppFile=OneDrive(business)://")
					||
					urlAddress.Contains("?mppFile=Dropbox://")
					||
                    urlAddress.Contains("?mppFile=Box://")
                    ||
                    urlAddress.Contains("?mppFile=SharePoint://")
					)
                {
                    urlAddress = Uri.UnescapeDataString(urlAddress);
                    urlAddress = urlAddress.Remove(0, urlAddress.IndexOf("?mppFile=", StringComparison.Ordinal) + 9);
                    string type = urlAddress.Substring(0, urlAddress.IndexOf("://", StringComparison.Ordinal));
                    switch(type)
                        {
							case "GoogleDrive":
							case "OneDrive":
							case "Dropbox":
							case "Box":
								// The consumer key is the lowercased type, for example
								// "googledriveConsumer"; without that consumer nothing is stored,
								// but the client is still told to reload.
								CloudStorageConsumer cloudConsumer = HttpContext.Current.Session[type.ToLower() + "Consumer"] as CloudStorageConsumer;
								if(cloudConsumer != null)
								{
									HttpContext.Current.Session["cloudSource"] = type.ToString();
									HttpContext.Current.Session["resid"] = cloudConsumer.GetUniqueIdFromUrlParam(urlAddress);
								}
                                if(type == "OneDrive")
                                {
                                    HttpContext.Current.Session["CurrentOneDriveConsumer"] = HttpContext.Current.Session["onedriveConsumer"];
                                }
							break;
                        case "OneDrive(business)":
                            // A business link is recorded as "OneDrive", with the business
                            // consumer made current so that later OneDrive calls use it.
                            HttpContext.Current.Session["cloudSource"] = "OneDrive";
                            HttpContext.Current.Session["CurrentOneDriveConsumer"] = HttpContext.Current.Session["onedrivebusinessConsumer"];
                            CloudStorageConsumer cloudConsumer2 = HttpContext.Current.Session["CurrentOneDriveConsumer"] as CloudStorageConsumer;
                            HttpContext.Current.Session["resid"] = cloudConsumer2.GetCloudItemFromParam(urlAddress).Id;
                            break;
                        case "SharePoint":
                            string urlParam = urlAddress.Replace("SharePoint://", "");
                            HttpContext.Current.Session["cloudSource"] = type.ToString();
                            HttpContext.Current.Session["resid"] = urlParam.Substring(urlParam.LastIndexOf("://", StringComparison.Ordinal) + 2);
                            HttpContext.Current.Session["SharepointURL"] = urlParam.Remove(urlParam.LastIndexOf("://", StringComparison.Ordinal));
                            break;
							}
					packet.extraInfo = "needsRefresh";
				}
				else
				{
					// The stored name is the MD5 hash of the URL's file name plus that name's
					// extension, so "plan.mpp" gives a hash followed by ".mpp"; a name with no "."
					// makes Substring throw into the catch.
					string name = Utils.GetMD5Hash(fileName);
					name += fileName.Substring(fileName.LastIndexOf("."));
					if(DorvaTix.Office365Helper.IsKnownOffice365Site(urlAddress))
					{
						byte[] document = DorvaTix.Office365Helper.GetOffice365Document(urlAddress);
						using(MemoryStream ms2 = new MemoryStream(document))
						{
							mf = Utils.OpenMppFile(ms2, name, String.Empty, Utils.LoadLanguage());
							mf.mFileName = name;
						}
					}
					else
					{
						stream = new MemoryStream();
						ms = (MemoryStream)stream;
						UrlDownloader dl = new UrlDownloader(ms);
						dl.Download(urlAddress);
                        Lang l = Utils.LoadLanguage();
                        mf = Utils.OpenMppFile(stream, name, matchStr, l);
					}
					FileLocation fileLocation = new FileLocation();
					// Only the type is recorded, so ShareLink has no case for it and returns its
					// not-supported message.
					fileLocation.locationType = FileLocation.FileLocationType.URL;

					fileLocation.Commit();
				}
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }

            return packet;
        }

        [WebMethod]
        public static SuccessPacket OpenMppFile(string path)
        {
            SuccessPacket packet = new SuccessPacket();
            Stream stream = null;
            string fileName = string.Empty;

            // The name is the part after the last backslash, or the whole path if there is none.
            fileName = path.Substring(path.LastIndexOf("\\") + 1);
            string matchStr = "";
            try
            {
                // Paths outside a server folder are refused before any file is read; the
                // exception's message becomes the packet's error.
                if (!InitMppFolderPathPacket.IsServerLinkPath(path)) throw new UnauthorizedAccessException("The path is not in a server folder: " + path);
                stream = new StreamReader(path).BaseStream;
                Lang l = Utils.LoadLanguage();
                // The opened plan is not returned; callers only learn success or failure from the
                // packet.
                Utils.OpenMppFile(stream, fileName, matchStr, l);
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }

            return packet;
        }

        [WebMethod]
        public static InitOpenODBCPacket InitOpenODBC()
        {
            InitOpenODBCPacket packet = new InitOpenODBCPacket();

            try
            {
                Lang l = Utils.LoadLanguage();
                Utils.OpenMppFile(string.Empty, string.Empty, l);
                // Fills the packet's data source choices once the session's plan has been fetched.
                Utils.FillSourcesList(packet.Options, packet.DSN);
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }

            return packet;
        }

        [WebMethod]
        public static OdbcProjectsPackage ConnectToOdbc(string connectionString)
        {
            OdbcProjectsPackage packet = new OdbcProjectsPackage();
            try
            {
                Lang l = Utils.LoadLanguage();

                // Both a failed connection test and a failed project listing give the same fixed
                // message, so the caller cannot tell the two apart.
                if (!Utils.TestODBCConnection(connectionString))
                {
                    packet.Error = true;
                    packet.ErrorMessage = "No connection to ODBC";
                    return packet;
                }

                // The dialog's labels come from the language file, keyed the same way as the rest
                // of the page.
                packet.Title = Utils.LangValue(l, "kFRMODBC_CP");
                packet.ProjectName = Utils.LangValue(l, "kFRMODBC_CP_ProjectName");
                packet.Owner = Utils.LangValue(l, "kFRMODBC_CP_Owner");
                packet.OpenFrom = Utils.LangValue(l, "kFRMODBC_CP_OpenProject");
                packet.Open = Utils.LangValue(l, "kOpen");
                packet.LastUpdate = Utils.LangValue(l, "kFRMODBC_CP_LastUpdate");
                packet.DataSource = Utils.LangValue(l, "kFRMODBC_DataSource");
                packet.Cancel = Utils.LangValue(l, "kCancel");
                if (!Utils.GetODBCProjects(connectionString, packet.Projects))
                {
                    packet.Error = true;
                    packet.ErrorMessage = "No connection to ODBC";
                    return packet;
                }

            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }

            return packet;
        }

        [WebMethod]
        public static SuccessPacket OpenMppFromOdbc(string id, string dataSource)
        {
            SuccessPacket packet = new SuccessPacket();
            try
            {
                // Puts "(id)" directly after the first four characters, so id "7" with
                // "DSN=Projects" gives "DSN=(7)Projects"; an id that is not a number throws a
                // FormatException, which ends in the catch.
                dataSource = dataSource.Insert("DSN=".Length, "(" + int.Parse(id) + ")");
                Lang l = Utils.LoadLanguage();
                
                // we should ignore the filename
                MPPFile mf = Utils.OpenMppFile(dataSource, string.Empty, l);
                // A null plan is reported as an error instead of as success.
                if(mf == null)
                {
                    packet.ErrorMessage = "Null mpp";
                    packet.Error = true;
                    return packet;
                }
            }
            catch (Exception ex)
            {
                packet.ErrorMessage = ex.Message;
                packet.Error = true;
                return packet;
            }
            return packet;
        }

        [WebMethod]
        public static string IsEditable()
        {
            // Returns "true" only for an editable plan; a missing or read-only plan returns the
            // save message.
            Lang l = Utils.LoadLanguage();

            MPPFile mf = Utils.OpenMppFile(string.Empty, string.Empty, l);
            if (mf == null || !mf.IsEditable)
				return l.ValueForKey("kUpdate_Save_Msg");
			
			return "true";
        }

        /******************************** Compare *********************/

        [WebMethod]
        public static string CompareReport()
        {
            // Switches the Task Sheet view to the compare table named by the session's
            // "OpenCompareTable" and returns the view name; any failure, including having no plan,
            // returns "Error".
            Lang l = Utils.LoadLanguage();
            MPPFile mf = Utils.OpenMppFile(string.Empty, string.Empty, l);
            try
            {
                string tableName = l.ValueForKey("kCompare_Table") + (string)HttpContext.Current.Session["OpenCompareTable"];
                ViewData view = mf.Views[l.ValueForKey("kView_Task_Sheet")];
                view.Table = new Table(tableName, false, mf.Lang);
                view.TableName = view.Table.Name;
                // The compare view's timescale is given three rows.
                view.Timescale.HeightRows = 3;
				// The plan's task list is replaced by the view's tasks, so the following calls see
				// the compared set.
				mf.AllTasks.Clear();
				mf.AllTasks.AddRange(view.AllTasks);
                return view.Name;
            }
            catch { return "Error"; }
        }

        [WebMethod]
        public static ComparePacket CompareLanguage()
        {
            Lang l = Utils.LoadLanguage();
            return new ComparePacket(l);
        }

        [WebMethod]
        public static void SetFieldValue(string id, string info)
        {
            try
            {
                // Splitting on the characters of "Cell" leaves empty entries between them, so
                // "12Cell5" gives ["12","","","","5"], with the unique id at index 0 and the field
                // at index 4.
                string[] tmp = id.Split("Cell".ToCharArray());

                int UID = int.Parse(tmp[0]);
                int field = int.Parse(tmp[4]);

                Lang l = Utils.LoadLanguage();
                MPPFile mf = Utils.OpenMppFile(string.Empty, string.Empty, l);
                ArrayList allTask = mf.AllTasks;

                FileLocation fileLocation = (FileLocation)HttpContext.Current.Session["fileLocation"];

                // The task found here is not used by the edit below; it is PViews.SetFieldValue
                // that is given the raw id and field strings.
                Task task = null;
                for (int i = 0; i < allTask.Count; i++)
                {
                    if (((Task)allTask[i]).UniqueID == UID)
                    {
                        task = (Task)allTask[i];
                        break;
                    }
                }
                // The edit itself is the phone page's (Name, % Complete, Notes); only one that took is a change.
                if (PViews.SetFieldValue(tmp[0], tmp[4], info)) HttpContext.Current.Session["changesWereMade"] = true;

            }
            catch (Exception ex)
            {
                // Any failure, from parsing the id onward, is rethrown to the caller of the web
                // method.
                throw ex;
            }
        }

        [WebMethod]
        public static string ChangesWereMade()
        {
            // A missing flag counts as no changes, so a newly opened plan reports "false" until an
            // edit sets the flag.
            if (HttpContext.Current.Session["changesWereMade"] != null && ((bool)HttpContext.Current.Session["changesWereMade"]))
                return "true";
            else
                return "false";
        }
    }
}
