/*
 * Hosts the phone's main view area: a title bar with a left and a right button above a container
 * that holds one child content fragment at a time. CurrentView picks the child. Setting it, or
 * calling SetupFragment (which turns None into AllTasks), runs ShowCurrentView. ShowCurrentView
 * builds the matching fragment, sets the title and swaps the container contents in a back-stack
 * transaction. The left button opens the backstage views tab. The right button opens the print tab
 * for reports and a more-options dialog for every other view.
 */
using System;
using AndroidX.Core.Content;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using ValdeTra.Mpp;

using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Views;
using ProjectViewer_android.Classes.Fragments.Phone.Dialogs;
using ProjectViewer_android.Classes.Fragments.Views;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content
{
	public class ViewsFragment : ContentFragment
	{
		/// <summary>
		/// None means no view has been chosen yet. SetupFragment replaces it with AllTasks.
		/// </summary>
		public enum Views
		{
			None,
			AllTasks,
			AllResources,
			GanttChart,
			ResourceSheet,
			TaskSheet,
			TrackingGantt,
			Calendar,
			NetworkDiagram,
			TaskUsage,
			ResourceUsage,
			Reports
		}

		private Views currentView;
		private string title = "";
		private string subTitle = "";

		ImageButton leftButton;
		ImageButton rightButton;

		TextView titleLabel;
		TextView subTitleLabel;

		public Views CurrentView
		{
			get { return currentView; }
			set
			{
				// Reports is shown again even when it is already current, so selecting it again
				// builds a new report fragment and re-reads the report name into the subtitle.
				if (currentView != value || currentView == Views.Reports)
				{
					currentView = value;

                    // With no attached activity only the field changes. SetupFragment shows the
                    // view later, when the fragment resumes.
                    if (Activity != null)
					{
					    ShowCurrentView();
						if (titleLabel != null)
							UpdateTitle();
					}
				}
			}
		}

		/// <summary>
		/// Assigned only in ShowCurrentView when a fragment is built. It stays null until some view
		/// has been shown.
		/// </summary>
		public Fragment CurrentFragment { get; private set; }

		public string Title
		{
			get { return title; }
			set
			{
				title = value;
				if (titleLabel != null)
					UpdateTitle();
			}
		}

		public string SubTitle
		{
			get { return subTitle; }
			set
			{
				subTitle = value;
				if (subTitleLabel != null)
					UpdateTitle();
			}
		}

		/// <summary>
		/// Has no effect before OnCreateView has found the right button.
		/// </summary>
		public void EnableMoreOptions(bool value = true)
		{
			if (rightButton != null)
				rightButton.Enabled = value;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_views, container, false);

			leftButton = view.FindViewById<ImageButton>(Resource.Id.leftButton);
			titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
			subTitleLabel = view.FindViewById<TextView>(Resource.Id.subTitleLabel);
			rightButton = view.FindViewById<ImageButton>(Resource.Id.rightButton);

			leftButton.Click -= LeftButton_Click;
			leftButton.Click += LeftButton_Click;

			rightButton.Click -= RightButton_Click;
			rightButton.Click += RightButton_Click;

			// The right button's icon is chosen once, when the view is created: a print icon for
			// reports and an overflow icon for everything else.
			if (CurrentView == Views.Reports)
				rightButton.SetImageDrawable(ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.ic_print_type_white_24dp));
			else
				rightButton.SetImageDrawable(ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.ic_more_vert_white_24dp));

			return view;
		}

		void LeftButton_Click(object sender, EventArgs e)
		{
			AppActivity.PhoneActivity.ShowBackstage(BackstageFragment.BackstageTabs.Views);
		}

		void RightButton_Click(object sender, EventArgs e)
		{
			if (CurrentView == Views.Reports)
				AppActivity.PhoneActivity.ShowBackstage(BackstageFragment.BackstageTabs.Print);
			else
			{
				MoreOptionsDialog moreOptionsDialog = new MoreOptionsDialog();
				moreOptionsDialog.Show(FragmentManager, null);
			}
		}

		public void Refresh()
		{
			// Detaching and reattaching the child in one transaction makes the fragment manager
			// rebuild its view. The task and resource lists are then told to refill their data as
			// well.
			var transaction = FragmentManager.BeginTransaction();
			transaction.Detach(CurrentFragment);
			transaction.Attach(CurrentFragment);
			transaction.Commit();

			if (CurrentFragment is AllTasksFragment)
			{
                (CurrentFragment as AllTasksFragment).Refresh();
			}
			else if (CurrentFragment is AllResourcesFragment)
			{
                (CurrentFragment as AllResourcesFragment).Refresh();
			}
		}

		public override void SetupFragment()
		{
			if (CurrentView == Views.None)
			{
				// The field is set directly, bypassing the CurrentView setter, so the view is
				// built only once, by the call below.
				currentView = Views.AllTasks;
			}

			ShowCurrentView();
			UpdateTitle();
		}

		void ShowCurrentView()
		{
			var transaction = FragmentManager.BeginTransaction();
			Fragment fragment = null;

			// Leaving the reports view clears the selected report.
			if (ReportFragment.Report != null && CurrentView != Views.Reports)
			{
				ReportFragment.Report = null;
			}

			switch (CurrentView)
			{
				case Views.AllTasks:
					fragment = new AllTasksFragment();
					title    = AppActivity.Internationalize("kFRMFilter_Filters_AllTasks");
					break;
				case Views.AllResources:
					fragment = new AllResourcesFragment();
					title    = AppActivity.Internationalize("kFRMFilter_Filters_AllResources");
					break;
				case Views.GanttChart:
					fragment = new GanttFragment();
					title    = AppActivity.Internationalize("kView_Gantt_Chart");
					break;
				case Views.TrackingGantt:
					fragment = new TrackingGanttFragment();
					title    = AppActivity.Internationalize("kView_Tracking_Gantt");
					break;
				case Views.Calendar:
					// The right button is enabled only when the license mode ranks at
					// AdvancedViewer or above in the enum's order. The same check is used for
					// resource usage, network diagram and task usage.
					rightButton.Enabled = License.LicenseManager.LicenseMode >= License.LicenseManager.LicenseModes.AdvancedViewer;
					fragment = new CalendarFragment();
					title    = AppActivity.Internationalize("kView_Calendar");
					break;
				case Views.ResourceSheet:
					fragment = new ResourceSheetFragment();
					title    = AppActivity.Internationalize("kView_Resource_Sheet");
					break;
				case Views.TaskSheet:
					fragment = new TaskSheetFragment();
					title    = AppActivity.Internationalize("kView_Task_Sheet");
					break;
				case Views.ResourceUsage:
					rightButton.Enabled = License.LicenseManager.LicenseMode >= License.LicenseManager.LicenseModes.AdvancedViewer;
					fragment = new ResourceUsageFragment();
					title    = AppActivity.Internationalize("kView_Resource_Usage");
					break;
				case Views.NetworkDiagram:
					rightButton.Enabled = License.LicenseManager.LicenseMode >= License.LicenseManager.LicenseModes.AdvancedViewer;
					fragment = new NetworkDiagramFragment();
					title    = AppActivity.Internationalize("kView_Network_Diagram");
					break;
				case Views.TaskUsage:
					rightButton.Enabled = License.LicenseManager.LicenseMode >= License.LicenseManager.LicenseModes.AdvancedViewer;
					fragment = new TaskUsageFragment();
					title    = AppActivity.Internationalize("kView_Task_Usage");
					break;
				case Views.Reports:
					// Below API level 19, where the Android print framework is not available, the
					// print button is hidden.
					if ((int)Android.OS.Build.VERSION.SdkInt < 19)
                        rightButton.Visibility = ViewStates.Gone;

					fragment = new ReportFragment();
					title = AppActivity.Internationalize("kView_Reports");
                    // The subtitle comes from the selected report, so a report must be set before
                    // switching to Reports.
                    subTitle = ReportFragment.Report.Name;
					break;
			}

			// For None no fragment is built, and an empty transaction is committed, which leaves
			// the container unchanged.
			if (fragment != null)
			{
				CurrentFragment = fragment;
				transaction.Replace(Resource.Id.fragment_container, fragment);
				// Each switch is pushed onto the back stack, so back navigation returns to the
				// previously shown view.
				transaction.AddToBackStack(null);
			}

			transaction.Commit();
		}

		/// <summary>
		/// Called unguarded from SetupFragment, which runs on resume after OnCreateView has found
		/// both labels. The other callers check for the labels first.
		/// </summary>
		void UpdateTitle()
		{
			titleLabel.Text = title;
			subTitleLabel.Text = subTitle;
		}
	}
}
