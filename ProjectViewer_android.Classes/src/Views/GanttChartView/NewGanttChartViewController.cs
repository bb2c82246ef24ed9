/*
 * Gantt screen that puts a task grid (NewGridControl) and a timeline (NewGanttControl) side by
 * side, split by a draggable ResizeHandle, with both driven by one SGanttChart model. Populate
 * runs Init, which rebuilds the child views, wires the task dialogs and registers a
 * ScreenGlobalLayoutListener. Fill then splits the width in half, points the global app state at
 * the open file and this chart, fills the model and initializes the grid and then the Gantt
 * control against it. DragEvent moves the split when the grip is dragged, and Depopulate disposes
 * the children, so Init must run again before further use.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;

using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Printing;

using Java.Lang;

using AndroidX.Core.Content;
using ValdeTra.Mpp;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public class NewGanttChartViewController : AbstractPVScreenViewController, INewScreen
    {
        public AlveTra.Screens.SGanttChart SGanttChart { get; set; }
        public NewGanttControl ganttControl { get; set; }
        public NewGridControl gridControl { get; set; }
        private ResizeHandle resizeGrip;

        public NewGanttChartViewController(Context context)
            : this(context, null)
        {
        }

        public NewGanttChartViewController(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public NewGanttChartViewController(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected NewGanttChartViewController(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public virtual void Populate()
        {
            Init();

            // Each Populate call adds another listener to the tree observer.
            ViewTreeObserver.AddOnGlobalLayoutListener(new ScreenGlobalLayoutListener(this, Context));
        }

        protected virtual void Init()
        {
            // Built from the zoom kept in AppActivity.zoomScale, while ScaleFactor itself starts
            // again at 1.
            MaxScale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            ScaleGestureDetector = new Android.Views.ScaleGestureDetector(Context, new ScreenScaleListener(this));
            ScaleFactor = 1;

            // Clears children from an earlier Init so that repeated Populate calls do not stack
            // controls.
            RemoveAllViews();
            viewName = AppActivity.Internationalize("kView_Gantt_Chart");
            prefersLandscapePrinting = true;

            Background = ContextCompat.GetDrawable(Context, Resource.Drawable.gridbackground);

            SetPadding(1.DpToPx(), 1.DpToPx(), 0, 0);

            SGanttChart = new AlveTra.Screens.SGanttChart();
            gridControl = new NewGridControl(Context);
            ganttControl = new NewGanttControl(Context);

            resizeGrip = new ResizeHandle(Context);

            // On tablets with a license mode below 1 that show the Gantt Chart view, the controls
            // go inside a full-size layer with an 80 dp bottom margin, which leaves a strip free
            // below them; otherwise they are added directly.
            if((int)LicenseManager.LicenseMode < 1 && AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Gantt_Chart") && !AppActivity.IsUniversal && AndroidHelper.Application.IsTablet)
            {
                RelativeLayout clickableArea = new RelativeLayout(Context);
                clickableArea.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
                ((RelativeLayout.LayoutParams)clickableArea.LayoutParameters).BottomMargin = 80.DpToPx();

                RelativeLayout gridAndHandle = new RelativeLayout(Context);
                // In both branches the grid sits in its own RelativeLayout, and the grip is added
                // last so it draws above both controls.
                gridAndHandle.AddView(gridControl);

                clickableArea.AddView(gridAndHandle);
                clickableArea.AddView(ganttControl);
                clickableArea.AddView(resizeGrip);

                AddView(clickableArea);
            }
            else
            {
                RelativeLayout gridAndHandle = new RelativeLayout(Context);
                gridAndHandle.AddView(gridControl);

                AddView(gridAndHandle);
                AddView(ganttControl);
                AddView(resizeGrip);
            }

            // Removing before adding keeps exactly one DragEvent subscription when Init runs more
            // than once.
            resizeGrip.dragged -= DragEvent;
            resizeGrip.dragged += DragEvent;
            // Makes the next two DispatchDraw calls resize the screen.
            Invalidated = 0;

            SGanttChart.ShowTaskInfo = delegate (Task task)
            {
                // Each dialog handler does nothing when AppActivity.CanOpenInfoDialog refuses.
                if (!AppActivity.CanOpenInfoDialog())
                    return;

                // The tablet activity is used whenever it is set, otherwise the phone activity;
                // this dialog opens on its Info page.
                if (AppActivity.TabletActivity != null)
                {
                    TaskInfoDialog dlg = new TaskInfoDialog(AppActivity.TabletActivity, task, (int)TaskDialogType.kTaskDialogInfo);
                    dlg.Show(AppActivity.TabletActivity.FragmentManager, "TaskInfo Dialog");
                }
                else
                {
                    TaskInfoDialog dlg = new TaskInfoDialog(AppActivity.PhoneActivity, task, (int)TaskDialogType.kTaskDialogInfo);
                    dlg.Show(AppActivity.PhoneActivity.FragmentManager, "TaskInfoDialog");
                }
            };

            SGanttChart.ShowTaskInfoNotes = delegate (Task task)
            {
                if (!AppActivity.CanOpenInfoDialog())
                    return;

                if (AppActivity.TabletActivity != null)
                {
                    TaskInfoDialog dlg = new TaskInfoDialog(AppActivity.TabletActivity, task, (int)TaskDialogType.kTaskDialogNotes);
                    dlg.Show(AppActivity.TabletActivity.FragmentManager, "TaskInfo Dialog");
                }
                else
                {
                    // The phone branch opens the Notes page as well.
                    TaskInfoDialog dlg = new TaskInfoDialog(AppActivity.PhoneActivity, task, (int)TaskDialogType.kTaskDialogNotes);
                    dlg.Show(AppActivity.PhoneActivity.FragmentManager, "TaskInfoDialog");
                }
            };

            SGanttChart.ShowRecurringTaskInfo = delegate (Task task, bool readOnly)
            {
                if (!AppActivity.CanOpenInfoDialog())
                    return;

                RecurringTaskInfoDialog dialog = new RecurringTaskInfoDialog(task);

                // Unlike the other two handlers, this one chooses the activity by device type
                // rather than by which activity is set.
                Android.App.FragmentManager fm = AndroidHelper.Application.IsTablet ? AppActivity.TabletActivity.FragmentManager : AppActivity.PhoneActivity.FragmentManager;
                dialog.Show(fm, "Recurring Task Information Dialog");
            };
        }

        /// <summary>
        /// Worked example at density 1: with Width 1000, a grip 36 wide and LeftMargin 482, the
        /// grip center is 500, so the Gantt control is 500 wide at x 500 and the grid is 482 + 18 =
        /// 500 wide, meeting at the center. Dragging the margin to 282 gives a grid of 300 and a
        /// Gantt control of 700.
        /// </summary>
        void DragEvent(object sender, int e)
        {
            int gantt_width = Width - ((resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin + resizeGrip.Width / 2);
            int grid_width = (resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin + (18.DpToPx());

            ganttControl.LayoutParameters.Width = gantt_width;
            ganttControl.LayoutParameters.Height = LayoutParams.MatchParent;
            ganttControl.SetX((resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin + resizeGrip.Width / 2);

            gridControl.LayoutParameters.Width = grid_width;
            gridControl.LayoutParameters.Height = LayoutParams.MatchParent;

            // Sizes are recalculated before invalidating, so the redraw uses the new widths.
            gridControl.Resize();
            ganttControl.Resize();

            gridControl.Invalidate();
            ganttControl.Invalidate();
        }

        public void Resize()
        {
            // Each control is resized only once its inner control exists.
            if (gridControl.gridControl != null)
                gridControl.Resize();

            if (ganttControl.ganttControl != null)
                ganttControl.Resize();
        }

        public void ResizeAndInvalidate()
        {
            Resize();
            // Neither control is invalidated until the grid's inner control exists.
            if (gridControl.gridControl == null)
                return;

            // If focused cell is contained within scrollbox, ensure it stays visible.
            if (gridControl.gridControl.FocusedCell != null)
            {
                // EnsureVisible may scroll, so the cell location is compared before and after to
                // tell whether the floating edit control must move with the cell.
                var oldLoc = gridControl.gridControl.GetCellLocation(gridControl.gridControl.FocusedCell);
                gridControl.gridControl.EnsureVisible(gridControl.gridControl.FocusedCell);
                var newLoc = gridControl.gridControl.GetCellLocation(gridControl.gridControl.FocusedCell);
                if (oldLoc != newLoc)
                    gridControl.RefreshEditControlLocation(gridControl.gridControl.FocusedCell);
            }

            gridControl.Invalidate();
            if (ganttControl.ganttControl != null)
                ganttControl.Invalidate();
        }

        public override void PopulateView()
        {
            SGanttChart.RefreshScreen(true);
        }

        public AlveTra.Screens.ScreenControl GetScreenControl()
        {
            return SGanttChart;
        }

        public void Fill()
        {

            // Any open cell editor is removed before the model is refilled.
            if (gridControl.EditControl != null)
                gridControl.RemoveEditControl();

            // Integer halving: a screen 1001 px wide gives 500 px to each side, with the grip
            // centered on the split.
            var dataWidth = Width / 2;
            var dataHeight = Height;

            // Global app state is pointed at the open file and this chart before the model is
            // filled.
            AlveTra.Global.app.mFile = AppActivity.MPPFile;
            AlveTra.Global.app.activeView = SGanttChart;
            AlveTra.Global.app.upperView = SGanttChart;

            gridControl.LayoutParameters.Width = dataWidth;
            gridControl.LayoutParameters.Height = LayoutParams.MatchParent;
            ganttControl.LayoutParameters.Width = dataWidth;
            ganttControl.LayoutParameters.Height = LayoutParams.MatchParent;
            ganttControl.SetX(dataWidth);

            // The grip is 36 x 40 dp and pinned 30 dp above the bottom; a left margin of dataWidth
            // minus 18 dp, half its width, centers it on the split, which matches the arithmetic
            // in DragEvent.
            resizeGrip.LayoutParameters = new RelativeLayout.LayoutParams(36.DpToPx(), 40.DpToPx());
            (resizeGrip.LayoutParameters as MarginLayoutParams).BottomMargin = 30.DpToPx();
            (resizeGrip.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.AlignParentBottom);

            (resizeGrip.LayoutParameters as MarginLayoutParams).LeftMargin = dataWidth - (18.DpToPx());

            // The model's own controls get the same half-width sizes as the Android views.
            SGanttChart.gridControl.Size = new AlveTra.PseudoDrawing.Size(dataWidth, dataHeight);
            SGanttChart.ganttControl.Size = new AlveTra.PseudoDrawing.Size(dataWidth, dataHeight);

            SGanttChart.View = AppActivity.MPPFile.ActiveViewData;
            SGanttChart.View.MinRowHeight = AppActivity.UniversalRowHeight;

            SGanttChart.Fill(AppActivity.MPPFile, viewName);

            // The grid is initialized first because the Gantt control takes it as an argument.
            gridControl.Initialize(SGanttChart, false);
            ganttControl.Initialize(SGanttChart, gridControl, false);

            SGanttChart.ActionsAfterActivated();

            // The invalidate hook is installed only on the first Fill of this SGanttChart, and
            // that first Fill also resizes and redraws at once.
            if (SGanttChart.OnInvalidate == null)
            {
                SGanttChart.OnInvalidate = delegate
                {
                    gridControl.Invalidate();
                    ganttControl.Invalidate();
                };
                ResizeAndInvalidate();
            }

            // Applies the current zoom to both controls before the final resize and redraw.
            SetScale(MaxScale);
            ResizeAndInvalidate();

            // Page settings are built last, from the screen type of the view assigned above.
            SGanttChart.PageSettings = new global::Velvario.Print.AdvancedPrintSettings(global::Velvario.Print.SettingType.kColSetting, SGanttChart.View.ScreenType, SGanttChart.View);
        }

        /// <summary>
        /// Both controls always share one scale value.
        /// </summary>
        public void SetScale(float scale)
        {
            gridControl.Scale = scale;
            ganttControl.Scale = scale;
        }

        public override void ResizeAndInvalidateScreen()
        {
            ResizeAndInvalidate();
        }

        public override void SetScaleScreen(float scale)
        {
            SetScale(scale);
        }

        public AlveTra.GridControl.GridControl GetGridControl()
        {
            return SGanttChart.gridControl;
        }

        private View GetPrintView()
        {
            return null;
        }

        public void WillBeHide()
        {
        }

        public void WillBeVisible()
        {
        }

        public void BeforePrint()
        {
        }

        public void AfterPrint()
        {
        }

        /// <summary>
        /// Disposes and nulls both controls, the grip and the banner; Resize, Fill and DragEvent
        /// dereference these controls, so Init must create new ones before any of them is called
        /// again.
        /// </summary>
        public void Depopulate()
        {
            if (ganttControl != null)
            {
                ganttControl.Dispose();
                ganttControl = null;
            }
            if (gridControl != null)
            {
                gridControl.Dispose();
                gridControl = null;
            }
            if (resizeGrip != null)
            {
                resizeGrip.Dispose();
                resizeGrip = null;
            }
            if (Banner != null)
            {
                Banner.Dispose();
                Banner = null;
            }
        }

    }
}
