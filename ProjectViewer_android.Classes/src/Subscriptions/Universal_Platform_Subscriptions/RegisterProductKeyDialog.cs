/*
 * Builds a modal where the user types a product key and registers it as a license. OnCreateView
 * builds the views in code: a titled root layout holds a FrameLayout, which contains a scroll area
 * with the description and key field, and the Register and Cancel buttons pinned to its bottom
 * corners. Register passes the key to LicenseManager. A valid license is stored, the trial is
 * marked consumed, and once the confirmation closes the dialog dismisses itself and refreshes
 * related views and the current screen. An invalid key produces an error dialog with diagnostic
 * details.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ValdeTra.Support.License;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Layouts;
using System;
using System.Linq;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
    public class RegisterProductKeyDialog : DialogFragment
    {
        /// <summary>
        /// Root of the view tree; OnCreateView returns it as the fragment's view.
        /// </summary>
        private VelvarioDialogLayout _rootLayout;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // RequestWindowFeature must run before the dialog's content is set, so these window
            // settings come first; the transparent background leaves all visible drawing to the
            // root layout.
            Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));

            _rootLayout = new VelvarioDialogLayout(Activity);
            _rootLayout.Title = AppActivity.Internationalize("kLicense_Register");

            // A FrameLayout lets the scroll area and both buttons share one container; the buttons
            // are placed by gravity instead of being stacked.
            var contentWrapper = new FrameLayout(Activity);
            _rootLayout.AddView(contentWrapper);

            var content = new LinearLayout(Activity);
            content.Orientation = Orientation.Vertical;

            var scrollView = new ScrollView(Activity);
            contentWrapper.AddView(scrollView);
            // LayoutParameters is only filled in by AddView, so the cast comes after it. The 40 dp
            // bottom margin keeps the scrolling content clear of the buttons pinned to the bottom
            // edge.
            var parameters = (FrameLayout.LayoutParams)scrollView.LayoutParameters;
            parameters.Width = WindowManagerLayoutParams.WrapContent;
            parameters.Height = WindowManagerLayoutParams.WrapContent;
            parameters.SetMargins(0, 0, 0, Convertor.DpToPx(40));

            scrollView.AddView(content);

            // ScrollView derives from FrameLayout, so its child receives FrameLayout params and
            // this cast holds.
            var linearLayoutParams = (FrameLayout.LayoutParams)content.LayoutParameters;
            linearLayoutParams.Width = WindowManagerLayoutParams.WrapContent;
            linearLayoutParams.Height = WindowManagerLayoutParams.WrapContent;


            TextView _descriptionTextView = new TextView(Activity);
            EditText productKeyEditText = new EditText(Activity);
            VelvarioButton btnRegister = new VelvarioButton(Activity);
            VelvarioButton btnCancel = new VelvarioButton(Activity);




            // The description text depends on AppActivity.IsProjectPlan365.
            if (AppActivity.IsProjectPlan365)
                _descriptionTextView.Text = AppActivity.Internationalize("kLicense_RegisterDialogHPP");
            else
                _descriptionTextView.Text = AppActivity.Internationalize("kLicense_RegisterDialog");
            _descriptionTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
            _descriptionTextView.SetTextColor(Android.Graphics.Color.Black);
            content.AddView(_descriptionTextView);

            productKeyEditText.Hint = "Enter Product Key Here";
            productKeyEditText.SetSingleLine(true);
            content.AddView(productKeyEditText);
            // The field's parent is the vertical LinearLayout, so its params are LinearLayout
            // params; MatchParent stretches the field across the content width.
            var editTextParams = (LinearLayout.LayoutParams)productKeyEditText.LayoutParameters;
            editTextParams.Width = ViewGroup.LayoutParams.MatchParent;
            editTextParams.Height = ViewGroup.LayoutParams.WrapContent;


            btnRegister.Id = AppActivity.GenerateViewId();
            btnRegister.Text = AppActivity.Internationalize("kLicense_Register");
            btnRegister.Click += (s, e) =>
            {
                // The key is lowercased before validation, and the error report shows it
                // uppercased: a typed "abc-123" appears as "[ABC-123]". Blank or whitespace-only
                // input shows a toast and stops here.
                string _productKey = productKeyEditText.Text.ToLower();
                if (string.IsNullOrEmpty(_productKey) || string.IsNullOrWhiteSpace(_productKey))
                {
                    Android.Widget.Toast.MakeText(Activity, "No product key inserted!", Android.Widget.ToastLength.Long).Show();
                    return;
                }
                var license = LicenseManager.CreateLicense(_productKey);

                if (license.IsValid())
                {
                    LicenseManager.SetProductKeyLicense(license);
                    SubscriptionsManager.Instance.SetTrialConsumed();
                    // PREMIUM_SHARED selects kRegister_Text3, and every other valid license type
                    // selects kRegister_Text4.
                    string xMessage = license.Result == LicenseLogic.LicenseType.PREMIUM_SHARED ? AppActivity.Internationalize("kRegister_Text3") : AppActivity.Internationalize("kRegister_Text4");
                    // Dismissal and refresh wait until the information dialog closes. The refresh
                    // covers only views that UPSHelper.IsRelatedToUPS accepts.
                    InformationDialog.Show("Info", xMessage).SetOnDismiss(() =>
                    {
                        Dismiss();
                        RefreshableViewsManager.Instance.RefreshViews((view) => UPSHelper.IsRelatedToUPS(view));
                        AppActivity.RefreshCurrentScreen();
                    });
                }
                else
                {
                    // The report contains the localized text, a blank line, the app name with the
                    // installed version name, the license error text, the device product, model
                    // and OS release, and the key.
                    string xMessage = AppActivity.Internationalize("kRegister_Text1") + Environment.NewLine + Environment.NewLine +
                        AppActivity.ApplicationName + " for Android - version 2020 [" + AppActivity.GetActivity().PackageManager.GetPackageInfo(AppActivity.GetActivity().PackageName, 0).VersionName + "]" + Environment.NewLine +
                        "Error type: " + license.GetLicenseText() + Environment.NewLine +
                        "OS Version: " + Android.OS.Build.Product + " " + Android.OS.Build.Model + " " + Android.OS.Build.VERSION.Release + Environment.NewLine +
                        "License key : [" + _productKey.ToUpper() + "]";
                    InformationDialog.Show("Error", xMessage);
                }
            };
            contentWrapper.AddView(btnRegister);
            var btnRegisterParams = (FrameLayout.LayoutParams)btnRegister.LayoutParameters;
            btnRegisterParams.Width = WindowManagerLayoutParams.WrapContent;
            btnRegisterParams.Height = WindowManagerLayoutParams.WrapContent;
            // Register sits bottom-left and Cancel bottom-right, both inside the 40 dp strip left
            // free below the scroll area.
            btnRegisterParams.Gravity = GravityFlags.Left | GravityFlags.Bottom;

            btnCancel.Text = AppActivity.Internationalize("kLicense_Cancel");
            btnCancel.Click += (s, e) =>
            {
                Dismiss();
            };
            contentWrapper.AddView(btnCancel);
            var btnCancelParams = (FrameLayout.LayoutParams)btnCancel.LayoutParameters;
            btnCancelParams.Width = WindowManagerLayoutParams.WrapContent;
            btnCancelParams.Height = WindowManagerLayoutParams.WrapContent;
            btnCancelParams.Gravity = GravityFlags.Right | GravityFlags.Bottom;

            return _rootLayout;
        }

        /// <summary>
        /// On tablets the width is the smaller of the screen width and screen_dialog_max_width. For
        /// example, a 1200 px screen with an 800 px maximum gives 800. On phones the default size
        /// is kept.
        /// </summary>
        public override void OnStart()
        {
            //This function is called by Android when the screen is shown. This is a correct time to get the width of the dialog.
            base.OnStart();

            // No dialog window exists to resize, so nothing is done.
            if (Dialog == null)
                return;

            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
            {
                int maxWidth = View.Resources.GetDimensionPixelSize(Resource.Dimension.screen_dialog_max_width);
                int screenWidth = AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels;
                int width = Math.Min(screenWidth, maxWidth);
                Dialog.Window.SetLayout(width, WindowManagerLayoutParams.WrapContent);
            }
        }

        public static void Show()
        {
            // Each call creates a new instance, so two calls open two dialogs.
            new RegisterProductKeyDialog().Show(AppActivity.GetActivity().FragmentManager, "Register Product Key Dialog");
        }
    }
}
