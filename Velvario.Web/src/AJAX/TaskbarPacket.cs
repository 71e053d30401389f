/*
 * Describes one task bar to draw in a view: the view and task it belongs to, its size, offsets,
 * row layout, text and tooltip. Each value sits in a private field behind a plain get/set property
 * with no checks, so callers can store any value, including negatives or null text. The
 * constructor sets nothing, so the integers start at 0 and the strings at null until assigned.
 */
namespace Velvario.Web.AJAX
{
    public class TaskbarPacket : Packet
    {
        /// <summary>
        /// Backing fields, one per property below; only those properties read or change them.
        /// </summary>
        private string m_ViewName;
        private int m_TaskId;
        private int m_Height;
        private int m_Width;
        private int m_Offset;
        private int m_DrawOffset;
        private int m_Standard;
        private int m_Rows;
        private int m_RowHeight;
        private string m_Text;
        private string m_Tooltip;

        public int DrawOffset
        {
            get
            {
                return m_DrawOffset;
            }
            set
            {
                m_DrawOffset = value;
            }
        }

        public int Offset
        {
            get
            {
                return m_Offset;
            }
            set
            {
                m_Offset = value;
            }
        }

        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        public string Tooltip
        {
            get
            {
                return m_Tooltip;
            }
            set
            {
                m_Tooltip = value;
            }
        }

        public int Standard
        {
            get
            {
                return m_Standard;
            }
            set
            {
                m_Standard = value;
            }
        }

        public int RowHeight
        {
            get
            {
                return m_RowHeight;
            }
            set
            {
                m_RowHeight = value;
            }
        }

        public int Rows
        {
            get
            {
                return m_Rows;
            }
            set
            {
                m_Rows = value;
            }
        }

        public int Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
            }
        }

        public int Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
            }
        }

        public int TaskId
        {
            get
            {
                return m_TaskId;
            }
            set
            {
                m_TaskId = value;
            }
        }

        public string ViewName
        {
            get
            {
                return m_ViewName;
            }
            set
            {
                m_ViewName = value;
            }
        }

        /// <summary>
        /// Unlike most packets here, it does not clear Error or ErrorMessage itself; the base
        /// constructor still runs implicitly.
        /// </summary>
        public TaskbarPacket()
        {
        }
    }
}
