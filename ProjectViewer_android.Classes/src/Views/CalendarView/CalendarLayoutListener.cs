/*
 * Calls SetLayout on the calendar after the first global layout pass, then unregisters itself so
 * that later passes do not call it again.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ProjectViewer_android.Classes.AndroidHelper;
using AndroidHelper = ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    class CalendarLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        CalendarView screen;
        Context context;

        public CalendarLayoutListener(CalendarView screen, Context context)
        {
            this.screen = screen;
            this.context = context;
        } 

        public void OnGlobalLayout()
        {
            screen.SetLayout();
            ViewTreeObserver observer = screen.ViewTreeObserver;
            // The listener is removed after SetLayout runs; if it stayed, every layout pass would
            // run SetLayout again.
            AndroidHelper.Compatibility.View.ViewTreeObserver.RemoveOnGlobalLayoutListener(observer, this);
        }
    }
}
