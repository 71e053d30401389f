/*
 * Renders a single print page as an image in the response. The settings come from this session
 * when the requested session ID matches it, and otherwise from Application state under
 * "PrinterSettingsWeb" plus that ID. The page whose number is in "index" is drawn by GetImage and
 * saved in the shared image format with a matching content type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Velvario.MPPPCL.Util;

namespace Velvario.Web.Print
{
	/// <summary>
	/// Summary description for PrintPage.
	/// </summary>
	public class Migrated_PrintPage : Print.PrintPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			Response.Expires = -1;
			try
			{
			string sessionId = Print.AbstractPrintFrames.SessionIDForPage(this);
			// Image URLs carry a SessionID, so a request arriving in a different session can still
			// find the settings stored for the session that prepared the print.
			bool currentSession = sessionId == Session.SessionID;
			PrinterSettingsWeb pSettings = null;
			if (currentSession)
			{
				pSettings = Session["PrinterSettingsWeb"] as PrinterSettingsWeb;
			}
			else
			{
				pSettings = Application["PrinterSettingsWeb" + sessionId] as PrinterSettingsWeb;
				if (pSettings == null)
				{
					// When nothing is found, every Application key starting with "MSP" is appended
					// to mError, one per line.
					foreach (string key in Application.Keys)
					{
						mError += (key.StartsWith("MSP") ? key + "\n" : "");
					}
				}
			}
			{
				Bitmap b = GetImage(this, pSettings, this.PageIndex);
				b.Save(Response.OutputStream, Print.AbstractPrintFrames.ImageFormat);
				// The content type is set after the image is written; response output is buffered
				// by default, so headers can still be changed at this point.
				Response.ContentType = "image/" + Print.AbstractPrintFrames.ImageFormat.ToString().ToLower();
			}
			}
			catch (Exception exx)
			{
			}
		}

		/// <summary>
		/// A missing index gives page 0; a non-numeric one throws, and Page_Load catches it.
		/// </summary>
		private int PageIndex
		{ get {
			object objectIndex = Request["index"];
			if (objectIndex == null) return 0;
			return Convert.ToInt32(objectIndex.ToString());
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
