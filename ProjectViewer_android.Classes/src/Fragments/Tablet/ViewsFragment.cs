/*
 * Hosts the tablet main tab: a row of submenu tabs, a row of view buttons, a title label and two
 * child containers, one for the active submenu and one for the active project view. Button clicks
 * go either to SelectSubMenu or to the CurrentView setter, and each of these builds a new child
 * fragment, swaps it in with a FragmentTransaction and highlights the chosen button. The
 * CurrentView setter also resets undo/redo flags, zoom and selection on the shared AppActivity
 * before ShowCurrentView runs. The button fields are only set in OnCreateView, so SetLanguage,
 * SetupCallbacks, SelectSubMenu and ShowCurrentView must all run after it. CurrentFragment and
 * CurrentSubmenuFragment record which child fragments are showing, so that Refresh,
 * OnSelectAllClick and RefreshButtonsEnabledState can forward calls to them.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage;
using ProjectViewer_android.Classes.Fragments.Tablet.SubMenus;
using ProjectViewer_android.Classes.Pickers;
using ProjectViewer_android.Classes.Subscriptions;
using System;
using System.Transactions;

namespace ProjectViewer_android.Classes.Fragments.Tablet
{
    /// <summary>
    /// SetupFragment overrides the ContentFragment hook and shows the stored view with its title.
    /// </summary>
    public class ViewsFragment : Phone.Content.ContentFragment
    {
        #region Enums

        /// <summary>
        /// File has no case in SelectSubMenu, so it never replaces the submenu; the File button
        /// opens the backstage instead.
        /// </summary>
        public enum SubMenus
        {
            File,
            Task,
            Resource,
            Report,
            Project,
            Team,
            Format,
            Help
        };

        /// <summary>
        /// None is the default value of currentView, and SetupFragment replaces it with GanttChart
        /// before the first view is shown.
        /// </summary>
        public enum Views
        {
            None,
            AllTasks,
            GanttChart,
            TrackingGantt,
            ResourceSheet,
            TaskSheet,
            Calendar,
            NetworkDiagram,
            TaskUsage,
            ResourceUsage,
            Reports
        };

        #endregion

        #region Members

        /// <summary>
        /// Submenu tab buttons; they stay null until OnCreateView looks them up in the inflated
        /// layout.
        /// </summary>
        private Button fileBtn;
        private Button taskBtn;
        private Button resourceBtn;
        private Button reportBtn;
        private Button projectBtn;
        private Button teamBtn;
        private Button formatBtn;
        private Button helpBtn;

        /// <summary>
        /// View selector buttons, one for each view that has a fragment in ShowCurrentView except
        /// Reports, which has no button here.
        /// </summary>
        private LockableButton calendarBtn;
        private LockableButton ganttChartBtn;
        private LockableButton resourceSheetBtn;
        private LockableButton taskSheetBtn;
        private LockableButton trackingGanttBtn;
        private LockableButton networkDiagramBtn;
        private LockableButton taskUsageBtn;
        private LockableButton resourceUsageBtn;

        /// <summary>
        /// Only one view button is highlighted at a time: the setter repaints the previous button
        /// white and then paints the new one green. Assigning null throws, because the new value is
        /// used without a check.
        /// </summary>
        private LockableButton CurrentViewBtn
        {
            get => currentViewBtn;

            set
            {
                if (currentViewBtn != null) currentViewBtn.SetBackgroundColor(Color.White);
                currentViewBtn = value;
                currentViewBtn.SetBackgroundColor(Color.Rgb(152, 186, 148));
            }
        }
        private LockableButton currentViewBtn;

        /// <summary>
        /// Starts as Task and survives view re-creation, because OnViewCreated reselects whatever
        /// submenu is stored here.
        /// </summary>
        private SubMenus CurrentSubmenu { get; set; } = SubMenus.Task;

        /// <summary>
        /// The submenu fragment that was placed last; RefreshButtonsEnabledState forwards refreshes
        /// to it.
        /// </summary>
        public Fragment CurrentSubmenuFragment { get; private set; }
        /// <summary>
        /// Swaps the selected-tab look: the old button goes back to tabMenuBackground with white
        /// text, and the new one gets the selected drawable and a text color selector. The selector
        /// is resolved through Activity, so the setter needs the fragment to be attached.
        /// </summary>
        private Button CurrentSubMenuBtn
        {
            get => currentSubMenuBtn;

            set
            {
                if (currentSubMenuBtn != null)
                {
                    currentSubMenuBtn.SetBackgroundResource(Resource.Drawable.tabMenuBackground);
                    currentSubMenuBtn.SetTextColor(Color.White);
                }
                currentSubMenuBtn = value;
                currentSubMenuBtn.SetBackgroundResource(Resource.Drawable.tabMenuButtonSelected);
                currentSubMenuBtn.SetTextColor(ContextCompat.GetColorStateList(Activity, Resource.Color.maintab_menu_btn_text_selector));
            }
        }
        private Button currentSubMenuBtn;

        /// <summary>
        /// The view fragment placed last in the view container; Refresh and OnSelectAllClick act on
        /// it.
        /// </summary>
        public Fragment CurrentFragment { get; private set; }
        public Views CurrentView
        {
            get => currentView;
            set
            {
                // Setting the view that is already showing does nothing, except for Reports, which
                // is rebuilt each time. For example, pressing the Gantt button while Gantt is
                // shown changes nothing, but setting Reports twice creates two ReportFragments.
                if (currentView != value || currentView == Views.Reports)
                {
                    currentView = value;

                    // Each view change clears the static undo and redo flags on
                    // TabletMainActivity.
                    TabletMainActivity.IsUndo = false;
                    TabletMainActivity.IsRedo = false;

                    // The network diagram opens at zoom 1.5 and every other view at zoom 1.
                    if (value == Views.NetworkDiagram)
                        AppActivity.zoomScale = 1.5f;
                    else
                        AppActivity.zoomScale = 1;

                    // Resets the shared selection fields on the app activity before the new view
                    // is built.
                    AppActivity.appActivity.SelectedTaskOrResource = -1;
                    AppActivity.appActivity.ColumnSelected = -2;

                    // When the fragment is not attached, only the value is stored; SetupFragment
                    // shows it later.
                    if (Activity != null)
                    {
                        ShowCurrentView();
                    }
                }
            }
        }
        private Views currentView;
        /// <summary>
        /// The setter updates the label only once titleLabel exists; before that, the value waits
        /// in the field until UpdateTitle runs. ShowCurrentView writes the field directly and calls
        /// UpdateTitle itself.
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                title = value;

                if (titleLabel != null)
                {
                    UpdateTitle();
                }
            }
        }
        private string title = "";

        private TextView titleLabel;

        /// <summary>
        /// Public handle to the inflated layout, set in OnCreateView.
        /// </summary>
        public ViewGroup rootView;

        #endregion

        public ViewsFragment() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates without attaching, because the framework adds the returned view to the
        /// container. It then looks up every button that the later lifecycle steps use.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ViewGroup view = (ViewGroup)inflater.Inflate(Resource.Layout.MainTab_Tablet, container, false);

            titleLabel = view.FindViewById<TextView>(Resource.Id.title);

            fileBtn = view.FindViewById<Button>(Resource.Id.fileMenuBtn);
            taskBtn = view.FindViewById<Button>(Resource.Id.taskMenuBtn);
            resourceBtn = view.FindViewById<Button>(Resource.Id.resourceMenuBtn);
            reportBtn = view.FindViewById<Button>(Resource.Id.reportMenuBtn);
            projectBtn = view.FindViewById<Button>(Resource.Id.projectMenuBtn);
            teamBtn = view.FindViewById<Button>(Resource.Id.teamMenuBtn);
            formatBtn = view.FindViewById<Button>(Resource.Id.formatMenuBtn);
            helpBtn = view.FindViewById<Button>(Resource.Id.helpMenuBtn);

            calendarBtn = view.FindViewById<LockableButton>(Resource.Id.calendarBtn);
            ganttChartBtn = view.FindViewById<LockableButton>(Resource.Id.ganttChartBtn);
            resourceSheetBtn = view.FindViewById<LockableButton>(Resource.Id.resourceSheetBtn);
            taskSheetBtn = view.FindViewById<LockableButton>(Resource.Id.taskSheetBtn);
            trackingGanttBtn = view.FindViewById<LockableButton>(Resource.Id.trackingGanttBtn);
            networkDiagramBtn = view.FindViewById<LockableButton>(Resource.Id.networkDiagramBtn);
            taskUsageBtn = view.FindViewById<LockableButton>(Resource.Id.taskUsageBtn);
            resourceUsageBtn = view.FindViewById<LockableButton>(Resource.Id.resourceUsageBtn);

            rootView = view;

            return view;
        }

        /// <summary>
        /// The order is required: labels and click handlers need the buttons from OnCreateView, and
        /// SelectSubMenu then restores the stored submenu (Task on first creation).
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetLanguage();

            SetupCallbacks();

            SelectSubMenu(CurrentSubmenu);
        }

        /// <summary>
        /// Only on tablets in universal mode, shows the sign-in top bar and sets it to white. The
        /// null-conditional calls skip this when no top view exists.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (AndroidHelper.Application.IsTablet && AppActivity.IsUniversal)
            {
                TabletMainActivity.SignInTopView?.Show();
                TabletMainActivity.SignInTopView?.SetColor(Color.White);
            }
        }

        /// <summary>
        /// Fills button captions from localization keys. The view keys are the same ones
        /// ShowCurrentView uses for the title, so a button and its view heading match.
        /// </summary>
        private void SetLanguage()
        {
            fileBtn.Text = AppActivity.Internationalize("kFile");
            taskBtn.Text = AppActivity.Internationalize("kFRMRep_Task");
            resourceBtn.Text = AppActivity.Internationalize("kResource");
            reportBtn.Text = AppActivity.Internationalize("kView_Reports");
            projectBtn.Text = AppActivity.Internationalize("kProject");
            teamBtn.Text = AppActivity.Internationalize("kTeam");
            formatBtn.Text = AppActivity.Internationalize("kFormat");
            helpBtn.Text = AppActivity.Internationalize("kHelp_HPVHelp");
            calendarBtn.Text = AppActivity.Internationalize("kView_Calendar");
            ganttChartBtn.Text = AppActivity.Internationalize("kView_Gantt_Chart");
            resourceSheetBtn.Text = AppActivity.Internationalize("kView_Resource_Sheet");
            taskSheetBtn.Text = AppActivity.Internationalize("kView_Task_Sheet");
            trackingGanttBtn.Text = AppActivity.Internationalize("kView_Tracking_Gantt");
            networkDiagramBtn.Text = AppActivity.Internationalize("kView_Network_Diagram");
            taskUsageBtn.Text = AppActivity.Internationalize("kView_Task_Usage");
            resourceUsageBtn.Text = AppActivity.Internationalize("kView_Resource_Usage");
        }

        /// <summary>
        /// Each handler is removed before it is added, so running this again on the same button
        /// instances leaves one subscription per button instead of firing a click twice.
        /// </summary>
        private void SetupCallbacks()
        {
            // Submenu selectors
            fileBtn.Click -= FileBtn_Click;
            fileBtn.Click += FileBtn_Click;

            taskBtn.Click -= TaskBtn_Click;
            taskBtn.Click += TaskBtn_Click;

            resourceBtn.Click -= ResourceBtn_Click;
            resourceBtn.Click += ResourceBtn_Click;

            reportBtn.Click -= ReportBtn_Click;
            reportBtn.Click += ReportBtn_Click;

            projectBtn.Click -= ProjectBtn_Click;
            projectBtn.Click += ProjectBtn_Click;

            teamBtn.Click -= TeamBtn_Click;
            teamBtn.Click += TeamBtn_Click;

            formatBtn.Click -= FormatBtn_Click;
            formatBtn.Click += FormatBtn_Click;

            helpBtn.Click -= HelpBtn_Click;
            helpBtn.Click += HelpBtn_Click;

            // View selectors
            calendarBtn.Click -= CalendarBtn_Click;
            calendarBtn.Click += CalendarBtn_Click;

            ganttChartBtn.Click -= GanttChartBtn_Click;
            ganttChartBtn.Click += GanttChartBtn_Click;

            resourceSheetBtn.Click -= ResourceSheetBtn_Click;
            resourceSheetBtn.Click += ResourceSheetBtn_Click;

            taskSheetBtn.Click -= TaskSheetBtn_Click;
            taskSheetBtn.Click += TaskSheetBtn_Click;

            trackingGanttBtn.Click -= TrackingGanttBtn_Click;
            trackingGanttBtn.Click += TrackingGanttBtn_Click;

            networkDiagramBtn.Click -= NetworkDiagramBtn_Click;
            networkDiagramBtn.Click += NetworkDiagramBtn_Click;

            taskUsageBtn.Click -= TaskUsageBtn_Click;
            taskUsageBtn.Click += TaskUsageBtn_Click;

            resourceUsageBtn.Click -= ResourceUsageBtn_Click;
            resourceUsageBtn.Click += ResourceUsageBtn_Click;
        }

        /// <summary>
        /// The view handlers only set CurrentView; the setter decides whether to reload and does
        /// the reset and fragment swap.
        /// </summary>
        private void ResourceUsageBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.ResourceUsage;
        }

        private void TaskUsageBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.TaskUsage;
        }

        private void NetworkDiagramBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.NetworkDiagram;
        }

        private void TrackingGanttBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.TrackingGantt;
        }

        private void TaskSheetBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.TaskSheet;
        }

        private void ResourceSheetBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.ResourceSheet;
        }

        private void GanttChartBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.GanttChart;
        }

        private void CalendarBtn_Click(object sender, EventArgs e)
        {
            CurrentView = Views.Calendar;
        }

        #region Submenu button click events

        private void TaskBtn_Click(object sender, EventArgs e)
        {
            SelectSubMenu(SubMenus.Task);
        }

        private void ResourceBtn_Click(object sender, EventArgs e)
        {
            SelectSubMenu(SubMenus.Resource);
        }

        private void ReportBtn_Click(object sender, EventArgs e)
        {
            SelectSubMenu(SubMenus.Report);
        }

        /// <summary>
        /// Opens the backstage on its Open tab and leaves CurrentSubmenu and the highlighted tab
        /// unchanged.
        /// </summary>
        private void FileBtn_Click(object sender, EventArgs e)
        {
            AppActivity.ShowBackstage(Phone.Content.Backstage.BackstageFragment.BackstageTabs.Open);
        }

        private void ProjectBtn_Click(object sender, EventArgs e)
        {
            SelectSubMenu(SubMenus.Project);
        }

        private void TeamBtn_Click(object sender, EventArgs e)
        {
            SelectSubMenu(SubMenus.Team);
        }

        private void FormatBtn_Click(object sender, EventArgs e)
        {
            SelectSubMenu(SubMenus.Format);
        }

        private void HelpBtn_Click(object sender, EventArgs e)
        {
            SelectSubMenu(SubMenus.Help);
        }

        /// <summary>
        /// Each call creates a fresh submenu fragment, even for the tab that is already selected,
        /// and replaces the submenus container. The transaction is not added to the back stack,
        /// unlike view changes, so Back does not step through submenus. A value with no case, such
        /// as File, commits an empty transaction and keeps the previous state.
        /// </summary>
        public void SelectSubMenu(SubMenus subMenu)
        {
            FragmentTransaction trans = FragmentManager.BeginTransaction();
            Fragment fragment = null;

            switch (subMenu)
            {
                case SubMenus.Task:
                    CurrentSubMenuBtn = taskBtn;
                    fragment = new TaskSubMenuFragment();
                    break;
                case SubMenus.Resource:
                    CurrentSubMenuBtn = resourceBtn;
                    fragment = new ResourceSubMenuFragment();
                    break;
                case SubMenus.Report:
                    CurrentSubMenuBtn = reportBtn;
                    fragment = new ReportSubMenuFragment();
                    break;
                case SubMenus.Project:
                    CurrentSubMenuBtn = projectBtn;
                    fragment = new ProjectSubMenuFragment();
                    break;
                case SubMenus.Team:
                    CurrentSubMenuBtn = teamBtn;
                    fragment = new TeamSubMenuFragment();
                    break;
                case SubMenus.Format:
                    CurrentSubMenuBtn = formatBtn;
                    fragment = new FormatSubMenuFragment();
                    break;
                case SubMenus.Help:
                    CurrentSubMenuBtn = helpBtn;
                    fragment = new HelpSubMenuFragment();
                    break;
            }

            if (fragment != null)
            {
                CurrentSubmenu = subMenu;
                CurrentSubmenuFragment = fragment;
                trans.Replace(Resource.Id.submenus, fragment);
            }

            trans.Commit();
        }

        /// <summary>
        /// Only submenu fragments that implement IRefreshable are refreshed; any other is ignored.
        /// </summary>
        public void RefreshButtonsEnabledState()
        {
            if (CurrentSubmenuFragment != null && CurrentSubmenuFragment is IRefreshable)
            {
                (CurrentSubmenuFragment as IRefreshable).Refresh();
            }
        }

        #endregion

        #region Views

        /// <summary>
        /// Writing the field instead of the property skips the setter. Undo flags, zoom and
        /// selection are left as they are, and the view is shown even when it did not change. For
        /// example, the first call turns None into GanttChart without touching the zoom.
        /// </summary>
        public override void SetupFragment()
        {
            if (CurrentView == Views.None)
                currentView = Views.GanttChart;

            ShowCurrentView();
            UpdateTitle();
        }

        /// <summary>
        /// Builds a new fragment for the current view, highlights its button, replaces the view
        /// container and pushes the change onto the back stack, so Back returns to the previous
        /// view.
        /// </summary>
        private void ShowCurrentView()
        {
            FragmentTransaction trans = FragmentManager.BeginTransaction();
            Fragment fragment = null;

            // The static report held by ReportFragment is cleared whenever a non-report view is
            // shown, so a later report starts without it.
            if (Fragments.Views.ReportFragment.Report != null && CurrentView != Views.Reports)
                Fragments.Views.ReportFragment.Report = null;

            switch (CurrentView)
            {
                case Views.GanttChart:
                    CurrentViewBtn = ganttChartBtn;
                    fragment = new Fragments.Views.GanttFragment();
                    title = AppActivity.Internationalize("kView_Gantt_Chart");
                    break;

                case Views.TrackingGantt:
                    CurrentViewBtn = trackingGanttBtn;
                    fragment = new Fragments.Views.TrackingGanttFragment();
                    title = AppActivity.Internationalize("kView_Tracking_Gantt");
                    break;

                case Views.Calendar:
                    CurrentViewBtn = calendarBtn;
                    fragment = new Fragments.Views.CalendarFragment();
                    title = AppActivity.Internationalize("kView_Calendar");
                    break;

                case Views.ResourceSheet:
                    CurrentViewBtn = resourceSheetBtn;
                    fragment = new Fragments.Views.ResourceSheetFragment();
                    title = AppActivity.Internationalize("kView_Resource_Sheet");
                    break;

                case Views.TaskSheet:
                    CurrentViewBtn = taskSheetBtn;
                    fragment = new Fragments.Views.TaskSheetFragment();
                    title = AppActivity.Internationalize("kView_Task_Sheet");
                    break;

                case Views.ResourceUsage:
                    CurrentViewBtn = resourceUsageBtn;
                    fragment = new Fragments.Views.ResourceUsageFragment();
                    title = AppActivity.Internationalize("kView_Resource_Usage");
                    break;

                case Views.NetworkDiagram:
                    CurrentViewBtn = networkDiagramBtn;
                    fragment = new Fragments.Views.NetworkDiagramFragment();
                    title = AppActivity.Internationalize("kView_Network_Diagram");
                    break;

                case Views.TaskUsage:
                    CurrentViewBtn = taskUsageBtn;
                    fragment = new Fragments.Views.TaskUsageFragment();
                    title = AppActivity.Internationalize("kView_Task_Usage");
                    break;

                case Views.Reports:
                    // Reports has no button: the previous highlight is painted white but the
                    // reference is kept, so the next view change repaints it white again before
                    // highlighting its own button.
                    currentViewBtn.SetBackgroundColor(Color.White);
                    fragment = new Fragments.Views.ReportFragment();
                    title = AppActivity.Internationalize("kView_Reports");
                    break;
            }

            // Only a matched view records CurrentFragment and the title; an unmatched value
            // commits an empty transaction.
            if (fragment != null)
            {
                CurrentFragment = fragment;
                trans.Replace(Resource.Id.view, fragment);
                trans.AddToBackStack(null);
                UpdateTitle();
            }

            trans.Commit();
        }

        /// <summary>
        /// For reports, only the shared manager refresh runs. For other views, the current fragment
        /// refreshes first and then the manager, so every non-report view fragment is expected to
        /// implement IRefreshable.
        /// </summary>
        public void Refresh()
        {
            if (CurrentView == Views.Reports)
            {
                RefreshableViewsManager.Instance.RefreshViews(null);
            }
            else
            {
                (CurrentFragment as IRefreshable).Refresh();
                RefreshableViewsManager.Instance.RefreshViews(null);
            }

        }

        /// <summary>
        /// Requires titleLabel from OnCreateView; the Title setter checks for it, but SetupFragment
        /// and ShowCurrentView call this directly.
        /// </summary>
        private void UpdateTitle()
        {
            titleLabel.Text = title;
        }

        /// <summary>
        /// Only the Gantt, resource sheet, task sheet and tracking Gantt fragments take select-all;
        /// any other current view ignores the call.
        /// </summary>
        public void OnSelectAllClick()
        {
            if (CurrentFragment is Fragments.Views.GanttFragment)
            {
                (CurrentFragment as Fragments.Views.GanttFragment).SelectAll();
            }
            else if (CurrentFragment is Fragments.Views.ResourceSheetFragment)
            {
                (CurrentFragment as Fragments.Views.ResourceSheetFragment).SelectAll();
            }
            else if (CurrentFragment is Fragments.Views.TaskSheetFragment)
            {
                (CurrentFragment as Fragments.Views.TaskSheetFragment).SelectAll();
            }
            else if (CurrentFragment is Fragments.Views.TrackingGanttFragment)
            {
                (CurrentFragment as Fragments.Views.TrackingGanttFragment).SelectAll();
            }
        }

        #endregion
    }
}
