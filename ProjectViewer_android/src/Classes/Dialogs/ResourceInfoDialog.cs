/*
 * Shows and edits one project resource in a dialog with General, Cost and Notes sections, laid out
 * as switchable tabs on tablets and as one scrolling page on phones. The constructor decides
 * whether editing is allowed. OnCreateView then looks up the views, writes localized labels and
 * fills each section from the resource, in that order, because each later step reads fields the
 * lookup set. Three name fields, one per section, are kept in step by a shared TextChanged
 * handler. OK copies the inputs into a ResourceInfoHelper model and dismisses; Cancel, back or an
 * outside touch undo the last step when the resource is new.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using ValdeTra.MPPPCL.Mpp;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.Grid;
using ProjectViewer_android.Classes.Obj;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class ResourceInfoDialog : DialogFragment
    {
        private Activity parentActivity;
        private View rootView;

        public ValdeTra.Mpp.Resource resource;
        /// <summary>
        /// Static, so every instance shares it. On tablets it holds the highlighted tab, and
        /// SelectTab uses it to restyle that tab before highlighting another.
        /// </summary>
        public static TextView selectedTab;
        /// <summary>
        /// Static map from a tab's localized title to its section layout. SelectTab finds the
        /// section to show by the tapped tab's Text, so these keys must equal the texts written in
        /// SetLanguageForComponents.
        /// </summary>
        public static IDictionary<string, View> tabsToViews;
        /// <summary>
        /// Sets which tab opens first on tablets: 1 for General, 2 for Cost and any other value for
        /// Notes.
        /// </summary>
        private byte mTabToStart;
        /// <summary>
        /// Starts from AppActivity.CanEdit and is switched off for the usage views. It enables or
        /// disables every input and the OK button.
        /// </summary>
        private bool editable;
        /// <summary>
        /// When true, cancelling undoes the last undo-manager step, and OK refreshes the screen
        /// even when PerformCheck returns false.
        /// </summary>
        private bool isNewResource;

        Button okButton;
        Button cancelButton;
        TextView resourceGeneralTab;
        TextView resourceCostTab;
        TextView resourceNotesTab;

        LinearLayout generalLayout;
        LinearLayout costLayout;
        LinearLayout notesLayout;

        InfoGrid grid;
        List<float> mWidths;
        List<string[]> dataset;

        EditText resourceNameEditText;
        EditText resourceInitialsEditText;
        Spinner resourceTypeSpinner;
        EditText resourceCodeEditText;
        EditText resourceEmailEditText;
        EditText resourceGroupEditText;
        EditText resourceMaterialLabelEditText;
        EditText resourceNotesEditText;

        /// <summary>
        /// Copy of the name shown in the Cost section. ResourceNameEditText_TextChanged keeps it
        /// equal to resourceNameEditText, and resourceNameEditText3 likewise for Notes.
        /// </summary>
        EditText resourceNameEditText2;

        EditText resourceNameEditText3;

        public ResourceInfoDialog(Activity activity, ValdeTra.Mpp.Resource selectedResource, byte tabToStart = 1, bool isNewResource = false)
        {
            this.parentActivity = activity;
            this.resource = selectedResource;
            mTabToStart = tabToStart;
            editable = AppActivity.CanEdit;
            this.isNewResource = isNewResource;

            // Editing is turned off when the dialog opens over TaskUsageFragment or
            // ResourceUsageFragment, even if the app allows edits.
            if (editable)
            {
                var currentView = AppActivity.CurrentViewFragment;
                if (currentView is TaskUsageFragment)
                {
                    editable = false;
                }
                else if (currentView is ResourceUsageFragment)
                {
                    editable = false;
                }
            }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Tablets get a TouchEventDialog with a transparent window background. Phones keep the
            // default dialog, which OnCreate gives a theme with no title bar.
            if (Application.IsTablet)
            {
                var dialog = new TouchEventDialog(parentActivity);
                dialog.RequestWindowFeature(1);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                return dialog;
            }
            else
            {
                return base.OnCreateDialog(savedInstanceState);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (!Application.IsTablet)
            {
                this.SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                // The tablet layout uses the keyboard accessory buttons as OK and Cancel.
                rootView = inflater.Inflate(Resource.Layout.ResourceInfoDialog_tablet, container, false);
                Dialog.RequestWindowFeature(1);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                okButton = rootView.FindViewById<Button>(Resource.Id.ResourceInfo_KeyboardAccessoryOK_Button);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.ResourceInfo_KeyboardAccessoryCancel_Button);
            }
            else
            {
                rootView = inflater.Inflate(Resource.Layout.ResourceInfoDialog_phone, container, false);
                // Phones draw the system bar background and color the status bar with kStatusBar.
                // The SdkInt check is there because SetStatusBarColor exists only from API 21.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(this.Activity, Resource.Color.kStatusBar));
                }

                /* @Xamarin keep the soft keyboard hidden when the dialog opens */
                Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);

                okButton = rootView.FindViewById<Button>(Resource.Id.okBtn);
                cancelButton = rootView.FindViewById<Button>(Resource.Id.cancelBtn);
            }

            // For a new resource, Cancel undoes the last undo-manager step before dismissing, just
            // as OnCancel does for back or outside touches.
            cancelButton.Click += delegate
            {
                if (isNewResource)
                {
                    AppActivity.MPPFile.undoManager.Undo();
                }
                Dialog.Dismiss();
            };
            // Removing first keeps OkButton_Click attached at most once.
            okButton.Click -= OkButton_Click;
            okButton.Click += OkButton_Click;
            // A read-only dialog keeps a disabled OK button on tablets; on phones the button is
            // also hidden further down.
            okButton.Enabled = editable;

            // Order matters. InitializeComponent assigns the view fields that all later calls
            // read. SetGeneralTabComponents attaches the name-sync handler, so when
            // SetCostTabComponents and SetNotesTabComponents set their name fields, the same name
            // is copied into the other fields too.
            InitializeComponent();
            SetLanguageForComponents();
            SetGeneralTabComponents();
            SetCostTabComponents();
            SetNotesTabComponents();

            /* @Xamarin Workaround to force the root scroll view to stay on the TOP
             * when opening the soft keyboard.
             * */
            if (!Application.IsTablet)
            {
                var sv = rootView.FindViewById<ScrollView>(Resource.Id.rif_scrollRoot);
                // Runs on every layout pass, including the one caused by the soft keyboard, and
                // scrolls back to the top each time.
                sv.ViewTreeObserver.GlobalLayout += (object sender, EventArgs args) =>
                {
                    sv.ScrollTo(0, 0);
                };
            }
            else
            {
                /* Xamarin @only tablet*/
                if (mTabToStart == 1)
                {
                    // Tablets open the tab picked by mTabToStart. For example, 2 calls TabClick
                    // with the Cost tab, so SelectTab hides all sections and shows costLayout.
                    TabClick(resourceGeneralTab, EventArgs.Empty);
                }
                else if (mTabToStart == 2)
                {
                    TabClick(resourceCostTab, EventArgs.Empty);
                }
                else
                {
                    TabClick(resourceNotesTab, EventArgs.Empty);
                }
            }

            if (!Application.IsTablet && !editable)
                rootView.FindViewById<Button>(Resource.Id.okBtn).Visibility = ViewStates.Gone;

            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null) return;

            if (Application.IsTablet)
            {
                // Width is the smaller of the screen width and dialog_width_large. For example, an
                // 800 px screen and a 1000 px dimension give 800, so the dialog never exceeds the
                // screen.
                var width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels,
                           this.View.Resources.GetDimensionPixelSize(Resource.Dimension.dialog_width_large));
                Dialog.Window.SetLayout(width, -2);
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            var rcrh = new ResourceInfoHelper(resource);

            // Only the input texts go into the model. Type is the localized spinner label.
            // Non-empty notes are converted to RTF by the resource's file, and empty notes become
            // an empty string.
            var viewInputModel = new ValdeTra.MPPPCL.Mpp.ResourceInfoHelper.Model
            {
                Name = resourceNameEditText.Text,
                Initials = resourceInitialsEditText.Text,
                Type = resourceTypeSpinner.SelectedItem.ToString(),
                Code = resourceCodeEditText.Text,
                Email = resourceEmailEditText.Text,
                Group = resourceGroupEditText.Text,
                MaterialLabel = resourceMaterialLabelEditText.Text,
                Notes = string.IsNullOrEmpty(resourceNotesEditText.Text) ? string.Empty : resource.ParentFile.GetNotesRTF(resourceNotesEditText.Text),
            };

            // Refreshes the current screen when PerformCheck returns true, and always for a new
            // resource; the dialog closes in either case.
            if (rcrh.PerformCheck(viewInputModel) || isNewResource)
                AppActivity.RefreshCurrentScreen(true);

            Dismiss();
        }

        private void SetNotesTabComponents()
        {
            resourceNameEditText3.Text = resource.Name;
            resourceNameEditText3.Enabled = editable;
            // Notes are stored as RTF and shown as plain text through MPPFile.RtfToText; null
            // notes leave the field empty.
            resourceNotesEditText.Text = resource.Notes != null ? MPPFile.RtfToText(resource.Notes) : string.Empty;
            resourceNotesEditText.Enabled = editable;
        }

        private void SetCostTabComponents()
        {
            resourceNameEditText2.Text = resource.Name;
            resourceNameEditText2.Enabled = editable;
            rootView.FindViewById<TextView>(Resource.Id.rif_costAccrual_cell).Text = resource.GetResourceFieldText(ResourceField.COSTPERIODICITY, 0, AppActivity.lang);
            rootView.FindViewById<TextView>(Resource.Id.rif_costAccrual_cell).Enabled = editable;

            if (Application.IsTablet)
            {
                // On tablets the grid is the child at index 2 of the Cost section, so that
                // layout's child order must stay fixed. Phones find it by id.
                grid = (InfoGrid)costLayout.GetChildAt(2);
            }
            else
            {
                grid = rootView.FindViewById<InfoGrid>(Resource.Id.rif_grid);
            }

            // Four columns of 0.25 each, one per header below, together filling the grid width.
            mWidths = new List<float>();
            mWidths.Add(0.25f);
            mWidths.Add(0.25f);
            mWidths.Add(0.25f);
            mWidths.Add(0.25f);

            // The overtime-rate header has its trailing colons trimmed; the other headers are used
            // as returned.
            string[] elements = {
                                    AppActivity.Internationalize("kResouceInfo_EfectiveDate"),
                                    AppActivity.Internationalize("RESOURCE_STANDARD_RATE"),
                                     AppActivity.Internationalize("RESOURCE_OVERTIME_RATE").TrimEnd(':'),
                                    AppActivity.Internationalize("RESOURCE_COST_PER_USE")
                                };

            // Holds a single data row. The effective date and cost per use stay blank, and cost
            // resources show blank rates because IsCost() empties both rate cells.
            dataset = new List<string[]>();
            dataset.Add(new string[] { "",
                                       resource.IsCost() ? string.Empty : resource.StandardRate.ToString(),
                                       resource.IsCost() ? string.Empty : resource.OvertimeRate.ToString(),
                                       ""});

            grid.CreateGrid(dataset, mWidths, elements);

            if (!Application.IsTablet)
            {
                // Measures the root view so MeasuredWidth is set. The grid then takes 75% of that
                // width, e.g. 1000 px gives 1000 − 250 = 750, plus a fixed height of 200 dp.
                rootView.Measure(0, 0);
                grid.LayoutParameters.Width = rootView.MeasuredWidth - (int)(rootView.MeasuredWidth * (25f / 100));
                grid.LayoutParameters.Height = Convertor.DpToPx(200);
            }
        }
        private void SetGeneralTabComponents()
        {
            resourceNameEditText.Text = resource.Name;
            resourceNameEditText.Enabled = editable;
            // All three name fields share one handler, and removing before adding prevents double
            // subscription. The General name is written before the handler is attached, so that
            // first write copies nothing.
            resourceNameEditText.TextChanged -= ResourceNameEditText_TextChanged;
            resourceNameEditText.TextChanged += ResourceNameEditText_TextChanged;
            resourceNameEditText2.TextChanged -= ResourceNameEditText_TextChanged;
            resourceNameEditText2.TextChanged += ResourceNameEditText_TextChanged;
            resourceNameEditText3.TextChanged -= ResourceNameEditText_TextChanged;
            resourceNameEditText3.TextChanged += ResourceNameEditText_TextChanged;
            resourceEmailEditText.Text = resource.EmailAddress;
            resourceEmailEditText.Enabled = editable;
            rootView.FindViewById<TextView>(Resource.Id.rif_windowsAccount_cell).Text = resource.WindowsUserAccount;
            rootView.FindViewById<TextView>(Resource.Id.rif_windowsAccount_cell).Enabled = editable;
            rootView.FindViewById<TextView>(Resource.Id.rif_overAlocation_cell).Text = resource.GetResourceFieldText(ResourceField.RESOURCEBOOKINGTYPE);
            rootView.FindViewById<TextView>(Resource.Id.rif_overAlocation_cell).Enabled = editable;
            rootView.FindViewById<TextView>(Resource.Id.rif_defaultAssigmentOwner_cell).Text = resource.GetResourceFieldText(ResourceField.RESOURCEASSIGNMENTOWNER);
            rootView.FindViewById<TextView>(Resource.Id.rif_defaultAssigmentOwner_cell).Enabled = editable;
            resourceInitialsEditText.Text = resource.Initials;
            resourceInitialsEditText.Enabled = editable;
            resourceGroupEditText.Text = resource.Group;
            resourceGroupEditText.Enabled = editable;
            resourceCodeEditText.Text = resource.Code;
            resourceCodeEditText.Enabled = editable;
            // Entries are Work, Material and Cost, matching indices 0, 1 and 2 in the switch
            // below. A type outside these three leaves the spinner's default selection.
            resourceTypeSpinner.Adapter = new AndroidHelper.CustomAdapter(AppActivity.GlobalContext, Android.Resource.Layout.SimpleSpinnerDropDownItem, new string[] { AppActivity.Internationalize("RESOURCE_WORK"), AppActivity.Internationalize("kFRMResSheet_Material"), AppActivity.Internationalize("RESOURCE_COST") });

            switch (resource.Type.ResourceType)
            {
                case ResourceTypes.Work:
                    resourceTypeSpinner.SetSelection(0);
                    break;
                case ResourceTypes.Material:
                    resourceTypeSpinner.SetSelection(1);
                    break;
                case ResourceTypes.Cost:
                    resourceTypeSpinner.SetSelection(2);
                    break;
            }
            resourceTypeSpinner.Enabled = editable;
            // The selection is compared by the localized Material label. Material shows the
            // resource's material label and follows editable; any other type clears and disables
            // the field.
            resourceTypeSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs args) =>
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
            // Filled here for every type; the ItemSelected handler clears it when a non-material
            // type is selected.
            resourceMaterialLabelEditText.Text = resource.MaterialLabel;
        }

        /// <summary>
        /// Copies the edited text into the other two name fields. Each write happens with the
        /// handler detached, because setting Text would otherwise raise TextChanged again and
        /// bounce between fields. For example, typing in the Cost name field updates the General
        /// and Notes fields and leaves the sender alone.
        /// </summary>
        private void ResourceNameEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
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

        /// <summary>
        /// Looks up every view field. On tablets it also marks General as the selected tab, wires
        /// tab taps to TabClick and builds tabsToViews. It must run before any method that reads
        /// these fields.
        /// </summary>
        private void InitializeComponent()
        {
            resourceGeneralTab = rootView.FindViewById<TextView>(Resource.Id.rif_TabGeneral_Btn);
            resourceCostTab = rootView.FindViewById<TextView>(Resource.Id.rif_TabCost_Btn);
            resourceNotesTab = rootView.FindViewById<TextView>(Resource.Id.rif_TabNotes_Btn);

            if (Application.IsTablet)
            {
                selectedTab = resourceGeneralTab;
                generalLayout = rootView.FindViewById<LinearLayout>(Resource.Id.rif_Tab1_General_Layout);
                costLayout = rootView.FindViewById<LinearLayout>(Resource.Id.rif_Tab2_Cost_Layout);
                notesLayout = rootView.FindViewById<LinearLayout>(Resource.Id.rif_Tab3_Notes_Layout);

                resourceGeneralTab.Click += TabClick;
                resourceCostTab.Click += TabClick;
                resourceNotesTab.Click += TabClick;

                tabsToViews = new Dictionary<string, View>();
                tabsToViews[AppActivity.Internationalize("kFRMResourceInfo_Gen")] = generalLayout;
                tabsToViews[AppActivity.Internationalize("kFRMFormViews_ListColumn_Cost")] = costLayout;
                tabsToViews[AppActivity.Internationalize("kFRMResourceInfo_Notes")] = notesLayout;
            }

            resourceNameEditText = rootView.FindViewById<EditText>(Resource.Id.rif_name_cell);
            resourceNameEditText2 = rootView.FindViewById<EditText>(Resource.Id.rif_name_cell_cost);
            resourceNameEditText3 = rootView.FindViewById<EditText>(Resource.Id.rif_name_cell_notes);
            resourceInitialsEditText = rootView.FindViewById<EditText>(Resource.Id.rif_initials_cell);
            resourceCodeEditText = rootView.FindViewById<EditText>(Resource.Id.rif_code_cell);
            resourceEmailEditText = rootView.FindViewById<EditText>(Resource.Id.rif_email_cell);
            resourceGroupEditText = rootView.FindViewById<EditText>(Resource.Id.rif_group_cell);
            resourceNotesEditText = rootView.FindViewById<EditText>(Resource.Id.rif_notes_cell);
            resourceTypeSpinner = rootView.FindViewById<Spinner>(Resource.Id.rif_type_cell);
            resourceMaterialLabelEditText = rootView.FindViewById<EditText>(Resource.Id.rif_materialLabel_cell);
        }

        private void SetLanguageForComponents()
        {
            // TrimEnd with these characters strips trailing colons and periods, so "Name:" becomes
            // "Name".
            char[] Chars = { ':', '.' };
            okButton.Text = AppActivity.Internationalize("kOK");
            cancelButton.Text = AppActivity.Internationalize("kCancel");

            TextView title = null;
            if (Application.IsTablet)
            {
                title = rootView.FindViewById<TextView>(Resource.Id.rif_title_Textview);
            }
            else
            {
                title = rootView.FindViewById<TextView>(Resource.Id.edittext_toolbar_title);
            }

            // The title reads as adding a resource when isNewResource is true, and as resource
            // info otherwise.
            title.Text = AppActivity.Internationalize(isNewResource ? "kIOSAddResource" : "kFRMResourceInfo");
            // These tab texts are the same localized strings used as tabsToViews keys, which the
            // lookup in SelectTab relies on.
            resourceGeneralTab.Text = AppActivity.Internationalize("kFRMResourceInfo_Gen");
            resourceCostTab.Text = AppActivity.Internationalize("kFRMFormViews_ListColumn_Cost");
            resourceNotesTab.Text = AppActivity.Internationalize("kFRMResourceInfo_Notes");
            rootView.FindViewById<TextView>(Resource.Id.rif_titleName).Text = AppActivity.Internationalize("kFRMResourceInfo_Name").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_titleInitials).Text = AppActivity.Internationalize("kResourceFieldColumn_Initials").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_titleEmail).Text = "Email";
            rootView.FindViewById<TextView>(Resource.Id.rif_titleGroup).Text = AppActivity.Internationalize("kSortColumn_ResourceGroup").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_titleWindowsAccount).Text = AppActivity.Internationalize("kResourceInfo_WindowsAccount").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_titleCode).Text = AppActivity.Internationalize("kSortColumn_ResourceCode").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_titleBookingType).Text = AppActivity.Internationalize("RESOURCE_BOOKING_TYPE").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_titleType).Text = AppActivity.Internationalize("kResourceFieldColumn_Type");
            rootView.FindViewById<TextView>(Resource.Id.rif_titleDefaultAssigmentOwner).Text = AppActivity.Internationalize("RESOURCE_DEFAULT_ASSIGNMENT_OWNER");
            rootView.FindViewById<TextView>(Resource.Id.rif_titleMaterialLabel).Text = AppActivity.Internationalize("kResourceFieldColumn_MaterialLabel").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_titleName2).Text = AppActivity.Internationalize("kFRMResourceInfo_Name").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_cost_accrual_title).Text = AppActivity.Internationalize("kSortColumn_ResourceAccrueAt").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_title_name3).Text = AppActivity.Internationalize("kFRMResourceInfo_Name").TrimEnd(Chars);
            rootView.FindViewById<TextView>(Resource.Id.rif_notes_title).Text = AppActivity.Internationalize("kFRMResourceInfo_Notes");
            // The type-here hint appears only when notes can be edited.
            if (editable)
                rootView.FindViewById<EditText>(Resource.Id.rif_notes_cell).Hint = AppActivity.Internationalize("kTextFieldPlaceholder_TypeHere");
            else
                rootView.FindViewById<EditText>(Resource.Id.rif_notes_cell).Hint = string.Empty;
        }

        private void TabClick(object sender, EventArgs e)
        {
            SelectTab(sender as TextView);
        }

        /// <summary>
        /// Phones show all sections at once, so this returns immediately there. On tablets it
        /// restores the previous tab's unselected look: General loses its rounded gradient, the
        /// others get bg_light. It then hides every section, highlights the new tab with white text
        /// and shows only its section.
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
                    resourceGeneralTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.kStatusBar));
                    foreach (var item in tabsToViews.Values)
                    {
                        item.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    selectedTab.SetBackgroundResource(Resource.Drawable.bg_light);
                    selectedTab.SetTextColor(ContextCompat.GetColorStateList(parentActivity, Resource.Color.kStatusBar));
                    foreach (var item in tabsToViews.Values)
                    {
                        item.Visibility = ViewStates.Gone;
                    }
                }
            }

            if (tab == resourceGeneralTab)
            {
                resourceGeneralTab.Background = ContextCompat.GetDrawable(parentActivity, Resource.Drawable.light_blue_round_gradient);
                resourceGeneralTab.SetTextColor(Color.White);
            }
            else
            {
                tab.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(parentActivity, Resource.Color.kStatusBar)));
                tab.SetTextColor(Color.White);
            }

            selectedTab = tab;
            // The lookup uses the tab's displayed text, so that text must be one of the keys.
            tabsToViews[(string)tab.Text].Visibility = ViewStates.Visible;
        }

        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Closing with back or an outside touch drops a new resource, as Cancel does.
            if (isNewResource)
            {
                AppActivity.MPPFile.undoManager.Undo();
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Releases the cost grid once the view is torn down.
            grid.Destroy();
        }
    }
}
