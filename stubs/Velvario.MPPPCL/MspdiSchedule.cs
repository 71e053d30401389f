// Part of the stand-in for the maker's library (Velvario.MPPPCL): completes a plan read from MSPDI with what the file leaves out.
using System;
using System.Collections.Generic;

// (Dates of unscheduled tasks, costs and actual costs, summary roll-ups, progress, baseline variances, early/late dates, slack, the critical path and resource totals.)
namespace Velvario.MPPPCL.Mpp
{
    internal sealed class MspdiSchedule
    {
        readonly MPPFile file;
        readonly MPXCalendar calendar;
        readonly DateTime origin;
        readonly Dictionary<Task, Node> nodes = new Dictionary<Task, Node>(ReferenceComparer<Task>.Instance);

        // A task in working minutes from the origin.
        sealed class Node
        {
            internal Task Task;
            internal MspdiSource Source;
            internal double ES, EF, LS, LF, Duration;
            internal bool Scheduled, LateDone, LateBusy, EarlyBusy;
        }

        MspdiSchedule(MPPFile file)
        {
            this.file = file;
            calendar = file.GetProjectCalendar();
            DateTime min = file.ProjectHeader.StartDate.Year >= 1900 ? file.ProjectHeader.StartDate : DateTime.MaxValue;
            foreach (Task t in file.AllTasks)
            {
                DateTime d;
                if (!t.IsNull && MspdiFields.TryDate(t.Start, out d) && d < min) min = d;
            }
            origin = (min == DateTime.MaxValue ? DateTime.Today : min).Date;
        }

        /// <summary>Fills in what the file doesn't hold: start/finish of tasks without dates, summary roll-ups, slack.</summary>
        internal static void Complete(MPPFile file)
        {
            MspdiSchedule s = new MspdiSchedule(file);
            foreach (Task t in file.AllTasks)
            {
                MspdiSource source;
                if (!t.IsNull && file.Sources.TryGetValue(t, out source))
                {
                    s.nodes[t] = new Node { Task = t, Source = source };
                }
            }
            s.ScheduleMissing();
            s.Costs();
            s.RollUp();
            s.Progress();
            s.Slack();
            s.ResourceTotals();
        }

        // ---- working time ----

        // Working minutes from the origin to the start of each day after it (cumulative[k] is day origin + k).
        readonly List<double> cumulative = new List<double> { 0 };
        const int MaxDays = 366 * 50;

        double DayStart(int day)
        {
            while (cumulative.Count <= day && cumulative.Count < MaxDays)
            {
                DateTime d = origin.AddDays(cumulative.Count - 1);
                cumulative.Add(cumulative[cumulative.Count - 1] + calendar.WorkingMinutes(d, d.AddDays(1)));
            }
            return cumulative[Math.Min(day, cumulative.Count - 1)];
        }

        double W(DateTime d)
        {
            if (d < origin)
            {
                return -calendar.WorkingMinutes(d, origin);
            }
            int day = (int)(d.Date - origin).TotalDays;
            if (day >= MaxDays - 1)
            {
                return calendar.WorkingMinutes(origin, d);
            }
            return DayStart(day) + calendar.WorkingMinutes(d.Date, d);
        }

        // The moment w working minutes after the origin; a start moves on to the next working time.
        DateTime At(double w, bool start)
        {
            if (w < 0)
            {
                return origin.AddMinutes(w);
            }
            // The last day whose start is before w (at w for a start), then the rest within that day.
            int lo = 0, hi = 1;
            while (DayStart(hi) < w && hi < MaxDays - 1) hi *= 2;
            hi = Math.Min(hi, cumulative.Count - 1);
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (start ? DayStart(mid) <= w : DayStart(mid) < w) lo = mid; else hi = mid - 1;
            }
            return calendar.AddWorkingMinutes(origin.AddDays(lo), w - DayStart(lo), start);
        }

        DateTime StartAt(double w)
        {
            return At(w, true);
        }

        DateTime FinishAt(double w)
        {
            return At(w, false);
        }

        // A lag in working minutes: elapsed lags by the share of working time in a week, percent lags of the predecessor's duration.
        double LagMinutes(MPPRelation rel, Node pred)
        {
            MPPDuration lag = rel.Duration;
            if (lag == null)
            {
                return 0;
            }
            if (lag.Type == TimeUnitsEnum.Percentage)
            {
                return pred == null ? 0 : pred.Duration * lag.Minutes / 100;
            }
            return lag.Elapsed ? lag.Minutes * file.MinutesPerWeek / 10080 : lag.Minutes;
        }

        bool Has(Node n, string element)
        {
            return n.Source.Present.Contains(element);
        }

        static bool IsSummary(Task t)
        {
            return t.ChildTasks != null && t.ChildTasks.Count > 0;
        }

        int Format(Node n)
        {
            return MspdiFields.ParseInt(MspdiFields.Text(n.Source.Element, "DurationFormat")) ?? 7;
        }

        double Number(Node n, string element)
        {
            double v;
            return n.Source.Numbers.TryGetValue(element, out v) ? v : 0;
        }

        // The task's own links and those of its summary tasks (a summary's link binds all its subtasks).
        IEnumerable<MPPRelation> Links(Task t, bool predecessors)
        {
            for (Task a = t; a != null; a = a.ParentTask)
            {
                MPPRelationList list = predecessors ? a.Predecessors : a.Successors;
                if (list == null) continue;
                foreach (MPPRelation rel in list)
                {
                    if (rel.RelTask != null && nodes.ContainsKey(rel.RelTask)) yield return rel;
                }
            }
        }

        // ---- forward pass for tasks without dates ----

        void ScheduleMissing()
        {
            foreach (Node n in nodes.Values)
            {
                DateTime s, f;
                bool hasStart = Has(n, "Start") && MspdiFields.TryDate(n.Task.Start, out s);
                bool hasFinish = Has(n, "Finish") && MspdiFields.TryDate(n.Task.Finish, out f);
                n.Duration = Has(n, "Duration") ? Number(n, "Duration") : 0;
                if (hasStart && hasFinish)
                {
                    n.ES = W(n.Task.Start.Date);
                    n.EF = W(n.Task.Finish.Date);
                    if (!Has(n, "Duration")) n.Duration = n.EF - n.ES;
                    n.Scheduled = true;
                }
            }
            foreach (Node n in nodes.Values)
            {
                if (!IsSummary(n.Task)) Early(n);
            }
        }

        void Early(Node n)
        {
            if (n.Scheduled || n.EarlyBusy)
            {
                return;
            }
            n.EarlyBusy = true;
            double es = 0;
            DateTime start;
            if (Has(n, "Start") && MspdiFields.TryDate(n.Task.Start, out start))
            {
                es = W(start);
            }
            else
            {
                if (file.ProjectHeader.StartDate.Year >= 1900) es = Math.Max(es, W(file.ProjectHeader.StartDate));
                foreach (MPPRelation rel in Links(n.Task, true))
                {
                    Node p = nodes[rel.RelTask];
                    if (IsSummary(p.Task)) continue;
                    Early(p);
                    double lag = LagMinutes(rel, p);
                    switch (rel.Type)
                    {
                        case RelationEnum.FS: es = Math.Max(es, p.EF + lag); break;
                        case RelationEnum.SS: es = Math.Max(es, p.ES + lag); break;
                        case RelationEnum.FF: es = Math.Max(es, p.EF + lag - n.Duration); break;
                        case RelationEnum.SF: es = Math.Max(es, p.ES + lag - n.Duration); break;
                    }
                }
            }
            n.ES = es;
            n.EF = es + n.Duration;
            if (!Has(n, "Start")) n.Task.Start = new MPPDate(file, n.Duration > 0 ? StartAt(n.ES) : FinishAt(n.ES));
            if (!Has(n, "Finish")) n.Task.Finish = new MPPDate(file, FinishAt(n.EF));
            n.Scheduled = true;
            n.EarlyBusy = false;
        }

        // ---- cost: the work at the resource's rate and its per-use cost, with the fixed cost; actual cost: the
        // actual work at the resource's rate (its per-use cost once work began, a cost resource's cost by %
        // complete) and the fixed cost by % complete, as Project accrues them prorated ----

        void Costs()
        {
            foreach (Node n in nodes.Values)
            {
                if (IsSummary(n.Task)) continue;
                double done = Number(n, "PercentComplete") / 100, actual = Number(n, "FixedCost") * done, cost = Number(n, "FixedCost");
                foreach (ResourceAssignment ra in n.Task.ResourceAssignments)
                {
                    MspdiSource source;
                    if (ra.Resource == null || !file.Sources.TryGetValue(ra, out source)) continue;
                    double hours = ra.ActualWork == null ? 0 : ra.ActualWork.Minutes / 60, planned = ra.Work == null ? 0 : ra.Work.Minutes / 60;
                    if (!source.Present.Contains("Cost") && ra.Resource.Type.ResourceType != MPPResourceTypeEnum.Cost)
                        ra.Cost = new MPPCost(file, AtRate(ra.Resource, planned));
                    if (ra.Cost != null) cost += (double)ra.Cost.Cost;
                    if (!source.Present.Contains("ActualCost"))
                        ra.ActualCost = new MPPCost(file, ra.Resource.Type.ResourceType == MPPResourceTypeEnum.Cost ? (ra.Cost == null ? 0 : (double)ra.Cost.Cost) * done
                            : AtRate(ra.Resource, hours));
                    if (ra.ActualCost != null) actual += (double)ra.ActualCost.Cost;
                }
                if (!Has(n, "ActualCost"))
                {
                    n.Task.ActualCost = new MPPCost(file, (decimal)actual);
                    n.Source.Numbers["ActualCost"] = actual;
                }
                if (!Has(n, "Cost"))
                {
                    n.Task.Cost = new MPPCost(file, (decimal)cost);
                    n.Source.Numbers["Cost"] = cost;
                }
            }
        }

        // Hours of work at the resource's rate, with its per-use cost once there is work.
        static double AtRate(Resource r, double hours)
        {
            return hours * r.StandardRate.PerHour + (hours > 0 && r.CostPerUse != null ? (double)r.CostPerUse.Cost : 0);
        }

        // ---- summary roll-ups ----

        void RollUp()
        {
            foreach (Task t in file.AllTasks)
            {
                if (t.ParentTask == null && !t.IsNull) RollUp(t, 0);
            }
        }

        void RollUp(Task t, int depth)
        {
            Node n;
            if (!IsSummary(t) || depth > 100 || !nodes.TryGetValue(t, out n))
            {
                return;
            }
            DateTime start = DateTime.MaxValue, finish = DateTime.MinValue, actualStart = DateTime.MaxValue;
            double work = 0, cost = 0, actualCost = 0, actualWork = 0, weighted = 0, weights = 0, percents = 0;
            int children = 0;
            foreach (Task c in t.ChildTasks)
            {
                RollUp(c, depth + 1);
                Node cn;
                if (c.IsNull || !nodes.TryGetValue(c, out cn)) continue;
                DateTime d;
                if (MspdiFields.TryDate(c.Start, out d) && d < start) start = d;
                if (MspdiFields.TryDate(c.Finish, out d) && d > finish) finish = d;
                if (MspdiFields.TryDate(c.ActualStart, out d) && d < actualStart) actualStart = d;
                work += Number(cn, "Work");
                cost += Number(cn, "Cost");
                actualCost += Number(cn, "ActualCost");
                actualWork += Number(cn, "ActualWork");
                double pct = Number(cn, "PercentComplete");
                weighted += pct * cn.Duration;
                weights += cn.Duration;
                percents += pct;
                children++;
            }
            if (children == 0)
            {
                return;
            }
            if (!Has(n, "Start") && start != DateTime.MaxValue) t.Start = new MPPDate(file, start);
            if (!Has(n, "Finish") && finish != DateTime.MinValue) t.Finish = new MPPDate(file, finish);
            if (!Has(n, "ActualStart") && actualStart != DateTime.MaxValue) t.ActualStart = new MPPDate(file, actualStart);
            DateTime s, f;
            if (MspdiFields.TryDate(t.Start, out s) && MspdiFields.TryDate(t.Finish, out f))
            {
                n.ES = W(s);
                n.EF = W(f);
                n.Scheduled = true;
                if (!Has(n, "Duration"))
                {
                    n.Duration = Math.Max(0, n.EF - n.ES);
                    t.Duration = MspdiFields.NewDuration(file, n.Duration * 10, Format(n));
                    n.Source.Numbers["Duration"] = n.Duration;
                }
            }
            if (!Has(n, "Work"))
            {
                t.Work = new MPPWork(file, TimeSpan.FromMinutes(work));
                n.Source.Numbers["Work"] = work;
            }
            if (!Has(n, "ActualWork"))
            {
                t.ActualWork = new MPPWork(file, TimeSpan.FromMinutes(actualWork));
                n.Source.Numbers["ActualWork"] = actualWork;
            }
            if (!Has(n, "Cost"))
            {
                t.Cost = new MPPCost(file, (decimal)cost);
                n.Source.Numbers["Cost"] = cost;
            }
            if (!Has(n, "ActualCost"))
            {
                t.ActualCost = new MPPCost(file, (decimal)actualCost);
                n.Source.Numbers["ActualCost"] = actualCost;
            }
            if (!Has(n, "PercentComplete"))
            {
                double pct = weights > 0 ? weighted / weights : percents / children;
                pct = Math.Round(pct);
                t.PercentComplete = new MPPPercent(file, (decimal)pct);
                n.Source.Numbers["PercentComplete"] = pct;
            }
            if (!Has(n, "Summary")) t.Summary = new MPPBool(file, true);
        }

        // ---- progress: what Project derives from duration, work, cost and % complete ----

        void Progress()
        {
            foreach (Node n in nodes.Values)
            {
                Task t = n.Task;
                int format = Format(n);
                double work = Number(n, "Work"), actualWork = Number(n, "ActualWork");
                double actual = Has(n, "ActualDuration") ? Number(n, "ActualDuration") : n.Duration * Number(n, "PercentComplete") / 100;
                if (!Has(n, "ActualDuration")) t.ActualDuration = MspdiFields.NewDuration(file, actual * 10, format);
                if (!Has(n, "RemainingDuration")) t.RemainingDuration = MspdiFields.NewDuration(file, Math.Max(0, n.Duration - actual) * 10, format);
                if (!Has(n, "RemainingWork")) t.RemainingWork = new MPPWork(file, TimeSpan.FromMinutes(Math.Max(0, work - actualWork)));
                if (!Has(n, "RemainingCost")) t.RemainingCost = new MPPCost(file, (decimal)Math.Max(0, Number(n, "Cost") - Number(n, "ActualCost")));
                if (!Has(n, "PercentWorkComplete")) t.PercentWorkComplete = new MPPPercent(file, work > 0 ? (decimal)Math.Round(actualWork * 100 / work) : 0);
                // Variances against the baseline, where the task has one.
                DateTime value, baseline;
                if (!t.HasBaseline) continue;
                if (!Has(n, "StartVariance") && MspdiFields.TryDate(t.Start, out value) && MspdiFields.TryDate(t.BaselineStart, out baseline)) t.StartVariance = MspdiFields.NewDuration(file, (W(value) - W(baseline)) * 10, format);
                if (!Has(n, "FinishVariance") && MspdiFields.TryDate(t.Finish, out value) && MspdiFields.TryDate(t.BaselineFinish, out baseline)) t.FinishVariance = MspdiFields.NewDuration(file, (W(value) - W(baseline)) * 10, format);
                if (!Has(n, "DurationVariance") && t.BaselineDuration != null) t.DurationVariance = MspdiFields.NewDuration(file, (n.Duration - t.BaselineDuration.Minutes) * 10, format);
                if (!Has(n, "WorkVariance")) t.WorkVariance = t.Work - t.BaselineWork;
                if (!Has(n, "CostVariance")) t.CostVariance = t.Cost - t.BaselineCost;
            }
        }

        // ---- resources: totals of their assignments where the file has none ----

        void ResourceTotals()
        {
            foreach (Resource r in file.AllResources)
            {
                MspdiSource source;
                if (!file.Sources.TryGetValue(r, out source) || r.ResourceAssignments == null) continue;
                double work = 0, actualWork = 0;
                decimal cost = 0, actualCost = 0;
                foreach (ResourceAssignment ra in r.ResourceAssignments)
                {
                    if (ra.Work != null) work += ra.Work.Minutes;
                    if (ra.ActualWork != null) actualWork += ra.ActualWork.Minutes;
                    if (ra.Cost != null) cost += ra.Cost.Cost;
                    if (ra.ActualCost != null) actualCost += ra.ActualCost.Cost;
                }
                if (!source.Present.Contains("Work")) r.Work = new MPPWork(file, TimeSpan.FromMinutes(work));
                if (!source.Present.Contains("ActualWork")) r.ActualWork = new MPPWork(file, TimeSpan.FromMinutes(actualWork));
                if (!source.Present.Contains("RemainingWork")) r.RemainingWork = new MPPWork(file, TimeSpan.FromMinutes(Math.Max(0, work - actualWork)));
                if (!source.Present.Contains("Cost")) r.Cost = new MPPCost(file, cost);
                if (!source.Present.Contains("ActualCost")) r.ActualCost = new MPPCost(file, actualCost);
                if (!source.Present.Contains("RemainingCost")) r.RemainingCost = r.Cost - r.ActualCost;
                if (!source.Present.Contains("PercentWorkComplete")) r.PercentWorkComplete = new MPPPercent(file, r.Work.Minutes > 0 ? (decimal)Math.Round(r.ActualWork.Minutes * 100 / r.Work.Minutes) : 0);
                // Peak: the most units booked at once; overallocated above the max units.
                ResourceTPDCollection load = r.TPDList;
                if (!source.Present.Contains("PeakUnits")) r.Peak = new MPPPercent(file, Math.Round(load.GetIntervalPeak(DateTime.MinValue, DateTime.MaxValue) * 100));
                if (!source.Present.Contains("OverAllocated")) r.Overallocated = new MPPBool(file, load.GetIntervalOverallocation(DateTime.MinValue, DateTime.MaxValue));
            }
        }

        // ---- backward pass, slack, critical path ----

        void Slack()
        {
            bool needed = false;
            double projectFinish = double.MinValue;
            foreach (Node n in nodes.Values)
            {
                if (IsSummary(n.Task)) continue;
                if (!Has(n, "TotalSlack")) needed = true;
                if (n.Scheduled) projectFinish = Math.Max(projectFinish, n.EF);
            }
            if (!needed || projectFinish == double.MinValue)
            {
                return;
            }
            foreach (Node n in nodes.Values)
            {
                if (!IsSummary(n.Task)) Late(n, projectFinish);
            }
            foreach (Task t in file.AllTasks)
            {
                if (t.ParentTask == null && !t.IsNull) SummaryLate(t, 0);
            }
            foreach (Node n in nodes.Values)
            {
                if (!n.Scheduled || !n.LateDone) continue;
                double total = n.LF - n.EF;
                double free = IsSummary(n.Task) ? total : FreeSlack(n, projectFinish);
                if (total >= 0) free = Math.Min(free, total);
                int format = Format(n);
                Task t = n.Task;
                if (!Has(n, "TotalSlack")) t.TotalSlack = MspdiFields.NewDuration(file, total * 10, format);
                if (!Has(n, "FreeSlack")) t.FreeSlack = MspdiFields.NewDuration(file, free * 10, format);
                if (!Has(n, "StartSlack")) t.StartSlack = MspdiFields.NewDuration(file, (n.LS - n.ES) * 10, format);
                if (!Has(n, "FinishSlack")) t.FinishSlack = MspdiFields.NewDuration(file, (n.LF - n.EF) * 10, format);
                if (!Has(n, "EarlyStart")) t.EarlyStart = new MPPDate(file, t.Start.Date);
                if (!Has(n, "EarlyFinish")) t.EarlyFinish = new MPPDate(file, t.Finish.Date);
                if (!Has(n, "LateStart")) t.LateStart = new MPPDate(file, n.Duration > 0 || IsSummary(t) ? StartAt(n.LS) : FinishAt(n.LS));
                if (!Has(n, "LateFinish")) t.LateFinish = new MPPDate(file, FinishAt(n.LF));
                if (!Has(n, "Critical")) t.Critical = new MPPBool(file, total <= 0.5);
            }
        }

        void Late(Node n, double projectFinish)
        {
            if (n.LateDone || n.LateBusy || !n.Scheduled)
            {
                return;
            }
            n.LateBusy = true;
            double lf = projectFinish;
            foreach (MPPRelation rel in Links(n.Task, false))
            {
                Node s = nodes[rel.RelTask];
                double ls, slf;
                if (!LateOf(s, projectFinish, out ls, out slf)) continue;
                double lag = LagMinutes(rel, n);
                switch (rel.Type)
                {
                    case RelationEnum.FS: lf = Math.Min(lf, ls - lag); break;
                    case RelationEnum.SS: lf = Math.Min(lf, ls - lag + n.Duration); break;
                    case RelationEnum.FF: lf = Math.Min(lf, slf - lag); break;
                    case RelationEnum.SF: lf = Math.Min(lf, slf - lag + n.Duration); break;
                }
            }
            n.LF = lf;
            n.LS = lf - n.Duration;
            n.LateDone = true;
            n.LateBusy = false;
        }

        // Late start and finish of a successor; a summary's are those of its subtasks.
        bool LateOf(Node s, double projectFinish, out double ls, out double lf)
        {
            ls = double.MaxValue;
            lf = double.MinValue;
            if (!IsSummary(s.Task))
            {
                Late(s, projectFinish);
                ls = s.LS;
                lf = s.LF;
                return s.LateDone;
            }
            foreach (Task c in Leaves(s.Task, 0))
            {
                Node cn = nodes[c];
                Late(cn, projectFinish);
                if (!cn.LateDone) continue;
                ls = Math.Min(ls, cn.LS);
                lf = Math.Max(lf, cn.LF);
            }
            return ls != double.MaxValue;
        }

        IEnumerable<Task> Leaves(Task t, int depth)
        {
            foreach (Task c in t.ChildTasks)
            {
                if (!nodes.ContainsKey(c) || depth > 100) continue;
                if (IsSummary(c))
                {
                    foreach (Task l in Leaves(c, depth + 1)) yield return l;
                }
                else
                {
                    yield return c;
                }
            }
        }

        void SummaryLate(Task t, int depth)
        {
            Node n;
            if (!IsSummary(t) || depth > 100 || !nodes.TryGetValue(t, out n))
            {
                return;
            }
            foreach (Task c in t.ChildTasks) SummaryLate(c, depth + 1);
            double ls = double.MaxValue, lf = double.MinValue;
            foreach (Task c in t.ChildTasks)
            {
                Node cn;
                if (!nodes.TryGetValue(c, out cn) || !cn.LateDone) continue;
                ls = Math.Min(ls, cn.LS);
                lf = Math.Max(lf, cn.LF);
            }
            if (ls == double.MaxValue || !n.Scheduled)
            {
                return;
            }
            n.LS = ls;
            n.LF = lf;
            n.LateDone = true;
        }

        double FreeSlack(Node n, double projectFinish)
        {
            double free = double.MaxValue;
            foreach (MPPRelation rel in Links(n.Task, false))
            {
                Node s = nodes[rel.RelTask];
                if (!s.Scheduled) continue;
                double lag = LagMinutes(rel, n);
                switch (rel.Type)
                {
                    case RelationEnum.FS: free = Math.Min(free, s.ES - (n.EF + lag)); break;
                    case RelationEnum.SS: free = Math.Min(free, s.ES - (n.ES + lag)); break;
                    case RelationEnum.FF: free = Math.Min(free, s.EF - (n.EF + lag)); break;
                    case RelationEnum.SF: free = Math.Min(free, s.EF - (n.ES + lag)); break;
                }
            }
            if (free == double.MaxValue)
            {
                free = projectFinish - n.EF;
            }
            return Math.Max(0, free);
        }
    }
}
