/*
 * Holds a list row whose root view is itself the title text; Title is null when that root view is
 * not a TextView.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;

namespace ProjectViewer_android.Classes.Views.AllTasks
{
    public class AddNewItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title;
        public AddNewItemViewHolder(View itemView)
            : base(itemView)
        {
            Title = itemView as TextView;
        }
    }
}
