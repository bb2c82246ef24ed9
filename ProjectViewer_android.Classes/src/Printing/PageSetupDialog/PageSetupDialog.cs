/*
 * Hosts the page setup dialog with margins, legend and view sections: a tabbed layout on tablets,
 * and a single page holding all sections on phones. OnCreateView picks the layout and styles the
 * window. OnViewCreated binds the labels, wires the buttons and calls SetFragments, which hides
 * sections the current view cannot use and, on phones, adds every section fragment at once. On
 * tablets SwitchToTab creates the fragment for one tab at a time and stores it in its field. OK
 * calls SaveChanges on each fragment field that is set and then dismisses; Cancel dismisses
 * without calling them.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using ProjectViewer_android.Classes.Dialogs;
using Android.Graphics.Drawables;
using ProjectViewer_android.Classes.Printing.PageSetupDialog.Fragments;
using ProjectViewer_android.Classes.Views;
using Android.App;
using ProjectViewer_android.Classes.AndroidHelper;
using AndroidX.Core.Content;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Printing.PageSetupDialog
{
    internal class PageSetupDialog : DialogFragment
    {
        #region Enums

        /// <summary>
        /// Tab identities for the tablet layout; SwitchToTab gives Margins the left-rounded
        /// highlight and View the right-rounded one.
        /// </summary>
        private enum Tabs
        {
            Margins = 0,
            Legend,
            View
        }

        #endregion

        #region Variables

        private TextView titleTextView;
        private Button cancelBtn;
        private Button okBtn;
        private TextView marginsLabelTextView;
        private TextView legendLabelTextView;
        private TextView viewLabelTextView;
        /// <summary>
        /// Section fragments stay null until created, either all at once by SetFragments on phones
        /// or per tab by SwitchToTab on tablets; OkBtn_Click skips the null ones.
        /// </summary>
        private MarginsFragment marginsFragment;
        private LegendFragment legendFragment;
        private ViewSettingsFragment viewSettingsFragment;

        #endregion

        #region Public Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Phones get a full-screen theme without a title bar; tablets keep the default style
            // and use the dialog built in OnCreateDialog.
            if (!Application.IsTablet)
            {
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view;
            if (Application.IsTablet)
            {
                view = inflater.Inflate(Resource.Layout.PageSetupTablet, container, false);
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.PageSetupPhone, container, false);
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            }

            // Lets the window draw its own status bar background and turns off translucency, so
            // the color set below is shown.
            Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

            // SetStatusBarColor exists only from API level 21, hence the version check.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.White_Blue));
            }

            // Keeps the soft keyboard hidden when the dialog first shows.
            Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);

            if (!Application.IsTablet)
            {
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));
            }

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            titleTextView = view.FindViewById<TextView>(Resource.Id.pageSetup_titleTextView);
            cancelBtn = view.FindViewById<Button>(Resource.Id.cancelBtn);
            okBtn = view.FindViewById<Button>(Resource.Id.okBtn);
            marginsLabelTextView = view.FindViewById<TextView>(Resource.Id.pageSetup_marginsLabelTextView);
            legendLabelTextView = view.FindViewById<TextView>(Resource.Id.pageSetup_legendLabelTextView);
            viewLabelTextView = view.FindViewById<TextView>(Resource.Id.pageSetup_viewLabelTextView);

            SetLanguage();
            SetCallbacks();
            // SetFragments runs before SwitchToTab because it hides the legend and view labels,
            // and SwitchToTab checks that visibility to choose the margins highlight.
            SetFragments();

            if (Application.IsTablet)
            {
                SwitchToTab(Tabs.Margins);
            }
        }

        /// <summary>
        /// Tablets get a TouchEventDialog with a transparent window, so the inflated tablet layout
        /// supplies the visible background; phones use the default dialog.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState) // Tablet Only
        {
            if (!Application.IsTablet)
            {
                return base.OnCreateDialog(savedInstanceState);
            }

            Dialog dialog = new TouchEventDialog(AppActivity.TabletActivity);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            return dialog;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Dialog is null when the fragment is not shown as a dialog, and then nothing is
            // sized.
            if (Dialog == null)
            {
                return;
            }

            if (Application.IsTablet)
            {
                var currentWidthInPixels = AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels;
                var desiredWidth = View.Resources.GetDimensionPixelSize(Resource.Dimension.dlgWidth);
                // Width is capped at the screen width: an 800 pixel screen with a 1000 pixel
                // dlgWidth gives 800, while a 1200 pixel screen gives 1000. Height wraps the
                // content.
                int actualWidth = Math.Min(currentWidthInPixels, desiredWidth);

                Dialog.Window.SetLayout(actualWidth, LinearLayout.LayoutParams.WrapContent);
            }
        }

        #endregion

        #region Private Methods

        private void EditTextFocusChange(object sender, View.FocusChangeEventArgs args)
        {
            // Hides the soft keyboard once an EditText loses focus; sender is cast directly, so it
            // must be an EditText.
            if (!args.HasFocus)
            {
                var editText = (EditText)sender;

                var inputManager = (Android.Views.InputMethods.InputMethodManager)AppActivity.GlobalContext.GetSystemService(Android.Content.Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(editText.WindowToken, 0);
            }
        }

        private void InitializeComponents()
        {
        }

        private void SetLanguage()
        {
            titleTextView.Text = AppActivity.Internationalize("kFRMPageSetup_PageSetup");
            marginsLabelTextView.Text = AppActivity.Internationalize("kFRMPageSetup_Margins");
            legendLabelTextView.Text = AppActivity.Internationalize("kFRMPageSetup_Legend");
            viewLabelTextView.Text = AppActivity.Internationalize("kFRMPageSetup_View");
        }

        private void SetCallbacks()
        {
            cancelBtn.Click -= CancelBtn_Click;
            cancelBtn.Click += CancelBtn_Click;

            okBtn.Click -= OkBtn_Click;
            okBtn.Click += OkBtn_Click;

            // The section labels act as tab buttons only on tablets; on phones they get no click
            // handler.
            if (Application.IsTablet)
            {
                marginsLabelTextView.Click -= MarginsLabelTextView_Click;
                marginsLabelTextView.Click += MarginsLabelTextView_Click;

                legendLabelTextView.Click -= LegendLabelTextView_Click;
                legendLabelTextView.Click += LegendLabelTextView_Click;

                viewLabelTextView.Click -= ViewLabelTextView_Click;
                viewLabelTextView.Click += ViewLabelTextView_Click;
            }
        }

        /// <summary>
        /// Restyles all three labels and shows a newly created fragment for the chosen tab in the
        /// shared container. Each call overwrites the field for that tab, so the field refers to
        /// the newest fragment for it, while the fields of other tabs keep whatever fragment they
        /// last held.
        /// </summary>
        private void SwitchToTab(Tabs tab)
        {
            Android.App.Fragment tabFragment = null;

            // Every label except the chosen one is reset to its unselected look: margins with no
            // background, legend and view with the white gradient.
            if (tab != Tabs.Margins)
            {
                marginsLabelTextView.Background = null;
                marginsLabelTextView.SetTextColor(ContextCompat.GetColorStateList(Activity, Resource.Color.White_Blue));
            }

            if (tab != Tabs.Legend)
            {
                legendLabelTextView.Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.Horizontal_Gradient_White);
                legendLabelTextView.SetTextColor(ContextCompat.GetColorStateList(Activity, Resource.Color.White_Blue));
            }

            if (tab != Tabs.View)
            {
                viewLabelTextView.Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.Horizontal_Gradient_White);
                viewLabelTextView.SetTextColor(ContextCompat.GetColorStateList(Activity, Resource.Color.White_Blue));
            }


            switch (tab)
            {
                case Tabs.Margins:
                    // If both other labels are hidden, margins is the only tab and gets a solid
                    // fill rather than the left-rounded gradient.
                    if (legendLabelTextView.Visibility == ViewStates.Gone && viewLabelTextView.Visibility == ViewStates.Gone)
                    {
                        marginsLabelTextView.Background = null;
                        marginsLabelTextView.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(Activity, Resource.Color.White_Blue)));
                    }
                    else
                    {
                        marginsLabelTextView.Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.Left_Rounded_Blue_Gradient);
                    }
                    marginsLabelTextView.SetTextColor(Color.White);

                    marginsFragment = new MarginsFragment();
                    tabFragment = marginsFragment;
                    break;

                case Tabs.Legend:
                    // Legend gets a solid fill, without the rounded drawables used for the margins
                    // and view tabs.
                    legendLabelTextView.SetBackgroundColor(AppActivity.GetColorFromInteger(ContextCompat.GetColor(Activity, Resource.Color.White_Blue)));
                    legendLabelTextView.SetTextColor(Color.White);

                    legendFragment = new LegendFragment();
                    tabFragment = legendFragment;
                    break;

                case Tabs.View:
                    viewLabelTextView.Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.Right_Rounded_Blue_Gradient);
                    viewLabelTextView.SetTextColor(Color.White);

                    viewSettingsFragment = new ViewSettingsFragment();
                    tabFragment = viewSettingsFragment;
                    break;
            }

            // Replace swaps out whatever fragment the container held, so only the chosen tab's
            // fragment is on screen.
            var fragmentTransaction = ChildFragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.pageSetup_fragmentContainer, tabFragment);
            fragmentTransaction.Commit();
        }

        #region EventHandlers MarginsLabelTextView ViewLabelTextView LegendLabelTextView
        private void MarginsLabelTextView_Click(object sender, EventArgs e)
        {
            SwitchToTab(Tabs.Margins);
        }

        private void ViewLabelTextView_Click(object sender, EventArgs e)
        {
            SwitchToTab(Tabs.View);
        }

        private void LegendLabelTextView_Click(object sender, EventArgs e)
        {
            SwitchToTab(Tabs.Legend);
        }
        #endregion

        #region EventHandlers Ok/Cancel

        private void OkBtn_Click(object sender, EventArgs e)
        {
            // Each set fragment writes its own part of the page settings; which ones are set
            // depends on the device and, on tablets, on the tabs opened.
            if (marginsFragment != null)
            {
                marginsFragment.SaveChanges();
            }

            if (legendFragment != null)
            {
                legendFragment.SaveChanges();
            }

            if (viewSettingsFragment != null)
            {
                viewSettingsFragment.SaveChanges();
            }

            this.Dismiss();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Closes without calling any SaveChanges, so the fragments' pending choices are not
            // written.
            this.Dismiss();
        }

        #endregion

        private void SetFragments()
        {
            // Without an IPclView, hasLegend stays false, so both the legend and view sections are
            // hidden.
            Android.App.Fragment currentFragment = AppActivity.CurrentViewFragment;
            bool hasLegend = false;
            IPclView pclView = currentFragment as IPclView;
            if (pclView != null)
            {
                hasLegend = pclView.ScreenControl.PageSettings.HasLegend;
            }

            if (Application.IsTablet)
            {
                if (!hasLegend)
                {
                    legendLabelTextView.Visibility = ViewStates.Gone;
                }

                if (pclView == null)
                {
                    viewLabelTextView.Visibility = ViewStates.Gone;
                }
            }
            else // Phone    
            {
                // On phones, all available sections are added in one transaction, each into its
                // own container; margins is always added.
                var fragmentTransaction = ChildFragmentManager.BeginTransaction();

                marginsFragment = new MarginsFragment();
                fragmentTransaction.Replace(Resource.Id.pageSetup_marginsFragment, marginsFragment);

                if (hasLegend)
                {
                    legendLabelTextView.Visibility = ViewStates.Visible;
                    legendFragment = new LegendFragment();
                    fragmentTransaction.Replace(Resource.Id.pageSetup_legendFragment, legendFragment);
                }
                else
                {
                    legendLabelTextView.Visibility = ViewStates.Gone;
                }

                if (pclView != null)
                {
                    viewLabelTextView.Visibility = ViewStates.Visible;
                    viewSettingsFragment = new ViewSettingsFragment();
                    fragmentTransaction.Replace(Resource.Id.pageSetup_viewFragment, viewSettingsFragment);
                }
                else
                {
                    viewLabelTextView.Visibility = ViewStates.Gone;
                }

                fragmentTransaction.Commit();
            }
        }

        #endregion
    }
}
