/*
 * A single day label in the calendar that is also the ICalendarDay a DayTextViewGestureListener
 * reports taps for. The constructor picks the current activity and creates the listener and
 * detector. Calendar, Date and MpxCalendar are assigned from outside and read by the listener when
 * a tap arrives, so Calendar has to be set before the first tap.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using ValdeTra.Mpp;

using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class CalendarDayTextView : TextView, ICalendarDay
    {
        public new CalendarView Calendar { get; set; }
        public new DateTime Date { get; set; }
        Android.App.Activity context;

        GestureDetector gestureDetector;

        DayTextViewGestureListener gestureListener;

        public MPXCalendar MpxCalendar
        {
            get
            {
                return mpxCalendar;
            }
            set
            {
                mpxCalendar = value;

                // Passed on so the timescale dialog opened by a double tap gets the current
                // calendar.
                gestureListener.MpxCalendar = value;
            }
        }
        MPXCalendar mpxCalendar;

        public CalendarDayTextView(Context context) : this(context, null) { }
        public CalendarDayTextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public CalendarDayTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            if (AppActivity.TabletActivity != null)
            {
                this.context = AppActivity.TabletActivity;
            }
            else
            {
                this.context = AppActivity.PhoneActivity;
            }

            gestureListener = new DayTextViewGestureListener(this.context, this);
            gestureDetector = new GestureDetector(Context, gestureListener);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Down events are always consumed here, because the listener's OnDown returns true.
            if (gestureDetector.OnTouchEvent(e))
            {
                return true;
            }
            return base.OnTouchEvent(e);
        }
        public DateTime GetDate()
        {
            return Date;
        }
        public new CalendarView GetCalendar()
        {
            return Calendar;
        }
        public new object GetParent()
        {
            // The listener passes this parent view, not the label itself, as the sender of
            // SelectDayClick.
            return Parent;
        }
    }
}
