/*
 * Shows the Task Usage view. It marks that view as active in the shared project file, places a
 * NewTaskUsageViewWrapper's view group inside a LockableLayout tied to the AdvancedViewer license
 * mode, and populates it. Refresh and configuration changes rebuild the content by depopulating
 * and then populating the same wrapper. Printing is passed to the wrapper, and CSV export is not
 * supported.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AlveTra.GridControl;
using AlveTra.Screens;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ProjectViewer_android.Classes.Views.TaskUsageView;
using ProjectViewer_android.Interfaces;
using INewScreen = ProjectViewer_android.Classes.Views.GanttChartView.INewScreen;
using LockableLayout = ProjectViewer_android.Classes.Subscriptions.LockableLayout;

namespace ProjectViewer_android.Classes.Fragments.Views
{
    public class TaskUsageFragment : Fragment, IRefreshable, IPclView, IPrintableView
    {
        public ScreenControl ScreenControl => wrapper.Controller.ScreenControl;
        public INewScreen Controller => wrapper.Controller;

        private NewTaskUsageViewWrapper wrapper;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is looked up by its localized name, so the key follows the current UI
            // language.
            AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Task_Usage")];

            var rootView = new LockableLayout(Activity, License.LicenseManager.LicenseModes.AdvancedViewer);

            rootView.LayoutParameters = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.MatchParent);

            wrapper = new NewTaskUsageViewWrapper(Activity);

            rootView.AddView(wrapper.viewGroup);

            // Populate runs after the wrapper's view group is attached to the root layout.
            wrapper.Populate();
            return rootView;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // The rebuild is posted 100 ms later on the main looper and then routed through
            // RunOnUiThreadHelper, rather than run inside the configuration callback.
            Handler handler = new Handler(Activity.MainLooper);
            handler.PostDelayed(new Action(() => { AppActivity.RunOnUiThreadHelper.Execute(() => { wrapper.Depopulate();
                    wrapper.Populate();
                    }); }), 100);
        }

        public void Refresh()
        {
            wrapper.Depopulate();
            wrapper.Populate();
        }

        public void ExportToCsv(System.IO.StreamWriter stream)
        {
            // Callers that export views must handle NotSupportedException for this one.
            throw new NotSupportedException();
        }

        public PrintView GetPrintView()
        {
            return wrapper.GetPrintView();
        }

        public override void OnResume()
        {
            // Forces a garbage collection each time the view resumes.
            GC.Collect();
            
            base.OnResume();
        }
    }
}
