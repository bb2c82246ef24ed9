/*
 * Keeps a Gantt chart in step with a shared collaboration session. CollaborativeRefresh, run
 * through InvokeOnMainThread and under CollaborationManager.MppLocker, rebuilds the view from the
 * project file. It saves selection and focus as indexes or task UniqueIDs first and maps them back
 * onto the rebuilt rows afterwards. UpdateFocusCells paints other users' focused and in-edit cells
 * from FocusCellModel data and remembers what it marked, so the next call can clear it. It also
 * keeps the latest models so each refresh can repaint them on the new cells. FindCell and FindRow
 * locate targets either by task UniqueID or by empty-row index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CollaborationService.Shared.Models;
using ValdeTra.Support.Collections;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using Task = ValdeTra.Mpp.Task;

namespace AlveTra.Collaborative_Gantt_Chart
{
    public class CollaborativeGanttChart : SGanttChart
    {
        /// <summary>
        /// Cells marked by the last UpdateFocusCells call; they are kept so the next call can undo
        /// every mark before applying new ones.
        /// </summary>
        private readonly List<TCell> _focusedCells = new List<TCell>();
        private readonly List<TRow> _rowsInEdit = new List<TRow>();
        /// <summary>
        /// Selection saved by SaveGridSelection as positions rather than row objects, because the
        /// rows are rebuilt during a refresh; row positions count real rows first, then empty rows.
        /// </summary>
        private List<int> _selectedRows = new List<int>();
        private List<int> _selectedColumns = new List<int>();
        /// <summary>
        /// Last focus data received, reapplied by CollaborativeRefresh onto the rebuilt cells.
        /// </summary>
        private IEnumerable<FocusCellModel> _latestFocusCellModel = new List<FocusCellModel>();
        /// <summary>
        /// Must be assigned for CollaborativeRefresh to do anything, since the whole refresh runs
        /// only through this delegate.
        /// </summary>
        public Action<Action> InvokeOnMainThread;
        public bool IsFilterOrAutoFilterUsed = false;

        /// <summary>
        /// Read by CollaborativeRefresh to keep focus on the first empty row, then reset to false
        /// at the end of that refresh, so it affects one refresh only.
        /// </summary>
        public bool WasEditting { get; set; } = false;

        /// <summary>
        /// While connected, the local fill is skipped and CollaborationManager is asked to update
        /// task fields instead; otherwise the base chart fills using the current view's name.
        /// </summary>
        public override void Fill(ValdeTra.Mpp.MPPFile mFile, string ViewName)
        {
            if (!CollaborationManager.Instance.Connected)
                base.Fill(mFile, View.Name);
            else
                CollaborationManager.Instance.UpdateTaskOtherFields(true);
        }

        /// <summary>
        /// refreshEmptyRows replaces the empty-row collection with EmptyRowsCount new rows; fill
        /// runs the base fill before the view is rebuilt.
        /// </summary>
        public void CollaborativeRefresh(bool refreshEmptyRows = false, bool fill = false)
        {
            InvokeOnMainThread?.Invoke(() =>
            {
                var mFile = Global.app.mFile;
                // Holding MppLocker keeps this rebuild from overlapping any other code that locks
                // the same object.
                lock (CollaborationManager.MppLocker)
                {
                    if (fill)
                        base.Fill(mFile, View.Name);
                    //stuff related to selection
                    TCell focusedCell = gridControl.FocusedCell;
                    // focusedRow receives the cell's position inside its row and focusedColumn the
                    // row's position in TRows; when the row is not a real row, focusedColumn is
                    // looked up in TRowsEmpty and the flag records that.
                    int focusedRow = -1;
                    int focusedColumn = -1;
                    bool focusedRowInEmptyRows = false;
                    // Real row count before the rebuild, used below to shift focus off an empty
                    // row when real rows are added.
                    int numberOfRows = gridControl.TRows.Count;
                    if (focusedCell != null)
                    {
                        focusedRow = focusedCell.PRow.Cells.IndexOf(focusedCell);
                        focusedColumn = focusedCell.PRow.ParentGrid.TRows.IndexOf(focusedCell.PRow);
                        if (focusedColumn == -1)
                        {
                            focusedColumn = focusedCell.PRow.ParentGrid.TRowsEmpty.IndexOf(focusedCell.PRow);
                            focusedRowInEmptyRows = true;
                        }
                    }

                    // Highlight is saved here and written back after the rebuild.
                    int fhighlight = gridControl.Highlight;
                    // Selection is stored as indexes first, then cleared, because the row objects
                    // it refers to are replaced by the refresh.
                    SaveGridSelection();
                    ClearGridSelection();

                    // Count of tasks the view would show unfiltered: ViewData.Fill keeps the task
                    // with UniqueID 0 even when the summary task is hidden, so any difference means
                    // a filter is active.
                    int count = mFile.AllTasks.Count;
                    View.Fill(mFile, "Collaborative Gantt Chart");
                    View.AllTasks = View.AllFiltredTasks;
                    IsFilterOrAutoFilterUsed = !(count == View.AllTasks.Count); // perhaps summary row has been filtered out
                    RefreshScreen();
                    if (refreshEmptyRows)
                    {
                        gridControl.TRowsEmpty = new TRowsCollection(gridControl, gridControl.TColumns);
                        for (int i = 0; i < gridControl.EmptyRowsCount; i++)
                            gridControl.TRowsEmpty.Add(null);
                    }
                    //restore selection stuff
                    RestoreGridSelection();

                    //restore focused cell

                    if (focusedCell != null)
                    {
                        // A row with a Tag holds a task, so focus is found again by the task's
                        // UniqueID and the cell's field type, which still works after rows move.
                        if (focusedCell.PRow.Tag != null)
                        {
                            SetFocusedCell(focusedCell, focusedRow);
                        }
                        else
                        {
                            // Tag-less real rows are refocused by their saved row and cell
                            // positions.
                            if (!focusedRowInEmptyRows)
                                gridControl.FocusedCell = gridControl.TRows[focusedColumn].Cells[focusedRow];
                            else if (WasEditting)
                            {
                                // After an edit, focus goes to the first empty row at the same
                                // cell position.
                                gridControl.FocusedCell = gridControl.TRowsEmpty[0].Cells[focusedRow];
                            }
                            else
                            {
                                var realRows = gridControl.TRows.Count; //number of rows without empty rows
                                // Example: there were 10 rows and now there are 12 real rows, and
                                // focus was on empty row 1. That gives 10-12+1 = -1, so focus
                                // moves to real row 11. An index past the last empty row is
                                // limited to the last empty row.
                                var emptyRows = Math.Min(numberOfRows - realRows + focusedColumn, gridControl.TRowsEmpty.Count - 1);
                                if (emptyRows >= 0)
                                    gridControl.FocusedCell = gridControl.TRowsEmpty[emptyRows].Cells[focusedRow];
                                else
                                {
                                    // A negative emptyRows counts back from the end of the real
                                    // rows: -1 gives the last real row.
                                    gridControl.FocusedCell = gridControl.TRows[realRows + emptyRows].Cells[focusedRow];
                                }
                            }
                        }
                    }
                    // SelectCell runs with KeyControl set, the same way RestoreGridSelection
                    // selects rows and columns.
                    gridControl.KeyControl = true;
                    if (gridControl.FocusedCell != null)
                        gridControl.SelectCell(gridControl.FocusedCell);
                    gridControl.KeyControl = false;
                    // Remote users' markers are put back on the new cells without invalidating,
                    // since both controls are invalidated once at the end.
                    UpdateFocusCells(_latestFocusCellModel, false);
                    gridControl.Highlight = fhighlight;
                    ScrollRangeUpdate();
                }
                WasEditting = false;
                // The default cursor returns only when no edit response is pending.
                if (!CollaborationManager.Instance.WaitEditResponse)
                    Cursor = Cursors.Default;
                gridControl.Invalidate(true);
                ganttControl.Invalidate(true);
            });
        }

        private void ClearGridSelection()
        {
            gridControl.SelectAll(false);
        }

        /// <summary>
        /// Rows found in neither collection and columns no longer in TColumns are left out.
        /// </summary>
        private void SaveGridSelection()
        {
            _selectedRows.Clear();
            _selectedColumns.Clear();
            foreach (TRow row in gridControl.SelectedRows)
            {
                var tRow = gridControl.TRows.IndexOf(row);
                if (tRow < 0)
                {
                    tRow = gridControl.TRowsEmpty.IndexOf(row);
                    // Empty rows are stored after the real rows: with 5 real rows, empty row 2 is
                    // saved as 7.
                    if (tRow >= 0)
                        tRow = tRow + gridControl.TRows.Count;
                }
                if (tRow >= 0)
                    _selectedRows.Add(tRow);
            }
            foreach (TColumn col in gridControl.SelectedColumns)
            {
                var tCol = gridControl.TColumns.IndexOf(col);
                if (tCol >= 0)
                {
                    _selectedColumns.Add(tCol);
                }
            }
        }

        /// <summary>
        /// Each saved position is resolved against the current counts, and positions past both
        /// collections are skipped. An empty-row position depends on the real row count: a saved 7
        /// with 6 real rows now selects empty row 1.
        /// </summary>
        private void RestoreGridSelection()
        {
            gridControl.KeyControl = true;
            foreach (int rowIndex in _selectedRows)
            {
                if (rowIndex < gridControl.TRows.Count)
                {
                    gridControl.SelectRow(gridControl.TRows[rowIndex]);
                }
                else if (rowIndex >= gridControl.TRows.Count &&
                         rowIndex < gridControl.TRows.Count + gridControl.TRowsEmpty.Count)
                {
                    gridControl.SelectRow(gridControl.TRowsEmpty[rowIndex - gridControl.TRows.Count]);
                }
            }
            foreach (int colIndex in _selectedColumns)
            {
                if (colIndex < gridControl.TColumns.Count)
                    gridControl.SelectColumn(gridControl.TColumns[colIndex]);
            }
            gridControl.KeyControl = false;
        }

        /// <summary>
        /// columnIndex is the cell's position in its old row and is used only when the cell there
        /// has the same field type; otherwise the first cell with that field type in the task's row
        /// is taken. If no row has the task, focus stays as it is.
        /// </summary>
        private void SetFocusedCell(TCell focusedCell, int columnIndex = -1)
        {
            int taskUniqueId = ((Task) focusedCell.PRow.Tag).UniqueID;
            int cellField = focusedCell.PColumn.FieldType;
            TCell cell = null;
            // Each real row's Tag is cast to Task here, so this lookup relies on every row in
            // TRows holding a task.
            foreach (TRow row in gridControl.TRows)
                if (((Task) row.Tag).UniqueID == taskUniqueId)
                {
                    if (columnIndex >= 0 && columnIndex < row.Cells.Count &&
                        row.Cells[columnIndex].PColumn.FieldType == cellField)
                    {
                        cell = row.Cells[columnIndex];
                    }
                    else
                    {
                        foreach (var celll in row.Cells)
                            if (celll.PColumn.FieldType == cellField)
                            {
                                cell = celll;
                                break;
                            }
                    }
                    break;
                }
            if (cell != null)
            {
                // The flag is off only for this assignment and is set back on right after.
                CollaborationManager.Instance.UseTimeStampFromSelectCell = false;
                gridControl.FocusedCell = cell;
                CollaborationManager.Instance.UseTimeStampFromSelectCell = true;
            }
        }

        private void RefreshScreen()
        {
            gridControl.RefreshItems(true);
            ganttControl.RefreshItems(true);
            gridControl.DefaultExpand();
        }

        /// <summary>
        /// Marks from the previous call are removed first, so cells and rows no longer named in
        /// cells lose their color, tooltip and edit flags.
        /// </summary>
        public void UpdateFocusCells(IEnumerable<FocusCellModel> cells, bool toInvalidate = true)
        {
            int userId = CollaborationManager.Instance.UserId;
            foreach (var cell in _focusedCells)
            {
                cell.CollaborationColor = Color.Transparent;
                cell.PRow.ConcurentEditable = false;
                cell.ConcurentEditable = false;
                cell.TooltipInCollaborative = null;
            }
            foreach (var row in _rowsInEdit)
            {
                row.ConcurentEditable = false;
            }
            _rowsInEdit.Clear();
            _focusedCells.Clear();
            // The input is copied once into a list, which is both iterated and kept as
            // _latestFocusCellModel.
            var cellsList = cells.ToList();
            foreach (FocusCellModel cellModel in cellsList)
            {
                if (cellModel.UserId == userId)
                    continue; //local user case
                TCell cell = FindCell(cellModel);
                if (cell != null)
                {
                    // The color arrives as a packed ARGB integer.
                    cell.CollaborationColor = Color.FromArgb(cellModel.Color);
                    // The tooltip shows the user's name only while that user is in OnlineUsers.
                    if (CollaborationManager.Instance.OnlineUsers.ContainsKey(cellModel.UserId))
                        cell.TooltipInCollaborative = CollaborationManager.Instance.OnlineUsers[cellModel.UserId].Name;
                    if (cellModel.InEdit)
                    {
                        // An in-edit cell's row is flagged too; that row is reset through the
                        // cell's PRow on the next call, so it is not added to _rowsInEdit.
                        cell.PRow.ConcurentEditable = true;
                        cell.ConcurentEditable = true;
                    }
                    _focusedCells.Add(cell);
                }
                else if (cellModel.InEdit)
                {
                    // When no cell matches, an in-edit mark still flags the row if the row itself
                    // is found.
                    TRow row = FindRow(cellModel);

                    if (row != null)
                    {
                        row.ConcurentEditable = true;
                        _rowsInEdit.Add(row);
                    }
                }
            }
            _latestFocusCellModel = cellsList;
            if (toInvalidate)
                gridControl.Invalidate(true);
        }

        private TCell FindCell(FocusCellModel focusCellModel)
        {
            // A TaskUniqueId of -1 means the model points at an empty row by EmptyRowIndex instead
            // of at a task.
            if (focusCellModel.TaskUniqueId != -1)
            {
                foreach (TRow row in gridControl.TRows)
                    if (((Task) row.Tag).UniqueID == focusCellModel.TaskUniqueId)
                    {
                        foreach (TCell cell in row.Cells)
                            if (cell.PColumn.FieldType == focusCellModel.FieldType)
                                return cell;
                        // Only the first row with the task is searched; if it has no cell with the
                        // field type, null is returned.
                        break;
                    }
            }
            else
            {
                // Out-of-range empty-row indexes give null.
                if (focusCellModel.EmptyRowIndex >= 0 && focusCellModel.EmptyRowIndex < gridControl.TRowsEmpty.Count)
                {
                    foreach (TCell cell in gridControl.TRowsEmpty[focusCellModel.EmptyRowIndex].Cells)
                        if (cell.PColumn.FieldType == focusCellModel.FieldType)
                            return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as FindCell, stopping at the row instead of a cell.
        /// </summary>
        private TRow FindRow(FocusCellModel focusCellModel)
        {
            if (focusCellModel.TaskUniqueId != -1)
            {
                foreach (TRow row in gridControl.TRows)
                    if (((Task) row.Tag).UniqueID == focusCellModel.TaskUniqueId)
                    {
                        return row;
                    }
            }
            else
            {
                if (focusCellModel.EmptyRowIndex >= 0 && focusCellModel.EmptyRowIndex < gridControl.TRowsEmpty.Count)
                    return gridControl.TRowsEmpty[focusCellModel.EmptyRowIndex];
            }
            return null;
        }
    }

    public class NameAndColor
    {
        public string Name { get; set; }
        public Color Color { get; set; }
    }
}
