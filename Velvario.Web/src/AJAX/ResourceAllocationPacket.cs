/*
 * Sends a resource's allocation columns to the client, together with the shared column width, the
 * highest peak units and a material flag.
 */
using System.Collections.Generic;
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ResourceAllocationPacket : Packet
    {
        decimal m_MaxPeakUnits;
        float m_ColumnWidth;
        bool m_IsMaterial;

        List<ResourceAllocation> m_Allocations;
 

        public ResourceAllocationPacket() 
        {
            m_Allocations = new List<ResourceAllocation>();
        }

        public float ColumnWidth { get { return m_ColumnWidth; } set { m_ColumnWidth = value; } }
        public decimal MaxPeakUnits { get { return m_MaxPeakUnits; } set { m_MaxPeakUnits = value; } }
        public bool IsMaterial { get { return m_IsMaterial; } set { m_IsMaterial = value; } }
        /// <summary>
        /// Read-only reference: callers add to the list created in the constructor instead of
        /// replacing it, so it is never null.
        /// </summary>
        public List<ResourceAllocation> Allocations { get { return m_Allocations; } }
    }
}
