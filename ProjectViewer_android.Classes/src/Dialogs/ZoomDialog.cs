/*
 * Shows a zoom dialog whose seven switches act as one radio group and, on OK, rewrites the bottom
 * and middle tier units, the Size and the tier labels of the Timescale passed to the constructor
 * so that a chosen span of days fits the chart width. OnCreateView finds the views, wires the
 * switches, sets the texts and buttons, then preselects a switch plus the custom spinner and
 * stepper. It picks these from the timescale's bottom-tier units and from the ZoomIndex stored on
 * Global.app.activeView. SaveChanges writes ZoomIndex back, so the next opening starts from the
 * last preset. The OK handler hands AfterOkWasPressed the UnitsOffset that SaveChanges computes;
 * Cancel only sets UnitsOffset to int.MinValue and dismisses.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using ProjectViewer_android.Classes.Helpers;
using ValdeTra.Support;

using System.Collections;
using System.Linq;

using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using AlveTra;
using Timescale = ValdeTra.Mpp.Timescale;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Nothing changes outside the dialog until OK, when SaveChanges writes the Timescale and
    /// Global.app.activeView.ZoomIndex.
    /// </summary>
    public class ZoomDialog : DialogFragment
    {
        Button okButton;
        Button cancelButton;
        /// <summary>
        /// The switch last clicked or last preselected by code; null until then, and
        /// SelectSwitch(null) unchecks every switch.
        /// </summary>
        Switch currentSwitch;
		
		View rootView;
        /// <summary>
        /// Starts at int.MinValue and Cancel sets it back to that value. OK sets it to 0, and
        /// SaveChanges replaces it only for the selected-tasks zoom, with the bottom-tier unit
        /// count from the aligned project start to the aligned earliest task start.
        /// </summary>
        public int UnitsOffset { get; set; } = int.MinValue;
        /// <summary>
        /// Invoked from the OK handler with UnitsOffset after SaveChanges and just before
        /// dismissal; Cancel never calls it.
        /// </summary>
        public Action<int> AfterOkWasPressed;

        /// <summary>
        /// The seven switches in the order InitSwitchControls adds them; SelectSwitch walks this
        /// list so at most one stays checked.
        /// </summary>
        List<Switch> switches;
        /// <summary>
        /// Localized text for the toast shown when reading the custom stepper value throws; filled
        /// in SetLanguage.
        /// </summary>
        private string _errorMessage;
        private global::ValdeTra.Support.Collections.ArrayList _selectedTasks;
        private DateTime _projectStart;
        private DateTime _projectFinish;
        /// <summary>
        /// Chart width in pixels; SaveChanges divides it by 40 to count columns and uses it again
        /// to rescale the timescale Size.
        /// </summary>
        private int _totalWidth;
        private bool _usageView;
        private MPPDatePattern _datePattern;
        private Timescale _timescale;
        /// <summary>
        /// Preselected custom spinner position, from 0 (days) to 6 (years) in the order
        /// InitControls builds the adapter; SaveChanges maps each position to a day multiplier.
        /// </summary>
        private int _customTableSelectedIndex;
        /// <summary>
        /// Initial custom stepper count; with the spinner position it gives the custom span, e.g.
        /// position 1 (weeks) with 2 gives 14 days.
        /// </summary>
        private int _stepperCurrentValue;
        private int _initialState;

        private IncrementerDecrementerLayout customOptionStepper { get; set; }
        private Spinner customOptionsSpinner { get; set; }
        private TextView dialogTitleLabel { get; set; }
        private TextView label1Month { get; set; }
        private TextView label1Week { get; set; }
        private TextView label2Weeks { get; set; }
        private TextView label3Months { get; set; }
        private TextView labelCustom { get; set; }
        private TextView labelEntireProject { get; set; }
        private TextView labelSelectedTasks { get; set; }
        private Switch switch1Month { get; set; }
        private Switch switch1Week { get; set; }
        private Switch switch2Weeks { get; set; }
        private Switch switch3Months { get; set; }
        private Switch switchCustom { get; set; }
        private Switch switchEntireProject { get; set; }
        private Switch switchSelectedTaks { get; set; }
        private TextView zoomToLabel { get; set; }


        /// <summary>
        /// Only stores the arguments, because the views do not exist until OnCreateView. mTasks may
        /// be null, which disables the selected-tasks option.
        /// </summary>
        public ZoomDialog(Timescale mTimescale, MPPDatePattern mDatePattern, global::ValdeTra.Support.Collections.ArrayList mTasks, DateTime mEarliestStart, DateTime mProjectFinish, int mWidth, bool mUsageView)
        {
            _selectedTasks = mTasks;
            _projectStart = mEarliestStart;
            _projectFinish = mProjectFinish;
            _totalWidth = mWidth;
            _usageView = mUsageView;
			_datePattern = mDatePattern;
            _timescale = mTimescale;
        
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            rootView = inflater.Inflate(Resource.Layout.zoom_layout, container, false);

            // Drops the title bar and makes the window background transparent, so only the
            // inflated layout shows.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            // Order matters. Init fills the view fields that everything else reads, and
            // InitSwitchControls builds the switch list before SetSelectedIndexesForControls calls
            // SelectSwitch. SetSelectedIndexesForControls must run before InitControls, which
            // copies _customTableSelectedIndex and _stepperCurrentValue into the spinner and
            // stepper.
            Init();
            InitSwitchControls();
            SetLanguage();
            SetOkAndCancelButtons();
            SetSelectedIndexesForControls();
            InitControls();
            return rootView;
		}

        public override void OnStart()
        {
            base.OnStart();
            // Without a dialog there is no window to size.
            if (Dialog == null)
            {
                return;
            }

            // On tablets the width is the zoom_width dimension capped at the screen width, e.g. a
            // 600 px dimension on a 480 px screen gives 480; the height wraps the content. Phones
            // keep the default window layout.
            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
            {
                var activity = AppActivity.GetActivity();

                var width = Math.Min(activity.Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.zoom_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }

        }
   

        /// <summary>
        /// Looks up every view by id in the inflated layout; all later setup reads these fields.
        /// </summary>
        private void Init()
        {
            okButton = rootView.FindViewById<Android.Widget.Button>(Resource.Id.okButton);
            cancelButton = rootView.FindViewById<Android.Widget.Button>(Resource.Id.cancelButton);
            customOptionStepper = rootView.FindViewById<IncrementerDecrementerLayout>(Resource.Id.customOptionStepper);
            customOptionsSpinner = rootView.FindViewById<Android.Widget.Spinner>(Resource.Id.customOptionsSpinner);
            dialogTitleLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.dialogTitleLabel);
            label1Month = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.label1Month);
            label1Week = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.label1Week);
            label2Weeks = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.label2Weeks);
            label3Months = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.label3Months);
            labelCustom = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.labelCustom);
            labelEntireProject = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.labelEntireProject);
            labelSelectedTasks = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.labelSelectedTasks);
            switch1Month = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.switch1Month);
            switch1Week = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.switch1Week);
            switch2Weeks = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.switch2Weeks);
            switch3Months = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.switch3Months);
            switchCustom = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.switchCustom);
            switchEntireProject = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.swichEntireProject);
            switchSelectedTaks = rootView.FindViewById<Android.Widget.Switch>(Resource.Id.switchSelectedTasks);
            zoomToLabel = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.zoomToLabel);
        }

        private void InitSwitchControls()
        {
            // Cleared before any handler is attached, so these assignments cannot reach
            // SelectSwitch.
            switch1Week.Checked = false;
            switch2Weeks.Checked = false;
            switch1Month.Checked = false;
            switch3Months.Checked = false;
            switchSelectedTaks.Checked = false;
            switchEntireProject.Checked = false;
            switchCustom.Checked = false;

            switches = new List<Switch>();
            switches.Add(switch1Week);
            switches.Add(switch2Weeks);
            switches.Add(switch1Month);
            switches.Add(switch3Months);
            switches.Add(switchSelectedTaks);
            switches.Add(switchEntireProject);
            switches.Add(switchCustom);

            // Every switch gets the same pair of handlers. Click stores the clicked switch in
            // currentSwitch and then forces it checked, so clicking an already checked switch
            // cannot leave the group empty. The resulting CheckedChange, and those raised when
            // SelectSwitch flips the other switches, all call SelectSwitch with that same
            // currentSwitch, so the nested calls agree on the target.
            switch1Week.CheckedChange += (sender, e) =>
            {
                SelectSwitch(currentSwitch);
            };

            switch1Week.Click += (sender, e) =>
            {
                currentSwitch = (Switch)sender;
                ((Switch)sender).Checked = true;
            };

            switch2Weeks.CheckedChange += (sender, e) =>
            {
                SelectSwitch(currentSwitch);
            };

            switch2Weeks.Click += (sender, e) =>
            {
                currentSwitch = (Switch)sender;
                ((Switch)sender).Checked = true;
            };

            switch1Month.CheckedChange += (sender, e) =>
            {
                SelectSwitch(currentSwitch);
            };

            switch1Month.Click += (sender, e) =>
            {
                currentSwitch = (Switch)sender;
                ((Switch)sender).Checked = true;
            };

            switch3Months.CheckedChange += (sender, e) =>
            {
                SelectSwitch(currentSwitch);
            };

            switch3Months.Click += (sender, e) =>
            {
                currentSwitch = (Switch)sender;
                ((Switch)sender).Checked = true;
            };

            switchSelectedTaks.CheckedChange += (sender, e) =>
            {
                SelectSwitch(currentSwitch);
            };

            switchSelectedTaks.Click += (sender, e) =>
            {
                currentSwitch = (Switch)sender;
                ((Switch)sender).Checked = true;
            };

            switchEntireProject.CheckedChange += (sender, e) =>
            {
                SelectSwitch(currentSwitch);
            };

            switchEntireProject.Click += (sender, e) =>
            {
                currentSwitch = (Switch)sender;
                ((Switch)sender).Checked = true;
            };

            switchCustom.CheckedChange += (sender, e) =>
            {
                SelectSwitch(currentSwitch);
            };

            switchCustom.Click += (sender, e) =>
            {
                currentSwitch = (Switch)sender;
                ((Switch)sender).Checked = true;
            };
        }

        /// <summary>
        /// Checks senderSwitch and unchecks every other listed switch; a null or unlisted argument
        /// unchecks them all. Each change raises that switch's CheckedChange, which calls back with
        /// currentSwitch, so the result depends on currentSwitch too.
        /// </summary>
        private void SelectSwitch(Switch senderSwitch)
        {
            foreach (Switch eachSwitch in switches)
            {
                if (!eachSwitch.Equals(senderSwitch))
                {
                    eachSwitch.Checked = false;
                }
                else
                {
                    eachSwitch.Checked = true;
                }
            }
        }

        /// <summary>
        /// Preselects in three passes, each overwriting the one before: the selected-tasks option
        /// from _selectedTasks, then defaults from the timescale's bottom-tier units, then the
        /// preset recorded in ZoomIndex.
        /// </summary>
        private void SetSelectedIndexesForControls()
        {
            if (_selectedTasks != null)
            {
                // An empty list disables the selected-tasks switch and its label; a null list does
                // the same in the else branch below.
                if (_selectedTasks.Count == 0)
                {
                    switchSelectedTaks.Checked = false;
                    switchSelectedTaks.Enabled = false;
                    labelSelectedTasks.Enabled = false;
                }
                else
                {
                    switchSelectedTaks.Checked = false;
                    // Picks the option at the first non-null Task whose IsNull is false; a list
                    // holding only nulls or null tasks leaves the switch enabled but unchecked.
                    foreach (object obj in _selectedTasks)
                    {
                        if (obj != null)
                        {
                            if (obj is Task)
                            {
                                Task task = ((Task)obj);
                                if (!task.IsNull)
                                {
                                    // Checking first raises CheckedChange with the old
                                    // currentSwitch, which may uncheck this switch again. The
                                    // explicit SelectSwitch call restores the intended state
                                    // before currentSwitch is updated, and every preselection
                                    // below repeats these three steps.
                                    switchSelectedTaks.Checked = true;
                                    SelectSwitch(switchSelectedTaks);
                                    currentSwitch = switchSelectedTaks;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                switchSelectedTaks.Enabled = false;
                labelSelectedTasks.Enabled = false;
            }

            // Each unit case sets spinner and stepper defaults. When ZoomIndex is -1 it also picks
            // a default switch, adjusts the custom row to match, and so replaces the
            // selected-tasks preselection made above.
            if (_timescale != null)
            {
                UnitsTypes bottomTierUnit = _timescale.BottomTier.Units;
                switch (bottomTierUnit)
                {
                    case UnitsTypes.Minutes:
                    {
                        _initialState = 1;
                        _customTableSelectedIndex = 0;
                        _stepperCurrentValue = 1; //default value for day
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        // With no stored preset the custom row becomes one week, matching the
                        // 1-week switch.
                        _customTableSelectedIndex = 1;
                        _stepperCurrentValue = 1;
                        switch1Week.Checked = true;
                        SelectSwitch(switch1Week);
                        currentSwitch = switch1Week;
                        break;
                    }
                    case UnitsTypes.Hours:
                    {
                        _initialState = 1;
                        _customTableSelectedIndex = 1;
                        _stepperCurrentValue = 1; //default value for week
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        switch1Week.Checked = true;
                        SelectSwitch(switch1Week);
                        currentSwitch = switch1Week;
                        break;
                    }
                    case UnitsTypes.Days:
                    {
                        _initialState = 2;
                        _customTableSelectedIndex = 1;
                        _stepperCurrentValue = 1; //default value for week
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        // Weeks times 2 gives 14 days, the span of the 2-weeks switch.
                        _stepperCurrentValue = 2;
                        switch2Weeks.Checked = true;
                        SelectSwitch(switch2Weeks);
                        currentSwitch = switch2Weeks;
                        break;
                    }
                    case UnitsTypes.Weeks:
                    {
                        _initialState = 3;
                        _customTableSelectedIndex = 2;
                        _stepperCurrentValue = 1;
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        // Position 3 is months, so the custom row reads one month, matching the
                        // 1-month switch.
                        _customTableSelectedIndex = 3;
                        switch1Month.Checked = true;
                        SelectSwitch(switch1Month);
                        currentSwitch = switch1Month;
                        break;
                    }
                    case UnitsTypes.Months:
                    {
                        _initialState = 4;
                        _customTableSelectedIndex = 4;
                        _stepperCurrentValue = 1;
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        // Months times 3 gives 90 days in the custom row, beside the 91 days
                        // SaveChanges uses for the 3-months switch.
                        _stepperCurrentValue = 3;
                        _customTableSelectedIndex = 3;
                        switch3Months.Checked = true;
                        SelectSwitch(switch3Months);
                        currentSwitch = switch3Months;
                        break;
                    }
                    case UnitsTypes.Quarters:
                    {
                        _initialState = 5;
                        _customTableSelectedIndex = 5;
                        _stepperCurrentValue = 1;
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        // For Quarters the custom switch itself is preselected, showing one of
                        // position 5 (half years) as set above.
                        switchCustom.Checked = true;
                        SelectSwitch(switchCustom);
                        currentSwitch = switchCustom;
                        break;
                    }
                    case UnitsTypes.HalfYears:
                    {
                        _initialState = 4;
                        _customTableSelectedIndex = 4;
                        _stepperCurrentValue = 3;
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        // HalfYears, Years and Decades all fall back to the same 3-months preset
                        // as Months.
                        _stepperCurrentValue = 3;
                        _customTableSelectedIndex = 3;
                        switch3Months.Checked = true;
                        SelectSwitch(switch3Months);
                        currentSwitch = switch3Months;
                        break;
                    }
                    case UnitsTypes.Years:
                    {
                        _initialState = 4;
                        _customTableSelectedIndex = 5;
                        _stepperCurrentValue = 3;
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        _stepperCurrentValue = 3;
                        _customTableSelectedIndex = 3;
                        switch3Months.Checked = true;
                        SelectSwitch(switch3Months);
                        currentSwitch = switch3Months;
                        break;
                    }
                    case UnitsTypes.Decades:
                    {
                        _initialState = 4;
                        _customTableSelectedIndex = 5;
                        _stepperCurrentValue = 6;
                        if (Global.app.activeView.ZoomIndex != -1)
                        {
                            break;
                        }
                        _stepperCurrentValue = 3;
                        _customTableSelectedIndex = 3;
                        switch3Months.Checked = true;
                        SelectSwitch(switch3Months);
                        currentSwitch = switch3Months;
                        break;
                    }
                    // Other units, like a null timescale, leave the spinner and stepper fields at
                    // their default of 0.
                    default:
                        break;
                }
            }

            // A recorded preset overrides everything above. Values 0 to 3 match the four
            // fixed-span switches as SaveChanges writes them, and 6 selects the custom switch but
            // keeps the spinner and stepper from the units pass. -1, written for entire project
            // and selected tasks, and any other value change nothing.
            switch (Global.app.activeView.ZoomIndex)
            {
                case 0:
                {
                    // Weeks times 1 is 7 days, the span of the 1-week switch.
                    _customTableSelectedIndex = 1;
                    _stepperCurrentValue = 1;
                    switch1Week.Checked = true;
                    SelectSwitch(switch1Week);
                    currentSwitch = switch1Week;
                    break;
                }
                case 1:
                {
                    _customTableSelectedIndex = 1;
                    _stepperCurrentValue = 2;
                    switch2Weeks.Checked = true;
                    SelectSwitch(switch2Weeks);
                    currentSwitch = switch2Weeks;
                    break;
                }
                case 2:
                {
                    // Months times 1 is 30 days, the span of the 1-month switch.
                    _customTableSelectedIndex = 3;
                    _stepperCurrentValue = 1;
                    switch1Month.Checked = true;
                    SelectSwitch(switch1Month);
                    currentSwitch = switch1Month;
                    break;
                }
                case 3:
                {
                    _customTableSelectedIndex = 3;
                    _stepperCurrentValue = 3;
                    switch3Months.Checked = true;
                    SelectSwitch(switch3Months);
                    currentSwitch = switch3Months;
                    break;
                }
                case 6:
				{
					switchCustom.Checked = true;
					SelectSwitch(switchCustom);
					currentSwitch = switchCustom;
					break;
				}
                default:
                    break;
            }
        }

        private void SetOkAndCancelButtons()
        {
            okButton.Click += (sender, e) =>
            {
                // Reset before SaveChanges, so every zoom except selected tasks reports an offset
                // of 0.
                UnitsOffset = 0;
                SaveChanges();
                
                if (AfterOkWasPressed != null)
                {
                    AfterOkWasPressed.Invoke(UnitsOffset);
                }

                Dismiss();
            };
            cancelButton.Click += (sender, e) =>
            {
                // Cancel leaves the timescale and ZoomIndex untouched and skips AfterOkWasPressed.
                UnitsOffset = int.MinValue;
                Dismiss();
            };
        }

        private void InitControls()
        {
            // This array order fixes the spinner positions: 0 days, 1 weeks, 2 thirds of months, 3
            // months, 4 quarters, 5 half years, 6 years. _customTableSelectedIndex and the
            // multipliers in SaveChanges rely on it.
            customOptionsSpinner.Adapter = new CustomAdapter(AppActivity.GetActivity(), Resource.Layout.custom_hamburger_list_item_1, new string[] { AppActivity.Internationalize("kFRMZoom_Custom_Days"), AppActivity.Internationalize("kFRMZoom_Custom_Weeks"), AppActivity.Internationalize("kFRMZoom_Custom_Thirds_of_Months"), AppActivity.Internationalize("kFRMZoom_Custom_Months"), AppActivity.Internationalize("kFRMZoom_Custom_Quarters"), AppActivity.Internationalize("kFRMZoom_Custom_HalfYears"), AppActivity.Internationalize("kFRMZoom_Custom_Years") });
            ((CustomAdapter)customOptionsSpinner.Adapter).ViewGravity = GravityFlags.CenterHorizontal;
            customOptionsSpinner.SetSelection(_customTableSelectedIndex);
            customOptionsSpinner.SetGravity(GravityFlags.CenterVertical | GravityFlags.Left);

            // Set before ValueChanged is subscribed, so this assignment cannot run the handler
            // below; later stepper changes select the custom switch.
            customOptionStepper.Value = _stepperCurrentValue;
            // Stepper counts range from 0 to 100000.
            customOptionStepper.MIN = 0;
            customOptionStepper.MAX = 100000;
            customOptionStepper.ValueChanged += () =>
            {
                switchCustom.Checked = true;
                SelectSwitch(switchCustom);
                currentSwitch = switchCustom;
            };
        }

        /// <summary>
        /// Fills every visible text from localized keys and caches the error toast text; it needs
        /// the view fields that Init sets.
        /// </summary>
        public void SetLanguage()
        {
            dialogTitleLabel.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom");
            zoomToLabel.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_ZoomTo");
            label1Week.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_Week");
            label2Weeks.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_2Weeks");
            label1Month.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_Month");
            label3Months.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_3Months");
            labelSelectedTasks.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_SelectedTasks");
            labelEntireProject.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_Entire");
            labelCustom.Text = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_Custom");
            okButton.Text = ProjectViewer_android.AppActivity.Internationalize("kOK");
            cancelButton.Text = ProjectViewer_android.AppActivity.Internationalize("kCancel");
            _errorMessage = ProjectViewer_android.AppActivity.Internationalize("kFRMZoom_ErrMsg");
        }

        /// <summary>
        /// Turns the checked switch into a span in days and picks tier units from the days per
        /// 40-pixel column. It then rescales Size so that span fills _totalWidth and, for selected
        /// tasks, computes UnitsOffset. The Size and offset steps read the units chosen before
        /// them, so the order must stay.
        /// </summary>
        private void SaveChanges()
        {
            double timeSpan = 1;
            double newZoomScale = 1;
            int numberOfUnitsFitInChart;
            int customValue = 1;
            // Start at opposite extremes so the first valid task replaces both.
            DateTime earliestStartDate = DateTime.MaxValue;
            DateTime lastFinishDate = DateTime.MinValue;
			int newWidth;

			// The stepper is read first, so a failure shows the toast and returns before ZoomIndex
			// or the timescale change.
			if (switchCustom.Checked)
            {
                try
                {
                    customValue = customOptionStepper.Value;
                }
                catch
                {
                    Toast.MakeText(AppActivity.GetActivity(), _errorMessage, ToastLength.Long).Show();
                    return;
                }
                
            }

            // Records the preset for the next opening; entire project and selected tasks both
            // store -1, so neither is restored as a switch.
            if (switch1Week.Checked)
            {
                Global.app.activeView.ZoomIndex = 0;
            }
            if (switch2Weeks.Checked)
            {
                Global.app.activeView.ZoomIndex = 1;
            }
            if (switch1Month.Checked)
            {
                Global.app.activeView.ZoomIndex = 2;
            }
            if (switch3Months.Checked)
            {
                Global.app.activeView.ZoomIndex = 3;
            }
            if (switchEntireProject.Checked)
            {
                Global.app.activeView.ZoomIndex = -1;
            }
            if (switchSelectedTaks.Checked)
            {
                Global.app.activeView.ZoomIndex = -1;
            }
            if (switchCustom.Checked)
            {
                Global.app.activeView.ZoomIndex = 6;
            }

            // Integer division: a 1000-pixel chart fits 25 columns of 40 pixels.
            numberOfUnitsFitInChart = _totalWidth / 40;
            // Fixed presets in days are 7, 14, 30 and 91.
            if (switch1Week.Checked)
            {
                timeSpan = 7;
            }

            if (switch2Weeks.Checked)
            {
                timeSpan = 14;
            }

            if (switch1Month.Checked)
            {
                timeSpan = 30;
            }

            if (switch3Months.Checked)
            {
                timeSpan = 91;
            }

            if (switchEntireProject.Checked)
            {
                // Uses TotalDays, so fractional days count toward the span.
                timeSpan = _projectFinish.Subtract(_projectStart).TotalDays;
            }

            if (switchSelectedTaks.Checked)
            {
                foreach (object obj in _selectedTasks)
                {
                    if (obj != null)
                    {
                        if (obj is Task)
                        {
                            Task task = ((Task)obj);
                            if (!task.IsNull)
                            {
                                // Tasks are compared and stored by full ticks, so the span keeps
                                // partial days.
                                if (task.Start.Ticks < earliestStartDate.Ticks)
                                    earliestStartDate = task.Start;

                                if (task.Finish.Ticks > lastFinishDate.Ticks)
                                    lastFinishDate = task.Finish;

                            }
                        }

                    }
                }

                // Span from the earliest start to the latest finish among valid tasks, e.g. starts
                // on the 3rd and 10th with finishes on the 8th and 20th give 17 days.
                timeSpan = lastFinishDate.Subtract(earliestStartDate).TotalDays;
            }

            // The custom span is the stepper count times 1, 7, 10, 30, 91, 182 or 365 days for
            // spinner positions 0 to 6; 4 quarters gives 364 days.
            if (switchCustom.Checked)
            {
                if (customOptionsSpinner.SelectedItemPosition == 0)
                {
                    timeSpan = customValue;
                }
                if (customOptionsSpinner.SelectedItemPosition == 1)
                {
                    timeSpan = 7 * customValue;
                }
                if (customOptionsSpinner.SelectedItemPosition == 2)
                {
                    timeSpan = 10 * customValue;
                }
                if (customOptionsSpinner.SelectedItemPosition == 3)
                {
                    timeSpan = 30 * customValue;
                }
                if (customOptionsSpinner.SelectedItemPosition == 4)
                {
                    timeSpan = 91 * customValue;
                }
                if (customOptionsSpinner.SelectedItemPosition == 5)
                {
                    timeSpan = 182 * customValue;
                }
                if (customOptionsSpinner.SelectedItemPosition == 6)
                {
                    timeSpan = 365 * customValue;
                }
            }

            // Days shown per 40-pixel column, e.g. 91 days on a 1000-pixel chart gives 91 / 25 =
            // 3.64.
            newZoomScale = timeSpan / numberOfUnitsFitInChart;

            // The ranges overlap and later tests overwrite earlier ones. The effective bands are
            // therefore: below 0.25 Hours over Days, 0.25 to below 1 Days over Weeks, 1 to below 8
            // Weeks over Months. The value 3.64 lands in the third band.
            if (newZoomScale < 0.25)
            {
                _timescale.BottomTier.Units = UnitsTypes.Hours;
                _timescale.MiddleTier.Units = UnitsTypes.Days;
                _timescale.BottomTier.Count = 1;
                _timescale.MiddleTier.Count = 1;
            }
            if (newZoomScale >= 0.25 && newZoomScale < 5)
            {
                _timescale.BottomTier.Units = UnitsTypes.Days;
                _timescale.MiddleTier.Units = UnitsTypes.Weeks;
                _timescale.BottomTier.Count = 1;
                _timescale.MiddleTier.Count = 1;
            }
            if (newZoomScale >= 1 && newZoomScale < 8)
            {
                _timescale.BottomTier.Units = UnitsTypes.Weeks;
                _timescale.MiddleTier.Units = UnitsTypes.Months;
                _timescale.BottomTier.Count = 1;
                _timescale.MiddleTier.Count = 1;
            }

            // From 8 days per column up, divides the scale by 7, 10, 30, 90, 182 and 365 and keeps
            // the divisor whose ratio is closest to 1; ties go to the smaller divisor because the
            // comparison is strict.
            if (newZoomScale >= 8)
            {
                double[,] scaleDependencies = new double[3, 6]; //tiers then units
                double indexMinScaleDependency = 0;
                scaleDependencies[0, 0] = newZoomScale / 7;
                scaleDependencies[0, 1] = newZoomScale / 10;
                scaleDependencies[0, 2] = newZoomScale / 30;
                scaleDependencies[0, 3] = newZoomScale / 90;
                scaleDependencies[0, 4] = newZoomScale / 182;
                scaleDependencies[0, 5] = newZoomScale / 365;

                double minScaleDependency = Double.MaxValue;

                // For 730 days on 25 columns the scale is 29.2; its ratio to 30 is 0.973, the
                // nearest to 1, so index 2 wins.
                for (int i = 0; i < 6; i++)
                {
                    if (Math.Abs(scaleDependencies[0, i] - 1) < minScaleDependency)
                    {
                        minScaleDependency = Math.Abs(scaleDependencies[0, i] - 1);
                        indexMinScaleDependency = i;
                    }
                }

                // Indexes 0 to 5 give bottom over middle tier as Weeks/Months, Months/Quarters,
                // Quarters/HalfYears, HalfYears/Years, Years/Decades and Decades/Decades; each
                // branch sets both counts to 1.
                if (indexMinScaleDependency == 0)
                {
                    _timescale.BottomTier.Units = UnitsTypes.Weeks;
                    _timescale.MiddleTier.Units = UnitsTypes.Months;
                    _timescale.BottomTier.Count = 1;
                    _timescale.MiddleTier.Count = 1;
                }
                if (indexMinScaleDependency == 1)
                {
                    _timescale.BottomTier.Units = UnitsTypes.Months;
                    _timescale.MiddleTier.Units = UnitsTypes.Quarters;
                    _timescale.BottomTier.Count = 1;
                    _timescale.MiddleTier.Count = 1;
                }
                if (indexMinScaleDependency == 2)
                {
                    _timescale.BottomTier.Units = UnitsTypes.Quarters;
                    _timescale.MiddleTier.Units = UnitsTypes.HalfYears;
                    _timescale.BottomTier.Count = 1;
                    _timescale.MiddleTier.Count = 1;
                }
                if (indexMinScaleDependency == 3)
                {
                    _timescale.BottomTier.Units = UnitsTypes.HalfYears;
                    _timescale.MiddleTier.Units = UnitsTypes.Years;
                    _timescale.BottomTier.Count = 1;
                    _timescale.MiddleTier.Count = 1;
                }
                if (indexMinScaleDependency == 4)
                {
                    _timescale.BottomTier.Units = UnitsTypes.Years;
                    _timescale.MiddleTier.Units = UnitsTypes.Decades;
                    _timescale.BottomTier.Count = 1;
                    _timescale.MiddleTier.Count = 1;
                }
                if (indexMinScaleDependency == 5)
                {
                    _timescale.BottomTier.Units = UnitsTypes.Decades;
                    _timescale.MiddleTier.Units = UnitsTypes.Decades;
                    _timescale.BottomTier.Count = 1;
                    _timescale.MiddleTier.Count = 1;
                }
            }


            // Project start passed through SetStart with the new bottom-tier units and the
            // timescale's year and week start; it is the reference point for UnitsOffset below.
            var oldStart = Utils.GanttUnit.SetStart(_projectStart, _timescale.BottomTier.Units,
                _timescale.BottomYearStartMonth, _timescale.WeekStart);
            // True when both tiers now share units and count, as with the Decades/Decades choice;
            // passed on to GetStep.
            bool isEqualTiers = (_timescale.BottomTier.Units == _timescale.MiddleTier.Units) &&
                             (_timescale.BottomTier.Count == _timescale.MiddleTier.Count);

            // Step for one bottom-tier unit under the new units; multiplied by timeSpan below, it
            // is compared with the chart width.
            double unitWidthInPixels = Utils.GanttUnit.GetStep(_timescale, _datePattern, _timescale.BottomTier.Units,
                100, 1, isEqualTiers, 100, _usageView ? 50 : -1);
            
			unitWidthInPixels *= timeSpan;
			// Scales the current Size by chart width over that product, then clamps it to 25 to
			// 1000. For example, width 1000, product 2000 and Size 100 give 50, while a product of
			// 50 would give 2000 and be cut to 1000.
			newWidth = (int)((_totalWidth / unitWidthInPixels) * _timescale.Size);
			if (newWidth < 25) newWidth = 25;
			if (newWidth > 1000) newWidth = 1000;
			_timescale.Size = newWidth;

            // Only selected tasks moves the view: the earliest task start is aligned like the
            // project start, and UnitsDif between the two, in bottom-tier units, becomes the
            // offset passed to AfterOkWasPressed.
            if (switchSelectedTaks.Checked)
            {
                earliestStartDate = Utils.GanttUnit.SetStart(earliestStartDate, _timescale.BottomTier.Units,
                    _timescale.BottomYearStartMonth, _timescale.WeekStart);
                UnitsOffset = Utils.GanttUnit.UnitsDif(oldStart, earliestStartDate, _timescale.BottomTier.Units);
            }

            // Labels are refreshed last from the date pattern's defaults for tiers 1 and 2, so
            // they match the units just chosen.
            _timescale.BottomTier.Label = _datePattern.GetTimescaleDefaultID(1, _timescale.BottomTier.Units);
            _timescale.MiddleTier.Label = _datePattern.GetTimescaleDefaultID(2, _timescale.MiddleTier.Units);
        }

    }
}
