/*
 * Builds a task sheet packet with six fixed columns: indicators, percent complete, name, resource
 * names, start and finish. There is one row per visible task. A second pass fills empty
 * resource-name cells with a localized placeholder, which is different for summary tasks. Column
 * order matters, because that pass reads cells by index.
 */
using System;

using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;


namespace Velvario.Web.View
{
	public class PDefaultView : ISwitchView
	{
		private MPPFile file;
		private ViewData view;
		
		private string defaultFilterName;

		public PDefaultView(MPPFile file, ViewData view, string defaultFilterName)
		{
			if (file == null) throw new ArgumentNullException("file");
			if (view == null) throw new ArgumentNullException("view");

			this.file = file;
			this.view = view;
			this.defaultFilterName = defaultFilterName;
		}
		

		public SwitchViewPacket GetSwitchViewPacket()
		{
			//
			//	инициализируем пакет
			//
			TaskSheetInitializationPacket packet = new TaskSheetInitializationPacket(this.view.Name, this.defaultFilterName);

			// The packet is sent with ScreenTypes.None as its view type, unlike the packets built
			// by PTaskSheetView.
			packet.viewType = ScreenTypes.None;

			//
			//	создаем коллекцию колонок
			//
			GridColumnCollection gridColumnCollection = new GridColumnCollection(this.file, this.view);
			// The collection is built from the file and view, then cleared so that only the six
			// columns added below appear.
			gridColumnCollection.Clear();

			Table table = new Table();
			// Replaces the view's table with this six-column one, so later users of this ViewData
			// see it.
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
			table.Columns.Add(new Column(table, 85, 6, 1, ColumnHeights.LargeHeader, null));	// complete
			table.Columns.Add(new Column(table, 14, 24, 1, ColumnHeights.NormalHeader, taskName));	// name
			table.Columns.Add(new Column(table, 49, 24, 1, ColumnHeights.NormalHeader, null));	// resource names			
			table.Columns.Add(new Column(table, 35, 12, 2, ColumnHeights.SmallHeader, null));	// start
			table.Columns.Add(new Column(table, 36, 12, 2, ColumnHeights.SmallHeader, null));	// finish

			gridColumnCollection.Add(new GridColumn((Column)table.Columns[0], view, true, 0));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[1], view, false, 1));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[2], view, false, 2));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[3], view, false, 3));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[4], view, false, 4));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[5], view, false, 5));
			
			packet.header = gridColumnCollection.GetHeaderRow();

			//
			//	вычисляем необходимые данные
			//
			System.Collections.Generic.IList<Task> tasks = Utils.GetVisibleTasksForView(view);			
			foreach (Task task in tasks)
			{
				packet.rows.Add(gridColumnCollection.GetRow(task));
			}

			//
			//	если нет ресурсов
			//
			foreach (GridRow gr in packet.rows)
			{
				// Rows with empty resource names get a placeholder. Cell 0 (the ID column) is read
				// as the task ID, so this depends on the column order above.
				if (gr.Cells[3].Content == "")
				{
					// Any failure counts as "no resource assigned": an ID cell that does not
					// parse, a failed task lookup, or a Summary value that cannot be cast to bool.
					try
					{
						Task t = file.getTaskByID(Convert.ToInt32(gr.Cells[0].Content));
						gr.Cells[3].Content = (bool)t.Summary ? Utils.LangValue(lang, "PVP_NoResourceSummaryTask") : Utils.LangValue(lang, "PVP_NoResourceAssigned") ;
					}
					catch
					{
						gr.Cells[3].Content = Utils.LangValue(lang, "PVP_NoResourceAssigned");
					}
				}
			}

			return packet;
		}
	}
}
