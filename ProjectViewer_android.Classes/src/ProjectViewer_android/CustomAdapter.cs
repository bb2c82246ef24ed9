/*
 * Spinner adapter that shows its own string list through the custom_spinner_item layout, with
 * optional minimum and maximum widths in pixels and separate text gravities for the closed view
 * and the dropdown rows. GetView keeps the last view it returned, so a later ViewGravity change
 * can update that view in place. IsDefaultText turns the first entry into a placeholder that is
 * hidden from the dropdown.
 */
namespace ProjectViewer_android
{
    using System.Collections.Generic;
    using Android.Content;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.App;
    using ProjectViewer_android.Classes.AndroidHelper;

    public class CustomAdapter : ArrayAdapter<string>
    {
        /// <summary>
        /// When true, position 0 is treated as placeholder text: GetDropDownView returns an empty
        /// View for it and builds every other row through the base adapter.
        /// </summary>
        public bool IsDefaultText { get; set; } = false;

        /// <summary>
        /// These flags keep the default zero widths from being applied to rows; once a setter has
        /// run, its flag stays set for the adapter's lifetime.
        /// </summary>
        private bool isSetMinWidth = false;
        private bool isSetMaxWidth = false;
        private int minimumWidth;
        private int maximumWidth;
        private GravityFlags viewGravity = GravityFlags.Right;
        private GravityFlags dropdownGravity = GravityFlags.Center;

        /// <summary>
        /// Last view returned by GetView, and null until the first call; the ViewGravity setter
        /// changes its text view directly.
        /// </summary>
        private View rootView;
        private LayoutInflater inflater;

        /// <summary>
        /// GetView and GetDropDownView index this list, not the base adapter's data, so the list
        /// must hold an entry for every position the spinner asks for.
        /// </summary>
        private readonly List<string> items = new List<string>();

        public GravityFlags ViewGravity
        {
            get { return this.viewGravity; }
            set
            {
                this.viewGravity = value;
                if (rootView != null)
                {
                    this.rootView.FindViewById<TextView>(Resource.Id.custom_spinner_text).Gravity = value;
                }
            }
        }

        public GravityFlags DropdownGravity
        {
            get { return this.dropdownGravity; }
            set { this.dropdownGravity = value; }
        }

        public int MINWidth
        {
            get
            {
                return this.minimumWidth;
            }

            set
            {
                this.isSetMinWidth = true;
                // The value is stored after Convertor.DpToPx, so the getter returns the converted
                // value rather than the one that was assigned.
                this.minimumWidth = Convertor.DpToPx(value);
            }
        }

        public int MAXWidth
        {
            get
            {
                return this.maximumWidth;
            }

            set
            {
                this.isSetMaxWidth = true;
                this.maximumWidth = Convertor.DpToPx(value);
            }
        }

        public List<string> Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Starts with an empty Items list, so callers fill Items before the spinner requests any
        /// position.
        /// </summary>
        public CustomAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId)
        {
            this.inflater = LayoutInflater.From(this.Context);
        }

        public CustomAdapter(Context context, int textViewResourceId, string[] items) :
            base(context, textViewResourceId, items)
        {
            this.inflater = LayoutInflater.From(this.Context);
            this.items.AddRange(items);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = this.inflater.Inflate(Resource.Layout.custom_spinner_item, parent, false);
            }

            rootView = convertView!;
            TextView item = rootView.FindViewById<TextView>(Resource.Id.custom_spinner_text);

            item.Text = this.items[position];
            if (isSetMinWidth)
            {
                item.SetMinimumWidth(minimumWidth);
            }

            if (isSetMaxWidth)
            {
                item.SetMaxWidth(maximumWidth);
            }

            item.Gravity = this.ViewGravity;

            // Gives the closed view the same enabled state as its parent.
            convertView.Enabled = parent.Enabled;

            return convertView;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            if ((position == 0) && this.IsDefaultText)
            {
                return new View(this.Context);
            }

            if (convertView == null)
            {
                convertView = this.inflater.Inflate(Resource.Layout.custom_spinner_item, parent, false);
            }

            if (this.IsDefaultText)
            {
                // The base adapter's row replaces the inflated one, and the custom_spinner_text
                // lookup below then runs on that row.
                convertView = base.GetDropDownView(position, null, parent);
            }
            TextView item = convertView.FindViewById<TextView>(Resource.Id.custom_spinner_text);
            item.Text = this.items[position];
            item.Gravity = this.DropdownGravity;

            return convertView;
        }
    }
}
