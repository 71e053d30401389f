/*
 * Links two network diagram tasks as the start and end of a line. The constructor rejects a null
 * end with ArgumentNullException. The First and Last setters accept any value, including null.
 */
using System;

namespace Velvario.Web
{
    public class NetworkDiagramLine
    {
        private NetworkDiagramTask m_First;
        private NetworkDiagramTask m_Last;
        public NetworkDiagramLine(NetworkDiagramTask first, NetworkDiagramTask last)
        {
            if (first == null)
                throw new ArgumentNullException("first");
            if (last == null)
                throw new ArgumentNullException("last");
            m_First = first;
            m_Last = last;
        }
        public NetworkDiagramTask First
        {
            get
            {
                return m_First;
            }
            set
            {
                m_First = value;
            }
        }
        public NetworkDiagramTask Last
        {
            get
            {
                return m_Last;
            }
            set
            {
                m_Last = value;
            }
        }
    }
}
