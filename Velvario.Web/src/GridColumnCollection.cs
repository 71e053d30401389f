using System;
using System.Collections.Generic;
using Velvario.MPPPCL.Mpp;
using System.Web.UI;

namespace Velvario.Web
{
    /// <summary>
    /// Ordered list of the visible grid columns of one view, with the helpers that turn tasks,
    /// resources and assignments into GridRow objects.
    /// </summary>
    public class GridColumnCollection : List<GridColumn>
    {
        private MPPFile mppFile;
        private ViewData view;
        public int Width
        {
            get
            {
                // Each column adds one pixel for its border, so three columns of widths 100, 50
                // and 80 give 233.
                int ItemsWidth = 0;
                foreach (GridColumn column in this)
                    ItemsWidth += column.Width + 1;
                return ItemsWidth;
            }
        }
        public GridColumnCollection()
        {
            this.mppFile = null;
            this.view = null;
        }
        public GridColumnCollection(MPPFile mppFile, ViewData view)
            : this()
        {
            // A view or table may not have any columns defined.
            this.mppFile = mppFile;
            this.view = view;
            // Views or tables without columns leave the collection empty; GetHeaderRow then
            // returns a header row with no cells.
            if (view != null && view.Table != null && view.Table.Columns != null && view.Table.Columns.Count > 0)
            {
                int index = 0;
                // In the "Team Planner" table no column is marked as the first one.
                bool firstColumn = (view.Table.Name != "Team Planner");

                foreach (Column column in view.Table.Columns)
                {
                    // Zero-width columns are hidden and skipped, so index counts only the columns
                    // that are added.
                    if (column != null && column.Width > 0)
                    {
                        Add(new GridColumn(column, view, firstColumn, index));
                        // Only the first visible column gets the first-column flag.
                        firstColumn = false;
                        index++;
                    }
                }
            }
        }

        public GridRow GetHeaderRow()
        {
            GridRow row = new GridRow();
            foreach (GridColumn column in this)
            {
                row.Add(column.GetHeaderCell());
            }
            // Reads the table of the first column; an empty collection gives false.
            row.Update = Count > 0 && this[0].BaseColumn.Parent.Name == "Task Update";
            return row;
        }

        public GridRow GetRow(Task task)
        {
            GridRow row = new GridRow();
            // Unused here; the cell height comes from the line count below.
            int HeightPixels = this.HeightPixelsForRow(task);
            int lineCount = Utils.NumberOfRowsForTaskForView(task, task.ParentFile.ActiveViewData);
            // Each text line is 22 pixels, so a task that wraps to 3 lines gives a 66-pixel row.
            int lineHeight = 22 * lineCount;
            row.Id = task.UniqueID;
            row.IsHidden = task.IsHidden;
            foreach (GridColumn column in this)
            {
                row.Add(column.GetCellForTask(task, lineHeight));
            }

            return row;
        }
        /// <summary>
        /// Same as GetRow(Task), but the caller gives the row height in pixels instead of it being
        /// derived from line count.
        /// </summary>
        public GridRow GetRow(Task task, int pix)
        {
            GridRow row = new GridRow();
            int HeightPixels = this.HeightPixelsForRow(task);
            int lineCount = Utils.NumberOfRowsForTaskForView(task, task.ParentFile.ActiveViewData);
            int lineHeight = pix;
            row.Id = task.UniqueID;
            row.IsHidden = task.IsHidden;
            foreach (GridColumn column in this)
            {
                row.Add(column.GetCellForTask(task, lineHeight));
            }

            return row;
        }

        /// <summary>
        /// In usage views the height comes from HeightPixelsForRow, and IsHidden is left at false.
        /// </summary>
        public GridRow GetRow(Task task, Boolean isTaskUsage)
        {
            GridRow row = new GridRow();
            int HeightPixels = this.HeightPixelsForRow(task);

            row.Id = task.UniqueID;

            foreach (GridColumn column in this)
            {
                row.Add(column.GetCellForTask(task, HeightPixels, isTaskUsage));
            }

            return row;
        }

        public GridRow GetRow(Resource resource)
        {
            GridRow row = new GridRow();
            int HeightPixels = this.HeightPixelsForRow(resource);

            row.Id = resource.UniqueID;

            foreach (GridColumn column in this)
            {
                row.Add(column.GetCellForResource(resource, HeightPixels));
            }

            return row;
        }

        public GridRow GetRow(ResourceAssignment resourceAssignment)
        {
            GridRow row = new GridRow();
            int HeightPixels = this.HeightPixelsForRow(resourceAssignment);

            row.Id = resourceAssignment.AssignmentUniqueID;

            foreach (GridColumn column in this)
            {
                // Assignment cells also need the view's item type to pick which side of the
                // assignment to show.
                row.Add(column.GetCellForResourceAssignment(resourceAssignment, view.ItemsType, HeightPixels));
            }

            return row;
        }

        public GridRow GetRow(UsageItem item)
        {
            //این فانکشن مربوط به در صفحه منابع می باشد که ردیف هر sheet  را تعیین میکند

            //در صورت اینکه تیپ آبجکت و یا همان آیتم ما تسک باشد فانکش مربوط به ان به این صورت صدا زده می شود
            if (item.Item is Task)
                return GetRow(item.Item as Task);
            else if (item.Item is Resource)
                return GetRow(item.Item as Resource);
            else if (item.Item is ResourceAssignment)
                return GetRow(item.Item as ResourceAssignment);
            else
                return null;
        }
        /// <summary>
        /// Only tasks take the usage flag; resources and assignments go through the same overloads
        /// as GetRow(UsageItem).
        /// </summary>
        public GridRow GetRow(UsageItem item, bool isTaskUsage)
        {
            //این فانکشن مربوط به در صفحه منابع می باشد که ردیف هر sheet  را تعیین میکند

            //در صورت اینکه تیپ آبجکت و یا همان آیتم ما تسک باشد فانکش مربوط به ان به این صورت صدا زده می شود
            if (item.Item is Task)
                return GetRow(item.Item as Task, isTaskUsage);
            else if (item.Item is Resource)
                return GetRow(item.Item as Resource);
            else if (item.Item is ResourceAssignment)
                return GetRow(item.Item as ResourceAssignment);
            else
                return null;
        }

        /// <summary>
        /// The filler row has no item, so HeightPixelsForRow gets null.
        /// </summary>
        public GridRow GetRow()
        {
            // Exists for the single row that stretches to the end of the columns
            GridRow row = new GridRow();
            int HeightPixels = this.HeightPixelsForRow(null);

            row.Id = -1; // Not technically a task

            foreach (GridColumn column in this)
            {
                row.Add(column.GetCell(HeightPixels));
            }
            return row;
        }

        /// <summary>
        /// Rows default to 22 pixels; only Team Planner rows take their height from the resource.
        /// </summary>
        public int HeightPixelsForRow(object item)
        {
            //این فانکشن مقدار ارتفاع هر ردیف ما با چند یک پیکسل مشخص میکند
            //برای مواقعی که ارتفاع همه ردیفها برابر نمی باشند

            int HeightPixels = 22;
            // In Team Planner the item must be a Resource or null, or the cast throws
            // InvalidCastException.
            if (view != null && view.ScreenType == ScreenTypes.Team_Planner)
                HeightPixels = Utils.GetResourceRowHeight((Resource)item, view);
            return HeightPixels;
        }
    }
}
