/*
 * Shows a dialog where the user picks one filter for the active view's item type, either tasks or
 * resources, from the file's filters, and then applies it. The constructor records the file, its
 * active item type and the current filter name. OnCreateView inflates the tablet or phone layout
 * and calls InitializeComponent to bind the controls and open the matching tab. It then calls
 * ConstructList to fill both lists, checks the current filter's row and localizes the texts. Apply
 * forwards the checked name to the tablet submenu fragment or to the phone activity, then closes
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Tablet.SubMenus;
using ProjectViewer_android.Classes.License;
using Android.OS.Storage;
using Android.Net;

namespace ProjectViewer_android.Classes.Dialogs.Filter
{
	using Filter = ValdeTra.Mpp.Filter;
	using Application = ProjectViewer_android.Classes.AndroidHelper.Application;
	using ProjectSubMenuFragment = ProjectViewer_android.Classes.Fragments.Tablet.SubMenus.ProjectSubMenuFragment;

	class FilterMoreDialog : DialogFragment
	{
		#region Private Fields

		/// <summary>
		/// Names in the same order as the rows of the matching list view, so an IndexOf result is
		/// also a row position; ConstructList clears and refills both lists.
		/// </summary>
		private ArrayList taskFiltersNames;
		private ArrayList resourceFiltersNames;
		private MPPFile mFile;
		/// <summary>
		/// Item type of the active view when the dialog was built; it decides which tab opens
		/// first, which list is pre-checked, when Apply is enabled and which list Apply reads.
		/// </summary>
		private ClassType mType;
		private string mSelectedFilter;
        private Activity parentActivity;

		private Button applyButton;
		private Button cancelButton;
		
        private TextView tasksTab;
		private TextView resourcesTab;

		private ListView tasksListView;
		private ListView resourcesListView;
		private View rootView;

		#endregion

		#region Construction

		/// <summary>
		/// Reads file.ActiveViewData and its Filter here, so the file needs an active view with a
		/// filter set before the dialog is constructed.
		/// </summary>
		public FilterMoreDialog(MPPFile file, Activity activity)
		{
			mFile = file;
			mType = file.ActiveViewData.ItemsType;
			mSelectedFilter = file.ActiveViewData.Filter.Name;

			taskFiltersNames = new ArrayList();
			resourceFiltersNames = new ArrayList();
            parentActivity = activity;
		}

		#endregion

		#region Public Methods

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			if (!Application.IsTablet)
			{
				// Phones get a theme given by a resource id; tablets keep the default dialog
				// style.
				this.SetStyle(Android.App.DialogFragmentStyle.Normal, 16973833);
            }
		}
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.dialog_filter_more_tablet, container, false);
                // Done before the view is returned, while the dialog window can still take a
                // feature request.
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                
                // Make dialog background transparent
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            }
            else
            {
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                
                // Make dialog background transparent
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                // On phones the window draws its own system bar backgrounds and colours the status
                // bar black on API 21 and above.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                if ((int)Build.VERSION.SdkInt >= 21)
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.black));
                // Replaces the transparent background set just above, so the phone dialog ends up
                // white.
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));
                rootView = inflater.Inflate(Resource.Layout.dialog_filter_more_phone, container, false);
            }

            // InitializeComponent has to run first, because ConstructList assigns adapters to the
            // list views it finds.
            InitializeComponent();
            ConstructList();
            // Initialize current selections
            if (mSelectedFilter != string.Empty)
            {
                if (mType == ClassType.Task)
                {
                    // When the name is not in the list, IndexOf returns -1 and Math.Max turns it
                    // into 0, so the first row is checked; that row is the "all" filter whenever
                    // ConstructList found one.
                    int tasksIndex = taskFiltersNames.IndexOf(mSelectedFilter);
                    tasksListView.SetItemChecked(System.Math.Max(tasksIndex, 0), true);
                }
                else
                {
                    int resourcesIndex = resourceFiltersNames.IndexOf(mSelectedFilter);
                    resourcesListView.SetItemChecked(System.Math.Max(resourcesIndex, 0), true);
                }
            }
            else
            {
                if (mType == ClassType.Task)
                {
                    tasksListView.SetItemChecked(0, true);
                }
                else
                {
                    resourcesListView.SetItemChecked(0, true);
                }
            }
            // Passing false means the English defaults from InitializeComponent stay unless the
            // app language differs from "En".
            SetLanguage(false);
            
            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
            {
                return;
            }
            if(Application.IsTablet)
            {
                // Uses the dimension width but caps it at the screen width, so the dialog never
                // gets wider than the display.
                int width = System.Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.tablet_dialog_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

		#endregion
		#region Private Methods

		/// <summary>
		/// Binds the controls of whichever layout was inflated and sets English default texts. It
		/// hooks up the click handlers and puts both lists in single-choice mode, then calls
		/// TabSwitchClick directly so the tab for mType is shown and Apply is enabled.
		/// </summary>
		private void InitializeComponent()
		{
			// Get Controls
			TextView title = rootView.FindViewById<TextView>(Resource.Id.titleTextView);
			title.Text = "Filters";

            if (Application.IsTablet)
            {
                TextView tabletDialogTitle = rootView.FindViewById<TextView>(Resource.Id.tabletFilterDialogTitle);
                tabletDialogTitle.Text = "More Filters";

                applyButton = rootView.FindViewById<Button>(Resource.Id.moreFilterDialogApplyButton);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.moreFilterDialogCancelButton);
            }
            else
            {
                TextView phoneDialogTitle = rootView.FindViewById<TextView>(Resource.Id.phoneFilterDialogTitle);
                phoneDialogTitle.Text = "More Filters";

                applyButton = rootView.FindViewById<Button>(Resource.Id.phoneFilterMoreDialogApplyButton);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.phoneFilterMoreDialogCancelButton);

            }
                    applyButton.Text = "Apply";
                    applyButton.Click += ApplyButtonClick;

                    cancelButton.Text = "Cancel";
                    cancelButton.Click += CancelButtonClick;

            tasksTab = rootView.FindViewById<TextView>(Resource.Id.tasksTab);
            tasksTab.Text = "Tasks";

            tasksTab.Click += TabSwitchClick;

            resourcesTab = rootView.FindViewById<TextView>(Resource.Id.resourcesTab);
            resourcesTab.Text = "Resources";

            resourcesTab.Click += TabSwitchClick;

            tasksListView = rootView.FindViewById<ListView>(Resource.Id.tasksFiltersList);
            tasksListView.Divider = null;
            tasksListView.ChoiceMode = ChoiceMode.Single;

            resourcesListView = rootView.FindViewById<ListView>(Resource.Id.resourcesFiltersList);
            resourcesListView.Divider = null;
            resourcesListView.ChoiceMode = ChoiceMode.Single;

			LinearLayout tasksLayout = rootView.FindViewById<LinearLayout>(Resource.Id.tasksLayout);
			LinearLayout resourcesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.resourcesLayout);

			// Initialize List Tabs
			if(mType == ClassType.Task)
			{
                TabSwitchClick(tasksTab, EventArgs.Empty);
            }
			else
			{
                TabSwitchClick(resourcesTab, EventArgs.Empty);
            }
		}

		/// <summary>
		/// Splits the file's filters by type, skipping names that are null or empty; every type
		/// except Resource goes to the task list. It then puts each list's "all" filter at the
		/// front and sorts the rest.
		/// </summary>
		private void ConstructList()
		{
			Filter allTasks = null;
            Filter allResources = null;

            taskFiltersNames.Clear();
            resourceFiltersNames.Clear();
			
			foreach(Filter f in mFile.Filters)
			{
				if(f.Name != null && f.Name != string.Empty)
				{	
					if(f.Type == ClassType.Resource)
					{
						resourceFiltersNames.Add(f.Name);

						// A filter with no rows counts as the "all" candidate. One with a
						// non-negative ID always replaces the current candidate, so the last such
						// filter wins. One with a negative ID is taken only while no candidate
						// exists. Example: filters X (ID -1) then Y (ID 2) give Y, while Y then X
						// still give Y.
						if(f.Rows.Count == 0)
						{
							if(f.ID >= 0)
							{
								allResources = f;
							}
							else if(allResources == null)
							{
								allResources = f;
							}
						}
					}
					else
					{
						taskFiltersNames.Add(f.Name);

						
						if(f.Rows.Count == 0)
						{
							if(f.ID >= 0)
							{
								allTasks = f;
							}
							else if(allTasks == null)
							{
								allTasks = f;
							}
						}
					}
				}
			}

			// The candidate's name is removed before sorting and inserted again at index 0
			// afterwards, so it stays in the first row no matter how NamesComparer orders the
			// names.
			if(allTasks != null)
			{
                taskFiltersNames.Remove(allTasks.Name);
			}
			if(allResources != null)
			{
                resourceFiltersNames.Remove(allResources.Name);
            }
			
			taskFiltersNames.Sort(new NamesComparer());
			resourceFiltersNames.Sort(new NamesComparer());
			
			if (allTasks != null)
			{
				taskFiltersNames.Insert(0, allTasks.Name);
			}
			if(allResources != null)
			{
				resourceFiltersNames.Insert(0, allResources.Name);
			}
			
			// Each adapter gets a string copy of the names in the same order, so row positions
			// still match the ArrayList indexes.
			CheckboxAdapter tasksAdapter = new CheckboxAdapter(parentActivity, taskFiltersNames.Select(s => (string)s).ToList());
			tasksListView.Adapter = tasksAdapter;

			CheckboxAdapter resourcesAdapter = new CheckboxAdapter(parentActivity, resourceFiltersNames.Select(s => (string)s).ToList());
			resourcesListView.Adapter = resourcesAdapter;
		}


		/// <summary>
		/// The sender is compared by reference with the two tab fields. The other layout is set
		/// Invisible, so it keeps its space.
		/// </summary>
		private void TabSwitchClick(object sender, EventArgs e)
		{
			LinearLayout tasksLayout = rootView.FindViewById<LinearLayout>(Resource.Id.tasksLayout);
			LinearLayout resourcesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.resourcesLayout);

			tasksLayout.Visibility = (sender == tasksTab ? ViewStates.Visible : ViewStates.Invisible);
			resourcesLayout.Visibility = (sender == resourcesTab ? ViewStates.Visible : ViewStates.Invisible);

			if(sender == tasksTab)
			{
                tasksTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.filter_more_dialog_seletected_tab);
                tasksTab.SetTextColor(Color.White);
                resourcesTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.filter_more_dialog_deseletected_resource_tab);
				resourcesTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.black));
			}
			else
			{
                tasksTab.Background = null;
                tasksTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.black));
                resourcesTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.filter_more_dialog_selected_resource_tab);
				resourcesTab.SetTextColor(Color.White);
			}

			// Apply is disabled while the visible tab is not the active item type, so only a
			// filter of the current view's type can be applied.
			if ( (mType == ClassType.Resource && sender == tasksTab) || (mType == ClassType.Task && sender == resourcesTab) )
            {
				applyButton.Enabled = false;
			}
			else
			{
				applyButton.Enabled = true;
			}
		}

		private void ApplyButtonClick(object sender, EventArgs e)
		{
            // If the license is below AdvancedViewer, nothing is applied and the dialog stays
            // open.
            if ((int)LicenseManager.LicenseMode < (int)LicenseManager.LicenseModes.AdvancedViewer)
            {
                return;
            }
            if (mType == ClassType.Task)
            {
                // On tablets the filter is applied only when the current submenu is a
                // ProjectSubMenuFragment; otherwise nothing changes, but the dialog still closes.
                if (AppActivity.TabletActivity != null)
                {
                    if (AppActivity.TabletActivity.ViewsScreen != null && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment != null && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment is ProjectSubMenuFragment)
                    {
                        (AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment as ProjectSubMenuFragment).SwitchToFilter(((CheckedTextView)tasksListView.GetItemAtPosition(tasksListView.CheckedItemPosition)).Text, null);
                    }
                }
                else
                {
                        // On phones, switching the filter is followed by re-sorting and
                        // re-filtering all items and then refreshing the screen.
                        AppActivity.PhoneActivity.SwitchToFilter(((CheckedTextView)tasksListView.GetItemAtPosition(tasksListView.CheckedItemPosition)).Text);
                    AppActivity.ResortRefilterAllItems();
                    AppActivity.PhoneActivity.RefreshScreen(false);
                }
            }
            else
            {
                if (AppActivity.TabletActivity != null)
                {
                    if (AppActivity.TabletActivity.ViewsScreen != null && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment != null && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment is ProjectSubMenuFragment)
                {
                        (AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment as ProjectSubMenuFragment).SwitchToFilter(((CheckedTextView)resourcesListView.GetItemAtPosition(resourcesListView.CheckedItemPosition)).Text, null);
                    }
                }
                else
                {
                    AppActivity.PhoneActivity.SwitchToFilter(((CheckedTextView)resourcesListView.GetItemAtPosition(resourcesListView.CheckedItemPosition)).Text);
                    AppActivity.ResortRefilterAllItems();
                    AppActivity.PhoneActivity.RefreshScreen(false);
                }
            }

            // Reached after either branch, so the dialog closes whether or not a filter was
            // actually switched.
            Dismiss();
		}

		private void CancelButtonClick(object sender, EventArgs e)
		{
			Dismiss();
		}
        /// <summary>
        /// The condition reduces to ByPass or a language other than "En". It needs rootView and the
        /// bound controls, so it works only after OnCreateView has run.
        /// </summary>
        public void SetLanguage(bool ByPass)
        {
            if (ByPass || (!ByPass && AppActivity.Language != "En"))
            {
                if (Application.IsTablet)
                {
                    TextView tabletDialogTitle = rootView.FindViewById<TextView>(Resource.Id.tabletFilterDialogTitle);
                    // The tablet and phone layouts each have their own title view, so the same key
                    // is written to whichever one is inflated.
                    tabletDialogTitle.Text = AppActivity.Internationalize("kFRMMoreFilters");
                }
                else
                {
                    TextView phoneDialogTitle = rootView.FindViewById<TextView>(Resource.Id.phoneFilterDialogTitle);
                    phoneDialogTitle.Text = AppActivity.Internationalize("kFRMMoreFilters");
                }
                TextView title = rootView.FindViewById<TextView>(Resource.Id.titleTextView);
                title.Text = AppActivity.Internationalize("kFRMMoreFilters_Filters");

                tasksTab.Text = AppActivity.Internationalize("kFRMTableMore_Task");

                resourcesTab.Text = AppActivity.Internationalize("kFRMTableMore_Resource");
                applyButton.Text = AppActivity.Internationalize("kApply");
                cancelButton.Text = AppActivity.Internationalize("kCancel");
            }
        }
		#endregion
	}
}
