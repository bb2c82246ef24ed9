using System;
using System.Collections.Generic;
using System.Globalization;

namespace ValdeTra.Mpp
{
    /// <summary>A table of a view: its columns, for tasks or (ResourceFlag) for resources.</summary>
    public partial class Table
    {
        public string Name { get; set; } = "";
        public bool ResourceFlag { get; set; }
        public List<Column> Columns { get; } = new List<Column>();
    }

    /// <summary>
    /// A filter: the tasks (or resources) whose fields meet every row's test (or, for a row
    /// joined with Or, that row's or the rows' before it).
    /// </summary>
    public partial class Filter
    {
        /// <summary>One test of a filter: the field's text compared with a value.</summary>
        public partial class Row
        {
            public int Field { get; set; }
            /// <summary>equals, does not equal, is greater than, is less than, contains.</summary>
            public string Test { get; set; } = "equals";
            public string Value { get; set; } = "";
            public bool Or { get; set; }

            public bool Passes(object item)
            {
                string text = item is Task
                    ? ((Task)item).GetTaskFieldText(Field, 0, ((Task)item).ParentFile.Lang)
                    : ((Resource)item).GetResourceFieldText(Field, 0, ((Resource)item).ParentFile.Lang);
                decimal a, b;
                // A percent ("100%", "100.00 %") compares as its number.
                int c = decimal.TryParse(text.TrimEnd('%', ' ', '\u00a0'), NumberStyles.Any, CultureInfo.CurrentCulture, out a) && decimal.TryParse(Value, NumberStyles.Any, CultureInfo.CurrentCulture, out b)
                    ? a.CompareTo(b) : string.Compare(text, Value, StringComparison.CurrentCultureIgnoreCase);
                switch (Test)
                {
                    case "does not equal": return c != 0;
                    case "is greater than": return c > 0;
                    case "is less than": return c < 0;
                    case "contains": return text.IndexOf(Value, StringComparison.CurrentCultureIgnoreCase) >= 0;
                    default: return c == 0;
                }
            }
        }

        public string Name { get; set; } = "";
        public ClassType Type { get; set; }
        /// <summary>True when the filter asks the user for its values before it is applied.</summary>
        public bool RequestValues { get; set; }
        public List<Row> Rows { get; } = new List<Row>();

        public bool Passes(object item)
        {
            bool result = true;
            for (int i = 0; i < Rows.Count; i++)
            {
                bool r = Rows[i].Passes(item);
                result = i == 0 ? r : (Rows[i].Or ? result || r : result && r);
            }
            return result;
        }
    }

    /// <summary>The values a filter asks for, to be given before it is applied.</summary>
    public class FilterValues
    {
        public Filter filter;
        public MPPFile file;

        public FilterValues(Filter _filter, MPPFile _file)
        {
            filter = _filter;
            file = _file;
        }
    }

    /// <summary>
    /// A sort order: up to three fields (65535 marks an unused one), each ascending or not, and
    /// whether the outline is kept (tasks sorted among their siblings).
    /// </summary>
    public class Sort
    {
        public int Sort_Criteria_1 { get; set; } = 65535;
        public bool Sort_Criteria_1_Ascending { get; set; } = true;
        public int Sort_Criteria_2 { get; set; } = 65535;
        public bool Sort_Criteria_2_Ascending { get; set; } = true;
        public int Sort_Criteria_3 { get; set; } = 65535;
        public bool Sort_Criteria_3_Ascending { get; set; } = true;
        public bool KeepOutlineStructure { get; set; }
    }
}
