/*
 * Shows the report held in the static Report property inside a WebView with JavaScript and pinch
 * zoom enabled. The report is generated into that WebView when the view is created. Printing
 * returns a PrintReportView that takes nothing from this fragment.
 */
using System;

using Java.Lang;

using Android.Widget;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Content.Res;

using ProjectViewer_android.Classes.AndroidHelper;
using CylaNex;

using ProjectViewer_android.Classes.Report;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Views.GanttChartView;
using AndroidX.Core.Content;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    /// <summary>
    /// Fragment for showing reports
    /// </summary>
    public class ReportFragment : Android.App.Fragment, IPrintableView
    {
        WebView contentView;

        /// <summary>
        /// Static, so it is shared by all instances and must be set before OnCreateView runs; it is
        /// handed to the report generator as is.
        /// </summary>
        public static ReportBase Report { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // On API 21 and above, WebView is switched to drawing the whole document rather than
            // only the visible part; this process-wide switch must happen before any WebView is
            // created, hence before inflating.
            if (int.Parse(Android.OS.Build.VERSION.Sdk) >= 21)
            {
                WebView.EnableSlowWholeDocumentDraw();
            }

            View view = inflater.Inflate(Resource.Layout.report_view, container, false);

            view.Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.netw);
            // One dp of padding on the left and top only.
            view.SetPadding(Convertor.DpToPx(1), Convertor.DpToPx(1), 0, 0);

            contentView = view.FindViewById<WebView>(Resource.Id.contentView);

            contentView.Settings.JavaScriptEnabled = true;
            contentView.Settings.BuiltInZoomControls = true;
            contentView.Settings.DisplayZoomControls = false;
            // An initial scale of 100 means 100 percent.
            contentView.SetInitialScale(100);

            ReportUtils.GenerateReportOnCreate(Report, contentView);

            return view;
        }

        public PrintView GetPrintView() => new PrintReportView();

        public override void OnResume()
        {
            GC.Collect();
            base.OnResume();
        }
    }
}
