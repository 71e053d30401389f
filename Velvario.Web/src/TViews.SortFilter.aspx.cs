/*
 * Page methods behind the sort, filter and outline dialogs, each changing one named view (or the
 * active view) of the project file that Utils.OpenMppFile returns. Every web method loads the
 * language, opens the file, edits that view's sort criteria, filter, highlight or task collapse
 * state, and returns a packet; any exception becomes Error plus ErrorMessage in the packet instead
 * of propagating. InitSortDialog builds option HTML whose texts SortByOptions later matches back
 * to column indexes, with 65535 meaning no criterion. Interactive filters take two calls:
 * FilterAndHighlight returns one prompt per interactive cell, then ApplyInteractiveFilterValues
 * parses the answers in that same order. Session keys isSwitchFilter, isHighlightFilter and
 * OutlineLevel are left for other code to read.
 */
using System;
using System.Collections.Generic;
using System.Web;
using EltaVo;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Print;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.UI;
using Velvario.Web.AJAX;

namespace Velvario.Web
{
    public partial class TViews : System.Web.UI.Page
    {

        /// <summary>
        /// Builds the localized sort dialog for one view: labels, the three current criteria with
        /// their directions, and one HTML option string listing every sortable field.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static InitSortDialogPacket InitSortDialog( string viewName )
        {
            // Errors are reported through this packet's Error and ErrorMessage, so the client
            // always gets a packet back.
            InitSortDialogPacket returnPacket = new InitSortDialogPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile( string.Empty, string.Empty, lang );
                ViewData mViewData = mpp.Views[viewName];

                ColumnTitles columns = new ColumnTitles( lang );
                SortedList availableFields = new SortedList();
                ArrayList columnsList = new ArrayList();
                System.Text.StringBuilder sortCriteria = new System.Text.StringBuilder();

                returnPacket.Title = Utils.LangValue( lang, "kProject_Sort" );
                returnPacket.Ascending = Utils.LangValue( lang, "kFRMSort_Asc" );
                returnPacket.Cancel = Utils.LangValue( lang, "kCancel" );
                returnPacket.Descending = Utils.LangValue( lang, "kFRMSort_Desc" );
                returnPacket.KeepOutline = Utils.LangValue( lang, "kFRMSort_KeepOutlineStructure" );
                returnPacket.PreserveNumbering = Utils.LangValue( lang, "kFRMSort_PermanentlyRenumberTasks" );
                returnPacket.Reset = Utils.LangValue( lang, "kFRMSort_Reset" );
                returnPacket.SortBy = Utils.LangValue( lang, "kFRMSort_SortBy" );
                returnPacket.ThenBy = Utils.LangValue( lang, "kFRMSort_ThenBy" );
                // Reports whether the view's sort keeps the outline structure, so the dialog can
                // show the check box's state.
                returnPacket.HasKeepOutline = mViewData.Sort.KeepOutlineStructure;

                // The blank first option lets the user pick no criterion; SortByOptions turns an
                // empty criterion string into 65535.
                sortCriteria.Append( "<option value=''> </option>" );

                // Only task and resource views fill the list; any other item type gets just the
                // blank option and no selected values.
                if (mViewData.ItemsType == ClassType.Task)
                {
                    // ArrayList.Clone gives a new list of the field names, and its order sets the
                    // order of the options.
                    columnsList = ( ArrayList )mpp.TaskFields.Clone();

                    // 65535 marks an unused criterion; any other value indexes the task column
                    // tables.
                    if (mViewData.Sort_Criteria_1 != 65535)
                    {
                        // A criterion is shown only when its column has a key entry; the direction
                        // is copied even when it has none.
                        if (ColumnTitles.TASK_COLUMNS_KEYS[mViewData.Sort_Criteria_1] != null)
                        {
                            returnPacket.SelectedValue1 = columns.TASK_COLUMNS[mViewData.Sort_Criteria_1];
                        }

                        returnPacket.Ascending1 = mViewData.Sort_Criteria_1_Ascending;
                    }

                    if (mViewData.Sort_Criteria_2 != 65535)
                    {
                        if (ColumnTitles.TASK_COLUMNS_KEYS[mViewData.Sort_Criteria_2] != null)
                        {
                            returnPacket.SelectedValue2 = columns.TASK_COLUMNS[mViewData.Sort_Criteria_2];
                        }

                        returnPacket.Ascending2 = mViewData.Sort_Criteria_2_Ascending;
                    }

                    if (mViewData.Sort_Criteria_3 != 65535)
                    {
                        if (ColumnTitles.TASK_COLUMNS_KEYS[mViewData.Sort_Criteria_3] != null)
                        {
                            returnPacket.SelectedValue3 = columns.TASK_COLUMNS[mViewData.Sort_Criteria_3];
                        }

                        returnPacket.Ascending3 = mViewData.Sort_Criteria_3_Ascending;
                    }

                    // Collects every task custom field that has a name, keyed by its column title,
                    // so its option can read "Title (Name)".
                    foreach (int key in mpp.Task_Custom_Fields.Keys)
                    {
                        string customFieldName = ( ( CustomField )mpp.Task_Custom_Fields[key] ).Name;

                        // An empty name means the field was never renamed, and it keeps its plain
                        // column title in the list.
                        if (customFieldName != string.Empty && ColumnTitles.TASK_COLUMNS_KEYS[key] != null)
                        {
                            string keyName = columns.TASK_COLUMNS[key];
                            string sortByValue = keyName + " (" + customFieldName + ")";
                            // SortedList.Add throws on a duplicate key, and that exception would
                            // end up in the packet's error.
                            availableFields.Add( keyName, sortByValue );
                        }
                    }
                }

                // In the resource branch the Ascending flags are copied into the packet the same
                // way as for tasks.
                if (mViewData.ItemsType == ClassType.Resource)
                {
                    // The resource branch mirrors the task branch, using the resource field list
                    // and the resource column tables.
                    columnsList = ( ArrayList )mpp.ResourceFields.Clone();

                    if (mViewData.Sort_Criteria_1 != 65535)
                    {
                        if (ColumnTitles.RESOURCE_COLUMNS_KEYS[mViewData.Sort_Criteria_1] != null)
                        {
                            returnPacket.SelectedValue1 = columns.RESOURCE_COLUMNS[mViewData.Sort_Criteria_1];
                        }

                        returnPacket.Ascending1 = mViewData.Sort_Criteria_1_Ascending;
                    }

                    if (mViewData.Sort_Criteria_2 != 65535)
                    {
                        if (ColumnTitles.RESOURCE_COLUMNS_KEYS[mViewData.Sort_Criteria_2] != null)
                        {
                            returnPacket.SelectedValue2 = columns.RESOURCE_COLUMNS[mViewData.Sort_Criteria_2];
                        }

                        returnPacket.Ascending2 = mViewData.Sort_Criteria_2_Ascending;
                    }

                    if (mViewData.Sort_Criteria_3 != 65535)
                    {
                        if (ColumnTitles.RESOURCE_COLUMNS_KEYS[mViewData.Sort_Criteria_3] != null)
                        {
                            returnPacket.SelectedValue3 = columns.RESOURCE_COLUMNS[mViewData.Sort_Criteria_3];
                        }

                        returnPacket.Ascending3 = mViewData.Sort_Criteria_3_Ascending;
                    }

                    // Renamed resource custom fields get the same "Title (Name)" labels as task
                    // custom fields.
                    foreach (int Key in mpp.Resource_Custom_Fields.Keys)
                    {
                        string customFieldName = ( ( CustomField )mpp.Resource_Custom_Fields[Key] ).Name;

                        if (customFieldName != string.Empty && ColumnTitles.RESOURCE_COLUMNS_KEYS[Key] != null)
                        {
                            string keyName = columns.RESOURCE_COLUMNS[Key];
                            string sortByValue = keyName + " (" + customFieldName + ")";
                            availableFields.Add( keyName, sortByValue );
                        }
                    }
                }

                // Each field becomes one option whose value and text match; a renamed custom field
                // uses its combined label. For example, column A with custom name B yields value
                // and text "A (B)".
                foreach (string fieldName in columnsList)
                {
                    if (availableFields.ContainsKey( fieldName ))
                    {
                        sortCriteria.Append( "<option value='" );
                        // The value is attribute-encoded and the text HTML-encoded, so names
                        // holding quotes or angle brackets cannot break the markup.
                        sortCriteria.Append( HttpUtility.HtmlAttributeEncode( availableFields[fieldName].ToString() ) );
                        sortCriteria.Append( "'>" );
                        sortCriteria.Append( HttpUtility.HtmlEncode( availableFields[fieldName].ToString() ) );
                        sortCriteria.Append( @"</option>" );
                    }
                    else
                    {
                        sortCriteria.Append( "<option value='" );
                        sortCriteria.Append( HttpUtility.HtmlAttributeEncode( fieldName ) );
                        sortCriteria.Append( "'>" );
                        sortCriteria.Append( HttpUtility.HtmlEncode( fieldName ) );
                        sortCriteria.Append( @"</option>" );
                    }
                }

                // The client inserts this string as the option list for each of the three
                // criteria.
                returnPacket.ListBoxAsString = sortCriteria.ToString();
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }
            return returnPacket;
        }

        /// <summary>
        /// Quick sort from a fixed menu: maps menu index sortBy (0 to 7) to a fixed column index
        /// for criterion 1 and sorts ascending; criteria 2 and 3 are left as they were.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SuccessPacket SortByField( int sortBy, string viewName )
        {
            SuccessPacket returnPacket = new SuccessPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile( string.Empty, string.Empty, lang );
                ViewData mViewData = mpp.Views[viewName];

                // Each case writes a fixed column index; what each index names depends on the
                // column tables, not on this method.
                switch (sortBy)
                {
                    case 0:
                        mViewData.Sort_Criteria_1 = 35;
                        break;
                    case 1:
                        mViewData.Sort_Criteria_1 = 36;
                        break;
                    case 2:
                        mViewData.Sort_Criteria_1 = 25;
                        break;
                    case 3:
                        mViewData.Sort_Criteria_1 = 5;
                        break;
                    case 4:
                        mViewData.Sort_Criteria_1 = 23;
                        break;
                    case 5:
                        mViewData.Sort_Criteria_1 = 1;
                        break;
                    case 6:
                        mViewData.Sort_Criteria_1 = 12;
                        break;
                    case 7:
                        mViewData.Sort_Criteria_1 = 0;
                        break;
                    // Any index outside 0 to 7 throws, so the catch below returns an error packet
                    // and the view is not changed.
                    default:
                        throw new Exception( "Sort criteria not identified!!" );
                }
                // Runs only after a case matched, so a rejected index never touches the direction
                // flag.
                mViewData.Sort_Criteria_1_Ascending = true;
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }
            return returnPacket;
        }

        /// <summary>
        /// Saves the sort dialog's result: keepOutline, three direction flags given as strings, and
        /// three criteria given as the option texts built by InitSortDialog.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SuccessPacket SortByOptions( bool keepOutline, string isAscending1, string isAscending2, string isAscending3, string criteria1, string criteria2, string criteria3, string viewName )
        {
            SuccessPacket returnPacket = new SuccessPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile( string.Empty, string.Empty, lang );
                ViewData mViewData = mpp.Views[viewName];

                // The custom-field label map is rebuilt exactly as in InitSortDialog, so a label
                // such as "A (B)" can be traced back to its column title A.
                ColumnTitles columns = new ColumnTitles( lang );
                SortedList availableFields = new SortedList();
                ArrayList columnsList = new ArrayList();

                mViewData.Sort.KeepOutlineStructure = keepOutline;

                // Only the string "1" means ascending; anything else, including null or an empty
                // string, sorts descending.
                if (isAscending1 == "1")
                {
                    mViewData.Sort_Criteria_1_Ascending = true;
                }
                else
                {
                    mViewData.Sort_Criteria_1_Ascending = false;
                }

                if (isAscending2 == "1")
                {
                    mViewData.Sort_Criteria_2_Ascending = true;
                }
                else
                {
                    mViewData.Sort_Criteria_2_Ascending = false;
                }
                if (isAscending3 == "1")
                {
                    mViewData.Sort_Criteria_3_Ascending = true;
                }
                else
                {
                    mViewData.Sort_Criteria_3_Ascending = false;
                }

                // Task views use the task tables; every other item type falls into the resource
                // branch below.
                if (mViewData.ItemsType == ClassType.Task)
                {
                    foreach (int key in mpp.Task_Custom_Fields.Keys)
                    {
                        string customFieldName = ( ( CustomField )mpp.Task_Custom_Fields[key] ).Name;

                        if (customFieldName != string.Empty && ColumnTitles.TASK_COLUMNS_KEYS[key] != null)
                        {
                            string keyName = columns.TASK_COLUMNS[key];
                            string sortByValue = keyName + " (" + customFieldName + ")";
                            availableFields.Add( keyName, sortByValue );
                        }
                    }

                    mViewData.Sort.KeepOutlineStructure = keepOutline;
                    // Resets the session outline level that ShowOutlineLevel also writes; done
                    // only for task views.
                    HttpContext.Current.Session["OutlineLevel"] = 999;

                    // Scans every column index, and a criterion is set to the index whose title
                    // matches. For a custom label "A (B)", IndexOfValue finds its entry, GetKey
                    // gives "A", and the index i with title "A" is stored. A criterion that
                    // matches no title keeps its earlier value.
                    for (int i = 0; i < columns.TASK_COLUMNS.Count; i++)
                    {
                        // When criterion 1 is empty, it is cleared to 65535, and criteria 2 and
                        // 3 are still applied.
                        if (ColumnTitles.TASK_COLUMNS_KEYS[i] != null)
                        {
                            if (criteria1 == "")
                            {
                                mViewData.Sort_Criteria_1 = 65535;
                            }
                            else if (( availableFields.ContainsValue( criteria1 ) && columns.TASK_COLUMNS[i] == availableFields.GetKey( availableFields.IndexOfValue( criteria1 ) ).ToString() ) ||
                                ( !availableFields.ContainsValue( criteria1 ) && columns.TASK_COLUMNS[i] == criteria1 ))
                            {
                                mViewData.Sort_Criteria_1 = i;
                            }

                            // An empty criterion 2 or 3 is cleared to the 65535 "unused" marker,
                            // the same way as criterion 1.
                            if (criteria2 != "")
                            {
                                if (( availableFields.ContainsValue( criteria2 ) && columns.TASK_COLUMNS[i] == availableFields.GetKey( availableFields.IndexOfValue( criteria2 ) ).ToString() ) ||
                                    ( !availableFields.ContainsValue( criteria2 ) && columns.TASK_COLUMNS[i] == criteria2 ))
                                {
                                    mViewData.Sort_Criteria_2 = i;
                                }
                            }
                            else
                            {
                                mViewData.Sort_Criteria_2 = 65535;
                            }

                            if (criteria3 != "")
                            {
                                if (( availableFields.ContainsValue( criteria3 ) && columns.TASK_COLUMNS[i] == availableFields.GetKey( availableFields.IndexOfValue( criteria3 ) ).ToString() ) ||
                                    ( !availableFields.ContainsValue( criteria3 ) && columns.TASK_COLUMNS[i] == criteria3 ))
                                {
                                    mViewData.Sort_Criteria_3 = i;
                                }
                            }
                            else
                            {
                                mViewData.Sort_Criteria_3 = 65535;
                            }
                        }
                    }
                }

                else
                {
                    // Same matching as the task branch, using resource custom fields and resource
                    // column titles; the session outline level is not touched here.
                    foreach (int Key in mpp.Resource_Custom_Fields.Keys)
                    {
                        string customFieldName = ( ( CustomField )mpp.Resource_Custom_Fields[Key] ).Name;

                        if (customFieldName != string.Empty && ColumnTitles.RESOURCE_COLUMNS_KEYS[Key] != null)
                        {
                            string keyName = columns.RESOURCE_COLUMNS[Key];
                            string sortByValue = keyName + " (" + customFieldName + ")";
                            availableFields.Add( keyName, sortByValue );
                        }
                    }

                    // Only indexes that have a resource key entry take part in the matching.
                    for (int i = 0; i < columns.RESOURCE_COLUMNS.Count; i++)
                    {
                        if (ColumnTitles.RESOURCE_COLUMNS_KEYS[i] != null)
                        {
                            if (criteria1 == "")
                            {
                                mViewData.Sort_Criteria_1 = 65535;
                            }
                            else if (( availableFields.ContainsValue( criteria1 ) && columns.RESOURCE_COLUMNS[i] == availableFields.GetKey( availableFields.IndexOfValue( criteria1 ) ).ToString() ) ||
                                ( !availableFields.ContainsValue( criteria1 ) && columns.RESOURCE_COLUMNS[i] == criteria1 ))
                            {
                                mViewData.Sort_Criteria_1 = i;
                            }

                            if (criteria2 != "")
                            {
                                if (( availableFields.ContainsValue( criteria2 ) && columns.RESOURCE_COLUMNS[i] == availableFields.GetKey( availableFields.IndexOfValue( criteria2 ) ).ToString() ) ||
                                    ( !availableFields.ContainsValue( criteria2 ) && columns.RESOURCE_COLUMNS[i] == criteria2 ))
                                {
                                    mViewData.Sort_Criteria_2 = i;
                                }
                            }
                            else
                            {
                                mViewData.Sort_Criteria_2 = 65535;
                            }

                            if (criteria3 != "")
                            {
                                if (( availableFields.ContainsValue( criteria3 ) && columns.RESOURCE_COLUMNS[i] == availableFields.GetKey( availableFields.IndexOfValue( criteria3 ) ).ToString() ) ||
                                    ( !availableFields.ContainsValue( criteria3 ) && columns.RESOURCE_COLUMNS[i] == criteria3 ))
                                {
                                    mViewData.Sort_Criteria_3 = i;
                                }
                            }
                            else
                            {
                                mViewData.Sort_Criteria_3 = 65535;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }

            return returnPacket;
        }

        /// <summary>
        /// Applies a filter to a view without highlighting; the work is done in Views.FilterBy.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static InitFilterPacket FilterBy( string viewName, string filterName )
        {
            return Views.FilterBy( viewName, filterName );
        }

        /// <summary>
        /// Fills the packet for an interactive filter's dialog: its title, the 1-based row number
        /// of each interactive cell, and one entry per cell that says which control to show.
        /// </summary>
        internal static void GetInterativeFiltersData( MPPFile mFile, Filter mFil, InitFilterPacket returnPacket )
        {
            returnPacket.HasDialog = true;

            // FilterName keeps the full filter name so the answers can be sent back with the same
            // name.
            string mtitle = mFil.Name;
            returnPacket.FilterName = mtitle;

            // A trailing "..." is cut from the title only; for example "Range..." is shown as
            // "Range". A name of just "..." is kept, since it needs more than three characters.
            if (mtitle.Length > 3 && mtitle.Substring( mtitle.Length - 3 ) == "...")
            {
                mtitle = mtitle.Substring( 0, mtitle.Length - 3 );
            }
            returnPacket.Title = mtitle;

            ArrayList rowValues = new ArrayList();
            ArrayList filterRows = new ArrayList();

            // Counts only rows that hold at least one interactive cell, so a row with two such
            // cells adds one row number twice.
            int rowCount = 0;

            //get list of interactive cells ie ones which need to be filled
            foreach (Filter.Row row in mFil.Rows)
            {
                bool notremoved = true;
                foreach (FilterValue val in row.Values)
                {
                    if (val.ValueType == FilterValue.ValueTypes.Interactive)
                    {
                        rowValues.Add( val );
                        if (notremoved)
                        {
                            rowCount++;
                        }

                        // Each interactive cell records its row number, even when its row already
                        // has one.
                        returnPacket.FilterRows.Add( rowCount );

                        // The row is added once per interactive cell, so filterRows[index] always
                        // belongs to rowValues[index].
                        filterRows.Add( row );
                        notremoved = false;
                    }
                }
            }

            //for each interactive entry there needs to be a messagebox entry
            //and a data entry box.
            int index = 0;
            foreach (FilterValue fVal in rowValues)
            {
                FilterDialogEntry dialogEntry = new FilterDialogEntry();
                // The cell's text becomes the prompt shown above the entry box.
                dialogEntry.EntryMessage = fVal.Text;
                Filter.Row fRow = (Filter.Row)filterRows[index];

                //the value type is determined by its field.
                Type dataType = MPPFields.GetType( fRow.FieldID, mFil.Type );
                switch (dataType.Name)
                {
                    // Text-list fields get a combo box filled with the field's allowed entries.
                    case "MPPTextList":
                        ArrayList data = new ArrayList();
                        dialogEntry.EntryType = FilterValueType.Strings;
                        dialogEntry.EntryControl = FilterControlType.Combo;
                        data = GetList( dataType, fRow.FieldID, mFil.Type, mFile );
                        dialogEntry.ComboEntries = data;
                        break;

                    // Date fields get a date picker; every other field type gets a plain text box.
                    case "MPPDate":
                        dialogEntry.EntryType = FilterValueType.Dates;
                        dialogEntry.EntryControl = FilterControlType.DatetimePicker;
                        break;

                    default:
                        dialogEntry.EntryType = FilterValueType.Strings;
                        dialogEntry.EntryControl = FilterControlType.Textbox;
                        break;
                }
                index++;
                // The entries keep the order of rowValues, and the answers must come back in that
                // same order.
                returnPacket.FiltersRequestValues.Add( dialogEntry );
            }
        }

        /// <summary>
        /// Returns the choice list for the given field type, or an empty list when the type is not
        /// one of the three handled.
        /// </summary>
        private static ArrayList GetList(Type mDataType, int mFieldID, ClassType mType, MPPFile mpp)
        {
            ArrayList Return = new ArrayList();
            if (mDataType == typeof(MPPTextList))
            {
                Return = MPPTextList.GetList(mFieldID, mType, mpp);
            }
            else if (mDataType == typeof(MPPTaskType))
            {
                Return = MPPTaskType.GetList(mpp);
            }
            else if (mDataType == typeof(MPPBool))
            {
                Return = MPPBool.GetList(mpp);
            }
            return Return;
        }

        /// <summary>
        /// Applies a filter with highlighting; with highlight false it does the same as FilterBy.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static InitFilterPacket FilterAndHighlight( string viewName, string filterName, bool highlight )
        {
            if (!highlight)
            {
                return FilterBy( viewName, filterName );
            }

            InitFilterPacket returnPacket = new InitFilterPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile( string.Empty, string.Empty, lang );
                ViewData mViewData = mpp.Views[viewName];

                Filter mFil = null;
                // A filter matches only when its item type equals the view's and its name matches
                // exactly; the first match wins.
                foreach (Filter mF in mpp.Filters)
                {
                    if (mF.Type == mViewData.ItemsType && mF.Name == filterName)
                    {
                        mFil = mF;
                        break;
                    }
                }

                // When no filter matches, the packet comes back empty, with no error and the view
                // unchanged.
                if (mFil != null)
                {
                    // A filter that asks for no values is applied at once, and the session flags
                    // tell other code to switch and highlight.
                    if (!mFil.RequestValues)
                    {
                        mViewData.Filter = mFil;
                        mViewData.FilterName = mFil.Name;
                        mViewData.Highlight = true;
                        HttpContext.Current.Session["isSwitchFilter"] = true;
                        HttpContext.Current.Session["isHighlightFilter"] = true;
                    }
                    else
                    {
                        // For an interactive filter only Highlight is set now; the filter is
                        // applied later by ApplyInteractiveFilterValues, which copies this flag
                        // into the session.
                        mViewData.Highlight = true;
                        GetInterativeFiltersData( mpp, mFil, returnPacket );
                    }
                }
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }
            return returnPacket;
        }

        /// <summary>
        /// Lists every task and resource filter for the More Filters dialog, with the active view's
        /// current filter moved to the top of its list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static InitMoreFiltersPacket InitMoreFiltersDialog()
        {
            InitMoreFiltersPacket returnPacket = new InitMoreFiltersPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile( string.Empty, string.Empty, lang );
                returnPacket.Title = Utils.LangValue( lang, "kFRMMoreFilters" );
                returnPacket.FiltersLable = Utils.LangValue( lang, "kFRMMoreFilters_Filters" );
                returnPacket.Task = Utils.LangValue( lang, "kFRMRep_Task" );
                returnPacket.Resource = Utils.LangValue( lang, "kFRMRep_Resource" );
                // This label is a fixed English word, unlike the localized labels around it.
                returnPacket.Highlight = "Highlight";
                returnPacket.Apply = Utils.LangValue( lang, "kApply" );
                returnPacket.Cancel = Utils.LangValue( lang, "kCancel" );

                // Throws when the active view has no filter, and the catch turns that into an
                // error packet.
                string selectedValue = mpp.ActiveViewData.Filter.Name;
                string taskfilter = null;
                string resourceFilter = null;

                foreach (Filter mFil in mpp.Filters)
                {
                    // The active filter is left out of the sorted list and put back at index 0
                    // afterwards. A name shared by a task and a resource filter sets both selected
                    // flags.
                    if (mFil.Name.Equals( selectedValue ))
                    {
                        if (mFil.Type == ClassType.Task)
                        {
                            taskfilter = mFil.Name;
                            returnPacket.selectedTaskFilter = true;
                        }
                        else if (mFil.Type == ClassType.Resource)
                        {
                            resourceFilter = mFil.Name;
                            returnPacket.selectedResourceFilter = true;
                        }
                        continue;
                    }

                    if (mFil.Type == ClassType.Task)
                    {
                        returnPacket.TaskFilters.Add( mFil.Name );
                    }

                    if (mFil.Type == ClassType.Resource)
                    {
                        returnPacket.ResourceFilters.Add( mFil.Name );
                    }
                }

                ArrayList resource = returnPacket.ResourceFilters;
                // Both lists are sorted with NamesComparer before the selected names are put in
                // front, so the selected one stays first.
                resource.Sort( new NamesComparer() );

                ArrayList task = returnPacket.TaskFilters;
                task.Sort( new NamesComparer() );

                if (taskfilter != null)
                {
                    task.Insert( 0, taskfilter );
                }

                if (resourceFilter != null)
                {
                    resource.Insert( 0, resourceFilter );
                }
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }
            return returnPacket;
        }

        /// <summary>
        /// Second step of an interactive filter: writes the user's answers into the filter's
        /// interactive cells and, if all of them parse, applies the filter to the view.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SuccessPacket ApplyInteractiveFilterValues( System.Collections.ArrayList values, string viewName, string filterName )
        {
            SuccessPacket returnPacket = new SuccessPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile( string.Empty, string.Empty, lang );
                ViewData mViewData = mpp.Views[viewName];

                Filter mFil = null;
                // The same lookup rule as FilterAndHighlight: the view's item type and the exact
                // name.
                foreach (Filter mF in mpp.Filters)
                {
                    if (mF.Type == mViewData.ItemsType && mF.Name == filterName)
                    {
                        mFil = mF;
                        break;
                    }
                }

                // An unknown filter name returns success without changing anything.
                if (mFil != null)
                {
                    // When any answer fails to parse, the filter is not applied, yet the cells
                    // that did parse keep their new values.
                    if (UpdateInteractiveFilterValues( mFil, mpp, values ))
                    {
                        mViewData.Filter = mFil;
                        mViewData.FilterName = mFil.Name;
                        HttpContext.Current.Session["isSwitchFilter"] = true;
                        // Highlighting or not, as the dialog's start (FilterBy, FilterAndHighlight) left the view.
                        HttpContext.Current.Session["isHighlightFilter"] = mViewData.Highlight;
                    }
                    else
                    {
                        // Returns straight away with a fixed message, so the session flags are not
                        // set.
                        returnPacket.Error = true;
                        returnPacket.ErrorMessage = "Invalid values , cannot apply filter";
                        return returnPacket;
                    }
                }
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }

            return returnPacket;
        }

        /// <summary>
        /// Parses one answer string per interactive cell, in the order GetInterativeFiltersData
        /// listed them, and stores the typed value. Returns false when any answer does not parse,
        /// though later cells are still processed.
        /// </summary>
        internal static bool UpdateInteractiveFilterValues( Filter mFil, MPPFile mppFile, System.Collections.ArrayList values )
        {
            bool Return = true;

            ArrayList rowValues = new ArrayList();
            ArrayList filterRows = new ArrayList();

            int rowCount = 0;

            //get list of interactive cells ie ones which need to be filled
            foreach (Filter.Row row in mFil.Rows)
            {
                bool notremoved = true;
                foreach (FilterValue val in row.Values)
                {
                    if (val.ValueType == FilterValue.ValueTypes.Interactive)
                    {
                        rowValues.Add( val );
                        if (notremoved)
                        {
                            rowCount++;
                        }

                        filterRows.Add( row );
                        notremoved = false;
                    }
                }
            }

            //for each interactive entry there needs to be a messagebox entry
            //and a data entry box.
            int index = 0;
            // A values list shorter than the cells throws when indexed, and the caller's catch
            // reports it.
            foreach (FilterValue fVal in rowValues)
            {
                Filter.Row fRow = (Filter.Row)filterRows[index];

                //the value type is determined by its field.
                Type dataType = MPPFields.GetType( fRow.FieldID, mFil.Type );
                switch (dataType.Name)
                {
                    // Text-list and boolean answers are stored as the raw string.
                    case "MPPTextList":
                        fVal.Value = (string)values[index];
                        break;

                    case "MPPBool":
                        fVal.Value = (string)values[index];
                        break;

                    // Costs are stored as the amount times 100, rounded. For example "12.345"
                    // gives 1234.5, and Math.Round rounds that to the even 1234.
                    case "MPPCost":
                        double math = 0;
                        if (double.TryParse( ( string )values[index], out math ))
                        {
                            fVal.Value = Math.Round( math * 100 );
                        }
                        else
                        {
                            Return = false;
                        }
                        break;

                    // Durations, percents and every other type must be whole numbers; "2.5" fails
                    // int.TryParse and makes the result false.
                    case "MPPDuration":
                        int duration = 0;
                        if (!int.TryParse( (string)values[index], out duration ))
                        {
                            Return = false;
                        }
                        else
                        {
                            fVal.Value = duration;
                        }
                        break;

                    case "MPPPercent":
                        int percent = 0;
                        if (!int.TryParse( (string)values[index], out percent ))
                        {
                            Return = false;
                        }
                        else
                        {
                            fVal.Value = percent;
                        }
                        break;

                    // Dates are parsed with DateTime.TryParse, which follows the server's current
                    // culture.
                    case "MPPDate":
                        DateTime date;
                        if (!DateTime.TryParse( (string)values[index], out date ))
                        {
                            Return = false;
                        }
                        else
                        {
                            fVal.Value = date;
                        }
                        break;

                    default:
                        int number;
                        if (!int.TryParse( (string)values[index], out number ))
                        {
                            Return = false;
                        }
                        else
                        {
                            fVal.Value = number;
                        }
                        break;
                }
                index++;
            }

            return Return;
        }

        /// <summary>
        /// Changes the outline view: on non-timescale screens it shows or hides outline symbols or
        /// collapses tasks to a level, and on timescale screens it sets the rollup level.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SuccessPacket ShowOutlineLevel( int level )
        {
            SuccessPacket returnPacket = new SuccessPacket();
            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mpp = Utils.OpenMppFile( string.Empty, string.Empty, lang );

                if (mpp.ActiveViewData.ScreenType != ScreenTypes.TimeScale)
                {
                    // The raw level, including the 1001 and 1002 codes, is stored in the session
                    // before the switch.
                    HttpContext.Current.Session["OutlineLevel"] = level;

                    switch (level)
                    {
                        case 1001: //Show Outline Numbers:
                            mpp.ProjectHeader.ShowOutlineSymbol = true;
                            break;
                        case 1002: //Hide Outline Numbers:
                            mpp.ProjectHeader.ShowOutlineSymbol = false;
                            break;
                        default:
                            // Expands each collapsed task above the level and collapses each
                            // expanded task at the level, leaving deeper tasks as they are. For
                            // level 2, a collapsed level-1 task is expanded and an expanded
                            // level-2 task is collapsed.
                            foreach (Task tkTask in mpp.AllTasks)
                            {
                                if (tkTask.Collapsed && tkTask.OutlineLevel < level)
                                {
                                    tkTask.Collapsed = false;
                                }

                                if (!tkTask.Collapsed && tkTask.OutlineLevel == level)
                                {
                                    tkTask.Collapsed = true;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // On timescale screens the level becomes the rollup value, except that 1000 is
                    // stored as 0; the session level is not updated here.
                    mpp.ActiveViewData.TPLayout.Rollup = ( level != 1000 ) ? level : 0;
                }
            }
            catch (Exception exception)
            {
                returnPacket.Error = true;
                returnPacket.ErrorMessage = exception.Message;
            }
            return returnPacket;
        }
    }
}
