/*
 * Builds a bar chart of one resource's allocation over time from a project file, for both screen
 * drawing and page printing. Generate takes the resource from the active view's Tag, can rebuild a
 * per-day record of its peak units (GenerateVisResAll), and groups that record into the visible
 * columns (GenerateVisRes). It then picks the horizontal scale lines from the visible peak
 * (GenerateLines). DrawLeft paints the value labels and the legend box, and DrawRight paints the
 * header, grid, bars and peak-units band. Print keeps its own copies of the record and the lines
 * (pVisRes, pLines), and each call draws one page while moving the shared Unit's print dates
 * forward. The per-day record must exist before GenerateVisRes or Print run, because
 * GenerateVisRes returns early without it and Print's first call copies it.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Mpp.View;
using Velvario.Web.Print;
using Velvario.Web.Print.Forms;

namespace Velvario.Web.Print.Resource_Graph
{
    #region --- Graph Resources ---
    /// <summary>
    /// <b>ResGraph</b> - Class the handles the resource graph with all the rectangle repersenting it.
    /// </summary>
    public class ResGraph : IDisposable
    {
        //Text
        private String Name = "ResGraph class";
        /// <summary>
        /// Default captions for the legend and the peak-units band; SetLanguage overwrites all
        /// three from the file's language table whenever mFile is not null.
        /// </summary>
        private String m_Overallocated = "Overallocated:";
        private String m_Allocated = "Allocated:";
        private String m_PeakUnits = "Peak Units:";

        //Main Elements
        private MPPFile mFile;
        /// <summary>
        /// Used as the first date of the time header; with no file it is today and the end date is
        /// one month later.
        /// </summary>
        private System.DateTime startDate; //project start date
        private System.DateTime endDate; //project end date

        //Drawing Controls
        public Unit unit;
        private System.DateTime hDate;
        private int m_hScroll;

        /// <summary>
        /// Pixel offset of the first visible column, kept equal to hScroll times unit.width by the
        /// hScroll setter.
        /// </summary>
        private int pixelStart;				//planing view's upper x coordinate
        private System.Drawing.Point hPoint = new System.Drawing.Point(0, 0);
        private System.Drawing.Point pBackPoint;		//upper left corner for the background
        /// <summary>
        /// When it is -1, the next Print call builds the print record and print lines before
        /// drawing; Print then sets it to 0 so that later pages reuse them.
        /// </summary>
        public int prevLine = -1;
        public Zoom zoom;

        /// <summary>
        /// Scroll position counted in time units, not pixels. For example, hScroll 5 with a unit
        /// width of 30 gives pixelStart 150. The setter reads unit, so it needs the constructor to
        /// have run.
        /// </summary>
        public int hScroll
        {
            get { return m_hScroll; }
            set
            {
                m_hScroll = value;
                pixelStart = m_hScroll * unit.width;
            }
        }

        public int hScrollLeft;

        /// <summary>
        /// <b>ProjectHeaderStartDate</b> - Returns the headers start date based off the MPPFile given when this class
        /// was initialized.
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime ProjectHeaderStartDate
        {
            // The header start date, passed through Utils.SetTime000 before use;
            // GenerateVisResAll, GetHSteps and PrintSize all count days from this value.
            get
            {
                DateTime date = mFile.ProjectHeader.StartDate;
                Utils.SetTime000(ref date);
                return date;
            }
        }

        //Resource drawing
        private VisRes visRes, pVisRes;
        /// <summary>
        /// Scratch rectangle reused by DrawLeft; its position and size are set again at the start
        /// of each legend box, because the box code then grows it in place.
        /// </summary>
        private System.Drawing.RectangleF textRectangle = new System.Drawing.RectangleF(0f, 0f, 0f, 0f);
        public MPPPCL.Mpp.Resource res; //resource

        /// <summary>
        /// Screen and print scale lines are kept apart so that printing never changes the screen
        /// grid; each pair is rebuilt whole by GenerateLines.
        /// </summary>
        private ResGraph.Lines lines, pLines; //graph's horizontal lines and the records for unit values
        
        #region Win Font Variables
        private System.Drawing.Font font = new System.Drawing.Font("Arial", 9F);
        private System.Drawing.Font fontOver = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
        private System.Drawing.Brush textBrush = System.Drawing.Brushes.Black;
        private System.Drawing.SolidBrush textBrushOver = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
        private System.Drawing.Brush subTextBrush = System.Drawing.Brushes.Black;
        private System.Drawing.Font fontSub = new System.Drawing.Font("Arial", 8F);
        private System.Drawing.Pen penRectangle = System.Drawing.Pens.Black;
        #endregion

        public string resourceName;
        /// <summary>
        /// isMaterial is set by Generate from the resource type. peakUnits starts true and makes
        /// every drawing path reserve a 32-pixel band at the bottom for per-column values.
        /// </summary>
        private bool isMaterial, peakUnits = true;
        public bool ok;
        /// <summary>
        /// Index of the first real resource: 1 when the first entry of the resource list has a null
        /// or empty name, otherwise 0.
        /// </summary>
        public int resStart;
        public bool isEmpty;

        //---

        /// <summary>
        /// Constructor for the <b>ResGraph</b> class.
        /// </summary>
        /// <param name="mFile_ref"></param>
        public ResGraph(MPPPCL.Mpp.MPPFile mFile_ref)
        {
            SetLanguage(false);
            mFile = mFile_ref;
            // Without a file there is no header to read, so the chart falls back to a one-month
            // span starting today.
            if (mFile == null)
            {
                startDate = DateTime.Today;
                endDate = DateTime.Today.AddMonths(1);
            }
            else
            {
                startDate = ProjectHeaderStartDate;
                endDate = mFile.ProjectHeader.FinishDate;
                resStart = 0;
                if (mFile.ActiveViewData.AllResources.Count > 0)
                {
                    // A nameless first entry is treated as a blank row, so it is not counted. For
                    // example, a list holding only one nameless entry gives resStart 1, so 1 - 1 =
                    // 0 and isEmpty becomes true.
                    if (((Resource)mFile.ActiveViewData.AllResources[0]).Name != null && ((Resource)mFile.ActiveViewData.AllResources[0]).Name.CompareTo("") != 0)
                        resStart = 0;
                    else
                        resStart = 1;
                }
                isEmpty = (mFile.ActiveViewData.AllResources.Count - resStart > 0) ? false : true;
            }
            hDate = startDate;
            // Unit receives mFile even when it is null; the Zoom object shares this same Unit
            // instance.
            unit = new Unit(mFile, startDate, false);
            zoom = new Zoom(unit);
            pBackPoint = new System.Drawing.Point(0, 0);
        }
        
        /// <summary>
        /// <b>Generate</b> - Generates the Resources
        /// </summary>
        /// <param name="hWidth"></param>
        /// <param name="hHeight"></param>
        /// <param name="resChange"></param>
        public void Generate(int hWidth, int hHeight, bool resChange)
        {
            // ok is set to true before anything else and is not set to false anywhere in this
            // method, even when the empty catch swallows an error.
            ok = true;

            try
            {
                // The resource to chart is whatever the active view stores in Tag; a null Tag
                // leads to a grid with the default scale and no bars.
                res = (Resource)mFile.ActiveViewData.Tag;
                if (res != null)
                {
                    // Anything that is not a work resource is drawn as material: values labelled
                    // times 8 with no percent sign, and no overallocated part in the bars.
                    isMaterial = !res.IsWork();
                    // Only a change of resource rebuilds the per-day record; otherwise the
                    // existing visRes is grouped again, for example after a scroll.
                    if (resChange)
                    {
                        //complete record (for a resource) with all values in all dates from project header
                        GenerateVisResAll(res);
                    }
                    // Columns start at the Unit's bottom header date. Screen mode ignores the last
                    // argument, so 1 has no effect here.
                    GenerateVisRes(hWidth, hHeight, unit.hDateBottom, false, 1);
                    // The scale is fitted to the peak of the visible columns only, so it can
                    // change as the view scrolls.
                    if (visRes != null)
                        GenerateLines(hHeight, visRes.peak, false);
                }
                else
                    GenerateLines(hHeight, 1, false);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// <b>GenerateLines</b> - Generates the lines needed for the <b>ResGraph</b> class.
        /// </summary>
        /// <param name="height"></param>
        /// <param name="peak"></param>
        /// <param name="IsPrinting"></param>
        private void GenerateLines(int height, double peak, bool IsPrinting)
        {
            try
            {
                ResGraph.Lines lines_;
                // Screen and print each get a fresh Lines object, so the scale settings of an
                // earlier call never carry over.
                if (IsPrinting)
                {
                    pLines = new ResGraph.Lines();
                    lines_ = pLines;
                }
                else
                {
                    lines = new ResGraph.Lines();
                    lines_ = lines;
                }

                if (peakUnits)
                    height -= 32; //peak units band
                // The top 36 pixels are left for the time header, and the lines spread over the
                // remaining height.
                lines_.unitHeight = height - 36;

                // Below 136 usable pixels the Lines defaults stay in place: 5 lines of 20, maximum
                // 100.
                if (height >= 136)
                {
                    if (isMaterial)
                    {
                        // Material peaks are multiplied by 8 to match the times-8 labels. At peak
                        // 1 or less, count stays 5 and the scale is 1.6, so the lines read 8, 6.4,
                        // 4.8, 3.2 and 1.6.
                        if (peak <= 1f)
                            lines_.scale = 1.6d; //=8/5  que 5 lineas separadas a 20 puntos
                        else if (peak <= 20f)
                        {
                            // The count is rounded up. For example, a peak of 3 gives 24 / 20 =
                            // 1.2, which becomes 2 lines, so the maximum is 40.
                            lines_.count = (int)(peak * 8) / 20;
                            if (lines_.count != (peak * 8) / 20)
                                lines_.count++;
                            lines_.scale = 20;
                        }
                        else if (peak <= 40f)
                        {
                            lines_.count = (int)(peak * 8) / 50;
                            if (lines_.count != (peak * 8) / 50)
                                lines_.count++;
                            lines_.scale = 50;
                        }
                        else if (peak < 100f)
                        {
                            lines_.count = (int)(peak * 8) / 100;
                            if (lines_.count != (peak * 8) / 100)
                                lines_.count++;
                            lines_.scale = 100;
                        }
                        else
                        {
                            // For example, a peak of 250 gives units 200, and 2000 / 200 = 10
                            // lines, so the maximum is 2000.
                            int units = 100 * ((int)peak / 100); //convert units to steps of 100
                            lines_.count = (int)(peak * 8) / units;
                            if (lines_.count != (peak * 8) / units)
                                lines_.count++;
                            lines_.scale = units;
                        }
                    }
                    else
                    { //resource
                        // Work values are fractions of full time, so they are multiplied by 100 to
                        // get percent. For example, a peak of 1.5 gives 150 / 20 = 7.5, which
                        // becomes 8 lines of 20, so the maximum is 160%.
                        if (peak <= 1f)
                        {
                            lines_.count = 5;
                            lines_.scale = 20;
                        }
                        else if (peak <= 2f)
                        {
                            lines_.count = (int)(peak * 100) / 20;
                            if (lines_.count != (peak * 100) / 20)
                                lines_.count++;
                            lines_.scale = 20;
                        }
                        else if (peak <= 4f)
                        {
                            lines_.count = (int)(peak * 100) / 50;
                            if (lines_.count != (peak * 100) / 50)
                                lines_.count++;
                            lines_.scale = 50;
                        }
                        else if (peak < 10f)
                        {
                            lines_.count = (int)(peak * 100) / 100;
                            if (lines_.count != (peak * 100) / 100)
                                lines_.count++;
                            lines_.scale = 100;
                        }
                        else
                        {
                            // For example, a peak of 25 gives units 100 × 2 = 200, and 2500 / 200
                            // = 12.5, which becomes 13 lines, so the maximum is 2600%.
                            int units = 100 * ((int)peak / 10); //convert units to steps of 100
                            lines_.count = (int)(peak * 100) / units;
                            if (lines_.count != (peak * 100) / units)
                                lines_.count++;
                            lines_.scale = units;
                        }
                    }
                }
                // The top line's value is count × scale, and unitValue comes back to the scale.
                // unitHeight changes from total height to the pixel gap between lines.
                lines_.maxValue = (Single)(lines_.count * lines_.scale);
                lines_.unitHeight /= lines_.count;
                lines_.unitValue = lines_.maxValue / lines_.count;

                lines_.posVal = new ResGraph.Lines.Info[lines_.count];

                for (int i = 0; i < lines_.count; i++)
                {
                    lines_.posVal[i] = new ResGraph.Lines.Info();
                    // Lines run from the top down, starting at y 36 with the largest value; the
                    // zero baseline is not one of them. For example, height 300 with the band
                    // gives 232 / 5 = 46.4, so the lines sit at 36, 82, 128, 175 and 221 and read
                    // 100, 80, 60, 40 and 20.
                    lines_.posVal[i].height = 36 + (int)(i * lines_.unitHeight);
                    lines_.posVal[i].ResMaxUnits = lines_.maxValue - i * lines_.unitValue;
                }
            }
            catch (Exception) { }
        }
        
        /// <summary>
        /// <b>GenerateVisRes</b> - Generates the res by date with the resouce data.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="StartDate"></param>
        /// <param name="IsPrinting"></param>
        /// <param name="zoom"></param>
        public void GenerateVisRes(int width, int height, System.DateTime StartDate, bool IsPrinting, int zoom)
        {
            try
            {
                // Nothing is grouped until GenerateVisResAll has built visRes. Print mode uses
                // pVisRes, which Print creates on its first call.
                if (res == null || visRes == null)
                    return;

                int uWidth;
                VisRes vr;
                // Print columns are scaled by zoom as a percent and only whole columns count. The
                // screen adds one column to cover a partly visible one at the right edge. For
                // example, width 700 with unit width 30 gives 24 screen columns, and at zoom 50 it
                // gives 46 print columns.
                if (IsPrinting)
                {
                    uWidth = unit.width * zoom / 100;
                    vr = pVisRes;
                    vr.count = width / uWidth;
                }
                else
                {
                    uWidth = unit.width;
                    vr = visRes;
                    vr.count = (width / unit.width) + 1;
                }

                System.DateTime date = StartDate;
                
                // values is reallocated and peak reset on every call, so both describe only the
                // current set of columns.
                vr.values = new double[vr.count];
                vr.peak = 0;

                for (int c = 0; c < vr.count; c++)
                {
                    int j;
                    double value;
                    // The bottom header unit decides how many days go into one column; for any
                    // index other than 0 to 3 every column stays 0.
                    switch (unit.bottomUnitsIndex)
                    {
                        case 3: //date
                            j = 0;
                            vr.values[c] = 0;
                            // Each column scans the per-day record from its start until it reaches
                            // a date not before the wanted one, stopping at the last entry. Only
                            // an exact date match supplies a value, so dates outside the record
                            // give 0.
                            for (; date > vr.allVal[j].dateTime && j < vr.allVal.Length - 1; j++)
                            { }
                            if (date == vr.allVal[j].dateTime)
                                vr.values[c] = vr.allVal[j].value;
                            if (vr.peak < vr.values[c])
                                vr.peak = vr.values[c];

                            date = date.AddDays(1);
                            break;
                        case 2: //week
                            // A week column holds the highest daily value over 7 days in a row. j
                            // is not reset between those days because the dates only increase.
                            j = 0;
                            value = 0;
                            vr.values[c] = 0;
                            for (int i = 0; i < 7; i++)
                            {
                                for (; date > vr.allVal[j].dateTime && j < vr.allVal.Length - 1; j++)
                                { }
                                if (date == vr.allVal[j].dateTime)
                                    value = vr.allVal[j].value;
                                if (vr.values[c] < value)
                                    vr.values[c] = value;
                                date = date.AddDays(1);
                            }
                            if (vr.peak < vr.values[c])
                                vr.peak = vr.values[c];
                            break;
                        case 1: //month
                            j = 0;
                            value = 0;
                            // A month column runs until the calendar month changes, so a column
                            // that starts mid-month covers only the rest of that month, and the
                            // next column starts on the 1st.
                            int month = date.Month;
                            vr.values[c] = 0;
                            for (; date.Month == month; )
                            {
                                for (; date > vr.allVal[j].dateTime && j < vr.allVal.Length - 1; j++)
                                { }
                                if (date == vr.allVal[j].dateTime)
                                    value = vr.allVal[j].value;
                                if (vr.values[c] < value)
                                    vr.values[c] = value;
                                date = date.AddDays(1);
                            }
                            if (vr.peak < vr.values[c])
                                vr.peak = vr.values[c];
                            break;
                        case 0: //year
                            j = 0;
                            value = 0;
                            // A year column works the same way, running until the year changes.
                            int year = date.Year;
                            vr.values[c] = 0;
                            for (; date.Year == year; )
                            {
                                for (; date > vr.allVal[j].dateTime && j < vr.allVal.Length - 1; j++)
                                { }
                                if (date == vr.allVal[j].dateTime)
                                    value = vr.allVal[j].value;
                                if (vr.values[c] < value)
                                    vr.values[c] = value;
                                date = date.AddDays(1);
                            }
                            if (vr.peak < vr.values[c])
                                vr.peak = vr.values[c];
                            break;
                        default: break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception whose message starts with the method name;
                // Generate's empty catch absorbs it for screen use.
                throw new Exception("ResGraph.GenerateVisRes: " + ex.Message);
            }
        }
        
        /// <summary>
        /// <b>GenerateVisResAll</b> - Generates the total resource per day.
        /// </summary>
        /// <param name="res"></param>
        public void GenerateVisResAll(Resource res)
        {
            try
            {
                if (res == null)
                    return;

                // Replaces any earlier record, so a Print already in progress keeps working on its
                // own copy in pVisRes.
                visRes = new VisRes();

                // Whole days between the normalised start and the finish, plus one entry so that
                // both ends are included. For example, a start on the 1st and a finish on the 10th
                // at 17:00 gives 9 days, which is 10 entries.
                int days = mFile.ProjectHeader.FinishDate.Subtract(ProjectHeaderStartDate).Days;

                visRes.allVal = new ResGraph.VisRes.Info[days + 1];

                for (int c = 0; c < visRes.allVal.Length; c++)
                {
                    visRes.allVal[c] = new ResGraph.VisRes.Info();
                }

                int count = 0;
                double ResPoints;
                var cal = res.ResourceCalendar;
                // The resource's own calendar is preferred and the project calendar is the
                // fallback. If both are missing the exception is swallowed below, leaving every
                // entry at value 0 with date DateTime.MinValue.
                if (cal == null)
                    cal = res.ParentFile.GetProjectCalendar();
                if (cal == null)
                    throw new Exception("Project's calendar is null.");

                DateTime start = ProjectHeaderStartDate;
                DateTime end = mFile.ProjectHeader.FinishDate;

                for (DateTime i = start; i <= end && count < visRes.allVal.Length; count++, i = i.AddDays(1))
                {
                    DateTime d = i;
                    DateTime e = i.AddDays(1);
                    ResPoints = 0;
                    // Non-working days stay 0; a working day takes the resource's peak over the 24
                    // hours starting at that date.
                    if (cal.isWorkingDate(i))
                        ResPoints = res.TPDList.GetIntervalPeak(d, e);

                    visRes.allVal[count].value = ResPoints;
                    visRes.allVal[count].dateTime = i;
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// <b>Peak</b> - Returns the highest value in the print record.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private double Peak(System.DateTime startDate, System.DateTime endDate)
        {
            // Used by Print for both the print scale and pVisRes.peak, so every page shares one
            // scale from the highest day in the whole record. An all-zero record returns 0.
            double newPeak = 0;
            // The date arguments are not read; the whole print record is searched.
            for (int j = 0; j < pVisRes.allVal.Length; j++)
            {
                if (newPeak < pVisRes.allVal[j].value)
                    newPeak = pVisRes.allVal[j].value;
            }
            return newPeak;
        }

        /// <summary>
        /// <b>DrawRight</b> - Right Drawing function.
        /// </summary>
        /// <param name="g"></param>
        public void DrawRight(Graphics g)
        {
            // The clip bounds give the drawing size, and drawing starts at the Unit's current
            // header date in screen mode.
            DrawRightP(g, unit.hDate, new Point(0, 0), (int)g.VisibleClipBounds.Width, (int)g.VisibleClipBounds.Height, false);

        }//DrawRight

        /// <summary>
        /// <b>DrawRightP</b> - Right Print Drawing function.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="hDate"></param>
        /// <param name="hPoint"></param>
        /// <param name="hWidth"></param>
        /// <param name="hHeight"></param>
        /// <param name="IsPrinting"></param>
        private void DrawRightP(Graphics g, DateTime hDate, Point hPoint, int hWidth, int hHeight, bool IsPrinting)
        {
            try
            {
                // The resource's maximum units, in percent, mark where a work bar turns from
                // allocated to overallocated; 100 is used when there is no resource.
                double percentMax = 100;
                if (res != null)
                    percentMax = (double)res.MaxUnits.Percent;

                unit.DrawWhiteBackground(g);
                unit.DrawHeader(g, hDate, hPoint, hWidth, hHeight, IsPrinting, peakUnits, mFile.OptionsViewDate);

                if (peakUnits)
                {
                    //band for peak units
                    g.DrawLine(Pens.Black, 0, hHeight - 32, hWidth, hHeight - 32);

                    // If Generate has not built screen lines yet, a default scale for peak 1 is
                    // built so the grid can still be drawn.
                    if (lines == null)
                        GenerateLines(hHeight, 1, false);

                    foreach (ResGraph.Lines.Info l in lines.posVal)
                    {
                        // The grid line whose label equals the resource's maximum units is drawn
                        // twice, one pixel apart, so it reads as a thicker line. Both sides are
                        // compared as whole numbers.
                        if ((int)l.ResMaxUnits == (int)percentMax && res != null && !isMaterial) //percent unit line
                        { //double line
                            g.DrawLine(Pens.Black, 0, l.height, g.VisibleClipBounds.Width, l.height);
                            g.DrawLine(Pens.Black, 0, l.height - 1, g.VisibleClipBounds.Width, l.height - 1);
                        }
                        else
                        {
                            g.DrawLine(Pens.Black, 0, l.height, g.VisibleClipBounds.Width, l.height);
                        }
                    }
                }

                // With no resource only the column dividers in the peak-units band are drawn.
                if (res == null)
                {
                    for (int i = 0; i < (hWidth / unit.width) + 1; i++)
                        g.DrawLine(Pens.Black, (i + 1) * unit.width, hHeight - 32, (i + 1) * unit.width, hHeight);
                    return;
                }

                if (visRes == null || isEmpty)
                    return;

                for (int i = 0; i < visRes.count; i++)
                {
                    g.DrawLine(Pens.Black, (i + 1) * unit.width, hHeight - 32, (i + 1) * unit.width, hHeight);

                    if (!isMaterial)
                    {
                        if (visRes.values[i] > 0)
                        {
                            Rectangle rect = new Rectangle(0, 0, 0, 0);
                            double value = visRes.values[i];
                            // Bar area in pixels: the full height minus the 32-pixel band and the
                            // 36-pixel header.
                            int maxValue = hHeight - 32 - 36;

                            rect.X = i * unit.width + 2;
                            rect.Width = unit.width - 4;

                            // Values are fractions, so 1.5 is labelled "150%".
                            String valueStr = Math.Round(visRes.values[i]*100).ToString() + "%";
                            g.DrawString(valueStr, fontSub, textBrush, i * unit.width + 5, hHeight - 30);

                            // Bars above the maximum units are split in two. For example, with
                            // height 300, a scale maximum of 160, a value of 1.5 and maximum units
                            // of 100, the blue part is 232 × 100 / 160 = 145 px at y 122, and a
                            // pink part of 72 px is stacked from y 50.
                            if ((value * 100) > percentMax)
                            { //value is higher than high unit
                                rect.Height = (int)(maxValue * percentMax / lines.maxValue);
                                rect.Y = 36 + maxValue - rect.Height - 1;
                                g.FillRectangle(Brushes.CornflowerBlue, rect);
                                g.DrawRectangle(Pens.Blue, rect);

                                rect.Height = (int)(maxValue * ((value * 100) - percentMax) / lines.maxValue);
                                rect.Y -= rect.Height;
                                g.FillRectangle(Brushes.Pink, rect);
                                g.DrawRectangle(Pens.Red, rect);
                            }
                            else
                            {
                                rect.Height = (int)(maxValue * (value * 100) / lines.maxValue);
                                rect.Y = 36 + maxValue - rect.Height - 1;
                                g.FillRectangle(Brushes.CornflowerBlue, rect);
                                g.DrawRectangle(Pens.Blue, rect);
                            }
                        }
                    }
                    else
                    {
                        Rectangle rect = new Rectangle(0, 0, 0, 0);
                        double value = visRes.values[i];
                        // Turns the area into pixels per raw value: the scale maximum is in
                        // times-8 units, so 8 is applied here. For example, height 300 with a
                        // maximum of 40 gives 46.4 px, and a value of 3 gives a 139-px bar
                        // labelled 24.
                        double maxValue = hHeight - 36 - 32;
                        maxValue = (maxValue * 8.0) / lines.maxValue;

                        rect.X = i * unit.width + 2;
                        rect.Width = unit.width - 4;

                        g.DrawString(Math.Round(visRes.values[i] * 8).ToString(), fontSub, textBrush, i * unit.width + 5, hHeight - 30);
                        // Material bars are drawn even at value 0, as a zero-height rectangle. The
                        // bottom sits one pixel above the band line, the same as work bars.
                        rect.Y = hHeight - 32 - (int)(maxValue * value) - 1;
                        rect.Height = (int)(maxValue * value);
                        g.FillRectangle(Brushes.CornflowerBlue, rect);
                        g.DrawRectangle(Pens.Blue, rect);
                    }
                }
            }
            catch (Exception ex) { }
        }//DrawRightP

        /// <summary>
        /// <b>DrawLeft</b> - DrawLeft function
        /// </summary>
        /// <param name="g"></param>
        public void DrawLeft(Graphics g)
        {
            try
            {
                int width;
                RectangleF cg = g.VisibleClipBounds;
                width = (int)cg.Width;

                // Clears the whole surface first, because this panel is fully repainted on each
                // call.
                g.Clear(Color.White);

                if (peakUnits)
                {
                    //text band for peak units
                    g.DrawString(m_PeakUnits, fontSub, subTextBrush, g.VisibleClipBounds.Width - (g.MeasureString(m_PeakUnits, fontSub)).Width - 5, g.VisibleClipBounds.Height - 32);
                }

                // The value labels below read the screen lines, so they need Generate or DrawRight
                // to have built them; if not, the loop throws and the empty catch ends the
                // drawing.
                if (res == null) //no resource data
                    return;

                //text
                foreach (Lines.Info l in lines.posVal)
                {
                    if (isMaterial)
                        g.DrawString(l.ResMaxUnits.ToString(), fontSub, subTextBrush, g.VisibleClipBounds.Width - 35, l.height - 6);
                    else
                        g.DrawString(l.ResMaxUnits.ToString() + "%", fontSub, subTextBrush, g.VisibleClipBounds.Width - 35, l.height - 6);

                    g.DrawLine(Pens.Black, g.VisibleClipBounds.Width - 5, l.height, g.VisibleClipBounds.Width, l.height);
                }

                // The resource box is drawn only when the panel is at least 210 px wide, enough
                // for the 150-px box plus its shadow and the rotated label.
                if (width >= 210)
                { //resource box
                    textRectangle.X = 20;
                    textRectangle.Y = g.VisibleClipBounds.Height / 2 - 40;
                    textRectangle.Width = 145;
                    textRectangle.Height = 14;

                    // With isEmpty set, the box and swatches are still drawn but the name is left
                    // out.
                    if (!isEmpty)
                    {
                        if (res.Overallocated.Bool && !isMaterial)
                            g.DrawString(res.Name, fontOver, textBrushOver, textRectangle); //overallocated
                        else
                            g.DrawString(res.Name, font, textBrush, textRectangle); //text
                    }

                    // The text area grows into the full box: 5 px out to the left and top, and 65
                    // px taller to fit the two swatch rows. The two black strips along the right
                    // and bottom edges, offset by 5 px, form a drop shadow.
                    textRectangle.X -= 5;
                    textRectangle.Y -= 5;
                    textRectangle.Width += 5;
                    textRectangle.Height += 65;
                    g.DrawRectangle(penRectangle, textRectangle.X, textRectangle.Y, textRectangle.Width, textRectangle.Height);
                    g.FillRectangle(Brushes.Black, textRectangle.X + textRectangle.Width, textRectangle.Y + 5, 5, textRectangle.Height);
                    g.FillRectangle(Brushes.Black, textRectangle.X + 5, textRectangle.Y + textRectangle.Height, textRectangle.Width, 5);

                    g.DrawString(m_Overallocated, fontSub, subTextBrush, 30, textRectangle.Y + 30);
                    g.DrawString(m_Allocated, fontSub, subTextBrush, 30, textRectangle.Y + 55);

                    g.FillRectangle(Brushes.LightPink, 120, textRectangle.Y + 30, 35, 15);
                    g.FillRectangle(Brushes.CornflowerBlue, 120, textRectangle.Y + 55, 35, 15);
                    g.DrawRectangle(Pens.Red, 120, textRectangle.Y + 30, 35, 15);
                    g.DrawRectangle(Pens.Blue, 120, textRectangle.Y + 55, 35, 15);

                    // Rotating by -90 degrees makes MaterialLabel read upward at x 175, just right
                    // of the shadow. ResetTransform undoes the move and rotation.
                    g.TranslateTransform(175, textRectangle.Y + 78);
                    g.RotateTransform(-90);
                    g.DrawString(res.MaterialLabel, fontSub, textBrush, 0, 0);
                    g.ResetTransform();
                }
            }
            catch (Exception ex) { }
        }
		
        /// <summary>
        /// <b>PDrawLegend</b> - Prints the legend.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startPoint"></param>
        /// <param name="height"></param>
        private void PDrawLegend(Graphics g, Point startPoint, int height)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);

            // The legend row sits 20 px above the bottom of the page area. Across it, the name
            // starts at +120, the first caption at +260, the pink swatch at +340, the second
            // caption at +480 and the blue swatch at +540, with each swatch 120 by 20.
            rect.X = startPoint.X + 120;
            rect.Y = startPoint.Y + height - 20;
            rect.Width = 120;
            rect.Height = 20;
            // res is read without a null check; Print only calls this when res is set.
            if (res.Overallocated.Bool && !isMaterial)
                g.DrawString(res.Name, fontOver, textBrushOver, rect); //overallocated
            else
                g.DrawString(res.Name, font, textBrush, rect);

            rect.Y += 2;

            rect.X += rect.Width + 20;
            g.DrawString("Overallocated:", fontSub, subTextBrush, rect);

            rect.X += 80;
            // Swatches are raised 3 px above the caption baseline; the border is drawn 2 px
            // narrower than the fill, and the position and width are then put back before moving
            // on.
            rect.Y -= 5;

            g.FillRectangle(Brushes.LightPink, rect);
            rect.X += 1;
            rect.Width -= 2;
            g.DrawRectangle(Pens.Red, rect);
            
            rect.X -= 1;
            rect.Width += 2;
            rect.Y += 5;

            rect.X += rect.Width + 20;
            g.DrawString("Allocated:", fontSub, subTextBrush, rect);

            rect.X += 60;
            rect.Y -= 5;

            g.FillRectangle(Brushes.CornflowerBlue, rect);
            rect.X += 1;
            rect.Width -= 2;
            g.DrawRectangle(Pens.Blue, rect);

        }//PDrawLegend

        /// <summary>
        /// <b>PDrawName</b> - Prints the name of the resource.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startPoint"></param>
        /// <param name="width"></param>
        private void PDrawName(Graphics g, Point startPoint, int width)
        {
            string title = mFile.ProjectHeader.ProjectTab;
            string path = mFile.mFileName;
            // Keeps only the text after the last backslash. If the tab title equals that file name
            // minus its last four characters, the full file name is shown instead; for example,
            // title "Plan" with "Plan.mpp" prints "Plan.mpp".
            int i = path.LastIndexOf('\\');
            if (i >= 0)
                path = path.Remove(0, i + 1);
            if (path.Length >= 4)
            {
                if (title == path.Substring(0, path.Length - 4))
                    title = path;
            }
            int w = (int)g.MeasureString(title, font).Width;
            // The title is centred in the given width, 7 px down, with a gray rule 30 px below the
            // top.
            g.DrawString(title, font, Brushes.Black, startPoint.X + (width - w) / 2, startPoint.Y + 7);

            g.DrawLine(Pens.Gray, startPoint.X, startPoint.Y + 30, startPoint.X + width, startPoint.Y + 30);
        }

        /// <summary>
        /// <b>PDrawLines</b> - Print the lines on screen to be printed.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startPoint"></param>
        /// <param name="width"></param>
        private void PDrawLines(Graphics g, Point startPoint, int width)
        {
            // After this shift the offsets add up so that each line sits at the original top plus
            // the line's height plus 4. Lines run from 95 px in to the full page width.
            startPoint.Y -= 30;
            foreach (Lines.Info l in pLines.posVal)
            {
                // Unlike the screen grid, the doubled line here is always the 100 line, whatever
                // the resource's maximum units.
                if (l.ResMaxUnits == 100 && res != null && !isMaterial) //percent unit line
                { //double line
                    g.DrawLine(Pens.Black, startPoint.X +95, startPoint.Y + 30 + 35 + (int)l.height - 31, startPoint.X + width, startPoint.Y + 30 + 35 + (int)l.height - 31);
                    g.DrawLine(Pens.Black, startPoint.X + 95, startPoint.Y + 30 + 35 + (int)l.height + 1 - 31, startPoint.X + width, startPoint.Y + 30 + 35 + (int)l.height + 1 - 31);
                }
                else
                {
                    g.DrawLine(Pens.Black, startPoint.X + 95, startPoint.Y + 30 + 35 + (int)l.height - 31, startPoint.X + width, startPoint.Y + 30 + 35 + (int)l.height - 31);
                }
                if (isMaterial)
                    g.DrawString(l.ResMaxUnits.ToString(), fontSub, subTextBrush, startPoint.X + 40, startPoint.Y + 30 + 35 + (int)l.height - 31 - 6);
                else
                    g.DrawString(l.ResMaxUnits.ToString()+"%", fontSub, subTextBrush, startPoint.X + 30, startPoint.Y + 30 + 35 + (int)l.height - 31 - 6);
            }
        }

        /// <summary>
        /// <b>PDrawPeakUnits</b> -Print the peak units on side of the peak unit band.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startPoint"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="zoom"></param>
        private void PDrawPeakUnits(Graphics g, Point startPoint, int width, int height, int zoom)
        {
            // The text rectangle is one zoomed column wide. Each pass moves 2 px right and 1 px
            // down for padding, then steps back so the net move is one column. The divider then
            // falls on the column's right edge; for example, with 15-px columns the dividers are
            // at +15, +30 and so on.
            int uWidth = unit.width * zoom / 100;
            startPoint.Y += height - 1;

            Rectangle textRect = new Rectangle(startPoint.X, startPoint.Y + 1, uWidth, 16);

            g.DrawLine(Pens.Black, startPoint.X, startPoint.Y, startPoint.X + width, startPoint.Y);
            for (int i = 0; i < pVisRes.count; i++)
            {
                textRect.X += 2;
                textRect.Y += 1;
				
                if (!isMaterial)
                    g.DrawString(Math.Round(pVisRes.values[i] * 100).ToString() + "%", fontSub, textBrush, textRect);
                else
                    g.DrawString(Math.Round(pVisRes.values[i] * 8).ToString(), fontSub, textBrush, textRect);
                textRect.X += textRect.Width - 2;
                textRect.Y -= 1;
                g.DrawLine(Pens.Black, textRect.X, textRect.Y, textRect.X, textRect.Y + textRect.Height);
            }
        }

        /// <summary>
        /// <b>PDrawBars</b> - Print the bars not to screen.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startPoint"></param>
        /// <param name="pHeight"></param>
        /// <param name="pWidth"></param>
        /// <param name="zoom"></param>
        /// <param name="IsPageBlank"></param>
        private void PDrawBars(Graphics g, Point startPoint, int pHeight, int pWidth, int zoom, out bool IsPageBlank)
        {
            VisRes vr = pVisRes;
            Lines lines = pLines;
            // Extra height and a 21-px downward offset line the bars up with the header and the
            // grid drawn by PDrawLines.
            pHeight += 10;
            startPoint.Y += 21;

            int uWidth = unit.width * zoom / 100;

            IsPageBlank = true;
            // The page counts as blank unless some bar more than 1 px tall overlaps this
            // rectangle.
            Rectangle pBoundaries = new Rectangle(startPoint.X, startPoint.Y, pWidth, pHeight);

            for (int i = 0; i < vr.count; i++)
            {
                if (!isMaterial)
                {
                    if (vr.values[i] > 0)
                    {
                        Rectangle rect = new Rectangle(0, 0, 0, 0);
                        double value = vr.values[i];
                        double maxValue = pHeight - 36 - 16;
                        // Pixels for a value of 1.0: the area is scaled by 100 because the print
                        // scale maximum is in percent.
                        maxValue = (maxValue * 100.0) / lines.maxValue;

                        rect.X = i * uWidth + 2 + startPoint.X;
                        rect.Width = uWidth - 4;

                        // For print the overallocation threshold is fixed at 1.0. For example,
                        // with pHeight 400 (410 after the extra height) and a scale maximum of
                        // 200, a value of 1.5 gives a pink part of 89 px above a blue part of 179
                        // px.
                        if (value > 1)
                        { //overallocated part of the bar
                            rect.Y = pHeight - 32 - (int)(maxValue * value) - 1 + startPoint.Y;
                            rect.Height = (int)(maxValue * (value - 1.0));
                            g.FillRectangle(Brushes.Pink, rect);
                            g.DrawRectangle(Pens.Red, rect);
                            value = 1;
                        }
                        rect.Y = pHeight - 32 - (int)(maxValue * value) - 1 + startPoint.Y;
                        rect.Height = (int)(maxValue * value);
                        g.FillRectangle(Brushes.CornflowerBlue, rect);
                        g.DrawRectangle(Pens.Blue, rect);

                        if (rect.Height > 1) //don't count bars that are too little in height
                        {
                            if (IsPageBlank && pBoundaries.IntersectsWith(rect))
                                IsPageBlank = false;
                        }
                    }
                }
                else
                {
                    Rectangle rect = new Rectangle(0, 0, 0, 0);
                    double value = vr.values[i];
                    double maxValue = pHeight - 36 - 16;
                    // Material values use the factor 8, matching the times-8 labels in
                    // PDrawPeakUnits.
                    maxValue = (maxValue * 8.0) / lines.maxValue;

                    rect.X = i * uWidth + 2 + startPoint.X;
                    rect.Width = uWidth - 4;

                    rect.Y = pHeight - 32 - (int)(maxValue * value) - 1 + startPoint.Y;
                    rect.Height = (int)(maxValue * value);
                    g.FillRectangle(Brushes.CornflowerBlue, rect);
                    g.DrawRectangle(Pens.Blue, rect);

                    if (rect.Height > 1) //don't count bars that are too little in height
                    {
                        if (IsPageBlank && pBoundaries.IntersectsWith(rect))
                            IsPageBlank = false;
                    }
                }
            }
        }

        /// <summary>
        /// <b>Print</b> - functionality for page printing.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="startPoint"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="zoom"></param>
        /// <param name="IsPageBlank"></param>
        /// <returns></returns>
        public bool Print(Graphics g, DateTime startDate, DateTime endDate, Point startPoint, int width, int height, int zoom, out bool IsPageBlank)
        {
            // Starts as blank so that a missing resource or a failure reports a blank page, with a
            // return of false.
            IsPageBlank = true;
            try
            {
                if (res != null)
                {
                    unit.pZoom = zoom;
                    // A 100-px column on the left is kept for labels. The chart height loses 30 px
                    // for the header and footer and 43 px for the peak-units band.
                    int pWidth = width - 100;//so that it could print in only one column
                    int pHeight = height - 30/*header footer*/- 27 - 16;//peak units band
                    Point pageTopCorner = new Point(0, 0);

                    System.DateTime orgEndDate = endDate;
                    // The end date is adjusted for the number of whole zoomed columns that fit.
                    // For example, a width of 800 at zoom 100 with 30-px units gives 700 / 30 = 23
                    // columns.
                    endDate = unit.NormalizeEndDate(startDate, endDate, pWidth / (unit.width * zoom / 100));
                    startPoint.X += 1;
                    pageTopCorner.X = startPoint.X + 101;
                    pageTopCorner.Y = startPoint.Y + 1;

                    // The first page copies the per-day record entry by entry into pVisRes, so a
                    // later screen rebuild of visRes cannot change pages still to print. It also
                    // builds the print lines once from the overall peak. visRes must exist by
                    // then.
                    if (prevLine == -1)
                    {
                        prevLine = 0;

                        unit.pDate = startDate;
                        unit.SetPDateBottom(false);
                        unit.SetPDateTop();

                        pVisRes = new VisRes();
                        pVisRes.allVal = new ResGraph.VisRes.Info[visRes.allVal.Length];
                        for (int c = 0; c < pVisRes.allVal.Length; c++)
                        {
                            pVisRes.allVal[c] = (ResGraph.VisRes.Info)visRes.allVal[c].Clone();
                        }

                        GenerateLines(pHeight + 26, Peak(startDate, endDate), true);
                    }

                    bool normalized = false;
                    // The bottom date is advanced by one page as a trial to see whether this page
                    // reaches the end date, then restored before drawing.
                    DateTime dateCopy = unit.pDateBottom;
                    unit.AddPDateBottom(pWidth);
                    if (unit.IsOver(endDate))
                    {
                        // On the last page the zoom is recomputed so that the remaining columns
                        // fill the width, never below 10. For example, 10 columns left on 700 px
                        // with 30-px units gives zoom 233.
                        int newSteps = Math.Max(1, unit.GetDistanceInUnits(dateCopy, orgEndDate));
                        zoom = 100 * pWidth / (unit.width * newSteps);
                        zoom = Math.Max(10, zoom);
                        normalized = true;
                        unit.pZoom = zoom;
                    }
                    unit.pDateBottom = dateCopy;

                    //complete record with all values in date from pView
                    GenerateVisRes(pWidth, pHeight, unit.pDateBottom, true, zoom);
                    // The peak is taken over the whole print record, so the scale stays the same
                    // from page to page.
                    pVisRes.peak = Peak(startDate, endDate);

                    PDrawLegend(g, startPoint, height);

                    unit.DrawHeader(g, unit.pDate, pageTopCorner, pWidth, pHeight + 15/*headerline*/, true, peakUnits, mFile.OptionsViewDate);

                    g.DrawLine(Pens.Black, pageTopCorner.X, pageTopCorner.Y,
                                            pageTopCorner.X, pageTopCorner.Y + pHeight + 16);
                    g.DrawLine(Pens.Black, pageTopCorner.X, pageTopCorner.Y + pHeight + 16,
                                            pageTopCorner.X + pWidth, pageTopCorner.Y + pHeight + 16);

                    StringFormat stringFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip);
                    stringFormat.Trimming = StringTrimming.Word;
                    // The caption is measured with a width limit of 140 px, and the height is
                    // padded by 30 so that word trimming keeps it visible.
                    SizeF stringSize = g.MeasureString(m_PeakUnits, fontSub, 140, stringFormat);

					g.DrawString(m_PeakUnits, font, Brushes.Black, new RectangleF(startPoint.X + 2, pageTopCorner.Y + pHeight, stringSize.Width, stringSize.Height+30), stringFormat);

                    PDrawLines(g, startPoint, width);
                    PDrawPeakUnits(g, pageTopCorner, pWidth, pHeight, zoom);
                    PDrawBars(g, pageTopCorner, pHeight, pWidth, zoom, out IsPageBlank);

                    // The page is moved forward here, so the next call starts where this one
                    // ended.
                    unit.AddPDateBottom(pWidth);
                    unit.SetPDateTop();

                    // Blanks the strip just right of the page and a 99 by 34 area at the left
                    // below the title band, then puts the Unit's print zoom back to 100.
                    g.FillRectangle(Brushes.White, startPoint.X + width + 1, startPoint.Y, 100, height);
                    g.FillRectangle(Brushes.White, startPoint.X, startPoint.Y + 31, 99, 34); //y resource box
                    unit.pZoom = 100; //zoom original value

                    // true means another page is needed. A page that reached the end date, or one
                    // whose zoom was recomputed, is the last.
                    return !unit.IsOver(endDate) && normalized == false;
                } //if file not null
            }
            catch { }

            return false;
        }//Print

        /// <summary>
        /// <b>GetHSteps</b> - Gets the horizontal steps.
        /// </summary>
        /// <param name="sWidth"></param>
        /// <returns></returns>
        public int GetHSteps(int sWidth)
        {
            if (mFile == null)
                return 100;
            // Scroll range in units: the project span in the current unit, plus 3 spare columns,
            // minus the columns that fit on screen. Months count as 30 days and years as 365. For
            // example, 60 days at 30 px on a 600-px screen gives 60 + 3 - 20 = 43, and the result
            // can be negative for short projects.
            TimeSpan ts = mFile.ProjectHeader.FinishDate.Subtract(ProjectHeaderStartDate);

            switch (unit.bottomUnitsIndex)
            {//upper bound, hPoint.X being 0
                case 3:	//day
                    return ts.Days + 3 - sWidth / unit.width;
                case 2: //week
                    return ts.Days / 7 + 3 - sWidth / unit.width;
                case 1: //month
                    return ts.Days / 30 + 3 - sWidth / unit.width;
                case 0: //year
                    return ts.Days / 365 + 3 - sWidth / unit.width;
                default:
                    return 100;
            }
        }//GetHSteps

        /// <summary>
        /// <b>PrintSize</b> - Gets the print size
        /// </summary>
        /// <returns></returns>
        public int PrintSize()
        {
            if (mFile == null)
                return 100;
            // Full chart width in pixels, using the same unit counts as GetHSteps. For example, a
            // 60-day project in day units at 30 px is 63 × 30 = 1890.
            TimeSpan ts = mFile.ProjectHeader.FinishDate.Subtract(ProjectHeaderStartDate);

            switch (unit.bottomUnitsIndex)
            {
                case 3:	//day
                    return (ts.Days + 3) * unit.width;
                case 2: //week
                    return (ts.Days / 7 + 3) * unit.width;
                case 1: //month
                    return (ts.Days / 30 + 3) * unit.width;
                case 0: //year
                    return (ts.Days / 365 + 3) * unit.width;
                default:
                    return 100;
            }
        }

        /// <summary>
        /// <b>SetLanguage</b> - Loads the legend texts from the file's language table.
        /// </summary>
        /// <param name="ByPass"></param>
        public void SetLanguage(bool ByPass)
        {
            // ByPass is not read. Without a file the default captions stay in place.
            if (mFile != null)
            {
                m_Overallocated = mFile.Lang.ValueForKey("kFRMResGraph_Overalloc");
                m_Allocated = mFile.Lang.ValueForKey("kFRMResGraph_Alloc");
                m_PeakUnits = mFile.Lang.ValueForKey("kFRMResGraph_PeakUnits");
            }
        }

        /// <summary>
        /// <b>Dispose</b> - Disposes this class
        /// </summary>
        public void Dispose()
        {
            // Clears the point arrays of the screen and print lines.
            if (lines != null)
                lines.Dispose();
            if (pLines != null)
                pLines.Dispose();
        }//Dispose


        //Classes
        private class VisRes : IDisposable
        {
            /// <summary>
            /// One day of the per-day record: the resource's peak units on that date.
            /// </summary>
            public class Info : ICloneable
            {
                public double value = 0;
                public DateTime dateTime = DateTime.MinValue;

                public object Clone()
                {
                    return new ResGraph.VisRes.Info() { value = this.value, dateTime = this.dateTime };
                }

            } //class Info       
            /// <summary>
            /// count is the number of columns in values, peak is their highest value, and allVal is
            /// the per-day record that the columns are grouped from.
            /// </summary>
            public int count;
            public double peak;
            public double[] values;
            public Info[] allVal;

            /// <summary>
            /// <b>Dispose</b> - Releases the value records.
            /// </summary>
            public void Dispose()
            {
                values = null;
                allVal = null;
            }
        } //class VisRes

        /// <summary>
        /// Horizontal scale lines for one chart. The field defaults are what GenerateLines leaves
        /// in place when the height is too small to choose a scale.
        /// </summary>
        public class Lines : IDisposable
        {
            public class Info : ICloneable
            {
                /// <summary>
                /// height is the line's y offset from the top of the chart; ResMaxUnits is the
                /// value printed beside it.
                /// </summary>
                public Single height;
                public Single ResMaxUnits;

                public object Clone()
                {
                    return new ResGraph.Lines.Info() { height = this.height, ResMaxUnits = this.ResMaxUnits };
                }

            } //class info
            /// <summary>
            /// posVal is ordered from the top line down. unitHeight is the pixel gap between lines
            /// and unitValue is the value step between them, once GenerateLines has run.
            /// </summary>
            public Info[] posVal;
            public int count = 5;
            public Single maxValue = 100;
            public double scale = 20;
            public double unitHeight;
            public Single unitValue;

            /// <summary>
            /// <b>Dispose</b> - Releases the line records.
            /// </summary>
            public void Dispose()
            {
                posVal = null;
            }
        } //class Lines
 
    }//ResGraph
    #endregion

}//Velvario.Web.Print.Resource_Graph
