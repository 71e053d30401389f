/*
 * Static page methods answer AJAX calls for the task and resource forms, usage-view period
 * navigation, licensed logon and logoff, list pagination and shared presentations. The data
 * methods share one path: load the language with Utils.LoadLanguage, open the current project
 * through Utils.OpenMppFile with empty arguments, look up the task, resource or view, then copy
 * values into a packet whose Error and ErrorMessage carry any exception text. Session state ties
 * the calls together: GoToPage writes the page that PaginationModel later reads, and the
 * presentation methods read and clear "presentationId" and "mppFile".
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using System.Security.Policy;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Velvario.Web.AJAX;
using Velvario.Web.View;
using Velvario.Web.Presentations;
#endregion

namespace Velvario.Web
{
    public partial class Views : System.Web.UI.Page
    {
        /// <summary>
        /// Builds one work row per resource assignment of the task. The loop length comes from
        /// task.ResourceNames, but index i reads task.ResourceAssignments, so both collections must
        /// have the same length and order. Work, actual, baseline and overtime values are formatted
        /// with the loaded language.
        /// </summary>
        [WebMethod]
        public static TaskFormResourceWorkPacket GetTaskFormResourceWorkTable(int taskId)
        {
            TaskFormResourceWorkPacket packet = new TaskFormResourceWorkPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Task task = Utils.GetTaskWithID(mppFile, taskId);

                // An unknown task id gives an empty packet with Error left unset, so the client
                // sees an empty table rather than an error.
                if (task == null)
                {
                    return packet;
                }

                int resNamesCount = task.ResourceNames.Count();
                if (resNamesCount > 0)
                {
                    // Each pass casts the i-th assignment again for every field it reads; all
                    // fields of one row come from the same assignment.
                    for (int i = 0; i < resNamesCount; i++)
                    {
                        ResourceWorkItem item = new ResourceWorkItem();
                        item.ID = ((ResourceAssignment)task.ResourceAssignments[i]).ResourceUniqueID;
                        item.ResourceName = ((ResourceAssignment)task.ResourceAssignments[i]).ResourceName;
                        item.Work = ((ResourceAssignment)task.ResourceAssignments[i]).Work.ToString(lang);
                        item.Units = ((ResourceAssignment)task.ResourceAssignments[i]).Units.ToString();
                        MPPWork actualWork = ((ResourceAssignment)task.ResourceAssignments[i]).ActualWork;
                        // Actual and remaining work are filled only when actual work exists;
                        // without it both stay at the item's defaults. The remaining value is the
                        // MPPWork difference Work minus ActualWork, formatted without the language
                        // argument.
                        if (actualWork != null)
                        {
                            item.ActualWork = actualWork.ToString(lang);
                            item.RemainingWork = (((ResourceAssignment)task.ResourceAssignments[i]).Work - actualWork).ToString();

                        }

                        // Baseline and overtime work are optional on an assignment and are copied
                        // only when present.
                        MPPWork blWork = ((ResourceAssignment)task.ResourceAssignments[i]).BaselineWork;
                        if (blWork != null)
                        {
                            item.BaselineWork = blWork.ToString(lang);
                        }
                        MPPWork otWork = ((ResourceAssignment)task.ResourceAssignments[i]).OvertimeWork;
                        if (otWork != null)
                        {

                            item.OvertimeWork = otWork.ToString(lang);
                        }

                        packet.ResourceWorkItems.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows added before the exception stay in the returned packet, so the client can
                // get a partial table together with Error set.
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
                return packet;
            }

            return packet;
        }

        /// <summary>
        /// Cost version of the task-form table, with the same row loop and the same reliance on
        /// ResourceNames and ResourceAssignments lining up by index. Costs are read through the
        /// inner Cost value of each MPPCost.
        /// </summary>
        [WebMethod]
        public static TaskFormResourceCostPacket GetTaskFormResourceCostTable(int taskId)
        {
            TaskFormResourceCostPacket packet = new TaskFormResourceCostPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Task task = Utils.GetTaskWithID(mppFile, taskId);

                // An unknown task id returns an empty packet without an error flag.
                if (task == null)
                {
                    return packet;
                }

                int resNamesCount = task.ResourceNames.Count();
                if (resNamesCount > 0)
                {
                    for (int i = 0; i < resNamesCount; i++)
                    {
                        ResourceCostItem item = new ResourceCostItem();
                        item.ID = ((ResourceAssignment)task.ResourceAssignments[i]).ResourceUniqueID;
                        item.ResourceName = ((ResourceAssignment)task.ResourceAssignments[i]).ResourceName;
                        item.Units = ((ResourceAssignment)task.ResourceAssignments[i]).Units.ToString();
                        // Cost is read without a null check, unlike the baseline and actual costs
                        // below, so an assignment without a cost object throws and ends the whole
                        // table in the catch block.
                        item.Cost = ((ResourceAssignment)task.ResourceAssignments[i]).Cost.Cost.ToString();


                        MPPCost blCost = ((ResourceAssignment)task.ResourceAssignments[i]).BaselineCost;
                        if (blCost != null)
                        {
                            item.BaselineCost = blCost.Cost.ToString();
                        }
                        // Remaining cost is total cost minus actual cost when an actual cost
                        // exists; for example a cost of 500 with 200 actual gives "300". With no
                        // actual cost, the whole cost counts as remaining.
                        MPPCost actualCost = ((ResourceAssignment)task.ResourceAssignments[i]).ActualCost;
                        if (actualCost != null)
                        {

                            item.ActualCost = actualCost.Cost.ToString();
                            item.RemainingCost = (((ResourceAssignment)task.ResourceAssignments[i]).Cost.Cost - actualCost.Cost).ToString();
                        }
                        else
                        {
                            item.RemainingCost = item.Cost;
                        }

                        packet.ResourceCostItems.Add(item);
                    }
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
        /// Returns only the task's notes text, or an empty packet when the id matches no task.
        /// </summary>
        [WebMethod]
        public static TaskFormNotesPacket GetTaskFormNotesTable(int taskId)
        {
            TaskFormNotesPacket packet = new TaskFormNotesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Task task = Utils.GetTaskWithID(mppFile, taskId);
                if (task == null)
                {
                    return packet;
                }
                packet.Notes = task.NotesText;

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
        /// Resource counterpart of the task notes call: the notes text of the resource, or an empty
        /// packet for an unknown id.
        /// </summary>
        [WebMethod]
        public static ResourceFormNotesPacket GetResourceFormNotes(int resourceId)
        {
            ResourceFormNotesPacket packet = new ResourceFormNotesPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                Resource resource = Utils.GetResourceWithID(mppFile, resourceId);
                if (resource == null)
                {
                    return packet;
                }
                packet.Notes = resource.NotesText;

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
        /// Lists every assignment of the resource across the whole file, with project, task, work,
        /// dates and delay for each. Assignments are matched on the resource's name, not its id, so
        /// two resources with the same name get each other's assignments too.
        /// </summary>
        [WebMethod]
        public static ResourceFormResourceSchedulePacket GetResourceFormResourceSchedule(int resourceId)
        {
            ResourceFormResourceSchedulePacket packet = new ResourceFormResourceSchedulePacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                Resource resource = Utils.GetResourceWithID(mppFile, resourceId);
                // The list is created before the null check; when the resource is missing, the
                // method returns before the list is used.
                ArrayList resourceAssignmentsForResource = new ArrayList();

                if (resource == null)
                {
                    return packet;
                }
                // A resource with an empty name matches nothing, so its schedule comes back with
                // no rows.
                if (resource.Name != "")
                {
                    // Full scan of AllResourceAssignments: the cost grows with the file's
                    // assignment count on every call.
                    for (int i = 0; i < mppFile.AllResourceAssignments.Count; ++i)
                    {
                        ResourceAssignment ra = (ResourceAssignment)mppFile.AllResourceAssignments[i];
                        if (ra.ResourceName == resource.Name)
                        {
                            resourceAssignmentsForResource.Add(ra);
                        }
                    }
                }

                if (resourceAssignmentsForResource.Count > 0)
                {
                    for (int i = 0; i < resourceAssignmentsForResource.Count; ++i)
                    {
                        AssignmentOfResourceForView item = new AssignmentOfResourceForView();
                        ResourceAssignment ra = (ResourceAssignment)resourceAssignmentsForResource[i];
                        item.Project = ra.ParentFile.mFileName;
                        item.Work = ra.Work.ToString(lang);
                        item.TaskName = ra.TaskName;
                        // In a custom .NET format the "/" is the culture's date separator, so the
                        // output follows the current culture's separator while day and month keep
                        // the fixed MM/dd order.
                        item.Start = ra.Start.Date.ToString("MM/dd/yyyy");
                        item.ID = ra.Task.ID;
                        item.Finish = ra.Finish.Date.ToString("MM/dd/yyyy");
                        // Delay is copied only when the assignment has one; otherwise the item
                        // keeps its default.
                        if (ra.Delay != null)
                        {
                            item.Delay = ra.Delay.ToString(lang);
                        }
                        packet.ResourceScheduleItems.Add(item);
                    }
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
        /// Work view of the resource form: the same name-based assignment scan as the schedule
        /// call, then one row with work figures and percent units for each match.
        /// </summary>
        [WebMethod]
        public static ResourceFormResourceWorkPacket GetResourceFormResourceWork(int resourceId)
        {
            ResourceFormResourceWorkPacket packet = new ResourceFormResourceWorkPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                Resource resource = Utils.GetResourceWithID(mppFile, resourceId);
                if (resource == null)
                {
                    return packet;
                }
                // Here the list is created after the null check. An empty resource name again
                // yields no rows.
                ArrayList resourceAssignmentsForResource = new ArrayList();

                if (resource.Name != "")
                {
                    for (int i = 0; i < mppFile.AllResourceAssignments.Count; ++i)
                    {
                        ResourceAssignment ra = (ResourceAssignment)mppFile.AllResourceAssignments[i];
                        if (ra.ResourceName == resource.Name)
                        {
                            resourceAssignmentsForResource.Add(ra);
                        }
                    }
                }

                if (resourceAssignmentsForResource.Count > 0)
                {
                    for (int i = 0; i < resourceAssignmentsForResource.Count; ++i)
                    {
                        ResourceFormWorkItem item = new ResourceFormWorkItem();
                        ResourceAssignment ra = (ResourceAssignment)resourceAssignmentsForResource[i];
                        item.Project = ra.ParentFile.mFileName;
                        item.Work = ra.Work.ToString(lang);
                        item.TaskName = ra.TaskName;
                        item.ID = ra.Task.ID;

                        // With actual work present, remaining work is Work minus ActualWork in the
                        // loaded language; without it, the full work string is reused as the
                        // remaining work.
                        if (ra.ActualWork != null)
                        {
                            item.ActualWork = ra.ActualWork.ToString(lang);
                            item.RemainngWork = (ra.Work - ra.ActualWork).ToString(lang);
                        }
                        else
                        {
                            item.RemainngWork = item.Work;
                        }

                        if (ra.BaselineWork != null)
                        {
                            item.BaselineWork = ra.BaselineWork.ToString(lang);
                        }
                        if (ra.OvertimeWork != null)
                        {
                            item.OvertimeWork = ra.OvertimeWork.ToString(lang);
                        }
                        // Units are shown through their Percent value, unlike the task form, which
                        // formats the units object itself.
                        item.Units = ra.Units.Percent.ToString();



                        packet.ResourceWorkItems.Add(item);
                    }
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
        /// Cost view of the resource form, built on the same name-based assignment scan. Unlike the
        /// task cost table, it formats the MPPCost objects themselves rather than their inner Cost
        /// values.
        /// </summary>
        [WebMethod]
        public static ResourceFormResourceCostPacket GetResourceFormResourceCost(int resourceId)
        {
            ResourceFormResourceCostPacket packet = new ResourceFormResourceCostPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);

                Resource resource = Utils.GetResourceWithID(mppFile, resourceId);
                if (resource == null)
                {
                    return packet;
                }
                ArrayList resourceAssignmentsForResource = new ArrayList();

                if (resource.Name != "")
                {
                    for (int i = 0; i < mppFile.AllResourceAssignments.Count; ++i)
                    {
                        ResourceAssignment ra = (ResourceAssignment)mppFile.AllResourceAssignments[i];
                        if (ra.ResourceName == resource.Name)
                        {
                            resourceAssignmentsForResource.Add(ra);
                        }
                    }
                }

                if (resourceAssignmentsForResource.Count > 0)
                {
                    for (int i = 0; i < resourceAssignmentsForResource.Count; ++i)
                    {
                        ResourceFormCostItem item = new ResourceFormCostItem();
                        ResourceAssignment ra = (ResourceAssignment)resourceAssignmentsForResource[i];
                        item.Project = ra.ParentFile.mFileName;
                        item.TaskName = ra.TaskName;
                        item.ID = ra.Task.ID;
                        item.Units = ra.Units.Percent.ToString();


                        // Actual and baseline cost are each copied only when present; a missing
                        // one leaves that column at its default.
                        if (ra.ActualCost != null)
                        {
                            item.ActualCost = ra.ActualCost.ToString();
                        }
                        if (ra.BaselineCost != null)
                        {
                            item.BaselineCost = ra.BaselineCost.ToString();
                        }
                        // Remaining cost exists only when a total cost exists: it is the MPPCost
                        // difference when there is an actual cost and the full cost otherwise. A
                        // missing total cost leaves both Cost and RemainingCost unset.
                        if (ra.Cost != null)
                        {
                            item.Cost = ra.Cost.ToString();

                            if (ra.ActualCost != null)
                            {
                                item.RemainingCost = (ra.Cost - ra.ActualCost).ToString();

                            }
                            else
                            {
                                item.RemainingCost = item.Cost;
                            }
                        }

                        packet.ResourceCostItems.Add(item);
                    }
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
        /// Produces the column labels for a usage view in 14-day steps, starting at the project
        /// start or near a pivot date, and surrounds them with "Previous" and "Next" markers. With
        /// a "Previous" marker at most four dates fit before "Next" is added; without one, five.
        /// </summary>
        [WebMethod]
        public static UsageViewItemsPacket GetUsageViewPeriods(string viewName, bool isNext, bool isPrevious, string pivot)
        {
            UsageViewItemsPacket packet = new UsageViewItemsPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                DateTime start = mppFile.ProjectHeader.StartDate;
                DateTime finish = mppFile.ProjectHeader.FinishDate;
                // loop keeps the project start date, so the isPrevious branch can tell whether
                // stepping back reached the start of the project.
                DateTime loop = start;

                bool first = true;
                DateTime pivotDate;
                // An empty pivot starts at the project start with no "Previous" marker. A pivot
                // that will not parse, or a parsed pivot with neither flag set, also starts at the
                // project start but keeps first true, so "Previous" is shown.
                if (pivot != "")
                {
                    if (DateTime.TryParse(pivot, out pivotDate))
                    {
                        // Moving forward starts one 14-day step after the pivot; for example a
                        // pivot of 1 March gives 15 March. The clamp to one day before finish
                        // keeps the while loop running at least once, so a date label is still
                        // produced.
                        if (isNext)
                        {
                            start = pivotDate.AddDays(14);
                            if (start > finish)
                            {
                                start = finish.AddDays(-1);
                            }
                        }
                        // Moving back starts 70 days (five steps) before the pivot. If both flags
                        // are true this branch wins, because it runs second. When the new start is
                        // on or before the project start, the "Previous" marker is dropped, but
                        // the start itself is not moved up to the project start.
                        if (isPrevious)
                        {
                            start = pivotDate.AddDays(-14 * 5);
                            if (start <= loop)
                            {
                                first = false;
                            }
                        }
                    }
                }
                else
                {
                    first = false;
                }

                // The loop stops either when the next step reaches the project finish, in which
                // case no "Next" marker is added, or when the item count passes four.
                while (start < finish)
                {

                    if (first)
                    {
                        UsageViewItem itemP = new UsageViewItem();
                        itemP.Period = "Previous";
                        packet.Items.Add(itemP);
                        first = false;
                    }
                    // The check comes before a date is added, so "Next" becomes the sixth item.
                    // Trace with "Previous": Previous, d1, d2, d3, d4 makes five items, then Next.
                    if (packet.Items.Count > 4)
                    {
                        UsageViewItem itemN = new UsageViewItem();
                        itemN.Period = "Next";
                        packet.Items.Add(itemN);

                        break;
                    }

                    UsageViewItem item = new UsageViewItem();
                    // Labels are formatted through MPPDate for the opened file;
                    // SwitchToUsagePeriod later parses such a label back with DateTime.TryParse.
                    item.Period = new MPPDate(mppFile, start).ToString();
                    start = start.AddDays(14);
                    packet.Items.Add(item);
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
        /// Builds the usage view named by viewName, positioned at the given period, by choosing the
        /// resource or task usage class from the view's item type. There is no try block here, so
        /// an exception from the file or the view lookup reaches the caller instead of becoming an
        /// error packet.
        /// </summary>
        [WebMethod]
        public static SwitchViewPacket SwitchToUsagePeriod(string viewName, string period)
        {
            DateTime targetDate = new DateTime();
            ISwitchView switchView = null;
            if (DateTime.TryParse(period, out targetDate))
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
                ViewData viewData = mppFile.Views[viewName];

                // A view whose item type is neither Resource nor Task leaves switchView null and
                // gets the same "Invalid period" error as a date that will not parse.
                if (viewData.ItemsType == ClassType.Resource)
                {
                    switchView = new PResourceUsageView(targetDate, mppFile, viewData);
                }
                if (viewData.ItemsType == ClassType.Task)
                {
                    switchView = new TaskUsageView(targetDate, mppFile, viewData);
                }
            }

            if (switchView == null)
            {
                SwitchViewPacket packet = new SwitchViewPacket();
                packet.Error = true;
                packet.ErrorMessage = "Invalid period";
                return packet;
            }
            return switchView.GetSwitchViewPacket();
        }

        /// <summary>
        /// Registers a new GUID for this session, then checks the license against the user count
        /// that already includes it. On success the GUID is returned in ErrorMessage with Error
        /// false; the client must keep it for LogOut.
        /// </summary>
        [WebMethod]
        public static Packet LogOn()
        {
            Packet packet = new Packet();
            string guid = Guid.NewGuid().ToString();

            // Adding before the check is what makes the new user count against the license;
            // checking first would admit one user more than allowed.
            Global.Users.AddUser(HttpContext.Current.Session.SessionID, guid);

            if (!Global.License.IsValid(Global.Users.Count))
            {

                // When the limit is exceeded, the just-added entry is removed again, and
                // ErrorMessage carries the license page path instead of a GUID.
                Global.Users.RemoveUser(HttpContext.Current.Session.SessionID, guid);
                guid = "Management/License.aspx";
                packet.Error = true;
            }

            packet.ErrorMessage = guid;

            return packet;
        }

        /// <summary>
        /// Removes the user entry for this session id and the GUID returned by LogOn; a GUID that
        /// does not match leaves whatever RemoveUser does with no match.
        /// </summary>
        [WebMethod]
        public static void LogOut(string GUID)
        {
            Global.Users.RemoveUser(HttpContext.Current.Session.SessionID, GUID);
        }

        /// <summary>
        /// Computes total pages and a window of nearby page numbers for the active view's list. The
        /// offsets give close neighbours plus jumps of 9 and 19 in either direction. Example:
        /// current page 10 of 12 yields 1, 6, 7, 8, 9, 10, 11, 12.
        /// </summary>
        [WebMethod]
        public static PaginationPacket PaginationModel()
        {
            int[] diff = new int[] { -19, -9, -4, -3, -2, -1, 0, 1, 2, 3, 4, 9, 19 };
            PaginationPacket returnValue = new PaginationPacket();
            HttpSessionState session = HttpContext.Current.Session;
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ViewData view = mppFile.ActiveViewData;
            ClassType itemsType = view.ItemsType;
            // For screens without pagination, the call returns totalPages 0 before any session
            // value is read.
            bool usePagination = Utils.UsePagination(view.ScreenType);
            if (!usePagination)
            {
                returnValue.totalPages = 0;
                return returnValue;
            }
            // The session keys for current page and page size must already hold ints; a missing
            // entry makes the unboxing cast throw, and this method has no try block.
            returnValue.currentPage = (int)session["Pagination_CurrentPage"];
            returnValue.itemsPerPage = itemsType == ClassType.Task ? (int)session["Pagination_TasksPageSize"] : (int)session["Pagination_ResourcesPageSize"];
            ArrayList allItems = new ArrayList();

            Object[] items;
            int numberHidden = 0;
            // Hidden items are counted only for task views, so resource views count all resources
            // when computing pages.
            if (view.ItemsType == ClassType.Task)
            {
                allItems = view.AllTasks;
                foreach (Task t in allItems)
                {
                    if (t.IsHidden)
                    {
                        numberHidden++;
                    }
                }

                items = new Object[allItems.Count];
                items = allItems.ToArray();
            }
            else
            {
                items = new Object[view.AllResources.Count];
                view.AllResources.CopyTo(items);
            }
            // totalItems keeps hidden tasks included, while the page count below excludes them.
            returnValue.totalItems = items.Length;
            // Ceiling division of the visible item count by the page size: 45 tasks with 5 hidden
            // at 10 per page give 40/10 = 4 pages, and 41 visible give 5. A page size of zero
            // throws DivideByZeroException.
            returnValue.totalPages = (returnValue.totalItems - numberHidden) / returnValue.itemsPerPage + ((returnValue.totalItems - numberHidden) % returnValue.itemsPerPage == 0 ? 0 : 1);

            foreach (int offset in diff)
            {
                int page = returnValue.currentPage + offset;
                // Offsets that fall before page 1 or after the last page are dropped, so near
                // either end the window is shorter and stays in ascending order.
                if (page > 0 && page <= returnValue.totalPages)
                {
                    returnValue.pages.Add(page);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Stores the requested page for PaginationModel to read. pageIndex is not checked against
        /// the page count.
        /// </summary>
        [WebMethod]
        public static void GoToPage(int pageIndex)
        {

            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ViewData view = mppFile.ActiveViewData;
            var session = HttpContext.Current.Session;

            session["Pagination_CurrentPage"] = pageIndex;
            // Clearing Pagination_Reset records that the current page was chosen explicitly.
            session["Pagination_Reset"] = false;

        }

        /// <summary>
        /// Joins the current session to the presentation stored in session["presentationId"] under
        /// the given display name. The PresentationManager user is keyed by session id: it is
        /// created if missing and flagged as in a presentation either way. Without a valid
        /// presentation id nothing changes, and the same empty packet is returned.
        /// </summary>
        [WebMethod]
        public static Packet AddUserToPresentation(string i_userName)
        {
            Packet packet = new Packet();
            var session = HttpContext.Current.Session;
            string presentationId = (string)session["presentationId"];

            if (!String.IsNullOrEmpty(presentationId) && PresentationManager.Instance.HasPresentation(presentationId))
            {
                Presentation presentation = PresentationManager.Instance.GetPresentation(presentationId);
                var sessionId = session.SessionID;
                User user = null;

                //if User is not present, then create a new User
                if (!PresentationManager.Instance.HasUser(sessionId))
                {
                    user = new User(sessionId, "NotPassed");
                    //Set that he is IN a presentation
                    user.IsInAPresentation = true;
                    //Save information
                    PresentationManager.Instance.AddUser(user);
                }
                else
                {
                    user = PresentationManager.Instance.GetUser(sessionId);
                    user.IsInAPresentation = true;
                }
                presentation.AddUser(i_userName, user);
            }
            

            return packet;
        }

        /// <summary>
        /// Only stores the alias in session["presentationName"]; it does not add the user to any
        /// presentation.
        /// </summary>
        [WebMethod]
        public static SuccessPacket SetUserPresentationAlias(string i_userName)
        {
            SuccessPacket successPacket = new SuccessPacket();
            var session = HttpContext.Current.Session;
            session["presentationName"] = i_userName;

            return successPacket;
        }

        /// <summary>
        /// Not a WebMethod, so it is callable only from server code. It joins the current
        /// presentation's user list with ", ", for example three entries give "A, B, C". It returns
        /// an empty string when there is no valid presentation or no users.
        /// </summary>
        public static string GetAttendants()
        {
            StringBuilder sb = new StringBuilder();
            var session = HttpContext.Current.Session;
            string presentationId = (string)session["presentationId"];

            if (!String.IsNullOrEmpty(presentationId) && PresentationManager.Instance.HasPresentation(presentationId))
            {
                Presentation presentation = PresentationManager.Instance.GetPresentation(presentationId);
                var count = presentation.UserList.Count;
                if (count > 0)
                {
                    // The last entry is appended after the loop, so no trailing separator is
                    // written.
                    for (int i = 0; i < count - 1; i++)
                    {
                        sb.Append(presentation.UserList[i]).Append(", ");
                    }
                    sb.Append(presentation.UserList[count - 1]);
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Takes the session's user out of its presentation. Nothing happens unless both the
        /// presentation and a PresentationManager user for this session exist.
        /// </summary>
        [WebMethod]
        public static SuccessPacket LeavePresentation(bool presenter)
        {
            SuccessPacket packet = new SuccessPacket();
            try
            {
                var session = HttpContext.Current.Session;
                string presentationId = (string)session["presentationId"];

                if (!String.IsNullOrEmpty(presentationId) && PresentationManager.Instance.HasPresentation(presentationId))
                {
                    var sessionId = session.SessionID;
                    User user = null;

                    if (PresentationManager.Instance.HasUser(sessionId))
                    {
                        user = PresentationManager.Instance.GetUser(sessionId);

                        // A viewer, but not the presenter, loses the session's "mppFile" entry,
                        // which was used while following the presentation.
                        if (!presenter)
                        {
                            session["mppFile"] = null;
                        }

                        user.IsInAPresentation = false;
                        // The session's presentation id is cleared for viewers and the presenter
                        // alike, so later presentation calls in this session find no presentation.
                        session["presentationId"] = string.Empty;

                        // Only the presenter's call removes the presentation itself from the
                        // manager.
                        if (presenter)
                        {
                            Presentation presentation = PresentationManager.Instance.GetPresentation(presentationId);

                            PresentationManager.Instance.RemovePresentation(presentationId);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
            }
            return packet;
        }

        /// <summary>
        /// Clears the session's file and presentation id without checking any presentation or
        /// touching PresentationManager, so it works even if joining never completed.
        /// </summary>
        [WebMethod]
        public static SuccessPacket AbortJoining()
        {
            SuccessPacket packet = new SuccessPacket();
            try
            {
                var session = HttpContext.Current.Session;

                session["mppFile"] = null;
                session["presentationId"] = string.Empty;
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
            }
            return packet;
        }

        /// <summary>
        /// Hands the id to the packet, which fills itself with the unscheduled assignments for that
        /// resource; no error handling is added here.
        /// </summary>
        [WebMethod]
        public static UnscheduledAssignmentsPacket GetUnscheduledAssignmentsInformation(int id)
        {
            UnscheduledAssignmentsPacket packet = new UnscheduledAssignmentsPacket();
            packet.GetUnscheduledAssignmentsForResource(id);
            return packet;
        }

        /// <summary>
        /// Same as the call above, but for unscheduled assignments that have no resource.
        /// </summary>
        [WebMethod]
        public static UnscheduledAssignmentsPacket GetUnassignedUnscheduledAssignmentsInformation()
        {
            UnscheduledAssignmentsPacket packet = new UnscheduledAssignmentsPacket();
            packet.GetUnassignedUnscheduledAssignments();
            return packet;
        }
    }
}
