/*
 * Shows a tabbed options dialog that loads application settings and the open project's properties
 * into spinners, switches, text fields and pickers, and writes them back when OK is pressed.
 * OnCreateView fixes the order of setup: views are looked up first, then the usage-data views,
 * then labels are translated and event handlers attached, and then each tab is filled from mFile,
 * with built-in defaults used where mFile is null. State is shared through AppActivity, which
 * holds the date-format options, settings, language and edit permission; these are read and
 * written there as well as on mFile. On OK, values are copied into mFile and the settings. The
 * project is then recalculated on a pool thread, and the dialog is dismissed and the screen
 * refreshed back on the UI thread.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ValdeTra.Mpp;
using ValdeTra.src.support;
using AndroidX.Core.Content;
using AlveTra;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using ProjectViewer_android.Classes.Pickers;
using Task = System.Threading.Tasks.Task;

namespace ProjectViewer_android
{

	class OptionsDialog : DialogFragment
    {
        View rootView;
        /// <summary>
        /// Project whose header, currency, calendar and unit options the tabs show and the OK
        /// handler writes. Most reads check it for null and fall back to fixed defaults.
        /// </summary>
        private ValdeTra.Mpp.MPPFile mFile;
        /// <summary>
        /// Activity used for assets, system services, drawables and colours, and as the owner of
        /// the dialog built in OnCreateDialog.
        /// </summary>
        private Activity parentActivity;
        /// <summary>
        /// Maps each currency name in the currency spinner to its symbol. It is filled by
        /// SetCurrencyValues and read whenever the currency selection changes.
        /// </summary>
        private IReadOnlyDictionary<string, string> m_CurrencyNames;
        /// <summary>
        /// Localized names of the three built-in calendars.
        /// projectCalendarCalendar_SelectedIndexChanged compares the selected calendar name against
        /// them to choose a description.
        /// </summary>
        private string m_StandardCalendar;
        private string m_NightShiftCalendar;
        private string m_24HoursCalendar;
        /// <summary>
        /// Localized weekday names, Sunday first, so the week-start spinner position 0 to 6 is the
        /// value stored in WeekStartDay.
        /// </summary>
        private string m_Sunday;
        private string m_Monday;
        private string m_Tuesday;
        private string m_Wednesday;
        private string m_Thursday;
        private string m_Friday;
        private string m_Saturday;
        /// <summary>
        /// Label choices for each time unit, normally three forms from short to long. The chosen
        /// index, not the text, is saved to the file's edit options.
        /// </summary>
        private string[] m_TimeUnitsMinutes;
        private string[] m_TimeUnitsHours;
        private string[] m_TimeUnitsDays;
        private string[] m_TimeUnitsWeeks;
        private string[] m_TimeUnitsMonths;
        private string[] m_TimeUnitsYears;
        private TextView tabGeneralSettings;
        private TextView tabProjectInfo;
        private TextView tabSchedule;
        private TextView tabAdvanced;
        private SimpleUpAndDown decimalDigitsLayout;
        private TextView symbol;
        private Spinner placement;
        private Spinner currency;
        private Switch showSummaryTasks;
        private Spinner weekStart;
        private Spinner projectCalendar;
        private EditText company;
        private EditText manager;
        private CustomDateTimePicker startDate;
        private EditText projectName;
        private EditText comments;
        private Spinner minutes;
        private Spinner hours;
        private Spinner days;
        private Spinner weeks;
        private Spinner months;
        private Spinner years;
        private Switch addSpace;
        private Spinner durationUnits;
        private Spinner workUnits;
        private CustomDateTimePicker defaultStartTime;
        private CustomDateTimePicker defaultEndTime;
        private SimpleUpAndDown hoursPerDayLayout;
        private SimpleUpAndDown hoursPerWeekLayout;
        private SimpleUpAndDown daysPerMonthLayout;
        private Spinner defaultUnits;
        private Spinner newTask;
        private Spinner language;
        private Spinner dateFormat;
        private Button cancelButton;
        private Button okButton;
        private TextView info;
        private Button additionalCalendars;
        private Switch autosaveSwitch;
        private TextView autosaveLabel;
        private SimpleUpAndDown autosaveInterval;
        private TextView autosaveMinutesLabel;
        /// <summary>
        /// Gates translation of the usage-data labels and the crash-report save in the OK handler.
        /// It is set at the start of SetUsageDataTabComponents, which runs before either of them
        /// reads it.
        /// </summary>
        private bool _hasUsageDataTab = false;

        /// <summary>
        /// Invoked from OnDismiss after the base dismissal, whether the dialog was closed by OK, by
        /// Cancel or otherwise.
        /// </summary>
        public System.Action DismissCallback { get; set; }
        /// <summary>
        /// Receives SaveOptions on OK, before any project value is written.
        /// </summary>
        public Recent SettingsFile { get; set; }
        private Switch switchErrorReports;
        private TextView tabUsageData;
        private TextView lblErrorReportsTitle;
        private TextView lblHelpUsImprove;
        private TextView lblErrorReportsDetails;
        private Button btnPrivacy;
		/// <summary>
		/// Tab shown first: 1 is general settings, 2 project info, 3 schedule, and any other value
		/// the advanced tab.
		/// </summary>
		int selectedTab = 1;

		/// <summary>
		/// Starts on the general settings tab, because selectedTab keeps its initial value of 1.
		/// </summary>
		public OptionsDialog(MPPFile file, Activity activity, Recent settingsFile)
		{
			mFile = file;
			parentActivity = activity;
			SettingsFile = settingsFile;
		}

		/// <summary>
		/// selectedTab follows the numbering tested in OnCreateView, so the usage-data tab cannot
		/// be chosen as the starting tab this way.
		/// </summary>
		public OptionsDialog(MPPFile file, Activity activity, Recent settingsFile, int selectedTab)
		{
			mFile = file;
			parentActivity = activity;
			SettingsFile = settingsFile;
			this.selectedTab = selectedTab;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching it to the container; the dialog created in OnCreateDialog
            // hosts it.
            rootView = inflater.Inflate(Resource.Layout.option, container, false);

            // View lookups must come first, because the translation step and the handler wiring
            // below use fields set here, such as autosaveLabel, additionalCalendars and okButton.
            InitializeComponent();

            // Runs before SetLanguageForComponents because that step writes text into tabUsageData
            // and into the error-report labels found here.
            SetUsageDataTabComponents();

            SetLanguageForComponents();
            // Handlers are attached before the tabs are filled, so the date-format ItemSelected
            // handler is already in place when DateFormat sets the initial selection.
            SetFormComponentsFeatures();

            SetGeneralSettingsTabComponents();
            SetProjectInfoTabComponents();
            SetScheduleTabComponents();
            SetAdvancedTabComponents();

            // Passing the field itself as sender lets TabSwitchClick's reference comparison choose
            // the panel and styling, just as a tap on that tab would.
            if (selectedTab == 1)
			{
				TabSwitchClick(tabGeneralSettings, new EventArgs());
			}
			else if (selectedTab == 2)
			{
				TabSwitchClick(tabProjectInfo, new EventArgs());
			}
			else if (selectedTab == 3)
			{
				TabSwitchClick(tabSchedule, new EventArgs());
			}
			else
			{
				TabSwitchClick(tabAdvanced, new EventArgs());
			}

			return rootView;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Removes the title bar and makes the window background transparent, so only the
            // inflated layout's own drawing shows.
            var dialog = new TouchEventDialog(parentActivity);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));

            return dialog;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Dialog is null when the fragment is not shown as a dialog, and there is then no
            // window to size.
            if (Dialog == null)
            {
                return;
            }

            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
            {
                // Width is the smaller of the screen width and the alertDialogWidth dimension; for
                // example, a 600 px screen and an 800 px dimension give 600. Height wraps the
                // content, and phones keep the default window size.
                int alertDialogWidth = System.Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.alertDialogWidth));
                Dialog.Window.SetLayout(alertDialogWidth, ViewGroup.LayoutParams.WrapContent);
            }
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Base handling runs first, then the optional callback, so the callback sees the
            // dialog already dismissed.
            base.OnDismiss(dialog);

            if (DismissCallback != null)
                DismissCallback();
        }

        #region Events

        private void EditTextFocusChange(object sender, View.FocusChangeEventArgs args)
        {
            // Hides the soft keyboard, using that field's window token, once an edit field loses
            // focus. Gaining focus does nothing here.
            if (!args.HasFocus)
            {
                var imm = (InputMethodManager)(parentActivity).GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(((EditText)sender).WindowToken, 0);
            }
        }

        /// <summary>
        /// Handles clicks on all five tab labels and the initial tab choice. The sender must be one
        /// of the tab fields, or no panel becomes visible.
        /// </summary>
        private void TabSwitchClick(object sender, EventArgs e)
        {
            // Panels are looked up on every click. Only the panel matching the sender is Visible;
            // the rest are Invisible and so still keep their layout space.
            LinearLayout tabGeneralSettingsView = rootView.FindViewById<LinearLayout>(Resource.Id.tabGeneralSettingsView);
            LinearLayout tabProjectInfoView = rootView.FindViewById<LinearLayout>(Resource.Id.tabProjectInfoView);
            LinearLayout tabScheduleView = rootView.FindViewById<LinearLayout>(Resource.Id.tabScheduleView);
            LinearLayout tabAdvancedView = rootView.FindViewById<LinearLayout>(Resource.Id.tabAdvancedView);
            LinearLayout tabUsageDataView = rootView.FindViewById<LinearLayout>(Resource.Id.tabUsageDataView);

            tabGeneralSettingsView.Visibility = sender == tabGeneralSettings ? ViewStates.Visible : ViewStates.Invisible;
            tabProjectInfoView.Visibility = sender == tabProjectInfo ? ViewStates.Visible : ViewStates.Invisible;
            tabScheduleView.Visibility = sender == tabSchedule ? ViewStates.Visible : ViewStates.Invisible;
            tabAdvancedView.Visibility = sender == tabAdvanced ? ViewStates.Visible : ViewStates.Invisible;
            tabUsageDataView.Visibility = sender == tabUsageData ? ViewStates.Visible : ViewStates.Invisible;

            // The first tab gets a right-border drawable when selected and no background
            // otherwise. The last tab, usage data, gets a left-border drawable when selected. The
            // three middle tabs fill with the BaseText colour when selected. Every unselected tab
            // except the first gets the top-middle border drawable, and every unselected tab uses
            // BaseText text.
            if (sender == tabGeneralSettings)
            {
                tabGeneralSettings.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.blue_background_right_border);
                tabGeneralSettings.SetTextColor(Color.White);
            }
            else
            {
                tabGeneralSettings.Background = null;
                tabGeneralSettings.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.BaseText));
            }

            if (sender == tabProjectInfo)
            {
                tabProjectInfo.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(parentActivity, Resource.Color.BaseText)));
                tabProjectInfo.SetTextColor(Color.White);
            }
            else
            {
                tabProjectInfo.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.blue_background_top_middle_border);
                tabProjectInfo.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.BaseText));
            }

            if (sender == tabSchedule)
            {
                tabSchedule.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(parentActivity, Resource.Color.BaseText)));
                tabSchedule.SetTextColor(Color.White);
            }
            else
            {
                tabSchedule.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.blue_background_top_middle_border);
                tabSchedule.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.BaseText));
            }

            if (sender == tabAdvanced)
            {
                tabAdvanced.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(parentActivity, Resource.Color.BaseText)));
                tabAdvanced.SetTextColor(Color.White);
            }
            else
            {
                tabAdvanced.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.blue_background_top_middle_border);
                tabAdvanced.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.BaseText));
            }

            if (sender == tabUsageData)
            {
                tabUsageData.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.blue_background_left_border);
                tabUsageData.SetTextColor(Color.White);
            }
            else
            {
                tabUsageData.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.blue_background_top_middle_border);
                tabUsageData.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.BaseText));
            }
        }

        /// <summary>
        /// Attaches handlers to the tab labels, OK, Cancel and the date-format spinner. It is
        /// called once from OnCreateView, after the views are found.
        /// </summary>
        private void SetFormComponentsFeatures()
        {
            // These locals shadow the fields but look up the same tab views. TabSwitchClick then
            // compares the click sender against the fields.
            TextView tabGeneralSettings = rootView.FindViewById<TextView>(Resource.Id.tabGeneralSettings);
            TextView tabProjectInfo = rootView.FindViewById<TextView>(Resource.Id.tabProjectInfo);
            TextView tabSchedule = rootView.FindViewById<TextView>(Resource.Id.tabSchedule);
            TextView tabAdvanced = rootView.FindViewById<TextView>(Resource.Id.tabAdvanced);
            TextView tabUsageData = rootView.FindViewById<TextView>(Resource.Id.tabUsageData);

            tabGeneralSettings.Click += TabSwitchClick;
            tabProjectInfo.Click += TabSwitchClick;
            tabSchedule.Click += TabSwitchClick;
            tabAdvanced.Click += TabSwitchClick;
            tabUsageData.Click += TabSwitchClick;

            okButton.Click += buttonOK_Click;
            // Cancel only dismisses, so nothing changed in the dialog is written back, apart from
            // date-format choices already saved by the handler below.
            cancelButton.Click += (sender, e) =>
            {
                Dialog.Dismiss();
            };

            // Each selection saves the format at once and reapplies the start-date picker format,
            // so the project start date on the other tab follows it before OK. Because the handler
            // is attached before the list is filled, the initial selection can run it too.
            dateFormat.ItemSelected += (sender, args) =>
            {
                SaveDateFormatOptions();

                SetDatePickerProperties();
            };
        }
		#endregion Events

		#region Initialize Components

		/// <summary>
		/// Set General Setting tab's components
		/// </summary>
		private void SetGeneralSettingsTabComponents()
        {
            // Date formats come from the app-wide AppActivity.OptionsViewDate, with its current
            // Default preselected and no extra default entry.
            SetLanguages();
            DateFormat(mFile, AppActivity.OptionsViewDate, AppActivity.OptionsViewDate.Default, false);
            SetCurrencyValues();

            // When editing is not allowed, the autosave controls are disabled but still show
            // whether autosave is on, and no change handler is attached.
            if (!AppActivity.CanEdit)
            {
                autosaveSwitch.Enabled = false;
                autosaveInterval.Enabled = false;
                autosaveMinutesLabel.Enabled = false;

                autosaveSwitch.Checked = AppActivity.Settings.AutosaveInterval > 0;
            }
            else
            {
                // Removing the handler before adding it keeps a single subscription if this method
                // runs again for the same switch.
                autosaveSwitch.CheckedChange -= AutosaveSwitch_CheckedChange;
                autosaveSwitch.CheckedChange += AutosaveSwitch_CheckedChange;

                autosaveSwitch.Checked = AppActivity.Settings.AutosaveInterval > 0;
                autosaveInterval.Enabled = autosaveSwitch.Checked;
                autosaveMinutesLabel.Enabled = autosaveSwitch.Checked;
            }

            // The interval is shown in minutes with a minimum of 5. When autosave is off the field
            // shows that minimum, so turning autosave on in this dialog starts from 5.
            autosaveInterval.MinimumAmount = 5;
            autosaveInterval.Amount = 5;
            if (autosaveSwitch.Checked)
            {
                autosaveInterval.Text = AppActivity.Settings.AutosaveInterval.ToString();
            }
            else
            {
                autosaveInterval.Text = autosaveInterval.MinimumAmount.ToString();
            }
        }

        private void AutosaveSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Only the interval field and its label follow the switch. The stored interval is
            // changed in the OK handler.
            autosaveInterval.Enabled = e.IsChecked;
            autosaveMinutesLabel.Enabled = e.IsChecked;
        }

        /// <summary>
        /// Method to list available date formats for the currently opened file.
        /// </summary>
        /// <param name="file">MPP File</param>
        /// <param name="options">List of date format options</param>
        /// <param name="SelectedID">The option to be selected by default</param>
        private void DateFormat(ValdeTra.Mpp.MPPFile file, OptionsViewDate options, int SelectedID, bool ShowDefault)
        {
            // Only the spinner position is mapped back to a pattern ID, through
            // OptionsViewDate.GetID in SaveDateFormatOptions, so the order built here must match
            // what GetID expects.
            var list = new List<string>();
            int i = 0, SelectedItemIndex = 0;

            // When the default entry is shown, it takes position 0 and is selected if SelectedID
            // is 255 or not one of the known patterns. The pattern entries then shift down by one.
            if (ShowDefault)
            {
                list.Add(file.Lang.HPVDictionary["kTools_Options_View_DateDefault"].ToString());

                if (SelectedID == 255 || !options.Patterns.Contains(SelectedID))
                {
                    SelectedItemIndex = i;
                }

                i++;
            }

            // Each pattern ID, in OrderList order, is rendered as a sample date, and the entry
            // whose ID equals SelectedID is selected. For IDs 20, 3, 7 with SelectedID 7 and no
            // default entry, position 2 is chosen; an unknown ID leaves position 0.
            foreach (int j in options.OrderList.Values)
            {
                list.Add(options.GetDate(options.DateTemplate, j, file));

                if (j == SelectedID) { SelectedItemIndex = i; }
                i++;
            }

            dateFormat.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, list.ToArray());
            ((CustomAdapter)dateFormat.Adapter).MINWidth = 180;
            dateFormat.SetSelection(SelectedItemIndex);
        }

        private void SetLanguages()
        {
            // Spinner items are the asset file names without extension. The entry equal to the
            // current language name is preselected, otherwise the first. SaveLanguage later
            // matches the chosen item against each file's LangName, so a file name and its
            // LangName must agree for a change to be saved.
            var languages = parentActivity.Assets.List("Languages");
            var currentLanguage = AppActivity.Language;
            var languageIndex = 0;
            var uienabled = new string[languages.Length];

            for (int i = 0; i < uienabled.Length; i++)
            {
                uienabled[i] = System.IO.Path.GetFileNameWithoutExtension(languages[i]);
                if (uienabled[i] == AppActivity.lang.Language)
                    languageIndex = i;
            }

            language.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, uienabled);
            language.SetSelection(languageIndex);
        }

        /// <summary>
        /// Load all possible settings for currency from the MPPFile classes or standard configuration.
        /// </summary>
        private void SetCurrencyValues()
        {
            // Without a file, the symbol is "$", the digits are 2 and the placement is 0. The
            // digits field is limited to 0 to 2.
            m_CurrencyNames = CurrencySettings.GetCurrenciesDictionary();
            
            symbol.Text = mFile != null ? mFile.CurrencySettings.CurrencySymbol : "$";

            decimalDigitsLayout.MinimumAmount = 0;
            decimalDigitsLayout.MaximumAmount = 2;
            decimalDigitsLayout.Text = mFile != null ? mFile.CurrencySettings.CurrencyDigits.ToString() : 2.ToString();

            // Placement entries are built from the current symbol, so they are rebuilt whenever
            // the symbol changes.
            SetCurrencyPlacement(symbol.Text);
            placement.SetSelection(mFile != null ? mFile.CurrencySettings.SymbolPosition : 0);

            if (mFile != null)
            {
                currency.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, CurrencySettings.CURRENCIES);
                // The selection is found from the currency name's position in CURRENCIES. The OK
                // handler stores the selected position back as CurrencyName.
                currency.SetSelection(((CustomAdapter)currency.Adapter).GetPosition(mFile.CurrencySettings.getCurrencyName()));
            }
            else
            {
                currency.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, CurrencySettings.CURRENCIES);
                currency.SetSelection(((CustomAdapter)currency.Adapter).GetPosition("USD"));
            }

            // Attached after the initial selection is set. It replaces the symbol with the one
            // mapped to the chosen name.
            currency.ItemSelected += comboBoxCurrency_SelectedIndexChanged;
        }

        /// <summary>
        /// Populates the currency symbol placement combobox.
        /// </summary>
        private void SetCurrencyPlacement(string symbol)
        {
            // Four layouts of the symbol around a sample amount, in the order that SymbolPosition
            // indexes. For example, the symbol "€" gives "€1", "1€", "€ 1", "1 €", and
            // SymbolPosition 3 selects "1 €".
            string[]  list =  { symbol + "1", "1" + symbol, symbol + " 1", "1 " + symbol };
            
            placement.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, list);
        }

        /// <summary>
        /// Receives the event when a currency is selected from the drop down and changes the currency symbol and symbol placement dependent.
        /// </summary>
        private void comboBoxCurrency_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The symbol comes from m_CurrencyNames, keyed by the selected name. Placement goes
            // back to the file's stored position (0 without a file), not to the position picked
            // before the currency changed.
            symbol.Text = m_CurrencyNames[(string)currency.SelectedItem];
            SetCurrencyPlacement(symbol.Text);
            placement.SetSelection(mFile != null ? mFile.CurrencySettings.SymbolPosition : 0);
        }

        /// <summary>
        /// Method to set Project Information components with properties from MPFFile class.
        /// Properties include Project name, manager, start date, company, comments and calendar.
        /// </summary>
        private void SetProjectInfoTabComponents()
        {
            // Runs first so the start-date picker has its value and format before the rest of this
            // tab is filled.
            SetDatePickerProperties();

            if (mFile != null)
            {
                // The project name field shows the name of the task with unique ID 0, copied into
                // ProjectTab here. OK writes the name back to both the header and that task.
                var rootTask = mFile.getTaskByUniqueID(0);
                mFile.ProjectHeader.ProjectTab = rootTask.Name;
            }

            // Read once. Every editable control on this tab is enabled only when editing is
            // allowed, but the values are shown either way.
            var canEdit = AppActivity.CanEdit;

            additionalCalendars.Click += ButtonChangeWorkingTime_Click;
            additionalCalendars.Enabled = canEdit;

            projectName.FocusChange += EditTextFocusChange;
            projectName.Text = mFile != null ? mFile.ProjectHeader.ProjectTab : "";
            projectName.Enabled = canEdit;

            manager.FocusChange += EditTextFocusChange;
            manager.Text = mFile != null ? mFile.ProjectHeader.Manager : "";
            manager.Enabled = canEdit;

            company.FocusChange += EditTextFocusChange;
            company.Text = mFile != null ? mFile.ProjectHeader.Company : "";
            company.Enabled = canEdit;

            comments.FocusChange += EditTextFocusChange;
            // Comments come from the notes of that same task, and OK saves them to both the task
            // and the header.
            comments.Text = mFile != null ? mFile.getTaskByUniqueID(0).NotesText : "";
            comments.Enabled = canEdit;

            // Calendar names are copied in BaseCalendars order, and the header's Calendar name
            // selects the matching entry by its position.
            var calendars = new string[mFile.BaseCalendars.Count];

            var index = 0;

            foreach (ValdeTra.Mpp.MPXCalendar baseCalendar in mFile.BaseCalendars.ToArray())
            {
                calendars[index++] = baseCalendar.Name;
            }

            if (mFile != null)
            {
                projectCalendar.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, calendars);
                projectCalendar.SetSelection(((CustomAdapter)projectCalendar.Adapter).GetPosition(mFile.ProjectHeader.Calendar));
            }
            else
            {
                projectCalendar.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, new string[] { "" });
                projectCalendar.SetSelection(0);
            }

            // Set after the adapter is built but before the handler is attached, so the handler
            // has them whenever it runs.
            m_StandardCalendar = AppActivity.Internationalize("kcalendar_standard");
            m_NightShiftCalendar = AppActivity.Internationalize("kcalendar_nightsft");
            m_24HoursCalendar = AppActivity.Internationalize("kcalendar_24hrs");

            projectCalendar.ItemSelected += projectCalendarCalendar_SelectedIndexChanged;
            projectCalendar.Enabled = canEdit;
        }

        private void projectCalendarCalendar_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Lets the description text scroll when it is longer than the view.
            info.MovementMethod = new ScrollingMovementMethod();

            // The selected calendar name is compared with the localized built-in names. Any other
            // calendar clears the description.
            if (((Spinner)sender).SelectedItem.ToString() == m_StandardCalendar)
            {
                info.Text = AppActivity.Internationalize("kPredefinedCalendars_Description_Standard");
            }
            else if (((Spinner)sender).SelectedItem.ToString() == m_24HoursCalendar)
            {
                info.Text = AppActivity.Internationalize("kPredefinedCalendars_Description_24Hours");
            }
            else if (((Spinner)sender).SelectedItem.ToString() == m_NightShiftCalendar)
            {
                info.Text = AppActivity.Internationalize("kPredefinedCalendars_Description_NightShift");
            }
            else
            {
                info.Text = "";
            }
        }

        private void ButtonChangeWorkingTime_Click(object sender, EventArgs e)
        {
            // Opens the working-time dialog on top of this one through the fragment manager;
            // nothing from it is read back here.
            var dialog = new ChangeWorkingTimeDialog();
            dialog.Show(FragmentManager, "ChangeWorkingTime Dialog");
        }

        private void SetDatePickerProperties()
        {
            // Without a file the picker shows today. With a file it uses the pattern indexed by
            // the file's OptionsViewDate.Default, which SaveDateFormatOptions updates on
            // AppActivity.MPPFile.
            startDate.DateTime = mFile != null ? mFile.ProjectHeader.StartDate : DateTime.Today;
            startDate.Format = mFile != null ? ((ValdeTra.Mpp.DateFormat)mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default]).ToString() : CultureInfo.CurrentCulture.DateTimeFormat.ToString();
            startDate.Enabled = AppActivity.CanEdit;
        }

        /// <summary>
        /// Saves changes in MPPFile and TabletActivity classes from changes in DateFormat 
        /// </summary>
        private void SaveDateFormatOptions()
        {
            // The spinner position is turned back into a pattern ID. That ID then becomes the
            // default for the app-wide options, the saved settings and the open file's options.
            AppActivity.OptionsViewDate.Default = AppActivity.OptionsViewDate.GetID(dateFormat.SelectedItemPosition);
            AppActivity.Settings.DateFormat = AppActivity.OptionsViewDate.Default;
            AppActivity.MPPFile.OptionsViewDate.Default = AppActivity.OptionsViewDate.Default;

            if (Global.HPPMode && AppActivity.mppIsOpen)
            {
                AppActivity.MPPFile.OptionsViewDate.Default = AppActivity.OptionsViewDate.Default;
            }
        }

        private void SetScheduleTabComponents()
        {
            // Day names are reloaded here so the week-start list uses the current translation.
            InitializeWeekDaysValues();

            var canEdit = AppActivity.CanEdit;

            // Week Start (Calendar)
            var days = new string[] { m_Sunday, m_Monday, m_Tuesday, m_Wednesday, m_Thursday, m_Friday, m_Saturday };
            weekStart.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, days);
            // WeekStartDay is used directly as the position in the Sunday-first list; without a
            // file it is 0, Sunday.
            weekStart.SetSelection(mFile != null ? mFile.ProjectHeader.WeekStartDay : 0);
            weekStart.Enabled = canEdit;

            // Custom time selector fields
            defaultStartTime.IsDateAvailable = false;
            // Only the time of day matters, since the picker hides the date and the date part is
            // January 1 of year 1. Without a file the defaults are 08:00 and 17:00.
            defaultStartTime.DateTime = mFile != null ? mFile.DateTimeSettings.DefaultStartTimeAsDate : new DateTime(1, 1, 1, 8, 0, 0);
            defaultStartTime.Enabled = canEdit;

            defaultEndTime.IsDateAvailable = false;
            defaultEndTime.DateTime = mFile != null ? mFile.DateTimeSettings.DefaultEndTimeAsDate : new DateTime(1, 1, 1, 17, 0, 0);
            defaultEndTime.Enabled = canEdit;

            hoursPerDayLayout.MinimumAmount = 0;
            // Limits are 0 to 24 hours per day, 0 to 168 hours per week and 0 to 100 days per
            // month.
            hoursPerDayLayout.MaximumAmount = 24;
            // Each value is cut to an integer for display. Zero or less falls back to 8 hours per
            // day, 40 hours per week or 20 days per month. A fractional value such as 7.5 is shown
            // as 7, and on OK it is kept unless the shown value was changed.
            hoursPerDayLayout.Text = mFile != null && (int)mFile.DefaultSettings.DefaultHoursInDay > 0 ? ((int)mFile.DefaultSettings.DefaultHoursInDay).ToString() : 8.ToString();
            hoursPerDayLayout.Enabled = canEdit;

            hoursPerWeekLayout.MinimumAmount = 0;
            hoursPerWeekLayout.MaximumAmount = 168;
            hoursPerWeekLayout.Text = mFile != null && (int)mFile.DefaultSettings.DefaultHoursInWeek > 0 ? ((int)mFile.DefaultSettings.DefaultHoursInWeek).ToString() : 40.ToString();
            hoursPerWeekLayout.Enabled = canEdit;

            daysPerMonthLayout.MinimumAmount = 0;
            daysPerMonthLayout.MaximumAmount = 100;
            daysPerMonthLayout.Text = mFile != null && (int)mFile.DefaultSettings.DefaultDaysPerMonth > 0 ? ((int)mFile.DefaultSettings.DefaultDaysPerMonth).ToString() : 20.ToString();
            daysPerMonthLayout.Enabled = canEdit;

            // Default Task Type, Task Mode (Schedule)
            var taskType = new string[] { AppActivity.Internationalize("kTaskType_units"), AppActivity.Internationalize("kTaskType_duration"), AppActivity.Internationalize("kTaskType_work") };
            // Positions 0 units, 1 duration and 2 work are cast straight to and from
            // MPPTaskTypeEnum.
            defaultUnits.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, taskType);
            defaultUnits.SetSelection(mFile != null ? (int)mFile.DefaultSettings.DefaultTaskType : 0);
            defaultUnits.Enabled = canEdit;


            // Duration, Work is entered in  (Schedule)
            var duration = new string[] { AppActivity.Internationalize("kDate_2_Mins"), AppActivity.Internationalize("kDate_2_Hrs"),
                                                  AppActivity.Internationalize("kDate_2_Days"), AppActivity.Internationalize("kDate_2_Wks"),
                                                  AppActivity.Internationalize("kDate_2_Mons") };
            // The five entries from minutes to months are shared by the duration and work lists.
            // Positions are cast to and from TimeUnitsEnum, so they must follow that enum's order.
            // Without a file the defaults are days for duration and hours for work.
            durationUnits.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, duration);
            durationUnits.SetSelection(mFile != null ? (int)mFile.Options.Schedule.DurationTypeUnits : (int)TimeUnitsEnum.eTimeUnitDays);
            durationUnits.Enabled = canEdit;

            workUnits.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, duration);
            workUnits.SetSelection(mFile != null ? (int)mFile.Options.Schedule.WorkTypeUnits : (int)TimeUnitsEnum.eTimeUnitHours);
            workUnits.Enabled = canEdit;


            // Task mode
            var taskMode = new string[] { AppActivity.Internationalize("kTaskMode_Auto"), AppActivity.Internationalize("kTaskMode_Manually") };
            // Position 0 is automatic and 1 is manual, cast to and from MPPTaskModeEnum.
            newTask.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, taskMode);
            newTask.SetSelection(mFile != null ? (int)mFile.DefaultSettings.DefaultTaskMode : (int)MPPTaskModeEnum.eTaskModeAutomaticaly);
            newTask.Enabled = canEdit;
        }

        private void InitializeWeekDaysValues()
        {
            m_Sunday = AppActivity.Internationalize("kDay_Sunday");
            m_Monday = AppActivity.Internationalize("kDay_Monday");
            m_Tuesday = AppActivity.Internationalize("kDay_Tuesday");
            m_Wednesday = AppActivity.Internationalize("kDay_Wednesday");
            m_Thursday = AppActivity.Internationalize("kDay_Thursday");
            m_Friday = AppActivity.Internationalize("kDay_Friday");
            m_Saturday = AppActivity.Internationalize("kDay_Saturday");
        }

        private void SetAdvancedTabComponents()
        {
            // Without a file, a space is added before unit labels and the project summary task is
            // hidden.
            addSpace.Checked = mFile != null ? mFile.Options.Edit.TimeUnits_AddSpaceBeforeLabel : true;
            showSummaryTasks.Checked = mFile != null ? mFile.ProjectHeader.ShowProjectSummaryTask : false;

            InitializeTimeUnitsComboBoxes();
        }

        private void InitializeTimeUnitsComboBoxes()
        {
            // Labels are rebuilt first so each spinner gets the current language's forms.
            InitializeTimeUnits();

            minutes.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, m_TimeUnitsMinutes);
            // Each spinner selects the stored label index. Without a file, index 1 is used, except
            // for days, which uses index 2.
            minutes.SetSelection(mFile != null ? mFile.Options.Edit.TimeUnits_Minutes : 1);

            hours.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, m_TimeUnitsHours);
            hours.SetSelection(mFile != null ? mFile.Options.Edit.TimeUnits_Hours : 1);

            days.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, m_TimeUnitsDays);
            days.SetSelection(mFile != null ? mFile.Options.Edit.TimeUnits_Days : 2);

            weeks.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, m_TimeUnitsWeeks);
            weeks.SetSelection(mFile != null ? mFile.Options.Edit.TimeUnits_Weeks : 1);

            months.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, m_TimeUnitsMonths);
            months.SetSelection(mFile != null ? mFile.Options.Edit.TimeUnits_Months : 1);

            years.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, m_TimeUnitsYears);
            years.SetSelection(mFile != null ? mFile.Options.Edit.TimeUnits_Years : 1);
        }

        private void InitializeTimeUnits()
        {
            // Built-in forms per unit, from short to long, used wherever the language dictionary
            // lacks a key.
            m_TimeUnitsMinutes = new string[] { "m", "min", "minute" };
            m_TimeUnitsHours = new string[] { "h", "hr", "hour" };
            m_TimeUnitsDays = new string[] { "d", "dy", "day" };
            m_TimeUnitsWeeks = new string[] { "w", "wk", "week" };
            m_TimeUnitsMonths = new string[] { "mo", "mon", "month" };
            m_TimeUnitsYears = new string[] { "y", "yr", "year" };

            // The loop fills the three label forms, indexes 0 to 2, from the language dictionary.
            // When the key for index 2 is missing, the array is cut to its first two entries; a
            // missing key at an earlier index keeps the built-in label.
            for (var i = 0; i <= 2; i++)
            {
                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i + "_Min"))
                {
                    m_TimeUnitsMinutes[i] = AppActivity.Internationalize("kDate_" + i + "_Min");
                }
                else if (i == 2)
                {
                    m_TimeUnitsMinutes = new string[] { m_TimeUnitsMinutes[0], m_TimeUnitsMinutes[1] };
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i + "_Hr"))
                {
                    m_TimeUnitsHours[i] = AppActivity.Internationalize("kDate_" + i + "_Hr");
                }
                else if (i == 2)
                {
                    m_TimeUnitsHours = new string[] { m_TimeUnitsHours[0], m_TimeUnitsHours[1] };
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i + "_Day"))
                {
                    m_TimeUnitsDays[i] = AppActivity.Internationalize("kDate_" + i + "_Day");
                }
                else if (i == 2)
                {
                    m_TimeUnitsDays = new string[] { m_TimeUnitsDays[0], m_TimeUnitsDays[1] };
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i + "_Wk"))
                {
                    m_TimeUnitsWeeks[i] = AppActivity.Internationalize("kDate_" + i + "_Wk");
                }
                else if (i == 2)
                {
                    m_TimeUnitsWeeks = new string[] { m_TimeUnitsWeeks[0], m_TimeUnitsWeeks[1] };
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i + "_Mon"))
                {
                    m_TimeUnitsMonths[i] = AppActivity.Internationalize("kDate_" + i + "_Mon");
                }
                else if (i == 2)
                {
                    m_TimeUnitsMonths = new string[] { m_TimeUnitsMonths[0], m_TimeUnitsMonths[1] };
                }

                if (AppActivity.lang.HPVDictionary.ContainsKey("kDate_" + i + "_Yr"))
                {
                    m_TimeUnitsYears[i] = AppActivity.Internationalize("kDate_" + i + "_Yr");
                }
                else if (i == 2)
                {
                    m_TimeUnitsYears = new string[] { m_TimeUnitsYears[0], m_TimeUnitsYears[1] };
                }
            }
        }

        /// <summary>
        /// Finds the usage-data tab views and shows the stored crash-reporting choice. It must run
        /// before SetLanguageForComponents, which fills their text.
        /// </summary>
        private void SetUsageDataTabComponents()
        {
            _hasUsageDataTab = true;
            tabUsageData = rootView.FindViewById<TextView>(Resource.Id.tabUsageData);
            var tabUsageDataView = rootView.FindViewById<LinearLayout>(Resource.Id.tabUsageDataView);
            if (!_hasUsageDataTab)
            {
                tabUsageData.Visibility = ViewStates.Gone;
                tabUsageDataView.Visibility = ViewStates.Gone;
                return;
            }
            switchErrorReports = rootView.FindViewById<Switch>(Resource.Id.swtErrorReports);
            lblErrorReportsTitle = rootView.FindViewById<TextView>(Resource.Id.lblErrorReportsTitle);
            lblHelpUsImprove = rootView.FindViewById<TextView>(Resource.Id.lblHelpUsImprove);
            lblErrorReportsDetails = rootView.FindViewById<TextView>(Resource.Id.lblErrorReportsDetails);

            btnPrivacy = rootView.FindViewById<Button>(Resource.Id.btnPrivacy);

            //Check if error reports are enabled
            switchErrorReports.Checked = AppActivity.GetTrackCrashes(Context);
            btnPrivacy.Click += BtnPrivacy_Click;
        }

        private void BtnPrivacy_Click(object sender, EventArgs e)
        {
            // The browser page opened depends on AppActivity.IsProjectViewer. The address is
            // handed to the system with an ActionView intent, so any installed browser can show
            // it.
            var url = AppActivity.IsProjectViewer ? "https://www.app-one.example/privacy/" : "https://www.app-two.example/privacy/";
            Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            StartActivity(browserIntent);
        }

        /// <summary>
        /// Stores the views used across several methods. Labels that are only translated are looked
        /// up where they are used instead.
        /// </summary>
        private void InitializeComponent()
        {
            tabGeneralSettings = rootView.FindViewById<TextView>(Resource.Id.tabGeneralSettings);
            tabProjectInfo = rootView.FindViewById<TextView>(Resource.Id.tabProjectInfo);
            tabSchedule = rootView.FindViewById<TextView>(Resource.Id.tabSchedule);
            tabAdvanced = rootView.FindViewById<TextView>(Resource.Id.tabAdvanced);
            
            decimalDigitsLayout = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.decimalDigits);

            symbol = rootView.FindViewById<TextView>(Resource.Id.txtSymbol);

            placement = rootView.FindViewById<Spinner>(Resource.Id.cboSimbolPosition);

            currency = rootView.FindViewById<Spinner>(Resource.Id.cmbCurrencyType);

            autosaveSwitch = rootView.FindViewById<Switch>(Resource.Id.swiAutoSave);
            autosaveLabel = rootView.FindViewById<TextView>(Resource.Id.lblAutoSaveInfo);
            autosaveInterval = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.autosaveInterval);
            autosaveMinutesLabel = rootView.FindViewById<TextView>(Resource.Id.lblautosaveInterval);

            showSummaryTasks = rootView.FindViewById<Switch>(Resource.Id.switchShowSummaryTasks);
            showSummaryTasks.Checked = false;

            weekStart = rootView.FindViewById<Spinner>(Resource.Id.comboWeekStart);
            projectCalendar = rootView.FindViewById<Spinner>(Resource.Id.projectCalendar);

            company = rootView.FindViewById<EditText>(Resource.Id.txtCompany);

            manager = rootView.FindViewById<EditText>(Resource.Id.txtManager);

            startDate = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.projectStartDate);

            projectName = rootView.FindViewById<EditText>(Resource.Id.txtProjectName);

            comments = rootView.FindViewById<EditText>(Resource.Id.txtComments);

            minutes = rootView.FindViewById<Spinner>(Resource.Id.comboMinutes);

            hours = rootView.FindViewById<Spinner>(Resource.Id.comboHours);

            days = rootView.FindViewById<Spinner>(Resource.Id.comboDays);

            weeks = rootView.FindViewById<Spinner>(Resource.Id.comboWeeks);

            months = rootView.FindViewById<Spinner>(Resource.Id.comboMonths);

            years = rootView.FindViewById<Spinner>(Resource.Id.comboYears);

            addSpace = rootView.FindViewById<Switch>(Resource.Id.switchAddSpace);

            durationUnits = rootView.FindViewById<Spinner>(Resource.Id.comboDurationUnits);

            workUnits = rootView.FindViewById<Spinner>(Resource.Id.comboWorkUnits);

            defaultStartTime = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.defaultStartTime);

            defaultEndTime = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.defaultEndTime);

            hoursPerDayLayout = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.hoursPerDay);
            hoursPerWeekLayout = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.hoursPerWeek);
            daysPerMonthLayout = rootView.FindViewById<SimpleUpAndDown>(Resource.Id.daysPerMonth);

            defaultUnits = rootView.FindViewById<Spinner>(Resource.Id.comboDefaultUnits);

            newTask = rootView.FindViewById<Spinner>(Resource.Id.comboNewTask);

            language = rootView.FindViewById<Spinner>(Resource.Id.comboLanguage);

            dateFormat = rootView.FindViewById<Spinner>(Resource.Id.comboDateFormat);

            cancelButton = rootView.FindViewById<Button>(Resource.Id.cancelButton);

            okButton = rootView.FindViewById<Button>(Resource.Id.okButton);

            info = rootView.FindViewById<TextView>(Resource.Id.txtPredefinedCalendarsInfo);

            additionalCalendars = rootView.FindViewById<Button>(Resource.Id.additionalCalendars);
        }

        /// <summary>
        /// Saves changes in the UI to MPPFile and TabletActivity classes
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            //Autosave interval change
            if (autosaveSwitch.Checked)
            {
                // The interval text is parsed as whole minutes; 0 is passed when the switch is
                // off.
                AppActivity.SetAutoSave(int.Parse(autosaveInterval.Text));
            }
            else
            {
                AppActivity.SetAutoSave(0);
            }

            // The date format and SettingsFile.SaveOptions are saved before any project value is
            // touched. They run even when no file is open.
            SaveDateFormatOptions();

            SettingsFile.SaveOptions();

            if (mFile != null)
            {
                // CurrencyName takes the position in CURRENCIES, not the name.
                // UpdateCurrencyFormat is called once all four currency values are set.
                mFile.CurrencySettings.CurrencyDigits = int.Parse(decimalDigitsLayout.Text);
                mFile.CurrencySettings.CurrencySymbol = symbol.Text;
                mFile.CurrencySettings.SymbolPosition = placement.SelectedItemPosition;
                mFile.CurrencySettings.CurrencyName = currency.SelectedItemPosition;
                mFile.UpdateCurrencyFormat("");

                mFile.ProjectHeader.ShowProjectSummaryTask = showSummaryTasks.Checked;

                // When the project summary is hidden, the first task in AllTasks is set to
                // expanded.
                if (!showSummaryTasks.Checked)
                {
                    ((ValdeTra.Mpp.Task)mFile.AllTasks[0]).Collapsed = false;
                }

                // Week start is stored as a position and the calendar as its name. The start date
                // comes from the picker's value.
                mFile.ProjectHeader.WeekStartDay = weekStart.SelectedItemPosition;
                mFile.ProjectHeader.Calendar = projectCalendar.SelectedItem.ToString();
                mFile.ProjectHeader.Company = company.Text;
                mFile.ProjectHeader.Manager = manager.Text;
                mFile.ProjectHeader.StartDate = startDate.DateTime;
                mFile.ProjectHeader.ProjectTab = projectName.Text;
                mFile.ProjectHeader.Comments = comments.Text;

                var rootTask = mFile.getTaskByUniqueID(0);
                rootTask.Name = mFile.ProjectHeader.ProjectTab;
                rootTask.Notes = comments.Text;

                // Label choices are saved as positions in each spinner's list, matching the
                // indexes read in InitializeTimeUnitsComboBoxes.
                mFile.Options.Edit.TimeUnits_Minutes = minutes.SelectedItemPosition;
                mFile.Options.Edit.TimeUnits_Hours = hours.SelectedItemPosition;
                mFile.Options.Edit.TimeUnits_Days = days.SelectedItemPosition;
                mFile.Options.Edit.TimeUnits_Weeks = weeks.SelectedItemPosition;
                mFile.Options.Edit.TimeUnits_Months = months.SelectedItemPosition;
                mFile.Options.Edit.TimeUnits_Years = years.SelectedItemPosition;
                mFile.Options.Edit.TimeUnits_AddSpaceBeforeLabel = addSpace.Checked;

                // Each changed flag is computed before the new value is assigned, and UpdateUnits
                // receives the flags at the end.
                var durationUnitsEnumValue = (TimeUnitsEnum)durationUnits.SelectedItemPosition;
                var durationUnitsChanged = mFile.Options.Schedule.DurationTypeUnits != durationUnitsEnumValue;
                mFile.Options.Schedule.DurationTypeUnits = durationUnitsEnumValue;
                var workUnitsEnumValue = (TimeUnitsEnum)workUnits.SelectedItemPosition;
                var workUnitsChanged = mFile.Options.Schedule.WorkTypeUnits != workUnitsEnumValue;
                mFile.Options.Schedule.WorkTypeUnits = workUnitsEnumValue;

                DateTime dtStartTime;
                // A parsed time is stored as its time of day on January 1 of year 1; for example,
                // 17:30 becomes the ticks for 17.5 hours. Text that does not parse leaves the
                // stored time unchanged.
                if (DateTime.TryParse(defaultStartTime.Text, out dtStartTime))
                {
                    mFile.DateTimeSettings.setDefaultStartTime = new DateTime(dtStartTime.TimeOfDay.Ticks);
                }

                DateTime dtEndTime;
                if (DateTime.TryParse(defaultEndTime.Text, out dtEndTime))
                {
                    mFile.DateTimeSettings.setDefaultEndTime = new DateTime(dtEndTime.TimeOfDay.Ticks);
                }

                // When the shown number equals the stored value cut to an integer, the stored
                // value is kept. So 7.5, shown as 7 and left alone, stays 7.5, while changing it
                // to 8 stores 8. A stored 0 shown as the fallback 8 is saved as 8, since 8 differs
                // from 0.
                var hoursPerDay = float.Parse(hoursPerDayLayout.Text) == (int)mFile.DefaultSettings.DefaultHoursInDay ? mFile.DefaultSettings.DefaultHoursInDay : float.Parse(hoursPerDayLayout.Text);
                var hoursPerWeek = float.Parse(hoursPerWeekLayout.Text) == (int)mFile.DefaultSettings.DefaultHoursInWeek ? mFile.DefaultSettings.DefaultHoursInWeek : float.Parse(hoursPerWeekLayout.Text);
                var daysPerMonth = float.Parse(daysPerMonthLayout.Text) == (int)mFile.DefaultSettings.DefaultDaysPerMonth ? mFile.DefaultSettings.DefaultDaysPerMonth : float.Parse(daysPerMonthLayout.Text);
                // True when any of the three values differs from the stored one, as in the 0 to 8
                // case above.
                bool configurationChanged = mFile.DefaultSettings.DefaultHoursInDay != hoursPerDay ||
                    mFile.DefaultSettings.DefaultHoursInWeek != hoursPerWeek ||
                    mFile.DefaultSettings.DefaultDaysPerMonth != daysPerMonth;

                mFile.DefaultSettings.DefaultHoursInDay = hoursPerDay;
                mFile.DefaultSettings.DefaultHoursInWeek = hoursPerWeek;
                mFile.DefaultSettings.DefaultDaysPerMonth = daysPerMonth;
                mFile.DefaultSettings.DefaultTaskType = (MPPTaskTypeEnum)defaultUnits.SelectedItemPosition;
                mFile.DefaultSettings.DefaultTaskMode = (MPPTaskModeEnum)newTask.SelectedItemPosition;

                // Called after every unit and calendar value is assigned, with the three change
                // flags.
                mFile.UpdateUnits(durationUnitsChanged, workUnitsChanged, configurationChanged);
            }

            // Runs whether or not a file is open.
            SaveLanguage();

            if (_hasUsageDataTab)
            {
                //Enable or disable Crashes (MS App Center)
                var trackErrorReports = AppActivity.GetTrackCrashes(Context);
                // Only a changed choice is stored. Turning reporting off also disables crash
                // tracking at once, while turning it on only stores the choice.
                if (switchErrorReports.Checked != trackErrorReports)
                {
                    AppActivity.SetTrackCrashes(Context, switchErrorReports.Checked);
                    if (!switchErrorReports.Checked)
                    {
                        ValdeTra.src.support.Tracking.Tracking.SetCrashesTrackingEnabled(false);
                    }
                }
            }

            // Recalculation runs on a pool thread, and only when editing is allowed. The dialog
            // stays open until it ends; dismissal and the screen refresh then run on the UI
            // thread.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                if (AppActivity.CanEdit)
                {
                    mFile.CalculateProject();
                }
                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    Dismiss();
                    AppActivity.TabletActivity.RefreshScreen(true, true);
                });
            });
        }

        /// <summary>
        /// Saves changes in the language selection in TabletActivity class
        /// </summary>
        private void SaveLanguage()
        {
            // Opens each language asset as XML and stops at the first file whose LangName equals
            // the spinner text.
            var uienabled = parentActivity.Assets.List("Languages");
            var currentLanguage = AppActivity.lang.Language;

            foreach (var uiFile in uienabled)
            {
                var doc = new System.Xml.XmlDocument();
                var stream = parentActivity.Assets.Open("Languages/" + uiFile);
                doc.Load(stream);

                var langName = doc.SelectSingleNode("//Root/Info/LangName").InnerText;
                if (((Spinner)language).SelectedItem.ToString() == langName)
                {
                    // LanguageID changes only when the short language name differs. It is set to
                    // the LCID of the file's CultureName and saved; choosing the current language
                    // saves nothing.
                    if (doc.SelectSingleNode("//Root/Info/SLangName").InnerText != AppActivity.Language)
                    {
                        var culture = new CultureInfo(doc.SelectSingleNode("//Root/Info/CultureName").InnerText);

                        AppActivity.LanguageID = culture.LCID.ToString();
                        
                        //Saves settings
                        AppActivity.Settings.SaveLanguage(AppActivity.LanguageID);
                    }
                    // Both branches close the asset stream before moving to the next file or
                    // returning.
                    doc.RemoveAll();
                    doc = null;
                    stream.Close();
                    return;
                }
                else
                {
                    doc.RemoveAll();
                    doc = null;
                    stream.Close();
                }
            }
        }
        #endregion Initialize Components

        #region Internationalization

        /// <summary>
        /// Changes the language for all the components. 
        /// </summary>
        private void SetLanguageForComponents()
        {
            // Trailing colons are trimmed from many labels; for example, "Manager:" becomes
            // "Manager".
            char[] delimiter = { ':' };

            rootView.FindViewById<TextView>(Resource.Id.txtOptionsTitle).Text = AppActivity.Internationalize("kTools_OptionsTitle");

            rootView.FindViewById<TextView>(Resource.Id.tabGeneralSettings).Text = AppActivity.Internationalize("kTools_Options_GeneralSettings");
            rootView.FindViewById<TextView>(Resource.Id.tabProjectInfo).Text = AppActivity.Internationalize("kTools_Options_ProjectInfo");
            rootView.FindViewById<TextView>(Resource.Id.tabSchedule).Text = AppActivity.Internationalize("kTools_Options_Schedule");
            rootView.FindViewById<TextView>(Resource.Id.tabAdvanced).Text = AppActivity.Internationalize("kTools_Options_Advanced");

            rootView.FindViewById<TextView>(Resource.Id.okButton).Text = AppActivity.Internationalize("kOK");
            rootView.FindViewById<TextView>(Resource.Id.cancelButton).Text = AppActivity.Internationalize("kCancel");

            rootView.FindViewById<TextView>(Resource.Id.txtLabel1).Text = AppActivity.Internationalize("kFRMSelectLanguage_Language");
            rootView.FindViewById<TextView>(Resource.Id.txtLabel15).Text = AppActivity.Internationalize("kLanguage_Restart");

            rootView.FindViewById<TextView>(Resource.Id.txtLabelDateFormat).Text = AppActivity.Internationalize("kTools_Options_View_DateFormat");

            rootView.FindViewById<TextView>(Resource.Id.txtCurrencyLabel).Text = AppActivity.Internationalize("kTools_Options_View_CurrencyOptions");
            rootView.FindViewById<TextView>(Resource.Id.lblCurrency).Text = AppActivity.Internationalize("kDashboard_Currency").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblSymbol).Text = AppActivity.Internationalize("kTools_Options_View_Symbol").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblDecimalDigits).Text = AppActivity.Internationalize("kTools_Options_View_DecimalDigits").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblSimbolPosition).Text = AppActivity.Internationalize("kTools_Options_View_Placement").TrimEnd(delimiter);

            // These fields were set by InitializeComponent, which is why it runs first in
            // OnCreateView.
            autosaveLabel.Text = AppActivity.Internationalize("kAutosave_Interval");
            autosaveMinutesLabel.Text = AppActivity.Internationalize("kDate_2_Mins");

            rootView.FindViewById<TextView>(Resource.Id.txtOutlineOptionsLabel).Text = AppActivity.Internationalize("kTools_Options_View_OutlineOptions");
            rootView.FindViewById<TextView>(Resource.Id.txtShowSummaryTasks).Text = AppActivity.Internationalize("kTools_Options_View_ShowSummaryTasks");

            rootView.FindViewById<TextView>(Resource.Id.txtGeneralLabel).Text = AppActivity.Internationalize("kTools_Options_General_ViewOptions");
            rootView.FindViewById<TextView>(Resource.Id.lblMinutes).Text = AppActivity.Internationalize("kTools_Options_General_Minutes").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblHour).Text = AppActivity.Internationalize("kTools_Options_General_Hours").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblDays).Text = AppActivity.Internationalize("kTools_Options_General_Days").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblWeeks).Text = AppActivity.Internationalize("kTools_Options_General_Weeks").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblMonth).Text = AppActivity.Internationalize("kTools_Options_General_Months").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblYears).Text = AppActivity.Internationalize("kTools_Options_General_Years").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.txtCheckAddSpace).Text = AppActivity.Internationalize("kTools_Options_General_AddSpace");

            rootView.FindViewById<TextView>(Resource.Id.lblProjectName).Text = AppActivity.Internationalize("kFRMODBC_CP_ProjectName");
            rootView.FindViewById<TextView>(Resource.Id.lblManager).Text = AppActivity.Internationalize("kFRMProperties_Manager").TrimEnd(delimiter);
                        rootView.FindViewById<TextView>(Resource.Id.lblCompany).Text = AppActivity.Internationalize("kFRMProperties_Company").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblComments).Text = AppActivity.Internationalize("kFRMProperties_Comments").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblStartDate).Text = AppActivity.Internationalize("kFRMProperties_Startdate").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblProjCalendar).Text = AppActivity.Internationalize("kFRMCal_ProjCal");

            additionalCalendars.Text = AppActivity.Internationalize("kTools_Options_DefineAdditionalCalendars");

            rootView.FindViewById<TextView>(Resource.Id.lblWeekStarts).Text = AppActivity.Internationalize("kTools_Options_Calendar_WeekStarts").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblDefaultStart).Text = AppActivity.Internationalize("kTools_Options_Calendar_DefaultStart").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblDefaultEnd).Text = AppActivity.Internationalize("kTools_Options_Calendar_DefaultEnd").TrimEnd(delimiter);

            rootView.FindViewById<TextView>(Resource.Id.lblDurationIsEnterdIn).Text = AppActivity.Internationalize("kTools_Options_View_DurationIsEnteredIn").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblWorkIsEnteredIn).Text = AppActivity.Internationalize("kTools_Options_View_WorkIsEnteredIn").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblHoursPerDay).Text = AppActivity.Internationalize("kTools_Options_Calendar_HoursPerDay").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblHoursPerWeek).Text = AppActivity.Internationalize("kTools_Options_Calendar_HoursPerWeek").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblDaysPerMonth).Text = AppActivity.Internationalize("kTools_Options_Calendar_DaysPerMonth").TrimEnd(delimiter);

            rootView.FindViewById<TextView>(Resource.Id.lblDefaultTaskType).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_TaskType").TrimEnd(delimiter);
            rootView.FindViewById<TextView>(Resource.Id.lblTaskMode).Text = AppActivity.Internationalize("kTools_Options_Schedule_TaskMode").TrimEnd(delimiter);

            // Fills the day-name fields early. SetScheduleTabComponents loads them again before
            // building the week-start list.
            InitializeWeekDaysValues();

            if (_hasUsageDataTab)
            {
                tabUsageData.Text = AppActivity.Internationalize("kTracking_UsageData");
                lblErrorReportsTitle.Text = AppActivity.Internationalize("kTracking_ErrorReports");
                // The help text is a format string that takes the application name as its first
                // argument.
                lblHelpUsImprove.Text = string.Format(AppActivity.Internationalize("kTracking_HelpUsImprove"), AppActivity.ApplicationName);
                lblErrorReportsDetails.Text = AppActivity.Internationalize("kTracking_ErrorReportsDetails");
            }
        }

        #endregion Internationalization
    }
}
