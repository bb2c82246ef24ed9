/*
 * Shows the task sheet of the shared project file. OnCreateView activates the task sheet view
 * data, re-sorts and re-filters the items and builds a TaskSheetViewWrapper over the inflated
 * layout. The wrapper's controller provides ScreenControl, Controller and the grid used for
 * select-all and CSV export, and the wrapper also provides the print view. Refresh and
 * configuration changes rebuild the wrapper by depopulating and populating it.
 */
using System;

using Android.Views;
using Android.OS;
using Android.Content;
using Android.Widget;

using ValdeTra.Mpp;

using AlveTra.GridControl;
using AlveTra.Screens;

using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.TaskSheetView;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.License;

using AlertDialog = Android.App.AlertDialog;
using Color = Android.Graphics.Color;
using Gravity = Android.Views.GravityFlags;
using Android.Content.Res;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views.ResourceSheetView;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Views.GanttChartView;
using Android.Runtime;
using System.IO;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    public class TaskSheetFragment : Android.App.Fragment, IRefreshable, IPrintableView, Classes.Views.IPclView
    {
        LinearLayout tasksViewWrapperLayout;
        TaskSheetViewWrapper taskSheetViewWrapper;

        /// <summary>
        /// Both properties read through the wrapper, so they throw a NullReferenceException before
        /// OnCreateView has created it.
        /// </summary>
        public AlveTra.Screens.ScreenControl ScreenControl => taskSheetViewWrapper.Controller.STaskSheet;
        public INewScreen Controller => taskSheetViewWrapper.Controller;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view data is activated before inflating here, and still ahead of
            // ResortRefilterAllItems and Populate.
            AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Task_Sheet")];
            View view = inflater.Inflate(Resource.Layout.task_sheet_view, container, false);
            tasksViewWrapperLayout = view.FindViewById<LinearLayout>(Resource.Id.tasksViewWrapperLayout);
            AppActivity.ResortRefilterAllItems();
            taskSheetViewWrapper = new TaskSheetViewWrapper(tasksViewWrapperLayout);
            taskSheetViewWrapper.Populate();

            taskSheetViewWrapper.Controller.GetPrintView();

            return view;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Hidden fragments are not rebuilt; visible ones are rebuilt 100 ms later on the main
            // looper, then the container is asked for a new layout.
            if (IsVisible)
            {
                new Handler(Activity.MainLooper).PostDelayed(() =>
                {
                    AppActivity.RunOnUiThreadHelper.Execute(() =>
                    {
                        taskSheetViewWrapper.Depopulate();
                        taskSheetViewWrapper.Populate();
                        tasksViewWrapperLayout.RequestLayout();
                    });
                }, 100);
            }
        }

        /// <summary>
        /// Assumes the wrapper's first child is a NewTaskSheetViewController, otherwise the cast
        /// throws InvalidCastException; all rows of its nested grid get selected.
        /// </summary>
        public void SelectAll()
        {
            ((ProjectViewer_android.Classes.Views.TaskSheetView.NewTaskSheetViewController)taskSheetViewWrapper.viewGroup.GetChildAt(0)).gridControl.gridControl.SelectAll(true);
        }

        public void Refresh()
        {
            taskSheetViewWrapper.Depopulate();
            taskSheetViewWrapper.Populate();            
        }

        public PrintView GetPrintView() => taskSheetViewWrapper.GetPrintView();

        /// <summary>
        /// Writes nothing when the controller returns no grid control; otherwise it writes three
        /// fixed bytes and then the grid's ToString text.
        /// </summary>
        public void ExportToCsv(StreamWriter stream)
        {
            GridControl gridControl = taskSheetViewWrapper.Controller.GetGridControl();

            if (gridControl != null)
            {
                // Sent to the base stream directly, bypassing the writer's encoder, and flushed so
                // they precede the text written through the writer.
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
