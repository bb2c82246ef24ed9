/*
 * Asks for a file name and builds a full save path from a folder, that name and a fixed extension.
 * The constructor stores the texts and the folder; OnViewCreated binds them to the views and
 * attaches the button handlers, which OnDestroyView detaches. Save dismisses the dialog and passes
 * the path to SaveClicked; Cancel dismisses and calls CancelClicked. Either delegate may be left
 * null.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.License;
using System;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
    public sealed class SaveFileDialog : DialogFragment
    {
        #region Fields
        private EditText filenameEditText;
        private Button saveBtn, cancelBtn;
        private TextView titleTextView, saveExtensionTextView;
        private readonly string title;
        private readonly string filenamePlaceholder;
        private readonly string fileExtension;
        /// <summary>
        /// Holds the folder until Save, then is replaced by the full path handed to SaveClicked.
        /// </summary>
        private string filePath;
        public delegate void SaveClickedEventHandler(object sender, string filePath);
        /// <summary>
        /// These are public delegate fields rather than events, so callers assign them directly.
        /// Both are invoked only when set.
        /// </summary>
        public SaveClickedEventHandler SaveClicked;
        public EventHandler CancelClicked;
        #endregion

        #region Properties
        public LicenseManager.LicenseModes MinimumLicense { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The summary of the file that should be created
        /// </summary>
        /// <param name="title">The title of the Dialog</param>
        /// <param name="filenamePlaceholder">The placeholder of the filename EditText</param>
        /// <param name="fileExtension">The shown extension on the Dialog (Eg. ".mpp")</param>
        /// <param name="folderPath">This is an anchor directory where the file will be exported</param>
        public SaveFileDialog(string title, string folderPath, string filenamePlaceholder, string fileExtension,
                                LicenseManager.LicenseModes minimumLicense = LicenseManager.LicenseModes.Free)
        {
            this.title = title;
            this.filenamePlaceholder = filenamePlaceholder;
            this.fileExtension = fileExtension;
            filePath = folderPath;
            MinimumLicense = minimumLicense;
        }
        #endregion
        #region Methods

        #region Xamarin Methods
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.RequestWindowFeature(1);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            // AdvancedViewer gets the SaveFileExtensionDialog layout; every other license mode
            // gets SaveFileDialog.
            if (MinimumLicense == LicenseManager.LicenseModes.AdvancedViewer)
                return inflater.Inflate(Resource.Layout.SaveFileExtensionDialog, container, false);
            else if (MinimumLicense == LicenseManager.LicenseModes.Free)
                return inflater.Inflate(Resource.Layout.SaveFileDialog, container, false);
            else
                return inflater.Inflate(Resource.Layout.SaveFileDialog, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            saveBtn = view.FindViewById<Button>(Resource.Id.saveBtn);
            cancelBtn = view.FindViewById<Button>(Resource.Id.cancelBtn);
            titleTextView = view.FindViewById<TextView>(Resource.Id.title_textview);

            filenameEditText = view.FindViewById<EditText>(Resource.Id.filenameEditText);
            saveExtensionTextView = view.FindViewById<TextView>(Resource.Id.saveExtensionTextView);

            titleTextView.Text = title;
            filenameEditText.Hint = filenamePlaceholder;
            saveExtensionTextView.Text = fileExtension;

            // Removing before adding keeps each handler attached at most once.
            cancelBtn.Click -= CancelBtn_Click;
            cancelBtn.Click += CancelBtn_Click;
            saveBtn.Click -= SaveBtn_Click;
            saveBtn.Click += SaveBtn_Click;

            SetLanguage();
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null) return;

            if (Application.IsTablet)
            {
                // On tablets the width is the smaller of the screen width and dialog_width_large,
                // e.g. a 1200 px screen and a 900 px dimension give 900.
                var width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels,
                           this.View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width_large));
                Dialog.Window.SetLayout(width, -2);
            }
        }

        public override void OnDestroyView()
        {
            // Detaches both handlers before base teardown, so the buttons no longer call into this
            // dialog.
            cancelBtn.Click -= CancelBtn_Click;
            saveBtn.Click -= SaveBtn_Click;
            base.OnDestroyView();
        }
        #endregion

        #region Xamarin Live Cycle
        private void SetLanguage()
        {
            saveBtn.Text = AppActivity.Internationalize("kFile_Save");
            cancelBtn.Text = AppActivity.Internationalize("kCancel");
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            // An empty name stops here with a toast and leaves the dialog open. Any non-empty
            // text, even spaces, is accepted.
            if (filenameEditText.Text.Length == 0)
            {
                Toast.MakeText(this.Activity, "Please insert a filename!", ToastLength.Long).Show();
                return;
            }

            // Example: folder "exports/", name "plan" and extension ".mpp" give
            // "exports//plan.mpp", which Replace turns into "exports/plan.mpp".
            filePath = filePath + "/" + filenameEditText.Text + fileExtension;
            filePath = filePath.Replace("//", "/");

            // The dialog is dismissed before SaveClicked runs, so the handler works with the
            // dialog already closing.
            Dismiss();
            SaveClicked?.Invoke(sender, filePath);
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Dismiss();
            CancelClicked?.Invoke(sender, e); //has anyone else registered to this event? If no, this will throw a nullreference exception => use insted this?.event? pattern which checks only for not null
        }
        #endregion
        #endregion
    }
}
