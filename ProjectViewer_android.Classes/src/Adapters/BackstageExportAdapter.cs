/*
 * Supplies the rows of a list of export options, each showing the option text twice and, when that
 * text equals one of the localized export labels, a matching icon and a two-line localized
 * description. Matching compares against translated strings, so the items array must hold those
 * same translated labels for icons and descriptions to appear. After binding, every child of the
 * row's container is disabled.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace ProjectViewer_android.Classes.Adapters
{
    class BackstageExportAdapter : BaseAdapter
    {
        Context context;
        /// <summary>
        /// Row texts in display order; Count is their length and GetView indexes them directly by
        /// position.
        /// </summary>
        string[] items;

        public BackstageExportAdapter(Context context, string[] items)
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Rows come from the layout inflater service of the stored context, and a new row is
        /// inflated without a parent.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A view is built only when none is recycled; either way it gets this row's text and
            // image.
            LayoutInflater inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);

            View view = convertView;
            if (view == null)
            {
                // Get a new instance of the row layout view
                view = new View(context);

                // Inflate the layout for each list row
                view = inflater.Inflate(Resource.Layout.layouts_Adapter_BackstageExportAdapter_subItems, null);
            }

            // The same option text goes into two separate text views of the row.
            view.FindViewById<TextView>(Resource.Id.layouts_Adapter_BackstageExportAdapter_Text1).Text = items[position];
            view.FindViewById<TextView>(Resource.Id.layouts_Adapter_BackstageExportAdapter_Text11).Text = items[position];

            TextView text2 = view.FindViewById<TextView>(Resource.Id.layouts_Adapter_BackstageExportAdapter_Text2);
            ImageView image = view.FindViewById<ImageView>(Resource.Id.layouts_Adapter_BackstageExportAdapter_Image);

            String exportOption = items[position];
            // Labels are resolved through AppActivity.Internationalize on each call and compared
            // with ordinal equality. An item matching none of the five labels leaves the image and
            // second text view as they already were.
            if (exportOption.Equals(AppActivity.Internationalize("kFile_ExportToPDF")))
            {
                image.SetImageResource(Resource.Drawable.files_export_any_size);                    
                text2.Text = AppActivity.Internationalize("kFile_Export_PDF_Line1") + " \n" + AppActivity.Internationalize("kFile_Export_PDF_Line2");
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_ExportToExcel")))
            {
                image.SetImageResource(Resource.Drawable.files_export_any_Excel);
                text2.Text = AppActivity.Internationalize("kFile_Export_Excel_Line1") + "\n" + AppActivity.Internationalize("kFile_Export_Excel_Line2");
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_ExportToImage")))
            {
                image.SetImageResource(Resource.Drawable.files_export_scaled);
                text2.Text = AppActivity.Internationalize("kFile_Export_Image_Line1") + "\n" + AppActivity.Internationalize("kFile_Export_Image_Line2");
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_ExportToXML")))
            {
                image.SetImageResource(Resource.Drawable.files_export_as_XML);
                text2.Text = AppActivity.Internationalize("kFile_Export_XML_Line1") + "\n" + AppActivity.Internationalize("kFile_Export_XML_Line2");
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_ExportToMPP")))
            {
                image.SetImageResource(Resource.Drawable.files_export_in_previous_MS_Project_R);
                text2.Text = AppActivity.Internationalize("kFile_Export_MPP_Line1") + "\n" + AppActivity.Internationalize("kFile_Export_MPP_Line2");
            }

            //disable all the selectable items.
            LinearLayout containerView = view.FindViewById<LinearLayout>(Resource.Id.layouts_Adapter_BackstageExportAdapter_container);
            // Each direct child of the container is disabled on every bind, recycled rows
            // included.
            for (int i = 0; i < containerView.ChildCount; i++)
            {
                containerView.GetChildAt(i).Enabled = false;
            }

            return view;
        }

        public override int Count
        {
            get { return items.Length; }
        }

        /// <summary>
        /// Every row reports id 0 and GetItem returns null, so the adapter's data reaches callers
        /// only through the views it builds.
        /// </summary>
        public override long GetItemId(int position)
        {
            return 0;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
    }
}
