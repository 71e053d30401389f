/*
 * Connects to a project server by one of three routes, lists its projects and reads values from
 * server data. The routes are XML requests sent through a PDS proxy with a logon cookie for
 * Project2003, PSI web service proxies for Project2007, and a CSOM ProjectContext for online
 * logons. Instance state is shared across calls: Version and IsOnline choose the route, the logon
 * methods fill mCookie, credentials, cookies and the proxies, and GetProjects fills Projects from
 * whichever route is set. Version must be set first, for example by TestConnection(string, bool),
 * so that LogonToPS and GetProjects take the matching path. The static reader helpers map database
 * nulls to fixed defaults for the loading code.
 */
using System;
using System.IO;
using System.Data;
using System.Net;
using System.Xml;
using System.Text;
using System.Data.Odbc;
using System.Collections;
using System.Collections.Generic;

using System.ServiceModel;
using Microsoft.SharePoint.Client;
using Microsoft.ProjectServer.Client;

using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Xml;
using Velvario.MPPPCL.ProjectManagement;
using Velvario.MPPPCL.FileManagement;
using Velvario.MPPPCL.Resources;
using Velvario.MPPPCL.Library;
using Velvario.MPPPCL.Support.Collections;
using Mpp = Velvario.MPPPCL.Mpp;

namespace EltaVo {

	public partial class MPPCentral {

		#region Methods

		/// <summary>
		/// Walks all tasks from last to first, skipping null tasks, and for each one sets
		/// TotalSlack and fills the resource name, initials and group collections from its
		/// assignments.
		/// </summary>
		private void reprocessTaskData(MPPFile file) {
			Mpp.Task[] atasks = MPPFile.ToArrayOfTasks(file.AllTasks);

			for (int i = atasks.Length - 1; i >= 0; i--) {
				Mpp.Task task = atasks[i];
				if (task.IsNull == false) {
					// STARTSLACK IS NULL CAUSING AN ERROR IN FREESLACK
					bool hasaSuccessor = (task.Successors == null || task.Successors.Count == 0);

					// With no successors and a positive free slack, total slack is the free slack;
					// otherwise it is the smaller of start and finish slack. For example, start
					// slack 2 days and finish slack 3 days gives 2 days, and a tie takes
					// FinishSlack.
					task.TotalSlack = hasaSuccessor == true && task.FreeSlack.Duration > 0 ? task.FreeSlack : (task.StartSlack.Duration < task.FinishSlack.Duration ? task.StartSlack : task.FinishSlack);

					// retrieve resource names, initials and group names
					string units = "";

					foreach (ResourceAssignment ra in task.ResourceAssignments) {
						if (ra.Resource != null) {
							// A work resource at 100 percent gets an empty units string, and
							// otherwise Units.ToString(). Any other resource gets its percent
							// divided by 100 plus its material label, so 250 percent gives "2.5"
							// followed by the label.
							units = ra.Resource.IsWork() == true ? (ra.Units.Percent == 100 ? "" : ra.Units.ToString()) : (((Decimal)ra.Units.Percent / 100).ToString() + " " + ra.Resource.MaterialLabel);
							// Only the names collection carries the units text; initials and
							// groups are added with an empty value.
							task.ResourceNames.Add(ra.Resource.Name, units);
							task.ResourceInitials.Add(ra.Resource.Initials, "");
							task.ResourceGroup.Add(ra.Resource.Group, "");
						}
					}
				}
			}
		}
		/// <summary>
		/// Defaults to Project2007 and switches to Project2003 only when the raw POST returns a
		/// parsed code of 0. Any other code, or any exception, leaves Project2007.
		/// </summary>
		private void SetVersion(string URL) {
			Version = ServerVersion.Project2007;

			try {
				byte[] content = new byte[4] { 6, 0, 0, 0 };
				if (TestConnection(URL, content).Code == 0) {
					Version = ServerVersion.Project2003;
				}
			} catch (Exception) {
			}
		}
		/// <summary>
		/// Has a side effect: it sets Version through SetVersion before testing. A Project2003
		/// server therefore receives a second POST whose first byte depends on Short, while
		/// Project2007 uses the single-argument overload.
		/// </summary>
		public uint TestConnection(string URL, bool Short) {
			uint ret_code = PS_CONNECTION_ERROR;

			SetVersion(URL);

			if (Version == ServerVersion.Project2003) {
				byte[] content = new byte[4] { (byte)(Short ? 6 : 5), 0, 0, 0 };
				ret_code = TestConnection(URL, content).Code;
			}

			if (Version == ServerVersion.Project2007) {
				ret_code = TestConnection(URL);
			}

			return (ret_code);
		}
		/// <summary>
		/// Posts Content with the default credentials to the pjdbcomm endpoint and reads up to 256
		/// characters. The result stays (PS_CONNECTION_ERROR, PS_CONNECTION_ERROR) unless exactly
		/// 20 characters come back, and every exception is swallowed with that same result.
		/// </summary>
		private HRESULT TestConnection(string URL, byte[] Content) {
			HRESULT hResult = new HRESULT(PS_CONNECTION_ERROR, PS_CONNECTION_ERROR);

			HttpWebResponse oHWR = null;
			try {
				HttpWebRequest hWR = WebRequest.Create(URL + "/ISAPI/pjdbcomm.dll") as HttpWebRequest;
				hWR.Credentials = CredentialCache.DefaultCredentials;
				hWR.Method = "POST";
				Stream oHRS = hWR.GetRequestStream();
				oHRS.Write(Content, 0, Content.Length);
				oHRS.Close();

				oHWR = hWR.GetResponse() as HttpWebResponse;

				Stream oStream = oHWR.GetResponseStream();

				// may throw multiple exceptions:
				// - ArgumentNullException
				// - ArgumentException
				StreamReader oReader = new StreamReader(oStream);

				char[] buffer = new char[256];
				int read = oReader.Read(buffer, 0, 256);

				// Each 10-character half is parsed as hexadecimal and cast to uint, so
				// "0000000000" gives 0 and "000000001A" gives 26.
				if (read == 20) {
					// 20 characters, the first 10 are the error code, the last 10 are the internal error
					hResult.Code = (uint)Convert.ToInt32(new string(buffer, 0, 10), 16);
					hResult.Info = (uint)Convert.ToInt32(new string(buffer, 10, 10), 16);
				}

				// Close the response
				oHWR.Close();
			} catch {
			} finally {
				// The finally block closes the response even when reading or parsing throws after
				// GetResponse succeeded.
				if (oHWR != null) {
					oHWR.Close();
					oHWR = null;
				}
			}
			return hResult;
		}
		private uint TestConnection(string URL) {
			uint ret_code = 0;

			return (ret_code);
		}
		/// <summary>
		/// Sets PDS cookie, initializes PDS Webservices
		/// </summary>
		/// <param name="Cookie">PDS Cookie</param>
		/// <param name="URL">Url (without .wsdl)</param>
		public void SetCookie(string Cookie, string URL) {
			// The cookie stored here is the one sent with every PDS XML request, such as
			// GetProjectStatus and GetDBConnectionString.
			mCookie = Cookie;

			WSPDS = new PDSProxy.PDS();
			WSPDS.Url = URL + "/PDS.wsdl";
			WSPDS.Credentials = CredentialCache.DefaultCredentials;
		}
		/// <summary>
		/// Sets Cookie, initializes Webservices
		/// </summary>
		/// <param name="useWinLogon">Use Windows logon credentials instead of cookies</param>
		/// <param name="URL">Url (without .wsdl)</param>
		public void SetCookie(bool useWinLogon, string URL) {
			// A non-empty mCookie marks the session as logged on; both LogonToProjectServer
			// overloads return true at once while it is non-empty.
			mCookie = "true";

			// PSI
			WSProject = new PSIProject.Project();
			WSProject.Url = URL + "/_vti_bin/PSI/Project.asmx";
			WSResource = new PSIResource.Resource();
			WSResource.Url = URL + "/_vti_bin/PSI/Resource.asmx";
			WSWinProj = new PSIWinProj.WinProj();
			WSWinProj.Url = URL + "/_vti_bin/psi/winproj.asmx";

			// 2010 - Mixed Mode
			if (useWinLogon) {
				WSProject.Credentials = credentials;
				WSResource.Credentials = credentials;
				WSWinProj.Credentials = credentials;
			} else {
				WSProject.CookieContainer = cookies;
				WSResource.CookieContainer = cookies;
				WSWinProj.CookieContainer = cookies;
			}
		} // SetCookie

		/// <summary>
		/// Sets Cookie, initializes Webservices
		/// </summary>
		/// <param name="projOnline">Online project context</param>
		public void SetCookie(ProjectContext projOnline) {
			// Storing the server version string keeps mCookie non-empty after an online logon;
			// GetProjectsOnline then works through CSOMProject.
			mCookie = projOnline.ServerVersion.ToString();
			CSOMProject = projOnline;
		}

		/// <summary>
		/// A user name containing "@" goes to the online logon and any other goes to the
		/// on-premises PSI logon. The error message is discarded.
		/// </summary>
		public bool LogonPS2007(bool useWinLogon, string baseUrl, string userName, string password) {
			string msgErr;

			if (userName.Contains("@")) {
				// If an @ than assume its an Online login
				return this.LogonPSOnline(useWinLogon, baseUrl, userName, password, out msgErr);
			}
			return LogonPS2007(useWinLogon, baseUrl, userName, password, out msgErr);
		}

		public bool LogonPS2007(bool useWinLogon, string baseUrl, string userName, string password, out string msgErr) {
			// Clears IsOnline so that GetProjects uses GetProjects2007 after this logon.
			IsOnline = false;
			msgErr = "";

			bool ret_code = false;
			try {
				if (useWinLogon) {
					WSLoginWindows = new PSILoginWindows.LoginWindows();
					WSLoginWindows.Url = baseUrl + "/_vti_bin/PSI/LoginWindows.asmx";

					// An empty user name means the process's default credentials; the password is
					// then ignored.
					if (userName == string.Empty) {
						credentials = CredentialCache.DefaultCredentials;
					} else {
						string localDomain = "";


						// parse for domain name in UserName
						if (userName.Contains("\\")) {
							var vars = userName.Split('\\');
							localDomain = vars[0];

							userName = vars[1];
						}

						credentials = new NetworkCredential(userName, password, localDomain);
					}
					WSLoginWindows.Credentials = credentials;

					if (WSLoginWindows.Login()) {
						ret_code = true;
					}
				} else {
					WSLoginForms = new PSILoginForms.LoginForms();
					WSLoginForms.Url = baseUrl + "/_vti_bin/PSI/LoginForms.asmx";
					WSLoginForms.CookieContainer = cookies;

					// The forms logon fills the shared cookies container, which SetCookie later
					// attaches to the other PSI proxies.
					if (WSLoginForms.Login(userName, password)) {
						ret_code = true;
					}
				}
			}
			catch (Exception ex) {
				// Any failure, including a rejected logon that throws, is reported through msgErr
				// and leaves the result false.
				msgErr = ex.Message;
			}

			// Proxies are configured only after a successful logon, using the same credentials or
			// cookies as the logon call.
			if (ret_code) {
				SetCookie(useWinLogon, baseUrl);
			}

			return ret_code;
		} // LogonPS2007

		public bool LogonPSOnline(bool useWinLogon, string baseUrl, string userName, string password, out string msgErr) {
			// Sets IsOnline so that GetProjects uses GetProjectsOnline.
			IsOnline = true;
			msgErr = "";

			var ret_code = false;

			try {



				ProjectContext projServ = new ProjectContext(baseUrl);
				MsOnlineClaimsHelper claimsHelper = new MsOnlineClaimsHelper(baseUrl, userName, password);
				// The claims helper handler runs on every request this context sends and supplies
				// the authentication for it.
				projServ.ExecutingWebRequest += claimsHelper.clientContext_ExecutingWebRequest;

				Web oWeb = projServ.Web;

				// Loading the Web and running ExecuteQuery forces a real round trip, so bad
				// credentials or a bad URL throw here, before any state is stored.
				projServ.Load(oWeb);
				projServ.ExecuteQuery();

				SetCookie(projServ);

				ret_code = true;
			}
			catch (Exception ex) {
				msgErr = ex.Message;
			}

			return ret_code;
		} // LogonPSOnline

		/// <summary>
		/// Performs the same online logon without touching any instance. It returns the
		/// ProjectContext as an object, or null on any failure, and GetMppFiles expects that object
		/// back.
		/// </summary>
		public static object LogonPSOnline(string baseUrl, string userName, string password) {
			ProjectContext projServ = null;

			try {
				projServ = new ProjectContext(baseUrl);
				MsOnlineClaimsHelper claimsHelper = new MsOnlineClaimsHelper(baseUrl, userName, password);

				projServ.ExecutingWebRequest += claimsHelper.clientContext_ExecutingWebRequest;

				Web oWeb = projServ.Web;

				projServ.Load(oWeb);
				projServ.ExecuteQuery();

			}
			catch (Exception) {
				projServ = null;
			}

			return projServ;
		} // LogonPSOnline

		/// <summary>
		/// Builds a separate online instance from the context, lists its published projects and
		/// hands the instance back through instance for later loading. The cast throws
		/// InvalidCastException if server is not a ProjectContext.
		/// </summary>
		public static IDictionary<string, string> GetMppFiles(object server, out object instance) {
			SortedDictionary<string, string> mppList = new SortedDictionary<string, string>();

			MPPCentral mppSrv = new MPPCentral();
			mppSrv.IsOnline = true;
			mppSrv.Version = ServerVersion.Project2007;

			mppSrv.SetCookie((ProjectContext)server);
			mppSrv.GetProjectsOnline();

			instance = mppSrv;

			foreach (MPPCentral.Project mpp in mppSrv.Projects.Values) {
				// Keys are the sequential IDs as strings and sort as strings, so "10" comes before
				// "2".
				mppList.Add(mpp.ID.ToString(), mpp.Name);
			}

			return mppList;
		}

		public bool LogonToPS(string URL, bool WindowsMode, string Username, string Password, out string msgErr) {
			msgErr = "";

			// Depends on Version having been set earlier; Project2003 takes the cookie logon
			// whatever the user name format.
			if (Version == ServerVersion.Project2003) {
				return LogonToProjectServer(URL, WindowsMode, Username, Password, out msgErr);
			}
			// Online users use UserName@TenantName.UrlSuffix
			if (Username.Contains("@")) {
				return this.LogonPSOnline(WindowsMode, URL, Username, Password, out msgErr);
			} 
			return LogonPS2007(WindowsMode, URL, Username, Password, out msgErr);
		} // LogonToPS

		public bool LogonToProjectServer(string URL, bool WindowsMode, string Username, string Password) {
			IsOnline = false;

			// Returns true without contacting the server while a cookie is already held, so a
			// second logon needs mCookie cleared first.
			if (mCookie != string.Empty) return true;

			string URI;
			// Windows mode posts no user name and authenticates with the process's default
			// credentials; Username and Password are ignored.
			if (WindowsMode == true) URI = URL + "/LgnIntAu.asp";
			else {
				URI = URL + "/LgnPsAu.asp";
				// EscapeDataString keeps the query intact for names with spaces or "&", so "a b"
				// becomes "a%20b".
				URI += "?un=" + Uri.EscapeDataString(Username) + "&pwd=" + Uri.EscapeDataString(Password);
			}

			// Open Cookie request
			try {
				HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(URI);
				System.Net.CookieContainer jar = new System.Net.CookieContainer();
				req.CookieContainer = jar;
				req.Credentials = CredentialCache.DefaultCredentials;
				HttpWebResponse res = (HttpWebResponse)req.GetResponse();
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.Load(res.GetResponseStream());
				res.Close();

				mCookie = GetLogonStatus(xmldoc);
				// A reply shorter than 10 characters is taken as a status value rather than a
				// cookie, and the logon counts as failed.
				if (mCookie.Length < 10) mCookie = "";
			}
			catch {
				mCookie = "";
			}

			// Initialize PDS webservices
			if (mCookie != string.Empty) {
				// The PDS proxy is created only once a cookie is held; if creating it throws, the
				// cookie is cleared so the result becomes false.
				try {
					WSPDS = new PDSProxy.PDS();
					WSPDS.Url = URL + "/PDS.wsdl";
					WSPDS.Credentials = CredentialCache.DefaultCredentials;
				}
				catch { mCookie = ""; }
			}

			return (mCookie != string.Empty);
		} // LogonToProjectServer

		/// <summary>
		/// Same as the overload above, except that Windows mode can authenticate as the given user
		/// and failures are reported through msgErr.
		/// </summary>
		public bool LogonToProjectServer(string URL, bool WindowsMode, string Username, string Password, out string msgErr) {
			IsOnline = false;

			System.Net.CredentialCache credCache = null;
			msgErr = "";

			if (mCookie != string.Empty) return true;

			string URI;
			if (WindowsMode == true) {
				string userName = Username;
				string domain = "";

				// If the user name includes a domain, split it up
				if (Username.IndexOf("\\") >= 0) {
					userName = Username.Split("\\".ToCharArray())[1];
					domain = Username.Split("\\".ToCharArray())[0];
				}

				URI = URL + "/LgnIntAu.asp";
				credCache = new CredentialCache();
				NetworkCredential netCred = new NetworkCredential(userName, Password, domain);
				// The credential is registered for the Negotiate scheme on the base URL only.
				credCache.Add(new Uri(URL), "Negotiate", netCred);
			} else {
				URI = URL + "/LgnPsAu.asp";
				URI += "?un=" + Uri.EscapeDataString(Username) + "&pwd=" + Uri.EscapeDataString(Password);
			}

			// Open Cookie request
			try {
				HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(URI);
				System.Net.CookieContainer jar = new System.Net.CookieContainer();
				req.CookieContainer = jar;
				// The explicit credential is used only when a user name was given; otherwise the
				// process's default credentials are used.
				req.Credentials = (credCache != null && Username != string.Empty) ? credCache : CredentialCache.DefaultCredentials;
				HttpWebResponse res = (HttpWebResponse)req.GetResponse();
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.Load(res.GetResponseStream());
				res.Close();

				mCookie = GetLogonStatus(xmldoc);
				if (mCookie.Length < 10) {
					// The short status reply is passed to the caller as the error text before the
					// cookie is cleared.
					msgErr = mCookie;
					mCookie = "";
				}
			}
			catch (Exception e) {
				mCookie = "";
				msgErr = e.Message;
			}

			// Initialize PDS webservices
			if (mCookie != string.Empty) {
				try {
					WSPDS = new PDSProxy.PDS();
					WSPDS.Url = URL + "/PDS.wsdl";
					WSPDS.Credentials = CredentialCache.DefaultCredentials;
				}
				catch { mCookie = ""; }
			}

			return (mCookie != string.Empty);
		} // LogonToProjectServer

		/// <summary>
		/// Takes the text of the last child when that child is named Cookie, and otherwise the text
		/// of the first child. Callers decide by its length whether it is a cookie.
		/// </summary>
		private string GetLogonStatus(XmlDocument XMLDoc) {
			XmlNode xnode;
			string cookie = "";
			xnode = XMLDoc.DocumentElement;

			// typical reply looks like: 28A730FD-00B0-40A9-AF33-BF75DC013558<LogonStatus>12</LogonStatus></Reply>
			// don't know if it can be otherwise, but use both ways as valid  
			if (xnode.LastChild.Name == "Cookie") {
				cookie = xnode.LastChild.InnerText;
			} else {
				cookie = xnode.FirstChild.InnerText;
			}
			return (cookie);
		} // GetLogonStatus

		/// <summary>
		/// Asks the server for its database login through PDS and builds an ODBC connection string
		/// from the reply. Any failure, including a missing node, returns an empty string.
		/// </summary>
		private string GetDBConnectionString() {
			string ret_str = "";
			try {
				string xmlrequest = "<Request><GetLoginInformation/></Request>";
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml(xmlrequest);
				xmlrequest = WSPDS.SoapXMLRequest(mCookie, xmldoc.InnerXml);
				xmldoc.LoadXml(xmlrequest);

				// The driver name is passed as an argument rather than written into the format
				// string, because its braces would otherwise be read as a format placeholder.
				ret_str = string.Format("Driver={0};Server={1};Database={2};Uid={3};Pwd={4};",
					"{SQL Server}",
					xmldoc.SelectSingleNode("//GetLoginInformation/SVR").InnerText,
					xmldoc.SelectSingleNode("//GetLoginInformation/DB").InnerText,
					xmldoc.SelectSingleNode("//GetLoginInformation/UserName").InnerText,
					xmldoc.SelectSingleNode("//GetLoginInformation/Password").InnerText);
			}
			catch { }
			return (ret_str);
		} // GetDBConnectionString

		// XML Requests
		private string GetProjectStatus(int ProjectType, string ProjectName, int ReturnAdmin, int Release, int ReturnBuildTeamPermission) {
			string ret_str = "";
			try {
				StringBuilder xmlrequest = new StringBuilder();
				xmlrequest.Append("<Request><ProjectsStatus>");
				if (ProjectType != -1) {
					xmlrequest.Append("<ProjectType>"); xmlrequest.Append(ProjectType); xmlrequest.Append("</ProjectType>");
				}
				if (ProjectName != string.Empty) {
					// SecurityElement.Escape turns characters such as "<" and "&" into entities,
					// so project names cannot break the request XML.
					xmlrequest.Append("<ProjectName>"); xmlrequest.Append(System.Security.SecurityElement.Escape(ProjectName)); xmlrequest.Append("</ProjectName>");
				}
				if (ReturnAdmin != -1) {
					xmlrequest.Append("<ReturnAdmin>"); xmlrequest.Append(ReturnAdmin); xmlrequest.Append("</ReturnAdmin>");
				}
				if (Release != -1) {
					xmlrequest.Append("<Release>"); xmlrequest.Append(Release); xmlrequest.Append("</Release>");
				}
				if (ReturnBuildTeamPermission != -1) {
					xmlrequest.Append("<ReturnBuildTeamPermission>"); xmlrequest.Append(ReturnBuildTeamPermission); xmlrequest.Append("</ReturnBuildTeamPermission>");
				}
				xmlrequest.Append("</ProjectsStatus></Request>");

				string xreq = xmlrequest.ToString();
				XmlDocument xmldoc = new XmlDocument();
				// Loading into an XmlDocument checks that the request is well-formed before it is
				// sent; a malformed request throws and ends with an empty result.
				xmldoc.LoadXml(xreq);

				ret_str = WSPDS.SoapXMLRequest(mCookie, xmldoc.InnerXml);
			}
			catch { }
			return (ret_str);
		} // GetProjectStatus

		/// <summary>
		/// Requests initialization data for a release, leaving the Release element out when it is
		/// -1. Any failure returns an empty string.
		/// </summary>
		private string GetInitializationData(int Release) {
			string ret_str = "";
			try {
				StringBuilder xmlrequest = new StringBuilder();
				xmlrequest.Append("<Request><GetInitializationData>");
				if (Release != -1) {
					xmlrequest.Append("<Release>"); xmlrequest.Append(Release); xmlrequest.Append("</Release>");
				}
				xmlrequest.Append("</GetInitializationData></Request>");

				string xreq = xmlrequest.ToString();
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml(xreq);

				ret_str = WSPDS.SoapXMLRequest(mCookie, xmldoc.InnerXml);
			}
			catch { }

			return (ret_str);
		} // GetInitializationData

		/// <summary>
		/// Follows the same omission rules as GetProjectStatus. The Project element is always
		/// written, even when it is empty because no name was given.
		/// </summary>
		private string GetProjectsAccess(int Mode, int SPID, string SPIDTimestamp, string ProjectName) {
			string ret_str = "";
			try {
				StringBuilder xmlrequest = new StringBuilder();
				xmlrequest.Append("<Request><ProjectsAccess>");
				if (Mode != -1) {
					xmlrequest.Append("<Mode>"); xmlrequest.Append(Mode); xmlrequest.Append("</Mode>");
				}
				if (SPID != -1) {
					xmlrequest.Append("<SPID>"); xmlrequest.Append(SPID); xmlrequest.Append("</SPID>");
				}
				if (SPIDTimestamp != string.Empty) {
					xmlrequest.Append("<SPIDTimestamp>"); xmlrequest.Append(System.Security.SecurityElement.Escape(SPIDTimestamp)); xmlrequest.Append("</SPIDTimestamp>");
				}
				xmlrequest.Append("<Project>");
				if (ProjectName != string.Empty) {
					xmlrequest.Append("<ProjectName>"); xmlrequest.Append(System.Security.SecurityElement.Escape(ProjectName)); xmlrequest.Append("</ProjectName>");
				}
				xmlrequest.Append("</Project>");
				xmlrequest.Append("</ProjectsAccess></Request>");

				string xreq = xmlrequest.ToString();
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml(xreq);

				ret_str = WSPDS.SoapXMLRequest(mCookie, xmldoc.InnerXml);
			}
			catch { }

			return (ret_str);
		} // GetProjectsAccess

		/// <summary>
		/// Sends the matching completion request for a ProjectsAccess call; it has no timestamp
		/// element.
		/// </summary>
		private string GetProjectsAccessCompleted(int Mode, int SPID, string ProjectName) {
			string ret_str = "";
			try {
				StringBuilder xmlrequest = new StringBuilder();
				xmlrequest.Append("<Request><ProjectsAccessCompleted>");
				if (Mode != -1) {
					xmlrequest.Append("<Mode>"); xmlrequest.Append(Mode); xmlrequest.Append("</Mode>");
				}
				if (SPID != -1) {
					xmlrequest.Append("<SPID>"); xmlrequest.Append(SPID); xmlrequest.Append("</SPID>");
				}

				xmlrequest.Append("<Project>");
				if (ProjectName != string.Empty) {
					xmlrequest.Append("<ProjectName>"); xmlrequest.Append(System.Security.SecurityElement.Escape(ProjectName)); xmlrequest.Append("</ProjectName>");
				}
				xmlrequest.Append("</Project>");
				xmlrequest.Append("</ProjectsAccessCompleted></Request>");

				string xreq = xmlrequest.ToString();
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml(xreq);

				ret_str = WSPDS.SoapXMLRequest(mCookie, xmldoc.InnerXml);
			}
			catch { }

			return (ret_str);
		} // GetProjectsAccessCompleted

		// SQL Data Retrieval
		/// <summary>
		/// Retrieves a decimal field from a SQLServer Database
		/// </summary>
		/// <param name="_Reader">SQL DataReader</param>
		/// <param name="_Field">DB Field name</param>
		/// <returns>decimal</returns>
		internal static decimal GetDecimal(OdbcDataReader _Reader, string _Field) {
			// Null gives 0 and negatives are clamped to 0. Values beyond the decimal range are
			// replaced by a fixed constant, because casting such a double to decimal would throw
			// OverflowException. The value passes through double, so it keeps about 15 significant
			// digits.
			double fval;
			if (_Reader[_Field] == DBNull.Value) fval = 0; else fval = Convert.ToDouble(_Reader[_Field]);
			if (fval < 0) return (0);
			if (fval > 79228162514264337593543950335.0) return (new Decimal(-1717986918, -1717986919, 429496729, false, 2));

			return ((Decimal)fval);
		} // Get

		/// <summary>
		/// Retrieves a decimal field from a SQLServer Database
		/// </summary>
		/// <param name="_Reader">SQL DataReader</param>
		/// <param name="_Field">DB Field name</param>
		/// <returns>double</returns>
		internal static double GetDouble(OdbcDataReader _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return (0);
			return (Convert.ToDouble(_Reader[_Field]));
		} // Get

		/// <summary>
		/// Retrieves a datetime field from a SQLServer Database
		/// </summary>
		/// <param name="_Reader">SQL DataReader</param>
		/// <param name="_Field">DB Field name</param>
		/// <returns>datetime</returns>
		internal static DateTime GetDateTime(OdbcDataReader _Reader, string _Field) {
			// Database null maps to DateTime.MinValue, which callers can test for as "no date".
			if (_Reader[_Field] == DBNull.Value) return (DateTime.MinValue);
			return (Convert.ToDateTime(_Reader[_Field]));
		} // Get

		/// <summary>
		/// Retrieves a bool field from a SQLServer Database
		/// </summary>
		/// <param name="_Reader">SQL DataReader</param>
		/// <param name="_Field">DB Field name</param>
		/// <returns>bool</returns>
		internal static bool GetBool(OdbcDataReader _Reader, string _Field) {
			// Database null maps to false.
			if (_Reader[_Field] == DBNull.Value) return (false);
			return (Convert.ToBoolean(_Reader[_Field]));
		} // Get

		/// <summary>
		/// Retrieves an int32 field from a SQLServer Database
		/// </summary>
		/// <param name="_Reader">SQL DataReader</param>
		/// <param name="_Field">DB Field name</param>
		/// <returns>int32</returns>
		public static int GetInt32(OdbcDataReader _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return (0);
			return (Convert.ToInt32(_Reader[_Field]));
		} // Get

		/// <summary>
		/// Retrieves a string field from a SQLServer Database
		/// </summary>
		/// <param name="_Reader">SQL DataReader</param>
		/// <param name="_Field">DB Field name</param>
		/// <returns>string</returns>
		public static string GetText(OdbcDataReader _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return ("");

			return (Convert.ToString(_Reader[_Field]));
		} // Get

		/// <summary>
		/// Retrieves a notes field from a SQLServer Database
		/// </summary>
		/// <param name="_Reader">SQL DataReader</param>
		/// <param name="_Field">DB Field name</param>
		/// <returns>string</returns>
		internal static string GetNotes(OdbcDataReader _Reader, string _Field) {
			// Null gives an empty string; any other value must be a byte array, or the cast throws
			// InvalidCastException.
			if (_Reader[_Field] == DBNull.Value) return ("");

			return (MPPUtility.getString((byte[])_Reader[_Field]));
		} // GetNotes

		/// <summary>
		///	Returns true when the estimated flag is set in the duration type
		/// </summary>
		private static bool getDurationEstimated(int type) {
			// Tests bit 0x20, so a type of 0x27 is estimated and 0x07 is not.
			return ((type & 0x20) != 0);
		} // getDurationEstimated

		/// <summary>
		///	Adds one unit of the given time unit to a date
		/// </summary>
		private static DateTime AddUnit(int UnitType, DateTime Date) {
			// A week adds seven days, and any unit type not listed falls back to adding one day.
			switch (UnitType) {
				case (int)TimeUnit.Minute: return (Date.AddMinutes(1));				// 0 - asMinutes
				case (int)TimeUnit.Hour: return (Date.AddHours(1));					// 1 - asHours
				case (int)TimeUnit.Day: return (Date.AddDays(1));					// 2 - asDays
				case (int)TimeUnit.Week: return (Date.AddDays(7));					// 3 - asWeeks
				case (int)TimeUnit.Month: return (Date.AddMonths(1));				// 5 - asMonths
				case (int)TimeUnit.Year: return (Date.AddYears(1));					// 8 - asYears
			}

			return (Date.AddDays(1));
		} // AddUnit

		// PCL
		internal static decimal GetDecimal(DataRow _Reader, string _Field) {
			double fval;
			if (_Reader[_Field] == DBNull.Value) fval = 0; else fval = Convert.ToDouble(_Reader[_Field]);
			if (fval < 0) return (0);
			if (fval > 79228162514264337593543950335.0) return (new Decimal(-1717986918, -1717986919, 429496729, false, 2));

			return ((Decimal)fval);
		} // Get

		internal static double GetDouble(DataRow _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return (0);
			return (Convert.ToDouble(_Reader[_Field]));
		} // Get

		internal static DateTime GetDateTime(DataRow _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return (DateTime.MinValue);
			return (Convert.ToDateTime(_Reader[_Field]));
		} // Get

		internal static bool GetBool(DataRow _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return (false);
			return (Convert.ToBoolean(_Reader[_Field]));
		} // Get

		public static int GetInt32(DataRow _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return (0);
			return (Convert.ToInt32(_Reader[_Field]));
		} // Get

		internal static string GetText(DataRow _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return ("");
			return (Convert.ToString(_Reader[_Field]));
		} // Get

		internal static Guid GetGuid(DataRow _Reader, string _Field) {
			if (_Reader[_Field] == DBNull.Value) return (Guid.Empty);

			// A non-null value must already be a Guid; the direct cast throws for strings or other
			// types.
			return (Guid)_Reader[_Field];
		} // GetGuid

		public Velvario.MPPPCL.Support.Collections.SortedList GetProjects() {
			// Projects is cleared first, so if Version matches neither branch an empty list is
			// returned.
			Projects.Clear();

			if (Version == ServerVersion.Project2003) GetProjects2003();

			if (Version == ServerVersion.Project2007) {
				if (IsOnline == true) {
					GetProjectsOnline();
				} else {
					GetProjects2007();
				}
			}

			return Projects;
		}

		private void GetProjects2003() {
			Project p;

			XmlDocument xmldoc = new XmlDocument();
			// If GetProjectStatus failed and returned an empty string, LoadXml throws an
			// XmlException that reaches the caller.
			xmldoc.LoadXml(GetProjectStatus(0, "", 1, 1, -1));

			XmlNodeList xmlProjects = xmldoc.SelectNodes("//Reply/ProjectsStatus/Project");
			foreach (XmlNode xProject in xmlProjects) {
				p = new Project(xProject);
				// Keys are the server's own ProjectID values.
				Projects.Add(p.ID, p);
			}
		}

		private void GetProjects2007() {
			Project p;

			PSIProject.ProjectDataSet DSProjects = new PSIProject.ProjectDataSet();

			// Five status reads with different project type values are merged into one dataset
			// before filtering.
			DSProjects.Merge(WSProject.ReadProjectStatus(Guid.Empty, PSIProject.DataStoreEnum.WorkingStore, "", -1));
			DSProjects.Merge(WSProject.ReadProjectStatus(Guid.Empty, PSIProject.DataStoreEnum.WorkingStore, "", 0));
			DSProjects.Merge(WSProject.ReadProjectStatus(Guid.Empty, PSIProject.DataStoreEnum.WorkingStore, "", 4));
			DSProjects.Merge(WSProject.ReadProjectStatus(Guid.Empty, PSIProject.DataStoreEnum.WorkingStore, "", 6));
			DSProjects.Merge(WSProject.ReadProjectStatus(Guid.Empty, PSIProject.DataStoreEnum.WorkingStore, "", 5));


			DataView oView = new DataView(DSProjects.Project);
			// Rows are sorted newest save first and rows with an all-zero UID are dropped. IDs are
			// then numbered from 1 in that order, so a project's ID can change between calls.
			oView.Sort = "PROJ_LAST_SAVED DESC";
			oView.RowFilter = "PROJ_UID <> '00000000-0000-0000-0000-000000000000'";
			if (oView.Count > 0) {
				oView.GetEnumerator();
				int iID = 1;

				foreach (DataRowView oRow in oView) {
					p = new Project(oRow, iID++);
					Projects.Add(p.ID, p);
				}
			}
		}
		private void GetProjectsOnline() {

			CSOMProject.Load(CSOMProject.Projects);
			CSOMProject.ExecuteQuery();

			// IDs are numbered from 1 in the order the server enumerates the published projects.
			int id = 1;
			foreach (PublishedProject oProject in CSOMProject.Projects) {
				Project p = new Project(oProject, id++);
				Projects.Add(p.ID, p);
			}
		}

		/// <summary>
		/// Requests core data for lookups 0 to 24, one request each, and keeps only replies longer
		/// than 10 bytes, keyed by lookup. short.Parse on Version needs a numeric version string
		/// such as the "12" set for PSI rows.
		/// </summary>
		private void GetProjectBinary(Project p) {
			Binary = new Velvario.MPPPCL.Support.Collections.SortedList();

			byte[] bytes;

			for (ushort lookup = 0; lookup < 25; lookup++) {
				bytes = WSWinProj.ReadProjectCoreData(p.UID, p.Type, 0, "", short.Parse(p.Version), new ushort[] { lookup }, 1033,
					new Guid("00000000-0000-0000-0000-000000000000"), p.SessionDescr, false);

				if (bytes.Length > 10) Binary.Add(lookup, bytes);
			}
		} // GetProjectBinary
		/// <summary>
		/// Writes each stored binary to a file named "_" plus its key plus ".txt" in the current
		/// directory. FileMode.CreateNew throws an IOException if that file already exists.
		/// </summary>
		private void SaveBinary() {
			FileStream fs;
			byte[] data;
			string path = "_";
			foreach (KeyValuePair<object, object> oEntry in Binary) {
				fs = new FileStream(path + oEntry.Key.ToString() + ".txt", FileMode.CreateNew);
				data = (byte[])oEntry.Value;
				fs.Write(data, 0, data.Length);
				fs.Flush();
				fs.Close();
			}
		} // SaveBinary

		public string GetProjectName(int _ProjectID) {
			// Looks the project up by the ID assigned in the last GetProjects call and casts the
			// entry to Project.
			return (((Project)Projects[_ProjectID]).Name);
		} // GetProjectName

		public void LoadMSPCentral(MPPFile mppFile, int _ProjectID) {
			// Process fills the file first, and PostProcessing then runs on the same file.
			Process(mppFile, _ProjectID);
			mppFile.PostProcessing();
		}

		#endregion Methods

		#region Nested Classes (2)

		/// <summary>
		/// Holds the two values parsed from a 20-character connection reply; TestConnection starts
		/// it with PS_CONNECTION_ERROR in both fields as the no-answer value.
		/// </summary>
		public struct HRESULT {
			#region Fields (2)

			public uint Code;
			internal uint Info;

			#endregion Fields

			#region Constructors (1)

			internal HRESULT(uint _Code, uint _Info) {
				Code = _Code;
				Info = _Info;
			}

			#endregion Constructors
		};

		[Serializable]
		public partial class Project {
			#region Fields (14)

			internal int Access;
			internal bool AdminProject;
			public bool Checkedout;
			public string CheckedoutUser = "";
			public int ID;
			public System.DateTime LastModified;
			public string Name;
			public string Prefix;
			internal int ReplyStatus;
			public string SessionDescr;
			internal int Type;
			internal System.Guid UID;
			internal int UserWrite;
			public string Version;

			#endregion Fields

			#region Constructors (2)

			internal Project(XmlNode xProject) {
				try {
					// Fields are read in order, so a missing node or a bad number stops the parse
					// there and the later fields keep their defaults.
					ID = int.Parse(xProject.SelectSingleNode("ProjectID").InnerText);
					Name = xProject.SelectSingleNode("ProjectName").InnerText;
					Type = int.Parse(xProject.SelectSingleNode("ProjectType").InnerText);
					// Removes every occurrence of the three-character sequence "<>\" from the
					// prefix.
					Prefix = xProject.SelectSingleNode("ProjectPrefix").InnerText.Replace("<>\\", "");
					Version = xProject.SelectSingleNode("ProjectVersion").InnerText;
					Checkedout = xProject.SelectSingleNode("ProjectCheckedout").InnerText == "1";

					// if checked out, what user checked it out
					if (Checkedout) {
						CheckedoutUser = xProject.SelectSingleNode("ProjectCheckedoutUser").InnerText;
					}

					// format is yyyyMMddHHmmss
					LastModified = DateTime.ParseExact(xProject.SelectSingleNode("LastModified").InnerText, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
					Access = int.Parse(xProject.SelectSingleNode("Access").InnerText);
					UserWrite = int.Parse(xProject.SelectSingleNode("ProjectUserWrite").InnerText);
					AdminProject = xProject.SelectSingleNode("AdminProject").InnerText == "1";
					ReplyStatus = (int)int.Parse(xProject.SelectSingleNode("AdminProject").InnerText);
				}
				catch {
				}
			}
			internal Project(DataRowView dProject, int pID) {
				try {
					ID = pID;
					UID = (Guid)dProject.Row["PROJ_UID"];
					Name = (string)dProject.Row["PROJ_NAME"];
					Type = (int)dProject.Row["PROJ_TYPE"];
					// For PSI rows the prefix is the project name, and Version is fixed at "12" so
					// that GetProjectBinary can parse it.
					Prefix = (string)dProject.Row["PROJ_NAME"];
					Version = "12";
					Checkedout = (bool)dProject.Row["PROJ_CHECKEDOUT"];

					// if checked out, what user checked it out
					if (Checkedout) {
                        // A checked-out row with no checkout user name gets an empty string
                        // instead of throwing on the cast.
                        CheckedoutUser = dProject.Row["PROJ_CHECKOUTBY_NAME"] != System.DBNull.Value ? (string)dProject.Row["PROJ_CHECKOUTBY_NAME"] : "";
					}

					LastModified = (DateTime)dProject.Row["PROJ_LAST_SAVED"];
					Access = 0;
					UserWrite = 0;
					AdminProject = false;
					ReplyStatus = 0;
					// The session description is passed to ReadProjectCoreData in
					// GetProjectBinary.
					SessionDescr = (string)dProject.Row["PROJ_SESSION_DESCRIPTION"];
				}
				catch {
				}
			}

			#endregion Constructors
		};

		#endregion Nested Classes
	}

}
