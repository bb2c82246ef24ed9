/*
 * Builds a day header out of two CalendarDayHeaderTextView children: the constructor inflates a
 * layout into this LinearLayout and takes the first child as the surplus-tasks label and the
 * second as the day label. Touches go through a GestureDetector to a DayTextViewGestureListener,
 * which calls back through ICalendarDay for the date, calendar and parent. Calendar must be set
 * before any tap is handled. Setting it also gives the surplus-tasks label the calendar's adapter,
 * and MpxCalendar is passed on to the listener.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AlveTra.Screens;

using ProjectViewer_android.Classes.Views.CalendarView;

using ValdeTra.Mpp;

namespace ProjectViewer_android.Classes.Views.CalendarDayHeaderWrapper
{
    public class CalendarDayHeaderWrapper : LinearLayout, ICalendarDay
    {
        GestureDetector gestureDetector;

        CalendarView.CalendarView calendar;
        public CalendarDayHeaderTextView SurplusTasks { get; set; }
        public CalendarDayHeaderTextView Day { get; set; }
        public CalendarView.CalendarView Calendar
        {
            get
            {
                return calendar;
            }
            set
            {
                calendar = value;

                // SurplusTasks draws its more-tasks button from this adapter's path and paint, so
                // it needs the adapter before it draws with IsSurplusTasks set.
                SurplusTasks.Adapter = Calendar.CalendarAdapter;
            }
        }
        Android.App.Activity context;

        DayTextViewGestureListener gestureListener;

        MPXCalendar mpxCalendar;
        public MPXCalendar MpxCalendar
        {
            get
            {
                return mpxCalendar;
            }
            set
            {
                mpxCalendar = value;

                // The listener keeps its own reference and uses it when a double tap opens the
                // timescale dialog. Setting only the field would leave that dialog with the old
                // value.
                gestureListener.MpxCalendar = value;
            }
        }

        public CalendarDayHeaderWrapper(Context context) : this(context, null) { }
        public CalendarDayHeaderWrapper(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public CalendarDayHeaderWrapper(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // attachToRoot is true, so the inflated views become children of this layout. The
            // casts below rely on the surplus-tasks view being child 0 and the day view child 1.
            LayoutInflater.From(Android.App.Application.Context).Inflate(Resource.Layout.calendar_day_header_textview, this, true);
            SurplusTasks = (CalendarDayHeaderTextView)GetChildAt(0);
            Day = (CalendarDayHeaderTextView)GetChildAt(1);

            // Uses the tablet activity when there is one and otherwise the phone activity. The
            // listener uses it to show dialogs.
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
            // The listener returns true from OnDown, so the detector consumes every down and the
            // base class never sees those events.
            if (gestureDetector.OnTouchEvent(e))
            {
                return true;
            }
            return base.OnTouchEvent(e);
        }

        public DateTime GetDate()
        {
            // The date is read from the day label, so Day.Date must be set for this to mean
            // anything.
            return Day.Date;
        }
        public CalendarView.CalendarView GetCalendar()
        {
            return Calendar;
        }
        public object GetParent()
        {
            return Parent;
        }
    }
}
