/*
 * Single-choice field: the strings and the pre-checked Index come from InitilizeList. A click
 * shows them in a dialog whose clicks go to SingleCheckedItemListener. Setting CurrentItem writes
 * the choice as the text and closes that dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Interfaces;

namespace ProjectViewer_android.Classes.Layouts.EditTextWithSpinner
{
    /// <summary>
    /// Text field with a list of choices: a click opens the list, and the chosen item becomes the
    /// text. When editable, another value can also be typed.
    /// </summary>
    public class SingleEditList : EditText, IEditControl
    {
        private List<string> items = new List<string>();
        private AlertDialog listDialog;

        /// <summary>
        /// With no items and index -1, the field starts empty and stays editable.
        /// </summary>
        public SingleEditList(Context context) : this(context, -1, new List<string>())
        {
        }

        public SingleEditList(Context context, int index, List<string> items) : this(context, index, items, true)
        {
        }

        public SingleEditList(Context context, int index, List<string> items, bool editable) : base(context)
        {
            // When not editable, the field can't take the focus, so its text can only come from
            // the list.
            Focusable = editable;
            FocusableInTouchMode = editable;
            Click += (sender, e) => ShowList();
            // Losing the focus ends the editing.
            FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                    EditingEnded?.Invoke();
            };
            InitilizeList(index, items);
        }

        public int Index { get; set; } = -1;

        public string TextValue
        {
            get { return Text; }
        }

        public Action EditingEnded { get; set; }

        public EditText GetEditText()
        {
            return this;
        }

        /// <summary>
        /// The chosen item; choosing closes the list.
        /// </summary>
        public string CurrentItem
        {
            get { return Text; }
            set
            {
                Text = value;
                // The dialog is kept in listDialog for this. Before the list is first shown there
                // is none, and only the text changes.
                listDialog?.Dismiss();
            }
        }

        public void InitilizeList(int index, List<string> items)
        {
            this.items = items;
            Index = index;
            // An index outside the items leaves the text empty, for example the default -1, or 2
            // with two items.
            Text = index >= 0 && index < items.Count ? items[index] : "";
        }

        private void ShowList()
        {
            var listView = new ListView(Context) { ChoiceMode = ChoiceMode.Single };
            listView.Adapter = new CheckboxAdapter(Context, items);
            // Only Index decides the pre-checked row; the text, whether typed or set through
            // CurrentItem, does not.
            if (Index >= 0 && Index < items.Count)
                listView.SetItemChecked(Index, true);
            listView.OnItemClickListener = new SingleCheckedItemListener(this);

            listDialog = new AlertDialog.Builder(Context).SetView(listView).Create();
            listDialog.Show();
        }
    }
}
