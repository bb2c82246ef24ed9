using ProjectViewer_android.Classes.Views.GanttChartView;

namespace ProjectViewer_android.Interfaces
{
    //Interface for printable views (controller)
    internal interface IPrintableView
    {
        /// <summary>
        /// Returns the view used for printing.
        /// </summary>
        PrintView GetPrintView();
    }
}
