/*
 * Backstage tab listing recently opened projects in a ListView that shares the phone activity's
 * adapter, with a button to reopen an autosaved unsaved project. Tapping a row takes the
 * OpenedProject at the same index in backstageOpenRecentProjectsList and, after a save
 * confirmation, reloads it according to its location: template asset, bundled sample, device file,
 * or otherwise OpenUrl. On success AddProject records it again; on any exception the entry is
 * dropped from the list and the settings. setListViewHeightBasedOnChildren gives the ListView an
 * explicit height equal to its rows plus dividers. It runs 200 ms after view creation and after
 * configuration changes.
 */
using System;
using System.IO;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Utils;
using AndroidUri = Android.Net.Uri;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
    public class RecentTabFragment : Fragment
    {
        private TextView title;
        private ListView recentProjectsListView;
        private Button openUnsavedProjectBtn;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Open recent menu
            var openRecentTabFragmentView = inflater.Inflate(Resource.Layout.phone_backstage_recent, container, false);

            title = openRecentTabFragmentView.FindViewById<TextView>(Resource.Id.recent_title);
            recentProjectsListView = openRecentTabFragmentView.FindViewById<ListView>(Resource.Id.recent_projects_list);

            // Because the adapter is shared, its row positions must line up with
            // backstageOpenRecentProjectsList; ItemClick indexes that list with the clicked
            // position.
            recentProjectsListView.Adapter = AppActivity.PhoneActivity.openedProjectsListAdapter;

            openUnsavedProjectBtn = openRecentTabFragmentView.FindViewById<Button>(Resource.Id.open_unsaved_project_btn);

            recentProjectsListView.LayoutChange -= RecentProjectsListView_LayoutChange;
            recentProjectsListView.LayoutChange += RecentProjectsListView_LayoutChange;

            recentProjectsListView.ItemClick -= RecentProjectsListView_ItemClick;
            recentProjectsListView.ItemClick += RecentProjectsListView_ItemClick;

            openUnsavedProjectBtn.Click -= OpenUnsavedProjectBtn_Click;
            openUnsavedProjectBtn.Click += OpenUnsavedProjectBtn_Click;

            SetLanguage();

            // The button is enabled only at CompleteEditor licence level or higher, and only when
            // the autosave interval is 0 or a recovery file exists. For example, an interval of 5
            // with no recovery file leaves it disabled.
            openUnsavedProjectBtn.Enabled = LicenseManager.LicenseMode >= LicenseManager.LicenseModes.CompleteEditor && (AppActivity.Settings.AutosaveInterval == 0 || File.Exists(AppActivity.GetRecoveryFilePath()));

            return openRecentTabFragmentView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Measuring uses listView.Width as an AtMost bound, and that width is 0 until the
            // first layout pass. The 200 ms delay on the main looper gives the list a real width
            // before rows are measured.
            new Handler(AppActivity.PhoneActivity.MainLooper).PostDelayed(() =>
            {
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    setListViewHeightBasedOnChildren(recentProjectsListView);
                });
            }, 200);
        }

        /// <summary>
        /// This uses the same pattern as opening from the device: the load is stored as the
        /// permission callback before OpenFromExternalStorage is called.
        /// </summary>
        private void OpenUnsavedProjectBtn_Click(object sender, EventArgs e)
        {
            AppActivity.OnPermissionCallback = () =>
            {
                AppActivity.LoadUnsavedProject();
            };

            AppActivity.OpenFromExternalStorage();
        }

        private void SetLanguage()
        {
            title.Text = AppActivity.Internationalize("kFile_Recent");
            openUnsavedProjectBtn.Text = AppActivity.Internationalize("kAutosave_Open");
        }

        private void RecentProjectsListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The entry is read before the dialog opens, so the closure keeps this project even if
            // the list changes meanwhile.
            OpenedProject openedProject = AppActivity.appActivity.backstageOpenRecentProjectsList[e.Position];
            ProjectFile.SaveConfirmationDialog(() =>
            {
                try
                {
                    if (openedProject.location.Equals("assets"))
                    {
                        // Asset titles starting with "Project" count as unsaved blank projects and
                        // are refused, so "Project1" shows the toast. The exception is titles
                        // starting with "Project management institute process", which load from
                        // Templates/ using the title as the file name.
                        if (openedProject.title.StartsWith("Project") && !openedProject.title.StartsWith("Project management institute process"))
                        {
                            Toast.MakeText(AppActivity.PhoneActivity, "Can not open unsaved blank project!", ToastLength.Long).Show();
                        }
                        else
                        {
                            AppActivity.LoadFile(AppActivity.PhoneActivity.Assets.Open("Templates/" + openedProject.title),
                                                                                openedProject.title, null, false, false, null, false);
                        }
                    }
                    else if (openedProject.location.Equals("sample"))
                    {
                        AppActivity.LoadFile(AppActivity.PhoneActivity.Assets.Open("InitResources/sample.mpp"), "sample.mpp", null, true, false, null, false);
                    }
                    else if (openedProject.location.Equals("device"))
                    {
                        // If the stored path ends in ".xml" in any letter case, the file is loaded
                        // as XML. A stored content URI has its read grant taken and is opened
                        // through the ContentResolver; without a URI, the plain file path is
                        // opened.
                        AppActivity.OnPermissionCallback = () =>
                        {
                            string filename = openedProject.title;
                            string filePath = openedProject.filePath;
                            bool isXml = filePath.ToLower().EndsWith(".xml");
                            Stream stream;
                            if (openedProject.fileUri != null)
                            {
                                Activity.ContentResolver.TakePersistableUriPermission(openedProject.fileUri, Android.Content.ActivityFlags.GrantReadUriPermission);
                                stream = new StreamReader(Activity.ContentResolver.OpenInputStream(openedProject.fileUri)).BaseStream;
                            }
                            else
                            {
                                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                            }

                            AppActivity.LoadFile(stream, filename, openedProject.fileUri, false, false, null, isXml);
                        };

                        AppActivity.OpenFromExternalStorage();
                    }
                    else
                    {
                        AppActivity.OpenUrl(openedProject, AppActivity.PhoneActivity);
                    }
                    // In the device branch this runs right after OpenFromExternalStorage returns.
                    // Exceptions thrown inside the stored callback reach the catch below only if
                    // that callback ran before the call returned.
                    AppActivity.AddProject(AppActivity.appActivity.backstageOpenRecentProjectsList, openedProject);
                }
                catch (Exception exc)
                {
                    // Any failure removes the entry from both the in-memory list and the saved
                    // settings, then refreshes the adapter so the row disappears.
                    AppActivity.appActivity.backstageOpenRecentProjectsList.Remove(openedProject);
                    AppActivity.Settings.RemoveRecentlyOpened(openedProject);
                    AppActivity.PhoneActivity.openedProjectsListAdapter.NotifyDataSetChanged();
                    Toast.MakeText(AppActivity.PhoneActivity, "File removed or permissions expired.", ToastLength.Long).Show();
                }
            });
        }

        private void RecentProjectsListView_LayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            new Handler(AppActivity.PhoneActivity.MainLooper).PostDelayed(() =>
            {
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                });
            }, 200);
        }

        /// <summary>
        /// A rotation changes the list width, so rows are measured again after the same 200 ms
        /// delay.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            new Handler(AppActivity.PhoneActivity.MainLooper).PostDelayed(() =>
            {
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    setListViewHeightBasedOnChildren(recentProjectsListView);
                });
            }, 200);
        }

        /// <summary>
        /// Each row is measured with the list width as an upper bound and an unspecified height, so
        /// it reports its natural height. Every row adds its height plus one divider; three 48 px
        /// rows with 1 px dividers give 147. A null adapter leaves the height unchanged, an empty
        /// one sets it to 0, and any exception is swallowed without resizing.
        /// </summary>
        public static void setListViewHeightBasedOnChildren(ListView listView)
        {
            try
            {
            IListAdapter listAdapter = listView.Adapter;

            if (listAdapter == null)
            {
                return;
            }

            int totalHeight = 0;

            int desiredWidth = Android.Views.View.MeasureSpec.MakeMeasureSpec(listView.Width, Android.Views.MeasureSpecMode.AtMost);
            int desiredHeight = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);

            for (int i = 0; i < listAdapter.Count; i++)
            {
                // Passing null as the recycled view makes the adapter build a fresh row for each
                // position, so measuring never disturbs the rows already on screen.
                View listItem = listAdapter.GetView(i, null, listView);
                listItem.Measure(desiredWidth, desiredHeight);
                totalHeight += listItem.MeasuredHeight + listView.DividerHeight;
            }
                listView.LayoutParameters.Height = totalHeight;
                listView.RequestLayout();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
