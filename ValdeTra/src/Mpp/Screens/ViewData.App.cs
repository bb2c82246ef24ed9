using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    public partial class ViewData
    {
        /// <summary>
        /// The items the view shows as the app listed them (sorted, filtered); null until the app
        /// lists them, and again after Fill.
        /// </summary>
        public ArrayList AllItems { get; set; }
        /// <summary>The items in sort order, before filtering.</summary>
        public ArrayList AllItemsSorted { get; set; } = new ArrayList();
        /// <summary>The filter highlights the items it finds instead of hiding the others.</summary>
        public bool Highlight { get; set; }
        public ArrayList m_allTasksViewsFilter = new ArrayList();
        public ArrayList m_allTasksViewsSortFilter = new ArrayList();
        public ArrayList m_allTasksViewsSortFilterAutoFilter = new ArrayList();
        public ArrayList m_allResourcesViewsSortFilter = new ArrayList();
        /// <summary>A sheet prints all its columns, not only those on the screen.</summary>
        public bool PrintAllSheetColumns { get; set; }
        public bool IsLandscape { get; set; }

        /// <summary>The view's table, chosen by name among the file's tables.</summary>
        public string TableName
        {
            get { return Table != null ? Table.Name : ""; }
            set { Table = mFile.Tables.FirstOrDefault(t => t.Name == value) ?? Table; }
        }

        /// <summary>The view's filter, chosen by name among the file's filters of the view's items.</summary>
        public string FilterName
        {
            get { return Filter != null ? Filter.Name : ""; }
            set { Filter = mFile.Filters.FirstOrDefault(f => f.Name == value && f.Type == ItemsType) ?? Filter; }
        }

        ArrayList Shown(ArrayList items)
        {
            return AllItems ?? items;
        }

        /// <summary>The real tasks the view shows, in order; a view not filled yet is filled first.</summary>
        public List<Task> GetVisibleTasks()
        {
            if (AllItems == null && AllTasks.Count == 0 && mFile != null)
            {
                Fill(mFile, Name);
                AllTasks = AllFiltredTasks;
            }
            return Shown(AllTasks).Cast<object>().OfType<Task>().Where(t => !t.IsNull).ToList();
        }

        public List<Resource> GetVisibleResources()
        {
            if (AllItems == null && AllResources.Count == 0 && mFile != null)
                Fill(mFile, Name);
            return Shown(AllResources).Cast<object>().OfType<Resource>().Where(r => !r.IsNull).ToList();
        }

        /// <summary>Deletes the task shown at the index (with its subtasks).</summary>
        public void DeleteTask(int viewIndex)
        {
            mFile.DeleteTasks(new[] { GetVisibleTasks()[viewIndex] });
            Fill(mFile, Name);
            AllTasks = AllFiltredTasks;
        }

        /// <summary>Deletes the resource shown at the index.</summary>
        public void DeleteResource(int viewIndex)
        {
            mFile.DeleteResources(new[] { GetVisibleResources()[viewIndex] });
            Fill(mFile, Name);
        }

        /// <summary>Inserts a resource before the one shown at the index (at the end past them).</summary>
        public Resource InsertResource(int index)
        {
            List<Resource> shown = GetVisibleResources();
            Resource resource = mFile.InsertResource(index < shown.Count ? mFile.AllResources.IndexOf(shown[index]) : mFile.AllResources.Count);
            Fill(mFile, Name);
            return resource;
        }

        /// <summary>A copy with the same settings and its own timescale, bar styles and sort.</summary>
        public object Clone()
        {
            ViewData clone = (ViewData)MemberwiseClone();
            clone.Timescale = (Timescale)Timescale.Clone();
            clone.BarStyles = new ArrayList(BarStyles.Cast<BarStyleGanttChart>().Select(b => b.Copy()));
            clone.Sort = new Sort
            {
                Sort_Criteria_1 = Sort.Sort_Criteria_1, Sort_Criteria_1_Ascending = Sort.Sort_Criteria_1_Ascending,
                Sort_Criteria_2 = Sort.Sort_Criteria_2, Sort_Criteria_2_Ascending = Sort.Sort_Criteria_2_Ascending,
                Sort_Criteria_3 = Sort.Sort_Criteria_3, Sort_Criteria_3_Ascending = Sort.Sort_Criteria_3_Ascending,
                KeepOutlineStructure = Sort.KeepOutlineStructure
            };
            return clone;
        }
    }

    public partial class Filter
    {
        public int ID { get; set; } = -1;
        /// <summary>The filter is offered in the filter menu.</summary>
        public bool ShowInMenu { get; set; } = true;

        /// <summary>A copy with its own rows.</summary>
        public object Clone()
        {
            Filter clone = new Filter { Name = Name, Type = Type, RequestValues = RequestValues, ID = ID, ShowInMenu = ShowInMenu };
            foreach (Row row in Rows)
            {
                var copy = new Row { Field = row.Field, Test = row.Test, Value = row.Value, Or = row.Or, ValueField = row.ValueField };
                foreach (FilterValue v in row.Values)
                    copy.Values.Add(new FilterValue { ValueType = v.ValueType, Text = v.Text, Value = v.Value });
                clone.Rows.Add(copy);
            }
            return clone;
        }

        /// <summary>
        /// The items that pass the filter. With highlight every item stays in the view and the
        /// ones passing are those to mark; the result is then only the passing items too.
        /// </summary>
        public ArrayList FilterList(ArrayList items, bool highlight, string viewName)
        {
            ArrayList result = new ArrayList();
            foreach (object item in items)
                if (Passes(item))
                    result.Add(item);
            return result;
        }
    }

    public partial class Table
    {
        public int ID { get; set; } = -1;
        /// <summary>Row height in lines.</summary>
        public int RowHeight { get; set; } = 1;

        public object Clone()
        {
            Table clone = new Table { Name = Name, ResourceFlag = ResourceFlag, ID = ID, RowHeight = RowHeight, DateFormat = DateFormat, ShowInMenu = ShowInMenu };
            foreach (Column column in Columns)
                clone.Columns.Add(new Column { FieldType = column.FieldType, Title = column.Title, Width = column.Width, AlignData = column.AlignData, AlignTitle = column.AlignTitle, TextWrapping = column.TextWrapping, IsExtra = column.IsExtra, Parent = clone });
            return clone;
        }
    }
}
