/*
 * Prepares the print-preview frame page by opening the print engine through the base class and
 * building the jsOnStart script for the client. When it succeeds, the script sets the window title
 * to the file name plus either the active view's name or the requested report's name. When
 * anything fails, the script shows a localized alert and then calls closeprint().
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Velvario.MPPPCL.Util;
using Velvario.MPPPCL.Mpp;
using Velvario.PrintEngine;

namespace Velvario.Web.Print
{
	/// <summary>
	///		Summary description for PrintFrames.
	/// </summary>
	public class PrintFrames : AbstractPrintFrames
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// -1 makes the response expire at once, so the browser fetches the preview again
			// instead of reusing a cached copy.
			Response.Expires = -1;
			try
			{
				mpp = InitializeEngine(this);
				if (mpp == null)
				{
					throw new Exception("mpp is null");
				}
				// Without a "Report" parameter the page previews the active view; with one, a
				// ReportName parameter is also required.
				if (Request["Report"] == null)
				{
					if (mpp.ActiveViewData == null)
					{
						throw new Exception("mpp.ActiveViewData is null. Refresh the browser`s window");
					}
					// Single quotes are stripped and the rest is escaped with
					// JavaScriptStringEncode, so the names fit inside the single-quoted script
					// string; a missing mppfile throws here and ends in the alert branch.
					jsOnStart = "window.document.title = 'Print preview - " + HttpUtility.JavaScriptStringEncode(Request["mppfile"].Replace("'", "")) + " - " + HttpUtility.JavaScriptStringEncode(mpp.ActiveViewData.Name.Replace("'", "")) + "'";
				}
				else
				{
					if (Request["ReportName"] == null)
						throw new Exception("ReportName is null.");
					jsOnStart = "window.document.title = 'Print preview - " + HttpUtility.JavaScriptStringEncode(Request["mppfile"].Replace("'", "")) + " - " + HttpUtility.JavaScriptStringEncode(Request["ReportName"].Replace("'", "")) + "'";
				}

			}
			catch (System.Exception x)
			{
				// The exception's own message is dropped; the user sees only the localized no-data
				// message, escaped for a single-quoted alert, with carriage returns turned into
				// spaces.
				Lang lang = Utils.LoadLanguage();
				String msg = Utils.LangValue(lang, "kFRMMain_MessageNoDataPrint");
				jsOnStart = @"alert(' " + msg.Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", " ") + " ' );closeprint();";
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			
		}
		#endregion
	}
}
