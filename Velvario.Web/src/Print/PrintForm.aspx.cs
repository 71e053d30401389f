/*
 * Builds the print-options form for a project file on every load. It reads "mppfile" from the
 * query string, loads the language and opens the file. It then hooks client-side script to the
 * timescale controls so each change sends an AJAX query, and fills both month lists with localized
 * names. Last, it takes PrinterSettingsWeb from session and uses its report or its schedule as the
 * printable source, copying that source's timescale dates and left-column option into the
 * controls. Session must already hold PrinterSettingsWeb when this page loads.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Velvario.MPPPCL.Util;
using Velvario.PrintEngine;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print
{
	/// <summary>
	///		Summary description for PrintForm.
	/// </summary>
	public class PrintForm : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// Session print settings; whether they hold a report or a schedule decides which source
		/// fills the form.
		/// </summary>
		public PrinterSettingsWeb settings;
		/// <summary>
		/// The printable source chosen from settings: the report builder or the schedule, depending
		/// on isReport.
		/// </summary>
		public IPrintable print;
		public MPPFile mpp;
		public Lang lang;
		protected System.Web.UI.WebControls.RadioButton RadioButtonRangeAll;
		protected System.Web.UI.WebControls.RadioButton RadioButtonRangePages;
		protected System.Web.UI.WebControls.TextBox TextBoxRangeFrom;
		protected System.Web.UI.WebControls.TextBox TextBoxRangeTo;
		protected System.Web.UI.WebControls.TextBox TextBoxCopies;
		protected System.Web.UI.WebControls.CheckBox CheckBoxCollate;
		protected System.Web.UI.WebControls.RadioButton RadioButtonTimescaleAll;
		protected System.Web.UI.WebControls.RadioButton RadioButtonTimescaleDates;
		protected System.Web.UI.WebControls.DropDownList DropDownListTimescaleFromMonth;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleFromDay;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleFromYear;
		protected System.Web.UI.WebControls.DropDownList DropDownListTimescaleToMonth;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleToDay;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleToYear;
		protected System.Web.UI.WebControls.CheckBox CheckBoxLeftColumns;
		protected System.Web.UI.WebControls.Button ButtonOk;
		/// <summary>
		/// True when the current schedule has no timescale; it is set only in the schedule branch
		/// and stays false for reports.
		/// </summary>
		public bool DisableTimescale = false;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The handler is attached during Load, and postback control events are raised after
			// Load, so a click on a postback still reaches ButtonOk_Click.
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			string mppfile = null;
			try
			{
				mppfile = Request.QueryString["mppfile"];

				lang = Utils.LoadLanguage();
				mpp = Utils.OpenMppFile(mppfile, string.Empty, lang);
				
				
				// The page-range option starts on "pages from" rather than "all".
				this.RadioButtonRangePages.Checked = true;

				
				// The client-side loaded flag keeps these handlers from sending queries before the
				// page's script has finished starting up.
				RadioButtonTimescaleAll.Attributes["onclick"] = "if(loaded)SendQueryAJAX();";
				RadioButtonTimescaleDates.Attributes["onclick"] = "if(loaded)SendQueryAJAX();";
				CheckBoxCollate.Attributes["onclick"] = "SetImageCollate();";
				// Editing any part of either date first selects the Dates timescale option on the
				// client, so a typed date always implies date-range mode before the query is sent.
				DropDownListTimescaleFromMonth.Attributes["onchange"] = "if(loaded){getdiv('RadioButtonTimescaleDates').checked=true;SendQueryAJAX();}";
				TextBoxTimescaleFromDay.Attributes["onchange"] = "if(loaded){getdiv('RadioButtonTimescaleDates').checked=true;SendQueryAJAX();}";
				TextBoxTimescaleFromYear.Attributes["onchange"] = "if(loaded){getdiv('RadioButtonTimescaleDates').checked=true;SendQueryAJAX();}";
				DropDownListTimescaleToMonth.Attributes["onchange"] = "if(loaded){getdiv('RadioButtonTimescaleDates').checked=true;SendQueryAJAX();}";
				TextBoxTimescaleToDay.Attributes["onchange"] = "if(loaded){getdiv('RadioButtonTimescaleDates').checked=true;SendQueryAJAX();}";
				TextBoxTimescaleToYear.Attributes["onchange"] = "if(loaded){getdiv('RadioButtonTimescaleDates').checked=true;SendQueryAJAX();}";
				CheckBoxLeftColumns.Attributes["onclick"] = "if(loaded)SendQueryAJAX();";

				// Items are cleared before they are added, so a reload or postback does not leave
				// two sets of months; the item values are month numbers 1 to 12.
				this.DropDownListTimescaleFromMonth.Items.Clear();
				this.DropDownListTimescaleFromMonth.Items.AddRange(new ListItem[] {
					new ListItem(mpp.Lang.ValueForKey("kMth_January"),  "1"),
					new ListItem(mpp.Lang.ValueForKey("kMth_February"), "2"),
					new ListItem(mpp.Lang.ValueForKey("kMth_March"),    "3"),
					new ListItem(mpp.Lang.ValueForKey("kMth_April"),    "4"),
					new ListItem(mpp.Lang.ValueForKey("kMth_May"),      "5"),
					new ListItem(mpp.Lang.ValueForKey("kMth_June"),     "6"),
					new ListItem(mpp.Lang.ValueForKey("kMth_July"),     "7"),
					new ListItem(mpp.Lang.ValueForKey("kMth_August"),   "8"),
					new ListItem(mpp.Lang.ValueForKey("kMth_September"),"9"),
					new ListItem(mpp.Lang.ValueForKey("kMth_October"),  "10"),
					new ListItem(mpp.Lang.ValueForKey("kMth_November"), "11"),
					new ListItem(mpp.Lang.ValueForKey("kMth_December"), "12")
				});
				
				this.DropDownListTimescaleToMonth.Items.Clear();
				this.DropDownListTimescaleToMonth.Items.AddRange(new ListItem[] {
					new ListItem(mpp.Lang.ValueForKey("kMth_January"),  "1"),
					new ListItem(mpp.Lang.ValueForKey("kMth_February"), "2"),
					new ListItem(mpp.Lang.ValueForKey("kMth_March"),    "3"),
					new ListItem(mpp.Lang.ValueForKey("kMth_April"),    "4"),
					new ListItem(mpp.Lang.ValueForKey("kMth_May"),      "5"),
					new ListItem(mpp.Lang.ValueForKey("kMth_June"),     "6"),
					new ListItem(mpp.Lang.ValueForKey("kMth_July"),     "7"),
					new ListItem(mpp.Lang.ValueForKey("kMth_August"),   "8"),
					new ListItem(mpp.Lang.ValueForKey("kMth_September"),"9"),
					new ListItem(mpp.Lang.ValueForKey("kMth_October"),  "10"),
					new ListItem(mpp.Lang.ValueForKey("kMth_November"), "11"),
					new ListItem(mpp.Lang.ValueForKey("kMth_December"), "12")
				});
				
				// The as cast gives null when the session entry is missing or of another type; the
				// isReport check on the next line then throws, and the catch below rethrows it.
				settings = Session["PrinterSettingsWeb"] as PrinterSettingsWeb;
				if(settings.isReport)
					this.print = settings.rb;
				else
					this.print = settings.sc;
				
				// The upper bound of the range starts at the last page, so a 7-page printout shows
				// 7.
				this.TextBoxRangeTo.Text = print.NumberOfPages.ToString();

				if(settings.isReport)
				{ //Report
					// A report's timescale options are shown as stored but locked: the radio
					// buttons and the left-column box are disabled.
					this.RadioButtonTimescaleAll.Checked = settings.rb.PageSettings.Timescale == TimescaleType.All;
					this.RadioButtonTimescaleAll.Enabled = false;
					this.RadioButtonTimescaleDates.Checked = settings.rb.PageSettings.Timescale == TimescaleType.Dates;
					this.RadioButtonTimescaleDates.Enabled = false;
					PageSetup.SetDateToControls(settings.rb.PageSettings.TimescaleStart,
						this.DropDownListTimescaleFromMonth, this.TextBoxTimescaleFromDay, this.TextBoxTimescaleFromYear);
					PageSetup.SetDateToControls(settings.rb.PageSettings.TimescaleFinish,
						this.DropDownListTimescaleToMonth, this.TextBoxTimescaleToDay, this.TextBoxTimescaleToYear);
					this.CheckBoxLeftColumns.Checked = settings.rb.PageSettings.PrintLeftColumnOfPagesOnly;
					this.CheckBoxLeftColumns.Enabled = false;
				}
				else
				{ //Schedule
					// In a schedule, every timescale control is enabled only when HasTimescale is
					// true, so a schedule without one shows its stored values greyed out.
					DisableTimescale = !settings.sc.HasTimescale;
					this.RadioButtonTimescaleAll.Checked = settings.sc.PageSettings.Timescale == TimescaleType.All;
					this.RadioButtonTimescaleAll.Enabled = settings.sc.HasTimescale;
					this.RadioButtonTimescaleDates.Checked = settings.sc.PageSettings.Timescale == TimescaleType.Dates;
					this.RadioButtonTimescaleDates.Enabled = settings.sc.HasTimescale;
					this.DropDownListTimescaleFromMonth.Enabled = settings.sc.HasTimescale;
					this.DropDownListTimescaleToMonth.Enabled = settings.sc.HasTimescale;
					this.TextBoxTimescaleFromDay.Enabled = settings.sc.HasTimescale;
					this.TextBoxTimescaleFromYear.Enabled = settings.sc.HasTimescale;
					this.TextBoxTimescaleToDay.Enabled = settings.sc.HasTimescale;
					this.TextBoxTimescaleToYear.Enabled = settings.sc.HasTimescale;
					this.CheckBoxLeftColumns.Enabled = settings.sc.HasTimescale;
					PageSetup.SetDateToControls(settings.sc.PageSettings.TimescaleStart,
						this.DropDownListTimescaleFromMonth, this.TextBoxTimescaleFromDay, this.TextBoxTimescaleFromYear);
					PageSetup.SetDateToControls(settings.sc.PageSettings.TimescaleFinish,
						this.DropDownListTimescaleToMonth, this.TextBoxTimescaleToDay, this.TextBoxTimescaleToYear);
					this.CheckBoxLeftColumns.Checked = settings.sc.PageSettings.PrintLeftColumnOfPagesOnly;
					this.CheckBoxLeftColumns.Enabled = settings.sc.HasTimescale;
				}
				// Captions are set only after the data has been loaded, because SetLanguage reads
				// the language from the opened file.
				SetLanguage();
			}
			catch(Exception x)
			{
				// The message is copied into a local, then throw; rethrows the same exception with
				// its stack trace intact.
				string m = x.Message;
				throw;
			}
		}

		#region Web Form Designer generated code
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
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Sets control captions from the opened file's language (mpp.Lang), not from the lang
		/// field loaded in Page_Load; both "All" options share the kFRMPrint_All key.
		/// </summary>
		private void SetLanguage()
		{
			Lang lang = mpp.Lang;
			this.RadioButtonRangeAll.Text = Utils.LangValue(lang, "kFRMPrint_All");
			this.RadioButtonRangePages.Text = Utils.LangValue(lang, "kFRMPrint_PagesFrom");
			this.CheckBoxCollate.Text = Utils.LangValue(lang, "kFRMPrint_Collate");
			this.RadioButtonTimescaleAll.Text = Utils.LangValue(lang, "kFRMPrint_All");
			this.RadioButtonTimescaleDates.Text = Utils.LangValue(lang, "kFRMPrint_Dates");
			this.CheckBoxLeftColumns.Text = Utils.LangValue(lang, "kFRMPrint_PrintLeftColumn");
			this.ButtonOk.Text = Utils.LangValue(lang, "kOK");
		}
	}
}
