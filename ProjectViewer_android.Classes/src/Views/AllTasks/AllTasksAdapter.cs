/*
 * Shows the project's tasks in a RecyclerView as two-line rows of name and start–finish dates,
 * with an optional trailing row for adding a task. The row count and view types depend on
 * AppActivity.CanEdit and on the list's current size, so each change to the list is followed by a
 * matching Notify call. Adding and deleting change the project through AppActivity.MPPFile before
 * changing the list. Filtering rebuilds the list from the active view's visible tasks.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using Filter = Android.Widget.Filter;
using Task = ValdeTra.Mpp.Task;

namespace ProjectViewer_android.Classes.Views.AllTasks
{
    /// <summary>
    /// Adapter over the task list that the phone's All Tasks screen shares with it; the search
    /// filter rewrites that list in place. A tap on a row opens the task's information.
    /// </summary>
    public class AllTasksAdapter : RecyclerView.Adapter, IFilterable
    {
        public bool IsFiltered = false;
        private readonly List<Task> tasks;
        private readonly Filter filter;

        public AllTasksAdapter(List<Task> tasks)
        {
            this.tasks = tasks;
            // The filter gets the same list instance, so its results show up directly in what this
            // adapter binds.
            filter = new TasksFilter(this, tasks);
        }

        public Filter Filter
        {
            get { return filter; }
        }

        /// <summary>
        /// When the file can be edited, one more row past the tasks adds a task.
        /// </summary>
        public override int ItemCount
        {
            get { return AppActivity.CanEdit ? tasks.Count + 1 : tasks.Count; }
        }

        public override int GetItemViewType(int position)
        {
            // The position just past the last task is the add row, for example position 3 with
            // three tasks; it exists only when ItemCount counted it.
            return position == tasks.Count ? 2 : 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The add row's holder is not a TaskViewHolder, so binding stops here and tasks is
            // never indexed at tasks.Count.
            if (!(holder is TaskViewHolder taskHolder))
                return;

            Task task = tasks[position];
            // The holder keeps the bound task so its click handler opens whichever task the
            // recycled row shows now.
            taskHolder.Task = task;
            taskHolder.TaskName.Text = task.Name;
            taskHolder.TaskDates.Text = task.Start + " - " + task.Finish;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 2)
            {
                var addRow = new TextView(parent.Context) { Text = AppActivity.Internationalize("kIOSAddTask"), Gravity = GravityFlags.Center };
                addRow.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 48.DpToPx());
                addRow.Click += AddTask_Click;
                return new AddNewItemViewHolder(addRow);
            }

            var row = new LinearLayout(parent.Context) { Orientation = Orientation.Vertical };
            row.SetPadding(5.DpToPx(), 5.DpToPx(), 5.DpToPx(), 5.DpToPx());
            return new TaskViewHolder(row);
        }

        /// <summary>
        /// Appends a task at the end of the project and opens its information.
        /// </summary>
        private void AddTask_Click(object sender, System.EventArgs e)
        {
            // Inserting at AllTasks.Count places the new task after every existing one.
            Task newTask = AppActivity.MPPFile.InsertTask(AppActivity.MPPFile.AllTasks.Count, false);
            AppActivity.ChangesWereMade = true;
            // The view takes the tasks again, so the list keeps the new task when it is refreshed.
            ViewData viewData = AppActivity.MPPFile.ActiveViewData;
            viewData.Fill(AppActivity.MPPFile, viewData.Name);
            viewData.AllTasks = viewData.AllFiltredTasks;
            tasks.Add(newTask);
            // The new task takes the position the add row had, and the add row moves down one.
            NotifyItemInserted(tasks.Count - 1);
            new TaskInfoDialog(AppActivity.PhoneActivity, newTask, 1, true).Show(AppActivity.PhoneActivity.FragmentManager, null);
        }

        /// <summary>
        /// Deletes the task after the user confirms; declining rebinds the row so a swiped row
        /// slides back.
        /// </summary>
        internal void Remove(int adapterPosition)
        {
            // The task is taken now because adapterPosition may point elsewhere once the dialog is
            // answered.
            Task task = tasks[adapterPosition];

            ConfirmationDialog dlgConfirm = new ConfirmationDialog();
            dlgConfirm.Title = AppActivity.Internationalize("kDelete");
            dlgConfirm.Message = AppActivity.Internationalize("kDelete") + " \"" + task.Name.Trim() + "\"?";
            dlgConfirm.OnPositive += () =>
            {
                ViewData viewData = AppActivity.MPPFile.ActiveViewData;
                // The index is looked up in the view's visible tasks, since a filtered adapter
                // position need not match the view's index.
                int viewIndex = viewData.GetVisibleTasks().FindIndex(t => t == task);
                viewData.DeleteTask(viewIndex);
                AppActivity.ChangesWereMade = true;
                tasks.Remove(task);
                // The removal is reported at the original adapter position, which held the deleted
                // task.
                NotifyItemRemoved(adapterPosition);
            };
            dlgConfirm.OnNegative += () =>
            {
                NotifyItemChanged(adapterPosition);
            };
            dlgConfirm.Show();
        }

        private class TaskViewHolder : RecyclerView.ViewHolder
        {
            public Task Task;
            public readonly TextView TaskName;
            public readonly TextView TaskDates;

            public TaskViewHolder(LinearLayout itemView) : base(itemView)
            {
                TaskName = new TextView(itemView.Context);
                TaskDates = new TextView(itemView.Context);
                itemView.AddView(TaskName);
                itemView.AddView(TaskDates);
                // The lambda reads the Task field when clicked, not when the holder is made.
                itemView.Click += (sender, e) =>
                    new TaskInfoDialog(AppActivity.PhoneActivity, Task).Show(AppActivity.PhoneActivity.FragmentManager, null);
            }
        }

        /// <summary>
        /// Matches the task name case-insensitively, always starting from all visible tasks, so a
        /// shorter search brings earlier matches back.
        /// </summary>
        private class TasksFilter : Filter
        {
            private readonly AllTasksAdapter adapter;
            private readonly List<Task> tasks;

            public TasksFilter(AllTasksAdapter adapter, List<Task> tasks)
            {
                this.adapter = adapter;
                this.tasks = tasks;
            }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                // An empty search is contained in every name, so it keeps all tasks that have a
                // name; "des" keeps "Design".
                string text = constraint.ToString().ToLower();
                List<Task> found = AppActivity.MPPFile.ActiveViewData.GetVisibleTasks();
                // Tasks with no name never match, even an empty search.
                found.RemoveAll(task => task.Name == null || !task.Name.ToLower().Contains(text));
                return new FilterResults()
                {
                    Values = new JavaList(found)
                };
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                // The shared list is emptied and refilled, not replaced, so the adapter and filter
                // keep the same instance.
                tasks.Clear();
                tasks.AddRange(((JavaList)results.Values).Items);
                adapter.NotifyDataSetChanged();
            }

            private class JavaList : Java.Lang.Object
            {
                public readonly List<Task> Items;

                public JavaList(List<Task> items)
                {
                    Items = items;
                }
            }
        }
    }
}
