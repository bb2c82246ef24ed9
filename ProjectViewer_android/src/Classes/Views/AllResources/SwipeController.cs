/*
 * Lets the user swipe resource rows left to delete them. A red strip with a "Delete" label is
 * drawn in the area the swipe uncovers. Dragging is disabled. A completed swipe asks the adapter
 * to remove the row with confirmation.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.AllResources
{
    public class SwipeController : ItemTouchHelper.Callback
    {
        private readonly AllResourcesAdapter adapter;

        public SwipeController(AllResourcesAdapter adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// No movement is allowed when editing is off, a context menu is open, or the row is the
        /// add row (type 2). Otherwise only a left swipe is permitted.
        /// </summary>
        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            if (!AppActivity.CanEdit || AppActivity.PhoneActivity.IsContextMenuOpened || viewHolder.ItemViewType == 2)
                return ItemTouchHelper.Callback.MakeMovementFlags(0, 0);

            return ItemTouchHelper.Callback.MakeMovementFlags(0, ItemTouchHelper.Left);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        /// <summary>
        /// Cancelling the confirmation makes the adapter rebind the row, which brings it back into
        /// view.
        /// </summary>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            adapter.Remove(viewHolder.AdapterPosition, true);
        }

        public override void OnChildDraw(Canvas canvas, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // Only a leftward offset is decorated. The clip limits the red fill to the uncovered
            // strip, from Right+dX to Right.
            if (dX < 0)
            {
                Paint paint = new Paint();
                paint.Color = Color.Red;
                View itemView = viewHolder.ItemView;
                canvas.Save();
                canvas.ClipRect(itemView.Right + dX, itemView.Top, itemView.Right, itemView.Bottom);
                canvas.DrawRect(itemView.Left, itemView.Top, itemView.Right, itemView.Bottom, paint);

                string deleteMessage = AppActivity.Internationalize("kDelete");
                paint = new Paint();
                paint.Color = Color.White;
                paint.AntiAlias = true;
                paint.TextSize = 16.SpToPx();
                var deleteWidth = paint.MeasureText(deleteMessage);

                // The label is right-aligned 20 px from the edge. Its baseline sits half the text
                // size below the row's middle: for Top 100, Bottom 200 and size 40, the baseline
                // is at 170.
                canvas.DrawText(deleteMessage, itemView.Right - (20 + deleteWidth), itemView.Top + ((itemView.Bottom - itemView.Top) / 2) + (paint.TextSize / 2), paint);

                // Restoring removes the clip before the base class draws the row itself.
                canvas.Restore();
            }
            base.OnChildDraw(canvas, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
        }
    }
}
