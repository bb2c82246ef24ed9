/*
 * Builds the backstage Save As page, which offers one button per storage target: the device, Drive
 * 365, Project Online, SharePoint, Box, OneDrive, Dropbox and Google Drive. OnViewCreated looks up
 * the buttons, sets text and wires click handlers in that order, since the later two steps read
 * fields the first fills in. Cloud handlers hand AppActivity.MPPFile and a storage target to
 * ProjectFile.SaveAs. The device handler instead goes through the external-storage step and a
 * save-as dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using PrinoZa;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Utils;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Fragments.Backstage
{
    public class SaveAsTabFragment : Fragment
    {
        private TextView title;
        private LockableButton saveOnDeviceBtn;
        private LockableButton saveOnDrive365Btn;
        private LockableButton saveOnProjectOnlineBtn;
        private LockableButton saveOnSharepointBtn;
        private LockableButton saveOnBoxBtn;
        private LockableButton saveOnOneDriveBtn;
        private LockableButton saveOnDropboxBtn;
        private LockableButton saveOnGoogleDriveBtn;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return  Application.IsTablet ?
                    inflater.Inflate(Resource.Layout.tablet_save_as_tab, container, false) :
                    inflater.Inflate(Resource.Layout.phone_save_as_tab, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            InitializeComponents(view);
            SetLanguage();
            SetupCallbacks();
        }

        private void InitializeComponents(View view)
        {
            title = view.FindViewById<TextView>(Resource.Id.bvc_title);

            saveOnDeviceBtn = view.FindViewById<LockableButton>(Resource.Id.containerButtonSaveToDevice);
            saveOnDrive365Btn = view.FindViewById<LockableButton>(Resource.Id.containerButtonSaveToDrive365);

            saveOnProjectOnlineBtn = view.FindViewById<LockableButton>(Resource.Id.saveOnProjectOnlineBtn);
            saveOnSharepointBtn = view.FindViewById<LockableButton>(Resource.Id.saveOnSharepointBtn);
            saveOnBoxBtn = view.FindViewById<LockableButton>(Resource.Id.saveOnBoxBtn);
            saveOnOneDriveBtn = view.FindViewById<LockableButton>(Resource.Id.saveOnOneDriveBtn);
            saveOnDropboxBtn = view.FindViewById<LockableButton>(Resource.Id.saveOnDropboxBtn);
            saveOnGoogleDriveBtn = view.FindViewById<LockableButton>(Resource.Id.saveOnGoogleDriveBtn);

            // Outside universal builds the Drive 365 button is hidden. Its click handler is still
            // attached below, but a view set to Gone receives no taps.
            if (!AppActivity.IsUniversal)
            {
                saveOnDrive365Btn.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Behaves like the other backstage tabs: it forces a full garbage collection before the
        /// base call, then recolors the sign-in header on universal tablet builds.
        /// </summary>
        public override void OnResume()
        {
            System.GC.Collect();
            base.OnResume();

            if (Application.IsTablet && AppActivity.IsUniversal)
            {
                TabletMainActivity.SignInTopView?.UpdateColor(View);
            }
        }

        private void SetLanguage()
        {
            // Only the title and the first two buttons get text here. The other cloud buttons keep
            // whatever text the layout defines.
            title.Text = AppActivity.Internationalize("kFile_SaveAs");

            saveOnDeviceBtn.Text = "Device";
            // The Drive 365 label joins a localized prefix with a fixed " - Drive 365" suffix.
            saveOnDrive365Btn.Text = AppActivity.Internationalize("kDrive365_MyProjects") + " - Drive 365";
        }

        private void SetupCallbacks()
        {
            // All handlers are removed before any is added, so running this method again still
            // leaves each button with one handler.
            saveOnDeviceBtn.Click -= SaveOnDeviceBtn_Click;
            saveOnDrive365Btn.Click -= SaveOnDrive365Btn_Click;
            saveOnProjectOnlineBtn.Click -= SaveOnProjectOnlineBtn_Click;
            saveOnSharepointBtn.Click -= SaveOnSharepointBtn_Click;
            saveOnBoxBtn.Click -= SaveOnBoxBtn_Click;
            saveOnOneDriveBtn.Click -= SaveOnOneDriveBtn_Click;
            saveOnDropboxBtn.Click -= SaveOnDropboxBtn_Click;
            saveOnGoogleDriveBtn.Click -= SaveOnGoogleDriveBtn_Click;

            saveOnDeviceBtn.Click += SaveOnDeviceBtn_Click;
            saveOnDrive365Btn.Click += SaveOnDrive365Btn_Click;
            saveOnProjectOnlineBtn.Click += SaveOnProjectOnlineBtn_Click;
            saveOnSharepointBtn.Click += SaveOnSharepointBtn_Click;
            saveOnBoxBtn.Click += SaveOnBoxBtn_Click;
            saveOnOneDriveBtn.Click += SaveOnOneDriveBtn_Click;
            saveOnDropboxBtn.Click += SaveOnDropboxBtn_Click;
            saveOnGoogleDriveBtn.Click += SaveOnGoogleDriveBtn_Click;
        }

        #region Open Button Callbacks

        private void SaveOnProjectOnlineBtn_Click(object sender, EventArgs e)
        {
            // Each cloud target is taken from AppActivity.clouds by a fixed string key. The
            // project saved is always the currently loaded AppActivity.MPPFile.
            ProjectFile.SaveAs(AppActivity.MPPFile, AppActivity.clouds["projectonline"]);
        }

        private void SaveOnDrive365Btn_Click(object sender, System.EventArgs e)
        {
            // The save is refused with a message only when three things hold: the build is
            // universal, the signed-in user information is known, and the account is not a
            // business one. If UserInformation is null, or the build is not universal, the save
            // goes ahead.
            if (AppActivity.IsUniversal && 
                Subscriptions.Universal_Platform_Subscriptions.UPSHelper.Provider.UserInformation is not null && 
                !Subscriptions.Universal_Platform_Subscriptions.UPSHelper.Provider.UserInformation.IsBusiness)
            {
                InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kDrive365_NeedBusinessSubscription"));
                return;
            }

            ProjectFile.SaveAs(AppActivity.MPPFile, AppActivity.clouds["drive365"]);
        }

        private void SaveOnDeviceBtn_Click(object sender, EventArgs e)
        {
            // The save-as dialog is not opened directly. It is stored in
            // AppActivity.OnPermissionCallback, a field that SaveTabFragment also sets. It is
            // assigned before SaveOnExternalStorage is called, replacing any callback another
            // button stored.
            AppActivity.OnPermissionCallback = () =>
            {
                AppActivity.ShowSaveAsDialog(Activity, null, null);
            };

            AppActivity.SaveOnExternalStorage();
        }

        private void SaveOnOneDriveBtn_Click(object sender, EventArgs e)
        {


            // OneDrive first shows a OneDriveTypeSelect dialog. The value that dialog passes to
            // the lambda, not an entry of AppActivity.clouds, becomes the save target.
            new OneDriveTypeSelect(
                personal =>
                {
                    ProjectFile.SaveAs(AppActivity.MPPFile, personal);
                }).Show(Activity.FragmentManager, "one drive type select");

        }


        private void SaveOnBoxBtn_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveAs(AppActivity.MPPFile, AppActivity.clouds["box"]);
        }

        private void SaveOnSharepointBtn_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveAs(AppActivity.MPPFile, AppActivity.clouds["sharepoint"]);
        }

        private void SaveOnDropboxBtn_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveAs(AppActivity.MPPFile, AppActivity.clouds["dropbox"]);
        }

        private void SaveOnGoogleDriveBtn_Click(object sender, EventArgs e)
        {
            ProjectFile.SaveAs(AppActivity.MPPFile, AppActivity.clouds["googledrive"]);
        }

        #endregion
    }
}
