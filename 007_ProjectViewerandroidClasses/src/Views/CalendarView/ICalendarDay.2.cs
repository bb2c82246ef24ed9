using System;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public interface ICalendarDay
    {
        DateTime GetDate();
        CalendarView GetCalendar();
        /// <summary>
        /// Returned as object, so callers must cast it to the parent's concrete type.
        /// </summary>
        object GetParent();
    }
}
