/*
 * Shows one chosen report inside a full-screen WebView on phones. Only the phone branch of
 * OnCreateView builds a view. It styles the window, turns on JavaScript and pinch zoom without
 * on-screen zoom buttons, wires Cancel and sets the texts, then passes the report and the WebView
 * to ReportUtils.GenerateReportOnCreate. On tablets OnStart sizes the window to the screen width,
 * capped at DialogFragmentWidthTablet.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Android.Content;
using Android.Views;
using Android.Graphics;

using CylaNex;
using ProjectViewer_android.Classes.Report;

namespace ProjectViewer_android.Classes.Dialogs.Report
{
    public class ReportDialog : DialogFragment
    {
        View rootView;
        WebView contentView;
        /// <summary>
        /// The report given to the constructor, rendered once the WebView exists.
        /// </summary>
        ReportBase report;
        public ReportDialog(ReportBase report)
        {
            this.report = report;
        }

        Button selectButton;
        Button cancelButton;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (!AndroidHelper.Application.IsTablet)
                SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeHoloLightDialogNoActionBar);
        }
        /// <summary>
        /// Order matters here: InitializeComponent sets cancelButton before SetLanguage uses it,
        /// and the report is generated last, after the WebView is configured.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (!AndroidHelper.Application.IsTablet)
            {
                Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));

                Dialog.Window.AddFlags(WindowManagerFlags.LayoutNoLimits);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                if ((int)Build.VERSION.SdkInt >= 21) Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(base.Activity, Resource.Color.bg));
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.White));

                rootView = inflater.Inflate(Resource.Layout.fragmentdialog_reportview, container, false);

                contentView = rootView.FindViewById<WebView>(Resource.Id.contentView);

                contentView.Settings.JavaScriptEnabled = true;
                contentView.Settings.BuiltInZoomControls = true;
                contentView.Settings.DisplayZoomControls = false;

                InitializeComponent();
                SetLanguage();

                ReportUtils.GenerateReportOnCreate(report, contentView);
            }


            return rootView;
        }
        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
                return;

            if (AndroidHelper.Application.IsTablet)
            {
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, AppActivity.GetActivity().Resources.GetDimensionPixelSize(Resource.Dimension.DialogFragmentWidthTablet));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }
        /// <summary>
        /// Only the phone layout has these buttons: Select is hidden and Cancel dismisses the
        /// dialog.
        /// </summary>
        void InitializeComponent()
        {
            if (!AndroidHelper.Application.IsTablet)
            {
                selectButton = rootView.FindViewById<Button>(Resource.Id.button_Select_normal);
                selectButton.Visibility = ViewStates.Gone;
                cancelButton = rootView.FindViewById<Button>(Resource.Id.button_Cancel_normal);
                cancelButton.Click += CancelButtonClick;
            }
        }
        void CancelButtonClick(object sender, EventArgs e)
        {
            Dismiss();
        }
        public void SetLanguage()
        {
            if (!AndroidHelper.Application.IsTablet)
            {
                rootView.FindViewById<TextView>(Resource.Id.dialog_header).Text = AppActivity.Internationalize("kView_Reports");
                cancelButton.Text = AppActivity.Internationalize("kCancel");
            }
        }
    }
}
