/*
 * Shows the network diagram of the shared project file. OnCreateView activates the network diagram
 * view data, re-sorts and re-filters the items and builds a NetworkDiagramView over the inflated
 * layout. Refresh and configuration changes rebuild that view by depopulating and populating it.
 * Printing builds a separate diagram component whose pixel size is derived from its highest cell
 * indices.
 */
using System;

using Java.Lang;

using Android.Webkit;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.Res;

using ValdeTra.Mpp;

using Android.Runtime;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Printing;
using ProjectViewer_android.Classes.Views.GanttChartView;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    public class NetworkDiagramFragment : Android.App.Fragment, IRefreshable, IPrintableView
    {
        RelativeLayout networkDiagramViewLayout;
        NetworkDiagramView networkDiagramView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.network_diagram_view, container, false);
            AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Network_Diagram")];
            AppActivity.ResortRefilterAllItems();
            networkDiagramViewLayout = view.FindViewById<RelativeLayout>(Resource.Id.networkDiagramViewLayout);
            networkDiagramView = new NetworkDiagramView(networkDiagramViewLayout);
            networkDiagramView.Populate();
            return view;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Deferred 100 ms on the main looper and run even when the fragment is hidden; the
            // layout request for the container comes after the rebuild.
            new Handler(Activity.MainLooper).PostDelayed(() =>
            {
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    networkDiagramView.Depopulate();
                    networkDiagramView.Populate();
                    networkDiagramViewLayout.RequestLayout();
                });    
            }, 100);
        }

        public void Refresh()
        {
            networkDiagramView.Depopulate();
            networkDiagramView.Populate();
        }

        public PrintView GetPrintView()
        {
            NetworkDiagramComponent networkDiagramComponent = new NetworkDiagramComponent(Activity, true);
            networkDiagramComponent.Zoom = 120;
            // Size comes from the component's highest cell indices: with MaxX = 2, w = 3 * 300 + 2
            // * 120 = 1140; with MaxY = 1, h = 2 * 88 + 1 * 33 = 209.
            int w = (networkDiagramComponent.MaxX + 1) * (120 + 180) + networkDiagramComponent.MaxX * 120;
            int h = (networkDiagramComponent.MaxY + 1) * (33 + 55) + networkDiagramComponent.MaxY * 33;
            networkDiagramComponent.LayoutParameters = new ViewGroup.LayoutParams(w, h);
            // Both measure specs are 0, which is unspecified mode, so no size limit is imposed
            // from outside.
            networkDiagramComponent.Measure(0, 0);
            return new PrintNetworkDiagramView(networkDiagramComponent);
        }

        public override void OnResume()
        {
            // Forces a full garbage collection on every resume, before the base handler runs.
            GC.Collect();
            base.OnResume();
        }
    }
}
