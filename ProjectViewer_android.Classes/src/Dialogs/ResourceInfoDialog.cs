/*
 * Displays one project resource in a dialog fragment with General, Cost and Notes sections, and
 * writes edits back when OK is pressed. The constructor fixes the starting tab and whether editing
 * is allowed. OnCreateDialog and OnCreate choose a tablet or phone window, and OnCreateView
 * inflates the matching layout. InitializeComponent must run before the label and tab setters,
 * because they write into the views it looks up. OK packs the field texts into a model for the
 * helper's PerformCheck, while cancelling a new resource calls Undo once. On tablets, tabs swap
 * panels through the static selectedTab and tabsToViews, which every instance shares.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.Grid;
using System;
using System.Collections.Generic;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// Works in two layouts: on a tablet, a floating dialog with switchable tab panels; on a phone,
    /// a full-screen window where all sections sit in one scroll view.
    /// </summary>
    public class ResourceInfoDialog : Android.App.DialogFragment
    {
        /// <summary>
        /// Passed in by the constructor; used to build the tablet dialog and to resolve tab colors
        /// in SelectTab.
        /// </summary>
        private Android.App.Activity parentActivity;

        /// <summary>
        /// Every view lookup goes through this, so it must be assigned in OnCreateView before any
        /// setter method runs.
        /// </summary>
        private View rootView;

        /// <summary>
        /// Read by each tab setter to fill the fields, and wrapped by the helper when OK is
        /// pressed.
        /// </summary>
        public ValdeTra.Mpp.Resource resource;

        /// <summary>
        /// Static, so it is shared by all instances; on tablets InitializeComponent resets it to
        /// the General tab, and SelectTab reads it to un-highlight the previous tab.
        /// </summary>
        public static TextView selectedTab;

        /// <summary>
        /// Maps a tab's displayed text to its panel. The keys are the same localized strings that
        /// SetLanguageForComponents writes into the tabs, so SelectTab's lookup by tab.Text relies
        /// on both using identical keys.
        /// </summary>
        public static IDictionary<string, View> tabsToViews;

        /// <summary>
        /// Used only on tablets to choose the first tab: 1 opens General, 2 opens Cost, and any
        /// other value opens Notes.
        /// </summary>
        private byte mTabToStart;

        /// <summary>
        /// editable gates the Enabled state of every input and of the OK button; isNewResource
        /// makes both cancel paths call Undo.
        /// </summary>
        private bool editable, isNewResource;

        private Button okButton, cancelButton;

        private TextView resourceGeneralTab, resourceCostTab, resourceNotesTab;

        private LinearLayout generalLayout, costLayout, notesLayout;

        private InfoGrid grid;

        /// <summary>
        /// Column width fractions for the cost grid.
        /// </summary>
        private List<float> mWidths;

        /// <summary>
        /// Rows for the cost grid; SetCostTabComponents puts a single row here.
        /// </summary>
        private List<string[]> dataset;

        /// <summary>
        /// The three name boxes sit on the three tabs and are kept identical by
        /// ResourceNameEditText_TextChanged; only the first is read when OK is pressed.
        /// </summary>
        private EditText resourceNameEditText, resourceInitialsEditText, resourceCodeEditText,
            resourceEmailEditText, resourceGroupEditText, resourceMaterialLabelEditText, resourceNotesEditText,
            resourceNameEditText2, resourceNameEditText3;

        private Spinner resourceTypeSpinner;

        /// <summary>
        /// The tabs of the dialog; tabToStart holds one of them (General by default).
        /// </summary>
        public enum Tab : byte
        {
            /// <summary>
            /// Values start at 1 so they match the constructor's default tabToStart of 1.
            /// </summary>
            General = 1,
            Cost = 2,
            Notes = 3
        }

        /// <summary>
        /// What the resource ribbon opens: the resource information or its notes.
        /// </summary>
        public enum InfoType
        {
            NormalResource,
            Notes
        }

        /// <summary>
        /// Notes maps to tab 3 and NormalResource maps to tab 1; the resource is always treated as
        /// existing, not new.
        /// </summary>
        public ResourceInfoDialog(Android.App.Activity activity, ValdeTra.Mpp.Resource selectedResource, InfoType infoType)
            : this(activity, selectedResource, infoType == InfoType.Notes ? (byte)Tab.Notes : (byte)Tab.General)
        {
        }

        public ResourceInfoDialog(Android.App.Activity activity, ValdeTra.Mpp.Resource selectedResource, byte tabToStart = 1, bool isNewResource = false)
        {
            parentActivity = activity;

            resource = selectedResource;

            mTabToStart = tabToStart;

            // A copy taken at construction, so later changes to CanEdit do not affect an open
            // dialog.
            editable = AppActivity.CanEdit;

            this.isNewResource = isNewResource;

            if (editable)
            {
                var activeFragment = AppActivity.CurrentViewFragment;

                // Inside the task usage and resource usage views the dialog is read-only whatever
                // CanEdit says.
                switch (activeFragment)
                {
                    case TaskUsageFragment fragment:
                        editable = false;
                        break;
                    case ResourceUsageFragment fragment:
                        editable = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Tablet: a TouchEventDialog with no title and a transparent background, so only the
        /// inflated layout's own shape shows. Phone: the default dialog, themed full screen in
        /// OnCreate.
        /// </summary>
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                var dialog = new TouchEventDialog(parentActivity);
                dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                return dialog;
            }

            return base.OnCreateDialog(savedInstanceState);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (!Application.IsTablet)
            {
                // SetStyle has to be applied before the dialog is created, which is why it is
                // called here rather than in OnCreateView.
                SetStyle(Android.App.DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            #region init

            if (Application.IsTablet)
            {
                // The tablet layout has its own title bar and OK/Cancel buttons, with ids that
                // differ from the phone layout's.
                rootView = inflater.Inflate(Resource.Layout.ResourceInfoDialogTablet, container, false);
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                okButton = rootView.FindViewById<Button>(Resource.Id.ri_ok_button);

                cancelButton = rootView.FindViewById<Button>(Resource.Id.ri_cancel_button);
            }
            else
            {
                rootView = inflater.Inflate(Resource.Layout.ResourceInfoDialog, container, false);

                // Together with clearing the translucent flag, this lets the window paint the
                // status bar. The color is set only on Lollipop or later, where SetStatusBarColor
                // exists.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

                // clear FLAG_TRANSLUCENT_STATUS flag:
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(Activity, Resource.Color.ab_blue));
                }

                // Keeps the soft keyboard closed when the dialog opens, even though text fields
                // are present.
                Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);

                okButton = rootView.FindViewById<Button>(Resource.Id.ri_accept2);

                cancelButton = rootView.FindViewById<Button>(Resource.Id.ri_cancel);
            }

            // Dismiss does not trigger OnCancel, so a new resource gets exactly one Undo here.
            // OnCancel covers back presses and outside taps.
            cancelButton.Click += delegate
            {
                if (isNewResource)
                {
                    AppActivity.MPPFile.undoManager.Undo();
                }

                Dialog.Dismiss();
            };

            // Removing the handler before adding it leaves at most one subscription on the button.
            okButton.Click -= OkButton_Click;

            okButton.Click += OkButton_Click;

            okButton.Enabled = editable;

            // Order matters. The next four calls write into the views found here.
            // SetGeneralTabComponents subscribes the name-sync handler, so the names that the cost
            // and notes setters assign afterwards are copied across all three boxes.
            InitializeComponent();

            SetLanguageForComponents();

            SetGeneralTabComponents();

            SetCostTabComponents();

            SetNotesTabComponents();

            if (!Application.IsTablet)
            {
                // On a phone every section lives in this single scroll view, so there is no tab
                // switching.
                var sv = rootView.FindViewById<ScrollView>(Resource.Id.ri_ldgeneral);
                // Building the cost grid measures rootView, which can leave the phone layout
                // scrolled away from the top. This scrolls back to the top after the first layout pass.
                bool scrolledToTop = false;
                // GlobalLayout fires on every layout pass and this handler is never removed; the
                // flag makes it act only once, so later scrolling by the user is not reset.
                sv.ViewTreeObserver.GlobalLayout += delegate
                {
                    if (scrolledToTop)
                        return;
                    scrolledToTop = true;
                    sv.ScrollTo(0, 0);
                };

            }
            else
            {
                // Uses the same handler as a tap, so the first tab is highlighted and its panel
                // shown exactly as if the user had chosen it.
                if (mTabToStart == (byte)Tab.General) TabClick(resourceGeneralTab, EventArgs.Empty);
                else if (mTabToStart == (byte)Tab.Cost) TabClick(resourceCostTab, EventArgs.Empty);
                else TabClick(resourceNotesTab, EventArgs.Empty);
            }

            // On a phone, a read-only dialog hides the second accept button.
            if (!Application.IsTablet && !editable)
            {
                rootView.FindViewById<Button>(Resource.Id.ri_accept2).Visibility = ViewStates.Gone;
            }

            #endregion

            return rootView;
        }

        /// <summary>
        /// The tablet width is the smaller of the screen width and the design dimension. For
        /// example, an 800px screen with a 1000px dimension gives 800; the height wraps the
        /// content.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            // Dialog is null when the fragment is not being shown as a dialog, and then there is
            // no window to size.
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                var width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels,
                        View.Resources.GetDimensionPixelSize(ProjectViewer_android.Resource.Dimension.design_tablet_dialog_width));
                Dialog.Window.SetLayout(width, WindowManagerLayoutParams.WrapContent);
            }
        }

        /// <summary>
        /// Runs on back press or an outside tap, but not on Dismiss calls, so it handles the exits
        /// that bypass the Cancel button.
        /// </summary>
        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            base.OnCancel(dialog);

            if (isNewResource)
            {
                AppActivity.MPPFile.undoManager.Undo();
            }
        }

        #region Functions

        /// <summary>
        /// Raises the ok button click event.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // The helper wraps the resource and receives the edited values in a model.
            var backendResInfo = new ValdeTra.MPPPCL.Mpp.ResourceInfoHelper(resource);

            // Type carries the spinner's displayed, localized string. An empty notes box becomes
            // an empty string; any other notes text is converted to RTF by the resource's parent
            // file, which reverses the RtfToText used when filling the box.
            ValdeTra.MPPPCL.Mpp.ResourceInfoHelper.Model model = new ValdeTra.MPPPCL.Mpp.ResourceInfoHelper.Model()
            {
                Name = resourceNameEditText.Text,
                Initials = resourceInitialsEditText.Text,
                Type = resourceTypeSpinner.SelectedItem.ToString(),
                Code = resourceCodeEditText.Text,
                Email = resourceEmailEditText.Text,
                Group = resourceGroupEditText.Text,
                MaterialLabel = resourceMaterialLabelEditText.Text,
                Notes = string.IsNullOrEmpty(resourceNotesEditText.Text) ? string.Empty : resource.ParentFile.GetNotesRTF(resourceNotesEditText.Text)
            };

            // The result only decides whether the screen is refreshed; the dialog closes either
            // way.
            bool succeed = backendResInfo.PerformCheck(model);

            // If its a new resource, we need to refresh the view too.
            if (succeed || isNewResource)
            {
                AppActivity.RefreshCurrentScreen(true);
            }

            Dismiss();
        }

        #region Notes

        private void SetNotesTabComponents()
        {
            resourceNameEditText3.Text = resource.Name;
            resourceNameEditText3.Enabled = editable;

            // Notes are stored as RTF but shown as plain text; a null value gives an empty box.
            resourceNotesEditText.Text = resource.Notes != null ? ValdeTra.Mpp.MPPFile.RtfToText(resource.Notes) : string.Empty;
            resourceNotesEditText.Enabled = editable;
        }

        #endregion

        #region cost

        private void SetCostTabComponents()
        {
            resourceNameEditText2.Text = resource.Name;
            resourceNameEditText2.Enabled = editable;

            // The view is found by a raw numeric id and filled through GetResourceFieldText with
            // the current language; the id and field number are used as they stand.
            rootView.FindViewById<TextView>(2131034670).Text = resource.GetResourceFieldText(19, 0, AppActivity.lang);

            rootView.FindViewById<TextView>(2131034670).Enabled = editable;

            // On a tablet the grid is the third child (index 2) of costLayout, which
            // InitializeComponent assigns only on tablets; the phone layout finds it by id.
            if (Application.IsTablet)
                grid = (InfoGrid)costLayout.GetChildAt(2);
            else
                grid = rootView.FindViewById<InfoGrid>(Resource.Id.ri_tablegrid);

            mWidths = new List<float>();

            // Four equal quarters that sum to 1, one for each header column.
            mWidths.Add(.25f);
            mWidths.Add(.25f);
            mWidths.Add(.25f);
            mWidths.Add(.25f);

            // The header order matches the row order; the trailing colon is trimmed from the
            // overtime label.
            var headerRow = new string[] { AppActivity.Internationalize("kResouceInfo_EfectiveDate"), AppActivity.Internationalize("RESOURCE_STANDARD_RATE"),
                       AppActivity.Internationalize("RESOURCE_OVERTIME_RATE").TrimEnd(':'), AppActivity.Internationalize("RESOURCE_COST_PER_USE") };

            dataset = new List<string[]>();

            // The effective date and cost-per-use cells stay blank. For a cost resource, where
            // IsCost is true, the rate cells are blank too; otherwise they hold the rates'
            // ToString text.
            dataset.Add(new string[] { "", resource.IsCost() ? string.Empty : resource.StandardRate.ToString(), resource.IsCost() ? string.Empty : resource.OvertimeRate.ToString(), "" });

            grid.CreateGrid(dataset, mWidths, headerRow);

            if (!Application.IsTablet)
            {
                // Measure(0, 0) passes unspecified specs, so MeasuredWidth is the content's
                // preferred width. The grid gets 75% of it: for example, 1000px gives 1000 - 250 =
                // 750. The height is 200dp converted to pixels.
                rootView.Measure(0, 0);

                grid.LayoutParameters.Width = rootView.MeasuredWidth - (int)(rootView.MeasuredWidth * 0.25F);
                grid.LayoutParameters.Height = Convertor.DpToPx(200);

            }
        }

        #endregion

        #region General

        /// <summary>
        /// Sets the general tab components.
        /// </summary>
        private void SetGeneralTabComponents()
        {
            resourceNameEditText.Text = resource.Name;
            resourceNameEditText.Enabled = editable;

            // All three name boxes share one handler; removing it before adding it prevents double
            // subscription.
            resourceNameEditText.TextChanged -= ResourceNameEditText_TextChanged;
            resourceNameEditText.TextChanged += ResourceNameEditText_TextChanged;

            resourceNameEditText2.TextChanged -= ResourceNameEditText_TextChanged;
            resourceNameEditText2.TextChanged += ResourceNameEditText_TextChanged;

            resourceNameEditText3.TextChanged -= ResourceNameEditText_TextChanged;
            resourceNameEditText3.TextChanged += ResourceNameEditText_TextChanged;

            resourceEmailEditText.Text = resource.EmailAddress;
            resourceEmailEditText.Enabled = editable;

            // Another raw numeric id, used as it stands, showing the resource's
            // WindowsUserAccount.
            rootView.FindViewById<TextView>(2131034680).Text = resource.WindowsUserAccount;
            rootView.FindViewById<TextView>(2131034680).Enabled = editable;

            rootView.FindViewById<TextView>(2131034668).Text = resource.GetResourceFieldText(699, 0, AppActivity.lang);

            rootView.FindViewById<TextView>(2131034668).Enabled = editable;

            rootView.FindViewById<TextView>(2131034671).Text = resource.GetResourceFieldText(740, 0, AppActivity.lang);

            rootView.FindViewById<TextView>(2131034671).Enabled = editable;

            resourceInitialsEditText.Text = resource.Initials;
            resourceInitialsEditText.Enabled = editable;
            resourceGroupEditText.Text = resource.Group;
            resourceGroupEditText.Enabled = editable;
            resourceCodeEditText.Text = resource.Code;
            resourceCodeEditText.Enabled = editable;

            // Populate drop down list
            resourceTypeSpinner.Adapter = new CustomAdapter(AppActivity.GlobalContext, 2131035302,
                new string[] {
                    AppActivity.Internationalize("RESOURCE_WORK"),
                    AppActivity.Internationalize("kFRMResSheet_Material"),
                    AppActivity.Internationalize("RESOURCE_COST")
                }
            );

            // The positions follow the adapter order Work 0, Material 1, Cost 2; any other type
            // leaves the spinner's default selection.
            switch (resource.Type.ResourceType)
            {
                case ValdeTra.Mpp.MPPResourceTypeEnum.Work:
                    resourceTypeSpinner.SetSelection(0);
                    break;
                case ValdeTra.Mpp.MPPResourceTypeEnum.Material:
                    resourceTypeSpinner.SetSelection(1);
                    break;
                case ValdeTra.Mpp.MPPResourceTypeEnum.Cost:
                    resourceTypeSpinner.SetSelection(2);
                    break;
            }
            resourceTypeSpinner.Enabled = editable;
            // The check compares the chosen item with the localized Material string. Only Material
            // refills the label from the resource and enables it (when editable); any other choice
            // clears the label and disables it.
            resourceTypeSpinner.ItemSelected += delegate (object sender, AdapterView.ItemSelectedEventArgs args)
            {
                if (((string)resourceTypeSpinner.GetItemAtPosition(args.Position)).Equals(AppActivity.Internationalize("kFRMResSheet_Material")))
                {
                    resourceMaterialLabelEditText.Text = resource.MaterialLabel;
                    resourceMaterialLabelEditText.Enabled = editable;
                }
                else
                {
                    resourceMaterialLabelEditText.Text = "";
                    resourceMaterialLabelEditText.Enabled = false;
                }
            };

            // Filled regardless of type; for a non-Material type it stays filled until the
            // ItemSelected handler blanks it.
            resourceMaterialLabelEditText.Text = resource.MaterialLabel;
        }
        #endregion

        /// <summary>
        /// Copies the text of whichever name box changed into the other two. Each target is
        /// unsubscribed while it is written, so its own TextChanged does not re-enter and loop. For
        /// example, typing "Ann" in the cost-tab box sets the other two to "Ann".
        /// </summary>
        private void ResourceNameEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender != resourceNameEditText)
            {
                resourceNameEditText.TextChanged -= ResourceNameEditText_TextChanged;
                resourceNameEditText.Text = e.Text.ToString();
                resourceNameEditText.TextChanged += ResourceNameEditText_TextChanged;
            }

            if (sender != resourceNameEditText2)
            {
                resourceNameEditText2.TextChanged -= ResourceNameEditText_TextChanged;
                resourceNameEditText2.Text = e.Text.ToString();
                resourceNameEditText2.TextChanged += ResourceNameEditText_TextChanged;
            }

            if (sender != resourceNameEditText3)
            {
                resourceNameEditText3.TextChanged -= ResourceNameEditText_TextChanged;
                resourceNameEditText3.Text = e.Text.ToString();
                resourceNameEditText3.TextChanged += ResourceNameEditText_TextChanged;
            }
        }

        #region init

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            resourceGeneralTab = rootView.FindViewById<TextView>(Resource.Id.ri_general_tab);
            resourceCostTab = rootView.FindViewById<TextView>(Resource.Id.ri_cost_tab);
            resourceNotesTab = rootView.FindViewById<TextView>(Resource.Id.ri_notes_tab);

            if (Application.IsTablet)
            {
                selectedTab = resourceGeneralTab;
                generalLayout = rootView.FindViewById<LinearLayout>(Resource.Id.dialog_resourceinfo_general);
                costLayout = rootView.FindViewById<LinearLayout>(Resource.Id.dialog_resourceinfo_cost);
                notesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.dialog_resourceinfo_notes);

                resourceGeneralTab.Click += TabClick;
                resourceCostTab.Click += TabClick;
                resourceNotesTab.Click += TabClick;

                tabsToViews = new Dictionary<string, View>
                {
                    [AppActivity.Internationalize("kFRMResourceInfo_Gen")] = generalLayout,
                    [AppActivity.Internationalize("kFRMFormViews_ListColumn_Cost")] = costLayout,
                    [AppActivity.Internationalize("kFRMResourceInfo_Notes")] = notesLayout
                };
            }

            resourceNameEditText = rootView.FindViewById<EditText>(Resource.Id.ri_et_name);
            resourceNameEditText2 = rootView.FindViewById<EditText>(Resource.Id.ri_et_name2);
            resourceNameEditText3 = rootView.FindViewById<EditText>(Resource.Id.et_name_notes);
            resourceInitialsEditText = rootView.FindViewById<EditText>(Resource.Id.ri_initials);
            resourceCodeEditText = rootView.FindViewById<EditText>(Resource.Id.ri_et_code);
            resourceEmailEditText = rootView.FindViewById<EditText>(Resource.Id.ri_et_email);
            resourceGroupEditText = rootView.FindViewById<EditText>(2131034673);
            resourceNotesEditText = rootView.FindViewById<EditText>(Resource.Id.andres_gennotestxtview);
            resourceTypeSpinner = rootView.FindViewById<Spinner>(2131034679);
            resourceMaterialLabelEditText = rootView.FindViewById<EditText>(2131034675);
        }

        /// <summary>
        /// Sets the language for components.
        /// </summary>
        private void SetLanguageForComponents()
        {
            // TrimEnd removes any trailing run of these characters. For example, "Name:" becomes
            // "Name" and "Name.:" also becomes "Name".
            char[] delimiterChars = { ':', '.' };

            okButton.Text = AppActivity.Internationalize("kOK");

            cancelButton.Text = AppActivity.Internationalize("kCancel");

            TextView titleBar;

            if (Application.IsTablet)
            {
                titleBar = rootView.FindViewById<TextView>(Resource.Id.ri_tvTitleBar);
            }
            else
            {
                titleBar = rootView.FindViewById<TextView>(Resource.Id.titletext);
            }

            // New resources get the add-resource title; existing ones get the resource-info title.
            titleBar.Text = isNewResource ? AppActivity.Internationalize("kIOSAddResource") : AppActivity.Internationalize("kFRMResourceInfo");

            // These strings must equal the tabsToViews keys, because SelectTab finds panels by tab
            // text.
            resourceGeneralTab.Text = AppActivity.Internationalize("kFRMResourceInfo_Gen");
            resourceCostTab.Text = AppActivity.Internationalize("kFRMFormViews_ListColumn_Cost");
            resourceNotesTab.Text = AppActivity.Internationalize("kFRMResourceInfo_Notes");

            rootView.FindViewById<TextView>(Resource.Id.ri_name).Text = AppActivity.Internationalize("kFRMResourceInfo_Name").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(Resource.Id.ri_initoal).Text = AppActivity.Internationalize("kResourceFieldColumn_Initials").TrimEnd(delimiterChars);
            // This label is a fixed literal and is not localized.
            rootView.FindViewById<TextView>(Resource.Id.ri_email).Text = "Email";
            rootView.FindViewById<TextView>(2131034687).Text = AppActivity.Internationalize("kSortColumn_ResourceGroup").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(2131034695).Text = AppActivity.Internationalize("kResourceInfo_WindowsAccount").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(Resource.Id.ri_code).Text = AppActivity.Internationalize("kSortColumn_ResourceCode").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(2131034681).Text = AppActivity.Internationalize("RESOURCE_BOOKING_TYPE").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(2131034694).Text = AppActivity.Internationalize("kResourceFieldColumn_Type");
            rootView.FindViewById<TextView>(2131034685).Text = AppActivity.Internationalize("RESOURCE_DEFAULT_ASSIGNMENT_OWNER");
            rootView.FindViewById<TextView>(2131034689).Text = AppActivity.Internationalize("kResourceFieldColumn_MaterialLabel").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(Resource.Id.ri_tvname).Text = AppActivity.Internationalize("kFRMResourceInfo_Name").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(2131034683).Text = AppActivity.Internationalize("kSortColumn_ResourceAccrueAt").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(Resource.Id.ri_notes_name).Text = AppActivity.Internationalize("kFRMResourceInfo_Name").TrimEnd(delimiterChars);
            rootView.FindViewById<TextView>(Resource.Id.ri_notes_title).Text = AppActivity.Internationalize("kFRMResourceInfo_Notes");

            // A read-only dialog shows no placeholder in the notes box.
            if (editable)
            {
                rootView.FindViewById<EditText>(Resource.Id.andres_gennotestxtview).Hint = AppActivity.Internationalize("kTextFieldPlaceholder_TypeHere");
            }
            else
            {
                rootView.FindViewById<EditText>(Resource.Id.andres_gennotestxtview).Hint = "";
            }
        }

        #endregion

        /// <summary>
        /// Handles a tab click.
        /// </summary>
        private void TabClick(object sender, EventArgs e)
        {
            // Taps and the initial selection in OnCreateView both come through here.
            SelectTab(sender as TextView);
        }

        /// <summary>
        /// Does nothing on a phone. On a tablet it restyles the previously selected tab as
        /// unselected and hides every panel, then highlights the given tab and shows its panel. The
        /// General tab switches between a shape drawable and no background; the other tabs switch
        /// between a solid color and a background resource.
        /// </summary>
        public void SelectTab(TextView tab)
        {
            if (!Application.IsTablet)
                return;

            if (selectedTab != null)
            {
                if (selectedTab == resourceGeneralTab)
                {
                    resourceGeneralTab.Background = null;
                    resourceGeneralTab.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(parentActivity, Resource.Color.ab_blue));
                    foreach (View view in tabsToViews.Values)
                    {
                        view.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    selectedTab.SetBackgroundResource(2130968706);
                    selectedTab.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(parentActivity, Resource.Color.ab_blue));
                    foreach (View view in tabsToViews.Values)
                    {
                        view.Visibility = ViewStates.Gone;
                    }
                }
            }

            if (tab == resourceGeneralTab)
            {
                resourceGeneralTab.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(parentActivity, Resource.Drawable.ab_tab_shape);
                resourceGeneralTab.SetTextColor(Color.White);
            }
            else
            {
                tab.SetBackgroundColor(AppActivity.GetColorFromInteger(AndroidX.Core.Content.ContextCompat.GetColor(parentActivity, Resource.Color.ab_blue)));
                tab.SetTextColor(Color.White);
            }

            selectedTab = tab;

            // The lookup uses the tab's current text; a text that is not a key throws
            // KeyNotFoundException.
            tabsToViews[tab.Text].Visibility = ViewStates.Visible;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // grid is assigned in SetCostTabComponents during OnCreateView, so it is set by the
            // time the view is destroyed.
            grid.Destroy();
        }

        #endregion
    }


}
