/*
 * Lists every supported report by its localized name in a single-choice list and generates the one
 * the user picks; ReportDialog, alongside it, shows a generated report in a WebView. The
 * MoreReportsDialog constructor rebuilds the static allReports from the name-to-report map,
 * keeping only reports in ChooseReportDialog.supportedReports. Because allReports is a SortedList
 * keyed by name, the adapter receives the names in sorted order. On a tablet a row tap enables
 * Select; on a phone it closes the dialog and generates the report straight away. Both paths read
 * the checked row's text and look it back up in allReports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Webkit;
using AndroidX.Core.Content;
using CylaNex;
using ProjectViewer_android.Classes.AndroidHelper;
using Browser = Android.Provider.Browser;
using ProjectViewer_android.Classes.Report;
using ProjectViewer_android.Classes.Adapters;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs.Report
{
    internal class MoreReportsDialog : DialogFragment
    {
        private Activity parentActivity;
        /// <summary>
        /// Replaced on every constructor call, so both select handlers read the list of the dialog
        /// built last. Keys are display names, so a lookup works only while a row's text equals its
        /// key.
        /// </summary>
        public static SortedList<string, ReportsStandardEnum> allReports = new SortedList<string, ReportsStandardEnum>();

        private Button selectButton;
        private Button cancelButton;
        private ListView reportsListView;
        private View rootView;

        public MoreReportsDialog(Activity activity)
        {
            parentActivity = activity;

            //Load all supported reports into list to be displayed
            allReports = new SortedList<string, ReportsStandardEnum>();
            foreach (string report in AppActivity.m_Reports.ReportsNames.Keys)
            {
                //only include names for supported reports
                if (ChooseReportDialog.supportedReports.Contains((ReportsStandardEnum)AppActivity.m_Reports.ReportsNames[report]))
                {
                    // Indexer assignment replaces an existing entry instead of throwing, as Add
                    // would for a repeated name.
                    allReports[report] = (ReportsStandardEnum)AppActivity.m_Reports.ReportsNames[report];
                }
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (!Application.IsTablet) 
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.more_reports, container, false);

                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            }
            else
            {
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21) Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(this.Activity, Resource.Color.colorPrimary));
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));

                rootView = inflater.Inflate(Resource.Layout.more_reports_phone, container, false);
            }
            InitializeComponent();
            // Must follow InitializeComponent, which finds the list view that ConstructList fills.
            ConstructList();
            SetLanguage();

            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();

            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // Same sizing as the group dialog: the narrower of the screen and
                // tablet_min_width, with a WRAP_CONTENT height.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.tablet_min_width));
                Dialog.Window.SetLayout(width, -2);
            }
        }

        /// <summary>
        /// Single choice mode makes CheckedItemPosition report the row last tapped, which both
        /// selection paths rely on; the list divider is also removed here.
        /// </summary>
        private void InitializeComponent()
        {
            if (Application.IsTablet)
            {
                selectButton = rootView.FindViewById<Button>(Resource.Id.selectButton);
                selectButton.Enabled = false;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.cancelButton);
                reportsListView = rootView.FindViewById<ListView>(Resource.Id.reportsListView);
                selectButton.Click += SelectButtonClick;
            }
            else
            {
                rootView.FindViewById<Button>(Resource.Id.exitButton).Visibility = ViewStates.Gone;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.phoneCancelButton);
                reportsListView = rootView.FindViewById<ListView>(Resource.Id.phoneReportsListView);
            }
            cancelButton.Click += CancelButtonClick;
            reportsListView.Divider = null;
            reportsListView.ChoiceMode = ChoiceMode.Single;
        }

        private void SelectButtonClick(object sender, EventArgs e)
        {
            Dismiss();
            if (Application.IsTablet)
            {
                    // The casts require the adapter's item at the checked position to be a
                    // CheckedTextView whose text is an allReports key. The button is enabled only
                    // after ReportSelected, so some row is checked.
                    string reportString = ((TextView)((CheckedTextView)reportsListView.GetItemAtPosition(reportsListView.CheckedItemPosition))).Text;
                    ReportUtils.GenerateReport(allReports[reportString]);
            }
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        private void ReportSelected(object sender, EventArgs ev)
        {
            if (Application.IsTablet)
            {
                // On a tablet a tap only enables the Select button; the report is generated later
                // from SelectButtonClick.
                selectButton.Enabled = true;
            }
            if (!Application.IsTablet)
            {
                Dismiss();
                string reportString = ((TextView)((CheckedTextView)reportsListView.GetItemAtPosition(reportsListView.CheckedItemPosition))).Text;
                ReportUtils.GenerateReport(allReports[reportString]);
            }
        }

        private void ConstructList()
        {

            // The adapter receives the names in allReports key order, so list position i shows
            // allReports.Keys[i].
            CheckboxAdapter checkboxAdapter = new CheckboxAdapter(parentActivity, allReports.Keys.ToList());

            reportsListView.Adapter = checkboxAdapter;
            // Removing the handler before adding it leaves exactly one handler, even if
            // ConstructList runs again on the same list view.
            reportsListView.ItemClick -= ReportSelected;
            reportsListView.ItemClick += ReportSelected;
        }

        public void SetLanguage()
        {
            if (Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.tabletMoreReportsSubHeader).Text = AppActivity.Internationalize("kFRMChooseReport");
                selectButton.Text = AppActivity.Internationalize("kSelect");
                // Only the tablet layout has a separate main header; the phone layout reuses
                // exitHeader.
                rootView.FindViewById<TextView>(Resource.Id.tabletMoreReportsHeader).Text = AppActivity.Internationalize("kFRMReports");
            }
            else
            {
                rootView.FindViewById<TextView>(Resource.Id.exitHeader).Text = AppActivity.Internationalize("kFRMChooseReport");
            }
            cancelButton.Text = AppActivity.Internationalize("kCancel");
        }
    }

    /// <summary>
    /// Shows an already chosen report in a WebView; its content is built only on phones.
    /// </summary>
    public class ReportDialog : DialogFragment
    {
        private View rootView;
        private WebView contentView;
        private ReportBase report;

        private Button selectButton;
        private Button cancelButton;

        public ReportDialog(ReportBase report)
        {
            // Kept until OnCreateView hands it, together with the WebView, to
            // ReportUtils.GenerateReportOnCreate.
            this.report = report;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (!Application.IsTablet) 
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Content is built only on phones. On a tablet rootView stays null and this method
            // returns null, so the dialog gets no view from here.
            if (!Application.IsTablet)
            {
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21) Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(this.Activity, Resource.Color.colorPrimary));
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));

                rootView = inflater.Inflate(Resource.Layout.report_view_phone, container, false);
                contentView = rootView.FindViewById<WebView>(Resource.Id.phoneReportView);
                // JavaScript is enabled for the report page, and pinch zoom works without the
                // on-screen zoom buttons.
                contentView.Settings.JavaScriptEnabled = true;
                contentView.Settings.BuiltInZoomControls = true;
                contentView.Settings.DisplayZoomControls = false;

                InitializeComponent();
                SetLanguage();
                // Runs last, once contentView is found and configured and the header text is set.
                ReportUtils.GenerateReportOnCreate(report, contentView);
            }
            return rootView;
        }

        /// <summary>
        /// Called after the view is fully initialized. (To be safe)
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // Resources come from the activity rather than View, because on a tablet
                // OnCreateView returned null and View is therefore null.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, AppActivity.GetActivity().Resources.GetDimensionPixelSize(Resource.Dimension.tablet_min_width));
                Dialog.Window.SetLayout(width, -2);
            }
        }

        private void InitializeComponent()
        {
            if (!Application.IsTablet)
            {
                selectButton = rootView.FindViewById<Button>(Resource.Id.exitButton);
                selectButton.Visibility = ViewStates.Gone;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.phoneCancelButton);
                cancelButton.Click += CancelButtonClick;
            }
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        public void SetLanguage()
        {
            if (!Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.exitHeader).Text = AppActivity.Internationalize("kView_Reports");
                cancelButton.Text = AppActivity.Internationalize("kCancel");
            }
        }
    }
}
