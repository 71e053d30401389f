/*
 * Plain data holders for a resource form. Each class has a public int ID and public String fields,
 * and its parameterless constructor sets ID to 0 and every string to empty, so a new row has no
 * null fields. Nothing here computes values; callers fill the fields with text that is already
 * formatted.
 */
using System;

namespace Velvario.Web.View
{
    /// <summary>
    /// One row for a resource's assignment, with its schedule values (work, delays, start, finish)
    /// held as text.
    /// </summary>
    public class AssignmentOfResourceForView
    {
        public int ID;
        public String Project;  
        public String TaskName;
        public String Work;
        public String LevelingDelay;
        public String Delay;
        public String Start;
        public String Finish;

        public AssignmentOfResourceForView()
        {
            ID = 0;
            Project = "";
            TaskName = "";
            Work = "";
            LevelingDelay = "";
            Delay = "";
            Start = "";
            Finish = "";
        }


    }

    /// <summary>
    /// Work figures for one resource assignment as strings; RemainngWork is the public field name
    /// as written, so code that uses it must spell it the same way.
    /// </summary>
    public class ResourceFormWorkItem
    {
        public int ID;
        public String Units;
        public String Project;
        public String TaskName;
        public String Work;
        public String ActualWork;
        public String BaselineWork;
        public String OvertimeWork;
        public String RemainngWork;

        public ResourceFormWorkItem()
        {
            ID = 0;
            Units = "";
            TaskName = "";
            Work = "";
            ActualWork = "";
            OvertimeWork = "";
            BaselineWork = "";
            RemainngWork = "";
            Project = "";
        }
    }

    /// <summary>
    /// Cost counterpart of ResourceFormWorkItem: Units, Project and TaskName plus four cost columns
    /// as text.
    /// </summary>
    public class ResourceFormCostItem
    {
        public int ID;
        public String Units;
        public String TaskName;
        public String Cost;
        public String Project;
        public String ActualCost;
        public String BaselineCost;
        public String RemainingCost; 

        public ResourceFormCostItem()
        {
            ID = 0;
            Units = "";
            TaskName = "";
            Cost = "";
            ActualCost = "";
            BaselineCost = "";
            RemainingCost = "";
            Project = "";
        }
    }
}
