/*
 * Chooses a TextStyle for an item shown in a view, based on the view's screen type. The item is
 * tested against Task, Resource and ResourceAssignment. A chain of flag checks then picks an entry
 * of the view's TextStyles array, and later checks override earlier ones. For tasks, a per-view
 * Format looked up by view name can supply a field-specific TextStyleEx that overrides every other
 * choice. Both static GetStyle overloads follow this path, keep no state between calls, and fall
 * back to a newly built Arial style when nothing was chosen.
 */
using System;
using System.Linq;
using ValdeTra.Mpp;

namespace Velvario.CommonAppLogic.Useful
{
    /// <summary>
    /// Holds only static lookup methods, so there is nothing to construct or initialise before
    /// calling GetStyle.
    /// </summary>
    public class TextStyles
    {
        /// <summary>
        /// Returns the style for one item in one column of a view; isFixed short-circuits most
        /// cases to a single array entry. Entries from view.TextStyles are returned directly rather
        /// than copied, so any change a caller makes to them shows up in the view's array. The
        /// result is never null, because of the default at the end.
        /// </summary>
        public static ValdeTra.Mpp.TextStyle GetStyle(ViewData view, GridColumn column, object item, bool isFixed)
        {
            // Every local starts out null or zero so that a branch that matches nothing leaves
            // result null, which is what triggers the default style at the end.
            ValdeTra.Mpp.TextStyle result = null;
            ValdeTra.Mpp.TextStyle[] textStyles = null;
            int fieldId = 0;
            Task task = null;
            Resource resource = null;
            ResourceAssignment assignment = null;

            // column is dereferenced without a null check, so a null column throws
            // NullReferenceException here, before the view or item is looked at.
            fieldId = column.FieldType;

            // The three type tests are independent, so the cast locals are filled purely by the
            // runtime type; an item of any other type leaves all three null and gets the default
            // style.
            if (item != null)
            {
                if (item is Task)
                    task = (Task)item;
                if (item is Resource)
                    resource = (Resource)item;
                if (item is ResourceAssignment)
                    assignment = (ResourceAssignment)item;
            }

            if (view != null)
            {
                textStyles = view.TextStyles;
            }

            // The switch runs only when the view supplied a non-null array, which also guarantees
            // view is non-null when ScreenType and Name are read inside the cases.
            if (textStyles != null)
            {
                // Screen types not listed as cases leave result null, and so do the cases that
                // only break; both end at the default style.
                switch (view.ScreenType)
                {
                    case ScreenTypes.Calendar:
                        break;
                    // The Gantt case reads indices up to 15, so the view's array needs at least 16
                    // entries here or indexing throws IndexOutOfRangeException.
                    case ScreenTypes.Gantt:

                        // When isFixed is set, entry 1 is used whatever the item is, and none of
                        // the task flags below are consulted.
                        if (isFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            // A non-task item in a Gantt view keeps result null and so receives
                            // the default style.
                            if (task != null)
                            {
                                // These checks are not else-if, so the last true one wins. For
                                // example, a task that is both summary and marked ends on entry
                                // 13; critical status is then ignored because result is already
                                // set.
                                if (task.Milestone.Bool == true)
                                    result = textStyles[5];
                                if (task.Summary.Bool == true)
                                    result = textStyles[4];

                                // UniqueID 0 and subproject tasks share entry 14; marked and
                                // external tasks checked afterwards still override it.
                                if (task.UniqueID == 0 || task.IsSubproject == true)
                                    result = textStyles[14];
                                if (task.Marked.Bool == true)
                                    result = textStyles[13];
                                if (task.ExternalTask.Bool == true)
                                    result = textStyles[15];

                                // Critical versus non-critical (entries 3 and 2) only decides the
                                // style when none of the flags above matched.
                                if (result == null)
                                {
                                    if (task.Critical.Bool == true)
                                        result = textStyles[3];
                                    else
                                        result = textStyles[2];
                                }

                                // Highlighted holds view names, so a task can be highlighted in
                                // one view and not another; when it is, entry 0 replaces every
                                // flag-based choice.
                                if (task.Highlighted.Contains(view.Name))
                                {
                                    result = textStyles[0];
                                }

                                // The Format is looked up by the view's name and may be null;
                                // HasTextStyles must also be true before its dictionary is read.
                                Format f = (Format)task.Styles[view.Name];
                                bool HasStyledText = f != null && f.HasTextStyles;

				 TextStyleEx  fieldTextStyle = null;
                                if (HasStyledText)
                                {
                                    // A style stored under the column's own field id takes
                                    // priority; the entry keyed 0xFFFF is used only when no
                                    // field-specific entry exists.
                                    if (f.TextStyles.ContainsKey(fieldId))
                                        fieldTextStyle =  (TextStyleEx)f.TextStyles[fieldId];
                                    else if (f.TextStyles.ContainsKey(0xFFFF))
                                        fieldTextStyle =  (TextStyleEx)f.TextStyles[0xFFFF];

                                }

                                // A negative UniqueID with a group style replaces the flag and
                                // highlight choices, though a field text style found above still
                                // wins.
                                if (task.UniqueID < 0 && task.GroupStyle != null)
                                {
                                    result = task.GroupStyle.Style;
                                }

                                // The per-field style is applied last and so overrides everything
                                // before it. A new TextStyle is built from its values, including
                                // colorRGB, rather than returning the TextStyleEx itself.
                                if (fieldTextStyle != null)  {
                                    result = new ValdeTra.Mpp.TextStyle(fieldTextStyle.FontName, fieldTextStyle.FontSize, fieldTextStyle.color, fieldTextStyle.backColor, fieldTextStyle.backPattern, fieldTextStyle.Bold, fieldTextStyle.Italic, fieldTextStyle.Underline,fieldTextStyle.colorRGB );
                                }
                            }
                        }
                        break;
                    // Resource views ignore tasks and assignments; a null resource or one whose
                    // IsNull is true leaves result null.
                    case ScreenTypes.ResourceCalendar:
                        if (isFixed)
                        {
                            result = textStyles[1];
                        }
                        else if ((resource != null) && !resource.IsNull)
                        {
                            // Overallocation picks entry 3 and otherwise entry 2; the highlight
                            // and group checks below can still replace that choice.
                            if (resource.Overallocated.Bool)
                            {
                                result = textStyles[3];
                            }
                            else
                            {
                                result = textStyles[2];
                            }
                            if (resource.Highlighted.Contains(view.Name))
                            {
                                result = textStyles[0];
                            }
                            // The group style check runs last here, so for a negative UniqueID it
                            // overrides even a highlighted resource.
                            if (resource.UniqueID < 0 && resource.GroupStyle != null)
                            {
                                result = resource.GroupStyle.Style;
                            }
                        }
                        break;

                    // Both the assignment block and the resource block can run for the same item;
                    // when both do, the resource block runs second and its choice wins.
                    case ScreenTypes.ResourceGraph:
                        if (isFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            if (assignment != null)
                            {
                                // An assignment starts on entry 4 and only takes a group style
                                // when the assignment's Task has a negative UniqueID and a
                                // non-null GroupStyle.
                                result = textStyles[4];
                                if (assignment.Task.UniqueID < 0 && assignment.Task.GroupStyle != null)
                                {
                                    result = assignment.Task.GroupStyle.Style;
                                }
                            }
                            // Same precedence as the resource calendar: overallocation, then
                            // highlight, then group style, each later match replacing the earlier
                            // one.
                            if ((resource != null) && !resource.IsNull)
                            {
                                if (resource.Overallocated.Bool)
                                {
                                    result = textStyles[3];
                                }
                                else
                                {
                                    result = textStyles[2];
                                }
                                if (resource.Highlighted.Contains(view.Name))
                                {
                                    result = textStyles[0];
                                }
                                if (resource.UniqueID < 0 && resource.GroupStyle != null)
                                {
                                    result = resource.GroupStyle.Style;
                                }
                            }
                        }
                        break;

                    // Follows the Gantt sequence but with entries 7, 6 and 8 for the subproject,
                    // marked and external flags, so the array needs at least 9 entries here.
                    case ScreenTypes.Sheet:
                        if (isFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            if (task != null)
                            {
                                if (task.Milestone.Bool == true)
                                    result = textStyles[5];
                                if (task.Summary.Bool == true)
                                    result = textStyles[4];

                                if (task.UniqueID == 0 || task.IsSubproject == true)
                                    result = textStyles[7];
                                if (task.Marked.Bool == true)
                                    result = textStyles[6];
                                if (task.ExternalTask.Bool == true)
                                    result = textStyles[8];

                                if (result == null)
                                {
                                    if (task.Critical.Bool == true)
                                        result = textStyles[3];
                                    else
                                        result = textStyles[2];
                                }

                                if (task.Highlighted.Contains(view.Name))
                                {
                                    result = textStyles[0];
                                }

                                // Same per-view Format lookup as in Gantt: field id first, then
                                // the 0xFFFF entry.
                                Format f = (Format)task.Styles[view.Name];
                                bool HasStyledText = f != null && f.HasTextStyles;

                                TextStyleEx tr = null; 
                                if (HasStyledText)
                                {
                                    if (f.TextStyles.ContainsKey(fieldId))
                                        tr = (TextStyleEx)f.TextStyles[fieldId];
                                    else if (f.TextStyles.ContainsKey(0xFFFF))
                                        tr = (TextStyleEx)f.TextStyles[0xFFFF];

                                }

                                if (task.UniqueID < 0 && task.GroupStyle != null)
                                {
                                    result = task.GroupStyle.Style;
                                }

                                // This copy uses the eight-argument constructor, so unlike the
                                // Gantt branch it does not pass colorRGB.
                                if (tr != null)
                                {
                                    result = new ValdeTra.Mpp.TextStyle(tr.FontName, tr.FontSize, tr.color, tr.backColor, tr.backPattern, tr.Bold, tr.Italic, tr.Underline);
                                }
                            }
                        }
                        break;

                    // Task usage handles both assignments and tasks. An assignment-only item gets
                    // entry 8, while a task goes through the flag chain below.
                    case ScreenTypes.Task_Usage:
                        if (isFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            if (assignment != null)
                            {
                                result = textStyles[8];
                            }

                            if (task != null)
                            {
                                if (task.Milestone.Bool == true)
                                    result = textStyles[5];
                                if (task.Summary.Bool == true)
                                    result = textStyles[4];

                                // There is no external task check in this case, so entry 8 is
                                // reached only through the assignment branch above.
                                if (task.UniqueID == 0 || task.IsSubproject == true)
                                    result = textStyles[7];
                                if (task.Marked.Bool == true)
                                    result = textStyles[6];

                                if (result == null)
                                {
                                    if (task.Critical.Bool == true)
                                        result = textStyles[3];
                                    else
                                        result = textStyles[2];
                                }

                                if (task.Highlighted.Contains(view.Name))
                                {
                                    result = textStyles[0];
                                }

                                Format f = (Format)task.Styles[view.Name];
                                bool HasStyledText = f != null && f.HasTextStyles;

                                TextStyleEx tr = null;
                                if (HasStyledText)
                                {
                                    if (f.TextStyles.ContainsKey(fieldId))
                                        tr = (TextStyleEx)f.TextStyles[fieldId];
                                    else if (f.TextStyles.ContainsKey(0xFFFF))
                                        tr = (TextStyleEx)f.TextStyles[0xFFFF];

                                }

                                // The group style and then the field style can still override the
                                // flag and highlight choice, in the same order as the other task
                                // views.
                                if (task.UniqueID < 0 && task.GroupStyle != null)
                                {
                                    result = task.GroupStyle.Style;
                                }

                                if (tr != null)
                                {
                                    result = new ValdeTra.Mpp.TextStyle(tr.FontName, tr.FontSize, tr.color, tr.backColor, tr.backPattern, tr.Bold, tr.Italic, tr.Underline);
                                }
                            }
                        }
                        break;

                    case ScreenTypes.Resource_Usage:
                        // Fixed items in this view use entry 9 instead of entry 1, so the array
                        // needs at least 10 entries when isFixed is set.
                        if (isFixed)
                        {
                            result = textStyles[9];
                        }
                        else
                        {
                            // Only resources are styled here, and both overallocated and normal
                            // resources start from entry 0.
                            if ((resource != null) && (!resource.IsNull))
                            {
                                // An overallocated resource gets a new TextStyle copied from entry
                                // 0 with the third constructor argument set to 1. Because it is a
                                // new object, the shared entry 0 in the array is left unchanged.
                                if (resource.Overallocated.Bool)
                                {
                                    TextStyle r = textStyles[0];
                                    result = new TextStyle(r.FontName, r.FontSize, 1, r.backColor, r.backPattern, r.Bold, r.Italic, r.Underline);
                                }
                                else
                                {
                                    result = textStyles[0];
                                }
                            }
                        }
                        break;

                    // These screen types break without choosing anything, so they always return
                    // the default style.
                    case ScreenTypes.Resource_Sheet:
                        break;

                    case ScreenTypes.Box:
                        break;

                    case ScreenTypes.ResultsChart:
                        break;

                    case ScreenTypes.ResultsGraph:
                        break;

                }
            }
            // Reached for unmatched screen types, null views or arrays, unsupported items and
            // non-fixed items no branch handled. A new instance is built on each call, so callers
            // never share this default object.
            if (result == null)
            {
                result = new TextStyle("Arial", 7.9f, 0, 16, 1, false, false, false);
            }

            return result;
        }

        /// <summary>
        /// Same selection as the other overload, but the item comes first and the column arrives as
        /// object. A null column is allowed and leaves fieldId at 0, so the Format lookup then
        /// checks key 0 before 0xFFFF.
        /// </summary>
        public static ValdeTra.Mpp.TextStyle GetStyle(object mItem, ValdeTra.Mpp.ViewData mView, object mColumn, bool mFixed)
        {
            ValdeTra.Mpp.TextStyle result = null;
            ValdeTra.Mpp.TextStyle[] textStyles = null;
            int fieldId = 0;

            ValdeTra.Mpp.Task task = null;
            ValdeTra.Mpp.Resource resource = null;
            ValdeTra.Mpp.ResourceAssignment assignment = null;

            // Unlike the other overload, a missing column does not throw; the field lookup simply
            // uses 0.
            if(mColumn != null)
            {
                // The explicit cast throws InvalidCastException when mColumn is non-null but not a
                // Column.
                fieldId = ((ValdeTra.Mpp.Column)mColumn).FieldType;
            }
            // As in the other overload, each type test sets its own local, and unrecognised items
            // leave all three null.
            if (mItem != null)
            {
                if(mItem is ValdeTra.Mpp.Task)
                    task = (ValdeTra.Mpp.Task)mItem;
                if(mItem is ValdeTra.Mpp.Resource)    
                    resource = (ValdeTra.Mpp.Resource)mItem;
                if(mItem is ValdeTra.Mpp.ResourceAssignment)
                    assignment = (ValdeTra.Mpp.ResourceAssignment)mItem;

            }
            if (mView != null)
            {
                textStyles = mView.TextStyles;
            }

            // mView is non-null whenever this block runs, because textStyles can only be filled
            // from it.
            if (textStyles != null)
            {
                // This switch has no Resource_Usage, Resource_Sheet, Box or chart cases, so those
                // screen types fall through to the default style in this overload.
                switch (mView.ScreenType)
                {
                    case ValdeTra.Mpp.ScreenTypes.Calendar:
                        break;
                    // Same Gantt precedence as the first overload: flags, then critical status,
                    // then highlight, then group style, then field style.
                    case ValdeTra.Mpp.ScreenTypes.Gantt:

                        if (mFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            if (task != null)
                            {
                                if (task.Milestone.Bool == true)
                                    result = textStyles[5];
                                if (task.Summary.Bool == true)
                                    result = textStyles[4];

                                if (task.UniqueID == 0 || task.IsSubproject == true)
                                    result = textStyles[14];
                                if (task.Marked.Bool == true)
                                    result = textStyles[13];
                                if (task.ExternalTask.Bool == true)
                                    result = textStyles[15];

                                if (result == null)
                                {
                                    if (task.Critical.Bool == true)
                                        result = textStyles[3];
                                    else
                                        result = textStyles[2];
                                }

                                if (task.Highlighted.Contains(mView.Name))
                                {
                                    result = textStyles[0];
                                }

                                ValdeTra.Mpp.Format f = (Format)task.Styles[mView.Name];
                                bool HasStyledText = f != null && f.HasTextStyles;

                                ValdeTra.Mpp.TextStyleEx fieldTextStyle = null;
                                if (HasStyledText)
                                {
                                    if (f.TextStyles.ContainsKey(fieldId))
                                        fieldTextStyle = (TextStyleEx)f.TextStyles[fieldId];
                                    else if (f.TextStyles.ContainsKey(0xFFFF))
                                        fieldTextStyle = (TextStyleEx)f.TextStyles[0xFFFF];

                                }

                                if (task.UniqueID < 0 && task.GroupStyle != null)
                                {
                                    result = task.GroupStyle.Style;
                                }

                                // Built with eight arguments, so colorRGB from the TextStyleEx is
                                // not carried over in this overload's Gantt branch.
                                if (fieldTextStyle != null)
                                {
                                    result = new ValdeTra.Mpp.TextStyle(fieldTextStyle.FontName, fieldTextStyle.FontSize, fieldTextStyle.color, fieldTextStyle.backColor, fieldTextStyle.backPattern, fieldTextStyle.Bold, fieldTextStyle.Italic, fieldTextStyle.Underline);
                                }
                            }
                        }
                        break;

                    // Resource calendar precedence matches the first overload: overallocation,
                    // then highlight, then the group style for a negative UniqueID.
                    case ValdeTra.Mpp.ScreenTypes.ResourceCalendar:

                        if (mFixed)
                        {
                            result = textStyles[1];
                        }
                        else if ((resource != null) && !resource.IsNull)
                        {
                            if (resource.Overallocated.Bool)
                            {
                                result = textStyles[3];
                            }
                            else
                            {
                                result = textStyles[2];
                            }
                            if (resource.Highlighted.Contains(mView.Name))
                            {
                                result = textStyles[0];
                            }
                            if (resource.UniqueID < 0 && resource.GroupStyle != null)
                            {
                                result = resource.GroupStyle.Style;
                            }
                        }
                        break;

                    // When the item yields both an assignment and a resource, the resource block
                    // runs after the assignment block and decides the result.
                    case ValdeTra.Mpp.ScreenTypes.ResourceGraph:
                        if (mFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            if (assignment != null)
                            {
                                result = textStyles[4];
                                if (assignment.Task.UniqueID < 0 && assignment.Task.GroupStyle != null)
                                {
                                    result = assignment.Task.GroupStyle.Style;
                                }
                            }
                            if ((resource != null) && !resource.IsNull)
                            {
                                if (resource.Overallocated.Bool)
                                {
                                    result = textStyles[3];
                                }
                                else
                                {
                                    result = textStyles[2];
                                }
                                if (resource.Highlighted.Contains(mView.Name))
                                {
                                    result = textStyles[0];
                                }
                                if (resource.UniqueID < 0 && resource.GroupStyle != null)
                                {
                                    result = resource.GroupStyle.Style;
                                }
                            }
                        }
                        break;

                    // Sheet indices 7, 6 and 8 replace Gantt's 14, 13 and 15; the remaining
                    // precedence is unchanged.
                    case ValdeTra.Mpp.ScreenTypes.Sheet:
                        if (mFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            if (task != null)
                            {
                                if (task.Milestone.Bool == true)
                                    result = textStyles[5];
                                if (task.Summary.Bool == true)
                                    result = textStyles[4];

                                if (task.UniqueID == 0 || task.IsSubproject == true)
                                    result = textStyles[7];
                                if (task.Marked.Bool == true)
                                    result = textStyles[6];
                                if (task.ExternalTask.Bool == true)
                                    result = textStyles[8];

                                if (result == null)
                                {
                                    if (task.Critical.Bool == true)
                                        result = textStyles[3];
                                    else
                                        result = textStyles[2];
                                }

                                if (task.Highlighted.Contains(mView.Name))
                                {
                                    result = textStyles[0];
                                }

                                // f1 is only a local name; the lookup is the same view-name Format
                                // check with the field id tried first and then 0xFFFF.
                                ValdeTra.Mpp.Format f1 = (Format)task.Styles[mView.Name];
                                bool HasStyledText = f1 != null && f1.HasTextStyles;

                                ValdeTra.Mpp.TextStyleEx tr = null;
                                if (HasStyledText)
                                {
                                    if (f1.TextStyles.ContainsKey(fieldId))
                                        tr = (TextStyleEx)f1.TextStyles[fieldId];
                                    else if (f1.TextStyles.ContainsKey(0xFFFF))
                                        tr = (TextStyleEx)f1.TextStyles[0xFFFF];

                                }

                                if (task.UniqueID < 0 && task.GroupStyle != null)
                                {
                                    result = task.GroupStyle.Style;
                                }

                                if (tr != null)
                                {
                                    result = new ValdeTra.Mpp.TextStyle(tr.FontName, tr.FontSize, tr.color, tr.backColor, tr.backPattern, tr.Bold, tr.Italic, tr.Underline);
                                }
                            }
                        }
                        break;

                    // Same as the first overload's task usage case: entry 8 for an assignment-only
                    // item, otherwise the task flag chain without an external task check.
                    case ValdeTra.Mpp.ScreenTypes.Task_Usage:
                        if (mFixed)
                        {
                            result = textStyles[1];
                        }
                        else
                        {
                            if (assignment != null)
                            {
                                result = textStyles[8];
                            }

                            if (task != null)
                            {
                                if (task.Milestone.Bool == true)
                                    result = textStyles[5];
                                if (task.Summary.Bool == true)
                                    result = textStyles[4];

                                if (task.UniqueID == 0 || task.IsSubproject == true)
                                    result = textStyles[7];
                                if (task.Marked.Bool == true)
                                    result = textStyles[6];

                                if (result == null)
                                {
                                    if (task.Critical.Bool == true)
                                        result = textStyles[3];
                                    else
                                        result = textStyles[2];
                                }

                                if (task.Highlighted.Contains(mView.Name))
                                {
                                    result = textStyles[0];
                                }

                                // With a null column, fieldId is 0 here, so a Format entry stored
                                // under key 0 is preferred over the 0xFFFF entry.
                                ValdeTra.Mpp.Format f2 = (Format)task.Styles[mView.Name];
                                bool HasStyledText = f2 != null && f2.HasTextStyles;

                                ValdeTra.Mpp.TextStyleEx tr = null;
                                if (HasStyledText)
                                {
                                    if (f2.TextStyles.ContainsKey(fieldId))
                                        tr = (TextStyleEx)f2.TextStyles[fieldId];
                                    else if (f2.TextStyles.ContainsKey(0xFFFF))
                                        tr = (TextStyleEx)f2.TextStyles[0xFFFF];

                                }

                                if (task.UniqueID < 0 && task.GroupStyle != null)
                                {
                                    result = task.GroupStyle.Style;
                                }

                                if (tr != null)
                                {
                                    result = new ValdeTra.Mpp.TextStyle(tr.FontName, tr.FontSize, tr.color, tr.backColor, tr.backPattern, tr.Bold, tr.Italic, tr.Underline);
                                }
                            }
                        }
                        break;
                }
            }
            // Same fallback as the first overload; it also covers every screen type this switch
            // does not list.
            if (result == null)
            {
                result = new TextStyle("Arial", 7.9f, 0, 16, 1, false, false, false);
            }

            return result;
        }
    }
}
