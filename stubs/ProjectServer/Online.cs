// Part of the Project Server stand-in: Project Online. The Office 365 claims sign-in (/extSTS.srf token service and
// /_forms/default.aspx?wa=wsignin1.0 giving the FedAuth and rtFa cookies) and the client object model endpoint
// /sites/pwa/_vti_bin/client.svc/ProcessQuery, in the plain XML protocol of stubs/Microsoft.ProjectServer.Client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ProjectServerStandIn
{
    internal static class Online
    {
        public const string Base = "/sites/pwa";
        private const string ServerVersion = "16.0.0.0";
        private static readonly XNamespace Soap12 = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Trust = "http://schemas.xmlsoap.org/ws/2005/02/trust";
        private static readonly XNamespace Security = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        /// <summary>
        /// Sessions last for the life of the process and never expire here, unlike Project Online,
        /// whose FedAuth cookie lapses and requires a new sign-in.
        /// </summary>
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        private static readonly List<Field> ResourceProperties = Field.Parse(@"
            Name=Name:s Email=EmailAddress:s Group=Group:s Initials=Initials:s MaterialLabel=MaterialLabel:s Notes=Notes:s
            Phonetics=Phonetics:s IsGenericResource=IsGeneric:b IsOverAllocated=OverAllocated:b ActualCost=ActualCost:c
            ActualOvertimeCost=ActualOvertimeCost:c BaselineCost=Baseline.Cost:c BudetCostWorkPerformed=BCWP:n
            BudgetedCostWorkScheduled=BCWS:n Cost=Cost:c CostVarianceAtCompletion=VAC:n OvertimeCost=OvertimeCost:c
            RemainingCost=RemainingCost:c RemainingOvertimeCost=RemainingOvertimeCost:c ScheduleCostVariance=SV:n
            ActualOvertimeWorkTimeSpan=ActualOvertimeWork:span ActualWorkTimeSpan=ActualWork:span BaselineWorkTimeSpan=Baseline.Work:span
            OvertimeWorkTimeSpan=OvertimeWork:span PeakWorkTimeSpan=PeakUnits:peakh RegularWorkTimeSpan=RegularWork:span
            RemainingOvertimeWorkTimeSpan=RemainingOvertimeWork:span RemainingWorkTimeSpan=RemainingWork:span WorkTimeSpan=Work:span
            AvailableFrom=AvailableFrom:d AvailableTo=AvailableTo:d Start=Start:d Finish=Finish:d PercentWorkComplete=PercentWorkComplete:i");

        private static readonly List<Field> TaskProperties = Field.Parse(@"
            Name=Name:s Notes=Notes:s Contact=Contact:s OutlinePosition=OutlineNumber:s WorkBreakdownStructure=WBS:s Priority=Priority:i
            OutlineLevel=OutlineLevel:i PercentComplete=PercentComplete:i PercentWorkComplete=PercentWorkComplete:i
            PercentPhysicalWorkComplete=PhysicalPercentComplete:i CostVariancePercentage=CVPercent:i ScheduleVariancePercentage=SVPercent:i
            ConstraintType=ConstraintType:i FixedCostAccrual=FixedCostAccrual:i TaskType=Type:i IsCritical=Critical:b
            IsEffortDriven=EffortDriven:b IsExternalTask=ExternalTask:b IsMarked=Marked:b IsMilestone=Milestone:b
            IsOverAllocated=OverAllocated:b IsRecurring=Recurring:b IsRolledUp=Rollup:b IsSubProject=IsSubproject:b
            IsSubProjectReadOnly=IsSubprojectReadOnly:b IsSummary=Summary:b LevelingAdjustsAssignments=LevelAssignments:b
            LevelingCanSplit=LevelingCanSplit:b ActualCost=ActualCost:c ActualOvertimeCost=ActualOvertimeCost:c
            BaselineCost=Baseline.Cost:c BudgetedCostWorkPerformed=BCWP:n BudgetedCostWorkScheduled=BCWS:n Cost=Cost:c CostVariance=CV:n
            EstimateAtCompletion=Cost:c FixedCost=FixedCost:c OvertimeCost=OvertimeCost:c RemainingCost=RemainingCost:c
            RemainingOvertimeCost=RemainingOvertimeCost:c ScheduleCostVariance=SV:n CostPerformanceIndex=CPI:n
            SchedulePerformanceIndex=SPI:n ActualFinish=ActualFinish:d ActualStart=ActualStart:d BaselineFinish=Baseline.Finish:d
            BaselineStart=Baseline.Start:d ConstraintStartEnd=ConstraintDate:d Created=CreateDate:d Deadline=Deadline:d
            EarliestFinish=EarlyFinish:d EarliestStart=EarlyStart:d Finish=Finish:d LatestFinish=LateFinish:d LatestStart=LateStart:d
            PreLevelingFinish=PreLeveledFinish:d PreLevelingStart=PreLeveledStart:d Resume=Resume:d Start=Start:d Stop=Stop:d
            ActualDurationTimeSpan=ActualDuration:span ActualWorkTimeSpan=ActualWork:span BaselineDurationTimeSpan=Baseline.Duration:span
            BaselineWorkTimeSpan=Baseline.Work:span DurationTimeSpan=Duration:span FinishSlackTimeSpan=FinishSlack:t10span
            FreeSlackTimeSpan=FreeSlack:t10span LevelingDelayTimeSpan=LevelingDelay:t10span OvertimeWorkTimeSpan=OvertimeWork:span
            RegularWorkTimeSpan=RegularWork:span RemainingDurationTimeSpan=RemainingDuration:span
            RemainingOvertimeWorkTimeSpan=RemainingOvertimeWork:span RemainingWorkTimeSpan=RemainingWork:span
            StartSlackTimeSpan=StartSlack:t10span TotalSlackTimeSpan=TotalSlack:t10span WorkTimeSpan=Work:span
            ActualOvertimeWork=ActualOvertimeWork:span");

        private static readonly List<Field> AssignmentProperties = Field.Parse(@"
            ActualCost=ActualCost:c BaselineCost=Baseline.Cost:c Cost=Cost:c ActualFinish=ActualFinish:d ActualStart=ActualStart:d
            BaselineFinish=Baseline.Finish:d BaselineStart=Baseline.Start:d Created=CreationDate:d Finish=Finish:d Resume=Resume:d
            Start=Start:d ActualWorkTimeSpan=ActualWork:span BaselineWorkTimeSpan=Baseline.Work:span DelayTimeSpan=Delay:t10span
            OvertimeWorkTimeSpan=OvertimeWork:span WorkTimeSpan=Work:span Notes=Notes:s");

        public static bool Handle(HttpListenerContext context, string path)
        {
            if (path == "/extsts.srf")
            {
                IssueToken(context);
                return true;
            }
            if (path == "/_forms/default.aspx")
            {
                SignIn(context);
                return true;
            }
            if (path == Base + "/_vti_bin/client.svc/processquery")
            {
                Cookie fedAuth = context.Request.Cookies["FedAuth"];
                bool known;
                lock (sessions) known = fedAuth != null && sessions.ContainsKey(fedAuth.Value);
                if (!known)
                {
                    Http.Text(context, 403, "text/plain", "403 FORBIDDEN: sign in first.");
                    return true;
                }
                ProcessQuery(context);
                return true;
            }
            return false;
        }

        /// <summary>WS-Trust Issue: a BinarySecurityToken for a known user and password, a SOAP fault otherwise.</summary>
        private static void IssueToken(HttpListenerContext context)
        {
            XElement envelope = XElement.Parse(Http.Body(context));
            XElement user = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "Username");
            XElement password = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "Password");
            if (user == null || password == null || !user.Value.Contains("@") || !Program.Settings.Check(user.Value, password.Value))
            {
                Http.Xml(context, 500, new XElement(Soap12 + "Envelope", new XAttribute(XNamespace.Xmlns + "S", Soap12),
                    new XElement(Soap12 + "Body", new XElement(Soap12 + "Fault",
                        new XElement(Soap12 + "Code", new XElement(Soap12 + "Value", "S:Sender")),
                        new XElement(Soap12 + "Reason", new XElement(Soap12 + "Text", "Authentication Failure"))))));
                return;
            }
            string token = "t=" + Http.NewToken() + "&p=";
            lock (tokens) tokens[token] = user.Value;
            Http.Xml(context, 200, new XElement(Soap12 + "Envelope", new XAttribute(XNamespace.Xmlns + "S", Soap12),
                new XAttribute(XNamespace.Xmlns + "wst", Trust), new XAttribute(XNamespace.Xmlns + "wsse", Security),
                new XElement(Soap12 + "Body", new XElement(Trust + "RequestSecurityTokenResponse",
                    new XElement(Trust + "TokenType", "urn:passport:compact"),
                    new XElement(Trust + "RequestedSecurityToken", new XElement(Security + "BinarySecurityToken", token))))));
        }

        /// <summary>wsignin1.0: trades a token from IssueToken for the FedAuth and rtFa cookies.</summary>
        private static void SignIn(HttpListenerContext context)
        {
            string token = Http.Body(context).Trim();
            string user;
            lock (tokens)
            {
                if (tokens.TryGetValue(token, out user)) tokens.Remove(token);
            }
            if (user == null)
            {
                Http.Text(context, 403, "text/plain", "403 FORBIDDEN: unknown security token.");
                return;
            }
            string session = Http.NewToken();
            lock (sessions) sessions[session] = user;
            context.Response.Headers.Add("Set-Cookie", "FedAuth=" + session + "; path=/; HttpOnly");
            context.Response.Headers.Add("Set-Cookie", "rtFa=" + Http.NewToken() + "; path=/; HttpOnly");
            Http.Text(context, 200, "text/html", "<html><body>Signed in.</body></html>");
        }

        private static void ProcessQuery(HttpListenerContext context)
        {
            XElement request = XElement.Parse(Http.Body(context));
            XElement response = new XElement("Response", new XAttribute("ServerVersion", ServerVersion));
            try
            {
                foreach (XElement load in request.Elements("Load")) response.Add(Resolve((string)load.Attribute("Path")));
            }
            catch (InvalidOperationException ex)
            {
                // One failed Load throws away the results of the earlier ones, and the reply still
                // has status 200 with a single Error element. Project Online's client service
                // instead reports failures in an ErrorInfo block with its own error codes.
                response = new XElement("Response", new XAttribute("ServerVersion", ServerVersion), new XElement("Error", ex.Message));
            }
            Http.Xml(context, 200, response);
        }

        /// <summary>The object or collection at a path such as projects('id')/tasklinks('id')/start.</summary>
        private static XElement Resolve(string path)
        {
            MatchCollection segments = Regex.Matches(path, @"([a-z]+)(?:\('([0-9a-f-]+)'\))?(/|$)");
            List<string[]> parts = segments.Cast<Match>().Where(m => m.Length > 0)
                .Select(m => new[] { m.Groups[1].Value, m.Groups[2].Value }).ToList();
            if (parts.Count == 1 && parts[0][0] == "web" && parts[0][1] == "")
            {
                return Object(path, Property("Title", "Project Web App"), Property("Url", Base));
            }
            // Only web, the projects collection and a project's tasks, projectresources, tasklinks
            // and assignments resolve here. Project Online exposes many more objects, such as
            // custom fields and enterprise resources, and paths to those give an Error in this
            // stub.
            if (parts.Count == 0 || parts[0][0] != "projects") throw new InvalidOperationException("Unknown path " + path);
            if (parts.Count == 1 && parts[0][1] == "")
            {
                return new XElement("Collection", new XAttribute("Path", path),
                    Program.Plans.All().Select(p => ProjectObject(p, "projects('" + p.Uid.ToString("D") + "')")));
            }
            Plan plan = parts[0][1] == "" ? null : Program.Plans.ByUid(new Guid(parts[0][1]));
            if (plan == null) throw new InvalidOperationException("No project at " + path);
            if (parts.Count == 1) return ProjectObject(plan, path);

            string prefix = "projects('" + plan.Uid.ToString("D") + "')/" + parts[1][0];
            string what = parts[1][0];
            string id = parts[1][1];
            if (parts.Count == 2 && id == "")
            {
                IEnumerable<XElement> items;
                if (what == "tasks") items = OnlineTasks(plan).Select(t => TaskObject(plan, t, prefix + "('" + plan.TaskUid(t).ToString("D") + "')"));
                else if (what == "projectresources") items = plan.Resources.Select(r => ResourceObject(plan, r, prefix + "('" + plan.ResourceUid(r).ToString("D") + "')"));
                else if (what == "tasklinks") items = plan.Links.Select(l => LinkObject(plan, l, prefix + "('" + l.Uid.ToString("D") + "')"));
                else if (what == "assignments") items = plan.Assignments.Select(a => AssignmentObject(plan, a, prefix + "('" + plan.AssignmentUid(a).ToString("D") + "')"));
                else throw new InvalidOperationException("Unknown path " + path);
                return new XElement("Collection", new XAttribute("Path", path), items);
            }
            if (id == "") throw new InvalidOperationException("Unknown path " + path);
            Guid uid = new Guid(id);
            string related = parts.Count == 3 ? parts[2][0] : null;
            if (what == "tasks" && related == null)
            {
                Item t = OnlineTasks(plan).FirstOrDefault(x => plan.TaskUid(x) == uid);
                if (t != null) return TaskObject(plan, t, path);
            }
            else if (what == "projectresources" && related == null)
            {
                Item r = plan.Resources.FirstOrDefault(x => plan.ResourceUid(x) == uid);
                if (r != null) return ResourceObject(plan, r, path);
            }
            else if (what == "tasklinks")
            {
                Link l = plan.Links.FirstOrDefault(x => x.Uid == uid);
                if (l != null && related == null) return LinkObject(plan, l, path);
                if (l != null && related == "start") return TaskObject(plan, l.Predecessor, path);
                if (l != null && related == "end") return TaskObject(plan, l.Successor, path);
            }
            else if (what == "assignments")
            {
                Item a = plan.Assignments.FirstOrDefault(x => plan.AssignmentUid(x) == uid);
                if (a != null && related == null) return AssignmentObject(plan, a, path);
                if (a != null && related == "task") return TaskObject(plan, plan.TaskByUid(a.Int("TaskUID")), path);
                if (a != null && related == "resource") return ResourceObject(plan, plan.ResourceByUid(a.Int("ResourceUID")), path);
            }
            throw new InvalidOperationException("No object at " + path);
        }

        /// <summary>The published tasks: every task but the project summary task (UID 0).</summary>
        private static IEnumerable<Item> OnlineTasks(Plan plan)
        {
            return plan.Tasks.Where(t => t.Int("UID") != 0);
        }

        private static XElement ProjectObject(Plan plan, string path)
        {
            Item h = plan.Header;
            // ProjectType is fixed at 0, IsCheckedOut is always false and CheckedOutBy is always
            // null here. Project Online reports each project's real type and checkout state.
            return Object(path,
                Property("Id", plan.Uid), Property("Name", plan.Name), Property("ProjectType", 0),
                Property("WinprojVersion", (decimal)h.Int("SaveVersion", 14)), Property("IsCheckedOut", false),
                Property("LastSavedDate", plan.LastSaved), Property("CreatedDate", plan.Created), Property("StatusDate", h.Date("StatusDate")),
                Property("WeekStartDay", h.Int("WeekStartDay")), Property("FiscalYearStartMonth", plan.FiscalYearStartMonth),
                Property("DefaultStartTime", plan.DefaultTime("DefaultStartTime", "08:00:00")),
                Property("DefaultFinishTime", plan.DefaultTime("DefaultFinishTime", "17:00:00")),
                Property("MinutesPerDay", h.Int("MinutesPerDay", 480)), Property("MinutesPerWeek", h.Int("MinutesPerWeek", 2400)),
                Property("DefaultOvertimeRate", h.Number("DefaultOvertimeRate")), Property("DefaultStandardRate", h.Number("DefaultStandardRate")),
                Property("DefaultWorkFormat", h.Int("WorkFormat", 2)), Property("SplitInProgress", h.Bool("SplitsInProgressTasks", true)),
                Property("CurrencyDigits", h.Int("CurrencyDigits", 2)),
                Property("CurrencySymbol", h.Has("CurrencySymbol") ? h.Text("CurrencySymbol") : "$"),
                Property("CurrencyPosition", h.Int("CurrencySymbolPosition")),
                new XElement("Property", new XAttribute("Name", "Calendar"), new XAttribute("Type", "Object"),
                    Object(path + "/calendar", Property("Name", plan.CalendarName))),
                new XElement("Property", new XAttribute("Name", "CheckedOutBy"), new XAttribute("Type", "Null")));
        }

        private static XElement TaskObject(Plan plan, Item task, string path)
        {
            return Object(path, new[] { Property("Id", plan.TaskUid(task)) }.Concat(Properties(TaskProperties, task)));
        }

        private static XElement ResourceObject(Plan plan, Item resource, string path)
        {
            return Object(path, new[] { Property("Id", plan.ResourceUid(resource)) }.Concat(Properties(ResourceProperties, resource)));
        }

        private static XElement LinkObject(Plan plan, Link link, string path)
        {
            return Object(path, Property("Id", link.Uid), Property("DependencyType", link.Type));
        }

        private static XElement AssignmentObject(Plan plan, Item assignment, string path)
        {
            return Object(path, new[] { Property("Id", plan.AssignmentUid(assignment)) }.Concat(Properties(AssignmentProperties, assignment)));
        }

        private static XElement Object(string path, params object[] properties)
        {
            return new XElement("Object", new XAttribute("Path", path), properties);
        }

        private static IEnumerable<XElement> Properties(List<Field> fields, Item item)
        {
            foreach (Field f in fields)
            {
                object value = f.Value(item);
                if (value == null) value = f.Kind == "d" ? (object)DateTime.MinValue : "";
                yield return Property(f.Name, value);
            }
        }

        private static XElement Property(string name, object value)
        {
            string type = value is string ? "String" : value is int ? "Int32" : value is bool ? "Boolean" : value is DateTime ? "DateTime"
                : value is double ? "Double" : value is decimal ? "Decimal" : value is Guid ? "Guid" : "TimeSpan";
            return new XElement("Property", new XAttribute("Name", name), new XAttribute("Type", type), Field.Format(value));
        }
    }
}
