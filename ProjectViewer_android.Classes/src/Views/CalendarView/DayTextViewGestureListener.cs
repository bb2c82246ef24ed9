/*
 * Handles taps on a calendar day view. A confirmed single tap selects the day through the calendar
 * adapter, and a double tap selects it and then opens a CalendarTimescaleDialog for the project
 * file. The sender supplies the calendar and the parent view passed to SelectDayClick. Both
 * handlers throw NullCalendarException when the sender has no calendar.
 */
using System;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;

using ValdeTra.Mpp;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class DayTextViewGestureListener : GestureDetector.SimpleOnGestureListener
    {
        Activity context;
        ICalendarDay sender;
        public new MPXCalendar MpxCalendar { get; set; }
        MPPFile mFile;
        public DayTextViewGestureListener(Activity context, ICalendarDay sender)
        {
            this.context = context;
            this.sender = sender;

            // The project file is read once, at construction, and the dialog takes its calendars
            // and project calendar from this reference.
            mFile = AppActivity.MPPFile;
        }
        public override bool OnDoubleTap(MotionEvent e)
        {
            if(sender.GetCalendar() == null)
            {
                throw new NullCalendarException("Calendar not set");
            }
            // The sender's parent view is passed as the click sender; for a header wrapper this is
            // the wrapper's own parent.
            sender.GetCalendar().CalendarAdapter.SelectDayClick(sender.GetParent(), EventArgs.Empty);

            DialogFragment fragment = new CalendarTimescaleDialog(AppActivity.MPPFile, context, mFile.Calendars, mFile.GetProjectCalendar().UniqueID, MpxCalendar);
            fragment.Show(context.FragmentManager, "CalendarTimescaleDialog");
            return true;
        }
        public override bool OnDown(MotionEvent e)
        {
            // Returning true on down lets the detector go on to report single and double taps for
            // this gesture.
            return true;
        }
        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            if (sender.GetCalendar() == null)
            {
                throw new NullCalendarException("Calendar not set");
            }
            sender.GetCalendar().CalendarAdapter.SelectDayClick(sender.GetParent(), EventArgs.Empty);

            return base.OnSingleTapConfirmed(e);
        }
    }
}
