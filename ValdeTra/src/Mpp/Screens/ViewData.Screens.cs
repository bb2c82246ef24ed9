using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Bar placement of a Gantt view: the height of a task bar in pixels.
    /// </summary>
    public partial class GanttLayout
    {
        public int BarHeight { get; set; } = 12;
    }

    /// <summary>
    /// A bar style of a Gantt view: the fields whose text is written left, right, above, below
    /// and inside the bar (65535 for none).
    /// </summary>
    public class BarStyleGanttChart
    {
        public const int NoField = 65535;

        /// <summary>The style's name ("Task", "Milestone", ...).</summary>
        public string Style_Name { get; set; } = "";
        /// <summary>Gantt row of the bar (0 the first).</summary>
        public int Style_Row { get; set; }
        /// <summary>The tasks the style is for and not for (Task.StyleTaskFlags).</summary>
        public long Style_ShowForTasks { get; set; }
        public long Style_HideForTasks { get; set; }
        /// <summary>The date fields the bar runs from and to.</summary>
        public int Style_From { get; set; } = FieldConstants.TASK_START;
        public int Style_To { get; set; } = FieldConstants.TASK_FINISH;
        public int Start_Shape { get; set; }
        public int Start_Type { get; set; }
        public int Start_Color { get; set; }
        public int Middle_Shape { get; set; }
        public int Middle_Pattern { get; set; }
        public int Middle_Color { get; set; }
        public int End_Shape { get; set; }
        public int End_Type { get; set; }
        public int End_Color { get; set; }
        /// <summary>Kind of bar (2 split bars).</summary>
        public int Bar_Type { get; set; }
        /// <summary>RGB of the colours that are not colour indexes.</summary>
        public int Color_RGB { get; set; }

        public int Bar_Left { get; set; } = NoField;
        public int Bar_Right { get; set; } = NoField;
        public int Bar_Top { get; set; } = NoField;
        public int Bar_Bottom { get; set; } = NoField;
        public int Bar_Inside { get; set; } = NoField;

        public BarStyleGanttChart Copy()
        {
            return (BarStyleGanttChart)MemberwiseClone();
        }
    }

    /// <summary>A bar style set on one task.</summary>
    public partial class BarStyleGanttChartEx : BarStyleGanttChart
    {
        public BarStyleGanttChartEx()
        {
        }

        public BarStyleGanttChartEx(int startShape, int startType, int startColor, int middleShape, int middlePattern, int middleColor, int endShape, int endType, int endColor,
            int barLeft, int barRight, int barTop, int barBottom, int barInside, int barType, int colorRGB)
        {
            Start_Shape = startShape;
            Start_Type = startType;
            Start_Color = startColor;
            Middle_Shape = middleShape;
            Middle_Pattern = middlePattern;
            Middle_Color = middleColor;
            End_Shape = endShape;
            End_Type = endType;
            End_Color = endColor;
            Bar_Left = barLeft;
            Bar_Right = barRight;
            Bar_Top = barTop;
            Bar_Bottom = barBottom;
            Bar_Inside = barInside;
            Bar_Type = barType;
            Color_RGB = colorRGB;
        }
    }

    public partial class ViewData
    {
        public const int NoSort = 65535;

        public Table Table { get; set; }
        public Timescale Timescale { get; set; } = new Timescale();
        public GanttLayout GLayout { get; set; } = new GanttLayout();
        public int MinRowHeight { get; set; } = 18;
        public bool InCollaboration { get; set; }
        /// <summary>The view's filter; null shows every item.</summary>
        public Filter Filter { get; set; }
        public AutoFilter AutoFilter { get; set; } = new AutoFilter();
        /// <summary>The view's sort: up to three fields, and whether tasks stay under their summaries.</summary>
        public Sort Sort { get; set; } = new Sort();
        public int Sort_Criteria_1 { get { return Sort.Sort_Criteria_1; } set { Sort.Sort_Criteria_1 = value; } }
        public int Sort_Criteria_2 { get { return Sort.Sort_Criteria_2; } set { Sort.Sort_Criteria_2 = value; } }
        public int Sort_Criteria_3 { get { return Sort.Sort_Criteria_3; } set { Sort.Sort_Criteria_3 = value; } }
        public bool Sort_Criteria_1_Ascending { get { return Sort.Sort_Criteria_1_Ascending; } set { Sort.Sort_Criteria_1_Ascending = value; } }
        public bool Sort_Criteria_2_Ascending { get { return Sort.Sort_Criteria_2_Ascending; } set { Sort.Sort_Criteria_2_Ascending = value; } }
        public bool Sort_Criteria_3_Ascending { get { return Sort.Sort_Criteria_3_Ascending; } set { Sort.Sort_Criteria_3_Ascending = value; } }
        /// <summary>Field whose rows are shaded alternately (65535 for none).</summary>
        public int Alternate_Criteria { get; set; } = NoSort;
        public ArrayList BarStyles { get; set; } = new ArrayList();

        /// <summary>The tasks the view shows, in display order.</summary>
        public ArrayList AllTasks { get; set; } = new ArrayList();
        /// <summary>The file's tasks that pass the view's filter, sorted.</summary>
        public ArrayList AllFiltredTasks { get; set; } = new ArrayList();
        /// <summary>The resources the view shows, in display order.</summary>
        public ArrayList AllResources { get; set; } = new ArrayList();

        /// <summary>Resource screens list resources; the others tasks.</summary>
        public ClassType ItemsType
        {
            get
            {
                switch (ScreenType)
                {
                    case ScreenTypes.ResourceSheet:
                    case ScreenTypes.ResourceUsage:
                    case ScreenTypes.ResourceGraph:
                    case ScreenTypes.ResourceForm:
                    case ScreenTypes.ResourceCalendar:
                    case ScreenTypes.ResourceAllocation:
                    case ScreenTypes.Resources:
                        return ClassType.Resource;
                    default:
                        return ClassType.Task;
                }
            }
        }

        /// <summary>
        /// Takes the file's tasks and resources: those passing the filter (and the auto filter),
        /// sorted by the sort criteria when the view has them. The app's own list of the items
        /// (AllItems) is dropped.
        /// </summary>
        public void Fill(MPPFile file, string viewName)
        {
            mFile = file;
            AllItems = null;
            AllFiltredTasks = new ArrayList();
            foreach (Task task in file.AllTasks)
            {
                if (task != null && Shows(task))
                    AllFiltredTasks.Add(task);
            }
            SortItems(AllFiltredTasks);
            AllResources = new ArrayList();
            foreach (Resource resource in file.AllResources)
            {
                if (resource != null && Shows(resource))
                    AllResources.Add(resource);
            }
            SortItems(AllResources);
        }

        bool Shows(object item)
        {
            bool taskItem = item is Task;
            if (Filter != null && (Filter.Type == ClassType.Task) == taskItem && !Filter.Passes(item))
                return false;
            return AutoFilter.Passes(item);
        }

        /// <summary>
        /// Orders the items by the sort criteria. Tasks that keep the outline structure are
        /// ordered among their siblings only, each summary staying above its subtasks.
        /// </summary>
        internal void SortItems(ArrayList items)
        {
            int[] criteria = { Sort_Criteria_1, Sort_Criteria_2, Sort_Criteria_3 };
            if (criteria.All(c => c == NoSort) || items.Count < 2)
                return;
            List<object> list = items.Cast<object>().ToList();
            List<object> result;
            if (Sort.KeepOutlineStructure && list.All(i => i is Task))
            {
                HashSet<object> shown = new HashSet<object>(list);
                result = new List<object>();
                // Top-level items are those whose summary is not listed; each is followed by its
                // listed subtasks, sorted in turn.
                AppendSorted(list.Where(i => ((Task)i).ParentTask == null || !shown.Contains(((Task)i).ParentTask)).ToList(), shown, result);
            }
            else
                result = Ordered(list);
            items.Clear();
            foreach (object item in result)
                items.Add(item);
        }

        void AppendSorted(List<object> siblings, HashSet<object> shown, List<object> result)
        {
            foreach (object item in Ordered(siblings))
            {
                result.Add(item);
                AppendSorted(((Task)item).ChildTasks.Where(shown.Contains).Cast<object>().ToList(), shown, result);
            }
        }

        List<object> Ordered(List<object> items)
        {
            int[] criteria = { Sort_Criteria_1, Sort_Criteria_2, Sort_Criteria_3 };
            bool[] ascending = { Sort_Criteria_1_Ascending, Sort_Criteria_2_Ascending, Sort_Criteria_3_Ascending };
            IOrderedEnumerable<object> order = null;
            for (int i = 0; i < criteria.Length; i++)
            {
                if (criteria[i] == NoSort)
                    continue;
                int field = criteria[i];
                Func<object, object> key = item => SortKey(item, field);
                order = order == null
                    ? (ascending[i] ? items.OrderBy(key, SortKeyComparer.Instance) : items.OrderByDescending(key, SortKeyComparer.Instance))
                    : (ascending[i] ? order.ThenBy(key, SortKeyComparer.Instance) : order.ThenByDescending(key, SortKeyComparer.Instance));
            }
            return order == null ? items : order.ToList();
        }

        /// <summary>
        /// A number when the field's text is one, else the text; a task's dates, durations, work
        /// and percentages sort by their value, not by their text ("3/20/25" is after "3/3/25",
        /// "2 hrs" before "1 day", "50%" before "100%").
        /// </summary>
        object SortKey(object item, int field)
        {
            object value = item is Task ? MPPFields.GetTaskPropertyValue(field, (Task)item) : null;
            if (value is MPPDate)
                return (decimal)((MPPDate)value).Date.Ticks;
            if (value is MPPDuration)
                return (decimal)((MPPDuration)value).Span().TotalMinutes;
            if (value is MPPWork)
                return (decimal)((MPPWork)value).Span().TotalMinutes;
            if (value is MPPPercent)
                return ((MPPPercent)value).Percent;
            string text = item is Task
                ? ((Task)item).GetTaskFieldText(field, 0, mFile.Lang)
                : ((Resource)item).GetResourceFieldText(field, 0, mFile.Lang);
            decimal number;
            if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
                return number;
            return text;
        }

        class SortKeyComparer : IComparer<object>
        {
            public static readonly SortKeyComparer Instance = new SortKeyComparer();

            public int Compare(object x, object y)
            {
                if (x is decimal && y is decimal)
                    return ((decimal)x).CompareTo((decimal)y);
                if (x is decimal)
                    return -1;
                if (y is decimal)
                    return 1;
                return string.Compare((string)x, (string)y, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        #region Text styles of items

        static Hashtable StylesOf(object item)
        {
            if (item is Task)
                return ((Task)item).Styles;
            if (item is Resource)
                return ((Resource)item).Styles;
            return null;
        }

        Format FormatOf(object item, bool create)
        {
            Hashtable styles = StylesOf(item);
            if (styles == null)
                return null;
            Format format = styles.ContainsKey(Name) ? (Format)styles[Name] : null;
            if (format == null && create)
            {
                format = new Format();
                styles[Name] = format;
            }
            return format;
        }

        /// <summary>
        /// The style an item's field (or, with 65535, its row) is drawn with: its own style in this
        /// view, or the view's style.
        /// </summary>
        public TextStyleEx GetItemTextStyle(object item, int field)
        {
            Format format = FormatOf(item, false);
            if (format != null)
            {
                TextStyleEx own = format.TextStyles[field] as TextStyleEx;
                if (own == null && field != Format.AllFields)
                    own = format.TextStyles[Format.AllFields] as TextStyleEx;
                if (own != null && !own.Cleared)
                    return own;
            }
            return new TextStyleEx(TextStyles[0]);
        }

        public void SetItemTextStyle(object item, TextStyleEx style, int field)
        {
            Format format = FormatOf(item, true);
            if (format != null)
                format.SetTextStyle(style, field);
        }

        /// <summary>Changes one part of the item's style.</summary>
        public void UpdateItemTextStyle(object item, TextStyleFields part, object value, int field)
        {
            TextStyleEx style = new TextStyleEx(GetItemTextStyle(item, field));
            switch (part)
            {
                case TextStyleFields.FontName: style.FontName = (string)value; break;
                case TextStyleFields.FontSize: style.FontSize = Convert.ToSingle(value, CultureInfo.InvariantCulture); break;
                case TextStyleFields.Bold: style.Bold = (bool)value; break;
                case TextStyleFields.Italic: style.Italic = (bool)value; break;
                case TextStyleFields.Underline: style.Underline = (bool)value; break;
                case TextStyleFields.Strikethrough: style.Strikethrough = (bool)value; break;
                case TextStyleFields.Color: style.color = Convert.ToInt32(value, CultureInfo.InvariantCulture); style.isTextColorUnset = false; break;
                case TextStyleFields.BackColor: style.backColor = Convert.ToInt32(value, CultureInfo.InvariantCulture); style.isBackColorUnset = false; break;
                case TextStyleFields.BackPattern: style.backPattern = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
            }
            style.isStyleUnset = false;
            style.Cleared = false;
            SetItemTextStyle(item, style, field);
        }

        public void ClearFormatting(object item, int field)
        {
            Format format = FormatOf(item, false);
            if (format != null)
                format.ClearFormatting(field);
        }

        #endregion

        #region Cut and paste of whole items

        /// <summary>Cuts the resource shown at the index (see MPPFile.CutResources).</summary>
        public void CutResource(int index)
        {
            CutResources(new ArrayList { AllResources[index] });
        }

        public void CutResources(ArrayList resources)
        {
            mFile.CutResources(resources.Cast<object>().OfType<Resource>().ToList());
            Fill(mFile, Name);
        }

        /// <summary>Pastes the cut tasks before the task shown at the index.</summary>
        public void PasteTask(int index)
        {
            mFile.PasteTasks(index < AllTasks.Count ? (Task)AllTasks[index] : null);
            Fill(mFile, Name);
            AllTasks = AllFiltredTasks;
        }

        /// <summary>Pastes the cut resources before the resource shown at the index.</summary>
        public void PasteResource(int index)
        {
            mFile.PasteResources(index < AllResources.Count ? (Resource)AllResources[index] : null);
            Fill(mFile, Name);
        }

        #endregion
    }
}
