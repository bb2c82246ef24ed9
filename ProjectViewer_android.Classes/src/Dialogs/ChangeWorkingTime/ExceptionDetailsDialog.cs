/*
 * Edits one calendar exception object in place through a dialog fragment. It has a
 * working/nonworking spinner, a grid of up to three time intervals, daily/weekly/yearly recurrence
 * tabs and a start/end date range. OnCreateDialog, OnCreateView and OnViewCreated run in that
 * order: they build the window, look up and localize the controls, create the grid and load the
 * exception's current values. Grid edits come back through UpdateData and set _validationsPending,
 * so the OK handler first runs ValidateWorkingTimes, which rewrites the exception's intervals. The
 * OK handler then writes the recurrence type, weekdays and dates, invokes OnOkCallback and
 * dismisses. mTabToStart carries the chosen tab from TabSwitchClick to the OK handler.
 */
using ProjectViewer_android.Classes.Pickers;
namespace ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime
{
    /// <summary>
    /// This class is used for add new or edit existing working or nonworking time (exception)
    /// </summary>
    public class ExceptionDetailsDialog : Android.App.DialogFragment
    {
        /// <summary>
        /// Inflated layout; every control lookup in InitializeComponent and SetLanguage goes
        /// through it, so it must be set in OnCreateView first.
        /// </summary>
        private Android.Views.View rootView;
        /// <summary>
        /// The exception being edited; the spinner handler, ValidateWorkingTimes and the OK handler
        /// write to this same object directly rather than to a copy.
        /// </summary>
        internal readonly global::ValdeTra.Mpp.MPXCalendarException Exception;

        /// <summary>
        /// Flag used for validation, If dialog is opend as edit exception
        /// </summary>
        private bool _validationsPending = false;

        private Android.Widget.Button buttonOk;
        private Android.Widget.Button buttonCancel;
        private Android.Widget.TextView workingTimesLabel;
        private Android.Widget.Spinner workingTimesSpinner;

        /// <summary>
        /// Grid for details, where are displayed working and nonworking times
        /// </summary>
        private ProjectViewer_android.Classes.Grid.DetailsGrid.DetailsGrid grid;

        /// <summary>
        /// Grid container where grid is nested
        /// </summary>
        private Android.Widget.LinearLayout gridContainer;

        //recurrence
        private Android.Widget.TextView recurrencePatternLabel;
        private Android.Widget.TextView rangeOfRecurrenceLabel;

        //tabs
        private Android.Widget.TextView dailyRecurrenceLabel;
        private Android.Widget.TextView weeklyRecurrenceLabel;
        private Android.Widget.TextView yearlyRecurrenceLabel;

        //common layout
        private Android.Widget.LinearLayout commonLayout;
        private Android.Widget.TextView commonRecurrenceEveryLabel;
        private ProjectViewer_android.Classes.Layouts.UpAndDown.SimpleUpAndDown commonRecurrenceEveryInput;
        private Android.Widget.TextView commonRecurrenceWeeksLabel;

        //tabs layout
        private Android.Widget.LinearLayout tabLayout;

        //weeks layout
        private Android.Widget.LinearLayout weeklyRecurrenceLayout;
        private Android.Widget.Switch weeklyRecurrenceSundaySwitch;
        private Android.Widget.TextView weeklyRecurrenceSundayLabel;
        private Android.Widget.Switch weeklyRecurrenceMondaySwitch;
        private Android.Widget.TextView weeklyRecurrenceMondayLabel;
        private Android.Widget.Switch weeklyRecurrenceTuesdaySwitch;
        private Android.Widget.TextView weeklyRecurrenceTuesdayLabel;
        private Android.Widget.Switch weeklyRecurrenceWednesdaySwitch;
        private Android.Widget.TextView weeklyRecurrenceWednesdayLabel;
        private Android.Widget.Switch weeklyRecurrenceThursdaySwitch;
        private Android.Widget.TextView weeklyRecurrenceThursdayLabel;
        private Android.Widget.Switch weeklyRecurrenceFridaySwitch;
        private Android.Widget.TextView weeklyRecurrenceFridayLabel;
        private Android.Widget.Switch weeklyRecurrenceSaturdaySwitch;
        private Android.Widget.TextView weeklyRecurrenceSaturdayLabel;

        //range of recurrence
        private Android.Widget.TextView rangeOfRecurrenceStartLabel;
        private CustomDateTimePicker rangeOfRecurrenceStartDatapicker;
        private Android.Widget.Switch rangeOfRecurrenceEndAfterSwitch;
        private Android.Widget.TextView rangeOfRecurrenceEndAfterLabel;
        private ProjectViewer_android.Classes.Layouts.UpAndDown.SimpleUpAndDown rangeOfRecurrenceOccurencesIncrementer;
        private Android.Widget.TextView rangeOfRecurrenceOccurencesLabel;
        private Android.Widget.Switch rangeOfRecurrenceEndBySwitch;
        private Android.Widget.TextView rangeOfRecurrenceEndByLabel;
        private CustomDateTimePicker rangeOfRecurrenceEndByDatapicker;

        /// <summary>
        /// Invoked after the OK handler has written all values and just before Dismiss; the caller
        /// reads the results from Exception.
        /// </summary>
        public System.Action OnOkCallback { get; set; }
        /// <summary>
        /// Invoked by the cancel button before Dismiss; changes already applied to Exception by the
        /// spinner or by validation are not undone here.
        /// </summary>
        public System.Action OnCancelCallback { get; set; }

        /// <summary>
        /// Main tab on show
        /// </summary>
        private int mTabToStart;

        /// <summary>
        /// Localized warning texts filled by SetLanguage and shown by the OK handler and
        /// ValidateWorkingTimes.
        /// </summary>
        string _warningStartEarlier,
        _warningStartTimeBefore,
        _warningStartIntervalLater,
        _warningInvalidValue;

        /// <summary>
        /// Keeps the passed exception; no controls exist yet, so all loading of its values happens
        /// in OnViewCreated.
        /// </summary>
        public ExceptionDetailsDialog(global::ValdeTra.Mpp.MPXCalendarException exception)
        {
            this.Exception = exception;
        }

        /// <summary>
        /// Action taken on dialog creation.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Phones get a fixed dialog style set before the view is created; tablets keep the
            // default here and get their window from OnCreateDialog.
            if (!AndroidHelper.Application.IsTablet)
            {
                SetStyle(Android.App.DialogFragmentStyle.Normal, 16973833);
            }
        }

        /// <summary>
        /// Action taken on dialog view creation.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            if (AndroidHelper.Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.DetailsTimeExceptions, container, false);
            }
            else
            {
                // Both branches inflate the same layout; only the phone branch also adjusts the
                // window.
                rootView = inflater.Inflate(Resource.Layout.DetailsTimeExceptions, container, false);
                // Drawing the system bar background and clearing translucency lets the status bar
                // color below take effect.
                Dialog.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);

                // SetStatusBarColor exists only from API level 21, so older devices keep their
                // default status bar.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(base.Activity, Resource.Color.normalBarAndText));
                }

                // Keeps the soft keyboard hidden when the dialog opens.
                Dialog.Window.SetSoftInputMode(Android.Views.SoftInput.StateHidden);
            }

            return rootView;
        }

        /// <summary>
        /// Action taken after view is created.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="savedInstanceState"></param>
        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            // InitializeComponent must run before SetLanguage and InitGrid, since both use the
            // fields it fills, and InitGrid needs gridContainer.
            base.OnViewCreated(view, savedInstanceState);
            InitializeComponent();
            SetLanguage();

            InitGrid();

            #region init controls

            // Spinner position 1 is working and 0 is nonworking, matching the item order built in
            // SetLanguage; the selection can raise workingTimes_ItemSelected, which relists the
            // grid.
            if (this.Exception.IsWorking)
            {
                workingTimesSpinner.SetSelection(1);
            }
            else
            {
                workingTimesSpinner.SetSelection(0);
            }

            // The end-after option and occurrence counter stay disabled, so the range is always
            // ended by the end-by date that is checked below.
            rangeOfRecurrenceEndAfterSwitch.Enabled = false;
            rangeOfRecurrenceOccurencesIncrementer.Enabled = false;
            rangeOfRecurrenceOccurencesIncrementer.MaximumAmount = 200;
            rangeOfRecurrenceOccurencesIncrementer.MinimumAmount = 1;
            rangeOfRecurrenceOccurencesIncrementer.Text = "1";

            // The recur-every count is shown but disabled; the OK handler always stores Every as
            // 1.
            commonRecurrenceEveryInput.Enabled = false;
            commonRecurrenceEveryInput.MaximumAmount = 12;
            commonRecurrenceEveryInput.MinimumAmount = 1;
            commonRecurrenceEveryInput.Text = "1";

            rangeOfRecurrenceEndBySwitch.Checked = true;
            rangeOfRecurrenceEndBySwitch.Enabled = false;

            // Both pickers use the file's default date pattern and show dates without time.
            rangeOfRecurrenceStartDatapicker.DateTime = Exception.FromDate;
            rangeOfRecurrenceStartDatapicker.Format = Exception.ParentFile.OptionsViewDate.Patterns[Exception.ParentFile.OptionsViewDate.Default].Pattern;
            rangeOfRecurrenceStartDatapicker.IsTimeAvailable = false;
            rangeOfRecurrenceEndByDatapicker.DateTime = Exception.ToDate;
            rangeOfRecurrenceEndByDatapicker.Format = Exception.ParentFile.OptionsViewDate.Patterns[Exception.ParentFile.OptionsViewDate.Default].Pattern;
            rangeOfRecurrenceEndByDatapicker.IsTimeAvailable = false;

            // Day maps to tab 1 and Week to tab 2; any other unit, including Year, maps to tab 3.
            if (Exception.Units == global::ValdeTra.Mpp.MPXCalendarException.RecurrenceType.Day) { mTabToStart = 1; }
            else if (Exception.Units == global::ValdeTra.Mpp.MPXCalendarException.RecurrenceType.Week) { mTabToStart = 2; }
            else { mTabToStart = 3; }

            // Calling TabSwitchClick with the matching label highlights that tab and shows its
            // panels, just as a user tap would.
            switch (mTabToStart)
            {
                case 1:
                    TabSwitchClick(dailyRecurrenceLabel, System.EventArgs.Empty);
                    break;
                case 2:
                    TabSwitchClick(weeklyRecurrenceLabel, System.EventArgs.Empty);
                    break;
                case 3:
                    TabSwitchClick(yearlyRecurrenceLabel, System.EventArgs.Empty);
                    break;
                default:
                    return;
            }

            #endregion
        }

        /// <summary>
        /// Action taken on dialog creation.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            // On tablets a custom dialog without a title and with a transparent background is
            // used, so the inflated layout supplies its own frame.
            if (AndroidHelper.Application.IsTablet)
            {
                TouchEventDialog d = new TouchEventDialog(AppActivity.GetActivity());
                d.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                d.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                return d;
            }
            else
            {
                return base.OnCreateDialog(savedInstanceState);
            }
        }

        /// <summary>
        /// Action taken on dialog being attached to UI.
        /// </summary>
        public override void OnStart()
        {
            // Dialog can be null, for example when the fragment is not shown as a dialog; then no
            // window sizing is done.
            base.OnStart();
            if (Dialog is null)
            {
                return;
            }

            if (AndroidHelper.Application.IsTablet)
            {
                //https://developer.android.com/guide/topics/ui/dialogs.html#FullscreenDialog
                int width; ;
                // The width is the smaller of the screen width and the messegeDialogWidth
                // dimension. With a 1200-pixel screen and a 900-pixel dimension the dialog is 900
                // pixels wide; the height wraps its content.
                width = System.Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.messegeDialogWidth));
                Dialog.Window.SetLayout(width, Android.Views.ViewGroup.LayoutParams.WrapContent);
            }
        }

        public override void OnDestroyView()
        {
            // The grid is released together with the view, since a new one is built each time
            // OnViewCreated runs.
            base.OnDestroyView();
            grid?.Destroy();
        }

        /// <summary>
        /// Init grid for details
        /// </summary>
        private void InitGrid()
        {
            //needed for refreshing grid data when it is reused from extra/add new
            System.Func<string, ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItems> dataRefresher = useless =>
            {
                // The refresher ignores its string argument and rebuilds rows from Exception: none
                // when nonworking, otherwise the first interval and then the second and third only
                // when their Interval value is above zero.
                ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItems itemsList = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItems();
                if (Exception.IsWorking)
                {
                    ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem item = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem(Exception.FromTime1, Exception.ToTime1);
                    itemsList.Add(item);
                    if (Exception.Interval2 > 0)
                    {
                        item = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem(Exception.FromTime2, Exception.ToTime2);
                        itemsList.Add(item);
                    }
                    if (Exception.Interval3 > 0)
                    {
                        item = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem(Exception.FromTime3, Exception.ToTime3);
                        itemsList.Add(item);
                    }
                }
                return itemsList;
            };
            // Two columns of equal weight; UpdateData is attached so cell edits return to this
            // dialog.
            grid = new ProjectViewer_android.Classes.Grid.DetailsGrid.DetailsGrid(AppActivity.GlobalContext, new float[] { 0.5f, 0.5f }, dataRefresher);
            grid.UpdateData = UpdateData;
            // The grid is fixed at 200 dp wide and wraps its height.
            Android.Widget.LinearLayout.LayoutParams gridLayout = new Android.Widget.LinearLayout.LayoutParams(AndroidHelper.Convertor.DpToPx(200), Android.Widget.LinearLayout.LayoutParams.WrapContent);
            grid.LayoutParameters = gridLayout;
            gridContainer.AddView(grid);
        }

        /// <summary>
        /// Action taken on grid update
        /// </summary>
        /// <param name="index"></param>
        /// <param name="column"></param>
        /// <param name="text"></param>
        public void UpdateData(int index, int column, string text)
        {
            // Any edit marks the grid as unvalidated, so the OK handler runs ValidateWorkingTimes
            // before closing.
            _validationsPending = true;

            // Drops every row past the filled ones, that is, the padding rows, before the edited
            // row is placed.
            for (int i = grid.Items.Count - 1; i >= grid.rowsFilled; i--)
            {
                grid.Items.RemoveAt(i);
            }

            // An index past the last filled row appends a new row at position rowsFilled, so the
            // edit lands just after the filled rows and rowsFilled grows by one. With 1 filled row
            // and index 2, the text goes into row 1 and rowsFilled becomes 2.
            if (grid.rowsFilled - 1 < index && index != -1)
            {
                grid.Items.Add(new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem());
                grid.Items[grid.rowsFilled][column] = text;
                grid.rowsFilled++;
            }
            else
            {
                // An index inside the filled rows edits that row's cell in place.
                grid.Items[index][column] = text;
            }

            // Pads back up to three rows and then adds emptyLines more, the same padding that
            // ListWorkingTimes builds.
            for (int i = grid.rowsFilled; i < 3; i++)
            {
                grid.Items.Add(new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem());
            }
            for (int i = 0; i < grid.emptyLines; i++)
            {
                grid.Items.Add(new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem());
            }

            grid.mGridAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Finds every control by id in rootView and attaches the click and selection handlers; it
        /// must run before any other method touches these fields.
        /// </summary>
        private void InitializeComponent()
        {
            gridContainer = rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.detailsExceptionsContainer);
            buttonOk = rootView.FindViewById<Android.Widget.Button>(Resource.Id.taskInfoBasicCancel);
            buttonOk.Click += buttonOK_Click;
            buttonCancel = rootView.FindViewById<Android.Widget.Button>(Resource.Id.taskInfoBasicApply);
            buttonCancel.Click += buttonCancel_Click;
            workingTimesLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsLabel);
            workingTimesSpinner = rootView.FindViewById<Android.Widget.Spinner>(Resource.Id.detailsExceptionsSpinner);
            workingTimesSpinner.ItemSelected += workingTimes_ItemSelected;

            recurrencePatternLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsRecurrencePatternLabel);
            rangeOfRecurrenceLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsRangeOfRecurrenceLabel);
            dailyRecurrenceLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsTabReccuranceDaily);
            dailyRecurrenceLabel.Click += TabSwitchClick;
            weeklyRecurrenceLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsTabReccuranceWeekly);
            weeklyRecurrenceLabel.Click += TabSwitchClick;
            yearlyRecurrenceLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsTabReccuranceYearly);
            yearlyRecurrenceLabel.Click += TabSwitchClick;
            tabLayout = rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.detailsExceptionsRecurrencePatternTabs);
            commonLayout = rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.detailsExceptionsRecurrencePatternCommon);
            weeklyRecurrenceLayout = rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.detailsExceptionsRebuccuranceDailyWeekly);
            commonRecurrenceEveryLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsRecurrenceCommonEveryLabel);
            commonRecurrenceEveryInput = rootView.FindViewById<ProjectViewer_android.Classes.Layouts.UpAndDown.SimpleUpAndDown>(Resource.Id.detailsExceptionsRecurrenceCommonEveryInput);
            commonRecurrenceWeeksLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsWeeksOnLabel);
            weeklyRecurrenceSundaySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsSundaySwitch);
            weeklyRecurrenceSundayLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsSundayLabel);
            weeklyRecurrenceMondaySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsMondaySwitch);
            weeklyRecurrenceMondayLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsMondayLabel);
            weeklyRecurrenceTuesdaySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsTuesdaySwitch);
            weeklyRecurrenceTuesdayLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsTuesdayLabel);
            weeklyRecurrenceWednesdaySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsWednesdaySwitch);
            weeklyRecurrenceWednesdayLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsWednesdayLabel);
            weeklyRecurrenceThursdaySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsThursdaySwitch);
            weeklyRecurrenceThursdayLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsThursdayLabel);
            weeklyRecurrenceFridaySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsFridaySwitch);
            weeklyRecurrenceFridayLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsFridayLabel);
            weeklyRecurrenceSaturdaySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsSaturdaySwitch);
            weeklyRecurrenceSaturdayLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsSaturdayLabel);
            rangeOfRecurrenceStartLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsStartLabel);
            rangeOfRecurrenceStartDatapicker = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.detailsExceptionsStartDatapicker);
            rangeOfRecurrenceEndAfterSwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsEndAfterSwitch);
            rangeOfRecurrenceEndAfterLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsEndAfterLabel);
            rangeOfRecurrenceOccurencesIncrementer = rootView.FindViewById<ProjectViewer_android.Classes.Layouts.UpAndDown.SimpleUpAndDown>(Resource.Id.detailsExceptionsOccurencesUpAndDown);
            rangeOfRecurrenceOccurencesLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsOccurencesLabel);
            rangeOfRecurrenceEndBySwitch = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.detailsExceptionsEndBySwitch);
            rangeOfRecurrenceEndByLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsEndByLabel);
            rangeOfRecurrenceEndByDatapicker = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.detailsExceptionsEndByDatapicker);
        }

        /// <summary>
        /// Change language
        /// </summary>
        private void SetLanguage()
        {
            // Fills all texts from localization keys; TrimEnd(':') drops a trailing colon where a
            // key's text ends with one.
            buttonOk.Text = AppActivity.Internationalize("kOK");
            buttonCancel.Text = AppActivity.Internationalize("kCancel");
            rootView.FindViewById<Android.Widget.TextView>(Resource.Id.detailsExceptionsHeaderTitle).Text = AppActivity.Internationalize("kExceptionDetails");
            workingTimesLabel.Text = AppActivity.Internationalize("kSetWorkingTimes");

            // Item order fixes the spinner positions: index 0 is nonworking and index 1 is
            // working.
            string[] items = new string[] { AppActivity.Internationalize("kNonworking"), AppActivity.Internationalize("kWorkingTimes").TrimEnd(':') };
            workingTimesSpinner.Adapter = new CustomAdapter(base.Activity, Resource.Layout.CustomAdapter, items);

            recurrencePatternLabel.Text = AppActivity.Internationalize("kRecurring_RecurrencePattern");
            rangeOfRecurrenceLabel.Text = AppActivity.Internationalize("kRecurring_Range_of_recurrence");
            dailyRecurrenceLabel.Text = AppActivity.Internationalize("kFRMProgressLines_GDaily");
            weeklyRecurrenceLabel.Text = AppActivity.Internationalize("kFRMProgressLines_GWeekly");
            yearlyRecurrenceLabel.Text = AppActivity.Internationalize("kRecurring_Yearly");
            commonRecurrenceEveryLabel.Text = AppActivity.Internationalize("kRecurring_RecurEvery");
            weeklyRecurrenceSundayLabel.Text = AppActivity.Internationalize("kDay_Sunday");
            weeklyRecurrenceMondayLabel.Text = AppActivity.Internationalize("kDay_Monday");
            weeklyRecurrenceTuesdayLabel.Text = AppActivity.Internationalize("kDay_Tuesday");
            weeklyRecurrenceWednesdayLabel.Text = AppActivity.Internationalize("kDay_Wednesday");
            weeklyRecurrenceThursdayLabel.Text = AppActivity.Internationalize("kDay_Thursday");
            weeklyRecurrenceFridayLabel.Text = AppActivity.Internationalize("kDay_Friday");
            weeklyRecurrenceSaturdayLabel.Text = AppActivity.Internationalize("kDay_Saturday");
            rangeOfRecurrenceStartLabel.Text = AppActivity.Internationalize("kFRMTaskInfo_Gen_Start");
            rangeOfRecurrenceEndAfterLabel.Text = AppActivity.Internationalize("kRecurring_End_after").TrimEnd(':');
            rangeOfRecurrenceOccurencesLabel.Text = AppActivity.Internationalize("kRecurring_Occurrences");
            rangeOfRecurrenceEndByLabel.Text = AppActivity.Internationalize("kRecurring_End_by").TrimEnd(':');

            // Literal backslash-n sequences in the localized texts are turned into real line
            // breaks before the texts are shown.
            _warningStartEarlier = AppActivity.Internationalize("kWorkingTimes_StartEarlier").Replace("\\n", System.Environment.NewLine);
            _warningStartTimeBefore = AppActivity.Internationalize("kWorkingTimes_StartTimeBefore").Replace("\\n", System.Environment.NewLine);
            _warningStartIntervalLater = AppActivity.Internationalize("kWorkingTimes_StartIntervalLater").Replace("\\n", System.Environment.NewLine);
            _warningInvalidValue = AppActivity.Internationalize("kWorkingTimes_InvalidValue").Replace("\\n", System.Environment.NewLine);
        }

        /// <summary>
        /// Spinner on change, resets the grid and needed to enable/disable it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void workingTimes_ItemSelected(object sender, System.EventArgs e)
        {
            // The handler writes to Exception right away, so a later cancel does not restore the
            // previous intervals.
            grid.ResetGrid();
            if (workingTimesSpinner.SelectedItemPosition == 0)
            {
                // Nonworking clears all intervals and lists the grid read-only with only empty
                // rows.
                Exception.IsWorking = false;
                Exception.ClearIntervals();
                ListWorkingTimes(grid, false);
            }
            else
            {
                // Default intervals are set only on a switch from nonworking, so an exception that
                // is already working keeps its intervals.
                if (!Exception.IsWorking)
                {
                    Exception.SetDefaultIntervals();
                }
                Exception.IsWorking = true;
                // The working choice lists the grid as editable.
                ListWorkingTimes(grid);
            }
        }

        /// <summary>
        /// Action taken on button OK.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // canClose stays false when no grid edit is pending, and that value decides how
            // IsWorking is set below.
            bool canClose = false;

            // Validation runs only after grid edits; on failure it has already shown a warning,
            // and the dialog stays open.
            if (_validationsPending)
            {
                canClose = ValidateWorkingTimes();
                if (!canClose)
                {
                    return;
                }
            }

            // Without validation, IsWorking simply follows the spinner. After a successful
            // validation it stays true only if the spinner is on working and validation stored at
            // least one interval. For example, spinner on working with every row empty gives
            // false.
            Exception.IsWorking = workingTimesSpinner.SelectedItemPosition == 1 && (!canClose || Exception.IsWorking) ? true : false;
            // Tab 1 gives Day, tab 2 gives Week and tab 3 gives Year.
            Exception.Units = mTabToStart == 1 ? global::ValdeTra.Mpp.MPXCalendarException.RecurrenceType.Day : (mTabToStart == 2 ? global::ValdeTra.Mpp.MPXCalendarException.RecurrenceType.Week : global::ValdeTra.Mpp.MPXCalendarException.RecurrenceType.Year);
            Exception.Every = 1;

            // Weekdays are only written for the weekly type; other types leave WeekDays as it was.
            if (Exception.Units == global::ValdeTra.Mpp.MPXCalendarException.RecurrenceType.Week)
            {
                // Adds the value from fromDayOfWeek for each checked day into one byte and casts
                // the sum to RecurrenceDays; with no day checked, the result is 0.
                byte days = 0;

                if (weeklyRecurrenceSundaySwitch.Checked){ days += (byte)Exception.fromDayOfWeek(System.DayOfWeek.Sunday); }
                if (weeklyRecurrenceMondaySwitch.Checked){ days += (byte)Exception.fromDayOfWeek(System.DayOfWeek.Monday); }
                if (weeklyRecurrenceTuesdaySwitch.Checked){ days += (byte)Exception.fromDayOfWeek(System.DayOfWeek.Tuesday); }
                if (weeklyRecurrenceWednesdaySwitch.Checked){ days += (byte)Exception.fromDayOfWeek(System.DayOfWeek.Wednesday); }
                if (weeklyRecurrenceThursdaySwitch.Checked){ days += (byte)Exception.fromDayOfWeek(System.DayOfWeek.Thursday); }
                if (weeklyRecurrenceFridaySwitch.Checked) { days += (byte)Exception.fromDayOfWeek(System.DayOfWeek.Friday); }
                if (weeklyRecurrenceSaturdaySwitch.Checked) { days += (byte)Exception.fromDayOfWeek(System.DayOfWeek.Saturday); }

                Exception.WeekDays = (global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays)days;
            }

            // These fields are already written before the date checks, so the early returns below
            // leave those changes on Exception.
            System.DateTime startTime = System.DateTime.MinValue;
            System.DateTime endTime = System.DateTime.MaxValue;
            try
            {
                // Either picker text failing to parse shows a message and keeps the dialog open.
                if (!rangeOfRecurrenceStartDatapicker.ParseDate(rangeOfRecurrenceStartDatapicker.Text, out startTime)
                    || !rangeOfRecurrenceEndByDatapicker.ParseDate(rangeOfRecurrenceEndByDatapicker.Text, out endTime))
                {
                    throw new System.Exception();
                }
            }
            catch (System.Exception)
            {
                InformationDialog.Show("", AppActivity.Internationalize("kRecurring_Invalid_Yearly_Day").Replace("\\n", System.Environment.NewLine));
                return;
            }

            // A start later than the end is refused, while equal dates are accepted.
            if (System.DateTime.Compare(startTime, endTime) > 0)
            {
                InformationDialog.Show("Warning", _warningStartEarlier);
                return;
            }

            Exception.FromDate = startTime;
            Exception.ToDate = endTime;

            if (Exception.Units == global::ValdeTra.Mpp.MPXCalendarException.RecurrenceType.Year)
            {
                // Only the month and day matter for a yearly exception, so year 1 is used as a
                // neutral carrier, or year 4, the first leap year, for February 29.
                Exception.YearDate = new System.DateTime(startTime.Month == 2 && startTime.Day == 29 ? 4 : 1, startTime.Month, startTime.Day);
            }

            // The callback runs only after every value has been written, so it sees the final
            // state.
            OnOkCallback?.Invoke();

            Dismiss();
        }

        /// <summary>
        /// Action taken on button cancel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Nothing is written here; the cancel path only notifies the caller and closes.
            OnCancelCallback?.Invoke();

            Dismiss();
        }

        /// <summary>
        /// Action taken on selection of a tab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabSwitchClick(object sender, System.EventArgs e)
        {
            // Each of the three labels is either styled as selected or reset, so exactly the
            // tapped label is highlighted; mTabToStart records the tab for the OK handler.
            if (sender == dailyRecurrenceLabel)
            {
                mTabToStart = 1;

                dailyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.GetActivity(), Resource.Drawable.DetailsLeft);
                dailyRecurrenceLabel.SetTextColor(Android.Graphics.Color.White);

                // Daily shows the common recur-every row and hides the weekday switches.
                tabLayout.Visibility = Android.Views.ViewStates.Visible;
                commonLayout.Visibility = Android.Views.ViewStates.Visible;
                weeklyRecurrenceLayout.Visibility = Android.Views.ViewStates.Gone;
                commonRecurrenceWeeksLabel.Text = AppActivity.Internationalize("kDate_2_Days");
            }
            else
            {
                dailyRecurrenceLabel.Background = null;
                dailyRecurrenceLabel.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(AppActivity.GetActivity(), Resource.Color.normalBarAndText));
            }
            if (sender == weeklyRecurrenceLabel)
            {
                mTabToStart = 2;

                // The weekly tab is highlighted with a plain background color, while the other two
                // tabs use their drawables.
                weeklyRecurrenceLabel.SetBackgroundColor(AppActivity.GetColorFromInteger(AndroidX.Core.Content.ContextCompat.GetColor(AppActivity.GetActivity(), Resource.Color.normalBarAndText)));
                weeklyRecurrenceLabel.SetTextColor(Android.Graphics.Color.White);

                tabLayout.Visibility = Android.Views.ViewStates.Visible;
                commonLayout.Visibility = Android.Views.ViewStates.Visible;
                weeklyRecurrenceLayout.Visibility = Android.Views.ViewStates.Visible;
                commonRecurrenceWeeksLabel.Text = AppActivity.Internationalize("kRecurring_WeeksOn").TrimEnd(':');
                // The switches are reloaded from Exception.WeekDays on every selection of this
                // tab, so unsaved toggles are lost after switching away and back.
                weeklyRecurrenceSundaySwitch.Checked = Exception.WeekDays.HasFlag(global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays.Sunday);
                weeklyRecurrenceMondaySwitch.Checked = Exception.WeekDays.HasFlag(global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays.Monday);
                weeklyRecurrenceTuesdaySwitch.Checked = Exception.WeekDays.HasFlag(global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays.Tuesday);
                weeklyRecurrenceWednesdaySwitch.Checked = Exception.WeekDays.HasFlag(global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays.Wednesday);
                weeklyRecurrenceThursdaySwitch.Checked = Exception.WeekDays.HasFlag(global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays.Thursday);
                weeklyRecurrenceFridaySwitch.Checked = Exception.WeekDays.HasFlag(global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays.Friday);
                weeklyRecurrenceSaturdaySwitch.Checked = Exception.WeekDays.HasFlag(global::ValdeTra.Mpp.MPXCalendarException.RecurrenceDays.Saturday);
            }
            else
            {
                weeklyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.GetActivity(), Resource.Drawable.DetailsMiddle);
                weeklyRecurrenceLabel.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(AppActivity.GetActivity(), Resource.Color.normalBarAndText));
            }

            if (sender == yearlyRecurrenceLabel)
            {
                mTabToStart = 3;

                yearlyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.GetActivity(), Resource.Drawable.DetailsRight);
                yearlyRecurrenceLabel.SetTextColor(Android.Graphics.Color.White);

                // Yearly hides all pattern panels; only the range dates remain, and the OK handler
                // derives YearDate from the start date.
                tabLayout.Visibility = Android.Views.ViewStates.Gone;
                commonLayout.Visibility = Android.Views.ViewStates.Gone;
                weeklyRecurrenceLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                yearlyRecurrenceLabel.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(AppActivity.GetActivity(), Resource.Drawable.DetailsMiddle);
                yearlyRecurrenceLabel.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(AppActivity.GetActivity(), Resource.Color.normalBarAndText));
            }
        }

        /// <summary>
        /// Display exceptions in a grid
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="isEditable"></param>
        public void ListWorkingTimes(ProjectViewer_android.Classes.Grid.DetailsGrid.DetailsGrid grid, bool isEditable = true)
        {
            // Clears the existing rows in place rather than replacing the list, so a list the
            // adapter already holds is reused.
            int rowsFilled;
            if (grid.Items == null)
            {
                grid.Items = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItems();
            }
            else
            {
                for (int i = grid.Items.Count - 1; i >= 0; i--)
                {
                    grid.Items.RemoveAt(i);
                }
            }
            rowsFilled = 0;
            // Rows follow the exception's intervals. The first is always listed for a working
            // exception, the second and third only when their Interval value is above zero. With
            // Interval2 = 0 and Interval3 > 0, rows are interval 1 and interval 3, and rowsFilled
            // is 2.
            if (Exception.IsWorking)
            {
                ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem item = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem(Exception.FromTime1, Exception.ToTime1);
                grid.Items.Add(item);
                rowsFilled++;
                if (Exception.Interval2 > 0)
                {
                    item = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem(Exception.FromTime2, Exception.ToTime2);
                    grid.Items.Add(item);
                    rowsFilled++;
                }
                if (Exception.Interval3 > 0)
                {
                    item = new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem(Exception.FromTime3, Exception.ToTime3);
                    grid.Items.Add(item);
                    rowsFilled++;
                }
            }
            // rowsFilled marks the boundary between real intervals and padding; UpdateData and
            // ValidateWorkingTimes rely on it.
            grid.rowsFilled = rowsFilled;
            grid.IsEditable = isEditable;

            // Pads to three rows and then adds emptyLines more, matching UpdateData.
            for (int i = rowsFilled; i < 3; i++)
            {
                grid.Items.Add(new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem());
            }
            for (int i = 0; i < grid.emptyLines; i++)
            {
                grid.Items.Add(new ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.InfoItem());
            }

            // The adapter is notified only once the grid has been added to its container, so calls
            // made earlier just prepare the data.
            if (gridContainer.ChildCount == 1)
            {
                grid.mGridAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Validate data on ok click.
        /// </summary>
        /// <returns></returns>
        private bool ValidateWorkingTimes()
        {
            // Arrays are indexed by row; a skipped row leaves DateTime.MinValue, which the loop at
            // the end treats as no interval.
            System.DateTime[] startIntervals = new System.DateTime[3], endIntervals = new System.DateTime[3];

            for (int i = 0; i < grid.rowsFilled; i++)
            {
                try
                {
                    ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.GridItem Item = grid.Items[i];

                    // Rows with either cell empty are ignored both here and as comparison partners
                    // below.
                    if (string.IsNullOrEmpty(Item[1]) || string.IsNullOrEmpty(Item[2]))
                    {
                        continue;
                    }

                    System.DateTime start, end;
                    // Any unparsable cell jumps to the catch block, which shows the invalid-value
                    // warning.
                    if (!System.DateTime.TryParse(Item[1], out start)
                        || !System.DateTime.TryParse(Item[2], out end))
                    {
                        throw new System.Exception();
                    }

                    startIntervals[i] = start;
                    endIntervals[i] = end;

                    //Interval's first date time >= Interval's second date time
                    if (System.DateTime.Compare(startIntervals[i], endIntervals[i]) >= 0)
                    {
                        InformationDialog.Show("Warning", _warningStartTimeBefore);
                        return false;
                    }
                    // Each filled row is checked against every other one, so each pair is compared
                    // twice.
                    for (int j = 0; j < grid.rowsFilled; j++)
                    {
                        if (i != j)
                        {
                            ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid.GridItem otherItem = grid.Items[j];

                            if (string.IsNullOrEmpty(otherItem[1])
                                || string.IsNullOrEmpty(otherItem[2]))
                            {
                                continue;
                            }

                            System.DateTime otherStart, otherEnd;
                            if (!System.DateTime.TryParse(otherItem[1], out otherStart)
                                || !System.DateTime.TryParse(otherItem[2], out otherEnd))
                            {
                                throw new System.Exception();
                            }
                            //Intervals overlap
                            if (start <= otherEnd && otherStart <= end)
                            {
                                InformationDialog.Show("Warning", _warningStartIntervalLater);
                                return false;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    //Interval's formatting is not correct
                    InformationDialog.Show("Warning", _warningInvalidValue);
                    return false;
                }
            }
            // Reached only when every filled row passed; from here on, the intervals on Exception
            // are replaced.
            _validationsPending = false;

            bool isWorkingException = false;

            Exception.ClearIntervals();

            // The interval slot is the row position plus one, so a value in row 3 alone is stored
            // as the third interval.
            for (int i = 0; i < 3; i++)
            {
                if (startIntervals[i] != System.DateTime.MinValue && endIntervals[i] != System.DateTime.MinValue)
                {
                    Exception.SetInterval(startIntervals[i], endIntervals[i], (global::ValdeTra.Mpp.IntervalType)(i + 1));
                    isWorkingException = true;
                }
            }

            // IsWorking becomes true only if at least one row held both a start and an end.
            Exception.IsWorking = isWorkingException;



            return true;
        }
    }
}
