/*
 * Server-side web methods of the Views page that feed the client's dialogs: task information,
 * language choice, go-to, find task, links between projects, resource pool, project compare, print
 * preview, timescale and reports. Most methods load the current language with Utils.LoadLanguage,
 * reopen the current project with Utils.OpenMppFile using empty arguments, and fill a packet with
 * localized labels and values from the project. Most of them catch exceptions and report them
 * through the packet's Error and ErrorMessage fields instead of throwing. State that lasts between
 * calls is kept in the ASP.NET session: the chosen language, the flags that mark an upload as
 * started, and values such as PrintPDFPageCount and header_rgb.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using System.ServiceModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Globalization;
using Velvario.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Support;
using EltaVo;


namespace Velvario.Web
{
    public partial class Views : System.Web.UI.Page
    {
        #region Task Properties

        /// <summary>
        /// Builds the task information dialog for the task whose UniqueID equals taskId. It fills
        /// labels through InitTaskPropertiesLangPackage, then copies the general, date, advanced,
        /// predecessor and resource data into the packet.
        /// </summary>
        [WebMethod]
        public static TaskPropertiesPacket TaskProperties(int taskId)
        {
            // The packet is created before the try block so that both the error branches and the
            // normal path return the same object.
            TaskPropertiesPacket window = new TaskPropertiesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ArrayList tasks = file.AllTasks;
                Task targettask = null;
                // Linear scan over every task, comparing UniqueID rather than the visible ID; the
                // first match ends the scan. For example, with taskId 17 the loop stops at the
                // task whose UniqueID is 17, wherever it sits in AllTasks.
                for (int i = 0; i < tasks.Count; i++)
                {
                    if (((Task)tasks[i]).UniqueID == taskId)
                    {
                        targettask = (Task)tasks[i];
                        break;
                    }
                }
                // An id that matches no task, or that matches a task flagged IsNull, returns at
                // once with "Invalid id", before any label or value is filled in.
                if (targettask == null || targettask.IsNull)
                {
                    window.Error = true;
                    window.ErrorMessage = "Invalid id";
                    return window;
                }

                // Labels go into the packet's nested Lang object, which the client reads
                // separately from the values below.
                InitTaskPropertiesLangPackage(window.Lang, lang);
                window.MarkTaskAsMilestone = targettask.Milestone.Bool;
                window.HideTaskBar = targettask.HideBar.Bool;
                window.RollUpGantt = targettask.Rollup.Bool;
                window.Name = targettask.Name;
                // The "/" in this custom format is replaced by the current culture's date
                // separator, and the month always comes first. The string then passes through
                // Utils.CheckDateCorrection before it reaches the client.
                window.Start = Utils.CheckDateCorrection(targettask.Start.Date.ToString("MM/dd/yyyy"));
                window.Finish = Utils.CheckDateCorrection(targettask.Finish.Date.ToString("MM/dd/yyyy"));
                window.Notes = targettask.NotesText;
                // Duration is formatted with the loaded language, so its unit text follows the
                // user's language setting.
                window.Duration = targettask.Duration.ToString(lang);
                window.Priority = targettask.Priority.ToString();
                window.PercentComplete = targettask.PercentComplete.ToString();
                window.Deadline = Utils.CheckDateCorrection(targettask.Deadline.Date.ToString("MM/dd/yyyy"));
                window.TaskType = targettask.Type.TaskType.ToString();
                window.WBSCode = targettask.WBS;
                // A task with no calendar of its own reports the literal "NONE" instead of a
                // calendar name.
                if (targettask.TaskCalendar != null)
                    window.Calendar = targettask.TaskCalendar.Name;
                else
                    window.Calendar = "NONE";
                window.ConstraintType = targettask.ConstraintType.Type.ToString();
                window.ConstraintDate = Utils.CheckDateCorrection(targettask.ConstraintDate.Date.ToString("MM/dd/yyyy"));

                // One predecessor entry per relation, in the relation list's order. The ID stored
                // is the related task's ID, not the UniqueID used for the lookup above.
                MPPRelationList predecessors = targettask.Predecessors;
                TaskPropertiesPredecesor[] predi = new TaskPropertiesPredecesor[predecessors.Count];
                for (int i = 0; i < predecessors.Count; i++)
                {
                    predi[i] = new TaskPropertiesPredecesor();
                    var preRelation = predecessors[i];
                    predi[i].TaskName = preRelation.RelTask.Name;
                    predi[i].Type = preRelation.TypeString;
                    predi[i].ID = preRelation.RelTask.ID;
                }
                window.Predecesors = predi;

                // One entry per resource assignment. Units is filled only when the assignment has
                // a Resource; otherwise it stays unset and only the name and cost are sent.
                ArrayList res = targettask.ResourceAssignments;
                TaskPropertiesResources[] resources = new TaskPropertiesResources[res.Count];
                for (int i = 0; i < res.Count; i++)
                {
                    resources[i] = new TaskPropertiesResources();
                    var myres = (ResourceAssignment)res[i];
                    resources[i].ResourceName = myres.ResourceName;
                    // Material resources show the assignment's Work in the Units column, and all
                    // other resource types show Units.
                    if (myres.Resource != null)
                        if (myres.Resource.Type.ResourceType == MPPResourceTypeEnum.MaterialResource)
                            resources[i].Units = myres.Work.ToString();
                        else
                            resources[i].Units = myres.Units.ToString();
                    resources[i].Cost = myres.Cost.ToString();
                }
                window.Resources = resources;

                return window;
            }
            catch (Exception ex)
            {
                // The message of any exception raised while reading the project or task reaches
                // the client unchanged.
                window.Error = true;
                window.ErrorMessage = ex.Message;
                return window;
            }
        }
        /// <summary>
        /// Set the task properties
        /// </summary>
        [WebMethod]
        public static void SetTaskProperties(int taskId, string taskInfo)
        {
            TaskPropertiesPacket window = new TaskPropertiesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                // Finds the task with the same linear UniqueID scan as TaskProperties.
                ArrayList tasks = file.AllTasks;
                Task targettask = null;
                for (int i = 0; i < tasks.Count; i++)
                {
                    if (((Task)tasks[i]).UniqueID == taskId)
                    {
                        targettask = (Task)tasks[i];
                        break;
                    }
                }
                if (targettask.IsNull)
                    return;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Initialize the lang values
        /// </summary>
        public static void InitTaskPropertiesLangPackage(TaskPropertiesLangPacket lang, Lang language)
        {
            // Fills each label of the task information packet from a language key. It writes into
            // the object passed in and returns nothing. Some labels reuse keys from the report,
            // resource and assignment forms, such as kReports_Simple_TaskName for TaskName.
            lang.TaskInformation = Utils.LangValue(language, "kFRMTaskInfo");
            lang.General = Utils.LangValue(language, "kFRMTaskInfo_Gen");
            lang.Predecessors = Utils.LangValue(language, "kFRMTaskInfo_Pred");
            lang.Resources = Utils.LangValue(language, "kFRMTaskInfo_Res");
            lang.Advanced = Utils.LangValue(language, "kFRMTaskInfo_Adv");
            lang.Notes = Utils.LangValue(language, "kFRMTaskInfo_Notes");
            lang.CustomField = Utils.LangValue(language, "kFRMTaskInfo_Custom");
            lang.Name = Utils.LangValue(language, "kFRMTaskInfo_Name");
            lang.Duration = Utils.LangValue(language, "kFRMTaskInfo_Duration");
            lang.PercentComplete = Utils.LangValue(language, "kFRMTaskInfo_Gen_PercCompl");
            lang.Priority = Utils.LangValue(language, "kFRMTaskInfo_Gen_Priority");
            lang.Dates = Utils.LangValue(language, "kFRMTaskInfo_Gen_Dates");
            lang.Start = Utils.LangValue(language, "kFRMTaskInfo_Gen_Start");
            lang.Finish = Utils.LangValue(language, "kFRMTaskInfo_Gen_Finish");
            lang.OK = Utils.LangValue(language, "kOK");
            lang.Cancel = Utils.LangValue(language, "kCancel");
            lang.RollUpGannt = Utils.LangValue(language, "kFRMTaskInfo_Gen_RollUp");
            lang.HideTaskBar = Utils.LangValue(language, "kFRMTaskInfo_Gen_HideBar");
            lang.TaskName = Utils.LangValue(language, "kReports_Simple_TaskName");
            lang.Lag = Utils.LangValue(language, "kReports_Simple_Lag");
            lang.Type = Utils.LangValue(language, "kFRMResourceInfo_Gen_Type");
            lang.ResourceName = Utils.LangValue(language, "kFRMResourceInfo_Gen_Name");
            lang.AssignmentOwner = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Owner");
            lang.Units = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Units");
            lang.Cost = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Cost");
            lang.Deadline = Utils.LangValue(language, "kFRMTaskInfo_Adv_Deadline");
            lang.ConstraintType = Utils.LangValue(language, "kFRMTaskInfo_Adv_ConstrType");
            lang.ConstraintDate = Utils.LangValue(language, "kFRMTaskInfo_Adv_ConstrDate");
            lang.TaskType = Utils.LangValue(language, "kFRMTaskInfo_Adv_TaskType");
            lang.Calendar = Utils.LangValue(language, "kFRMTaskInfo_Adv_Calendar");
            lang.WBSCode = Utils.LangValue(language, "kFRMTaskInfo_Adv_WBS");
            lang.MarkTaskAsMilestone = Utils.LangValue(language, "kFRMTaskInfo_Adv_Milestone");
            lang.CustomFieldName = Utils.LangValue(language, "kFRMTaskInfo_Custom_Name");
            lang.Value = Utils.LangValue(language, "kFRMTaskInfo_Custom_Value");
        }


        #endregion


        #region Change Language Dialog

        /// <summary>
        /// Get language dialog
        /// </summary>
        [WebMethod]
        public static ChangeLanguagePacket ChangeLanguageDialog()
        {
            // Builds the language picker: localized button and title texts, the current language
            // as default, and the list of languages found on disk.
            ChangeLanguagePacket packet = new ChangeLanguagePacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                packet.CancelButton = Utils.LangValue(lang, "kCancel");
                packet.OkButton = Utils.LangValue(lang, "kOK");
                packet.SelectLanguage = Utils.LangValue(lang, "kFRMSelectLanguage");
                // The title and the select prompt share the key kFRMSelectLanguage, so they show
                // the same text.
                packet.title = Utils.LangValue(lang, "kFRMSelectLanguage");
                packet.DefaultLanguage = lang.Language;

                // The folder is resolved relative to the current request's path through MapPath.
                string filepath = HttpContext.Current.Server.MapPath(".\\Languages\\");
                DirectoryInfo directory = new DirectoryInfo(filepath);
                FileInfo[] info = directory.GetFiles();
                Lang templang = null;
                ArrayList languages = new ArrayList();
                for (int i = 0; i < info.Length; i++)
                {
                    // Only files whose name starts with a letter are treated as language files.
                    // Each one is loaded in full just to read its Language name. The list follows
                    // the order GetFiles returns, which .NET does not guarantee to be sorted.
                    if (char.IsLetter(info[i].Name[0]))
                    {
                        templang = new Lang();
                        templang.LoadLangFile(StreamUtils.GetReadStream(info[i].FullName));
                        languages.Add(templang.Language);
                    }
                }

                // Copies the ArrayList into a string array, the shape the packet exposes to the
                // client.
                packet.Languages = new string[languages.Count];
                for (int i = 0; i < languages.Count; i++)
                {
                    packet.Languages[i] = (string)languages[i];
                }
                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }

        /// <summary>
        /// Change the language of the control
        /// </summary>
        [WebMethod]
        public static SuccessPacket ChangeLanguageTo(string lang)
        {
            SuccessPacket pac = new SuccessPacket();
            try
            {
                // A name that LoadLanguage cannot resolve yields null. Then nothing is stored and
                // OpenFile is not called, yet the packet still reports success.
                Lang language = Utils.LoadLanguage(lang);
                HttpResponse response = HttpContext.Current.Response;
                if (language != null)
                {
                    // Save changes to language/session/cookie, etc
                    HttpSessionState session = HttpContext.Current.Session;
                    // The language object is stored in the session and the cookie is written only
                    // when a session exists; without a session neither happens.
                    if (session != null)
                    {
                        session["language"] = language;
                        Utils.SetLanguageCookie(response, lang);
                    }

                    // OpenFile runs after the session already holds the new language, whenever the
                    // language loaded.
                    OpenFile();
                }
                return pac;
            }
            catch (Exception ex)
            {
                pac.Error = true;
                pac.ErrorMessage = ex.Message;
                return pac;
            }
        }
        #endregion
        #region Goto dialog

        /// <summary>
        /// Goto task : open the initial dialog
        /// </summary>
        [WebMethod]
        public static InitGoToDialog InitGoToDialog()
        {
            // Returns the go-to dialog texts. The project is opened first, so a failure to open it
            // ends in the error branch even though no project value is read here.
            InitGoToDialog window = new InitGoToDialog();
            try
            {
                Velvario.MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
                Velvario.MPPPCL.Mpp.MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                window.Cancel = Utils.LangValue(lang, "kCancel");
                window.DateLabel = Utils.LangValue(lang, "kFRMGoTo_Date");
                // The ID label is the literal "ID" and is not localized.
                window.ID = "ID";
                window.Name = Utils.LangValue(lang, "kFRMGoTo");
                window.OK = Utils.LangValue(lang, "kOK");
                window.message1 = Utils.LangValue(lang, "kFRMGoTo_Message1");
                window.message2 = Utils.LangValue(lang, "kFRMGoTo_Message2");
                window.message3 = Utils.LangValue(lang, "kFRMGoTo_Message3");
                window.message4 = Utils.LangValue(lang, "kFRMGoTo_Message4");
            }
            catch (Exception ex)
            {
                window.Error = true;
                window.ErrorMessage = ex.Message;
                return window;
            }

            return window;
        }
        #endregion
        #region Find Task

        /// <summary>
        /// Find task init
        /// </summary>
        [WebMethod]
        public static InitFindTaskDialog InitFindTaskDialog()
        {
            // Returns the find-task dialog texts. The field names and test names set here are the
            // same localized strings FindTaskId compares its look and text arguments against, so
            // the client must send these exact strings back.
            InitFindTaskDialog window = new InitFindTaskDialog();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                window.Close = Utils.LangValue(lang, "kFile_Close");
                window.Contains = Utils.LangValue(lang, "kFRMFindTask_Test_Contains");
                window.DoesNotContain = Utils.LangValue(lang, "kFRMFindTask_Test_NotContain");
                window.DoesNotEqual = Utils.LangValue(lang, "kFRMFindTask_Test_NotEqual");
                window.Down = Utils.LangValue(lang, "kFRMFindTask_Search_Down");
                window.Equals = Utils.LangValue(lang, "kFRMFindTask_Test_Equals");
                window.FindTask = Utils.LangValue(lang, "kFRMFindTask");
                window.FindWhat = Utils.LangValue(lang, "kFRMFindTask_FindWhat");
                window.LookIn = Utils.LangValue(lang, "kFRMFindTask_LookInField");
                window.MatchCase = Utils.LangValue(lang, "kFRMFindTask_MatchCase");
                window.Search = Utils.LangValue(lang, "kFRMFindTask_Search");
                // "Text" is a literal label and is not looked up in the language file.
                window.Text = "Text";
                window.Up = Utils.LangValue(lang, "kFRMFindTask_Search_Up");
                window.Message = Utils.LangValue(lang, "kFRMFindTask_Message1");
                window.Name = Utils.LangValue(lang, "kFRMFindTask_Field_Name");
                window.Notes = Utils.LangValue(lang, "kFRMFindTask_Field_Notes");
                window.ResourceName = Utils.LangValue(lang, "kFRMFindTask_Field_ResourceNames");
            }
            catch (Exception ex)
            {
                window.Error = true;
                window.ErrorMessage = ex.Message;
                return window;
            }

            return window;
        }
        /// <summary>
        /// Find a task by the specified criteria
        /// </summary>
        [WebMethod]
        public static int FindTaskId(string what, string look, string text, bool down, bool match, int lastId)
        {
            // A result of 0 means that no task matched or that an exception occurred; the catch
            // block below swallows every exception and leaves this value.
            int result = 0;
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ArrayList tasks = file.AllTasks;
                // Without match case, both the search text and each field value are lowered, so
                // the comparison ignores case.
                if (!match)
                    what = what.ToLower();
                // lastId is used as a position in AllTasks, and the search starts one step past it
                // in the chosen direction. For example, lastId 4 starts at 5 going down and at 3
                // going up; lastId -1 going down starts at position 0.
                int i = lastId + ((down) ? 1 : -1);
                // Going down stops after the last task, and going up stops after position 0. The
                // loop reaches its end without setting a result when nothing matches.
                while (down ? i < tasks.Count : i >= 0)
                {
                    string findIn = "";
                    // "ID" is compared as a literal, and the other field names are compared with
                    // their localized labels. If look matches none of them, findIn stays empty.
                    if (look == "ID")
                        findIn = ((Task)tasks[i]).VisibleID.ToString();
                    if (look == Utils.LangValue(lang, "kFRMFindTask_Field_Name"))
                        findIn = ((Task)tasks[i]).Name;
                    if (look == Utils.LangValue(lang, "kFRMFindTask_Field_Notes"))
                        findIn = ((Task)tasks[i]).Notes;
                    if (look == Utils.LangValue(lang, "kFRMFindTask_Field_ResourceNames"))
                        findIn = (string)((Task)tasks[i]).ResourceNames;
                    if (!match)
                        findIn = findIn.ToLower();
                    // The test is chosen by its localized label, and the first task in scan order
                    // that passes returns its ID. For example, with what "de", Contains, and match
                    // false, the name "Design" becomes "design"; IndexOf returns 0, so that task
                    // is chosen. An empty what passes Contains for every task, because IndexOf of
                    // an empty string is 0.
                    if (text == Utils.LangValue(lang, "kFRMFindTask_Test_Equals") &&
                        what == findIn)
                    {
                        result = ((Task)tasks[i]).ID;
                        break;
                    }
                    if (text == Utils.LangValue(lang, "kFRMFindTask_Test_NotEqual") &&
                        what != findIn)
                    {
                        result = ((Task)tasks[i]).ID;
                        break;
                    }
                    if (text == Utils.LangValue(lang, "kFRMFindTask_Test_Contains") &&
                        findIn.IndexOf(what) != -1)
                    {
                        result = ((Task)tasks[i]).ID;
                        break;
                    }
                    if (text == Utils.LangValue(lang, "kFRMFindTask_Test_NotContain") &&
                        findIn.IndexOf(what) == -1)
                    {
                        result = ((Task)tasks[i]).ID;
                        break;
                    }
                    // Steps one position in the search direction before checking the next task.
                    i += (down) ? 1 : -1;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        #endregion

        #region Links between projects
        /// <summary>
        /// Initialize links between project
        /// </summary>
        [WebMethod]
        public static InitLinksBetweenProject LinksBetweenProjectDialog()
        {
            // Builds the external links dialog: labels, the project path in the title, and the
            // external predecessor and successor lists with flags telling whether either list has
            // entries.
            InitLinksBetweenProject details = new InitLinksBetweenProject();
            try
            {
                Lang lang = Utils.LoadLanguage();
                // These lists start empty and are filled by Utils.ProcessDifferences, which also
                // sets the two flags through ref.
                ArrayList predecessor = new ArrayList();
                ArrayList successor = new ArrayList();
                bool haveexternalsuccesors = false;
                bool haveexternalpredecessors = false;
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                // The title is the localized caption, a space, then the project's ProjectPath.
                details.Title = Utils.LangValue(lang, "kFRMExternalLinks") + " " + file.ProjectPath;
                details.ID = "ID";
                details.Accept = Utils.LangValue(lang, "kFRMExternalLinks_Accept");
                details.All = Utils.LangValue(lang, "kFRMExternalLinks_All");
                details.Browse = Utils.LangValue(lang, "kFRMExternalLinks_Browse");
                details.Close = Utils.LangValue(lang, "kFile_Close");
                details.Complete = Utils.LangValue(lang, "kFRMExternalLinks_Completed");
                details.Date = Utils.LangValue(lang, "kFRMODBC_DSA_Drivers_Date");
                details.Differeces = Utils.LangValue(lang, "kFRMExternalLinks_Differences");
                details.ExternalPredecessors = Utils.LangValue(lang, "kFRMExternalLinks_PredecessorsTab");
                details.ExternalSuccesors = Utils.LangValue(lang, "kFRMExternalLinks_SuccessorsTab");
                details.Path = Utils.LangValue(lang, "kFRMExternalLinks_Path");
                details.Task = Utils.LangValue(lang, "kFRMTableMore_Task");
                details.Type = Utils.LangValue(lang, "TASK_TYPE");
                Utils.ProcessDifferences(file, ref haveexternalsuccesors, ref haveexternalpredecessors, successor, predecessor);
                details.Predecessors = predecessor;
                details.Succesors = successor;
                details.hasExternalPredecesors = haveexternalpredecessors;
                details.hasExternalSuccesors = haveexternalsuccesors;
            }
            catch (Exception ex)
            {
                details.Error = true;
                details.ErrorMessage = ex.Message;
                return details;
            }
            return details;
        }

        /// <summary>
        /// Accepts all the external links between project
        /// </summary>
        [WebMethod]
        public static SuccessPacket LinksBetweenProjectAcceptAll()
        {
            SuccessPacket result = new SuccessPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                // Applies every external link difference to the project object returned by
                // OpenMppFile.
                file.AcceptAllDifferences();
            }
            catch (Exception ex)
            {
                // A failure here is reported with Error set and the exception message, so the
                // client can tell it from success.
                result.Error = true;
                result.ErrorMessage = ex.Message;
                return result;
            }
            return result;
        }
        /// <summary>
        /// Start uploading links pool
        /// </summary>
        [WebMethod]
        public static SuccessPacket StartUploadingLinksPool(string type, string value)
        {
            SuccessPacket result = new SuccessPacket();
            try
            {
                // Only records the request in the session, with no file work: the started flag, a
                // type code of 0 for "predecessors" and 1 for any other value, and the value
                // string, for later code to read.
                HttpContext.Current.Session["OpenLinksBetweenStarted"] = true;
                if (type == "predecessors")
                    HttpContext.Current.Session["LinksBetweenProjectType"] = 0;
                else
                    HttpContext.Current.Session["LinksBetweenProjectType"] = 1;
                HttpContext.Current.Session["LinksBetweenProjectValue"] = value;
            }
            catch (Exception ex)
            {
                result.Error = false;
                result.ErrorMessage = ex.Message;
                return result;
            }
            return result;
        }

        #endregion

        #region Resource Pools
        /// <summary>
        /// Init the resource pool
        /// </summary>
        [WebMethod]
        public static InitResourcePool OpenResourcePool()
        {
            // Builds the resource pool dialog texts and reports the pool's local path after trying
            // to locate the pool.
            InitResourcePool details = new InitResourcePool();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                details.Ok = Utils.LangValue(lang, "kOK");
                details.Cancel = Utils.LangValue(lang, "kCancel");
                // The title is a fixed English string and is not read from the language file.
                details.Title = "Resource Pool Project Information";
                details.Message1 = Utils.LangValue(lang, "kResourcePool_Text1");
                details.Message2 = Utils.LangValue(lang, "kResourcePool_Text5");
                details.Option1 = Utils.LangValue(lang, "kResourcePool_Text2");
                details.Option2 = Utils.LangValue(lang, "kResourcePool_Text3");
                details.SelectLocation = Utils.LangValue(lang, "kResourcePool_Text4");
                // The search for the pool (where the plan records it, relative to the plan, next to it) names it; one not found is uploaded.
                try { if (!string.IsNullOrEmpty(file.ResourcePool.mResourcePoolPath)) MPPSubproject.GetStream(file); }
                catch (IOException) { }
                // Read after the search attempt, whether that attempt found the pool or threw an
                // IOException.
                details.ResourcePoolName = file.ResourcePool.ResourcePoolLocalPath;
            }
            catch (Exception ex)
            {
                details.Error = true;
                details.ErrorMessage = ex.Message;
                return details;
            }
            return details;
        }

        /// <summary>
        /// Marks a resource pool upload as started and tries to open the pool straight from the
        /// server.
        /// </summary>
        [WebMethod]
        public static SuccessPacket StartUploadingResourcePool()
        {
            SuccessPacket result = new SuccessPacket();
            try
            {
                // The flag is set before the open attempt. It stays true when GetStream throws,
                // and the exception is then reported in the packet.
                HttpContext.Current.Session["OpenResourcePoolStarted"] = true;
                // A pool found on the server opens at once (GetStream throws when none is found); else the plan sent next is the pool.
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, Utils.LoadLanguage());
                // Opens the pool stream with the pool's BrowsePath and the current project's
                // language.
                Utils.OpenMppFile(MPPSubproject.GetStream(file), file.ResourcePool.BrowsePath, string.Empty, file.Lang);
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
                return result;
            }
            return result;
        }
        #endregion

        #region Compare Projects
        /// <summary>
        /// Marks a project compare upload as started and remembers which table to compare.
        /// StopUploadingCompare clears the flag again.
        /// </summary>
        [WebMethod]
        public static SuccessPacket StartUploadingCompare(string table)
        {
            SuccessPacket result = new SuccessPacket();
            try
            {
                HttpContext.Current.Session["OpenCompareStarted"] = true;
                HttpContext.Current.Session["OpenCompareTable"] = table;
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
                return result;
            }
            return result;
        }
        /// <summary>
        /// Only resets OpenCompareStarted to false; the stored table name is left in the session.
        /// </summary>
        [WebMethod]
        public static SuccessPacket StopUploadingCompare()
        {
            SuccessPacket result = new SuccessPacket();
            try
            {
                HttpContext.Current.Session["OpenCompareStarted"] = false;
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
                return result;
            }
            return result;
        }
        #endregion

        #region Print Preview

        /// <summary>
        /// Returns the page count stored in the session for print preview. This method has no
        /// try/catch, so any exception reading the value reaches the caller.
        /// </summary>
        [WebMethod]
        public static string GetPDFPageCount()
        {
            return HttpContext.Current.Session["PrintPDFPageCount"].ToString();
        }

        #endregion
        #region Timescale
        /// <summary>
        /// Initialize the timescale to the current value
        /// </summary>
        [WebMethod]
        public static InitTimescaleDialog InitTimeScaleDialog(string viewName)
        {
            // Builds the timescale dialog for the named view: localized labels, project start and
            // week start day, the header colour from the session, and the view's current tier
            // settings.
            InitTimescaleDialog window = new InitTimescaleDialog();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                // The view is looked up by name in the project's Views. A failed lookup or a null
                // result ends in the error branch once its Timescale is read.
                ViewData daView = file.Views[viewName];


                window.BottomTier = Utils.LangValue(lang, "kFRMTimescale_Bottom_Tier");
                window.BottomTierFormatting = Utils.LangValue(lang, "kFRMTimescale_BottomTierForm");
                window.Cancel = Utils.LangValue(lang, "kCancel");
                window.Count = Utils.LangValue(lang, "kFRMTimescale_Count");
                window.MiddleTier = Utils.LangValue(lang, "kFRMTimescale_Middle_Tier");
                window.MiddleTierFormatting = Utils.LangValue(lang, "kFRMTimescale_MiddleTierForm");
                window.TopTier = Utils.LangValue(lang, "kFRMTimescale_Top_Tier");
                window.TopTierFormatting = Utils.LangValue(lang, "kFRMTimescale_TopTierForm");
                window.Ok = Utils.LangValue(lang, "kOK");
                window.Preview = Utils.LangValue(lang, "kFRMTimescale_Preview");
                window.Show = Utils.LangValue(lang, "kFRMTimescale_Show");
                window.Size = Utils.LangValue(lang, "kFRMTimescale_Size");
                window.Timescale = Utils.LangValue(lang, "kFormat_Timescale");
                window.Units = Utils.LangValue(lang, "kFRMTimescale_Units");
                window.Hours = Utils.LangValue(lang, "kFRMTimescale_Hours");
                window.Days = Utils.LangValue(lang, "kFRMTimescale_Days");
                window.Weeks = Utils.LangValue(lang, "kFRMTimescale_Weeks");
                window.ThirdOfMonths = Utils.LangValue(lang, "kFRMTimescale_Thirds_of_Months");
                window.Months = Utils.LangValue(lang, "kFRMTimescale_Months");
                window.Quarter = Utils.LangValue(lang, "kFRMTimescale_Quarters");
                window.HalfYears = Utils.LangValue(lang, "kFRMTimescale_Half_Years");
                window.Years = Utils.LangValue(lang, "kFRMTimescale_Years");
                window.OneTier = Utils.LangValue(lang, "kFRMTimescale_One_Tier");
                window.TwoTier = Utils.LangValue(lang, "kFRMTimescale_Two_Tiers");
                window.ThreeTier = Utils.LangValue(lang, "kFRMTimescale_Three_Tiers");

                // Start date and week start day are sent as the default ToString of their values.
                window.StartDate = file.ProjectHeader.StartDate.ToString();
                window.WeekStartDay = file.ProjectHeader.WeekStartDay.ToString();
                // The header colour comes from the session, not from the project file.
                window.HeaderRGB = (string)HttpContext.Current.Session["header_rgb"];
                window.ErrorTimescale = Utils.LangValue(lang, "kFRMTimescale_ErrMsg");

                Timescale timescale = daView.Timescale;
                // Show holds the number of tiers displayed, and Size holds the timescale size;
                // both are sent as strings.
                window.NumberOfTiersValue = timescale.Show.ToString();
                window.TimescaleSizeValue = timescale.Size.ToString();

                window.TopTierUnitsCountValue = timescale.TopTier.Count.ToString();
                // Each tier's Units value is sent as its enum integer minus one. For example, an
                // enum value of 3 is sent as "2".
                window.TopTierUnitsValue = ((int)timescale.TopTier.Units - 1).ToString();

                window.MiddleTierUnitsCountValue = timescale.MiddleTier.Count.ToString();
                window.MiddleTierUnitsValue = ((int)timescale.MiddleTier.Units - 1).ToString();

                window.BottomTierUnitsCountValue = timescale.BottomTier.Count.ToString();
                window.BottomTierUnitsValue = ((int)timescale.BottomTier.Units - 1).ToString();
            }
            catch (Exception ex)
            {
                window.Error = true;
                window.ErrorMessage = ex.Message;
                return window;
            }

            return window;
        }
        /// <summary>
        /// Update timescale values
        /// </summary>
        [WebMethod]
        public static SuccessPacket UpdateTimescaleValues(int tiers, int size,
            int middleUnits, int middleUnitsCount, int bottomUnits, int bottomUnitsCount,
            int topUnits, int topUnitsCount, string viewName)
        {
            // Writes the dialog's values into the named view's timescale and then calls Repair.
            SuccessPacket pack = new SuccessPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ViewData daView = file.Views[viewName];
                Timescale timescale = daView.Timescale;
                // The tier count is written to both Show and HeightRows.
                timescale.Show = tiers;
                timescale.HeightRows = tiers;
                timescale.Size = size;
                // The client integers are cast straight to UnitsTypes with no offset. C# accepts
                // any int in such a cast, even one with no named member.
                timescale.BottomTier.Units = (UnitsTypes)bottomUnits;
                timescale.BottomTier.Count = bottomUnitsCount;
                timescale.MiddleTier.Units = (UnitsTypes)middleUnits;
                timescale.MiddleTier.Count = middleUnitsCount;
                timescale.TopTier.Units = (UnitsTypes)topUnits;
                timescale.TopTier.Count = topUnitsCount;
                // Repair runs once, after every tier field has been assigned, so it sees the whole
                // new set together.
                timescale.Repair();
            }
            catch (Exception ex)
            {
                // On failure Error is set, so the client sees the failure with its message
                // filled in.
                pack.Error = true;
                pack.ErrorMessage = ex.Message;
                return pack;
            }

            return pack;
        }
        #endregion
        #region Reports
        /// <summary>
        /// Opens the reports menu
        /// </summary>
        [WebMethod]
        public static InitReportsMainPacket InitReportsMainDialog()
        {
            // Returns only the report menu labels; no project is opened.
            InitReportsMainPacket window = new InitReportsMainPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();

                window.Reports = Utils.LangValue(lang, "kFRMReports");
                window.Overview = Utils.LangValue(lang, "kFRMReports_Overview");
                window.CurrentActivities = Utils.LangValue(lang, "kFRMReports_CurrentActivities");
                window.Costs = Utils.LangValue(lang, "kFRMReports_Costs");
                window.Assignments = Utils.LangValue(lang, "kFRMReports_Assignments");
                window.Custom = Utils.LangValue(lang, "kFRMReports_Custom");
            }
            catch (Exception ex)
            {
                window.Error = true;
                window.ErrorMessage = ex.Message;
                return window;
            }

            return window;
        }
        /// <summary>
        /// Opens the reports overview window
        /// </summary>
        [WebMethod]
        public static InitReportsOverviewPacket InitReportsOverviewDialog()
        {
            // Returns only the overview report labels; like the report menu, it opens no project.
            InitReportsOverviewPacket window = new InitReportsOverviewPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();

                window.ProjectSummary = Utils.LangValue(lang, "kFRMRep_ProjectSummary");
                window.TopLevelTask = Utils.LangValue(lang, "kFRMRep_TopLevelTasks");
                window.CriticalTask = Utils.LangValue(lang, "kFRMRep_CriticalTasks");
                window.Milestones = Utils.LangValue(lang, "kFRMRep_Milestones");
                window.WorkingDays = Utils.LangValue(lang, "kFRMRep_WorkingDays");
            }
            catch (Exception ex)
            {
                window.Error = true;
                window.ErrorMessage = ex.Message;
                return window;
            }

            return window;
        }
        #endregion
    }
}
