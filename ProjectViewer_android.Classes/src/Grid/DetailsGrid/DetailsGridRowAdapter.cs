using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid;
using System.Linq;

namespace ProjectViewer_android.Classes.Grid.DetailsGrid
{
    /// <summary>
    /// Adapter for the details grid.
    /// </summary>
    public class DetailsGridRowAdapter : RecyclerView.Adapter
    {
        //The data for all rows in the grid
        public GridItems Items;

        /// <summary>
        /// The details grid that holds the adapter.
        /// </summary>
        private readonly DetailsGrid grid;

        /// <summary>
        /// The context of the adapter.
        /// </summary>
        private readonly global::Android.Content.Context mContext;

        /// <summary>
        /// The width for each individual column.
        /// </summary>
        private readonly float[] mWidths; 

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DetailsGridRowAdapter"/> class.
        /// </summary>
        /// <param name="grid">The details grid that holds the adapter.</param>
        /// <param name="context">The adapter context.</param>
        /// <param name="dataset">The data for all rows int he grid.</param>
        /// <param name="widths">The width for every column.</param>
        public DetailsGridRowAdapter(DetailsGrid grid, global::Android.Content.Context context, GridItems dataset, float[] widths)
        {
            this.grid = grid;
            Items = dataset;
            mWidths = widths;
            mContext = context;
        }

        #endregion
        #region Functions

        /// <summary>
        /// Creates a ViewHolder for the row.
        /// </summary>
        /// <param name="parent">The view groups all the cells in the row.</param>
        /// <param name="viewType">The type for the row.</param>
        /// <returns>A holder for the data of an individual row.</returns>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Create a new View.
            var itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.DetailsGridRow, parent, false);

            // Create a new ViewHolder that holds the View.
            var vh = CreateViewHolder(itemView, mWidths.ToArray());

            // Register the VH with the grid so it can respond to the touch notifications.
            grid.RegisterViewHolder(vh);

            // Handle touches.
            vh.ItemView.SetOnTouchListener(grid);

            return vh;
        }

        /// <summary>
        /// Binds a row to new data.
        /// </summary>
        /// <param name="holder">The view holder.</param>
        /// <param name="position">The index of the row.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Replace the contents of the view with that element.
            var viewHolder = holder as DetailsGridRowViewHolder;
            // The holder is always a DetailsGridRowViewHolder, since this adapter creates only
            // that type.
            PopulateViewHolder(viewHolder, position);
        }

        /// <summary>
        /// Creates the view holder.
        /// </summary>
        /// <returns>The view holder.</returns>
        /// <param name="v">This is the cell for a row.</param>
        /// <param name="widths">The widths of all the cells of the row.</param>
        public DetailsGridRowViewHolder CreateViewHolder(View v, float[] widths)
        {
            return new DetailsGridRowViewHolder(v, widths, grid);
        }

        /// <summary>
        /// Populates the view holder.
        /// </summary>
        public void PopulateViewHolder(DetailsGridRowViewHolder viewHolder, int position)
        {
            // Get element from your dataset at this position and load it into the holder.
            // The ViewHolder (row) simply echoes and displays the value.
            var item = Items[position];

            // Recycled holders get new data here, so per-row state comes from the item and not
            // from the holder.
            viewHolder.SetData(item);
        }

        /// <summary>
        /// Gets the total number of rows.
        /// </summary>
        public override int ItemCount => Items.Count;
        #endregion
    }
}
