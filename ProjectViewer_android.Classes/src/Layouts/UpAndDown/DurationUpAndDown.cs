/*
 * Stepper for a duration. Amount holds the number and CurrentDurationUnit holds its unit; the
 * display shows the number, a space and the unit name, using the singular name only when Amount is
 * exactly 1. The buttons move Amount by whole steps, and leaving the box parses the text with
 * m_Validator. That validator is a DurationValidator by default, and subclasses replace it after
 * this constructor has run. Setting AllowText suppresses both the error toast and the rewritten
 * text ending in a question mark.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android;
using ValdeTra.support.Validators;
using System;
using Java.Lang;

namespace ProjectViewer_android.Classes.Layouts.UpAndDown
{
    public class DurationUpAndDown : UpAndDown
    {
        
        #region "Hack"
        public IValidator m_Validator;
        public DurationTimeUnits CurrentDurationUnit { get; set; }
        public bool AllowText = false;
        #endregion
        
        #region Constructors
        
        public DurationUpAndDown (Context context) : this (context, null)
        {
        }
        
        public DurationUpAndDown (Context context, IAttributeSet attrs) : this (context, attrs, 0)
        {
        }
        
        public DurationUpAndDown (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            m_Validator = new DurationValidator (AppActivity.MPPFile);
        }
        
        #endregion
        
        #region Overrides

        protected override void Decrement (object sender, EventArgs ev)
        {
            if (Validate != null)
            {
                Validate ();
                Validate = null;
            }
            // Floor after subtracting lands on a whole number: 2.5 gives 1 and 3 gives 2. The
            // result is then clamped to MinimumAmount.
            Amount = (float) System.Math.Floor (Amount - 1);
            if (Amount <= MinimumAmount)
                Amount = MinimumAmount;
            DisplayValue ();
        }

        protected override void DisplayValue ()
        {
            // The comparison is exact, so 1.5 uses the plural name.
            if (Amount.Equals (1f))
                Text = Amount + " " + CurrentDurationUnit.SingularTimeUnit;
            else
                Text = Amount + " " + CurrentDurationUnit.PluralTimeUnit;
        }

        protected override void Increment (object sender, EventArgs ev)
        {
            if (Validate != null)
            {
                Validate ();
                Validate = null;
            }
            // No upper bound applies here; 2.5 gives 3.
            Amount = (float) System.Math.Floor (Amount + 1);
            DisplayValue ();
        }
        
        protected override void textBox_Leave (object sender, EventArgs e)
        {
            IsValueValid = true;
            // Empty text leaves Amount, unit and Text untouched.
            if (Text != "")
            {
                try
                {
                    Duration userInput = m_Validator.GetValidatedUserInput (Text);
                    Amount = userInput.Time;
                    // The unit is replaced only when the parsed one has both names; otherwise the
                    // previous unit stays.
                    if (userInput.TimeUnit.SingularTimeUnit != null && userInput.TimeUnit.PluralTimeUnit != null)
                        CurrentDurationUnit = userInput.TimeUnit;
                    // Text containing a question mark is rewritten into the normalised form ending
                    // in one, unless AllowText is set. Other valid input keeps the typed text as
                    // it is.
                    if (Text.Contains ("?") && !AllowText)
                        DisplayOnLeave();
                }
                catch (System.FormatException ex)
                {
                    // On a parse error Amount keeps its old value and the typed text stays in the
                    // box; only IsValueValid records the failure.
                    IsValueValid = false;
                    if (!AllowText)
                    {
                        Toast.MakeText(AppActivity.GlobalContext, ex.Message, ToastLength.Long).Show();
                    }
                }
            }
        }

        private void DisplayOnLeave ()
        {
            if (Amount.Equals (1f))
                Text = Amount + " " + CurrentDurationUnit.SingularTimeUnit + "?";
            else
                Text = Amount + " " + CurrentDurationUnit.PluralTimeUnit + "?";
        }
        
        #endregion
        
    }
}
