/*
 * Builds the filter submenu for a view of the open project. It adds one item per filter that
 * matches the view's item type, sorted by name and checked for the view's current filter, then a
 * separator and a More item that opens the filter dialog. Each item is added only when isEnabled
 * allows its key, and menuItems is null when no project or view is found.
 */
namespace Velvario.Web.AJAX
{
	using System;
	using System.Configuration;
	using System.Web;

	using EltaVo;
	using Velvario.MPPPCL.Mpp;
	using Velvario.MPPPCL.Util;
	using Velvario.MPPPCL.Support.Collections;

	/// <summary>
	/// Summary description for FilterMenuItemsPacket.
	/// </summary>
	public class FilterMenuItemsPacket : Packet
	{
		public ArrayList menuItems;

		public FilterMenuItemsPacket (String currentViewName, string parentIndicator)
		{
			Lang lang = Velvario.Web.Utils.LoadLanguage();
			MPPFile mppProject = Velvario.Web.Utils.OpenMppFile(String.Empty, String.Empty, lang);

			if (mppProject == null)
			{
				menuItems = null;
				return;
			}

			ViewData viewData = null;
			// A null view name means the active view.
			if (currentViewName == null)
				viewData = mppProject.ActiveViewData;
			else
				viewData = mppProject.Views[currentViewName];

			if (viewData == null)
			{
				menuItems = null;
				return;
			}

			ClassType view = viewData.ItemsType;

			menuItems = new ArrayList ();
			ArrayList filterNames = new ArrayList ();
			foreach (Filter f in mppProject.Filters)
			{
				// A filter is listed when its type matches and it is either marked for the menu or
				// the project's default filter.
				if (f.Type == view)
				{
					if (f.ShowInMenu)
						filterNames.Add (f.Name);
					else if (f.Name == mppProject.DefaultFilterName)
						filterNames.Add (f.Name);
				}
			}

			filterNames.Sort (new NameComparer ());
			foreach (String filterName in filterNames)
			{
				MenuItem mi = new MenuItem ();
				// Example: filter Critical with indicator Top gives the id CriticalFilterTopItem.
				mi.id = filterName + "Filter" + parentIndicator + "Item";
				mi.enabled = true;
				if (viewData.Filter.Name == filterName)
				{
					mi.isChecked = true;
				}

				mi.title = filterName;
				mi.action = "SwitchToFilter(\"" + filterName + "\",true)";

				if (MenuItemsPacket.isEnabled ("kProject_Filter_Filters"))
				{
					menuItems.Add (mi);
				}
			}

			MenuItem miSeparator = new MenuItem ("separator");
			if (MenuItemsPacket.isEnabled ("kProject_Filter_Filters"))
			{
				menuItems.Add (miSeparator);
			}
			MenuItem mi2 = new MenuItem ();
			mi2.id = "ProjectFilterMore" + parentIndicator + "Item";
			mi2.enabled = true;
			mi2.imageURL = "Images/menu/Filter.gif";
			mi2.title = Velvario.Web.Utils.LangValue (lang, "kProject_Filter_More");
			mi2.action = "ShowMoreFiltersDialog()";

			if(isEnabled("kProject_Filter_More"))
			{
				menuItems.Add (mi2);
			}


		}
		

		/// <summary>
		/// Reads the appSettings entry with this name. A missing entry means enabled, and only the
		/// text false, in any letter case, disables the item.
		/// </summary>
		public static bool isEnabled(string key)
		{
			string current = null;
			current = ConfigurationManager.AppSettings[key];
			
			if(current == null)
			{
				return true;
			}
			
			if( current.ToLower() == "false")
			{
				return false;
			}
			else
			{
				return true;
			}
		
		}
	}
}
