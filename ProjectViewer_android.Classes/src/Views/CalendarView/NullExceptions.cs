/*
 * Declares two exception types that differ only by name, each with the usual three constructors
 * that pass message and inner exception to Exception.
 */
using System;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class NullCalendarException : Exception
    {
        public NullCalendarException() {}
        public NullCalendarException(string message) : base(message) { }
        public NullCalendarException(string message, Exception inner) : base(message, inner) { }
    }
    /// <summary>
    /// Same shape as NullCalendarException, so catch blocks can only tell the two apart by type.
    /// </summary>
    public class NullTaskException : Exception
    {
        public NullTaskException() {}
        public NullTaskException(string message) : base(message) { }
        public NullTaskException(string message, Exception inner) : base(message, inner) { }
    }
}
