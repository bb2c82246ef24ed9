using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ProjectViewer_android.Classes.Pickers
{
    /// <summary>
    /// Text field that holds a date and time. DateTime is shown with Format (as
    /// DateTime.ToString(Format) gives it), or with the culture's short time pattern when
    /// IsDateAvailable is off. Typed text is read back with the same pattern; a part that the text
    /// does not show (IsTimeAvailable off, or a format without a time) keeps the current value's.
    /// </summary>
    public class CustomDateTimePicker : EditText
    {
        private DateTime dateTime = DateTime.Today;
        private string format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        private bool isDateAvailable = true;
        private bool isTimeAvailable = true;

        public CustomDateTimePicker(Context context) : base(context)
        {
            ShowDateTime();
        }

        public CustomDateTimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ShowDateTime();
        }

        /// <summary>
        /// The shown value: the typed text when it can be read, otherwise the last value set.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                DateTime parsed;
                return ParseDate(Text, out parsed) ? parsed : dateTime;
            }
            set
            {
                dateTime = value;
                ShowDateTime();
            }
        }

        public string Format
        {
            get { return format; }
            set
            {
                // The typed value is kept across the change of the display.
                dateTime = DateTime;
                format = value;
                ShowDateTime();
            }
        }

        public bool IsDateAvailable
        {
            get { return isDateAvailable; }
            set
            {
                // The typed value is kept across the change of the display.
                dateTime = DateTime;
                isDateAvailable = value;
                ShowDateTime();
            }
        }

        public bool IsTimeAvailable
        {
            get { return isTimeAvailable; }
            set
            {
                // The typed value is kept across the change of the display.
                dateTime = DateTime;
                isTimeAvailable = value;
                ShowDateTime();
            }
        }

        /// <summary>
        /// Reads text written with the picker's pattern (or any form the culture reads). A part
        /// that is not shown is taken from the current value.
        /// </summary>
        public bool ParseDate(string text, out DateTime date)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            bool exact = DateTime.TryParseExact(text, Pattern, culture, DateTimeStyles.AllowWhiteSpaces, out date);
            if (!exact && !DateTime.TryParse(text, culture, DateTimeStyles.AllowWhiteSpaces, out date))
            {
                return false;
            }

            if (!IsDateAvailable)
                date = dateTime.Date + date.TimeOfDay;
            else if (!IsTimeAvailable || exact && format.IndexOfAny(new[] { 'H', 'h', 'm' }) < 0)
                date = date.Date + dateTime.TimeOfDay;

            return true;
        }

        private string Pattern
        {
            get
            {
                string timePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                return IsDateAvailable ? format : timePattern;
            }
        }

        private void ShowDateTime()
        {
            Text = dateTime.ToString(Pattern, CultureInfo.CurrentCulture);
        }
    }
}
