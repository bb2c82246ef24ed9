/*
 * A single-line task label in the calendar. It handles taps through a TaskTextViewGestureListener
 * and reports itself as overflowing when its text is wider than the view. Project summary tasks
 * are drawn with a line on each side of the centred text. Setting Task also passes the task to the
 * listener. Overflow is reported only when the view was built with the constructor that takes a
 * CalendarView, while Calendar is a separate property the listener uses to reach the adapter.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ValdeTra.Mpp;
using Debug = System.Diagnostics.Debug;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class CalendarTaskTextView : TextView
    {
        Activity context;
        GestureDetector gestureDetector;

        TaskTextViewGestureListener gestureListener;

        public TaskType Type { get; set; }

        Paint paint;

        Task task;
        public Task Task
        {
            get
            {
                return task;
            }
            set
            {
                task = value;

                gestureListener.Task = value;
            }
        }
        public CalendarView Calendar { get; set; }

        /// <summary>
        /// Set only by the constructor that takes a CalendarView; when it is null, overflow is
        /// never reported.
        /// </summary>
        CalendarView calendarView;

        /**Design time*/
        public CalendarTaskTextView(Context context) : this(context, null) { }
        public CalendarTaskTextView(CalendarView calendarView, Context context) : this(context)
        {
            this.calendarView = calendarView;
        }
        /**Design time*/
        public CalendarTaskTextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public CalendarTaskTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            if (AppActivity.TabletActivity != null)
            {
                this.context = AppActivity.TabletActivity;
            }
            else
            {
                this.context = AppActivity.PhoneActivity;
            }

            gestureListener = new TaskTextViewGestureListener(this.context, this);
            gestureDetector = new GestureDetector(Context, gestureListener);

            // One line with an end ellipsis; OnLayout compares the full text width with the view
            // width to find labels whose text was cut short.
            SetLines(1);
            Ellipsize = Android.Text.TextUtils.TruncateAt.End;

            paint = new Paint();
            paint.Color = Color.Black;
            // This paint draws only the 1 dp summary side lines; the text uses the view's own
            // Paint.
            paint.StrokeWidth = (float)AndroidHelper.Convertor.DpToPx(1);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (gestureDetector.OnTouchEvent(e))
            {
                return true;
            }
            return base.OnTouchEvent(e);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            // Measures the whole text with the view's paint, without allowing for padding. For
            // example, text measuring 120 px in a 100 px wide view counts as overflow.
            if ((int)Paint.MeasureText(Text) > Width)
            {
                if (calendarView != null)
                {
                    calendarView.OverflowTasks.Add(Task);
                }
            }
        }
        protected override void OnDraw(Canvas canvas)
        {
            if (Type == TaskType.ProjectSummary)
            {
                /**TextMesaured*/
                int textMes = (int)Paint.MeasureText(Text);
                // For summary tasks this removes the one-line limit set in the constructor. It
                // does so only when the limit is still in place, because SetMaxLines asks for a
                // new layout.
                if (MaxLines != Int32.MaxValue)
                {
                    SetMaxLines(Int32.MaxValue);
                }
                // This is where the centred text starts. With a 300 px canvas and 100 px text it
                // is 100, so the left line runs from 0 to 99 and the right line from 201 to 300,
                // both at half the canvas height.
                int startPosition = (canvas.Width / 2) - (textMes / 2);

                canvas.DrawLine(0, (canvas.Height / 2),startPosition - 1 , (canvas.Height / 2), paint);
                canvas.DrawLine(startPosition + textMes + 1, (canvas.Height / 2), canvas.Width, (canvas.Height / 2), paint);
            }

            base.OnDraw(canvas);
        }
    }
}
