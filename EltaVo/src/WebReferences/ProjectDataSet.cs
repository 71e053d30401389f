// Stand-in for the typed ProjectDataSet of the Project Server 2007 PSI web reference (EltaVo.PSIProject):
// only the tables, rows and columns MPPCentral reads. The service sends it as
// <ProjectDataSet xmlns="...ProjectDataSet/"><Table><COLUMN>value</COLUMN>...</Table>...</ProjectDataSet>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EltaVo.PSIProject
{
    /// <summary>
    /// Re-implementing IXmlSerializable means XmlSerializer calls the ReadXml and WriteXml below,
    /// which move rows as flat elements in XmlNamespace, not in DataSet's own schema-based format.
    /// The constructor builds the seven tables, and the typed properties return them. Each row
    /// element's name picks its table, and each cell element's name picks its column.
    /// </summary>
    public class ProjectDataSet : DataSet, IXmlSerializable
    {
        /// <summary>
        /// This is the namespace of the dataset, of every table and of each element WriteXml
        /// writes. ReadXml uses it only to find a ProjectDataSet child, and matches tables and
        /// columns by local name alone.
        /// </summary>
        public const string XmlNamespace = "http://schemas.microsoft.com/office/project/server/webservices/ProjectDataSet/";

        /// <summary>
        /// Column lists are NAME:Type entries separated by spaces, parsed by the PsiTable
        /// constructor. It prefixes each type with "System.", so every type must be a System type
        /// name such as Int32. The first entry, here PROJ_UID, is the key of tables built with
        /// firstColumnIsKey.
        /// </summary>
        private const string ProjectColumns =
            "PROJ_UID:Guid PROJ_NAME:String PROJ_TYPE:Int32 PROJ_CHECKEDOUT:Boolean PROJ_CHECKOUTBY_NAME:String " +
            "PROJ_LAST_SAVED:DateTime PROJ_SESSION_DESCRIPTION:String PROJ_PROP_TITLE:String CAL_NAME:String " +
            "CREATED_DATE:DateTime PROJ_INFO_STATUS_DATE:DateTime PROJ_OPT_WEEK_START_DAY:Int32 PROJ_OPT_FY_START_MONTH:Int32 " +
            "PROJ_OPT_DEF_START_TIME:DateTime PROJ_OPT_DEF_FINISH_TIME:DateTime PROJ_OPT_DUR_ENTRY_FMT:Int32 " +
            "PROJ_OPT_MINUTES_PER_DAY:Int32 PROJ_OPT_MINUTES_PER_WEEK:Int32 PROJ_OPT_DEF_OVT_RATE:Decimal " +
            "PROJ_OPT_DEF_STD_RATE:Decimal PROJ_OPT_WORK_ENTRY_FMT:Int32 PROJ_OPT_SPLIT_IN_PROGRESS:Boolean " +
            "PROJ_OPT_TASK_UPDATES_RES:Boolean PROJ_OPT_CURRENCY_DIGITS:Int32 PROJ_OPT_CURRENCY_SYMBOL:String " +
            "PROJ_OPT_CURRENCY_POSITION:Int32";

        /// <summary>
        /// RES_UID comes first, so it becomes the ProjectResource key, and every resource row must
        /// carry a distinct, non-null RES_UID.
        /// </summary>
        private const string ResourceColumns =
            "RES_UID:Guid RES_ID:Int32 RES_NAME:String RES_TYPE:Int32 RES_INITIALS:String RES_CODE:String RES_GROUP:String " +
            "RES_PHONETICS:String RES_MATERIAL_LABEL:String RES_NOTES:String RES_HYPERLINK_FRIENDLY_NAME:String " +
            "RES_HYPERLINK_ADDRESS:String RES_HYPERLINK_SUB_ADDRESS:String ResourceIsGeneric:Boolean RES_CAN_LEVEL:Boolean " +
            "RES_HAS_LINKED_FIELDS:Boolean RES_IS_OVERALLOCATED:Boolean RES_ACCRUE_AT:Int32 RES_BOOKING_TYPE:Int32 " +
            "RES_MAX_UNITS:Decimal RES_PEAK:Decimal RES_PCT_WORK_COMPLETE:Int32 RES_STD_RATE:Decimal RES_STD_RATE_FMT:Int32 " +
            "RES_OVT_RATE:Decimal RES_COST_PER_USE:Double RES_COST:Double RES_ACT_COST:Double RES_ACT_OVT_COST:Double " +
            "RES_OVT_COST:Double RES_REM_COST:Double RES_REM_OVT_COST:Double RB_BASE_COST:Double RES_ACWP:Double " +
            "RES_BCWP:Double RES_BCWS:Double RES_CV:Double RES_SV:Double RES_VAC:Double RES_WORK:Double RES_REG_WORK:Double " +
            "RES_OVT_WORK:Double RES_ACT_WORK:Double RES_ACT_OVT_WORK:Double RES_REM_WORK:Double RES_REM_OVT_WORK:Double " +
            "RB_BASE_WORK:Double RES_AVAIL_FROM:DateTime RES_AVAIL_TO:DateTime RES_ASSN_START:DateTime RES_ASSN_FINISH:DateTime";

        /// <summary>
        /// TASK_UID comes first and becomes the Task key. If a response holds two Task rows with
        /// the same TASK_UID, ReadXml throws a ConstraintException when it adds the second one.
        /// </summary>
        private const string TaskColumns =
            "TASK_UID:Guid TASK_ID:Int32 TASK_NAME:String TASK_WBS:String TASK_OUTLINE_NUM:String TASK_OUTLINE_LEVEL:Int32 " +
            "TASK_NOTES:String TASK_CONTACT:String TASK_PRIORITY:Int32 TASK_TYPE:Int32 TASK_IS_NULL:Boolean " +
            "TASK_IS_SUMMARY:Boolean TASK_IS_MILESTONE:Boolean TASK_IS_CRITICAL:Boolean TASK_IS_MARKED:Boolean " +
            "TASK_IS_RECURRING:Boolean TASK_IS_ROLLED_UP:Boolean TASK_IS_EFFORT_DRIVEN:Boolean TASK_IS_EXTERNAL:Boolean " +
            "TASK_IS_OVERALLOCATED:Boolean TASK_IS_SUBPROJ:Boolean TASK_IS_READONLY_SUBPROJ:Boolean TASK_EXT_PROJ_UID:Guid " +
            "TASK_IGNORES_RES_CAL:Boolean TASK_HAS_LINKED_FIELDS:Boolean TASK_LEVELING_ADJUSTS_ASSN:Boolean " +
            "TASK_LEVELING_CAN_SPLIT:Boolean TASK_LEVELING_DELAY:Int32 TASK_LEVELING_DELAY_FMT:Int32 TASK_DUR_IS_EST:Boolean " +
            "TASK_DUR:Int32 TASK_DUR_FMT:Int32 TASK_ACT_DUR:Int32 TASK_REM_DUR:Int32 TASK_FREE_SLACK:Int32 " +
            "TASK_TOTAL_SLACK:Int32 TASK_START_SLACK:Int32 TASK_FINISH_SLACK:Int32 TB_DUR:Int32 TB_DUR_FMT:Int32 " +
            "TASK_START_DATE:DateTime TASK_FINISH_DATE:DateTime TASK_ACT_START:DateTime TASK_ACT_FINISH:DateTime " +
            "TASK_EARLY_START:DateTime TASK_EARLY_FINISH:DateTime TASK_LATE_START:DateTime TASK_LATE_FINISH:DateTime " +
            "TASK_CONSTRAINT_DATE:DateTime TASK_DEADLINE:DateTime TASK_STOP_DATE:DateTime TASK_RESUME_DATE:DateTime " +
            "TASK_PRELEVELED_START:DateTime TASK_PRELEVELED_FINISH:DateTime TB_START:DateTime TB_FINISH:DateTime " +
            "CREATED_DATE:DateTime TASK_CONSTRAINT_TYPE:Int32 TASK_EVMETHOD:Int32 TASK_FIXED_COST_ACCRUAL:Int32 " +
            "TASK_PCT_COMP:Decimal TASK_PCT_WORK_COMP:Decimal TASK_PHY_PCT_COMP:Decimal TASK_COST:Double TASK_ACT_COST:Double " +
            "TASK_ACT_OVT_COST:Double TASK_OVT_COST:Double TASK_REM_COST:Double TASK_REM_OVT_COST:Double " +
            "TASK_FIXED_COST:Double TASK_ACWP:Double TASK_BCWP:Double TASK_BCWS:Double TASK_CV:Double TASK_SV:Double " +
            "TASK_EAC:Double TASK_VAC:Double TASK_CPI:Double TASK_SPI:Double TB_COST:Double TASK_WORK:Double " +
            "TASK_REG_WORK:Double TASK_OVT_WORK:Double TASK_ACT_WORK:Double TASK_ACT_OVT_WORK:Double TASK_REM_WORK:Double " +
            "TASK_REM_OVT_WORK:Double TB_WORK:Double TASK_HYPERLINK_FRIENDLY_NAME:String TASK_HYPERLINK_ADDRESS:String " +
            "TASK_HYPERLINK_SUB_ADDRESS:String";

        /// <summary>
        /// Both custom field tables share these value columns and put their owner's UID column in
        /// front of them. Those tables have no key, so several rows may repeat the same owner UID
        /// and MD_PROP_ID.
        /// </summary>
        private const string CustomFieldValueColumns =
            "MD_PROP_ID:Int32 DATE_VALUE:DateTime DUR_VALUE:Int32 DUR_FMT:Int32 FLAG_VALUE:Boolean NUM_VALUE:Decimal TEXT_VALUE:String";

        /// <summary>
        /// LINK_UID is the Dependency key. No DataRelation is defined in this dataset, so nothing
        /// checks that LINK_PRED_UID or LINK_SUCC_UID match any row.
        /// </summary>
        private const string DependencyColumns =
            "LINK_UID:Guid LINK_PRED_UID:Guid LINK_SUCC_UID:Guid LINK_TYPE:Int32 LINK_LAG:Int32 LINK_LAG_FMT:Int32";

        /// <summary>
        /// ASSN_UID is the key. TASK_UID and RES_UID are plain Guid columns and are not checked
        /// against Task or ProjectResource.
        /// </summary>
        private const string AssignmentColumns =
            "ASSN_UID:Guid TASK_UID:Guid RES_UID:Guid ASSN_UNITS:Double ASSN_WORK:Double ASSN_ACT_WORK:Double " +
            "ASSN_OVT_WORK:Double AB_WORK:Double ASSN_COST:Double ASSN_ACT_COST:Double AB_COST:Double " +
            "ASSN_START_DATE:DateTime ASSN_FINISH_DATE:DateTime ASSN_ACT_START:DateTime ASSN_ACT_FINISH:DateTime " +
            "AB_START:DateTime AB_FINISH:DateTime ASSN_RESUME_DATE:DateTime CREATED_DATE:DateTime ASSN_DELAY:Int32 " +
            "ASSN_DELAY_FMT:Int32 ASSN_WORK_CONTOUR:Int32 ASSN_HAS_LINKED_FIELDS:Boolean ASSN_NOTES:String";

        /// <summary>
        /// Sets the name and namespace and adds the seven empty tables. WriteXml writes tables in
        /// this order, so Project rows come out first, then ProjectResource rows, and so on down to
        /// Assignment.
        /// </summary>
        public ProjectDataSet()
        {
            DataSetName = "ProjectDataSet";
            Namespace = XmlNamespace;
            Tables.Add(new ProjectDataTable());
            Tables.Add(new ProjectResourceDataTable());
            Tables.Add(new ProjectResourceCustomFieldsDataTable());
            Tables.Add(new TaskDataTable());
            Tables.Add(new TaskCustomFieldsDataTable());
            Tables.Add(new DependencyDataTable());
            Tables.Add(new AssignmentDataTable());
        }

        /// <summary>
        /// Each property looks its table up by the TableName passed in that table's constructor. If
        /// only one side is renamed, the lookup finds nothing and the property returns null.
        /// </summary>
        public ProjectDataTable Project { get { return (ProjectDataTable)Tables["Project"]; } }
        public ProjectResourceDataTable ProjectResource { get { return (ProjectResourceDataTable)Tables["ProjectResource"]; } }
        public ProjectResourceCustomFieldsDataTable ProjectResourceCustomFields { get { return (ProjectResourceCustomFieldsDataTable)Tables["ProjectResourceCustomFields"]; } }
        public TaskDataTable Task { get { return (TaskDataTable)Tables["Task"]; } }
        public TaskCustomFieldsDataTable TaskCustomFields { get { return (TaskCustomFieldsDataTable)Tables["TaskCustomFields"]; } }
        public DependencyDataTable Dependency { get { return (DependencyDataTable)Tables["Dependency"]; } }
        public AssignmentDataTable Assignment { get { return (AssignmentDataTable)Tables["Assignment"]; } }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>Reads the rows of the element the reader is on (the SOAP result, or the ProjectDataSet element itself).</summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // ReadFrom takes the whole element the reader is on, with its descendants, and leaves
            // the reader after it. On any node other than an element, the cast to XElement fails.
            XElement element = (XElement)XNode.ReadFrom(reader);
            // Two shapes are accepted: an element, such as the SOAP result, whose direct child is
            // ProjectDataSet in XmlNamespace; or the ProjectDataSet element itself, whose children
            // are then the rows. Deeper descendants are not searched.
            XElement data = element.Element(XName.Get("ProjectDataSet", XmlNamespace)) ?? element;
            // Each child element is one row. For example, a Task element holding TASK_UID and
            // TASK_NAME elements gives one Task row with two cells set.
            foreach (XElement rowElement in data.Elements())
            {
                DataTable table = Tables[rowElement.Name.LocalName];
                // Row elements whose local name matches none of the seven tables are skipped
                // without error.
                if (table == null) continue;
                // NewRow goes through the table's NewRowFromBuilder, so the row is of the typed
                // row class. Cells with no matching element stay null.
                DataRow row = table.NewRow();
                foreach (XElement cell in rowElement.Elements())
                {
                    // Cell elements for columns the table lacks are dropped. As with tables, only
                    // the local name is compared.
                    DataColumn column = table.Columns[cell.Name.LocalName];
                    // ParseValue throws on text it cannot convert, such as an empty TASK_DUR
                    // element on an Int32 column. Reading then stops, and any rows added before it
                    // stay in their tables.
                    if (column != null) row[column] = ParseValue(column.DataType, cell.Value);
                }
                // Adding enforces the key of keyed tables: a missing or repeated UID throws here.
                table.Rows.Add(row);
            }
            // Marks every loaded row Unchanged, so RowState and GetChanges treat the read data as
            // a baseline, not as added rows.
            AcceptChanges();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Writes the layout ReadXml reads: one ProjectDataSet element, one table-named element
            // per row and one column-named element per non-null cell, all in XmlNamespace. ReadXml
            // takes ProjectDataSet either as a direct child or as the element itself, so this
            // output reads back whether or not it sits inside an outer element.
            writer.WriteStartElement("ProjectDataSet", XmlNamespace);
            // Rows go out table by table in Tables order, and within each table in Rows order.
            foreach (DataTable table in Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    writer.WriteStartElement(table.TableName, XmlNamespace);
                    foreach (DataColumn column in table.Columns)
                    {
                        // Null cells are left out, and ReadXml leaves absent cells null, so nulls
                        // come back as nulls.
                        if (row.IsNull(column)) continue;
                        writer.WriteElementString(column.ColumnName, XmlNamespace, FormatValue(row[column]));
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Converts a cell's text to its column's type with the XmlConvert parsers, which read the
        /// XML Schema forms FormatValue writes. String columns, and any other type, keep the text.
        /// Empty or malformed text for a non-string column throws FormatException; for example,
        /// "1.5" in an Int32 column does.
        /// </summary>
        private static object ParseValue(Type type, string text)
        {
            // The Guid constructor accepts the hyphenated form that Convert.ToString writes, among
            // other forms.
            if (type == typeof(Guid)) return new Guid(text);
            if (type == typeof(int)) return XmlConvert.ToInt32(text);
            if (type == typeof(double)) return XmlConvert.ToDouble(text);
            if (type == typeof(decimal)) return XmlConvert.ToDecimal(text);
            // XmlConvert.ToBoolean accepts "true", "false", "1" and "0".
            if (type == typeof(bool)) return XmlConvert.ToBoolean(text);
            // FormatValue writes dates with no zone, so a value it wrote reads back here as the
            // same clock time.
            if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Unspecified);
            return text;
        }

        /// <summary>
        /// Turns a cell into the text WriteXml writes. For each type it is the inverse of
        /// ParseValue.
        /// </summary>
        private static string FormatValue(object value)
        {
            // Seconds are the finest unit kept. A time with 250 milliseconds is written without
            // them and reads back 250 ms earlier; no zone or offset is written.
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is bool) return XmlConvert.ToString((bool)value);
            // XmlConvert writes invariant text whatever the thread culture; for example, 1.5 is
            // written as "1.5". Infinity is written as "INF" and not-a-number as "NaN", the XML
            // forms ParseValue reads.
            if (value is double) return XmlConvert.ToString((double)value);
            if (value is decimal) return XmlConvert.ToString((decimal)value);
            // Guid, Int32 and String values fall through to here. The invariant culture keeps the
            // Int32 text independent of the thread culture.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>A table built from a "NAME:Type ..." column list; the first column named *_UID is its key.</summary>
        public abstract class PsiTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
        {
            /// <summary>
            /// Parses the NAME:Type list into columns. Entries must be separated by exactly one
            /// space: an empty entry has no Type part, and parts[1] then throws
            /// IndexOutOfRangeException.
            /// </summary>
            protected PsiTable(string name, string columns, bool firstColumnIsKey)
            {
                TableName = name;
                Namespace = XmlNamespace;
                foreach (string spec in columns.Split(' '))
                {
                    string[] parts = spec.Split(':');
                    // Because throwOnError is true, a misspelled type name makes the constructor
                    // throw rather than skip the column. Column names must also be unique, or
                    // Columns.Add throws DuplicateNameException.
                    Columns.Add(parts[0], Type.GetType("System." + parts[1], true));
                }
                // The key is the first column by position, whatever its name. Setting PrimaryKey
                // makes that column unique and non-null, which Rows.Add then enforces.
                if (firstColumnIsKey) PrimaryKey = new DataColumn[] { Columns[0] };
            }

            /// <summary>
            /// Returns the row at that position in Rows; an index out of range throws. The cast
            /// holds because the concrete tables create their rows through NewRowFromBuilder as
            /// TRow.
            /// </summary>
            public TRow this[int index]
            {
                get { return (TRow)Rows[index]; }
            }

            /// <summary>
            /// Reports TRow as the row class, matching the NewRowFromBuilder override each concrete
            /// table supplies.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }

            public IEnumerator<TRow> GetEnumerator()
            {
                // Lets callers write foreach (TaskRow r in ds.Task) without casting each row.
                foreach (DataRow row in Rows) yield return (TRow)row;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Each concrete table gives PsiTable its name, its column list and whether the first
        /// column is the key. CreateInstance lets DataTable's Clone and Copy make a table of this
        /// class, and NewRowFromBuilder makes NewRow return the typed row.
        /// </summary>
        public class ProjectDataTable : PsiTable<ProjectRow>
        {
            public ProjectDataTable() : base("Project", ProjectColumns, true) { }
            protected override DataTable CreateInstance() { return new ProjectDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ProjectRow(builder); }
        }

        public class ProjectResourceDataTable : PsiTable<ProjectResourceRow>
        {
            public ProjectResourceDataTable() : base("ProjectResource", ResourceColumns, true) { }
            protected override DataTable CreateInstance() { return new ProjectResourceDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ProjectResourceRow(builder); }
        }

        public class ProjectResourceCustomFieldsDataTable : PsiTable<ProjectResourceCustomFieldsRow>
        {
            /// <summary>
            /// The owner's RES_UID goes in front of the shared value columns, and no key is set.
            /// </summary>
            public ProjectResourceCustomFieldsDataTable() : base("ProjectResourceCustomFields", "RES_UID:Guid " + CustomFieldValueColumns, false) { }
            protected override DataTable CreateInstance() { return new ProjectResourceCustomFieldsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ProjectResourceCustomFieldsRow(builder); }
        }

        public class TaskDataTable : PsiTable<TaskRow>
        {
            public TaskDataTable() : base("Task", TaskColumns, true) { }
            protected override DataTable CreateInstance() { return new TaskDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TaskRow(builder); }
        }

        public class TaskCustomFieldsDataTable : PsiTable<TaskCustomFieldsRow>
        {
            public TaskCustomFieldsDataTable() : base("TaskCustomFields", "TASK_UID:Guid " + CustomFieldValueColumns, false) { }
            protected override DataTable CreateInstance() { return new TaskCustomFieldsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TaskCustomFieldsRow(builder); }
        }

        public class DependencyDataTable : PsiTable<DependencyRow>
        {
            public DependencyDataTable() : base("Dependency", DependencyColumns, true) { }
            protected override DataTable CreateInstance() { return new DependencyDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new DependencyRow(builder); }
        }

        public class AssignmentDataTable : PsiTable<AssignmentRow>
        {
            public AssignmentDataTable() : base("Assignment", AssignmentColumns, true) { }
            protected override DataTable CreateInstance() { return new AssignmentDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new AssignmentRow(builder); }
        }

        /// <summary>
        /// Project cells have no typed accessors and are read through the DataRow indexer by column
        /// name.
        /// </summary>
        public class ProjectRow : DataRow
        {
            internal ProjectRow(DataRowBuilder builder) : base(builder) { }
        }

        public class ProjectResourceRow : DataRow
        {
            internal ProjectResourceRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// The getters cast the stored object. RES_UID is the key, so it is never null in an
            /// added row. A null RES_ID holds DBNull, and its cast throws InvalidCastException.
            /// </summary>
            public Guid RES_UID { get { return (Guid)this["RES_UID"]; } }
            public int RES_ID { get { return (int)this["RES_ID"]; } }
        }

        /// <summary>The value columns a custom field row may fill.</summary>
        public abstract class CustomFieldsRow : DataRow
        {
            /// <summary>
            /// Only MD_PROP_ID has a getter; the value columns have just null tests. A caller
            /// checks, for example, IsNUM_VALUENull() and then reads row["NUM_VALUE"]. DUR_FMT has
            /// neither a getter nor a null test.
            /// </summary>
            protected CustomFieldsRow(DataRowBuilder builder) : base(builder) { }
            public int MD_PROP_ID { get { return (int)this["MD_PROP_ID"]; } }
            public bool IsDATE_VALUENull() { return IsNull("DATE_VALUE"); }
            public bool IsDUR_VALUENull() { return IsNull("DUR_VALUE"); }
            public bool IsFLAG_VALUENull() { return IsNull("FLAG_VALUE"); }
            public bool IsNUM_VALUENull() { return IsNull("NUM_VALUE"); }
            public bool IsTEXT_VALUENull() { return IsNull("TEXT_VALUE"); }
        }

        public class ProjectResourceCustomFieldsRow : CustomFieldsRow
        {
            internal ProjectResourceCustomFieldsRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// These tables have no key, so RES_UID may be null here, and the cast then throws.
            /// </summary>
            public Guid RES_UID { get { return (Guid)this["RES_UID"]; } }
        }

        public class TaskRow : DataRow
        {
            internal TaskRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// TASK_UID is the Task key and is present in every added row. TASK_ID may be null, and
            /// then its getter throws.
            /// </summary>
            public Guid TASK_UID { get { return (Guid)this["TASK_UID"]; } }
            public int TASK_ID { get { return (int)this["TASK_ID"]; } }
        }

        public class TaskCustomFieldsRow : CustomFieldsRow
        {
            internal TaskCustomFieldsRow(DataRowBuilder builder) : base(builder) { }
            public Guid TASK_UID { get { return (Guid)this["TASK_UID"]; } }
        }

        public class DependencyRow : DataRow
        {
            internal DependencyRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Both are plain columns, so a null value makes its getter throw InvalidCastException.
            /// </summary>
            public Guid LINK_PRED_UID { get { return (Guid)this["LINK_PRED_UID"]; } }
            public Guid LINK_SUCC_UID { get { return (Guid)this["LINK_SUCC_UID"]; } }
        }

        public class AssignmentRow : DataRow
        {
            internal AssignmentRow(DataRowBuilder builder) : base(builder) { }
        }
    }
}
