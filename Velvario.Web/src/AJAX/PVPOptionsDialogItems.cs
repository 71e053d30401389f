/*
 * Holds the label text for a dialog's sort and filter choices, carried on a view-switch packet.
 * The constructor sets all fifteen strings to empty so none reaches the client as null; a caller
 * fills in the localized text.
 */
using System.Web;
using Velvario.Web.AJAX;

namespace Velvario.Web.AJAX
{
    public class PVPOptionsDialogItems : SwitchViewPacket
    {
        public string SortBy;
        public string Sort;
        public string TaskName;
        public string StartDate;
        public string FinishDate;
        public string ResourceName;
        public string ResourceCost;
        public string Resource;
        public string ID;
        public string FilterFor;
        public string Critical;
        public string Milestones;
        public string Summary;
        public string OverallocatedResources;
        public string OutlineLevel;


        public PVPOptionsDialogItems() : base()
        {
            Critical = "";
            FilterFor = "";
            FinishDate = "";
            ID = "";
            Milestones = "";
            OutlineLevel = "";
            OverallocatedResources = "";
            Resource = "";
            ResourceCost = "";
            ResourceName = "";
            Sort = "";
            SortBy = "";
            StartDate = "";
            Summary = "";
            TaskName = "";
       }
    }
}
