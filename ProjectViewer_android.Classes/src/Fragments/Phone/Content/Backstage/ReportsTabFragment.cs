/*
 * Shows the phone backstage reports tab. A layout resource is inflated, its title and report
 * buttons are looked up, and once the view exists their captions and click handlers are set. Every
 * button except Custom opens a ChooseReportDialog for one report group, while Custom opens a
 * MoreReportsDialog. Each click creates a fresh dialog and shows it through the fragment's
 * FragmentManager.
 */
namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
	using System;
	
	using Android.App;
	using Android.Content;
	using Android.Graphics;
	using Android.Net;
	using Android.OS;
	using Android.Runtime;
	using Android.Text;
	using Android.Util;
	using Android.Views;
	using Android.Widget;


	using CylaNex;

	using ProjectViewer_android.Classes.Subscriptions;

	public class ReportsTabFragment: Fragment
	{
		#region Private Fields
		TextView title;
		LockableButton ribbonReportOverview;
		LockableButton ribbonReportCurrentActivities;
		LockableButton ribbonReportCosts;
		LockableButton ribbonReportAssignments;
		LockableButton ribbonReportWorkload;
		LockableButton ribbonReportCustom;
		#endregion // Private Fields

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The view is inflated without attaching it to container, since the framework attaches
			// the view that OnCreateView returns.
			View view = inflater.Inflate(Resource.Layout.FragmentPhoneContentBackstageReports, container, false);
			title = view.FindViewById<TextView>(Resource.Id.backstageReportsTitle);
			ribbonReportOverview = view.FindViewById<LockableButton>(Resource.Id.ribbonReportOverview);
			ribbonReportCurrentActivities = view.FindViewById<LockableButton>(Resource.Id.ribbonReportCurrentActivities);
			ribbonReportCosts = view.FindViewById<LockableButton>(Resource.Id.ribbonReportCosts);
			ribbonReportAssignments = view.FindViewById<LockableButton>(Resource.Id.ribbonReportAssignments);
			ribbonReportWorkload = view.FindViewById<LockableButton>(Resource.Id.ribbonReportWorkload);
			// The workload button is hidden with Gone, so it takes no space. It still gets a
			// caption and a click handler below, so showing it again only requires changing its
			// visibility.
			ribbonReportWorkload.Visibility = ViewStates.Gone;
			ribbonReportCustom = view.FindViewById<LockableButton>(Resource.Id.ribbonReportCustom);

			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			// Captions and handlers are set here rather than in OnCreateView. By this point
			// OnCreateView has returned, so every field used by SetLanguage and SetCallbacks is
			// assigned.
			base.OnViewCreated(view, savedInstanceState);
			SetLanguage();
			SetCallbacks();
		}

		#region Language & Callbacks Setters

		void SetLanguage()
		{
			// Every period in the localized title is removed; a string such as View. would show as
			// View.
			title.Text = AppActivity.Internationalize("kView_Reports").Replace(".", "");
			ribbonReportOverview.Text = AppActivity.Internationalize("kFRMReports_Overview");
			ribbonReportCurrentActivities.Text = AppActivity.Internationalize("kFRMReports_CurrentActivities");
			ribbonReportCosts.Text = AppActivity.Internationalize("kFRMReports_Costs");
			ribbonReportAssignments.Text = AppActivity.Internationalize("kFRMReports_Assignments");
			ribbonReportWorkload.Text = AppActivity.Internationalize("kFRMReports_Workload");
			ribbonReportCustom.Text = AppActivity.Internationalize("kFRMReports_Custom");
		}

		void SetCallbacks()
		{
			// Each handler is removed before it is added. Calling this more than once on the same
			// buttons therefore still leaves one subscription per button and one dialog per tap,
			// and removing a handler that was never added does nothing.
			ribbonReportOverview.Click -= RibbonReportOverView_Click;
			ribbonReportOverview.Click += RibbonReportOverView_Click;

			ribbonReportCurrentActivities.Click -= RibbonReportCurrentActivities_Click;
			ribbonReportCurrentActivities.Click += RibbonReportCurrentActivities_Click;

			ribbonReportCosts.Click -= RibbonReportCosts_Click;
			ribbonReportCosts.Click += RibbonReportCosts_Click;

			ribbonReportAssignments.Click -= RibbonReportAssignments_Click;
			ribbonReportAssignments.Click += RibbonReportAssignments_Click;

			ribbonReportWorkload.Click -= RibbonReportWorkload_Click;
			ribbonReportWorkload.Click += RibbonReportWorkload_Click;

			ribbonReportCustom.Click -= RibbonReportCustom_Click;
			ribbonReportCustom.Click += RibbonReportCustom_Click;
		}

		#endregion // Language & Callbacks Setters

		#region Callbacks

		// -- All of the following callbacks are directing to the same dialog to show,
		// only difference is rpGroups that is passed as an argument; this determines
		// the displayed set of reports available for given group (rpGroups), for instance
		// - rpGroups.rpOverview - leads to Overview group of available reports
		// - rpGroups.rpCurrentActivities - leads to Current Activities Group of Available Reports
		// etc...
		void RibbonReportOverView_Click(object sender, EventArgs e)
		{
			new Classes.Dialogs.Report.ChooseReportDialog(rpGroups.rpOverview, Activity).Show(FragmentManager, "ChooseReport Dialog");
		}

		void RibbonReportCurrentActivities_Click(object sender, EventArgs e)
		{
			new Classes.Dialogs.Report.ChooseReportDialog(rpGroups.rpCurrentActivities, Activity).Show(FragmentManager, "ChooseReport Dialog");
		}

		void RibbonReportCosts_Click(object sender, EventArgs e)
		{
			new Classes.Dialogs.Report.ChooseReportDialog(rpGroups.rpCosts, Activity).Show(FragmentManager, "ChooseReport Dialog");
		}

		void RibbonReportAssignments_Click(object sender, EventArgs e)
		{
			new Classes.Dialogs.Report.ChooseReportDialog(rpGroups.rpAssigments, Activity).Show(FragmentManager, "ChooseReport Dialog");
		}

		void RibbonReportWorkload_Click(object sender, EventArgs e)
		{
			new Classes.Dialogs.Report.ChooseReportDialog(rpGroups.rpWorkload, Activity).Show(FragmentManager, "ChooseReport Dialog");
		}

		void RibbonReportCustom_Click(object sender, EventArgs e)
		{
			// Custom takes no report group; it opens a different dialog class under its own tag.
			new Classes.Dialogs.Report.MoreReportsDialog(Activity).Show(FragmentManager, "MoreReports Dialog");
		}
		#endregion // Callbacks
	}
}
