/*
 * Edits assignment units as text between a down and an up button. Inititialize and textBox_Leave
 * turn text into Amount through UnitsValidator, choosing the work or the material rule by
 * ResourceType. DisplayValue writes Amount back with a % sign or the material label. Each step
 * first reads the typed text, so it starts from what is shown.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Widget;
using ValdeTra.Mpp;

namespace ProjectViewer_android.Classes.Layouts.UpAndDown
{
    /// <summary>
    /// Assignment units of a resource: a percentage for work resources ("50%"), an amount with
    /// the material label for material resources ("3 tons"). Steps are whole units.
    /// </summary>
    public class UnitsUpdAndDown : UpAndDown
    {
        public UnitsUpdAndDown(Context context) : this(context, null)
        {
        }

        public UnitsUpdAndDown(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public UnitsUpdAndDown(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public MPPResourceTypeEnum ResourceType { get; set; }

        public string MaterialLabel { get; set; }

        public UnitsValidator Validator { get; } = new UnitsValidator();

        /// <summary>
        /// Reads the units shown in the grid cell into the input.
        /// </summary>
        public void Inititialize(string units)
        {
            IsValueValid = true;
            try
            {
                // Unreadable units from the grid give 0 without any message, unlike typed text.
                Amount = ResourceType == MPPResourceTypeEnum.Work ? Validator.GetValidatedUserInputForWork(units) : Validator.GetValidatedUserInputForMaterial(units);
            }
            catch (FormatException)
            {
                Amount = 0;
            }
            DisplayValue();
        }

        protected override void Decrement(object sender, EventArgs ev)
        {
            textBox_Leave(sender, ev);
            // Ceiling before the step lands on whole units: 2.5 goes to 2, 2 to 1, and 0.4 to 0,
            // never below MinimumAmount.
            Amount = Math.Max(MinimumAmount, (float)Math.Ceiling(Amount) - 1);
            DisplayValue();
        }

        protected override void Increment(object sender, EventArgs ev)
        {
            textBox_Leave(sender, ev);
            // Floor before the step: 2.5 goes to 3, and 2 also goes to 3.
            Amount = (float)Math.Floor(Amount) + 1;
            DisplayValue();
        }

        protected override void DisplayValue()
        {
            if (ResourceType == MPPResourceTypeEnum.Work)
                Text = Amount.ToString(CultureInfo.CurrentCulture) + "%";
            else
                Text = Amount.ToString(CultureInfo.CurrentCulture) + " " + MaterialLabel;
        }

        protected override void textBox_Leave(object sender, EventArgs e)
        {
            IsValueValid = true;
            try
            {
                // A failed read marks the value invalid and shows the exception's message. It
                // keeps the previous Amount, which a following step then uses.
                Amount = ResourceType == MPPResourceTypeEnum.Work ? Validator.GetValidatedUserInputForWork(Text) : Validator.GetValidatedUserInputForMaterial(Text);
            }
            catch (FormatException ex)
            {
                IsValueValid = false;
                Toast.MakeText(AppActivity.GlobalContext, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Reads typed units: a number, followed for work by an optional "%" and for material by
        /// an optional label. Negative units are refused.
        /// </summary>
        public class UnitsValidator
        {
            public float GetValidatedUserInputForWork(string text)
            {
                // TrimEnd removes every trailing %, and the Trim in ReadNumber allows a space
                // before it: "50 %" gives 50.
                return ReadNumber(text.Trim().TrimEnd('%'));
            }

            public float GetValidatedUserInputForMaterial(string text)
            {
                string trimmed = text.Trim();
                int end = 0;
                // Only the leading run of digits, dots, commas and minus signs is kept. "3 tons"
                // gives 3, while "tons" leaves an empty string that fails to parse.
                while (end < trimmed.Length && (char.IsDigit(trimmed[end]) || trimmed[end] == '.' || trimmed[end] == ',' || trimmed[end] == '-'))
                    end++;
                return ReadNumber(trimmed.Substring(0, end));
            }

            private static float ReadNumber(string text)
            {
                float value;
                // The current culture decides the decimal mark. "1,5" reads as 1.5 where the comma
                // is the decimal separator and fails where it is not. A negative number also
                // fails.
                if (!float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value) || value < 0)
                    throw new FormatException();
                return value;
            }
        }
    }
}
