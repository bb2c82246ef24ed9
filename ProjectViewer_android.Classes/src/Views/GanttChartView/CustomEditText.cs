/*
 * Single-line edit box with white text that serves as an IEditControl: it returns itself from
 * GetEditText and exposes its text through the read-only TextValue. When it loses focus, two
 * separate FocusChange handlers registered in the constructor run the EditingEnded callback, if
 * one is set, and hide the soft keyboard.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidX.Core.Content;

using ProjectViewer_android.Interfaces;


namespace ProjectViewer_android.Classes.Views.GanttChartView
{
    public class CustomEditText : EditText, IEditControl
    {
        public CustomEditText(Context context)
            : this(context, null)
        {
        }

        public CustomEditText(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public CustomEditText(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {

            Gravity = GravityFlags.CenterVertical;

            SetTextColor(ContextCompat.GetColorStateList(AppActivity.GlobalContext, Resource.Color.white));

            FocusableInTouchMode = true;
            SetSingleLine(true);

            // Checks IsFocused rather than the event args; when EditingEnded is null, the
            // null-conditional call skips it.
            this.FocusChange += delegate {
                if(!IsFocused)
                    editingEnded?.Invoke();
            };
            this.FocusChange += this.EditTextFocusChange;
        }

        System.Action editingEnded;

        public Android.Widget.EditText GetEditText()
        {
            return this;
        }

        private void EditTextFocusChange(object sender, Android.Views.View.FocusChangeEventArgs args)
        {
            // Acts only on focus loss; the window token of the sender tells the input method which
            // keyboard to close.
            if (args.HasFocus == false)
            {
                var im = (InputMethodManager)AppActivity.GlobalContext.GetSystemService(Context.InputMethodService);
                im.HideSoftInputFromWindow(((EditText)sender).WindowToken, 0);
            }
        }

        public System.Action EditingEnded
        {
            get { return this.editingEnded; }
            set { this.editingEnded = value; }
        }

        public string TextValue
        {
            get { return base.Text; }
        }

    }
}
