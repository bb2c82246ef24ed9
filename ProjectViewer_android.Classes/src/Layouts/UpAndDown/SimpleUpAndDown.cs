/*
 * Integer or decimal stepper that keeps its value only in Text and uses Amount as the step size.
 * It defaults to a step of 1, integer mode and a maximum of 100. Each button press parses Text,
 * adds or subtracts the step and clamps the result between MinimumAmount and MaximumAmount;
 * leaving the box only clamps. Text that cannot be parsed is replaced by a bound instead of being
 * reported.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ProjectViewer_android.Classes.Layouts.UpAndDown
{
    public class SimpleUpAndDown : UpAndDown
    {
        #region Constructors
        
        public SimpleUpAndDown (Context context) : this (context, null)
        {
        }
        
        public SimpleUpAndDown (Context context, IAttributeSet attrs) : this (context, attrs, 0)
        {
        }
        
        public SimpleUpAndDown (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            // Amount here is the step size, not the displayed value.
            Amount = 1;
            IsInteger = true;
            MaximumAmount = 100;
        }
        
        #endregion
        
        #region Overrides
        
        protected override void Decrement (object sender, System.EventArgs ev)
        {
            try 
            {
                // In integer mode the step is truncated, so a step of 1.5 subtracts 1.
                if (!IsInteger)
                {
                    float num = float.Parse (Text);
                    num = num - Amount;
                    if (num < MinimumAmount)
                        num = MinimumAmount;
                    Text = num.ToString ();
                }
                else
                {
                    int num = int.Parse (Text);
                    num = num - (int)Amount;
                    if (num < MinimumAmount)
                        num = (int)MinimumAmount;
                    Text = num.ToString ();
                }
            } 
            catch (System.FormatException)
            {
                // Text that cannot be parsed, such as an empty box, or a number too large for the
                // parse type resets to MinimumAmount on decrement.
                Text = MinimumAmount.ToString ();
            } 
            catch (System.OverflowException)
            {
                Text = MinimumAmount.ToString ();
            }
        }
        
        protected override void DisplayValue ()
        {
        }
        
        protected override void Increment (object sender, System.EventArgs ev)
        {
            try 
            {
                if (!IsInteger)
                {
                    float num = float.Parse (Text);
                    num = num + Amount;
                    if (num > MaximumAmount)
                        num = MaximumAmount;
                    Text = num.ToString ();
                }
                else
                {
                    int num = int.Parse (Text);
                    num = num + (int)Amount;
                    if (num > MaximumAmount)
                        num = (int)MaximumAmount;
                    Text = num.ToString ();
                }
            } 
            catch (System.FormatException)
            {
                // The same failures reset to MaximumAmount on increment.
                Text = MaximumAmount.ToString ();
            } 
            catch (System.OverflowException)
            {
                Text = MaximumAmount.ToString ();
            }
        }
        
        protected override void textBox_Leave (object sender, System.EventArgs e)
        {
            try
            {
                // Leaving the box only clamps; no step is applied. With the defaults, "150"
                // becomes "100" and "-5" becomes MinimumAmount.
                if (!IsInteger)
                {
                    float num = float.Parse (Text);
                    if (num > MaximumAmount)
                        Text = MaximumAmount.ToString ();
                    else if (num < MinimumAmount)
                        Text = MinimumAmount.ToString ();
                    else
                        Text = num.ToString ();
                }
                else
                {
                    // In integer mode decimal text such as "2.5" fails int.Parse and therefore
                    // falls to MaximumAmount.
                    int num = int.Parse (Text);
                    if (num > MaximumAmount)
                        Text = MaximumAmount.ToString ();
                    else if (num < MinimumAmount)
                        Text = MinimumAmount.ToString ();
                    else
                        Text = num.ToString ();
                }
            } 
            catch (System.FormatException)
            {
                // On leaving, a parse failure yields MaximumAmount, as Increment does, and not
                // MinimumAmount.
                Text = MaximumAmount.ToString ();
            } 
            catch (System.OverflowException)
            {
                Text = MaximumAmount.ToString ();
            }
        }
        #endregion
        
        #region Methods
        
        private float m_MaximumAmount;
        public float MaximumAmount {
            get
            {
                return this.m_MaximumAmount;
            }
            set
            {
                this.m_MaximumAmount = value;
            }
        }
        
        /// <summary>
        /// Chooses between int.Parse and float.Parse in every handler; switching it does not
        /// reformat the current Text.
        /// </summary>
        public bool IsInteger { get; set; }
        
        #endregion
    }
}
