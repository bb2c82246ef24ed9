/*
 * Builds the backstage Save page, whose single button writes the loaded project back to
 * AppActivity.CurrentFileLocation. The click handler registers a callback with AppActivity and
 * then calls the external-storage step. The callback either falls back to the save-as dialog or
 * saves on a worker thread while a loading dialog is shown. Either way, the result is reported on
 * the UI thread.
 */
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Utils;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Fragments.Backstage
{
    public class SaveTabFragment : Fragment
    {
        private TextView title;
        private LockableButton saveBtn;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return Application.IsTablet ?
                inflater.Inflate(Resource.Layout.tablet_save_tab, container, false) :
                inflater.Inflate(Resource.Layout.phone_save_tab, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            InitializeComponents(view);
            SetLanguage();
            SetupCallbacks();
        }

        public override void OnResume()
        {
            System.GC.Collect();
            base.OnResume();

            if (Application.IsTablet && AppActivity.IsUniversal)
            {
                TabletMainActivity.SignInTopView?.UpdateColor(View);
            }
        }

        #region Layout

        private void InitializeComponents(View v)
        {
            title = v.FindViewById<TextView>(Resource.Id.bvc_title);
            saveBtn = v.FindViewById<LockableButton>(Resource.Id.containerButtonSave);
        }

        private void SetLanguage()
        {
            title.Text = AppActivity.Internationalize("kFile_Save");
            saveBtn.Text = AppActivity.Internationalize("kFile_Save");
        }

        private void SetupCallbacks()
        {
            saveBtn.Click -= SaveBtn_Click;
            saveBtn.Click += SaveBtn_Click;
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            // Stored in the shared AppActivity.OnPermissionCallback before SaveOnExternalStorage
            // is called, replacing any callback set by another tab.
            AppActivity.OnPermissionCallback = () =>
            {
                // With no current location there is nothing to overwrite, so the save-as dialog is
                // shown instead.
                if (AppActivity.CurrentFileLocation == null)
                {
                    AppActivity.ShowSaveAsDialog(Activity, null, null);
                    return;
                }

                LoadingDialog loadingDialog = new LoadingDialog();
                loadingDialog.Show(Activity.FragmentManager, "Loading dialog");

                // The save runs on a thread-pool thread, and every UI change from there goes
                // through RunOnUiThreadHelper.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        // The format string follows how the project was loaded: an XML project is
                        // written as "XML", any other as "MPP".
                        ProjectFile.Save(AppActivity.MPPFile, AppActivity.CurrentFileLocation, AppActivity.MPPFile.IsXML ? "XML" : "MPP", true);
                        AppActivity.RunOnUiThreadHelper.Execute(() =>
                        {
                            Toast.MakeText(Activity, AppActivity.Internationalize("kFile_SavedMsg"), ToastLength.Long).Show();
                        });
                    }
                    catch
                    {
                        // Any exception from the save is caught here and shown as a write-error
                        // dialog, and the worker thread carries on.
                        AppActivity.RunOnUiThreadHelper.Execute(() =>
                        {
                            InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kException_SAVE_WRITE"));
                        });
                    }

                    // In both outcomes the dismissal is queued after the toast or error dialog,
                    // because the catch handles every exception and execution always reaches this
                    // step.
                    AppActivity.RunOnUiThreadHelper.Execute(() =>
                    {
                        loadingDialog.Dismiss();
                    });
                });
            };

            AppActivity.SaveOnExternalStorage();
        }

        #endregion
    }
}
