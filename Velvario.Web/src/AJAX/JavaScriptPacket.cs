/*
 * Defines data-carrier classes, all deriving from Packet, that hold label text and option values
 * for report, resource pool, sort, timescale, column, layout, license, presentation and menu
 * dialogs. Each type is only public fields plus, for most, a constructor that sets defaults. None
 * has other methods, and the types share no state. Constructors differ in what they set: some
 * blank every string field and the Error/ErrorMessage pair, some set only that pair, some only
 * create their collections, and some have no constructor. Any field a constructor skips keeps its
 * type default (null, 0 or false) until a caller assigns it. Collection fields that a constructor
 * creates start empty, so callers can add items without a null check.
 */
using System;
using System.Collections.Generic;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Carries the four assignment-report strings. The constructor sets Error to false and every
    /// string, ErrorMessage included, to empty, so a new packet reads as a success with no null
    /// text.
    /// </summary>
    public class InitReportsAssignmentDialog : Packet
    {
        public string WhoDoesWhat;
        public string WhoDoesWhatWhen;
        public string ToDoList;
        public string OverallocatedResources;
        public InitReportsAssignmentDialog()
        {
            Error = false;
            ErrorMessage = "";
            WhoDoesWhat = "";
            WhoDoesWhatWhen = "";
            ToDoList = "";
            OverallocatedResources = "";
        }
    }
    /// <summary>
    /// Same pattern as the assignment packet, for the five cost-report strings. All of them start
    /// empty and Error starts false.
    /// </summary>
    public class InitReportsCostsPacket : Packet
    {
        public string CashFlow;
        public string OverbudgetTasks;
        public string BudgetReport;
        public string OverbudgetResources;
        public string EarnedValue;
        public InitReportsCostsPacket()
        {
            Error = false;
            ErrorMessage = "";
            CashFlow = "";
            OverbudgetTasks = "";
            BudgetReport = "";
            OverbudgetResources = "";
            EarnedValue = "";
        }
    }
    /// <summary>
    /// Carries the six current-activity report strings. The constructor blanks each one and clears
    /// the error pair, so none is null after construction.
    /// </summary>
    public class InitReportsCurrentActivitiesPacket : Packet
    {
        public string UnstartedTasks;
        public string TaskStartedSoon;
        public string TaskInProgress;
        public string CompletedTasks;
        public string ShouldHaveStarted;
        public string SleepingTasks;
        public InitReportsCurrentActivitiesPacket()
        {
            Error = false;
            ErrorMessage = "";
            UnstartedTasks = "";
            TaskStartedSoon = "";
            TaskInProgress = "";
            CompletedTasks = "";
            ShouldHaveStarted = "";
            SleepingTasks = "";
        }
    }
    /// <summary>
    /// ReportsList is the one field the constructor skips, so it stays null until a caller assigns
    /// an array. Code reading it must allow for null, while the three strings start empty.
    /// </summary>
    public class InitReportsCustomPacket : Packet
    {
        public string Preview;
        public string PageSetup;
        public string Print;
        public string[] ReportsList;
        public InitReportsCustomPacket()
        {
            Error = false;
            ErrorMessage = "";
            Preview = "";
            PageSetup = "";
            Print = "";
        }
    }
    /// <summary>
    /// Holds the six top-level report section strings. All of them start empty and Error starts
    /// false.
    /// </summary>
    public class InitReportsMainPacket : Packet
    {
        public string Reports;
        public string Overview;
        public string CurrentActivities;
        public string Costs;
        public string Assignments;
        public string Custom;
        public InitReportsMainPacket()
        {
            Error = false;
            ErrorMessage = "";
            Reports = "";
            Overview = "";
            CurrentActivities = "";
            Costs = "";
            Assignments = "";
            Custom = "";
        }
    }
    /// <summary>
    /// Holds the five overview report strings, each blanked by the constructor along with the error
    /// pair.
    /// </summary>
    public class InitReportsOverviewPacket : Packet
    {
        public string ProjectSummary;
        public string TopLevelTask;
        public string CriticalTask;
        public string Milestones;
        public string WorkingDays;
        public InitReportsOverviewPacket()
        {
            Error = false;
            ErrorMessage = "";
            ProjectSummary = "";
            TopLevelTask = "";
            CriticalTask = "";
            Milestones = "";
            WorkingDays = "";
        }
    }
    /// <summary>
    /// Repeats the fields of the main, overview, current-activities, costs and assignment packets
    /// by name and adds dialog labels such as Ok, Cancel, DateRange and Export. This lets one
    /// packet carry every report string at once.
    /// </summary>
    public class InitReportsPacket : Packet
    {
        public string Reports;
        public string Overview;
        public string CurrentActivities;
        public string Costs;
        public string Assignments;
        public string Custom;
        public string ProjectSummary;
        public string TopLevelTask;
        public string CriticalTask;
        public string Milestones;
        public string WorkingDays;
        public string UnstartedTasks;
        public string TaskStartedSoon;
        public string TaskInProgress;
        public string CompletedTasks;
        public string ShouldHaveStarted;
        public string SleepingTasks;
        public string Ok;
        public string Cancel;
        public string DateRange;
        public string DateRangeText;
        public string ShouldStartBy;
        public string StartBy;
        public string CashFlow;
        public string OverbudgetTasks;
        public string BudgetReport;
        public string OverbudgetResources;
        public string EarnedValue;
        public string UsingResource;
        public string ResourceName;
        public string WhoDoesWhat;
        public string WhoDoesWhatWhen;
        public string ToDoList;
        public string OverallocatedResources;
        public string Preview;
        public string Export;
        /// <summary>
        /// Unlike every string field here, CustomReportsList is not set by the constructor and
        /// stays null until a caller assigns an array.
        /// </summary>
        public string[] CustomReportsList;
        public InitReportsPacket()
        {
            Error = false;
            ErrorMessage = "";
            Reports = "";
            Overview = "";
            CurrentActivities = "";
            Costs = "";
            Assignments = "";
            Custom = "";
            ProjectSummary = "";
            TopLevelTask = "";
            CriticalTask = "";
            Milestones = "";
            WorkingDays = "";
            UnstartedTasks = "";
            TaskStartedSoon = "";
            TaskInProgress = "";
            CompletedTasks = "";
            ShouldHaveStarted = "";
            SleepingTasks = "";
            Ok = "";
            Cancel = "";
            DateRange = "";
            DateRangeText = "";
            ShouldStartBy = "";
            StartBy = "";
            CashFlow = "";
            OverbudgetTasks = "";
            BudgetReport = "";
            OverbudgetResources = "";
            EarnedValue = "";
            UsingResource = "";
            ResourceName = "";
            WhoDoesWhat = "";
            WhoDoesWhatWhen = "";
            ToDoList = "";
            OverallocatedResources = "";
            Preview = "";
            Export = "";
        }
    }

    /// <summary>
    /// The constructor creates Resources empty but never sets Resource, so that string stays null
    /// while the list is ready for items.
    /// </summary>
    public class InitReportsToDoListPacket : Packet
    {
        public string Resource;
        public Velvario.MPPPCL.Support.Collections.ArrayList Resources;
        public InitReportsToDoListPacket()
        {
            Error = false;
            ErrorMessage = "";
            Resources = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }

    /// <summary>
    /// Only the error pair is set. All nine string fields, including ResourcePoolName, stay null
    /// until a caller fills them.
    /// </summary>
    public class InitResourcePool : Packet
    {
        public string Title;
        public string Ok;
        public string Cancel;
        public string Message1;
        public string Message2;
        public string Option1;
        public string Option2;
        public string SelectLocation;
        public string ResourcePoolName;

        public InitResourcePool()
        {
            Error = false;
            ErrorMessage = "";
        }
    }
    /// <summary>
    /// The constructor sets the error pair and creates ListBoxItems empty. Every string, including
    /// ListBoxAsString, stays null. Ascending1 to Ascending3 and HasKeepOutline start false, the
    /// bool default.
    /// </summary>
    public class InitSortDialogPacket : Packet
    {
        public string Title;
        public string Ascending;
        public string Descending;
        public string Reset;
        public string Cancel;
        public string SortBy;
        public string ThenBy;
        public string PreserveNumbering;
        public string KeepOutline;
        public string SelectedValue1;
        public string SelectedValue2;
        public string SelectedValue3;
        public bool Ascending1;
        public bool Ascending2;
        public bool Ascending3;
        public bool HasKeepOutline;
        public Velvario.MPPPCL.Support.Collections.ArrayList ListBoxItems;
        public string ListBoxAsString;

        public InitSortDialogPacket()
        {
            Error = false;
            ErrorMessage = "";
            ListBoxItems = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }

    }
    /// <summary>
    /// No constructor is declared, so all eight strings start null. Error and ErrorMessage keep
    /// whatever values Packet gives them.
    /// </summary>
    public class InitStartPresentationPacket : Packet
    {
        public string titleLabel;
        public string onlinePresentationURLLabel;
        public string startPresentationButtonText;
        public string actionButtonLabel;
        public string copyURLButtonText;
        public string onlinePresentationURLResponse;
        public string statusLabel;
        public string statusLabelSucces;
    }
    /// <summary>
    /// The constructor sets only the error pair. Every label and every value field stays null until
    /// assigned.
    /// </summary>
    public class InitTimescaleDialog : Packet
    {
        public string Timescale;
        public string MiddleTier;
        public string BottomTier;
        public string TopTier;
        public string MiddleTierFormatting;
        public string BottomTierFormatting;
        public string TopTierFormatting;
        public string Units;
        public string Count;
        public string Preview;
        public string Show;
        public string Size;
        public string Ok;
        public string Cancel;
        public string Hours;
        public string Days;
        public string Weeks;
        public string ThirdOfMonths;
        public string Months;
        public string Quarter;
        public string HalfYears;
        public string Years;
        public string OneTier;
        public string TwoTier;
        public string ThreeTier;
        public string StartDate;
        public string WeekStartDay;
        public string HeaderRGB;
        /// <summary>
        /// The tier counts, units and sizes below are held as strings, not numbers.
        /// </summary>
        public string NumberOfTiersValue;
        public string TimescaleSizeValue;
        public string MiddleTierUnitsValue;
        public string MiddleTierUnitsCountValue;
        public string TopTierUnitsValue;
        public string TopTierUnitsCountValue;
        public string BottomTierUnitsValue;
        public string BottomTierUnitsCountValue;
        public string ErrorTimescale;

        public InitTimescaleDialog()
        {
            Error = false;
            ErrorMessage = "";
        }
    }
    /// <summary>
    /// The constructor never touches Error or ErrorMessage, unlike most packets here. It only
    /// creates the four collections, so the strings start null, the int fields 0 and the bools
    /// false.
    /// </summary>
    public class InsertColumnPacket : Packet
    {
        public string titleLabel;
        public string actionButtonLabel;
        public string cancelButtonLabel;
        public string insertAfterLabel;
        public string moveAfterLabel;
        public string fieldNameLabel;
        public string columnTitleLabel;
        public string alignTitleLabel;
        public string alignDataLabel;
        public string widthLabel;
        public string wrappingCheckBoxLabel;
        public string columnDefinition;
        public Velvario.MPPPCL.Support.Collections.SortedList columnNames;
        public string selectedColumnName;
        public bool afterColumnsEnabled;
        public Velvario.MPPPCL.Support.Collections.ArrayList afterColumns;
        /// <summary>
        /// selectedAfterColumn, selectedTitleAlign and selectedDataAlign are plain ints that start
        /// at 0 unless a caller sets them.
        /// </summary>
        public int selectedAfterColumn;
        public Velvario.MPPPCL.Support.Collections.ArrayList titleAligns;
        public int selectedTitleAlign;
        public Velvario.MPPPCL.Support.Collections.ArrayList dataAligns;
        public int selectedDataAlign;
        public bool insertMode;
        public string titleTextBoxText;
        public string widthTextBoxText;
        public bool wrappingCheckBoxChecked;

        public InsertColumnPacket()
        {
            // columnNames keeps its keys in the order set by the NameComparer instance passed here
            // rather than the default key order. Swapping the comparer changes how column names
            // are ordered and looked up.
            columnNames = new Velvario.MPPPCL.Support.Collections.SortedList(
                new EltaVo.NameComparer());
            afterColumns = new Velvario.MPPPCL.Support.Collections.ArrayList();
            titleAligns = new Velvario.MPPPCL.Support.Collections.ArrayList();
            dataAligns = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }
    /// <summary>
    /// The constructor only creates dateFormats and barHeights. The labels stay null,
    /// selectedLinkType, selectedDateFormat and selectedBarHeight start at 0, and every checkbox
    /// flag starts false. The error pair is not set.
    /// </summary>
    public class LayoutPacket : Packet
    {
        public string titleLabel;
        public string actionButtonLabel;
        public string cancelButtonLabel;
        public string linksLabel;
        public string barsLabel;
        public string dateFormatLabel;
        public string barHeightLabel;
        public string allwaysRollupLabel;
        public string hideRollupLabel;
        public string roundBarsLabel;
        public string showSplitsLabel;
        public string showUnassigned;
        public string showUnscheduled;

        public int selectedLinkType;
        public Velvario.MPPPCL.Support.Collections.ArrayList dateFormats;
        public int selectedDateFormat;
        public Velvario.MPPPCL.Support.Collections.ArrayList barHeights;
        public int selectedBarHeight;
        public bool allwaysRollupCheckBoxChecked;
        public bool hideRollupCheckBoxChecked;
        public bool roundBarsCheckBoxChecked;
        public bool showSplitsCheckBoxChecked;
        public bool showUnassignedCheckBoxChecked;
        public bool showUnscheduledCheckBoxChecked;

        public LayoutPacket()
        {
            dateFormats = new Velvario.MPPPCL.Support.Collections.ArrayList();
            barHeights = new Velvario.MPPPCL.Support.Collections.ArrayList();
        }
    }
    /// <summary>
    /// No constructor is declared, so every label, including logoImageURL, starts null, and the
    /// error pair is left as Packet sets it.
    /// </summary>
    public class LicensePacket : Packet
    {
        public string titleLabel;
        public string versionLabel;
        public string logoImageURL;
        public string actionButtonLabel;
        public string cancelButtonLabel;
        public string licenseTypeTextLabel;
        public string licenseTypeLabel;
        public string licenseErrorLabel;
        public string getLicenseFromLabel;
        public string requiredFieldValidationErrorLabel;
    } 
    /// <summary>
    /// A menu entry is itself a Packet. submenuItems is a list that is not created by either
    /// constructor. Code walking submenus must treat it as possibly null and check hasSubmenu
    /// rather than rely on an empty list.
    /// </summary>
    public class MenuItem : Packet
    {
        public string id;
        public bool hidden;
        public bool enabled;
        public bool isChecked;
        public string imageURL;
        public string title;
        public string action;
        public bool hasSubmenu;
        public Velvario.MPPPCL.Support.Collections.ArrayList submenuItems;
        /// <summary>
        /// The default constructor explicitly resets hidden, isChecked, hasSubmenu, imageURL and
        /// submenuItems. It leaves enabled at the bool default false and id, title and action null,
        /// so a caller must set enabled for the item to be active.
        /// </summary>
        public MenuItem()
        {
            hidden = false;
            isChecked = false;
            imageURL = null;
            hasSubmenu = false;
            submenuItems = null;
        }

        /// <summary>
        /// Only the exact string "separator" fills this item, because string.Equals compares
        /// ordinally and case-sensitively. With any other value, for example "Separator", every
        /// field keeps its type default, including enabled false. A null type throws
        /// NullReferenceException at the Equals call.
        /// </summary>
        public MenuItem(string type)
        {
            if (type.Equals("separator"))
            {
                // A separator gets fixed values. Its id is "MenuSeparator", it is visible and
                // enabled, it has no title, image or submenu, and its action is the constant
                // "void(0)".
                id = "MenuSeparator";
                hidden = false;
                enabled = true;
                isChecked = false;
                imageURL = null;
                title = null;
                action = "void(0)";
                hasSubmenu = false;
                submenuItems = null;
            }
        }
    }
}
