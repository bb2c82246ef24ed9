/*
 * Whole-number stepper: Math.Round is applied to the base's double value on every change. The int
 * properties cast it back, so Value, MIN, MAX and the step stay whole.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Util;

namespace ProjectViewer_android.Classes.Helpers
{
    /// <summary>
    /// Whole-number stepper.
    /// </summary>
    public class IncrementerDecrementerLayout : IncrementerDecrementerBase
    {
        public IncrementerDecrementerLayout(Context context) : this(context, null)
        {
        }

        public IncrementerDecrementerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int Value
        {
            get { return (int)CurrentValue; }
            set { CurrentValue = value; }
        }

        public int MIN
        {
            get { return (int)Min; }
            set { Min = value; }
        }

        public int MAX
        {
            get { return (int)Max; }
            set { Max = value; }
        }

        public int IncrementerDecrementerValue
        {
            get { return (int)Step; }
            set { Step = value; }
        }

        protected override double Round(double number)
        {
            // Math.Round sends halves to the even number, so a typed 2.5 becomes 2 and 3.5 becomes
            // 4.
            return Math.Round(number);
        }

        protected override string Show(double number)
        {
            // The value is already whole here, so the cast only removes the decimal part from the
            // display.
            return ((int)number).ToString(CultureInfo.CurrentCulture);
        }
    }
}
