/*
 * Builds the account tab of the backstage area in code: a titled BackstageTabView holding a
 * wrapping flexbox row with a user information panel and a product information panel. Each panel
 * creates its child views once, fills them by calling its own Refresh, and then registers itself
 * with RefreshableViewsManager as an IRefreshable. The user panel switches between a signed-out
 * and a signed-in set of controls based on UPSHelper.Provider. The product panel composes a
 * multi-line license summary from LicenseManager. Each button forwards its click to a single
 * UPSHelper or dialog call.
 */
namespace ProjectViewer_android.Classes.Fragments.Backstage
{
	using System;

	using Android.Content;
	using Android.Graphics;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using Com.Google.Android.Flexbox;

	using ProjectViewer_android.Classes.Dialogs;
	using ProjectViewer_android.Classes.License;
	using ProjectViewer_android.Classes.Subscriptions;
	using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;

	public class AccountTabFragment : Android.App.Fragment
	{
		BackstageTabView _rootLayout;
		UserInformationView _userInformationView;
		ProductInformationView _productInformationView;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// The whole view tree is created programmatically here with no layout resource, and a new
		/// tree is built on each call.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The root supplies the tab title and padding; everything added below appears beneath
			// that title.
			_rootLayout = new BackstageTabView(this.Activity, AppActivity.Internationalize("kFile_Connect"));

			var flexBoxLayout = new FlexboxLayout(this.Activity);
			// Wrap lets the second panel drop to a new line when the row is too narrow for both,
			// and SpaceBetween pushes the panels to opposite edges when they share one line.
			flexBoxLayout.FlexWrap = FlexWrap.Wrap;
			flexBoxLayout.JustifyContent = JustifyContent.SpaceBetween;
			_rootLayout.AddView(flexBoxLayout);

			// LayoutParameters is read only after AddView, because adding a child without
			// parameters gives it the parent's default parameters; read before AddView it would be
			// null.
			var flexBoxLayoutParams = flexBoxLayout.LayoutParameters;
			flexBoxLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
			flexBoxLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;

			_userInformationView = new UserInformationView(this.Activity);
			flexBoxLayout.AddView(_userInformationView);
			// The cast works because FlexboxLayout created these default parameters during
			// AddView. With both panels at WrapContent and FlexGrow 1, leftover width on a shared
			// line is split equally, so 200 px of slack gives each panel 100 px extra.
			var userInformationLayoutParams = _userInformationView.LayoutParameters as FlexboxLayout.LayoutParams;
			userInformationLayoutParams.Width = ViewGroup.LayoutParams.WrapContent;
			userInformationLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
			userInformationLayoutParams.FlexGrow = 1;

			_productInformationView = new ProductInformationView(this.Activity);
			flexBoxLayout.AddView(_productInformationView);
			var productInformationViewLayoutParams = _productInformationView.LayoutParameters as FlexboxLayout.LayoutParams;
			productInformationViewLayoutParams.Width = ViewGroup.LayoutParams.WrapContent;
			productInformationViewLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
			productInformationViewLayoutParams.FlexGrow = 1;

			return _rootLayout;
		}

		/// <summary>
		/// Forces a full garbage collection each time the tab resumes, then recolors the sign-in
		/// header black; the null-conditional call skips the recolor when TabletMainActivity has no
		/// SignInTopView.
		/// </summary>
		public override void OnResume()
		{
			GC.Collect();
			base.OnResume();
			TabletMainActivity.SignInTopView?.SetColor(Color.Black);
		}

		/// <summary>
		/// Vertical panel for the account state. All four buttons are created up front, and Refresh
		/// only flips their visibility, so the set of child views never changes after Initialize.
		/// </summary>
		public class UserInformationView : LinearLayout, IRefreshable
		{
			TextView _titleTextView;
			TextView _emailTextView;
			Button _signInBtn;
			Button _accountInfoBtn;
			Button _restoreBtn;
			Button _signOutBtn;

			public UserInformationView(Context context)
				: base(context)
			{
				Initialize();
			}

			void Initialize()
			{
				Orientation = Android.Widget.Orientation.Vertical;

				// The title and email views are added before the buttons so they sit at the top of
				// the vertical stack. Each reads its LinearLayout parameters after AddView for the
				// same default-parameter reason as in OnCreateView.
				_titleTextView = new TextView(this.Context);
				this.AddView(_titleTextView);
				var titleTextViewLayoutParams = _titleTextView.LayoutParameters as LinearLayout.LayoutParams;
				titleTextViewLayoutParams.Width = ViewGroup.LayoutParams.WrapContent;
				titleTextViewLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
				titleTextViewLayoutParams.SetMargins(0, 0, 0, AndroidHelper.Convertor.DpToPx(15));
				_titleTextView.Text = AppActivity.Internationalize("kUPS_UserInformation");
				_titleTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
				_titleTextView.SetTextColor(Color.ParseColor("#212121"));

				_emailTextView = new TextView(this.Context);
				this.AddView(_emailTextView);
				var emailTextViewLayoutParams = _emailTextView.LayoutParameters as LinearLayout.LayoutParams;
				emailTextViewLayoutParams.Width = ViewGroup.LayoutParams.WrapContent;
				emailTextViewLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
				emailTextViewLayoutParams.SetMargins(0, 0, 0, AndroidHelper.Convertor.DpToPx(15));
				_emailTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
				_emailTextView.SetTextColor(Color.ParseColor("#212121"));

				// Each action is wrapped in a lambda, so UPSHelper is called only when the button
				// is clicked; ShowSignInDialog is given null.
				_signInBtn = AddButton(AppActivity.Internationalize("kUPS_SignIn"), () => { UPSHelper.ShowSignInDialog(null); });
				_accountInfoBtn = AddButton(AppActivity.Internationalize("kUPS_ManageAccount"), () => { UPSHelper.ShowAccountInformation(); });
				_restoreBtn = AddButton(AppActivity.Internationalize("kUPS_RestoreSubscription"), () => { UPSHelper.RestoreSubscription(); });
				_signOutBtn = AddButton(AppActivity.Internationalize("kUPS_SignOut"), () => { UPSHelper.SignOut(); });

				// Refresh must follow the field assignments above because it touches every text
				// view and button. Running it before registration means the panel shows the
				// current sign-in state from the start.
				Refresh();

				RefreshableViewsManager.Instance.Register(this);
			}

			/// <summary>
			/// Appends a styled button to the bottom of this panel and wires onClick; the
			/// null-conditional Invoke makes a null action do nothing. The height is first set to
			/// WrapContent and then overwritten on the same parameters object, so the button ends
			/// up 30 dp tall and 200 dp wide with a 10 dp bottom margin.
			/// </summary>
			Button AddButton(string title, Action onClick)
			{
				Button button = new Button(this.Context);
				this.AddView(button);
				var buttonLinearLayoutParams = button.LayoutParameters as LinearLayout.LayoutParams;
				buttonLinearLayoutParams.Width = AndroidHelper.Convertor.DpToPx(200);
				buttonLinearLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
				buttonLinearLayoutParams.SetMargins(0, 0, 0, AndroidHelper.Convertor.DpToPx(10));
				button.Text = title;
				button.LayoutParameters.Height = AndroidHelper.Convertor.DpToPx(30);
				button.SetPadding(AndroidHelper.Convertor.DpToPx(5), 0, AndroidHelper.Convertor.DpToPx(5), 0);
				button.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
				button.SetBackgroundResource(Resource.Drawable.RibbonButtonRoundedBackground);
				button.SetTextColor(AndroidHelper.Compatibility.Context.GetColorStateList(this.Context, Resource.Color.white));
				button.Click += (object sender, EventArgs args) => { onClick?.Invoke(); };
				return button;
			}

			/// <summary>
			/// Exactly one of two states is shown. When signed in, the sign-in button is hidden and
			/// the email plus the manage, restore and sign-out buttons are shown; when signed out,
			/// that is reversed. Gone rather than Invisible removes hidden views from the layout,
			/// so no empty gaps remain.
			/// </summary>
			public void Refresh()
			{
				if (UPSHelper.Provider.IsSignedIn())
				{
					_emailTextView.Visibility = ViewStates.Visible;
					_emailTextView.Text = UPSHelper.Provider.UserInformation.Email;
					_signInBtn.Visibility = ViewStates.Gone;
					_accountInfoBtn.Visibility = ViewStates.Visible;
					_restoreBtn.Visibility = ViewStates.Visible;
					_signOutBtn.Visibility = ViewStates.Visible;
				}
				else
				{
					_emailTextView.Visibility = ViewStates.Gone;
					// The previous email is cleared as well as hidden.
					_emailTextView.Text = "";
					_signInBtn.Visibility = ViewStates.Visible;
					_accountInfoBtn.Visibility = ViewStates.Gone;
					_restoreBtn.Visibility = ViewStates.Gone;
					_signOutBtn.Visibility = ViewStates.Gone;
				}
			}
		}

		/// <summary>
		/// Vertical panel summarizing the application and its license, with a tappable
		/// icon-and-text row and three action buttons below it.
		/// </summary>
		public class ProductInformationView : LinearLayout, IRefreshable
		{
			TextView _titleTextView;
			TextView _subscriptionNameTextView;

			public ProductInformationView(Context context)
				: base(context)
			{
				Initialize();
			}

			void Initialize()
			{
				Orientation = Android.Widget.Orientation.Vertical;
				// title
				_titleTextView = new TextView(this.Context);
				this.AddView(_titleTextView);
				var titleTextViewLayoutParams = _titleTextView.LayoutParameters as LinearLayout.LayoutParams;
				titleTextViewLayoutParams.Width = ViewGroup.LayoutParams.WrapContent;
				titleTextViewLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
				titleTextViewLayoutParams.SetMargins(0, 0, 0, AndroidHelper.Convertor.DpToPx(15));
				_titleTextView.Text = AppActivity.Internationalize("kUPS_ProductInformation");
				_titleTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
				_titleTextView.SetTextColor(Color.ParseColor("#212121"));

				// subscription name
				var containerRelativeLayout = new RelativeLayout(this.Context);
				// Tapping anywhere in the icon-and-text row opens the same About dialog as the
				// first button.
				containerRelativeLayout.Click += (sender, args) => { AboutDialog.Show(); };
				this.AddView(containerRelativeLayout);

				var containerRelativeLayoutParams = containerRelativeLayout.LayoutParameters as LinearLayout.LayoutParams;
				containerRelativeLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
				containerRelativeLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
				containerRelativeLayoutParams.SetMargins(0, 0, 0, AndroidHelper.Convertor.DpToPx(15));

				// product icon
				ImageView productIconImageView = new ImageView(this.Context);
				// A generated id is required because the text view below positions itself with
				// RightOf this id; a view without an id could not be referenced by that rule.
				productIconImageView.Id = AppActivity.GenerateViewId();
				containerRelativeLayout.AddView(productIconImageView);
				productIconImageView.SetImageResource(Resource.Drawable.LogoCircle);
				var productIconImageViewLayoutParams = productIconImageView.LayoutParameters as RelativeLayout.LayoutParams;
				productIconImageViewLayoutParams.Width = AndroidHelper.Convertor.DpToPx(60);
				productIconImageViewLayoutParams.Height = AndroidHelper.Convertor.DpToPx(60);
				productIconImageViewLayoutParams.AddRule(LayoutRules.AlignParentLeft);
				productIconImageViewLayoutParams.SetMargins(0, 0, 0, AndroidHelper.Convertor.DpToPx(15));

				_subscriptionNameTextView = new TextView(this.Context);
				containerRelativeLayout.AddView(_subscriptionNameTextView);
				var subscriptionNameTextViewLayoutParams = _subscriptionNameTextView.LayoutParameters as RelativeLayout.LayoutParams;
				// With RightOf the icon and AlignParentRight, the MatchParent text spans from the
				// icon's right edge to the container's right edge, starting 5 dp from the icon.
				subscriptionNameTextViewLayoutParams.Width = ViewGroup.LayoutParams.MatchParent;
				subscriptionNameTextViewLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
				subscriptionNameTextViewLayoutParams.AddRule(LayoutRules.RightOf, productIconImageView.Id);
				subscriptionNameTextViewLayoutParams.AddRule(LayoutRules.AlignParentRight);
				subscriptionNameTextViewLayoutParams.SetMargins(AndroidHelper.Convertor.DpToPx(5), 0, 0, 0);
				_subscriptionNameTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
				_subscriptionNameTextView.SetTextColor(Color.ParseColor("#212121"));

				// The returned buttons are not kept, since Refresh never changes them.
				AddButton(AppActivity.Internationalize("kFRMAbout") + " " + AppActivity.ApplicationName, () => { AboutDialog.Show(); });
				AddButton(AppActivity.Internationalize("kTrial_Key"), () => { RegisterProductKeyDialog.Show(); });
				AddButton(AppActivity.Internationalize("kLicense_Purchase"), () => { UPSHelper.OpenPurchase(); });

				Refresh();

				RefreshableViewsManager.Instance.Register(this);
			}

			Button AddButton(string title, Action onClick)
			{
				Button button = new Button(this.Context);
				this.AddView(button);
				var buttonLinearLayoutParams = button.LayoutParameters as LinearLayout.LayoutParams;
				buttonLinearLayoutParams.Width = AndroidHelper.Convertor.DpToPx(200);
				buttonLinearLayoutParams.Height = ViewGroup.LayoutParams.WrapContent;
				buttonLinearLayoutParams.SetMargins(0, 0, 0, AndroidHelper.Convertor.DpToPx(10));
				button.Text = title;
				button.LayoutParameters.Height = AndroidHelper.Convertor.DpToPx(30);
				button.SetPadding(AndroidHelper.Convertor.DpToPx(5), 0, AndroidHelper.Convertor.DpToPx(5), 0);
				button.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
				button.SetBackgroundResource(Resource.Drawable.RibbonButtonRoundedBackground);
				button.SetTextColor(AndroidHelper.Compatibility.Context.GetColorStateList(this.Context, Resource.Color.white));
				button.Click += (object sender, EventArgs args) => { onClick?.Invoke(); };
				return button;
			}

			/// <summary>
			/// Rebuilds the summary text from LicenseManager on every call. A license name equal to
			/// na in any letter case is dropped, and any other name becomes a fourth line. For
			/// example, a name of Pro gives ApplicationName, the type string, the mode string and
			/// Pro on four lines joined by CR LF, while NA gives only the first three lines.
			/// </summary>
			public void Refresh()
			{
				var sub = LicenseManager.CurrentSubscription;
				string licENotes = LicenseManager.LicenseName;
				if (licENotes.ToLower().Equals("na"))
				{
					licENotes = "";
				}
				else
				{
					licENotes = "\r\n" + licENotes;
				}
				_subscriptionNameTextView.Text = AppActivity.ApplicationName + "\r\n" + LicenseManager.LicenseTypeString + "\r\n" + LicenseManager.LicenseModeString + licENotes;
			}
		}
	}
}
