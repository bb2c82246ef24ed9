/*
 * Maps horizontal pixel positions in the grid header to columns, column start offsets and the
 * mouse action a point should trigger; the hit tests treat column 0 as fixed and then walk columns
 * from hScrollBar.Value + 1, skipping those scrolled out to the left. Collapse and Expand set a
 * row's Expanded flag, copy the state into the row's Task or Resource, reapply the vertical scroll
 * and repaint. CollapseAndExpandBecauseOfTags compares each row with its tag and raises the
 * matching Before event. Outline dragging runs CellStartOutline, then CellOutline for each move,
 * then CellEndOutline, sharing pos, outlineCell and outlineLevelDelta.
 */
using System;
using System.Linq;
using ValdeTra.Mpp;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;

namespace AlveTra.GridControl
{
    public partial class GridControl : UserControl, IDisposable
    {
        /// <summary>
        /// Runs only in HPPMode for the three sheet screen types. Row count is the total row height
        /// divided by the larger of MinRowHeight and BarHeight, and the visible count is the
        /// control height divided the same way, minus 2. Example: height 600 at 20 per row gives 30
        /// rows, and a height of 300 gives 13 visible rows; 30 % 13 is not 0, so with scroll value
        /// 10, 30 - 10 = 20 &gt;= 13 and the view is switched again. If screenRowsCount is 0, the
        /// float remainder is NaN rather than an exception.
        /// </summary>
        public void AddRowsIfGridIsFilled()
        {
            if (!Global.HPPMode) return;
            if (this.mView.ScreenType != ScreenTypes.ResourceSheet && this.mView.ScreenType != ScreenTypes.GraphTable && this.mView.ScreenType != ScreenTypes.VBSheet)
                return;
            try
            {
                // dynamic defers resolving vScrollBar and ScrollVTo to run time; a failed binding
                // lands in the empty catch below.
                dynamic sc;
                sc = ScreenControlParent;
                int numOfRows = TotalHeightOfTheRows / Math.Max(mView.MinRowHeight, mView.GLayout.BarHeight);
                int screenRowsCount = Size.Height / Math.Max(mView.MinRowHeight, mView.GLayout.BarHeight) - 2;
                var isModulusZero = ((float) numOfRows % screenRowsCount) == 0;
                if (isModulusZero || numOfRows - sc.vScrollBar.Value >= screenRowsCount)
                {
                    // The scroll value is saved before the view switch and reapplied after it.
                    int vscroll = sc.vScrollBar.Value;
                   Global.app.SwitchToView( this.mView.Name);
                    sc.ScrollVTo(vscroll);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Column 0 starts at 0 and column 1 after column 0's width; later columns add only the
        /// visible widths from hScrollBar.Value + 1. Example: widths 40, 100, 80 with scroll 0 and
        /// index 3 give 40 + 100 + 80 = 220; with scroll 1 the scrolled-out column is skipped,
        /// giving 40 + 80 = 120. Math.Min stops the loop at the last column when index is too
        /// large.
        /// </summary>
        public int GetColumnStart(int index)
        {
            int result = 0;
            if (index > 0)
            {
                result =TColumns[0].Width;
                if (index > 1)
                {
                    int width;
                    for (int i = hScrollBar.Value + 1; i < Math.Min(TColumns.Count, index); i++)
                    {
                        width = TColumns[i].Width;
                        result += width;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the left x of the column under x: 0 inside column 0, and -1 past the last column
        /// or with fewer than two columns. Example: widths 40, 100, 80, scroll 0 and x = 150 give
        /// 140.
        /// </summary>
        public int GetColumnStartAt(int x)
        {
            int result = -1;
            if (TColumns.Count >= 2)
            {
                int width;
                int curx = TColumns[0].Width;
                if (x < curx) result = 0;
                if (result == -1)
                {
                    for (int i = hScrollBar.Value + 1; i < TColumns.Count; i++)
                    {
                        width = TColumns[i].Width;
                        if (x < curx + width) 
                        {
                            result = curx;
                        }
                        curx += width;
                        if (result != -1) break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The last 2 pixels of a column count as its border, and if zero-width (hidden) columns
        /// follow, the result moves to the last of them. Example: widths 40, 100, 0, 80 and x = 139
        /// give 2. Up to 2 pixels past the final column still return the last index.
        /// </summary>
        public int GetColumnAt(int x)
        {
            int result = -1;
            if (TColumns.Count >= 2)
            {
                int width;
                int curx = TColumns[0].Width;
                if (x < curx) result = 0;
                if (result == -1)
                {
                    for (int i = hScrollBar.Value + 1; i < TColumns.Count; i++)
                    {
                        width = TColumns[i].Width;
                        if (x < curx + width - 2) result = i;
                        else
                            if (x < curx + width)
                            {
                                while (i < TColumns.Count - 1 && TColumns[i + 1].Width == 0) i++;
                                result = i;
                            }
                        curx += width;
                        if (result != -1) break;
                        if (i == TColumns.Count - 1 && x < curx + 2)
                        {
                            result = i;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Each right edge is widened by 3 pixels, so a grab just right of a border picks the
        /// column to its left. Example: widths 40, 100 and x = 42 give 0.
        /// </summary>
        private int GetColumnAtForResize(int x)
        {
            int result = -1;
            if (TColumns.Count >= 2)
            {
                int width;
                int curx = TColumns[0].Width;
                if (x < curx+3) result = 0;
                if (result == -1)
                {
                    for (int i = hScrollBar.Value + 1; i < TColumns.Count; i++)
                    {
                        width = TColumns[i].Width;
                        if (x < curx + width + 3) result = i;
                        curx += width;
                        if (result != -1)  break;
                  }
                }
            }
            return result;
        }
        /// <summary>
        /// Column 0 yields Cross, or Resize in its last 2 pixels. For visible columns, x up to 2.5
        /// pixels right of the previous border is Resize, the body is DragSelected or DragStart
        /// depending on selection, and the last 2 pixels are Show when the next column is hidden,
        /// otherwise Resize. Just past the final column, the result is PreShow if that column is
        /// hidden, otherwise Resize2; anything else stays Out.
        /// </summary>
        private ColumnAction GetColumnAction(int x)
        {
            ColumnAction result = ColumnAction.Out;
            if (TColumns.Count >= 2)
            {
                int width;
                int curx = TColumns[0].Width;
                if (x < curx - 2) result = ColumnAction.Cross;
                else  if (x < curx) result = ColumnAction.Resize;
                if (result == ColumnAction.Out)
                {
                    for (int i = hScrollBar.Value + 1; i < TColumns.Count; i++)
                    {
                        width = TColumns[i].Width;
                        if (x <= curx + 2.5) result = ColumnAction.Resize;
                        else if (x < curx + width - 2) //column
                        {
                            result = TColumns[i].Selected ? ColumnAction.DragSelected : ColumnAction.DragStart;
                        }
                        else if (x < curx + width) //for collapsed columns
                        {
                            if (i < TColumns.Count - 1 && TColumns[i + 1].Width == 0)
                            {
                                result = ColumnAction.Show;
                            }
                            else
                            {
                                result = ColumnAction.Resize;
                            }
                        }
                        curx += width;
                        if (result != ColumnAction.Out) break;
                        if (i == TColumns.Count - 1 && x < curx + 2)
                        {
                            result = TColumns[i].Width == 0 ? ColumnAction.PreShow : ColumnAction.Resize2;
                        }
                    }
                }
            }
            return result;
        }

        #region Collapse\Expand
        public event RowAfterExpandDelegate AfterExpand;
        public event RowAfterCollapseDelegate AfterCollapse;
        public event RowBeforeExpandDelegate BeforeExpand;
        public event RowBeforeCollapseDelegate BeforeCollapse;
        /// <summary>
        /// These internal wrappers let other grid code fire the events through the On methods,
        /// passing the row index and optional sender.
        /// </summary>
        internal void RaiseBeforeExpand(int e, object s = null)
        {
            OnBeforeExpand(e, s);
        }
        internal void RaiseBeforeCollapse(int e, object s = null)
        {
            OnBeforeCollapse(e, s);
        }
        internal void RaiseAfterExpand(int e, int c)
        {
            OnAfterExpand(e, c);
        }
        internal void RaiseAfterCollapse(int e, int c)
        {
            OnAfterCollapse(e, c);
        }

        /// <summary>
        /// A non-null sender, no collaboration and a non-subproject task route the change through
        /// SetField with the bool's string; otherwise Collapsed is set directly. A null Global.app
        /// counts as not collaborating.
        /// </summary>
        private void SetCollapse(object sender, Task task, bool value)
        {
            if (sender != null && !(Global.app?.InCollaboration ?? false) && !task.IsSubproject)
                task.SetField(FieldConstants.TASK_COLLAPSE, value.ToString());
            else
            {
                task.Collapsed = value;
            }
        }

       /// <summary>
       /// Returns the child count read before collapsing. Groups set Collapsed, and other resources
       /// set CollapsedInResourceUsage.
       /// </summary>
       public int Collapse(int e, object s = null)
       {
            int Children = 0;
            TRow row = TRows[e];
            Children = row.NumberOfChildren;
            row.Expanded = false;
            if (row.Tag != null && row.Tag is Task)
            {
                SetCollapse(s, row.Tag as Task, true);
                // Negative UniqueIDs are not recorded in the activity history.
                if (((Task)row.Tag).UniqueID >= 0) mFile.UserActivityHistory.AddCollapseTaskActivity(((Task)row.Tag).UniqueID);
            }
            if (row.Tag != null && row.Tag is Resource)
            {
                if (((Resource)row.Tag).IsGroup)
                    ((Resource)row.Tag).Collapsed = true;
                else
                    ((Resource)row.Tag).CollapsedInResourceUsage = true;
            }
            // In the network diagram the row shrinks to one display row, and the parent grid is
            // told its row count changed.
            if (this.mView.ScreenType == ScreenTypes.NetworkDiagram)
            {
                row.Rows = 1;
                row.ParentGrid.RaiseNumberOfRowsForRowChanged(row.ParentGrid.TRows.IndexOf(row), row.Rows, true);
            }
            // Reassigning the current value through the property reapplies the scroll after the
            // visible rows changed.
            this.vScrollBar_Value_Real = this.mVScrollBar_Value_Real;
            Invalidate(true);

            return Children;
        }
        public int Expand(int e, object s = null)
        {
            int Children = 0;
            TRow row = TRows[e];
            // A row still needing its subproject returns 0 without repainting. A browse path
            // starting with "<>" loads it through the parent screen control; any other path, or
            // NotSupportedException, keeps the row collapsed while clearing the task's collapse
            // flag. A null SubPrjInfo or BrowsePath changes nothing.
            if (row.MustLoadSubProject)
            {
                Task StartingTask = (Task)row.Tag;
                try
                {
                    if (StartingTask.SubPrjInfo != null && StartingTask.SubPrjInfo.BrowsePath != null)
                        if (StartingTask.SubPrjInfo.BrowsePath.StartsWith("<>"))
                        {
                            ScreenControlParent.LoadSubproject(StartingTask);
                        }
                        else
                        {
                            row.Expanded = false;
                            SetCollapse(s, StartingTask, false);
                        }
                }
                catch (NotSupportedException)
                {
                    row.Expanded = false;
                    SetCollapse(s, StartingTask, false);
                }
                return Children;
            }
            Children = row.NumberOfChildren;
            row.Expanded = true;
            if (row.Tag != null && row.Tag is Task)
            {
                SetCollapse(s, row.Tag as Task, false);
                if (((Task)row.Tag).UniqueID >= 0) mFile.UserActivityHistory.AddExpandTaskActivity(((Task)row.Tag).UniqueID);
            }
            if (row.Tag != null && row.Tag is Resource)
            {
                if (((Resource)row.Tag).IsGroup)
                    ((Resource)row.Tag).Collapsed = false;
                else
                    ((Resource)row.Tag).CollapsedInResourceUsage = false;
            }
            this.vScrollBar_Value_Real = this.mVScrollBar_Value_Real;
            Invalidate(true);
            return Children;
        }
        /// <summary>
        /// Only summary tasks and loaded subprojects are checked. A collapsed task on an expanded
        /// row raises BeforeCollapse, and an open task on a collapsed or still-unloaded row raises
        /// BeforeExpand. Resources compare only Collapsed. Events are raised instead of calling
        /// Collapse or Expand, leaving the change to handlers.
        /// </summary>
        public void CollapseAndExpandBecauseOfTags()
        {
            int Index = -1;
            foreach (TRow row in TRows)
            {
                Index++;
                if (row.Tag != null && row.Tag is Task && ((row.Tag as Task).Summary.Bool || ((row.Tag as Task).IsSubproject && (row.Tag as Task).IsSubprojectLoaded)))
                {
                    Task task = (Task)row.Tag;
                    if (task.Collapsed && row.Expanded)
                        this.RaiseBeforeCollapse(Index);
                    else if (!task.Collapsed && (!row.Expanded || row.MustLoadSubProject))
                        this.RaiseBeforeExpand(Index);
                }
                if (row.Tag != null && row.Tag is Resource)
                {
                    Resource resource = (Resource) row.Tag;
                    if (resource.Collapsed && row.Expanded)
                        this.RaiseBeforeCollapse(Index);
                    else if (!resource.Collapsed && !row.Expanded)
                        this.RaiseBeforeExpand(Index);
                }
            }
        }
        #endregion

        #region CellOutline
        /// <summary>
        /// The focused cell is saved so CellEndOutline can tell a click from a drag; pos = -1 means
        /// no guide line has been drawn.
        /// </summary>
        private void CellStartOutline(Point p, TCell cell)
        {
            outlineFocus = FocusedCell;
            outlineCell = cell;
            OutliningCell = true;
            pos = -1;
            outlineCellLocation = GetCellLocation(outlineCell);
            outlineLevelDelta = 0;
        }
        private void CellOutline(Point p)
        {
            double dx = p.X - outlineCellLocation.X - outlineCell.Indent;
            // The level shifts by the rounded number of IndentSteps dragged past the indent and is
            // clamped to 1 through LevelMax. Example: with a step of 20, level 2 and dx = 45, 2.25
            // rounds to 2, giving level 4 if LevelMax allows it.
            int level = outlineCell.PRow.Level + (int)Math.Round((double)dx / TRow.IndentStep);
            level = Math.Min(Math.Max(1, level), outlineCell.PRow.LevelMax);
            outlineLevelDelta = level - outlineCell.PRow.Level;
            int pos2 = outlineCellLocation.X + outlineCell.Indent + outlineLevelDelta * TRow.IndentStep;
            // The guide line is drawn only for tasks that are not subproject tasks; other rows
            // keep pos at -1, so the release is treated as a click.
            if (outlineCell.PRow.Tag != null && outlineCell.PRow.Tag is Task && !((Task)outlineCell.PRow.Tag).IsSubprojectTask)
            {
                if (pos != pos2)
                {
                    // Reversible lines are XOR-drawn, so redrawing the old position erases it
                    // before the new one is drawn.
                    if (pos != -1)
                        ControlPaint.DrawReversibleLine(PointToScreen(new Point(pos, TColumns.Height)), PointToScreen(new Point(pos, Height)), SystemColors.Window);
                    pos = pos2;
                    ControlPaint.DrawReversibleLine(PointToScreen(new Point(pos, TColumns.Height)), PointToScreen(new Point(pos, Height)), SystemColors.Window);
                }
            }
        }
        private void CellEndOutline(Point p)
        {
            OutliningCell = false;
            // The guide line is erased by drawing it again, then the level delta is applied, and
            // it may be 0.
            if (pos != -1)
            {
                ControlPaint.DrawReversibleLine(PointToScreen(new Point(pos, TColumns.Height)), PointToScreen(new Point(pos, Height)), SystemColors.Window);
                OutlineSelected(outlineLevelDelta);
            }
            else
            { //EndOutline
                // A click on the already focused, sole selected cell of an editable grid opens the
                // editor and marks it as entered by mouse.
                if (outlineCell == outlineFocus && SelectedCells.Count == 1 && IsEditable())
                {
                    ShowEditControl(FocusedCell, 0);
                    if (EditControl != null)
                    {
                        EditControl.Focus();
                        _wasEnteredByMouse = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets both the parent's scroll value and the grid's own, then repaints.
        /// </summary>
        public void ScrollVTo(int index)
        {
            ParentVScrollValue = index;
            vScrollBar_Value_Real = index;
            Invalidate(true);
        }

        public void DefaultExpand()
        {
            CollapseAndExpandBecauseOfTags();
        }

        /// <summary>
        /// Unlike the hit tests, this walks every column from 0, including scrolled-out ones,
        /// passing each its cumulative x.
        /// </summary>
        public void RightButtons_Activate(bool Active)
        {
            int width;
            int curx = 0;
            for (int i = 0; i < TColumns.Count; i++)
            {
                width = TColumns[i].Width;
                TColumns[i].RightButton_Activate(Active,curx,0, true);
                curx += width;
            }
        }
    }
}
