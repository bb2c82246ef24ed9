/*
 * Adapts the NewGanttChartViewController found under Resource.Id.screenHolder to the PVView and
 * IPrintableView contracts. It forwards Populate and Depopulate to that controller and builds a
 * print view from its SGanttChart.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;

using AlveTra;
using AlveTra.Screens;

using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Views.PVViews;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Printing;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public class GanttChartViewWrapper : PVView, IPrintableView
    {
        public NewGanttChartViewController GanttViewController { get; }

        public GanttChartViewWrapper(ViewGroup viewGroup)
        {
            this.viewGroup = viewGroup;
            // Looked up once here; the other members assume the layout contained this controller.
            GanttViewController = viewGroup.FindViewById<NewGanttChartViewController>(Resource.Id.screenHolder);
        }

        public override void Depopulate()
        {
            GanttViewController.Depopulate();
        }

        public override void Populate()
        {
            GanttViewController.Populate();
        }

        public PrintView GetPrintView()
        {
            // The same chart is passed as both arguments.
            return new PrintPclView((SGanttChart) GanttViewController.SGanttChart, (SGanttChart) GanttViewController.SGanttChart);
        }
    }
}
