/*
 * Presents a share-link dialog: a section with an icon, a title, the link text and a Copy button
 * that puts the link on the clipboard, plus a Close control that dismisses the dialog. The static
 * Show creates the fragment, which keeps the URL in its arguments bundle so a recreated instance
 * can read it back in OnCreate. Phones get a full-window style, a colored status bar and a header
 * bar inside a scroll view. Tablets get a TouchEventDialog whose width is capped in OnStart, with
 * the content wrapped in a VelvarioDialogLayout. All views are built in code by the nested
 * ShareLinkDialogView, whose close callback calls Dismiss.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Layouts;
using System;
using Application = ProjectViewer_android.Classes.AndroidHelper.Application;

namespace ProjectViewer_android.Classes.Dialogs
{
    public class ShareLinkDialog : DialogFragment
    {
        /// <summary>
        /// Built fresh on each OnCreateView and returned as the whole content view.
        /// </summary>
        private ShareLinkDialogView _rootView;

        /// <summary>
        /// Set by the URL constructor and restored from Arguments in OnCreate.
        /// </summary>
        private string _url;

        public ShareLinkDialog()
        {
        }

        /// <summary>
        /// Stores the URL both in the field and in Arguments. The system recreates fragments
        /// through the parameterless constructor and restores Arguments, so the bundle is the copy
        /// that survives recreation.
        /// </summary>
        public ShareLinkDialog(string url)
        {
            _url = url;
            Bundle args = new Bundle();
            args.PutString("url", url);
            Arguments = args;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The bundle value wins. The field is only the fallback when Arguments is null or
            // holds no "url" entry.
            _url = Arguments?.GetString("url") ?? _url;

            if (Application.IsPhone)
            {
                // SetStyle must run here, before OnCreateDialog builds the dialog, for the style
                // to take effect. Tablets keep the default style.
                SetStyle(DialogFragmentStyle.Normal, 16973833);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The callback closes the fragment when the view's Close control is tapped.
            _rootView = new ShareLinkDialogView(Activity, _url, () =>
            {
                Dismiss();
            });

            if (Application.IsPhone)
            {
                // DrawsSystemBarBackgrounds lets the window paint the status bar itself.
                // TranslucentStatus must be cleared for the color set below to show.
                Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                // change status bar color
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    // SetStatusBarColor exists only from API 21, which is why the version check is
                    // there. Older devices keep the theme's status bar.
                    Dialog.Window.SetStatusBarColor(Compatibility.Context.GetColor(Activity, Resource.Color.colorPrimaryDark));
                }

                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.White));
                // Keeps the soft keyboard closed when the dialog opens.
                Dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            }

            return _rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();

            // Dialog is null when the fragment is not shown as a dialog, and the window calls
            // below would then fail.
            if (Dialog == null)
                return;

            if (Application.IsTablet)
            {
                // The width is the smaller of the screen width and max_dialog_width. For example,
                // a 1200 px screen with an 800 px limit gives 800, and a 600 px screen gives 600.
                // The height follows the content.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.max_dialog_width));
                Dialog.Window.SetLayout(width, WindowManagerLayoutParams.WrapContent);
            }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (Application.IsTablet)
            {
                // Tablets use a bare TouchEventDialog with no title and a transparent window, so
                // only the VelvarioDialogLayout built in ShareLinkDialogView is visible. Phones
                // get the base dialog with the style chosen in OnCreate.
                TouchEventDialog dialog = new TouchEventDialog(Activity);
                dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                return dialog;
            }

            return base.OnCreateDialog(savedInstanceState);
        }

        public static void Show(string url)
        {
            // Uses the activity held by Application, and the tag names this fragment in its
            // FragmentManager.
            new ShareLinkDialog(url).Show(Application.Activity.FragmentManager, "ShareLink Dialog");
        }

        /// <summary>
        /// A bar with a close button at the left, a centered bold title and an OK button at the
        /// right, all in white 15 sp text on the dark primary color. Callers set the texts,
        /// visibility and click handlers.
        /// </summary>
        private class PhoneDialogHeader : RelativeLayout
        {
            public Button CloseButton { get; private set; }
            public TextView TitleTextView { get; private set; }
            public Button OkButton { get; private set; }

            public PhoneDialogHeader(Context context) : base(context)
            {
                Initialize();
            }

            private void Initialize()
            {
                SetBackgroundColor(Compatibility.Context.GetColor(Context, Resource.Color.colorPrimaryDark));
                SetPadding(Convertor.DpToPx(12), Convertor.DpToPx(12), Convertor.DpToPx(12), Convertor.DpToPx(12));

                CloseButton = new Button(Context);
                TitleTextView = new TextView(Context);
                OkButton = new Button(Context);

                AddView(CloseButton);
                AddView(TitleTextView);
                AddView(OkButton);

                // set layoutparams
                RelativeLayout.LayoutParams closeParams = (RelativeLayout.LayoutParams)CloseButton.LayoutParameters;
                closeParams.Width = LayoutParams.WrapContent;
                closeParams.Height = LayoutParams.WrapContent;
                closeParams.AddRule(LayoutRules.CenterVertical);
                closeParams.AddRule(LayoutRules.AlignParentLeft);

                RelativeLayout.LayoutParams titleParams = (RelativeLayout.LayoutParams)TitleTextView.LayoutParameters;
                titleParams.Width = LayoutParams.WrapContent;
                titleParams.Height = LayoutParams.WrapContent;
                titleParams.AddRule(LayoutRules.CenterHorizontal);
                titleParams.AddRule(LayoutRules.CenterVertical);

                RelativeLayout.LayoutParams okParams = (RelativeLayout.LayoutParams)OkButton.LayoutParameters;
                okParams.Width = LayoutParams.WrapContent;
                okParams.Height = LayoutParams.WrapContent;
                okParams.AddRule(LayoutRules.CenterVertical);
                okParams.AddRule(LayoutRules.AlignParentRight);

                // stylize
                CloseButton.Background = null;
                CloseButton.SetTextColor(Color.White);
                CloseButton.SetTextSize(Android.Util.ComplexUnitType.Sp, 15f);

                TitleTextView.SetTextColor(Color.White);
                TitleTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 15f);
                TitleTextView.SetTypeface(TitleTextView.Typeface, TypefaceStyle.Bold);

                // With no background, both buttons show as plain white text on the bar.
                OkButton.Background = null;
                OkButton.SetTextColor(Color.White);
                OkButton.SetTextSize(Android.Util.ComplexUnitType.Sp, 15f);

            }
        }

        /// <summary>
        /// Content view of the dialog. It builds the link section and then wraps it one way for
        /// tablets and another way for phones.
        /// </summary>
        private class ShareLinkDialogView : LinearLayout
        {
            private string _url;
            /// <summary>
            /// Public field called by CloseBtn_Click when it is not null.
            /// </summary>
            public Action OnClose;

            public ShareLinkDialogView(Context context, string url, Action onClose) : base(context)
            {
                _url = url;
                OnClose = onClose;

                Initialize();
            }

            private void Initialize()
            {
                Orientation = Orientation.Vertical;
                // Only one section is built. Its title ends with a colon and its link is the
                // dialog URL.
                View shareDeskSection = CreateSection(AppActivity.Internationalize("kShareLink_ViewOnDesktop") + ":", Resource.Drawable.teamDesktopIcon, _url);


                LinearLayout scrollablePart = new LinearLayout(Context);
                scrollablePart.Orientation = Orientation.Vertical;

                scrollablePart.AddView(shareDeskSection);

                if (Application.IsTablet)
                {
                    // On tablets, the section and a right-aligned Close button sit in a
                    // VelvarioDialogLayout that carries the title. This branch has no scroll view.
                    VelvarioDialogLayout layout = new VelvarioDialogLayout(Context);
                    layout.Title = AppActivity.Internationalize("kTeam_ShareLink");

                    VelvarioButton cancelButton = new VelvarioButton(Context);
                    cancelButton.Text = AppActivity.Internationalize("kFile_Close");
                    cancelButton.Click += CloseBtn_Click;

                    scrollablePart.AddView(cancelButton);

                    // LayoutParameters is read after AddView, once scrollablePart has supplied
                    // LinearLayout parameters for the button.
                    LinearLayout.LayoutParams btnParams = (LinearLayout.LayoutParams)cancelButton.LayoutParameters;
                    btnParams.Width = LayoutParams.WrapContent;
                    btnParams.Gravity = GravityFlags.Right;
                    btnParams.SetMargins(0, Convertor.DpToPx(13), 0, 0);

                    layout.AddView(scrollablePart);

                    // VelvarioDialogLayout is cast as a RelativeLayout here, so the parameters it
                    // gives its children must be RelativeLayout parameters.
                    RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)scrollablePart.LayoutParameters;
                    layoutParams.Width = LayoutParams.MatchParent;
                    layoutParams.Height = LayoutParams.WrapContent;

                    AddView(layout);
                }
                else
                {
                    // On phones, 13 dp of padding surrounds the section, and one ScrollView holds
                    // both the header and the section, so they scroll together.
                    scrollablePart.SetPadding(Convertor.DpToPx(13), Convertor.DpToPx(13), Convertor.DpToPx(13), Convertor.DpToPx(13));

                    ScrollView scrollView = new ScrollView(Context);

                    AddView(scrollView);
                    
                    // Inside this LinearLayout subclass, LayoutParams resolves to
                    // LinearLayout.LayoutParams, the type this view gives its children.
                    LayoutParams scrollViewParams = (LayoutParams)scrollView.LayoutParameters;
                    scrollViewParams.Width = LayoutParams.MatchParent;
                    scrollViewParams.Height = LayoutParams.WrapContent;

                    LinearLayout contentContainer = new LinearLayout(Context);
                    contentContainer.Orientation = Orientation.Vertical;

                    PhoneDialogHeader header = new PhoneDialogHeader(Context);
                    header.CloseButton.Text = AppActivity.Internationalize("kFile_Close");
                    // The header's OK button is hidden, which leaves Close as the only action.
                    header.OkButton.Visibility = ViewStates.Gone;
                    header.TitleTextView.Text = AppActivity.Internationalize("kTeam_ShareLink");
                    header.CloseButton.Click += CloseBtn_Click;

                    contentContainer.AddView(header);

                    LinearLayout.LayoutParams headerParams = (LinearLayout.LayoutParams)header.LayoutParameters;
                    headerParams.Width = LayoutParams.MatchParent;
                    headerParams.Height = LayoutParams.WrapContent;

                    contentContainer.AddView(scrollablePart);

                    LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)scrollablePart.LayoutParameters;
                    layoutParams.Width = LayoutParams.MatchParent;
                    layoutParams.Height = LayoutParams.WrapContent;

                    scrollView.AddView(contentContainer);

                    // ScrollView derives from FrameLayout, so its child receives
                    // FrameLayout.LayoutParams.
                    FrameLayout.LayoutParams contentParams = (FrameLayout.LayoutParams)contentContainer.LayoutParameters;
                    contentParams.Width = LayoutParams.MatchParent;
                    contentParams.Height = LayoutParams.WrapContent;

                }
            }

            private void CloseBtn_Click(object sender, EventArgs e)
            {
                // Does nothing when OnClose is null.
                OnClose?.Invoke();
            }

            /// <summary>
            /// Builds a vertical block: a row with a 60 dp icon and the title, then the link text,
            /// then a Copy button. The Copy handler captures url, so the copied text is fixed when
            /// the section is built.
            /// </summary>
            private View CreateSection(string title, int icon, string url)
            {
                LinearLayout mainlayout = new LinearLayout(Context);
                mainlayout.Orientation = Orientation.Vertical;

                LinearLayout headerLayout = new LinearLayout(Context);
                headerLayout.Orientation = Orientation.Horizontal;

                mainlayout.AddView(headerLayout);

                ImageView headerIcon = new ImageView(Context);
                headerIcon.SetImageResource(icon);

                headerLayout.AddView(headerIcon, new LinearLayout.LayoutParams(Convertor.DpToPx(60), Convertor.DpToPx(60)));

                TextView headerTitle = new TextView(Context);
                headerTitle.Text = title;

                headerLayout.AddView(headerTitle);

                LinearLayout.LayoutParams headerTitleParams = (LinearLayout.LayoutParams)headerTitle.LayoutParameters;
                headerTitleParams.Width = LinearLayout.LayoutParams.WrapContent;
                headerTitleParams.Height = LinearLayout.LayoutParams.WrapContent;
                headerTitleParams.Gravity = GravityFlags.CenterVertical;
                headerTitleParams.SetMargins(Convertor.DpToPx(13), 0, 0, 0);

                TextView linkTextView = new TextView(Context);
                linkTextView.Text = url;
                linkTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 14f);
               
                mainlayout.AddView(linkTextView);

                LinearLayout.LayoutParams linkTextViewParams = (LinearLayout.LayoutParams)linkTextView.LayoutParameters;
                linkTextViewParams.Width = LinearLayout.LayoutParams.WrapContent;
                linkTextViewParams.Height = LinearLayout.LayoutParams.WrapContent;
                linkTextViewParams.SetMargins(Convertor.DpToPx(13), Convertor.DpToPx(8), 0, Convertor.DpToPx(8));

                VelvarioButton copyBtn = new VelvarioButton(Context);
                copyBtn.Text = AppActivity.Internationalize("kEdit_Copy");
                copyBtn.Click += (a, b) =>
                {
                    // Puts the URL on the primary clipboard as plain text labeled "Project link",
                    // replacing what was there, then confirms with a toast.
                    ClipboardManager clipboard = (ClipboardManager)AppActivity.GetActivity().GetSystemService(Context.ClipboardService);
                    ClipData clip = ClipData.NewPlainText("Project link", url);
                    clipboard.PrimaryClip = clip;

                    Toast.MakeText(Context, "Link copied!", ToastLength.Long).Show();
                };

                mainlayout.AddView(copyBtn);

                return mainlayout;
            }
        }
    }
}
