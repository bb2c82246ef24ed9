/*
 * Stepper for fractional values with no rounding, so a step of 0.25 from 1 gives 1.25. The public
 * properties pass the base's value, limits and step straight through.
 */
using System.Globalization;
using Android.Content;
using Android.Util;

namespace ProjectViewer_android.Classes.Helpers
{
    /// <summary>
    /// Stepper for decimal numbers (durations, for example 0.25 steps).
    /// </summary>
    public class IncrementerDecrementerDoubleLayout : IncrementerDecrementerBase
    {
        public IncrementerDecrementerDoubleLayout(Context context) : this(context, null)
        {
        }

        public IncrementerDecrementerDoubleLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public double Value
        {
            get { return CurrentValue; }
            set { CurrentValue = value; }
        }

        public double MIN
        {
            get { return Min; }
            set { Min = value; }
        }

        public double MAX
        {
            get { return Max; }
            set { Max = value; }
        }

        public double IncrementerDecrementerValue
        {
            get { return Step; }
            set { Step = value; }
        }

        protected override double Round(double number)
        {
            return number;
        }

        protected override string Show(double number)
        {
            // Shown with the current culture, the same one the base parses typed text with, so
            // 1.25 may appear as 1,25 and still read back.
            return number.ToString(CultureInfo.CurrentCulture);
        }
    }
}
