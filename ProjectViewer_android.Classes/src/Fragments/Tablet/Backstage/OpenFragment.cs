/*
 * Builds the tablet backstage "Open" page: it inflates the layout, labels each button and wires
 * its click to an AppActivity helper that opens a project from a cloud service, a URL, the bundled
 * sample, a device file, the autosave recovery file, or the recent-projects list. Most handlers
 * pass their open action as a callback to ProjectFile.SaveConfirmationDialog instead of running it
 * directly. The device and recovery paths first store their work in
 * AppActivity.OnPermissionCallback and only then call OpenFromExternalStorage. The recent list
 * shows an adapter owned by TabletActivity, and clicks index straight into
 * backstageOpenRecentProjectsList, so that list and the adapter must stay in the same order.
 */
using System;
using ProjectViewer_android;
using Android.App;
using Android.OS;
using Android.Views;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using ProjectViewer_android.Classes.Utils;
using PrinoZa;
using Android.Widget;
using System.IO;

using Environment = Android.OS.Environment;
using Android.Content;
using System.Drawing;

using Android.Graphics;
using static Android.Content.PM.ActivityInfo;

namespace ProjectViewer_android.Classes.Fragments.Tablet.Backstage
{
    /// <summary>
    /// Holds the view references found in OnCreateView; SetLanguage and SetupCallbacks read them,
    /// so both must run after the view has been inflated.
    /// </summary>
    public class OpenFragment : Fragment
    {
        TextView openLabel;
        TextView openedRecentLabel;
        Button openFromDrive365;
        Button openFromUrlBtn;
        Button openSampleBtn;
        Button openFromDropBoxBtn;
        Button openFromBoxBtn;
        Button openFromProjectOnlineBtn;
        Button openFromSharepointBtn;
        Button openFromOneDriveBtn;
        Button openFromGoogleDriveBtn;
        Button openFromDeviceBtn;
        ListView recentlyOpenedListView;
        Button openUnsavedProjectBtn;


        /// <summary>
        /// Created lazily on first read of Instance and then reused, so the same fragment object
        /// gets new view fields each time OnCreateView inflates the layout again.
        /// </summary>
        private static OpenFragment _instance;
        public static OpenFragment Instance
        {
            get
            {

                if (_instance == null)
                {
                    _instance = new OpenFragment();
                }
                return _instance;
            }
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework attaches the returned view to
            // the container itself.
            View view = inflater.Inflate(Resource.Layout.tablet_fragment_open, container, false);
            openLabel = view.FindViewById<TextView>(Resource.Id.open);
            openedRecentLabel = view.FindViewById<TextView>(Resource.Id.recentlyOpen);
            openFromDrive365 = view.FindViewById<Button>(Resource.Id.openFromDrive365);
            openFromUrlBtn = view.FindViewById<Button>(Resource.Id.openFromUrl);
            openSampleBtn = view.FindViewById<Button>(Resource.Id.openSample);
            openFromDropBoxBtn = view.FindViewById<Button>(Resource.Id.openFromDropBox);
            openFromBoxBtn = view.FindViewById<Button>(Resource.Id.openFromBox);
            openFromProjectOnlineBtn = view.FindViewById<Button>(Resource.Id.openFromProjectOnline);
            openFromSharepointBtn = view.FindViewById<Button>(Resource.Id.openFromSharePoint);
            openFromOneDriveBtn = view.FindViewById<Button>(Resource.Id.openFromOneDrive);
            openFromGoogleDriveBtn = view.FindViewById<Button>(Resource.Id.openGoogleDrive);
            openFromDeviceBtn = view.FindViewById<Button>(Resource.Id.openFromDevice);
            recentlyOpenedListView = view.FindViewById<ListView>(Resource.Id.recentlyOpenedListView);
            // The adapter is shared with TabletActivity, so the NotifyDataSetChanged calls below
            // also refresh this list.
            recentlyOpenedListView.Adapter = AppActivity.TabletActivity.openedProjectsListAdapter;
            openUnsavedProjectBtn = view.FindViewById<Button>(Resource.Id.openUnsavedProjectBtn);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Runs here rather than in OnCreateView so the labels and handlers are applied to the
            // views that OnCreateView has just bound.
            SetLanguage();
            SetupCallbacks();
            if (!AppActivity.IsUniversal)
            {
                openFromDrive365.Visibility = ViewStates.Gone;
            }
            // Enabled only when editing is allowed and either the autosave interval is 0 or a
            // recovery file exists; for example, an interval of 5 with no recovery file disables
            // it, while an interval of 0 enables it whether or not the file exists.
            openUnsavedProjectBtn.Enabled = AppActivity.CanEdit && (AppActivity.Settings.AutosaveInterval == 0 || File.Exists(AppActivity.GetRecoveryFilePath()));
            // In the universal viewer build the button is hidden outright, whatever the enabled
            // state above.
            if(AppActivity.IsUniversal && AppActivity.IsProjectViewer)
            {
                openUnsavedProjectBtn.Visibility = ViewStates.Gone;
            }

        }

        public override void OnResume()
        {
            // Forces a full garbage collection every time this page resumes, before the base
            // OnResume runs.
            GC.Collect();
            base.OnResume();
            // The null-conditional call skips the colour change when no sign-in top view exists.
            TabletMainActivity.SignInTopView?.SetColor(Android.Graphics.Color.Black);
        }

        void SetLanguage()
        {
            openLabel.Text = AppActivity.Internationalize("kFile_Open");
            openedRecentLabel.Text = AppActivity.Internationalize("kFile_Recent");
            // The " - Drive 365" suffix is appended as a fixed string and is not passed through
            // Internationalize.
            openFromDrive365.Text = AppActivity.Internationalize("kDrive365_MyProjects") + " - Drive 365";
            openFromUrlBtn.Text = AppActivity.Internationalize("kFile_OpenUrl");
            openSampleBtn.Text = AppActivity.Internationalize("kSampleProject");
            openFromDropBoxBtn.Text = AppActivity.Internationalize("kFile_OpenDropbox");
            openFromBoxBtn.Text = AppActivity.Internationalize("kFile_OpenBox");
            openFromProjectOnlineBtn.Text = AppActivity.Internationalize("kFile_ProjectOnline") ;
            openFromSharepointBtn.Text = AppActivity.Internationalize("kFile_OpenSharepoint");
            openFromOneDriveBtn.Text = AppActivity.Internationalize("kFile_OpenOneDrive") ;
            openFromGoogleDriveBtn.Text = AppActivity.Internationalize("kFile_OpenGoogle");
            openFromDeviceBtn.Text = AppActivity.Internationalize("kFile_OpenLocal");
            openUnsavedProjectBtn.Text = AppActivity.Internationalize("kAutosave_Open");
        }
        void SetupCallbacks()
        {
            
            // Each handler is detached before it is attached, so running SetupCallbacks twice on
            // the same views still leaves exactly one subscription per button.
            openFromDrive365.Click -= OpenFromDrive365_Click;
            openFromDrive365.Click += OpenFromDrive365_Click;
            openFromUrlBtn.Click -= OpenFromUrlBtn_Click;
            openFromUrlBtn.Click += OpenFromUrlBtn_Click;
            openSampleBtn.Click -= OpenSampleBtn_Click;
            openSampleBtn.Click += OpenSampleBtn_Click;


            openFromDropBoxBtn.Click -= OpenFromDropBoxBtn_Click;
            openFromDropBoxBtn.Click += OpenFromDropBoxBtn_Click;
            openFromBoxBtn.Click -= OpenFromBoxBtn_Click;
            openFromBoxBtn.Click += OpenFromBoxBtn_Click;
            openFromProjectOnlineBtn.Click -= OpenFromProjectOnlineBtn_Click;
            openFromProjectOnlineBtn.Click += OpenFromProjectOnlineBtn_Click;
            openFromSharepointBtn.Click -= OpenFromSharepointBtn_Click;
            openFromSharepointBtn.Click += OpenFromSharepointBtn_Click;
            openFromOneDriveBtn.Click -= OpenFromOneDriveBtn_Click;
            openFromOneDriveBtn.Click += OpenFromOneDriveBtn_Click;
            openFromGoogleDriveBtn.Click -= OpenFromGoogleDriveBtn_Click;
            openFromGoogleDriveBtn.Click += OpenFromGoogleDriveBtn_Click;
            openFromDeviceBtn.Click -= OpenFromDeviceBtn_Click;
            openFromDeviceBtn.Click += OpenFromDeviceBtn_Click;

            recentlyOpenedListView.ItemClick -= RecentlyOpenedListView_ItemClick;
            recentlyOpenedListView.ItemClick += RecentlyOpenedListView_ItemClick;
            openUnsavedProjectBtn.Click -= OpenUnsavedProjectBtn_Click;
            openUnsavedProjectBtn.Click += OpenUnsavedProjectBtn_Click;

        }

        void OpenFromProjectOnlineBtn_Click(object sender, EventArgs e)
        {
            // Each service is looked up by its string key in AppActivity.clouds, so the key must
            // be present there; these direct calls pass true, while the OneDrive path passes
            // false.
            AppActivity.OpenFromCloud(AppActivity.clouds["projectonline"], true);
        }

        void OpenFromDrive365_Click(object sender, EventArgs e)
        {
            // The message is shown only when all three conditions hold; if UserInformation is
            // null, the check falls through and Drive 365 opens normally.
            if (AppActivity.IsUniversal && UPSHelper.Provider.UserInformation != null && !UPSHelper.Provider.UserInformation.IsBusiness)
            {
                InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kDrive365_NeedBusinessSubscription"));
            }
            else
            {
                AppActivity.OpenFromCloud(AppActivity.clouds["drive365"], true);
            }
        }

        void OpenUnsavedProjectBtn_Click(object sender, EventArgs e)
        {
            // The load is stored as the permission callback first, and only then is
            // OpenFromExternalStorage called; the recovery file is loaded when AppActivity invokes
            // that callback.
            AppActivity.OnPermissionCallback = () =>
            {
                AppActivity.LoadUnsavedProject();
            };
            AppActivity.OpenFromExternalStorage();
        }

        void RecentlyOpenedListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes backstageOpenRecentProjectsList directly, which relies on the
            // adapter listing the same items in the same order.
            OpenedProject openedProject = AppActivity.appActivity.backstageOpenRecentProjectsList[e.Position];
            ProjectFile.SaveConfirmationDialog(() =>
            {
                try
                {
                    // Dispatches on the stored location: "assets" and "sample" load from the APK,
                    // "device" loads a local file or content URI, and any other value is handed to
                    // OpenUrl.
                    if (openedProject.location.Equals("assets"))
                    {
                        // An asset title starting with "Project" is treated as an unsaved blank
                        // project; for example, "Project1" shows the toast, while "Project
                        // management institute process…" is excluded and loads from Templates/.
                        if (openedProject.title.StartsWith("Project") && !openedProject.title.StartsWith("Project management institute process"))
                        {
                            Toast.MakeText(Activity, "Can not open unsaved blank project!", ToastLength.Long).Show();
                        }
                        else
                        {

                            AppActivity.LoadFile(Activity.Assets.Open("Templates/" + openedProject.title), openedProject.title, null);
                        }
                    }
                    else if (openedProject.location.Equals("sample"))
                    {
                        AppActivity.LoadFile(Activity.Assets.Open("InitResources/sample.mpp"), "sample.mpp", null, true);
                    }
                    else if (openedProject.location.Equals("device"))
                    {
                        // The device load is deferred into the permission callback; if AppActivity
                        // runs it after this method returns, anything it throws falls outside the
                        // try block below.
                        AppActivity.OnPermissionCallback = () =>
                        {
                            string title = openedProject.title;
                            string filePath = openedProject.filePath;
                            // The XML check lowercases filePath, so "Plan.XML" counts as XML; it
                            // uses the path even when a content URI is then opened instead.
                            bool isXml = filePath.ToLower().EndsWith(".xml");

                            Stream stream;
                            // A stored content URI takes precedence: persistable read access is
                            // taken, then the stream is opened through ContentResolver; otherwise
                            // the plain file path is opened read-only.
                            if (openedProject.fileUri != null)
                            {
                                Activity.ContentResolver.TakePersistableUriPermission(openedProject.fileUri, ActivityFlags.GrantReadUriPermission);
                                stream = new StreamReader(Activity.ContentResolver.OpenInputStream(openedProject.fileUri)).BaseStream;
                            }
                            else
                            {
                                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                            }

                            AppActivity.LoadFile(stream, title, openedProject.fileUri, false, false, null, isXml);
                        };
                        AppActivity.OpenFromExternalStorage();
                    }
                    else
                    {
                        AppActivity.OpenUrl(openedProject, Activity);
                    }

                    // Runs right after dispatch, so for the device branch the entry is re-added to
                    // the recent list even though its file has not been read yet.
                    AppActivity.AddProject(AppActivity.appActivity.backstageOpenRecentProjectsList, openedProject);
                }
                catch (Exception)
                {
                    // On any exception the entry is dropped from both the in-memory list and the
                    // saved settings, and the shared adapter is refreshed so the row disappears.
                    AppActivity.appActivity.backstageOpenRecentProjectsList.Remove(openedProject);
                    AppActivity.Settings.RemoveRecentlyOpened(openedProject);

                    AppActivity.TabletActivity.openedProjectsListAdapter.NotifyDataSetChanged();
                    Toast.MakeText(Activity, "File removed or permissions expired.", ToastLength.Long).Show();
                }
            });
        }

        void OpenFromDeviceBtn_Click(object sender, EventArgs e)
        {
            AppActivity.OnPermissionCallback = () =>
            {
                ProjectFile.SaveConfirmationDialog(() =>
                {
                    // The system document picker is asked for any MIME type, limited to openable
                    // documents, with read and persistable grants. Its result returns to the
                    // hosting Activity with request code 1.
                    Intent intent = new Intent(Intent.ActionOpenDocument);
                    intent.SetType("*/*");
                    intent.AddFlags(ActivityFlags.GrantPersistableUriPermission);
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    intent.AddCategory(Intent.CategoryOpenable);
                    try
                    {
                        Activity.StartActivityForResult(
                            Intent.CreateChooser(intent, "Select mpp file"),
                            1);
                    }
                    catch (Exception ex)
                    {
                        // Failure to start the chooser is reported to tracking and then shown as a
                        // short toast.
                        ValdeTra.src.support.Tracking.Tracking.TrackError(ex, null);

                        Toast.MakeText(Activity, "Please install a File Manager.", ToastLength.Short).Show();
                    }
                });
            };
            AppActivity.OpenFromExternalStorage();
        }

        void OpenFromGoogleDriveBtn_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["googledrive"], true);
        }

        void OpenFromOneDriveBtn_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveConfirmationDialog(() =>
            {
                // OneDrive first asks for an account type, and the consumer chosen in that dialog
                // is opened with false, all inside the save confirmation callback.
                var dialog = new OneDriveTypeSelect(cloudStorageConsumer =>
                {
                    AppActivity.OpenFromCloud(cloudStorageConsumer, false);
                });
                dialog.Show(Activity.FragmentManager, "one drive select type");
            });
        }

        void OpenFromSharepointBtn_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["sharepoint"], true);
        }

        void OpenFromBoxBtn_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["box"], true);
        }

        void OpenFromDropBoxBtn_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["dropbox"], true);
        }

        void OpenSampleBtn_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveConfirmationDialog(() =>
            {
                // After loading the bundled sample, it records the sample as the current project
                // with location "sample", so a later recent-list click takes the "sample" branch
                // above.
                AppActivity.LoadFile(AppActivity.GetActivity().Assets.Open("InitResources/sample.mpp"), "sample.mpp", null, true);
                AppActivity.OpenedProject = new OpenedProject("sample.mpp", "ProjectViewer/sample.mpp", "sample", Resource.Drawable.project_large, "");
                AppActivity.AddProject(AppActivity.appActivity.backstageOpenRecentProjectsList, AppActivity.OpenedProject);
                // The shared adapter is refreshed so the recent list shows the sample entry added
                // just before.
                AppActivity.TabletActivity.openedProjectsListAdapter.NotifyDataSetChanged();
            });
        }

        void OpenFromUrlBtn_Click(object sender, EventArgs e)
        {
            // The URL prompt opens only from within the save confirmation callback.
            ProjectFile.SaveConfirmationDialog(() => {AppActivity.OpenFromUrl();});
        }
    }
}
