// Part of the stand-in for the maker's class library (Velvario.MPPPCL): the table of task and resource fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Velvario.MPPPCL.Mpp
{
    /// <summary>
    /// One field of the table: its id (the low 16 bits of Microsoft Project's PjField number),
    /// the class it belongs to, its field name (as in PjField, e.g. "PercentComplete"), the
    /// Task/Resource property holding it (Name; null when the field has no value of its own),
    /// the type of its value and the language key of its title (kField_Task_Name ...).
    /// </summary>
    internal sealed class FieldInfo
    {
        internal FieldInfo(int id, ClassType type, string field, PropertyInfo property, Type valueType)
        {
            Id = id;
            Class = type;
            Field = field;
            Property = property;
            Name = property != null ? property.Name : null;
            Type = valueType;
            TitleKey = (type == ClassType.Resource ? "kField_Resource_" : "kField_Task_") + field;
        }

        public int Id { get; private set; }
        public ClassType Class { get; private set; }
        public string Field { get; private set; }
        public string Name { get; private set; }
        public Type Type { get; private set; }
        public string TitleKey { get; private set; }
        internal PropertyInfo Property { get; private set; }
    }

    public class MPPFields
    {
        // "id Field [Property]": the property is the field name unless given; "-" means none.
        static readonly string[] TaskEntries = {
            "0 Work", "1 BaselineWork", "2 ActualWork", "3 WorkVariance", "4 RemainingWork", "5 Cost",
            "6 BaselineCost", "7 ActualCost", "8 FixedCost", "9 CostVariance", "10 RemainingCost", "11 BCWP",
            "12 BCWS", "13 SV", "14 Name", "15 Notes NotesText", "16 WBS", "17 ConstraintType", "18 ConstraintDate",
            "19 Critical", "20 LevelingDelay", "21 FreeSlack", "22 TotalSlack", "23 ID", "24 Milestone",
            "25 Priority", "26 Subproject SubprojectFile", "27 BaselineDuration", "28 ActualDuration", "29 Duration",
            "30 DurationVariance", "31 RemainingDuration", "32 PercentComplete", "33 PercentWorkComplete",
            "35 Start", "36 Finish", "37 EarlyStart", "38 EarlyFinish", "39 LateStart", "40 LateFinish",
            "41 ActualStart", "42 ActualFinish", "43 BaselineStart", "44 BaselineFinish", "45 StartVariance",
            "46 FinishVariance", "47 Predecessors", "48 Successors", "49 ResourceNames", "50 ResourceInitials",
            "51 Text1", "52 Start1", "53 Finish1", "54 Text2", "55 Start2", "56 Finish2", "57 Text3", "58 Start3",
            "59 Finish3", "60 Text4", "61 Start4", "62 Finish4", "63 Text5", "64 Start5", "65 Finish5", "66 Text6",
            "67 Text7", "68 Text8", "69 Text9", "70 Text10", "71 Marked", "72 Flag1", "73 Flag2", "74 Flag3",
            "75 Flag4", "76 Flag5", "77 Flag6", "78 Flag7", "79 Flag8", "80 Flag9", "81 Flag10", "82 Rollup",
            "83 CV", "84 Project", "85 OutlineLevel", "86 UniqueID", "87 Number1", "88 Number2", "89 Number3",
            "90 Number4", "91 Number5", "92 Summary", "93 Created", "95 UniquePredecessors Predecessors",
            "96 UniqueSuccessors Successors", "97 Objects", "98 LinkedFields", "99 Resume", "100 Stop",
            "102 OutlineNumber", "103 Duration1", "104 Duration2", "105 Duration3", "106 Cost1", "107 Cost2",
            "108 Cost3", "109 HideBar", "110 Confirmed", "111 UpdateNeeded", "112 Contact", "113 ResourceGroup",
            "120 ACWP", "128 Type", "129 Recurring", "132 EffortDriven", "135 ParentTask", "163 OvertimeWork",
            "164 ActualOvertimeWork", "165 RemainingOvertimeWork", "166 RegularWork", "168 OvertimeCost",
            "169 ActualOvertimeCost", "170 RemainingOvertimeCost", "200 FixedCostAccrual", "205 Indicators -",
            "217 Hyperlink", "218 HyperlinkAddress", "219 HyperlinkSubAddress", "220 HyperlinkHref",
            "225 Overallocated", "232 ExternalTask", "246 SubprojectReadOnly SubprojectReadonly",
            "250 ResponsePending", "251 TeamStatusPending", "252 LevelingCanSplit", "253 LevelAssignments",
            "258 Cost4", "259 Cost5", "260 Cost6", "261 Cost7", "262 Cost8", "263 Cost9", "264 Cost10", "265 Date1",
            "266 Date2", "267 Date3", "268 Date4", "269 Date5", "270 Date6", "271 Date7", "272 Date8", "273 Date9",
            "274 Date10", "275 Duration4", "276 Duration5", "277 Duration6", "278 Duration7", "279 Duration8",
            "280 Duration9", "281 Duration10", "282 Start6", "283 Finish6", "284 Start7", "285 Finish7",
            "286 Start8", "287 Finish8", "288 Start9", "289 Finish9", "290 Start10", "291 Finish10", "292 Flag11",
            "293 Flag12", "294 Flag13", "295 Flag14", "296 Flag15", "297 Flag16", "298 Flag17", "299 Flag18",
            "300 Flag19", "301 Flag20", "302 Number6", "303 Number7", "304 Number8", "305 Number9", "306 Number10",
            "307 Number11", "308 Number12", "309 Number13", "310 Number14", "311 Number15", "312 Number16",
            "313 Number17", "314 Number18", "315 Number19", "316 Number20", "317 Text11", "318 Text12", "319 Text13",
            "320 Text14", "321 Text15", "322 Text16", "323 Text17", "324 Text18", "325 Text19", "326 Text20",
            "327 Text21", "328 Text22", "329 Text23", "330 Text24", "331 Text25", "332 Text26", "333 Text27",
            "334 Text28", "335 Text29", "336 Text30", "366 AssignmentDelay -", "367 AssignmentUnits -",
            "369 PreleveledStart", "370 PreleveledFinish", "396 Estimated", "399 IgnoreResourceCalendar",
            "402 Calendar TaskCalendar", "416 OutlineCode1", "418 OutlineCode2", "420 OutlineCode3",
            "422 OutlineCode4", "424 OutlineCode5", "426 OutlineCode6", "428 OutlineCode7", "430 OutlineCode8",
            "432 OutlineCode9", "434 OutlineCode10", "437 Deadline", "438 StartSlack", "439 FinishSlack", "441 VAC",
            "446 GroupBySummary", "449 WBSPredecessors Predecessors", "450 WBSSuccessors Successors",
            "482 Baseline1Start", "483 Baseline1Finish", "484 Baseline1Cost", "485 Baseline1Work",
            "487 Baseline1Duration", "493 Baseline2Start", "494 Baseline2Finish", "495 Baseline2Cost",
            "496 Baseline2Work", "498 Baseline2Duration", "504 Baseline3Start", "505 Baseline3Finish",
            "506 Baseline3Cost", "507 Baseline3Work", "509 Baseline3Duration", "515 Baseline4Start",
            "516 Baseline4Finish", "517 Baseline4Cost", "518 Baseline4Work", "520 Baseline4Duration",
            "526 Baseline5Start", "527 Baseline5Finish", "528 Baseline5Cost", "529 Baseline5Work",
            "531 Baseline5Duration", "544 Baseline6Start", "545 Baseline6Finish", "546 Baseline6Cost",
            "547 Baseline6Work", "549 Baseline6Duration", "555 Baseline7Start", "556 Baseline7Finish",
            "557 Baseline7Cost", "558 Baseline7Work", "560 Baseline7Duration", "566 Baseline8Start",
            "567 Baseline8Finish", "568 Baseline8Cost", "569 Baseline8Work", "571 Baseline8Duration",
            "577 Baseline9Start", "578 Baseline9Finish", "579 Baseline9Cost", "580 Baseline9Work",
            "582 Baseline9Duration", "588 Baseline10Start", "589 Baseline10Finish", "590 Baseline10Cost",
            "591 Baseline10Work", "593 Baseline10Duration", "537 CPI", "538 SPI", "539 CVPercent", "540 SVPercent",
            "541 EAC", "543 Status", "1119 PhysicalPercentComplete", "1121 StatusIndicator Status",
            "1122 EarnedValueMethod", "1139 ActualWorkProtected", "1140 ActualOvertimeWorkProtected",
            "1280 TaskMode"
        };

        static readonly string[] ResourceEntries = {
            "0 ID", "1 Name", "2 Initials", "3 Group", "4 MaxUnits", "5 BaseCalendar", "6 StandardRate",
            "7 OvertimeRate", "8 Text1", "9 Text2", "10 Code", "11 ActualCost", "12 Cost", "13 Work",
            "14 ActualWork", "15 BaselineWork", "16 OvertimeWork", "17 BaselineCost", "18 CostPerUse", "19 AccrueAt",
            "20 Notes NotesText", "21 RemainingCost", "22 RemainingWork", "25 Overallocated", "26 PeakUnits Peak",
            "27 UniqueID", "29 PercentWorkComplete", "30 Text3", "31 Text4", "32 Text5", "33 Objects",
            "34 LinkedFields", "35 EmailAddress", "38 RegularWork", "39 ActualOvertimeWork",
            "40 RemainingOvertimeWork", "47 OvertimeCost", "48 ActualOvertimeCost", "49 RemainingOvertimeCost",
            "51 BCWS", "52 BCWP", "53 ACWP", "54 SV", "57 AvailableFrom", "58 AvailableTo", "86 Indicators -",
            "97 Text6", "98 Text7", "99 Text8", "100 Text9", "101 Text10", "102 Start1", "103 Start2", "104 Start3",
            "105 Start4", "106 Start5", "107 Finish1", "108 Finish2", "109 Finish3", "110 Finish4", "111 Finish5",
            "112 Number1", "113 Number2", "114 Number3", "115 Number4", "116 Number5", "117 Duration1",
            "118 Duration2", "119 Duration3", "123 Cost1", "124 Cost2", "125 Cost3", "126 Flag10", "127 Flag1",
            "128 Flag2", "129 Flag3", "130 Flag4", "131 Flag5", "132 Flag6", "133 Flag7", "134 Flag8", "135 Flag9",
            "138 Hyperlink", "139 HyperlinkAddress", "140 HyperlinkSubAddress", "141 HyperlinkHref",
            "144 IsAssignment Assignment", "159 TaskSummaryName", "163 CanLevel", "166 Cost4", "167 Cost5",
            "168 Cost6", "169 Cost7", "170 Cost8", "171 Cost9", "172 Cost10", "173 Date1", "174 Date2", "175 Date3",
            "176 Date4", "177 Date5", "178 Date6", "179 Date7", "180 Date8", "181 Date9", "182 Date10",
            "183 Duration4", "184 Duration5", "185 Duration6", "186 Duration7", "187 Duration8", "188 Duration9",
            "189 Duration10", "190 Finish6", "191 Finish7", "192 Finish8", "193 Finish9", "194 Finish10",
            "195 Flag11", "196 Flag12", "197 Flag13", "198 Flag14", "199 Flag15", "200 Flag16", "201 Flag17",
            "202 Flag18", "203 Flag19", "204 Flag20", "205 Number6", "206 Number7", "207 Number8", "208 Number9",
            "209 Number10", "210 Number11", "211 Number12", "212 Number13", "213 Number14", "214 Number15",
            "215 Number16", "216 Number17", "217 Number18", "218 Number19", "219 Number20", "220 Start6",
            "221 Start7", "222 Start8", "223 Start9", "224 Start10", "225 Text11", "226 Text12", "227 Text13",
            "228 Text14", "229 Text15", "230 Text16", "231 Text17", "232 Text18", "233 Text19", "234 Text20",
            "235 Text21", "236 Text22", "237 Text23", "238 Text24", "239 Text25", "240 Text26", "241 Text27",
            "242 Text28", "243 Text29", "244 Text30", "252 Phonetics", "257 AssignmentDelay", "258 AssignmentUnits",
            "259 BaselineStart", "260 BaselineFinish", "261 Confirmed", "262 Finish", "263 LevelingDelay",
            "264 ResponsePending", "265 Start", "266 TeamStatusPending", "267 UpdateNeeded", "268 CV",
            "269 CostRateTable", "272 Workgroup", "273 Project", "278 OutlineCode1", "280 OutlineCode2",
            "282 OutlineCode3", "284 OutlineCode4", "286 OutlineCode5", "288 OutlineCode6", "290 OutlineCode7",
            "292 OutlineCode8", "294 OutlineCode9", "296 OutlineCode10", "299 MaterialLabel", "300 Type", "301 VAC",
            "306 GroupBySummary", "311 WindowsUserAccount", "443 EnterpriseUniqueID", "446 EnterpriseCost1",
            "447 EnterpriseCost2", "448 EnterpriseCost3", "449 EnterpriseCost4", "450 EnterpriseCost5",
            "451 EnterpriseCost6", "452 EnterpriseCost7", "453 EnterpriseCost8", "454 EnterpriseCost9",
            "455 EnterpriseCost10", "456 EnterpriseDate1", "457 EnterpriseDate2", "458 EnterpriseDate3",
            "459 EnterpriseDate4", "460 EnterpriseDate5", "461 EnterpriseDate6", "462 EnterpriseDate7",
            "463 EnterpriseDate8", "464 EnterpriseDate9", "465 EnterpriseDate10", "466 EnterpriseDate11",
            "467 EnterpriseDate12", "468 EnterpriseDate13", "469 EnterpriseDate14", "470 EnterpriseDate15",
            "471 EnterpriseDate16", "472 EnterpriseDate17", "473 EnterpriseDate18", "474 EnterpriseDate19",
            "475 EnterpriseDate20", "476 EnterpriseDate21", "477 EnterpriseDate22", "478 EnterpriseDate23",
            "479 EnterpriseDate24", "480 EnterpriseDate25", "481 EnterpriseDate26", "482 EnterpriseDate27",
            "483 EnterpriseDate28", "484 EnterpriseDate29", "485 EnterpriseDate30", "486 EnterpriseDuration1",
            "487 EnterpriseDuration2", "488 EnterpriseDuration3", "489 EnterpriseDuration4",
            "490 EnterpriseDuration5", "491 EnterpriseDuration6", "492 EnterpriseDuration7",
            "493 EnterpriseDuration8", "494 EnterpriseDuration9", "495 EnterpriseDuration10", "506 EnterpriseFlag1",
            "507 EnterpriseFlag2", "508 EnterpriseFlag3", "509 EnterpriseFlag4", "510 EnterpriseFlag5",
            "511 EnterpriseFlag6", "512 EnterpriseFlag7", "513 EnterpriseFlag8", "514 EnterpriseFlag9",
            "515 EnterpriseFlag10", "516 EnterpriseFlag11", "517 EnterpriseFlag12", "518 EnterpriseFlag13",
            "519 EnterpriseFlag14", "520 EnterpriseFlag15", "521 EnterpriseFlag16", "522 EnterpriseFlag17",
            "523 EnterpriseFlag18", "524 EnterpriseFlag19", "525 EnterpriseFlag20", "546 EnterpriseNumber1",
            "547 EnterpriseNumber2", "548 EnterpriseNumber3", "549 EnterpriseNumber4", "550 EnterpriseNumber5",
            "551 EnterpriseNumber6", "552 EnterpriseNumber7", "553 EnterpriseNumber8", "554 EnterpriseNumber9",
            "555 EnterpriseNumber10", "556 EnterpriseNumber11", "557 EnterpriseNumber12", "558 EnterpriseNumber13",
            "559 EnterpriseNumber14", "560 EnterpriseNumber15", "561 EnterpriseNumber16", "562 EnterpriseNumber17",
            "563 EnterpriseNumber18", "564 EnterpriseNumber19", "565 EnterpriseNumber20", "566 EnterpriseNumber21",
            "567 EnterpriseNumber22", "568 EnterpriseNumber23", "569 EnterpriseNumber24", "570 EnterpriseNumber25",
            "571 EnterpriseNumber26", "572 EnterpriseNumber27", "573 EnterpriseNumber28", "574 EnterpriseNumber29",
            "575 EnterpriseNumber30", "576 EnterpriseNumber31", "577 EnterpriseNumber32", "578 EnterpriseNumber33",
            "579 EnterpriseNumber34", "580 EnterpriseNumber35", "581 EnterpriseNumber36", "582 EnterpriseNumber37",
            "583 EnterpriseNumber38", "584 EnterpriseNumber39", "585 EnterpriseNumber40",
            "586 EnterpriseOutlineCode1 EnterpriseResourceOutlineCode1",
            "588 EnterpriseOutlineCode2 EnterpriseResourceOutlineCode2",
            "590 EnterpriseOutlineCode3 EnterpriseResourceOutlineCode3",
            "592 EnterpriseOutlineCode4 EnterpriseResourceOutlineCode4",
            "594 EnterpriseOutlineCode5 EnterpriseResourceOutlineCode5",
            "596 EnterpriseOutlineCode6 EnterpriseResourceOutlineCode6",
            "598 EnterpriseOutlineCode7 EnterpriseResourceOutlineCode7",
            "600 EnterpriseOutlineCode8 EnterpriseResourceOutlineCode8",
            "602 EnterpriseOutlineCode9 EnterpriseResourceOutlineCode9",
            "604 EnterpriseOutlineCode10 EnterpriseResourceOutlineCode10",
            "606 EnterpriseOutlineCode11 EnterpriseResourceOutlineCode11",
            "608 EnterpriseOutlineCode12 EnterpriseResourceOutlineCode12",
            "610 EnterpriseOutlineCode13 EnterpriseResourceOutlineCode13",
            "612 EnterpriseOutlineCode14 EnterpriseResourceOutlineCode14",
            "614 EnterpriseOutlineCode15 EnterpriseResourceOutlineCode15",
            "616 EnterpriseOutlineCode16 EnterpriseResourceOutlineCode16",
            "618 EnterpriseOutlineCode17 EnterpriseResourceOutlineCode17",
            "620 EnterpriseOutlineCode18 EnterpriseResourceOutlineCode18",
            "622 EnterpriseOutlineCode19 EnterpriseResourceOutlineCode19",
            "624 EnterpriseOutlineCode20 EnterpriseResourceOutlineCode20",
            "626 EnterpriseOutlineCode21 EnterpriseResourceOutlineCode21",
            "628 EnterpriseOutlineCode22 EnterpriseResourceOutlineCode22",
            "630 EnterpriseOutlineCode23 EnterpriseResourceOutlineCode23",
            "632 EnterpriseOutlineCode24 EnterpriseResourceOutlineCode24",
            "634 EnterpriseOutlineCode25 EnterpriseResourceOutlineCode25",
            "636 EnterpriseOutlineCode26 EnterpriseResourceOutlineCode26",
            "638 EnterpriseOutlineCode27 EnterpriseResourceOutlineCode27",
            "640 EnterpriseOutlineCode28 EnterpriseResourceOutlineCode28",
            "642 EnterpriseOutlineCode29 EnterpriseResourceOutlineCode29", "644 EnterpriseRBS RBS",
            "646 EnterpriseText1", "647 EnterpriseText2", "648 EnterpriseText3", "649 EnterpriseText4",
            "650 EnterpriseText5", "651 EnterpriseText6", "652 EnterpriseText7", "653 EnterpriseText8",
            "654 EnterpriseText9", "655 EnterpriseText10", "656 EnterpriseText11", "657 EnterpriseText12",
            "658 EnterpriseText13", "659 EnterpriseText14", "660 EnterpriseText15", "661 EnterpriseText16",
            "662 EnterpriseText17", "663 EnterpriseText18", "664 EnterpriseText19", "665 EnterpriseText20",
            "666 EnterpriseText21", "667 EnterpriseText22", "668 EnterpriseText23", "669 EnterpriseText24",
            "670 EnterpriseText25", "671 EnterpriseText26", "672 EnterpriseText27", "673 EnterpriseText28",
            "674 EnterpriseText29", "675 EnterpriseText30", "676 EnterpriseText31", "677 EnterpriseText32",
            "678 EnterpriseText33", "679 EnterpriseText34", "680 EnterpriseText35", "681 EnterpriseText36",
            "682 EnterpriseText37", "683 EnterpriseText38", "684 EnterpriseText39", "685 EnterpriseText40",
            "686 EnterpriseGeneric Generic", "687 EnterpriseBaseCalendar", "688 EnterpriseRequiredValues",
            "695 EnterpriseTeamMember", "696 EnterpriseInactive Inactive", "699 BookingType"
        };

        // Fields whose filter offers the texts found in the file.
        static readonly int[] TaskTextLists = { 49, 50, 113 };
        static readonly int[] ResourceTextLists = { 3 };

        static readonly List<FieldInfo> taskFields = Build(TaskEntries, typeof(Task), ClassType.Task, TaskTextLists);
        static readonly List<FieldInfo> resourceFields = Build(ResourceEntries, typeof(Resource), ClassType.Resource, ResourceTextLists);
        static readonly Dictionary<int, FieldInfo> taskById = Index(taskFields);
        static readonly Dictionary<int, FieldInfo> resourceById = Index(resourceFields);

        static List<FieldInfo> Build(string[] entries, Type owner, ClassType type, int[] textLists)
        {
            List<FieldInfo> list = new List<FieldInfo>(entries.Length);
            foreach (string entry in entries)
            {
                string[] parts = entry.Split(' ');
                int id = int.Parse(parts[0], CultureInfo.InvariantCulture);
                string property = parts.Length > 2 ? parts[2] : parts[1];
                PropertyInfo info = property == "-" ? null : owner.GetProperty(property);
                Type valueType;
                if (Array.IndexOf(textLists, id) >= 0)
                    valueType = typeof(MPPTextList);
                else if (info == null || info.PropertyType == typeof(MPPRelationList) || info.PropertyType == typeof(Task)
                    || info.PropertyType == typeof(MPXCalendar) || info.PropertyType == typeof(Anon_TaskResourceList))
                    valueType = typeof(string);
                else
                    valueType = info.PropertyType;
                list.Add(new FieldInfo(id, type, parts[1], info, valueType));
            }
            return list;
        }

        static Dictionary<int, FieldInfo> Index(List<FieldInfo> fields)
        {
            Dictionary<int, FieldInfo> index = new Dictionary<int, FieldInfo>();
            foreach (FieldInfo f in fields)
                index[f.Id] = f;
            return index;
        }

        static bool IsResource(ClassType type)
        {
            return type == ClassType.Resource || type == ClassType.TypeResource;
        }

        /// <summary>The field with the id among the task fields (Task, TypeTask, Tasks, Standard) or the resource fields.</summary>
        internal static FieldInfo Find(int id, ClassType type)
        {
            FieldInfo f;
            (IsResource(type) ? resourceById : taskById).TryGetValue(id & 0xFFFF, out f);
            return f;
        }

        /// <summary>The field of that name (field or property name, case ignored), or null.</summary>
        internal static FieldInfo Find(string name, ClassType type)
        {
            foreach (FieldInfo f in All(type))
            {
                if (string.Equals(f.Field, name, StringComparison.OrdinalIgnoreCase) || string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                    return f;
            }
            return null;
        }

        internal static IEnumerable<FieldInfo> All(ClassType type)
        {
            return IsResource(type) ? resourceFields : taskFields;
        }

        /// <summary>The value of a field of a task, resource or (task field ids) assignment: the property's value, or null.</summary>
        internal static object GetValue(int id, object item)
        {
            if (item is ResourceAssignment)
                return ((ResourceAssignment)item).GetFieldValue(id, ClassType.Task);
            FieldInfo f = Find(id, item is Resource ? ClassType.Resource : ClassType.Task);
            if (f == null || f.Property == null || item == null || !f.Property.DeclaringType.IsInstanceOfType(item))
                return null;
            return f.Property.GetValue(item, null);
        }

        /// <summary>The text of a field of a task or resource, as a table cell shows it.</summary>
        internal static string GetText(int id, object item, int datePattern, Lang lang)
        {
            Task task = item as Task;
            if (task != null)
                return task.GetTaskFieldText(id, datePattern, lang);
            Resource resource = item as Resource;
            if (resource != null)
                return resource.GetResourceFieldText(id, datePattern, lang);
            ResourceAssignment assignment = item as ResourceAssignment;
            if (assignment != null)
                return assignment.GetAssignmetFieldText(id, assignment, ClassType.Task, datePattern, lang);
            return "";
        }

        /// <summary>The type of a field's value (e.g. typeof(MPPDate), typeof(string)); typeof(object) for an unknown field.</summary>
        public static Type GetType(int fieldId, ClassType type)
        {
            FieldInfo f = Find(fieldId, type);
            return f != null ? f.Type : typeof(object);
        }

        public static void SetResourcePropertyValue(int fieldId, Resource resource, object value)
        {
            SetValue(Find(fieldId, ClassType.Resource), resource, value);
        }

        public static void SetTaskPropertyValue(int fieldId, Task task, object value)
        {
            SetValue(Find(fieldId, ClassType.Task), task, value);
        }

        /// <summary>Stores the value when its type fits the property (any value into a text property as its text).</summary>
        static void SetValue(FieldInfo f, object item, object value)
        {
            if (f == null || f.Property == null || !f.Property.CanWrite || item == null)
                return;
            Type type = f.Property.PropertyType;
            if (value == null || type.IsInstanceOfType(value))
            {
                if (value != null || !type.IsValueType)
                    f.Property.SetValue(item, value, null);
            }
            else if (type == typeof(string))
            {
                f.Property.SetValue(item, value.ToString(), null);
            }
            else if (type == typeof(int) && value is IConvertible)
            {
                f.Property.SetValue(item, Convert.ToInt32(value, CultureInfo.InvariantCulture), null);
            }
        }

        /// <summary>
        /// The text of a value: dates in the given date format, durations, work and rates in the
        /// language's units, value classes through their own text, lists as Microsoft Project
        /// writes them.
        /// </summary>
        internal static string Format(FieldInfo f, object value, int datePattern, Lang lang)
        {
            if (value == null)
                return "";
            string s = value as string;
            if (s != null)
                return s;
            if (value is MPPDate)
                return ((MPPDate)value).ToString(datePattern);
            if (value is MPPDuration)
                return ((MPPDuration)value).ToString(lang);
            if (value is MPPWork)
                return ((MPPWork)value).ToString(lang);
            if (value is MPPRate)
                return ((MPPRate)value).ToString(lang);
            if (value is MPPAccrueType)
                return ((MPPAccrueType)value).ToString(lang);
            if (value is Anon_TaskResourceList)
                return (string)(Anon_TaskResourceList)value;
            if (value is Task)
                return ((Task)value).Name ?? "";
            if (value is MPXCalendar)
                return ((MPXCalendar)value).Name ?? "";
            if (value is MPPRelationList)
                return Relations((MPPRelationList)value, f == null ? 47 : f.Id, lang);
            if (value is int)
                return ((int)value).ToString(CultureInfo.CurrentCulture);
            return value.ToString();
        }

        /// <summary>
        /// A link list as Microsoft Project writes it: "2,5SS+1 day". Tasks are named by ID, by
        /// unique ID for the Unique ID Predecessors/Successors fields (95, 96), by WBS for the WBS
        /// Predecessors/Successors fields (449, 450).
        /// </summary>
        internal static string Relations(MPPRelationList list, int fieldId, Lang lang)
        {
            StringBuilder sb = new StringBuilder();
            foreach (MPPRelation rel in list)
            {
                if (rel == null || rel.RelTask == null)
                    continue;
                if (sb.Length > 0)
                    sb.Append(',');
                Task t = rel.RelTask;
                if (fieldId == 95 || fieldId == 96)
                    sb.Append(t.UniqueID.ToString(CultureInfo.InvariantCulture));
                else if (fieldId == 449 || fieldId == 450)
                    sb.Append(t.WBS ?? "");
                else
                    sb.Append(t.ID.ToString(CultureInfo.InvariantCulture));
                bool lag = rel.Duration != null && rel.Duration.Duration != 0;
                if (rel.Type != RelationEnum.FS || lag)
                    sb.Append(rel.Type.ToString());
                if (lag)
                {
                    if (rel.Duration.Duration > 0)
                        sb.Append('+');
                    sb.Append(rel.Duration.ToString(lang));
                }
            }
            return sb.ToString();
        }
    }
}
