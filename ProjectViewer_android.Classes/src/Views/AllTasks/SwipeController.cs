/*
 * Lets a task-list row be swiped left to have the adapter remove it. Swipes are blocked while
 * editing is off, while a context menu is open, or for rows of view type 2, and rows can never be
 * dragged to reorder.
 */
using AndroidX.RecyclerView.Widget;

namespace ProjectViewer_android.Classes.Views.AllTasks
{
    /// <summary>
    /// Swipe-left-to-delete for the rows of the phone's task list, when the file can be edited.
    /// </summary>
    public class SwipeController : ItemTouchHelper.Callback
    {
        private readonly AllTasksAdapter adapter;

        public SwipeController(AllTasksAdapter adapter)
        {
            this.adapter = adapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Zero drag and swipe flags make the row ignore both gestures.
            if (!AppActivity.CanEdit || AppActivity.PhoneActivity.IsContextMenuOpened || viewHolder.ItemViewType == 2)
                return ItemTouchHelper.Callback.MakeMovementFlags(0, 0);

            return ItemTouchHelper.Callback.MakeMovementFlags(0, ItemTouchHelper.Left);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // The position is read when the swipe ends, so it matches the row's current place in
            // the adapter.
            adapter.Remove(viewHolder.AdapterPosition);
        }
    }
}
