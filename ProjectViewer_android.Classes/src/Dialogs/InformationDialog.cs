/*
 * Shows a modal message box built entirely in code, with a bold title strip, a thin divider, the
 * message text and a single OK button. The constructor stores the title and message in the
 * fragment's argument bundle, and OnCreate reads them back, so a dialog that the system recreates
 * through the empty constructor still has its text. OnCreateView builds the views, OnViewCreated
 * fills in their text, and OnStart limits the width on tablets. Closing the dialog runs an
 * optional callback registered through SetOnDismiss.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Views;
using ProjectViewer_android.Classes.AndroidHelper;
using Android.Content.Res;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class InformationDialog : DialogFragment
    {
        private TextView _titleTextView;
        private TextView _messageTextView;
        private Button _okBtn;

        /// <summary>
        /// This callback is not saved in the bundle, so it is null after the system recreates the
        /// fragment, and the null-conditional call in OnDismiss then does nothing.
        /// </summary>
        private System.Action _onDismiss;
        public string Title { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// The framework uses this constructor when it recreates the fragment, so Title and Message
        /// then come only from Arguments in OnCreate.
        /// </summary>
        public InformationDialog()
        {
        }
        public InformationDialog(string title, string message)
        {
            Title = title;
            Message = message;
            var args = new Bundle();
            args.PutString("title", title);
            args.PutString("message", message);
            Arguments = args;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Arguments != null)
            {
                Title = Arguments.GetString("title");
                Message = Arguments.GetString("message");
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Window features such as NoTitle must be requested before the dialog's content is
            // set, so they are requested here during view creation rather than in OnStart.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.Edittext);

            var root = new RelativeLayout(Activity);
            root.SetBackgroundResource(Resource.Color.ColorSettingsWindowBackground);

            //title view
            _titleTextView = new TextView(Activity);
            // The view is added to root before its LayoutParameters are read, because AddView
            // gives the child default RelativeLayout params; the cast below depends on this order.
            root.AddView(_titleTextView);
            // The generated ID lets sibling rules such as Below refer to the title.
            _titleTextView.Id = AppActivity.GenerateViewId();
            _titleTextView.SetBackgroundResource(Resource.Color.ColorIdentifier3);
            _titleTextView.SetTextColor(Color.Black);
            _titleTextView.SetTextSize(ComplexUnitType.Sp, 17);
            _titleTextView.SetTypeface(_titleTextView.Typeface, TypefaceStyle.Bold);
            _titleTextView.Gravity = GravityFlags.Center;
            _titleTextView.SetPadding(0, Convertor.DpToPx(5), 0, Convertor.DpToPx(5));

            var titleParams = (RelativeLayout.LayoutParams)_titleTextView.LayoutParameters;
            titleParams.Width = RelativeLayout.LayoutParams.MatchParent;
            titleParams.Height = RelativeLayout.LayoutParams.WrapContent;
            titleParams.AddRule(LayoutRules.AlignParentTop);

            // Draw Border
            var borderView = new View(Activity);
            root.AddView(borderView);
            borderView.Id = AppActivity.GenerateViewId();
            borderView.SetBackgroundColor(Color.ParseColor("#BFBFBF"));
            var borderViewParams = (RelativeLayout.LayoutParams)borderView.LayoutParameters;
            borderViewParams.Width = RelativeLayout.LayoutParams.MatchParent;
            borderViewParams.Height = Convertor.DpToPx(1);
            // The divider sits under the title, and the contents sit under the divider, which
            // stacks the three rows inside the RelativeLayout.
            borderViewParams.AddRule(LayoutRules.Below, _titleTextView.Id);

            //contents view
            var contents = new LinearLayout(Activity);
            contents.Orientation = Android.Widget.Orientation.Vertical;
            contents.SetPadding(Convertor.DpToPx(10), Convertor.DpToPx(5), Convertor.DpToPx(10), Convertor.DpToPx(10));
            contents.SetGravity(GravityFlags.Center);
            contents.SetHorizontalGravity(GravityFlags.CenterHorizontal);
            root.AddView(contents);
            var contentsParams = (RelativeLayout.LayoutParams)contents.LayoutParameters;
            contentsParams.Width = RelativeLayout.LayoutParams.MatchParent;
            contentsParams.Height = RelativeLayout.LayoutParams.WrapContent;
            contentsParams.AddRule(LayoutRules.Below, borderView.Id);

            _messageTextView = new TextView(Activity);
            // The button and the message are children of a LinearLayout, so they get LinearLayout
            // params; only their width and height are changed, and no rules are added.
            contents.AddView(_messageTextView);
            _messageTextView.LayoutParameters.Width = ViewGroup.LayoutParams.WrapContent;
            _messageTextView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
            _messageTextView.Gravity = GravityFlags.Center;
            _messageTextView.SetTextSize(ComplexUnitType.Sp, 15);
            _messageTextView.SetTextColor(Color.ParseColor("#212121"));
            _messageTextView.SetPadding(Convertor.DpToPx(5), Convertor.DpToPx(5), Convertor.DpToPx(5), Convertor.DpToPx(10));

            _okBtn = new Button(Activity);
            contents.AddView(_okBtn);
            _okBtn.LayoutParameters.Width = Convertor.DpToPx(110);
            _okBtn.LayoutParameters.Height = Convertor.DpToPx(30);
            _okBtn.SetPadding(Convertor.DpToPx(5), 0, Convertor.DpToPx(5), 0);
            _okBtn.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
            _okBtn.SetBackgroundResource(Resource.Drawable.Button);
            _okBtn.SetTextColor(Compatibility.Context.GetColorStateList(Activity, Resource.Color.AppColor));
            // The handler only dismisses the dialog, and OnDismiss then runs the callback.
            _okBtn.Click += _okBtn_Click;

            return root;
        }
        public override void OnStart()
        {
            base.OnStart();

            // This guard keeps the Window access below from failing when no dialog exists.
            if (Dialog == null)
                return;

            if(AndroidHelper.Application.IsTablet)
            {
                // The width is the smaller of the screen width and the DialogWidth dimension. For
                // example, a 1200 px screen with the dimension resolving to 900 px gives 900. On
                // non-tablets the default window width is left unchanged.
                int dialogWidth = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.DialogWidth));
                Dialog.Window.SetLayout(dialogWidth, ViewGroup.LayoutParams.WrapContent);
            }
        }
        private void _okBtn_Click(object sender, EventArgs e)
        {
            Dismiss();
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The text is assigned here because the views exist only after OnCreateView, and Title
            // and Message have already been restored in OnCreate.
            _titleTextView.Text = Title;
            _messageTextView.Text = Message;
            _okBtn.Text = AppActivity.Internationalize("kOK");
        }
        public void Show()
        {
            // The dialog is shown through the current activity's FragmentManager under a fixed
            // tag.
            Show(AppActivity.GetActivity().FragmentManager, "Information Dialog");
        }
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            // This runs after the base handling, whatever closed the dialog.
            _onDismiss?.Invoke();
        }
        public void SetOnDismiss(System.Action onDismiss)
        {
            // Only one callback is kept, so a later call replaces the earlier one.
            _onDismiss = onDismiss;
        }
        /// <summary>
        /// The dialog is returned so that the caller can still attach a callback through
        /// SetOnDismiss.
        /// </summary>
        public static InformationDialog Show(string title, string message)
        {
            var dialog = new InformationDialog(title, message);
            dialog.Show();
            return dialog;
        }

    }
}
