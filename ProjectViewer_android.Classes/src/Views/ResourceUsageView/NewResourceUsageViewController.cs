/*
 * Builds the resource usage screen from one SResourceUsage model, a NewGridControl grid on the
 * left, a NewResourceUsageControl chart on the right and a ResizeHandle grip between them.
 * Populate runs Init, which creates these objects, so it has to come before Fill. Fill points the
 * global app state at the model, splits the width evenly, fills the model and then initializes the
 * grid and chart from it. Dragging the grip runs DragEvent, which moves the split and resizes and
 * redraws both children. Depopulate disposes the children.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Velvario.HPV_Solo.Screens;
using Velvario.HPV_Solo.Screens.Resource_Usage;
using ValdeTra.Mpp;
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
using ProjectViewer_android.Classes.Views.TaskSheetView;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Dialogs;
using Size = AlveTra.PseudoDrawing.Size;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Views.ResourceUsageView {
    /// <summary>
    /// Resource usage screen: grid on the left, chart on the right, with a draggable grip between
    /// them setting the split.
    /// </summary>
    public class NewResourceUsageViewController : AbstractPVScreenViewController, INewScreen {
        /// <summary>
        /// The grip's left margin is the only record of where the split sits; Fill sets it and
        /// DragEvent reads it.
        /// </summary>
        ResizeHandle resizeGrip;

        public SResourceUsage ScreenControl { get; private set; }
        public NewGridControl GridControl { get; private set; }
        public NewResourceUsageControl ResourceUsageControl { get; private set; }

        public NewResourceUsageViewController(Context context) : base(context) { /* Do Nothing */ }

        /// <summary>
        /// Printing needs no preparation on this screen, so both print hooks are empty.
        /// </summary>
        public void AfterPrint() { }

        public void BeforePrint() { }

        public void Populate() {
            // Init has to run first because Fill and the resize methods use the grid, chart and
            // grip it creates.
            Init();

            this.ViewTreeObserver.AddOnGlobalLayoutListener(new ScreenGlobalLayoutListener(this, Context));
        }

        /// <summary>
        /// Disposal can repeat harmlessly because every field is nulled after it is released.
        /// </summary>
        public void Depopulate() {
            if (ResourceUsageControl != null) {
                ResourceUsageControl.Dispose();
                ResourceUsageControl = null;
            }
            if (GridControl != null) {
                GridControl.Dispose();
                GridControl = null;
            }
            if (resizeGrip != null) {
                resizeGrip.Dispose();
                resizeGrip = null;
            }
        }

        void Init() {
            // For example, a density of 2 with zoomScale 1.25 and normalizedScale 1 gives 2.5.
            // Fill applies this value as the starting zoom.
            MaxScale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            ScaleGestureDetector = new ScaleGestureDetector(Context, new ScreenScaleListener(this));
            ScaleFactor = 1f;
            // Children from an earlier Init are removed before the new grid, chart and grip are
            // added.
            RemoveAllViews();

            viewName = AppActivity.Internationalize("kView_Resource_Usage");
            prefersLandscapePrinting = true;
            
            this.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.frame_border);

            SetPadding(Convertor.DpToPx(1), Convertor.DpToPx(1), 0, 0);

            ScreenControl = new SResourceUsage();
            GridControl = new NewGridControl(Context);
            ResourceUsageControl = new NewResourceUsageControl(Context);
            resizeGrip = new ResizeHandle(Context);

            // The ad margin is applied only below the trial license, in non-universal builds, when
            // the active view is the Gantt chart.
            if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer && AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Gantt_Chart") && !AppActivity.IsUniversal) {
                // In the ad layout all three children share one RelativeLayout whose 80dp bottom
                // margin keeps the banner off the content, and the grid sits in a RelativeLayout
                // of its own inside it.
                var finalAdRelativeLayout = new RelativeLayout(Context);
                finalAdRelativeLayout.LayoutParameters = new RelativeLayout.LayoutParams(-1, -1);
                ((RelativeLayout.LayoutParams)finalAdRelativeLayout.LayoutParameters).BottomMargin = Convertor.DpToPx(80);
                var insideAdRelativeLayout = new RelativeLayout(Context);
                insideAdRelativeLayout.AddView(GridControl);
                finalAdRelativeLayout.AddView(insideAdRelativeLayout);
                finalAdRelativeLayout.AddView(ResourceUsageControl);
                finalAdRelativeLayout.AddView(resizeGrip);
                this.AddView(finalAdRelativeLayout);
            } else {
                // Without the ad, only the grid is wrapped, and the chart and grip are added
                // straight to this controller.
                var nonAdRelativeLayout = new RelativeLayout(Context);
                nonAdRelativeLayout.AddView(GridControl);
                this.AddView(nonAdRelativeLayout);
                this.AddView(ResourceUsageControl);
                this.AddView(resizeGrip);
            }

            // Removing first keeps a repeated Init from attaching the drag handler twice.
            resizeGrip.dragged -= DragEvent;
            resizeGrip.dragged += DragEvent;

            Invalidated = 0;
        }

        /// <summary>
        /// The grip's left margin marks the split: the chart starts at the grip's centre and fills
        /// the rest, the grid runs up to margin plus 18dp, half the 36dp grip width.
        /// </summary>
        void DragEvent(object sender, int e) {
            // Worked case at density 2: Width 1000, LeftMargin 482 and a grip 72 px wide give a
            // chart 482 px wide placed at x 518, and a grid 518 px wide, so the grid ends where
            // the chart starts.
            var width = this.Width - ((resizeGrip.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin + resizeGrip.Width / 2);
            var rightWidth = (resizeGrip.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin + Convertor.DpToPx(18);

            ResourceUsageControl.LayoutParameters.Width = width;
            ResourceUsageControl.LayoutParameters.Height = -1;

            ResourceUsageControl.SetX((resizeGrip.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin + resizeGrip.Width / 2);

            GridControl.LayoutParameters.Width = rightWidth;
            GridControl.LayoutParameters.Height = -1;

            // Sizes are pushed to the models before the redraw, so the children paint with the new
            // split.
            GridControl.Resize();
            ResourceUsageControl.Resize();

            GridControl.Invalidate();
            ResourceUsageControl.Invalidate();
        }

        public void Fill() {
            // An in-place editor left over from the previous fill is removed before rebuilding.
            if (GridControl.EditControl != null) GridControl.RemoveEditControl();

            // The first fill splits the screen evenly between grid and chart.
            var width  = this.Width / 2;
            var height = this.Height;

            // The global app state is pointed at this screen's model before the model is filled.
            Global.app.mFile = AppActivity.MPPFile;
            Global.app.activeView = ScreenControl;
            Global.app.upperView = ScreenControl;

            // With Width 1000, grid and chart are each 500 px wide, and SetX places the chart at x
            // 500, right after the grid.
            GridControl.LayoutParameters.Width = width;
            GridControl.LayoutParameters.Height = -1;
            ResourceUsageControl.LayoutParameters.Width = width;
            ResourceUsageControl.LayoutParameters.Height = -1;
            ResourceUsageControl.SetX(width);

            // The grip is 36 by 40 dp, sits 30dp above the bottom, and its left margin of width
            // minus 18dp centres it on the split. At density 2 and width 500 that margin is 464,
            // so the grip spans 464 to 536.
            resizeGrip.LayoutParameters = new RelativeLayout.LayoutParams(Convertor.DpToPx(36), Convertor.DpToPx(40));
            (resizeGrip.LayoutParameters as RelativeLayout.LayoutParams).BottomMargin = Convertor.DpToPx(30);
            (resizeGrip.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.AlignParentBottom);
            (resizeGrip.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin = width - Convertor.DpToPx(18);
            
            // These pixel sizes only hold until the chart's Resize sets panelResUsage again in
            // unscaled units.
            ScreenControl.mppTree.Size = new Size(width, height);
            ScreenControl.panelResUsage.Size = new Size(width, height);
            
            // The view data and minimum row height are set on the model before Fill reads them.
            ScreenControl.View = AppActivity.MPPFile.ActiveViewData;
            ScreenControl.View.MinRowHeight = AppActivity.UniversalRowHeight;
            ScreenControl.Fill(AppActivity.MPPFile, viewName);

            // The children are initialized only after the model holds data, because the chart
            // control builds its timescale and chart from the model's header, scroll bar and
            // panel.
            GridControl.Initialize(ScreenControl, false);
            ResourceUsageControl.Initialize(ScreenControl, GridControl);

            ScreenControl.ActionsAfterActivated();

            // Delegates are wired only on the first Fill so later fills do not chain duplicate
            // handlers.
            if (ScreenControl.OnInvalidate == null) {
                ScreenControl.OnInvalidate = () => {
                    GridControl.Invalidate();
                    ResourceUsageControl.Invalidate();
                };

                // Both info callbacks open their dialog on the activity that
                // AppActivity.GetActivity returns.
                ScreenControl.mppTree.ShowResourceInfo = (res) => {
                    new ResourceInfoDialog(AppActivity.GetActivity(), res, 1).Show(AppActivity.GetActivity().FragmentManager, "resource info dialog");
                };

                ScreenControl.mppTree.ShowAssignmentInfo = (res) => {
                    new AssignmentInfoDialog(res, AppActivity.MPPFile, AppActivity.GetActivity()).Show(AppActivity.GetActivity().FragmentManager, "assignment info dialog");
                };

                // On the first Fill this runs once here, before the zoom is set, and again after
                // SetScale below.
                ResizeAndInvalidate();
            }

            // Zoom resets to MaxScale on each Fill, overwriting any pinch zoom.
            SetScale(MaxScale);
            ResizeAndInvalidate();

            // Print settings are rebuilt from the current view on each Fill.
            ScreenControl.PageSettings = new AdvancedPrintSettings(SettingType.Background, ScreenControl.View.ScreenType, ScreenControl.View);
        }

        /// <summary>
        /// Returns the screen's tree grid, not the NewGridControl wrapper.
        /// </summary>
        public GridControl GetGridControl() {
            return ScreenControl.mppTree;
        }

        public ScreenControl GetScreenControl() {
            return ScreenControl;
        }

        public override void PopulateView() {
            ScreenControl.RefreshScreen(true);
        }

        public void Resize() {
            // The null checks let Resize run after Depopulate has cleared the children.
            GridControl?.Resize();
            ResourceUsageControl?.Resize();
        }

        public void ResizeAndInvalidate() {
            Resize();
            // The inner grid exists only after Initialize, so before the first Fill only the
            // resize takes place.
            if (GridControl.gridControl == null) return;
            if (GridControl.gridControl.FocusedCell != null) {
                // EnsureVisible may scroll. If the focused cell's location changed, the floating
                // editor is moved so it stays over the cell.
                var lastFocusedPoint = GridControl.gridControl.GetCellLocation(GridControl.gridControl.FocusedCell);
                GridControl.gridControl.EnsureVisible(GridControl.gridControl.FocusedCell);
                var focusedPoint = GridControl.gridControl.GetCellLocation(GridControl.gridControl.FocusedCell);
                if (lastFocusedPoint != focusedPoint) {
                    GridControl.RefreshEditControlLocation(GridControl.gridControl.FocusedCell);
                }
            }

            GridControl.Invalidate();
            // The chart is redrawn after the grid, so both reflect the same scroll position.
            ResourceUsageControl?.Invalidate();
        }

        public override void ResizeAndInvalidateScreen() {
            ResizeAndInvalidate();
        }

        /// <summary>
        /// Grid and chart are zoomed together so their rows line up.
        /// </summary>
        public void SetScale(float newScale) {
            GridControl.Scale = newScale;
            ResourceUsageControl.Scale = newScale;
        }

        public override void SetScaleScreen(float scale) {
            // The shared zoom plumbing reaches both children through SetScale.
            SetScale(scale);
        }

        public void WillBeHide() {

        }

        public void WillBeVisible() {

        }
    }
}
