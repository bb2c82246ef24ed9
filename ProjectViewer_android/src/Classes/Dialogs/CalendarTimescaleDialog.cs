/*
 * A dialog that lets the user pick which calendar's working time the calendar view shows. The
 * constructor stores the project file, the calendar list, the project calendar id and the calendar
 * in use at open. OnCreateView inflates the layout, wires the buttons, applies translations, then
 * fills the spinner with named calendars and preselects the current one. The OK handler maps the
 * spinner position back to a calendar and writes its UniqueID into the static
 * CalendarView.SelectedCalendar. It requests a refresh only when that id differs from the calendar
 * in use at open.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using ValdeTra.Mpp;

using ValdeTra.Support.Collections;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.Dialogs;

namespace ProjectViewer_android.Classes.Dialogs
{
    class CalendarTimescaleDialog : DialogFragment
    {
        private MPPFile mFile;
        private Activity context;

        private View rootView;
        private ArrayList calendars;
        private int projectCalendar;
        private int currentCalendar;
        private MPXCalendar mpxCalendar;

        private Spinner workingTimeSpinner;

        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Display names default to English and are replaced in SetLanguage; OnCreateView reads
        /// them while building spinner labels, so SetLanguage must run before the list is filled.
        /// </summary>
        string m_Cal_None = "None";
        string m_Cal_Standard = "Standard";
        string m_Cal_NightShift = "Night Shift";
        string m_Cal_24Hours = "24 Hours";
        string m_ProjCal = "Project Calendar";

        /// <summary>
        /// currentCalendar is read from MpxCalendar.UniqueID, so a null MpxCalendar throws here.
        /// </summary>
        public CalendarTimescaleDialog(MPPFile file, Activity context, ArrayList Calendars, int ProjectCalendar, MPXCalendar MpxCalendar)
        {
            mFile = file;
            this.context = context;
            calendars = Calendars;
            projectCalendar = ProjectCalendar;
            mpxCalendar = MpxCalendar;
            currentCalendar = MpxCalendar.UniqueID;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.Dialog_Calendar_Timescale, container, false);

            // The title bar is removed and the window background made transparent, so only the
            // inflated layout is drawn.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            // InitializeComponent must come first, because SetLanguage writes to okButton and
            // cancelButton, which are only assigned there.
            InitializeComponent();
            SetLanguage(false);

            string cal;
            int selCal = 0;
            int k = 0;
            // Rows with a null Name are skipped, so i and k count only named rows and selCal
            // becomes the spinner index of the current calendar among them.
            string[] calArray = new string[calendars.Count];
            int i = 0;

            foreach (MPXCalendar row in calendars)
            {
                if (row.Name != null)
                {
                    // Names are trimmed and the four built-in names are swapped for their
                    // translated labels; any other name is shown as it is.
                    cal = row.Name.Trim();
                    if (cal == "None")
                    {
                        cal = m_Cal_None;
                    }
                    else
                    if (cal == "Standard")
                    {
                        cal = m_Cal_Standard;
                    }
                    else
                    if (cal == "Night Shift")
                    {
                        cal = m_Cal_NightShift;
                    }
                    else
                    if (cal == "24 Hours")
                    {
                        cal = m_Cal_24Hours;
                    }
                    // Example: a row named "Standard" whose UniqueID equals projectCalendar is
                    // listed, in English, as "Standard (Project Calendar)".
                    calArray[i++] = cal + (row.UniqueID == projectCalendar ? " (" + m_ProjCal + ")" : "");
                    // If no named row matches currentCalendar, selCal stays 0 and the first entry
                    // is preselected.
                    if (row.UniqueID == currentCalendar)
                        selCal = k;
                    k++;
                }
            }
            workingTimeSpinner.Adapter = new CustomAdapter(context, Resource.Layout.support_simple_spinner_dropdown_item, calArray);
            workingTimeSpinner.SetSelection(selCal);
            ((CustomAdapter)workingTimeSpinner.Adapter).MINWidth = 200;

            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();

            if (Dialog == null)
                return;

            // On tablets the width is the smaller of the screen width and the dialog_width
            // dimension, e.g. 1200 px and 900 px give 900. Height wraps the content; phones keep
            // the default window size.
            if (AndroidHelper.Application.IsTablet)
            {
                var dm = AppActivity.GetActivity().Resources.DisplayMetrics;
                var width = Math.Min(dm.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            } 
        }

        /// <summary>
        /// The English texts set here remain only when SetLanguage skips translation.
        /// </summary>
        private void InitializeComponent()
        {
            var title = rootView.FindViewById<TextView>(Resource.Id.tvCalendarTitle);
            title.Text = "Timescale";

            var workingTimeText = rootView.FindViewById<TextView>(Resource.Id.tvWorkingTime);
            workingTimeText.Text = "Show working time for";

            workingTimeSpinner = rootView.FindViewById<Spinner>(Resource.Id.workingTimeSpinner);

            okButton = rootView.FindViewById<Button>(Resource.Id.btnOk);
            okButton.Text = "Ok";
            okButton.Click += OkButtonClick;

            cancelButton = rootView.FindViewById<Button>(Resource.Id.btnCancel);
            cancelButton.Text = "Cancel";
            cancelButton.Click += CancelButtonClick;
        }

        private void OkButtonClick(object sender, EventArgs args)
        {
            // SelectedItemPosition counts only named rows, so it is mapped back to the matching
            // entry in calendars.
            int pos = workingTimeSpinner.SelectedItemPosition;
            // n counts down over named rows only, matching how the spinner was filled. For
            // example, pos 2 with rows [A, unnamed, B, C] skips the unnamed row and picks C.
            int n = pos;
            MPXCalendar chosen = null;
            foreach (MPXCalendar row in calendars)
            {
                if (row.Name != null && n-- == 0)
                {
                    chosen = row;
                    break;
                }
            }
            // If no named row is found at that position, calendars is indexed directly by pos.
            if (chosen == null)
                chosen = (MPXCalendar)calendars[pos];
            Views.CalendarView.CalendarView.SelectedCalendar = chosen.UniqueID;
            // Choosing the calendar that was already in use just closes the dialog; only a change
            // sets RefreshCalendar and reloads the calendar.
            if (Views.CalendarView.CalendarView.SelectedCalendar != currentCalendar)
            {
                Views.CalendarView.CalendarView.RefreshCalendar = true;
                // mpxCalendar is reloaded from the file by the newly selected UniqueID.
                mpxCalendar = mFile.getCalendarByUniqueID(Views.CalendarView.CalendarView.SelectedCalendar);

                // The redraw is requested only when a tablet activity exists.
                if(AppActivity.TabletActivity != null)
                    AppActivity.TabletActivity.RefreshScreen(false, false);

            }
            Dismiss();
        }

        private void CancelButtonClick(object sender, EventArgs args)
        {
            Dismiss();
        }

        /// <summary>
        /// Translation runs when ByPass is true or the app language is not "En"; otherwise the
        /// English defaults stay in place.
        /// </summary>
        public void SetLanguage(bool ByPass)
        {
            if (ByPass || (!ByPass && AppActivity.Language != "En"))
            {
                var title = rootView.FindViewById<TextView>(Resource.Id.tvCalendarTitle);
                title.Text = AppActivity.Internationalize("kFRMTimescale");

                var workingTimeText = rootView.FindViewById<TextView>(Resource.Id.tvWorkingTime);
                workingTimeText.Text = AppActivity.Internationalize("kFRMTimescale_Calendar_Msg1");

                m_Cal_None = AppActivity.Internationalize("kcalendar_none");
                m_Cal_Standard = AppActivity.Internationalize("kcalendar_standard");
                m_Cal_NightShift = AppActivity.Internationalize("kcalendar_nightsft");
                m_Cal_24Hours = AppActivity.Internationalize("kcalendar_24hrs");
                m_ProjCal = AppActivity.Internationalize("kFRMCal_ProjCal");

                okButton.Text = AppActivity.Internationalize("kOK");
                cancelButton.Text = AppActivity.Internationalize("kCancel");
            }
        }
    }
}
