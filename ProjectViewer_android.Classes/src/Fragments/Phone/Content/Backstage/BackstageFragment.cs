/*
 * Builds the phone backstage menu: a column of tab buttons whose clicks set CurrentTab, and a
 * container into which ShowCurrentTab places a new fragment for the chosen tab while highlighting
 * its button. OnCreateView finds and wires the buttons, and hides or disables them by platform,
 * user role and Android version. SetupFragment must run after OnCreateView, because it uses the
 * buttons found there. It picks Open when no tab is set, enables the file-dependent buttons only
 * when AppActivity.MPPFile is non-null, sets the button texts, then shows the tab. A tab change
 * only reaches the screen while the fragment is added and visible; until then ShowCurrentTab keeps
 * re-posting itself. DebugTabFragment sets or simulates subscription tiers and throws a test
 * exception, and HelpTabFragment opens online help, the subscription or registration screen, and
 * the about dialog.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Fragments.Backstage;
using ProjectViewer_android.Classes.Fragments.Phone.Dialogs;
using ProjectViewer_android.Classes.Subscriptions;
using System.IO;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
    public class BackstageFragment : ContentFragment
    {
        /// <summary>
        /// None and Options have no case in ShowCurrentTab, so selecting either only clears the
        /// previous highlight; the Options button opens a dialog and never assigns this value.
        /// </summary>
        public enum BackstageTabs
        {
            None = 0,
            New = 1,
            Open = 2,
            Save = 3,
            SaveAs = 4,
            Recent = 5,
            Views = 6,
            Reports = 7,
            Print = 8,
            Share = 9,
            Export = 10,
            Account = 11,
            Help = 12,
            Options = 13,
            Debug = 14,
        }
        /// <summary>
        /// Starts as None until a click or SetupFragment assigns a tab.
        /// </summary>
        BackstageTabs currentTab;
        public BackstageTabs CurrentTab
        {
            get { return this.currentTab; }
            // Assigning the tab already current does nothing, so tapping the active tab again does
            // not rebuild its fragment. When the fragment is not added or not visible, the value
            // is only stored, and SetupFragment shows it later.
            set
            {
                if (this.currentTab != value)
                {
                    this.currentTab = value;
                    if (this.IsAdded && this.IsVisible)
                    {
                        this.ShowCurrentTab();
                    }
                }
            }
        }

        Button newTabButton;
        Button openTabButton;
        Button saveTabButton;
        Button saveAsTabButton;
        Button recentTabButton;
        Button viewsTabButton;
        Button reportsTabButton;
        Button printTabButton;
        Button shareTabButton;
        Button exportTabButton;
        Button accountTabButton;
        Button helpTabButton;
        Button optionsTabButton;
        Button debugTabButton;
        /// <summary>
        /// Button highlighted for the tab shown last; ShowCurrentTab clears its Selected state
        /// before highlighting the next one, and keeps it when no new fragment is chosen.
        /// </summary>
        Button lastButtonSelected;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated without attaching it to the container (false), as a fragment's
            // OnCreateView requires; the fragment manager attaches it.
            View view = inflater.Inflate(Resource.Layout.BackStageFragment, container, false);

            //remove buttons for new UI forms
            ((ImageButton)view.FindViewById(Resource.Id.ribbonBackButton)).Visibility = ViewStates.Gone;
            view.FindViewById<ImageButton>(Resource.Id.ribbonUndoButton).Visibility = ViewStates.Gone;
            view.FindViewById<TextView>(Resource.Id.ribbonTitleTextView).Text = "Menu";
            view.FindViewById<TextView>(Resource.Id.ribbonTimeTextView).Visibility = ViewStates.Gone;
            this.newTabButton = view.FindViewById<Button>(Resource.Id.newTabButton);
            this.openTabButton = view.FindViewById<Button>(Resource.Id.openTabButton);
            this.saveTabButton = view.FindViewById<Button>(Resource.Id.saveTabButton);
            this.saveAsTabButton = view.FindViewById<Button>(Resource.Id.saveAsTabButton);
            this.recentTabButton = view.FindViewById<Button>(Resource.Id.recentTabButton);
            this.viewsTabButton = view.FindViewById<Button>(Resource.Id.viewsTabButton);
            this.reportsTabButton = view.FindViewById<Button>(Resource.Id.reportsTabButton);
            this.printTabButton = view.FindViewById<Button>(Resource.Id.printTabButton);
            this.shareTabButton = view.FindViewById<Button>(Resource.Id.shareTabButton);
            this.exportTabButton = view.FindViewById<Button>(Resource.Id.exportTabButton);
            this.accountTabButton = view.FindViewById<Button>(Resource.Id.accountTabButton);
            this.helpTabButton = view.FindViewById<Button>(Resource.Id.helpTabButton);
            this.optionsTabButton = view.FindViewById<Button>(Resource.Id.optionsTabButton);
            this.debugTabButton = view.FindViewById<Button>(Resource.Id.debugTabButton);

            // Show/Hide Tabs as required
            this.accountTabButton.Visibility = AppActivity.IsUniversal ? ViewStates.Visible : ViewStates.Gone;
            // Hidden here and never shown again in this class, so the debug tab cannot be picked
            // by tapping; it appears only if CurrentTab is set to Debug from code.
            this.debugTabButton.Visibility = ViewStates.Gone;

            //turn off save, save as, views, reports, print, share & export till we have a mpp file - can't print or share a new file
            this.saveTabButton.Enabled = this.saveAsTabButton.Enabled = this.viewsTabButton.Enabled = this.reportsTabButton.Enabled = this.printTabButton.Enabled = this.shareTabButton.Enabled = this.exportTabButton.Enabled = false;

            // User Role Check 
            if (AppActivity.IsUniversal && AppActivity.IsProjectViewer)
            {
                // These are hidden rather than disabled, so the Enabled values that SetupFragment
                // sets later do not bring them back for this role.
                newTabButton.Visibility = ViewStates.Gone;      //Disable New
                saveTabButton.Visibility = ViewStates.Gone;     //Disable Save
                saveAsTabButton.Visibility = ViewStates.Gone;   //Disable Save As
            }

            //define some button visibilities to have consistency between visibility and tabs based on platform
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.Kitkat)
            {
                printTabButton.Visibility = ViewStates.Gone;
            }

            // Each handler is removed before it is added, and removing one that is not attached
            // does nothing, so a button never carries two copies of its handler.
            this.newTabButton.Click -= this.NewTabButton_Click;
            this.newTabButton.Click += this.NewTabButton_Click;

            this.openTabButton.Click -= this.OpenTabButton_Click;
            this.openTabButton.Click += this.OpenTabButton_Click;

            this.saveTabButton.Click -= this.SaveTabButton_Click;
            this.saveTabButton.Click += this.SaveTabButton_Click;

            this.saveAsTabButton.Click -= this.SaveAsTabButton_Click;
            this.saveAsTabButton.Click += this.SaveAsTabButton_Click;

            this.recentTabButton.Click -= this.RecentTabButton_Click;
            this.recentTabButton.Click += this.RecentTabButton_Click;

            this.viewsTabButton.Click -= this.ViewsTabButton_Click;
            this.viewsTabButton.Click += this.ViewsTabButton_Click;

            this.reportsTabButton.Click -= this.ReportsTabButton_Click;
            this.reportsTabButton.Click += this.ReportsTabButton_Click;

            this.helpTabButton.Click -= this.HelpTabButton_Click;
            this.helpTabButton.Click += this.HelpTabButton_Click;

            this.printTabButton.Click -= this.PrintTabButton_Click;
            this.printTabButton.Click += this.PrintTabButton_Click;

            this.shareTabButton.Click -= this.ShareTabButton_Click;
            this.shareTabButton.Click += this.ShareTabButton_Click;

            this.exportTabButton.Click -= this.ExportTabButton_Click;
            this.exportTabButton.Click += this.ExportTabButton_Click;

            this.accountTabButton.Click -= this.AccountTabButton_Click;
            this.accountTabButton.Click += this.AccountTabButton_Click;

            this.optionsTabButton.Click -= this.OptionsTabButton_Click;
            this.optionsTabButton.Click += this.OptionsTabButton_Click;

            this.debugTabButton.Click -= this.DebugTabButton_Click;
            this.debugTabButton.Click += this.DebugTabButton_Click;

            return view;
        }

        void ShareTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Share;
        }

        void AccountTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Account;
        }
        /// <summary>
        /// Sets the same texts as SetupFragment, except that the recent tab uses a different
        /// resource key and the debug button's text is left unchanged.
        /// </summary>
        void Internationalize()
        {
            this.newTabButton.Text = AppActivity.Internationalize("kFile_New");
            this.openTabButton.Text = AppActivity.Internationalize("kFile_Open");

            this.saveTabButton.Text = AppActivity.Internationalize("kFile_Save");
            this.saveAsTabButton.Text = AppActivity.Internationalize("kFile_SaveAs");
            this.recentTabButton.Text = AppActivity.Internationalize("kBackstage_iOS_Recent");
            this.viewsTabButton.Text = AppActivity.Internationalize("kFRMOrganizer_Views");
            this.reportsTabButton.Text = AppActivity.Internationalize("kView_Reports");
            this.printTabButton.Text = AppActivity.Internationalize("kFile_Print").Replace(".", "");
            this.shareTabButton.Text = AppActivity.Internationalize("kFile_Share");
            this.exportTabButton.Text = AppActivity.Internationalize("kFile_Export");
            this.accountTabButton.Text = AppActivity.Internationalize("kFile_Connect");
            this.optionsTabButton.Text = AppActivity.Internationalize("kFile_Options");
        }
        void NewTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.New;
        }

        void SaveAsTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.SaveAs;
        }

        void SaveTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Save;
        }

        void DebugTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Debug;
        }

        void OptionsTabButton_Click(object sender, System.EventArgs e)
        {
            // Opens a dialog over the menu with the current file, activity and settings instead of
            // changing CurrentTab, so the shown tab and its highlight stay as they were.
            // SetupFragment enables this button only when MPPFile is non-null.
            Phone.Dialogs.OptionsDialog optionsDialog = new Phone.Dialogs.OptionsDialog(AppActivity.MPPFile, this.Activity, AppActivity.Settings);
            optionsDialog.Show(this.FragmentManager, null);
        }

        void OpenTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Open;
        }

        void RecentTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Recent;
        }

        void ViewsTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Views;
        }

        void HelpTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Help;
        }

        void PrintTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Print;
        }

        void ExportTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Export;
        }

        void ReportsTabButton_Click(object sender, System.EventArgs e)
        {
            this.CurrentTab = BackstageTabs.Reports;
        }

        /// <summary>
        /// Called after the view exists. Assigning Open here goes through the CurrentTab setter,
        /// which already shows the tab if the fragment is visible. The call at the end then shows
        /// whatever tab is current, so the container is filled even when the tab had been chosen
        /// before the fragment was visible.
        /// </summary>
        public override void SetupFragment()
        {
            if (this.CurrentTab == BackstageTabs.None)
            {
                this.CurrentTab = BackstageTabs.Open;
            }

            // For example, with no project file loaded, viewEnabled is false: save, save as,
            // views, options, print, share, export and reports are disabled, while new is enabled.
            // Open, recent, help and account keep their layout state because this method does not
            // touch them.
            bool viewEnabled = AppActivity.MPPFile != null;

            //order for tabs
            this.newTabButton.Enabled = true;    // Create New File
            this.saveTabButton.Enabled = viewEnabled;    // Save Open File

            //order for tabs
            this.saveAsTabButton.Enabled = viewEnabled;
            this.viewsTabButton.Enabled = viewEnabled;
            this.optionsTabButton.Enabled = viewEnabled;

            this.printTabButton.Enabled = viewEnabled;
            this.shareTabButton.Enabled = viewEnabled;
            this.exportTabButton.Enabled = viewEnabled;
            this.reportsTabButton.Enabled = viewEnabled;

            // Texts are taken again on every setup, so they follow whatever Internationalize
            // returns at that moment. The debug label is a fixed literal.
            this.newTabButton.Text = AppActivity.Internationalize("kFile_New");
            this.openTabButton.Text = AppActivity.Internationalize("kFile_Open");

            this.saveTabButton.Text = AppActivity.Internationalize("kFile_Save");
            this.saveAsTabButton.Text = AppActivity.Internationalize("kFile_SaveAs");
            this.recentTabButton.Text = AppActivity.Internationalize("kFile_Recent");
            this.viewsTabButton.Text = AppActivity.Internationalize("kFRMOrganizer_Views");
            this.reportsTabButton.Text = AppActivity.Internationalize("kView_Reports");
            this.printTabButton.Text = AppActivity.Internationalize("kFile_Print").Replace(".", "");
            this.shareTabButton.Text = AppActivity.Internationalize("kFile_Share");
            this.exportTabButton.Text = AppActivity.Internationalize("kFile_Export");
            this.accountTabButton.Text = AppActivity.Internationalize("kFile_Connect");
            this.optionsTabButton.Text = AppActivity.Internationalize("kFile_Options");
            this.debugTabButton.Text = "Debug";

            this.ShowCurrentTab();
        }

        /// <summary>
        /// Highlights the button for CurrentTab and replaces the content of tabContainer with a new
        /// fragment for that tab, inside one fragment transaction.
        /// </summary>
        void ShowCurrentTab()
        {
            if (!IsVisible)
            {
                // When not visible yet, the show is retried every 100 ms on the UI thread while
                // the fragment is attached. The code below does not run this time.
                if (this.IsAdded)
                {
                    // The retry is posted to the phone activity's main looper after 100 ms and
                    // then run through the UI-thread helper. Each retry repeats the IsVisible and
                    // IsAdded checks, so the loop ends once the fragment is visible or has been
                    // detached.
                    new Handler(AppActivity.PhoneActivity.MainLooper).PostDelayed(() => { AppActivity.RunOnUiThreadHelper.Execute(ShowCurrentTab); }, 100);
                }
                return;
            }

            // Fix the button visibility....
            if (this.lastButtonSelected != null)
            {
                // Clears the previous highlight first, so at most one tab button is shown as
                // selected after the switch below.
                this.lastButtonSelected.Selected = false;
            }

            // The transaction is opened before the tab is known, and it is committed even when the
            // switch chooses no fragment.
            FragmentTransaction fragmentTransaction = this.FragmentManager.BeginTransaction();
            Fragment fragment = null;

            // Example: with CurrentTab set to Share, shareTabButton becomes lastButtonSelected and
            // a new ShareTabFragment replaces the container's content. With None or Options, no
            // case matches, fragment stays null and the container keeps its current content.
            switch (this.CurrentTab)
            {
                case BackstageTabs.New:
                    this.lastButtonSelected = this.newTabButton;
                    fragment = new NewTabFragment();
                    break;

                case BackstageTabs.Open:
                    this.lastButtonSelected = this.openTabButton;
                    fragment = new OpenTabFragment();
                    break;

                case BackstageTabs.Save:
                    this.lastButtonSelected = this.saveTabButton;
                    fragment = new SaveTabFragment();
                    break;

                case BackstageTabs.SaveAs:
                    this.lastButtonSelected = this.saveAsTabButton;
                    fragment = new SaveAsTabFragment();
                    break;

                case BackstageTabs.Recent:
                    this.lastButtonSelected = this.recentTabButton;
                    fragment = new RecentTabFragment();
                    break;

                case BackstageTabs.Views:
                    this.lastButtonSelected = this.viewsTabButton;
                    fragment = new ViewsTabFragment();
                    break;

                case BackstageTabs.Reports:
                    this.lastButtonSelected = this.reportsTabButton;
                    fragment = new ReportsTabFragment();
                    break;

                case BackstageTabs.Help:
                    this.lastButtonSelected = this.helpTabButton;
                    fragment = new HelpTabFragment();
                    break;

                case BackstageTabs.Print:
                    // The step after the switch also sets Selected on lastButtonSelected, so these
                    // five cases end with the same highlight as the others.
                    this.printTabButton.Selected = true;
                    this.lastButtonSelected = this.printTabButton;
                    fragment = new PrintTabFragment();
                    break;

                case BackstageTabs.Share:
                    this.shareTabButton.Selected = true;
                    this.lastButtonSelected = this.shareTabButton;
                    fragment = new ShareTabFragment();
                    break;

                case BackstageTabs.Export:
                    this.exportTabButton.Selected = true;
                    this.lastButtonSelected = this.exportTabButton;
                    fragment = new ExportTabFragment();
                    break;

                case BackstageTabs.Account:
                    this.accountTabButton.Selected = true;
                    this.lastButtonSelected = this.accountTabButton;
                    fragment = new AccountTabFragment();
                    break;

                case BackstageTabs.Debug:
                    this.debugTabButton.Selected = true;
                    this.lastButtonSelected = this.debugTabButton;
                    fragment = new DebugTabFragment();
                    break;
            }

            if (fragment != null)
            {
                // Reached only when a case matched, so lastButtonSelected already points at that
                // case's button.
                this.lastButtonSelected.Selected = true;
                // Replace removes any fragment now in tabContainer. A new instance is created on
                // every show, so a tab's state is not kept when the user switches away and back.
                fragmentTransaction.Replace(Resource.Id.tabContainer, fragment);
            }

            // Commit schedules the transaction on the fragment manager instead of running it at
            // once.
            fragmentTransaction.Commit();
        }
    }

    /// <summary>
    /// Debug screen whose buttons change the subscription tier through
    /// SubscriptionsManager.Instance and report the result with a toast.
    /// </summary>
    public class DebugTabFragment : Fragment
    {
        Button freeBtn;
        Button advancedBtn;
        Button advanced1Btn;
        Button editorBtn;
        Button crashBtn;
        Button simulateAdvancedBtn;
        Button simulateEditorBtn;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DebugTabFragment, container, false);

            freeBtn = view.FindViewById<Button>(Resource.Id.debugFreeBtn);
            advancedBtn = view.FindViewById<Button>(Resource.Id.debugAdvancedBtn);
            advanced1Btn = view.FindViewById<Button>(Resource.Id.debugAdvanced1Btn);
            editorBtn = view.FindViewById<Button>(Resource.Id.debugEditorBtn);
            crashBtn = view.FindViewById<Button>(Resource.Id.debugCrashBtn);
            simulateAdvancedBtn = view.FindViewById<Button>(Resource.Id.debugSimulateAdvancedBtn);
            simulateEditorBtn = view.FindViewById<Button>(Resource.Id.debugSimulateEditorBtn);

            freeBtn.Click -= this.FreeBtn_Click;
            freeBtn.Click += FreeBtn_Click;

            advancedBtn.Click -= this.AdvancedBtn_Click;
            advancedBtn.Click += this.AdvancedBtn_Click;

            advanced1Btn.Click -= this.Advanced1Btn_Click;
            advanced1Btn.Click += this.Advanced1Btn_Click;

            editorBtn.Click -= this.EditorBtn_Click;
            editorBtn.Click += this.EditorBtn_Click;

            crashBtn.Click -= this.CrashBtn_Click;
            crashBtn.Click += this.CrashBtn_Click;

            simulateAdvancedBtn.Click -= this.SimulateAdvancedBtn_Click;
            simulateAdvancedBtn.Click += this.SimulateAdvancedBtn_Click;

            simulateEditorBtn.Click -= this.SimulateEditorBtn_Click;
            simulateEditorBtn.Click += this.SimulateEditorBtn_Click;

            // For this app variant the three advanced-viewer buttons are hidden, leaving free,
            // editor, crash and simulate-editor.
            if (AppActivity.IsProjectPlan365)
            {
                advancedBtn.Visibility = ViewStates.Gone;
                advanced1Btn.Visibility = ViewStates.Gone;
                simulateAdvancedBtn.Visibility = ViewStates.Gone;
            }

            return view;
        }

        /// <summary>
        /// Unlike the set buttons below, the simulate handlers do not call RefreshScreen, so the
        /// screen is not refreshed from here after a simulated purchase.
        /// </summary>
        void SimulateEditorBtn_Click(object sender, System.EventArgs e)
        {
            SubscriptionsManager.Instance.SimulatePurchase(Subscription.Types.Editor);
            Toast.MakeText(this.Activity, "Simulating Complete Editor purchase", ToastLength.Long).Show();
        }

        void SimulateAdvancedBtn_Click(object sender, System.EventArgs e)
        {
            SubscriptionsManager.Instance.SimulatePurchase(Subscription.Types.AdvancedView);
            Toast.MakeText(this.Activity, "Simulating Advanced-Viewer purchase", ToastLength.Long).Show();
        }

        void CrashBtn_Click(object sender, System.EventArgs e)
        {
            // The exception is thrown from the click handler and is not caught in this class.
            throw new System.Exception("Test crash");
        }

        void EditorBtn_Click(object sender, System.EventArgs e)
        {
            // The expiry is seven days after the tap in local time; for example, a tap at 09:00 on
            // a Monday gives an expiry of 09:00 the next Monday. RefreshScreen(false) then redraws
            // the app for the new tier.
            SubscriptionsManager.Instance.SetSubscription(Subscription.Types.Editor, System.DateTime.Now.AddDays(7));
            Toast.MakeText(this.Activity, "Complete Editor subscription activated!", ToastLength.Short).Show();
            AppActivity.PhoneActivity.RefreshScreen(false);
        }

        void FreeBtn_Click(object sender, System.EventArgs e)
        {
            // The free tier is given DateTime.MinValue as its date, the earliest value the type
            // can hold.
            SubscriptionsManager.Instance.SetSubscription(Subscription.Types.Free, System.DateTime.MinValue);
            Toast.MakeText(this.Activity, "Free subscription activated!", ToastLength.Short).Show();
            AppActivity.PhoneActivity.RefreshScreen(false);
        }

        void AdvancedBtn_Click(object sender, System.EventArgs e)
        {
            SubscriptionsManager.Instance.SetSubscription(Subscription.Types.AdvancedView, System.DateTime.Now.AddDays(7));
            Toast.MakeText(this.Activity, "Advanced-Viewer subscription activated!", ToastLength.Short).Show();
            AppActivity.PhoneActivity.RefreshScreen(false);
        }

        void Advanced1Btn_Click(object sender, System.EventArgs e)
        {
            // Same tier as the advanced button, but the expiry is one minute after the tap.
            SubscriptionsManager.Instance.SetSubscription(Subscription.Types.AdvancedView, System.DateTime.Now.AddMinutes(1));
            Toast.MakeText(this.Activity, "Advanced-Viewer (1 minute) activated!", ToastLength.Short).Show();
            AppActivity.PhoneActivity.RefreshScreen(false);
        }

        public override void OnResume()
        {
            // Forces a full garbage collection each time this fragment resumes, before the base
            // OnResume runs.
            System.GC.Collect(); //FRM cleanup
            base.OnResume();
        }
    }

    /// <summary>
    /// Help screen with three actions: online help, the subscription or registration screen chosen
    /// by platform, and the about dialog.
    /// </summary>
    public class HelpTabFragment : Fragment
    {
        Button onlineHelpButton;
        Button subscriptionsButton;
        Button aboutButton;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.HelpTabFragment, container, false);

            this.onlineHelpButton = view.FindViewById<Button>(Resource.Id.onlineHelpButton);
            this.subscriptionsButton = view.FindViewById<Button>(Resource.Id.subscriptionsButton);
            this.aboutButton = view.FindViewById<Button>(Resource.Id.aboutButton);

            this.onlineHelpButton.Click -= this.OnlineHelpButton_Click;
            this.onlineHelpButton.Click += this.OnlineHelpButton_Click;

            this.subscriptionsButton.Click -= this.SubscriptionsButton_Click;
            this.subscriptionsButton.Click += this.SubscriptionsButton_Click;

            this.aboutButton.Click -= this.AboutButton_Click;
            this.aboutButton.Click += this.AboutButton_Click;

            // The label is chosen by the same IsUniversal test that SubscriptionsButton_Click
            // uses, so the text always matches the screen the button opens.
            if (AppActivity.IsUniversal)
            {
                this.subscriptionsButton.Text = AppActivity.Internationalize("kLicense_Register");
            }
            else 
            {
                this.subscriptionsButton.Text = AppActivity.Internationalize("kSubscription_MAC_Subscriptions");
            }

            return view;
        }

        void OnlineHelpButton_Click(object sender, System.EventArgs e)
        {
            // An ACTION_VIEW intent for the help URI lets Android pick the app that opens it,
            // usually a browser.
            this.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(AppActivity.HelpUrl)));
        }

        void SubscriptionsButton_Click(object sender, System.EventArgs e)
        {
            if (AppActivity.IsUniversal)
            {
                // On the universal platform a static register dialog is shown instead of the
                // subscriptions dialog fragment.
                Subscriptions.Universal_Platform_Subscriptions.RegisterDialog.Show();
            }
            else
            {
                var fragment = new SubscriptionsDialog();
                // The dialog fragment is shown through this fragment's fragment manager under the
                // tag "Subscriptions Dialog".
                fragment.Show(this.FragmentManager, "Subscriptions Dialog");
            }
        }

        void AboutButton_Click(object sender, System.EventArgs e)
        {
            ProjectViewer_android.Classes.Dialogs.AboutDialog.Show();
        }

        public override void OnResume()
        {
            // Forces a full garbage collection each time this screen resumes, before the base
            // OnResume runs.
            System.GC.Collect(); //FRM cleanup
            base.OnResume();
        }
    }
}
