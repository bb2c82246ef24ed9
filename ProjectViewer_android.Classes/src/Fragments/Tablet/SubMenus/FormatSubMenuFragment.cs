/*
 * Drives the Format ribbon submenu on the tablet layout. It inflates the ribbon, binds its column,
 * timescale, language and Gantt style buttons, and wires each button to a dialog or to an edit of
 * the open project. OnCreateView must run first, because every later step reads the fields it
 * fills. OnViewCreated then sets enabled states, localized labels and click handlers, in that
 * order. Enabled states depend on static state in AppActivity (the selected column, the active
 * view and its table, licence flags), and Refresh re-evaluates them when that state changes.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using AlveTra;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Utils;
using ProjectViewer_android.Classes.Views.CalendarView;
using System.Linq;

namespace ProjectViewer_android.Classes.Fragments.Tablet.SubMenus
{
    ///<inheritdoc cref="IRefreshable"/>
    internal class FormatSubMenuFragment : Fragment, IRefreshable
    {
        /// <summary>
        /// Column and settings buttons. Each LockableButton carries a RequiredLicense, which the
        /// Hide handler and the style handlers compare with the current licence mode before they
        /// act.
        /// </summary>
        private LockableButton ribbonFormatInsertColumn;
        private LockableButton ribbonFormatHideColumn;
        private LockableButton ribbonFormatTimescale;
        private LockableButton ribbonFormatSelectLanguage;
        /// <summary>
        /// Twelve Gantt style buttons. Each one applies a fixed bar and link colour pair through
        /// SetBarColor.
        /// </summary>
        private LockableButton ribbonFormatViewRightGantt1;
        private LockableButton ribbonFormatViewRightGantt2;
        private LockableButton ribbonFormatViewRightGantt3;
        private LockableButton ribbonFormatViewRightGantt4;
        private LockableButton ribbonFormatViewRightGantt5;
        private LockableButton ribbonFormatViewRightGantt6;
        private LockableButton ribbonFormatViewRightGantt7;
        private LockableButton ribbonFormatViewRightGantt8;
        private LockableButton ribbonFormatViewRightGantt9;
        private LockableButton ribbonFormatViewRightGantt10;
        private LockableButton ribbonFormatViewRightGantt11;
        private LockableButton ribbonFormatViewRightGantt12;
        /// <summary>
        /// A second row of twelve style buttons. Button N applies the same colour pair as
        /// ribbonFormatViewRightGanttN, so a change to one pair must be made in both handlers.
        /// </summary>
        private LockableButton ribbonFormatViewRightGanttPresentation1;
        private LockableButton ribbonFormatViewRightGanttPresentation2;
        private LockableButton ribbonFormatViewRightGanttPresentation3;
        private LockableButton ribbonFormatViewRightGanttPresentation4;
        private LockableButton ribbonFormatViewRightGanttPresentation5;
        private LockableButton ribbonFormatViewRightGanttPresentation6;
        private LockableButton ribbonFormatViewRightGanttPresentation7;
        private LockableButton ribbonFormatViewRightGanttPresentation8;
        private LockableButton ribbonFormatViewRightGanttPresentation9;
        private LockableButton ribbonFormatViewRightGanttPresentation10;
        private LockableButton ribbonFormatViewRightGanttPresentation11;
        private LockableButton ribbonFormatViewRightGanttPresentation12;
        private TextView ribbonFormatGanttChartStyles;
        /// <summary>
        /// Holds the style buttons. It is shown only for the Gantt Chart and Tracking Gantt views,
        /// and is hidden again for some licence configurations.
        /// </summary>
        private LinearLayout styleContainer;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// Inflates the layout and caches every control in fields. No handlers are attached here,
        /// so the buttons do nothing until OnViewCreated runs.
        /// </summary>
        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // attachToRoot is false because the fragment framework attaches the returned view
            // itself. The ! asserts that inflation yields a view.
            View view = inflater.Inflate(Resource.Layout.tablet_ribbon_format, container, false)!;

            ribbonFormatInsertColumn = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatInsertColumn);
            ribbonFormatHideColumn = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatHideColumn);
            ribbonFormatTimescale = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatTimescale);
            ribbonFormatSelectLanguage = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatSelectLanguage);
            ribbonFormatViewRightGantt1 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt1);
            ribbonFormatViewRightGantt2 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt2);
            ribbonFormatViewRightGantt3 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt3);
            ribbonFormatViewRightGantt4 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt4);
            ribbonFormatViewRightGantt5 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt5);
            ribbonFormatViewRightGantt6 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt6);
            ribbonFormatViewRightGantt7 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt7);
            ribbonFormatViewRightGantt8 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt8);
            ribbonFormatViewRightGantt9 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt9);
            ribbonFormatViewRightGantt10 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt10);
            ribbonFormatViewRightGantt11 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt11);
            ribbonFormatViewRightGantt12 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGantt12);
            ribbonFormatViewRightGanttPresentation1 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation1);
            ribbonFormatViewRightGanttPresentation2 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation2);
            ribbonFormatViewRightGanttPresentation3 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation3);
            ribbonFormatViewRightGanttPresentation4 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation4);
            ribbonFormatViewRightGanttPresentation5 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation5);
            ribbonFormatViewRightGanttPresentation6 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation6);
            ribbonFormatViewRightGanttPresentation7 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation7);
            ribbonFormatViewRightGanttPresentation8 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation8);
            ribbonFormatViewRightGanttPresentation9 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation9);
            ribbonFormatViewRightGanttPresentation10 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation10);
            ribbonFormatViewRightGanttPresentation11 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation11);
            ribbonFormatViewRightGanttPresentation12 = view.FindViewById<LockableButton>(Resource.Id.ribbonFormatViewRightGanttPresentation12);

            ribbonFormatGanttChartStyles = view.FindViewById<TextView>(Resource.Id.ribbonFormatGanttChartStyles);
            styleContainer = view.FindViewById<LinearLayout>(Resource.Id.styleContainer);
            return view;
        }
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The order is enabled states, then labels, then handlers. All three depend on the
            // fields set in OnCreateView.
            SetButtonsEnabledState();
            SetLanguage();
            SetupCallbacks();
        }
        /// <summary>
        /// Works out which buttons are usable in two passes. The first pass sets the column buttons
        /// from the selected column and the column count. A switch on the current view then
        /// overrides those results and sets the timescale button and the style panel. Because the
        /// switch runs last, its settings win: in the Calendar view, for example, both column
        /// buttons end up disabled even when a column is selected.
        /// </summary>
        private void SetButtonsEnabledState()
        {
            // A negative ColumnSelected means no column is selected, so neither insert nor hide
            // has a target.
            if (AppActivity.appActivity.ColumnSelected < 0)
            {
                ribbonFormatHideColumn.Enabled = false;
                // ChangeAlphaByEnableState follows each Enabled change so the button's alpha
                // matches its new state.
                TabletMainActivity.ChangeAlphaByEnableState(ribbonFormatHideColumn);
                ribbonFormatInsertColumn.Enabled = false;
                TabletMainActivity.ChangeAlphaByEnableState(ribbonFormatInsertColumn);
            }
            else
            {
                // Hiding is allowed only while more than two columns exist, so this button never
                // leaves fewer than two. With 3 columns both buttons are enabled; with 2 columns
                // only insert is.
                if (AppActivity.MPPFile.ActiveViewData.Table.Columns.Count > 2)
                {
                    ribbonFormatHideColumn.Enabled = true;
                    TabletMainActivity.ChangeAlphaByEnableState(ribbonFormatHideColumn);
                    ribbonFormatInsertColumn.Enabled = true;
                    TabletMainActivity.ChangeAlphaByEnableState(ribbonFormatInsertColumn);
                }
                else
                {
                    ribbonFormatHideColumn.Enabled = false;
                    TabletMainActivity.ChangeAlphaByEnableState(ribbonFormatHideColumn);
                    ribbonFormatInsertColumn.Enabled = true;
                    TabletMainActivity.ChangeAlphaByEnableState(ribbonFormatInsertColumn);
                }
            }
            TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatSelectLanguage, true);
            // The style panel starts hidden, and only the two Gantt cases below make it visible
            // again.
            styleContainer.Visibility = ViewStates.Gone;
            // Views not listed in this switch fall to the default branch, which keeps the column
            // states from above and enables the timescale button.
            switch (AppActivity.TabletActivity.ViewsScreen.CurrentView)
            {
                case ViewsFragment.Views.Calendar:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatHideColumn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatInsertColumn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, true);
                    break;
                case ViewsFragment.Views.ResourceSheet:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, false);
                    break;
                case ViewsFragment.Views.TaskSheet:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, false);
                    break;
                case ViewsFragment.Views.NetworkDiagram:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatHideColumn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatInsertColumn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, false);
                    break;
                case ViewsFragment.Views.Reports:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, false);
                    break;
                case ViewsFragment.Views.GanttChart:
                    styleContainer.Visibility = ViewStates.Visible;
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, true);
                    break;
                case ViewsFragment.Views.TrackingGantt:
                    styleContainer.Visibility = ViewStates.Visible;
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, true);
                    break;
                default:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonFormatTimescale, true);
                    break;
            }
            // && binds tighter than ||, so the panel is hidden when the app is both universal and
            // Project Viewer, or whenever the advanced viewer licence is active, whatever the
            // view.
            if (AppActivity.IsUniversal && AppActivity.IsProjectViewer || License.LicenseManager.IsAdvancedViewer)
            {
                styleContainer.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Runs only from OnViewCreated, so the labels reflect the language when the view is
        /// created; Refresh does not re-run it.
        /// </summary>
        private void SetLanguage()
        {
            ribbonFormatInsertColumn.Text = AppActivity.Internationalize("kFormat_Insert");
            ribbonFormatHideColumn.Text = AppActivity.Internationalize("kFormat_Hide");
            ribbonFormatTimescale.Text = AppActivity.Internationalize("kFRMTimescale");
            ribbonFormatSelectLanguage.Text = AppActivity.Internationalize("kFormat_Language");
            // The style label is a format string whose placeholder is filled with the localized
            // Gantt Chart view name.
            ribbonFormatGanttChartStyles.Text = string.Format(AppActivity.Internationalize("kFormat_GanttChartStyle"), AppActivity.Internationalize("kView_Gantt_Chart"));
        }
        /// <summary>
        /// Each named handler is removed before it is added, so repeated calls on the same buttons
        /// leave one subscription per button and a click never fires twice.
        /// </summary>
        private void SetupCallbacks()
        {
            ribbonFormatInsertColumn.Click -= RibbonFormatInsertColumn_Click;
            ribbonFormatInsertColumn.Click += RibbonFormatInsertColumn_Click;

            ribbonFormatHideColumn.Click -= RibbonFormatHideColumn_Click;
            ribbonFormatHideColumn.Click += RibbonFormatHideColumn_Click;

            ribbonFormatTimescale.Click -= RibbonFormatTimescale_Click;
            ribbonFormatTimescale.Click += RibbonFormatTimescale_Click;

            ribbonFormatSelectLanguage.Click -= RibbonFormatSelectLanguage_Click;
            ribbonFormatSelectLanguage.Click += RibbonFormatSelectLanguage_Click;

            InitButtonsEventForGanttStyles();
        }
        //callbacks
        private void RibbonFormatInsertColumn_Click(object sender, System.EventArgs e)
        {
            // The dialog targets the column after the selected one. For example, ColumnSelected 2
            // gives i 3, which is valid only if the table has at least 4 columns. With no
            // selection (-1), i is 0, the first column. When the selected column is the last one,
            // i equals Count and no dialog opens.
            int i = AppActivity.appActivity.ColumnSelected + 1;
            Table table = AppActivity.MPPFile.ActiveViewData.Table;
            if (i >= 0 && i < AppActivity.MPPFile.ActiveViewData.Table.Columns.Count)
            {
                Column sel = (Column)table.Columns[i];
                InsertColumnDialog myDialog = new(table, sel, true, AppActivity.MPPFile, Activity);
                myDialog.Show(FragmentManager, "InsertColumn Dialog");
            }
        }
        private void RibbonFormatHideColumn_Click(object sender, System.EventArgs e)
        {
            // Licence gate: if the current mode ranks below the button's RequiredLicense, the
            // subscription banner is shown and the table is left unchanged.
            if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }
            // As with insert, the column removed is the one at ColumnSelected + 1; for example,
            // ColumnSelected 0 removes index 1.
            int i = AppActivity.appActivity.ColumnSelected + 1;
            Table table = AppActivity.MPPFile.ActiveViewData.Table;

            // Repeats the more-than-two-columns rule from SetButtonsEnabledState at click time.
            if (AppActivity.MPPFile.ActiveViewData.Table.Columns.Count > 2 && i >= 0)
            {
                table.Columns.RemoveAt(i);
                // After one removal the button is disabled. It is enabled again only when
                // SetButtonsEnabledState runs, for example through Refresh.
                ribbonFormatHideColumn.Enabled = false;
                TabletMainActivity.ChangeAlphaByEnableState(ribbonFormatHideColumn);
                AppActivity.TabletActivity.RefreshScreen(false, false);
            }
        }
        /// <summary>
        /// Opens one of two timescale dialogs depending on the active view. The calendar dialog
        /// opens when the view's name matches the localized calendar view name; otherwise the Gantt
        /// timescale dialog opens.
        /// </summary>
        private void RibbonFormatTimescale_Click(object sender, System.EventArgs e)
        {
            // The match is on the localized view name, so it depends on the current language's
            // string for that view.
            if (AppActivity.Internationalize("kView_Calendar").Equals(AppActivity.MPPFile.ActiveViewData!.Name))
            {
                MPXCalendar activeCalendar;
                // A SelectedCalendar of -1 means no calendar is picked in the calendar view, so
                // the project calendar is used. Otherwise the calendar is looked up by its unique
                // ID.
                if (Classes.Views.CalendarView.CalendarView.SelectedCalendar == -1)
                {
                    activeCalendar = AppActivity.MPPFile.GetProjectCalendar();
                }
                else
                {
                    activeCalendar = AppActivity.MPPFile.getCalendarByUniqueID(Classes.Views.CalendarView.CalendarView.SelectedCalendar);
                }

                // Both the project calendar's unique ID and the active calendar are passed; they
                // differ when a calendar other than the project one is selected.
                CalendarTimescaleDialog myDialog = new(AppActivity.MPPFile, Activity, AppActivity.MPPFile.Calendars, AppActivity.MPPFile.GetProjectCalendar().UniqueID, activeCalendar);
                myDialog.Show(FragmentManager, "CalendarTimescaleDialog");
            }
            else
            {
                // Gathers the project date range, date pattern, timescale and base calendars that
                // the Gantt timescale dialog needs.
                MPPFile mppFile = AppActivity.MPPFile;
                ViewData viewData = mppFile.ActiveViewData;
                System.DateTime earliestStart = mppFile.EarliestStart;
                System.DateTime latestFinish = mppFile.ProjectHeader.FinishDate;
                MPPDatePattern mPPDatePattern = mppFile.DatePattern;
                Timescale timescale = viewData.Timescale;
                ValdeTra.Support.Collections.ArrayList baseCalendars = mppFile.BaseCalendars;
                int iD = mppFile.GetProjectCalendar().UniqueID;
                // Aligns the earliest start to the bottom tier's units and count, the bottom
                // tier's year start month and the week start. The result is the first tier start
                // that is handed to the dialog.
                System.DateTime firstTier = GanttUnit.SetStartCount(earliestStart, timescale.BottomTier.Units, timescale.BottomYearStartMonth, timescale.WeekStart, timescale.BottomTier.Count);
                TimescaleDialog.ShowDialog(viewData, timescale, baseCalendars, iD, firstTier, earliestStart, latestFinish, mPPDatePattern, 2, AppActivity.MPPFile, Activity);
            }
        }
        /// <summary>
        /// Opens the language dialog directly, with no licence check, unlike Hide column and the
        /// style buttons.
        /// </summary>
        private void RibbonFormatSelectLanguage_Click(object sender, System.EventArgs e)
        {
            LanguageDialog myDialog = new(AppActivity.MPPFile, Activity);
            myDialog.Show(FragmentManager, "MoveProject Dialog");
        }

        //Gantt Char Style buttons
        private void InitButtonsEventForGanttStyles()
        {
            // Casting sender to LockableButton holds because each handler is attached only to a
            // LockableButton field.
            ribbonFormatViewRightGantt1.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton1, MPPColor.FromArgb(255, 38, 124, 211));
            };
            ribbonFormatViewRightGantt2.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton2, MPPColor.FromArgb(255, 58, 22, 132));
            };
            ribbonFormatViewRightGantt3.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton3, MPPColor.FromArgb(255, 25, 17, 73));
            };
            ribbonFormatViewRightGantt4.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton4, MPPColor.FromArgb(255, 19, 64, 137));
            };
            ribbonFormatViewRightGantt5.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton5, MPPColor.FromArgb(255, 76, 76, 76));
            };
            ribbonFormatViewRightGantt6.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton6, MPPColor.FromArgb(255, 0, 88, 150));
            };
            ribbonFormatViewRightGantt7.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton7, MPPColor.FromArgb(255, 26, 155, 185));
            };
            ribbonFormatViewRightGantt8.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton8, MPPColor.FromArgb(255, 0, 67, 165));
            };
            ribbonFormatViewRightGantt9.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton9, MPPColor.FromArgb(255, 0, 64, 143));
            };
            ribbonFormatViewRightGantt10.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton10, MPPColor.FromArgb(255, 0, 61, 170));
            };
            ribbonFormatViewRightGantt11.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton11, MPPColor.FromArgb(255, 207, 102, 0));
            };
            ribbonFormatViewRightGantt12.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton12, MPPColor.FromArgb(255, 0, 87, 126));
            };

            // The presentation buttons reuse the exact colour pairs of the matching numbered
            // buttons above.
            ribbonFormatViewRightGanttPresentation1.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton1, MPPColor.FromArgb(255, 38, 124, 211));
            };
            ribbonFormatViewRightGanttPresentation2.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton2, MPPColor.FromArgb(255, 58, 22, 132));
            };
            ribbonFormatViewRightGanttPresentation3.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton3, MPPColor.FromArgb(255, 25, 17, 73));
            };
            ribbonFormatViewRightGanttPresentation4.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton4, MPPColor.FromArgb(255, 19, 64, 137));

            };
            ribbonFormatViewRightGanttPresentation5.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton5, MPPColor.FromArgb(255, 76, 76, 76));
            };
            ribbonFormatViewRightGanttPresentation6.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton6, MPPColor.FromArgb(255, 0, 88, 150));
            };
            ribbonFormatViewRightGanttPresentation7.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton7, MPPColor.FromArgb(255, 26, 155, 185));
            };
            ribbonFormatViewRightGanttPresentation8.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton8, MPPColor.FromArgb(255, 0, 67, 165));
            };
            ribbonFormatViewRightGanttPresentation9.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton9, MPPColor.FromArgb(255, 0, 64, 143));
            };
            ribbonFormatViewRightGanttPresentation10.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton10, MPPColor.FromArgb(255, 0, 61, 170));

            };
            ribbonFormatViewRightGanttPresentation11.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton11, MPPColor.FromArgb(255, 207, 102, 0));
            };
            ribbonFormatViewRightGanttPresentation12.Click += (sender, e) =>
            {
                if (License.LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
                {
                    SubscriptionsBannerDialog.Show();
                    return;
                }
                SetBarColor(MPPColor.SStyleButton12, MPPColor.FromArgb(255, 0, 87, 126));
            };
        }
        /// <summary>
        /// Recolours the Gantt task bar style and every task's links. It changes, in place, the
        /// first Gantt bar style named "Task" or the localized task name. If no style matches,
        /// nothing changes, and neither the screen refresh nor the change flag happens.
        /// </summary>
        private void SetBarColor(MPPColor colorBar, MPPColor colorLink)
        {
            BarStyleGanttChart barStyle = AppActivity.MPPFile.ActiveViewData.BarStyles.OfType<BarStyleGanttChart>().FirstOrDefault(item => item.Style_Name == "Task" || item.Style_Name == Global.lang.ValueForKey("kFRMTableMore_Task"));
            if (barStyle != null)
            {
                // Colours are packed with alpha in the highest byte, then blue, green and red in
                // the lowest byte. For example, A 255, R 1, G 2, B 3 packs to 0xFF030201.
                barStyle.Middle_Color = (colorLink.A << 24) + (colorLink.B << 16) + (colorLink.G << 8) + colorLink.R;
                // SetLinksColor runs for every task while Middle_Color still holds the link
                // colour. The bar colour is written only after the loop, so these two steps must
                // stay in this order.
                foreach (Task task in AppActivity.MPPFile.ActiveViewData.AllTasks)
                {
                    task.SetLinksColor(AppActivity.MPPFile, AppActivity.MPPFile.ActiveViewData.Name);
                }
                barStyle.Middle_Color = (colorBar.A << 24) + (colorBar.B << 16) + (colorBar.G << 8) + colorBar.R;
                AppActivity.RefreshCurrentScreen(false);
                AppActivity.ChangesWereMade = true;
            }
        }
        /// <summary>
        /// Recomputes only the enabled states and the style panel's visibility. The labels and
        /// handlers set in OnViewCreated stay as they are.
        /// </summary>
        public void Refresh()
        {
            SetButtonsEnabledState();
        }
    }
}
