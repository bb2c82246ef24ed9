/*
 * Hosts a platform-neutral grid inside an Android RelativeLayout. The grid is taken from the
 * screen passed to Initialize, painted through a scaled AndroidGraphics, and driven by Android
 * touch input turned into grid mouse calls, scrolling and column resizing. Initialize must run
 * first: it picks the grid by screen type, creates the graphics and gesture detector and, unless
 * printing, wires the grid's callbacks (invalidation, info dialogs, edit control, column
 * selection) back to this view. Touch positions are divided by scale before reaching the grid, and
 * grid positions are multiplied by scale when child views are placed. A long press on the header
 * starts a column resize; elsewhere it opens a cell popup menu for task rows. On tablets, editing
 * a cell adds a typed child edit control over it.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Velvario.HPV_Solo.Screens.Resource_Sheet;
using Velvario.HPV_Solo.Screens.Resource_Usage;
using Velvario.HPV_Solo.Screens.Task_Sheet;
using Velvario.HPV_Solo.Screens.Task_Usage;
using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.support.Validators;
using AlveTra;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.Screens;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.Velvario;
using ProjectViewer_android.Classes.Layouts;
using ProjectViewer_android.Classes.Layouts.EditTextWithSpinner;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using ProjectViewer_android.Classes.Pickers;
using ProjectViewer_android.Interfaces;
using ColumnAction = AlveTra.GridControl.GridControl.ColumnAction;
using Color = AlveTra.PseudoDrawing.Color;
using Point = AlveTra.PseudoDrawing.Point;
using Size = AlveTra.PseudoDrawing.Size;

namespace ProjectViewer_android.Classes.Views.GanttChartView;

using Resource = global::ValdeTra.Mpp.Resource;

public class NewGridControl : RelativeLayout, GestureDetector.IOnGestureListener
{
    /// <summary>
    /// Factor between view pixels and grid units: touch coordinates are divided by it and grid
    /// coordinates multiplied by it. Writing this field directly leaves graph.scale unchanged; only
    /// the Scale property keeps both in step.
    /// </summary>
    public float scale = 1f;

    #region Variables
    /// <summary>
    /// Invoked once the tablet edit control has been added as a child and positioned over its cell.
    /// </summary>
    public Action AfterEditControlWasShow;

    /// <summary>
    /// Invoked by RemoveEditControl after the edit control has been detached and the field cleared.
    /// </summary>
    public Action AfterEditControlWasRemoved;

    /// <summary>
    /// The child view currently editing a cell, or null when no edit is active; OnLongPress,
    /// OnTouchEvent and the grid's ExistEditControl callback all test it to decide whether editing
    /// is in progress.
    /// </summary>
    public View EditControl;

    /// <summary>
    /// Cleared after every grid paint in DispatchDraw.
    /// </summary>
    public bool MultipleInvalidate;
    public ScreenControl screenControl;

    /// <summary>
    /// Grid model taken from the screen in Initialize; when the screen type matches none of the
    /// five cases it stays null and Initialize returns before any further setup.
    /// </summary>
    public GridControl gridControl;

    /// <summary>
    /// Created in Initialize only after a grid was found; DispatchDraw and Resize do nothing while
    /// it is null.
    /// </summary>
    public AndroidGraphics graph;
    /// <summary>
    /// Running union of every rectangle passed to OnInvalidateRect, so each call invalidates the
    /// whole area accumulated so far.
    /// </summary>
    private CGRectClass lastRect;

    /// <summary>
    /// Touch position in pixels where the current scroll drag is measured from; reset whenever a
    /// scroll step is applied.
    /// </summary>
    private float startXLocation;
    private float startYLocation;

    /// <summary>
    /// Scroll bar values matching startXLocation and startYLocation, kept as floats so fractional
    /// drag progress carries over between steps.
    /// </summary>
    private float hScrollValue;
    private float vScrollValue;

    /// <summary>
    /// Makes the setup part of Initialize run only once; later calls only reselect the focused row.
    /// </summary>
    private bool wasInit;

    /// <summary>
    /// Column whose resize grip is shown; set by AfterSelectColumn and cleared by BeforeSelectAll.
    /// </summary>
    private TColumn columnForGrip;
    private ResizeHandle columnGrip;
    /// <summary>
    /// Right edge of columnForGrip in grid units, the base from which grip drags compute the new
    /// edge.
    /// </summary>
    private int xForColumn;


    /// <summary>
    /// One-pixel-wide black vertical line created lazily by the reversible-line callback and added
    /// to the parent layout; shown while a column edge is dragged.
    /// </summary>
    private View draggingLineIndicator;

    /// <summary>
    /// True from a long press on the header until the next Up, during which Move events feed CMove.
    /// </summary>
    private bool inColumnResize;
    /// <summary>
    /// Grip x position in view pixels at the start of a grip drag; drag distance is measured from
    /// it.
    /// </summary>
    private int oldX;

    /// <summary>
    /// Row index from the last single tap, reused by BeforeSelectAll to reselect that row.
    /// </summary>
    private int rowIndex;

    /// <summary>
    /// Time of the previous Down; two Downs within 250 ms are treated as a double tap.
    /// </summary>
    private DateTime timeFirstTap = DateTime.Now;

    /// <summary>
    /// Reused for the grip hit test so no Rect is allocated per touch.
    /// </summary>
    private readonly Rect containedColumnGripRect = new Rect();

    private GestureDetector _gestureDetector;

    /// <summary>
    /// True when the last Down landed on the already focused cell or on the header; Move then skips
    /// scrolling while an edit control is shown.
    /// </summary>
    private bool controlPopup;
    private Action longTapAction;

    /// <summary>
    /// Column index under the last Down from GetColumnAt, -1 when outside all columns.
    /// </summary>
    private int ccIndex;
    /// <summary>
    /// Last Down position already converted to grid units; OnLongPress uses it instead of its own
    /// event.
    /// </summary>
    private Point pclPos;

    private Handler handler = new Handler();
    #endregion

    #region Getter & Setter
    /// <summary>
    /// Setting the property also pushes the value into graph so painting and touch mapping use the
    /// same factor.
    /// </summary>
    public float Scale
    {
        get => scale;
        set
        {
            scale = value;
            if (graph != null)
            {
                graph.scale = scale;
            }
        }
    }

    #endregion

    public NewGridControl(Context context) : this(context, null)
    { }

    public NewGridControl(Context context, IAttributeSet attrs) : this(context, attrs, 0)
    { }

    /// <inheritdoc />
    public NewGridControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    { }

    /// <summary>
    /// Used by the Android binding runtime when it has to wrap an existing Java object.
    /// </summary>
    protected NewGridControl(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
    { }

    /// <summary>
    /// Setup happens on the first call only. When forPrint is true, grid callbacks and the column
    /// grip are not wired, but the gesture detector and layout listener still are. When not
    /// printing, the view must already have a parent, because SetupGridEvents adds the grip to the
    /// parent RelativeLayout. Every call, repeated ones included, ends by selecting the focused
    /// cell's row; when there is no focused cell, or its row is not in TRows (IndexOf gives -1),
    /// Math.Max clamps the index to row 0.
    /// </summary>
    public void Initialize(ScreenControl screenControl, bool forPrint = false)
    {
        if (!wasInit)
        {
            wasInit = true;

            this.screenControl = screenControl;

            //Setup ColumnGrip
            columnGrip = new ResizeHandle(Context);

            //Set GridControl by type
            if (screenControl is SGanttChart)
            {
                gridControl = (screenControl as SGanttChart).gridControl;
            }
            else if (screenControl is STaskSheet)
            {
                gridControl = (screenControl as STaskSheet).gridControl;
            }
            else if (screenControl is SResourceSheet)
            {
                gridControl = (screenControl as SResourceSheet).gridControl;
            }
            else if (screenControl is STaskUsage)
            {
                gridControl = (screenControl as STaskUsage).mppTree;
            }
            else if (screenControl is SResourceUsage)
            {
                gridControl = (screenControl as SResourceUsage).mppTree;
            }

            // With no grid, graph is never created, so drawing and resizing stay inert.
            if (gridControl == null)
            {
                return;
            }

            //Init scaled graphics
            graph = new AndroidGraphics();

            if (!forPrint)
            {
                //Setup events
                SetupGridEvents();
            }

            _gestureDetector = new GestureDetector(this);

            // The layout listener is registered once, inside the wasInit guard.
            ViewTreeObserver.AddOnGlobalLayoutListener(new KeyboardGlobalLayoutListener(this));
        }

        //Set default selected column
        SetColumnAndItemSelected(gridControl.FocusedCell != null ? Math.Max(0, gridControl.TRows.IndexOf(gridControl.FocusedCell.PRow)) : 0, true);
    }

    #region IOnGestureListener

    //Gesture detected

    public bool OnDown(MotionEvent e)
    {
        // OnTouchEvent ignores the detector's return value and uses the detector only to receive
        // OnLongPress, so these handlers just report true.
        return true;
    }

    public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
    {
        return true;
    }

    /// <summary>
    /// Works from pclPos recorded by the Down branch of OnTouchEvent rather than from e. Nothing
    /// happens while an edit control is open.
    /// </summary>
    public void OnLongPress(MotionEvent e)
    {
        if (EditControl != null)
            return;

        // A press above the first column's header height, in grid units, counts as a header press
        // and starts a column move/resize; other presses open the row popup.
        if (pclPos.Y < gridControl.TColumns[0].Height) //On Column rows
        {
            //Not for wbs column
            if (ccIndex == 0)
                return;

            //Start Resize
            inColumnResize = true;

            //Show draggingLine
            if (draggingLineIndicator != null)
                draggingLineIndicator.Visibility = ViewStates.Visible;

            if (columnGrip != null)
                columnGrip.Visibility = ViewStates.Gone;

            // A simulated click at the press point comes first, then CStartMove and an initial
            // CMove at the same x; later Move events continue with CMove and Up ends with
            // CEndMove.
            gridControl.OnMouseDown(new AlveTra.PseudoInteractions.MouseEventArgs(gridControl.MouseButtons, 1, pclPos.X, pclPos.Y, 0));
            gridControl.OnMouseUp(new AlveTra.PseudoInteractions.MouseEventArgs(gridControl.MouseButtons, 1, pclPos.X, pclPos.Y, 0));
            gridControl.CStartMove(pclPos.X);
            gridControl.CMove(pclPos.X, true);
        }
        else
        {
            // The popup is offered only when editing is allowed, only on the Gantt chart and task
            // sheet screens, and only for rows whose Tag is a Task.
            if (!AppActivity.CanEdit)
                return;

            if (!(screenControl is SGanttChart) && !(screenControl is STaskSheet))
                return;

            // Local variable that shadows the rowIndex field; the field is not updated here.
            var rowIndex = gridControl.GetRowAt(pclPos.Y);

            if (rowIndex < 0)
                return;
            var task = gridControl.TRows[rowIndex].Tag as Task;

            if (task == null)
                return;

            var cellPopupMenu = new CellPopupMenu(this);

            //select clicked row
            gridControl.SelectRow(gridControl.TRows[rowIndex]);

            // Saves the popup's percent value only when it differs from the task's, e.g. popup 50
            // against task 50 writes nothing, while 60 against 50 stores "60%". Every menu action
            // calls it first, so a percent change made in the popup is kept before the action
            // runs.
            Action afterDismiss = () =>
            {
                if ((decimal)cellPopupMenu.PercentValue != task.PercentComplete.Percent)
                {
                    //Percent complete field
                    task.SetField(FieldConstants.TASK_PERCENT_COMPLETE, cellPopupMenu.PercentValue + "%");
                    AppActivity.RefreshCurrentScreen();
                    AppActivity.ChangesWereMade = true;
                }
            };

            // The task's percent is truncated to an int for the popup, so 37.5 shows as 37.
            cellPopupMenu.PercentValue = (int)task.PercentComplete.Percent;
            cellPopupMenu.DismissPopupWindow = afterDismiss;
            cellPopupMenu.AddAction = () =>
            {
                afterDismiss();
                screenControl.InsertNewItem();
            };
            cellPopupMenu.EditAction = () =>
            {
                afterDismiss();
                screenControl.TaskInformation();
            };
            cellPopupMenu.DeleteAction = () =>
            {
                afterDismiss();
                screenControl.DeleteItem();
            };
            cellPopupMenu.IndentAction = () =>
            {
                afterDismiss();
                screenControl.Indent();
            };
            cellPopupMenu.OutdentAction = () =>
            {
                afterDismiss();
                screenControl.Outdent();
            };
            cellPopupMenu.NotesAction = () =>
            {
                afterDismiss();
                screenControl.TaskNotes();
            };
            // Cut places the cut result on the app's paste board, refreshes all items and marks
            // the file changed; a SelectionException leaves everything unrefreshed and unmarked.
            cellPopupMenu.CutAction = () =>
            {
                afterDismiss();

                var selectedBitMatrix = gridControl.GetSelectedCellsFromGrid();

                if (selectedBitMatrix != null)
                {
                    var clipboard = (ClipboardManager)AppActivity.GetActivity().GetSystemService(Context.ClipboardService);

                    try
                    {
                        TabletMainActivity.SetPasteBoard(global::ValdeTra.support.CopyPasteCutDelete.CutManager.CutSelection(gridControl.mFile.ActiveViewData, selectedBitMatrix));

                        TabletMainActivity.RefreshAllItems();

                        //indicate some changes
                        AppActivity.RefreshCurrentScreen();
                        AppActivity.ChangesWereMade = true;
                    }
                    catch (global::ValdeTra.support.CopyPasteCutDelete.SelectionException)
                    {
                    }
                }
            };
            // Copy only fills the paste board and does not mark changes.
            cellPopupMenu.CopyAction = () =>
            {
                afterDismiss();

                var selectedBitMatrix = gridControl.GetSelectedCellsFromGrid();

                if (selectedBitMatrix != null)
                {
                    try
                    {
                        TabletMainActivity.SetPasteBoard(global::ValdeTra.support.CopyPasteCutDelete.CopyPasteManager.ClipboardDataForSelection(gridControl.mFile.ActiveViewData, selectedBitMatrix));
                    }
                    catch (global::ValdeTra.support.CopyPasteCutDelete.SelectionException)
                    {
                    }
                }
            };
            // Paste runs only when the system clipboard has a primary clip and
            // AppActivity.ClipData is set. Item 0 always supplies the plain text. With three
            // items, item 1 is HTML and item 2 the JSON format. With two items, item 1 is taken as
            // HTML when it has HTML text, otherwise as JSON.
            cellPopupMenu.PasteAction = () =>
            {
                afterDismiss();
                var selectedBitMatrix = gridControl.GetSelectedCellsFromGrid();

                if (selectedBitMatrix != null)
                {
                    //Check windows copy for pasting
                    var clipboard = (ClipboardManager)AppActivity.GetActivity().GetSystemService(Context.ClipboardService);
                    try
                    {
                        if (clipboard.HasPrimaryClip && AppActivity.ClipData != null)
                        {
                            var clipData = new global::ValdeTra.support.CopyPasteCutDelete.ClipboardData();
                            clipData.UnicodeText = AppActivity.ClipData.GetItemAt(0).Text;
                            if (AppActivity.ClipData.ItemCount == 3)
                            {
                                clipData.HTMLFormat = AppActivity.ClipData.GetItemAt(1).HtmlText;
                                clipData.ClipboardFormatJson = AppActivity.ClipData.GetItemAt(2).Text;
                            }
                            else if (AppActivity.ClipData.ItemCount == 2)
                            {
                                if (AppActivity.ClipData.GetItemAt(1).HtmlText != null)
                                {
                                    clipData.HTMLFormat = AppActivity.ClipData.GetItemAt(1).HtmlText;
                                }
                                else
                                {
                                    clipData.ClipboardFormatJson = AppActivity.ClipData.GetItemAt(1).Text;
                                }
                            }

                            global::ValdeTra.support.CopyPasteCutDelete.CopyPasteManager.Paste(clipData, gridControl.mFile.ActiveViewData, selectedBitMatrix);

                            TabletMainActivity.RefreshAllItems();

                            //indicate some changes
                            AppActivity.RefreshCurrentScreen();
                            AppActivity.ChangesWereMade = true;
                        }
                    }
                    catch (global::ValdeTra.support.CopyPasteCutDelete.SelectionException)
                    {
                    }
                }
            };

            cellPopupMenu.Show();
        }
    }

    public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
    {
        return true;
    }

    public void OnShowPress(MotionEvent e)
    {
    }

    public bool OnSingleTapUp(MotionEvent e)
    {
        return true;
    }

    #endregion

    #region Overrides

    /// <inheritdoc />
    public override bool OnTouchEvent(MotionEvent e)
    {
        //Handle Long tap
        _gestureDetector.OnTouchEvent(e);

        // The vertical scroll bar is looked up on every event from the concrete screen type; a
        // screen matching none of the first four types is cast to SResourceSheet.
        var vScrollBar = screenControl is SGanttChart ? (screenControl as SGanttChart).vScrollBar :
                         screenControl is STaskSheet ? (screenControl as STaskSheet).vScrollBar :
                         screenControl is SResourceUsage ? (screenControl as SResourceUsage).vScrollBar :
                         screenControl is STaskUsage ? (screenControl as STaskUsage).vScrollBarTaskUsage :
                         (screenControl as SResourceSheet).vScrollBar;

        // Down records the gesture start and drives selection and clicks; Move scrolls or
        // continues a header drag; Up ends a long-press resize. Down returns true directly, while
        // Move and Up fall through to base.OnTouchEvent.
        switch (e.Action)
        {
            case MotionEventActions.Down:
                // Converts pixels to grid units, e.g. a touch at 300,80 with scale 2 becomes
                // 150,40.
                pclPos = new Point((int)(e.GetX() / scale), (int)(e.GetY() / scale));
                gridControl.MousePosition = pclPos;
                gridControl.MouseButtons = AlveTra.PseudoInteractions.MouseButtons.Left;

                // Fills the reused rectangle with the grip's hit area for the tap test below.
                columnGrip.GetHitRect(containedColumnGripRect);

                //something to edit
                int rIndex = gridControl.GetRowAt(pclPos.Y); //from rows to index
                ccIndex = GetColumnAt(pclPos.X);
                bool inTColumns = ccIndex >= 0 && ccIndex < gridControl.TColumns.Count;

                // A tap in the header row selects that column, and AfterSelectColumn moves the
                // resize grip to its right edge.
                if (inTColumns && pclPos.Y < gridControl.TColumns[0].Height)
                {
                    //Select column
                    gridControl.column = ccIndex;
                    gridControl.AfterSelectColumn(gridControl.TColumns[gridControl.column]);
                }

                // A second tap on the visible grip within 250 ms auto-fits the column to its text
                // width. The width is at least 10 and rounded up to a multiple of
                // TColumn.WidthMultiplier; with a multiplier of 5, a text width of 47 gives (9 +
                // 1) * 5 = 50.
                if (columnGrip.Visibility == ViewStates.Visible &&
                    containedColumnGripRect.Contains(((int)e.GetX()), ((int)e.GetY())))
                {
                    if ((DateTime.Now - timeFirstTap).TotalMilliseconds <= 250)
                    {
                        var w = Math.Max(10, columnForGrip.TextWidth);
                        if (w % TColumn.WidthMultiplier != 0)
                            w = (int)(((int)(w / TColumn.WidthMultiplier) + 1) * TColumn.WidthMultiplier);

                        // Columns whose FieldType is ushort.MaxValue keep their width. Moving
                        // timeFirstTap an hour back here is overwritten by the assignment after
                        // this block, so that assignment decides the next double-tap test.
                        if (columnForGrip.FieldType != ushort.MaxValue)
                        {
                            timeFirstTap = DateTime.Now.Subtract(TimeSpan.FromHours(1));

                            columnForGrip.Width = w;
                        }

                        Invalidate();
                    }
                }
                else
                {
                    try
                    {
                        // A Down more than 250 ms after the previous one is a single tap: the row
                        // is selected in the app and a click is simulated on the grid. A quicker
                        // Down with no edit control open becomes a double click.
                        if ((DateTime.Now - timeFirstTap).TotalMilliseconds > 250)
                        {
                            //Select row and column
                            SetColumnAndItemSelected(rIndex, true);

                            rowIndex = rIndex;

                            // When the tap is outside any row (index -1) but GetColumnAction
                            // reports ResizingColumn, which covers x inside the first column, the
                            // stored row index is clamped to 0.
                            if (GetColumnAction(pclPos.X) == ColumnAction.ResizingColumn && rowIndex < 0)
                                rowIndex = 0;
                            gridControl.OnMouseDown(new AlveTra.PseudoInteractions.MouseEventArgs(gridControl.MouseButtons, 1, pclPos.X, pclPos.Y, 0));
                            gridControl.OnMouseUp(new AlveTra.PseudoInteractions.MouseEventArgs(gridControl.MouseButtons, 1, pclPos.X, pclPos.Y, 0));
                        }
                        else if (EditControl == null)
                        {
                            gridControl.OnDoubleClick(new EventArgs());
                        }
                    }
                    catch
                    {
                    }
                }

                // Updated on every Down, so the 250 ms double-tap window is always measured
                // between consecutive Downs.
                timeFirstTap = DateTime.Now;

                controlPopup = false;

                //Check if edit control should be shown
                try
                {
                    // Reference comparison with the focused cell. When indexing fails, as for a
                    // header tap where rIndex is -1, the catch still sets controlPopup for that
                    // case.
                    if (inTColumns && gridControl.FocusedCell == gridControl.TRows[rIndex].Cells[ccIndex])
                        controlPopup = true;
                }
                catch
                {
                    if (rIndex == -1)
                        controlPopup = true;
                }

                //Setup vertical start for scroll behavior
                vScrollValue = vScrollBar.Value;
                // Scroll baselines for the Move branch: the scroll bar values and raw pixel
                // positions at touch-down.
                startYLocation = e.GetY();

                //Setup horizontal start for scroll behavior
                hScrollValue = gridControl.hScrollBar.Value;
                startXLocation = e.GetX();
                return true;
            case MotionEventActions.Move:
                // Scrolling is suppressed only when an edit control is open and the Down was on
                // the focused cell or the header; dragging elsewhere scrolls and hides the grip.
                if (EditControl == null || !controlPopup)
                {
                    if (columnGrip != null)
                        columnGrip.Visibility = ViewStates.Gone;

                    //V Scroll 
                    var vD = startYLocation - e.GetY();
                    // Each 25 pixels of vertical drag at scale 1 moves one scroll step, e.g.
                    // dragging up 100 pixels at scale 2 gives 100 / 25 / 2 = 2 steps. The result
                    // is clamped to 0..Maximum.
                    var newV = (float)(vScrollValue + vD / 25f / Scale);
                    if (newV < 0) newV = 0;
                    if (newV >= vScrollBar.Maximum) newV = vScrollBar.Maximum;

                    // A step is applied only once the target differs by about one; the baseline
                    // then moves to the current touch and the float target, so fractional progress
                    // is kept.
                    if (Math.Abs(vScrollBar.Value - newV) > 0.99)
                    {
                        vScrollBar.RaiseEvents = true;
                        vScrollBar.Value = (int)newV;

                        startYLocation = e.GetY();
                        vScrollValue = newV;
                    }

                    //Check if draggingColumn or draggingLine
                    if (inColumnResize)
                    {
                        //Move column resize
                        var mousePosition = new Point((int)(e.GetX() / scale), (int)(e.GetX() / scale));

                        // During a long-press resize only the x coordinate matters to CMove;
                        // vertical scrolling above still runs on the same move.
                        gridControl.MousePosition = mousePosition;
                        gridControl.MouseButtons = AlveTra.PseudoInteractions.MouseButtons.Left;

                        gridControl.CMove(mousePosition.X, true);
                    }
                    else
                    {
                        //H Scroll 
                        var hD = startXLocation - e.GetX();
                        // Horizontal scrolling needs 50 pixels per step at scale 1, e.g. 150
                        // pixels left at scale 1.5 gives 150 / 50 / 1.5 = 2 steps. The hScrollBar
                        // value is the number of columns after the first that are scrolled out.
                        var newH = (float)(hScrollValue + hD / 50f / Scale);
                        if (newH < 0) newH = 0;
                        if (newH >= gridControl.hScrollBar.Maximum) newH = gridControl.hScrollBar.Maximum;

                        if (Math.Abs(gridControl.hScrollBar.Value - newH) > 0.99)
                        {
                            gridControl.hScrollBar.RaiseEvents = true;
                            gridControl.hScrollBar.Value = (int)newH;

                            startXLocation = e.GetX();
                            hScrollValue = newH;
                        }
                    }
                }

                break;

            case MotionEventActions.Up:
                //Check if resize column and save this action
                if (inColumnResize)
                {
                    // Ends the header move started in OnLongPress and hides both the grip and the
                    // dragging line.
                    gridControl.CEndMove();

                    inColumnResize = false;
                    columnGrip.Visibility = ViewStates.Gone;
                    draggingLineIndicator.Visibility = ViewStates.Gone;
                }

                break;
        }

        return base.OnTouchEvent(e);
    }

    #endregion

    #region GridControl Helpers

    /// <summary>
    /// Classifies a grid x coordinate. Column 0 is fixed; the loop then walks visible columns
    /// starting after the hScrollBar.Value scrolled-out ones, treating 2 units around each border
    /// as a splitter. Example with column 0 width 40 and the next column width 100: x = 30 gives
    /// ResizingColumn, 39 and 41 give DraggingSplitter, 100 gives SelectingColumn or
    /// DraggingColomnOrCell when that column is selected, and 139 gives DraggingSplitter, or
    /// ResizingHiddenColumn when the following column has width 0. With fewer than two columns the
    /// result is Nothing.
    /// </summary>
    private ColumnAction GetColumnAction(int x)
    {
        var action = ColumnAction.Nothing;

        if (gridControl.TColumns.Count >= 2)
        {
            //Prepare variables
            int width;
            var pWidth = gridControl.TColumns[0].Width;

            if (x < pWidth - 2)
                action = ColumnAction.ResizingColumn;
            else if (x < pWidth)
                action = ColumnAction.DraggingSplitter;

            if (action == ColumnAction.Nothing)
            {
                for (var columnIndex = gridControl.hScrollBar.Value + 1; columnIndex < gridControl.TColumns.Count; columnIndex++)
                {
                    width = gridControl.TColumns[columnIndex].Width;

                    if (x <= pWidth + 2)
                        action = ColumnAction.DraggingSplitter;
                    else if (x < pWidth + width - 2)
                        action = gridControl.TColumns[columnIndex].Selected ? ColumnAction.DraggingColomnOrCell : ColumnAction.SelectingColumn;
                    else if (x < pWidth + width)
                    {
                        //Check if next is width 0 -> hidden
                        if (columnIndex < gridControl.TColumns.Count - 1 && gridControl.TColumns[columnIndex + 1].Width == 0)
                            action = ColumnAction.ResizingHiddenColumn;
                        else
                            action = ColumnAction.DraggingSplitter;
                    }

                    pWidth += width;

                    if (action != ColumnAction.Nothing) break;

                    // Up to 2 units beyond the last column's right edge still counts as its
                    // border.
                    if (columnIndex == gridControl.TColumns.Count - 1 && x < pWidth + 2)
                    {
                        if (gridControl.TColumns[columnIndex].Width == 0)
                            action = ColumnAction.ResizingHiddenColumn;
                        else
                            action = ColumnAction.DraggingSplitter;
                    }
                }
            }
        }

        return action;
    }

    /// <summary>
    /// Publishes the row's object as the app's selection: a Task or Resource Tag without Tag2, or
    /// the ResourceAssignment in Tag2 whenever both tags are set. Negative or out-of-range indexes
    /// select nothing. With refreshColumn, the app's column selection is set to -2.
    /// </summary>
    private void SetColumnAndItemSelected(int rIndex, bool refreshColumn)
    {
        if (rIndex > -1)
        {
            //Select row
            if (rIndex < gridControl.TRows.Count)

                //Select Task item
                if (gridControl.TRows[rIndex].Tag is Task && gridControl.TRows[rIndex].Tag2 == null)
                {
                    Task task = (Task)gridControl.TRows[rIndex].Tag;

                    // Because && binds tighter than ||, the task is selected when it is non-null
                    // and not IsNull, or otherwise whenever its RecurringTask is null.
                    if (task != null && !task.IsNull || task.RecurringTask == null)
                        AppActivity.appActivity.SelectedTaskOrResource = task;
                }

            //Select Resource item
            if (rIndex < gridControl.TRows.Count && gridControl.TRows[rIndex].Tag is Resource &&
                gridControl.TRows[rIndex].Tag2 == null)
            {
                var res = (Resource)gridControl.TRows[rIndex].Tag;
                if (res != null && !res.IsNull)
                    AppActivity.appActivity.SelectedTaskOrResource = res;
            }

            //Select assignment
            if (rIndex < gridControl.TRows.Count && gridControl.TRows[rIndex].Tag != null &&
                gridControl.TRows[rIndex].Tag2 != null)
            {
                var assignment = (ResourceAssignment)gridControl.TRows[rIndex].Tag2;
                if (assignment != null)
                    AppActivity.appActivity.SelectedTaskOrResource = assignment;
            }

            //Select column
            if (refreshColumn)
                AppActivity.appActivity.ColumnSelected = -2;
        }
    }

    /// <summary>
    ///     Return the Index in TRow or TColumn (0 WB, ..)
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    private int GetColumnAt(int x)
    {
        // Returns 0 for x inside the fixed first column; otherwise it walks the unscrolled columns
        // as GetColumnAction does. Within the last 2 units of a column it skips forward over
        // following zero-width columns, so a hidden column sitting on that border is returned.
        // Example: widths 40, 100, 0, 80 with no scroll and x = 139 give index 2. Up to 2 units
        // past the last column maps to the last one; anything else, or fewer than two columns,
        // gives -1.
        var columnIndex = -1;
        if (gridControl.TColumns.Count >= 2)
        {
            //Prepare variables
            int width;
            var pWidth = gridControl.TColumns[0].Width;

            if (x < pWidth)
                columnIndex = 0;

            if (columnIndex == -1)
            {
                for (var i = gridControl.hScrollBar.Value + 1; i < gridControl.TColumns.Count; i++)
                {
                    width = gridControl.TColumns[i].Width;

                    if (x < pWidth + width - 2)
                        columnIndex = i;
                    else if (x < pWidth + width)
                    {
                        while (i < gridControl.TColumns.Count - 1 && gridControl.TColumns[i + 1].Width == 0)
                        {
                            i++;
                        }

                        columnIndex = i;
                    }

                    pWidth += width;

                    if (columnIndex != -1) break;

                    if (i == gridControl.TColumns.Count - 1 && x < pWidth + 2)
                    {
                        columnIndex = i;
                    }
                }
            }
        }

        return columnIndex;
    }

    /// <summary>
    /// Assumes the edit control's parent is a RelativeLayout, which holds for controls added by
    /// OnShowEditControl via AddView on this view.
    /// </summary>
    public void RemoveEditControl()
    {
        if (EditControl != null)
        {
            ((RelativeLayout)EditControl.Parent).RemoveView(EditControl);
            EditControl = null;

            AfterEditControlWasRemoved?.Invoke();
        }
    }

    /// <summary>
    /// Repositions an open edit control after the grid moved or rescaled. The grid point is
    /// converted to pixels with scale, with a 1-unit top inset, 3 units less width and 2 units less
    /// height than the cell.
    /// </summary>
    public void RefreshEditControlLocation(TCell cell)
    {
        if (EditControl != null)
        {
            var point = gridControl.GetCellLocation(cell);

            EditControl.SetX(point.X * scale);
            EditControl.SetY((point.Y + 1) * scale);
            EditControl.LayoutParameters.Width = (int)((cell.Width - 3) * scale);
            EditControl.LayoutParameters.Height = (int)((cell.Height - 2) * scale);
        }
    }

    /// <summary>
    /// Wires the grid's callbacks to this view and the app's dialogs. It adds the column grip to
    /// the parent layout, so the view must be attached before Initialize calls it.
    /// </summary>
    private void SetupGridEvents()
    {
        //Emmit Invalidate
        gridControl.OnInvalidate = () =>
        {
            // Invalidation is skipped when PeerConnectionHelper.HasPeerConnection returns false
            // for this view.
            if (this != null && PeerConnectionHelper.HasPeerConnection(this))
                Invalidate();
        };

        gridControl.OnInvalidateRect = rectangle =>
        {
            var rctHeight = Height;

            // The y position is mirrored against the view height with 5 units of padding, e.g.
            // view height 500 and rectangle Y 100, height 20 give 500 - 100 - 20 - 5 = 375; the
            // last argument is 20 * 2 + 10 = 50.
            var newRect = new Android.Graphics.Rect(rectangle.X, rctHeight - rectangle.Y - rectangle.Height - 5, rectangle.Width, rectangle.Height * 2 + 10);

            lastRect ??= new CGRectClass { Rect = newRect };

            lastRect.Rect.Union(newRect);

            Invalidate(lastRect.Rect);
        };

        // The string "Notes" opens the task dialog with an extra argument that differs between
        // tablet and phone; any other or null obj opens the default dialog. The tablet activity is
        // used when it exists, otherwise the phone activity.
        gridControl.ShowTaskInfo = (task, obj) =>
        {
            if (!AppActivity.CanOpenInfoDialog()) return;

            bool showNotesOnly = false;
            if (obj != null && (obj is string))
            {
                if ((string)obj == "Notes")
                {
                    if (AppActivity.TabletActivity != null)
                        new TaskInfoDialog(AppActivity.TabletActivity, task, 5).Show(AppActivity.TabletActivity.FragmentManager, "TaskInfo Dialog");
                    else
                        new TaskInfoDialog(AppActivity.PhoneActivity, task, 1).Show(AppActivity.PhoneActivity.FragmentManager, "TaskInfo Dialog");
                    showNotesOnly = true;
                }
            }
            if (!showNotesOnly)
            {
                if (AppActivity.TabletActivity != null)
                    new TaskInfoDialog(AppActivity.TabletActivity, task).Show(AppActivity.TabletActivity.FragmentManager, "TaskInfo Dialog");
                else
                    new TaskInfoDialog(AppActivity.PhoneActivity, task).Show(AppActivity.PhoneActivity.FragmentManager, "TaskInfo Dialog");
            }
        };

        gridControl.ShowResourceInfo = res =>
        {
            if (!AppActivity.CanOpenInfoDialog()) return;

            if (AppActivity.TabletActivity != null)
                new ResourceInfoDialog(AppActivity.TabletActivity, res).Show(AppActivity.TabletActivity.FragmentManager, "ResourceInfo Dialog");
            else
                new ResourceInfoDialog(AppActivity.PhoneActivity, res).Show(AppActivity.PhoneActivity.FragmentManager, "ResourceInfo Dialog");
        };

        gridControl.ShowReccuringTaskInfo = task =>
        {
            if (!AppActivity.CanOpenInfoDialog()) return;

            var nInstanceFrag = new RecurringTaskInfoDialog(task);
            // Unlike the other dialogs, this chooses the fragment manager by Application.IsTablet
            // rather than by whether TabletActivity is set.
            var fm = Application.IsTablet ? AppActivity.TabletActivity.FragmentManager : AppActivity.PhoneActivity.FragmentManager;
            nInstanceFrag.Show(fm, "Recurring Task Information Dialog");
        };

        if (Application.IsTablet)
        {
            // Before showing an editor, small cells get a larger scale or a wider column so the
            // control fits. Example for a duration cell 20 units high at scale 1.5: 30 is below
            // 36, so the scale becomes 1.5 * 38 / 20 = 2.85, and the column widens only if the
            // cell width times 2.85 is below 210. A change is handed to the current view's
            // controller for rescaling and redrawing.
            gridControl.OnShowEditControl = (cell, key) =>
            {
                if (cell.EditControlType == TCell.InputType.None)
                    return;

                // Clears the grid's modifier-key flags so the edit does not start as a ctrl or
                // shift selection.
                gridControl.KeyControl = false;
                gridControl.KeyShift = false;

                bool isChanged = false;
                float newScale = scale;
                if (cell.EditControlType == TCell.InputType.UpDown || cell.EditControlType == TCell.InputType.WorkUpDown)
                {
                    if (cell.Height * newScale < 36)
                    {
                        newScale *= 38f / cell.Height;
                        isChanged = true;
                    }

                    if (cell.Width * newScale < 210)
                    {
                        cell.PColumn.Width = (int)(220 / newScale);
                        isChanged = true;
                    }
                }
                else if (cell.EditControlType == TCell.InputType.CompleteUpDown)
                {
                    if (cell.Height * newScale < 37)
                    {
                        newScale *= 38f / cell.Height;
                        isChanged = true;
                    }

                    if (cell.Width * newScale < 155)
                    {
                        cell.PColumn.Width = (int)(160 / newScale);
                        isChanged = true;
                    }
                }
                else if (cell.EditControlType == TCell.InputType.TextBox ||
                         cell.EditControlType == TCell.InputType.ComboBoxWithCheckBox || cell.EditControlType == TCell.InputType.ComboBoxWithText)
                {
                    if (cell.Height * newScale < 26)
                    {
                        newScale *= 27f / cell.Height;
                        isChanged = true;
                    }
                }

                if (isChanged)
                {
                    var fragment = AppActivity.CurrentViewFragment;
                    if (fragment is IPclView pclView)
                    {
                        if (pclView.Controller != null)
                        {
                            pclView.Controller.SetScale(newScale);
                            pclView.Controller.ResizeAndInvalidate();
                        }
                    }
                }

                // The cell is scrolled into view before its location is read, so the control lands
                // on its visible position.
                gridControl.EnsureVisible(cell);

                var point = gridControl.GetCellLocation(cell);
                SetupInputType(cell);

                EditControl.SetX((point.X + 1) * scale);
                EditControl.SetY((point.Y + 1) * scale);
                EditControl.LayoutParameters = new RelativeLayout.LayoutParams((int)((cell.Width - 3) * scale),
                    (int)((cell.Height - 4) * scale));

                // The control is added as a child first; ending the edit then goes through the
                // grid's HideEditControl rather than removing the view directly, and marks the
                // file changed.
                AddView(EditControl);

                ((IEditControl)EditControl).EditingEnded = () =>
                {
                    gridControl.HideEditControl();
                    AppActivity.ChangesWereMade = true;
                };

                EditControl.SetBackgroundColor(Android.Graphics.Color.White);

                // Clears the screen's row highlight while editing.
                screenControl.HightlightRow = -1;

                AfterEditControlWasShow?.Invoke();
            };
        }

        gridControl.OnHideEditControl = () =>
        {
            RemoveEditControl();
        };

        gridControl.ExistEditControl = () => EditControl != null;
        // Returns null when no edit is active; otherwise the text of the open control.
        gridControl.GetTextEditControl = () => EditControl == null ? null : ((IEditControl)EditControl).TextValue;

        // The column index addresses the active table of AppActivity.MPPFile, not the grid's own
        // file; the callback always returns false.
        gridControl.ShowColumnDefinition = (column, insertMode) =>
        {
            var table = AppActivity.MPPFile.ActiveViewData.Table;
            var cCol = (Column)(table.Columns[column]);

            if (AppActivity.TabletActivity != null)
                new InsertColumnDialog(table, cCol, insertMode, AppActivity.MPPFile, AppActivity.TabletActivity).Show(AppActivity.TabletActivity.FragmentManager, "InsertColumn Dialog");
            else
                new InsertColumnDialog(table, cCol, insertMode, AppActivity.MPPFile, AppActivity.PhoneActivity).Show(AppActivity.PhoneActivity.FragmentManager, "InsertColumn Dialog");

            return false;
        };

        //Setup ColumnGrip
        columnGrip.Visibility = ViewStates.Gone;
        ((RelativeLayout)Parent).AddView(columnGrip);

        // Selecting a column records its index minus one, so the fixed first column maps to -1.
        // The grip's left margin is set so the grip straddles the column's right border by about
        // half the header height. The grip is then sized and shown by SetupColumnGrip.
        gridControl.AfterSelectColumn = column =>
        {
            var index = gridControl.TColumns.IndexOf(column);
            AppActivity.appActivity.ColumnSelected = index - 1;

            var pWidth = gridControl.GetColumnStart(index);
            xForColumn = pWidth + column.Width;

            (columnGrip.LayoutParameters as ViewGroup.MarginLayoutParams)!.LeftMargin =
                (int)(Scale * (pWidth + column.Width - (column.Height + 3) / 2));

            columnGrip.Visibility = ViewStates.Visible;

            columnForGrip = column;

            SetupColumnGrip();

            //Hide focused cell
            SetColumnAndItemSelected(0, false);
        };

        // Removing each handler before adding it keeps a single subscription if this setup runs
        // more than once.
        columnGrip.GestureBegin -= DragColumnGripBegin;
        columnGrip.GestureBegin += DragColumnGripBegin;
        columnGrip.dragged -= DragColumnGrip;
        columnGrip.dragged += DragColumnGrip;
        columnGrip.GestureEnd -= DragColumnGripEnd;
        columnGrip.GestureEnd += DragColumnGripEnd;

        // Before select-all, the grip is hidden and forgotten, and the row from the last single
        // tap is selected again.
        gridControl.BeforeSelectAll = select =>
        {
            columnGrip.Visibility = ViewStates.Gone;
            columnForGrip = null;

            SetColumnAndItemSelected(rowIndex, true);
        };

        // Messages become a long toast and the title is dropped; yes/no prompts are always
        // answered yes without asking.
        gridControl.ShowMessageBox = (message, title) => Toast.MakeText(Context, message, ToastLength.Long).Show();
        gridControl.ShowYesNoMessageBox = (message, title) => true;
        gridControl.OnFollowLink = (link) =>
        {
            try
            {
                if (!link.StartsWith("http://") && !link.StartsWith("https://"))
                {
                    link = "http://" + link;
                }
                var uri = Android.Net.Uri.Parse(link);
                var intent = new Intent(Intent.ActionView, uri);
                Context.StartActivity(intent);
            }
            catch { }
        };
    }

    /// <summary>
    /// The new right edge is the starting edge plus the grip's pixel movement in grid units, e.g.
    /// xForColumn 240 with the grip moved 60 pixels at scale 2 resizes to 270.
    /// </summary>
    private void DragColumnGrip(object sender, int e)
    {
        gridControl.CResize((int)(xForColumn + (columnGrip.GetX() - oldX) / Scale));

        if (draggingLineIndicator != null)
        {
            draggingLineIndicator.Visibility = ViewStates.Visible;
        }
    }

    /// <summary>
    /// Starts the grid resize at the column's current right edge and remembers the grip's pixel x
    /// before its margin is set from the column start minus half the grip width.
    /// </summary>
    private void DragColumnGripBegin(object sender, int e)
    {
        gridControl.CStartResize(xForColumn);

        oldX = (int)(sender as View)!.GetX();

        var columnIndex = gridControl.TColumns.IndexOf(columnForGrip);
        var start = gridControl.GetColumnStart(columnIndex);

        columnGrip.LeftMargin = (int)(start * Scale - columnGrip.Width / 2);
    }

    /// <summary>
    /// After the resize ends, the column is reselected so the grip moves to the new right edge.
    /// </summary>
    private void DragColumnGripEnd(object sender, int e)
    {
        gridControl.CEndResize();
        gridControl.AfterSelectColumn(gridControl.TColumns[gridControl.column]);

        if (draggingLineIndicator != null)
        {
            draggingLineIndicator.Visibility = ViewStates.Gone;
        }
    }

    #endregion

    #region EditControl

    /// <summary>
    /// Picks the editor from the cell's input type; any type not listed, TextBox included, gets a
    /// plain text box. ComboBoxWithText builds a control only for Task or Resource tags.
    /// </summary>
    private void SetupInputType(TCell cell)
    {
        switch (cell.EditControlType)
        {
            case TCell.InputType.UpDown:
                EditControl = InitDurationUpAndDown(cell);
                break;
            case TCell.InputType.WorkUpDown:
                EditControl = InitWorkUpAndDown(cell);
                break;
            case TCell.InputType.CompleteUpDown:
                EditControl = InitCompleteUpAndDown(cell);
                break;
            case TCell.InputType.DatePicker:
                EditControl = InitDatePicker(cell);
                break;
            case TCell.InputType.ComboBoxWithCheckBox:
                EditControl = InitComboBoxWithCheckBox(cell);
                break;
            case TCell.InputType.ComboBoxWithText:
                if (cell.Tag is Task)
                {
                    EditControl = InitComboBoxWithTextTask(cell);
                }
                else if (cell.Tag is Resource)
                {
                    EditControl = InitComboBoxWithTextResource(cell);
                }
                break;
            default:
                EditControl = initTextBox(cell);
                break;
        }
    }

    /// <summary>
    /// The text size expression used by every editor divides 12 by the display density before
    /// SpToPx and multiplies by scale; at density 2 this is SpToPx(6) * scale.
    /// </summary>
    private CustomEditText initTextBox(TCell cell)
    {
        var textBox = new CustomEditText(AppActivity.GlobalContext)
        {
            Text = cell.Text
        };
        textBox.SetTextSize(ComplexUnitType.Px,
            Convertor.SpToPx((6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density))) * scale);
        return textBox;
    }

    #region Pickers

    /// <summary>
    /// The cell's parametersForEditor must hold a DateTime; the picker uses the file's default date
    /// pattern as its format.
    /// </summary>
    private EditableDateTimePicker InitDatePicker(TCell cell)
    {
        //get loadedDate based on cell value
        DateTime loadedDate = new MPPDate(AlveTra.Global.app.mFile, (DateTime)cell.parametersForEditor).Date;
        MPPFile localMppFile = cell.PColumn.ParentGrid.mFile;

        EditableDateTimePicker editableDateTimePicker = new EditableDateTimePicker(AppActivity.GlobalContext)
        {
            Format = localMppFile.OptionsViewDate.Patterns[localMppFile.OptionsViewDate.Default].ToString(),
            DateTime = loadedDate
        };
        editableDateTimePicker.GetEditText().SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(AppActivity.GlobalContext, 2130837510));
        editableDateTimePicker.TextSize = Convertor.SpToPx((6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density))) * scale;
        return editableDateTimePicker;
    }

    /// <summary>
    /// Handles only the calendar and task mode fields and returns null for others. For calendars,
    /// the list starts with "None" followed by the base calendars, so the selected index is the
    /// calendar's position plus one, and a task without a found calendar (-1) selects "None".
    /// </summary>
    private SingleEditList InitComboBoxWithTextTask(TCell cell)
    {
        var task = (Task)cell.Tag;
        var field = cell.PColumn.FieldType;
        switch (field)
        {
            case FieldConstants.TASK_CALENDARGUID: //Calendar
                var index = -1;
                if (task != null && task.TaskCalendar != null)
                    index = ((List<object>)AlveTra.Global.app.mFile.BaseCalendars).IndexOf(task.TaskCalendar, 0);

                var calendarObjs = new List<string>();
                calendarObjs.Add("None");

                foreach (MPXCalendar cal in AlveTra.Global.app.mFile.BaseCalendars)
                {
                    calendarObjs.Add(cal.Name);
                }

                SingleEditList SelectTaskCalendarComboBox = new SingleEditList(AppActivity.GlobalContext, index+1, calendarObjs)
                {
                    Text = cell.Text,
                    TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale
                };
                return SelectTaskCalendarComboBox;
            // The task mode value is used directly as an index into the two-entry list, so it must
            // be 0 or 1; without a task, the file's default mode is used.
            case FieldConstants.TASK_MODE: //Task mode
                var indexTaskMode = -1;
                if (task != null)
                    indexTaskMode = (int)task.TaskMode.TaskMode;
                else
                    indexTaskMode = (int)AlveTra.Global.app.mFile.DefaultSettings.DefaultTaskMode;

                var supportTypes = new List<string>();
                supportTypes.Add(AlveTra.Global.app.Lang.HPVDictionary["kTaskMode_Auto"].ToString());
                supportTypes.Add(AlveTra.Global.app.Lang.HPVDictionary["kTaskMode_Manually"].ToString());

                var selectedItem = supportTypes[indexTaskMode];
                SingleEditList SelectTaskModeComboBox = new SingleEditList(AppActivity.GlobalContext, indexTaskMode, supportTypes)
                {
                    Text = selectedItem,
                    TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale
                };
                return SelectTaskModeComboBox;
        }
        return null;
    }

    /// <summary>
    /// Handles base calendar and resource type and returns null for other fields. The calendar list
    /// has no "None" entry; when the direct lookup of the resource's calendar name fails, the loop
    /// finds the calendar whose Name equals it, e.g. a name matching the second calendar gives
    /// index 1.
    /// </summary>
    private SingleEditList InitComboBoxWithTextResource(TCell cell)
    {
        var resource = (Resource)cell.Tag;
        var field = cell.PColumn.FieldType;

        switch (field)
        {
            case FieldConstants.RESOURCE_BASE_CALENDAR: //Base calendar
                var index = -1;
                if (resource != null && !String.IsNullOrEmpty(resource.BaseCalendar))
                    index = ((List<object>)AlveTra.Global.app.mFile.BaseCalendars).IndexOf(resource.BaseCalendar, 0);

                var calendarObjs = new List<string>();

                foreach (MPXCalendar cal in AlveTra.Global.app.mFile.BaseCalendars)
                {
                    calendarObjs.Add(cal.Name);

                    if (index == -1 && resource != null && !String.IsNullOrEmpty(resource.BaseCalendar) && resource.BaseCalendar == cal.Name)
                    {
                        index = ((List<object>)AlveTra.Global.app.mFile.BaseCalendars).IndexOf(cal, 0);
                    }
                }

                SingleEditList SelectResourceCalendarComboBox = new SingleEditList(AppActivity.GlobalContext, index, calendarObjs)
                {
                    Text = cell.Text,
                    TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale
                };
                return SelectResourceCalendarComboBox;

            case FieldConstants.RESOURCE_TYPE: //Type
                // The list order is Material, Work, Cost; every non-material type, cost included,
                // selects index 1, and no resource selects -1.
                int selectedResourceTypeIndex = GetSelectedIndexForResourceType(resource);

                SingleEditList SelectResourceTypeComboBox = new SingleEditList(AppActivity.GlobalContext, selectedResourceTypeIndex, new List<string>()
                    {
                        cell.PColumn.ParentGrid.mFile.Lang.ValueForKey("kFRMResSheet_Material"),
                        cell.PColumn.ParentGrid.mFile.Lang.ValueForKey("RESOURCE_WORK"),
                        cell.PColumn.ParentGrid.mFile.Lang.ValueForKey("RESOURCE_COST")
                    });
                SelectResourceTypeComboBox.Text = cell.Text;
                SelectResourceTypeComboBox.TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale;
                return SelectResourceTypeComboBox;
        }
        return null;
    }

    private static int GetSelectedIndexForResourceType(Resource resource)
    {
        if (resource != null)
        {
            if (resource.Type.ResourceType != MPPResourceTypeEnum.MATERIAL)
                return 1;
            else
                return 0;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// The cell's Tag is cast to Task, and all resources of the grid's file are offered.
    /// </summary>
    private MultipleEditList InitComboBoxWithCheckBox(TCell cell)
    {
        var comboBox = new MultipleEditList(AppActivity.GlobalContext, (Task)cell.Tag, cell.PColumn.ParentGrid.mFile.AllResources)
        {
            Text = cell.Text,
            TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale
        };

        return comboBox;
    }

    #endregion

    #region UpAndDown

    /// <summary>
    /// Starts with the day unit names built from the file's day time-unit option. Typed text is
    /// allowed only for manual tasks. Validate reparses the grid's focused cell text: empty text
    /// leaves the control unchanged, and text that fails validation resets it to 0 with empty unit
    /// names.
    /// </summary>
    private DurationUpAndDown InitDurationUpAndDown(TCell cell)
    {
        var upAndDown = new DurationUpAndDown(AppActivity.GlobalContext)
        {
            Text = cell.Text,
            TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale
        };

        upAndDown.CurrentDurationUnit = new DurationTimeUnits(cell.PColumn.ParentGrid.mFile.Lang.ValueForKey("kDate_" + cell.PColumn.ParentGrid.mFile.Options.Edit.TimeUnits_Days + "_Day"), cell.PColumn.ParentGrid.mFile.Lang.ValueForKey("kDate_" + cell.PColumn.ParentGrid.mFile.Options.Edit.TimeUnits_Days + "_Days"));

        upAndDown.AllowText = cell.Tag != null && cell.Tag is Task && ((Task)cell.Tag).IsManual;

        upAndDown.Validate = () =>
        {
            if (gridControl.FocusedCell.Text != "")
            {
                try
                {
                    var duration = new DurationValidator(gridControl.FocusedCell.PColumn.ParentGrid.mFile).GetValidatedUserInput(gridControl.FocusedCell.Text);
                    upAndDown.Amount = duration.Time;

                    if (duration.TimeUnit.SingularTimeUnit != null && duration.TimeUnit.PluralTimeUnit != null)
                        upAndDown.CurrentDurationUnit = duration.TimeUnit;
                }
                catch
                {
                    var duration = new Duration(0, new DurationTimeUnits("", ""));
                    upAndDown.Amount = duration.Time;
                    upAndDown.CurrentDurationUnit = duration.TimeUnit;
                }
            }
        };

        return upAndDown;
    }

    /// <summary>
    /// Same as the duration editor but with hour unit names and without the manual-task text
    /// option.
    /// </summary>
    private DurationUpAndDown InitWorkUpAndDown(TCell cell)
    {
        var upAndDown = new DurationUpAndDown(AppActivity.GlobalContext)
        {
            Text = cell.Text,
            TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale
        };

        upAndDown.CurrentDurationUnit = new DurationTimeUnits(cell.PColumn.ParentGrid.mFile.Lang.ValueForKey("kDate_" + cell.PColumn.ParentGrid.mFile.Options.Edit.TimeUnits_Hours + "_Hr"), cell.PColumn.ParentGrid.mFile.Lang.ValueForKey("kDate_" + cell.PColumn.ParentGrid.mFile.Options.Edit.TimeUnits_Hours + "_Hrs"));

        upAndDown.Validate = () =>
        {
            if (gridControl.FocusedCell.Text != "")
            {
                try
                {
                    var duration = new DurationValidator(gridControl.FocusedCell.PColumn.ParentGrid.mFile).GetValidatedUserInput(gridControl.FocusedCell.Text);
                    upAndDown.Amount = duration.Time;

                    if (duration.TimeUnit.SingularTimeUnit != null && duration.TimeUnit.PluralTimeUnit != null)
                        upAndDown.CurrentDurationUnit = duration.TimeUnit;
                }
                catch
                {
                    var duration = new Duration(0, new DurationTimeUnits("", ""));
                    upAndDown.Amount = duration.Time;
                    upAndDown.CurrentDurationUnit = duration.TimeUnit;
                }
            }
        };

        return upAndDown;
    }

    /// <summary>
    /// Validate runs the focused cell text through CompleteValidator and parses the result as a
    /// float; an empty result leaves the amount as it is.
    /// </summary>
    private CompleteUpAndDown InitCompleteUpAndDown(TCell cell)
    {
        var upAndDown = new CompleteUpAndDown(AppActivity.GlobalContext)
        {
            Text = cell.Text,
            TextSize = Convertor.SpToPx(6 * (2f / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale
        };

        upAndDown.Validate = () =>
        {
            try
            {
                var text = new CompleteValidator(AlveTra.Global.app.Lang).GetValidatedUserInput(gridControl.FocusedCell.Text);
                if (text != "")
                    upAndDown.Amount = float.Parse(text);
            }
            catch (FormatException)
            {
                // Text that cannot be parsed keeps the previous amount.
            }
        };

        return upAndDown;
    }

    #endregion

    #endregion

    /// <summary>
    /// Paints the grid into the canvas before base.DispatchDraw draws the child views, so the edit
    /// control and other children appear on top. The clip is the canvas size in grid units, e.g.
    /// 1000 by 600 pixels at scale 2 gives 500 by 300. The canvas is detached afterwards so graph
    /// only holds one during a draw.
    /// </summary>
    protected override void DispatchDraw(Canvas rect)
    {
        if (graph == null)
            return;

        graph.Canvas = rect;

        var right = (int)(rect.Width / scale);
        var bottom = (int)(rect.Height / scale);

        graph.Clip = new Rectangle(0, 0, right, bottom);
        graph.VisibleClipBounds = new Rectangle(0, 0, right, bottom);
        graph.ClipBounds = new Rectangle(0, 0, right, bottom);

        gridControl.OnPaint(new PaintEventArgs(graph, new Rectangle(0, 0, right, bottom)));
        gridControl.ClientRectangle = graph.Clip;

        MultipleInvalidate = false;
        // Reassigns the shared reversible-line callback to this instance on every draw.
        SetupReversibleLine();

        base.DispatchDraw(rect);

        graph.Canvas = null;
    }

    #region Resize, Setup..

    /// <summary>
    /// Gives the grid the view's size in grid units, then requests a new layout pass.
    /// </summary>
    public void Resize()
    {
        if (graph == null)
            return;

        gridControl.Size = new Size((int)(Width / scale), (int)(Height / scale));

        RequestLayout();
    }

    /// <summary>
    /// Sizes the grip as a square whose side is the timescale height in pixels; below 40 dp its
    /// image bounds are adjusted. The grip shows only when the column index exceeds
    /// hScrollBar.Value, which hides it for column 0 and for scrolled-out columns, and xForColumn
    /// is refreshed to the column's right edge.
    /// </summary>
    private void SetupColumnGrip()
    {
        if (columnForGrip != null)
        {
            var columnIndex = gridControl.TColumns.IndexOf(columnForGrip);
            var x = gridControl.GetColumnStart(columnIndex);

            var s = (int)(Scale * AppActivity.MPPFile.ActiveViewData.Timescale.Height);

            columnGrip.LayoutParameters.Height = s;
            columnGrip.LayoutParameters.Width = s;

            columnGrip.SetScaleType(ImageView.ScaleType.Center);

            if (s < Convertor.DpToPx(40))
            {
                columnGrip.SetAdjustViewBounds(true);
            }
            else
            {
                columnGrip.SetAdjustViewBounds(false);
            }

            if (columnIndex > gridControl.hScrollBar.Value)
            {
                xForColumn = x + columnForGrip.Width;

                columnGrip.Visibility = ViewStates.Visible;
            }
            else
            {
                columnGrip.Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// Draws the grid's reversible line as the lazily created full-height indicator view in the
    /// parent layout, placed at the smaller of the two x values in pixels; the colour argument is
    /// not used.
    /// </summary>
    public void SetupReversibleLine()
    {
        ControlPaint.OnDrawReversibleLine = (p1, p2, c) =>
        {
            if (draggingLineIndicator == null)
            {
                draggingLineIndicator = new View(Context);
                draggingLineIndicator.SetBackgroundColor(Android.Graphics.Color.Black);
                draggingLineIndicator.LayoutParameters = new LayoutParams(Convertor.DpToPx(1), -1);
                ((RelativeLayout)Parent).AddView(draggingLineIndicator);
            }
            draggingLineIndicator.SetX((float)(int)(Scale * Math.Min(p1.X, p2.X)));
        };
    }

    #endregion
}
