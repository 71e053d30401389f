/*
 * Renders the timescale header of one named project view as a PNG image and writes it to the
 * response. The project is opened through Utils, then ViewName, Height and Width are checked, and
 * any failed check ends the request with no body. Optional Period and Tiers values override the
 * start date and the tier layout. A DrawHeader is built with either the view's own timescale or
 * the overridden copy, then draws onto a bitmap of the requested size.
 */
using System;
using Velvario.MPPPCL.Mpp;
using System.Web;
using System.Web.SessionState;
using System.Drawing;
using Velvario.MPPPCL.Support;
using Velvario.Web.Print.Gantt_Chart;
using Velvario.Web.Print;

namespace Velvario.Web.Handlers
{
    public class DrawTimescaleHandler : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            DateTime minDate = DateTime.MinValue;
            int Width, Height;
            bool bTiersOverrite = false;
            bool bPeriodOverrite = false;
            Velvario.MPPPCL.Mpp.Timescale TiersOverrite = new Velvario.MPPPCL.Mpp.Timescale();
            DateTime PeriodOverrite = default(DateTime);
            HttpSessionState session = context.Session;

            MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
            MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            
            if (context.Request["ViewName"] == null)
            {
                return;
            }

            // Height and Width must both parse as integers greater than zero, or nothing is drawn.
            if (context.Request["Height"] == null || !int.TryParse(context.Request["Height"], out Height) || Height <= 0)
            {
                return;
            }
            if (context.Request["Width"] == null || !int.TryParse(context.Request["Width"], out Width) || Width <= 0)
            {
                return;
            }
            if (context.Request["Period"] != null)
            {
                bPeriodOverrite = true;

                string period = context.Request["Period"];
                // If Period is present but does not parse, the flag stays true and PeriodOverrite
                // is left at DateTime.MinValue, which then becomes the drawing start date.
                DateTime.TryParse(period, out PeriodOverrite);
            }

            string viewName = context.Request["ViewName"];

            ViewData view = mpp.Views[viewName];
            Timescale tscale = view.Timescale;

            if (context.Request["Tiers"] != null)
            {
                bTiersOverrite = true;
            }

            if (bTiersOverrite)
            {
                int tiers = 0;
                int tser;
                // Copy runs before any tier value is read, so every value set below is applied
                // after it.
                tscale.Copy(TiersOverrite);
                // If Tiers does not parse, tiers stays 0, so Size can still apply but no tier
                // units or counts are read.
                if (context.Request["Tiers"] != null && int.TryParse(context.Request["Tiers"], out tiers))
                {
                    TiersOverrite.Show = tiers;
                }
                if (context.Request["Size"] != null && int.TryParse(context.Request["Size"], out tser))
                {
                    TiersOverrite.Size = tser;
                }
                // The tier count decides which tiers are read. For example, Tiers=2 reads
                // MiddleU/MiddleC and BottomU/BottomC but ignores TopU/TopC. Top is read only when
                // the count is 3 or more.
                if (tiers > 0)
                {
                    if (context.Request["MiddleU"] != null && int.TryParse(context.Request["MiddleU"], out tser))
                    {
                        TiersOverrite.MiddleTier.Units = (UnitsTypes)tser;
                    }
                    if (context.Request["MiddleC"] != null && int.TryParse(context.Request["MiddleC"], out tser))
                    {
                        TiersOverrite.MiddleTier.Count = tser;
                    }
                }
                if (tiers > 1)
                {
                    if (context.Request["BottomU"] != null && int.TryParse(context.Request["BottomU"], out tser))
                    {
                        TiersOverrite.BottomTier.Units = (UnitsTypes)tser;
                    }
                    if (context.Request["BottomC"] != null && int.TryParse(context.Request["BottomC"], out tser))
                    {
                        TiersOverrite.BottomTier.Count = tser;
                    }
                }
                if (tiers > 2)
                {
                    if (context.Request["TopU"] != null && int.TryParse(context.Request["TopU"], out tser))
                    {
                        TiersOverrite.TopTier.Units = (UnitsTypes)tser;
                    }
                    if (context.Request["TopC"] != null && int.TryParse(context.Request["TopC"], out tser))
                    {
                        TiersOverrite.TopTier.Count = tser;
                    }
                }
                // Repair is called once, after all requested values have been written into the
                // override.
                TiersOverrite.Repair();
            }
            minDate = mpp.ProjectHeader.StartDate;
            // The correction uses the view's own timescale even when a tier override is active.
            minDate = Utils.CorrectStartDate(minDate, view.Timescale);
            // A valid Period replaces the corrected project start date outright.
            if (bPeriodOverrite)
            {
                minDate = PeriodOverrite;
            }

            Bitmap timescaleBitmap = new Bitmap(Width, Height);
            Graphics timescaleGraphics = Graphics.FromImage(timescaleBitmap);
            DrawHeader drawTimescale = null;
            if (!bTiersOverrite)
            {
                drawTimescale = new DrawHeader(view, view.Timescale,
                    minDate,
                            mpp.ProjectHeader.StartDate, null, Height, Width);
            }
            else
            {
                drawTimescale = new DrawHeader(view, TiersOverrite,
                    minDate,
                            mpp.ProjectHeader.StartDate, null, Height, Width);
            }

            // Usage views get a unit size of 50 and the resource graph 45. Both are assigned
            // before Draw runs.
            if (view.ScreenType == ScreenTypes.RESOURCE_USAGE || view.ScreenType == ScreenTypes.TASK_USAGE)
            {
                drawTimescale.mUnitSize = 50;
            }
            if (view.ScreenType == ScreenTypes.RESOURCE_GRAPH)
            {
                drawTimescale.mUnitSize = 45;
            }
            drawTimescale.Draw(timescaleGraphics, true);
            // The content type is set before the image bytes are written to the output stream.
            context.Response.ContentType = "image/png";
            Utils.SaveImageStream(timescaleBitmap, context.Response.OutputStream);
            // The Graphics object is disposed before the bitmap it was created from.
            timescaleGraphics.Dispose();
            timescaleBitmap.Dispose();
            context.Response.Flush();
        }

        public bool IsReusable
        {
            get
            {
                // Returning false means ASP.NET does not reuse this handler instance for another
                // request.
                return false;
            }
        }
    }
}
