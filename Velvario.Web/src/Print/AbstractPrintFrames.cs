/*
 * Base page for print pages that set up printing from request parameters, cookies and session
 * state. InitializeEngine checks or seeds the page-setup cookies, opens the project named by
 * "mppfile", resets the session's page-image cache, and throws a localized message when the
 * requested report or the active screen view has nothing to print. InitializeDataAfterEngine opens
 * the file again, takes the report or the already filled screen control, and starts printing
 * inside the margins held by the session's PrinterSettingsWeb. The cache methods keep rendered
 * page bitmaps keyed by page index in a session dictionary stored under "PrintImageCache".
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI;
using System.Collections.Generic;

namespace Velvario.Web.Print
{
	public abstract class AbstractPrintFrames : Page
	{
		public const int Interval = 60;
		public const string RelativePath = "../Files/Cache/";
		public const string RelativePathNoParent = "Files/Cache/";
		public string jsOnStart = "";
		public static ImageFormat ImageFormat = ImageFormat.Gif;
		public const int DPI = 96;

		protected AbstractPrintFrames()
		{
		}
		#region Page properties

		public	static System.Web.HttpCookie NewCookie(string name, string value)
		{
			// Cookies last one year and apply to the whole site path.
			return new System.Web.HttpCookie(name, value) { Expires = DateTime.Now.AddYears(1), Path = "/" };
		}

		public Velvario.MPPPCL.Mpp.MPPFile mpp;

		public static Velvario.MPPPCL.Mpp.MPPFile InitializeEngine(Page page)
		{
			Velvario.MPPPCL.Mpp.MPPFile mpp = null;
			Velvario.MPPPCL.Mpp.Lang lang = null;

			#region Check cookies with default PageSize
			// The default size is the last entry named "A4", or index 1 when no entry has that
			// name.
			PageSize[] pageSizes = PageSetup.GetPageSizes(null);
			int indexOfDefaultPageSize = 1;
			for (int i = 0; i < pageSizes.Length; i++)
			{
				if (pageSizes[i].Name == "A4")
					indexOfDefaultPageSize = i;
			}

			// A missing or empty size cookie resets every page-setup cookie to its default
			// together.
			if (page.Request.Cookies["HPVPageSize"] == null || page.Request.Cookies["HPVPageSize"].Value == "" || page.Request.Cookies["HPVPageSize"].Value == null)
			{
				page.Response.Cookies.Add(NewCookie("HPVPageSize", pageSizes[indexOfDefaultPageSize].SizePixels.Width.ToString() + "," + pageSizes[indexOfDefaultPageSize].SizePixels.Height));
				page.Response.Cookies.Add(NewCookie("HPVPageOrientationLanscape", "false"));
				page.Response.Cookies.Add(NewCookie("HPVPageUnitsCentimeters", "false"));
				page.Response.Cookies.Add(NewCookie("HPVMarginsTop", "1"));
				page.Response.Cookies.Add(NewCookie("HPVMarginsLeft", "1"));
				page.Response.Cookies.Add(NewCookie("HPVMarginsBottom", "1"));
				page.Response.Cookies.Add(NewCookie("HPVMarginsRight", "1"));
				page.Response.Cookies.Add(NewCookie("HPVMarginsEveryPage", "1"));
			}
			else
			{
				System.Web.HttpCookie cookie = page.Request.Cookies["HPVPageSize"];
				// Takes the number before the first comma, also after an encoded "%2C":
				// "600%2C800" gives 600.
				int cookieMinSize = PageSetup.intParse(cookie.Value.ToUpper().Replace("%2C", ",").Split(new char[] { ',' })[0], 1);

				bool exists = false;
				foreach (PageSize pageSize in pageSizes)
				{
					// The cookie's number is compared with each size's shorter side, so the match
					// does not depend on orientation.
					if (Math.Min(pageSize.SizePixels.Width, pageSize.SizePixels.Height) == cookieMinSize)
					{
						exists = true;
						break;
					}
				}
				// An unknown size is replaced with the default and written back to the response.
				if (exists == false)
				{
					cookie.Value = pageSizes[indexOfDefaultPageSize].SizePixels.Width.ToString() + "," + pageSizes[indexOfDefaultPageSize].SizePixels.Height;
					page.Response.Cookies.Set(cookie);
				}
			}
			#endregion

			if (page.Request["mppfile"] != null)
			{
				string mppfile = page.Request["mppfile"];
				lang = Utils.LoadLanguage();
				mpp = Utils.OpenMppFile(mppfile, string.Empty, lang);
			}

			// The image cache is reset before each new print setup, so pages rendered earlier are
			// not reused.
			InitializeCache(page);

			// The presence of "Report" selects a report print; the report itself is named by
			// "ReportName".
			if (page.Request["Report"] != null)
			{
				string reportName = page.Request["ReportName"];
				if (reportName == null)
				{
					throw new Exception(mpp.Lang.ValueForKey("kFRMMain_MessageNoDataPrint"));
				}

				Velvario.Web.HReports.ReportBase report = Velvario.Web.HReports.HReports.GetReport(page, mpp, reportName, false);

				Velvario.PrintEngine.IPrintable o = (Velvario.PrintEngine.IPrintable)report;
				if (!o.HasDataToPrint)
				{
					throw new Exception(mpp.Lang.ValueForKey("kFRMMain_MessageNoDataPrint"));
				}
			}
			else
			{
				// Without a report, the screen control is filled from the active view;
				// InitializeDataAfterEngine later relies on this fill.
				Velvario.MPPPCL.Mpp.ViewData view = mpp.ActiveViewData;
				ScreenControl sc = AbstractViews.ScreenControl(page);
				sc.Fill(mpp, view.Name);
				Velvario.PrintEngine.IPrintable o = (Velvario.PrintEngine.IPrintable)sc;
				if (!o.HasDataToPrint)
				{
					throw new Exception(mpp.Lang.ValueForKey("kFRMMain_MessageNoDataPrint"));
				}
			}
			return mpp;
		}

		public static Velvario.PrintEngine.IPrintable InitializeDataAfterEngine(Page page, out PrinterSettingsWeb psw)
		{		
			string mppfile = "";
			Velvario.MPPPCL.Mpp.MPPFile mpp = null;

			Velvario.MPPPCL.Mpp.Lang lang = null;
			mppfile = page.Request["mppfile"];
			lang = Utils.LoadLanguage();

			mpp = Utils.OpenMppFile(mppfile, string.Empty, lang);


			Velvario.PrintEngine.IPrintable lastPrinting;
			if (page.Request["Report"] != null)
			{
				string reportName = page.Request["ReportName"];
				if (reportName == null)
				{
					throw new Exception(page.Title + ": ReportName not specified");
				}
				Velvario.Web.HReports.ReportBase report = Velvario.Web.HReports.HReports.GetReport(page, mpp, reportName);

				lastPrinting = (Velvario.PrintEngine.IPrintable)report;
			}
			else
			{
				ScreenControl sc = AbstractViews.ScreenControl(page);
				// This path requires the screen control to have been filled earlier, normally by
				// InitializeEngine.
				if (!sc.Filled)
					throw new Exception(sc.GetType().ToString() + " is not Filled");
				lastPrinting = (Velvario.PrintEngine.IPrintable)sc;
			}

			// The session must already hold the printer settings; their margins and useful size
			// define the print rectangle.
			PrinterSettingsWeb psw1 = (PrinterSettingsWeb)page.Session["PrinterSettingsWeb"];
			// Counters are reset before PrintStart so page numbering starts again for this print.
			lastPrinting.ResetPagesCounters();
			lastPrinting.PrintStart(new Rectangle(new System.Drawing.Point(psw1.MarginLeft, psw1.MarginTop), psw1.UsefulSizePixels));

			psw = psw1;
			return lastPrinting;
		}
		#endregion
		public static ScreenControl CurrentScreenControl(Page page)
		{
			return AbstractViews.ScreenControl(page);
		}
		#region Cache
		public static string SessionIDForPage(Page Page)
		{
			// A "SessionID" request value takes precedence over the current session's own ID.
			if (Page.Request["SessionID"] == null)
				return Page.Session.SessionID;
			return Page.Request["SessionID"];
		}
		#endregion
		#region Images Cache
		private static void InitializeCache(Page page)
		{
			// An existing cache is emptied in place instead of being replaced with a new
			// dictionary.
			Dictionary<int, Bitmap> cache = page.Session["PrintImageCache"] as Dictionary<int, Bitmap>;
			if (cache != null)
			{
				cache.Clear();
				return;
			}

			page.Session["PrintImageCache"] = new Dictionary<int, Bitmap>();
		}
		
		public static void CleanCache(Page page)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			Dictionary<int, Bitmap> cache = page.Session["PrintImageCache"] as Dictionary<int, Bitmap>;
			if (cache != null)
				cache.Clear();
		}

		public static bool InCache(Page page, int pageIndex)
		{			
			if (page == null)
				throw new ArgumentNullException("page");

			Dictionary<int, Bitmap> cache = page.Session["PrintImageCache"] as Dictionary<int, Bitmap>;			
			return cache != null && cache.ContainsKey(pageIndex);
		}

		public static void AddToCache(Page page, int pageIndex, Bitmap pageImage)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			if (pageImage == null)
				throw new ArgumentNullException("pageImage");

			Dictionary<int, Bitmap> cache = page.Session["PrintImageCache"] as Dictionary<int, Bitmap>;
			// A duplicate page index keeps the first bitmap and ignores the new one; nothing is
			// stored when the cache was never created.
			if (cache != null && !cache.ContainsKey(pageIndex))
			{
				cache.Add(pageIndex, pageImage);				
			}
		}

		public static Bitmap GetImage(Page page, int pageIndex)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			Dictionary<int, Bitmap> cache = page.Session["PrintImageCache"] as Dictionary<int, Bitmap>;
			if (cache != null && cache.ContainsKey(pageIndex))
			{
				return cache[pageIndex];
			}
			// Returns null when the page was never cached or the session has no cache.
			return null;
		}
		#endregion
	}
}
