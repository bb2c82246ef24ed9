/*
 * Builds the project submenu of the tablet ribbon. OnCreateView binds twelve LockableButton fields
 * from the ProjectFragment layout, and OnViewCreated then sets their enabled state, their
 * localized text and their click handlers, in that order. Most handlers either open a dialog or
 * build a PopupWindow anchored at the tapped button. The popover's buttons change
 * AppActivity.MPPFile.ActiveViewData (outline, sort criterion, filter, table, baseline or critical
 * path) and then refresh the screen. Filter and table popovers are generated in code as rows of
 * five buttons, highlight the active item, and pass the choice to SwitchToFilter or SwitchToTable,
 * which also renumber entries that have a negative ID.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using ProjectViewer_android.Classes.AndroidHelper;
using Android.Graphics;
using System.Collections.Generic;
using ProjectViewer_android.Classes.Subscriptions;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Dialogs.Filter;
using Android.Graphics.Drawables;
using Velvario.Web;
using ProjectViewer_android.Classes.Buttons;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime;
using ProjectViewer_android.Classes.Fragments.Tablet;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.License;
using Filter = ValdeTra.Mpp.Filter;

namespace ProjectViewer_android.Classes.Fragments.Tablet.SubMenus
{
    /// <summary>
    /// Ribbon submenu for project-level actions on the tablet layout. Button availability follows
    /// the current view, and most actions compare LicenseManager.LicenseMode with the tapped
    /// button's RequiredLicense before they run. The popupWindow field always holds the most
    /// recently opened popover, and the handlers inside it dismiss that one.
    /// </summary>
    internal class ProjectSubMenuFragment : Android.App.Fragment, ProjectViewer_android.Classes.Subscriptions.IRefreshable
    {
        #region Fields

        /// <summary>
        /// The ribbon button fields stay null until OnCreateView assigns them.
        /// SetButtonsEnabledState, SetLanguage and SetupCallbacks all dereference them, so none of
        /// these may run before the view has been inflated.
        /// </summary>
        private LockableButton ribbonProjectOutline;
        private LockableButton ribbonProjectSort;
        private LockableButton ribbonProjectFilter;
        private LockableButton ribbonProjectTable;
        private LockableButton ribbonProjectInformation;
        /// <summary>
        /// Zoom opens the current view's zoom control. Zoom in, zoom out and zoom are the three
        /// zoom buttons that SetButtonsEnabledState enables only in the two Gantt views.
        /// </summary>
        private LockableButton ribbonProjectZoom;
        /// <summary>
        /// Critical path is one of four buttons that the licence rule at the end of
        /// SetButtonsEnabledState can hide. The other three are change working time, move and
        /// baseline.
        /// </summary>
        private LockableButton ribbonProjectCriticalPath;
        private LockableButton ribbonProjectChangeWorkingTime;
        /// <summary>
        /// Baseline and move are never passed to SetSubmenuButtonEnabledState, so they keep the
        /// layout's enabled state in every view. Only the visibility rule can remove them.
        /// </summary>
        private LockableButton ribbonProjectBaseline;
        private LockableButton ribbonProjectMove;
        private LockableButton ribbonProjectZoomIn;
        private LockableButton ribbonProjectZoomOut;

        /// <summary>
        /// Shared by every popover this fragment opens. Opening a new popover replaces the
        /// reference, so handlers dismiss whichever popover was opened last.
        /// </summary>
        private PopupWindow popupWindow;

        #endregion

        #region Methods

        /// <summary>
        /// Adds nothing to the base call. All setup of views and handlers happens in OnCreateView
        /// and OnViewCreated.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the submenu layout and stores a reference to each ribbon button. attachToRoot
        /// is false because the framework itself adds the returned view to container. Attaching it
        /// here as well would add it twice.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.ProjectFragment, container, false);

            // Some IDs differ from the field names, for example ribbonOutline and ribbonSort. Each
            // ID must exist in ProjectFragment. FindViewById returns null for a missing ID, and
            // the first use of the field in OnViewCreated would then throw NullReferenceException.
            ribbonProjectOutline = view.FindViewById<LockableButton>(Resource.Id.ribbonOutline);
            ribbonProjectSort = view.FindViewById<LockableButton>(Resource.Id.ribbonSort);
            ribbonProjectFilter = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectFilter);
            ribbonProjectTable = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectTable);
            ribbonProjectInformation = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectInformation);
            ribbonProjectZoomIn = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectZoomIn);
            ribbonProjectZoomOut = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectZoomOut);
            ribbonProjectZoom = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectZoom);
            ribbonProjectCriticalPath = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectCriticalPath);
            ribbonProjectChangeWorkingTime = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectChangeWorkingTime);
            ribbonProjectBaseline = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectBaseline);
            ribbonProjectMove = view.FindViewById<LockableButton>(Resource.Id.ribbonProjectMove);

            // The framework passes this view to OnViewCreated, where the buttons bound above are
            // configured.
            return view;
        }

        /// <summary>
        /// All three steps run after OnCreateView has assigned every button field, because each of
        /// them dereferences those fields.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The enabled state is set first so the buttons match the current view before labels
            // and handlers are added. None of the three calls uses another one's result, so their
            // order matters only for the field assignments done earlier.
            SetButtonsEnabledState();
            SetLanguage();
            // Handlers are attached last. A tap that arrives before this line runs has no effect,
            // because no Click handler exists yet.
            SetupCallbacks();
        }

        /// <summary>
        /// Enables or disables each ribbon button to suit the active view. Zoom in, zoom out, zoom
        /// and critical path are enabled only in the Gantt chart and tracking Gantt views. Project
        /// information and change working time are enabled in every view.
        /// </summary>
        private void SetButtonsEnabledState()
        {
            // CurrentView is read through the static AppActivity.TabletActivity, not through this
            // fragment's Activity. Each case sets the same ten buttons, so a new ribbon button
            // needs a line in every case, including default, or it keeps its previous state when
            // the view changes.
            switch (AppActivity.TabletActivity.ViewsScreen.CurrentView)
            {
                // Calendar: sort and filter stay usable, outline and table are off, and the zoom
                // group and critical path are off.
                case ViewsFragment.Views.Calendar:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, false);
                    break;
                // Resource sheet: the same as calendar except that the table popover is allowed.
                case ViewsFragment.Views.ResourceSheet:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, false);
                    break;
                // Task sheet: outline, sort, filter and table are all on. This set is identical to
                // the default case.
                case ViewsFragment.Views.TaskSheet:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, false);
                    break;
                // Network diagram: outline and filter are the only view-shaping buttons left on.
                // Sort and table are disabled.
                case ViewsFragment.Views.NetworkDiagram:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, false);
                    break;
                // Reports: every view-shaping button is off. Only project information and change
                // working time remain enabled.
                case ViewsFragment.Views.Reports:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, false);
                    break;
                // Gantt chart: all ten buttons handled by this switch are enabled, including the
                // zoom group and critical path.
                case ViewsFragment.Views.GanttChart:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, true);
                    break;
                // Tracking Gantt uses exactly the same set as the Gantt chart.
                case ViewsFragment.Views.TrackingGantt:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, true);
                    break;
                // Views not listed above get the sheet-style set: everything is enabled except the
                // zoom buttons and critical path.
                default:
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectOutline, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectSort, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectFilter, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectTable, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectInformation, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectChangeWorkingTime, true);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomIn, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoomOut, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectZoom, false);
                    TabletMainActivity.SetSubmenuButtonEnabledState(ribbonProjectCriticalPath, false);
                    break;
            }

            // && binds tighter than ||, so this reads (IsUniversal && IsProjectViewer) ||
            // IsAdvancedViewer. Buttons hidden here stay hidden, because no shown code sets them
            // visible again.
            if (AppActivity.IsUniversal && AppActivity.IsProjectViewer || ProjectViewer_android.Classes.License.LicenseManager.IsAdvancedViewer)
            {
                // Gone removes each button from layout, so the remaining ribbon buttons close up
                // the space. Invisible would leave a gap of the same size.
                ribbonProjectCriticalPath.Visibility = ViewStates.Gone;
                ribbonProjectChangeWorkingTime.Visibility = ViewStates.Gone;
                ribbonProjectMove.Visibility = ViewStates.Gone;
                ribbonProjectBaseline.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Called through IRefreshable so that the enabled states follow a change of view or
        /// subscription without rebuilding the fragment.
        /// </summary>
        public void Refresh()
        {
            // Only the enabled states are recomputed. Labels and handlers set in OnViewCreated
            // stay as they are, and buttons hidden by the licence rule are not shown again.
            SetButtonsEnabledState();
        }

        /// <summary>
        /// Gets/sets all of the text on this fragment into the users set language
        /// </summary>
        void SetLanguage()
        {
            // Each key is resolved when this method runs. Refresh does not call SetLanguage, so
            // the labels change only when the view is created again and OnViewCreated runs.
            ribbonProjectOutline.Text = AppActivity.Internationalize("kProject_Outline");
            ribbonProjectSort.Text = AppActivity.Internationalize("kFRMSort_Sort");

            ribbonProjectFilter.Text = AppActivity.Internationalize("kFRMFilter");
            ribbonProjectTable.Text = AppActivity.Internationalize("kProject_Table");
            ribbonProjectInformation.Text = AppActivity.Internationalize("kProject_Information");
            ribbonProjectZoomIn.Text = AppActivity.Internationalize("kToolbar_ZoomIn");
            ribbonProjectZoomOut.Text = AppActivity.Internationalize("kToolbar_ZoomOut");
            ribbonProjectZoom.Text = AppActivity.Internationalize("kProject_Zoom");
            ribbonProjectCriticalPath.Text = AppActivity.Internationalize("kCriticalPath");
            ribbonProjectChangeWorkingTime.Text = AppActivity.Internationalize("kProject_ChangeWorkingTime");
            // The baseline ribbon button shows the set-baseline label. The set button inside the
            // baseline popover uses the same key.
            ribbonProjectBaseline.Text = AppActivity.Internationalize("kProject_BaselineSet");
            ribbonProjectMove.Text = AppActivity.Internationalize("kProject_MoveProject");
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this again never attaches a
        /// second copy and a tap never runs an action twice.
        /// </summary>
        private void SetupCallbacks()
        {
            // In C#, removing a delegate that is not attached does nothing. The first call is
            // therefore harmless, and later calls swap the old handler for the same method.
            ribbonProjectOutline.Click -= RibbonProjectOutline_Click;
            ribbonProjectOutline.Click += RibbonProjectOutline_Click;
            ribbonProjectSort.Click -= RibbonProjectSort_Click;
            ribbonProjectSort.Click += RibbonProjectSort_Click;
            ribbonProjectFilter.Click -= RibbonProjectFilter_Click;
            ribbonProjectFilter.Click += RibbonProjectFilter_Click;
            ribbonProjectTable.Click -= RibbonProjectTable_Click;
            ribbonProjectTable.Click += RibbonProjectTable_Click;
            ribbonProjectInformation.Click -= RibbonProjectInformation_Click;
            ribbonProjectInformation.Click += RibbonProjectInformation_Click;
            ribbonProjectChangeWorkingTime.Click -= RibbonProjectChangeWorkingTime_Click;
            ribbonProjectChangeWorkingTime.Click += RibbonProjectChangeWorkingTime_Click;
            ribbonProjectZoom.Click -= RibbonProjectZoom_Click;
            ribbonProjectZoom.Click += RibbonProjectZoom_Click;
            ribbonProjectZoomIn.Click -= RibbonProjectZoomIn_Click;
            ribbonProjectZoomIn.Click += RibbonProjectZoomIn_Click;
            ribbonProjectZoomOut.Click -= RibbonProjectZoomOut_Click;
            ribbonProjectZoomOut.Click += RibbonProjectZoomOut_Click;
            ribbonProjectBaseline.Click -= RibbonProjectBaseline_Click;
            ribbonProjectBaseline.Click += RibbonProjectBaseline_Click;
            ribbonProjectMove.Click -= RibbonProjectMove_Click;
            ribbonProjectMove.Click += RibbonProjectMove_Click;
            ribbonProjectCriticalPath.Click -= RibbonProjectCriticalPath_Click;
            ribbonProjectCriticalPath.Click += RibbonProjectCriticalPath_Click;
        }

        /// <summary>
        /// Builds the outline popover from its layout. Each of its buttons works one of two ways.
        /// If the current view fragment is an IPclView, the button drives that view's screen
        /// control. Otherwise it changes outline state in the MPP file and refreshes only when the
        /// Utils call reports a change.
        /// </summary>
        private void RibbonProjectOutline_Click(object sender, EventArgs e)
        {
            // A tap does nothing while ViewsScreen is not visible. The cast assumes the host
            // activity is a TabletMainActivity and throws InvalidCastException under any other
            // host.
            if (((TabletMainActivity)Activity).ViewsScreen.IsVisible)
            {
                // The popover is inflated fresh on every tap. Its inner handlers are lambdas
                // attached only to this new view, so they do not pile up across taps.
                View popoverView = ((LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.ProjectOutlinePopover, null);
                // The last argument makes the window focusable, so a tap outside dismisses it
                // together with OutsideTouchable.
                popupWindow = new PopupWindow(popoverView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);
                popupWindow.Focusable = true;
                popupWindow.OutsideTouchable = true;
                // A background drawable is set so that outside touches are delivered and the
                // window can be dismissed. It is transparent so the layout's own frame is what
                // shows.
                popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                // All six IDs must exist in ProjectOutlinePopover. Each handler below casts its
                // sender back to LockableButton to read RequiredLicense, so these views must
                // really be LockableButtons.
                var btnShowAll = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskShowAll);
                var btnShowSubtasks = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskShowSubtasks);
                var btnHideSubtasks = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskHideSubtasks);
                var btnLevel1 = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskLevel1);
                var btnLevel2 = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskLevel2);
                var btnLevel3 = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskLevel3);

                btnShowAll.Text = AppActivity.Internationalize("kProject_Outline_ShowSubtasks");
                btnShowSubtasks.Text = AppActivity.Internationalize("kProject_Outline_HideSubtasks");
                btnHideSubtasks.Text = AppActivity.Internationalize("kProject_ShowAll");
                // Each level label is the localized outline-level text followed by a literal space
                // and digit. The level-2 button, for example, reads that text followed by " 2".
                btnLevel1.Text = AppActivity.Internationalize("kInsertColumn_OutlineLevel") + " 1";
                btnLevel2.Text = AppActivity.Internationalize("kInsertColumn_OutlineLevel") + " 2";
                btnLevel3.Text = AppActivity.Internationalize("kInsertColumn_OutlineLevel") + " 3";

                // On a PCL view this button expands the current selection. On other views it shows
                // subtasks or resources in the file, depending on the active view's item type.
                btnShowAll.Click += (object s, EventArgs ev) =>
                {
                    // The sender is the tapped LockableButton. When the current tier is below the
                    // button's requirement, the subscription banner opens and the popover stays
                    // open.
                    if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                    {
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    // The current view fragment is read when the tap happens, not when the popover
                    // was built. The action therefore applies to whatever view is current at that
                    // moment.
                    Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
                    // A ResourceUsageFragment that is not an IPclView enters this branch, but the
                    // 'as' cast then yields null and no action is taken. It does not fall through
                    // to the MPP-file path.
                    if (contentView is Classes.Views.IPclView || contentView is ResourceUsageFragment)
                    {
                        Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                        // Controller and the screen control may each be null. In either case the
                        // tap does nothing apart from closing the popover.
                        if (PCLView != null)
                            if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ExpandSelected();
                    }
                    else
                    {
                        bool isRefreshScreen = false;
                        // Task views and resource views keep separate outline state, so the
                        // matching Utils call is chosen by the item type of the active view.
                        if (AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                            isRefreshScreen = global::Velvario.Web.Utils.OutlineShowSubtasks(AppActivity.MPPFile);
                        else
                            isRefreshScreen = global::Velvario.Web.Utils.OutlineShowResources(AppActivity.MPPFile);
                        // When the Utils call returns false, nothing is redrawn. RefreshScreen is
                        // passed false here, while the sort handlers pass true.
                        if (isRefreshScreen) AppActivity.TabletActivity.RefreshScreen(false);
                    }

                    // The popover closes after either path. It does not close after the licence
                    // banner, because that branch returns early.
                    popupWindow.Dismiss();
                };

                // On a PCL view this button collapses the selection. Otherwise it hides subtasks
                // or resources in the file. Unlike the previous handler, only IPclView is tested,
                // so a ResourceUsageFragment that is not an IPclView takes the MPP-file path.
                btnShowSubtasks.Click += (object s, EventArgs ev) =>
                {
                    if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                    {
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
                    if (contentView is Classes.Views.IPclView)
                    {
                        Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                        if (PCLView != null)
                            if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.CollapseSelected();
                    }
                    else
                    {
                        bool isRefreshScreen = false;
                        if (AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                            isRefreshScreen = global::Velvario.Web.Utils.OutlineHideSubtasks(AppActivity.MPPFile);
                        else
                            isRefreshScreen = global::Velvario.Web.Utils.OutlineHideResources(AppActivity.MPPFile);
                        if (isRefreshScreen) AppActivity.TabletActivity.RefreshScreen(false);
                    }

                    popupWindow.Dismiss();
                };

                // On a PCL view this button expands everything. Otherwise it shows all subtasks or
                // all resources in the file, chosen by the active view's item type.
                btnHideSubtasks.Click += (object s, EventArgs ev) =>
                {
                    if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                    {
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
                    // The pattern match already guarantees that PCLView is non-null inside this
                    // block.
                    if (contentView is Classes.Views.IPclView PCLView)
                    {
                        if (PCLView != null)
                            if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ExpandAll();
                    }
                    else
                    {
                        // Declared without a value because both branches of the following if
                        // assign it before it is read, which is what C# definite assignment
                        // requires.
                        bool isRefreshScreen;
                        if (AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                            isRefreshScreen = global::Velvario.Web.Utils.OutlineShowAllSubtasks(AppActivity.MPPFile);
                        else
                            isRefreshScreen = global::Velvario.Web.Utils.OutlineShowAllResources(AppActivity.MPPFile);
                        if (isRefreshScreen) AppActivity.TabletActivity.RefreshScreen(false);
                    }

                    popupWindow.Dismiss();
                };

                // The three level buttons differ only in the number passed to ShowLevel or
                // ShowOutlineLevel. On the file path they do not branch on task or resource type,
                // unlike the three buttons above.
                btnLevel1.Click += (object s, EventArgs ev) =>
                {
                    if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                    {
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
                    // Only the number passed to ShowLevel selects the outline depth, here 1. The
                    // screen control call is skipped when any link in the chain is null.
                    if (contentView is Classes.Views.IPclView)
                    {
                        Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                        if (PCLView != null)
                            if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ShowLevel(1);
                    }
                    else
                        if (global::Velvario.Web.Utils.ShowOutlineLevel(AppActivity.MPPFile, 1)) AppActivity.TabletActivity.RefreshScreen(false);

                    popupWindow.Dismiss();
                };

                // Level 2 follows the same licence check, dispatch and dismiss steps as level 1,
                // and passes 2.
                btnLevel2.Click += (object s, EventArgs ev) =>
                {
                    if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                    {
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
                    if (contentView is Classes.Views.IPclView)
                    {
                        Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                        if (PCLView != null)
                            if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ShowLevel(2);
                    }
                    else
                    if (global::Velvario.Web.Utils.ShowOutlineLevel(AppActivity.MPPFile, 2)) AppActivity.TabletActivity.RefreshScreen(false);

                    popupWindow.Dismiss();
                };

                // Level 3 is the same again and passes 3. No level above 3 is offered in this
                // popover.
                btnLevel3.Click += (object s, EventArgs ev) =>
                {
                    if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                    {
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
                    if (contentView is Classes.Views.IPclView)
                    {
                        Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                        if (PCLView != null)
                            if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ShowLevel(3);
                    }
                    else
                        if (global::Velvario.Web.Utils.ShowOutlineLevel(AppActivity.MPPFile, 3)) AppActivity.TabletActivity.RefreshScreen(false);

                    popupWindow.Dismiss();
                };

                // The level buttons are enabled by comparing the active view's name with localized
                // view names. A view whose name matches neither group keeps whatever state the
                // layout gives the buttons.
                if (AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Gantt_Chart") ||
                    AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Task_Sheet") ||
                    AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Task_Usage") ||
                    AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Tracking_Gantt")||
                    AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Network_Diagram"))
                {
                    // ChangeAlphaByEnableState is called after each Enabled change so that the
                    // button's transparency reflects its new state. Setting Enabled alone would
                    // change only the touch behaviour.
                    btnLevel1.Enabled = true;
                    TabletMainActivity.ChangeAlphaByEnableState(btnLevel1);
                    btnLevel2.Enabled = true;
                    TabletMainActivity.ChangeAlphaByEnableState(btnLevel2);
                    btnLevel3.Enabled = true;
                    TabletMainActivity.ChangeAlphaByEnableState(btnLevel3);
                }
                else if (AppActivity.MPPFile.ActiveViewData.Name == AppActivity.Internationalize("kView_Resource_Usage"))
                {
                    // In the resource usage view the three level buttons are disabled and dimmed.
                    // Show, hide and show all remain usable there.
                    btnLevel1.Enabled = false;
                    TabletMainActivity.ChangeAlphaByEnableState(btnLevel1);
                    btnLevel2.Enabled = false;
                    TabletMainActivity.ChangeAlphaByEnableState(btnLevel2);
                    btnLevel3.Enabled = false;
                    TabletMainActivity.ChangeAlphaByEnableState(btnLevel3);
                }

                // The anchor rectangle is in global screen coordinates. ShowPopover turns it into
                // the absolute position that ShowAtLocation uses with NoGravity.
                Rect r = new Rect();
                (sender as View).GetGlobalVisibleRect(r);

                // posX and posY are out parameters that ShowPopover fills from the popover content
                // and the anchor rectangle r.
                int posX;
                int posY;

                TabletMainActivity.ShowPopover(popoverView, r, out posX, out posY);
                // The parent view supplies only the window token. With NoGravity, posX and posY
                // alone decide where the popover appears over the screen.
                popupWindow.ShowAtLocation(((TabletMainActivity)Activity).ViewsScreen.rootView, GravityFlags.NoGravity, posX, posY);
            }
        }

        /// <summary>
        /// Sort popover. Task views and resource views inflate different layouts with different
        /// quick-sort buttons. Each quick button works as a three-state toggle on Sort_Criteria_1.
        /// </summary>
        private void RibbonProjectSort_Click(object sender, EventArgs e)
        {
            // The same visibility guard as the outline popover: a hidden ViewsScreen makes the tap
            // a no-op.
            if (((TabletMainActivity)Activity).ViewsScreen.IsVisible)
            {
                LayoutInflater layoutInflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
                View popoverView;
                // Any ItemsType other than Task, not only Resource, gets the resource layout and
                // the resource quick buttons.
                if (AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                {
                    popoverView = layoutInflater.Inflate(Resource.Layout.ProjectSortTasksPopover, null);
                }
                else
                {
                    popoverView = layoutInflater.Inflate(Resource.Layout.ProjectSortResourcesPopover, null);
                }

                // The window is created before any button is wired, so the popupWindow field
                // already refers to this popover by the time a handler can run and call Dismiss.
                popupWindow = new PopupWindow(popoverView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);
                popupWindow.Focusable = true;
                popupWindow.OutsideTouchable = true;
                popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                // This check must match the layout choice above, because the button IDs exist only
                // in the layout that was inflated.
                if (AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                {
                    // These IDs exist only in the task layout. FindViewById would return null here
                    // if the layout lacked one, and the Text assignment below would then throw.
                    var btnByName = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskByName);
                    var btnByStart = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskByStart);
                    var btnByFinish = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskByFinish);
                    var btnByCost = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskByCost);
                    var btnByID = popoverView.FindViewById<LockableButton>(Resource.Id.buttonTaskByID);
                    var btnMore = popoverView.FindViewById<LockableButton>(Resource.Id.buttonSortTasksMore);

                    btnByName.Text = AppActivity.Internationalize("kFRMSort_ByName");
                    btnByStart.Text = AppActivity.Internationalize("kFRMSort_ByStart");
                    btnByFinish.Text = AppActivity.Internationalize("kFRMSort_ByFinish");
                    btnByCost.Text = AppActivity.Internationalize("kFRMSort_ByCost");
                    btnByID.Text = AppActivity.Internationalize("kFRMSort_ByID");
                    btnMore.Text = AppActivity.Internationalize("kFRMSort_SortBy");


                    // The quick-sort handlers change only Sort_Criteria_1 and its direction flag.
                    // Any other sort criteria stored on the view keep their values.
                    btnByName.Click += (object s, EventArgs ev) =>
                    {
                        if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                        {
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Toggle cycle for the name criterion (14). The first tap sets 14
                        // ascending. The second tap keeps 14 and makes it descending. The third
                        // tap, when 14 is already descending, resets to criterion 23 ascending.
                        // For example, starting from 35 ascending: 14↑, then 14↓, then 23↑.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 14 && !ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 23;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != 14)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 14;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
                        }

                        // The popover closes before the redraw. Highlighting is recomputed from
                        // the new criterion the next time the sort ribbon button builds a fresh
                        // popover.
                        popupWindow.Dismiss();
                        // RefreshScreen is passed true here, while the outline handlers pass
                        // false. Each sort change always redraws, with no return value to check.
                        AppActivity.TabletActivity.RefreshScreen(true);
                    };

                    btnByStart.Click += (object s, EventArgs ev) =>
                    {
                        if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                        {
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Same three-step cycle for criterion 35: 35↑, then 35↓, then back to 23↑.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 35 && !ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 23;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != 35)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 35;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
                        }

                        popupWindow.Dismiss();
                        AppActivity.TabletActivity.RefreshScreen(true);
                    };

                    btnByFinish.Click += (object s, EventArgs ev) =>
                    {
                        if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                        {
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Same three-step cycle for criterion 36, ending at 23↑.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 36 && !ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 23;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != 36)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 36;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
                        }

                        popupWindow.Dismiss();
                        AppActivity.TabletActivity.RefreshScreen(true);
                    };

                    btnByCost.Click += (object s, EventArgs ev) =>
                    {
                        if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                        {
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Same three-step cycle for criterion 5, ending at 23↑.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 5 && !ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 23;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != 5)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 5;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
                        }

                        popupWindow.Dismiss();
                        AppActivity.TabletActivity.RefreshScreen(true);
                    };

                    btnByID.Click += (object s, EventArgs ev) =>
                    {
                        if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                        {
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Criterion 23 is also the reset target, so here the cycle has only two
                        // states: ascending and descending. A third tap lands back on 23↑.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 23 && !ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                        {
                            // This branch and the next one both set 23 ascending, so from any
                            // state except 23 ascending the result is 23 ascending.
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 23;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != 23)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 23;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
                        }

                        popupWindow.Dismiss();
                        AppActivity.TabletActivity.RefreshScreen(true);
                    };

                    // "Sort by" opens the full sort dialog. It has no license check here and
                    // dismisses the popover first.
                    btnMore.Click += (object s, EventArgs ev) =>
                    {
                        // The task dialog is given the whole MPPFile and this fragment's Activity.
                        // Its tag distinguishes it from the resource version opened in the other
                        // branch.
                        popupWindow.Dismiss();
                        new SortByDialog(ProjectViewer_android.AppActivity.MPPFile, Activity).Show(FragmentManager, "Task Sort By Dialog");
                    };

                    btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);

                    // isMore becomes true when one quick button matches the current criterion. In
                    // that case the "Sort by" button is left unhighlighted. If no quick button
                    // matches, the criterion was set elsewhere, so "Sort by" is highlighted
                    // instead.
                    bool isMore = false;

                    // The five checks are independent ifs rather than else-ifs. Sort_Criteria_1
                    // holds only one value, so at most one quick button is highlighted. If it is
                    // 23, only the ID button lights.
                    if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 14)
                    {
                        isMore = true;
                        // ParseColor takes the #RRGGBB literal and yields an opaque colour. The
                        // same literal marks the active item in every popover this fragment
                        // builds.
                        btnByName.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        // The drawable chosen is the opposite of the stored direction: an
                        // ascending sort shows the "descending" icon, and a descending sort shows
                        // the "ascending" icon. Buttons that are not active show the neutral
                        // sortascending icon.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnByName.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnByName.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        // Inactive buttons are set to a transparent background and the neutral
                        // icon explicitly, so each button's look comes only from these checks.
                        btnByName.SetBackgroundColor(Color.Transparent);
                        btnByName.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }

                    if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 35)
                    {
                        isMore = true;
                        btnByStart.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnByStart.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnByStart.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnByStart.SetBackgroundColor(Color.Transparent);
                        btnByStart.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }

                    if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 36)
                    {
                        isMore = true;
                        btnByFinish.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnByFinish.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnByFinish.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnByFinish.SetBackgroundColor(Color.Transparent);
                        btnByFinish.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }

                    if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 5)
                    {
                        isMore = true;
                        btnByCost.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnByCost.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnByCost.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnByCost.SetBackgroundColor(Color.Transparent);
                        btnByCost.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }

                    if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 23)
                    {
                        isMore = true;
                        btnByID.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnByID.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnByID.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnByID.SetBackgroundColor(Color.Transparent);
                        btnByID.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }

                    if (!isMore)
                    {
                        btnMore.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        // The "Sort by" button shows the direction of whatever criterion is
                        // active, using the same reversed icon mapping as the quick buttons. A
                        // descending sort, for example, shows the ascending drawable.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnMore.SetBackgroundColor(Color.Transparent);
                        btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }
                }
                else
                {
                    // The resource layout offers only name, cost and "Sort by". These IDs exist
                    // only in ProjectSortResourcesPopover.
                    var btnByName = popoverView.FindViewById<LockableButton>(Resource.Id.buttonResourceByName);
                    var btnByCost = popoverView.FindViewById<LockableButton>(Resource.Id.buttonResourceByCost);
                    var btnMore = popoverView.FindViewById<LockableButton>(Resource.Id.buttonSortResourcesMore);

                    btnByName.Text = AppActivity.Internationalize("kFRMSort_ByName");
                    btnByCost.Text = AppActivity.Internationalize("kFRMSort_ByCost");
                    btnMore.Text = AppActivity.Internationalize("kFRMSort_SortBy");

                    btnByName.Click += (object s, EventArgs ev) =>
                    {
                        if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                        {
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Resource version of the toggle cycle for criterion 1. The reset target
                        // is 0 rather than 23: 1↑, then 1↓, then 0↑.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 1 && !ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 0;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != 1)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 1;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
                        }

                        // As in the task branch, the popover closes first and the redraw is always
                        // requested.
                        popupWindow.Dismiss();
                        AppActivity.TabletActivity.RefreshScreen(true);
                    };

                    btnByCost.Click += (object s, EventArgs ev) =>
                    {
                        if (LicenseManager.LicenseMode < ((LockableButton)s).RequiredLicense)
                        {
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Same cycle for criterion 12, with 0↑ as the reset.
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 12 && !ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 0;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != 12)
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = 12;
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
                        }
                        else
                        {
                            ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
                        }

                        popupWindow.Dismiss();
                        AppActivity.TabletActivity.RefreshScreen(true);
                    };

                    // The resource "Sort by" dialog has no licence check and receives the same
                    // arguments as the task one, with a different tag.
                    btnMore.Click += (object s, EventArgs ev) =>
                    {
                        popupWindow.Dismiss();
                        new SortByDialog(ProjectViewer_android.AppActivity.MPPFile, Activity).Show(FragmentManager, "Resource Sort By Dialog");
                    };

                    btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);


                    // The highlighting rules match the task branch. "Sort by" is highlighted only
                    // when neither 1 nor 12 is the active criterion, which includes the reset
                    // value 0.
                    bool isMore = false;

                    // The same highlighting pattern as the task branch, applied to criteria 1 and
                    // 12. With Sort_Criteria_1 at 12 descending, for example, cost is highlighted
                    // with the ascending drawable.
                    if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 1)
                    {
                        isMore = true;
                        btnByName.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnByName.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnByName.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnByName.SetBackgroundColor(Color.Transparent);
                        btnByName.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }

                    if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == 12)
                    {
                        isMore = true;
                        btnByCost.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnByCost.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnByCost.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnByCost.SetBackgroundColor(Color.Transparent);
                        btnByCost.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }

                    if (!isMore)
                    {
                        btnMore.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                        if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                            btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.descending);
                        else
                            btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending);
                    }
                    else
                    {
                        btnMore.SetBackgroundColor(Color.Transparent);
                        btnMore.Icon = ContextCompat.GetDrawable(Activity, Resource.Drawable.sortascending);
                    }
                }

                Rect r = new Rect();
                (sender as View).GetGlobalVisibleRect(r);

                int posX;
                int posY;

                TabletMainActivity.ShowPopover(popoverView, r, out posX, out posY);
                popupWindow.ShowAtLocation(((TabletMainActivity)Activity).ViewsScreen.rootView, GravityFlags.NoGravity, posX, posY);
            }
        }

        /// <summary>
        /// The filter popover is built in code as a vertical stack of rows. InitFilter always adds
        /// at least one row, the one holding "More filters", so ChildCount &gt; 0 holds when the
        /// width is computed.
        /// </summary>
        private void RibbonProjectFilter_Click(object sender, EventArgs e)
        {
            // The same visibility guard as the other popover buttons.
            if (((TabletMainActivity)Activity).ViewsScreen.IsVisible)
            {
                // This popover has no layout file. The LinearLayout carries its own DialogFrame
                // background, so the window background can stay transparent while the popover
                // still shows a frame.
                LinearLayout popoverView = new LinearLayout(Activity);
                popoverView.Orientation = Orientation.Vertical;
                popoverView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                popoverView.Background = ContextCompat.GetDrawable(Activity, Android.Resource.Drawable.DialogFrame);
                // The padding of 10 dp on each side is where the extra 20 dp in the width
                // calculation below comes from.
                popoverView.SetPadding(Convertor.DpToPx(10), Convertor.DpToPx(10), Convertor.DpToPx(10), Convertor.DpToPx(10));
                // InitFilter clears the layout and refills it, so it must run before the width is
                // read from the first row.
                InitFilter(popoverView);

                // The width is the first row's button count × 95 dp, plus 20 dp for the 10 dp
                // padding on each side. A full first row of 5 gives 5 × 95 + 20 = 495 dp. A lone
                // "More filters" row gives 95 + 20 = 115 dp. The first row is always the widest,
                // because only the last row can be partly filled.
                int width = popoverView.ChildCount > 0 ? Convertor.DpToPx(95) * ((LinearLayout)popoverView.GetChildAt(0)).ChildCount + Convertor.DpToPx(20) : ViewGroup.LayoutParams.WrapContent;
                // Only the width is fixed. The height stays WrapContent, so the number of rows
                // decides how tall the popover is.
                popupWindow = new PopupWindow(popoverView, width, ViewGroup.LayoutParams.WrapContent, true);
                popupWindow.Focusable = true;
                popupWindow.OutsideTouchable = true;
                popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                // Highlighting runs after the buttons have been built, because it walks the
                // popover's rows.
                SetSelectedFilter(popoverView);

                Rect r = new Rect();
                (sender as View).GetGlobalVisibleRect(r);

                int posX;
                int posY;

                TabletMainActivity.ShowPopover(popoverView, r, out posX, out posY);
                popupWindow.ShowAtLocation(((TabletMainActivity)Activity).ViewsScreen.rootView, GravityFlags.NoGravity, posX, posY);
            }
        }

        /// <summary>
        /// Table popover. It is built and sized in the same way as the filter popover, with "More
        /// tables" always appended.
        /// </summary>
        private void RibbonProjectTable_Click(object sender, EventArgs e)
        {
            if (((TabletMainActivity)Activity).ViewsScreen.IsVisible)
            {
                LinearLayout popoverView = new LinearLayout(Activity);
                popoverView.Orientation = Orientation.Vertical;
                popoverView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                popoverView.Background = ContextCompat.GetDrawable(Activity, Android.Resource.Drawable.DialogFrame);
                popoverView.SetPadding(Convertor.DpToPx(10), Convertor.DpToPx(10), Convertor.DpToPx(10), Convertor.DpToPx(10));
                InitTable(popoverView);

                // Same width rule as for filters: 95 dp per button in the first row, plus 20 dp of
                // padding.
                int width = popoverView.ChildCount > 0 ? Convertor.DpToPx(95) * ((LinearLayout)popoverView.GetChildAt(0)).ChildCount + Convertor.DpToPx(20) : ViewGroup.LayoutParams.WrapContent;
                popupWindow = new PopupWindow(popoverView, width, ViewGroup.LayoutParams.WrapContent, true);
                popupWindow.Focusable = true;
                popupWindow.OutsideTouchable = true;
                popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                // Highlighting runs after InitTable because it walks the rows that InitTable
                // created.
                SetSelectedTable(popoverView);

                Rect r = new Rect();
                (sender as View).GetGlobalVisibleRect(r);

                int posX;
                int posY;

                TabletMainActivity.ShowPopover(popoverView, r, out posX, out posY);
                popupWindow.ShowAtLocation(((TabletMainActivity)Activity).ViewsScreen.rootView, GravityFlags.NoGravity, posX, posY);
            }
        }

        /// <summary>
        /// No licence check and no visibility guard. The dialog receives the MPPFile and this
        /// fragment's Activity.
        /// </summary>
        private void RibbonProjectInformation_Click(object sender, EventArgs e)
        {
            new ProjectInfoDialog(ProjectViewer_android.AppActivity.MPPFile, Activity).Show(FragmentManager, "ProjectInfo Dialog");
        }

        private void RibbonProjectChangeWorkingTime_Click(object sender, EventArgs e)
        {
            // This is the only dialog here that is constructed without arguments. It also opens
            // without a licence check.
            new ChangeWorkingTimeDialog().Show(FragmentManager, "ChangeWorkingTime Dialog");
        }

        /// <summary>
        /// Zoom has no licence check, unlike zoom in and zoom out. It does nothing unless the
        /// current fragment is an IPclView whose controller and screen control are both non-null.
        /// </summary>
        private void RibbonProjectZoom_Click(object sender, EventArgs e)
        {
            Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
            if (contentView is Classes.Views.IPclView)
            {
                Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                if (PCLView != null)
                    if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ShowZoom();
            }
        }

        /// <summary>
        /// Zoom in and zoom out act directly on the current view and open no popover. They do not
        /// check ViewsScreen visibility.
        /// </summary>
        private void RibbonProjectZoomIn_Click(object sender, EventArgs e)
        {
            // The sender is the ribbon button itself, so the lock depends on its RequiredLicense
            // value, which is set outside this file.
            if (LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
            if (contentView is Classes.Views.IPclView)
            {
                Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                if (PCLView != null)
                    if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ZoomIn();
            }
        }

        private void RibbonProjectZoomOut_Click(object sender, EventArgs e)
        {
            if (LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            Android.App.Fragment contentView = AppActivity.CurrentViewFragment;
            if (contentView is Classes.Views.IPclView)
            {
                Classes.Views.IPclView PCLView = contentView as Classes.Views.IPclView;
                if (PCLView != null)
                    if (PCLView.Controller != null) PCLView.Controller.GetScreenControl()?.ZoomOut();
            }
        }

        private void RibbonProjectBaseline_Click(object sender, EventArgs e)
        {
            // The baseline popover needs a visible ViewsScreen, like the other popovers.
            if (((TabletMainActivity)Activity).ViewsScreen.IsVisible)
            {
                View popoverView = ((LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.ProjectBaselinePopover, null);
                popupWindow = new PopupWindow(popoverView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);
                popupWindow.Focusable = true;
                popupWindow.OutsideTouchable = true;
                popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                var btnSetBaseline = popoverView.FindViewById<LockableButton>(Resource.Id.buttonSetBaseline);
                var btnClearBaseline = popoverView.FindViewById<LockableButton>(Resource.Id.buttonClearBaseline);

                btnSetBaseline.Text = AppActivity.Internationalize("kProject_BaselineSet");
                btnClearBaseline.Text = AppActivity.Internationalize("kProject_BaselineClear");

                // Named methods are attached here instead of lambdas. They receive the popover's
                // own buttons as sender, and the licence check reads those buttons'
                // RequiredLicense.
                btnSetBaseline.Click -= RibbonProjectSetBaseline_Click;
                btnSetBaseline.Click += RibbonProjectSetBaseline_Click;

                btnClearBaseline.Click -= RibbonProjectClearBaseline_Click;
                btnClearBaseline.Click += RibbonProjectClearBaseline_Click;

                Rect r = new Rect();
                (sender as View).GetGlobalVisibleRect(r);

                int posX;
                int posY;

                TabletMainActivity.ShowPopover(popoverView, r, out posX, out posY);
                popupWindow.ShowAtLocation(((TabletMainActivity)Activity).ViewsScreen.rootView, GravityFlags.NoGravity, posX, posY);
            }
        }

        /// <summary>
        /// Sets the baseline for the whole project. The argument passed to SetBaselineAll is false
        /// here and true in the clear handler. ChangesWereMade is set before the refresh.
        /// </summary>
        private void RibbonProjectSetBaseline_Click(object sender, EventArgs e)
        {
            // Unlike the outline and sort handlers, the two baseline handlers do not call Dismiss,
            // so the popover stays open after the baseline changes.
            if (LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            AppActivity.MPPFile.SetBaselineAll(false);
            AppActivity.ChangesWereMade = true;
            // The baseline and critical path handlers use AppActivity.RefreshCurrentScreen, while
            // the popovers use TabletActivity.RefreshScreen.
            AppActivity.RefreshCurrentScreen(false);
        }

        private void RibbonProjectClearBaseline_Click(object sender, EventArgs e)
        {
            if (LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            AppActivity.MPPFile.SetBaselineAll(true);
            AppActivity.ChangesWereMade = true;
            AppActivity.RefreshCurrentScreen(false);
        }

        private void RibbonProjectMove_Click(object sender, EventArgs e)
        {
            // This dialog gets AppActivity.GetActivity() instead of this fragment's Activity. It
            // has no licence check.
            new MoveProjectDialog(AppActivity.MPPFile, AppActivity.GetActivity()).Show(FragmentManager, "MoveProject Dialog");
        }

        /// <summary>
        /// Toggles critical path on the active view data. The change is also flagged in
        /// ChangesWereMade.
        /// </summary>
        private void RibbonProjectCriticalPath_Click(object sender, EventArgs e)
        {
            if (LicenseManager.LicenseMode < ((LockableButton)sender).RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }

            AppActivity.MPPFile.ActiveViewData.ToggleCriticalPath();
            // Here the redraw happens before ChangesWereMade is set. The baseline handlers do it
            // in the reverse order.
            AppActivity.RefreshCurrentScreen(false);
            AppActivity.ChangesWereMade = true;
        }

        /// <summary>
        /// Collects the menu filters that match the active view's item type, sorted by name, and
        /// fills the popover with them.
        /// </summary>
        public void InitFilter(View root)
        {
            // SortedList with string keys uses the default comparer, which is culture-sensitive.
            // Buttons therefore appear in that alphabetical order, not in the order the file lists
            // them.
            var filters = new SortedList<string, Filter>();
            // GetShownFilter fills the list in place. The item type is tested again below to
            // choose which kind of button to build.
            GetShownFilter(filters);

            if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                PopulateFilterPopover(root, ClassType.Task, filters);
            else
                PopulateFilterPopover(root, ClassType.Resource, filters);
        }

        /// <summary>
        /// Keeps only filters with ShowInMenu whose type matches the active view's item type.
        /// SortedList.Add throws ArgumentException when a name is already present, so each shown
        /// name must be unique within a type.
        /// </summary>
        private void GetShownFilter(SortedList<string, Filter> filters)
        {
            // Each filter is tested against both types. A filter whose Type is neither Task nor
            // Resource is never listed, whatever the view.
            foreach (Filter filter in ProjectViewer_android.AppActivity.MPPFile.Filters)
            {
                if (filter.ShowInMenu)
                {
                    if (filter.Type == ClassType.Task && ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                    {
                        filters.Add(filter.Name, filter);
                        // continue skips the resource test, which cannot match once the task test
                        // has.
                        continue;
                    }

                    if (filter.Type == ClassType.Resource && ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Resource)
                    {
                        filters.Add(filter.Name, filter);
                    }
                }
            }
        }

        /// <summary>
        /// Lays out the filter buttons in rows of five. i counts the next slot in the current row,
        /// from 1 to 5. When it reaches 6, the full row is added and a new one starts on the next
        /// filter. A final "More filters" button is always appended after the loop.
        /// </summary>
        private void PopulateFilterPopover(View popover, ClassType type, SortedList<string, Filter> filters)
        {
            ((LinearLayout)popover).RemoveAllViews();
            // i starts at 1, which means a new row must be created before the next button is
            // added.
            int i = 1;
            // linear is the row being filled. It is added to the popover only when it is full, or
            // after the loop together with the More button.
            LinearLayout linear = null;
            LayoutInflater inflater = LayoutInflater.From(popover.Context);
            if (type == ClassType.Task)
            {
                foreach (Filter filter in filters.Values)
                {
                    // A new row starts whenever i is 1: at the first filter and after every full
                    // row. For the sixth filter, a second row begins.
                    if (i == 1)
                    {
                        // Each row matches the popover's width and wraps its content's height. The
                        // popover's width itself is set from the first row's button count.
                        linear = new LinearLayout(popover.Context);
                        linear.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }

                    // Every filter button requires AdvancedViewer. The height of the button's
                    // first child is fixed at 95 dp, the same unit used for the popover width.
                    FilterButton btn = new FilterButton(Activity, filter.Name, ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                    ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                    // FilterName holds the filter's Name. SwitchToFilter and SetSelectedFilter
                    // match on this key, while Text is only the visible label.
                    btn.FilterName = filter.Name;
                    btn.Type = ClassType.Task;
                    btn.Text = filter.Name;
                    // All filter buttons share one handler, which reads the name back from the
                    // sender. No lambda captures the loop variable.
                    btn.Click += ButtonItemFilters_Click;

                    linear.AddView(btn);
                    i++;

                    // After the fifth button i becomes 6, so the row is added and the counter
                    // restarts. A shorter row stays pending for the code after the loop.
                    if (i == 6)
                    {
                        i = 1;
                        ((LinearLayout)popover).AddView(linear);
                    }
                }
            }
            else
            {
                foreach (Filter filter in filters.Values)
                {
                    if (i == 1)
                    {
                        linear = new LinearLayout(popover.Context);
                        linear.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }

                    // The resource branch is identical to the task branch apart from the Type
                    // written to each button.
                    FilterButton btn = new FilterButton(Activity, filter.Name, ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                    ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                    btn.FilterName = filter.Name;
                    btn.Type = ClassType.Resource;
                    btn.Text = filter.Name;
                    btn.Click += ButtonItemFilters_Click;

                    linear.AddView(btn);
                    i++;

                    if (i == 6)
                    {
                        i = 1;
                        ((LinearLayout)popover).AddView(linear);
                    }
                }
            }

            // i == 1 means there is no pending row: either there were no filters, or the last row
            // was exactly full. "More filters" then gets its own new row. For example, 5 filters
            // give one full row plus a row containing only "More". 7 filters give 5, then 2 +
            // "More".
            if (i == 1)
            {
                linear = new LinearLayout(popover.Context);
                linear.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                // "More filters" uses the same button type, so SetSelectedFilter can cast it to
                // FilterButton along with the rest. Its FilterName is the localized label, so a
                // name match would highlight it only if a filter had that exact name.
                FilterButton btn = new FilterButton(Activity, AppActivity.Internationalize("kFRMMoreFilters"), ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                btn.FilterName = AppActivity.Internationalize("kFRMMoreFilters");
                btn.Type = type;
                btn.Text = AppActivity.Internationalize("kFRMMoreFilters");
                // Its handler opens FilterMoreDialog instead of switching to a filter.
                btn.Click += ButtonItemMoreFilters_Click;

                linear.AddView(btn);
                ((LinearLayout)popover).AddView(linear);
            }
            else
            {
                // A partial row is pending here, so "More filters" is added to it and the row is
                // then committed. With 3 filters, for example, the popover has one row of 3
                // filters plus More.
                FilterButton btn = new FilterButton(Activity, AppActivity.Internationalize("kFRMMoreFilters"), ContextCompat.GetDrawable(Activity, Resource.Drawable.ascending), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                btn.FilterName = AppActivity.Internationalize("kFRMMoreFilters");
                btn.Type = type;
                btn.Text = AppActivity.Internationalize("kFRMMoreFilters");
                btn.Click += ButtonItemMoreFilters_Click;

                linear.AddView(btn);
                ((LinearLayout)popover).AddView(linear);
            }
        }

        private void ButtonItemFilters_Click(object sender, EventArgs e)
        {
            // The popover closes first, then the filter switches. SwitchToFilter may still open
            // the values dialog or the licence banner.
            popupWindow.Dismiss();
            // The sender is passed on so that SwitchToFilter can compare the button's
            // RequiredLicense with the current licence mode.
            SwitchToFilter(((FilterButton)sender).FilterName, (FilterButton)sender);
        }

        /// <summary>
        /// Looks up the filter by both name and item type, because a task filter and a resource
        /// filter may share a name. When nothing matches, nothing happens.
        /// </summary>
        public void SwitchToFilter(string filterName, FilterButton sender = null)
        {
            // fv is built only for the matching filter and is used only when that filter requests
            // values.
            FilterValues fv = null;
            Filter filter = null;
            foreach (Filter f in ProjectViewer_android.AppActivity.MPPFile.Filters)
            {
                // Both name and type must match. The first filter in MPPFile.Filters that
                // satisfies both wins, and later ones with the same name and type are ignored.
                if (f.Name == filterName && (int)f.Type == (int)ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType)
                {
                    fv = new FilterValues(f, ProjectViewer_android.AppActivity.MPPFile);
                    filter = f;
                    break;
                }
            }

            if (filter != null)
            {
                // A filter without RequestValues is applied at once. The license is checked only
                // on this path, and only when a button is passed in. A filter that requests values
                // opens the values dialog instead.
                if (!(filter.RequestValues))
                {
                    if (sender != null && LicenseManager.LicenseMode < sender.RequiredLicense)
                    {
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    // SetFilterAndRefresh assigns the filter to the active view and redraws.
                    // CopyFilter then renumbers it if its ID is negative.
                    SetFilterAndRefresh(filter);
                    // CopyFilter runs on the filter that is active after the switch.
                    CopyFilter(ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Filter);
                    return;
                }

                // The values dialog gets the FilterValues built during the search.
                ShowDialog(fv);
            }
        }

        private void ButtonItemMoreFilters_Click(object sender, EventArgs e)
        {
            // No licence check. FilterMoreDialog receives the MPPFile and this fragment's
            // Activity.
            popupWindow.Dismiss();
            new FilterMoreDialog(ProjectViewer_android.AppActivity.MPPFile, Activity).Show(FragmentManager, "FilterMore Dialog");
        }

        /// <summary>
        /// Highlights the button whose FilterName equals the active filter's name. Despite its
        /// name, noneSelected is true when a match was found.
        /// </summary>
        private void SetSelectedFilter(ViewGroup popover)
        {
            bool noneSelected = false;
            // Every child of the popover is taken to be a row LinearLayout, and every row child a
            // FilterButton. PopulateFilterPopover builds nothing else.
            for (int i = 0; i < popover.ChildCount; i++)
            {
                LinearLayout linear = (LinearLayout)popover.GetChildAt(i);
                for (int j = 0; j < linear.ChildCount; j++)
                {
                    var button = (FilterButton)linear.GetChildAt(j);
                    // The active filter's Name is read once for each button, so
                    // ActiveViewData.Filter must be set whenever the filter popover opens.
                    if (button.FilterName == ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Filter.Name)
                    {
                        noneSelected = true;
                        button.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                    }
                    else
                    {
                        button.SetBackgroundColor(Color.Transparent);
                    }
                }
            }

            // The last button of the last row is always the "More filters" button, because
            // PopulateFilterPopover appends it last.
            if (!noneSelected)
            {
                // set the last item selected "More Filters..." to selected state
                var linear = (ViewGroup)popover.GetChildAt(popover.ChildCount - 1);
                ((FilterButton)linear.GetChildAt(linear.ChildCount - 1)).SetBackgroundColor(Color.ParseColor("#B3D8AF"));
            }
        }

        /// <summary>
        /// Both Filter and FilterName are set so that the object and the name stay in step before
        /// the screen is refreshed.
        /// </summary>
        public static void SetFilterAndRefresh(Filter filter)
        {
            AppActivity.MPPFile.ActiveViewData.Filter = filter;
            AppActivity.MPPFile.ActiveViewData.FilterName = filter.Name;
            // The refresh goes through the static AppActivity.TabletActivity and touches no
            // fragment state, which is why this method can be static.
            AppActivity.TabletActivity.RefreshScreen(true);
        }

        /// <summary>
        /// Only filters with a negative ID are processed. The original gets the next free ID, which
        /// is one more than the highest ID in MPPFile.Filters and at least 1. For IDs 3 and 7 it
        /// gets 8; with no filters it gets 1. If Global.Filters holds the original, the clone,
        /// which keeps the negative ID, takes its place there.
        /// </summary>
        public static void CopyFilter(Filter filter)
        {
            if (filter != null && filter.ID < 0)
            {
                // The clone is taken before the ID changes, so it keeps the original negative ID.
                Filter copy = (Filter)filter.Clone();
                int ID = 1;
                foreach (Filter f in ProjectViewer_android.AppActivity.MPPFile.Filters)
                {
                    // Negative IDs never raise ID because it starts at 1. With IDs -4, 2 and 5,
                    // for example, ID ends at 6.
                    if (ID <= f.ID)
                        ID = f.ID + 1;
                }

                // The renumbered original stays wherever it already is. Only Global.Filters gets
                // the clone in its place.
                filter.ID = ID;
                // Contains and Remove use the list's own equality test on the original object.
                // When it is absent, Global.Filters is left unchanged.
                if (ProjectViewer_android.AppActivity.MPPFile.Global.Filters.Contains(filter))
                {
                    ProjectViewer_android.AppActivity.MPPFile.Global.Filters.Remove(filter);
                    ProjectViewer_android.AppActivity.MPPFile.Global.Filters.Add(copy);
                }
            }
        }

        private void ShowDialog(FilterValues fv)
        {
            // The tag names the dialog in the FragmentManager, matching the style of the other
            // dialog tags here.
            new FilterValuesDialog(fv, Activity).Show(FragmentManager, "FilterValues Dialog");
        }

        #endregion
        #region Tables

        /// <summary>
        /// Table version of InitFilter. The bool passed on is true for resource views.
        /// </summary>
        public void InitTable(View root)
        {
            // As with filters, tables appear in the default string comparer's order, and a
            // duplicate name within one kind throws.
            var tables = new SortedList<string, Table>();
            GetShownTable(tables);

            if (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                PopulateTablePopover(root, false, tables);
            else
                PopulateTablePopover(root, true, tables);
        }

        /// <summary>
        /// Tables are matched by ResourceFlag rather than by a ClassType. Duplicate names within
        /// one kind throw in SortedList.Add, as for filters.
        /// </summary>
        private void GetShownTable(SortedList<string, Table> tables)
        {
            // ResourceFlag false marks a task table and true a resource table. That flag is what
            // links a table to the active view's item type.
            foreach (Table table in ProjectViewer_android.AppActivity.MPPFile.Tables)
            {
                if (table.ShowInMenu)
                {
                    if (!table.ResourceFlag && ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Task)
                    {
                        tables.Add(table.Name, table);
                        continue;
                    }

                    if (table.ResourceFlag && ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Resource)
                    {
                        tables.Add(table.Name, table);
                    }
                }
            }
        }

        /// <summary>
        /// Same row-of-five layout as PopulateFilterPopover, with "More tables" always appended as
        /// the last button. The two loop branches differ only in the Type written to each button.
        /// </summary>
        private void PopulateTablePopover(View popover, bool type, SortedList<string, Table> tables)
        {
            ((LinearLayout)popover).RemoveAllViews();
            // Same counter as in PopulateFilterPopover: 1 means no row is open, and 6 means the
            // open row is full.
            int i = 1;
            LinearLayout linear = null;
            LayoutInflater inflater = LayoutInflater.From(popover.Context);

            // type is a bool here, true for resource tables, as InitTable passes it.
            if (!type)
            {
                foreach (Table table in tables.Values)
                {
                    if (i == 1)
                    {
                        linear = new LinearLayout(popover.Context);
                        linear.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }

                    // Every table button requires AdvancedViewer and shows the table drawable, not
                    // the ascending drawable used for filters.
                    TableButton btn = new TableButton(Activity, table.Name, ContextCompat.GetDrawable(Activity, Resource.Drawable.table), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                    ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                    btn.TableName = table.Name; 
                    // On a TableButton, Type stores the bool directly, so it is false in this
                    // branch and true in the other.
                    btn.Type = type;
                    btn.Text = table.Name;
                    // All table buttons share ButtonItemTables_Click, which reads TableName back
                    // from the sender.
                    btn.Click += ButtonItemTables_Click;

                    linear.AddView(btn);
                    i++;

                    if (i == 6)
                    {
                        i = 1;
                        ((LinearLayout)popover).AddView(linear);
                    }
                }
            }
            else
            {
                foreach (Table table in tables.Values)
                {
                    if (i == 1)
                    {
                        linear = new LinearLayout(popover.Context);
                        linear.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }

                    // The resource branch builds the same buttons. Only the Type value (true)
                    // differs.
                    TableButton btn = new TableButton(Activity, table.Name, ContextCompat.GetDrawable(Activity, Resource.Drawable.table), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                    ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                    btn.TableName = table.Name;
                    btn.Type = type;
                    btn.Text = table.Name;
                    btn.Click += ButtonItemTables_Click;

                    linear.AddView(btn);
                    i++;

                    if (i == 6)
                    {
                        i = 1;
                        ((LinearLayout)popover).AddView(linear);
                    }
                }
            }

            // No pending row: either there were no tables or the last row was full, so "More
            // tables" starts a new row.
            if (i == 1)
            {
                linear = new LinearLayout(popover.Context);
                linear.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                // The TableName of "More tables" is the localized label, so SetSelectedTable
                // highlights it by name only if a table has that exact name.
                TableButton btn = new TableButton(Activity, AppActivity.Internationalize("kTableMore"), ContextCompat.GetDrawable(Activity, Resource.Drawable.table), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                btn.TableName = AppActivity.Internationalize("kTableMore");
                btn.Type = type;
                btn.Text = AppActivity.Internationalize("kTableMore");
                // Its handler opens MoreTablesDialog instead of switching tables.
                btn.Click += ButtonItemMoreTables_Click;

                linear.AddView(btn);
                ((LinearLayout)popover).AddView(linear);
            }
            else
            {
                // A row with fewer than five tables is pending, so "More tables" fills its next
                // slot and the row is committed.
                TableButton btn = new TableButton(Activity, AppActivity.Internationalize("kTableMore"), ContextCompat.GetDrawable(Activity, Resource.Drawable.table), LicenseManager.LicenseModes.AdvancedViewer, 2131165263);
                ((Android.Views.View)btn.GetChildAt(0)).LayoutParameters.Height = Convertor.DpToPx(95);

                btn.TableName = AppActivity.Internationalize("kTableMore");
                btn.Type = type;
                btn.Text = AppActivity.Internationalize("kTableMore");
                btn.Click += ButtonItemMoreTables_Click;

                linear.AddView(btn);
                ((LinearLayout)popover).AddView(linear);
            }
        }
    
        private void ButtonItemTables_Click(object sender, EventArgs e)
        {
            // The popover closes first, then the table switches. The licence check in
            // SwitchToTable may still show the banner.
            popupWindow.Dismiss();
            // The sender is passed so that SwitchToTable can read its RequiredLicense.
            SwitchToTable(((TableButton)sender).TableName, (TableButton)sender);
        }

        private void ButtonItemMoreTables_Click(object sender, EventArgs e)
        {
            popupWindow.Dismiss();
            // No licence check. MoreTablesDialog receives the MPPFile and this fragment's
            // Activity.
            new MoreTablesDialog(ProjectViewer_android.AppActivity.MPPFile, Activity).Show(FragmentManager, "MoreTables Dialog");
        }

        /// <summary>
        /// The license check comes before the lookup, so a locked button changes nothing. A null
        /// sender skips the check.
        /// </summary>
        public void SwitchToTable(string tableName, TableButton sender = null)
        {
            // Only a button sender is checked. Calls with no sender go straight to the lookup.
            if (sender != null && LicenseManager.LicenseMode < sender.RequiredLicense)
            {
                SubscriptionsBannerDialog.Show();
                return;
            }




            // table stays null when no table matches both the name and the kind of the active
            // view.
            Table table = null;
            foreach (Table t in ProjectViewer_android.AppActivity.MPPFile.Tables)
            {
                // The name must match, and the table kind must match the active view: ResourceFlag
                // true only for resource views.
                if (t.Name == tableName && t.ResourceFlag == (ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.ItemsType == ClassType.Resource))
                {
                    table = t;
                    break;
                }
            }

            // the tables references are different
            if (table != ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Table)
            {
                // TableName comes from the requested name, not from table.Name. When nothing
                // matched, table is null and this block still runs unless the active Table is also
                // null.
                ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.TableName = tableName;
                // TableName is set first, and SetRel then resolves it against the file. The
                // refresh depends on both.
                ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.SetRel(ProjectViewer_android.AppActivity.MPPFile);
                AppActivity.TabletActivity.RefreshScreen(true);
                // CopyTable runs after the redraw. It returns at once for a null table or a
                // non-negative ID.
                CopyTable(table);
            }
        }

        /// <summary>
        /// Table version of CopyFilter. A table with a negative ID gets max(ID in MPPFile.Tables) +
        /// 1, at least 1. For IDs 2 and 9 it gets 10. If Global.Tables holds the original, the
        /// clone, which keeps the negative ID, replaces it there.
        /// </summary>
        private void CopyTable(Table table)
        {
            // Only a non-null table with a negative ID is processed. The clone below is taken
            // before renumbering, so it keeps that negative ID.
            if (table != null && table.ID < 0)
            {
                Table copy = (Table)table.Clone();
                // ID starts at 1 and each table with an equal or higher ID pushes it to that ID
                // plus 1, so the result exceeds every ID in MPPFile.Tables.
                int ID = 1;
                foreach (Table t in ProjectViewer_android.AppActivity.MPPFile.Tables)
                {
                    if (ID <= t.ID)
                        ID = t.ID + 1;
                }

                // The original keeps its place in MPPFile.Tables with its new positive ID.
                // Global.Tables, if it held the original, gets the clone instead.
                table.ID = ID;
                if (ProjectViewer_android.AppActivity.MPPFile.Global.Tables.Contains(table))
                {
                    ProjectViewer_android.AppActivity.MPPFile.Global.Tables.Remove(table);
                    ProjectViewer_android.AppActivity.MPPFile.Global.Tables.Add(copy);
                }
            }
        }

        /// <summary>
        /// Highlights the button whose name matches the active table. noneSelected is true when a
        /// match was found.
        /// </summary>
        private void  SetSelectedTable(ViewGroup popover)
        {
            // Same scan as SetSelectedFilter, comparing each button's TableName with
            // ActiveViewData.Table.Name.
            bool noneSelected = false;
            for (int i = 0; i < popover.ChildCount; i++)
            {
                // Every popover child is a row built by PopulateTablePopover, and every row child
                // is a TableButton.
                LinearLayout linear = (LinearLayout)popover.GetChildAt(i);
                for (int j = 0; j < linear.ChildCount; j++)
                {
                    var button = (TableButton)linear.GetChildAt(j);
                    // ActiveViewData.Table is read once for each button, so the active view must
                    // have a table whenever the table popover opens.
                    if (button.TableName == ProjectViewer_android.AppActivity.MPPFile.ActiveViewData.Table.Name)
                    {
                        noneSelected = true;
                        button.SetBackgroundColor(Color.ParseColor("#B3D8AF"));
                    }
                    else
                    {
                        button.SetBackgroundColor(Color.Transparent);
                    }
                }
            }

            // The last button of the last row is "More tables", because PopulateTablePopover
            // always appends it last.
            if (!noneSelected)
            {
                // set the last item selected "More Tables..." to selected state
                var linear = (ViewGroup)popover.GetChildAt(popover.ChildCount - 1);
                ((TableButton)linear.GetChildAt(linear.ChildCount - 1)).SetBackgroundColor(Color.ParseColor("#B3D8AF"));
            }
        }

        #endregion
    }
}
