/*
 * Builds the grid half of a Gantt chart packet. There are two columns, indicators and a localized
 * task name, and one row per visible item of the view. Each row is sized with the row height
 * passed to the constructor.
 */
using System;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;

namespace Velvario.Web.View
{
    public class PGanttChartView : ISwitchView
    {
        private MPPFile file;
        private ViewData view;

        private String defaultFilterName;
        /// <summary>
        /// Row height in pixels, handed to GetRow for every task row.
        /// </summary>
        private int pixelsPerRow;

        public PGanttChartView(MPPFile file, ViewData view, String defaultFilterName, int pix)
        {
            this.pixelsPerRow = pix;
            if (file == null) throw new ArgumentNullException("file");
            if (view == null) throw new ArgumentNullException("view");

            this.file = file;
            this.view = view;
            this.defaultFilterName = defaultFilterName;
        }

        #region ISwitchView Members

        public SwitchViewPacket GetSwitchViewPacket()
        {
            GanttChartInitializationPacket packet = new GanttChartInitializationPacket(this.view.Name, this.defaultFilterName);

                //
                //	заполняем header таблицы
                //
                GridColumnCollection gridColumnCollection = new GridColumnCollection();

            Table table = new Table();
            
            // Find the language object so that we can get the Russian translation
            Lang lang = Utils.LoadLanguage();
            string taskName;

            if (lang != null)
                taskName = lang.HPVDictionary["kTaskFieldColumn_Name"].ToString();
            else
                taskName = "Task Name";

            table.Columns.Add(new Column(table, 23, 6, 1, ColumnHeights.LargeHeader, null));     // indicators
            table.Columns.Add(new Column(table, 14, 24, 1, ColumnHeights.NormalHeader, taskName));   // name

            gridColumnCollection.Add(new GridColumn((Column)table.Columns[0], view, true, 0));
            gridColumnCollection.Add(new GridColumn((Column)table.Columns[1], view, false, 1));

            packet.header = gridColumnCollection.GetHeaderRow();

                //
                //	создаем строчки для задач (items для этой view)     
                //
                object[] taskArray = Utils.GetViewVisibleItems(view.Name);
                foreach (Task t2 in taskArray)
                {
                    // pixelsPerRow variable changes the height of the rows so that local projects are larger for viewing
                    packet.rows.Add(gridColumnCollection.GetRow(t2, pixelsPerRow));
                }

            return packet;
        }

        #endregion

    }
}
