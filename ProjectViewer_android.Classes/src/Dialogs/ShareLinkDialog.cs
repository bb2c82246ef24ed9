/*
 * Shows a link in a dialog fragment with a copy-to-clipboard button and a close control, laid out
 * differently on phones and tablets. The static Show builds the fragment with the URL kept both in
 * a field and in the arguments bundle. This lets OnCreate restore the URL when the system rebuilds
 * the fragment through the parameterless constructor. OnCreateDialog picks the dialog object,
 * OnCreateView builds a ShareLinkDialogView and styles the phone window, and OnStart caps the
 * tablet window width. The nested view builds the whole layout and calls back into the fragment's
 * Dismiss when its close button is clicked.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Layouts;
using static Android.Views.ViewGroup;
using Color = Android.Graphics.Color;
using LayoutParams = Android.Views.ViewGroup.LayoutParams;
using CompatContext = ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class ShareLinkDialog : DialogFragment
    {
        // ---------- Members ----------
        private ShareLinkDialogView _rootView;
        /// <summary>
        /// Link shown and copied by the dialog; it is null after construction through the empty
        /// constructor until OnCreate reads it back from Arguments.
        /// </summary>
        private string _url;
        
        // ---------- Constructors ----------
        public ShareLinkDialog()
        {
        }

        public ShareLinkDialog(string url)
        {
            _url = url;
            // Storing the URL in Arguments as well as the field lets it survive recreation, since
            // Android restores only the bundle when it rebuilds a fragment with the parameterless
            // constructor.
            Bundle args = new Bundle();
            args.PutString("url", url);
            Arguments = args;
        }

        // ---------- Overrode Methods ----------
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The bundle is read only when the field is unset, so a fragment built with the URL
            // constructor keeps its field value; if neither holds a URL, _url stays null.
            if (_url == null && Arguments != null)
                _url = Arguments.GetString("url");
            if (AndroidHelper.Application.IsPhone)
            {
                // SetStyle has to run here, before OnCreateDialog creates the dialog, for the
                // phone style to apply.
                SetStyle(Android.App.DialogFragmentStyle.Normal, 16973833);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Passing Dismiss as the close callback lets the nested view close this fragment
            // without holding a reference to it.
            _rootView = new ShareLinkDialogView(Activity, _url, () => { Dismiss(); });

            if (AndroidHelper.Application.IsPhone)
            {
                // Drawing system bar backgrounds and clearing translucent status are both needed
                // for the status bar color set below to show.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                // Setup status bar color
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    // SetStatusBarColor exists only from Lollipop onward, hence the SDK check
                    // around it.
                    Dialog.Window.SetStatusBarColor(CompatContext.GetColor(Activity, Resource.Color.color_21444b));
                }

                // Setup background
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));

                // Setup soft input mode
                Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            }

            // On tablets the window is left untouched here; its background comes from
            // OnCreateDialog and its width from OnStart.
            return _rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();

            // With no dialog window there is nothing to size, so the tablet width logic is
            // skipped.
            if (Dialog == null)
                return;

            if (AndroidHelper.Application.IsTablet)
            {
                // Max Width
                Android.Util.DisplayMetrics displayMetrics = AppActivity.GetActivity().Resources.DisplayMetrics;
                int activityWidth = displayMetrics.WidthPixels;

                int dialogWidthAndroid = View.Resources.
                    GetDimensionPixelSize(Resource.Dimension.manage_sharelink_tablet_dialog_page_width);

                // The window takes the smaller of screen width and the tablet page dimension. For
                // example, a 1200 px screen with a 900 px dimension gives 900 px, while an 800 px
                // screen gives 800 px; height then wraps the content.
                int windowWidth = Math.Min(activityWidth, dialogWidthAndroid);

                Dialog.Window.SetLayout(windowWidth, ViewGroup.LayoutParams.WrapContent);
            }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (AndroidHelper.Application.IsTablet)
            {
                // Tablets get a TouchEventDialog with a transparent window background, so only the
                // dialog layout inside is visible. Phones use the default dialog, which
                // OnCreateView later paints white.
                TouchEventDialog dialog = new TouchEventDialog(Activity);
                // Window features must be requested before the dialog's content is set, which is
                // why this runs right after construction.
                dialog.RequestWindowFeature(1);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                return dialog;
            }
            return base.OnCreateDialog(savedInstanceState);
        }
        
        public static void Show(string url)
        {
            ShareLinkDialog shareLink = new ShareLinkDialog(url);
            // Shows on the current application activity's fragment manager under a fixed tag.
            shareLink.Show(ProjectViewer_android.Classes.AndroidHelper.Application.Activity.FragmentManager, "ShareLink Dialog");
        }
    

        // ---------- Helper Class ----------
        /// <summary>
        /// Header for Phone version
        /// </summary>
        private class PhoneDialogHeader : RelativeLayout
        {
            /// <summary>
            /// The three views are created in Initialize; private setters let the owner set texts,
            /// visibility and click handlers without replacing the views.
            /// </summary>
            public Button CloseButton { get; private set; }
            public TextView TitleTextView { get; private set; }
            public Button OkButton { get; private set; }

            public PhoneDialogHeader(Context context) : base(context)
            {
                Initialize();
            }

            private void Initialize()
            {
                SetBackgroundColor(CompatContext.GetColor(Context, Resource.Color.color_21444b));

                int paddingPx = Convertor.DpToPx(12);
                SetPadding(paddingPx, paddingPx, paddingPx, paddingPx);

                // Initialize views
                CloseButton = new Button(Context);
                TitleTextView = new TextView(Context);
                OkButton = new Button(Context);

                // Add Views
                AddView(CloseButton);
                AddView(TitleTextView);
                AddView(OkButton);

                // The cast only works after AddView, because adding a child without layout params
                // makes the RelativeLayout assign its own default params; moving these casts above
                // the AddView calls would break them.
                RelativeLayout.LayoutParams closeButtonParams = (RelativeLayout.LayoutParams)CloseButton.LayoutParameters;
                closeButtonParams.Width = LayoutParams.WrapContent;
                closeButtonParams.Height = LayoutParams.WrapContent;
                // Close sits at the left, the title in the centre and OK at the right, all
                // vertically centred inside the 12 dp padded bar.
                closeButtonParams.AddRule(LayoutRules.CenterVertical);
                closeButtonParams.AddRule(LayoutRules.AlignParentLeft);

                RelativeLayout.LayoutParams titleTextView = (RelativeLayout.LayoutParams)TitleTextView.LayoutParameters;
                titleTextView.Width = LayoutParams.WrapContent;
                titleTextView.Height = LayoutParams.WrapContent;
                titleTextView.AddRule(LayoutRules.CenterHorizontal);
                titleTextView.AddRule(LayoutRules.CenterVertical);

                RelativeLayout.LayoutParams okButtonParams = (RelativeLayout.LayoutParams)OkButton.LayoutParameters;
                okButtonParams.Width = LayoutParams.WrapContent;
                okButtonParams.Height = LayoutParams.WrapContent;
                okButtonParams.AddRule(LayoutRules.CenterVertical);
                okButtonParams.AddRule(LayoutRules.AlignParentRight);

                // Clearing the button backgrounds leaves plain white text on the header color.
                CloseButton.Background = null;
                CloseButton.SetTextColor(Color.White);
                CloseButton.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
                TitleTextView.SetTextColor(Color.White);
                TitleTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
                TitleTextView.SetTypeface(TitleTextView.Typeface, TypefaceStyle.Bold);
                OkButton.Background = null;
                OkButton.SetTextColor(Color.White);
                OkButton.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
            }
        }

        /// <summary>
        /// Share layout view
        /// </summary>
        private class ShareLinkDialogView : LinearLayout
        {
            // ---------- Properties ----------
            public System.Action OnClose;

            // ---------- Members ----------
            string _url;
            
            // ---------- Constructors ----------
            public ShareLinkDialogView(Context context, string url, System.Action onClose) : base(context)
            {
                _url = url;

                OnClose = onClose;

                // Initialize reads _url, so the field must be assigned before this call.
                Initialize();
            }

            private void Initialize()
            {
                Orientation = Android.Widget.Orientation.Vertical;
                
                // Desktop
                View view1 = CreateSection(AppActivity.Internationalize("kShareLink_ViewOnDesktop") + ":", Resource.Drawable.ic_manage_desktop_link, _url);

                LinearLayout contentLayout = new LinearLayout(Context);
                contentLayout.Orientation = Android.Widget.Orientation.Vertical;
                // Add views
                contentLayout.AddView(view1);
                
                // Setup different UI for Phone and Tablet
                if (AndroidHelper.Application.IsTablet)
                {
                    // The tablet layout puts the content and a right-aligned close button inside a
                    // titled VelvarioDialogLayout.
                    VelvarioDialogLayout view = new VelvarioDialogLayout(Context);
                    view.Title = AppActivity.Internationalize("kTeam_ShareLink");
                    
                    // Close Button
                    VelvarioButton closeButton = new VelvarioButton(Context);
                    closeButton.Text = AppActivity.Internationalize("kFile_Close");
                    closeButton.Click += CloseBtn_Click;

                    contentLayout.AddView(closeButton);
                    // The cast to LinearLayout params is valid because closeButton was just added
                    // to the LinearLayout contentLayout.
                    LinearLayout.LayoutParams closeButtonParams = (LinearLayout.LayoutParams)
                        closeButton.LayoutParameters;
                    closeButtonParams.Width = LayoutParams.WrapContent;
                    closeButtonParams.Gravity = GravityFlags.Right;
                    // The 13 dp top margin separates the close button from the section above.
                    closeButtonParams.SetMargins(0, Convertor.DpToPx(13), 0, 0);

                    view.AddView(contentLayout);
                    // The cast assumes VelvarioDialogLayout hands out RelativeLayout params on
                    // AddView; only the base width and height are then set.
                    ViewGroup.LayoutParams viewParams = (RelativeLayout.LayoutParams)contentLayout.LayoutParameters;
                    viewParams.Width = LayoutParams.MatchParent;
                    viewParams.Height = LayoutParams.WrapContent;

                    AddView(view);
                }
                else
                {
                    // Phones have no dialog frame, so the content gets 13 dp padding on every side
                    // instead.
                    contentLayout.SetPadding(
                        Convertor.DpToPx(13),
                        Convertor.DpToPx(13),
                        Convertor.DpToPx(13),
                        Convertor.DpToPx(13));

                    // A ScrollView holds only one direct child, so the header and content go into
                    // viewsContainer, which is then placed inside the ScrollView.
                    ScrollView scrollView = new ScrollView(Context);
                    AddView(scrollView);
                    ViewGroup.LayoutParams scrollViewParams = (LinearLayout.LayoutParams)scrollView.LayoutParameters;
                    scrollViewParams.Width = LayoutParams.MatchParent;
                    scrollViewParams.Height = LayoutParams.WrapContent;

                    LinearLayout viewsContainer = new LinearLayout(Context);
                    viewsContainer.Orientation = Android.Widget.Orientation.Vertical;
                    
                    
                    PhoneDialogHeader header = new PhoneDialogHeader(Context);

                    header.CloseButton.Text = AppActivity.Internationalize("kFile_Close");
                    // The phone header is shared with an OK button, but this dialog needs only
                    // Close, so OK is removed from layout.
                    header.OkButton.Visibility = ViewStates.Gone;
                    header.TitleTextView.Text = AppActivity.Internationalize("kTeam_ShareLink");
                    
                    header.CloseButton.Click += CloseBtn_Click;
                    viewsContainer.AddView(header);

                    ViewGroup.LayoutParams headerParams = (LinearLayout.LayoutParams)header.LayoutParameters;
                    headerParams.Width = LayoutParams.MatchParent;
                    headerParams.Height = LayoutParams.WrapContent;

                    viewsContainer.AddView(contentLayout);
                    ViewGroup.LayoutParams contentLayoutParams = (LinearLayout.LayoutParams)contentLayout.LayoutParameters;
                    contentLayoutParams.Width = LayoutParams.MatchParent;
                    contentLayoutParams.Height = LayoutParams.WrapContent;

                    scrollView.AddView(viewsContainer);
                    // ScrollView is a FrameLayout, so its child receives FrameLayout params.
                    ViewGroup.LayoutParams viewParams = (FrameLayout.LayoutParams)viewsContainer.LayoutParameters;
                    viewParams.Width = LayoutParams.MatchParent;
                    viewParams.Height = LayoutParams.WrapContent;
                }
            }

            private void CloseBtn_Click(object sender, EventArgs e)
            {
                // Invokes the fragment's Dismiss; nothing happens if no callback was given.
                OnClose?.Invoke();
            }

            /// <summary>
            /// Builds a vertical block of an icon and title row, the link text and a copy button.
            /// The click lambda captures url, so each section copies its own link.
            /// </summary>
            private View CreateSection(string title, int icon, string url)
            {
                LinearLayout rootView = new LinearLayout(Context)
                {
                    Orientation = Android.Widget.Orientation.Vertical
                };
                
                LinearLayout iconAndTitle = new LinearLayout(Context);
                iconAndTitle.Orientation = Android.Widget.Orientation.Horizontal;
                rootView.AddView(iconAndTitle);
                
                ImageView iconView = new ImageView(Context);
                iconView.SetImageResource(icon);
                // The icon is fixed at 60 dp square regardless of the drawable's size.
                iconAndTitle.AddView(iconView, new LinearLayout.LayoutParams(Convertor.DpToPx(60), Convertor.DpToPx(60)));
                
                TextView titleText = new TextView(Context);
                titleText.Text = title;
                iconAndTitle.AddView(titleText);
                LinearLayout.LayoutParams titleTextParams = (LinearLayout.LayoutParams)
                    titleText.LayoutParameters;
                titleTextParams.Width = LayoutParams.WrapContent;
                titleTextParams.Height = LayoutParams.WrapContent;
                titleTextParams.Gravity = GravityFlags.CenterVertical;
                // The 13 dp left margin keeps the title clear of the icon, and CenterVertical
                // aligns it with the icon's middle.
                titleTextParams.SetMargins(Convertor.DpToPx(13), 0, 0, 0);

                TextView urlText = new TextView(Context);
                urlText.Text = url;
                urlText.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
                rootView.AddView(urlText);
                LinearLayout.LayoutParams urlTextParams = (LinearLayout.LayoutParams)
                    urlText.LayoutParameters;
                urlTextParams.Width = LayoutParams.WrapContent;
                urlTextParams.Height = LayoutParams.WrapContent;
                // The link text is indented 13 dp with 8 dp above and below, setting it apart from
                // the title row and the button.
                urlTextParams.SetMargins(
                    Convertor.DpToPx(13),
                    Convertor.DpToPx(8),
                    0,
                    Convertor.DpToPx(8));
                
                VelvarioButton copyButton = new VelvarioButton(Context);
                copyButton.Text = AppActivity.Internationalize("kEdit_Copy");
                copyButton.Click += (a, b) =>
                {
                    // The clipboard is taken from the application activity rather than this view's
                    // Context.
                    ClipboardManager clipboard = (ClipboardManager) AppActivity.GetActivity().GetSystemService(Context.ClipboardService);
                    // Plain-text clip with a fixed label; its text is the url captured from the
                    // section.
                    ClipData clip = ClipData.NewPlainText("Project link", url);
                    clipboard.PrimaryClip = clip;
                    
                    Toast.MakeText(Context, "Link copied!", ToastLength.Long).Show();
                };
               
                rootView.AddView(copyButton);
            
                return rootView;
            }
        }
    }
}
