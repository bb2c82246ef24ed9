/*
 * Tells the user that a subscription is cancelled through Google Play and opens the app's Play
 * Store page when the cancel text is tapped. OnCreateView inflates the layout, finds the views in
 * InitializeComponents and then sets their texts in SetLanguage, which needs those views already
 * assigned.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace ProjectViewer_android.Classes.Dialogs
{
    class CancelSubscriptionDialog : DialogFragment
    {
        private LinearLayout root;
        private TextView titleTv;
        private TextView statusLabel;
        private TextView cancelSubs;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            root = inflater.Inflate(Resource.Layout.CancelSubscriptionDialog, container, false) as LinearLayout;

            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));


            InitializeComponents();
            SetLanguage();
            return root;
        }

        public override void OnStart()
        {
            base.OnStart();

            if (Dialog == null)
                return;

            // On tablets the width is capped at the dialog_width dimension or the screen width,
            // whichever is smaller.
            if (AndroidHelper.Application.IsTablet)
            {
                var dm = AppActivity.GetActivity().Resources.DisplayMetrics;
                var width = Math.Min(dm.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        private void InitializeComponents()
        {
            titleTv = root.FindViewById<TextView>(Resource.Id.titleTv);
            statusLabel = root.FindViewById<TextView>(Resource.Id.statusLabel);
            cancelSubs = root.FindViewById<TextView>(Resource.Id.cancelSubs);
            // Removing the handler before adding it keeps a single subscription if
            // InitializeComponents runs again on the same view.
            cancelSubs.Click -= CancelSubs_Click;
            cancelSubs.Click += CancelSubs_Click;
        }


        private void CancelSubs_Click(object sender, EventArgs ev)
        {

            string appPackageName = AppActivity.appActivity.PackageName;

            // The market: scheme opens the Play Store app; when no activity handles it,
            // ActivityNotFoundException leads to the web page for the same package id.
            try
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appPackageName)));

            }

            catch (ActivityNotFoundException anfe)
            {

                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + appPackageName)));

            }
        }

        private void SetLanguage()
        {
            titleTv.Text = AppActivity.Internationalize("kSubscription_MAC_CancelSubscriptions");
            // Title and link text are translated, while the status message stays fixed English
            // text.
            statusLabel.Text = "You need to cancel the subscription from Google Play!";
            cancelSubs.Text = AppActivity.Internationalize("kSubscription_MAC_CancelSubscriptions");
        }
    }
}
