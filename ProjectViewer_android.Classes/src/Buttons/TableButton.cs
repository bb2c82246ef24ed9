/*
 * A LockableButton that also stores a table name and a boolean Type flag for callers to read back.
 * It adds no behaviour and forwards every constructor argument to the base class.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;

namespace ProjectViewer_android.Classes.Buttons
{
    public class TableButton : LockableButton
    {
        // Name according to MPP File
        public string TableName
        {
            get; set;
        }
        // Whether it is a table or a view
        public bool Type
        {
            get; set;
        }

        /// <summary>
        /// No constructor sets TableName or Type, so they stay null and false until assigned.
        /// </summary>
        public TableButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TableButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// The defaults match FilterButton's, with a Free license and the same root layout id, so
        /// both button kinds share one layout unless a caller passes another.
        /// </summary>
        public TableButton(Context context, string text, Drawable iconDrawable,
            LicenseManager.LicenseModes requiredLicense = LicenseManager.LicenseModes.Free,
            int rootLayoutResource = 2131165258) :
            base(context, text, iconDrawable, requiredLicense, rootLayoutResource)
        {
        }
    }
}
