/*
 * Opens the resource form view for one resource. The constructor records the view and filter
 * names, sets the item type to resources, clears the error state and turns off previous and next
 * navigation. All text fields start empty so the client never gets null, while ID and ResourceID
 * stay at zero until a caller fills them.
 */
using System.Web;
using EltaVo;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.AJAX
{
    public class ResourceFormsInitializationPacket : SwitchViewPacket
    {
        public bool HasPrevious;
        public bool HasNext;

        public int ID;
        public int ResourceID;
        public string Name;
        public string Initials;
        public string MaxUnits;
        public string StdRate;
        public string OvtRate;
        public string PerUse;
        public string AccruAt;
        public string BaseCalendar;
        public string Group;
        public string Code;

        public ResourceFormsInitializationPacket(string viewName, string defaultFilterName)
        {
            this.viewName = viewName;
            this.Error = false;
            this.ErrorMessage = "";
            this.classType = ClassType.Resource;
            this.HasNext = false;
            this.HasPrevious = false;

            this.Name = "";
            this.Initials = "";
            this.MaxUnits = "";
            this.StdRate = "";
            this.OvtRate = "";
            this.PerUse = "";
            this.AccruAt = "";
            this.BaseCalendar = "";
            this.Group = "";
            this.Code = "";
            this.defaultFilterName = defaultFilterName;
        }
    }
}
