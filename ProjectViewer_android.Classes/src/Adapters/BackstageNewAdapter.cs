/*
 * Supplies rows for a list of new-file choices: each row gets the text of its array entry and an
 * image picked by comparing that text with each localised option name in turn. Count is the
 * array's length, so the framework only asks GetView for positions that index into the stored
 * array. Items are plain strings with no ids of their own, so a click handler elsewhere has to
 * work from the position or the row text.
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
    /// <summary>
    /// Lists the choices for a new file, matching each row's localised text to an image.
    /// </summary>
    class BackstageNewAdapter : BaseAdapter
    {
        /// <summary>
        /// Kept only to look up the layout inflater on each GetView call.
        /// </summary>
        Context context;
        /// <summary>
        /// The caller's array reference is stored as is, so changing its entries changes what later
        /// rows show.
        /// </summary>
        string[] items;

        public BackstageNewAdapter(Context context, string[] items)
        {
            this.context = context;
            this.items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Fetched on every call, even when a recycled view means nothing is inflated.
            LayoutInflater inflater = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService));

            // A view is built only when none is recycled; either way it gets this row's text and
            // image.
            View view = convertView;
            if (view == null)
            {
                // Get a new instance of the row layout view
                view = new View(context);

                // Inflate the layout for each list row
                view = inflater.Inflate(Resource.Layout.layouts_Adapter_BackstageExportNew_subItems, null);
            }

            // Set on every call, including recycled views, so a reused row never keeps the text of
            // the position it showed before.
            view.FindViewById<TextView>(Resource.Id.layouts_Adapter_BackstageExportNew_subItems_text1).Text = items[position];

            ImageView image = view.FindViewById<ImageView>(Resource.Id.layouts_Adapter_BackstageExportNew_subItems_image);

            // The options are tested in order and each test fetches its localised name first, so
            // matching the third template text costs five lookups and comparisons; string.Equals
            // compares exactly, so a difference in case or spacing matches nothing.
            String exportOption = items[position];
            // Text that matches no option leaves the image set by the layout.
            if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Blank")))
            {
                image.SetImageResource(Resource.Drawable.common__icons__transparent3_scaled);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Existing")))
            {
                image.SetImageResource(Resource.Drawable.menu2010_general__icons__existing_scaled);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template")))
            {
                image.SetImageResource(Resource.Drawable.iphone__ophelps__your_project_could_be_here);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template2")))
            {
                image.SetImageResource(Resource.Drawable.default_template_0_304x300);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template3")))
            {
                image.SetImageResource(Resource.Drawable.default_template_10_356x299);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template4")))
            {
                image.SetImageResource(Resource.Drawable.default_template_15_330x300);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template5")))
            {
                image.SetImageResource(Resource.Drawable.default_template_16_325x300);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template6")))
            {
                image.SetImageResource(Resource.Drawable.default_template_17_348x300);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template7")))
            {
                image.SetImageResource(Resource.Drawable.default_template_23_300x346_converted);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template8")))
            {
                image.SetImageResource(Resource.Drawable.iphone__ophelps__agile_software_development_s);
            }
            else if (exportOption.Equals(AppActivity.Internationalize("kFile_New_Template9")))
            {
                image.SetImageResource(Resource.Drawable.iphone__ophelps__six_sigma_deployment_s);
            }

            // The same view object that was recycled or newly inflated is handed back, now
            // carrying this position's text.
            return view;
        }

        public override int Count
        {
            // Positions run from 0 to Length minus 1; an empty array gives no rows and GetView is
            // not called.
            get { return items.Length; }
        }

        /// <summary>
        /// Ids are always 0 and items null; callers must work from the position.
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
