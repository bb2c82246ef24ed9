/*
 * Builds the phone backstage screen for opening a project: it inflates a layout, wires each source
 * button to a handler and sets localized labels. Most cloud buttons pass a fixed key from
 * AppActivity.clouds to OpenFromCloud with true. OneDrive instead goes through a save confirmation
 * and a type-selection dialog, and passes false. Opening from the device stores a callback on
 * AppActivity before calling OpenFromExternalStorage. That callback starts a document picker with
 * request code 1, and OnActivityResult hands the result to OpenProjectFromDevice. The sample
 * button loads a bundled asset and records it in the shared recent-projects list.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ValdeTra.src.support.Tracking;
using PrinoZa;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Utils;
using AndroidUri = Android.Net.Uri;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
    public class OpenTabFragment : Fragment
    {
        /// <summary>
        /// These views are assigned only in OnCreateView, so SetLanguage and every click handler
        /// depend on that method having run first.
        /// </summary>
        private TextView title;
        private Button openFromDeviceButton;
        private Button openFromDrive365Button;
        private Button openFromBox;
        private Button openFromDropbox;
        private Button openFromGoogleDrive;
        private Button openFromOneDrive;
        private Button openFromSharePoint;
        private Button openFromProjectOnline;
        private Button openFromUrl;
        private Button openSampleButton;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Passing false for attachToRoot leaves attaching to the fragment manager, which adds
            // the returned view itself; attaching here as well would add it twice.
            var openTabFragmentView = inflater.Inflate(Resource.Layout.phone_backstage_open, container, false);

            title = openTabFragmentView.FindViewById<TextView>(Resource.Id.open_title);
            openFromDeviceButton = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_device_btn);
            openFromDrive365Button = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_drive365_btn);
            openFromBox = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_box_btn);
            openFromDropbox = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_dropbox_btn);
            openFromGoogleDrive = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_google_btn);
            openFromOneDrive = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_onedrive_btn);
            openFromSharePoint = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_sharepoint_btn);
            openFromProjectOnline = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_projectonline_btn);
            openFromUrl = openTabFragmentView.FindViewById<Button>(Resource.Id.open_from_url_btn);
            openSampleButton = openTabFragmentView.FindViewById<Button>(Resource.Id.open_sample_btn);

            // Outside the universal build the Drive 365 button is set to Gone, so it takes no
            // space and cannot be tapped. It is still wired and labelled below.
            if (!AppActivity.IsUniversal)
            {
                openFromDrive365Button.Visibility = ViewStates.Gone;
            }

            // Each handler is removed before it is added, so a button never holds two
            // subscriptions to the same handler. Removing a handler that was never added does
            // nothing in C#.
            openFromDeviceButton.Click -= OpenFromDeviceButton_Click;
            openFromDeviceButton.Click += OpenFromDeviceButton_Click;

            openFromDrive365Button.Click -= OpenFromDrive365Button_Click;
            openFromDrive365Button.Click += OpenFromDrive365Button_Click;

            openFromBox.Click -= OpenFromBox_Click;
            openFromBox.Click += OpenFromBox_Click;

            openFromDropbox.Click -= OpenFromDropbox_Click;
            openFromDropbox.Click += OpenFromDropbox_Click;

            openFromGoogleDrive.Click -= OpenFromGoogleDrive_Click;
            openFromGoogleDrive.Click += OpenFromGoogleDrive_Click;

            openFromOneDrive.Click -= OpenFromOneDrive_Click;
            openFromOneDrive.Click += OpenFromOneDrive_Click;

            openFromSharePoint.Click -= OpenFromSharePoint_Click;
            openFromSharePoint.Click += OpenFromSharePoint_Click;

            openFromProjectOnline.Click -= OpenFromProjectOnline_Click;
            openFromProjectOnline.Click += OpenFromProjectOnline_Click;

            openFromUrl.Click -= OpenFromUrl_Click;
            openFromUrl.Click += OpenFromUrl_Click;

            openSampleButton.Click -= OpenSampleButton_Click;
            openSampleButton.Click += OpenSampleButton_Click;

            // Labels are set after the lookups above because SetLanguage writes straight into
            // those fields.
            SetLanguage();

            return openTabFragmentView;
        }

        /// <summary>
        /// The title and the device button share one translation key. The Drive 365 label is the
        /// translated text plus a fixed " - Drive 365" suffix. The sample button is not touched
        /// here, so it keeps the text from the layout.
        /// </summary>
        private void SetLanguage()
        {
            title.Text = AppActivity.Internationalize("kFile_Open");
            openFromDeviceButton.Text = AppActivity.Internationalize("kFile_Open");
            openFromDrive365Button.Text = $"{AppActivity.Internationalize("kDrive365_MyProjects")} - Drive 365";
            openFromBox.Text = AppActivity.Internationalize("kFile_OpenBox");
            openFromDropbox.Text = AppActivity.Internationalize("kFile_OpenDropbox");
            openFromGoogleDrive.Text = AppActivity.Internationalize("kFile_OpenGoogle");
            openFromOneDrive.Text = AppActivity.Internationalize("kFile_OpenOneDrive");
            openFromSharePoint.Text = AppActivity.Internationalize("kFile_OpenSharepoint");
            openFromProjectOnline.Text = AppActivity.Internationalize("kFile_ProjectOnline");
            openFromUrl.Text = AppActivity.Internationalize("kFile_OpenUrl");
        }

        /// <summary>
        /// The cloud handlers here and below differ only in the dictionary key they look up; each
        /// passes true, while the OneDrive path passes false.
        /// </summary>
        private void OpenFromDrive365Button_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["drive365"], true);
        }

        /// <summary>
        /// OpenFromUrl is reached only through the action handed to SaveConfirmationDialog, never
        /// directly from the click.
        /// </summary>
        private void OpenFromUrl_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveConfirmationDialog(() =>
            {
                AppActivity.OpenFromUrl();
            });
        }

        private void OpenFromSharePoint_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["sharepoint"], true);
        }

        private void OpenFromProjectOnline_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["projectonline"], true);
        }

        /// <summary>
        /// There are two nested steps: first the save confirmation, then a OneDriveTypeSelect
        /// dialog. That dialog's callback receives the chosen CloudStorageConsumer and opens it
        /// with false.
        /// </summary>
        private void OpenFromOneDrive_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveConfirmationDialog(() =>
            {
                new OneDriveTypeSelect((CloudStorageConsumer cloudStorageConsumer) => 
                {
                    AppActivity.OpenFromCloud(cloudStorageConsumer, false);
                }).Show(Activity.FragmentManager, "one drive type select");
            });
        }

        private void OpenFromGoogleDrive_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["googledrive"], true);
        }

        private void OpenFromDropbox_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["dropbox"], true);
        }

        private void OpenFromBox_Click(object sender, EventArgs e)
        {
            AppActivity.OpenFromCloud(AppActivity.clouds["box"], true);
        }

        /// <summary>
        /// The picker logic is stored as AppActivity.OnPermissionCallback before
        /// OpenFromExternalStorage is called; the click itself starts nothing.
        /// </summary>
        private void OpenFromDeviceButton_Click(object sender, EventArgs e)
        {
            AppActivity.OnPermissionCallback = () =>
            {
                ProjectFile.SaveConfirmationDialog(() =>
                    {
                            Intent intent = new Intent(Intent.ActionOpenDocument);
                            intent.SetType("*/*");
                            intent.AddFlags(ActivityFlags.GrantPersistableUriPermission | ActivityFlags.GrantReadUriPermission);
                            intent.AddCategory(Intent.CategoryOpenable);

                        try
                        {
                            // Request code 1 must match the check in OnActivityResult. If no
                            // activity can handle the chooser, the exception is logged and a toast
                            // is shown instead.
                            StartActivityForResult(Intent.CreateChooser(intent, "Select mpp file"), 1);
                        }
                        catch (Exception ex)
                        {
                            Tracking.TrackError(ex);
                            Toast.MakeText(this.Context, "Please install a File Manager.", ToastLength.Short).Show();
                        }
                    }
                );
            };

            AppActivity.OpenFromExternalStorage();
        }

        /// <summary>
        /// Only a successful result with request code 1 is handled, so a cancelled pick is ignored.
        /// The returned intent goes to OpenProjectFromDevice with an empty continuation.
        /// </summary>
        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok && requestCode == 1)
            {
                AppActivity.OpenProjectFromDevice(data, () => { });
            }
        }

        /// <summary>
        /// The sample is read from the APK assets rather than from storage. It is then recorded as
        /// the opened project and added to backstageOpenRecentProjectsList, and the phone adapter
        /// is notified so the recent list redraws with the new entry.
        /// </summary>
        private void OpenSampleButton_Click(object sender, EventArgs e)
        {
            AppActivity.LoadFile(Activity.Assets.Open("InitResources/sample.mpp"), "sample.mpp", null, true, false, null, false);
            AppActivity.OpenedProject = new OpenedProject("sample.mpp", "ProjectViewer/sample.mpp", "sample", Resource.Drawable.loadingCircle, "", null);
            AppActivity.AddProject(AppActivity.appActivity.backstageOpenRecentProjectsList, AppActivity.OpenedProject);
            AppActivity.PhoneActivity.openedProjectsListAdapter.NotifyDataSetChanged();
        }
    }
}
