/*
 * Shows an options dialog over a project file and writes the user's choices back to that file and
 * to app-wide settings. OnCreateView inflates the layout, looks up the widgets, then runs one
 * setup method per tab. Each method loads current values from mFile, or fixed defaults when mFile
 * is null, and disables editing when AppActivity.CanEdit is false. The widgets hold pending
 * changes until buttonOK_Click copies them into the file's currency, header, edit, schedule and
 * default settings. It also saves autosave, date format, language and crash-report choices, then
 * recalculates the project on a pool thread before closing the dialog on the UI thread. The date
 * format is the exception: picking one writes it to app-wide state at once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ValdeTra.Mpp;
using ValdeTra.src.support.Tracking;
using ValdeTra.Support.Collections;
using AlveTra;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using ProjectViewer_android.Classes.Subscriptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using ProjectViewer_android.Classes.Pickers;

namespace ProjectViewer_android.Classes.Fragments.Phone.Dialogs
{
    /// <summary>
    /// Everything the user edits stays in the widgets until OK is pressed, except the date format.
    /// Cancel only dismisses the dialog.
    /// </summary>
    public class OptionsDialog : DialogFragment
    {
        // Member variables
        MPPFile mFile;
        /// <summary>
        /// Supplies the input-method service used to hide the keyboard, and the asset manager that
        /// SaveLanguage reads the language files from.
        /// </summary>
        Activity parentActivity;
        /// <summary>
        /// Maps each currency name shown in the currency spinner to its symbol. It is filled in
        /// SetCurrencyValues and read on every later change of currency.
        /// </summary>
        IReadOnlyDictionary<string, string> m_CurrencyNames;
        /// <summary>
        /// Localized names of the predefined calendars. The calendar handler compares the selected
        /// name against them to pick a description, so they must be set before that handler is
        /// attached.
        /// </summary>
        string m_StandardCalendar;
        string m_NightShiftCalendar;
        string m_24HoursCalendar;
        /// <summary>
        /// Localized weekday names in Sunday-first order for the week-start spinner, whose position
        /// is stored as WeekStartDay.
        /// </summary>
        string m_Sunday;
        string m_Monday;
        string m_Tuesday;
        string m_Wednesday;
        string m_Thursday;
        string m_Friday;
        string m_Saturday;
        /// <summary>
        /// Each array holds three label forms for one time unit, from short to long. The selected
        /// spinner position is stored as the file's time-unit option for that unit.
        /// </summary>
        string[] m_TimeUnitsMinutes;
        string[] m_TimeUnitsHours;
        string[] m_TimeUnitsDays;
        string[] m_TimeUnitsWeeks;
        string[] m_TimeUnitsMonths;
        string[] m_TimeUnitsYears;

        // Layouts and basic widgets
        View rootView;
        /// <summary>
        /// Number fields whose Text is parsed with int.Parse or float.Parse on OK, so it must hold
        /// a plain number.
        /// </summary>
        SimpleUpAndDown decimalDigitsLayout;
        TextView symbol;
        Spinner placement;
        Spinner currency;
        Switch showSummaryTasks;
        Spinner weekStart;
        Spinner projectCalendar;
        EditText company;
        EditText manager;
        CustomDateTimePicker startDate;
        EditText projectName;
        EditText comments;
        Spinner minutes;
        Spinner hours;
        Spinner days;
        Spinner weeks;
        Spinner months;
        Spinner years;
        Switch addSpace;
        Spinner durationUnits;
        Spinner workUnits;
        CustomDateTimePicker defaultStartTime;
        CustomDateTimePicker defaultEndTime;
        SimpleUpAndDown hoursPerDayLayout;
        SimpleUpAndDown hoursPerWeekLayout;
        SimpleUpAndDown daysPerMonthLayout;
        Spinner defaultUnits;
        Spinner language;
        Spinner dateFormat;
        Button cancelButton;
        Button okButton;
        /// <summary>
        /// Shows a scrollable description of the selected predefined calendar, and is left empty
        /// for any other calendar.
        /// </summary>
        TextView info;

        // Option to disable automatic saves
        Switch autosaveSwitch;
        TextView autosaveLabel;
        /// <summary>
        /// Autosave interval in minutes, with a floor of 5. Its text reaches
        /// AppActivity.SetAutoSave on OK only while the switch is on.
        /// </summary>
        SimpleUpAndDown autosaveInterval;
        TextView autosaveMinutesLabel;

        // UsageData
        bool _hasUsageDataTab = false;
        /// <summary>
        /// These usage-data widgets are assigned only in SetUsageDataTabComponents.
        /// SetLanguageForComponents and the OK handler touch them only when _hasUsageDataTab is
        /// set.
        /// </summary>
        Switch switchErrorReports;
        TextView lblUsageData;
        TextView lblErrorReportsTitle;
        TextView lblHelpUsImprove;
        TextView lblErrorReportsDetails;
        Button btnPrivacy;

		/// <summary>
		/// The file may be null. Every setup method then falls back to fixed defaults, and the OK
		/// handler skips all file writes. settingsFile is the object whose SaveOptions persists the
		/// app settings on OK.
		/// </summary>
		public OptionsDialog(MPPFile file, Activity activity, Recent settingsFile)
        {
            this.mFile = file;
            this.parentActivity = activity;
            this.SettingsFile = settingsFile;
        }

        public Recent SettingsFile { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
			// The style has to be set here, before the dialog and its view are created, for the
			// theme without a title bar to take effect.
			SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);            
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The order below matters. InitializeComponent finds every widget the later steps use.
            // SetUsageDataTabComponents must run before SetLanguageForComponents, which sets text
            // on the usage-data labels that the first method looks up.
            this.rootView = inflater.Inflate(Resource.Layout.OptionsView, container, false);
            this.InitializeComponent();

            this.SetUsageDataTabComponents();

            // Initializes the visual components for any language-oriented information.
            this.SetLanguageForComponents();
            // Hooks the date-format handler before SetGeneralSettingsTabComponents fills that
            // spinner, so the handler is already attached when the initial selection is made.
            this.SetFormComponentsFeatures();

            // Initializes the visual components contained within the GeneralSettings tab.
            this.SetGeneralSettingsTabComponents();

            // Initializes the visual components contained within the ProjectInfo tab.
            this.SetProjectInfoTabComponents();

            // Initializes the visual components contained within the Schedule tab.
            this.SetScheduleTabComponents();

            // Initializes the visual components contained within the Advanced tab.
            this.SetAdvancedTabComponents();

            // The window must draw the system bar backgrounds and must not be translucent for
            // SetStatusBarColor to have any visible effect.
            Dialog.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            Dialog.Window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);

            // SetStatusBarColor exists only from API level 21, so older devices keep their default
            // status bar.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Dialog.Window.SetStatusBarColor(ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context.GetColor(Activity, Resource.Drawable.app_primary_color_body));
            }

            // Keeps the keyboard closed when the dialog opens, even though the form starts with
            // text fields.
            Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            return this.rootView;
        }

        // This method is used by the form itself to hide the keyboard in
        // case it was previously opened.
        void EditTextFocusChange(object sender, View.FocusChangeEventArgs args)
        {
            // Only losing focus hides the keyboard. The sender is cast to EditText, so this
            // handler may only be attached to text fields.
            if (!args.HasFocus)
            {
                InputMethodManager imm = (InputMethodManager)parentActivity.GetSystemService(Android.Content.Context.InputMethodService);
                imm.HideSoftInputFromWindow(((EditText)sender).WindowToken, 0);
            }
        }

        /// <summary>
        /// Wires the OK, Cancel and date-format handlers. It stores no values, so it can run before
        /// the tab setup methods fill the widgets.
        /// </summary>
        private void SetFormComponentsFeatures()
        {
            TextView textview_General = rootView.FindViewById<TextView>(Resource.Id.textviewGeneralSettings);
            TextView textview_ProjectInfo = rootView.FindViewById<TextView>(Resource.Id.textviewProjectInfo);
            TextView textview_Schedule = rootView.FindViewById<TextView>(Resource.Id.textviewSchedule);
            TextView textview_advanced = rootView.FindViewById<TextView>(Resource.Id.textviewAdvanced);

            // Check if the user wants to make changes to the settings
            okButton.Click += new EventHandler(this.buttonOK_Click);

            // Cancels the action and closes the dialog.
            cancelButton.Click += (object a, EventArgs b) => Dialog.Dismiss();

            // This call is needed to preview the date format when selecting a different one
            dateFormat.ItemSelected += (sender, args) => {
                // Runs on each selection. The choice is written to AppActivity's date options and
                // settings at once, and then the start-date picker is reformatted with the file's
                // current default pattern.
                this.SaveDateFormatOptions();
                this.SetDatePickerProperties();
            };
        }

        private void LogoutCloudsBtn_Click(object sender, EventArgs e)
        {
            AppActivity.clearCookies(this.Activity);
            Toast.MakeText(Activity, "Logout completed!", ToastLength.Long).Show();
        }

        /// <summary>
        /// Fills the language, date-format, currency and autosave controls. Unlike the other tabs,
        /// autosave reads AppActivity.Settings rather than mFile.
        /// </summary>
        private void SetGeneralSettingsTabComponents()
        {
            // Initializes the Language combobox values with all the available languages.
            this.SetLanguages();

            // Get the Date format according to the current MPP File opened
            this.DateFormat(this.mFile, AppActivity.OptionsViewDate, AppActivity.OptionsViewDate.Default, false); //do not show default ID

            // Initializes the currency values and the visual components assigned to this feature.
            this.SetCurrencyValues();
            // In read-only mode the autosave controls are disabled. The switch only mirrors
            // whether an interval above zero is stored, and no change handler is attached.
            if (!AppActivity.CanEdit)
            {
                this.autosaveSwitch.Enabled = false;
                this.autosaveInterval.Enabled = false;
                this.autosaveMinutesLabel.Enabled = false;
                this.autosaveSwitch.Checked = AppActivity.Settings.AutosaveInterval > 0;
            }
            else
            {
                // Removing the handler before adding it leaves exactly one subscription, even if
                // this method runs again. The handler is attached before Checked is set, so
                // turning the switch on here fires it and sets the text to the minimum. The text
                // is then overwritten further down.
                this.autosaveSwitch.CheckedChange -= AutosaveSwitch_CheckedChange;
                this.autosaveSwitch.CheckedChange += AutosaveSwitch_CheckedChange;
                this.autosaveSwitch.Checked = AppActivity.Settings.AutosaveInterval > 0;

                this.autosaveInterval.Enabled = this.autosaveSwitch.Checked;
                this.autosaveMinutesLabel.Enabled = this.autosaveSwitch.Checked;
            }

            // The interval floor is 5 minutes. Example: a stored interval of 15 turns the switch
            // on and shows 15, while a stored 0 turns it off and shows 5.
            this.autosaveInterval.MinimumAmount = 5;
            this.autosaveInterval.Amount = 5;
            
            if (this.autosaveSwitch.Checked)
            {
                this.autosaveInterval.Text = AppActivity.Settings.AutosaveInterval.ToString();
            }
            else
            {
                this.autosaveInterval.Text = this.autosaveInterval.MinimumAmount.ToString();
            }
        }

        /// <summary>
        /// Enables the interval only while autosave is on. Each time the switch is turned on, the
        /// value restarts at the minimum rather than showing a previous custom value.
        /// </summary>
        private void AutosaveSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            this.autosaveInterval.Enabled = e.IsChecked;
            this.autosaveMinutesLabel.Enabled = e.IsChecked;

            if (e.IsChecked)
            {
                this.autosaveInterval.Text = this.autosaveInterval.MinimumAmount.ToString();
            }
        }

        /// <summary>
        /// Builds the date-format spinner from options.OrderList and selects the entry whose format
        /// ID equals SelectedID. b counts the entries added so far and c remembers the position to
        /// select. Example: OrderList values 3, 7, 1 with SelectedID 7 and ShowDefault false give
        /// three entries and select position 1. An ID that is not in the list leaves position 0
        /// selected.
        /// </summary>
        private void DateFormat(MPPFile file, OptionsViewDate options, int SelectedID, bool ShowDefault)
        {
            int b, c;

            var FormatList = new List<string>();

            b = 0;
            c = 0;

            // With ShowDefault, the first entry is a localized default label. It is chosen when
            // SelectedID is 255 or not a known pattern, and it shifts every format down one
            // position. SaveDateFormatOptions passes the raw spinner position to GetID, and the
            // caller here passes false, so no such entry is added.
            if (ShowDefault)
            {
                FormatList.Add(file.Lang.HPVDictionary["kTools_Options_View_DateDefault"].ToString());

                // If ID match the date default value
                if (SelectedID == 255 || !options.Patterns.Contains(SelectedID))
                {
                    c = b;
                }

                b++;
            }

            foreach (int i in options.OrderList.Values)
            {
                // Each entry is the template date rendered in format i, so the user sees a sample
                // date rather than a pattern.
                FormatList.Add(options.GetDate(options.DateTemplate, i, file));

                // If ID match the selected ID value
                if (i == SelectedID)
                {
                    c = b;
                }

                b++;
            }

            dateFormat.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, FormatList.ToArray());
            ((CustomAdapter)dateFormat.Adapter).MINWidth = 180;
            dateFormat.SetSelection(c);
        }

        /// <summary>
        /// Initializes the combobox with all the available languages within the Language folder.
        /// </summary>
        private void SetLanguages()
        {
            string[] inter_path;
            string inter_lang;
            int int_ix;
            string[] lang_path;

            // Each asset file under Languages becomes one entry with its extension removed, so a
            // file English.xml would show as English.
            inter_path = AppActivity.PhoneActivity.Assets.List("Languages");
            inter_lang = AppActivity.Language;
            int_ix = 0;

            // Create an array of strings with the language paths.
            lang_path = new string[inter_path.Length];
            for (int i = 0; i <= lang_path.Length - 1; i++)
            {
                // SaveLanguage later matches the chosen text against the LangName inside each
                // file. A file's name must therefore equal its LangName for a change of language
                // to be saved.
                lang_path[i] = System.IO.Path.GetFileNameWithoutExtension(inter_path[i]);
                // Selects the entry that equals the current language's name. If none matches, the
                // first entry stays selected.
                if (lang_path[i] == AppActivity.lang.Language)
                {
                    int_ix = i;
                }
            }

            // Establishing the values of this combobox.
            this.language.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, lang_path);
            this.language.SetSelection(int_ix);
        }

        /// <summary>
        /// Without a file, the currency fields show $, 2 decimal digits, symbol-first placement and
        /// USD.
        /// </summary>
        private void SetCurrencyValues()
        {
            this.m_CurrencyNames = CurrencySettings.GetCurrenciesDictionary();
            this.symbol.Text = this.mFile != null ? this.mFile.CurrencySettings.CurrencySymbol : "$";

            // Decimal digits are limited to the range 0 through 2.
            this.decimalDigitsLayout.MinimumAmount = 0;
            this.decimalDigitsLayout.MaximumAmount = 2;
            this.decimalDigitsLayout.Text = this.mFile != null ? this.mFile.CurrencySettings.CurrencyDigits.ToString() : 2.ToString();

            // The placement entries are built from the symbol shown, so they are rebuilt before
            // the stored position is selected.
            this.SetCurrencyPlacement(this.symbol.Text);
            this.placement.SetSelection(this.mFile != null ? this.mFile.CurrencySettings.SymbolPosition : 0);

            if (this.mFile != null)
            {
                // The spinner shows CurrencySettings.CURRENCIES in array order. OK stores the
                // selected position as CurrencyName, so that position is an index into this array.
                this.currency.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, CurrencySettings.CURRENCIES);
                this.currency.SetSelection(((CustomAdapter)this.currency.Adapter).GetPosition(this.mFile.CurrencySettings.getCurrencyName()));
            }
            else
            {
                this.currency.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, CurrencySettings.CURRENCIES);
                this.currency.SetSelection(((CustomAdapter)this.currency.Adapter).GetPosition("USD"));
            }                

            // Attached after the initial selection is set. Each later currency change replaces the
            // symbol with the dictionary's symbol for that currency.
            this.currency.ItemSelected += this.comboBoxCurrency_SelectedIndexChanged;
        }

        private void SetCurrencyPlacement(string symbol)
        {
            // Four samples in a fixed order, whose index is the stored SymbolPosition. For the
            // symbol € they read €1, 1€, € 1 and 1 €.
            string[] symbolPlacementValues = { symbol + "1", "1" + symbol, symbol + " 1", "1 " + symbol };
            this.placement.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, symbolPlacementValues);
        }

        private void comboBoxCurrency_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item text must be a key of m_CurrencyNames, because the dictionary
            // indexer throws for a missing key.
            this.symbol.Text = this.m_CurrencyNames[(string)this.currency.SelectedItem];
            this.SetCurrencyPlacement(this.symbol.Text);
            // After the list is rebuilt for the new symbol, placement goes back to the file's
            // stored position, or to 0 without a file.
            this.placement.SetSelection(this.mFile != null ? this.mFile.CurrencySettings.SymbolPosition : 0);
        }

        private void SetProjectInfoTabComponents()
        {
            this.SetDatePickerProperties();

            // Project header details
            if (this.mFile != null)
            {
                // The root task, unique ID 0, holds the project name. Copying it into ProjectTab
                // first makes the name field show the task's name rather than an older header
                // value.
                ValdeTra.Mpp.Task pTask = this.mFile.getTaskByUniqueID(0);
                this.mFile.ProjectHeader.ProjectTab = pTask.Name;
            }

            // Each text field hides the keyboard when it loses focus. The fields are read-only
            // unless AppActivity.CanEdit is true.
            this.projectName.FocusChange += this.EditTextFocusChange;
            this.projectName.Text = this.mFile != null ? this.mFile.ProjectHeader.ProjectTab : "";
            this.projectName.Enabled = AppActivity.CanEdit;

            this.manager.FocusChange += this.EditTextFocusChange;
            this.manager.Text = this.mFile != null ? this.mFile.ProjectHeader.Manager : "";
            this.manager.Enabled = AppActivity.CanEdit;

            this.company.FocusChange += this.EditTextFocusChange;
            this.company.Text = this.mFile != null ? this.mFile.ProjectHeader.Company : "";
            this.company.Enabled = AppActivity.CanEdit;

            this.comments.FocusChange += this.EditTextFocusChange;
            // Comments come from the root task's notes, not from ProjectHeader.Comments, although
            // OK writes both.
            this.comments.Text = this.mFile != null ? this.mFile.getTaskByUniqueID(0).NotesText : "";
            this.comments.Enabled = AppActivity.CanEdit;

            // Initialize the project calendar combo box with the registered calendars within the mpp file.
            string[] CalendarNames;
            int CalendarCounter;
            // Without a file no calendar names are collected, and the spinner gets one empty entry
            // so it still has a selection.
            CalendarNames = this.mFile != null ? new string[this.mFile.BaseCalendars.Count] : new string[0];
            CalendarCounter = 0;

            if (this.mFile != null)
            foreach (MPXCalendar m_Calendar in this.mFile.BaseCalendars.ToArray())
            {
                CalendarNames[CalendarCounter++] = m_Calendar.Name;
            }

            if (this.mFile != null)
            {
                this.projectCalendar.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, CalendarNames);
                // Selects the calendar whose name equals the header's Calendar value.
                this.projectCalendar.SetSelection(((CustomAdapter)this.projectCalendar.Adapter).GetPosition(this.mFile.ProjectHeader.Calendar));
            }
            else
            {
                this.projectCalendar.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, new string[] {""});
                this.projectCalendar.SetSelection(0);
            }
            
            this.projectCalendar.Enabled = AppActivity.CanEdit;

            // Constants that describe each calendar name
            this.m_StandardCalendar = AppActivity.Internationalize("kcalendar_standard");
            this.m_NightShiftCalendar = AppActivity.Internationalize("kcalendar_nightsft");
            this.m_24HoursCalendar = AppActivity.Internationalize("kcalendar_24hrs");
            this.projectCalendar.ItemSelected += this.projectCalendarCalendar_SelectedIndexChanged;
        }

        /// <summary>
        /// Function called when the calendar projectCalendarCalendar has executed its SelectedIndexChanged function.
        /// </summary>
        /// <param name="sender"> Sender of this session (Object type). </param>
        /// <param name="e"> Arguments from the event. </param>
        private void projectCalendarCalendar_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Enables the use of scrollers in the TextBox. Mainly, vertical.
            this.info.MovementMethod = new ScrollingMovementMethod();

            // In case the selected object is the standard calendar
            if ((((Spinner)sender).SelectedItem).ToString() == this.m_StandardCalendar)
            {
                // Changes the text used to describe the standard calendar.
                this.info.Text = AppActivity.Internationalize("kPredefinedCalendars_Description_Standard");
            }
            // In case the selected object is the 24hours calendar
            else if ((((Spinner)sender).SelectedItem).ToString() == this.m_24HoursCalendar)
            {
                // Changes the text used to describe the 24hours calendar.
                this.info.Text = AppActivity.Internationalize("kPredefinedCalendars_Description_24Hours");
            }
            // In case the selected object is the NightShift calendar
            else if ((((Spinner)sender).SelectedItem).ToString() == this.m_NightShiftCalendar)
            {
                // Changes the text used to describe the NightShift calendar.
                this.info.Text = AppActivity.Internationalize("kPredefinedCalendars_Description_NightShift");
            }
            else
            {
                // If it is another type (not standard calendar) it changes the value to empty.
                this.info.Text = "";
            }
        }

        private void ButtonChangeWorkingTime_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the project start date in the file's default date pattern. Without a file it shows
        /// today in the device's short date pattern. It also runs on each date-format selection, so
        /// the preview follows the chosen format.
        /// </summary>
        private void SetDatePickerProperties()
        {
            this.startDate.DateTime = this.mFile != null ? this.mFile.ProjectHeader.StartDate : DateTime.Today;
            // Patterns is indexed by the default format ID. The entry is cast to DateFormat, and
            // its string form becomes the picker's format.
            this.startDate.Format = this.mFile != null ? 
                ((ValdeTra.Mpp.DateFormat)this.mFile.OptionsViewDate.Patterns[this.mFile.OptionsViewDate.Default]).ToString() : 
                CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            this.startDate.Enabled = AppActivity.CanEdit;
        }

        /// <summary>
        /// Turns the spinner position into a format ID and stores it as AppActivity's default, in
        /// the saved settings and in the open file's options. It runs on each selection and again
        /// on OK, so a chosen format applies before OK is pressed.
        /// </summary>
        private void SaveDateFormatOptions()
        {
            AppActivity.OptionsViewDate.Default = AppActivity.OptionsViewDate.GetID(dateFormat.SelectedItemPosition);
            AppActivity.Settings.DateFormat = AppActivity.OptionsViewDate.Default;
            // save custom date format
            AppActivity.MPPFile.OptionsViewDate.Default = AppActivity.OptionsViewDate.Default;

            if (Global.HPPMode && AppActivity.mppIsOpen)
            {
                AppActivity.MPPFile.OptionsViewDate.Default = AppActivity.OptionsViewDate.Default;
            }
        }

        private void SetScheduleTabComponents()
        {
            this.InitializeWeekDaysValues();

                // Array that shows the names of the week days.
            string[] weekdays = { this.m_Sunday, this.m_Monday, this.m_Tuesday, this.m_Wednesday, this.m_Thursday, this.m_Friday, this.m_Saturday };

            // The week-start position is stored directly as WeekStartDay, so this list must stay
            // in Sunday-to-Saturday order, with 0 meaning Sunday.
            this.weekStart.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, weekdays);
            this.weekStart.SetSelection(this.mFile != null ? this.mFile.ProjectHeader.WeekStartDay : 0);
            this.weekStart.Enabled = AppActivity.CanEdit;

            // Default Time for day's starting hours management
            this.defaultStartTime.IsDateAvailable = false;
            // Only the time of day matters here. Without a file the defaults are 08:00 and 17:00,
            // both on 1 January of year 1.
            this.defaultStartTime.DateTime = this.mFile != null ? this.mFile.DateTimeSettings.DefaultStartTimeAsDate : new DateTime(1, 1, 1, 8, 0, 0);
            this.defaultStartTime.Enabled = AppActivity.CanEdit;

            // Default Time for day's ending management
            this.defaultEndTime.IsDateAvailable = false;
            this.defaultEndTime.DateTime = this.mFile != null ? this.mFile.DateTimeSettings.DefaultEndTimeAsDate : new DateTime(1, 1, 1, 17, 0, 0);
            this.defaultEndTime.Enabled = AppActivity.CanEdit;

            // Hours per day range from 0 to 24 and show the stored value cut to an integer. A
            // missing file or a value below 1 shows 8. Example: 7.5 shows 7, and 0.5 shows 8.
            this.hoursPerDayLayout.MinimumAmount = 0;
            this.hoursPerDayLayout.MaximumAmount = 24;
            this.hoursPerDayLayout.Text = this.mFile != null && (int)this.mFile.DefaultSettings.DefaultHoursInDay > 0 ? ((int)this.mFile.DefaultSettings.DefaultHoursInDay).ToString() : 8.ToString();
            this.hoursPerDayLayout.Enabled = AppActivity.CanEdit;

            // Hours per week range from 0 to 168, the hours in seven days, with a default of 40.
            // Days per month range from 0 to 100 with a default of 20. Both use the same
            // truncation as hours per day.
            this.hoursPerWeekLayout.MinimumAmount = 0;
            this.hoursPerWeekLayout.MaximumAmount = 168;
            this.hoursPerWeekLayout.Text = this.mFile != null && (int)this.mFile.DefaultSettings.DefaultHoursInWeek > 0 ? ((int)this.mFile.DefaultSettings.DefaultHoursInWeek).ToString() : 40.ToString();
            this.hoursPerWeekLayout.Enabled = AppActivity.CanEdit;

            this.daysPerMonthLayout.MinimumAmount = 0;
            this.daysPerMonthLayout.MaximumAmount = 100;
            this.daysPerMonthLayout.Text = this.mFile != null && (int)this.mFile.DefaultSettings.DefaultDaysPerMonth > 0 ? ((int)this.mFile.DefaultSettings.DefaultDaysPerMonth).ToString() : 20.ToString();
            this.daysPerMonthLayout.Enabled = AppActivity.CanEdit;

            // The task-type position is cast to and from MPPTaskTypeEnum, so this order must match
            // that enum's values.
            string[] TaskTypes = { AppActivity.Internationalize("kTaskType_units"), AppActivity.Internationalize("kTaskType_duration"), AppActivity.Internationalize("kTaskType_work") };
            this.defaultUnits.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, TaskTypes);
            this.defaultUnits.SetSelection(this.mFile != null ? (int)this.mFile.DefaultSettings.DefaultTaskType : 0);
            this.defaultUnits.Enabled = AppActivity.CanEdit;

            // Five units, from minutes to months, with no years entry. Both spinners cast the
            // position to TimeUnitsEnum, so the order must match that enum.
            string[] timeUnitsInternationalization = { AppActivity.Internationalize("kDate_2_Mins"), AppActivity.Internationalize("kDate_2_Hrs"),
                                                       AppActivity.Internationalize("kDate_2_Days"), AppActivity.Internationalize("kDate_2_Wks"),
                                                       AppActivity.Internationalize("kDate_2_Mons")};

            this.durationUnits.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, timeUnitsInternationalization);

            // Without a file, durations default to days and work defaults to hours.
            this.durationUnits.SetSelection(this.mFile != null ? (int)this.mFile.Options.Schedule.DurationTypeUnits : (int)TimeUnitsEnum.Days);
            this.durationUnits.Enabled = AppActivity.CanEdit;

            this.workUnits.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, timeUnitsInternationalization);
            this.workUnits.SetSelection(this.mFile != null ? (int)this.mFile.Options.Schedule.WorkTypeUnits : (int)TimeUnitsEnum.Hours);
            this.workUnits.Enabled = AppActivity.CanEdit;
        }

        /// <summary>
        /// This function initializes the constants used for language.
        /// </summary>
        private void InitializeWeekDaysValues()
        {
            // Fills the weekday names that the schedule tab needs before its week-start spinner is
            // built.
            this.m_Sunday = AppActivity.Internationalize("kDay_Sunday");
            this.m_Monday = AppActivity.Internationalize("kDay_Monday");
            this.m_Tuesday = AppActivity.Internationalize("kDay_Tuesday");
            this.m_Wednesday = AppActivity.Internationalize("kDay_Wednesday");
            this.m_Thursday = AppActivity.Internationalize("kDay_Thursday");
            this.m_Friday = AppActivity.Internationalize("kDay_Friday");
            this.m_Saturday = AppActivity.Internationalize("kDay_Saturday");
        }

        private void SetAdvancedTabComponents()
        {
            // Without a file, a space is added before unit labels and the project summary task is
            // hidden.
            this.addSpace.Checked = this.mFile != null ? this.mFile.Options.Edit.TimeUnits_AddSpaceBeforeLabel : 1 == 1;
            this.showSummaryTasks.Checked = this.mFile != null ? this.mFile.ProjectHeader.ShowProjectSummaryTask : false;
            this.InitializeTimeUnitsComboBoxes();
        }

        /// <summary>
        /// Initializes the time units comboboxes with their information.
        /// </summary>
        private void InitializeTimeUnitsComboBoxes()
        {
            // The arrays are built before the adapters that show them. Each spinner selects the
            // file's stored form index: 0 for short, 1 for middle, 2 for long. Without a file the
            // middle form is used, except for days, which use the long form.
            this.InitializeTimeUnits();

            this.minutes.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, m_TimeUnitsMinutes);
            this.minutes.SetSelection(this.mFile != null ? this.mFile.Options.Edit.TimeUnits_Minutes : 1);

            this.hours.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, m_TimeUnitsHours);
            this.hours.SetSelection(this.mFile != null ? this.mFile.Options.Edit.TimeUnits_Hours : 1);

            this.days.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, m_TimeUnitsDays);
            this.days.SetSelection(this.mFile != null ? this.mFile.Options.Edit.TimeUnits_Days : 2);

            this.weeks.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, m_TimeUnitsWeeks);
            this.weeks.SetSelection(this.mFile != null ? this.mFile.Options.Edit.TimeUnits_Weeks : 1);

            this.months.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, m_TimeUnitsMonths);
            this.months.SetSelection(this.mFile != null ? this.mFile.Options.Edit.TimeUnits_Months : 1);

            this.years.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.SpinnerItem, m_TimeUnitsYears);
            this.years.SetSelection(this.mFile != null ? this.mFile.Options.Edit.TimeUnits_Years : 1);
        }

        /// <summary>
        /// Starts from the built-in labels and replaces each form i, from 0 to 2, with the language
        /// dictionary's kDate_i_ entry when that key exists. Example: if only kDate_2_Hr exists,
        /// hours become h, hr and the localized long form.
        /// </summary>
        private void InitializeTimeUnits()
        {
            // Same as the java version, it initializes each time unit as an array.
            this.m_TimeUnitsMinutes = new string[] { "m", "min", "minute" };
            this.m_TimeUnitsHours = new string[] { "h", "hr", "hour" };
            this.m_TimeUnitsDays = new string[] { "d", "dy", "day" };
            this.m_TimeUnitsWeeks = new string[] { "w", "wk", "week" };
            this.m_TimeUnitsMonths = new string[] { "mo", "mon", "month" };
            this.m_TimeUnitsYears = new string[] { "y", "yr", "year" };

            // The system tries to search within the language dictionary to see the respective internationalized value.
            // In case the values are not defined within the language dictionary, they just keep the initialized value written above.

            for (int i = 0; i <= 2; i++)
            {
                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i.ToString() + "_Min"))
                {
                    this.m_TimeUnitsMinutes[i] = AppActivity.Internationalize("kDate_" + i.ToString() + "_Min");
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i.ToString() + "_Hr"))
                {
                    this.m_TimeUnitsHours[i] = AppActivity.Internationalize("kDate_" + i.ToString() + "_Hr");
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i.ToString() + "_Day"))
                {
                    this.m_TimeUnitsDays[i] = AppActivity.Internationalize("kDate_" + i.ToString() + "_Day");
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i.ToString() + "_Wk"))
                {
                    this.m_TimeUnitsWeeks[i] = AppActivity.Internationalize("kDate_" + i.ToString() + "_Wk");
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i.ToString() + "_Mon"))
                {
                    this.m_TimeUnitsMonths[i] = AppActivity.Internationalize("kDate_" + i.ToString() + "_Mon");
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i.ToString() + "_Yr"))
                {
                    this.m_TimeUnitsYears[i] = AppActivity.Internationalize("kDate_" + i.ToString() + "_Yr");
                }
            }
        }

        /// <summary>
        /// Sets _hasUsageDataTab and finds the usage-data widgets. It loads the crash-report switch
        /// from the stored tracking setting and wires the privacy button.
        /// </summary>
        private void SetUsageDataTabComponents()
        {
            this._hasUsageDataTab = true;
            LinearLayout usageDataTab = rootView.FindViewById<LinearLayout>(Resource.Id.usageDataTab);

            if (!_hasUsageDataTab)
            {
                usageDataTab.Visibility = ViewStates.Gone;
                return;
            }            

            this.switchErrorReports = rootView.FindViewById<Switch>(Resource.Id.switchErrorReports);
            this.lblUsageData = rootView.FindViewById<TextView>(Resource.Id.lblUsageData);
            this.lblErrorReportsTitle = rootView.FindViewById<TextView>(Resource.Id.lblErrorReportsTitle);
            this.lblHelpUsImprove = rootView.FindViewById<TextView>(Resource.Id.lblHelpUsImprove);
            this.lblErrorReportsDetails = rootView.FindViewById<TextView>(Resource.Id.lblErrorReportsDetails);
            this.btnPrivacy = rootView.FindViewById<Button>(Resource.Id.btnPrivacy);

            // The switch shows the saved choice. OK compares against this same stored setting to
            // decide whether to write anything.
            this.switchErrorReports.Checked = AppActivity.GetTrackCrashes(Context);

            this.btnPrivacy.Click += BtnPrivacy_Click;
        }

        private void BtnPrivacy_Click(object sender, EventArgs e)
        {
            // Picks one of two privacy pages by AppActivity.IsProjectViewer. It opens the page
            // with a view intent, which hands the link to whichever app handles web pages.
            string url = AppActivity.IsProjectViewer ? "https://www.app-one.example/privacy/" : "https://www.app-two.example/privacy/";
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Finds every widget the other methods use, so it must run right after inflation and
        /// before any setup method. When the root view is a LockableLayout, its DismissParent
        /// callback is set to close this dialog.
        /// </summary>
        private void InitializeComponent()
        {
            var locklay = this.rootView as LockableLayout;
            if (locklay != null)
            {
                locklay.DismissParent = () =>
                {
                    this.Dismiss();
                };
            }

            // Option to disable automatic saves
            this.autosaveSwitch = this.rootView.FindViewById<Switch>(Resource.Id.SwitchAutosave);
            this.autosaveLabel = this.rootView.FindViewById<TextView>(Resource.Id.labelAutoSave);

            this.autosaveInterval = this.rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upanddownAutoSave);
            this.autosaveMinutesLabel = this.rootView.FindViewById<TextView>(Resource.Id.labelAutoSaveMinutes);

            this.decimalDigitsLayout = this.rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upanddownDecimaldigits);
            this.symbol = this.rootView.FindViewById<TextView>(Resource.Id.textBoxSymbol);
            this.placement = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxPlacement);
            this.currency = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxCurrency);
            this.showSummaryTasks = this.rootView.FindViewById<Switch>(Resource.Id.switchShowSummaryTasks);
            this.showSummaryTasks.Checked = false;
            this.weekStart = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxWeekStart);
            this.projectCalendar = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxCalendar);
            this.company = this.rootView.FindViewById<EditText>(Resource.Id.textBoxCompany);
            this.manager = this.rootView.FindViewById<EditText>(Resource.Id.textBoxManager);
            this.startDate = this.rootView.FindViewById<CustomDateTimePicker>(Resource.Id.datePickerStartDate);
            this.projectName = this.rootView.FindViewById<EditText>(Resource.Id.textBoxProjectName);
            this.comments = this.rootView.FindViewById<EditText>(Resource.Id.textBoxComments);
            this.minutes = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxMinutes);
            this.hours = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxHours);
            this.days = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxDays);
            this.weeks = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxWeeks);
            this.months = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxMonths);
            this.years = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxYears);
            this.addSpace = this.rootView.FindViewById<Switch>(Resource.Id.switchAddSpace);
            this.durationUnits = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxDurationUnits);
            this.workUnits = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxWorkingUnits);
            this.defaultStartTime = this.rootView.FindViewById<CustomDateTimePicker>(Resource.Id.datePickerDefaultStart);
            this.defaultEndTime = this.rootView.FindViewById<CustomDateTimePicker>(Resource.Id.datePickerDefaultEnd);
            this.hoursPerDayLayout = this.rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upanddownHoursPerDay);
            this.hoursPerWeekLayout = this.rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upanddownHoursPerWeek);
            this.daysPerMonthLayout = this.rootView.FindViewById<SimpleUpAndDown>(Resource.Id.upanddownDaysPerMonth);
            this.defaultUnits = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxDefaulUnits);
            this.language = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxLanguage);
            this.dateFormat = this.rootView.FindViewById<Spinner>(Resource.Id.comboBoxDateFormat);
            this.cancelButton = this.rootView.FindViewById<Button>(Resource.Id.buttonCancel);
            this.okButton = this.rootView.FindViewById<Button>(Resource.Id.buttonOK);
            this.info = this.rootView.FindViewById<TextView>(Resource.Id.textViewInfo);
        }

        /// <summary>
        /// Called when the button OK has been pressed and the user wants to save the settings of this form (options).
        /// </summary>
        /// <param name="sender"> Sender of this session (Object type). </param>
        /// <param name="e"> Arguments from the event. </param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The loading dialog stays up until the background recalculation finishes and the
            // UI-thread callback dismisses it.
            var dialog = new LoadingDialog();
            
            dialog.Show(this.Activity.FragmentManager, "Loading Dialog");

            // Save the project autosave settings
            if (autosaveSwitch.Checked)
            {
                // int.Parse throws on non-numeric text, so the interval field must hold a whole
                // number. Turning autosave off is stored as an interval of 0, which is also how
                // setup reads it back as off.
                AppActivity.SetAutoSave(int.Parse(autosaveInterval.Text));
            }
            else
            {
                AppActivity.SetAutoSave(0);
            }

            // Save the settings for the entire application (not only the mpp file)
            this.SaveDateFormatOptions();
            // App-wide settings are saved after the date format is written into them, so the saved
            // options include it. Everything from here to the end of the usage-data block needs a
            // file. Without one, only autosave, date format and language are saved.
            SettingsFile.SaveOptions();

            if (this.mFile != null)
            {
                // Save the settings for the currencies.
                this.mFile.CurrencySettings.CurrencyDigits = int.Parse(decimalDigitsLayout.Text);
                // The symbol, placement index and currency index are copied straight from the
                // widgets. The digits come from the parsed text above.
                this.mFile.CurrencySettings.CurrencySymbol = symbol.Text;
                this.mFile.CurrencySettings.SymbolPosition = placement.SelectedItemPosition;
                this.mFile.CurrencySettings.CurrencyName = currency.SelectedItemPosition;
                this.mFile.UpdateCurrencyFormat("");

                // Save the settings defined within the Project Info tab
                this.mFile.ProjectHeader.ShowProjectSummaryTask = this.showSummaryTasks.Checked;

                // Checks if the settings for the Project Summary Task indicates to not show it and the
                // the Project Summary Task row is currently expanded, the row remains expanded. This is to recover
                // the Project Summany Task row in case the user likes to restore the row and see it again.
                if (!this.showSummaryTasks.Checked)
                {
                    ((ValdeTra.Mpp.Task)this.mFile.AllTasks[0]).Collapsed = false;
                }
                // Header fields are written from the spinner positions and field texts, and the
                // calendar is stored by its displayed name.
                this.mFile.ProjectHeader.WeekStartDay = this.weekStart.SelectedItemPosition;
                this.mFile.ProjectHeader.Calendar = this.projectCalendar.SelectedItem.ToString();
                this.mFile.ProjectHeader.Company = this.company.Text;
                this.mFile.ProjectHeader.Manager = this.manager.Text;
                this.mFile.ProjectHeader.StartDate = this.startDate.DateTime;
                this.mFile.ProjectHeader.ProjectTab = this.projectName.Text;
                this.mFile.ProjectHeader.Comments = this.comments.Text;

                // The root task mirrors the name and comments, matching how the project info tab
                // read them.
                ValdeTra.Mpp.Task project = this.mFile.getTaskByUniqueID(0);
                project.Name = this.mFile.ProjectHeader.ProjectTab;
                project.Notes = this.comments.Text;

                // Save the settings defined within the Advanced tab
                this.mFile.Options.Edit.TimeUnits_Minutes = this.minutes.SelectedItemPosition;
                this.mFile.Options.Edit.TimeUnits_Hours = this.hours.SelectedItemPosition;
                this.mFile.Options.Edit.TimeUnits_Days = this.days.SelectedItemPosition;
                this.mFile.Options.Edit.TimeUnits_Weeks = this.weeks.SelectedItemPosition;
                this.mFile.Options.Edit.TimeUnits_Months = this.months.SelectedItemPosition;
                this.mFile.Options.Edit.TimeUnits_Years = this.years.SelectedItemPosition;
                this.mFile.Options.Edit.TimeUnits_AddSpaceBeforeLabel = this.addSpace.Checked;

                // Save the settings defined within the Schedule tab
                TimeUnitsEnum newDurationUnits = (TimeUnitsEnum)this.durationUnits.SelectedItemPosition;

                // Each change is detected before the new value overwrites the stored one. Both
                // flags are passed on to UpdateUnits.
                bool unitsChanged = (this.mFile.Options.Schedule.DurationTypeUnits != newDurationUnits);
                this.mFile.Options.Schedule.DurationTypeUnits = newDurationUnits;

                TimeUnitsEnum newWorkUnits = (TimeUnitsEnum)this.workUnits.SelectedItemPosition;
                bool workUnitsChanged = (this.mFile.Options.Schedule.WorkTypeUnits != newWorkUnits);
                this.mFile.Options.Schedule.WorkTypeUnits = newWorkUnits;

                DateTime dt1;
                // Only the time of day is kept, on 1 January of year 1. For example, 08:30 on any
                // date becomes 0001-01-01 08:30. Text that does not parse leaves the stored time
                // unchanged.
                if (DateTime.TryParse(this.defaultStartTime.Text, out dt1))
                {
                    this.mFile.DateTimeSettings.setDefaultStartTime = new DateTime(dt1.TimeOfDay.Ticks);
                }

                DateTime dt2;
                if (DateTime.TryParse(this.defaultEndTime.Text, out dt2))
                {
                    this.mFile.DateTimeSettings.setDefaultEndTime = new DateTime(dt2.TimeOfDay.Ticks);
                }

                // These three comparisons must stay ahead of the assignments below. Otherwise they
                // would compare the new values with themselves and always give false.
                // A shown value equal to the stored one cut to an integer keeps the stored fraction.
                var hoursPerDay = float.Parse(this.hoursPerDayLayout.Text) == (int)this.mFile.DefaultSettings.DefaultHoursInDay ? this.mFile.DefaultSettings.DefaultHoursInDay : float.Parse(this.hoursPerDayLayout.Text);
                var hoursPerWeek = float.Parse(this.hoursPerWeekLayout.Text) == (int)this.mFile.DefaultSettings.DefaultHoursInWeek ? this.mFile.DefaultSettings.DefaultHoursInWeek : float.Parse(this.hoursPerWeekLayout.Text);
                var daysPerMonth = float.Parse(this.daysPerMonthLayout.Text) == (int)this.mFile.DefaultSettings.DefaultDaysPerMonth ? this.mFile.DefaultSettings.DefaultDaysPerMonth : float.Parse(this.daysPerMonthLayout.Text);
                // hoursChanged is true if any of the three values differs from what the file
                // holds. Example: a stored 7.5 hours shown as 7 keeps 7.5 and changes nothing,
                // while 8 replaces it and sets the flag.
                bool hoursChanged = this.mFile.DefaultSettings.DefaultHoursInDay != hoursPerDay;
                hoursChanged |= this.mFile.DefaultSettings.DefaultHoursInWeek != hoursPerWeek;
                hoursChanged |= this.mFile.DefaultSettings.DefaultDaysPerMonth != daysPerMonth;

                this.mFile.DefaultSettings.DefaultHoursInDay = hoursPerDay;
                this.mFile.DefaultSettings.DefaultHoursInWeek = hoursPerWeek;
                this.mFile.DefaultSettings.DefaultDaysPerMonth = daysPerMonth;
                this.mFile.DefaultSettings.DefaultTaskType = (MPPTaskTypeEnum)this.defaultUnits.SelectedItemPosition;
                // Runs after every unit, hour and task-type setting is stored, so UpdateUnits sees
                // the new values along with the three flags.
                this.mFile.UpdateUnits(unitsChanged, workUnitsChanged, hoursChanged);

                // Crash reporting is written only when the switch differs from the stored value.
                // Turning it off also stops tracking at once, while turning it on only stores the
                // choice here.
                if (_hasUsageDataTab)
                { 
                    var usageDataEnabled = AppActivity.GetTrackCrashes(Context);
                    if (switchErrorReports.Checked != usageDataEnabled)
                    {
                        AppActivity.SetTrackCrashes(Context, switchErrorReports.Checked);
                        
                        if (!switchErrorReports.Checked)
                        {
                            Tracking.SetCrashesTrackingEnabled(false);
                        }
                    }
                }
            }

            // Runs whether or not a file is open, and reads the language asset files on the UI
            // thread.
            this.SaveLanguage();
            
            // Create a thread to calculate the MPP File in background while showing the dialog
            ThreadPool.QueueUserWorkItem(state => 
            {
                // Recalculation runs off the UI thread, and only for an open file that can be
                // edited.
                if (AppActivity.CanEdit && this.mFile != null)
                {
                    this.mFile.CalculateProject();
                }

                // Dialogs and screens must be touched on the UI thread, so closing and refreshing
                // are posted back there after the calculation.
                AppActivity.RunOnUiThreadHelper.Execute(() => 
                {
                    dialog.Dismiss();
                    Dismiss();
                    AppActivity.RefreshCurrentScreen(true);
                });
            });           
        }
        
        /// <summary>
        /// Saves the language only when the chosen entry's file names a language other than the
        /// current one. The choice is stored as a culture LCID string.
        /// </summary>
        private void SaveLanguage()
        {
            // Checks if the selected language is different than the last for the MPP File and establishes
            // the new language according to the user choice.
            string[] inter_path;
            string inter_lang;

            // Lists the same asset files that SetLanguages turned into spinner entries.
            inter_path = parentActivity.Assets.List("Languages");
            inter_lang = AppActivity.lang.Language;

            // Browse for all the available languages (within the Languages Folder)
            foreach (string filename in inter_path)
            {
                XmlDocument xmldoc = new XmlDocument();
                Stream readinstream = parentActivity.Assets.Open("Languages/" + filename);
                xmldoc.Load(readinstream);
                // Each language file must contain Root/Info/LangName, because InnerText is read
                // from the node without a null check.
                string lang_temp = xmldoc.SelectSingleNode("//Root/Info/LangName").InnerText;

                // Finds the item selected (the language that the user wants to save as default).
                if (this.language.SelectedItem.ToString() == lang_temp)
                {
                    // In case the selected language is different from the language configured in the application.
                    if (xmldoc.SelectSingleNode("//Root/Info/SLangName").InnerText != AppActivity.Language)
                    {
                        // The CultureName text becomes an LCID string; for example, en-US gives
                        // 1033. An unknown culture name makes the CultureInfo constructor throw.
                        AppActivity.LanguageID = new CultureInfo(xmldoc.SelectSingleNode("//Root/Info/CultureName").InnerText).LCID.ToString();
                        AppActivity.Settings.SaveLanguage(AppActivity.LanguageID);
                    }

                    xmldoc.RemoveAll();
                    xmldoc = null;
                    // The stream is closed on both the matching and the non-matching path, and the
                    // loop stops at the first match.
                    readinstream.Close();
                    break;
                }
                else
                {
                    xmldoc.RemoveAll();
                    xmldoc = null;
                    readinstream.Close();
                }
            }
        }

        /// <summary>
        /// Sets every visible label from the language dictionary. Many entries have their trailing
        /// colons trimmed, so Currency: shows as Currency.
        /// </summary>
        private void SetLanguageForComponents()
        {
            // Only trailing colons are removed, because TrimEnd leaves colons inside the text
            // alone.
            char[] arrays = { ':' };

            // Dialog Information
            rootView.FindViewById<TextView>(Resource.Id.dialogBarTitle).Text = AppActivity.Internationalize("kTools_OptionsTitle");

            // Tab layout
            rootView.FindViewById<TextView>(Resource.Id.textviewGeneralSettings).Text = AppActivity.Internationalize("kTools_Options_GeneralSettings");
            rootView.FindViewById<TextView>(Resource.Id.textviewProjectInfo).Text = AppActivity.Internationalize("kTools_Options_ProjectInfo");
            rootView.FindViewById<TextView>(Resource.Id.textviewSchedule).Text = AppActivity.Internationalize("kTools_Options_Schedule");
            rootView.FindViewById<TextView>(Resource.Id.textviewAdvanced).Text = AppActivity.Internationalize("kTools_Options_Advanced");

            // Buttons
            rootView.FindViewById<TextView>(Resource.Id.buttonOK).Text = AppActivity.Internationalize("kOK");
            rootView.FindViewById<TextView>(Resource.Id.buttonCancel).Text = AppActivity.Internationalize("kCancel");

            // Labels        
            rootView.FindViewById<TextView>(Resource.Id.labelLanguage).Text = AppActivity.Internationalize("kFRMSelectLanguage_Language");
            rootView.FindViewById<TextView>(Resource.Id.labelChanges).Text = AppActivity.Internationalize("kLanguage_Restart");
            // The section below is what describes Date Format section.
            rootView.FindViewById<TextView>(Resource.Id.labelDateFormat).Text = AppActivity.Internationalize("kTools_Options_View_DateFormat");
            rootView.FindViewById<TextView>(Resource.Id.labelCurrency).Text = AppActivity.Internationalize("kDashboard_Currency").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelSymbol).Text = AppActivity.Internationalize("kTools_Options_View_Symbol").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelDecimalDigits).Text = AppActivity.Internationalize("kTools_Options_View_DecimalDigits").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelPlacement).Text = AppActivity.Internationalize("kTools_Options_View_Placement").TrimEnd(arrays);
            // autosaveLabel is a field rather than a lookup, so InitializeComponent must already
            // have run.
            this.autosaveLabel.Text = AppActivity.Internationalize("kAutosave_Interval");
            this.autosaveMinutesLabel.Text = AppActivity.Internationalize("kDate_2_Mins");
            rootView.FindViewById<TextView>(Resource.Id.labelOutline).Text = AppActivity.Internationalize("kTools_Options_View_OutlineOptions");
            rootView.FindViewById<TextView>(Resource.Id.labelShowSummaryTasks).Text = AppActivity.Internationalize("kTools_Options_View_ShowSummaryTasks");

            // Time unit groupboxs labels
            rootView.FindViewById<TextView>(Resource.Id.labelTimeUnits).Text = AppActivity.Internationalize("kTools_Options_General_ViewOptions");
            rootView.FindViewById<TextView>(Resource.Id.labelMinutes).Text = AppActivity.Internationalize("kTools_Options_General_Minutes").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelHours).Text = AppActivity.Internationalize("kTools_Options_General_Hours").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelDays).Text = AppActivity.Internationalize("kTools_Options_General_Days").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelWeeks).Text = AppActivity.Internationalize("kTools_Options_General_Weeks").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelMonths).Text = AppActivity.Internationalize("kTools_Options_General_Months").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelYears).Text = AppActivity.Internationalize("kTools_Options_General_Years").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelAddSpace).Text = AppActivity.Internationalize("kTools_Options_General_AddSpace");

            // Project Information Tab
            rootView.FindViewById<TextView>(Resource.Id.labelName).Text = AppActivity.Internationalize("kFRMODBC_CP_ProjectName");
            rootView.FindViewById<TextView>(Resource.Id.labelManager).Text = AppActivity.Internationalize("kFRMProperties_Manager").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelCompany).Text = AppActivity.Internationalize("kFRMProperties_Company").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelComments).Text = AppActivity.Internationalize("kFRMProperties_Comments").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelStartDate).Text = AppActivity.Internationalize("kFRMProperties_Startdate").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelCalendar).Text = AppActivity.Internationalize("kFRMCal_ProjCal");

            // Schedule Infornation Tab
            rootView.FindViewById<TextView>(Resource.Id.labelWeekStart).Text = AppActivity.Internationalize("kTools_Options_Calendar_WeekStarts").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelDefaultStart).Text = AppActivity.Internationalize("kTools_Options_Calendar_DefaultStart").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelDefaultEnd).Text = AppActivity.Internationalize("kTools_Options_Calendar_DefaultEnd").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelChangeWorkingHours).Text = AppActivity.Internationalize("kTools_Options_View_DurationIsEnteredIn").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelWorkingUnits).Text = AppActivity.Internationalize("kTools_Options_View_WorkIsEnteredIn").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelHoursPerDay).Text = AppActivity.Internationalize("kTools_Options_Calendar_HoursPerDay").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelHoursPerWeek).Text = AppActivity.Internationalize("kTools_Options_Calendar_HoursPerWeek").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelHoursPerMonth).Text = AppActivity.Internationalize("kTools_Options_Calendar_DaysPerMonth").TrimEnd(arrays);
            rootView.FindViewById<TextView>(Resource.Id.labelDefaultUnits).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_TaskType").TrimEnd(arrays);

            // Constants that describe each day
            this.m_Sunday = AppActivity.Internationalize("kDay_Sunday");
            // These names are set here and again in InitializeWeekDaysValues, before the weekday
            // spinner is built.
            this.m_Monday = AppActivity.Internationalize("kDay_Monday");
            this.m_Tuesday = AppActivity.Internationalize("kDay_Tuesday");
            this.m_Wednesday = AppActivity.Internationalize("kDay_Wednesday");
            this.m_Thursday = AppActivity.Internationalize("kDay_Thursday");
            this.m_Friday = AppActivity.Internationalize("kDay_Friday");
            this.m_Saturday = AppActivity.Internationalize("kDay_Saturday");

            // Usage Data
            if (_hasUsageDataTab)
            {
                // Requires SetUsageDataTabComponents to have found these labels first.
                lblUsageData.Text = AppActivity.Internationalize("kTracking_UsageData");
                lblErrorReportsTitle.Text = AppActivity.Internationalize("kTracking_ErrorReports");
                // The localized text is used as a format string with the application name as its
                // only argument.
                lblHelpUsImprove.Text = string.Format(AppActivity.Internationalize("kTracking_HelpUsImprove"), AppActivity.ApplicationName);
                lblErrorReportsDetails.Text = AppActivity.Internationalize("kTracking_ErrorReportsDetails");
            }
        }
    }
}
