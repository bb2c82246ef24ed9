/*
 * Shows an about dialog whose logo and details text depend on the build flags in AppActivity. It
 * also offers a link that opens a web page and a button that dismisses the dialog. OnCreateView
 * inflates the layout, strips the dialog's title and background, wires both click handlers, picks
 * the logo and product label, and fills the details template with version and device data. It then
 * calls SetLanguage to assign localized texts to the title, link, details and button.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ProjectViewer_android.Classes.AndroidHelper;
using Exception = System.Exception;

namespace ProjectViewer_android.Classes.Fragments.Phone.Dialogs
{
    class AboutDialog : DialogFragment
    {
        private TextView companyWebsiteUrlTextView;
        private TextView detailsTextView;
        private Button closeButton;
        private View rootView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the dialog, not the container, hosts the inflated
            // view.
            rootView = inflater.Inflate(Resource.Layout.Dialog_About, container, false);

            // Dropping the title bar and making the window background transparent leaves only the
            // inflated layout visible. Window features have to be requested before the dialog's
            // content is set.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            companyWebsiteUrlTextView = rootView.FindViewById<TextView>(Resource.Id.CompanyWebsiteUrl_TextView);
            detailsTextView = rootView.FindViewById<TextView>(Resource.Id.Details_TextView);
            closeButton = rootView.FindViewById<Button>(Resource.Id.Close_Button);
            // Removing each handler before adding it keeps at most one subscription per view.
            companyWebsiteUrlTextView.Click -= CompanyWebsiteUrlTextView_Click;
            companyWebsiteUrlTextView.Click += CompanyWebsiteUrlTextView_Click;
            closeButton.Click -= CloseButton_Click;
            closeButton.Click += CloseButton_Click;

            ImageView imageView = rootView.FindViewById<ImageView>(Resource.Id.Applogo_ImageView);

            try
            {
                string product = "";

                // Branch order decides the logo. For example, a universal build with
                // IsProjectViewer true and IsProjectPlan365 false skips the first branch and lands
                // in the third. If no flag matches, the layout's default logo stays and product
                // stays empty.
                if (!AppActivity.IsUniversal && AppActivity.IsProjectViewer)
                {
                    imageView.SetImageResource(Resource.Drawable.applogo);
                    product = "gProjectViewer";
                }
                else if (AppActivity.IsProjectPlan365)
                {                    
                    imageView.SetImageResource(Resource.Drawable.ProjectPlan365AppLogo);
                    product = "Project Plan 365";
                }
                else if (AppActivity.IsProjectViewer)
                {
                    imageView.SetImageResource(Resource.Drawable.projectViewerAppLogo);
                    product = "Project Viewer 365";
                }

                // The layout's details text is a format template: {0} is this package's version
                // name, {1} Build.Product, {2} Build.Model, {3} the Android release and {4} the
                // product label. Only NameNotFoundException from GetPackageInfo is caught below.
                detailsTextView.Text = string.Format(detailsTextView.Text, Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName, Build.Product, Build.Model, Build.VERSION.Release, product);
            }
            catch (PackageManager.NameNotFoundException e)
            {
                System.Console.WriteLine(e.StackTrace);
                // The alert is built on AppActivity.TabletActivity rather than this fragment's
                // Activity.
                new AlertDialog.Builder(AppActivity.TabletActivity).SetTitle("Error").SetMessage(e.Message).Show();
            }

            SetLanguage();

            return rootView;
        }

        private void CompanyWebsiteUrlTextView_Click(object sender, System.EventArgs e)
        {
            // ACTION_VIEW hands the URI to whichever installed app handles web links.
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.vendor.example"));
            StartActivity(intent);
        }

        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            Dismiss();
        }

        private void Internationalize()
        {
            // Only non-English languages get the translated button text; with "En" the layout's
            // own text is kept.
            if (!AppActivity.Language.Equals("En"))
            {
                closeButton.Text = AppActivity.Internationalize("kOK");
            }
        }

        /// <summary>
        /// Looks each view up again through rootView, so it needs OnCreateView to have inflated the
        /// layout first. Each text comes from AppActivity.Internationalize with its key.
        /// </summary>
        public void SetLanguage(bool ByPass = false)
        {          
            rootView.FindViewById<TextView>(Resource.Id.AboutTitle_TextView).Text = AppActivity.Internationalize("kFRMAbout");
            rootView.FindViewById<TextView>(Resource.Id.CompanyWebsiteUrl_TextView).Text = AppActivity.Internationalize("kFRMAbout_Copy");
            rootView.FindViewById<TextView>(Resource.Id.Details_TextView).Text = AppActivity.Internationalize("kFRMAbout_CopyText");
            rootView.FindViewById<Button>(Resource.Id.Close_Button).Text = AppActivity.Internationalize("kOK");
        }
    }
}
