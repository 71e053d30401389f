/*
 * Builds one column of resource usage data for the interval from start to finish, as a Hashtable
 * keyed by object. Each non-null resource maps to the sum of its assignments' durations, each
 * scaled by the assignment's units. Each assignment maps to its own scaled duration. The
 * "Unassigned" key maps to the summed duration of all unassigned tasks, and each of those tasks
 * also maps to its own duration.
 */
using System;



using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support;
using Velvario.Web.Print.Task_Usage;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.Print.Resource_Usage
{
	public class RUCachedColumns : TUCachedColumns, IDisposable
    {
        public RUCachedColumns(ViewData view, MPPFile file)
            : base(view, file)
        {
        }

        public override Hashtable CreateColumn(DateTime start, DateTime finish)
        {
            Hashtable columnData = new Hashtable();
            foreach (Resource resource in file.AllResources)
            {
                if (!resource.IsNull)
                {
                    // Running total for the resource, starting at zero and not overallocated.
                    MPXDuration total = new MPXDuration(0, 1);
                    total.Overallocated = false;
                    if (resource.Type.ResourceType == MPPResourceTypeEnum.Material)
                    {
                        total.ResourceMaterialLabel = " ";
                    }
                    foreach (ResourceAssignment resourceAssignment in resource.ResourceAssignments)
                    {
                        MPXDuration duration = resourceAssignment.TPDList.GetDurationForInterval_(start, finish);
                        if (resourceAssignment.Resource.Type.ResourceType==MPPResourceTypeEnum.Material)
                        {
                            duration.ResourceMaterialLabel = " ";
                        }
                        // Scales the interval duration by the assignment's units, so 8 hours at 50
                        // percent gives 8 × 0.5 = 4.
                        double durationByPercent = duration.Duration * (double)((double)(resourceAssignment.Units.Percent / 100M));
                        MPXDuration dur = new MPXDuration(durationByPercent, 1);
                        dur.Overallocated = duration.Overallocated;
                        dur.ResourceMaterialLabel = duration.ResourceMaterialLabel;
                        // A key already in the table keeps its first value, while the total below
                        // still adds this one.
                        if (!columnData.Contains(resourceAssignment)) 
                            columnData.Add(resourceAssignment, dur);
                        total.Duration+=dur.Duration;
                        // The total takes the type of the last assignment it sums.
                        total.Type = dur.Type;
                        if (dur.Overallocated)
                            total.Overallocated = true;
                    }
                    // Asks the resource itself about overallocation only when no assignment has
                    // already flagged it.
                    if (!total.Overallocated)
                        total.Overallocated = resource.TPDList.GetIntervalOverallocation(start, finish);
                    if (!columnData.Contains(resource))
                        columnData.Add(resource, total);
                }
            }
            MPXDuration unassignedDuration = new MPXDuration(0,0);
            // Added before the loop, so the task loop below adds to this entry.
            columnData.Add("Unassigned", unassignedDuration);
            // This loop also calculates unassigned time
            foreach (Task task in file.AllTasks)
            {
                    if (task.Unassigned)
                    {
                        MPXDuration duration = task.TPDList.GetDurationForInterval(start, finish);
                        columnData.Add(task, duration);
                        unassignedDuration.Duration += duration.Duration;
                        unassignedDuration.Type = duration.Type;
                    }
            }
            return columnData;
        }

        /// <summary>
        /// Uses new to hide the base Dispose, so this method and the base method both end in the
        /// same base call.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
        }
	}
}
