/*
 * Builds a registration dialog whose title sits in a custom dialog layout. Inside is a scroll view
 * wrapping a relative layout. That layout holds a wrapping flexbox with the user and product
 * information views, with a close button beneath it. The static IsShown flag and _instance field
 * record the single open dialog. The Show overrides set them and OnDismiss clears them, which lets
 * the static Show skip a duplicate and the static Close dismiss the dialog from anywhere.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Google.Android.Flexbox;
using ProjectViewer_android.Classes.AndroidHelper;
using static ProjectViewer_android.Classes.Fragments.Backstage.AccountTabFragment;
using ProjectViewer_android.Classes.Layouts;
using static Com.Google.Android.Flexbox.FlexboxLayout;
using static Com.Google.Android.Flexbox.FlexboxLayout.LayoutParams;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
    public class RegisterDialog : DialogFragment
    {
        VelvarioDialogLayout _rootLayout;
        UserInformationView _userInformationView;
        ProductInformationView _productInformationView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // The transparent window background removes the default dialog frame color behind the
            // custom root layout.
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));

            _rootLayout = new VelvarioDialogLayout(Activity);
            _rootLayout.Title = AppActivity.Internationalize("kLicense_Register");

            RelativeLayout mainLayout = new RelativeLayout(Activity);

            ScrollView scrollView = new ScrollView(Activity);
            _rootLayout.AddView(scrollView);

            // The cast relies on the root layout giving its children RelativeLayout parameters.
            var scrollViewLayoutParams = (RelativeLayout.LayoutParams)scrollView.LayoutParameters;
            scrollViewLayoutParams.Width = LayoutParams.MatchParent;
            scrollViewLayoutParams.Height = LayoutParams.WrapContent;

            scrollView.AddView(mainLayout);

            // ScrollView derives from FrameLayout, so its child receives FrameLayout parameters.
            var layoutParams = (FrameLayout.LayoutParams)mainLayout.LayoutParameters;
            layoutParams.Width = LayoutParams.MatchParent;
            layoutParams.Height = LayoutParams.WrapContent;

            //---------------------------------------
            FlexboxLayout flexboxLayout = new FlexboxLayout(Activity);
            // A generated id is required because the close button is positioned Below this flexbox
            // by id.
            flexboxLayout.Id = AppActivity.GenerateViewId();
            // With wrapping and SpaceBetween, the two information views share one row when their
            // widths fit; otherwise the product view wraps onto the next line.
            flexboxLayout.FlexWrap = FlexWrap.Wrap;
            flexboxLayout.JustifyContent = JustifyContent.SpaceBetween;
            mainLayout.AddView(flexboxLayout);

            var flexboxLayoutLayoutParams = (RelativeLayout.LayoutParams)flexboxLayout.LayoutParameters;
            flexboxLayoutLayoutParams.Width = RelativeLayout.LayoutParams.MatchParent;
            flexboxLayoutLayoutParams.Height = RelativeLayout.LayoutParams.WrapContent;
            //---------------------------------------
            _userInformationView = new UserInformationView(Activity);
            flexboxLayout.AddView(_userInformationView);

            var userInformationViewLayoutParams = (FlexboxLayout.LayoutParams)_userInformationView.LayoutParameters;
            userInformationViewLayoutParams.Width = LayoutParams.WrapContent;
            userInformationViewLayoutParams.Height = LayoutParams.WrapContent;
            // FlexGrow 1 on both views splits any spare row width between them, so they stretch to
            // fill the row.
            userInformationViewLayoutParams.FlexGrow = 1;
            //---------------------------------------
            _productInformationView = new ProductInformationView(Activity);
            flexboxLayout.AddView(_productInformationView);

            var productInformationViewLayoutParams = (FlexboxLayout.LayoutParams)_productInformationView.LayoutParameters;
            productInformationViewLayoutParams.Width = LayoutParams.WrapContent;
            productInformationViewLayoutParams.Height = LayoutParams.WrapContent;
            productInformationViewLayoutParams.FlexGrow = 1;
            //---------------------------------------
            VelvarioButton closeButton = new VelvarioButton(Activity);
            closeButton.Text = AppActivity.Internationalize("kFile_Close");
            // Dismiss leads to OnDismiss, which resets the static IsShown and _instance state.
            closeButton.Click += (a,b)=> Dismiss();
            mainLayout.AddView(closeButton);

            var closeButtonLayoutParams = (RelativeLayout.LayoutParams)closeButton.LayoutParameters;
            closeButtonLayoutParams.AddRule(LayoutRules.AlignParentRight);
            closeButtonLayoutParams.AddRule(LayoutRules.Below, flexboxLayout.Id);
            closeButtonLayoutParams.SetMargins(0, Convertor.DpToPx(5), 0, 0);
            //---------------------------------------
            return _rootLayout;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Returns early when the fragment has no dialog, since the window sizing below needs
            // one.
            if (Dialog == null)
                return;

            if (AndroidHelper.Application.IsTablet)
            {
                // On tablets, for example, a 1200 px screen with a 900 px backstage_width gives
                // 900, and an 800 px screen gives 800. Phones keep the default dialog width.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.backstage_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        public static bool IsShown { get; private set; }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            IsShown = false;
            _instance = null;
        }

        public override void Show(FragmentManager manager, string tag)
        {
            base.Show(manager, tag);
            // The flag is set as soon as the show is requested, so a second static Show call made
            // before the dialog appears is still skipped.
            IsShown = true;
            _instance = this;
        }

        public override int Show(FragmentTransaction transaction, string tag)
        {
            // State is set before the base call because that call's return value is passed
            // straight back to the caller.
            IsShown = true;
            _instance = this;
            return base.Show(transaction, tag);
        }

        static RegisterDialog _instance;

        public static void Close()
        {
            // Does nothing when no dialog is recorded. After Dismiss the fields are cleared here
            // as well as in OnDismiss, so they end up reset either way.
            if (!IsShown || _instance == null)
                return;

            _instance.Dismiss();
            IsShown = false;
            _instance = null;
        }

        public static void Show()
        {
            if (IsShown)
                return;

            // Uses the platform FragmentManager of the current activity. The tag is the fixed
            // string "Register Dialog".
            new RegisterDialog().Show(AppActivity.GetActivity().FragmentManager, "Register Dialog");
        }
    }
}
