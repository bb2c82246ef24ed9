/*
 * Maps between real row indices and visible-row positions, moves between neighbouring cells and
 * rows while skipping zero-width columns and hidden rows, and scrolls so that a cell, column or
 * row comes into view. Rows live in TRows, followed by TRowsEmpty. Navigation and scrolling treat
 * the empty rows as continuing after the last real row, so a combined index at or past TRows.Count
 * points into TRowsEmpty. Vertical scroll state is kept in vScrollBar_Value as a combined row
 * index and is turned into a count of visible rows before it is passed to
 * ScreenControlParent.ScrollVTo. The class also rebuilds a column after its definition dialog,
 * turns the selected cells into selected resources or tasks before raising the selection event,
 * and disposes its row, column and cell collections.
 */
using System;
using System.Collections;
using System.Collections.Generic; //for List<T>, for example
using System.Globalization;
using System.Text;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;

namespace AlveTra.GridControl
{
    public partial class GridControl : UserControl, IDisposable
    {
        public delegate void RowBeforeExpandDelegate(int Index);

        public delegate void RowAfterExpandDelegate(int Index, int Count);

        public delegate void RowBeforeCollapseDelegate(int Index);

        public delegate void RowAfterCollapseDelegate(int Index, int Count);

        public delegate void DelegateNumberOfRowsForRowChanged(int RowRealIndex, int NewNumberOfRows);


        public enum ColumnAction
        {
            Down,
            Cross,
            Resize,
            Move,
            Show,
            Out,
            DragSelected,
            DragStart,
            PreShow,
            Resize2,
            Nothing,
            ResizingColumn,
            DraggingSplitter,
            DraggingColomnOrCell,
            SelectingColumn,
            ResizingHiddenColumn
        }

        /// <summary>
        /// Orders boxed ints by subtraction, so Compare(3, 5) gives -2 and the smaller value sorts
        /// first; both arguments must be boxed int values or the casts throw InvalidCastException.
        /// </summary>
        public class IntegerComparer : IComparer<object>
        {
            public int Compare(object x, object y) => (int) x - (int) y;
        }

        /// <summary>
        /// An immutable column and row pair, set once in the constructor.
        /// </summary>
        public class CellPosition
        {
            public readonly int Column;
            public readonly int Row;
            public CellPosition(int column, int row)
            {
                Column = column;
                Row = row;
        }
        }

        /// <summary>
        /// Returns 1000 when the grid and mTable hold different numbers of columns, otherwise the
        /// index of the first column whose FieldType differs; 0 is returned when every pair
        /// matches.
        /// </summary>
        public int CheckColumnsToBeCorrect()
        {
            if (TColumns.Count != mTable.Columns.Count) return 1000;
            for (int i = 0; i < TColumns.Count; i++)
            {
                if (TColumns[i].FieldType != ((Column) mTable.Columns[i]).FieldType) return i;
            }
            return 0;
        }

        /// <summary>
        /// Starts at -1 and counts the visible rows among indices 0.._index, so visibility [T, F,
        /// T] with _index 2 gives 1. A hidden row gives the position of the last visible row before
        /// it, or -1 when there is none. An _index past the end is clamped to TRows.Count, and
        /// External rows are counted here, unlike in GetVisibleIndexForIndex.
        /// </summary>
        public int GetRowVisibleIndex(int _index)
        {
            int j = -1;
            for (int i = 0; i <= _index && i < TRows.Count; i++)
                if (TRows[i].Visible) j++;
            return j;
        }

        /// Convert the visible index of a row, to it's real index
        /// <param name="vi">Real index</param>
        /// <returns>Visual index</returns>
        public int GetIndexForVisibleIndex(int vi)
        {
            // Only a visible row can match, so with visibility [F, T, T], vi 0 gives 1 and vi 1
            // gives 2. Returns -1 when fewer visible rows exist.
            int i = 0;
            int c = 0;
            foreach (TRow Row in TRows)
            {
                if (Row.Visible && c == vi)
                    return i;
                if (Row.Visible)
                    c++;
                i++;
            }
            return -1;
        }

        /// Convert a row index to a visible row index
        /// <param name="index">Real row number</param>
        /// <returns>Visible row number</returns>
        public int GetVisibleIndexForIndex(int index)
        {
            // i tracks the real index and c counts the earlier rows that are visible and not
            // External. With [visible, External, visible], index 2 gives 1. An External row or an
            // out-of-range index gives -1, and a hidden row gets the same number as the next
            // visible row.
            int i = 0;
            int c = 0;
            foreach (TRow Row in TRows)
            {
                if (i == index)
                    return (Row.External ? -1 : c);
                if (Row.Visible && !Row.External)
                    c++;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Builds a header from the column strings joined by the current culture's list separator
        /// and ends it with a newline, then appends the row strings with nothing added between
        /// them; with no columns the header and its newline are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (TColumns.Count > 0)
            {
                sb.Append(TColumns[0].ToString());
                for (int i = 1; i < TColumns.Count; i++)
                {
                    sb.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    sb.Append(TColumns[i].ToString());
                }

                sb.Append(System.Environment.NewLine);
            }
            for (int i = 0; i < TRows.Count; i++)
            {
                sb.Append(TRows[i].ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Looks for the task-name column on task views or the resource-name column on resource
        /// views and stores the result in IndexOfNameColumnValue, so reading this getter also
        /// updates that field. It gives -1 when there is no view, when the item type is neither, or
        /// when no column matches.
        /// </summary>
        public int IndexOfNameColumn
        {
            get
            {
                if (mView == null)
                    return -1;
                int c = -1;
                foreach (TColumn col in TColumns)
                {
                    c++;
                    if ((mView.ItemsType == ClassType.Task &&
                         col.FieldType == FieldConstants.TASK_NAME) ||
                        (mView.ItemsType == ClassType.Resource &&
                         col.FieldType == FieldConstants.RESOURCE_NAME))
                    {
                        IndexOfNameColumnValue = c;
                        return c;
                    }
                }
                IndexOfNameColumnValue = -1;
                return IndexOfNameColumnValue;
            }
        }

        public event ChangedEventHandler EditControlChanged;

        /// <summary>
        /// Hands the link to the OnFollowLink handler and does nothing when no handler is attached;
        /// any exception the handler throws is swallowed and replaced by a warning shown through
        /// ShowMessageBox.
        /// </summary>
        private void FollowLink(string mLink)
        {
            try
            {
                OnFollowLink?.Invoke(mLink);
            }
            catch (Exception)
            {
                ShowMessageBox?.Invoke(msgOpenLinkWarning, Global.ProductName);
            }
        }

        /// <summary>
        /// Looks right of mCell for the next column with a non-zero width, assuming cell indices
        /// line up with column indices; for example, widths [20, 0, 50] from cell 0 skip index 1
        /// and land on 2. Without ChangeRow the result is null past the last column. With ChangeRow
        /// it moves to the row that NextRow returns and searches from column index 1, so column 0
        /// is not chosen there.
        /// </summary>
        private TCell NextCell(TCell mCell, bool ChangeRow)
        {
            TCell mNCell = null;
            int c = mCell.PRow.Cells.IndexOf(mCell);
            int c1 = c + 1;

            if (!ChangeRow)
            {
                c = mCell.PRow.Cells.IndexOf(mCell);
                while (c1 < TColumns.Count && TColumns[c1].Width == 0) c1++;
                if (c1 < TColumns.Count)
                    if (c1 != c) mNCell = mCell.PRow.Cells[c1];
            }
            else
            {
                c = mCell.PRow.Cells.IndexOf(mCell);
                while (c1 < TColumns.Count && TColumns[c1].Width == 0) ++c1;
                if (c1 < TColumns.Count && c1 != c)
                {
                    mNCell = mCell.PRow.Cells[c1];
                }
                else
                {
                    // NextRow keeps the same column index; here only the row of its result is
                    // used.
                    mCell = NextRow(mCell);
                    if (mCell != null)
                    {
                        c1 = 1;
                        while (c1 < TColumns.Count && TColumns[c1].Width == 0) ++c1;
                        if (c1 < TColumns.Count) mNCell = mCell.PRow.Cells[c1];
                    }
                }
            }

            return mNCell;
        }

        /// <summary>
        /// Walks left past zero-width columns and stops while c1 is still above 0, so column 0 is
        /// never returned and a null cell gives null.
        /// </summary>
        private TCell PreviousCell(TCell mCell, bool ChangeRow)
        {
            TCell mNCell = null;

            if (mCell == null) return mNCell;
            int c = mCell.PRow.Cells.IndexOf(mCell);
            int c1 = c - 1;

            if (!ChangeRow)
            {
                c = mCell.PRow.Cells.IndexOf(mCell);
                while (c1 > 0 && TColumns[c1].Width == 0) --c1;
                if (c1 > 0)
                    if (c1 != c) mNCell = mCell.PRow.Cells[c1];
            }
            return mNCell;
        }

        /// <summary>
        /// Returns the cell in the same column of the next visible row. After the last visible real
        /// row it goes to the first empty row, from an empty row it goes to the next empty row, and
        /// past the end it returns null. r is the real index plus one, so r &gt; 0 means the cell
        /// is in TRows.
        /// </summary>
        private TCell NextRow(TCell mCell)
        {
            TCell mNCell = null;
            if (mCell == null)
                return mNCell;
            int r = TRows.IndexOf(mCell.PRow) + 1;
            int c = mCell.PRow.Cells.IndexOf(mCell);
            if (r > 0 && r < TRows.Count)
            {
                while (r < TRows.Count && !TRows[r].Visible) r++;
                if (r < TRows.Count)
                {
                    mNCell = TRows[r].Cells[c];
                }
                else if (TRowsEmpty.Count > 0)
                {
                    mNCell = TRowsEmpty[0].Cells[c];
                }
            }
            else
            {
                // A cell on the last real row (r == TRows.Count) moves to TRowsEmpty[0]. Otherwise
                // the cell is not in TRows (IndexOf gives -1, so r is 0), and r becomes its
                // empty-row position plus one; for example, TRowsEmpty[1] gives 2.
                r = r == TRows.Count && TRows.Count > 0 ? 0 : TRowsEmpty.IndexOf(mCell.PRow) + 1;
                if (r < TRowsEmpty.Count && r >= 0)
                {
                    mNCell = TRowsEmpty[r].Cells[c];
                }
            }
            return mNCell;
        }

        /// <summary>
        /// Returns the cell in the same column of the previous visible row, and stays on mCell at
        /// the first real row or when no visible row lies above it. An empty row steps back to the
        /// previous empty row, and the first empty row steps back to the last visible real row.
        /// </summary>
        private TCell PreviousRow(TCell mCell)
        {
            TCell mNCell = null;
            if (mCell == null)
                return mNCell;
            int r = TRows.IndexOf(mCell.PRow) - 1;
            int c = mCell.PRow.Cells.IndexOf(mCell);
            if (TRows.IndexOf(mCell.PRow) == 0) mNCell = mCell;
            else
            {
                if (r >= 0)
                {
                    while (r >= 0 && !TRows[r].Visible) r--;
                    if (r >= 0)
                    {
                        mNCell = TRows[r].Cells[c];
                    }
                    else mNCell = mCell;
                }
                else
                {
                    // Reached only when the cell is not in TRows, because IndexOf gave -1 and r is
                    // -2.
                    r = TRowsEmpty.IndexOf(mCell.PRow) - 1;
                    if (r < 0)
                    {
                        r = TRows.Count - 1;
                        while (r >= 0 && !TRows[r].Visible) r--;
                        if (r >= 0)
                            mNCell = TRows[r].Cells[c];
                        else
                            mNCell = mCell;
                    }
                    else
                    {
                        mNCell = TRowsEmpty[r].Cells[c];
                    }
                }
            }
            return mNCell;
        }

        /// <summary>
        /// Brings the column into view first and then the row; passing 0 selects the computed
        /// scroll rather than a relative step.
        /// </summary>
        public void EnsureVisible(TCell mCell)
        {
            EnsureVisible(mCell.PColumn);
            EnsureVisible(mCell.PRow, 0);
        }

        /// <summary>
        /// Treats hScrollBar.Value as a column index offset by one from the target (cUpper). A
        /// column left of the scroll position scrolls straight back to cUpper. A column to the
        /// right is scrolled one step at a time until its right edge fits within Width or the
        /// scroll reaches cUpper, recomputing the edge after each step.
        /// </summary>
        private void EnsureVisible(TColumn mColumn)
        {
            int cUpper = TColumns.IndexOf(mColumn) - 1;
            if (cUpper < hScrollBar.Value)
            {
                hScrollBar.Value = cUpper;
            }
            else if (cUpper > hScrollBar.Value)
            {
                int mLast = GetColumnStart(cUpper + 1) + mColumn.Width;
                while (mLast > Width)
                {
                    if (hScrollBar.Value < cUpper) hScrollBar.Value++;
                    else
                    {
                        break;
                    }

                    mLast = GetColumnStart(cUpper + 1) + mColumn.Width;
                }
            }
        }

        /// <summary>
        /// A positive addToVScroll only scrolls by that many rows, on both the bar and
        /// vScrollBar_Value, and tells the parent. Otherwise it finds the row's combined index and
        /// scrolls up to it, or scrolls down until the row's bottom fits.
        /// </summary>
        public void EnsureVisible(TRow mRow, int addToVScroll = 0)
        {
            if (addToVScroll > 0)
            {
                vScrollBar.Value += addToVScroll;
                vScrollBar_Value += addToVScroll;
                ScreenControlParent.ScrollVTo(vScrollBar_Value);
            }
            else
            {
                int n, r;
                int rV = vScrollBar_Value;
                r = TRows.IndexOf(mRow);
                if (r < 0)
                {
                    r = TRowsEmpty.IndexOf(mRow);
                    if (r >= 0) r += TRows.Count;
                }

                // If the row is in neither list, it is matched by Tag against TRows. When nothing
                // matches, r ends at TRows.Count, the position of the first empty row.
                if (r == -1)
                {
                    r = 0;
                    foreach (TRow Row in TRows)
                    {
                        if (Row.Tag.Equals(mRow.Tag))
                        {
                            break;
                        }

                        r++;
                    }
                }

                if (r < rV)
                {
                    vScrollBar_Value = r;
                    // Turns the combined index into a visible count: visible real rows up to r,
                    // minus one, plus the offset into the empty rows. With visibility [T, F, T]
                    // and r = 4, this gives -1 + 2 + (4 - 3) = 2.
                    n = -1;
                    if (r < TRows.Count)
                    {
                        for (int i = 0; i <= r; i++)
                            if (TRows[i].Visible) n++;
                    }
                    else
                    {
                        for (int i = 0; i < TRows.Count; i++)
                            if (TRows[i].Visible) n++;
                        n += r - TRows.Count;
                    }

                    ScreenControlParent.ScrollVTo(n);
                }
                else if (r > rV)
                {
                    int mLast = GetRowStart(r) + mRow.Height;
                    // The row's bottom edge has to sit at least 16 pixels above the control's
                    // bottom edge. The loop stops once it does, or once scrolling reaches the row
                    // itself.
                    while (mLast > Height - 16)
                    {
                        if (vScrollBar_Value < r) vScrollBar_Value++;
                        else
                        {
                            break;
                        }

                        mLast = GetRowStart(r) + mRow.Height;
                    }

                    // The parent is only told to scroll when the loop actually moved
                    // vScrollBar_Value.
                    if (rV != vScrollBar_Value)
                    {
                        n = -1;
                        if (vScrollBar_Value < TRows.Count)
                        {
                            for (int i = 0; i <= vScrollBar_Value; i++)
                                if (TRows[i].Visible) n++;
                        }
                        else
                        {
                            for (int i = 0; i < TRows.Count; i++)
                                if (TRows[i].Visible) n++;
                            n += vScrollBar_Value - TRows.Count;
                        }

                        ScreenControlParent.ScrollVTo(n);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the row overload but only looks in TRows and reaches the parent through
        /// Parent.Parent. When scrolling down, it keeps stepping while the row's bottom is still
        /// above 0, so it usually stops with vScrollBar_Value equal to r.
        /// </summary>
        private void EnsureVisibleForPage(TRow mRow)
        {
            int n;
            int rV = vScrollBar_Value;
            int r = TRows.IndexOf(mRow);
            if (r < rV)
            {
                vScrollBar_Value = r;
                n = -1;
                for (int i = 0; i <= r; i++)
                    if (TRows[i].Visible) n++;
                ((ScreenControl) Parent.Parent).ScrollVTo(n);
            }
            else if (r > rV)
            {
                int mLast = GetRowStart(r) + mRow.Height;
                while (mLast > 0)
                {
                    if (vScrollBar_Value < r) vScrollBar_Value++;
                    else
                    {
                        break;
                    }

                    mLast = GetRowStart(r) + mRow.Height;
                }

                if (rV != vScrollBar_Value)
                {
                    n = -1;
                    for (int i = 0; i <= vScrollBar_Value; i++)
                        if (TRows[i].Visible) n++;
                    ((ScreenControl) Parent.Parent).ScrollVTo(n);
                }
            }
        }

        private void menuColumnHide_Click(object sender, EventArgs e)
        {
            HideColumn();
        }

        /// <summary>
        /// Forwards the row to the parent's HightlightRow, and does nothing when there is no
        /// parent.
        /// </summary>
        private void SetHighlight(int _NewHighlite)
        {
            if (ScreenControlParent != null) ScreenControlParent.HightlightRow = _NewHighlite;
        }

        /// <summary>
        /// Maps the event's row through GetRowAt and assigns Highlight only when it differs, but
        /// calls Update either way.
        /// </summary>
        public void HighlightEventHandler(object sender, HighlightEventArgs e)
        {
            int NewHighlite = GetRowAt(e.HighlightedRow);
            if (NewHighlite != Highlight) Highlight = NewHighlite;
            Update();
        }

        /// <summary>
        /// Does nothing on Tasks screens. The target column is the focused cell's column or,
        /// failing that, the first selected column. A null result from ShowColumnDefinition, which
        /// happens when no handler is attached, counts as not confirmed. On confirmation it
        /// refreshes the auto filter and the title, and rebuilds the column's cells if the field
        /// type changed.
        /// </summary>
        private void FormatColumn()
        {
            if (mView != null && mView.ScreenType == ValdeTra.Mpp.ScreenTypes.Tasks)
                return;
            int i = -1;
            if (FocusedCell != null)
            {
                i = TColumns.IndexOf(FocusedCell.PColumn);
            }
            else
            {
                int j = 0;
                foreach (TColumn c in TColumns.GetList())
                {
                    if (c.Selected)
                    {
                        i = j;
                        break;
                    }

                    j++;
                }
            }

            if (i < 0 || i >= TColumns.Count)
            {
                return;
            }

            Column mC = (Column) mTable.Columns[i];
            // The field type is read before the dialog so a change made in the dialog can be
            // detected afterwards.
            int PrevType = mC.FieldType;
            bool? confirmed = ShowColumnDefinition?.Invoke(i, false);
            if (confirmed.HasValue && confirmed.Value)
            {
                TColumn col = TColumns[i];
                if (Global.app.mFile.AutoFilterActive)
                {
                    // The filter button takes the column's new field type before the focused
                    // column's button is disposed.
                    col.RightButton.FieldType = col.FieldType;
                    FocusedCell.PColumn.RightButton.Dispose();
                }

                AutoFilter mAF = Global.app.upperView.View.AutoFilter;
                ColumnAutoFilter mCAF =
                    new ColumnAutoFilter(mFile, AutoFilterListItemGenericTag.GenericInformationTypes.NotSet,
                        col.FieldType, mView.ItemsType, mView.ScreenType);
                // Registers a fresh ColumnAutoFilter for the new field type on the upper view's
                // AutoFilter.
                mAF.AddColumn(col.FieldType, mCAF);
                col.SetTitle();
                if (PrevType != mC.FieldType)
                {
                    // Each row gets a new TCell for this column so its cell matches the new field
                    // type; if the type is unchanged, the existing cells are kept.
                    foreach (TRow r in TRows.GetList())
                    {
                        r.Cells[i] = new TCell(col, r, r.Tag);
                    }
                }

                Invalidate(true);
                FocusedCell = FocusedCell;
                // Flags the application as having unsaved changes.
                Global.app.changesWereMade = true;
            }
        }

        private void menuColumnInsert_Click(object sender, EventArgs e)
        {
            InsertColumn();
        }

        private void menuColumnSort_Click(object sender, EventArgs e)
        {
            ((ScreenControl) Parent.Parent).Sort();
        }

        private void menuMoreTables_Click(object sender, EventArgs e)
        {
        }

        private void menuTablesTable_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Invalidates full-width strips covering the old and new highlighted rows so that only
        /// those rows repaint; an index outside TRows, such as -1, is skipped.
        /// </summary>
        protected void Invalidate(int OldHighlightedRow, int NewHighlightedRow)
        {
            int x, y, width, height;
            if (OldHighlightedRow >= 0 && OldHighlightedRow < TRows.Count)
            {
                x = 0;
                y = GetRowStart(OldHighlightedRow);
                width = ClientRectangle.Width;
                height = TRows[OldHighlightedRow].Height;
                Invalidate(new Rectangle(x, y, width, height));
            }

            if (NewHighlightedRow >= 0 && NewHighlightedRow < TRows.Count)
            {
                x = 0;
                y = GetRowStart(NewHighlightedRow);
                width = ClientRectangle.Width;
                height = TRows[NewHighlightedRow].Height;
                Invalidate(new Rectangle(x, y, width, height));
            }
        }

        private void contextMenuTables_Popup(object sender, EventArgs e)
        {
        }

        private void SetLanguage(bool ByPass)
        {
        }

        /// <summary>
        /// Clears the selection lists, disposes TRows and TRowEmpty, then disposes every cell of
        /// each column before the column collection itself.
        /// </summary>
        void IDisposable.Dispose()
        {
            SelectedCells?.Clear();
            SelectedColumns?.Clear();
            SelectedItems?.Clear();
            SelectedRows?.Clear();
            TRows?.Dispose();
            TRowEmpty?.Dispose();
            if (TColumns != null)
            {
                foreach (TColumn c in TColumns)
                {
                    foreach (TCell cel in c.Cells)
                        cel.Dispose();
                }

                TColumns.Dispose();
            }
        }

        /// <summary>
        /// Counts rows that are visible and not External, the same test GetVisibleIndexForIndex
        /// uses, so its largest result is this count minus one.
        /// </summary>
        internal int GetVisibleRowsCount()
        {
            int count = 0;
            foreach (TRow row in this.TRows)
            {
                if (row.Visible && (row.External == false))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// On load the grid takes focus and repaints itself along with its children.
        /// </summary>
        private void GridControl_Load(object sender, EventArgs e)
        {
            Focus();
            Invalidate(true);
        }

        /// <summary>
        /// Only when the parent allows row resizing: every cell of each visible row gets a chance
        /// to enlarge its row, hidden rows are skipped, and then the parent repaints.
        /// </summary>
        public void EnlargeTheRowsToFitLargeFonts()
        {
            if (ScreenControlParent.CanResizeRowsInGrid)
            {
                foreach (TRow Row in this.TRows)
                {
                    if (Row.Visible)
                        foreach (TCell Cell in Row.Cells)
                            Cell.EnlargeTheRowToFitLargeFonts(false);
                }
                this.ScreenControlParent.Invalidate(true);
            }
        }

        /// <summary>
        /// Does nothing without a focused cell. A task row updates mFile.FocusedTask, and for the
        /// lower view nothing more happens. Resources and TaskUsage screens rebuild their selected
        /// lists from SelectedCells first. Each branch then raises the event with SelectedItems,
        /// but nothing is raised when the parent has no View.
        /// </summary>
        private void RaiseSelectionChanged()
        {
            if (FocusedCell == null)
                return;
            if (FocusedCell.PRow.Tag is Task)
                mFile.FocusedTask = FocusedCell.PRow.Tag as Task;
            if (ScreenControlParent == Global.app.lowerView)
                return;

            if (this.ScreenControlParent.View != null)
                switch (this.ScreenControlParent.View.ScreenType)
                {
                    case ScreenTypes.Resources:
                        this.SelectedResources.Clear();
                        foreach (TCell cell in this.SelectedCells)
                        {
                            // Resource rows that were not created by a group style add the cell's
                            // Tag once.
                            if (cell.PRow.Tag is Resource && !((Resource) cell.PRow.Tag).IsCreatedByAGroupStyle &&
                                !this.SelectedResources.Contains(cell.Tag))
                                this.SelectedResources.Add(cell.Tag);
                            if (cell.PRow.Tag is Task && !((Task) cell.PRow.Tag).IsCreatedByAGroupStyle)
                            {
                                // A task row on a resource screen is expected to carry a
                                // ResourceAssignment in Tag2, and the cast throws otherwise; a
                                // null resource maps to Global.app.UnassignedRes.
                                Resource res = ((ResourceAssignment) cell.PRow.Tag2).Resource;
                                if (res == null)
                                    res = Global.app.UnassignedRes;
                                if (!this.SelectedResources.Contains(res))
                                    this.SelectedResources.Add(res);
                            }
                        }

                        ScreenControlParent.RaiseSelectionChanged(ScreenControlParent, SelectedItems);
                        return;
                    case ScreenTypes.TaskUsage:
                        this.SelectedTasks.Clear();
                        foreach (TCell cell in this.SelectedCells)
                        {
                            if (cell.PRow.Tag is Task && !((Task) cell.PRow.Tag).IsCreatedByAGroupStyle &&
                                !SelectedTasks.Contains(cell.Tag))
                                SelectedTasks.Add(cell.Tag);
                            // A resource row adds the task of its parent row, so choosing an
                            // assignment selects its task.
                            if (cell.PRow.Tag is Resource && !SelectedTasks.Contains(cell.PRow.Parent.Tag))
                                SelectedTasks.Add(cell.PRow.Parent.Tag);
                        }

                        ScreenControlParent.RaiseSelectionChanged(ScreenControlParent, SelectedItems);
                        return;
                    default:
                        ScreenControlParent.RaiseSelectionChanged(ScreenControlParent, SelectedItems);
                        return;
                }
        }

        /// <summary>
        /// Sets the header height to the timescale's height, then repaints the parent so the rows
        /// are laid out again.
        /// </summary>
        internal void RedrawWindowToAccommodateTimescaleChanges()
        {
            this.TColumns.Height = this.mView.Timescale.Height;
            this.ScreenControlParent.Invalidate(true);
        }
    }
}
