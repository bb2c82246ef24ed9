/*
 * A header control that shows either a sign-in button or, once signed in, the account e-mail with
 * a small arrow that opens a drop-down menu. Initialize builds the children only when
 * AppActivity.IsUniversal is set. It wires the button to the sign-in dialog and the control's own
 * click to the menu, then registers the control with RefreshableViewsManager as an IRefreshable.
 * Refresh chooses which children are visible from UPSHelper.Provider. The nested popup view lists
 * the account and sign-out actions, each closing the popup before it runs. SetColor and
 * UpdateColor adapt the colours to the background behind the control.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using ProjectViewer_android.Classes.AndroidHelper;
using Android.Util;
using Android.Graphics.Drawables;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
    public class SignInTopView : RelativeLayout, IRefreshable
    {
        /// <summary>
        /// Menu content placed in a PopupWindow. The owner assigns PopupWindow after creating the
        /// window so that entry clicks can close it.
        /// </summary>
        private class SignInPopupView : LinearLayout
        {
            public PopupWindow PopupWindow;

            /// <summary>
            /// All four standard view constructors funnel into Initialize.
            /// </summary>
            public SignInPopupView(Context context) : base(context)
            {
                Initialize();
            }

            public SignInPopupView(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                Initialize();
            }

            public SignInPopupView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
            {
                Initialize();
            }

            public SignInPopupView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
            {
                Initialize();
            }

            private void Initialize()
            {
                Orientation = Orientation.Vertical;

                this.SetPadding(0, Convertor.DpToPx(8), 0, Convertor.DpToPx(8));

                AddButton(
                    title: AppActivity.Internationalize("kUPS_ManageAccount"),
                    onClick: UPSHelper.ShowAccountInformation
                );

                AddButton(
                    title: AppActivity.Internationalize("kUPS_SignOut"),
                    onClick: UPSHelper.SignOut
                );


            }

            /// <summary>
            /// A StateListDrawable uses the first state set that matches, so the pressed grey must
            /// be added before the empty set, which matches every state, including pressed.
            /// </summary>
            private static StateListDrawable CreateButtonBackgroundSelector()
            {
                var stateListDrawable = new StateListDrawable();
                stateListDrawable.AddState(new int[] { Android.Resource.Attribute.StatePressed }, new ColorDrawable(Color.ParseColor("#e0e0e0")));
                stateListDrawable.AddState(new int[] { }, new ColorDrawable(Color.Transparent));
                return stateListDrawable;
            }

            /// <summary>
            /// Each entry is a clickable TextView at least 123 by 32 dp with centred text. Its
            /// width is set to MatchParent only after AddView, because LayoutParameters is null
            /// until then, so every entry spans the popup.
            /// </summary>
            private void AddButton(string title, System.Action onClick)
            {
                TextView resendCodeTextView = new TextView(this.Context);
                resendCodeTextView.SetTextColor(Color.ParseColor("#212121"));
                resendCodeTextView.Text = title;
                resendCodeTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
                resendCodeTextView.SetMinWidth(Convertor.DpToPx(123));
                resendCodeTextView.SetMinHeight(Convertor.DpToPx(32));
                resendCodeTextView.Gravity = GravityFlags.Center;
                resendCodeTextView.Clickable = true;
                resendCodeTextView.Background = CreateButtonBackgroundSelector();

                resendCodeTextView.Click += (sender, args) =>
                {
                    // The popup closes first; a null action only closes it.
                    this.PopupWindow?.Dismiss();
                    onClick?.Invoke();
                };

                this.AddView(resendCodeTextView);
                resendCodeTextView.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
            }
        }

        private Button _signInBtn;
        private TextView _emailTextView;
        private TextView _downArrow;

        /// <summary>
        /// Created once in Initialize with SignInPopupView as content and shown by
        /// SignInTopView_Click.
        /// </summary>
        private PopupWindow _popupMenu;

        public SignInTopView(Context context) : base(context)
        {
            Initialize();
        }

        public SignInTopView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SignInTopView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SignInTopView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        private void Initialize()
        {
            // With IsUniversal false nothing is built or registered, the fields stay null and the
            // view stays empty.
            if (!AppActivity.IsUniversal)
                return;

            _signInBtn = new Button(this.Context);
            _signInBtn.SetBackgroundResource(Resource.Drawable.bg_velvario_light_button_square);
            _signInBtn.SetTextColor(AndroidHelper.Compatibility.Context.GetColorStateList(this.Context, Resource.Color.sign_in_color_state));
            _signInBtn.SetPadding(
                Convertor.DpToPx(20),
                Convertor.DpToPx(3),
                Convertor.DpToPx(20),
                Convertor.DpToPx(3)
            );
            // Both TextView's and View's minimum sizes are zeroed, so only the padding and the
            // text decide the button's size.
            _signInBtn.SetMinWidth(0);
            _signInBtn.SetMinimumWidth(0);
            _signInBtn.SetMinHeight(0);
            _signInBtn.SetMinimumHeight(0);
            _signInBtn.SetTextSize(ComplexUnitType.Sp, 15);
            _signInBtn.Text = AppActivity.Internationalize("kUPS_SignIn");
            // Removing before adding leaves exactly one handler attached.
            _signInBtn.Click -= SignInBtn_Click;
            _signInBtn.Click += SignInBtn_Click;

            _emailTextView = new TextView(this.Context);
            _emailTextView.Id = AppActivity.GenerateViewId();
            _emailTextView.Text = "";
            _emailTextView.SetTextColor(Color.White);
            this.AddView(_emailTextView);

            // The glyph is rotated -45 degrees and placed to the right of the e-mail through a
            // rule that needs the e-mail's generated Id.
            _downArrow = new TextView(this.Context);
            _downArrow.Text = "◣";
            _downArrow.SetTextColor(Color.White);
            _downArrow.SetTextSize(ComplexUnitType.Sp, 15);
            _downArrow.SetPadding(Convertor.DpToPx(5), 0, 0, Convertor.DpToPx(2));
            _downArrow.Rotation = -45F;
            this.AddView(_downArrow);
            var downArrowTextViewParams = (LayoutParams)_downArrow.LayoutParameters;
            downArrowTextViewParams.AddRule(LayoutRules.RightOf, _emailTextView.Id);

            // The button has no layout rules, so it sits at the top-left where the e-mail also
            // starts; Refresh ensures only one of them is visible.
            this.AddView(_signInBtn);

            var callView = new SignInPopupView(this.Context);
            _popupMenu = new PopupWindow(callView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            callView.PopupWindow = _popupMenu;
            _popupMenu.OutsideTouchable = true;
            // Rounded menu background with a #f5f5f5 fill, a 1 dp #e0e0e0 border and 5 dp corners.
            // OutsideTouchable lets a tap outside the menu close it.
            _popupMenu.SetBackgroundDrawable(CreateRoundedBackground(Color.ParseColor("#f5f5f5").ToArgb(), Color.ParseColor("#e0e0e0"), Convertor.DpToPx(5)));

            // A click on the control opens the menu only when signed in; while signed out, the
            // visible button handles the tap itself.
            base.Click += SignInTopView_Click;

            Refresh();

            RefreshableViewsManager.Instance.Register(this);
        }

        public void UpdateColor(View backgroundView)
        {
            // Only a LockableLayout whose Locked is true gives white; any other view, including
            // null, gives black.
            if (backgroundView is LockableLayout {Locked: true})
            {
                SetColor(Color.White);
            }
            else
            {
                SetColor(Color.Black);
            }
        }

        public void Hide()
        {
            this.Visibility = ViewStates.Gone;
        }

        public void Show()
        {
            this.Visibility = ViewStates.Visible;
        }

        public static GradientDrawable CreateRoundedBackground(int backgroundColor, Color borderColor, float cornerRadius)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Rectangle);
            // Eight values, one x and one y radius for each of the four corners, all equal here.
            drawable.SetCornerRadii(new float[] { cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius });
            drawable.SetColor(backgroundColor);
            drawable.SetStroke(Convertor.DpToPx(1), borderColor);

            return drawable;
        }

        private void SignInTopView_Click(object sender, System.EventArgs e)
        {
            if (UPSHelper.Provider.IsSignedIn())
                _popupMenu.ShowAsDropDown(this);
        }

        private void SignInBtn_Click(object sender, System.EventArgs e)
        {
            UPSHelper.ShowSignInDialog(null);
        }

        public void Refresh()
        {
            // Signed in: shows the e-mail and the arrow and hides the button. Signed out: the
            // reverse. The e-mail text is updated only in the signed-in branch.
            if (UPSHelper.Provider.IsSignedIn())
            {
                _emailTextView.Text = UPSHelper.Provider.UserInformation.Email;
                _signInBtn.Visibility = ViewStates.Gone;
                _emailTextView.Visibility = ViewStates.Visible;
                _downArrow.Visibility = ViewStates.Visible;
            }
            else
            {
                _emailTextView.Visibility = ViewStates.Gone;
                _downArrow.Visibility = ViewStates.Gone;
                _signInBtn.Visibility = ViewStates.Visible;
            }
        }

        public void SetColor(Color color)
        {
            // The comparison is exact: only Color.White selects the light button background, and
            // any other colour selects the dark one and a transparent underlay.
            _signInBtn.SetBackgroundResource(color == Color.White ? Resource.Drawable.bg_velvario_light_button_square : Resource.Drawable.bg_velvario_dark_button_square);
            _emailTextView.SetTextColor(color);
            _downArrow.SetTextColor(color);
            // White text is laid on black, under the signed-in e-mail only.
            var under = color == Color.White ? Color.Black : Color.Transparent;
            _emailTextView.SetBackgroundColor(under);
            _downArrow.SetBackgroundColor(under);
        }
    }
}
