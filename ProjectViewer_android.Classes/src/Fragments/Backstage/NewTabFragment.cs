/*
 * Builds the backstage "New" tab: a fragment whose content sits in a LockableLayout tied to the
 * CompleteEditor license mode and holds a scrolling, wrapping grid of tiles. Each tile pairs an
 * icon with a localized caption, and tapping it runs an action wrapped in
 * ProjectFile.SaveConfirmationDialog before the current project is replaced. The actions load a
 * bundled blank project picked by the current language, open the system document picker for an
 * existing file, or open one of twelve named templates through AppActivity.OpenTemplate. On
 * resume, tablets in universal mode recolor the sign-in bar according to the layout's lock state.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Com.Google.Android.Flexbox;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Utils;
using ProjectViewer_android.Classes.Views;

namespace ProjectViewer_android.Classes.Fragments.Backstage
{
    /// <summary>
    /// Tab for new file
    /// </summary>
    public class NewTabFragment : Fragment
    {
        /// <summary>
        /// Set in OnCreateView and read in OnResume, so OnResume relies on the view having been
        /// created first.
        /// </summary>
        private LockableLayout rootLayout;

        private static NewTabFragment _instance;
        /// <summary>
        /// The getter creates the fragment on first access and returns that same object on every
        /// later access.
        /// </summary>
        public static NewTabFragment Instance
        {
            get
            {
                if (_instance == null) _instance = new NewTabFragment();
                return _instance;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Wraps the tab content in a LockableLayout bound to the CompleteEditor license mode;
            // OnResume later reads its Locked flag.
            rootLayout = new LockableLayout(Activity, LicenseManager.LicenseModes.CompleteEditor);

            // A new NewFileView is built each time the view is created, so every tile and click
            // handler is rebuilt too.
            var View = new NewFileView(Activity);
            rootLayout.AddView(View);

            return rootLayout;
        }

        public override void OnResume()
        {
            System.GC.Collect();
            base.OnResume();
            // The sign-in bar is recolored only on tablets in universal mode: white when the
            // layout is locked, black otherwise. The null-conditional calls do nothing if no
            // SignInTopView exists.
            if (AndroidHelper.Application.IsTablet && AppActivity.IsUniversal)
            {
                if (rootLayout.Locked)
                {
                    TabletMainActivity.SignInTopView?.SetColor(Color.White);
                }
                else
                {
                    TabletMainActivity.SignInTopView?.SetColor(Color.Black);
                }
            }
        }

        /// <summary>
        /// View for opening a file
        /// </summary>
        private class NewFileView : BackstageTabView
        {
            /// <summary>
            /// Holds the tiles; the scroll view wraps it so the grid can scroll vertically when the
            /// rows outgrow the screen.
            /// </summary>
            FlexboxLayout flexboxLayout;
            ScrollView scrollView;

            /// <summary>
            /// The base receives a placeholder title, which is replaced at once by the localized
            /// "kFile_New" text.
            /// </summary>
            public NewFileView(Context context) : base(context, "Title")
            {
                Title = AppActivity.Internationalize("kFile_New");

                scrollView = new ScrollView(context);
                // Only the left edge gets padding (20 dp); the other edges stay at zero.
                scrollView.SetPadding(Convertor.DpToPx(20), 0, 0, 0);
                flexboxLayout = new FlexboxLayout(context);
                // Wrapping lets tiles flow onto new rows. Each tile is 200 dp of content plus 15
                // dp padding per side, 230 dp in all, so a row holds as many 230 dp tiles as its
                // width allows.
                flexboxLayout.FlexWrap = FlexWrap.Wrap;
                scrollView.AddView(flexboxLayout, new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent));

                AddView(scrollView, new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent));

                // The blank project is a bundled asset whose name comes from the lowercased short
                // language code. For example, "EN" gives "InitResources/starten.dat", opened for
                // streaming and loaded under the name "Project1".
                AddItem(AppActivity.Internationalize("kFile_New_Blank"), Resource.Drawable.Blank, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.LoadFile(Context.Assets.Open(string.Format("InitResources/start{0}.dat", AppActivity.lang.ShortLanguage.ToLower()), Android.Content.Res.Access.Streaming), "Project1", null, true, false, null, false);
                    });

                });
                AddItem(AppActivity.Internationalize("kFile_New_Existing"), Resource.Drawable.BrowseLocations, delegate
                {
                    // The callback is stored before OpenFromExternalStorage is called, so it is
                    // already in place whenever AppActivity runs it.
                    AppActivity.OnPermissionCallback = () =>
                    {
                        ProjectFile.SaveConfirmationDialog(() =>
                        {
                            var intent = new Intent(Intent.ActionOpenDocument);
                            intent.SetType("*/*"); //the type of data you want to open  (you could specify vnd.android.cursor.dir/* as well)
                            intent.AddFlags(ActivityFlags.GrantPersistableUriPermission);
                            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                            intent.AddCategory(Intent.CategoryOpenable);
                            try
                            {
                                // The picker's result comes back to the activity with request code
                                // 230294, which the activity's result handling must match to
                                // recognise it.
                                AppActivity.GetActivity().StartActivityForResult(Intent.CreateChooser(intent, "Select mpp file"), 230294);
                            }
                            catch
                            {
                                // Any exception from starting the chooser ends here and only shows
                                // a short toast; nothing else is retried or reported.
                                Toast.MakeText(Context, "Please install a File Manager.", ToastLength.Short).Show();
                            }
                        });
                    };
                    AppActivity.OpenFromExternalStorage();
                });
                // Each template tile passes the asset's file name and a display name equal to that
                // file name without ".mpp". Tiles appear in the order they are added here.
                AddItem(AppActivity.Internationalize("kFile_New_Template"), Resource.Drawable.Template_1, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Commercial Construction.mpp", "Commercial Construction");
                    });
                });
                AddItem(AppActivity.Internationalize("kFile_New_Template2"), Resource.Drawable.Template_1_a, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Annual Report Preparation.mpp", "Annual Report Preparation");
                    });
                });
                AddItem(AppActivity.Internationalize("kFile_New_Template3"), Resource.Drawable.Template_2, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Customer Service.mpp", "Customer Service");
                    });
                });
                AddItem(AppActivity.Internationalize("kFile_New_Template4"), Resource.Drawable.Template_3, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Market Research Schedule.mpp", "Market Research Schedule");
                    });
                });
                AddItem(AppActivity.Internationalize("kFile_New_Template5"), Resource.Drawable.Template_Merger_also_1, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Merger or Acquisition Evaluation.mpp", "Merger or Acquisition Evaluation");
                    });
                });
                AddItem(AppActivity.Internationalize("kFile_New_Template6"), Resource.Drawable.Template_14, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("New Business Plan.mpp", "New Business Plan");
                    });
                });

                AddItem(AppActivity.Internationalize("kFile_New_Template7"), Resource.Drawable.Template_17, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Software Development Plan.mpp", "Software Development Plan");
                    });
                });

                AddItem(AppActivity.Internationalize("kFile_New_Template8"), Resource.Drawable.Template_20, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Training rollout initiative and plan.mpp", "Training rollout initiative and plan");
                    });
                });

                AddItem(AppActivity.Internationalize("kFile_New_Template9"), Resource.Drawable.Template_12, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Project management institute process.mpp", "Project management institute process");
                    });
                });

                AddItem(AppActivity.Internationalize("kFile_New_Template10"), Resource.Drawable.Template_22, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Stage-Gate Process.mpp", "Stage-Gate Process");
                    });
                });

                AddItem(AppActivity.Internationalize("kFile_New_Template11"), Resource.Drawable.Template_19, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("Residential Construction.mpp", "Residential Construction");
                    });
                });

                AddItem(AppActivity.Internationalize("kFile_New_Template12"), Resource.Drawable.Template_15, delegate
                {
                    ProjectFile.SaveConfirmationDialog(() =>
                    {
                        AppActivity.OpenTemplate("New PMO.mpp", "New PMO");
                    });
                });

            }

            /// <summary>
            /// Builds one vertical tile with 15 dp padding on every side. Its icon and caption
            /// share a fixed 200 dp width, and the tile is added to the flexbox in call order.
            /// Clicks run the given action.
            /// </summary>
            private void AddItem(string title, int icon, Action onClick)
            {
                LinearLayout layout = new LinearLayout(Context);
                layout.Orientation = Orientation.Vertical;
                layout.SetGravity(GravityFlags.CenterHorizontal);
                layout.SetPadding(Convertor.DpToPx(15), Convertor.DpToPx(15), Convertor.DpToPx(15), Convertor.DpToPx(15));

                var parms = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                layout.LayoutParameters = parms;

                // The icon is looked up from the drawable resource id through ContextCompat, which
                // works across API levels.
                var drawable = ContextCompat.GetDrawable(Context, icon);
                var icn = new ImageView(Context);
                icn.SetImageDrawable(drawable);
                // With AdjustViewBounds and a wrap-content height, the image height follows the
                // drawable's aspect ratio at the fixed 200 dp width.
                icn.SetScaleType(ImageView.ScaleType.CenterCrop);
                icn.SetAdjustViewBounds(true);

                var ttl = new TextView(Context);
                ttl.Text = title;
                // The caption is centered within the same 200 dp width as the icon, so longer
                // titles wrap under the image instead of widening the tile.
                ttl.Gravity = GravityFlags.CenterHorizontal;

                layout.AddView(icn, new LinearLayout.LayoutParams(Convertor.DpToPx(200), LinearLayout.LayoutParams.WrapContent));
                layout.AddView(ttl, new LinearLayout.LayoutParams(Convertor.DpToPx(200), LinearLayout.LayoutParams.WrapContent));

                // The whole tile is the click target, not just the icon. A null action is
                // tolerated and does nothing.
                layout.Clickable = true;
                layout.Click += delegate { onClick?.Invoke(); };

                flexboxLayout.AddView(layout);
            }
        }
    }
}
