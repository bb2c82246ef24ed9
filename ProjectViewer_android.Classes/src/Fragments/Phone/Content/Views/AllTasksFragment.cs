/*
 * Shows the tasks in the loaded project file's active view as a searchable, swipeable list.
 * OnCreate builds the adapter over a task list that the fragment owns. OnCreateView makes the task
 * sheet the file's active view, wires the search box to the adapter's filter and attaches the list
 * with a divider and swipe handling. SetupFragment runs on resume and through Refresh. It refills
 * the shared list from the active view's visible tasks and then notifies the adapter.
 */
using System.Threading.Tasks;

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

using ProjectViewer_android.Classes.Views.AllTasks;
using Task = ValdeTra.Mpp.Task;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Views
{
	public class AllTasksFragment : ContentFragment
	{
		AllTasksAdapter allTasksAdapter;

		/// <summary>
		/// The adapter is built over this list. SetupFragment clears and refills this same
		/// instance, so it is never replaced.
		/// </summary>
		System.Collections.Generic.List<Task> tasks = new System.Collections.Generic.List<Task>();

        EditText searchEditText;
        RecyclerView allTasksRecyclerView;

        /// <summary>
        /// Does nothing until OnCreate has created the adapter. Exceptions thrown by the reload are
        /// swallowed.
        /// </summary>
        public void Refresh()
        {
            if (allTasksAdapter == null)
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
            allTasksAdapter = new AllTasksAdapter(tasks);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_all_tasks, container, false);
			// Making the task sheet active here decides what GetVisibleTasks returns when
			// SetupFragment runs on resume.
			AppActivity.MPPFile.ActiveViewData = AppActivity.MPPFile.Views[AppActivity.Internationalize("kView_Task_Sheet")];

			searchEditText   = view.FindViewById<EditText>(Resource.Id.searchEditText);
			allTasksRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.allTasksRecyclerView);

            // Removing the handler first leaves at most one subscription on this EditText.
            searchEditText.TextChanged -= SearchEditText_TextChanged;
			searchEditText.TextChanged += SearchEditText_TextChanged;

			RegisterForContextMenu(allTasksRecyclerView);
			((View)allTasksRecyclerView).SetOnCreateContextMenuListener(this);
			((View)allTasksRecyclerView).LongClickable = true;
            allTasksRecyclerView.SetLayoutManager(new CustomLinearLayoutManager(allTasksRecyclerView.Context, LinearLayoutManager.Vertical, false));
            allTasksRecyclerView.SetAdapter(allTasksAdapter);
            allTasksRecyclerView.AddItemDecoration(new ProjectViewer_android.Classes.Views.AllTasks.DividerItemDecoration(allTasksRecyclerView.Context));

			SetLanguage();

			// Swipe gestures on rows reach the adapter through this controller.
			var swipeController = new SwipeController(allTasksAdapter);
			var itemTouchHelper = new ItemTouchHelper(swipeController);
			itemTouchHelper.AttachToRecyclerView(allTasksRecyclerView);

			return view;
		}

		void SetLanguage()
		{
		}

		void SearchEditText_TextChanged(object sender, TextChangedEventArgs e)
		{
			// IsFiltered is true for any non-empty search text. An empty string runs the filter
			// and clears the flag.
			string constraint = e.Text.ToString();
			allTasksAdapter.Filter.InvokeFilter(constraint);
			allTasksAdapter.IsFiltered = !string.IsNullOrEmpty(constraint);
		}

		public override void SetupFragment()
		{
			// With no file loaded, the list is cleared and the adapter is notified.
			if (AppActivity.MPPFile == null)
			{
				tasks.Clear();
				allTasksAdapter?.NotifyDataSetChanged();
				return;
			}

			// The tasks come from whichever view is active at this point, normally the task sheet
			// set in OnCreateView.
			var allVisibleTasks = AppActivity.MPPFile.ActiveViewData.GetVisibleTasks();

			tasks.Clear();

			foreach (var task in allVisibleTasks)
			{
				tasks.Add(task);
			}

			allTasksAdapter.NotifyDataSetChanged();
		}

		public PrintView GetPrintView()
		{
            return null;
		}
	}
}
