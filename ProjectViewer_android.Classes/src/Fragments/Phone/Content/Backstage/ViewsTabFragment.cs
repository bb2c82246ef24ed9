/*
 * Shows the phone backstage views tab, whose buttons switch the phone activity's main content to a
 * chosen project view. OnCreateView inflates the layout, looks up the title and ten buttons, wires
 * one handler per button and then sets captions, all before returning the view. Every handler
 * first calls EnableMoreOptions and then calls ShowView with the matching ViewsFragment.Views
 * value, so the flag is applied before the new view is shown.
 */
namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
	using System;

	using Android.App;
	using Android.Graphics;
	using Android.OS;
	using Android.Text;
	using Android.Util;
	using Android.Views;
	using Android.Widget;

	using ProjectViewer_android.Classes.License;
	using ProjectViewer_android.Classes.Subscriptions;

	public class ViewsTabFragment : Fragment
	{
		#region Private Fields
		TextView title;
		// NOTE: Those labeled as Premium are available for PRO licensees only.
		// Simple ones do not need to be accounted for it here.
		Button allTasksButton;        // Simple
		Button allResourcesButton;
		Button ganttChartButton;       // Simple
		Button resourceSheetButton;   // Simple
		Button taskSheetButton;       // Simple
		LockableButton trackingGanttButton; //	Premium
		LockableButton calendarButton;        //	Premium
		LockableButton networkDiagramButton;  //	Premium
		LockableButton taskUsageButton;       //	Premium
		LockableButton resourceUsageButton;   //	Premium
		#endregion // Private Fields

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			// The view is inflated without attaching it to container, since the framework attaches
			// the returned view itself.
			View view = inflater.Inflate(Resource.Layout.FragmentPhoneContentBackstageViews, container, false);

			title = view.FindViewById<TextView>(Resource.Id.backstageViewsTitle);
			allTasksButton = view.FindViewById<Button>(Resource.Id.buttonAllTasks);
			allResourcesButton = view.FindViewById<Button>(Resource.Id.buttonAllResources);
			ganttChartButton = view.FindViewById<Button>(Resource.Id.buttonGanttChart);
			resourceSheetButton = view.FindViewById<Button>(Resource.Id.buttonResourceSheet);
			taskSheetButton = view.FindViewById<Button>(Resource.Id.buttonTaskSheet);
			trackingGanttButton = view.FindViewById<LockableButton>(Resource.Id.buttonTrackingGantt);
			calendarButton = view.FindViewById<LockableButton>(Resource.Id.buttonCalendar);
			networkDiagramButton = view.FindViewById<LockableButton>(Resource.Id.buttonNetworkDiagram);
			taskUsageButton = view.FindViewById<LockableButton>(Resource.Id.buttonTaskUsageButton);
			resourceUsageButton = view.FindViewById<LockableButton>(Resource.Id.buttonResourceUsage);

			// The remove-then-add pairs keep exactly one subscription per handler if this code
			// runs again on the same button instances.
			allTasksButton.Click -= AllTasksButton_Click;
			allTasksButton.Click += AllTasksButton_Click;

			allResourcesButton.Click -= AllResourcesButton_Click;
			allResourcesButton.Click += AllResourcesButton_Click;

			ganttChartButton.Click -= GanttChartButton_Click;
			ganttChartButton.Click += GanttChartButton_Click;

			resourceSheetButton.Click -= ResourceSheetButton_Click;
			resourceSheetButton.Click += ResourceSheetButton_Click;

			taskSheetButton.Click -= TaskSheetButton_Click;
			taskSheetButton.Click += TaskSheetButton_Click;

			trackingGanttButton.Click -= TrackingGanttButton_Click;
			trackingGanttButton.Click += TrackingGanttButton_Click;

			calendarButton.Click -= CalendarButton_Click;
			calendarButton.Click += CalendarButton_Click;

			networkDiagramButton.Click -= NetworkDiagramButton_Click;
			networkDiagramButton.Click += NetworkDiagramButton_Click;

			taskUsageButton.Click -= TaskUsageButton_Click;
			taskUsageButton.Click += TaskUsageButton_Click;

			resourceUsageButton.Click -= ResourceUsageButton_Click;
			resourceUsageButton.Click += ResourceUsageButton_Click;

			// Captions are set only after every field above is assigned, since SetLanguage
			// dereferences them.
			SetLanguage();

			return view;
		}

		/// <summary>
		/// Localized strings overwrite the layout's text for the views assigned here; any view not
		/// assigned here keeps the text the inflated layout gave it.
		/// </summary>
		void SetLanguage()
		{
			title.Text = AppActivity.Internationalize("kFRMFilter_Filters_AllTasks");
			allResourcesButton.Text = AppActivity.Internationalize("kFRMFilter_Filters_AllResources");
			ganttChartButton.Text = AppActivity.Internationalize("kView_Gantt_Chart");
			resourceSheetButton.Text = AppActivity.Internationalize("kView_Resource_Sheet");
			taskSheetButton.Text = AppActivity.Internationalize("kView_Task_Sheet");
			calendarButton.Text = AppActivity.Internationalize("kView_Calendar");
			networkDiagramButton.Text = AppActivity.Internationalize("kView_Network_Diagram");
			taskUsageButton.Text =  AppActivity.Internationalize("kView_Task_Usage");
			resourceUsageButton.Text =AppActivity.Internationalize("kView_Resource_Usage");
		}

		/// <summary>
		/// All tasks, gantt chart, resource sheet, task sheet and tracking Gantt pass true
		/// unconditionally, while all resources passes false.
		/// </summary>
		void AllTasksButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(true);
			// ShowView receives only the enum value, so the phone activity decides which content
			// appears.
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.AllTasks);
		}

		void AllResourcesButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(false);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.AllResources);
		}

		void GanttChartButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(true);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.GanttChart);
		}

		void ResourceSheetButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(true);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.ResourceSheet);
		}

		void TaskSheetButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(true);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.TaskSheet);
		}

		void TrackingGanttButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(true);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.TrackingGantt);
		}

		/// <summary>
		/// Calendar, network diagram, task usage and resource usage enable more options only when
		/// LicenseMode compares at or above AdvancedViewer, which depends on the ordering of the
		/// LicenseModes values. A lower mode still shows the view, but with more options disabled.
		/// </summary>
		void CalendarButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(LicenseManager.LicenseMode >= LicenseManager.LicenseModes.AdvancedViewer);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.Calendar);
		}

		void NetworkDiagramButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(LicenseManager.LicenseMode >= LicenseManager.LicenseModes.AdvancedViewer);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.NetworkDiagram);
		}

		void TaskUsageButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(LicenseManager.LicenseMode >= LicenseManager.LicenseModes.AdvancedViewer);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.TaskUsage);
		}

		void ResourceUsageButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.EnableMoreOptions(LicenseManager.LicenseMode >= LicenseManager.LicenseModes.AdvancedViewer);
			AppActivity.PhoneActivity.ShowView(ViewsFragment.Views.ResourceUsage);
		}

		/// <summary>
		/// A full garbage collection is forced each time the tab resumes, before the base OnResume
		/// runs.
		/// </summary>
		public override void OnResume()
		{
			System.GC.Collect();
			base.OnResume();
		}
	}
}
