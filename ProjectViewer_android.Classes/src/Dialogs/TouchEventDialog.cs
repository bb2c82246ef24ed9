/*
 * Dialog that, on each touch-down, clears focus and hides the soft keyboard when an EditText has
 * focus, and otherwise lets touches outside the dialog cancel it.
 */
using System;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Environment = Android.OS.Environment;

namespace ProjectViewer_android.Classes.Dialogs
{
    internal class TouchEventDialog : Dialog
    {
        Activity parentActivity;
        public TouchEventDialog(Activity activity) : base(activity)
        {
            parentActivity = activity;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down)
            {
                View v = this.CurrentFocus;
                if (v is EditText)
                {
                    // Cancellation is turned off first so that a tap meant only to dismiss the
                    // keyboard does not also close the dialog.
                    SetCancelable(false);
                    SetCanceledOnTouchOutside(false);
                    v.ClearFocus();
                    InputMethodManager imm = (InputMethodManager)parentActivity.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(v.WindowToken, 0);
                }
                else
                {
                    SetCancelable(true);
                    SetCanceledOnTouchOutside(true);
                }
            }
            // Base handling runs after the flags are set, so an outside-touch cancel follows them.
            return base.OnTouchEvent(ev);
        }
    }
}
