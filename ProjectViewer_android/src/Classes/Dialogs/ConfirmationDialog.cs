/*
 * A yes/no/cancel dialog configured by callers through its public fields before Show;
 * OnViewCreated copies them into the views. Each button sets its own flag, dismisses, then runs
 * its callback. OnDismiss runs OnDismissCallback only when no flag is set, that is, for closes
 * that did not come from a button. Without an OnNeutral action the neutral button is hidden and
 * the user cannot cancel by back or outside touch.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class ConfirmationDialog : DialogFragment
    {
        public String Title;
        public string Message;

        public string PositiveLabel;
        public Action OnPositive;

        public string NegativeLabel;
        public Action OnNegative;

        public string NeutralLabel;
        public Action OnNeutral;

        public Action OnDismissCallback;

        private TextView titleTv;
        private TextView messageTv;
        private Button positiveBtn;
        private Button negativeBtn;
        private Button neutralBtn;

        /// <summary>
        /// These flags record which button closed the dialog and are read in OnDismiss.
        /// </summary>
        private bool positiveCalled;
        private bool negativeCalled;
        private bool neutralCalled;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            return inflater.Inflate(Resource.Layout.ConfirmationDialog, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            titleTv = view.FindViewById<TextView>(Resource.Id.titleTextView);
            messageTv = view.FindViewById<TextView>(Resource.Id.messageTextView);
            positiveBtn = view.FindViewById<Button>(Resource.Id.btnPositive);
            negativeBtn = view.FindViewById<Button>(Resource.Id.btnNegative);
            neutralBtn = view.FindViewById<Button>(Resource.Id.btnNeutral);

            titleTv.Text = Title;
            messageTv.Text = Message;

            // A null label falls back to the translated yes, no or cancel text; an empty string is
            // kept as given.
            positiveBtn.Text = PositiveLabel ?? AppActivity.Internationalize("kBool_yes");
            negativeBtn.Text = NegativeLabel ?? AppActivity.Internationalize("kBool_no");
            neutralBtn.Text = NeutralLabel ?? AppActivity.Internationalize("kCancel");

            // Unsubscribing first keeps each button at one handler if OnViewCreated runs again.
            positiveBtn.Click -= PositiveBtn_Click;
            positiveBtn.Click += PositiveBtn_Click;

            negativeBtn.Click -= NegativeBtn_Click;
            negativeBtn.Click += NegativeBtn_Click;

            neutralBtn.Click -= NeutralBtn_Click;
            neutralBtn.Click += NeutralBtn_Click;

            //hide neutral button if no action on neutral button 
            if (OnNeutral == null)
            {
                neutralBtn.Visibility = ViewStates.Gone;
                // With no neutral action, back and outside touches are disabled, so the user
                // closes the dialog only through the positive or negative button.
                Cancelable = false;
                Dialog.SetCanceledOnTouchOutside(false);
            }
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

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            if (!positiveCalled && !negativeCalled && !neutralCalled)
            {
                OnDismissCallback?.Invoke();
            }
        }

        private void PositiveBtn_Click(object sender, EventArgs e)
        {
            // The flag is set before Dismiss so OnDismiss skips OnDismissCallback; the callback
            // runs after Dismiss has been requested.
            positiveCalled = true;
            Dismiss();
            OnPositive?.Invoke();
        }

        private void NegativeBtn_Click(object sender, EventArgs e)
        {
            negativeCalled = true;
            Dismiss();
            OnNegative?.Invoke();
        }

        private void NeutralBtn_Click(object sender, EventArgs e)
        {
            neutralCalled = true;
            Dismiss();
            OnNeutral?.Invoke();
        }

        /// <summary>
        /// Cancelling runs OnNeutral directly without setting neutralCalled.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            OnNeutral?.Invoke();
        }

        public void Show()
        {
            // Shows through the current activity's FragmentManager under a fixed tag.
            Show(AppActivity.GetActivity().FragmentManager, "Confirmation Dialog");
        }
    }
}
