namespace Velvario.Web
{
    /// <summary>
    /// The zoom choices passed to Utils.ZoomTo as selectionNumber, in the order of the zoom
    /// dialog (5, the selected tasks, is not one of ZoomTo's spans).
    /// </summary>
    public enum SelectioTimeSpans
    {
        Week = 1,
        TwoWeeks = 2,
        Month = 3,
        Quarter = 4,
        WholeProject = 6,
        Custom = 7
    }
}
