/*
 * Runs one server-side action named in the query string and reports the outcome to the browser.
 * Page_Load loads the language, opens the project file and passes the action to ProcessAction. A
 * known action returns true, and the page may then emit an onload script call. An empty or unknown
 * action sets mError, which is shown as a JavaScript alert. The page-count action reads the
 * ScreenControl held in session, applies the timescale settings it is sent, and writes back either
 * the page count or an error message as plain text.
 */
using System;
using System.Collections;
using Velvario.Web.Print;
using Velvario.MPPPCL;
using Velvario.MPPPCL.Support.Collections;                       //  ArrayList
using Velvario.Web.Print.Gantt_Chart;
using Velvario.PrintEngine;

namespace Velvario.Web 
{
	public class Actions : System.Web.UI.Page
	{
		protected Velvario.MPPPCL.Mpp.Lang lang;
		protected Velvario.MPPPCL.Mpp.MPPFile mpp;
		protected string mError;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;


		protected void Page_Load(object sender, System.EventArgs e)
		{
			// A negative expiry marks the response as already expired, so the browser requests
			// each action again.
			Response.Expires = (-1);
			try
			{
				string fileName = Request.QueryString["mppfile"];
				lang = Utils.LoadLanguage();
				mpp = Utils.OpenMppFile("", "", lang);
				bool valid = ProcessAction(Request.QueryString["action"], Request.QueryString["subaction"]);
				if (!valid)
				{
					// Single quotes are escaped so that the message stays inside the JavaScript
					// string literal.
					ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "startup", "alert('" + mError.Replace("'", "\\'") + "');", true);
				}
				else
				{
					OnLoadJS();
				}
			}
			catch
			{
			}
		}

		protected override void OnInit(EventArgs e)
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

		public void OnLoadJS()
		{
			// Only a call of one of the page's own functions, such as parent.PagesCounted(), is run.
			if (Request["onload"] != null && System.Text.RegularExpressions.Regex.IsMatch(Request["onload"], @"^[A-Za-z_$][\w$.]*\(\);?$"))
			{
				Response.Write("<SCRIPT language=javascript type=text/javascript>" + Request["onload"] + "</SCRIPT>");
			}
		}

		/// <summary>
		/// Action names are lowercased before matching, and a null action becomes empty, so it
		/// reaches the "No action specified" case.
		/// </summary>
		private bool ProcessAction(string action, string subaction)
		{
			bool result = false;
			action = action == null ? "" : action.ToLower();
			subaction = subaction == null ? "" : subaction.ToLower();

			string retval;
			switch (action)
			{
				case "clearprintcache":
					AbstractPrintFrames.CleanCache(this);
					result = true;
					break;
				
				case "querynumberofpages":
					retval = "";
					// The ScreenControl must already be in session; it is also the IPrintable
					// whose pages are counted.
					ScreenControl scr_per = (ScreenControl)Session["ScreenControl"];
					IPrintable print_per = scr_per;
					// These values are kept so the catch block can put the settings back if the
					// request fails.
					DateTime valueSS = scr_per.PageSettings.TimescaleStart;
					DateTime valueSE = scr_per.PageSettings.TimescaleFinish;
					Velvario.Web.Print.TimescaleType valueST = scr_per.PageSettings.Timescale;
					try
					{
						// The parameter is a comma list in which "%2c" also counts as a comma.
						// Index 0 is "1" for a date range, index 1 is the left-column-only flag,
						// indexes 2 to 4 hold the start year, month and day, and indexes 5 to 7
						// hold the finish.
						string[] pars = Request["timescale"].Replace("%2c", ",").Split(new char[] { ',' });
						if (pars[0] == "1")
						{
							DateTime date1 = new DateTime(
								PageSetup.intParse(pars[2], 2000),
								PageSetup.intParse(pars[3], 1),
								PageSetup.intParse(pars[4], 1)
							);
							DateTime date2 = new DateTime(
								PageSetup.intParse(pars[5], 2000),
								PageSetup.intParse(pars[6], 1),
								PageSetup.intParse(pars[7], 1)
							);
							// Equal start and finish dates are accepted, but a reversed range
							// changes no settings.
							if (date1 <= date2)
							{
								scr_per.PageSettings.Timescale = Velvario.Web.Print.TimescaleType.Dates;
								scr_per.PageSettings.PrintLeftColumnOfPagesOnly = (pars[1] == "1");
								scr_per.PageSettings.TimescaleStart = date1;
								scr_per.PageSettings.TimescaleFinish = date2;
								// The counters are reset before NumberOfPages is read, so the
								// count reflects the new settings.
								print_per.ResetPagesCounters();
								retval = print_per.NumberOfPages.ToString();
								AbstractPrintFrames.CleanCache(this);
							}
							else
								retval = "The start date must be earlier than the finish date!";
						}
						else
						{
							scr_per.PageSettings.Timescale = Velvario.Web.Print.TimescaleType.All;
							scr_per.PageSettings.PrintLeftColumnOfPagesOnly = (pars[1] == "1");
							print_per.ResetPagesCounters();
							retval = print_per.NumberOfPages.ToString();
							AbstractPrintFrames.CleanCache(this);
						}
					}
					catch (Exception x)
					{
						// Any failure, such as a missing parameter, a short list or an impossible
						// date, returns its message and restores the saved settings.
						retval = x.Message;
						scr_per.PageSettings.TimescaleStart = valueSS;
						scr_per.PageSettings.TimescaleFinish = valueSE;
						scr_per.PageSettings.Timescale = valueST;
						print_per.ResetPagesCounters();
						int num_pages = print_per.NumberOfPages;
						AbstractPrintFrames.CleanCache(this);
					}
					Response.Write(retval);
					OnLoadJS();
					// The response is ended here, so the client receives only the text and any
					// onload script.
					Response.End();
					result = true;
					break;

				case "":
					mError = "No action specified";
					break;
				
				default:
					mError = "Unknown action";
					break;
			}
			return result;
		}
	}
}
