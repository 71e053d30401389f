using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Resource_Sheet
{
    /// <summary>The resource sheet printed: the view's table, a row per resource.</summary>
    public class SResourceSheet : ScreenControl
    {
        public SResourceSheet(MPPFile file, string indicatorsBinaryFile)
            : base(file, true)
        {
        }
    }
}
