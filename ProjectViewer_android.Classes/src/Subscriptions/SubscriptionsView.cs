/*
 * Builds the subscription purchase popup. It inflates a layout into this LinearLayout, looks up
 * its labels and buttons, fills them with localized text, and then hides sections based on the
 * app-variant flags, the current subscription type and the active backstage tab. Button clicks go
 * to SubscriptionsManager to buy or restore a subscription. Every click handler except
 * MoreInfoBtn_Click then invokes CloseCallback, which the host sets through SetOnCloseCallback, so
 * the host decides how the popup goes away. The host uses the public visibility setters and
 * GetTotalHeight to collapse sections and size the popup.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;



using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Tablet;

using System;

namespace ProjectViewer_android.Classes.Subscriptions
{
	/// <summary>
	/// Implements ISubscriptionsView, so hosts work with it through GetView, SetOnCloseCallback and
	/// the visibility setters rather than touching its child views.
	/// </summary>
	public class SubscriptionsView : LinearLayout, ISubscriptionsView
	{
		#region Commond functionality Labels
		/// <summary>
		/// Gets a variant-specific image in Initialize; if neither variant flag is set, it keeps
		/// the image from the layout.
		/// </summary>
		private ImageView overlayIcon;
		private TextView purchaseAdditionalFuncTitle;
		private TextView startOneMonthFreeTitle;
		#endregion

		#region Advanced Subscription Label
		private TextView advancedViewOnlyLabel;
		private TextView advancedViewOnlyDesc;
		private TextView advancedSortingLabel;
		private TextView moreFilterLabel;
		private TextView customizeTimescaleLabel;
		private TextView calendarLabel;
		private TextView multipleProjectReportsLabel;
		private TextView resourceAndTaskUsageLabel;
		private TextView printProjectToPdfForPaperLabel;
		private TextView networkDiagramLabel;
		private TextView exportCapabilitiesLabel;
		private TextView enjoyAdFreeLabel;
		private TextView oneMonthFreeLabel;
		private Button startViewOnlyLabel;
		private TextView advancedViewPriceLabel;
		#endregion

		#region Complete Subscription Label
		private TextView completeEditorLabel;
		private TextView completeEditorDescription;
		private TextView createNewLabel;
		private TextView editSaveLabel;
		private TextView changeWorkingTimeLabel;
		private TextView saveBaselineLabel;
		private TextView sharePlanLabel;
		private TextView customizeGanttLabel;
		private TextView trackCostsBudgetsLabel;
		private TextView assignResourcesLabel;
		private TextView changeProjectSettings;
		private TextView allViewOnlyLabel;
		private TextView oneMonthFreeEditorLabel;
		private Button startCompleteEditorLabel;
		private TextView completeEditorPriceLabel;
		#endregion

		private TextView moreInfoBtn;
		private TextView restoreSubBtn;
		private TextView backToFreeBtn;

		/// <summary>
		/// Null until a host assigns it, and every handler calls it with ?. so clicks still work
		/// without a host callback.
		/// </summary>
		public Action CloseCallback;

		/// <summary>
		/// Both constructors take an attribute set, so the view can be created from XML; both run
		/// the same Initialize.
		/// </summary>
		public SubscriptionsView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public SubscriptionsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		private void Initialize()
		{
			// Passing this as the root attaches the inflated views as children, so the
			// FindViewById calls that follow search them; InitializeComponents must run after
			// this, or every lookup returns null.
			Inflate(Context, Resource.Layout.uSubscriptionsViewPopup, this);
			InitializeComponents();
			SetLanguage();

			if (AppActivity.IsProjectPlan365)
			{
				overlayIcon.SetImageResource(Resource.Drawable.pPlan365_icon);
			}
			else if (AppActivity.IsProjectViewer)
			{
				overlayIcon.SetImageResource(Resource.Drawable.pill_icon);
			}

			// The visibility checks below only hide views and never show a hidden one again, so
			// separate conditions add up. For example, a ProjectPlan365 build that is not
			// universal hides the advanced section here, and the New-tab check can hide it again
			// without conflict.
			if (AppActivity.IsProjectPlan365 && !AppActivity.IsUniversal)
			{
				SetAdvancedViewSubscriptionVisibility(ViewStates.Gone);
			}

			// Back-to-free appears only when the user is on the Free tier and neither the
			// ProjectPlan365 nor the universal flag is set; in every other case it is removed from
			// the layout.
			if (SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.Free && !AppActivity.IsProjectPlan365 && !AppActivity.IsUniversal)
			{
				backToFreeBtn.Visibility = ViewStates.Visible;
			}
			else
			{
				backToFreeBtn.Visibility = ViewStates.Gone;
			}

			if (AppActivity.IsBackstage(ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage.BackstageFragment.BackstageTabs.New))
			{
				SetAdvancedViewSubscriptionVisibility(ViewStates.Gone);
			}

			// Runs after SetLanguage, so the trial labels already hold text but end up Gone for
			// ProjectPlan365.
			if (AppActivity.IsProjectPlan365)
			{
				startOneMonthFreeTitle.Visibility = ViewStates.Gone;
				oneMonthFreeLabel.Visibility = ViewStates.Gone;
				oneMonthFreeEditorLabel.Visibility = ViewStates.Gone;
			}

		}

		private void InitializeComponents()
		{
			overlayIcon = FindViewById<ImageView>(Resource.Id.sv_overlay_icon);
			purchaseAdditionalFuncTitle = FindViewById<TextView>(Resource.Id.sv_purchase_heading);
			startOneMonthFreeTitle = FindViewById<TextView>(Resource.Id.sv_purchase_sub_heading);
			oneMonthFreeLabel = FindViewById<TextView>(Resource.Id.av_one_month_subscription_label);
			startViewOnlyLabel = FindViewById<Button>(Resource.Id.av_start_view_only);

			advancedViewPriceLabel = FindViewById<TextView>(Resource.Id.av_price);
			advancedSortingLabel = FindViewById<TextView>(Resource.Id.av_svFeature1);
			moreFilterLabel = FindViewById<TextView>(Resource.Id.av_svFeature2);
			customizeTimescaleLabel = FindViewById<TextView>(Resource.Id.av_svFeature3);
			calendarLabel = FindViewById<TextView>(Resource.Id.av_svFeature4);

			multipleProjectReportsLabel = FindViewById<TextView>(Resource.Id.av_svFeature5);
			resourceAndTaskUsageLabel = FindViewById<TextView>(Resource.Id.av_svFeature6);
			// Feature8 maps to the PDF/print label and Feature7 to the network diagram label, so
			// the ID order does not match the field order here.
			printProjectToPdfForPaperLabel = FindViewById<TextView>(Resource.Id.av_svFeature8);
			networkDiagramLabel = FindViewById<TextView>(Resource.Id.av_svFeature7);

			exportCapabilitiesLabel = FindViewById<TextView>(Resource.Id.av_svFeature9);
			enjoyAdFreeLabel = FindViewById<TextView>(Resource.Id.av_svFeature10);

			advancedViewOnlyLabel = FindViewById<TextView>(Resource.Id.av_view_only_title);
			// The |= adds underlining while keeping any paint flags the layout already set.
			advancedViewOnlyLabel.PaintFlags |= PaintFlags.UnderlineText;

			advancedViewOnlyDesc = FindViewById<TextView>(Resource.Id.av_view_only_description);

			moreInfoBtn = FindViewById<TextView>(Resource.Id.svMoreInfo);
			restoreSubBtn = FindViewById<TextView>(Resource.Id.av_restoreSubscription);
			moreInfoBtn.PaintFlags |= PaintFlags.UnderlineText;
			restoreSubBtn.PaintFlags |= PaintFlags.UnderlineText;

			backToFreeBtn = FindViewById<TextView>(Resource.Id.av_back_to_free);
			backToFreeBtn.PaintFlags |= PaintFlags.UnderlineText;

			#region Complete Editor

			completeEditorLabel = FindViewById<TextView>(Resource.Id.ce_title);
			completeEditorDescription = FindViewById<TextView>(Resource.Id.ce_description);
			createNewLabel = FindViewById<TextView>(Resource.Id.ce_f1);
			editSaveLabel = FindViewById<TextView>(Resource.Id.ce_f2);
			changeWorkingTimeLabel = FindViewById<TextView>(Resource.Id.ce_f3);
			saveBaselineLabel = FindViewById<TextView>(Resource.Id.ce_f4);
			sharePlanLabel = FindViewById<TextView>(Resource.Id.ce_f5);
			customizeGanttLabel = FindViewById<TextView>(Resource.Id.ce_f6);
			trackCostsBudgetsLabel = FindViewById<TextView>(Resource.Id.ce_f7);
			assignResourcesLabel = FindViewById<TextView>(Resource.Id.ce_f8);
			changeProjectSettings = FindViewById<TextView>(Resource.Id.ce_f9);
			allViewOnlyLabel = FindViewById<TextView>(Resource.Id.ce_f10);
			oneMonthFreeEditorLabel = FindViewById<TextView>(Resource.Id.ce_one_month_subscription_label);
			startCompleteEditorLabel = FindViewById<Button>(Resource.Id.ce_start_complete_editor_label);
			completeEditorPriceLabel = FindViewById<TextView>(Resource.Id.ce_price);

			completeEditorLabel.PaintFlags |= PaintFlags.UnderlineText;

			#endregion

			// Removing the handler before adding it keeps it attached only once, even if this
			// method runs again; removing a handler that is not attached does nothing.
			moreInfoBtn.Click -= MoreInfoBtn_Click;
			moreInfoBtn.Click += MoreInfoBtn_Click;

			startViewOnlyLabel.Click -= StartViewOnlyLabel_Click;
			startViewOnlyLabel.Click += StartViewOnlyLabel_Click;

			startCompleteEditorLabel.Click -= StartCompleteEditorLabel_Click;
			startCompleteEditorLabel.Click += StartCompleteEditorLabel_Click;

			restoreSubBtn.Click -= RestoreSubBtn_Click;
			restoreSubBtn.Click += RestoreSubBtn_Click;

			backToFreeBtn.Click -= BackToFreeBtn_Click;
			backToFreeBtn.Click += BackToFreeBtn_Click;
		}

		/// <summary>
		/// Asks the manager for the active subscription and then reads CurrentSubscriptionType.
		/// Editor or AdvancedView shows the restored toast, and any other type reports that none
		/// was found. The popup closes in every case.
		/// </summary>
		public void RestoreSubBtn_Click(object sender, EventArgs e)
		{
			SubscriptionsManager.Instance.GetActiveSubscription();

			if (SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.Editor)
			{
				Toast.MakeText(AppActivity.GlobalContext, "Subscription restored!", ToastLength.Long).Show();
			}
			else if (SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.AdvancedView)
			{
				Toast.MakeText(AppActivity.GlobalContext, "Subscription restored!", ToastLength.Long).Show();
			}
			else
			{
				Toast.MakeText(AppActivity.GlobalContext, "No active subscription found!", ToastLength.Long).Show();
			}

			CloseCallback?.Invoke();
		}

		/// <summary>
		/// Closes the popup before navigating. A tablet switches to the Gantt chart on the Views
		/// screen. A phone with an open MPPFile switches to All Tasks, and a phone with no file
		/// opens the backstage Open tab.
		/// </summary>
		public void BackToFreeBtn_Click(object sender, EventArgs e)
		{
			CloseCallback?.Invoke();

			if (AndroidHelper.Application.IsTablet)
			{
				AppActivity.TabletActivity.ViewsScreen.CurrentView = ProjectViewer_android.Classes.Fragments.Tablet.ViewsFragment.Views.GanttChart;
				// The tablet activity takes its screen value from the
				// PhoneMainActivity.PhoneScreens enum.
				AppActivity.TabletActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);
			}
			else
			{
				if (AppActivity.MPPFile != null)
				{
					AppActivity.PhoneActivity.ViewsScreen.CurrentView = ProjectViewer_android.Classes.Fragments.Phone.Content.ViewsFragment.Views.AllTasks;
					AppActivity.PhoneActivity.ShowScreen(PhoneMainActivity.PhoneScreens.Views);
				}
				else
				{
					AppActivity.ShowBackstage(ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage.BackstageFragment.BackstageTabs.Open);
				}
			}
		}

		/// <summary>
		/// Unlike RestoreSubBtn_Click, only an Editor subscription counts as restored; an
		/// AdvancedView subscription gets the "No active subscription found!" toast.
		/// </summary>
		public void RestoreEditSubBtn_Click(object sender, EventArgs e)
		{
			SubscriptionsManager.Instance.GetActiveSubscription();

			if (SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.Editor)
			{
				Toast.MakeText(AppActivity.GlobalContext, "Subscription restored!", ToastLength.Long).Show();
			}
			else
			{
				Toast.MakeText(AppActivity.GlobalContext, "No active subscription found!", ToastLength.Long).Show();
			}

			CloseCallback?.Invoke();
		}

		/// <summary>
		/// Starts the Editor purchase and closes the popup as soon as BuySubscription returns.
		/// </summary>
		public void StartCompleteEditorLabel_Click(object sender, EventArgs e)
		{
			SubscriptionsManager.Instance.BuySubscription(Subscription.Types.Editor);
			CloseCallback?.Invoke();
		}

		/// <summary>
		/// Same flow as the editor button, but for the AdvancedView type.
		/// </summary>
		public void StartViewOnlyLabel_Click(object sender, EventArgs e)
		{
			SubscriptionsManager.Instance.BuySubscription(Subscription.Types.AdvancedView);
			CloseCallback?.Invoke();
		}

		/// <summary>
		/// Mirror of RestoreEditSubBtn_Click: only AdvancedView counts as restored, and Editor
		/// reports none found.
		/// </summary>
		public void RestoreViewOnlySubBtn_Click(object sender, EventArgs e)
		{
			SubscriptionsManager.Instance.GetActiveSubscription();

			if (SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.AdvancedView)
			{
				Toast.MakeText(AppActivity.GlobalContext, "Subscription restored!", ToastLength.Long).Show();
			}
			else
			{
				Toast.MakeText(AppActivity.GlobalContext, "No active subscription found!", ToastLength.Long).Show();
			}

			CloseCallback?.Invoke();
		}

		/// <summary>
		/// Opens MoreInformationUrl with an ACTION_VIEW intent through the global context. This
		/// handler does not invoke CloseCallback, so the popup stays open behind the new activity.
		/// </summary>
		public void MoreInfoBtn_Click(object sender, EventArgs e)
		{
			AppActivity.GlobalContext.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(AppActivity.MoreInformationUrl)));
		}

		/// <summary>
		/// Feature lines get a "• " prefix before their localized text. Some texts are fixed
		/// English strings rather than localized keys. The network diagram, timescale, calendar and
		/// advanced title/button/price views are not set here, so they keep their layout text.
		/// </summary>
		private void SetLanguage()
		{
			purchaseAdditionalFuncTitle.Text = AppActivity.Internationalize("kSubscription_MAC_PurchaseAdditional");
			startOneMonthFreeTitle.Text = AppActivity.Internationalize("kSubscription_MAC_Start1MonthFree");
			oneMonthFreeLabel.Text = AppActivity.Internationalize("kSubscription_MAC_1MonthFree");
			advancedViewOnlyDesc.Text = AppActivity.Internationalize("kSubscription_MAC_AdvViewerDescription");
			advancedSortingLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_AdvancedSorting");
			moreFilterLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_MoreFilter");
			multipleProjectReportsLabel.Text = "• " + "Multiple Project Reports";
			resourceAndTaskUsageLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_ResourceAndTaskUsage");
			printProjectToPdfForPaperLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_PrintProjectToPDForPaper");
			exportCapabilitiesLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_ExportCapabilites");
			enjoyAdFreeLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_EnjoyAdFree");
			moreInfoBtn.Text = AppActivity.Internationalize("kSubscription_MAC_MoreInfo");

			completeEditorLabel.Text = "Complete Editor";
			completeEditorDescription.Text = AppActivity.Internationalize("kSubscription_MAC_EditorDescription");
			createNewLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_CreateNewProjects");
			editSaveLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_EditSaveExisting");
			changeWorkingTimeLabel.Text = "• " + AppActivity.Internationalize("kProject_ChangeWorkingTime");
			saveBaselineLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_SaveBaseline");
			sharePlanLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_SharePlanWithOthers");
			// Joins two localized strings with a space, so the wording depends on both
			// translations.
			customizeGanttLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_Customize") + " " + AppActivity.Internationalize("kView_Gantt_Chart");
			trackCostsBudgetsLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_TrackCostandBudgets");
			assignResourcesLabel.Text = "• " + AppActivity.Internationalize("kTools_AssignResources");
			changeProjectSettings.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_ChangeProjectSettings");
			allViewOnlyLabel.Text = "• " + AppActivity.Internationalize("kSubscription_MAC_All") + " View-Only";
			oneMonthFreeEditorLabel.Text = AppActivity.Internationalize("kSubscription_MAC_1MonthFree");
			startCompleteEditorLabel.Text = "Start Complete Editor";
			// Joins a fixed price string with the localized word for year, separated by "/".
			completeEditorPriceLabel.Text = "$39.99/" + AppActivity.Internationalize("kSubscription_MAC_Year");
		}

		/// <summary>
		/// Hides the whole advanced section by hiding the description's parent. This assumes that
		/// parent is a LinearLayout; any other parent type throws InvalidCastException here.
		/// </summary>
		public void SetAdvancedViewSubscriptionVisibility(ViewStates visibility)
		{
			((LinearLayout)advancedViewOnlyDesc.Parent).Visibility = visibility;
		}

		/// <summary>
		/// Toggles only the descriptive rows. The section title, start button and price label stay
		/// as they are, so the section can collapse to a compact form.
		/// </summary>
		public void SetAdvancedViewDescriptionVisibility(ViewStates visibility)
		{
			advancedViewOnlyDesc.Visibility = visibility;
			advancedSortingLabel.Visibility = visibility;
			moreFilterLabel.Visibility = visibility;
			customizeTimescaleLabel.Visibility = visibility;
			calendarLabel.Visibility = visibility;

			multipleProjectReportsLabel.Visibility = visibility;
			resourceAndTaskUsageLabel.Visibility = visibility;
			printProjectToPdfForPaperLabel.Visibility = visibility;
			networkDiagramLabel.Visibility = visibility;
			exportCapabilitiesLabel.Visibility = visibility;
			enjoyAdFreeLabel.Visibility = visibility;
			oneMonthFreeLabel.Visibility = visibility;
		}

		/// <summary>
		/// The Complete Editor counterpart: it leaves the title, start button and price untouched
		/// and toggles only the description, features and trial label.
		/// </summary>
		public void SetCompleteEditorDescriptionVisibility(ViewStates visibility)
		{
			completeEditorDescription.Visibility = visibility;
			createNewLabel.Visibility = visibility;
			editSaveLabel.Visibility = visibility;
			changeWorkingTimeLabel.Visibility = visibility;
			saveBaselineLabel.Visibility = visibility;
			sharePlanLabel.Visibility = visibility;
			customizeGanttLabel.Visibility = visibility;
			trackCostsBudgetsLabel.Visibility = visibility;
			assignResourcesLabel.Visibility = visibility;
			changeProjectSettings.Visibility = visibility;
			allViewOnlyLabel.Visibility = visibility;
			oneMonthFreeEditorLabel.Visibility = visibility;
		}

		/// <summary>
		/// Expects a ScrollView as this view's first child and returns the height of the
		/// ScrollView's content. Before a layout pass that height is 0. Any exception, such as a
		/// different child type or a missing child, also gives 0.
		/// </summary>
		public int GetTotalHeight()
		{
			try
			{
				return ((ScrollView)GetChildAt(0)).GetChildAt(0).Height;
			}
			catch
			{

			}

			return 0;
		}

		/// <summary>
		/// Satisfies ISubscriptionsView by handing back this same instance as the Android view.
		/// </summary>
		public View GetView() => this;

		/// <summary>
		/// Replaces any earlier callback; passing null means the handlers no longer close anything.
		/// </summary>
		public void SetOnCloseCallback(Action onClose)
		{
			this.CloseCallback = onClose;
		}
	}
}
