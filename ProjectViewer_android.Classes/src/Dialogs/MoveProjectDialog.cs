/*
 * Lets the user move the open project's start date and, optionally, shift every task deadline by
 * the same number of days. OnCreateView inflates the layout, binds the views, wires the buttons,
 * loads the current start date into the label and picker, and then localizes the text. OK compares
 * the picked date with the header start date of AppActivity.MPPFile. It writes the change to that
 * file, shifts deadlines when the switch is on, and refreshes the current screen.
 */
using System;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ValdeTra.Support.Extensions;
using ProjectViewer_android.Classes.Pickers;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Moves the project start date and can shift every task deadline by the same number of whole
    /// days.
    /// </summary>
    internal class MoveProjectDialog : DialogFragment
    {
        private MPPFile mFile;
        Activity parentActivity;
        View rootView;
        TextView originalStartDate;
        CustomDateTimePicker newStartDate;
        Switch moveDeadlines;
        Button okButton;
        Button cancelButton;

        public MoveProjectDialog(MPPFile file, Activity activity)
        {
            mFile = file;
            parentActivity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.MoveProjectDialog, container, false);

            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            // Must run first, because it binds the buttons, switch and picker used by the next
            // lines. It also sets English text that SetLanguage later replaces.
            InitializeComponent();
            okButton.Click += OkButtonClick;
            cancelButton.Click += CancelButtonClick;
            // Deadlines move with the project by default.
            moveDeadlines.Checked = true;

            InitializeDatePickerAndLabel();
            // Runs last and always, so every English literal set by InitializeComponent is
            // replaced with the translated string.
            SetLanguage();

            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();
            // safety check
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // For example, a 1200 px screen with an 800 px dialog_max_width gives 800, and a
                // 600 px screen gives 600. Phones keep the layout's own size.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_max_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        private void OkButtonClick(object sender, EventArgs args)
        {
            bool somethingChanged = false;

            // An unchanged date leaves the file alone and skips the screen refresh.
            if (newStartDate.DateTime != AppActivity.MPPFile.ProjectHeader.StartDate)
            {
                // The offset is taken before SetStartDate, because after the call the header
                // already holds the new date.
                int daysDifference = (newStartDate.DateTime - AppActivity.MPPFile.ProjectHeader.StartDate).Days;
                AppActivity.MPPFile.SetStartDate(newStartDate.DateTime);

                // TimeSpan.Days counts whole days and drops the rest. A new start at 06:00 two
                // days after an 08:00 start is 1 day 22 hours, so deadlines move by 1 day. A move
                // of under 24 hours moves them by none.
                if (moveDeadlines.Checked)
                    SetNewDeadlines(daysDifference);

                somethingChanged = true;
            }

            // The refresh runs only when the start date changed, so an unchanged OK redraws
            // nothing.
            if (somethingChanged)
                AppActivity.RefreshCurrentScreen(true);

            // Reached on both paths, so OK closes the dialog even when nothing changed.
            Dismiss();
        }

        /// <summary>
        /// Adds the same whole-day offset to every deadline; a negative offset moves deadlines
        /// earlier.
        /// </summary>
        private void SetNewDeadlines(int daysDifference)
        {
            // Every task is visited, and those with no deadline are filtered inside the loop.
            foreach (Task task in AppActivity.MPPFile.AllTasks)
            {
                // DateTime.MinValue marks a task with no deadline, which is left unset.
                if (task.Deadline.Date != DateTime.MinValue)
                {
                    // AddDays keeps the time of day and adds a negative offset as a move to
                    // earlier days.
                    DateTime deadline = task.Deadline.Date.AddDays(daysDifference);
                    // The deadline is passed as text built from the current culture's long date
                    // and long time formats.
                    task.SetField(FieldTypes.Deadline, deadline.ToLongDateString() + " " + deadline.ToLongTimeString(), true, false);
                }
            }
        }

        private void CancelButtonClick(object sender, EventArgs args)
        {
            Dismiss();
        }

        private void SetLanguage()
        {
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectOriginalStartDate).Text = AppActivity.Internationalize("kProject_MoveProjectOrignalStartDate");
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectNewStartDate).Text = AppActivity.Internationalize("kProject_MoveProjectNewStartDate");
            cancelButton.Text = AppActivity.Internationalize("kCancel");
            okButton.Text = AppActivity.Internationalize("kOK");
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectTitle).Text = AppActivity.Internationalize("kProject_MoveProject");
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectMoveDeadlines).Text = AppActivity.Internationalize("kProject_MoveDeadlines");
        }

        private void InitializeDatePickerAndLabel()
        {
            // The file's default date pattern is used so the original date label and the picker
            // show dates the same way.
            string pattern = AppActivity.MPPFile.OptionsViewDate.Patterns[AppActivity.MPPFile.OptionsViewDate.Default].ToString();
            DateTime startDate = AppActivity.MPPFile.ProjectHeader.StartDate;

            // The picker starts on the current start date, so pressing OK without touching it
            // takes the unchanged-date branch.
            newStartDate.DateTime = startDate;
            newStartDate.Format = pattern;
            originalStartDate.Text = startDate.ToString(pattern);
        }

        /// <summary>
        /// Binds the views and sets English fallback text. It has to run before
        /// InitializeDatePickerAndLabel and SetLanguage, which use the fields it assigns.
        /// </summary>
        private void InitializeComponent()
        {
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectTitle).Text = "Move Project";
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectOriginalStartDate).Text = "Original project start date";
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectNewStartDate).Text = "New project start date";
            rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_MoveProjectMoveDeadlines).Text = "Move deadlines";

            okButton = rootView.FindViewById<Button>(Resource.Id.MoveProjectDialog_OkButton);
            okButton.Text = "Ok";
            cancelButton = rootView.FindViewById<Button>(Resource.Id.MoveProjectDialog_CancelButton);
            cancelButton.Text = "Cancel";

            originalStartDate = rootView.FindViewById<TextView>(Resource.Id.MoveProjectDialog_OriginalStartDate);

            newStartDate = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.MoveProjectDialog_NewStartDate);
            moveDeadlines = rootView.FindViewById<Switch>(Resource.Id.MoveProjectDialog_MoveDeadlines);
        }
    }
}
