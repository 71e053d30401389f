/*
 * Collects unscheduled assignments from the open project file for team planner rows. The
 * constructor only creates empty lists. A caller then runs one of the two Get methods: one fills
 * the per-resource lists, the other fills the unassigned lists and the unassigned count. Both
 * methods open the file through Utils.OpenMppFile. Errors inside their try blocks set the
 * inherited Error and ErrorMessage instead of throwing.
 */
using System;
using Velvario.MPPPCL.Mpp;
using System.Web;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class UnscheduledAssignmentsPacket :Packet
    {
        /// <summary>
        /// Task names to show; filled by GetUnscheduledAssignmentsForResource.
        /// </summary>
        public ArrayList UnscheduledAssignments;
        /// <summary>
        /// Task unique ids that match UnscheduledAssignments by position, except in the summarized
        /// case, which leaves this empty.
        /// </summary>
        public ArrayList UnscheduledTasksUIDs;
        /// <summary>
        /// Names for assignments with no resource; with a rollup level set, these are ancestor task
        /// names.
        /// </summary>
        public ArrayList UnassignedUnscheduledAssignments;
        /// <summary>
        /// Unique ids of the original unassigned tasks, never of the rolled-up ancestors, so they
        /// match the names by position but not always by task.
        /// </summary>
        public ArrayList UnassignedUnscheduledTasksUIDs;
        public string UnassignedTasksLabel;
        public int UnassignedTasksCount;
        /// <summary>
        /// True only when a collapsed resource has more than one unscheduled row; the list then
        /// carries names without ids.
        /// </summary>
        public bool AssignmentsSummarized = false;
        /// <summary>
        /// Bar height looked up from ViewData.BarHeightListTeamPlanner by the layout's text line
        /// count.
        /// </summary>
        public int UnscheduledBarHeight;

        /// <summary>
        /// Creates list of unscheduled assignments and list of their unique ids to display on resource graph view
        /// </summary>
        public UnscheduledAssignmentsPacket()
        {
            UnscheduledAssignments = new ArrayList();
            UnscheduledTasksUIDs = new ArrayList();
            UnassignedUnscheduledAssignments = new ArrayList();
            UnassignedUnscheduledTasksUIDs = new ArrayList();
            AssignmentsSummarized = false;
            UnassignedTasksLabel = "";
        }

        public void GetUnscheduledAssignmentsForResource(int id) 
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            Resource r = Utils.GetResourceWithID(file, id);

            // This runs outside the try, so if r is null the exception reaches the caller instead
            // of setting Error.
            int RowsUnscheduled = r.RollupAssignments.RowsUnscheduled;
            
            try
            {
                ViewData viewData = file.ActiveViewData;
                int textLines = viewData.TPLayout.Textlines;
                // The text line count is one-based, so 2 lines reads index 1; a count of 0 gives
                // index -1, which fails inside the try and sets Error.
                UnscheduledBarHeight = ViewData.BarHeightListTeamPlanner[textLines - 1];

                // A collapsed resource with 2 or more rows is summarized: names are added but no
                // ids. Collapsed with exactly 1 row takes the else branch and records ids.
                if (r.Collapsed && RowsUnscheduled > 1)
                {
                    AssignmentsSummarized = true;
                    foreach (ResourceAssignment ra in r.RollupAssignments.Unscheduled)
                    {
                        UnscheduledAssignments.Add(ra.Task.Name);
                    }
                }
                else
                {
                    foreach (ResourceAssignment ra in r.RollupAssignments.Unscheduled)
                    {
                        UnscheduledAssignments.Add(ra.Task.Name);
                        UnscheduledTasksUIDs.Add(ra.Task.UniqueID);
                    }
                }

            }
            catch (Exception ex)
            {
                Error = true;
                ErrorMessage = ex.Message;
            }
        }

        public void GetUnassignedUnscheduledAssignments()
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            UnassignedTasksLabel = Utils.LangValue(lang, "kTeamPlanner_UnassignedTasks");

            // go through all tasks... get unassigned counts
            foreach (Task task in file.AllTasks)
            {
                // The milestone cast and the count run before the try, so a failure here throws to
                // the caller; milestones are left out of the count.
                if (task.IsUnassigned && (bool)task.Milestone == false) UnassignedTasksCount++;
            }

            try
            {
                ViewData viewData = file.ActiveViewData;
                int rollupLevel = viewData.TPLayout.Rollup;
                int textLines = viewData.TPLayout.Textlines;
                UnscheduledBarHeight = ViewData.BarHeightListTeamPlanner[textLines - 1];
                // With unscheduled items hidden, both lists stay empty, but the label, count and
                // bar height are still set.
                if (viewData.TPLayout.HideUnscheduled == false)
                {
                    foreach (ResourceAssignment ra in file.AllResourceAssignments)
                    {
                        if (ra.IsUnscheduled && ra.Resource == null)
                        {
                            UnassignedUnscheduledTasksUIDs.Add(ra.Task.UniqueID);
                            // Example: rollup level 2 and a task at outline level 4 walk up to the
                            // level 3 parent, then the level 2 parent, and add that ancestor's
                            // name. The loop also stops at level 1. Rollup level 0 adds the task's
                            // own name.
                            if (rollupLevel != 0)
                            {
                                Task task = ra.Task;
                                while (rollupLevel < task.OutlineLevel && task.OutlineLevel > 1)
                                {
                                    task = task.ParentTask;
                                }
                                UnassignedUnscheduledAssignments.Add(task.Name);
                            }
                            else
                            {
                                UnassignedUnscheduledAssignments.Add(ra.Task.Name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error = true;
                ErrorMessage = ex.Message;
            }
        }
        
    }    
}
