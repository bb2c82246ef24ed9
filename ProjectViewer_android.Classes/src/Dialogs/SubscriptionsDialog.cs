/*
 * Shows the user's current subscription in a dialog fragment and offers actions to buy, restore,
 * clear or cancel it, plus a link for more information. OnCreateView picks a tablet or phone
 * layout and window styling, then InitializeComponents finds the views, writes the status text,
 * enables or hides actions by subscription type and app flags, and wires click handlers.
 * SetLanguage runs after that and needs the views it found. Each action handler talks to the
 * shared SubscriptionsManager.Instance, usually shows a toast, and closes the dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Graphics;
using Android.Graphics.Drawables;

using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Subscriptions;
using Debug = System.Diagnostics.Debug;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;
using Uri = Android.Net.Uri;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class SubscriptionsDialog : DialogFragment
    {
        /// <summary>
        /// Inflated layout for the current device form; every later FindViewById searches it, so it
        /// must be set before InitializeComponents runs.
        /// </summary>
        private LinearLayout root;
        private TextView titleTv;
        private Button okBtn;
        private TextView statusLabel;
        private TextView statusText;
        /// <summary>
        /// Action entries are looked up as TextView; their Enabled state comes from the
        /// subscription type and app flags in InitializeComponents.
        /// </summary>
        private TextView startComplete;
        private TextView restoreComplete;
        private TextView startViewOnly;
        private TextView restoreViewOnly;
        private TextView moreInfo;
        private TextView clearCache;
        private TextView cancelSubs;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Only phones get this style; it is set in OnCreate because a DialogFragment style has
            // to be in place before its dialog is created.
            if (!Application.IsTablet)
                SetStyle(DialogFragmentStyle.Normal, 16973833);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Tablets get a floating, untitled dialog on a transparent window, while phones use a
            // separate layout with the status bar styled to match.
            if (Application.IsTablet)
            {
                root = inflater.Inflate(Resource.Layout.subscriptions_dlg, container, false) as LinearLayout;
                // Removing the title has to happen before the dialog's content is set, so it is
                // done here while the view is still being built.
                Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
            }
            else
            {
                root = inflater.Inflate(Resource.Layout.subscriptions_dlg_mobile, container, false) as LinearLayout;
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                //required parameter of Color Int (not resource id like other SetStatusBarColor methods)
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                   Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.pv_actionbar_background));
                Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialog_no_body_bottom_shadow);

            }
            // InitializeComponents must run first because SetLanguage writes to views that it
            // looks up.
            InitializeComponents();
            SetLanguage();
            
            return root;
        }

        public override void OnStart()
        {
            base.OnStart();

            // With no dialog there is no window to size.
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // Width is the smaller of the screen width and the dialogWidth dimension, so a
                // 700px screen with a 900px dimension gives 700px; height wraps the content.
                int smallerDimension = Math.Min(((Context)AppActivity.GetActivity()).Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.dialogWidth));
                Dialog.Window.SetLayout(smallerDimension, WindowManagerLayoutParams.WrapContent);
            }
        }

        private void InitializeComponents()
        {
            if (Application.IsTablet)
            {
                titleTv = root.FindViewById<TextView>(Resource.Id.titleTv);
                okBtn = root.FindViewById<Button>(Resource.Id.okBtn);
            }
            else
            {
                titleTv = root.FindViewById<TextView>(Resource.Id.detail_title);
                // The phone layout shares a header with previous and next buttons; previous is
                // hidden and next acts as OK.
                root.FindViewById<Button>(Resource.Id.detail_prev).Visibility = ViewStates.Gone;
                okBtn = root.FindViewById<Button>(Resource.Id.detail_next);
            }

            titleTv.Text = AppActivity.Internationalize("kSubscription_MAC_Subscriptions");

            // Removing before adding keeps at most one copy of each handler attached if this runs
            // again on the same views.
            okBtn.Click -= OkBtn_Click;
            okBtn.Click += OkBtn_Click;

            statusLabel = root.FindViewById<TextView>(Resource.Id.statusLbl);
            statusText = root.FindViewById<TextView>(Resource.Id.statusTv);
            startComplete = root.FindViewById<TextView>(Resource.Id.startCompleteBtn);
            restoreComplete = root.FindViewById<TextView>(Resource.Id.restoreCompleteBtn);
            startViewOnly = root.FindViewById<TextView>(Resource.Id.startViewOnlyBtn);
            restoreViewOnly = root.FindViewById<TextView>(Resource.Id.restoreViewOnlyBtn);
            moreInfo = root.FindViewById<TextView>(Resource.Id.moreInfoBtn);
            clearCache = root.FindViewById<TextView>(Resource.Id.clearCacheBtn);
            cancelSubs = root.FindViewById<TextView>(Resource.Id.cancelSubsBtn);

            var subsciption = SubscriptionsManager.Instance.CurrentSubscription;
            // Types outside these three cases leave the status text unset before the suffixes
            // below are appended.
            switch (subsciption.Type)
            {
                case Subscription.Types.Free: statusText.Text = "Free"; break;
                case Subscription.Types.AdvancedView: statusText.Text = "Advanced View-Only"; break;
                case Subscription.Types.Editor: statusText.Text = "Complete Editor"; break;
            }
            if (subsciption.Trial)
            {
                statusText.Text += " (Trial)";
            }
            statusText.Text += " Subscription";
            // DateTime.MinValue marks "no end date", so for example a trial Editor with an end
            // date reads "Complete Editor (Trial) Subscription - date time".
            if (subsciption.FinishDate != DateTime.MinValue)
            {
                statusText.Text += " - " + subsciption.FinishDate.ToShortDateString() + " " + subsciption.FinishDate.ToShortTimeString();
            }

            // Editor disables all buy and restore actions, AdvancedView disables only the
            // view-only ones, and Free disables clearing and cancelling.
            if (subsciption.Type == Subscription.Types.Editor)
            {
                startComplete.Enabled = false;
                restoreComplete.Enabled = false;
                startViewOnly.Enabled = false;
                restoreViewOnly.Enabled = false;
            }
            else if (subsciption.Type == Subscription.Types.AdvancedView)
            {
                startViewOnly.Enabled = false;
                restoreViewOnly.Enabled = false;
            }
            else if (subsciption.Type == Subscription.Types.Free)
            {
                clearCache.Enabled = false;
                cancelSubs.Enabled = false;
            }

            // This runs after the type-based rules and overrides them: a trial in this app mode
            // may still buy or restore the complete editor but cannot clear or cancel.
            if (!AppActivity.IsUniversal && AppActivity.IsProjectPlan365
                 && subsciption.Trial)
            {
                startComplete.Enabled = true;
                restoreComplete.Enabled = true;
                clearCache.Enabled = false;
                cancelSubs.Enabled = false;
            }

            startComplete.Click -= StartComplete_Click;
            startComplete.Click += StartComplete_Click;
            restoreComplete.Click -= RestoreComplete_Click;
            restoreComplete.Click += RestoreComplete_Click;

            startViewOnly.Click -= StartViewOnly_Click;
            startViewOnly.Click += StartViewOnly_Click;
            restoreViewOnly.Click -= RestoreViewOnly_Click;
            restoreViewOnly.Click += RestoreViewOnly_Click;

            moreInfo.Click -= MoreInfo_Click;
            moreInfo.Click += MoreInfo_Click;

            clearCache.Click -= ClearCache_Click;
            clearCache.Click += ClearCache_Click;

            cancelSubs.Click -= CancelSubs_Click;
            cancelSubs.Click += CancelSubs_Click;

            // In this mode the view-only actions are removed from the layout, and on tablets the
            // subsLL container is hidden as well.
            if (AppActivity.IsProjectPlan365)
            {
                startViewOnly.Visibility = ViewStates.Gone;
                restoreViewOnly.Visibility = ViewStates.Gone;

                if (Application.IsTablet)
                    root.FindViewById<LinearLayout>(Resource.Id.subsLL).Visibility = ViewStates.Gone;
            }
        }

        private void CancelSubs_Click(object sender, EventArgs e)
        {
            new CancelSubscriptionDialog().Show(FragmentManager, "Cancel Subscriptions Dialog");
            // Only tablets close this dialog; on phones it stays open beneath the cancel dialog.
            if (Application.IsTablet) Dismiss();
        }

        private void ClearCache_Click(object sender, EventArgs e)
        {
            // Resets the stored subscription to Free, with no end date and no trial, regardless of
            // what was active.
            SubscriptionsManager.Instance.SetSubscription(Subscription.Types.Free, DateTime.MinValue, false);
            Toast.MakeText(Activity, "Subscription cache cleared!", ToastLength.Long).Show();
            Dismiss();
        }

        private void MoreInfo_Click(object sender, EventArgs e)
        {
            StartActivity(new Intent(Intent.ActionView, Uri.Parse(AppActivity.MoreInformationUrl)));
        }

        private void RestoreViewOnly_Click(object sender, EventArgs e)
        {
            SubscriptionsManager.Instance.GetActiveSubscription();
            // Any type whose enum value is at or above AdvancedView counts as restored here, and
            // the check reads the type right after the refresh call returns.
            if (SubscriptionsManager.Instance.CurrentSubscriptionType >= Subscription.Types.AdvancedView)
                Toast.MakeText(Activity, "Subscription restored!", ToastLength.Long).Show();
            else Toast.MakeText(Activity, "No active subscription found!", ToastLength.Long).Show();
            Dismiss();
        }

        private void StartViewOnly_Click(object sender, EventArgs e)
        {
            // Starts the purchase through the manager and closes at once; this dialog does not
            // report the outcome.
            SubscriptionsManager.Instance.BuySubscription(Subscription.Types.AdvancedView);
            Dismiss();
        }

        private void RestoreComplete_Click(object sender, EventArgs e)
        {
            SubscriptionsManager.Instance.GetActiveSubscription();
            // Unlike the view-only restore, only an exact Editor result counts as success.
            if (SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.Editor)
                Toast.MakeText(Activity, "Subscription restored!", ToastLength.Long).Show();
            else Toast.MakeText(Activity, "No active Complete Editor subscription found!", ToastLength.Long).Show();
            Dismiss();
        }

        private void StartComplete_Click(object sender, EventArgs e)
        {
            SubscriptionsManager.Instance.BuySubscription(Subscription.Types.Editor);
            Dismiss();
        }

        private void SetLanguage()
        {
            // Status gets a trailing colon; the action labels not set here keep their layout text.
            titleTv.Text = AppActivity.Internationalize("kSubscription_MAC_Subscriptions");
            statusLabel.Text = AppActivity.Internationalize("kSubscription_MAC_Status") + ":";
            moreInfo.Text = AppActivity.Internationalize("kSubscription_MAC_MoreInfo");
            cancelSubs.Text = AppActivity.Internationalize("kSubscription_MAC_CancelSubscriptions");
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            Dismiss();
        }
    }
}
