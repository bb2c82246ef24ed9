/*
 * Keeps list rows and edit controls in step: two click listeners copy the state of a clicked
 * CheckedTextView row into a multiple-selection or single-selection control, and an adapter builds
 * those checkable rows from strings. The multiple listener adds or removes the row's text and
 * position in the control's collections and raises its change flag. The single listener stores the
 * text and position. The adapter inflates the checkable cell and sets only its text, never its
 * checked state.
 */
using System;
using System.Collections.Generic;
using Java.Lang;
using Android.Views;
using Android.Widget;
using Android.Content;
using ProjectViewer_android.Classes.Layouts.EditTextWithSpinner;

namespace ProjectViewer_android.Classes.Adapters
{
    public class MultipleCheckedItemListener : Java.Lang.Object, AdapterView.IOnItemClickListener
    {
        private MultipleEditList control;
        public MultipleCheckedItemListener(MultipleEditList control)
            : base()
        {
            this.control = control;
        }

        #region IOnItemClickListener Members

        /// <summary>
        /// Clicked views are cast to CheckedTextView, so the list must use such rows. A checked row
        /// adds its text and position to the control, and an unchecked one removes them.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            if (((CheckedTextView)view).Checked == true)
            {
                control.m_SelectedItems.Add(((CheckedTextView)view).Text);
                control.Indexes.Add(position);
            }
            else
            {
                control.m_SelectedItems.Remove(((CheckedTextView)view).Text);
                control.Indexes.Remove(position);
            }
            // Set on every click, whether the row became checked or unchecked.
            control.IsCheckBoxesChanged = true;
        }

        #endregion
    }

    public class SingleCheckedItemListener : Java.Lang.Object, AdapterView.IOnItemClickListener
    {
        private SingleEditList control;
        public SingleCheckedItemListener(SingleEditList control)
            : base()
        {
            this.control = control;
        }

        #region IOnItemClickListener Members

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // The text is stored on every click, but Index is written only when the position
            // changes.
            control.CurrentItem = ((CheckedTextView)view).Text;
            if (control.Index != position)
            {
                control.Index = position;
            }
        }

        #endregion
    }

    /// <summary>
    /// This custom adapter for listbox items which has check boxes included. 
    /// </summary>
    public class CheckboxAdapter : BaseAdapter
    {
        private LayoutInflater inflater;
        private List<string> items;
        public CheckboxAdapter(Context context, List<string> items)
        {
            // The caller's list is kept by reference, so later changes to it show up in Count and
            // the rows.
            this.inflater = LayoutInflater.From(context);
            this.items = items;
        }
        public CheckboxAdapter(Context context, string[] items)
        {
            this.inflater = LayoutInflater.From(context);
            // The array is copied into a new list, so later changes to the array are not seen.
            this.items = new List<string>(items);
        }

        #region BaseAdapter Methods

        public override int Count
        {
            get { return items.Count; }
        }


        public override Java.Lang.Object GetItem(int position)
        {
            // Returns a freshly inflated row view for the position rather than the string, built
            // with no parent.
            return this.GetView(position, null, null);
        }

        public override long GetItemId(int position)
        {
            // Ids equal positions, so they are unique and stable while the list is unchanged.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Inflating with attachToRoot false lets the parent supply layout parameters
                // without adding the view twice.
                convertView = inflater.Inflate(Resource.Layout.layouts_common_listcell_checkable, parent, false);
            }
            CheckedTextView textView = convertView.FindViewById<CheckedTextView>(Resource.Id.layouts_common_listcell_checkable_checkbox);
            textView.Text = items[position];
            return convertView;
        }

        #endregion
    }
}
