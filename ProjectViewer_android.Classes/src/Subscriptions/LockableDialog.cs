/*
 * A base dialog fragment that shows a SubscriptionsOverlayView in place of its content when the
 * active license mode ranks below GetRequiredLicense. Subclasses supply their content through
 * CreateView, which runs only when the license is sufficient.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using ProjectViewer_android.Classes.License;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public abstract class LockableDialog : DialogFragment
    {
        public abstract LicenseManager.LicenseModes GetRequiredLicense();

        public abstract View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceStat);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Unlike the views, this check does not consult AppActivity.IsUniversal.
            if (GetRequiredLicense() > LicenseManager.LicenseMode)
            {

                // Removing the title and using a transparent background lets the overlay fill the
                // dialog window without a frame around it.
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                var overlay = new SubscriptionsOverlayView(Activity, GetRequiredLicense());
                overlay.SetOverlayBackgroundColor(Color.ParseColor("#00000000"));

                return overlay;
            }

            return CreateView(inflater, container, savedInstanceState);
        }
    }
}
