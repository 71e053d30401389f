/*
 * Static web methods on the Views page, called from client script, that gather localized labels
 * and values from the session's project file, save the options dialog's choices, start an online
 * presentation and list server folders. Most of them load the language with Utils.LoadLanguage,
 * open the project through Utils.OpenMppFile with two empty strings, and fill a packet object. Six
 * of them catch every exception and return it as Error plus ErrorMessage in the packet.
 * SetOptions, StartPresentation and StartOnlinePresentation do not catch exceptions, so their
 * failures reach the caller as web method faults. The shared state is the ASP.NET session and
 * PresentationManager.Instance, which tracks users by session ID; StartPresentation only reports
 * that state, while StartOnlinePresentation creates and changes it.
 */
namespace Velvario.Web
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Web;
    using System.Web.Services;
    using System.Web.UI;
    using Velvario.MPPPCL.Mpp;
    using Velvario.MPPPCL.Support.Collections;
    using Velvario.Web;
    using Velvario.Web.AJAX;
    using Velvario.Web.Presentations;

    /// <summary>
    /// Summary description for Views.
    /// </summary>
    public partial class Views : Page
    {
        /// <summary>
        /// Saves the options dialog. Each value becomes a cookie with path "/" that expires one
        /// year after the call. Every value except the date format and the 3D setting is also
        /// written to the session under the same key as its cookie, so the current session sees the
        /// new value at once.
        /// </summary>
        [WebMethod]
        public static void SetOptions(int dateFormat, bool show3D, string collaborateUsing, string projectServerURL, int userAccount, string username, string sharepointURL)
        {
            Lang lang = Utils.LoadLanguage();
            // The project file is opened here only so its OptionsViewDate can turn the client's
            // date format number into an ID.
            MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

            HttpCookie cookie = null;

            // GetID maps the incoming number to an ID, and that ID becomes the file's default. The
            // cookie stores the default's string form, not the number the client sent.
            file.OptionsViewDate.Default = file.OptionsViewDate.GetID(dateFormat);
            cookie = new HttpCookie("OptionsDateFormat", file.OptionsViewDate.Default.ToString());
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);

            // bool.ToString writes "True" or "False" with a capital letter. The Windows account
            // flag below uses lowercase "true" and "false" instead.
            cookie = new HttpCookie("Options3DBars", show3D.ToString());
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);


            HttpContext.Current.Session["MSPCCollaborateUsing"] = collaborateUsing;
            cookie = new HttpCookie("MSPCCollaborateUsing", collaborateUsing);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);

            HttpContext.Current.Session["MSPCProjectServerURL"] = projectServerURL;
            cookie = new HttpCookie("MSPCProjectServerURL", projectServerURL);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);

            // Only userAccount 0 counts as a Windows account and gives "true"; any other value,
            // such as 1 or -1, gives "false".
            string isWindowsUserAccount = (userAccount == 0) ? "true" : "false";
            HttpContext.Current.Session["MSPCWindowsUserAccount"] = isWindowsUserAccount;
            cookie = new HttpCookie("MSPCWindowsUserAccount", isWindowsUserAccount);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);

            HttpContext.Current.Session["MSPCUsername"] = username;
            cookie = new HttpCookie("MSPCUsername", username);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);

            // A new MPPCentral object replaces whatever was stored under this key each time the
            // options are saved.
            HttpContext.Current.Session["MSPCentral"] = new EltaVo.MPPCentral();

            HttpContext.Current.Session["SharepointURL"] = sharepointURL;
            // The SharePoint authorization state is likewise replaced by a new SharepointOnline
            // object on every save. Only the URL is kept in a cookie.
            HttpContext.Current.Session["SharepointAuthorizationState"] = new EltaVo.SharepointOnline();
            cookie = new HttpCookie("SharepointURL", sharepointURL);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// Builds the project information dialog: localized labels plus the header's start, finish
        /// and status dates, its calendar and its priority. Any failure is returned in the packet's
        /// error fields.
        /// </summary>
        [WebMethod]
        public static InitProjectInformationPacket ProjectInformation()
        {
            InitProjectInformationPacket result = new InitProjectInformationPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                ProjectHeader head = file.ProjectHeader;

                result.LangCalendar = Utils.LangValue(lang, "kFRMProperties_Calendar");
                result.LangCurrentdate = Utils.LangValue(lang, "kFRMProperties_Currentdate");
                result.LangFinishdate = Utils.LangValue(lang, "kFRMProperties_Finishdate");
                result.LangPriority = Utils.LangValue(lang, "kFRMProperties_Priority");
                result.LangSchedulefrom = Utils.LangValue(lang, "kFRMProperties_Schedulefrom");
                result.LangStartdate = Utils.LangValue(lang, "kFRMProperties_Startdate");
                // Only this label has backslash-escaped apostrophes turned into plain apostrophes
                // before it is sent to the client.
                result.LangStatusdate = Utils.LangValue(lang, "kFRMProperties_Statusdate").Replace("\\'", "'");

                // In .NET, the "/" in a custom format is replaced by the current culture's date
                // separator. The output therefore follows month/day/year order but may not contain
                // slashes. Each date then passes through Utils.CheckDateCorrection.
                result.FinishDate = Utils.CheckDateCorrection(head.FinishDate.ToString("MM/dd/yyyy"));
                result.StartDate = Utils.CheckDateCorrection(head.StartDate.ToString("MM/dd/yyyy"));
                result.Calendar = head.Calendar.ToString();
                result.Priority = head.Priority.ToString();
                result.StatusDate = Utils.CheckDateCorrection(head.DateStatus.ToString("MM/dd/yyyy"));
                
                // StartSoon selects one of two label pairs. When it is true, the "start"
                // schedule-from text goes with the "soon" task label; when it is false, the
                // "finish" text goes with the "late" task label.
                if(head.StartSoon)
                {
                    result.ScheduleForm = Utils.LangValue(lang, "kFRMProperties_Schedulefrom_start");
                    result.LabelTask = Utils.LangValue(lang, "kFRMProperties_Schedulefrom_soon");
                }
                else
                {
                    result.ScheduleForm =Utils.LangValue(lang, "kFRMProperties_Schedulefrom_finish");
                    result.LabelTask = Utils.LangValue(lang, "kFRMProperties_Schedulefrom_late");
                }

                result.title = Utils.LangValue(lang, "kProject_Information");
                result.LangClose = Utils.LangValue(lang, "kFile_Close");
            }
            catch (Exception ex)
            {
                // Labels assigned before the exception stay in the packet; the client receives
                // only the exception message.
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Prepares the start-presentation dialog without registering a user or starting anything.
        /// A session that is already presenting gets its presentation URL and Message2. A session
        /// with no user, or with a user who is not presenting, gets an empty URL and Message3.
        /// </summary>
        [WebMethod]
        public static InitStartPresentationPacket StartPresentation()
        {
            InitStartPresentationPacket result = new InitStartPresentationPacket();

            Lang lang = Utils.LoadLanguage();
            result.titleLabel = Utils.LangValue(lang, "kShare_StartOnlinePresentation");
            result.onlinePresentationURLLabel = Utils.LangValue(lang, "kShare_OnlinePresentationURL");
            result.startPresentationButtonText = Utils.LangValue(lang, "kShare_StartOnlinePresentation");
            result.actionButtonLabel = Utils.LangValue(lang, "kOK");
            result.statusLabelSucces = Utils.LangValue(lang, "kShare_Start_Message1");
            result.copyURLButtonText = Utils.LangValue(lang, "kShare_CopyURL");

            string sessionID = HttpContext.Current.Session.SessionID;

            if (PresentationManager.Instance.HasUser(sessionID))
            {
                User tmpUser = PresentationManager.Instance.GetUser(sessionID);

                if (tmpUser.IsInAPresentation)
                {
                    result.onlinePresentationURLResponse = tmpUser.CurrentPresentation.PresentationUrl;
                    result.statusLabel = Utils.LangValue(lang, "kShare_Start_Message2");
                }
                else
                {
                    result.onlinePresentationURLResponse = "";
                    result.statusLabel = Utils.LangValue(lang, "kShare_Start_Message3");
                }
            }
            else
            {
                result.onlinePresentationURLResponse = "";
                result.statusLabel = Utils.LangValue(lang, "kShare_Start_Message3");
            }

            return result;
        }

        /// <summary>
        /// Starts an online presentation for the calling session, or returns the URL of the one it
        /// already runs. A failure is returned as text that begins with "~", so the client tells an
        /// error from a URL by its first character.
        /// </summary>
        [WebMethod]
        public static string StartOnlinePresentation()
        {
            string sessionID = HttpContext.Current.Session.SessionID;
            User user = null;

            // GetUser is called again for each use rather than being kept in a variable, so every
            // use reads the manager's current entry for the session.
            if (PresentationManager.Instance.HasUser(sessionID) && PresentationManager.Instance.GetUser(sessionID).IsInAPresentation)
            {
                return PresentationManager.Instance.GetUser(sessionID).CurrentPresentation.PresentationUrl;
            }
            else
            {
                if (PresentationManager.Instance.HasUser(sessionID))
                {
                    user = PresentationManager.Instance.GetUser(sessionID);
                    // A known user who is not presenting gets a fresh seed before the start check.
                    // An unknown session is registered with a new User built on a fresh seed.
                    user.Seed = PresentationManager.Instance.NewSeedValue;
                }
                else
                {
                    user = new User(sessionID, PresentationManager.Instance.NewSeedValue);
                    PresentationManager.Instance.AddUser(user);
                }

                if (user.CanStartNewPresentation.Error)
                {
                    // The "~" prefix marks an error, for example "~" followed by the message from
                    // CanStartNewPresentation.
                    return "~" + user.CanStartNewPresentation.ErrorMessage;
                }
                else
                {
                    // Once the presentation has started, its project file and language are copied
                    // into the session under the "mppFile" and "lang" keys.
                    user.StartNewPresentation();

                    HttpContext.Current.Session["mppFile"] = user.CurrentPresentation.MppFile;
                    HttpContext.Current.Session["lang"] = user.CurrentPresentation.Language;

                    string presUrl = user.CurrentPresentation.PresentationUrl;
                    // The presentation ID is the text after the last '='; for example,
                    // "...?id=ab12" gives "ab12". If the URL has no '=', LastIndexOf returns -1
                    // and the whole URL is stored.
                    HttpContext.Current.Session["presentationId"] = presUrl.Substring(presUrl.LastIndexOf('=') + 1);

                    // A newly started presentation returns PresentationProposedUrl, while the
                    // branch for a presentation already running returns PresentationUrl.
                    return user.PresentationProposedUrl;
                }
            }
        }        

        /// <summary>
        /// Fills the file properties dialog with labels and header summary values. Each value
        /// passes through GetStringForm with "" as its fallback.
        /// </summary>
        [WebMethod]
        public static FilePropertiesPacket GetFilePropertiesPacket()
        { 
            FilePropertiesPacket packet = new FilePropertiesPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                packet.Properties = Utils.LangValue(lang, "kFRMProperties");
                packet.Summary = Utils.LangValue(lang, "kFRMProperties_Summary");
                packet.Contents = Utils.LangValue(lang, "kFRMProperties_Contents");
                packet.Title = Utils.LangValue(lang, "kFRMProperties_Title");
                packet.Subject = Utils.LangValue(lang, "kFRMProperties_Subject");
                packet.Author = Utils.LangValue(lang, "kFRMProperties_Author");
                packet.Manager = Utils.LangValue(lang, "kFRMProperties_Manager");
                packet.Company = Utils.LangValue(lang, "kFRMProperties_Company");
                packet.Category = Utils.LangValue(lang, "kFRMProperties_Category");
                packet.Keywords = Utils.LangValue(lang, "kFRMProperties_Keywords");
                packet.Comments = Utils.LangValue(lang, "kFRMProperties_Comments");
                packet.HyperLink = Utils.LangValue(lang, "kFRMProperties_Hyperlink");
                packet.Document = Utils.LangValue(lang, "kFRMProperties_Document");

                // The file name shown starts as the project tab text, but it is replaced by the
                // file name with its extension when the tab equals that name without its last four
                // characters.
                string projectTab = file.ProjectHeader.ProjectTab;
                string path = file.mFileName;
                // Removing everything up to the last backslash leaves only the file name. With no
                // backslash, pos is -1 and the whole string is kept.
                int pos = path.LastIndexOf('\\');
                if (pos >= 0) path = path.Remove(0, pos + 1);

                // Example: the file "C:\plans\Build.mpp" reduces to "Build.mpp"; a tab of "Build"
                // matches "Build" and is shown as "Build.mpp", while a tab of "Phase 1" stays as
                // it is. The length check stops a name shorter than four characters from reaching
                // Substring with a negative length.
                if (path.Length >= 4 && projectTab == path.Substring(0, path.Length - 4)) projectTab = path;
                packet.FileName = Utils.GetStringForm(projectTab, "");

                packet.SubjectValue = Utils.GetStringForm(file.ProjectHeader.Subject, "");
                packet.AuthorValue = Utils.GetStringForm(file.ProjectHeader.Author, "");
                packet.ManagerValue = Utils.GetStringForm(file.ProjectHeader.Manager, "");
                packet.CompanyValue = Utils.GetStringForm(file.ProjectHeader.Company, "");
                packet.CategoryValue = Utils.GetStringForm(file.ProjectHeader.Category, "");
                packet.KeywordsValue = Utils.GetStringForm(file.ProjectHeader.Keywords, "");
                packet.CommentsValue = Utils.GetStringForm(file.ProjectHeader.Comments, "");
                packet.HyperLinkValue = Utils.GetStringForm(file.ProjectHeader.HyperlinkBase, "");

                packet.DocumentContents = Utils.GetStringForm(file.ProjectHeader.DocumentContents, "");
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
        /// Supplies the Open, Cancel and server link labels for the folder browsing dialog. A
        /// failure is returned in the packet's error fields.
        /// </summary>
        [WebMethod]
        public static InitMppFolderPathPacket GetMppFolderPathPacket()
        {
            InitMppFolderPathPacket packet = new InitMppFolderPathPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                packet.Open = Utils.LangValue(lang, "kOpen");
                packet.Cancel = Utils.LangValue(lang, "kCancel");
                packet.MppFolderPath = Utils.LangValue(lang, "kFile_ServerLink");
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
        /// Lists one server folder as HTML table rows in packet.Options: subfolders first, then
        /// .mpp files. A path rejected by IsServerLinkPath raises UnauthorizedAccessException,
        /// which the catch below returns as the packet's error message.
        /// </summary>
        [WebMethod]
        public static MppFolderPacket BrowseMppFolder(string path)
        {
            MppFolderPacket packet = new MppFolderPacket();

            try
            {
                if (!InitMppFolderPathPacket.IsServerLinkPath(path)) throw new UnauthorizedAccessException("The path is not in a server folder: " + path);
                // GetDirectories and GetFiles return full paths. Each full path becomes the row
                // id, and the visible cell shows only the part after the last backslash.
                string[] directories = System.IO.Directory.GetDirectories(path);
                string[] files = System.IO.Directory.GetFiles(path);

                // These three lists are parallel: index i in names, sizes and icons always
                // describes the same entry, because every loop adds to all three together.
                ArrayList names = new ArrayList();
                ArrayList sizes = new ArrayList();
                ArrayList icons = new ArrayList();

                for (int i = 0; i < directories.Length; i++)
                {
                    names.Add(directories[i]);
                    sizes.Add(InitMppFolderPathPacket.GetDirectorySize(directories[i]));
                    icons.Add("Images/Folder.ico");
                }

                for (int i = 0; i < files.Length; i++)
                {
                    // The extension test compares the last four characters and is case-sensitive,
                    // so "plan.mpp" is listed and "PLAN.MPP" is not.
                    if (files[i].Substring(files[i].Length - 4) == ".mpp")
                    {
                        names.Add(files[i]);
                        System.IO.FileInfo map = new System.IO.FileInfo(files[i]);
                        sizes.Add(map.Length);
                        icons.Add("Images/ProjectViewer.ico");
                    }
                }

                for (int i = 0; i < names.Count; i++)
                {
                    // Convert.ToInt64 unboxes whatever the list holds: directory sizes from
                    // GetDirectorySize and long lengths from FileInfo.
                    string size = InitMppFolderPathPacket.GetDirectorySizeString(Convert.ToInt64(sizes[i]));
                    // The rows are concatenated onto Options, and each one calls
                    // MppFolderPathHandler when clicked.
                    packet.Options += "<tr id='" + names[i].ToString() + "' class='LinksBetweenSelectable' onclick='MppFolderPathHandler()'>" + 
                                      "<td><td><img height='17px' src=" + icons[i].ToString() + ">" +
                                      "<td align=left>" + names[i].ToString().Substring(names[i].ToString().LastIndexOf('\\') + 1) + "" +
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
        /// Looks up a resource by its ID field and fills the resource information packet. The loop
        /// scans the list rather than indexing by position, because IDs need not match list
        /// positions.
        /// </summary>
        [WebMethod]
        public static ResourcePropertiesPacket ResourceProperties(int resourceId)
        { 
            ResourcePropertiesPacket packet = new ResourcePropertiesPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                ArrayList resources = file.AllResources;
                // An ID larger than the number of resources is rejected before the scan. For
                // example, with 5 resources an ID of 7 returns "Invalid id" at once. An ID that
                // passes this check can still match nothing and get the same message below.
                if (resourceId > resources.Count)
                {
                    packet.Error = true;
                    packet.ErrorMessage = "Invalid id";
                    return packet;
                }

                Resource res = null;
                for(int i = 0; i < resources.Count; i++)
	            {
                    if(((Resource)resources[i]).ID == resourceId)
                    {
                        res = (Resource)resources[i];
                        break;
                    }
	            }

                // A resource that is found but flagged IsNull is treated the same as a missing
                // one.
                if(res == null || res.IsNull)
                {
                    packet.Error = true;
                    packet.ErrorMessage = "Invalid id";
                    return packet;
                }


                InitResourcePropertiesLangPackage(packet.Lang, lang);
                
                
                // A null Generic value is reported as false.
                if (res.Generic == null)
                    packet.Generic = false;
                else
                    packet.Generic = res.Generic.Bool;
                // Budget is always sent as false and the default assignment owner as an empty
                // string, whatever the resource holds.
                packet.Budget = false;
                packet.Inactive = res.Inactive.Bool;
                packet.ResourceName = res.Name;
                packet.Notes = res.NotesText;
                packet.CostAcrrual = res.AccrueAt.ToString();
                packet.DefaultAssigmentOwner = "";
                packet.MaterialLabel = res.MaterialLabel;
                packet.Code = res.Code.ToString();
                packet.Initials = res.Initials;
                packet.Group = res.Group;
                packet.Type = res.Type.ToString();
                packet.Email = res.EmailAddress;
                packet.WindowsAccount = res.WindowsUserAccount;
                // When the resource has no booking type, a Proposed booking type is assigned to
                // the resource object itself before it is reported, so the resource in memory
                // changes as a side effect of this read.
                if (res.BookingType != null)
                    packet.BookingType = res.BookingType.ToString();
                else
                {
                    res.BookingType = new MPPBookingType(file, MPPBookingTypeEnum.Proposed);
                    packet.BookingType = res.BookingType.ToString();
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
        /// Fills the given language packet in place. Most labels come from the language table, but
        /// the availability and rate headings are fixed English strings.
        /// </summary>
        public static void InitResourcePropertiesLangPackage(ResourcePropertiesLangPacket lang, Lang language)
        {
            lang.General = Utils.LangValue(language, "kFRMTaskInfo_Gen");
            lang.Notes = Utils.LangValue(language, "kFRMTaskInfo_Notes"); 
            lang.CustomField = Utils.LangValue(language, "kFRMTaskInfo_Custom");

            lang.OK = Utils.LangValue(language, "kOK");
            lang.Cancel = Utils.LangValue(language, "kCancel");

            lang.Type = Utils.LangValue(language, "kFRMResourceInfo_Gen_Type");

            lang.ResourceName = Utils.LangValue(language, "kFRMResourceInfo_Gen_Name");
            lang.Units = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Units");
            lang.Cost = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Cost");
            lang.CustomFieldName = Utils.LangValue(language, "kFRMTaskInfo_Custom_Name");
            lang.Value = Utils.LangValue(language, "kFRMTaskInfo_Custom_Value");

            lang.ResourceInformation = Utils.LangValue(language, "kFRMResourceInfo");
            lang.CostAccrue = Utils.LangValue(language, "kFRMResourceInfo_Costs_Cost");
            lang.CostRateTable = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Rate");
            lang.CostRateInfo = Utils.LangValue(language, "");

            lang.Initials = Utils.LangValue(language, "kFRMResourceInfo_Gen_Initials");
            lang.Group = Utils.LangValue(language, "kFRMResourceInfo_Gen_Group");
            lang.Code = Utils.LangValue(language, "kFRMResourceInfo_Gen_Code");
            lang.WindowsAccount = Utils.LangValue(language, "kFRMResourceInfo_Gen_Account");
            lang.BookingType = Utils.LangValue(language, "kFRMResourceInfo_Gen_Booking");
            lang.MaterialLabel = Utils.LangValue(language, "kFRMResourceInfo_Gen_Material");
            lang.DefaultAssigment = Utils.LangValue(language, "kFRMResourceInfo_Gen_Owner");

            lang.ResourceAvailability = "Resource availability:";
            lang.AvailableFrom = "Available from";
            lang.AvailableTo = "Available to";
            lang.Generic = Utils.LangValue(language, "RESOURCE_GENERIC");
            lang.Budget = Utils.LangValue(language, "RESOURCE_BUDGET");
            lang.Inactive = Utils.LangValue(language, "RESOURCE_INACTIVE");

            lang.EffectiveDate = "Effective date";
            lang.StandardRate = "Standard rate";
            lang.OvertimeRate = "Overtime rate";
            lang.PerUseCost = "Per use cost";
        }

        /// <summary>
        /// Finds an assignment by a 1-based position across one combined sequence. The sequence
        /// begins with the unassigned tasks, meaning tasks whose single assignment has an empty
        /// resource name, and continues with each resource's assignments in AllResources order.
        /// </summary>
        [WebMethod]
        public static AssignmentInformationPacket AssignmentProperties(int assigmnetId)
        {
            AssignmentInformationPacket packet = new AssignmentInformationPacket();
            
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                ArrayList tasks = file.AllTasks;
                ArrayList unassignedTasks = new ArrayList();

                for (int i = 0; i < tasks.Count; i++)
                {
                    ArrayList assigm = ((Task)tasks[i]).ResourceAssignments;
                    if (assigm.Count == 1 && ((ResourceAssignment)assigm[0]).ResourceName == "")
                        unassignedTasks.Add((Task)tasks[i]);
                }

                ArrayList resources = file.AllResources;
                ResourceAssignment currentAssignment = null;

                // Example: with 2 unassigned tasks and resources holding 3 and 4 assignments, ID 4
                // becomes 2 and picks the first resource's item at index 1. ID 7 becomes 5, then 2
                // after the first resource, and picks the second resource's item at index 1. ID 2
                // picks the second unassigned task's only assignment.
                if (assigmnetId > unassignedTasks.Count)
                {
                    assigmnetId -= unassignedTasks.Count;

                    for (int i = 0; i < resources.Count; i++)
                    {
                        Resource res = (Resource)resources[i];
                        if (res.ResourceAssignments.Count >= assigmnetId)
                        {
                            currentAssignment = (ResourceAssignment)res.ResourceAssignments[assigmnetId - 1];
                            break;
                        }
                        else
                            assigmnetId -= res.ResourceAssignments.Count;
                    }
                }
                else
                {
                    // An ID of 0 or below gives index -1 here. The ArrayList then throws, and the
                    // catch returns the exception message as the packet's error.
                    Task task = (Task)unassignedTasks[assigmnetId - 1];
                    currentAssignment = (ResourceAssignment)task.ResourceAssignments[0];
                }


                // When the resources run out before the remaining count is reached, nothing is
                // found. Only the labels and a task name looked up with the reduced ID are
                // returned.
                if (currentAssignment == null)
                {
                    InitAssignmentPropertiesLangPackage(packet.Lang, lang);
                    packet.Task = ((Task)unassignedTasks[assigmnetId - 1]).Name; 
                    return packet;
                }
                InitAssignmentPropertiesLangPackage(packet.Lang, lang);

                packet.ActualCost = currentAssignment.ActualCost.ToString();

                // Missing actual dates are sent as empty strings. A missing Start or Finish is
                // simply left unset.
                if (currentAssignment.ActualFinish != null)
                    packet.ActualFinish = Utils.CheckDateCorrection(currentAssignment.ActualFinish.Date.ToString("MM/dd/yyyy"));
                else
                    packet.ActualFinish = "";

                if (currentAssignment.ActualStart != null)
                    packet.ActualStart = Utils.CheckDateCorrection(currentAssignment.ActualStart.Date.ToString("MM/dd/yyyy"));
                else
                    packet.ActualStart = "";

                packet.ActualWork = currentAssignment.ActualWork.ToString(lang);
                
                packet.AssignmentOwner = "";

                packet.BookingType = "";

                packet.Cost = currentAssignment.Cost.ToString();

                packet.CostRateTable = "";

                if (currentAssignment.Finish != null)
                    packet.Finish = Utils.CheckDateCorrection(currentAssignment.Finish.Date.ToString("MM/dd/yyyy"));

                packet.Notes = currentAssignment.NotesText;

                // Remaining work is Work minus ActualWork in MppValue units, scaled by 100 for the
                // MPPWork constructor and then formatted with the language like the other work
                // values.
                MPPWork actuals = new MPPWork(file, (currentAssignment.Work.MppValue - currentAssignment.ActualWork.MppValue) * 100.0);
                packet.RemainingWork = actuals.ToString(lang);

                // An empty resource name is shown as "Unasigned".
                packet.Resource = Utils.GetStringForm(currentAssignment.ResourceName, "Unasigned");

                if (currentAssignment.Start != null)
                    packet.Start = Utils.CheckDateCorrection(currentAssignment.Start.Date.ToString("MM/dd/yyyy"));
                
                packet.Task = currentAssignment.TaskName;
                
                packet.Units = Utils.GetStringForm(currentAssignment.Units.ToString(), "");
                
                packet.Work = Utils.GetStringForm(currentAssignment.Work.ToString(lang), "0h");
                int workComplete = 0;
                // The percentage is truncated to an integer; for example, 3 actual out of 8 gives
                // 37.5, which is shown as "37%". When Work is zero, the division is skipped and
                // the result is "0%".
                if (currentAssignment.Work.MppValue != 0.0) workComplete = (int)(currentAssignment.ActualWork.MppValue * 100.0 / currentAssignment.Work.MppValue);
                packet.WorkComplete = workComplete.ToString() + "%";
                if (currentAssignment.WorkContour != null) packet.WorkContour = currentAssignment.WorkContour.WorkContour.ToString();
                else packet.WorkContour = "";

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
        /// Fills the assignment dialog labels in place. AssignmentProperties calls it on both of
        /// its return paths, the normal one and the one that finds no assignment.
        /// </summary>
        public static void InitAssignmentPropertiesLangPackage(AssignmentInformationLanguagePacket lang, Lang language)
        {
            lang.General = Utils.LangValue(language, "kFRMTaskInfo_Gen");
            lang.Notes = Utils.LangValue(language, "kFRMTaskInfo_Notes"); ;

            lang.Title = Utils.LangValue(language, "kFRMAssignmentInfo");
            lang.Close = Utils.LangValue(language, "kFile_Close");
            lang.ActualCost = Utils.LangValue(language, "kFRMAssignmentInfo_Tracking_ActualCost");
            lang.ActualFinish = Utils.LangValue(language, "kFRMAssignmentInfo_Tracking_ActualFinish");
            lang.Units = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Units");
            lang.Cost = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Cost");
            lang.ActualStart = Utils.LangValue(language, "kFRMAssignmentInfo_Tracking_ActualStart");
            lang.ActualWork = Utils.LangValue(language, "kFRMAssignmentInfo_Tracking_ActualWork");
            lang.AssignmentOwner = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Owner");
            lang.BookingType = Utils.LangValue(language, "TASK_BOOKING_TYPE");
            lang.CostRateTable = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Rate");
            lang.RemainingWork = Utils.LangValue(language, "kFRMAssignmentInfo_Tracking_RemainingWork");
            lang.Resource = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Resource");
            lang.Start = Utils.LangValue(language, "RESOURCE_START");
            lang.Finish = Utils.LangValue(language, "RESOURCE_FINISH");
            lang.Task = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Task");
            lang.Tracking = Utils.LangValue(language, "kFRMAssignmentInfo_Tracking");
            lang.WorkComplete = Utils.LangValue(language, "kFRMAssignmentInfo_Tracking_PercentWork");
            lang.WorkContour = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Contour");
            lang.Work = Utils.LangValue(language, "kFRMAssignmentInfo_Gen_Work");
        }
    }
}
