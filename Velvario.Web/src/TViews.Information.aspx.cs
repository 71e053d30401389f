/*
 * Static page methods backing the viewer's dialogs. Each WebMethod loads the current language
 * through Utils.LoadLanguage and, in most cases, opens the project with Utils.OpenMppFile. It then
 * returns a packet of labels and values for one dialog: the server folder browser, resource,
 * assignment or task information, recurring task details, the language picker or Go To. Labels
 * come from the Init…LangPackage helpers, which map each packet field to a key of the loaded Lang
 * through Utils.LangValue. Most failures are caught and returned through the packet's Error and
 * ErrorMessage instead of being thrown. ChangeLanguageTo writes the chosen language to the session
 * and a cookie, and ResourceProperties gives a resource without a booking type a proportional one
 * on the opened file's Resource object.
 */
using System;
using System.IO;
using System.Linq;
using Velvario.MPPPCL.Support.Collections;
using Velvario.Web.AJAX;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EltaVo;

using CustomField = Velvario.MPPPCL.Mpp.CustomField;
using Lang = Velvario.MPPPCL.Mpp.Lang;
using MPPBookingType = Velvario.MPPPCL.Mpp.MPPBookingType;
using MPPBookingTypeEnum = Velvario.MPPPCL.Mpp.MPPBookingTypeEnum;
using MPPExportFormat = Velvario.MPPPCL.Mpp.MPPExportFormat;
using MPPFile = Velvario.MPPPCL.Mpp.MPPFile;
using MPPPageSetup = Velvario.MPPPCL.Mpp.MPPPageSetup;
using MPPPageSetupFooter = Velvario.MPPPCL.Mpp.MPPPageSetupFooter;
using MPPPageSetupHeader = Velvario.MPPPCL.Mpp.MPPPageSetupHeader;
using MPPRelation = Velvario.MPPPCL.Mpp.MPPRelation;
using MPPRelationList = Velvario.MPPPCL.Mpp.MPPRelationList;
using MPPResourceTypeEnum = Velvario.MPPPCL.Mpp.MPPResourceTypeEnum;
using MPPWork = Velvario.MPPPCL.Mpp.MPPWork;
using Resource = Velvario.MPPPCL.Mpp.Resource;
using ResourceAssignment = Velvario.MPPPCL.Mpp.ResourceAssignment;
using Task = Velvario.MPPPCL.Mpp.Task;


namespace Velvario.Web
{
    public partial class TViews : System.Web.UI.Page
    {
        /// <summary>
        /// Lists one server folder for the folder browser: subfolders first, then .mpp files, each
        /// as an HTML table row appended to packet.Options. Each row's id is the entry's full path,
        /// and its visible text is the part after the last backslash. A path that
        /// InitMppFolderPathPacket.IsServerLinkPath rejects raises UnauthorizedAccessException. The
        /// catch turns that into an error packet carrying its message, as it does for a folder that
        /// Directory.GetDirectories cannot read.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MppFolderPacket BrowseMppFolder(String path)
        {
            MppFolderPacket packet = new MppFolderPacket();
            try
            {
                if (!InitMppFolderPathPacket.IsServerLinkPath(path)) throw new UnauthorizedAccessException("The path is not in a server folder: " + path);
                String[] arrayDirectories = Directory.GetDirectories(path);
                String[] arrayFiles = Directory.GetFiles(path);

                // The three lists are parallel: index i of files, filesSizes and filesImages
                // describes the same entry, and the row-building loop at the end relies on that.
                ArrayList files = new ArrayList();
                ArrayList filesSizes = new ArrayList();
                ArrayList filesImages = new ArrayList();
                int i;
                for (i = 0; i < arrayDirectories.Length; ++i)
                {
                    files.Add(arrayDirectories[i]);
                    // A folder's size comes from InitMppFolderPathPacket.GetDirectorySize, and a
                    // file's size from FileInfo.Length below, so both kinds of entry feed the same
                    // size formatter when the rows are built.
                    filesSizes.Add(InitMppFolderPathPacket.GetDirectorySize(arrayDirectories[i]));
                    filesImages.Add("Images/Folder.ico");
                }

                for (i = 0; i < arrayFiles.Length; ++i)
                {
                    // Only names whose last four characters are exactly ".mpp" are listed. The
                    // comparison is case-sensitive, so "Plan.MPP" is left out, and other files in
                    // the folder are skipped entirely.
                    if (arrayFiles[i].Substring(arrayFiles[i].Length - 4) == ".mpp")
                    {
                        files.Add(arrayFiles[i]);
                        FileInfo fileinfo = new FileInfo(arrayFiles[i]);
                        filesSizes.Add(fileinfo.Length);
                        filesImages.Add("Images/ProjectViewer.ico");
                    }
                }


                for (i = 0; i < files.Count; ++i)
                {
                    // Convert.ToInt64 unboxes the stored size for GetDirectorySizeString. The name
                    // cell drops the folder part, so \Plans\A.mpp shows as A.mpp, while the row id
                    // keeps the full path.
                    string size = InitMppFolderPathPacket.GetDirectorySizeString(Convert.ToInt64(filesSizes[i]));
                    packet.Options += "<tr id='" + files[i] + "' class='LinksBetweenSelectable' onclick='MppFolderPathHandler()'>" +
                   "<td><td><img height='17px' src=" + filesImages[i] + "><td align=left>" + ((string)files[i]).Substring(((string)files[i]).LastIndexOf('\\') + 1) +
                   "<td align=right>" + size + "</tr>";
                }
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
            return packet;
            
        }

        /// <summary>
        /// Fills the resource information dialog for the resource whose ID equals resourceId, found
        /// by a linear scan of AllResources. An unmatched id or a resource flagged IsNull gives an
        /// "Invalid id" error packet, and any exception gives an error packet with its message.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static ResourcePropertiesPacket ResourceProperties(int resourceId)
        {
            ResourcePropertiesPacket packet = new ResourcePropertiesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ArrayList allResources = mppFile.AllResources;
                // Ids above the resource count are rejected before the scan, so a resource whose
                // ID is larger than the number of entries in AllResources can never be returned.
                // Ids of zero or below still go through the scan and fail there.
                if (resourceId > allResources.Count)
                {
                    packet.Error = true;
                    packet.ErrorMessage = "Invalid id";
                    return packet;
                }

                Resource resource = null;
                for (int i = 0; i < allResources.Count;++i )
                {
                    if(((Resource)allResources[i]).ID == resourceId)
                    {
                        resource = (Resource)allResources[i];
                        break;
                    }
                }
                // An entry flagged IsNull is treated the same as no match.
                if(resource == null || resource.IsNull)
                {
                    packet.Error = true;
                    packet.ErrorMessage = "Invalid id";
                    return packet;
                }

                // Labels are filled only once the resource is valid, so error packets carry no
                // Lang texts.
                InitResourcePropertiesLangPackage(packet.Lang, lang);

                // A missing Generic flag reads as false. Budget is always sent as false and
                // DefaultAssigmentOwner as an empty string, whatever the resource holds.
                if (resource.Generic == null)
                {
                    packet.Generic = false;
                }
                else
                {
                    packet.Generic = resource.Generic.Bool;
                }
                packet.Budget = false;
                packet.Inactive = resource.Inactive.Bool;
                packet.ResourceName = resource.Name;
                packet.Notes = resource.NotesText ?? "";
                // Appending "" gives the string form of these values; a null value becomes an
                // empty string instead of throwing.
                packet.CostAcrrual = resource.AccrueAt + "";
                packet.DefaultAssigmentOwner = "";
                packet.MaterialLabel = resource.MaterialLabel;
                packet.Code = resource.Code + "";
                packet.Initials = resource.Initials;
                packet.Group = resource.Group;
                packet.Type = resource.Type + "";
                packet.Email = resource.EmailAddress;
                packet.WindowsAccount = resource.WindowsUserAccount;
                // A resource without a booking type is assigned a proportional one on the opened
                // file's Resource object before it is reported. The dialog therefore shows
                // proportional booking, and later reads of the same object see it too.
                if (resource.BookingType != null)
                {
                    packet.BookingType = resource.BookingType + "";
                }
                else
                {
                    resource.BookingType = new MPPBookingType(mppFile,MPPBookingTypeEnum.ProportionalBooking);
                    packet.BookingType = resource.BookingType + "";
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

        public static void InitResourcePropertiesLangPackage(ResourcePropertiesLangPacket lang, Lang language)
        {
            lang.General = Utils.LangValue(language, "kFRMTaskInfo_Gen");
            lang.Notes = Utils.LangValue(language, "kFRMTaskInfo_Notes");
            lang.CustomField = Utils.LangValue(language, "kInfo_CustomFields");
            lang.OK = Utils.LangValue(language, "kOK");
            lang.Cancel = Utils.LangValue(language, "kCancel");
            lang.Type = Utils.LangValue(language, "kResourceFieldColumn_Type");
            lang.ResourceName = Utils.LangValue(language, "kResourceFieldColumn_ResourceName");
            lang.Units = Utils.LangValue(language, "kReports_Simple_Units");
            lang.Cost = Utils.LangValue(language, "kTable_Cost");
            lang.CustomFieldName = Utils.LangValue(language, "kTaskInfo_CustomFieldName");
            lang.Value = Utils.LangValue(language, "kTaskInfo_Value");
            lang.ResourceInformation = Utils.LangValue(language, "kFRMResourceInfo");
            lang.CostAccrue = Utils.LangValue(language, "kResouceInfo_CostAccrual");
            lang.CostRateTable = Utils.LangValue(language, "kResouceInfo_CostRate");
            lang.CostRateInfo = Utils.LangValue(language, "kResouceInfo_Rates");
            lang.Initials = Utils.LangValue(language, "kResourceFieldColumn_Initials");
            lang.Group = Utils.LangValue(language, "kResourceFieldColumn_Group");
            lang.Code = Utils.LangValue(language, "kResourceFieldColumn_Code");
            lang.WindowsAccount = Utils.LangValue(language, "kResourceInfo_WindowsAccount");
            lang.BookingType = Utils.LangValue(language, "TASK_BOOKING_TYPE");
            lang.MaterialLabel = Utils.LangValue(language, "kResourceFieldColumn_MaterialLabel");
            lang.DefaultAssigment = Utils.LangValue(language, "kTools_Options_View_DateDefault");
            lang.ResourceAvailability = Utils.LangValue(language, "kResouceInfo_ResourceAvailability");
            lang.AvailableFrom = Utils.LangValue(language, "RESOURCE_AVAILABLE_FROM");
            lang.AvailableTo = Utils.LangValue(language, "RESOURCE_AVAILABLE_TO");
            lang.Generic = Utils.LangValue(language, "RESOURCE_GENERIC");
            lang.Budget = Utils.LangValue(language, "RESOURCE_BUDGET");
            lang.Inactive = Utils.LangValue(language, "RESOURCE_INACTIVE");
            lang.EffectiveDate = Utils.LangValue(language, "kResouceInfo_EfectiveDate");
            lang.StandardRate = Utils.LangValue(language, "RESOURCE_STANDARD_RATE");
            lang.OvertimeRate = Utils.LangValue(language, "RESOURCE_OVERTIME_RATE");
            lang.PerUseCost = Utils.LangValue(language, "kResouceInfo_PerUseCost");
        }

        /// <summary>
        /// The id is a 1-based position in a single sequence. First come the tasks whose only
        /// assignment has no resource name, in AllTasks order, then every resource's assignments,
        /// resource by resource in AllResources order. Example: with 3 such tasks and resources A
        /// (2 assignments) and B (4), id 2 gives the second task's assignment. Id 7 becomes 4 after
        /// the tasks, then 2 after A, and picks B's second assignment.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AssignmentInformationPacket AssignmentProperties(int assigmnetId)
        {
            AssignmentInformationPacket packet = new AssignmentInformationPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ArrayList allTasks = mppFile.AllTasks;
                //Create arrayList with unasigned resources
                ArrayList tasksWithUnasignedResources = new ArrayList();
                int i;
                ArrayList taskAssigments;
                // A task counts as unassigned only when it has exactly one assignment whose
                // ResourceName is empty. Tasks with no assignments or with several are not in this
                // list and take no position in the id sequence.
                for (i = 0; i < allTasks.Count;++i )
                {
                    taskAssigments = ((Task) allTasks[i]).ResourceAssignments;
                    if(taskAssigments.Count == 1 && ((ResourceAssignment)taskAssigments[0]).ResourceName == "")
                    {
                        tasksWithUnasignedResources.Add((Task)allTasks[i]);
                    }
                }

                ArrayList resources = mppFile.AllResources;
                ResourceAssignment assigment = null;
                // Ids up to the count select from the unassigned tasks. Larger ids walk the
                // resources, subtracting each resource's assignment count until one has enough
                // assignments to contain the remaining position.
                if (assigmnetId > tasksWithUnasignedResources.Count)
                {
                    assigmnetId -= tasksWithUnasignedResources.Count;
                    for (i = 0; i < resources.Count; i++)
                    {
                        Resource res = (Resource)resources[i];
                        if (res.ResourceAssignments.Count >= assigmnetId)
                        {
                            assigment = (ResourceAssignment)res.ResourceAssignments[assigmnetId - 1];
                            break;
                        }
                        assigmnetId -= res.ResourceAssignments.Count;
                    }
                }
                else
                {
                    // An id of 0 or below lands here and throws in the ArrayList indexer, which
                    // the catch reports as an error packet.
                    Task task = (Task)tasksWithUnasignedResources[assigmnetId - 1];
                    assigment = (ResourceAssignment)task.ResourceAssignments[0];
                }
                // No assignment is found when the id runs past every resource. Then only the
                // labels and a task name are sent, read from the unassigned list at the already
                // reduced id; an index outside that list throws into the catch.
                if (assigment == null)
                {
                InitAssignmentPropertiesLangPackage(packet.Lang, lang);
                    packet.Task = ((Task)tasksWithUnasignedResources[assigmnetId - 1]).Name;
                    return packet;
                }

                InitAssignmentPropertiesLangPackage(packet.Lang, lang);



                packet.ActualCost = assigment.ActualCost + "";
                // Actual dates are formatted MM/dd/yyyy and passed through
                // Utils.CheckDateCorrection, and a missing one is sent as an empty string. A
                // missing Start or Finish below leaves that packet field unset instead.
                if (assigment.ActualFinish != null)
                {
                    packet.ActualFinish = Utils.CheckDateCorrection(assigment.ActualFinish.Date.ToString("MM/dd/yyyy"));
                }
                else
                {
                    packet.ActualFinish = "";
                }
                if(assigment.ActualStart != null)
                {
                    packet.ActualStart = Utils.CheckDateCorrection(assigment.ActualStart.Date.ToString("MM/dd/yyyy"));
                }
                else
                {
                    packet.ActualStart = "";
                }
                packet.ActualWork = assigment.ActualWork.ToString(lang);
                packet.AssignmentOwner = "";
                packet.BookingType = "";
                packet.Cost = assigment.Cost + "";
                packet.CostRateTable = "";
                if (assigment.Finish != null)
                {
                    packet.Finish = Utils.CheckDateCorrection(assigment.Finish.Date.ToString("MM/dd/yyyy"));
                }
                packet.Notes = assigment.NotesText ?? "";
                // Remaining work is Work less ActualWork in MppValue terms, multiplied by 100,
                // wrapped in an MPPWork for the file, and printed with ToString(lang) like the
                // other work values.
                MPPWork remainingWork = new MPPWork(mppFile, (assigment.Work.MppValue - assigment.ActualWork.MppValue) * 100);
                packet.RemainingWork = remainingWork.ToString(lang);
                packet.Resource = Utils.GetStringForm(assigment.ResourceName, "Unasigned");
                if(assigment.Start != null)
                {
                    packet.Start = Utils.CheckDateCorrection(assigment.Start.Date.ToString("MM/dd/yyyy"));
                }
                packet.Task = assigment.TaskName;
                packet.Units = Utils.GetStringForm(assigment.Units + "", "");
                packet.Work = Utils.GetStringForm(assigment.Work.ToString(lang), "0h");
                // Percent complete is truncated to a whole number: actual 3h of 8h gives 300 / 8 =
                // 37.5, sent as "37%". Zero total work skips the division and sends "0%".
                int workComplete = 0;
                if(assigment.Work.MppValue != 0)
                {
                    workComplete = (int)(assigment.ActualWork.MppValue * 100 / assigment.Work.MppValue);
                }
                packet.WorkComplete = workComplete + "%";
                // A null WorkContour is sent as an empty string.
                if(assigment.WorkContour != null)
                {
                    packet.WorkContour = assigment.WorkContour.WorkContour + "";
                }
                else
                {
                    packet.WorkContour = "";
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
        /// Maps each label of the assignment dialog to a key of the loaded Lang. It is called both
        /// when an assignment is found and when none is, so both replies carry the labels.
        /// </summary>
        public static void InitAssignmentPropertiesLangPackage(AssignmentInformationLanguagePacket lang, Lang language)
        {
            lang.General = Utils.LangValue(language, "kFRMTaskInfo_Gen");
            lang.Notes = Utils.LangValue(language, "kFRMTaskInfo_Notes");
            lang.Title = Utils.LangValue(language, "kFRMAssignmentInfo");
            lang.Close = Utils.LangValue(language, "kFile_Close");
            lang.ActualCost = Utils.LangValue(language, "RESOURCE_ACTUAL_COST");
            lang.ActualFinish = Utils.LangValue(language, "RESOURCE_ACTUAL_FINISH");
            lang.Units = Utils.LangValue(language, "kFRMFormViews_ListColumn_Units");
            lang.Cost = Utils.LangValue(language, "RESOURCE_COST");
            lang.ActualStart = Utils.LangValue(language, "RESOURCE_ACTUAL_START");
            lang.ActualWork = Utils.LangValue(language, "RESOURCE_ACTUAL_WORK");

            lang.AssignmentOwner = Utils.LangValue(language, "kTaskInfo_AssignmentOwner");
            lang.BookingType = Utils.LangValue(language, "TASK_BOOKING_TYPE");
            lang.CostRateTable = Utils.LangValue(language, "kResouceInfo_CostRate");
            lang.RemainingWork = Utils.LangValue(language, "RESOURCE_REMAINING_WORK");
            lang.Resource = Utils.LangValue(language, "kFRMTableMore_Resource");
            lang.Start = Utils.LangValue(language, "RESOURCE_START");
            lang.Finish = Utils.LangValue(language, "RESOURCE_FINISH");
            lang.Task = Utils.LangValue(language, "kFRMTableMore_Task");
            lang.Tracking = Utils.LangValue(language, "kTable_Tracking");
            lang.WorkComplete = Utils.LangValue(language, "RESOURCE_PERCENT_WORK_COMPLETE");
            lang.WorkContour = Utils.LangValue(language, "RESOURCE_WORK_CONTOUR");
            lang.Work = Utils.LangValue(language, "RESOURCE_WORK");
        }

        /// <summary>
        /// Fills the task information dialog for the task whose UniqueID equals taskId;
        /// ResourceProperties, by contrast, matches the display ID. An unmatched id or an IsNull
        /// task gives "Invalid id", and any exception gives an error packet with its message.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static TaskPropertiesPacket TaskProperties(int taskId)
        {
            TaskPropertiesPacket packet = new TaskPropertiesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ArrayList allTasks = mppFile.AllTasks;
                Task task = null;
                for (int i = 0; i < allTasks.Count;++i )
                {
                    if (((Task)allTasks[i]).UniqueID == taskId)
                    {
                        task = (Task)allTasks[i];
                        break;
                    }
                }
                if(task == null || task.IsNull)
                {
                    packet.Error = true;
                    packet.ErrorMessage = "Invalid id";
                    return packet;
                }

                // A recurring task that has recurrence data gets only IsRecurringTaskSummary, with
                // no labels or values. This is the same condition RecurringTaskInformation
                // requires of a task it finds.
                if (task.Recurring && task.RecurringTask != null)
                {
                    packet.IsRecurringTaskSummary = true;
                    return packet;
                }

                InitTaskPropertiesLangPackage(packet.Lang, lang);
                 
                packet.MarkTaskAsMilestone = task.Milestone.Bool;
                packet.HideTaskBar = task.HideBar.Bool;
                packet.RollUpGantt = task.Rollup.Bool;
                packet.Name = task.Name;
                packet.Start = Utils.CheckDateCorrection(task.Start.Date.ToString("MM/dd/yyyy"));
                packet.Finish = Utils.CheckDateCorrection(task.Finish.Date.ToString("MM/dd/yyyy"));
                packet.Notes = task.NotesText ?? "";
                packet.Duration = task.Duration.ToString(lang);
                packet.Priority = task.Priority + "";
                packet.PercentComplete = task.PercentComplete + "";
                packet.Deadline = Utils.CheckDateCorrection(task.Deadline.Date.ToString("MM/dd/yyyy"));
                packet.TaskType = task.Type.TaskType+"";
                packet.WBSCode = task.WBS;
                // A task without its own calendar is reported with the literal text NONE.
                if(task.TaskCalendar != null)
                {
                    packet.Calendar = task.TaskCalendar.Name;
                }
                else
                {
                    packet.Calendar = "NONE";
                }
                packet.ConstraintType = task.ConstraintType.Type+"";
                packet.ConstraintDate = Utils.CheckDateCorrection(task.ConstraintDate.Date.ToString("MM/dd/yyyy"));

                SortedList sortedCustomFields = new SortedList();
                foreach (var customField in mppFile.Task_Custom_Fields)
                {
                    CustomField _customField = (CustomField)customField.Value;
                    int key = (int) customField.Key;
                    // A custom field is listed when it has a name or a nonzero CustomAttribute.
                    // Its display name is the column title, prefixed by the field's name when it
                    // has one: a field named Phase on column Text1 shows as "Phase ( Text1 )".
                    if (_customField.Name != string.Empty || _customField.CustomAttribute != 0)
                    {
                        string displayName = mppFile.Column_Titles.TASK_COLUMNS[key];
                        if (_customField.Name != string.Empty)
                            displayName = _customField.Name + " ( " + displayName + " )";
                        // The SortedList orders the fields by display name. Two fields with the
                        // same display name make Add throw, which turns the whole reply into an
                        // error packet.
                        sortedCustomFields.Add(displayName, key);
                    }
                }
                packet.CustomFields = new TaskPropertiesCustomField[sortedCustomFields.Count];
                int j = 0;
                foreach(var sortedCustomField in sortedCustomFields)
                {
                     int customFieldKey = (int)sortedCustomField.Value;
                     string customFieldDisplayName = (string)sortedCustomField.Key;
                     // Each value is the task's text for that column key, formatted with the
                     // file's OptionsViewDate.Default date setting and the loaded language.
                     string customFieldValue = task.GetTaskFieldText(customFieldKey, mppFile.OptionsViewDate.Default, lang);
                        TaskPropertiesCustomField customField = new TaskPropertiesCustomField();
                     customField.CustomFieldName = customFieldDisplayName;
                     customField.Value = customFieldValue;
                    packet.CustomFields[j] = customField;
                    j++;
                }

                // Each predecessor row gives the linked task's name, the relation's type text and
                // the linked task's display ID, not its UniqueID.
                MPPRelationList preds = task.Predecessors;
                TaskPropertiesPredecesor[] predecessors = new TaskPropertiesPredecesor[preds.Count];
                for (int i = 0; i < preds.Count; ++i)
                {
                    predecessors[i] = new TaskPropertiesPredecesor();
                    MPPRelation rel = preds[i];

                    predecessors[i].TaskName = rel.RelTask.Name;
                    predecessors[i].Type = rel.TypeString;
                    predecessors[i].ID = rel.RelTask.ID;
                }

                packet.Predecesors = predecessors;

                ArrayList assigments = task.ResourceAssignments;
                TaskPropertiesResources[] resources = new TaskPropertiesResources[assigments.Count];
                for(int i =0;i<assigments.Count;i++)
                {
                    resources[i] = new TaskPropertiesResources();
                    ResourceAssignment res = (ResourceAssignment)assigments[i];
                    resources[i].ResourceName = res.ResourceName;
                    // Work resources show the assignment's Work in the Units column, and other
                    // resource types show its Units. An assignment without a Resource leaves Units
                    // unset but still sends its name and cost.
                    if (res.Resource != null)
                    {
                        if (res.Resource.Type.ResourceType == MPPResourceTypeEnum.Work)
                        {
                            resources[i].Units = res.Work + "";
                        }
                        else
                        {
                            resources[i].Units = res.Units + "";
                        }
                    }
                    resources[i].Cost = res.Cost + "";
                }
                packet.Resources = resources;
                return packet;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }
        }

        [System.Web.Services.WebMethod]
        public static void SetTaskProperties(int taskId, String taskInfo)
        {
            TaskPropertiesPacket packet = new TaskPropertiesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ArrayList allTasks = mppFile.AllTasks;
                Task task = null;
                for (int i = 0; i < allTasks.Count; ++i)
                {
                    if (((Task)allTasks[i]).UniqueID == taskId)
                    {
                        task = (Task)allTasks[i];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Label keys for the task dialog, covering its tabs (General, Predecessors, Resources,
        /// Advanced, Notes, custom fields) and their columns. It is called only after the task is
        /// found and is not a recurring summary.
        /// </summary>
        public static void InitTaskPropertiesLangPackage(TaskPropertiesLangPacket lang, Lang language)
        {
            lang.TaskInformation = Utils.LangValue(language,"kFRMTaskInfo");
            lang.General = Utils.LangValue(language, "kFRMTaskInfo_Gen");
            lang.Predecessors = Utils.LangValue(language, "kFRMTaskInfo_Predecessors");
            lang.Resources = Utils.LangValue(language, "kFRMTaskInfo_Resources");
            lang.Advanced = Utils.LangValue(language, "kFRMTaskInfo_Adv");
            lang.Notes = Utils.LangValue(language, "kFRMTaskInfo_Notes");
            lang.CustomField = Utils.LangValue(language, "kInfo_CustomFields");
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
            lang.ResourceName = Utils.LangValue(language, "kResourceFieldColumn_ResourceName");
            lang.AssignmentOwner = Utils.LangValue(language, "kTaskInfo_AssignmentOwner");
            lang.Units = Utils.LangValue(language, "kReports_Simple_Units");
            lang.Cost = Utils.LangValue(language, "kTable_Cost");
            lang.Deadline = Utils.LangValue(language, "kFRMTaskInfo_Adv_Deadline");
            lang.ConstraintType = Utils.LangValue(language, "kFRMTaskInfo_Adv_ConstrType");
            lang.ConstraintDate = Utils.LangValue(language, "kFRMTaskInfo_Adv_ConstrDate");
            lang.TaskType = Utils.LangValue(language, "kFRMTaskInfo_Adv_TaskType");
            lang.Calendar = Utils.LangValue(language, "kFRMTaskInfo_Adv_Calendar");
            lang.WBSCode = Utils.LangValue(language, "kFRMTaskInfo_Adv_WBS");
            lang.MarkTaskAsMilestone = Utils.LangValue(language,"kFRMTaskInfo_Adv_Milestone");
            lang.CustomFieldName = Utils.LangValue(language, "kTaskInfo_CustomFieldName");
            lang.Value = Utils.LangValue(language, "kTaskInfo_Value");
        }

        /// <summary>
        /// Returns the recurrence details of the task with the given UniqueID. The language and
        /// file are loaded before the try, so failures there are not turned into an error packet,
        /// and the packet constructor receives both before any check.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static RecurringTaskInformationPacket RecurringTaskInformation(int taskId)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            RecurringTaskInformationPacket packet = new RecurringTaskInformationPacket(mppFile,lang);
            try
            {
                Task task = mppFile.getTaskByUniqueID(taskId);
                // && binds tighter than ||, so an error comes back for a missing task unless
                // Global.HPPMode is set, and for a found task that is not recurring or has no
                // RecurringTask. In HPP mode a missing task reaches SetValues as null.
                if (task == null && !Global.HPPMode ||
                    task != null && (!task.Recurring || task.RecurringTask == null))
                {
                    packet.Error = true;
                    packet.ErrorMessage = "Invalid id!";
                    return packet;
                }
                packet.SetValues(task);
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
        /// Builds the language picker: its labels, the current language's name as the default, and
        /// the name of every language file in the Languages folder resolved against the current
        /// request path.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static ChangeLanguagePacket ChangeLanguageDialog()
        {
            ChangeLanguagePacket packet = new ChangeLanguagePacket();
            try
            {
                Lang language = Utils.LoadLanguage();
                packet.CancelButton = Utils.LangValue(language, "kCancel");
                packet.OkButton = Utils.LangValue(language, "kOK");
                packet.SelectLanguage = Utils.LangValue(language, "kFRMSelectLanguage");
                packet.title = Utils.LangValue(language, "kFRMSelectLanguage");
                packet.DefaultLanguage = language.Language;
                string languageDir = HttpContext.Current.Server.MapPath(".\\Languages\\");
                DirectoryInfo info = new DirectoryInfo(languageDir);
                FileInfo[] files = info.GetFiles();
                Lang _language = null;
                ArrayList languages = new ArrayList();
                for (int i = 0; i < files.Length; ++i)
                {
                    // Only files whose name starts with a letter are read. Each one is parsed in
                    // full with LoadLangFile just to get its Language name, and one whose loading
                    // throws turns the whole reply into an error.
                    if (Char.IsLetter(files[i].Name[0]))
                    {
                        _language = new Lang();
                        _language.LoadLangFile(StreamUtils.GetReadStream(files[i].FullName));
                        languages.Add(_language.Language);
                    }
                }

                // Names are copied into the string array in the order GetFiles returned the files,
                // which Directory listings do not guarantee to be sorted.
                packet.Languages = new string[languages.Count];
                for (int i = 0; i < languages.Count; ++i)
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
        /// Switches the user's language. When Utils.LoadLanguage returns a language for the given
        /// name, it is stored in the session under "language" and in a cookie, then OpenFile runs.
        /// A name for which it returns null gives a plain success packet and changes nothing.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SuccessPacket ChangeLanguageTo(String lang)
        {
            SuccessPacket packet = new SuccessPacket();
            try
            {
                Lang language = Utils.LoadLanguage(lang);
                HttpResponse response = HttpContext.Current.Response;
                if (language != null)
                {

                    HttpSessionState session = HttpContext.Current.Session;
                    // Without a session, neither the session entry nor the cookie is written, yet
                    // OpenFile is still called.
                    if (session != null)
                    {
                        session["language"] = language;
                        Utils.SetLanguageCookie(response,lang);
                    }
                    OpenFile();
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
        /// Fills the Go To dialog's captions, buttons and four message texts from the loaded
        /// language. The ID label is the fixed text "ID" rather than a language entry.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static InitGoToDialog InitGoToDialog()
        {
            InitGoToDialog packet = new InitGoToDialog();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                packet.Cancel = Utils.LangValue(lang, "kCancel");
                packet.DateLabel = Utils.LangValue(lang, "kFRMGoTo_Date");
                packet.ID = "ID";
                packet.Name = Utils.LangValue(lang, "kFRMGoTo");
                packet.OK = Utils.LangValue(lang, "kOK");
                packet.message1 = Utils.LangValue(lang, "kFRMGoTo_Message1");
                packet.message2 = Utils.LangValue(lang, "kFRMGoTo_Message2");
                packet.message3 = Utils.LangValue(lang, "kFRMGoTo_Message3");
                packet.message4 = Utils.LangValue(lang, "kFRMGoTo_Message4");
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }            
            return packet;
        }
    }
}
