/*
 * Displays one task in a dialog fragment and writes the user's edits back to it. Tablets get a
 * titled window with five tab headers and panes, and phones get a full-screen layout.
 * OnViewCreated looks up the views, sets which controls are enabled for the file's active view,
 * fills every section from the task, and then applies the enabling that depends on the schedule
 * mode. The OK handler compares each control with the task's current value and writes changed
 * fields through SetField under one shared Guid, refreshing the screen only if something differed.
 * For a task opened as new, Cancel or a back press undoes the file's last change, and the
 * predecessor and resource grids are destroyed with the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using ValdeTra.Mpp;
using Boolean = Java.Lang.Boolean;
using Double = System.Double;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using ProjectViewer_android.Classes.AndroidHelper;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;
using String = System.String;
using ValdeTra.support;
using ValdeTra.support.Validators;
using AppCompatDialog = AndroidX.AppCompat.App.AppCompatDialog;
using AndroidX.Core.Content;
using AndroidX.AppCompat.App;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using Android.OS.Strictmode;
using Android.Gestures;
using static Android.Content.PM.ActivityInfo;
using ProjectViewer_android.Classes.Pickers;
using ProjectViewer_android.Classes.Grid.PredecessorsGrid;
using ProjectViewer_android.Classes.Grid.ResourcesGrid;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class TaskInfoDialog : DialogFragment
    {
        public const float DialogCooldownSeconds = 1f;
        private Activity parentActivity;
        private View rootView;
        private Task myTask;
        /// <summary>
        /// Tab shown first on tablets: 1 general, 2 predecessors, 3 resources, 4 advanced, and any
        /// other value the notes tab. Phones ignore it.
        /// </summary>
        private byte mTabToStart;
        /// <summary>
        /// Duration text as first shown, set in SetGeneralTabComponents. buttonOK_Click writes the
        /// duration only when currentDuration, copied from the counter just before the check,
        /// differs from it.
        /// </summary>
        private String initialDuration;
        private String currentDuration;
        private MPPFile mFile;
        /// <summary>
        /// True when the task was added just before the dialog opened. The title then uses the
        /// add-task key, and cancelling undoes the file's last change.
        /// </summary>
        private bool isNewTask;

        private Button okButton;
        private Button cancelButton;
        private TextView taskGeneralTab;
        private TextView taskPredecessorsTab;
        private TextView taskResourcesTab;
        private TextView taskAdvancedTab;
        private TextView taskNotesTab;
        private LinearLayout generalLayout;
        private LinearLayout predecessorsLayout;
        private LinearLayout resourcesLayout;
        private LinearLayout advancedLayout;
        private LinearLayout notesLayout;
        private EditText taskNameInput;
        private EditText taskPriorityInput;
        private DurationUpAndDown taskDurationCounter;
        private CompleteUpAndDown taskPercentComplete;
        private EditableDateTimePicker taskStartDatePicker;
        private EditableDateTimePicker taskFinishDatePicker;
        private Switch hideTaskbar;
        private Switch rollUpGanttbar;
        private Spinner scheduleMode;
        private float[] mWidthsPredecessors;
        private List<float> mWidthsResources;
        private PredecessorsGrid predecessorsGrid;
        private ResourcesGrid resourcesGrid;
        private CustomDateTimePicker taskDeadline;
        private CustomDateTimePicker taskConstraintDate;
        private Spinner taskConstraintType;
        private Spinner taskType;
        private Spinner projectCalendar;
        private EditText wbsCode;
        private Switch markMilestone;
        private EditText notesInput;

        /// <summary>
        /// selectedTask must not be null, because its ParentFile is read here. A task whose IsNull
        /// is true is accepted and leaves the dialog with only OK and Cancel wired.
        /// </summary>
        public TaskInfoDialog(Activity activity, Task selectedTask, byte tabToStart = 1, bool isNewTask = false)
        {
            parentActivity = activity;
            myTask = selectedTask;
            mTabToStart = tabToStart;
            mFile = myTask.ParentFile;
            this.isNewTask = isNewTask;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Phones get a full-screen theme without a title bar. Tablets keep the default style
            // and get their own dialog from OnCreateDialog.
            if (!Application.IsTablet)
            {
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Each form factor has its own layout, and InitializeComponent later looks up
            // different button ids for each.
            if (Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.TaskInfoDialog_tablet, container, false);
            }
            else
            {
                rootView = inflater.Inflate(Resource.Layout.TaskInfoDialog_mobile, container, false);
                // The status bar color set below only shows when the window draws system bar
                // backgrounds and the translucent status flag is cleared.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                // SetStatusBarColor exists from API level 21 on, so older devices keep the default
                // color.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.CompleteGreen));
                }
                // Keeps the soft keyboard hidden when the dialog opens, even if an input takes
                // focus.
                Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            }
            return rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The views must be looked up before SetMode sets their enabled state. SetMode runs
            // before the tabs are filled, so SetGeneralTabComponents and SetModeAdv later override
            // some of its choices.
            InitializeComponent();

            SetMode();

            SetHeaderComponents();
            // For a null task that is not new, only OK and Cancel are wired. The fields stay empty
            // and the grids are never created, which OnDestroyView allows for.
            if (myTask.IsNull && isNewTask == false) { return; }
            
            SetGeneralTabComponents();
            SetPredecesssorsTabComponents();
            SetResourcesTabComponents();
            SetAdvancedTabComponents();
            SetNotesTabComponents();
            SetLanguageForComponents();

            // Runs after the schedule mode spinner has its selection, because the enabled state of
            // the dates, duration, constraint and task type depends on that selection.
            SetModeAdv();


            // Subproject tasks reuse the advanced pane with other labels and fewer rows.
            if (myTask.IsSubproject) { ChangeAdvanced(myTask.SubprojectFile); }

            // Phones show every section in one layout, so there is no tab to pick.
            if(!Application.IsTablet) { return; } 


            // Example: tabToStart 3 shows the resources pane, while 0 or 5 both fall to the
            // default and show notes.
            switch (mTabToStart)
            {
                case 1:
                    this.TabSwitchClick(taskGeneralTab, EventArgs.Empty);
                    break;
                case 2:
                    this.TabSwitchClick(taskPredecessorsTab, EventArgs.Empty);
                    break;
                case 3:
                    this.TabSwitchClick(taskResourcesTab, EventArgs.Empty);
                    break;
                case 4:
                    this.TabSwitchClick(taskAdvancedTab, EventArgs.Empty);
                    break;
                default:
                    this.TabSwitchClick(taskNotesTab, EventArgs.Empty);
                    break;
            }




        }

        public override void OnStart()
        {
            base.OnStart();


            // A DialogFragment that is not shown as a dialog has no Dialog, so there is no window
            // to size.
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // Uses the dialog_width dimension, capped at the screen width. For example, a 700
                // px dimension on a 600 px wide screen gives a 600 px wide dialog.
                int width = System.Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);

            }

        }

        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Back or an outside touch drops a new task, as Cancel does.
            if (isNewTask) { AppActivity.MPPFile.undoManager.Undo(); AppActivity.RefreshCurrentScreen(); }
        }

    #region SetMode 



        /// <summary>
        /// Editing needs the app's edit permission and an active view that is the subproject, Gantt
        /// or task view. Without active view data the dialog is read-only.
        /// </summary>
        private bool IsEditable()
        {
            if(!AppActivity.CanEdit) { return false; }
            if(mFile.ActiveViewData == null) { return false; }
            if(mFile.ActiveViewData.ScreenType == ScreenTypes.SubprojectView || mFile.ActiveViewData.ScreenType == ScreenTypes.GanttView || mFile.ActiveViewData.ScreenType == ScreenTypes.TaskView) { return true; } else { return false; }
        }

        /// <summary>
        /// Sets each control's enabled state for the current view. For summary tasks, start,
        /// finish, constraint date, constraint type, duration and task type stay disabled here.
        /// </summary>
        private void SetMode()
        {
            bool check = this.IsEditable() && !myTask.Summary.Bool;

            okButton.Enabled = this.IsEditable();
            taskStartDatePicker.Enabled = this.IsEditable() && !myTask.Summary.Bool;
            taskFinishDatePicker.Enabled = this.IsEditable() && !myTask.Summary.Bool;
            taskDeadline.Enabled = this.IsEditable();
            taskConstraintDate.Enabled = this.IsEditable() && !myTask.Summary.Bool;
            scheduleMode.Enabled = this.IsEditable();
            // Roll-up and hide-bar are only editable in the Gantt view. IsEditable returning false
            // first keeps a null ActiveViewData from being read.
            rollUpGanttbar.Enabled = this.IsEditable() && mFile.ActiveViewData.ScreenType == ScreenTypes.GanttView;
            hideTaskbar.Enabled = this.IsEditable() && mFile.ActiveViewData.ScreenType == ScreenTypes.GanttView;

            taskDurationCounter.Enabled = check;
            taskPercentComplete.Enabled = this.IsEditable();
            // Priority is shown but never edited in this dialog.
            taskPriorityInput.Enabled = false;


              taskNameInput.Enabled = this.IsEditable();

            projectCalendar.Enabled = this.IsEditable();
            taskType.Enabled = check;
            taskConstraintType.Enabled = this.IsEditable() && !myTask.Summary.Bool;
            wbsCode.Enabled = this.IsEditable();
            this.markMilestone.Enabled = this.IsEditable();

            notesInput.Enabled = this.IsEditable();
        }

        /// <summary>
        /// Derives enabled states from the schedule mode spinner, where position 1 is manual.
        /// Traced: non-summary at 0 gives manual and managed true; non-summary at 1 gives manual
        /// false, managed true; summary at 0 gives both false; summary at 1 gives manual false,
        /// managed true.
        /// </summary>
        private void SetModeAdv()
        {
            bool manual = this.IsEditable() && !myTask.Summary.Bool && scheduleMode.SelectedItemPosition != 1;
            bool managed = this.IsEditable() && !(myTask.Summary.Bool && scheduleMode.SelectedItemPosition != 1);
            taskConstraintDate.Enabled = manual;
            // On phones the spinners go through EnableDisableSpinner, so their shown item is
            // rebuilt after the change.
            if (Application.IsTablet)
            {
                taskType.Enabled = manual;
                taskConstraintType.Enabled = manual;
            }
            else
            {
                EnableDisableSpinner(taskType, manual);
                EnableDisableSpinner(taskConstraintType, manual);
            }
            taskStartDatePicker.Enabled = managed;
            taskFinishDatePicker.Enabled = managed;
            taskDurationCounter.Enabled = managed;
        }

        /// <summary>
        /// Detaching and reattaching the adapter makes the spinner rebuild its item views after
        /// Enabled changes. The position is read first and set again, so the shown choice stays the
        /// same.
        /// </summary>
        private static void EnableDisableSpinner(Spinner spinner, bool enabled)
        {
            spinner.Enabled = enabled;
            ISpinnerAdapter adapter = spinner.Adapter;
            int selectedItemPosition = spinner.SelectedItemPosition;
            spinner.Adapter = null;
            spinner.Adapter = adapter;
            spinner.SetSelection(selectedItemPosition);
        }

        #endregion

        #region SetTabSwitches

        /// <summary>
        /// Wires OK and Cancel, plus the five tab headers on tablets. On phones the OK button is
        /// hidden when the dialog is read-only, and the method returns before the headers, which
        /// phones do not have.
        /// </summary>
        private void SetHeaderComponents()
        {
            okButton.Click += buttonOK_Click;
            cancelButton.Click += delegate
            {
              
                // A new task is dropped by undoing the file's last change and refreshing, the same
                // as in OnCancel.
                if (isNewTask) { AppActivity.MPPFile.undoManager.Undo(); AppActivity.RefreshCurrentScreen(); }

                Dialog.Dismiss();
            };
            if (!Application.IsTablet)
            {
                okButton.Visibility = IsEditable() == true ? ViewStates.Visible : ViewStates.Gone;
                return;
            }
            taskGeneralTab.Click += TabSwitchClick;
            taskPredecessorsTab.Click += TabSwitchClick;
            taskResourcesTab.Click += TabSwitchClick;
            taskAdvancedTab.Click += TabSwitchClick;
            taskNotesTab.Click += TabSwitchClick;
        }

        /// <summary>
        /// Shows the clicked header's pane and makes the other four invisible, which keeps their
        /// layout space. The chosen header gets white text and a filled or corner background. The
        /// others get green text and a border drawable, except the general header, whose background
        /// is cleared.
        /// </summary>
        private void TabSwitchClick(object sender, EventArgs e)
        {
            generalLayout.Visibility = sender == taskGeneralTab ? ViewStates.Visible : ViewStates.Invisible;
            predecessorsLayout.Visibility = sender == taskPredecessorsTab ? ViewStates.Visible : ViewStates.Invisible;
            resourcesLayout.Visibility = sender == taskResourcesTab ? ViewStates.Visible : ViewStates.Invisible;
            advancedLayout.Visibility = sender == taskAdvancedTab ? ViewStates.Visible : ViewStates.Invisible;
            notesLayout.Visibility = sender == taskNotesTab ? ViewStates.Visible : ViewStates.Invisible;

            if (sender == taskGeneralTab)
            {
                taskGeneralTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.boarder_top_left_square);
                taskGeneralTab.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                taskGeneralTab.Background = null;
                taskGeneralTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.CompleteGreen));
            }

            if (sender == taskPredecessorsTab)
            {
                taskPredecessorsTab.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(parentActivity, Resource.Color.CompleteGreen)));
                taskPredecessorsTab.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                taskPredecessorsTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.boarder_top_square);
                taskPredecessorsTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.CompleteGreen));
            }

            if (sender == taskResourcesTab)
            {
                taskResourcesTab.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(parentActivity, Resource.Color.CompleteGreen)));
                taskResourcesTab.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                taskResourcesTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.boarder_top_square);
                taskResourcesTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.CompleteGreen));
            }

            if (sender == taskAdvancedTab)
            {
                taskAdvancedTab.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(parentActivity, Resource.Color.CompleteGreen)));
                taskAdvancedTab.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                
                    taskAdvancedTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.boarder_top_square);
                    taskAdvancedTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.CompleteGreen));
                
            }



            if (sender == taskNotesTab)
            {
                taskNotesTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.boarder_top_right_square);
                taskNotesTab.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                taskNotesTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.boarder_top_square);
                taskNotesTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.CompleteGreen));
            }
        }

     

        /// <summary>
        /// Reads the task's current values, compares each with its control, and writes each change
        /// through SetField with the shared bulk id. dEdit records whether anything differed.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // A null task that is not new has no tabs filled, so there is nothing to read back.
            if (myTask.IsNull && isNewTask == false) { this.Dismiss(); return; }
            bool dEdit = false;
            // The dialog's writes are undone together.
            Guid bulk = Guid.NewGuid();

            // get and rename initial values
            var initName = myTask.Name;
           
            var initDuration = new MPPDuration(myTask.ParentFile, myTask.Duration);

            var initMilestone = myTask.Milestone.Bool;
            var initHideBar = myTask.HideBar.Bool;
            var initRollUp = myTask.Rollup.Bool;
            var initConstraintType = myTask.ConstraintType.Type;
            var initConstraintDate = myTask.ConstraintDate.Date;
            var initStart = myTask.Start.Date;
            var initFinish = myTask.Finish.Date;
            // A task without a calendar is taken as the none label, so it can be compared with the
            // spinner's none entry at position 0.
            var initTaskCalendar = myTask.TaskCalendar != null ? myTask.TaskCalendar.Name : AppActivity.lang.ValueForKey("kcalendar_none");
            var initType = myTask.Type.TaskType;


            var initTaskMode = myTask.TaskMode.TaskMode;


            // Both sides go through GetNotesRTF, so the comparison further down is between like
            // forms.
            var initNotes = String.IsNullOrEmpty(myTask.NotesText) ? string.Empty : myTask.ParentFile.GetNotesRTF(myTask.NotesText);
            var initPercentComplete = myTask.PercentComplete.ToString();
            var initWBS = myTask.WBS;
            var initDeadline = myTask.Deadline.Date;
            // get entered values; a constraint date picker that still shows NA holds no date
            var noConstraintDate = taskConstraintDate.Text.Trim().Equals("NA");
            // MinValue stands for no date, the same value InitializeDateTimePickerConstraintDate
            // checks on the task.
            var enteredDate = noConstraintDate ? DateTime.MinValue : taskConstraintDate.DateTime;

            // The spinner position is cast to the enum. The spinner must therefore list the values
            // in Enum.GetValues order, as SetAdvancedTabComponents builds it, and the enum values
            // must run from zero without gaps.
            var dialogConstraintType = (ConstraintTypeEnum)taskConstraintType.SelectedItemPosition;
            var dialogTaskCalendar = projectCalendar.SelectedItem.ToString();
            
            var dialogType = (MPPTaskTypeEnum)taskType.SelectedItemPosition;


            // Position 0 is the first option, kTaskMode_Auto, built in SetGeneralTabComponents.
            // Any other position means manual.
            var dialogTaskMode = scheduleMode.SelectedItemPosition == 0 ? MPPTaskModeEnum.Automatic : MPPTaskModeEnum.Manual;



            var dialogNotes = String.IsNullOrEmpty(notesInput.Text) ? String.Empty : myTask.ParentFile.GetNotesRTF(notesInput.Text);

            // Copies the counter's text into currentDuration for the duration comparison further
            // down.
            setCurrentDuration();

            if (taskNameInput.Text != initName)
            {
                myTask.SetField(FieldConstants.TASK_NAME, taskNameInput.Text, true, false, bulk);
                dEdit = true;
            }

            if (initTaskMode != dialogTaskMode)
            {
                

                // The mode is written as its display text in the file's language, not as the enum
                // name.
                var tempTaskMode = new MPPTaskMode(myTask.ParentFile, dialogTaskMode);

                myTask.SetField(FieldConstants.TASK_MODE, tempTaskMode.ToString(myTask.ParentFile.Lang), true, false, bulk);
                dEdit = true;
            }

            // Summary tasks skip resources and predecessors. For other tasks the grid's save
            // string is always written, and the comparison with a fresh dataset only decides
            // whether the screen needs a refresh.
            if (!(bool)myTask.Summary)
            {
                string resourceString = resourcesGrid.GetSaveString();
                if (!new ResourcesGridDataset(myTask).GetSaveString().Equals(resourceString)) { dEdit = true; }
                myTask.SetField(FieldConstants.TASK_RESOURCE_NAMES, resourceString, true, false, bulk);
            }
            
                if (!(bool)myTask.Summary)
            {
                string predecessorString = predecessorsGrid.GetSaveString();
                if (!new PredecessorsGridDataset(myTask).GetSaveString().Equals(predecessorString)) { dEdit = true; }
                myTask.SetField(FieldConstants.TASK_PREDECESSORS, predecessorString, true, false, bulk);
            }

            if (initType != dialogType)
            {
                // Task type is written as the enum name.
                myTask.SetField(FieldConstants.TASK_TYPE, dialogType.ToString(), true, false, bulk);
                dEdit = true;
            }
       
            if (initTaskCalendar != dialogTaskCalendar)
            {
                // The calendar is written as the selected name, which may be the none entry.
                myTask.SetField(FieldConstants.TASK_CALENDARGUID, dialogTaskCalendar, true, false, bulk);
                dEdit = true;
            }

            // Trim lets the " NA" placeholder written by InitializeDateTimePickerConstraintDate
            // match. While the picker still shows NA and the constraint type is unchanged,
            // neither the constraint type nor the constraint date is written.
            if (!noConstraintDate || initConstraintType != dialogConstraintType)
            {
                // ASAP and ALAP carry no date. Example: changing ASAP to SNET with the picker
                // still on NA leaves MinValue, so the task's start is used. For FNET, FNLT or MFO
                // the finish is used instead.
                if (dialogConstraintType == ConstraintTypeEnum.ASAP || dialogConstraintType == ConstraintTypeEnum.ALAP)
                {
                    enteredDate = DateTime.MinValue;
                }
                else if (enteredDate == DateTime.MinValue)
                {
                    enteredDate = myTask.Start.Date;
                    if (dialogConstraintType == ConstraintTypeEnum.FNET || dialogConstraintType == ConstraintTypeEnum.FNLT || dialogConstraintType == ConstraintTypeEnum.MFO)
                    {
                        enteredDate = myTask.Finish.Date;
                    }
                }
                // Date is written before type, and both are written whenever either one differs.
                if (initConstraintType != dialogConstraintType || initConstraintDate != enteredDate)
                {
                    myTask.SetField(FieldConstants.TASK_CONSTRAINT_DATE, enteredDate.ToString(), true, false, bulk);
                    myTask.SetField(FieldConstants.TASK_CONSTRAINT_TYPE, dialogConstraintType.ToString(), true, false, bulk);
                    dEdit = true;
                }
            }
  
            // Writes when the date changed or when the text is not the formatted date, as with a
            // manual start text set by InitializeDateTimePickerStart. The text, not the DateTime,
            // is what gets written.
            if (taskStartDatePicker.DateTime != initStart || taskStartDatePicker.DateTime.ToString(taskStartDatePicker.Format) != taskStartDatePicker.Text)
            {
                myTask.SetField(FieldConstants.TASK_START, taskStartDatePicker.Text, true, false, bulk);
                dEdit = true;
            }
            if (taskFinishDatePicker.DateTime != initFinish || taskFinishDatePicker.DateTime.ToString(taskFinishDatePicker.Format) != taskFinishDatePicker.Text)
            {
                myTask.SetField(FieldConstants.TASK_FINISH, taskFinishDatePicker.Text, true, false, bulk);
                dEdit = true;
            }
  
            // Compared as text, so a change only in how the duration is written also counts as an
            // edit.
            if (currentDuration != initialDuration)
            {
                myTask.SetField(FieldConstants.TASK_DURATION, currentDuration, true, false, bulk);
                dEdit = true;
            }
  
            if (markMilestone.Checked != initMilestone)
            {
                myTask.SetField(FieldConstants.TASK_MILESTONE, markMilestone.Checked.ToString(), true, false, bulk);
                dEdit = true;
            }
            if (hideTaskbar.Checked != initHideBar)
            {
                myTask.SetField(FieldConstants.TASK_HIDEBAR, hideTaskbar.Checked.ToString(), true, false, bulk);
                dEdit = true;
            }
            if (rollUpGanttbar.Checked != initRollUp)
            {
                myTask.SetField(FieldConstants.TASK_ROLLUP, rollUpGanttbar.Checked.ToString(), true, false, bulk);
                dEdit = true;
            }

  
            // The counter was filled from the same ToString when the dialog opened, so an
            // untouched counter writes nothing.
            if (initPercentComplete != taskPercentComplete.Text)
            {
                myTask.SetField(FieldConstants.TASK_PERCENT_COMPLETE, taskPercentComplete.Text, true, false, bulk);
                dEdit = true;
            }

            
            if (initNotes != dialogNotes)
            {
                myTask.SetField(FieldConstants.TASK_NOTES, dialogNotes, true, false, bulk);
                dEdit = true;
            }

  
            if (wbsCode.Text != initWBS)
            {
                myTask.SetField(FieldConstants.TASK_WBS, wbsCode.Text, true, false, bulk);
                dEdit = true;
            }

 
            // While the picker still shows the NA placeholder nothing is written. Otherwise the
            // picker text is written when its date differs from the task's deadline.
            if (!taskDeadline.Text.Trim().Equals("NA") && taskDeadline.DateTime != initDeadline)
            {
                myTask.SetField(FieldConstants.TASK_DEADLINE, taskDeadline.Text, true, false, bulk);
                dEdit = true;
            }

            // Nothing differed means no refresh, even though the grids' strings may have been
            // written above.
            if (dEdit) { AppActivity.RefreshCurrentScreen(true); }
            
            this.Dismiss();
        }

        /// <summary>
        /// Reworks the advanced pane for a subproject. The tab label (tablets only) and the
        /// deadline label get fixed English text, the constraint, task type and calendar labels are
        /// hidden, and the WBS and milestone rows are hidden through their parent views.
        /// </summary>
        private void ChangeAdvanced(String name)
        {
            if(Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_label_advanced).Text = "Source Project";
            }
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_deadline).Text = "Link to project:";
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_constraint_date).Visibility = ViewStates.Gone;
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_constraint_type).Visibility = ViewStates.Gone;
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_task_type).Visibility = ViewStates.Gone;
            ((ViewGroup)wbsCode.Parent).Visibility = ViewStates.Gone;
            ((ViewGroup)markMilestone.Parent).Visibility = ViewStates.Gone;
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_calendar).Visibility = ViewStates.Gone;

        }

        #endregion

        #region SetTabGeneral

        private void setCurrentDuration()
        {
            currentDuration = taskDurationCounter.Text;
        }
        /// <summary>
        /// Fills the general pane. For summary tasks the counter stays disabled and its text is not
        /// parsed; for others InitDurationUpAndDown parses it into amount and unit. SetModeAdv
        /// later sets the counter's final enabled state.
        /// </summary>
        private void SetGeneralTabComponents()
        {
            taskNameInput.Text = myTask.Name;
            // A manual task with a placeholder duration shows its manual text instead of a
            // formatted duration. The same value becomes initialDuration for the OK comparison.
            initialDuration = currentDuration = myTask.IsManual && myTask.PlaceholderDuration ? myTask.ManualDurationText : myTask.Duration.ToString(AppActivity.lang);
            taskDurationCounter.Text = currentDuration;
            if (((bool)myTask.Summary))
            {
                taskDurationCounter.Enabled = false;
            }
            else
            {
                InitDurationUpAndDown(taskDurationCounter);
                taskDurationCounter.Enabled = this.IsEditable() == true ? true : false;
            }
            taskPercentComplete.Text = myTask.PercentComplete.ToString();
            InitCompleteUpAndDown(taskPercentComplete);
            taskPercentComplete.Enabled = this.IsEditable() == true ? true : false;

            string[] taskModeOptions = { AppActivity.Internationalize("kTaskMode_Auto"), AppActivity.Internationalize("kTaskMode_Manually") };
            scheduleMode.Adapter = new CustomAdapter(Dialog.Context, Resource.Layout.spinner_item, taskModeOptions);

            // Each new schedule mode choice re-runs SetModeAdv.
            scheduleMode.ItemSelected += delegate
            {
                SetModeAdv();
            };

            // Automatic maps to position 0, matching the option order above and the reading in
            // buttonOK_Click.
            scheduleMode.SetSelection(myTask.TaskMode.TaskMode == MPPTaskModeEnum.Automatic ? 0 : 1);
            taskPriorityInput.Text = myTask.Priority.ToString();

            InitializeDateTimePickerStart();

            InitializeDateTimePickerFinish();

            hideTaskbar.Checked = myTask.HideBar.Bool;
            rollUpGanttbar.Checked = myTask.Rollup.Bool;
        }

        #endregion

        #region SetPredecessorsTab
        private void SetPredecesssorsTabComponents()
        {
            // Four fractions summing to 1.0 (0.07 + 0.45 + 0.25 + 0.23), passed to the grid.
            mWidthsPredecessors = new float[4] { 0.07f, 0.45f, 0.25f, 0.23f };
            predecessorsGrid = new PredecessorsGrid(rootView.Context, myTask, mWidthsPredecessors);
            // On phones the grid gets a fixed 200 dp height and 30 dp side margins. On tablets it
            // keeps the parameters the pane gives it.
            if (!Application.IsTablet)
            {
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(
                 LinearLayout.LayoutParams.MatchParent, Convertor.DpToPx(200));
                layoutParams.SetMargins(Convertor.DpToPx(30), 0, Convertor.DpToPx(30), 0);
                predecessorsGrid.LayoutParameters = layoutParams;
            }
            predecessorsLayout.AddView(predecessorsGrid);
        }
        #endregion
        #region SetResourcesTab
        /// <summary>
        /// Built like the predecessors grid, but with fractions 0.39 + 0.27 + 0.2 + 0.14 = 1.0 and
        /// a 150 dp height on phones.
        /// </summary>
        private void SetResourcesTabComponents()
        {
            mWidthsResources = new List<float>();
            mWidthsResources.Add(.39f);
            mWidthsResources.Add(.27f);
            mWidthsResources.Add(.2f);
            mWidthsResources.Add(.14f);
            resourcesGrid = new ResourcesGrid(rootView.Context, myTask, mWidthsResources.ToArray());
            if (!Application.IsTablet)
            {
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(
                 LinearLayout.LayoutParams.MatchParent, Convertor.DpToPx(150));
                layoutParams.SetMargins(Convertor.DpToPx(30), 0, Convertor.DpToPx(30), 0);
                resourcesGrid.LayoutParameters = layoutParams;
            }
            resourcesLayout.AddView(resourcesGrid);
        }
        #endregion
        #region SetAdvancedTab
        private void SetAdvancedTabComponents()
        {

            InitializeDateTimePicker(taskDeadline, myTask.Deadline.Date);





            // One label per enum value, in Enum.GetValues order, which buttonOK_Click relies on
            // when it casts the position back.
            string[] constraintTypeOptions = new string[ System.Enum.GetNames(typeof(ConstraintTypeEnum)).Length ];

            int index = 0;
            foreach (ConstraintTypeEnum constraintTypeEnum in System.Enum.GetValues(typeof(ConstraintTypeEnum)))
            {

                var constraint = new MPPConstraintType(AppActivity.MPPFile, constraintTypeEnum);
                

                constraintTypeOptions[index] = constraint.ToString();
                index++;
            }

            taskConstraintType.Adapter = new CustomAdapter(parentActivity, Resource.Layout.spinner_item, constraintTypeOptions);

            // The current type is found by its display text, so that text must match one of the
            // labels built above.
            var specialTaskConstraintTypeEnum = ((CustomAdapter)taskConstraintType.Adapter).GetPosition( myTask.ConstraintType.ToString() );
            taskConstraintType.SetSelection(specialTaskConstraintTypeEnum);


            // Only reads the task's constraint date, so it does not depend on the type selection
            // above.
            InitializeDateTimePickerConstraintDate();


            string[] taskTypeOptions = new string[System.Enum.GetNames(typeof(MPPTaskTypeEnum)).Length];

            index = 0;
            foreach (MPPTaskTypeEnum taskTypeEnum in System.Enum.GetValues(typeof(MPPTaskTypeEnum)))
            {

                
                var taskType = new MPPTaskType( AppActivity.MPPFile, taskTypeEnum);
 

                taskTypeOptions[index] = taskType.ToString(); 

                index++;
            
            }

            taskType.Adapter = new CustomAdapter(parentActivity, Resource.Layout.spinner_item, taskTypeOptions);
            var specialTypeTaskEnum = ((CustomAdapter)taskType.Adapter).GetPosition(myTask.Type.ToString());
            taskType.SetSelection(specialTypeTaskEnum);

            projectCalendar = rootView.FindViewById<Spinner>(Resource.Id.task_info_advanced_project_calendar);
            // One extra slot holds the none entry at position 0. For example, three base calendars
            // give four options.
            string[] calendarOptions = new string[myTask.ParentFile.BaseCalendars.Count + 1];

            index = 0;
            calendarOptions[index++] = AppActivity.Internationalize( "kcalendar_none" );

            foreach (MPXCalendar calendar in myTask.ParentFile.BaseCalendars)
            {
                calendarOptions[index++] = calendar.Name;
            }

            projectCalendar.Adapter = new CustomAdapter(parentActivity, Resource.Layout.spinner_item, calendarOptions);
            // No task calendar selects the none entry. Otherwise the entry is found by calendar
            // name.
            if (myTask.TaskCalendar == null)
            {
                projectCalendar.SetSelection(0);
            }
            else
            {
                projectCalendar.SetSelection(((CustomAdapter)projectCalendar.Adapter).GetPosition(myTask.TaskCalendar.Name));
            }
            wbsCode.Text = myTask.WBS;
            markMilestone.Checked = myTask.Milestone.Bool;
        }

        #endregion

        #region SetNotesTab

        private void SetNotesTabComponents()
        {
            // Notes are held as RTF and shown as plain text. buttonOK_Click turns the text back
            // into RTF to compare.
            notesInput.Text = myTask.Notes != null ? MPPFile.RtfToText(myTask.Notes) : string.Empty;
        }

        /// <summary>
        /// Start and finish pickers both use the file's default view date pattern. A manual task
        /// with a placeholder finish shows its manual text over the formatted date.
        /// </summary>
        private void InitializeDateTimePickerFinish()
        {
            
            taskFinishDatePicker.Format = ((DateFormat)mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default]).ToString();
            taskFinishDatePicker.DateTime = myTask.Finish.Date;
            if (myTask.IsManual && myTask.PlaceholderFinish)
            {
                taskFinishDatePicker.Text = myTask.ManualFinishText;
            }
        }
        private void InitializeDateTimePickerStart()
        {
            taskStartDatePicker.Format = ((DateFormat)mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default]).ToString();
            taskStartDatePicker.DateTime = myTask.Start.Date;
            if (myTask.IsManual && myTask.PlaceholderStart)
            {
                taskStartDatePicker.Text = myTask.ManualStartText;
            }
        }

        /// <summary>
        /// A MinValue constraint date means none. The picker's date is set to today so it still has
        /// a value, and its text is " NA", which buttonOK_Click trims and treats as no date.
        /// </summary>
        private void InitializeDateTimePickerConstraintDate()
        {
            taskConstraintDate.Format = ((DateFormat)mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default]).ToString();
            if (myTask.ConstraintDate.Date == DateTime.MinValue)
            {
                taskConstraintDate.DateTime = DateTime.Today;
                taskConstraintDate.Text = " NA";
            }
            else
            {
                taskConstraintDate.DateTime = myTask.ConstraintDate.Date;
            }
        }
        /// <summary>
        /// Applies the same rule as for the constraint date to any picker; here it is used for the
        /// deadline.
        /// </summary>
        private void InitializeDateTimePicker(CustomDateTimePicker dateTimePicker, DateTime date)
        {
            dateTimePicker.Format = ((DateFormat)mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default]).ToString();
            if (date == DateTime.MinValue)
            {
                dateTimePicker.DateTime = DateTime.Today;
                dateTimePicker.Text = " NA";
            }
            else
            {
                dateTimePicker.DateTime = date;
            }
        }

        /// <summary>
        /// Parses the counter's text with the file's duration validator. A unit is taken only when
        /// both its singular and plural names are set. Any exception leaves amount 0 with a unit
        /// whose names are empty.
        /// </summary>
        private void InitDurationUpAndDown(DurationUpAndDown durationUpAndDown)
        {
            ValdeTra.support.Validators.Duration validatedInputedDuration;
            durationUpAndDown.AllowText = true;
            try
            {
                validatedInputedDuration = new DurationValidator(mFile).GetValidatedUserInput(durationUpAndDown.Text);
                durationUpAndDown.Amount = validatedInputedDuration.Time;
                if (validatedInputedDuration.TimeUnit.SingularTimeUnit != null && validatedInputedDuration.TimeUnit.PluralTimeUnit != null)
                {
                    durationUpAndDown.CurrentDurationUnit = validatedInputedDuration.TimeUnit;
                }
            }
            catch (Exception)
            {
                var invalidDuration = new ValdeTra.support.Validators.Duration(0.0f, new DurationTimeUnits("", ""));
                durationUpAndDown.Amount = invalidDuration.Time;
                durationUpAndDown.CurrentDurationUnit = invalidDuration.TimeUnit;
            }
        }

        /// <summary>
        /// An empty validator result leaves the amount as it was. Any other result is parsed as a
        /// float.
        /// </summary>
        private void InitCompleteUpAndDown(CompleteUpAndDown completeUpAndDown)
        {
            string validatedInputedPercentComplete = new CompleteValidator(AppActivity.lang)
                .GetValidatedUserInput(completeUpAndDown.Text);
            if (!validatedInputedPercentComplete.Equals(""))
            {
                completeUpAndDown.Amount = float.Parse(validatedInputedPercentComplete);
            }
        }

        #endregion

        /// <summary>
        /// Tablets get a TouchEventDialog with no title and a transparent window background, so
        /// only the inflated layout is drawn. Phones use the base dialog with the theme from
        /// OnCreate.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                var dialog = new TouchEventDialog(parentActivity);
                dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                return dialog;
            }
            return base.OnCreateDialog(savedInstanceState);
        }

        /// <summary>
        /// Hides the soft keyboard when the EditText that raised the event loses focus.
        /// </summary>
        private void EditTextFocusChange(object sender, View.FocusChangeEventArgs args)
        {
            if (!args.HasFocus)
            {
                InputMethodManager inputManager = (InputMethodManager)parentActivity.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(((EditText)sender).WindowToken, HideSoftInputFlags.None);
            }
        }
        /// <summary>
        /// Looks up every control in rootView, so OnCreateView must have run. Tablet and phone use
        /// different OK and Cancel ids. The tab headers and the general, advanced and notes panes
        /// are looked up only on tablets, so on phones they stay null.
        /// </summary>
        private void InitializeComponent()
        {
            if (Application.IsTablet)
            {
                okButton = rootView.FindViewById<Button>(Resource.Id.button_ok);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.button_cancel);

                taskGeneralTab = rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_1);
                taskPredecessorsTab = rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_2);
                taskResourcesTab = rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_3);
                taskAdvancedTab = rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_4);
                taskNotesTab = rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_5);

                generalLayout = rootView.FindViewById<LinearLayout>(Resource.Id.paneDlgTaskDetails);
                advancedLayout = rootView.FindViewById<LinearLayout>(Resource.Id.paneDlgTaskAdvanced);
                notesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.paneDlgTaskDoc);
            }
            else
            {
                okButton = rootView.FindViewById<Button>(Resource.Id.task_info_mobile_button_ok);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.task_info_mobile_button_cancel);
            }
            predecessorsLayout = rootView.FindViewById<LinearLayout>(Resource.Id.paneDlgTaskPredecessors);
            resourcesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.paneDlgTaskResources);

            taskNameInput = rootView.FindViewById<EditText>(Resource.Id.task_info_general_name_input);
            taskPriorityInput = rootView.FindViewById<EditText>(Resource.Id.task_info_general_priority_input);
            taskDurationCounter = rootView.FindViewById<DurationUpAndDown>(Resource.Id.task_info_duration_counter);
            taskPercentComplete = rootView.FindViewById<CompleteUpAndDown>(Resource.Id.task_percent_complete_input);
            taskStartDatePicker = rootView.FindViewById<EditableDateTimePicker>(Resource.Id.task_info_start_date_picker);
            taskFinishDatePicker = rootView.FindViewById<EditableDateTimePicker>(Resource.Id.task_info_finish_date);
            hideTaskbar = rootView.FindViewById<Switch>(Resource.Id.task_info_hide_taskbar);
            rollUpGanttbar = rootView.FindViewById<Switch>(Resource.Id.task_info_rollup_ganttbar);
            scheduleMode = rootView.FindViewById<Spinner>(Resource.Id.task_info_general_schedule_mode);

            taskDeadline = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.task_info_advanced_deadline_date_picker);
            taskConstraintDate = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.task_info_advanced_constraint_date_picker);
            taskConstraintType = rootView.FindViewById<Spinner>(Resource.Id.task_info_advanced_constraint_type);
            taskType = rootView.FindViewById<Spinner>(Resource.Id.task_info_advanced_task_type);
            projectCalendar = rootView.FindViewById<Spinner>(Resource.Id.task_info_advanced_project_calendar);
            wbsCode = rootView.FindViewById<EditText>(Resource.Id.task_info_advanced_wbs_code);
            markMilestone = rootView.FindViewById<Switch>(Resource.Id.task_info_advanced_mark_milestone);
            notesInput = rootView.FindViewById<EditText>(Resource.Id.task_info_notes_notes_input);
        }
        /// <summary>
        /// Sets localized texts, trimming any trailing colon from most labels. The title comes from
        /// a different view per form factor, and the notes hint is blank when the dialog is
        /// read-only.
        /// </summary>
        private void SetLanguageForComponents()
        {

           
            char[] charsToTrim = new char[] { ':' };
            okButton.Text = AppActivity.Internationalize("kOK");
            cancelButton.Text = AppActivity.Internationalize("kCancel");
            TextView dialogTitle = null;
            if (Application.IsTablet)
            {
                dialogTitle = rootView.FindViewById<TextView>(Resource.Id.formTitle);
                rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_1).Text = AppActivity.Internationalize("kFRMTaskInfo_Gen");
                rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_2).Text = AppActivity.Internationalize("kFRMTaskInfo_Predecessors");
                rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_3).Text = AppActivity.Internationalize("kFRMTaskInfo_Resources");
                rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_4).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv");
                rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_tab_5).Text = AppActivity.Internationalize("kFRMTaskInfo_Notes");
            }
            else
            {
                dialogTitle = rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_general_label_task_info);
            }
            dialogTitle.Text = AppActivity.Internationalize(isNewTask == true ? "kIOSAddTask" : "kFRMTaskInfo");
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_name).Text = AppActivity.Internationalize("kFRMTaskInfo_Name").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_duration).Text = AppActivity.Internationalize("kFRMTaskInfo_Duration").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_percent_complete).Text = AppActivity.Internationalize("kFRMTaskInfo_Gen_PercCompl").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_priority).Text = AppActivity.Internationalize("kFRMTaskInfo_Gen_Priority").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_start_date).Text = AppActivity.Internationalize("kFRMProperties_Startdate").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_finish_date).Text = AppActivity.Internationalize("kFRMProperties_Finishdate").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_hide_taskbar).Text = AppActivity.Internationalize("kFRMTaskInfo_Gen_HideBar");
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_rollup_ganttbar).Text = AppActivity.Internationalize("kFRMTaskInfo_Gen_RollUp");
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_schedule_mode).Text = AppActivity.Internationalize("kFRMTaskInfo_Gen_Mode").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_predecessors).Text = AppActivity.Internationalize("kFRMTaskInfo_Predecessors");
            rootView.FindViewById<TextView>(Resource.Id.task_info_general_label_resources).Text = AppActivity.Internationalize("kFRMTaskInfo_Resources");
            if (Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.task_info_tablet_label_advanced).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_Constr");
            }
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_deadline).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_Deadline").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_constraint_date).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_ConstrDate").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_constraint_type).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_ConstrType").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_task_type).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_TaskType").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_calendar).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_Calendar").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_wbs).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_WBS").TrimEnd(charsToTrim);
            rootView.FindViewById<TextView>(Resource.Id.task_info_advanced_label_mark_milestone).Text = AppActivity.Internationalize("kFRMTaskInfo_Adv_Milestone");
            rootView.FindViewById<TextView>(Resource.Id.task_info_notes_label_notes).Text = AppActivity.Internationalize("kFRMTaskInfo_Notes");

            if (IsEditable())
            {
                ((TextView)rootView.FindViewById<EditText>(Resource.Id.task_info_notes_notes_input)).Hint = AppActivity.Internationalize("kTextFieldPlaceholder_TypeHere");
            }
            else
            {
                ((TextView)rootView.FindViewById<EditText>(Resource.Id.task_info_notes_notes_input)).Hint = "";
            }
        }



        /// <summary>
        /// The grids are null when OnViewCreated returned early, hence the null checks.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            predecessorsGrid?.Destroy();
            resourcesGrid?.Destroy();
        }

    }
}
