/*
 * Collects user-entered values for a filter's rows before the filter is applied, showing one row
 * per page in a dialog fragment. The constructor starts a row cursor at zero. OnResume and each OK
 * press call IsNotEmptyFilterRows to move that cursor past rows that have no Value-type entries,
 * and ShowForm then builds one label and one input control per entry into the container. On OK,
 * SetValues reads the controls back into the FilterValue objects by position before the next row
 * is shown. After the last row the dialog dismisses and either applies the filter to the tablet or
 * phone screen or, when opened through ShowDialog, invokes OnCompletion.
 */
using System;
using Android.App;
using Android.Content.PM;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using ProjectViewer_android.Classes.Fragments.Phone;
using ProjectViewer_android.Classes.Fragments.Tablet;
using ProjectViewer_android.Classes.Fragments.Tablet.SubMenus;
using Android.Graphics;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;
using Color = Android.Graphics.Color;
using Android.Content;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.License;
using Android.Runtime;
using ProjectViewer_android.Classes.Pickers;
using AlertDialog = Android.App.AlertDialog;

namespace ProjectViewer_android.Classes.Dialogs.Filter
{
    class FilterValuesDialog : DialogFragment
    {
        /// <summary>
        /// Invoked after the last row is confirmed, but only when calledByReport is true; the
        /// Cancel path never calls it.
        /// </summary>
        public Action OnCompletion { get; set; }
        private Activity parentActivity;
        private ValdeTra.Mpp.Filter mFilter;
        private MPPFile mFile;
        FilterValues filterValues;
        /// <summary>
        /// Row cursor; once IsNotEmptyFilterRows succeeds it is one past the row being shown, so
        /// the current row is always read as Rows[currentDialog - 1].
        /// </summary>
        private int currentDialog;
        /// <summary>
        /// Parallel to mValues: entry i is the control ShowForm built for mValues[i], and SetValues
        /// relies on both lists having the same order and length.
        /// </summary>
        private ArrayList mControls;
        private ArrayList mValues;

        private Android.Widget.Button okButton;
        private Android.Widget.Button cancelButton;
        private Android.Widget.TextView title;
        private LinearLayout container;
        private View rootView;
        /// <summary>
        /// When true, OK skips refreshing the phone or tablet screen and only runs OnCompletion.
        /// </summary>
        private bool calledByReport = false;

        public FilterValuesDialog(FilterValues fv, Activity activity, bool calledByReport=false)
        {
            filterValues = fv;
            mFile = fv.file;
            mFilter = fv.filter;
            parentActivity = activity;
            // Zero means no row has been searched yet; OnResume performs the first search.
            currentDialog = 0;
            this.calledByReport = calledByReport;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // On phones the dialog gets a full-screen style from a framework resource id, and the
            // phone layout is used in OnCreateView.
            if (!Application.IsTablet)
                SetStyle(0, 16973833);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {

            if (Application.IsTablet)
            {
                rootView = inflater.Inflate(Resource.Layout.layout_filter_values, container, false);
            }
            else
            {
                // Phone path: the window is configured before the layout is inflated; the
                // transparent background set here is replaced by white a few lines below.
                Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle); 
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                Dialog.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);

                // SetStatusBarColor exists only from API 21, so older devices keep the default
                // status bar.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.modal_dialog_background));
                }

                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.White));
                rootView = inflater.Inflate(Resource.Layout.layout_filter_values_mobile, container, false);
            }

            // Must run after rootView is inflated, because it looks up the buttons, title and
            // container inside it.
            InitializeComponent();

            var name = mFilter.Name;
            // Strips a trailing "..." from the filter name, so "Late tasks..." shows as "Late
            // tasks"; a name of exactly "..." is left unchanged because its length is not above 3.
            if (name.Length > 3)
                if (name.Substring(name.Length - 3) == "...")
                    name = name.Substring(0, name.Length - 3);

            title.Text = name;
            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Finds the first row that has Value-type entries and builds its form; if no row needs
            // input the dialog closes at once without applying anything.
            if (IsNotEmptyFilterRows())
                ShowForm((ValdeTra.Mpp.Filter.Row)mFilter.Rows[currentDialog - 1]);
            else
                Dismiss();
        }

        public override Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                // Tablets use a TouchEventDialog with no title bar and a transparent window, so
                // the inflated layout supplies all visible chrome.
                var dlg = new TouchEventDialog(parentActivity);
                dlg.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                dlg.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                return dlg;
            }
                
            else
                return base.OnCreateDialog(savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // Width is the smaller of the screen width and the dialog-width dimension, so on a
                // narrow screen the dialog never exceeds the display; height wraps the content.
                var maxWidth = Math.Min((AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels), View.Resources.GetDimensionPixelSize(Resource.Dimension.onboarding_dialog_width));
                Dialog.Window.SetLayout(maxWidth, ViewGroup.LayoutParams.WrapContent);
            }
        }

        private void EditTextFocusChange(object sender, View.FocusChangeEventArgs args)
        {
            // Hides the soft keyboard as soon as an edit field loses focus.
            if (!args.HasFocus)
            {
                var view = (EditText)sender;
                var inputMethodManager = (InputMethodManager)parentActivity.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
            }
        }

        /// <summary>
        /// Resolves views by different ids for the tablet and phone layouts; the "FilterValues"
        /// title set here is replaced by the filter name in OnCreateView.
        /// </summary>
        private void InitializeComponent()
        {
            if (Application.IsTablet)
            {
                okButton = rootView.FindViewById<Button>(Resource.Id.button_ok);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.button_cancel);
                title = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.title);
            }
            else
            {
                okButton = rootView.FindViewById<Android.Widget.Button>(Resource.Id.ok_btn);
                cancelButton = rootView.FindViewById<Android.Widget.Button>(Resource.Id.cancel_btn);
                title = rootView.FindViewById<Android.Widget.TextView>(Resource.Id.title_textview);
            }
            okButton.Text = "Ok";
            okButton.Click += OkButtonClick;
                
            cancelButton.Text = "Cancel";
            cancelButton.Click += CancelButtonClick;

            title.Text = "FilterValues";
            container = rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.container);
        }


        private void OkButtonClick(object sender, System.EventArgs ev)
        {
            // OK does nothing while the license mode compares below Free.
            if (LicenseManager.LicenseMode.CompareTo(LicenseManager.LicenseModes.Free) < 0)
                return;

            bool showForm = false;
            // Stores the current row's input before the cursor can move on.
            SetValues((ValdeTra.Mpp.Filter.Row)mFilter.Rows[currentDialog - 1]);
            // Only searches further when rows remain; if the search finds none, currentDialog ends
            // equal to Rows.Count and the dismiss branch below runs.
            if (currentDialog < mFilter.Rows.Count)
            {
                if (IsNotEmptyFilterRows())
                {
                    showForm = true;
                    // Clears the previous row's controls so the container and the control list
                    // line up again with the new row.
                    container.RemoveAllViews();
                    ShowForm((ValdeTra.Mpp.Filter.Row)mFilter.Rows[currentDialog - 1]);
                    container.Invalidate();
                }
            }

            // Reached when the last row is confirmed or when no later row needs input.
            if (currentDialog == mFilter.Rows.Count && !showForm)
            {
                Dismiss();
				
				// A non-null TabletActivity selects the tablet path; otherwise the phone activity
				// is refreshed, including resorting and refiltering all items.
				if (AppActivity.TabletActivity != null)
				{
                    if (!calledByReport)
                    {
                        ProjectSubMenuFragment.SetFilterAndRefresh(mFilter);
                        ProjectSubMenuFragment.CopyFilter(AppActivity.MPPFile.ActiveViewData.Filter);
                    }
                }
				else
				{
                    if (!calledByReport)
                    {
                        PhoneMainActivity.SetFilterAndRefresh(mFilter);
                        PhoneMainActivity.CopyFilter(AppActivity.MPPFile.ActiveViewData.Filter);
                        AppActivity.ResortRefilterAllItems();
                        AppActivity.PhoneActivity.RefreshScreen(false);
                    }                        
				}

                if (calledByReport && OnCompletion != null)
                    OnCompletion.Invoke();
            }
        }

        /// <summary>
        /// Scans forward from currentDialog for a row that has at least one Value-type entry. On
        /// success the cursor ends one past that row; for example with rows 0 and 1 empty and row 2
        /// filled, the cursor ends at 3. On failure it ends at Rows.Count.
        /// </summary>
        public bool IsNotEmptyFilterRows()
        {
            bool found = false;
            while (!found && currentDialog < mFilter.Rows.Count)
            {

                if (currentDialog >= mFilter.Rows.Count)
                    break;

                var temp = new ArrayList();
                foreach (FilterValue mItem in ((ValdeTra.Mpp.Filter.Row)mFilter.Rows[currentDialog]).Values)
                {
                    if (mItem.ValueType == FilterValue.ValueTypes.Value)
                        temp.Add(mItem);
                }

                if (temp.Count > 0)
                {
                    currentDialog++;
                    found = true;
                    break;
                }
                currentDialog++;
            }
            return found;
        }

        private void CancelButtonClick(object sender, System.EventArgs ev)
        {
			if (AppActivity.TabletActivity != null)
			{
                // Cancel copies the active view's filter but does not run OnCompletion.
                ProjectSubMenuFragment.CopyFilter(AppActivity.MPPFile.ActiveViewData.Filter);
            }
			else
                PhoneMainActivity.CopyFilter(AppActivity.MPPFile.ActiveViewData.Filter);
				
            Dismiss();
        }

        /// <summary>
        /// Pairs each entry in mValues with the control at the same index in mControls and converts
        /// that control's content to a value based on the row field's type name.
        /// </summary>
        private void SetValues(ValdeTra.Mpp.Filter.Row mRow)
        {
            int i = 0;

            foreach (FilterValue mItem in mValues)
            {
                // i advances before the try block, so a failing entry does not shift the pairing
                // for the entries after it.
                View tmp = (View)mControls[i];
                i++;

                try
                {
                    var valueType = MPPFields.GetType(mRow.FieldID, mFilter.Type).Name;
                    switch (valueType)
                    {
                        case "MPPTextList":
                            ListView cmbTmp = (ListView)((LinearLayout)tmp).GetChildAt(0);
                            var data = "";
                            // Reads the text of the checked list item; a null result is stored as
                            // an empty string.
                            data = (string)cmbTmp.GetItemAtPosition(cmbTmp.CheckedItemPosition);
                            if (data == null)
                                data = "";
                            mItem.Value = data;
                            break;

                        case "MPPBool":
                            ListView cmbTmp1 = (ListView)((LinearLayout)tmp).GetChildAt(0);
                            // The list position is inverted, so position 0 stores 1 and position 1
                            // stores 0.
                            mItem.Value = 1 - cmbTmp1.CheckedItemPosition;
                            break;

                        case "MPPCost":
                            EditText txtCost = (EditText)((LinearLayout)tmp).GetChildAt(0);
                            double cost = 0;
                            try
                            {
                                // Text that cannot be parsed leaves cost at 0; parsing uses the
                                // current culture's number format.
                                cost = Convert.ToDouble(txtCost.Text);
                            }
                            catch
                            {
                            }
                            // Stored in hundredths and rounded, so "12.5" becomes 1250.
                            cost = cost * 100;
                            cost = Math.Round(cost);
                            mItem.Value = cost;
                            break;

                        case "MPPDuration":
                            EditText txtDuration = (EditText)((LinearLayout)tmp).GetChildAt(0);
                            int duration = 0;
                            try
                            {
                                // Non-numeric or decimal text leaves the value at 0, and the same
                                // holds for the percent and default cases.
                                duration = Convert.ToInt32(txtDuration.Text);
                            }
                            catch
                            {
                            }
                            mItem.Value = duration;
                            break;

                        case "MPPPercent":
                            EditText txtPercent = (EditText)((LinearLayout)tmp).GetChildAt(0);
                            int percent = 0;
                            try
                            {
                                percent = Convert.ToInt32(txtPercent.Text);
                            }
                            catch
                            {
                            }
                            mItem.Value = percent;
                            break;

                        case "MPPDate":
                            ReflectionDatePicker datepicker = (ReflectionDatePicker)tmp;
                            mItem.Value = datepicker.DateTime;
                            break;

                        case "String":
                            EditText txtString = (EditText)((LinearLayout)tmp).GetChildAt(0);
                            mItem.Value = txtString.Text;
                            break;

                        default:
                            EditText txtInt = (EditText)((LinearLayout)tmp).GetChildAt(0);
                            int value = 0;
                            try
                            {
                                value = Convert.ToInt32(txtInt.Text);
                            }
                            catch
                            {
                            }
                            mItem.Value = value;
                            break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the input form for one row: a black label with the entry text, followed by a
        /// control chosen by the field's type name, adding each control to mControls in the same
        /// order as mValues.
        /// </summary>
        public void ShowForm(ValdeTra.Mpp.Filter.Row mRow)
        {
            mValues = new ArrayList();

            foreach (FilterValue mItem in mRow.Values)
            {
                if (mItem.ValueType == FilterValue.ValueTypes.Value)
                    mValues.Add(mItem);
            }
            mControls = new ArrayList();
            TextView label;
            foreach (FilterValue mItem in mValues)
            {
                label = new TextView(parentActivity);
                label.Text = mItem.Text;
                var layoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                layoutParam.BottomMargin = Convertor.DpToPx(10);
                label.LayoutParameters = layoutParam;
                label.SetTextColor(Color.Black);
                container.AddView(label);
                var fieldType = MPPFields.GetType(mRow.FieldID, mFilter.Type);
                var valueType = fieldType.Name;
                LinearLayout valueLayout;
                LinearLayout.LayoutParams valueLayoutParam;
                EditText editText;
                LinearLayout.LayoutParams editTextParam;
                ListView valueList;
                ListView valueList1;
                View valueListItem;
                View valueListItem1;
                ReflectionDatePicker datePicker;
                switch (valueType)
                {
                    case "MPPTextList":
                        valueLayout = new LinearLayout(parentActivity);
                        valueLayoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        valueLayout.LayoutParameters = valueLayoutParam;
                        valueLayout.WeightSum = 1;
                        valueLayout.SetGravity(GravityFlags.Center);

                        valueList = new ListView(parentActivity);
                        var tlist = filterValues.GetList(fieldType, mRow.FieldID, mFilter.Type);
                        var adpt = new ArrayAdapter(parentActivity, 2131165387, tlist);
                        valueList.Adapter = adpt;
                        // With more than 5 items the list height is fixed at 5.5 times the first
                        // item's measured height, so the half-visible row shows that the list
                        // scrolls; width then comes from weight 0.75 out of WeightSum 1.
                        if (valueList.Adapter.Count > 5)
                        {
                            valueListItem = valueList.Adapter.GetView(0, null, valueList);
                            valueListItem.Measure(0, 0);
                            valueLayoutParam = new LinearLayout.LayoutParams(0, (int)(5.5 * valueListItem.MeasuredHeight), 0.75f);
                            valueList.LayoutParameters = valueLayoutParam;
                        }
                        valueList.ChoiceMode = ChoiceMode.Single;
                        // The first item is pre-checked so SetValues reads a valid position even
                        // when the user makes no selection.
                        if (valueList.Adapter.Count > 0)
                            valueList.SetItemChecked(0, true);
                        valueLayout.AddView(valueList);
                        container.AddView(valueLayout);
                        mControls.Add(valueLayout);
                        break;

                    case "MPPBool":
                        valueLayout = new LinearLayout(parentActivity);
                        valueLayoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        valueLayout.LayoutParameters = valueLayoutParam;
                        valueLayout.WeightSum = 1;
                        valueLayout.SetGravity(GravityFlags.Center);

                        valueList1 = new ListView(parentActivity);
                        var tlist1 = filterValues.GetList(fieldType, mRow.FieldID, mFilter.Type);
                        var adpt1 = new ArrayAdapter(parentActivity, 2131165387, tlist1);
                        valueList1.Adapter = adpt1;
                        if (valueList1.Adapter.Count > 5)
                        {
                            valueListItem1 = valueList1.Adapter.GetView(0, null, valueList1);
                            valueListItem1.Measure(0, 0);
                            // Same height cap as the text list, but the width weight is 0.5, which
                            // gives half the row width.
                            valueLayoutParam = new LinearLayout.LayoutParams(0, (int)(5.5 * valueListItem1.MeasuredHeight), 0.5f);
                            valueList1.LayoutParameters = valueLayoutParam;
                        }
                        valueList1.ChoiceMode = ChoiceMode.Single;
                        if (valueList1.Adapter.Count > 0)
                            valueList1.SetItemChecked(0, true);
                        valueLayout.AddView(valueList1);
                        container.AddView(valueLayout);
                        mControls.Add(valueLayout);
                        break;

                    case "MPPDate":
                        // The date picker is stored in mControls directly, not wrapped in a
                        // LinearLayout, which matches the direct cast in SetValues.
                        datePicker = (ReflectionDatePicker)LayoutInflater.From(parentActivity).Inflate(2131165215, null);
                        container.AddView(datePicker);
                        mControls.Add(datePicker);
                        break;

                    case "MPPCost":
                    case "MPPDuration":
                    case "MPPPercent":
                    case "String":
                    default:
                        valueLayout = new LinearLayout(parentActivity);
                        valueLayoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        // Every text field after the first control gets a 10 dp bottom margin.
                        if (mControls.Count > 0) valueLayoutParam.BottomMargin = Convertor.DpToPx(10);
                        valueLayout.LayoutParameters = valueLayoutParam;
                        valueLayout.WeightSum = 1;

                        editText = new EditText(parentActivity);
                        // Width 0 with weight 0.5 inside WeightSum 1 makes the field half the row
                        // width.
                        editTextParam = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 0.5f);
                        editText.LayoutParameters = editTextParam;
                        editText.Text = "";
                        editText.SetSingleLine(true);
                        editText.FocusChange += EditTextFocusChange;
                        valueLayout.AddView(editText);
                        container.AddView(valueLayout);
                        mControls.Add(valueLayout);
                        break;
                }
            }
        }

       
        /// <summary>
        /// Calls the handler immediately when there is no filter or the filter does not request
        /// values; otherwise it opens the dialog in report mode on the tablet or phone activity and
        /// completes through OnCompletion.
        /// </summary>
        public static void ShowDialog(FilterValues mFilterValue, System.Action completionHandler)
        {
            if (mFilterValue == null || mFilterValue.filter == null)
            {
                completionHandler();
                return;
            }

            if (mFilterValue != null && !mFilterValue.filter.RequestValues)
            {
                completionHandler();
                return;
            }

            if (Application.IsTablet)
            {
                var dialog = new FilterValuesDialog (mFilterValue, AppActivity.TabletActivity, true);
                dialog.OnCompletion = completionHandler;
                dialog.Show(AppActivity.TabletActivity.FragmentManager, "FilterValues Dialog");
            }

            else
            {
                var dialog = new FilterValuesDialog (mFilterValue, AppActivity.PhoneActivity, true);
                dialog.OnCompletion = completionHandler;
                dialog.Show(AppActivity.PhoneActivity.FragmentManager, "FilterValues Dialog");
            }
        }
    }
}
