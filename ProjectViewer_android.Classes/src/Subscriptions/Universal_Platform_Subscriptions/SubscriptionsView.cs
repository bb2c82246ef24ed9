/*
 * Builds a scrolling subscription offer screen entirely in code: a header with titles, two plan
 * cards in a wrapping flex row, and a row of underlined text links. Initialize builds the header,
 * then the cards, then the links. It then calls Refresh, which sets visibility from UPSHelper's
 * trial and sign-in state, and finally registers the view with RefreshableViewsManager. The nested
 * abstract card class lays out title, description, features and the trial and purchase columns;
 * its two subclasses fill in the text and bind their buttons to UPSHelper calls for one
 * Subscription.Types value. The restore and sign-in links call UPSHelper and then the optional
 * close callback that the host supplies through SetOnCloseCallback.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Flexbox;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage;
using UPSClient_PCL;
using AlertDialog = Android.App.AlertDialog;
using CompatContext = ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
    /// <summary>
    /// The view is itself the outer LinearLayout and holds one child, _rootScrollView; every other
    /// view hangs below that. The members under the ISubscriptionsView region are what a host uses
    /// to refresh it, size it, toggle its parts and receive the close notice.
    /// </summary>
    public class SubscriptionsView : LinearLayout, ISubscriptionsView, IRefreshable
    {
        #region Variables

        /// <summary>
        /// Only child of this view; it gives the 15dp outer margins that GetTotalHeight adds back
        /// in.
        /// </summary>
        ScrollView _rootScrollView;
        LinearLayout _rootLayout;

        /// <summary>
        /// Holds the back icon, the bold title and the trial title, placed by RelativeLayout rules.
        /// </summary>
        RelativeLayout _headerLayout;
        /// <summary>
        /// Wrapping flex row that holds both plan cards; it places them side by side or stacks
        /// them, depending on the width available.
        /// </summary>
        FlexboxLayout _subscriptionsLayout;
        /// <summary>
        /// Wrapping flex row holding the more-information, restore and sign-in links.
        /// </summary>
        FlexboxLayout _bottomLayout;

        TextView _titleTextView;
        TextView _trialTitleTextView;
        /// <summary>
        /// Kept as fields so that Refresh and the visibility setters can reach the two cards after
        /// construction.
        /// </summary>
        CompleteEditorView _completeEditorView;
        AdvancedViewerView _advancedViewerView;
        TextView _moreInformation;
        TextView _restore;
        TextView _signIn;

        /// <summary>
        /// Null until SetOnCloseCallback is called; the restore and sign-in clicks invoke it with
        /// ?. so an unset callback is skipped, while the more-information click never uses it.
        /// </summary>
        public Action CloseCallback { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// All three constructors hand off to the same Initialize, so a view inflated from XML is
        /// built the same way as one made in code.
        /// </summary>
        public SubscriptionsView(Android.Content.Context context) : base(context)
        {
            Initialize();
        }

        public SubscriptionsView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SubscriptionsView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Order matters here: the three Create methods must run before Refresh, because Refresh
        /// reads _trialTitleTextView, _signIn, _restore and both cards, and would throw on null
        /// fields otherwise.
        /// </summary>
        void Initialize()
        {
            // Each child is added before its LayoutParameters is read: AddView with no params
            // gives the child the parent's default params, so the property is non-null and the
            // casts below hold.
            _rootScrollView = new ScrollView(Context);
            AddView(_rootScrollView);
            // Inside this class LayoutParams resolves to LinearLayout.LayoutParams, because
            // SubscriptionsView derives from LinearLayout; the object is changed in place, with no
            // SetLayoutParams call.
            LayoutParams rootScrollViewParams = (LayoutParams)_rootScrollView.LayoutParameters;
            rootScrollViewParams.Width = LayoutParams.MatchParent;
            rootScrollViewParams.Height = LayoutParams.WrapContent;
            // Together with the 15dp padding of _rootLayout, this leaves the cards about 60dp less
            // than the view's width; for example a 600dp wide view gives the card row 540dp.
            rootScrollViewParams.SetMargins(Convertor.DpToPx(15), Convertor.DpToPx(15), Convertor.DpToPx(15), Convertor.DpToPx(15));

            // White vertical column inside the scroll view that stacks the header, the cards and
            // the links in that order.
            _rootLayout = new LinearLayout(Context);
            _rootLayout.Orientation = Orientation.Vertical;
            _rootLayout.SetPadding(Convertor.DpToPx(15), Convertor.DpToPx(15), Convertor.DpToPx(15), Convertor.DpToPx(15));
            _rootLayout.SetBackgroundColor(global::Android.Graphics.Color.White);
            _rootScrollView.AddView(_rootLayout);
            // The ScrollView gives its child params of its own layout type, so the base
            // ViewGroup.LayoutParams is used; only width and height are set.
            ViewGroup.LayoutParams rootLayoutParams = _rootLayout.LayoutParameters;
            rootLayoutParams.Width = LayoutParams.MatchParent;
            rootLayoutParams.Height = LayoutParams.WrapContent;

            // Each Create method appends to _rootLayout, so this call order is the top-to-bottom
            // order on screen.
            CreateHeaderLayout();
            CreateSubscriptionsLayout();
            CreateBottomLayout();
            // When AppActivity reports the New backstage tab, the advanced viewer card is set to
            // Gone; only the complete editor card is shown.
            if(AppActivity.IsBackstage(BackstageFragment.BackstageTabs.New))
            {
                SetAdvancedViewSubscriptionVisibility(ViewStates.Gone);
            }
            // Sets the first visibility of the trial texts and the sign-in and restore links
            // before the view is shown.
            Refresh();

            // Registers this view with the shared RefreshableViewsManager, which can then reach it
            // through the IRefreshable interface.
            RefreshableViewsManager.Instance.Register(this);
        }

        /// <summary>
        /// Builds the header; _titleTextView is added and given an Id before _trialTitleTextView,
        /// whose Below rule points at that Id.
        /// </summary>
        void CreateHeaderLayout()
        {
            _headerLayout = new RelativeLayout(Context);
            _rootLayout.AddView(_headerLayout);
            // The header sits in _rootLayout, a LinearLayout, so its default params are
            // LinearLayout.LayoutParams; the 5dp bottom margin separates it from the cards.
            LinearLayout.LayoutParams rootLayoutParams = (LinearLayout.LayoutParams)_headerLayout.LayoutParameters;
            rootLayoutParams.Width = LayoutParams.MatchParent;
            rootLayoutParams.Height = LayoutParams.WrapContent;
            rootLayoutParams.SetMargins(0, 0, 0, Convertor.DpToPx(5));

            // The back icon is 40dp wide and keeps its aspect ratio through SetAdjustViewBounds;
            // no click handler is attached here.
            ImageView backImageView = new ImageView(Context);
            _headerLayout.AddView(backImageView);
            backImageView.SetAdjustViewBounds(true);
            RelativeLayout.LayoutParams backImageViewParams = (RelativeLayout.LayoutParams)backImageView.LayoutParameters;
            backImageViewParams.Width = Convertor.DpToPx(40);
            backImageViewParams.Height = LayoutParams.WrapContent;
            backImageViewParams.AddRule(LayoutRules.AlignParentLeft);
            backImageViewParams.AddRule(LayoutRules.AlignParentTop);
            backImageViewParams.AddRule(LayoutRules.CenterVertical);
            backImageView.SetImageResource(Resource.Drawable.BackToIcon);

            _titleTextView = new TextView(Context);
            _headerLayout.AddView(_titleTextView);
            // A generated Id is required because RelativeLayout rules refer to siblings by Id;
            // without it the Below rule on the trial title could not find this view.
            _titleTextView.Id = AppActivity.GenerateViewId();
            _titleTextView.Text = AppActivity.Internationalize("kSubscription_MAC_PurchaseAdditional");
            _titleTextView.SetTextSize(ComplexUnitType.Sp, 17f);
            _titleTextView.SetTextColor(global::Android.Graphics.Color.Black);
            _titleTextView.SetTypeface(_titleTextView.Typeface, global::Android.Graphics.TypefaceStyle.Bold);
            _titleTextView.Gravity = GravityFlags.Center;
            // The 45dp left padding is wider than the 40dp back icon that is pinned to the
            // parent's left edge.
            _titleTextView.SetPadding(Convertor.DpToPx(45), 0, 0, 0);
            RelativeLayout.LayoutParams titleTextViewParams = (RelativeLayout.LayoutParams)_titleTextView.LayoutParameters;
            titleTextViewParams.Width = LayoutParams.WrapContent;
            titleTextViewParams.Height = LayoutParams.WrapContent;
            titleTextViewParams.AddRule(LayoutRules.AlignParentTop);
            titleTextViewParams.AddRule(LayoutRules.CenterHorizontal);

            // Shown or hidden by Refresh according to UPSHelper.CanTrial, so it appears only while
            // a trial can be started.
            _trialTitleTextView = new TextView(Context);
            _headerLayout.AddView(_trialTitleTextView);
            _trialTitleTextView.Text = AppActivity.Internationalize("kSubscription_MAC_Start1MonthFree");
            _trialTitleTextView.SetTextSize(ComplexUnitType.Sp, 15f);
            _trialTitleTextView.SetTextColor(global::Android.Graphics.Color.Black);
            _trialTitleTextView.SetPadding(Convertor.DpToPx(45), 0, 0, 0);
            RelativeLayout.LayoutParams trialTitleTextViewParams = (RelativeLayout.LayoutParams)_trialTitleTextView.LayoutParameters;
            trialTitleTextViewParams.Width = LayoutParams.WrapContent;
            trialTitleTextViewParams.Height = LayoutParams.WrapContent;
            // Placed under the main title through the Id assigned above and centered on its own;
            // it uses the same 45dp left padding as the title.
            trialTitleTextViewParams.AddRule(LayoutRules.Below, _titleTextView.Id);
            trialTitleTextViewParams.AddRule(LayoutRules.CenterHorizontal);
        }

        /// <summary>
        /// Both cards get a minimum and a maximum width of 250dp, so each is exactly 250dp wide;
        /// the row fits both only when it is at least 500dp wide, and otherwise the second card
        /// wraps below the first.
        /// </summary>
        void CreateSubscriptionsLayout()
        {
            _subscriptionsLayout = new FlexboxLayout(Context);
            _rootLayout.AddView(_subscriptionsLayout);
            // Wrap with SpaceAround: on one line the leftover width is split evenly around both
            // cards, and when wrapped each card is centered on its own line.
            _subscriptionsLayout.FlexWrap = FlexWrap.Wrap;
            _subscriptionsLayout.FlexDirection = FlexDirection.Row;
            _subscriptionsLayout.JustifyContent = JustifyContent.SpaceAround;
            LinearLayout.LayoutParams subscriptionsLayoutParams = (LinearLayout.LayoutParams)_subscriptionsLayout.LayoutParameters;
            subscriptionsLayoutParams.Width = LayoutParams.MatchParent;
            subscriptionsLayoutParams.Height = LayoutParams.WrapContent;
            subscriptionsLayoutParams.Gravity = GravityFlags.CenterHorizontal;

            // The card's base constructor has built all its child views before the
            // CompleteEditorView constructor fills in its text and actions.
            _completeEditorView = new CompleteEditorView(Context);
            _subscriptionsLayout.AddView(_completeEditorView);
            FlexboxLayout.LayoutParams completeEditorViewParams = (FlexboxLayout.LayoutParams)_completeEditorView.LayoutParameters;
            completeEditorViewParams.Width = LayoutParams.WrapContent;
            completeEditorViewParams.Height = LayoutParams.WrapContent;
            // MaxWidth is a flexbox param while SetMinimumWidth is on the view itself; together
            // they fix the card at 250dp whatever its text measures.
            completeEditorViewParams.MaxWidth = Convertor.DpToPx(250);
            _completeEditorView.SetMinimumWidth(Convertor.DpToPx(250));

            // Added second, so it comes after the editor card on the same line or on the wrapped
            // line below it.
            _advancedViewerView = new AdvancedViewerView(Context);
            _subscriptionsLayout.AddView(_advancedViewerView);
            FlexboxLayout.LayoutParams advancedViewerViewParams = (FlexboxLayout.LayoutParams)_advancedViewerView.LayoutParameters;
            advancedViewerViewParams.Width = LayoutParams.WrapContent;
            advancedViewerViewParams.Height = LayoutParams.WrapContent;
            advancedViewerViewParams.MaxWidth = Convertor.DpToPx(250);
            _advancedViewerView.SetMinimumWidth(Convertor.DpToPx(250));
        }

        /// <summary>
        /// The three links share one flex row; Refresh always hides one of sign-in and restore, so
        /// at most two links are visible, and views set to Gone take no space in the row.
        /// </summary>
        void CreateBottomLayout()
        {
            _bottomLayout = new FlexboxLayout(Context);
            _rootLayout.AddView(_bottomLayout);
            _bottomLayout.FlexWrap = FlexWrap.Wrap;
            _bottomLayout.FlexDirection = FlexDirection.Row;
            // SpaceBetween combined with FlexGrow 1 on every link makes the visible links share
            // the row's free width.
            _bottomLayout.JustifyContent = JustifyContent.SpaceBetween;
            LinearLayout.LayoutParams bottomLayoutParams = (LinearLayout.LayoutParams)_bottomLayout.LayoutParameters;
            bottomLayoutParams.Width = LayoutParams.MatchParent;
            bottomLayoutParams.Height = LayoutParams.WrapContent;
            bottomLayoutParams.SetMargins(0, Convertor.DpToPx(5), 0, 0);
            bottomLayoutParams.Gravity = GravityFlags.CenterHorizontal;

            // Opens an external page and leaves this view open, unlike the other two links.
            _moreInformation = new TextView(Context);
            _bottomLayout.AddView(_moreInformation);
            _moreInformation.Text = AppActivity.Internationalize("kSubscription_MAC_MoreInfo");
            _moreInformation.SetTextColor(CompatContext.GetColor(Context, Resource.Color.green_HigherSat));
            _moreInformation.PaintFlags |= global::Android.Graphics.PaintFlags.UnderlineText;
            _moreInformation.Gravity = GravityFlags.CenterHorizontal;
            _moreInformation.Click += _moreInformation_Click;
            FlexboxLayout.LayoutParams moreInformationParams = (FlexboxLayout.LayoutParams)_moreInformation.LayoutParameters;
            moreInformationParams.Width = LayoutParams.WrapContent;
            moreInformationParams.Height = LayoutParams.WrapContent;
            // SpToPx returns a non-integer value that is truncated by the cast, so for example
            // 37.5px becomes a 37px margin on each side.
            moreInformationParams.SetMargins((int)Convertor.SpToPx(15), 0, (int)Convertor.SpToPx(15), 0);
            moreInformationParams.AlignSelf = AlignItems.Center;
            moreInformationParams.FlexGrow = 1;

            _restore = new TextView(Context);
            _bottomLayout.AddView(_restore);
            // Two localized strings are joined with a space to make one label.
            _restore.Text = AppActivity.Internationalize("kSubscription_MAC_Restore") + " " + AppActivity.Internationalize("kSubscription_MAC_Subscription");
            _restore.SetTextColor(CompatContext.GetColor(Context, Resource.Color.green_HigherSat));
            _restore.PaintFlags |= global::Android.Graphics.PaintFlags.UnderlineText;
            _restore.Gravity = GravityFlags.CenterHorizontal;
            _restore.Click += _restore_Click;
            FlexboxLayout.LayoutParams restoreParams = (FlexboxLayout.LayoutParams)_restore.LayoutParameters;
            restoreParams.Width = LayoutParams.WrapContent;
            restoreParams.Height = LayoutParams.WrapContent;
            restoreParams.SetMargins((int)Convertor.SpToPx(15), 0, (int)Convertor.SpToPx(15), 0);
            restoreParams.AlignSelf = AlignItems.Center;
            restoreParams.FlexGrow = 1;

            // Hidden whenever UPSHelper.Provider reports a signed-in user; the label text is fixed
            // and not localized.
            _signIn = new TextView(Context);
            _bottomLayout.AddView(_signIn);
            _signIn.Text = "Sign In";
            _signIn.SetTextColor(CompatContext.GetColor(Context, Resource.Color.green_HigherSat));
            _signIn.PaintFlags |= global::Android.Graphics.PaintFlags.UnderlineText;
            _signIn.Gravity = GravityFlags.CenterHorizontal;
            _signIn.Click += _signIn_Click;
            FlexboxLayout.LayoutParams signInParams = (FlexboxLayout.LayoutParams)_signIn.LayoutParameters;
            signInParams.Width = LayoutParams.WrapContent;
            signInParams.Height = LayoutParams.WrapContent;
            signInParams.SetMargins((int)Convertor.SpToPx(15), 0, (int)Convertor.SpToPx(15), 0);
            signInParams.AlignSelf = AlignItems.Center;
            signInParams.FlexGrow = 1;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Starts the restore through UPSHelper, then closes; the close callback runs right after
        /// the call returns, whatever the restore's outcome.
        /// </summary>
        void _restore_Click(object sender, EventArgs e)
        {
            UPSHelper.RestoreSubscription();
            CloseCallback?.Invoke();
        }

        /// <summary>
        /// Opens the UPSHelper sign-in dialog with a null argument, then calls the close callback
        /// in the same click.
        /// </summary>
        void _signIn_Click(object sender, EventArgs e)
        {
            UPSHelper.ShowSignInDialog(null);
            CloseCallback?.Invoke();
        }

        /// <summary>
        /// Sends an ACTION_VIEW intent for AppActivity.MoreInformationUrl through
        /// AppActivity.GlobalContext, so Android picks an app to open the address.
        /// </summary>
        void _moreInformation_Click(object sender, EventArgs e)
        {
            AppActivity.GlobalContext.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(AppActivity.MoreInformationUrl)));
        }

        #endregion

        #region ISubscriptionsView implementation

        /// <summary>
        /// Safe to call again at any time after construction; each call reads the current trial and
        /// sign-in state and sets visibility to match, and it also refreshes both cards.
        /// </summary>
        public void Refresh()
        {
            // Uses the same CanTrial check as each card's Refresh, so the header trial text and
            // the cards' trial columns agree after each refresh.
            _trialTitleTextView.Visibility = UPSHelper.CanTrial() ? ViewStates.Visible : ViewStates.Gone;
            _completeEditorView?.Refresh();
            _advancedViewerView?.Refresh();
            // Exactly one of sign-in and restore is visible: signed out shows sign-in, signed in
            // shows restore.
            if (UPSHelper.Provider.IsSignedIn())
            {
                _signIn.Visibility = ViewStates.Gone;
                _restore.Visibility = ViewStates.Visible;
            }
            else
            {
                _signIn.Visibility = ViewStates.Visible;
                _restore.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Returns this instance, so the host receives the outer LinearLayout itself.
        /// </summary>
        public View GetView()
        {
            return this;
        }

        /// <summary>
        /// The result is only meaningful after layout, because _rootLayout.Height is 0 until the
        /// view has been measured and laid out; any exception while reading it makes the method
        /// return 0.
        /// </summary>
        public int GetTotalHeight()
        {
            try
            {
                LayoutParams scrollParams = (LayoutParams)_rootScrollView.LayoutParameters;
                // The scroll view's top and bottom margins are added to the inner column's height;
                // for example 600px plus two 45px margins (15dp at density 3) gives 690px.
                return _rootLayout.Height + scrollParams.TopMargin + scrollParams.BottomMargin;
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Only Gone and Visible are acted on; Invisible or any other value leaves the description
        /// and features as they are.
        /// </summary>
        public void SetAdvancedViewDescriptionVisibility(ViewStates visibility)
        {
            if (visibility == ViewStates.Gone) _advancedViewerView?.HideDescription();
            else if(visibility == ViewStates.Visible) _advancedViewerView?.ShowDescription();
        }

        /// <summary>
        /// Unlike the description setter, this passes any ViewStates value, Invisible included,
        /// straight to the advanced viewer card.
        /// </summary>
        public void SetAdvancedViewSubscriptionVisibility(ViewStates visibility)
        {
            if (_advancedViewerView == null) return;
            _advancedViewerView.Visibility = visibility;
        }

        /// <summary>
        /// Same rule as the advanced viewer setter: Gone hides and Visible shows the editor card's
        /// description and features, and any other value is ignored.
        /// </summary>
        public void SetCompleteEditorDescriptionVisibility(ViewStates visibility)
        {
            if (visibility == ViewStates.Gone) _completeEditorView?.HideDescription();
            else if (visibility == ViewStates.Visible) _completeEditorView?.ShowDescription();
        }

        /// <summary>
        /// Replaces any earlier callback; passing null turns closing off, because both close points
        /// invoke it with ?.
        /// </summary>
        public void SetOnCloseCallback(Action onClose)
        {
            CloseCallback = onClose;
        }

        #endregion

        #region Abstract subscription view

        /// <summary>
        /// Base for both plan cards: a vertical column made of title, description, features and a
        /// wrapping row of trial and purchase columns. Subclasses set content only through the
        /// public properties, because the views are private.
        /// </summary>
        abstract class AbstractSubscriptionView : LinearLayout, IRefreshable
        {
            #region Variables

            /// <summary>
            /// Each field is created once in Initialize and is never replaced, so the property
            /// accessors depend on the base constructor having run.
            /// </summary>
            TextView _titleTextView;
            TextView _descriptionTextView;
            TextView _featuresTextView;
            FlexboxLayout _buttonsLayout;
            LinearLayout _trialBtnLayout;
            TextView _oneMonthFreeTrialTextView;
            Button _startTrialBtn;
            LinearLayout _purchaseBtnLayout;
            TextView _priceTextView;
            Button _purchaseBtn;

            #endregion

            #region Properties

            /// <summary>
            /// Direct pass-throughs to the title text view.
            /// </summary>
            public string Title
            {
                get => _titleTextView.Text;
                set => _titleTextView.Text = value;
            }
            public string Description
            {
                get => _descriptionTextView.Text;
                set => _descriptionTextView.Text = value;
            }
            /// <summary>
            /// Stores the list as one bullet-prefixed text block with CRLF separators.
            /// </summary>
            public string[] Features
            {
                // The getter removes every "• " and splits on CRLF; because the setter ends each
                // entry with CRLF, the result has one extra empty element, so {"A","B"} reads back
                // as {"A","B",""}.
                get => _featuresTextView.Text.Replace("• ", "").Split(new string[] { "\r\n" }, StringSplitOptions.None);
                set
                {
                    // Each non-empty entry becomes "• entry" plus CRLF, and a null or empty entry
                    // becomes a bare CRLF; for example {"A","","B"} gives "• A\r\n\r\n• B\r\n".
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    foreach (string feature in value)
                    {
                        // A null or empty entry leaves a blank line in the list instead of an
                        // empty bullet.
                        if (string.IsNullOrEmpty(feature))
                        {
                            builder.Append("\r\n");
                            continue;
                        }
                        builder.Append("• " + feature + "\r\n");
                    }
                    _featuresTextView.Text = builder.ToString();
                }
            }
            public string Price
            {
                get => _priceTextView.Text;
                set => _priceTextView.Text = value;
            }

            /// <summary>
            /// Run by the trial and purchase button clicks through ?., so a card with no action
            /// assigned does nothing when clicked.
            /// </summary>
            public Action StartTrialAction { get; set; }
            public Action PurchaseAction { get; set; }

            #endregion

            #region Constructor

            /// <summary>
            /// In C# the base constructor runs before a subclass constructor, so this Initialize
            /// builds every child view before CompleteEditorView or AdvancedViewerView sets Title,
            /// Features and the rest.
            /// </summary>
            public AbstractSubscriptionView(Android.Content.Context context) : base(context)
            {
                Initialize();
            }
            public AbstractSubscriptionView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
            {
                Initialize();
            }
            public AbstractSubscriptionView(Android.Content.Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
            {
                Initialize();
            }

            /// <summary>
            /// Private and not virtual, so each subclass's own Initialize is a separate method that
            /// runs after this one and does not replace it.
            /// </summary>
            void Initialize()
            {
                this.Orientation = Orientation.Vertical;
                // The 3dp horizontal padding leaves 244dp inside a 250dp card for the children.
                this.SetPadding(Convertor.DpToPx(3), Convertor.DpToPx(15), Convertor.DpToPx(3), Convertor.DpToPx(15));

                #region Creating _titleTextView

                _titleTextView = new TextView(Context);
                AddView(_titleTextView);
                _titleTextView.SetTextColor(global::Android.Graphics.Color.Black);
                _titleTextView.SetTypeface(_titleTextView.Typeface, global::Android.Graphics.TypefaceStyle.Bold);
                _titleTextView.PaintFlags |= global::Android.Graphics.PaintFlags.UnderlineText;
                LayoutParams titleParams = (LayoutParams)_titleTextView.LayoutParameters;
                titleParams.Width = LayoutParams.WrapContent;
                titleParams.Height = LayoutParams.WrapContent;
                titleParams.Gravity = GravityFlags.CenterHorizontal;

                #endregion

                #region Creating _descriptionTextView

                // Fixed at 52dp tall, so descriptions of different lengths keep the two cards'
                // sections lined up; the text is cut off if it needs more room.
                _descriptionTextView = new TextView(Context);
                AddView(_descriptionTextView);
                _descriptionTextView.SetTextColor(global::Android.Graphics.Color.ParseColor("#212121"));
                _descriptionTextView.SetMaxWidth(Convertor.DpToPx(250));
                LayoutParams descriptionParams = (LayoutParams)_descriptionTextView.LayoutParameters;
                descriptionParams.Width = LayoutParams.MatchParent;
                descriptionParams.Height = Convertor.DpToPx(52);

                #endregion

                #region Creating _featuresTextView

                // Grows with its content, so the number of Features entries sets the card's
                // height.
                _featuresTextView = new TextView(Context);
                AddView(_featuresTextView);
                _featuresTextView.SetTextColor(global::Android.Graphics.Color.Black);
                _featuresTextView.SetMaxWidth(Convertor.DpToPx(250));
                // Multi-line is required because the Features setter puts each entry on its own
                // CRLF-separated line.
                _featuresTextView.SetSingleLine(false);
                LayoutParams featuresParams = (LayoutParams)_featuresTextView.LayoutParameters;
                featuresParams.Width = LayoutParams.WrapContent;
                featuresParams.Height = LayoutParams.WrapContent;

                #endregion

                #region Creating _buttonsLayout

                // Wrapping flex row holding the trial and purchase columns, spaced evenly around.
                _buttonsLayout = new FlexboxLayout(Context);
                AddView(_buttonsLayout);
                _buttonsLayout.FlexWrap = FlexWrap.Wrap;
                _buttonsLayout.FlexDirection = FlexDirection.Row;
                _buttonsLayout.JustifyContent = JustifyContent.SpaceAround;
                LinearLayout.LayoutParams buttonsLayoutParams = (LinearLayout.LayoutParams)_buttonsLayout.LayoutParameters;
                buttonsLayoutParams.Width = LayoutParams.MatchParent;
                buttonsLayoutParams.Height = LayoutParams.WrapContent;
                buttonsLayoutParams.Gravity = GravityFlags.CenterHorizontal;

                #region Creating _trialBtnLayout

                // Vertical column of the trial label over the start-trial button; Refresh hides it
                // as a whole.
                _trialBtnLayout = new LinearLayout(Context);
                _buttonsLayout.AddView(_trialBtnLayout);
                _trialBtnLayout.Orientation = Orientation.Vertical;
                FlexboxLayout.LayoutParams trialBtnLayoutParams = (FlexboxLayout.LayoutParams)_trialBtnLayout.LayoutParameters;
                trialBtnLayoutParams.Width = LayoutParams.WrapContent;
                trialBtnLayoutParams.Height = LayoutParams.WrapContent;
                trialBtnLayoutParams.SetMargins(Convertor.DpToPx(5), Convertor.DpToPx(5), Convertor.DpToPx(5), Convertor.DpToPx(5));
                // FlexGrow 1 on both columns lets the visible ones share free width; when the
                // trial column is Gone, the purchase column takes the row alone.
                trialBtnLayoutParams.FlexGrow = 1;
                trialBtnLayoutParams.AlignSelf = AlignItems.Center;

                #region Creating _oneMonthFreeTrialTextView

                // Label shown above the start-trial button.
                _oneMonthFreeTrialTextView = new TextView(Context);
                _trialBtnLayout.AddView(_oneMonthFreeTrialTextView);
                _oneMonthFreeTrialTextView.Text = AppActivity.Internationalize("kSubscription_MAC_1MonthFree");
                _oneMonthFreeTrialTextView.SetTextSize(ComplexUnitType.Sp, 14f);
                _oneMonthFreeTrialTextView.SetTextColor(global::Android.Graphics.Color.ParseColor("#212121"));
                LinearLayout.LayoutParams oneMonthFreeTrialTextViewParams = (LinearLayout.LayoutParams)_oneMonthFreeTrialTextView.LayoutParameters;
                oneMonthFreeTrialTextViewParams.Width = LayoutParams.WrapContent;
                oneMonthFreeTrialTextViewParams.Height = LayoutParams.WrapContent;
                oneMonthFreeTrialTextViewParams.Gravity = GravityFlags.CenterHorizontal;

                #endregion

                #region Creating _startTrialBtn

                _startTrialBtn = new Button(Context);
                _trialBtnLayout.AddView(_startTrialBtn);
                // LayoutParameters is non-null here only because the button was added to
                // _trialBtnLayout on the previous line.
                _startTrialBtn.LayoutParameters.Height = Convertor.DpToPx(40);
                _startTrialBtn.SetPadding(Convertor.DpToPx(5), 0, Convertor.DpToPx(5), 0);
                _startTrialBtn.SetTextSize(ComplexUnitType.Sp, 15);
                _startTrialBtn.SetBackgroundResource(Resource.Drawable.GreenRoundedBackground);
                _startTrialBtn.SetTextColor(CompatContext.GetColorStateList(Context, Resource.Drawable.white_blackish_state_listed));
                _startTrialBtn.Text = AppActivity.Internationalize("kSubscription_MAC_Start") + " " + AppActivity.Internationalize("kSubscription_MAC_Trial");
                _startTrialBtn.Click += _startTrialBtn_Click;
                LinearLayout.LayoutParams startTrialBtnParams = (LinearLayout.LayoutParams)_startTrialBtn.LayoutParameters;
                // With both buttons 110dp wide and 5dp margins on each side, the two columns need
                // 240dp, which fits in the card's 244dp, so they stay on one row as long as no
                // label is wider than its button.
                startTrialBtnParams.Width = Convertor.DpToPx(110);
                startTrialBtnParams.Gravity = GravityFlags.CenterHorizontal;

                #endregion

                #endregion

                #region Creating _purchaseBtnLayout

                // Same structure as the trial column: a price label above a button, but Refresh
                // never hides it.
                _purchaseBtnLayout = new LinearLayout(Context);
                _buttonsLayout.AddView(_purchaseBtnLayout);
                _purchaseBtnLayout.Orientation = Orientation.Vertical;
                FlexboxLayout.LayoutParams purchaseBtnLayoutParams = (FlexboxLayout.LayoutParams)_purchaseBtnLayout.LayoutParameters;
                purchaseBtnLayoutParams.Width = LayoutParams.WrapContent;
                purchaseBtnLayoutParams.Height = LayoutParams.WrapContent;
                purchaseBtnLayoutParams.SetMargins(Convertor.DpToPx(5), Convertor.DpToPx(5), Convertor.DpToPx(5), Convertor.DpToPx(5));
                // Matches the trial column's grow and alignment, so the two columns stay balanced
                // when both are shown.
                purchaseBtnLayoutParams.FlexGrow = 1;
                purchaseBtnLayoutParams.AlignSelf = AlignItems.Center;

                #region Creating _priceTextView

                _priceTextView = new TextView(Context);
                _purchaseBtnLayout.AddView(_priceTextView);
                // Starts empty; each subclass sets the text through Price.
                _priceTextView.Text = "";
                _priceTextView.SetTextSize(ComplexUnitType.Sp, 14f);
                _priceTextView.SetTextColor(global::Android.Graphics.Color.ParseColor("#212121"));
                LinearLayout.LayoutParams priceTextViewParams = (LinearLayout.LayoutParams)_priceTextView.LayoutParameters;
                priceTextViewParams.Width = LayoutParams.WrapContent;
                priceTextViewParams.Height = LayoutParams.WrapContent;
                priceTextViewParams.Gravity = GravityFlags.CenterHorizontal;

                #endregion

                #region Creating _purchaseBtn

                // Built the same way as the start-trial button; its label is fixed and not
                // localized.
                _purchaseBtn = new Button(Context);
                _purchaseBtnLayout.AddView(_purchaseBtn);
                _purchaseBtn.LayoutParameters.Height = Convertor.DpToPx(40);
                _purchaseBtn.SetPadding(Convertor.DpToPx(5), 0, Convertor.DpToPx(5), 0);
                _purchaseBtn.SetTextSize(ComplexUnitType.Sp, 15);
                _purchaseBtn.SetBackgroundResource(Resource.Drawable.GreenRoundedBackground);
                _purchaseBtn.SetTextColor(CompatContext.GetColorStateList(Context, Resource.Drawable.white_blackish_state_listed));
                _purchaseBtn.Text = "Purchase Now";
                _purchaseBtn.Click += _purchaseBtn_Click;
                LinearLayout.LayoutParams purchaseBtnParams = (LinearLayout.LayoutParams)_purchaseBtn.LayoutParameters;
                purchaseBtnParams.Width = Convertor.DpToPx(110);
                purchaseBtnParams.Gravity = GravityFlags.CenterHorizontal;

                #endregion

                #endregion

                #endregion

                // Runs last because Refresh reads _trialBtnLayout, which exists only once the
                // steps above have built it.
                Refresh();
            }

            #endregion

            #region Actions

            /// <summary>
            /// Hands the click to whatever StartTrialAction is set at the moment of the click.
            /// </summary>
            void _startTrialBtn_Click(object sender, EventArgs e)
            {
                StartTrialAction?.Invoke();
            }

            void _purchaseBtn_Click(object sender, EventArgs e)
            {
                PurchaseAction?.Invoke();
            }

            #endregion

            /// <summary>
            /// Hides description and features together; the title and both button columns stay
            /// visible.
            /// </summary>
            public void HideDescription()
            {
                _descriptionTextView.Visibility = ViewStates.Gone;
                _featuresTextView.Visibility = ViewStates.Gone;
            }

            public void ShowDescription()
            {
                _descriptionTextView.Visibility = ViewStates.Visible;
                _featuresTextView.Visibility = ViewStates.Visible;
            }

            /// <summary>
            /// Shows the trial column only while UPSHelper.CanTrial is true;
            /// SubscriptionsView.Refresh calls this on both cards.
            /// </summary>
            public void Refresh()
            {
                _trialBtnLayout.Visibility = UPSHelper.CanTrial() ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        #endregion

        #region Complete editor view

        /// <summary>
        /// Card for the editor plan; everything it adds is set in its Initialize.
        /// </summary>
        class CompleteEditorView : AbstractSubscriptionView
        {
            #region Constructors

            public CompleteEditorView(Android.Content.Context context) : base(context)
            {
                Initialize();
            }
            public CompleteEditorView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
            {
                Initialize();
            }
            public CompleteEditorView(Android.Content.Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
            {
                Initialize();
            }

            /// <summary>
            /// Runs after the base Initialize, so the text views behind these properties already
            /// exist.
            /// </summary>
            void Initialize()
            {
                Title = "Complete Editor";
                Description = AppActivity.Internationalize("kSubscription_MAC_EditorDescription");
                // Ten entries, two of which join two localized strings; the last adds the literal
                // " View-Only" to a localized word.
                Features = new string[] {
                    AppActivity.Internationalize("kSubscription_MAC_CreateNewProjects"),
                    AppActivity.Internationalize("kSubscription_MAC_EditSaveExisting"),
                    AppActivity.Internationalize("kProject_ChangeWorkingTime"),
                    AppActivity.Internationalize("kSubscription_MAC_SaveBaseline"),
                    AppActivity.Internationalize("kSubscription_MAC_SharePlanWithOthers"),
                    AppActivity.Internationalize("kSubscription_MAC_Customize") + " " + AppActivity.Internationalize("kView_Gantt_Chart"),
                    AppActivity.Internationalize("kSubscription_MAC_TrackCostandBudgets"),
                    AppActivity.Internationalize("kTools_AssignResources"),
                    AppActivity.Internationalize("kSubscription_MAC_ChangeProjectSettings"),
                    AppActivity.Internationalize("kSubscription_MAC_All") + " View-Only"
                };
                // The price text is assigned as written, with no localization or formatting.
                Price = "$129.99$/year";
                // Both actions pass Subscription.Types.Editor, so the trial and the purchase act
                // on the same plan.
                StartTrialAction = () => UPSHelper.StartTrial(Subscription.Types.Editor);
                PurchaseAction = () => UPSHelper.Purchase(Subscription.Types.Editor);
            }

            #endregion
        }

        #endregion

        #region Advanced viewer view

        /// <summary>
        /// Card for the advanced viewer plan; it follows the same pattern as CompleteEditorView,
        /// with different text and subscription type.
        /// </summary>
        class AdvancedViewerView : AbstractSubscriptionView
        {
            #region Constructors

            public AdvancedViewerView(Android.Content.Context context) : base(context)
            {
                Initialize();
            }
            public AdvancedViewerView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
            {
                Initialize();
            }
            public AdvancedViewerView(Android.Content.Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
            {
                Initialize();
            }

            /// <summary>
            /// Like CompleteEditorView.Initialize, it depends on the base constructor having built
            /// the views first.
            /// </summary>
            void Initialize()
            {
                Title = "Advanced View-Only";
                Description = AppActivity.Internationalize("kSubscription_MAC_AdvViewerDescription");
                // A mix of localized strings and fixed English strings; no entry is empty, so no
                // blank lines appear in the list.
                Features = new string[] {
                    AppActivity.Internationalize("kSubscription_MAC_AdvancedSorting"),
                    AppActivity.Internationalize("kSubscription_MAC_MoreFilter"),
                    "Customize Timescale",
                    "Calendar View",
                    "Multiple Project Reports",
                    AppActivity.Internationalize("kSubscription_MAC_ResourceAndTaskUsage"),
                    AppActivity.Internationalize("kSubscription_MAC_PrintProjectToPDForPaper"),
                    AppActivity.Internationalize("kView_Network_Diagram"),
                    AppActivity.Internationalize("kSubscription_MAC_ExportCapabilites"),
                    AppActivity.Internationalize("kSubscription_MAC_EnjoyAdFree")
                };
                Price = "$19.99$/year";
                // Both actions pass Subscription.Types.AdvancedView, so these buttons reach
                // UPSHelper with a different type than the editor card's.
                StartTrialAction = () => UPSHelper.StartTrial(Subscription.Types.AdvancedView);
                PurchaseAction = () => UPSHelper.Purchase(Subscription.Types.AdvancedView);
            }

            #endregion
        }

        #endregion
    }
}
