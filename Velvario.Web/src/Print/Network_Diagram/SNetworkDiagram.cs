/*
 * Lays the network diagram out as a grid of cells and prints it. FillItems reads the packet built
 * by NetworkDiagramView, keeps its links and its non-null task boxes, and finds the top-left
 * occupied cell (corner) and how many columns and rows the boxes span (cells). SheetSize, XEdges
 * and YEdges all come from cells, so pages break only between cells. Box places a box relative to
 * corner. FillItems must run before any of these.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using Velvario.Web.View;

namespace Velvario.Web.Print.Network_Diagram
{
    /// <summary>
    /// The network diagram printed: a box per task where the screen's layout (NetworkDiagramView)
    /// puts it, with its name, start, ID, finish and duration, red when critical, and the links
    /// between the boxes.
    /// </summary>
    public class SNetworkDiagram : ScreenControl
    {
        /// <summary>
        /// A box sits 10 pixels inside its cell, which leaves a 30-pixel gap to its right and a
        /// 16-pixel gap below it for the links.
        /// </summary>
        const int CellWidth = 230, CellHeight = 110, BoxWidth = 190, BoxHeight = 84;
        /// <summary>
        /// Field numbers drawn one per line under the name, in this order, each titled from the
        /// file's task column titles.
        /// </summary>
        static readonly int[] Fields = { 35, 23, 36, 29 };

        List<NetworkDiagramLine> lines = new List<NetworkDiagramLine>();
        Size cells;
        Point corner;

        public SNetworkDiagram()
            : base(null, false)
        {
        }

        protected override void FillItems()
        {
            NetworkDiagramInitializationPacket layout = (NetworkDiagramInitializationPacket)new NetworkDiagramView(File, View, null).GetSwitchViewPacket();
            lines = layout.lines;
            Items.AddRange(layout.tasks.FindAll(box => !box.isNull));
            // The boxes moved up and left to the first row and column that has one.
            corner = new Point(int.MaxValue, int.MaxValue);
            // With no boxes, corner stays at int.MaxValue and cells stays empty, so the sheet is 0
            // by 0 and has no edges.
            cells = Size.Empty;
            foreach (NetworkDiagramTask box in Items)
            {
                corner = new Point(Math.Min(corner.X, box.Position.X), Math.Min(corner.Y, box.Position.Y));
            }
            foreach (NetworkDiagramTask box in Items)
            {
                // Example: boxes in columns 3 and 5 give corner.X = 3 and a width of 5 - 3 + 1 = 3
                // columns.
                cells = new Size(Math.Max(cells.Width, box.Position.X - corner.X + 1), Math.Max(cells.Height, box.Position.Y - corner.Y + 1));
            }
        }

        protected override int HeaderHeight { get { return 0; } }

        protected override Size SheetSize { get { return new Size(cells.Width * CellWidth, cells.Height * CellHeight); } }

        protected override List<int> XEdges { get { return Edges(cells.Width, CellWidth); } }

        protected override List<int> YEdges { get { return Edges(cells.Height, CellHeight); } }

        static List<int> Edges(int count, int size)
        {
            List<int> edges = new List<int>();
            for (int i = 1; i <= count; i++)
            {
                edges.Add(i * size);
            }
            return edges;
        }

        Rectangle Box(NetworkDiagramTask box)
        {
            // Example: a box at (4, 2) with corner (3, 1) is drawn at (1*230+10, 1*110+10) = (240,
            // 120), with size 190 by 84.
            return new Rectangle((box.Position.X - corner.X) * CellWidth + 10, (box.Position.Y - corner.Y) * CellHeight + 10, BoxWidth, BoxHeight);
        }

        protected override void DrawSheet(Graphics g, Rectangle area)
        {
            foreach (NetworkDiagramLine line in lines)
            {
                Rectangle from = Box(line.First), to = Box(line.Last);
                // A link runs from the middle of the source box's right side to the halfway x,
                // vertically to the target's middle height, then on to its left side. Example:
                // from.Right 200 and to.Left 470 give middle = 335.
                int middle = (from.Right + to.Left) / 2;
                g.DrawLines(Pens.Black, new[] { new Point(from.Right, from.Y + BoxHeight / 2), new Point(middle, from.Y + BoxHeight / 2),
                    new Point(middle, to.Y + BoxHeight / 2), new Point(to.Left, to.Y + BoxHeight / 2) });
            }
            using (Font bold = new Font("Arial", 8, FontStyle.Bold))
            using (Font font = new Font("Arial", 8))
            {
                foreach (NetworkDiagramTask box in Items)
                {
                    Task task = File.getTaskByUniqueID(box.TaskUniqueId);
                    Rectangle r = Box(box);
                    // Boxes whose task is not in the file, or that miss the area being drawn, are
                    // skipped.
                    if (task == null || !r.IntersectsWith(area))
                    {
                        continue;
                    }
                    bool critical = task.Critical != null && task.Critical.Bool;
                    g.FillRectangle(critical ? Brushes.White : Brushes.LightCyan, r);
                    // Summary tasks get a 2-pixel border.
                    using (Pen pen = new Pen(critical ? Color.Red : Color.Blue, task.Summary.Bool ? 2 : 1))
                    {
                        g.DrawRectangle(pen, r);
                    }
                    g.DrawString(task.Name, bold, Brushes.Black, new RectangleF(r.X + 3, r.Y + 2, r.Width - 6, 16));
                    for (int i = 0; i < Fields.Length; i++)
                    {
                        string title;
                        // When the title is missing, title stays null and the line reads ":
                        // value".
                        File.Column_Titles.TASK_COLUMNS.TryGetValue(Fields[i], out title);
                        // Lines are 15 pixels apart, starting 20 pixels below the top, so the
                        // fourth line ends at 80, inside the box height of 84.
                        g.DrawString(title + ": " + task.GetTaskFieldText(Fields[i], DatePattern, File.Lang), font, Brushes.Black,
                            new RectangleF(r.X + 3, r.Y + 20 + 15 * i, r.Width - 6, 15));
                    }
                }
            }
        }
    }
}
