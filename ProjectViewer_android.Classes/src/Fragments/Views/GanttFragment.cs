/*
 * Hosts the Gantt chart view of the shared project file. OnCreateView activates the Gantt chart
 * view data, re-sorts and re-filters the items and builds a GanttChartViewWrapper over the
 * inflated container. The other members all reach through that wrapper: ScreenControl, Controller,
 * printing, select-all and CSV export go via its GanttViewController or its view group. Refresh
 * and configuration changes rebuild it with Depopulate followed by Populate. A static helper also
 * renders any view into a one-page PDF file.
 */
using System;

using ValdeTra.Mpp;
using AlveTra.GridControl;
using AlveTra.Screens;

using Android.Webkit;
using Android.Content;
using Android.Graphics.Pdf;
using Java.IO;
using Android.OS;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Printing;
using Android.Runtime;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    /// <summary>
    /// Gantt chart fragment class
    /// </summary>
    public class GanttFragment : Android.App.Fragment, IRefreshable, IPrintableView, Classes.Views.IPclView
    {
        /// <summary>
        /// Container the wrapper fills; it is kept so that a configuration change can request a new
        /// layout of it.
        /// </summary>
        ViewGroup ganttChartViewWrapperViewGroup;

        /// <summary>
        /// Set only in OnCreateView; the two properties below read through it and throw a
        /// NullReferenceException if used before the view exists.
        /// </summary>
        public GanttChartViewWrapper GanttChartViewWrapper { get; private set; }
        public ScreenControl ScreenControl => GanttChartViewWrapper.GanttViewController.SGanttChart;
        public INewScreen Controller => GanttChartViewWrapper.GanttViewController;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.gantt_chart_view, container, false);
            AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Gantt_Chart")];
            ganttChartViewWrapperViewGroup = view.FindViewById<ViewGroup>(Resource.Id.ganttChartViewWrapper);
            AppActivity.ResortRefilterAllItems();
            GanttChartViewWrapper = new GanttChartViewWrapper(ganttChartViewWrapperViewGroup);
            GanttChartViewWrapper.Populate();

            return view;
        }       

        /// <summary>
        /// Draws the view onto a single 500 by 500 page (page number 10) and writes the document to
        /// test2.pdf in the MyDocuments folder; callers get null back, so the PDF exists only as
        /// that file.
        /// </summary>
        public static PdfDocument ToPdf(View v)
        {
            PdfDocument document = new PdfDocument();
            PdfDocument.PageInfo pageInfo = new PdfDocument.PageInfo.Builder(500, 500, 10).Create();
            PdfDocument.Page page = document.StartPage(pageInfo);
            v.Draw(page.Canvas);
            document.FinishPage(page);
            System.IO.StreamWriter writer = new System.IO.StreamWriter(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "test2.pdf"));
            // The document is written through the writer's base stream and closed before the
            // writer itself is flushed and closed.
            document.WriteTo(writer.BaseStream);
            document.Close();
            writer.Flush();
            writer.Close();
            return null;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Only a visible fragment is rebuilt; the rebuild is delayed 100 ms on the main looper
            // and ends with a layout request for the container.
            if (IsVisible)
            {
                new Handler(Activity.MainLooper).PostDelayed(() =>
                {
                    AppActivity.RunOnUiThreadHelper.Execute(() =>
                    {
                        GanttChartViewWrapper.Depopulate();
                        GanttChartViewWrapper.Populate();
                        ganttChartViewWrapperViewGroup.RequestLayout();
                    });
                }, 100);
            }
        }

        /// <summary>
        /// Assumes the wrapper's first child is a NewGanttChartViewController, otherwise the cast
        /// throws InvalidCastException; the selection goes to the grid nested inside its grid
        /// control.
        /// </summary>
        public void SelectAll()
        {
            ((ProjectViewer_android.Classes.Views.GanttChartView.NewGanttChartViewController)GanttChartViewWrapper.viewGroup.GetChildAt(0)).gridControl.gridControl.SelectAll(true);
        }

        public void Refresh()
        {
            GanttChartViewWrapper.Depopulate();
            GanttChartViewWrapper.Populate();
        }
        public PrintView GetPrintView() => GanttChartViewWrapper.GetPrintView();

        /// <summary>
        /// Writes nothing when the controller has no grid control; otherwise the exported content
        /// is the grid's ToString text, preceded by three fixed bytes.
        /// </summary>
        public void ExportToCsv(System.IO.StreamWriter stream)
        {
            GridControl gridControl = GanttChartViewWrapper.GanttViewController.GetGridControl();

            if(gridControl != null)
            {
                // These bytes go straight to the base stream, bypassing the writer's encoder, and
                // are flushed so they land ahead of any text written through the writer.
                stream.BaseStream.WriteByte(239);
                stream.BaseStream.WriteByte(187);
                stream.BaseStream.WriteByte(191);
                stream.BaseStream.Flush();
                stream.Write(gridControl.ToString());
                stream.Flush();
            }
        }

        public override void OnResume()
        {
            // Forces a full garbage collection on every resume, before the base handler runs.
            GC.Collect();
            base.OnResume();
        }
    }
}
