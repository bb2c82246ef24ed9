/*
 * Plain holder pairing a column and a row as public, mutable integers.
 */
namespace ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime;

internal class Cell
{
    public int col;
    public int row;

    public Cell(int _col, int _row)
    {
        col = _col;
        row = _row;
    }
}
