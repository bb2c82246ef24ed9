/*
 * Dialog-style container built as a RelativeLayout with three stacked children: a bold, centred
 * title bar at the top, a 1dp rule below it, and a padded content wrapper below the rule. Each
 * child gets a generated Id so that the next one can be placed Below it. AddView is hidden, so
 * views added through a VelvarioDialogLayout reference land inside the content wrapper. Initialize
 * uses base.AddView to place the fixed children directly.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Layouts
{
    public class VelvarioDialogLayout : RelativeLayout
    {
        private string _title = "";
        private TextView _titleTextView;
        private RelativeLayout _contentWrapper;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // Every constructor runs Initialize, so after construction the title view always
                // follows this setter.
                if (_titleTextView != null)
                {
                    _titleTextView.Text = value;
                }
            }
        }
        
        public VelvarioDialogLayout(Context context) : base(context)
        {
            Initialize();
        }

        public VelvarioDialogLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public VelvarioDialogLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            base.SetBackgroundResource(Resource.Drawable.AlertDialog2);

            _titleTextView = new TextView(Context);
            base.AddView(_titleTextView);
            _titleTextView.Id = AppActivity.GenerateViewId();
            _titleTextView.SetBackgroundResource(Resource.Drawable.AlertDialogTop);
            _titleTextView.SetTextColor(Color.Black);
            _titleTextView.SetTextSize(ComplexUnitType.Sp, 17);
            _titleTextView.SetTypeface(_titleTextView.Typeface, TypefaceStyle.Bold);
            _titleTextView.Gravity = GravityFlags.Center;
            _titleTextView.SetPadding(0, 5.DpToPx(), 0, 5.DpToPx());
            _titleTextView.Text = Title;
            
            // LayoutParameters are read only after AddView, because adding the child is what gives
            // it RelativeLayout params to cast and adjust.
            var titleParams = (LayoutParams) _titleTextView.LayoutParameters;
            titleParams.Width = LayoutParams.MatchParent;
            titleParams.Height = LayoutParams.WrapContent;
            titleParams.AddRule(LayoutRules.AlignParentTop);

            var horizontalRule = new View(Context);
            base.AddView(horizontalRule);
            horizontalRule.Id = AppActivity.GenerateViewId();
            horizontalRule.SetBackgroundColor(Color.ParseColor("#BFBFBF"));
            var horizontalRuleParams = (LayoutParams) horizontalRule.LayoutParameters;
            horizontalRuleParams.Width = LayoutParams.MatchParent;
            horizontalRuleParams.Height = 1.DpToPx();
            // The rule sits under the title by Id, and the content wrapper is placed under the
            // rule in turn.
            horizontalRuleParams.AddRule(LayoutRules.Below, _titleTextView.Id);

            _contentWrapper = new RelativeLayout(Context);
            _contentWrapper.SetPadding(10.DpToPx(), 5.DpToPx(), 10.DpToPx(), 10.DpToPx());
            _contentWrapper.SetGravity(GravityFlags.Center);
            _contentWrapper.SetHorizontalGravity(GravityFlags.CenterHorizontal);
            base.AddView(_contentWrapper);
            var contentParams = (LayoutParams) _contentWrapper.LayoutParameters;
            contentParams.Width = LayoutParams.MatchParent;
            contentParams.Height = LayoutParams.WrapContent;
            contentParams.AddRule(LayoutRules.Below, horizontalRule.Id);
        }

        /// <summary>
        /// Being a new method rather than an override, this applies only when the static type is
        /// VelvarioDialogLayout. Calls through a ViewGroup reference, and the other AddView
        /// overloads, still add to the outer layout.
        /// </summary>
        public new void AddView(View child)
        {
            _contentWrapper.AddView(child);
        }
    }
}
