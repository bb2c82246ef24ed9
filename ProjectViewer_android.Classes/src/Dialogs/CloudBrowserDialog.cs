/*
 * Keeps a stack of opened folders and lists the top one. The listing runs on a thread-pool thread;
 * its result, or the error message as a toast, goes back to the UI thread. Below the root, a "..."
 * row heads the list, so tapped positions are shifted back by one before they index the listing.
 * Subclasses add controls above the list and decide what a tapped file does.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using PrinoZa;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Browses the folders of a cloud storage: folders first, then the project files (.mpp, .xml)
    /// of the open folder. A folder opens on a tap, and "..." goes back up. What a chosen file or
    /// folder does is up to the subclass.
    /// </summary>
    public abstract class CloudBrowserDialog : DialogFragment
    {
        /// <summary>
        /// Only files with these extensions are requested from the storage.
        /// </summary>
        private static readonly string[] ProjectExtensions = { ".mpp", ".xml" };

        public CloudStorageConsumer consumer;

        /// <summary>
        /// The open folders, the storage's root first.
        /// </summary>
        protected readonly List<CloudItem> folders = new List<CloudItem>();
        /// <summary>
        /// The listing on screen, in list order and without the "..." row.
        /// </summary>
        private List<CloudItem> items = new List<CloudItem>();
        private ListView listView;
        private TextView pathLabel;

        /// <summary>
        /// The top of the stack; OnCreateView guarantees at least the root.
        /// </summary>
        protected CloudItem CurrentFolder => folders[folders.Count - 1];

        protected string CurrentPath
        {
            get
            {
                // The root always shows as "/".
                if (folders.Count == 1)
                    return "/";
                // Without a FullPath, the path is built from the names below the root: root, "A",
                // "B" gives "/A/B".
                if (!string.IsNullOrEmpty(CurrentFolder.FullPath))
                    return CurrentFolder.FullPath;
                string path = "";
                for (int i = 1; i < folders.Count; i++)
                    path += "/" + folders[i].Name;
                return path;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = new LinearLayout(Activity) { Orientation = Orientation.Vertical };

            pathLabel = new TextView(Activity);
            root.AddView(pathLabel);

            AddControls(root);

            listView = new ListView(Activity);
            listView.ItemClick += ListView_ItemClick;
            root.AddView(listView);

            // The root is added only when the stack is empty, so a view created again keeps the
            // folders already opened.
            if (folders.Count == 0)
                folders.Add(new CloudItem { Id = consumer.getRootFolderId(), Name = "", FullPath = "/", isFolder = true });
            ShowFolder();

            return root;
        }

        /// <summary>
        /// Controls shown above the list (none by default).
        /// </summary>
        protected virtual void AddControls(LinearLayout root)
        {
        }

        protected abstract void OnFileChosen(CloudItem item);

        private void ShowFolder()
        {
            pathLabel.Text = consumer.PickerName + ": " + CurrentPath;
            // Captured before queueing, so the worker lists the folder that was on top when it was
            // asked for.
            CloudItem folder = CurrentFolder;
            ThreadPool.QueueUserWorkItem(state =>
            {
                List<CloudItem> listed;
                try
                {
                    listed = consumer.ListFilesInFolder(folder.Id, ProjectExtensions);
                }
                catch (Exception ex)
                {
                    // On failure the list keeps its previous content.
                    AppActivity.RunOnUiThreadHelper.Execute(() => Toast.MakeText(Activity, ex.Message, ToastLength.Long).Show());
                    return;
                }

                // Folders come first; both groups keep the storage's order.
                listed.Sort((a, b) => b.isFolder.CompareTo(a.isFolder));
                // ShowItems changes views, so it runs on the UI thread.
                AppActivity.RunOnUiThreadHelper.Execute(() => ShowItems(listed));
            });
        }

        private void ShowItems(List<CloudItem> listed)
        {
            items = listed;
            var names = new List<string>();
            // "..." appears only below the root and moves every item down one position.
            if (folders.Count > 1)
                names.Add("...");
            foreach (CloudItem item in items)
                names.Add(item.isFolder ? item.Name + "/" : item.Name);
            listView.Adapter = new CustomAdapter(Activity, Resource.Layout.SpinnerItem, names.ToArray());
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int position = e.Position;
            if (folders.Count > 1)
            {
                // Position 0 is "...": the top folder is popped and its parent is listed.
                if (position == 0)
                {
                    folders.RemoveAt(folders.Count - 1);
                    ShowFolder();
                    return;
                }
                // Undoes the shift so the position indexes items.
                position--;
            }

            CloudItem item = items[position];
            if (item.isFolder)
            {
                // A folder is pushed onto the stack and listed.
                folders.Add(item);
                ShowFolder();
            }
            else
            {
                // Files are handed to the subclass.
                OnFileChosen(item);
            }
        }
    }
}
