/*
 * Full-screen dialog listing actions as LockableButtons beneath a toolbar that has a Back button
 * and a title. Each row's lock level is the larger of the item's and the dialog's required
 * license, and tapping a row calls the item's onClick with this dialog. When constructed as
 * locked, a subscriptions overlay for the dialog's license is added over the list container after
 * its first layout pass.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.License;

namespace ProjectViewer_android.Classes.Fragments.Phone.Dialogs
{
	public class PopoverDialog : DialogFragment
	{
        public delegate bool IsEnabled(Item item);

        public delegate void OnClick(DialogFragment dialog, Item item);

        /// <summary>
        /// One row: identifier, display name, icon, callbacks and the license mode it needs.
        /// </summary>
        public struct Item
        {
            public string id;
            public string name;
            public Drawable icon;
            public IsEnabled isEnabled;
            public OnClick onClick;
            public LicenseManager.LicenseModes requiredLicense;
        }

        public string Title { get; private set; }
        public LicenseManager.LicenseModes RequiredLicense { get; private set; }

        private LinearLayout root;
        private Item[] items;
        private Context context;
        private bool locked;

        /// <summary>
        /// requiredLicense acts as a floor for every row; locked adds the overlay for that level.
        /// </summary>
        public PopoverDialog(Context context, string title, Item[] items, LicenseManager.LicenseModes requiredLicense = LicenseManager.LicenseModes.Free, bool locked = false)
        {
            Title = title;
            this.items = items;
            this.locked = locked;
            this.RequiredLicense = requiredLicense;
        }
		
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
		}

        private static int DpToPx(int dp)
        {
            var density = AppActivity.appActivity.Resources.DisplayMetrics.Density;
            // Adding 0.5 before truncating rounds to the nearest pixel: 3 dp at density 1.5 gives
            // 4.5 + 0.5, so 5.
            return (int)(dp * density + 0.5f);
        }
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
		    Dialog.RequestWindowFeature((int) WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
            Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            if ((int) Android.OS.Build.VERSION.SdkInt >= (int) Android.OS.BuildVersionCodes.Lollipop)
                Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(Activity, Resource.Color.navigation_mobile));
		    // This replaces the transparent drawable set above, so the window ends up white.
		    Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.White));
            root = inflater.Inflate(Resource.Layout.dlg_popover, null, false) as LinearLayout;
            var backBtn = root.FindViewById<Button>(Resource.Id.toolbar_left);
            backBtn.Text = "Back";
            // Detaching first keeps at most one BackBtn_Click subscription on the button.
            backBtn.Click -= BackBtn_Click;
            backBtn.Click += BackBtn_Click;
            root.FindViewById<Button>(Resource.Id.toolbar_right).Visibility = ViewStates.Gone;
		    var titleTv = root.FindViewById<TextView>(Resource.Id.toolbar_title);
		    titleTv.Text = Title;
		    var listView = root.FindViewById<LinearLayout>(Resource.Id.list);
		    foreach (Item item in items)
            {
                // The larger numeric mode wins, e.g. a Free item inside a dialog that needs a
                // higher mode is locked at the dialog's level.
                var requiredLicense = (LicenseManager.LicenseModes) Math.Max((int) item.requiredLicense,
                                                                             (int) this.RequiredLicense);
                var view= new LockableButton(AppActivity.PhoneActivity, item.name, item.icon, requiredLicense, Resource.Layout.cell_popover_item);
                // The foreach variable is fresh per iteration and Item is a struct, so each
                // button's handler gets its own copy of its item.
                view.Click += (a, b) => item.onClick(this, item);
		        listView.AddView(view);
            }
		    if (locked)
		    {
                var listViewContainer = root.FindViewById<RelativeLayout>(Resource.Id.fragment_container);
                // The overlay is added only after layout, when the container has its size.
                listViewContainer.ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(listViewContainer,
                                    new SubscriptionsOverlayView(this.Activity, RequiredLicense)));
            }
		    return root;
		}

	    void BackBtn_Click(object sender, EventArgs e)
	    {
	        this.Dismiss();
	    }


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
                // Removing the listener first makes it run once; otherwise every later layout
                // pass, including the one AddView triggers, would add the overlay again.
                AndroidHelper.Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(layout.ViewTreeObserver, this);
                layout.AddView(overlay);
			}
		}
	}
}
