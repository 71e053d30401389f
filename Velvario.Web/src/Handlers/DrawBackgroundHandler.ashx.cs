/*
 * Renders the Gantt chart background for a named view of the current project file as a grayscale
 * GIF, sized by the Width and Height query values. ProcessRequest opens the file through Utils,
 * checks the parameters, aligns the project start to the view's timescale, and has DrawBackground
 * paint into a bitmap that Utils then encodes into the response.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.Print.Gantt_Chart;

namespace Velvario.Web.Handlers
{
    public class DrawBackgroundHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            DateTime viewDate = DateTime.MinValue;
            int width;
            int height;

            Lang log = null;
            MPPFile mpp = null; //The file, which the user is viewing.
            log = Utils.LoadLanguage();
            mpp = Utils.OpenMppFile(string.Empty, string.Empty, log);

            // Any missing or invalid parameter ends the request with an empty response; Width and
            // Height must parse as positive integers.
            if (context.Request["ViewName"] == null)
            {
                return;
            }

            if (context.Request["Height"] == null || !int.TryParse(context.Request["Height"], out height) || height <= 0)
            {
                return;
            }

            if (context.Request["Width"] == null || !int.TryParse(context.Request["Width"], out width) || width <= 0)
            {
                return;
            }

            string cViewName = context.Request["ViewName"];
            ViewData oView = mpp.Views[cViewName];
            Timescale timescale = oView.Timescale;
            viewDate = mpp.ProjectHeader.StartDate;

            // The chart starts at the project start date once Utils.CorrectStartDate has aligned
            // it to the view's timescale.
            viewDate = Utils.CorrectStartDate(viewDate, oView.Timescale);

            Bitmap image = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(image);

            DrawBackground drawBackground = new DrawBackground(oView,
                timescale,
                viewDate,
                mpp.ProjectHeader.StartDate,
                (Panel)null,
                5,
                width);

            // Week-based Gantt views use a unit size of 50 and tracking Gantt uses 45; other views
            // keep whatever DrawBackground set.
            if (oView.ScreenType == ScreenTypes.GANTTCHART_LEFTWEEK ||
                oView.ScreenType == ScreenTypes.GANTTCHART_FULLWEEK)
            {
                drawBackground.mUnitSize = 50;
            }

            if (oView.ScreenType == ScreenTypes.TRACKINGGANTT)
            {
                drawBackground.mUnitSize = 45;
            }

            drawBackground.Draw(graphics, true);

            context.Response.ContentType = "image/gif";
            Utils.SaveGIFWithNewColorTableGray(image, context.Response.OutputStream, 256, true);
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
