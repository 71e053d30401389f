/*
 * Static web methods on this page serve a browser client: they open, close and check the project
 * file, open sources (password-protected streams, server paths, ODBC), switch views, and build
 * dialog text. Most methods get their working MPPFile by calling Utils.OpenMppFile with empty
 * arguments and get localized text from Lang keys. State passes between calls through the HTTP
 * session: streams for password forms, the compare table, filter and pagination flags, and the
 * file location. Failures are usually caught and returned in the packet's Error and ErrorMessage
 * fields instead of being thrown to the client.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Services;

using  Velvario.Web.AJAX;
using Velvario.Web.View;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;


namespace Velvario.Web
{
	public partial class TViews : System.Web.UI.Page
	{


        /// <summary>
        /// Builds the localized message and button caption for the full-screen notice. Any
        /// exception is returned as an error packet.
        /// </summary>
        [WebMethod]
        public static SuccessPacket FullScreenDialog()
        {
            SuccessPacket sp = new SuccessPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                sp.SuccessMessage = Utils.LangValue(lang, "kWindow_FullScreen_Message");
                sp.extraInfo = Utils.LangValue(lang, "kOK");
            }
            catch (Exception ex)
            {
                sp.Error = true;
                sp.ErrorMessage = ex.Message;
                return sp;
            }

            return sp;
        }



        /// <summary>
        /// The compare and upload methods below pass straight to Views; this class adds no state or
        /// checks to them.
        /// </summary>
        [WebMethod]
        public static ComparePacket CompareLanguage()
        {
            return Views.CompareLanguage();
        }



        [WebMethod]
        public static SuccessPacket StartUploadingCompare(string table)
        {
            return Views.StartUploadingCompare( table );
        }



        [WebMethod]
        public static SuccessPacket StopUploadingCompare()
        {
            return Views.StopUploadingCompare();
        }



        [WebMethod]
        public static string GetPDFPageCount()
        {
            return Views.GetPDFPageCount();
        }



        [WebMethod]
        public static string CompareReport()
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile( String.Empty, String.Empty, lang );

            try
            {
                // The table name is the localized compare-table prefix followed by whatever the
                // session holds under "OpenCompareTable". If that entry is missing, the null
                // string adds nothing and only the prefix is used.
                string table = lang.ValueForKey( "kCompare_Table" ) + (string)HttpContext.Current.Session[ "OpenCompareTable" ];

                // The Task Sheet view, looked up by its localized name, is made to show the
                // compare table with a three-row timescale.
                ViewData viewData = mppFile.Views[ lang.ValueForKey( "kView_Task_Sheet" ) ];
                viewData.Table = new Table( table, false, mppFile.Lang );
                viewData.TableName = viewData.Table.Name;
                viewData.Timescale.HeightRows = 3;


                // The file's task list is replaced in place with the view's tasks. Anything that
                // reads AllTasks afterwards sees only those tasks.
                mppFile.AllTasks.Clear();
                mppFile.AllTasks.AddRange( viewData.AllTasks );

                // On success the client gets the view name. On any exception inside the try it
                // gets the literal "Error". The file lookup above the try is outside this guard.
                return viewData.Name;
            }
            catch
            {

            }
            return "Error";
        }



        [WebMethod]
        public static OpenFilePacket NewFile()
        {
            return ViewManager.OpenFile( string.Empty );
        }



		[WebMethod]
		public static void CloseFile()
		{
  			Views.CloseFile();
			return;
		}


        /// <summary>
        /// Returns true only when a stream is stored under formname, the password matches, and
        /// decrypting and opening succeed. Every exception ends as false.
        /// </summary>
        [WebMethod]
        public static bool CheckPassword(string password, string formname)
        {
            bool ret = false;

            try
            {
                // An earlier request must have stored a MemoryStream under formname and the file
                // name under formname + "name". Without the stream this returns false at once.
                if (HttpContext.Current.Session[formname] != null)
                {
                    Lang lang = Utils.LoadLanguage();
                    Stream fs = (MemoryStream)HttpContext.Current.Session[formname];
                    string name = (string)HttpContext.Current.Session[formname + "name"];

                    // The stored stream is rewound so that MPPPassword reads it from the start,
                    // even if an earlier call left the position elsewhere.
                    fs.Seek(0, SeekOrigin.Begin);

                    EltaVo.MPPPassword mppPassword = new EltaVo.MPPPassword(fs);

                    if (mppPassword.IsCorrect(password))
                    {
                        // From here on the decrypted stream replaces the stored one, and the file
                        // is opened from it under the stored name.
                        fs = (Stream)mppPassword.Decrypt(password);

                        MPPFile mppFile = Utils.OpenMppFile(fs, name, password, lang);
                        mppFile.Project = name;

                        ret = true;
                    }
                }
            }
            catch
            {

            }
            return ret;
        }



		/// <summary>
		/// Builds the open-file packet for the current file. When there is no file, it returns the
		/// packet for an empty file name.
		/// </summary>
		[WebMethod]
		public static OpenFilePacket OpenFile()
		{

            Lang lang = Utils.LoadLanguage();

            SetGlobals(lang);
            

            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);


            if (mppFile != null)
            {
                // The page title is built from the part of Path after the last backslash. For
                // example, a path ending in "\plans\a.mpp" gives "a.mpp".
                OpenFilePacket ofp = ViewManager.OpenFile(mppFile.mFileName);

                String filename = mppFile.Path.Substring(mppFile.Path.LastIndexOf("\\") + 1);

                // A name with a dot after its first character is added to the existing title, as
                // in "Title - a.mpp". Any other name becomes the whole title.
                if (filename.IndexOf(".") > 0)
                {
                    ofp.pageTitle = ofp.pageTitle + " - " + filename;
                    ofp.pageHeader = mppFile.ProjectHeader.ProjectTab;
                }
                else if (filename != null || filename != "")
			    {
                    ofp.pageTitle = filename;
                    ofp.pageHeader = mppFile.ProjectHeader.ProjectTab;
			    }

                // If the session has no file location, a new one of type Unknown is created and
                // committed. An existing location is left as it is.
                FileLocation fileLocation = (FileLocation)HttpContext.Current.Session["fileLocation"];
                if(fileLocation==null){
                    fileLocation = new FileLocation();

                    fileLocation.locationType = FileLocation.FileLocationType.Unknown;
                    fileLocation.Commit();
                }
                

                return ofp;
            }
            else
            {
                return ViewManager.OpenFile( String.Empty );
            }
		}


        /// <summary>
        /// Opening from a URL is delegated to Views.
        /// </summary>
        [WebMethod]
        public static SuccessPacket OpenUrl(string urlAddress)
        {
            return Views.OpenUrl( urlAddress );
        }


        [WebMethod]
        public static SuccessPacket OpenMppFile(string path)
        {
            SuccessPacket sp = new SuccessPacket();
            Stream fs = null;
            string filename = string.Empty;
            string password = "";

            // The file name is the text after the last backslash. A path with no backslash gives
            // the whole path, because LastIndexOf returns -1 and -1 + 1 is 0.
            filename = path.Substring( path.LastIndexOf("\\") + 1 );

            try
            {
                // The path must pass IsServerLinkPath before any file is opened. If it fails, an
                // UnauthorizedAccessException is thrown, and the catch below turns its message
                // into the packet error.
                if (!InitMppFolderPathPacket.IsServerLinkPath(path)) throw new UnauthorizedAccessException("The path is not in a server folder: " + path);
                fs = new StreamReader(path).BaseStream;
              
                Lang lang = Utils.LoadLanguage();
                // The file is opened with an empty password, so this path does not handle
                // protected files. Those go through CheckPassword.
                Utils.OpenMppFile(fs, filename, password, lang);
            }
            catch (Exception ex)
            {
                sp.Error = true;
                sp.ErrorMessage = ex.Message;
                return sp;
            }

            return sp;
        }


        [WebMethod]
        public static InitOpenODBCPacket InitOpenODBC()
        {
            InitOpenODBCPacket sp = new InitOpenODBCPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                // The current file is loaded before the data-source list is filled. The returned
                // MPPFile itself is not used here.
                Utils.OpenMppFile(string.Empty, string.Empty, lang);
                // Utils.FillSourcesList fills the packet's Options and DSN members in place.
                Utils.FillSourcesList( sp.Options, sp.DSN );
            }
            catch (Exception ex)
            {
                sp.Error = true;
                sp.ErrorMessage = ex.Message;
                return sp;
            }

            return sp;
        }


        [WebMethod]
        public static OdbcProjectsPackage ConnectToOdbc(string connectionString)
        {
            OdbcProjectsPackage sp = new OdbcProjectsPackage();

            try
            {
                Lang lang = Utils.LoadLanguage();
                // The connection is tested before any labels are built. When the test fails, the
                // packet carries only the error and no localized captions.
                if( !Utils.TestODBCConnection(connectionString) )
                {
                    sp.Error = true;
                    sp.ErrorMessage = "No connection to ODBC";
                    return sp;
                }

                sp.Title = Utils.LangValue(lang, "kFRMODBC_CP");
                sp.ProjectName = Utils.LangValue(lang, "kFRMODBC_CP_ProjectName");
                sp.Owner = Utils.LangValue(lang, "kFRMODBC_CP_Owner");
                sp.OpenFrom = Utils.LangValue(lang, "kFRMODBC_CP_OpenProject");
                sp.Open = Utils.LangValue(lang, "kOpen");
                sp.LastUpdate = Utils.LangValue(lang, "kFRMODBC_CP_LastUpdate");
                sp.DataSource = Utils.LangValue(lang, "kFRMODBC_DataSource");
                sp.Cancel = Utils.LangValue(lang, "kCancel");

                // GetODBCProjects fills sp.Projects in place. When it returns false, the same
                // error text as a failed connection test is sent, and the labels already set are
                // kept.
                if( !Utils.GetODBCProjects( connectionString, sp.Projects ) )
                {
                    sp.Error = true;
                    sp.ErrorMessage = "No connection to ODBC";
                    return sp;
                }
            }
            catch (Exception ex)
            {
                sp.Error = true;
                sp.ErrorMessage = ex.Message;
                return sp;
            }

            return sp;
        }


        [WebMethod]
        public static SuccessPacket OpenMppFromOdbc(string id, string dataSource)
        {
            SuccessPacket sp = new SuccessPacket();

            try
            {
                // The numeric project id, in parentheses, is inserted right after the first four
                // characters, the length of "DSN=". For example, "DSN=Plans" with id "7" becomes
                // "DSN=(7)Plans". A non-numeric id makes int.Parse throw, and the catch returns
                // that message.
                dataSource = dataSource.Insert( "DSN=".Length, "(" + int.Parse(id) + ")" );
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(dataSource, string.Empty, lang);
                // A null file is reported as an error, not thrown.
                if( mppFile == null )
                {
                    sp.ErrorMessage = "Null mpp";
                    sp.Error = true;
                    return sp;
                }
            }
            catch (Exception ex)
            {
                sp.ErrorMessage = ex.Message;
                sp.Error = true;
                return sp;
            }

            return sp;
        }




        /// <summary>
        /// Returns the string "true" when the file exists and is editable. Otherwise it returns the
        /// localized save message, which the client can show.
        /// </summary>
        [WebMethod]
        public static string IsEditable()
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang );

            if (mppFile == null || !mppFile.IsEditable)
            {
                return lang.ValueForKey("kUpdate_Save_Msg");
            }
            else
            {
                return "true";
            }

        }






        [WebMethod]
        public static void SetFieldValue(string id, string info)
        {

            Views.SetFieldValue(id, info);

        }


        [WebMethod]
        public static string ChangesWereMade()
        {
            return Views.ChangesWereMade();
        }

        [WebMethod]
        public static string GetGanttName()
        {
            return Views.GetGanttName();
        }


        /// <summary>
        /// Makes the named view active, picks its filter, rebuilds its filtered and sorted item
        /// lists, and then calls the initializer for its screen type. Errors inside the try end up
        /// in the packet.
        /// </summary>
        [WebMethod]
        public static SwitchViewPacket SwitchUpperView( string viewName )
        {
            SwitchViewPacket svp = new SwitchViewPacket();
            // The session entries "presentationId" and "presentationName" are read with ToString
            // before the try, so both must be present. A non-empty id marks the packet as coming
            // from a presentation, and a missing name adds "NeedsId".
            if (!String.IsNullOrEmpty(HttpContext.Current.Session["presentationId"].ToString()))
            {
                svp.IsPacketFromPresentation = true;
                if (String.IsNullOrEmpty(HttpContext.Current.Session["presentationName"].ToString()))
                {
                    svp.CustomInfo = "NeedsId";
                }
            }

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);

                ViewData viewData = mppFile.Views[ viewName ];

                // When the Task Sheet is in task-update mode but the session flag "OnTaskUpdate"
                // is false, the view goes back to the "Entry" table and leaves update mode. The
                // check needs the flag to be present.
                if (viewData != null && HttpContext.Current.Session["OnTaskUpdate"] != null &&	viewData.Name == Utils.LangValue(lang, "kView_Task_Sheet") 
					&& !(bool)HttpContext.Current.Session["OnTaskUpdate"] && viewData.IsTaskUpdate) 
				{
                    viewData.Table = new Table( "Entry", false, lang );
                    viewData.TableName = viewData.Table.Name;
                    viewData.IsTaskUpdate = false;
                }

                mppFile.ActiveViewData = viewData;

                // The view is assigned first and checked afterwards, so an unknown name leaves
                // ActiveViewData null when the exception is thrown.
                if (mppFile.ActiveViewData == null)
                    throw new Exception("The view name '" + viewName + "' does not exist in the file.");

                bool isGanttChart;
                Filter projectFilter = null;

                // Both session flags must hold booleans; a missing entry throws here.
                // "isSwitchFilter" decides whether the filter comes from the file default or from
                // the view's own FilterName.
                bool bIsSwitchFilter = (bool)HttpContext.Current.Session["isSwitchFilter"];
                bool bIsHighlightFilter = (bool)HttpContext.Current.Session["isHighlightFilter"];
                // Among filters whose type matches the view's items, the last one with a matching
                // name becomes projectFilter. The view's filter name is used when isSwitchFilter
                // is set, and the file's default filter name when it is not.
                foreach (Filter f in mppFile.Filters)
                {
                    if (f.Type == viewData.ItemsType)
                    {
                        if (!bIsSwitchFilter && f.Name == mppFile.DefaultFilterName)
                            projectFilter = f;

                        if (bIsSwitchFilter && f.Name == viewData.FilterName)
                            projectFilter = f;
                    }

                    // A view with no filter gets the first matching-type filter that has no rows.
                    // Once one is set, Filter is no longer null, so later filters are not
                    // considered.
                    if (viewData.Filter == null && f.Type == viewData.ItemsType)
                    {
                        if (f.Rows.Count == 0)
                        {
                            viewData.Filter = f;
                            viewData.Highlight = viewData.HighlightFilter;
                        }
                    }
                }


                // Timeline views keep the filter they already have. Every other view takes
                // projectFilter, and highlighting follows the session flag.
                if (projectFilter != null && viewData.ScreenType != ScreenTypes.Timeline)
                {
                    viewData.Filter = projectFilter;
                    viewData.FilterName = projectFilter.Name;

                    if (bIsHighlightFilter)
                        viewData.Highlight = true;
                    else
                        viewData.Highlight = false;
                }


                // Each view switch resets the outline level. When "Pagination_Reset" is true, the
                // page goes back to 1. When it is false, the page is kept this once and the flag
                // is set back to true.
                HttpContext.Current.Session["OutlineLevel"] = 0;
                if ((bool)HttpContext.Current.Session["Pagination_Reset"])
                    HttpContext.Current.Session["Pagination_CurrentPage"] = 1;
                else
                    HttpContext.Current.Session["Pagination_Reset"] = true;

                if (viewData.ItemsType == ClassType.Task)
                {
                    if (viewData.ScreenType != ScreenTypes.Timeline)
                    {
                        // The file's own task list is cloned, so removing external or summary
                        // tasks below changes only the view's copy.
                        ArrayList all = (ArrayList)mppFile.AllTasks.Clone();
                        ArrayList removeExternalPredecessor = new ArrayList();

                        // When either external-link display is off, external tasks are collected
                        // if they are predecessors while predecessors are hidden, or successors
                        // while successors are hidden.
                        if (!mppFile.ProjectHeader.ShowExternalPredecessors || !mppFile.ProjectHeader.ShowExternalSuccessors)
                        {
                            foreach (Task task in all)
                            {
                                if (task.ExternalTask.Bool)
                                {
                                    if (((bool)task.ExternalPredecessor &&
                                         !mppFile.ProjectHeader.ShowExternalPredecessors)
                                            ||
                                        ((bool)task.ExternalSuccessor &&
                                         !mppFile.ProjectHeader.ShowExternalSuccessors))
                                    {
                                        removeExternalPredecessor.Add(task);
                                    }
                                }
                            }
                        }

                        // External tasks with a negative VisibleID are always collected, whatever
                        // the header settings. A task that was already collected can be added
                        // twice, which is harmless because Remove just finds nothing the second
                        // time.
                        foreach (Task task in all)
                        {
                            if (task.ExternalTask.Bool && task.VisibleID < 0)
                            {
                                removeExternalPredecessor.Add(task);
                            }
                        }


                        if (removeExternalPredecessor.Count > 0)
                        {
                            foreach (Task task in removeExternalPredecessor)
                            {
                                all.Remove(task);
                            }
                        }

                        ArrayList allTasks = all;
                        // The task with unique ID 0 is dropped from the view's list when the
                        // summary task is hidden and the file holds that ID.
                        if (!mppFile.ProjectHeader.ShowProjectSummaryTask && mppFile.TasksUniqueIDs.Contains(0))
                        {
                            Task taskProject = (Task)mppFile.TasksUniqueIDs[0];
                            allTasks.Remove(taskProject);
                        }

                        // The view gets two separate copies of the filtered-down list: one as
                        // AllTasks and one as the base list for sort-and-filter.
                        viewData.AllTasks = (ArrayList)allTasks.Clone();
                        viewData.m_allTasksViewsSortFilter = (ArrayList)allTasks.Clone();

                        SortFunctions sort = new SortFunctions(viewData.ItemsType, mppFile);
                        sort.Sort(viewData);
                        // From here the work uses a copy of the sorted order that
                        // SortFunctions.Sort left in AllItemsSorted.
                        allTasks = (ArrayList)viewData.AllItemsSorted.Clone();
                        // With highlighting on, every sorted task stays visible, and the ones the
                        // filter matches are tagged with the view name in Highlighted. Without
                        // highlighting, the filter's result becomes the visible list, and the view
                        // name is removed from those tasks' Highlighted.
                        if (viewData.Highlight)
                        {
                            ArrayList highLight = viewData.Filter.FilterList(allTasks, viewData.Highlight, viewData.Name);
                            viewData.m_allTasksViewsFilter = allTasks;
                            viewData.AllItems = allTasks;
                            foreach (Task task in highLight)
                                task.Highlighted.Add(viewData.Name);
                        }
                        else
                        {
                            viewData.m_allTasksViewsFilter = viewData.Filter.FilterList(allTasks,viewData.Highlight, viewData.Name);
                            viewData.AllItems = allTasks;
                            foreach (Task tmpTask in viewData.m_allTasksViewsFilter)
                                tmpTask.Highlighted.Remove(viewData.Name);
                        }


                        // The auto-filter list starts as a copy of the filtered list, so later
                        // auto-filtering does not change m_allTasksViewsFilter.
                        viewData.m_allTasksViewsSortFilterAutoFilter = (ArrayList)viewData.m_allTasksViewsFilter.Clone();
                    }
                }
                else
                {
                    // Resource views are sorted the same way but skip the external-task and
                    // summary-task pruning.
                    SortFunctions sort = new SortFunctions(viewData.ItemsType, mppFile);
                    sort.Sort(viewData);
                    ArrayList allResources = (ArrayList)viewData.AllItemsSorted.Clone();
                    if (viewData.Highlight)
                    {
                        // With highlighting on, AllResources keeps every sorted resource, and the
                        // filter's matches are tagged with the view name.
                        viewData.m_allResourcesViewsSortFilter = viewData.Filter.FilterList(allResources, viewData.Highlight, viewData.Name);

                        ArrayList highLight = viewData.m_allResourcesViewsSortFilter;
                        viewData.AllResources = allResources;
                        viewData.AllItems = allResources;
                        foreach (Resource r in highLight)
                            r.Highlighted.Add(viewData.Name);
                    }
                    else
                    {
                        // Without highlighting, AllResources becomes the filtered list, while
                        // AllItems still holds every sorted resource.
                        viewData.m_allResourcesViewsSortFilter = viewData.Filter.FilterList(allResources, viewData.Highlight, viewData.Name);	
                        viewData.AllResources = viewData.m_allResourcesViewsSortFilter;
                        viewData.AllItems = allResources;
                        foreach (Resource r in viewData.AllResources)
                            r.Highlighted.Remove(viewData.Name);
                    }
                }

                // Gantt, table and resource-sheet screens need a table. A view whose table is gone
                // fails with the localized message, with its table name put in place of $TABLE$.
                isGanttChart = viewData.ScreenType == ScreenTypes.Gantt || viewData.ScreenType == ScreenTypes.Table || viewData.ScreenType == ScreenTypes.ResourceSheet;
                if (isGanttChart && viewData.Table == null)
                    throw new Exception(mppFile.Lang.ValueForKeyJS("kTable_Deleted").Replace("$TABLE$", viewData.TableName));

                // Resource data is reprocessed before any resource view is initialized.
                if (viewData.ItemsType == ClassType.Resource)
                    mppFile.reprocessResourceData();

                // Each screen type gets its own initializer, and the initializer's packet replaces
                // svp. The three task-form types share one initializer, and the two resource-form
                // types share another. Any other type throws "View not implemented yet."
                switch (viewData.ScreenType)
                {
                    case ScreenTypes.Table:
                        svp = ViewManager.InitializeTaskSheet(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.Gantt:
                        svp = ViewManager.InitializeGanttChart(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.ResourceSheet:
                        svp = ViewManager.InitializeResourceSheet(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.Network:
                        svp = ViewManager.InitializeNetworkDiagram(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.ResourceGraph:
                        svp = ViewManager.InitializeResourceGraph(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.ResourceUsage:
                        svp = ViewManager.InitializeResourceUsage(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.TaskUsage:
                        svp = ViewManager.InitializeTaskUsage(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.TeamPlanner:
                        svp = ViewManager.InitializeTeamPlanner(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.Timeline:
                        svp = ViewManager.InitializeTimeline(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.Calendar:
                        svp = ViewManager.InitializeCalendar(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.TaskForm:
                        svp = ViewManager.InitializeTaskForm(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.TaskView:
                        svp = ViewManager.InitializeTaskForm(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.TaskDetail:
                        svp = ViewManager.InitializeTaskForm(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.ResourceForm:
                        svp = ViewManager.InitializeResourceForms(mppFile, viewData, viewData.FilterName);
                        break;

                    case ScreenTypes.ResourceView:
                        svp = ViewManager.InitializeResourceForms(mppFile, viewData, viewData.FilterName);
                        break;

                    default:
                        throw new Exception("View not implemented yet.");
                }

                // The file's ID is stamped on the packet only after the initializer succeeds.
                svp.mppID = mppFile.ID.ToString();
            }

            catch (Exception ex)
            {
                svp.Error = true;
                svp.ErrorMessage = ex.Message;
            }
            return svp;
		}
        
        

        /// <summary>
        /// Returns the localized dialog labels and every view name in the file, sorted with
        /// NamesComparer.
        /// </summary>
        [WebMethod]
        public static MoreViewsPacket MoreViewNames()
        {
            MoreViewsPacket mvp = new MoreViewsPacket();

            try
            {
                Lang lang = Utils.LoadLanguage();
                MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);

                mvp.title = Utils.LangValue(lang, "kView_MoreViews");
                mvp.applyString = Utils.LangValue(lang, "kApply");
                mvp.closeString = Utils.LangValue(lang, "kCancel");
                mvp.viewString = Utils.LangValue(lang, "kView");

                // The dictionary keys are copied into an array so that Array.Sort can order them.
                string[] names = new string[ mppFile.Views.Keys.Count ];
                int i = 0;

                foreach( string key in mppFile.Views.Keys )
                {
                    names[i] = key;
                    i++;
                }

                Array.Sort( names, new NamesComparer() );
                mvp.viewNames = names;
            }
            catch (Exception ex)
            {
                mvp.Error = true;
                mvp.ErrorMessage = ex.Message;
            }

            return mvp;
        }
        

        /// <summary>
        /// The lower pane shows the Resource Form for resource views and the Task Form for every
        /// other item type. It needs an active view.
        /// </summary>
        [WebMethod]
        public static string GetLowerViewName()
        {
            Lang lang = Utils.LoadLanguage();
            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            ViewData viewData = mppFile.ActiveViewData;
            ClassType classType = viewData.ItemsType;


            if (classType == ClassType.Resource)
                return lang.ValueForKey("kView_Resource_Form");
            else
                return lang.ValueForKey("kView_Task_Form");
        }



        /// <summary>
        /// Lists the titles of the active table's columns for the hide-column dialog. Columns whose
        /// FieldType is 65535 are skipped, and so is the first remaining column.
        /// </summary>
        [WebMethod]
        public static HideColumnPacket HideColumnModel()
        {
            HideColumnPacket packet = new HideColumnPacket();
            Lang lang = Utils.LoadLanguage();

            packet.titleLabel = Utils.LangValue(lang, "kFRMInsertColumn_HideColumn");
            packet.actionButtonLabel = Utils.LangValue(lang, "kOK");
            packet.cancelButtonLabel = Utils.LangValue(lang, "kCancel");

            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);

            ViewData viewData = mppFile.ActiveViewData;
            ClassType classType = viewData.ItemsType;
            string columnName = "";
            bool firstWasIndicator = true;
            foreach(Column c in viewData.Table.Columns)
            {
                // Because the skipped columns are left out of the list, positions in
                // packet.columns do not match raw column indexes. HideColumnAtIndex converts
                // between the two.
                if(c.FieldType != 65535)
                {
                    if(firstWasIndicator)
                    {
                        firstWasIndicator = false;
                    }
                    else
                    {

                        // A column's own title wins. Otherwise the name comes from the task or
                        // resource column definitions for its FieldType, using the custom name
                        // when there is one.
                        if(c.Title != null && c.Title != string.Empty)
					    {
						    columnName = c.Title;
					    }
					    else if (classType == ClassType.Task)
					    {
                            ColumnTitle taskColumn = mppFile.ColumnsTask[c.FieldType];
                            if (taskColumn.HasCustom)
            					columnName = taskColumn.CustomName;
                            else
                                columnName = taskColumn.Name;
					    }
					    else
					    {
						    ColumnTitle resourceColumn = mppFile.ColumnsResource[c.FieldType];
						    if (resourceColumn.HasCustom)
							    columnName = resourceColumn.CustomName;
						    else
							    columnName = resourceColumn.Name;
					    }

                        packet.columns.Add(columnName);
                    }
                }
            }

            return packet;
        }

        /// <summary>
        /// Removes the column at the position shown in the HideColumnModel list.
        /// </summary>
        [WebMethod]
        public static void HideColumnAtIndex(int columnIndex)
        {
            Lang lang = Utils.LoadLanguage();

            MPPFile mppFile = Utils.OpenMppFile(String.Empty, String.Empty, lang);
            ViewData viewData = mppFile.ActiveViewData;
            // The offset counts a leading column whose FieldType is 65535 and then adds 1 for the
            // first listed-but-skipped column. For example, with columns [65535, A, B, C] the list
            // shows B and C, and index 0 removes Columns[1 + 0 + 1], which is B.
            int ignoreIndicator = ((Column)viewData.Table.Columns[0]).FieldType == 65535 ? 1 : 0;
            viewData.Table.Columns.RemoveAt(ignoreIndicator + columnIndex + 1);
        }
        

    }
}
