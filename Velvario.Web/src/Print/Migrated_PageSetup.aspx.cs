/*
 * Lets the user edit print page settings for a project view or report in a dialog, and sends those
 * settings back to the window that hosts it. On every request, Page_Load attaches the button
 * handlers, reads the shared PrinterSettingsWeb from session and points PageSettings at the
 * settings of either its report (rb) or its view (sc), then opens the project file. On the first
 * request only, it fills the lists and client-side scripts, SetControls copies PageSettings into
 * the controls, and SetLanguage sets the captions. On a postback, each button calls
 * LoadFromControls to write the control values into PageSettings and registers a script that posts
 * a command string to the parent window. The Has* properties report what the current view
 * supports, based on PageSettings and on sc.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Velvario.MPPPCL.DataModel;
using Velvario.MPPPCL.Message;
using Velvario.Web.Print;


namespace Velvario.Web.Print
{
	/// <summary>
	/// Page setup dialog for printing views and reports.
	/// </summary>
	public class Migrated_PageSetup : PageSetup
	{
		#region Controls And Variables
		/// <summary>
		/// Settings object taken from the session's report or view in Page_Load. SetControls reads
		/// it, LoadFromControls writes it, and HasTimescale and HasLegend query it, so Page_Load
		/// must assign it before any of these run.
		/// </summary>
		private AdvancedPrintSettings PageSettings;


		/// <summary>
		/// Language loaded at the start of each request and passed to Utils.OpenMppFile;
		/// SetLanguage and the lists use mpp.Lang instead.
		/// </summary>
		protected Velvario.MPPPCL.Mpp.Lang lang;

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		
		#region General tab controls
		protected System.Web.UI.WebControls.RadioButton RadioButtonOrientationPortrait;
		protected System.Web.UI.WebControls.RadioButton RadioButtonOrientationLandscape;

		protected System.Web.UI.WebControls.RadioButton RadioButtonScalingAdjust;
		protected System.Web.UI.WebControls.TextBox TextBoxScaling;
		protected System.Web.UI.WebControls.RadioButton RadioButtonScalingFitTo;
		protected System.Web.UI.WebControls.TextBox TextBoxFitToWide;
		protected System.Web.UI.WebControls.TextBox TextBoxFitToTall;

		/// <summary>
		/// Each item's text is the paper name and its value is "width,height" in pixels, built in
		/// Page_Load.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList DropDownListPaperSize;
		protected System.Web.UI.WebControls.TextBox TextBoxFirstPageNumber;
		
		/// <summary>
		/// The unit radios and the four margin boxes call SetMarginsTable on the client;
		/// SetControls and LoadFromControls neither fill nor read them.
		/// </summary>
		protected System.Web.UI.WebControls.RadioButton RadioButtonUnitsCentimeters;
		protected System.Web.UI.WebControls.RadioButton RadioButtonUnitsInches;
		protected System.Web.UI.WebControls.TextBox TextBoxMarginsTop;
		protected System.Web.UI.WebControls.TextBox TextBoxMarginsLeft;
		protected System.Web.UI.WebControls.TextBox TextBoxMarginsRight;
		protected System.Web.UI.WebControls.TextBox TextBoxMarginsBottom;
		
		protected System.Web.UI.WebControls.RadioButton RadioButtonBordersEveryPage;
		protected System.Web.UI.WebControls.RadioButton RadioButtonBordersNone;

		#endregion General tab controls
		
		#region Header/Footer tab controls
		/// <summary>
		/// These text areas hold only the plain text of the RTF header and footer parts;
		/// SetControls converts RTF to text and LoadFromControls converts it back.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTextArea TextAreaHeaderLeft;
		protected System.Web.UI.HtmlControls.HtmlTextArea TextAreaHeaderCenter;
		protected System.Web.UI.HtmlControls.HtmlTextArea TextAreaHeaderRight;

		protected System.Web.UI.WebControls.Label LabelHeaderGeneral;
		protected System.Web.UI.WebControls.DropDownList DropDownHeaderGeneral;
		protected System.Web.UI.WebControls.Label LabelHeaderProjectFields;
		protected System.Web.UI.WebControls.DropDownList DropDownHeaderProjectFields;
		
		
		protected System.Web.UI.HtmlControls.HtmlTextArea TextAreaFooterLeft;
		protected System.Web.UI.HtmlControls.HtmlTextArea TextAreaFooterCenter;
		protected System.Web.UI.HtmlControls.HtmlTextArea TextAreaFooterRight;
		
		protected System.Web.UI.WebControls.Label LabelFooterGeneral;
		protected System.Web.UI.WebControls.DropDownList DropDownFooterGeneral;
		protected System.Web.UI.WebControls.Label LabelFooterProjectFields;
		protected System.Web.UI.WebControls.DropDownList DropDownFooterProjectFields;
		#endregion Header/Footer tab controls
		
		#region View tab controls
		protected System.Web.UI.WebControls.RadioButton RadioButtonLegendEveryPage;
		protected System.Web.UI.WebControls.RadioButton RadioButtonLegendLegendPage;
		protected System.Web.UI.WebControls.RadioButton RadioButtonLegendNone;
		
		/// <summary>
		/// Map to PrintAllColumns, PrintColumns and PrintColumnsCount; the column count box falls
		/// back to 3 when read back.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox CheckBoxPrintAllColumns;
		protected System.Web.UI.WebControls.CheckBox CheckBoxPrintFirstColumns;
		protected System.Web.UI.WebControls.TextBox TextBoxPrintNumberOfColumns;
		protected System.Web.UI.WebControls.CheckBox CheckBoxPrintNotes;
		protected System.Web.UI.WebControls.CheckBox CheckBoxPrintBlankPages;
				
		protected System.Web.UI.WebControls.RadioButton RadioButtonTimescaleAll;
		protected System.Web.UI.WebControls.RadioButton RadioButtonTimescaleDates;
		protected System.Web.UI.WebControls.DropDownList DropDownListTimescaleFromMonths;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleFromDay;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleFromYear;
		protected System.Web.UI.WebControls.DropDownList DropDownListTimescaleToMonths;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleToDay;
		protected System.Web.UI.WebControls.TextBox TextBoxTimescaleToYear;
		
		/// <summary>
		/// Exactly one of the two radios is checked only when PrintMonthsPerPage is 1 or 2; see
		/// SetControls.
		/// </summary>
		protected System.Web.UI.WebControls.RadioButton RadioButtonViewCalendarMonthsPerPage1;
		protected System.Web.UI.WebControls.RadioButton RadioButtonViewCalendarMonthsPerPage2;
		protected System.Web.UI.WebControls.CheckBox CheckBoxViewCalendarTitle;
		protected System.Web.UI.WebControls.CheckBox CheckBoxViewCalendarShowAditionalTasks;
		protected System.Web.UI.WebControls.RadioButton RadioButtonViewCalendarAditinalAfterEveryPage;
		protected System.Web.UI.WebControls.RadioButton RadioButtonViewCalendarAditionalAfterLastPage;

		#endregion View tab controls
		
		
		/// <summary>
		/// Click handlers are attached in Page_Load rather than in InitializeComponent.
		/// </summary>
		protected System.Web.UI.WebControls.Button ButtonPrintPreview;
		protected System.Web.UI.WebControls.Button ButtonOk;
		protected System.Web.UI.WebControls.Button ButtonPrint;
		

		#endregion Controls And Variables
		
		#region Page_Load

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Handlers are attached on every request, postbacks included, because Page_Load runs
			// before postback events are raised; without this a button click would post back and
			// do nothing. Each request builds a new page object, so the handlers are not attached
			// twice.
			this.ButtonOk.Click += new EventHandler(this.ButtonOk_Click);
			this.ButtonPrint.Click += new EventHandler(this.ButtonPrint_Click);
			this.ButtonPrintPreview.Click += new EventHandler(this.ButtonPrintPreview_Click);
			string mppfile=null;
			try
			{			
				lang=Utils.LoadLanguage();				

				// The mppfile request value is passed as-is to Utils.OpenMppFile below.
				mppfile=Request["mppfile"];			
				PrinterSettingsWeb sw = Session["PrinterSettingsWeb"] as PrinterSettingsWeb;
				// The session must already hold a PrinterSettingsWeb set by the opening window. If
				// it is missing, sw is null and the exception is rethrown below, so the request
				// fails instead of rendering with empty controls.
				if (sw.isReport)
					{
					// rb and sc are inherited fields, and only one is set per request. In the
					// report case sc stays unassigned here, which is why HasNotes and HasGrid test
					// sc for null.
					rb = sw.rb;
					PageSettings = rb.PageSettings;
					}
				else
					{
					sc = sw.sc;
					PageSettings = sc.PageSettings;
					}
				
                // The project is opened on every request, but only the first-load branch below
                // reads mpp, for captions, month names and task fields.
                mpp = Utils.OpenMppFile(mppfile, string.Empty, lang);

				// On postback the list items, control values and captions come back from view
				// state; filling them again would duplicate list items and overwrite what the user
				// entered.
				if(!IsPostBack)
				{
						
					PageSizes=PageSetup.GetPageSizes(null);
					ListItem li;
					foreach (PageSize mp in PageSizes)
					{
						string name=mp.Name;
						int x=mp.SizePixels.Width;

						// For example, a size 850 pixels wide and 1100 high gets the value
						// "850,1100".
						li = new ListItem(name,x.ToString() + ","+mp.SizePixels.Height);
						DropDownListPaperSize.Items.Add(li);
					}
					// Item text is the localized month name and the value is the month number from
					// "1" to "12". The From and To lists get separate ListItem instances, because
					// a shared instance would share its Selected flag between the two lists.
					DropDownListTimescaleFromMonths.Items.AddRange(new ListItem[]{new ListItem(mpp.Lang.ValueForKey("kMth_January"),"1"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_February"),"2"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_March"),"3"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_April"),"4"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_May"),"5"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_June"),"6"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_July"),"7"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_August"),"8"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_September"),"9"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_October"),"10"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_November"),"11"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_December"),"12")});

					// Same month items as the From list, created again for the reason given there.
					DropDownListTimescaleToMonths.Items.AddRange(new ListItem[]{new ListItem(mpp.Lang.ValueForKey("kMth_January"),"1"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_February"),"2"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_March"),"3"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_April"),"4"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_May"),"5"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_June"),"6"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_July"),"7"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_August"),"8"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_September"),"9"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_October"),"10"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_November"),"11"),
																					  new ListItem(mpp.Lang.ValueForKey("kMth_December"),"12")});

					// Typing in a scaling box selects the matching scaling radio on the client.
					// The check on loaded keeps the handler idle until the page script has set
					// that variable.
					TextBoxScaling.Attributes["onchange"]="if(loaded)getdiv('RadioButtonScalingAdjust').checked=true;";
					TextBoxFitToWide.Attributes["onchange"]="if(loaded)getdiv('RadioButtonScalingFitTo').checked=true;";
					TextBoxFitToTall.Attributes["onchange"]="if(loaded)getdiv('RadioButtonScalingFitTo').checked=true;";
					// Changes to orientation, paper size, units or any margin call the client
					// function SetMarginsTable.
					RadioButtonOrientationPortrait.Attributes["onclick"]="SetMarginsTable();";
					RadioButtonOrientationLandscape.Attributes["onclick"]="SetMarginsTable();";
					DropDownListPaperSize.Attributes["onchange"]="SetMarginsTable();";
					RadioButtonUnitsCentimeters.Attributes["onclick"]="SetMarginsTable();";
					RadioButtonUnitsInches.Attributes["onclick"]="SetMarginsTable();";
					TextBoxMarginsTop.Attributes["onchange"]="SetMarginsTable();";
					TextBoxMarginsLeft.Attributes["onchange"]="SetMarginsTable();";
					TextBoxMarginsBottom.Attributes["onchange"]="SetMarginsTable();";					
					TextBoxMarginsRight.Attributes["onchange"]="SetMarginsTable();";
					// Editing any part of either timescale date selects the Dates radio on the
					// client, again only once loaded is set.
					DropDownListTimescaleFromMonths.Attributes["onchange"]="if(loaded)getdiv('RadioButtonTimescaleDates').checked=true;";
					TextBoxTimescaleFromDay.Attributes["onchange"]="if(loaded)getdiv('RadioButtonTimescaleDates').checked=true;";
					TextBoxTimescaleFromYear.Attributes["onchange"]="if(loaded)getdiv('RadioButtonTimescaleDates').checked=true;";
					DropDownListTimescaleToMonths.Attributes["onchange"]="if(loaded)getdiv('RadioButtonTimescaleDates').checked=true;";
					TextBoxTimescaleToDay.Attributes["onchange"]="if(loaded)getdiv('RadioButtonTimescaleDates').checked=true;";
					TextBoxTimescaleToYear.Attributes["onchange"]="if(loaded)getdiv('RadioButtonTimescaleDates').checked=true;";
				
					LabelHeaderGeneral.Text=mpp.Lang.ValueForKeyJS("kFRMPageSetup_Header_General");
					LabelHeaderProjectFields.Text=mpp.Lang.ValueForKeyJS("kFRMPageSetup_Header_ProjectFields");

					// Item text is a localized field caption and the value is a field token of the
					// form "&[Name]", such as "&[Page]" for the page number.
					DropDownHeaderGeneral.Items.AddRange(new ListItem[]{
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_PageNumber"),"&[Page]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_TotalPageCount"),"&[Pages]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectTitle"),"&[Project Title]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_CompanyName"),"&[Company]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ManagerName"),"&[Manager]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectStartDate"),"&[Start Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectFinishDate"),"&[Finish Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectCurrentDate"),"&[Current Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectStatusDate"),"&[Status Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ViewName"),"&[View]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ReportName"),"&[Report]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_FilterName"),"&[Filter]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_GroupName"),"&[Group name]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_FileName"),"&[File]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_FileNameAndPath"),"&[File Name and Path]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_LastSavedDate"),"&[Saved Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_SystemDate"),"&[Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_SystemTime"),"&[Time]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_Subject"),"&[Subject]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_Author"),"&[Author]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_Keyword"),"&[Keyword]")
					});

					// Each task field name becomes a token in the same form; for example, a field
					// named Duration gets the value "&[Duration]".
					foreach (string item in mpp.TaskFields)
					{
						ListItem li2; 
						li2 = new ListItem(item,"&[" + item + "]");
						DropDownHeaderProjectFields.Items.Add(li2);
					}

					// The footer labels reuse the header language keys, so both tabs show the same
					// captions.
					LabelFooterGeneral.Text=mpp.Lang.ValueForKeyJS("kFRMPageSetup_Header_General");
					LabelFooterProjectFields.Text=mpp.Lang.ValueForKeyJS("kFRMPageSetup_Header_ProjectFields");

					// Same tokens and captions as the header list, so header and footer offer
					// identical fields.
					DropDownFooterGeneral.Items.AddRange(new ListItem[]{
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_PageNumber"),"&[Page]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_TotalPageCount"),"&[Pages]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectTitle"),"&[Project Title]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_CompanyName"),"&[Company]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ManagerName"),"&[Manager]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectStartDate"),"&[Start Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectFinishDate"),"&[Finish Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectCurrentDate"),"&[Current Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ProjectStatusDate"),"&[Status Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ViewName"),"&[View]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_ReportName"),"&[Report]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_FilterName"),"&[Filter]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_GroupName"),"&[Group name]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_FileName"),"&[File]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_FileNameAndPath"),"&[File Name and Path]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_LastSavedDate"),"&[Saved Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_SystemDate"),"&[Date]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_SystemTime"),"&[Time]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_Subject"),"&[Subject]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_Author"),"&[Author]"),
					new ListItem(mpp.Lang.ValueForKey("kFRMPageSetup_Header_General_Keyword"),"&[Keyword]"),

					});
					

					// Task field tokens are built the same way as for the header list.
					foreach (string item in mpp.TaskFields)
					{

						ListItem li2;
						li2 = new ListItem(item,"&[" + item + "]");
						DropDownFooterProjectFields.Items.Add(li2);
					}

					// Runs only on the first request and after PageSettings and mpp are set:
					// SetControls needs PageSettings and SetLanguage needs mpp.
					SetControls();
					SetLanguage();
				}

			}
			catch(Exception exception)
			{
				// The catch rethrows with a bare throw, so the caller gets the original exception
				// with its stack trace.
				string exceptionmessage=exception.Message;
				throw;
			}

		}
		#endregion Page_Load

		#region SetControls & LoadFromControls

		/// <summary>
		/// Copies PageSettings into the controls on the first request only; LoadFromControls is its
		/// reverse and reads the same controls.
		/// </summary>
		public override void SetControls()
		{
			

			// Both Default and Adjust check the Adjust radio. Default shows 100 in the scaling
			// box, and LoadFromControls maps an unchanged "100" back to Default.
			RadioButtonScalingAdjust.Checked=PageSettings.Scaling==ScalingType.Default || PageSettings.Scaling==ScalingType.Adjust;	
			RadioButtonScalingFitTo.Checked=PageSettings.Scaling==ScalingType.Fit;
			// The Fit radio is disabled when the settings report no fit-into support, but its
			// width and height boxes are still filled.
			RadioButtonScalingFitTo.Enabled=PageSettings.HasScalingFitInto;
			TextBoxScaling.Text=(PageSettings.Scaling==ScalingType.Default?"100":PageSettings.AdjustTo.ToString());
			TextBoxFitToTall.Text=PageSettings.FitTo.Height.ToString();
			TextBoxFitToWide.Text=PageSettings.FitTo.Width.ToString();
			TextBoxFirstPageNumber.Text=PageSettings.FirstPageNumber.ToString();
			
			// If PrintLegend holds none of the three values tested, no legend radio is checked.
			RadioButtonLegendEveryPage.Checked=PageSettings.PrintLegend==Velvario.MPPPCL.Mpp.LegendType.EveryPage;
			RadioButtonLegendLegendPage.Checked=PageSettings.PrintLegend==Velvario.MPPPCL.Mpp.LegendType.LegendPage;
			RadioButtonLegendNone.Checked=PageSettings.PrintLegend==Velvario.MPPPCL.Mpp.LegendType.None;
			
			CheckBoxPrintAllColumns.Checked=PageSettings.PrintAllColumns;
			CheckBoxPrintFirstColumns.Checked=PageSettings.PrintColumns;
			TextBoxPrintNumberOfColumns.Text=PageSettings.PrintColumnsCount.ToString();
			CheckBoxPrintNotes.Checked=PageSettings.PrintNotes;
			CheckBoxPrintBlankPages.Checked=PageSettings.PrintBlankPages;
			
			RadioButtonTimescaleAll.Checked=PageSettings.Timescale==TimescaleType.All;
			RadioButtonTimescaleDates.Checked=PageSettings.Timescale==TimescaleType.Dates;
			// SetDateToControls splits each timescale date into the month list and the day and
			// year boxes, which LoadDateFromControls reads back.
			SetDateToControls(PageSettings.TimescaleStart,DropDownListTimescaleFromMonths,TextBoxTimescaleFromDay,TextBoxTimescaleFromYear);
			SetDateToControls(PageSettings.TimescaleFinish,DropDownListTimescaleToMonths,TextBoxTimescaleToDay,TextBoxTimescaleToYear);
			
			// A value other than 1 or 2 leaves both radios unchecked; LoadFromControls then writes
			// 2.
			RadioButtonViewCalendarMonthsPerPage1.Checked=PageSettings.PrintMonthsPerPage==1;
			RadioButtonViewCalendarMonthsPerPage2.Checked=PageSettings.PrintMonthsPerPage==2;
			CheckBoxViewCalendarTitle.Checked=PageSettings.PrintTitle;
			CheckBoxViewCalendarShowAditionalTasks.Checked=PageSettings.ShowAdditional;
			RadioButtonViewCalendarAditinalAfterEveryPage.Checked=PageSettings.ShowAdditionalType==AdditionalType.AfterEveryPage;
			RadioButtonViewCalendarAditionalAfterLastPage.Checked=PageSettings.ShowAdditionalType==AdditionalType.AfterLastPage;
			
			// One Windows Forms RichTextBox is reused for all six parts. Setting Rtf and then
			// reading Text drops the formatting, so the text areas show plain text only.
			System.Windows.Forms.RichTextBox rtb=new System.Windows.Forms.RichTextBox();
			rtb.Rtf=PageSettings.ViewData.Header_RTF_Left;
			TextAreaHeaderLeft.InnerText=rtb.Text;
			rtb.Rtf=PageSettings.ViewData.Header_RTF_Center;
			TextAreaHeaderCenter.InnerText=rtb.Text;
			rtb.Rtf=PageSettings.ViewData.Header_RTF_Right;
			TextAreaHeaderRight.InnerText=rtb.Text;
			rtb.Rtf=PageSettings.ViewData.Footer_RTF_Left;
			TextAreaFooterLeft.InnerText=rtb.Text;
			rtb.Rtf=PageSettings.ViewData.Footer_RTF_Center;
			TextAreaFooterCenter.InnerText=rtb.Text;
			rtb.Rtf=PageSettings.ViewData.Footer_RTF_Right;
			TextAreaFooterRight.InnerText=rtb.Text;

		}

		/// <summary>
		/// Writes the control values into PageSettings, which is the object held by the session's
		/// report or view. All three button handlers call it before posting their command to the
		/// parent window.
		/// </summary>
		public override void LoadFromControls()
		{
			// Adjust with the exact text "100" becomes Default, and any other text becomes Adjust.
			// For example, "100" gives Default while "80" or " 100" gives Adjust. With the Adjust
			// radio unchecked, the result is Fit.
			PageSettings.Scaling=(RadioButtonScalingAdjust.Checked? (TextBoxScaling.Text=="100"?ScalingType.Default:ScalingType.Adjust):ScalingType.Fit);
			// Each numeric box goes through intParse, with the second argument as the default
			// offered for that field: 100 for scaling, 1 for fit and first page number.
			PageSettings.AdjustTo=PageSetup.intParse(TextBoxScaling.Text,100);
			PageSettings.FitTo.Height=PageSetup.intParse(TextBoxFitToTall.Text,1);
			PageSettings.FitTo.Width=PageSetup.intParse(TextBoxFitToWide.Text,1);
			PageSettings.FirstPageNumber=PageSetup.intParse(TextBoxFirstPageNumber.Text,1);

			// With no legend radio checked, the nested test yields None.
			if (RadioButtonLegendEveryPage.Checked)
			{
				PageSettings.PrintLegend=Velvario.MPPPCL.Mpp.LegendType.EveryPage;
			}
			else
			{
				PageSettings.PrintLegend=(RadioButtonLegendLegendPage.Checked)?Velvario.MPPPCL.Mpp.LegendType.LegendPage:Velvario.MPPPCL.Mpp.LegendType.None;
			}
			
			PageSettings.PrintAllColumns=CheckBoxPrintAllColumns.Checked;
			PageSettings.PrintColumns=CheckBoxPrintFirstColumns.Checked;
			PageSettings.PrintColumnsCount=PageSetup.intParse(TextBoxPrintNumberOfColumns.Text,3);
			PageSettings.PrintNotes=CheckBoxPrintNotes.Checked;
			PageSettings.PrintBlankPages=CheckBoxPrintBlankPages.Checked;
			
			// This first assignment is overwritten by the date check below.
			PageSettings.Timescale=(RadioButtonTimescaleAll.Checked?TimescaleType.All:TimescaleType.Dates);
			DateTime startdate=PageSetup.LoadDateFromControls(DropDownListTimescaleFromMonths,TextBoxTimescaleFromDay,TextBoxTimescaleFromYear);
			DateTime finishdate=PageSetup.LoadDateFromControls(DropDownListTimescaleToMonths,TextBoxTimescaleToDay,TextBoxTimescaleToYear);
			// The comparison is strict, so equal dates count as invalid. For example, 1 March to 1
			// March falls to the else branch: the timescale becomes All even if the Dates radio is
			// checked, and the stored start and finish keep their old values.
			if(startdate<finishdate)
			{
				PageSettings.Timescale=(RadioButtonTimescaleAll.Checked?TimescaleType.All:TimescaleType.Dates);
				PageSettings.TimescaleStart=startdate;
				PageSettings.TimescaleFinish=finishdate;
			}
			else
			{
				PageSettings.Timescale=TimescaleType.All;
			}

			// Any state other than radio 1 checked, including neither checked, gives 2.
			PageSettings.PrintMonthsPerPage=RadioButtonViewCalendarMonthsPerPage1.Checked?1:2;
			PageSettings.PrintTitle=CheckBoxViewCalendarTitle.Checked;
			PageSettings.ShowAdditional=CheckBoxViewCalendarShowAditionalTasks.Checked;
			// Unless the every-page radio is checked, AfterLastPage is stored.
			PageSettings.ShowAdditionalType=(RadioButtonViewCalendarAditinalAfterEveryPage.Checked?AdditionalType.AfterEveryPage:AdditionalType.AfterLastPage);
			
			// Setting Text and reading Rtf wraps the plain text in a new RTF document, so any
			// formatting in the stored RTF is replaced by the control's default formatting.
			System.Windows.Forms.RichTextBox rtb=new System.Windows.Forms.RichTextBox();
			rtb.Text=TextAreaHeaderLeft.InnerText;
			PageSettings.ViewData.Header_RTF_Left=rtb.Rtf;
			rtb.Text=TextAreaHeaderCenter.InnerText;
			PageSettings.ViewData.Header_RTF_Center=rtb.Rtf;
			rtb.Text=TextAreaHeaderRight.InnerText;
			PageSettings.ViewData.Header_RTF_Right=rtb.Rtf;
			rtb.Text=TextAreaFooterLeft.InnerText;
			PageSettings.ViewData.Footer_RTF_Left=rtb.Rtf;
			rtb.Text=TextAreaFooterCenter.InnerText;
			PageSettings.ViewData.Footer_RTF_Center=rtb.Rtf;
			rtb.Text=TextAreaFooterRight.InnerText;
			PageSettings.ViewData.Footer_RTF_Right=rtb.Rtf;

		}
		#endregion SetControls & LoadFromControls
		
		#region has properties

		#region HasTimescale

		public override bool HasTimescale
		{
			// Delegates to the settings object chosen in Page_Load.
			get{return PageSettings.HasTimescale;}
		}
		#endregion HasTimescale

		#region HasLegend

		public override bool HasLegend
		{
			get
			{
				return PageSettings.HasLegend;
			}
		}
		#endregion HasLegend

		#region HasNotes

		public override bool HasNotes
		{
			get
			{
				// False when sc is null, as in the report case.
				return sc==null?false:sc.CanViewTaskNotes;
			}
		}
		#endregion HasNotes

		#region HasGrid

		public override bool HasGrid
		{
			
			get
			{
				// Searches the view control's Windows Forms tree for a GridControl; false when sc
				// is null.
				return sc==null?false:HasControlOfType(sc,typeof(Velvario.Web.Print.GridControl));
				
			}
		}
		#endregion HasGrid

		#region HasCalendar

		public override bool HasCalendar
		{
			
			get
			{
				// The is test also yields false when sc is null.
				return sc is Velvario.Web.Print.Calendar.SCalendar;
			}
		}
		#endregion HasCalendar

		#region HasControlOfType

		/// <summary>
		/// Depth-first search that stops at the first match. It compares exact types, so a subclass
		/// of t does not match. For example, with sc containing a panel that holds a GridControl,
		/// the call returns true two levels down. A null c would throw on GetType.
		/// </summary>
		public override bool HasControlOfType(System.Windows.Forms.Control c,System.Type t)
		{
			if (t==c.GetType())
			{
				return true;
			}

			foreach (System.Windows.Forms.Control child in c.Controls)
			{
				if (HasControlOfType(child,t))
				{
					return true;
				}
			}
			return false;
		}
		#endregion HasControlOfType
		
		#endregion has properties

		#region Web Form Designer generated code
		
		/// <summary>
		/// InitializeComponent runs before base.OnInit, which raises the page's Init event.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion

		#region Button Clicks

		/// <summary>
		/// The settings are written first, so the parent window sees the updated PageSettings when
		/// it receives CloseModalDialog. postMessage targets the page's own origin, so a parent on
		/// another origin does not get the message.
		/// </summary>
		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			LoadFromControls();
			// All three handlers register under the same key "startup", so at most one of these
			// scripts is emitted per response.
			if (!ClientScript.IsStartupScriptRegistered("startup"))
			{
				ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "startup", "<SCRIPT language=javascript type=text/javascript>var curDomain = location.protocol + '//' + location.host; var commandString = 'CloseModalDialog'; parent.postMessage(commandString, curDomain);</" + "SCRIPT>");
			}
		}
		/// <summary>
		/// Same flow as OK, but it posts PageSetup_Print to the parent window.
		/// </summary>
		private void ButtonPrint_Click(object sender, System.EventArgs e)
		{
			LoadFromControls();
			if (!ClientScript.IsStartupScriptRegistered("startup"))
			{
				ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "startup", "<SCRIPT language=javascript type=text/javascript>var curDomain = location.protocol + '//' + location.host; var commandString = 'PageSetup_Print'; parent.postMessage(commandString, curDomain);</" + "SCRIPT>");
			}
		}
		/// <summary>
		/// Same flow as OK, but it posts NewPageSetupPrintPreview to the parent window.
		/// </summary>
		private void ButtonPrintPreview_Click(object sender,System.EventArgs e)
		{
			LoadFromControls();
			if (!ClientScript.IsStartupScriptRegistered("startup"))
			{
				ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "startup", "<SCRIPT language=javascript type=text/javascript>var curDomain = location.protocol + '//' + location.host; var commandString = 'NewPageSetupPrintPreview'; parent.postMessage(commandString, curDomain);</" + "SCRIPT>");
			}
		}

		#endregion Button Clicks
		
		#region SetLanguage

		/// <summary>
		/// Sets captions from the opened project's language, mpp.Lang, so it must run after
		/// OpenMppFile. Button captions go through Utils.LangValue, while the other captions use
		/// ValueForKey directly.
		/// </summary>
		private void SetLanguage()
		{
			Velvario.MPPPCL.Mpp.Lang _lang=mpp.Lang;
			

			this.RadioButtonOrientationPortrait.Text=_lang.ValueForKey("kFRMPageSetup_Page_Portait");
			this.RadioButtonOrientationLandscape.Text=_lang.ValueForKey("kFRMPageSetup_Page_Landscape");
			this.RadioButtonScalingAdjust.Text=_lang.ValueForKey("kFRMPageSetup_Page_AdjustTo");
			this.RadioButtonScalingFitTo.Text=_lang.ValueForKey("kFRMPageSetup_Page_FitTo");
			this.RadioButtonUnitsCentimeters.Text=_lang.ValueForKey("kFRMUnits_Centimeters");
			this.RadioButtonUnitsInches.Text=_lang.ValueForKey("kFRMUnits_Inches");

			this.RadioButtonBordersEveryPage.Text=_lang.ValueForKey("kFRMPageSetup_Margins_EveryPage");
			this.RadioButtonBordersNone.Text=_lang.ValueForKey("kFRMPageSetup_Margins_None");

			this.CheckBoxPrintAllColumns.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintAllSheet");
			this.CheckBoxPrintFirstColumns.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintFirst");
			this.CheckBoxPrintBlankPages.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintBlankPages");
			this.CheckBoxPrintNotes.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintNotes");

			this.ButtonOk.Text=Utils.LangValue(_lang,"kOK");
			this.ButtonPrint.Text=Utils.LangValue(_lang,"kFile_Print");
			this.ButtonPrintPreview.Text=Utils.LangValue(_lang,"kFRMPageSetup_PrintPreview");
			this.RadioButtonLegendEveryPage.Text=_lang.ValueForKey("kFRMPageSetup_Legend_EveryPage");
			this.RadioButtonLegendLegendPage.Text=_lang.ValueForKey("kFRMPageSetup_Legend_LegendPage");
			this.RadioButtonLegendNone.Text=_lang.ValueForKey("kFRMPageSetup_Legend_None");


			this.RadioButtonTimescaleAll.Text=_lang.ValueForKey("kFRMPageSetup_View_All");
			this.RadioButtonTimescaleDates.Text=_lang.ValueForKey("kFRMPageSetup_View_Dates");


			this.CheckBoxViewCalendarTitle.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintTitle");
			this.CheckBoxViewCalendarShowAditionalTasks.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintAdd");
			this.RadioButtonViewCalendarAditinalAfterEveryPage.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintAddEvery");
			this.RadioButtonViewCalendarAditionalAfterLastPage.Text=_lang.ValueForKey("kFRMPageSetup_View_PrintAddLast");

		}
		#endregion SetLanguage

	}
}
