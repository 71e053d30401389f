/*
 * Builds a resource sheet packet with six fixed columns: indicators, resource name, work, max
 * units, standard rate and cost. There is one row per item returned for the view.
 */
using System;

using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;


namespace Velvario.Web.View
{
	public class PResourceSheetView : ISwitchView
	{
		private MPPFile file;
		private ViewData view;

		private string defaultFilterName;

		public PResourceSheetView(MPPFile file, ViewData view, string defaultFilterName)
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
			ResourceSheetInitializationPacket packet = new ResourceSheetInitializationPacket(this.view.Name, this.defaultFilterName);

			//
			//	заполняем header таблицы
			//
			GridColumnCollection gridColumnCollection = new GridColumnCollection();

			Table table = new Table();
			// The table is marked as a resource table, in the same way as in PResourceUsageView.
			table.ResourceFlag = true;

			table.Columns.Add(new Column(table, 0, 6, 1, ColumnHeights.LargeHeader, null));	// indicators
			// Unlike the task views, this header is a fixed English string and is not looked up in
			// the language dictionary.
			table.Columns.Add(new Column(table, 1, 28, 1, ColumnHeights.NormalHeader, "Resource Name"));	// name
			table.Columns.Add(new Column(table, 300, 9, 2, ColumnHeights.SmallHeader, null));	// work
			table.Columns.Add(new Column(table, 4, 14, 2, ColumnHeights.SmallHeader, null));	// max units
			table.Columns.Add(new Column(table, 6, 14, 2, ColumnHeights.SmallHeader, null));	// std. rate
			table.Columns.Add(new Column(table, 18, 14, 2, ColumnHeights.SmallHeader, null));	// cost

			gridColumnCollection.Add(new GridColumn((Column)table.Columns[0], view, true, 0));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[1], view, false, 1));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[2], view, false, 2));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[3], view, false, 3));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[4], view, false, 4));
			gridColumnCollection.Add(new GridColumn((Column)table.Columns[5], view, false, 5));


			packet.header = gridColumnCollection.GetHeaderRow();

			//
			//	создаем строчки для ресурсов (items для этой view)
			//
			object[] resources = Utils.GetViewItems(view.Name);

			// Each view item is cast to Resource, so an item of another type throws
			// InvalidCastException.
			foreach (Resource res in resources)
			{
				packet.rows.Add(gridColumnCollection.GetRow(res));
			}

			return packet;
		}

		#endregion
	}
}
