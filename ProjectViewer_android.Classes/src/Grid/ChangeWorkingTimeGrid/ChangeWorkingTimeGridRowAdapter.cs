/*
 * Supplies the grid's rows from the same Items list the grid fills, and binds the item at each
 * position into a row holder. Each new holder is registered with the grid, and its row view sends
 * touches to the grid's OnTouch, which forwards them to all holders.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
	public class ChangeWorkingTimeGridRowAdapter : RecyclerView.Adapter
	{
		private readonly ChangeWorkingTimeGrid grid;

		public GridItems Items;

		private Context mContext;

		private float[] mWidths;

		public ChangeWorkingTimeGridRowAdapter(ChangeWorkingTimeGrid grid, Context context, GridItems dataset, float[] widths)
		{
			this.grid = grid;
			Items = dataset;
			mWidths = widths;
			mContext = context;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_change_working_time_grid, parent, false);
			// ToArray gives each holder its own copy of the column widths.
			var viewHolder = CreateViewHolder(v, mWidths.ToArray(), grid.isEditable);

			grid.RegisterViewHolder(viewHolder);
			viewHolder.ItemView.SetOnTouchListener(grid);

			return viewHolder;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var vh = holder as ChangeWorkingTimeGridRowViewHolder;
			PopulateViewHolder(vh, position);
		}

		public ChangeWorkingTimeGridRowViewHolder CreateViewHolder(View v, float[] widths, bool isEditable)
		{
			return new ChangeWorkingTimeGridRowViewHolder(v, widths, isEditable, grid);
		}

		public void PopulateViewHolder(ChangeWorkingTimeGridRowViewHolder viewHolder, int position)
		{
			var item = Items[position];
			viewHolder.SetData(item);
		}

		/// <summary>
		/// Reads the shared list live, so the count follows whatever the grid adds to or removes
		/// from it.
		/// </summary>
		public override int ItemCount => Items.Count;

	}
}
