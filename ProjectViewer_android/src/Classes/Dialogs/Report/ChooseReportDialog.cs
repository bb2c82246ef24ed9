/*
 * Shows one report group as a grid of icon tiles and generates the report the user picks. The
 * static constructor fills the group-to-reports table and derives a drawable name for every listed
 * report from its group value and position. The instance constructor keeps only the group's
 * reports that appear in supportedReports. OnCreateView inflates the tablet or phone layout, then
 * runs InitializeComponent, Populate and SetLanguage in that order, because the last two use the
 * buttons and container that InitializeComponent looks up. On a tablet a tap highlights a tile and
 * the Select button generates the report; on a phone a tap closes the dialog and generates it at
 * once.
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
using ProjectViewer_android.Classes.Report;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs.Report
{
    internal class ChooseReportDialog : DialogFragment
    {
        private Activity parentActivity;
        /// <summary>
        /// Index into reportsInGroup of the tapped tile, found by ReportButtonClick. It stays -1
        /// until a tile is tapped, and on a tablet that tap is also what enables the Select button.
        /// </summary>
        private int selectedReport = -1;
        public rpGroups group;

        /// <summary>
        /// Maps each group to its reports in display order. A report's position in its array also
        /// fixes its icon name, so reordering an array changes which drawable each report shows.
        /// </summary>
        public static SortedList<rpGroups, ReportsStandardEnum[]> Names;

        /// <summary>
        /// Drawable resource name for each report, built once by the static constructor. A report
        /// listed under two groups would keep the name from the group that comes later in key
        /// order.
        /// </summary>
        public static Dictionary<ReportsStandardEnum, string> reportsToIcons;

        /// <summary>
        /// Follows the order of the group's array, with unsupported reports dropped. Populate lays
        /// out tiles in this order, which lets ReportButtonClick turn a tile's position into an
        /// index here.
        /// </summary>
        public List<ReportsStandardEnum> reportsInGroup;

        /// <summary>
        /// Set by OnConfigurationChanged and cleared by the next Populate, which for that one call
        /// takes the screen height as the usable width.
        /// </summary>
        private bool screenRotated;

        /// <summary>
        /// Reports supported by report view.
        /// Please keep formatted for maintenance.
        /// </summary>
        public static HashSet<ReportsStandardEnum> supportedReports = new HashSet<ReportsStandardEnum>
        {
            ReportsStandardEnum.Schedule,
            ReportsStandardEnum.ProjectSummary,
            ReportsStandardEnum.Bill,
            ReportsStandardEnum.Bid,
            ReportsStandardEnum.PackingList,
            ReportsStandardEnum.ProductLabels,
            ReportsStandardEnum.CutList,
            ReportsStandardEnum.ProductList,
            ReportsStandardEnum.Order,
            ReportsStandardEnum.HardwareList,
            ReportsStandardEnum.Ratings,
            ReportsStandardEnum.LaborSummary,
            ReportsStandardEnum.StockAnalysis,
            ReportsStandardEnum.InstallationList,
            ReportsStandardEnum.ModelList,
            ReportsStandardEnum.ProjectProductDimensions,
            ReportsStandardEnum.ProductRoom,
            ReportsStandardEnum.ProjectGlass,
            ReportsStandardEnum.ProjectProductCount,
            ReportsStandardEnum.EquipmentList,
            ReportsStandardEnum.PricingSummary,
        };
        private Button selectButton;
        private Button cancelButton;
        private LinearLayout container;
        private View rootView;

        public ChooseReportDialog(rpGroups group, Activity activity)
        {
            parentActivity = activity;
            this.group = group;
            //get list of names contained in this group
            reportsInGroup = new List<ReportsStandardEnum>();

            // The SortedList indexer throws KeyNotFoundException for a group missing from Names.
            // For Overall, MaterialList is not supported, so four of its five reports remain;
            // Efficiency keeps none and gives an empty grid.
            foreach (ReportsStandardEnum report in Names[group])
            {
                if (supportedReports.Contains(report))
                {
                    reportsInGroup.Add(report);
                }
            }
        }

        static ChooseReportDialog()
        {
            Names = new SortedList<rpGroups, ReportsStandardEnum[]>();
            Names[rpGroups.Overall] = new ReportsStandardEnum[] { ReportsStandardEnum.PricingSummary, ReportsStandardEnum.Ratings, ReportsStandardEnum.ProjectSummary, ReportsStandardEnum.StockAnalysis, ReportsStandardEnum.MaterialList };
            Names[rpGroups.Item] = new ReportsStandardEnum[] { ReportsStandardEnum.ProjectGlass, ReportsStandardEnum.ProjectProductCount, ReportsStandardEnum.ProductRoom, ReportsStandardEnum.ModelList, ReportsStandardEnum.ProjectProductDimensions, ReportsStandardEnum.ProductLabels };
            Names[rpGroups.Shipping] = new ReportsStandardEnum[] { ReportsStandardEnum.ShippingLabels, ReportsStandardEnum.Bid, ReportsStandardEnum.Bill, ReportsStandardEnum.Order, ReportsStandardEnum.PackingList, };
            Names[rpGroups.Delivery] = new ReportsStandardEnum[] { ReportsStandardEnum.Schedule, ReportsStandardEnum.Specification, ReportsStandardEnum.ProductList, ReportsStandardEnum.EquipmentList };
            Names[rpGroups.Efficiency] = new ReportsStandardEnum[] { ReportsStandardEnum.ThermalEfficiency, ReportsStandardEnum.CostBreakdown };
            
            reportsToIcons = new Dictionary<ReportsStandardEnum, string>();
            foreach (var rg in Names)
            {
                for (int i = 0; i < rg.Value.Length; i++)
                {
                    // The name is the group value plus one, then the one-based position: the third
                    // report of a group whose value is 1 gets rep_2_3. Populate looks these names
                    // up as drawables at run time, so each must exist in the app resources.
                    reportsToIcons[rg.Value[i]] = "rep_" + (1 + (int) rg.Key).ToString() + "_" + (i + 1).ToString();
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
                rootView = inflater.Inflate(Resource.Layout.choose_report, container, false);

                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            }
            else
            {
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                // SetStatusBarColor exists only from API 21, hence the version check. The white
                // background set next replaces the transparent one above, so the full-screen phone
                // dialog is opaque.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21) Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(this.Activity, Resource.Color.colorPrimary));
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));

                rootView = inflater.Inflate(Resource.Layout.choose_report_phone, container, false);
            }
            InitializeComponent();
            Populate();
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
                // Tablet width is the smaller of the screen width and tablet_min_width, and -2 is
                // WRAP_CONTENT for the height. With a 1600 px screen and a 900 px dimension the
                // dialog is 900 px wide.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.tablet_min_width));
                Dialog.Window.SetLayout(width, -2);
            }
        }

        private void InitializeComponent()
        {
            if (Application.IsTablet)
            {
                selectButton = rootView.FindViewById<Button>(Resource.Id.tabletSelectButton);
                selectButton.Enabled = false;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.tabletCancelButton);
                container = rootView.FindViewById<LinearLayout>(Resource.Id.listLayouts);
                selectButton.Click += SelectButtonClick;
            }
            else
            {
                rootView.FindViewById<Button>(Resource.Id.exitButton).Visibility = ViewStates.Gone;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.phoneCancelButton);
                container = rootView.FindViewById<LinearLayout>(Resource.Id.phoneLayoutList);
            }
            cancelButton.Click += CancelButtonClick;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            screenRotated = true;

            // The old rows are removed first; otherwise the rebuilt grid would be appended below
            // the old one.
            Depopulate();
            Populate();
        }

        private void Depopulate()
        {
            container.RemoveAllViews();
        }


        private void Populate()
        {
            int numberOfInRow = 1;
            LinearLayout row = null;
            int buttonWidth = 120;
            int numberInRow = 2;
            if (!Application.IsTablet)
            {
                int screenWidth = (screenRotated ? Application.Screen.Height.Dp : Application.Screen.Width.Dp);
                screenRotated = false;
                // A phone row fits as many 120 dp tiles as the width less 20 dp allows, then
                // shares that space evenly among them. A 400 dp screen gives 380 / 120 = 3 tiles
                // of 380 / 3 = 126 dp, by integer division.
                numberInRow = (screenWidth - 20) / 120;
                buttonWidth = (screenWidth - 20) / numberInRow;
            }
            foreach (var report in reportsInGroup)
            {
                //start a new row
                if (numberOfInRow == 1)
                {
                    row = new LinearLayout(this.Activity)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                    };
                }
                //Add report to row
                TextView reportView = new TextView(Activity)
                {
                    LayoutParameters = new LinearLayout.LayoutParams(buttonWidth.DpToPx(), 120.DpToPx())
                    {
                    },
                    //Name of report
                    Text = AppActivity.m_Reports.ReportsKeys[report].ToString(),
                    Gravity = GravityFlags.CenterHorizontal,
                };
                //Padding between text and top
                reportView.SetPadding(0, 5.DpToPx(), 0, 0);

                //Add icon to button
                int resourceId = Resources.GetIdentifier(reportsToIcons[report], "drawable", Activity.PackageName);
                // GetIdentifier resolves the name from reportsToIcons at run time, so the icon
                // depends on a drawable with exactly that name existing in the package.
                Drawable icon = ContextCompat.GetDrawable(Activity, resourceId);
                reportView.SetCompoundDrawablesWithIntrinsicBounds(null, icon, null, null);

                //Add listener for button
                reportView.Click -= ReportButtonClick;
                reportView.Click += ReportButtonClick;

                row.AddView(reportView);
                numberOfInRow++;

                //Row filled, reset for new row
                if (Application.IsTablet && numberOfInRow == 4)
                {
                    // The row is closed once it holds three tiles on a tablet or numberInRow tiles
                    // on a phone, so the next tile starts a fresh row.
                    numberOfInRow = 1;
                    container.AddView(row);
                }
                else if (!Application.IsTablet && numberOfInRow == numberInRow + 1)
                {
                    numberOfInRow = 1;
                    container.AddView(row);
                }
            }
            //Add final row if there are reports
            if (numberOfInRow != 1)
            {
                // Adds the last, partly filled row. With five reports on a tablet the rows hold 3
                // and 2 tiles; with no reports no row is ever created or added.
                container.AddView(row);
            }
        }

        private void ReportButtonClick(object sender, EventArgs e)
        {
            //Reset background colors
            int count = 0;
            // Walks every tile in row order with a running count. Because Populate added tiles in
            // reportsInGroup order, the count at the tapped tile is its index there; on a tablet
            // the second tile of the second row gives 4.
            for(int i = 0; i < container.ChildCount; i++)
            {
                LinearLayout row = (LinearLayout)(container.GetChildAt(i));
                for(int j = 0; j < row.ChildCount; j++)
                {
                    TextView report = (TextView)(row.GetChildAt(j));
                    if (report != sender)
                    {
                        if (Application.IsTablet)
                        {
                            report.SetBackgroundColor(Color.White);
                        }
                    } 
                    else
                    {
                        selectedReport = count;
                        if (Application.IsTablet)
                        {
                            selectButton.Enabled = true;
                        }
                    }
                    count++;
                }
            }
            // The highlight stays on the tapped tile until another tile is tapped, which resets it
            // to white in the loop above.
            if (Application.IsTablet)
            { 
                //Darken background to mark selection
                ((TextView)sender).SetBackgroundColor(Color.ParseColor("#B3D8AF"));
            }
            if (!Application.IsTablet)
            {
                // Phones have no Select button, so the tap itself dismisses the dialog and
                // generates the chosen report.
                Dismiss();
                ReportUtils.GenerateReport(reportsInGroup[selectedReport]);
            }
        }

        /// <summary>
        /// Hooked up only on tablets, where the button stays disabled until a tile tap sets
        /// selectedReport, so the index is valid here.
        /// </summary>
        private void SelectButtonClick(object sender, EventArgs e)
        {
            Dismiss();
            if (Application.IsTablet)
            {
                ReportUtils.GenerateReport(reportsInGroup[selectedReport]);
            }
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        public void SetLanguage()
        {
            if (Application.IsTablet)
            {
                // Header ids differ between the tablet and phone layouts, and selectButton exists
                // only on tablets. This method must run after InitializeComponent, since it reads
                // both button fields.
                rootView.FindViewById<TextView>(Resource.Id.tabletChooseReportSubHeader).Text = AppActivity.Internationalize("kFRMChooseReport");
                selectButton.Text = AppActivity.Internationalize("kSelect");
            }
            else
            {
                rootView.FindViewById<TextView>(Resource.Id.exitHeader).Text = AppActivity.Internationalize("kFRMChooseReport");
            }
            cancelButton.Text = AppActivity.Internationalize("kCancel");
        }
    }
}
