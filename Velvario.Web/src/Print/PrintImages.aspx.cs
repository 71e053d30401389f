/*
 * Turns the query parameters totalpages, pages, copies and collate into the sequence of pages to
 * print. In script mode, chosen when no "html" parameter is present, the page numbers are joined
 * into the pages string. With "html", imagesHTML gets a table with one image per page. Each image
 * is loaded from PrintPage.aspx with the page index, a session ID and a random number. PageList
 * parses the page string and applies copies and collation, and Add screens each page.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Velvario.Web.Print
{
	/// <summary>
	///		Summary description for PrintImages.
	/// </summary>
	public class PrintImages : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		public MPPPCL.util.StringBuilder2 pages   = new MPPPCL.util.StringBuilder2(  );
		public MPPPCL.util.StringBuilder2 imagesHTML   = new MPPPCL.util.StringBuilder2(  );
		public int TotalPages = 1;
		public MPPPCL.Support.Collections.ArrayList PagesList   = new MPPPCL.Support.Collections.ArrayList(  );
		public bool EnableJavaScript = true;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The mere presence of "html", whatever its value, switches to plain-HTML image
			// output.
			EnableJavaScript = Request["html"] == null;
			string sessionId = AbstractPrintFrames.SessionIDForPage(this);
			try
			{
				// A missing or non-numeric total leaves TotalPages at 1, so only page 1 can pass
				// Add.
				TotalPages = Int32.Parse(Request["totalpages"]);
			}
			catch {}
			if(Request["pages"]!=null)
			{
				// Copies defaults to 1; collation is on unless collate is exactly "0", which
				// includes the case where the parameter is absent.
				PagesList = PageList(Request["pages"], TotalPages, PageSetup.intParse(Request["copies"], 1), Request["collate"]!="0");
				// The random rnd value makes each image URL different, so the browser cannot serve
				// a cached picture of an earlier render.
				Random r = new Random();
				if(!EnableJavaScript)
				{
					imagesHTML += ("<TABLE>");
				}

				bool firstPage = true;
				int indexPage = -1;
				bool isLastPage;
				foreach( int i in PagesList)
				{
					indexPage ++;
					// Only the final entry gets the imgpdflast class; every other entry gets
					// imgpdfnormal.
					isLastPage = (indexPage+1 == PagesList.Count);
					if(EnableJavaScript)
					{
						// firstPage keeps a separator from leading the list, giving "3, 1, 2" for
						// pages 3, 1 and 2.
						if(!firstPage)
							pages += ", ";
						pages += i.ToString();
					}
					else
					{
						imagesHTML += ("<TR><TD><IMG src=\"PrintPage.aspx?index=" + i
							+ "&SessionID=" + sessionId
							+ "&rnd=" + r.Next()
							+ "\" class='" + (isLastPage?"imgpdflast":"imgpdfnormal") +"'>"
							+ ((isLastPage)?"":"")
							+ "</TD></TR>"
							);
					}
					firstPage = false;
				}
				if(!EnableJavaScript)
				{
					imagesHTML += ("</TABLE>");
				}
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

		/// <summary>
		/// Drops pages outside 1..TotalPages and pages already listed, so the list keeps the order
		/// in which pages first appear, and "2,2" yields only page 2.
		/// </summary>
		public static void Add(int page, int TotalPages, MPPPCL.Support.Collections.ArrayList PagesList)
		{
			if(page<1 || page>TotalPages)
				return;
			if(!PagesList.Contains(page)) 
				PagesList.Add(page);
		}

		/// <summary>
		/// Tokens are split on commas or semicolons, and each is read as a single page or as an
		/// "a-b" range; tokens that fit neither form are skipped. Ranges may run backwards and are
		/// clamped to 1..NumberOfPages: with 5 pages, "9-2" gives 5,4,3,2 and "0-3" gives 1,2,3.
		/// </summary>
		public static MPPPCL.Support.Collections.ArrayList PageList(string PagesString, int NumberOfPages, int Copies, bool Collate)
		{
			MPPPCL.Support.Collections.ArrayList PagesList = new MPPPCL.Support.Collections.ArrayList();
			string s = PagesString;
			foreach(string page in s.Split(',' , ';'))
			{
				if(page != null && page != "")
				{
					try
					{
						int p = int.Parse(page);
						Add(p, NumberOfPages, PagesList);
						continue;
					}
					catch {}

					string[] range = page.Split('-');
					if(range != null && range.Length == 2)
					{
						try
						{
							int min = int.Parse(range[0]);
							int max = int.Parse(range[1]);
							bool incr = min < max;
							if(incr) { min = Math.Max(min, 1); max = Math.Min(max, NumberOfPages); }
							else { min = Math.Min(min, NumberOfPages); max = Math.Max(max, 1); }
							
							for(int p=min; incr ? p<=max : p>=max ; p+= incr ? 1 : -1)
								Add(p, NumberOfPages, PagesList);
						}
						catch {}
					}
				}			
			}

			// With more than one copy, collation repeats the whole list while its absence repeats
			// each page in place: pages 1,2 with 2 copies give 1,2,1,2 or 1,1,2,2. Copies are
			// added after Add has removed duplicates, so repeats here are kept.
			if(Copies>1)
			{
				if(Collate)
				{
					MPPPCL.Support.Collections.ArrayList PagesFinal = new MPPPCL.Support.Collections.ArrayList();
					for(int i=0; i<Copies; i++)
						PagesFinal.AddRange(PagesList);
					return PagesFinal;
				}
				else
				{
					MPPPCL.Support.Collections.ArrayList PagesFinal = new MPPPCL.Support.Collections.ArrayList();
					foreach(int p in PagesList)
						for(int i=0; i<Copies; i++)
							PagesFinal.Add(p);
					return PagesFinal;
				}
			}
			return PagesList;
		}
		
	}
}
