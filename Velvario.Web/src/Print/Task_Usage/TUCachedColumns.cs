using System;
using System.Collections.Generic;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.Print.Task_Usage
{
    /// <summary>
    /// Work per period of the rows of a usage view. Each period (a column of the timescale) is
    /// worked out once, for every item at the same time, and kept until Dispose.
    /// </summary>
    public class TUCachedColumns : IDisposable
    {
        protected ViewData view;
        protected MPPFile file;
        private Dictionary<KeyValuePair<DateTime, DateTime>, Hashtable> columns = new Dictionary<KeyValuePair<DateTime, DateTime>, Hashtable>();

        public TUCachedColumns(ViewData view, MPPFile file)
        {
            this.view = view;
            this.file = file;
        }

        /// <summary>The work of an item (a key of CreateColumn) from start to finish; null for an item without any.</summary>
        public MPXDuration GetDuration(object item, DateTime start, DateTime finish)
        {
            KeyValuePair<DateTime, DateTime> key = new KeyValuePair<DateTime, DateTime>(start, finish);
            Hashtable column;
            if (!columns.TryGetValue(key, out column))
            {
                column = CreateColumn(start, finish);
                columns.Add(key, column);
            }
            return item == null ? null : column[item] as MPXDuration;
        }

        /// <summary>
        /// Keys are the assignments with a resource name and the tasks, each mapped to its work
        /// from start to finish; a task holds the work of its assignments (material
        /// excepted, which is counted in its own units) and of its subtasks.
        /// </summary>
        public virtual Hashtable CreateColumn(DateTime start, DateTime finish)
        {
            Hashtable columnData = new Hashtable();
            foreach (Task task in file.AllTasks)
            {
                if (task.IsNull)
                {
                    continue;
                }
                if (!columnData.Contains(task))
                {
                    columnData.Add(task, new MPXDuration(0, (int)TimeUnitsEnum.Hours));
                }
                foreach (ResourceAssignment assignment in task.ResourceAssignments)
                {
                    if (assignment.ResourceName == "" || columnData.Contains(assignment))
                    {
                        continue;
                    }
                    MPXDuration duration = assignment.TPDList.GetDurationForInterval(start, finish);
                    columnData.Add(assignment, duration);
                    if (assignment.Resource != null && assignment.Resource.Type.ResourceType == MPPResourceTypeEnum.Material)
                    {
                        continue;
                    }
                    for (Task owner = task; owner != null && !owner.IsNull; owner = owner.ParentTask)
                    {
                        MPXDuration total = columnData[owner] as MPXDuration;
                        if (total == null)
                        {
                            total = new MPXDuration(0, (int)TimeUnitsEnum.Hours);
                            columnData.Add(owner, total);
                        }
                        total.Duration += duration.Duration;
                        total.Overallocated |= duration.Overallocated;
                    }
                }
            }
            return columnData;
        }

        public virtual void Dispose()
        {
            columns.Clear();
        }
    }
}
