/*
 * Holds everything needed to draw one bar: its position and size, the task and resource unique
 * IDs, percent complete, a late flag, a style map and prebuilt HTML. It has no logic of its own,
 * and every value is passed through a plain property.
 */
using System.Collections.Generic;
using System;

namespace Velvario.Web
{
	/// <summary>
	/// Serializable lets instances be stored through .NET serialization, such as out-of-process
	/// session state. Every field is a string, number, bool or string Dictionary, and all of these
	/// serialize too.
	/// </summary>
	[Serializable]
	public class AssignmentBar
	{
		
		private string insideText; 
		private string html;
		private string overallocationHTML; 
		private int offset;
		private int width;
		private int height;
		private int taskUniqueID; 
		private int resourceUniqueID; 
		private int row;
		/// <summary>
		/// The setter accepts any float, so no range is enforced.
		/// </summary>
		private float percentComplete;
		private bool isLate;
		/// <summary>
		/// This stays null until assigned, because no constructor creates it.
		/// </summary>
		private Dictionary<string, string> barStyle;
		
		public int TaskUniqueID
		{
			get
			{
				return taskUniqueID;
			}
			set
			{
				taskUniqueID = value; 
			}
		}
		
		public int ResourceUniqueID
		{
			get
			{
				return resourceUniqueID;
			}
			set
			{
				resourceUniqueID = value; 
			}
		}
		
		public float PercentComplete
		{

			get
			{
				return percentComplete;
			}
			set
			{
				percentComplete = value; 
			}
		}
		
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value; 
			}
		}
		
		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value; 
			}
		}
		
		public int Offset
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value; 
			}
		}
		
		public int Row
		{
			get
			{
				return row; 
			}
			set
			{
				row = value;
			}
		}
		
		public Dictionary<string, string> BarStyle
		{
			get
			{
				return barStyle; 
			}
			set
			{
				barStyle = value; 
			}
		}

		public string InsideText
		{
			get
			{
				return insideText; 
			}
			set
			{
				insideText = value; 
			}
		}
		
		public string HTML
		{
			get
			{
				return html;
			}
			set
			{
				html = value;	
			}
		}

		public string OverAllocationHTML
		{
			get
			{
				return overallocationHTML;
			}
			set
			{
				overallocationHTML = value;
			}
		}
		
		public bool IsLate
		{
			get
			{
				return isLate;
			}
			set
			{
				isLate = value;
			}
		}
	}
}
