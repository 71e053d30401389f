using Velvario.MPPPCL.Mpp;
using Velvario.Web.Print.Task_Usage;

namespace Velvario.Web.Print.Resource_Usage
{
    /// <summary>The resource usage printed: a row per resource and its assignments, their work per cell (RUCachedColumns).</summary>
    public class SResourceUsage : STaskUsage
    {
        public SResourceUsage(MPPFile file, string indicatorsBinaryFile)
            : base(file, indicatorsBinaryFile)
        {
        }

        protected override TUCachedColumns NewCache()
        {
            return new RUCachedColumns(View, File);
        }
    }
}
