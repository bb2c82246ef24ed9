/*
 * Shows a project file's header in a dialog, and lets users with edit rights change its start date
 * and base calendar. On phones it is a full-screen dialog with a phone layout; tablets get a
 * separate layout sized in OnStart. OnCreateView inflates the layout, fills it through SetData,
 * replaces labels through SetLanguages and then wires the buttons. SetData stores the date picker
 * and calendar spinner in fields, which OkButtonClick later compares against the header to decide
 * what to write back into the file.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using ProjectViewer_android.Classes;
using System;
using System.Globalization;
using ProjectViewer_android.Classes.Pickers;
using AndroidHelper = ProjectViewer_android.Classes.AndroidHelper;

namespace ProjectViewer_android
{
    class ProjectInfoDialog : DialogFragment
	{
		/// <summary>
		/// Project file shown and edited; OkButtonClick writes changes straight into it.
		/// </summary>
		private MPPFile mFile;

		/// <summary>
		/// Supplies the FragmentManager for the statistics dialog and the context for the spinner
		/// adapter.
		/// </summary>
		private Activity parentActivity;

        /// <summary>
        /// Assigned in SetData and read in OkButtonClick, so it stays null until OnCreateView has
        /// run.
        /// </summary>
        private CustomDateTimePicker startDate;

        private Spinner projectCalendar;

		/// <summary>
		/// Root of the inflated layout; every FindViewById in SetData and SetLanguages goes through
		/// it, so both must run after inflation.
		/// </summary>
		private View rootView = null;

		public ProjectInfoDialog(MPPFile file, Activity activity) : base()
		{
			this.mFile = file;
			parentActivity = activity;
		}

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Only phones get the full-screen theme without a title bar; tablets keep the default
            // dialog style and are resized in OnStart.
            if (!AndroidHelper.Application.IsTablet)
            {
                this.SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
            }
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            if (AndroidHelper.Application.IsTablet)
            {
                // The tablet layout uses the ids btnOK and dialogTitle, while the phone layout
                // uses OK_btn, cancel_btn and title; each later branch on IsTablet must use the
                // ids of the layout chosen here.
                rootView = inflater.Inflate(Resource.Layout.dialogtpnDialog, container, false);

                Dialog.RequestWindowFeature(1);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
            }
            else
            {
                rootView = inflater.Inflate(Resource.Layout.dialogpnDialog, container, false);

                // Lets the window draw the system bar background and turns off the translucent
                // status bar, so the status bar colour set below takes effect.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                // SetStatusBarColor exists from API 21 onward; older versions skip the colouring.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(Activity, Resource.Color.DialogStatusBar));
                }

                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.White));
            }

            // SetData writes English header labels first, and SetLanguages runs after it so that
            // translated labels overwrite them.
            SetData();

            SetLanguages(false);

            if (AndroidHelper.Application.IsTablet)
            {
                Button okbutton = rootView.FindViewById<Button>(Resource.Id.btnOK);
                okbutton.Click += OkButtonClick;
            }
            else
            {
                // On phones this runs after SetLanguages, so the title always ends up showing the
                // project-information text rather than the properties title.
                rootView.FindViewById<TextView>(Resource.Id.title).Text = AppActivity.Internationalize("kProject_Information");

                Button cancelbutton = rootView.FindViewById<Button>(Resource.Id.cancel_btn);
                // Cancel closes the dialog without touching the file.
                cancelbutton.Click += (a, b) => Dismiss();

                Button okbutton = rootView.FindViewById<Button>(Resource.Id.OK_btn);
                okbutton.Click += OkButtonClick;
            }

            Button statistics = rootView.FindViewById<Button>(Resource.Id.btnStatistics);

            // Each click creates a new statistics dialog on the parent activity's FragmentManager.
            statistics.Click += (a, b) =>
            {
                StatisticsDialog statsDialog = new StatisticsDialog(mFile, parentActivity);

				statsDialog.Show(parentActivity.FragmentManager, "Statistics Dialog");
            };

            // On phones, OK is hidden when editing is not allowed, which leaves only Cancel.
            // Tablets keep OK visible because it is also their close button.
            if (!AndroidHelper.Application.IsTablet)
            {
                if (AppActivity.CanEdit)
                {
                    rootView.FindViewById<Button>(Resource.Id.OK_btn).Visibility = ViewStates.Visible;
                }
                else
                {
                    rootView.FindViewById<Button>(Resource.Id.OK_btn).Visibility = ViewStates.Gone;
                }
            }

            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Dialog is null when the fragment is not shown as a dialog, so there is no window to
            // size.
            if (Dialog == null)
                return;

            if (AndroidHelper.Application.IsTablet)
            {
                // Uses the smaller of the screen width and the dimension resource; for example, a
                // 1200px screen with an 800px dimension gives 800. The height wraps the content.
                var estimatedWidth = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.material_baseline_grid_4x));
                Dialog.Window.SetLayout(estimatedWidth, WindowManagerLayoutParams.WrapContent);
            }
        }

        private void OkButtonClick(object sender, EventArgs ev)
        {
            // Set when either field changes, so the screen is refreshed once and only when needed.
            bool isChanged = false;

            // Any exception while reading the picker or setting the date is swallowed; the start
            // date then stays as it was, and the calendar check still runs.
            try
            { 
                var date = startDate.DateTime;
                if (date != mFile.ProjectHeader.StartDate)
                {
                    mFile.SetStartDate(date);
                    isChanged = true;
                }
            }
            catch
            {
            }

            // String != compares by value; for example, a header calendar "Standard" with "Night"
            // selected triggers the update and a recalculation.
            if(((string)projectCalendar.SelectedItem) != mFile.ProjectHeader.Calendar ) 
            {
                mFile.ProjectHeader.Calendar = ((string)projectCalendar.SelectedItem);
                // Only a calendar change calls CalculateProject here; a start-date change relies
                // on SetStartDate alone.
                mFile.CalculateProject();
                isChanged = true;
            }

            if (isChanged)
            {
                AppActivity.RefreshCurrentScreen(true);
            }

            // Closes the dialog whether or not anything changed.
            Dismiss();
        }

        private void SetData()
        {
			CultureInfo ci = CultureInfo.CurrentCulture;

			// Finish, current and status dates are read-only text, formatted through the app's
			// date options.
			rootView.FindViewById<TextView>(Resource.Id.txtFinishDate).Text = AppActivity.OptionsViewDate.GetDefaultDate(mFile.ProjectHeader.FinishDate, mFile);
			rootView.FindViewById<TextView>(Resource.Id.txtCurrentDate).Text = AppActivity.OptionsViewDate.GetDefaultDate(mFile.ProjectHeader.CurrentDate, mFile);
			rootView.FindViewById<TextView>(Resource.Id.txtStatusDate).Text = AppActivity.OptionsViewDate.GetDefaultDate(mFile.ProjectHeader.DateStatus, mFile);
			rootView.FindViewById<TextView>(Resource.Id.txtPriority).Text = mFile.ProjectHeader.Priority.ToString();

            startDate = rootView.FindViewById<CustomDateTimePicker>(Resource.Id.txtStartDate);

            startDate.DateTime = mFile != null ? mFile.ProjectHeader.StartDate : DateTime.Today;

            // The picker format is the file's pattern at the index given by
            // OptionsViewDate.Default, converted to a string.
            startDate.Format = mFile != null ? ((DateFormat)mFile.OptionsViewDate.Patterns[mFile.OptionsViewDate.Default]).ToString() : ci.DateTimeFormat.ToString();

            startDate.Enabled = AppActivity.CanEdit;

            projectCalendar = rootView.FindViewById<Spinner>(Resource.Id.txtCalendar);

            // The array is sized to the calendar count and filled in ToArray order, so spinner
            // positions follow the order of BaseCalendars.
            string[] items = new string[mFile.BaseCalendars.Count];

            int i = 0;

            foreach(MPXCalendar baseCalendar in mFile.BaseCalendars.ToArray())
            {
                items[i++] = baseCalendar.Name;
            }

			if (mFile != null)
			{
				projectCalendar.Adapter = new CustomAdapter(parentActivity, Resource.Layout.spinner_adapter, items);
				// Preselects the spinner item whose name equals the header's calendar.
				projectCalendar.SetSelection(((CustomAdapter)projectCalendar.Adapter).GetPosition(mFile.ProjectHeader.Calendar));
			}
			// A read-only user can see the calendar but cannot change it, so OkButtonClick finds
			// no difference.
			projectCalendar.Enabled = AppActivity.CanEdit;

			// English defaults; SetLanguages replaces them when the language is not "En".
			if (mFile.ProjectHeader.StartSoon)
            {
                rootView.FindViewById<TextView>(Resource.Id.lblHeaderDate).Text = "Project Start Date";
                rootView.FindViewById<TextView>(Resource.Id.txtBasedOnMsg).Text = "All tasks begin as soon as posibble.";
            }
			else
            {
                rootView.FindViewById<TextView>(Resource.Id.lblHeaderDate).Text = "Project Finish Date";
                rootView.FindViewById<TextView>(Resource.Id.txtBasedOnMsg).Text = "All tasks begin as late as possible.";
            }
        }

		private void SetLanguages(bool ByPass)
		{
			// Reduces to ByPass || Language != "En"; with the false passed from OnCreateView,
			// English keeps the layout's labels and SetData's defaults.
			if (ByPass || (!ByPass && AppActivity.Language != "En"))
			{
                // Trailing colons are removed from the start and finish labels, so "Start date:"
                // becomes "Start date".
                char[] chrTrim = { ':', };

                if (AndroidHelper.Application.IsTablet)
                {
                    // Title is the translated prefix followed by the project tab in single quotes.
                    rootView.FindViewById<TextView>(Resource.Id.dialogTitle).Text = AppActivity.Internationalize("kFRMProperties_For") + " '" + mFile.ProjectHeader.ProjectTab + "'";
                }
                else
                {
                    rootView.FindViewById<TextView>(Resource.Id.title).Text = AppActivity.Internationalize("kFRMProperties_For") + " '" + mFile.ProjectHeader.ProjectTab + "'";
                }

				rootView.FindViewById<TextView>(Resource.Id.lblStartDate).Text = AppActivity.Internationalize("kFRMProperties_Startdate").TrimEnd(chrTrim);
				rootView.FindViewById<TextView>(Resource.Id.lblFinishDate).Text = AppActivity.Internationalize("kFRMProperties_Finishdate").TrimEnd(chrTrim);
				rootView.FindViewById<TextView>(Resource.Id.lblscheduledFrom).Text = AppActivity.Internationalize("kFRMProperties_Schedulefrom");
                if (mFile.ProjectHeader.StartSoon)
                {
                    rootView.FindViewById<TextView>(Resource.Id.lblHeaderDate).Text = AppActivity.Internationalize("kFRMProperties_Schedulefrom_start");
                    rootView.FindViewById<TextView>(Resource.Id.txtBasedOnMsg).Text = AppActivity.Internationalize("kFRMProperties_Schedulefrom_soon");
                }
                else
                {
                    rootView.FindViewById<TextView>(Resource.Id.lblHeaderDate).Text = AppActivity.Internationalize("kFRMProperties_Schedulefrom_finish");
                    rootView.FindViewById<TextView>(Resource.Id.txtBasedOnMsg).Text = AppActivity.Internationalize("kFRMProperties_Schedulefrom_late");
                }
                rootView.FindViewById<TextView>(Resource.Id.lblCurrentDate).Text = AppActivity.Internationalize("kFRMProperties_Currentdate");
				rootView.FindViewById<TextView>(Resource.Id.lblStatusDate).Text = AppActivity.Internationalize("kFRMProperties_Statusdate");
				rootView.FindViewById<TextView>(Resource.Id.lblCalendar).Text = AppActivity.Internationalize("kFRMProperties_Calendar");
				rootView.FindViewById<TextView>(Resource.Id.lblPriority).Text = AppActivity.Internationalize("kFRMProperties_Priority");
                if (AndroidHelper.Application.IsTablet)
                {
                    rootView.FindViewById<Button>(Resource.Id.btnOK).Text = AppActivity.Internationalize("kOK");

                }
                else
                {
                    rootView.FindViewById<Button>(Resource.Id.OK_btn).Text = AppActivity.Internationalize("kOK");
                }
                // An ellipsis is added to the statistics label because the button opens another
                // dialog.
                rootView.FindViewById<Button>(Resource.Id.btnStatistics).Text = AppActivity.Internationalize("kStatistics") + "...";
			}
		}
    }
}
