/*
 * A dialog that, on each touch down reaching it, hides the soft keyboard if an EditText has focus
 * and makes the dialog non-cancelable for that touch. With any other focus it makes the dialog
 * cancelable again, by the back key and by a touch outside.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace ProjectViewer_android.Classes.Dialogs
{
    class TouchEventDialog : Dialog
    {
        private Activity parentActivity;

        public TouchEventDialog(Activity activity) : base(activity)
        {
            parentActivity = activity;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            if (ev.Action==MotionEventActions.Down)//user taps the screen
            {
                View view=CurrentFocus;
                if(view is EditText)
                {
                    SetCancelable(false);
                    SetCanceledOnTouchOutside(false);
                    //Clears focus to be able to press out of text box to hide the keyboard
                    view.ClearFocus();

                    //Hides the keyboard
                    var inputManager=(InputMethodManager)parentActivity.GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(view.WindowToken,HideSoftInputFlags.None);
                }
                else
                {
                    SetCancelable(true);
                    SetCanceledOnTouchOutside(true);
                }
            }
            // The flags are set before the base call, which handles touches outside the window, so
            // a tap that only closes the keyboard does not also close the dialog.
            return base.OnTouchEvent(ev);
        }
    }
}
