// Part of the Project Server stand-in: the Project Server 2007/2010 PSI web services under /pwa/_vti_bin/PSI/
// (LoginWindows, LoginForms, Project.ReadProjectStatus and Project.ReadProject with the ProjectDataSet tables MPPCentral reads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace ProjectServerStandIn
{
    internal static class Psi
    {
        public const string Base = "/pwa";
        private const string PsiNs = "http://schemas.microsoft.com/office/project/server/webservices/";
        private static readonly XNamespace DataSetNs = PsiNs + "ProjectDataSet/";
        private const string FormsCookie = "pjauth";
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        internal static readonly List<Field> TaskColumns = Field.Parse(@"
            TASK_ID=ID:i TASK_NAME=Name:s TASK_WBS=WBS:s TASK_OUTLINE_NUM=OutlineNumber:s TASK_OUTLINE_LEVEL=OutlineLevel:i
            TASK_NOTES=Notes:s TASK_CONTACT=Contact:s TASK_PRIORITY=Priority:i TASK_TYPE=Type:i TASK_IS_NULL=IsNull:b
            TASK_IS_SUMMARY=Summary:b TASK_IS_MILESTONE=Milestone:b TASK_IS_CRITICAL=Critical:b TASK_IS_RECURRING=Recurring:b
            TASK_IS_ROLLED_UP=Rollup:b TASK_IS_EFFORT_DRIVEN=EffortDriven:b TASK_IS_EXTERNAL=ExternalTask:b
            TASK_IS_OVERALLOCATED=OverAllocated:b TASK_IS_SUBPROJ=IsSubproject:b TASK_IS_READONLY_SUBPROJ=IsSubprojectReadOnly:b
            TASK_IGNORES_RES_CAL=IgnoreResourceCalendar:b TASK_LEVELING_ADJUSTS_ASSN=LevelAssignments:b
            TASK_LEVELING_CAN_SPLIT=LevelingCanSplit:b TASK_LEVELING_DELAY=LevelingDelay:t10 TASK_LEVELING_DELAY_FMT=LevelingDelayFormat:i
            TASK_DUR_IS_EST=Estimated:b TASK_DUR=Duration:dur TASK_DUR_FMT=DurationFormat:i TASK_ACT_DUR=ActualDuration:dur
            TASK_REM_DUR=RemainingDuration:dur TASK_FREE_SLACK=FreeSlack:t10 TASK_TOTAL_SLACK=TotalSlack:t10
            TASK_START_SLACK=StartSlack:t10 TASK_FINISH_SLACK=FinishSlack:t10 TB_DUR=Baseline.Duration:dur
            TB_DUR_FMT=Baseline.DurationFormat:i TASK_START_DATE=Start:d TASK_FINISH_DATE=Finish:d TASK_ACT_START=ActualStart:d
            TASK_ACT_FINISH=ActualFinish:d TASK_EARLY_START=EarlyStart:d TASK_EARLY_FINISH=EarlyFinish:d TASK_LATE_START=LateStart:d
            TASK_LATE_FINISH=LateFinish:d TASK_CONSTRAINT_DATE=ConstraintDate:d TASK_DEADLINE=Deadline:d TASK_STOP_DATE=Stop:d
            TASK_RESUME_DATE=Resume:d TASK_PRELEVELED_START=PreLeveledStart:d TASK_PRELEVELED_FINISH=PreLeveledFinish:d
            TB_START=Baseline.Start:d TB_FINISH=Baseline.Finish:d CREATED_DATE=CreateDate:d TASK_CONSTRAINT_TYPE=ConstraintType:i
            TASK_EVMETHOD=EarnedValueMethod:i TASK_FIXED_COST_ACCRUAL=FixedCostAccrual:i TASK_PCT_COMP=PercentComplete:n
            TASK_PCT_WORK_COMP=PercentWorkComplete:n TASK_PHY_PCT_COMP=PhysicalPercentComplete:n TASK_COST=Cost:c
            TASK_ACT_COST=ActualCost:c TASK_ACT_OVT_COST=ActualOvertimeCost:c TASK_OVT_COST=OvertimeCost:c TASK_REM_COST=RemainingCost:c
            TASK_REM_OVT_COST=RemainingOvertimeCost:c TASK_FIXED_COST=FixedCost:c TASK_ACWP=ACWP:n TASK_BCWP=BCWP:n TASK_BCWS=BCWS:n
            TASK_CV=CV:n TASK_SV=SV:n TB_COST=Baseline.Cost:c TASK_WORK=Work:w TASK_REG_WORK=RegularWork:w TASK_OVT_WORK=OvertimeWork:w
            TASK_ACT_WORK=ActualWork:w TASK_ACT_OVT_WORK=ActualOvertimeWork:w TASK_REM_WORK=RemainingWork:w
            TASK_REM_OVT_WORK=RemainingOvertimeWork:w TB_WORK=Baseline.Work:w TASK_HYPERLINK_FRIENDLY_NAME=Hyperlink:s
            TASK_HYPERLINK_ADDRESS=HyperlinkAddress:s TASK_HYPERLINK_SUB_ADDRESS=HyperlinkSubAddress:s");

        internal static readonly List<Field> ResourceColumns = Field.Parse(@"
            RES_ID=ID:i RES_NAME=Name:s RES_TYPE=Type:i RES_INITIALS=Initials:s RES_CODE=Code:s RES_GROUP=Group:s
            RES_PHONETICS=Phonetics:s RES_MATERIAL_LABEL=MaterialLabel:s RES_NOTES=Notes:s RES_HYPERLINK_FRIENDLY_NAME=Hyperlink:s
            RES_HYPERLINK_ADDRESS=HyperlinkAddress:s RES_HYPERLINK_SUB_ADDRESS=HyperlinkSubAddress:s ResourceIsGeneric=IsGeneric:b
            RES_CAN_LEVEL=CanLevel:b RES_IS_OVERALLOCATED=OverAllocated:b RES_ACCRUE_AT=AccrueAt:i RES_BOOKING_TYPE=BookingType:i
            RES_MAX_UNITS=MaxUnits:n RES_PEAK=PeakUnits:pct RES_PCT_WORK_COMPLETE=PercentWorkComplete:i RES_STD_RATE=StandardRate:n
            RES_STD_RATE_FMT=StandardRateFormat:i RES_OVT_RATE=OvertimeRate:n RES_COST_PER_USE=CostPerUse:c RES_COST=Cost:c
            RES_ACT_COST=ActualCost:c RES_ACT_OVT_COST=ActualOvertimeCost:c RES_OVT_COST=OvertimeCost:c RES_REM_COST=RemainingCost:c
            RES_REM_OVT_COST=RemainingOvertimeCost:c RB_BASE_COST=Baseline.Cost:c RES_ACWP=ACWP:n RES_BCWP=BCWP:n RES_BCWS=BCWS:n
            RES_CV=CV:n RES_SV=SV:n RES_WORK=Work:w RES_REG_WORK=RegularWork:w RES_OVT_WORK=OvertimeWork:w RES_ACT_WORK=ActualWork:w
            RES_ACT_OVT_WORK=ActualOvertimeWork:w RES_REM_WORK=RemainingWork:w RES_REM_OVT_WORK=RemainingOvertimeWork:w
            RB_BASE_WORK=Baseline.Work:w RES_AVAIL_FROM=AvailableFrom:d RES_AVAIL_TO=AvailableTo:d RES_ASSN_START=Start:d
            RES_ASSN_FINISH=Finish:d");

        internal static readonly List<Field> AssignmentColumns = Field.Parse(@"
            ASSN_WORK=Work:w ASSN_ACT_WORK=ActualWork:w ASSN_OVT_WORK=OvertimeWork:w AB_WORK=Baseline.Work:w ASSN_COST=Cost:c
            ASSN_ACT_COST=ActualCost:c AB_COST=Baseline.Cost:c ASSN_START_DATE=Start:d ASSN_FINISH_DATE=Finish:d
            ASSN_ACT_START=ActualStart:d ASSN_ACT_FINISH=ActualFinish:d AB_START=Baseline.Start:d AB_FINISH=Baseline.Finish:d
            ASSN_RESUME_DATE=Resume:d CREATED_DATE=CreationDate:d ASSN_DELAY=Delay:t10 ASSN_WORK_CONTOUR=WorkContour:i
            ASSN_HAS_LINKED_FIELDS=HasLinkedFields:b ASSN_NOTES=Notes:s");

        public static bool Handle(HttpListenerContext context, string path)
        {
            if (path == "/_vti_bin/psi/loginwindows.asmx")
            {
                string[] basic = Http.BasicCredentials(context);
                if (basic == null || !Program.Settings.Check(basic[0], basic[1]))
                {
                    Http.Challenge(context);
                    return true;
                }
                Http.SoapOperation(context);
                Http.SoapReply(context, Result("LoginWindows", "Login", new XText("true")));
                return true;
            }
            if (path == "/_vti_bin/psi/loginforms.asmx")
            {
                XElement op = Http.SoapOperation(context);
                string user = Http.Arg(op, "username");
                bool ok = Program.Settings.Check(user, Http.Arg(op, "password"));
                if (ok)
                {
                    string token = Http.NewToken();
                    lock (sessions) sessions[token] = user;
                    context.Response.Headers.Add("Set-Cookie", FormsCookie + "=" + token + "; path=/; HttpOnly");
                }
                Http.SoapReply(context, Result("LoginForms", "Login", new XText(ok ? "true" : "false")));
                return true;
            }
            if (path == "/_vti_bin/psi/project.asmx" || path == "/_vti_bin/psi/resource.asmx" || path == "/_vti_bin/psi/winproj.asmx")
            {
                if (!Authenticated(context))
                {
                    Http.Challenge(context);
                    return true;
                }
                XElement op = Http.SoapOperation(context);
                // Only ReadProjectStatus and ReadProject are answered; every other operation on
                // these three services gets a SOAP fault. The real PSI Project service offers many
                // more operations, such as ReadProjectList.
                if (path == "/_vti_bin/psi/project.asmx" && op.Name.LocalName == "ReadProjectStatus")
                {
                    Http.SoapReply(context, Result("Project", "ReadProjectStatus", ReadProjectStatus(op)));
                }
                else if (path == "/_vti_bin/psi/project.asmx" && op.Name.LocalName == "ReadProject")
                {
                    // Only projectUid is read, and the dataStore argument of the real ReadProject
                    // is ignored. Every store gives the same plan here, whereas a real server
                    // reads its draft or published copy.
                    Plan plan = Program.Plans.ByUid(new Guid(Http.Arg(op, "projectUid")));
                    if (plan == null) Http.SoapFault(context, "ProjectNotFound");
                    else Http.SoapReply(context, Result("Project", "ReadProject", ReadProject(plan)));
                }
                else
                {
                    Http.SoapFault(context, "The stand-in does not serve " + op.Name.LocalName + ".");
                }
                return true;
            }
            return false;
        }

        /// <summary>A known forms session cookie, or HTTP Basic credentials of a known user (Windows logon).</summary>
        private static bool Authenticated(HttpListenerContext context)
        {
            Cookie cookie = context.Request.Cookies[FormsCookie];
            if (cookie != null)
            {
                lock (sessions)
                {
                    if (sessions.ContainsKey(cookie.Value)) return true;
                }
            }
            string[] basic = Http.BasicCredentials(context);
            return basic != null && Program.Settings.Check(basic[0], basic[1]);
        }

        private static XElement Result(string service, string method, object content)
        {
            XNamespace ns = PsiNs + service + "/";
            return new XElement(ns + (method + "Response"), new XElement(ns + (method + "Result"), content));
        }

        private static XElement Row(string table, IEnumerable<KeyValuePair<string, object>> values)
        {
            XElement row = new XElement(DataSetNs + table);
            foreach (KeyValuePair<string, object> v in values)
            {
                if (v.Value != null) row.Add(new XElement(DataSetNs + v.Key, Field.Format(v.Value)));
            }
            return row;
        }

        private static IEnumerable<KeyValuePair<string, object>> Columns(List<Field> fields, Item item)
        {
            return fields.Select(f => new KeyValuePair<string, object>(f.Name, f.Value(item)));
        }

        private static KeyValuePair<string, object> Pair(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        /// <summary>Project rows of the projects that match the uid, name and type asked for (all plans are of type 0).</summary>
        private static XElement ReadProjectStatus(XElement op)
        {
            // The dataStore argument of the real ReadProjectStatus is not read, so every store
            // gives the same rows.
            Guid uid = new Guid(Http.Arg(op, "projectUid"));
            string name = Http.Arg(op, "projName");
            int type = int.Parse(Http.Arg(op, "projType"), CultureInfo.InvariantCulture);
            XElement data = new XElement(DataSetNs + "ProjectDataSet");
            foreach (Plan plan in Program.Plans.All())
            {
                if (uid != Guid.Empty && plan.Uid != uid) continue;
                if (name.Length > 0 && !string.Equals(name, plan.Name, StringComparison.OrdinalIgnoreCase)) continue;
                if (type != -1 && type != 0) continue;
                // PROJ_CHECKEDOUT is always false here, whereas a real server reports true while a
                // project is checked out.
                data.Add(Row("Project", new[] {
                    Pair("PROJ_UID", plan.Uid), Pair("PROJ_NAME", plan.Name), Pair("PROJ_TYPE", 0), Pair("PROJ_CHECKEDOUT", false),
                    Pair("PROJ_LAST_SAVED", plan.LastSaved), Pair("PROJ_SESSION_DESCRIPTION", "") }));
            }
            return data;
        }

        private static XElement ReadProject(Plan plan)
        {
            Item h = plan.Header;
            XElement data = new XElement(DataSetNs + "ProjectDataSet");
            data.Add(Row("Project", new[] {
                Pair("PROJ_UID", plan.Uid), Pair("PROJ_NAME", plan.Name), Pair("PROJ_TYPE", 0), Pair("PROJ_CHECKEDOUT", false),
                Pair("PROJ_LAST_SAVED", plan.LastSaved), Pair("PROJ_SESSION_DESCRIPTION", ""), Pair("PROJ_PROP_TITLE", plan.Title),
                Pair("CAL_NAME", plan.CalendarName), Pair("CREATED_DATE", plan.Created),
                Pair("PROJ_INFO_STATUS_DATE", h.Has("StatusDate") ? (object)h.Date("StatusDate") : null),
                Pair("PROJ_OPT_WEEK_START_DAY", h.Int("WeekStartDay")), Pair("PROJ_OPT_FY_START_MONTH", plan.FiscalYearStartMonth),
                Pair("PROJ_OPT_DEF_START_TIME", plan.DefaultTime("DefaultStartTime", "08:00:00")),
                Pair("PROJ_OPT_DEF_FINISH_TIME", plan.DefaultTime("DefaultFinishTime", "17:00:00")),
                Pair("PROJ_OPT_DUR_ENTRY_FMT", h.Int("DurationFormat", 7)), Pair("PROJ_OPT_MINUTES_PER_DAY", h.Int("MinutesPerDay", 480)),
                Pair("PROJ_OPT_MINUTES_PER_WEEK", h.Int("MinutesPerWeek", 2400)), Pair("PROJ_OPT_DEF_OVT_RATE", h.Number("DefaultOvertimeRate")),
                Pair("PROJ_OPT_DEF_STD_RATE", h.Number("DefaultStandardRate")), Pair("PROJ_OPT_WORK_ENTRY_FMT", h.Int("WorkFormat", 2)),
                Pair("PROJ_OPT_SPLIT_IN_PROGRESS", h.Bool("SplitsInProgressTasks", true)),
                Pair("PROJ_OPT_TASK_UPDATES_RES", h.Bool("UpdatingTaskStatusUpdatesResourceStatus", true)),
                Pair("PROJ_OPT_CURRENCY_DIGITS", h.Int("CurrencyDigits", 2)),
                Pair("PROJ_OPT_CURRENCY_SYMBOL", h.Has("CurrencySymbol") ? h.Text("CurrencySymbol") : "$"),
                Pair("PROJ_OPT_CURRENCY_POSITION", h.Int("CurrencySymbolPosition")) }));

            foreach (Item r in plan.Resources)
            {
                data.Add(Row("ProjectResource", new[] { Pair("RES_UID", plan.ResourceUid(r)) }.Concat(Columns(ResourceColumns, r))));
            }
            foreach (Item r in plan.Resources)
            {
                foreach (XElement row in CustomFields(plan, r, "ProjectResourceCustomFields", "RES_UID", plan.ResourceUid(r))) data.Add(row);
            }
            foreach (Item t in plan.Tasks)
            {
                data.Add(Row("Task", new[] { Pair("TASK_UID", plan.TaskUid(t)) }.Concat(Columns(TaskColumns, t))));
            }
            foreach (Item t in plan.Tasks)
            {
                foreach (XElement row in CustomFields(plan, t, "TaskCustomFields", "TASK_UID", plan.TaskUid(t))) data.Add(row);
            }
            foreach (Link l in plan.Links)
            {
                data.Add(Row("Dependency", new[] {
                    Pair("LINK_UID", l.Uid), Pair("LINK_PRED_UID", plan.TaskUid(l.Predecessor)), Pair("LINK_SUCC_UID", plan.TaskUid(l.Successor)),
                    Pair("LINK_TYPE", l.Type), Pair("LINK_LAG", l.Lag), Pair("LINK_LAG_FMT", l.LagFormat) }));
            }
            foreach (Item a in plan.Assignments)
            {
                // MPPCentral divides ASSN_UNITS by 100 to get a percent: 100 % is sent as 10000.
                data.Add(Row("Assignment", new[] {
                    Pair("ASSN_UID", plan.AssignmentUid(a)), Pair("TASK_UID", plan.TaskUid(plan.TaskByUid(a.Int("TaskUID")))),
                    Pair("RES_UID", plan.ResourceUid(plan.ResourceByUid(a.Int("ResourceUID")))),
                    Pair("ASSN_UNITS", a.Number("Units", 1) * 10000) }.Concat(Columns(AssignmentColumns, a))));
            }
            // The dataset has no ProjectCustomFields or AssignmentCustomFields rows, which a real
            // ProjectDataSet can hold.
            return data;
        }

        /// <summary>
        /// The plan's ExtendedAttribute values of one task or resource. The project's ExtendedAttribute definitions give each
        /// field id its kind through the field name (Text1, Number2, Flag3, Date1, Start4, Finish5, Duration1, Cost2).
        /// </summary>
        private static IEnumerable<XElement> CustomFields(Plan plan, Item item, string table, string uidColumn, Guid uid)
        {
            XNamespace ns = item.Element.Name.Namespace;
            foreach (XElement e in item.Element.Elements(ns + "ExtendedAttribute"))
            {
                Item value = new Item(e);
                int fieldId = value.Int("FieldID");
                string kind = plan.CustomFieldKind(fieldId);
                string column = null;
                object v = null;
                object format = null;
                switch (kind)
                {
                    case "Text": column = "TEXT_VALUE"; v = value.Text("Value"); break;
                    case "Number":
                    case "Cost": column = "NUM_VALUE"; v = value.Number("Value"); break;
                    case "Flag": column = "FLAG_VALUE"; v = value.Bool("Value"); break;
                    case "Date":
                    case "Start":
                    case "Finish": column = "DATE_VALUE"; v = value.Date("Value"); break;
                    case "Duration":
                        column = "DUR_VALUE";
                        v = (int)Math.Round(value.Span("Value").TotalMinutes * 10);
                        format = value.Int("DurationFormat", 7);
                        break;
                }
                if (column == null) continue;
                yield return Row(table, new[] { Pair(uidColumn, uid), Pair("MD_PROP_ID", fieldId), Pair(column, v), Pair("DUR_FMT", format) });
            }
        }
    }
}
