/*
 * A LockableButton that also holds a filter name and a ClassType value, adding no behaviour of its
 * own. Each of its three constructors passes its arguments unchanged to the base class, so locking
 * and display stay entirely in LockableButton.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;

namespace ProjectViewer_android.Classes.Buttons
{
    public class FilterButton : LockableButton
    {
        // Name according to MPP File
        public string FilterName
        {
            get; set;
        }
        // Whether it is a table or a view
        public ClassType Type
        {
            get; set;
        }

        /// <summary>
        /// The attribute-set constructors leave FilterName and Type at their defaults until a
        /// caller assigns them.
        /// </summary>
        public FilterButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FilterButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// This is the variant built in code. requiredLicense defaults to Free and
        /// rootLayoutResource to a fixed layout id, and both go to the base class with the text and
        /// icon.
        /// </summary>
        public FilterButton(
            Context context, string text, Drawable iconDrawable,
            LicenseManager.LicenseModes requiredLicense = LicenseManager.LicenseModes.Free,
            int rootLayoutResource = 2131165258
            ) : base(context, text, iconDrawable, requiredLicense, rootLayoutResource)
        {
        }
    }
}
