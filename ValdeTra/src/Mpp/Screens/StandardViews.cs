using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Microsoft Project's built-in views, tables and filters, which a project file names by their
    /// English names (the Views, Tables and Filters of the start file). In the file they carry the
    /// language's names: kView_Gantt_Chart, kTable_Entry_Work_Resources,
    /// kFRMFilter_Filters_DateRange ...
    /// </summary>
    internal static class StandardViews
    {
        internal const string ViewKey = "kView_";
        internal const string TableKey = "kTable_";
        internal const string FilterKey = "kFRMFilter_Filters_";

        /// <summary>The columns of the task tables (fields the model shows).</summary>
        internal static readonly Dictionary<string, int[]> TaskTables = new Dictionary<string, int[]>
        {
            { "Entry", new[] { 23, 14, 29, 35, 36, 47, 49 } },
            { "Cost", new[] { 23, 14, 8, 5, 6, 7, 10 } },
            { "Earned Value", new[] { 23, 14, 6, 5, 7 } },
            { "Summary", new[] { 23, 14, 29, 35, 36, 32, 5, 0 } },
            { "Usage", new[] { 23, 14, 0, 29, 35, 36 } },
            { "Variance", new[] { 23, 14, 35, 36, 43, 44 } },
            { "Work", new[] { 23, 14, 0, 1, 2, 4, 33 } },
            { "Risk Report Table", new[] { 23, 14, 29, 35, 36, 49 } }
        };

        /// <summary>The columns of the resource tables (GetResourceFieldText numbers).</summary>
        internal static readonly Dictionary<string, int[]> ResourceTables = new Dictionary<string, int[]>
        {
            { "Entry", new[] { 0, 1, 300, 2, 3, 4, 6, 7, 18, 5, 10 } },
            { "Cost", new[] { 0, 1, 12, 17, 24, 11 } },
            { "Earned Value", new[] { 0, 1, 17, 12, 11 } },
            { "Summary", new[] { 0, 1, 3, 4, 6, 7, 12, 13 } },
            { "Usage", new[] { 0, 1, 13 } },
            { "Work", new[] { 0, 1, 13, 15, 14 } },
            { "Entry - Work Resources", new[] { 0, 1, 2, 3, 4, 6, 7, 18, 5, 10 } },
            { "Entry - Material Resources", new[] { 0, 1, 2, 3, 6, 18, 10 } }
        };

        /// <summary>Screen, table and items of each view.</summary>
        private static readonly Dictionary<string, ScreenTypes> Views = new Dictionary<string, ScreenTypes>
        {
            { "Gantt Chart", ScreenTypes.GANTT_CHART },
            { "Tracking Gantt", ScreenTypes.GANTT_CHART },
            { "Task Sheet", ScreenTypes.TASK_SHEET },
            { "Task Usage", ScreenTypes.TaskUsage },
            { "Resource Sheet", ScreenTypes.RESOURCE_SHEET },
            { "Resource Usage", ScreenTypes.ResourceUsage },
            { "Network Diagram", ScreenTypes.NetworkDiagram },
            { "Calendar", ScreenTypes.Calendar }
        };

        /// <summary>
        /// The filters: items, whether values are asked for, and the tests (field, test, value;
        /// a value that is a number is the field of the item compared with).
        /// </summary>
        private static readonly Dictionary<string, object[]> Filters = new Dictionary<string, object[]>
        {
            { "All Tasks", new object[] { ClassType.Task, false } },
            { "Completed Tasks", new object[] { ClassType.Task, false, 32, "equals", "100" } },
            { "Critical", new object[] { ClassType.Task, false, 19, "equals", "Yes" } },
            { "Date Range...", new object[] { ClassType.Task, true, 36, "is greater than", "", 35, "is less than", "" } },
            { "In Progress Tasks", new object[] { ClassType.Task, false, 41, "does not equal", "NA", 42, "equals", "NA" } },
            { "Milestones", new object[] { ClassType.Task, false, 24, "equals", "Yes" } },
            { "Should Start By...", new object[] { ClassType.Task, true, 35, "is less than", "", 41, "equals", "NA" } },
            { "Slipping Tasks", new object[] { ClassType.Task, false, 42, "equals", "NA", 44, "does not equal", "NA", 36, "is greater than", 44 } },
            { "Summary Tasks", new object[] { ClassType.Task, false, 92, "equals", "Yes" } },
            { "Top Level Tasks", new object[] { ClassType.Task, false, 85, "equals", "1" } },
            { "Unstarted Tasks", new object[] { ClassType.Task, false, 41, "equals", "NA" } },
            { "Using Resource...", new object[] { ClassType.Task, true, 49, "contains", "" } },
            { "Work Complete", new object[] { ClassType.Task, false, 33, "equals", "100" } },
            { "Cost Overbudget", new object[] { ClassType.Task, false, 5, "is greater than", 6, 6, "is greater than", "0" } },
            { "All Resources", new object[] { ClassType.Resource, false } },
            { "Overallocated Resources", new object[] { ClassType.Resource, false, 25, "equals", "Yes" } },
            { "Resource Range...", new object[] { ClassType.Resource, true, 1, "is greater than", "", 1, "is less than", "" } },
            { "Resources - Material", new object[] { ClassType.Resource, false, 300, "equals", "Material" } },
            { "Resources - Work", new object[] { ClassType.Resource, false, 300, "equals", "Work" } }
        };

        /// <summary>The resource filters named as a task filter is.</summary>
        private static readonly Dictionary<string, object[]> ResourceFilters = new Dictionary<string, object[]>
        {
            { "Cost Overbudget", new object[] { ClassType.Resource, false, 12, "is greater than", 17, 17, "is greater than", "0" } }
        };

        const Task.StyleTaskFlags Normal = Task.StyleTaskFlags.Normal;
        const int Start = FieldConstants.TASK_START, Finish = FieldConstants.TASK_FINISH, CompleteThrough = 372;
        const int BaselineStart = FieldConstants.TASK_BASELINE_START, BaselineFinish = FieldConstants.TASK_BASELINE_FINISH;
        // Colours packed as the Format ribbon packs them (alpha, blue, green, red); small numbers
        // are colour indexes (0 black, 1 red, 14 gray).
        const int Blue = unchecked((int)0xFFD48D54), DarkBlue = unchecked((int)0xFF7D491F);

        /// <summary>
        /// The bar styles of the Gantt views, as Microsoft Project's standard ones: view, name,
        /// tasks shown, the date fields the bar runs from and to, the shape of its ends
        /// (PjBarEndShape: 2 house down, 3 diamond), of its middle (PjBarShape: 1 whole, 2 top
        /// half, 3 middle, 4 bottom half) and its colour. Of two styles over the same dates the
        /// later draws the bar.
        /// </summary>
        private static readonly object[][] GanttBars =
        {
            new object[] { "Gantt Chart", "Task", Normal, Start, Finish, 0, 1, Blue },
            new object[] { "Gantt Chart", "Progress", Normal, Start, CompleteThrough, 0, 3, DarkBlue },
            new object[] { "Gantt Chart", "Milestone", Task.StyleTaskFlags.Milestone, Finish, Finish, 3, 0, 0 },
            new object[] { "Gantt Chart", "Summary", Task.StyleTaskFlags.Summary, Start, Finish, 2, 2, 0 },
            new object[] { "Tracking Gantt", "Baseline", Normal, BaselineStart, BaselineFinish, 0, 4, 14 },
            new object[] { "Tracking Gantt", "Summary Baseline", Task.StyleTaskFlags.Summary, BaselineStart, BaselineFinish, 0, 4, 14 },
            new object[] { "Tracking Gantt", "Task", Normal, Start, Finish, 0, 2, Blue },
            new object[] { "Tracking Gantt", "Critical", Normal | Task.StyleTaskFlags.Critical, Start, Finish, 0, 2, 1 },
            new object[] { "Tracking Gantt", "Progress", Normal, Start, CompleteThrough, 0, 2, DarkBlue },
            new object[] { "Tracking Gantt", "Milestone", Task.StyleTaskFlags.Milestone, Finish, Finish, 3, 0, 0 },
            new object[] { "Tracking Gantt", "Summary", Task.StyleTaskFlags.Summary, Start, Finish, 2, 2, 0 }
        };

        /// <summary>The key of a built-in name: kTable_Entry_Work_Resources, kFRMFilter_Filters_DateRange.</summary>
        private static string Key(string prefix, string name)
        {
            if (prefix == FilterKey)
                return prefix + new string(name.Where(char.IsLetterOrDigit).ToArray());
            return prefix + name.Replace(" - ", "_").Replace(' ', '_');
        }

        /// <summary>The language's name of a built-in view, table or filter (the English name when it has none).</summary>
        internal static string Localized(Lang lang, string prefix, string name)
        {
            string key = Key(prefix, name);
            string text = lang != null ? lang.ValueForKey(key) : key;
            return text == key ? name : text;
        }

        /// <summary>The English name of a view, table or filter shown under the language's name.</summary>
        internal static string English(Lang lang, string prefix, string name)
        {
            IEnumerable<string> names = prefix == ViewKey ? Views.Keys : prefix == FilterKey ? Filters.Keys : ResourceTables.Keys.Union(TaskTables.Keys);
            return names.FirstOrDefault(n => Localized(lang, prefix, n) == name) ?? name;
        }

        /// <summary>The width in characters of a column of the field: wide for names, narrow for IDs.</summary>
        internal static int Width(int field, bool resourceFlag)
        {
            if (field == (resourceFlag ? 0 : FieldConstants.TASK_ID)) return 6;
            if (field == (resourceFlag ? 1 : FieldConstants.TASK_NAME)) return 24;
            return field == FieldConstants.TASK_START || field == FieldConstants.TASK_FINISH ? 14 : 12;
        }

        /// <summary>
        /// The built-in filter of that English name (with resources, the resource filter of a
        /// task filter's name), or null when it is not built in.
        /// </summary>
        internal static Filter Filter(string name, Lang lang, bool resources = false)
        {
            object[] def;
            if (!(resources ? ResourceFilters : Filters).TryGetValue(name, out def)) return null;
            var filter = new Filter { Name = Localized(lang, FilterKey, name), Type = (ClassType)def[0], RequestValues = (bool)def[1] };
            ColumnTitles titles = filter.RequestValues ? new ColumnTitles(lang) : null;
            for (int i = 2; i < def.Length; i += 3)
            {
                var row = new Filter.Row { Field = (int)def[i], Test = (string)def[i + 1], Value = def[i + 2] as string ?? "", ValueField = def[i + 2] is int ? (int)def[i + 2] : -1 };
                // A row without a value asks for it: "Finish is greater than".
                if (filter.RequestValues && row.Value.Length == 0 && row.ValueField < 0)
                {
                    string field = filter.Type == ClassType.Resource ? titles.RESOURCE_COLUMNS[row.Field] : titles.TASK_COLUMNS[row.Field];
                    row.Values.Add(new FilterValue { ValueType = FilterValue.ValueTypes.Value, Text = field + " " + row.Test });
                }
                filter.Rows.Add(row);
            }
            return filter;
        }

        /// <summary>
        /// The built-in view of that English name on the file, or null when it is not built in. It
        /// takes the file's table (Usage for the usage screens, else Entry) and its All Tasks or All
        /// Resources filter, adding them to the file when it has none.
        /// </summary>
        internal static ViewData View(string name, MPPFile file)
        {
            ScreenTypes screen;
            if (!Views.TryGetValue(name, out screen)) return null;
            var view = new ViewData { mFile = file, Name = Localized(file.Lang, ViewKey, name), ScreenType = screen };
            bool resources = view.ItemsType == ClassType.Resource;
            string table = Localized(file.Lang, TableKey, screen == ScreenTypes.TaskUsage || screen == ScreenTypes.ResourceUsage ? "Usage" : "Entry");
            view.Table = file.Tables.FirstOrDefault(t => t.Name == table && t.ResourceFlag == resources);
            if (view.Table == null)
            {
                view.Table = new Table(English(file.Lang, TableKey, table), resources, file.Lang);
                file.Tables.Add(view.Table);
            }
            view.BarStyles = new ArrayList(GanttBars.Where(b => (string)b[0] == name).Select(b => new BarStyleGanttChart
            {
                Style_Name = (string)b[1], Style_ShowForTasks = (long)(Task.StyleTaskFlags)b[2], Style_From = (int)b[3], Style_To = (int)b[4],
                Start_Shape = (int)b[5], End_Shape = (int)b[5], Middle_Shape = (int)b[6], Middle_Pattern = 1,
                Start_Color = (int)b[7], Middle_Color = (int)b[7], End_Color = (int)b[7]
            }));
            string filter = Localized(file.Lang, FilterKey, resources ? "All Resources" : "All Tasks");
            view.Filter = file.Filters.FirstOrDefault(f => f.Name == filter && f.Type == view.ItemsType);
            if (view.Filter == null)
            {
                view.Filter = Filter(resources ? "All Resources" : "All Tasks", file.Lang);
                file.Filters.Add(view.Filter);
            }
            return view;
        }
    }
}
