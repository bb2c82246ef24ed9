using System;
using System.Collections.Generic;
using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using Point = AlveTra.PseudoDrawing.Point;

namespace AlveTra.GridControl
{
  /// <summary>
  /// The grid's selection, editing, pointer handling and drawing.
  /// </summary>
  public partial class GridControl
  {
    Point? hoveredCellPosition;
    int resizeColumn = -1;
    int resizeRow = -1;
    int moveColumn = -1;
    int lastMoveX;

    static readonly Font CellFont = new Font("Arial", 8f);
    static readonly Brush TextBrush = new Brush(Color.Black);
    static readonly Brush HeaderBrush = new Brush(Color.FromArgb(240, 240, 240));
    static readonly Brush SelectedBrush = new Brush(Color.FromArgb(204, 224, 255));
    static readonly Brush BackBrush = new Brush(Color.White);
    static readonly Pen LinePen = new Pen(Color.FromArgb(208, 208, 208));
    static readonly Pen FocusPen = new Pen(Color.FromArgb(32, 96, 192));

    #region Selection

    /// <summary>
    /// Selects or clears every cell.
    /// </summary>
    public void SelectAll(bool select)
    {
      BeforeSelectAll?.Invoke(select);
      ClearSelection();
      if (select)
      {
        foreach (TRow row in TRows)
          SelectRowCells(row);
        foreach (TColumn column in TColumns)
        {
          column.Selected = true;
          SelectedColumns.Add(column);
        }
      }
      Invalidate(true);
    }

    void ClearSelection()
    {
      foreach (TCell cell in SelectedCells)
        cell.Selected = false;
      foreach (TRow row in SelectedRows)
        row.Selected = false;
      foreach (TColumn column in SelectedColumns)
        column.Selected = false;
      SelectedCells.Clear();
      SelectedRows.Clear();
      SelectedColumns.Clear();
      SelectedItems.Clear();
      SelectedFirstRow = null;
    }

    void SelectRowCells(TRow row)
    {
      row.Selected = true;
      SelectedRows.Add(row);
      if (row.Tag != null && !SelectedItems.Contains(row.Tag))
        SelectedItems.Add(row.Tag);
      foreach (TCell cell in row.Cells)
      {
        cell.Selected = true;
        SelectedCells.Add(cell);
      }
    }

    void AddCell(TCell cell)
    {
      if (cell.Selected)
        return;
      cell.Selected = true;
      SelectedCells.Add(cell);
      if (cell.PRow.Tag != null && !SelectedItems.Contains(cell.PRow.Tag))
        SelectedItems.Add(cell.PRow.Tag);
    }

    /// <summary>
    /// Selects the cell; with Ctrl it is added to the selection, otherwise it replaces it.
    /// </summary>
    public void SelectCell(TCell cell)
    {
      if (!KeyControl)
        ClearSelection();
      AddCell(cell);
      SelectedFirstCell = cell;
      RaiseSelectionChanged();
      Invalidate(true);
    }

    /// <summary>
    /// Selects the whole row; with Ctrl it is added to the selection.
    /// </summary>
    public void SelectRow(TRow row)
    {
      if (!KeyControl)
        ClearSelection();
      if (!row.Selected)
        SelectRowCells(row);
      if (SelectedFirstRow == null)
        SelectedFirstRow = row;
      RaiseSelectionChanged();
    }

    /// <summary>
    /// Selects the whole column; with Ctrl it is added to the selection.
    /// </summary>
    public void SelectColumn(TColumn column)
    {
      if (!KeyControl)
        ClearSelection();
      // the selected column, not the focused cell's, is the one a header double tap formats
      FocusedCell = null;
      if (!column.Selected)
      {
        column.Selected = true;
        SelectedColumns.Add(column);
        foreach (TRow row in TRows)
          AddCell(row.Cells[TColumns.IndexOf(column)]);
      }
      lastSelectedColumn = column;
      AfterSelectColumn?.Invoke(column);
      Invalidate(true);
    }

    /// <summary>
    /// Selects the cells between two corners of the real rows; clear drops the previous selection
    /// first.
    /// </summary>
    public void SelectAreaOfCells(int row1, int column1, int row2, int column2, bool select, bool clear)
    {
      SelectArea(TRows, row1, column1, row2, column2, select, clear);
    }

    /// <summary>
    /// As SelectAreaOfCells, over the blank rows after the real ones.
    /// </summary>
    public void SelectAreaOfEmptyCells(int row1, int column1, int row2, int column2, bool select, bool clear)
    {
      SelectArea(TRowsEmpty, row1, column1, row2, column2, select, clear);
    }

    void SelectArea(TRowsCollection rows, int row1, int column1, int row2, int column2, bool select, bool clear)
    {
      TCell first = SelectedFirstCell;
      if (clear)
        ClearSelection();
      for (int r = Math.Max(0, Math.Min(row1, row2)); r <= Math.Max(row1, row2) && r < rows.Count; r++)
      {
        if (!rows[r].Visible)
          continue;
        for (int c = Math.Max(0, Math.Min(column1, column2)); c <= Math.Max(column1, column2) && c < TColumns.Count; c++)
        {
          TCell cell = rows[r].Cells[c];
          if (select)
            AddCell(cell);
          else if (cell.Selected)
          {
            cell.Selected = false;
            SelectedCells.Remove(cell);
          }
        }
      }
      SelectedFirstCell = first;
      RaiseSelectionChanged();
      Invalidate(true);
    }

    /// <summary>
    /// The rows with a selected cell, top to bottom.
    /// </summary>
    public ArrayList GetSelectedRows()
    {
      ArrayList rows = new ArrayList();
      foreach (TRow row in TRows)
      {
        foreach (TCell cell in row.Cells)
        {
          if (cell.Selected)
          {
            rows.Add(row);
            break;
          }
        }
      }
      return rows;
    }

    /// <summary>
    /// The selected cells as (item row in the view's items, column) pairs; null when nothing is
    /// selected.
    /// </summary>
    public BitMatrix GetSelectedCellsFromGrid()
    {
      BitMatrix matrix = null;
      foreach (TCell cell in SelectedCells)
      {
        int row = GetIndex(cell.PRow);
        if (row < 0)
          continue;
        if (matrix == null)
          matrix = new BitMatrix();
        matrix[row, TColumns.IndexOf(cell.PColumn)] = true;
      }
      return matrix;
    }

    /// <summary>
    /// Remembers the selection by position, so it survives the rows being built again.
    /// </summary>
    public void SaveSelection()
    {
      saved_SelectedRows.Clear();
      saved_SelectedColumns.Clear();
      saved_SelectedCells.Clear();
      foreach (TRow row in SelectedRows)
        saved_SelectedRows.Add(TRows.IndexOf(row));
      foreach (TColumn column in SelectedColumns)
        saved_SelectedColumns.Add(TColumns.IndexOf(column));
      foreach (TCell cell in SelectedCells)
        saved_SelectedCells.Add(new CellPosition(TColumns.IndexOf(cell.PColumn), TRows.IndexOf(cell.PRow)));
      if (FocusedCell != null)
        saved_FocusedCell = new CellPosition(TColumns.IndexOf(FocusedCell.PColumn), TRows.IndexOf(FocusedCell.PRow));
      saved_LastSelectedColumn = lastSelectedColumn;
    }

    public void RestoreSelection()
    {
      ClearSelection();
      foreach (int r in saved_SelectedRows)
        if (r >= 0 && r < TRows.Count)
          SelectRowCells(TRows[r]);
      foreach (int c in saved_SelectedColumns)
        if (c >= 0 && c < TColumns.Count)
        {
          TColumns[c].Selected = true;
          SelectedColumns.Add(TColumns[c]);
        }
      foreach (CellPosition p in saved_SelectedCells)
        if (p.Row >= 0 && p.Row < TRows.Count && p.Column >= 0 && p.Column < TColumns.Count)
          AddCell(TRows[p.Row].Cells[p.Column]);
      CellPosition f = saved_FocusedCell;
      if (f.Row >= 0 && f.Row < TRows.Count && f.Column >= 0 && f.Column < TColumns.Count)
        FocusedCell = TRows[f.Row].Cells[f.Column];
      lastSelectedColumn = saved_LastSelectedColumn;
      Invalidate(true);
    }

    #endregion

    #region Items

    /// <summary>
    /// Takes the view's items again and builds the rows from them.
    /// </summary>
    public void SetAllItems()
    {
      Init(mFile, mView);
    }

    /// <summary>
    /// The rows are built again from the view's items, keeping the scroll position.
    /// </summary>
    public void RefreshItems(bool keepScroll)
    {
      bool reset = ResetScroll;
      ResetScroll = !keepScroll;
      Init(mFile, mView);
      ResetScroll = reset;
    }

    /// <summary>
    /// Position of the row's item in the view's list of items; -1 for a blank row.
    /// </summary>
    public int GetIndex(TRow row)
    {
      if (row.Tag == null || AllItems == null)
        return -1;
      return AllItems.IndexOf(row.Tag);
    }

    /// <summary>
    /// Height of the visible rows together.
    /// </summary>
    public int TotalHeightOfTheRows
    {
      get
      {
        int height = 0;
        foreach (TRow row in TRows)
          if (row.Visible)
            height += row.Height;
        return height;
      }
    }

    /// <summary>
    /// Hides the focused cell's column (or the selected ones) by making it zero wide.
    /// </summary>
    void HideColumn()
    {
      List<TColumn> columns = new List<TColumn>();
      foreach (TColumn column in SelectedColumns)
        columns.Add(column);
      if (columns.Count == 0 && FocusedCell != null)
        columns.Add(FocusedCell.PColumn);
      foreach (TColumn column in columns)
        if (TColumns.IndexOf(column) > 0)
          column.Width = 0;
      Global.app.changesWereMade = true;
      Invalidate(true);
    }

    /// <summary>
    /// Rows go back to the view's row height, then grow where their text needs more.
    /// </summary>
    void AutoresizeRows()
    {
      int height = Math.Max(mView.MinRowHeight, mView.GLayout.BarHeight);
      foreach (TRow row in TRows)
      {
        row.Height = height;
        foreach (TCell cell in row.Cells)
          cell.EnlargeTheRowToFitLargeFonts(false);
      }
      Invalidate(true);
    }

    public bool IsEditable()
    {
      return mView != null && !InTaskUpdateConfigurator;
    }

    /// <summary>
    /// Moves the selected tasks by the number of outline levels (undone together).
    /// </summary>
    void OutlineSelected(int levelDelta)
    {
      m_IsInIndentOutdent = true;
      Guid bulk = Guid.NewGuid();
      foreach (TRow row in GetSelectedRows())
      {
        Task task = row.Tag as Task;
        if (task != null && !task.IsSubprojectTask)
          task.SetField(FieldConstants.TASK_OUTLINELEVEL, (task.OutlineLevel + levelDelta).ToString(), true, false, bulk);
      }
      m_IsInIndentOutdent = false;
      Global.app.changesWereMade = true;
      SaveSelection();
      ScreenControlParent.RefreshScreen(true);
      RestoreSelection();
    }

    /// <summary>
    /// A column is inserted through the column definition dialog.
    /// </summary>
    void InsertColumn()
    {
      int index = FocusedCell != null ? TColumns.IndexOf(FocusedCell.PColumn) : TColumns.Count - 1;
      if (ShowColumnDefinition != null && ShowColumnDefinition(index, true))
        SetAllItems();
    }

    public event DelegateNumberOfRowsForRowChanged NumberOfRowsForRowChanged;

    internal void RaiseNumberOfRowsForRowChanged(int rowRealIndex, int newNumberOfRows, bool invalidate)
    {
      NumberOfRowsForRowChanged?.Invoke(rowRealIndex, newNumberOfRows);
      if (invalidate)
        Invalidate(true);
    }

    #endregion

    #region Editing

    public PseudoInteractions.Control EditControl
    {
      get { return _mEditControl; }
      set
      {
        _mEditControl = value;
        EditControlChanged?.Invoke(value);
      }
    }

    /// <summary>
    /// Asks the platform for an editor over the cell; refused when the field cannot be edited.
    /// </summary>
    public void ShowEditControl(TCell cell, int key)
    {
      if (!IsEditable() || cell.EditControlType == TCell.InputType.None || cell.PRow.ConcurentEditable)
      {
        OnEditForbidden?.Invoke();
        return;
      }
      editedCell = cell;
      EditedCellPosition = new CellPosition(TColumns.IndexOf(cell.PColumn), TRows.IndexOf(cell.PRow));
      oldtext = cell.Text;
      DisableControls?.Invoke();
      OnShowEditControl?.Invoke(cell, key);
    }

    /// <summary>
    /// Ends editing: the editor's text, when the platform's check accepts it, is written to the
    /// cell (and so to the item).
    /// </summary>
    public void HideEditControl()
    {
      bool save = GetTextEditControl != null && (CheckEditControlValue == null || CheckEditControlValue());
      if (editedCell != null && save)
      {
        string text = GetTextEditControl();
        if (text != oldtext)
        {
          editedCell.Text = text;
          Global.app.changesWereMade = true;
        }
      }
      editedCell = null;
      EditedCellPosition = null;
      OnHideEditControl?.Invoke();
      EnableControls?.Invoke();
      EditControl = null;
      if (save && ScreenControlParent != null)
        ScreenControlParent.RefreshScreen(false);
      Invalidate(true);
    }

    #endregion

    #region Pointer

    /// <summary>
    /// A press on the header selects the column or starts a resize; on the row header selects
    /// the row; on the plus/minus box expands or collapses the row; on a cell focuses it.
    /// </summary>
    public void OnMouseDown(MouseEventArgs e)
    {
      Focus();
      // The grid takes the focus from an open editor: its editing ends and its text is kept.
      if (ExistEditControl != null && ExistEditControl())
        HideEditControl();
      MouseButtons = e.Button;
      if (TColumns == null || TColumns.Count < 2)
        return;
      int c = GetColumnAt(e.X);
      if (e.Y < TColumns.Height)
      {
        ColumnAction action = GetColumnAction(e.X);
        if (action == ColumnAction.Resize || action == ColumnAction.Resize2)
          CStartResize(e.X);
        else if (c >= 0)
          SelectColumn(TColumns[c]);
        return;
      }
      int r = GetRowAt(e.Y);
      TRow row = r >= 0 ? TRows[r] : null;
      if (row == null)
      {
        int er = GetEmptyRowAt(e.Y);
        if (er < 0)
          return;
        row = TRowsEmpty[er];
      }
      if (c == 0)
      {
        SelectedFirstRow = null;
        SelectRow(row);
        SelectedFirstRow = row;
        Invalidate(true);
        return;
      }
      if (c < 0)
        return;
      TCell cell = row.Cells[c];
      if (r >= 0 && row.HasPlusMinus && cell.ShowPlusMinus)
      {
        Point start = GetCellLocation(cell);
        if (e.X >= start.X + cell.Indent - 14 - Global.PlusMinusIconExtraTouchArea && e.X <= start.X + cell.Indent)
        {
          if (row.Expanded)
            RaiseBeforeCollapse(r, this);
          else
            RaiseBeforeExpand(r, this);
          ScreenControlParent?.ScrollRangeUpdate();
          return;
        }
      }
      if (IsEditable() && !cell.DisableOutline && MouseButtons == MouseButtons.Left)
        CellStartOutline(e.Location, cell);
      // A cell without the outline drag opens its editor here when it was already the focused cell.
      bool wasFocused = cell == FocusedCell;
      if (KeyShift && FocusedCell != null && r >= 0)
        SelectAreaOfCells(TRows.IndexOf(FocusedCell.PRow), TColumns.IndexOf(FocusedCell.PColumn), r, c, true, true);
      else
      {
        FocusedCell = cell;
        SelectCell(cell);
      }
      if (cell.DisableOutline && wasFocused && SelectedCells.Count == 1 && IsEditable() && MouseButtons == MouseButtons.Left)
        ShowEditControl(cell, 0);
    }

    public void OnMouseUp(MouseEventArgs e)
    {
      if (Resizing)
      {
        CResize(e.X);
        CEndResize();
      }
      else if (MovingColumn)
      {
        CMove(e.X, false);
        CEndMove();
      }
      else if (OutliningCell)
        CellEndOutline(e.Location);
      ResizingRows = false;
      MovingRow = false;
      SelectedFirstRow = null;
      MouseButtons = MouseButtons.None;
    }

    public void CStartResize(int x)
    {
      resizeColumn = GetColumnAtForResize(x);
      Resizing = resizeColumn >= 0;
    }

    /// <summary>
    /// Drags the right border of the column being resized to x.
    /// </summary>
    public void CResize(int x)
    {
      if (resizeColumn < 0)
        return;
      TColumns[resizeColumn].Width = Math.Max(0, x - GetColumnStart(resizeColumn));
      Invalidate(true);
    }

    /// <summary>
    /// Ends the resize at the last width dragged to.
    /// </summary>
    public void CEndResize()
    {
      Resizing = false;
      resizeColumn = -1;
      Global.app.changesWereMade = true;
    }

    public void CStartMove(int x)
    {
      moveColumn = GetColumnAt(x);
      MovingColumn = moveColumn > 0;
    }

    /// <summary>
    /// While a column is dragged the column under the pointer is highlighted as the target.
    /// </summary>
    public void CMove(int x, bool draw)
    {
      lastMoveX = x;
      if (draw)
        Invalidate(true);
    }

    /// <summary>
    /// Drops the dragged column before the column under the pointer where it was last moved to,
    /// in the view's table too.
    /// </summary>
    public void CEndMove()
    {
      int target = GetColumnAt(lastMoveX);
      MovingColumn = false;
      if (moveColumn > 0 && target > 0 && target != moveColumn)
      {
        Column column = mTable.Columns[moveColumn];
        mTable.Columns.RemoveAt(moveColumn);
        mTable.Columns.Insert(target, column);
        SetAllItems();
        Global.app.changesWereMade = true;
      }
      moveColumn = -1;
    }

    /// <summary>
    /// Drags the bottom border of the row being resized to y.
    /// </summary>
    public void RResize(int y)
    {
      if (resizeRow < 0)
        return;
      TRows[resizeRow].Height = Math.Max(mView.MinRowHeight, y - GetRowStart(resizeRow));
      Invalidate(true);
    }

    public void RMove(int y, bool draw)
    {
      if (draw)
        Invalidate(true);
    }

    #endregion

    #region Drawing

    /// <summary>
    /// Paints the header, the rows from the first scrolled-in one and the blank rows after them.
    /// </summary>
    public void Draw(Graphics g, AlveTra.Rectangle clip)
    {
      if (TColumns == null)
        return;
      g.FillRectangle(BackBrush, new AlveTra.Rectangle(0, 0, Width, Height));
      DrawPart(g, 0, 0, Width, Height, Math.Max(0, vScrollBar_Value), int.MaxValue, hScrollBar.Value, true);
    }

    /// <summary>
    /// Paints the header at (ox, oy) and under it the visible rows from firstRow up to (not
    /// including) endRow, within the width and height; with withEmptyRows the blank rows follow
    /// the real ones. Columns 1 to firstColumn are skipped. Returns the index after the last row
    /// painted.
    /// </summary>
    internal int DrawPart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, int firstColumn, bool withEmptyRows)
    {
      DrawHeader(g, ox, oy, width, firstColumn);
      float y = oy + TColumns.Height;
      int count = withEmptyRows ? TRows.Count + TRowsEmpty.Count : TRows.Count;
      int i = firstRow;
      for (; i < count && i < endRow && y < oy + height; i++)
      {
        TRow row = i < TRows.Count ? TRows[i] : TRowsEmpty[i - TRows.Count];
        if (!row.Visible)
          continue;
        DrawRow(g, row, ox, y, width, firstColumn);
        y += row.Height;
      }
      return i;
    }

    /// <summary>
    /// Width of the columns shown from the first column and then from firstColumn + 1.
    /// </summary>
    internal int ShownColumnsWidth(int firstColumn)
    {
      int width = 0;
      for (int i = 0; i < TColumns.Count; i++)
        if (i == 0 || i > firstColumn)
          width += TColumns[i].Width;
      return width;
    }

    void DrawHeader(Graphics g, float ox, float oy, float width, int firstColumn)
    {
      StringFormat format = new StringFormat { Alignment = StringAlignment.Center };
      ForEachShownColumn(ox, width, firstColumn, (column, x) =>
      {
        AlveTra.RectangleF rect = new AlveTra.RectangleF(x, oy, column.Width, TColumns.Height);
        g.FillRectangle(column.Selected ? SelectedBrush : HeaderBrush, rect);
        g.DrawRectangle(LinePen, rect);
        g.DrawString(column.Title, CellFont, TextBrush, rect, format);
      });
    }

    void DrawRow(Graphics g, TRow row, float ox, float y, float width, int firstColumn)
    {
      StringFormat format = new StringFormat { Alignment = StringAlignment.Near };
      ForEachShownColumn(ox, width, firstColumn, (column, x) =>
      {
        TCell cell = row.Cells[TColumns.IndexOf(column)];
        AlveTra.RectangleF rect = new AlveTra.RectangleF(x, y, column.Width, row.Height);
        g.FillRectangle(cell.Selected ? SelectedBrush : cell.CollaborationColor.A > 0 ? new Brush(cell.CollaborationColor) : BackBrush, rect);
        g.DrawRectangle(LinePen, rect);
        if (row.HasPlusMinus && cell.ShowPlusMinus)
        {
          float bx = x + cell.Indent - 13;
          float by = y + 3;
          if (PlusMinus.TriangleImages != null)
            g.DrawImage(PlusMinus.TriangleImages.Images[row.Expanded ? 1 : 0], bx, by);
          else
          {
            g.DrawRectangle(LinePen, new AlveTra.RectangleF(bx, by, 9, 9));
            g.DrawLine(LinePen, bx + 2, by + 4.5f, bx + 7, by + 4.5f);
            if (!row.Expanded)
              g.DrawLine(LinePen, bx + 4.5f, by + 2, bx + 4.5f, by + 7);
          }
        }
        if (column.FieldType == IndicatorsField && !column.ResourceColumn && row.Tag is Task)
          DrawIndicators(g, (Task)row.Tag, x, y);
        string text = cell.Text;
        if (!string.IsNullOrEmpty(text))
          g.DrawString(text, CellFont, TextBrush, new AlveTra.RectangleF(x + cell.Indent + 2, y, Math.Max(0, column.Width - cell.Indent - 4), row.Height), format);
        if (cell.Focused)
          g.DrawRectangle(FocusPen, rect);
      });
    }

    /// <summary>
    /// Field of the task indicators column.
    /// </summary>
    const int IndicatorsField = 205;

    /// <summary>
    /// The task's indicators side by side: completed, recurring, note, hyperlink.
    /// </summary>
    static void DrawIndicators(Graphics g, Task task, float x, float y)
    {
      List<Image> images = new List<Image>();
      if (Indicators.tasktype != null && task.PercentComplete.Percent >= 100)
        images.Add(Indicators.tasktype.Images[1]);
      if (Indicators.tasktype != null && task.Recurring != null && task.Recurring.Bool)
        images.Add(Indicators.tasktype.Images[5]);
      if (Indicators.miscellaneous != null && !string.IsNullOrEmpty(task.Notes))
        images.Add(Indicators.miscellaneous.Images[3]);
      if (Indicators.miscellaneous != null && !string.IsNullOrEmpty(task.Hyperlink))
        images.Add(Indicators.miscellaneous.Images[1]);
      foreach (Image image in images)
      {
        g.DrawImage(image, x + 1, y + 1);
        x += image.Width + 1;
      }
    }

    /// <summary>
    /// The first column, then the columns after firstColumn, with their x, while they start
    /// within the width.
    /// </summary>
    void ForEachShownColumn(float ox, float width, int firstColumn, Action<TColumn, float> action)
    {
      float x = ox;
      for (int i = 0; i < TColumns.Count && x < ox + width; i++)
      {
        if (i > 0 && i <= firstColumn)
          continue;
        TColumn column = TColumns[i];
        if (column.Width > 0)
          action(column, x);
        x += column.Width;
      }
    }

    #endregion
  }
}
