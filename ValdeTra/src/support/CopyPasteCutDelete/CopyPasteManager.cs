using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using ValdeTra.Mpp;

namespace ValdeTra.support.CopyPasteCutDelete
{
    /// <summary>
    /// Copy and paste of grid cells. A selection is the same rows in every selected column
    /// (BitMatrix rows are positions in the view's items, columns positions in its table); the
    /// copied cells go to the clipboard as tab-separated text, an HTML table and the program's
    /// JSON (the field numbers and texts), and are pasted from the first selected cell on; whole
    /// rows are pasted as new items above the first selected row.
    /// </summary>
    public static class CopyPasteManager
    {
        /// <summary>The program's clipboard format.</summary>
        private class ClipboardCells
        {
            public ClassType ItemsType;
            /// <summary>Every column of the table was copied: whole rows.</summary>
            public bool WholeRows;
            public List<int> Fields = new List<int>();
            public List<List<string>> Rows = new List<List<string>>();
        }

        /// <summary>
        /// The clipboard data of the selected cells; isCut marks data that a cut takes (the
        /// cells are the same). Throws SelectionException for a selection of no cells or of
        /// different rows in different columns.
        /// </summary>
        public static ClipboardData ClipboardDataForSelection(ViewData view, BitMatrix selection, bool isCut = false)
        {
            var columns = ValidatorBitMatrix.ValidateAndReturnColumns(selection).OrderBy(c => c).ToList();
            var rows = selection.GetSelectedCellsInColumn(columns[0]).Distinct().OrderBy(r => r).ToList();
            var items = Items(view);
            var cells = new ClipboardCells { ItemsType = view.ItemsType, WholeRows = columns.Count == view.Table.Columns.Count };
            cells.Fields.AddRange(columns.Select(c => view.Table.Columns[c].FieldType));
            foreach (int row in rows.Where(r => r < items.Count))
                cells.Rows.Add(cells.Fields.Select(f => Text(items[row], f, view.mFile)).ToList());

            var html = new StringBuilder("<table>");
            foreach (var row in cells.Rows)
                html.Append("<tr>").Append(string.Concat(row.Select(t => "<td>" + WebUtility.HtmlEncode(t) + "</td>"))).Append("</tr>");
            html.Append("</table>");
            return new ClipboardData
            {
                UnicodeText = string.Join("\r\n", cells.Rows.Select(r => string.Join("\t", r))),
                HTMLFormat = html.ToString(),
                ClipboardFormatJson = JsonConvert.SerializeObject(cells)
            };
        }

        /// <summary>
        /// Pastes the clipboard's cells from the first selected cell on: row by row into the
        /// view's items, column by column into the fields of the table's columns (a value that is
        /// not one of the field's is refused); plain text is split at tabs and line breaks. Cells
        /// past the last item or column are left out. Whole rows copied from the same kind of
        /// items are inserted as new items above the first selected row instead. The edits are
        /// undone together.
        /// </summary>
        public static void Paste(ClipboardData data, ViewData view, BitMatrix selection, Guid? bulkOperationGuid = null)
        {
            ValidatorBitMatrix.ValidateAndReturnColumns(selection);
            int firstRow = selection.GetSelectedCells().Min(c => c.row);
            int firstColumn = selection.GetSelectedCells().Min(c => c.col);
            List<List<string>> rows;
            var cells = string.IsNullOrEmpty(data.ClipboardFormatJson) ? null : JsonConvert.DeserializeObject<ClipboardCells>(data.ClipboardFormatJson);
            if (cells != null)
                rows = cells.Rows;
            else
                rows = (data.UnicodeText ?? "").Replace("\r\n", "\n").TrimEnd('\n').Split('\n')
                    .Select(line => line.Split('\t').ToList()).ToList();

            var items = Items(view);
            var bulk = bulkOperationGuid ?? Guid.NewGuid();
            if (cells != null && cells.WholeRows && cells.ItemsType == view.ItemsType)
            {
                InsertRows(view, cells, firstRow < items.Count ? items[firstRow] : null, bulk);
                return;
            }
            for (int r = 0; r < rows.Count && firstRow + r < items.Count; r++)
                for (int c = 0; c < rows[r].Count && firstColumn + c < view.Table.Columns.Count; c++)
                    SetText(items[firstRow + r], view.Table.Columns[firstColumn + c].FieldType, rows[r][c], bulk);
            view.mFile.CalculateProject();
        }

        /// <summary>
        /// Inserts a new task or resource for each copied row above the item (at the end without
        /// one) and sets the copied fields on it. A task's start, finish and links are left to the
        /// schedule, so it gets no constraint and no link.
        /// </summary>
        static void InsertRows(ViewData view, ClipboardCells cells, object before, Guid bulk)
        {
            MPPFile file = view.mFile;
            foreach (var row in cells.Rows)
            {
                object item = view.ItemsType == ClassType.Resource
                    ? (object)file.InsertResource(before != null ? file.AllResources.IndexOf(before) : file.AllResources.Count, bulk)
                    : file.InsertTask(before != null ? file.AllTasks.IndexOf(before) : file.AllTasks.Count, false, bulk);
                for (int c = 0; c < row.Count && c < cells.Fields.Count; c++)
                    if (item is Resource || !ScheduledFields.Contains(cells.Fields[c]))
                        SetText(item, cells.Fields[c], row[c], bulk);
            }
            file.CalculateProject();
            view.Fill(file, view.Name);
            if (view.ItemsType != ClassType.Resource)
                view.AllTasks = view.AllFiltredTasks;
        }

        static readonly int[] ScheduledFields =
        {
            FieldConstants.TASK_START, FieldConstants.TASK_FINISH, FieldConstants.TASK_PREDECESSORS, FieldConstants.TASK_SUCCESSORS
        };

        /// <summary>The items the grid rows show.</summary>
        internal static List<object> Items(ViewData view)
        {
            var list = view.AllItems ?? (view.ItemsType == ClassType.Resource ? view.AllResources : view.AllTasks);
            return list.Cast<object>().ToList();
        }

        internal static string Text(object item, int field, MPPFile file)
        {
            var task = item as Task;
            if (task != null) return task.GetTaskFieldText(field, file.OptionsViewDate != null ? file.OptionsViewDate.Default : 0, file.Lang);
            var resource = item as Resource;
            return resource != null ? resource.GetResourceFieldText(field, 0, file.Lang) : "";
        }

        internal static void SetText(object item, int field, string text, Guid bulk)
        {
            var task = item as Task;
            if (task != null)
            {
                if (!task.IsNull) task.SetField(field, text, false, false, bulk);
                return;
            }
            (item as Resource)?.SetField(field, text);
        }
    }

    /// <summary>Cut of grid cells: copied to the clipboard, then deleted.</summary>
    public static class CutManager
    {
        public static ClipboardData CutSelection(ViewData view, BitMatrix selection)
        {
            var data = CopyPasteManager.ClipboardDataForSelection(view, selection, true);
            DeleteManager.DeteleForSelection(view, selection);
            return data;
        }
    }

    /// <summary>
    /// Delete of grid cells: when every column of the table is selected the rows' items are
    /// deleted, otherwise the selected cells are emptied.
    /// </summary>
    public static class DeleteManager
    {
        public static void DeteleForSelection(ViewData view, BitMatrix selection)
        {
            var columns = ValidatorBitMatrix.ValidateAndReturnColumns(selection);
            var items = CopyPasteManager.Items(view);
            var rows = selection.GetSelectedCellsInColumn(columns[0]).Distinct().Where(r => r < items.Count).Select(r => items[r]).ToList();
            if (columns.Count == view.Table.Columns.Count)
            {
                if (view.ItemsType == ClassType.Resource)
                    view.mFile.DeleteResources(rows.OfType<Resource>().ToList());
                else
                    view.mFile.DeleteTasks(rows.OfType<Task>().Where(t => !t.IsNull).ToList());
                view.Fill(view.mFile, view.Name);
                if (view.ItemsType != ClassType.Resource)
                    view.AllTasks = view.AllFiltredTasks;
                return;
            }
            var bulk = Guid.NewGuid();
            foreach (var item in rows)
                foreach (int c in columns)
                    CopyPasteManager.SetText(item, view.Table.Columns[c].FieldType, "", bulk);
            view.mFile.CalculateProject();
        }
    }
}
