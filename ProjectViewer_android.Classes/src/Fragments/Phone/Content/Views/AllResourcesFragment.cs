/*
 * Shows the resources in the loaded project file's active view as a searchable, swipeable list.
 * OnCreate builds the adapter over a list field that the fragment owns. OnCreateView points the
 * file's active view at the resource sheet, wires the search box to the adapter's filter and
 * attaches the list. SetupFragment runs on each resume through the base class and also through
 * Refresh. It copies the active view's visible resources into that list and notifies the adapter,
 * so the adapter must already exist when it runs.
 */
using Android.App;
using Android.OS;
using Android.Print;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

using ValdeTra.Mpp;

using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Views.GanttChartView;

using ProjectViewer_android.Classes.Views.AllResources;
using ProjectViewer_android.Classes.Views.AllTasks;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Views
{
    public class AllResourcesFragment : ContentFragment
    {
        AllResourcesAdapter allResourcesAdapter;

        /// <summary>
        /// This list is passed to the adapter in OnCreate. SetupFragment clears and refills this
        /// same instance and then notifies the adapter, so the list is never replaced.
        /// </summary>
        System.Collections.Generic.List<global::ValdeTra.Mpp.Resource> resources = new System.Collections.Generic.List<global::ValdeTra.Mpp.Resource>();

        EditText searchEditText;
        RecyclerView allResourcesRecyclerView;

        /// <summary>
        /// Does nothing before OnCreate has built the adapter. Any exception thrown while reloading
        /// is swallowed, and the list keeps whatever state it reached.
        /// </summary>
        public void Refresh()
        {
            if (allResourcesAdapter == null)
                return;

            try
            {
                SetupFragment();
            }
            catch
            {
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            allResourcesAdapter = new AllResourcesAdapter(resources);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_all_tasks, container, false);
			// Selecting the resource sheet view here means the GetVisibleResources call in
			// SetupFragment, which runs later on resume, reads resource data.
			AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Resource_Sheet")];

            searchEditText = view.FindViewById<EditText>(Resource.Id.searchEditText);
            allResourcesRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.allTasksRecyclerView);

            searchEditText.Hint = "Search resources";

            // Removing the handler before adding it keeps the same EditText from being subscribed
            // twice.
            searchEditText.TextChanged -= SearchEditText_TextChanged;
            searchEditText.TextChanged += SearchEditText_TextChanged;

			// The list is registered with this fragment as its context menu listener, and long
			// clicks are enabled, so a long press opens a context menu.
			RegisterForContextMenu(allResourcesRecyclerView);
			((View)allResourcesRecyclerView).SetOnCreateContextMenuListener(this);
			((View)allResourcesRecyclerView).LongClickable = true;
            allResourcesRecyclerView.SetLayoutManager(new CustomLinearLayoutManager(allResourcesRecyclerView.Context, LinearLayoutManager.Vertical, false));
            allResourcesRecyclerView.SetAdapter(allResourcesAdapter);
            allResourcesRecyclerView.AddItemDecoration(new ProjectViewer_android.Classes.Views.AllTasks.DividerItemDecoration(allResourcesRecyclerView.Context));

            // The ItemTouchHelper sends swipe gestures on rows through the controller to the same
            // adapter.
            var swipeController = new ProjectViewer_android.Classes.Views.AllResources.SwipeController(allResourcesAdapter);
            var itemTouchHelper = new ItemTouchHelper(swipeController);
            itemTouchHelper.AttachToRecyclerView(allResourcesRecyclerView);

            return view;
        }

        void SearchEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any non-empty text marks the adapter as filtered. Clearing the box runs the filter
            // with an empty constraint and sets IsFiltered back to false.
            string constraint = e.Text.ToString();
            allResourcesAdapter.Filter.InvokeFilter(constraint);
            allResourcesAdapter.IsFiltered = !string.IsNullOrEmpty(constraint);
        }

        public override void SetupFragment()
        {
            // With no file loaded, the list is emptied and the adapter is notified.
            if (AppActivity.MPPFile == null)
            {
                resources.Clear();
                allResourcesAdapter.NotifyDataSetChanged();
                return;
            }

            // The set of visible resources depends on whichever view was made active last, which
            // is normally the resource sheet set in OnCreateView.
            var allVisibleResources = AppActivity.MPPFile.ActiveViewData.GetVisibleResources();

            resources.Clear();

            foreach (var resource in allVisibleResources)
            {
                resources.Add(resource);
            }

            allResourcesAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// No print view is offered, so this always returns null.
        /// </summary>
        public PrintView GetPrintView()
        {
            return null;
        }
    }
}
