/*
 * A one-button message dialog whose view tree is built entirely in code. It has a bold title, a 1
 * dp divider below it, and a vertical block holding the message and an OK button. The constructor
 * puts title and message into the Arguments bundle, and OnViewCreated reads them back, so a
 * fragment recreated through the parameterless constructor still gets its texts. Tapping OK
 * dismisses the dialog, and OnDismiss then runs the action stored by SetOnDismiss. The static Show
 * builds, shows and returns the dialog so callers can attach that action afterwards.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class InformationDialog : DialogFragment
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        private TextView _titleTextView;
        private TextView _messageTextView;
        private Button _okBtn;

        private Action _onDismiss;

        /// <summary>
        /// Used when the fragment is recreated; Title and Message are then filled from Arguments in
        /// OnViewCreated.
        /// </summary>
        public InformationDialog()
        {
        }

        public InformationDialog(string title, string message)
        {
            Title = title;
            Message = message;
            // The bundle keys "title" and "message" must match those read in OnViewCreated.
            Bundle args = new Bundle();
            args.PutString("title", title);
            args.PutString("message", message);
            Arguments = args;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The title feature and background are set on the window before any content view is
            // returned.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Color.dialog_background);

            RelativeLayout mainView = new RelativeLayout(Activity);
            mainView.SetBackgroundResource(Resource.Drawable.bg_white_top_corner);

            _titleTextView = new TextView(Activity);
            mainView.AddView(_titleTextView);
            // Generated ids let RelativeLayout rules refer to sibling views: the divider sits
            // below the title, and the content sits below the divider.
            _titleTextView.Id = AppActivity.GenerateViewId();
            _titleTextView.SetBackgroundResource(Resource.Drawable.bg_lightgrey_square);
            _titleTextView.SetTextColor(Color.Black);
            _titleTextView.SetTextSize(ComplexUnitType.Sp, 17);
            _titleTextView.SetTypeface(_titleTextView.Typeface, TypefaceStyle.Bold);
            _titleTextView.Gravity = GravityFlags.Center;
            _titleTextView.SetPadding(0, 5.DpToPx(), 0, 5.DpToPx());

            // AddView on a RelativeLayout gives the child RelativeLayout.LayoutParams, so the cast
            // holds and the params are edited in place after adding.
            RelativeLayout.LayoutParams titleParams = (RelativeLayout.LayoutParams)_titleTextView.LayoutParameters;
            titleParams.Width = ViewGroup.LayoutParams.MatchParent;
            titleParams.Height = ViewGroup.LayoutParams.WrapContent;
            titleParams.AddRule(LayoutRules.AlignParentTop);

            View hLineView = new View(Activity);
            mainView.AddView(hLineView);
            hLineView.Id = AppActivity.GenerateViewId();
            hLineView.SetBackgroundColor(Color.ParseColor("#BFBFBF"));

            RelativeLayout.LayoutParams hLineParams = (RelativeLayout.LayoutParams)hLineView.LayoutParameters;
            hLineParams.Width = ViewGroup.LayoutParams.MatchParent;
            hLineParams.Height = 1.DpToPx();
            hLineParams.AddRule(LayoutRules.Below, _titleTextView.Id);

            LinearLayout mainLayout = new LinearLayout(Activity);
            mainLayout.Orientation = Orientation.Vertical;
            mainLayout.SetPadding(10.DpToPx(), 5.DpToPx(), 10.DpToPx(), 10.DpToPx());
            // The message and button are centred inside the vertical content block.
            mainLayout.SetGravity(GravityFlags.Center);
            mainLayout.SetHorizontalGravity(GravityFlags.CenterHorizontal);
            mainView.AddView(mainLayout);

            RelativeLayout.LayoutParams mainLayoutParams = (RelativeLayout.LayoutParams)mainLayout.LayoutParameters;
            mainLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
            mainLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
            mainLayoutParams.AddRule(LayoutRules.Below, hLineView.Id);

            _messageTextView = new TextView(Activity);
            // This child belongs to a LinearLayout, so only width and height are changed through
            // the base LayoutParams.
            mainLayout.AddView(_messageTextView);
            (_messageTextView as View).LayoutParameters.Width = ViewGroup.LayoutParams.WrapContent;
            (_messageTextView as View).LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
            _messageTextView.Gravity = GravityFlags.Center;
            _messageTextView.SetTextSize(ComplexUnitType.Sp, 15);
            _messageTextView.SetTextColor(Color.ParseColor("#212121"));
            (_messageTextView as View).SetPadding(5.DpToPx(), 5.DpToPx(), 5.DpToPx(), 10.DpToPx());

            _okBtn = new Button(Activity);
            mainLayout.AddView(_okBtn);
            (_okBtn as View).LayoutParameters.Width = 110.DpToPx();
            (_okBtn as View).LayoutParameters.Height = 30.DpToPx();
            (_okBtn as View).SetPadding(5.DpToPx(), 0, 5.DpToPx(), 0);
            _okBtn.SetTextSize(ComplexUnitType.Sp, 15);
            _okBtn.SetBackgroundResource(Resource.Drawable.primary_light_button);
            // A color state list lets the button text change with the button's state.
            _okBtn.SetTextColor(Compatibility.Context.GetColorStateList(this.Activity, Resource.Color.light_btn_text));
            _okBtn.Click += _okBtn_Click;

            return mainView;
        }

        public override void OnStart()
        {
            base.OnStart();

            if (Dialog == null)
                return;

            // On tablets the width is the smaller of screen width and dialog_width; height wraps
            // content.
            if (AndroidHelper.Application.IsTablet)
            {
                var dm = AppActivity.GetActivity().Resources.DisplayMetrics;
                var width = Math.Min(dm.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        void _okBtn_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Values from Arguments replace the property values whenever a bundle is present.
            if (Arguments != null)
            {
                Title = Arguments.GetString("title");
                Message = Arguments.GetString("message");
            }
            _titleTextView.Text = Title;
            _messageTextView.Text = Message;
            // The OK label is translated each time the view is created.
            _okBtn.Text = AppActivity.Internationalize("kOK");
        }

        public void Show()
        {
            // Shows through the current activity's FragmentManager with a fixed tag.
            base.Show(AppActivity.GetActivity().FragmentManager, "Information Dialog");
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // Nothing runs when no action was registered.
            _onDismiss?.Invoke();
        }

        /// <summary>
        /// Can be called after Show, since the action is read only when the dialog is dismissed.
        /// </summary>
        public void SetOnDismiss(Action onDismiss)
        {
            _onDismiss = onDismiss;
        }

        /// <summary>
        /// Returns the shown instance so the caller can still register a dismiss action.
        /// </summary>
        public static InformationDialog Show(string title, string message)
        {
            InformationDialog inf = new InformationDialog(title, message);
            inf.Show();
            return inf;
        }
    }
}
