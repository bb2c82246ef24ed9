/*
 * Shows the resource sheet of the shared project file. OnCreateView activates the resource sheet
 * view data, re-sorts and re-filters the items and builds a ResourceSheetViewWrapper over the
 * inflated layout. That wrapper's controller supplies ScreenControl, Controller, the grid used for
 * select-all and CSV export, and the print view. Refresh and configuration changes rebuild the
 * wrapper by depopulating and populating it.
 */
using System;
using ValdeTra.Mpp;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using ProjectViewer_android.Classes.Views.ResourceSheetView;
using ProjectViewer_android.Classes.Printing;
using Android.Content.Res;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Views.GanttChartView;
using AlveTra.Screens;
using Android.Graphics;
using System.IO;
using AlveTra.GridControl;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    public class ResourceSheetFragment : Fragment, IRefreshable, IPrintableView, Classes.Views.IPclView
    {
        LinearLayout resourceSheetViewLayout;
        ResourceSheetViewWrapper resourceSheetViewWrapper;

        /// <summary>
        /// Both properties read through the wrapper, so they throw a NullReferenceException before
        /// OnCreateView has created it.
        /// </summary>
        public ScreenControl ScreenControl => resourceSheetViewWrapper.Controller.SResourceSheet;
        public INewScreen Controller => resourceSheetViewWrapper.Controller;

        /// <summary>
        /// Adds nothing beyond the base call.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.resource_sheet_view, container, false);
            // The Views key is the translated string from Internationalize, and it is set before
            // the resort and Populate calls below.
            AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Resource_Sheet")];
            resourceSheetViewLayout = view.FindViewById<LinearLayout>(Resource.Id.resourceSheetViewLayout);
            AppActivity.ResortRefilterAllItems();
            resourceSheetViewWrapper = new ResourceSheetViewWrapper(resourceSheetViewLayout);
            resourceSheetViewWrapper.Populate();
            return view;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Hidden fragments are not rebuilt; visible ones are rebuilt 100 ms later on the main
            // looper, followed by a layout request for the container.
            if (IsVisible)
            {
                new Handler(Activity.MainLooper).PostDelayed(() =>
                {
                    AppActivity.RunOnUiThreadHelper.Execute(() =>
                    {
                        resourceSheetViewWrapper.Depopulate();
                        resourceSheetViewWrapper.Populate();
                        resourceSheetViewLayout.RequestLayout();
                    });
                }, 100);
            }
        }

        public override void OnResume()
        {
            // Forces a full garbage collection on every resume, before the base handler runs.
            GC.Collect();
            base.OnResume();
        }

        /// <summary>
        /// Assumes the wrapper's first child is a NewResourceSheetViewController, otherwise the
        /// cast throws InvalidCastException; all rows of its nested grid get selected.
        /// </summary>
        public void SelectAll()
        {
            ((ProjectViewer_android.Classes.Views.ResourceSheetView.NewResourceSheetViewController)resourceSheetViewWrapper.viewGroup.GetChildAt(0)).gridControl.gridControl.SelectAll(true);
        }

        public void Refresh()
        {
            resourceSheetViewWrapper.Depopulate();
            resourceSheetViewWrapper.Populate();
        }

        public PrintView GetPrintView() => resourceSheetViewWrapper.GetPrintView();

        /// <summary>
        /// Writes nothing when the controller returns no grid control; otherwise it writes three
        /// fixed bytes and then the grid's ToString text.
        /// </summary>
        public void ExportToCsv(StreamWriter stream)
        {
            GridControl gridControl = resourceSheetViewWrapper.Controller.GetGridControl();

            if (gridControl != null)
            {
                // Written to the base stream directly, bypassing the writer's encoder, and flushed
                // so they come before the text sent through the writer.
                stream.BaseStream.WriteByte(239);
                stream.BaseStream.WriteByte(187);
                stream.BaseStream.WriteByte(191);
                stream.BaseStream.Flush();
                stream.Write(gridControl.ToString());
                stream.Flush();
            }
        }
    }
}
