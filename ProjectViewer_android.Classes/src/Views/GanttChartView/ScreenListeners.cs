/*
 * Two listeners drive the resource and Gantt screens. ScreenGlobalLayoutListener waits for the
 * first layout pass so the screen has real sizes, then fills it, adds a bottom banner under some
 * license and device conditions, and removes itself so it runs once. ScreenScaleListener turns
 * pinch gestures into a zoom factor clamped to 0.5–2. It stores that factor in the app-wide zoom
 * and pushes the derived scale to the screen.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public class ScreenGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        INewScreen screen;
        Context context;
        public ScreenGlobalLayoutListener(INewScreen screen, Context context)
        {
            this.screen = screen;
            this.context = context;
        }
        /// <summary>
        /// Fill reads Width and Height, which Android sets only after layout, so filling is
        /// deferred to this callback.
        /// </summary>
        public void OnGlobalLayout()
        {
			screen.Fill();

			// The banner is only added below the AdvancedViewer license mode, and only for the
			// listed view kinds on non-universal tablet builds.
			if (ProjectViewer_android.Classes.License.LicenseManager.LicenseMode < ProjectViewer_android.Classes.License.LicenseManager.LicenseModes.AdvancedViewer)
			{
				if (AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Gantt_Chart") ||
				    AppActivity.MPPFile.ActiveViewData.ScreenType == ScreenTypes.ResourceUsage ||
				    AppActivity.MPPFile.ActiveViewData.ScreenType == ScreenTypes.ResourceSheet)
				{
					if (!AppActivity.IsUniversal && AndroidHelper.Application.IsTablet )
					{
						// This cast requires the screen to be an AbstractPVScreenViewController;
						// any other INewScreen throws InvalidCastException here.
						var controller = (AbstractPVScreenViewController)screen;
						controller.Banner = new BannerView(context);
						// The 80 dp banner height matches the 80 dp bottom margin that
						// NewResourceSheetViewController.Init reserves under the same license and
						// tablet test.
						var bannerLayout = new RelativeLayout.LayoutParams(controller.Width, Convertor.DpToPx(80));
						controller.Banner.LayoutParameters = bannerLayout;
						bannerLayout.AddRule(LayoutRules.AlignParentBottom);
						// After AddView, child 0 is the first view added to the controller, so the
						// banner is placed below that content.
						controller.AddView(controller.Banner);
						((RelativeLayout.LayoutParams) controller.Banner.LayoutParameters).AddRule(
							LayoutRules.Below, controller.GetChildAt(0).Id);
					}
				}
			}
             
            // Unregistering keeps this to one run; otherwise every later layout pass, including
            // the one caused by adding the banner, would refill the screen and add another banner.
            Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(((ViewGroup)screen).ViewTreeObserver, this);
        }
    }

    public class ScreenScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        AbstractPVScreenViewController view;
        public ScreenScaleListener(AbstractPVScreenViewController view)
        {
            this.view = view;
        }
        public override bool OnScaleBegin(ScaleGestureDetector detector)
        {
            return base.OnScaleBegin(detector);
        }
        public override void OnScaleEnd(ScaleGestureDetector detector)
        {
            base.OnScaleEnd(detector);
        }
        /// <summary>
        /// Returning true marks each event handled, so detector.ScaleFactor is the change since the
        /// previous event and is multiplied in. Example: 1.8 × 1.25 = 2.25, clamped to 2.
        /// </summary>
        public override bool OnScale(ScaleGestureDetector detector)
        {
            view.ScaleFactor *= detector.ScaleFactor;
            if (view.ScaleFactor > 2) view.ScaleFactor = 2;
            if (view.ScaleFactor < 0.5f) view.ScaleFactor = 0.5f;
            // Init of a newly built screen reads this shared value to compute its starting
            // MaxScale.
            AppActivity.zoomScale = view.ScaleFactor;
            // This is the same formula as NewResourceSheetViewController.Init. Example: density 2,
            // factor 1.5 and normalizedScale 1 give a MaxScale of 3.
            view.MaxScale = AppActivity.appActivity.Resources.DisplayMetrics.Density * view.ScaleFactor * AppActivity.normalizedScale;
            ((INewScreen)view).SetScale(view.MaxScale);
            ((INewScreen)view).ResizeAndInvalidate();
            
            return true;
        }
    }
}
