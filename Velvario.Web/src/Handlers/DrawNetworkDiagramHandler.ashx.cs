/*
 * Draws one task's network-diagram box as a GIF. The task is looked up by unique ID in the current
 * project file and classed as normal, milestone or summary, critical or not, and that class picks
 * the outline shape, the colors and the text rows. The box is split into horizontal bands whose
 * height and side margins scale with the Zoom percentage, text is drawn into those bands, and
 * diagonal strokes mark progress. All four query values must be present and parse as integers, or
 * the handler returns without writing anything.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Handlers
{
    public class DrawNetworkDiagramHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Box classes chosen in ProcessRequest; Summary is tested before Milestone, so a task
        /// flagged as both is classed as a summary.
        /// </summary>
        public enum TaskType
        {
            Critical,
            Noncritical,
            CriticalMilestone,
            NoncriticalMilestone,
            CriticalSummary,
            NoncriticalSummary
        }

        public void ProcessRequest(HttpContext context)
        {
            int taskId = 0;
            int height = 0;
            int width = 0;
            int zoom = 0;

            // TaskId is matched against unique IDs, not the displayed task ID, which is the one
            // printed inside the box.
            if (context.Request["TaskId"] == null || !int.TryParse(context.Request["TaskId"], out taskId))
            {
                return;
            }

            if (context.Request["Height"] == null || !int.TryParse(context.Request["Height"], out height))
            {
                return;
            }
            
            if (context.Request["Width"] == null || !int.TryParse(context.Request["Width"], out width))
            {
                return;
            }

            if (context.Request["Zoom"] == null || !int.TryParse(context.Request["Zoom"], out zoom))
            {
                return;
            }
            
            Lang log = Utils.LoadLanguage();
            MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, log);
            Task task = mpp.getTaskByUniqueID(taskId);

            TaskType network_diag_type;
            // Critical only decides which variant of each shape is used; the shape itself comes
            // from Summary and Milestone.
            if (task.Summary.Bool)
            {
                if (task.Critical.Bool)
                {
                    network_diag_type = TaskType.CriticalSummary;
                }
                else
                {
                    network_diag_type = TaskType.NoncriticalSummary;
                }
            }
            else if (task.Milestone.Bool)
            {
                if (task.Critical.Bool)
                {
                    network_diag_type = TaskType.CriticalMilestone;
                }
                else
                {
                    network_diag_type = TaskType.NoncriticalMilestone;
                }
            }
            else
            {
                if (task.Critical.Bool)
                {
                    network_diag_type = TaskType.Critical;
                }
                else
                {
                    network_diag_type = TaskType.Noncritical;
                }
            }

            Bitmap diag_image = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(diag_image);
            graphics.Clear(Color.White);
            
            Font title_font = new Font("Arial Unicode MS", 9.0f, FontStyle.Bold);
            Font item_font = new Font("Arial", 8.0f);
            
            // Critical tasks get a red outline on white, others a blue outline on a light cyan
            // fill.
            Color diag_box_line_color	= task.Critical.Bool ? Color.Red : Color.Blue;
            Color diag_box_fill_color	= task.Critical.Bool ? Color.White : Color.FromArgb(212, 255, 255);
            Color diag_text_fill_color	= Color.Black;

            SolidBrush fill_color_brush	= new SolidBrush(diag_box_fill_color);
            SolidBrush fill_text_brush	= new SolidBrush(diag_text_fill_color);
            
            Pen line_color_pen			= new Pen(diag_box_line_color);
            Pen thin_line_color_pen		= new Pen(diag_box_line_color, 1.0f);



            // Band sizes scale linearly with Zoom as a percentage: at Zoom 150 a band is 27 pixels
            // high, the side margin is 54 and the text shift is 15; at 100 they are 18, 36 and 10.
            float cell_height = 18*zoom/100.0f;
            float cell_width = 36*zoom/100.0f;
            float cells_box_width = width;
            float text_shift = 10.0f * zoom / 100.0f;

            RectangleF draw_box;
            RectangleF second_draw_box;

            // sfcenter left-aligns text, centres it vertically and never wraps; sf below centres
            // text both ways.
            StringFormat sfcenter = new StringFormat();
            sfcenter.Alignment = StringAlignment.Near;
            sfcenter.LineAlignment = StringAlignment.Center;
            sfcenter.Trimming = StringTrimming.None;
            sfcenter.FormatFlags = StringFormatFlags.NoWrap;

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;

            sfcenter.Trimming = StringTrimming.None;

            Point[] polygon ;
            String row0, row1, row2, row3, row4, row5 ;

            switch(network_diag_type)
            {
                case TaskType.CriticalMilestone :
                case TaskType.NoncriticalMilestone :
                    // Milestones are hexagons with points at mid-height on both sides; the corner
                    // insets are a fixed 36 pixels, unlike the zoom-scaled margins.
                    polygon = new Point[6];
                    polygon[0] = new Point(0,			height/2);
                    polygon[1] = new Point(36,		0);
                    polygon[2] = new Point(width-36,	0);
                    polygon[3] = new Point(width-1,		height/2);
                    polygon[4] = new Point(width-36,	height-1);
                    polygon[5] = new Point(36,		height-1);

                    // Milestone layout reads only row0, row2, row3 and row5; row1 and row4 are
                    // still assigned because the compiler requires every row to be definitely
                    // assigned before the later drawing code.
                    row0 = task.Name;
                    row1 = string.Empty;
                    row2 = task.ID.ToString();
                    row3 = Utils.LangValue(log,"kFRMNetwork_MileStart") + mpp.OptionsViewDate.GetDate(task.Start.Date, 1, mpp);
                    row4 = string.Empty;
                    row5 = Utils.LangValue(log,"kFRMNetwork_ID") + task.ID.ToString();
                    break;
                case TaskType.CriticalSummary :
                case TaskType.NoncriticalSummary :
                    // Summary boxes are parallelograms slanting 36 pixels; their last row shows
                    // percent complete, left blank when task.IsNull is true.
                    polygon = new Point[4];
                    polygon[0] = new Point(36,		0);
                    polygon[1] = new Point(width-1,		0);
                    polygon[2] = new Point(width-36,	height-1);
                    polygon[3] = new Point(0,			height-1);

                    row0 = task.Name ;
                    row1 = Utils.LangValue(log,"kFRMNetwork_Start") + mpp.OptionsViewDate.GetDate(task.Start.Date, 1, mpp);
                    row2 = Utils.LangValue(log,"kFRMNetwork_ID") + task.ID.ToString();
                    row3 = Utils.LangValue(log,"kFRMNetwork_Finish") + mpp.OptionsViewDate.GetDate(task.Finish.Date, 1, mpp);
                    row4 = Utils.LangValue(log,"kFRMNetwork_Dur") + task.Duration.ToString(log);
                    row5 = Utils.LangValue(log,"kFRMNetwork_Compl") + ((task.IsNull) ? "" : task.PercentComplete.ToString());
                    break;
                default : //Critical or Noncritical Task
                    polygon = new Point[4];
                    polygon[0] = new Point(0,			0);
                    polygon[1] = new Point(width-1,		0);
                    // Right and bottom edges sit at width-1 and height-1 so the one-pixel outline
                    // stays inside the bitmap.
                    polygon[2] = new Point(width-1,		height-1);
                    polygon[3] = new Point(0,			height-1);

                    row0 = task.Name ;
                    row1 = Utils.LangValue(log,"kFRMNetwork_Start") + mpp.OptionsViewDate.GetDate(task.Start.Date, 1, mpp);
                    row2 = Utils.LangValue(log,"kFRMNetwork_ID") + task.ID.ToString();
                    row3 = Utils.LangValue(log,"kFRMNetwork_Finish") + mpp.OptionsViewDate.GetDate(task.Finish.Date, 1, mpp);
                    row4 = Utils.LangValue(log,"kFRMNetwork_Dur") + task.Duration.ToString(log);
                    // Normal task boxes end with the resource names, or nothing when they are
                    // empty.
                    row5 = Utils.LangValue(log,"kFRMNetwork_Res") + ((string.IsNullOrEmpty((string)task.ResourceNames)) ? "" : task.ResourceNames.ToString());
                    break;
            }

            // Filling before outlining keeps the outline visible on top of the fill.
            graphics.FillPolygon(fill_color_brush, polygon);
            graphics.DrawPolygon(thin_line_color_pen, polygon);

            int i;
            // The layout is chosen by testing Milestone directly, not network_diag_type, so a task
            // flagged as both summary and milestone gets the summary shape and rows drawn in this
            // milestone layout.
            if(task.Milestone.Bool)
            {
                // Milestones get dividers under bands 2 and 3 only, so the centred name fills the
                // top two bands, and the bare ID is drawn in the right half of band 1 on top of
                // that area.
                for(i=2;i<=3;++i)
                    graphics.DrawLine(line_color_pen, cell_width, i*cell_height, width-cell_width, i*cell_height);
                draw_box = new RectangleF(cell_width, cell_height*0.0f, cells_box_width-2*cell_width, cell_height*2.0f);
                graphics.DrawString(row0, title_font, fill_text_brush, draw_box, sf);

                second_draw_box = new RectangleF(cell_width + (cells_box_width-2*cell_width)/2.0f+text_shift, cell_height*1.0f, (cells_box_width-2*cell_width)/2.0f - text_shift, cell_height);
                graphics.DrawString(row2, item_font, fill_text_brush, second_draw_box, sfcenter);

                draw_box = new RectangleF(cell_width, cell_height*2.0f, cells_box_width-2*cell_width, cell_height);
                graphics.DrawString(row3, item_font, fill_text_brush, draw_box, sf);
                draw_box = new RectangleF(cell_width, cell_height*3.0f, cells_box_width-2*cell_width, cell_height);
                graphics.DrawString(row5, item_font, fill_text_brush, draw_box, sf);
            }
            else
            {
                // Other tasks get dividers under bands 1 to 3, giving four bands: name; start and
                // ID; finish and duration; then a full-width last row.
                for(i=1;i<=3;++i)
                    graphics.DrawLine(line_color_pen, cell_width, i*cell_height, width-cell_width, i*cell_height);

                draw_box = new RectangleF(cell_width, cell_height*0.0f, cells_box_width-2*cell_width, cell_height);
                graphics.DrawString(row0, title_font, fill_text_brush, draw_box, sfcenter);
                // With width 200 and Zoom 100, the text area between the margins is 128 wide and
                // each half is 64; a right-half box starts at 36+64+10=110 and is 54 wide.
                draw_box = new RectangleF(cell_width, cell_height*1.0f, (cells_box_width-2*cell_width)/2.0f, cell_height);
                second_draw_box = new RectangleF(cell_width + (cells_box_width-2*cell_width)/2.0f+text_shift, cell_height*1.0f, (cells_box_width-2*cell_width)/2.0f - text_shift, cell_height);
                graphics.DrawString(row1, item_font, fill_text_brush, draw_box, sfcenter);
                graphics.DrawString(row2, item_font, fill_text_brush, second_draw_box, sfcenter);

                draw_box = new RectangleF(cell_width, cell_height*2.0f, (cells_box_width-2*cell_width)/2.0f, cell_height);
                second_draw_box = new RectangleF(cell_width + (cells_box_width-2*cell_width)/2.0f+text_shift, cell_height*2.0f, (cells_box_width-2*cell_width)/2.0f - text_shift, cell_height);
                graphics.DrawString(row3, item_font, fill_text_brush, draw_box, sfcenter);
                graphics.DrawString(row4, item_font, fill_text_brush, second_draw_box, sfcenter);
                draw_box = new RectangleF(cell_width, cell_height*3.0f, cells_box_width-2*cell_width, cell_height);
                graphics.DrawString(row5, item_font, fill_text_brush, draw_box, sfcenter);
            }

            // Any percent above 0 and up to 100 draws one diagonal from the top-left inset to the
            // bottom-right inset, and exactly 100 adds the opposite diagonal to form an X; 0 draws
            // nothing.
            if((object)task.PercentComplete != null)
            {
                if(task.PercentComplete.Percent > 0 && task.PercentComplete.Percent <= 100)
                    graphics.DrawLine(line_color_pen, 36, 0, width-36, height-1);
                if(task.PercentComplete.Percent == 100)
                    graphics.DrawLine(line_color_pen, 36, height-1, width-36, 0);
            }

            // Fonts, pens and brushes are disposed once drawing is finished, before the image is
            // written.
            title_font.Dispose();
            item_font.Dispose();

            thin_line_color_pen.Dispose();
            line_color_pen.Dispose();

            fill_text_brush.Dispose();
            fill_color_brush.Dispose();

            context.Response.ContentType = "image/gif";

            // The bitmap goes straight to the response through the framework's GIF encoder, with
            // no custom palette step.
            diag_image.Save(context.Response.OutputStream, ImageFormat.Gif);
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
