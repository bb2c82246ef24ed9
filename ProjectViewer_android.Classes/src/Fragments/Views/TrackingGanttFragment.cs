/*
 * Shows the Tracking Gantt view. It inflates a layout, marks Tracking Gantt as the active view in
 * the shared project file, re-sorts and re-filters all items, and then builds and populates a
 * TrackingGanttViewWrapper on the inflated container. Refreshes and visible configuration changes
 * rebuild the wrapper's content in place. Select-all, printing and CSV export all go through the
 * wrapper and its controller.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AlveTra.GridControl;
using AlveTra.Screens;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.TrackingGanttView;
using ProjectViewer_android.Interfaces;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    public class TrackingGanttFragment : Android.App.Fragment, IRefreshable, IPrintableView, IPclView
    {
        /// <summary>
        /// Unlike the task usage view, the screen control here is the controller's SGanttChart.
        /// </summary>
        public ScreenControl ScreenControl => trackingGanttViewWrapper.Controller.SGanttChart;
        public INewScreen Controller => trackingGanttViewWrapper.Controller;

        private TrackingGanttViewWrapper trackingGanttViewWrapper;

        private ViewGroup trackingGanttView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.content_views_trackingGantt, container, false);

            AppActivity.MPPFile.ActiveViewData =
                AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Tracking_Gantt")];
            
            trackingGanttView = view.FindViewById<ViewGroup>(Resource.Id.content_views_trackingGantt);

            // Items are re-sorted and re-filtered before the wrapper is created, so the first
            // Populate sees the updated order.
            AppActivity.ResortRefilterAllItems();
            
            trackingGanttViewWrapper = new TrackingGanttViewWrapper(trackingGanttView);
            
            trackingGanttViewWrapper.Populate();
            
            return view;
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // A hidden fragment skips the rebuild. The visible one waits 100 ms on the main looper
            // before rebuilding and requesting a new layout pass.
            if (IsVisible)
            {
                Handler handler = new Handler(Activity.MainLooper);
                handler.PostDelayed(new Action(() =>
                {
                    AppActivity.RunOnUiThreadHelper.Execute(() =>
                    {
                        trackingGanttViewWrapper.Depopulate();
                        trackingGanttViewWrapper.Populate();
                        trackingGanttView.RequestLayout();
                    });
                }), 100);
            }
        }

        /// <summary>
        /// Assumes the wrapper's first child is a NewTrackingGanttChartViewController; any other
        /// child makes the cast throw InvalidCastException.
        /// </summary>
        public void SelectAll()
        {
            ((NewTrackingGanttChartViewController)trackingGanttViewWrapper.viewGroup.GetChildAt(0)).gridControl.gridControl.SelectAll(true);
        }
        
        public void Refresh()
        {
            trackingGanttViewWrapper.Depopulate();
            trackingGanttViewWrapper.Populate();
        }
        
        public PrintView GetPrintView()
        {
            return trackingGanttViewWrapper.GetPrintView();
        }

        /// <summary>
        /// If the controller has no grid control, nothing is written to the stream.
        /// </summary>
        public void ExportToCsv(System.IO.StreamWriter stream)
        {
            var clipboard = trackingGanttViewWrapper.Controller.GetGridControl();
            if (clipboard != null)
            {
                // The bytes EF BB BF are the UTF-8 byte order mark. They are written straight to
                // the base stream, bypassing the writer's buffer, ahead of any text.
                stream.BaseStream.WriteByte(0xEF);
                stream.BaseStream.WriteByte(0xBB);
                stream.BaseStream.WriteByte(0xBF);

                // The base stream is flushed before the writer adds the grid's ToString text, and
                // the writer is flushed afterwards.
                stream.BaseStream.Flush();
                stream.Write(clipboard.ToString());
                stream.Flush();
            }
        }

        public override void OnResume()
        {
            GC.Collect();
            
            base.OnResume();
        }
    }
}
