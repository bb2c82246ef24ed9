/*
 * Builds a composite button from a RelativeLayout holding an icon ImageView pinned left and a
 * title TextView placed to its right, both vertically centred. The three-argument constructor
 * assigns Title and Icon before Initialize runs, so those setters only store fields and Initialize
 * then reads them to build the views. The other constructors keep the field defaults. After
 * construction the Title and Icon setters push new values straight into the child views.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Layouts
{
    public class BackstageButton : RelativeLayout
    {
        private string _title = "Button";
        private int _iconResource = Resource.Drawable.ExportToPdfIcon;
        private ImageView _iconImageView;
        private TextView _titleTextView;
        
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // Null only while the three-argument constructor calls this setter before
                // Initialize has created the view.
                if (_titleTextView != null)
                {
                    _titleTextView.Text = value;
                }
            }
        }

        public int Icon
        {
            get { return _iconResource;}
            set
            {
                _iconResource = value;
                // Only the image changes here; the width Initialize derived from the first icon's
                // aspect ratio is kept.
                if (_iconImageView != null)
                {
                    _iconImageView.SetImageResource(value);
                }
            }
        }

        public BackstageButton(Context context, string title, int iconRes) : base(context)
        {
            Title = title;
            Icon = iconRes;

            Initialize();
        }

        public BackstageButton(Context context) : base(context)
        {
            Initialize();
        }

        public BackstageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public BackstageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            var drawable = Compatibility.Context.GetDrawable(Context, Icon);
            
            _iconImageView = new ImageView(Context);
            // A generated Id is needed because the title's RightOf rule refers to the icon by Id.
            _iconImageView.Id = AppActivity.GenerateViewId();
            _iconImageView.SetAdjustViewBounds(true);
            _iconImageView.SetImageDrawable(drawable);
            AddView(_iconImageView);

            int originalWidth = drawable.IntrinsicWidth;
            double aspectRatio = (double)drawable.IntrinsicHeight / originalWidth;

            // Measure(0, 0) passes unspecified specs, so MeasuredWidth is the image's natural
            // width, which is then scaled by height over width. For example, a 64 by 32 drawable
            // measures 64 wide, gives a ratio of 0.5 and ends up 32 wide.
            _iconImageView.Measure(0, 0);
            _iconImageView.LayoutParameters.Width = (int)(_iconImageView.MeasuredWidth * aspectRatio);
            // LayoutParameters exist only after AddView, which gives the child RelativeLayout
            // params, so this cast has to follow AddView.
            var iconParams = (LayoutParams) _iconImageView.LayoutParameters;
            iconParams.AddRule(LayoutRules.AlignParentLeft);
            iconParams.AddRule(LayoutRules.CenterVertical);
            
            _titleTextView = new TextView(Context);
            _titleTextView.Text = Title;
            _titleTextView.SetTextColor(Color.Black);
            _titleTextView.SetTextSize(ComplexUnitType.Sp, 15);
            AddView(_titleTextView);

            var titleParams = (LayoutParams) _titleTextView.LayoutParameters;
            titleParams.AddRule(LayoutRules.RightOf, _iconImageView.Id);
            titleParams.AddRule(LayoutRules.CenterVertical);
            titleParams.AddRule(LayoutRules.AlignParentRight);
            titleParams.SetMargins(10.DpToPx(), 0, 0, 0);
        }
    }
}
