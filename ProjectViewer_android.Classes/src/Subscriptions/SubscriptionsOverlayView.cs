/*
 * Shows a full-size, clickable overlay that hosts one subscriptions view, centered within it.
 * Universal builds get the Universal_Platform_Subscriptions view, and other builds get a view
 * constructed with a null second argument. The overlay hides the description sections on phones
 * and hides the AdvancedView offer when that subscription is already current. After the first
 * layout pass, a one-shot layout listener also hides the descriptions if the overlay is shorter
 * than the view's content. Closing the hosted view is reported through the Closed event.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using static ProjectViewer_android.Classes.License.LicenseManager;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class SubscriptionsOverlayView : RelativeLayout
    {
        public readonly LicenseModes RequiredLicense;
        public ISubscriptionsView SubscriptionsView { get; private set; }
        SubscriptionsManager subscriptions = SubscriptionsManager.Instance;

        public SubscriptionsOverlayView(Context context, LicenseModes requiredLicense) : base(context)
        {
            RequiredLicense = requiredLicense;

            Initialize();
        }

        public event EventHandler Closed;

        void Initialize()
        {
            // A clickable view consumes the touches it receives, so taps on the overlay do not
            // fall through to views underneath it.
            Clickable = true;

            if (AppActivity.IsUniversal)
            {
                SubscriptionsView = new Classes.Subscriptions.Universal_Platform_Subscriptions.SubscriptionsView(Context);
            }
            else
            {
                SubscriptionsView = new SubscriptionsView(Context, null);
            }
            // The sender passed to Closed handlers is the hosted subscriptions view, not this
            // overlay.
            SubscriptionsView.SetOnCloseCallback(() => Closed?.Invoke(SubscriptionsView, EventArgs.Empty));
            AddView(SubscriptionsView.GetView());
            ((RelativeLayout.LayoutParams)SubscriptionsView.GetView().LayoutParameters).AddRule(LayoutRules.CenterInParent);

            if (!Application.IsTablet)
            {
                SubscriptionsView.SetAdvancedViewDescriptionVisibility(ViewStates.Gone);
                SubscriptionsView.SetCompleteEditorDescriptionVisibility(ViewStates.Gone);
            }

            if (subscriptions.CurrentSubscriptionType == Subscription.Types.AdvancedView)
            {
                SubscriptionsView.SetAdvancedViewSubscriptionVisibility(ViewStates.Gone);
            }

            // The overlay height is unknown until layout, so the fit check waits for the global
            // layout callback.
            ViewTreeObserver.AddOnGlobalLayoutListener(new GlobalLayoutListener(this));
        }

        void AdjustVisibleElements()
        {
            // For example, a height of 600 px against a total of 800 px hides both descriptions.
            // Nothing here shows them again, so a later resize that fits still leaves them hidden.
            if (Height < SubscriptionsView.GetTotalHeight())
            {
                SubscriptionsView.SetAdvancedViewDescriptionVisibility(ViewStates.Gone);
                SubscriptionsView.SetCompleteEditorDescriptionVisibility(ViewStates.Gone);
            }
        }

        public void SetOverlayBackgroundColor(Android.Graphics.Color color)
        {
            SetBackgroundColor(color);
        }

        class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            SubscriptionsOverlayView _view;

            public GlobalLayoutListener(SubscriptionsOverlayView view)
            {
                _view = view;
            }

            public void OnGlobalLayout()
            {
                try
                {
                    // Removing the listener first makes the check run only once, even though
                    // global layout fires on every layout pass.
                    Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(_view.ViewTreeObserver, this);

                    // ObjectDisposedException is swallowed, so a callback that arrives after the
                    // overlay has been disposed is ignored.
                    _view.AdjustVisibleElements();
                }
                catch (ObjectDisposedException) { }
            }
        }
    }
}
