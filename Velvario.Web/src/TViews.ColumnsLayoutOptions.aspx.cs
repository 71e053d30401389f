/*
 * Web-method endpoints that a client page calls for its column, layout, options,
 * project-information, statistics, file-properties and online-presentation dialogs. Most methods
 * load the language with Utils.LoadLanguage, open the current project with Utils.OpenMppFile, and
 * fill a packet with localized labels and current values for the client to show. The setter
 * methods take the values chosen in a dialog and write them back into the opened project's view,
 * table or options. Methods that build a packet inside try/catch turn any exception into Error and
 * ErrorMessage on the packet rather than throwing. The presentation methods share per-session
 * state through PresentationManager.Instance and HttpContext.Current.Session.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using EltaVo;
using Velvario.Web.AJAX;
using Velvario.Web.Presentations;

namespace Velvario.Web
{
    public partial class TViews : Page
    {
        #region Web Methods
        /// <summary>
        /// Builds the Insert/Edit Column dialog for the active view. A negative columnIndex means
        /// insert mode; otherwise columnIndex picks the column to edit in the active table.
        /// afterIndex, when above 0, names the table column the new column should follow. The
        /// packet carries localized labels, the list of field names with their field numbers, the
        /// list of existing column titles to place after, and preselected alignments, title, width
        /// and wrapping. InsertColumn takes the client's choices from this dialog back into the
        /// table.
        /// </summary>
        [WebMethod]
        public static InsertColumnPacket InsertColumnModel(int columnIndex, int afterIndex)
        {
            InsertColumnPacket packet = new InsertColumnPacket();

            // Every label is looked up by key in the loaded language, so the dialog text follows
            // the user's language rather than fixed strings.
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage();
            packet.titleLabel = Utils.LangValue(language, "kFRMInsertColumn_InsertColumn");
            packet.actionButtonLabel = Utils.LangValue(language, "kOK");
            packet.cancelButtonLabel = Utils.LangValue(language, "kCancel");
            packet.insertAfterLabel = Utils.LangValue(language, "kColumnDef_InsertAfter");
            packet.moveAfterLabel = Utils.LangValue(language, "kColumnDef_MoveAfter");
            packet.fieldNameLabel = Utils.LangValue(language, "kFRMInsertColumn_FieldName");
            packet.columnTitleLabel = Utils.LangValue(language, "kFRMInsertColumn_Title");
            packet.alignTitleLabel = Utils.LangValue(language, "kFRMInsertColumn_AlignTitle");
            packet.alignDataLabel = Utils.LangValue(language, "kFRMInsertColumn_AlignData");
            packet.widthLabel = Utils.LangValue(language, "kFRMInsertColumn_Width");
            packet.wrappingCheckBoxLabel = Utils.LangValue(language, "kFRMInsertColumn_Wrapping");
            packet.columnDefinition = Utils.LangValue(language, "kFRMInsertColumn");

            // Both path arguments are empty; the project is the one OpenMppFile gives back for
            // this request, and the dialog works on its active view.
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language);
            MPPPCL.Mpp.ViewData viewData = mppFile.ActiveViewData;
            MPPPCL.Mpp.ClassType itemType = viewData.ItemsType;

            bool insertMode = false;
            int columnID = -1;
            MPPPCL.Mpp.Column column = null;
            try
            {
                // Insert versus edit is decided only by sign: -1 or any other negative value means
                // insert, 0 and above means edit the column at that table position.
                if (columnIndex < 0)
                    insertMode = true;

                if (!insertMode)
                {
                    columnID = columnIndex;
                    // In edit mode the column is read directly by table position; an index past
                    // the end throws and ends up in the catch below.
                    column = (MPPPCL.Mpp.Column)viewData.Table.Columns[columnID];
                }

                // titles is used only for the count of task or resource columns, which bounds the
                // loop; the names themselves come from the project's own column-title maps.
                MPPPCL.Mpp.ColumnTitles titles = new MPPPCL.Mpp.ColumnTitles(language);

                if (itemType == MPPPCL.Mpp.ClassType.Task)
                {
                    // Field numbers missing from the project's task map are skipped. A field with
                    // a custom name is listed twice, under "Custom ( Name )" with value i and
                    // under "Name ( Custom )" with value i + 10000, so the user can find it by
                    // either name. For example field 5 renamed "Phase" adds "Phase ( Name5 )" → 5
                    // and "Name5 ( Phase )" → 10005. InsertColumn subtracts the 10000 again.
                    for (int i = 0; i < titles.TASK_COLUMNS.Count; i++)
                    {
                        if (mppFile.ColumnsTask.ContainsKey(i))
                        {
                            MPPPCL.Mpp.ColumnTitle title = mppFile.ColumnsTask[i];
                            if (title.HasCustom)
                            {
                                packet.columnNames.Add(title.CustomName + " ( " + title.Name + " )", i);
                                packet.columnNames.Add(title.Name + " ( " + title.CustomName + " )", i + 10000);
                            }
                            else
                                packet.columnNames.Add(title.Name, i);
                        }
                    }
                }
                else
                {
                    // Same listing as the task branch, but over the resource column-title map; any
                    // item type other than Task takes this branch.
                    for (int i = 0; i < titles.RESOURCE_COLUMNS.Count; i++)
                    {
                        if (mppFile.ColumnsResource.ContainsKey(i))
                        {
                            MPPPCL.Mpp.ColumnTitle title = mppFile.ColumnsResource[i];
                            if (title.HasCustom)
                            {
                                packet.columnNames.Add(title.CustomName + " ( " + title.Name + " )", i);
                                packet.columnNames.Add(title.Name + " ( " + title.CustomName + " )", i + 10000);
                            }
                            else
                                packet.columnNames.Add(title.Name, i);
                        }
                    }
                }

                // Preselects the entry whose value is 23 for task views or 0 for resource views as
                // the default field name. Edit mode overrides this further down with the edited
                // column's own field.
                int index = packet.columnNames.IndexOfValue(itemType == MPPPCL.Mpp.ClassType.Task ? 23 : 0);
                packet.selectedColumnName = (string)packet.columnNames.GetKey(index);

                MPPPCL.Mpp.Column afterCol = null;
                // With afterIndex of 0 or below, afterCol stays null, nothing matches it in the
                // loop, and the preselected after-position stays 0.
                if (afterIndex > 0)
                {
                    afterCol = (MPPPCL.Mpp.Column)viewData.Table.Columns[afterIndex];
                }

                string columnTitle = "";
                int afterColumnIndex = 0;
                int ix = 0;
                // Walks the table to build afterColumns, the list of titles the user can place the
                // column after, and to work out which entry to preselect. ix counts entries
                // already added to afterColumns, so it is always the list index of the next entry.
                foreach (MPPPCL.Mpp.Column item in viewData.Table.Columns)
                {
                    // Columns with FieldType 65535 are left out of the list and not counted, so
                    // list indexes differ from table indexes when such a column is present;
                    // InsertColumn adds the offset back.
                    if (item.FieldType != 65535)
                    {
                        // In edit mode the edited column is not added to the list, and the column
                        // just before it (list index ix - 1) is preselected. For visible columns
                        // A, B, C with B edited: A is added at 0, then B sets afterColumnIndex to
                        // 0, so A is preselected and C becomes entry 1.
                        if (!insertMode && item == column)
                            afterColumnIndex = ix - 1;
                        else
                        {
                            // In insert mode the afterCol column's own list index is preselected,
                            // since it is recorded before ix is advanced.
                            if (insertMode && item == afterCol)
                                afterColumnIndex = ix;

                            ix++;
                            // A column without its own title is shown by its field's name, using
                            // the custom name when the field has one, taken from the task or
                            // resource map according to the view's item type.
                            if (item.Title != null && item.Title != String.Empty)
                                columnTitle = item.Title;
                            else if (itemType == MPPPCL.Mpp.ClassType.Task)
                            {
                                MPPPCL.Mpp.ColumnTitle tmpColumn = mppFile.ColumnsTask[item.FieldType];

                                if (tmpColumn.HasCustom)
                                    columnTitle = tmpColumn.CustomName;
                                else
                                    columnTitle = tmpColumn.Name;
                            }
                            else
                            {
                                MPPPCL.Mpp.ColumnTitle tmpColumn = mppFile.ColumnsResource[item.FieldType];

                                if (tmpColumn.HasCustom)
                                    columnTitle = tmpColumn.CustomName;
                                else
                                    columnTitle = tmpColumn.Name;
                            }
                            packet.afterColumns.Add(columnTitle);
                        }
                    }
                }
                // The list index sent back to the client; InsertColumn receives the chosen index
                // as afertColumnIndex.
                packet.selectedAfterColumn = afterColumnIndex;

                // Both alignment lists are in the order Left, Center, Right, so list index 0..2
                // maps to stored alignment 1..3 by adding 1.
                packet.titleAligns.Add(Utils.LangValue(language, "kFRMInsertColumn_Align_Left"));
                packet.titleAligns.Add(Utils.LangValue(language, "kFRMInsertColumn_Align_Center"));
                packet.titleAligns.Add(Utils.LangValue(language, "kFRMInsertColumn_Align_Right"));

                packet.dataAligns.Add(Utils.LangValue(language, "kFRMInsertColumn_Align_Left"));
                packet.dataAligns.Add(Utils.LangValue(language, "kFRMInsertColumn_Align_Center"));
                packet.dataAligns.Add(Utils.LangValue(language, "kFRMInsertColumn_Align_Right"));

                // A new column defaults to title index 1 (Center) and data index 2 (Right); an
                // edited column shows its stored alignments minus 1, its title, width and wrapping
                // flag, and selects its own field by value in columnNames.
                if (insertMode)
                {
                    packet.insertMode = true;
                    packet.selectedTitleAlign = 1;
                    packet.selectedDataAlign = 2;
                }
                else
                {
                    packet.insertMode = false;
                    packet.selectedTitleAlign = column.AlignTitle - 1;
                    packet.selectedDataAlign = column.AlignData - 1;
                    packet.titleTextBoxText = column.Title;
                    packet.widthTextBoxText = column.Width.ToString();
                    packet.wrappingCheckBoxChecked = column.TextWrapping;
                    packet.selectedColumnName = (string)packet.columnNames.GetKey(packet.columnNames.IndexOfValue(column.FieldType));
                }
            }
            catch (Exception ex)
            {
                packet.Error = true;
                packet.ErrorMessage = ex.Message;
            }

            return packet;
        }

        /// <summary>
        /// Applies the Insert/Edit Column dialog to the active table. columnIndex is the chosen
        /// field value from InsertColumnModel's list, afertColumnIndex the chosen position in its
        /// after-column list, and titleAlign and dataAlign are the 0-based list choices. In insert
        /// mode the new column is added; in edit mode a column with the same field is removed first
        /// and the new one inserted in its place.
        /// </summary>
        [WebMethod]
        public static void InsertColumn(bool insertMode, int columnIndex, int afertColumnIndex, int titleAlign, int dataAlign, string columnTitle, string columnWidth, bool wrapping)
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage();
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language);
            MPPPCL.Mpp.ViewData viewData = mppFile.ActiveViewData;

            // A new Column object is always built, even in edit mode; the old one is replaced
            // rather than changed in place.
            MPPPCL.Mpp.Column column = new MPPPCL.Mpp.Column(viewData.Table);

            // Converts the 0-based list choice (Left, Center, Right) to the stored 1-based
            // alignment, the reverse of the minus 1 in InsertColumnModel.
            column.AlignTitle = titleAlign + 1;
            column.AlignData = dataAlign + 1;
            column.Title = columnTitle;

            // Values of 10000 and above are the second entries that InsertColumnModel adds for
            // custom-named fields; subtracting 10000 gives the same field number as the first
            // entry, e.g. 10005 becomes 5.
            if (columnIndex >= 10000)
                column.FieldType = columnIndex - 10000;
            else
                column.FieldType = columnIndex;

            // Text that int.Parse rejects (empty, letters, out of int range) is treated as 0, and
            // any width below 1 falls back to 10. For example "abc" and "-3" both give width 10,
            // and "25" gives 25.
            int width;
            try
            {
                width = int.Parse(columnWidth);
            }
            catch (Exception)
            {
                width = 0;
            }

            if (width < 1)
                column.Width = 10;
            else
                column.Width = width;

            column.TextWrapping = wrapping;

            // afterColumns in InsertColumnModel leaves out columns with FieldType 65535. When the
            // table starts with such a column, one is added back so the list index matches the
            // table index. Only the first table column is checked.
            int offset;
            if (((MPPPCL.Mpp.Column)viewData.Table.Columns[0]).FieldType == 65535)
                offset = 1;
            else
                offset = 0;

            // Position just after the chosen column. For example, with a 65535 column first and
            // the user choosing list entry 0, the column goes in at table index 2, right after
            // table column 1.
            int realindex = offset + afertColumnIndex + 1;

            if (insertMode)
            {
                viewData.Table.Columns.Insert(realindex, column);
            }
            else
            {
                // Removes only the first column whose field matches the new column's field, then
                // inserts at realindex. The removal happens first, so realindex is applied to the
                // shortened list.
                for (int i = 0; i < viewData.Table.Columns.Count; i++)
                {
                    if (((MPPPCL.Mpp.Column)viewData.Table.Columns[i]).FieldType == column.FieldType)
                    {
                        viewData.Table.Columns.RemoveAt(i);
                        break;
                    }
                }
                viewData.Table.Columns.Insert(realindex, column);
            }
        }

        /// <summary>
        /// The Layout dialog's model is built by Views.LayoutModel; this method only exposes it to
        /// the client.
        /// </summary>
        [WebMethod]
        public static LayoutPacket LayoutModel()
        {
            return Views.LayoutModel();
        }

        /// <summary>
        /// Writes the Layout dialog's settings into a view's Gantt layout. linkType is cast to
        /// LinkTypeEnum through byte, and dateFormat is turned into a date-format ID by the
        /// project's OptionsViewDate.GetID. The other arguments are copied straight to the layout
        /// flags.
        /// </summary>
        [WebMethod]
        public static void SetLayoutParameters(int linkType, int dateFormat, int barHeight, bool allwaysRollup, bool hideRollup, bool roundBars, bool showSplits)
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage();
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language);

            //set to active view and not 'Gantt Chart' (if 'Gantt Chart' is not active)
            MPPPCL.Mpp.ViewData viewData;
            // The view is looked up under the Gantt Chart name in the current language, so a view
            // saved under another name would not be found by that key.
            if (mppFile.ActiveViewData.ScreenType == MPPPCL.Mpp.ScreenTypes.Gantt)
                viewData = mppFile.ActiveViewData;
            else
                viewData = mppFile.Views[Utils.LangValue(language, "kView_Gantt_Chart")];

            viewData.GLayout.LinkType = (MPPPCL.Mpp.LinkTypeEnum)(byte)linkType;
            viewData.GLayout.DateFormatType = mppFile.OptionsViewDate.GetID(dateFormat);
            viewData.GLayout.BarHeight = barHeight;
            viewData.GLayout.AllwaysRollup = allwaysRollup;
            viewData.GLayout.HideRollup = hideRollup;
            viewData.GLayout.RoundBars = roundBars;
            viewData.GLayout.ShowSplit = showSplits;

        }

        /// <summary>
        /// Team Planner layout settings are handled entirely by
        /// Views.SetLayoutParametersTeamPlanner.
        /// </summary>
        [WebMethod]
        public static void SetLayoutParametersTeamPlanner(bool showUnassignedTasks, bool showUnscheduledTasks)
        {
            Views.SetLayoutParametersTeamPlanner(showUnassignedTasks, showUnscheduledTasks);
        }

        #region Options Dialog

        /// <summary>
        /// Builds the whole Options dialog in one call, one packet per tab. Each tab helper loads
        /// the language and opens the project on its own, so each tab reads whatever OpenMppFile
        /// returns at that moment.
        /// </summary>
        [WebMethod]
        public static InitOptionsPacket OptionsModel()
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;

            InitOptionsPacket packet = new InitOptionsPacket(language);

            packet.generalSettingsTabPacket = OptionsGeneralSettingsTabModel();
            packet.projectInfoTabPacket = OptionsProjectInfoTabModel();
            packet.scheduleTabPacket = OptionsScheduleTabModel();
            packet.advancedTabPacket = OptionsAdvancedTabModel();
            packet.projectServerTabPacket = OptionsProjectServerTabModel();
            packet.sharepointTabPacket = OptionsSharepointTabModel();

            return packet;
        }

        private static InitOptionsGeneralSettingsTabPacket OptionsGeneralSettingsTabModel()
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language) as MPPPCL.Mpp.MPPFile;

            // The date format comes from the request through Utils.GetDateFormat and is passed to
            // the general-settings tab packet as its current value.
            int instanceDateFormat = Utils.GetDateFormat(HttpContext.Current.Request);

            InitOptionsGeneralSettingsTabPacket pkg = new InitOptionsGeneralSettingsTabPacket(mppFile, language, instanceDateFormat);
            return pkg;
        }

        private static InitOptionsProjectInfoTabPacket OptionsProjectInfoTabModel()
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language) as MPPPCL.Mpp.MPPFile;

            InitOptionsProjectInfoTabPacket pkg = new InitOptionsProjectInfoTabPacket(mppFile, language);
            return pkg;
        }

        private static InitOptionsScheduleTabPacket OptionsScheduleTabModel()
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language) as MPPPCL.Mpp.MPPFile;

            InitOptionsScheduleTabPacket pkg = new InitOptionsScheduleTabPacket(mppFile, language);
            return pkg;
        }

        /// <summary>
        /// The user name shown on the Advanced tab comes from the MSPCUsername cookie. A missing
        /// cookie or an empty value both fall back to "Administrator".
        /// </summary>
        private static InitOptionsAdvancedTabPacket OptionsAdvancedTabModel()
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language) as MPPPCL.Mpp.MPPFile;

            string username;
            if (HttpContext.Current.Request.Cookies["MSPCUsername"] == null || HttpContext.Current.Request.Cookies["MSPCUsername"].Value == string.Empty)
                username = "Administrator";
            else
                username = HttpContext.Current.Request.Cookies["MSPCUsername"].Value;

            InitOptionsAdvancedTabPacket pkg = new InitOptionsAdvancedTabPacket(mppFile, language);
            pkg.usernameText = username;
            return pkg;
        }

        /// <summary>
        /// Fills the project-server tab from request cookies, not from the project file. Missing
        /// cookies give the defaults: Windows account selected, collaborate option "1", empty
        /// server URL.
        /// </summary>
        private static InitOptionsProjectServerTabPacket OptionsProjectServerTabModel()
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;

            bool instanceWindowsUserAccount;
            // A missing cookie means Windows account. Otherwise the value is parsed by bool.Parse,
            // which accepts only "true" or "false". Any other text throws FormatException, which
            // is not caught here or in OptionsModel.
            if (HttpContext.Current.Request.Cookies["MSPCWindowsUserAccount"] == null || bool.Parse(HttpContext.Current.Request.Cookies["MSPCWindowsUserAccount"].Value.ToLower()))
                instanceWindowsUserAccount = true;
            else
                instanceWindowsUserAccount = false;

            InitOptionsProjectServerTabPacket pkg = new InitOptionsProjectServerTabPacket(language);
            pkg.selectedCollaborateUsingOption = HttpContext.Current.Request.Cookies["MSPCCollaborateUsing"] != null ? HttpContext.Current.Request.Cookies["MSPCCollaborateUsing"].Value : "1";
            pkg.projectServerURLText = HttpContext.Current.Request.Cookies["MSPCProjectServerURL"] != null ? HttpContext.Current.Request.Cookies["MSPCProjectServerURL"].Value : "";
            // Radio button 0 is the Windows account and 1 the other account type.
            pkg.selectedUserAccountRadioButton = instanceWindowsUserAccount ? 0 : 1;

            // Fills the $USER$ placeholder in the Windows-account label with the current user
            // name, or "Anonymous" when GetUsername returns an empty string.
            pkg.userAccountTypeWindowsLabel = pkg.userAccountTypeWindowsLabel.Replace("$USER$", GetUsername() == string.Empty ? "Anonymous" : GetUsername());

            return pkg;
        }

        /// <summary>
        /// Returns the user name with this precedence: a non-empty MSPCWindowsUsername cookie, then
        /// the LOGON_USER server variable when it is not the empty string, then "". Public so other
        /// code can reuse it.
        /// </summary>
        public static string GetUsername()
        {
            if (HttpContext.Current.Request.Cookies["MSPCWindowsUsername"] != null && HttpContext.Current.Request.Cookies["MSPCWindowsUsername"].Value != string.Empty)
                return HttpContext.Current.Request.Cookies["MSPCWindowsUsername"].Value;
            else if (HttpContext.Current.Request.ServerVariables["LOGON_USER"] != string.Empty)
                return HttpContext.Current.Request.ServerVariables["LOGON_USER"];

            return "";
        }

        /// <summary>
        /// Tests a project-server URL through MPPCentral and turns the numeric result into a short
        /// status text for the client. 0 gives "Valid", 0x8C040003 gives "Database Error", and
        /// uint.MaxValue and every other code give "Connection Error".
        /// </summary>
        [WebMethod]
        public static string TestConnection(string projectServerUrl)
        {
            MPPCentral mppCentral = new MPPCentral();
            uint result = mppCentral.TestConnection(projectServerUrl, false);

            switch (result)
            {
                case uint.MaxValue:
                    return "Connection Error";
                case 0:
                    return "Valid";
                case 0x8C040003:
                    return "Database Error";
                default:
                    return "Connection Error";
            }
        }

        /// <summary>
        /// The Sharepoint URL comes from the SharepointURL cookie. Only when that is missing or
        /// empty does it fall back to the session's SharepointURL, and only if the session also
        /// holds customOpenSharePointUser and the stored URL is not empty.
        /// </summary>
        private static InitOptionsSharepointTabPacket OptionsSharepointTabModel()
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;

            InitOptionsSharepointTabPacket pkg = new InitOptionsSharepointTabPacket(language);
            pkg.sharepointURLText = HttpContext.Current.Request.Cookies["SharepointURL"] != null ? HttpContext.Current.Request.Cookies["SharepointURL"].Value : "";
            if (pkg.sharepointURLText == "" && HttpContext.Current.Session["customOpenSharePointUser"] != null && HttpContext.Current.Session["SharepointURL"] != null && HttpContext.Current.Session["SharepointURL"].ToString() != "")
            {
                pkg.sharepointURLText = HttpContext.Current.Session["SharepointURL"].ToString();
            }
            return pkg;
        }

        /// <summary>
        /// Applies the Options dialog settings sent by the client. The opened project is put on
        /// options.MppFile before Apply is called, so it is in place when Apply runs. The return
        /// value tells the client whether to redraw the screen.
        /// </summary>
        [WebMethod]
        public static bool SetOptions(OptionsDialogSettings options)
        {
            MPPPCL.Mpp.Lang language = Utils.LoadLanguage() as MPPPCL.Mpp.Lang;
            MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language) as MPPPCL.Mpp.MPPFile;

            options.MppFile = mppFile;
            options.Apply();

            return options.NeedsScreenRefresh;
        }
        #endregion

        /// <summary>
        /// Builds the Project Information dialog from the project header: localized labels, start,
        /// finish and status dates, calendar and priority, and which scheduling direction is in
        /// use.
        /// </summary>
        [WebMethod]
        public static InitProjectInformationPacket ProjectInformation()
        {
            InitProjectInformationPacket packet = new InitProjectInformationPacket();

            try
            {
                MPPPCL.Mpp.Lang language = Utils.LoadLanguage();
                MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language);
                MPPPCL.Mpp.ProjectHeader projectHeader = mppFile.ProjectHeader;

                packet.LangCalendar = Utils.LangValue(language, "kFRMProperties_Calendar");
                packet.LangCurrentdate = Utils.LangValue(language, "kFRMProperties_Currentdate");
                packet.LangFinishdate = Utils.LangValue(language, "kFRMProperties_Finishdate");
                packet.LangPriority = Utils.LangValue(language, "kFRMProperties_Priority");
                packet.LangSchedulefrom = Utils.LangValue(language, "kFRMProperties_Schedulefrom");
                packet.LangStartdate = Utils.LangValue(language, "kFRMProperties_Startdate");
                // The status-date label may contain a backslash-escaped apostrophe; it is
                // unescaped here before being sent.
                packet.LangStatusdate = Utils.LangValue(language, "kFRMProperties_Statusdate").Replace("\\'", "'");

                // Dates use the "MM/dd/yyyy" pattern; in .NET custom formats the "/" is replaced
                // by the current culture's date separator. The result then goes through
                // Utils.CheckDateCorrection.
                packet.FinishDate = Utils.CheckDateCorrection(projectHeader.FinishDate.ToString("MM/dd/yyyy"));
                packet.StartDate = Utils.CheckDateCorrection(projectHeader.StartDate.ToString("MM/dd/yyyy"));
                packet.Calendar = projectHeader.Calendar.ToString();
                packet.Priority = projectHeader.Priority.ToString();
                packet.StatusDate = Utils.CheckDateCorrection(projectHeader.DateStatus.ToString("MM/dd/yyyy"));

                // StartSoon picks the pair of labels for scheduling from the project start (tasks
                // as soon as possible); otherwise the pair for scheduling from the finish (as late
                // as possible).
                if (projectHeader.StartSoon)
                {
                    packet.ScheduleForm = Utils.LangValue(language, "kFRMProperties_Schedulefrom_start");
                    packet.LabelTask = Utils.LangValue(language, "kFRMProperties_Schedulefrom_soon");
                }
                else
                {
                    packet.ScheduleForm = Utils.LangValue(language, "kFRMProperties_Schedulefrom_finish");
                    packet.LabelTask = Utils.LangValue(language, "kFRMProperties_Schedulefrom_late");
                }

                packet.title = Utils.LangValue(language, "kProject_Information");
                packet.LangClose = Utils.LangValue(language, "kFile_Close");
                packet.LangProjectStatistics = Utils.LangValue(language, "kStatistics");
            }
            catch (Exception e)
            {
                packet.Error = true;
                packet.ErrorMessage = e.Message;
            }

            return packet;
        }

        /// <summary>
        /// Builds the Start Online Presentation dialog. When the session's user is already in a
        /// presentation, its URL and the "in progress" message are returned; in every other case
        /// the URL is empty and the "not started" message is used.
        /// </summary>
        [WebMethod]
        public static InitStartPresentationPacket StartPresentation()
        {
            InitStartPresentationPacket packet = new InitStartPresentationPacket();

            MPPPCL.Mpp.Lang language = Utils.LoadLanguage();

            packet.titleLabel = Utils.LangValue(language, "kShare_StartOnlinePresentation");
            packet.onlinePresentationURLLabel = Utils.LangValue(language, "kShare_OnlinePresentationURL");
            packet.startPresentationButtonText = Utils.LangValue(language, "kShare_StartOnlinePresentation");
            packet.actionButtonLabel = Utils.LangValue(language, "kOK");
            packet.statusLabelSucces = Utils.LangValue(language, "kShare_Start_Message1");
            packet.copyURLButtonText = Utils.LangValue(language, "kShare_CopyURL");

            // The ASP.NET session ID is the key under which PresentationManager keeps each user.
            string sessionId = HttpContext.Current.Session.SessionID;

            if (PresentationManager.Instance.HasUser(sessionId))
            {
                User user = PresentationManager.Instance.GetUser(sessionId);
                if (user.IsInAPresentation)
                {
                    packet.onlinePresentationURLResponse = user.CurrentPresentation.PresentationUrl;
                    packet.statusLabel = Utils.LangValue(language, "kShare_Start_Message2");
                }
                else
                {
                    packet.onlinePresentationURLResponse = "";
                    packet.statusLabel = Utils.LangValue(language, "kShare_Start_Message3");
                }
            }
            else
            {
                packet.onlinePresentationURLResponse = "";
                packet.statusLabel = Utils.LangValue(language, "kShare_Start_Message3");
            }

            return packet;
        }

        /// <summary>
        /// Starts a presentation for this session, or returns the running one's URL. A known user
        /// not in a presentation gets a fresh seed value; an unknown session gets a new User with a
        /// new seed, added to the manager. Errors come back as the message prefixed with "~", so
        /// the client can tell them from a URL by the first character.
        /// </summary>
        [WebMethod]
        public static string StartOnlinePresentation()
        {
            string sessionId = HttpContext.Current.Session.SessionID;
            User user = null;

            if (PresentationManager.Instance.HasUser(sessionId) && PresentationManager.Instance.GetUser(sessionId).IsInAPresentation)
            {
                return PresentationManager.Instance.GetUser(sessionId).CurrentPresentation.PresentationUrl;
            }
            else if (PresentationManager.Instance.HasUser(sessionId))
            {
                user = PresentationManager.Instance.GetUser(sessionId);
                user.Seed = PresentationManager.Instance.NewSeedValue;
            }
            else
            {
                user = new User(sessionId, PresentationManager.Instance.NewSeedValue);
                PresentationManager.Instance.AddUser(user);
            }

            // CanStartNewPresentation is read twice, once for Error and once for ErrorMessage, so
            // both come from separate reads of the property.
            if (user.CanStartNewPresentation.Error)
            {
                return "~" + user.CanStartNewPresentation.ErrorMessage;
            }
            else
            {
                user.StartNewPresentation();

                // After starting, the session's mppFile and lang are replaced with the
                // presentation's, so later calls in this session that read those session entries
                // use the presentation's project and language.
                HttpContext.Current.Session["mppFile"] = user.CurrentPresentation.MppFile;
                HttpContext.Current.Session["lang"] = user.CurrentPresentation.Language;

                string tmp = user.CurrentPresentation.PresentationUrl;
                // The presentation ID is the text after the last '=' in its URL; for a URL ending
                // "?id=abc" that is "abc". If there is no '=', LastIndexOf gives -1 and the whole
                // URL is stored.
                HttpContext.Current.Session["presentationId"] = tmp.Substring(tmp.LastIndexOf('=') + 1);

                // The return value is the proposed URL, not PresentationUrl; the
                // existing-presentation branch above returns PresentationUrl.
                return user.PresentationProposedUrl;
            }
        }

        /// <summary>
        /// Builds the Project Statistics dialog from the task with ID 0: start, finish, duration,
        /// work and cost as actual, baseline, current and remaining values, plus percent complete
        /// and percent work complete. A failure returns the packet with Error set.
        /// </summary>
        [WebMethod]
        public static ProjectStatisticsPacket GetProjectStatisticsPacket()
        {
            ProjectStatisticsPacket projectStatisticsPacket = new ProjectStatisticsPacket();

            try
            {
                MPPPCL.Mpp.Lang language = Utils.LoadLanguage();
                MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language);

                MPPPCL.Mpp.Task currentRow = mppFile.getTaskByID(0);

                projectStatisticsPacket.Statistics = Utils.LangValue(language, "kStatistics");
                projectStatisticsPacket.RowActual = Utils.LangValue(language, "kFRMFormViews_Controls_Actual");
                projectStatisticsPacket.RowActual2 = Utils.LangValue(language, "kFRMFormViews_Controls_Actual");
                projectStatisticsPacket.RowBaseline = Utils.LangValue(language, "kFRMFormViews_Controls_Baseline");
                projectStatisticsPacket.RowBaseline2 = Utils.LangValue(language, "kFRMFormViews_Controls_Baseline");
                projectStatisticsPacket.RowCurrent = Utils.LangValue(language, "kFRMFormViews_Controls_Current");
                projectStatisticsPacket.RowCurrent2 = Utils.LangValue(language, "kFRMFormViews_Controls_Current");
                projectStatisticsPacket.RowRemaining = Utils.LangValue(language, "kFRMStatistics_Remaining");
                projectStatisticsPacket.RowVariance = Utils.LangValue(language, "kTable_Variance");
                projectStatisticsPacket.ColumnCost = Utils.LangValue(language, "kFRMFormViews_ListColumn_Cost");
                projectStatisticsPacket.ColumnDuration = Utils.LangValue(language, "kTaskFieldColumn_Duration");
                projectStatisticsPacket.ColumnFinish = Utils.LangValue(language, "kTaskFieldColumn_Finish");
                projectStatisticsPacket.ColumnStart = Utils.LangValue(language, "kTaskFieldColumn_Start");
                projectStatisticsPacket.ColumnWork = Utils.LangValue(language, "kFRMFormViews_ListColumn_Work");
                projectStatisticsPacket.PercentComplete = Utils.LangValue(language, "kFRMTaskInfo_Gen_PercCompl");
                projectStatisticsPacket.Duration = Utils.LangValue(language, "kFRMFormViews_Controls_Duration");
                projectStatisticsPacket.Work = Utils.LangValue(language, "kFRMStatistics_Work");

                projectStatisticsPacket.StartActual = currentRow.ActualStart.ToString();
                // A null baseline or variance is shown as "NA" for start and finish, but as "0"
                // for duration, work and cost below.
                projectStatisticsPacket.StartBaseline = (currentRow.BaselineStart != null) ? currentRow.BaselineStart.ToString() : "NA";
                projectStatisticsPacket.StartCurrent = currentRow.Start.ToString();
                projectStatisticsPacket.StartVariance = (currentRow.StartVariance != null) ? currentRow.StartVariance.ToString() : "NA";

                projectStatisticsPacket.FinishActual = currentRow.ActualFinish.ToString();
                projectStatisticsPacket.FinishBaseline = (currentRow.BaselineFinish != null) ? currentRow.BaselineFinish.ToString() : "NA";
                projectStatisticsPacket.FinishCurrent = currentRow.Finish.ToString();
                projectStatisticsPacket.FinishVariance = (currentRow.FinishVariance != null) ? currentRow.FinishVariance.ToString() : "NA";

                projectStatisticsPacket.DurationActual = currentRow.ActualDuration.ToString();
                projectStatisticsPacket.DurationBaseline = (currentRow.BaselineDuration != null) ? currentRow.BaselineDuration.ToString() : "0";
                projectStatisticsPacket.DurationCurrent = currentRow.Duration.ToString();
                projectStatisticsPacket.DurationRemaining = currentRow.RemainingDuration.ToString();

                projectStatisticsPacket.WorkActual = currentRow.ActualWork.ToString();
                projectStatisticsPacket.WorkBaseline = (currentRow.BaselineWork != null) ? currentRow.BaselineWork.ToString() : "0";
                projectStatisticsPacket.WorkCurrent = currentRow.Work.ToString();
                projectStatisticsPacket.WorkRemaining = currentRow.RemainingWork.ToString();

                projectStatisticsPacket.CostActual = currentRow.ActualCost.ToString();
                projectStatisticsPacket.CostBaseline = (currentRow.BaselineCost != null) ? currentRow.BaselineCost.ToString() : "0";
                projectStatisticsPacket.CostCurrent = currentRow.Cost.ToString();
                projectStatisticsPacket.CostRemaining = currentRow.RemainingCost.ToString();
                projectStatisticsPacket.DurationValue = currentRow.PercentComplete.ToString();
                projectStatisticsPacket.WorkValue = currentRow.PercentWorkComplete.ToString();
                projectStatisticsPacket.PercentComplete = Utils.LangValue(language, "kFRMTaskInfo_Gen_PercCompl");
                projectStatisticsPacket.OkButton = Utils.LangValue(language, "kFile_Close");
            }
            catch (Exception e)
            {
                projectStatisticsPacket.Error = true;
                projectStatisticsPacket.ErrorMessage = e.Message;

                return projectStatisticsPacket;
            }

            return projectStatisticsPacket;
        }

        /// <summary>
        /// Builds the File Properties dialog: localized labels plus summary values from the project
        /// header, each passed through Utils.GetStringForm with "" as the fallback.
        /// </summary>
        [WebMethod]
        public static FilePropertiesPacket GetFilePropertiesPacket()
        {
            FilePropertiesPacket filePropertiesPacket = new FilePropertiesPacket();

            try
            {
                MPPPCL.Mpp.Lang language = Utils.LoadLanguage();
                MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language);

                filePropertiesPacket.Properties = Utils.LangValue(language, "kFRMProperties");
                filePropertiesPacket.Summary = Utils.LangValue(language, "kFRMProperties_Summary");
                filePropertiesPacket.Contents = Utils.LangValue(language, "kFRMProperties_Contents");
                filePropertiesPacket.Title = Utils.LangValue(language, "kFRMProperties_Title");
                filePropertiesPacket.Subject = Utils.LangValue(language, "kFRMProperties_Subject");
                filePropertiesPacket.Author = Utils.LangValue(language, "kFRMProperties_Author");
                filePropertiesPacket.Manager = Utils.LangValue(language, "kFRMProperties_Manager");
                filePropertiesPacket.Company = Utils.LangValue(language, "kFRMProperties_Company");
                filePropertiesPacket.Category = Utils.LangValue(language, "kFRMProperties_Category");
                filePropertiesPacket.Keywords = Utils.LangValue(language, "kFRMProperties_Keywords");
                filePropertiesPacket.Comments = Utils.LangValue(language, "kFRMProperties_Comments");
                filePropertiesPacket.HyperLink = Utils.LangValue(language, "kFRMProperties_Hyperlink");
                filePropertiesPacket.Document = Utils.LangValue(language, "kFRMProperties_Document");

                string projectTab = mppFile.ProjectHeader.ProjectTab;
                string fileName = mppFile.mFileName;

                // Keeps only the part after the last backslash, e.g. "C:\docs\Plan.mpp" becomes
                // "Plan.mpp"; a name without a backslash is left as it is.
                int backslash = fileName.LastIndexOf('\\');
                if (backslash >= 0)
                    fileName = fileName.Remove(0, backslash + 1);

                // When the project tab equals the file name without its last four characters, the
                // full file name is shown instead. With "Plan.mpp" and tab "Plan", the shown name
                // is "Plan.mpp". The length check keeps Substring from getting a negative length
                // on names shorter than four characters.
                if (fileName.Length >= 4 && projectTab == fileName.Substring(0, fileName.Length - 4))
                    projectTab = fileName;

                filePropertiesPacket.FileName = Utils.GetStringForm(projectTab, "");
                filePropertiesPacket.SubjectValue = Utils.GetStringForm(mppFile.ProjectHeader.Subject, "");
                filePropertiesPacket.AuthorValue = Utils.GetStringForm(mppFile.ProjectHeader.Author, "");
                filePropertiesPacket.ManagerValue = Utils.GetStringForm(mppFile.ProjectHeader.Manager, "");
                filePropertiesPacket.CompanyValue = Utils.GetStringForm(mppFile.ProjectHeader.Company, "");
                filePropertiesPacket.CategoryValue = Utils.GetStringForm(mppFile.ProjectHeader.Category, "");
                filePropertiesPacket.KeywordsValue = Utils.GetStringForm(mppFile.ProjectHeader.Keywords, "");
                filePropertiesPacket.CommentsValue = Utils.GetStringForm(mppFile.ProjectHeader.Comments, "");
                filePropertiesPacket.HyperLinkValue = Utils.GetStringForm(mppFile.ProjectHeader.HyperlinkBase, "");
                filePropertiesPacket.DocumentContents = Utils.GetStringForm(mppFile.ProjectHeader.DocumentContents, "");
            }
            catch (Exception ex)
            {
                filePropertiesPacket.Error = true;
                filePropertiesPacket.ErrorMessage = ex.Message;

                return filePropertiesPacket;
            }

            return filePropertiesPacket;
        }
        #endregion

        /// <summary>
        /// Returns only the localized Open, Cancel and server-link labels for the folder-path
        /// dialog. OpenMppFile is still called inside the try, so a failure there is reported
        /// through Error and ErrorMessage.
        /// </summary>
        [WebMethod]
        public static InitMppFolderPathPacket GetMppFolderPathPacket()
        {
            InitMppFolderPathPacket packet = new InitMppFolderPathPacket();

            try
            {
                MPPPCL.Mpp.Lang language = Utils.LoadLanguage();
                MPPPCL.Mpp.MPPFile mppFile = Utils.OpenMppFile(string.Empty, string.Empty, language);

                packet.Open = Utils.LangValue(language, "kOpen");
                packet.Cancel = Utils.LangValue(language, "kCancel");
                packet.MppFolderPath = Utils.LangValue(language, "kFile_ServerLink");
            }
            catch (Exception e)
            {
                packet.Error = true;
                packet.ErrorMessage = e.Message;

                return packet;
            }

            return packet;
        }
    }
}
