namespace ProjectViewer_android.Classes.Grid.DetailsGrid
{
    /// <summary>
    /// Columns of a working-time row (InfoItem(fromTime, toTime)): index 0 is unused.
    /// </summary>
    internal enum GridInfoColumnName : int
    {
        From = 1,
        To = 2,
    }
}
