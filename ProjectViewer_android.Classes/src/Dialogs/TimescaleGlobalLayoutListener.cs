/*
 * Adds a timescale view to the given layout on the first global layout pass after this listener is
 * registered, then unregisters itself so the view is added once.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Views.ImageViews;
using static Android.Graphics.Color;

namespace ProjectViewer_android.Classes.Dialogs;

class TimescaleGlobalLayoutListener : Java.Lang.Object, global::Android.Views.ViewTreeObserver.IOnGlobalLayoutListener
{
    private LinearLayout layout;

    private Context context;

    public TimescaleGlobalLayoutListener(LinearLayout layout, Context context)
    {
        this.layout = layout;
        this.context = context;
    }

    #region IOnGlobalLayoutListener implementation


    public void OnGlobalLayout()
    {
        var v = new TimescaleView(context);

        v.SetBackgroundColor(White);

        // Scale must be set before the layout parameters, because the height below reads it; with
        // a Scale of 2 the height is six tier heights in pixels, truncated by the int cast.
        v.Scale = AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.zoomScale * AppActivity.normalizedScale;
        v.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
            (int) (Timescale.mTierHeight * 3 * v.Scale));

        v.Populate();

        layout.AddView(v);

        // Without this removal, each later layout pass, including the one AddView triggers, would
        // add another timescale view.
        global::ProjectViewer_android.Classes.AndroidHelper.Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(layout.ViewTreeObserver, this);
    }
    #endregion
}
