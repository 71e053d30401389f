/*
 * Gathers the CSS class names used for grid and usage-view markup as shared static strings. This
 * way the names are written once and must match the stylesheet. Each value repeats its field name,
 * except ColumnIndicatorsImage, whose value is "GridColumnIndicators". Changing a value changes
 * the class that is emitted, but renaming a field does not.
 */
namespace Velvario.Web
{
	/// <summary>
	/// Because these are static readonly rather than const, other assemblies read the values at run
	/// time instead of compiling copies of them.
	/// </summary>
	public static class CssClasses
	{
        public static readonly string ColumnIndicatorsImage = "GridColumnIndicators";
        public static readonly string GridRowCollapsedImage = "GridRowCollapsed";
        public static readonly string GridRowExpandedImage = "GridRowExpanded";
        public static readonly string GridGraphicalIndicators = "GridGraphicalIndicators";

        /// <summary>
        /// Each indicator has its own class, so each can get its own icon in the stylesheet.
        /// </summary>
        public static readonly string GridIndicatorsInflexibleConstraint = "GridIndicatorsInflexibleConstraint";
        public static readonly string GridIndicatorsNotScheduled = "GridIndicatorsNotScheduled";
        public static readonly string GridIndicatorsFlexibleConstraint = "GridIndicatorsFlexibleConstraint";
        public static readonly string GridIndicatorsDeadline = "GridIndicatorsDeadline";
        public static readonly string GridIndicatorsTaskCompleted = "GridIndicatorsTaskCompleted";
        public static readonly string GridIndicatorsTaskNotes = "GridIndicatorsTaskNotes";
        public static readonly string GridIndicatorsHyperlink = "GridIndicatorsHyperlink";
        public static readonly string GridIndicatorsTaskRecurring = "GridIndicatorsTaskRecurring";
        public static readonly string GridIndicatorsSubproject = "GridIndicatorsSubproject";

        /// <summary>
        /// There are three status classes: complete, late and on schedule.
        /// </summary>
        public static readonly string GridStatusTaskComplete = "GridStatusTaskComplete";
        public static readonly string GridStatusTaskLate = "GridStatusTaskLate";
        public static readonly string GridStatusTaskOnSchedule = "GridStatusTaskOnSchedule";

        // Task Usage
        public static readonly string TaskUsageItemRow = "TaskUsageItemRow";
        /// <summary>
        /// Item and Child rows have separate classes, so the two row levels can be styled apart.
        /// </summary>
        public static readonly string TaskUsageChildRow = "TaskUsageChildRow";

        public static readonly string TaskUsageItemCell = "TaskUsageItemCell";
        public static readonly string TaskUsageChildCell = "TaskUsageChildCell";
        /// <summary>
        /// The _NonWorking variants exist only for item cells, not for child cells.
        /// </summary>
        public static readonly string TaskUsageItemCell_NonWorking = "TaskUsageItemCell_NonWorking";

        // Resource Usage
        public static readonly string ResourceUsageItemRow = "ResourceUsageItemRow";
        public static readonly string ResourceUsageChildRow = "ResourceUsageChildRow";

        public static readonly string ResourceUsageItemCell = "ResourceUsageItemCell";
        public static readonly string ResourceUsageChildCell = "ResourceUsageChildCell";
        /// <summary>
        /// This mirrors the Task Usage set above name for name.
        /// </summary>
        public static readonly string ResourceUsageItemCell_NonWorking = "ResourceUsageItemCell_NonWorking";
	}
}
