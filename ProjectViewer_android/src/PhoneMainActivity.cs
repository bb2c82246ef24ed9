/*
 * Hosts the phone interface in one content frame and ties it to the shared state in AppActivity.
 * OnCreate registers the activity with AppActivity and ScreensManager and builds the backstage and
 * views fragments once. It then opens a file handed over in the "open-file" extra, recovers an
 * unsaved file, or loads the starter project. ShowScreen swaps the frame's fragment and records
 * PhoneScreen, which OnBackPressed and RefreshScreen read. The filter and table methods change the
 * active view data of AppActivity.MPPFile, and a chosen global item with a negative ID is
 * renumbered in the project.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.Content;
using ValdeTra.Mpp;
using Filter = ValdeTra.Mpp.Filter;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Fragments.Phone;
using ProjectViewer_android.Classes.Fragments.Phone.Content;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using ProjectViewer_android.Classes.Utils.GoogleSignIn;
using System.Collections.Generic;
using System.IO;

namespace ProjectViewer_android
{
    /// <summary>
    /// The phone's main activity: one content frame that shows the loading screen, the backstage
    /// (file menu) or the views screen.
    /// </summary>
    [Activity(Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
    public class PhoneMainActivity : Activity
    {
        /// <summary>
        /// PhoneScreen starts as None, the first value, so the first ShowScreen call for any other
        /// screen always switches.
        /// </summary>
        public enum PhoneScreens
        {
            None,
            Loading,
            Backstage,
            Views
        }

        /// <summary>
        /// Built in OnCreate over the recent-projects list held by AppActivity.appActivity.
        /// </summary>
        public ProjectViewer_android.Classes.Adapters.OpenRecentProjectsAdapter openedProjectsListAdapter;

        /// <summary>
        /// The filters and tables listed in the views' menus, by name, for the active view's item
        /// type (filled by GetShownFilter and InitTable).
        /// </summary>
        public SortedList<string, Filter> taskFilters = new SortedList<string, Filter>();
        public SortedList<string, Filter> resourceFilters = new SortedList<string, Filter>();
        public SortedList<string, Table> taskTables = new SortedList<string, Table>();
        public SortedList<string, Table> resourceTables = new SortedList<string, Table>();

        /// <summary>
        /// Set only by ShowScreen, before the fragment transaction is committed.
        /// </summary>
        public PhoneScreens PhoneScreen { get; private set; }
        public LoadingFragment LoadingScreen => ScreensManager.Instance.LoadingScreen;
        public BackstageFragment BackstageScreen { get; private set; }
        public ViewsFragment ViewsScreen { get; private set; }

        public bool IsContextMenuOpened { get; set; }

        protected override void OnNewIntent(Intent intent)
        {
            // Any intent whose URI scheme is a prefix of the sign-in redirect URI completes the
            // Google sign-in; every other intent goes to the base class.
            if (intent.Data != null && !string.IsNullOrEmpty(intent.Data.Scheme) &&
                    SignInWithGoogleUtils.REDIRECT_URI.StartsWith(intent.Data.Scheme))
            {
                SignInWithGoogleUtils.OnAuthorizationResponse(intent.Data);
            }
            else
            {
                base.OnNewIntent(intent);
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ProjectViewer_android.Classes.AndroidHelper.Application.Initialize(this);

            AppActivity.PhoneActivity = this;
            base.OnCreate(savedInstanceState);

            LicenseManager.Initialize();

            SetContentView(Resource.Layout.phone_main);

            // ScreensManager gets the activity before any screen is shown, and LoadingScreen is
            // read from it.
            ScreensManager.Instance.Activity = this;
            BackstageScreen = new BackstageFragment();
            ViewsScreen = new ViewsFragment();

            // AppActivity.appActivity must already exist here, because its recent-projects list is
            // read directly.
            openedProjectsListAdapter = new ProjectViewer_android.Classes.Adapters.OpenRecentProjectsAdapter(this, AppActivity.appActivity.backstageOpenRecentProjectsList);

            AppActivity.InitClouds();

            // Asks for both storage permissions when either one is missing. The request does not
            // wait for an answer, so the checks below see the permission state from before any
            // reply.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                AppActivity.RequestReadAndWriteExternalStoragePermission();
            }

            // As on the tablet: a file sent by another app is opened, otherwise unsaved work is
            // recovered or the starter project is loaded.
            Bundle extras = Intent.GetBundleExtra("open-file");
            // A file extra is opened only when read permission is already granted. A file extra
            // without that permission fails both tests and falls to the last branch, which loads
            // the starter project.
            if (extras != null && !string.IsNullOrEmpty(extras.GetString("file"))
                && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
            {
                Android.Net.Uri uriFile = Android.Net.Uri.Parse(extras.GetString("file"));
                // The last argument marks a URI ending in .xml, in any case, as XML: for example,
                // ".../Plan.XML" gives true. After the load, the subscription expiry is checked.
                AppActivity.LoadFile(new StreamReader(ContentResolver.OpenInputStream(uriFile)).BaseStream, AppActivity.appActivity.GetFileName(uriFile), uriFile, false, false, () => { UPSHelper.CheckIfExpired(); }, uriFile.ToString().ToLower().EndsWith(".xml"));
            }
            else if (extras == null || string.IsNullOrEmpty(extras.GetString("file")))
            {
                // A recovered stream loads with an empty name and no location. LoadStarterProject
                // is passed as the second callback.
                AppActivity.RecoverUnsavedFile((fs) =>
                {
                    AppActivity.LoadFile(fs, "", null, true, false, () => { UPSHelper.CheckIfExpired(); });
                }, LoadStarterProject);
            }
            else
            {
                LoadStarterProject();
            }
        }

        private void LoadStarterProject()
        {
            // The asset name uses the lower-cased short language: for example, a ShortLanguage of
            // "EN" opens InitResources/starten.dat, and the project is named Project1.
            AppActivity.LoadFile(Assets.Open($"InitResources/start{AppActivity.lang.ShortLanguage.ToLower()}.dat"), "Project1", null, true, true, () => { UPSHelper.CheckIfExpired(); });
        }

        protected override void OnDestroy()
        {
            ProjectViewer_android.Classes.Utils.PMOHelper.Disconnect();

            SubscriptionsManager.Instance.Cleanup();

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // The menu returns to the views; elsewhere, as on the tablet, Back moves the task to
            // the background, so the open project stays loaded.
            if (PhoneScreen == PhoneScreens.Backstage)
                ShowScreen(PhoneScreens.Views);
            else
                AppActivity.appActivity.MoveTaskToBack(true);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Writes the recovery file each time the system saves this activity's state, before
            // the base call.
            AppActivity.SaveRecoveryFile();

            base.OnSaveInstanceState(outState);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The subscription manager sees every result, including those not Ok, before the file
            // requests below are handled.
            SubscriptionsManager.Instance.HandleActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case AppActivity.RequestCodes.OpenFileFromDevice:
                        AppActivity.OpenProjectFromDevice(data, () => { });
                        break;
                    case AppActivity.RequestCodes.NewFromExistingFile:
                        // A new project made from an existing file has its CurrentFileLocation
                        // cleared in the callback, so it has no location of its own.
                        AppActivity.OpenProjectFromDevice(data, () => { AppActivity.CurrentFileLocation = null; });
                        break;
                }
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            ProjectViewer_android.Classes.AndroidHelper.Application.OnScreenConfigurationChanged(newConfig);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == AppActivity.REQUEST_READ_EXTERNAL_STORAGE || requestCode == AppActivity.REQUEST_WRITE_EXTERNAL_STORAGE)
            {
                // A single-permission request counts as granted only with exactly one granted
                // result. An empty result array, as from an interrupted request, shows the denial
                // toast.
                if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
                {
                    AppActivity.OnPermissionCallback?.Invoke();
                }
                else
                {
                    Toast.MakeText(this, requestCode == AppActivity.REQUEST_READ_EXTERNAL_STORAGE ? Resource.String.permission_read_external_storage_denied : Resource.String.permission_write_external_storage_denied, ToastLength.Short).Show();
                }
            }
            else if (requestCode == AppActivity.REQUEST_READ_AND_WRITE_EXTERNAL_STORAGE)
            {
                // For the combined request, the permissions are checked again instead of read from
                // grantResults. When both are granted, no toast is shown and OnPermissionCallback
                // is not invoked.
                bool canRead = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted;
                bool canWrite = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted;
                if (!canRead && !canWrite)
                {
                    Toast.MakeText(this, Resource.String.permission_write_read_external_storage_denied, ToastLength.Short).Show();
                }
                else if (!canRead)
                {
                    Toast.MakeText(this, Resource.String.permission_read_external_storage_denied, ToastLength.Short).Show();
                }
                else if (!canWrite)
                {
                    Toast.MakeText(this, Resource.String.permission_write_external_storage_denied, ToastLength.Short).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }

            // The callback is cleared after every result, including other request codes, so a
            // stored callback never runs for a later request.
            AppActivity.OnPermissionCallback = null;
        }

        protected override void OnPause()
        {
            base.OnPause();
            AppActivity.appActivity.IsPaused = true;
        }

        protected override void OnResume()
        {
            base.OnResume();

            AppActivity.appActivity.IsPaused = false;

            // Runs the actions queued in RunOnUiThreadHelper, after IsPaused has been cleared.
            AppActivity.RunOnUiThreadHelper.ExecuteQueuedActions();

            // Any Google sign-in request still pending when the activity resumes is cancelled.
            SignInWithGoogleUtils.CancelPendingRequest();
        }

        /// <summary>
        /// Switch to the specified screen content
        /// </summary>
        public void ShowScreen(PhoneScreens screen)
        {
            // Asking for the screen already shown does nothing, so no fragment transaction is
            // repeated.
            if (PhoneScreen == screen)
                return;

            // Even None is recorded, although it starts no transaction and leaves the current
            // content in the frame.
            PhoneScreen = screen;
            switch (screen)
            {
                case PhoneScreens.Loading:
                    // The loading screen is shown through ScreensManager, not by a transaction
                    // here.
                    ScreensManager.Instance.ShowLoading();
                    break;
                case PhoneScreens.Backstage:
                    // Replace swaps the content frame's fragment, and the same BackstageScreen
                    // instance is reused on every switch.
                    FragmentManager.BeginTransaction().Replace(Resource.Id.MainActivityContent_FrameLayout, BackstageScreen).Commit();
                    break;
                case PhoneScreens.Views:
                    FragmentManager.BeginTransaction().Replace(Resource.Id.MainActivityContent_FrameLayout, ViewsScreen).Commit();
                    break;
            }
        }

        public void ShowBackstage(BackstageFragment.BackstageTabs tab)
        {
            // The tab is set before the switch. If the backstage is already shown, ShowScreen
            // returns at once and only CurrentTab changes.
            BackstageScreen.CurrentTab = tab;
            ShowScreen(PhoneScreens.Backstage);
        }

        public void ShowView(ViewsFragment.Views view)
        {
            // The view is set before the switch. If the views screen is already shown, only
            // CurrentView changes.
            ViewsScreen.CurrentView = view;
            ShowScreen(PhoneScreens.Views);
        }

        public void EnableMoreOptions(bool value)
        {
            ViewsScreen.EnableMoreOptions(value);
        }

        public void SetViewSubtitle(string subtitle)
        {
            ViewsScreen.SubTitle = subtitle;
        }

        public void RefreshScreen(bool dataChanged = false)
        {
            // Only an editable file is marked as changed.
            if (dataChanged && AppActivity.CanEdit)
            {
                AppActivity.ChangesWereMade = true;
            }

            // The views fragment is refreshed only while it is shown, but the refreshable views
            // are refreshed on every screen.
            if (PhoneScreen == PhoneScreens.Views)
            {
                ViewsScreen.Refresh();
            }

            RefreshableViewsManager.Instance.RefreshViews(null);
        }

        /// <summary>
        /// Collects the menu filters (ShowInMenu) of both item types, sorted by name.
        /// </summary>
        public void GetShownFilter()
        {
            // Both lists are rebuilt from scratch. When two filters share a name, the indexer
            // keeps the later one.
            taskFilters.Clear();
            resourceFilters.Clear();
            foreach (Filter filter in AppActivity.MPPFile.Filters)
            {
                if (!filter.ShowInMenu)
                    continue;

                // Filters of any other type are left out of both lists.
                if (filter.Type == ClassType.Task)
                    taskFilters[filter.Name] = filter;
                else if (filter.Type == ClassType.Resource)
                    resourceFilters[filter.Name] = filter;
            }
        }

        /// <summary>
        /// Collects the menu tables (ShowInMenu), split by ResourceFlag, sorted by name.
        /// </summary>
        public void InitTable()
        {
            taskTables.Clear();
            resourceTables.Clear();
            foreach (Table table in AppActivity.MPPFile.Tables)
            {
                if (!table.ShowInMenu)
                    continue;

                // ResourceFlag decides the list, so every shown table lands in exactly one of the
                // two.
                if (table.ResourceFlag)
                    resourceTables[table.Name] = table;
                else
                    taskTables[table.Name] = table;
            }
        }

        /// <summary>
        /// Looks the filter up by name and the active view's item type. A filter that requests
        /// values opens the values dialog; any other is applied at once.
        /// </summary>
        public void SwitchToFilter(string filterName)
        {
            foreach (Filter filter in AppActivity.MPPFile.Filters)
            {
                // Filter type and view item type are compared as integers. The first match wins,
                // and if nothing matches, nothing happens.
                if (filter.Name == filterName && (int)filter.Type == (int)AppActivity.MPPFile.ActiveViewData.ItemsType)
                {
                    if (filter.RequestValues)
                    {
                        // The values dialog takes over here; setting and copying the filter are
                        // not done in this method.
                        new ProjectViewer_android.Classes.Dialogs.Filter.FilterValuesDialog(new FilterValues(filter, AppActivity.MPPFile), this, false).Show(FragmentManager, null);
                        return;
                    }

                    SetFilterAndRefresh(filter);
                    // Copies the filter now set on the active view, so a global filter gets its
                    // project ID only after it is applied.
                    CopyFilter(AppActivity.MPPFile.ActiveViewData.Filter);
                    return;
                }
            }
        }

        /// <summary>
        /// Looks the table up by name and the active view's kind; a different table becomes the
        /// active view's table and the items are shown again.
        /// </summary>
        public void SwitchToTable(string tableName)
        {
            // Stays null when no table matches. Null then differs from a set table, so the name is
            // still stored and the items are resorted.
            Table table = null;
            foreach (Table t in AppActivity.MPPFile.Tables)
            {
                // A table matches when its ResourceFlag equals whether the view shows resources;
                // for example, a task view searches only tables whose ResourceFlag is false.
                if (t.Name == tableName && t.ResourceFlag == (AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Resource))
                {
                    table = t;
                    break;
                }
            }

            // This is a reference comparison, so picking the table already shown does no work.
            if (table != AppActivity.MPPFile.ActiveViewData.Table)
            {
                AppActivity.MPPFile.ActiveViewData.TableName = tableName;
                // Called after TableName changes, and before the items are sorted and filtered
                // again.
                AppActivity.MPPFile.ActiveViewData.SetRel(AppActivity.MPPFile);
                AppActivity.ResortRefilterAllItems();
                RefreshScreen();
                // The copy happens after the refresh, so the table's ID may change only after the
                // view has been shown.
                CopyTable(table);
            }
        }

        public static void SetFilterAndRefresh(Filter filter)
        {
            // Both the object and its name are stored. The filter must not be null, because its
            // Name is read.
            AppActivity.MPPFile.ActiveViewData.Filter = filter;
            AppActivity.MPPFile.ActiveViewData.FilterName = filter.Name;
            AppActivity.PhoneActivity.RefreshScreen();
        }

        /// <summary>
        /// A filter with a negative ID (one from the global file) gets the next free ID of the
        /// project, and a copy with the negative ID takes its place in the global file.
        /// </summary>
        public static void CopyFilter(Filter filter)
        {
            if (filter != null && filter.ID < 0)
            {
                Filter copy = (Filter)filter.Clone();
                // The new ID is one above the largest project filter ID and at least 1; for
                // example, IDs 2, 5 and -3 give 6.
                int ID = 1;
                foreach (Filter f in AppActivity.MPPFile.Filters)
                {
                    if (ID <= f.ID)
                        ID = f.ID + 1;
                }

                // The original object, which is the one set on the view, takes the positive ID,
                // while the clone keeps the negative ID for the global list.
                filter.ID = ID;
                // Contains is checked before Remove, so a filter missing from the global list only
                // gets its new ID.
                if (AppActivity.MPPFile.Global.Filters.Contains(filter))
                {
                    AppActivity.MPPFile.Global.Filters.Remove(filter);
                    AppActivity.MPPFile.Global.Filters.Add(copy);
                }
            }
        }

        private static void CopyTable(Table table)
        {
            // Uses the same numbering and global-list swap as CopyFilter, applied to tables.
            if (table != null && table.ID < 0)
            {
                Table copy = (Table)table.Clone();
                int ID = 1;
                foreach (Table t in AppActivity.MPPFile.Tables)
                {
                    if (ID <= t.ID)
                        ID = t.ID + 1;
                }

                table.ID = ID;
                if (AppActivity.MPPFile.Global.Tables.Contains(table))
                {
                    AppActivity.MPPFile.Global.Tables.Remove(table);
                    AppActivity.MPPFile.Global.Tables.Add(copy);
                }
            }
        }
    }
}
