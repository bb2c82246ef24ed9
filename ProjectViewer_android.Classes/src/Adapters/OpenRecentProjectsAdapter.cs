/*
 * Supplies the rows for a list of recently opened projects. For each position, GetView inflates a
 * new open_file_row layout and shows the project title and location. It then picks an icon: a
 * fixed drawable for assets, sample and device locations, or otherwise a cloud logo that
 * AppActivity finds by the lowercased location. The indexer and Count read the public items list
 * directly, and each item's id is its position.
 */
using Android.App;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using ProjectViewer_android.Classes.Utils;
using PrinoZa;
using System;

namespace ProjectViewer_android.Classes.Adapters
{
    /// <summary>
    /// Adapter used to create view of recently opened files
    /// </summary>
    public class OpenRecentProjectsAdapter : BaseAdapter<OpenedProject>
    {
        Activity context;

        public List<OpenedProject> items;

        public OpenRecentProjectsAdapter(Activity context, List<OpenedProject> items)
        {
            this.context = context;
            this.items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);

            View view = new View(context);
            view = inflater.Inflate(Resource.Layout.open_file_row, null);
            OpenedProject item = items[position];

            //fill in your items
            view.FindViewById<TextView>(Resource.Id.file_name).Text = item.title;

            TextView fileLocationTextBox = view.FindViewById<TextView>(Resource.Id.file_location);

            // Prefers the Uri path and uses filePath only when fileUri is null.
            fileLocationTextBox.Text = item.fileUri != null ? item.fileUri.Path : item.filePath;

            //load image
            ImageView icon = view.FindViewById<ImageView>(Resource.Id.image_icon);

            // Cloud entries show no location text, which replaces the path set just above.
            if (!string.IsNullOrEmpty(item.cloudId))
            {
                fileLocationTextBox.Text = "";
            }

            // The location is compared in lowercase, so "Device" and "DEVICE" both match; a null
            // location throws here, outside the try block.
            if (item.location.ToLower().Equals("assets") || item.location.ToLower().Equals("sample") || item.location.ToLower().Equals("device"))
            {
                icon.SetImageResource(Resource.Drawable.Ms);
            }
                else
            {

                // Any failure in the cloud logo lookup is caught and ignored, and the icon stays
                // as the layout defines it.
                try
                {


                        int imgRes = AppActivity.GetClouConsumerLogo(AppActivity.clouds[item.location.ToLower()]);

                            icon.SetImageResource(imgRes);


                }
                catch (Exception ex)
                {

                }
            }



            return view;
        }

        public override OpenedProject this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }
    }
}
