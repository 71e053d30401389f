/*
 * Row classes with a P prefix that repeat one to one the fields and empty-string defaults of
 * TaskFormResourceItem, TaskFormPredecesorItem, TaskFormSuccesorItem, ResourceScheduleItem,
 * ResourceWorkItem and ResourceCostItem. Each is only an int ID plus text fields, and each
 * constructor sets ID to 0 and every string to empty, so a new row has no null fields.
 */
using System;

namespace Velvario.Web.View
{
    /// <summary>
    /// Resource row: name, units and work.
    /// </summary>
    public class PTaskFormResourceItem
    {
        public int ID;
        public String ResourceName;
        public String Units;
        public String Work;

        public PTaskFormResourceItem()
        {
            ID = 0;
            ResourceName = "";
            Units = "";
            Work = "";
        }


    }
    /// <summary>
    /// Predecessor link row; the spelling Predecesor is part of both the class name and the field
    /// name, so code that uses them must match it.
    /// </summary>
    public class PTaskFormPredecesorItem
    {
        public int ID;
        public String PredecesorName;
        public String Type;
        public String Lag;

        public PTaskFormPredecesorItem()
        {
            ID = 0;
            PredecesorName = "";
            Type = "";
            Lag = "";
        }
    }
    public class PTaskFormSuccesorItem
    {
        public int ID;
        public String SuccesorName;
        public String Type;
        public String Lag;

        public PTaskFormSuccesorItem()
        {
            ID = 0;
            SuccesorName = "";
            Type = "";
            Lag = "";
        }
    }
    /// <summary>
    /// Schedule row for a resource: work, delays, start and finish, all as text.
    /// </summary>
    public class PResourceScheduleItem
    {
        public int ID;
        public String ResourceName;
        public String Work;
        public String RD;
        public String LevelingDelay;
        public String Delay;
        public String Start;
        public String Finish;

        public PResourceScheduleItem()
        {
            ID = 0;
            ResourceName = "";
            Work = "";
            RD = "";
            LevelingDelay = "";
            Delay = "";
            Start = "";
            Finish="";
        }


    }
    /// <summary>
    /// Work row with units and the actual, remaining, baseline and overtime breakdown.
    /// </summary>
    public class PResourceWorkItem
    {
        public int ID;
        public String ResourceName;
        public String Work;
        public String Units;
        public String ActualWork;
        public String RemainingWork;
        public String BaselineWork;
        public String OvertimeWork;

        public PResourceWorkItem()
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
    /// Cost row with units and the baseline, actual and remaining cost.
    /// </summary>
    public class PResourceCostItem
    {
        public int ID;
        public String ResourceName;
        public String Cost;
        public String Units;
        public String BaselineCost;
        public String ActualCost;
        public String RemainingCost;

        public PResourceCostItem()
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
