/*
 * Holds what is needed to draw one grid cell: size and offset, content text, CSS class, an inline
 * style map, a list of indicator images, and flags for editing and working-time state. The
 * constructor creates an empty image list and style map, so callers can add to them without null
 * checks.
 */
using System.Collections.Generic;

using Velvario.MPPPCL.Mpp;

namespace Velvario.Web
{
	public class GridCell
	{
		private int m_Width;
		private int m_Height;
		private int m_Offset;
		/// <summary>
		/// Each image pairs a CSS class with its text.
		/// </summary>
		private List<GridCellImage> m_Images;
		private string m_Content; 
		/// <summary>
		/// The keys and values are style names and values. The setter can replace the map,
		/// including with null.
		/// </summary>
		private Dictionary<string, string> m_Style;
		private string m_CssClass;
		/// <summary>
		/// FieldType is a plain int, and its values are not interpreted in this class.
		/// </summary>
		private int m_FieldType;
		private bool m_isFixed;
		private bool m_isEditable;
		private bool m_isLocked;
		/// <summary>
		/// These three standard flags are independent, and nothing stops more than one from being
		/// true.
		/// </summary>
		private bool m_isStdWorking;
		private bool m_isStdNonWorking;
		private bool m_isStdChild;
		private string m_itemId;
		
		
		public bool IsStandardWorking
		{
			get
			{
				return m_isStdWorking; 
			}
			set
			{
				m_isStdWorking = value;
			}
		}
		
		public bool IsStandardNonWorking
		{
			get
			{
				return m_isStdNonWorking; 
			}
			set
			{
				m_isStdNonWorking = value;
			}
		}
		
		public bool IsStandardChild
		{
			get
			{
				return m_isStdChild; 
			}
			set
			{
				m_isStdChild = value;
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

		public List<GridCellImage> Images
		{
			get
			{
				return m_Images;
			}
			set
			{
				m_Images = value;
			}
		}

		public string Content
		{
			get
			{
				return m_Content;
			}
			set
			{
				m_Content = value;
			}
		}
		
		public string CssClass
		{
			get
			{
				return m_CssClass;
			}
			set
			{
				m_CssClass = value;
			}
		}
		
		public Dictionary<string, string> Style
		{
			get
			{
				return m_Style;
			}
			set
			{
				m_Style = value;
			}
		}
		
		public int FieldType
		{
			get
			{
				return m_FieldType;
			}
			set
			{
				m_FieldType = value;
			}
		}

		public bool IsFixed
		{
			get
			{
				return m_isFixed;
			}
			set
			{
				m_isFixed = value;
			}
		}

		public bool IsEditable
		{
			get
			{
				return m_isEditable;
			}
			set
			{
				m_isEditable = value;
			}
		}

		public bool IsLocked
		{
			get
			{
				return m_isLocked;
			}
			set
			{
				m_isLocked = value;
			}
		}

		public string ItemId
		{
			get
			{
				return m_itemId;
			}
			set
			{
				m_itemId = value;
			}
		}

		public GridCell()
		{
			m_Images = new List<GridCellImage>();
			m_Style = new Dictionary<string, string>();
			// Cells start with an offset of 3 unless a caller sets another value.
			Offset = 3;
		}
	}
}
