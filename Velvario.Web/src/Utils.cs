using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data.Odbc;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using EltaVo;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using Velvario.Web.Print.Gantt_Chart;
using ArrayList = Velvario.MPPPCL.Support.Collections.ArrayList;

namespace Velvario.Web
{
    /// <summary>
    /// The site's shared helpers: language and theme, opening the plan into the session, dates and
    /// pixels of the Gantt chart, the items a view shows, the link lines of the Gantt chart,
    /// colours and images, and the CSV and PowerPoint exports.
    /// </summary>
    public static class Utils
    {
        /// <summary>The rows the Gantt chart's bars and links are laid out in, in pixels.</summary>
        public const int GanttRowHeight = 21;

        static HttpSessionState Session
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }

        /// <summary>A file or folder of the site (Languages, Files\Mpp ...).</summary>
        static string SitePath(string relative)
        {
            return Path.Combine(HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory, relative);
        }

        #region Language and look

        /// <summary>The session's language, loaded on first use from web.config's Language.</summary>
        public static Lang LoadLanguage()
        {
            HttpSessionState session = Session;
            Lang lang = session == null ? null : session["language"] as Lang;
            if (lang == null)
            {
                lang = LoadLanguage(ConfigurationManager.AppSettings["Language"]);
                if (session != null && lang != null)
                {
                    session["language"] = lang;
                    session["languageName"] = lang.ShortLanguage;
                }
            }
            return lang;
        }

        /// <summary>
        /// The language of Languages\&lt;name&gt;.lang, or else of the language file whose language or
        /// short name is <paramref name="name"/>; null when there is none.
        /// </summary>
        public static Lang LoadLanguage(string name)
        {
            string folder = SitePath("Languages");
            string path = Path.Combine(folder, (name ?? "") + ".lang");
            Lang lang = new Lang();
            if (File.Exists(path))
            {
                lang.LoadLangFile(StreamUtils.GetReadStream(path));
                return lang;
            }
            foreach (string file in Directory.GetFiles(folder, "*.lang"))
            {
                lang.LoadLangFile(StreamUtils.GetReadStream(file));
                if (string.Equals(lang.Language, name, StringComparison.OrdinalIgnoreCase) || string.Equals(lang.ShortLanguage, name, StringComparison.OrdinalIgnoreCase))
                {
                    return lang;
                }
            }
            return null;
        }

        /// <summary>The text of a language key (the key itself when the language has none).</summary>
        public static string LangValue(Lang lang, string key)
        {
            return lang == null ? key : lang.ValueForKey(key);
        }

        /// <summary>The text of a language key with its apostrophes escaped, to go inside a quoted script string.</summary>
        public static string LangValueAp(Lang lang, string key)
        {
            return LangValue(lang, key).Replace("'", "\\'");
        }

        public static void SetLanguageCookie(HttpResponse response, string lang)
        {
            HttpCookie cookie = new HttpCookie("language", lang);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            response.Cookies.Add(cookie);
        }

        /// <summary>Makes the language the page's session language (the admin page's default language).</summary>
        public static void SetLanguage(Page page, string name)
        {
            Lang lang = LoadLanguage(name);
            if (lang != null)
            {
                page.Session["language"] = lang;
                page.Session["languageName"] = lang.ShortLanguage;
                SetLanguageCookie(page.Response, lang.ShortLanguage);
            }
        }

        static readonly string[] ThemeNames = { "StandardRibbon", "Standard", "XPBlue", "XPSilver", "XPGreen" };
        static readonly string[] ThemeHeaderColors = { "#DFE9F5", "#ECE9D8", "#C3DAF9", "#E3E3EC", "#E6EBCB" };

        /// <summary>Makes the theme the session's (sTheme, sThemePath, header_rgb); an unknown theme throws.</summary>
        public static void LoadTheme(string theme)
        {
            int index = Array.IndexOf(ThemeNames, theme);
            if (index < 0)
            {
                throw new ArgumentException("Unknown theme \"" + theme + "\".");
            }
            HttpSessionState session = Session;
            session["sTheme"] = theme;
            session["sThemePath"] = "Themes/" + theme + "/";
            session["header_rgb"] = ThemeHeaderColors[index];
        }

        /// <summary>True when the PIN is the site's PIN (web.config PIN; none set accepts none).</summary>
        public static bool CheckPIN(string pin)
        {
            string expected = ConfigurationManager.AppSettings["PIN"];
            return !string.IsNullOrEmpty(expected) && pin == expected;
        }

        #endregion

        #region Opening

        /// <summary>
        /// The plan at <paramref name="path"/>, kept in the session as "mppFile": an empty path (or
        /// the open plan's own name) gives the session's plan; "MSPCID=(n)" loads project n through
        /// the session's Project Server connection; "DSN=(n)name;..." project n of an allowed ODBC data
        /// source; an upload id the uploaded file; otherwise a file on the server or a web address.
        /// </summary>
        public static MPPFile OpenMppFile(string path, string password, Lang lang)
        {
            HttpSessionState session = Session;
            MPPFile current = session == null ? null : session["mppFile"] as MPPFile;
            if (string.IsNullOrEmpty(path) || (current != null && (path == current.mFileName || path == current.Path)))
            {
                return current;
            }
            // A plan without views of its own takes the template's (TViews.SetGlobals), loaded before the first plan is read.
            if (MPPFile.Global == null) TViews.SetGlobals(lang);
            if (path.StartsWith("MSPCID=(", StringComparison.Ordinal))
            {
                int id = int.Parse(path.Substring(8, path.IndexOf(')') - 8));
                MPPCentral central = (MPPCentral)session["MSPCentral"];
                MPPFile file = new MPPFile(path, 0, lang);
                file.OptionsViewDate = new OptionsViewDate(lang);
                central.LoadMSPCentral(file, id);
                file.Project = central.GetProjectName(id);
                return Opened(file);
            }
            if (path.StartsWith("DSN=(", StringComparison.Ordinal))
            {
                int close = path.IndexOf(')');
                return OpenOdbcProject(path, int.Parse(path.Substring(5, close - 5), CultureInfo.InvariantCulture), "DSN=" + path.Substring(close + 1), password, lang);
            }
            Stream stream = HttpContext.Current == null ? null : (HttpContext.Current.Application[path] ?? HttpContext.Current.Cache[path]) as MemoryStream;
            if (stream == null && File.Exists(SitePath(Path.Combine("Files", "Mpp", path))))
            {
                stream = StreamUtils.GetReadStream(SitePath(Path.Combine("Files", "Mpp", path)));
            }
            if (stream == null)
            {
                if (path.StartsWith("\\\\", StringComparison.Ordinal) && session != null && !true.Equals(session["AllowNetworkPaths"]))
                {
                    throw new UnauthorizedAccessException("Network paths are not allowed: " + path);
                }
                stream = StreamUtils.GetReadStream(path);
            }
            stream.Position = 0;
            return OpenMppFile(stream, path, password, lang);
        }

        /// <summary>Reads a plan from a stream (a protected one with its password) and makes it the session's plan.</summary>
        public static MPPFile OpenMppFile(Stream stream, string name, string password, Lang lang)
        {
            if (MPPFile.Global == null) TViews.SetGlobals(lang);
            // A plan sent while Compare, Links Between Projects or the resource pool waits for the other plan goes to the open plan.
            if (Session != null && Session["mppFile"] != null && (Views.OpenForCompare(stream, name) || OpenForLinks(stream, name, lang) || OpenForPool(stream, name, lang)))
            {
                return (MPPFile)Session["mppFile"];
            }
            MemoryStream plan = new MemoryStream();
            stream.CopyTo(plan);
            plan.Position = 0;
            MPPPassword protection = new MPPPassword(plan);
            if (!protection.IsCorrect(password) && Session != null)
            {
                // A protected plan opens with its password: kept under its name for CheckPassword,
                // which the page's script calls with the password it then asks for.
                plan.Position = 0;
                Session[name] = plan;
                Session[name + "name"] = name;
            }
            return Opened(new MPPFile((Stream)protection.Decrypt(password), name, lang, false));
        }

        /// <summary>
        /// After StartUploadingLinksPool: the plan sent is the other project of the chosen external
        /// task (its ID in the dialog's predecessors or successors): the links to that project are
        /// compared with it. False when no such plan is awaited.
        /// </summary>
        static bool OpenForLinks(Stream stream, string name, Lang lang)
        {
            if (!true.Equals(Session["OpenLinksBetweenStarted"]))
            {
                return false;
            }
            Session["OpenLinksBetweenStarted"] = false;
            MPPFile file = (MPPFile)Session["mppFile"];
            MPPFile other = new MPPFile(stream, name, lang, true);
            other.OptionsViewDate = file.OptionsViewDate;
            LinkType type = 0.Equals(Session["LinksBetweenProjectType"]) ? LinkType.Predecessor : LinkType.Successor;
            string project = null;
            List<ExternalLink> links = new List<ExternalLink>();
            foreach (ExternalLinkedTask linked in file.ExternalLinkedTasks.GetValueList())
            {
                foreach (ExternalLink link in linked.ExternalLinks)
                {
                    links.Add(link);
                    if (link.Type == type && link.LocalTask.ID.ToString() == Convert.ToString(Session["LinksBetweenProjectValue"]))
                    {
                        project = link.LocalTask.ExternalProjectPath;
                    }
                }
            }
            foreach (ExternalLink link in links)
            {
                if (project != null && link.LocalTask.ExternalProjectPath == project)
                {
                    link.RecomputeDifferences(other);
                }
            }
            return true;
        }

        /// <summary>
        /// After StartUploadingResourcePool: the plan sent (found on the server or uploaded) is the resource
        /// pool of the open plan, which takes it in. False when no pool is awaited.
        /// </summary>
        static bool OpenForPool(Stream stream, string name, Lang lang)
        {
            bool awaited = true.Equals(Session["OpenResourcePoolStarted"]);
            Session["OpenResourcePoolStarted"] = false;
            if (awaited)
            {
                ((MPPFile)Session["mppFile"]).OpenResourcePool(new MPPFile(stream, name, lang, true));
            }
            return awaited;
        }

        /// <summary>
        /// The user's date format, the links to other projects, then the plan goes into the session, with no
        /// project percent complete recorded yet for the saves' progress tracking (-1).
        /// </summary>
        static MPPFile Opened(MPPFile file)
        {
            int dateFormat;
            HttpCookie cookie = HttpContext.Current == null ? null : HttpContext.Current.Request.Cookies["OptionsDateFormat"];
            if (cookie != null && int.TryParse(cookie.Value, out dateFormat))
            {
                file.OptionsViewDate.Default = dateFormat;
            }
            ExternalTasks.ComputeExternalDifferences(file);
            if (Session != null)
            {
                Session["mppFile"] = file;
                Session["oldProjectPercent"] = -1;
            }
            return file;
        }

        /// <summary>
        /// Inserts the projects that the session's plan inserts (when LoadSubprojects is on): the
        /// tasks of each subproject file found go below its task, one outline level deeper. The
        /// passwords are for binary files, which are not read; Project XML has none.
        /// </summary>
        public static void OpenMPPSubprojects(System.Collections.SortedList passwords)
        {
            HttpSessionState session = Session;
            MPPFile file = session == null ? null : session["mppFile"] as MPPFile;
            if (file == null || false.Equals(session["LoadSubprojects"]))
            {
                return;
            }
            int uniqueId = 0;
            foreach (Task task in file.AllTasks)
            {
                uniqueId = Math.Max(uniqueId, task.UniqueID);
            }
            foreach (Task task in file.AllTasks.ToArray())
            {
                if (task.IsNull || !task.IsSubproject || task.IsSubprojectLoaded || task.SubPrjInfo == null)
                {
                    continue;
                }
                FileInfo info = MPPSubproject.GetFileInfo(task);
                if (!info.Exists)
                {
                    continue;
                }
                MPPFile sub = new MPPFile(StreamUtils.GetReadStream(info.FullName), info.FullName, file.Lang, true);
                int at = file.AllTasks.IndexOf(task) + 1;
                foreach (Task subTask in sub.AllTasks.ToArray())
                {
                    if (subTask.UniqueID == 0 && !subTask.IsNull)
                    {
                        continue;
                    }
                    subTask.OutlineLevel += task.OutlineLevel;
                    subTask.UniqueID = ++uniqueId;
                    subTask.ParentFile = file;
                    file.AllTasks.Insert(at++, subTask);
                    file.TasksUniqueIDs[subTask.UniqueID] = subTask;
                }
                task.IsSubprojectLoaded = true;
            }
        }

        /// <summary>
        /// The links of the plan's tasks with tasks of other projects for the Links Between Projects
        /// dialog: one item a link, predecessors and successors apart, and whether there are any.
        /// </summary>
        public static void ProcessDifferences(MPPFile file, ref bool hasExternalSuccessors, ref bool hasExternalPredecessors, ArrayList successors, ArrayList predecessors)
        {
            foreach (ExternalLinkedTask linked in file.ExternalLinkedTasks.GetValueList())
            {
                foreach (ExternalLink link in linked.ExternalLinks)
                {
                    Task task = link.LocalTask;
                    bool predecessor = link.Type == LinkType.Predecessor;
                    ExternalLinkListViewItem item = new ExternalLinkListViewItem();
                    item.ID = task.ID.ToString();
                    item.Task = task.Name;
                    item.Type = link.Relation == null ? "FS" : link.Relation.Type.ToString();
                    item.Date = (predecessor ? task.Finish : task.Start).ToString();
                    item.Complete = task.PercentComplete == null ? "" : task.PercentComplete.ToString();
                    item.Differeces = link.IsNew ? LangValue(file.Lang, "kFRMExternalLinks_NewLink") : string.Join(", ", link.Differences.ToArray());
                    if (predecessor)
                    {
                        predecessors.Add(item);
                        hasExternalPredecessors = true;
                    }
                    else
                    {
                        successors.Add(item);
                        hasExternalSuccessors = true;
                    }
                }
            }
        }

        #endregion

        #region ODBC

        /// <summary>
        /// The data sources the settings allow, for the Open from ODBC dialog: their names and their
        /// connection strings ("DSN=name").
        /// </summary>
        public static void FillSourcesList(ArrayList options, ArrayList dsn)
        {
            foreach (string name in AllowedSources())
            {
                options.Add(name);
                dsn.Add("DSN=" + name);
            }
        }

        /// <summary>True when the connection string names an allowed data source and it connects.</summary>
        public static bool TestODBCConnection(string connectionString)
        {
            string allowed = AllowedConnection(connectionString);
            if (allowed == null)
            {
                return false;
            }
            try
            {
                using (OdbcConnection connection = new OdbcConnection(allowed))
                {
                    connection.Open();
                }
                return true;
            }
            catch (OdbcException)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the projects that the data source holds in Microsoft Project's database layout
        /// (MSP_PROJECTS) as OdbcEntryItems; false when the source isn't allowed or can't be read.
        /// </summary>
        public static bool GetODBCProjects(string connectionString, ArrayList projects)
        {
            string allowed = AllowedConnection(connectionString);
            if (allowed == null)
            {
                return false;
            }
            try
            {
                using (OdbcConnection connection = new OdbcConnection(allowed))
                {
                    connection.Open();
                    foreach (OdbcDataReader row in OdbcRows(connection, "SELECT PROJ_ID, PROJ_NAME, PROJ_PROP_AUTHOR, PROJ_LAST_SAVED FROM MSP_PROJECTS ORDER BY PROJ_NAME", null))
                    {
                        OdbcEntryItem item = new OdbcEntryItem();
                        item.ID = MPPCentral.GetInt32(row, "PROJ_ID").ToString(CultureInfo.InvariantCulture);
                        item.ProjectName = MPPCentral.GetText(row, "PROJ_NAME");
                        item.Owner = MPPCentral.GetText(row, "PROJ_PROP_AUTHOR");
                        item.LastUpdated = row["PROJ_LAST_SAVED"] is DateTime ? ((DateTime)row["PROJ_LAST_SAVED"]).ToString(CultureInfo.CurrentCulture) : "";
                        projects.Add(item);
                    }
                }
                return true;
            }
            catch (OdbcException)
            {
                return false;
            }
        }

        /// <summary>
        /// The data sources of this machine (cached in Application["DSN"]) that the settings allow:
        /// every one with ODBC_USE "Yes", otherwise those named in ODBC_ALLOWED_DSN_LIST.
        /// </summary>
        static List<string> AllowedSources()
        {
            HttpApplicationState application = HttpContext.Current.Application;
            System.Collections.SortedList sources = application["DSN"] as System.Collections.SortedList;
            if (sources == null)
            {
                application["DSN"] = sources = new System.Collections.SortedList(StringComparer.OrdinalIgnoreCase);
            }
            lock (sources)
            {
                if (sources.Count == 0)
                {
                    ReadDataSources(sources);
                }
            }
            bool all = string.Equals(application["ODBC_USE"] as string, "Yes", StringComparison.OrdinalIgnoreCase);
            List<string> allowed = new List<string>(((application["ODBC_ALLOWED_DSN_LIST"] as string) ?? "").Split(','));
            List<string> names = new List<string>();
            foreach (string name in sources.Keys)
            {
                if (all || allowed.Exists(a => string.Equals(a.Trim(), name, StringComparison.OrdinalIgnoreCase)))
                {
                    names.Add(name);
                }
            }
            return names;
        }

        /// <summary>
        /// The connection string when it names an allowed data source and gives nothing but a user
        /// and password besides; otherwise null.
        /// </summary>
        static string AllowedConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder(true);
            try
            {
                builder.ConnectionString = connectionString ?? "";
            }
            catch (ArgumentException)
            {
                return null;
            }
            object dsn;
            foreach (string key in builder.Keys)
            {
                if (key != "dsn" && key != "uid" && key != "pwd")
                {
                    return null;
                }
            }
            return builder.TryGetValue("dsn", out dsn) && AllowedSources().Exists(name => string.Equals(name, dsn as string, StringComparison.OrdinalIgnoreCase)) ? builder.ConnectionString : null;
        }

        [DllImport("odbc32.dll")]
        static extern short SQLAllocHandle(short type, IntPtr input, out IntPtr handle);
        [DllImport("odbc32.dll")]
        static extern short SQLSetEnvAttr(IntPtr environment, int attribute, IntPtr value, int length);
        [DllImport("odbc32.dll", EntryPoint = "SQLDataSourcesW", CharSet = CharSet.Unicode)]
        static extern short SQLDataSources(IntPtr environment, ushort direction, StringBuilder name, short nameSize, out short nameLength, StringBuilder description, short descriptionSize, out short descriptionLength);
        [DllImport("odbc32.dll")]
        static extern short SQLFreeHandle(short type, IntPtr handle);

        /// <summary>The user and system data sources of the driver manager: name to description.</summary>
        static void ReadDataSources(System.Collections.SortedList sources)
        {
            const short SQL_HANDLE_ENV = 1, SQL_SUCCESS_WITH_INFO = 1;
            const ushort SQL_FETCH_NEXT = 1;
            IntPtr environment;
            if (SQLAllocHandle(SQL_HANDLE_ENV, IntPtr.Zero, out environment) > SQL_SUCCESS_WITH_INFO)
            {
                return;
            }
            try
            {
                SQLSetEnvAttr(environment, 200, (IntPtr)3, 0); // SQL_ATTR_ODBC_VERSION: SQL_OV_ODBC3
                StringBuilder name = new StringBuilder(256), description = new StringBuilder(1024);
                short nameLength, descriptionLength;
                while (SQLDataSources(environment, SQL_FETCH_NEXT, name, (short)name.Capacity, out nameLength, description, (short)description.Capacity, out descriptionLength) <= SQL_SUCCESS_WITH_INFO)
                {
                    sources[name.ToString()] = description.ToString();
                }
            }
            finally
            {
                SQLFreeHandle(SQL_HANDLE_ENV, environment);
            }
        }

        /// <summary>The rows of a query; a project id, when given, is its one parameter.</summary>
        static IEnumerable<OdbcDataReader> OdbcRows(OdbcConnection connection, string sql, int? projectId)
        {
            using (OdbcCommand command = new OdbcCommand(sql, connection))
            {
                if (projectId.HasValue)
                {
                    command.Parameters.AddWithValue("@PROJ_ID", projectId.Value);
                }
                using (OdbcDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return reader;
                    }
                }
            }
        }

        static readonly XNamespace Mspdi = "http://schemas.microsoft.com/project";

        // "COLUMN:Element[:kind]": the columns of the MSP_ tables read into Microsoft Project XML. Kinds: d tenths of a
        // minute and w thousandths of a minute to a duration, c money to cents, t the time of day, f a duration format
        // to a work format. A path (Baseline/Start) goes into a child element.
        const string ProjectColumns = "PROJ_NAME:Name PROJ_PROP_TITLE:Title PROJ_PROP_SUBJECT:Subject PROJ_PROP_AUTHOR:Author "
            + "PROJ_PROP_COMPANY:Company PROJ_PROP_MANAGER:Manager PROJ_CREATION_DATE:CreationDate PROJ_LAST_SAVED:LastSaved "
            + "PROJ_INFO_SCHED_FROM:ScheduleFromStart PROJ_INFO_START_DATE:StartDate PROJ_INFO_FINISH_DATE:FinishDate "
            + "PROJ_INFO_STATUS_DATE:StatusDate PROJ_OPT_FY_START_MONTH:FYStartDate PROJ_OPT_WEEK_START_DAY:WeekStartDay "
            + "PROJ_OPT_CURRENCY_SYMBOL:CurrencySymbol PROJ_OPT_CURRENCY_DIGITS:CurrencyDigits PROJ_OPT_CURRENCY_POSITION:CurrencySymbolPosition "
            + "PROJ_OPT_DEF_START_TIME:DefaultStartTime:t PROJ_OPT_DEF_FINISH_TIME:DefaultFinishTime:t PROJ_OPT_MINUTES_PER_DAY:MinutesPerDay "
            + "PROJ_OPT_MINUTES_PER_WEEK:MinutesPerWeek PROJ_OPT_DAYS_PER_MONTH:DaysPerMonth PROJ_OPT_DEF_STD_RATE:DefaultStandardRate "
            + "PROJ_OPT_DEF_OVT_RATE:DefaultOvertimeRate PROJ_OPT_DUR_ENTRY_FMT:DurationFormat PROJ_OPT_WORK_ENTRY_FMT:WorkFormat:f";
        const string ResourceColumns = "RES_UID:UID RES_ID:ID RES_NAME:Name RES_TYPE:Type RES_INITIALS:Initials RES_MATERIAL_LABEL:MaterialLabel "
            + "RES_CODE:Code RES_GROUP:Group RES_EMAIL:EmailAddress RES_MAX_UNITS:MaxUnits RES_AVAIL_FROM:AvailableFrom RES_AVAIL_TO:AvailableTo "
            + "RES_ACCRUE_AT:AccrueAt RES_WORK:Work:w RES_ACT_WORK:ActualWork:w RES_STD_RATE:StandardRate RES_STD_RATE_FMT:StandardRateFormat "
            + "RES_OVT_RATE:OvertimeRate RES_OVT_RATE_FMT:OvertimeRateFormat RES_COST_PER_USE:CostPerUse:c RES_COST:Cost:c "
            + "RES_ACT_COST:ActualCost:c RES_RTF_NOTES:Notes";
        const string TaskColumns = "TASK_UID:UID TASK_ID:ID TASK_NAME:Name TASK_TYPE:Type TASK_CREATION_DATE:CreateDate TASK_WBS:WBS "
            + "TASK_OUTLINE_NUM:OutlineNumber TASK_OUTLINE_LEVEL:OutlineLevel TASK_PRIORITY:Priority TASK_START_DATE:Start "
            + "TASK_FINISH_DATE:Finish TASK_DUR:Duration:d TASK_DUR_FMT:DurationFormat TASK_WORK:Work:w TASK_IS_EFFORT_DRIVEN:EffortDriven "
            + "TASK_IS_MILESTONE:Milestone TASK_IS_SUMMARY:Summary TASK_FIXED_COST:FixedCost:c TASK_PCT_COMP:PercentComplete "
            + "TASK_PCT_WORK_COMP:PercentWorkComplete TASK_COST:Cost:c TASK_ACT_START:ActualStart TASK_ACT_FINISH:ActualFinish "
            + "TASK_ACT_DUR:ActualDuration:d TASK_ACT_COST:ActualCost:c TASK_ACT_WORK:ActualWork:w TASK_REM_DUR:RemainingDuration:d "
            + "TASK_REM_WORK:RemainingWork:w TASK_CONSTRAINT_TYPE:ConstraintType TASK_CAL_UID:CalendarUID TASK_CONSTRAINT_DATE:ConstraintDate "
            + "TASK_DEADLINE:Deadline TASK_RTF_NOTES:Notes TASK_BASE_START:Baseline/Start TASK_BASE_FINISH:Baseline/Finish "
            + "TASK_BASE_DUR:Baseline/Duration:d TASK_BASE_DUR_FMT:Baseline/DurationFormat TASK_BASE_WORK:Baseline/Work:w TASK_BASE_COST:Baseline/Cost:c";
        const string AssignmentColumns = "ASSN_UID:UID TASK_UID:TaskUID RES_UID:ResourceUID ASSN_START_DATE:Start ASSN_FINISH_DATE:Finish "
            + "ASSN_ACT_START:ActualStart ASSN_ACT_FINISH:ActualFinish ASSN_UNITS:Units ASSN_WORK:Work:w ASSN_ACT_WORK:ActualWork:w "
            + "ASSN_COST:Cost:c ASSN_ACT_COST:ActualCost:c ASSN_WORK_CONTOUR:WorkContour";

        /// <summary>
        /// Reads project <paramref name="projectId"/> of an allowed data source from Microsoft Project's
        /// database layout (the MSP_ tables) into Microsoft Project XML, and opens that as the session's plan.
        /// </summary>
        static MPPFile OpenOdbcProject(string path, int projectId, string connectionString, string password, Lang lang)
        {
            string allowed = AllowedConnection(connectionString);
            if (allowed == null)
            {
                throw new UnauthorizedAccessException("The data source is not allowed: " + connectionString.Split(';')[0]);
            }
            XElement root = new XElement(Mspdi + "Project");
            XElement calendars = new XElement(Mspdi + "Calendars"), tasks = new XElement(Mspdi + "Tasks");
            XElement resources = new XElement(Mspdi + "Resources"), assignments = new XElement(Mspdi + "Assignments");
            Dictionary<int, XElement> calendarsByUid = new Dictionary<int, XElement>(), tasksByUid = new Dictionary<int, XElement>();
            Dictionary<int, int> resourceCalendars = new Dictionary<int, int>();
            string name = null, calendarName = null;
            using (OdbcConnection connection = new OdbcConnection(allowed))
            {
                connection.Open();
                foreach (OdbcDataReader row in OdbcRows(connection, "SELECT * FROM MSP_PROJECTS WHERE PROJ_ID = ?", projectId))
                {
                    AddColumns(root, row, ProjectColumns);
                    name = MPPCentral.GetText(row, "PROJ_NAME");
                    calendarName = MPPCentral.GetText(row, "PROJ_INFO_CAL_NAME");
                }
                if (name == null)
                {
                    throw new ArgumentException("The data source has no project " + projectId + ".");
                }
                // Base calendars have a negative CAL_BASE_UID; a resource's calendar names it in RES_UID.
                foreach (OdbcDataReader row in OdbcRows(connection, "SELECT * FROM MSP_CALENDARS WHERE PROJ_ID = ? ORDER BY CAL_UID", projectId))
                {
                    int uid = MPPCentral.GetInt32(row, "CAL_UID");
                    bool isBase = MPPCentral.GetInt32(row, "CAL_BASE_UID") < 0;
                    XElement calendar = AddColumns(new XElement(Mspdi + "Calendar"), row, "CAL_UID:UID CAL_NAME:Name CAL_BASE_UID:BaseCalendarUID");
                    calendar.Add(new XElement(Mspdi + "IsBaseCalendar", isBase ? 1 : 0), new XElement(Mspdi + "WeekDays"));
                    calendars.Add(calendarsByUid[uid] = calendar);
                    if (!(row["RES_UID"] is DBNull))
                    {
                        resourceCalendars[MPPCentral.GetInt32(row, "RES_UID")] = uid;
                    }
                    if (isBase && MPPCentral.GetText(row, "CAL_NAME") == calendarName && root.Element(Mspdi + "CalendarUID") == null)
                    {
                        root.Add(new XElement(Mspdi + "CalendarUID", uid));
                    }
                }
                // Week days 1 (Sunday) to 7 and exceptions (0, a date range), with up to five working times.
                foreach (OdbcDataReader row in OdbcRows(connection, "SELECT * FROM MSP_CALENDAR_DATA WHERE PROJ_ID = ? ORDER BY CAL_UID, CD_UID", projectId))
                {
                    XElement day = AddColumns(new XElement(Mspdi + "WeekDay"), row, "CD_DAY_OR_EXCEPTION:DayType CD_WORKING:DayWorking CD_FROM_DATE:TimePeriod/FromDate CD_TO_DATE:TimePeriod/ToDate");
                    XElement times = new XElement(Mspdi + "WorkingTimes"), calendar;
                    for (int i = 1; i <= 5 && !(row["CD_FROM_TIME" + i] is DBNull); i++)
                    {
                        times.Add(AddColumns(new XElement(Mspdi + "WorkingTime"), row, "CD_FROM_TIME" + i + ":FromTime:t CD_TO_TIME" + i + ":ToTime:t"));
                    }
                    day.Add(times);
                    if (calendarsByUid.TryGetValue(MPPCentral.GetInt32(row, "CAL_UID"), out calendar))
                    {
                        calendar.Element(Mspdi + "WeekDays").Add(day);
                    }
                }
                foreach (OdbcDataReader row in OdbcRows(connection, "SELECT * FROM MSP_RESOURCES WHERE PROJ_ID = ? ORDER BY RES_ID", projectId))
                {
                    XElement resource = AddColumns(new XElement(Mspdi + "Resource"), row, ResourceColumns);
                    int calendarUid;
                    if (resourceCalendars.TryGetValue(MPPCentral.GetInt32(row, "RES_UID"), out calendarUid))
                    {
                        resource.Add(new XElement(Mspdi + "CalendarUID", calendarUid));
                    }
                    resources.Add(resource);
                }
                foreach (OdbcDataReader row in OdbcRows(connection, "SELECT * FROM MSP_TASKS WHERE PROJ_ID = ? ORDER BY TASK_ID", projectId))
                {
                    tasks.Add(tasksByUid[MPPCentral.GetInt32(row, "TASK_UID")] = AddColumns(new XElement(Mspdi + "Task"), row, TaskColumns));
                }
                foreach (OdbcDataReader row in OdbcRows(connection, "SELECT * FROM MSP_LINKS WHERE PROJ_ID = ? ORDER BY LINK_UID", projectId))
                {
                    XElement successor;
                    if (tasksByUid.TryGetValue(MPPCentral.GetInt32(row, "LINK_SUCC_UID"), out successor))
                    {
                        successor.Add(AddColumns(new XElement(Mspdi + "PredecessorLink"), row, "LINK_PRED_UID:PredecessorUID LINK_TYPE:Type LINK_LAG:LinkLag LINK_LAG_FMT:LagFormat"));
                    }
                }
                foreach (OdbcDataReader row in OdbcRows(connection, "SELECT * FROM MSP_ASSIGNMENTS WHERE PROJ_ID = ? ORDER BY ASSN_UID", projectId))
                {
                    assignments.Add(AddColumns(new XElement(Mspdi + "Assignment"), row, AssignmentColumns));
                }
            }
            root.Add(calendars, tasks, resources, assignments);
            MemoryStream stream = new MemoryStream();
            root.Save(stream);
            stream.Position = 0;
            MPPFile file = OpenMppFile(stream, path, password, lang);
            file.Project = name;
            return file;
        }

        /// <summary>Adds the row's non-null columns of the list (see ProjectColumns) to the element.</summary>
        static XElement AddColumns(XElement element, OdbcDataReader row, string columns)
        {
            foreach (string column in columns.Split(' '))
            {
                string[] parts = column.Split(':');
                object value = row[parts[0]];
                if (value is DBNull)
                {
                    continue;
                }
                string kind = parts.Length > 2 ? parts[2] : "", text;
                if (value is byte[])
                {
                    text = MPPUtility.getString((byte[])value);
                }
                else if (value is DateTime)
                {
                    text = ((DateTime)value).ToString(kind == "t" ? "HH:mm:ss" : "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                }
                else if (kind == "d" || kind == "w")
                {
                    TimeSpan duration = TimeSpan.FromMinutes(Convert.ToDouble(value, CultureInfo.InvariantCulture) / (kind == "d" ? 10 : 1000));
                    text = string.Format(CultureInfo.InvariantCulture, "PT{0}H{1}M{2}S", (long)duration.TotalHours, duration.Minutes, duration.Seconds);
                }
                else if (kind == "c" || kind == "f")
                {
                    decimal number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    text = (kind == "c" ? number * 100 : (number - 1) / 2).ToString("0.##", CultureInfo.InvariantCulture);
                }
                else
                {
                    text = value is bool ? ((bool)value ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                XElement parent = element;
                string[] names = parts[1].Split('/');
                for (int i = 0; i < names.Length - 1; i++)
                {
                    XElement child = parent.Element(Mspdi + names[i]);
                    if (child == null)
                    {
                        parent.Add(child = new XElement(Mspdi + names[i]));
                    }
                    parent = child;
                }
                parent.Add(new XElement(Mspdi + names[names.Length - 1], text));
            }
            return element;
        }

        #endregion

        #region Dates and pixels

        /// <summary>A date written "MM/dd/yyyy" with the culture's date separator, given back with slashes;
        /// the library's date for none (DateTime.MinValue) is "NA", as Microsoft Project shows it.</summary>
        public static string CheckDateCorrection(string date)
        {
            StringBuilder text = new StringBuilder(date.Length);
            foreach (char c in date)
            {
                text.Append(char.IsDigit(c) ? c : '/');
            }
            string corrected = text.ToString();
            return corrected == DateTime.MinValue.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) ? "NA" : corrected;
        }

        /// <summary>The value's text, or <paramref name="empty"/> when it has none.</summary>
        public static string GetStringForm(object value, string empty)
        {
            string text = value == null ? null : value.ToString();
            return string.IsNullOrEmpty(text) ? empty : text;
        }

        /// <summary>The date format the user chose (OptionsDateFormat cookie), else the plan's default format.</summary>
        public static int GetDateFormat(HttpRequest request)
        {
            int format;
            HttpCookie cookie = request.Cookies["OptionsDateFormat"];
            if (cookie != null && int.TryParse(cookie.Value, out format))
            {
                return format;
            }
            MPPFile file = Session == null ? null : Session["mppFile"] as MPPFile;
            return file == null ? 1 : file.OptionsViewDate.Default;
        }

        /// <summary>The MD5 hash of the text in hex (a name for a cached file).</summary>
        public static string GetMD5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>The start of the timescale's middle-tier unit that holds the date, where the chart's header starts.</summary>
        public static DateTime CorrectStartDate(DateTime date, Timescale timescale)
        {
            return GanttUnit.SetStart(date, timescale.MiddleTier.Units, timescale.BottomYearStartMonth, timescale.WeekStart);
        }

        /// <summary>The end of the timescale's middle-tier unit that holds the date.</summary>
        public static DateTime CorrectFinishDate(DateTime date, Timescale timescale)
        {
            DateTime start = CorrectStartDate(date, timescale);
            return start == date ? date : GanttUnit.AddUnit(start, timescale.MiddleTier.Units, 1);
        }

        public static void CorrectStartAndFinishDates(ref DateTime start, ref DateTime finish, Timescale timescale)
        {
            start = CorrectStartDate(start, timescale);
            finish = CorrectFinishDate(finish, timescale);
        }

        /// <summary>
        /// The first start and last finish of the tasks the view shows (the project's dates when it
        /// shows none), with room for the bar texts beside the bars unless <paramref name="withBarText"/> is false.
        /// </summary>
        public static void GetStartAndFinishDatesForTasksInView(out DateTime start, out DateTime finish, ViewData view, Timescale timescale, float pixelsPerDay, bool withBarText = true)
        {
            start = DateTime.MaxValue;
            finish = DateTime.MinValue;
            foreach (Task task in GetVisibleTasksForView(view))
            {
                if (task.IsNull)
                {
                    continue;
                }
                DateTime taskStart = task.Start;
                DateTime taskFinish = task.Finish;
                if (withBarText && pixelsPerDay > 0)
                {
                    taskStart = taskStart.AddDays(-(30 + Math.Max(0, task.LeftBarTextLength)) / pixelsPerDay);
                    taskFinish = taskFinish.AddDays((50 + Math.Max(0, task.RightBarTextLength)) / pixelsPerDay);
                }
                if (taskStart < start) start = taskStart;
                if (taskFinish > finish) finish = taskFinish;
            }
            if (start > finish)
            {
                start = view.mFile.ProjectHeader.StartDate;
                finish = view.mFile.ProjectHeader.FinishDate;
            }
        }

        /// <summary>Pixels per day of the view's timescale (the Gantt chart's step).</summary>
        public static float PixelsPerDay(ViewData view)
        {
            return PixelsPerDay(view.Timescale, -1);
        }

        /// <summary>Pixels per day of the timescale's bottom tier (unitSize: one label's width at 100 %, -1 the unit's own).</summary>
        public static float PixelsPerDay(Timescale ts, int unitSize)
        {
            return GanttUnit.GetStep(ts.BottomTier.Units, ts.Size, ts.BottomTier.Count, ts.BottomTier.Units == ts.MiddleTier.Units && ts.BottomTier.Count == ts.MiddleTier.Count, 100, unitSize);
        }

        public static int GetDistanceInPixels(DateTime from, DateTime to, float pixelsPerDay)
        {
            return (int)((to - from).TotalDays * pixelsPerDay);
        }

        /// <summary>The x of a date on a chart that starts at <paramref name="origin"/>.</summary>
        public static long GetPixels2(DateTime origin, float pixelsPerDay, DateTime date)
        {
            return (long)((date - origin).TotalDays * pixelsPerDay);
        }

        public static void SetTime000(ref DateTime date)
        {
            date = date.Date;
        }

        #endregion

        #region View items

        /// <summary>What the view lists: its tasks or resources sorted and filtered (filled when the view has not been shown yet).</summary>
        internal static ArrayList ViewItems(ViewData view)
        {
            ArrayList items = view.ItemsType == ClassType.Resource ? view.AllResources : view.m_allTasksViewsSortFilterAutoFilter;
            if (items == null)
            {
                view.Fill();
                items = view.ItemsType == ClassType.Resource ? view.AllResources : view.m_allTasksViewsSortFilterAutoFilter;
            }
            return items ?? new ArrayList();
        }

        /// <summary>The items of the view without those under collapsed summaries, and of the current page when the view is paged.</summary>
        static List<object> VisibleItems(ViewData view)
        {
            List<object> visible = new List<object>();
            foreach (object item in ViewItems(view))
            {
                Task task = item as Task;
                if (task == null || !task.IsHidden)
                {
                    visible.Add(item);
                }
            }
            if (UsePagination(view.ScreenType))
            {
                int size = (int)Session[view.ItemsType == ClassType.Task ? "Pagination_TasksPageSize" : "Pagination_ResourcesPageSize"];
                int first = Math.Max(0, ((int)Session["Pagination_CurrentPage"] - 1) * size);
                visible = visible.GetRange(Math.Min(first, visible.Count), Math.Max(0, Math.Min(size, visible.Count - first)));
            }
            return visible;
        }

        /// <summary>The tasks the view shows: filtered, without collapsed ones, the current page.</summary>
        public static IList<Task> GetVisibleTasksForView(ViewData view)
        {
            List<Task> tasks = new List<Task>();
            foreach (object item in VisibleItems(view))
            {
                if (item is Task)
                {
                    tasks.Add((Task)item);
                }
            }
            return tasks;
        }

        /// <summary>Every item of the session plan's view (of its current page when paged), those under collapsed summaries too.</summary>
        public static object[] GetViewItems(string viewName)
        {
            ViewData view = ((MPPFile)Session["mppFile"]).Views[viewName];
            ArrayList items = ViewItems(view);
            if (!UsePagination(view.ScreenType))
            {
                return items.ToArray();
            }
            List<object> page = VisibleItems(view);
            if (page.Count == 0)
            {
                return new object[0];
            }
            int first = items.IndexOf(page[0]);
            return items.GetRange(first, items.IndexOf(page[page.Count - 1]) - first + 1).ToArray();
        }

        /// <summary>The items the session plan's view shows (see GetVisibleTasksForView).</summary>
        public static object[] GetViewVisibleItems(string viewName)
        {
            return VisibleItems(((MPPFile)Session["mppFile"]).Views[viewName]).ToArray();
        }

        /// <summary>
        /// The grid rows a task takes in the view: the lines of its longest wrapped text (columns
        /// with text wrapping, widths in characters) or the bar rows of the view's bar styles, at
        /// most 4 (the bar rows a view has).
        /// </summary>
        public static int NumberOfRowsForTaskForView(Task task, ViewData view)
        {
            int rows = 1;
            if (task == null || task.IsNull || view == null)
            {
                return rows;
            }
            foreach (object style in view.BarStyles)
            {
                BarStyleGanttChart bar = style as BarStyleGanttChart;
                if (bar != null && Task.CheckStyleGantt(task, bar.Style_ShowForTasks, bar.Style_HideForTasks))
                {
                    rows = Math.Max(rows, bar.Style_Row + 1);
                }
            }
            if (view.Table != null)
            {
                foreach (Column column in view.Table.Columns)
                {
                    if (column.TextWrapping && column.Width > 0)
                    {
                        rows = Math.Max(rows, WrappedLines(task.GetTaskFieldText(column.FieldType, task.ParentFile.OptionsViewDate.Default, task.ParentFile.Lang), column.Width));
                    }
                }
            }
            return Math.Min(rows, 4);
        }

        /// <summary>The lines a text takes when wrapped at word breaks into lines of <paramref name="width"/> characters.</summary>
        static int WrappedLines(string text, int width)
        {
            int lines = 1, length = 0;
            foreach (string word in (text ?? "").Split(' '))
            {
                if (length > 0 && length + 1 + word.Length > width)
                {
                    lines++;
                    length = 0;
                }
                length += (length > 0 ? 1 : 0) + word.Length;
                for (; length > width && width > 0; length -= width)
                {
                    lines++;
                }
            }
            return lines;
        }

        /// <summary>The height of a resource's row in the Team Planner: a bar row for each row of its assignments.</summary>
        public static int GetResourceRowHeight(Resource resource, ViewData view)
        {
            int rows = resource == null || resource.Collapsed ? 1 : resource.RollupAssignments.Rows;
            return rows * view.TPLayout.BarHeightTeamPlanner;
        }

        /// <summary>The task with that unique ID (the id the pages send).</summary>
        public static Task GetTaskWithID(MPPFile file, int uniqueId)
        {
            return file.getTaskByUniqueID(uniqueId);
        }

        /// <summary>The task of the assignment with that unique ID.</summary>
        public static Task GetTaskWithAssignmentID(MPPFile file, int assignmentId)
        {
            ResourceAssignment assignment = file.AssignmentsByAssignID[assignmentId] as ResourceAssignment;
            return assignment == null ? null : assignment.Task;
        }

        public static Resource GetResourceWithID(MPPFile file, int uniqueId)
        {
            return file.getResourceByUniqueID(uniqueId);
        }

        /// <summary>Whether the screen is shown a page at a time (Pagination_Enabled; grid screens only).</summary>
        public static bool UsePagination(ScreenTypes screenType)
        {
            return Session != null && true.Equals(Session["Pagination_Enabled"])
                && (screenType == ScreenTypes.Gantt || screenType == ScreenTypes.TaskSheet || screenType == ScreenTypes.ResourceSheet);
        }

        #endregion

        #region Gantt links

        /// <summary>Where a task's bar is in the Gantt chart: its x extent and its row, below the row of the task before it.</summary>
        public class GanttLocation
        {
            public long X1;
            public long X2;
            public int Top;
            public int Height;
            public int RowHeight;
            public bool Blank;
            public Task Task;

            public GanttLocation(long x1, long x2, GanttLocation previous, ViewData view, Task task)
                : this(x1, x2, previous, view, task, GanttRowHeight)
            {
            }

            /// <summary>A location for a blank row (no bar) when <paramref name="blank"/> is true.</summary>
            public GanttLocation(long x1, long x2, GanttLocation previous, ViewData view, Task task, bool blank)
                : this(x1, x2, previous, view, task, GanttRowHeight)
            {
                Blank = blank;
            }

            public GanttLocation(long x1, long x2, GanttLocation previous, ViewData view, Task task, int rowHeight)
            {
                X1 = x1;
                X2 = Math.Max(x1, x2);
                Task = task;
                RowHeight = rowHeight;
                Top = previous == null ? 0 : previous.Top + previous.Height;
                Height = NumberOfRowsForTaskForView(task, view) * rowHeight;
                Blank = task == null || task.IsNull;
            }

            /// <summary>The y of the middle of the task's first bar row.</summary>
            public int Middle
            {
                get { return Top + RowHeight / 2; }
            }
        }

        /// <summary>
        /// Appends the HTML of the link lines from the tasks <paramref name="first"/> ..
        /// first + count - 1 to their successors among <paramref name="tasks"/>: absolutely placed
        /// lines (divs) of <paramref name="lineWidth"/> pixels with an arrow head at the successor,
        /// routed as the view's link style says, <paramref name="top"/> pixels down.
        /// </summary>
        public static void HtmlForGanttLinks(MPPFile file, ArrayList tasks, DateTime start, DateTime finish, GanttLocation[] locations, float pixelsPerDay, int first, int count, StringBuilder html, int top, ViewData view, int lineWidth, int rowHeight = GanttRowHeight)
        {
            if (view.GLayout.LinkType == LinkTypeEnum.NoLinks)
            {
                return;
            }
            Dictionary<Task, int> rows = new Dictionary<Task, int>();
            for (int i = 0; i < tasks.Count && i < locations.Length; i++)
            {
                if (tasks[i] is Task && locations[i] != null)
                {
                    rows[(Task)tasks[i]] = i;
                }
            }
            const int gap = 6;
            for (int i = first; i < first + count && i < tasks.Count && i < locations.Length; i++)
            {
                Task task = tasks[i] as Task;
                GanttLocation from = locations[i];
                if (task == null || from == null || from.Blank || task.Successors == null)
                {
                    continue;
                }
                foreach (MPPRelation relation in task.Successors)
                {
                    int row;
                    if (relation.RelTask == null || !rows.TryGetValue(relation.RelTask, out row) || locations[row].Blank)
                    {
                        continue;
                    }
                    GanttLocation to = locations[row];
                    bool fromEnd = relation.Type == RelationEnum.FS || relation.Type == RelationEnum.FF;
                    bool toStart = relation.Type == RelationEnum.FS || relation.Type == RelationEnum.SS;
                    long x1 = fromEnd ? from.X2 : from.X1;
                    long x2 = toStart ? to.X1 : to.X2;
                    int y1 = from.Middle + top, y2 = to.Middle + top;
                    int down = y2 > y1 ? 1 : -1;
                    if (relation.Type == RelationEnum.FS && view.GLayout.LinkType == LinkTypeEnum.EndToTop && x2 > x1 + gap)
                    {
                        // Along to above the successor's start, then down (or up) onto its bar.
                        int y = y2 - down * view.GLayout.BarHeight / 2;
                        LinkLine(html, x1, y1, x2 + gap / 2, y1, lineWidth);
                        LinkLine(html, x2 + gap / 2, y1, x2 + gap / 2, y, lineWidth);
                        LinkArrow(html, x2 + gap / 2, y, down > 0 ? "down" : "up");
                        continue;
                    }
                    long out1 = fromEnd ? x1 + gap : x1 - gap;
                    long in2 = toStart ? x2 - gap : x2 + gap;
                    // One upright line at x where it can be reached leaving the bar and entering
                    // the other one the ways the link type says; FS and SF may have to go round.
                    long x = relation.Type == RelationEnum.SS ? Math.Min(out1, in2) : relation.Type == RelationEnum.FF ? Math.Max(out1, in2) : out1;
                    if (relation.Type == RelationEnum.SS || relation.Type == RelationEnum.FF || (relation.Type == RelationEnum.FS ? out1 <= in2 : in2 <= out1))
                    {
                        LinkLine(html, x1, y1, x, y1, lineWidth);
                        LinkLine(html, x, y1, x, y2, lineWidth);
                        LinkLine(html, x, y2, x2, y2, lineWidth);
                    }
                    else
                    {
                        // Out of the bar, to the gap between the rows, back across, then into the bar.
                        int y = from.Top + top + (down > 0 ? from.Height : 0);
                        LinkLine(html, x1, y1, out1, y1, lineWidth);
                        LinkLine(html, out1, y1, out1, y, lineWidth);
                        LinkLine(html, out1, y, in2, y, lineWidth);
                        LinkLine(html, in2, y, in2, y2, lineWidth);
                        LinkLine(html, in2, y2, x2, y2, lineWidth);
                    }
                    LinkArrow(html, x2, y2, toStart ? "right" : "left");
                }
            }
        }

        const string LinkColor = "#4F81BD";

        /// <summary>A horizontal or vertical line between two points.</summary>
        static void LinkLine(StringBuilder html, long x1, long y1, long x2, long y2, int width)
        {
            html.AppendFormat("<div class='GanttLink' style='position:absolute;overflow:hidden;left:{0}px;top:{1}px;width:{2}px;height:{3}px;background-color:{4}'></div>",
                Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1) + width, Math.Abs(y2 - y1) + width, LinkColor);
        }

        /// <summary>An arrow head with its tip at the point: an empty div whose border on the side away from the tip is coloured.</summary>
        static void LinkArrow(StringBuilder html, long x, long y, string direction)
        {
            const int size = 4;
            string side = direction == "right" ? "left" : direction == "left" ? "right" : direction == "down" ? "top" : "bottom";
            html.AppendFormat("<div class='GanttLinkArrow' style='position:absolute;left:{0}px;top:{1}px;width:0;height:0;border:{2}px solid transparent;border-{3}:{2}px solid {4}'></div>",
                x - size, y - size, size, side, LinkColor);
        }

        #endregion

        #region Colours and images

        /// <summary>A colour of the plan: an RGB value, or an index of Project's 16 colours.</summary>
        public static Color GetColor(int color, bool rgb)
        {
            return DrawShape.ScreenGantt.GetColor(color, rgb);
        }

        /// <summary>Black or white, whichever reads better on the colour.</summary>
        public static string GetTextColor(Color back)
        {
            return back.R * 299 + back.G * 587 + back.B * 114 > 128000 ? "#000000" : "#FFFFFF";
        }

        /// <summary>The image as a GIF of at most <paramref name="colors"/> colours; with transparency, clear pixels and the transparent colour are see-through.</summary>
        public static void SaveGIFWithNewColorTable(Bitmap image, Stream stream, int colors, bool transparent, Color transparentColor)
        {
            SaveGif(image, stream, colors, transparent, transparentColor, false);
        }

        /// <summary>The image as a GIF of grey levels; with transparency, clear pixels are see-through.</summary>
        public static void SaveGIFWithNewColorTableGray(Bitmap image, Stream stream, int colors, bool transparent)
        {
            SaveGif(image, stream, colors, transparent, Color.Empty, true);
        }

        /// <summary>
        /// Writes an 8-bit GIF: entry 0 of the colour table is the transparent one, the others are
        /// the image's colours (a 6x7x6 colour cube when it has more) or grey levels.
        /// </summary>
        static void SaveGif(Bitmap image, Stream stream, int colors, bool transparent, Color transparentColor, bool gray)
        {
            colors = Math.Max(2, Math.Min(256, colors));
            int width = image.Width, height = image.Height;
            int[] argb = new int[width * height];
            BitmapData source = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                System.Runtime.InteropServices.Marshal.Copy(source.Scan0 + y * source.Stride, argb, y * width, width);
            }
            image.UnlockBits(source);

            List<int> table = new List<int>();
            Dictionary<int, int> exact = new Dictionary<int, int>();
            bool cube = false;
            foreach (int pixel in argb)
            {
                if (!IsClear(pixel, transparent, transparentColor) && !exact.ContainsKey(pixel & 0xFFFFFF) && !(cube = exact.Count >= colors - 1))
                {
                    exact[pixel & 0xFFFFFF] = exact.Count + 1;
                }
                if (cube) break;
            }
            using (Bitmap gif = new Bitmap(width, height, PixelFormat.Format8bppIndexed))
            {
                ColorPalette palette = gif.Palette;
                Color[] entries = palette.Entries;
                for (int i = 0; i < entries.Length; i++)
                {
                    int rgb = gray ? (i * 255 / (colors - 1)) * 0x10101
                        : cube ? ((i - 1) / 42 % 6 * 51) << 16 | ((i - 1) / 6 % 7 * 255 / 6) << 8 | ((i - 1) % 6 * 51)
                        : 0;
                    entries[i] = Color.FromArgb(255, Color.FromArgb(rgb));
                }
                if (!gray && !cube)
                {
                    foreach (KeyValuePair<int, int> color in exact)
                    {
                        entries[color.Value] = Color.FromArgb(255, Color.FromArgb(color.Key));
                    }
                }
                if (transparent)
                {
                    entries[0] = Color.FromArgb(0, entries[0]);
                }
                gif.Palette = palette;

                BitmapData target = gif.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                byte[] line = new byte[target.Stride];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int pixel = argb[y * width + x];
                        int r = (pixel >> 16) & 0xFF, g = (pixel >> 8) & 0xFF, b = pixel & 0xFF;
                        line[x] = (byte)(transparent && IsClear(pixel, true, transparentColor) ? 0
                            : gray ? Math.Max(transparent ? 1 : 0, ((r * 299 + g * 587 + b * 114) / 1000 * (colors - 1) + 127) / 255)
                            : cube ? 1 + (r + 25) / 51 * 42 + (g * 6 + 127) / 255 * 6 + (b + 25) / 51
                            : exact[pixel & 0xFFFFFF]);
                    }
                    System.Runtime.InteropServices.Marshal.Copy(line, 0, target.Scan0 + y * target.Stride, target.Stride);
                }
                gif.UnlockBits(target);
                using (MemoryStream memory = new MemoryStream())
                {
                    gif.Save(memory, ImageFormat.Gif);
                    byte[] data = memory.ToArray();
                    // Encoders that drop the palette's transparency (Mono's) get the GIF89a
                    // graphic control block naming entry 0 transparent, after the colour table.
                    int at = 13 + ((data[10] & 0x80) != 0 ? 3 << ((data[10] & 7) + 1) : 0);
                    if (transparent && data[at] != 0x21)
                    {
                        Encoding.ASCII.GetBytes("GIF89a").CopyTo(data, 0);
                        stream.Write(data, 0, at);
                        stream.Write(new byte[] { 0x21, 0xF9, 4, 1, 0, 0, 0, 0 }, 0, 8);
                        stream.Write(data, at, data.Length - at);
                    }
                    else
                    {
                        memory.WriteTo(stream);
                    }
                }
            }
        }

        static bool IsClear(int pixel, bool transparent, Color transparentColor)
        {
            return transparent && ((pixel >> 24 & 0xFF) < 128 || (transparentColor.A > 0 && (pixel & 0xFFFFFF) == (transparentColor.ToArgb() & 0xFFFFFF)));
        }

        /// <summary>The image as a PNG (the timescale).</summary>
        public static void SaveImageStream(Bitmap image, Stream stream)
        {
            SaveImage(image, stream, ImageFormat.Png);
        }

        /// <summary>Encodes into memory first: the encoders need a stream they can seek in, which a response is not.</summary>
        static void SaveImage(Image image, Stream stream, ImageFormat format)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                image.Save(memory, format);
                memory.WriteTo(stream);
            }
        }

        #endregion

        #region Exports and cookies

        /// <summary>The rows and columns of the plan's active view as CSV (UTF-8 with a byte order mark, as spreadsheets open it).</summary>
        public static void SaveExcelToStream(MemoryStream stream, MPPFile file)
        {
            ViewData view = file.ActiveViewData ?? file.Views[file.DefaultViewName];
            bool resources = view.ItemsType == ClassType.Resource;
            StringBuilder csv = new StringBuilder();
            List<Column> columns = new List<Column>();
            foreach (Column column in view.Table.Columns)
            {
                if (column.FieldType != 205)
                {
                    columns.Add(column);
                    Dictionary<int, ColumnTitle> titles = resources ? file.ColumnsResource : file.ColumnsTask;
                    ColumnTitle title;
                    string name = !string.IsNullOrEmpty(column.Title) ? column.Title
                        : !titles.TryGetValue(column.FieldType, out title) ? "" : title.HasCustom ? title.CustomName : title.Name;
                    csv.Append(csv.Length == 0 ? "" : ",").Append(CsvField(name));
                }
            }
            csv.Append("\r\n");
            foreach (object item in ViewItems(view))
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    string text = item is Task ? ((Task)item).GetTaskFieldText(columns[i].FieldType, file.OptionsViewDate.Default, file.Lang)
                        : ((Resource)item).GetResourceFieldText(columns[i].FieldType, file.OptionsViewDate.Default, file.Lang);
                    csv.Append(i == 0 ? "" : ",").Append(CsvField(text));
                }
                csv.Append("\r\n");
            }
            byte[] data = new UTF8Encoding(true).GetPreamble();
            stream.Write(data, 0, data.Length);
            data = Encoding.UTF8.GetBytes(csv.ToString());
            stream.Write(data, 0, data.Length);
        }

        static string CsvField(string text)
        {
            text = text ?? "";
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        const string PptNamespaces = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";
        const string PptTreeStart = "<p:cSld><p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";
        const int PptRowsPerSlide = 14;
        static readonly int[] PptFields = { 23, 14, 29, 35, 36, 32 };
        static readonly int[] PptWidths = { 548640, 3474720, 1005840, 1143000, 1143000, 914400 };

        /// <summary>
        /// A PowerPoint presentation (Open XML) of the plan: a title slide with the project's dates,
        /// then its tasks (ID, name, duration, start, finish, % complete) as tables.
        /// </summary>
        public static void SavePPTToStream(MemoryStream stream, MPPFile file, string title)
        {
            List<string[]> rows = new List<string[]>();
            string[] header = new string[PptFields.Length];
            for (int i = 0; i < PptFields.Length; i++)
            {
                ColumnTitle column;
                header[i] = file.ColumnsTask.TryGetValue(PptFields[i], out column) ? column.Name : "";
            }
            foreach (Task task in file.AllTasks)
            {
                if (!task.IsNull && task.UniqueID != 0)
                {
                    string[] row = new string[PptFields.Length];
                    for (int i = 0; i < PptFields.Length; i++)
                    {
                        row[i] = (i == 1 ? new string(' ', 3 * Math.Max(0, task.OutlineLevel - 1)) : "") + task.GetTaskFieldText(PptFields[i], file.OptionsViewDate.Default, file.Lang);
                    }
                    rows.Add(row);
                }
            }
            using (PresentationDocument document = PresentationDocument.Create(stream, PresentationDocumentType.Presentation))
            {
                PresentationPart presentation = document.AddPresentationPart();
                SlideMasterPart master = presentation.AddNewPart<SlideMasterPart>("rId1");
                SlideLayoutPart layout = master.AddNewPart<SlideLayoutPart>("rId1");
                ThemePart theme = master.AddNewPart<ThemePart>("rId2");
                presentation.AddPart(theme, "rId2");
                layout.AddPart(master, "rId1");
                FeedXml(theme, PptTheme());
                FeedXml(master, "<p:sldMaster " + PptNamespaces + ">" + PptTreeStart + "</p:spTree></p:cSld><p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/>"
                    + "<p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rId1\"/></p:sldLayoutIdLst></p:sldMaster>");
                FeedXml(layout, "<p:sldLayout " + PptNamespaces + ">" + PptTreeStart + "</p:spTree></p:cSld></p:sldLayout>");
                StringBuilder slideIds = new StringBuilder();
                for (int slide = 0; slide == 0 || (slide - 1) * PptRowsPerSlide < rows.Count; slide++)
                {
                    SlidePart part = presentation.AddNewPart<SlidePart>("rId" + (10 + slide));
                    part.AddPart(layout, "rId1");
                    string shapes = slide == 0
                        ? PptText(2, 2057400, 1600200, 3200, title) + PptText(3, 3429000, 914400, 2000, file.ProjectHeader.StartDate.ToShortDateString() + " - " + file.ProjectHeader.FinishDate.ToShortDateString())
                        : PptText(2, 228600, 685800, 2400, title) + PptTable(header, rows.GetRange((slide - 1) * PptRowsPerSlide, Math.Min(PptRowsPerSlide, rows.Count - (slide - 1) * PptRowsPerSlide)));
                    FeedXml(part, "<p:sld " + PptNamespaces + ">" + PptTreeStart + shapes + "</p:spTree></p:cSld></p:sld>");
                    slideIds.Append("<p:sldId id=\"" + (256 + slide) + "\" r:id=\"rId" + (10 + slide) + "\"/>");
                }
                FeedXml(presentation, "<p:presentation " + PptNamespaces + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rId1\"/></p:sldMasterIdLst><p:sldIdLst>" + slideIds
                    + "</p:sldIdLst><p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
            }
        }

        static void FeedXml(OpenXmlPart part, string xml)
        {
            using (MemoryStream data = new MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml)))
            {
                part.FeedData(data);
            }
        }

        /// <summary>A text box across the slide at <paramref name="y"/> (EMU), text of <paramref name="size"/> hundredths of a point.</summary>
        static string PptText(int id, long y, long height, int size, string text)
        {
            return "<p:sp><p:nvSpPr><p:cNvPr id=\"" + id + "\" name=\"Text " + id + "\"/><p:cNvSpPr txBox=\"1\"/><p:nvPr/></p:nvSpPr><p:spPr><a:xfrm><a:off x=\"457200\" y=\"" + y + "\"/><a:ext cx=\"8229600\" cy=\"" + height
                + "\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr><p:txBody><a:bodyPr wrap=\"square\"/><a:lstStyle/><a:p><a:pPr algn=\"ctr\"/>" + PptRun(text, size, true) + "</a:p></p:txBody></p:sp>";
        }

        static string PptRun(string text, int size, bool bold)
        {
            return "<a:r><a:rPr lang=\"en-US\" sz=\"" + size + "\"" + (bold ? " b=\"1\"" : "") + "/><a:t>" + System.Security.SecurityElement.Escape(text ?? "") + "</a:t></a:r>";
        }

        /// <summary>A table of the header and rows below the title.</summary>
        static string PptTable(string[] header, List<string[]> rows)
        {
            StringBuilder xml = new StringBuilder("<p:graphicFrame><p:nvGraphicFramePr><p:cNvPr id=\"4\" name=\"Tasks\"/><p:cNvGraphicFramePr><a:graphicFrameLocks noGrp=\"1\"/></p:cNvGraphicFramePr><p:nvPr/></p:nvGraphicFramePr>"
                + "<p:xfrm><a:off x=\"457200\" y=\"1143000\"/><a:ext cx=\"8229600\" cy=\"" + 320040 * (rows.Count + 1) + "\"/></p:xfrm><a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/table\"><a:tbl><a:tblPr firstRow=\"1\"/><a:tblGrid>");
            foreach (int width in PptWidths)
            {
                xml.Append("<a:gridCol w=\"" + width + "\"/>");
            }
            xml.Append("</a:tblGrid>");
            List<string[]> all = new List<string[]>(rows);
            all.Insert(0, header);
            foreach (string[] row in all)
            {
                xml.Append("<a:tr h=\"320040\">");
                foreach (string cell in row)
                {
                    xml.Append("<a:tc><a:txBody><a:bodyPr/><a:lstStyle/><a:p>" + PptRun(cell, 1000, row == header) + "</a:p></a:txBody><a:tcPr>"
                        + "<a:solidFill><a:srgbClr val=\"" + (row == header ? "DCE6F2" : "FFFFFF") + "\"/></a:solidFill></a:tcPr></a:tc>");
                }
                xml.Append("</a:tr>");
            }
            return xml.Append("</a:tbl></a:graphicData></a:graphic></p:graphicFrame>").ToString();
        }

        /// <summary>The theme a presentation needs: Office colours, Calibri, plain fills, lines and effects.</summary>
        static string PptTheme()
        {
            StringBuilder xml = new StringBuilder("<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office\"><a:themeElements><a:clrScheme name=\"Office\">");
            string[] names = { "dk1", "lt1", "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" };
            string[] colors = { "000000", "FFFFFF", "1F497D", "EEECE1", "4F81BD", "C0504D", "9BBB59", "8064A2", "4BACC6", "F79646", "0000FF", "800080" };
            for (int i = 0; i < names.Length; i++)
            {
                xml.Append("<a:" + names[i] + "><a:srgbClr val=\"" + colors[i] + "\"/></a:" + names[i] + ">");
            }
            string font = "<a:latin typeface=\"Calibri\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/>";
            string fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>";
            xml.Append("</a:clrScheme><a:fontScheme name=\"Office\"><a:majorFont>" + font + "</a:majorFont><a:minorFont>" + font + "</a:minorFont></a:fontScheme><a:fmtScheme name=\"Office\">");
            string[] lists = { "fillStyleLst", "lnStyleLst", "effectStyleLst", "bgFillStyleLst" };
            string[] items = { fill, "<a:ln w=\"9525\">" + fill + "</a:ln>", "<a:effectStyle><a:effectLst/></a:effectStyle>", fill };
            for (int i = 0; i < lists.Length; i++)
            {
                xml.Append("<a:" + lists[i] + ">" + items[i] + items[i] + items[i] + "</a:" + lists[i] + ">");
            }
            return xml.Append("</a:fmtScheme></a:themeElements></a:theme>").ToString();
        }

        /// <summary>Keeps the recent cloud files for the browser (a year).</summary>
        public static void SetRecentFilesCookie(HttpResponse response, RecentFiles files)
        {
            HttpCookie cookie = new HttpCookie("RecentFiles", files.ToString());
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            response.Cookies.Add(cookie);
        }

        #endregion
    }
}
