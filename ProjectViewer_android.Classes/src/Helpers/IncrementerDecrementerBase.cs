/*
 * Keeps one double value for a stepper and mirrors it in a number field between a minus and a plus
 * button. Every change goes through SetValue. That includes the buttons, typed entries, and the
 * Min, Max and CurrentValue setters. SetValue lets the subclass round the number, clamps it, and
 * shows it with the subclass's Show. ValueChanged fires only when the stored number differs
 * afterwards.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ProjectViewer_android.Classes.Helpers
{
    /// <summary>
    /// A number field between a minus and a plus button. The buttons move the value by the step,
    /// and the value always stays between the minimum and the maximum; typed text is read when the
    /// field loses the focus.
    /// </summary>
    public abstract class IncrementerDecrementerBase : LinearLayout
    {
        private readonly Button decrementButton;
        private readonly Button incrementButton;
        private readonly EditText valueText;

        private double value;
        private double min = double.MinValue;
        private double max = double.MaxValue;

        public event Action ValueChanged;

        protected IncrementerDecrementerBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Horizontal;

            decrementButton = new Button(context) { Text = "-" };
            valueText = new EditText(context) { InputType = Android.Text.InputTypes.ClassNumber };
            incrementButton = new Button(context) { Text = "+" };

            // Steps go through SetValue, so they are clamped: with max 10, value 9 and step 2,
            // plus gives 10.
            decrementButton.Click += (sender, e) => SetValue(value - Step);
            incrementButton.Click += (sender, e) => SetValue(value + Step);
            valueText.FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                    ReadTypedValue();
            };

            AddView(decrementButton);
            AddView(valueText);
            AddView(incrementButton);

            ShowValue();
        }

        protected double Step { get; set; } = 1;

        protected double Min
        {
            get { return min; }
            set
            {
                // Re-clamps the current value at once. While the value is still 0, setting Min to
                // 5 moves it to 5 and raises ValueChanged.
                min = value;
                SetValue(this.value);
            }
        }

        protected double Max
        {
            get { return max; }
            set
            {
                max = value;
                SetValue(this.value);
            }
        }

        protected double CurrentValue
        {
            get
            {
                // Reading picks up text that was typed but not yet read, so this getter can itself
                // change the value and raise ValueChanged.
                ReadTypedValue();
                return value;
            }
            set { SetValue(value); }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                decrementButton.Enabled = value;
                incrementButton.Enabled = value;
                valueText.Enabled = value;
            }
        }

        protected abstract double Round(double number);

        protected abstract string Show(double number);

        private void ReadTypedValue()
        {
            double typed;
            // Parsed with the current culture. Text that can't be read, such as an empty field, is
            // replaced by the last good value instead of changing it.
            if (double.TryParse(valueText.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
                SetValue(typed);
            else
                ShowValue();
        }

        private void SetValue(double number)
        {
            // Rounds first, then clamps to [min, max]; if min ever exceeds max, max wins.
            number = Math.Min(Math.Max(Round(number), min), max);
            bool changed = number != value;
            value = number;
            ShowValue();
            if (changed)
                ValueChanged?.Invoke();
        }

        private void ShowValue()
        {
            string text = Show(value);
            // Leaves the field untouched when it already shows this text.
            if (valueText.Text != text)
                valueText.Text = text;
        }
    }
}
