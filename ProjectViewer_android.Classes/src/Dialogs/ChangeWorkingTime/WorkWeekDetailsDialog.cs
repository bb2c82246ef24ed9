/*
 * Edits one weekday's working hours at a time on a clone of a calendar, so only the clone changes
 * until OK runs the OnOk callback. OnViewCreated finds views, fills the spinners, builds the grid
 * and sets texts, in that order. The day spinner lists days from the project's week start day, so
 * each position is shifted by WeekStartDay and wrapped into 0..6, with calendar day lookups using
 * that index plus one. Picking a day loads its hours into the grid and sets the time spinner,
 * which in turn writes default or non-working state or unlocks editing. Grid edits mark validation
 * as pending. ValidateWorkingTimes writes the grid rows into the last shown day, and it runs
 * before switching days and on OK.
 */
using System;
using System.Drawing;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using AndroidX.Core.Graphics.Drawable;
using ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using Math = System.Math;

namespace ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime
{
	public class WorkWeekDetailsDialog : DialogFragment
	{
        View rootView;
        
        internal readonly MPXCalendar CurrentCalendar;
        /// <summary>
        /// A freshly constructed calendar used only as the reference in SameDay checks that tell
        /// whether a day still matches default settings.
        /// </summary>
        readonly MPXCalendar _standardCalendar;
        /// <summary>
        /// Set by UpdateData when a grid cell changes and cleared by a successful
        /// ValidateWorkingTimes; while set, switching days first validates and saves the grid.
        /// </summary>
        bool _validationsPending = false;

        /// <summary>
        /// Set by the day handler before it moves the time spinner, so the time handler skips its
        /// own grid reset once; the time handler clears it again.
        /// </summary>
        bool alreadyReseted = false;

        Button buttonOk;
        Button buttonCancel;
        Spinner spinnerDay;
        Spinner spinnerTime;
        ProjectViewer_android.Classes.Grid.DetailsGrid.DetailsGrid grid;
        LinearLayout contentContainer;

        public Action OnOk { get; set; }

		public WorkWeekDetailsDialog(MPXCalendar calendar)
		{
            // All edits apply to this copy, so Cancel only has to dismiss to leave the passed
            // calendar untouched.
            CurrentCalendar = calendar.Clone() as MPXCalendar;
            _standardCalendar = new MPXCalendar();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Phones get a full-screen, title-less theme, while tablets get the custom dialog
            // built in OnCreateDialog.
            if (!Classes.AndroidHelper.Application.IsTablet)
            {
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Both branches inflate the same layout; only the phone branch adjusts window flags,
            // status bar colour and keyboard state.
            if (Classes.AndroidHelper.Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.layouts_change_working_time_WorkWeek_dialog, container, false);                
            }
            else
            {
                rootView = inflater.Inflate(Resource.Layout.layouts_change_working_time_WorkWeek_dialog, container, false);

                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                // SetStatusBarColor exists from API level 21 on, so older devices keep the default
                // colour.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                    Dialog.Window.SetStatusBarColor(Classes.AndroidHelper.Compatibility.Context.GetColor(Activity, Resource.Color.ActionBar_Backstage_BackgroundColor));
                Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            }

            return rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Each step uses fields set by the one before: the spinners and the container come
            // from InitializeComponent, and the grid's value provider reads spinnerDay.
            InitializeComponent();
            InitSpinners();
            InitGrid();
            SetLanguage();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) 
        {
            if (Classes.AndroidHelper.Application.IsTablet)
            {
                // Tablets get a title-less TouchEventDialog with a transparent window background,
                // so only the inflated layout is visible.
                var dialog = new TouchEventDialog(AppActivity.GetActivity());

                dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                return dialog;
            }
            else
                return base.OnCreateDialog(savedInstanceState); 
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
                return;
            if (Classes.AndroidHelper.Application.IsTablet)
            {
                var dm = (AppActivity.GetActivity()).Resources.DisplayMetrics;
                // The width is the smaller of the screen width and the dialog dimension; for
                // example, a 480 px screen with a 600 px dimension gives 480, and an 800 px screen
                // gives 600.
                var width = Math.Min(dm.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_fragment_width));

                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }
        /// <summary>
        /// Destroy grid
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if(grid != null)
                grid.Destroy();
        }

        /// <summary>
        /// Initializes the control.
        /// </summary>
        private void InitializeComponent()
        {
            contentContainer = (LinearLayout)rootView.FindViewById<TextView>(Resource.Id.dialog_working_period_title).Parent;
            buttonOk = rootView.FindViewById<Button>(Resource.Id.panelappdialog_button_ok);
            buttonOk.Click += buttonOK_Click;
            buttonCancel = rootView.FindViewById<Button>(Resource.Id.panelappdialog_button_cancel);
            buttonCancel.Click += buttonCancel_Click;
            spinnerDay = rootView.FindViewById<Spinner>(Resource.Id.dialog_working_period_spinnerDays);
            spinnerTime = rootView.FindViewById<Spinner>(Resource.Id.dialog_working_period_spinnerTimes);
        }

        private void InitGrid()
        {
            // Rebuilds the rows for the day selected in spinnerDay, reading the calendar each
            // time, and ignores its string argument. For example, with WeekStartDay 1 and spinner
            // position 6, the index is 7, which wraps to 0 (Sunday) and is looked up as calendar
            // day 1.
            Func<string, Grid.ChangeWorkingTimeGrid.InfoItems> fOndemandValueProvider = (useless) =>
            {
                InfoItems infoBindingItems = new InfoItems();

                int selectedDayIndex = spinnerDay.SelectedItemPosition + AppActivity.MPPFile.ProjectHeader.WeekStartDay;

                // The position is at most 6 and WeekStartDay is an index into the seven-day array,
                // so the sum is at most 12 and one subtraction of 7 brings it into 0..6.
                int baseZeroIndex = selectedDayIndex > 6 ? selectedDayIndex - 7 : selectedDayIndex;
                // set work day times

                if (CurrentCalendar.GetWorkingDay((baseZeroIndex + 1)) != 0)
                {
                    // The first interval is always listed for a day whose working-day value is
                    // non-zero; the second and third are listed only when their Interval values
                    // are positive.
                    MPXCalendarHours calendarHours = CurrentCalendar.getCalendarHours((baseZeroIndex + 1));
                    var item = new InfoItem(calendarHours.FromTime1, calendarHours.ToTime1);
                    infoBindingItems.Add(item);
                    if (calendarHours.Interval2 > 0)
                    {
                        item = new InfoItem(calendarHours.FromTime2, calendarHours.ToTime2);
                        infoBindingItems.Add(item);
                    }
                    if (calendarHours.Interval3 > 0)
                    {
                        item = new InfoItem(calendarHours.FromTime3, calendarHours.ToTime3);
                        infoBindingItems.Add(item);
                    }
                }
                return infoBindingItems;
            }; //InfoItems


            // Two equal-width columns, the on-demand provider above, and UpdateData as the edit
            // callback; the grid is 200 dp wide and is appended to the title's parent layout.
            grid = new Grid.DetailsGrid.DetailsGrid(AppActivity.GlobalContext, new float[] { 0.5f, 0.5f }, fOndemandValueProvider);
            grid.UpdateData = UpdateData;
            LinearLayout.LayoutParams layoutParameters = new LinearLayout.LayoutParams(Classes.AndroidHelper.Convertor.DpToPx(200), ViewGroup.LayoutParams.WrapContent);
            grid.LayoutParameters = layoutParameters;
            contentContainer.AddView(grid);
        } //InitGrid        

        /// <summary>
        /// Called when a grid cell is edited. It rebuilds the tail of the item list, either
        /// overwriting a filled row or appending one new filled row, then pads the list to three
        /// rows plus the grid's extra empty lines and refreshes the adapter. For example, with
        /// rowsFilled 1 and an edit at index 1, column 2, the list is trimmed to one row, a new row
        /// gets the text and rowsFilled becomes 2, followed by one padding row.
        /// </summary>
        public void UpdateData(int index, int column, String text)
        {
            _validationsPending = true;

            // Drops every padding row past the filled ones, so the branch below addresses only
            // real rows.
            for (int i = grid.Items.Count - 1; i >= grid.rowsFilled; i--)
            {
                grid.Items.RemoveAt(i);
            }
            
            // Any index at or past rowsFilled appends exactly one row at position rowsFilled. For
            // example, with rowsFilled 1 an edit at index 2 still lands in row 1.
            if (grid.rowsFilled - 1 < index && index != -1)
            {
                grid.Items.Add(new InfoItem());
                grid.Items[grid.rowsFilled][column] = text;
                grid.rowsFilled++;
            }
            else
            {
                grid.Items[index][column] = text;
            }

            // Pads to three rows, one for each interval a day can hold.
            for (var i = grid.rowsFilled; i < 3; i++)
            {
                grid.Items.Add(new InfoItem());
            }
            for (var i = 0; i < grid.emptyLines; i++)
            {
                grid.Items.Add(new InfoItem());
            }

            grid.mGridAdapter.NotifyDataSetChanged();
        } //UpdateData

        void SetLanguage()
        {
            // Used to strip a trailing colon from the day label.
            char[] charArray = new char[] { ':' };

            buttonOk.Text = AppActivity.Internationalize("kOK");
            buttonCancel.Text = AppActivity.Internationalize("kCancel");

            TextView labelTitle = rootView.FindViewById<TextView>(Resource.Id.dialog_working_period_title);

            labelTitle.Text = AppActivity.Internationalize("kSetWorkingTimeWeek");
            TextView labelDay = rootView.FindViewById<TextView>(Resource.Id.dialog_working_period_day);


            TextView subtitle = rootView.FindViewById<TextView>(Resource.Id.dialog_working_period_sub_title);

            // The subtitle format receives the localized default label wrapped in square brackets.
            subtitle.Text = string.Format(AppActivity.Internationalize("kWorkWeekDetailsFor"), "[" + AppActivity.Internationalize("kDefault") + "]");
            labelDay.Text = AppActivity.Internationalize("kSelectDay").TrimEnd(charArray);
        } //SetLanguage

        /// <summary>
        /// Initializes the spinners.
        /// </summary>
        private void InitSpinners()
        {
            // Names are in Sunday-first order, so an array index matches the DayOfWeek value of
            // the day.
            string[] daysofweek_Values = new string[] { AppActivity.Internationalize("kDay_Sunday"), AppActivity.Internationalize("kDay_Monday"),
                AppActivity.Internationalize("kDay_Tuesday"), AppActivity.Internationalize("kDay_Wednesday"), 
                AppActivity.Internationalize("kDay_Thursday"), AppActivity.Internationalize("kDay_Friday"), AppActivity.Internationalize("kDay_Saturday")};

            ArrayList daysOfWeek = new ArrayList();

            // The list is rotated to start at the week start day; for example, WeekStartDay 1
            // gives Monday to Saturday followed by Sunday. The position-to-day arithmetic
            // elsewhere depends on this rotation.
            for (int i = AppActivity.MPPFile.ProjectHeader.WeekStartDay; i < daysofweek_Values.Length; i++)
                daysOfWeek.Add(daysofweek_Values[i]);
            if (AppActivity.MPPFile.ProjectHeader.WeekStartDay > 0)
                for (int i = 0; i < AppActivity.MPPFile.ProjectHeader.WeekStartDay; i++)
                    daysOfWeek.Add(daysofweek_Values[i]);

            spinnerDay.Adapter = new CustomAdapter(AppActivity.GetActivity(), 
                Resource.Layout.layouts_common_itemMultiEdit, (string[])daysOfWeek.ToArray(typeof(string))) { ViewGravity = GravityFlags.Left };
            spinnerDay.ItemSelected += listBoxDaysOfWeek_SelectedIndexChanged;
            // Position 0 is always the project's first day of the week.
            spinnerDay.SetSelection(0);

            var charArray = new char[] { ':', '.' };

            // The position order matters: the time handler treats 0 as default times, 1 as
            // non-working and 2 as specific times.
            string[] Time_Values = new string[] { AppActivity.Internationalize("kUseDefaultTimes").TrimEnd(charArray), AppActivity.Internationalize("kSetDayToNonWorking").TrimEnd(charArray),
                AppActivity.Internationalize("kSetDayToSpecificWorkingTimes").TrimEnd(charArray) };
            spinnerTime.Adapter = new CustomAdapter(AppActivity.GetActivity(), Resource.Layout.layouts_common_itemMultiEdit, Time_Values)
            { ViewGravity = GravityFlags.Right };
            spinnerTime.ItemSelected += spinnerTime_SelectedIndexChanged;
        } //InitSpinners

        /// <summary>
        /// Base-zero day (0 is Sunday) whose hours the grid currently shows, and -1 before any
        /// selection. Validation saves into Hours at this index and uses it to move the day spinner
        /// back.
        /// </summary>
        int _lastSelectedIndex = -1;
        /// <summary>
        /// Listens the box days of week_ selected index changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void listBoxDaysOfWeek_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The grid is reset before the same-day check, so reselecting the current day still
            // clears it.
            grid.ResetGrid();
            var selectedDayIndex = (sender as Spinner).SelectedItemPosition + AppActivity.MPPFile.ProjectHeader.WeekStartDay;
            int baseZeroIndex = selectedDayIndex > 6 ? selectedDayIndex - 7 : selectedDayIndex;

            if (_lastSelectedIndex == baseZeroIndex)
                return;

            bool handled = false;

            // Without pending edits, the new day loads at once. Otherwise the shown day is
            // validated and saved first, and on failure the handler stops, because
            // ValidateWorkingTimes has already shown a warning and moved the spinner back.
            if (!_validationsPending)
            {
                alreadyReseted = true;
                // A non-working day shows option 0 if it equals the standard calendar, otherwise
                // option 1. A non-default day shows 0 if it equals the standard calendar,
                // otherwise 2 with an editable grid. Any other state shows 0. Only the
                // non-default, differing case leaves handled false.
                switch (CurrentCalendar.GetWorkingDay((baseZeroIndex + 1)))
                {
                    case MPXCalendarDay.Nonworking:
                        if (CurrentCalendar.SameDay(baseZeroIndex, _standardCalendar))
                        {
                            spinnerTime.SetSelection(0);
                        }
                        else
                        {
                            spinnerTime.SetSelection(1);
                        }
                        handled = true;
                        break;
                    case MPXCalendarDay.Nondefault:
                        if (CurrentCalendar.SameDay(baseZeroIndex, _standardCalendar))
                        {
                            spinnerTime.SetSelection(0);
                            handled = true;
                        }
                        else
                            spinnerTime.SetSelection(2);
                        break;
                    default:
                        spinnerTime.SetSelection(0);
                        handled = true;
                        break;
                }
                _lastSelectedIndex = baseZeroIndex;
                // The grid becomes editable only when handled stayed false, that is, for a day
                // that has its own specific times.
                ListWorkingTimes(grid, !handled);
            }
            else
            {
                if (!ValidateWorkingTimes())
                {
                    return;
                }

                alreadyReseted = true;
                switch (CurrentCalendar.GetWorkingDay((baseZeroIndex + 1)))
                {
                    case MPXCalendarDay.Nonworking:
                        if (CurrentCalendar.SameDay(baseZeroIndex, _standardCalendar))
                        {
                            spinnerTime.SetSelection(0);
                        }
                        else
                        {
                            spinnerTime.SetSelection(1);
                        }
                        handled = true;
                        break;
                    case MPXCalendarDay.Nondefault:
                        if (CurrentCalendar.SameDay(baseZeroIndex, _standardCalendar))
                        {
                            spinnerTime.SetSelection(0);
                            handled = true;
                        }
                        else
                            spinnerTime.SetSelection(2);
                        break;
                    default:
                        spinnerTime.SetSelection(0);
                        handled = true;
                        break;
                }
                _lastSelectedIndex = baseZeroIndex;
                ListWorkingTimes(grid, !handled);
            }

        } //listBoxDaysOfWeek_SelectedIndexChanged


        /// <summary>
        /// Handles the Time Spinner Selected Index Changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void spinnerTime_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Skips the reset once when the day handler has just reset the grid and changed this
            // selection.
            if(!alreadyReseted)
                grid.ResetGrid();
            alreadyReseted = false;
            switch ((sender as Spinner).SelectedItemPosition)
            {
                case 0:
                    var selectedDayIndex = spinnerDay.SelectedItemPosition + AppActivity.MPPFile.ProjectHeader.WeekStartDay;
                    // it needs to be converted to base 0 index (Monday is Index 1 but -> int(1) = MPXCalendarDay.Monday) conversion
                    int baseZeroIndex = selectedDayIndex > 6 ? selectedDayIndex - 7 : selectedDayIndex;

                    // Default times make Saturday and Sunday non-working; any other day becomes a
                    // default working day. Its intervals are reset through Hours, which is indexed
                    // base-zero, while the calendar day number is the index plus one.
                    if (baseZeroIndex == (int)DayOfWeek.Saturday || baseZeroIndex == (int)DayOfWeek.Sunday)
                        CurrentCalendar.SetNonWorkingDay(baseZeroIndex + 1);
                    else
                    {
                        CurrentCalendar.SetWorkingDay(baseZeroIndex + 1, MPXCalendarDay.Default);//Form to 0 to enumindex conversion by +1
                        CurrentCalendar.Hours[baseZeroIndex].SetDefaultIntervals();
                    }

                    ListWorkingTimes(grid, false);
                    break;
                case 1:
                    var selectedDayIndex1 = spinnerDay.SelectedItemPosition + AppActivity.MPPFile.ProjectHeader.WeekStartDay;
                    // it needs to be converted to base 0 index (Monday is Index 1 but -> int(1) = MPXCalendarDay.Monday) conversion
                    int baseZeroIndex1 = selectedDayIndex1 > 6 ? selectedDayIndex1 - 7 : selectedDayIndex1;

                    // The chosen day becomes non-working, and the grid reloads read-only with no
                    // rows filled.
                    CurrentCalendar.SetNonWorkingDay(baseZeroIndex1 + 1); //Form to 0 to enumindex conversion by +1
                    ListWorkingTimes(grid, false);
                    break;
                case 2:
                    // Specific times leave the calendar unchanged and only unlock the grid for
                    // editing.
                    ListWorkingTimes(grid, true);
                    break;
            }
        } // spinnerTime_SelectedIndexChanged

        /// <summary>
        /// Handles the Clicked event of the buttonOK control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // An invalid grid keeps the dialog open. OnOk runs only after the shown day has been
            // saved into CurrentCalendar.
            if (!ValidateWorkingTimes())
            {
                return;
            }
            OnOk?.Invoke();
            // custom dismiss from dilog
            Dismiss();
        }

        /// <summary>
        /// Handles the Clicked event of the buttonCancel control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Dismissing drops the cloned calendar and every edit made in it.
            Dismiss();
        }

        /// <summary>
        /// Validates the working times.
        /// </summary>
        /// <returns><c>true</c>, if working times was validated, <c>false</c> otherwise.</returns>
        private bool ValidateWorkingTimes()
        {
            // Slot i holds the interval of filled row i and later becomes interval type i + 1. A
            // slot left at the default DateTime means no interval.
            DateTime[] workingStartDateTime = new DateTime[3];
            DateTime[] workingEndDateTime = new DateTime[3];
            for (int i = 0; i < grid.rowsFilled; i++)
            {
                try
                {
                    GridItem gridItem = grid.Items[i];
                    // Rows with a blank start or end are skipped, so their slots stay empty and
                    // are not saved.
                    if (String.IsNullOrEmpty(gridItem[1]) || String.IsNullOrEmpty(gridItem[2]))
                        continue;
                    DateTime workingStartTime = new DateTime();
                    DateTime workingefinishTime = new DateTime();
                    bool bool1 = DateTime.TryParse(gridItem[1], out workingStartTime);
                    bool bool2 = DateTime.TryParse(gridItem[2], out workingefinishTime);
                    if (!(bool1 && bool2))
                        throw new System.Exception();
                    workingStartDateTime[i] = workingStartTime;
                    workingEndDateTime[i] = workingefinishTime;
                    // A start later than its end is rejected, while an equal start and end passes
                    // this check.
                    if (DateTime.Compare(workingStartDateTime[i], workingEndDateTime[i]) > 0)
                    {
                        spinnerDay.ItemSelected -= listBoxDaysOfWeek_SelectedIndexChanged;
                        // The handler is detached so that moving the spinner back to the last
                        // saved day does not fire it again. The position reverses the rotation:
                        // for example, _lastSelectedIndex 0 (Sunday) with WeekStartDay 1 gives (0
                        // - 1 + 7) % 7 = 6, the last entry.
                        spinnerDay.SetSelection((_lastSelectedIndex - AppActivity.MPPFile.ProjectHeader.WeekStartDay + 7) % 7, false);
                        spinnerDay.ItemSelected += listBoxDaysOfWeek_SelectedIndexChanged;
			        	String message = AppActivity.lang.ValueForKey("kWorkWeek_ShiftStartDateMessage");
                        ProjectViewer_android.Classes.Dialogs.InformationDialog.Show("Warning", message);
                        return false;
                    } //if
                    //check one interval does not overlap other interval
                    for (int j = 0; j < grid.rowsFilled; j++)
                    {
                        if (i != j)
                        {
                            GridItem otherGridItem = grid.Items[j];
                            if (String.IsNullOrEmpty(otherGridItem[1]) || String.IsNullOrEmpty(otherGridItem[2]))
                                continue;
                            DateTime otherWorkingStartTime = new DateTime();
                            DateTime otherWorkingefinishTime = new DateTime();
                            bool1 = DateTime.TryParse(otherGridItem[1], out otherWorkingStartTime);
                            bool2 = DateTime.TryParse(otherGridItem[2], out otherWorkingefinishTime);
                            if (!(bool1 && bool2))
                                throw new System.Exception();

                            // Closed-range overlap test in which intervals that only touch also
                            // count: 08:00–12:00 and 12:00–16:00 give 08:00 <= 16:00 and 12:00 <=
                            // 12:00, so they are rejected.
                            if (workingStartTime <= otherWorkingefinishTime && otherWorkingStartTime <= workingefinishTime)
                            {
                                spinnerDay.ItemSelected -= listBoxDaysOfWeek_SelectedIndexChanged;
                                spinnerDay.SetSelection((_lastSelectedIndex - AppActivity.MPPFile.ProjectHeader.WeekStartDay + 7) % 7, false);
                                spinnerDay.ItemSelected += listBoxDaysOfWeek_SelectedIndexChanged;
                                String message = AppActivity.lang.ValueForKey("kWorkWeek_ShiftStartDateMessage2");
                                ProjectViewer_android.Classes.Dialogs.InformationDialog.Show("Warning", message);
                                return false;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    spinnerDay.ItemSelected -= listBoxDaysOfWeek_SelectedIndexChanged;
                    spinnerDay.SetSelection((_lastSelectedIndex - AppActivity.MPPFile.ProjectHeader.WeekStartDay + 7) % 7, false);
                    spinnerDay.ItemSelected += listBoxDaysOfWeek_SelectedIndexChanged;
                    String message = AppActivity.lang.ValueForKeyNewLine("kWorkingTimes_InvalidValue");
                    ProjectViewer_android.Classes.Dialogs.InformationDialog.Show("Warning", message);
                    return false;
                }

            }
            // Every filled row passed, so the intervals are written into the day that was last
            // shown.
            _validationsPending = false;
            bool workingDayIfMistake = false;
            // For a calendar that is not a base calendar, the day gets a new hours object before
            // its intervals are cleared.
            if (!CurrentCalendar.IsBaseCalendar)
            {
                //create day
                CurrentCalendar.Hours[_lastSelectedIndex] = new MPXCalendarHours(CurrentCalendar.ParentFile, CurrentCalendar);
            }
            // first clear all intervals that are set
            CurrentCalendar.Hours[_lastSelectedIndex].ClearIntervals();
            for (int i = 0; i < 3; i++)
            {
                // Only slots with both a start and an end are stored, so rows that were skipped
                // leave no interval.
                if (workingStartDateTime[i] != (new DateTime()) && workingEndDateTime[i] != (new DateTime()))
                {
                    CurrentCalendar.Hours[_lastSelectedIndex].SetInterval(workingStartDateTime[i], workingEndDateTime[i], (IntervalType)(i + 1));
                    workingDayIfMistake = true;
                }
            }
            if (workingDayIfMistake)// only change state of the checkbox if there is anything changed. Else last state of day setting is used
                CurrentCalendar.SetWorkingDay(_lastSelectedIndex + 1, MPXCalendarDay.Default);
            return true;
        } //ValidateWorkingTimes

        /// <summary>
        /// Fills the grid with proper InfoItems
        /// </summary>
        /// <param name="grid">The grid.</param>
        public void ListWorkingTimes(ProjectViewer_android.Classes.Grid.DetailsGrid.DetailsGrid grid, bool isEditable = true)
        {
            // Clears the existing collection in place rather than replacing it, then reloads the
            // selected day from CurrentCalendar.
            if (grid.Items == null)
            {
                grid.Items = new InfoItems();
            }
            else
            {
                for (int i = grid.Items.Count - 1; i >= 0; i--)
                {
                    grid.Items.RemoveAt(i);
                }
            }
            int selectedDayIndex = spinnerDay.SelectedItemPosition + AppActivity.MPPFile.ProjectHeader.WeekStartDay;

            int baseZeroIndex = selectedDayIndex > 6 ? selectedDayIndex - 7 : selectedDayIndex;
            // set work day times
            int plusX = 0;

            // A day whose working-day value is 0 gets no filled rows, and only padding is added.
            if (CurrentCalendar.GetWorkingDay((baseZeroIndex + 1)) != 0)
            {
                MPXCalendarHours calendarHours = CurrentCalendar.getCalendarHours((baseZeroIndex + 1));
                var item = new InfoItem(calendarHours.FromTime1, calendarHours.ToTime1);
                grid.Items.Add(item);
                plusX++;
                if (calendarHours.Interval2 > 0)
                {
                    item = new InfoItem(calendarHours.FromTime2, calendarHours.ToTime2);
                    grid.Items.Add(item);
                    plusX++;
                }
                if (calendarHours.Interval3 > 0)
                {
                    item = new InfoItem(calendarHours.FromTime3, calendarHours.ToTime3);
                    grid.Items.Add(item);
                    plusX++;
                }
            }

            // rowsFilled tells UpdateData and ValidateWorkingTimes how many rows hold real
            // intervals.
            grid.rowsFilled = plusX;
            grid.IsEditable = isEditable;

            //Print empty lines for layout
            for (var i = plusX; i < 3; i++)
            {
                grid.Items.Add(new InfoItem());
            }
            //Print empty lines for Delete
            for (var i = 0; i < grid.emptyLines; i++)
            {
                grid.Items.Add(new InfoItem());
            }
            var container = contentContainer;
            // The adapter is notified only when the content container holds exactly three
            // children.
            if(container.ChildCount == 3)
                grid.mGridAdapter.NotifyDataSetChanged();
        }

	} //WorkWeekDetailsDialog
} //namespace
