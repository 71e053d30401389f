/*
 * Builds the resource usage packet. The left side is a grid of usage items with one summary
 * column. The right side has a matching row of per-period cells showing the work done in each
 * bottom-tier timescale period. CalculateData first flattens the project into an ordered list of
 * items: an optional "Unassigned" root with its tasks, one header per loaded subproject, and each
 * visible resource followed by its assignments. GetSwitchViewPacket then walks that list and asks
 * the cached column data for a duration per item and period. Cells turn red on overallocation and
 * take a separate style in non-working periods.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Web;

using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using Velvario.Web.Print.Resource_Usage;

using Velvario.Web.Print.Gantt_Chart;

namespace Velvario.Web.View
{
    public class PResourceUsageView : ISwitchView
    {
        private MPPFile file;
        private ViewData view;
        /// <summary>
        /// Set only by the second constructor. It replaces the project start as the first period
        /// shown; defaultFilterName stays null in that case.
        /// </summary>
        private Boolean isPredefinedStart;
        private DateTime predefinedStart;
        private List<UsageItem> items;

        private RUCachedColumns cache;

        private string defaultFilterName;

        public PResourceUsageView(MPPFile file, ViewData view, String defaultFilterName)
        {

            if (file == null) throw new ArgumentNullException("file");
            if (view == null) throw new ArgumentNullException("view");

            this.file = file;
            this.view = view;
            isPredefinedStart = false;

            this.defaultFilterName = defaultFilterName;
        }

        public PResourceUsageView(DateTime start, MPPFile file, ViewData view)
        {
            if (file == null) throw new ArgumentNullException("file");
            if (view == null) throw new ArgumentNullException("view");

            this.file = file;
            this.view = view;

            isPredefinedStart = true;
            predefinedStart = start;

        }

        /// <summary>
        /// Rebuilds cache and items from scratch, so each GetSwitchViewPacket call reflects the
        /// current file. Parent items are added before their children, so the list is in display
        /// order.
        /// </summary>
        private void CalculateData()
        {
            cache = new RUCachedColumns(view, file);

            items = new List<UsageItem>();
            UsageItem unassignedItem, subItem;
            bool hasUnassigned = false;

            //  создаем корневой элемент для неназначенных задач
            unassignedItem = new UsageItem();
            unassignedItem.Type = UsageItemTypes.UNASSIGNED;
            unassignedItem.Item = new Resource(file, true);
            unassignedItem.ItemName = "Unassigned";
            items.Add(unassignedItem);
            //Мы должны здесь дополнить каждую задачу  
            foreach (Task t in file.AllTasks)
            {
                // A task qualifies if it is not null, is unassigned, is not a summary, has a
                // UniqueID below 8388608 and has at least one resource assignment. Its first
                // assignment stands in for the task.
                if (!t.IsNull && t.Unassigned && !(bool)t.Summary && t.UniqueID < 8388608 && t.ResourceAssignments.Count > 0)
                {
                    if (!t.IsSubproject || t.IsSubprojectLoaded)
                    {
                        subItem = new UsageItem(unassignedItem);
                        subItem.Item = t.ResourceAssignments[0];
                        subItem.Type = UsageItemTypes.TASK;
                        subItem.ItemName = HttpUtility.HtmlEncode(t.Name);
                        subItem.TotalWork = (float)t.Work.Work;

                        items.Add(subItem);
                        hasUnassigned = true;
                    }
                }
            }

            // The "Unassigned" root is dropped if no task qualified for it.
            if (hasUnassigned == false) items.Remove(unassignedItem);

            if (file.SubProjectsInfo.Count > 0)
                foreach (Task t in file.AllTasks)
                {
                    // Loaded subprojects with a positive UniqueID each get a header item. These
                    // have no Item, so GetSwitchViewPacket adds no row for them.
                    if (t.IsSubproject && t.IsSubprojectLoaded)
                        if (t.UniqueID > 0)
                        {
                            unassignedItem = new UsageItem();
                            unassignedItem.Type = UsageItemTypes.UNASSIGNED_SUBPRJ;
                            unassignedItem.ItemName = "Unassigned (" + HttpUtility.HtmlEncode(t.Name) + ")";
                            items.Add(unassignedItem);
                        }
                }

            //  создаем корневые элементы для ресурсов
            object[] resources = Utils.GetViewItems(view.Name);

            foreach (Resource res in resources)
            {
                // Null resources are skipped. Names are HTML-encoded because they are sent to the
                // page as markup.
                if (!res.IsNull)
                {
                    //  создаем второй корневой элемент
                    unassignedItem = new UsageItem();
                    unassignedItem.Item = res;
                    unassignedItem.Type = UsageItemTypes.RESOURCE;
                    unassignedItem.ItemName = HttpUtility.HtmlEncode(res.Name);
                    unassignedItem.TotalWork = (float)res.Work.Work;
                    items.Add(unassignedItem);
                    //Мы должны здесь дополнить каждую задачу  
                    foreach (ResourceAssignment ra in res.ResourceAssignments)
                    {
                        subItem = new UsageItem(unassignedItem);
                        subItem.Item = ra;
                        subItem.Type = UsageItemTypes.ASSIGNMENT;
                        subItem.ItemName = HttpUtility.HtmlEncode(ra.Task.Name);
                        subItem.TotalWork = (float)ra.Work.Work;
                        items.Add(subItem);
                    }
                }
            }
        }

        public SwitchViewPacket GetSwitchViewPacket()
        {
            //  инициализируем пакет
            ResourceUsageInitializationPacket packet = new ResourceUsageInitializationPacket(this.view.Name, this.defaultFilterName);

            //
            //  рассчитываем размеры и сдвиги
            //


            Timescale timeScale = view.Timescale;
            MPXCalendar calendar = file.GetProjectCalendar();

            DateTime start = file.ProjectHeader.StartDate;
            DateTime finish = file.ProjectHeader.FinishDate;

            start = Utils.CorrectStartDate(start, view.Timescale);
            finish = Utils.CorrectFinishDate(finish, view.Timescale);

            // A predefined start overrides the timescale-corrected project start.
            if (isPredefinedStart) start = predefinedStart;

            // Only usage screens get a real row height. Example: 50 gives a budget of 21 × 50 =
            // 1050 and 21 cells of width 44 per row. Any other screen type gives -1, a budget of
            // -21 and no cells at all.
            int resourceUsageHeight = -1;
            if (view.ScreenType == ScreenTypes.TaskUsage || view.ScreenType == ScreenTypes.ResourceUsage)
            {
                resourceUsageHeight = 50;
            }
            float usageRowHeight = resourceUsageHeight;
            float usagePeriodWidth = ((float)(new TimeSpan(21, 0, 0, 0)).TotalDays * usageRowHeight);

            float usageWidth;
            MPXDuration curDuration;
            // Working-time flags are cached by period start and shared by all rows, so the
            // calendar is queried once per period.
            Dictionary<DateTime, bool> calendarWorking = new Dictionary<DateTime, bool>();
            bool isWorking = false;

            CalculateData();

            GridColumnCollection gridColumnCollection = new GridColumnCollection(file, view);

            Table table = new Table();
            table.ResourceFlag = true;
            table.Columns.Add(new Column(table, 12, 12, 2, ColumnHeights.SmallHeader, null));  // summary
            // Drops the second default column and appends the summary column in its place, at
            // position 3.
            gridColumnCollection.RemoveAt(1);

            GridColumn gridColumn = new GridColumn((Column)table.Columns[0], view, false, 3);
            gridColumnCollection.Add(gridColumn);
            packet.leftViewHeader = gridColumnCollection.GetHeaderRow();

            //  создаем строки для представления сведений об использовании ресурсов
            foreach (UsageItem item in items)
            {
                GridCell cell;
                usageWidth = 0;
                GridRow usageItemsRow;
                DateTime curStart = start;
                if (item.Item != null)
                {
                    usageItemsRow = gridColumnCollection.GetRow(item);

                    //  запоминаем Id задачи для назначения
                    if (item.Item.GetType() == typeof(ResourceAssignment))
                        usageItemsRow.Id = ((ResourceAssignment)item.Item).TaskUniqueId;
                    packet.leftViewRows.Add(usageItemsRow);

                    GridRow usageRow = new GridRow();
                    usageRow.Height = usageItemsRow.Height;
                    usageRow.Id = usageItemsRow.Id;

                    // Rows that have a parent get the item-row style, and root rows get the
                    // child-row style.
                    if (item.Parent != null)
                    {
                        usageRow.CssClass = CssClasses.ResourceUsageItemRow;
                    }
                    else
                    {
                        usageRow.CssClass = CssClasses.ResourceUsageChildRow;
                    }
                    // One cell per bottom-tier period, starting at start, until the width budget
                    // is used up. The number of cells does not depend on the project finish.
                    while (usageWidth < usagePeriodWidth)
                    {
                        DateTime end = GanttUnit.AddUnit(curStart, timeScale.BottomTier.Units, timeScale.BottomTier.Count);
                        switch (item.Type)
                        {
                            case UsageItemTypes.RESOURCE:
                            case UsageItemTypes.TASK:
                            case UsageItemTypes.RESOURCE_RP:
                            case UsageItemTypes.TASK_RP:
                            case UsageItemTypes.ASSIGNMENT:
                            case UsageItemTypes.ASSIGNMENT_RP:
                                curDuration = cache.GetDuration(item.Item, curStart, end);
                                break;

                            // The unassigned root is looked up in the cache under a string key
                            // rather than by its Item. Other types, including subproject headers,
                            // get no duration.
                            case UsageItemTypes.UNASSIGNED:
                                curDuration = cache.GetDuration("Unassigned", curStart, end);
                                break;
                            default:
                                curDuration = null;
                                break;

                        }

                        if (!calendarWorking.ContainsKey(curStart))
                        {
                            // The period is shrunk by a millisecond at each end so that its
                            // boundaries are not included when asking whether it is working time.
                            isWorking = calendar.isWorkingRange(curStart.AddMilliseconds(1), end.AddMilliseconds(-1));
                            calendarWorking.Add(curStart, isWorking);
                        }
                        else
                        {
                            isWorking = calendarWorking[curStart];
                        }
                        cell = new GridCell();
                        cell.Height = usageRow.Height;
                        cell.Width = (Int32)usageRowHeight - 6;
                        // A zero or missing duration shows as an empty cell.
                        cell.Content = (curDuration != null && curDuration.Duration > 0 ? curDuration.ToString(file.Lang, file) : string.Empty);

                        cell.Style = new System.Collections.Generic.Dictionary<String, String>();
                        cell.Style.Add("color", curDuration != null && curDuration.Duration > 0 && curDuration.Overallocated ?
                            System.Drawing.ColorTranslator.ToHtml(Color.Red) : System.Drawing.ColorTranslator.ToHtml(Color.Black));

                        cell.CssClass = isWorking == true ?
                            (item.Parent == null ?
                            CssClasses.ResourceUsageItemCell :
                            CssClasses.ResourceUsageChildCell) :
                            CssClasses.ResourceUsageItemCell_NonWorking;

                        usageRow.Add(cell);
                        curStart = end;
                        usageWidth += usageRowHeight;
                    }
                    packet.rightViewRows.Add(usageRow);
                }
            }

            return packet;
        }
    }

}
