/*
 * Static web methods on the TViews page answer client calls for the resource form tabs, usage-view
 * period navigation, pagination, log-on and shared presentations. Most of them load the language
 * with Utils.LoadLanguage, reopen the project through Utils.OpenMppFile with two empty strings,
 * and copy what they need into a packet object that goes back to the caller. State that outlives
 * one call lives in the ASP.NET session (pagination keys, presentationId, presentationName,
 * mppFile), in Global.Users and in the PresentationManager.Instance singleton. Several methods
 * catch exceptions and report them through the packet's Error and ErrorMessage fields instead of
 * throwing.
 */
namespace Velvario.Web
{
    using Velvario.MPPPCL.Mpp;
    using Velvario.MPPPCL.Support.Collections;
    using Velvario.Web.AJAX;
    using Velvario.Web.Presentations;
    using Velvario.Web.View;
    using System;
    using System.Text;
    using System.Web;
    using System.Web.Services;

    public partial class TViews : System.Web.UI.Page
    {

        /// <summary>
        /// Builds the schedule tab for one resource, with one row per assignment whose ResourceName
        /// equals the resource's Name. Each row carries the parent file name, work, task name and
        /// ID, start and finish dates, and the delay when there is one.
        /// </summary>
        [WebMethod]
        public static ResourceFormResourceSchedulePacket GetResourceFormResourceSchedule(int resourceId)
        {
            ResourceFormResourceSchedulePacket packet = new ResourceFormResourceSchedulePacket();
            try
            {
                Lang rs = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, rs);
                Resource resource = Utils.GetResourceWithID(file, resourceId);
                ArrayList resourceAllAssignments = new ArrayList();
                ResourceAssignment resourceAssignment;
                // An unknown resourceId returns an empty packet with Error left unset, so the
                // client cannot tell it apart from a resource with no assignments.
                if (resource == null)
                {
                    return packet;
                }
                // Assignments are matched by name, not by ID, so two resources with the same name
                // get each other's rows. An empty name skips the scan, which keeps assignments
                // with an empty ResourceName from being listed under it.
                if (resource.Name != "")
                {
                    for (int i = 0; i < file.AllResourceAssignments.Count; ++i)
                    {
                        resourceAssignment = (ResourceAssignment)file.AllResourceAssignments[i];
                        if (resourceAssignment.ResourceName == resource.Name)
                        {
                            resourceAllAssignments.Add(resourceAssignment);
                        }
                    }
                }
                if (resourceAllAssignments.Count > 0)
                {
                    for (int i = 0; i < resourceAllAssignments.Count; ++i)
                    {
                        var rafv = new AssignmentOfResourceForView();
                        resourceAssignment = (ResourceAssignment)resourceAllAssignments[i];
                        rafv.Project = resourceAssignment.ParentFile.mFileName;
                        rafv.Work = resourceAssignment.Work.ToString(rs);
                        rafv.TaskName = resourceAssignment.TaskName;
                        // Dates use a fixed month/day/year pattern whatever the server culture is,
                        // while Work and Delay are formatted through the language object rs.
                        rafv.Start = resourceAssignment.Start.Date.ToString("MM/dd/yyyy");
                        rafv.ID = resourceAssignment.Task.ID;
                        rafv.Finish = resourceAssignment.Finish.Date.ToString("MM/dd/yyyy");
                        // With no delay, Delay is left at the row's default value rather than set
                        // to an empty duration.
                        if (resourceAssignment.Delay != null)
                            rafv.Delay = resourceAssignment.Delay.ToString(rs);
                        packet.ResourceScheduleItems.Add(rafv);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including opening the file, comes back as Error with the
                // exception's message, and rows already added stay in the packet.
                packet.Error = true;
                packet.ErrorMessage = e.Message;
                return packet;
            }
            return packet;
        }

        /// <summary>
        /// Builds the work tab for one resource, using the same name-based choice of assignments as
        /// the schedule tab, with one row per assignment.
        /// </summary>
        [WebMethod]
        public static ResourceFormResourceWorkPacket GetResourceFormResourceWork(int resourceId)
        {
            ResourceFormResourceWorkPacket packet = new ResourceFormResourceWorkPacket();
            try
            {
                Lang rs = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, rs);
                Resource resource = Utils.GetResourceWithID(file, resourceId);
                ResourceAssignment resourceAssignment;
                if (resource == null)
                {
                    return packet;
                }
                ArrayList resourceAllAssignments = new ArrayList();
                if (resource.Name != "")
                {
                    for (int i = 0; i < file.AllResourceAssignments.Count; ++i)
                    {
                        resourceAssignment = (ResourceAssignment)file.AllResourceAssignments[i];
                        if (resourceAssignment.ResourceName == resource.Name)
                        {
                            resourceAllAssignments.Add(resourceAssignment);
                        }
                    }
                }
                if (resourceAllAssignments.Count > 0)
                {
                    for (int i = 0; i < resourceAllAssignments.Count; ++i)
                    {
                        var rfwi = new ResourceFormWorkItem();
                        resourceAssignment = (ResourceAssignment)resourceAllAssignments[i];
                        rfwi.Project = resourceAssignment.ParentFile.mFileName;
                        rfwi.Work = resourceAssignment.Work.ToString(rs);
                        rfwi.TaskName = resourceAssignment.TaskName;
                        rfwi.ID = resourceAssignment.Task.ID;
                        // Remaining work is Work minus ActualWork, formatted with rs. For example,
                        // 40h of work with 15h actual gives 25h. With no actual work, RemainngWork
                        // reuses the Work string and ActualWork stays unset.
                        if (resourceAssignment.ActualWork != null)
                        {
                            rfwi.ActualWork = resourceAssignment.ActualWork.ToString(rs);
                            rfwi.RemainngWork = (resourceAssignment.Work - resourceAssignment.ActualWork).ToString(rs);
                        }
                        else
                            rfwi.RemainngWork = rfwi.Work;
                        if (resourceAssignment.BaselineWork != null)
                            rfwi.BaselineWork = resourceAssignment.BaselineWork.ToString(rs);
                        if (resourceAssignment.OvertimeWork != null)
                            rfwi.OvertimeWork = resourceAssignment.OvertimeWork.ToString(rs);
                        // Units is the plain ToString of the percent value and is not formatted
                        // through the language object, unlike the work fields.
                        rfwi.Units = resourceAssignment.Units.Percent.ToString();
                        packet.ResourceWorkItems.Add(rfwi);
                    }
                }
            }
            catch (Exception e)
            {
                packet.Error = true;
                packet.ErrorMessage = e.Message;
                return packet;
            }
            return packet;
        }

        /// <summary>
        /// Builds the cost tab for one resource, with one row per assignment matched by resource
        /// name as in the other two tabs.
        /// </summary>
        [WebMethod]
        public static ResourceFormResourceCostPacket GetResourceFormResourceCost(int resourceId)
        {
            ResourceFormResourceCostPacket packet = new ResourceFormResourceCostPacket();
            try
            {
                Lang rs = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(string.Empty, string.Empty, rs);
                Resource resource = Utils.GetResourceWithID(file, resourceId);
                ResourceAssignment resourceAssignment;
                if (resource == null)
                {
                    return packet;
                }
                ArrayList resourceAllAssignments = new ArrayList();
                if (resource.Name != "")
                {
                    for (int i = 0; i < file.AllResourceAssignments.Count; ++i)
                    {
                        resourceAssignment = (ResourceAssignment)file.AllResourceAssignments[i];
                        if (resourceAssignment.ResourceName == resource.Name)
                        {
                            resourceAllAssignments.Add(resourceAssignment);
                        }
                    }
                }
                if (resourceAllAssignments.Count > 0)
                {
                    for (int i = 0; i < resourceAllAssignments.Count; ++i)
                    {
                        var rfci = new ResourceFormCostItem();
                        resourceAssignment = (ResourceAssignment)resourceAllAssignments[i];
                        rfci.Project = resourceAssignment.ParentFile.mFileName;
                        rfci.TaskName = resourceAssignment.TaskName;
                        rfci.ID = resourceAssignment.Task.ID;
                        rfci.Units = resourceAssignment.Units.Percent.ToString();
                        // Cost values use the parameterless ToString, so unlike work they are not
                        // formatted through rs.
                        if (resourceAssignment.ActualCost != null)
                        {
                            rfci.ActualCost = resourceAssignment.ActualCost.ToString();
                        }
                        if (resourceAssignment.BaselineCost != null)
                            rfci.BaselineCost = resourceAssignment.BaselineCost.ToString();
                        // RemainingCost is filled only when Cost is known. It is Cost minus
                        // ActualCost, so 500 with 200 actual gives 300, or the full Cost string
                        // when there is no actual cost.
                        if (resourceAssignment.Cost != null)
                        {
                            rfci.Cost = resourceAssignment.Cost.ToString();
                            if (resourceAssignment.ActualCost != null)
                            {
                                rfci.RemainingCost = (resourceAssignment.Cost - resourceAssignment.ActualCost).ToString();
                            }
                            else
                                rfci.RemainingCost = rfci.Cost;
                        }
                        packet.ResourceCostItems.Add(rfci);
                    }
                }
            }
            catch (Exception e)
            {
                packet.Error = true;
                packet.ErrorMessage = e.Message;
                return packet;
            }
            return packet;
        }

        /// <summary>
        /// Builds the period list for a usage view: labels 14 days apart between the project's
        /// start and finish, with an optional leading "Previous" entry and a trailing "Next" entry.
        /// The pivot is the date the client is paging from, and isNext or isPrevious moves the
        /// window forward or back from it.
        /// </summary>
        [WebMethod]
        public static UsageViewItemsPacket GetUsageViewPeriods(string viewName, bool isNext, bool isPrevious, string pivot)
        {
            UsageViewItemsPacket packet = new UsageViewItemsPacket();
            try
            {
                Lang rs = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, rs);
                DateTime start = mppFile.ProjectHeader.StartDate;
                DateTime finish = mppFile.ProjectHeader.FinishDate;
                // Eternity keeps the project start as the lower bound that decides whether a
                // "Previous" entry still makes sense.
                DateTime Eternity = start;
                bool isAdded = true;
                // A pivot that fails to parse, or one that parses with neither flag set, leaves
                // start at the project start but still shows "Previous". Only an empty pivot hides
                // it.
                if (pivot != "")
                {
                    DateTime p;
                    if (DateTime.TryParse(pivot, out p))
                    {
                        if (isNext)
                        {
                            // Moving forward starts one 14-day step after the pivot. If that
                            // passes the finish, start is pulled back to one day before finish, so
                            // the loop still emits one final period.
                            start = p.AddDays(14);
                            if (start > finish)
                            {
                                start = finish.AddDays(-1);
                            }
                        }
                        if (isPrevious)
                        {
                            // Moving back goes 70 days, which is five 14-day steps, before the
                            // pivot. If that lands on or before the project start, "Previous" is
                            // dropped, but start is not moved up to the project start.
                            start = p.AddDays(-70);
                            if (start <= Eternity)
                            {
                                isAdded = false;
                            }
                        }
                    }
                }
                else
                {
                    // An empty pivot means the first page: start at the project start with no
                    // "Previous" entry.
                    isAdded = false;
                }
                // The loop ends at finish or at the "Next" break. If start is already at or past
                // finish, the packet comes back empty.
                while (start < finish)
                {
                    if (isAdded)
                    {
                        var upi = new UsageViewItem();
                        upi.Period = "Previous";
                        packet.Items.Add(upi);
                        isAdded = false;
                    }

                    // Once five entries exist, "Next" is appended only if another period would
                    // still fit before finish. That gives at most five periods, or four when
                    // "Previous" took the first slot.
                    if (packet.Items.Count > 4)
                    {
                        var upi = new UsageViewItem();
                        upi.Period = "Next";
                        packet.Items.Add(upi);
                        break;
                    }
                    else
                    {
                        var upi = new UsageViewItem();
                        // Each label is the MPPDate text for the period's start, built against the
                        // open file.
                        var mdt = new MPPDate(mppFile, start);
                        upi.Period = mdt.ToString();
                        start = start.AddDays(14);
                        packet.Items.Add(upi);
                    }
                }
            }
            catch (Exception e)
            {
                packet.Error = true;
                packet.ErrorMessage = e.Message;
                return packet;
            }
            return packet;
        }

        /// <summary>
        /// Switches a named view to the period given as a date string. Resource-based views become
        /// a PResourceUsageView and task-based views a TaskUsageView, and the returned packet comes
        /// from that view object.
        /// </summary>
        [WebMethod]
        public static SwitchViewPacket SwitchToUsagePeriod(string viewName, string period)
        {
            DateTime p = new DateTime();
            ISwitchView _result = null;
            // When the period fails to parse, the file is never opened. No try/catch wraps this
            // method, so failures while opening the file or building the view reach the caller.
            if (DateTime.TryParse(period, out p))
            {
                Lang rs = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, rs);
                ViewData data = mppFile.Views[viewName];
                if (data.ItemsType == ClassType.Resource)
                {
                    _result = new PResourceUsageView(p, mppFile, data);
                }
                if (data.ItemsType == ClassType.Task)
                {
                    _result = new TaskUsageView(p, mppFile, data);
                }
            }
            // "Invalid period" is also returned when the text parsed but the view's ItemsType is
            // neither Resource nor Task.
            if (_result == null)
            {
                SwitchViewPacket packet = new SwitchViewPacket();
                packet.Error = true;
                packet.ErrorMessage = "Invalid period";
                return packet;
            }
            return _result.GetSwitchViewPacket();
        }

        /// <summary>
        /// Registers a new log-on under a fresh GUID for this session and checks the licence
        /// against the new user count.
        /// </summary>
        [WebMethod]
        public static Packet LogOn()
        {
            Packet packet = new Packet();
            string GUID = Guid.NewGuid().ToString();
            // The user is added before the check, so the count passed to IsValid already includes
            // this log-on.
            Global.Users.AddUser(HttpContext.Current.Session.SessionID, GUID);
            // On licence failure the entry is removed again and ErrorMessage carries the licence
            // page path instead of the GUID. On success ErrorMessage holds the GUID, which the
            // client passes back to LogOut.
            if (!Global.License.IsValid(Global.Users.Count))
            {
                Global.Users.RemoveUser(HttpContext.Current.Session.SessionID, GUID);
                GUID = "Management/License.aspx";
                packet.Error = true;
            }
            packet.ErrorMessage = GUID;
            return packet;
        }

        [WebMethod]
        public static void LogOut(string GUID)
        {
            // Removes the pair of session ID and GUID that LogOn added.
            Global.Users.RemoveUser(HttpContext.Current.Session.SessionID, GUID);
        }

        /// <summary>
        /// Reports page count and nearby page links for the active view. The offsets give links up
        /// to four pages either side of the current page plus jumps of 9 and 19.
        /// </summary>
        [WebMethod]
        public static PaginationPacket PaginationModel()
        {
            int[] moves = { -19, -9, -4, -3, -2, -1, 0, 1, 2, 3, 4, 9, 19 };
            var packet = new PaginationPacket();
            var session = HttpContext.Current.Session;
            var rs = Utils.LoadLanguage();
            var mppFile = Utils.OpenMppFile(string.Empty, string.Empty, rs);
            var view = mppFile.ActiveViewData;
            var viewItemsType = view.ItemsType;
            var usePagination = Utils.UsePagination(view.ScreenType);
            // Screen types without pagination get totalPages of 0 and no other fields.
            if (!usePagination)
            {
                packet.totalPages = 0;
                return packet;
            }
            // The session must already hold the current page and both page sizes. A missing value
            // fails the int cast, and a page size of zero fails the division below, and neither is
            // caught here.
            packet.currentPage = (int)session["Pagination_CurrentPage"];
            packet.itemsPerPage = viewItemsType == ClassType.Task ? (int)session["Pagination_TasksPageSize"]
                                                                                                                      : (int)session["Pagination_ResourcesPageSize"];
            object[] allItems;
            int hidden = 0;
            ArrayList tasks = new ArrayList();
            // Hidden items are counted only for task views. They stay in totalItems but are left
            // out of the page count.
            if (view.ItemsType == ClassType.Task)
            {
                tasks = Utils.ViewItems(view);
                foreach (Task task in tasks)
                {
                    if (task.IsHidden)
                    {
                        hidden++;
                    }
                }
                allItems = new object[tasks.Count];
                allItems = tasks.ToArray();
            }
            else
            {
                allItems = new object[view.AllResources.Count];
                view.AllResources.CopyTo(allItems);
            }
            packet.totalItems = allItems.Length;
            // This is a ceiling division: 45 visible items at 20 per page give 2 full pages plus
            // 1, so 3.
            packet.totalPages = (packet.totalItems - hidden) / packet.itemsPerPage +
                                                ((packet.totalItems - hidden) % packet.itemsPerPage == 0 ? 0 : 1);
            foreach (int move in moves)
            {
                int next = packet.currentPage + move;
                // Only offsets landing on 1 to totalPages are kept. With current page 5 of 12, the
                // links are 1 to 9, because -4, 14 and 24 fall outside.
                if (next > 0 && next <= packet.totalPages)
                {
                    packet.pages.Add(next);
                }
            }
            return packet;
        }

        /// <summary>
        /// Stores the requested page in the session, as given, without checking it against
        /// totalPages, and sets Pagination_Reset to false.
        /// </summary>
        [WebMethod]
        public static void GoToPage(int pageIndex)
        {
            var rs = Utils.LoadLanguage();
            var mppFile = Utils.OpenMppFile(string.Empty, string.Empty, rs);
            var view = mppFile.ActiveViewData;
            var session = HttpContext.Current.Session;
            session["Pagination_CurrentPage"] = pageIndex;
            session["Pagination_Reset"] = false;
        }

        /// <summary>
        /// Adds the caller to the presentation named by the session's presentationId, under the
        /// display name i_userName. Nothing happens when there is no such live presentation, and an
        /// empty Packet comes back in every case.
        /// </summary>
        [WebMethod]
        public static Packet AddUserToPresentation(string i_userName)
        {
            Packet result = new Packet();
            var session = HttpContext.Current.Session;
            string presentationId = (string)session["presentationId"];
            if (!string.IsNullOrEmpty(presentationId) && PresentationManager.Instance.HasPresentation(presentationId))
            {
                Presentation presentation = PresentationManager.Instance.GetPresentation(presentationId);
                var sessionId = session.SessionID;
                User user = null;
                // A session with no manager user yet gets a new User with the "NotPassed" value
                // and is registered first. An existing user is reused, and either way it is marked
                // as being in a presentation.
                if (!PresentationManager.Instance.HasUser(sessionId))
                {
                    user = new User(sessionId, "NotPassed");
                    user.IsInAPresentation = true;
                    PresentationManager.Instance.AddUser(user);
                    presentation.AddUser(i_userName, user);
                }
                else
                {
                    user = PresentationManager.Instance.GetUser(sessionId);
                    user.IsInAPresentation = true;
                    presentation.AddUser(i_userName, user);
                }
            }
            return result;
        }

        /// <summary>
        /// Only records the alias in the session under presentationName. No presentation or user
        /// object is changed.
        /// </summary>
        [WebMethod]
        public static SuccessPacket SetUserPresentationAlias(string i_userName)
        {
            SuccessPacket result = new SuccessPacket();
            var session = HttpContext.Current.Session;
            session["presentationName"] = i_userName;
            return result;
        }

        /// <summary>
        /// Joins the attendee names of the session's presentation with ", " and no trailing
        /// separator, so three entries give "A, B, C". Returns an empty string when there is no
        /// live presentation or no users.
        /// </summary>
        public static string GetAttendants()
        {
            var result = new StringBuilder();
            var session = HttpContext.Current.Session;
            string presentationId = (string)session["presentationId"];
            if (!string.IsNullOrEmpty(presentationId) && PresentationManager.Instance.HasPresentation(presentationId))
            {
                Presentation presentation = PresentationManager.Instance.GetPresentation(presentationId);
                var count = presentation.UserList.Count;
                if (count > 0)
                {
                    for (int j = 0; j < count - 1; ++j)
                    {
                        result.Append(presentation.UserList[j]).Append(", ");
                    }
                    result.Append(presentation.UserList[count - 1]);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Takes the caller out of the session's presentation. It acts only when both the
        /// presentation and a manager user for this session exist.
        /// </summary>
        [WebMethod]
        public static SuccessPacket LeavePresentation(bool presenter)
        {
            SuccessPacket result = new SuccessPacket();
            try
            {
                var session = HttpContext.Current.Session;
                string presentationId = (string)session["presentationId"];
                if (!string.IsNullOrEmpty(presentationId) && PresentationManager.Instance.HasPresentation(presentationId))
                {
                    var sessionId = session.SessionID;
                    User user = null;
                    if (PresentationManager.Instance.HasUser(sessionId))
                    {
                        user = PresentationManager.Instance.GetUser(sessionId);

                        // Only a non-presenter's session mppFile entry is cleared, and the
                        // presenter keeps theirs.
                        if (!presenter)
                        {
                            session["mppFile"] = null;
                        }

                        // In both cases the user is marked as out of a presentation and the
                        // session's presentationId is emptied, so later presentation calls from
                        // this session do nothing.
                        user.IsInAPresentation = false;
                        session["presentationId"] = string.Empty;

                        if (presenter)
                        {
                            Presentation presentation = PresentationManager.Instance.GetPresentation(presentationId);
                            // A presenter leaving removes the whole presentation from the manager.
                            // Other attendees' User objects are not changed here.
                            PresentationManager.Instance.RemovePresentation(presentationId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Clears the session's mppFile and presentationId without touching PresentationManager,
        /// for a caller that stops before fully joining.
        /// </summary>
        [WebMethod]
        public static SuccessPacket AbortJoining()
        {
            SuccessPacket result = new SuccessPacket();
            try
            {
                var session = HttpContext.Current.Session;
                session["mppFile"] = null;
                session["presentationId"] = string.Empty;
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Delegates the work to the packet's GetUnscheduledAssignmentsForResource for the given
        /// id. No exception handling is added at this level.
        /// </summary>
        [WebMethod]
        public static UnscheduledAssignmentsPacket GetUnscheduledAssignmentsInformation(int id)
        {
            var packet = new UnscheduledAssignmentsPacket();
            packet.GetUnscheduledAssignmentsForResource(id);
            return packet;
        }

        /// <summary>
        /// Like the method above, but fills the packet with unscheduled assignments that have no
        /// resource.
        /// </summary>
        [WebMethod]
        public static UnscheduledAssignmentsPacket GetUnassignedUnscheduledAssignmentsInformation()
        {
            var packet = new UnscheduledAssignmentsPacket();
            packet.GetUnassignedUnscheduledAssignments();
            return packet;
        }
    }
}
