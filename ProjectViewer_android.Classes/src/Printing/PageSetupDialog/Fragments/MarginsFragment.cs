/*
 * Shows and edits print margins and the border choice in the page setup dialog. OnCreate captures
 * the current view's page settings when that view is an IPclView. OnViewCreated then finds the
 * controls, fills the two-entry border spinner, loads the values in InitializeComponents and sets
 * the label texts. When called, SaveChanges parses the four margin texts back into the shared
 * AppActivity.PrintMargins and writes the border choice only while its spinner is enabled.
 * SaveChanges reads the controls, so it needs OnViewCreated to have run first.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using AlveTra;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using ProjectViewer_android.Classes.Views;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Printing.PageSetupDialog.Fragments
{
    /// <summary>
    /// Edits the four page margins, kept on AppActivity, and the border type, kept in the current
    /// view's page settings.
    /// </summary>
    public class MarginsFragment : Fragment
    {
        #region Variables

        private TextView _leftMarginsLabel;
        private SimpleUpAndDown _leftMarginsComp;
        private TextView _topMarginsLabel;
        private SimpleUpAndDown _topMarginsComp;
        private TextView _rightMarginsLabel;
        private SimpleUpAndDown _rightMarginsComp;
        private TextView _bottomMarginsLabel;
        private SimpleUpAndDown _bottomMarginsComp;
        private TextView _borderTypeLabel;
        private Spinner _borderTypeSpinner;

        /// <summary>
        /// Stays null when the current view fragment is not an IPclView. SaveChanges writes Borders
        /// onto the object captured here.
        /// </summary>
        private AdvancedPrintSettings advancedPrintSettings;
        #endregion

        #region Public Methods
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            IPclView pclView = AppActivity.CurrentViewFragment as IPclView;
            if (pclView != null)
            {
                advancedPrintSettings = pclView.ScreenControl.PageSettings;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself. Passing true would attach it a second time.
            return inflater.Inflate(Resource.Layout.PageSetupMarginsFragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Every control field is filled here before InitializeComponents and SetLanguage run,
            // because both of them use all of these fields.
            _leftMarginsLabel = view.FindViewById<TextView>(Resource.Id.pageSetup_margins_leftMarginsLabelTextView);
            _leftMarginsComp = view.FindViewById<SimpleUpAndDown>(Resource.Id.pageSetup_margins_leftMarginsComp);
         
            _topMarginsLabel = view.FindViewById<TextView>(Resource.Id.pageSetup_margins_topMarginsLabelTextView);
            _topMarginsComp = view.FindViewById<SimpleUpAndDown>(Resource.Id.pageSetup_margins_topMarginsComp);
            
            _rightMarginsLabel = view.FindViewById<TextView>(Resource.Id.pageSetup_margins_rightMarginsLabelTextView);
            _rightMarginsComp = view.FindViewById<SimpleUpAndDown>(Resource.Id.pageSetup_margins_rightMarginsComp);
            
            _bottomMarginsLabel = view.FindViewById<TextView>(Resource.Id.pageSetup_margins_bottomMarginsLabelTextView);
            _bottomMarginsComp = view.FindViewById<SimpleUpAndDown>(Resource.Id.pageSetup_margins_bottomMarginsComp);

            _borderTypeLabel = view.FindViewById<TextView>(Resource.Id.pageSetup_margins_borderTypeLabel);
            _borderTypeSpinner = view.FindViewById<Spinner>(Resource.Id.pageSetup_margins_borderTypeSpinner);

            // Position 0 is the first entry and position 1 the second; InitializeComponents and
            // SaveChanges rely on this order.
            string[] data = { AppActivity.Internationalize("kFRMPageSetup_Margins_EveryPage"), AppActivity.Internationalize("kFRMPageSetup_Margins_None") };
            CustomAdapter adapter = new CustomAdapter(Activity, Resource.Layout.CustomSpinnerItem, data);
            _borderTypeSpinner.Adapter = adapter; 

            // This runs after the adapter is assigned because SetSelection chooses among the
            // adapter's two entries.
            InitializeComponents();
            SetLanguage();
        }

        #endregion

        #region Private Methods

        private void InitializeComponents()
        {
            // Each margin steps by 0.25 within 0 to 5. The text is taken from the current margin
            // value.
            _leftMarginsComp.Amount = 0.25f;
            _leftMarginsComp.MinimumAmount = 0;
            _leftMarginsComp.MaximumAmount = 5;
            // ToString uses the current culture. For example, a left margin of 0.5 shows as "0.5",
            // or as "0,5" where the comma is the decimal separator. SaveChanges parses the text
            // with the same culture.
            _leftMarginsComp.Text = AppActivity.PrintMargins.Left.ToString();
            _leftMarginsComp.IsInteger = false;

            _topMarginsComp.Amount = 0.25f;
            _topMarginsComp.MinimumAmount = 0;
            _topMarginsComp.MaximumAmount = 5;
            _topMarginsComp.Text = AppActivity.PrintMargins.Top.ToString();
            _topMarginsComp.IsInteger = false;

            _rightMarginsComp.Amount = 0.25f;
            _rightMarginsComp.MinimumAmount = 0;
            _rightMarginsComp.MaximumAmount = 5;
            _rightMarginsComp.Text = AppActivity.PrintMargins.Right.ToString();
            _rightMarginsComp.IsInteger = false;

            _bottomMarginsComp.Amount = 0.25f;
            _bottomMarginsComp.MinimumAmount = 0;
            _bottomMarginsComp.MaximumAmount = 5;
            _bottomMarginsComp.Text = AppActivity.PrintMargins.Bottom.ToString();
            _bottomMarginsComp.IsInteger = false;

            // The border choice is editable only when page settings exist and support a border.
            // SaveChanges skips it otherwise, so a null advancedPrintSettings is never written.
            _borderTypeLabel.Enabled = (advancedPrintSettings != null && advancedPrintSettings.HasBorder);
            // The label and the spinner get the same condition, so both are enabled together or
            // disabled together.
            _borderTypeSpinner.Enabled = (advancedPrintSettings != null && advancedPrintSettings.HasBorder);
            // Position 1 is chosen when the borders are none or the settings are missing; anything
            // else selects position 0.
            _borderTypeSpinner.SetSelection((advancedPrintSettings == null || advancedPrintSettings.Borders == BordersType.None) ? 1 : 0);
        }

        private void SetLanguage()
        {
            _leftMarginsLabel.Text = AppActivity.Internationalize("kFRMPageSetup_Margins_Left");
            _topMarginsLabel.Text = AppActivity.Internationalize("kFRMPageSetup_Margins_Top");
            _rightMarginsLabel.Text = AppActivity.Internationalize("kFRMPageSetup_Margins_Right");
            _bottomMarginsLabel.Text = AppActivity.Internationalize("kFRMPageSetup_Margins_Bottom");
            _borderTypeLabel.Text = AppActivity.Internationalize("kFRMPageSetup_Margins_BordersAround");
        }

        /// <summary>
        /// float.Parse uses the current culture, the same culture used by the ToString calls that
        /// filled these fields.
        /// </summary>
        public void SaveChanges()
        {
            // Each text is parsed without a guard. Text that float.Parse cannot read, such as an
            // empty field, throws FormatException. The margins after it and the border are then
            // left unwritten, while the margins already parsed keep their new values.
            AppActivity.PrintMargins.Left = float.Parse(_leftMarginsComp.Text);
            AppActivity.PrintMargins.Top = float.Parse(_topMarginsComp.Text);
            AppActivity.PrintMargins.Right = float.Parse(_rightMarginsComp.Text);
            AppActivity.PrintMargins.Bottom = float.Parse(_bottomMarginsComp.Text);

            if (_borderTypeSpinner.Enabled)
            {
                // Position 0 maps to Page and any other position maps to None. Because
                // InitializeComponents selects position 0 for every Borders value except None, any
                // non-None value that was loaded is saved back as Page.
                advancedPrintSettings.Borders = (_borderTypeSpinner.SelectedItemPosition == 0) ? BordersType.Page : BordersType.None;
            }
        }

        #endregion
    }
}
