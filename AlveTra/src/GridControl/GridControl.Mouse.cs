/*
 * Handles mouse input for the grid: pointer movement, double-clicks and automatic column widening.
 * OnMouseMove first hands any pending column or row resize or move to its drag routine. Otherwise
 * it picks a cursor from the header, row-header or cell zone under the pointer, rebuilds drag
 * selections of rows or cells, and forwards enter and leave notifications to individual cells
 * through HoveredCell. Drag selections treat TRows followed by TRowsEmpty as one sequence, so a
 * range can run from the real rows into the empty rows below them. OnDoubleClick clears every drag
 * flag before it formats or auto-fits a header column or opens the info callback for the task,
 * resource or assignment row under the pointer.
 */
using System;
using System.Dynamic;
using System.Linq;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using Velvario.TeamScheduling;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using UPSClient_PCL;
using Point = AlveTra.PseudoDrawing.Point;
using AlveTra.Collaborative_Gantt_Chart;

namespace AlveTra.GridControl
{
    public partial class GridControl : UserControl
    {
        /// <summary>
        /// Position of the cell that last received OnMouseMove, or null when none is tracked. The
        /// Point holds the row index in X and the column index in Y, the reverse of screen
        /// coordinates, as built in OnMouseMove and read by GetCellAt(Point).
        /// </summary>
        public Point? HoveredCell
        {
            get { return hoveredCellPosition; }
            private set { hoveredCellPosition = value; }
        }

        /// <summary>
        /// Runs on every pointer move. Active drags (column or row resize or move) take priority
        /// and skip all cursor, selection and hover logic. Otherwise the header zone, the
        /// row-selection drag, cell outlining, cell-area drag and plain hover each choose the
        /// cursor and selection, and per-cell hover tracking runs last.
        /// </summary>
        public void OnMouseMove(MouseEventArgs e)
        {
            // The grid takes focus on every move. If focus cannot be taken, nothing else runs, so
            // the cursor and hover state stay as they were.
            Focus();
            if (!Focused)
                return;

            // With fewer than two columns the handler does nothing at all.
            if (TColumns.Count < 2)
                return;

            // did we mouse over a cell?
            int c = GetColumnAt(e.X);
            // Both indexes are negative when the pointer is not over a cell. GetRowAt only covers
            // TRows, and empty rows are looked up separately with GetEmptyRowAt further down.
            int r = GetRowAt(e.Y);

            // OverCell is stored even when one or both indexes are -1, so it also records that the
            // pointer is off the cells.
            OverCell = new Point(r, c);
            Cursor cur;
            ColumnAction mCurrentColumnAction;

            if (r >= 0 && c >= 0)
            {
                var cell = TRows[r].Cells[c];

                // Either the show or the hide callback fires on every move over a cell, so
                // subscribers get repeated calls. Neither fires while the pointer is off the
                // cells.
                if(cell.ShouldRefreshSubproject)
                {
                    ShowSubprojectRefreshPopover?.Invoke(cell, e.X, e.Y, c, r);
                }
                else
                {
                    DoNotShowSubprojectRefreshPopover?.Invoke();
                }
            }         

            // While a resize drag is active, column resizing is checked first, so if both flags
            // were set only CResize would run.
            if (Resizing || ResizingRows) // dragging column width or row height
            {
                if (Resizing)
                {
                    CResize(e.X);
                }
                else
                    RResize(e.Y);  
            }
            else if (MovingColumn) // column move
                CMove(e.X, true);
            else if (MovingRow)  // row move
                RMove(e.Y, true);
            else
            {
                // Column-header zone: the pointer is within the header height and no rows are
                // selected. A row selection in progress sends header-height pointers to the row
                // branch below, which uses them to scroll upward.
                if (e.Y <= TColumns.Height && SelectedRows.Count == 0)
                {
                    // cursor
                    mCurrentColumnAction = GetColumnAction(e.X);
                    switch (mCurrentColumnAction)
                    {
                        case ColumnAction.Cross:
                            cur = CustomCursors.CursorCross;
                            break;
                        case ColumnAction.Down:
                            // On the resource assignment screen the down-arrow action shows the
                            // default cursor and never selects columns. The break leaves the
                            // switch straight away.
                            if (mView != null && mView.ScreenType == ScreenTypes.ResourceAssignment)
                            {
                                cur = Cursors.Default;
                                break;
                            }

                            cur = CustomCursors.CursorDownArrow;

                            // A left-button drag across headers adds each column it passes over
                            // that is not yet selected. KeyControl is forced true around
                            // SelectColumn so the call sees a Ctrl-modified selection, and it is
                            // cleared afterwards whatever the real key state is.
                            if (MouseButtons == MouseButtons.Left)
                            {
                                var mCurrentColumn = GetColumnAt(e.X);
                                if (mCurrentColumn >= 0 && mCurrentColumn < TColumns.Count)
                                {
                                    var currentCol = TColumns[mCurrentColumn];
                                    if (!currentCol.Selected)
                                    {
                                        KeyControl = true;
                                        SelectColumn(TColumns[mCurrentColumn]);
                                        KeyControl = false;
                                    }

                                }
                            }
                            break;
                        case ColumnAction.Move:
                            cur = CustomCursors.CursorMove;
                            break;
                        case ColumnAction.Out:
                            cur = Cursors.Default;
                            break;
                        case ColumnAction.Resize:
                            cur = CustomCursors.CursorVResize;
                            break;
                        // The Show action uses the same vertical-resize cursor as Resize.
                        case ColumnAction.Show:
                            cur = CustomCursors.CursorVResize;
                            break;
                        default:
                            cur = Cursors.Default;
                            break;
                    }
                    // The cursor is assigned only when it changes.
                    if (cur != Cursor) Cursor = cur;
                }
                else
                {
                    // A row selection already has an anchor (SelectedFirstRow), so the pointer is
                    // in row-selection mode. The cursor defaults to the right arrow and the row
                    // action can override it.
                    if (SelectedFirstRow != null)
                    {
                        cur = CustomCursors.CursorRightArrow;
                        var aCurrentRowAction = GetRowAction(e.Y);
                        switch (aCurrentRowAction)
                        {
                            // A left-button drag over the row header rebuilds the whole row range
                            // from the anchor to the row under the pointer on each move. It also
                            // scrolls one row beyond the pointer so that dragging near an edge
                            // keeps the grid moving.
                            case ColumnAction.Show: // plus/minus
                                cur = CustomCursors.CursorRightArrow;
                                if (e.Button == MouseButtons.Left)
                                {
                                    // check if autofilter and prevent row selection
                                    if ((mFile != null && mFile.AutoFilterActive) &&
                                        (KeyShift || KeyControl))
                                        return;

                                    // The previous selection is cleared first, so the range always
                                    // reflects only the anchor and the current pointer and never
                                    // accumulates from earlier moves.
                                    SelectAll(false);
                                    // Range selection across the combined sequence, first TRows
                                    // and then TRowsEmpty. This index is the anchor's position in
                                    // TRows, and a negative value means the anchor lies among the
                                    // empty rows.
                                    var selecFirstRowIndex = TRows.IndexOf(SelectedFirstRow);
                                    if (selecFirstRowIndex >= 0)
                                    {
                                        var moveRowIndex = GetRowAt(e.Y);

                                        // The anchor is a real row but the pointer is not on one.
                                        // The pointer is then looked up among the empty rows and
                                        // clamped to the last empty row when it is past them all.
                                        // The selection runs from the anchor to the end of TRows
                                        // and continues with empty rows 0 through the pointer row.
                                        if (moveRowIndex == -1)
                                        {
                                            moveRowIndex = GetEmptyRowAt(e.Y);

                                            if (moveRowIndex == -1)
                                                moveRowIndex = TRowsEmpty.Count - 1;

                                            KeyControl = true;
                                            for (var rowIndex = selecFirstRowIndex; rowIndex < TRows.Count; rowIndex++)
                                                SelectRow(TRows[rowIndex]);

                                            for (var rowIndex = 0; rowIndex <= moveRowIndex; rowIndex++)
                                                SelectRow(TRowsEmpty[rowIndex]);

                                            // scroll previos row
                                            if (e.Y <= TColumns.Height)
                                            {
                                                EnsureVisible((moveRowIndex > 0) ? TRowsEmpty[moveRowIndex - 1] : TRowsEmpty[moveRowIndex], 0);

                                                // scroll first row
                                                if (moveRowIndex == 0 && TRows.Count > 0)
                                                    EnsureVisible(TRows[TRows.Count - 1], 0);
                                            }
                                            else
                                            {
                                                EnsureVisible(
                                                    (moveRowIndex < TRowsEmpty.Count - 1) ? TRowsEmpty[moveRowIndex + 1] : TRowsEmpty[moveRowIndex], 0);
                                            }
                                            KeyControl = false;
                                        }
                                        else
                                        {
                                            // Both ends are real rows, so the order of anchor and
                                            // pointer does not matter. For example, anchor 7 and
                                            // pointer 3 select rows 3 through 7. The bounds are
                                            // clamped to 0 and TRows.Count - 1.
                                            var startRowPos = Math.Max(0, Math.Min(selecFirstRowIndex, moveRowIndex));
                                            var finishRowPos = Math.Min(Math.Max(selecFirstRowIndex, moveRowIndex), TRows.Count - 1);

                                            KeyControl = true;
                                            for (var rowIndex = startRowPos; rowIndex <= finishRowPos; rowIndex++)
                                            {
                                                SelectRow(TRows[rowIndex]);
                                            }
                                            // scroll previos row
                                            if (e.Y <= TColumns.Height + 50)
                                            {
                                                EnsureVisible((moveRowIndex > 0) ? TRows[moveRowIndex - 1] : TRows[moveRowIndex], 0);
                                            }
                                            else
                                            {
                                                EnsureVisible((moveRowIndex < TRows.Count - 1) ? TRows[moveRowIndex + 1] : TRows[moveRowIndex], 0);
                                                // scroll first row
                                                if (moveRowIndex == TRows.Count - 1 && TRowsEmpty.Count > 0)
                                                    EnsureVisible(TRowsEmpty[0], 0);
                                            }
                                            KeyControl = false;
                                        }
                                    }
                                    else
                                    {
                                        // The anchor is an empty row, so its index is taken from
                                        // TRowsEmpty instead.
                                        selecFirstRowIndex = TRowsEmpty.IndexOf(SelectedFirstRow);
                                        var moveRowIndex = GetRowAt(e.Y);

                                        // Both ends are empty rows. The same clamping as the
                                        // real-row case applies, using TRowsEmpty bounds.
                                        if (moveRowIndex == -1)
                                        {
                                            moveRowIndex = GetEmptyRowAt(e.Y);

                                            if (moveRowIndex == -1)
                                                moveRowIndex = TRowsEmpty.Count - 1;

                                            var startRowPos = Math.Max(0, Math.Min(selecFirstRowIndex, moveRowIndex));
                                            var finishRowPos = Math.Min(Math.Max(selecFirstRowIndex, moveRowIndex), TRowsEmpty.Count - 1);

                                            KeyControl = true;
                                            for (var rowIndex = startRowPos; rowIndex <= finishRowPos; rowIndex++)
                                            {
                                                SelectRow(TRowsEmpty[rowIndex]);
                                            }

                                            // Scrolling goes backward when the pointer is in the
                                            // header or above the anchor, and forward otherwise.
                                            // For example, anchor 5 and pointer 2 select empty
                                            // rows 2 through 5 and make empty row 1 visible.
                                            // Reaching empty row 0 while going backward also
                                            // reveals the last real row.
                                            bool previous = false;
                                            // scroll previos row
                                            var previousIndex = (startRowPos > 0) ? startRowPos - 1 : startRowPos;
                                            var nextIndex = (finishRowPos < TRowsEmpty.Count - 1) ? finishRowPos + 1 : finishRowPos;

                                            if (e.Y <= TColumns.Height || moveRowIndex < selecFirstRowIndex)
                                                previous = true;

                                            EnsureVisible((previous) ? TRowsEmpty[previousIndex] : TRowsEmpty[nextIndex], 0);
                                            if (startRowPos == 0 && previous && TRows.Count > 0)
                                                EnsureVisible(TRows[TRows.Count - 1], 0);

                                            KeyControl = false;
                                        }
                                        else
                                        {
                                            // The anchor is an empty row and the pointer is a real
                                            // row above it. The selection covers empty rows 0
                                            // through the anchor plus real rows from the pointer
                                            // to the end of TRows.
                                            KeyControl = true;
                                            for (var rowIndex = 0; rowIndex <= selecFirstRowIndex; rowIndex++)
                                            {
                                                SelectRow(TRowsEmpty[rowIndex]);
                                            }
                                            for (var rowIndex = moveRowIndex; rowIndex < TRows.Count; rowIndex++)
                                            {
                                                SelectRow(TRows[rowIndex]);
                                            }
                                            // scroll previos row
                                            if (e.Y > TColumns.Height + 50)
                                            {
                                                EnsureVisible((moveRowIndex < TRows.Count - 1) ? TRows[moveRowIndex + 1] : TRows[moveRowIndex], 0);
                                                if (moveRowIndex == TRows.Count - 1)
                                                    EnsureVisible(TRowsEmpty[0], 0);
                                            }
                                            else
                                                EnsureVisible((moveRowIndex > 0) ? TRows[moveRowIndex - 1] : TRows[moveRowIndex], 0);

                                            KeyControl = false;
                                        }
                                    }
                                    // Repaints the grid and its child controls so the rebuilt
                                    // selection appears at once.
                                    Invalidate(true);

                                }
                                break;
                            // Row-header resize and move only set the cursor here and do not start
                            // a drag.
                            case ColumnAction.Resize:
                                cur = Cursors.SizeNS;
                                break;
                            case ColumnAction.Move:
                                cur = CustomCursors.CursorMove;
                                break;
                        }
                    }
                    else
                    {
                        // A cell outline drag is in progress. CellOutline takes the pointer, and
                        // the return skips the cursor change and hover tracking for this move.
                        if (OutliningCell)
                        {
                            CellOutline(e.Location);
                            return;
                        }

                        // Over the cell area the cursor is the cross unless a more specific case
                        // below replaces it, or the default when the pointer is outside the
                        // columns.
                        mCurrentColumnAction = GetColumnAction(e.X);
                        if (mCurrentColumnAction == ColumnAction.Out)
                            cur = Cursors.Default;
                        else
                        {
                            cur = CustomCursors.CursorCross;

                            // In the leftmost column's strip, the row action under the pointer can
                            // switch the cursor to expand/collapse, row resize or row move.
                            if (e.X < TColumns[0].Width)
                            {
                                var aCurrentRowAction = GetRowAction(e.Y);
                                switch (aCurrentRowAction)
                                {
                                    case ColumnAction.Show: // plus/minus
                                        {
                                            cur = CustomCursors.CursorRightArrow;
                                        }
                                        break;
                                    case ColumnAction.Resize:
                                        {
                                            cur = Cursors.SizeNS;
                                        }
                                        break;
                                    case ColumnAction.Move:
                                        {
                                            cur = CustomCursors.CursorMove;
                                        }
                                        break;
                                }
                            }

                            int iColumn = GetColumnAt(e.X);
                            int iRow = GetRowAt(e.Y);
                            // A left-button drag with an existing cell selection extends a
                            // rectangular area from SelectedFirstCell to the cell under the
                            // pointer. The four branches cover anchor and pointer each being in
                            // TRows or in TRowsEmpty. A range that crosses between them is split
                            // into one area ending at the last real row and one starting at empty
                            // row 0.
                            if (MouseButtons == MouseButtons.Left && SelectedCells.Count > 0 && SelectedFirstCell != null && SelectedFirstCell != null)
                            {
                                var startRowIndex = TRows.IndexOf(SelectedFirstCell.PRow);
                                if (iRow >= 0 && iRow < TRows.Count)
                                {
                                    if (startRowIndex >= 0 && startRowIndex < TRows.Count)
                                    {
                                        if (iColumn >= 0 && iColumn < TColumns.Count && SelectedFirstCell != null)
                                        {
                                            // With Shift held, the anchor is reset to the first
                                            // selected cell. The area is reselected only when the
                                            // pointer's cell differs from the last selected cell,
                                            // so repeated moves inside one cell do nothing. The
                                            // final argument is false only on the
                                            // Ctrl-without-Shift path.
                                            if (KeyControl || KeyShift)
                                            {
                                                if (KeyShift && SelectedCells.Count > 0)
                                                {
                                                    SelectedFirstCell = SelectedCells[0] as TCell;
                                                    var lastSelectedCell = SelectedCells[SelectedCells.Count - 1] as TCell;
                                                    var lastSelectedCellIndex = TRows.IndexOf(lastSelectedCell?.PRow);
                                                    if (iRow != lastSelectedCellIndex || TColumns.IndexOf(lastSelectedCell?.PColumn) != iColumn)
                                                    {
                                                        SelectAreaOfCells(startRowIndex, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true,
                                                            true);
                                                    }
                                                }
                                                else
                                                    SelectAreaOfCells(startRowIndex, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true,
                                                        false);
                                            }
                                            else
                                                SelectAreaOfCells(startRowIndex, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true, true);

                                        }
                                    }
                                    else
                                    {
                                        // The anchor is an empty row and the pointer is a real
                                        // row. Real rows from the pointer to the last real row and
                                        // empty rows 0 through the anchor are selected in the same
                                        // columns.
                                        startRowIndex = TRowsEmpty.IndexOf(SelectedFirstCell.PRow);
                                        if (startRowIndex >= 0 && startRowIndex < TRowsEmpty.Count)
                                        {
                                            if (iColumn >= 0 && iColumn < TColumns.Count && SelectedFirstCell != null)
                                            {
                                                if (KeyControl || KeyShift)
                                                {
                                                    if (KeyShift && SelectedCells.Count > 0)
                                                    {
                                                        SelectedFirstCell = SelectedCells[0] as TCell;
                                                        SelectAreaOfCells(TRows.Count - 1, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true,
                                                            true);
                                                        SelectAreaOfEmptyCells(0, TColumns.IndexOf(SelectedFirstCell.PColumn), startRowIndex, iColumn, true,
                                                            true);
                                                    }
                                                    else
                                                    {
                                                        SelectAreaOfCells(TRows.Count - 1, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true,
                                                            false);
                                                        SelectAreaOfEmptyCells(0, TColumns.IndexOf(SelectedFirstCell.PColumn), startRowIndex, iColumn,
                                                            true, true);
                                                    }
                                                }
                                                else
                                                {
                                                    SelectAreaOfCells(TRows.Count - 1, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true,
                                                        true);
                                                    SelectAreaOfEmptyCells(0, TColumns.IndexOf(SelectedFirstCell.PColumn), startRowIndex, iColumn, true,
                                                        false);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The pointer is below the real rows. iRow is reused as an
                                    // index into TRowsEmpty from here on.
                                    iRow = GetEmptyRowAt(e.Y);
                                    if (iRow >= 0 && iRow < TRowsEmpty.Count)
                                    {
                                        // The anchor is a real row. Real rows from the anchor to
                                        // the end of TRows and empty rows 0 through the pointer
                                        // row are selected.
                                        if (startRowIndex >= 0 && startRowIndex < TRows.Count)
                                        {
                                            if (iColumn >= 0 && iColumn < TColumns.Count && SelectedFirstCell != null)
                                            {
                                                if (KeyControl || KeyShift)
                                                {
                                                    if (KeyShift && SelectedCells.Count > 0)
                                                    {
                                                        SelectedFirstCell = SelectedCells[0] as TCell;
                                                        SelectAreaOfCells(startRowIndex, TColumns.IndexOf(SelectedFirstCell.PColumn), TRows.Count - 1, iColumn, true,
                                                            true);
                                                        SelectAreaOfEmptyCells(0, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true,
                                                            true);
                                                    }
                                                    else
                                                    {
                                                        SelectAreaOfCells(startRowIndex, TColumns.IndexOf(SelectedFirstCell.PColumn), TRows.Count - 1, iColumn, true,
                                                            false);
                                                        SelectAreaOfEmptyCells(0, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn,
                                                            true, false);
                                                    }
                                                }
                                                else
                                                {
                                                    SelectAreaOfCells(startRowIndex, TColumns.IndexOf(SelectedFirstCell.PColumn), TRows.Count - 1, iColumn, true,
                                                        true);
                                                    SelectAreaOfEmptyCells(0, TColumns.IndexOf(SelectedFirstCell.PColumn), iRow, iColumn, true,
                                                        false);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Both anchor and pointer are empty rows, so only
                                            // SelectAreaOfEmptyCells runs. With Shift held it
                                            // again skips reselecting while the pointer stays on
                                            // the last selected cell.
                                            startRowIndex = TRowsEmpty.IndexOf(SelectedFirstCell.PRow);
                                            if (startRowIndex >= 0 && startRowIndex < TRowsEmpty.Count && iColumn >= 0 && iColumn < TColumns.Count && SelectedFirstCell != null)
                                            {
                                                if (KeyControl || KeyShift)
                                                {
                                                    if (KeyShift && SelectedCells.Count > 0)
                                                    {
                                                        SelectedFirstCell = SelectedCells[0] as TCell;
                                                        var lastSelectedCell = SelectedCells[SelectedCells.Count - 1] as TCell;
                                                        var lastSelectedCellIndex = TRowsEmpty.IndexOf(lastSelectedCell?.PRow);
                                                        if (iRow != lastSelectedCellIndex || TColumns.IndexOf(lastSelectedCell?.PColumn) != iColumn)
                                                        {
                                                            SelectAreaOfEmptyCells(iRow, TColumns.IndexOf(SelectedFirstCell.PColumn), startRowIndex, iColumn, true,
                                                                true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        SelectAreaOfEmptyCells(iRow, TColumns.IndexOf(SelectedFirstCell.PColumn), startRowIndex, iColumn, true,
                                                            true);
                                                    }
                                                }
                                                else
                                                {
                                                    SelectAreaOfEmptyCells(iRow, TColumns.IndexOf(SelectedFirstCell.PColumn), startRowIndex, iColumn, true,
                                                        true);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No drag is in progress, so only hover cursors apply over a real
                                // cell.
                                if (iRow != -1 && iColumn != -1)
                                {
                                    var tRow = TRows[iRow];

                                    // The expand/collapse glyph hit box is 14 pixels wide, ending
                                    // at the row's indent, and spans from 2 to 14 pixels below the
                                    // cell top. For example, a cell starting at X=100 with indent
                                    // 30 reacts for X from 116 to 130. Over the glyph the cursor
                                    // returns to the default.
                                    if (tRow.HasPlusMinus && tRow.Cells[iColumn].ShowPlusMinus)
                                    {
                                        var indent = tRow.Indent;
                                        var cellStart = GetCellStart(e.X, e.Y);

                                        if (e.X >= cellStart.X + indent - 14 && e.X <= cellStart.X + indent && e.Y >= cellStart.Y + 2 &&
                                            e.Y <= cellStart.Y + 14)
                                        {
                                            cur = Cursors.Default;
                                        }
                                    }

                                    // OverHyperlink receives coordinates relative to the cell. For
                                    // example, a cell starting at (200, 40) and a pointer at (215,
                                    // 48) give (15, 8).
                                    if (tRow.Cells[iColumn].HasHyperlink || tRow.Cells[iColumn].isHyperlink)
                                    {

                                        var cellStart = GetCellStart(e.X, e.Y);
                                        cellStart.X = e.X - cellStart.X;
                                        cellStart.Y = e.Y - cellStart.Y;
                                        bool overHyperlink = tRow.Cells[iColumn].OverHyperlink(cellStart);
                                        if (overHyperlink)
                                            cur = Cursors.Hand;
                                    }
                                }

                                // When Highlight differs from the row under the pointer, the
                                // parent screen is told the pointer's Y on each such move so it
                                // can move the highlight.
                                if (Highlight != iRow)
                                {
                                    ScreenControlParent.RaiseHighlightMousePositionChanged(this, e.Y);
                                }
                            }
                        }
                    }

                    // In an editable grid, a 40-pixel band just right of the indent in a task-name
                    // cell shows the horizontal-resize cursor. This band overrides any cursor
                    // chosen above unless the cell disables outlining.
                    if (IsEditable())
                    {
                        var xiColumn = GetColumnAt(e.X);
                        var xiRow = GetRowAt(e.Y);

                        if (xiColumn >= 0 && xiRow >= 0 && TColumns[xiColumn].FieldType == FieldConstants.TASK_NAME)
                        {
                            var tCell = TRows[xiRow].Cells[xiColumn];

                            if (!tCell.DisableOutline)
                            {
                                var cellStart = GetCellLocation(tCell);
                                cellStart.X += tCell.Indent;
                                if (e.X > cellStart.X && e.X < cellStart.X + 40)
                                {
                                    cur = Cursors.SizeWE;
                                }
                            }
                        }
                    }
                    // This assignment covers every path of the row and cell branches, including
                    // the row-header branch.
                    if (Cursor != cur)
                        Cursor = cur;

                    // show wait cursor if we are waiting for the server to respond to our edit request
                    if (IsCollaborative)
                    {
                        // The wait cursor is applied last, after the change check, so it wins over
                        // every other cursor while a collaborative edit response is pending.
                        if (CollaborationManager.Instance.WaitEditResponse)
                        {
                            Cursor = Cursors.WaitCursor;
                        }
                    }
                }
                // Hover tracking for cells in TRows. The previously hovered cell gets OnMouseLeave
                // before the new one gets OnMouseMove, so a cell never sees a move without its
                // predecessor being told first. HoveredCell X is compared with the row and Y with
                // the column.
                if (r > -1 && c > -1 && r < TRows.Count)
                {
                    TCell hoveredCell = null;
                    if (HoveredCell != null)
                    {
                        var currentHoveredCell = HoveredCell.Value;
                        if (currentHoveredCell.X != r || currentHoveredCell.Y != c)
                        {
                            hoveredCell = GetCellAt(currentHoveredCell);
                            hoveredCell?.OnMouseLeave();
                        }
                    }
                    // GetCellAt returns null for an index it cannot resolve, in which case nothing
                    // is tracked as hovered.
                    hoveredCell = GetCellAt(r, c);
                    if (hoveredCell == null)
                    {
                        HoveredCell = null;
                    }
                    else
                    {
                        HoveredCell = new Point(r, c);
                        hoveredCell.OnMouseMove(e.X, e.Y);
                    }
                }
                else
                {
                    // We get out of range when outside of the area of the table or hovering over the
                    // column header, so checking mouse over on hover area may or may not apply
                    if (TeamWorkSchedule.Active && TeamSchedulingAppInterop.GetWorkScheduleFloatingPanelIsVisible() && !TeamSchedulingAppInterop.GetWorkScheduleFloatingPanelIsMouseOver())
                    {
                        TeamSchedulingAppInterop.HideWorkScheduleFloatingPanel();
                    }
                    // The last hovered cell gets its leave notification when the pointer leaves
                    // the cell area, and tracking is cleared.
                    if ((r == -1 || c == -1) && HoveredCell != null)
                    {
                        var oldHoveredCell = GetCellAt(HoveredCell.Value);
                        oldHoveredCell?.OnMouseLeave();
                        HoveredCell = null;
                    }
                }
            }
        }

        /// <summary>
        /// The Point's X is the row and Y the column, matching how HoveredCell is stored.
        /// </summary>
        private TCell GetCellAt(Point location)
        {
            return GetCellAt(location.X, location.Y);
        }

        /// <summary>
        /// Any exception from indexing, such as a negative or stale index after rows or cells
        /// change, becomes null. Callers therefore use null checks instead of bounds checks.
        /// </summary>
        private TCell GetCellAt(int rowIndex, int colIndex)
        {
            try
            {                
                return TRows[rowIndex].Cells[colIndex];
            }
            catch (Exception)
            {
                return null;
            }                                           
        }        

        protected void OnMouseWheel(MouseEventArgs e)
        {
        }

        /// <summary>
        /// All drag flags are cleared first, so a double-click ends any resize, move or outline
        /// that the first click started. A header double-click then formats or auto-fits a column,
        /// and a cell double-click opens the matching task, resource or assignment callback.
        /// </summary>
        public void OnDoubleClick(EventArgs e)
        {
            MovingColumn = false;
            MovingRow = false;
            OutliningCell = false;
            Resizing = false;
            ResizingRows = false;

            var mousePosition = PointToClient(MousePosition);

            // Double-clicking inside a header, at least 2 pixels from either edge, opens column
            // formatting. Header actions need rows or Global.HPPMode.
            if (mousePosition.Y < TColumns.Height && (TRows.Count > 0 || Global.HPPMode))
            {
                var columnX = GetColumnStartAt(mousePosition.X); 
                var column = GetColumnAt(mousePosition.X);
                if(column != -1)
                {
                    int width = TColumns[column].Width;
                    if (mousePosition.X > columnX + 2 && mousePosition.X < columnX + width - 2)
                        FormatColumn();
                }
            }

            // A double-click on a header resize grip auto-fits a column to its text width.
            if (MouseButtons == MouseButtons.Left || MouseButtons == MouseButtons.Middle || MouseButtons == MouseButtons.None)
            {
                var point = PointToClient(MousePosition);
                
                if (point.Y < TColumns.Height && (TRows.Count > 0 || Global.HPPMode))
                {
                    var colAction = GetColumnAction(point.X);
                    if (colAction == ColumnAction.Resize)
                    {
                        var column = GetColumnAt(point.X);

                        var tColumn = TColumns[column];

                        // A next column narrower than WidthMultiplier gets the fit. Otherwise the
                        // left edge of the clicked column is rebuilt from column 0's width plus
                        // the widths of the columns scrolled into view before it. A pointer within
                        // 6 pixels right of that edge fits the preceding column.
                        if (column + 1 < TColumns.Count && TColumns[column + 1].Width < TColumn.WidthMultiplier)
                        {
                            column++;
                            tColumn = TColumns[column];
                        }
                        else
                        {
                            var width = TColumns[0].Width;

                            for (var i1 = hScrollBar.Value + 1; i1 < column; i1++)
                                width += TColumns[i1].Width;

                            if (point.X - width >= 0 && point.X - width <= 6)
                            {
                                column--;
                                tColumn = TColumns[column];
                            }
                        }

                        // The width is at least 10 and is rounded up to a multiple of
                        // WidthMultiplier. For a multiplier of 8, 27 becomes 32 and 24 stays 24.
                        // FIELD_NONE columns keep their width.
                        var textWidth = Math.Max(10, tColumn.TextWidth);

                        if (textWidth % TColumn.WidthMultiplier != 0)
                            textWidth = (int)(((int)(textWidth / TColumn.WidthMultiplier) + 1) * TColumn.WidthMultiplier);
                        if (tColumn.FieldType != FieldId.FIELD_NONE)
                        {
                            tColumn.Width = textWidth;
                        }
                        Invalidate(true);
                    }
                }
            }

            // Row and column under the pointer, used to pick which info callback to run.
            var row = GetRowAt(mousePosition.Y);
            var iColumn = GetColumnAt(mousePosition.X);

            // open task/resource dialog
            if (Parent != null && Parent.Name == "panelGridUnassigned" && iColumn == 1)
                return;

            // On the resource assignment screen, column 2 hit-tests the drawn rectangles of every
            // assignment in the active view's file. The first unscheduled assignment hit opens its
            // task info with no field type. Scheduled hits do not stop the scan.
            if (mView != null && mView.ScreenType == ScreenTypes.ResourceAssignment && iColumn == 2)
            {     
                foreach (ResourceAssignment ra in Global.app.activeView.View.mFile.AllResourceAssignments)
                {
                    if (mousePosition.X >= ra.DrawStart + ra.DrawOffset.X && mousePosition.X <= ra.DrawFinish + ra.DrawOffset.X &&
                        mousePosition.Y >= ra.DrawOffset.Y && mousePosition.Y <= ra.DrawHeight + ra.DrawOffset.Y)
                    {
                        if (ra.IsUnscheduled)
                        {
                            ShowTaskInfo?.Invoke(ra.Task, null);
                            break;
                        }
                    }
                }
            }
            else if (row >= 0 && row < TRows.Count && iColumn >= 0 && iColumn < TColumns.Count)
            {
                // The selection is saved before any dialog callback and restored after all of
                // them.
                SaveSelection();

                // A row whose Tag is a Task and whose Tag2 is null is a task row. A recurring task
                // with a RecurringTask opens the recurring dialog. Otherwise, non-null, non-group
                // tasks open task info focused on the clicked column's field.
                if (TRows[row].Tag != null && TRows[row].Tag is Task && TRows[row].Tag2 == null)
                {
                    var task = (Task) TRows[row].Tag;
                    if ((task != null && !task.IsNull) || task.RecurringTask == null)
                    {
                        if (task.Recurring == null || !(bool) task.Recurring || task.RecurringTask == null)
                        {
                            if (!task.IsNull && !task.IsGroup)
                            {
                                ShowTaskInfo?.Invoke(task, TColumns[iColumn].FieldType);
                            }
                        }
                        else
                        {
                            ShowReccuringTaskInfo?.Invoke(task);
                        }
                    }
                }
                if (row < TRows.Count)
                {
                    // A Resource in Tag with no Tag2 is a resource row, and only non-null,
                    // non-group resources open their info.
                    if (TRows[row].Tag != null && TRows[row].Tag is Resource && TRows[row].Tag2 == null)
                    {
                        var resource = (Resource) TRows[row].Tag;
                        if (resource != null && !resource.IsNull && !resource.IsGroup)
                        {
                            ShowResourceInfo?.Invoke(resource);
                        }
                    }
                }
                if (row < TRows.Count)
                {
                    // A non-null Tag2 marks an assignment row. Tag2 is cast to ResourceAssignment
                    // and opens assignment info.
                    if (TRows[row].Tag != null && TRows[row].Tag2 != null)
                    {
                        var assignment = (ResourceAssignment) TRows[row].Tag2;
                        if (assignment != null)
                        {
                            ShowAssignmentInfo?.Invoke(assignment);
                        }
                    }
                }

                RestoreSelection();
            }
        }

        /// <summary>
        /// Widens each column whose text is wider than the column, rounding up to a multiple of
        /// WidthMultiplier as the double-click auto-fit does. Columns are never narrowed,
        /// FIELD_NONE columns are skipped, and no repaint is requested here.
        /// </summary>
        public void ExpandColumns()
        {
            foreach (TColumn tColumn in TColumns)
            {
                if (tColumn.TextWidth > tColumn.Width)
                {
                    var width = tColumn.TextWidth;
                    if (width % TColumn.WidthMultiplier != 0)
                        width = (int) (((int) (width / TColumn.WidthMultiplier) + 1) * TColumn.WidthMultiplier);
                    if (tColumn.FieldType != FieldId.FIELD_NONE)
                    {
                        tColumn.Width = width;
                    }
                }
            }
        }
    }
}
