using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ValdeTra.Support.Collections;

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
            /// <summary>A field of the same item compared instead of Value ("Cost is greater than [Baseline Cost]"); -1 for none.</summary>
            public int ValueField { get; set; } = -1;

            /// <summary>
            /// The values the row asks for before the filter is applied (FilterValue); a value
            /// given there is compared instead of Value.
            /// </summary>
            public ArrayList Values { get; } = new ArrayList();

            public bool Passes(object item)
            {
                var task = item as Task;
                string text = FieldText(item, Field);
                object wanted = Values.Cast<FilterValue>().Where(v => v.ValueType == FilterValue.ValueTypes.Value && v.Value != null).Select(v => v.Value).FirstOrDefault();
                Type type = MPPFields.GetType(Field, task != null ? ClassType.Task : ClassType.Resource);
                string value = ValueField >= 0 ? FieldText(item, ValueField)
                    : wanted == null ? Value
                    : type == typeof(MPPBool) && !(wanted is string) ? (Convert.ToInt32(wanted) != 0 ? "Yes" : "No")
                    : type == typeof(MPPCost) && !(wanted is string) ? (Convert.ToDecimal(wanted) / 100).ToString(CultureInfo.CurrentCulture)
                    : wanted is DateTime ? "" : Convert.ToString(wanted, CultureInfo.CurrentCulture);
                decimal a, b;
                int c;
                var date = task != null && wanted is DateTime ? MPPFields.GetTaskPropertyValue(Field, task) as MPPDate : null;
                // a date compared with another date field of the task ("Finish is greater than [Baseline Finish]")
                var other = task != null && ValueField >= 0 ? MPPFields.GetTaskPropertyValue(ValueField, task) as MPPDate : null;
                if (date != null)
                    c = date.Date.Date.CompareTo(((DateTime)wanted).Date);
                else if (other != null && MPPFields.GetTaskPropertyValue(Field, task) is MPPDate mine)
                    c = mine.Date.CompareTo(other.Date);
                // A number with a unit ("5 days", "100%") compares as its number.
                else if (decimal.TryParse(s_number.Match(text).Groups[1].Value, NumberStyles.Any, CultureInfo.CurrentCulture, out a) && decimal.TryParse(ValueField >= 0 ? s_number.Match(value).Groups[1].Value : value, NumberStyles.Any, CultureInfo.CurrentCulture, out b))
                    c = a.CompareTo(b);
                else
                    c = string.Compare(text, value, StringComparison.CurrentCultureIgnoreCase);
                switch (Test)
                {
                    case "does not equal": return c != 0;
                    case "is greater than": return c > 0;
                    case "is less than": return c < 0;
                    case "contains": return text.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0;
                    default: return c == 0;
                }
            }

            private static string FieldText(object item, int field)
            {
                var task = item as Task;
                return task != null
                    ? task.GetTaskFieldText(field, 0, task.ParentFile.Lang)
                    : ((Resource)item).GetResourceFieldText(field, 0, ((Resource)item).ParentFile.Lang);
            }

            // A cost compares as its amount too: "$1,200.00".
            private static readonly Regex s_number = new Regex(@"^\s*\p{Sc}?([-+]?[0-9][0-9.,]*)(?=\s*[^0-9.,]*$)");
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

        /// <summary>
        /// The choices for a value of a Yes/No or list field: Yes and No, or the texts the
        /// file's tasks (resources) have in the field, each once, in order.
        /// </summary>
        public string[] GetList(Type fieldType, int field, ClassType type)
        {
            if (fieldType == typeof(MPPBool))
                return new[] { file.Lang != null ? file.Lang.ValueForKey("kYes") : "Yes", file.Lang != null ? file.Lang.ValueForKey("kNo") : "No" };
            var texts = type == ClassType.Resource
                ? file.AllResources.Cast<Resource>().Select(r => r.GetResourceFieldText(field, 0, file.Lang))
                : file.AllTasks.Cast<Task>().Where(t => !t.IsNull).Select(t => t.GetTaskFieldText(field, 0, file.Lang));
            return texts.SelectMany(t => t.Split(',')).Select(t => t.Trim()).Where(t => t.Length > 0)
                .Distinct().OrderBy(t => t, StringComparer.CurrentCultureIgnoreCase).ToArray();
        }
    }

    /// <summary>
    /// A value of a filter row: one asked of the user (ValueTypes.Value, with its prompt Text)
    /// or one written in the filter.
    /// </summary>
    public class FilterValue
    {
        public enum ValueTypes
        {
            Value,
            Constant
        }

        public ValueTypes ValueType { get; set; }
        public string Text { get; set; } = "";
        /// <summary>The value given: text, a date, a number (cost in cents), or 1/0 for Yes/No.</summary>
        public object Value { get; set; }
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
