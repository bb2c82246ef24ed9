/*
 * Shows a PDF file as a vertical list of rendered pages in a RecyclerView and lets the user pinch
 * to zoom it. ShowPdf opens the file with PdfRenderer and hands it, with the current ScaleFactor,
 * to a new ReportRecyclerAdapter, keeping the top visible page and its scroll fraction across the
 * swap through RemindPosition. Zoom gestures are first spotted in OnInterceptTouchEvent, which
 * takes over move events once a second finger is down. OnTouchEvent then either feeds a
 * ScaleGestureDetector or, on API level 16 and below, measures the pinch itself. Both zoom paths
 * clamp the factor the same way and call Scale, which reloads the whole document, while window
 * attach and detach rebuild and release the renderer and list objects.
 */
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Pdf;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.AndroidHelper;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.Report;

namespace ProjectViewer_android.Classes.Printing
{
    public class PdfView : RelativeLayout
    {
        /// <summary>
        /// Pinch listener used above API level 16; it caches the first page's pixel width and
        /// changes the owning view's ScaleFactor.
        /// </summary>
        public class ReportScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            PdfView view;
            /// <summary>
            /// Pixel width of page 0, computed on the first scale event; -1 means not yet known.
            /// </summary>
            private int pageWidth = -1;

            public ReportScaleListener(PdfView view)
            {
                this.view = view;
            }


            public override bool OnScale(ScaleGestureDetector detector)
            {
                float maxFactor = 1.5f;
                float minFactor = 0.25f;

                if (pageWidth == -1)
                {
                    PdfRenderer.Page tmpPage = view.pdfRenderer.OpenPage(0);
                    // Page width in points times whole pixels per point; DensityDpi / 72 is
                    // integer division, so at 480 dpi a 612-point page gives 6 * 612 = 3672
                    // pixels.
                    pageWidth = (int)view.Resources.DisplayMetrics.DensityDpi / 72 * tmpPage.Width;
                    tmpPage.Close();
                }

                // The upper bound is the page's pixel width over the view width, kept between 1
                // and 1.5; if that ratio is below 0.25 it also becomes the lower bound before
                // being raised to 1. Example: 3672 / 1080 = 3.4, clamped to 1.5.
                maxFactor = (float)pageWidth / (float)view.Width;
                if (maxFactor < minFactor)
                    minFactor = maxFactor;
                if (maxFactor < 1)
                    maxFactor = 1;
                if (maxFactor > 1.5f)
                    maxFactor = 1.5f;

                // Gesture factors are relative to the previous event, so they are multiplied into
                // the running ScaleFactor and then clamped.
                view.ScaleFactor *= detector.ScaleFactor;
                view.ScaleFactor = Math.Max(minFactor, Math.Min(view.ScaleFactor, maxFactor));
                view.Scale(view.ScaleFactor);

                return true;
            }
        }

        RecyclerView reportRecyclerView;
        public PdfRenderer pdfRenderer;
        /// <summary>
        /// Touch state set by OnInterceptTouchEvent: NONE, DRAG with one finger down, ZOOM once a
        /// second finger is down.
        /// </summary>
        private int mode = NONE;
        ScaleGestureDetector scaleGestureDetector;
        private string filename;

        public float ScaleFactor { get; set; }
        /// <summary>
        /// Same cached page width as in ReportScaleListener, kept separately for the manual pinch
        /// path.
        /// </summary>
        private int pageWidth = -1;

        private RecyclerView.Adapter reportAdapter { get; set; }
        RecyclerView.LayoutManager reportLayoutManager { get; set; }

        static int NONE = 0, DRAG = 1, ZOOM = 2;

        /// <summary>
        /// Last known positions of the first and second pointers; the intercept handler seeds them
        /// and the manual pinch path updates them.
        /// </summary>
        float p1X, p1Y, p2X, p2Y;
        float pXOldDistance, pYOldDistance, pXNewDistance, pYNewDistance;

        /// <summary>
        /// Counters for the manual pinch path: skipScale ignores the first two move events of a
        /// gesture and skipFirstZoom the first measured pair; both reset on Up.
        /// </summary>
        int skipScale = 0, skipFirstZoom = 0;

        public PdfView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public PdfView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

        /// <summary>
        /// Child views keep taps and scrolls, but once a second finger is down the next move makes
        /// this return true, so the rest of the gesture goes to OnTouchEvent for zooming.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    p1X = ev.GetX(0);
                    p1Y = ev.GetY(0);
                    mode = DRAG;
                    break;
                case MotionEventActions.PointerDown:
                    mode = ZOOM;
                    p2X = ev.GetX(1);
                    p2Y = ev.GetY(1);
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.PointerUp:
                    mode = NONE;
                    break;
                case MotionEventActions.Move:
                    if (mode == ZOOM)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            // On API level 16 and below the pinch is measured by hand from the two pointers; above
            // that the ScaleGestureDetector does it.
            if ((int)Build.VERSION.SdkInt <= 16)
            {
                switch (ev.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Up:
                        skipScale = 0;
                        skipFirstZoom = 0;
                        break;
                    case MotionEventActions.Move:
                        if (skipScale++ >= 2)
                        {
                            if (ev.PointerCount == 2)
                            {
                                // Distances before the update come from the stored pointer
                                // positions, those after from this event.
                                pXOldDistance = Math.Abs(p1X - p2X);
                                pYOldDistance = Math.Abs(p1Y - p2Y);

                                p1X = ev.GetX(0);
                                p1Y = ev.GetY(0);
                                p2X = ev.GetX(1);
                                p2Y = ev.GetY(1);

                                pXNewDistance = Math.Abs(p1X - p2X);
                                pYNewDistance = Math.Abs(p1Y - p2Y);

                                // The first measured pair is skipped, since the stored positions
                                // may still be the ones recorded when the fingers went down.
                                if (skipFirstZoom++ >= 1)
                                {
                                    float zoomFactor;
                                    // A 0/0 ratio gives NaN when the fingers share an x or y
                                    // coordinate, so the other axis is used; otherwise the larger
                                    // ratio wins. Example: x gap 200 to 220 and y gap 100 to 105
                                    // give max(1.1, 1.05) = 1.1.
                                    if (float.IsNaN(pYNewDistance / pYOldDistance))
                                        zoomFactor = pXNewDistance / pXOldDistance;
                                    else if (float.IsNaN(pXNewDistance / pXOldDistance))
                                        zoomFactor = pYNewDistance / pYOldDistance;
                                    else
                                        zoomFactor = Math.Max(pXNewDistance / pXOldDistance, pYNewDistance / pYOldDistance);

                                    // Only step ratios from 0.5 to 1.5 are applied; larger jumps
                                    // between two events are ignored.
                                    if (Math.Abs(1 - zoomFactor) <= 0.5f)
                                    {
                                        float maxFactor = 1.5f;
                                        float minFactor = 0.25f;

                                        // Bounds are derived exactly as in
                                        // ReportScaleListener.OnScale.
                                        if (pageWidth == -1)
                                        {
                                            PdfRenderer.Page tmpPage = pdfRenderer.OpenPage(0);
                                            pageWidth = (int)Resources.DisplayMetrics.DensityDpi / 72 * tmpPage.Width;
                                            tmpPage.Close();
                                        }

                                        maxFactor = (float)pageWidth / (float)Width;
                                        if (maxFactor < minFactor)
                                            minFactor = maxFactor;
                                        if (maxFactor < 1)
                                            maxFactor = 1;
                                        if (maxFactor > 1.5f)
                                            maxFactor = 1.5f;

                                        ScaleFactor *= zoomFactor;
                                        ScaleFactor = Math.Max(minFactor, Math.Min(ScaleFactor, maxFactor));
                                        Scale(ScaleFactor);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                scaleGestureDetector.OnTouchEvent(ev);
            }

            // Every event is consumed so the rest of the gesture keeps arriving here.
            return true;
        }

        protected override void OnConfigurationChanged(Android.Content.Res.Configuration newconfig)
        {
            base.OnConfigurationChanged(newconfig);

            int firstIndex = (reportLayoutManager as LinearLayoutManager).FindFirstVisibleItemPosition();
            if (firstIndex > -1)
            {
                Android.Views.View topView = (reportLayoutManager as LinearLayoutManager).FindViewByPosition(firstIndex);
                // Fraction of the top page scrolled out of view, e.g. Top -300 on a 1200-pixel
                // page gives 0.25; it is reapplied after pages are re-rendered for the new
                // configuration.
                float offsetPercent = -topView.Top / (float)topView.Height;

                ShowPdf(filename);
                RemindPosition(firstIndex, offsetPercent);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Releases the renderer and list objects; OnAttachedToWindow recreates the list and
            // reopens the stored filename if the view is attached again.
            pdfRenderer?.Close();
            pdfRenderer = null;
            Depopulate();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Only rebuilds when Depopulate has cleared the list, so a first attach after
            // Initialize does nothing here.
            if (reportRecyclerView == null)
            {
                reportRecyclerView = FindViewById<RecyclerView>(Resource.Id.ReportRecyclerView);
                reportLayoutManager = new LinearLayoutManager(Context);
                reportRecyclerView.SetLayoutManager(reportLayoutManager);
                if (filename != null)
                    ShowPdf(filename);
            }
        }

        private void Depopulate()
        {
            if (reportLayoutManager != null)
            {
                reportLayoutManager.Dispose();
                reportLayoutManager = null;
            }
            if (reportAdapter != null)
            {
                reportAdapter.Dispose();
                reportAdapter = null;
            }
            if (reportRecyclerView != null)
            {
                reportRecyclerView.Dispose();
                reportRecyclerView = null;
            }
        }

        /// <summary>
        /// Every zoom change reopens the file and builds a new adapter so pages are rendered at the
        /// new factor.
        /// </summary>
        public void Scale(float scaleFactor)
        {
            ScaleFactor = scaleFactor;
            ShowPdf(filename);
        }

        private void CenterPages()
        {
            // Works on this view's first child: if that child's own first child is narrower, its
            // left margin is set to half the leftover width, e.g. 1080 - 800 gives 140.
            if ((GetChildAt(0) as ViewGroup).ChildCount == 0)
                return;
            int width = GetChildAt(0).Width - (GetChildAt(0) as ViewGroup).GetChildAt(0).Width;
            if (width > 0)
            {
                ((GetChildAt(0) as ViewGroup).GetChildAt(0).LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin = width / 2;
            }
        }

        /// <summary>
        /// Recomputes the height a page has on screen so the saved fraction can be turned into a
        /// pixel offset.
        /// </summary>
        private void RemindPosition(int position, float offsetPercent)
        {
            PdfRenderer.Page tmpPage = pdfRenderer.OpenPage(0);
            int pdfRendererPageWidth = (int)base.Context.Resources.DisplayMetrics.DensityDpi / 72 * tmpPage.Width;
            int pdfRendererPageHeight = (int)base.Context.Resources.DisplayMetrics.DensityDpi / 72 * tmpPage.Height;
            tmpPage.Close();

            float aspectRatio = (float)pdfRendererPageWidth / (float)pdfRendererPageHeight;
            int pageWidth, pageHeight;
            int maxWidth = Application.Screen.Width.Px;
            // Available height leaves out the height of the parent's first child.
            int maxHeight = Application.Screen.Height.Px - (Parent as ViewGroup).GetChildAt(0).Height;
            // The page is fitted to the larger screen side, then shrunk if wider than the screen.
            // Example: 1080 by 1700 with a 612 by 792 page gives height 1700 and width 1313, cut
            // to 1080 wide and about 1398 high, so 0.25 scrolls by -349.
            if (maxWidth > maxHeight)
            {
                pageWidth = maxWidth;
                pageHeight = (int)(pageWidth / aspectRatio);
            }
            else
            {
                pageHeight = maxHeight;
                pageWidth = (int)(pageHeight * aspectRatio);
            }

            if (pageWidth > maxWidth)
            {
                float diffFactor = (float)maxWidth / (float)pageWidth;
                pageWidth = maxWidth;
                pageHeight = (int)(pageHeight * diffFactor);
            }

            (reportLayoutManager as LinearLayoutManager).ScrollToPositionWithOffset(position, (int)(-pageHeight * offsetPercent));
        }

        /// <summary>
        /// Inflates the PdfView layout into this view, which must contain ReportRecyclerView, and
        /// starts at ScaleFactor 1.
        /// </summary>
        private void Initialize()
		{
			View.Inflate(Context, Resource.Layout.PdfView, this);
            SetBackgroundColor(Android.Graphics.Color.ParseColor("#C5C5C5"));

            scaleGestureDetector = new ScaleGestureDetector(Context, new ReportScaleListener(this));
            
            reportRecyclerView = FindViewById<RecyclerView>(Resource.Id.ReportRecyclerView);
            reportRecyclerView.HasFixedSize = true;
            reportLayoutManager = new LinearLayoutManager(Context);
            reportRecyclerView.SetLayoutManager(reportLayoutManager);
            ScaleFactor = 1;
        }

        /// <summary>
        /// Replaces the renderer and adapter for the given file while keeping the scroll position.
        /// </summary>
        public void ShowPdf(string filename)
        {
            // The name is stored so Scale, configuration changes and reattaching can reload the
            // same file.
            this.filename = filename;
            if (pdfRenderer != null)
                pdfRenderer.Close();
            var pdfFile = Android.OS.ParcelFileDescriptor.Open(new Java.IO.File(filename), ParcelFileMode.ReadOnly);
            pdfRenderer = new PdfRenderer(pdfFile);
            if (reportAdapter != null)
            {
                reportAdapter.Dispose();
                reportAdapter = null;
            }

            CenterPages();

            // The position is read while the old adapter is still attached, then restored after
            // the new one is set.
            int firstPosition = (reportLayoutManager as LinearLayoutManager).FindFirstVisibleItemPosition();
            float offsetPercent = 0;
            if (firstPosition > -1)
            {
                Android.Views.View topView = (reportLayoutManager as LinearLayoutManager).FindViewByPosition(firstPosition);
                offsetPercent = -topView.Top / (float)topView.Height;
            }

            reportAdapter = new Report.ReportRecyclerAdapter(this.Context, pdfRenderer, this, ScaleFactor);
            reportRecyclerView.SetAdapter(reportAdapter);

            if (firstPosition > -1)
            {
                RemindPosition(firstPosition, offsetPercent);
            }
        }
    }
}
