/*
 * Supplies the predecessor-specific parts of the base grid: four localized column headers (ID,
 * name, type, lag), a dataset built from the given task, and a row adapter tied to that dataset
 * and the column widths.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using ProjectViewer_android.Classes.Grid.BaseGrid;

namespace ProjectViewer_android.Classes.Grid.PredecessorsGrid
{
    public class PredecessorsGrid : BaseGrid.BaseGrid
    {
        public override string[] ColumnNames => new string[] {
            AppActivity.Internationalize("TASK_ID"),
            AppActivity.Internationalize("kTaskFieldColumn_Name"),
            AppActivity.Internationalize("kResourceFieldColumn_Type"),
            AppActivity.Internationalize("kReports_Simple_Lag")
        };

        public PredecessorsGrid(Context context, ValdeTra.Mpp.Task task, float[] widths) : base(context, task, widths)
        {
        }

        public override BaseGrid.BaseDataset CreateDataset(ValdeTra.Mpp.Task task)
        {
            return new PredecessorsGridDataset(task);
        }

        public override BaseRowAdapter CreateRowAdapter()
        {
            // The null-forgiving operators assume the base grid has already set the context,
            // dataset and widths by the time it asks for the adapter.
            return new PredecessorsGridRowAdapter(this, Context!, mDataset!, mColumnWidths!);
        }
    }
}
