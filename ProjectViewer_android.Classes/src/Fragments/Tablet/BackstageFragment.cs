/*
 * Shows the tablet backstage menu: a column of buttons, where each tab button swaps its own child
 * fragment into a shared container and gets a highlighted background. OnCreateView finds the
 * buttons, hides some based on AppActivity flags and the SDK level, and fills a table that maps
 * each BackstageTabs value to a show action. The CurrentTab setter and OnResume both run actions
 * from that table, so the table must be filled before either is used. The back and options buttons
 * return to the views screen instead of opening a tab.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.Fragments.Backstage;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage;
using ProjectViewer_android.Classes.Fragments.Tablet.Backstage;
using View = Android.Views.View;
using BackstageTabs = ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage.BackstageFragment.BackstageTabs;

namespace ProjectViewer_android.Classes.Fragments.Tablet
{
    public class BackstageFragment : Fragment
    {
        /// <summary>
        /// Filled only by AddBackstageTab during OnCreateView. Lookups here assume the key is
        /// present: a tab that was never registered, such as None, throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<BackstageTabs, System.Action> _backstageShowActions =
            new Dictionary<BackstageTabs, System.Action>();

        /// <summary>
        /// Show actions write this backing field directly, so a click stores the tab without going
        /// back through the setter's lookup.
        /// </summary>
        private BackstageTabs _currentTab;

        private ImageView backBtn;
        private Button newBtn;
        private Button openBtn;
        private Button saveBtn;
        private Button saveAsBtn;
        private Button debugBtn;
        private Button optionsBtn;
        private Button printBtn;
        private Button shareBtn;
        private Button exportBtn;
        private Button accountBtn;
        
        public BackstageTabs CurrentTab {
            get => _currentTab;
            // Before the fragment is added, the value is only stored; OnResume later shows it
            // through ShowCurrentTabFragment.
            set
            {
                _currentTab = value;
                if (IsAdded)
                    _backstageShowActions[value]();   
            }
        } 
        
        /// <summary>
        /// The last highlighted button, kept so ShowFragment can clear its background when another
        /// tab is chosen.
        /// </summary>
        private Button CurrentBtn { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.content_backstage_mainMenu, container, false);

            backBtn = rootView.FindViewById<ImageView>(Resource.Id.content_backstage_greenArrowCircle);
            newBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_new);
            openBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_open);
            saveBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_save);
            saveAsBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_saveAs);
            debugBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_debug);
            optionsBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_options);
            printBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_print);
            shareBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_share);
            exportBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_export);
            accountBtn = rootView.FindViewById<Button>(Resource.Id.content_backstage_actionButtons_account);
            
            // The account tab only exists in universal mode.
            accountBtn.Visibility = AppActivity.IsUniversal ? ViewStates.Visible : ViewStates.Gone;

            debugBtn.Visibility = ViewStates.Gone;

            // API level 19 added the Android printing framework, so the print button is hidden on
            // older devices.
            if ((int) Android.OS.Build.VERSION.SdkInt < 19)
                printBtn.Visibility = ViewStates.Gone;

            // In universal Project Viewer mode the file-editing tabs New, Save and Save As are
            // hidden.
            if (AppActivity.IsUniversal && AppActivity.IsProjectViewer)
            {
                newBtn.Visibility = ViewStates.Gone;
                saveBtn.Visibility = ViewStates.Gone;
                saveAsBtn.Visibility = ViewStates.Gone;
            }
            
            // Every tab is registered, including hidden ones such as Debug, so any tab can still
            // be selected through CurrentTab.
            AddBackstageTab(BackstageTabs.New, newBtn, () => new NewTabFragment());
            AddBackstageTab(BackstageTabs.Open, openBtn, () => new Backstage.OpenFragment());
            AddBackstageTab(BackstageTabs.Save, saveBtn, () => new SaveTabFragment());
            AddBackstageTab(BackstageTabs.SaveAs, saveAsBtn, () => new SaveAsTabFragment());
            AddBackstageTab(BackstageTabs.Print, printBtn, () => new PrintTabFragment());
            AddBackstageTab(BackstageTabs.Share, shareBtn, () => new ShareTabFragment());
            AddBackstageTab(BackstageTabs.Export, exportBtn, () => new ExportTabFragment());
            AddBackstageTab(BackstageTabs.Account, accountBtn, () => new AccountTabFragment());
            AddBackstageTab(BackstageTabs.Debug, debugBtn, () => new DebugFragment());

            // Only the first creation defaults to Open; a tab set earlier is kept. The fragment is
            // already added at this point, so the setter shows Open straight away, and OnResume
            // replaces it again.
            if (CurrentTab == BackstageTabs.None)
                CurrentTab = BackstageTabs.Open;
            return rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            if ((int) Android.OS.Build.VERSION.SdkInt < 19)
                printBtn.Visibility = ViewStates.Gone;

            SetLanguage();
            SetupCallbacks();
        }

        public override void OnResume()
        {
            // Forces a full garbage collection on every resume.
            GC.Collect();
            
            base.OnResume();
            // Each resume builds a new instance of the current tab's fragment through its factory,
            // so tab contents are rebuilt fresh each time.
            ShowCurrentTabFragment();

            if (AndroidHelper.Application.IsTablet && AppActivity.IsUniversal)
            {
                // The null-conditional call skips the sign-in view when it has not been created.
                TabletMainActivity.SignInTopView?.Show();
            }
        }

        private void SetLanguage()
        {
            newBtn.Text = AppActivity.Internationalize("kFile_New");
            openBtn.Text = AppActivity.Internationalize("kFile_Open");
            saveBtn.Text = AppActivity.Internationalize("kFile_Save");
            saveAsBtn.Text = AppActivity.Internationalize("kFile_SaveAs");
            // Removes every '.' from the localized label, so a text such as "Print..." becomes
            // "Print".
            printBtn.Text = AppActivity.Internationalize("kFile_Print").Replace(".", "");
            shareBtn.Text = AppActivity.Internationalize("kFile_Share");
            exportBtn.Text = AppActivity.Internationalize("kFile_Export");
            accountBtn.Text = AppActivity.Internationalize("kFile_Connect");
            optionsBtn.Text = AppActivity.Internationalize("kFile_Options");
        }

        private void SetupCallbacks()
        {
            // Unsubscribing first keeps one handler per button even when OnViewCreated runs more
            // than once on the same views.
            backBtn.Click -= BackBtn_Click;
            backBtn.Click += BackBtn_Click;
            optionsBtn.Click -= OptionsBtn_Click;
            optionsBtn.Click += OptionsBtn_Click;
        }

        /// <summary>
        /// Depends on OnCreateView having run, because printBtn is assigned there.
        /// </summary>
        public void EnablePrint(bool value = true) => printBtn.Enabled = value;

        private void BackBtn_Click(object sender, EventArgs e) =>
            AppActivity.TabletActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);

        /// <summary>
        /// Switches to the views screen first, then opens the options dialog over it using this
        /// fragment's FragmentManager.
        /// </summary>
        private void OptionsBtn_Click(object sender, EventArgs e)
        {
            AppActivity.TabletActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);
            new OptionsDialog(
                AppActivity.MPPFile, (Activity) AppActivity.TabletActivity, AppActivity.Settings).Show(FragmentManager,
                "Options Dialog");
        }

        /// <summary>
        /// Wraps the tab switch in a closure shared by the button click and the lookup table.
        /// Because createFragment runs on each show, every click creates a new fragment, and
        /// registering the same tab again replaces its action in the table.
        /// </summary>
        private void AddBackstageTab(
            BackstageTabs tab,
            Button button,
            Func<Android.App.Fragment> createFragment)
        {
            System.Action show = () =>
            {
                this._currentTab = tab;
                this.ShowFragment(button, createFragment());
            };
            button.Click += (a, b) => show();
            this._backstageShowActions[tab] = show;
        }

        /// <summary>
        /// Clears the previous button's highlight, highlights the new one, and swaps the
        /// container's content to f. A null btn still swaps the fragment but highlights nothing.
        /// </summary>
        private void ShowFragment(Button btn, Android.App.Fragment f)
        {
            if (CurrentBtn != null)
            {
                CurrentBtn.SetBackgroundResource(Android.Resource.Color.Transparent);
            }
            
            if (btn != null)
            {
                btn.SetBackgroundResource(Resource.Drawable.backstage_action_buttons);
                btn.Selected = true;
            }


            CurrentBtn = btn;
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            // Replace removes whatever fragment is in the container, so only one tab's content is
            // shown at a time.
            transaction.Replace(Resource.Id.content_backstage_fragmentContainer, f);
            transaction.Commit();
        }

        private void ShowCurrentTabFragment() => _backstageShowActions[_currentTab]();
    }
}
