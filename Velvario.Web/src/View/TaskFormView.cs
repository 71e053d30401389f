/*
 * Serves the task form. It builds the initialization packet for one task picked from the tasks
 * visible in the view, and it defines row classes for the form's resource, predecessor, successor,
 * schedule, work and cost grids. A constructor sets the mode (first task, step to the next or
 * previous position, or jump to a task by unique ID), and GetSwitchViewPacket turns that mode into
 * a task, its position, the navigation flags and the formatted fields. Errors are reported inside
 * the returned packet.
 */
using System;
using System.Collections.Generic;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.View
{
    public class TaskFormView : ISwitchView
    {
        private MPPFile m_file;
        private ViewData m_view;
        private Boolean isSelectedTask;
        private Boolean isNext;
        private Boolean isLower;
        /// <summary>
        /// Holds a position in the visible-task list in step mode and a unique ID in jump mode.
        /// </summary>
        private int SelectedTask;
        private String defaultFilterName;

        public TaskFormView(MPPFile file, ViewData view, String defaultFilterName)
        {
            m_file = file;
            m_view = view;
            isSelectedTask = false;
            this.defaultFilterName = defaultFilterName;
        }

        /// <summary>
        /// Step mode: taskID is the current position and next picks the direction;
        /// defaultFilterName is left null.
        /// </summary>
        public TaskFormView(MPPFile file, ViewData view, int taskID, Boolean next)
        {
            m_file = file;
            m_view = view;
            isSelectedTask = true;
            SelectedTask = taskID;
            isNext = next;
        }

        /// <summary>
        /// Jump mode: taskID is a unique ID, resolved against the whole file and then located in
        /// the visible list.
        /// </summary>
        public TaskFormView(MPPFile file, ViewData view, int taskID)
        {
            m_file = file;
            m_view = view;
            isSelectedTask = true;
            SelectedTask = taskID;
            isLower = true;
        }

        public SwitchViewPacket GetSwitchViewPacket()
        {

            TaskFormsViewInitializationPacket pkt = new TaskFormsViewInitializationPacket(m_view.Name, defaultFilterName);

            try
            {
                // Positions and the HasNext/HasPrevious flags refer to this filtered list, not to
                // every task in the file.
                IList<Task> col = Utils.GetVisibleTasksForView(m_view);

                Lang en = Utils.LoadLanguage();

                // With no visible tasks, the packet carries just the names and the screen type.
                if (col.Count == 0)
                {
                    pkt.viewType = m_view.ScreenType;
                    return pkt;
                }

                Task task = null;
                int index = 0;

                if (!isSelectedTask)
                {
                    task = col[0];
                }

                else
                {
                    if (isLower)
                    {
                        task = m_file.getTaskByUniqueID(SelectedTask);
                        // Matches on ID within the visible list; a task absent from that list
                        // leaves i equal to col.Count, which makes HasPrevious true and HasNext
                        // false.
                        int i=0;
                        foreach (Task temp in col)
                        {
                            if (temp.ID == task.ID)
                            {
                                break;
                            }
                            ++i;
                        }
                        index = i;
                    }
                    else
                    {
                        // Example: with 4 visible tasks at position 1, next gives index 2 and
                        // previous gives index 0. Stepping past either end leaves task null, and
                        // the null check below returns the packet with only its names set.
                        if (isNext && SelectedTask < col.Count - 1)
                        {
                            task = col[SelectedTask + 1];
                            index = SelectedTask + 1;
                        }

                        else if (!isNext && SelectedTask > 0)
                        {
                            task = col[SelectedTask - 1];
                            index = SelectedTask - 1;
                        }
                    }
                }

                // IsNull covers a task object that exists but is empty; in either case the packet
                // returns before any task field is set.
                if (task == null || task.IsNull)
                {
                    return pkt;
                }

                pkt.ID = index;
                pkt.viewType = m_view.ScreenType;
                pkt.TaskID = task.ID;

                pkt.TaskName = task.Name;
                pkt.TaskType = task.Type.ToString();

                // With 4 tasks, index 0 has no previous, index 3 has no next, and indexes 1 and 2
                // have both.
                if (index > 0)
                {
                    pkt.HasPrevious = true;
                }

                else
                {
                    pkt.HasPrevious = false;
                }

                if (index < col.Count - 1)
                {
                    pkt.HasNext = true;
                }

                else
                {
                    pkt.HasNext = false;
                }

                // The constraint date goes through the same MM/dd/yyyy formatting and correction
                // as the start and finish dates.
                pkt.ConstraintDate = Utils.CheckDateCorrection(task.ConstraintDate.Date.ToString("MM/dd/yyyy"));
                pkt.ConstraintName = task.ConstraintType.ToString();
                // Effort driven is sent as the task holds it.
                pkt.EfortDriven = task.EffortDriven;
                pkt.Duration = task.Duration.ToString(en);
                pkt.Start = Utils.CheckDateCorrection(task.Start.Date.ToString("MM/dd/yyyy"));
                pkt.Finish = Utils.CheckDateCorrection(task.Finish.Date.ToString("MM/dd/yyyy"));
                // Baseline dates go through the same formatting and correction as the current
                // dates; a task without them keeps the packet's N/A.
                if (task.BaselineStart.Date != DateTime.MinValue)
                {
                    pkt.StartBaseline = Utils.CheckDateCorrection(task.BaselineStart.Date.ToString("MM/dd/yyyy"));
                }
                if (task.BaselineFinish.Date != DateTime.MinValue)
                {
                    pkt.FinishBaseline = Utils.CheckDateCorrection(task.BaselineFinish.Date.ToString("MM/dd/yyyy"));
                }
                // Percent complete, WBS code and priority are sent as plain text, without the
                // language formatting used for the duration.
                pkt.PercentComplete = task.PercentComplete.Percent.ToString();
                pkt.WBSCode = task.WBS;
                pkt.Priority = task.Priority.ToString();

                return pkt;

            }

            catch (Exception e)
            {
                pkt.Error = true;
                pkt.ErrorMessage = e.Message;
                return pkt;
            }

        }
    }

    /// <summary>
    /// Row of the resources grid: resource name, units and work as text; the constructor sets every
    /// string to empty and ID to 0.
    /// </summary>
    public class TaskFormResourceItem
    {
        public int ID;
        public String ResourceName;
        public String Units;
        public String Work;

        public TaskFormResourceItem()
        {
            ID = 0;
            ResourceName = "";
            Units = "";
            Work = "";
        }


    }
    /// <summary>
    /// Predecessor row: name, link type and lag, all as strings.
    /// </summary>
    public class TaskFormPredecesorItem
    {
        public int ID;
        public String PredecesorName;
        public String Type;
        public String Lag;

        public TaskFormPredecesorItem()
        {
            ID = 0;
            PredecesorName = "";
            Type = "";
            Lag = "";
        }
    }
    /// <summary>
    /// Successor row with the same shape as the predecessor row.
    /// </summary>
    public class TaskFormSuccesorItem
    {
        public int ID;
        public String SuccesorName;
        public String Type;
        public String Lag;

        public TaskFormSuccesorItem()
        {
            ID = 0;
            SuccesorName = "";
            Type = "";
            Lag = "";
        }
    }
    /// <summary>
    /// Schedule row for one resource on the task, with work, delays, start and finish as text.
    /// </summary>
    public class ResourceScheduleItem
    {
        public int ID;
        public String ResourceName;
        public String Work;
        public String RD;
        public String LevelingDelay;
        public String Delay;
        public String Start;
        public String Finish;

        public ResourceScheduleItem()
        {
            ID = 0;
            ResourceName = "";
            Work = "";
            RD = "";
            LevelingDelay = "";
            Delay = "";
            Start = "";
            Finish = "";
        }


    }
    /// <summary>
    /// Work row for one resource: units plus total, actual, remaining, baseline and overtime work.
    /// </summary>
    public class ResourceWorkItem
    {
        public int ID;
        public String ResourceName;
        public String Work;
        public String Units;
        public String ActualWork;
        public String RemainingWork;
        public String BaselineWork;
        public String OvertimeWork;

        public ResourceWorkItem()
        {
            ID = 0;
            ResourceName = "";
            Work = "";
            Units = "";
            ActualWork = "";
            RemainingWork = "";
            BaselineWork = "";
            OvertimeWork = "";
        }
    }
    /// <summary>
    /// Cost row for one resource: units plus total, baseline, actual and remaining cost.
    /// </summary>
    public class ResourceCostItem
    {
        public int ID;
        public String ResourceName;
        public String Cost;
        public String Units;
        public String BaselineCost;
        public String ActualCost;
        public String RemainingCost;

        public ResourceCostItem()
        {
            ID = 0;
            ResourceName = "";
            Cost = "";
            Units = "";
            BaselineCost = "";
            ActualCost = "";
            RemainingCost = "";
        }
    }
}
