/*
 * Edits a task's resource names as text in a field that opens a multiple-choice list when clicked.
 * The constructor keeps the resources' names. Each opening rebuilds the selection from the current
 * text and hands the list's clicks to MultipleCheckedItemListener with this control. When the
 * dialog closes with IsCheckBoxesChanged set, m_SelectedItems is written back as the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Interfaces;
using Task = ValdeTra.Mpp.Task;

namespace ProjectViewer_android.Classes.Layouts.EditTextWithSpinner
{
    /// <summary>
    /// Resource names of a task: a click opens the project's resources with the named ones
    /// checked, and the checked names become the text, separated by the list separator.
    /// </summary>
    public class MultipleEditList : EditText, IEditControl
    {
        private readonly List<string> resourceNames = new List<string>();

        public List<string> m_SelectedItems = new List<string>();
        public List<int> Indexes = new List<int>();

        public MultipleEditList(Context context, Task task, ValdeTra.Support.Collections.ArrayList allResources) : base(context)
        {
            // Resources with a null or empty name are skipped, so positions in the list match
            // positions in resourceNames.
            foreach (ValdeTra.Mpp.Resource resource in allResources)
            {
                if (!string.IsNullOrEmpty(resource?.Name))
                    resourceNames.Add(resource.Name);
            }

            Click += (sender, e) => ShowList();
            // Losing the focus ends the editing.
            FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                    EditingEnded?.Invoke();
            };
        }

        public bool IsCheckBoxesChanged { get; set; }

        public string TextValue
        {
            get { return Text; }
        }

        public Action EditingEnded { get; set; }

        public EditText GetEditText()
        {
            return this;
        }

        private static string Separator => CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        private void ShowList()
        {
            // The selection is rebuilt on each opening and the change flag is reset, so closing
            // the list without a change leaves the text as it was.
            m_SelectedItems.Clear();
            Indexes.Clear();
            IsCheckBoxesChanged = false;

            var listView = new ListView(Context) { ChoiceMode = ChoiceMode.Multiple };
            listView.Adapter = new CheckboxAdapter(Context, resourceNames);

            // The names in the text (units in brackets left out) start checked.
            foreach (string entry in Text.Split(Separator))
            {
                // With ',' as the separator, "Ann [50%], Bob" gives Ann and Bob. A name that no
                // resource has is neither checked nor kept in m_SelectedItems, and a repeated name
                // is checked once.
                string name = entry.Split('[')[0].Trim();
                int index = resourceNames.IndexOf(name);
                if (index >= 0 && !Indexes.Contains(index))
                {
                    m_SelectedItems.Add(name);
                    Indexes.Add(index);
                    listView.SetItemChecked(index, true);
                }
            }
            listView.OnItemClickListener = new MultipleCheckedItemListener(this);

            AlertDialog dialog = new AlertDialog.Builder(Context).SetView(listView).Create();
            dialog.DismissEvent += (sender, e) =>
            {
                // Entries preloaded here carry no bracket part, so a rewrite drops units such as
                // [50%], and the names are joined with no space after the separator.
                if (IsCheckBoxesChanged)
                    Text = string.Join(Separator, m_SelectedItems);
            };
            dialog.Show();
        }
    }
}
