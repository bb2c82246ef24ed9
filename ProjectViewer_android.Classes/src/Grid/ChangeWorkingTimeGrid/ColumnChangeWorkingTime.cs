/*
 * Column numbers start at 1: Name is 1, StartDate 2 and FinishDate 3.
 */
namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
    internal enum ColumnChangeWorkingTime : int
    {
        Name = 1,
        StartDate,
        FinishDate,
    }
}
