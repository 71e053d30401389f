/*
 * Describes an entry in a view bar: a screen type, a title and a tooltip, with the image path
 * computed from the type through a static switch rather than stored. The constructors chain from
 * one to three arguments, each layer setting more of the text fields. ViewBarItemsCollection is a
 * plain list of these entries with no added behavior.
 */
using System.Collections.Generic;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class ViewBarItem
    {
        /// <summary>
        /// Derived from type on each read and has no setter, so changing type changes the image.
        /// </summary>
        public string imageName { get { return GetImageNameByType(type); } }
        public ScreenTypes type;
        public string title;
        public string tooltip;
         

        /// <summary>
        /// Innermost constructor of the chain; the other two run it first, so title and tooltip
        /// start as empty strings rather than null.
        /// </summary>
        public ViewBarItem(ScreenTypes screenType)
        {
            this.type = screenType;
            this.title = "";
            this.tooltip = "";
        }

        /// <summary>
        /// The tooltip defaults to the title unless the three-argument constructor overrides it.
        /// </summary>
        public ViewBarItem(ScreenTypes screenType, string title) : this(screenType)
        {            
            this.title = title;
            this.tooltip = title;
        }

        /// <summary>
        /// Runs after the two-argument body, so tooltip is first set to title and then replaced;
        /// passing null for toolTip leaves tooltip null while title keeps its value.
        /// </summary>
        public ViewBarItem(ScreenTypes screenType, string title, string toolTip) : this(screenType, title)
        {
            this.tooltip = toolTip;            
        }

        /// <summary>
        /// Paths here lack the "Images/" prefix used by ViewMenuItemsPacket. Any type not listed,
        /// such as TeamPlanner, gets the Gantt image.
        /// </summary>
        public static string GetImageNameByType(ScreenTypes mScreenType)
        {
            // The empty value is never returned, since the default branch assigns a path for every
            // value not listed.
            string image = "";
            switch (mScreenType)
            {
                case ScreenTypes.ResourceGraph:
                    image = "ribbon/View/ResourceGraphView.png";
                    break;
                case ScreenTypes.Gantt:
                    image = "ribbon/View/GanttChartView.png";
                    break;
                case ScreenTypes.Network:
                    image = "ribbon/View/NetworkDiagramView.png";
                    break;
                case ScreenTypes.Tasks:
                    image = "ribbon/View/TaskSheetView.png";
                    break;
                case ScreenTypes.MoreViews:
                    image = "ribbon/View/ViewsMore.png";
                    break;
                case ScreenTypes.ResourceSheet:
                    image = "ribbon/View/ResourceSheetView.png";
                    break;
                case ScreenTypes.Calendar:
                    image = "ribbon/View/CalendarView.png";
                    break;
                case ScreenTypes.TaskUsage:
                    image = "ribbon/View/TaskUsageView.png";
                    break;
                case ScreenTypes.ResourceUsage:
                    image = "ribbon/View/ResourceUsageView.png";
                    break;
                // Also reached by an integer cast to ScreenTypes that matches no named member.
                default:
                    image = "ribbon/View/GanttChartView.png";
                    break;
            }
            return image;
        }
    }


    /// <summary>
    /// Adds no members, so List rules apply unchanged: duplicates and null items are accepted.
    /// </summary>
    public class ViewBarItemsCollection : List<ViewBarItem>
    {       
        public ViewBarItemsCollection()
        {
        }        

    }
}
