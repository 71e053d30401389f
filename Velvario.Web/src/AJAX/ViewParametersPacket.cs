/*
 * A packet carrying view layout parameters as plain properties: width, timescale height, view name
 * and whether unassigned items are hidden.
 */
using Velvario.MPPPCL.Mpp;
using System.Web;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ViewParametersPacket : Packet
    {
        public int Width { get; set; }

        public int TimescaleHeight { get; set; }

        public string ViewName { get; set; }

        public bool HideUnassigned { get; set; }        
    }    
}
