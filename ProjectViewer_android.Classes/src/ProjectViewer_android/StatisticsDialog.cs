using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using CylaNex;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Report;

namespace ProjectViewer_android
{
    /// <summary>
    /// Project statistics (dates, duration, work, costs and task and resource counts), shown as
    /// the project summary report of the open file.
    /// </summary>
    public class StatisticsDialog : DialogFragment
    {
        private readonly Activity parentActivity;

        public StatisticsDialog(MPPFile file, Activity activity)
        {
            parentActivity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var contentView = new WebView(parentActivity);
            contentView.Settings.JavaScriptEnabled = true;

            ReportUtils.GenerateReportOnCreate(AppActivity.m_Reports.GetReport(ReportsStandardEnum.ProjectSummary), contentView);

            return contentView;
        }
    }
}
