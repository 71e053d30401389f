/*
 * Holds, in four Packet subclasses, the caption texts and current setting values for the calendar,
 * collaborate, general and view tabs of an options screen. Each class is only public fields, with
 * no behavior. The *Label fields carry captions, while the *Text, *Checked and selected* fields
 * carry values. Lists start out empty in the constructors, so a caller fills them after
 * construction and sets the int field that sits beside each list.
 */
namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Calendar tab data. The *Text fields hold the values shown beside their captions as strings,
    /// so nothing here parses them or checks their range.
    /// </summary>
    public class InitOptionsCalendarTabPacket : Packet
    {
        public string titleLabel;
        public string calendarLabel;
        public string weekLabel;
        public string yearLabel;
        public string startLabel;
        public string endLabel;
        public string hoursPerDayLabel;
        public string hoursPerWeekLabel;
        public string daysPerMonthLabel;
        public string startText;
        public string endText;
        public string hoursPerDayText;
        public string hoursPerWeekText;
        public string daysPerMonthText;
        /// <summary>
        /// Starts out empty from the constructor. Nothing in this class checks that selectedWeekDay
        /// falls inside this list, so whoever fills the packet must keep the two consistent.
        /// </summary>
        public System.Collections.ArrayList weekDays;
        public int selectedWeekDay;
        public System.Collections.ArrayList months;
        public int selectedMonth;

        /// <summary>
        /// Because both lists are created here, a freshly built packet has no null list. Callers
        /// can still assign null to these public fields.
        /// </summary>
        public InitOptionsCalendarTabPacket()
        {
            weekDays = new System.Collections.ArrayList();
            months = new System.Collections.ArrayList();
        }
    }


    /// <summary>
    /// Collaborate tab data. Unlike the other packets it has no lists, so it has no constructor and
    /// every field starts as null or zero.
    /// </summary>
    public class InitOptionsCollaborateTabPacket : Packet
    {
        public string titleLabel;
        public string collaborationOptionsLabel;
        public string collaborateUsingLabel;
        public string projectServerURLLabel;
        public string testConnectionButtonText;
        public string identificationLabel;
        public string userAccountTypeWindowsLabel;
        public string userAccountTypeMSProjectServerLabel;
        public string goToGeneralLabel;
        /// <summary>
        /// These four message texts are carried for the possible connection outcomes. This class
        /// holds them but does not choose among them.
        /// </summary>
        public string httpErrorMessage;
        public string connectionErrorMessage;
        public string databaseErrorMessage;
        public string connectionValidMessage;
        public string selectedCollaborateUsingOption;
        public string projectServerURLText;
        /// <summary>
        /// Identifies the chosen account radio button by an int. Its meaning depends on whoever
        /// fills and reads the packet.
        /// </summary>
        public int selectedUserAccountRadioButton;
 
    }


    /// <summary>
    /// General tab data: six unit lists, each with a selected int beside it, plus the username and
    /// a space checkbox.
    /// </summary>
    public class InitOptionsGeneralTabPacket : Packet
    {
        public string titleLabel;
        public string usernameLabel;
        public string unitsTitleLabel;
        public string minutesLabel;
        public string hoursLabel;
        public string daysLabel;
        public string weeksLabel;
        public string monthsLabel;
        public string yearsLabel;
        public string spaceCheckBoxText;
        public string usernameText;
        public bool spaceCheckBoxChecked;
        public System.Collections.ArrayList minuteTypes;
        public int selectedMinuteType;
        public System.Collections.ArrayList hourTypes;
        public int selectedHourType;
        public System.Collections.ArrayList dayTypes;
        public int selectedDayType;
        public System.Collections.ArrayList weekTypes;
        public int selectedWeekType;
        public System.Collections.ArrayList monthTypes;
        public int selectedMonthType;
        public System.Collections.ArrayList yearTypes;
        public int selectedYearType;

        /// <summary>
        /// All six unit lists start out empty, so each can be filled with Add without a null check.
        /// </summary>
        public InitOptionsGeneralTabPacket()
        {
            minuteTypes = new System.Collections.ArrayList();
            hourTypes = new System.Collections.ArrayList();
            dayTypes = new System.Collections.ArrayList();
            weekTypes = new System.Collections.ArrayList();
            monthTypes = new System.Collections.ArrayList();
            yearTypes = new System.Collections.ArrayList();
        }
    }



    /// <summary>
    /// View tab data. Each checkbox caption is paired with a *Checked flag of the same stem, and
    /// there are two choice lists.
    /// </summary>
    public class InitOptionsViewTabPacket : Packet
    {
        public string titleLabel;
        public string dateFormatLabel;
        public string currencyTitleLabel;
        public string currencySymbolLabel;
        public string currencyDigitsLabel;
        public string currencyPlacementLabel;
        public string showTitleLabel;
        public string show3DCheckBoxText;
        public string projectLinkingOptionsTitleLabel;
        public string showSuccessorsCheckBoxText;
        public string showPredecessorsCheckBoxText;
        public string showExternalLinksFormCheckBoxText;
        public string autoAcceptDifferencesCheckBoxText;
        public string outlineTitleLabel;
        public string indentNameCheckBoxText ;
        public string showOutlineNumberCheckBoxText;
        public string showOutlineSymbolCheckBoxText;
        public string showProjectSummaryTaskCheckBoxText;
        public string showSummaryTaskCheckBoxText;
        public System.Collections.ArrayList dateFormats;
        public int selectedDateFormat;
        public string currencySymbolText;
        /// <summary>
        /// Currency digits travel as text rather than a number, so no range is enforced here.
        /// </summary>
        public string currencyDigitsText;
        public System.Collections.ArrayList currencyPlacements;
        public int selectedCurrencyPlacement;
        public bool show3DCheckBoxChecked;
        public bool showSuccessorsCheckBoxChecked;
        public bool showPredecessorsCheckBoxChecked;
        public bool showExternalLinksFormCheckBoxChecked;
        public bool autoAcceptDifferencesCheckBoxChecked;
        public bool indentNameCheckBoxChecked;
        public bool showOutlineNumberCheckBoxChecked;
        public bool showOutlineSymbolCheckBoxChecked;
        public bool showProjectSummaryTaskCheckBoxChecked;
        public bool showSummaryTaskCheckBoxChecked;

        /// <summary>
        /// Only the two list fields need construction. The bool fields default to false and the
        /// strings to null.
        /// </summary>
        public InitOptionsViewTabPacket()
        {
            dateFormats = new System.Collections.ArrayList();
            currencyPlacements = new System.Collections.ArrayList();
        }
    }

}
