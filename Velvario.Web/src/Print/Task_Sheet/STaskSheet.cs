using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Task_Sheet
{
    /// <summary>The task sheet printed: the view's table, a row per task.</summary>
    public class STaskSheet : ScreenControl
    {
        public STaskSheet(MPPFile file, string indicatorsBinaryFile)
            : base(file, true)
        {
        }
    }
}
