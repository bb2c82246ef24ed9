/*
 * Abstract row source for BaseGrid: the grid assigns its RecyclerView and adapter, the adapter
 * reads ItemCount, and the grid's GetSaveString returns this one's.
 */
using Android.Widget;
using Android.Views;

using AndroidX.RecyclerView.Widget;

namespace ProjectViewer_android.Classes.Grid.BaseGrid
{
    public abstract class BaseDataset
    {
        public abstract RecyclerView RecyclerView { get; set; }
        public abstract RecyclerView.Adapter Adapter { get; set; }
        public abstract int ItemCount { get; }
        public abstract object GetItem(int position);
        public abstract string GetSaveString();
    }
}
