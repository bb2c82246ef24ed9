/*
 * Lets the user pick where the print legend goes (on every page, on a legend page, or nowhere)
 * using a spinner whose positions 0, 1 and 2 stand for those three choices. OnCreate takes the
 * page settings from the current view fragment. OnViewCreated fills the spinner and selects the
 * stored choice. SaveChanges, called by the owning dialog, writes the selected position back to
 * PrintLegend, and the settings object is changed nowhere else in this class.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using AlveTra;
using ProjectViewer_android.Classes.Views;
using ValdeTra.Mpp;
using LegType = ValdeTra.Mpp.LegendType;
using Velvario.Print;

namespace ProjectViewer_android.Classes.Printing.PageSetupDialog.Fragments
{
    public class LegendFragment : Fragment
    {
        #region Variables
        private TextView legendLabelTextView;
        private Spinner legendTypeSpinner;

        /// <summary>
        /// Page settings shared with the current view's screen control; set in OnCreate only when
        /// the current view fragment is an IPclView, so it stays null otherwise.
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
            return inflater.Inflate(Resource.Layout.PageSetupLegendsFragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            legendLabelTextView = view.FindViewById<TextView>(Resource.Id.pageSetup_legend_legendLabel);
            legendTypeSpinner = view.FindViewById<Spinner>(Resource.Id.pageSetup_legend_legendTypeSpinner);

            // Entry order must match the position numbers used in InitializeComponents and
            // SaveChanges: 0 every page, 1 legend page, 2 none.
            string[] data = {
                AppActivity.Internationalize("kFRMPageSetup_Legend_EveryPage"),
                AppActivity.Internationalize("kFRMPageSetup_Legend_LegendPage"),
                AppActivity.Internationalize("kFRMPageSetup_Legend_None")
            };
            CustomAdapter adapter = new CustomAdapter(Activity, Resource.Layout.CustomSpinnerItem, data);
            legendTypeSpinner.Adapter = adapter; 

            // Runs after the adapter is assigned, because SetSelection picks an item from the
            // adapter's list.
            InitializeComponents();
            SetLanguage();
        }

        #endregion

        #region Private Methods

        private void InitializeComponents()
        {
            // Position 2 (none) is the default, so NONE and any other PrintLegend value both
            // select the last item.
            int position = 2;
            if (advancedPrintSettings.PrintLegend == LegType.PRINT_ON_EVEY_PAGE)
            {
                position = 0;
            }
            else if (advancedPrintSettings.PrintLegend == LegType.PRINT_ON_LEGEND_PAGE)
            {
                position = 1;
            }

            legendTypeSpinner.SetSelection(position);
        }

        private void SetLanguage()
        {
            legendLabelTextView.Text = AppActivity.Internationalize("kFRMPageSetup_Legend_LegendOn");
        }

        public void SaveChanges()
        {
            // A position outside 0 to 2, such as -1 when nothing is selected, matches no case and
            // leaves PrintLegend unchanged.
            switch (legendTypeSpinner.SelectedItemPosition)
            {
                case 0: advancedPrintSettings.PrintLegend = LegType.PRINT_ON_EVEY_PAGE; break;
                case 1: advancedPrintSettings.PrintLegend = LegType.PRINT_ON_LEGEND_PAGE; break;
                case 2: advancedPrintSettings.PrintLegend = LegType.NONE; break;
            }
        }

        #endregion
    }
}
