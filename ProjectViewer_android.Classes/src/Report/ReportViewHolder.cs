/*
 * Holds the ImageView for one report page; setting Bitmap also displays it, and the Center scale
 * type shows it at its own pixel size without scaling.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace ProjectViewer_android.Classes.Report
{
    public class ReportViewHolder : RecyclerView.ViewHolder
    {
        private Android.Widget.ImageView Page { get; set; }
        private Bitmap bitmap;
        public Bitmap Bitmap { get { return bitmap; } set { bitmap = value; Page.SetImageBitmap(bitmap); } }
        
        public ReportViewHolder(View v) : base(v)
        {
            Page = v.FindViewById<ImageView>(Resource.Id.report_page);
            Page.SetScaleType(ImageView.ScaleType.Center);
        }
    }
}
