/*
 * Landscape tablet host activity that wires the shared AppActivity state to itself, builds the
 * loading, backstage and views fragments once, and loads a project at startup: a file URI passed
 * in the "open-file" extra, a recovered unsaved file, or a bundled start template for the current
 * language. ShowScreen swaps those fragments into one container, and RefreshScreen,
 * OnSelectAllClick and RefreshButtonsEnabledState reach ViewsScreen only while the Views screen is
 * shown. Activity results go in turn to subscriptions, open-from-device, export handlers and
 * ActivityResultsHelper. Permission callbacks stored in AppActivity are invoked once and then
 * cleared. Static helpers place popovers, fill the clipboard, and open the recurring task and zoom
 * dialogs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Content.Res;
using Android.Runtime;
using Android.Text;
using Android.Net;
using Android.Service.Wallpaper;
using Android.Webkit;

using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Fragments.Phone;
using ProjectViewer_android.Classes.Utils;
using ProjectViewer_android.Classes.Utils.GoogleSignIn;
using ProjectViewer_android.Classes.Fragments.Tablet;
using ProjectViewer_android.Classes.License;

using ValdeTra;
using ValdeTra.Support;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ValdeTra.support;
using ValdeTra.support.CopyPasteCutDelete;
using ValdeTra.src.support.Global.FileUtilties;
using ValdeTra.src.support.Tracking;

using AndroidX.Core.App;
using AndroidX.Core.Content;

using Debug = System.Diagnostics.Debug;
using Math = System.Math;
using Uri = Android.Net.Uri;
using File = Java.IO.File;
using Rect = Android.Graphics.Rect;
using String = System.String;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using ProjectViewer_android.Classes.Views;
using ProjectViewer_android.Classes.Views.GanttChartView;
using static ProjectViewer_android.Classes.AndroidHelper.Application;
using AlveTra.GridControl;
using AlveTra.Screens;

namespace ProjectViewer_android
{
    /// <summary>
    /// Orientation is fixed to landscape, and AdjustResize makes the window resize when the soft
    /// keyboard appears.
    /// </summary>
    [Activity(Label = "ProjectViewer Android Tablet", Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class TabletMainActivity : Activity
    {
        /// <summary>
        /// Built in OnCreate over AppActivity.appActivity.backstageOpenRecentProjectsList.
        /// </summary>
        public OpenRecentProjectsAdapter openedProjectsListAdapter;
        /// <summary>
        /// Screen currently placed in the fragment container; ShowScreen compares against it and
        /// does nothing when the requested screen is already set.
        /// </summary>
        public PhoneMainActivity.PhoneScreens PhoneScreen { get; private set; }
        public LoadingFragment LoadingScreen { get; private set; }
        public BackstageFragment BackstageScreen { get; private set; }
        public ViewsFragment ViewsScreen { get; private set; }
        public static bool IsRedo { get; set; }
        public static bool IsUndo { get; set; }

        /// <summary>
        /// Static, and null in non-universal builds, so callers must check it before use.
        /// </summary>
        public static SignInTopView SignInTopView { get; private set; }

        protected override void OnNewIntent(Intent intent)
        {
            // Handles the sign-in redirect: the intent counts as a redirect when REDIRECT_URI
            // begins with the incoming scheme. For example, a scheme of "myapp" matches
            // "myapp:/callback". Any other intent goes to the base handler.
            if (intent.Data != null && !String.IsNullOrEmpty(intent.Data.Scheme) &&
                SignInWithGoogleUtils.REDIRECT_URI.StartsWith(intent.Data.Scheme))
            {
                var uri = intent.Data;
                SignInWithGoogleUtils.OnAuthorizationResponse(uri);
            }
            else
            {
                base.OnNewIntent(intent);
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // Application and AppActivity.TabletActivity are set before base.OnCreate, so code
                // reached through AppActivity during the rest of startup finds this activity.
                Application.Initialize(this);
                AppActivity.TabletActivity = this;

                base.OnCreate(savedInstanceState);

                LicenseManager.Initialize();

                SetContentView(Resource.Layout.tablet_layout_main);

                // The sign-in bar is looked up only in universal builds.
                if (AppActivity.IsUniversal) SignInTopView = FindViewById<SignInTopView>(Resource.Id.signUpInTopLayout);
                else SignInTopView = null;

                // The three fragments are created once here and reused by ShowScreen, which is not
                // called here.
                LoadingScreen = new LoadingFragment();
                BackstageScreen = new BackstageFragment();
                ViewsScreen = new ViewsFragment();

                openedProjectsListAdapter = new OpenRecentProjectsAdapter(this, AppActivity.appActivity.backstageOpenRecentProjectsList);

                // DrawsSystemBarBackgrounds must be set and TranslucentStatus cleared for the
                // status bar colour set below to take effect; that call is guarded for API 21 and
                // above.
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                if ((int)Build.VERSION.SdkInt >= 21)
                    Window.SetStatusBarColor(Classes.AndroidHelper.Compatibility.Context.GetColor(this, Resource.Color.splash_screen_layout));

                AppActivity.InitClouds();

                // The permission request is asynchronous, so the project load below goes ahead
                // without waiting for its result, which arrives in OnRequestPermissionsResult.
                if (!PermissionsHelper.CanReadWriteExternalStorage())
                {
                    PermissionsHelper.RequestReadAndWriteExternalStoragePermission();
                }

                // A project file can be passed as a URI string under the "file" key of the
                // "open-file" bundle extra; a missing bundle or an empty string means no file was
                // passed.
                var bundle = this.Intent.GetBundleExtra("open-file");
                if (bundle == null || string.IsNullOrEmpty(bundle.GetString("file")))
                {
                    // With no file requested, the first callback loads the recovered stream as a
                    // temporary file with an empty name, and the second loads the start template
                    // instead.
                    AppActivity.RecoverUnsavedFile((FileStream fs) =>
                                                   {
                                                       AppActivity.LoadFile(fs,  String.Empty, null, pTmpFile: true, processAsChangesAlreadyMade: false, afterLoadCallback: UPSHelper.CheckIfExpired, isOpeningFromFile: false);
                                                   },
                                                   () =>
                                                   {
                                                       // The template path is built from the language code
                                                       // in lower case: "EN" gives
                                                       // "InitResources/starten.dat". The project is named
                                                       // "Project1", has no URI, and both flags are true.
                                                       AppActivity.LoadFile(this.Assets.Open("InitResources/start" + AppActivity.lang.ShortLanguage.ToLower() + ".dat", Access.Streaming), "Project1", null, true, true, afterLoadCallback: UPSHelper.CheckIfExpired, isOpeningFromFile: false);
                                                   }
                                                  );
                }
                else if (PermissionsHelper.CanReadFromExternalStorage())
                {
                    // The file is opened through ContentResolver, and its URI is passed along with
                    // the name from GetFileName.
                    var uri = Android.Net.Uri.Parse(bundle.GetString("file"));
                    AppActivity.LoadFile(new StreamReader(this.ContentResolver.OpenInputStream(uri)).BaseStream, AppActivity.appActivity.GetFileName(uri), uri, false, false, afterLoadCallback: UPSHelper.CheckIfExpired, isOpeningFromFile: false);
                }
                else
                {
                    // Without read permission, the requested file is not opened and the start
                    // template is loaded instead.
                    AppActivity.LoadFile(this.Assets.Open("InitResources/start" + AppActivity.lang.ShortLanguage.ToLower() + ".dat", Access.Streaming), "Project1", null, true, true, afterLoadCallback: UPSHelper.CheckIfExpired, isOpeningFromFile: false);
                }
            }
            catch (Exception e)
            {
                // The error is recorded and then rethrown, so a startup failure still ends the
                // activity.
                Tracking.TrackError(e, null);
                throw;
            }
        }

        protected override void OnDestroy()
        {
            // The helper connection and subscription resources are released before the base
            // teardown.
            PMOHelper.Disconnect();
            SubscriptionsManager.Instance.Cleanup();
            base.OnDestroy();
        }

        /// <summary>
        /// We want to move the app... We don't want to destroy it...
        /// </summary>
        public override void OnBackPressed()
        {
            //We want to move the app back if they click Back on The first Activity...
            AppActivity.appActivity.MoveTaskToBack(true);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The recovery file is written each time Android saves this activity's state.
            AppActivity.SaveRecoveryFile();

            base.OnSaveInstanceState(outState);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The subscriptions manager sees every result first, whatever its request code. Open
            // and export codes are then handled only on Result.Ok, and ActivityResultsHelper
            // receives every result at the end, including those already handled above.
            base.OnActivityResult(requestCode, resultCode, data);

            SubscriptionsManager.Instance.HandleActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case (int)ProjectOpenFromLocations.MS_Project:
                        AppActivity.OpenProjectFromDevice(data, () => { });
                        break;

                    case (int)ProjectOpenFromLocations.File_Explorer:
                        // Opening through the file explorer also clears CurrentFileLocation once
                        // the project is opened; opening from the MS_Project location passes an
                        // empty callback.
                        AppActivity.OpenProjectFromDevice(data, () => { AppActivity.CurrentFileLocation = null; });
                        break;
                }
            }

            switch (requestCode)
            {
                case (int)(OpenProcesses.ExportFileToPdf):
                    if (resultCode == Result.Ok)
                    {
                        // data.Data is the destination URI the user picked; each export case below
                        // works the same way for its own format.
                        AppActivity.ExportToPdf(data.Data);
                    }
                    break;

                case (int)(OpenProcesses.ExportFileToMpp):
                    if (resultCode == Result.Ok)
                    {
                        AppActivity.ExportToMpp(data.Data);
                    }
                    break;

                case (int)(OpenProcesses.ExportFileToXml):
                    if (resultCode == Result.Ok)
                    {
                        AppActivity.ExportToXml(data.Data);
                    }
                    break;

                case (int)(OpenProcesses.ExportFileToPng):
                    if (resultCode == Result.Ok)
                    {
                        AppActivity.ExportToPng(data.Data);
                    }
                    break;

                case (int)(OpenProcesses.ExportFileToExcel):
                    if (resultCode == Result.Ok)
                    {
                        AppActivity.ExportToExcel(data.Data);
                    }
                    break;
            }

            ActivityResultsHelper.HandleActivityResult(requestCode, resultCode, data);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            Application.OnScreenConfigurationChanged(newConfig);
        }

        public override void OnSaveInstanceState(Bundle outState, PersistableBundle outPersistentState)
        {
            // A garbage collection is forced before and after the base save;
            // OnRestoreInstanceState below does the same around the restore.
            GC.Collect();

            base.OnSaveInstanceState(outState, outPersistentState);

            GC.Collect();
        }

        public override void OnRestoreInstanceState(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            GC.Collect();

            base.OnRestoreInstanceState(savedInstanceState, persistentState);

            GC.Collect();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The read-code check is a separate if, so a read-code result also passes through the
            // chain below and reaches its else branch, which calls the base handler.
            if (requestCode == PermissionsHelper.READ_EXTERNAL_STORAGE_CODE)
            {
                // A grant is accepted only when exactly one result comes back and it is Granted;
                // otherwise a denial toast is shown and the callback is not run.
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    AppActivity.OnPermissionCallback?.Invoke();
                }
                else
                {
                    Toast.MakeText(this, Resource.String.readUsingStorageManagerPermissionDenied, ToastLength.Short).Show();
                }
            }

            if (requestCode == PermissionsHelper.WRITE_EXTERNAL_STORAGE_CODE)
            {
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    AppActivity.OnPermissionCallback?.Invoke();
                }
                else
                {
                    Toast.MakeText(this, Resource.String.storageManagerPermissionDenied, ToastLength.Short).Show();
                }
            }
            else if (requestCode == PermissionsHelper.READ_AND_WRITE_EXTERNAL_STORAGE_CODE)
            {
                // For the combined request, one toast names whatever was denied: both denied shows
                // the combined message, and one denied shows that one's message. Nothing is shown
                // when both are granted, and the pending callback is not invoked in this branch.
                if ((ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted) &&
                    (ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted))
                {
                    Toast.MakeText(this, Resource.String.readAndWritingStorageManagerPermissionDenied, ToastLength.Short).Show();
                }
                else if (ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    Toast.MakeText(this, Resource.String.readUsingStorageManagerPermissionDenied, ToastLength.Short).Show();
                }
                else if (ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    Toast.MakeText(this, Resource.String.storageManagerPermissionDenied, ToastLength.Short).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }

            // Cleared after every permission result, so a stored callback runs at most once.
            AppActivity.OnPermissionCallback = null;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // IsPaused tracks whether the activity is between OnPause and OnResume.
            AppActivity.appActivity.IsPaused = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            AppActivity.appActivity.IsPaused = false;

            // Actions queued in RunOnUiThreadHelper run each time the activity resumes.
            AppActivity.RunOnUiThreadHelper.ExecuteQueuedActions();

            //see: https://github.com/openid/AppAuth-Android
            SignInWithGoogleUtils.CancelPendingRequest();
        }

        public void ShowScreen(PhoneMainActivity.PhoneScreens screen)
        {
            // PhoneScreen is updated before the switch. A screen value with no case leaves the
            // fragment null, so an empty transaction is committed and the old fragment stays
            // shown.
            if (PhoneScreen != screen)
            {
                PhoneScreen = screen;
                FragmentTransaction transaction = FragmentManager.BeginTransaction();

                Fragment screenFragment = null;
                switch (screen)
                {
                    case PhoneMainActivity.PhoneScreens.Loading:
                        screenFragment = LoadingScreen;
                        break;
                    case PhoneMainActivity.PhoneScreens.Backstage:
                        screenFragment = BackstageScreen;
                        break;
                    case PhoneMainActivity.PhoneScreens.Views:
                        screenFragment = ViewsScreen;
                        break;
                }

                if (screenFragment != null)
                    transaction.Replace(Resource.Id.tablet_main_layout_fragment, screenFragment);

                transaction.Commit();
            }
        }

        public void RefreshScreen(bool resortOrRefilter = false, bool dataChanged = false)
        {
            if (dataChanged && AppActivity.CanEdit)
            {
                AppActivity.ChangesWereMade = true;
            }

            if (resortOrRefilter)
            {
                // Resorting and refiltering come before the view refreshes, so the views draw the
                // new order; RefreshViews(null) runs on every call, whichever screen is shown.
                AppActivity.ResortRefilterAllItems();
            }

            if (PhoneScreen == PhoneMainActivity.PhoneScreens.Views)
            {
                ViewsScreen.Refresh();
            }

            RefreshableViewsManager.Instance.RefreshViews(null);
        }

        public void OnSelectAllClick()
        {
            if (PhoneScreen != PhoneMainActivity.PhoneScreens.Views) return;

            ViewsScreen.OnSelectAllClick();
        }

        public void RefreshButtonsEnabledState()
        {
            if (PhoneScreen == PhoneMainActivity.PhoneScreens.Views)
            {
                ViewsScreen.RefreshButtonsEnabledState();
            }
        }

        #region Interface Functions

        public static void SetSubmenuButtonEnabledState(View btn, bool enabled)
        {
            // Returns early when the state is unchanged; a disabled button is dimmed to half
            // opacity.
            if (btn.Enabled == enabled) return;

            btn.Enabled = enabled;

            if (!enabled)
                btn.Alpha = 0.5f;
            else btn.Alpha = 1.0f;
        }

        public static void ChangeAlphaByEnableState(View view)
        {
            if (view.Enabled) view.Alpha = 1.0f;
            else view.Alpha = 0.5f;
        }

        /// <summary>
        /// Needs popoverLayout already measured and ViewsScreen.rootView laid out. The popover is
        /// centred on the rect's left edge and placed 10 px below its bottom, with the top offset
        /// measured from the root's top. For example, Left 300, width 200, Bottom 500 and root Top
        /// 80 give l 200 and t 430; the result is then clamped to stay inside the root's visible
        /// bounds.
        /// </summary>
        public static void ShowPopover(View popoverLayout, Rect rect, out int l, out int t)
        {
            var screenSize = new Rect();
            AppActivity.TabletActivity.ViewsScreen.rootView.GetGlobalVisibleRect(screenSize);

            l = rect.Left - popoverLayout.MeasuredWidth / 2;
            t = rect.Bottom - screenSize.Top + 10;

            if (l < 0) l = 0;
            if (t < 0) t = 0;

            if (l + popoverLayout.MeasuredWidth > screenSize.Right) l = (screenSize.Right - popoverLayout.MeasuredWidth);
            if (t + screenSize.Top + popoverLayout.MeasuredHeight > screenSize.Bottom) t = (screenSize.Bottom - screenSize.Top - popoverLayout.MeasuredHeight);
        }

        public static void SetPasteBoard(ClipboardData clipboardData)
        {
            // AppActivity.ClipData is reset to a plain-text clip labelled "STRING". The system
            // clipboard receives a new ClipData built from that clip at this point, and the HTML
            // and JSON items are added to AppActivity.ClipData afterwards.
            var clipboard = (Android.Content.ClipboardManager) AppActivity.GetActivity().GetSystemService(Context.ClipboardService);

            AppActivity.ClipData = ClipData.NewPlainText("STRING", clipboardData.UnicodeText);
            clipboard.PrimaryClip = new ClipData(AppActivity.ClipData);

            if (clipboardData.HTMLFormat != null)
            {
                AppActivity.ClipData.AddItem(new ClipData.Item(clipboardData.UnicodeText, clipboardData.HTMLFormat));
            }

            if (clipboardData.ClipboardFormatJson != null)
            {
                AppActivity.ClipData.AddItem(new ClipData.Item(clipboardData.ClipboardFormatJson));
            }
        }

        /// <summary>
        /// Need to refresh the All Tasks List whenever fields change because some of the fields involve calculations
        /// and operate on the All Tasks List.
        /// </summary>
        public static void RefreshAllItems()
        {
            // AllItems points at AllTasks when the active view lists tasks, and at AllResources
            // for any other item type.
            var mppFile = (MPPFile)AppActivity.MPPFile;
            var cClass = mppFile.ActiveViewData.ItemsType;

            if (cClass == ClassType.Task)
            {
                mppFile.ActiveViewData.AllItems = mppFile.ActiveViewData.AllTasks;
            }
            else
            {
                mppFile.ActiveViewData.AllItems = mppFile.ActiveViewData.AllResources;
            }
        }

        #endregion

        #region Dialogs
        public static void ShowNewRecurringTaskInfo()
        {
            // Acts only when the current fragment is an IPclView with a controller whose grid has
            // a focused cell; otherwise it returns silently.
            Fragment baseFragment = AppActivity.CurrentViewFragment;

            if (baseFragment is IPclView)
            {
                var currentFragment = baseFragment as IPclView;
                if (currentFragment?.Controller != null)
                {
                    GridControl gridControl = currentFragment.Controller.GetGridControl();
                    if (gridControl == null) return;
                    if (gridControl.FocusedCell == null) return;

                    // Any focused row other than the first opens the dialog. For example, index 3
                    // shows it, and so does -1, which IndexOf returns when the row is not in
                    // TRows. The fragment manager comes from the tablet or phone activity
                    // according to IsTablet.
                    int focusedCellIndex = gridControl.TRows.IndexOf(gridControl.FocusedCell.PRow);
                    if (focusedCellIndex != 0)
                    {
                        var recurringTaskInfoDialog = new RecurringTaskInfoDialog(true);
                        FragmentManager manager = IsTablet ? AppActivity.TabletActivity.FragmentManager : AppActivity.PhoneActivity.FragmentManager;
                        recurringTaskInfoDialog.Show(manager, "Recurring Task Information Dialog");
                        return;
                    }

                    MPPFile file = (MPPFile)AppActivity.MPPFile;
                    // For the first row, a toast is shown only when the project summary task is
                    // displayed and the row's tag is the project task or there is no project task;
                    // otherwise nothing happens.
                    if (file.ProjectHeader.ShowProjectSummaryTask)
                    {
                        if (gridControl.FocusedCell.PRow.Tag != null)
                        {
                            if (gridControl.FocusedCell.PRow.Tag == file.ProjectTask || file.ProjectTask == null)
                            {
                                //Not allowed to insert a task above the project summary task
                                Toast.MakeText(AppActivity.GetActivity(), file.Lang.ValueForKeyNewLine("kInsert_Above_Error"), ToastLength.Long).Show();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Shows a ZoomDialog whose callback passes the chosen zoom to the Gantt control
        /// and returns the number of units the screen is supposed to zoom in/out of
        /// </summary>
        public static int ShowZoom(ValdeTra.Mpp.Timescale timescale, ValdeTra.Mpp.MPPDatePattern datePattern,
                                   ValdeTra.Support.Collections.ArrayList tasks, DateTime earliestStart, DateTime projectFinish,
                                   int widthZoom, bool usage)
        {
            // The OK callback is attached only when the current fragment is an IPclView with a
            // controller. It checks the screen control when OK is pressed and passes the zoom to
            // the Gantt control only if that control is an SGanttChart.
            var zoomDialog = new ZoomDialog(timescale, datePattern, tasks, earliestStart, projectFinish, widthZoom, usage);

            Fragment baseFragment = AppActivity.CurrentViewFragment;

            if (baseFragment is IPclView)
            {
                var currentFragment = baseFragment as IPclView;
                if (currentFragment?.Controller != null)
                {
                    INewScreen newScreen = currentFragment.Controller;
                    zoomDialog.AfterOkWasPressed = num =>
                    {
                        if (newScreen.GetScreenControl() is SGanttChart)
                        {
                            ((SGanttChart)newScreen.GetScreenControl()).ganttControl.AfterShowZoom(num);
                        }
                    };
                }
            }
            // Uses GetActivity()'s fragment manager, unlike the IsTablet choice in
            // ShowNewRecurringTaskInfo.
            zoomDialog.Show(AppActivity.GetActivity().FragmentManager, "Zoom Dialog");

            // UnitsOffset is read right after Show is called, not from the OK callback.
            return zoomDialog.UnitsOffset;

        }

        #endregion

    }
}
