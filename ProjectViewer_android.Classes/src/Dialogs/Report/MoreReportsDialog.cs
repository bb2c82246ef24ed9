/*
 * Lists every supported report by display name in a single-choice list and starts the chosen one
 * through ReportUtils.GenerateReport. The constructor rebuilds the static allReports map from
 * AppActivity.m_Reports.ReportsNames, keeping only entries found in
 * ChooseReportDialog.supportedReports. OnCreateView inflates a tablet or phone layout, wires the
 * controls, binds a CheckboxAdapter over the names and sets localized texts. On tablets a tap
 * enables Select and the button starts the report; on phones the tap itself dismisses the dialog
 * and starts it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using CylaNex;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Classes.Report;

namespace ProjectViewer_android.Classes.Dialogs.Report
{
    internal class MoreReportsDialog : DialogFragment
    {
        Activity parentActivity;
        /// <summary>
        /// Maps display name to report and stays sorted by name. The list shows these keys, and a
        /// checked row's text is looked up here again. The constructor resets it each time.
        /// </summary>
        public static SortedList<string, ReportsStandardEnum> allReports = new SortedList<string, ReportsStandardEnum>();
        Button selectButton;
        Button cancelButton;
        ListView reportsListView;
        public MoreReportsDialog(Activity activity)
        {
            parentActivity = activity;

            allReports = new SortedList<string, ReportsStandardEnum>();
            foreach (string key in AppActivity.m_Reports.ReportsNames.Keys)
            {
                if (ChooseReportDialog.supportedReports.Contains((ReportsStandardEnum)AppActivity.m_Reports.ReportsNames[key]))
                    allReports[key] = (ReportsStandardEnum)AppActivity.m_Reports.ReportsNames[key];
            }
        }

        View rootView;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (!AndroidHelper.Application.IsTablet)
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeHoloLightDialogNoActionBar);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (AndroidHelper.Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.popup_moreReports, container, false);

                Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));
            }
            else
            {
                Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));

                Dialog.Window.AddFlags(WindowManagerFlags.LayoutNoLimits);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                if ((int)Build.VERSION.SdkInt >= 21) Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(base.Activity, Resource.Color.bg));
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.White));

                rootView = inflater.Inflate(Resource.Layout.fragmentdialog_moreReports, container, false);
            }
            InitializeComponent();

            ConstructList();
            SetLanguage();

            return rootView;
        }
        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
                return;

            if (AndroidHelper.Application.IsTablet)
            {
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.DialogFragmentWidthTablet));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }
        /// <summary>
        /// Looks up the controls of the inflated layout and hides the phone's Select button. The
        /// list is set to single-choice mode, so CheckedItemPosition names the tapped row, and it
        /// is drawn without dividers.
        /// </summary>
        void InitializeComponent()
        {
            if (AndroidHelper.Application.IsTablet)
            {
                selectButton = rootView.FindViewById<Button>(Resource.Id.ibSelectReport);
                selectButton.Enabled = false;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.ibCancel);
                reportsListView = rootView.FindViewById<ListView>(Resource.Id.lvReports);

                selectButton.Click += SelectButtonClick;
            }
            else
            {
                rootView.FindViewById<Button>(Resource.Id.button_Select_normal).Visibility = ViewStates.Gone;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.button_Cancel_normal);
                reportsListView = rootView.FindViewById<ListView>(Resource.Id.lvReports_normal);
            }

            cancelButton.Click += CancelButtonClick;

            reportsListView.Divider = null;
            reportsListView.ChoiceMode = ChoiceMode.Single;
        }

        /// <summary>
        /// Wired only on tablets, and enabled only after ReportSelected runs. Reads the checked
        /// row's item as a CheckedTextView and uses its Text as the key into allReports.
        /// </summary>
        void SelectButtonClick(object sender, EventArgs e)
        {
            Dismiss();
            if (AndroidHelper.Application.IsTablet)
                ReportUtils.GenerateReport(allReports[((TextView)(CheckedTextView)reportsListView.GetItemAtPosition(reportsListView.CheckedItemPosition)).Text]);
        }
        void CancelButtonClick(object sender, EventArgs e)
        {
            Dismiss();
        }
        /// <summary>
        /// In single-choice mode the clicked row has already become the checked one, so the phone
        /// branch can read CheckedItemPosition directly.
        /// </summary>
        void ReportSelected(object sender, EventArgs ev)
        {
            if (AndroidHelper.Application.IsTablet)
                selectButton.Enabled = true;
            else
            {
                Dismiss();
                ReportUtils.GenerateReport(allReports[((TextView)(CheckedTextView)reportsListView.GetItemAtPosition(reportsListView.CheckedItemPosition)).Text]);
            }
        }
        /// <summary>
        /// Binds the names in allReports key order. Removing the handler before adding it keeps a
        /// single ItemClick subscription if this runs again.
        /// </summary>
        void ConstructList()
        {
            CheckboxAdapter adapter = new CheckboxAdapter(parentActivity, new List<string>(allReports.Keys));
            reportsListView.Adapter = adapter;
            reportsListView.ItemClick -= ReportSelected;
            reportsListView.ItemClick += ReportSelected;
        }
        /// <summary>
        /// Sets the localized header and Cancel texts, plus the Select button and list label on
        /// tablets.
        /// </summary>
        public void SetLanguage()
        {
            if (AndroidHelper.Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.txtLabo).Text = AppActivity.Internationalize("kFRMChooseReport");
                selectButton.Text = AppActivity.Internationalize("kSelect");
                rootView.FindViewById<TextView>(Resource.Id.txtShowFilters).Text = AppActivity.Internationalize("kFRMReports");
            }
            else
            {
                rootView.FindViewById<TextView>(Resource.Id.dialog_header).Text = AppActivity.Internationalize("kFRMChooseReport");
            }
            cancelButton.Text = AppActivity.Internationalize("kCancel");
        }
    }
}
