/*
 * Hosts the landscape tablet UI of the project viewer. OnCreate initializes shared state,
 * registers this instance in AppActivity, creates the loading, backstage and views fragments once,
 * and loads either the file named in the "open-file" intent bundle, a recovered unsaved file, or a
 * language-specific start template. The other lifecycle callbacks hand work to shared helpers:
 * saving the recovery file, subscription results, permission results and the Google sign-in
 * redirect. ShowScreen swaps the prepared fragments into one container, and RefreshScreen and the
 * button helpers reach the views fragment only while it is the current screen. The static helpers
 * place popovers, fill the clipboard and open zoom and recurring-task dialogs through the static
 * AppActivity references.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using ValdeTra.Mpp;
using ValdeTra.support.CopyPasteCutDelete;
using ValdeTra.Support.Collections;
using AlveTra.GridControl;
using AlveTra.Screens;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Fragments.Phone;
using ProjectViewer_android.Classes.Fragments.Tablet;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using ProjectViewer_android.Classes.Utils;
using ProjectViewer_android.Classes.Utils.GoogleSignIn;
using ProjectViewer_android.Classes.Views;
using System;
using System.IO;

namespace ProjectViewer_android
{
    /// <summary>
    /// Locked to landscape; the window resizes when the soft keyboard opens.
    /// </summary>
    [Activity(Label = "ProjectViewer Android Tablet", Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = ScreenOrientation.Landscape, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class TabletMainActivity : Activity
    {
        /// <summary>
        /// Built in OnCreate over AppActivity's shared backstage recent-projects list; null before
        /// that.
        /// </summary>
        public ProjectViewer_android.Classes.Adapters.OpenRecentProjectsAdapter openedProjectsListAdapter;

        /// <summary>
        /// ShowScreen does nothing when asked for the screen already stored here, so the enum's
        /// default value counts as already shown.
        /// </summary>
        public PhoneMainActivity.PhoneScreens PhoneScreen { get; private set; }
        /// <summary>
        /// The fragments are created once in OnCreate and reused on every ShowScreen call, so each
        /// keeps its instance across screen switches.
        /// </summary>
        public LoadingFragment LoadingScreen { get; private set; }
        public BackstageFragment BackstageScreen { get; private set; }
        public ViewsFragment ViewsScreen { get; private set; }

        public static bool IsRedo { get; set; }
        public static bool IsUndo { get; set; }

        /// <summary>
        /// Assigned only in universal builds and null otherwise, so callers must check for null.
        /// </summary>
        public static SignInTopView SignInTopView { get; private set; }

        protected override void OnNewIntent(Intent intent)
        {
            // Treats the intent as the Google sign-in redirect when REDIRECT_URI begins with the
            // incoming scheme. Any other new intent goes to the base implementation.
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
            // The application helper and the static AppActivity.TabletActivity reference are set
            // before base.OnCreate. Static helpers below, such as ShowPopover and
            // ShowNewRecurringTaskInfo, reach this instance through that reference.
            ProjectViewer_android.Classes.AndroidHelper.Application.Initialize(this);

            AppActivity.TabletActivity = this;
            base.OnCreate(savedInstanceState);

            LicenseManager.Initialize();

            SetContentView(Resource.Layout.TabletMainFragments);

            // The sign-in bar is looked up only in universal builds.
            if (AppActivity.IsUniversal)
                SignInTopView = FindViewById<SignInTopView>(Resource.Id.signInTopView);
            else
                SignInTopView = null;

            // No fragment is attached here; showing one is left to ShowScreen.
            LoadingScreen = new LoadingFragment();
            BackstageScreen = new BackstageFragment();
            ViewsScreen = new ViewsFragment();

            openedProjectsListAdapter = new ProjectViewer_android.Classes.Adapters.OpenRecentProjectsAdapter(this, AppActivity.appActivity.backstageOpenRecentProjectsList);

            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.ClearFlags(WindowManagerFlags.TranslucentStatus); // This looks like extra code, but with out it, you won't be able to cutomized the color of the status bar.

            // SetStatusBarColor exists only from API level 21.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Window.SetStatusBarColor(ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context.GetColor(this, Resource.Color.white));
            }

            AppActivity.InitClouds();

            // Asks for access when either storage permission is missing. Loading below goes on
            // without waiting for the answer.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                AppActivity.RequestReadAndWriteExternalStoragePermission();
            }

            Bundle extras = Intent.GetBundleExtra("open-file");
            // Without a file in the "open-file" bundle, the app tries to recover an unsaved file.
            // When recovery finds nothing, it falls back to the start template. Every load path
            // below ends with UPSHelper.CheckIfExpired.
            if (extras == null || string.IsNullOrEmpty(extras.GetString("file")))
            {
                AppActivity.RecoverUnsavedFile((fs) =>
                {
                    // A recovered stream is loaded with an empty name and no URI.
                    AppActivity.LoadFile(fs, "", null, true, false, () => { UPSHelper.CheckIfExpired(); });
                }, () =>
                {
                    // The template path comes from the lowercased short language. For example,
                    // "EN" becomes InitResources/starten.dat, which opens as "Project1".
                    AppActivity.LoadFile(Assets.Open($"InitResources/start{AppActivity.lang.ShortLanguage.ToLower()}.dat"), "Project1", null, true, true, () => { UPSHelper.CheckIfExpired(); });
                });
            }
            else
            {
                // When read permission is missing, the requested file is not opened and the start
                // template is loaded instead.
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    Android.Net.Uri uriFile = Android.Net.Uri.Parse(extras.GetString("file"));
                    // The file name comes from the URI. The final flag is true when the whole URI
                    // string ends with ".xml", compared case-insensitively.
                    AppActivity.LoadFile(new StreamReader(ContentResolver.OpenInputStream(uriFile)).BaseStream, AppActivity.appActivity.GetFileName(uriFile), uriFile, false, false, () => { UPSHelper.CheckIfExpired(); }, uriFile.ToString().ToLower().EndsWith(".xml"));
                }
                else
                {
                    AppActivity.LoadFile(Assets.Open($"InitResources/start{AppActivity.lang.ShortLanguage.ToLower()}.dat"), "Project1", null, true, true, () => { UPSHelper.CheckIfExpired(); });
                }
            }
        }

        protected override void OnDestroy()
        {
            // Releases the PMO connection and the subscription resources before the base teardown.
            ProjectViewer_android.Classes.Utils.PMOHelper.Disconnect();

            SubscriptionsManager.Instance.Cleanup();

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // Back moves the task to the background instead of finishing, so the activity and the
            // loaded project stay alive.
            AppActivity.appActivity.MoveTaskToBack(true);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Writes AppActivity's recovery file on every state save, before the base call.
            AppActivity.SaveRecoveryFile();

            base.OnSaveInstanceState(outState);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The subscriptions manager sees every result, including cancelled ones. Only OK
            // results reach the switch below.
            SubscriptionsManager.Instance.HandleActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    // Both request codes open the picked document. The second also sets
                    // CurrentFileLocation to null in its completion callback.
                    case 1:
                        AppActivity.OpenProjectFromDevice(data, () => { }); ;
                        break;
                    case 230294:
                        AppActivity.OpenProjectFromDevice(data, () => { AppActivity.CurrentFileLocation = null; });
                        break;
                }
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Forwards the new configuration to the application helper after the base call.
            ProjectViewer_android.Classes.AndroidHelper.Application.OnScreenConfigurationChanged(newConfig);
        }

        public override void OnSaveInstanceState(Bundle outState, PersistableBundle outPersistentState)
        {
            // Forces a full garbage collection both before and after the base save.
            GC.Collect();
            base.OnSaveInstanceState(outState, outPersistentState);
            GC.Collect();
        }

        public override void OnRestoreInstanceState(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            // Also forces a collection on both sides of the base restore.
            GC.Collect();
            base.OnRestoreInstanceState(savedInstanceState, persistentState);
            GC.Collect();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // This read check is its own if statement. Unless a read request code equals one of
            // the codes tested below, it also reaches the final else and
            // base.OnRequestPermissionsResult.
            if (requestCode == AppActivity.REQUEST_READ_EXTERNAL_STORAGE)
            {
                // Success requires exactly one result, and it must be granted. Anything else,
                // including an empty array, shows the denial toast.
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    AppActivity.OnPermissionCallback?.Invoke();
                }
                else
                {
                    Toast.MakeText(this, Resource.String.permission_read_external_storage_denied, ToastLength.Short).Show();
                }
            }

            if (requestCode == AppActivity.REQUEST_WRITE_EXTERNAL_STORAGE)
            {
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    AppActivity.OnPermissionCallback?.Invoke();
                }
                else
                {
                    Toast.MakeText(this, Resource.String.permission_write_external_storage_denied, ToastLength.Short).Show();
                }
            }
            else if (requestCode == AppActivity.REQUEST_READ_AND_WRITE_EXTERNAL_STORAGE)
            {
                // The combined request checks the current permission state rather than
                // grantResults. It picks the combined toast when both are missing and a single
                // toast when only one is missing. This branch never invokes OnPermissionCallback.
                if (ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted
                    && ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    Toast.MakeText(this, Resource.String.permission_write_read_external_storage_denied, ToastLength.Short).Show();
                }
                else if (ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    Toast.MakeText(this, Resource.String.permission_read_external_storage_denied, ToastLength.Short).Show();
                }
                else if (ContextCompat.CheckSelfPermission(AppActivity.GetActivity(), Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    Toast.MakeText(this, Resource.String.permission_write_external_storage_denied, ToastLength.Short).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }

            // Cleared after every result, so a stored callback runs at most once and is not
            // carried over to a later request.
            AppActivity.OnPermissionCallback = null;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Lets shared code know the activity is in the background.
            AppActivity.appActivity.IsPaused = true;
        }

        protected override void OnResume()
        {
            base.OnResume();

            AppActivity.appActivity.IsPaused = false;

            // Runs the actions AppActivity queued for the UI thread, after IsPaused is cleared.
            AppActivity.RunOnUiThreadHelper.ExecuteQueuedActions();

            // Android delivers OnNewIntent before OnResume. A redirect that arrived is therefore
            // handled before any still-pending sign-in request is cancelled here.
            SignInWithGoogleUtils.CancelPendingRequest();
        }
        #region stuff for the phone plus tablet main activity.

        #region taken from PhoneMainActivity
        /// <summary>
        /// Switch to the specified screen content
        /// </summary>
        public void ShowScreen(PhoneMainActivity.PhoneScreens screen)
        {
            // Nothing happens when the requested screen is already current, so the fragment is not
            // replaced again.
            if (PhoneScreen != screen)
            {
                PhoneScreen = screen;
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                Android.App.Fragment fragment = null;
                switch (screen)
                {
                    case PhoneMainActivity.PhoneScreens.Loading:
                        fragment = LoadingScreen;
                        break;
                    case PhoneMainActivity.PhoneScreens.Backstage:
                        fragment = BackstageScreen;
                        break;
                    case PhoneMainActivity.PhoneScreens.Views:
                        fragment = ViewsScreen;
                        break;
                }
                // For a screen value outside the switch, PhoneScreen is still updated and an empty
                // transaction is committed.
                if (fragment != null)
                {
                    transaction.Replace(Resource.Id.blockFragment, fragment);
                }
                transaction.Commit();
            }
        }


        /// <summary>
        /// resortOrRefilter re-sorts and re-filters all items first. dataChanged marks the project
        /// as changed, but only while editing is allowed.
        /// </summary>
        public void RefreshScreen(bool resortOrRefilter = false, bool dataChanged = false)
        {
            if (dataChanged && AppActivity.CanEdit)
            {
                AppActivity.ChangesWereMade = true;
            }

            if (resortOrRefilter)
            {
                AppActivity.ResortRefilterAllItems();
            }

            // The views fragment is refreshed only while it is showing.
            if (PhoneScreen == PhoneMainActivity.PhoneScreens.Views)
            {
                ViewsScreen.Refresh();
            }

            // Refreshable views are refreshed on every call, whatever the current screen.
            RefreshableViewsManager.Instance.RefreshViews(null);
        }

        /// <summary>
        /// Ignored unless the views screen is current.
        /// </summary>
        public void OnSelectAllClick()
        {
            if (PhoneScreen != PhoneMainActivity.PhoneScreens.Views)
                return;

            ViewsScreen.OnSelectAllClick();
        }

        public void RefreshButtonsEnabledState()
        {
            if (PhoneScreen == PhoneMainActivity.PhoneScreens.Views)
            {
                ViewsScreen.RefreshButtonsEnabledState();
            }
        }

        /// <summary>
        /// Returns early when the state already matches, so the alpha is left as it is. Otherwise
        /// disabled buttons are drawn at half opacity and enabled ones fully opaque.
        /// </summary>
        public static void SetSubmenuButtonEnabledState(View btn, bool enabled)
        {
            if (btn.Enabled == enabled) return;
            btn.Enabled = enabled;
            if (!enabled)
            {
                btn.Alpha = 0.5f;
            }
            else
            {
                btn.Alpha = 1.0f;
            }
        }

        /// <summary>
        /// Unlike SetSubmenuButtonEnabledState, this always writes the alpha from the view's
        /// current Enabled value.
        /// </summary>
        public static void ChangeAlphaByEnableState(View view)
        {
            if (view.Enabled)
            {
                view.Alpha = 1.0f;
            }
            else
            {
                view.Alpha = 0.5f;
            }
        }

        /// <summary>
        /// Computes the popover's left in global coordinates and its top relative to the views
        /// root, then clamps it inside that root. popoverLayout must already be measured. For
        /// example, with rect.Left 300, a width of 200, rect.Bottom 150 and frame.Top 50, the
        /// result is l=200 and t=110.
        /// </summary>
        public static void ShowPopover(View popoverLayout, Rect rect, out int l, out int t)
        {
            Rect frame = new Rect();
            // Needs TabletActivity and its ViewsScreen.rootView to exist.
            AppActivity.TabletActivity.ViewsScreen.rootView.GetGlobalVisibleRect(frame);

            // The popover is centered horizontally on the anchor's left edge and placed 10 pixels
            // below its bottom.
            l = rect.Left - popoverLayout.MeasuredWidth / 2;
            t = rect.Bottom - frame.Top + 10;

            if (l < 0)
                l = 0;

            if (t < 0)
                t = 0;

            // With frame.Right 1000, a width of 200 and l 850, the right edge would reach 1050, so
            // l becomes 800.
            if (l + popoverLayout.MeasuredWidth > frame.Right)
                l = frame.Right - popoverLayout.MeasuredWidth;

            // The bottom is checked in global coordinates, then t is converted back relative to
            // frame.Top.
            if (t + frame.Top + popoverLayout.MeasuredHeight > frame.Bottom)
                t = frame.Bottom - frame.Top - popoverLayout.MeasuredHeight;
        }
        #endregion

        #region taken from PhoneMainActivity
        public static void SetPasteBoard(ClipboardData clipboardData)
        {
            var clipboard = (ClipboardManager)AppActivity.GetActivity().GetSystemService(Context.ClipboardService);
            AppActivity.ClipData = ClipData.NewPlainText("STRING", clipboardData.UnicodeText);

            // The system clipboard receives the plain-text item as it stands at this point. The
            // HTML and JSON items below are appended to AppActivity.ClipData afterwards.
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
        /// Points AllItems at the task list when the active view shows tasks, and at the resource
        /// list otherwise.
        /// </summary>
        public static void RefreshAllItems()
        {
            if (AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                AppActivity.MPPFile.ActiveViewData.AllItems = AppActivity.MPPFile.ActiveViewData.AllTasks;
            else
                AppActivity.MPPFile.ActiveViewData.AllItems = AppActivity.MPPFile.ActiveViewData.AllResources;
        }
        /// <summary>
        /// Works only when the current view fragment is an IPclView with a controller, a grid and a
        /// focused cell. Otherwise it returns silently.
        /// </summary>
        public static void ShowNewRecurringTaskInfo()
        {
            Android.App.Fragment frag = AppActivity.CurrentViewFragment;
            if (frag is IPclView)
            {
                IPclView pclView = frag as IPclView;
                if (pclView != null)
                {
                    {
                        if (pclView.Controller != null)
                        {
                            GridControl gridControl = pclView.Controller.GetGridControl();
                            if (gridControl == null) return;
                            if (gridControl.FocusedCell == null) return;
                            // Any row index other than 0 opens the recurring-task dialog. That
                            // includes -1, when the focused row is not in TRows.
                            if (gridControl.TRows.IndexOf(gridControl.FocusedCell.PRow) != 0)
                            {
                                RecurringTaskInfoDialog recurringTaskInfoDialog = new RecurringTaskInfoDialog(true);
                                // The fragment manager comes from the tablet or phone activity,
                                // depending on the device type.
                                FragmentManager fragmentManager = ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet ? AppActivity.TabletActivity.FragmentManager : AppActivity.PhoneActivity.FragmentManager;
                                recurringTaskInfoDialog.Show(fragmentManager, "Recurring Task Information Dialog");
                                return;
                            }
                            MPPFile mppFile = AppActivity.MPPFile;
                            // On the first row, with the project summary task shown, a toast is
                            // shown. This happens when the row has a tag that is the project task,
                            // or when there is no project task. Otherwise nothing happens.
                            if (mppFile.ProjectHeader.ShowProjectSummaryTask)
                            {
                                if (gridControl.FocusedCell.PRow.Tag != null)
                                {
                                    if (gridControl.FocusedCell.PRow.Tag == mppFile.ProjectTask ||
                                        mppFile.ProjectTask == null)
                                    {
                                        Toast.MakeText(AppActivity.GetActivity(), mppFile.Lang.ValueForKeyNewLine("kInsert_Above_Error"), ToastLength.Long).Show();
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Opens the zoom dialog and returns its UnitsOffset as read right after Show. The offset
        /// the user confirms reaches the Gantt control through AfterOkWasPressed.
        /// </summary>
        public static int ShowZoom(ValdeTra.Mpp.Timescale timescale, ValdeTra.Mpp.MPPDatePattern datePattern, ArrayList tasks, DateTime earliestStart, DateTime projectFinish, int widthZoom, bool usage)
        {
            ZoomDialog zoomDialog = new ZoomDialog(timescale, datePattern, tasks, earliestStart, projectFinish, widthZoom, usage);
            Android.App.Fragment frag = AppActivity.CurrentViewFragment;
            if (frag is IPclView)
            {
                IPclView pclView = frag as IPclView;
                if (pclView != null)
                {
                    {
                        if (pclView.Controller != null)
                        {
                            var controller = pclView.Controller;
                            // The screen control is rechecked when OK is pressed, so the zoom is
                            // applied only if the view is still a Gantt chart.
                            Action<int> action = (unitOffset) =>
                            {
                                if (controller.GetScreenControl() is SGanttChart)
                                    ((SGanttChart)controller.GetScreenControl()).ganttControl.AfterShowZoom(unitOffset);
                            };

                            zoomDialog.AfterOkWasPressed = action;
                        }
                    }

                }
            }
            // The dialog is shown even when there is no controller, and in that case this method
            // sets no OK callback.
            zoomDialog.Show(AppActivity.GetActivity().FragmentManager, "Zoom Dialog");
            return zoomDialog.UnitsOffset;
        }
        #endregion

        #endregion
    }
}
