/*
 * Percentage stepper: each button press moves Amount to the neighbouring multiple of 5, with a
 * floor at MinimumAmount and no stepping up from 100. When the box is left, the typed text is
 * parsed through CompleteValidator. Every path ends in DisplayValue, which rewrites Text from
 * Amount.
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
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Layouts.UpAndDown
{
    public class CompleteUpAndDown : UpAndDown
    {
        public CompleteUpAndDown(Context context) : this(context, null)
        {
        }

        public CompleteUpAndDown(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public CompleteUpAndDown(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        #region Overrides

        protected override void Decrement (object sender, EventArgs ev)
        {
            
            // A pending Validate callback runs once before the first step and is then cleared, so
            // later presses skip it.
            if (Validate != null) 
            {
                Validate ();
                Validate = null;
            }
            // Drops to the previous multiple of 5: 40 gives 35, 37 gives 37 - 2 = 35, and 37.5
            // gives 35.
            if (Amount % 5 == 0)
                Amount = (float) Java.Lang.Math.Floor (Amount - 5);
            else
            {
                float input = Amount % 5;
                Amount = (float) Java.Lang.Math.Floor (Amount - input);
            }
            if (Amount <= MinimumAmount)
                Amount = MinimumAmount;

            DisplayValue();
        }

        protected override void DisplayValue ()
        {
            Text = Amount + "%";
        }

        protected override void Increment (object sender, EventArgs ev)
		{
			if (Validate != null)
			{
				Validate ();
				Validate = null;
			}
			// Rises to the next multiple of 5, which for any Amount below 100 is at most 100: 37
			// gives 40, 98 gives 100, and 100 stays put.
			if (Amount < 100)
			{
                if (Amount % 5 == 0)
                    Amount = (float) Java.Lang.Math.Floor (Amount + 5);
                else
                {
                    float input = Amount % 5;
                    Amount = (float) Java.Lang.Math.Floor (Amount + 5 - input);
                }
            }
            DisplayValue();
        }
        
        protected override void textBox_Leave (object sender, EventArgs e)
		{
			IsValueValid = true;
			try
			{
				string userInput = new CompleteValidator (AppActivity.lang).GetValidatedUserInput (Text);
				// An empty validated result leaves Amount unchanged.
				if (userInput != "")
				{
					Amount = float.Parse (userInput);
				}
			}
			catch (System.FormatException ex)
			{
				IsValueValid = false;
                Toast.MakeText(AppActivity.GlobalContext, ex.Message, ToastLength.Long).Show();
			}
			finally
			{
				// This runs even after a parse error, so invalid text is replaced by the last good
				// Amount followed by a percent sign.
				DisplayValue ();
			}
		}

        #endregion

    }
}
