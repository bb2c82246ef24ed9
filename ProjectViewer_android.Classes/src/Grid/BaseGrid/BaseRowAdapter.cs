/*
 * Abstract RecyclerView adapter for the grids. It inflates one grid_row per holder, has the
 * subclass wrap it in a holder with the column widths, registers the holder with the grid and
 * makes the grid the row's touch listener. Binding is left to the subclass, and the row count
 * comes from the dataset.
 */
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Text;
using AndroidX.Core.Text;
using ProjectViewer_android.Classes.AndroidHelper;
using System.Linq;

namespace ProjectViewer_android.Classes.Grid.BaseGrid
{
    public abstract class BaseRowAdapter : RecyclerView.Adapter
    {
        public BaseDataset mDataset;
        private Context mContext;

        private readonly BaseGrid grid;
        private float[] mWidths;

        public abstract BaseRowViewHolder CreateViewHolder(View v, float[] widths);
        public abstract void PopulateViewHolder(BaseRowViewHolder viewHolder, int position);

        public BaseRowAdapter(BaseGrid grid, Context context, BaseDataset dataset, float[] widths)
        {
            this.grid = grid;
            mDataset = dataset;
            mWidths = widths;
            mContext = context;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.grid_row, parent, false);
            // ToArray gives each holder its own copy of the widths array.
            BaseRowViewHolder viewHolder = CreateViewHolder(itemView, mWidths.ToArray());
            grid.RegisterViewHolder(viewHolder);
            viewHolder.ItemView.SetOnTouchListener(grid);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // This is an as-cast, so a holder of any other type reaches PopulateViewHolder as
            // null.
            BaseRowViewHolder viewHolder = holder as BaseRowViewHolder;
            PopulateViewHolder(viewHolder, position);
        }

        public override int ItemCount => mDataset.ItemCount;
    }
}
