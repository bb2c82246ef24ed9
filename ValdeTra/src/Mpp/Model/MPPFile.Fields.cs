using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    public partial class ColumnTitle
    {
        /// <summary>The field's number.</summary>
        public int ID { get; set; }
    }

    public partial class Resource
    {
        /// <summary>Resource fields by name, as GetResourceFieldText numbers them.</summary>
        public enum Field
        {
            GROUP = FieldConstants.RESOURCE_GROUP,
            BASE_CALENDAR = FieldConstants.RESOURCE_BASE_CALENDAR,
            CODE = FieldConstants.RESOURCE_CODE,
            /// <summary>Actual cost of work performed: the resource's actual cost.</summary>
            ACWP = FieldConstants.RESOURCE_ACTUAL_COST,
            /// <summary>Past the last field: no text.</summary>
            _LAST_ITEM_LEVEL = FieldConstants.RESOURCE_COST_VARIANCE + 1
        }
    }

    public partial class MPPFile
    {
        /// <summary>The task fields with their titles, in title order (for inserting a column).</summary>
        public ColumnTitle[] ColumnsTaskTitle
        {
            get { return Titles(Column_Titles.TASK_COLUMNS); }
        }

        public ColumnTitle[] ColumnsResourceTitle
        {
            get { return Titles(Column_Titles.RESOURCE_COLUMNS); }
        }

        /// <summary>The titles of the task fields, in order (for sorting).</summary>
        public ArrayList TaskFields
        {
            get { return new ArrayList(ColumnsTaskTitle.Select(c => c.Name).ToArray()); }
        }

        public ArrayList ResourceFields
        {
            get { return new ArrayList(ColumnsResourceTitle.Select(c => c.Name).ToArray()); }
        }

        /// <summary>The project's name: its title, else the file name.</summary>
        public string Project
        {
            get { return string.IsNullOrEmpty(ProjectHeader.ProjectTab) ? mFileName : ProjectHeader.ProjectTab; }
        }

        /// <summary>
        /// Makes a loaded file ready for editing: the outline numbers and the schedule are worked
        /// out by the engine. A Project Plan 365 file keeps the dates it was saved with, as the
        /// same engine scheduled it.
        /// </summary>
        public void Import(bool isProjectPlan365)
        {
            UpdateWBSCode();
            if (!isProjectPlan365)
                CalculateProject();
        }

        static ColumnTitle[] Titles(System.Collections.Generic.List<string> titles)
        {
            return Enumerable.Range(0, titles.Count).Where(i => titles[i] != null)
                .Select(i => new ColumnTitle { ID = i, Name = titles[i] })
                .OrderBy(c => c.Name, System.StringComparer.CurrentCultureIgnoreCase).ToArray();
        }
    }
}
