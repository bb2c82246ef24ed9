/*
 * Describes a file in cloud storage and saves project streams there through its storage consumer.
 * A location is built either from a consumer, a file name and a target folder for a new file, or
 * from an existing cloud item whose consumer is looked up by name. Save either overwrites the
 * stored item or creates a new one, and it keeps the item the consumer returns; the share link is
 * built from that item.
 */
using System;
using System.IO;
using Android.App;
using Android.Widget;
using PrinoZa;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Fragments.Phone.Dialogs;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using static ProjectViewer_android.Classes.Subscriptions.Provider.UniversalPlatform;


namespace ProjectViewer_android.Classes.Utils
{
    public class CloudFileLocation : FileLocation
    {
        public CloudItem CloudItem { get; private set; }
        public CloudStorageConsumer CloudStorageConsumer { get; private set; }
        public String FileName { get; private set; }
        public String FolderId { get; private set; }

        public bool IsCloud
        {
            get { return true; }
        }

        public CloudFileLocation(CloudStorageConsumer cloud, String filename, String folderId)
        {
            this.CloudStorageConsumer = cloud;
            this.FileName = filename;
            this.FolderId = folderId;
        }

        public CloudFileLocation(CloudItem item)
        {
            CloudItem = item;
            // The dictionary key is the item's consumer name lowercased, so AppActivity.clouds
            // must hold the consumer under a lowercase key or the indexer throws.
            CloudStorageConsumer = AppActivity.clouds[item.cloudConsumer.ToLower()];
            FileName = item.Name;
            FolderId = item.Id;
        }

        public void Save(Stream src, string contentType, bool overwrite)
        {
            // Universal-platform users whose account is not a business one get a message on the UI
            // thread, and nothing is saved.
            if (AppActivity.IsUniversal &&
                UPSHelper.Provider.UserInformation != null &&
                !UPSHelper.Provider.UserInformation.IsBusiness)
            {
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    InformationDialog.Show(AppActivity.ApplicationName, AppActivity.Internationalize("kDrive365_NeedBusinessSubscription"));
                });
                return;
            }

            // Overwriting uses CloudItem.Id, so it needs a location built from an existing item;
            // creating a new file uses FileName and FolderId instead.
            if (overwrite)
                CloudItem = CloudStorageConsumer.SaveOverwriteDocument(src, CloudItem.Id);
            else
                CloudItem = CloudStorageConsumer.SaveCreateDocument(src, FileName, contentType, FolderId);
        }


        public string GetShareLink()
        {
            string link = "https://www.viewer.example/share/tViews.aspx";
            string errorMessage = AppActivity.Internationalize("kShareLink_LocationNotSupported");

            var cityService = new Func<string>(() => CloudStorageConsumer.GenerateShareUrlParam(CloudItem));

            return link + "?mppFile=" + cityService();
        }
    }
}
