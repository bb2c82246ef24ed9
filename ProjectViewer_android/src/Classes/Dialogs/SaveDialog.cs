/*
 * Shows a small dialog with a name field, a Save button and a Cancel button, and writes the plan
 * given to the constructor into the public downloads folder as the typed name plus ".mpp".
 * OnCreateView binds the views, applies localized texts and fills the field with the current
 * plan's name minus its extension. OkButtonClick then builds the path, writes the bytes and
 * dismisses the dialog. The default name is read from AppActivity.MPPFile, while the bytes written
 * come from mFile.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.IO;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Dialog that asks for a file name and saves the plan under it in the public downloads folder.
    /// The file and activity come in through the constructor; a parameterless constructor lets the
    /// system recreate the fragment.
    /// </summary>
    class SaveDialog : DialogFragment
    {
        /// <summary>
        /// Plan written on save; only the two-argument constructor sets it.
        /// </summary>
        private MPPFile mFile;
        /// <summary>
        /// Used as the context for toasts. It is null after the parameterless constructor, and in
        /// that case the fragment's own Activity is used instead.
        /// </summary>
        private readonly Activity parentActivity;
        private View rootView;

        private string filePath = "";
        private Java.IO.File documents;

        private EditText fileName;
        private Button saveButton;
        private Button cancelButton;

        private TextView title;

        public SaveDialog()
        {
        }

        public SaveDialog(MPPFile file, Activity activity)
        {
            mFile = file;
            parentActivity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.saveDialog, container, false);

            saveButton = rootView.FindViewById<Button>(Resource.Id.saveDialogOkBtn);
            cancelButton = rootView.FindViewById<Button>(Resource.Id.saveDialogCancelBtn);

            title = rootView.FindViewById<TextView>(Resource.Id.saveDialogTitle);

            fileName = rootView.FindViewById<EditText>(Resource.Id.saveDialogFileName);

            // Runs after the FindViewById calls because it writes texts into those views. Passing
            // false keeps the layout's own texts when the language is "En".
            SetLanguage(false);

            saveButton.Click += OkButtonClick;
            cancelButton.Click += CancelButtonClick;

            Dialog.RequestWindowFeature(1);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            //gets user's downloads directory and makes default filepath
            documents = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            filePath = System.IO.Path.Combine(documents.ToString(), AppActivity.MPPFile.mFileName);

            // Only the empty string and exactly three spaces count as no name. In those cases the
            // field stays empty and shows its hint.
            if(!AppActivity.MPPFile.mFileName.Equals("   ") && !AppActivity.MPPFile.mFileName.Equals(""))
            {
                // This strips the extension, so "plan.mpp" shows as "plan". A name with no dot
                // is shown as it stands.
                int dotIndex = AppActivity.MPPFile.mFileName.LastIndexOf(".");
                fileName.Text = dotIndex >= 0 ? AppActivity.MPPFile.mFileName.Remove(dotIndex) : AppActivity.MPPFile.mFileName;
            }

            return rootView;
        }

        private void OkButtonClick(object sender, EventArgs args)
        {
            //makes sure that filename is not empty
            if (!fileName.Text.Equals("") && !fileName.Text.Equals("   "))
            {
                // For the input "plan" this gives <downloads>/plan.mpp. The extension is always
                // appended, so a typed "plan.mpp" becomes plan.mpp.mpp.
                filePath = System.IO.Path.Combine(documents.ToString(),  fileName.Text + ".mpp");

                try
                {
                    // FileMode.Create replaces any existing file of the same name. The using block
                    // closes the stream before Dismiss runs, so the dialog closes only after a
                    // complete write.
                    using (var file = new FileStream(filePath, FileMode.Create))
                        mFile.Save("mpp", out string contentType).WriteTo(file);
                    Dismiss();
                    
                }
                catch(Exception e)
                {
                    // On any failure the dialog stays open and the full exception text is shown.
                    Toast.MakeText(parentActivity ?? Activity, e.ToString(), ToastLength.Long).Show();
                }
                
            }
            else
            {
                // Reached for "" or "   ". The Save As label followed by "!" serves as the prompt.
                Toast.MakeText(parentActivity ?? Activity, AppActivity.Internationalize("kFile_SaveAs") + "!", ToastLength.Long).Show();
            }
        }

        private void CancelButtonClick(object sender, EventArgs args)
        {
            Dismiss();
        }

        public void SetLanguage(bool ByPass)
        {
            // True forces the localized texts even for "En". False sets them only when Language is
            // not "En".
            if (ByPass || (!ByPass && AppActivity.Language != "En"))
            {
                saveButton.Text = AppActivity.Internationalize("kFile_Save");
                cancelButton.Text = AppActivity.Internationalize("kCancel");
                fileName.Hint = AppActivity.Internationalize("kFRMPageSetup_Header_General_FileName");

                title.Text = AppActivity.Internationalize("kFile_SaveAs");
            }
        }
    }
}
