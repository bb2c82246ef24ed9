using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

using Android.Graphics;
using Android.Graphics.Drawables;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Only the root, title and OK button are kept in fields; every other view is a local that
    /// stays alive through the view tree it is added to.
    /// </summary>
    class AboutDialog : DialogFragment
    {
        private RelativeLayout _rootLayout;
        private TextView _titleTextView;
        private Button _okBtn;

        /// <summary>
        /// A public parameterless constructor lets Android recreate the fragment when it restores
        /// state.
        /// </summary>
        public AboutDialog()
        { }

        /// <summary>
        /// Each call creates a new instance, even if one is already showing, and shows it under the
        /// tag "About Dialog". The instance is returned so the caller can keep or dismiss it.
        /// </summary>
        public static AboutDialog Show()
        {
            var aboutDlg = new AboutDialog();

            aboutDlg.Show(AppActivity.GetActivity().FragmentManager, "About Dialog");

            return aboutDlg;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // Window feature requests must come before the window's content is set, which
            // DialogFragment does after this method returns. The transparent window background
            // leaves only the root layout's drawable visible.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.transparent_color);

            // A RelativeLayout is used so the title, divider, scroll area and OK button can be
            // stacked with Below rules keyed on generated ids. The 15dp bottom padding keeps the
            // button off the dialog's lower edge.
            _rootLayout = new RelativeLayout(Activity);
            _rootLayout.SetBackgroundResource(Resource.Drawable.dialog_theme_color_drawable);
            _rootLayout.SetPadding(0, 0, 0, Convertor.DpToPx(15));

            // Title TextView.
            _titleTextView = new TextView(Activity);
            // The view is added before its LayoutParameters are read, because a view built in code
            // gets the parent's default RelativeLayout.LayoutParams only when it is added. Read
            // any earlier, the parameters would be null and the writes below would throw.
            _rootLayout.AddView(_titleTextView);
            // The id is needed because the divider positions itself Below this view.
            _titleTextView.Id = AppActivity.GenerateViewId();
            _titleTextView.Text = AppActivity.Internationalize("kFRMAbout");
            _titleTextView.SetBackgroundResource(Resource.Drawable.dialog_selected_color_drawable);
            _titleTextView.SetTextColor(Color.Black);
            _titleTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
            _titleTextView.SetTypeface(_titleTextView.Typeface, TypefaceStyle.Bold);
            _titleTextView.Gravity = GravityFlags.Center;
            _titleTextView.SetPadding(0, Convertor.DpToPx(5), 0, Convertor.DpToPx(5));
            var titleTextLp = (RelativeLayout.LayoutParams)_titleTextView.LayoutParameters;
            titleTextLp.Width = ViewGroup.LayoutParams.MatchParent;
            titleTextLp.Height = ViewGroup.LayoutParams.WrapContent;
            titleTextLp.AddRule(LayoutRules.AlignParentTop, RelativeLayout.True);


            // Horizontal Line.
            var horizontalLine = new View(Activity);
            _rootLayout.AddView(horizontalLine);
            horizontalLine.Id = AppActivity.GenerateViewId();
            horizontalLine.SetBackgroundColor(Color.ParseColor("#BFBFBF"));
            var horizontalLineLp = (RelativeLayout.LayoutParams)horizontalLine.LayoutParameters;
            horizontalLineLp.Width = ViewGroup.LayoutParams.MatchParent;
            horizontalLineLp.Height = Convertor.DpToPx(1);
            horizontalLineLp.AddRule(LayoutRules.Below, _titleTextView.Id);

            // Scroll View.
            var scrollView = new ScrollView(Activity);
            // The id lets the OK button place itself Below the scroll area.
            scrollView.Id = AppActivity.GenerateViewId();
            scrollView.SetPadding(0, 0, 0, Convertor.DpToPx(10));
            _rootLayout.AddView(scrollView);
            var scrollViewLp = (RelativeLayout.LayoutParams)scrollView.LayoutParameters;
            scrollViewLp.Width = ViewGroup.LayoutParams.MatchParent;
            scrollViewLp.Height = ViewGroup.LayoutParams.WrapContent;
            // The 30dp bottom margin leaves an empty strip under the scroll area, which the OK
            // button moves up into.
            scrollViewLp.SetMargins(0, 0, 0, Convertor.DpToPx(30));
            scrollViewLp.AddRule(LayoutRules.Below, horizontalLine.Id);

            // General Linear Layout.
            var generalLinearLayout = new LinearLayout(Activity);
            generalLinearLayout.Orientation = Orientation.Vertical;
            generalLinearLayout.SetPadding(Convertor.DpToPx(15), Convertor.DpToPx(5), Convertor.DpToPx(15), Convertor.DpToPx(10));
            generalLinearLayout.SetHorizontalGravity(GravityFlags.CenterHorizontal);
            scrollView.AddView(generalLinearLayout);
            // ScrollView derives from FrameLayout, so its child receives FrameLayout.LayoutParams.
            // A ScrollView takes only one direct child, which is why every content view goes into
            // this single column.
            var generalLinearLayoutLp = (FrameLayout.LayoutParams)generalLinearLayout.LayoutParameters;
            generalLinearLayoutLp.Width = ViewGroup.LayoutParams.MatchParent;
            generalLinearLayoutLp.Height = ViewGroup.LayoutParams.WrapContent;

            // Logo Image View.
            var hebrewImage = new ImageView(Activity);
            generalLinearLayout.AddView(hebrewImage);
            hebrewImage.SetImageResource(AppActivity.ApplicationLogo);
            // Adjusting the view bounds keeps the logo's aspect ratio within its wrap-content
            // size.
            hebrewImage.SetAdjustViewBounds(true);
            var hebrewImageLp = (LinearLayout.LayoutParams)hebrewImage.LayoutParameters;
            hebrewImageLp.Width = ViewGroup.LayoutParams.WrapContent;
            hebrewImageLp.Height = ViewGroup.LayoutParams.WrapContent;
            hebrewImageLp.SetMargins(0, Convertor.DpToPx(10), 0, Convertor.DpToPx(10));
            hebrewImageLp.Gravity = GravityFlags.CenterHorizontal;

            // Copy Text View.
            var copyTextView = new TextView(Activity);
            generalLinearLayout.AddView(copyTextView);
            copyTextView.Text = AppActivity.Internationalize("kFRMAbout_Copy");
            copyTextView.SetTextColor(Color.Black);
            copyTextView.Gravity = GravityFlags.CenterHorizontal;
            var copyTextViewLp = (LinearLayout.LayoutParams)copyTextView.LayoutParameters;
            copyTextViewLp.Width = ViewGroup.LayoutParams.WrapContent;
            copyTextViewLp.Height = ViewGroup.LayoutParams.WrapContent;
            copyTextViewLp.Gravity = GravityFlags.CenterHorizontal;

            // Site Text View.
            var siteTextView = new TextView(Activity);
            generalLinearLayout.AddView(siteTextView);
            siteTextView.Text = "www.product-homepage.example";
            siteTextView.SetTextColor(Color.Blue);
            // The |= adds the underline and keeps the other paint flags, so the text looks like a
            // link.
            siteTextView.PaintFlags |= PaintFlags.UnderlineText;
            // Tapping sends an ACTION_VIEW intent for the site address, which Android routes to
            // whatever app handles web links. The intent is started from the app's activity, not
            // from the dialog.
            siteTextView.Click += (sender, e) =>
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.product-homepage.example"));
                AppActivity.GetActivity().StartActivity(intent);
            };
            var siteTextViewLp = (LinearLayout.LayoutParams)siteTextView.LayoutParameters;
            siteTextViewLp.Width = ViewGroup.LayoutParams.WrapContent;
            siteTextViewLp.Height = ViewGroup.LayoutParams.WrapContent;
            siteTextViewLp.Gravity = GravityFlags.CenterHorizontal;
            siteTextViewLp.SetMargins(0, 0, 0, Convertor.DpToPx(5));


            // Additional Copy Text View.
            var additionalCopyTextView = new TextView(Activity);
            generalLinearLayout.AddView(additionalCopyTextView);
            additionalCopyTextView.Text = AppActivity.Internationalize("kFRMAbout_CopyText");
            additionalCopyTextView.SetTextColor(Color.Black);
            additionalCopyTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 13);
            var additionalCopyTextViewLp = (LinearLayout.LayoutParams)additionalCopyTextView.LayoutParameters;
            additionalCopyTextViewLp.Width = ViewGroup.LayoutParams.WrapContent;
            additionalCopyTextViewLp.Height = ViewGroup.LayoutParams.WrapContent;
            additionalCopyTextViewLp.Gravity = GravityFlags.CenterHorizontal;
            additionalCopyTextViewLp.SetMargins(0, 0, 0, Convertor.DpToPx(5));

            // Information Label.
            var informationLabel = new TextView(Activity);
            generalLinearLayout.AddView(informationLabel);
            // GetInformation joins its lines with CRLF, and SetSingleLine(false) lets every line
            // show and wrap.
            informationLabel.Text = GetInformation();
            informationLabel.SetTextColor(Color.Black);
            informationLabel.SetSingleLine(false);
            // The light grey fill with a slightly darker 1dp border sets the details apart as a
            // separate box.
            informationLabel.Background = CreateBackground(Color.ParseColor("#eeeeee"), Color.ParseColor("#e0e0e0"));
            informationLabel.SetPadding(Convertor.DpToPx(10), Convertor.DpToPx(5), Convertor.DpToPx(10), Convertor.DpToPx(5));
            var InformationLayoutParams = (LinearLayout.LayoutParams)informationLabel.LayoutParameters;
            InformationLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
            InformationLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
            InformationLayoutParams.Gravity = GravityFlags.CenterHorizontal;

            // Ok BTN.
            _okBtn = new Button(Activity);
            _okBtn.Id = AppActivity.GenerateViewId();
            _rootLayout.AddView(_okBtn);
            _okBtn.Text = AppActivity.Internationalize("kOK");
            // The width and height can be written straight into LayoutParameters only because the
            // button was just added to the root, which created them.
            _okBtn.LayoutParameters.Width = Convertor.DpToPx(110);
            _okBtn.LayoutParameters.Height = Convertor.DpToPx(30);
            _okBtn.SetPadding(Convertor.DpToPx(5), 0, Convertor.DpToPx(5), 0);
            _okBtn.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
            _okBtn.SetBackgroundResource(Resource.Drawable.button_theme_color);
            // The text colour comes from a colour state list, so it can change with the button's
            // state.
            _okBtn.SetTextColor(Compatibility.Context.GetColorStateList(Activity, Resource.Color.white_and_blue_state));
            // OK only dismisses the dialog; nothing is saved or changed.
            _okBtn.Click += (object sender, EventArgs e) => Dismiss();
            var okBtnLp = (RelativeLayout.LayoutParams)_okBtn.LayoutParameters;
            // The button is right-aligned Below the scroll view. Its -30dp top margin then pulls
            // it up into the 30dp strip left by the scroll view's bottom margin, and it sits 15dp
            // from the right edge.
            okBtnLp.AddRule(LayoutRules.AlignParentRight, RelativeLayout.True);
            okBtnLp.AddRule(LayoutRules.Below, scrollView.Id);
            okBtnLp.SetMargins(0, Convertor.DpToPx(-30), Convertor.DpToPx(15), 0);

            // The returned root becomes the dialog's content.
            return _rootLayout;
        }

        public override void OnStart()
        {
            // This runs after base.OnStart, when the dialog window exists and can be resized.
            base.OnStart();
            // There is no Dialog when the fragment is not shown as a dialog, so there is no window
            // to size.
            if (this.Dialog == null)
            {
                return;
            }

            // On tablets the width is the smaller of the screen width and the dialog_width
            // dimension, while the height wraps the content. For example, a 1200px screen with a
            // 900px dimension gives 900px, and a 700px screen gives 700px. Phones keep the default
            // dialog width.
            if (AndroidHelper.Application.IsTablet)
            {
                var width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width));
                this.Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        /// <summary>
        /// Builds the details text as one "label: value" line per entry. The labels are translated
        /// by Internationalize, except for the last three, which are fixed English text.
        /// </summary>
        private string GetInformation()
        {
            var resultBuilder = new System.Text.StringBuilder();

            var subscription = LicenseManager.CurrentSubscription;

            // The email and token stay "NA" unless the universal-platform branch below replaces
            // them.
            string upsEmail = "NA";
            string upsToken = "NA";

            if (AppActivity.IsUniversal)
            {
                bool isSignedIn = UPSHelper.Provider.IsSignedIn();
                bool haveUserInformation = UPSHelper.Provider.UserInformation != null;
                bool haveSubscription = subscription != null;
                // A license counts as valid only for a non-trial subscription whose Type has a
                // numeric value above zero. With no subscription it is false.
                bool isLicenseValid = haveSubscription ? !subscription.Trial && (int)subscription.Type > 0 : false;

                // Within this branch a signed-in user's email and token are shown. Otherwise they
                // are shown only when stored user information exists together with a valid
                // subscription.
                if (isSignedIn)
                {
                    upsEmail = UPSHelper.Provider.UserInformation.Email;
                    upsToken = UPSHelper.Provider.UserInformation.Token;
                }
                else if (haveUserInformation && haveSubscription && isLicenseValid)
                {
                    upsEmail = UPSHelper.Provider.UserInformation.Email;
                    upsToken = UPSHelper.Provider.UserInformation.Token;
                }
            }

            // The version is the installed package's VersionName, and the OS line joins the
            // build's product, model and release. Framework Version is the runtime's
            // Environment.Version.
            var infoArray = new[]
                {
                    AppActivity.Internationalize("kProductName") + ": " + AppActivity.ApplicationName + " for Android",
                    AppActivity.Internationalize("kProductVersion") + ": " + AppActivity.GetActivity().PackageManager.GetPackageInfo(AppActivity.GetActivity().PackageName,0).VersionName,
                    AppActivity.Internationalize("kLicenseType") + ": " + LicenseManager.LicenseTypeString,
                    AppActivity.Internationalize("kLicenseMode") + ": " + LicenseManager.LicenseModeString,
                    AppActivity.Internationalize("kLicenseName") + ": " + LicenseManager.LicenseName,
                    AppActivity.Internationalize("kLicenseDates") + ": " + LicenseManager.LicenseDatesString,
                    AppActivity.Internationalize("kLicenseEmail") + ": " + upsEmail,
                    AppActivity.Internationalize("kLicenseToken") + ": " + upsToken,
                    "License Key:" + LicenseManager.ProductKey,
                    "Operating System: " + Android.OS.Build.Product + " " + Android.OS.Build.Model + " " + Android.OS.Build.VERSION.Release,
                    "Framework Version: " + System.Environment.Version.ToString()
                };


            // Every entry gets a trailing CRLF, so entries A and B give "A\r\nB\r\n", and Remove
            // then drops the last two characters to leave "A\r\nB". The array always has entries,
            // so Length - 2 is never negative.
            foreach (var item in infoArray)
            {
                resultBuilder.Append(item + "\r\n");
            }
            var rvalue = resultBuilder.ToString();
            return rvalue.Remove(rvalue.Length - 2);
        }

        /// <summary>
        /// Makes a rectangle drawable filled with backgroundColor and outlined by a 1dp stroke of
        /// borderColor. Each call returns a new drawable.
        /// </summary>
        public static GradientDrawable CreateBackground(Color backgroundColor, Color borderColor)
        {
            var gd = new GradientDrawable();
            gd.SetShape(ShapeType.Rectangle);
            gd.SetColor(backgroundColor.ToArgb());
            gd.SetStroke(Convertor.DpToPx(1), borderColor);
            return gd;
        }

    }

}
