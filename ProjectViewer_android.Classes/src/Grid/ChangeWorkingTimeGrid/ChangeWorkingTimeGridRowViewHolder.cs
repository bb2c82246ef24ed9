/*
 * Binds one row of the change-working-time grid, whose three cells show a calendar exception's
 * name, start date and finish date, and lets taps move each cell from highlighted to an in-place
 * editor. OnTouch sends every touch-down to TriggerEditable once per column. A touch outside an
 * open editor closes it and runs that column's update callback. That callback goes through
 * BeforeCellChange for date validation and then AfterCellChange, which writes grid.Items, the
 * exception held in the row's InfoItem Tag and the text views, then raises the grid's exception
 * event. A touch inside a cell raises RowSelected, which stores this row's position as the grid
 * selection, and the date editors take their first value from the item SetData stored.
 */
using System;

using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.App;

using AndroidX.RecyclerView.Widget;

using global::ValdeTra.Mpp;

using ProjectViewer_android.Classes.Pickers;
using ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
    public class ChangeWorkingTimeGridRowViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Shows the soft keyboard when the name editor opens and hides it whenever any editor
        /// closes.
        /// </summary>
        protected InputMethodManager inputMethodManager;

        public LinearLayout mRow;
        /// <summary>
        /// One weighted cell per entry of widths; indexes 0, 1 and 2 hold the name, start and
        /// finish views.
        /// </summary>
        public LinearLayout[] mCells;

        public readonly TextView NameTextView;
        /// <summary>
        /// Created on the first editing tap in the name cell, so it is null until then; OnTouch
        /// passes the current value, and TriggerEditable switches its local reference to the new
        /// instance.
        /// </summary>
        public EditText NameEditText;

        public readonly TextView StartTextView;
        /// <summary>
        /// Like NameEditText, null until the first editing tap in the start cell.
        /// </summary>
        public EditableDateTimePicker StartDateTimePicker;

        public readonly TextView FinishTextView;
        public EditableDateTimePicker FinishDateTimePicker;
        /// <summary>
        /// Click state per column, indexed 0 name, 1 start, 2 finish: NotSelected, then Selected
        /// after a first tap, then ShowControl once the editor is shown.
        /// </summary>
        private ClickPhase[] phases = new ClickPhase[3];

        private bool isEditable;
        /// <summary>
        /// Row last bound by SetData; the start and finish editors read their initial dates from
        /// it.
        /// </summary>
        private GridItem item;

        readonly ChangeWorkingTimeGrid grid;

        /// <summary>
        /// Invoked with null sender and args on each tap inside a visible cell; the constructor
        /// subscribes CellClicked to it.
        /// </summary>
        public EventHandler RowSelected;

        /// <summary>
        /// Requires at least three widths, because cells 0 to 2 are indexed directly below and in
        /// SetData.
        /// </summary>
        public ChangeWorkingTimeGridRowViewHolder(View v, float[] widths, bool isEditable, ChangeWorkingTimeGrid grid)
            : base(v)
        {
            inputMethodManager = (InputMethodManager)v.Context.GetSystemService(Context.InputMethodService);
            this.isEditable = isEditable;
            this.grid = grid;
            RowSelected += CellClicked;

            mRow = v.FindViewById<LinearLayout>(Resource.Id.rowGridItem_LinearLayout);
            mRow.SetBackgroundColor(Compatibility.Context.GetColor(v.Context, Resource.Color.backgroundColor));

            mCells = new LinearLayout[widths.Length];
            for (int i = 0; i < widths.Length; ++i)
            {
                mCells[i] = new LinearLayout(v.Context);
                // Width 0 with weight widths[i] shares the row by ratio, e.g. weights 2, 1, 1 give
                // the name cell half of the width left after margins.
                mCells[i].LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, widths[i]);
                // Every cell gets a 2 dp left margin and only the last one also gets a right
                // margin, so each gap is 2 dp and none is doubled.
                if (i == widths.Length - 1)
                    ((LinearLayout.LayoutParams)mCells[i].LayoutParameters).SetMargins(Convertor.DpToPx(2), 0, Convertor.DpToPx(2), 0);
                else
                    ((LinearLayout.LayoutParams)mCells[i].LayoutParameters).SetMargins(Convertor.DpToPx(2), 0, 0, 0);

                // The 2 dp margins let the row's background color show between the white cells.
                mCells[i].SetBackgroundColor(Color.White);
                mRow.AddView(mCells[i]);
            }

            // Name
            NameTextView = new TextView(v.Context);
            NameTextView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            NameTextView.Gravity = GravityFlags.CenterVertical;
            NameTextView.SetTextColor(Color.Black);
            NameTextView.SetSingleLine(true);
            NameTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            mCells[0].AddView(NameTextView);

            // Start
            StartTextView = new TextView(v.Context);
            StartTextView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            StartTextView.Gravity = GravityFlags.CenterVertical;
            StartTextView.SetTextColor(Color.Black);
            StartTextView.SetSingleLine(true);
            StartTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            mCells[1].AddView(StartTextView);

            // Finish
            FinishTextView = new TextView(v.Context);
            FinishTextView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            FinishTextView.Gravity = GravityFlags.CenterVertical;
            FinishTextView.SetTextColor(Color.Black);
            FinishTextView.SetSingleLine(true);
            FinishTextView.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
            mCells[2].AddView(FinishTextView);
        }
        /// <summary>
        /// Gates editor creation and the Selected-to-ShowControl step in TriggerEditable; rows that
        /// are not editable can only be highlighted.
        /// </summary>
        protected bool CanEdit()
        {
            return this.isEditable;
        }

        /// <summary>
        /// The row's adapter position becomes the grid's selection before the grid's select-cell
        /// event is raised.
        /// </summary>
        private void CellClicked(object sender, EventArgs ev)
        {
            grid.SelectedIndex = base.AdapterPosition;
            grid.CallSelectCellEvent();
        }

        /// <summary>
        /// Only touch-down is handled, using raw screen coordinates because TriggerEditable
        /// compares them with on-screen view bounds. All three columns are checked on each touch,
        /// so a tap in one cell also closes and commits an editor open in another cell of this row.
        /// </summary>
        public void OnTouch(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                int x = (int)e.RawX;
                int y = (int)e.RawY;

                TriggerEditable(NameTextView, NameEditText, x, y,
                    () =>
                    {
                        // The name editor starts from the text already shown.
                        NameEditText.Text = NameTextView.Text;
                    },
                    (index) =>
                    {
                        bool cancel = GridPanelChangeWorkingTime_BeforeCellChange(ColumnChangeWorkingTime.Name, NameEditText);
                        GridPanelChangeWorkingTime_AfterCellChange(ColumnChangeWorkingTime.Name, NameEditText, cancel, index);
                    });

                TriggerEditable(StartTextView, StartDateTimePicker, x, y,
                    () =>
                    {
                        // A stored date that is empty or does not parse yields MinValue, so the
                        // picker opens on today; e.g. an empty start cell opens on today's date.
                        DateTime dateTime = ParseEnteredDate(item[(int)ColumnChangeWorkingTime.StartDate], StartDateTimePicker);
                        if (dateTime.Equals(DateTime.MinValue))
                            StartDateTimePicker.DateTime = DateTime.Today;
                        else
                            StartDateTimePicker.DateTime = dateTime;
                    },
                    (index) =>
                    {
                        bool cancel = GridPanelChangeWorkingTime_BeforeCellChange(ColumnChangeWorkingTime.StartDate, StartDateTimePicker);
                        GridPanelChangeWorkingTime_AfterCellChange(ColumnChangeWorkingTime.StartDate, StartDateTimePicker, cancel, index);
                    }
                );

                TriggerEditable(FinishTextView, FinishDateTimePicker, x, y,
                    () =>
                    {
                        DateTime dateTime = ParseEnteredDate(item[(int)ColumnChangeWorkingTime.FinishDate], FinishDateTimePicker);
                        if (dateTime.Equals(DateTime.MinValue))
                            FinishDateTimePicker.DateTime = DateTime.Today;
                        else
                            FinishDateTimePicker.DateTime = dateTime;
                    },
                    (index) =>
                    {
                        bool cancel = GridPanelChangeWorkingTime_BeforeCellChange(ColumnChangeWorkingTime.FinishDate, FinishDateTimePicker);
                        GridPanelChangeWorkingTime_AfterCellChange(ColumnChangeWorkingTime.FinishDate, FinishDateTimePicker, cancel, index);
                    }
                );
            }
        }

        /// <summary>
        /// Returns true to cancel the edit. Non-date columns never cancel. A date editor cancels,
        /// with a localized toast, only when its text is non-empty and does not parse with the
        /// current short date pattern; empty text passes through and AfterCellChange then ignores
        /// it.
        /// </summary>
        private bool GridPanelChangeWorkingTime_BeforeCellChange(ColumnChangeWorkingTime column, View view)
        {
            if (column != ColumnChangeWorkingTime.StartDate && column != ColumnChangeWorkingTime.FinishDate)
                return false;

            EditableDateTimePicker datePicker = view as EditableDateTimePicker;
            if (ParseEnteredDate(datePicker.Text, datePicker) == DateTime.MinValue && datePicker.Text != "")
            {
                Toast.MakeText(AppActivity.GlobalContext, AppActivity.Internationalize("kRecurring_Invalid_Yearly_Day"), ToastLength.Short).Show();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Commits a closed editor to the row at index: grid.Items holds the display strings and
        /// the row's InfoItem Tag holds the MPXCalendarException they describe. A row with no Tag
        /// gets a new exception from the grid's calendar on its first committed edit. Text views
        /// are reset and CallExceptionEvent raised only when something changed.
        /// </summary>
        private void GridPanelChangeWorkingTime_AfterCellChange(ColumnChangeWorkingTime column, View view, bool cancel, int index)
        {
            if (!cancel)
            {
                MPXCalendarException mpxException;
                bool refresh = false;
                switch (column)
                {
                    case ColumnChangeWorkingTime.Name:
                        {
                            EditText editText = view as EditText;
                            // With no exception yet, the two cells after the name column are
                            // filled from the dialog's start and finish fields, falling back to
                            // the current date and time when a field has no value.
                            if (((InfoItem)grid.Items[index]).Tag == null)
                            {
                                DateTime? startDate = grid._mParentDialog.GetStartDate();
                                DateTime start = startDate.HasValue ? startDate.Value : DateTime.Now;
                                grid.Items[index][(int)column + 1] = start.ToShortDateString();

                                DateTime? finishDate = grid._mParentDialog.GetFinishDate();
                                DateTime finish = finishDate.HasValue ? finishDate.Value : DateTime.Now;
                                grid.Items[index][(int)column + 2] = finish.ToShortDateString();

                                // The new exception takes the row's dates and name and is stored
                                // as Tag, so later edits update it instead of creating another.
                                mpxException = grid._mCalendar.addCalendarException(-1);
                                mpxException.FromDate = start;
                                mpxException.ToDate = finish;
                                mpxException.Name = editText.Text;
                                ((InfoItem)grid.Items[index]).Tag = mpxException;
                                refresh = true;
                            }
                            else
                            {
                                mpxException = (MPXCalendarException)((InfoItem)grid.Items[index]).Tag;
                                // Retyping the same name changes nothing and raises no event.
                                if (editText.Text != mpxException.Name)
                                {
                                    mpxException.Name = editText.Text;
                                    refresh = true;
                                }
                            }
                            if (refresh)
                            {
                                grid.Items[index][(int)column] = mpxException.Name;

                                // All three views are reset from the row so a new row's filled-in
                                // dates appear alongside the name.
                                NameTextView.Text = mpxException.Name;
                                StartTextView.Text = grid.Items[index][2];
                                FinishTextView.Text = grid.Items[index][3];

                                grid.CallExceptionEvent();
                            }
                        }
                        break;
                    case ColumnChangeWorkingTime.StartDate:
                        {
                            EditableDateTimePicker datePicker = view as EditableDateTimePicker;

                            // An empty date is ignored and no exception is created or changed. Any
                            // other text reaching here parses, because BeforeCellChange cancelled
                            // unparsable input.
                            if (datePicker.Text == "")
                                return;

                            DateTime time = ParseEnteredDate(datePicker.Text, datePicker);

                            if (((InfoItem)grid.Items[index]).Tag == null)
                            {
                                // First edit on a new row: start and finish cells both get the
                                // entered date, and the new exception spans that single day.
                                grid.Items[index][(int)column + 1] = grid.Items[index][(int)column] = time.ToShortDateString();
                                mpxException = grid._mCalendar.addCalendarException(-1);
                                mpxException.ToDate = mpxException.FromDate = time;
                                ((InfoItem)grid.Items[index]).Tag = mpxException;
                                refresh = true;
                            }
                            else
                            {
                                mpxException = (MPXCalendarException)((InfoItem)grid.Items[index]).Tag;
                                // Compared as short date strings, the same pattern used for
                                // parsing, so re-entering the current start date is a no-op.
                                if (datePicker.Text != mpxException.FromDate.ToShortDateString())
                                {
                                    grid.Items[index][(int)column] = time.ToShortDateString();
                                    mpxException.FromDate = time;

                                    // Keeps From no later than To: e.g. From moved to the 10th
                                    // while To is the 5th makes To the 10th as well.
                                    if (DateTime.Compare(mpxException.FromDate, mpxException.ToDate) > 0)
                                    {
                                        mpxException.ToDate = mpxException.FromDate;
                                        grid.Items[index][(int)column + 1] = time.ToShortDateString();
                                    }
                                    refresh = true;
                                }
                            }
                            if (refresh)
                            {
                                NameTextView.Text = grid.Items[index][1];
                                StartTextView.Text = time.ToShortDateString();
                                FinishTextView.Text = grid.Items[index][3];

                                grid.CallExceptionEvent();
                            }
                        }
                        break;
                    case ColumnChangeWorkingTime.FinishDate:
                        {
                            EditableDateTimePicker datePicker = view as EditableDateTimePicker;

                            if (datePicker.Text == "")
                                return;

                            DateTime time = ParseEnteredDate(datePicker.Text, datePicker);

                            if (((InfoItem)grid.Items[index]).Tag == null)
                            {
                                // The chained assignment writes the same date to the finish cell
                                // and to the start cell just before it.
                                grid.Items[index][(int)column - 1] = grid.Items[index][(int)column] = time.ToShortDateString();
                                mpxException = grid._mCalendar.addCalendarException(-1);
                                mpxException.ToDate = mpxException.FromDate = time;
                                ((InfoItem)grid.Items[index]).Tag = mpxException;
                                refresh = true;
                            }
                            else
                            {
                                mpxException = (MPXCalendarException)((InfoItem)grid.Items[index]).Tag;
                                // Re-entering the current finish date, compared as a short date
                                // string, is a no-op.
                                if (datePicker.Text != mpxException.ToDate.ToShortDateString())
                                {
                                    grid.Items[index][(int)column] = time.ToShortDateString();
                                    mpxException.ToDate = time;

                                    // Mirror of the start case: a finish earlier than the start
                                    // pulls the start back, e.g. To set to the 3rd while From is
                                    // the 5th makes both the 3rd.
                                    if (DateTime.Compare(mpxException.FromDate, mpxException.ToDate) > 0)
                                    {
                                        mpxException.FromDate = mpxException.ToDate;
                                        grid.Items[index][(int)column - 1] = time.ToShortDateString();
                                    }
                                    refresh = true;
                                }
                            }
                            if (refresh)
                            {
                                NameTextView.Text = grid.Items[index][1];
                                StartTextView.Text = grid.Items[index][2];
                                FinishTextView.Text = time.ToShortDateString();

                                grid.CallExceptionEvent();
                            }
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Fills r with v's on-screen bounds in pixels. If that throws, r becomes an empty rect,
        /// which has zero size and contains no point, so callers treat the view as neither open nor
        /// hit.
        /// </summary>
        public static void GetScreenCoordsOf(View v, Rect r)
        {
            try
            {
                int[] screenCoords = new int[2];
                v.GetLocationOnScreen(screenCoords);
                r.Left = screenCoords[0];
                r.Top = screenCoords[1];
                r.Right = r.Left + v.Width;
                r.Bottom = r.Top + v.Height;
            }
            catch (Exception)
            {
                r.Left = 0;
                r.Top = 0;
                r.Right = 0;
                r.Bottom = 0;
            }
        }

        /// <summary>
        /// Runs one column's share of a touch. An open editor touched outside is closed, and
        /// updateData gets the adapter position to commit it. A highlighted placeholder touched
        /// outside loses its highlight. A touch on the visible placeholder selects the row and
        /// advances the phase: NotSelected highlights the cell; Selected, on editable rows, creates
        /// the editor if needed and shows it after populateEditField. Any exception ends the call
        /// silently.
        /// </summary>
        public void TriggerEditable(View placeholderView, View editableView, int clickX, int clickY,
            Action populateEditField = null, Action<int> updateData = null, Predicate<ChangeWorkingTimeGridRowViewHolder> additionalConditions = null)
        {
            Rect rect = new Rect();
            try
            {
                if (editableView != null)
                {
                    GetScreenCoordsOf(editableView, rect);
                    // Zero size means the editor has no layout yet or its bounds could not be
                    // read, so it is not treated as open.
                    if (rect.Width() > 0 && rect.Height() > 0 &&
                        editableView.Visibility == ViewStates.Visible &&
                        !rect.Contains(clickX, clickY))
                    {
                        if (editableView == NameEditText)
                            phases[0] = ClickPhase.NotSelected;
                        else if (editableView == StartDateTimePicker)
                            phases[1] = ClickPhase.NotSelected;
                        else if (editableView == FinishDateTimePicker)
                            phases[2] = ClickPhase.NotSelected;

                        // Clears the selection and disables Delete and Details when the selected
                        // index is negative or above Count - 1 - emptyLines; e.g. 10 items with 3
                        // emptyLines allow indexes 0 to 6, and index 7 gives 10 - 1 - 3 - 7 = -1.
                        if (grid.Items.Count - 1 - grid.emptyLines - grid.SelectedIndex < 0 || grid.SelectedIndex < 0)
                            DisableButtons();

                        ((View)editableView.Parent).SetBackgroundColor(Color.White);

                        // Focus is cleared and the keyboard hidden before the editor is hidden and
                        // its placeholder shown again.
                        editableView.ClearFocus();
                        inputMethodManager.HideSoftInputFromWindow(this.ItemView.WindowToken, 0);
                        editableView.Visibility = ViewStates.Gone;
                        placeholderView.Visibility = ViewStates.Visible;

                        // The commit runs after the swap back, so AfterCellChange can overwrite
                        // the placeholder's text with the stored value.
                        updateData?.Invoke(this.AdapterPosition);
                    }
                }

                // rect is reused for the placeholder's bounds, and every test below checks the
                // touch against it.
                GetScreenCoordsOf(placeholderView, rect);
                if (placeholderView == NameTextView && phases[0] == ClickPhase.Selected && !rect.Contains(clickX, clickY))
                {
                    if (grid.Items.Count - 1 - grid.emptyLines - grid.SelectedIndex < 0 || grid.SelectedIndex < 0)
                        DisableButtons();

                    phases[0] = ClickPhase.NotSelected;
                    ((View)placeholderView.Parent).SetBackgroundColor(Color.White);
                }
                else if (placeholderView == StartTextView && phases[1] == ClickPhase.Selected && !rect.Contains(clickX, clickY))
                {
                    if (grid.Items.Count - 1 - grid.emptyLines - grid.SelectedIndex < 0 || grid.SelectedIndex < 0)
                        DisableButtons();

                    phases[1] = ClickPhase.NotSelected;
                    ((View)placeholderView.Parent).SetBackgroundColor(Color.White);
                }
                else if (placeholderView == FinishTextView && phases[2] == ClickPhase.Selected && !rect.Contains(clickX, clickY))
                {
                    if (grid.Items.Count - 1 - grid.emptyLines - grid.SelectedIndex < 0 || grid.SelectedIndex < 0)
                        DisableButtons();

                    phases[2] = ClickPhase.NotSelected;
                    ((View)placeholderView.Parent).SetBackgroundColor(Color.White);
                }

                // The placeholder is Gone while its editor is open, so a touch on an open editor
                // skips this block.
                if (placeholderView.Visibility == ViewStates.Visible && rect.Contains(clickX, clickY))
                {
                    // Sets grid.SelectedIndex to this row through CellClicked before any phase
                    // change.
                    RowSelected?.Invoke(null, null);

                    if (CanEdit())
                    {
                        if (placeholderView == NameTextView)
                        {
                            // A single child means only the placeholder exists; the local
                            // editableView is pointed at the new editor so the phase step below
                            // shows it rather than the null passed in.
                            if (mCells[0].ChildCount == 1)
                            {
                                NameEditText = new EditText(AppActivity.GlobalContext);
                                NameEditText.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                                NameEditText.Gravity = GravityFlags.CenterVertical;
                                NameEditText.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(AppActivity.GlobalContext, Resource.Color.PrimaryText));
                                NameEditText.SetSingleLine(true);
                                NameEditText.SetPadding(Convertor.DpToPx(2), 0, 0, 0);
                                NameEditText.Visibility = ViewStates.Gone;
                                NameEditText.TextSize = 15;
                                NameEditText.Background = null;
                                editableView = NameEditText;
                                mCells[0].AddView(NameEditText);
                            }
                        }
                        else if (placeholderView == StartTextView)
                        {
                            if (mCells[1].ChildCount == 1)
                            {
                                StartDateTimePicker = new EditableDateTimePicker(AppActivity.GlobalContext);
                                StartDateTimePicker.Format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                                StartDateTimePicker.GetEditText().SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(AppActivity.GlobalContext, Resource.Color.PrimaryText));
                                StartDateTimePicker.TextSize = Convertor.SpToPx(15);
                                StartDateTimePicker.Visibility = ViewStates.Gone;
                                editableView = StartDateTimePicker;
                                mCells[1].AddView(StartDateTimePicker);

                                // Read after AddView because no params were set beforehand and the
                                // LinearLayout parent supplies default LinearLayout params there;
                                // they are then widened to fill the cell.
                                LinearLayout.LayoutParams startLayoutParametrs = (LinearLayout.LayoutParams)StartDateTimePicker.LayoutParameters;
                                startLayoutParametrs.Width = LinearLayout.LayoutParams.MatchParent;
                                startLayoutParametrs.Height = LinearLayout.LayoutParams.MatchParent;
                                startLayoutParametrs.SetMargins(Convertor.DpToPx(2), Convertor.DpToPx(2), Convertor.DpToPx(2), Convertor.DpToPx(2));
                            }
                        }
                        else if (placeholderView == FinishTextView)
                        {
                            if (mCells[2].ChildCount == 1)
                            {
                                FinishDateTimePicker = new EditableDateTimePicker(AppActivity.GlobalContext);
                                FinishDateTimePicker.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                                FinishDateTimePicker.Format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                                FinishDateTimePicker.GetEditText().SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(AppActivity.GlobalContext, Resource.Color.PrimaryText));
                                FinishDateTimePicker.TextSize = Convertor.SpToPx(15);
                                FinishDateTimePicker.Visibility = ViewStates.Gone;
                                editableView = FinishDateTimePicker;
                                mCells[2].AddView(FinishDateTimePicker);

                                LinearLayout.LayoutParams finishLayoutParametrs = (LinearLayout.LayoutParams)FinishDateTimePicker.LayoutParameters;
                                finishLayoutParametrs.Width = LinearLayout.LayoutParams.MatchParent;
                                finishLayoutParametrs.Height = LinearLayout.LayoutParams.MatchParent;
                                finishLayoutParametrs.SetMargins(Convertor.DpToPx(2), Convertor.DpToPx(2), Convertor.DpToPx(2), Convertor.DpToPx(2));
                            }
                        }
                    }

                    // A null predicate does not stop here, since null compares unequal to false;
                    // only an explicit false skips the phase step and the double-tap check, and
                    // OnTouch passes none.
                    if (additionalConditions?.Invoke(this) == false)
                    {
                        rect.Dispose();
                        rect = null;
                        return;
                    }

                    if (CanEdit())
                    {
                        if (placeholderView == NameTextView && phases[0] == ClickPhase.NotSelected)
                        {
                            phases[0] = ClickPhase.Selected;
                            ((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.white_buttonstate_normal);
                        }
                        else if (placeholderView == StartTextView && phases[1] == ClickPhase.NotSelected)
                        {
                            phases[1] = ClickPhase.Selected;
                            ((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.white_buttonstate_normal);
                        }
                        else if (placeholderView == FinishTextView && phases[2] == ClickPhase.NotSelected)
                        {
                            phases[2] = ClickPhase.Selected;
                            ((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.white_buttonstate_normal);
                        }
                        else if (placeholderView == NameTextView && phases[0] == ClickPhase.Selected)
                        {
                            // A second tap on a highlighted name cell opens the editor, focuses it
                            // and forces the keyboard up; the date pickers are only made visible.
                            phases[0] = ClickPhase.ShowControl;

                            ReverseVisibility(populateEditField, placeholderView, editableView);
                            editableView.RequestFocus();
                            inputMethodManager.ShowSoftInput(editableView, ShowFlags.Forced);
                        }
                        else if (placeholderView == StartTextView && phases[1] == ClickPhase.Selected)
                        {
                            phases[1] = ClickPhase.ShowControl;

                            ReverseVisibility(populateEditField, placeholderView, editableView);
                        }
                        else if (placeholderView == FinishTextView && phases[2] == ClickPhase.Selected)
                        {
                            phases[2] = ClickPhase.ShowControl;

                            ReverseVisibility(populateEditField, placeholderView, editableView);
                        }
                    }
                    else
                    {
                        // Rows that are not editable stop at the highlight, and further taps
                        // change no phase.
                        if (placeholderView == NameTextView && phases[0] == ClickPhase.NotSelected)
                        {
                            phases[0] = ClickPhase.Selected;
                            ((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.white_buttonstate_normal);
                        }

                        else if (placeholderView == StartTextView && phases[1] == ClickPhase.NotSelected)
                        {
                            phases[1] = ClickPhase.Selected;
                            ((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.white_buttonstate_normal);
                        }
                        else if (placeholderView == FinishTextView && phases[2] == ClickPhase.NotSelected)
                        {
                            phases[2] = ClickPhase.Selected;
                            ((View)placeholderView.Parent).SetBackgroundResource(Resource.Drawable.white_buttonstate_normal);
                        }
                    }


                    // Checked after the phase step on every tap inside a visible cell.
                    if (grid.IsDoubleTap)
                        grid._mParentDialog.DetailsDoubleTap();
                }
            }
            catch
            {

            }
            // Disposed on both the normal and the exception path; the early return disposes it
            // itself.
            rect.Dispose();
        }

        private void ReverseVisibility(Action populateEditField, View placeholderView, View editableView)
        {
            // The editor is filled before it becomes visible, so it appears with the current value
            // already set.
            populateEditField?.Invoke();

            placeholderView.Visibility = ViewStates.Gone;
            editableView.Visibility = ViewStates.Visible;
        }

        private void DisableButtons()
        {
            // Drops the grid selection and disables the dialog's Delete and Details buttons.
            grid.SelectedIndex = -1;
            grid._mParentDialog.buttonDelete.Enabled = false;
            grid._mParentDialog.buttonDetails.Enabled = false;
        }

        public void SetData(Object item)
        {
            // Null is ignored and the holder keeps showing its previous content; anything else
            // must be a GridItem or the cast throws.
            if (item == null) return;

            this.item = (GridItem)item;
            // A recycled holder drops the selection and any open editor of the row it showed before.
            for (int i = 0; i < phases.Length; i++)
            {
                phases[i] = ClickPhase.NotSelected;
                mCells[i].SetBackgroundColor(Color.White);
            }
            // Editors that were never created are null and skipped.
            foreach (View editor in new View[] { NameEditText, StartDateTimePicker, FinishDateTimePicker })
                if (editor != null) editor.Visibility = ViewStates.Gone;
            NameTextView.Visibility = StartTextView.Visibility = FinishTextView.Visibility = ViewStates.Visible;
            // Column texts are read by the enum's integer value, the same indexes AfterCellChange
            // writes.
            NameTextView.Text = ((GridItem)item)[(int)ColumnChangeWorkingTime.Name];
            StartTextView.Text = ((GridItem)item)[(int)ColumnChangeWorkingTime.StartDate];
            FinishTextView.Text = ((GridItem)item)[(int)ColumnChangeWorkingTime.FinishDate];
        }

        /// <summary>
        /// Returns MinValue for any control other than EditableDateTimePicker and for text that
        /// does not exactly match the current culture's short date pattern; callers treat MinValue
        /// as no date.
        /// </summary>
        private DateTime ParseEnteredDate(string value, View editControl)
        {
            DateTime result = DateTime.MinValue;
            try
            {
                if (editControl is EditableDateTimePicker)
                    result = DateTime.ParseExact(value, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return result;
        }
    }
}
