/*
 * Shows each page of a PDF as one item in a RecyclerView. The item count is the renderer's page
 * count. Binding an item opens that page, renders it into a new bitmap sized to the screen and
 * ScaleFactor, hands the bitmap to the ReportViewHolder and closes the page. Recycling a holder
 * disposes its bitmap. On phones, render time reads the pdfView's parent layout to subtract the
 * height of its first child from the available height.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Printing;
using Exception = System.Exception;

namespace ProjectViewer_android.Classes.Report
{
    public class ReportRecyclerAdapter : RecyclerView.Adapter
    {
        private LayoutInflater inflater;

        private PdfRenderer pdfRenderer;
        private PdfRenderer.Page currentPage;

        private Context context;

        /// <summary>
        /// Multiplies the screen-fitted bitmap size in RenderPage; a change affects only pages
        /// bound afterwards.
        /// </summary>
        private float scaleFactor;
        public float ScaleFactor { get { return scaleFactor; } set { scaleFactor = value; } }
        
        private PdfView pdfView;

        
        public ReportRecyclerAdapter(Context context, PdfRenderer pdfRenderer, PdfView pdfView, float scale)
        {
            this.context = context;
            inflater = LayoutInflater.From(context);
            this.pdfRenderer = pdfRenderer;
            this.pdfView = pdfView;
            ScaleFactor= scale;
        }

        protected ReportRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ReportViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.Report_Page, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var reportHolder = holder as ReportViewHolder;
            
            // PdfRenderer allows one open page at a time, so each bind closes its page at the end
            // before the next page can be opened.
            currentPage = pdfRenderer.OpenPage(position);

            Bitmap bitmap = null;            
            RenderPage(out bitmap, currentPage);
                       
            reportHolder.Bitmap = bitmap;

            currentPage.Close();
        }

        public override int ItemCount => pdfRenderer.PageCount;

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            base.OnViewRecycled(holder);

            var reportHolder = holder as ReportViewHolder;
            if(reportHolder.Bitmap != null) {
                reportHolder.Bitmap.Dispose();
                reportHolder.Bitmap = null;
            }
        }

        private void RenderPage(out Bitmap bitmap, PdfRenderer.Page page)
        {
            // DensityDpi / 72 is integer division done before the multiply: at 420 dpi the factor
            // is 5, so a page 595 points wide gives 2975. Only the resulting width-to-height ratio
            // is used below.
            int pageWidthRes = (int)context.Resources.DisplayMetrics.DensityDpi / 72 * page.Width;
            int pageHeightRes = (int)context.Resources.DisplayMetrics.DensityDpi / 72 * page.Height;
            float pageRatio = (float)pageWidthRes / (float)pageHeightRes;
            int reportWidth;
            int reportHeight;

            int widthScreen;
            int heightScreen;
            
            // On tablets the height is 0, so any positive width wins the comparison below and the
            // page is fitted to the width.
            if (Application.IsTablet)
            {
                widthScreen = Application.Screen.Width.Px - Convertor.DpToPx(91);
                heightScreen = 0;
            }
            else
            {
                widthScreen = Application.Screen.Width.Px;
                heightScreen = Application.Screen.Height.Px - ((ViewGroup)pdfView.Parent).GetChildAt(0).Height;
            }

            // Example on a phone 1080 px wide with 1800 px free and a page ratio of 0.7: height
            // wins and the width becomes 1260. The clamp below then scales this to 1080 by 1542.
            if (widthScreen > heightScreen)
            {
                reportWidth = widthScreen;
                reportHeight = (int)(reportWidth / pageRatio);
            }
            else
            {

                reportHeight = heightScreen;
                reportWidth = (int)(reportHeight * pageRatio);
            }

            if (reportWidth > widthScreen)
            {
                float scaleScreen = (float)widthScreen / reportWidth;
                reportWidth = widthScreen;
                reportHeight = (int)(reportHeight * scaleScreen);
            }

            
            // PdfRenderer renders only into Argb8888 bitmaps.
            bitmap = Bitmap.CreateBitmap(
                (int)(reportWidth * ScaleFactor),
                (int)(reportHeight * ScaleFactor),
                Bitmap.Config.Argb8888);
            page.Render(bitmap, null, null, PdfRenderMode.ForDisplay);
        }
    }
}
