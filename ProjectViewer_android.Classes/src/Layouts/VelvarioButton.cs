/*
 * Button subclass whose constructors all replace the default sizing and look. They apply fixed
 * padding, a 15sp text size, a colour state list and a background drawable taken from resources.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Layouts
{
    public class VelvarioButton : Button
    {
        public VelvarioButton(Context context) : base(context)
        {
            Initialize();
        }

        public VelvarioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public VelvarioButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Both the TextView and the View minimum sizes are zeroed, since either pair alone can
            // hold the button larger than its text and padding.
            SetMinHeight(0);
            SetMinimumHeight(0);
            SetMinWidth(0);
            SetMinimumWidth(0);

            SetPadding(15.DpToPx(), 5.DpToPx(), 15.DpToPx(), 5.DpToPx());
            SetTextSize(ComplexUnitType.Sp, 15);
            SetTextColor(Compatibility.Context.GetColorStateList(Context, Resource.Color.VelvarioButtonText));
            SetBackgroundResource(Resource.Drawable.BackandPaperButton);
        }

        public void SetBackground(Color backgroundColor, Color borderColor, float borderRadius)
        {
        }
        
    }
}
