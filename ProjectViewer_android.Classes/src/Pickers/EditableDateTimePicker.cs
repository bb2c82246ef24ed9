using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using ProjectViewer_android.Interfaces;

namespace ProjectViewer_android.Classes.Pickers
{
    /// <summary>
    /// Date and time picker used as an in-place editor (grid cells); its text field is the
    /// picker itself.
    /// </summary>
    public class EditableDateTimePicker : CustomDateTimePicker, IEditControl
    {
        public EditableDateTimePicker(Context context) : this(context, null)
        {
        }

        public EditableDateTimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Losing the focus ends the editing.
            FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                    EditingEnded?.Invoke();
            };
        }

        public string TextValue
        {
            get { return Text; }
        }

        public Action EditingEnded { get; set; }

        public EditText GetEditText()
        {
            return this;
        }
    }
}
