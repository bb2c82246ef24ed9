/*
 * Upgrade banner strip that builds its own content: a cached background tiled horizontally, an 80
 * dp icon at the left, a centered single-line message and a small "click here" label at the bottom
 * right. Every constructor chain ends in SetBackground, which hides the banner and builds nothing
 * when AppActivity.IsUniversal is set. Tapping the banner opens the subscriptions dialog, and
 * Dispose releases the three child views it created.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Text;
using Android.Graphics;
using Android.Graphics.Drawables;

using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.GanttChartView{
	public class BannerView : RelativeLayout{

		public BannerView (Context context) :this(context, null){
		}

		public BannerView (Context context, IAttributeSet attrs) :this(context, attrs, 0){
		}

		public BannerView (Context context, IAttributeSet attrs, int defStyle) :base(context, attrs, defStyle){
			SetBackground ();
		}

		protected BannerView (IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
			SetBackground ();
		}

		static readonly string[] banners = new string[]{ "Upgrade To Full Version", "Upgrade To Unlock More Features", "Upgrade To Access All Features", "Try Full Version Now" };

		/// <summary>
		/// Shared by all banners and loaded only once; later instances reuse the same drawables.
		/// </summary>
		static Drawable background;
		static Drawable icon;

		ImageView iconView;
		TextView messageView;
		TextView clickView;

		void SetBackground(){
            // Returning early leaves iconView, messageView and clickView null, which Dispose
            // tolerates.
            if (AppActivity.IsUniversal) {
                Visibility = ViewStates.Gone;
                return;
            }

			if (background == null) {
				var resourceID = AppActivity.appActivity.Resources.GetIdentifier ("@drawable/bannerbackground", null, AppActivity.appActivity.PackageName);
				// The cast requires the resource to load as a BitmapDrawable; repeating on X tiles
				// the pattern across whatever width the banner gets.
				background = ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context.GetDrawable (Context, resourceID);
				((BitmapDrawable)background).TileModeX = Shader.TileMode.Repeat;
			}

			Background = background;

			if (icon == null) {
				var resourceID = AppActivity.appActivity.Resources.GetIdentifier ("@drawable/pv365icon", null, AppActivity.appActivity.PackageName);
				icon = ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context.GetDrawable (Context, resourceID);
			}

            iconView = new ImageView(Context);
            iconView.LayoutParameters = new LayoutParams (80.DpToPx (), 80.DpToPx ());
            ((MarginLayoutParams)iconView.LayoutParameters).LeftMargin = 20.DpToPx ();
            iconView.Background = icon;
            AddView(iconView);

            messageView = new TextView(Context);
			messageView.Text = AppActivity.Internationalize ("kUPS_WebBanner");
			messageView.SetTextSize (ComplexUnitType.Sp, 24);
			messageView.SetTextColor (AndroidX.Core.Content.ContextCompat.GetColorStateList(Context, Resource.Color.white));
			messageView.SetSingleLine (true);
			messageView.Ellipsize = TextUtils.TruncateAt.End;
			// A left padding of 105 dp keeps the text clear of the icon, which ends at 20 + 80 =
			// 100 dp; text that is too long is ellipsized at the end.
			messageView.SetPadding (105.DpToPx (), 0, 5.DpToPx (), 0);
			messageView.LayoutParameters = new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
			((LayoutParams)messageView.LayoutParameters).AddRule (LayoutRules.CenterHorizontal);
			((LayoutParams)messageView.LayoutParameters).AddRule (LayoutRules.CenterVertical);
			AddView(messageView);

            clickView = new TextView(Context);
            clickView.Text = "click here";
            clickView.SetTextColor(Android.Graphics.Color.Blue);
            clickView.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            ((LayoutParams)clickView.LayoutParameters).AddRule(LayoutRules.AlignParentBottom);
            ((LayoutParams)clickView.LayoutParameters).AddRule(LayoutRules.AlignParentRight);
            ((MarginLayoutParams)clickView.LayoutParameters).RightMargin = 10.DpToPx();
            ((MarginLayoutParams)clickView.LayoutParameters).BottomMargin = 5.DpToPx();
            AddView(clickView);

            // The handler is attached to the banner itself rather than to clickView, so the whole
            // strip acts as the button.
            Click += delegate
            {
                var dialog = new Subscriptions.SubscriptionsBannerDialog();
                dialog.Show(AppActivity.GetActivity().FragmentManager, "Subscriptions Dialog");
            };
        }

		/// <summary>
		/// Only the child views are released here; the static background and icon stay cached for
		/// other banners.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (iconView != null) {
                iconView.Dispose ();
				iconView = null;
			}
			if (messageView != null) {
				messageView.Dispose ();
				messageView = null;
			}
			if (clickView != null) {
				clickView.Dispose ();
				clickView = null;
			}

			base.Dispose(disposing);
		}

	}
}
