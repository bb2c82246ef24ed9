/*
 * Shows a dialog that lists the open project file's named tables, split into task tables and
 * resource tables, and switches the active view to the one the user picks. The constructor
 * captures the file and its active view's item type and table name. OnCreateView then runs
 * InitializeComponent, which finds the widgets and wires the handlers, and ConstructList, which
 * fills the two lists. It then pre-checks the current table and applies translated texts.
 * TabSwitchClick shows one list at a time and keeps Apply enabled only on the tab that matches the
 * captured type. ApplyButtonClick hands the checked name to the tablet or phone activity.
 */
using System;
using System.Linq;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Java.Security;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ValdeTra.Support.Extensions;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Fragments.Tablet;
using ProjectViewer_android.Classes.Fragments.Tablet.SubMenus;
using AndroidX.Core.Content;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Fragment holding the state captured at construction, which is reused across each later
    /// callback.
    /// </summary>
    internal class MoreTablesDialog : DialogFragment
    {
        /// <summary>
        /// Sorted task table names, in the same order as the rows of the tasks list, so IndexOf on
        /// this list gives the row position to check.
        /// </summary>
        private ArrayList taskTablesNames;
        private ArrayList resourceTablesNames;
        private MPPFile mFile;
        /// <summary>
        /// Item type of the active view, captured once; it decides which tab opens first, which
        /// list Apply reads from, and when Apply is disabled.
        /// </summary>
        private ClassType mType;
        /// <summary>
        /// Table name of the active view, used to pre-check its row when the dialog opens.
        /// </summary>
        private string mSelectedTable;

        Activity parentActivity;
        Button applyButton;
        Button cancelButton;
        TextView tasksTab;
        TextView resourcesTab;
        ListView tasksListView;
        ListView resourcesListView;
        View rootView;

        public MoreTablesDialog(MPPFile file, Activity activity)
        {
            mFile = file;
            mType = file.ActiveViewData.ItemsType;
            mSelectedTable = file.ActiveViewData.TableName;
            taskTablesNames = new ArrayList();
            resourceTablesNames = new ArrayList();
            parentActivity = activity;
        }

        /// <summary>
        /// Runs before OnCreateView; on phones it applies a no-title-bar theme so the dialog is
        /// laid out with the mobile layout's own title row.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (!Application.IsTablet)
                SetStyle(Android.App.DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
        }

        public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Tablets use a transparent window around the MoreTablesDialog layout, and phones use
            // a white window with a coloured status bar around the mobile layout.
            if (Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.MoreTablesDialog, container, false);
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
            }
            else
            {
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                // SetStatusBarColor exists only from API level 21 onward, so older devices keep
                // the default status bar.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.myPrimaryColor));
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));
                rootView = inflater.Inflate(Resource.Layout.MoreTablesDialogMobile, container, false);
            }
            // InitializeComponent must run first, because ConstructList assigns adapters to list
            // views that it looks up, and checking a row needs the adapters in place.
            InitializeComponent();
            ConstructList();
            // When a table name was stored, the row with that name is checked in the list matching
            // the active type; otherwise the first row of that list is checked.
            if (mSelectedTable != string.Empty)
            {
                if (mType == ClassType.Task)
                {
                    int taskPos = taskTablesNames.IndexOf(mSelectedTable);
                    tasksListView.SetItemChecked(taskPos, true);
                }
                else
                {
                    int resourcePos = resourceTablesNames.IndexOf(mSelectedTable);
                    resourcesListView.SetItemChecked(resourcePos, true);
                }
            }
            else
            {
                if (mType == ClassType.Task)
                    tasksListView.SetItemChecked(0, true);
                else
                    resourcesListView.SetItemChecked(0, true);
            }

            // Runs after InitializeComponent so translated texts replace the hard-coded English
            // defaults set there.
            SetLanguage(false);
            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();
            // safety check
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // Clamps the tablet dialog to the smaller of the screen width and
                // dialog_max_width; for example, a 2560-pixel screen with a 900-pixel limit gives
                // a 900-pixel-wide dialog, while the height wraps its content.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_max_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        /// <summary>
        /// Tablet and mobile layouts use different ids for the title and buttons, so those views
        /// are looked up per layout. The tab and list ids are shared. It finishes by opening the
        /// tab that matches the active item type.
        /// </summary>
        private void InitializeComponent()
        {
            if (Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.MoreTablesDialog_Title).Text = "More Tables";
                applyButton = rootView.FindViewById<Button>(Resource.Id.MoreTablesDialog_ApplyButton);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.MoreTablesDialog_CancelButton);
            }
            else
            {
                rootView.FindViewById<TextView>(Resource.Id.DialogLayoutMobile_Title).Text = "More Tables";
                applyButton = rootView.FindViewById<Button>(Resource.Id.DialogLayoutMobile_RightBtn);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.DialogLayoutMobile_LeftBtn);
            }

            rootView.FindViewById<TextView>(Resource.Id.MoreTablesDialog_TablesTitle).Text = "Tables";

            applyButton.Text = "Apply"; 
            applyButton.Click += ApplyButtonClick;
            cancelButton.Text = "Cancel"; 
            cancelButton.Click += CancelButtonClick;

            tasksTab = rootView.FindViewById<TextView>(Resource.Id.MoreTablesDialog_TasksTab);
            resourcesTab = rootView.FindViewById<TextView>(Resource.Id.MoreTablesDialog_ResourcesTab);
            tasksTab.Text = "Tasks";
            resourcesTab.Text = "Resources";
            tasksTab.Click += TabSwitchClick;
            resourcesTab.Click += TabSwitchClick;
            tasksListView = rootView.FindViewById<ListView>(Resource.Id.MoreTablesDialog_TasksListView);
            tasksListView.Divider = null;
            tasksListView.ChoiceMode = ChoiceMode.Single;
            resourcesListView = rootView.FindViewById<ListView>(Resource.Id.MoreTablesDialog_ResourcesListView);
            resourcesListView.Divider = null;
            resourcesListView.ChoiceMode = ChoiceMode.Single;
            LinearLayout tasksLayout = rootView.FindViewById<LinearLayout>(Resource.Id.MoreTablesDialog_TaskListLayout);
            LinearLayout resourcesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.MoreTablesDialog_ResourceListLayout);

            if (mType == ClassType.Task)
                TabSwitchClick(tasksTab, EventArgs.Empty);
            else
                TabSwitchClick(resourcesTab, EventArgs.Empty);
        }

        /// <summary>
        /// Splits the file's tables by ResourceFlag, skipping null or empty names. It sorts each
        /// group with NamesComparer and wraps each group in a CheckboxAdapter. Clearing first keeps
        /// a repeated call from duplicating rows.
        /// </summary>
        private void ConstructList()
        {
            taskTablesNames.Clear();
            resourceTablesNames.Clear();

            foreach (Table table in mFile.Tables)
            {
                if (table.Name != null && table.Name != String.Empty)
                    if (table.ResourceFlag)
                        resourceTablesNames.Add(table.Name);
                    else
                        taskTablesNames.Add(table.Name);
            }

            taskTablesNames.Sort(new NamesComparer());
            resourceTablesNames.Sort(new NamesComparer());

            var tasksAdapter = new CheckboxAdapter(parentActivity, taskTablesNames.Select(s => (string)s).ToList());
            tasksListView.Adapter = tasksAdapter;
                
            var resourceAdapter = new CheckboxAdapter(parentActivity, resourceTablesNames.Select(s => (string)s).ToList());
            resourcesListView.Adapter = resourceAdapter;
        }

        /// <summary>
        /// Shows the layout of the tapped tab and hides the other with Invisible rather than Gone,
        /// then swaps the selected and unselected tab drawables and text colours.
        /// </summary>
        private void TabSwitchClick(object sender, EventArgs e)
        {
            LinearLayout tasksLayout = rootView.FindViewById<LinearLayout>(Resource.Id.MoreTablesDialog_TaskListLayout);
            LinearLayout resourcesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.MoreTablesDialog_ResourceListLayout);

            tasksLayout.Visibility = sender == tasksTab ? ViewStates.Visible : ViewStates.Invisible;

            resourcesLayout.Visibility = sender == resourcesTab ? ViewStates.Visible : ViewStates.Invisible;

            if (sender == tasksTab)
            {
                tasksTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.tab_left_selected);
                tasksTab.SetTextColor(Color.White);
                resourcesTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.tab_right_unselected);
                resourcesTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.myPrimaryColor));
            }
            else
            {
                tasksTab.Background = null;
                tasksTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.myPrimaryColor));
                resourcesTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.tab_right_selected);
                resourcesTab.SetTextColor(Color.White);
            }

            // Apply is enabled only when the visible tab matches the active item type, because
            // ApplyButtonClick reads only from the list of that type. For example, with a task
            // view open, tapping Resources disables Apply.
            if ((mType == ClassType.Resource && sender == tasksTab) || (mType == ClassType.Task && sender == resourcesTab))
                applyButton.Enabled = false;
            else
                applyButton.Enabled = true;
        }

        /// <summary>
        /// Below the AdvancedViewer license mode the click does nothing and the dialog stays open.
        /// Otherwise the text of the checked row in the list for the active type is passed to
        /// SwitchToTable, and the dialog closes.
        /// </summary>
        private void ApplyButtonClick(object sender, EventArgs e)
        {
            if (LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer)
                return;
            if (mType == ClassType.Task)
            {

                if (Application.IsTablet)
                {

                    // On tablets the switch happens only when the views screen's current submenu
                    // is a ProjectSubMenuFragment; in any other case the dialog just closes.
                    if (AppActivity.TabletActivity.ViewsScreen != null && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment != null
                        && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment is ProjectSubMenuFragment)
                        (AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment as ProjectSubMenuFragment).SwitchToTable(((TextView)(tasksListView.GetItemAtPosition(tasksListView.CheckedItemPosition) as Android.Widget.CheckedTextView)).Text, null);

                }
                else
                {
                    AppActivity.PhoneActivity.SwitchToTable(((TextView)(tasksListView.GetItemAtPosition(tasksListView.CheckedItemPosition) as Android.Widget.CheckedTextView)).Text);
                }

            }
            else
            {
                if (Application.IsTablet)
                {

                    if (AppActivity.TabletActivity.ViewsScreen != null && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment != null
                        && AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment is ProjectSubMenuFragment)
                        (AppActivity.TabletActivity.ViewsScreen.CurrentSubmenuFragment as ProjectSubMenuFragment).SwitchToTable(((TextView)(resourcesListView.GetItemAtPosition(resourcesListView.CheckedItemPosition) as Android.Widget.CheckedTextView)).Text, null);

                }
                else
                {
                    AppActivity.PhoneActivity.SwitchToTable(((TextView)(resourcesListView.GetItemAtPosition(resourcesListView.CheckedItemPosition) as Android.Widget.CheckedTextView)).Text);
                }
            }
            Dismiss();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        /// <summary>
        /// Replaces the dialog texts with translated strings when ByPass is true, or, without
        /// ByPass, when the app language is not "En"; English keeps the defaults from
        /// InitializeComponent.
        /// </summary>
        public void SetLanguage(bool ByPass)
        {
            if (ByPass || (!ByPass && AppActivity.Language != "En"))
            {
                if (Application.IsTablet)
                    rootView.FindViewById<TextView>(Resource.Id.MoreTablesDialog_Title).Text = AppActivity.Internationalize("kTableMore");
                else
                    rootView.FindViewById<TextView>(Resource.Id.DialogLayoutMobile_Title).Text = AppActivity.Internationalize("kTableMore");

                rootView.FindViewById<TextView>(Resource.Id.MoreTablesDialog_TablesTitle).Text = AppActivity.Internationalize("kFRMTableMore_Tables");

                tasksTab.Text = AppActivity.Internationalize("kFRMTableMore_Task");
                resourcesTab.Text = AppActivity.Internationalize("kFRMTableMore_Resource");
                applyButton.Text = AppActivity.Internationalize("kApply");
                cancelButton.Text = AppActivity.Internationalize("kCancel");
            }
        }
    }
}
