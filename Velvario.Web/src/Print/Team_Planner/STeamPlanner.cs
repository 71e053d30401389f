using System.Drawing;
using EltaVo;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print.Team_Planner
{
    /// <summary>
    /// The team planner printed: the table, a row per resource as high as its rows of assignments, and
    /// its assignments' bars in the chart (EltaVo's DrawResource, in the view's bar styles).
    /// </summary>
    public class STeamPlanner : ScreenControl
    {
        public STeamPlanner(MPPFile file, string indicatorsBinaryFile)
            : base(file, true)
        {
        }

        public override bool HasTimescale { get { return true; } }

        protected override int RowHeightOf(object item)
        {
            return System.Math.Max(View.TPLayout.BarHeightTeamPlanner, Utils.GetResourceRowHeight(item as Resource, View));
        }

        protected override void DrawChartRow(Graphics g, object item, Rectangle row)
        {
            Resource resource = item as Resource;
            int bar = View.TPLayout.BarHeightTeamPlanner;
            for (int r = 0; resource != null && r * bar < row.Height; r++)
            {
                DrawResource.DrawBar(resource, g, File, true, View, new SizeF(PixelsPerDay, bar), new Point(OriginX, row.Y + r * bar),
                    DatePattern, r, false, UnitSize, true, is3D);
            }
        }
    }
}
