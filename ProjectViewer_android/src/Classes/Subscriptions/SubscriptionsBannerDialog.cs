/*
 * Shows the subscription options in a dialog fragment, picking the universal platform view or the
 * default view when the content is created. The view's close callback dismisses the dialog.
 * OnCreateDialog removes the title and makes the window background transparent. On resume and on
 * configuration changes, AdjustDialogWindow measures the content against the screen width and
 * sizes the window to fit it. On non-tablet devices the tier descriptions are hidden before that
 * measurement, so the width reflects the shorter content.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class SubscriptionsBannerDialog : DialogFragment
    {
        /// <summary>
        /// Set in OnCreateView; AdjustDialogWindow relies on it, which holds because OnResume runs
        /// after the view is created.
        /// </summary>
        private ISubscriptionsView subscriptionsView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            if (AppActivity.IsUniversal)
            {
                subscriptionsView = new Universal_Platform_Subscriptions.SubscriptionsView(Activity);
            }
            else
            {
                subscriptionsView = new SubscriptionsView(Activity, null);
            }
            subscriptionsView.SetOnCloseCallback(new Action(() => { Dismiss(); }));
            
            return subscriptionsView.GetView();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // DialogFragment creates the dialog before OnCreateView, so the title feature is
            // requested before any content is set, as Android requires.
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            
            dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            return dialog;
        }

        public override void OnResume()
        {
            base.OnResume();

            AdjustDialogWindow();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            AdjustDialogWindow();
        }

        private void AdjustDialogWindow()
        {
            if (!AndroidHelper.Application.IsTablet)
            {
                subscriptionsView.SetAdvancedViewDescriptionVisibility(ViewStates.Gone);
                subscriptionsView.SetCompleteEditorDescriptionVisibility(ViewStates.Gone);
            }
            
            WindowManagerLayoutParams lp = new WindowManagerLayoutParams();
            // Copying the current attributes keeps the other window settings and changes only
            // width and height.
            lp.CopyFrom(Dialog.Window.Attributes);
            // AtMost caps the width at the screen: content wanting 700 px on a 1080 px screen gets
            // 700, and wider content gets at most 1080.
            var widthSpec = View.MeasureSpec.MakeMeasureSpec(Resources.DisplayMetrics.WidthPixels, MeasureSpecMode.AtMost);
            // A height spec of 0 is unspecified, so only the width is constrained; the height is
            // left to wrap content below.
            subscriptionsView.GetView().Measure(widthSpec, 0);
            lp.Width = subscriptionsView.GetView().MeasuredWidth;
            lp.Height = ViewGroup.LayoutParams.WrapContent;
            Dialog.Window.Attributes = lp;
        }

        public static void Show()
        {
            // Uses the current activity's platform FragmentManager; each call adds a new dialog
            // instance.
            new SubscriptionsBannerDialog().Show(AppActivity.GetActivity().FragmentManager, "subscriptions banner dialog");
        }
    }
}
