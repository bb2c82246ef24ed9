/*
 * Stacks a timescale strip above a resource usage drawing view in a vertical layout, with both
 * children built from the same SResourceUsage screen model. Initialize creates the children, so it
 * must run before Scale is set or Invalidate is called, since both use those children without a
 * null check; Resize does nothing until then. Scale keeps the two children at one zoom, and Resize
 * splits this control's height between them.
 */
using Android.Content;
using AndroidX.Core.Content;
using Velvario.HPV_Solo.Screens.Resource_Usage;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.ImageViews;
using Android.Widget;
using AlveTra;
using AlveTra.PseudoDrawing;
using ProjectViewer_android.Classes.Views.TaskSheetView;

namespace ProjectViewer_android.Classes.Views.ResourceUsageView {
    public class NewResourceUsageControl : LinearLayout {
        NewResourceUsageView resourceUsageView;
        SResourceUsage screenControl;
        PanelResUsage panelResUsage;
        NewGridControl gridControl;
        TimescaleView timeScaleView;

        float scale;
        /// <summary>
        /// Setting Scale pushes the same factor into both children so the timescale columns line up
        /// with the usage drawing.
        /// </summary>
        public float Scale {
            get => scale;
            set {
                scale = value;
                resourceUsageView.Scale = scale;
                timeScaleView.Scale = scale;
            }
        }

        public NewResourceUsageControl(Context context) : base(context) { }

        /// <summary>
        /// A null screenControl returns before anything changes. Otherwise RemoveAllViews clears
        /// the old children, so calling this again replaces them rather than adding duplicates.
        /// </summary>
        public void Initialize(SResourceUsage screenControl, NewGridControl gridControl) {
            if (screenControl == null) return;
            Orientation = Orientation.Vertical;
            this.screenControl = screenControl;
            panelResUsage = screenControl.panelResUsage;
            this.gridControl = gridControl;

            this.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.small_printable_outline);

            SetPadding(Convertor.DpToPx(1), 0, 0, 0);

            var paddedWidth = Width;

            //-------------------------------------------------------------------------
            // TimescaleView
            //-------------------------------------------------------------------------

            RemoveAllViews();
            timeScaleView = new TimescaleView(Context);
            // Pixel scale is density × zoomScale × normalizedScale, so density 2 with both other
            // factors at 1 gives 2 px per unit. It is assigned to the child directly and does not
            // set this control's own Scale.
            timeScaleView.Scale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            // The strip height is the timescale height in units times that scale: 30 units at
            // scale 2 gives 60 px, while -1 makes the width match the parent.
            int timeScaleViewFixedHeight = (int) (AppActivity.MPPFile.ActiveViewData.Timescale.Height * timeScaleView.Scale);
            timeScaleView.LayoutParameters = new LinearLayout.LayoutParams(-1, timeScaleViewFixedHeight);
            timeScaleView.Initialize(screenControl.resUsage.panelHeader, null, screenControl.resUsage.mHeader, screenControl.resUsage.hScrollBar, false);
            AddView(timeScaleView);

            //-------------------------------------------------------------------------
            // NewResourceUsageView
            //-------------------------------------------------------------------------

            resourceUsageView = new NewResourceUsageView(Context);
            resourceUsageView.Scale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
            resourceUsageView.LayoutParameters = new LinearLayout.LayoutParams(-1, -1);
            resourceUsageView.Initialize(screenControl);
            AddView(resourceUsageView);
        }

        /// <summary>
        /// Heights here use this control's Scale property, which Initialize does not set.
        /// </summary>
        public void Resize() {
            if (resourceUsageView != null && timeScaleView != null) {
                // The usage view gets whatever the strip leaves, e.g. Height 500, timescale 30,
                // Scale 2 gives 500 − 60 = 440 px. This step is skipped while Height is still 0
                // before layout.
                if (Height != 0)
                    resourceUsageView.LayoutParameters = new LinearLayout.LayoutParams(-1, (int) (Height - screenControl.resUsage.mTimescale.Height * Scale));
                resourceUsageView.Resize();
                timeScaleView.LayoutParameters = new LinearLayout.LayoutParams(-1, (int) (screenControl.resUsage.mTimescale.Height * Scale));
                timeScaleView.Resize();
            }
        }

        /// <summary>
        /// Forwards the repaint to both children and then to the layout itself; Initialize must
        /// have run first.
        /// </summary>
        public override void Invalidate() {
            resourceUsageView.Invalidate();
            timeScaleView.Invalidate();
            base.Invalidate();
        }
    }
}
