/*
 * Shows a task usage screen as a split layout with a grid on the left and a usage chart on the
 * right, divided by a draggable grip. The wrapper creates the controller. Populate builds the
 * child views and adds a global layout listener. Fill sizes both halves, fills the STaskUsage
 * model from the active project file, initializes the grid and then the chart, and wires repaint
 * and info-dialog callbacks. The chart control stacks a timescale strip above a drawing view that
 * share one scale; the drawing view renders the model in unscaled units and turns drags into
 * scroll-bar values. Depopulate disposes the child views.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Velvario.HPV_Solo.Screens.Task_Usage;
using AlveTra;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.ImageViews;
using ProjectViewer_android.Classes.Views.PVViews;
using ProjectViewer_android.Interfaces;
using Rectangle = AlveTra.Rectangle;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Views.TaskUsageView
{
    /// <summary>
    /// Vertical stack of the timescale strip above the usage drawing view. Initialize must run
    /// before Scale is set or Invalidate is called, because both use the child views, which stay
    /// null until then.
    /// </summary>
    public class NewTaskUsageControl : LinearLayout
    {
        private NewTaskUsageView taskUsageView;
        private STaskUsage screenControl;
        private PanelTaskUsage panelTaskUsage;
        private NewGridControl gridControl;
        private TimescaleView timeScaleView;

        /// <summary>
        /// Pixels per model unit, shared by both child views so the timescale and the chart line
        /// up.
        /// </summary>
        private float scale;

        public float Scale
        {
            get => scale;
            set
            {
                scale = value;
                taskUsageView.Scale = scale;
                timeScaleView.Scale = scale;
            }
        }

        public NewTaskUsageControl(Context context) : base(context) { }

        /// <summary>
        /// With a null screenControl this returns before any child is built, which leaves the
        /// control empty.
        /// </summary>
        public void Initialize(STaskUsage screenControl, NewGridControl gridControl)
        {
            if (screenControl == null) return;

            Orientation = Orientation.Vertical;

            this.screenControl = screenControl;
            panelTaskUsage = screenControl.panelTaskUsage;
            this.gridControl = gridControl;

            Background = ContextCompat.GetDrawable(Context, Resource.Drawable.taskusage_gantt_border);
            // Leaves a 1 dp left inset inside the border background.
            SetPadding(Convertor.DpToPx(1), 0, 0, 0);

            var width = Width;

            timeScaleView = new TimescaleView(Context);
            // Initial scale is density × zoomScale × normalizedScale. For example, density 2, zoom
            // 1 and normalized 1.5 give 3.
            timeScaleView.Scale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            // Strip height in pixels is the model's timescale height times the scale. For example,
            // 40 units at scale 3 gives 120 px.
            var height = (int)(AppActivity.MPPFile.ActiveViewData.Timescale.Height * timeScaleView.Scale);
            timeScaleView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, height);
            // Hands the timescale the model's header panels and horizontal scroll bar, so it draws
            // from the same model state as the chart.
            timeScaleView.Initialize(screenControl.taskUsage.panelHeader, null, screenControl.taskUsage.mHeader, screenControl.taskUsage.hScrollBar, false);
            AddView(timeScaleView);

            taskUsageView = new NewTaskUsageView(Context);
            taskUsageView.Scale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            taskUsageView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            taskUsageView.Initialize(screenControl);
            AddView(taskUsageView);
        }
        /// <summary>
        /// The timescale keeps the model height times Scale and the chart gets the rest. For
        /// example, Height 600 with a 40-unit timescale at scale 3 gives a 120 px strip and a 480
        /// px chart. While Height is still 0 (not yet laid out), the chart's height is left
        /// unchanged so it never gets a negative height.
        /// </summary>
        public void Resize()
        {
            if (taskUsageView != null && timeScaleView != null)
            {
                if (Height != 0)
                    taskUsageView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, (int)(Height - screenControl.taskUsage.mTimescale.Height * Scale));
                taskUsageView.Resize();

                timeScaleView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, (int)(screenControl.taskUsage.mTimescale.Height * Scale));
                timeScaleView.Resize();
            }
            
        }

        /// <summary>
        /// Repaints both children before the container itself.
        /// </summary>
        public override void Invalidate()
        {
            taskUsageView.Invalidate();
            timeScaleView.Invalidate();

            base.Invalidate();
        }
    }

    /// <summary>
    /// Draws the usage model through AndroidGraphics. The model works in unscaled units and
    /// graphics.scale converts them to pixels.
    /// </summary>
    public class NewTaskUsageView : View
    {
        private float scale = 1;
        /// <summary>
        /// Created once in the constructor. It receives a canvas only for the length of each OnDraw
        /// call.
        /// </summary>
        private AndroidGraphics graphics;
        public float Scale
        {
            get => scale;
            set
            {
                scale = value;
                if (graphics != null)
                {
                    graphics.scale = scale;
                }
            }
        }
        public STaskUsage ScreenControl { get; private set; }
        /// <summary>
        /// Touch anchor and scroll values captured on Down. They move forward each time a scroll
        /// step is applied.
        /// </summary>
        private float startXLocation, startYLocation, hScrollValue, vScrollValue;
        public NewTaskUsageView(Context context) : base(context)
        {
            graphics = new AndroidGraphics();
            graphics.scale = Scale;
        }
        /// <summary>
        /// Registers the panel's OnInvalidate, so a repaint requested by the model reaches this
        /// view. The assignment replaces any earlier callback.
        /// </summary>
        public void Initialize(STaskUsage screenControl)
        {
            if (screenControl == null) return;
            ScreenControl = screenControl;
            Resize();

            ScreenControl.panelTaskUsage.OnInvalidate = new Action(() => { this.Invalidate(); });
        }
        /// <summary>
        /// The canvas is only valid during this call, so it is attached here and cleared once the
        /// model has drawn.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (graphics == null)
                return;
            graphics.Canvas = canvas;
            // Pixel size is converted to model units. For example, 900 px wide at scale 3 gives
            // 300.
            int width = (int)(Width / Scale);
            int height = (int)(Height / Scale);
            graphics.Clip = new Rectangle(0, 0, width, height);
            graphics.VisibleClipBounds = new Rectangle(0, 0, width, height);
            graphics.ClipBounds = new Rectangle(0, 0, width, height);
            ScreenControl.panelTaskUsage.Size = new AlveTra.PseudoDrawing.Size(width, height);
            ScreenControl.panelHeader.Size = new AlveTra.PseudoDrawing.Size(width, -1);

            // The model sizes above must be set first, because the model lays itself out from them
            // while drawing.
            ScreenControl.taskUsage.Draw((AlveTra.PseudoDrawing.Graphics)graphics);

            graphics.Canvas = null;
        }

        /// <summary>
        /// Down records the starting point and scroll values. Move turns the drag distance into new
        /// scroll positions clamped to each bar's range.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var control = e.Action;
            switch (control)
            {
                case MotionEventActions.Down:
                    vScrollValue = ScreenControl.vScrollBarTaskUsage.Value;
                    startYLocation = e.GetY();

                    hScrollValue = ScreenControl.taskUsage.hScrollBar.Value;
                    startXLocation = e.GetX();

                    // Returning true on Down is what makes Android deliver the Move events that
                    // follow.
                    return true;
                case MotionEventActions.Move:
                    var deltaY = startYLocation - e.GetY();
                    // Dragging up (positive delta) scrolls down. For example, 150 px at scale 3
                    // gives 150 / 25 / 3 = 2 units, clamped to 0..Maximum.
                    var newY = vScrollValue + deltaY / 25 / Scale;
                    if (newY < 0)
                    {
                        newY = 0;
                    }
                    if (newY >= ScreenControl.vScrollBarTaskUsage.Maximum)
                    {
                        newY = ScreenControl.vScrollBarTaskUsage.Maximum;
                    }

                    var deltaX = startXLocation - e.GetX();
                    // Horizontal drags use a divisor of 20. For example, 120 px at scale 2 gives 3
                    // units, clamped to Minimum..Maximum.
                    var newX = hScrollValue + deltaX / 20 / Scale;
                    if (newX < ScreenControl.taskUsage.hScrollBar.Minimum)
                    {
                        newX = ScreenControl.taskUsage.hScrollBar.Minimum;
                    }
                    if (newX >= ScreenControl.taskUsage.hScrollBar.Maximum)
                    {
                        newX = ScreenControl.taskUsage.hScrollBar.Maximum;
                    }
                    // Values are written as ints, so a step is applied only once the change
                    // reaches about one unit. The anchor then resets to the current point while
                    // vScrollValue keeps the fractional part, so slow drags are not lost.
                    if (Math.Abs(ScreenControl.vScrollBarTaskUsage.Value - newY) > 0.99)
                    {
                        ScreenControl.vScrollBarTaskUsage.RaiseEvents = true;
                        ScreenControl.vScrollBarTaskUsage.Value = (int)newY;
                        startYLocation = e.GetY();
                        vScrollValue = newY;
                    }
                    if (Math.Abs(ScreenControl.hScrollBarTaskUsage.Value - newX) >= 1)
                    {
                        ScreenControl.hScrollBarTaskUsage.RaiseEvents = true;
                        ScreenControl.hScrollBarTaskUsage.Value = (int)newX;
                        startXLocation = e.GetX();
                        hScrollValue = newX;
                    }
                    break;
            }
            // Move events and any other actions fall through to the base handler.
            return base.OnTouchEvent(e);
        }
        /// <summary>
        /// Uses ScreenControl, so it only runs once Initialize has set it.
        /// </summary>
        public void Resize()
        {
            // Keeps the usage panel's model size in unscaled units, matching the drawing area in OnDraw.
            ScreenControl.panelTaskUsage.Size = new AlveTra.PseudoDrawing.Size((int)(Width / Scale), (int)(Height/Scale));
        }
    }

    /// <summary>
    /// Screen controller that builds the grid, chart and grip, fills the model and links scaling,
    /// resizing and repaints across them.
    /// </summary>
    public class NewTaskUsageViewController : AbstractPVScreenViewController, INewScreen
    {
        private ResizeHandle resizeGrip;
        public STaskUsage ScreenControl { get; private set; }
        public NewGridControl GridControl { get; private set; }
        public NewTaskUsageControl TaskUsageControl { get; private set; }

        public NewTaskUsageViewController(Context context) : base(context) { }

        public void AfterPrint()
        {
        }

        public void BeforePrint()
        {
        }

        /// <summary>
        /// Init rebuilds the views before the layout listener is added.
        /// </summary>
        public void Populate()
        {
            Init();
            this.ViewTreeObserver.AddOnGlobalLayoutListener(new ScreenGlobalLayoutListener(this, this.Context));
        }

        /// <summary>
        /// Each child is disposed and nulled, so calling this again does nothing more.
        /// </summary>
        public void Depopulate()
        {
            if (TaskUsageControl != null)
            {
                TaskUsageControl.Dispose();
                TaskUsageControl = null;
            }
            if (GridControl != null)
            {
                GridControl.Dispose();
                GridControl = null;
            }
            if (resizeGrip != null)
            {
                resizeGrip.Dispose();
                resizeGrip = null;
            }

        }

        /// <summary>
        /// Clears old children first, so a repeated Populate does not stack duplicate views.
        /// </summary>
        private void Init()
        {
            // Same density × zoom × normalized product used for the children's initial scale.
            MaxScale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            ScaleGestureDetector = new ScaleGestureDetector(Context, new ScreenScaleListener(this));
            ScaleFactor = 1.0f;
            RemoveAllViews();

            viewName = AppActivity.Internationalize("kView_Resource_Usage");
            prefersLandscapePrinting = true;
            Background = ContextCompat.GetDrawable(Context, Resource.Drawable.border_bottomright);
            SetPadding(Convertor.DpToPx(1), Convertor.DpToPx(1), 0, 0);
            ScreenControl = new STaskUsage();
            GridControl = new NewGridControl(Context);
            TaskUsageControl = new NewTaskUsageControl(Context);
            resizeGrip = new ResizeHandle(Context);

            // Applies when the license mode is below 1, the active view is named Gantt chart and
            // the app is not universal. In that case the children are wrapped in a RelativeLayout
            // with an 80 dp bottom margin. Otherwise they are added directly.
            if ((int)LicenseManager.LicenseMode < 1 && AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Gantt_Chart") && !AppActivity.IsUniversal)
            {
                RelativeLayout rl = new RelativeLayout(Context);
                rl.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
                (rl.LayoutParameters as MarginLayoutParams).BottomMargin = Convertor.DpToPx(80);

                RelativeLayout rel = new RelativeLayout(Context);
                rel.AddView(GridControl);

                rl.AddView(rel);
                rl.AddView(TaskUsageControl);
                rl.AddView(resizeGrip);

                this.AddView(rl);
            }
            else
            {
                RelativeLayout rel = new RelativeLayout(Context);
                rel.AddView(GridControl);
                this.AddView(rel);

                this.AddView(TaskUsageControl);
                this.AddView(resizeGrip);
            }


            // Removing the handler before adding it keeps exactly one subscription.
            resizeGrip.dragged -= DragEvent;
            resizeGrip.dragged += DragEvent;

            Invalidated = 0;
        }

        /// <summary>
        /// The grip's LeftMargin sets the split point. The grid spans up to the grip's centre
        /// (margin + 18 dp, half of the 36 dp grip) and the chart starts there. For example, Width
        /// 1000, margin 482 and a 36 px grip give a 500 px grid, with the chart at x 500 and 500 px
        /// wide.
        /// </summary>
        private void DragEvent(object sender, int e)
        {
            var w1 = Width - (resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin - resizeGrip.Width / 2;
            var w2 = (resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin + Convertor.DpToPx(18);

            TaskUsageControl.LayoutParameters.Width = w1;
            TaskUsageControl.LayoutParameters.Height = LayoutParams.MatchParent;
            TaskUsageControl.SetX((resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin + resizeGrip.Width / 2);

            GridControl.LayoutParameters.Width = w2;
            GridControl.LayoutParameters.Height = LayoutParams.MatchParent;

            // Both halves are resized before they are invalidated, so each repaint uses the new
            // widths.
            GridControl.Resize();
            TaskUsageControl.Resize();

            GridControl.Invalidate();
            TaskUsageControl.Invalidate();
        }

        /// <summary>
        /// Splits the screen in half, places the grip on the split line, fills the model from the
        /// active view, initializes the grid and then the chart, wires the callbacks and applies
        /// the scale.
        /// </summary>
        public void Fill()
        {
            if (GridControl.EditControl != null)
            {
                GridControl.RemoveEditControl();
            }

            var w = this.Width / 2;
            var h = this.Height;

            // Points the shared Global.app state at this file and screen.
            Global.app.mFile = AppActivity.MPPFile;
            Global.app.activeView = ScreenControl;
            Global.app.upperView = ScreenControl;

            GridControl.LayoutParameters.Width = w;
            GridControl.LayoutParameters.Height = LayoutParams.MatchParent;

            TaskUsageControl.LayoutParameters.Width = w;
            TaskUsageControl.LayoutParameters.Height = LayoutParams.MatchParent;
            TaskUsageControl.SetX(w);

            // The grip is 36×40 dp, bottom-aligned 30 dp up. A left margin of w − 18 dp centres it
            // on the split, e.g. w 500 gives 482 at density 1.
            resizeGrip.LayoutParameters = new RelativeLayout.LayoutParams(Convertor.DpToPx(36), Convertor.DpToPx(40));
            (resizeGrip.LayoutParameters as MarginLayoutParams).BottomMargin = Convertor.DpToPx(30);
            (resizeGrip.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.AlignBottom);
            (resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin = w - Convertor.DpToPx(18);

            ScreenControl.mppTree.Size = new AlveTra.PseudoDrawing.Size(w, h);
            ScreenControl.panelTaskUsage.Size = new AlveTra.PseudoDrawing.Size(w, h);

            ScreenControl.View = AppActivity.MPPFile.ActiveViewData;
            ScreenControl.View.MinRowHeight = AppActivity.UniversalRowHeight;
            ScreenControl.Fill(AppActivity.MPPFile, viewName);

            // Runs after ScreenControl.Fill, so both children read the filled model.
            GridControl.Initialize(ScreenControl, false);


            TaskUsageControl.Initialize(ScreenControl, GridControl);

            ScreenControl.ActionsAfterActivated();


            // Callbacks are registered only on the first Fill. Later calls keep the existing ones.
            if (ScreenControl.OnInvalidate == null)
            {
                // Model-triggered repaints refresh both halves together.
                ScreenControl.OnInvalidate = new Action(() =>
                {
                    GridControl.Invalidate();
                    TaskUsageControl.Invalidate();
                });

                ScreenControl.mppTree.ShowTaskInfo = (task, obj) =>
                {
                    if (!AppActivity.CanOpenInfoDialog())
                        return;

                    Android.App.Activity context = AppActivity.GetActivity();
                    ProjectViewer_android.Classes.Dialogs.TaskInfoDialog dialog;
                    // A "Notes" request opens the Notes tab only when TabletActivity is set.
                    // Otherwise it opens the Assignments tab, as every other request does.
                    if ((string)obj == "Notes")
                    {
                        if (AppActivity.TabletActivity != null)
                            dialog = new Classes.Dialogs.TaskInfoDialog(context, task, (int)Global.taskInfoTypes.Notes, false);
                        else
                            dialog = new Classes.Dialogs.TaskInfoDialog(context, task, (int)Global.taskInfoTypes.Assignments, false);
                    }
                    else
                    {
                        dialog = new Classes.Dialogs.TaskInfoDialog(context, task, (int)Global.taskInfoTypes.Assignments, false);
                    }
                    dialog.Show(AppActivity.GetActivity().FragmentManager, "assignment info dialog");
                };

                ScreenControl.mppTree.ShowAssignmentInfo = (assignment) =>
                {
                    if (!AppActivity.CanOpenInfoDialog())
                        return;

                    new ProjectViewer_android.Classes.Dialogs.AssignmentInfoDialog(assignment, AppActivity.MPPFile, AppActivity.GetActivity()).Show(AppActivity.GetActivity().FragmentManager, "assignment info dialog");
                };

                ResizeAndInvalidate();
            }

            // Runs after the chart is initialized, since its Scale setter needs the child views.
            SetScale(MaxScale);
            ResizeAndInvalidate();

            ScreenControl.PageSettings = new AdvancedPrintSettings(SettingType.Default, ScreenControl.View.ScreenType, ScreenControl.View);
        }

        public AlveTra.GridControl.GridControl GetGridControl()
        {
            return ScreenControl.mppTree;
        }

        public AlveTra.Screens.ScreenControl GetScreenControl()
        {
            return ScreenControl;
        }

        public override void PopulateView()
        {
            ScreenControl.RefreshScreen(true);
        }

        public void Resize()
        {
            GridControl?.Resize();
            TaskUsageControl?.Resize();
        }
        /// <summary>
        /// After resizing, scrolls the focused cell into view and moves the edit control only if
        /// that scroll changed the cell's location. Returns before invalidating when the grid's
        /// inner control is null.
        /// </summary>
        public void ResizeAndInvalidate()
        {
            Resize();
            if (GridControl.gridControl == null) return;
            if (GridControl.gridControl.FocusedCell != null)
            {
                var prevPoint = GridControl.gridControl.GetCellLocation(GridControl.gridControl.FocusedCell);
                GridControl.gridControl.EnsureVisible(GridControl.gridControl.FocusedCell);
                var newPoint = GridControl.gridControl.GetCellLocation(GridControl.gridControl.FocusedCell);
                if (prevPoint != newPoint)
                    GridControl.RefreshEditControlLocation(GridControl.gridControl.FocusedCell);
            }

            GridControl.Invalidate();
            TaskUsageControl?.Invalidate();
        }

        public override void ResizeAndInvalidateScreen()
        {
            ResizeAndInvalidate();
        }

        /// <summary>
        /// Needs Fill to have run first, because the chart's Scale setter uses its child views.
        /// </summary>
        public void SetScale(float newScale)
        {
            GridControl.Scale = newScale;
            TaskUsageControl.Scale = newScale;
        }

        public override void SetScaleScreen(float scale)
        {
            SetScale(scale);
        }

        //TaskUsage only screen related methods
        public void WillBeHide()
        {
        }

        public void WillBeVisible()
        {
        }
    }

    /// <summary>
    /// Places the controller in a full-size RelativeLayout and builds print views from its screen
    /// model.
    /// </summary>
    public class NewTaskUsageViewWrapper : PVView, IPrintableView
    {
        public readonly NewTaskUsageViewController Controller;

        public NewTaskUsageViewWrapper(Context context)
        {
            viewGroup = new RelativeLayout(context);
            viewGroup.LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);

            Controller = new NewTaskUsageViewController(context);

            viewGroup.AddView(Controller, new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent));
        }

        public override void Populate()
        {
            Controller.Populate();
        }

        public override void Depopulate()
        {
            Controller.Depopulate();
        }

        public PrintView GetPrintView()
        {
            return new PrintPclView(Controller.ScreenControl, Controller.ScreenControl);
        }
    }
}
