/*
 * Fragment for the help ribbon tab: it inflates the tab layout, keeps its three buttons in fields,
 * then gives them localized labels and click handlers once the view exists. The fields are set in
 * OnCreateView, so the setup in OnViewCreated depends on that call coming first.
 * AppActivity.IsUniversal picks both the register button's label and whether it opens the register
 * dialog or the subscriptions dialog.
 */
using System;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using ProjectViewer_android.Classes.Dialogs;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Net;

namespace ProjectViewer_android.Classes.Fragments.Tablet.SubMenus
{
    class HelpSubMenuFragment : Fragment
    {
        /// <summary>
        /// Null until OnCreateView runs; SetLanguage and SetupCallbacks dereference these without
        /// checks.
        /// </summary>
        LockableButton onlineHelpRibbonButton;
        LockableButton registerRibbonButton;
        LockableButton aboutRibbonButton;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.ribbon_help_tab, container, false);

            onlineHelpRibbonButton = view.FindViewById<LockableButton>(Resource.Id.helpOnlineHelpRibbonButton);
            registerRibbonButton = view.FindViewById<LockableButton>(Resource.Id.helpRegisterRibbonButton);
            aboutRibbonButton = view.FindViewById<LockableButton>(Resource.Id.helpAboutRibbonButton);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Both calls rely on the button fields that OnCreateView has just assigned.
            SetLanguage();
            SetupCallbacks();
        }

        private void SetLanguage()
        {
            onlineHelpRibbonButton.Text = AppActivity.Internationalize("kDashboard_Online");
            aboutRibbonButton.Text = AppActivity.Internationalize("kFRMAbout");
            // Uses the same flag as RegisterHelpRibbonButton_Click, so the label matches the
            // dialog the button opens.
            if(AppActivity.IsUniversal)
            {
                registerRibbonButton.Text = AppActivity.Internationalize("kLicense_Register");
            }
            else
            {
                registerRibbonButton.Text = AppActivity.Internationalize("kSubscription_MAC_Subscriptions");
            }
        }

        private void SetupCallbacks()
        {
            // Removing before adding leaves one subscription per handler even if this runs again
            // on the same buttons, so one tap opens one dialog.
            aboutRibbonButton.Click -= AboutRibbonButton_Click;
            aboutRibbonButton.Click += AboutRibbonButton_Click;

            registerRibbonButton.Click -= RegisterHelpRibbonButton_Click;
            registerRibbonButton.Click += RegisterHelpRibbonButton_Click;

            onlineHelpRibbonButton.Click -= OnlineHelpRibbonButton_Click;
            onlineHelpRibbonButton.Click += OnlineHelpRibbonButton_Click;
        }

        void AboutRibbonButton_Click(object sender, EventArgs e)
        {
            AboutDialog aboutDialog = new AboutDialog();
            // The tag names this dialog inside the FragmentManager.
            aboutDialog.Show(this.FragmentManager, "About Dialog");
        }

        void RegisterHelpRibbonButton_Click(object sender, EventArgs e)
        {
            if(AppActivity.IsUniversal)
            {
                RegisterDialog.Show();
            }
            else
            {
                SubscriptionsDialog subscriptionsDialog = new SubscriptionsDialog();
                subscriptionsDialog.Show(this.FragmentManager, "Subscriptions Dialog");
            }
        }

        private void OnlineHelpRibbonButton_Click(object sender, EventArgs e)
        {
            // ActionView lets Android choose an installed app that can open the help URL.
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(AppActivity.HelpUrl)));
        }
    }
}
