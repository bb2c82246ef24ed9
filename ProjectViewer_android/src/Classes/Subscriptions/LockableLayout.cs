/*
 * Wraps its children in a RelativeLayout and, while locked, covers them with a click-absorbing
 * dimming view and a SubscriptionsOverlayView for RequiredLicense. Refresh decides between showing
 * and removing them. It runs after the next global layout following construction or a
 * configuration change, on visibility changes, and whenever RefreshableViewsManager refreshes. The
 * layout has to be measured first because the dimming view takes its size from the layout's
 * current Width and Height. Each locked refresh removes the previous cover views and adds new
 * ones, so repeated refreshes do not stack them.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ProjectViewer_android.Classes.License;
using System;
using static ProjectViewer_android.Classes.AndroidHelper.Compatibility.View;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class LockableLayout : RelativeLayout, IRefreshable
    {
        private View _backgroundView;
        private SubscriptionsOverlayView _subscriptionsOverlay;

        /// <summary>
        /// Set once at construction, either from the required_license XML attribute (0 when absent)
        /// or from the code constructor.
        /// </summary>
        public LicenseManager.LicenseModes RequiredLicense { get; private set; }

        public bool Locked
        {
            get
            {
                // Universal builds are never locked; otherwise the layout is locked when
                // RequiredLicense ranks above LicenseManager.LicenseMode by enum order.
                if (AppActivity.IsUniversal)
                {
                    return false;
                }

                if (RequiredLicense <= LicenseManager.LicenseMode)
                {
                    return false;
                }

                return true;
            }
        }

        public LockableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public LockableLayout(Context context, LicenseManager.LicenseModes requiredLicense) : base(context)
        {
            RequiredLicense = requiredLicense;
            // Registers here because the parameterless Initialize does not; the XML path registers
            // inside Initialize(attrs).
            RefreshableViewsManager.Instance.Register(this);
            
            Initialize();
        }

        private void Initialize(IAttributeSet attrs)
        {
            RefreshableViewsManager.Instance.Register(this);
            var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.LockableContent);
            {
                RequiredLicense = (LicenseManager.LicenseModes)a.GetInt(Resource.Styleable.LockableContent_required_license, 0);
            }

            Initialize();
        }

        private void Initialize()
        {
            // Width and Height are 0 until layout, so the first Refresh waits for a global layout
            // pass.
            ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(this));
        }

        private class LayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            LockableLayout layout;

            public LayoutListener(LockableLayout layout)
            {
                this.layout = layout;
            }

            public void OnGlobalLayout()
            {
                // The listener removes itself first, so each listener refreshes exactly once.
                AndroidHelper.Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(layout.ViewTreeObserver, this);
                layout.Refresh();
            }
        }

        private void InitializeBackground()
        {
            RemoveBackground();

            _backgroundView = new View(Context);
            // A clickable view on top consumes touches, so the children beneath it do not receive
            // them.
            _backgroundView.Clickable = true;
            _backgroundView.SetBackgroundColor(Color.ParseColor("#92000000"));
            // Uses the layout's size at this moment; before layout this is 0 by 0.
            _backgroundView.LayoutParameters = new RelativeLayout.LayoutParams(Width, Height);

            // AddView appends the view last, which draws it above the existing children.
            AddView(_backgroundView);            
        }

        private void RemoveBackground()
        {
            if(_backgroundView == null)
            {
                return;
            }
            
            RemoveView(_backgroundView);
            // Disposing releases the managed wrapper; the field is nulled so a later
            // RemoveBackground returns early.
            _backgroundView.Dispose();
            _backgroundView = null;
        }

        private void ShowBackground()
        {
            InitializeBackground();
            var layoutParams = (RelativeLayout.LayoutParams)_backgroundView.LayoutParameters;
            layoutParams.Width = Width;
            layoutParams.Height = Height;
        }

        private void InitializeOverlay()
        {
            RemoveOverlay();
            
            _subscriptionsOverlay = new SubscriptionsOverlayView(Context, RequiredLicense);

            // Added after the background, so it sits above the dimming view.
            AddView(_subscriptionsOverlay);
        }

        private void RemoveOverlay()
        {
            if(_subscriptionsOverlay == null)
            {
                return;
            }

            RemoveView(_subscriptionsOverlay);
            _subscriptionsOverlay.Dispose();
            _subscriptionsOverlay = null;
        }

        private void ShowOverlay()
        {
            ShowBackground();
            InitializeOverlay();
            var pams = (RelativeLayout.LayoutParams)_subscriptionsOverlay.LayoutParameters;
            // -1 is the value of MATCH_PARENT, so the overlay fills the layout.
            pams.Width = -1;// LayoutParams.MatchParent;
            pams.Height = -1;// LayoutParams.MatchParent;
            // 0 - 1 equals -1, the value RelativeLayout uses for true in a verb rule.
            pams.AddRule(LayoutRules.CenterHorizontal, 0 - 1);
        }

        protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            
            // A configuration change such as rotation alters the size, so the cover is rebuilt
            // after the next layout.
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
            {
                ShowOverlay();
            }
            else
            {
                RemoveOverlay();
            }
        }
    }
}
