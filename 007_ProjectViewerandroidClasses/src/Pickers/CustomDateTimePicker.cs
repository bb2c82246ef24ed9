using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ProjectViewer_android.Classes.Pickers
{
    /// <summary>
    /// Text field that holds a date and time. DateTime is shown with Format (the date part) and
    /// the culture's short time pattern (the time part); IsDateAvailable and IsTimeAvailable hide
    /// either part. Typed text is read back with the same patterns.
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
            if (!DateTime.TryParseExact(text, Pattern, culture, DateTimeStyles.AllowWhiteSpaces, out date)
                && !DateTime.TryParse(text, culture, DateTimeStyles.AllowWhiteSpaces, out date))
            {
                return false;
            }

            if (!IsDateAvailable)
                date = dateTime.Date + date.TimeOfDay;
            else if (!IsTimeAvailable)
                date = date.Date + dateTime.TimeOfDay;

            return true;
        }

        private string Pattern
        {
            get
            {
                string timePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                if (!IsDateAvailable)
                    return timePattern;
                // A pattern that already holds a time part is used as it is.
                if (!IsTimeAvailable || format.IndexOfAny(new[] { 'H', 'h', 'm' }) >= 0)
                    return format;
                return format + " " + timePattern;
            }
        }

        private void ShowDateTime()
        {
            Text = dateTime.ToString(Pattern, CultureInfo.CurrentCulture);
        }
    }
}
