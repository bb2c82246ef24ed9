using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using android = Android;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Helpers;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;
using Task = ValdeTra.Mpp.Task;
using ValdeTra.Support.Collections;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Pickers;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Fragment that hosts the recurring task editor. The Task constructor opens it for an existing
    /// task, with _insertMode left false. The bool constructor leaves _task null, so SetDefaults
    /// loads new-task defaults, and OkBtn_Click chooses between editing and inserting from the
    /// flag.
    /// </summary>
    public class RecurringTaskInfoDialog : DialogFragment
    {
        /// <summary>
        /// These values are stored in RecurringTask.RecurranceType and cast back when loading.
        /// Changing a value breaks existing recurring tasks.
        /// </summary>
        private enum RecurrencePattern { Daily = 1, Weekly = 4, Monthly = 8, Yearly = 16 }

        /// <summary>
        /// Weekday names in Monday-first order, filled by SetLanguage and shared by the monthly and
        /// yearly weekday spinners. Positions in those spinners are converted to DayOfWeek numbers
        /// in ValidateInsertedData and back to positions in SetDefaults, so both conversions depend
        /// on this order.
        /// </summary>
        string[] daysOfTheWeek;

        /// <summary>
        /// Names shown in the calendar spinner. Spinner positions equal indexes into this list, so
        /// SetDefaults can look a stored calendar name up with IndexOf, and validation can map a
        /// position back to a base calendar.
        /// </summary>
        readonly List<string> _calendarsList = new List<string>();

        /// <summary>
        /// The pattern whose layout is visible. It changes only through SelectRecurrencePattern,
        /// and its numeric value is written to RecurranceType when OK is pressed. It starts as
        /// Weekly, matching the default that SetDefaults selects for new tasks.
        /// </summary>
        private RecurrencePattern _currentRecurrencePattern = RecurrencePattern.Weekly;

        /// <summary>
        /// The inflated layout returned from OnCreateView. It is either the tablet or the mobile
        /// variant, depending on Application.IsTablet.
        /// </summary>
        private View rootView;

        /// <summary>
        /// The task being edited, or null in insert mode. SetDefaults reads its RecurringTask,
        /// UpdateTask walks its ChildTasks, and ModifyExistingTask renames it and sets its
        /// calendar.
        /// </summary>
        private readonly Task _task;

        /// <summary>
        /// Set in SetDefaults. Validation compares the chosen calendar name against this calendar's
        /// name to decide whether to use it or a base calendar.
        /// </summary>
        private MPXCalendar _projectCalendar;

        #region Views

        #region RecurringTaskBase
        #region TaskTitle
        private TextView title;
        #endregion

        #region OkCancelButtons
        private Button okBtn;
        private Button cancelBtn;
        #endregion

        #region TaskName
        private TextView taskNameLabel;
        private EditText taskName;
        #endregion

        #region TaskDurationGroup
        private TextView taskDurationLabel;
        /// <summary>
        /// A double-valued incrementer, so the duration can hold fractions such as 1.25.
        /// SetDefaults sets the step to 0.25 when editing and to 1 for a new task.
        /// </summary>
        private IncrementerDecrementerDoubleLayout taskDuration;
        /// <summary>
        /// Positions 0 to 5 are minutes through years, in the order SetLanguage builds the adapter
        /// and GetDurationTypeAsString maps them.
        /// </summary>
        private Spinner taskDurationUnit;
        #endregion

        #region RecurrencePatternPanel GroupBoxLabels
        private TextView recurrencePatternLabel;
        private TextView rangeOfRecurrenceLabel;
        private TextView calendarForSchedulingLabel;

        #region  RecurrencePattern SpinnerMOBILE / Menu Label TABLET
        /// <summary>
        /// These four labels exist only on tablets and act as clickable tabs. On phones they stay
        /// null, and recurrencePatternSpinner takes their place, so any access must be guarded by
        /// Application.IsTablet.
        /// </summary>
        private TextView dailyRecurrenceLabel;
        private TextView weeklyRecurrenceLabel;
        private TextView monthlyRecurrenceLabel;
        private TextView yearlyRecurrenceLabel;
        #endregion

        #endregion
        #endregion

        #region RecurringTaskRecurrencePattern

        #region DailyRecurringLayout
        private LinearLayout dailyRecurrenceLayout;
        private TextView dailyRecurrenceEveryLabel;
        private IncrementerDecrementerLayout dailyRecurrenceEveryInput;

        /// <summary>
        /// Exclusive "every N days" and "every N workdays" options. Only the workdays switch is
        /// read on OK: it sets DailyBoxRadioIndex to 1, and anything else gives 0.
        /// </summary>
        private Switch dailyRecurrenceDaysSwitch;
        private TextView dailyRecurrenceDaysLabel;

        private Switch dailyRecurrenceWorkDaysSwitch;
        private TextView dailyRecurrenceWorkDaysLabel;
        #endregion

        #region WeeklyRecurringLayout

        private LinearLayout weeklyRecurrenceLayout;
        private TextView weeklyRecurrenceEveryLabel;
        /// <summary>
        /// Unlike the daily input, the weekly interval uses the double incrementer. The value is
        /// truncated to an int when OK is pressed.
        /// </summary>
        private IncrementerDecrementerDoubleLayout weeklyRecurrenceEveryInput;
        private TextView weeklyRecurrenceWeeksLabel;

        /// <summary>
        /// The seven weekday switches are read in Sunday-to-Saturday order to build the stored day
        /// mask. They have no change handlers and are only read when OK is pressed.
        /// </summary>
        private Switch weeklyRecurrenceSundaySwitch;
        private TextView weeklyRecurrenceSundayLabel;

        private Switch weeklyRecurrenceMondaySwitch;
        private TextView weeklyRecurrenceMondayLabel;

        private Switch weeklyRecurrenceTuesdaySwitch;
        private TextView weeklyRecurrenceTuesdayLabel;

        private Switch weeklyRecurrenceWednesdaySwitch;
        private TextView weeklyRecurrenceWednesdayLabel;

        private Switch weeklyRecurrenceThursdaySwitch;
        private TextView weeklyRecurrenceThursdayLabel;

        private Switch weeklyRecurrenceFridaySwitch;
        private TextView weeklyRecurrenceFridayLabel;

        private Switch weeklyRecurrenceSaturdaySwitch;
        private TextView weeklyRecurrenceSaturdayLabel;

        #endregion

        #region MonthlyRecurrenceLayout

        private LinearLayout monthlyRecurrenceLayout;

        /// <summary>
        /// The day-of-month option. It forms an exclusive pair with monthlyRecurrenceTheSwitch.
        /// When checked, MonthlyBoxRadioIndex is stored as 0.
        /// </summary>
        private Switch monthlyRecurrenceDaySwitch;
        private TextView monthlyRecurrenceDayLabel;
        private IncrementerDecrementerLayout monthlyRecurrenceDayIncrementer;

        private TextView monthlyRecurrenceOfEveryLabel;
        private IncrementerDecrementerLayout monthlyRecurrenceMonthIncrementer;
        private TextView monthlyRecurrenceMonthsLabel;

        private Switch monthlyRecurrenceTheSwitch;
        private TextView monthlyRecurrenceTheLabel;

        /// <summary>
        /// Positions 0 to 4 are first, second, third, fourth and last, and they are stored as 1 to
        /// 5.
        /// </summary>
        private Spinner monthlyRecurrenceOrderSpinner;
        private Spinner monthlyRecurrenceDayOfTheWeekSpinner;

        private TextView monthlyRecurrenceOfEvery2Label;
        private IncrementerDecrementerLayout monthlyRecurrenceTheMonthsInput;
        private TextView monthlyRecurrenceTheMonthsLabel;

        #endregion

        #region YearlyRecurrenceLayout

        private LinearLayout yearlyRecurrenceLayout;

        /// <summary>
        /// The fixed-date yearly option, stored as YearlyBoxRadioIndex 1. The "the Xth weekday of a
        /// month" switch below is stored as 0.
        /// </summary>
        private Switch yearlyRecurrenceOnSwitch;
        private TextView yearlyRecurrenceOnLabel;
        private CustomDateTimePicker yearlyRecurrenceOnDatepicker;

        private Switch yearlyRecurrenceTheSwitch;
        private TextView yearlyRecurrenceTheLabel;

        private Spinner yearlyRecurrenceOrderSpinner;
        private Spinner yearlyRecurrenceDaysOfTheWeekSpinner;
        private TextView yearlyRecurrenceOfLabel;
        private Spinner yearlyRecurrenceMonthsSpinner;

        #endregion


        #endregion

        #region RecurringTaskRangeOfRecurrence

        private TextView rangeOfRecurrenceStartLabel;
        private CustomDateTimePicker rangeOfRecurrenceStartDatapicker;

        /// <summary>
        /// The end-after switch and the end-by switch are kept exclusive by their handlers.
        /// LengthRadioIndex is 1 when end-by is on and 0 otherwise.
        /// </summary>
        private Switch rangeOfRecurrenceEndAfterSwitch;
        private TextView rangeOfRecurrenceEndAfterLabel;
        private IncrementerDecrementerLayout rangeOfRecurrenceOccurencesIncrementer;
        private TextView rangeOfRecurrenceOccurencesLabel;

        private Switch rangeOfRecurrenceEndBySwitch;
        private TextView rangeOfRecurrenceEndByLabel;
        private CustomDateTimePicker rangeOfRecurrenceEndByDatapicker;

        #endregion

        #region RecurringTaskCalendarForScheduling

        private TextView calendarLabel;
        /// <summary>
        /// Its items come from _calendarsList, so SelectedItem is a calendar name or "None".
        /// </summary>
        private Spinner calendarSpinner;

        #endregion

        #region RecurrencePattern SpinnerMOBILE
        /// <summary>
        /// Phone-only selector for the pattern. It stays null on tablets, where the four tab labels
        /// are used instead.
        /// </summary>
        Spinner recurrencePatternSpinner;
        #endregion

        #endregion

        /// <summary>
        /// Set by SetLanguage and applied to the date pickers. SetDefaults also uses it for the
        /// yearly picker, so SetLanguage must run first.
        /// </summary>
        private string _dateFormat;

        /// <summary>
        /// Reset to false on each OK press and set to true by ModifyExistingTask when no started
        /// subtask is kept. It is passed to InsertNewRecurringItem along with the dates.
        /// </summary>
        private bool _shouldDeleteTask;

        /// <summary>
        /// Stays false when the dialog is opened with a Task. OkBtn_Click uses it to choose between
        /// the edit path and a plain insert.
        /// </summary>
        private bool _insertMode;

        public RecurringTaskInfoDialog(Task task)
        {
            // The task is stored before OnViewCreated runs, because SetDefaults reads its
            // recurrence data to fill the views.
            _task = task;

            _calendarsList.Clear();
            // "None" is placed at index 0 ahead of the base calendars. The calendar lookup in
            // validation subtracts 1 to account for it.
            foreach (MPXCalendar baseCalendar in (AppActivity.MPPFile.BaseCalendars))
            {
                // Each base calendar is cast to MPXCalendar, and its name is added in
                // BaseCalendars order.
                _calendarsList.Add(baseCalendar.Name);
            }
            _calendarsList.Insert(0, "None");
        }


        /// <summary>
        /// _task stays null here, so SetDefaults always takes the new-task branch whatever the flag
        /// is.
        /// </summary>
        public RecurringTaskInfoDialog(bool insertMode)
        {
            _insertMode = insertMode;

            _calendarsList.Clear();
            // The calendar list is built the same way as in the Task constructor. The two must
            // stay identical, because later index math assumes "None" at position 0.
            foreach (MPXCalendar baseCalendar in (AppActivity.MPPFile.BaseCalendars))
            {
                _calendarsList.Add(baseCalendar.Name);
            }
            _calendarsList.Insert(0, "None");
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            // The style has to be set in OnCreate, before the dialog is created, for the theme to
            // apply.
            base.OnCreate(savedInstanceState);

            // Phones use a full-screen theme without a title bar. Tablets keep the default dialog
            // style.
            if (!Application.IsTablet)
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
        }

        /// <summary>
        /// On tablets the dialog is created without a title and with a transparent window
        /// background.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                // Tablets get a TouchEventDialog built on the hosting Activity, in place of the
                // base dialog.
                var dialog = new TouchEventDialog(Activity);
                // Android requires window features to be requested before any content is added,
                // which is why this happens while the dialog is being created.
                dialog.RequestWindowFeature((int)android.Views.WindowFeatures.NoTitle);
                // A transparent window background leaves only the inflated layout's own background
                // visible.
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                return dialog;
            }
            // Phones use the base dialog, styled by the full-screen theme that OnCreate chose.
            return base.OnCreateDialog(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // The tablet and mobile layouts differ in their pattern selector (tab labels or a
            // spinner). BindInterfaceComponents looks ids up by the same IsTablet test, so the
            // layout choice and the binding must agree.
            if (Application.IsTablet)
                rootView = inflater.Inflate(Resource.Layout.RecurringTaskInfo, container, false);
            else
            {
                rootView = inflater.Inflate(Resource.Layout.RecurringTaskInfoMobile, container, false);

                // On phones the window draws the system bar background itself, so the status bar
                // color below can take effect.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                // Android draws the status bar color only when the translucent status flag is off
                // and the window draws the system bar background, so both flag changes are needed
                // before the color is set.
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                // SetStatusBarColor exists only from API level 21, so older devices skip it.
                if ((int)Build.VERSION.SdkInt >= 21)
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.colorPrimaryDark));
                // Keeps the soft keyboard hidden when the dialog opens, even though the task name
                // field can take focus.
                Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            }
            // Views are not bound here. That happens in OnViewCreated, once this root view has
            // been attached.
            return rootView;
        }

        /// <summary>
        /// Views must be bound before text, callbacks and defaults are set, because each later step
        /// uses the bound fields.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            BindInterfaceComponents(view);
            SetLanguage();
            SetCallbacks();
            // Because the handlers are attached before SetDefaults runs, each Checked value it
            // sets fires the switch handlers. The paired switches and the enabled state of their
            // inputs therefore come out consistent with the loaded data.
            SetDefaults();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Dialog is null when the fragment is not shown as a dialog, and then there is no
            // window to size.
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // The tablet dialog width is the configured dimension, capped at the screen width.
                int max = AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels;
                // Despite their names, max is the screen width and min is the configured dialog
                // width. For example, a 900 px dimension on an 800 px wide screen gives a width of
                // 800.
                int min = View.Resources.GetDimensionPixelSize(Resource.Dimension.RecurringTaskDialogWidth);
                var partWidth = Math.Min(max, min);
                // Only the width is fixed. The height wraps the content, so it changes as pattern
                // layouts are shown and hidden.
                Dialog.Window.SetLayout(partWidth, LinearLayout.LayoutParams.WrapContent);
            }
        }

        /// <summary>
        /// Looks up every view by id in the inflated layout and then enables the editable inputs
        /// according to AppActivity.CanEdit. FindViewById returns null for an id the layout lacks,
        /// and that null would only fail later, when the field is used.
        /// </summary>
        void BindInterfaceComponents(View view)
        {
            title = view.FindViewById<TextView>(Resource.Id.recurring_task_info_title);

            okBtn = view.FindViewById<Button>(Resource.Id.recurring_task_ok_btn);
            cancelBtn = view.FindViewById<Button>(Resource.Id.recurring_task_cancel_btn);

            // On phones the OK button is hidden when editing is not allowed. On tablets it is only
            // disabled below.
            if (!Application.IsTablet)
            {
                // Hiding the button on phones removes the only way to start validation, so a
                // read-only user can only cancel.
                if (!AppActivity.CanEdit)
                    okBtn.Visibility = ViewStates.Gone;
                else
                    okBtn.Visibility = ViewStates.Visible;
            }

            taskNameLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_name_label);
            taskName = view.FindViewById<EditText>(Resource.Id.recurring_task_name);
            taskDurationLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_duration_label);
            taskDuration = view.FindViewById<IncrementerDecrementerDoubleLayout>(Resource.Id.recurring_task_duration);
            taskDurationUnit = view.FindViewById<Spinner>(Resource.Id.recurring_task_duration_unit);

            recurrencePatternLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_recurrence_pattern_label);
            rangeOfRecurrenceLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_range_of_recurrence_label);
            calendarForSchedulingLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_calendar_for_scheduling_label);

            // Only one of the two pattern selectors is bound. The other stays null, and
            // SetLanguage, SetCallbacks and SelectRecurrencePattern use the same IsTablet test
            // before touching them.
            if (Application.IsTablet)
            {
                dailyRecurrenceLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_daily_recurrence_label);
                weeklyRecurrenceLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_label);
                monthlyRecurrenceLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_monthly_recurrence_label);
                yearlyRecurrenceLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_yearly_recurrence_label);
            }
            else
            {
                recurrencePatternSpinner = view.FindViewById<Spinner>(Resource.Id.recurring_task_recurrence_pattern_spinner);
            }

            dailyRecurrenceLayout = view.FindViewById<LinearLayout>(Resource.Id.recurring_task_daily_recurrence_layout);
            dailyRecurrenceEveryLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_daily_recurrence_every_label);
            dailyRecurrenceEveryInput = view.FindViewById<IncrementerDecrementerLayout>(Resource.Id.recurring_task_daily_recurrence_every_input);
            dailyRecurrenceDaysSwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_daily_recurrence_days_switch);
            dailyRecurrenceDaysLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_daily_recurrence_days_label);
            dailyRecurrenceWorkDaysSwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_daily_recurrence_work_days_switch);
            dailyRecurrenceWorkDaysLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_daily_recurrence_work_days_label);

            weeklyRecurrenceLayout = view.FindViewById<LinearLayout>(Resource.Id.recurring_task_weekly_recurrence_layout);
            weeklyRecurrenceEveryLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_every_label);
            weeklyRecurrenceEveryInput = view.FindViewById<IncrementerDecrementerDoubleLayout>(Resource.Id.recurring_task_weekly_recurrence_every_input);
            weeklyRecurrenceWeeksLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_weeks_on_label);
            weeklyRecurrenceSundaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_sunday_switch);
            weeklyRecurrenceSundayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_sunday_label);
            weeklyRecurrenceMondaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_monday_switch);
            weeklyRecurrenceMondayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_monday_label);
            weeklyRecurrenceTuesdaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_tuesday_switch);
            weeklyRecurrenceTuesdayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_tuesday_label);
            weeklyRecurrenceWednesdaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_wednesday_switch);
            weeklyRecurrenceWednesdayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_wednesday_label);
            weeklyRecurrenceThursdaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_thursday_switch);
            weeklyRecurrenceThursdayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_thursday_label);
            weeklyRecurrenceFridaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_friday_switch);
            weeklyRecurrenceFridayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_friday_label);
            weeklyRecurrenceSaturdaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_saturday_switch);
            weeklyRecurrenceSaturdayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_weekly_recurrence_saturday_label);

            monthlyRecurrenceLayout = view.FindViewById<LinearLayout>(Resource.Id.recurring_task_monthly_recurrence_layout);
            monthlyRecurrenceDaySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_monthly_recurrence_day_switch);
            monthlyRecurrenceDayLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_monthly_recurrence_day_label);
            monthlyRecurrenceDayIncrementer = view.FindViewById<IncrementerDecrementerLayout>(Resource.Id.recurring_task_monthly_recurrence_day_incrementer);
            monthlyRecurrenceOfEveryLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_monthly_recurrence_of_every_label);
            monthlyRecurrenceMonthIncrementer = view.FindViewById<IncrementerDecrementerLayout>(Resource.Id.recurring_task_monthly_recurrence_month_incrementer);
            monthlyRecurrenceMonthsLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_monthly_recurrence_months_label);
            monthlyRecurrenceTheSwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_monthly_recurrence_the_switch);
            monthlyRecurrenceTheLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_monthly_recurrence_the_label);
            monthlyRecurrenceOrderSpinner = view.FindViewById<Spinner>(Resource.Id.recurring_task_monthly_recurrence_order_spinner);
            monthlyRecurrenceDayOfTheWeekSpinner = view.FindViewById<Spinner>(Resource.Id.recurring_task_monthly_recurrence_day_of_the_week_spinner);
            monthlyRecurrenceOfEvery2Label = view.FindViewById<TextView>(Resource.Id.recurring_task_monthly_recurrence_of_every2_label);
            monthlyRecurrenceTheMonthsInput = view.FindViewById<IncrementerDecrementerLayout>(Resource.Id.recurring_task_monthly_recurrence_the_months_input);
            monthlyRecurrenceTheMonthsLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_monthly_recurrence_the_months_label);

            yearlyRecurrenceLayout = view.FindViewById<LinearLayout>(Resource.Id.recurring_task_yearly_recurrence_layout);
            yearlyRecurrenceOnSwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_yearly_recurrence_on_switch);
            yearlyRecurrenceOnLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_yearly_recurrence_on_label);
            yearlyRecurrenceOnDatepicker = view.FindViewById<CustomDateTimePicker>(Resource.Id.recurring_task_yearly_recurrence_on_datepicker);
            yearlyRecurrenceTheSwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_yearly_recurrence_the_switch);
            yearlyRecurrenceTheLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_yearly_recurrence_the_label);
            yearlyRecurrenceOrderSpinner = view.FindViewById<Spinner>(Resource.Id.recurring_task_yearly_recurrence_order_spinner);
            yearlyRecurrenceDaysOfTheWeekSpinner = view.FindViewById<Spinner>(Resource.Id.recurring_task_yearly_recurrence_days_of_the_week_spinner);
            yearlyRecurrenceOfLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_yearly_recurrence_of_label);
            yearlyRecurrenceMonthsSpinner = view.FindViewById<Spinner>(Resource.Id.recurring_task_yearly_recurrence_months_spinner);

            rangeOfRecurrenceStartLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_range_of_recurrence_start_label);
            rangeOfRecurrenceStartDatapicker = view.FindViewById<CustomDateTimePicker>(Resource.Id.recurring_task_range_of_recurrence_start_datepicker);
            rangeOfRecurrenceEndAfterSwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_range_of_recurrence_end_after_switch);
            rangeOfRecurrenceEndAfterLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_range_of_recurrence_end_after_label);
            rangeOfRecurrenceOccurencesIncrementer = view.FindViewById<IncrementerDecrementerLayout>(Resource.Id.recurring_task_range_of_recurrence_occurences_incrementer);
            rangeOfRecurrenceOccurencesLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_range_of_recurrence_occurences_label);
            rangeOfRecurrenceEndBySwitch = view.FindViewById<Switch>(Resource.Id.recurring_task_range_of_recurrence_end_by_switch);
            rangeOfRecurrenceEndByLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_range_of_recurrence_end_by_label);
            rangeOfRecurrenceEndByDatapicker = view.FindViewById<CustomDateTimePicker>(Resource.Id.recurring_task_range_of_recurrence_end_by_datepicker);

            calendarLabel = view.FindViewById<TextView>(Resource.Id.recurring_task_calendar_for_scheduling_calendar_label);
            calendarSpinner = view.FindViewById<Spinner>(Resource.Id.recurring_task_calendar_for_scheduling_calendar_spinner);

            // The starting enabled state follows AppActivity.CanEdit alone. The switch handlers
            // later narrow it further through the static CanEdit helper, which also returns false
            // when editing is not allowed.
            taskName.Enabled = AppActivity.CanEdit;
            taskDuration.Enabled = AppActivity.CanEdit;
            taskDurationUnit.Enabled = AppActivity.CanEdit;

            dailyRecurrenceDaysSwitch.Enabled = AppActivity.CanEdit;
            dailyRecurrenceEveryInput.Enabled = AppActivity.CanEdit;
            dailyRecurrenceWorkDaysSwitch.Enabled = AppActivity.CanEdit;

            weeklyRecurrenceEveryInput.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceWeeksLabel.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceSundaySwitch.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceMondaySwitch.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceTuesdaySwitch.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceWednesdaySwitch.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceThursdaySwitch.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceFridaySwitch.Enabled = AppActivity.CanEdit;
            weeklyRecurrenceSaturdaySwitch.Enabled = AppActivity.CanEdit;

            monthlyRecurrenceDaySwitch.Enabled = AppActivity.CanEdit;
            monthlyRecurrenceTheSwitch.Enabled = AppActivity.CanEdit;

            // The yearly controls start out enabled here. The on/the switch handlers then disable
            // whichever side is not selected once SetDefaults checks a switch.
            yearlyRecurrenceDaysOfTheWeekSpinner.Enabled = AppActivity.CanEdit;
            yearlyRecurrenceMonthsSpinner.Enabled = AppActivity.CanEdit;
            yearlyRecurrenceOnDatepicker.Enabled = AppActivity.CanEdit;
            yearlyRecurrenceOnSwitch.Enabled = AppActivity.CanEdit;
            yearlyRecurrenceTheSwitch.Enabled = AppActivity.CanEdit;
            yearlyRecurrenceOrderSpinner.Enabled = AppActivity.CanEdit;
            yearlyRecurrenceOfLabel.Enabled = AppActivity.CanEdit;

            // The end-after and end-by inputs are refined the same way by the range switch
            // handlers when SetDefaults checks one of them.
            rangeOfRecurrenceOccurencesIncrementer.Enabled = AppActivity.CanEdit;
            rangeOfRecurrenceOccurencesLabel.Enabled = AppActivity.CanEdit;
            rangeOfRecurrenceStartDatapicker.Enabled = AppActivity.CanEdit;
            rangeOfRecurrenceEndAfterSwitch.Enabled= AppActivity.CanEdit;
            rangeOfRecurrenceEndByDatapicker.Enabled = AppActivity.CanEdit;
            rangeOfRecurrenceEndBySwitch.Enabled = AppActivity.CanEdit;

            calendarSpinner.Enabled = AppActivity.CanEdit;

            // The OK button is disabled on both form factors. On phones it is also hidden above.
            okBtn.Enabled = AppActivity.CanEdit;

        }

        /// <summary>
        /// Fills every label and spinner adapter from localized strings. It must run before
        /// SetDefaults, because SetSelection on a spinner with no adapter has nothing to select,
        /// and SetDefaults reads _dateFormat.
        /// </summary>
        void SetLanguage()
        {
            // The date format comes from the project's default view date pattern and is applied to
            // the date pickers.
            _dateFormat = AppActivity.MPPFile.OptionsViewDate.Patterns[AppActivity.MPPFile.OptionsViewDate.Default].ToString();

            // Each label text comes from AppActivity.Internationalize with a fixed key, so
            // translations change only the text and never the position meanings used elsewhere.
            title.Text = AppActivity.Internationalize("kRecurring_Task_Information");
            okBtn.Text = AppActivity.Internationalize("kOK");
            cancelBtn.Text = AppActivity.Internationalize("kCancel");
            taskNameLabel.Text = AppActivity.Internationalize("kTaskFieldColumn_Name");
            // TrimEnd removes any trailing colons from the translated text. For example,
            // "Duration:" becomes "Duration".
            taskDurationLabel.Text = AppActivity.Internationalize("kFRMTaskInfo_Duration").TrimEnd(':');
            // The six plural unit names are shown in this order. GetDurationTypeAsString maps the
            // same positions to the singular keys that are used when the duration string is
            // parsed.
            var durationUnitAdapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, new string[]
            {
                AppActivity.Internationalize("kDate_2_Mins"),
                AppActivity.Internationalize("kDate_2_Hrs"),
                AppActivity.Internationalize("kDate_2_Days"),
                AppActivity.Internationalize("kDate_2_Wks"),
                AppActivity.Internationalize("kDate_2_Mons"),
                AppActivity.Internationalize("kDate_2_Yrs")
            });
            // SetDefaults later selects a position in this adapter by casting the parsed duration
            // type to int.
            taskDurationUnit.Adapter = durationUnitAdapter;

            recurrencePatternLabel.Text = AppActivity.Internationalize("kRecurring_RecurrencePattern");
            rangeOfRecurrenceLabel.Text = AppActivity.Internationalize("kRecurring_Range_of_recurrence");
            calendarForSchedulingLabel.Text = AppActivity.Internationalize("kRecurring_Calendar_For_Scheduling");

            if (Application.IsTablet)
            {
                dailyRecurrenceLabel.Text = AppActivity.Internationalize("kFRMProgressLines_GDaily");
                weeklyRecurrenceLabel.Text = AppActivity.Internationalize("kFRMProgressLines_GWeekly");
                monthlyRecurrenceLabel.Text = AppActivity.Internationalize("kFRMProgressLines_GMonthly");
                yearlyRecurrenceLabel.Text = AppActivity.Internationalize("kRecurring_Yearly");
            }
            else
            {
                // The four entries are daily, weekly, monthly and yearly, which is the order both
                // RecurrencePatternSpinner_ItemSelected and SelectRecurrencePattern assume.
                var recurringTypeAdapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, new string[]
                {
                    AppActivity.Internationalize("kFRMProgressLines_GDaily"),
                    AppActivity.Internationalize("kFRMProgressLines_GWeekly"),
                    AppActivity.Internationalize("kFRMProgressLines_GMonthly"),
                    AppActivity.Internationalize("kRecurring_Yearly")
                });

                recurrencePatternSpinner.Adapter = recurringTypeAdapter;
            }

            dailyRecurrenceEveryLabel.Text = AppActivity.Internationalize("kRecurring_RecurEvery");
            dailyRecurrenceDaysLabel.Text = AppActivity.Internationalize("kDate_2_Days");
            dailyRecurrenceWorkDaysLabel.Text = AppActivity.Internationalize("kRecurring_Workdays");

            weeklyRecurrenceEveryLabel.Text = AppActivity.Internationalize("kRecurring_RecurEvery");
            // The "weeks on" label has trailing colons trimmed, as the duration label does.
            weeklyRecurrenceWeeksLabel.Text = AppActivity.Internationalize("kRecurring_WeeksOn").TrimEnd(':');
            weeklyRecurrenceSundayLabel.Text = AppActivity.Internationalize("kDay_Sunday");
            weeklyRecurrenceMondayLabel.Text = AppActivity.Internationalize("kDay_Monday");
            weeklyRecurrenceTuesdayLabel.Text = AppActivity.Internationalize("kDay_Tuesday");
            weeklyRecurrenceWednesdayLabel.Text = AppActivity.Internationalize("kDay_Wednesday");
            weeklyRecurrenceThursdayLabel.Text = AppActivity.Internationalize("kDay_Thursday");
            weeklyRecurrenceFridayLabel.Text = AppActivity.Internationalize("kDay_Friday");
            weeklyRecurrenceSaturdayLabel.Text = AppActivity.Internationalize("kDay_Saturday");

            // Five order names. Their spinner positions 0 to 4 are stored as 1 to 5 in the
            // FirstLast fields, and SetDefaults subtracts 1 to select them again.
            var occurrencesList = new string[]
            {
                AppActivity.Internationalize("kFRMProgressLines_First"),
                AppActivity.Internationalize("kFRMProgressLines_Second"),
                AppActivity.Internationalize("kFRMProgressLines_Third"),
                AppActivity.Internationalize("kFRMProgressLines_Fourth"),
                AppActivity.Internationalize("kFRMProgressLines_Last")
            };

            // Monday comes first here, while the weekly switches and DayOfWeek start with Sunday.
            // Both weekday spinners therefore need the +1 and +6 modulo-7 conversions elsewhere in
            // the class.
            daysOfTheWeek = new string[]
            {
                AppActivity.Internationalize("kDay_Monday"),
                AppActivity.Internationalize("kDay_Tuesday"),
                AppActivity.Internationalize("kDay_Wednesday"),
                AppActivity.Internationalize("kDay_Thursday"),
                AppActivity.Internationalize("kDay_Friday"),
                AppActivity.Internationalize("kDay_Saturday"),
                AppActivity.Internationalize("kDay_Sunday")
            };

            // Twelve month names. Position plus 1 gives the month number stored in
            // YearlyBoxMonthComboIndex, so January at position 0 is stored as 1 and is used
            // directly as a DateTime month.
            var monthsList = new string[]
            {
                AppActivity.Internationalize("kMth_January"),
                AppActivity.Internationalize("kMth_February"),
                AppActivity.Internationalize("kMth_March"),
                AppActivity.Internationalize("kMth_April"),
                AppActivity.Internationalize("kMth_May"),
                AppActivity.Internationalize("kMth_June"),
                AppActivity.Internationalize("kMth_July"),
                AppActivity.Internationalize("kMth_August"),
                AppActivity.Internationalize("kMth_September"),
                AppActivity.Internationalize("kMth_October"),
                AppActivity.Internationalize("kMth_November"),
                AppActivity.Internationalize("kMth_December")
            };

            monthlyRecurrenceDayLabel.Text = AppActivity.Internationalize("kTimescaleLabel_Day");
            monthlyRecurrenceOfEveryLabel.Text = AppActivity.Internationalize("kRecurring_Of_Every");
            monthlyRecurrenceMonthsLabel.Text = AppActivity.Internationalize("kDate_2_Mons");
            monthlyRecurrenceTheLabel.Text = AppActivity.Internationalize("kFRMProgressLines_The");
            // The monthly and yearly spinners share the same string arrays, but each spinner gets
            // its own adapter instance.
            monthlyRecurrenceOrderSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, occurrencesList);
            monthlyRecurrenceDayOfTheWeekSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, daysOfTheWeek);
            monthlyRecurrenceOfEvery2Label.Text = AppActivity.Internationalize("kRecurring_Of_Every");
            monthlyRecurrenceTheMonthsLabel.Text = AppActivity.Internationalize("kDate_2_Mons");

            yearlyRecurrenceOnLabel.Text = AppActivity.Internationalize("kRecurring_On");
            yearlyRecurrenceTheLabel.Text = AppActivity.Internationalize("kFRMProgressLines_The");
            yearlyRecurrenceOrderSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, occurrencesList);
            yearlyRecurrenceDaysOfTheWeekSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, daysOfTheWeek);
            yearlyRecurrenceOfLabel.Text = AppActivity.Internationalize("kFRMProgressLines_of");
            yearlyRecurrenceMonthsSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, monthsList);

            rangeOfRecurrenceStartLabel.Text = AppActivity.Internationalize("kFRMTaskInfo_Gen_Start");
            rangeOfRecurrenceEndAfterLabel.Text = AppActivity.Internationalize("kRecurring_End_after").TrimEnd(':');
            rangeOfRecurrenceOccurencesLabel.Text = AppActivity.Internationalize("kRecurring_Occurrences");
            rangeOfRecurrenceEndByLabel.Text = AppActivity.Internationalize("kRecurring_End_by").TrimEnd(':');

            // Only the start and end-by pickers get the format here. The yearly date picker
            // receives it in SetDefaults.
            rangeOfRecurrenceStartDatapicker.Format = _dateFormat;
            rangeOfRecurrenceEndByDatapicker.Format = _dateFormat;

            // The adapter is built from the list as it stands now. Its positions line up with
            // _calendarsList indexes, which SetDefaults and the calendar lookup in validation both
            // rely on.
            calendarSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.AndroidCustomSpinnerItem, _calendarsList.ToArray());
        }

        /// <summary>
        /// Each handler is removed before it is added, so however often this method runs, a view
        /// holds at most one subscription to each handler from it.
        /// </summary>
        void SetCallbacks()
        {
            okBtn.Click -= OkBtn_Click;
            okBtn.Click += OkBtn_Click;

            cancelBtn.Click -= CancelBtn_Click;
            cancelBtn.Click += CancelBtn_Click;

            // Tablets select a pattern by tapping the tab labels, and phones by the spinner's
            // ItemSelected event. Both paths end in SelectRecurrencePattern.
            if (Application.IsTablet)
            {
                dailyRecurrenceLabel.Click -= DailyRecurrenceLabel_Click;
                dailyRecurrenceLabel.Click += DailyRecurrenceLabel_Click;

                weeklyRecurrenceLabel.Click -= WeeklyRecurrenceLabel_Click;
                weeklyRecurrenceLabel.Click += WeeklyRecurrenceLabel_Click;

                monthlyRecurrenceLabel.Click -= MonthlyRecurrenceLabel_Click;
                monthlyRecurrenceLabel.Click += MonthlyRecurrenceLabel_Click;

                yearlyRecurrenceLabel.Click -= YearlyRecurrenceLabel_Click;
                yearlyRecurrenceLabel.Click += YearlyRecurrenceLabel_Click;
            }
            else
            {
                recurrencePatternSpinner.ItemSelected -= RecurrencePatternSpinner_ItemSelected;
                recurrencePatternSpinner.ItemSelected += RecurrencePatternSpinner_ItemSelected;
            }

            // Only the switches that form exclusive pairs are wired here. The weekly day switches
            // need no handler, because they are independent and only read when OK is pressed.
            dailyRecurrenceDaysSwitch.CheckedChange -= DailyRecurrenceDaysSwitch_CheckedChange;
            dailyRecurrenceDaysSwitch.CheckedChange += DailyRecurrenceDaysSwitch_CheckedChange;

            dailyRecurrenceWorkDaysSwitch.CheckedChange -= DailyRecurrenceWorkDaysSwitch_CheckedChange;
            dailyRecurrenceWorkDaysSwitch.CheckedChange += DailyRecurrenceWorkDaysSwitch_CheckedChange;

            monthlyRecurrenceDaySwitch.CheckedChange -= MonthlyRecurrenceDaySwitch_CheckedChange;
            monthlyRecurrenceDaySwitch.CheckedChange += MonthlyRecurrenceDaySwitch_CheckedChange;

            monthlyRecurrenceTheSwitch.CheckedChange -= MonthlyRecurrenceTheSwitch_CheckedChange;
            monthlyRecurrenceTheSwitch.CheckedChange += MonthlyRecurrenceTheSwitch_CheckedChange;

            yearlyRecurrenceOnSwitch.CheckedChange -= YearlyRecurrenceOnSwitch_CheckedChange;
            yearlyRecurrenceOnSwitch.CheckedChange += YearlyRecurrenceOnSwitch_CheckedChange;

            yearlyRecurrenceTheSwitch.CheckedChange -= YearlyRecurrenceTheSwitch_CheckedChange;
            yearlyRecurrenceTheSwitch.CheckedChange += YearlyRecurrenceTheSwitch_CheckedChange;

            rangeOfRecurrenceEndAfterSwitch.CheckedChange -= RangeOfRecurrenceEndAfterSwitch_CheckedChange;
            rangeOfRecurrenceEndAfterSwitch.CheckedChange += RangeOfRecurrenceEndAfterSwitch_CheckedChange;

            rangeOfRecurrenceEndBySwitch.CheckedChange -= RangeOfRecurrenceEndBySwitch_CheckedChange;
            rangeOfRecurrenceEndBySwitch.CheckedChange += RangeOfRecurrenceEndBySwitch_CheckedChange;
        }

        /// <summary>
        /// With CompleteEditor required, this is false whenever the app cannot edit. Otherwise the
        /// flag applies only if the license mode is at least the required mode.
        /// </summary>
        private static bool CanEdit(bool v, LicenseManager.LicenseModes requiredType)
        {
            // When the complete editor mode is required and the app cannot edit, the result is
            // false whatever v is. For example, turning a switch on still leaves its inputs
            // disabled for a read-only user.
            if (requiredType == LicenseManager.LicenseModes.CompleteEditor && !AppActivity.CanEdit)
                return false;

            // This relies on the LicenseModes values being ordered. With v true it returns true
            // only when the current mode is equal to or above requiredType. With v false it always
            // returns false.
            return v && !(LicenseManager.LicenseMode < requiredType);
        }

        /// <summary>
        /// Positions 0 to 3 follow the order of the phone pattern adapter: daily, weekly, monthly,
        /// yearly.
        /// </summary>
        private void RecurrencePatternSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Only positions 0 to 3 exist in the phone adapter. Any other position falls through
            // the switch and leaves the pattern unchanged.
            switch (e.Position)
            {
                case 0: //Daily
                    SelectRecurrencePattern(RecurrencePattern.Daily);
                    break;

                case 1: //Weekly
                    SelectRecurrencePattern(RecurrencePattern.Weekly);
                    break;

                case 2: //Monthly
                    SelectRecurrencePattern(RecurrencePattern.Monthly);
                    break;

                case 3: //Yearly
                    SelectRecurrencePattern(RecurrencePattern.Yearly);
                    break;
            }
        }

        /// <summary>
        /// Keeps end-by and end-after exclusive and enables only the input that belongs to the
        /// active option: the date picker for end-by, or the occurrences count for end-after.
        /// </summary>
        private void RangeOfRecurrenceEndBySwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The paired handler is detached while its switch is set. Otherwise each switch's
            // change event would fire the other's, and they would toggle back and forth.
            rangeOfRecurrenceEndAfterSwitch.CheckedChange -= RangeOfRecurrenceEndAfterSwitch_CheckedChange;
            // Sets the end-after switch to the opposite of end-by. For example, turning end-by on
            // turns end-after off.
            rangeOfRecurrenceEndAfterSwitch.Checked = !e.IsChecked;

            // When end-by is checked, the occurrence count and its label are disabled and the end
            // date picker is enabled. The CanEdit helper still keeps all three disabled for
            // read-only users.
            rangeOfRecurrenceOccurencesIncrementer.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            rangeOfRecurrenceOccurencesLabel.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            rangeOfRecurrenceEndByDatapicker.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);

            // The handler is reattached only after the partner switch has been set, so later user
            // taps on end-after are handled again.
            rangeOfRecurrenceEndAfterSwitch.CheckedChange += RangeOfRecurrenceEndAfterSwitch_CheckedChange;
        }

        /// <summary>
        /// This mirrors the end-by handler with the two roles swapped. Checking end-after enables
        /// the occurrences input and disables the end date picker.
        /// </summary>
        private void RangeOfRecurrenceEndAfterSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // This is the same guard as above, so the two end switches stay mutually exclusive
            // without re-entering each other.
            rangeOfRecurrenceEndBySwitch.CheckedChange -= RangeOfRecurrenceEndBySwitch_CheckedChange;
            // With its handler detached, setting end-by here does not call back into
            // RangeOfRecurrenceEndBySwitch_CheckedChange.
            rangeOfRecurrenceEndBySwitch.Checked = !e.IsChecked;

            rangeOfRecurrenceOccurencesIncrementer.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            rangeOfRecurrenceOccurencesLabel.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            rangeOfRecurrenceEndByDatapicker.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);

            rangeOfRecurrenceEndBySwitch.CheckedChange += RangeOfRecurrenceEndBySwitch_CheckedChange;
        }

        /// <summary>
        /// Checking "the" enables the order, weekday and month spinners and the "of" label, and
        /// disables the fixed date picker. Unchecking does the reverse.
        /// </summary>
        private void YearlyRecurrenceTheSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The paired handler is detached while the opposite switch is set, keeping "on date"
            // and "the Xth weekday" exclusive.
            yearlyRecurrenceOnSwitch.CheckedChange -= YearlyRecurrenceOnSwitch_CheckedChange;
            // The fixed-date switch is always set to the opposite state, so exactly one yearly
            // option is checked after any change through this handler.
            yearlyRecurrenceOnSwitch.Checked = !e.IsChecked;

            yearlyRecurrenceOnDatepicker.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            // The spinners go through EnableDisableSpinner rather than setting Enabled directly,
            // so their displayed items also reflect the new state.
            EnableDisableSpinner(yearlyRecurrenceMonthsSpinner, CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));
            yearlyRecurrenceOfLabel.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            EnableDisableSpinner(yearlyRecurrenceOrderSpinner, CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));
            EnableDisableSpinner(yearlyRecurrenceDaysOfTheWeekSpinner, CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));

            yearlyRecurrenceOnSwitch.CheckedChange += YearlyRecurrenceOnSwitch_CheckedChange;
        }

        /// <summary>
        /// This mirrors YearlyRecurrenceTheSwitch_CheckedChange. Checking the fixed-date option
        /// enables only its date picker.
        /// </summary>
        private void YearlyRecurrenceOnSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            yearlyRecurrenceTheSwitch.CheckedChange -= YearlyRecurrenceTheSwitch_CheckedChange;
            yearlyRecurrenceTheSwitch.Checked = !e.IsChecked;

            // The date picker is enabled exactly when this switch is checked, subject to the
            // editing and license check in CanEdit.
            yearlyRecurrenceOnDatepicker.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            EnableDisableSpinner(yearlyRecurrenceMonthsSpinner, CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));
            yearlyRecurrenceOfLabel.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            EnableDisableSpinner(yearlyRecurrenceOrderSpinner, CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));
            EnableDisableSpinner(yearlyRecurrenceDaysOfTheWeekSpinner, CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));

            yearlyRecurrenceTheSwitch.CheckedChange += YearlyRecurrenceTheSwitch_CheckedChange;
        }

        /// <summary>
        /// The adapter is detached and reattached so the spinner redraws its items with the new
        /// enabled state. The selection is saved first and restored afterward.
        /// </summary>
        private static void EnableDisableSpinner(Spinner spinner, bool enabled)
        {
            // The spinner itself is enabled or disabled first. The adapter round trip below only
            // refreshes how its items are drawn.
            spinner.Enabled = enabled;

            var spinnerAdapter = spinner.Adapter;
            // The position is read before the adapter is cleared, because clearing the adapter
            // drops the current selection.
            var currentPosition = spinner.SelectedItemPosition;
            spinner.Adapter = null;
            spinner.Adapter = spinnerAdapter;
            // None of the spinners passed to this method has an ItemSelected handler, so restoring
            // the selection triggers no further logic.
            spinner.SetSelection(currentPosition);
        }

        /// <summary>
        /// Checking "the" enables the weekday-order controls and their month interval, and disables
        /// the day-of-month controls. Unchecking reverses every one of them.
        /// </summary>
        private void MonthlyRecurrenceTheSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The paired handler is detached so that setting the day switch does not call back
            // into this handler.
            monthlyRecurrenceDaySwitch.CheckedChange -= MonthlyRecurrenceDaySwitch_CheckedChange;
            // The day switch always takes the opposite state, so the two monthly options never end
            // up both on through this handler.
            monthlyRecurrenceDaySwitch.Checked = !e.IsChecked;

            monthlyRecurrenceDayIncrementer.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceOfEveryLabel.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceMonthIncrementer.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceMonthsLabel.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            // This input holds the month interval for the "the Xth weekday" option. It is separate
            // from monthlyRecurrenceMonthIncrementer, which belongs to the day-of-month option.
            monthlyRecurrenceTheMonthsInput.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            EnableDisableSpinner(monthlyRecurrenceOrderSpinner, CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));
            monthlyRecurrenceOfEvery2Label.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceTheMonthsLabel.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            EnableDisableSpinner(monthlyRecurrenceDayOfTheWeekSpinner, CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));

            monthlyRecurrenceDaySwitch.CheckedChange += MonthlyRecurrenceDaySwitch_CheckedChange;
        }

        /// <summary>
        /// This mirrors the "the" handler. Here the partner switch is set after the enabled states
        /// rather than before them.
        /// </summary>
        private void MonthlyRecurrenceDaySwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            monthlyRecurrenceTheSwitch.CheckedChange -= MonthlyRecurrenceTheSwitch_CheckedChange;

            // Checking the day option enables the day number, its month interval and their labels.
            monthlyRecurrenceDayIncrementer.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceOfEveryLabel.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceMonthIncrementer.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceMonthsLabel.Enabled = CanEdit(e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceTheMonthsInput.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            EnableDisableSpinner(monthlyRecurrenceOrderSpinner, CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));
            monthlyRecurrenceOfEvery2Label.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            monthlyRecurrenceTheMonthsLabel.Enabled = CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor);
            EnableDisableSpinner(monthlyRecurrenceDayOfTheWeekSpinner, CanEdit(!e.IsChecked, LicenseManager.LicenseModes.CompleteEditor));

            // Because the partner's handler stays detached until the next line, the order of this
            // assignment relative to the enabled-state lines makes no difference.
            monthlyRecurrenceTheSwitch.Checked = !e.IsChecked;

            monthlyRecurrenceTheSwitch.CheckedChange += MonthlyRecurrenceTheSwitch_CheckedChange;
        }
        
        /// <summary>
        /// Turning one daily option on clears the other. Turning one off does not turn the other
        /// on.
        /// </summary>
        private void DailyRecurrenceDaysSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Only a switch being turned on changes its partner. Both daily switches can therefore
            // end up off, and validation then stores DailyBoxRadioIndex as 0 because it reads only
            // the workdays switch.
            if (e.IsChecked)
            {
                dailyRecurrenceWorkDaysSwitch.CheckedChange -= DailyRecurrenceWorkDaysSwitch_CheckedChange;
                dailyRecurrenceWorkDaysSwitch.Checked = false;
                dailyRecurrenceWorkDaysSwitch.CheckedChange += DailyRecurrenceWorkDaysSwitch_CheckedChange;
            }
        }

        /// <summary>
        /// This mirrors the days handler. Checking workdays clears the days switch without
        /// re-entering this handler.
        /// </summary>
        private void DailyRecurrenceWorkDaysSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                dailyRecurrenceDaysSwitch.CheckedChange -= DailyRecurrenceDaysSwitch_CheckedChange;
                dailyRecurrenceDaysSwitch.Checked = false;
                dailyRecurrenceDaysSwitch.CheckedChange += DailyRecurrenceDaysSwitch_CheckedChange;
            }
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            // The list is cleared before each validation, so pressing OK again does not append a
            // second set of dates.
            _tasksToInsert.Clear();
            // The callback runs only when validation succeeds and the user does not cancel the
            // non-working-day alert. Every error path shows an alert and returns without calling
            // it, which leaves the dialog open.
            ValidateInsertedData(
                callbackIfTrue: () =>
                {
                    // Reset before each attempt, so a true value left over from an earlier edit
                    // does not cause the recurring task to be replaced.
                    _shouldDeleteTask = false;
                    // When editing, existing subtasks are processed first. The new occurrences are
                    // inserted only from the completion callback, and _shouldDeleteTask may be set
                    // along the way.
                    if (!_insertMode)
                        ModifyExistingTask(callback: () => { InsertRecurringSummaryTask(); });
                    else //Insert new Task
                        InsertRecurringSummaryTask();
                });
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Nothing is written back on cancel. The task is only changed inside
            // ModifyExistingTask after the user confirms.
            Dismiss();
        }

        private void DailyRecurrenceLabel_Click(object sender, EventArgs e)
        {
            // Tablet tab handlers. Each one selects its fixed pattern, whatever pattern is
            // currently shown.
            SelectRecurrencePattern(RecurrencePattern.Daily);
        }

        private void WeeklyRecurrenceLabel_Click(object sender, EventArgs e)
        {
            SelectRecurrencePattern(RecurrencePattern.Weekly);
        }

        private void MonthlyRecurrenceLabel_Click(object sender, EventArgs e)
        {
            SelectRecurrencePattern(RecurrencePattern.Monthly);
        }

        private void YearlyRecurrenceLabel_Click(object sender, EventArgs e)
        {
            SelectRecurrencePattern(RecurrencePattern.Yearly);
        }

        /// <summary>
        /// Fills the inputs from the task's recurrence data when there is any, and otherwise from
        /// defaults based on the project range. Because the handlers are already attached, each
        /// Checked assignment also sets the enabled state of the related inputs.
        /// </summary>
        private void SetDefaults()
        {
            // The project calendar is the fallback for "None" and for the project's own calendar
            // when checking working days.
            _projectCalendar = AppActivity.MPPFile.GetProjectCalendar();

            // The edit branch is taken only when a task with RecurringTask data was passed in.
            // Insert mode, or a task without recurrence data, gets the defaults.
            if (_task != null && _task.RecurringTask != null)
            {
                var recurring = _task.RecurringTask;
                taskName.Text = _task.Name;
                // DurationType is stored as a numeric string (validation writes
                // TypeAsInt.ToString()), so int.Parse reads it back. A non-numeric value throws a
                // FormatException.
                var duration = new MPPDuration(AppActivity.MPPFile, recurring.Duration, int.Parse(recurring.DurationType));
                // Edited durations step by a quarter unit.
                taskDuration.IncrementerDecrementerValue = 0.25d;
                // The stored duration is shown in the unit recorded for it, so a value of 2 in
                // days appears as 2 with the days unit selected.
                taskDuration.Value = (double)duration.Duration;
                // The duration type is used directly as a spinner position. This relies on the
                // type order matching the unit adapter order.
                taskDurationUnit.SetSelection((int)duration.Type);
                // The stored RecurranceType is cast to the enum, so the enum values must match the
                // stored numbers.
                SelectRecurrencePattern((RecurrencePattern)recurring.RecurranceType);

                // A stored interval outside 1 to 12 leaves the incrementer untouched, including
                // its limits. The same applies to every range check that follows.
                if (recurring.DailyBoxComboIndex >= 1 && recurring.DailyBoxComboIndex <= 12)
                {
                    dailyRecurrenceEveryInput.MIN = 1;
                    dailyRecurrenceEveryInput.MAX = 12;
                    dailyRecurrenceEveryInput.IncrementerDecrementerValue = 1;
                    dailyRecurrenceEveryInput.Value = recurring.DailyBoxComboIndex;
                }

                // Radio index 1 selects workdays and 0 selects days. Any other value leaves both
                // switches as they are.
                if (recurring.DailyBoxRadioIndex == 1)
                {
                    dailyRecurrenceWorkDaysSwitch.Checked = true;
                }

                if (recurring.DailyBoxRadioIndex == 0)
                {
                    dailyRecurrenceDaysSwitch.Checked = true;
                }

                // The weekly interval gets double limits, because this input is the double
                // incrementer.
                if (recurring.WeeklyBoxComboIndex >= 1 && recurring.WeeklyBoxComboIndex <= 12)
                {
                    weeklyRecurrenceEveryInput.MIN = 1d;
                    weeklyRecurrenceEveryInput.MAX = 12d;
                    weeklyRecurrenceEveryInput.IncrementerDecrementerValue = 1d;
                    weeklyRecurrenceEveryInput.Value = recurring.WeeklyBoxComboIndex;
                }

                // WeeklyBoxDayOfWeekIndex is a seven-character string of '0' and '1', Sunday
                // first. This is the same order that ValidateInsertedData writes it in. A string
                // shorter than seven characters throws here.
                char[] vals = recurring.WeeklyBoxDayOfWeekIndex.ToCharArray();
                // Each character is compared with "1", so any other character reads as unchecked.
                // For example, "0100010" checks Monday and Friday.
                weeklyRecurrenceSundaySwitch.Checked = vals[0].ToString() == "1";
                weeklyRecurrenceMondaySwitch.Checked = vals[1].ToString() == "1";
                weeklyRecurrenceTuesdaySwitch.Checked = vals[2].ToString() == "1";
                weeklyRecurrenceWednesdaySwitch.Checked = vals[3].ToString() == "1";
                weeklyRecurrenceThursdaySwitch.Checked = vals[4].ToString() == "1";
                weeklyRecurrenceFridaySwitch.Checked = vals[5].ToString() == "1";
                weeklyRecurrenceSaturdaySwitch.Checked = vals[6].ToString() == "1";

                // Index 0 selects the day-of-month option and 1 selects "the Xth weekday",
                // matching what validation writes.
                if (recurring.MonthlyBoxRadioIndex == 0)
                {
                    monthlyRecurrenceDaySwitch.Checked = true;
                }

                if (recurring.MonthlyBoxRadioIndex == 1)
                {
                    monthlyRecurrenceTheSwitch.Checked = true;
                }

                // Day numbers up to 31 are accepted even though shorter months have fewer days.
                // The generation loops clamp those to the month's last day.
                if (recurring.MonthlyBoxDayIndex >= 1 && recurring.MonthlyBoxDayIndex <= 31)
                {
                    monthlyRecurrenceDayIncrementer.MIN = 1;
                    monthlyRecurrenceDayIncrementer.MAX = 31;
                    monthlyRecurrenceDayIncrementer.IncrementerDecrementerValue = 1;
                    monthlyRecurrenceDayIncrementer.Value = recurring.MonthlyBoxDayIndex;
                } 

                if (recurring.MonthlyBoxTopRadioFrequencyComboIndex >= 1 && recurring.MonthlyBoxTopRadioFrequencyComboIndex <= 12)
                {
                    monthlyRecurrenceMonthIncrementer.MIN = 1;
                    monthlyRecurrenceMonthIncrementer.MAX = 12;
                    monthlyRecurrenceMonthIncrementer.IncrementerDecrementerValue = 1;
                    monthlyRecurrenceMonthIncrementer.Value = recurring.MonthlyBoxTopRadioFrequencyComboIndex;
                }

                if (recurring.MonthlyBoxBottomRadioFrequencyComboIndex >= 1 && recurring.MonthlyBoxBottomRadioFrequencyComboIndex <= 12)
                {
                    monthlyRecurrenceTheMonthsInput.MIN = 1;
                    monthlyRecurrenceTheMonthsInput.MAX = 12;
                    monthlyRecurrenceTheMonthsInput.IncrementerDecrementerValue = 1;
                    monthlyRecurrenceTheMonthsInput.Value = recurring.MonthlyBoxBottomRadioFrequencyComboIndex;
                }

                // The order and weekday spinners are set back from the stored values, undoing the
                // mapping of ValidateInsertedData (weekday: Monday-first position, DayOfWeek value).
                monthlyRecurrenceOrderSpinner.SetSelection(recurring.MonthlyBoxFirstLastComboIndex - 1);
                // Converts a DayOfWeek number to a Monday-first position. Stored 0 (Sunday) gives
                // (0+6)%7 = 6, Sunday's position, and stored 1 (Monday) gives 0.
                monthlyRecurrenceDayOfTheWeekSpinner.SetSelection((recurring.MonthlyBoxDayComboIndex + 6) % 7);

                // The yearly picker gets the date format only here, in the edit branch.
                yearlyRecurrenceOnDatepicker.Format = _dateFormat;

                // Index 1 selects the fixed-date option and 0 selects "the Xth weekday of a
                // month", matching validation.
                if (recurring.YearlyBoxRadioIndex == 1)
                {
                    yearlyRecurrenceOnSwitch.Checked = true;
                }

                if (recurring.YearlyBoxRadioIndex == 0)
                {
                    yearlyRecurrenceTheSwitch.Checked = true;
                }

                yearlyRecurrenceOnDatepicker.DateTime = recurring.YearlyBoxDate;
                yearlyRecurrenceOrderSpinner.SetSelection(recurring.YearlyBoxFirstLastComboIndex - 1);
                yearlyRecurrenceDaysOfTheWeekSpinner.SetSelection((recurring.YearlyBoxDayComboIndex + 6) % 7);
                // A stored month of 1 to 12 maps back to positions 0 to 11.
                yearlyRecurrenceMonthsSpinner.SetSelection(recurring.YearlyBoxMonthComboIndex - 1);
                // The stored start and finish dates go back into the range pickers whichever end
                // mode is active.
                rangeOfRecurrenceStartDatapicker.DateTime = recurring.StartDate;
                rangeOfRecurrenceEndByDatapicker.DateTime = recurring.FinishDate;

                // LengthRadioIndex 1 turns end-by on and 0 turns end-after on. Each switch's
                // handler turns the other off.
                if (recurring.LengthRadioIndex == 1)
                {
                    rangeOfRecurrenceEndBySwitch.Checked = true;
                }
                if (recurring.LengthRadioIndex == 0)
                {
                    rangeOfRecurrenceEndAfterSwitch.Checked = true;
                }

                // Stored counts from 0 to 200 are accepted, while the incrementer itself is
                // limited to 1 to 200.
                if (recurring.NumberOfOccurrences >= 0 && recurring.NumberOfOccurrences <= 200)
                {
                    rangeOfRecurrenceOccurencesIncrementer.MIN = 1;
                    rangeOfRecurrenceOccurencesIncrementer.MAX = 200;
                    rangeOfRecurrenceOccurencesIncrementer.IncrementerDecrementerValue = 1;
                    rangeOfRecurrenceOccurencesIncrementer.Value = recurring.NumberOfOccurrences;
                }

                // IndexOf returns -1 for a calendar name that is not in the list, and the lookup
                // then falls back to "None" at index 0.
                var spinnerPosition = _calendarsList.IndexOf(recurring.CalendarName);

                if (spinnerPosition == -1)
                    spinnerPosition = _calendarsList.IndexOf("None");

                calendarSpinner.SetSelection(spinnerPosition);
            }
            else
            {
                // A new recurring task defaults to a duration of "1", the project range as start
                // and end, end-by mode, and the weekly pattern.
                var duration = new MPPDuration(AppActivity.MPPFile, "1", false);
                // New tasks get a 0 to 100000 range with a step of 1, unlike the quarter-unit step
                // used when editing.
                taskDuration.MIN = 0d;
                taskDuration.MAX = 100000d;
                taskDuration.IncrementerDecrementerValue = 1;
                taskDuration.Value = (double)duration.Duration;
                taskDurationUnit.SetSelection((int)duration.Type);

                // The range pickers start at the project header's start and finish dates.
                rangeOfRecurrenceStartDatapicker.DateTime = AppActivity.MPPFile.ProjectHeader.StartDate;
                rangeOfRecurrenceEndByDatapicker.DateTime = AppActivity.MPPFile.ProjectHeader.FinishDate;

                rangeOfRecurrenceOccurencesIncrementer.MIN = 1;
                rangeOfRecurrenceOccurencesIncrementer.MAX = 200;
                rangeOfRecurrenceOccurencesIncrementer.IncrementerDecrementerValue = 1;
                // The occurrence count starts at 1, although it only takes effect if the user
                // switches to end-after.
                rangeOfRecurrenceOccurencesIncrementer.Value = 1;

                // "None" is always at index 0, so this selects the first spinner entry.
                calendarSpinner.SetSelection(_calendarsList.IndexOf("None"));
                // Its handler turns end-after off, enables the end date picker and disables the
                // occurrence count.
                rangeOfRecurrenceEndBySwitch.Checked = true;
                // The weekly layout is shown, and on phones the spinner is set to position 1.
                SelectRecurrencePattern(RecurrencePattern.Weekly);

                #region DailyDefaultValues
                dailyRecurrenceEveryInput.MIN = 1;
                dailyRecurrenceEveryInput.MAX = 12;
                dailyRecurrenceEveryInput.IncrementerDecrementerValue = 1;
                dailyRecurrenceEveryInput.Value = 1;
                // Checking workdays fires its handler, which clears the days switch.
                dailyRecurrenceWorkDaysSwitch.Checked = true;
                #endregion

                #region WeeklyDefaultValues
                weeklyRecurrenceEveryInput.MIN = 1d;
                weeklyRecurrenceEveryInput.MAX = 12d;
                weeklyRecurrenceEveryInput.IncrementerDecrementerValue = 1d;
                weeklyRecurrenceEveryInput.Value = 1d;
                // No weekday is preselected. A new weekly task therefore fails validation until at
                // least one day is checked.
                weeklyRecurrenceSundaySwitch.Checked = false;
                weeklyRecurrenceMondaySwitch.Checked = false;
                weeklyRecurrenceTuesdaySwitch.Checked = false;
                weeklyRecurrenceWednesdaySwitch.Checked = false;
                weeklyRecurrenceThursdaySwitch.Checked = false;
                weeklyRecurrenceFridaySwitch.Checked = false;
                weeklyRecurrenceSaturdaySwitch.Checked = false;
                #endregion

                #region MonthlyDefaultValues
                monthlyRecurrenceDayIncrementer.MIN = 1;
                monthlyRecurrenceDayIncrementer.MAX = 31;
                monthlyRecurrenceDayIncrementer.IncrementerDecrementerValue = 1;
                monthlyRecurrenceDayIncrementer.Value = 1;

                monthlyRecurrenceMonthIncrementer.MIN = 1;
                monthlyRecurrenceMonthIncrementer.MAX = 12;
                monthlyRecurrenceMonthIncrementer.IncrementerDecrementerValue = 1;
                monthlyRecurrenceMonthIncrementer.Value = 1;

                monthlyRecurrenceTheMonthsInput.MIN = 1;
                monthlyRecurrenceTheMonthsInput.MAX = 12;
                monthlyRecurrenceTheMonthsInput.IncrementerDecrementerValue = 1;
                monthlyRecurrenceTheMonthsInput.Value = 1;

                // Its handler turns "the" off and enables only the day-of-month controls.
                monthlyRecurrenceDaySwitch.Checked = true;                
                #endregion

                #region YearlyDefaultValues
                // The yearly date defaults to the start of the range.
                yearlyRecurrenceOnDatepicker.DateTime = rangeOfRecurrenceStartDatapicker.DateTime;
                // Its handler turns "the" off and disables the spinners of the "the Xth weekday"
                // option.
                yearlyRecurrenceOnSwitch.Checked = true;
                #endregion
            }
        }

        /// <summary>
        /// Records the pattern, updates the look of whichever selector the device uses, and makes
        /// only the matching layout visible. Validation reads _currentRecurrencePattern, not the
        /// visible layout.
        /// </summary>
        private void SelectRecurrencePattern(RecurrencePattern pattern)
        {
            _currentRecurrencePattern = pattern;

            // On tablets every tab is first reset to its unselected look, and only the selected
            // tab is then highlighted below.
            if (Application.IsTablet)
            {
                // The daily tab's unselected look (no background, primaryDark text) differs from
                // the other three tabs, which use white text on the tab background drawable.
                dailyRecurrenceLabel.Background = null;
                dailyRecurrenceLabel.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(Activity, Resource.Color.colorPrimaryDark));

                weeklyRecurrenceLabel.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(Activity, Resource.Color.white));
                weeklyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.RecurrenceTabBackground);

                monthlyRecurrenceLabel.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(Activity, Resource.Color.white));
                monthlyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.RecurrenceTabBackground);

                yearlyRecurrenceLabel.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(Activity, Resource.Color.white));
                yearlyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.RecurrenceTabBackground);
            }
            else
            {
                // If this SetSelection raises ItemSelected, the handler maps the position back to
                // this same pattern, so the repeat call changes nothing.
                switch (pattern)
                {
                    case RecurrencePattern.Daily:
                        // On phones the spinner position follows the pattern. Positions 0 to 3
                        // must match the order of the adapter items in SetLanguage.
                        recurrencePatternSpinner.SetSelection(0);
                        break;

                    case RecurrencePattern.Weekly:
                        recurrencePatternSpinner.SetSelection(1);
                        break;

                    case RecurrencePattern.Monthly:
                        recurrencePatternSpinner.SetSelection(2);
                        break;

                    case RecurrencePattern.Yearly:
                        recurrencePatternSpinner.SetSelection(3);
                        break;
                }
            }

            // Only the layout for the selected pattern stays visible. The other three are hidden.
            switch (pattern)
            {
                case RecurrencePattern.Daily:
                    // The selected daily tab gets white text on the selected drawable.
                    if (Application.IsTablet)
                    {
                        dailyRecurrenceLabel.SetTextColor(Color.White);
                        dailyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.RecurrenceTabBackgroundSelected);
                    }
                    weeklyRecurrenceLayout.Visibility = ViewStates.Gone;
                    monthlyRecurrenceLayout.Visibility = ViewStates.Gone;
                    yearlyRecurrenceLayout.Visibility = ViewStates.Gone;
                    dailyRecurrenceLayout.Visibility = ViewStates.Visible;
                    break;

                case RecurrencePattern.Weekly:
                    if (Application.IsTablet)
                    {
                        // The weekly and monthly tabs are highlighted with a solid primaryDark
                        // background color. The daily and yearly tabs use selected drawables
                        // instead.
                        weeklyRecurrenceLabel.SetBackgroundColor(AppActivity.GetColorFromInteger(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.colorPrimaryDark)));
                        weeklyRecurrenceLabel.SetTextColor(Color.White);
                    }
                    dailyRecurrenceLayout.Visibility = ViewStates.Gone;
                    monthlyRecurrenceLayout.Visibility = ViewStates.Gone;
                    yearlyRecurrenceLayout.Visibility = ViewStates.Gone;
                    weeklyRecurrenceLayout.Visibility = ViewStates.Visible;
                    break;

                case RecurrencePattern.Monthly:
                    if (Application.IsTablet)
                    {
                        monthlyRecurrenceLabel.SetBackgroundColor(AppActivity.GetColorFromInteger(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.colorPrimaryDark)));
                        monthlyRecurrenceLabel.SetTextColor(Color.White);
                    }
                    dailyRecurrenceLayout.Visibility = ViewStates.Gone;
                    weeklyRecurrenceLayout.Visibility = ViewStates.Gone;
                    yearlyRecurrenceLayout.Visibility = ViewStates.Gone;
                    monthlyRecurrenceLayout.Visibility = ViewStates.Visible;
                    break;

                case RecurrencePattern.Yearly:
                    if (Application.IsTablet)
                    {
                        // The yearly tab has its own selected drawable, separate from the daily
                        // one.
                        yearlyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.RecurrenceTabBackgroundSelectedYearly);
                        yearlyRecurrenceLabel.SetTextColor(Color.White);
                    }
                    dailyRecurrenceLayout.Visibility = ViewStates.Gone;
                    monthlyRecurrenceLayout.Visibility = ViewStates.Gone;
                    weeklyRecurrenceLayout.Visibility = ViewStates.Gone;
                    yearlyRecurrenceLayout.Visibility = ViewStates.Visible;
                    break;
            }
        }

        /// <summary>
        /// Builds _recurringInfo from the inputs, generates the occurrence dates into
        /// _tasksToInsert for the active pattern and end mode, and counts those that fall on
        /// non-working days. It invokes callbackIfTrue only when at least one date exists and
        /// either every date is a working day or the user picks OK or No in the alert.
        /// </summary>
        private void ValidateInsertedData(Action callbackIfTrue)
        {
            #region Validation Range of recurrence - Occurrences
            // The end-by switch alone decides the mode. When it is off, the occurrence count
            // drives generation and the end date is ignored.
            bool endByMode = rangeOfRecurrenceEndBySwitch.Checked;
            var start = rangeOfRecurrenceStartDatapicker.DateTime;
            var end = rangeOfRecurrenceEndByDatapicker.DateTime;
            // The occurrences value is parsed through MPPDuration, and only its numeric Duration
            // is used as the count.
            var occurrences = new MPPDuration(AppActivity.MPPFile, rangeOfRecurrenceOccurencesIncrementer.Value.ToString(), null).Duration;
            // Counts the generated dates that are not working dates in taskCalendar. A non-zero
            // count leads to the three-choice alert.
            int rescheduleCount = 0;
            #endregion
            // Fill Recurrence Info
            _recurringInfo = new RecurringTask(AppActivity.MPPFile)
            {
                StartDate = start,
                FinishDate = end,
                LengthRadioIndex = endByMode ? 1 : 0,
                NumberOfOccurrences = (int)occurrences,
                RecurranceType = (int)_currentRecurrencePattern,
                CalendarName = (string)calendarSpinner.SelectedItem
            };

            // The spinner list has "None" inserted at index 0 in front of the base calendar names.
            // Subtracting 1 from the position therefore gives the index into BaseCalendars. This
            // only holds while _calendarsList is built in BaseCalendars order. "None" and the
            // project calendar's own name both fall back to _projectCalendar.
            MPXCalendar taskCalendar = (_recurringInfo.CalendarName != _projectCalendar.Name)
                && _recurringInfo.CalendarName.ToLower() != "none"
                ? (MPXCalendar)AppActivity.MPPFile.BaseCalendars.ElementAt(calendarSpinner.SelectedItemPosition - 1)
                : _projectCalendar;

            // The value and unit are joined into one string that MPPDuration parses. For example,
            // 2 with "days" selected becomes "2" followed by the localized day unit.
            var durationFromFields = taskDuration.Value + GetDurationTypeAsString(taskDurationUnit.SelectedItemPosition, (string)taskDurationUnit.SelectedItem);
            // MPPDuration parses the combined value and unit text. Its MppValue and TypeAsInt are
            // stored below.
            var duration = new MPPDuration(AppActivity.MPPFile, durationFromFields, null);
            
            // The duration value is cast to int before it is stored. The type is stored as a
            // string, which SetDefaults later reads back with int.Parse.
            _recurringInfo.Duration = (int)duration.MppValue;
            _recurringInfo.DurationType = duration.TypeAsInt.ToString();
            // Every interval value goes through MPPDuration and is cast to int, which drops any
            // fraction. For example, 2.0 becomes 2.
            var everyDaily = (int)new MPPDuration(AppActivity.MPPFile, dailyRecurrenceEveryInput.Value.ToString(), null).Duration;
            // Zero is replaced by 1, so the modulo steps below never divide by zero. Every "every
            // N" field follows the same rule.
            _recurringInfo.DailyBoxComboIndex = everyDaily == 0 ? 1 : everyDaily;
            // Only the workdays switch is read, so both daily switches being off stores 0, the
            // plain "every N days" option.
            _recurringInfo.DailyBoxRadioIndex = dailyRecurrenceWorkDaysSwitch.Checked ? 1 : 0;
            var weeklyEvery = (int)new MPPDuration(AppActivity.MPPFile, weeklyRecurrenceEveryInput.Value.ToString(), null).Duration;
            _recurringInfo.WeeklyBoxComboIndex = weeklyEvery == 0 ? 1 : weeklyEvery;
            string checkedDays = "";
            // This dictionary is used as a set of DayOfWeek values stored as bytes. The weekly
            // loops test each candidate's DayOfWeek against it, and no key can be added twice
            // because each switch is checked once.
            Dictionary<byte, bool> weekWeeklyRecurrenceDays = new Dictionary<byte, bool>();
            if (weeklyRecurrenceSundaySwitch.Checked)
                weekWeeklyRecurrenceDays.Add((byte)DayOfWeek.Sunday, true);
            if (weeklyRecurrenceMondaySwitch.Checked)
                weekWeeklyRecurrenceDays.Add((byte)DayOfWeek.Monday, true);
            if (weeklyRecurrenceTuesdaySwitch.Checked)
                weekWeeklyRecurrenceDays.Add((byte)DayOfWeek.Tuesday, true);
            if (weeklyRecurrenceWednesdaySwitch.Checked)
                weekWeeklyRecurrenceDays.Add((byte)DayOfWeek.Wednesday, true);
            if (weeklyRecurrenceThursdaySwitch.Checked)
                weekWeeklyRecurrenceDays.Add((byte)DayOfWeek.Thursday, true);
            if (weeklyRecurrenceFridaySwitch.Checked)
                weekWeeklyRecurrenceDays.Add((byte)DayOfWeek.Friday, true);
            if (weeklyRecurrenceSaturdaySwitch.Checked)
                weekWeeklyRecurrenceDays.Add((byte)DayOfWeek.Saturday, true);

            // This builds the day mask in Sunday-to-Saturday order, the same order SetDefaults
            // reads it back in. For example, only Monday and Friday checked gives "0100010".
            checkedDays += weeklyRecurrenceSundaySwitch.Checked ? "1" : "0";
            checkedDays += weeklyRecurrenceMondaySwitch.Checked ? "1" : "0";
            checkedDays += weeklyRecurrenceTuesdaySwitch.Checked ? "1" : "0";
            checkedDays += weeklyRecurrenceWednesdaySwitch.Checked ? "1" : "0";
            checkedDays += weeklyRecurrenceThursdaySwitch.Checked ? "1" : "0";
            checkedDays += weeklyRecurrenceFridaySwitch.Checked ? "1" : "0";
            checkedDays += weeklyRecurrenceSaturdaySwitch.Checked ? "1" : "0";
            // A single builder serves whichever alert this method shows. Each path shows at most
            // one alert and then returns.
            var alert = new AlertDialog.Builder(Activity);

            // Only the weekly pattern checks the mask. The other patterns ignore the weekday
            // switches.
            if (_currentRecurrencePattern == RecurrencePattern.Weekly)
            {
                // The weekly pattern needs at least one day. With none checked, the weekly loops
                // would never add a date.
                if (weekWeeklyRecurrenceDays.Count == 0)
                {
                    // Translated messages contain a literal backslash-n, which is replaced with a
                    // real line break before display. The other alerts in this class do the same.
                    alert.SetMessage(AppActivity.Internationalize("kRecurring_No_Day_Selected").Replace("\\n", "\n"))
                        .SetPositiveButton(AppActivity.Internationalize("kOK"), (a, b) => { })
                        .Create()
                        .Show();
                    // Returning here leaves _tasksToInsert empty and skips the callback, so the
                    // dialog stays open for correction.
                    return;
                }
            }

            // The mask is stored only after the weekly check has passed, so an empty mask is never
            // saved for a weekly task.
            _recurringInfo.WeeklyBoxDayOfWeekIndex = checkedDays;
            // A checked day switch stores 0 and anything else stores 1, matching the indexes
            // SetDefaults reads back.
            _recurringInfo.MonthlyBoxRadioIndex = monthlyRecurrenceDaySwitch.Checked ? 0 : 1;
            var monthlyEvery = (int)new MPPDuration(AppActivity.MPPFile, monthlyRecurrenceDayIncrementer.Value.ToString(), null).Duration;
            // Like the other interval fields, a day value of 0 is stored as 1.
            _recurringInfo.MonthlyBoxDayIndex = monthlyEvery == 0 ? 1 : monthlyEvery;
            var monthlyOf = (int)new MPPDuration(AppActivity.MPPFile, monthlyRecurrenceMonthIncrementer.Value.ToString(), null).Duration;
            _recurringInfo.MonthlyBoxTopRadioFrequencyComboIndex = monthlyOf == 0 ? 1 : monthlyOf;
            // Positions 0 to 4 of the order spinner map to 1 to 5. The last position is the "last"
            // entry in occurrencesList, so 5 means the last matching weekday of the month.
            _recurringInfo.MonthlyBoxFirstLastComboIndex = monthlyRecurrenceOrderSpinner.SelectedItemPosition + 1;
            var monthlyXMonthsOf = (int)new MPPDuration(AppActivity.MPPFile, monthlyRecurrenceTheMonthsInput.Value.ToString(), null).Duration;
            _recurringInfo.MonthlyBoxBottomRadioFrequencyComboIndex = monthlyXMonthsOf == 0 ? 1 : monthlyXMonthsOf;
            // The day spinner lists Monday first, but this field uses System.DayOfWeek numbering,
            // where Sunday is 0. Adding 1 and taking the result modulo 7 converts between them.
            // Monday at position 0 becomes 1, Saturday at position 5 becomes 6, and Sunday at
            // position 6 becomes 0. If the order of daysOfTheWeek in SetLanguage changes, this
            // mapping must change with it.
            _recurringInfo.MonthlyBoxDayComboIndex = (monthlyRecurrenceDayOfTheWeekSpinner.SelectedItemPosition + 1) % 7;
            // A checked "the" switch stores 0, and anything else stores 1 (fixed date).
            // SetDefaults reads these back the same way.
            _recurringInfo.YearlyBoxRadioIndex = yearlyRecurrenceTheSwitch.Checked ? 0 : 1;
            // The full date is stored, but only its month and day are used when occurrences are
            // generated.
            _recurringInfo.YearlyBoxDate = yearlyRecurrenceOnDatepicker.DateTime;
            _recurringInfo.YearlyBoxFirstLastComboIndex = yearlyRecurrenceOrderSpinner.SelectedItemPosition + 1;
            // This uses the same Monday-first to DayOfWeek conversion as the monthly field. Sunday
            // at position 6 becomes 0, and Monday at position 0 becomes 1.
            _recurringInfo.YearlyBoxDayComboIndex = (yearlyRecurrenceDaysOfTheWeekSpinner.SelectedItemPosition + 1) % 7;
            // Position plus 1 gives a month number from 1 to 12, used directly as the month
            // argument of new DateTime below.
            _recurringInfo.YearlyBoxMonthComboIndex = yearlyRecurrenceMonthsSpinner.SelectedItemPosition + 1;           
            // The cursor starts at the range start. Each pattern block below runs only for the
            // current pattern, so only one loop advances it.
            DateTime currentDate = start;

            if (endByMode)
            {
                // In end-by mode an end date earlier than the start date is rejected before any
                // dates are generated.
                if (DateTime.Compare(end, start) < 0)
                {
                    alert.SetMessage(AppActivity.Internationalize("kRecurring_End_Date_Error").Replace("\\n", "\n"))
                        .SetPositiveButton(AppActivity.Internationalize("kOK"), (a, b) => { })
                        .Create()
                        .Show();
                    return;
                }

                #region End By Mode
                if (_currentRecurrencePattern == RecurrencePattern.Daily)
                {
                    // Counts the candidate days visited since the start (only working days in
                    // workdays mode), so that iterator % everyDaily == 0 keeps every Nth
                    // candidate.
                    int iterator = 0;

                    // In workdays mode a start date on a non-working day moves forward to the
                    // first working date before any occurrence is added.
                    if (_recurringInfo.DailyBoxRadioIndex == 1)
                        currentDate = taskCalendar.getNextWorkingDate(currentDate);

                    // This loop compares full DateTime values, time of day included, while the
                    // weekly loop compares only the date parts.
                    while (DateTime.Compare(currentDate, end) <= 0)
                    {
                        // With an interval of 1, every candidate date is taken and the modulo
                        // counter is skipped. Larger intervals keep every Nth candidate. For
                        // example, every 3 days from the 1st gives the 1st, 4th and 7th.
                        if (everyDaily == 1)
                        {
                            // Dates that fall on non-working days are still added. They are only
                            // counted, so the user can be warned before the occurrences are
                            // inserted.
                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);

                            // In workdays mode the next candidate jumps to the next working date
                            // of the task calendar. Non-working days are then never counted toward
                            // the interval.
                            currentDate = _recurringInfo.DailyBoxRadioIndex == 1 ? taskCalendar.getNextWorkingDate(currentDate.AddDays(1)) : currentDate.AddDays(1);
                            // continue skips the modulo path, so the interval-1 case never touches
                            // iterator.
                            continue;
                        }

                        // Tracing every 2 workdays from a Monday on a Monday-to-Friday calendar:
                        // Monday (0) is kept, Wednesday (2) kept, Friday (4) kept, the next Monday
                        // (5) skipped and Tuesday (6) kept.
                        if (iterator % everyDaily == 0)
                        {
                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                        }
                        // The step is the same as in the interval-1 case. iterator then advances
                        // once per candidate whether it was kept or not.
                        currentDate = _recurringInfo.DailyBoxRadioIndex == 1 ? taskCalendar.getNextWorkingDate(currentDate.AddDays(1)) : currentDate.AddDays(1);
                        iterator++;
                    }
                }

                if (_currentRecurrencePattern == RecurrencePattern.Weekly)
                {
                    int iterator = 0;
                    // Stays true until the first selected weekday is added. Until then, week
                    // boundaries do not advance the counter.
                    bool fillFirstWeek = true;

                    // Only the date parts are compared, so a time of day on the end date does not
                    // drop the last day.
                    while (DateTime.Compare(currentDate.Date, end.Date) <= 0)
                    {
                        // Assuming InSameWeek starts weeks on Sunday, every 2 weeks on Monday from
                        // Monday the 1st adds the 1st. The counter becomes 1 at Sunday the 7th and
                        // 2 at Sunday the 14th, so the next date added is Monday the 15th.
                        if (weeklyEvery == 1 || iterator % weeklyEvery == 0)
                        {
                            // The cast to byte matches the keys of weekWeeklyRecurrenceDays, which
                            // were added as DayOfWeek values cast to byte.
                            if (weekWeeklyRecurrenceDays.ContainsKey((byte)currentDate.DayOfWeek))
                            {
                                if (!taskCalendar.isWorkingDate(currentDate))
                                    rescheduleCount++;

                                _tasksToInsert.Add(currentDate);
                                fillFirstWeek = false;
                            }
                        }

                        // The week counter only begins to advance once a selected day has been
                        // added. A partial first week with no selected day left therefore does not
                        // use up one of the "every N weeks" cycles. For example, every 2 weeks on
                        // Monday, starting on a Wednesday, makes the next Monday the first
                        // occurrence.
                        if (weeklyEvery > 1 && !fillFirstWeek)
                        {
                            var nextDate = currentDate.AddDays(1);
                            // The counter advances each time the next day starts a new week, as
                            // MPPUtility.InSameWeek decides. Occurrences then fall only in weeks
                            // where the counter is divisible by weeklyEvery.
                            if (!MPPUtility.InSameWeek(currentDate, nextDate))
                                iterator++;
                        }

                        // The weekly loop always steps one day at a time and never jumps, so every
                        // day up to the end date is examined.
                        currentDate = currentDate.AddDays(1);
                    }
                }

                if (_currentRecurrencePattern == RecurrencePattern.Monthly)
                {
                    int iterator = 0;
                    // weekDayValue uses DayOfWeek numbering (Sunday is 0) and firstlast is 1 to 5.
                    // Both are passed to GetXthDayOfWeekInMonth for each month.
                    int weekDayValue = _recurringInfo.MonthlyBoxDayComboIndex;
                    int firstlast = _recurringInfo.MonthlyBoxFirstLastComboIndex;

                    // The loop compares full DateTime values, but the checks inside compare dates
                    // only and break out once a candidate passes the end.
                    while (DateTime.Compare(currentDate, end) <= 0)
                    {
                        // Radio index 0 is the day-of-month option. Every other value goes to the
                        // "the Xth weekday" code after this block.
                        if (_recurringInfo.MonthlyBoxRadioIndex == 0) //mon dia
                        {
                            try
                            {
                                // If the chosen day does not exist in this month, the DateTime
                                // constructor throws. The catch then clamps to the month's last
                                // day. For example, day 31 in April becomes April 30, and day 30
                                // in February 2023 becomes February 28.
                                currentDate = new DateTime(currentDate.Year, currentDate.Month, _recurringInfo.MonthlyBoxDayIndex);
                            }
                            catch
                            {
                                currentDate = new DateTime(currentDate.Year, currentDate.Month, DateTime.DaysInMonth(currentDate.Year, currentDate.Month));
                            }
                            
                            // A candidate before the start is skipped without counting toward the
                            // interval. For example, with a start of 20 March and day 15, 15 March
                            // is skipped and the next pass tries 15 April.
                            if (DateTime.Compare(currentDate.Date, start.Date) < 0)
                            {
                                currentDate = new DateTime(currentDate.Year, currentDate.Month, 1).AddMonths(1);
                                continue;
                            }

                            // Because the candidate can move ahead of the loop's cursor check,
                            // this break is what ends the loop for the day-of-month option.
                            if (DateTime.Compare(currentDate.Date, end.Date) > 0)
                                break;

                            if (monthlyOf == 1)
                            {
                                if (!taskCalendar.isWorkingDate(currentDate))
                                    rescheduleCount++;

                                _tasksToInsert.Add(currentDate);

                            } else
                            {
                                // iterator counts months from the first one on or after the start.
                                // With an interval of 3 starting in January, January, April and
                                // July are added, and February, March, May and June are skipped.
                                if (iterator % monthlyOf == 0)
                                {
                                    if (!taskCalendar.isWorkingDate(currentDate))
                                        rescheduleCount++;

                                    _tasksToInsert.Add(currentDate);
                                }
                                iterator++;
                            }

                            // The step to the next month starts from the first of the month.
                            // Stepping from the clamped date would carry the clamp forward. For
                            // example, January 31 plus one month is February 28, but starting from
                            // February 1 keeps every month at day 1 before the day is set again.
                            var next = new DateTime(currentDate.Year, currentDate.Month, 1);
                            currentDate = next.AddMonths(1);

                            continue;
                        }

                        // The candidate for this month is the date that GetXthDayOfWeekInMonth
                        // returns for the order, the weekday and the month of currentDate.
                        currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, currentDate);
                        // The Xth weekday of the start month can fall before the start date. In
                        // that case the first occurrence moves to the same Xth weekday of the
                        // following month. For example, a start of 20 March with "first Monday"
                        // skips to the first Monday of April.
                        if(DateTime.Compare(currentDate.Date, start.Date) < 0)
                        {
                            var next = new DateTime(currentDate.Year, currentDate.Month, 1);
                            var nextDate = next.AddMonths(1);
                            currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, nextDate);
                        }

                        // A candidate past the end stops generation for the "the Xth weekday"
                        // option.
                        if (DateTime.Compare(currentDate.Date, end.Date) > 0)
                            break;

                        // This option uses monthlyXMonthsOf, its own interval from the lower
                        // input, and not the day-of-month interval monthlyOf.
                        if (monthlyXMonthsOf == 1)
                        {
                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                        }
                        else
                        {
                            if (iterator % monthlyXMonthsOf == 0)
                            {
                                if (!taskCalendar.isWorkingDate(currentDate))
                                    rescheduleCount++;

                                _tasksToInsert.Add(currentDate);
                            }
                            iterator++;
                        }

                        // The cursor moves to the first of the next month, so the next search runs
                        // in that month.
                        var next2 = new DateTime(currentDate.Year, currentDate.Month, 1);
                        currentDate = next2.AddMonths(1);
                    }
                }

                if (_currentRecurrencePattern == RecurrencePattern.Yearly)
                {
                    var weekDayValue = _recurringInfo.YearlyBoxDayComboIndex;
                    var firstlast = _recurringInfo.YearlyBoxFirstLastComboIndex;
                    // The month number from 1 to 12. Only the "the Xth weekday" option uses it,
                    // while the fixed-date option takes its month from YearlyBoxDate.
                    var month = _recurringInfo.YearlyBoxMonthComboIndex;

                    // Only the date parts are compared, so an end date with a time of day still
                    // includes its own day.
                    while (DateTime.Compare(currentDate.Date, end.Date) <= 0)
                    {
                        if (_recurringInfo.YearlyBoxRadioIndex == 1)
                        {
                            // The yearly fixed date is rebuilt in the current year from
                            // YearlyBoxDate, using its month and day.
                            currentDate = new DateTime(currentDate.Year, _recurringInfo.YearlyBoxDate.Month, Math.Min(_recurringInfo.YearlyBoxDate.Day, DateTime.DaysInMonth(currentDate.Year, _recurringInfo.YearlyBoxDate.Month)));
                            if (DateTime.Compare(currentDate.Date, start.Date) < 0)
                            {
                                // A date before the start moves the cursor to the first of that
                                // month in the next year, and continue rebuilds the candidate
                                // there.
                                currentDate = new DateTime(currentDate.Year + 1, _recurringInfo.YearlyBoxDate.Month, 1);
                                continue;
                            }

                            if (DateTime.Compare(currentDate.Date, end.Date) > 0)
                                break;

                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                            // After a date is added, the cursor moves to the following year. The
                            // yearly pattern has no interval, so every year produces one
                            // occurrence.
                            currentDate = new DateTime(currentDate.Year + 1, _recurringInfo.YearlyBoxDate.Month, 1);
                        }
                        else
                        {
                            // The search always uses the chosen month of the cursor's year,
                            // whatever month the cursor holds.
                            currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, new DateTime(currentDate.Year, month, 1));
                            // If the Xth weekday of the chosen month in the start year falls
                            // before the start date, the search moves to the following year.
                            if (DateTime.Compare(currentDate.Date, start.Date) < 0)
                            {
                                // A result before the start is replaced by the same Xth weekday of
                                // that month in the following year.
                                var next = new DateTime(currentDate.Year + 1, currentDate.Month, 1);
                                currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, next);
                            }

                            // A candidate past the end ends the yearly loop.
                            if (DateTime.Compare(currentDate.Date, end.Date) > 0)
                                break;

                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                            // This moves to the first of the same month in the following year, so
                            // the next search starts from that month.
                            currentDate = new DateTime(currentDate.Year + 1, currentDate.Month, 1);
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region End After Mode
                // Counts added dates in end-after mode. Each loop below stops once this reaches
                // the requested occurrences.
                var iteration = 0;

                // Generation matches the end-by daily loop. The only difference is that the loop
                // stops on the count instead of a date.
                if (_currentRecurrencePattern == RecurrencePattern.Daily)
                {
                    int iterator = 0;

                    // In workdays mode the start date moves forward to the next working date, as
                    // in end-by mode.
                    if (_recurringInfo.DailyBoxRadioIndex == 1)
                        currentDate = taskCalendar.getNextWorkingDate(currentDate);

                    // In end-after mode the loop stops when the number of added dates reaches the
                    // requested count. The end date picker is ignored here.
                    while (iteration < occurrences)
                    {
                        // With an interval of 1, every candidate is added and counted, so N
                        // occurrences take N candidates.
                        if (everyDaily == 1)
                        {
                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                            iteration++;

                            currentDate = _recurringInfo.DailyBoxRadioIndex == 1 ? taskCalendar.getNextWorkingDate(currentDate.AddDays(1)) : currentDate.AddDays(1);
                            continue;
                        }

                        // Only kept candidates raise iteration, so an interval of 3 with 4
                        // occurrences visits candidates 0, 3, 6 and 9.
                        if (iterator % everyDaily == 0)
                        {
                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                            iteration++;
                        }
                        currentDate = _recurringInfo.DailyBoxRadioIndex == 1 ? taskCalendar.getNextWorkingDate(currentDate.AddDays(1)) : currentDate.AddDays(1);
                        iterator++;
                    }
                }

                // This relies on the earlier weekly check: with no weekday selected, iteration
                // would never grow.
                if (_currentRecurrencePattern == RecurrencePattern.Weekly)
                {
                    int iterator = 0;
                    bool fillFirstWeek = true;
                    // Each selected weekday counts as one occurrence. For example, Monday and
                    // Friday with 3 occurrences gives Monday, Friday and the next Monday when the
                    // interval is 1.
                    while (iteration < occurrences)
                    {
                        if (weeklyEvery == 1 || iterator % weeklyEvery == 0)
                        {
                            if (weekWeeklyRecurrenceDays.ContainsKey((byte)currentDate.DayOfWeek))
                            {
                                if (!taskCalendar.isWorkingDate(currentDate))
                                    rescheduleCount++;

                                _tasksToInsert.Add(currentDate);
                                iteration++;
                                fillFirstWeek = false;
                            }
                        }

                        // This uses the same week-counting rule as the end-by branch: the counter
                        // starts only after the first selected day has been added.
                        if (weeklyEvery > 1 && !fillFirstWeek)
                        {
                            var nextDate = currentDate.AddDays(1);
                            if (!MPPUtility.InSameWeek(currentDate, nextDate))
                                iterator++;
                        }

                        currentDate = currentDate.AddDays(1);
                    }
                }

                // The monthly end-after generation matches the end-by version, without its
                // end-date breaks.
                if (_currentRecurrencePattern == RecurrencePattern.Monthly)
                {
                    int iterator = 0;
                    int weekDayValue = _recurringInfo.MonthlyBoxDayComboIndex;
                    int firstlast = _recurringInfo.MonthlyBoxFirstLastComboIndex;

                    while (iteration < occurrences)
                    {
                        // As in end-by mode, radio index 0 is the day-of-month option.
                        if (_recurringInfo.MonthlyBoxRadioIndex == 0) //mon dia
                        {
                            try
                            {
                                // The same clamp applies here. For example, day 31 in a 30-day
                                // month becomes the 30th through the catch below.
                                currentDate = new DateTime(currentDate.Year, currentDate.Month, _recurringInfo.MonthlyBoxDayIndex);
                            }
                            catch
                            {
                                currentDate = new DateTime(currentDate.Year, currentDate.Month, DateTime.DaysInMonth(currentDate.Year, currentDate.Month));
                            }

                            // Months whose chosen day falls before the start are skipped without
                            // counting.
                            if (DateTime.Compare(currentDate.Date, start.Date) < 0)
                            {
                                currentDate = new DateTime(currentDate.Year, currentDate.Month, 1).AddMonths(1);
                                continue;
                            }

                            // Unlike the end-by branch, no end-date check follows. Only the count
                            // limits this option.
                            if (monthlyOf == 1)
                            {
                                if (!taskCalendar.isWorkingDate(currentDate))
                                    rescheduleCount++;

                                _tasksToInsert.Add(currentDate);
                                iteration++;
                            }
                            else
                            {
                                if (iterator % monthlyOf == 0)
                                {
                                    if (!taskCalendar.isWorkingDate(currentDate))
                                        rescheduleCount++;

                                    _tasksToInsert.Add(currentDate);
                                    iteration++;
                                }
                                iterator++;
                            }

                            // The cursor steps from the first of the month, so a clamped day does
                            // not carry over into the next month.
                            var next = new DateTime(currentDate.Year, currentDate.Month, 1);
                            currentDate = next.AddMonths(1);
                            continue;
                        }
                        // On the first pass currentDate is the start date. Later passes begin on
                        // the first of a month.
                        currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, currentDate);
                        // The before-start case moves to the following month, as in end-by mode.
                        if (DateTime.Compare(currentDate.Date, start.Date) < 0)
                        {
                            var next = new DateTime(currentDate.Year, currentDate.Month, 1);
                            var nextDate = next.AddMonths(1);
                            currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, nextDate);
                        }

                        // In end-after mode there is no end-date check. Every month that passes
                        // the interval test adds an occurrence.
                        if (monthlyXMonthsOf == 1)
                        {
                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                            iteration++;
                        }
                        else
                        {
                            if (iterator % monthlyXMonthsOf == 0)
                            {
                                if (!taskCalendar.isWorkingDate(currentDate))
                                    rescheduleCount++;

                                _tasksToInsert.Add(currentDate);
                                iteration++;
                            }
                            iterator++;
                        }

                        // This advances to the next month. Skipped months also raise iterator, so
                        // the interval counts calendar months.
                        var next2 = new DateTime(currentDate.Year, currentDate.Month, 1);
                        currentDate = next2.AddMonths(1);
                    }
                }

                // The yearly end-after generation matches the end-by version without the end-date
                // breaks.
                if (_currentRecurrencePattern == RecurrencePattern.Yearly)
                {
                    var weekDayValue = _recurringInfo.YearlyBoxDayComboIndex;
                    var firstlast = _recurringInfo.YearlyBoxFirstLastComboIndex;
                    var month = _recurringInfo.YearlyBoxMonthComboIndex;

                    while (iteration < occurrences)
                    {
                        if (_recurringInfo.YearlyBoxRadioIndex == 1)
                        {
                            // The fixed date is rebuilt in the cursor's year, with the day clamped
                            // to the month's length.
                            currentDate = new DateTime(currentDate.Year, _recurringInfo.YearlyBoxDate.Month, Math.Min(_recurringInfo.YearlyBoxDate.Day, DateTime.DaysInMonth(currentDate.Year, _recurringInfo.YearlyBoxDate.Month)));
                            // Years whose date falls before the start are skipped without
                            // counting.
                            if (DateTime.Compare(currentDate.Date, start.Date) < 0)
                            {
                                currentDate = new DateTime(currentDate.Year + 1, _recurringInfo.YearlyBoxDate.Month, 1);
                                continue;
                            }

                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                            iteration++;
                            currentDate = new DateTime(currentDate.Year + 1, _recurringInfo.YearlyBoxDate.Month, 1);
                        }
                        else
                        {
                            // The search runs in the chosen month of the cursor's year.
                            currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, new DateTime(currentDate.Year, month, 1));
                            if (DateTime.Compare(currentDate.Date, start.Date) < 0)
                            {
                                var next = new DateTime(currentDate.Year + 1, currentDate.Month, 1);
                                currentDate = MPPUtility.GetXthDayOfWeekInMonth(firstlast, weekDayValue, next);
                            }

                            // Without an end-date check, one occurrence is added for every year
                            // until the count is reached.
                            if (!taskCalendar.isWorkingDate(currentDate))
                                rescheduleCount++;

                            _tasksToInsert.Add(currentDate);
                            iteration++;
                            // The next search starts in the same month of the following year.
                            currentDate = new DateTime(currentDate.Year + 1, currentDate.Month, 1);
                        }
                    }
                }
                #endregion
            }

            // If the range produces no dates, nothing is inserted and the dialog stays open.
            if (_tasksToInsert.Count == 0)
            {
                // For example, in end-by mode, a start of 10 March, an end of 12 March and monthly
                // on day 15 produce no dates.
                alert.SetMessage(AppActivity.Internationalize("kRecurring_Zero_Occurrences").Replace("\\n", "\n"))
                    .SetPositiveButton(AppActivity.Internationalize("kOK"), (senderAlert, args) => { ((AlertDialog)senderAlert).Dismiss(); })
                    .Create()
                    .Show();
                // The callback is skipped and _tasksToInsert stays empty, so no insert or edit
                // happens.
                return;
            }
            else
            {
                // If any date falls on a non-working day, the user must choose. OK keeps all
                // dates, No keeps only working dates, and Cancel keeps nothing.
                if (rescheduleCount != 0)
                {
                    // The translated template is read once and then filled with the counts and
                    // button labels below.
                    var message = AppActivity.Internationalize("kRecurring_Needs_Rescheduling").Replace("\\n", "\n");
                    // The localized message takes six format arguments in this order: non-working
                    // count, total count, task name, then the yes, no and cancel labels.
                    var needsRescheduling = string.Format(message,
                                                          rescheduleCount,
                                                          _tasksToInsert.Count,
                                                          taskName.Text, AppActivity.Internationalize("kBool_yes"),
                                                          AppActivity.Internationalize("kBool_no"),
                                                          AppActivity.Internationalize("kCancel"));

                    // The three buttons are Cancel, No and OK. Cancel only closes the alert:
                    // nothing is stored, the callback is skipped and the recurring task dialog
                    // stays open.
                    alert.SetMessage(needsRescheduling)
                        .SetNegativeButton(AppActivity.Internationalize("kCancel"), (senderAlert, args) => { ((AlertDialog)senderAlert).Dismiss(); })
                        .SetNeutralButton(AppActivity.Internationalize("kBool_no"), (senderAlert, args) =>
                         {

                             // Collects the working dates in their original order, so the last one
                             // is still the latest date.
                             ArrayList correctIterations = new ArrayList();
                             foreach (DateTime item in _tasksToInsert)
                             {
                                 // Only dates that are working days in the chosen calendar are
                                 // kept. If none remain, nothing is inserted.
                                 if (taskCalendar.isWorkingDate(item))
                                 {
                                     correctIterations.Add(item);
                                 }
                             }
                             if (correctIterations.Count == 0)
                             {
                                 // If every date falls on a non-working day, No stores nothing and
                                 // skips the callback, and _tasksToInsert keeps the full list
                                 // until the next OK press clears it.
                                 return;
                             }
                             // The filtered list replaces the shared field, so
                             // InsertRecurringSummaryTask inserts only the working dates.
                             _tasksToInsert = correctIterations;

                             // The range field that the user did not set is derived from the
                             // generated dates. End-by stores the count, and end-after stores the
                             // last date, so both fields agree with the inserted list.
                             if (endByMode)
                                 _recurringInfo.NumberOfOccurrences = _tasksToInsert.Count;
                             else
                                 _recurringInfo.FinishDate = (DateTime)_tasksToInsert[_tasksToInsert.Count - 1];

                             // The name is only copied when it is not blank. Otherwise
                             // _recurringInfo.Name keeps its default.
                             if (!string.IsNullOrWhiteSpace(taskName.Text))
                                 _recurringInfo.Name = taskName.Text;

                             // The callback runs before this alert is dismissed. The callback may
                             // itself dismiss the fragment through the edit or insert path.
                             callbackIfTrue?.Invoke();
                             ((AlertDialog)senderAlert).Dismiss();

                         })
                        .SetPositiveButton(AppActivity.Internationalize("kOK"), (senderAlert, args) =>
                        {
                            // OK keeps every generated date, non-working ones included, and
                            // derives the unset range field from the full list.
                            if (endByMode)
                                _recurringInfo.NumberOfOccurrences = _tasksToInsert.Count;
                            else
                                _recurringInfo.FinishDate = (DateTime)_tasksToInsert[_tasksToInsert.Count - 1];

                            // The name is copied under the same blank check as in the No button.
                            if (!string.IsNullOrWhiteSpace(taskName.Text))
                                _recurringInfo.Name = taskName.Text;

                            callbackIfTrue?.Invoke();
                            ((AlertDialog)senderAlert).Dismiss();

                        }).Create().Show();

                    // Returning here leaves the callback to the alert buttons, so it never runs
                    // twice for one OK press.
                    return;
                }

                // This is the same derivation as in the alert buttons, used when every date is a
                // working day.
                if (endByMode)
                    _recurringInfo.NumberOfOccurrences = _tasksToInsert.Count;
                else
                    _recurringInfo.FinishDate = (DateTime)_tasksToInsert[_tasksToInsert.Count - 1];

                if (!string.IsNullOrWhiteSpace(taskName.Text))
                    _recurringInfo.Name = taskName.Text;

                // This is reached only when every date falls on a working day, so no alert is
                // shown.
                callbackIfTrue?.Invoke();
            }
        }

        /// <summary>
        /// Subtasks queued for deletion by UpdateTask. ModifyExistingTask creates a new list each
        /// time the user confirms.
        /// </summary>
        private ArrayList _deleteList;
        /// <summary>
        /// Started subtasks that stay. If it ends empty, the whole recurring task is flagged for
        /// replacement.
        /// </summary>
        private List<Task> _keepList;
        /// <summary>
        /// True at the start of each edit and cleared after the user confirms the first deletion of
        /// a started subtask. Later subtasks of that kind are then deleted without asking.
        /// </summary>
        private bool _shouldAlertDelete;
        /// <summary>
        /// Built by ValidateInsertedData. UpdateTask reads its FinishDate, ModifyExistingTask
        /// copies it onto the task, and InsertRecurringSummaryTask passes it on.
        /// </summary>
        private RecurringTask _recurringInfo;

        /// <summary>
        /// This walks _task.ChildTasks one index at a time. The recursion continues inside the
        /// alert's OK handler, so it can wait for user input between children. Children with no
        /// progress are queued for deletion, together with their own children if they are
        /// summaries. Started children beginning after the new finish date need confirmation. Other
        /// started children are kept.
        /// </summary>
        private void UpdateTask(int i, Action callback)
        {
            // Each level handles one child and then calls itself with the next index, so the
            // recursion goes as deep as there are children.
            if (i < _task.ChildTasks.Count)
            {
                var currentTask = _task.ChildTasks[i];

                // A PercentComplete of 0 means no progress, so the child is removed without
                // asking.
                if (currentTask.PercentComplete.Percent == 0)
                {
                    // A null Summary value is treated as false. Only the summary's direct children
                    // are queued, not deeper levels.
                    if (currentTask.Summary.GetValueOrDefault())
                    {
                        foreach (var child in currentTask.ChildTasks)
                        {
                            _deleteList.Add(child);
                        }
                    }

                    _deleteList.Add(currentTask);
                    // ++i advances the local index before the call, so the next level handles the
                    // following child.
                    UpdateTask(++i, callback);
                }
                else if (DateTime.Compare((DateTime)currentTask.Start, _recurringInfo.FinishDate) > 0)
                {
                    // Has progress but shouldn't
                    if (_shouldAlertDelete)
                    {
                        // Cancel only closes this alert. The recursion stops there and its
                        // callback never runs, so neither the edit nor the insert goes ahead.
                        new AlertDialog.Builder(Activity)
                            .SetMessage(AppActivity.Internationalize("kRecurring_DeleteProgressMessage").Replace("\\n", "\n"))
                            .SetNegativeButton(AppActivity.Internationalize("kCancel"), (senderAlert, args) => { ((AlertDialog)senderAlert).Dismiss(); })
                            .SetPositiveButton(AppActivity.Internationalize("kOK"), (senderAlert, args) => { _deleteList.Add(currentTask); _shouldAlertDelete = false; ((AlertDialog)senderAlert).Dismiss(); UpdateTask(++i, callback); })
                            .Create()
                            .Show();
                    }
                    else
                    {
                        // After the first confirmation, later started children beginning after the
                        // new finish date are deleted without asking.
                        _deleteList.Add(currentTask);
                        UpdateTask(++i, callback);
                    }
                }
                else
                {
                    // Has progress and needs
                    _keepList.Add(currentTask);
                    // A started child that begins on or before the new finish date is kept, and
                    // ModifyExistingTask later renames and recalendars it.
                    UpdateTask(++i, callback);
                }
                // The return makes sure that only the call with an index past the last child
                // invokes the callback.
                return;
            }

            // Runs exactly once, after the last child has been handled. With no children at all it
            // runs immediately and leaves _keepList empty.
            callback?.Invoke();
        }

        private void ModifyExistingTask(Action callback)
        {
            // Cancel closes this alert without touching the task, and the recurring task dialog
            // stays open.
            new AlertDialog.Builder(Activity)
                .SetMessage(AppActivity.Internationalize("kRecurring_RescheduleMessage").Replace("\\n", "\n"))
                .SetNegativeButton(AppActivity.Internationalize("kCancel"), (senderAlert, args) => { ((AlertDialog)senderAlert).Dismiss(); })
                .SetPositiveButton(AppActivity.Internationalize("kOK"), (senderAlert, args) =>
                    {
                        // The lists and the alert flag are reset for each edit, so nothing from an
                        // earlier run carries over.
                        _deleteList = new ArrayList();
                        _keepList = new List<Task>();
                        _shouldAlertDelete = true;

                        // The completion callback below decides between replacing the whole
                        // recurring task and updating it in place.
                        UpdateTask(0, callback: () =>
                        {
                            // If no started subtask is kept, the whole recurring task is flagged
                            // so the insert replaces it.
                            if (_keepList.Count == 0)
                            {
                                // This flag goes to InsertNewRecurringItem, which is given the job
                                // of replacing the task. _deleteList is not applied in this
                                // branch.
                                _shouldDeleteTask = true;
                            }
                            else
                            {
                                // The old name is read before any rename, so the kept subtasks can
                                // still be recognized by their prefix.
                                var oldName = _task.Name;

                                if (oldName != _recurringInfo.Name)
                                    _task.SetField((int)TaskFieldType.Name, _recurringInfo.Name);

                                // The calendar is written on every edit, even when it did not
                                // change.
                                _task.SetField((int)TaskFieldType.Calendar, _recurringInfo.CalendarName);
                                // The task takes over the newly built recurrence data, so
                                // reopening the dialog loads these values.
                                _task.RecurringTask = _recurringInfo;

                                // Renumbering counts only renamed subtasks. For example, kept
                                // subtasks "Old 1", "Old 3" and "Old 4" become "New 1", "New 2"
                                // and "New 3", and a subtask with a different name keeps its name
                                // without using a number.
                                int iter = 0;
                                foreach (var subTask in _keepList)
                                {
                                    // Kept subtasks whose names still begin with the old task name
                                    // are renumbered from 1 under the new name.
                                    if (subTask.Name.StartsWith(oldName))
                                        subTask.SetField((int)TaskFieldType.Name, _recurringInfo.Name + " " + (++iter));

                                    // Kept subtasks are moved to the chosen calendar unless they
                                    // already use it.
                                    if (subTask.TaskCalendar == null || subTask.TaskCalendar.Name != _recurringInfo.CalendarName)
                                        subTask.SetField((int)TaskFieldType.Calendar, _recurringInfo.CalendarName);
                                }

                                // The subtasks queued for deletion go where the new occurrences are
                                // inserted (see InsertRecurringSummaryTask), so only the kept ones
                                // stay beside them.
                                if (AppActivity.CurrentViewFragment as IPclView is IPclView pclView && pclView.ScreenControl is not null)
                                    _task.ParentFile.DeleteTasks(_deleteList.Cast<Task>());
                                // The fragment is dismissed here, before the callback below
                                // performs the insert.
                                Dismiss();
                            }

                            // Runs after either branch. From OkBtn_Click this is
                            // InsertRecurringSummaryTask, which reads _shouldDeleteTask as set
                            // above.
                            callback?.Invoke();
                        });

                        ((AlertDialog)senderAlert).Dismiss();
                    })
                .Create()
                .Show();
        }

        /// <summary>
        /// Holds the occurrence dates as boxed DateTime values. OkBtn_Click clears it, validation
        /// fills it, the No choice may replace it, and the insert passes it on.
        /// </summary>
        private ArrayList _tasksToInsert = new ArrayList();
        /// <summary>
        /// Hands the generated dates, the recurrence data, the duration text and the replace flag
        /// to the current view's screen control, then closes the dialog.
        /// </summary>
        private void InsertRecurringSummaryTask()
        {
            // Insertion happens only when the current view exposes a ScreenControl. The dialog is
            // dismissed either way.
            if (AppActivity.CurrentViewFragment as IPclView is IPclView pclView && pclView.ScreenControl is not null)
            {
                // The duration string is rebuilt in the same way as in validation, as the value
                // followed by the singular unit text.
                var durationFromFields = taskDuration.Value + GetDurationTypeAsString(taskDurationUnit.SelectedItemPosition, (string)taskDurationUnit.SelectedItem);
                // _shouldDeleteTask tells the screen control whether the existing recurring task
                // is to be replaced. In insert mode it is always false.
                pclView.ScreenControl.InsertNewRecurringItem(_tasksToInsert, _recurringInfo, durationFromFields, _shouldDeleteTask);
            }

            // The dialog closes even when no screen control was found, in which case nothing is
            // inserted.
            Dismiss();
        }

        /// <summary>
        /// Indices 0 to 5 follow the order of the duration unit adapter in SetLanguage: minutes,
        /// hours, days, weeks, months, years. Any other index falls back to the selected item text.
        /// </summary>
        private string GetDurationTypeAsString(int index, string defaultValue)
        {
            // Singular unit text is returned for parsing. For example, position 2 gives the
            // "kDate_1_Days" text, so a value of 3 becomes "3" followed by that text.
            switch (index)
            {
                case 0:
                    return AppActivity.Internationalize("kDate_1_Mins");

                case 1:
                    return AppActivity.Internationalize("kDate_1_Hrs");

                case 2:
                    return AppActivity.Internationalize("kDate_1_Days");

                case 3:
                    return AppActivity.Internationalize("kDate_1_Wks");

                case 4:
                    return AppActivity.Internationalize("kDate_1_Mons");

                case 5:
                    return AppActivity.Internationalize("kDate_1_Yrs");

                default:
                    // An index outside 0 to 5, such as -1 when nothing is selected, returns the
                    // caller's fallback, which is the selected item's own text.
                    return defaultValue;
            }
        }
    }
}
