/*
 * Builds the contents of a recurring-task dialog for the client in two steps. The constructor
 * stores the file and the language, then fills every label and the lists of month, weekday and
 * ordinal names. SetValues then copies one task's recurrence settings into the value fields,
 * turning stored indexes into positions in those lists and formatting dates and duration as text.
 * When SetValues gets null, the starting values stay: an empty name and duration, every one day
 * and every one week.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using EltaVo;

namespace Velvario.Web.AJAX
{
    public class RecurringTaskInformationPacket : Packet
    {
        /// <summary>
        /// Kept for SetValues, which still needs the file for the duration and date patterns after
        /// construction.
        /// </summary>
        private readonly MPPFile _mppFile;
        private readonly Lang _mLang;

        //Generic stuff
        public string TitleLabel;
        public string OkLabel;
        public string CloseLabel;
        public string TaskNameLabel;
        public string DurationLabel;
        public int SelectedPatternRadioButton;

        //Recurrence pattern stuff
        public string RecurrencePatternLabel;

        //Daily stuff
        public string DailyLabel;
        public string EveryLabel;
        public string DaysLabel;
        public string WorkdaysLabel;
        public bool DailyDaysMode;

        //Weekly stuff
        public string WeeklyLabel;
        public string RecurEveryLabel;
        public string WeeksOnLabel;
        public ArrayList DaysOfTheWeek;
        public ArrayList WeeklySelectedDaysOfTheWeek;

        //Monthly stuff
        public string MonthlyLabel;
        public string DayLabel;
        public int MonthlyDayNumber;
        public string MonthlyOfEveryLabel;
        public int MonthlyOfEveryNumber;
        public string MonthsLabel;
        public string TheLabel;
        public ArrayList Ordinals;
        public int MonthlySelectedOrdinal;
        public int MonthlySelectedDayOfTheWeek;
        public int MonthlyOfEvery2Number;
        public bool MonthlyDayMode;

        //Yearly stuff
        public string YearlyLabel;
        public string YearlyOnLabel;
        public string YearlyOnDateAsString;
        public int YearlySelectedOrdinal;
        public int YearlySelectedDay;
        public string OfLabel;
        public ArrayList MonthsOfTheYear;
        public int YearlySelectedMonth;
        public bool YearlyOnMode;

        //Range of recurrence stuff
        public string RangeOfRecurrenceLabel;
        public string StartLabel;
        public string StartDateAsString;
        public string EndAfterLabel;
        public int EndAfterNumber;
        public string OccurrencesLabel;
        public string EndByLabel;
        public bool InsertMode;   //true if in insertionn false if defening
        public string EndByDateAsString;
        public bool EndAfterMode;

        //Calendar For Scheduling stuff
        public string CalendarForSchedulingLabel;
        public string CalendarLabel;
        public string Calendar;
        public string SchedulingIgnoresLabel;

        /// <summary>
        /// Starting values that are sent unchanged when SetValues receives no task.
        /// </summary>
        public string TaskName = "";
        public string Duration = "";
        public int EveryNumberOfDays = 1;
        public int RecurEveryNumberOfWeeks = 1;

        /// <summary>
        /// Labels are filled here, before any values, so a packet whose SetValues is never called,
        /// or is called with null, still carries the complete dialog text.
        /// </summary>
        public RecurringTaskInformationPacket(MPPFile mppFile, Lang language)
        {
            _mppFile = mppFile;
            _mLang = language;
            SetLanguageLabels();
        }

        public void SetValues(Task mTask)
        {
            if (mTask != null)
            {
                InsertMode = false;
                RecurringTask recTask = mTask.RecurringTask;
                TaskName = mTask.Name;
                // DurationType must be text holding an integer, since Int32.Parse throws on
                // anything else. The MPPDuration built here is rendered in the packet's language.
                MPPDuration duration = new MPPDuration(_mppFile, recTask.Duration, Int32.Parse(recTask.DurationType));
                Duration = duration.ToString(_mLang);
                SelectedPatternRadioButton = recTask.RecurranceType;
                // Start and end dates are both formatted with the pattern that the file's
                // OptionsViewDate marks as its default.
                StartDateAsString = recTask.StartDate.ToString(_mppFile.OptionsViewDate.Patterns[_mppFile.OptionsViewDate.Default].ToString());
                EndByDateAsString = recTask.FinishDate.ToString(_mppFile.OptionsViewDate.Patterns[_mppFile.OptionsViewDate.Default].ToString());
                // Index 0 of the length choice turns on end-after mode; any other index leaves it
                // off. The occurrence count and the end date are both still filled, so the client
                // has both values whichever mode is shown.
                EndAfterMode = recTask.LengthRadioIndex == 0;
                EndAfterNumber = recTask.NumberOfOccurrences;
                Calendar = recTask.CalendarName;
                // A calendar set on the task itself replaces the calendar name stored on the
                // recurrence.
                if (mTask.TaskCalendar != null)
                {
                    Calendar = mTask.TaskCalendar.Name;
                }

                // Daily
                DailyDaysMode = recTask.DailyBoxRadioIndex == 0;
                // The stored combo value is used as the day count as is, with no shift, unlike the
                // ordinal and month indexes further down.
                EveryNumberOfDays = recTask.DailyBoxComboIndex;

                // Weekly
                RecurEveryNumberOfWeeks = recTask.WeeklyBoxComboIndex;

                // The weekday string must have at least seven characters, or temp[i] throws
                // IndexOutOfRangeException. Only the character '1' marks a day; anything else
                // leaves that day out.
                char[] temp = recTask.WeeklyBoxDayOfWeekIndex.ToCharArray();
                WeeklySelectedDaysOfTheWeek = new ArrayList(7);
                int i;
                for (i = 0; i <= 6; i++)
                {
                    if (temp[i].ToString() == "1")
                    {
                        // (i + 6) % 7 moves each position back by one and wraps around: position 0
                        // becomes 6 and position 1 becomes 0. So a string with '1' at positions 1
                        // and 5 yields 0 and 4. Read against the Monday-first DaysOfTheWeek list,
                        // position 0 lands on its last entry, the Sunday label.
                        WeeklySelectedDaysOfTheWeek.Add((i + 6) % 7);
                    }
                }

                // Monthly
                MonthlyDayMode = recTask.MonthlyBoxRadioIndex == 0;
                MonthlyDayNumber = recTask.MonthlyBoxDayIndex;
                MonthlyOfEveryNumber = recTask.MonthlyBoxTopRadioFrequencyComboIndex;
                // Shifted down by one to fit the five-entry Ordinals list. A stored 1 gives 0, the
                // first label, and a stored 5 gives 4, the last label.
                MonthlySelectedOrdinal = (recTask.MonthlyBoxFirstLastComboIndex - 1);
                // Same wrap-around as the weekly days: a stored 0 gives 6 and a stored 1 gives 0.
                MonthlySelectedDayOfTheWeek = (recTask.MonthlyBoxDayComboIndex + 6) % 7;
                MonthlyOfEvery2Number = recTask.MonthlyBoxBottomRadioFrequencyComboIndex;

                // Yearly
                YearlyOnMode = recTask.YearlyBoxRadioIndex == 1;
                // Day number and full month name in the language's culture; for example, the fifth
                // of March gives "5 March" under an English culture.
                YearlyOnDateAsString = recTask.YearlyBoxDate.ToString("d MMMM", _mLang.CurrentCulture);
                // The ordinal and weekday use the same shifts as the monthly fields above.
                YearlySelectedOrdinal = (recTask.YearlyBoxFirstLastComboIndex - 1);
                YearlySelectedDay = (recTask.YearlyBoxDayComboIndex + 6) % 7; ;
                // Shifted down by one, so a stored 1 selects MonthsOfTheYear[0], the January
                // label.
                YearlySelectedMonth = (recTask.YearlyBoxMonthComboIndex - 1);
            }
        }

        /// <summary>
        /// Every label is a Utils.LangValue lookup on the stored language. TaskNameLabel alone gets
        /// a colon added at the end here.
        /// </summary>
        private void SetLanguageLabels()
        {
            TitleLabel = Utils.LangValue(_mLang, "kRecurring_Task_Information");
            OkLabel = Utils.LangValue(_mLang, "kOK");
            CloseLabel = Utils.LangValue(_mLang, "kClose");
            TaskNameLabel = Utils.LangValue(_mLang, "kTaskFieldColumn_Name") + ":";
            DurationLabel = Utils.LangValue(_mLang, "kFRMTaskInfo_Duration");
            RecurrencePatternLabel = Utils.LangValue(_mLang, "kRecurring_RecurrencePattern");
            DailyLabel = Utils.LangValue(_mLang, "kFRMProgressLines_GDaily");
            EveryLabel = Utils.LangValue(_mLang, "kFRMProgressLines_every1");
            DaysLabel = Utils.LangValue(_mLang, "kDate_2_Days");
            WorkdaysLabel = Utils.LangValue(_mLang, "kRecurring_Workdays");

            WeeklyLabel = Utils.LangValue(_mLang, "kFRMProgressLines_GWeekly");
            RecurEveryLabel = Utils.LangValue(_mLang, "kRecurring_RecurEvery");
            WeeksOnLabel = Utils.LangValue(_mLang, "kRecurring_WeeksOn");

            MonthlyLabel = Utils.LangValue(_mLang, "kFRMProgressLines_GMonthly");
            DayLabel = Utils.LangValue(_mLang, "kFRMProgressLines_Day");
            MonthlyOfEveryLabel = Utils.LangValue(_mLang, "kRecurring_Of_Every");
            MonthsLabel = Utils.LangValue(_mLang, "kFRMZoom_Custom_Months");
            TheLabel = Utils.LangValue(_mLang, "kFRMProgressLines_The");

            YearlyLabel = Utils.LangValue(_mLang, "kRecurring_Yearly");
            YearlyOnLabel = Utils.LangValue(_mLang, "kRecurring_On");
            OfLabel = Utils.LangValue(_mLang, "kFRMProgressLines_of");

            RangeOfRecurrenceLabel = Utils.LangValue(_mLang, "kRecurring_Range_of_recurrence");
            StartLabel = Utils.LangValue(_mLang, "kFRMTaskInfo_Gen_Start");
            EndAfterLabel = Utils.LangValue(_mLang, "kRecurring_End_after");
            OccurrencesLabel = Utils.LangValue(_mLang, "kRecurring_Occurrences");
            EndByLabel = Utils.LangValue(_mLang, "kRecurring_End_by");

            CalendarForSchedulingLabel = Utils.LangValue(_mLang, "kRecurring_Calendar_For_Scheduling");
            CalendarLabel = Utils.LangValue(_mLang, "kFRMTaskInfo_Adv_Calendar");
            SchedulingIgnoresLabel = Utils.LangValue(_mLang, "kRecurring_Ignore_Resource_Calendar");

            // The months run from January to December, so position 0 holds January; this is the
            // position the shift on YearlySelectedMonth assumes.
            MonthsOfTheYear = new ArrayList(12);
            MonthsOfTheYear.AddRange(new[]   { Utils.LangValue(_mLang, "kMth_January"),
                                                                Utils.LangValue(_mLang, "kMth_February"),
                                                                Utils.LangValue(_mLang, "kMth_March"),
                                                                Utils.LangValue(_mLang, "kMth_April"),
                                                                Utils.LangValue(_mLang, "kMth_May"),
                                                                Utils.LangValue(_mLang, "kMth_June"),
                                                                Utils.LangValue(_mLang, "kMth_July"),
                                                                Utils.LangValue(_mLang, "kMth_August"),
                                                                Utils.LangValue(_mLang, "kMth_September"),
                                                                Utils.LangValue(_mLang, "kMth_October"),
                                                                Utils.LangValue(_mLang, "kMth_November"),
                                                                Utils.LangValue(_mLang, "kMth_December")});

            // Monday comes first and Sunday last; this is the order the (i + 6) % 7 shifts in
            // SetValues line up with.
            DaysOfTheWeek = new ArrayList(7);
            DaysOfTheWeek.AddRange(new[] { Utils.LangValue(_mLang, "kDay_Monday"),
                                                             Utils.LangValue(_mLang, "kDay_Tuesday"),
                                                             Utils.LangValue(_mLang, "kDay_Wednesday"),
                                                             Utils.LangValue(_mLang, "kDay_Thursday"),
                                                             Utils.LangValue(_mLang, "kDay_Friday"),
                                                             Utils.LangValue(_mLang, "kDay_Saturday"),
                                                             Utils.LangValue(_mLang, "kDay_Sunday") });

            // Five ordinals: first through fourth, then last at index 4.
            Ordinals = new ArrayList(5);
            Ordinals.AddRange(new[] { Utils.LangValue(_mLang, "kFRMProgressLines_First"),
                                                          Utils.LangValue(_mLang, "kFRMProgressLines_Second"),
                                                          Utils.LangValue(_mLang, "kFRMProgressLines_Third"),
                                                          Utils.LangValue(_mLang, "kFRMProgressLines_Fourth"),
                                                          Utils.LangValue(_mLang, "kFRMProgressLines_Last") });
        }
    }
}
