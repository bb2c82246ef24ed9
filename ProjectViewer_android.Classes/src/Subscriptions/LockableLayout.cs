/*
 * A container that covers its own content with a dimming, click-absorbing background view and a
 * SubscriptionsOverlayView while the required license is not met, and removes both once it is.
 * Refresh makes that choice. It is triggered by a one-shot global layout listener, by
 * configuration and visibility changes, and by RefreshableViewsManager. Closing the overlay calls
 * DismissParent, which the host can replace.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.License;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class LockableLayout : RelativeLayout, IRefreshable
    {
        public LicenseManager.LicenseModes RequiredLicense { get; private set; }

        /// <summary>
        /// Outside universal builds this is simply RequiredLicense &gt; LicenseManager.LicenseMode.
        /// </summary>
        public bool Locked => (AppActivity.IsUniversal ? false : (RequiredLicense <= LicenseManager.LicenseMode ? false : true));

        View _backgroundView;
        SubscriptionsOverlayView _subscriptionsOverlay;

        /// <summary>
        /// The default does nothing, so the overlay's Closed handler can always invoke it.
        /// </summary>
        public Action DismissParent = () => { };

        public LockableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public LockableLayout(Context context, LicenseManager.LicenseModes requiredLicense) : base(context)
        {
            RequiredLicense = requiredLicense;

            RefreshableViewsManager.Instance.Register(this);

            Initialize();
        }

        private void Initialize(IAttributeSet attrs)
        {
            RefreshableViewsManager.Instance.Register(this);

            // Only index 2, the required license, is read here; it defaults to 0.
            var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.LockableContent);

            RequiredLicense = (LicenseManager.LicenseModes)a.GetInt(2, 0);

            Initialize();
        }

        private void Initialize()
        {
            // The listener fires after layout, when Width and Height are known, which the
            // background sizing depends on.
            ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(this));
        }

        private void InitializeBackground()
        {
            // Removing any earlier background first keeps repeated Refresh calls from stacking dim
            // layers.
            RemoveBackground();

            _backgroundView = new View(Context);
            // Being clickable, the background consumes touches so the locked content underneath
            // cannot be used.
            _backgroundView.Clickable = true;
            _backgroundView.SetBackgroundColor(Color.ParseColor("#92000000"));
            // Width and Height are 0 before the first layout pass.
            _backgroundView.LayoutParameters = new RelativeLayout.LayoutParams(Width, Height);
            AddView(_backgroundView);
        }

        private void RemoveBackground()
        {
            if (_backgroundView == null)
                return;

            RemoveView(_backgroundView);
            _backgroundView.Dispose();
            _backgroundView = null;
        }

        private void ShowBackground()
        {
            InitializeBackground();

            // The size re-applied here is the same Width and Height already set in
            // InitializeBackground.
            var backgroundLayoutParams = (RelativeLayout.LayoutParams)_backgroundView.LayoutParameters;
            backgroundLayoutParams.Width = Width;
            backgroundLayoutParams.Height = Height;
        }

        private void InitializeOverlay()
        {
            RemoveOverlay();

            _subscriptionsOverlay = new SubscriptionsOverlayView(Context, RequiredLicense);
            _subscriptionsOverlay.Closed += _subscriptionsOverlay_Closed;

            // It is added after the background, so it is drawn above it.
            AddView(_subscriptionsOverlay);
        }

        private void _subscriptionsOverlay_Closed(object sender, EventArgs e)
        {
            DismissParent();
        }

        private void RemoveOverlay()
        {
            if (_subscriptionsOverlay == null) return;

            RemoveView(_subscriptionsOverlay);
            _subscriptionsOverlay.Dispose();
            _subscriptionsOverlay = null;
        }
        private void ShowOverlay()
        {
            // The order matters: the background must exist and be added before the overlay so that
            // it sits beneath it.
            ShowBackground();

            InitializeOverlay();

            // The cast relies on AddView having given the overlay RelativeLayout.LayoutParams.
            var overlayLayoutParams = (RelativeLayout.LayoutParams)_subscriptionsOverlay.LayoutParameters;
            overlayLayoutParams.Width = LayoutParams.MatchParent;
            overlayLayoutParams.Height = LayoutParams.MatchParent;
            overlayLayoutParams.AddRule(LayoutRules.CenterHorizontal);
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // The size can change after rotation, so a fresh one-shot listener refreshes once the
            // new layout is done.
            ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(this));
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            Refresh();
        }

        public void Refresh()
        {
            if (Locked)
                ShowOverlay();
            else
            {
                // When unlocked, both layers are removed; each removal is a no-op if the field is
                // already null.
                RemoveOverlay();

                // Any exception from removing the background is swallowed.
                try
                {
                    RemoveBackground();
                }
                catch (Exception)
                {

                }
            }
        }

        class LayoutListener : Java.Lang.Object, Android.Views.ViewTreeObserver.IOnGlobalLayoutListener
        {
            LockableLayout layout;

            public LayoutListener(LockableLayout layout)
            {
                this.layout = layout;
            }

            public void OnGlobalLayout()
            {
                // The listener unregisters itself before refreshing, so each registration triggers
                // exactly one Refresh.
                AndroidHelper.Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(layout.ViewTreeObserver, this);

                layout.Refresh();
            }
        }
    }
}
