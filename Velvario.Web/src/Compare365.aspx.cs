using System;
using System.Configuration;
using System.Web.UI.HtmlControls;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Import;

namespace Velvario.Web
{
	public class Compare365 : TViews
	{

		protected Lang lang;
		protected HtmlForm form1;

		protected override void OnInit(EventArgs e)
		{
			// Add cache control to the response object
			Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
			Response.Cache.SetNoStore();
			// An expiry in the past together with no-store keeps browsers and proxies from showing
			// an earlier copy of this page.
			Response.Cache.SetExpires(DateTime.MinValue);

			// Call the base page initialize method
			base.OnInit(e);

		}


		protected new void Page_Load(object sender, EventArgs e)
		{

			// Set the current URL in session
			Session["url"] = Request.Path;
            
			MPPPCL.Mpp.Lang temp = new MPPPCL.Mpp.Lang();
			lang = Utils.LoadLanguage();

			try
			{
				// Load the default configured theme
				string theme = ConfigurationManager.AppSettings["Theme"];

				try
				{   // First we try the configured one
					Utils.LoadTheme(theme);
				}
				catch
				{   // In case the configured theme is invalid load the standard one
					// If the standard theme also fails to load, that exception reaches the outer
					// handler below.
					theme = "StandardRibbon"; Utils.LoadTheme(theme);
				}
			}
			catch (Exception ex)
			{
				// Check if it is a license error message
				if (ex.Message.IndexOf("ProblemWithLicense") != -1)
				{
					// Only exception messages containing ProblemWithLicense are sent back to the
					// start page. Any other error is kept in session instead.
					Response.Redirect("default.aspx" + "?licenseexceeded=true");
					return;
				}
				else
				{
					// Put the error in session and show it
					Session["error"] = ex.Message;
					return;
				}
			}

		}
	}

}
