/*
 * Admin page that tests a connection and reports the result in a label. The first request only
 * shows a wait message and submits the form again by script. On that postback, the type query
 * value selects TestSL for a folder or TestMSP for a server, both using the path request value,
 * and the page shows localized success or failure text with its line breaks turned into HTML
 * breaks.
 */
namespace Velvario.Web.Admin
{
	using System;
	using System.Net;
	using System.Xml;
	using System.IO;
	using System.Web;
	using System.Web.UI.WebControls;

	using Velvario.MPPPCL.Mpp;

	public class TestConnection : System.Web.UI.Page
	{
		protected Velvario.MPPPCL.Mpp.Lang lang;
		protected string Title;
		protected string mOK;

		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm frmTest;
		protected System.Web.UI.WebControls.Label labelTest;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			lang = Utils.LoadLanguage ();
			Title = Utils.LangValue (lang, "kAdmin_TestConnection");
			mOK = Utils.LangValue(lang, "kOK");

			// Submitting the form from a startup script lets the wait message appear before the
			// test runs on the postback.
			if (!this.IsPostBack)
			{
				labelTest.Style.Add ("TEXT-ALIGN", "center");
				labelTest.Text = Utils.LangValue (lang, "kPrintPreview_PleaseWait");
				Page.RegisterStartupScript ("Postback", "<SCRIPT LANGUAGE=\"JavaScript\">" +
					"document.frmTest.submit();</Script>");
			}
			else
			{
				labelTest.Style.Remove ("TEXT-ALIGN");
				labelTest.Font.Name = "Microsoft Sans Serif";
				labelTest.Font.Size = new FontUnit ("8pt");

				// Any type other than SL or PC sets no result text.
				switch (Request.QueryString ["type"])
				{
					case "SL":
						if (TestSL (Request ["path"]))
						{
							labelTest.Text = Utils.LangValue (lang, "kAdmin_TestConnection_SL_OK").Replace ("\n", "<BR>");
						}
						else
						{
							labelTest.Text = Utils.LangValue (lang, "kAdmin_TestConnection_SL_Failed").Replace ("\n", "<BR>");
						}
						break;
					case "PC":
						if (TestMSP (Request ["path"]))
						{
							labelTest.Text = Utils.LangValue (lang, "kAdmin_TestConnection_MSP_OK").Replace ("\n", "<BR>");
						}
						else
						{
							labelTest.Text = Utils.LangValue (lang, "kAdmin_TestConnection_MSP_Failed").Replace ("\n", "<BR>");
						}
						break;
				}
			}
		}

		protected override void OnInit (EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent ();
			base.OnInit (e);
		}

		private void InitializeComponent ()
		{
		}

		private bool TestMSP (string server)
		{
			bool bSucces = false;
			// The page name is appended directly, so the server address needs its trailing slash.
			string requestURI = server + "LgnPSAu.asp";

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create (requestURI);

			HttpWebResponse response = null;

			CookieContainer cookie = new CookieContainer ();
			request.CookieContainer = cookie;

			// A redirect is returned rather than followed, so only the first reply is parsed.
			request.AllowAutoRedirect = false;

			request.Credentials = CredentialCache.DefaultCredentials;

			try
			{
				// Success requires the reply to parse as XML containing a Reply/HRESULT node; any
				// exception, including a parse error, leaves the result false.
				response = (HttpWebResponse)request.GetResponse ();
				XmlDocument xmlDoc = new XmlDocument ();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load (response.GetResponseStream ());
				response.Close ();
				XmlNode hresult = xmlDoc.SelectSingleNode ("//Reply/HRESULT");
				if (hresult != null)	// test NOK NULL
					bSucces = true;
			}
			catch
			{}

			return (bSucces);
		}

		private bool TestSL (string path)
		{
			bool bSucces = false;
			if (path.StartsWith ("file://"))
				path = path.Substring (7);
			if (Directory.Exists (path))
			{
				try
				{
					// The folder must exist and its subfolders must be listable. An access denial
					// also makes the client call ServerLinkLogon.
					Directory.GetDirectories (path);
					bSucces = true;
				}
				catch (Exception exc)
				{
					if (exc is UnauthorizedAccessException)
						Page.RegisterStartupScript ("Logon", "<SCRIPT LANGUAGE=\"JavaScript\">" +
							"ServerLinkLogon();</Script>");
				}
			}

			return (bSucces);
		}
	}
}
