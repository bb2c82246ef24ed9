/*
 * A WebView whose protected scroll ranges are made public, so callers can read the full laid-out
 * content width and height rather than only the visible size.
 */
using Android.Content;
using Android.Util;
using Android.Webkit;

namespace ProjectViewer_android.Classes.Report
{
    public class ReportWebView : WebView
    {
        public ReportWebView(Context context) : base(context) { }

        public ReportWebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ReportWebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int GetContentWidth()
        {
            return ComputeHorizontalScrollRange();
        }
        
        public int GetContentHeight()
        {
            return ComputeVerticalScrollRange();
        }
    }
}
