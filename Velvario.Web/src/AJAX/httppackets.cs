/*
 * Builds packet objects in the AJAX namespace that gather localized labels and current values for
 * dialogs: the filter and table pickers, the server folder chooser, the ODBC chooser and the
 * tabbed Options dialog. Most classes derive from Packet and reset its Error and ErrorMessage.
 * Labels come from Utils.LangValue or the language dictionary. Each Options tab constructor sets
 * its labels first and then its values, because SetValues replaces "$PROJECT$" inside labels that
 * were set earlier. When the MPPFile is null, it falls back to fixed defaults.
 * InitMppFolderPathPacket reads ServerLink entries from the root web.config and measures files and
 * folders on disk, and IsServerLinkPath checks paths against the same entries.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Web.Compilation;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.IO;
using System.Linq;

using System.Globalization;

namespace Velvario.Web.AJAX
{
    #region InitMoreFiltersPacket ************************************************

    /// <summary>
    /// Holds the filter lists and captions for the filter dialog. The constructor leaves only empty
    /// lists and cleared flags, so the caller must fill the captions and the filter entries.
    /// </summary>
    public class InitMoreFiltersPacket : Packet
    {
        public String Title;
        public String FiltersLable;
        public String Task;
        public String Resource;
        public String Highlight;
        public String Apply;
        public String Cancel;
        public Velvario.MPPPCL.Support.Collections.ArrayList TaskFilters;
        public Velvario.MPPPCL.Support.Collections.ArrayList ResourceFilters;

        //Createing dialog will pass here what zhe next filter will.
        public Boolean selectedTaskFilter;
        /// <summary>
        /// Paired with selectedTaskFilter for the resource side. Both flags start false.
        /// </summary>
        public Boolean selectedResourceFilter;

        /// <summary>
        /// Clears Packet's error state and creates the lists, so callers can Add to them without a
        /// null check.
        /// </summary>
        public InitMoreFiltersPacket() 
        {   
            Error = false;
            ErrorMessage = "";
            TaskFilters = new Velvario.MPPPCL.Support.Collections.ArrayList();
            ResourceFilters = new Velvario.MPPPCL.Support.Collections.ArrayList();
            selectedTaskFilter = false;
            selectedResourceFilter = false;
        }
    }
    #endregion
    #region InitMoreTablesDialog *************************************************
    /// <summary>
    /// Has the same layout as InitMoreFiltersPacket, but for tables. It adds isResourceView, which
    /// the constructor leaves at its default of false.
    /// </summary>
    public class InitMoreTablesDialog : Packet
    {
        //This value let me know in the creating dialog witch tables content will shown 
        public Boolean isResourceView;
        public String Title;
        public String Tables;
        public String Task;
        public String Resource;
        public String Apply;
        public String Cancel;
        public Velvario.MPPPCL.Support.Collections.ArrayList TaskTables;
        public Velvario.MPPPCL.Support.Collections.ArrayList ResourceTables;

        //Createing dialog will pass here what the next filter will.
        public Boolean selectedTaskTable;
        public Boolean selectedResourceTable;

        /// <summary>
        /// Starts both table lists empty and both selection flags false. The captions stay null
        /// until the caller sets them.
        /// </summary>
        public InitMoreTablesDialog()
        {   
            Error = false;
            ErrorMessage = "";
            TaskTables = new Velvario.MPPPCL.Support.Collections.ArrayList();
            ResourceTables = new Velvario.MPPPCL.Support.Collections.ArrayList();
            selectedTaskTable = false;
            selectedResourceTable = false;
        }
    }
    #endregion
    #region InitMppFolderPathPacket **********************************************

    /// <summary>
    /// Does not derive from Packet, so it declares its own Error and ErrorMessage. The four lists
    /// are parallel: each qualifying setting adds one entry to each list in the same pass, so index
    /// i names the same path in all four. MppFolderPath, Cancel and Open are never set here.
    /// </summary>
    public class InitMppFolderPathPacket
    {
        public Boolean Error;
        public String ErrorMessage;
        public String MppFolderPath;
        public String Cancel;
        public String Open;
        public Velvario.MPPPCL.Support.Collections.ArrayList MppPathOptions;
        public Velvario.MPPPCL.Support.Collections.ArrayList MppPathsNames;
        public Velvario.MPPPCL.Support.Collections.ArrayList SizesOfFilesAndDirs;
        public Velvario.MPPPCL.Support.Collections.ArrayList Icons;

        public InitMppFolderPathPacket()
        {
            Error = false;
            ErrorMessage = "";
            MppPathOptions = new Velvario.MPPPCL.Support.Collections.ArrayList();
            SizesOfFilesAndDirs = new Velvario.MPPPCL.Support.Collections.ArrayList();
            MppPathsNames = new Velvario.MPPPCL.Support.Collections.ArrayList();
            Icons = new Velvario.MPPPCL.Support.Collections.ArrayList();

            // Opens the root web.config ("~") on every construction, and the loop below walks all
            // of its appSettings.
            System.Configuration.Configuration rootWebConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
            System.Configuration.KeyValueConfigurationCollection appSettings = rootWebConfig.AppSettings.Settings;

            foreach (System.Configuration.KeyValueConfigurationElement kvc in appSettings)
            {
                // Keeps a key only if it contains "ServerLink" and does not contain "kFile_". For
                // example, "ServerLink2" is kept and "kFile_ServerLink" is skipped.
                // IsServerLinkPath repeats this rule, so change both together.
                if (kvc.Key.Contains("ServerLink") && !kvc.Key.Contains("kFile_"))
                {
                    MppPathOptions.Add(kvc.Value);
                    // Compares the last four characters with case sensitivity. "Plan.MPP"
                    // therefore takes the folder branch. A value shorter than four characters
                    // makes Substring throw ArgumentOutOfRangeException.
                    if (kvc.Value.Substring(kvc.Value.Length - 4) == ".mpp")
                    {
                        Icons.Add("Images/ProjectViewer.ico");
                        // FileInfo.Length throws FileNotFoundException when the file does not
                        // exist. Nothing catches it, so construction fails.
                        FileInfo fi = new FileInfo(kvc.Value);
                        SizesOfFilesAndDirs.Add(GetDirectorySizeString(fi.Length));
                    }
                    else
                    {
                        Icons.Add("Images/Folder.ico");
                        // Sums the folder's size recursively through GetDirectorySize, then
                        // formats it like a file size.
                        SizesOfFilesAndDirs.Add(GetDirectorySizeString(GetDirectorySize(kvc.Value)));
                    }
                    // Keeps the text after the last backslash: "C:\Plans\Site.mpp" gives
                    // "Site.mpp". With no backslash, LastIndexOf returns -1, so the start becomes
                    // 0 and the whole value is kept.
                    MppPathsNames.Add(kvc.Value.Substring(kvc.Value.LastIndexOf('\\') + 1));
                } 
            }
        }

        /// <summary>
        /// True when path is one of the ServerLink entries above or lies inside a ServerLink folder,
        /// so the server folder dialog reaches only what the settings offer.
        /// </summary>
        public static bool IsServerLinkPath(string path)
        {
            // GetFullPath resolves relative segments before the comparison, so
            // "C:\Plans\..\Other\a.mpp" is checked as "C:\Other\a.mpp". Backslashes are first
            // mapped to the platform separator.
            string full = Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
            // Re-reads the configuration on each call and applies the same key filter as the
            // constructor.
            foreach (System.Configuration.KeyValueConfigurationElement kvc in System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~").AppSettings.Settings)
            {
                if (kvc.Key.Contains("ServerLink") && !kvc.Key.Contains("kFile_"))
                {
                    // Trims the trailing separator so that "C:\Plans\" and "C:\Plans" become the
                    // same link before the comparison.
                    string link = Path.GetFullPath(kvc.Value.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar);
                    // Case-insensitive. Because the prefix test adds a separator, link "C:\Plans"
                    // accepts "C:\Plans\a.mpp" but not "C:\PlansOld\a.mpp". A link to a single
                    // .mpp file matches through the equality test.
                    if (string.Equals(full, link, StringComparison.OrdinalIgnoreCase) || full.StartsWith(link + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the lengths of the files directly in p, then recurses into each subdirectory. An
        /// empty folder gives 0. Errors such as UnauthorizedAccessException or
        /// DirectoryNotFoundException propagate, because nothing catches them. Recursion depth
        /// follows the folder nesting depth.
        /// </summary>
        public static long GetDirectorySize(string p)
        {
            string[] a = Directory.GetFiles(p);
            string[] b = Directory.GetDirectories(p);

            long directorySize = 0;

            foreach (string name in a)
            {
                FileInfo fi = new FileInfo(name);
                directorySize += fi.Length;
            }
            foreach (string name in b)
            {
                directorySize += GetDirectorySize(name);
            }
            return directorySize;
        }

        /// <summary>
        /// Integer division truncates, and no space separates number and unit. 1023 gives
        /// "1023bytes", 1536 gives "1KB", 2047 gives "1KB". There is no larger unit, so 5 GB shows
        /// as "5242880KB".
        /// </summary>
        public static string GetDirectorySizeString(long size)
        {
            String s = "";
            if (size < 1024)
            {
                s = size + "bytes";
            }
            else
            {
                s = (size / 1024) + "KB";
            }
            return s;
        }

    }
    #endregion
    #region InitOpenODBCPacket ***************************************************


    /// <summary>
    /// Carries a Title and two lists, Options and DSN, for the ODBC dialog. The constructor creates
    /// only the empty lists and leaves Title null.
    /// </summary>
    public class InitOpenODBCPacket : Packet
    {
        public String Title;

        public Velvario.MPPPCL.Support.Collections.ArrayList Options;
        public Velvario.MPPPCL.Support.Collections.ArrayList DSN;
        
        public InitOpenODBCPacket() 
        {
            Error = false;
            ErrorMessage = "";
            Options = new Velvario.MPPPCL.Support.Collections.ArrayList();
            DSN = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }
    #endregion
    #region InitOptionsProjectInfoTabPacket **************************************

    /// <summary>
    /// Supplies the captions and current values for the project information tab of the Options
    /// dialog.
    /// </summary>
    public class InitOptionsProjectInfoTabPacket : Packet
    {
        public String titleLabel;
        public String ProjectNameLabel;
        public String ManagerLabel;
        public String CompanyLabel;
        public String CommentsLabel;
        public String StartDateLabel;
        public String ProjectCalendarLabel;
        public String StandardCalendar;
        public String M24HoursCalendar;
        public String NightShiftCalendar;
        public String StandardCalendarDescription;
        public String M24HoursCalendarDescription;
        public String NightShiftCalendarDescription;
        public String DefineAdditionalCalendarsLabel;

        public String ProjectNameValue;
        public String ManagerValue;
        public String CompanyValue;
        public String CommentsValue;
        public String StartDateAsString;
        public String ProjectCalendarAsString;

        /// <summary>
        /// mppFile may be null: the values then become empty strings, and the start date becomes
        /// today. The label step runs first but does not depend on the file.
        /// </summary>
        public InitOptionsProjectInfoTabPacket(Velvario.MPPPCL.Mpp.MPPFile mppFile, Velvario.MPPPCL.Mpp.Lang language)
        {
            SetLanguageLabels(language);
            SetValues(mppFile);
        }

        /// <summary>
        /// Looks up each caption by key, including the names and descriptions of the three
        /// predefined calendars.
        /// </summary>
        void SetLanguageLabels(Velvario.MPPPCL.Mpp.Lang language)
        {
            titleLabel = Utils.LangValue(language, "kTools_Options_ProjectInfo");
            ProjectNameLabel = Utils.LangValue(language, "kFRMODBC_CP_ProjectName");
            ManagerLabel = Utils.LangValue(language, "kFRMProperties_Manager");
            CompanyLabel = Utils.LangValue(language, "kFRMProperties_Company");
            CommentsLabel = Utils.LangValue(language, "kFRMProperties_Comments");
            StartDateLabel = Utils.LangValue(language, "kFRMProperties_Startdate");
            ProjectCalendarLabel = Utils.LangValue(language, "kFRMCal_ProjCal");
            StandardCalendar = Utils.LangValue(language, "kcalendar_standard");
            M24HoursCalendar = Utils.LangValue(language, "kcalendar_24hrs");
            NightShiftCalendar = Utils.LangValue(language, "kcalendar_nightsft");
            StandardCalendarDescription = Utils.LangValue(language, "kPredefinedCalendars_Description_Standard");
            M24HoursCalendarDescription = Utils.LangValue(language, "kPredefinedCalendars_Description_24Hours");
            NightShiftCalendarDescription = Utils.LangValue(language, "kPredefinedCalendars_Description_NightShift");
            DefineAdditionalCalendarsLabel = Utils.LangValue(language, "kTools_Options_DefineAdditionalCalendars");
        }

        void SetValues(Velvario.MPPPCL.Mpp.MPPFile mppFile)
        {
            bool mppOpened = mppFile != null;

            // With a file, takes the pattern at OptionsViewDate.Default in Patterns. Otherwise it
            // uses the current culture's short date pattern. Only the no-file branch of
            // StartDateAsString uses this pattern. The file branch calls StartDate.ToString()
            // without it.
            string projectDateFormat = mppOpened ? mppFile.OptionsViewDate.Patterns[mppFile.OptionsViewDate.Default].ToString() : System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

            ProjectNameValue = GetProjectNameValue(mppFile);
            ManagerValue = mppOpened ? mppFile.ProjectHeader.Manager : "";
            CompanyValue = mppOpened ? mppFile.ProjectHeader.Company : "";
            Velvario.MPPPCL.Mpp.Task projectTask = mppOpened ? mppFile.getTaskByUniqueID(0) : null; // Project task is unique with ID 0
            // The comments field is the notes text of the project task. It falls back to "" when
            // no file is open or that task is not found.
            CommentsValue = projectTask != null ? projectTask.NotesText : "";
            // Without a file, shows today's date in the culture's short date pattern, for example
            // "3/14/2025" under en-US.
            StartDateAsString = mppOpened ? mppFile.ProjectHeader.StartDate.ToString() : DateTime.Today.ToString(projectDateFormat);
            ProjectCalendarAsString = mppOpened ? mppFile.ProjectHeader.Calendar : "";
        }

        /// <summary>
        /// Strips the directory part and a trailing ".mpp": "C:\Plans\Site.mpp" gives "Site". Only
        /// backslashes count as separators, and the extension test is case-sensitive, so "Site.MPP"
        /// stays unchanged. A null file gives "".
        /// </summary>
        string GetProjectNameValue(Velvario.MPPPCL.Mpp.MPPFile mppFile)
        {
            string projectName = mppFile != null ? mppFile.mFileName : "";

            int lastSlashIndex = projectName.LastIndexOf('\\');
            if (lastSlashIndex >= 0)
            {
                projectName = projectName.Remove(0, lastSlashIndex + 1);
            }

            if (projectName.EndsWith(".mpp"))
            {
                projectName = projectName.Substring(0, projectName.Length - 4);
            }

            return projectName;
        }
    }
    #endregion
    #region InitOptionsScheduleTabPacket *****************************************

    /// <summary>
    /// Supplies the captions, lists and current values for the schedule tab of the Options dialog.
    /// </summary>
    public class InitOptionsScheduleTabPacket : Packet
    {
        public String titleLabel;
        public String calendarLabel;
        public String weekLabel;
        public String yearLabel;
        public String startLabel;
        public String endLabel;
        public String hoursPerDayLabel;
        public String hoursPerWeekLabel;
        public String daysPerMonthLabel;

        public String startText;
        public String endText;
        public String hoursPerDayText;
        public String hoursPerWeekText;
        public String daysPerMonthText;
        public Velvario.MPPPCL.Support.Collections.ArrayList weekDays;
        public int selectedWeekDay;
        public Velvario.MPPPCL.Support.Collections.ArrayList months;
        public int selectedMonth;

        /// <summary>
        /// The lists must exist before SetLanguageLabels, which adds to them. Swapping these steps
        /// would throw NullReferenceException.
        /// </summary>
        public InitOptionsScheduleTabPacket(Velvario.MPPPCL.Mpp.MPPFile mppFile, Velvario.MPPPCL.Mpp.Lang language)
        {
            weekDays = new Velvario.MPPPCL.Support.Collections.ArrayList();
            months = new Velvario.MPPPCL.Support.Collections.ArrayList();
            SetLanguageLabels(language);
            SetValues(mppFile);
        }

        /// <summary>
        /// weekDays runs from Sunday (position 0) to Saturday, and months from January (position 0)
        /// to December.
        /// </summary>
        void SetLanguageLabels(Velvario.MPPPCL.Mpp.Lang language)
        {
            titleLabel = Utils.LangValue(language, "kTools_Options_Schedule");
            calendarLabel = Utils.LangValue(language, "kTools_Options_Calendar_CalendarOptions");
            weekLabel = Utils.LangValue(language, "kTools_Options_Calendar_WeekStarts");
            yearLabel = Utils.LangValue(language, "kTools_Options_Calendar_FiscalYear");
            startLabel = Utils.LangValue(language, "kTools_Options_Calendar_DefaultStart");
            endLabel = Utils.LangValue(language, "kTools_Options_Calendar_DefaultEnd");
            hoursPerDayLabel = Utils.LangValue(language, "kTools_Options_Calendar_HoursPerDay");
            hoursPerWeekLabel = Utils.LangValue(language, "kTools_Options_Calendar_HoursPerWeek");
            daysPerMonthLabel = Utils.LangValue(language, "kTools_Options_Calendar_DaysPerMonth");
            weekDays.Add(Utils.LangValue(language, "kDay_Sunday"));
            weekDays.Add(Utils.LangValue(language, "kDay_Monday"));
            weekDays.Add(Utils.LangValue(language, "kDay_Tuesday"));
            weekDays.Add(Utils.LangValue(language, "kDay_Wednesday"));
            weekDays.Add(Utils.LangValue(language, "kDay_Thursday"));
            weekDays.Add(Utils.LangValue(language, "kDay_Friday"));
            weekDays.Add(Utils.LangValue(language, "kDay_Saturday"));
            months.Add(Utils.LangValue(language, "kMth_January"));
            months.Add(Utils.LangValue(language, "kMth_February"));
            months.Add(Utils.LangValue(language, "kMth_March"));
            months.Add(Utils.LangValue(language, "kMth_April"));
            months.Add(Utils.LangValue(language, "kMth_May"));
            months.Add(Utils.LangValue(language, "kMth_June"));
            months.Add(Utils.LangValue(language, "kMth_July"));
            months.Add(Utils.LangValue(language, "kMth_August"));
            months.Add(Utils.LangValue(language, "kMth_September"));
            months.Add(Utils.LangValue(language, "kMth_October"));
            months.Add(Utils.LangValue(language, "kMth_November"));
            months.Add(Utils.LangValue(language, "kMth_December"));
        }

        void SetValues(Velvario.MPPPCL.Mpp.MPPFile mppFile)
        {
            // Fills the "$PROJECT$" placeholder in the caption already set by SetLanguageLabels,
            // using "" when no file is open.
            calendarLabel = calendarLabel.Replace("$PROJECT$", mppFile != null ? mppFile.ProjectHeader.ProjectTab : "");
            // With no file, both selections are 0, the position of Sunday and January in the lists
            // above.
            selectedWeekDay = mppFile != null ? mppFile.ProjectHeader.WeekStartDay : 0;
            selectedMonth = mppFile != null ? mppFile.ProjectHeader.FiscalYear : 0;

            if (mppFile != null)
            {
                // Formats the times with the current thread culture's short time pattern, for
                // example "8:00 AM" under en-US. The date part of the value is not shown.
                startText = mppFile.DateTimeSettings.DefaultStartTimeAsDate.ToString(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern);
                endText = mppFile.DateTimeSettings.DefaultEndTimeAsDate.ToString(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern);
                hoursPerDayText = mppFile.DefaultSettings.DefaultHoursInDay.ToString();
                hoursPerWeekText = mppFile.DefaultSettings.DefaultHoursInWeek.ToString();
            }
            else
            {
                // Fixed defaults of 08:00 and 17:00, built on the date 1/1/0001. Only the time
                // part reaches the text.
                startText = new DateTime(1, 1, 1, 8, 0, 0).ToString(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern);
                endText = new DateTime(1, 1, 1, 17, 0, 0).ToString(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern);
                hoursPerDayText = "8";
                hoursPerWeekText = "40";
            }
            // Set to "20" in every case, including when a file is open.
            daysPerMonthText = "20";
        }
    }
    #endregion
    #region InitOptionsAdvancedTabPacket *****************************************

    /// <summary>
    /// Supplies the captions, unit choices and outline flags for the advanced tab of the Options
    /// dialog.
    /// </summary>
    public class InitOptionsAdvancedTabPacket : Packet
    {
        //Tool_Options_Advanced
        public String titleLabel;
        public String usernameLabel;
        public String unitsTitleLabel;
        public String minutesLabel;
        public String hoursLabel;
        public String daysLabel;
        public String weeksLabel;
        public String monthsLabel;
        public String yearsLabel;
        public String spaceCheckBoxText;
        public String outlineTitleLabel;
        public String indentNameCheckBoxText;
        public String showOutlineNumberCheckBoxText;
        public String showOutlineSymbolCheckBoxText;
        public String showProjectSummaryTaskCheckBoxText;
        public String showSummaryTaskCheckBoxText;
        //End of Tool_Options_Advanced

        public String usernameText;
        public Boolean spaceCheckBoxChecked;
        public Velvario.MPPPCL.Support.Collections.ArrayList minuteTypes;
        public int selectedMinuteType;
        public Velvario.MPPPCL.Support.Collections.ArrayList hourTypes;
        public int selectedHourType;
        public Velvario.MPPPCL.Support.Collections.ArrayList dayTypes;
        public int selectedDayType;
        public Velvario.MPPPCL.Support.Collections.ArrayList weekTypes;
        public int selectedWeekType;
        public Velvario.MPPPCL.Support.Collections.ArrayList monthTypes;
        public int selectedMonthType;
        public Velvario.MPPPCL.Support.Collections.ArrayList yearTypes;
        public int selectedYearType;
        public Boolean indentNameCheckBoxChecked;
        public Boolean showOutlineNumberCheckBoxChecked;
        public Boolean showOutlineSymbolCheckBoxChecked;
        public Boolean showProjectSummaryTaskCheckBoxChecked;
        public Boolean showSummaryTaskCheckBoxChecked;

        /// <summary>
        /// Creates the six unit lists before SetLanguageLabels fills them. The later replacements
        /// also need the labels set first.
        /// </summary>
        public InitOptionsAdvancedTabPacket(Velvario.MPPPCL.Mpp.MPPFile mppFile, Velvario.MPPPCL.Mpp.Lang language)
        {
            minuteTypes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            hourTypes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            dayTypes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            weekTypes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            monthTypes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            yearTypes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            SetLanguageLabels(language);
            SetValues(mppFile);
        }

        void SetLanguageLabels(Velvario.MPPPCL.Mpp.Lang language)
        {
            //Tool_Options_Advanced
            titleLabel = Utils.LangValue(language, "kTools_Options_Advanced");
            usernameLabel = Utils.LangValue(language, "kTools_Options_General_Username");
            unitsTitleLabel = Utils.LangValue(language, "kTools_Options_General_ViewOptions");
            minutesLabel = Utils.LangValue(language, "kTools_Options_General_Minutes");
            hoursLabel = Utils.LangValue(language, "kTools_Options_General_Hours");
            daysLabel = Utils.LangValue(language, "kTools_Options_General_Days");
            weeksLabel = Utils.LangValue(language, "kTools_Options_General_Weeks");
            monthsLabel = Utils.LangValue(language, "kTools_Options_General_Months");
            yearsLabel = Utils.LangValue(language, "kTools_Options_General_Years");
            spaceCheckBoxText = Utils.LangValue(language, "kTools_Options_General_AddSpace");

            // Reads the language dictionary directly rather than through Utils.LangValue, so a
            // missing key is skipped instead of producing a placeholder.
            Velvario.MPPPCL.Support.Collections.SortedList list = language.HPVDictionary;
            // Tries the variants 0, 1 and 2 of each unit, for example "kDate_0_Min", "kDate_1_Min"
            // and "kDate_2_Min". Each list holds zero to three entries. A missing middle key moves
            // the later entries up by one place.
            for (int i = 0; i <= 2; i++)
            {
                if (list.ContainsKey("kDate_" + i + "_Min"))
                {
                    minuteTypes.Add(list["kDate_" + i + "_Min"].ToString());
                }
                if (list.ContainsKey("kDate_" + i + "_Hr"))
                {
                    hourTypes.Add(list["kDate_" + i + "_Hr"].ToString());
                }
                if (list.ContainsKey("kDate_" + i + "_Day"))
                {
                    dayTypes.Add(list["kDate_" + i + "_Day"].ToString());
                }
                if (list.ContainsKey("kDate_" + i + "_Wk"))
                {
                    weekTypes.Add(list["kDate_" + i + "_Wk"].ToString());
                }
                if (list.ContainsKey("kDate_" + i + "_Mon"))
                {
                    monthTypes.Add(list["kDate_" + i + "_Mon"].ToString());
                }
                if (list.ContainsKey("kDate_" + i + "_Yr"))
                {
                    yearTypes.Add(list["kDate_" + i + "_Yr"].ToString());
                }
            }

            outlineTitleLabel = Utils.LangValue(language, "kTools_Options_View_OutlineOptions");
            indentNameCheckBoxText = Utils.LangValue(language, "kTools_Options_View_IndentName");
            showOutlineNumberCheckBoxText = Utils.LangValue(language, "kTools_Options_View_ShowOutlineNumber");
            showOutlineSymbolCheckBoxText = Utils.LangValue(language, "kTools_Options_View_ShowOutlineSymbol");
            showProjectSummaryTaskCheckBoxText = Utils.LangValue(language, "kTools_Options_View_ShowProjectSummary");
            showSummaryTaskCheckBoxText = Utils.LangValue(language, "kTools_Options_View_ShowSummaryTasks");
            //End of Tool_Options_Advanced
        }

        void SetValues(Velvario.MPPPCL.Mpp.MPPFile mppFile)
        {
            // Fills "$PROJECT$" in the units caption. The outline caption below gets the same
            // treatment.
            unitsTitleLabel = unitsTitleLabel.Replace("$PROJECT$", mppFile != null ? mppFile.ProjectHeader.ProjectTab : "");
            if (mppFile != null)
            {
                // Copies the file's time unit settings as stored.
                selectedMinuteType = mppFile.Options.Edit.TimeUnits_Minutes;
                selectedHourType = mppFile.Options.Edit.TimeUnits_Hours;
                selectedDayType = mppFile.Options.Edit.TimeUnits_Days;
                selectedWeekType = mppFile.Options.Edit.TimeUnits_Weeks;
                selectedMonthType = mppFile.Options.Edit.TimeUnits_Months;
                selectedYearType = mppFile.Options.Edit.TimeUnits_Years;
                spaceCheckBoxChecked = mppFile.Options.Edit.TimeUnits_AddSpaceBeforeLabel;
            }
            else
            {
                // Fixed defaults with no file open: every unit gets 1 except days, which gets 2.
                selectedMinuteType = 1;
                selectedHourType = 1;
                selectedDayType = 2;
                selectedWeekType = 1;
                selectedMonthType = 1;
                selectedYearType = 1;
                spaceCheckBoxChecked = true;
            }

            // Needs outlineTitleLabel, which SetLanguageLabels has already assigned.
            outlineTitleLabel = outlineTitleLabel.Replace("$PROJECT$", mppFile != null ? mppFile.ProjectHeader.ProjectTab : "");
            if (mppFile != null)
            {
                indentNameCheckBoxChecked = mppFile.ProjectHeader.IndentName;
                showOutlineNumberCheckBoxChecked = mppFile.ProjectHeader.ShowOutlineNumber;
                showOutlineSymbolCheckBoxChecked = mppFile.ProjectHeader.ShowOutlineSymbol;
                showProjectSummaryTaskCheckBoxChecked = mppFile.ProjectHeader.ShowProjectSummaryTask;
                showSummaryTaskCheckBoxChecked = mppFile.ProjectHeader.ShowSummaryTasks;
            }
            else
            {
                // Without a file, indent, outline symbol and summary tasks are on, while outline
                // number and project summary are off.
                indentNameCheckBoxChecked = true;
                showOutlineNumberCheckBoxChecked = false;
                showOutlineSymbolCheckBoxChecked = true;
                showProjectSummaryTaskCheckBoxChecked = false;
                showSummaryTaskCheckBoxChecked = true;
            }
        }
    }
    #endregion
    #region InitOptionsPacket ****************************************************

    /// <summary>
    /// Bundles the dialog title and buttons with one field per tab. The constructor sets only the
    /// three labels, so all six tab fields stay null until the caller assigns them.
    /// </summary>
    public class InitOptionsPacket : Packet
    {
        public String titleLabel;
        public String actionButtonLabel;
        public String cancelButtonLabel;
        public InitOptionsGeneralSettingsTabPacket generalSettingsTabPacket;
        public InitOptionsProjectInfoTabPacket projectInfoTabPacket;
        public InitOptionsScheduleTabPacket scheduleTabPacket;
        public InitOptionsAdvancedTabPacket advancedTabPacket;
        public InitOptionsProjectServerTabPacket projectServerTabPacket;
        public InitOptionsSharepointTabPacket sharepointTabPacket;

        public InitOptionsPacket(Velvario.MPPPCL.Mpp.Lang language)
        {
            SetLanguageLabels(language);
        }

        void SetLanguageLabels(Velvario.MPPPCL.Mpp.Lang language)
        {
            titleLabel = Utils.LangValue(language, "kTools_OptionsTitle");
            actionButtonLabel = Utils.LangValue(language, "kOK");
            cancelButtonLabel = Utils.LangValue(language, "kCancel");
        }
    }
    #endregion
    #region InitOptionsProjectServerTabPacket ************************************

    /// <summary>
    /// Holds only captions and messages. selectedCollaborateUsingOption, projectServerURLText and
    /// selectedUserAccountRadioButton are not set here and keep their default values.
    /// </summary>
    public class InitOptionsProjectServerTabPacket : Packet
    {
        public String titleLabel;
        public String collaborationOptionsLabel;
        public String collaborateUsingLabel;
        public String projectServerURLLabel;
        public String testConnectionButtonText;
        public String identificationLabel;
        public String userAccountTypeWindowsLabel;
        public String userAccountTypeMSProjectServerLabel;
        public String goToGeneralLabel;

        public String httpErrorMessage;
        public String connectionErrorMessage;
        public String databaseErrorMessage;
        public String connectionValidMessage;

        public String selectedCollaborateUsingOption;
        public String projectServerURLText;
        public int selectedUserAccountRadioButton;

        public InitOptionsProjectServerTabPacket(Velvario.MPPPCL.Mpp.Lang language)
        {
            SetLanguageLabels(language);
        }

        void SetLanguageLabels(Velvario.MPPPCL.Mpp.Lang language)
        {
            // These four message texts are loaded up front, apparently for the connection test.
            httpErrorMessage = Utils.LangValue(language, "kTools_Options_Collaborate_MsgErrHttp");
            connectionErrorMessage = Utils.LangValue(language, "kTools_Options_Collaborate_MsgErrConnection");
            databaseErrorMessage = Utils.LangValue(language, "kTools_Options_Collaborate_MsgErrDatabase");
            connectionValidMessage = Utils.LangValue(language, "kTools_Options_Collaborate_MsgValid");

            // The title is fixed English text rather than a language lookup.
            titleLabel = "Project Server";
            collaborationOptionsLabel = Utils.LangValue(language, "kTools_Options_Collaborate_CollaborateOptions");
            collaborateUsingLabel = Utils.LangValue(language, "kTools_Options_Collaborate_CollaborateUsing");
            projectServerURLLabel = Utils.LangValue(language, "kTools_Options_Collaborate_ProjectServerURL");
            testConnectionButtonText = Utils.LangValue(language, "kTools_Options_Collaborate_Test");
            identificationLabel = Utils.LangValue(language, "kTools_Options_Collaborate_Identification");
            userAccountTypeWindowsLabel = Utils.LangValue(language, "kTools_Options_Collaborate_WindowsUser");
            userAccountTypeMSProjectServerLabel = Utils.LangValue(language, "kTools_Options_Collaborate_ProjectUser");
            goToGeneralLabel = Utils.LangValue(language, "kTools_Options_Collaborate_GoToGeneral");
        }
    }
    #endregion
    #region InitOptionsSharepointTabPacket ***************************************

    /// <summary>
    /// The title and helper text are fixed English strings. Only the URL caption comes from the
    /// language file, with ":" appended. sharepointURLText is left null.
    /// </summary>
    public class InitOptionsSharepointTabPacket : Packet
    {
        public String titleLabel;
        public String sharepointURLLabel;
        public String sharepointURLAdditionalText;

        public String sharepointURLText;

        public InitOptionsSharepointTabPacket(Velvario.MPPPCL.Mpp.Lang language)
        {
            SetLanguageLabels(language);
        }

        void SetLanguageLabels(Velvario.MPPPCL.Mpp.Lang language)
        {
            titleLabel = "SharePoint";
            sharepointURLLabel = Utils.LangValue(language, "kSharePoint_Url") + ":";
            sharepointURLAdditionalText = "Please enter your SharePoint Server or SharePoint Online URL Location";
        }
    }
    #endregion
    #region InitOptionsGeneralSettingsTabPacket **********************************

    /// <summary>
    /// Supplies the language list, date formats and currency options for the general settings tab.
    /// </summary>
    public class InitOptionsGeneralSettingsTabPacket : Packet
    {
        public String titleLabel;
        public String dateFormatLabel;
        public String languageLabel;
        public Velvario.MPPPCL.Support.Collections.ArrayList languagesList;
        
        //Tool_Options_General_Currency
        public String currencyTitleLabel;
        public String currencyNameLabel;
        public String currencySymbolLabel;
        public String currencyDigitsLabel;
        public String currencyPlacementLabel;
        //End of Tool_Options_General_Currency
        
        public Velvario.MPPPCL.Support.Collections.ArrayList dateFormats;
        public int selectedDateFormat;
        /// <summary>
        /// Starts as "" and is then overwritten by SetLanguages during construction.
        /// </summary>
        public String selectedLanguage = "";
        public String currencySymbolText;
        public String currencyDigitsText;
        public Dictionary<string, string> currencyNames;
        public String selectedCurrencyName;
        public Velvario.MPPPCL.Support.Collections.ArrayList currencyPlacements;
        public int selectedCurrencyPlacement;

        /// <summary>
        /// defaultDateFormatIndex is compared with the values of OrderList, not with positions in
        /// dateFormats.
        /// </summary>
        public InitOptionsGeneralSettingsTabPacket(Velvario.MPPPCL.Mpp.MPPFile mppFile, Velvario.MPPPCL.Mpp.Lang language, int defaultDateFormatIndex)
        {
            dateFormats = new Velvario.MPPPCL.Support.Collections.ArrayList();
            currencyPlacements = new Velvario.MPPPCL.Support.Collections.ArrayList();
            SetLanguageLabels(language);
            SetValues(mppFile, defaultDateFormatIndex, language);
        }

        void SetLanguageLabels(Velvario.MPPPCL.Mpp.Lang language)
        {
            titleLabel = Utils.LangValue(language, "kTools_Options_GeneralSettings");
            dateFormatLabel = Utils.LangValue(language, "kTools_Options_View_DateFormat");
            languageLabel = Utils.LangValue(language, "kFRMSelectLanguage_Language");
            //Tool_Options_General_Currency
            currencyTitleLabel = Utils.LangValue(language, "kTools_Options_View_CurrencyOptions");
            currencyNameLabel = Utils.LangValue(language, "kDashboard_Currency");
            currencySymbolLabel = Utils.LangValue(language, "kTools_Options_View_Symbol");
            currencyDigitsLabel = Utils.LangValue(language, "kTools_Options_View_DecimalDigits");
            currencyPlacementLabel = Utils.LangValue(language, "kTools_Options_View_Placement");
            //End of Tool_Options_General_Currency
        }

        void SetValues(Velvario.MPPPCL.Mpp.MPPFile mppFile, int defaultDateFormatIndex, Velvario.MPPPCL.Mpp.Lang language)
        {
            // Loads the language list first. This step touches only the language, not the file.
            SetLanguages(language);
            
            // index counts positions in dateFormats. When the value k equals
            // defaultDateFormatIndex, that position is recorded. For example, with values 5, 2, 9
            // and a default of 9, three formats are added and selectedDateFormat becomes 2. With
            // no match, or no file, it stays 0, and with no file dateFormats is empty.
            int index = 0;
            if (mppFile != null)
            {
                foreach (int k in mppFile.OptionsViewDate.OrderList.Values)
                {
                    dateFormats.Add(mppFile.OptionsViewDate.GetDate(mppFile.OptionsViewDate.DateTemplate, k, mppFile));
                    if (k == defaultDateFormatIndex)
                    {
                        selectedDateFormat = index;
                    }
                    index++;
                }
            }
            //Tool_Options_General_Currency
            currencyTitleLabel = currencyTitleLabel.Replace("$PROJECT$", mppFile != null ? mppFile.ProjectHeader.ProjectTab : "");
            if (mppFile != null)
            {
                currencySymbolText = mppFile.CurrencySettings.CurrencySymbol;
                currencyDigitsText = mppFile.CurrencySettings.CurrencyDigits.ToString();
                selectedCurrencyPlacement = mppFile.CurrencySettings.SymbolPosition;
            }
            else
            {
                currencySymbolText = "$";
                currencyDigitsText = "2";
                selectedCurrencyPlacement = 0;
            }
           
            // Builds four samples in this order: symbol before, after, before with a space, after
            // with a space. With "$" they read "$1", "1$", "$ 1", "1 $". selectedCurrencyPlacement
            // comes from the file's SymbolPosition, or 0.
            currencyPlacements.Add(currencySymbolText + "1");
            currencyPlacements.Add("1" + currencySymbolText);
            currencyPlacements.Add(currencySymbolText + " 1");
            currencyPlacements.Add("1 " + currencySymbolText);
            //End of Tool_Options_General_Currency

            SetCurrencyValues(mppFile);
        }

        void SetCurrencyValues(Velvario.MPPPCL.Mpp.MPPFile mppFile)
        {
            // A fixed table of 18 currency codes and their symbols, rebuilt on every construction.
            // Several codes share "$", and CNY and JPY share "¥", so a symbol alone does not
            // identify a code.
            currencyNames = new Dictionary<string, string>()
            {
                { "AUD", "$" },
                { "BRL", "R$" },
                { "CAD", "$" },
                { "CHF", "CHF" },
                { "CNY", "¥" },
                { "DKK", "kr." },
                { "EUR", "€" },
                { "GBP", "£" },
                { "HKD", "HK$" },
                { "HUF", "Ft" },
                { "JPY", "¥" },
                { "MXN", "$" },
                { "NOK", "kr" },
                { "NZD", "$" },
                { "RON", "lei" },
                { "SEK", "kr" },
                { "USD", "$" },
                { "ZAR", "R" }
            };

            // Uses the file's currency name, or "USD" when no file is open. Nothing checks that
            // the name is a key in currencyNames.
            selectedCurrencyName = mppFile != null ? mppFile.CurrencySettings.getCurrencyName() : "USD";
        }

        void SetLanguages(Velvario.MPPPCL.Mpp.Lang language)
        {
            selectedLanguage = language.Language;

            // Maps a path relative to the current request, so it needs HttpContext.Current.
            // Outside a request, this line throws NullReferenceException.
            string path = System.Web.HttpContext.Current.Server.MapPath(".\\Languages\\");
            DirectoryInfo langDir = new DirectoryInfo(path);
            FileInfo[] langPaths = langDir.GetFiles();

            Velvario.MPPPCL.Support.Collections.ArrayList langs = new Velvario.MPPPCL.Support.Collections.ArrayList();
            foreach (FileInfo f in langPaths)
            {
                // Loads only files whose names start with a letter. Each one is parsed in full
                // just to read its Language name, so the cost grows with the number of files. The
                // list follows the order of GetFiles, which is not guaranteed to be sorted.
                if (Char.IsLetter(f.Name[0]))
                {
                    Velvario.MPPPCL.Mpp.Lang l = new Velvario.MPPPCL.Mpp.Lang();
                    l.LoadLangFile(EltaVo.StreamUtils.GetReadStream(f.FullName));
                    langs.Add(l.Language);
                }
            }

            // Copies the collected names into a list sized in advance. A folder with no matching
            // files leaves an empty list.
            languagesList = new Velvario.MPPPCL.Support.Collections.ArrayList(langs.Count);
            languagesList.AddRange(langs);
        }
    }
    #endregion
}
