/*
 * Shows and edits the working time of the file's base calendars. A spinner lists the calendars;
 * picking one rebuilds the exception grid, and the grid's selection turns the Details and Delete
 * buttons on or off. Deleting an exception or accepting work-week changes alters the calendar at
 * once and sets ChangesWereMade. The calendars' hours caches are cleared, the project is
 * recalculated and the screen is refreshed only once the dialog is dismissed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid;

namespace ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime
{
    /// <summary>
    /// Change Working Time: the exceptions of a base calendar in an editable grid, with the
    /// calendar's work weeks, a new calendar, and the details or deletion of the selected
    /// exception. Edits go straight into the calendar.
    /// </summary>
    public class ChangeWorkingTimeDialog : DialogFragment
    {
        public Button buttonDelete;
        public Button buttonDetails;

        private readonly List<MPXCalendar> calendars = new List<MPXCalendar>();
        private Spinner calendarSpinner;
        private LinearLayout gridContainer;
        private ChangeWorkingTimeGrid grid;

        /// <summary>
        /// Math.Max turns the spinner's -1 (no selection) into index 0; this needs at least one
        /// base calendar in the list.
        /// </summary>
        private MPXCalendar SelectedCalendar => calendars[Math.Max(0, calendarSpinner.SelectedItemPosition)];

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = new LinearLayout(Activity) { Orientation = Orientation.Vertical };

            calendarSpinner = new Spinner(Activity);
            // ShowCalendar removes the previous grid first, so calls from here and from
            // FillCalendars leave one grid.
            calendarSpinner.ItemSelected += (sender, e) => ShowCalendar();
            root.AddView(calendarSpinner);

            gridContainer = new LinearLayout(Activity) { Orientation = Orientation.Vertical };
            root.AddView(gridContainer);

            var buttons = new LinearLayout(Activity) { Orientation = Orientation.Horizontal };
            buttonDetails = AddButton(buttons, AppActivity.Internationalize("kExceptionDetails"), (sender, e) => DetailsDoubleTap());
            buttonDelete = AddButton(buttons, AppActivity.Internationalize("kDelete"), (sender, e) => DeleteSelectedException());
            // "[Default]" fills the placeholder of the localized work-week label.
            AddButton(buttons, string.Format(AppActivity.Internationalize("kWorkWeekDetailsFor"), "[" + AppActivity.Internationalize("kDefault") + "]"), (sender, e) => ShowWorkWeek());
            AddButton(buttons, AppActivity.Internationalize("kFile_New"), (sender, e) =>
                CreateNewCalendarDialog.Show(SelectedCalendar.Name).SetOnOk(calendar => FillCalendars(calendar)));
            AddButton(buttons, AppActivity.Internationalize("kOK"), (sender, e) => Dismiss());
            root.AddView(buttons);

            // The project calendar is selected at the start; if it is not among the base
            // calendars, FillCalendars falls back to the first one.
            FillCalendars(AppActivity.MPPFile.GetProjectCalendar());

            return root;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // The calendars' edits take effect: the project is scheduled again.
            foreach (MPXCalendar calendar in calendars)
                calendar.ClearCalendarHoursCache();
            // The project is recalculated only after every cache has been cleared, so scheduling
            // uses the edited hours.
            AppActivity.MPPFile.CalculateProject();
            AppActivity.RefreshCurrentScreen(true);
        }

        /// <summary>
        /// The dialog has no date range of its own, so a new exception starts and finishes on the
        /// grid's default (today).
        /// </summary>
        public DateTime? GetStartDate()
        {
            return null;
        }

        public DateTime? GetFinishDate()
        {
            return null;
        }

        /// <summary>
        /// Opens the details of the selected exception; its OK shows the exception again.
        /// </summary>
        public void DetailsDoubleTap()
        {
            // With no exception selected, the button does nothing.
            MPXCalendarException exception = SelectedException();
            if (exception != null)
                new ExceptionDetailsDialog(exception) { OnOkCallback = ShowCalendar }.Show(FragmentManager, "ExceptionDetails Dialog");
        }

        /// <summary>
        /// The work week is edited on a copy of the calendar; OK takes its weekday hours back.
        /// </summary>
        private void ShowWorkWeek()
        {
            // The calendar is captured before the dialog opens, so OK writes into the calendar
            // that was selected then, even if the spinner has moved since.
            MPXCalendar calendar = SelectedCalendar;
            var dialog = new WorkWeekDetailsDialog(calendar);
            dialog.OnOk = () =>
            {
                // One entry per weekday; a null entry is copied as null, and the other entries are
                // pointed back at this calendar, not at the copy they came from.
                for (int i = 0; i < 7; i++)
                {
                    calendar.Hours[i] = dialog.CurrentCalendar.Hours[i];
                    if (calendar.Hours[i] != null)
                        calendar.Hours[i].ParentCalendar = calendar;
                }
                calendar.ClearCalendarHoursCache();
                AppActivity.ChangesWereMade = true;
            };
            dialog.Show(FragmentManager, "WorkWeekDetails Dialog");
        }

        private Button AddButton(LinearLayout parent, string text, EventHandler onClick)
        {
            var button = new Button(Activity) { Text = text };
            button.Click += onClick;
            parent.AddView(button);
            return button;
        }

        /// <summary>
        /// Both lists are rebuilt together, so spinner position i names calendars[i].
        /// </summary>
        private void FillCalendars(MPXCalendar selected)
        {
            calendars.Clear();
            var names = new List<string>();
            foreach (MPXCalendar calendar in AppActivity.MPPFile.BaseCalendars)
            {
                calendars.Add(calendar);
                names.Add(calendar.Name);
            }

            calendarSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.SpinnerItem, names.ToArray());
            // IndexOf gives -1 for a calendar that is not in the list, and Math.Max then selects
            // the first one.
            calendarSpinner.SetSelection(Math.Max(0, calendars.IndexOf(selected)));
            ShowCalendar();
        }

        private void ShowCalendar()
        {
            // The grid is null on the first call.
            grid?.Destroy();
            gridContainer.RemoveAllViews();
            grid = new ChangeWorkingTimeGrid(Activity, SelectedCalendar, this, AppActivity.CanEdit, new float[] { 2f, 1f, 1f });
            // Each new grid gets its own handler, because the old grid goes away together with its
            // handler.
            grid.SelectedCellChange += (sender) => UpdateButtons();
            gridContainer.AddView(grid);
            UpdateButtons();
        }

        private MPXCalendarException SelectedException()
        {
            // Out-of-range or negative selections mean no exception.
            if (grid == null || grid.SelectedIndex < 0 || grid.SelectedIndex >= grid.Items.Count)
                return null;
            // A row whose Tag is not an exception gives null, so Details and Delete stay disabled.
            return ((InfoItem)grid.Items[grid.SelectedIndex]).Tag as MPXCalendarException;
        }

        private void UpdateButtons()
        {
            bool hasException = SelectedException() != null;
            buttonDetails.Enabled = hasException;
            // Details only reads, so it needs no edit rights; Delete does.
            buttonDelete.Enabled = hasException && AppActivity.CanEdit;
        }

        private void DeleteSelectedException()
        {
            MPXCalendarException exception = SelectedException();
            if (exception == null)
                return;

            // The cache is cleared so the hours are computed again, and ShowCalendar rebuilds the
            // grid without the row and updates the buttons.
            SelectedCalendar.Exceptions.Remove(exception);
            SelectedCalendar.ClearCalendarHoursCache();
            AppActivity.ChangesWereMade = true;
            ShowCalendar();
        }
    }
}
