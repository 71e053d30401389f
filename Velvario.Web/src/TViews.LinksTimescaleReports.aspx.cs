/*
 * Static web methods serve the client dialogs for task search, cross-project links, the resource
 * pool, the timescale, reports, licensing and the about box. Most of them load the language table,
 * open the current plan through Utils.OpenMppFile with empty path arguments, and fill a packet's
 * label fields from translation keys. A few read values from the plan or write values back into
 * it. Most of them catch exceptions and return them in the packet's Error and ErrorMessage fields.
 * The two upload-start methods only record flags and values in session state for a later request
 * to act on.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.UI;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Support.File;
using Velvario.MPPPCL.Support.License;
using Velvario.Web.AJAX;
using Velvario.Web.HReports;

namespace Velvario.Web
{
    public partial class TViews : Page
    {
        //FIND TASK
        [WebMethod]
        public static InitFindTaskDialog InitFindTaskDialog()
        {
            // The packet is created before the try block so that the catch can return it with the
            // error fields set.
            InitFindTaskDialog ret = new InitFindTaskDialog();
            try
            {
                Lang lang = Utils.LoadLanguage();
                // The opened file is not kept. The call still runs, so a failure to open the plan
                // shows up as this dialog's error instead of returning labels for a plan that
                // cannot be searched.
                Utils.OpenMppFile(string.Empty, string.Empty, lang);
                //translations
                ret.Close = Utils.LangValue(lang, "kFile_Close");
                ret.Contains = Utils.LangValue(lang, "kFRMFindTask_Test_Contains");
                ret.DoesNotContain = Utils.LangValue(lang, "kFRMFindTask_Test_NotContain");
                ret.DoesNotEqual = Utils.LangValue(lang, "kFRMFindTask_Test_NotEqual");
                ret.Down = Utils.LangValue(lang, "kFRMFindTask_Search_Down");
                ret.Equals = Utils.LangValue(lang, "kFRMFindTask_Test_Equals");
                ret.FindTask = Utils.LangValue(lang, "kFRMFindTask");
                ret.FindWhat = Utils.LangValue(lang, "kFRMFindTask_FindWhat");
                ret.LookIn = Utils.LangValue(lang, "kFRMFindTask_LookInField");
                ret.MatchCase = Utils.LangValue(lang, "kFRMFindTask_MatchCase");
                ret.Search = Utils.LangValue(lang, "kFRMFindTask_Search");
                // This label is a fixed literal and is not translated, unlike the others.
                ret.Text = "Text";
                ret.Up = Utils.LangValue(lang, "kFRMFindTask_Search_Up");
                // The last four labels are the message text and the captions of the searchable
                // fields. FindTaskId compares its look argument against the translated field
                // labels, so those captions must come from the same language.
                ret.Message = Utils.LangValue(lang, "kFRMFindTask_Message1");
                ret.Name = Utils.LangValue(lang, "TASK_NAME");
                ret.Notes = Utils.LangValue(lang, "TASK_NOTES");
                ret.ResourceName = Utils.LangValue(lang, "TASK_RESOURCE_NAMES");
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static int FindTaskId(String what, String look, String text, bool down, bool match, int lastId)
        {
            // Zero is the "not found" result. It is returned when no task matches and also when
            // any exception is swallowed below.
            int found = 0;
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                // lastId is used as a position in this list, while the method returns the matching
                // task's ID. The client passes back whatever it uses as the last position.
                ArrayList tasks = file.AllTasks;
                // Without match, both the search text and each field value are lower-cased in the
                // current culture, which makes the comparison case-insensitive.
                if (!match)
                {
                    what = what.ToLower();
                }
                // The search starts one step past lastId. For example, lastId 5 going down checks
                // index 6 up to Count-1, and going up checks 4 down to 0. Passing -1 with down
                // therefore searches from the first task.
                var k = lastId + (down ? 1 : (-1));
                while (down ? (k < tasks.Count) : (k >= 0))
                {
                    // Each entry is cast to Task. A non-Task entry throws, the catch swallows it,
                    // and the method returns 0.
                    var element = (Task)tasks[k];
                    string str = "";
                    // "ID" is matched as a literal, but the other field choices are matched
                    // against translated labels. If look matches none of them, str stays empty. In
                    // that case Equals with an empty search matches, and NotContain with a
                    // non-empty search matches the first task checked.
                    if (look == "ID")
                        str = element.VisibleID.ToString();
                    if (look == Utils.LangValue(lang, "kFRMFindTask_Field_Name"))
                        str = element.Name;
                    if (look == Utils.LangValue(lang, "kFRMFindTask_Field_Notes"))
                        str = element.Notes;
                    if (look ==
                        Utils.LangValue(lang, "kFRMFindTask_Field_ResourceNames"))
                        str = (string)element.ResourceNames;
                    // A field value that is null reaches ToLower here and throws. That ends the
                    // search with the result 0.
                    if (!match)
                    {
                        str = str.ToLower();
                    }
                    // The text argument selects the test by comparing it with translated test
                    // labels. At most one label can equal it, so the four checks below are
                    // exclusive. An unknown test never matches and the loop runs to the end.
                    if ((text ==
                         Utils.LangValue(lang, "kFRMFindTask_Test_Equals")) &&
                        (what == str))
                    {
                        found = element.ID;
                        break;
                    }
                    if ((text ==
                         Utils.LangValue(lang, "kFRMFindTask_Test_NotEqual")) &&
                        (what != str))
                    {
                        found = element.ID;
                        break;
                    }

                    // IndexOf with an empty search string returns 0, so Contains matches every
                    // task and NotContain matches none.
                    if ((text ==
                         Utils.LangValue(lang, "kFRMFindTask_Test_Contains")) &&
                        (str.IndexOf(what) != (-1)))
                    {
                        found = element.ID;
                        break;
                    }

                    if ((text ==
                         Utils.LangValue(lang, "kFRMFindTask_Test_NotContain")) &&
                        (str.IndexOf(what) == (-1)))
                    {
                        found = element.ID;
                        break;
                    }
                    // The step moves in the same direction as the first step, so the loop stops at
                    // either end of the list.
                    k += down ? 1 : (-1);
                }
            }
            catch (Exception)
            {
            }
            return found;
        }

        //External Links
        [WebMethod]
        public static InitLinksBetweenProject LinksBetweenProjectDialog()
        {
            // Like the other dialog initialisers, a failure returns this packet with only the
            // fields set before the error.
            var ret = new InitLinksBetweenProject();
            try
            {
                Lang lang = Utils.LoadLanguage();
                // These lists and flags start empty and false. Utils.ProcessDifferences fills them
                // further down.
                ArrayList successorsLB = new ArrayList();
                ArrayList predecesorsLB = new ArrayList();
                bool hExtSuccesors = false;
                bool hExtPredecesors = false;
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                // The title appends the plan's ProjectPath after a space to the translated
                // caption.
                ret.Title = Utils.LangValue(lang, "kFRMExternalLinks") + " " + file.ProjectPath;
                ret.ID = "ID";

                ret.Accept = Utils.LangValue(lang, "kFRMExternalLinks_Accept");
                ret.All = Utils.LangValue(lang, "kFRMExternalLinks_All");
                ret.Browse = Utils.LangValue(lang, "kFRMExternalLinks_Browse");
                ret.Close = Utils.LangValue(lang, "kFile_Close");
                ret.Complete = Utils.LangValue(lang, "kFRMExternalLinks_Completed");
                // The Date caption reuses a translation key from an unrelated form.
                ret.Date = Utils.LangValue(lang, "kFRMODBC_DSA_Drivers_Date");
                ret.Differeces = Utils.LangValue(lang, "kFRMExternalLinks_Differences");
                ret.ExternalPredecessors = Utils.LangValue(lang, "kFRMExternalLinks_PredecessorsTab");
                ret.ExternalSuccesors = Utils.LangValue(lang, "kFRMExternalLinks_SuccessorsTab");
                ret.Path = Utils.LangValue(lang, "kFRMExternalLinks_Path");
                ret.Task = Utils.LangValue(lang, "kFRMTableMore_Task");
                ret.Type = Utils.LangValue(lang, "TASK_TYPE");

                // The flags are passed by ref and the lists are filled in place. The packet then
                // holds these same list objects and flag values, which list the external
                // successors and predecessors.
                Utils.ProcessDifferences(file, ref hExtSuccesors, ref hExtPredecesors, successorsLB,
                                         predecesorsLB);
                ret.Predecessors = predecesorsLB;
                ret.Succesors = successorsLB;
                ret.hasExternalPredecesors = hExtPredecesors;
                ret.hasExternalSuccesors = hExtSuccesors;
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static SuccessPacket LinksBetweenProjectAcceptAll()
        {
            var ret = new SuccessPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                // Every difference is accepted on the open plan at once. No per-link choice is
                // passed from the client.
                file.AcceptAllDifferences();
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }


        [WebMethod]
        public static SuccessPacket StartUploadingLinksPool(string type, string value)
        {
            SuccessPacket ret = new SuccessPacket();
            try
            {
                // These three session entries are the only thing this method does. A later request
                // reads them to handle the uploaded plan as a linked project.
                HttpContext.Current.Session["OpenLinksBetweenStarted"] = true;
                // The exact string "predecessors" maps to 0. Any other value, null included, maps
                // to 1.
                if (type == "predecessors")
                    HttpContext.Current.Session["LinksBetweenProjectType"] = 0;
                else
                    HttpContext.Current.Session["LinksBetweenProjectType"] = 1;
                // The value is stored exactly as sent, with no check.
                HttpContext.Current.Session["LinksBetweenProjectValue"] = value;
            }
            catch (Exception e)
            {
                ret.Error = false;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        //RESOURCE POOL
        [WebMethod]
        public static InitResourcePool OpenResourcePool()
        {
            var ret = new InitResourcePool();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                // Apart from the fixed English title, every caption comes from translation keys.
                ret.Ok = Utils.LangValue(lang, "kOK");
                ret.Cancel = Utils.LangValue(lang, "kCancel");
                ret.Title = @"Resource Pool Project Information";
                ret.Message1 = Utils.LangValue(lang, "kResourcePool_Text1");
                ret.Message2 = Utils.LangValue(lang, "kResourcePool_Text5");
                ret.Option1 = Utils.LangValue(lang, "kResourcePool_Text2");
                ret.Option2 = Utils.LangValue(lang, "kResourcePool_Text3");
                ret.SelectLocation = Utils.LangValue(lang, "kResourcePool_Text4");
                // The search for the pool (where the plan records it, relative to the plan, next to it) names it; one not found is uploaded.
                try { if (!string.IsNullOrEmpty(file.ResourcePool.mResourcePoolPath)) EltaVo.MPPSubproject.GetStream(file); }
                catch (IOException) { }
                // The name is read after the lookup attempt above. An IOException from that lookup
                // is ignored, so the name reflects whatever the lookup left behind.
                ret.ResourcePoolName = file.ResourcePool.ResourcePoolLocalPath;
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static SuccessPacket StartUploadingResourcePool()
        {
            SuccessPacket ret = new SuccessPacket();
            try
            {
                // The flag is set before the lookup, so it stays true even when the lookup throws
                // and the error is returned.
                HttpContext.Current.Session["OpenResourcePoolStarted"] = true;
                // A pool found on the server opens at once (GetStream throws when none is found); else the plan sent next is the pool.
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, Utils.LoadLanguage());
                // The stream from GetStream is opened together with the pool's BrowsePath and the
                // plan's own Lang. If GetStream throws, this call never runs.
                Utils.OpenMppFile(EltaVo.MPPSubproject.GetStream(file), file.ResourcePool.BrowsePath, string.Empty, file.Lang);
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

		// TIMESCALE DIALOG
		[WebMethod]
		public static InitTimescaleDialog InitTimeScaleDialog(String viewName)
		{
			var ret = new InitTimescaleDialog();
			try
			{
				Lang lang = Utils.LoadLanguage();
				var file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
				// The view is looked up by the name sent from the client. Its Timescale supplies
				// the current settings returned below.
				var viewData = file.Views[viewName];

				// These are the dialog captions. The unit names and the tier-count choices follow.
				ret.BottomTier = Utils.LangValue(lang, "kFRMTimescale_Bottom_Tier");
				ret.BottomTierFormatting = Utils.LangValue(lang, "kFRMTimescale_BottomTierForm");
				ret.Cancel = Utils.LangValue(lang, "kCancel");
				ret.Count = Utils.LangValue(lang, "kFRMTimescale_Count");
				ret.MiddleTier = Utils.LangValue(lang, "kFRMTimescale_Middle_Tier");
				ret.MiddleTierFormatting = Utils.LangValue(lang, "kFRMTimescale_MiddleTierForm");
				ret.TopTier = Utils.LangValue(lang, "kFRMTimescale_Top_Tier");
				ret.TopTierFormatting = Utils.LangValue(lang, "kFRMTimescale_TopTierForm");
				ret.Ok = Utils.LangValue(lang, "kOK");
				ret.Preview = Utils.LangValue(lang, "kFRMTimescale_Preview");
				ret.Show = Utils.LangValue(lang, "kFRMTimescale_Show");
				ret.Size = Utils.LangValue(lang, "kFRMTimescale_Size");
				ret.Timescale = Utils.LangValue(lang, "kFormat_Timescale");
				ret.Units = Utils.LangValue(lang, "kFRMTimescale_Units");

				//InitPredefinedTiersUnits
				ret.Hours = Utils.LangValue(lang, "kFRMTimescale_Hours");
				ret.Days = Utils.LangValue(lang, "kFRMTimescale_Days");
				ret.Weeks = Utils.LangValue(lang, "kFRMTimescale_Weeks");
				ret.ThirdOfMonths = Utils.LangValue(lang, "kFRMTimescale_Thirds_of_Months");
				ret.Months = Utils.LangValue(lang, "kFRMTimescale_Months");
				ret.Quarter = Utils.LangValue(lang, "kFRMTimescale_Quarters");
				ret.HalfYears = Utils.LangValue(lang, "kFRMTimescale_Half_Years");
				ret.Years = Utils.LangValue(lang, "kFRMTimescale_Years");

				//populate NumberOfTiers
				ret.OneTier = Utils.LangValue(lang, "kFRMTimescale_One_Tier");
				ret.TwoTier = Utils.LangValue(lang, "kFRMTimescale_Two_Tiers");
				ret.ThreeTier = Utils.LangValue(lang, "kFRMTimescale_Three_Tiers");

				// Both values are converted with ToString. Their text form therefore follows each
				// type's default formatting on the server.
				ret.StartDate = file.ProjectHeader.StartDate.ToString();
				ret.WeekStartDay = file.ProjectHeader.WeekStartDay.ToString();

				//TimescaleDraw
				ret.HeaderRGB = (string) HttpContext.Current.Session["header_rgb"];
				ret.ErrorTimescale = Utils.LangValue(lang, "kFRMTimescale_ErrMsg");

				//populate values
				Timescale ts = viewData.Timescale;
				// All values are sent as strings, including the tier count and the size.
				ret.NumberOfTiersValue = ts.Show.ToString();
				ret.TimescaleSizeValue = ts.Size.ToString();
				ret.TopTierUnitsCountValue = ts.TopTier.Count.ToString();
				// One is subtracted from each tier's enum value to give a zero-based index for the
				// client's unit list. For example, a Units value of 3 is sent as "2".
				ret.TopTierUnitsValue = ((int) ts.TopTier.Units - 1).ToString();
				ret.MiddleTierUnitsCountValue = ts.MiddleTier.Count.ToString();
				ret.MiddleTierUnitsValue = ((int) ts.MiddleTier.Units - 1).ToString();
				ret.BottomTierUnitsCountValue = ts.BottomTier.Count.ToString();
				ret.BottomTierUnitsValue = ((int) ts.BottomTier.Units - 1).ToString();
			}
			catch (Exception e)
			{
				ret.Error = true;
				ret.ErrorMessage = e.Message;
				return ret;
			}
			return ret;
		}

		[WebMethod]
		public static SuccessPacket UpdateTimescaleValues(int tiers, int size, int middleUnits, int middleUnitsCount, int bottomUnits, int bottomUnitsCount, int topUnits, int topUnitsCount, string viewName)
		{
			var ret = new SuccessPacket();
			try
			{
				var lang = Utils.LoadLanguage();
				var file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
				var viewData = file.Views[viewName];
				var tm = viewData.Timescale;
				// The tier count is written both as the number of tiers shown and as the header
				// row height.
				tm.Show = tiers;
				tm.HeightRows = tiers;
				tm.Size = size;
				// Each unit value is cast straight to UnitsTypes with no range check. The client
				// must therefore send the enum's own numbers; an out-of-range number becomes an
				// undefined enum value.
				tm.BottomTier.Units = (UnitsTypes) bottomUnits;
				tm.BottomTier.Count = bottomUnitsCount;
				tm.MiddleTier.Units = (UnitsTypes) middleUnits;
				tm.MiddleTier.Count = middleUnitsCount;
				tm.TopTier.Units = (UnitsTypes) topUnits;
				tm.TopTier.Count = topUnitsCount;
				// Repair runs only after every tier field has been assigned, so it sees the
				// complete new settings at once.
				tm.Repair();
			}
			catch (Exception e)
			{
				ret.Error = true;
				ret.ErrorMessage = e.Message;
				return ret;
			}
			return ret;
		}

        [WebMethod]
        public static InitReportsMainPacket InitReportsMainDialog()
        {
            // This and the next four report initialisers only return translated captions. None of
            // them opens the plan.
            InitReportsMainPacket ret = new InitReportsMainPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                ret.Reports = Utils.LangValue(lang, "kFRMReports");
                ret.Overview = Utils.LangValue(lang, "kFRMReports_Overview");
                ret.CurrentActivities = Utils.LangValue(lang, "kFRMReports_CurrentActivities");
                ret.Costs = Utils.LangValue(lang, "kFRMReports_Costs");
                ret.Assignments = Utils.LangValue(lang, "kFRMReports_Assignments");
                ret.Custom = Utils.LangValue(lang, "kFRMReports_Custom");
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static InitReportsOverviewPacket InitReportsOverviewDialog()
        {
            InitReportsOverviewPacket ret = new InitReportsOverviewPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                ret.ProjectSummary = Utils.LangValue(lang, "kFRMRep_ProjectSummary");
                ret.TopLevelTask = Utils.LangValue(lang, "kFRMRep_TopLevelTasks");
                ret.CriticalTask = Utils.LangValue(lang, "kFRMRep_CriticalTasks");
                ret.Milestones = Utils.LangValue(lang, "kFRMRep_Milestones");
                ret.WorkingDays = Utils.LangValue(lang, "kFRMRep_WorkingDays");
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static InitReportsCurrentActivitiesPacket InitReportsCurrentActivitiesDialog()
        {
            InitReportsCurrentActivitiesPacket ret = new InitReportsCurrentActivitiesPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                ret.UnstartedTasks = Utils.LangValue(lang, "kFRMRep_UnstartedTasks");
                ret.TaskStartedSoon = Utils.LangValue(lang, "kFRMRep_TasksStartingSoon");
                ret.TaskInProgress = Utils.LangValue(lang, "kFRMRep_TasksInProgress");
                ret.CompletedTasks = Utils.LangValue(lang, "kFRMRep_CompletedTasks");
                ret.ShouldHaveStarted = Utils.LangValue(lang, "kFRMRep_ShouldHaveStartedTasks");
                // The SleepingTasks field carries the caption for slipping tasks.
                ret.SleepingTasks = Utils.LangValue(lang, "kFRMRep_SlippingTasks");
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static InitReportsCostsPacket InitReportsCostsDialog()
        {
            InitReportsCostsPacket ret = new InitReportsCostsPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                ret.CashFlow = Utils.LangValue(lang, "kFRMRep_CashFlow");
                ret.OverbudgetTasks = Utils.LangValue(lang, "kFRMRep_OverbudgetTasks");
                ret.BudgetReport = Utils.LangValue(lang, "kFRMRep_BudgetReport");
                ret.OverbudgetResources = Utils.LangValue(lang, "kFRMRep_OverbudgetResources");
                ret.EarnedValue = Utils.LangValue(lang, "kFRMRep_EarnedValue");
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static InitReportsAssignmentDialog InitReportsAssignmentsDialog()
        {
            InitReportsAssignmentDialog ret = new InitReportsAssignmentDialog();
            try
            {
                Lang lang = Utils.LoadLanguage();
                ret.WhoDoesWhat = Utils.LangValue(lang, "kFRMRep_WhoDoesWhat");
                ret.WhoDoesWhatWhen = Utils.LangValue(lang, "kFRMRep_WhoDoesWhatWhen");
                ret.ToDoList = Utils.LangValue(lang, "kFRMRep_ToDoList");
                ret.OverallocatedResources = Utils.LangValue(lang, "kFRMRep_OverallocatedResource");
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static InitReportsCustomPacket InitReportsCustomDialog()
        {
            InitReportsCustomPacket ret = new InitReportsCustomPacket();

            // The plan is opened before the try block. An exception here leaves the method instead
            // of being returned in the packet.
            MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, Utils.LoadLanguage());

            try
            {
                Lang lang = Utils.LoadLanguage();
                // The report names come back as a Hashtable with int keys. The foreach casts each
                // key to int, and a key of another type throws into the catch.
                Hashtable ht = HReports.HReports.GetReportNames(lang);

                ret.Print = Utils.LangValue(lang, "kFile_Print");
                ret.Preview = Utils.LangValue(lang, "kFile_PrintPreview");
                ret.PageSetup = Utils.LangValue(lang, "kFile_PageSetup");

                // The array is sized to the key count and filled from the last slot backwards, in
                // the Hashtable's enumeration order. That order is not tied to key value or
                // insertion. For example, with three keys the first key enumerated goes to index 2
                // and the last to index 0.
                ret.ReportsList = new String[ht.Keys.Count];
                int i = ret.ReportsList.Length;
                foreach (int key in ht.Keys)
                {
                    --i;
                    ret.ReportsList[i] = ht[key].ToString();
                }
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static InitReportsToDoListPacket InitReportsToDoListDialog()
        {
            InitReportsToDoListPacket ret = new InitReportsToDoListPacket();

            MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, Utils.LoadLanguage());

            try
            {
                Lang lang = Utils.LoadLanguage();
                ret.Resource = Utils.LangValue(lang, "kReports_Simple_ResourceName");
                // Every resource name of the plan is added and the list is then sorted with
                // NamesComparer. The client therefore gets the names in that comparer's order, not
                // in plan order.
                ArrayList resArray = file.AllResources;
                foreach (Resource r in resArray)
                {
                    ret.Resources.Add(r.Name);
                }
                ret.Resources.Sort(new NamesComparer());
            }
            catch (Exception e)
            {
                ret.Error = true;
                ret.ErrorMessage = e.Message;
                return ret;
            }
            return ret;
        }

        [WebMethod]
        public static LicensePacket LicenseModel()
        {
            LicensePacket ret = new LicensePacket();
            // This method has no try block, so a failure here reaches the caller instead of being
            // returned in the packet.
            var lang = Utils.LoadLanguage();

            ret.titleLabel = Global.ProductName;
            ret.actionButtonLabel = Utils.LangValue(lang, "kOK");
            ret.cancelButtonLabel = Utils.LangValue(lang, "kCancel");
            // The version comes from session state. A missing entry makes ToString throw on null.
            ret.versionLabel = HttpContext.Current.Session["Version"].ToString();
            ret.licenseTypeTextLabel = Utils.LangValue(lang, "kFRMRegister_CurrentLicenseType");
            ret.licenseTypeLabel = Global.License.GetLicenseText(true);
            // HPPMode picks which translation key supplies the "get a license" text.
            string labelName = Global.HPPMode ? "kFRMRegister_GetLicenseHPP" : "kFRMRegister_GetLicense";
            ret.getLicenseFromLabel = Utils.LangValue(lang, labelName);
            ret.requiredFieldValidationErrorLabel = Utils.LangValue(lang, "kLicense_Text3");
            ret.logoImageURL = "Images/Logos/ProjectViewer.png";

            // The error label is set only when the license is invalid. A valid license leaves it
            // unset.
            if (!Global.License.IsValid())
            {
                if (Global.License.Result == LicenseLogic.LicenseType.nofile)
                {
                    ret.licenseErrorLabel = Utils.LangValue(lang, "kLicense_Text5");
                }
                else if (Global.License.Result == LicenseLogic.LicenseType.noroom)
                {
                    // Every "%1" in the translated text is replaced with the user limit. For
                    // example, a limit of 10 turns "%1" into "10".
                    ret.licenseErrorLabel = Utils.LangValue(lang, "kLicense_Text4")
                        .Replace("%1", Global.License.GetMaxUsers().ToString());
                }
                else
                {
                    ret.licenseErrorLabel = "Invalid";
                }
            }

            return ret;
        }


        [WebMethod]
        public static AcceptLicensePacket ValidateLicenseKey(string licenseKey)
        {
            AcceptLicensePacket ret = new AcceptLicensePacket();
            var lang = Utils.LoadLanguage();
            // A new license object is built from the key the user typed, the current product and
            // 0. The globally held license is not replaced.
            var license = new LicenseLogic(licenseKey, Global.License.currentProduct, 0);
            if (license.IsValid())
            {
                // The key is saved only when it validates. A rejected key is never written.
                LicenseSettings.SaveKey(licenseKey);

                ret.licenseMessageLabel = Utils.LangValue(lang, "kLicense_Text1");
            }
            else
            {
                ret.licenseMessageLabel = Utils.LangValue(lang, "kLicense_Text2");
                ret.Error = true;
            }

            // The license text is taken from the new key in both cases, so the client sees what
            // that key would grant.
            ret.licenseTypeLabel = license.GetLicenseText(false);

            return ret;
        }

        [WebMethod]
        public static AboutPacket AboutModel()
        {
            AboutPacket ret = new AboutPacket();

            var lang = Utils.LoadLanguage();
            ret.titleLabel = Utils.LangValue(lang, "kFRMAbout");
            ret.actionButtonLabel = Utils.LangValue(lang, "kOK");
            ret.versionLabel = HttpContext.Current.Session["Version"].ToString();
            ret.productName = "Project Viewer 365 for Web";
            ret.copyrightLabel = Utils.LangValue(lang, "kFRMAbout_Copy");
            ret.copyrightTextLabel = Utils.LangValue(lang, "kFRMAbout_CopyText");
            try
            {
                // In this mode, the counts come from session values. Convert.ToInt32 turns a
                // missing entry into 0.
                if (HttpContext.Current.Application["ApplicationMode"].ToString() == "PPV")
                {
                    int TotalViews = Convert.ToInt32(HttpContext.Current.Session["TotalViews"]);
                    int RemainingViews = Convert.ToInt32(HttpContext.Current.Session["RemainingViews"]);
                    ret.licensesLabel = Utils.LangValue(lang, "kFRMHeader_TotalLicenses") + ": " + TotalViews;

                    // The sessions label shows views used, computed as total minus remaining. For
                    // example, 100 total and 30 remaining shows 70.
                    ret.sessionsLabel = Utils.LangValue(lang, "kFRMHeader_RemainingViews") + ": " + (TotalViews - RemainingViews);
                }
                else
                {
                    // Only these three license results fill the labels. Any other result leaves
                    // both labels unset.
                    switch (Global.License.Result)
                    {
                        case LicenseLogic.LicenseType.MaxUsers:
                            {
                                ret.licensesLabel = Utils.LangValue(lang, "kFRMHeader_TotalLicenses") + ": " +
                                                Global.License.GetMaxUsers();

                                ret.sessionsLabel = Utils.LangValue(lang, "kFRMHeader_ConnectedUsers") + ": " +
                                                    Global.Users.Count;
                                break;
                            }
                        case LicenseLogic.LicenseType.Trial:
                            {
                                ret.licensesLabel = Utils.LangValue(lang, "kFRMHeader_TotalLicenses") + ": " +
                                                Global.License.GetMaxUsers();

                                // A trial appends the days remaining, inserted in place of "%1",
                                // in parentheses after the user limit.
                                ret.licensesLabel = ret.licensesLabel + " (" +
                                                    Utils.LangValue(lang, "kFRMHeader_TrialViewsRemaining")
                                                        .Replace("%1", Global.License.DaysRemaining().ToString()) +
                                                    ")";
                                ret.sessionsLabel = Utils.LangValue(lang, "kFRMHeader_ConnectedUsers") + ": " +
                                                    Global.Users.Count;
                                break;

                            }
                        case LicenseLogic.LicenseType.Unlimited:
                            {
                                ret.licensesLabel = Utils.LangValue(lang, "kFRMHeader_TotalLicenses") + ": " +
                                                "Unlimited";
                                ret.sessionsLabel = Utils.LangValue(lang, "kFRMHeader_ConnectedUsers") + ": " +
                                                    Global.Users.Count;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                // The attendants label is added only when GetAttendants returns a non-empty
                // string.
                var attendantsString = GetAttendants();
                if (attendantsString != "")
                {
                    ret.attendantsLabel = Utils.LangValue(lang, "kShare_OnlineAttendants") + ": " + attendantsString;
                }
            }
            catch (Exception e)
            {
                // Unlike the other methods, there is no early return here. The packet keeps every
                // label set before the failure and also carries the error.
                ret.Error = true;
                ret.ErrorMessage = e.Message;
            }
            return ret;
        }
    }
}
