// Part of the stand-in for the maker's class library (Velvario.MPPPCL): resources, assignments and their time-phased work.
using System;
using System.Collections.Generic;
using System.Reflection;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.MPPPCL.Mpp
{
    /// <summary>
    /// The time-phased work of an assignment. Without periods of its own (MPPCentral adds them
    /// from Project Server) the work is spread evenly over the assignment's working time.
    /// </summary>
    public class Anon_ResourceAssignment_TPDList
    {
        internal ResourceAssignment Owner;
        readonly List<TPD> items = new List<TPD>();
        bool spread;

        /// <summary>The periods, the even spread made when none were added.</summary>
        internal List<TPD> Items
        {
            get
            {
                if (items.Count == 0 && Owner != null)
                {
                    TPD flat = TPD.Flat(Owner);
                    if (flat != null)
                    {
                        items.Add(flat);
                        spread = true;
                    }
                }
                return items;
            }
        }

        /// <summary>The periods, cut where the resource's overallocation begins or ends (Overallocated set on those pieces).</summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return Pieces().GetEnumerator();
        }

        internal List<TPD> Pieces()
        {
            if (Owner == null || Owner.Resource == null)
                return Items;
            List<TPD> load = new ResourceTPDCollection(Owner.Resource).Periods;
            List<TPD> pieces = new List<TPD>();
            foreach (TPD tpd in Items)
            {
                TPD last = null;
                foreach (TPD period in load)
                {
                    DateTime a = ResourceTPDCollection.Max(tpd.Start, period.Start);
                    DateTime b = ResourceTPDCollection.Min(tpd.Finish, period.Finish);
                    if (b <= a)
                        continue;
                    if (last != null && last.Finish == a && last.Overallocated == period.Overallocated)
                        last.Finish = b;
                    else
                    {
                        last = new TPD(a, b, tpd.Rate, period.Overallocated, tpd.Calendar, Owner, Owner.Resource);
                        pieces.Add(last);
                    }
                }
            }
            return pieces;
        }

        public void Add(TPD tpd)
        {
            if (spread)
            {
                items.Clear();
                spread = false;
            }
            if (tpd != null)
                items.Add(tpd);
        }

        /// <summary>Work in the interval (thousandths of a minute, shown in hours); Overallocated when a period in it is.</summary>
        public MPXDuration GetDurationForInterval(DateTime start, DateTime finish)
        {
            return Sum(start, finish, false);
        }

        /// <summary>
        /// Work in the interval divided by the assignment units, i.e. the time worked on it;
        /// callers multiply it by the units.
        /// </summary>
        public MPXDuration GetDurationForInterval_(DateTime start, DateTime finish)
        {
            return Sum(start, finish, true);
        }

        MPXDuration Sum(DateTime start, DateTime finish, bool perUnit)
        {
            double minutes = 0;
            bool over = false;
            foreach (TPD tpd in Pieces())
            {
                double w = tpd.WorkIn(start, finish);
                if (w > 0)
                {
                    minutes += w;
                    over |= tpd.Overallocated;
                }
            }
            if (perUnit)
            {
                double units = Owner != null && Owner.Units != null ? (double)Owner.Units.Percent / 100 : 1;
                minutes = units > 0 ? minutes / units : 0;
            }
            MPXDuration d = new MPXDuration(minutes * 1000, (int)TimeUnitsEnum.Hours);
            d.Overallocated = over;
            return d;
        }
    }

    public class Anon_Resource_GroupStyle
    {
        public TextStyle Style { get; set; }
    }

    /// <summary>A resource's assignments laid out in team-planner rows.</summary>
    public class Anon_Resource_RollupAssignments
    {
        public int Rows { get; set; }
        public int RowsUnscheduled { get; set; }
        public List<ResourceAssignment> Scheduled { get; set; }
        public ArrayList Unscheduled { get; set; }
    }

    public class Resource
    {
        MPPFile parentFile;
        bool? hrefDangerous;
        string baseCalendar;

        public Resource(MPPFile file, bool isNull)
        {
            ResourceAssignments = new ArrayList();
            Highlighted = new ArrayList();
            Styles = new Hashtable();
            IsNull = isNull;
            ParentFile = file;
        }

        /// <summary>Setting the file fills the resource's unset value fields (work resource, 100% max units).</summary>
        public MPPFile ParentFile
        {
            get { return parentFile; }
            set
            {
                parentFile = value;
                if (value == null)
                    return;
                if (MaxUnits == null) MaxUnits = new MPPPercent(value, 100);
                if (Type == null) Type = new MPPResourceType(value, (int)MPPResourceTypeEnum.Work);
                if (AccrueAt == null) AccrueAt = new MPPAccrueAt(value, 1);
                if (StandardRate == null) StandardRate = new MPPRate(value, 0);
                if (OvertimeRate == null) OvertimeRate = new MPPRate(value, 0);
                ItemDefaults.Fill(this, value);
            }
        }

        public ArrayList ResourceAssignments { get; set; }
        public ArrayList Highlighted { get; set; }
        public Hashtable Styles { get; set; }

        /// <summary>A work resource (not a material one).</summary>
        public bool IsWork()
        {
            return Type == null || Type.ResourceType == MPPResourceTypeEnum.Work;
        }

        public void addResourceAssignment(ResourceAssignment assignment)
        {
            if (assignment == null)
                return;
            if (assignment.Resource == null)
                assignment.Resource = this;
            if (!ResourceAssignments.Contains(assignment))
                ResourceAssignments.Add(assignment);
        }

        public bool isHyperlinkHrefDangerous
        {
            get { return hrefDangerous ?? Task.IsDangerousLink(HyperlinkHref) || Task.IsDangerousLink(HyperlinkAddress); }
            set { hrefDangerous = value; }
        }

        /// <summary>The text of a resource field, dates in the given date format.</summary>
        public string GetResourceFieldText(int fieldId, int datePattern, Lang lang)
        {
            FieldInfo f = MPPFields.Find(fieldId, ClassType.Resource);
            if (f == null || fieldId == 86 || (IsNull && fieldId != 0))
                return "";
            if (lang == null && parentFile != null)
                lang = parentFile.Lang;
            object value = f.Property != null ? f.Property.GetValue(this, null) : null;
            return MPPFields.Format(f, value, datePattern, lang);
        }

        /// <summary>The outline level the active view rolls team-planner bars up to (0: none).</summary>
        public int RollupLevel
        {
            get
            {
                ViewData view = parentFile != null ? parentFile.ActiveViewData : null;
                return view != null && view.TPLayout != null ? view.TPLayout.Rollup : 0;
            }
            set { }
        }

        /// <summary>
        /// The assignments in team-planner rows: rolled up to the active view's rollup level
        /// (one bar per summary task), unscheduled ones apart, overlapping bars on separate rows.
        /// </summary>
        public Anon_Resource_RollupAssignments RollupAssignments
        {
            get
            {
                int level = RollupLevel;
                List<ResourceAssignment> scheduled = new List<ResourceAssignment>();
                ArrayList unscheduled = new ArrayList();
                Dictionary<Task, ResourceAssignment> summaries = new Dictionary<Task, ResourceAssignment>();
                foreach (object o in ResourceAssignments)
                {
                    ResourceAssignment ra = o as ResourceAssignment;
                    if (ra == null || ra.Task == null)
                        continue;
                    if (ra.IsUnscheduled)
                    {
                        unscheduled.Add(ra);
                        continue;
                    }
                    Task t = ra.Task;
                    if (level != 0)
                    {
                        while (level < t.OutlineLevel && t.OutlineLevel > 1 && t.ParentTask != null)
                            t = t.ParentTask;
                    }
                    if (t == ra.Task)
                        scheduled.Add(ra);
                    else if (!summaries.ContainsKey(t))
                    {
                        ResourceAssignment wrap = new ResourceAssignment(t, ra);
                        summaries[t] = wrap;
                        scheduled.Add(wrap);
                    }
                }
                List<ResourceAssignment> ordered = new List<ResourceAssignment>(scheduled);
                ordered.Sort((a, b) =>
                {
                    int c = a.Start.Date.CompareTo(b.Start.Date);
                    return c != 0 ? c : scheduled.IndexOf(a).CompareTo(scheduled.IndexOf(b));
                });
                List<DateTime> rowEnds = new List<DateTime>();
                foreach (ResourceAssignment ra in ordered)
                {
                    if (ra.Task.Milestone != null && ra.Task.Milestone.Bool)
                    {
                        ra.Row = 0;
                        continue;
                    }
                    int row = rowEnds.FindIndex(end => end <= ra.Start.Date);
                    if (row < 0)
                    {
                        row = rowEnds.Count;
                        rowEnds.Add(ra.Finish.Date);
                    }
                    else
                        rowEnds[row] = ra.Finish.Date;
                    ra.Row = row;
                }
                Anon_Resource_RollupAssignments result = new Anon_Resource_RollupAssignments();
                result.Scheduled = ordered;
                result.Unscheduled = unscheduled;
                result.Rows = Math.Max(1, rowEnds.Count);
                result.RowsUnscheduled = unscheduled.Count;
                return result;
            }
            set { }
        }

        /// <summary>The resource's load over time, overallocated where it exceeds its max units.</summary>
        public ResourceTPDCollection TPDList
        {
            get { return new ResourceTPDCollection(this); }
            set { }
        }

        // ---- Stored fields ----

        public MPPCost ACWP { get; set; }
        public MPPAccrueAt AccrueAt { get; set; }
        public MPPCost ActualCost { get; set; }
        public MPPDate ActualFinish { get; set; }
        public MPPCost ActualOvertimeCost { get; set; }
        public MPPWork ActualOvertimeWork { get; set; }
        public MPPDate ActualStart { get; set; }
        public MPPWork ActualWork { get; set; }
        public MPPBool Assignment { get; set; }
        public MPPDuration AssignmentDelay { get; set; }
        public MPPDate AssignmentFinish { get; set; }
        public MPPDate AssignmentStart { get; set; }
        public MPPPercent AssignmentUnits { get; set; }
        public MPPDate AvailableFrom { get; set; }
        public MPPDate AvailableTo { get; set; }
        public MPPCost BCWP { get; set; }
        public MPPCost BCWS { get; set; }
        /// <summary>The name of the base calendar of the resource's calendar, unless set.</summary>
        public string BaseCalendar
        {
            get { return baseCalendar ?? (ResourceCalendar != null ? ResourceCalendar.BaseCalendarName : null); }
            set { baseCalendar = value; }
        }

        public MPPCost BaselineCost { get; set; }
        public MPPDate BaselineFinish { get; set; }
        public MPPDate BaselineStart { get; set; }
        public MPPWork BaselineWork { get; set; }
        public MPPBookingType BookingType { get; set; }
        public MPPCost CV { get; set; }
        public MPPBool CanLevel { get; set; }
        public string Code { get; set; }
        public bool Collapsed { get; set; }
        public MPPBool Confirmed { get; set; }
        public MPPCost Cost { get; set; }
        public MPPCost Cost1 { get; set; }
        public MPPCost Cost10 { get; set; }
        public MPPCost Cost2 { get; set; }
        public MPPCost Cost3 { get; set; }
        public MPPCost Cost4 { get; set; }
        public MPPCost Cost5 { get; set; }
        public MPPCost Cost6 { get; set; }
        public MPPCost Cost7 { get; set; }
        public MPPCost Cost8 { get; set; }
        public MPPCost Cost9 { get; set; }
        public MPPCost CostPerUse { get; set; }
        public MPPCostRateTable CostRateTable { get; set; }
        public MPPDate Date1 { get; set; }
        public MPPDate Date10 { get; set; }
        public MPPDate Date2 { get; set; }
        public MPPDate Date3 { get; set; }
        public MPPDate Date4 { get; set; }
        public MPPDate Date5 { get; set; }
        public MPPDate Date6 { get; set; }
        public MPPDate Date7 { get; set; }
        public MPPDate Date8 { get; set; }
        public MPPDate Date9 { get; set; }
        public MPPDuration Duration1 { get; set; }
        public MPPDuration Duration10 { get; set; }
        public MPPDuration Duration2 { get; set; }
        public MPPDuration Duration3 { get; set; }
        public MPPDuration Duration4 { get; set; }
        public MPPDuration Duration5 { get; set; }
        public MPPDuration Duration6 { get; set; }
        public MPPDuration Duration7 { get; set; }
        public MPPDuration Duration8 { get; set; }
        public MPPDuration Duration9 { get; set; }
        public string EmailAddress { get; set; }
        public MPPBool EnterpriseBaseCalendar { get; set; }
        public MPPCost EnterpriseCost1 { get; set; }
        public MPPCost EnterpriseCost10 { get; set; }
        public MPPCost EnterpriseCost2 { get; set; }
        public MPPCost EnterpriseCost3 { get; set; }
        public MPPCost EnterpriseCost4 { get; set; }
        public MPPCost EnterpriseCost5 { get; set; }
        public MPPCost EnterpriseCost6 { get; set; }
        public MPPCost EnterpriseCost7 { get; set; }
        public MPPCost EnterpriseCost8 { get; set; }
        public MPPCost EnterpriseCost9 { get; set; }
        public MPPDate EnterpriseDate1 { get; set; }
        public MPPDate EnterpriseDate10 { get; set; }
        public MPPDate EnterpriseDate11 { get; set; }
        public MPPDate EnterpriseDate12 { get; set; }
        public MPPDate EnterpriseDate13 { get; set; }
        public MPPDate EnterpriseDate14 { get; set; }
        public MPPDate EnterpriseDate15 { get; set; }
        public MPPDate EnterpriseDate16 { get; set; }
        public MPPDate EnterpriseDate17 { get; set; }
        public MPPDate EnterpriseDate18 { get; set; }
        public MPPDate EnterpriseDate19 { get; set; }
        public MPPDate EnterpriseDate2 { get; set; }
        public MPPDate EnterpriseDate20 { get; set; }
        public MPPDate EnterpriseDate21 { get; set; }
        public MPPDate EnterpriseDate22 { get; set; }
        public MPPDate EnterpriseDate23 { get; set; }
        public MPPDate EnterpriseDate24 { get; set; }
        public MPPDate EnterpriseDate25 { get; set; }
        public MPPDate EnterpriseDate26 { get; set; }
        public MPPDate EnterpriseDate27 { get; set; }
        public MPPDate EnterpriseDate28 { get; set; }
        public MPPDate EnterpriseDate29 { get; set; }
        public MPPDate EnterpriseDate3 { get; set; }
        public MPPDate EnterpriseDate30 { get; set; }
        public MPPDate EnterpriseDate4 { get; set; }
        public MPPDate EnterpriseDate5 { get; set; }
        public MPPDate EnterpriseDate6 { get; set; }
        public MPPDate EnterpriseDate7 { get; set; }
        public MPPDate EnterpriseDate8 { get; set; }
        public MPPDate EnterpriseDate9 { get; set; }
        public MPPDuration EnterpriseDuration1 { get; set; }
        public MPPDuration EnterpriseDuration10 { get; set; }
        public MPPDuration EnterpriseDuration2 { get; set; }
        public MPPDuration EnterpriseDuration3 { get; set; }
        public MPPDuration EnterpriseDuration4 { get; set; }
        public MPPDuration EnterpriseDuration5 { get; set; }
        public MPPDuration EnterpriseDuration6 { get; set; }
        public MPPDuration EnterpriseDuration7 { get; set; }
        public MPPDuration EnterpriseDuration8 { get; set; }
        public MPPDuration EnterpriseDuration9 { get; set; }
        public MPPBool EnterpriseFlag1 { get; set; }
        public MPPBool EnterpriseFlag10 { get; set; }
        public MPPBool EnterpriseFlag11 { get; set; }
        public MPPBool EnterpriseFlag12 { get; set; }
        public MPPBool EnterpriseFlag13 { get; set; }
        public MPPBool EnterpriseFlag14 { get; set; }
        public MPPBool EnterpriseFlag15 { get; set; }
        public MPPBool EnterpriseFlag16 { get; set; }
        public MPPBool EnterpriseFlag17 { get; set; }
        public MPPBool EnterpriseFlag18 { get; set; }
        public MPPBool EnterpriseFlag19 { get; set; }
        public MPPBool EnterpriseFlag2 { get; set; }
        public MPPBool EnterpriseFlag20 { get; set; }
        public MPPBool EnterpriseFlag3 { get; set; }
        public MPPBool EnterpriseFlag4 { get; set; }
        public MPPBool EnterpriseFlag5 { get; set; }
        public MPPBool EnterpriseFlag6 { get; set; }
        public MPPBool EnterpriseFlag7 { get; set; }
        public MPPBool EnterpriseFlag8 { get; set; }
        public MPPBool EnterpriseFlag9 { get; set; }
        public MPPNumber EnterpriseNumber1 { get; set; }
        public MPPNumber EnterpriseNumber10 { get; set; }
        public MPPNumber EnterpriseNumber11 { get; set; }
        public MPPNumber EnterpriseNumber12 { get; set; }
        public MPPNumber EnterpriseNumber13 { get; set; }
        public MPPNumber EnterpriseNumber14 { get; set; }
        public MPPNumber EnterpriseNumber15 { get; set; }
        public MPPNumber EnterpriseNumber16 { get; set; }
        public MPPNumber EnterpriseNumber17 { get; set; }
        public MPPNumber EnterpriseNumber18 { get; set; }
        public MPPNumber EnterpriseNumber19 { get; set; }
        public MPPNumber EnterpriseNumber2 { get; set; }
        public MPPNumber EnterpriseNumber20 { get; set; }
        public MPPNumber EnterpriseNumber21 { get; set; }
        public MPPNumber EnterpriseNumber22 { get; set; }
        public MPPNumber EnterpriseNumber23 { get; set; }
        public MPPNumber EnterpriseNumber24 { get; set; }
        public MPPNumber EnterpriseNumber25 { get; set; }
        public MPPNumber EnterpriseNumber26 { get; set; }
        public MPPNumber EnterpriseNumber27 { get; set; }
        public MPPNumber EnterpriseNumber28 { get; set; }
        public MPPNumber EnterpriseNumber29 { get; set; }
        public MPPNumber EnterpriseNumber3 { get; set; }
        public MPPNumber EnterpriseNumber30 { get; set; }
        public MPPNumber EnterpriseNumber31 { get; set; }
        public MPPNumber EnterpriseNumber32 { get; set; }
        public MPPNumber EnterpriseNumber33 { get; set; }
        public MPPNumber EnterpriseNumber34 { get; set; }
        public MPPNumber EnterpriseNumber35 { get; set; }
        public MPPNumber EnterpriseNumber36 { get; set; }
        public MPPNumber EnterpriseNumber37 { get; set; }
        public MPPNumber EnterpriseNumber38 { get; set; }
        public MPPNumber EnterpriseNumber39 { get; set; }
        public MPPNumber EnterpriseNumber4 { get; set; }
        public MPPNumber EnterpriseNumber40 { get; set; }
        public MPPNumber EnterpriseNumber5 { get; set; }
        public MPPNumber EnterpriseNumber6 { get; set; }
        public MPPNumber EnterpriseNumber7 { get; set; }
        public MPPNumber EnterpriseNumber8 { get; set; }
        public MPPNumber EnterpriseNumber9 { get; set; }
        public MPPBool EnterpriseRequiredValues { get; set; }
        public string EnterpriseResourceOutlineCode1 { get; set; }
        public string EnterpriseResourceOutlineCode10 { get; set; }
        public string EnterpriseResourceOutlineCode11 { get; set; }
        public string EnterpriseResourceOutlineCode12 { get; set; }
        public string EnterpriseResourceOutlineCode13 { get; set; }
        public string EnterpriseResourceOutlineCode14 { get; set; }
        public string EnterpriseResourceOutlineCode15 { get; set; }
        public string EnterpriseResourceOutlineCode16 { get; set; }
        public string EnterpriseResourceOutlineCode17 { get; set; }
        public string EnterpriseResourceOutlineCode18 { get; set; }
        public string EnterpriseResourceOutlineCode19 { get; set; }
        public string EnterpriseResourceOutlineCode2 { get; set; }
        public string EnterpriseResourceOutlineCode20 { get; set; }
        public string EnterpriseResourceOutlineCode21 { get; set; }
        public string EnterpriseResourceOutlineCode22 { get; set; }
        public string EnterpriseResourceOutlineCode23 { get; set; }
        public string EnterpriseResourceOutlineCode24 { get; set; }
        public string EnterpriseResourceOutlineCode25 { get; set; }
        public string EnterpriseResourceOutlineCode26 { get; set; }
        public string EnterpriseResourceOutlineCode27 { get; set; }
        public string EnterpriseResourceOutlineCode28 { get; set; }
        public string EnterpriseResourceOutlineCode29 { get; set; }
        public string EnterpriseResourceOutlineCode3 { get; set; }
        public string EnterpriseResourceOutlineCode4 { get; set; }
        public string EnterpriseResourceOutlineCode5 { get; set; }
        public string EnterpriseResourceOutlineCode6 { get; set; }
        public string EnterpriseResourceOutlineCode7 { get; set; }
        public string EnterpriseResourceOutlineCode8 { get; set; }
        public string EnterpriseResourceOutlineCode9 { get; set; }
        public MPPBool EnterpriseTeamMember { get; set; }
        public string EnterpriseText1 { get; set; }
        public string EnterpriseText10 { get; set; }
        public string EnterpriseText11 { get; set; }
        public string EnterpriseText12 { get; set; }
        public string EnterpriseText13 { get; set; }
        public string EnterpriseText14 { get; set; }
        public string EnterpriseText15 { get; set; }
        public string EnterpriseText16 { get; set; }
        public string EnterpriseText17 { get; set; }
        public string EnterpriseText18 { get; set; }
        public string EnterpriseText19 { get; set; }
        public string EnterpriseText2 { get; set; }
        public string EnterpriseText20 { get; set; }
        public string EnterpriseText21 { get; set; }
        public string EnterpriseText22 { get; set; }
        public string EnterpriseText23 { get; set; }
        public string EnterpriseText24 { get; set; }
        public string EnterpriseText25 { get; set; }
        public string EnterpriseText26 { get; set; }
        public string EnterpriseText27 { get; set; }
        public string EnterpriseText28 { get; set; }
        public string EnterpriseText29 { get; set; }
        public string EnterpriseText3 { get; set; }
        public string EnterpriseText30 { get; set; }
        public string EnterpriseText31 { get; set; }
        public string EnterpriseText32 { get; set; }
        public string EnterpriseText33 { get; set; }
        public string EnterpriseText34 { get; set; }
        public string EnterpriseText35 { get; set; }
        public string EnterpriseText36 { get; set; }
        public string EnterpriseText37 { get; set; }
        public string EnterpriseText38 { get; set; }
        public string EnterpriseText39 { get; set; }
        public string EnterpriseText4 { get; set; }
        public string EnterpriseText40 { get; set; }
        public string EnterpriseText5 { get; set; }
        public string EnterpriseText6 { get; set; }
        public string EnterpriseText7 { get; set; }
        public string EnterpriseText8 { get; set; }
        public string EnterpriseText9 { get; set; }
        public int EnterpriseUniqueID { get; set; }
        public MPPDate Finish { get; set; }
        public MPPDate Finish1 { get; set; }
        public MPPDate Finish10 { get; set; }
        public MPPDate Finish2 { get; set; }
        public MPPDate Finish3 { get; set; }
        public MPPDate Finish4 { get; set; }
        public MPPDate Finish5 { get; set; }
        public MPPDate Finish6 { get; set; }
        public MPPDate Finish7 { get; set; }
        public MPPDate Finish8 { get; set; }
        public MPPDate Finish9 { get; set; }
        public MPPBool Flag1 { get; set; }
        public MPPBool Flag10 { get; set; }
        public MPPBool Flag11 { get; set; }
        public MPPBool Flag12 { get; set; }
        public MPPBool Flag13 { get; set; }
        public MPPBool Flag14 { get; set; }
        public MPPBool Flag15 { get; set; }
        public MPPBool Flag16 { get; set; }
        public MPPBool Flag17 { get; set; }
        public MPPBool Flag18 { get; set; }
        public MPPBool Flag19 { get; set; }
        public MPPBool Flag2 { get; set; }
        public MPPBool Flag20 { get; set; }
        public MPPBool Flag3 { get; set; }
        public MPPBool Flag4 { get; set; }
        public MPPBool Flag5 { get; set; }
        public MPPBool Flag6 { get; set; }
        public MPPBool Flag7 { get; set; }
        public MPPBool Flag8 { get; set; }
        public MPPBool Flag9 { get; set; }
        public MPPBool Generic { get; set; }
        public string Group { get; set; }
        public MPPBool GroupBySummary { get; set; }
        public Anon_Resource_GroupStyle GroupStyle { get; set; }
        public string Hyperlink { get; set; }
        public string HyperlinkAddress { get; set; }
        public string HyperlinkHref { get; set; }
        public string HyperlinkSubAddress { get; set; }
        public int ID { get; set; }
        public MPPBool Inactive { get; set; }
        public string Initials { get; set; }
        public bool IsCreatedByAGroupStyle { get; set; }
        public bool IsNull { get; set; }
        public MPPDuration LevelingDelay { get; set; }
        public MPPBool LinkedFields { get; set; }
        public string MaterialLabel { get; set; }
        public MPPPercent MaxUnits { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string NotesText { get; set; }
        public MPPNumber Number1 { get; set; }
        public MPPNumber Number10 { get; set; }
        public MPPNumber Number11 { get; set; }
        public MPPNumber Number12 { get; set; }
        public MPPNumber Number13 { get; set; }
        public MPPNumber Number14 { get; set; }
        public MPPNumber Number15 { get; set; }
        public MPPNumber Number16 { get; set; }
        public MPPNumber Number17 { get; set; }
        public MPPNumber Number18 { get; set; }
        public MPPNumber Number19 { get; set; }
        public MPPNumber Number2 { get; set; }
        public MPPNumber Number20 { get; set; }
        public MPPNumber Number3 { get; set; }
        public MPPNumber Number4 { get; set; }
        public MPPNumber Number5 { get; set; }
        public MPPNumber Number6 { get; set; }
        public MPPNumber Number7 { get; set; }
        public MPPNumber Number8 { get; set; }
        public MPPNumber Number9 { get; set; }
        public int Objects { get; set; }
        public string OutlineCode1 { get; set; }
        public string OutlineCode10 { get; set; }
        public string OutlineCode2 { get; set; }
        public string OutlineCode3 { get; set; }
        public string OutlineCode4 { get; set; }
        public string OutlineCode5 { get; set; }
        public string OutlineCode6 { get; set; }
        public string OutlineCode7 { get; set; }
        public string OutlineCode8 { get; set; }
        public string OutlineCode9 { get; set; }
        public MPPBool Overallocated { get; set; }
        public MPPCost OvertimeCost { get; set; }
        public MPPRate OvertimeRate { get; set; }
        public MPPWork OvertimeWork { get; set; }
        public MPPPercent Peak { get; set; }
        public MPPPercent PercentWorkComplete { get; set; }
        public string Phonetics { get; set; }
        public string Project { get; set; }
        public string RBS { get; set; }
        public MPPWork RegularWork { get; set; }
        public MPPCost RemainingCost { get; set; }
        public MPPCost RemainingOvertimeCost { get; set; }
        public MPPWork RemainingOvertimeWork { get; set; }
        public MPPWork RemainingWork { get; set; }
        public MPXCalendar ResourceCalendar { get; set; }
        public MPPBool ResponsePending { get; set; }
        public MPPCost SV { get; set; }
        public MPPRate StandardRate { get; set; }
        public MPPDate Start { get; set; }
        public MPPDate Start1 { get; set; }
        public MPPDate Start10 { get; set; }
        public MPPDate Start2 { get; set; }
        public MPPDate Start3 { get; set; }
        public MPPDate Start4 { get; set; }
        public MPPDate Start5 { get; set; }
        public MPPDate Start6 { get; set; }
        public MPPDate Start7 { get; set; }
        public MPPDate Start8 { get; set; }
        public MPPDate Start9 { get; set; }
        public string TaskSummaryName { get; set; }
        public MPPBool TeamStatusPending { get; set; }
        public string Text1 { get; set; }
        public string Text10 { get; set; }
        public string Text11 { get; set; }
        public string Text12 { get; set; }
        public string Text13 { get; set; }
        public string Text14 { get; set; }
        public string Text15 { get; set; }
        public string Text16 { get; set; }
        public string Text17 { get; set; }
        public string Text18 { get; set; }
        public string Text19 { get; set; }
        public string Text2 { get; set; }
        public string Text20 { get; set; }
        public string Text21 { get; set; }
        public string Text22 { get; set; }
        public string Text23 { get; set; }
        public string Text24 { get; set; }
        public string Text25 { get; set; }
        public string Text26 { get; set; }
        public string Text27 { get; set; }
        public string Text28 { get; set; }
        public string Text29 { get; set; }
        public string Text3 { get; set; }
        public string Text30 { get; set; }
        public string Text4 { get; set; }
        public string Text5 { get; set; }
        public string Text6 { get; set; }
        public string Text7 { get; set; }
        public string Text8 { get; set; }
        public string Text9 { get; set; }
        public MPPResourceType Type { get; set; }
        public int UniqueID { get; set; }
        public MPPBool UpdateNeeded { get; set; }
        public MPPCost VAC { get; set; }
        public string WindowsUserAccount { get; set; }
        public MPPWork Work { get; set; }
        public MPPWorkgroup Workgroup { get; set; }
    }

    public class ResourceAssignment
    {
        static readonly Dictionary<string, PropertyInfo> properties = new Dictionary<string, PropertyInfo>();
        Anon_ResourceAssignment_TPDList tpdList;
        MPPFile parentFile;
        MPXCalendar calendar;

        static ResourceAssignment()
        {
            foreach (PropertyInfo p in typeof(ResourceAssignment).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                properties[p.Name] = p;
        }

        /// <summary>
        /// An assignment of the task; with a source assignment, a copy of it on that task (a
        /// summary task a bar is rolled up to), its dates those of the task.
        /// </summary>
        public ResourceAssignment(Task task, ResourceAssignment source)
        {
            if (source != null)
            {
                foreach (PropertyInfo p in properties.Values)
                {
                    if (p.CanRead && p.CanWrite && p.Name != "TPDList")
                        p.SetValue(this, p.GetValue(source, null), null);
                }
                calendar = source.calendar;
                parentFile = source.parentFile;
            }
            tpdList = new Anon_ResourceAssignment_TPDList { Owner = this };
            Task = task;
            if (task != null)
            {
                if (task.ParentFile != null)
                    parentFile = task.ParentFile;
                if (source != null && task != source.Task)
                {
                    Start = task.Start;
                    Finish = task.Finish;
                }
                else if (source == null)
                {
                    Start = task.Start;
                    Finish = task.Finish;
                }
            }
            if (parentFile != null)
            {
                if (Units == null) Units = new MPPPercent(parentFile, 100);
                if (WorkContour == null) WorkContour = new MPPWorkContour(parentFile, 0);
                ItemDefaults.Fill(this, parentFile);
            }
        }

        public Task Task { get; set; }
        public Resource Resource { get; set; }

        public MPPFile ParentFile
        {
            get { return parentFile ?? (Task != null ? Task.ParentFile : null); }
            set { parentFile = value; }
        }

        /// <summary>The assignment's calendar: its own, else the resource's, else the task's (or project's).</summary>
        public MPXCalendar Calendar
        {
            get
            {
                if (calendar != null)
                    return calendar;
                if (Resource != null && Resource.ResourceCalendar != null)
                    return Resource.ResourceCalendar;
                return Task.CalendarOf(Task);
            }
            set { calendar = value; }
        }

        public int TaskUniqueId { get { return Task != null ? Task.UniqueID : -1; } set { } }
        public string TaskName { get { return Task != null ? Task.Name ?? "" : ""; } set { } }
        public string ResourceName { get { return Resource != null ? Resource.Name ?? "" : ""; } set { } }
        public int ResourceUniqueID { get { return Resource != null ? Resource.UniqueID : -65535; } set { } }

        /// <summary>The team-planner row the bar is drawn in (see Resource.RollupAssignments).</summary>
        public int Row { get; set; }

        /// <summary>No start or finish date (a manually scheduled task without dates).</summary>
        public bool IsUnscheduled
        {
            get { return Start == null || !Start.IsValid() || Finish == null || !Finish.IsValid(); }
            set { }
        }

        /// <summary>"Task name: start - finish", dates in the file's default format.</summary>
        public string TooltipText
        {
            get
            {
                string text = TaskName;
                if (!IsUnscheduled)
                {
                    int format = ParentFile != null && ParentFile.OptionsViewDate != null ? ParentFile.OptionsViewDate.Default : 0;
                    text += ": " + Start.ToString(format) + " - " + Finish.ToString(format);
                }
                return text;
            }
            set { }
        }

        public Anon_ResourceAssignment_TPDList TPDList
        {
            get { return tpdList; }
            set { if (value != null) { tpdList = value; value.Owner = this; } }
        }

        /// <summary>
        /// Whether a team-planner bar style type applies: 2 (actual work) needs actual work, 3
        /// (overallocation) is drawn apart, 4 needs an external task, 5 a task started and stopped
        /// before the status date, 6 an automatically and 7 a manually scheduled task.
        /// </summary>
        public bool CheckStyleTeamPlanner(int type)
        {
            MPPFile file = ParentFile;
            DateTime statusDate = file != null && file.ProjectHeader != null && file.ProjectHeader.DateStatus != DateTime.MinValue
                ? file.ProjectHeader.DateStatus : DateTime.Today;
            switch (type)
            {
                case 2:
                    return ActualWork != null && ActualWork.Minutes != 0;
                case 3:
                    return false;
                case 4:
                    return Task == null || Task.ExternalTask == null || Task.ExternalTask.Bool;
                case 5:
                    if (Task != null && Task.Start != null && Task.Stop != null)
                        return !(Task.Start.Date >= statusDate || (Task.Stop.Date != DateTime.MinValue && Task.Stop.Date >= statusDate));
                    return true;
                case 6:
                    return Task != null && Task.TaskMode != null && Task.TaskMode.TaskMode != MPPTaskModeEnum.kMPPTaskModeManual;
                case 7:
                    return Task == null || Task.TaskMode == null || Task.TaskMode.TaskMode == MPPTaskModeEnum.kMPPTaskModeManual;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The text of a column of a usage view for an assignment row: fieldId is a task field
        /// (type Task) or a resource field (type Resource). The name column shows the resource
        /// (under a task) or the task (under a resource); columns the assignment has no value
        /// for are empty.
        /// </summary>
        public string GetAssignmetFieldText(int fieldId, ResourceAssignment assignment, ClassType type, int datePattern, Lang lang)
        {
            ResourceAssignment ra = assignment ?? this;
            if (lang == null && ra.ParentFile != null)
                lang = ra.ParentFile.Lang;
            return MPPFields.Format(MPPFields.Find(fieldId, type), ra.GetFieldValue(fieldId, type), datePattern, lang);
        }

        /// <summary>The assignment's value for a task field (type Task) or resource field (type Resource), or null.</summary>
        internal object GetFieldValue(int fieldId, ClassType type)
        {
            FieldInfo f = MPPFields.Find(fieldId, type);
            if (f == null)
                return null;
            switch (f.Field)
            {
                case "Name":
                    return f.Class == ClassType.Resource ? TaskName : ResourceName;
                case "ResourceNames":
                    return ResourceName;
                case "AssignmentUnits":
                    return Units;
                case "AssignmentDelay":
                    return Delay;
                case "Notes":
                    return NotesText;
                case "ID":
                case "UniqueID":
                    return null;
            }
            PropertyInfo p;
            if (f.Name != null && properties.TryGetValue(f.Name, out p) && p.PropertyType == f.Property.PropertyType)
                return p.GetValue(this, null);
            return null;
        }

        // ---- Stored fields ----

        public MPPCost ActualCost { get; set; }
        public MPPDate ActualFinish { get; set; }
        public MPPDate ActualStart { get; set; }
        public MPPWork ActualWork { get; set; }
        public decimal AssignmentPeakUnits { get; set; }
        public int AssignmentUniqueID { get; set; }
        public MPPCost BaselineCost { get; set; }
        public MPPDate BaselineFinish { get; set; }
        public MPPDate BaselineStart { get; set; }
        public MPPWork BaselineWork { get; set; }
        public MPPCost Cost { get; set; }
        public MPPDate Created { get; set; }
        public MPPDuration Delay { get; set; }
        public int DrawFinish { get; set; }
        public int DrawHeight { get; set; }
        public MPPPoint DrawOffset { get; set; }
        public int DrawStart { get; set; }
        public MPPDate Finish { get; set; }
        public MPPBool LinkedFields { get; set; }
        public string Notes { get; set; }
        public string NotesText { get; set; }
        public MPPWork OvertimeWork { get; set; }
        public MPPDate Start { get; set; }
        public MPPPercent Units { get; set; }
        public MPPWork Work { get; set; }
        public MPPWorkContour WorkContour { get; set; }
        public DateTime resumeDate { get; set; }
    }

    /// <summary>
    /// The load of a resource: its assignments' periods cut where any of them starts or ends,
    /// each piece with the summed units (Rate, 1 = 100%), overallocated above the max units.
    /// </summary>
    public class ResourceTPDCollection
    {
        readonly List<TPD> periods = new List<TPD>();

        internal ResourceTPDCollection(Resource resource)
        {
            List<TPD> all = new List<TPD>();
            foreach (object o in resource.ResourceAssignments)
            {
                ResourceAssignment ra = o as ResourceAssignment;
                if (ra != null)
                    all.AddRange(ra.TPDList.Items);
            }
            SortedSet<DateTime> cuts = new SortedSet<DateTime>();
            foreach (TPD t in all)
            {
                if (t.Finish > t.Start)
                {
                    cuts.Add(t.Start);
                    cuts.Add(t.Finish);
                }
            }
            double max = resource.MaxUnits != null && resource.MaxUnits.Percent > 0 ? (double)resource.MaxUnits.Percent / 100 : 1;
            bool work = resource.IsWork();
            MPXCalendar cal = resource.ResourceCalendar ?? Task.ProjectCalendar(resource.ParentFile);
            DateTime? previous = null;
            foreach (DateTime cut in cuts)
            {
                if (previous.HasValue)
                {
                    DateTime a = previous.Value;
                    double rate = 0;
                    foreach (TPD t in all)
                    {
                        if (t.Start <= a && t.Finish >= cut)
                            rate += t.Rate;
                    }
                    if (rate > 0)
                    {
                        bool over = work && rate > max + 1e-6 && cal.WorkingMinutes(a, cut) > 0;
                        TPD last = periods.Count > 0 ? periods[periods.Count - 1] : null;
                        if (last != null && last.Finish == a && Math.Abs(last.Rate - rate) < 1e-9 && last.Overallocated == over)
                            last.Finish = cut;
                        else
                            periods.Add(new TPD(a, cut, rate, over, cal, null, resource));
                    }
                }
                previous = cut;
            }
        }

        internal List<TPD> Periods
        {
            get { return periods; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return periods.GetEnumerator();
        }

        /// <summary>Whether the resource is overallocated during working time in the interval.</summary>
        public bool GetIntervalOverallocation(DateTime start, DateTime finish)
        {
            foreach (TPD t in periods)
            {
                if (t.Overallocated && t.Calendar.WorkingMinutes(Max(t.Start, start), Min(t.Finish, finish)) > 0)
                    return true;
            }
            return false;
        }

        /// <summary>The highest units (1 = 100%) the resource works at during working time in the interval.</summary>
        public double GetIntervalPeak(DateTime start, DateTime finish)
        {
            double peak = 0;
            foreach (TPD t in periods)
            {
                if (t.Rate > peak && t.Calendar.WorkingMinutes(Max(t.Start, start), Min(t.Finish, finish)) > 0)
                    peak = t.Rate;
            }
            return peak;
        }

        internal static DateTime Max(DateTime a, DateTime b)
        {
            return a > b ? a : b;
        }

        internal static DateTime Min(DateTime a, DateTime b)
        {
            return a < b ? a : b;
        }
    }

    /// <summary>
    /// A period of time-phased work: from Start to Finish the work runs at Rate (work minutes
    /// per working minute of the calendar, i.e. units: 1 = 100%).
    /// </summary>
    public class TPD
    {
        /// <summary>
        /// A period of an assignment, as Project Server's time-phased rows give it: it ends
        /// totalMinutes and starts startMinutes working minutes after the assignment start;
        /// work minutes of work run at rate.
        /// </summary>
        public TPD(int totalMinutes, int work, int startMinutes, int unused, double rate, bool overallocated, MPXCalendar calendar, ResourceAssignment assignment, Resource resource)
        {
            Calendar = calendar ?? (assignment != null ? assignment.Calendar : Task.ProjectCalendar(resource != null ? resource.ParentFile : null));
            Assignment = assignment;
            Resource = resource;
            Rate = rate;
            Work = work;
            Overallocated = overallocated;
            DateTime origin = assignment != null && assignment.Start != null ? assignment.Start.Date : DateTime.MinValue;
            Start = Calendar.AddWorkingMinutes(origin, startMinutes, true);
            Finish = Calendar.AddWorkingMinutes(origin, totalMinutes, false);
        }

        internal TPD(DateTime start, DateTime finish, double rate, bool overallocated, MPXCalendar calendar, ResourceAssignment assignment, Resource resource)
        {
            Start = start;
            Finish = finish;
            Rate = rate;
            Overallocated = overallocated;
            Calendar = calendar;
            Assignment = assignment;
            Resource = resource;
            Work = calendar.WorkingMinutes(start, finish) * rate;
        }

        /// <summary>The assignment's work spread evenly over its working time (null without dates).</summary>
        internal static TPD Flat(ResourceAssignment ra)
        {
            if (ra.IsUnscheduled || ra.Finish.Date < ra.Start.Date)
                return null;
            MPXCalendar cal = ra.Calendar;
            double span = cal.WorkingMinutes(ra.Start.Date, ra.Finish.Date);
            double rate = ra.Units != null ? (double)ra.Units.Percent / 100 : 1;
            if (span > 0 && ra.Work != null && ra.Work.Minutes > 0)
                rate = ra.Work.Minutes / span;
            if (rate <= 0)
                return null;
            return new TPD(ra.Start.Date, ra.Finish.Date, rate, false, cal, ra, ra.Resource);
        }

        public DateTime Start { get; set; }
        public DateTime Finish { get; set; }
        public bool Overallocated { get; set; }

        internal double Rate { get; private set; }
        internal double Work { get; private set; }
        internal MPXCalendar Calendar { get; private set; }
        internal ResourceAssignment Assignment { get; private set; }
        internal Resource Resource { get; private set; }

        /// <summary>Work minutes of the period falling between start and finish.</summary>
        internal double WorkIn(DateTime start, DateTime finish)
        {
            return Calendar.WorkingMinutes(ResourceTPDCollection.Max(Start, start), ResourceTPDCollection.Min(Finish, finish)) * Rate;
        }
    }
}
