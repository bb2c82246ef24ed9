/*
 * Lets a view with a timescale take a new top-left x and redraw itself.
 */
namespace ProjectViewer_android.Classes.Views.ImageViews
{
    public interface IViewWithTimescale
    {
        void SetTopLeftX(float x);
        void InvalidateView();
    }
}
