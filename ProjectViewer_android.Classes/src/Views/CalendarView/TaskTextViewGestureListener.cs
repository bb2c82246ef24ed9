/*
 * Handles taps on a calendar task label. A confirmed single tap selects the task through the
 * calendar adapter, and a double tap selects it and then opens either the recurring-task dialog or
 * the general task dialog. A double tap does nothing and returns false when
 * AppActivity.CanOpenInfoDialog refuses.
 */
using System;
using System.Dynamic;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ValdeTra;
using ValdeTra.Mpp;
using Java.Lang;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;

using Debug = System.Diagnostics.Debug;


using Environment = System.Environment;
using Exception = System.Exception;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class TaskTextViewGestureListener : GestureDetector.SimpleOnGestureListener
    {
        Activity context;
        CalendarTaskTextView sender;
        public Task Task { get; set; }
        MPPFile mFile;
        public TaskTextViewGestureListener(Activity context, CalendarTaskTextView sender)
        {
            this.context = context;
            this.sender = sender;

            mFile = AppActivity.MPPFile;
        }
        public override bool OnDoubleTap(MotionEvent e)
        {
            if (!AppActivity.CanOpenInfoDialog())
                return false;

            // The check reads the view's task, but the code below uses the listener's Task. They
            // match because the view's Task setter writes to both.
            if (sender.Task == null)
            {
                throw new NullTaskException("Task not set");
            }
            // sender.Calendar must be set here. It is a different property from the CalendarView
            // given to the view's constructor.
            sender.Calendar.CalendarAdapter.SelectTaskClick(sender, EventArgs.Empty);
            /**Task Dialog*/
            if (Task.Recurring != null && Task.Recurring == true && Task.RecurringTask != null) /**Recurring Task*/
            {
                // This branch is taken only when Recurring is true and RecurringTask exists. A
                // recurring flag without recurrence data goes to the general dialog instead.
                DialogFragment fragment = new RecurringTaskInfoDialog(Task);
                fragment.Show(AppActivity.GetActivity().FragmentManager, "Recurring Task Information Dialog");
            }
            else /**Normal/SubProject Task task*/
            {
                DialogFragment fragment = new TaskInfoDialog(AppActivity.GetActivity(), Task, 1, false);
                fragment.Show(AppActivity.GetActivity().FragmentManager, "TaskInfo Dialog");
            }
            return true;
        }
        public override bool OnDown(MotionEvent e)
        {
            return true;
        }
        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            if (sender.Task == null)
            {
                throw new NullTaskException("Task not set");
            }
            // Both handlers throw NullTaskException when the view has no task.
            sender.Calendar.CalendarAdapter.SelectTaskClick(sender, EventArgs.Empty);

            return base.OnSingleTapConfirmed(e);
        }
    }
}
