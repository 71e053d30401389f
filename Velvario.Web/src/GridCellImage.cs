/*
 * Plain holder pairing a CSS class with text for one cell image.
 */
namespace Velvario.Web
{
	public class GridCellImage
	{
		public string CssClass;
		public string Text;
		
		public GridCellImage()
		{
		}
	}
}
