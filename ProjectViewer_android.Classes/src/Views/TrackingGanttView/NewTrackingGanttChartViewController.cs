/*
 * Provides the Tracking Gantt screen by reusing the Gantt chart controller unchanged, apart from
 * the view name set after the base Populate. The wrapper finds the controller by resource id
 * inside an inflated layout and passes Populate, Depopulate and printing on to it.
 */
using System;
using System.Web;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using static Android.Views.ViewGroup;
using Android.Widget;
using ValdeTra.Mpp;
using AlveTra.GridControl;
using AlveTra.Screens;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.ImageViews;
using ProjectViewer_android.Classes.Views.PVViews;
using ProjectViewer_android.Classes.Views.TaskUsageView;
using ProjectViewer_android.Interfaces;
using Color = Android.Graphics.Color;
using Paint = Android.Graphics.Paint;
using Path = System.IO.Path;

namespace ProjectViewer_android.Classes.Views.TrackingGanttView
{
    public class NewTrackingGanttChartViewController : NewGanttChartViewController
    {
        /// <summary>
        /// Every public constructor chains down to the three-argument base constructor.
        /// </summary>
        public NewTrackingGanttChartViewController(Context context) : this(context, null) { }
        public NewTrackingGanttChartViewController(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public NewTrackingGanttChartViewController(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) { }

        /// <summary>
        /// Handle constructor used by the Xamarin runtime to wrap an existing Java object.
        /// </summary>
        protected NewTrackingGanttChartViewController(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public override void Populate()
        {
            base.Populate();
            // Assigned after base.Populate, so this name replaces any value that call assigned.
            viewName = AppActivity.Internationalize("kView_Tracking_Gantt");
        }
    }

    public class TrackingGanttViewWrapper : PVView, IPrintableView
    {
        public NewTrackingGanttChartViewController Controller { get; private set; }

        public TrackingGanttViewWrapper(ViewGroup viewGroup)
        {
            this.viewGroup = viewGroup;

            // Expects the group to contain a view with this id. If it does not, Controller is null
            // and Populate throws.
            Controller = viewGroup.FindViewById<NewTrackingGanttChartViewController>(Resource.Id.trackingganttchartcontroller);
        }

        public override void Depopulate()
        {
            Controller.Depopulate();
        }

        public override void Populate()
        {
            Controller.Populate();
        }

        public PrintView GetPrintView()
        {
            // Prints from the controller's SGanttChart model.
            return new PrintPclView(Controller.SGanttChart, Controller.SGanttChart);
        }
    }
}
