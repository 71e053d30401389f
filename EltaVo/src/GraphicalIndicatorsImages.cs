/*
 * Loads, once per process in the static constructor, a shared list of 16×15 indicator images from
 * this type's embedded resources.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace EltaVo {
	public class GraphicalIndicatorsImages {

		public static ImageList Images;
		static GraphicalIndicatorsImages() {
			ResourceManager resources = new ResourceManager(typeof(GraphicalIndicatorsImages));
			Images = new ImageList();
			Images.ImageSize = new System.Drawing.Size(16, 15);
			Images.ImageStream = ((ImageListStreamer)(resources.GetObject("Images.ImageStream")));
			Images.TransparentColor = Color.Transparent;
		}
	}
}
