/*
 * Base for dialog fragments whose content needs a minimum license. Subclasses supply the license
 * through GetRequiredLicense and the real content through CreateView. OnCreateView calls
 * CreateView only when the current license mode is high enough; otherwise it returns a
 * SubscriptionsOverlayView for the required license in a borderless, transparent dialog window.
 * Unlike the lockable views, it compares license modes only and does not consult the universal
 * flag.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Recyclerview;
using ProjectViewer_android.Classes.Settings.UniversalPlatformSettings;
using ProjectViewer_android.Classes.Subscriptions;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public abstract class LockableDialog : DialogFragment
    {
        /// <summary>
        /// Read on every OnCreateView, so a change in the current license mode takes effect the
        /// next time the view is created.
        /// </summary>
        public abstract LicenseManager.LicenseModes GetRequiredLicense();

        /// <summary>
        /// Builds the unlocked content; it is never called while the dialog is locked.
        /// </summary>
        public abstract View CreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceStat);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            if (GetRequiredLicense() > LicenseManager.LicenseMode)
            {
                // Title removal and the transparent window apply only to the locked path;
                // CreateView content keeps the default dialog window.
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

                SubscriptionsOverlayView subOverlay = new SubscriptionsOverlayView(Activity, GetRequiredLicense());
                // The overlay's own background is made transparent, so the dialog shows only the
                // overlay's content.
                subOverlay.SetOverlayBackgroundColor(Android.Graphics.Color.ParseColor("#00000000"));

                return subOverlay;
            }
            return CreateView(inflater, container, savedInstanceState);
        }
    }
}
