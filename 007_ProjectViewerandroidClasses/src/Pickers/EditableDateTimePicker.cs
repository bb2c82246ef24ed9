using Android.Content;
using Android.Util;
using Android.Widget;

namespace ProjectViewer_android.Classes.Pickers
{
    /// <summary>
    /// Date and time picker used as an in-place editor (grid cells); its text field is the
    /// picker itself.
    /// </summary>
    public class EditableDateTimePicker : CustomDateTimePicker
    {
        public EditableDateTimePicker(Context context) : base(context)
        {
        }

        public EditableDateTimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditText GetEditText()
        {
            return this;
        }
    }
}
