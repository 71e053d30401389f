/*
 * Gathers the localized labels that the tablet submenus and their dialogs need, plus the table
 * names the table submenu offers for the active view. The constructor fills every label except
 * cancelButtonLabel from the language first, so those are set even when no project file opens.
 * Only then does it open the project, returning early on failure. With a project, it sorts the
 * menu-visible views into task and resource sets and uses the active view's name to decide which
 * kind of table applies. It then lists the matching menu-visible tables, optionally followed by a
 * 'more' entry.
 */
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using System;
using System.Collections.Generic;

namespace Velvario.Web.AJAX
{
    public class TabletSubmenuPacket : Packet
    {
        /// <summary>
        /// Identifies which form opened the submenu; by the enum's default numbering
        /// TaskForm_ResourceForm is 0 and AssignmentForm is 1.
        /// </summary>
        public enum CalledFrom { TaskForm_ResourceForm, AssignmentForm }
        //File menu
        public string open;
        public string appearance;

        //Project menu
        public string sort;
        public string show;
        
        //View menu
        public string table;

        //Dialog buttons
        public string cancelButtonLabel;
        //Appearance
        public string xpblue;
        public string xpsilver;
        public string xpgreen;
        public string standard;
        //Sort
        public string sortByStartDate;
        public string sortByFinishDate;
        public string sortByPriority;
        public string sortByCost;
        public string sortById;
        public string sortBy;
        public string sortByResName;
        //Filter
        public string filterByCritical;
        public string filterByMilestones;
        public string filterByAll;
        public string filterBySummary;
        public string filterByCompleted;
        public string filterBy;
        //Filter Resources
        public string filterResByAll;
        public string filterResByOverallocated;
        public string filterResByInProgress;
        //Gnatt Table Submenu
        public int typeFlag;
        public string showAllSubtasks;
        public string hideAllSubtasks;
        public string showSymbols;
        public string hideSymbols;
        public string showOutline1;
        public string showOutline2;
        public string showOutline3;
        public string showOutline4;
        public string showOutline5;
        public string showOutline6;
        public string showOutline7;
        public string showOutline8;
        public string showOutline9;
        public string filter;
        /// <summary>
        /// Created for every packet before the project file is opened, so it is set even on
        /// failure.
        /// </summary>
        public FileOpenPacket openOptions;
        /// <summary>
        /// Table names in the project's table order; stays null when no project file opens.
        /// </summary>
        public Velvario.MPPPCL.Support.Collections.ArrayList tableNames;

        public TabletSubmenuPacket(CalledFrom flag)
            : base()
        {
            Velvario.MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();

            //File menu
            open = Utils.LangValue(lang, "kFile_Open");
            appearance = Utils.LangValue(lang, "kTools_Appearance");

            //Project menu
            filter = Utils.LangValue(lang, "kProject_Filter");
            sort = Utils.LangValue(lang, "kProject_Sort");
            show = Utils.LangValue(lang, "kProject_Outline");

            //View menu
            table = Utils.LangValue(lang, "kProject_Table");

            xpblue = Utils.LangValue(lang, "kTools_Appearance_XPBlue");
            xpsilver = Utils.LangValue(lang, "kTools_Appearance_XPSilver");
            xpgreen = Utils.LangValue(lang, "kTools_Appearance_XPGreen");
            standard = Utils.LangValue(lang, "kTools_Appearance_Standard");

            sortByStartDate = Utils.LangValue(lang, "kFRMSort_ByStart");
            sortByFinishDate = Utils.LangValue(lang, "kFRMSort_ByFinish");
            sortByPriority = Utils.LangValue(lang, "kProject_Sort_Priority");
            sortByCost = Utils.LangValue(lang, "kFRMSort_ByCost");
            sortById = Utils.LangValue(lang, "kFRMSort_ByID");
            sortBy = Utils.LangValue(lang, "kFRMSort");
            sortByResName = Utils.LangValue(lang, "kFRMSort_ByName");

            filterByCritical = Utils.LangValue(lang, "kFRMFilter_Filters_Critical");
            filterByMilestones = Utils.LangValue(lang, "kFRMFilter_Filters_Milestones");
            filterByAll = Utils.LangValue(lang, "kFRMFilter_Filters_AllTasks");
            filterBySummary = Utils.LangValue(lang, "kFRMFilter_Filters_SummaryTasks");
            filterByCompleted = Utils.LangValue(lang, "kFRMFilter_Filters_CompletedTasks");
            filterBy = Utils.LangValue(lang, "kFRMMoreFilters");

            filterResByAll = Utils.LangValue(lang, "kFRMFilter_Filters_AllResources");
            filterResByInProgress = Utils.LangValue(lang, "kFRMFilter_Filters_WorkIncomplete");
            filterResByOverallocated = Utils.LangValue(lang, "kFRMFilter_Filters_OverallocatedResources");

            // Stores the enum as its number, e.g. AssignmentForm becomes 1.
            typeFlag = (int)flag;
            showSymbols = Utils.LangValue(lang, "kProject_Outline_ShowOutline");
            hideSymbols = Utils.LangValue(lang, "kProject_Outline_HideOutline");
            showAllSubtasks = Utils.LangValue(lang, "kProject_Outline_ShowAllSubtasks");
            hideAllSubtasks = Utils.LangValue(lang, "kProject_Outline_HideAllSubtasks");
            // Each outline label fills the %1 placeholder of one template with a space and the
            // level, e.g. level 3 replaces %1 with ' 3'.
            showOutline1 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 1");
            showOutline2 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 2");
            showOutline3 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 3");
            showOutline4 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 4");
            showOutline5 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 5");
            showOutline6 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 6");
            showOutline7 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 7");
            showOutline8 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 8");
            showOutline9 = Utils.LangValue(lang, "kProject_ShowOutlineLevel").Replace("%1", " 9");

            openOptions = new FileOpenPacket();

            // When the file cannot be opened the method returns here, leaving tableNames and
            // cancelButtonLabel null.
            Velvario.MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            if (mppFile == null)
            {
                return;
            }
            // Holds the project's tables, not views; each element is cast to Table below.
            Velvario.MPPPCL.Support.Collections.ArrayList views = mppFile.Tables;
            string viewName = mppFile.ActiveViewData.Name;
            // Both lists are keyed by view name through NamesComparer; only their keys are read
            // afterwards, to classify the active view.
            Velvario.MPPPCL.Support.Collections.SortedList taskPages = new Velvario.MPPPCL.Support.Collections.SortedList(new Velvario.MPPPCL.Mpp.NamesComparer());
            Velvario.MPPPCL.Support.Collections.SortedList resourcePages = new Velvario.MPPPCL.Support.Collections.SortedList(new Velvario.MPPPCL.Mpp.NamesComparer());
            // Only views marked ShowInMenu are sorted in, and any item type other than Task goes
            // to the resource set.
            foreach (Velvario.MPPPCL.Mpp.ViewData viewData in mppFile.Views.Values)
            {
                if (viewData.ShowInMenu)
                {
                    if (viewData.ItemsType == Velvario.MPPPCL.Mpp.ClassType.Task)
                    {
                        taskPages.Add(viewData.Name, viewData.ScreenType);
                    }
                    else
                    {
                        resourcePages.Add(viewData.Name, viewData.ScreenType);
                    }
                }
            }
            // True selects task tables, false selects resource tables.
            bool findTask = false;
            if (viewName != null)
            {
                if (taskPages.ContainsKey(viewName))
                {
                    findTask = true;
                }
                // Checked after the task set, so a name found in both sets counts as a resource
                // view; a null name or one in neither set also leaves findTask false.
                if (resourcePages.ContainsKey(viewName))
                {
                    findTask = false;
                }
            }
            tableNames = new Velvario.MPPPCL.Support.Collections.ArrayList();
            // Keeps menu-visible tables whose ResourceFlag matches the chosen kind, e.g. an active
            // view filed under Task yields only tables with ResourceFlag false.
            for (int i = 0; i < views.Count; i++)
            {
                Velvario.MPPPCL.Mpp.Table view = (Velvario.MPPPCL.Mpp.Table)views[i];
                if (view.ShowInMenu)
                {
                    if (!view.ResourceFlag)
                    {
                        if (findTask)
                        {
                            tableNames.Add(view.Name);
                        }
                    }
                    if (view.ResourceFlag)
                    {
                        if (!findTask)
                        {
                            tableNames.Add(view.Name);
                        }
                    }
                }
            }
            // Appended after the tables, so when present it is always the last name.
            if (MenuItemsPacket.isEnabled("kView_Table_More"))
                tableNames.Add(Utils.LangValue(lang, "kTableMore"));

            // Set last, so it stays null when the project file could not be opened.
            cancelButtonLabel = Utils.LangValue(lang, "kCancel");
        }
    }
}
