/*
 * Draws a 1 dp silver line under each visible row of a RecyclerView. Each line spans the parent's
 * width inside its left and right padding. It is painted in OnDraw, which runs before the rows
 * themselves are drawn.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.AllTasks
{
    /// <summary>
    /// A thin grey line under each row of a phone list.
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Paint paint = new Paint();
        private readonly int height = Convertor.DpToPx(1);

        public DividerItemDecoration(Context context)
        {
            paint.Color = Color.Silver;
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;
            // Only children attached right now are visited, so the last visible row also gets a
            // line.
            for (int i = 0; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);
                c.DrawRect(left, child.Bottom, right, child.Bottom + height, paint);
            }
        }
    }
}
