/*
 * Base class for fragments that require a license level. Subclasses build their content in
 * CreateView and name the level they need in GetRequiredLicense. For any level other than Free,
 * OnCreateView wraps that content in a RelativeLayout and lays a full-size subscription overlay
 * over it. Free content is returned without a wrapper.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Subs = ProjectViewer_android.Classes.Subscriptions;

namespace ProjectViewer_android.Classes.Fragments.Phone.Dialogs
{
	public abstract class LockableFragment : Fragment
	{
		public abstract License.LicenseManager.LicenseModes GetRequiredLicense();

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if(GetRequiredLicense() != License.LicenseManager.LicenseModes.Free)
			{
				var layout = new RelativeLayout(Activity);

				// The content is added first and the overlay second, so the overlay is drawn on
				// top of it.
				layout.AddView(CreateView(inflater, layout, savedInstanceState));

				var overlay = new Subs.SubscriptionsOverlayView(Activity, GetRequiredLicense());
				overlay.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				layout.AddView(overlay);

				return layout;
			}

			return CreateView(inflater, container, savedInstanceState);
		}

		public abstract View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceStat);

		/// <summary>
		/// On the first global layout pass it unregisters itself, then sets the overlay's size to
		/// match its parent in both directions.
		/// </summary>
		class LayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
		{
			RelativeLayout layout;
			View overlay;

			public LayoutListener(RelativeLayout layout, View overlay)
			{
				this.layout = layout;
				this.overlay = overlay;
			}

			public void OnGlobalLayout()
			{
				AndroidHelper.Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(layout.ViewTreeObserver, this);
				overlay.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			}
		}
	}
}
