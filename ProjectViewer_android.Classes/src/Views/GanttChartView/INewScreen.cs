/*
 * Contract for a screen controller: it gives its ScreenControl and GridControl, fills itself,
 * hears when it is hidden or shown, resizes and rescales, and has BeforePrint and AfterPrint
 * around printing.
 */
using AlveTra.GridControl;
using AlveTra.Screens;

namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public interface INewScreen
    {
        ScreenControl GetScreenControl();
        void Fill();
        void WillBeHide();
        void WillBeVisible();
        GridControl GetGridControl();
        void Resize();
        void BeforePrint();

        void AfterPrint();

        void SetScale(float newScale);

        void ResizeAndInvalidate();
    }
}
