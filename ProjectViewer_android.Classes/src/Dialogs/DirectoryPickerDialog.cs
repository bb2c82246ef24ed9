using System;
using Android.Widget;
using PrinoZa;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Picks the cloud folder and the file name to save a project under. On Save, chosenItem is
    /// the open folder, fullPath its path and fileName the typed name; onPickedDirectory runs and
    /// the caller closes the dialog. A tapped file gives its name.
    /// </summary>
    public class DirectoryPickerDialog : CloudBrowserDialog
    {
        public CloudItem chosenItem;
        public string fileName;
        public string fullPath;
        public Action onPickedDirectory;

        private EditText fileNameText;

        public DirectoryPickerDialog(string fileName)
        {
            this.fileName = fileName;
        }

        protected override void AddControls(LinearLayout root)
        {
            fileNameText = new EditText(Activity) { Text = fileName };
            root.AddView(fileNameText);

            var saveButton = new Button(Activity) { Text = AppActivity.Internationalize("kFile_Save") };
            saveButton.Click += (sender, e) =>
            {
                if (string.IsNullOrWhiteSpace(fileNameText.Text))
                    return;

                fileName = fileNameText.Text.Trim();
                if (fileName.EndsWith(".mpp", StringComparison.OrdinalIgnoreCase))
                    fileName = fileName.Substring(0, fileName.Length - 4);
                chosenItem = CurrentFolder;
                fullPath = CurrentPath;
                onPickedDirectory?.Invoke();
            };
            root.AddView(saveButton);
        }

        protected override void OnFileChosen(CloudItem item)
        {
            fileNameText.Text = item.Name;
        }
    }
}
