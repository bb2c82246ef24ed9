/*
 * Lag variant of the duration stepper. It swaps in a LagValidator after the base constructor has
 * installed a DurationValidator, rounds down in its own way, and can be filled from a cell's text
 * through Initialize.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ValdeTra.support.Validators;

namespace ProjectViewer_android.Classes.Layouts.UpAndDown
{
    public class LagUpAndDown : DurationUpAndDown
    {

        #region Constructors

        public LagUpAndDown(Context context) : this(context, null)
        {
        }

        public LagUpAndDown(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public LagUpAndDown(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            m_Validator = new LagValidator(AppActivity.MPPFile);
        }

        #endregion

        #region Overrides

        protected override void Decrement(object sender, EventArgs ev)
        {
            // Ceiling is taken before subtracting, so 2.5 gives 2 and 3 gives 2. No Validate call
            // or MinimumAmount clamp happens here.
            Amount = (float)(Math.Ceiling(Amount) - 1);
            DisplayValue();
        }

        #endregion

        #region Method

        public void Initialize(string selectedCell)
        {
            // There is no exception handling here, so whatever the validator throws reaches the
            // caller.
            Duration userInput = m_Validator.GetValidatedUserInput(selectedCell);
            Amount = userInput.Time;
            if (userInput.TimeUnit.SingularTimeUnit != null && userInput.TimeUnit.PluralTimeUnit != null)
                CurrentDurationUnit = userInput.TimeUnit;
            DisplayValue();
        }

        #endregion

    }
}
