/*
 * Builds the export page of the backstage menu, choosing a tablet or phone layout and then
 * enabling each of five export buttons from the view in AppActivity.CurrentViewFragment and the
 * loaded project. OnViewCreated finds the buttons and applies the enable rules in a fixed order,
 * where later rules override earlier ones. It then sets localized labels and attaches click
 * handlers. Each handler passes the host activity's FragmentManager to the matching AppActivity
 * export method, which does the export itself.
 */
using Android.App;
using Android.OS;
using Android.Views;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Views;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Interfaces;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;


namespace ProjectViewer_android.Classes.Fragments.Backstage
{
    public class ExportTabFragment : Fragment
    {
        private LockableButton _exportToPdf;
        private LockableButton _exportToExcel;
        private LockableButton _exportToImage;
        private LockableButton _exportToXml;
        private LockableButton _exportToMpp;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Both layouts must contain every button id looked up in OnViewCreated, because the
            // buttons found there are used directly.
            return Application.IsTablet
                ? inflater.Inflate(Resource.Layout.tablet_export_tab, container, false)
                : inflater.Inflate(Resource.Layout.phone_export_tab, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _exportToPdf = view.FindViewById<LockableButton>(Resource.Id.containerButtonExportToPdf);
            _exportToExcel = view.FindViewById<LockableButton>(Resource.Id.containerButtonExportToExcel);
            _exportToImage = view.FindViewById<LockableButton>(Resource.Id.containerButtonExportToImage);
            _exportToXml = view.FindViewById<LockableButton>(Resource.Id.containerButtonExportToXml);
            _exportToMpp = view.FindViewById<LockableButton>(Resource.Id.containerButtonExportToMpp);            

            // On devices below Android 4.4 (KitKat), PDF export is hidden entirely rather than
            // just disabled.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {
                _exportToPdf.Visibility = ViewStates.Gone;
            }

            if (!Application.IsTablet && AppActivity.CurrentViewFragment is AllTasksFragment)
            {
                _exportToPdf.Enabled = false;
                _exportToExcel.Enabled = false;
                _exportToXml.Enabled = false;
            }

            Fragment currentFragment = AppActivity.CurrentViewFragment;

            // Excel and XML export share this test, so they are offered only for the Gantt,
            // tracking Gantt and task sheet views.
            bool isGanttOrSheetView = currentFragment is GanttFragment ||
                                      currentFragment is TrackingGanttFragment ||
                                      currentFragment is TaskSheetFragment;

            // PDF export is available for any current view that implements IPrintableView, whether
            // or not it passes the Gantt or sheet test.
            _exportToPdf.Enabled = currentFragment is IPrintableView;
            _exportToExcel.Enabled = isGanttOrSheetView;
            _exportToXml.Enabled = isGanttOrSheetView;

            // A report view disables all five buttons. This must come after the assignments above,
            // or they could re-enable PDF, Excel or XML for a report that also matches them.
            if(AppActivity.CurrentViewFragment is ReportFragment)
            {
                _exportToPdf.Enabled = false;
                _exportToExcel.Enabled = false;
                _exportToImage.Enabled = false;
                _exportToXml.Enabled = false;
                _exportToMpp.Enabled = false;
            }

            // MPP export stays enabled only if it was not already disabled, a project is loaded,
            // and that project was not read as XML. The leading Enabled check keeps a report view
            // disabled here. For example, an XML project shown in a Gantt view ends with Excel and
            // XML enabled but MPP disabled.
            _exportToMpp.Enabled = _exportToMpp.Enabled && AppActivity.MPPFile is not null && !AppActivity.MPPFile.IsXML;

            SetLanguage();
            SetCallbacks();
        }

        private void SetLanguage()
        {
            _exportToPdf.Text = AppActivity.Internationalize("kFile_ExportToPDF");
            _exportToExcel.Text = AppActivity.Internationalize("kFile_ExportToExcel");
            _exportToImage.Text = AppActivity.Internationalize("kFile_ExportToImage");
            _exportToXml.Text = AppActivity.Internationalize("kFile_ExportToXML");
            _exportToMpp.Text = AppActivity.Internationalize("kFile_ExportToMPP");
        }

        private void SetCallbacks()
        {
            // Removing each handler before adding it keeps a button from starting its export twice
            // if SetCallbacks runs again on the same button instances.
            _exportToPdf.Click -= _exportToPdf_Click;
            _exportToPdf.Click += _exportToPdf_Click;

            _exportToExcel.Click -= _exportToExcel_Click;
            _exportToExcel.Click += _exportToExcel_Click;

            _exportToImage.Click -= _exportToImage_Click;
            _exportToImage.Click += _exportToImage_Click;

            _exportToXml.Click -= _exportToXml_Click;
            _exportToXml.Click += _exportToXml_Click;

            _exportToMpp.Click -= _exportToMpp_Click;
            _exportToMpp.Click += _exportToMpp_Click;
        }

        private void _exportToPdf_Click(object sender, System.EventArgs e)
        {
            AppActivity.ExportToPdf(Activity.FragmentManager);
        }

        private void _exportToExcel_Click(object sender, System.EventArgs e)
        {
            AppActivity.ExportToExcel(Activity.FragmentManager);
        }

        private void _exportToImage_Click(object sender, System.EventArgs e)
        {
            AppActivity.ExportToPng(Activity.FragmentManager);
        }

        private void _exportToXml_Click(object sender, System.EventArgs e)
        {
            AppActivity.ExportToXml(Activity.FragmentManager);
        }

        private void _exportToMpp_Click(object sender, System.EventArgs e)
        {
            AppActivity.ExportToMpp(Activity.FragmentManager);
        }

        public override void OnResume()
        {
            System.GC.Collect();
            base.OnResume();

            // Only universal builds on tablets recolor the sign-in header. If SignInTopView is
            // null, nothing happens.
            if (Application.IsTablet && AppActivity.IsUniversal)
            {
                TabletMainActivity.SignInTopView?.UpdateColor(View);
            }
        }
    }
}
