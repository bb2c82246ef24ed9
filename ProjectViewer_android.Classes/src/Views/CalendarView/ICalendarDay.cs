/*
 * The date, calendar and parent view that a day view exposes to its gesture listener.
 */
using System;
using Android.Runtime;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public interface ICalendarDay
    {
        DateTime GetDate();
        CalendarView GetCalendar();
        object GetParent();
    }
}
