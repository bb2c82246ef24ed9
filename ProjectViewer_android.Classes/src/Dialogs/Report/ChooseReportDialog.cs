/*
 * Shows the reports of one report group as a grid of icon cells and starts the chosen one through
 * ReportUtils.GenerateReport. A static constructor maps each group to its report list and derives
 * a drawable name for every listed report. The instance constructor keeps only the reports that
 * are also in supportedReports, and that filtered list drives both the grid and the index lookup
 * when a cell is tapped. OnCreateView inflates a tablet or phone layout, then runs
 * InitializeComponent, Populate and SetLanguage in that order. On tablets a tap highlights a cell
 * and the Select button confirms it; on phones a tap dismisses the dialog and generates the report
 * at once.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Content.Res;
using CylaNex;
using ProjectViewer_android.Classes.Report;


namespace ProjectViewer_android.Classes.Dialogs.Report
{
    class ChooseReportDialog : DialogFragment
    {
        Activity parentActivity;
        public rpGroups group;
        /// <summary>
        /// Report lists per group, filled once by the static constructor. Some arrays are shared by
        /// two keys, and a list may name reports outside supportedReports, which the instance
        /// constructor drops.
        /// </summary>
        public static SortedList<rpGroups, ReportsStandardEnum[]> Names;
        /// <summary>
        /// Drawable name for each report, built from Names. When a report sits in several groups,
        /// the group enumerated last in SortedList key order sets its name.
        /// </summary>
        public static Dictionary<ReportsStandardEnum, string> reportsToIcons;

        /// <summary>
        /// Zero-based index into reportsInGroup of the tapped cell. It is -1 until a tap, and the
        /// tablet Select button stays disabled until then.
        /// </summary>
        int selectedReport = -1;
        /// <summary>
        /// The group's reports that are also in supportedReports, in Names order. Populate lays out
        /// cells in this order, and ReportButtonClick relies on that to turn a cell's position into
        /// an index here.
        /// </summary>
        public List<ReportsStandardEnum> reportsInGroup;

        /// <summary>
        /// Set by OnConfigurationChanged so the next phone Populate measures with the screen height
        /// instead of the width; Populate clears it again.
        /// </summary>
        bool screenRotated;
        /// <summary>
        /// Reports this viewer can generate. Both this dialog and MoreReportsDialog filter their
        /// lists against this set, so a report missing here appears in neither.
        /// </summary>
        public static HashSet<ReportsStandardEnum> supportedReports = new HashSet<ReportsStandardEnum>()
        {
            ReportsStandardEnum.CompleteContractItemPonder,
            ReportsStandardEnum.ProjectActualSpendingSummary,
            ReportsStandardEnum.ProjectDailyProjection,
            ReportsStandardEnum.ProjectDailyProjectionSummary,
            ReportsStandardEnum.ProjectLaborOrUnitHourSummary,
            ReportsStandardEnum.ProjectProjectedBudgetSummary,
            ReportsStandardEnum.ProjectProjectedQuantitySummary,
            ReportsStandardEnum.ProjectS_Curve_Data,
            ReportsStandardEnum.ProjectS_Curve_Projection,
            ReportsStandardEnum.ContractSummary,
            ReportsStandardEnum.ContractParyStatusSummary,
            ReportsStandardEnum.ProjectSPIandCPI,
            ReportsStandardEnum.ContractSPIandCI,
            ReportsStandardEnum.ProjectPCIandDI,
            ReportsStandardEnum.ContractPCIandDI,
            ReportsStandardEnum.ProjectSPIandCPIVariance,
            ReportsStandardEnum.ProjectPCIandDIVariances,
            ReportsStandardEnum.ContractProjectBudgetProjections,
            ReportsStandardEnum.ProjectContractBudgetProjections,
            ReportsStandardEnum.ProjectMonthlyContractProjections,
            ReportsStandardEnum.ContractMonthlyProjections,
            // The standard project reports that HReports builds
            ReportsStandardEnum.ProjectSummary, ReportsStandardEnum.TopLevelTasks, ReportsStandardEnum.CriticalTasks, ReportsStandardEnum.Milestones, ReportsStandardEnum.WorkingDays,
            ReportsStandardEnum.UnstartedTasks, ReportsStandardEnum.TasksStartingSoon, ReportsStandardEnum.TasksInProgress, ReportsStandardEnum.CompletedTasks, ReportsStandardEnum.ShouldHaveStartedTasks, ReportsStandardEnum.SlippingTasks,
            ReportsStandardEnum.CashFlow, ReportsStandardEnum.BudgetReport, ReportsStandardEnum.OverbudgetTasks, ReportsStandardEnum.OverbudgetResources, ReportsStandardEnum.EarnedValue,
            ReportsStandardEnum.WhoDoesWhat, ReportsStandardEnum.WhoDoesWhatWhen, ReportsStandardEnum.ToDoList, ReportsStandardEnum.OverallocatedResource, ReportsStandardEnum.TaskUsage, ReportsStandardEnum.ResourceUsage,
            ReportsStandardEnum.Task, ReportsStandardEnum.Resource, ReportsStandardEnum.ResourceMaterial, ReportsStandardEnum.ResourceWork,
            ReportsStandardEnum.RiskOverview, ReportsStandardEnum.RiskUnstarted, ReportsStandardEnum.RiskShouldHaveStarted, ReportsStandardEnum.RiskCompleted
        };

        Button selectButton;
        Button cancelButton;
        LinearLayout container;
        View rootView;

        /// <summary>
        /// group must be a key set in the static constructor, or the Names indexer throws
        /// KeyNotFoundException. For Graphs neither listed report is supported, so reportsInGroup
        /// ends empty and the grid gets no cells.
        /// </summary>
        public ChooseReportDialog(rpGroups group, Activity activity)
        {
            parentActivity = activity;
            this.group = group;

            reportsInGroup = new List<ReportsStandardEnum>();
            foreach (ReportsStandardEnum rs in Names[group])
            {
                if (supportedReports.Contains(rs))
                    reportsInGroup.Add(rs);
            }
        }

        /// <summary>
        /// Runs once before the class is first used, so Names and reportsToIcons are ready before
        /// any instance constructor reads them.
        /// </summary>
        static ChooseReportDialog()
        {
            Names = new SortedList<rpGroups, ReportsStandardEnum[]>();

            Names[rpGroups.Home] = new ReportsStandardEnum[] { ReportsStandardEnum.CompleteContractItemPonder, ReportsStandardEnum.ProjectContractBudgetProjections, ReportsStandardEnum.ProjectDailyProjectionSummary,
                                                                       ReportsStandardEnum.ProjectProjectedBudgetSummary, ReportsStandardEnum.ProjectSummary};
            Names[rpGroups.Projections] = new ReportsStandardEnum[] { ReportsStandardEnum.ProjectMonthlyContractProjections, ReportsStandardEnum.ProjectPCIandDIVariances, ReportsStandardEnum.ProjectSPIandCPIVariance,
                                                                              ReportsStandardEnum.ProjectDailyProjection, ReportsStandardEnum.ContractSPIandCI, ReportsStandardEnum.ProjectPCIandDI};
            Names[rpGroups.Finance] = new ReportsStandardEnum[]   { ReportsStandardEnum.ProjectBudgetSummary, ReportsStandardEnum.ProjectActualSpendingSummary, ReportsStandardEnum.ProjectS_Curve_Projection,
                                                                           ReportsStandardEnum.ProjectS_Curve_Data, ReportsStandardEnum.ProjectLaborOrUnitHourSummary};
            Names[rpGroups.Status] = new ReportsStandardEnum[]    { ReportsStandardEnum.ContractMonthlyProjections, ReportsStandardEnum.ContractStatusSummary, ReportsStandardEnum.ContractProjectBudgetProjections,
                                                                          ReportsStandardEnum.ProjectProjectedQuantitySummary};
            Names[rpGroups.Graphs] = new ReportsStandardEnum[]    { ReportsStandardEnum.ProjectPCIandDIGraph, ReportsStandardEnum.ProjectSPIandCPIGraph };
            // The groups the report menus open: the phone backstage names them rpOverview ... rpWorkload, the tablet ribbon
            // rpLocalStandardReports ... rpResources (rpAssigments is rpAssignments).
            Names[rpGroups.rpOverview] = Names[rpGroups.rpLocalStandardReports] = new ReportsStandardEnum[] { ReportsStandardEnum.ProjectSummary, ReportsStandardEnum.TopLevelTasks, ReportsStandardEnum.CriticalTasks, ReportsStandardEnum.Milestones, ReportsStandardEnum.WorkingDays };
            // Assigning one array to two keys makes both groups share the same list instance.
            Names[rpGroups.rpCurrentActivities] = Names[rpGroups.rpRunningSchedule] = new ReportsStandardEnum[] { ReportsStandardEnum.UnstartedTasks, ReportsStandardEnum.TasksStartingSoon, ReportsStandardEnum.TasksInProgress, ReportsStandardEnum.CompletedTasks, ReportsStandardEnum.ShouldHaveStartedTasks, ReportsStandardEnum.SlippingTasks };
            Names[rpGroups.rpCosts] = new ReportsStandardEnum[] { ReportsStandardEnum.CashFlow, ReportsStandardEnum.BudgetReport, ReportsStandardEnum.OverbudgetTasks, ReportsStandardEnum.OverbudgetResources, ReportsStandardEnum.EarnedValue };
            Names[rpGroups.rpAssignments] = new ReportsStandardEnum[] { ReportsStandardEnum.WhoDoesWhat, ReportsStandardEnum.WhoDoesWhatWhen, ReportsStandardEnum.ToDoList, ReportsStandardEnum.OverallocatedResource };
            Names[rpGroups.rpWorkload] = Names[rpGroups.rpResources] = new ReportsStandardEnum[] { ReportsStandardEnum.TaskUsage, ReportsStandardEnum.ResourceUsage };

            reportsToIcons = new Dictionary<ReportsStandardEnum, string>();
            foreach (KeyValuePair<rpGroups, ReportsStandardEnum[]> kvp in Names)
                for (int i = 0; i < kvp.Value.Length; i++)
                    reportsToIcons[kvp.Value[i]] = "rep_" + ((int)(kvp.Key + 1)).ToString() + "_" + (i + 1).ToString();
        }
        /// <summary>
        /// Phones get a Holo Light dialog theme without an action bar, while tablets keep the
        /// default dialog style. SetStyle takes effect only when called before the dialog is
        /// created, which is why it runs here.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (!AndroidHelper.Application.IsTablet)
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeHoloLightDialogNoActionBar);
        }
        /// <summary>
        /// Window features are requested here because the inflated view is attached to the dialog
        /// only after this returns, and Android accepts requestFeature only before content is set.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (AndroidHelper.Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.popup_choosereport, container, false);

                Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));
            }
            else
            {
                Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));

                // On phones the window may extend past the screen limits, and on API 21 and later
                // the status bar is recolored. The white background set next replaces the
                // transparent one above.
                Dialog.Window.AddFlags(WindowManagerFlags.LayoutNoLimits);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                if ((int)Build.VERSION.SdkInt >= 21) Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(base.Activity, Resource.Color.bg));
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.White));

                rootView = inflater.Inflate(Resource.Layout.fragmentdialog_choosereport, container, false);
            }
            // InitializeComponent must run first, because Populate needs container and SetLanguage
            // needs the buttons it looks up.
            InitializeComponent();
            Populate();
            SetLanguage();

            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Dialog is null when the fragment isn't shown as a dialog, and then there is no
            // window to size.
            if (Dialog == null)
                return;

            if (AndroidHelper.Application.IsTablet)
            {
                // The tablet width is the smaller of the screen width in pixels and the
                // DialogFragmentWidthTablet dimension, and the height wraps the content.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.DialogFragmentWidthTablet));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        /// <summary>
        /// Looks up the controls of whichever layout OnCreateView inflated. The phone layout's
        /// Select button is hidden and never wired, since on phones a tap starts the report
        /// directly.
        /// </summary>
        void InitializeComponent()
        {
            if (AndroidHelper.Application.IsTablet)
            {
                selectButton = rootView.FindViewById<Button>(Resource.Id.button_Select);
                selectButton.Enabled = false;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.button_Cancel);
                container = rootView.FindViewById<LinearLayout>(Resource.Id.container);

                selectButton.Click += SelectButtonClick;
            }
            else
            {
                rootView.FindViewById<Button>(Resource.Id.button_Select_normal).Visibility = ViewStates.Gone;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.button_Cancel_normal);
                container = rootView.FindViewById<LinearLayout>(Resource.Id.container_normal);
            }

            cancelButton.Click += CancelButtonClick;
        }
        /// <summary>
        /// Rebuilds the grid for the new size. Cells are recreated white, while selectedReport and
        /// the tablet Select button keep their state.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            screenRotated = true;
            Depopulate();
            Populate();
        }

        void Depopulate()
        {
            container.RemoveAllViews();
        }
        /// <summary>
        /// Lays out reportsInGroup as rows of LinearLayouts inside container, with three cells per
        /// row on tablets and count cells per row on phones. i is the 1-based slot that the next
        /// cell takes in the current row.
        /// </summary>
        void Populate()
        {
            int i = 1;
            LinearLayout layout = null;

            // Tablet cells are 120 dp wide. count is not used on tablets, where a row closes after
            // three cells.
            int width = 120;
            int count = 2;
            if (!AndroidHelper.Application.IsTablet)
            {
                int actualWidth = screenRotated ? AndroidHelper.Application.Screen.Height.Dp : AndroidHelper.Application.Screen.Width.Dp;
                screenRotated = false;

                // Phone example: a 360 dp screen gives count = 340 / 120 = 2 cells of 340 / 2 =
                // 170 dp each, and a 500 dp screen gives 4 cells of 120 dp.
                count = (actualWidth - 20) / 120; //20 dp for cell horizontal margin
                width = (actualWidth - 20) / count;
            }

            foreach (ReportsStandardEnum rs in reportsInGroup)
            {
                // A new row starts whenever the slot counter is back at 1.
                if (i == 1)
                {
                    layout = new LinearLayout(base.Activity);
                    layout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                }

                TextView tv = new TextView(base.Activity);
                // Each cell is width dp wide and a fixed 120 dp tall, converted to pixels.
                tv.LayoutParameters = new LinearLayout.LayoutParams(AndroidHelper.Convertor.DpToPx(width), AndroidHelper.Convertor.DpToPx(120));
                tv.Text = AppActivity.m_Reports.ReportsKeys[rs].ToString();
                tv.Gravity = GravityFlags.CenterHorizontal;
                tv.SetPadding(0, AndroidHelper.Convertor.DpToPx(5), 0, 0);

                // Looks up the drawable named in reportsToIcons. Every report here comes from
                // Names, so its key is always present.
                int resourceId = Resources.GetIdentifier(reportsToIcons[rs], "drawable", base.Activity.PackageName);
                Android.Graphics.Drawables.Drawable top = AndroidX.Core.Content.ContextCompat.GetDrawable(base.Activity, resourceId);
                tv.SetCompoundDrawablesWithIntrinsicBounds(null, top, null, null);

                tv.Click -= ReportButtonClick;
                tv.Click += ReportButtonClick;

                layout.AddView(tv);
                i++;

                // Once a row takes its last cell, the row is attached and the counter resets. On a
                // tablet, for example, 7 reports give rows of 3, 3 and 1.
                if (AndroidHelper.Application.IsTablet)
                {
                    if (i == 4)
                    {
                        i = 1;
                        container.AddView(layout);
                    }
                }
                else
                {
                    if (i == count + 1)
                    {
                        i = 1;
                        container.AddView(layout);
                    }
                }
            }

            // Attaches the last, partly filled row. When the count divides evenly, that row was
            // already added and i is back at 1; an empty list adds nothing.
            if (i != 1)
                container.AddView(layout);
        }
        /// <summary>
        /// Finds the tapped report by walking rows and cells in the order Populate added them. j
        /// counts cells across all rows, so it equals the cell's index in reportsInGroup. This
        /// relies on every container child being a LinearLayout of TextViews.
        /// </summary>
        void ReportButtonClick(object sender, EventArgs e)
        {
            int j = 0;
            for (int i = 0; i < container.ChildCount; i++)
            {
                LinearLayout layout = (LinearLayout)container.GetChildAt(i);
                for (int k = 0; k < layout.ChildCount; k++)
                {
                    TextView tv = (TextView)layout.GetChildAt(k);
                    if (tv == sender)
                    {
                        selectedReport = j;
                        if (AndroidHelper.Application.IsTablet)
                            selectButton.Enabled = true;
                    }
                    else
                    {
                        // On tablets every other cell is reset to white, so only the tapped cell
                        // stays highlighted.
                        if (AndroidHelper.Application.IsTablet)
                            tv.SetBackgroundColor(Color.White);
                    }

                    j++;
                }
            }
            // Tablets only highlight the cell and wait for Select; phones dismiss and generate the
            // report at once.
            if (AndroidHelper.Application.IsTablet)
                ((TextView)sender).SetBackgroundColor(Color.ParseColor("#B3D8AF"));
            else
            {
                Dismiss();
                ReportUtils.GenerateReport(reportsInGroup[selectedReport]);
            }
        }
        /// <summary>
        /// Wired only on tablets, where the button is enabled by the first tap, so selectedReport
        /// is a valid index by the time this runs.
        /// </summary>
        void SelectButtonClick(object sender, EventArgs e)
        {
            Dismiss();
            if (AndroidHelper.Application.IsTablet)
                ReportUtils.GenerateReport(reportsInGroup[selectedReport]);
        }
        void CancelButtonClick(object sender, EventArgs e)
        {
            Dismiss();
        }
        /// <summary>
        /// Sets the texts from AppActivity.Internationalize. The header view differs between the
        /// tablet and phone layouts.
        /// </summary>
        public void SetLanguage()
        {
            if (AndroidHelper.Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.txtLabo).Text = AppActivity.Internationalize("kFRMChooseReport");
                selectButton.Text = AppActivity.Internationalize("kSelect");
            }
            else
            {
                rootView.FindViewById<TextView>(Resource.Id.dialog_header).Text = AppActivity.Internationalize("kFRMChooseReport");
            }
            cancelButton.Text = AppActivity.Internationalize("kCancel");
        }
    }
}
