/*
 * Shows a pale yellow banner with trial or subscription status and buy, register and close
 * actions. Initialize builds the layout: a message on the left, a wrapping Flexbox of buttons, and
 * an "X" at the top right. It then calls Refresh and registers with RefreshableViewsManager, so
 * later refreshes check the banner again. Refresh uses CanBeShown to decide visibility, picks the
 * message from LicenseManager state, and narrows the button area on screens under 500 dp. The
 * static WasClosed flag is set by the close handler, and every instance reads it through
 * CanBeShown.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.Google.Android.Flexbox;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Layouts;
using ProjectViewer_android.Classes.License;
using static ProjectViewer_android.Classes.Subscriptions.Provider.UniversalPlatform;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
	public class TrialBarView : RelativeLayout, IRefreshable
	{
		#region SUBCLASSES
		#endregion


		#region VARIABLES
		/// <summary>
		/// Shared by all instances. Once the close handler sets it, CanBeShown returns false for
		/// every banner, so each later Refresh keeps them Gone.
		/// </summary>
		public static bool WasClosed;

		TextView _messageTextView;
		FlexboxLayout _buttonsLayout;
		Button _buyButton;
		Button _registerButton;
		TextView _closeTextView;

		Color _backgroundColor = Color.ParseColor("#ffe5ad");
		Color _textColor = Color.ParseColor("#212121");
		#endregion


		#region CONSTRUCTORS
		public TrialBarView(Context context)
			: base(context)
		{
			Initialize();
		}

		public TrialBarView(Context context, Android.Util.IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize();
		}

		public TrialBarView(Context context, Android.Util.IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize();
		}
		#endregion


		#region METHODS
		/// <summary>
		/// True only in Universal or ProjectPlan365 builds, while WasClosed is false, and when
		/// either no license was purchased or fewer than 30 days remain. Example: a purchased
		/// license with 45 days left gives false; with 12 days left it gives true.
		/// </summary>
		bool CanBeShown()
		{
			var isUniversal_Or_ProjectPlan365 = AppActivity.IsUniversal || AppActivity.IsProjectPlan365;
			var lessThan30days = LicenseManager.RemainingDays < 30;
			var hasntPurchasedLicense = !LicenseManager.HasPurchasedLicense;

			return isUniversal_Or_ProjectPlan365 && !WasClosed && (hasntPurchasedLicense || lessThan30days);
		}

		void Initialize()
		{
			SetBackgroundColor(_backgroundColor);
			SetGravity(GravityFlags.CenterVertical);
			SetPadding(Convertor.DpToPx(15), Convertor.DpToPx(5), Convertor.DpToPx(15), Convertor.DpToPx(5));


			// Each child is added before its LayoutParameters are read, because AddView is what
			// gives the child default params of the parent's type to cast and edit.
			_messageTextView = new TextView(Context);
			AddView(_messageTextView);
			_messageTextView.SetTextSize(Android.Util.ComplexUnitType.Dip, 14);
			_messageTextView.SetTextColor(_textColor);


			_buttonsLayout = new FlexboxLayout(Context);
			// An id is needed so the message view can be placed LeftOf this layout.
			_buttonsLayout.Id = AppActivity.GenerateViewId();
			_buttonsLayout.FlexWrap = FlexWrap.Wrap;
			_buttonsLayout.FlexDirection = FlexDirection.Row;
			_buttonsLayout.JustifyContent = JustifyContent.Center;
			_buttonsLayout.AlignContent = AlignContent.Center;
			AddView(_buttonsLayout);
			_buttonsLayout.LayoutParameters.Height = LayoutParams.MatchParent;


			_buyButton = new Button(Context);
			// The button is added to the flexbox before its params are cast below, so they are
			// FlexboxLayout.LayoutParams.
			_buttonsLayout.AddView(_buyButton);
			_buyButton.Id = AppActivity.GenerateViewId();
			_buyButton.SetBackgroundResource(Resource.Drawable.BasicTextButton);
			_buyButton.SetTextColor(_textColor);
			_buyButton.SetPadding(Convertor.DpToPx(25), Convertor.DpToPx(3), Convertor.DpToPx(25), Convertor.DpToPx(3));
			// TextView.SetMinWidth and View.SetMinimumWidth each set their own minimum. Zeroing
			// both lets the button shrink to its text plus padding.
			_buyButton.SetMinWidth(0);
			_buyButton.SetMinimumWidth(0);
			_buyButton.SetMinHeight(0);
			_buyButton.SetMinimumHeight(0);
			_buyButton.SetTextSize(Android.Util.ComplexUnitType.Dip, 15);
			_buyButton.Text = AppActivity.Internationalize("kTrial_Buy");
			// Removing the handler before adding it keeps a single subscription if this runs again
			// on the same button.
			_buyButton.Click -= _buyButton_Click;
			_buyButton.Click += _buyButton_Click;
			var lp = (FlexboxLayout.LayoutParams)_buyButton.LayoutParameters;
			lp.AlignSelf = AlignSelf.Center;
			lp.SetMargins(Convertor.DpToPx(3), Convertor.DpToPx(3), Convertor.DpToPx(3), Convertor.DpToPx(3));

			_registerButton = new Button(Context);
			_buttonsLayout.AddView(_registerButton);
			_registerButton.Id = AppActivity.GenerateViewId();
			_registerButton.SetBackgroundResource(Resource.Drawable.BasicTextButton);
			_registerButton.SetTextColor(_textColor);
			_registerButton.SetPadding(Convertor.DpToPx(25), Convertor.DpToPx(3), Convertor.DpToPx(25), Convertor.DpToPx(3));
			_registerButton.SetMinWidth(0);
			_registerButton.SetMinimumWidth(0);
			_registerButton.SetMinHeight(0);
			_registerButton.SetMinimumHeight(0);
			_registerButton.SetTextSize(Android.Util.ComplexUnitType.Dip, 15);
			_registerButton.Text = AppActivity.Internationalize("kLicense_Register");
			_registerButton.Click -= _registerButton_Click;
			_registerButton.Click += _registerButton_Click;

			lp = (FlexboxLayout.LayoutParams)_registerButton.LayoutParameters;
			lp.AlignSelf = AlignSelf.Center;
			lp.SetMargins(Convertor.DpToPx(3), Convertor.DpToPx(3), Convertor.DpToPx(3), Convertor.DpToPx(3));
			// Starts Gone, so only the buy button takes space in the flexbox.
			_registerButton.Visibility = ViewStates.Gone;

			_closeTextView = new TextView(Context);
			AddView(_closeTextView);
			_closeTextView.Id = AppActivity.GenerateViewId();
			_closeTextView.Text = "X";
			_closeTextView.SetTextSize(Android.Util.ComplexUnitType.Dip, 15);
			_closeTextView.SetTextColor(Color.Black);
			_closeTextView.Click -= _closeTextView_Click;
			_closeTextView.Click += _closeTextView_Click;
			var lp2 = (RelativeLayout.LayoutParams)_closeTextView.LayoutParameters;
			lp2.Width = LayoutParams.WrapContent;
			lp2.Height = LayoutParams.WrapContent;
			lp2.AddRule(LayoutRules.AlignParentRight);
			lp2.AddRule(LayoutRules.AlignParentTop);
			// Plain ProjectPlan365 builds hide the X from the start. Invisible rather than Gone
			// keeps its size for the LeftOf anchor used by the buttons.
			if (AppActivity.IsProjectPlan365 && !AppActivity.IsUniversal)
				_closeTextView.Visibility = ViewStates.Invisible;


			lp2 = (RelativeLayout.LayoutParams)_buttonsLayout.LayoutParameters;
			lp2.Height = LayoutParams.WrapContent;
			// Layout chains from right to left: X at the top right, buttons to its left, message
			// to the left of the buttons.
			lp2.AddRule(LayoutRules.LeftOf, _closeTextView.Id);
			lp2.AddRule(LayoutRules.CenterVertical);
			lp2.SetMargins(Convertor.DpToPx(15), 0, Convertor.DpToPx(15), 0);


			lp2 = (RelativeLayout.LayoutParams)_messageTextView.LayoutParameters;
			lp2.Width = LayoutParams.WrapContent;
			lp2.Height = LayoutParams.WrapContent;
			lp2.AddRule(LayoutRules.AlignParentLeft);
			lp2.AddRule(LayoutRules.LeftOf, _buttonsLayout.Id);
			lp2.AddRule(LayoutRules.CenterVertical);

			// Hides the banner at once when it is not eligible; Refresh repeats the same check.
			if (!CanBeShown())
			{
				Visibility = ViewStates.Gone;
			}
			Refresh();


			// Registering lets outside refreshes re-run Refresh when license state changes.
			RefreshableViewsManager.Instance.Register(this);
		}
		private void _registerButton_Click(object sender, EventArgs e)
		{
			RegisterDialog.Show();
		}

		void _buyButton_Click(object sender, EventArgs e)
		{
			// Universal builds open the UPS purchase flow; other builds show the subscriptions
			// dialog instead.
			if (AppActivity.IsUniversal)
				UPSHelper.OpenPurchase();
			else
				SubscriptionsBannerDialog.Show();
		}

		/// <summary>
		/// Sets the shared flag, hides this banner, then asks AppActivity to refresh the current
		/// screen.
		/// </summary>
		void _closeTextView_Click(object sender, EventArgs e)
		{
			WasClosed = true;
			Visibility = ViewStates.Gone;
			AppActivity.RefreshCurrentScreen(false);
		}
		#endregion


		#region METHOD OVERRIDES
		/// <summary>
		/// A rotation can cross the 500 dp width threshold, so Refresh recomputes the button area.
		/// </summary>
		protected override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			Refresh();
		}
		#endregion


		#region INTERFACE IMPLEMENTATIONS
		public void Refresh()
		{
			if (!CanBeShown())
			{
				Visibility = ViewStates.Gone;
				return;
			}
			Visibility = ViewStates.Visible;

			// Under 500 dp the buttons get a fixed 120 dp column, so Flexbox wraps them onto
			// separate rows. Wider screens let them size to their content.
			if (Application.Screen.Width.Dp < 500)
				_buttonsLayout.LayoutParameters.Width = Convertor.DpToPx(120);
			else
				_buttonsLayout.LayoutParameters.Width = LayoutParams.WrapContent;

			// A trial, or having no active license, shows the expired text whatever the remaining
			// days.
			if (LicenseManager.IsTrial || !LicenseManager.HasActiveLicense)
			{
				_messageTextView.Text = AppActivity.Internationalize("kUPS_TrialExpired");

				// If the user uses ProjectPlan365 and it's expired, he won't be able to access the app at all
				// so we can remove the "Close" option
				if (AppActivity.IsUniversal == false && AppActivity.IsProjectPlan365)
					_closeTextView.Visibility = ViewStates.Invisible;
				
			}
			else  
			{ 
				// Example: 12 days shows the subscription text with "12" and brings the X back. 0
				// days or 45 days shows the expired subscription text instead.
				if (LicenseManager.RemainingDays > 0 && LicenseManager.RemainingDays <= 30)
				{
					var days = LicenseManager.RemainingDays;
					// The first format argument is the UPS provider's subscription name in
					// Universal builds, otherwise the license name; the second is the day count.
					_messageTextView.Text = string.Format(AppActivity.Internationalize("kUPS_SubscriptionInfo"), AppActivity.IsUniversal ? UPSHelper.Provider.SubscriptionName : LicenseManager.LicenseName, days.ToString());
					_closeTextView.Visibility = ViewStates.Visible;
				}
				else
				{
					_messageTextView.Text = AppActivity.Internationalize("kUPS_SubscriptionInfoExpired");

					// If the user uses ProjectPlan365 and it's expired, he won't be able to access the app at all
					// so we can remove the "Close" option
					if (AppActivity.IsUniversal == false && AppActivity.IsProjectPlan365)
						_closeTextView.Visibility = ViewStates.Invisible;
				}

				// Business accounts that are not org editors are hidden here, overriding the
				// Visible set earlier, even though the text was already filled in.
				if (AppActivity.IsUniversal)
				{
					var accountType = UPSHelper.Provider.UserInformation;
					if (accountType != null && accountType.IsBusiness && !accountType.IsOrgEditor)
					{
						Visibility = ViewStates.Gone;
					}
				}
			}
		}
		#endregion


		#region EVENT HANDLERS
		#endregion
	}
}
