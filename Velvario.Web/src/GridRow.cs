using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvario.Web
{
    /// <summary>
    /// This class is a wrapper around a single row of data in a table
    /// to aid in rendering it to a ProjectGrid
    /// </summary>
    public class GridRow
    {
        // Required. Maps a row to a single item in the appropriate collection
        private int m_Id;

        // Not entirely necessary, easily calculated, but useful
        private int m_Height;

        // All the cells in this row
        private List<GridCell> m_Cells;

        /// <summary>
        /// Optional CSS class for the whole row.
        /// </summary>
        private string m_CssClass;

        private bool m_isStandardNonWorking;
        private bool m_isStandardWorking;
        private bool m_isStandardChild;

        /// <summary>
        /// True when the row is the header of the "Task Update" table.
        /// </summary>
        private bool m_Update;
        public Boolean IsHidden;

        public string CssClass
        {
            set
            {
                m_CssClass = value;
            }
            get
            {
                return m_CssClass;
            }
        }

        public GridRow()
        {
            m_Cells = new List<GridCell>();
        }

        public bool IsStandardWorking
        {
            get
            {
                return m_isStandardWorking;
            }
            set
            {
                m_isStandardWorking = value;
            }
        }

        public bool IsStandardNonWorking
        {
            get
            {
                return m_isStandardNonWorking;
            }
            set
            {
                m_isStandardNonWorking = value;
            }
        }

        public bool IsStandardChild
        {
            get
            {
                return m_isStandardChild;
            }
            set
            {
                m_isStandardChild = value;
            }
        }

        public int Id
        {
            set
            {
                m_Id = value;
            }
            get
            {
                return m_Id;
            }
        }

        public int Height
        {
            set
            {
                m_Height = value;
            }
            get
            {
                return m_Height;
            }
        }

        public List<GridCell> Cells
        {
            get
            {
                return m_Cells;
            }
        }

        public bool Update
        {
            get
            {
                return m_Update;
            }
            set
            {
                m_Update = value;
            }
        }

        /// <summary>
        /// The row is as tall as its tallest cell.
        /// </summary>
        public void Add(GridCell item)
        {
            Cells.Add(item);
            Height = Math.Max(Height, item.Height);
        }
    }
}
