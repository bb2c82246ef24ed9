using Android.Content;
using Android.Util;

namespace ProjectViewer_android.Classes.Pickers
{
    /// <summary>
    /// Date-only picker (filter values); it starts on today's date.
    /// </summary>
    public class ReflectionDatePicker : CustomDateTimePicker
    {
        public ReflectionDatePicker(Context context) : base(context)
        {
            IsTimeAvailable = false;
        }

        public ReflectionDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            IsTimeAvailable = false;
        }
    }
}
