/*
 * Carries the menu and toolbar setup: tooltip and toolbar text, allowed menu items, theme, view
 * and sort names, outline and display state, and nested groups of menu results. It does not derive
 * from Packet and keeps its own error fields.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	using Velvario.MPPPCL.Mpp;
	using EltaVo;

	public class InitMenuPacket
	{
		public bool Error;
		public string ErrorMessage;
		public string[] TBTips;
		public string[] HPVToolbar;
		public string[] MenuAllow;
		public string sTheme;
		public string EmailPrompt;
		public string EditGoToTasksLanguage;
		public string EditGoToResourcesLanguage;
		public string FilterMenu;
		public string[] ViewNameLanguage;
		public string LanguageName;
		public string IsHiddenProjectShow;
		public string ProjectOutlineLevel;
		public string ProjectShowState;
		public MenuItemResults[] ProjectSortTaskLang;
		public MenuItemResults[] ProjectSortResourceLang;
		public MenuItemResults[][] AnimeMenuResults;
		public string ColumnsInsertColumn;
		public string ColumnsHideColumn;

		/// <summary>
		/// Only the single string fields are set to empty; the arrays stay null.
		/// </summary>
		public InitMenuPacket ()
		{
			Error = false;
			ErrorMessage = "";
			sTheme = "";
			EmailPrompt = "";
			EditGoToTasksLanguage = "";
			EditGoToResourcesLanguage = "";
			FilterMenu = "";
			LanguageName = "";
			IsHiddenProjectShow = "";
			ProjectOutlineLevel = "";
			ProjectShowState = "";
			ColumnsHideColumn = "";
			ColumnsInsertColumn = "";
		}
	}

	/// <summary>
	/// A three-string entry used in the menu result arrays; each part starts empty.
	/// </summary>
	public class MenuItemResults
	{
		public string one;
		public string two;
		public string three;

		public MenuItemResults ()
		{
			one = "";
			two = "";
			three = "";
		}
	}
}
