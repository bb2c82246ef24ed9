using System.Collections.Generic;
using Android.App;
using Android.Widget;
using ProjectViewer_android.Classes.Adapters;
using ProjectViewer_android.Classes.Views;

namespace ProjectViewer_android.Classes.Printing.PageSetupDialog
{
    /// <summary>
    /// The views printed on a page: rows of slots (columns per row), numbered from 1, each holding
    /// the index of a project view or -1 when empty. The user picks the views in a list, and the
    /// slots are filled in the order the views are checked.
    /// </summary>
    internal class ViewSettinsHelper
    {
        private const int Rows = 2;

        private readonly int[] slots;

        public ViewSettinsHelper(IPclView pclView, int columns)
        {
            slots = new int[Rows * columns];
            ClearSelection();
        }

        public int GetViewIndex(int slot)
        {
            return slots[slot - 1];
        }

        public void ClearSelection()
        {
            for (int i = 0; i < slots.Length; i++)
                slots[i] = -1;
        }

        public void StartSelectingActivity()
        {
            var names = new List<string>(AppActivity.MPPFile.Views.Keys);
            var listView = new ListView(AppActivity.GetActivity()) { ChoiceMode = ChoiceMode.Multiple };
            listView.Adapter = new CheckboxAdapter(AppActivity.GetActivity(), names);

            var chosen = new List<int>();
            listView.ItemClick += (sender, e) =>
            {
                if (chosen.Contains(e.Position))
                    chosen.Remove(e.Position);
                else if (chosen.Count < slots.Length)
                    chosen.Add(e.Position);
            };

            new AlertDialog.Builder(AppActivity.GetActivity())
                .SetView(listView)
                .SetPositiveButton(AppActivity.Internationalize("kOK"), (sender, e) =>
                {
                    ClearSelection();
                    for (int i = 0; i < chosen.Count; i++)
                        slots[i] = chosen[i];
                })
                .SetNegativeButton(AppActivity.Internationalize("kCancel"), (sender, e) => { })
                .Show();
        }
    }
}
