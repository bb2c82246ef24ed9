/*
 * Shows a phone menu of view options and sends each button to a follow-up popover or dialog that
 * changes the open project's active view data. OnCreateView inflates the layout and wires the
 * click handlers through SetupCallbacks. It then enables buttons by the current view and the
 * selected column, and sets localized labels. Each handler builds PopoverDialog items whose
 * callbacks write sort, filter, outline, table, column or zoom settings into AppActivity's shared
 * state and then resort or refresh the screen. Most handlers show their follow-up and then dismiss
 * this menu. Gated actions compare LicenseManager.LicenseMode, or the button's Locked flag, before
 * changing anything, and show the subscriptions banner instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;


using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Dialogs.Filter;
using ProjectViewer_android.Classes.Fragments.Phone.Dialogs;
using ProjectViewer_android.Classes.Fragments.Phone.Content;
using ProjectViewer_android.Classes.Views;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;

using Velvario.Web;
using ValdeTra.Mpp;
using Android.Graphics.Drawables;

namespace ProjectViewer_android.Classes.Fragments.Phone.Dialogs
{
    /// <summary>
    /// Keeps no project state of its own: every setting it reads or writes lives in AppActivity
    /// static members and the active view data, so a fresh instance reflects the current project
    /// each time it is shown.
    /// </summary>
    public class MoreOptionsDialog : DialogFragment
    {
        /// <summary>
        /// Sort and outline are plain Buttons. The rest are LockableButtons. The filter, table and
        /// timescale handlers read their RequiredLicense, and the hide handler reads Locked.
        /// </summary>
        private Android.Widget.Button sortBtn;
        private LockableButton filterBtn;
        private Android.Widget.Button outlineBtn;
        private LockableButton tableBtn;
        private LockableButton insertColumnBtn;
        private LockableButton hideColumnBtn;
        private LockableButton timescaleBtn;
        private LockableButton projectInformationBtn;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the DialogFragment places the returned view into its
            // own dialog window.
            var view = inflater.Inflate(Resource.Layout.moreOptionsDialog, container, false);
            // The window feature is requested here, before the fragment's view becomes the
            // dialog's content, which Android requires for RequestWindowFeature to take effect.
            Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
            // A transparent window background lets the layout's own background show instead of the
            // default dialog frame.
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            sortBtn = view.FindViewById<Button>(Resource.Id.sort);
            filterBtn = view.FindViewById<LockableButton>(Resource.Id.filter);
            outlineBtn = view.FindViewById<Button>(Resource.Id.outline);
            tableBtn = view.FindViewById<LockableButton>(Resource.Id.table);
            insertColumnBtn = view.FindViewById<LockableButton>(Resource.Id.insertColumn);
            hideColumnBtn = view.FindViewById<LockableButton>(Resource.Id.hideColumn);
            timescaleBtn = view.FindViewById<LockableButton>(Resource.Id.timescale);
            projectInformationBtn = view.FindViewById<LockableButton>(Resource.Id.projectInformation);

            // Handlers are attached before the enabled states are set. Android does not deliver
            // clicks to a disabled button, so entries turned off below never reach their handlers.
            SetupCallbacks();

            // enabled views
            switch (AppActivity.PhoneActivity.ViewsScreen.CurrentView)
            {
                // Each case decides which menu entries apply to the current view. Insert, hide and
                // project information are not touched by this switch. A freshly inflated layout is
                // used on every creation, so an unset button keeps the layout's initial state.
                case ViewsFragment.Views.AllTasks:
                    outlineBtn.Enabled = false;
                    sortBtn.Enabled = false;
                    filterBtn.Enabled = false;
                    tableBtn.Enabled = false;
                    timescaleBtn.Enabled = false;
                    break;
                // Calendar and GanttChart leave timescaleBtn unset, so it keeps whatever enabled
                // state the layout gives it.
                case ViewsFragment.Views.Calendar:
                    outlineBtn.Enabled = false;
                    sortBtn.Enabled = true;
                    filterBtn.Enabled = true;
                    tableBtn.Enabled = false;
                    break;
                case ViewsFragment.Views.GanttChart:
                    outlineBtn.Enabled = true;
                    sortBtn.Enabled = true;
                    filterBtn.Enabled = true;
                    tableBtn.Enabled = true;
                    break;
                case ViewsFragment.Views.ResourceSheet:
                    outlineBtn.Enabled = false;
                    sortBtn.Enabled = true;
                    filterBtn.Enabled = true;
                    tableBtn.Enabled = true;
                    timescaleBtn.Enabled = false;
                    break;
                case ViewsFragment.Views.TaskSheet:
                    outlineBtn.Enabled = true;
                    sortBtn.Enabled = true;
                    filterBtn.Enabled = true;
                    tableBtn.Enabled = true;
                    timescaleBtn.Enabled = false;
                    break;
                // The network diagram allows filtering and table choice but neither sorting nor
                // outline levels.
                case ViewsFragment.Views.NetworkDiagram:
                    outlineBtn.Enabled = false;
                    sortBtn.Enabled = false;
                    filterBtn.Enabled = true;
                    tableBtn.Enabled = true;
                    timescaleBtn.Enabled = false;
                    break;
                // Both usage views, like GanttChart, enable the outline, sort, filter and table
                // entries. Of all the cases, only these two set timescale to true.
                case ViewsFragment.Views.TaskUsage:
                    outlineBtn.Enabled = true;
                    sortBtn.Enabled = true;
                    filterBtn.Enabled = true;
                    tableBtn.Enabled = true;
                    timescaleBtn.Enabled = true;
                    break;
                case ViewsFragment.Views.ResourceUsage:
                    outlineBtn.Enabled = true;
                    sortBtn.Enabled = true;
                    filterBtn.Enabled = true;
                    tableBtn.Enabled = true;
                    timescaleBtn.Enabled = true;
                    break;
                // Any view not listed disables all five view-dependent entries.
                default:
                    outlineBtn.Enabled = false;
                    sortBtn.Enabled = false;
                    filterBtn.Enabled = false;
                    tableBtn.Enabled = false;
                    timescaleBtn.Enabled = false;
                    break;
            }

            // insert/hide column
            insertColumnBtn.Enabled = (AppActivity.appActivity.ColumnSelected < 0) ? false : true;
            // A negative ColumnSelected means no column is chosen, and the hide entry follows the
            // same rule as the insert entry above it.
            hideColumnBtn.Enabled = (AppActivity.appActivity.ColumnSelected < 0) ? false : true;

            // The selected index is shifted by one to address Table.Columns, the same offset the
            // insert and hide handlers use, so this check matches theirs. Example: ColumnSelected
            // 2 gives index 3, and with a 3-column table both buttons are disabled because 3 is
            // not below 3.
            int columnBefore = AppActivity.appActivity.ColumnSelected + 1;
            Table table = AppActivity.MPPFile.ActiveViewData.Table;
            // This only disables; it never re-enables a button already turned off by the
            // negative-selection check.
            if (columnBefore < 0 || columnBefore >= AppActivity.MPPFile.ActiveViewData.Table.Columns.Count)
            {
                insertColumnBtn.Enabled = false;
                hideColumnBtn.Enabled = false;
            }

            // Labels replace whatever text the layout supplied, so they follow the app's
            // localization keys.
            SetLanguage();

            return view;
        }

        /// <summary>
        /// Each handler is removed before it is added. Removing an unsubscribed handler does
        /// nothing in C#, and this keeps one subscription per button if the method runs again, so a
        /// tap never fires a handler twice.
        /// </summary>
        private void SetupCallbacks()
        {
            sortBtn.Click -= SortBtn_Click;
            sortBtn.Click += SortBtn_Click;

            filterBtn.Click -= FilterBtn_Click;
            filterBtn.Click += FilterBtn_Click;

            outlineBtn.Click -= OutlineBtn_Click;
            outlineBtn.Click += OutlineBtn_Click;

            tableBtn.Click -= TableBtn_Click;
            tableBtn.Click += TableBtn_Click;

            insertColumnBtn.Click -= InsertColumnBtn_Click;
            insertColumnBtn.Click += InsertColumnBtn_Click;

            hideColumnBtn.Click -= HideColumnBtn_Click;
            hideColumnBtn.Click += HideColumnBtn_Click;

            timescaleBtn.Click -= TimescaleBtn_Click;
            timescaleBtn.Click += TimescaleBtn_Click;

            projectInformationBtn.Click -= ProjectInformationBtn_Click;
            projectInformationBtn.Click += ProjectInformationBtn_Click;
        }

        /// <summary>
        /// Every label is looked up through AppActivity.Internationalize with a fixed key, and the
        /// same lookup supplies the popover titles in the handlers below.
        /// </summary>
        private void SetLanguage()
        {
            sortBtn.Text = AppActivity.Internationalize("kProject_Sort");
            filterBtn.Text = AppActivity.Internationalize("kFRMOrganizer_Filters");
            outlineBtn.Text = AppActivity.Internationalize("kProject_Outline");
            tableBtn.Text = AppActivity.Internationalize("kFRMOrganizer_Tables");
            insertColumnBtn.Text = AppActivity.Internationalize("kFormat_Insert");
            hideColumnBtn.Text = AppActivity.Internationalize("kFormat_Hide");
            timescaleBtn.Text = AppActivity.Internationalize("kFormat_Timescale");
            projectInformationBtn.Text = AppActivity.Internationalize("kProject_Information");
        }

        /// <summary>
        /// Toggles the first sort key on the active view data. Choosing a different column makes it
        /// the key in ascending order, and choosing the current column flips its direction.
        /// Example: key 35 ascending, tap 35 gives descending, tap 35 again gives ascending, and
        /// tap 36 gives 36 ascending. Only the first criterion changes, and the caller must resort
        /// afterwards.
        /// </summary>
        private static void SortBy(int column)
        {
            // Current column already descending: the key returns to ascending.
            if (AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == column && !AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
            {
                AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = column;
                AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
            }
            else if (AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 != column)
            {
                // A different column always starts ascending, whatever the previous direction was.
                AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 = column;
                AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = true;
            }
            else
            {
                // Reached only when the column is current and ascending, so it flips to
                // descending.
                AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending = false;
            }
        }

        /// <summary>
        /// Picks the icon shown beside a quick sort entry. The current first sort key gets the
        /// "top" arrow when ascending and the "bottom" arrow when descending. Every other column
        /// gets the two-way arrow.
        /// </summary>
        private static Drawable GetSortIcon(int column)
        {
            if (AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1 == column)
                if (AppActivity.MPPFile.ActiveViewData.Sort_Criteria_1_Ascending)
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_arrowblacktop);
                else
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_arrowblackbottom);
            else
                return AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_arrow_top_bottom);
        }

        /// <summary>
        /// Builds the sort popover. Resource views get two quick keys and every other view gets
        /// five, followed in both cases by the full sort dialog. Each quick entry calls SortBy,
        /// then ResortRefilterAllItems, then RefreshScreen, so the redraw comes after the data has
        /// been reordered.
        /// </summary>
        private void SortBtn_Click(object sender, EventArgs e)
        {
            List<PopoverDialog.Item> sortOptions = new List<PopoverDialog.Item>();
            // Resource views pass their own column ids. The same label key kFRMSort_ByCost passes
            // 12 here but 5 for task views, so the id, not the label, decides what is sorted.
            if (AppActivity.PhoneActivity.ViewsScreen.CurrentView == ViewsFragment.Views.ResourceSheet ||
                AppActivity.PhoneActivity.ViewsScreen.CurrentView == ViewsFragment.Views.ResourceUsage)
            {
                // Icons are computed once, when the popover is built, from the sort state at that
                // moment. The entry then closes the popover on tap, so a stale icon is never left
                // showing.
                sortOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMSort_ByName"),
                    icon = GetSortIcon(1),
                    onClick = (popoverDialog, item) =>
                    {
                        popoverDialog.Dismiss();
                        SortBy(1);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                });

                sortOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMSort_ByCost"),
                    icon = GetSortIcon(12),
                    onClick = (popoverDialog, item) =>
                    {
                        popoverDialog.Dismiss();
                        SortBy(12);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                });
            }
            else
            {
                // Task and other non-resource views offer start, finish, priority, cost and ID as
                // quick keys, in that order.
                sortOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMSort_ByStart"),
                    icon = GetSortIcon(35),
                    onClick = (popoverDialog, item) =>
                    {
                        popoverDialog.Dismiss();
                        SortBy(35);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                });

                sortOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMSort_ByFinish"),
                    icon = GetSortIcon(36),
                    onClick = (popoverDialog, item) =>
                    {
                        popoverDialog.Dismiss();
                        SortBy(36);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                });

                sortOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMSort_ByPriority"),
                    icon = GetSortIcon(25),
                    onClick = (popoverDialog, item) =>
                    {
                        popoverDialog.Dismiss();
                        SortBy(25);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                });

                sortOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMSort_ByCost"),
                    icon = GetSortIcon(5),
                    onClick = (popoverDialog, item) =>
                    {
                        popoverDialog.Dismiss();
                        SortBy(5);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                });

                sortOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMSort_ByID"),
                    icon = GetSortIcon(23),
                    onClick = (popoverDialog, item) =>
                    {
                        popoverDialog.Dismiss();
                        SortBy(23);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                });
            }

            // The full sort dialog entry is added last in every view. It sets requiredLicense to
            // AdvancedViewer, while the quick entries leave requiredLicense unset.
            sortOptions.Add(new PopoverDialog.Item()
            {
                id = "",
                name = AppActivity.Internationalize("kFRMSort"),
                icon = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_arrow_top_bottom),
                onClick = (popoverDialog, item) =>
                {
                    popoverDialog.Dismiss();
                    var dialog = new SortByDialog(AppActivity.MPPFile, AppActivity.PhoneActivity);
                    dialog.Show(AppActivity.PhoneActivity.FragmentManager, "Task Sort By Dialog");
                },
                requiredLicense = LicenseManager.LicenseModes.AdvancedViewer
            });

            // The popover's license argument is LicenseModes.Free here, whereas the filter, table
            // and timescale popovers pass their button's RequiredLicense.
            new PopoverDialog(AppActivity.PhoneActivity, AppActivity.Internationalize("kFRMSort_Sort"), sortOptions.ToArray(), LicenseManager.LicenseModes.Free, false).Show(FragmentManager, null);
            Dismiss();
        }

        /// <summary>
        /// Builds the filter popover with one entry per filter from the activity's resource or task
        /// filter collection, chosen by the current view, plus a trailing entry for more filters.
        /// </summary>
        private void FilterBtn_Click(object sender, EventArgs e)
        {
            List<PopoverDialog.Item> filterOptions = new List<PopoverDialog.Item>();

            // The two toggle images are shared by every entry. Only the filter that is currently
            // active gets the "on" image.
            Drawable selectedImage = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.toggleOn);
            Drawable unselectedImage = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.toggleOff);

            IList<global::ValdeTra.Mpp.Filter> filters;
            if (AppActivity.PhoneActivity.ViewsScreen.CurrentView == ViewsFragment.Views.ResourceSheet ||
                AppActivity.PhoneActivity.ViewsScreen.CurrentView == ViewsFragment.Views.ResourceUsage)
                filters = AppActivity.PhoneActivity.resourceFilters.Values;
            else
                filters = AppActivity.PhoneActivity.taskFilters.Values;

            foreach (global::ValdeTra.Mpp.Filter filter in filters)
            {
                // The object casts force a reference comparison, so an entry is marked only when
                // it is the very Filter instance stored on the active view data, not merely one
                // with the same name.
                Drawable image = ((object)filter == (object)AppActivity.MPPFile.ActiveViewData.Filter) ? selectedImage : unselectedImage;

                // The lambda captures the foreach variable. Since C# 5 each iteration has its own
                // variable, so every entry applies its own filter rather than the last one.
                PopoverDialog.OnClick onClickAction = (popoverDialog, item) =>
                {
                    // Filters that request values open FilterValuesDialog to collect them, instead
                    // of being applied directly.
                    if (filter.RequestValues)
                    {
                        FilterValuesDialog dialog = new FilterValuesDialog(new FilterValues(filter, AppActivity.MPPFile), AppActivity.PhoneActivity, false);
                        dialog.Show(AppActivity.PhoneActivity.FragmentManager, null);
                        popoverDialog.Dismiss();
                    }
                    else
                    {
                        // Enum order is compared here: a license mode ranking below the filter
                        // button's requirement closes this menu and shows the subscriptions banner
                        // instead of applying the filter.
                        if (LicenseManager.LicenseMode < filterBtn.RequiredLicense)
                        {
                            Dismiss();
                            SubscriptionsBannerDialog.Show();
                            return;
                        }

                        // Both the Filter object and its name are stored before refiltering. The
                        // next time this popover is built, the reference check above marks this
                        // entry as active.
                        AppActivity.MPPFile.ActiveViewData.Filter = filter;
                        AppActivity.MPPFile.ActiveViewData.FilterName = filter.Name;
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen();
                        popoverDialog.Dismiss();
                    }
                };

                filterOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = filter.Name,
                    icon = image,
                    onClick = onClickAction
                });
            }

            // The "more filters" entry always shows the "off" image and opens FilterMoreDialog on
            // the project file.
            filterOptions.Add(new PopoverDialog.Item()
            {
                id = "",
                name = AppActivity.Internationalize("kFRMMoreFilters"),
                icon = unselectedImage,
                onClick = (popoverDialog, item) =>
                {
                    popoverDialog.Dismiss();
                    FilterMoreDialog dialog = new FilterMoreDialog(AppActivity.MPPFile, AppActivity.PhoneActivity);
                    dialog.Show(AppActivity.PhoneActivity.FragmentManager, null);
                }
            });

            // The popover receives filterBtn.RequiredLicense, the same value the entries compare
            // against before applying a filter.
            new PopoverDialog(AppActivity.PhoneActivity, AppActivity.Internationalize("kFRMFilter"), filterOptions.ToArray(), filterBtn.RequiredLicense, false).Show(FragmentManager, null);
            Dismiss();
        }

        /// <summary>
        /// Builds a popover of outline levels 1 to 3. When the current view fragment implements
        /// IPclView, an entry asks that view's screen control to show the level. Otherwise it calls
        /// the shared Utils.ShowOutlineLevel and refreshes only when that returns true.
        /// </summary>
        private void OutlineBtn_Click(object sender, EventArgs e)
        {
            List<PopoverDialog.Item> levels = new List<PopoverDialog.Item>();

            Drawable unselectedImage = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.radiounselected);
            Drawable selectedImage = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.radioselected);

            // Each level entry repeats the same body with a different number. The level appears
            // both in the label suffix and in the ShowLevel or ShowOutlineLevel argument, so the
            // two must be changed together.
            levels.Add(new PopoverDialog.Item()
            {
                id = "",
                name = AppActivity.Internationalize("TASK_OUTLINE_LEVEL") + " 1",
                icon = selectedImage,
                onClick = (popoverDialog, item) =>
                {
                    // The fragment is read when the entry is tapped, not when the popover is
                    // built, so it reflects whichever view is showing at that moment.
                    Fragment fragment = AppActivity.CurrentViewFragment;

                    if (fragment is IPclView)
                    {
                        IPclView view = fragment as IPclView;
                        // The cast result and Controller are both checked, and GetScreenControl
                        // may yield null through the conditional call. In any of these cases
                        // nothing changes, but the popover still closes.
                        if (view != null && view.Controller != null)
                            view.Controller.GetScreenControl()?.ShowLevel(1);
                    } else if (global::Velvario.Web.Utils.ShowOutlineLevel(AppActivity.MPPFile, 1))
                        AppActivity.PhoneActivity.RefreshScreen();

                    popoverDialog.Dismiss();
                }
            });

            levels.Add(new PopoverDialog.Item()
            {
                id = "",
                name = AppActivity.Internationalize("TASK_OUTLINE_LEVEL") + " 2",
                icon = selectedImage,
                onClick = (popoverDialog, item) =>
                {
                    Fragment fragment = AppActivity.CurrentViewFragment;

                    if (fragment is IPclView)
                    {
                        IPclView view = fragment as IPclView;
                        if (view != null && view.Controller != null)
                            view.Controller.GetScreenControl()?.ShowLevel(2);
                    }
                    else if (global::Velvario.Web.Utils.ShowOutlineLevel(AppActivity.MPPFile, 2))
                        AppActivity.PhoneActivity.RefreshScreen();

                    popoverDialog.Dismiss();
                }
            });

            levels.Add(new PopoverDialog.Item()
            {
                id = "",
                name = AppActivity.Internationalize("TASK_OUTLINE_LEVEL") + " 3",
                icon = selectedImage,
                onClick = (popoverDialog, item) =>
                {
                    Fragment fragment = AppActivity.CurrentViewFragment;

                    if (fragment is IPclView)
                    {
                        IPclView view = fragment as IPclView;
                        if (view != null && view.Controller != null)
                            view.Controller.GetScreenControl()?.ShowLevel(3);
                    }
                    else if (global::Velvario.Web.Utils.ShowOutlineLevel(AppActivity.MPPFile, 3))
                        AppActivity.PhoneActivity.RefreshScreen();

                    popoverDialog.Dismiss();
                }
            });

            // Like sort, outline passes Free as the popover's license argument. outlineBtn is a
            // plain Button and has no RequiredLicense to pass.
            new PopoverDialog(AppActivity.PhoneActivity, AppActivity.Internationalize("kProject_Outline"), levels.ToArray(), LicenseManager.LicenseModes.Free, false).Show(FragmentManager, null);
            Dismiss();
        }

        /// <summary>
        /// Builds the table popover with one entry per table from the activity's resource or task
        /// table collection, plus a "more tables" entry. All entries share the same icon.
        /// </summary>
        private void TableBtn_Click(object sender, EventArgs e)
        {
            List<PopoverDialog.Item> tableOptions = new List<PopoverDialog.Item>();
            Drawable image = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_newtable);
            IList<Table> tables;

            // Resource views list resource tables; every other view lists task tables.
            if (AppActivity.PhoneActivity.ViewsScreen.CurrentView == ViewsFragment.Views.ResourceSheet ||
                AppActivity.PhoneActivity.ViewsScreen.CurrentView == ViewsFragment.Views.ResourceUsage)
                tables = AppActivity.PhoneActivity.resourceTables.Values;
            else
                tables = AppActivity.PhoneActivity.taskTables.Values;

            foreach (Table table in tables)
            {
                PopoverDialog.OnClick onClickAction = (popoverDialog, item) =>
                {
                    // The license check runs when an entry is tapped. A lower license mode closes
                    // this menu and shows the subscriptions banner instead of switching tables.
                    if (LicenseManager.LicenseMode < tableBtn.RequiredLicense)
                    {
                        Dismiss();
                        SubscriptionsBannerDialog.Show();
                        return;
                    }

                    popoverDialog.Dismiss();
                    // The table is switched by name through the activity rather than by assigning
                    // ActiveViewData.Table here.
                    AppActivity.PhoneActivity.SwitchToTable(table.Name);
                };

                tableOptions.Add(new PopoverDialog.Item()
                {
                    id = "",
                    name = table.Name,
                    icon = image,
                    onClick = onClickAction,
                });
            }

            // The "more tables" entry has no license check of its own. It opens MoreTablesDialog
            // on the project file through the activity's FragmentManager.
            tableOptions.Add(new PopoverDialog.Item()
            {
                id = "",
                name = AppActivity.Internationalize("kTableMore"),
                icon = image,
                onClick = (popoverDialog, item) =>
                {
                    popoverDialog.Dismiss();
                    MoreTablesDialog dialog = new MoreTablesDialog(AppActivity.MPPFile, AppActivity.PhoneActivity);
                    dialog.Show(AppActivity.PhoneActivity.FragmentManager, "MoreTables Dialog");
                },
            });

            // The popover receives tableBtn.RequiredLicense, the same value each table entry
            // compares against.
            new PopoverDialog(AppActivity.PhoneActivity, AppActivity.Internationalize("kTable"), tableOptions.ToArray(), tableBtn.RequiredLicense, false).Show(FragmentManager, null);
            Dismiss();
        }

        /// <summary>
        /// Closes the menu first, then works out the insertion point the same way OnCreateView did,
        /// rather than relying on the button's enabled state. An index outside the column list
        /// returns without showing anything.
        /// </summary>
        private void InsertColumnBtn_Click(object sender, EventArgs e)
        {
            Dismiss();
            int columnBefore = AppActivity.appActivity.ColumnSelected + 1;
            Table table = AppActivity.MPPFile.ActiveViewData.Table;
            if (columnBefore < 0 || columnBefore >= AppActivity.MPPFile.ActiveViewData.Table.Columns.Count)
                return;

            // The column at ColumnSelected + 1 goes to InsertColumnDialog. Example: ColumnSelected
            // 0 passes Columns[1].
            Column column = (Column)table.Columns[columnBefore];

            var dialog = new InsertColumnDialog(table, column, true, AppActivity.MPPFile, AppActivity.PhoneActivity);
            dialog.Show(AppActivity.PhoneActivity.FragmentManager, "InsertColumn Dialog");
        }

        private void HideColumnBtn_Click(object sender, EventArgs e)
        {
            // Locked is checked before anything else, so a locked button closes the menu and shows
            // the subscriptions banner without touching the table.
            if (hideColumnBtn.Locked)
            {
                Dismiss();
                SubscriptionsBannerDialog.Show();
                return;
            }

            // Uses the same +1 offset as the insert path, so ColumnSelected 0 removes Columns[1].
            int columnToRemove = AppActivity.appActivity.ColumnSelected + 1;
            Table table = AppActivity.MPPFile.ActiveViewData.Table;
            // A column is removed only when the table has more than two columns, so a two-column
            // table keeps both. A negative index is skipped.
            if (AppActivity.MPPFile.ActiveViewData.Table.Columns.Count > 2 && columnToRemove >= 0)
            {
                table.Columns.RemoveAt(columnToRemove);
                AppActivity.PhoneActivity.RefreshScreen();
            }

            // Dismiss runs whether or not a column was removed, and after the refresh when one
            // was.
            Dismiss();
        }

        /// <summary>
        /// Builds six zoom presets. Each one measures the views screen's visible rectangle when
        /// tapped, passes ZoomWidth of it to the shared Utils.ZoomTo along with a preset number,
        /// and then refreshes. Some presets pass null for the last two string arguments, and others
        /// pass explicit strings such as "Week(s)" and "2".
        /// </summary>
        private void TimescaleBtn_Click(object sender, EventArgs e)
        {
            List<PopoverDialog.Item> timescaleOptions = new List<PopoverDialog.Item>();

            timescaleOptions.Add(
                new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMZoom_Week"),
                    icon = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_zoom_week),
                    onClick = (popoverDialog, item) =>
                    {
                        // The rectangle is filled by GetGlobalVisibleRect at tap time. It is only
                        // used by ZoomWidth as a fallback when the chart panel has no width yet.
                        Android.Graphics.Rect r = new Android.Graphics.Rect();
                        AppActivity.PhoneActivity.ViewsScreen.View.GetGlobalVisibleRect(r);
                        // The zoom width is that of the chart, in the units it draws in (see
                        // ZoomWidth). It is read when the tap happens, so it reflects the current
                        // layout.
                        global::Velvario.Web.Utils.ZoomTo(AppActivity.MPPFile, 1, null, null, ZoomWidth(r));
                        popoverDialog.Dismiss();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                }
            );

            timescaleOptions.Add(
                new PopoverDialog.Item()
                {
                    id = "",
                    name = "2 " + AppActivity.Internationalize("kFRMTimescale_Weeks"),
                    icon = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_reset_zoom_level),
                    onClick = (popoverDialog, item) =>
                    {
                        // This preset dismisses the popover before measuring, while the others
                        // dismiss after ZoomTo. In both orders RefreshScreen comes last, after the
                        // zoom has been applied.
                        popoverDialog.Dismiss();

                        Android.Graphics.Rect r = new Android.Graphics.Rect();
                        AppActivity.PhoneActivity.ViewsScreen.View.GetGlobalVisibleRect(r);

                        global::Velvario.Web.Utils.ZoomTo(AppActivity.MPPFile, 2, "Week(s)", "2", ZoomWidth(r));
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                }
            );

            timescaleOptions.Add(
                new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMZoom_Month"),
                    icon = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_zoom_month),
                    onClick = (popoverDialog, item) =>
                    {
                        Android.Graphics.Rect r = new Android.Graphics.Rect();
                        AppActivity.PhoneActivity.ViewsScreen.View.GetGlobalVisibleRect(r);
                        global::Velvario.Web.Utils.ZoomTo(AppActivity.MPPFile, 3, null, null, ZoomWidth(r));
                        popoverDialog.Dismiss();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                }
            );

            timescaleOptions.Add(
                new PopoverDialog.Item()
                {
                    id = "",
                    name = "3 " + AppActivity.Internationalize("kFRMTimescale_Months"),
                    icon = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_reset_zoom_level),
                    onClick = (popoverDialog, item) =>
                    {
                        Android.Graphics.Rect r = new Android.Graphics.Rect();
                        AppActivity.PhoneActivity.ViewsScreen.View.GetGlobalVisibleRect(r);
                        global::Velvario.Web.Utils.ZoomTo(AppActivity.MPPFile, 4, null, null, ZoomWidth(r));
                        popoverDialog.Dismiss();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                }
            );

            timescaleOptions.Add(
                new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMZoom_Year"),
                    icon = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_zoom_year),
                    onClick = (popoverDialog, item) =>
                    {
                        Android.Graphics.Rect r = new Android.Graphics.Rect();
                        AppActivity.PhoneActivity.ViewsScreen.View.GetGlobalVisibleRect(r);
                        global::Velvario.Web.Utils.ZoomTo(AppActivity.MPPFile, 7, "Year(s)", "1", ZoomWidth(r));
                        popoverDialog.Dismiss();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                }
            );

            timescaleOptions.Add(
                new PopoverDialog.Item()
                {
                    id = "",
                    name = AppActivity.Internationalize("kFRMZoom_Entire"),
                    icon = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.PhoneActivity, Resource.Drawable.pv_full),
                    onClick = (popoverDialog, item) =>
                    {
                        Android.Graphics.Rect r = new Android.Graphics.Rect();
                        AppActivity.PhoneActivity.ViewsScreen.View.GetGlobalVisibleRect(r);
                        global::Velvario.Web.Utils.ZoomTo(AppActivity.MPPFile, 6, null, null, ZoomWidth(r));
                        popoverDialog.Dismiss();
                        AppActivity.PhoneActivity.RefreshScreen();
                    }
                }
            );

            // Unlike the other popovers, the last argument here is computed: it is true when the
            // license mode ranks below AdvancedViewer, and false otherwise. The license argument
            // is timescaleBtn.RequiredLicense.
            new PopoverDialog(AppActivity.PhoneActivity, AppActivity.Internationalize("kFRMTimescale"), timescaleOptions.ToArray(), timescaleBtn.RequiredLicense, LicenseManager.LicenseMode < LicenseManager.LicenseModes.AdvancedViewer).Show(FragmentManager, null);
            Dismiss();
        }

        /// <summary>
        /// The width that a timescale preset fits its time into, in the units the chart draws in:
        /// the panel of the Gantt bars, or of the usage view's periods, as last drawn (its pixel
        /// width over the view's scale), as the tablet's zoom hands it. Before the view is drawn,
        /// it is the view's visible width over the zoom.
        /// </summary>
        private static int ZoomWidth(Android.Graphics.Rect r)
        {
            // A screen control is found only when the current fragment implements IPclView.
            // Otherwise screen is null, every type test below fails, and the width is 0.
            var screen = (AppActivity.CurrentViewFragment as IPclView)?.ScreenControl;
            // The type tests run in order: the Gantt chart's task panel, then the task usage
            // panel, then the resource usage panel. Any other screen gives 0.
            int width = screen is AlveTra.Screens.SGanttChart gantt ? gantt.ganttControl.panelTasks.Width
                : screen is global::Velvario.HPV_Solo.Screens.Task_Usage.STaskUsage taskUsage ? taskUsage.panelTaskUsage.Width
                : screen is global::Velvario.HPV_Solo.Screens.Resource_Usage.SResourceUsage resourceUsage ? resourceUsage.panelResUsage.Width : 0;
            // A panel width of zero or less, as before the first layout, falls back to the visible
            // rectangle's width divided by AppActivity.zoomScale, truncated by the cast. Example:
            // a 1080-pixel rectangle at zoomScale 2 gives 540, and 1081 also gives 540.
            return width > 0 ? width : (int)(r.Width() / AppActivity.zoomScale);
        }

        /// <summary>
        /// Opens the project information dialog on this fragment's FragmentManager and then closes
        /// the menu, with no license check on this path.
        /// </summary>
        private void ProjectInformationBtn_Click(object sender, EventArgs e)
        {
            ProjectInfoDialog dialog = new ProjectInfoDialog(AppActivity.MPPFile, AppActivity.PhoneActivity);
            dialog.Show(FragmentManager, null);
            Dismiss();
        }
    }
}
