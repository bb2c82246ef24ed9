using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    /// <summary>
    /// Day header label that hides its text when it would wrap, and can draw a "more tasks" button.
    /// </summary>
    public class CalendarDayHeaderTextView : TextView
    {
        public new DateTime Date { get; set; }
        public bool IsSurplusTasks { get; set; }

        public WeekAdapter Adapter { get; set; }

        /**Design time*/
        public CalendarDayHeaderTextView(Context context) : this(context, null) { }
        /**Design time*/
        public CalendarDayHeaderTextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public CalendarDayHeaderTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            // Needs Adapter to be set, because the button path and paint come from it.
            if (IsSurplusTasks)
            {
                canvas.DrawPath(Adapter.MoreTaskButtonPath, Adapter.MoreTaskButtonPaint);
                // The dots are drawn at fixed dp offsets of 25 and 16 inside the button path.
                canvas.DrawText("...", AndroidHelper.Convertor.DpToPx(25), AndroidHelper.Convertor.DpToPx(16), Adapter.MoreTaskButtonPaint);
            }

            // Text that needs more than one line is left undrawn instead of being shown wrapped.
            // Text itself is kept, so the label shows again once it fits, with no new layout.
            if (LineCount <= 1)
                base.OnDraw(canvas);
        }
    }
}
