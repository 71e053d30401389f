/*
 * Turns one column definition of a project view into grid cells for a web page: a header cell,
 * data cells for tasks, resources and resource assignments, and a bare styled cell. Each
 * GridColumn wraps a shared Column object and the ViewData it belongs to. Field type, width and
 * alignments read and write straight through to that Column. The public constructor works out the
 * column's custom field, cell font and colour, and title, so it needs both the column and the
 * view. Each cell builder sets size and field type, gets a TextStyle and turns it into CSS pairs
 * through GetStyle, takes its text from the item, then adds indicator images chosen by field type.
 */
using System;
using Velvario.MPPPCL.Mpp;
using EltaVo;

namespace Velvario.Web
{
    #region - GridColumn class -

    using System.Collections.Generic;
    using System.Drawing;
    using MPPPCL.Mpp;

    public class GridColumn
    {
        #region - Private vars -

        private int m_Height;
        private bool m_Enabled;
        /// <summary>
        /// Empty until SetTitle fills it; header cells show this text as their content.
        /// </summary>
        private string m_ColumnTitle;
        private bool m_Fixed;
        /// <summary>
        /// Cell font and colour; the public constructor replaces the Arial 8 black defaults with
        /// the column's default text style.
        /// </summary>
        private Font m_CFont;
        private Color m_CColor;
        private ClassType m_ColumnType;
        /// <summary>
        /// True only for the task or resource indicator column, set by SetTitle; such columns get
        /// no looked-up title.
        /// </summary>
        private bool m_HasImage;
        private Column m_BaseColumn;
        /// <summary>
        /// View whose file supplies custom fields, titles, date format, language and timescale;
        /// null only inside the private constructor, before the public one assigns it.
        /// </summary>
        private ViewData m_CView;
        private StringFormat m_Format;
        /// <summary>
        /// Outline level treated as the top of the grid: 0 when the project summary task is shown,
        /// 1 when it is hidden, so indentation starts at zero for the first visible level.
        /// </summary>
        private int m_OutlineZero;
        private int m_ColumnIndexInGrid;
        /// <summary>
        /// Custom field definition looked up by field type in the task or resource table; null
        /// means the column has no graphical indicators.
        /// </summary>
        private CustomField Custom;

        #endregion


        #region - Public vars -

        /// <summary>
        /// Scale between the stored column width and the width given to cells; it is static, so
        /// changing it changes the width of every column at once.
        /// </summary>
        public static double iWidthMultiplier = 6.3;

        /// <summary>
        /// Reads and writes the wrapped Column, so a change here is seen by everything else holding
        /// that Column.
        /// </summary>
        public int FieldType
        {
            get { return m_BaseColumn.FieldType; }
            set { m_BaseColumn.FieldType = value; }
        }

        public int Width
        {
            // The getter rounds up and the setter truncates, so a round trip can shift the value:
            // setting 100 stores 15 (100 / 6.3 is about 15.87), which reads back as 95 (15 × 6.3
            // is about 94.5, rounded up).
            get { return (int)Math.Ceiling(m_BaseColumn.Width * iWidthMultiplier); }
            set { m_BaseColumn.Width = (int)(value / iWidthMultiplier); }
        }
        public int Height { get { return m_Height; } set { m_Height = value; } }
        public int DataAlignment
        {
            get { return m_BaseColumn.AlignData; }
            set { m_BaseColumn.AlignData = value; }
        }
        public int TitleAlignment
        {
            get { return m_BaseColumn.AlignTitle; }
            set { m_BaseColumn.AlignTitle = value; }
        }
        public bool Enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Goes through the view's file, so the view must be set before this is read.
        /// </summary>
        public Lang Language { get { return View.mFile.Lang; } }
        public string ColumnTitle { get { return m_ColumnTitle; } set { m_ColumnTitle = value; } }
        public bool Fixed { get { return m_Fixed; } set { m_Fixed = value; } }
        public Font CFont { get { return m_CFont; } set { m_CFont = value; } }
        public Color CColor { get { return m_CColor; } set { m_CColor = value; } }
        /// <summary>
        /// Worked out from the parent table's resource flag on each read, not from a stored field.
        /// </summary>
        public ClassType ColumnType
        {
            get
            {
                return (m_BaseColumn.Parent.ResourceFlag) ? ClassType.Resource : ClassType.Task;
            }
        }
        public bool HasImage
        {
            get { return m_HasImage; }
            set { m_HasImage = value; }
        }

        /// <summary>
        /// Matches text containing a scheme such as mailto, http, https, ftp, gopher, telnet or
        /// file followed by a colon; IsMatch succeeds when such a URL appears anywhere in the text,
        /// not only at its start.
        /// </summary>
        private readonly System.Text.RegularExpressions.Regex _rgxUrl = new System.Text.RegularExpressions.Regex(@"((mailto|https?|ftp|gopher|telnet|file):((//)|(\\\\)|())+[\w\d:#@%/;$()~_?\+-=\\\.&]*)");

        public Column BaseColumn
        {
            get { return m_BaseColumn; }
            set { m_BaseColumn = value; }
        }
        public ViewData View
        {
            get { return m_CView; }
        }

        public bool TextWrapping
        {
            get { return m_BaseColumn.TextWrapping; }
        }

        public GraphicalIndicators Indicators
        {
            get { return (Custom == null) ? null : Custom.Indicators; }
        }
        #endregion

        #region - Constructors -

        /// <summary>
        /// Sets the defaults shared by every column; it is reached only through the public
        /// constructor, which then overwrites the font and colour.
        /// </summary>
        private GridColumn()
        {
            m_Enabled = true;
            m_ColumnTitle = "";
            m_Fixed = false;
            m_CFont = new Font("Arial", 8);
            m_CColor = Color.Black;
            m_ColumnType = ClassType.Task;
            m_CView = null;
        }

        /// <summary>
        /// Order matters: the column and view must be stored before Custom, the text style and
        /// SetTitle read them. Custom comes from the resource or the task custom field table,
        /// indexed by the column's field type and chosen by the parent table's resource flag.
        /// </summary>
        public GridColumn(Column baseColumn, ViewData view, bool isFixed, int columnIndexInGrid)
            : this()
        {
            this.m_BaseColumn = baseColumn;
            this.m_Fixed = isFixed;
            this.m_CView = view;
            this.m_ColumnIndexInGrid = columnIndexInGrid;

            Custom =
                (CustomField)
                    (this.m_BaseColumn.Parent.ResourceFlag
                        ? (object)view.mFile.Resource_Custom_Fields[this.m_BaseColumn.FieldType]
                        : (object)view.mFile.Task_Custom_Fields[this.m_BaseColumn.FieldType]);


            // The style is requested with no item and the column's own fixed flag, which gives the
            // column's default cell font and colour.
            TextStyle textStyle = TextStyles.GetStyle(view, this, null, isFixed);
            m_CFont = ConvertMPP.Font(textStyle.CellFont);
            m_CColor = ConvertMPP.Color(textStyle.CellColor);
            m_OutlineZero = view.mFile.ProjectHeader.ShowProjectSummaryTask ? 0 : 1;

            // Runs last because it needs the field type, view file, fixed flag and column type set
            // above.
            SetTitle();
        }

        #endregion

        public GridCell GetHeaderCell()
        {
            GridCell cell = new GridCell();
            cell.FieldType = this.FieldType;
            cell.IsFixed = this.Fixed;
            cell.Width = this.Width;
            // Header height grows with the timescale's Show value: 2 plus 14 per unit, so a value
            // of 3 gives 44.
            cell.Height = 2 + m_CView.Timescale.Show * 14;

            // The true flag passed to GetStyle makes it use the title alignment and skip the
            // background colour.
            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, null, true);
            GetStyle(textStyle, cell.Style, true, Fixed);

            cell.Content = this.ColumnTitle;

            // Only the indicator column of the view's own item type gets an empty image holding
            // the indicator CSS class; other header cells carry text only.
            if (m_CView.ItemsType == ClassType.Task)
            {
                switch (FieldType)
                {
                    case 205:
                        // Indicators type is Image. Need transparent background.
                        GridCellImage ico = new GridCellImage();
                        ico.CssClass = CssClasses.ColumnIndicatorsImage;
                        cell.Images.Add(ico);
                        break;
                }
            }
            else if (m_CView.ItemsType == ClassType.Resource)
            {
                switch (FieldType)
                {
                    case 86:
                        // Indicators type is Image. Need transparent background.
                        GridCellImage ico = new GridCellImage();
                        ico.CssClass = CssClasses.ColumnIndicatorsImage;
                        cell.Images.Add(ico);
                        break;
                }
            }

            return cell;
        }

        public GridCell GetCellForTask(Task task, int rowHeight)
        {
            // Editable only when updates are allowed globally, the file allows this field, the
            // parent table is named "Task Update" and, for field 32, the task is not a summary.
            // Locked when updates are allowed, the file is editable, this field is not editable
            // and the table has that name. A null task makes both false.
            var cell = new GridCell
            {
                FieldType = FieldType,
                IsFixed = Fixed,
                IsEditable = Global.AllowUpdate && task != null && task.ParentFile.IsFieldEditable(FieldType) &&
                             BaseColumn.Parent.Name == "Task Update" &&
                             (FieldType != 32 || (FieldType == 32 && !(bool)task.Summary)),
                IsLocked = Global.AllowUpdate && task != null && task.ParentFile.IsEditable && !task.ParentFile.IsFieldEditable(FieldType) &&
                           BaseColumn.Parent.Name == "Task Update",
                Width = Width,
                Height = rowHeight
            };

            var style = TextStyles.GetStyle(m_CView, this, task, m_Fixed);
            GetStyle(style, cell.Style, false, Fixed);

            // A null task leaves Content unset but still returns a styled cell; the image logic
            // below also skips items whose IsNull is true.
            if (task != null)
            {
                // Text is formatted with the file's default date option and the column's language.
                cell.Content = task.GetTaskFieldText(FieldType, View.mFile.OptionsViewDate.Default, Language);
            }

            if (task != null && !task.IsNull)
            {
                switch (FieldType)
                {
                    case 14:
                        // Outline level (task offset)
                        if (task.OutlineLevel - m_OutlineZero > 0)
                        {
                            // 32 units per level below the top: a level 3 task with the summary
                            // task hidden (m_OutlineZero is 1) is offset 64.
                            cell.Offset = 32 * (task.OutlineLevel - m_OutlineZero);
                        }

                        // Expand/Collapse [+/-]
                        if (task.Summary.Bool && task.ParentFile.ProjectHeader.ShowOutlineSymbol)
                        {
                            var img = new GridCellImage();
                            img.CssClass = task.Collapsed ? CssClasses.GridRowCollapsedImage : CssClasses.GridRowExpandedImage;

                            if (task.Collapsed)
                            {
                                img.Text = "Expand";
                            }
                            else
                            {
                                img.Text = "Collapse";
                            }

                            cell.Images.Add(img);
                        }

                        // A subproject that is not loaded always gets the collapsed image, but
                        // gets the Expand text only when the task is marked collapsed.
                        if (task.IsSubproject && !task.IsSubprojectLoaded)
                        {
                            var img = new GridCellImage();
                            img.CssClass = CssClasses.GridRowCollapsedImage;

                            if (task.Collapsed)
                            {
                                img.Text = "Expand";
                            }
                            cell.Images.Add(img);
                        }
                        break;

                    // Indicator column: adds status images in this order: constraint, then
                    // deadline or completion, then notes, hyperlink, recurrence and subproject.
                    case 205:

                        // Percent is truncated to an int, so 99.9 still counts as not complete.
                        var percentComplete = (int)task.PercentComplete.Percent;
                        var start = (DateTime)task.Start;
                        var finish = (DateTime)task.Finish;

                        if (percentComplete < 100)
                        {
                            var img = new GridCellImage();
                            // Missing constraint data falls back to As Soon As Possible with
                            // DateTime.MinValue, which adds no constraint image.
                            var constraintType = task.ConstraintType != null ? task.ConstraintType.Type : ConstraintTypeEnum.AsSoonAsPossible;
                            var constraintDate = task.ConstraintDate != null ? task.ConstraintDate.Date : DateTime.MinValue;

                            switch (constraintType)
                            {
                                case ConstraintTypeEnum.MustFinishOn:
                                case ConstraintTypeEnum.MustStartOn:
                                case ConstraintTypeEnum.FinishNoLaterThan:
                                case ConstraintTypeEnum.StartNoLaterThan:
                                    img.CssClass = CssClasses.GridIndicatorsInflexibleConstraint;
                                    // A start-no-later or finish-no-later constraint that the
                                    // schedule breaks switches to the not-scheduled image. For
                                    // example, a finish-no-later-than date one day before the
                                    // task's finish gives that image.
                                    if ((constraintType == ConstraintTypeEnum.FinishNoLaterThan && finish > constraintDate) ||
                                        (constraintType == ConstraintTypeEnum.StartNoLaterThan && start > constraintDate))
                                    {
                                        img.CssClass = CssClasses.GridIndicatorsNotScheduled;
                                    }
                                    break;

                                case ConstraintTypeEnum.FinishNoEarlierThan:
                                case ConstraintTypeEnum.StartNoEarlierThan:
                                    img.CssClass = CssClasses.GridIndicatorsFlexibleConstraint;
                                    break;

                                case ConstraintTypeEnum.AsLateAsPossible:
                                    break;
                                case ConstraintTypeEnum.AsSoonAsPossible:
                                default:
                                    break;
                            }

                            // An empty class means no constraint image applies, as for As Soon or
                            // As Late As Possible, so nothing is added.
                            if (!string.IsNullOrEmpty(img.CssClass))
                            {
                                var constraintTypeText = new MPPConstraintType(task.ParentFile, constraintType).ToString();
                                var constraintDateText = constraintDate.ToShortDateString();
                                img.Text = string.Format("This task has a {0} constraint on {1}", constraintTypeText, constraintDateText);
                                cell.Images.Add(img);
                            }

                            var deadline = task.Deadline.Date;
                            // MinValue marks no deadline; the image is added only when the
                            // deadline falls before the finish.
                            if (deadline != DateTime.MinValue && deadline < finish)
                            {
                                var afterDeadline = new GridCellImage();
                                afterDeadline.CssClass = CssClasses.GridIndicatorsDeadline;
                                afterDeadline.Text = "This task finishes on " + finish.ToShortDateString() + " which is later than its Deadline on " + deadline.ToShortDateString();
                                cell.Images.Add(afterDeadline);
                            }
                        }
                        else
                        {
                            // At 100 percent or more only the completion image is shown, in place
                            // of the constraint and deadline images.
                            var completed = new GridCellImage();
                            completed.CssClass = CssClasses.GridIndicatorsTaskCompleted;
                            completed.Text = "This task was completed on " + finish.ToShortDateString();
                            cell.Images.Add(completed);
                        }


                        if (!string.IsNullOrEmpty(task.NotesText))
                        {
                            var img = new GridCellImage();
                            img.CssClass = CssClasses.GridIndicatorsTaskNotes;
                            img.Text = task.NotesText;
                            cell.Images.Add(img);
                        }


                        // Null hyperlink parts become empty strings. Any one of the three being
                        // set adds the hyperlink image, and its tooltip text is the display text
                        // alone.
                        var address = task.HyperlinkAddress ?? "";
                        var subaddress = task.HyperlinkSubAddress ?? "";
                        var text = task.Hyperlink ?? "";
                        if (!String.IsNullOrEmpty(text) || !String.IsNullOrEmpty(address) || !String.IsNullOrEmpty(subaddress))
                        {
                            var hyperlink = new GridCellImage();
                            hyperlink.CssClass = CssClasses.GridIndicatorsHyperlink;
                            hyperlink.Text = text;
                            cell.Images.Add(hyperlink);
                        }

                        if (task.RecurringTask != null)
                        {
                            var recurTask = new GridCellImage();
                            recurTask.CssClass = CssClasses.GridIndicatorsTaskRecurring;
                            cell.Images.Add(recurTask);
                        }

                        if (task.IsSubproject)
                        {
                            var subProject = new GridCellImage();
                            subProject.CssClass = CssClasses.GridIndicatorsSubproject;
                            subProject.Text = "This inserted project is embedded from'" + task.SubprojectFile + "'";
                            cell.Images.Add(subProject);
                        }

                        break;
                    case 1121:
                        // Only the complete, late and on-schedule status types add an image; any
                        // other type leaves the cell with its text alone.
                        switch (task.Status.StatusType)
                        {
                            case MPPStatusTypeEnum.Complete:
                                var c = new GridCellImage();
                                c.CssClass = CssClasses.GridStatusTaskComplete;
                                c.Text = "This task is complete.";
                                cell.Images.Add(c);
                                break;
                            case MPPStatusTypeEnum.Late:
                                var late = new GridCellImage();
                                late.CssClass = CssClasses.GridStatusTaskLate;
                                late.Text = "This task is behind schedule.";
                                cell.Images.Add(late);
                                break;
                            case MPPStatusTypeEnum.OnSchedule:
                                var on = new GridCellImage();
                                on.CssClass = CssClasses.GridStatusTaskOnSchedule;
                                on.Text = "This task is on schedule.";
                                cell.Images.Add(on);
                                break;
                        }
                        break;

                    case 217:
                    case 218:
                    case 219:
                    case 220:

                        // The text becomes a link only when it is non-empty, matches the URL
                        // pattern and the task does not flag its hyperlink href as dangerous.
                        // BuildHyperlink encodes it first.
                        if (cell.Content != string.Empty && !task.isHyperlinkHrefDangerous && _rgxUrl.IsMatch(cell.Content))
                        {
                            cell.Content = BuildHyperlink(cell.Content);
                        }
                        break;

                    default:
                        // Show graphical indicators of custom fields
                        if (Indicators != null)
                        {
                            // Get image number
                            var customFieldsIGI = Indicators.GetImageID(task);

                            // Prepare thumbnail image for indicator
                            var customFieldIGI = new GridCellImage();
                            // The image ID from GetImageID is appended to the base CSS class to
                            // pick the indicator picture.
                            customFieldIGI.CssClass = CssClasses.GridGraphicalIndicators + customFieldsIGI;
                            customFieldIGI.Text = cell.Content;

                            // The text moves into the image's tooltip and is cleared from the
                            // cell, so the indicator takes the place of the value.
                            cell.Content = "";

                            // Add indicator to image collection
                            cell.Images.Add(customFieldIGI);
                        }
                        break;
                }
            }

            return cell;
        }

        /// <summary>
        /// Resource counterpart of GetCellForTask: the same size, style and content steps, without
        /// editable or locked flags, and with its own field cases.
        /// </summary>
        public GridCell GetCellForResource(Resource resource, int rowHeight)
        {
            GridCell cell = new GridCell();
            cell.FieldType = FieldType;
            cell.IsFixed = Fixed;
            cell.Width = Width;
            cell.Height = rowHeight;

            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, resource, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);

            if (resource != null)
            {
                cell.Content = resource.GetResourceFieldText(FieldType, View.mFile.OptionsViewDate.Default, Language);
            }

            if (resource != null && !resource.IsNull)
            {
                switch (FieldType)
                {
                    case 1:
                        // In the Team Planner view a collapsed resource gets an Expand image. An
                        // expanded one gets Collapse only when its row is taller than one planner
                        // bar, so a single-bar row shows no toggle. ItemId carries the resource ID
                        // only in this case.
                        if (m_CView.ScreenType == ScreenTypes.TeamPlannerView)
                        {
                            if (resource.Collapsed)
                            {
                                // Expand
                                var img = new GridCellImage();
                                img.CssClass = CssClasses.GridRowCollapsedImage;
                                img.Text = "Expand";
                                cell.Images.Add(img);
                            }
                            else if (rowHeight > m_CView.TPLayout.BarHeightTeamPlanner)
                            {
                                // Collapse
                                var img = new GridCellImage();
                                img.CssClass = CssClasses.GridRowExpandedImage;
                                img.Text = "Collapse";
                                cell.Images.Add(img);
                            }
                            cell.ItemId = resource.ID.ToString();
                        }
                        break;
                    case 138:
                    case 139:
                    case 140:
                    case 141:
                        // Same link rule as the task link fields, using the resource's
                        // dangerous-href flag.
                        if (cell.Content != string.Empty && !resource.isHyperlinkHrefDangerous && _rgxUrl.IsMatch(cell.Content))
                        {
                            cell.Content = BuildHyperlink(cell.Content);
                        }
                        break;
                    case 86:
                        // The resource indicator column shows only a notes image, using the same
                        // class as task notes.
                        if (!string.IsNullOrEmpty(resource.NotesText))
                        {
                            var img = new GridCellImage();
                            img.CssClass = CssClasses.GridIndicatorsTaskNotes;
                            img.Text = resource.NotesText;
                            cell.Images.Add(img);
                        }

                        break;
                }
            }

            return cell;
        }

        /// <summary>
        /// With isTaskUsage true the expand/collapse and subproject toggle images are left out.
        /// Unlike the two-argument overload it sets no editable or locked flags and ignores the
        /// outline symbol setting. It also has no link or custom indicator cases, so those fields
        /// show plain text.
        /// </summary>
        public GridCell GetCellForTask(Task task, int rowHeight, bool isTaskUsage)
        {
            GridCell cell = new GridCell();
            cell.FieldType = FieldType;
            cell.IsFixed = Fixed;
            cell.Width = Width;
            cell.Height = rowHeight;

            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, task, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);

            if (task != null)
            {
                cell.Content = task.GetTaskFieldText(FieldType, View.mFile.OptionsViewDate.Default, Language);
            }

            if (task != null && !task.IsNull)
            {
                switch (FieldType)
                {
                    case 14:
                        // Outline level (task offset)
                        if (task.OutlineLevel - m_OutlineZero > 0)
                        {
                            // Same indentation as the two-argument overload: 32 units per level
                            // above m_OutlineZero.
                            cell.Offset = 32 * (task.OutlineLevel - m_OutlineZero);
                        }

                        // Expand/Collapse [+/-]
                        if (task.Summary.Bool && !isTaskUsage)
                        {
                            var img = new GridCellImage();
                            img.CssClass = task.Collapsed ? CssClasses.GridRowCollapsedImage : CssClasses.GridRowExpandedImage;

                            if (task.Collapsed)
                            {
                                img.Text = "Expand";
                            }
                            else
                            {
                                img.Text = "Collapse";
                            }

                            cell.Images.Add(img);
                        }

                        // Subproject toggle follows the same rule as in the two-argument overload,
                        // but is skipped in usage mode.
                        if (task.IsSubproject && !task.IsSubprojectLoaded && !isTaskUsage)
                        {
                            var img = new GridCellImage();
                            img.CssClass = CssClasses.GridRowCollapsedImage;

                            if (task.Collapsed)
                            {
                                img.Text = "Expand";
                            }
                            cell.Images.Add(img);
                        }
                        break;

                    case 205:

                        // Indicator rules here match the two-argument overload: constraint,
                        // deadline or completion, notes, hyperlink, recurrence and subproject
                        // images.
                        var percentComplete = (int)task.PercentComplete.Percent;
                        var start = (DateTime)task.Start;
                        var finish = (DateTime)task.Finish;

                        if (percentComplete < 100)
                        {
                            var img = new GridCellImage();
                            var constraintType = task.ConstraintType != null ? task.ConstraintType.Type : ConstraintTypeEnum.AsSoonAsPossible;
                            var constraintDate = task.ConstraintDate != null ? task.ConstraintDate.Date : DateTime.MinValue;

                            switch (constraintType)
                            {
                                case ConstraintTypeEnum.MustFinishOn:
                                case ConstraintTypeEnum.MustStartOn:
                                case ConstraintTypeEnum.FinishNoLaterThan:
                                case ConstraintTypeEnum.StartNoLaterThan:
                                    img.CssClass = CssClasses.GridIndicatorsInflexibleConstraint;
                                    if ((constraintType == ConstraintTypeEnum.FinishNoLaterThan && finish > constraintDate) ||
                                        (constraintType == ConstraintTypeEnum.StartNoLaterThan && start > constraintDate))
                                    {
                                        img.CssClass = CssClasses.GridIndicatorsNotScheduled;
                                    }
                                    break;

                                case ConstraintTypeEnum.FinishNoEarlierThan:
                                case ConstraintTypeEnum.StartNoEarlierThan:
                                    img.CssClass = CssClasses.GridIndicatorsFlexibleConstraint;
                                    break;

                                case ConstraintTypeEnum.AsLateAsPossible:
                                    break;
                                case ConstraintTypeEnum.AsSoonAsPossible:
                                default:
                                    break;
                            }

                            if (!string.IsNullOrEmpty(img.CssClass))
                            {
                                var constraintTypeText = new MPPConstraintType(task.ParentFile, constraintType).ToString();
                                var constraintDateText = constraintDate.ToShortDateString();
                                img.Text = string.Format("This task has a {0} constraint on {1}", constraintTypeText, constraintDateText);
                                cell.Images.Add(img);
                            }

                            var deadline = task.Deadline.Date;
                            if (deadline != DateTime.MinValue && deadline < finish)
                            {
                                var afterDeadline = new GridCellImage();
                                afterDeadline.CssClass = CssClasses.GridIndicatorsDeadline;
                                afterDeadline.Text = "This task finishes on " + finish.ToShortDateString() + " which is later that its Deadline on " + deadline.ToShortDateString();
                                cell.Images.Add(afterDeadline);
                            }
                        }
                        else
                        {
                            var completed = new GridCellImage();
                            completed.CssClass = CssClasses.GridIndicatorsTaskCompleted;
                            completed.Text = "This task was completed on " + finish.ToShortDateString();
                            cell.Images.Add(completed);
                        }


                        if (!string.IsNullOrEmpty(task.NotesText))
                        {
                            var img = new GridCellImage();
                            img.CssClass = CssClasses.GridIndicatorsTaskNotes;
                            img.Text = task.NotesText;
                            cell.Images.Add(img);
                        }


                        var address = task.HyperlinkAddress ?? "";
                        var subaddress = task.HyperlinkSubAddress ?? "";
                        var text = task.Hyperlink ?? "";
                        if (!String.IsNullOrEmpty(text) || !String.IsNullOrEmpty(address) || !String.IsNullOrEmpty(subaddress))
                        {
                            var hyperlink = new GridCellImage();
                            hyperlink.CssClass = CssClasses.GridIndicatorsHyperlink;
                            hyperlink.Text = text;
                            cell.Images.Add(hyperlink);
                        }

                        if (task.RecurringTask != null)
                        {
                            var recurTask = new GridCellImage();
                            recurTask.CssClass = CssClasses.GridIndicatorsTaskRecurring;
                            cell.Images.Add(recurTask);
                        }

                        if (task.IsSubproject)
                        {
                            var subProject = new GridCellImage();
                            subProject.CssClass = CssClasses.GridIndicatorsSubproject;
                            subProject.Text = "This inserted project is embedded from'" + task.SubprojectFile + "'";
                            cell.Images.Add(subProject);
                        }

                        break;
                    case 1121:
                        // Only the complete, late and on-schedule status types add an image.
                        switch (task.Status.StatusType)
                        {
                            case MPPStatusTypeEnum.Complete:
                                var c = new GridCellImage();
                                c.CssClass = CssClasses.GridStatusTaskComplete;
                                c.Text = "This task is complete.";
                                cell.Images.Add(c);
                                break;
                            case MPPStatusTypeEnum.Late:
                                var late = new GridCellImage();
                                late.CssClass = CssClasses.GridStatusTaskLate;
                                late.Text = "This task is behind schedule.";
                                cell.Images.Add(late);
                                break;
                            case MPPStatusTypeEnum.OnSchedule:
                                var on = new GridCellImage();
                                on.CssClass = CssClasses.GridStatusTaskOnSchedule;
                                on.Text = "This task is on schedule.";
                                cell.Images.Add(on);
                                break;
                        }
                        break;
                }
            }

            return cell;
        }

        public GridCell GetCellForResourceAssignment(ResourceAssignment resourceAssignment, ClassType classType, int rowHeight)
        {
            GridCell cell = new GridCell();
            cell.FieldType = FieldType;
            cell.IsFixed = Fixed;
            cell.Width = Width;
            cell.Height = rowHeight;

            // Under a resource, field 1 is indented one fixed step of 32.
            if (classType == ClassType.Resource && FieldType == 1)
            {
                cell.Offset = 32;
            }

            // Under a task, field 14 is offset by the task's full outline level times 32, without
            // the m_OutlineZero adjustment used for task rows; level 2 gives 64.
            if (classType == ClassType.Task && FieldType == 14)
            {
                cell.Offset = resourceAssignment.Task.OutlineLevel * 32;
            }

            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, resourceAssignment, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);

            if (resourceAssignment != null)
            {
                // The row's class type tells the assignment which side's field to read; the date
                // option and language match the other cell builders.
                cell.Content = resourceAssignment.GetAssignmetFieldText(FieldType, resourceAssignment, classType, View.mFile.OptionsViewDate.Default, Language);
            }

            return cell;
        }

        /// <summary>
        /// HTML-encodes the URL once and uses the same encoded string for both the href and the
        /// visible text. target _blank opens the link in a new browsing context.
        /// </summary>
        private static string BuildHyperlink(string url)
        {
            string encoded = System.Web.HttpUtility.HtmlEncode(url);
            return "<a href='" + encoded + "' target='_blank'>" + encoded + "</a>";
        }

        /// <summary>
        /// A cell with only size, field type and the column's default style, with no content or
        /// images.
        /// </summary>
        public GridCell GetCell(int rowHeight)
        {
            var cell = new GridCell
            {
                FieldType = FieldType,
                IsFixed = Fixed,
                Width = Width,
                Height = rowHeight
            };

            TextStyle textStyle = TextStyles.GetStyle(m_CView, this, null, m_Fixed);
            GetStyle(textStyle, cell.Style, false, Fixed);

            return cell;
        }

        private void SetTitle()
        {
            MPPFile file = m_CView.mFile;
            Column column = this.BaseColumn;

            // Field type 65535 gets an empty title and zero width; through the Width setter this
            // stores 0 in the shared column.
            if (FieldType == 65535)
            {
                ColumnTitle = "";
                Width = 0;
            }
            else
            {
                HasImage = (FieldType == 205 && ColumnType == ClassType.Task) // Indicators (task)
                        || (FieldType == 86 && ColumnType == ClassType.Resource); // Indicators (resource)

                // A title stored on the column always wins. Otherwise indicator and fixed columns
                // keep the empty title set by the constructor.
                if (column.Title != null && column.Title != string.Empty)
                {
                    ColumnTitle = column.Title;
                }
                else
                {
                    if (!HasImage && !Fixed)
                    {
                        if (file != null)
                        {
                            // Lookup order is the file's column title table, preferring a custom
                            // name over the standard one. Next come the enterprise extra field
                            // names when the column is extra. Last is the built-in title list
                            // indexed by field type.
                            if (ColumnType == ClassType.Task ?
                                file.ColumnsTask.ContainsKey(column.FieldType) :
                                file.ColumnsResource.ContainsKey(column.FieldType))
                            {
                                ColumnTitle column_title = ColumnType == ClassType.Task ?
                                    file.ColumnsTask[column.FieldType] :
                                    file.ColumnsResource[column.FieldType];

                                ColumnTitle = column_title.HasCustom ? column_title.CustomName : column_title.Name;
                            }
                            else if (column.IsExtra)
                            {
                                ColumnTitle = (string)(ColumnType == ClassType.Task ?
                                    (object)file.Task_Enterprise_Extra_Fields[column.FieldType] :
                                    (object)file.Resource_Enterprise_Extra_Fields[column.FieldType]);
                            }
                            else
                            {
                                ColumnTitle = ColumnType == ClassType.Task
                                  ? file.Column_Titles.TASK_COLUMNS[column.FieldType]
                                  : file.Column_Titles.RESOURCE_COLUMNS[column.FieldType];
                            }
                        }
                        else {
                            ColumnTitle = ColumnType == ClassType.Task
                                ? file.Column_Titles.TASK_COLUMNS[column.FieldType]
                                : file.Column_Titles.RESOURCE_COLUMNS[column.FieldType];
                        }
                    }
                }
            }

            m_Format = new StringFormat();
            // Title alignments 1, 2 and 3 map to StringAlignment Near, Center and Far once 1 is
            // subtracted.
            m_Format.Alignment = (StringAlignment)TitleAlignment - 1;

            // Height is whatever m_Height holds when SetTitle runs; above 18 only whole lines are
            // laid out.
            if (Height > 18)
            {
                m_Format.FormatFlags = StringFormatFlags.LineLimit;
            }

            if (TextWrapping)
            {
                // Wrapped columns trim text at word boundaries.
                m_Format.Trimming = StringTrimming.Word;
            }
        }

        #region Style
        /// <summary>
        /// Indexed by alignment minus 1: 1 is left, 2 center, 3 right.
        /// </summary>
        private static readonly string[] sHorizontalAlign = { "left", "center", "right" };

        /// <summary>
        /// Turns a TextStyle into CSS property pairs. It renders a Web Forms TableCell with those
        /// settings, parses its style attribute back out, and adds each pair to styles. column
        /// selects the title alignment instead of the data alignment. With fix, it also decides
        /// whether a background colour is set.
        /// </summary>
        private void GetStyle(TextStyle textStyle, Dictionary<string, string> styles, bool column, bool fix)
        {
            string str = "";
            var ms = new System.IO.MemoryStream();
            var sw = new System.IO.StreamWriter(ms);
            var tw = new System.Web.UI.HtmlTextWriter(sw);

            var cell = new System.Web.UI.WebControls.TableCell();
            cell.Font.Bold = textStyle.Bold;
            cell.Font.Italic = textStyle.Italic;
            cell.Font.Underline = textStyle.Underline;
            cell.Font.Name = textStyle.FontName;
            cell.Font.Size = new System.Web.UI.WebControls.FontUnit(textStyle.FontSize.ToString());
            cell.ForeColor = ConvertMPP.Color(textStyle.CellColor);

            // Background colour is set only for data cells of non-fixed columns; header cells and
            // fixed columns get none.
            if (!column && !fix)
            {
                cell.BackColor = ConvertMPP.Color(textStyle.CellBackColor);
            }

            if (column)
            {
                // Alignment values of 0 or below fall back to left, and values must not exceed 3,
                // the length of sHorizontalAlign.
                cell.Style.Add("text-align", sHorizontalAlign[TitleAlignment - 1 >= 0 ? TitleAlignment - 1 : 0]);
            }
            else
            {
                cell.Style.Add("text-align", sHorizontalAlign[DataAlignment - 1 >= 0 ? DataAlignment - 1 : 0]);
            }
            // Added to every cell: text is clipped to the cell, and spaces and line breaks are
            // kept as written.
            cell.Style.Add("overflow", "hidden");
            cell.Style.Add("white-space", "pre");

            cell.RenderControl(tw);
            // Flushing pushes the writer's buffered output into the memory stream before ToArray
            // reads it.
            sw.Flush();
            str = MPPUtility.getString(ms.ToArray());

            // Takes the text between the first and last double quote, which relies on the style
            // attribute being the only quoted value in the rendered tag.
            int indexq1 = str.IndexOf('"'); int indexq2 = str.LastIndexOf('"');
            str = str.Substring(indexq1 + 1, indexq2 - indexq1 - 1);

            // Splits into "name:value" pieces; empty pieces are dropped, so a trailing semicolon
            // adds no entry.
            string[] list = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string val in list)
            {
                string[] el = val.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                // Dictionary.Add throws on a repeated key, so styles must not already hold any of
                // these properties; each call needs a fresh dictionary.
                styles.Add(el[0], el[1]);
            }
        }
        #endregion
    }

    #endregion

}
