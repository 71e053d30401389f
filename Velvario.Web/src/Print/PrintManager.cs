/*
 * Defines the supported paper sizes in pixels at 96 DPI and makes sure the browser holds the
 * print-preview cookies. A missing or empty size cookie causes a full default set to be written:
 * A4 portrait, measured in inches, with every margin cookie at 1. An existing size cookie is
 * checked against the table, and only that cookie is reset to A4 when its value does not match any
 * entry.
 */
using System;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Velvario.Web.Print
{
	public class PrintManager
	{
		public const int DPI = 96;

		/// <summary>
		/// Sizes are given in inches times DPI, so A4 is 8.26 × 96 ≈ 793 pixels wide; each read
		/// builds a new array.
		/// </summary>
		public static PageSize[] PageSizes
		{ get {
			      return new PageSize[]
				{
			      		new PageSize("A3", 11.69f*DPI, 16.52f*DPI),
			      		new PageSize("A4", 8.26f*DPI, 11.69f*DPI),
			      		new PageSize("A5", 5.83f*DPI, 8.26f*DPI),
			      		new PageSize("B3", 13.9f*DPI, 19.68f*DPI),
			      		new PageSize("B4", 9.85f*DPI, 13.9f*DPI),
			      		new PageSize("B5", 6.93f*DPI, 9.85f*DPI),
			      		new PageSize("Legal", 8.5f*DPI, 14f*DPI),
			      		new PageSize("Letter", 8.5f*DPI, 11f*DPI),
			      		new PageSize("Tabloid", 11f*DPI, 17*DPI)
				};
		      }
		}

		private static HttpCookie NewCookie(String name, String value)
		{
			// Each cookie lasts one year and applies to the whole site (path "/").
			return new HttpCookie(name, value) {Expires = DateTime.Now.AddYears(1), Path="/"};
		}

		private static void SetPrintCookies()
		{
			HttpRequest Request = HttpContext.Current.Request;
			HttpResponse Response = HttpContext.Current.Response;
			PageSize[] ps = PageSizes;
			// The default is whichever entry is named A4, found by name rather than by position in
			// the table.
			int pageSizeIndex = 1;
			for (int i = 0; i < ps.Length; i++)
				if (ps[i].Name == "A4")
					pageSizeIndex = i;
			if (Request.Cookies["HPVPageSize"] == null || Request.Cookies["HPVPageSize"].Value == "" || Request.Cookies["HPVPageSize"].Value == null)
			{
				Response.Cookies.Add(NewCookie("HPVPageSize", ps[pageSizeIndex].SizePixels.Width.ToString() + "," + ps[pageSizeIndex].SizePixels.Height));
				Response.Cookies.Add(NewCookie("HPVPageOrientationLanscape", "false"));
				Response.Cookies.Add(NewCookie("HPVPageUnitsCentimeters", "false"));
				Response.Cookies.Add(NewCookie("HPVMarginsTop", "" + 1));
				Response.Cookies.Add(NewCookie("HPVMarginsLeft", "" + 1));
				Response.Cookies.Add(NewCookie("HPVMarginsBottom", "" + 1));
				Response.Cookies.Add(NewCookie("HPVMarginsRight", "" + 1));
				Response.Cookies.Add(NewCookie("HPVMarginsEveryPage", "" + 1));
			}
			else
			{
				//Check size cookie
				HttpCookie szc = Request.Cookies["HPVPageSize"];
				int spx;
				// The stored value may arrive URL-encoded, so "%2C" (or "%2c" after ToUpper) is
				// turned back into a comma. An unparsable first number becomes 1, which matches no
				// size. The first number is compared with each size's shorter side.
				if (!Int32.TryParse(szc.Value.ToUpper().Replace("%2C", ",").Split(',')[0], out spx)) spx = 1;
				bool sizeOK = false;
				foreach (PageSize p in ps)
				{
					if (Math.Min(p.SizePixels.Width, p.SizePixels.Height) == spx)
					{
						sizeOK = true;
						break;
					}
				}
				if (!sizeOK)
				{
					// Only the size cookie is corrected; orientation, units and margin cookies
					// keep whatever values they had.
					szc.Value = ps[pageSizeIndex].SizePixels.Width.ToString() + "," + ps[pageSizeIndex].SizePixels.Height;
					Response.Cookies.Set(szc);
				}
			}
		}

		public static void InitializePrintEngine()
		{
			SetPrintCookies();
		}
	}
}
