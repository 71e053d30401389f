/*
 * Builds a task sheet packet with six fixed columns: indicators, localized name, duration, percent
 * complete, start and finish. It also makes that table the view's table. There is one row per
 * visible item of the view.
 */
using System;

using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;


namespace Velvario.Web.View
{
	public class PTaskSheetView : ISwitchView
	{
		private MPPFile file;
		private ViewData view;

		private string defaultFilterName;

		public PTaskSheetView(MPPFile file, ViewData view, string defaultFilterName)
		{
			if (file == null) throw new ArgumentNullException("file");
			if (view == null) throw new ArgumentNullException("view");

			this.file = file;
			this.view = view;
			this.defaultFilterName = defaultFilterName;
		}
		
		#region Члены ISwitchView

		public SwitchViewPacket GetSwitchViewPacket()
		{
			//
			//	инициализируем пакет
			//
			TaskSheetInitializationPacket packet = new TaskSheetInitializationPacket(this.view.Name, this.defaultFilterName);

			//
			//	создаем коллекцию колонок
			//
			GridColumnCollection gridColumnCollection = new GridColumnCollection(this.file, this.view);
			gridColumnCollection.Clear();	// тк мы не можем использовать все имеющиеся колонки

			Table table = new Table();
			// Replaces the view's table, so later users of this ViewData see these six columns.
			this.view.Table = table;

			//	Find the language object so that we can get the Russian translation
			Lang lang = Utils.LoadLanguage();
			
			string taskName;
			// Without a loaded language the name header falls back to the English text.
			if (lang != null)
				taskName = lang.HPVDictionary["kTaskFieldColumn_Name"].ToString();
			else
				taskName = "Task Name";

			table.Columns.Add(new Column(table, 23, 6, 1, ColumnHeights.LargeHeader, null));	// indicators
			table.Columns.Add(new Column(table, 14, 24, 1, ColumnHeights.NormalHeader, taskName));	// name
			table.Columns.Add(new Column(table, 32, 7, 2, ColumnHeights.SmallHeader, null));	// duration
			table.Columns.Add(new Column(table, 29, 9, 2, ColumnHeights.SmallHeader, null));	// completion
			table.Columns.Add(new Column(table, 35, 12, 2, ColumnHeights.SmallHeader, null));	// start
			table.Columns.Add(new Column(table, 36, 12, 2, ColumnHeights.SmallHeader, null));	// finish

			// The grid columns are added in the same order as the table columns, and each gets the
			// index of its table column.
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[0], view, true, 0));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[1], view, false, 1));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[2], view, false, 2));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[3], view, false, 3));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[4], view, false, 4));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[5], view, false, 5));
			
			packet.header = gridColumnCollection.GetHeaderRow();

			//
			//	создаем строчки для задач (items для этой view)
			//
			object[] tasks = Utils.GetViewVisibleItems(view.Name);

			foreach (Task t in tasks)
			{
				packet.rows.Add(gridColumnCollection.GetRow(t));
			}

			return packet;
		}

		#endregion
	}
}
