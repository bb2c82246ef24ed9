/*
 * Builds and drives a grid of task or resource rows for one project view, with tooltips, cell
 * focus, selection state and scrolling. Init picks the item list by screen type, then builds the
 * column collection, the real rows and a set of blank entry rows, resets scrolling and focuses a
 * starting cell. The OverCell and FocusedCell setters react to changes by calling host-assigned
 * delegates and, during collaboration, by sending the focused cell to CollaborationManager.
 * vScrollBar_Value_Real turns a count of visible rows into a raw index into TRows, which is what
 * vScrollBar_Value holds.
 */
using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using System;
using System.Collections.Generic;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using AlveTra.Collaborative_Gantt_Chart;

namespace AlveTra.GridControl
{
  public partial class GridControl : Screens.UserControl
  {
    /// <summary>
    /// Field initializers run before the constructor body, so Global.lang and its HPVDictionary
    /// must be ready before any GridControl is created.
    /// </summary>
    string msgHyperlinkWarning = ((ValdeTra.Support.Collections.SortedList<object, object>)Global.lang.HPVDictionary)["kHyperlink_WarningMsg"].ToString();
    string msgOpenLinkWarning = ((ValdeTra.Support.Collections.SortedList<object, object>)Global.lang.HPVDictionary)["kOpenLink_WarningMsg"].ToString();
    string msgHyperlinkTaskInformation = ((ValdeTra.Support.Collections.SortedList<object, object>)Global.lang.HPVDictionary)["kHyperlink_TaskInformation"].ToString();
    string msgHyperlinkResourceInformation = ((ValdeTra.Support.Collections.SortedList<object, object>)Global.lang.HPVDictionary)["kHyperlink_ResourceInformation"].ToString();
    string msgHyperlinkTaskNotes = ((ValdeTra.Support.Collections.SortedList<object, object>)Global.lang.HPVDictionary)["kHyperlink_TaskNotes"].ToString();
    string msgHyperlinkResourceNotes = ((ValdeTra.Support.Collections.SortedList<object, object>)Global.lang.HPVDictionary)["kHyperlink_ResourceNotes"].ToString();

    public int DatePattern;
    public bool KeyControl;
    public bool KeyShift;

    // BOOL
    private bool ExtendSelection = false;
    /// <summary>
    /// used in Resources Usage screen
    /// </summary>
    public bool UseLevel = false;

    /// <summary>
    /// Thin wrapper over _wasEnteredByMouse, which is declared below.
    /// </summary>
    public bool WasEnteredByMouse { get => _wasEnteredByMouse; set => _wasEnteredByMouse = value; }

    public int ZoomX = 100;
    public int ZoomY = 100;
    private bool _wasEnteredByMouse = false;
    private bool useIdentation = true;
    private bool usePlusMinus = true;
    public bool ResetScroll = true;

    // POINTS
    Point _OverCell = new Point(-1, -1);
    /// <summary>
    /// Write-only: X indexes TRows and Y indexes that row's Cells, and (-1, -1) means no cell.
    /// Setting the same location again does nothing, so a tooltip is not rebuilt on every mouse
    /// move inside one cell.
    /// </summary>
    Point OverCell
    {
      set
      {
        // if cell being moused over changed
        if (value.X != _OverCell.X || value.Y != _OverCell.Y)
        {
          // The old tooltip is removed before the new location is stored, so moving to (-1, -1)
          // only clears it and at most one tooltip is shown at a time.
          RemoveToolTip?.Invoke();
          // update reference to mouse-over cell location
          _OverCell = value;
          // if this is a real cell, show its tooltip
          if (_OverCell.X >= 0 && _OverCell.Y >= 0)
          {
            // Both coordinates must be valid indexes here; the setter does not check them against
            // TRows.Count or the row's cell count.
            TCell c = TRows[_OverCell.X].Cells[_OverCell.Y];
            // A collaborative tooltip takes precedence and is shown even when ShowTooltip()
            // returns false or Tooltip is empty.
            if (c.TooltipInCollaborative != null)
            {
              AddToolTip?.Invoke(c, c.TooltipInCollaborative);
            }
            else if (c.ShowTooltip() && c.Tooltip != string.Empty)
            {
              string tooltip = c.Tooltip;
              AddToolTip?.Invoke(c, c.Tooltip);
            }
          }
        }
      }
    }

    // LISTS
    public ArrayList ClipboardTasks = new ArrayList();
    public ArrayList ClipboardResources = new ArrayList();
    public ArrayList ClipboardColumns = new ArrayList();
    public ValdeTra.Support.Collections.ArrayList ParentTasks = new ValdeTra.Support.Collections.ArrayList();
    public List<KeyValuePair<int, int>> PredecessorIndex = new List<KeyValuePair<int, int>>();

    /// <summary>
    /// The lower pane of a split window always reports no grouping; otherwise the view decides.
    /// </summary>
    public bool HasNoGroup => ScreenControlParent.IsLower ? true : mView.HasNoGroup;

    TCell _FocusedCell = null;
    public TCell FocusedCell
    {
      get { return _FocusedCell; }
      set
      {
        // The previous cell loses its focus and placeholder flags before the reference is
        // replaced, so at most one cell is marked Focused.
        if (_FocusedCell != null)
        {
          FocusedCell.IsPlaceHolderShown = false;
          _FocusedCell.Focused = false;
        }

        // onRow is true only when the new value differs from the current cell, so assigning the
        // already-focused cell again sends nothing to collaborators but still sets Focused and
        // rebuilds the placeholder.
        bool onRow = !(_FocusedCell == value);
        _FocusedCell = value;
        if (_FocusedCell != null)
        {
          if (onRow)
          {
            if (Global.app.InCollaboration)
            {
              SendFocusCell();
            }
          }
          _FocusedCell.Focused = true;
          // The placeholder is rebuilt only for editable grids, and not while Shift extends a
          // selection or an indent/outdent is in progress.
          if (IsEditable() && !KeyShift && !m_IsInIndentOutdent)
          {
            RemovePlaceHolder();
            CreatePlaceHolder();
            SetAndAddPlaceHolder();
            Focus();
          }
        }
      }
    }
    /// <summary>
    /// Task rows are identified to collaborators by the task's UniqueID, and rows with no Tag by
    /// their index in TRowsEmpty. A tagged row whose Tag is not a Task sends nothing. Edit mode is
    /// reported as true whenever EditControl is non-null. FocusedCell must be set before calling.
    /// </summary>
    public void SendFocusCell()
    {
      bool isInEditMode = EditControl != null;

      if (FocusedCell.PRow.Tag != null)
      {
        if (FocusedCell.PRow.Tag is Task)
          CollaborationManager.Instance.SelectFocusCell(((Task)FocusedCell.PRow.Tag).UniqueID, FocusedCell.PColumn.FieldType, isInEditMode);
      }
      else
      {
        CollaborationManager.Instance.SelectFocusCellEmptyTRow(TRowsEmpty.IndexOf(FocusedCell.PRow), FocusedCell.PColumn.FieldType, isInEditMode);
      }
    }

    public bool IsCollaborative { get; set; }
    private bool isPartial = false;
    private bool isCut = false;
    public bool CommaPressed = false;
    public string oldtext = "";

    private void SetAndAddPlaceHolder()
    {
    }

    private void CreatePlaceHolder()
    {
    }
    private void CreatePlaceHolderForUpAndDown()
    {
    }

    private void InitDurationUpAndDown()
    {
    }
    private void InitCompleteUpAndDown()
    {
    }

    private void PlaceHolderButtonDown_MouseDown(object sender, PseudoInteractions.MouseEventArgs e)
    {
    }

    private void PlaceHolderButtonDown_MouseUp(object sender, PseudoInteractions.MouseEventArgs e)
    {
    }

    private void PlaceHolderButtonUp_MouseDown(object sender, PseudoInteractions.MouseEventArgs e)
    {
    }

    private void PlaceHolderButtonUp_MouseUp(object sender, PseudoInteractions.MouseEventArgs e)
    {
    }

    private void RemovePlaceHolder()
    {
    }

    private void CreatePlaceHolderForDropButton()
    {

    }

    private void RefreshPlaceHolderLocation()
    {
    }

    private void OnPlaceHolderButtonOnClick(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// Counts every row in TRows, hidden ones included.
    /// </summary>
    public int ItemsCount { get { return TRows.Count; } }

    public int mVScrollBar_Value_Real = 0;
    /// <summary>
    /// Used for Real Row index.
    /// </summary>
    public int vScrollBar_Value_Real {
      get {
        return mVScrollBar_Value_Real;
      }
      // Walks TRows, counting only visible rows, until the count equals the new value. Example:
      // visibility [true, false, true, true] with value 1 gives r = 0 at i = 0, stays 0 at i = 1,
      // becomes 1 at i = 2, so rawRowIndex = 2. A value past the last visible row leaves
      // rawRowIndex at -1, and vScrollBar_Value becomes TRows.Count.
      set {
        mVScrollBar_Value_Real = value;
        int r = -1;

        int rawRowIndex = -1;
        
        for (int i = 0; i < TRows.Count; i++) {
          if (TRows[i].Visible) r++;

          if(r == mVScrollBar_Value_Real)
          {
            rawRowIndex = i;
            break;
          }
        }

        vScrollBar_Value = rawRowIndex >= 0 ? rawRowIndex : TRows.Count;

        if (m_PlaceHolder != null && FocusedCell != null) {
          // The placeholder is moved only when the focused row's raw index is at or past the new
          // value and a matching visible row was found.
          if (TRows.IndexOf(FocusedCell.PRow) >= value) {
            if (rawRowIndex == -1)
              return;
            RefreshPlaceHolderLocation();
          }
        }
      }
    }

    public bool InTaskUpdateConfigurator = false;

    int _Highlight = -1;
    /// <summary>
    /// The value is always stored, but it reaches TRows only once TRows exists. Repainting waits
    /// until the control is created and covers just the previously and newly highlighted rows.
    /// </summary>
    public int Highlight {
      get { return _Highlight; }
      set {
        _Highlight = value;

        if (TRows != null) {
          int _prev = TRows.Highlight;
          TRows.Highlight = _Highlight;

          if (Created) {
            Invalidate(_prev, _Highlight);
          }
        }
      }
    }

    public Object NativeGrid = null;
    public ValdeTra.Mpp.ScreenTypes ScreenType;

    public ValdeTra.Mpp.Lang Lang = null;

    /// <summary>
    /// Callbacks supplied by the host screen; the tooltip ones are invoked with ?. and may be left
    /// null.
    /// </summary>
    public System.Action<TCell, string> AddToolTip;
    public System.Action<TCell, int, int, int, int> ShowSubprojectRefreshPopover;
    public System.Action DoNotShowSubprojectRefreshPopover;
    public System.Action RemoveToolTip;
    private PseudoInteractions.Control m_PlaceHolder = null;

    public ValdeTra.Support.Collections.ArrayList SelectedItems = null;
    public ValdeTra.Support.Collections.ArrayList SelectedResources = null;
    public ValdeTra.Support.Collections.ArrayList SelectedTasks = null;

    public MPPFile mFile = null;
    public ViewData mView = null;
    ValdeTra.Mpp.Table mTable = null;
    public TColumnsCollection TColumns;
    public TRowsCollection TRows;
    public TRow TRowEmpty;
    public TRowsCollection TRowsEmpty;


    public int vScrollBar_Value = 0;

    bool m_IsMouseDownFired = false;
    public HScrollBarAdv hScrollBar;
    public VScrollBarAdv vScrollBar;
    public Action<Task, object> ShowTaskInfo;
    public Action<Task> ShowReccuringTaskInfo;
    public Action<Resource> ShowResourceInfo;
    public Action<object> ShowAssignmentInfo;
    public Func<string, string, bool> ShowYesNoMessageBox;
    public Action<string, string> ShowMessageBox;
    public BitMatrix m_SelectedCellsBitMatrix;
    public System.Action ShowContextMenuColumns;
    public Action<int> ShowContextMenuTaskCell;
    public Action<int> ShowContextMenuResourceCell;
    public Action<int> ShowContextMenuAssignmentCell;
    public Action<int> ShowContextMenuTaskRow;
    public Action<int> ShowContextMenuResourceRow;
    public Action ShowContextMenuTables;
    TCell cellstart = null;
    public Action<TColumn> AfterSelectColumn;
    public Action<bool> BeforeSelectAll;
    private PseudoInteractions.Control _mEditControl;
    public Action<TCell, int> OnShowEditControl;
    public Action DisableControls;
    public Func<bool> CheckEditControlValue;
    public Action OnEditForbidden;
    EventHandler EditControlTextChanged;
    public Action<string> SwitchToGroupAction;
    public Action OnHideEditControl;
    public Action EnableControls;
    public Func<string> GetTextEditControl;
    public Func<bool> ExistEditControl;
    TCell outlineCell;
    TCell outlineFocus;
    Point outlineCellLocation;
    int outlineLevelDelta;
    public Screens.ScreenControl.AditionalPrintData PrintData;
    public int column;
    public int start;
    public int end;
    public int pos;
    public int row;
    public Func<int, bool, bool> ShowColumnDefinition = null;
    bool m_IsInIndentOutdent;
    public Action<string> OnFollowLink;
    /// <summary>
    /// InitializeComponent must come first because Init sets hScrollBar.Maximum. Passing no file
    /// and no view builds the default "Entry" table with only blank rows.
    /// </summary>
    public GridControl()
    {
      this.InitializeComponent();
      ScreenType = ScreenTypes.GanttChart;
      Init(null, null);
      SetLanguage(false);

      // The horizontal scrollbar is disabled while an edit control exists (sender non-null) and
      // enabled again when it is cleared.
      EditControlChanged += delegate (object sender)
      {
        hScrollBar.Enabled = sender == null;
      };
    }

    /// <summary>
    /// Without a view, this passes null items on. Otherwise task screens copy the parent's
    /// AllTasks, resource sheet and allocation copy the view's resources, and resource usage keeps
    /// only work resources; other screen types pass null. Copies are used so the grid's list is
    /// separate from the source lists.
    /// </summary>
    public void Init(MPPFile _MPPFile, ViewData _View)
    {
      if (_View == null)
        Init(_MPPFile, _View, null);
      else
      {
        ArrayList __AllItems = null;

        ScreenType = _View.ScreenType;

        switch (_View.ScreenType)
        {
          case ScreenTypes.GanttChart:
          case ScreenTypes.ToDoList:
          case ScreenTypes.TaskScheduler:
            __AllItems = (ValdeTra.Support.Collections.ArrayList)ScreenControlParent.AllTasks.Clone();
            break;

          case ScreenTypes.ResourceSheet:
          case ScreenTypes.ResourceAllocation:
            __AllItems = (ValdeTra.Support.Collections.ArrayList)_View.AllResources.Clone();
            // UseLevel becomes true only when the first resource has a negative UniqueID. Screens
            // outside these two cases leave its earlier value unchanged.
            UseLevel = (__AllItems.Count > 0) && (((Resource)(__AllItems[0])).UniqueID < 0);
            break;

          case ScreenTypes.ResourceUsage:
            __AllItems = new ValdeTra.Support.Collections.ArrayList();
            ValdeTra.Support.Collections.ArrayList allResources = (ValdeTra.Support.Collections.ArrayList)_View.AllResources.Clone();

            foreach (Resource r in allResources)
            {
              if (r.IsWork())
                __AllItems.Add(r);
            }
            UseLevel = (__AllItems.Count > 0) && (((Resource)(__AllItems[0])).UniqueID < 0);
            break;

          default:
            break;
        }

        Init(_MPPFile, _View, __AllItems);
      }
    }
    /// <summary>
    /// Resets the three selection lists, then rebuilds columns, blank rows and real rows from the
    /// given items. Earlier TColumns and TRows are replaced, so any references held elsewhere to
    /// the old collections go stale.
    /// </summary>
    public void Init(MPPFile _MPPFile, ViewData _View, ValdeTra.Support.Collections.ArrayList AllItems)
    {
      SelectedItems = new ValdeTra.Support.Collections.ArrayList();
      SelectedResources = new ValdeTra.Support.Collections.ArrayList();
      SelectedTasks = new ValdeTra.Support.Collections.ArrayList();

      this.AllItems = AllItems;
      int HeaderHeight = 51;
      mTable = null;
      mFile = _MPPFile;
      mView = _View;

      ValdeTra.Support.Collections.ArrayList __AllItems = null;

      // Set before any TColumnsCollection or TRow is built, because column titles and cells are
      // measured with this shared Graphics.
      TCell.GraphicsForMeasurement = Measurement.Graphics;

      if (mView == null)
      {
        //for no project
        mTable = new Table("Entry", false, Global.app.Lang);
        __AllItems = new ValdeTra.Support.Collections.ArrayList();

        DatePattern = mTable.DateFormat;
        TColumns = new TColumnsCollection(this, mTable, 34);
        TRowEmpty = new TRow(this, null, TColumns.GetList(), null, null);
        TRowsEmpty = new TRowsCollection(this, TColumns);
        // EmptyRowsCount blank rows (50 by default) are created for entry beneath the real rows.
        for (int i = 0; i < EmptyRowsCount; i++) TRowsEmpty.Add(null);
        // With no file loaded, the project summary task is treated as shown.
        TRows = new TRowsCollection(this, __AllItems, TColumns, mFile != null ? mFile.ProjectHeader.ShowProjectSummaryTask : true);

        vScrollBar_Value_Real = 0;
        hScrollBar.Maximum = TColumns.Count - 2;
      }
      else {
        mTable = mView.Table;
        __AllItems = AllItems;

        if (mView.ScreenType == ScreenTypes.ResourceSheet || mView.ScreenType == ScreenTypes.ToDoList)
          HeaderHeight = 18;

        if (mTable != null)       
        {
          // Raises HeaderHeight to the tallest column title, measured in Arial 7.9 and rounded up.
          Font fontCol = new Font("Arial", 7.9f);

          foreach (Column col in mTable.Columns)
          {
            var height = TCell.GraphicsForMeasurement.MeasureString(col.Title, fontCol).Height;
            if (HeaderHeight < height)
              HeaderHeight = (int)Math.Ceiling(height);
          }
        }

        DatePattern = mTable.DateFormat;

        ValdeTra.Support.Collections.ArrayList a = new ValdeTra.Support.Collections.ArrayList();
        bool ResourceFlag = mTable.ResourceFlag;

        foreach (Table t in mFile.Tables)
        {
          if (t.ResourceFlag == ResourceFlag && t.ShowInMenu)
          {
            a.Add(t.Name);
          }
        }
        a.Sort();

        DatePattern = mTable.DateFormat;

        // The old columns' right buttons are disposed before the collection is replaced.
        if (TColumns != null)
          TColumns.DisposeRightButtons();
        // The header height passed to the columns is the view's timescale height.
        HeaderHeight = mView.Timescale.Height;
        TColumns = new TColumnsCollection(this, mTable, HeaderHeight);
        TRowEmpty = new TRow(this, null, TColumns.GetList(), null, null);
        TRowsEmpty = new TRowsCollection(this, TColumns);
        for (int i = 0; i < EmptyRowsCount; i++) TRowsEmpty.Add(null);
        TRows = new TRowsCollection(this, __AllItems, TColumns, mFile != null ? mFile.ProjectHeader.ShowProjectSummaryTask : true, mView.ScreenType);

        // When ResetScroll is false, the scroll position survives re-initialisation and the
        // scrollbar maximum is not recomputed.
        if (ResetScroll)
        {
          vScrollBar_Value_Real = 0;
          hScrollBar.Maximum = TColumns.Count - 2;
        }


        // Only this branch sets a starting focus. The no-view branch leaves FocusedCell unchanged.
        SetFocusCell();
      }

      // In the lower pane of a split window, plus/minus glyphs are turned off, and for a Gantt
      // chart view indentation is too.
      if (Global.app.IsWindowSplit)
      {
        if (ScreenControlParent != null)
          if (ScreenControlParent.IsLower)
          {
            usePlusMinus = false;
            if (ScreenControlParent.View.ScreenType == ScreenTypes.GanttChart)
              useIdentation = false;
          }
      }

      Invalidate(true);
      Invalidate(true);
    }
    public ValdeTra.Support.Collections.ArrayList AllItems = null;
    public int EmptyRowsCount = 50;

    /// <summary>
    /// Needs at least two columns and focuses the second cell of the first real row, or of the
    /// first blank row when there are no real rows. Clearing FocusedCell first makes the later
    /// assignment count as a change, so collaborators are informed.
    /// </summary>
    private void SetFocusCell()
    {
      FocusedCell = null;

      if (TColumns.Count >= 2)
      {
        if (TRows.Count > 0)
        {
          FocusedCell = TRows[0].Cells[1];
          FocusedCell.Focused = true;
          SelectCell(FocusedCell);
        }
        else if (TRowsEmpty.Count > 0)
        {
          FocusedCell = TRowsEmpty[0].Cells[1];
          FocusedCell.Focused = true;
          SelectCell(FocusedCell);
        }
      }
    }

    public ValdeTra.Support.Collections.ArrayList SelectedColumns = new ValdeTra.Support.Collections.ArrayList();
    public ValdeTra.Support.Collections.ArrayList SelectedRows = new ValdeTra.Support.Collections.ArrayList();
    public ValdeTra.Support.Collections.ArrayList SelectedCells = new ValdeTra.Support.Collections.ArrayList();
    private ValdeTra.Support.Collections.ArrayList PartialySelected = new ValdeTra.Support.Collections.ArrayList();
    private ValdeTra.Support.Collections.ArrayList ColumnFieldTypes = new ValdeTra.Support.Collections.ArrayList();

    protected int ParentVScrollValue = 0;
    private ValdeTra.Support.Collections.ArrayList names = new ValdeTra.Support.Collections.ArrayList();

    public List<int> saved_SelectedRows = new List<int>();
    public List<int> saved_SelectedColumns = new List<int>();
    public List<GridControl.CellPosition> saved_SelectedCells = new List<CellPosition>();
    /// <summary>
    /// Saved positions start at CellPosition(1, 0) until something is saved.
    /// </summary>
    public GridControl.CellPosition saved_FocusedCell = new GridControl.CellPosition(1, 0);
    public GridControl.CellPosition saved_CellStart = new GridControl.CellPosition(1, 0);
    TColumn saved_LastSelectedColumn = null;
    int? saved_CurrentRowIndex = null;

    public TCell SelectedFirstCell = null;
    public TRow SelectedFirstRow = null;
    TColumn lastSelectedColumn = null;
    TColumn columnStart = null;
    CellPosition EditedCellPosition = null;
    TCell editedCell = null;

    public bool InRecursiveHide = false;
    private int indexOldColumn = -1;
    TColumn oldColumnGlobal = null;

    public int IndexOfNameColumnValue = -1;

    bool Resizing = false;
    bool ResizingRows = false;
    public bool MovingColumn = false;
    public bool MovingRow = false;
    bool OutliningCell = false;

    public delegate void ShowWorkScheduleFloatingPanelForResourceDelegate(float x, float topCellY, float bottomCellY, DateTime date, string teamMemberEmail);
    /// <summary>
    /// The default is a no-op, so callers can invoke it without a null check until the host assigns
    /// a handler.
    /// </summary>
    public ShowWorkScheduleFloatingPanelForResourceDelegate ShowWorkScheduleFloatingPanelForResource = (x, topCellY, bottomCellY, date, teamMemberEmail) => { };  //proxy

    private bool characterKey = false;

    /// <summary>
    /// Creates and sizes both scrollbars and wires their Scroll and ValueChanged handlers;
    /// everything that touches hScrollBar or vScrollBar depends on this running first.
    /// </summary>
    private void InitializeComponent()
    {
      this.hScrollBar = new PseudoInteractions.HScrollBarAdv();
      //
      // HScrollBar
      //
      this.hScrollBar.Name = "hScrollBar";
      this.hScrollBar.Scroll += new PseudoInteractions.ScrollEventHandler(this.hScrollBar_Scroll);
      this.hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
      this.hScrollBar.Size = new PseudoDrawing.Size(328, 16);
      //
      // GridControl
      //
      this.Name = "GridControl";
      this.Size = new PseudoDrawing.Size(328, 416);
      this.vScrollBar = new PseudoInteractions.VScrollBarAdv();
      this.vScrollBar.Name = "vScrollBar";
      this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
      this.vScrollBar.Scroll += new PseudoInteractions.ScrollEventHandler(this.vScrollBar_Scroll);
      this.vScrollBar.Size = new PseudoDrawing.Size(50, 300);
    }

    private void hScrollBar_Scroll(object sender, PseudoInteractions.ScrollEventArgs e)
    {
      Invalidate(true);
    }

    private void vScrollBar_Scroll(object sender, PseudoInteractions.ScrollEventArgs e)
    {
      Invalidate(true);
    }

    /// <summary>
    /// The placeholder is repositioned only when the focused column lies to the right of the first
    /// visible column. FocusedCell must be set whenever m_PlaceHolder exists.
    /// </summary>
    private void hScrollBar_ValueChanged(object sender, EventArgs e)
    {
      if (m_PlaceHolder != null)
      {
        if (TColumns.IndexOf(FocusedCell.PColumn) > hScrollBar.Value) RefreshPlaceHolderLocation();
      }

      Invalidate(true);
    }


    /// <summary>
    /// This handler acts only while a placeholder exists; repainting on user scrolling comes from
    /// vScrollBar_Scroll.
    /// </summary>
    public void vScrollBar_ValueChanged(object sender, EventArgs e)
    {
      if (m_PlaceHolder != null) ScrollVTo(vScrollBar.Value);
    }

    /// <summary>
    /// Order: notify BeforeExpand, run Expand, which returns a count, then raise AfterExpand with
    /// that count. OnBeforeCollapse below follows the same order.
    /// </summary>
    protected virtual void OnBeforeExpand(int e, object s = null)
    {
      if (this.BeforeExpand != null)
        this.BeforeExpand(e);
      int c = Expand(e, s);
      this.RaiseAfterExpand(e, c);
    }

    protected virtual void OnBeforeCollapse(int e, object s = null)
    {
      if (this.BeforeCollapse != null) this.BeforeCollapse(e);
      int c = Collapse(e, s);
      this.RaiseAfterCollapse(e, c);
    }

    protected virtual void OnAfterExpand(int e, int c)
    {
      if (this.AfterExpand != null) this.AfterExpand(e, c);
    }

    protected virtual void OnAfterCollapse(int e, int c)
    {
      if (this.AfterCollapse != null) this.AfterCollapse(e, c);
    }

    /// <summary>
    /// In collaborative mode, exceptions thrown while drawing are caught and dropped, so a failed
    /// paint does not propagate. In other modes they reach the caller.
    /// </summary>
    public void OnPaint(PaintEventArgs e)
    {
      if (IsCollaborative)
      {
        try
        {
          Draw(e.Graphics, e.ClipRectangle);
        }
        catch (Exception) { }
      }
      else
      {
        Draw(e.Graphics, e.ClipRectangle);
      }
    }
  }
}
