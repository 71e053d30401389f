/*
 * Static page methods that the browser calls to fill the reports, license, about, sort and filter
 * dialogs and to apply sort and filter choices to a named view of the session's project file. Most
 * methods load the current language first and read every label by key from it. Methods that touch
 * the project get it from Utils.OpenMppFile with empty arguments and find the view by name. Most
 * catch exceptions and report them in the packet's Error and ErrorMessage fields instead of
 * throwing. InitSortDialog builds the option list whose chosen values SortByOptions later maps
 * back to column indexes, so both must build custom field titles the same way.
 */
using Velvario.Web.AJAX;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Drawing;

using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Mpp.ExchangeFormats.MetaKernel;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Support.Graphics;
using Velvario.MPPPCL.Support.IO;
using Velvario.MPPPCL.Support.License;
using Velvario.MPPPCL.Support.MPXJ;
using Velvario.MPPPCL.Support.Zip;
using Velvario.Web.HReports;

using HTGraphics = Velvario.MPPPCL.Support.Graphics;

namespace Velvario.Web
{
    public partial class Views : Page
    {
#region Reports
        /// <summary>
        /// Returns the localized labels for the current-activities report dialog; no project data
        /// is read.
        /// </summary>
        [WebMethod]
        public static InitReportsCurrentActivitiesPacket InitReportsCurrentActivitiesDialog()
        {
            InitReportsCurrentActivitiesPacket returnPacket = new InitReportsCurrentActivitiesPacket();
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                // The SleepingTasks field is filled from the slipping-tasks key.
                returnPacket.UnstartedTasks   = Utils.LangValue(currentLang, "kFRMRep_UnstartedTasks");
                returnPacket.TaskStartedSoon  = Utils.LangValue(currentLang, "kFRMRep_TasksStartingSoon");
                returnPacket.TaskInProgress   = Utils.LangValue(currentLang, "kFRMRep_TasksInProgress");
                returnPacket.CompletedTasks   = Utils.LangValue(currentLang, "kFRMRep_CompletedTasks");
                returnPacket.ShouldHaveStarted= Utils.LangValue(currentLang, "kFRMRep_ShouldHaveStartedTasks");
                returnPacket.SleepingTasks    = Utils.LangValue(currentLang, "kFRMRep_SlippingTasks");
            }
            catch(Exception exception)
            {
                // Any failure in loading the language or in a lookup lands here, and the packet
                // goes back with Error set, the exception's message, and whatever labels were
                // assigned before the failure.
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket; 
        }

        /// <summary>
        /// Returns the localized labels for the costs report dialog, with the same error handling
        /// as the other report dialog methods.
        /// </summary>
        [WebMethod]
        public static InitReportsCostsPacket InitReportsCostsDialog()
        { 
            InitReportsCostsPacket returnPacket = new InitReportsCostsPacket();
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                returnPacket.CashFlow             = Utils.LangValue(currentLang, "kFRMRep_CashFlow");
                returnPacket.OverbudgetTasks      = Utils.LangValue(currentLang, "kFRMRep_OverbudgetTasks"); 
                returnPacket.BudgetReport         = Utils.LangValue(currentLang, "kFRMRep_BudgetReport");
                returnPacket.OverbudgetResources  = Utils.LangValue(currentLang, "kFRMRep_OverbudgetResources");
                returnPacket.EarnedValue          = Utils.LangValue(currentLang, "kFRMRep_EarnedValue");
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket; 
        }

        /// <summary>
        /// Returns the localized labels for the assignments report dialog; its return type is
        /// InitReportsAssignmentDialog rather than a packet type.
        /// </summary>
        [WebMethod]
        public static InitReportsAssignmentDialog InitReportsAssignmentsDialog()
        {
            InitReportsAssignmentDialog returnPacket = new InitReportsAssignmentDialog();
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                returnPacket.WhoDoesWhat          = Utils.LangValue(currentLang, "kFRMRep_WhoDoesWhat");
                returnPacket.WhoDoesWhatWhen      = Utils.LangValue(currentLang, "kFRMRep_WhoDoesWhatWhen");
                returnPacket.ToDoList             = Utils.LangValue(currentLang, "kFRMRep_ToDoList");
                returnPacket.OverallocatedResources=Utils.LangValue(currentLang, "kFRMRep_OverallocatedResource");
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket;   
        }

        /// <summary>
        /// Returns the print, preview and page setup labels together with the names of the
        /// available reports for the custom reports dialog.
        /// </summary>
        [WebMethod]
        public static InitReportsCustomPacket InitReportsCustomDialog()
        {
            InitReportsCustomPacket returnPacket = new  InitReportsCustomPacket();
            Utils.OpenMppFile(string.Empty, string.Empty, Utils.LoadLanguage());
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                
                // Report names come keyed by integer; only the values end up in ReportsList.
                Hashtable reportNames = HReports.HReports.GetReportNames(currentLang);
                returnPacket.Print                = Utils.LangValue(currentLang, "kFile_Print");
                returnPacket.Preview              = Utils.LangValue(currentLang, "kFile_PrintPreview");
                returnPacket.PageSetup            = Utils.LangValue(currentLang, "kFile_PageSetup");
                // The array is sized to the number of keys, so every slot is written by the loop
                // below.
                returnPacket.ReportsList          = new string[reportNames.Keys.Count];
                // idx starts one past the last slot and is decremented before each store, so names
                // fill the array from the end backward. For example, if the keys enumerate as a,
                // b, c, then ReportsList becomes [c, b, a].
                int idx = returnPacket.ReportsList.Length; 
                foreach (int reportItemIdx in reportNames.Keys)
                {
                    idx --;
                    returnPacket.ReportsList[idx] = reportNames[reportItemIdx].ToString();
                }
           
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket; 
        }

        /// <summary>
        /// Returns the resource column label and the names of all resources in the project, sorted,
        /// for the to-do list report dialog.
        /// </summary>
        [WebMethod]
        public static InitReportsToDoListPacket InitReportsToDoListDialog()
        {
            InitReportsToDoListPacket returnPacket = new InitReportsToDoListPacket();
            MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, Utils.LoadLanguage());
            try
            {
               Lang currentLang = Utils.LoadLanguage();
                returnPacket.Resource             = Utils.LangValue(currentLang, "kReports_Simple_ResourceName");
                // If the project could not be opened, the property access throws inside the try
                // block and the caller gets an error packet.
                ArrayList resources               = mpp.AllResources;
                foreach (Resource resource in resources)
                {
                    returnPacket.Resources.Add(resource.Name);
                }
                // The order is whatever NamesComparer defines; resources with equal names are kept
                // as separate entries.
                returnPacket.Resources.Sort(new NamesComparer());
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket;   
        }
#endregion

#region License

        /// <summary>
        /// Builds the license dialog: labels, version, current license type and, when the license
        /// is not valid, an error text. Unlike the report methods, it has no try block, so any
        /// exception reaches the caller as a failed web method call.
        /// </summary>
        [WebMethod]
        public static LicensePacket LicenseModel()
        {
            LicensePacket returnPacket = new LicensePacket();
       
            Lang currentLang = Utils.LoadLanguage();
            returnPacket.titleLabel = Global.ProductName;
            returnPacket.actionButtonLabel = Utils.LangValue(currentLang, "kOK");
            returnPacket.cancelButtonLabel = Utils.LangValue(currentLang, "kCancel");
            // Requires the session to hold a Version entry; calling ToString on a missing entry
            // throws.
            returnPacket.versionLabel = HttpContext.Current.Session["Version"].ToString();
            returnPacket.licenseTypeTextLabel = Utils.LangValue(currentLang, "kFRMRegister_CurrentLicenseType");
            returnPacket.licenseTypeLabel = Global.License.GetLicenseText(false);

            // HPPMode selects both the get-license text key and, below, which title block image is
            // shown.
            string getLicenseFromKey = Global.HPPMode ? "kFRMRegister_GetLicenseHPP" : "kFRMRegister_GetLicense";
            returnPacket.getLicenseFromLabel = Utils.LangValue(currentLang, getLicenseFromKey);
            
            returnPacket.requiredFieldValidationErrorLabel = Utils.LangValue(currentLang, "kLicense_Text3");
            returnPacket.logoImageURL = Global.HPPMode ? "Images\\HPS_title_block.png" : "Images\\PVS_title_block.png";
            // licenseErrorLabel stays unset for a valid license, so the client only gets an error
            // text when there is one to show.
            if(!Global.License.IsValid())
            {
                if (Global.License.Result == LicenseLogic.LicenseType.Expiredtrial)
                { 
                    returnPacket.licenseErrorLabel = Utils.LangValue(currentLang, "kLicense_Text5");
                }
                else if (Global.License.Result == LicenseLogic.LicenseType.NoActiveLicense) //No License is available.
                {
                    // The %1 placeholder in the text receives the license's maximum user count.
                    returnPacket.licenseErrorLabel = Utils.LangValue(currentLang, "kLicense_Text4").Replace("%1", Global.License.GetMaxUsers().ToString());
                }
                else
                {
                    // Every other invalid result gets this literal, not a localized text.
                    returnPacket.licenseErrorLabel = "Invalid";
                }
            }
            return returnPacket;
        }

        /// <summary>
        /// Checks a license key typed by the user and stores it only if it is valid. The returned
        /// message tells the user whether the key was accepted.
        /// </summary>
        [WebMethod]
        public static AcceptLicensePacket ValidateLicenseKey(string licenseKey)
        {
            AcceptLicensePacket returnPacket = new AcceptLicensePacket();
                      
            Lang currentLang = Utils.LoadLanguage();
            // The key is checked for the product of the license currently in use.
            LicenseLogic newLicense = new LicenseLogic(licenseKey, Global.License.currentProduct, 0);
            if(newLicense.IsValid())
            {
                // Only a valid key is saved; Global.License itself is not replaced by this method.
                LicenseSettings.SaveKey(licenseKey);
                returnPacket.licenseMessageLabel = Utils.LangValue(currentLang, "kLicense_Text1");
            }
            else
            {
                returnPacket.licenseMessageLabel = Utils.LangValue(currentLang, "kLicense_Text2");
                // Error is set here to mark a rejected key, even though no exception occurred.
                returnPacket.Error = true;
            }
            // The license type label comes from the new license in both branches, so a rejected
            // key still reports its own type text.
            returnPacket.licenseTypeLabel = newLicense.GetLicenseText(false);

            return returnPacket;
        }

#endregion  

        /// <summary>
        /// Builds the About dialog: fixed labels, then license or view counts and the online
        /// attendants. A failure in the try block still returns the labels already filled.
        /// </summary>
        [WebMethod]
        public static AboutPacket AboutModel()
        {
            AboutPacket returnPacket = new AboutPacket();

            Lang currentLang = Utils.LoadLanguage();

            returnPacket.titleLabel           = Utils.LangValue(currentLang, "kFRMAbout"); 
            returnPacket.actionButtonLabel    = Utils.LangValue(currentLang, "kOK");
            // Like LicenseModel, this needs a Version entry in the session, and this line is
            // outside the try block.
            returnPacket.versionLabel         = HttpContext.Current.Session["Version"].ToString();
            returnPacket.copyrightLabel       = Utils.LangValue(currentLang, "kFRMAbout_Copy");
            returnPacket.copyrightTextLabel   = Utils.LangValue(currentLang, "kFRMAbout_CopyText");
                
            try
            {   
                // In PPV mode the counts come from the session instead of the license.
                if (HttpContext.Current.Application["ApplicationMode"].ToString() == "PPV")
                {    
                    // Convert.ToInt32 turns a missing session entry into 0, so absent counts show
                    // as zero instead of throwing.
                    int totalViews       = Convert.ToInt32(HttpContext.Current.Session["TotalViews"]);
                    int currentViews     = Convert.ToInt32(HttpContext.Current.Session["RemainingViews"]);
                    returnPacket.licensesLabel = Utils.LangValue(currentLang, "kFRMHeader_TotalLicenses") + ": " + totalViews;
                    // The shown number is total minus remaining; for example, TotalViews 10 and
                    // RemainingViews 3 give 7.
                    returnPacket.sessionsLabel = Utils.LangValue(currentLang, "kFRMHeader_RemainingViews") + ": " + (totalViews - currentViews);
                }
                else
                {
                    // Only these three license types fill the count labels; for any other type,
                    // both labels are left unset.
                    switch (Global.License.Result) 
                    { 
                        case LicenseLogic.LicenseType.ServerPerSeat:
                            returnPacket.licensesLabel = Utils.LangValue(currentLang, "kFRMHeader_TotalLicenses") + ": " + Global.License.GetMaxUsers();
                            returnPacket.sessionsLabel = Utils.LangValue(currentLang, "kFRMHeader_ConnectedUsers") + ": " +  Global.Users.Count.ToString();
                            break;
                        case LicenseLogic.LicenseType.Trial:
                        {
                            returnPacket.licensesLabel = Utils.LangValue(currentLang, "kFRMHeader_TotalLicenses") + ": " + Global.License.GetMaxUsers();
                            // For a trial, the days remaining are added in parentheses after the
                            // user count through the %1 placeholder.
                            returnPacket.licensesLabel += " (" + Utils.LangValue(currentLang, "kFRMHeader_TrialViewsRemaining").Replace("%1", Global.License.DaysRemaining().ToString()) + ")";
                            returnPacket.sessionsLabel = Utils.LangValue(currentLang, "kFRMHeader_ConnectedUsers") + ": " + Global.Users.Count.ToString();
                            break;
                        }
                        case LicenseLogic.LicenseType.SiteLicense:
                            returnPacket.licensesLabel = Utils.LangValue(currentLang, "kFRMHeader_TotalLicenses") + ": Unlimited";
                            returnPacket.sessionsLabel = Utils.LangValue(currentLang, "kFRMHeader_ConnectedUsers") + ": " + Global.Users.Count.ToString();
                            break;
                        default:
                            break;
                    }
                }
            
                string attendants = GetAttendants();
                // The attendants label is only set when GetAttendants returns a non-empty string.
                if (attendants != "")
                {
                    returnPacket.attendantsLabel = Utils.LangValue(currentLang, "kShare_OnlineAttendants") + ": " + attendants;
                }
            }
            catch(Exception exception)
            {
                // Labels set before the failure are kept, and there is no early return here
                // because the method returns the packet right after.
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }
            
            return returnPacket;
        }

#region Sort
        /// <summary>
        /// Fills the sort dialog for the named view with labels, the current keep-outline flag, the
        /// up to three current criteria with their directions, and an HTML option list of sortable
        /// fields. Custom fields with a user name are listed as "title (name)".
        /// </summary>
        [WebMethod]
        public static InitSortDialogPacket InitSortDialog(string viewName)
        {
            InitSortDialogPacket returnPacket = new InitSortDialogPacket();

            try
            {
                Lang currentLang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, currentLang);
                // The view is looked up by the name the client sends; the criteria below are read
                // from it.
                ViewData viewToUse = mpp.Views[viewName];
                ColumnTitles columnsTitle = new ColumnTitles(currentLang);
                SortedList customFields = new SortedList();
                ArrayList allFields = new ArrayList();

                StringBuilder slb = new StringBuilder();

                returnPacket.Title                = Utils.LangValue(currentLang, "kProject_Sort");
                returnPacket.Ascending            = Utils.LangValue(currentLang, "kFRMSort_Asc");
                returnPacket.Cancel               = Utils.LangValue(currentLang, "kCancel");
                returnPacket.Descending           = Utils.LangValue(currentLang, "kFRMSort_Desc");
                returnPacket.KeepOutline          = Utils.LangValue(currentLang, "kFRMSort_KeepOutlineStructure");
                returnPacket.PreserveNumbering    = Utils.LangValue(currentLang, "kFRMSort_PermanentlyRenumberTasks");
                returnPacket.Reset                = Utils.LangValue(currentLang, "kFRMSort_Reset");
                returnPacket.SortBy               = Utils.LangValue(currentLang, "kFRMSort_SortBy");
                returnPacket.ThenBy               = Utils.LangValue(currentLang, "kFRMSort_ThenBy");

                // The dialog starts from the view's current keep-outline setting.
                returnPacket.HasKeepOutline = viewToUse.Sort.KeepOutlineStructure;

                // The leading blank option has an empty value, which SortByOptions treats as
                // clearing that criterion.
                slb.Append("<option value=''> </option>");

                if (viewToUse.ItemsType == ClassType.Task)
                {
                    allFields = (ArrayList)mpp.TaskFields.Clone();
                    // Build the sort criteria for tasks.
                    if (viewToUse.Sort_Criteria_1 != 65535)
                    {
                        // A criterion equal to 65535 is the value SortByOptions writes for an
                        // empty choice, so it is skipped here. A criterion whose key entry is null
                        // gets no selected title, though its direction is still reported in this
                        // task branch.
                        if (ColumnTitles.TASK_COLUMNS_KEYS[viewToUse.Sort_Criteria_1] != null)
                        {
                            returnPacket.SelectedValue1 = columnsTitle.TASK_COLUMNS[viewToUse.Sort_Criteria_1];
                        }
                        returnPacket.Ascending1 = viewToUse.Sort_Criteria_1_Ascending;
                    }
                    if (viewToUse.Sort_Criteria_2 != 65535)
                    {
                        if (ColumnTitles.TASK_COLUMNS_KEYS[viewToUse.Sort_Criteria_2] != null)
                        {
                            returnPacket.SelectedValue2 = columnsTitle.TASK_COLUMNS[viewToUse.Sort_Criteria_2];
                        }
                        returnPacket.Ascending2 = viewToUse.Sort_Criteria_2_Ascending;
                    }
                    if (viewToUse.Sort_Criteria_3 != 65535)
                    {
                        if (ColumnTitles.TASK_COLUMNS_KEYS[viewToUse.Sort_Criteria_3] != null)  
                        {
                            returnPacket.SelectedValue3 = columnsTitle.TASK_COLUMNS[viewToUse.Sort_Criteria_3];
                        }
                        returnPacket.Ascending3 = viewToUse.Sort_Criteria_3_Ascending;
                    }
                    // Get the fields that are custom.
                    foreach (int keyField in mpp.Task_Custom_Fields.Keys)
                    {
                        string customFieldName = mpp.Task_Custom_Fields[keyField].Name;
                        // Only custom fields that have a user-given name and a column key are
                        // renamed in the list.
                        if((customFieldName != "") && (ColumnTitles.TASK_COLUMNS_KEYS[keyField] != null))
                        {
                            string fieldTitle = columnsTitle.TASK_COLUMNS[keyField];
                            string finalTitle = fieldTitle + " (" + customFieldName + ")";
                            // customFields maps the plain column title to the display title; for
                            // example, a column titled T with custom name Owner maps T to "T
                            // (Owner)".
                            customFields.Add(fieldTitle, finalTitle);
                        }
                    } 
                }
                // In the resource branch, title and direction are both set only when the key entry
                // exists. A view that is neither task nor resource gets no criteria and only the
                // blank option.
                if (viewToUse.ItemsType == ClassType.Resource)
                {
                    allFields = (ArrayList)mpp.ResourceFields.Clone();
                    // Build the sort criteria for resources.
                    if ((viewToUse.Sort_Criteria_1 != 65535) && (ColumnTitles.RESOURCE_COLUMNS_KEYS[viewToUse.Sort_Criteria_1] != null))
                    {
                        returnPacket.SelectedValue1 = columnsTitle.RESOURCE_COLUMNS[viewToUse.Sort_Criteria_1];
                        returnPacket.Ascending1 = viewToUse.Sort_Criteria_1_Ascending;
                    }
                    if ((viewToUse.Sort_Criteria_2 != 65535) && (ColumnTitles.RESOURCE_COLUMNS_KEYS[viewToUse.Sort_Criteria_2] != null))
                    {
                        returnPacket.SelectedValue2 = columnsTitle.RESOURCE_COLUMNS[viewToUse.Sort_Criteria_2];
                        returnPacket.Ascending2 = viewToUse.Sort_Criteria_2_Ascending;
                    }
                    if ((viewToUse.Sort_Criteria_3 != 65535) && (ColumnTitles.RESOURCE_COLUMNS_KEYS[viewToUse.Sort_Criteria_3] != null))
                    {
                        returnPacket.SelectedValue3 = columnsTitle.RESOURCE_COLUMNS[viewToUse.Sort_Criteria_3];
                        returnPacket.Ascending3 = viewToUse.Sort_Criteria_3_Ascending;
                    }

                    foreach (int keyField in mpp.Resource_Custom_Fields.Keys)
                    {
                        string customFieldName = mpp.Resource_Custom_Fields[keyField].Name;
                        if ((customFieldName != "") && (ColumnTitles.RESOURCE_COLUMNS_KEYS[keyField] != null))
                        {
                            string fieldTitle = columnsTitle.RESOURCE_COLUMNS[keyField];
                            string finalTitle = fieldTitle + " (" + customFieldName + ")";
                            customFields.Add(fieldTitle, finalTitle);
                        }
                    }
                }
                // Each field title becomes one option, and renamed custom fields show their
                // display title both as value and as text, which is the form SortByOptions must
                // map back.
                foreach (string title in allFields)
                {
                    if (customFields.ContainsKey(title))
                    {
                        slb.Append("<option value='");
                        // Value and text are HTML-encoded because the list is sent as a raw HTML
                        // string.
                        slb.Append(HttpUtility.HtmlEncode(customFields[title].ToString()));
                        slb.Append("'>");
                        slb.Append(HttpUtility.HtmlEncode(customFields[title].ToString()));
                        slb.Append("</option>");
                    }
                    else
                    {
                        slb.Append("<option value='");
                        slb.Append(HttpUtility.HtmlEncode(title));
                        slb.Append("'>");
                        slb.Append(HttpUtility.HtmlEncode(title));
                        slb.Append("</option>");
                    }
                }
                // The client receives the options as one string to insert into its list boxes.
                returnPacket.ListBoxAsString = slb.ToString();
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket;     
        }

        /// <summary>
        /// Sets only the first sort criterion of the named view from a menu index and makes it
        /// ascending. Criteria two and three and the keep-outline flag are left as they are.
        /// </summary>
        [WebMethod]
        public static SuccessPacket SortByField(int sortBy, string viewName)
        {
            SuccessPacket returnPacket = new SuccessPacket();
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, currentLang);
                ViewData viewToUse = mpp.Views[viewName];
              
                // Build the sort criteria for tasks.
                switch (sortBy)
                {
                    // Each case stores the column index named in its comment; for example, sortBy
                    // 4 (NAME) stores 23.
                    case 0: //ID
                        viewToUse.Sort_Criteria_1 = 35;
                        break;
                    case 1: // OUTLINE NUMBER
                        viewToUse.Sort_Criteria_1 = 36;
                        break;
                    case 2: // DURATION
                        viewToUse.Sort_Criteria_1 = 25;
                        break;
                    case 3: // FINISH
                        viewToUse.Sort_Criteria_1 = 5;
                        break;
                    case 4: // NAME
                        viewToUse.Sort_Criteria_1 = 23;
                        break;
                    case 5: // PERCENT COMPLETE
                        viewToUse.Sort_Criteria_1 = 1;
                        break;
                    case 6: // START
                        viewToUse.Sort_Criteria_1 = 12;
                        break;
                    case 7: // UNIQUEID
                        viewToUse.Sort_Criteria_1 = 0;
                        break;
                    default:
                        // Any index outside 0 to 7 throws before the view is touched, so the
                        // caller gets an error packet and the sort is unchanged.
                        throw new Exception("Sort criteria not identified!!");

                }
                // Direction is forced to ascending whichever field was chosen.
                viewToUse.Sort_Criteria_1_Ascending = true;
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket;     
        }

        /// <summary>
        /// Applies the sort dialog's choices to the named view: keep-outline flag, three
        /// directions, and three criteria given as the option values InitSortDialog produced. Each
        /// criterion title is turned back into a column index.
        /// </summary>
        [WebMethod]
        public static SuccessPacket SortByOptions(bool keepOutline, string isAscending1, string isAscending2, string isAscending3, string criteria1, string criteria2, string criteria3, string viewName)
        {
            SuccessPacket returnPacket = new SuccessPacket();
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, currentLang);
                ViewData viewToUse = mpp.Views[viewName];
                // customFields is rebuilt exactly as in InitSortDialog, so a display title such as
                // "T (Owner)" can be traced back to its plain column title T.
                ColumnTitles columnsTitle = new ColumnTitles(currentLang);
                SortedList customFields = new SortedList();
                ArrayList allFields = new ArrayList();
              
                viewToUse.Sort.KeepOutlineStructure = keepOutline;
                
                // Only the string "1" means ascending; any other value, including null or empty,
                // sets descending. The same rule holds for all three directions.
                if (isAscending1 == "1")
                {
                    viewToUse.Sort_Criteria_1_Ascending = true;
                }
                else
                {
                    viewToUse.Sort_Criteria_1_Ascending = false;
                }
                if (isAscending2 == "1")
                {
                    viewToUse.Sort_Criteria_2_Ascending = true;
                }
                else
                {
                    viewToUse.Sort_Criteria_2_Ascending = false;
                }
                if (isAscending3 == "1")
                {
                    viewToUse.Sort_Criteria_3_Ascending = true;
                }
                else
                {
                    viewToUse.Sort_Criteria_3_Ascending = false;
                }

                // Task views use the task column tables; every other item type goes through the
                // resource branch.
                if (viewToUse.ItemsType == ClassType.Task)
                {
                    // Get the fields that are custom.
                    foreach (int keyField in mpp.Task_Custom_Fields.Keys)
                    {
                        string customFieldName = mpp.Task_Custom_Fields[keyField].Name;
                        if((customFieldName != "") && (ColumnTitles.TASK_COLUMNS_KEYS[keyField] != null))
                        {
                            string fieldTitle = columnsTitle.TASK_COLUMNS[keyField];
                            string finalTitle = fieldTitle + " (" + customFieldName + ")";
                            customFields.Add(fieldTitle, finalTitle);
                        }
                    }
                    
                    viewToUse.Sort.KeepOutlineStructure= keepOutline;
                    
                    // Writes 999 into the session's OutlineLevel entry; this happens only for task
                    // views.
                    HttpContext.Current.Session["OutlineLevel"] = 999;

                    // The loop index is the value stored as a criterion, so it must be the same
                    // index InitSortDialog uses to read TASK_COLUMNS. Columns without a key entry
                    // are never chosen.
                    for (int i = 0; i < columnsTitle.TASK_COLUMNS.Count; i++)
                    {
                        // When criteria1 is empty, the first criterion is cleared, and criteria 2
                        // and 3 are still applied.
                        if (ColumnTitles.TASK_COLUMNS_KEYS[i] != null)
                        {
                            if (criteria1 == "")
                            {
                                // An empty first criterion is written as 65535 on every keyed
                                // column the loop visits; the repeated writes give the same
                                // result.
                                viewToUse.Sort_Criteria_1 = 65535;
                            }
                            else if ((customFields.ContainsValue(criteria1) && columnsTitle.TASK_COLUMNS[i] == customFields.GetKey(customFields.IndexOfValue(criteria1)).ToString()) || !customFields.ContainsValue(criteria1) && columnsTitle.TASK_COLUMNS[i] == criteria1)
                            {
                                // A display title found among the custom values is compared
                                // through its plain title; any other string is compared directly
                                // with the column title. If no column matches, the criterion keeps
                                // its earlier value.
                                viewToUse.Sort_Criteria_1 = i;
                            }
                            if (criteria2 != "")
                            {
                                if ((customFields.ContainsValue(criteria2) && columnsTitle.TASK_COLUMNS[i] == customFields.GetKey(customFields.IndexOfValue(criteria2)).ToString()) || !customFields.ContainsValue(criteria2) && columnsTitle.TASK_COLUMNS[i] == criteria2)
                                {
                                    viewToUse.Sort_Criteria_2 = i;
                                }
                            }
                            else
                            {
                                // An empty second criterion is cleared to 65535, the value
                                // InitSortDialog skips when it reads the view back.
                                viewToUse.Sort_Criteria_2 = 65535;
                            }
                            if (criteria3 != "")
                            {
                                if ((customFields.ContainsValue(criteria3) && columnsTitle.TASK_COLUMNS[i] == customFields.GetKey(customFields.IndexOfValue(criteria3)).ToString()) || !customFields.ContainsValue(criteria3) && columnsTitle.TASK_COLUMNS[i] == criteria3)
                                {
                                    // Third criterion, matched by the same rule as the first two.
                                    viewToUse.Sort_Criteria_3 = i;
                                }
                            }
                            else
                            {
                                viewToUse.Sort_Criteria_3 = 65535;
                            }
                        }
                    }
                }
                else
                {
                    // Resource custom field names are built here the same way as in
                    // InitSortDialog, so display titles map back to plain resource column titles.
                    foreach (int keyField in mpp.Resource_Custom_Fields.Keys)
                    {
                        string customFieldName = mpp.Resource_Custom_Fields[keyField].Name;
                        if ((customFieldName != "") && (ColumnTitles.RESOURCE_COLUMNS_KEYS[keyField] != null))
                        {
                            string fieldTitle = columnsTitle.RESOURCE_COLUMNS[keyField];
                            string finalTitle = fieldTitle + " (" + customFieldName + ")";
                            customFields.Add(fieldTitle, finalTitle);
                        }
                    }
                    // Same matching and clearing as the task loop, over the resource column
                    // tables; OutlineLevel is not touched here.
                    for (int i = 0; i < columnsTitle.RESOURCE_COLUMNS.Count; i++)
                    {
                        if (ColumnTitles.RESOURCE_COLUMNS_KEYS[i] != null)
                        {
                            if (criteria1 == "")
                            {
                                viewToUse.Sort_Criteria_1 = 65535;
                            }
                            else if ((customFields.ContainsValue(criteria1) && columnsTitle.RESOURCE_COLUMNS[i] == customFields.GetKey(customFields.IndexOfValue(criteria1)).ToString()) || !customFields.ContainsValue(criteria1) && columnsTitle.RESOURCE_COLUMNS[i] == criteria1)
                            {
                                viewToUse.Sort_Criteria_1 = i;
                            }
                            if (criteria2 != "")
                            {
                                if ((customFields.ContainsValue(criteria2) && columnsTitle.RESOURCE_COLUMNS[i] == customFields.GetKey(customFields.IndexOfValue(criteria2)).ToString()) || !customFields.ContainsValue(criteria2) && columnsTitle.RESOURCE_COLUMNS[i] == criteria2)
                                {
                                    viewToUse.Sort_Criteria_2 = i;
                                }
                            }
                            else
                            {
                                viewToUse.Sort_Criteria_2 = 65535;
                            }
                            if (criteria3 != "")
                            {
                                if ((customFields.ContainsValue(criteria3) && columnsTitle.RESOURCE_COLUMNS[i] == customFields.GetKey(customFields.IndexOfValue(criteria3)).ToString()) || !customFields.ContainsValue(criteria3) && columnsTitle.RESOURCE_COLUMNS[i] == criteria3)
                                {
                                 viewToUse.Sort_Criteria_3 = i;
                                }
                            }
                            else
                            {
                                viewToUse.Sort_Criteria_3 = 65535;
                            }
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket;     
        }

#endregion

#region Filter
        /// <summary>
        /// Finds the named filter for the view's item type and either applies it to the view at
        /// once or, when it asks for values, fills the packet with the data the client needs to
        /// prompt for them.
        /// </summary>
        [WebMethod]
        public static InitFilterPacket FilterBy(string viewName, string filterName)
        {
            InitFilterPacket returnPacket = new InitFilterPacket();
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, currentLang);
                ViewData viewToUse = mpp.Views[viewName];
                Filter filter = null;
                // The first filter that matches both the view's item type and the name wins. If
                // none matches, nothing changes and the packet comes back without an error.
                foreach(Filter current in mpp.Filters)
                {
                    if ((current.Type == viewToUse.ItemsType) && (current.Name == filterName))
                    {
                        filter = current;
                        break;
                    }
                }
                if(filter != null)
                {
                    if(filter.RequestValues == false)
                    {   
                        // Filters that need no values are assigned to the view straight away, with
                        // their name.
                        viewToUse.Filter = filter;
                        viewToUse.FilterName = filter.Name;
                        // The view's Highlight flag is reset from its own HighlightFilter setting,
                        // not taken from the request.
                        viewToUse.Highlight = viewToUse.HighlightFilter;
                        // These session flags record that the filter was switched and that this is
                        // not a highlight filter.
                        HttpContext.Current.Session["isSwitchFilter"] = true;
                        HttpContext.Current.Session["isHighlightFilter"] = false;
                    }
                    else
                    {
                        // Its values filter without highlighting (ApplyInteractiveFilterValues reads Highlight).
                        viewToUse.Highlight = false;
                        // The filter is not assigned to the view here; TViews fills the packet so
                        // the values can be asked for first.
                        GetInterativeFiltersData(mpp, filter, returnPacket);
                    }
                }
            }
            catch(Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket;     
        }
        
        /// <summary>
        /// Forwards to TViews, which fills the packet with the data for an interactive filter.
        /// </summary>
        private static void GetInterativeFiltersData(MPPFile mFile, Filter mFil, InitFilterPacket returnPacket)
        {
            TViews.GetInterativeFiltersData(mFile, mFil, returnPacket);
        }    

        
        /// <summary>
        /// Returns the choice list for a field of a list-like data type, for text lists, task types
        /// and booleans. Any other type yields an empty list.
        /// </summary>
        private static ArrayList GetList(Type mDataType, int mFieldID, ClassType mType, MPPFile mpp)
        {
            ArrayList list = new ArrayList();
            if (mDataType == typeof(MPPTextList))
            {
                list = MPPTextList.GetList(mFieldID, mType, mpp);
            }
            else if (mDataType == typeof(MPPTaskType))
            {
                list = MPPTaskType.GetList(mpp);
            }
            else if (mDataType == typeof(MPPBool))
            {
                list = MPPBool.GetList(mpp);
            }
            return list;
        }

        /// <summary>
        /// Same as FilterBy, but the matched filter is applied as a highlight. When highlight is
        /// false, the whole call is handed to FilterBy.
        /// </summary>
        [WebMethod]
        public static InitFilterPacket FilterAndHighlight(string viewName, string filterName, bool highlight)
        {
            if (!highlight) return FilterBy(viewName, filterName);
            InitFilterPacket returnPacket = new InitFilterPacket();
            try
            {
                Lang currentLang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, currentLang);
                ViewData viewToUse = mpp.Views[viewName];
                Filter filter = null;
                // The filter is chosen by the same first-match rule on item type and name as in
                // FilterBy.
                foreach (Filter current in mpp.Filters)
                {
                    if ((current.Type == viewToUse.ItemsType) && (current.Name == filterName))
                    {
                        filter = current;
                        break;
                    }
                }
                if (filter != null)
                {
                    if (filter.RequestValues == false)
                    {
                        viewToUse.Filter = filter;
                        viewToUse.FilterName = filter.Name;
                        // Unlike FilterBy, Highlight is set to true here rather than copied from
                        // HighlightFilter.
                        viewToUse.Highlight = true;
                        HttpContext.Current.Session["isSwitchFilter"] = true;
                        // The session is told this switch is a highlight filter.
                        HttpContext.Current.Session["isHighlightFilter"] = true;
                    }
                    else
                    {
                        // Highlight is set before the values are requested, so the later
                        // application of the values sees it.
                        viewToUse.Highlight = true;
                        GetInterativeFiltersData(mpp, filter, returnPacket);
                    }
                }
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
                return returnPacket;
            }
            return returnPacket;
        }
#endregion
    }
}
