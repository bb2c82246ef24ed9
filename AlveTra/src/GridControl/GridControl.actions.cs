/*
 * Implements the grid's user actions and the geometry that maps between pixels and rows. Cut and
 * paste of tasks and resources go through mView, then SetAllItems rebuilds the rows,
 * ScreenControlParent.RefreshScreen redraws, and focus moves to a cell at the old row and column
 * position. Text-style reads and writes, clearing of formatting, and linking or unlinking act on
 * SelectedRows when there are any, and otherwise on SelectedCells. Most geometry helpers start
 * from the header height (TColumns.Height) and the first row shown (vScrollBar_Value), and add up
 * the heights of visible rows. TRows holds the data rows and TRowsEmpty the blank rows drawn after
 * them. ScreenControlParent must be set before any edit action runs, because those actions call it
 * without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CollaborationService.Shared.Models;
using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.Support;
using ValdeTra.Support.Collections;
using AlveTra.Collaborative_Gantt_Chart;
using AlveTra.Screens;
using Point = AlveTra.PseudoDrawing.Point;

namespace AlveTra.GridControl
{
    public partial class GridControl : UserControl
    {

        #region Cut / Paste / Clear Content

        /// <summary>
        /// Cut the resources at the focused cell or the selected items.
        /// </summary>
        public void CutResource()
        {
            // There is nothing to cut without a focused cell. A row whose Tag is null (a blank
            // row) can only be cut when more than one item is selected, because the bulk cut then
            // works from SelectedItems.
            if (FocusedCell == null || (FocusedCell.PRow.Tag == null && SelectedItems.Count <= 1))
                return;

            // The cut goes ahead only for a whole-row selection, meaning no columns selected or
            // every column selected; a partial column selection returns here.
            if (!((SelectedColumns.Count == 0) || (SelectedColumns.Count == TColumns.Count)))
                return;

            // The old cell and its column and row positions are captured before the data changes,
            // because SetAllItems rebuilds the rows afterwards.
            TCell oldCell = FocusedCell;
            int colIndex = TColumns.IndexOf(FocusedCell.PColumn);
            int rowIndex = TRows.IndexOf(FocusedCell.PRow);

            if (SelectedItems.Count > 1){
                mView.CutResources(SelectedItems);
            } else{
                // GetIndex maps the focused row to the item index used by mView; -1 means there is
                // no item there, and nothing is cut.
                int index = this.GetIndex(FocusedCell.PRow);
                if (index == -1)
                    return;

                mView.CutResource(index);
            }


            // The rows are rebuilt from the view first, so the row lookups below see the list
            // after the cut.
            SetAllItems();

            Global.app.changesWereMade = true;
            SelectedCells.Clear();
            ScreenControlParent.RefreshScreen(true);

            TCell newCell;
            // The remembered row index can fall past the shortened list. For example, cutting the
            // last of 5 rows leaves TRows.Count at 4 while rowIndex is still 4, so focus goes to
            // the first blank row in the same column. A rowIndex of -1 means the focused row was a
            // blank row to begin with.
            if (rowIndex >= TRows.Count || rowIndex == -1)
                newCell = TRowsEmpty[0].Cells[colIndex];
            else
                newCell = TRows[rowIndex].Cells[colIndex];

            // FocusedCell is cleared and the old cell is unselected before SelectCell runs, so the
            // new focus starts without any leftover selection.
            FocusedCell = null;
            oldCell.Selected = false;
            SelectCell(newCell);
        }

        internal bool CutToClipboard(){
            return false;
        }

            /// <summary>
            /// Paste a task at the focused cell loaction.
            /// </summary>
            public void PasteTask()
            {
                // A paste needs a focused cell and tasks waiting in mFile's paste buffer.
                if (FocusedCell == null || !mFile.HasPasteTasks())
                    return;

                TCell oldCell = FocusedCell;
                int index = 0;
                int colIndex = TColumns.IndexOf(FocusedCell.PColumn);
                int rowIndex = TRows.IndexOf(FocusedCell.PRow);

                index = GetIndex(FocusedCell.PRow);
                if (index == -1)
                    return;

                // Pasting at index 0 would place the task above the project summary task when that
                // task is shown and either the focused row holds it or no project task exists. In
                // that case a localized error message is shown and nothing is pasted.
                if (index == 0 && mFile.ProjectHeader.ShowProjectSummaryTask
                    && FocusedCell.PRow.Tag != null && (FocusedCell.PRow.Tag == mFile.ProjectTask || mFile.ProjectTask == null))
                    ShowMessageBox?.Invoke(mFile.Lang.ValueForKeyNewLine("kInsert_Above_Error"), Global.ProductName);
                else{
                    mView.PasteTask(index);
                    SetAllItems();

                    Global.app.changesWereMade = true;
                    SelectedCells.Clear();
                    ScreenControlParent.RefreshScreen(true);

                    TCell newCell;
                    // A negative rowIndex means the focus was on a blank row, which is not in
                    // TRows. The new focus then goes to the last data row, in the same column.
                    if (rowIndex < 0)
                        newCell = TRows[TRows.Count - 1].Cells[colIndex];
                    else
                        newCell = TRows[rowIndex].Cells[colIndex];

                    FocusedCell = null;
                    oldCell.Selected = false;
                    SelectCell(newCell);
                }
            }

            /// <summary>
            /// Paste a resource at the focused cell loaction.
            /// </summary>
            public void PasteResource()
            {
                // Needs a focused cell and resources waiting in the paste buffer. Unlike
                // PasteTask, there is no check for the project summary row here.
                if (FocusedCell == null || !mFile.HasPasteResources())
                    return;

                TCell oldCell = FocusedCell;
                int index = 0;
                int colIndex = TColumns.IndexOf(FocusedCell.PColumn);
                int rowIndex = TRows.IndexOf(FocusedCell.PRow);

                index = GetIndex(FocusedCell.PRow);

                if (index == -1)
                    return;

                mView.PasteResource(index);
                SetAllItems();

                Global.app.changesWereMade = true;
                SelectedCells.Clear();
                ScreenControlParent.RefreshScreen(true);

                TCell newCell;
                if (rowIndex < 0)
                    newCell = TRows[TRows.Count - 1].Cells[colIndex];
                else
                    newCell = TRows[rowIndex].Cells[colIndex];

                FocusedCell = null;
                oldCell.Selected = false;
                SelectCell(newCell);
            }

            internal bool PasteFromClipboard(){
                return true;
            }

            internal bool ClearContent(){
                return true;
            }

            void ClearPercentComplete(Task myTask){
            }

            #endregion

            #region Selected Item

            /// <summary>
            /// Row selection takes precedence over cell selection. With several items selected, the
            /// first non-null style is returned, and its isStyleUnset is set when any later style
            /// differs in Bold or Italic. For example, one bold row and one plain row give the bold
            /// row's style, marked unset. The result is null when nothing is selected or no
            /// selected item has a style.
            /// </summary>
            public TextStyleEx GetTextStyle(){
                TextStyleEx style = null;
                if (SelectedRows.Count > 1)
                {
                    // Rows with no Tag (blank rows) are skipped. The query is lazy, so
                    // FirstOrDefault, Count and Skip each run it again and call GetItemTextStyle
                    // again.
                    var matches = SelectedRows.Cast<TRow>().Where(t => t != null && t.Tag != null).Select(r =>
                    {
                        return mView.GetItemTextStyle(r.Tag, FieldId.FIELD_NONE);
                    })
                    .Where(ts => ts != null);

                    style = matches.FirstOrDefault();

                    // When Count is greater than 1, FirstOrDefault has found a style, so style is
                    // not null on this line.
                    if (matches.Count() > 1)
                        style.isStyleUnset = matches.Skip(1).Any(s => s.Bold != style.Bold || s.Italic != style.Italic);

                }
                else if (SelectedRows.Count == 1)
                {
                    TRow r = (TRow)SelectedRows[0];
                    style = mView.GetItemTextStyle(r.Tag, FieldId.FIELD_NONE);
                }
                else if (SelectedCells.Count > 1)
                {   
                    var matches = SelectedCells.Cast<TCell>()
                        .Where(t => t != null && t.Tag != null)
                        .Select(c =>
                        {
                            // A cell's style is looked up for its column's field, not for the
                            // whole row.
                            return mView.GetItemTextStyle(c.Tag, c.PColumn.FieldType);
                        })
                        .Where(ts => ts != null);

                    style = matches.FirstOrDefault();

                    if (matches.Count() > 1)
                        style.isStyleUnset = matches.Skip(1).Any(s => s.Bold != style.Bold || s.Italic != style.Italic);
                }
                else if (SelectedCells.Count == 1)
                {
                    TCell c = (TCell)SelectedCells[0];
                    // A single selected cell reads the style of its own column's field.
                    int field = c.PColumn.FieldType;
                    style = mView.GetItemTextStyle(c.Tag, field);
                }

                return style;
            }

            /// <summary>
            /// Registers one undo action before any item changes, then clears formatting on every
            /// selected row (whole-row field) or, when no rows are selected, on every selected cell
            /// (its column's field). Row heights are recalculated after the redraw.
            /// </summary>
            public void ClearFormatting()
            {
                mFile.undoManager.RegisterAction(ValdeTra.Mpp.UndoRedo.ActionType.Field_Changed, null, ClassType.NONE, FieldId.FIELD_NONE);

                if (SelectedRows.Count > 0)
                {
                    foreach (TRow r in SelectedRows)
                    {
                        mView.ClearFormatting(r.Tag, FieldId.FIELD_NONE);
                    }
                }
                else if (SelectedCells.Count > 0)
                {
                    foreach (TCell c in SelectedCells)
                    {
                        int field = c.PColumn.FieldType;
                        mView.ClearFormatting(c.Tag, field);
                    }
                }

                ScreenControlParent.RefreshScreen(false);
                AutoresizeRows();
            }

            #endregion

            #region Text Style

            /// <summary>
            /// Sets one style field to value on each selected row, using the whole-row field
            /// FIELD_NONE, or else on each selected cell, using that cell's column field. One undo
            /// action is registered first.
            /// </summary>
            public void UpdateTextStyle(TextStyleFields _field, object value)
      {
        mFile.undoManager.RegisterAction(ValdeTra.Mpp.UndoRedo.ActionType.Field_Changed, null, ClassType.NONE, FieldId.FIELD_NONE);

        if (SelectedRows.Count > 0)
        {
          foreach (TRow r in SelectedRows)
          {
            mView.UpdateItemTextStyle(r.Tag, _field, value, FieldId.FIELD_NONE);
          }
        }
        else if (SelectedCells.Count > 0)
        {
          foreach (TCell c in SelectedCells)
          {
            int field = c.PColumn.FieldType;
            mView.UpdateItemTextStyle(c.Tag, _field, value, field);
          }
        }

        ScreenControlParent.RefreshScreen(false);
      }

      public void SetTextStyle(TextStyleEx style)
      {
        mFile.undoManager.RegisterAction(ValdeTra.Mpp.UndoRedo.ActionType.Field_Changed, null, ClassType.NONE, FieldId.FIELD_NONE);

        // In collaborative mode the style is not applied here. The selected tasks' unique IDs,
        // each paired with a field, are sent to CollaborationManager, and nothing is sent if the
        // list ends up empty.
        if (IsCollaborative)
        {
          var collaborationFontList = new List<UniqueIdAndFieldType>();

          #region Create fontList for collaborative operation.
          if (SelectedRows.Count > 0)
          {
        
            foreach (TRow r in SelectedRows)
            {
              // Tag is cast to Task; rows or cells with no item are left out of the list.
              Task selectedTask = (Task)r.Tag;
              if (selectedTask == null) continue;
              collaborationFontList.Add(new UniqueIdAndFieldType(selectedTask.UniqueID, FieldId.FIELD_NONE));
            }
          }
          else if (SelectedCells.Count > 0)
          {
            foreach (TCell c in SelectedCells)
            {
              int field = c.PColumn.FieldType;
              Task selectedTask = (Task)c.Tag;
              if (selectedTask == null) continue;
              collaborationFontList.Add(new UniqueIdAndFieldType(selectedTask.UniqueID, field));
            }
          }
          #endregion

          if (collaborationFontList.Any())
          {
            CollaborationManager.Instance.SetTextStyle(style, collaborationFontList);
          }
        }
        else
        {

          #region Normal task text style operation.
          if (SelectedRows.Count > 0)
          {
            // The incoming style is copied once. When the copy is marked unset, each item keeps
            // its own Bold and Italic and takes every other setting from the copy. For example, on
            // a mixed bold and plain selection, bold rows stay bold.
            TextStyleEx rowStyle = new TextStyleEx(style);
            rowStyle.SetStyle(style.isStyleUnset);

            foreach (TRow r in SelectedRows)
            {
              if (rowStyle.isStyleUnset)
              {
                style = new TextStyleEx(rowStyle);
                // Reads the item's current style so that only its Bold and Italic carry over into
                // the rebuilt style.
                TextStyleEx ts = mView.GetItemTextStyle(r.Tag, FieldId.FIELD_NONE);
                style.Bold = ts.Bold;
                style.Italic = ts.Italic;
              }
              mView.SetItemTextStyle(r.Tag, style, FieldId.FIELD_NONE);
            }
          }
          else if (SelectedCells.Count > 0)
          {
            TextStyleEx cellStyle = new TextStyleEx(style);
            cellStyle.SetStyle(style.isStyleUnset);

            foreach (TCell c in SelectedCells)
            {
              if (cellStyle.isStyleUnset)
              {
                style = new TextStyleEx(cellStyle);
                TextStyleEx ts = mView.GetItemTextStyle(c.Tag, c.PColumn.FieldType);
                style.Bold = ts.Bold;
                style.Italic = ts.Italic;
              }

              mView.SetItemTextStyle(c.Tag, style, c.PColumn.FieldType);
            }
          }

          ScreenControlParent.RefreshScreen(true);
          #endregion
        }
      }

      #endregion
      #region Assign/Unassign Resource

      /// <summary>
      /// The focused cell's row takes priority; otherwise the first selected row is used. The
      /// result is null when there is neither, or when that row has no item.
      /// </summary>
      public Task GetActiveTask()
      {
          Task activeTask = null;
          if (FocusedCell != null)
          {
            activeTask = (Task)FocusedCell.PRow.Tag;
          }
          else
          {
            if (SelectedRows.Count > 0)
            {
              activeTask = (Task)((TRow)SelectedRows[0]).Tag;
            }
          }
          return activeTask;
        }

      /// <summary>
      /// Row tags that are not Task objects are skipped. Summary tasks are left out unless
      /// excludeSummaries is false.
      /// </summary>
      public List<Task> GetSelectedTasks(bool excludeSummaries = true)
      {
        List<Task> tasks = new List<Task>();
        ArrayList rows = GetSelectedRows();
        foreach (TRow r in rows)
        {
          if (r.Tag is Task)
          {
            Task t = (Task)r.Tag;

            if (excludeSummaries && t.Summary.Bool)
            {
              continue;
            }
            tasks.Add(t);
          }
        }
        return tasks;
      }

      #endregion

      #region Link / Unlink

      /// <summary>
      /// Chains each selected task to the next one by appending the earlier task's VisibleID to the
      /// later task's predecessors. For example, tasks with VisibleIDs 3, 4 and 5 add 3 to task 4
      /// and 4 to task 5. Selecting a single task shows a localized alert instead.
      /// </summary>
      public void LinkTasks()
      {
        List<Task> tasks = GetSelectedTasks(excludeSummaries: false);
        if (tasks.Count == 0)
          return;

        if (tasks.Count == 1)
        {
          String msg = String.Format(mFile.Lang.ValueForKey("kLink_OneTaskAlert"), mFile.Lang.ValueForKey("kLink"), mFile.Lang.ValueForKey("kLink"), mFile.Lang.ValueForKey("kTask"));
          ShowMessageBox?.Invoke(msg, mFile.Lang.ValueForKey("kFRMPlanningWizard"));
        }
        else
        {
          for(int i = 0; i < tasks.Count - 1; i++)
          {
            Task t1 = tasks[i];
            Task t2 = tasks[i + 1];
            // A pair is skipped when either task is null or flagged IsNull, when both are the same
            // task, or when either has a unique ID that is not positive.
            if (t1 == null || t2 == null || t2 == t1 || t1.IsNull || t2.IsNull || t1.UniqueID <= 0 || t2.UniqueID <= 0)
              continue;

            // Existing predecessors are kept, and the new ID is appended after a comma.
            String predecessors = t2.Predecessors.ToString();
            if (!String.IsNullOrEmpty(predecessors))
              predecessors += ","; // separator

            predecessors += t1.VisibleID.ToString(); // new linked task
            t2.SetField(FieldId.FIELD_PREDECESSORS, predecessors, true, false, null, false, false);
            Global.app.changesWereMade = true;
            // SaveSelection before the redraw and RestoreSelection after it keep the selection in
            // place; this runs once for each linked pair.
            SaveSelection();
            ScreenControlParent.RefreshScreen(false);
            RestoreSelection();
          }
        }
      }

      public void UnlinkTasks()
      {
        List<Task> tasks = GetSelectedTasks(excludeSummaries: false);
   
        if (tasks.Count == 0)
          return;

        if (tasks.Count == 1)
        {
          // With a single task selected, all of its predecessors are cleared, including links to
          // tasks that are not selected.
          Task t = tasks[0];
          if (!t.IsNull)
            t.SetField(FieldId.FIELD_PREDECESSORS, "", true, false, null, false, false);
          Global.app.changesWereMade = true;
        }
        else
        {
          // With several tasks selected, only links between selected tasks are removed. For
          // example, if task B depends on A and on an unselected C, selecting A and B removes only
          // the A link. A relation is matched by its TaskUniqueID.
          foreach (Task t in tasks)
          {
            String curRelations = t.Predecessors.ToString();
            MPPRelationList rs = new MPPRelationList(t.ParentFile, curRelations, null);
            int removed = rs.RemoveIf(
                (MPPRelation r) =>
                {
                  return tasks.Any(x => x.UniqueID == r.TaskUniqueID);
                }
                );

            // Update task if any relations removed
            if (removed > 0)
            {
              String updatedRelations = rs.ToString();
              // The field is written, and changes are flagged, only when the relation text
              // actually differs after the removal.
              if (updatedRelations != curRelations)
              {
                t.SetField(FieldId.FIELD_PREDECESSORS, updatedRelations, true, false, null, false, false);
                Global.app.changesWereMade = true;
              }
            }
          }
        }

        SaveSelection();
        ScreenControlParent.RefreshScreen(false);
        RestoreSelection();
      }

      #endregion


      public ArrayList GetSortedRows()
      {
        ArrayList results = new ArrayList();
        ArrayList selectedRows = GetSelectedRows();    


        return results;
      }

      public ArrayList GetSortedItems()
      {
        ArrayList results = new ArrayList();
        ArrayList selectedRows = GetSelectedRows();
        
        return results;
      }

      public ArrayList GetSortedParents()
      {
        ArrayList results = new ArrayList();
        ArrayList selectedRows = GetSelectedRows();
       
        return results;
      }

      /// <summary>
      /// Moves the selection one outline level deeper; OutdentTasks passes -1 to move it one level
      /// up.
      /// </summary>
      public void IndentTasks()
      {
        OutlineSelected(1);
      }

      public void OutdentTasks()
      {
        OutlineSelected(-1);
      }

      #region Private helpers

      /// <summary>
      /// Gives the pixel start of the column and the row under (x, y); Y is -1 when y is not over a
      /// visible data row.
      /// </summary>
      private Point GetCellStart(int x, int y)
            {
                return new Point(-1, -1) { X = GetColumnStartAt(x), Y = GetRowStartAt(y) };
      }

      #endregion


      /// <summary>
      /// A cell in a blank row is located at TRows.Count plus its position in TRowsEmpty, because
      /// GetRowStart counts blank rows after the data rows.
      /// </summary>
      public Point GetCellLocation(TCell mCell)
            {
                Point result = new Point(-1, -1);

                int i = TColumns.IndexOf(mCell.PColumn);
                int j = TRows.IndexOf(mCell.PRow);
                if (j < 0)
                {
                    j = TRowsEmpty.IndexOf(mCell.PRow);
                    result.Y = GetRowStart(TRows.Count + j);
                }
                else
                {
                    result.Y = GetRowStart(j);
                }
                result.X = GetColumnStart(i);
                return result;
            }

            /// <summary>
            /// Walks the rows from the top of the list, starting below the header and adding row
            /// heights until the total passes y, then subtracts the last height to get that row's
            /// top edge. Scrolling and hidden rows are not taken into account, and TRowEmpty's
            /// height is repeated past the data rows. Example: with a header of 20 and rows of 18,
            /// y = 50 reaches 38 and then 56, so the result is 38.
            /// </summary>
            public Point GetCellLocation(int x, int y)
            {
                Point result = new Point(0, TColumns.Height);
                int colIndx = GetColumnAt(x);
                result.X = GetColumnStart(colIndx);
                TRow row = null;
                int i = 0;
                do
                {
                    if (i < TRows.Count)
                        row = TRows[i++];
                    else
                        row = TRowEmpty;
                    result.Y += row.Height;
                } while (result.Y < y);
                result.Y -= row.Height;
                return result;
            }

            /// <summary>
            /// Returns the top pixel of the visible data row under y, counting from the scroll
            /// position. The result is -1 above the header, below the last row, or once the running
            /// height reaches the control's Height.
            /// </summary>
            private int GetRowStartAt(int y)
            {
                int r = -1;
        int h = TColumns.Height;
        if (y >= h)
        {
            for (int i = vScrollBar_Value; i < TRows.Count && h < Height; i++)
            {
                TRow row = TRows[i];
          if (row.Visible)
          {
            if (h + row.Height > y)
            {
              r = h;
              break;
            }
            h += row.Height;
          }
        }
      }
      return r;
    }

        /// <summary>
        /// Returns the y-coordinate of the top row at the specified rowIndex.
        /// </summary>
        public int GetRowStart(int index)
        {
	        int y = TColumns.Height;
	        if (index > vScrollBar_Value)
	        {
		        for (int i = vScrollBar_Value; i < index; i++)
		        {
                    if (i < 0)
                        continue;

                    TRow row;
                    if (i < TRows.Count)
				        row = TRows[i];
			        else
				        row = TRowsEmpty[i - TRows.Count];

			        if (row.Visible)
				        y += row.Height;
		        }
	        }
	        return y;
        }

        private int GetEmptyRowStart(int index)
        {
            // Starts at the bottom edge of the last data row and then adds the visible blank rows
            // from the scroll position up to index.
            int y = GetRowStart(TRows.Count - 1);
            if (TRows.Count > 0)
            {
                TRow row = TRows[TRows.Count - 1];
                if (row.Visible)
                    y += row.Height;
            }

            if (index > vScrollBar_Value)
            {
                for (int i = vScrollBar_Value; i < index; i++)
                {
                    if (i < 0)
                        continue;

                    TRow row = TRowsEmpty[i];
                    if (row.Visible)
                        y += row.Height;
                }
            }
            return y;
        }

        /// <summary>
        /// Returns the TRows index of the visible row under y, or -1 over the header, below the
        /// last data row, or past the control's Height.
        /// </summary>
        public int GetRowAt(int y)
        {
            int r = -1;
            int height = TColumns.Height;
            if (y >= height)
            {
                for (int i = vScrollBar_Value; i < TRows.Count && height < Height; i++)
                {
                    if (i < 0)
                        continue;

                    TRow row = TRows[i];
                    if (row.Visible)
                    {
                        if (height + row.Height > y)
                        {
                            r = i;
                            break;
                        }
                        height += row.Height;
                    }
                }
            }
            return r;
        }

        private int GetEmptyRowAt(int y)
        {
            int r = -1;
            int height = TColumns.Height;
            int vScrollValue = vScrollBar_Value;
            // First uses up the scroll offset against the data rows. A visible row lowers the
            // remaining offset while any is left and adds its height once none is left, and a
            // hidden row always lowers it. Whatever offset remains, which can be negative, becomes
            // the first TRowsEmpty index to check.
            foreach (TRow row in TRows)
                if (row.Visible)
                {
                    if (vScrollValue > 0)
                        vScrollValue -= 1;
                    else
                        height += row.Height;
                }
                else
                    vScrollValue -= 1;

            if (y >= height)
            {
                // Negative start indexes are skipped, and the result is an index into TRowsEmpty
                // rather than into TRows.
                for (int i = vScrollValue; i < TRowsEmpty.Count && height < Height; i++)
                {
                    if (i < 0)
                        continue;

                    TRow row = TRowsEmpty[i];
                    if (row.Visible)
                    {
                        if (height + row.Height > y)
                        {
                            r = i;
                            break;
                        }
                        height += row.Height;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// When y is within 3 pixels of a row's top edge, this returns the previous visible row
        /// (rr), so dragging that border resizes the row above. It gives -1 for the first row
        /// shown. Otherwise it behaves like GetRowAt.
        /// </summary>
        public int GetRowAtForResize(int y)
        {
            int r = -1;
      int height = TColumns.Height;
      int rr = -1;
      int resizeSensitivityHitBox = 3;
      if (y >= height)
      {
        for (int i = vScrollBar_Value; i < TRows.Count && height < Height; i++)
        {
          if (i < 0)
            break;

          TRow row = TRows[i];
          if (row.Visible)
          {
            if (height <= y && y < height + row.Height)
            { // in a row..
              if (y - height < resizeSensitivityHitBox)
                return rr;
            }
            if (height + row.Height > y)
            {
              r = i;
              break;
            }
            height += row.Height;
            rr = i;
          }
        }
      }
      return r;
    }

        #region Public enums


        #endregion

        /// <summary>
        /// Return type of action that the row represents
        /// </summary>
        public ColumnAction GetRowAction(int y)
        {
            // The header area gives Out. Inside a row, Resize is returned within 3 pixels of its
            // bottom edge, or of its top edge except on the first row shown, but only when the
            // parent allows resizing rows. Move is returned for the single selected row in HPPMode
            // on resource screens. Everything else gives Show.
            if (y < TColumns.Height)
                return ColumnAction.Out;

            int resizeSensitivityHitBox = 3;
            int height = TColumns.Height;
            // A negative scroll value is clamped to 0, so the row scan starts at the first row.
            for (int i = vScrollBar_Value >= 0 ? vScrollBar_Value : 0; i < TRows.Count && height < Height; i++)
            {
                TRow row = TRows[i];
                if (row.Visible)
                {
                    if (height <= y && y < height + row.Height)
                    { // in a row..
                        if (ScreenControlParent != null && ScreenControlParent.CanResizeRowsInGrid
                         && ((y - height < resizeSensitivityHitBox && i != vScrollBar_Value) || height + row.Height - y < resizeSensitivityHitBox))
                            return ColumnAction.Resize;
                   
                        if (row.Selected && SelectedRows.Count == 1 && Global.HPPMode && ScreenControlParent != null
                            && ScreenControlParent.View != null && (ScreenControlParent.View.ScreenType == ScreenTypes.ResourceSheet ||
                            ScreenControlParent.View.ScreenType == ScreenTypes.ResourceForm))
                            return ColumnAction.Move;

                        break;
                    }
                    height += row.Height;
                }
            }

            return ColumnAction.Show;   // if it's not one of the others, then call it part of the rows...
        }

    }
}
