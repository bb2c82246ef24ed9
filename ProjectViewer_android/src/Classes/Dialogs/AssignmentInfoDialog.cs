/*
 * Shows one resource assignment from a project file in a dialog with General, Tracking and Notes
 * sections, all of them read-only. The constructors only store the item, the file, the host
 * activity and the tab to open first. OnCreate picks a window style on phones. OnCreateView then
 * inflates either the tablet or the phone layout, calls InitializeComponent to bind views and set
 * English captions, opens the chosen tab on tablets, fills the fields from the assignment, and
 * finally lets SetLanguage swap in localized captions. OnStart sizes the window on tablets.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.Core.Widget;

using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Dialog fragment that displays assignment fields. It never writes anything back to the
    /// assignment or to the file.
    /// </summary>
    internal class AssignmentInfoDialog : DialogFragment
    {
        /// <summary>
        /// May be null. In that case every date falls back to the current culture's short date
        /// pattern instead of the file's default view pattern.
        /// </summary>
        ValdeTra.Mpp.MPPFile mFile;
        Activity parentActivity;
        ResourceAssignment myAssign;
        decimal currentWork;
        View rootView;
        /// <summary>
        /// Any object can be passed in, but fields are filled only when it is a ResourceAssignment
        /// that has a Resource; otherwise only the captions appear.
        /// </summary>
        object mItem;
        /// <summary>
        /// Read only on tablets. Phones have no tab strip, so this value is ignored there.
        /// </summary>
        AssignmentInfoEnum mDefaultTabActive;

        Button btnClose;
        TextView title;

        TextView tabGeneral;
        TextView lblGeneralAssignmentOwner;
        TextView lblGeneralBookingType;
        TextView lblGeneralCost;
        TextView lblGeneralCostRateTable;
        TextView lblGeneralFinish;
        TextView lblGeneralResource;
        TextView lblGeneralStart;
        TextView lblGeneralTask;
        TextView lblGeneralUnits;
        TextView lblGeneralWork;
        TextView lblGeneralWorkContour;
        TextView txtGeneralAssignmentOwner;
        TextView txtGeneralBookingType;
        TextView txtGeneralCost;
        TextView txtGeneralCostRateTable;
        TextView txtGeneralFinish;
        TextView txtGeneralResource;
        TextView txtGeneralStart;
        TextView txtGeneralTask;
        TextView txtGeneralUnits;
        TextView txtGeneralWork;
        TextView txtGeneralWorkContour;

        TextView tabTracking;
        TextView lblTrackingActualCost;
        TextView lblTrackingActualFinish;
        TextView lblTrackingActualStart;
        TextView lblTrackingActualWork;
        TextView lblTrackingCostRateTable;
        TextView lblTrackingRemainingWork;
        TextView lblTrackingResource;
        TextView lblTrackingTask;
        TextView lblTrackingWork;
        TextView lblTrackingWorkComplete;
        TextView txtTrackingActualCost;
        TextView txtTrackingActualFinish;
        TextView txtTrackingActualStart;
        TextView txtTrackingActualWork;
        TextView txtTrackingCostRateTable;
        TextView txtTrackingRemainingWork;
        TextView txtTrackingResource;
        TextView txtTrackingTask;
        TextView txtTrackingWork;
        TextView txtTrackingWorkComplete;

        TextView tabNotes;
        TextView lblNotesTask;
        TextView lblNotesResource;
        TextView lblNotes;
        TextView txtNotesResource;
        TextView txtNotesTask;
        EditText txtNotes;


        /// <summary>
        /// Convenience overload that opens on the General tab.
        /// </summary>
        public AssignmentInfoDialog(object mItem, MPPFile file, Activity activity)        
            : this(mItem, AssignmentInfoEnum.General, file, activity) { }
        /// <summary>
        /// Only stores its arguments. No views exist until OnCreateView runs, so nothing else can
        /// be set up here.
        /// </summary>
        public AssignmentInfoDialog(object mItem,
            AssignmentInfoEnum mDefaultTabActive, MPPFile file, Activity activity)
        {
            mFile = file;
            this.parentActivity = activity;
            this.mItem = mItem;
            this.mDefaultTabActive = mDefaultTabActive;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Phones get a different dialog style, given as a numeric platform style id. SetStyle
            // has to run here in OnCreate, before the fragment builds its dialog, or it has no
            // effect.
            if (!Application.IsTablet)
                SetStyle(DialogFragmentStyle.Normal, 16973833);

        }

        #region (Methods) (2)

        public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container, Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                // The tablet layout carries the tab strip and its own header ids, which
                // InitializeComponent picks by the same IsTablet test.
                rootView = inflater.Inflate(Resource.Layout.assignmentInfoTab, container, false);

                // The title bar is removed while the content view is still being created, because
                // window features cannot be requested once content has been attached.
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable
                    (Android.Graphics.Color.Transparent));
            }
            else
            {
                rootView = inflater.Inflate(Resource.Layout.assignmentInfo, container, false);

                // Drawing the system bar background and clearing translucency are needed for the
                // status bar color below to take effect. SetStatusBarColor exists only from API
                // level 21, hence the version check.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.
                        GetColor(Activity, Resource.Color.ribbonBackground));
                }
            }

            // Must run after rootView is inflated and before anything touches the view fields. The
            // tab selection and every field assignment below depend on the references it stores.
            InitializeComponent();

            if (Application.IsTablet)
            {
                // Reuses the click handler, passing the tab view as sender, so the initial
                // selection looks exactly like a user tap. Any value other than General or
                // Tracking opens Notes.
                if (mDefaultTabActive == AssignmentInfoEnum.General)
                    TabSwitchClick(tabGeneral, EventArgs.Empty);
                else if (mDefaultTabActive == AssignmentInfoEnum.Tracking)
                    TabSwitchClick(tabTracking, EventArgs.Empty);
                else
                    TabSwitchClick(tabNotes, EventArgs.Empty);
            }

            // The as-cast yields null for any other type, and the whole fill block is then
            // skipped.
            ResourceAssignment asg = mItem as ResourceAssignment;
            myAssign = asg;
            if (asg != null && asg.Resource != null)
            {
                // The owner field is always shown empty.
                txtGeneralAssignmentOwner.Text = "";
                // Booking type is read from the assigned resource rather than from the assignment
                // itself.
                txtGeneralBookingType.Text = asg.Resource.BookingType == null ? "" :
                    asg.Resource.BookingType.ToString();
                if (asg.Cost != null)
                {
                    txtGeneralCost.Text = asg.Cost.ToString();
                }
                // The cost rate table is always shown as the fixed text "A". The tracking tab does
                // the same.
                txtGeneralCostRateTable.Text = ("A");
                txtGeneralResource.Text = asg.ResourceName;
                txtGeneralTask.Text = asg.TaskName;
                // Appends a percent sign to the percent value, for example 100 becomes "100%".
                txtGeneralUnits.Text = (asg.Units.Percent + "%");
                // The pattern is the entry of OptionsViewDate.Patterns indexed by
                // OptionsViewDate.Default. Finish, actual start and actual finish use the same
                // expression, so a change here should be repeated in all four places.
                txtGeneralStart.Text = (asg.Start.Date.ToString(mFile != null ?
                    mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default].ToString() :
                    System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));
                txtGeneralFinish.Text = (asg.Finish.Date.ToString(mFile != null ?
                    mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default].ToString() :
                    System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));



                // Maps the work duration type to a short suffix, and estimated types gain a "?",
                // for example HOURS_ESTIMATED gives "h?". When Work is null or the type is
                // unlisted, the suffix is "d?". The same suffix is also used for actual and
                // remaining work, so the type of ActualWork is never consulted.
                string unitsS = "";
                switch (asg.Work?.Type)
                {
                    case TimeUnitsEnum.DAYS:
                        unitsS = "d";
                        break;
                    case TimeUnitsEnum.DAYS_ESTIMATED:
                        unitsS = "d?";
                        break;
                    case TimeUnitsEnum.HOURS:
                        unitsS = "h";
                        break;
                    case TimeUnitsEnum.HOURS_ESTIMATED:
                        unitsS = "h?";
                        break;
                    case TimeUnitsEnum.MINUTES:
                        unitsS = "m";
                        break;
                    case TimeUnitsEnum.MINUTES_ESTIMATED:
                        unitsS = "m?";
                        break;
                    case TimeUnitsEnum.MONTHS:
                        unitsS = "mo";
                        break;
                    case TimeUnitsEnum.MONTHS_ESTIMATED:
                        unitsS = "mo?";
                        break;
                    case TimeUnitsEnum.WEEKS:
                        unitsS = "w";
                        break;
                    case TimeUnitsEnum.WEEKS_ESTIMATED:
                        unitsS = "w?";
                        break;
                    case TimeUnitsEnum.YEARS:
                        unitsS = "y";
                        break;
                    case TimeUnitsEnum.YEARS_ESTIMATED:
                        unitsS = "y?";
                        break;
                    default:
                        unitsS = "d?";
                        break;
                }

                // The switch above falls back to the default suffix when Work is missing, so only
                // this block needs the null check.
                if (asg.Work != null)
                {
                    currentWork = asg.Work.Work;
                    txtGeneralWork.Text = (asg.Work.Work + " " + unitsS);
                }

                if (asg.WorkContour != null)
                {
                    // Shows the contour value's ToString form, which is its enum name.
                    txtGeneralWorkContour.Text = (asg.WorkContour.WorkContour.ToString());
                }


                //Tracking fields
                if (asg.Work != null)
                {
                    // The tracking section repeats the planned work figure with the same suffix as
                    // the General tab.
                    txtTrackingWork.Text = (asg.Work.Work + " " + unitsS);
                }
                if (asg.ActualWork != null)
                {
                    txtTrackingActualWork.Text = (asg.ActualWork.Work + " " + unitsS);
                }
                // A missing actual date shows the localized "not available" text rather than an
                // empty field.
                if (asg.ActualStart == null)
                {
                    txtTrackingActualStart.Text = (AppActivity.Internationalize("kDate_NotAvailable"));
                }
                else
                {
                    txtTrackingActualStart.Text = (asg.ActualStart.Date.ToString(mFile != null ?
                        mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default].ToString() :
                        System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));
                }
                if (asg.ActualFinish == null)
                {
                    txtTrackingActualFinish.Text = (AppActivity.Internationalize("kDate_NotAvailable"));
                }
                else
                {
                    txtTrackingActualFinish.Text = (asg.ActualFinish.Date.ToString(mFile != null ?
                        mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default].ToString() :
                        System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));
                }
                if (asg.Work != null && asg.ActualWork != null)
                {
                    // Remaining work is Work minus ActualWork in the same unit, e.g. 40 h planned
                    // and 15 h actual gives "25 h". A negative result is shown as is.
                    txtTrackingRemainingWork.Text = ((asg.Work.Work - asg.ActualWork.Work)
                        + " " + unitsS);
                }
                // Percent complete comes from the owning task, not from the assignment, and is
                // shown as a bare number without a "%" sign.
                txtTrackingWorkComplete.Text = (asg.Task.PercentComplete.ToString());
                if (asg.ActualCost != null)
                {
                    txtTrackingActualCost.Text = (asg.ActualCost.ToString());
                }
                txtTrackingCostRateTable.Text = ("A");
                txtTrackingResource.Text = asg.ResourceName;
                txtTrackingTask.Text = asg.TaskName;


                //Notes
                txtNotes.Text = asg.Notes;
                txtNotesTask.Text = asg.TaskName;
                txtNotesResource.Text = asg.ResourceName;

            }

            // Runs after the English captions are set, so it only overrides them. Passing false
            // skips the work when the app language is "En".
            SetLanguage(false);

            return rootView;
        }

        /// <inheritdoc />
        public override void OnStart()
        {
            // Window sizing has to happen here rather than in OnCreateView, because the dialog's
            // window is only laid out once the fragment starts.
            base.OnStart();

            //safety check
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // Set the width of the dialog based on the width of the screen
                var width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels,
                    View.Resources.GetDimensionPixelSize(Resource.Dimension.assignmentInfo_dialog_width));

                Dialog.Window.SetLayout(width, -2);

            }
        }

        #endregion (Methods)

        /// <summary>
        /// Binds every view by id and sets fixed English captions. Only the close button and title
        /// ids differ between the two layouts; all other ids are shared. The close button dismisses
        /// the dialog. Tab click handlers are attached only on tablets, and on phones the tab
        /// button bar is hidden. Every value field, including the notes EditText, is disabled so
        /// the dialog stays read-only.
        /// </summary>
        void InitializeComponent()
        { //Header
            if (Application.IsTablet)
            {
                btnClose = rootView.FindViewById<Button>(Resource.Id.assignmentInfoTab_buttonClose);
                title = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_Title);
            }
            else
            {
                btnClose = rootView.FindViewById<Button>(Resource.Id.assignmentInfo_buttonClose);
                title = rootView.FindViewById<TextView>(Resource.Id.assignmentInfo_Title);
            }
            btnClose.Click += (sender, args) =>
            {
                Dismiss();
            };

            btnClose.Text = "Close";
            title.Text = "Assignment Information";

            //General
            tabGeneral = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_txtGeneral);
            tabGeneral.Text = ("General");
            if (Application.IsTablet)
            {
                tabGeneral.Click += TabSwitchClick;
            }

            txtGeneralTask = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralTask);
            lblGeneralTask = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralTask);
            lblGeneralTask.Text = ("Task");
            txtGeneralResource = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralResource);
            lblGeneralResource = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralResource);
            lblGeneralResource.Text = ("Resource");
            txtGeneralWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralWork);
            lblGeneralWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralWork);
            lblGeneralWork.Text = ("Work");
            txtGeneralUnits = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralUnits);
            lblGeneralUnits = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralUnits);
            lblGeneralUnits.Text = ("Units");
            txtGeneralWorkContour = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralWorkContour);
            lblGeneralWorkContour = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralWorkContour);
            lblGeneralWorkContour.Text = ("Work Contour");
            txtGeneralStart = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralStart);
            lblGeneralStart = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralStart);
            lblGeneralStart.Text = ("Start");
            txtGeneralBookingType = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralBookingType);
            lblGeneralBookingType = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralBookingType);
            lblGeneralBookingType.Text = ("Booking Type");
            txtGeneralFinish = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralFinish);
            lblGeneralFinish = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralFinish);
            lblGeneralFinish.Text = ("Finish");
            txtGeneralCost = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralCost);
            lblGeneralCost = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralCost);
            lblGeneralCost.Text = ("Cost");
            txtGeneralCostRateTable = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralCostRateTable);
            lblGeneralCostRateTable = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralCostRateTable);
            lblGeneralCostRateTable.Text = ("Cost Rate Table");
            txtGeneralAssignmentOwner = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_GeneralAssignmentOwner);
            lblGeneralAssignmentOwner = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblGeneralAssignmentOwner);
            lblGeneralAssignmentOwner.Text = ("Assignment Owner");

            txtGeneralTask.Enabled = (false);
            txtGeneralResource.Enabled = (false);
            txtGeneralWork.Enabled = (false);
            txtGeneralUnits.Enabled = (false);
            txtGeneralWorkContour.Enabled = (false);
            txtGeneralStart.Enabled = (false);
            txtGeneralBookingType.Enabled = (false);
            txtGeneralFinish.Enabled = (false);
            txtGeneralCost.Enabled = (false);
            txtGeneralCostRateTable.Enabled = (false);
            txtGeneralAssignmentOwner.Enabled = (false);

            //Tracking
            tabTracking = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_txtTracking);
            tabTracking.Text = ("Tracking");
            if (Application.IsTablet)
            {
                tabTracking.Click += TabSwitchClick;
            }

            txtTrackingTask = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingTask);
            lblTrackingTask = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingTask);
            lblTrackingTask.Text = ("Task");
            txtTrackingResource = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingResource);
            lblTrackingResource = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingResource);
            lblTrackingResource.Text = ("Resource");
            txtTrackingWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingWork);
            lblTrackingWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingWork);
            lblTrackingWork.Text = ("Work");
            txtTrackingWorkComplete = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingWorkComplete);
            lblTrackingWorkComplete = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingWorkComplete);
            lblTrackingWorkComplete.Text = ("Work Complete");
            txtTrackingActualWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingActualWork);
            lblTrackingActualWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingActualWork);
            lblTrackingActualWork.Text = ("Actual Work");
            txtTrackingRemainingWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingRemainingWork);
            lblTrackingRemainingWork = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingRemainingWork);
            lblTrackingRemainingWork.Text = ("Remaining Work");
            txtTrackingActualStart = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingActualStart);
            lblTrackingActualStart = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingActualStart);
            lblTrackingActualStart.Text = ("Actual Start");
            txtTrackingActualFinish = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingActualFinish);
            lblTrackingActualFinish = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingActualFinish);
            lblTrackingActualFinish.Text = ("Actual Finish");
            txtTrackingActualCost = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingActualCost);
            lblTrackingActualCost = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingActualCost);
            lblTrackingActualCost.Text = ("Actual Cost");
            txtTrackingCostRateTable = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_TrackingCostRateTable);
            lblTrackingCostRateTable = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblTrackingCostRateTable);
            lblTrackingCostRateTable.Text = ("Cost Rate Table");

            txtTrackingTask.Enabled = (false);
            txtTrackingResource.Enabled = (false);
            txtTrackingWork.Enabled = (false);
            txtTrackingWorkComplete.Enabled = (false);
            txtTrackingActualWork.Enabled = (false);
            txtTrackingRemainingWork.Enabled = (false);
            txtTrackingActualStart.Enabled = (false);
            txtTrackingActualFinish.Enabled = (false);
            txtTrackingActualCost.Enabled = (false);
            txtTrackingCostRateTable.Enabled = (false);

            //Notes
            tabNotes = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_txtNotes);
            tabNotes.Text = ("Notes");
            if (Application.IsTablet)
            {
                tabNotes.Click += TabSwitchClick;
            }

            txtNotesTask = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_NotesTask);
            lblNotesTask = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblNotesTask);
            lblNotesTask.Text = ("Task");
            txtNotesResource = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_NotesResource);
            lblNotesResource = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblNotesResource);
            lblNotesResource.Text = ("Resource");
            txtNotes = rootView.FindViewById<EditText>(Resource.Id.assignmentInfoTab_editNotes);
            lblNotes = rootView.FindViewById<TextView>(Resource.Id.assignmentInfoTab_lblNotes);
            lblNotes.Text = ("Notes:");

            txtNotesTask.Enabled = (false);
            txtNotesResource.Enabled = (false);
            txtNotes.Enabled = (false);

            if (!Application.IsTablet)
            {
                //hide tab related buttons
                (rootView.FindViewById<Button>(Resource.Id.assignmentInfo_tableButtons)).Visibility = ViewStates.Gone;
            }

        }


        /// <summary>
        /// Replaces the captions with localized strings looked up by key. It runs when ByPass is
        /// true or when the app language is not "En". The task and resource labels of all three
        /// sections share the same keys.
        /// </summary>
        public void SetLanguage(bool ByPass)
        {
            if (ByPass || !ByPass && AppActivity.Language != "En")
            {
                title.Text = (AppActivity.Internationalize("kFRMAssignmentInfo"));
                btnClose.Text = (AppActivity.Internationalize("kFile_Close"));
                lblGeneralAssignmentOwner.Text = (AppActivity.Internationalize("kTaskInfo_AssignmentOwner"));
                lblGeneralBookingType.Text = (AppActivity.Internationalize("TASK_BOOKING_TYPE"));
                lblGeneralCost.Text = (AppActivity.Internationalize("kTable_Cost"));
                lblGeneralCostRateTable.Text = (AppActivity.Internationalize("kResouceInfo_CostRate"));
                lblGeneralFinish.Text = (AppActivity.Internationalize("kTaskFieldColumn_Finish"));
                lblGeneralResource.Text = (AppActivity.Internationalize("kFRMTableMore_Resource"));
                lblGeneralStart.Text = (AppActivity.Internationalize("kTaskFieldColumn_Start"));
                lblGeneralTask.Text = (AppActivity.Internationalize("kFRMTableMore_Task"));
                lblGeneralUnits.Text = (AppActivity.Internationalize("kReports_Simple_Units"));
                lblGeneralWork.Text = (AppActivity.Internationalize("kReports_Simple_Work"));
                lblGeneralWorkContour.Text = (AppActivity.Internationalize("TASK_WORK_CONTOUR"));
                lblTrackingActualCost.Text = (AppActivity.Internationalize("TASK_ACTUAL_COST"));
                lblTrackingActualFinish.Text = (AppActivity.Internationalize("TASK_ACTUAL_FINISH"));
                lblTrackingActualStart.Text = (AppActivity.Internationalize("TASK_ACTUAL_START"));
                lblTrackingActualWork.Text = (AppActivity.Internationalize("TASK_ACTUAL_WORK"));
                lblTrackingCostRateTable.Text = (AppActivity.Internationalize("kResouceInfo_CostRate"));
                lblTrackingRemainingWork.Text = (AppActivity.Internationalize("TASK_REMAINING_WORK"));
                lblTrackingResource.Text = (AppActivity.Internationalize("kFRMTableMore_Resource"));
                lblTrackingTask.Text = (AppActivity.Internationalize("kFRMTableMore_Task"));
                lblTrackingWork.Text = (AppActivity.Internationalize("kTable_Work"));
                lblTrackingWorkComplete.Text = (AppActivity.Internationalize("kFRMFilter_Filters_WorkComplete"));

                lblNotesTask.Text = (AppActivity.Internationalize("kFRMTableMore_Task"));
                lblNotesResource.Text = (AppActivity.Internationalize("kFRMTableMore_Resource"));
                tabNotes.Text = (AppActivity.Internationalize("kFRMAssignmentInfo_Notes"));
                lblNotes.Text = (AppActivity.Internationalize("kFRMAssignmentInfo_Notes_Notes"));
            }
        }

        /// <summary>
        /// Shows the section of the tapped tab and restyles all three tabs, matching the sender by
        /// reference against the stored tab views. The three layouts are looked up again on every
        /// call.
        /// </summary>
        void TabSwitchClick(object sender, EventArgs e)
        {
            LinearLayout layoutGeneral = rootView.FindViewById<LinearLayout>(Resource.Id.assignmentInfoTab_layoutGeneral);
            LinearLayout layoutTracking = rootView.FindViewById<LinearLayout>(Resource.Id.assignmentInfoTab_layoutTracking);
            LinearLayout layoutNotes = rootView.FindViewById<LinearLayout>(Resource.Id.assignmentInfoTab_layoutNotes);

            // Hidden sections become Invisible rather than Gone, so they still take up layout
            // space and the dialog keeps its size when switching tabs.
            layoutGeneral.Visibility = sender == (object)tabGeneral ? ViewStates.Visible : ViewStates.Invisible;
            layoutTracking.Visibility = sender == (object)tabTracking ? ViewStates.Visible : ViewStates.Invisible;
            layoutNotes.Visibility = sender == (object)tabNotes ? ViewStates.Visible : ViewStates.Invisible;

            //General tab
            if (sender == (object)tabGeneral)
            {
                // The outer tabs use left and right selected drawables for the rounded ends. The
                // selected tab always gets white text.
                tabGeneral.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.tabLeftSelected);
                tabGeneral.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                // When General is not selected it loses its background completely, whereas the
                // other two tabs fall back to the tabUnselected drawable.
                tabGeneral.Background = null;
                tabGeneral.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.ribbonBackground));
            }

            //Tracking tab
            if (sender == (object)tabTracking)
            {
                // The middle tab has no shaped drawable when selected. It is filled with the
                // ribbon background color, converted through AppActivity.GetColorFromInteger.
                tabTracking.SetBackgroundColor(AppActivity.GetColorFromInteger(
                    ContextCompat.GetColor(parentActivity, Resource.Color.ribbonBackground)));
                tabTracking.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                tabTracking.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.tabUnselected);
                tabTracking.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.ribbonBackground));
            }

            //Notes tab
            if (sender == (object)tabNotes)
            {
                tabNotes.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.tabRightSelected);
                tabNotes.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                tabNotes.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.tabUnselected);
                tabNotes.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.ribbonBackground));
            }
        }

    }
}
