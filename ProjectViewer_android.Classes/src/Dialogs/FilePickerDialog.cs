using System;
using PrinoZa;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Picks a project file in a cloud storage; onPickedFile runs with chosenItem set, and the
    /// caller closes the dialog.
    /// </summary>
    public class FilePickerDialog : CloudBrowserDialog
    {
        public CloudItem chosenItem;
        public Action onPickedFile;

        public FilePickerDialog(CloudStorageConsumer consumer)
        {
            this.consumer = consumer;
        }

        protected override void OnFileChosen(CloudItem item)
        {
            chosenItem = item;
            onPickedFile?.Invoke();
        }
    }
}
