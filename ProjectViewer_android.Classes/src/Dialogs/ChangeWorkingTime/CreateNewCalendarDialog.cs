/*
 * Builds and runs a dialog that adds a base calendar to the open project file, either as a fresh
 * calendar or as a copy of an existing one. OnCreateView builds the whole view tree in code: a
 * name field, two switches that act as a mutually exclusive pair, a spinner of the file's base
 * calendars, and OK and Cancel buttons. Switch and spinner events all lead to UpdateName, which
 * proposes a name for the current choice. On OK the dialog asks AppActivity.MPPFile to create the
 * calendar, hands the result to the callback from SetOnOk and dismisses itself.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Graphics;
using ValdeTra.Mpp;
using Java.Util;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Layouts;
using System.Linq;
using static Android.Views.ViewGroup;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs.ChangeWorkingTime
{
    public class CreateNewCalendarDialog : DialogFragment
    {
        /// <summary>
        /// Callback set by SetOnOk that receives the calendar created on OK; if it is left null, OK
        /// still adds the calendar to the file but notifies no one.
        /// </summary>
        private Action<MPXCalendar> _onOk;
        private LinearLayout createNewLayout;

        private EditText _nameEdit;
        private Switch _createNewSwitch, _makeCopyOfSwitch;
        private Spinner _calendarsSpinner;

        //dialog parameters
        private string _baseCalendar;

        /// <summary>
        /// Parameterless constructor the framework uses when it recreates the fragment; the
        /// calendar to preselect then comes back from Arguments in OnCreateView.
        /// </summary>
        public CreateNewCalendarDialog()
        {
        }

        /// <summary>
        /// Stores the calendar to preselect both in the field and in the Arguments bundle, so the
        /// value survives the fragment being recreated.
        /// </summary>
        public CreateNewCalendarDialog(string currentCalendar)
        {
            this._baseCalendar = currentCalendar;
            Bundle args = new Bundle();
            args.PutString("currentCalendar", currentCalendar);
            Arguments = args;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The field is still null only after recreation through the parameterless constructor,
            // and then the name is read back from the bundle.
            if (_baseCalendar == null && Arguments != null)
                _baseCalendar = Arguments.GetString("currentCalendar");
            // Window features must be requested before the dialog's content is set, which is why
            // the window is configured here at the start of OnCreateView.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialog);
            Dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            VelvarioDialogLayout inflView = new VelvarioDialogLayout(Activity)
            {
                Title = AppActivity.Internationalize("kCreateNewBaseCalendar")
            };

            inflView.SetBackgroundResource(Resource.Drawable.dialog);

            LinearLayout layout = new LinearLayout(Activity);
            layout.Orientation = Orientation.Vertical;
            inflView.AddView(layout);
            // Layout parameters exist only after AddView, which supplies the parent's default
            // kind; that is why every child below is added first and only then has its parameters
            // cast and adjusted.
            var inflVIew_param = (RelativeLayout.LayoutParams)layout.LayoutParameters;
            inflVIew_param.Width = LayoutParams.MatchParent;
            inflVIew_param.Height = LayoutParams.WrapContent;

            RelativeLayout nameLayout = new RelativeLayout(Activity);
            nameLayout.SetBackgroundResource(Resource.Drawable.col_header_border);
            nameLayout.SetPadding(Convertor.DpToPx(5), Convertor.DpToPx(3), Convertor.DpToPx(5), Convertor.DpToPx(3));

            TextView tvName = new TextView(Activity);
            // A generated id lets the name field be positioned RightOf this label.
            tvName.Id = AppActivity.GenerateViewId();
            tvName.Text = AppActivity.Internationalize("kFRMTaskInfo_Name");
            tvName.SetTextColor(Color.Black);

            nameLayout.AddView(tvName);
            var tvName_params = (RelativeLayout.LayoutParams)tvName.LayoutParameters;
            tvName_params.AddRule(LayoutRules.AlignParentLeft);
            tvName_params.AddRule(LayoutRules.CenterVertical);

            _nameEdit = new EditText(Activity);
            _nameEdit.SetTextColor(Color.Black);
            _nameEdit.SetTextSize(ComplexUnitType.Sp, 15);
            _nameEdit.Gravity = GravityFlags.Right;
            _nameEdit.Background = null;
            _nameEdit.SetSingleLine();

            nameLayout.AddView(_nameEdit);
            var nameEdit_params = (RelativeLayout.LayoutParams)_nameEdit.LayoutParameters;
            // With anchors on both sides, the field spans from the label to the parent's right
            // edge, and its right gravity keeps the text at the far end.
            nameEdit_params.AddRule(LayoutRules.RightOf, tvName.Id);
            nameEdit_params.AddRule(LayoutRules.AlignParentRight);
            layout.AddView(nameLayout);

            LinearLayout.LayoutParams nameLayout_params = (LinearLayout.LayoutParams)nameLayout.LayoutParameters;
            nameLayout_params.Width = LayoutParams.MatchParent;
            nameLayout_params.Height = LayoutParams.WrapContent;
            nameLayout_params.SetMargins(0, 0, 0, Convertor.DpToPx(10));

            LinearLayout radioBtnLayout = new LinearLayout(Activity);
            radioBtnLayout.Orientation = Orientation.Vertical;
            radioBtnLayout.SetBackgroundResource(Resource.Drawable.col_header_border);
            radioBtnLayout.SetPadding(Convertor.DpToPx(5), Convertor.DpToPx(3), Convertor.DpToPx(5), Convertor.DpToPx(3));
            layout.AddView(radioBtnLayout);
            LinearLayout.LayoutParams radioBtnLayout_params = (LinearLayout.LayoutParams)radioBtnLayout.LayoutParameters;
            radioBtnLayout_params.Width = LayoutParams.MatchParent;
            radioBtnLayout_params.Height = LayoutParams.WrapContent;
            radioBtnLayout_params.SetMargins(0, 0, 0, Convertor.DpToPx(10));

            createNewLayout = new LinearLayout(Activity);
            createNewLayout.Orientation = Orientation.Horizontal;
            createNewLayout.SetGravity(GravityFlags.CenterVertical);
            radioBtnLayout.AddView(createNewLayout);
            LinearLayout.LayoutParams createNewLayout_params = (LinearLayout.LayoutParams)createNewLayout.LayoutParameters;
            createNewLayout_params.Height = Convertor.DpToPx(40);

            _createNewSwitch = new Switch(Activity);
            _createNewSwitch.ShowText = false;
            _createNewSwitch.SetThumbResource(Resource.Drawable.switch_checks);
            _createNewSwitch.SetTrackResource(Resource.Drawable.switch_tracks);
            _createNewSwitch.SwitchMinWidth = (int)Convertor.SpToPx(5);
            // Removing the handler before adding it keeps it subscribed at most once; every event
            // in this method follows the same pattern.
            _createNewSwitch.CheckedChange -= this.CreateNewSwitch_CheckedChange;
            _createNewSwitch.CheckedChange += this.CreateNewSwitch_CheckedChange;
            createNewLayout.AddView(_createNewSwitch);

            TextView tvCreateNew = new TextView(Activity);
            tvCreateNew.Text = AppActivity.Internationalize("kCreateNewBaseCalendar");
            tvCreateNew.SetTextColor(Color.Black);
            tvCreateNew.SetTextSize(ComplexUnitType.Sp, 15);
            createNewLayout.AddView(tvCreateNew);
            LinearLayout.LayoutParams tvCreateNew_params = (LinearLayout.LayoutParams)tvCreateNew.LayoutParameters;
            tvCreateNew_params.SetMargins(Convertor.DpToPx(3), 0, 0, 0);
            tvCreateNew_params.Gravity = GravityFlags.CenterVertical;

            LinearLayout makeCopyOfLayout = new LinearLayout(Activity);
            makeCopyOfLayout.Orientation = Orientation.Horizontal;
            makeCopyOfLayout.SetGravity(GravityFlags.CenterVertical);
            radioBtnLayout.AddView(makeCopyOfLayout);
            LinearLayout.LayoutParams makeCopyOfLayout_params = (LinearLayout.LayoutParams)makeCopyOfLayout.LayoutParameters;
            makeCopyOfLayout_params.Height = Convertor.DpToPx(40);

            _makeCopyOfSwitch = new Switch(Activity);
            _makeCopyOfSwitch.ShowText = false;            
            _makeCopyOfSwitch.SetThumbResource(Resource.Drawable.switch_checks);
            _makeCopyOfSwitch.SetTrackResource(Resource.Drawable.switch_tracks);
            _makeCopyOfSwitch.SwitchMinWidth = (int)Convertor.SpToPx(5);
            _makeCopyOfSwitch.CheckedChange -= this.MakeCopyOfSwitch_CheckedChange;
            _makeCopyOfSwitch.CheckedChange += this.MakeCopyOfSwitch_CheckedChange;
            makeCopyOfLayout.AddView(_makeCopyOfSwitch);

            TextView tvMakeCopy = new TextView(Activity);
            tvMakeCopy.Text = AppActivity.Internationalize("kMakeACopyOfCalendar");
            tvMakeCopy.SetTextColor(Color.Black);
            tvMakeCopy.SetTextSize(ComplexUnitType.Sp, 15);
            makeCopyOfLayout.AddView(tvMakeCopy);
            LinearLayout.LayoutParams tvMakeCopy_params = (LinearLayout.LayoutParams)tvMakeCopy.LayoutParameters;
            tvMakeCopy_params.SetMargins(Convertor.DpToPx(3), 0, 0, 0);
            tvMakeCopy_params.Gravity = GravityFlags.CenterVertical;

            _calendarsSpinner = new Spinner(Activity);
            _calendarsSpinner.SetPadding(0, 0, 0, 0);
            _calendarsSpinner.SetBackgroundColor(Color.Transparent);
            _calendarsSpinner.SetPopupBackgroundResource(17301683);
            // Spinner entries are the ToString text of each base calendar; OK and the copy name
            // later map the selection back to a calendar through that same text.
            var baseCalendarsList = ((List<Object>)AppActivity.MPPFile.BaseCalendars).ToArray().Select(o=>o.ToString()).ToList();
            _calendarsSpinner.Adapter = new CustomAdapter(Activity, Resource.Layout.spinner_with_number_selected_item_layout, baseCalendarsList.ToArray());
            _calendarsSpinner.SetGravity(GravityFlags.Center);
            _calendarsSpinner.ItemSelected -= this._calendarsSpinner_ItemSelected;
            _calendarsSpinner.ItemSelected += this._calendarsSpinner_ItemSelected;
            // IndexOf returns -1 when _baseCalendar is not in the list. The handler is attached
            // before this call, so any ItemSelected the spinner raises for the preselection turns
            // on the copy switch and fills in a copy name.
            _calendarsSpinner.SetSelection(baseCalendarsList.IndexOf(_baseCalendar));
            makeCopyOfLayout.AddView(_calendarsSpinner);
            
            TextView _calendarTv = new TextView(Activity);
            _calendarTv.Text = AppActivity.Internationalize("kTools_Options_Calendar").ToLower();
            _calendarTv.SetTextColor(Color.Black);
            _calendarTv.SetTextSize(ComplexUnitType.Sp, 15);
            makeCopyOfLayout.AddView(_calendarTv);

            LinearLayout buttonLayout = new LinearLayout(Activity);
            buttonLayout.Orientation = Orientation.Horizontal;
            layout.AddView(buttonLayout);
            LinearLayout.LayoutParams buttonLayout_params = (LinearLayout.LayoutParams)buttonLayout.LayoutParameters;
            buttonLayout_params.Width = LayoutParams.WrapContent;
            buttonLayout_params.Gravity = GravityFlags.Right;

            VelvarioButton okBtn = new VelvarioButton(Activity);
            okBtn.Text = AppActivity.Internationalize("kOK");
            okBtn.Click -= OkBtn_Click;
            okBtn.Click += OkBtn_Click;
            buttonLayout.AddView(okBtn);
            LinearLayout.LayoutParams okBtn_params = (LinearLayout.LayoutParams)okBtn.LayoutParameters;
            okBtn_params.Width = Convertor.DpToPx(110);
            okBtn_params.SetMargins(0, 0, Convertor.DpToPx(15), 0);

            VelvarioButton cancelBtn = new VelvarioButton(Activity);
            cancelBtn.Text = AppActivity.Internationalize("kCancel");
            cancelBtn.Click -= CancelBtn_Click;
            cancelBtn.Click += CancelBtn_Click;
            buttonLayout.AddView(cancelBtn);
            LinearLayout.LayoutParams cancelBtn_params = (LinearLayout.LayoutParams)cancelBtn.LayoutParameters;
            cancelBtn_params.Width = Convertor.DpToPx(110);

            return inflView;
        }

        /// <summary>
        /// Dialog is null when the fragment is shown as an ordinary embedded view, and then there
        /// is no window to size.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // On tablets the width is the smaller of the screen width and the dialog_width
                // dimension; for example, a 1200 px screen with a 900 px dimension gives 900, and
                // a 600 px screen gives 600. Phones keep the window's default size.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, this.View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            MPXCalendar newCalendar = null;
            // Create-new mode adds an empty calendar under the typed name; every other state,
            // including both switches off, goes down the copy branch.
            if (_createNewSwitch.Checked)
            {
                newCalendar = AppActivity.MPPFile.AddBaseCalendar(_nameEdit.Text);
            }
            else
            {
                // The source calendar is the one whose ToString text equals the spinner's
                // selection; the first match wins when texts repeat, and First throws if nothing
                // matches.
                MPXCalendar copyOfCalendar = (MPXCalendar)((List<Object>)AppActivity.MPPFile.BaseCalendars).ToArray().Where(c => c.ToString().Equals(_calendarsSpinner.SelectedItem.ToString())).First();
                newCalendar = AppActivity.MPPFile.AddCopyOfBaseCalendar(copyOfCalendar, _nameEdit.Text);
            }
            // The null-conditional call skips notification when no callback was set, but the
            // calendar has already been added to the file either way.
            _onOk?.Invoke(newCalendar);
            Dismiss();
        }

        /// <summary>
        /// Closes without touching the file and without calling the callback.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        /// <summary>
        /// Choosing a calendar implies copy mode. Checking the copy switch raises its own handler,
        /// which clears the create-new switch and updates the name, so in that case the name is set
        /// twice; when the switch is already on, only the call below runs.
        /// </summary>
        private void _calendarsSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (!_makeCopyOfSwitch.Checked)
                _makeCopyOfSwitch.Checked = true;

            UpdateName();
        }

        private void CreateNewSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The two switches act as radio buttons, so the other one is set to the opposite
            // state. Its handler is detached around the change so that setting it does not fire
            // back into this method and bounce between the two handlers.
            _makeCopyOfSwitch.CheckedChange -= this.MakeCopyOfSwitch_CheckedChange;
            _makeCopyOfSwitch.Checked = !e.IsChecked;
            _makeCopyOfSwitch.CheckedChange += this.MakeCopyOfSwitch_CheckedChange;

            UpdateName();
        }

        private void MakeCopyOfSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Mirror of CreateNewSwitch_CheckedChange with the roles of the two switches swapped.
            _createNewSwitch.CheckedChange -= this.CreateNewSwitch_CheckedChange;
            _createNewSwitch.Checked = !e.IsChecked;
            _createNewSwitch.CheckedChange += this.CreateNewSwitch_CheckedChange;

            UpdateName();
        }

        /// <summary>
        /// Proposes a name for the current mode and overwrites whatever the user typed. Create-new
        /// mode gets a numbered default name. Copy mode gets a copy-of name built from the selected
        /// calendar's text. When neither switch is on, as before the first choice, the name is
        /// empty.
        /// </summary>
        private void UpdateName()
        {
            if (_createNewSwitch.Checked)
            {
                _nameEdit.Text = AppActivity.Internationalize("kTools_Options_Calendar") + " " + this.GetNextIndexForBaseCalendars();
            }
            else if (_makeCopyOfSwitch.Checked)
            {
                _nameEdit.Text = AppActivity.Internationalize("kCopyOf") + " " + _calendarsSpinner.SelectedItem.ToString();
            }
            else
            {
                _nameEdit.Text = "";
            }
        }

        /// <summary>
        /// Stores the callback, which is read only when OK is clicked, so setting it right after
        /// Show is early enough.
        /// </summary>
        public void SetOnOk(Action<MPXCalendar> onOk)
        {
            _onOk = onOk;
        }

        /// <summary>
        /// Returns one more than the largest number that follows the default name prefix in
        /// existing calendar names. With prefix "P ", the names "P 2", "P 7" and "P x" give a
        /// maximum of 7, because "P x" does not parse, so the result is 8. With no matching names
        /// the result is 1.
        /// </summary>
        private int GetNextIndexForBaseCalendars()
        {
            ValdeTra.Support.Collections.ArrayList baseCalendars = AppActivity.MPPFile.BaseCalendars;
            string prefix = AppActivity.Internationalize("kTools_Options_Calendar") + " ";
            int maxIndex = 0;

            // Each element of the file's list is cast to MPXCalendar as it is enumerated.
            foreach (MPXCalendar calendar in (List<object>)baseCalendars)
            {
                if (calendar.Name.StartsWith(prefix, StringComparison.Ordinal))
                {
                    int index;
                    // Replace removes every occurrence of the prefix, not only the leading one, so
                    // with prefix "P " the name "P P 3" parses as 3. Numbers of zero or below
                    // never raise maxIndex.
                    if (int.TryParse(calendar.Name.Replace(prefix, ""), out index) && index > maxIndex)
                    {
                        maxIndex = index;
                    }
                }
            }
            return ++maxIndex;
        }

        /// <summary>
        /// Creates the dialog with currentCalendar preselected and shows it on the application's
        /// activity under a fixed tag; the caller gets the instance back to attach its callback
        /// through SetOnOk.
        /// </summary>
        public static CreateNewCalendarDialog Show(string currentCalendar)
        {
            FragmentManager fm = Application.Activity.FragmentManager;
            CreateNewCalendarDialog dialog = new CreateNewCalendarDialog(currentCalendar);
            dialog.Show(fm, "Create New Calendar Dialog");

            return dialog;
        }
    }
}
