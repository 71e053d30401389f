/*
 * Renders one task's bar for a named view into a GIF image and writes it to the response.
 * ProcessRequest first validates the query parameters and returns an empty response if any is
 * missing or not an integer, or if Width or Height is not positive. It then reads the project from
 * session state under "mppFile", derives bar sizing from the view's timescale and draws the bar
 * once per row.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows;
using System.Web;
using System.Web.SessionState;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support;
using Velvario.Web.Print.Gantt_Chart;
using Point = System.Drawing.Point;
using DrawTask = EltaVo.DrawTask;

namespace Velvario.Web.Handlers
{
    public class DrawTaskbarHandler : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            if (context.Request["ViewName"] == null)
            {
                return;
            }

            int TaskId;
            if (context.Request["TaskId"] == null || !int.TryParse(context.Request["TaskId"], out TaskId))
            {
                return;
            }

            int Width, Height;
            // Width and Height must be positive because they size the bitmap directly.
            if (context.Request["Height"] == null || !int.TryParse(context.Request["Height"], out Height) || Height <= 0)
            {
                return;
            }
            if (context.Request["Width"] == null || !int.TryParse(context.Request["Width"], out Width) || Width <= 0)
            {
                return;
            }

            int Offset;
            if (context.Request["Offset"] == null || !int.TryParse(context.Request["Offset"], out Offset))
            {
                return;
            }

            int Rows;
            if (context.Request["Rows"] == null || !int.TryParse(context.Request["Rows"], out Rows))
            {
                return;
            }

            int RowHeight;
            if (context.Request["RowHeight"] == null || !int.TryParse(context.Request["RowHeight"], out RowHeight))
            {
                return;
            }

            Bitmap timescaleBitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics timescaleGraphics = Graphics.FromImage(timescaleBitmap);
            Utils.LoadLanguage();
            MPPFile mpp = HttpContext.Current.Session["mppFile"] as MPPFile;
            Task task = mpp.getTaskByUniqueID(TaskId);
            string viewName = context.Request["ViewName"];
            ViewData view = mpp.Views[viewName];

            Timescale tscale = view.Timescale;
            // The boolean passed here is true only when the bottom and middle tiers share both
            // their units and their count.
            float unitSize = GanttUnit.GetStep(tscale.BottomTier.Units, tscale.Size, tscale.BottomTier.Count, tscale.BottomTier.Units == tscale.MiddleTier.Units && tscale.BottomTier.Count == tscale.MiddleTier.Count, 100);
            // day is capped at unitSize, so it never exceeds the step used for bar drawing.
            float day = Math.Min(unitSize, (float)GanttUnit.GetUnitSize(tscale.BottomTier.Units, tscale.Size, tscale.BottomTier.Units == tscale.MiddleTier.Units && tscale.BottomTier.Count == tscale.MiddleTier.Count, 100, false, -1));
            // A stored date format of 255 defers to the project's default date format.
            int dateFormatType = view.GLayout.DateFormatType == 255 ? mpp.OptionsViewDate.Default : view.GLayout.DateFormatType;

            if (task == null)
            {
                // An unknown task id ends the request with no image written.
                return;
            }
            timescaleGraphics.Clear(Color.Thistle);
            float unitWidth = unitSize;
            float barHeight = view.GLayout.BarHeight;
            // The bar is shifted left by Offset pixels, so with Offset=50 whatever lies 50 pixels
            // into the chart is drawn at x=0.
            int tx = -Offset;
            int y = 0;
            for (int t = 0; t < Rows; t++)
            {
                // y advances by the view's text rows above row t before drawing, then by the rows
                // below plus the row itself; for example, with RowHeight 20, TextTop[0]=1 and
                // TextBottom[0]=0, row 0 is drawn at y=20 and y ends at 40.
                y += view.TextTop[t] * RowHeight;
                DrawTask.DrawBar(task, timescaleGraphics, mpp, false, view, 
                    new SizeF(unitWidth, barHeight),new Point(tx,y),
                    dateFormatType, t, true, day, true); 
                y += (view.TextBottom[t]+1) * RowHeight;
            }



            context.Response.ContentType = "image/gif";
            // The bitmap is encoded with a 256-entry color table, passing along the same Thistle
            // color it was cleared to.
            Utils.SaveGIFWithNewColorTable(timescaleBitmap, context.Response.OutputStream, 256, true, Color.Thistle);
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
