/*
 * Serves the page's AJAX web methods, which switch the active view of the project file and edit
 * that view's table columns and its Gantt or Team Planner layout. Each method loads the language,
 * reopens the file through Utils.OpenMppFile, and then reads or changes file.ActiveViewData or a
 * view looked up by name. The setters change those objects in place and return nothing.
 * SwitchUpperView does the most work: it picks a filter, rebuilds the view's sorted and filtered
 * item lists, updates session paging state and hands the view to a ViewManager initializer. The
 * column methods convert between table positions and the lists sent to the client, which leave out
 * columns whose FieldType is 65535.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;

using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web
{
    public partial class Views : System.Web.UI.Page
    {
        #region Web Methods

        /// <summary>
        /// Makes the view named viewName the active view and returns the packet that the client
        /// needs to draw it. On success the returned packet is the one built by the ViewManager
        /// initializer for the view's screen type. Any exception thrown inside the try, such as an
        /// unknown view name, a missing table or an unhandled screen type, is returned as Error and
        /// ErrorMessage on the packet created here instead.
        /// </summary>
        [WebMethod]
        public static Web.AJAX.SwitchViewPacket SwitchUpperView(string viewName)
        {
            // This packet, with the presentation fields set below, is what the method returns when
            // the try fails; on success it is replaced by the initializer's packet.
            Web.AJAX.SwitchViewPacket packet = new Web.AJAX.SwitchViewPacket();

            //PRESENTATION - Start
            string sPresId = HttpContext.Current.Session["presentationId"].ToString();
            // A non-empty presentation id in the session marks the packet as coming from a
            // presentation.
            if (!String.IsNullOrEmpty(sPresId))
            {
                packet.IsPacketFromPresentation = true;
                string sPresName = HttpContext.Current.Session["presentationName"].ToString();
                // An empty presentation name tells the client through CustomInfo that a name is
                // still needed.
                if (String.IsNullOrEmpty(sPresName))
                { packet.CustomInfo = "NeedsId"; }
            }
            //PRESENTATION - End

            try
            {

                // Opens the file
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

                /* BEGIN: ID 20100607_03*/
                // Select the ActiveViewData
                ViewData av = file.Views[viewName];
                // The lookup result becomes the active view before it is checked, so an unknown
                // name is caught by the null test below and comes back as an error packet.
                file.ActiveViewData = av;
                /* END: ID 20100607_03*/

                if (file.ActiveViewData == null)
                {
                    throw new Exception("The view name '" + viewName + "' does not exist in the file.");
                }
                //boolean highlight
                Boolean isSwitchFilter = (Boolean)HttpContext.Current.Session["isSwitchFilter"];
                // If either session key is missing, unboxing the null value throws, and the catch
                // below turns that into an error packet.
                Boolean isHighlightFilter = (Boolean)HttpContext.Current.Session["isHighlightFilter"];

                // Only filters of the view's item type are considered. With isSwitchFilter false,
                // the filter named file.DefaultFilterName is chosen; with it true, the filter
                // named av.FilterName is chosen. If several filters match, the last one in
                // file.Filters wins.
                Filter tempFilter = null;

                foreach (Filter fv in file.Filters)
                {
                    if (fv.Type == av.ItemsType)
                    {
                        if (!isSwitchFilter)
                        {
                            if (fv.Name == file.DefaultFilterName)
                            {
                                tempFilter = fv;
                            }
                        }
                        if (isSwitchFilter)
                        {
                            if (fv.Name == av.FilterName)
                            {
                                tempFilter = fv;
                            }
                        }
                    }
                    // When the view has no filter yet, a filter of the same item type with no
                    // rows is used and the view's HighlightFilter setting is copied into
                    // Highlight. Any tempFilter found below overrides this choice for every screen
                    // type except Timeline.
                    if ((av.Filter == null) && fv.Type == av.ItemsType && fv.Rows.Count == 0)
                    {
                        av.Filter = fv;
                        av.Highlight = av.HighlightFilter;
                    }
                }

                // When a filter was found, its name is also written to av.FilterName, because that
                // name is what the initializer below receives. In this case Highlight follows the
                // session flag rather than the view's own HighlightFilter setting.
                if ((tempFilter != null) && (av.ScreenType != ScreenTypes.Timeline))
                {
                    av.Filter = tempFilter;
                    av.FilterName = tempFilter.Name; //ID 20100607_01

                    if (isHighlightFilter)
                    {
                        av.Highlight = true;
                    }
                    else
                    {
                        av.Highlight = false;
                    }
                }

                // Set the max outline level to 0
                HttpContext.Current.Session["OutlineLevel"] = 0;


                // Pagination
                if ((Boolean)HttpContext.Current.Session["Pagination_Reset"] == true)
                {
                    // Pagination_Reset works as a one-shot skip. When it is true, the page goes
                    // back to 1. When it is false, the current page is kept for this switch only,
                    // and the flag is set back to true so the next switch resets again.
                    HttpContext.Current.Session["Pagination_CurrentPage"] = 1;
                }
                else
                {
                    HttpContext.Current.Session["Pagination_Reset"] = true;
                }

                // Sorts and filters
                if (av.ItemsType == ClassType.Task)
                {

                    // Tasks are pruned on this clone, not on file.AllTasks.
                    ArrayList array = (ArrayList)file.AllTasks.Clone();

                    // External task filter + VisibleId < 0
                    ArrayList externalTasksToRemove = new ArrayList();
                    // This scan runs only when at least one kind of external task is hidden. An
                    // external task is dropped if its kind is hidden. For example, with
                    // ShowExternalPredecessors true and ShowExternalSuccessors false, external
                    // successors are removed and external predecessors stay.
                    if (!(file.ProjectHeader.ShowExternalPredecessors && file.ProjectHeader.ShowExternalSuccessors))
                    {
                        foreach (MPPPCL.Mpp.Task task in array)
                        {
                            if (task.ExternalTask.Bool)
                            {
                                if ((task.ExternalPredecessor == true && !file.ProjectHeader.ShowExternalPredecessors) ||
                                    (task.ExternalSuccessor == true && !file.ProjectHeader.ShowExternalSuccessors))
                                {
                                    externalTasksToRemove.Add(task);
                                }
                            }
                        }
                    }

                    // Regardless of the header flags, external tasks with a negative VisibleID are
                    // also dropped.
                    foreach (MPPPCL.Mpp.Task task in array)
                    {
                        if (task.ExternalTask.Bool && task.VisibleID < 0)
                        {
                            externalTasksToRemove.Add(task);
                        }
                    }

                    // Removals are collected first and applied only after both scans finish, so
                    // the list is not changed while a foreach is enumerating it.
                    if (externalTasksToRemove.Count > 0)
                    {
                        foreach (MPPPCL.Mpp.Task externalTask in externalTasksToRemove)
                        {
                            array.Remove(externalTask);
                        }
                    }


                    // The task stored under unique ID 0 is removed unless the header asks for the
                    // project summary task to be shown.
                    if (!file.ProjectHeader.ShowProjectSummaryTask)
                    {
                        if (file.TasksUniqueIDs.Contains(0))
                        {
                            MPPPCL.Mpp.Task task = (MPPPCL.Mpp.Task)file.TasksUniqueIDs[0];
                            array.Remove(task);
                        }
                    }

                    // The view receives two separate copies of the pruned list. The sort is given
                    // only the view, and its result is read back from AllItemsSorted.
                    av.AllTasks = (ArrayList)array.Clone();

                    av.m_allTasksViewsSortFilter = (ArrayList)array.Clone();
                    SortFunctions taskSort = new SortFunctions(av.ItemsType, file);
                    taskSort.Sort(av);

                    array = (ArrayList)av.AllItemsSorted.Clone();

                    // With highlighting on, the filter only marks items: the full sorted list
                    // stays as both m_allTasksViewsFilter and AllItems, and each matching task
                    // gets the view name added to Highlighted. Without highlighting, the filtered
                    // list replaces m_allTasksViewsFilter and the view name is removed from those
                    // tasks. For example, with 10 sorted tasks of which 3 match, highlighting
                    // keeps 10 tasks and flags 3, while filtering keeps 3.
                    if (av.Highlight)
                    {
                        ArrayList hTasks = av.Filter.FilterList(array, av.Highlight, av.Name);

                        av.m_allTasksViewsFilter = array;

                        av.AllItems = array;

                        foreach (MPPPCL.Mpp.Task t in hTasks)
                        {
                            t.Highlighted.Add(av.Name);
                        }
                    }
                    else
                    {
                        av.m_allTasksViewsFilter = av.Filter.FilterList(array,av.Highlight,av.Name);

                        av.AllItems = array;

                        foreach (MPPPCL.Mpp.Task task in av.m_allTasksViewsFilter)
                        {
                            task.Highlighted.Remove(av.Name);
                        }
                    }
                    // The auto-filter list starts as a copy of whichever list the branch above
                    // stored.
                    av.m_allTasksViewsSortFilterAutoFilter = (ArrayList)av.m_allTasksViewsFilter.Clone();

                }
                else
                {

                    // Resource views skip the external-task and summary pruning and sort the
                    // view's items directly.
                    SortFunctions resourceSort = new SortFunctions(av.ItemsType, file);
                    resourceSort.Sort(av);

                    ArrayList array = (ArrayList)av.AllItemsSorted.Clone();

                    // The filter result goes to m_allResourcesViewsSortFilter in both branches.
                    // With highlighting on, AllResources keeps the full sorted list and matching
                    // resources get the view name added. With highlighting off, AllResources
                    // becomes the filtered list and the view name is removed from each resource in
                    // it.
                    if (av.Highlight)
                    {
                        av.m_allResourcesViewsSortFilter = av.Filter.FilterList(array, av.Highlight,av.Name);

                        ArrayList hResources = av.m_allResourcesViewsSortFilter;

                        av.AllResources = array;
                        av.AllItems = array;

                        foreach (MPPPCL.Mpp.Resource res in hResources)
                        {
                            res.Highlighted.Add(av.Name);
                        }
                    }
                    else
                    {
                        av.m_allResourcesViewsSortFilter = av.Filter.FilterList(array, av.Highlight,av.Name);
                        av.AllResources = av.m_allResourcesViewsSortFilter;
                        av.AllItems = array;

                        foreach (MPPPCL.Mpp.Resource res in av.AllResources)
                        {
                            res.Highlighted.Remove(av.Name);
                        }
                    }
                }


                // Only Gantt Chart, Task Sheet and Resource Sheet screens need av.Table. If their
                // table is gone, a localized message naming the table is thrown, with $TABLE$
                // replaced by av.TableName.
                bool bShowTable =
                    av.ScreenType == ScreenTypes.GanttChart ||
                    av.ScreenType == ScreenTypes.TaskSheet ||
                    av.ScreenType == ScreenTypes.ResourceSheet;

                if (bShowTable && av.Table == null)
                {
                    throw new Exception(file.Lang.ValueForKeyJS("kTable_Deleted").Replace("$TABLE$", av.TableName));
                }

                if (av.ItemsType == ClassType.Resource)
                {
                    // Resource data is reprocessed after filtering and before a resource view is
                    // initialized.
                    file.reprocessResourceData();
                }

                // Get the infomation of the new view
                switch (av.ScreenType)
                {
                    // Task Form, Task Details and Resource Planning all share InitializeTaskForm,
                    // and Resource Form and Resource Details share InitializeResourceForms. Any
                    // other screen type throws and comes back as an error packet.
                    case ScreenTypes.TaskSheet:
                        packet = View.ViewManager.InitializeTaskSheet(file, av, av.FilterName);
                        break;
                    case ScreenTypes.GanttChart:
                        packet = View.ViewManager.InitializeGanttChart(file, av, av.FilterName);
                        break;
                    case ScreenTypes.ResourceSheet:
                        packet = View.ViewManager.InitializeResourceSheet(file, av, av.FilterName);
                        break;
                    case ScreenTypes.NetworkDiagram:
                        packet = View.ViewManager.InitializeNetworkDiagram(file, av, av.FilterName);
                        break;
                    case ScreenTypes.ResourceGraph:
                        packet = View.ViewManager.InitializeResourceGraph(file, av, av.FilterName);
                        break;
                    case ScreenTypes.ResourceUsage:
                        packet = View.ViewManager.InitializeResourceUsage(file, av, av.FilterName);
                        break;
                    case ScreenTypes.TaskUsage:
                        packet = View.ViewManager.InitializeTaskUsage(file, av, av.FilterName);
                        break;
                    case ScreenTypes.TeamPlanner:
                        packet = View.ViewManager.InitializeTeamPlanner(file, av, av.FilterName);
                        break;
                    case ScreenTypes.Timeline:
                        packet = View.ViewManager.InitializeTimeline(file, av, av.FilterName);
                        break;
                    case ScreenTypes.CalendarView:
                        packet = View.ViewManager.InitializeCalendar(file, av, av.FilterName);
                        break;
                    case ScreenTypes.TaskForm:
                        packet = View.ViewManager.InitializeTaskForm(file, av, av.FilterName);
                        break;
                    case ScreenTypes.TaskDetails:
                        packet = View.ViewManager.InitializeTaskForm(file, av, av.FilterName);
                        break;
                    case ScreenTypes.ResourcePlanning:
                        packet = View.ViewManager.InitializeTaskForm(file, av, av.FilterName);
                        break;
                    case ScreenTypes.ResourceForm:
                        packet = View.ViewManager.InitializeResourceForms(file, av, av.FilterName);
                        break;
                    case ScreenTypes.ResourceDetails:
                        packet = View.ViewManager.InitializeResourceForms(file, av, av.FilterName);
                        break;
                    default:
                        throw new Exception("View not implemented yet.");
                }



                //PRESENTATION - Start
                packet.mppID = file.ID.ToString();
                //PRESENTATION - End


            }
            catch (Exception e)
            {
                // Only the exception message reaches the client; the packet carries no other view
                // data.
                packet.Error = true;
                packet.ErrorMessage = e.Message;
            }

            return packet;
        }

        /// <summary>
        /// Returns the localized labels for the "more views" dialog together with every view name
        /// in file.Views, sorted by NamesComparer. Any exception is reported in the packet.
        /// </summary>
        [WebMethod]
        public static Web.AJAX.MoreViewsPacket MoreViewNames()
        {
            Web.AJAX.MoreViewsPacket packet = new Web.AJAX.MoreViewsPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

                packet.title = Utils.LangValue(lang, "kView_MoreViews");
                packet.applyString = Utils.LangValue(lang, "kApply");
                packet.closeString = Utils.LangValue(lang, "kCancel");
                packet.viewString = Utils.LangValue(lang, "kView");

                // The array is sized from Keys.Count and filled in enumeration order, with i as
                // the next free slot.
                string[] viewNames = new string[file.Views.Keys.Count];
                int i = 0;

                foreach (string name in file.Views.Keys)
                {
                    viewNames[i] = name;
                    i++;
                }

                Array.Sort(viewNames, new NamesComparer());

                packet.viewNames = viewNames;

            }
            catch (Exception e)
            {
                packet.Error = true;
                packet.ErrorMessage = e.Message;
            }
            return packet;
        }
        
        /// <summary>
        /// Returns the localized name of the form view that matches the active view: the resource
        /// form for resource views and the task form for every other item type. There is no try
        /// here, so exceptions reach the caller.
        /// </summary>
        [WebMethod]
        public static string GetLowerViewName()
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            ViewData av = file.ActiveViewData;
            ClassType itemsType = av.ItemsType;
            if (itemsType == ClassType.Resource)
            {
                return lang.ValueForKey("kView_Resource_Form");
            }
            else
            {
                return lang.ValueForKey("kView_Task_Form");
            }
        }

        /// <summary>
        /// Returns the localized Gantt Chart name. The layout methods below use the same key to
        /// find the Gantt view in file.Views.
        /// </summary>
        [WebMethod]
        public static string GetGanttName()
        {
            Lang lang = Utils.LoadLanguage();
            return Utils.LangValue(lang, "kView_Gantt_Chart");
        }

        /// <summary>
        /// Lists the titles of the active table's columns that the user may hide. Columns with
        /// FieldType 65535 are left out, and so is the first remaining column. For example, table
        /// columns [65535, A, B, C] produce the list [B, C], and HideColumnAtIndex maps positions
        /// in that list back to the table.
        /// </summary>
        [WebMethod]
        public static Web.AJAX.HideColumnPacket HideColumnModel()
        {
            // Prepares packet to be fill with data and sent
            Web.AJAX.HideColumnPacket packet = new Web.AJAX.HideColumnPacket();

            Lang lang = Utils.LoadLanguage();

            // Set the packet values
            packet.titleLabel = Utils.LangValue(lang, "kFRMInsertColumn_HideColumn");
            packet.actionButtonLabel = Utils.LangValue(lang, "kOK");
            packet.cancelButtonLabel = Utils.LangValue(lang, "kCancel");

            // Open the mpp file to read the columns
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            ViewData av = file.ActiveViewData;
            ClassType itemsType = av.ItemsType;

            // Get the columns names
            string column = "";
            // Skip the first column, because it's always the row-header
            bool firstColumn = true;
            foreach (Column c in av.Table.Columns)
            {
                // Skip the first column, because it's always the title-column
                if (c.FieldType != 65535)
                {
                    if (firstColumn)
                    {
                        firstColumn = false;
                    }
                    else
                    {

                        // A column's own Title wins. Otherwise the custom or built-in name is
                        // looked up by FieldType in ColumnsTask or ColumnsResource, depending on
                        // the view's item type.
                        if (c.Title != null && c.Title != String.Empty)
                        {
                            //Check if there is a title - Users can specify a title for each column
                            column = c.Title;
                        }
                        else if (itemsType == ClassType.Task)
                        {
                            //Check if the column title is customized or not - Users can change column titles in Project
                            ColumnTitle ct = (ColumnTitle)file.ColumnsTask[c.FieldType];

                            if (ct.HasCustom)
                            {
                                column = ct.CustomName;
                            }
                            else
                            {
                                column = ct.Name;
                            }

                        }
                        else
                        {
                            ColumnTitle ct = (ColumnTitle)file.ColumnsResource[c.FieldType];
                            if (ct.HasCustom)
                            {
                                column = ct.CustomName;
                            }
                            else
                            {
                                column = ct.Name;
                            }
                        }
                        packet.columns.Add(column);
                    }
                }
            }

            return packet;
        }

        /// <summary>
        /// Removes the table column shown at columnIndex in the HideColumnModel list. The table
        /// position adds 1 when column 0 has FieldType 65535, plus 1 for the first visible column
        /// that the list leaves out. For example, with [65535, A, B, C] and columnIndex 0, the
        /// position is 1 + 0 + 1 = 2, which removes B, the first entry of [B, C].
        /// </summary>
        [WebMethod]
        public static void HideColumnAtIndex(int columnIndex)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            // The mpp file to read the columns
            ViewData av = file.ActiveViewData;

            int firstIndex = (((Column)av.Table.Columns[0]).FieldType == 65535) ? 1 : 0;

            // Remove the column from the current view
            av.Table.Columns.RemoveAt(firstIndex + columnIndex + 1);
        }

        /// <summary>
        /// Builds the column definition dialog. A negative columnIndex means a new column is being
        /// inserted; otherwise columnIndex is the table position of the column being edited.
        /// afterIndex is a table position, and it is used only when it is greater than 0.
        /// Exceptions inside the try are reported in the packet.
        /// </summary>
        [WebMethod]
        public static Web.AJAX.InsertColumnPacket InsertColumnModel(int columnIndex, int afterIndex)
        {
            // Prepares packet to be fill with data and sent
            Web.AJAX.InsertColumnPacket packet = new Web.AJAX.InsertColumnPacket();

            Lang lang = Utils.LoadLanguage();

            // Set packet info
            packet.titleLabel = Utils.LangValue(lang, "kFRMInsertColumn_InsertColumn");
            packet.actionButtonLabel = Utils.LangValue(lang, "kOK");
            packet.cancelButtonLabel = Utils.LangValue(lang, "kCancel");
            packet.insertAfterLabel = Utils.LangValue(lang, "kColumnDef_InsertAfter");
            packet.moveAfterLabel = Utils.LangValue(lang, "kColumnDef_MoveAfter");
            packet.fieldNameLabel = Utils.LangValue(lang, "kFRMInsertColumn_FieldName");
            packet.columnTitleLabel = Utils.LangValue(lang, "kFRMInsertColumn_Title");
            packet.alignTitleLabel = Utils.LangValue(lang, "kFRMInsertColumn_AlignTitle");
            packet.alignDataLabel = Utils.LangValue(lang, "kFRMInsertColumn_AlignData");
            packet.widthLabel = Utils.LangValue(lang, "kFRMInsertColumn_Width");
            packet.wrappingCheckBoxLabel = Utils.LangValue(lang, "kFRMInsertColumn_Wrapping");
            packet.columnDefinition = Utils.LangValue(lang, "kFRMInsertColumn");

            // Open the mpp file to read the columns
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            ViewData av = file.ActiveViewData;
            ClassType itemsType = av.ItemsType;

            // A negative column index means a new column is inserted
            bool insertMode = false;
            Column currentColumn = null;

            try
            {
                if (columnIndex < 0)
                {
                    insertMode = true;
                }
                if (!insertMode)
                {
                    currentColumn = (Column)av.Table.Columns[columnIndex];
                }

                // Only the TASK_COLUMNS and RESOURCE_COLUMNS counts are used here; they bound the
                // field ids that are tried.
                ColumnTitles titles = new ColumnTitles(lang);

                // Create a list of all Column names that can be used (ResourceConstants or TaskConstants depending on the type of the current view)
                if (itemsType == ClassType.Task)
                {
                    // Each field id below the count that exists in the file is added as display
                    // name mapped to id. A field with a custom name gets two entries, "Custom (
                    // Name )" mapped to the id and "Name ( Custom )" mapped to id + 10000. For
                    // example, field 5 yields the values 5 and 10005, and InsertColumn subtracts
                    // 10000 so both entries mean field 5.
                    for (int val = 0; val < titles.TASK_COLUMNS.Count; val++)
                    {
                        if (file.ColumnsTask.ContainsKey(val))
                        {
                            ColumnTitle n = (ColumnTitle)file.ColumnsTask[val];

                            // Handle custom names
                            if (n.HasCustom)
                            {
                                packet.columnNames.Add(n.CustomName + " ( " + n.Name + " )", val);
                                packet.columnNames.Add(n.Name + " ( " + n.CustomName + " )", val + 10000);
                            }
                            else
                            {
                                packet.columnNames.Add(n.Name, val);
                            }
                        }
                    }
                }
                else
                {
                    for (int val = 0; val < titles.RESOURCE_COLUMNS.Count; val++)
                    {
                        if (file.ColumnsResource.ContainsKey(val))
                        {
                            ColumnTitle n = (ColumnTitle)file.ColumnsResource[val];

                            // Handle custom names
                            if (n.HasCustom)
                            {
                                packet.columnNames.Add(n.CustomName + " ( " + n.Name + " )", val);
                                packet.columnNames.Add(n.Name + " ( " + n.CustomName + " )", val + 10000);
                            }
                            else
                            {
                                packet.columnNames.Add(n.Name, val);
                            }
                        }
                    }
                }

                // The default selection is the first entry whose value is 23 for task views or 0
                // for resource views. In edit mode it is replaced further below.
                int index = (int)packet.columnNames.IndexOfValue(itemsType == ClassType.Task ? 23 : 0);
                packet.selectedColumnName = (string)packet.columnNames.GetKey(index);

                // afterIndex 0 or below leaves afterColumn null, so in insert mode
                // selectedAfterIndex then stays 0.
                Column afterColumn = null;
                if (afterIndex > 0)
                {
                    afterColumn = (Column)av.Table.Columns[afterIndex];
                }

                //news cols after
                string column = "";
                int selectedAfterIndex = 0, visibleColumnIndex = 0;
                // Unlike HideColumnModel, this list includes the first non-65535 column, and in
                // edit mode it leaves out only the column being edited. For example, with [65535,
                // A, B, C], editing B gives [A, C] with A selected, while inserting with
                // afterIndex 2 gives [A, B, C] with index 1 (B) selected.
                foreach (Column c in av.Table.Columns)
                {
                    // Skip the first column, because it's always the title-column
                    if (c.FieldType != 65535)
                    {
                        // Skip the column which we're currently editing (insertMode == false)
                        if (!insertMode && c == currentColumn)
                        {
                            // The selection is the listed column just before the edited one. If
                            // the edited column is the first one listed, this gives -1.
                            selectedAfterIndex = visibleColumnIndex - 1;
                        }
                        else
                        {
                            // Search the after index
                            if (insertMode && c == afterColumn)
                            {
                                selectedAfterIndex = visibleColumnIndex;
                            }

                            visibleColumnIndex++;
                            if (c.Title != null && c.Title != String.Empty)
                            {
                                column = c.Title;
                            }
                            else if (itemsType == ClassType.Task)
                            {
                                ColumnTitle ct = (ColumnTitle)file.ColumnsTask[c.FieldType];

                                if (ct.HasCustom)
                                {
                                    column = ct.CustomName;
                                }
                                else
                                {
                                    column = ct.Name;
                                }

                            }
                            else
                            {
                                ColumnTitle ct = (ColumnTitle)file.ColumnsResource[c.FieldType];

                                if (ct.HasCustom)
                                {
                                    column = ct.CustomName;
                                }
                                else
                                {
                                    column = ct.Name;
                                }
                            }
                            packet.afterColumns.Add(column);
                        }
                    }
                }
                packet.selectedAfterColumn = selectedAfterIndex;

                // Set the Align combobox items
                packet.titleAligns.Add(Utils.LangValue(lang, "kFRMInsertColumn_Align_Left"));
                packet.titleAligns.Add(Utils.LangValue(lang, "kFRMInsertColumn_Align_Center"));
                packet.titleAligns.Add(Utils.LangValue(lang, "kFRMInsertColumn_Align_Right"));
                packet.dataAligns.Add(Utils.LangValue(lang, "kFRMInsertColumn_Align_Left"));
                packet.dataAligns.Add(Utils.LangValue(lang, "kFRMInsertColumn_Align_Center"));
                packet.dataAligns.Add(Utils.LangValue(lang, "kFRMInsertColumn_Align_Right"));

                // New columns default to the second title alignment and the third data alignment
                // in the three-entry Left, Center, Right lists.
                if (insertMode == true)
                {
                    packet.insertMode = true;
                    packet.selectedTitleAlign = 1;
                    packet.selectedDataAlign = 2;
                }
                else
                { // Update column
                    packet.insertMode = false;
                    // Column alignments are stored one-based and the combo lists are zero-based,
                    // which is why 1 is subtracted here and InsertColumn adds 1 back.
                    packet.selectedTitleAlign = currentColumn.AlignTitle - 1;
                    packet.selectedDataAlign = currentColumn.AlignData - 1;
                    packet.titleTextBoxText = currentColumn.Title;
                    packet.widthTextBoxText = currentColumn.Width.ToString();
                    packet.wrappingCheckBoxChecked = currentColumn.TextWrapping;

                    // The edited column's field is selected by its plain FieldType value, so for
                    // custom-named fields the entry without the 10000 offset is chosen.
                    packet.selectedColumnName = (string)packet.columnNames.GetKey(packet.columnNames.IndexOfValue(currentColumn.FieldType));
                }
            } catch (Exception e) {
                packet.Error = true;
                packet.ErrorMessage = e.Message;
            }


            return packet;
        }

        /// <summary>
        /// Applies the column dialog. columnIndex here is a field id taken from the
        /// InsertColumnModel name list, not a table position. afertColumnIndex is a position in
        /// that model's after-column list.
        /// </summary>
        [WebMethod]
        public static void InsertColumn(bool insertMode, int columnIndex, int afertColumnIndex, int titleAlign, int dataAlign, string columnTitle, string columnWidth, bool wrapping)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            // The mpp file to read the columns
            ViewData av = file.ActiveViewData;

            // Create the new column
            Column newColumn = new Column(av.Table);

            newColumn.AlignTitle = titleAlign + 1;
            newColumn.AlignData = dataAlign + 1;
            newColumn.Title = columnTitle;
            // Values of 10000 and above come from the second entry of a custom-named field and map
            // back to the same field id.
            newColumn.FieldType = (columnIndex >= 10000) ? (columnIndex - 10000) : columnIndex;

            // CHECK FOR VALID NUMBERS
            int width;
            try
            {
                // A width that cannot be parsed counts as 0, and any width below 1 becomes 10. So
                // "abc" and "0" both give 10, and "120" gives 120.
                width = Int32.Parse(columnWidth);
            }
            catch (Exception e)
            {
                width = 0;
            }

            if (width < 1) { newColumn.Width = 10; }
            else { newColumn.Width = width; }

            newColumn.TextWrapping = wrapping;

            // The after-column list starts at the first non-65535 column, so its index converts to
            // the table position just after the chosen column. For example, with [65535, A, B, C]
            // and after index 1 (B), the result is 1 + 1 + 1 = 3, so the new column goes in before
            // C.
            int firstIndex = (((Column)av.Table.Columns[0]).FieldType == 65535) ? 1 : 0;
            int afterIdx = firstIndex + afertColumnIndex + 1;

            if (insertMode == true)
            {
                av.Table.Columns.Insert(afterIdx, newColumn);
            }
            else
            { // Update column
                // The column replaced is the first one whose FieldType matches the new column's,
                // and afterIdx is computed before the removal. For example, editing B in [65535,
                // A, B, C] gives after index 0 (A) and afterIdx 2; removing B leaves [65535, A,
                // C], and the insert at 2 puts the new B back between A and C.
                for (int i = 0; i < av.Table.Columns.Count; i++)
                {
                    if (((Column)av.Table.Columns[i]).FieldType == newColumn.FieldType)
                    {
                        av.Table.Columns.RemoveAt(i);
                        break;
                    }
                }
                av.Table.Columns.Insert(afterIdx, newColumn);
            }
        }

        /// <summary>
        /// Builds the layout dialog. For a Gantt Chart the active view is used. For a Team Planner
        /// the method returns early with only the two checkbox states. Any other screen type reads
        /// the view named by the localized Gantt Chart key.
        /// </summary>
        [WebMethod]
        public static Web.AJAX.LayoutPacket LayoutModel()
        {
            // Prepares packet to be fill with data and sent
            Web.AJAX.LayoutPacket packet = new Web.AJAX.LayoutPacket();

            Lang lang = Utils.LoadLanguage();

            // Set the packet values
            packet.titleLabel = Utils.LangValue(lang, "kFRMLayout");
            packet.actionButtonLabel = Utils.LangValue(lang, "kOK");
            packet.cancelButtonLabel = Utils.LangValue(lang, "kCancel");
            packet.linksLabel = Utils.LangValue(lang, "kFRMLayout_Links");
            packet.barsLabel = Utils.LangValue(lang, "kFRMLayout_Bars");
            packet.dateFormatLabel = Utils.LangValue(lang, "kFRMLayout_DateFormat");
            packet.barHeightLabel = Utils.LangValue(lang, "kFRMLayout_BarHeight");
            packet.allwaysRollupLabel = Utils.LangValue(lang, "kFRMLayout_AllwaysRollup");
            packet.hideRollupLabel = Utils.LangValue(lang, "kFRMLayout_HideRollup");
            packet.roundBarsLabel = Utils.LangValue(lang, "kFRMLayout_RoundBars");
            packet.showSplitsLabel = Utils.LangValue(lang, "kFRMLayout_ShowSplits");

            packet.showUnassigned = Utils.LangValue(lang, "KTeamPlanner_ShowUnassigned");
            packet.showUnscheduled = Utils.LangValue(lang, "KTeamPlanner_ShowUnscheduled");


            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            ViewData av;
            switch (file.ActiveViewData.ScreenType)
            {
                case (ScreenTypes.GanttChart):
                    av = file.ActiveViewData;
                    break;
                case (ScreenTypes.TeamPlanner):
                    av = file.ActiveViewData;
                    // The checkboxes show the inverse of the stored Hide flags.
                    packet.showUnassignedCheckBoxChecked = !av.TPLayout.HideUnassigned;
                    packet.showUnscheduledCheckBoxChecked = !av.TPLayout.HideUnscheduled;
                    return packet;
                default:
                    // If this lookup returns null, the first GLayout read below throws inside the
                    // try, and the failure is reported in the packet.
                    av = file.Views[Utils.LangValue(lang, "kView_Gantt_Chart")];
                    break;
            }

            try
            {
                // General Layout
                packet.selectedLinkType = (int)av.GLayout.LinkType;

                // View Date
                int dateIdx = 0;
                int currentDateFormat = av.GLayout.DateFormatType;

                // Date formats are offered in OrderList order, and the selection is the position
                // of the format equal to the current DateFormatType. If none matches,
                // selectedDateFormat keeps the packet's default. SetLayoutParameters turns the
                // chosen position back into an id with GetID.
                foreach (int formatNumber in file.OptionsViewDate.OrderList.Values)
                {
                    packet.dateFormats.Add(file.OptionsViewDate.GetDate(file.OptionsViewDate.DateTemplate, formatNumber, file));

                    if (formatNumber == currentDateFormat) { packet.selectedDateFormat = dateIdx; }

                    dateIdx++;
                }

                int i;
                // Bar Height
                for (i = 0; i < ViewData.BarHeightList.GetLength(0); i++)
                {
                    // Bar heights come from the static ViewData.BarHeightList, and the selected
                    // index is the entry equal to the current BarHeight.
                    packet.barHeights.Add(ViewData.BarHeightList[i].ToString());
                    if (ViewData.BarHeightList[i] == av.GLayout.BarHeight) { packet.selectedBarHeight = i; }
                }

                // Rollup
                packet.allwaysRollupCheckBoxChecked = av.GLayout.AllwaysRollup;

                // Hide Rollup
                packet.hideRollupCheckBoxChecked = av.GLayout.HideRollup;

                // Round Bars
                packet.roundBarsCheckBoxChecked = av.GLayout.RoundBars;

                // Show Splits
                packet.showSplitsCheckBoxChecked = av.GLayout.ShowSplit;

            }
            catch (Exception e)
            {
                packet.Error = true;
                packet.ErrorMessage = e.Message;
            }

            return packet;
        }

        /// <summary>
        /// Writes the layout dialog values to the active view when it is a Gantt Chart, and
        /// otherwise to the view named by the localized Gantt Chart key. Team Planner views get no
        /// special handling here.
        /// </summary>
        [WebMethod]
        public static void SetLayoutParameters(int linkType, int dateFormat, int barHeight, bool allwaysRollup, bool hideRollup, bool roundBars, bool showSplits)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            ViewData av;
            if (file.ActiveViewData.ScreenType == ScreenTypes.GanttChart) { av = file.ActiveViewData; }
            else { av = file.Views[Utils.LangValue(lang, "kView_Gantt_Chart")]; }

            av.GLayout.LinkType = (LinkTypeEnum)linkType;
            av.GLayout.DateFormatType = file.OptionsViewDate.GetID(dateFormat);
            av.GLayout.BarHeight = barHeight;
            av.GLayout.AllwaysRollup = allwaysRollup;
            av.GLayout.HideRollup = hideRollup;
            av.GLayout.RoundBars = roundBars;
            av.GLayout.ShowSplit = showSplits;
        }

        /// <summary>
        /// Applies the Team Planner layout dialog to the active view, and does nothing for any
        /// other screen type. The unscheduled-tasks column changes only when the requested state
        /// differs from the stored one, which is the case when HideUnscheduled equals
        /// showUnscheduledTasks. For example, with HideUnscheduled true and showUnscheduledTasks
        /// true, a third column is added when the table has exactly two columns; with both false,
        /// the column at position 2 is removed.
        /// </summary>
        [WebMethod]
        public static void SetLayoutParametersTeamPlanner(bool showUnassignedTasks, bool showUnscheduledTasks)
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile file = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            ViewData av = file.ActiveViewData;

            if (av.ScreenType != ScreenTypes.TeamPlanner)
            { return; }

            av.TPLayout.HideUnassigned = !showUnassignedTasks;
            if (av.TPLayout.HideUnscheduled == showUnscheduledTasks)
            {
                if (av.TPLayout.HideUnscheduled)
                {
                    if (av.Table.Columns.Count == 2)
                    {
                        // The column title comes from the language dictionary entry for
                        // unscheduled tasks.
                        av.Table.Columns.Add(new Column(av.Table, 144, 36, 1, 1, lang.HPVDictionary["kTeamPlanner_UnscheduledTasks"].ToString(), true));
                    }
                }
                else
                {
                    if (av.Table.Columns.Count > 2)
                    {
                        av.Table.Columns.RemoveAt(2);
                    }
                }
                av.TPLayout.HideUnscheduled = !showUnscheduledTasks;
            }
        }

        /// <summary>
        /// Returns a packet with its default values, without opening the file.
        /// </summary>
        [WebMethod]
		public static Web.AJAX.FileOpenPacket GetOpenOptions()
        {
            Web.AJAX.FileOpenPacket packet = new Web.AJAX.FileOpenPacket();
            return packet;
        }

        /// <summary>
        /// Forwards to TViews.OptionsModel, which builds the options packet.
        /// </summary>
        [WebMethod]
        public static Web.AJAX.InitOptionsPacket OptionsModel()
        {
            return TViews.OptionsModel();
        }

        /// <summary>
        /// Forwards the project server address to TViews.TestConnection and returns its string
        /// result unchanged.
        /// </summary>
        [WebMethod]
        public static string TestConnection(string projectServerUrl)
        {
            return TViews.TestConnection(projectServerUrl);
        }
        #endregion
    }
}
