/*
 * Covers the screen with a translucent overlay holding a centered dialog, shown whenever
 * LicenseManager reports no active license. Initialize builds the dialog and adds three rows
 * through CreateButton: buy, then register or restore, then exit. It sizes the dialog to 80% of
 * screen width, capped at 400 dp, and calls Refresh. Refresh hides the overlay in plain
 * ProjectViewer builds and otherwise toggles it on HasActiveLicense. It runs on every layout pass,
 * and also through RefreshableViewsManager in Universal or ProjectPlan365 builds.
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
	public class TrialExpiredView : RelativeLayout, IRefreshable
	{
		#region SUBCLASSES
		#endregion


		#region VARIABLES
		/// <summary>
		/// Kept as a field so OnConfigurationChanged can resize the dialog later.
		/// </summary>
		VelvarioDialogLayout _rootLayout;
		#endregion


		#region CONSTRUCTORS
		/// <summary>
		/// There is no constructor that takes only a context, so creating this view needs an
		/// attribute set.
		/// </summary>
		public TrialExpiredView(Context context, Android.Util.IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize();
		}

		public TrialExpiredView(Context context, Android.Util.IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize();
		}
		#endregion


		#region METHODS
		void Initialize()
		{
			// Semi-transparent black backdrop. With Clickable set, the overlay takes touches so
			// the views behind it cannot be used.
			SetBackgroundColor(Color.ParseColor("#80000000"));
			Clickable = true;

			_rootLayout = new VelvarioDialogLayout(Context);
			_rootLayout.Title = AppActivity.Internationalize("kLicense_Text5");

			var linearLayout = new LinearLayout(Context);
			linearLayout.Orientation = Orientation.Vertical;
			_rootLayout.AddView(linearLayout);
			var linearLayoutLp = (LayoutParams)linearLayout.LayoutParameters;
			linearLayoutLp.Width = LayoutParams.MatchParent;
			linearLayoutLp.Height = LayoutParams.WrapContent;

			var textView = new TextView(Context);
			textView.Text = AppActivity.Internationalize("kTrial_Expired");
			textView.SetTypeface(textView.Typeface, Android.Graphics.TypefaceStyle.Bold);
			textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 17);
			textView.SetTextColor(Compatibility.Context.GetColor(Context, Resource.Color.VelvarioColorFontLight));
			linearLayout.AddView(textView);
			var lp = (LinearLayout.LayoutParams)textView.LayoutParameters;
			lp.Width = LayoutParams.WrapContent;
			lp.Height = LayoutParams.WrapContent;
			lp.SetMargins(0, 0, 0, Convertor.DpToPx(5));

			textView = new TextView(Context);
			textView.Text = AppActivity.Internationalize("kTrial_Choose");
			textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 15);
			textView.SetTextColor(Compatibility.Context.GetColor(Context, Resource.Color.VelvarioColorFontLight));
			linearLayout.AddView(textView);
			lp = (LinearLayout.LayoutParams)textView.LayoutParameters;
			lp.Width = LayoutParams.WrapContent;
			lp.Height = LayoutParams.WrapContent;
			lp.SetMargins(0, 0, 0, Convertor.DpToPx(5));


			// Buy the subscription
			var buttonLayout = CreateButton(AppActivity.Internationalize("kTrial_Buy"), AppActivity.Internationalize("kTrial_BuyDescription"), () =>
			{
				// Same branch as the banner's buy button: UPS purchase in Universal builds, the
				// subscriptions dialog otherwise.
				if (AppActivity.IsUniversal)
					UPSHelper.OpenPurchase();
				else
					SubscriptionsBannerDialog.Show();
			});

			linearLayout.AddView(buttonLayout);
			lp = (LinearLayout.LayoutParams)buttonLayout.LayoutParameters;
			lp.Width = LayoutParams.MatchParent;
			lp.Height = LayoutParams.WrapContent;
			lp.SetMargins(0, 0, 0, Convertor.DpToPx(5));



			// Register
			if (AppActivity.IsUniversal)
				buttonLayout = CreateButton(AppActivity.Internationalize("kLicense_Register"), AppActivity.Internationalize("kTrial_KeyDescription") + " " + AppActivity.Internationalize("kFRMCustomAutoFilter_Or").ToLower() + " " + AppActivity.Internationalize("kSubscription_MAC_Subscription").ToLower(), () =>
				{
					// Universal builds get a register row. Its description joins the key
					// description, a lowercased "or" and a lowercased subscription word.
					RegisterDialog.Show();
				});
			else
				buttonLayout = CreateButton(AppActivity.Internationalize("kUPS_RestoreSubscription"), "", () =>
				{
					// Other builds get a restore row instead. It reads CurrentSubscriptionType
					// right after GetActiveSubscription and reports success only for the Editor
					// type; both toast texts are literal English strings.
					SubscriptionsManager.Instance.GetActiveSubscription();
					if (SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.Editor)
					{
						Toast.MakeText(Context, "Subscription restored!", ToastLength.Long).Show();
					}
					else
					{
						Toast.MakeText(Context, "No active Complete Editor subscription found!", ToastLength.Long).Show();
					}

				});
			linearLayout.AddView(buttonLayout);
			lp = (LinearLayout.LayoutParams)buttonLayout.LayoutParameters;
			lp.Width = LayoutParams.MatchParent;
			lp.Height = LayoutParams.WrapContent;
			lp.SetMargins(0, 0, 0, Convertor.DpToPx(5));



			// Exit
			buttonLayout = CreateButton(AppActivity.Internationalize("kFile_Exit"), "", () =>
			{
				AppActivity.Exit();
			});
			// The exit row is last, so it gets no bottom margin.
			linearLayout.AddView(buttonLayout);
			lp = (LinearLayout.LayoutParams)buttonLayout.LayoutParameters;
			lp.Width = LayoutParams.MatchParent;
			lp.Height = LayoutParams.WrapContent;






			AddView(_rootLayout);
			var rootLp = (LayoutParams)_rootLayout.LayoutParameters;
			// Example: a 1080 px wide screen at density 3 gives min(864, 1200), so 864 px. A 2560
			// px screen at density 2 gives min(2048, 800), so 800 px.
			rootLp.Width = (int)Math.Min(Application.Screen.Width.Px * 0.8, Convertor.DpToPx(400));
			rootLp.Height = LayoutParams.WrapContent;
			rootLp.AddRule(LayoutRules.CenterInParent);

			// Refresh runs before registering, so the first visibility already matches the
			// license.
			Refresh();

			// Other builds do not register, so there only OnLayout triggers Refresh.
			if(AppActivity.IsUniversal || AppActivity.IsProjectPlan365)
				RefreshableViewsManager.Instance.Register(this);
		}
		/// <summary>
		/// Places a button of fixed width at the left, with the description to its right stretching
		/// to the parent's right edge, both centered vertically. A null onClick is ignored, and an
		/// empty description leaves an empty text view.
		/// </summary>
		View CreateButton(string title, string description, Action onClick)
		{
			var root = new RelativeLayout(Context);

			var width = 0;
			// Plain ProjectPlan365 builds get 170 dp buttons, for example for the longer restore
			// label; all other builds get 110 dp.
			if (!AppActivity.IsUniversal && AppActivity.IsProjectPlan365)
				width = Convertor.DpToPx(170);
			else
				width = Convertor.DpToPx(110);

			var button = new VelvarioButton(Context);
			// The id lets the description anchor RightOf this button.
			button.Id = AppActivity.GenerateViewId();
			button.Text = title;
			button.Click += (a, b) =>
			{
				onClick?.Invoke();
			};
			var lp = new LayoutParams(width, LayoutParams.WrapContent);
			lp.AddRule(LayoutRules.AlignParentLeft);
			lp.AddRule(LayoutRules.CenterVertical);
			root.AddView(button, lp);

			var textView = new TextView(Context);
			textView.Text = description;
			textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 15);
			textView.SetTextColor(Compatibility.Context.GetColor(Context, Resource.Color.VelvarioColorFontLight));
			lp = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
			lp.AddRule(LayoutRules.RightOf, button.Id);
			lp.AddRule(LayoutRules.AlignParentRight);
			lp.SetMargins(Convertor.DpToPx(10), 0, 0, 0);
			lp.AddRule(LayoutRules.CenterVertical);
			root.AddView(textView, lp);

			return root;
		}
		#endregion


		#region METHOD OVERRIDES
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// Re-checking on each layout pass applies a license change at the next layout, even
			// without a registry refresh.
			base.OnLayout(changed, l, t, r, b);
			Refresh();
		}

		/// <summary>
		/// Only the dialog width is recomputed here; visibility waits for the next layout pass.
		/// </summary>
		protected override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			var lp = (LayoutParams)_rootLayout.LayoutParameters;
			lp.Width = (int)Math.Min(Application.Screen.Width.Px * 0.8, Convertor.DpToPx(400));
		}
		#endregion


		#region INTERFACE IMPLEMENTATIONS
		public void Refresh()
		{
			// In PV we don't want to show this dialog
			if (!AppActivity.IsUniversal && AppActivity.IsProjectViewer)
			{
				Visibility = ViewStates.Gone;
				return;
			}

			// Visibility is written only when it differs from the wanted state; Refresh also runs
			// from inside OnLayout.
			if (LicenseManager.HasActiveLicense == true)
			{
				if (Visibility != ViewStates.Gone)
					Visibility = ViewStates.Gone;
			}
			else
			{
				if (Visibility != ViewStates.Visible)
					Visibility = ViewStates.Visible;
			}
		}
		#endregion


		#region EVENT HANDLERS
		#endregion
	}
}
