/*
 * Shows the resource usage view of the shared project file. No layout resource is inflated here.
 * OnCreateView activates the view data, re-sorts and re-filters the items, then puts the view
 * group of a NewResourceUsageViewWrapper inside a LockableLayout created with the AdvancedViewer
 * license mode and returns that layout. Refresh and configuration changes rebuild the wrapper, and
 * the screen control, controller and print view all come from it.
 */
using System;
using System.IO;

using Java.Lang;

using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;

using ValdeTra.Mpp;

using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.ResourceUsageView;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.License;
using Android.Content.Res;
using ProjectViewer_android.Classes.Views.ResourceSheetView;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using ProjectViewer_android.Interfaces;
using AlveTra.Screens;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    public class ResourceUsageFragment : Android.App.Fragment, IRefreshable, Classes.Views.IPclView, IPrintableView
    {
        NewResourceUsageViewWrapper wrapper;
        public ScreenControl ScreenControl => wrapper.Controller.ScreenControl;
        public INewScreen Controller => wrapper.Controller;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Resource_Usage")];
            AppActivity.ResortRefilterAllItems();
            // Passing -1 for both sizes means match-parent, so the layout fills its container.
            LockableLayout layout = new LockableLayout(Activity, LicenseManager.LicenseModes.AdvancedViewer) { LayoutParameters = new RelativeLayout.LayoutParams(-1, -1) };
            wrapper = new NewResourceUsageViewWrapper(Activity);
            layout.AddView(wrapper.viewGroup);

            wrapper.Populate();
            return layout;
        }  
        
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Deferred 100 ms on the main looper and run regardless of visibility; no layout
            // request follows the rebuild.
            new Handler(Activity.MainLooper).PostDelayed(() =>
            {
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    wrapper.Depopulate();
                    wrapper.Populate();
                });
            }, 100);
        }

        public void Refresh()
        {
            wrapper.Depopulate();
            wrapper.Populate();
        }

        public PrintView GetPrintView() => wrapper.GetPrintView();

        public void ExportToCsv(StreamWriter stream)
        {
        }

        public override void OnResume()
        {
            // Forces a full garbage collection on every resume, before the base handler runs.
            GC.Collect();
            base.OnResume();
        }
    }
}
