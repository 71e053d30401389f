/*
 * Chooses the text style for one grid or print cell from the view's screen type, the row object
 * and the column. Both GetStyle overloads first sort the row into a task, resource or assignment.
 * They then pick an entry of the view's TextStyles array by the fixed-column flag and the row's
 * flags, and later checks override earlier ones. Highlighting, group headers and a task's own
 * per-view format can override that pick in turn. A null view, a null style array or a screen type
 * without a branch all end in the same built-in Arial style.
 */
using EltaVo;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web
{
    public class TextStyles
    {
        /// <summary>
        /// Grid overload: the field type is read from the GridColumn without a null check, so
        /// column must not be null. The result is never null, because any path that picks nothing,
        /// or picks a null array entry, gets a new default style at the end.
        /// </summary>
        static public TextStyle GetStyle(ViewData view, GridColumn column, object item, bool isFixed)
        {
            TextStyle mStyle = null;
            TextStyle[] mTextStyles = null;
            int mColumnFieldType = 0;
            Task mTask = null;
            Resource mResource = null;
            ResourceAssignment mAssignment = null;

            mColumnFieldType = column.FieldType;

            // Each typed local is set only when the item is of that type and the others stay null;
            // the branches below use this to tell task rows from resource and assignment rows.
            if (item != null)
            {
                if (item is Task)
                {
                    mTask = (Task)item;
                }
                if (item is Resource)
                {
                    mResource = (Resource)item;
                }
                if (item is ResourceAssignment)
                {
                    mAssignment = (ResourceAssignment)item;
                }
            }

            // A null view leaves the style array null and skips the switch entirely, so the
            // default style is returned.
            if (view != null)
                mTextStyles = view.TextStyles;

            if (mTextStyles != null)
            {
                // view cannot be null here, because mTextStyles could only have been filled from
                // it.
                switch (view.ScreenType)
                {
                    // These screen types take nothing from the array, and neither does any screen
                    // type not listed; both reach the default style at the end.
                    case ScreenTypes.TEAM_PLANNER:
                    case ScreenTypes.TASK_ENTRY:
                    case ScreenTypes.RESOURCE_ALLOCATION:
                    case ScreenTypes.TRACKING_GANTT:
                    case ScreenTypes.TIMELINE:
                    case ScreenTypes.DETAIL_GANTT:
                        break;

                    case ScreenTypes.GANTT_CHART:
                        // With isFixed true, every row gets entry 1 whatever its type or flags.
                        if (isFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            // Flags are checked in a fixed order and each match overwrites the
                            // previous one, so the last matching check wins. A task that is both a
                            // summary and marked gets entry 13, and an external task gets entry 15
                            // whatever else it is. This branch reads up to entry 15, so the view's
                            // array needs at least 16 entries.
                            if (mTask != null)
                            {
                                // Example: a milestone that is also critical gets entry 5, and the
                                // critical test below never runs because mStyle is already set.
                                if (mTask.Milestone.Bool)
                                    mStyle = mTextStyles[5];
                                if (mTask.Summary.Bool)
                                    mStyle = mTextStyles[4];
                                if (mTask.UniqueID == 0 || mTask.IsSubproject)
                                    mStyle = mTextStyles[14];
                                if (mTask.Marked.Bool)
                                    mStyle = mTextStyles[13];
                                if (mTask.ExternalTask.Bool)
                                    mStyle = mTextStyles[15];
                                // The critical or normal entry is used only when no flag above
                                // matched, or when the matched entry was itself null.
                                if (mStyle == null)
                                {
                                    if (mTask.Critical.Bool)
                                        mStyle = mTextStyles[3];
                                    else
                                        mStyle = mTextStyles[2];
                                }
                                // Highlighting is keyed by view name and overrides every
                                // flag-based choice, including the critical and normal ones.
                                if (mTask.Highlighted.Contains(view.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }

                                Format mFormat;
                                // mTextStyle stays null unless the format holds a matching or
                                // fallback entry, and in that case the flag-based pick stands.
                                TextStyleEx mTextStyle = null;

                                // The explicit cast accepts a Format or null and throws
                                // InvalidCastException for any other type stored under this view
                                // name.
                                mFormat = (Format)mTask.Styles[view.Name];

                                // A format without text styles is treated the same as no format.
                                bool mHasFormat = mFormat != null && mFormat.HasTextStyles;

                                // A format entry for this column's field type is preferred, and
                                // key 65535 is used only when that key is missing. Example: for a
                                // column with field type 12 and a format holding only key 65535,
                                // the 65535 entry is taken. The entries must be TextStyleEx, or
                                // the casts throw.
                                if (mHasFormat)
                                {
                                    if (mFormat.TextStyles.ContainsKey(mColumnFieldType))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[mColumnFieldType];
                                    else
                                        if (mFormat.TextStyles.ContainsKey(65535))
                                            mTextStyle = (TextStyleEx)mFormat.TextStyles[65535];
                                }

                                // A row with a negative UniqueID and a group style takes that
                                // group style, replacing both the flag and the highlight choice.
                                if (mTask.UniqueID < 0 && mTask.GroupStyle != null)
                                {
                                    mStyle = mTask.GroupStyle.Style;
                                }

                                // The per-column format is applied last, so it overrides even the
                                // group style; a new TextStyle is built from its fields, and this
                                // overload also passes the RGB color flag.
                                if (mTextStyle != null)
                                {
                                    mStyle = new TextStyle(mTextStyle.FontName, mTextStyle.FontSize, mTextStyle.color, mTextStyle.backColor,
                                                            mTextStyle.backPattern, mTextStyle.Bold, mTextStyle.Italic, mTextStyle.Underline, mTextStyle.colorRGB);
                                }
                            }
                        }
                        break;

                    // Resource rows: overallocation picks entry 3 over entry 2, and resources
                    // whose IsNull is true get nothing from the array and fall through to the
                    // default.
                    case ScreenTypes.RESOURCE_SHEET:
                        if (isFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mResource != null && !mResource.IsNull)
                            {
                                if (mResource.Overallocated.Bool)
                                    mStyle = mTextStyles[3];
                                else
                                    mStyle = mTextStyles[2];
                                // Highlighting overrides the overallocation choice, and the group
                                // header style below then overrides highlighting, so a highlighted
                                // group header still shows its group style.
                                if (mResource.Highlighted.Contains(view.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }
                                if (mResource.UniqueID < 0 && mResource.GroupStyle != null) //A resource group header
                                {
                                    mStyle = mResource.GroupStyle.Style;
                                }
                            }
                        }
                        break;

                    // Both blocks below run only for an item that is both an assignment and a
                    // resource. An assignment row gets entry 4 unless its task has a negative
                    // UniqueID and a group style, in which case it takes that style.
                    case ScreenTypes.RESOURCE_SHEET2:
                        if (isFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mAssignment != null)
                            {
                                mStyle = mTextStyles[4];
                                // mAssignment.Task is dereferenced without a check, so every
                                // assignment row shown here must have a task.
                                if (mAssignment.Task.UniqueID < 0 && mAssignment.Task.GroupStyle != null)
                                {
                                    mStyle = mAssignment.Task.GroupStyle.Style;
                                }
                            }
                            // Resource rows follow the same precedence as RESOURCE_SHEET:
                            // overallocation, then highlighting, then the group header style.
                            if (mResource != null && !mResource.IsNull)
                            {
                                if (mResource.Overallocated.Bool)
                                    mStyle = mTextStyles[3];
                                else
                                    mStyle = mTextStyles[2];
                                if (mResource.Highlighted.Contains(view.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }
                                if (mResource.UniqueID < 0 && mResource.GroupStyle != null) //A resource group header
                                {
                                    mStyle = mResource.GroupStyle.Style;
                                }
                            }
                        }
                        break;
                    // Same precedence as the Gantt branch but with different entries: subproject
                    // or UniqueID 0 gets 7, marked gets 6 and external gets 8, so the array needs
                    // at least 9 entries here.
                    case ScreenTypes.TASK_SHEET:
                        if (isFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mTask != null)
                            {
                                // Example: a summary task that is also external ends on entry 8,
                                // and a marked milestone ends on entry 6.
                                if (mTask.Milestone.Bool)
                                    mStyle = mTextStyles[5];
                                if (mTask.Summary.Bool)
                                    mStyle = mTextStyles[4];
                                if (mTask.UniqueID == 0 || mTask.IsSubproject)
                                    mStyle = mTextStyles[7];
                                if (mTask.Marked.Bool)
                                    mStyle = mTextStyles[6];
                                if (mTask.ExternalTask.Bool)
                                    mStyle = mTextStyles[8];
                                if (mStyle == null)
                                {
                                    if (mTask.Critical.Bool)
                                        mStyle = mTextStyles[3];
                                    else
                                        mStyle = mTextStyles[2];
                                }
                                if (mTask.Highlighted.Contains(view.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }

                                // The per-column format lookup and fallback key work exactly as in
                                // the Gantt branch.
                                Format mFormat;
                                TextStyleEx mTextStyle = null;

                                mFormat = (Format)mTask.Styles[view.Name];

                                bool mHasFormat = mFormat != null && mFormat.HasTextStyles;

                                if (mHasFormat)
                                {
                                    if (mFormat.TextStyles.ContainsKey(mColumnFieldType))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[mColumnFieldType];
                                    else
                                        if (mFormat.TextStyles.ContainsKey(65535))
                                            mTextStyle = (TextStyleEx)mFormat.TextStyles[65535];
                                }

                                if (mTask.UniqueID < 0 && mTask.GroupStyle != null)
                                {
                                    mStyle = mTask.GroupStyle.Style;
                                }

                                if (mTextStyle != null)
                                {
                                    // Unlike the Gantt branch, the format style here is built
                                    // without the RGB color flag argument.
                                    mStyle = new TextStyle(mTextStyle.FontName, mTextStyle.FontSize, mTextStyle.color, mTextStyle.backColor,
                                                            mTextStyle.backPattern, mTextStyle.Bold, mTextStyle.Italic, mTextStyle.Underline);
                                }
                            }
                        }
                        break;
                    // Assignment rows get entry 8. Task rows use the task-sheet entries, but there
                    // is no external-task check, so an external task is styled by its other flags.
                    case ScreenTypes.RESOURCE_ALLOCATION_TABLE:
                        if (isFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            // Entry 8 can still be replaced by the task block below only for an
                            // item that is both an assignment and a task.
                            if (mAssignment != null)
                            {
                                mStyle = mTextStyles[8];
                            }

                            if (mTask != null)
                            {
                                if (mTask.Milestone.Bool)
                                    mStyle = mTextStyles[5];
                                if (mTask.Summary.Bool)
                                    mStyle = mTextStyles[4];
                                if (mTask.UniqueID == 0 || mTask.IsSubproject)
                                    mStyle = mTextStyles[7];
                                if (mTask.Marked.Bool)
                                    mStyle = mTextStyles[6];
                                if (mStyle == null)
                                {
                                    if (mTask.Critical.Bool)
                                        mStyle = mTextStyles[3];
                                    else
                                        mStyle = mTextStyles[2];
                                }
                                if (mTask.Highlighted.Contains(view.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }

                                Format mFormat;
                                TextStyleEx mTextStyle = null;

                                mFormat = (Format)mTask.Styles[view.Name];

                                bool mHasFormat = mFormat != null && mFormat.HasTextStyles;

                                if (mHasFormat)
                                {
                                    if (mFormat.TextStyles.ContainsKey(mColumnFieldType))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[mColumnFieldType];
                                    else
                                        if (mFormat.TextStyles.ContainsKey(65535))
                                            mTextStyle = (TextStyleEx)mFormat.TextStyles[65535];
                                }

                                if (mTask.UniqueID < 0 && mTask.GroupStyle != null)
                                {
                                    mStyle = mTask.GroupStyle.Style;
                                }

                                if (mTextStyle != null)
                                {
                                    mStyle = new TextStyle(mTextStyle.FontName, mTextStyle.FontSize, mTextStyle.color, mTextStyle.backColor,
                                                            mTextStyle.backPattern, mTextStyle.Bold, mTextStyle.Italic, mTextStyle.Underline);
                                }
                            }

                        }
                        break;
                    // The cost table uses entry 9 for fixed columns and entry 0 for other resource
                    // rows, so its array needs at least 10 entries; task and assignment rows get
                    // nothing here.
                    case ScreenTypes.COSTTABLE:
                        if (isFixed)
                            mStyle = mTextStyles[9];
                        else
                        {
                            if (mResource != null && !mResource.IsNull)
                            {
                                // An overallocated resource gets a new copy of entry 0 with only
                                // the color argument set to 1, so the shared array entry itself is
                                // left unchanged.
                                if (mResource.Overallocated.Bool)
                                {
                                    TextStyle mNormal = mTextStyles[0];
                                    mStyle = new TextStyle(mNormal.FontName, mNormal.FontSize, 1, mNormal.backColor, mNormal.backPattern, mNormal.Bold, mNormal.Italic, mNormal.Underline);
                                }
                                else
                                    mStyle = mTextStyles[0];
                            }
                        }
                        break;

                }
            }

            // This fallback is reached by a null view, a null array, an unlisted screen type, a
            // row of the wrong kind or a null array entry; each call creates a new instance.
            if (mStyle == null)
                mStyle = new TextStyle("Arial", 7.9f, 0, 16, 1, false, false, false);

            return mStyle;
        }
        /// <summary>
        /// Object-column overload with the row first: a Print.TColumn or a Column supplies the
        /// field type, and any other object, including null, leaves it 0. The selection then
        /// follows the grid overload.
        /// </summary>
        static public TextStyle GetStyle(object mItem, ViewData mView, object mColumn, bool mFixed)
        {
            TextStyle mStyle = null;
            TextStyle[] mTextStyles = null;
            int mColumnFieldType = 0;
            Task mTask = null;
            Resource mResource = null;
            ResourceAssignment mAssignment = null;

            // When the field type stays 0, the format lookup below tries key 0 and then key 65535.
            if (mColumn != null)
            {
                if (mColumn is Print.TColumn)
                {
                    mColumnFieldType = ((Print.TColumn)mColumn).FieldType;
                }
                if (mColumn is Column)
                {
                    mColumnFieldType = ((Column)mColumn).FieldType;
                }
            }

            // As in the grid overload, only the local matching the item's type is set.
            if (mItem != null)
            {
                if (mItem is Task)
                {
                    mTask = (Task)mItem;
                }
                if (mItem is Resource)
                {
                    mResource = (Resource)mItem;
                }
                if (mItem is ResourceAssignment)
                {
                    mAssignment = (ResourceAssignment)mItem;
                }
            }

            // A view whose TextStyles is null returns the default style, just as a null view does.
            if (mView != null)
                mTextStyles = mView.TextStyles;

            if (mTextStyles != null)
            {
                switch (mView.ScreenType)
                {
                    case ScreenTypes.TEAM_PLANNER:
                    case ScreenTypes.TASK_ENTRY:
                    case ScreenTypes.RESOURCE_ALLOCATION:
                    case ScreenTypes.TRACKING_GANTT:
                    case ScreenTypes.TIMELINE:
                    case ScreenTypes.DETAIL_GANTT:
                        break;

                    // Gantt precedence matches the grid overload: later flag checks win,
                    // highlighting beats flags, a group style on a negative-UniqueID row beats
                    // highlighting, and a per-column format beats everything. Example: a
                    // highlighted milestone with no format gets entry 0.
                    case ScreenTypes.GANTT_CHART:
                        if (mFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mTask != null)
                            {
                                if (mTask.Milestone.Bool)
                                    mStyle = mTextStyles[5];
                                if (mTask.Summary.Bool)
                                    mStyle = mTextStyles[4];
                                // A UniqueID of 0 is handled like a subproject and gets entry 14.
                                if (mTask.UniqueID == 0 || mTask.IsSubproject)
                                    mStyle = mTextStyles[14];
                                if (mTask.Marked.Bool)
                                    mStyle = mTextStyles[13];
                                if (mTask.ExternalTask.Bool)
                                    mStyle = mTextStyles[15];
                                if (mStyle == null)
                                {
                                    if (mTask.Critical.Bool)
                                        mStyle = mTextStyles[3];
                                    else
                                        mStyle = mTextStyles[2];
                                }
                                if (mTask.Highlighted.Contains(mView.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }

                                Format mFormat;
                                TextStyleEx mTextStyle = null;

                                // A value other than a Format or null under this view name makes
                                // the cast throw InvalidCastException.
                                mFormat = (Format)mTask.Styles[mView.Name];

                                bool mHasFormat = mFormat != null && mFormat.HasTextStyles;

                                if (mHasFormat)
                                {
                                    if (mFormat.TextStyles.ContainsKey(mColumnFieldType))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[mColumnFieldType];
                                    else
                                        if (mFormat.TextStyles.ContainsKey(65535))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[65535];
                                }

                                // The group style override applies only to rows whose UniqueID is
                                // below zero.
                                if (mTask.UniqueID < 0 && mTask.GroupStyle != null)
                                {
                                    mStyle = mTask.GroupStyle.Style;
                                }

                                if (mTextStyle != null)
                                {
                                    // This overload builds the format style without the RGB color
                                    // flag argument that the grid overload passes.
                                    mStyle = new TextStyle(mTextStyle.FontName, mTextStyle.FontSize, mTextStyle.color, mTextStyle.backColor,
                                                            mTextStyle.backPattern, mTextStyle.Bold, mTextStyle.Italic, mTextStyle.Underline);
                                }
                            }
                        }
                        break;

                    // Overallocated resources take entry 3 and others take entry 2; highlighting
                    // and then a group header style can override that.
                    case ScreenTypes.RESOURCE_SHEET:
                        if (mFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mResource != null && !mResource.IsNull)
                            {
                                if (mResource.Overallocated.Bool)
                                    mStyle = mTextStyles[3];
                                else
                                    mStyle = mTextStyles[2];
                                if (mResource.Highlighted.Contains(mView.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }
                                if (mResource.UniqueID < 0 && mResource.GroupStyle != null) //A resource group header
                                {
                                    mStyle = mResource.GroupStyle.Style;
                                }
                            }
                        }
                        break;
                    // An assignment row starts at entry 4 and switches to its task's group style
                    // when that task has a negative UniqueID and a group style.
                    case ScreenTypes.RESOURCE_SHEET2:
                        if (mFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mAssignment != null)
                            {
                                mStyle = mTextStyles[4];
                                // The assignment's Task must be non-null, since it is read without
                                // a check.
                                if (mAssignment.Task.UniqueID < 0 && mAssignment.Task.GroupStyle != null)
                                {
                                    mStyle = mAssignment.Task.GroupStyle.Style;
                                }
                            }
                            if (mResource != null && !mResource.IsNull)
                            {
                                if (mResource.Overallocated.Bool)
                                    mStyle = mTextStyles[3];
                                else
                                    mStyle = mTextStyles[2];
                                if (mResource.Highlighted.Contains(mView.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }
                                if (mResource.UniqueID < 0 && mResource.GroupStyle != null) //A resource group header
                                {
                                    mStyle = mResource.GroupStyle.Style;
                                }
                            }
                        }
                        break;
                    // Task sheet entries go up to 8, so the array needs at least 9 entries on this
                    // screen.
                    case ScreenTypes.TASK_SHEET:
                        if (mFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mTask != null)
                            {
                                if (mTask.Milestone.Bool)
                                    mStyle = mTextStyles[5];
                                if (mTask.Summary.Bool)
                                    mStyle = mTextStyles[4];
                                if (mTask.UniqueID == 0 || mTask.IsSubproject)
                                    mStyle = mTextStyles[7];
                                if (mTask.Marked.Bool)
                                    mStyle = mTextStyles[6];
                                // An external task ends on entry 8 here no matter which earlier
                                // flags matched.
                                if (mTask.ExternalTask.Bool)
                                    mStyle = mTextStyles[8];
                                if (mStyle == null)
                                {
                                    if (mTask.Critical.Bool)
                                        mStyle = mTextStyles[3];
                                    else
                                        mStyle = mTextStyles[2];
                                }
                                if (mTask.Highlighted.Contains(mView.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }

                                Format mFormat;
                                TextStyleEx mTextStyle = null;

                                mFormat = (Format)mTask.Styles[mView.Name];

                                bool mHasFormat = mFormat != null && mFormat.HasTextStyles;

                                if (mHasFormat)
                                {
                                    if (mFormat.TextStyles.ContainsKey(mColumnFieldType))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[mColumnFieldType];
                                    else
                                        if (mFormat.TextStyles.ContainsKey(65535))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[65535];
                                }

                                if (mTask.UniqueID < 0 && mTask.GroupStyle != null)
                                {
                                    mStyle = mTask.GroupStyle.Style;
                                }

                                if (mTextStyle != null)
                                {
                                    // The format-derived style replaces every earlier choice,
                                    // including the group style.
                                    mStyle = new TextStyle(mTextStyle.FontName, mTextStyle.FontSize, mTextStyle.color, mTextStyle.backColor,
                                                            mTextStyle.backPattern, mTextStyle.Bold, mTextStyle.Italic, mTextStyle.Underline);
                                }
                            }

                        }
                        break;
                    // Assignment rows take entry 8. Task rows follow task-sheet precedence without
                    // the external-task check.
                    case ScreenTypes.RESOURCE_ALLOCATION_TABLE:
                        if (mFixed)
                            mStyle = mTextStyles[1];
                        else
                        {
                            if (mAssignment != null)
                            {
                                mStyle = mTextStyles[8];
                            }

                            if (mTask != null)
                            {
                                // Example: a summary task that is also marked gets entry 6,
                                // because the marked check runs after the summary check.
                                if (mTask.Milestone.Bool)
                                    mStyle = mTextStyles[5];
                                if (mTask.Summary.Bool)
                                    mStyle = mTextStyles[4];
                                if (mTask.UniqueID == 0 || mTask.IsSubproject)
                                    mStyle = mTextStyles[7];
                                if (mTask.Marked.Bool)
                                    mStyle = mTextStyles[6];
                                if (mStyle == null)
                                {
                                    if (mTask.Critical.Bool)
                                        mStyle = mTextStyles[3];
                                    else
                                        mStyle = mTextStyles[2];
                                }
                                if (mTask.Highlighted.Contains(mView.Name))
                                {
                                    mStyle = mTextStyles[0];
                                }

                                Format mFormat;
                                TextStyleEx mTextStyle = null;

                                mFormat = (Format)mTask.Styles[mView.Name];

                                bool mHasFormat = mFormat != null && mFormat.HasTextStyles;

                                if (mHasFormat)
                                {
                                    if (mFormat.TextStyles.ContainsKey(mColumnFieldType))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[mColumnFieldType];
                                    else
                                        if (mFormat.TextStyles.ContainsKey(65535))
                                        mTextStyle = (TextStyleEx)mFormat.TextStyles[65535];
                                }

                                if (mTask.UniqueID < 0 && mTask.GroupStyle != null)
                                {
                                    mStyle = mTask.GroupStyle.Style;
                                }

                                if (mTextStyle != null)
                                {
                                    mStyle = new TextStyle(mTextStyle.FontName, mTextStyle.FontSize, mTextStyle.color, mTextStyle.backColor,
                                                            mTextStyle.backPattern, mTextStyle.Bold, mTextStyle.Italic, mTextStyle.Underline);
                                }
                            }

                        }
                        break;

                }
            }

            // This is the same fallback as in the grid overload, so both overloads return an
            // identical default for unmatched cells.
            if (mStyle == null)
                mStyle = new TextStyle("Arial", 7.9f, 0, 16, 1, false, false, false);

            return mStyle;
        }

    }
}
