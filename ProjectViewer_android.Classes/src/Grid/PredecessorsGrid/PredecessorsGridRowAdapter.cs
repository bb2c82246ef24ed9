/*
 * Binds predecessor rows to their views: it creates a PredecessorsGridRowViewHolder for each row
 * view with the column widths, and on binding passes the dataset item at that position to the
 * holder as a Predecessor.
 */
using Android.Content;
using Android.Views.InputMethods;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using static Android.App.ActionBar;

namespace ProjectViewer_android.Classes.Grid.PredecessorsGrid
{
    internal class PredecessorsGridRowAdapter : BaseRowAdapter
    {
        public PredecessorsGridRowAdapter(BaseGrid.BaseGrid grid, Context context, BaseDataset dataset, float[] widths) : base(grid, context, dataset, widths)
        {
        }

        public override BaseRowViewHolder CreateViewHolder(Android.Views.View v, float[] widths)
        {
            return new PredecessorsGridRowViewHolder(v, widths);
        }

        public override void PopulateViewHolder(BaseRowViewHolder viewHolder, int position)
        {
            // The casts require a PredecessorsGridDataset and a PredecessorsGridRowViewHolder; any
            // other types throw InvalidCastException.
            PredecessorsGridDataset.Predecessor predecessor = (PredecessorsGridDataset.Predecessor)mDataset.GetItem(position);
            ((PredecessorsGridRowViewHolder)viewHolder).SetPredecessor(predecessor);
        }
    }
}
