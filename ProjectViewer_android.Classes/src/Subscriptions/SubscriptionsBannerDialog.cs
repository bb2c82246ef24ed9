/*
 * A title-less dialog with a transparent background that hosts the subscription offers. It picks
 * the universal-platform view or the standard view according to AppActivity.IsUniversal, and
 * dismisses itself through the view's close callback. On each resume and configuration change it
 * sizes its window to the view's measured width, capped at the screen width, with wrap-content
 * height.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Helpers;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class SubscriptionsBannerDialog : DialogFragment
    {
        ISubscriptionsView subscriptionsView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (AppActivity.IsUniversal)
                subscriptionsView = new Universal_Platform_Subscriptions.SubscriptionsView(Activity);
            else
                subscriptionsView = new SubscriptionsView(Activity, null);

            subscriptionsView.SetOnCloseCallback(() =>
            {
                Dismiss();
            });

            return subscriptionsView.GetView();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);

            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            return dialog;
        }

        public override void OnResume()
        {
            base.OnResume();

            AdjustDialogWindow();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            AdjustDialogWindow();
        }

        private void AdjustDialogWindow()
        {
            // On phones, both descriptions are hidden before measuring, so the measured width
            // reflects the narrower content.
            if (!AndroidHelper.Application.IsTablet)
            {
                subscriptionsView.SetAdvancedViewDescriptionVisibility(ViewStates.Gone);
                subscriptionsView.SetCompleteEditorDescriptionVisibility(ViewStates.Gone);
            }

            var windowParams = new WindowManagerLayoutParams();
            // Copying the current attributes first keeps every window setting except the width and
            // height overwritten below.
            windowParams.CopyFrom(Dialog.Window.Attributes);

            // AtMost with the screen width lets the view choose a width no larger than the
            // display. The height spec of 0 is an unspecified measure, so the height is not
            // constrained.
            var measureWithSpec = View.MeasureSpec.MakeMeasureSpec(Resources.DisplayMetrics.WidthPixels, MeasureSpecMode.AtMost);

            subscriptionsView.GetView().Measure(measureWithSpec, 0);
            windowParams.Width = subscriptionsView.GetView().MeasuredWidth;
            windowParams.Height = ViewGroup.LayoutParams.WrapContent;

            Dialog.Window.Attributes = windowParams;
        }

        public static void Show()
        {
            // Uses the current activity's FragmentManager with a fixed tag.
            new SubscriptionsBannerDialog().Show(AppActivity.GetActivity().FragmentManager, "subscriptions banner dialog");
        }
    }
}
