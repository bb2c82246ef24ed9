/*
 * Offers Setup and Clear buttons for choosing which views are printed, and hands the selection
 * work to a ViewSettinsHelper built for the current view fragment. OnViewCreated creates the
 * helper and wires the buttons. SaveChanges, called by the owning dialog, reads four view indices
 * from the helper and passes them to the page settings as two top and two bottom views.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using ProjectViewer_android.Classes.Layouts;
using ProjectViewer_android.Classes.Views;
using Android.Content.PM;
using Android.Views.InputMethods;

namespace ProjectViewer_android.Classes.Printing.PageSetupDialog.Fragments
{
    public class ViewSettingsFragment : Fragment
    {
        #region Variables

        private ViewSettinsHelper viewSettinsHelper;
        private Button setupButton;
        private Button clearButton;

        #endregion

        #region Public Methods
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.PageSetupViewSettingsFragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            setupButton = view.FindViewById<Button>(Resource.Id.pageSetup_view_setup);
            clearButton = view.FindViewById<Button>(Resource.Id.pageSetup_view_clear);

            // Casts the current view fragment directly, so it must be an IPclView here; the dialog
            // only adds or shows this section when the current view fragment is one.
            viewSettinsHelper = new ViewSettinsHelper((IPclView)AppActivity.CurrentViewFragment, 2);

            SetLanguage();
            SetCallbacks();
        }

        public void SaveChanges()
        {
            // Helper slots 1 and 2 become the top views and slots 3 and 4 the bottom views, each
            // array keeping slot order.
            int[] topViews = new int[] { viewSettinsHelper.GetViewIndex(1), viewSettinsHelper.GetViewIndex(2) };
            int[] bottomViews = new int[] { viewSettinsHelper.GetViewIndex(3), viewSettinsHelper.GetViewIndex(4) };

            ((IPclView)AppActivity.CurrentViewFragment).ScreenControl.PageSettings.SetupPrintViews(4, topViews, bottomViews);
        }

        #endregion

        #region Private Methods
        private void SetLanguage()
        {
            setupButton.Text = AppActivity.Internationalize("kFRMPageSetup_View_Setup");
            clearButton.Text = AppActivity.Internationalize("kFRMPageSetup_View_Clear");
        }

        private void SetCallbacks()
        {
            // Removing before adding keeps a single subscription if this runs again for the same
            // button instance.
            setupButton.Click -= SetupButton_Click;
            setupButton.Click += SetupButton_Click;

            clearButton.Click -= ClearButton_Click;
            clearButton.Click += ClearButton_Click;
        }

        #region EventHandlers

        private void SetupButton_Click(object sender, EventArgs e)
        {
            BroadcastSetupOrientation.NotifyPageSetupChange = false;
            viewSettinsHelper.StartSelectingActivity();
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            viewSettinsHelper.ClearSelection();
        }

        #endregion
        #endregion
    }
}
