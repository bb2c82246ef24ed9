using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Interfaces;

namespace ProjectViewer_android.Classes.Layouts.UpAndDown
{
    /// <summary>
    /// Base of the up-and-down inputs: a text box with a down and an up button. The subclasses
    /// decide what a step does (Decrement, Increment), how Amount is shown (DisplayValue) and how
    /// typed text is read when the box loses the focus (textBox_Leave).
    /// </summary>
    public abstract class UpAndDown : LinearLayout, IEditControl
    {
        private readonly EditText textBox;
        private readonly Button downButton;
        private readonly Button upButton;

        /// <summary>
        /// Validation still to run before the next step (set by the editor that owns the input).
        /// </summary>
        public Action Validate;

        protected UpAndDown(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Orientation = Orientation.Horizontal;

            textBox = new EditText(context);
            textBox.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
            downButton = new Button(context) { Text = "-" };
            upButton = new Button(context) { Text = "+" };

            downButton.Click += Decrement;
            upButton.Click += Increment;
            textBox.FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                {
                    textBox_Leave(sender, EventArgs.Empty);
                    EditingEnded?.Invoke();
                }
            };

            // The buttons sit in one row behind the text box, with a separator between them
            // (child 1: down, separator, up), where the dialogs find them.
            var buttons = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            buttons.AddView(downButton);
            buttons.AddView(new ImageView(context));
            buttons.AddView(upButton);

            AddView(textBox);
            AddView(buttons);
        }

        public float Amount { get; set; }

        public string TextValue
        {
            get { return Text; }
        }

        public Action EditingEnded { get; set; }

        public EditText GetEditText()
        {
            return textBox;
        }

        public float MinimumAmount { get; set; }

        public bool IsValueValid { get; set; } = true;

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public float TextSize
        {
            get { return textBox.TextSize; }
            set { textBox.TextSize = value; }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                textBox.Enabled = value;
                downButton.Enabled = value;
                upButton.Enabled = value;
            }
        }

        protected abstract void Decrement(object sender, EventArgs ev);

        protected abstract void Increment(object sender, EventArgs ev);

        protected abstract void DisplayValue();

        protected abstract void textBox_Leave(object sender, EventArgs e);
    }
}
