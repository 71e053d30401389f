/*
 * Holds one column's allocation figures: its index, the peak units and the maximum units. Each is
 * a plain property over a private field, and all three start at zero.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class ResourceAllocation
    {
        decimal m_PeakUnits;
        decimal m_MaxUnits;
        int m_ColumnIndex;
        public int ColumnIndex { get { return m_ColumnIndex; } set {m_ColumnIndex= value; } }
        public decimal PeakUnits { get { return m_PeakUnits; } set {m_PeakUnits= value; } }
        public decimal MaxUnits { get { return m_MaxUnits; } set { m_MaxUnits = value; } }

        public ResourceAllocation() {}
    }
}
