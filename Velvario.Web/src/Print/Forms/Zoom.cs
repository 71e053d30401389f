namespace Velvario.Web.Print.Forms
{
    /// <summary>The zoom of the resource graph, on the graph's time scale.</summary>
    public class Zoom
    {
        private Unit unit;

        public Zoom(Unit unit)
        {
            this.unit = unit;
        }
    }
}
