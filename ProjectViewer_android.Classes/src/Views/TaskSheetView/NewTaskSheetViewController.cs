/*
 * Hosts the task sheet screen: it builds a STaskSheet model and a NewGridControl inside a
 * RelativeLayout, then binds the model to the active project file view. The expected order is
 * Populate, which runs Init, then Fill, which needs the grid that Init creates, then Depopulate,
 * which disposes that grid. Resize, ResizeAndInvalidate and SetScale act on the grid and are also
 * reached through the base class overrides. TaskSheetViewWrapper finds this controller in a layout
 * by id, forwards Populate and Depopulate to it, and builds the print view from the same
 * STaskSheet.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Velvario.HPV_Solo.Screens;
using AlveTra;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.ImageViews;
using ProjectViewer_android.Classes.Views.PVViews;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Dialogs;
using Size = AlveTra.PseudoDrawing.Size;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Views.TaskSheetView {
    public class NewTaskSheetViewController : AbstractPVScreenViewController, INewScreen {
        public global::Velvario.HPV_Solo.Screens.Task_Sheet.STaskSheet STaskSheet { get; set; }
        public NewGridControl gridControl { get; set; }

        public NewTaskSheetViewController(Context context) : this(context, null) {}

        public NewTaskSheetViewController(Context context, IAttributeSet attrs) : this(context, attrs, 0) {}

        public NewTaskSheetViewController(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}

        protected NewTaskSheetViewController(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) {}
    
        /// <summary>
        /// Init rebuilds the model, the grid and the callbacks on each call. A new layout listener
        /// is also added on every Populate.
        /// </summary>
        public virtual void Populate() {
            Init();

            this.ViewTreeObserver.AddOnGlobalLayoutListener(new ScreenGlobalLayoutListener(this, Context));
        }

        protected virtual void Init() {
            // Uses the same density × zoomScale × normalizedScale product as the other views; Fill
            // later applies it through SetScale.
            MaxScale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            ScaleGestureDetector = new ScaleGestureDetector(Context, new ScreenScaleListener(this));
            ScaleFactor = 1f;

            RemoveAllViews();

            viewName = AppActivity.Internationalize("kView_Task_Sheet");
            prefersLandscapePrinting = true;
            
            this.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.frame_border);

            SetPadding(Convertor.DpToPx(1), Convertor.DpToPx(1), 0, 0);

            STaskSheet = new global::Velvario.HPV_Solo.Screens.Task_Sheet.STaskSheet();
            gridControl	= new NewGridControl(Context);

            var relative = new RelativeLayout(Context);
            // Only below the AdvancedViewer license, on a tablet that is not universal, does the
            // wrapper fill the parent with an 80 dp bottom margin. Otherwise no layout parameters
            // are set on it here.
            if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer && !AppActivity.IsUniversal && Application.IsTablet) {
                relative.LayoutParameters = new RelativeLayout.LayoutParams(-1, -1);
                ((RelativeLayout.LayoutParams)relative.LayoutParameters).BottomMargin = Convertor.DpToPx(80);
            }
            relative.AddView(gridControl);

            this.AddView(relative);

            Invalidated = 0;

            // Each info callback returns early when CanOpenInfoDialog is false. It then shows the
            // dialog on the tablet activity if one exists, and on the phone activity otherwise.
            STaskSheet.ShowTaskInfo = (task) => {
                if (!AppActivity.CanOpenInfoDialog()) return;

                if (AppActivity.TabletActivity != null) {
                    new TaskInfoDialog(AppActivity.TabletActivity, task, 1).Show(AppActivity.TabletActivity.FragmentManager, "TaskInfo Dialog");
                } else {
                    new TaskInfoDialog(AppActivity.PhoneActivity, task, 1).Show(AppActivity.PhoneActivity.FragmentManager, "TaskInfo Dialog");
                }
            };

            STaskSheet.ShowTaskInfoNotes = (task) => {
                if (!AppActivity.CanOpenInfoDialog()) return;

                if (AppActivity.TabletActivity != null) {
                    new TaskInfoDialog(AppActivity.TabletActivity, task, 5).Show(AppActivity.TabletActivity.FragmentManager, "TaskInfo Dialog");
                } else {
                    new TaskInfoDialog(AppActivity.PhoneActivity, task, 1).Show(AppActivity.PhoneActivity.FragmentManager, "TaskInfo Dialog");
                }
            };

            STaskSheet.ShowRecurringTaskInfo = (task, readOnly) => {
                if (!AppActivity.CanOpenInfoDialog()) return;
            };
        }

        /// <summary>
        /// Does nothing until the wrapped grid's inner gridControl exists.
        /// </summary>
        public void Resize() { 
            if (gridControl.gridControl != null) gridControl.Resize();
        }

        /// <summary>
        /// After resizing, a focused cell is scrolled into view, and its location is compared
        /// before and after. The edit control is moved only when the cell actually shifted.
        /// </summary>
        public void ResizeAndInvalidate() {
            Resize();
            if (gridControl.gridControl == null) return;
            if (gridControl.gridControl.FocusedCell != null) {
                var lastFocusedPoint = gridControl.gridControl.GetCellLocation(gridControl.gridControl.FocusedCell);
                gridControl.gridControl.EnsureVisible(gridControl.gridControl.FocusedCell);
                var focusedPoint = gridControl.gridControl.GetCellLocation(gridControl.gridControl.FocusedCell);
                if (lastFocusedPoint != focusedPoint) {
                    gridControl.RefreshEditControlLocation(gridControl.gridControl.FocusedCell);
                }
            }
            gridControl.Invalidate();
        }

        public override void PopulateView() {
            STaskSheet.RefreshScreen(true);
        }

        public ScreenControl GetScreenControl() {
            return STaskSheet;
        }

        /// <summary>
        /// Any open edit control is removed first, since the grid is re-initialized below. The
        /// model and file are then published on Global.app as both the active and the upper view.
        /// </summary>
        public void Fill() {
            if (gridControl.EditControl != null) gridControl.RemoveEditControl();

            var width  = this.Width;
            var height = this.Height;

            Global.app.mFile = AppActivity.MPPFile;
            Global.app.activeView = STaskSheet;
            Global.app.upperView = STaskSheet;
            
            // The Android grid takes this view's width and matches its parent's height, while the
            // model grid is sized in raw pixels, e.g. 1200 × 800.
            gridControl.LayoutParameters.Width  = width;
            gridControl.LayoutParameters.Height = -1;
            STaskSheet.gridControl.Size = new Size(width, height);

            STaskSheet.View = AppActivity.MPPFile.ActiveViewData;
            STaskSheet.View.MinRowHeight = AppActivity.UniversalRowHeight;
            STaskSheet.View.PrintAllSheetColumns = true;
            // Fill runs before gridControl.Initialize, so the grid sees the filled rows and
            // columns.
            STaskSheet.Fill(AppActivity.MPPFile, viewName);

            gridControl.Initialize(STaskSheet);

            STaskSheet.ActionsAfterActivated();

            // The repaint hook is attached only on the first Fill, which also gets an extra
            // ResizeAndInvalidate. Every Fill then resets the scale to MaxScale and resizes again.
            if (STaskSheet.OnInvalidate == null) {
                STaskSheet.OnInvalidate = () => {
                    gridControl.Invalidate();
                };

                this.ResizeAndInvalidate();
            }

            SetScale(MaxScale);
            ResizeAndInvalidate();

            // Page settings are built after Fill, from the view just bound, with its screen type.
            STaskSheet.PageSettings = new AdvancedPrintSettings(SettingType.Background, STaskSheet.View.ScreenType, STaskSheet.View);
        }

        /// <summary>
        /// Only the grid is scaled; the controller's own layout is left unchanged.
        /// </summary>
        public void SetScale(float scale) {
            gridControl.Scale = scale;
        }

        public override void ResizeAndInvalidateScreen() {
            ResizeAndInvalidate();
        }

        public override void SetScaleScreen(float scale) {
            SetScale(scale);
        }

        // INewScreen
        public GridControl GetGridControl() {
            return STaskSheet.gridControl;
        }

        public View GetPrintView() {
            return null;
        }

        public void WillBeHide() {

        }

        public void WillBeVisible() {
            
        }

        public void BeforePrint() { }

        public void AfterPrint() { }

        /// <summary>
        /// After this, Resize and Fill would dereference a null grid until Populate runs Init
        /// again.
        /// </summary>
        public void Depopulate() {
            if (gridControl != null) {
                gridControl.Dispose();
                gridControl = null;
            }
            if (Banner != null) {
                Banner.Dispose();
                Banner = null;
            }
        }
    }

    /// <summary>
    /// Controller is looked up by id inside the given view group, and Populate, Depopulate and
    /// GetPrintView all dereference it.
    /// </summary>
    class TaskSheetViewWrapper : PVView, IPrintableView {
        public NewTaskSheetViewController Controller { get; private set; }

        public TaskSheetViewWrapper(ViewGroup viewGroup) {
            this.viewGroup = viewGroup;
            Controller = viewGroup.FindViewById<NewTaskSheetViewController>(Resource.Id.taskSheetViewController);
        }

        public override void Depopulate() { Controller.Depopulate(); }
        public override void Populate() { Controller.Populate(); }

        /// <summary>
        /// Builds a print view from the controller's model, passing STaskSheet as both arguments.
        /// </summary>
        public PrintView GetPrintView() {
            return new PrintPclView(Controller.STaskSheet, Controller.STaskSheet);
        }
    }
}
