/*
 * Provides a tappable row, inflated from a layout resource into this RelativeLayout, that shows an
 * icon, a caption and a lock icon. The lock icon is shown when the app is not universal and
 * RequiredLicense ranks above LicenseManager.LicenseMode. Each constructor fills the fields first
 * and then calls Initialize, which registers the button with RefreshableViewsManager, inflates the
 * layout, finds the child views and wires the click handler. The lock icon is re-evaluated on
 * every layout pass, on visibility changes and whenever the manager calls Refresh. A tap runs
 * SubscriptionsManager.Instance.Check before this class's own Click event is raised.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using ProjectViewer_android.Classes.License;
using Android.Util;
using System.Text;
using static ProjectViewer_android.Classes.AndroidHelper.Compatibility.View;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public class LockableButton : RelativeLayout, IRefreshable
    {
        /// <summary>
        /// Holds the caption until the text view exists; Initialize copies it into the inflated
        /// TextView, so a caption set in the code constructor is not lost.
        /// </summary>
        private string buttonText = "";

        private ImageView iconImageView;
        private ImageView lockIconImageView;
        private TextView buttonTextTextView;

        /// <summary>
        /// Layout inflated by Initialize; it must contain the icon, lock icon and text view ids
        /// looked up there.
        /// </summary>
        private int rootLayoutResource;
        private Drawable iconDrawable;

        /// <summary>
        /// Hides View.Click, so only subscribers holding a LockableButton reference are called, and
        /// only after the subscription check in RootView_Click.
        /// </summary>
        public new event EventHandler Click;

        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }

            set
            {
                // Only direct children are changed; views nested deeper keep their own Enabled
                // value.
                for (int i = 0; i < ChildCount; i++)
                {
                    GetChildAt(i).Enabled = value;
                }
                base.Enabled = value;
            }
        }

        public LicenseManager.LicenseModes RequiredLicense { get; private set; }

        public bool Locked
        {
            get
            {
                if (AppActivity.IsUniversal)
                {
                    return false;
                }

                // Compares the enum members by their underlying order, so a higher-ranked
                // requirement than the current mode locks the button.
                if (RequiredLicense > LicenseManager.LicenseMode)
                {
                    return true;
                }

                return false;
            }
        }

        public string Text
        {
            get
            {
                if (buttonTextTextView == null)
                {
                    return buttonText;
                }
                return buttonTextTextView.Text;
            }
            set
            {
                buttonText = value;
                if (buttonTextTextView != null)
                {
                    buttonTextTextView.Text = value;
                }
            }
        }

        public Drawable Icon
        {
            get
            {
                return iconDrawable;
            }
            set
            {
                iconDrawable = value;
                // iconImageView only exists after Initialize; unlike Initialize, this setter does
                // not recompute the icon's width from its aspect ratio.
                iconImageView.SetImageDrawable(value);
            }
        }

        public LockableButton(Context context, string text, Drawable iconDrawable, 
            LicenseManager.LicenseModes requiredLicense = LicenseManager.LicenseModes.Free, int rootLayoutResource = Resource.Layout.view_lockable_button_default) : base(context, null, Resource.Attribute.lockedButtonStyle)
        {
            // These fields are set before Initialize(null) because with null attrs Initialize
            // keeps them instead of reading XML values.
            this.iconDrawable = iconDrawable;
            this.rootLayoutResource = rootLayoutResource;
            RequiredLicense = requiredLicense;

            // The text view does not exist yet, so this only stores the caption in buttonText.
            Text = text;

            Initialize(null);
        }

        /// <summary>
        /// Required license, icon, text and layout come from the LockableContent XML attributes.
        /// </summary>
        public LockableButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public LockableButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Runs on every layout pass, so a license change shows up without an explicit Refresh.
            SetLockVisibility();

            base.OnLayout(changed, l, t, r, b);
        }

        public void SetLockVisibility()
        {
            // Uses the same rule as Locked: universal builds never show the lock, otherwise it is
            // shown only while the required license ranks above the current one.
            if (AppActivity.IsUniversal)
            {
                lockIconImageView.Visibility = ViewStates.Gone;
                return;
            }

            if (RequiredLicense <= LicenseManager.LicenseMode)
            {
                lockIconImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                lockIconImageView.Visibility = ViewStates.Visible;
            }
        }

        private void Initialize(IAttributeSet attrs)
        {
            // Registration holds a weak reference, so it does not keep the button alive.
            RefreshableViewsManager.Instance.Register(this);
            if (attrs != null)
            {
                var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.LockableContent, 0, 0);
                rootLayoutResource = a.GetResourceId(Resource.Styleable.LockableContent_custom_layout, Resource.Layout.view_lockable_button_default);
                // -1 marks a missing icon attribute, which leaves iconDrawable null and the icon
                // view without an image.
                int iconResource = a.GetResourceId(Resource.Styleable.LockableContent_icon, -1);
                if (iconResource != -1)
                {
                    iconDrawable = ContextCompat.GetDrawable(Context, iconResource);
                }
                else
                {
                    iconDrawable = null;
                }
                // A missing required_license attribute reads as 0 and is cast to LicenseModes.
                RequiredLicense = (LicenseManager.LicenseModes)a.GetInt(Resource.Styleable.LockableContent_required_license, 0);
                Text = a.GetString(Resource.Styleable.LockableContent_text);
                // A TypedArray must be recycled once its values are read.
                a.Recycle();
            }
            
            // Passing this as the root attaches the inflated layout as a child of the button, so
            // the FindViewById calls below search it.
            Inflate(Context, rootLayoutResource, this); 

            iconImageView = FindViewById<ImageView>(Resource.Id.view_lockable_button_icon_image_view);
            lockIconImageView = FindViewById<ImageView>(Resource.Id.view_lockable_button_lock_icon_image_view);
            buttonTextTextView = FindViewById<TextView>(Resource.Id.view_lockable_button_text_view);

            // Called during construction, before the button has a parent, so RootView is the
            // button itself; removing first keeps a repeated call from adding the handler twice.
            RootView.Click -= RootView_Click;
            RootView.Click += RootView_Click;
            if (iconDrawable != null)
            {
                iconImageView.SetImageDrawable(iconDrawable);
                if(iconImageView.AdjustViewBounds)
                {
                    var intrinsicWidth = iconDrawable.IntrinsicWidth;
                    // Example: an icon 24 wide and 48 high gives ratio 2, so a measured width of
                    // 30 makes the layout width 60.
                    double ratio = (double)iconDrawable.IntrinsicHeight / intrinsicWidth;
                    // Measure(0, 0) uses unspecified specs, so MeasuredWidth is the view's own
                    // preferred width.
                    iconImageView.Measure(0, 0);
                    iconImageView.LayoutParameters.Width = (int)((double)iconImageView.MeasuredWidth * ratio);
                }
            }
            buttonTextTextView.Text = buttonText;
            
            SetLockVisibility();

            // Both are set so taps on the button reach RootView_Click.
            RootView.Clickable = true;
            this.Clickable = true;
        }

        private void RootView_Click(object sender, EventArgs e)
        {
            if (AppActivity.TabletActivity != null)
            {
                // On tablets, a caption that equals one of these localized view names clears
                // AppActivity.RefreshSubscription before the check runs.
                if(Text.Equals(AppActivity.Internationalize("kView_Network_Diagram"))
                    || Text.Equals(AppActivity.Internationalize("kView_Tracking_Gantt"))
                    || Text.Equals(AppActivity.Internationalize("kView_Resource_Usage"))
                    || Text.Equals(AppActivity.Internationalize("kView_Task_Usage"))
                    || Text.Equals(AppActivity.Internationalize("kView_Resource_Sheet"))
                    || Text.Equals(AppActivity.Internationalize("kView_Task_Sheet"))
                    || Text.Equals(AppActivity.Internationalize("kView_Gantt_Chart"))
                    || Text.Equals(AppActivity.Internationalize("kView_Calendar"))
                    )
                {
                    AppActivity.RefreshSubscription = false;
                }
            }
            // The check runs before subscribers see the click.
            SubscriptionsManager.Instance.Check();
            Click?.Invoke(sender, e);
        }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            SetLockVisibility();
        }

        /// <summary>
        /// Called by RefreshableViewsManager; only the lock icon visibility is recomputed.
        /// </summary>
        public void Refresh()
        {
            SetLockVisibility();
        }
    }
}
