using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace ProjectViewer_android.Classes.Views.AllTasks
{
    /// <summary>
    /// Linear layout for the phone lists, whose items are filtered and removed in place: predictive
    /// item animations are off, so a change of the list never animates against stale positions.
    /// </summary>
    public class CustomLinearLayoutManager : LinearLayoutManager
    {
        public CustomLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
        }

        public override bool SupportsPredictiveItemAnimations()
        {
            return false;
        }
    }
}
