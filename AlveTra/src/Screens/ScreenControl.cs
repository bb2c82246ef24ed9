using System;
using System.Collections.Generic;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using ValdeTra.Mpp;
using Velvario.Print;
using ArrayList = ValdeTra.Support.Collections.ArrayList;

namespace AlveTra.Screens
{
  /// <summary>
  /// Base of the screens (Gantt chart, sheets, usage): a grid of the view's items beside an
  /// optional chart. It fills the grid from the file's active view and carries out the
  /// screen-wide commands (outline levels, expand/collapse, indent, insert and delete) on the
  /// grid's selection.
  /// </summary>
  public class ScreenControl : UserControl, IPrintable
  {
    /// <summary>
    /// Extra data a screen hands to its printout.
    /// </summary>
    public class AditionalPrintData
    {
    }

    public ViewData View;
    public MPPFile mFile;
    public AdvancedPrintSettings PageSettings { get; set; }
    public VScrollBarAdv vScrollBar = new VScrollBarAdv();
    public int ZoomIndex = -1;
    public bool IsLower;
    public bool CanResizeRowsInGrid = true;
    /// <summary>
    /// Reads a subproject's tasks into the file; the platform sets it.
    /// </summary>
    public Action<Task> OnLoadSubproject;
    public event Action<object, ArrayList> SelectionChanged;
    public event Action<object, int> HighlightMousePositionChanged;

    public ScreenControl()
    {
      vScrollBar.ValueChanged += delegate { ScrollVTo(vScrollBar.Value); };
    }

    /// <summary>
    /// The grid of the screen.
    /// </summary>
    public virtual AlveTra.GridControl.GridControl GetGridControl()
    {
      return null;
    }

    /// <summary>
    /// The view's tasks in display order (filtered and sorted): the app's list of the view's
    /// items when it made one, else the view's tasks.
    /// </summary>
    public ArrayList AllTasks { get { return View.AllItems ?? View.AllTasks; } }

    public int VScrollBarValue { get { return vScrollBar.Value; } }

    public int HightlightRow
    {
      set { GetGridControl().Highlight = value; }
    }

    /// <summary>
    /// The screen filled last; a screen built anew for the same view takes over its selection.
    /// </summary>
    static ScreenControl lastFilled;

    /// <summary>
    /// Fills the screen from the file's view: the grid is built from the items the view lists
    /// (its filtered and sorted AllTasks or AllResources). The selection and the focused cell
    /// stay at their rows, also when the platform builds a new screen for the view (it does
    /// after a dialog's OK).
    /// </summary>
    public virtual void Fill(MPPFile file, string viewName)
    {
      mFile = file;
      if (View == null)
        View = file.ActiveViewData;
      AlveTra.GridControl.GridControl grid = GetGridControl();
      grid.ScreenControlParent = this;
      AlveTra.GridControl.GridControl shown = lastFilled != null && lastFilled.View == View ? lastFilled.GetGridControl() : null;
      shown?.SaveSelection();
      grid.Init(file, View);
      if (shown != null)
      {
        grid.saved_SelectedRows = shown.saved_SelectedRows;
        grid.saved_SelectedColumns = shown.saved_SelectedColumns;
        grid.saved_SelectedCells = shown.saved_SelectedCells;
        grid.saved_FocusedCell = shown.saved_FocusedCell;
        grid.RestoreSelection();
      }
      lastFilled = this;
      ScrollRangeUpdate();
    }

    /// <summary>
    /// Called by the platform once the screen is shown: brings the rows' expanded state in line
    /// with the items' collapsed flags.
    /// </summary>
    public virtual void ActionsAfterActivated()
    {
      GetGridControl().DefaultExpand();
      ScrollRangeUpdate();
    }

    /// <summary>
    /// Repaints; with refill the rows are built again from the view's items.
    /// </summary>
    public virtual void RefreshScreen(bool refill)
    {
      if (refill && mFile != null)
        Fill(mFile, View.Name);
      Invalidate(true);
    }

    /// <summary>
    /// The vertical scroll range covers the visible rows.
    /// </summary>
    public virtual void ScrollRangeUpdate()
    {
      AlveTra.GridControl.GridControl grid = GetGridControl();
      vScrollBar.RaiseEvents = false;
      vScrollBar.Maximum = Math.Max(0, grid.GetVisibleRowsCount() - 1);
      vScrollBar.RaiseEvents = true;
    }

    /// <summary>
    /// Scrolls so the visible row with this index is the first one shown. A grid not laid out
    /// yet (no height) keeps its scroll: it shows no row to bring into view.
    /// </summary>
    public virtual void ScrollVTo(int index)
    {
      if (GetGridControl().Height <= 0)
        index = vScrollBar.Value;
      vScrollBar.RaiseEvents = false;
      vScrollBar.Value = index;
      vScrollBar.RaiseEvents = true;
      GetGridControl().ScrollVTo(index);
      Invalidate(true);
    }

    public void RaiseSelectionChanged(object sender, ArrayList items)
    {
      SelectionChanged?.Invoke(sender, items);
    }

    public void RaiseHighlightMousePositionChanged(object sender, int y)
    {
      HighlightMousePositionChanged?.Invoke(sender, y);
    }

    /// <summary>
    /// Orders the rows by the view's sort criteria.
    /// </summary>
    public void Sort()
    {
      RefreshScreen(true);
    }

    /// <summary>
    /// The subproject's tasks are read in and the rows built again with them.
    /// </summary>
    public void LoadSubproject(Task task)
    {
      OnLoadSubproject?.Invoke(task);
      RefreshScreen(true);
    }

    /// <summary>
    /// Shows the outline down to the level: rows above it are expanded, rows at it collapsed.
    /// </summary>
    public void ShowLevel(int level)
    {
      AlveTra.GridControl.GridControl grid = GetGridControl();
      for (int i = 0; i < grid.TRows.Count; i++)
      {
        AlveTra.GridControl.TRow row = grid.TRows[i];
        if (!row.HasPlusMinus)
          continue;
        if (row.Level < level && !row.Expanded)
          grid.RaiseBeforeExpand(i, this);
        else if (row.Level >= level && row.Expanded)
          grid.RaiseBeforeCollapse(i, this);
      }
      ScrollRangeUpdate();
      Invalidate(true);
    }

    public void ExpandAll()
    {
      ShowLevel(int.MaxValue);
    }

    public void ExpandSelected()
    {
      AlveTra.GridControl.GridControl grid = GetGridControl();
      foreach (AlveTra.GridControl.TRow row in grid.GetSelectedRows())
      {
        int index = grid.TRows.IndexOf(row);
        if (index >= 0 && row.HasPlusMinus && !row.Expanded)
          grid.RaiseBeforeExpand(index, this);
      }
      ScrollRangeUpdate();
    }

    public void CollapseSelected()
    {
      AlveTra.GridControl.GridControl grid = GetGridControl();
      foreach (AlveTra.GridControl.TRow row in grid.GetSelectedRows())
      {
        int index = grid.TRows.IndexOf(row);
        if (index >= 0 && row.HasPlusMinus && row.Expanded)
          grid.RaiseBeforeCollapse(index, this);
      }
      ScrollRangeUpdate();
    }

    /// <summary>
    /// Opens the zoom dialog of a screen with a timescale.
    /// </summary>
    public virtual void ShowZoom()
    {
    }

    /// <summary>
    /// Widens the timescale's units by a quarter.
    /// </summary>
    public void ZoomIn()
    {
      View.Timescale.Size = View.Timescale.Size * 5 / 4;
      ZoomChanged();
    }

    public void ZoomOut()
    {
      View.Timescale.Size = Math.Max(1, View.Timescale.Size * 4 / 5);
      ZoomChanged();
    }

    /// <summary>
    /// The timescale's size changed: a screen with a chart lays it out again.
    /// </summary>
    public virtual void ZoomChanged()
    {
      Invalidate(true);
    }

    #region Printing

    System.Collections.Generic.List<int> m_PageFirstRows;

    /// <summary>
    /// A print job starts: the pages are counted again for the job's paper.
    /// </summary>
    public void PrintStart(object sender, PrintEventArgs e)
    {
      ResetPagesCounters();
    }

    public void ResetPagesCounters()
    {
      m_PageFirstRows = null;
    }

    /// <summary>
    /// Height of a page inside the margins, less the header and footer (and the legend printed
    /// on every page).
    /// </summary>
    float PageContentHeight
    {
      get
      {
        Margins margins = PageSettings.GetMargins();
        int paperHeight = PageSettings.PrinterSettings.DefaultPageSettings.PaperSize.Height;
        float legend = PageSettings.PrintLegend == LegendType.PRINT_ON_EVEY_PAGE ? LegendHeight : 0;
        return paperHeight - margins.Top - margins.Bottom - PageSettings.HeaderHeight - PageSettings.FooterHeight - legend;
      }
    }

    float PageContentWidth
    {
      get
      {
        Margins margins = PageSettings.GetMargins();
        return PageSettings.PrinterSettings.DefaultPageSettings.PaperSize.Width - margins.Left - margins.Right;
      }
    }

    /// <summary>
    /// The first row of each page: the visible rows are laid one after the other under the
    /// column header, as many as fit on a page.
    /// </summary>
    System.Collections.Generic.List<int> PageFirstRows()
    {
      if (m_PageFirstRows != null)
        return m_PageFirstRows;
      AlveTra.GridControl.GridControl grid = GetGridControl();
      float rowsHeight = PageContentHeight - grid.TColumns.Height;
      m_PageFirstRows = new System.Collections.Generic.List<int> { 0 };
      float used = 0;
      for (int i = 0; i < grid.TRows.Count; i++)
      {
        AlveTra.GridControl.TRow row = grid.TRows[i];
        if (!row.Visible)
          continue;
        if (used > 0 && used + row.Height > rowsHeight)
        {
          m_PageFirstRows.Add(i);
          used = 0;
        }
        used += row.Height;
      }
      return m_PageFirstRows;
    }

    /// <summary>
    /// Width of the grid on a page: a screen that prints a chart beside its grid prints the
    /// columns it shows (as wide as its grid is on screen), the others all columns.
    /// </summary>
    float GridPrintWidth(float pageWidth)
    {
      AlveTra.GridControl.GridControl grid = GetGridControl();
      float width = grid.ShownColumnsWidth(0);
      if (PrintsChart && grid.Width > 0)
        width = Math.Min(width, grid.Width);
      return Math.Min(width, pageWidth);
    }

    /// <summary>
    /// Pages across for each page of rows: the first with the grid and the chart's start, then
    /// as many as the rest of the chart takes.
    /// </summary>
    int PagesAcross
    {
      get
      {
        float pageWidth = PageContentWidth;
        float rest = ChartPrintWidth - (pageWidth - GridPrintWidth(pageWidth));
        return rest > 0 && pageWidth > 0 ? 1 + (int)Math.Ceiling(rest / pageWidth) : 1;
      }
    }

    bool LegendPage { get { return PageSettings.PrintLegend == LegendType.PRINT_ON_LEGEND_PAGE && LegendHeight > 0; } }

    public int NumberOfPages { get { return PageFirstRows().Count * PagesAcross + (LegendPage ? 1 : 0); } }

    /// <summary>
    /// Prints a page: the pages of rows first, each with the grid's columns on the left and the
    /// screen's chart in the rest of the width, under the header; then the pages that go on with
    /// the chart of each page of rows; then the legend page. The legend goes under the rows of
    /// every page when it is printed on every page.
    /// </summary>
    public void PrintPage(PrintPageEventArgs e, int pageIndex)
    {
      System.Collections.Generic.List<int> pages = PageFirstRows();
      AlveTra.GridControl.GridControl grid = GetGridControl();
      if (grid.TColumns.Count > 0 && grid.TColumns[0].Width > e.MarginBounds.Width)
        throw new ColumnTooWideException("The first column is wider than the page.");
      PageSettings.Current_Page = pageIndex + 1;
      float ox = e.MarginBounds.X;
      float oy = e.MarginBounds.Y + PageSettings.HeaderHeight;
      float height = PageContentHeight;
      float pageWidth = e.MarginBounds.Width;
      if (pageIndex >= pages.Count * PagesAcross)
      {
        PrintLegend(e.Graphics, new AlveTra.RectangleF(ox, oy, pageWidth, LegendHeight));
        return;
      }
      int firstRow = pages[pageIndex % pages.Count];
      int endRow = pageIndex % pages.Count + 1 < pages.Count ? pages[pageIndex % pages.Count + 1] : int.MaxValue;
      int across = pageIndex / pages.Count;
      float gridWidth = GridPrintWidth(pageWidth);
      if (across == 0)
      {
        e.Graphics.Save();
        e.Graphics.SetClip(new AlveTra.RectangleF(ox, oy, gridWidth, height));
        grid.DrawPart(e.Graphics, ox, oy, gridWidth, height, firstRow, endRow, 0, false);
        e.Graphics.Restore();
        if (pageWidth > gridWidth)
          PrintChart(e.Graphics, ox + gridWidth, oy, pageWidth - gridWidth, height, firstRow, endRow, 0);
      }
      else
        PrintChart(e.Graphics, ox, oy, pageWidth, height, firstRow, endRow, pageWidth - gridWidth + (across - 1) * pageWidth);
      if (PageSettings.PrintLegend == LegendType.PRINT_ON_EVEY_PAGE && LegendHeight > 0)
        PrintLegend(e.Graphics, new AlveTra.RectangleF(ox, oy + height, pageWidth, LegendHeight));
    }

    /// <summary>
    /// Width of the whole chart to print, from its start on, which goes on over further pages;
    /// 0 when the screen prints its chart only in the room the grid leaves.
    /// </summary>
    protected virtual float ChartPrintWidth { get { return 0; } }

    /// <summary>
    /// The screen prints a chart beside its grid: one that goes on over further pages, or the
    /// usage screens' time-phased part.
    /// </summary>
    protected virtual bool PrintsChart { get { return ChartPrintWidth > 0; } }

    /// <summary>
    /// Prints the chart beside the grid's rows, from the x of shift in the chart on; a screen
    /// without a chart prints nothing there.
    /// </summary>
    protected virtual void PrintChart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, float shift)
    {
      PrintChart(g, ox, oy, width, height, firstRow, endRow);
    }

    protected virtual void PrintChart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow)
    {
    }

    /// <summary>
    /// Height of the screen's legend on a page; 0 when it has none.
    /// </summary>
    protected virtual float LegendHeight { get { return 0; } }

    protected virtual void PrintLegend(Graphics g, AlveTra.RectangleF rect)
    {
    }

    #endregion

    #region Item commands

    /// <summary>
    /// The item of the focused row (a task or resource); null on a blank row.
    /// </summary>
    object FocusedItem
    {
      get
      {
        AlveTra.GridControl.TCell cell = GetGridControl().FocusedCell;
        return cell != null ? cell.PRow.Tag : null;
      }
    }

    /// <summary>
    /// The view takes the file's items again (filter and sort) and the rows are built anew.
    /// </summary>
    void RefillItems()
    {
      View.Fill(mFile, View.Name);
      View.AllTasks = View.AllFiltredTasks;
      Global.app.changesWereMade = true;
      RefreshScreen(true);
    }

    /// <summary>
    /// Inserts a new task (or, on a resource screen, resource) above the focused row, or at the
    /// end without one.
    /// </summary>
    public void InsertNewItem()
    {
      InsertItem(false);
    }

    /// <summary>
    /// Inserts an empty row above the focused task.
    /// </summary>
    public void InsertBlankItem()
    {
      InsertItem(true);
    }

    void InsertItem(bool blank)
    {
      object item = FocusedItem;
      if (View.ItemsType == ClassType.Resource)
        mFile.InsertResource(item is Resource ? mFile.AllResources.IndexOf(item) : mFile.AllResources.Count);
      else
        mFile.InsertTask(item is Task ? mFile.AllTasks.IndexOf(item) : mFile.AllTasks.Count, blank);
      RefillItems();
    }

    /// <summary>
    /// A value typed into a blank row below the items: a new task (or, on a resource screen,
    /// resource) at the end, as Insert makes one, takes it; one Undo takes both back. A value that
    /// the file refuses makes nothing.
    /// </summary>
    public void AddItemWithField(int fieldId, string value)
    {
      if (!mFile.IsFieldCorrect(View.ItemsType, fieldId, value))
        return;
      Guid bulk = Guid.NewGuid();
      mFile.undoManager.Try(() => View.ItemsType == ClassType.Resource
        ? mFile.InsertResource(mFile.AllResources.Count, bulk).SetField(fieldId, value)
        : mFile.InsertTask(mFile.AllTasks.Count, false, bulk).SetField(fieldId, value, true, false, bulk));
      RefillItems();
    }

    /// <summary>
    /// Deletes the items of the selected rows (tasks with their subtasks).
    /// </summary>
    public void DeleteItem()
    {
      System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();
      foreach (AlveTra.GridControl.TRow row in GetGridControl().GetSelectedRows())
        if (row.Tag != null && row.Tag2 == null)
          items.Add(row.Tag);
      if (items.Count == 0 && FocusedItem != null)
        items.Add(FocusedItem);
      if (items.Count == 0)
        return;
      if (View.ItemsType == ClassType.Resource)
        mFile.DeleteResources(System.Linq.Enumerable.OfType<Resource>(items));
      else
        mFile.DeleteTasks(System.Linq.Enumerable.OfType<Task>(items));
      RefillItems();
    }

    /// <summary>
    /// Opens the information dialog of the focused task or resource.
    /// </summary>
    public void TaskInformation()
    {
      AlveTra.GridControl.GridControl grid = GetGridControl();
      object item = FocusedItem;
      if (item is Task)
        grid.ShowTaskInfo?.Invoke((Task)item, grid.FocusedCell.PColumn.FieldType);
      else if (item is Resource)
        grid.ShowResourceInfo?.Invoke((Resource)item);
    }

    /// <summary>
    /// Opens the focused task's notes.
    /// </summary>
    public void TaskNotes()
    {
      object item = FocusedItem;
      if (item is Task)
        GetGridControl().ShowTaskInfo?.Invoke((Task)item, FieldConstants.TASK_NOTES);
    }

    /// <summary>
    /// Brings the focused task's bar into view; screens without a chart have nothing to scroll.
    /// </summary>
    public virtual void ScrollToTask()
    {
    }

    /// <summary>
    /// Inserts a recurring task above the focused row: a summary with one subtask per
    /// occurrence date, each of the given duration, named as the recurrence. With
    /// shouldDeleteTask the focused task (the one being made recurring) is replaced. It is undone
    /// in one step.
    /// </summary>
    public void InsertNewRecurringItem(ArrayList occurrences, RecurringTask recurrence, string duration, bool shouldDeleteTask)
    {
      Task focused = FocusedItem as Task;
      int index = focused != null ? mFile.AllTasks.IndexOf(focused) : mFile.AllTasks.Count;
      Guid bulk = Guid.NewGuid();
      Task summary = mFile.InsertTask(index, false, bulk);
      summary.Name = recurrence.Name;
      summary.Recurring = new MPPBool(mFile, true);
      summary.RecurringTask = recurrence;
      summary.Summary.Bool = true;
      int position = index + 1;
      int number = 1;
      foreach (DateTime date in occurrences)
      {
        Task occurrence = mFile.InsertTask(position++, false, bulk);
        occurrence.ParentTask?.ChildTasks.Remove(occurrence);
        summary.addChildTask(occurrence);
        occurrence.OutlineLevel = summary.OutlineLevel + 1;
        occurrence.Name = summary.Name + " " + number++;
        occurrence.SetField(FieldConstants.TASK_DURATION, duration, true, false, bulk);
        occurrence.SetField(FieldConstants.TASK_START, date.ToString(System.Globalization.CultureInfo.CurrentCulture), true, false, bulk);
      }
      if (shouldDeleteTask && focused != null)
        mFile.DeleteTasks(new[] { focused }, bulk);
      else
        mFile.CalculateProject();
      RefillItems();
    }

    #endregion

    /// <summary>
    /// Indents the selected tasks; the grid refreshes and keeps its selection.
    /// </summary>
    public void Indent()
    {
      GetGridControl().IndentTasks();
    }

    public void Outdent()
    {
      GetGridControl().OutdentTasks();
    }
  }
}
