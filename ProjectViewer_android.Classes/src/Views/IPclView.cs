/*
 * Internal view contract that gives its screen control and INewScreen controller and writes its
 * content as CSV to a StreamWriter.
 */
using AlveTra.Screens;
using System.IO;
using ProjectViewer_android.Classes.Views.GanttChartView;

namespace ProjectViewer_android.Classes.Views
{
    internal interface IPclView
    {
        ScreenControl ScreenControl { get; }
        INewScreen Controller { get; }

        void ExportToCsv(StreamWriter stream);
    }
}
