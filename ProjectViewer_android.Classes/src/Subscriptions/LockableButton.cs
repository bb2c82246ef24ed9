/*
 * A RelativeLayout that works as a button and shows a lock icon whenever the required license is
 * above the current LicenseManager.LicenseMode, except in universal builds, where it never locks.
 * Initialize inflates a child layout containing an icon, a text view and a lock icon, copies the
 * stored icon and text into it, and routes root clicks to RootView_Click. That handler runs
 * SubscriptionsManager.Check before raising this class's own Click event. The button registers
 * with RefreshableViewsManager, so Refresh, layout passes and visibility changes re-evaluate the
 * lock icon.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using ProjectViewer_android.Classes.License;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class LockableButton : RelativeLayout, IRefreshable
    {
        public event EventHandler Click;

        /// <summary>
        /// The setter pushes the new state to every inflated child before the base view, so the
        /// icon and text look disabled together with the button.
        /// </summary>
        public override bool Enabled
        {
            get => base.Enabled; set
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    GetChildAt(i).Enabled = value;
                }

                base.Enabled = value;
            }
        }

        public LicenseManager.LicenseModes RequiredLicense { get; private set; }

        /// <summary>
        /// Equivalent to the test in SetLockVisibility: outside universal builds, the button is
        /// locked only when RequiredLicense ranks above the active mode.
        /// </summary>
        public bool Locked => (AppActivity.IsUniversal ? false : RequiredLicense > LicenseManager.LicenseMode);

        public string Text
        {
            // Before inflation there is no text view, so the getter falls back to the buttonText
            // field; the setter always stores into that field so Initialize can copy it in
            // afterwards.
            get => buttonTextTextView != null ? buttonTextTextView.Text : buttonText;
            set
            {
                buttonText = value;
                if (buttonTextTextView != null)
                    buttonTextTextView.Text = value;
            }
        }

        public Drawable Icon
        {
            get => iconDrawable;
            // Needs iconImageView, which exists only after Initialize has inflated the layout.
            set
            {
                iconDrawable = value;
                iconImageView.SetImageDrawable(value);
            }
        }

        string buttonText = "";

        ImageView iconImageView, lockIconImageView;
        TextView buttonTextTextView;

        int rootLayoutResource;

        Drawable iconDrawable;

        /// <summary>
        /// The fields are assigned before Initialize(null) so that the inflation uses the given
        /// layout and shows the given icon and text; no XML attributes are read on this path.
        /// </summary>
        public LockableButton(Context context, string text, Drawable iconDrawable, LicenseManager.LicenseModes requiredLicense = LicenseManager.LicenseModes.Free, int rootLayoutResource = Resource.Layout.LockableButton) : base(context, null, Resource.Style.LockableButton)
        {
            this.iconDrawable = iconDrawable;
            this.rootLayoutResource = rootLayoutResource;
            RequiredLicense = requiredLicense;
            Text = text;
            Initialize(null);
        }

        public LockableButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public LockableButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }

        /// <summary>
        /// Re-evaluating the lock on every layout pass picks up license changes without an explicit
        /// Refresh.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            SetLockVisibility();
            base.OnLayout(changed, l, t, r, b);
        }

        public void SetLockVisibility()
        {
            if (AppActivity.IsUniversal)
            {
                lockIconImageView.Visibility = ViewStates.Gone;
                return;
            }

            // An equal license counts as sufficient; Gone also removes the icon's space from the
            // layout.
            if (RequiredLicense <= LicenseManager.LicenseMode)
                lockIconImageView.Visibility = ViewStates.Gone;
            else
                lockIconImageView.Visibility = ViewStates.Visible;
        }

        private void Initialize(IAttributeSet attrs)
        {
            RefreshableViewsManager.Instance.Register(this);

            if (attrs != null)
            {
                // Attribute indices are read as: 0 icon, 1 root layout (default LockableButton), 2
                // required license (default 0), 3 text.
                var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.LockableContent, 0, 0);

                rootLayoutResource = a.GetResourceId(1, Resource.Layout.LockableButton);

                // The value -1 marks "no icon", which leaves iconDrawable null and skips the icon
                // setup below.
                var iconResource = a.GetResourceId(0, -1);

                if (iconResource != -1)
                    iconDrawable = ContextCompat.GetDrawable(Context, iconResource);
                else
                    iconDrawable = null;

                RequiredLicense = (LicenseManager.LicenseModes)a.GetInt(2, 0);
                Text = a.GetString(3);
                a.Recycle();
            }

            // Inflating with this as root attaches the layout's views as children, so the
            // FindViewById calls below search inside the button.
            Inflate(Context, rootLayoutResource, this);


            iconImageView = FindViewById<ImageView>(Resource.Id.iconImageView);
            lockIconImageView = FindViewById<ImageView>(Resource.Id.lockIconImageView);
            buttonTextTextView = FindViewById<TextView>(Resource.Id.textView1);

            // Removing the handler before adding it keeps exactly one subscription if Initialize
            // runs more than once.
            RootView.Click -= RootView_Click;
            RootView.Click += RootView_Click;

            if (iconDrawable != null)
            {
                iconImageView.SetImageDrawable(iconDrawable);
                // Sizes the icon from its intrinsic height/width ratio. For a 48x24 drawable the
                // ratio is 0.5, so a measured width of 48 becomes a layout width of 24.
                if (iconImageView.AdjustViewBounds)
                {
                    int originalIconWidth = iconDrawable.IntrinsicWidth;
                    double ratio = iconDrawable.IntrinsicHeight / (double)originalIconWidth;

                    iconImageView.Measure(0, 0);
                    iconImageView.LayoutParameters.Width = (int)(iconImageView.MeasuredWidth * ratio);
                }
            }

            buttonTextTextView.Text = buttonText;

            SetLockVisibility();

            RootView.Clickable = true;
            Clickable = true;
        }

        private void RootView_Click(object sender, EventArgs e)
        {
            // On tablets, a button whose text matches one of the listed localized view names
            // clears AppActivity.RefreshSubscription before the check runs.
            if (AppActivity.TabletActivity != null)
            {
                if (Text.Equals(AppActivity.Internationalize("kView_Network_Diagram"))
                    || Text.Equals(AppActivity.Internationalize("kView_Tracking_Gantt"))
                    || Text.Equals(AppActivity.Internationalize("kView_Resource_Usage"))
                    || Text.Equals(AppActivity.Internationalize("kView_Task_Usage"))
                    || Text.Equals(AppActivity.Internationalize("kView_Resource_Sheet"))
                    || Text.Equals(AppActivity.Internationalize("kView_Task_Sheet"))
                    || Text.Equals(AppActivity.Internationalize("kView_Gantt_Chart"))
                    || Text.Equals(AppActivity.Internationalize("kView_Calendar")))
                {
                    AppActivity.RefreshSubscription = false;
                }
            }

            // Runs before the event is forwarded, so an expired subscription is downgraded before
            // any click handler acts.
            SubscriptionsManager.Instance.Check();

            Click?.Invoke(sender, e);
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            SetLockVisibility();
        }

        public void Refresh()
        {
            SetLockVisibility();
        }
    }
}
