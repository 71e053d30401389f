using System;
using System.Collections.Generic;
using System.Drawing;
using EltaVo;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.Print
{
    /// <summary>A printed column: a field of the view's table (a task or a resource field), its title and width in pixels.</summary>
    public class TColumn
    {
        public int FieldType;
        public ClassType Type;
        public string Title;
        public int Width;
        public StringAlignment Align;
        public bool Wrap;
    }

    /// <summary>
    /// The table of a printed view: the columns of the view's table with their titles, and the text of
    /// each row's cells (field text of the task, resource or assignment, the name indented by outline
    /// level). A child of the view's ScreenControl, so the page setup knows the view has a table.
    /// </summary>
    public class GridControl : System.Windows.Forms.Control
    {
        /// <summary>Pixels per character of a table's column width, as the grid on screen.</summary>
        const double WidthMultiplier = 6.3;

        public readonly List<TColumn> Columns = new List<TColumn>();
        /// <summary>The columns printed: the first Shown of Columns.</summary>
        public int Shown;

        readonly ViewData view;
        readonly MPPFile file;

        public GridControl(ViewData view)
        {
            this.view = view;
            file = view.mFile;
            if (view.Table == null)
            {
                return;
            }
            foreach (Column column in view.Table.Columns)
            {
                if (column.FieldType == 65535)
                {
                    continue;
                }
                TColumn c = new TColumn();
                c.FieldType = column.FieldType;
                c.Type = view.Table.ResourceFlag ? ClassType.Resource : ClassType.Task;
                c.Width = (int)Math.Ceiling(column.Width * WidthMultiplier);
                c.Align = (StringAlignment)Math.Max(0, Math.Min(2, column.AlignData - 1));
                c.Wrap = column.TextWrapping;
                c.Title = column.Title;
                if (string.IsNullOrEmpty(c.Title) && c.FieldType != (c.Type == ClassType.Task ? 205 : 86))
                {
                    ColumnTitle title;
                    if ((c.Type == ClassType.Task ? file.ColumnsTask : file.ColumnsResource).TryGetValue(c.FieldType, out title))
                    {
                        c.Title = title.HasCustom ? title.CustomName : title.Name;
                    }
                    else
                    {
                        (c.Type == ClassType.Task ? file.Column_Titles.TASK_COLUMNS : file.Column_Titles.RESOURCE_COLUMNS).TryGetValue(c.FieldType, out c.Title);
                    }
                }
                Columns.Add(c);
            }
            Shown = Columns.Count;
        }

        /// <summary>Chooses the printed columns (all, or those within the width, at least one) and gives their width.</summary>
        public int Show(bool all, int width)
        {
            for (Shown = 0; Shown < Columns.Count && (all || Shown == 0 || WidthOf(Shown + 1) <= width); Shown++)
            {
            }
            return WidthOf(Shown);
        }

        /// <summary>Width of the first count columns.</summary>
        public int WidthOf(int count)
        {
            int width = 0;
            for (int i = 0; i < count && i < Columns.Count; i++)
            {
                width += Columns[i].Width;
            }
            return width;
        }

        /// <summary>The right edges of the printed columns.</summary>
        public List<int> Edges()
        {
            List<int> edges = new List<int>();
            for (int i = 1; i <= Shown; i++)
            {
                edges.Add(WidthOf(i));
            }
            return edges;
        }

        public string CellText(object item, TColumn column)
        {
            int pattern = view.GLayout.DateFormatType == 255 ? file.OptionsViewDate.Default : view.GLayout.DateFormatType;
            if (item is Task)
            {
                return ((Task)item).GetTaskFieldText(column.FieldType, pattern, file.Lang);
            }
            if (item is Resource)
            {
                return ((Resource)item).GetResourceFieldText(column.FieldType, pattern, file.Lang);
            }
            ResourceAssignment assignment = item as ResourceAssignment;
            return assignment == null ? "" : assignment.GetAssignmetFieldText(column.FieldType, assignment, column.Type, pattern, file.Lang);
        }

        /// <summary>The column titles, in the band of that height above y = 0.</summary>
        public void DrawTitles(Graphics g, int height)
        {
            using (Font font = new Font("Arial", 8, FontStyle.Bold))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                int x = 0;
                for (int i = 0; i < Shown; i++)
                {
                    Rectangle cell = new Rectangle(x, -height, Columns[i].Width, height);
                    g.FillRectangle(Brushes.Gainsboro, cell);
                    g.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                    g.DrawString(Columns[i].Title ?? "", font, Brushes.Black, cell, format);
                    x += Columns[i].Width;
                }
            }
        }

        /// <summary>
        /// The cells of an item's row at y = top, in the view's text styles (TextStyles; automatic text
        /// black, an automatic background none), the name indented by outline level.
        /// </summary>
        public void DrawRow(Graphics g, object item, int top, int height)
        {
            Task task = item is ResourceAssignment ? ((ResourceAssignment)item).Task : item as Task;
            int level = task == null || task.IsNull || (item is ResourceAssignment && view.ItemsType == ClassType.Resource) ? 0
                : task.OutlineLevel - (file.ProjectHeader.ShowProjectSummaryTask ? 0 : 1);
            level += item is ResourceAssignment ? 1 : 0;
            int automatic = MPPColors.GetColor(0, false).ToArgb();
            using (StringFormat format = new StringFormat())
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                int x = 0;
                for (int i = 0; i < Shown; i++)
                {
                    TColumn column = Columns[i];
                    TextStyle style = TextStyles.GetStyle(item, view, column, i == 0);
                    if (i > 0 && style.backColor != 0 && style.backColor != 16)
                    {
                        using (Brush back = new SolidBrush(ConvertMPP.Color(style.CellBackColor)))
                        {
                            g.FillRectangle(back, x, top, column.Width, height);
                        }
                    }
                    format.Alignment = column.Align;
                    format.FormatFlags = column.Wrap ? 0 : StringFormatFlags.NoWrap;
                    int indent = column.FieldType == (column.Type == ClassType.Task ? 14 : 1) ? 12 * Math.Max(0, level) : 0;
                    g.DrawRectangle(Pens.LightGray, x, top, column.Width - 1, height - 1);
                    using (Font font = ConvertMPP.Font(style.CellFont))
                    using (Brush fore = new SolidBrush(style.CellColor.ToArgb() == automatic ? Color.Black : ConvertMPP.Color(style.CellColor)))
                    {
                        g.DrawString(CellText(item, column), font, fore, new RectangleF(x + 2 + indent, top, column.Width - 4 - indent, height), format);
                    }
                    x += column.Width;
                }
            }
        }
    }
}
