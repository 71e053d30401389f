/*
 * Represents one grid cell: it takes its text from the owning row for its column's field, caches
 * the measured text width, and draws either that text or a strip of indicator bitmaps. The
 * constructor switches to indicator mode for certain field and column-type pairs, builds the
 * bitmap list from the row's Task or Resource tag, and resolves font, color and alignment from the
 * text style. The first read of Text fetches it through SetText, and `_TextWidth` holds -1 when
 * the width must be measured again. Draw scales by zoom percentages, may swap `mFont` for a
 * smaller font, and restores it before returning; it restores the clip only at the end.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;

using Velvario.MPPPCL;
using Velvario.MPPPCL.Mpp;

using Velvario.MPPPCL.Support;

using System.Windows.Forms;
namespace Velvario.Web.HReports
{
	public class RCell : IDisposable
	{
		#region Variables
		public RColumn PColumn;
		public RRow PRow;
		public RIndicators RIndicators;
		public bool Fixed = false;		
		private string _Text;
		
		public object Tag;
		private bool UseIndent;

		/// <summary>
		/// List of Bitmaps
		/// </summary>
		private Velvario.MPPPCL.Support.Collections.ArrayList Images;
		private bool UseImages;

		private StringFormat mFormat;
		/// <summary>
		/// -1 marks the width as not yet measured; TextWidth also measures again whenever `_Text`
		/// is null.
		/// </summary>
		private int _TextWidth = -1;
		private Font mFont;
		private Color mColor;
		/// <summary>
		/// Column width seen by the last Draw; -1 until the first draw, so the first draw does not
		/// reset the cached width.
		/// </summary>
		private int mOldWidth = -1;

		public Type CellType;
		public static Font FontArial = new Font("Arial", 7.9f);
		
		/// <summary>
		/// Static 1x1 bitmap whose Graphics is shared by every cell, only for measuring strings
		/// without a real drawing surface.
		/// </summary>
		public static Bitmap BitmapForGraphics = new Bitmap(1, 1);
		public static Graphics GraphicsForMeasurement = Graphics.FromImage(BitmapForGraphics);
		#endregion

		#region Constructors
		public RCell(RColumn _Column, RRow _Row) { SharedConstruct(_Column, _Row, null); }

		public RCell(RColumn _Column, RRow _Row, object _Tag) { SharedConstruct(_Column, _Row, _Tag); }
		#endregion
		public void SharedConstruct(RColumn _Column, RRow _Row, object _Tag)
		{
			PColumn = _Column;
			PRow = _Row;
			Tag = _Tag;
			RIndicators = PColumn.ParentGrid.Indicators;
			UseImages = false;
			UseIndent = false;

			// These two field/column-type pairs put the cell in indicator mode, where it shows
			// bitmaps instead of text.
			if ((PColumn.FieldType == 205 && PColumn.ColumnType == ClassType.TypeTask) ||
				(PColumn.FieldType == 86 && PColumn.ColumnType == ClassType.TypeResource))
			{
				UseIndent = false;
				UseImages = true;
			}

			// Must run after UseImages is decided; SetImages returns null when the cell is not in
			// indicator mode.
			Images = SetImages();
			TextStyle ts = RTextStyles.GetStyle(this, null);
			mFont = EltaVo.ConvertMPP.Font(ts.CellFont);			
			
			// Falls back to the shared static font; Dispose checks for it and does not dispose it.
			if (mFont == null)
				mFont = FontArial;
			mColor = EltaVo.ConvertMPP.Color(ts.CellColor);
			mFormat = new StringFormat();
			mFormat.Alignment = Alignment;
		}
				
		public void SetText()
		{
			string oldText = _Text;
			// CellType is refreshed on every call, even when the text does not change.
			CellType = PRow.GetCellType(PRow.GetFieldID(PColumn.FieldType));
			
			if (!UseImages)
			{
				_Text = PRow.GetText(PColumn.FieldType, PColumn.Fixed);

				// Width is measured again only when the fetched text differs from the previous
				// text.
				if (_Text != oldText)
				{
					ResetTextWidth();

					float fl = GraphicsForMeasurement.MeasureString(_Text, mFont).Width;
				}
			}
			else
			{
				// In indicator mode the width depends on the image count, not on text, so it is
				// always recomputed.
				ResetTextWidth();				
			}
			PColumn.SetTitle();
		}

		public String Text
		{
			// Lazy load: the first read calls SetText, which also refreshes the column title.
			get { if (_Text == null) SetText(); return _Text; }
			set
			{
				_Text = value;
				// Assigning null leaves the previously cached width in place.
				if (_Text != null) ResetTextWidth();
			}
		}

		/// <summary>
		/// The cast binds before the subtraction, so AlignData 1, 2 and 3 map to Near, Center and
		/// Far.
		/// </summary>
		private StringAlignment Alignment { get { return (StringAlignment)PColumn.AlignData - 1; } }

		public int Indent { get { return 0; } }
		
		public bool TextIncomplete
		{
			get
			{
				// In indicator mode the content is incomplete when the images need more width than
				// the column has.
				if (UseImages) return Width < TextWidth;

				int chars, lines;
				StringFormat Format = (StringFormat)mFormat.Clone();
				Format.FormatFlags = System.Drawing.StringFormatFlags.FitBlackBox | System.Drawing.StringFormatFlags.LineLimit;
					// The measurement box is the column width minus the indent and a 3 px margin,
					// at the row height; LineLimit keeps partly visible lines out of the fitted
					// character count.
					SizeF sizeF = RCell.GraphicsForMeasurement.MeasureString(Text, mFont, new SizeF((float)(Width - Indent - 3), (float)Height), Format, out chars, out lines);
				// Fewer fitted characters than the text length means the text is cut off; null
				// text counts as complete.
				bool result = Text != null ? (chars < Text.Length) : false;
				return result;
			}
		}

		private int Height { get { return PRow.Height; } }

		private int Width { get { return PColumn.Width; } }

		public int TextWidth
		{
			get
			{
				if (_TextWidth == -1 || _Text == null)
				{
					if (UseImages)
					{
						// Each image takes 18 px plus a 4 px lead: 3 images give 4 + 54 = 58, then
						// 64 after the +6 below, and 65 with a bold font.
						_TextWidth = 4 + Images.Count * 18;
					}
					else
					{
						SizeF size = RCell.GraphicsForMeasurement.MeasureString(Text, mFont);
						_TextWidth = 4 + (int)size.Width;
					}

					_TextWidth += (Indent + 6);
					if (mFont.Bold) _TextWidth++;
				}

				return _TextWidth;
			}
		}
	
		/// <summary>
		/// Clears the cached width and immediately measures it again through the TextWidth getter.
		/// </summary>
		public void ResetTextWidth()
		{
			_TextWidth = -1;
			int r = TextWidth;
		}

		private Velvario.MPPPCL.Support.Collections.ArrayList SetImages()
		{
			Velvario.MPPPCL.Support.Collections.ArrayList lst = null;
			if (UseImages)
			{
				lst = new Velvario.MPPPCL.Support.Collections.ArrayList();

				// Only a non-null Task tag contributes task indicators.
				if (PRow.Tag != null && (PRow.Tag is Task) && !((Task)PRow.Tag).IsNull)
				{
					Task task = (Task)PRow.Tag;

					if (task.IsSubproject)
						lst.Add(
							RIndicators.tasktype.Images[2]);

					//if Task is NOT Complete
					if (task.PercentComplete.Percent < 100M)
					{
						// MSO, MFO, SNLT and FNLT share one constraint image, SNET and FNET share
						// another, and other constraint types add none.
						if (task.ConstraintType != null)
						{
							switch (task.ConstraintType.Type)
							{
							case ConstraintTypeEnum.MSO:
							case ConstraintTypeEnum.MFO:
							case ConstraintTypeEnum.SNLT:
							case ConstraintTypeEnum.FNLT:
								lst.Add(RIndicators.constraint.Images[1]);
								break;

							case ConstraintTypeEnum.SNET:
							case ConstraintTypeEnum.FNET:
								lst.Add(RIndicators.constraint.Images[0]);
								break;
							}
						}

						// A deadline indicator is added only when a deadline is set and falls
						// before the task's finish.
						if (task.Deadline.Date != DateTime.MinValue & task.Deadline.Date != System.DateTime.MinValue &&
							task.Deadline.Ticks < task.Finish.Ticks)
							lst.Add(RIndicators.miscellaneous.Images[0]);
					}
					else
					{
						// A task at 100 percent or more gets this image instead of constraint and
						// deadline images.
						lst.Add(RIndicators.tasktype.Images[1]);
					}

					if (task.RecurringTask != null)
						lst.Add(RIndicators.tasktype.Images[6]);

					// Non-empty notes add the notes image, then the RTF is loaded and its plain
					// lines are cut into at most six pieces of up to 64 characters; a
					// 150-character line gives pieces of 64, 64 and 22.
					if (task.Notes != string.Empty)
					{
						lst.Add(RIndicators.miscellaneous.Images[3]);
						RichTextBox rtbox = new RichTextBox();
						rtbox.Rtf = task.Notes;


						string[] t = new String[6];
						int n = 0;

						for (int i = 0; i < rtbox.Lines.Length; i++)
						{
							int k = 0;
							while (rtbox.Lines[i].Length > k + 64)
							{
								t[n] = rtbox.Lines[i].Substring(k, 64);
								k += 64;
								n++;
								if (n == 6) break;
							}
							if (n == 6) break;

							t[n] = rtbox.Lines[i].Substring(k, rtbox.Lines[i].Length - k);
							n++;
							if (n == 6) break;
						}
					}

					if (task.Hyperlink != null)
						lst.Add(RIndicators.miscellaneous.Images[1]);


					if (task.TaskCalendar != null)
						lst.Add(RIndicators.tasktype.Images[0]);
				}

				// Resources only contribute the notes indicator, with the same six-piece,
				// 64-character split.
				if (PRow.Tag != null && (PRow.Tag is Resource) && !((Resource)PRow.Tag).IsNull)
				{
					Resource resource = (Resource)PRow.Tag;
					if (resource.Notes != string.Empty)
					{
						lst.Add(RIndicators.miscellaneous.Images[3]);
						RichTextBox rtbox = new RichTextBox();
						rtbox.Rtf = resource.Notes;

						string[] t = new String[6];
						int n = 0;

						for (int i = 0; i < rtbox.Lines.Length; i++)
						{
							int k = 0;
							while (rtbox.Lines[i].Length > k + 64)
							{
								t[n] = rtbox.Lines[i].Substring(k, 64);
								k += 64;
								n++;
								if (n == 6) break;
							}
							if (n == 6) break;

							t[n] = rtbox.Lines[i].Substring(k, rtbox.Lines[i].Length - k);
							n++;
							if (n == 6) break;
						}


					}
				}
            }
			return lst;
		}

		public void SetStyle()
		{
		}

		public void Draw(Graphics g, int x, int y)
		{
			Draw(g, x, y, false, 100, 100);
		}

		public void Draw(Graphics g, int x, int y, bool print, int xZoom, int yZoom)
		{
			// Hidden rows and zero-width columns draw nothing.
			if (PRow.Visible && (Width > 0))
			{
 // A changed column width clears the cached text width, except on the first draw.
 if (mOldWidth != PColumn.Width)
 {
	 if (mOldWidth != -1) ResetTextWidth();

	 mOldWidth = PColumn.Width;
 }
 // Rows shorter than 18 px trim by character rather than by word.
 mFormat.Trimming = (Height < 18) ? StringTrimming.Character : StringTrimming.Word;

 // Zoom values are percentages: a width of 120 at xZoom 150 gives 180.
 int w = (Width * xZoom) / 100;
 int h = (Height * yZoom) / 100;
				Rectangle r = new Rectangle(x, y, w, h);
				#region 8.1.2011

 Region region = g.Clip;

 Font font = mFont;

 // When zoomed vertically the font is rebuilt from a starting size (doubled when zooming in) and
 // shrunk in 0.5 steps until the text is shorter than the cell or the size reaches 2; size 8 at
 // yZoom 200 starts at 16.
 if (yZoom != 100)
 {
	 float d = ((yZoom > 100) ? 2 : 1) * font.Size;
	 while ((d > 2) && (g.MeasureString(Text, mFont).Height >= h))
	 {
		 mFont = new Font(font.Name, d, font.Style);

		 d -= 0.5f;
	 }
 }

 mFormat.Alignment = Alignment;
 #endregion
 // Fixed cells get a white background before their content is drawn.
 if (Fixed)
 {
	 SolidBrush sb = new SolidBrush(Color.White);
	 g.FillRectangle(sb, r);
 }

 // Keeps a 1 px inset on every side of the cell.
 r.X += 1;
 r.Y += 1;
 r.Width -= 2;
 r.Height -= 2;

 int i = 0;

 if (UseIndent)
 {
	 i = (Indent * xZoom) / 100;
	 r.X += i;
	 r.Width -= i;
 }

 if (r.Width < 1)
	 r.Width = 1;

 // Cells outside the clip restore the font and return without drawing.
 if (!g.ClipBounds.IntersectsWith(r))
 {
	 mFont = font;
	 return;
 }

 if (UseImages)
 {
	 // The horizontal step is the first image's scaled width, or 18 px when there are none.
	 int dx = (Images.Count > 0) ? ((Image)Images[0]).Width * xZoom / 100 : 18;

	 // Only images that fit are drawn: w = 60 and dx = 16 give (60 - 2) / 16 = 3.
	 int nImages = Math.Min(Images.Count, (w - 2) / dx);

	 int xx = x + 2;//2 for magrin
	 switch (Alignment)
	 {
	 case StringAlignment.Near: { }; break;
	 case StringAlignment.Center: xx = x + ((w - nImages * dx) / 2); break;
	 case StringAlignment.Far: xx = x + w - 2 - (nImages * dx); break;

	 }

	 // The source rectangle crops each image to the cell height and to the width minus 4 px.
	 Rectangle source = new Rectangle(0, 0, w - 4, h);
	 for (i = 0; i < nImages; i++)
	 {
		 Image img = (Image)Images[i];
		 if (xZoom == 100)
		 {
			 g.DrawImage(img, xx, y, source, GraphicsUnit.Pixel);
			 xx += img.Width + 1;
		 }
		 else
		 {
			 g.DrawImage(img, (float)xx, (float)y, img.Width * xZoom / 100f, img.Height * yZoom / 100f);
			 xx += dx + 1;
		 }
	 }

 }
 else
	 g.DrawString(Text, mFont, new SolidBrush(mColor), r, mFormat);
 // Restores the font that the zoom step may have replaced, then the clip captured earlier.
 mFont = font;
 g.SetClip(region, System.Drawing.Drawing2D.CombineMode.Replace);
			}
		}

		public override string ToString()
		{
			// Commas become spaces, so "a,b" returns "a b"; a cell whose text was never loaded
			// returns an empty string.
			return _Text != null ? _Text.Replace(",", " ") : "";
		}

		public void Dispose() 
		{ 
			if (Images != null)
			{
				foreach (Image im in Images)
					im.Dispose();
				Images.Clear();
			}
			
			// The shared static font is skipped so the other cells that use it are unaffected.
			if (mFont != null && mFont != FontArial)
				mFont.Dispose();
		}
	}
}
