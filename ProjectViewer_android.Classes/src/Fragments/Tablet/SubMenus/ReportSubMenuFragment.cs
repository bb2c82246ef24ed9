/*
 * Builds the reports ribbon submenu: it inflates the submenu layout, captures six buttons, sets
 * their captions from text keys, and wires each click to open a dialog. OnCreateView fills the
 * button fields, and OnViewCreated then uses them, so the captions and handlers depend on that
 * lifecycle order. Five buttons open a ChooseReportDialog, each for a different rpGroups value.
 * The custom button opens a MoreReportsDialog instead. The workload button is hidden but still
 * gets its caption and handler.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

using CylaNex;
using ProjectViewer_android.Classes.Dialogs.Report;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views;

namespace ProjectViewer_android.Classes.Fragments.Tablet.SubMenus
{
    class ReportSubMenuFragment : Fragment
    {
        /// <summary>
        /// Button fields are null until OnCreateView assigns them from the inflated layout;
        /// SetLanguage and SetupCallbacks dereference them and rely on that having happened first.
        /// </summary>
        private LockableButton ribbonReportOverview;
        private LockableButton ribbonReportCurrentActivities;
        private LockableButton ribbonReportCosts;
        private LockableButton ribbonReportAssignments;
        private LockableButton ribbonReportWorkload;
        private LockableButton ribbonReportCustom;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to
            // container itself; inflating with true would give the view a second parent.
            View view = inflater.Inflate(Resource.Layout.layout_submenu_reports, container, false);

            // Get UI widgets
            ribbonReportOverview = view.FindViewById<LockableButton>(Resource.Id.ribbonReportOverview);
            ribbonReportCurrentActivities = view.FindViewById<LockableButton>(Resource.Id.ribbonReportCurrentActivities);
            ribbonReportCosts = view.FindViewById<LockableButton>(Resource.Id.ribbonReportCosts);
            ribbonReportAssignments = view.FindViewById<LockableButton>(Resource.Id.ribbonReportAssignments);
            ribbonReportWorkload = view.FindViewById<LockableButton>(Resource.Id.ribbonReportWorkload);
            // Gone removes the workload button from layout space entirely; it still receives text
            // and a click handler below, so showing it again only needs this visibility changed.
            ribbonReportWorkload.Visibility = ViewStates.Gone;
            ribbonReportCustom = view.FindViewById<LockableButton>(Resource.Id.ribbonReportCustom);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // This runs after OnCreateView has returned, so every button field is already assigned
            // when captions and handlers are set.
            base.OnViewCreated(view, savedInstanceState);

            SetLanguage();
            SetupCallbacks();
        }

        private void SetLanguage()
        {
            // Each caption is whatever AppActivity.Internationalize returns for its key, so
            // changing displayed text means changing the key or its entry, not this code.
            ribbonReportOverview.Text = AppActivity.Internationalize("kFRMReports_Overview");
            ribbonReportCurrentActivities.Text = AppActivity.Internationalize("kFRMReports_CurrentActivities");
            ribbonReportCosts.Text = AppActivity.Internationalize("kFRMReports_Costs");
            ribbonReportAssignments.Text = AppActivity.Internationalize("kFRMReports_Assignments");
            ribbonReportWorkload.Text = AppActivity.Internationalize("kFRMReports_Workload");
            ribbonReportCustom.Text = AppActivity.Internationalize("kFRMReports_Custom");
        }

        private void SetupCallbacks()
        {
            // Removing each handler before adding it keeps exactly one subscription per button
            // even if SetupCallbacks runs again on the same instances; removing a handler that is
            // not attached has no effect.
            ribbonReportOverview.Click -= new EventHandler(RibbonReportOverView_Click);
            ribbonReportOverview.Click += new EventHandler(RibbonReportOverView_Click);

            ribbonReportCurrentActivities.Click -= new EventHandler(RibbonReportCurrentActivities_Click);
            ribbonReportCurrentActivities.Click += new EventHandler(RibbonReportCurrentActivities_Click);

            ribbonReportCosts.Click -= new EventHandler(RibbonReportCosts_Click);
            ribbonReportCosts.Click += new EventHandler(RibbonReportCosts_Click);

            ribbonReportAssignments.Click -= new EventHandler(RibbonReportAssignments_Click);
            ribbonReportAssignments.Click += new EventHandler(RibbonReportAssignments_Click);

            ribbonReportWorkload.Click -= new EventHandler(RibbonReportWorkload_Click);
            ribbonReportWorkload.Click += new EventHandler(RibbonReportWorkload_Click);

            ribbonReportCustom.Click -= new EventHandler(RibbonReportCustom_Click);
            ribbonReportCustom.Click += new EventHandler(RibbonReportCustom_Click);
        }
        private void RibbonReportOverView_Click(object sender, EventArgs e)
        {
            // Every click creates a new dialog instance; the group value passed in is the only
            // thing that differs among the five ChooseReportDialog handlers, and all of them share
            // the same fragment tag.
            ChooseReportDialog dialog = new ChooseReportDialog(rpGroups.rpLocalStandardReports, Activity);
            dialog.Show(FragmentManager, "ChooseReport Dialog");
        }

        private void RibbonReportCurrentActivities_Click(object sender, EventArgs e)
        {
            ChooseReportDialog dialog = new ChooseReportDialog(rpGroups.rpRunningSchedule, Activity);
            dialog.Show(FragmentManager, "ChooseReport Dialog");
        }

        private void RibbonReportCosts_Click(object sender, EventArgs e)
        {
            ChooseReportDialog dialog = new ChooseReportDialog(rpGroups.rpCosts, Activity);
            dialog.Show(FragmentManager, "ChooseReport Dialog");
        }

        private void RibbonReportAssignments_Click(object sender, EventArgs e)
        {
            ChooseReportDialog dialog = new ChooseReportDialog(rpGroups.rpAssignments, Activity);
            dialog.Show(FragmentManager, "ChooseReport Dialog");
        }

        private void RibbonReportWorkload_Click(object sender, EventArgs e)
        {
            // The workload button maps to the rpResources group, not a workload-named group.
            ChooseReportDialog dialog = new ChooseReportDialog(rpGroups.rpResources, Activity);
            dialog.Show(FragmentManager, "ChooseReport Dialog");
        }

        private void RibbonReportCustom_Click(object sender, EventArgs e)
        {
            // The custom button takes no report group and opens a separate dialog under its own
            // tag.
            MoreReportsDialog dialog = new MoreReportsDialog(Activity);
            dialog.Show(FragmentManager, "MoreReports Dialog");
        }
    }

}
