// Part of the stand-in for the maker's library (Velvario.MPPPCL): the Microsoft Project XML (MSPDI) field tables and value conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Velvario.MPPPCL.Mpp
{
    // How the text of an MSPDI element maps to the value of a property.
    internal enum MspdiKind
    {
        None,          // element known only for its place in the sequence
        Text, Int, Bool, Flag, Date, PlainDate, Decimal,
        Duration,      // xsd:duration, its unit in a sibling format element
        Tenths,        // integer tenths of a minute (slack, lag, delay)
        Thousandths,   // integer minutes x 1000 (start/finish variance)
        Work,          // xsd:duration of work
        WorkThousandths,
        Cost,          // currency x 100
        Percent,       // integer percent
        Units,         // decimal fraction, 1 = 100%
        Number,
        TaskType, Constraint, AccrueAt, AccrueType, Contour, Booking, EarnedValue, Workgroup,
        Rate           // per hour, its unit in a sibling format element
    }

    internal sealed class MspdiField
    {
        internal string Xml;
        internal string Property;
        internal MspdiKind Kind;
        internal string FormatXml;    // sibling element holding the unit (Duration, Tenths, Rate)
        internal bool OwnsFormat;     // writes the sibling format element too
        internal PropertyInfo Info;

        internal MspdiField(string xml, string property, MspdiKind kind, string formatXml = null, bool ownsFormat = false)
        {
            Xml = xml;
            Property = property;
            Kind = kind;
            FormatXml = formatXml;
            OwnsFormat = ownsFormat;
        }
    }

    internal static class MspdiFields
    {
        internal static readonly XNamespace Ns = "http://schemas.microsoft.com/project";
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // Project element children, in schema order (only used to place new elements).
        internal static readonly string[] ProjectOrder = {
            "SaveVersion", "BuildNumber", "Name", "GUID", "Title", "Subject", "Category", "Company", "Manager", "Author",
            "CreationDate", "Revision", "LastSaved", "ScheduleFromStart", "StartDate", "FinishDate", "FYStartDate",
            "CriticalSlackLimit", "CurrencyDigits", "CurrencySymbol", "CurrencyCode", "CurrencySymbolPosition", "CalendarUID",
            "DefaultStartTime", "DefaultFinishTime", "MinutesPerDay", "MinutesPerWeek", "DaysPerMonth", "DefaultTaskType",
            "DefaultFixedCostAccrual", "DefaultStandardRate", "DefaultOvertimeRate", "DurationFormat", "WorkFormat",
            "EditableActualCosts", "HonorConstraints", "EarnedValueMethod", "InsertedProjectsLikeSummary", "MultipleCriticalPaths",
            "NewTasksEffortDriven", "NewTasksEstimated", "SplitsInProgressTasks", "SpreadActualCost", "SpreadPercentComplete",
            "TaskUpdatesResource", "FiscalYearStart", "WeekStartDay", "MoveCompletedEndsBack", "MoveRemainingStartsBack",
            "MoveRemainingStartsForward", "MoveCompletedEndsForward", "BaselineForEarnedValue", "AutoAddNewResourcesAndTasks",
            "StatusDate", "CurrentDate", "MicrosoftProjectServerURL", "Autolink", "NewTaskStartDate", "NewTasksAreManual",
            "DefaultTaskEVMethod", "ProjectExternallyEdited", "ExtendedCreationDate", "ActualsInSync", "RemoveFileProperties",
            "AdminProject", "UpdateManuallyScheduledTasksWhenEditingLinks", "KeepTaskOnNearestWorkingTimeWhenMadeAutoScheduled",
            "OutlineCodes", "WBSMasks", "ExtendedAttributes", "Calendars", "Tasks", "Resources", "Assignments" };

        internal static readonly MspdiField[] TaskFields = {
            new MspdiField("UID", "UniqueID", MspdiKind.Int),
            new MspdiField("ID", "ID", MspdiKind.Int),
            new MspdiField("Name", "Name", MspdiKind.Text),
            new MspdiField("Type", "Type", MspdiKind.TaskType),
            new MspdiField("IsNull", "IsNull", MspdiKind.Bool),
            new MspdiField("CreateDate", "Created", MspdiKind.Date),
            new MspdiField("Contact", "Contact", MspdiKind.Text),
            new MspdiField("WBS", "WBS", MspdiKind.Text),
            new MspdiField("WBSLevel", null, MspdiKind.None),
            new MspdiField("OutlineNumber", "OutlineNumber", MspdiKind.Text),
            new MspdiField("OutlineLevel", "OutlineLevel", MspdiKind.Int),
            new MspdiField("Priority", "Priority", MspdiKind.Int),
            new MspdiField("Start", "Start", MspdiKind.Date),
            new MspdiField("Finish", "Finish", MspdiKind.Date),
            new MspdiField("Duration", "Duration", MspdiKind.Duration, "DurationFormat", true),
            new MspdiField("DurationFormat", null, MspdiKind.None),
            new MspdiField("Work", "Work", MspdiKind.Work),
            new MspdiField("Stop", "Stop", MspdiKind.Date),
            new MspdiField("Resume", "Resume", MspdiKind.Date),
            new MspdiField("ResumeValid", null, MspdiKind.None),
            new MspdiField("EffortDriven", "EffortDriven", MspdiKind.Flag),
            new MspdiField("Recurring", "Recurring", MspdiKind.Flag),
            new MspdiField("OverAllocated", "Overallocated", MspdiKind.Flag),
            new MspdiField("Estimated", "Estimated", MspdiKind.Flag),
            new MspdiField("Milestone", "Milestone", MspdiKind.Flag),
            new MspdiField("Summary", "Summary", MspdiKind.Flag),
            new MspdiField("Critical", "Critical", MspdiKind.Flag),
            new MspdiField("IsSubproject", "IsSubproject", MspdiKind.Bool),
            new MspdiField("IsSubprojectReadOnly", "SubprojectReadonly", MspdiKind.Flag),
            new MspdiField("SubprojectName", null, MspdiKind.None),
            new MspdiField("ExternalTask", "ExternalTask", MspdiKind.Flag),
            new MspdiField("ExternalTaskProject", null, MspdiKind.None),
            new MspdiField("EarlyStart", "EarlyStart", MspdiKind.Date),
            new MspdiField("EarlyFinish", "EarlyFinish", MspdiKind.Date),
            new MspdiField("LateStart", "LateStart", MspdiKind.Date),
            new MspdiField("LateFinish", "LateFinish", MspdiKind.Date),
            new MspdiField("StartVariance", "StartVariance", MspdiKind.Thousandths, "DurationFormat"),
            new MspdiField("FinishVariance", "FinishVariance", MspdiKind.Thousandths, "DurationFormat"),
            new MspdiField("WorkVariance", "WorkVariance", MspdiKind.WorkThousandths),
            new MspdiField("FreeSlack", "FreeSlack", MspdiKind.Tenths, "DurationFormat"),
            new MspdiField("StartSlack", "StartSlack", MspdiKind.Tenths, "DurationFormat"),
            new MspdiField("FinishSlack", "FinishSlack", MspdiKind.Tenths, "DurationFormat"),
            new MspdiField("TotalSlack", "TotalSlack", MspdiKind.Tenths, "DurationFormat"),
            new MspdiField("FixedCost", "FixedCost", MspdiKind.Cost),
            new MspdiField("FixedCostAccrual", "FixedCostAccrual", MspdiKind.AccrueType),
            new MspdiField("PercentComplete", "PercentComplete", MspdiKind.Percent),
            new MspdiField("PercentWorkComplete", "PercentWorkComplete", MspdiKind.Percent),
            new MspdiField("Cost", "Cost", MspdiKind.Cost),
            new MspdiField("OvertimeCost", "OvertimeCost", MspdiKind.Cost),
            new MspdiField("OvertimeWork", "OvertimeWork", MspdiKind.Work),
            new MspdiField("ActualStart", "ActualStart", MspdiKind.Date),
            new MspdiField("ActualFinish", "ActualFinish", MspdiKind.Date),
            new MspdiField("ActualDuration", "ActualDuration", MspdiKind.Duration, "DurationFormat"),
            new MspdiField("ActualCost", "ActualCost", MspdiKind.Cost),
            new MspdiField("ActualOvertimeCost", "ActualOvertimeCost", MspdiKind.Cost),
            new MspdiField("ActualWork", "ActualWork", MspdiKind.Work),
            new MspdiField("ActualOvertimeWork", "ActualOvertimeWork", MspdiKind.Work),
            new MspdiField("RegularWork", "RegularWork", MspdiKind.Work),
            new MspdiField("RemainingDuration", "RemainingDuration", MspdiKind.Duration, "DurationFormat"),
            new MspdiField("RemainingCost", "RemainingCost", MspdiKind.Cost),
            new MspdiField("RemainingWork", "RemainingWork", MspdiKind.Work),
            new MspdiField("RemainingOvertimeCost", "RemainingOvertimeCost", MspdiKind.Cost),
            new MspdiField("RemainingOvertimeWork", "RemainingOvertimeWork", MspdiKind.Work),
            new MspdiField("ACWP", "ACWP", MspdiKind.Cost),
            new MspdiField("CV", "CV", MspdiKind.Cost),
            new MspdiField("ConstraintType", "ConstraintType", MspdiKind.Constraint),
            new MspdiField("CalendarUID", null, MspdiKind.None),
            new MspdiField("ConstraintDate", "ConstraintDate", MspdiKind.Date),
            new MspdiField("Deadline", "Deadline", MspdiKind.Date),
            new MspdiField("LevelAssignments", "LevelAssignments", MspdiKind.Flag),
            new MspdiField("LevelingCanSplit", "LevelingCanSplit", MspdiKind.Flag),
            new MspdiField("LevelingDelay", "LevelingDelay", MspdiKind.Tenths, "LevelingDelayFormat", true),
            new MspdiField("LevelingDelayFormat", null, MspdiKind.None),
            new MspdiField("PreLeveledStart", "PreleveledStart", MspdiKind.Date),
            new MspdiField("PreLeveledFinish", "PreleveledFinish", MspdiKind.Date),
            new MspdiField("Hyperlink", "Hyperlink", MspdiKind.Text),
            new MspdiField("HyperlinkAddress", "HyperlinkAddress", MspdiKind.Text),
            new MspdiField("HyperlinkSubAddress", "HyperlinkSubAddress", MspdiKind.Text),
            new MspdiField("IgnoreResourceCalendar", "IgnoreResourceCalendar", MspdiKind.Flag),
            new MspdiField("Notes", null, MspdiKind.None),
            new MspdiField("HideBar", "HideBar", MspdiKind.Flag),
            new MspdiField("Rollup", "Rollup", MspdiKind.Flag),
            new MspdiField("BCWS", "BCWS", MspdiKind.Cost),
            new MspdiField("BCWP", "BCWP", MspdiKind.Cost),
            new MspdiField("PhysicalPercentComplete", "PhysicalPercentComplete", MspdiKind.Percent),
            new MspdiField("EarnedValueMethod", "EarnedValueMethod", MspdiKind.EarnedValue),
            new MspdiField("PredecessorLink", null, MspdiKind.None),
            new MspdiField("ActualWorkProtected", "ActualWorkProtected", MspdiKind.Work),
            new MspdiField("ActualOvertimeWorkProtected", "ActualOvertimeWorkProtected", MspdiKind.Work),
            new MspdiField("ExtendedAttribute", null, MspdiKind.None),
            new MspdiField("Baseline", null, MspdiKind.None),
            new MspdiField("OutlineCode", null, MspdiKind.None),
            new MspdiField("IsPublished", null, MspdiKind.None),
            new MspdiField("StatusManager", null, MspdiKind.None),
            new MspdiField("CommitmentStart", null, MspdiKind.None),
            new MspdiField("CommitmentFinish", null, MspdiKind.None),
            new MspdiField("CommitmentType", null, MspdiKind.None),
            new MspdiField("TimephasedData", null, MspdiKind.None),
        };

        internal static readonly MspdiField[] ResourceFields = {
            new MspdiField("UID", "UniqueID", MspdiKind.Int),
            new MspdiField("ID", "ID", MspdiKind.Int),
            new MspdiField("Name", "Name", MspdiKind.Text),
            new MspdiField("Type", null, MspdiKind.None),
            new MspdiField("IsNull", "IsNull", MspdiKind.Bool),
            new MspdiField("Initials", "Initials", MspdiKind.Text),
            new MspdiField("Phonetics", "Phonetics", MspdiKind.Text),
            new MspdiField("NTAccount", "WindowsUserAccount", MspdiKind.Text),
            new MspdiField("MaterialLabel", "MaterialLabel", MspdiKind.Text),
            new MspdiField("Code", "Code", MspdiKind.Text),
            new MspdiField("Group", "Group", MspdiKind.Text),
            new MspdiField("WorkGroup", "Workgroup", MspdiKind.Workgroup),
            new MspdiField("EmailAddress", "EmailAddress", MspdiKind.Text),
            new MspdiField("Hyperlink", "Hyperlink", MspdiKind.Text),
            new MspdiField("HyperlinkAddress", "HyperlinkAddress", MspdiKind.Text),
            new MspdiField("HyperlinkSubAddress", "HyperlinkSubAddress", MspdiKind.Text),
            new MspdiField("MaxUnits", "MaxUnits", MspdiKind.Units),
            new MspdiField("PeakUnits", "Peak", MspdiKind.Units),
            new MspdiField("OverAllocated", "Overallocated", MspdiKind.Flag),
            new MspdiField("AvailableFrom", "AvailableFrom", MspdiKind.Date),
            new MspdiField("AvailableTo", "AvailableTo", MspdiKind.Date),
            new MspdiField("Start", "Start", MspdiKind.Date),
            new MspdiField("Finish", "Finish", MspdiKind.Date),
            new MspdiField("CanLevel", "CanLevel", MspdiKind.Flag),
            new MspdiField("AccrueAt", "AccrueAt", MspdiKind.AccrueAt),
            new MspdiField("Work", "Work", MspdiKind.Work),
            new MspdiField("RegularWork", "RegularWork", MspdiKind.Work),
            new MspdiField("OvertimeWork", "OvertimeWork", MspdiKind.Work),
            new MspdiField("ActualWork", "ActualWork", MspdiKind.Work),
            new MspdiField("RemainingWork", "RemainingWork", MspdiKind.Work),
            new MspdiField("ActualOvertimeWork", "ActualOvertimeWork", MspdiKind.Work),
            new MspdiField("RemainingOvertimeWork", "RemainingOvertimeWork", MspdiKind.Work),
            new MspdiField("PercentWorkComplete", "PercentWorkComplete", MspdiKind.Percent),
            new MspdiField("StandardRate", "StandardRate", MspdiKind.Rate, "StandardRateFormat", true),
            new MspdiField("StandardRateFormat", null, MspdiKind.None),
            new MspdiField("Cost", "Cost", MspdiKind.Cost),
            new MspdiField("OvertimeRate", "OvertimeRate", MspdiKind.Rate, "OvertimeRateFormat", true),
            new MspdiField("OvertimeRateFormat", null, MspdiKind.None),
            new MspdiField("OvertimeCost", "OvertimeCost", MspdiKind.Cost),
            new MspdiField("CostPerUse", "CostPerUse", MspdiKind.Cost),
            new MspdiField("ActualCost", "ActualCost", MspdiKind.Cost),
            new MspdiField("ActualOvertimeCost", "ActualOvertimeCost", MspdiKind.Cost),
            new MspdiField("RemainingCost", "RemainingCost", MspdiKind.Cost),
            new MspdiField("RemainingOvertimeCost", "RemainingOvertimeCost", MspdiKind.Cost),
            new MspdiField("WorkVariance", null, MspdiKind.None),
            new MspdiField("CostVariance", null, MspdiKind.None),
            new MspdiField("SV", "SV", MspdiKind.Cost),
            new MspdiField("CV", "CV", MspdiKind.Cost),
            new MspdiField("ACWP", "ACWP", MspdiKind.Cost),
            new MspdiField("CalendarUID", null, MspdiKind.None),
            new MspdiField("Notes", null, MspdiKind.None),
            new MspdiField("BCWS", "BCWS", MspdiKind.Cost),
            new MspdiField("BCWP", "BCWP", MspdiKind.Cost),
            new MspdiField("IsGeneric", "Generic", MspdiKind.Flag),
            new MspdiField("IsInactive", "Inactive", MspdiKind.Flag),
            new MspdiField("IsEnterprise", null, MspdiKind.None),
            new MspdiField("BookingType", "BookingType", MspdiKind.Booking),
            new MspdiField("ActualWorkProtected", null, MspdiKind.None),
            new MspdiField("ActualOvertimeWorkProtected", null, MspdiKind.None),
            new MspdiField("ActiveDirectoryGUID", null, MspdiKind.None),
            new MspdiField("CreationDate", null, MspdiKind.None),
            new MspdiField("ExtendedAttribute", null, MspdiKind.None),
            new MspdiField("Baseline", null, MspdiKind.None),
            new MspdiField("OutlineCode", null, MspdiKind.None),
            new MspdiField("IsCostResource", null, MspdiKind.None),
            new MspdiField("AssnOwner", null, MspdiKind.None),
            new MspdiField("AssnOwnerGuid", null, MspdiKind.None),
            new MspdiField("IsBudget", null, MspdiKind.None),
            new MspdiField("AvailabilityPeriods", null, MspdiKind.None),
            new MspdiField("Rates", null, MspdiKind.None),
            new MspdiField("TimephasedData", null, MspdiKind.None),
        };

        internal static readonly MspdiField[] AssignmentFields = {
            new MspdiField("UID", "AssignmentUniqueID", MspdiKind.Int),
            new MspdiField("TaskUID", null, MspdiKind.None),
            new MspdiField("ResourceUID", null, MspdiKind.None),
            new MspdiField("PercentWorkComplete", null, MspdiKind.None),
            new MspdiField("ActualCost", "ActualCost", MspdiKind.Cost),
            new MspdiField("ActualFinish", "ActualFinish", MspdiKind.Date),
            new MspdiField("ActualOvertimeCost", null, MspdiKind.None),
            new MspdiField("ActualOvertimeWork", null, MspdiKind.None),
            new MspdiField("ActualStart", "ActualStart", MspdiKind.Date),
            new MspdiField("ActualWork", "ActualWork", MspdiKind.Work),
            new MspdiField("ACWP", null, MspdiKind.None),
            new MspdiField("Confirmed", null, MspdiKind.None),
            new MspdiField("Cost", "Cost", MspdiKind.Cost),
            new MspdiField("CostRateTable", null, MspdiKind.None),
            new MspdiField("CostVariance", null, MspdiKind.None),
            new MspdiField("CV", null, MspdiKind.None),
            new MspdiField("Delay", "Delay", MspdiKind.Tenths),
            new MspdiField("Finish", "Finish", MspdiKind.Date),
            new MspdiField("FinishVariance", null, MspdiKind.None),
            new MspdiField("Hyperlink", null, MspdiKind.None),
            new MspdiField("HyperlinkAddress", null, MspdiKind.None),
            new MspdiField("HyperlinkSubAddress", null, MspdiKind.None),
            new MspdiField("WorkVariance", null, MspdiKind.None),
            new MspdiField("HasFixedRateUnits", null, MspdiKind.None),
            new MspdiField("FixedMaterial", null, MspdiKind.None),
            new MspdiField("LevelingDelay", null, MspdiKind.None),
            new MspdiField("LevelingDelayFormat", null, MspdiKind.None),
            new MspdiField("LinkedFields", "LinkedFields", MspdiKind.Flag),
            new MspdiField("Milestone", null, MspdiKind.None),
            new MspdiField("Notes", null, MspdiKind.None),
            new MspdiField("OverAllocated", null, MspdiKind.None),
            new MspdiField("OvertimeCost", null, MspdiKind.None),
            new MspdiField("OvertimeWork", "OvertimeWork", MspdiKind.Work),
            new MspdiField("PeakUnits", "AssignmentPeakUnits", MspdiKind.Decimal),
            new MspdiField("RegularWork", null, MspdiKind.None),
            new MspdiField("RemainingCost", null, MspdiKind.None),
            new MspdiField("RemainingOvertimeCost", null, MspdiKind.None),
            new MspdiField("RemainingOvertimeWork", null, MspdiKind.None),
            new MspdiField("RemainingWork", null, MspdiKind.None),
            new MspdiField("ResponsePending", null, MspdiKind.None),
            new MspdiField("Start", "Start", MspdiKind.Date),
            new MspdiField("Stop", null, MspdiKind.None),
            new MspdiField("Resume", "resumeDate", MspdiKind.PlainDate),
            new MspdiField("StartVariance", null, MspdiKind.None),
            new MspdiField("Summary", null, MspdiKind.None),
            new MspdiField("SV", null, MspdiKind.None),
            new MspdiField("Units", "Units", MspdiKind.Units),
            new MspdiField("UpdateNeeded", null, MspdiKind.None),
            new MspdiField("VAC", null, MspdiKind.None),
            new MspdiField("Work", "Work", MspdiKind.Work),
            new MspdiField("WorkContour", "WorkContour", MspdiKind.Contour),
            new MspdiField("BCWS", null, MspdiKind.None),
            new MspdiField("BCWP", null, MspdiKind.None),
            new MspdiField("BookingType", null, MspdiKind.None),
            new MspdiField("ActualWorkProtected", null, MspdiKind.None),
            new MspdiField("ActualOvertimeWorkProtected", null, MspdiKind.None),
            new MspdiField("CreationDate", "Created", MspdiKind.Date),
            new MspdiField("AssnOwner", null, MspdiKind.None),
            new MspdiField("AssnOwnerGuid", null, MspdiKind.None),
            new MspdiField("BudgetCost", null, MspdiKind.None),
            new MspdiField("BudgetWork", null, MspdiKind.None),
            new MspdiField("ExtendedAttribute", null, MspdiKind.None),
            new MspdiField("Baseline", null, MspdiKind.None),
            new MspdiField("TimephasedData", null, MspdiKind.None),
        };

        // Baseline child elements, in schema order, and the property name pattern ({0} = "" or the baseline number).
        internal static readonly MspdiField[] BaselineFields = {
            new MspdiField("TimephasedData", null, MspdiKind.None),
            new MspdiField("Number", null, MspdiKind.None),
            new MspdiField("Interim", null, MspdiKind.None),
            new MspdiField("Start", "Baseline{0}Start", MspdiKind.Date),
            new MspdiField("Finish", "Baseline{0}Finish", MspdiKind.Date),
            new MspdiField("Duration", "Baseline{0}Duration", MspdiKind.Duration, "DurationFormat", true),
            new MspdiField("DurationFormat", null, MspdiKind.None),
            new MspdiField("EstimatedDuration", null, MspdiKind.None),
            new MspdiField("Work", "Baseline{0}Work", MspdiKind.Work),
            new MspdiField("Cost", "Baseline{0}Cost", MspdiKind.Cost),
        };

        static MspdiFields()
        {
            Bind(TaskFields, typeof(Task));
            Bind(ResourceFields, typeof(Resource));
            Bind(AssignmentFields, typeof(ResourceAssignment));
        }

        static void Bind(MspdiField[] fields, Type type)
        {
            foreach (MspdiField f in fields)
            {
                if (f.Property != null)
                {
                    f.Info = type.GetProperty(f.Property);
                }
            }
        }

        // Custom field property kinds by name prefix (Text1, Number3, Flag5, Cost2, Duration1, Date4, Start2, Finish2, OutlineCode1).
        internal static MspdiKind CustomKind(string property)
        {
            if (property.StartsWith("Text")) return MspdiKind.Text;
            if (property.StartsWith("OutlineCode")) return MspdiKind.Text;
            if (property.StartsWith("Number")) return MspdiKind.Number;
            if (property.StartsWith("Flag")) return MspdiKind.Flag;
            if (property.StartsWith("Cost")) return MspdiKind.Cost;
            if (property.StartsWith("Duration")) return MspdiKind.Duration;
            if (property.StartsWith("Date") || property.StartsWith("Start") || property.StartsWith("Finish")) return MspdiKind.Date;
            return MspdiKind.None;
        }

        // ---- reading: element text -> property value ----

        internal static string Text(XElement parent, string name)
        {
            XElement e = parent.Element(Ns + name);
            return e == null ? null : e.Value;
        }

        internal static int? ParseInt(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            decimal d;
            if (decimal.TryParse(s.Trim(), NumberStyles.Float, Inv, out d)) return (int)Math.Round(d);
            return null;
        }

        internal static decimal? ParseDecimal(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            decimal d;
            if (decimal.TryParse(s.Trim(), NumberStyles.Float, Inv, out d)) return d;
            return null;
        }

        internal static bool ParseBool(string s)
        {
            s = (s ?? "").Trim();
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }

        internal static DateTime? ParseDate(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            DateTime d;
            if (DateTime.TryParse(s.Trim(), Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            return null;
        }

        internal static TimeSpan? ParseTimeOfDay(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            TimeSpan t;
            if (TimeSpan.TryParse(s.Trim(), Inv, out t)) return t;
            return null;
        }

        // xsd:duration ("PT8H0M0S", "-PT1H", "P1DT2H") in minutes.
        internal static double? ParseDurationMinutes(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            s = s.Trim();
            bool negative = s.StartsWith("-");
            if (negative) s = s.Substring(1);
            if (!s.StartsWith("P")) return null;
            double total = 0;
            bool time = false;
            StringBuilder num = new StringBuilder();
            for (int i = 1; i < s.Length; i++)
            {
                char c = s[i];
                if (c == 'T') { time = true; continue; }
                if (char.IsDigit(c) || c == '.') { num.Append(c); continue; }
                double v = num.Length == 0 ? 0 : double.Parse(num.ToString(), Inv);
                num.Clear();
                switch (c)
                {
                    case 'Y': total += v * 365 * 1440; break;
                    case 'M': total += time ? v : v * 30 * 1440; break;
                    case 'W': total += v * 7 * 1440; break;
                    case 'D': total += v * 1440; break;
                    case 'H': total += v * 60; break;
                    case 'S': total += v / 60; break;
                }
            }
            return negative ? -total : total;
        }

        // ---- writing: value -> element text ----

        internal static string FormatDate(DateTime d)
        {
            return d.ToString("yyyy-MM-dd'T'HH:mm:ss", Inv);
        }

        internal static string FormatTime(DateTime d)
        {
            return d.ToString("HH:mm:ss", Inv);
        }

        internal static string FormatDurationMinutes(double minutes)
        {
            bool negative = minutes < 0;
            long seconds = (long)Math.Round(Math.Abs(minutes) * 60);
            long h = seconds / 3600;
            long m = (seconds % 3600) / 60;
            long sec = seconds % 60;
            return (negative ? "-" : "") + "PT" + h + "H" + m + "M" + sec + "S";
        }

        internal static string FormatDecimal(decimal d)
        {
            return d.ToString("0.##########", Inv);
        }

        internal static string FormatBool(bool b)
        {
            return b ? "1" : "0";
        }

        // A date the file leaves empty ("NA").
        internal static bool IsNoDate(DateTime d)
        {
            return d.Year < 1900 || d.Year > 2100;
        }

        // ---- values read back from the value classes (only for values changed or made in memory) ----

        internal static bool TryDate(MPPDate d, out DateTime value)
        {
            value = d == null ? DateTime.MinValue : d.Date;
            return d != null && !IsNoDate(value);
        }

        // MSPDI duration format code of a duration (its unit, elapsed or not).
        internal static int DurationFormatCode(MPPDuration d)
        {
            int code;
            switch (d.Type)
            {
                case TimeUnitsEnum.Minutes: code = 3; break;
                case TimeUnitsEnum.Hours: code = 5; break;
                case TimeUnitsEnum.Weeks: code = 9; break;
                case TimeUnitsEnum.Months: code = 11; break;
                case TimeUnitsEnum.Years: code = 15; break;
                case TimeUnitsEnum.Percentage: code = 19; break;
                default: code = 7; break;
            }
            return d.Elapsed ? code + 1 : code;
        }

        // MSPDI AccrueAt (1 start, 2 end, 3 prorated) and the library's codes (0 start, 1 prorated, 2 end).
        internal static int AccrueAtFromXml(int xml)
        {
            return xml == 1 ? 0 : xml == 2 ? 2 : 1;
        }

        internal static int AccrueAtToXml(int code)
        {
            return code == 0 ? 1 : code == 2 ? 2 : 3;
        }

        internal static int? ConstraintCode(MPPConstraintType c)
        {
            int code = (int)c.Type;
            return code >= 0 && code <= 7 ? (int?)code : null;
        }

        // ---- conversions ----

        // Makes the property value for an element text; null when the text holds nothing.
        internal static object Parse(MPPFile file, MspdiKind kind, string text, int format)
        {
            switch (kind)
            {
                case MspdiKind.Text:
                    return text ?? "";
                case MspdiKind.Int:
                    return ParseInt(text) ?? 0;
                case MspdiKind.Bool:
                    return ParseBool(text);
                case MspdiKind.Flag:
                    return new MPPBool(file, ParseBool(text));
                case MspdiKind.Date:
                {
                    DateTime? d = ParseDate(text);
                    return d.HasValue ? new MPPDate(file, d.Value) : null;
                }
                case MspdiKind.PlainDate:
                    return ParseDate(text) ?? DateTime.MinValue;
                case MspdiKind.Decimal:
                    return ParseDecimal(text) ?? 0m;
                case MspdiKind.Duration:
                {
                    double? m = ParseDurationMinutes(text);
                    return m.HasValue ? NewDuration(file, m.Value * 10, format) : null;
                }
                case MspdiKind.Tenths:
                {
                    decimal? v = ParseDecimal(text);
                    return v.HasValue ? NewDuration(file, (double)v.Value, format) : null;
                }
                case MspdiKind.Thousandths:
                {
                    decimal? v = ParseDecimal(text);
                    return v.HasValue ? NewDuration(file, (double)v.Value / 100, format) : null;
                }
                case MspdiKind.Work:
                {
                    double? m = ParseDurationMinutes(text);
                    return m.HasValue ? new MPPWork(file, TimeSpan.FromMinutes(m.Value)) : null;
                }
                case MspdiKind.WorkThousandths:
                {
                    decimal? v = ParseDecimal(text);
                    return v.HasValue ? new MPPWork(file, TimeSpan.FromMinutes((double)v.Value / 1000)) : null;
                }
                case MspdiKind.Cost:
                {
                    decimal? v = ParseDecimal(text);
                    return v.HasValue ? new MPPCost(file, v.Value / 100) : null;
                }
                case MspdiKind.Percent:
                    return new MPPPercent(file, ParseDecimal(text) ?? 0m);
                case MspdiKind.Units:
                    return new MPPPercent(file, (ParseDecimal(text) ?? 0m) * 100);
                case MspdiKind.Number:
                    return new MPPNumber(file, ParseDecimal(text) ?? 0m);
                case MspdiKind.TaskType:
                    return new MPPTaskType(file, ParseInt(text) ?? 0);
                case MspdiKind.Constraint:
                    return new MPPConstraintType(file, ParseInt(text) ?? 0);
                case MspdiKind.AccrueAt:
                    return new MPPAccrueAt(file, AccrueAtFromXml(ParseInt(text) ?? 3));
                case MspdiKind.AccrueType:
                    return new MPPAccrueType(Math.Max(0, (ParseInt(text) ?? 3) - 1));
                case MspdiKind.Contour:
                    return new MPPWorkContour(file, ParseInt(text) ?? 0);
                case MspdiKind.Booking:
                    return new MPPBookingType(file, ParseInt(text) ?? 0);
                case MspdiKind.EarnedValue:
                    return new MPPEarnedValueMethod(file, ParseInt(text) ?? 0);
                case MspdiKind.Workgroup:
                    return new MPPWorkgroup(file, ParseInt(text) ?? 0);
                case MspdiKind.Rate:
                {
                    decimal? v = ParseDecimal(text);
                    if (!v.HasValue) return null;
                    return new MPPRate(file, (double)v.Value, format <= 0 ? 2 : format);
                }
            }
            return null;
        }

        // A duration from tenths of a minute (or of a percent) and an MSPDI format code.
        internal static MPPDuration NewDuration(MPPFile file, double tenths, int format)
        {
            return new MPPDuration(file, (int)Math.Round(tenths), format <= 0 ? 7 : format);
        }

        // Element text for a property value; null removes the element. ok is false when the value can't be written.
        internal static string Format(MPPFile file, MspdiKind kind, object value, out bool ok)
        {
            ok = true;
            if (value == null)
            {
                return null;
            }
            switch (kind)
            {
                case MspdiKind.Text:
                    return (string)value;
                case MspdiKind.Int:
                    return ((int)value).ToString(Inv);
                case MspdiKind.Bool:
                    return FormatBool((bool)value);
                case MspdiKind.Flag:
                    return FormatBool(((MPPBool)value).Bool);
                case MspdiKind.Date:
                {
                    DateTime d;
                    return TryDate((MPPDate)value, out d) ? FormatDate(d) : null;
                }
                case MspdiKind.PlainDate:
                {
                    DateTime d = (DateTime)value;
                    return IsNoDate(d) ? null : FormatDate(d);
                }
                case MspdiKind.Decimal:
                    return FormatDecimal((decimal)value);
                case MspdiKind.Duration:
                    return FormatDurationMinutes(((MPPDuration)value).Minutes);
                case MspdiKind.Tenths:
                    return ((long)Math.Round(((MPPDuration)value).Minutes * 10)).ToString(Inv);
                case MspdiKind.Thousandths:
                    return ((long)Math.Round(((MPPDuration)value).Minutes * 1000)).ToString(Inv);
                case MspdiKind.Work:
                    return FormatDurationMinutes(((MPPWork)value).Minutes);
                case MspdiKind.WorkThousandths:
                    return FormatDecimal((decimal)Math.Round(((MPPWork)value).Minutes * 1000, 2));
                case MspdiKind.Cost:
                    return FormatDecimal(((MPPCost)value).Cost * 100);
                case MspdiKind.Percent:
                    return FormatDecimal(Math.Round(((MPPPercent)value).Percent));
                case MspdiKind.Units:
                    return FormatDecimal(((MPPPercent)value).Percent / 100m);
                case MspdiKind.Number:
                    return FormatDecimal(((MPPNumber)value).Number);
                case MspdiKind.TaskType:
                    return ((MPPTaskType)value).TaskType.ToString(Inv);
                case MspdiKind.Constraint:
                {
                    int? code = ConstraintCode((MPPConstraintType)value);
                    ok = code.HasValue;
                    return code.HasValue ? code.Value.ToString(Inv) : null;
                }
                case MspdiKind.AccrueAt:
                    return AccrueAtToXml(((MPPAccrueAt)value).AccrueAt).ToString(Inv);
                case MspdiKind.AccrueType:
                    return (((MPPAccrueType)value).Value + 1).ToString(Inv);
                case MspdiKind.Contour:
                    return ((MPPWorkContour)value).WorkContour.ToString(Inv);
            }
            // Kinds whose value class exposes no value (booking, earned value, workgroup, rates).
            ok = false;
            return null;
        }
    }
}
