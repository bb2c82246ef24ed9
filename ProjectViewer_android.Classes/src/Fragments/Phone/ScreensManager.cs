/*
 * Process-wide singleton that swaps the phone's top-level screen inside
 * MainActivityContent_FrameLayout between the loading fragment and the main fragment. Activity
 * must be assigned before any Show method, since every transaction goes through its
 * FragmentManager. ScreenFragment records the last requested screen, so ShowBackstage and ShowView
 * only replace the frame when Main is not already current. They then tell MainFragment which
 * content to show. The fragment instances are created once and reused on every replacement.
 */
using Android.App;

namespace ProjectViewer_android.Classes.Fragments.Phone
{
    public sealed class ScreensManager
    {
        public enum ScreenFragments
        {
            None,
            Loading,
            Main
        }

        /// <summary>
        /// volatile makes another thread see the fully constructed instance after the unlocked null
        /// check.
        /// </summary>
        private static volatile ScreensManager instance = null;
        private static object syncRoot = new object();

        private LoadingFragment loadingFragment = new LoadingFragment();
        private ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage.BackstageFragment backstageFragment = new ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage.BackstageFragment();
        private ProjectViewer_android.Classes.Fragments.Phone.MainFragment mainFragment = new ProjectViewer_android.Classes.Fragments.Phone.MainFragment();

        private ScreensManager()
        {
        }

        public static ScreensManager Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists.
                // The inner check stops two threads that both passed the outer one from creating
                // two instances.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ScreensManager();
                        }
                    }
                }

                return instance;
            }
        }

        public Activity Activity { get; set; }
        public FragmentManager FragmentManager
        {
            get
            {
                if (Activity == null)
                {
                    // Fails with a descriptive message instead of a bare null dereference on
                    // Activity.
                    throw new System.NullReferenceException("Activity is null");
                }

                return Activity.FragmentManager;
            }
        }

        public ScreenFragments ScreenFragment { get; set; }
        public LoadingFragment LoadingScreen { get { return loadingFragment; } }

        public void ShowLoading()
        {
            // Unlike the main-screen paths, a replacement is committed even when Loading is
            // already current.
            if (ScreenFragment != ScreenFragments.Loading)
            {
                ScreenFragment = ScreenFragments.Loading;
            }

            FragmentTransaction fragmentTransaction = this.FragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.MainActivityContent_FrameLayout, loadingFragment);
            // Commit only schedules the transaction; the frame changes when the activity's main
            // thread runs it.
            fragmentTransaction.Commit();
        }

        public void ShowMainScreen()
        {
            FragmentTransaction fragmentTransaction = this.FragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.MainActivityContent_FrameLayout, mainFragment);
            fragmentTransaction.Commit();
        }

        public void ShowBackstage()
        {
            // Skipping the replace when Main is current avoids a redundant transaction. If
            // ScreenFragment was set to Main from outside, no replace happens here.
            if (ScreenFragment != ScreenFragments.Main)
            {
                ScreenFragment = ScreenFragments.Main;
                ShowMainScreen();
            }

            mainFragment.ContentFragment = MainFragment.ContentFragments.Backstage;
        }

        public void ShowView(ProjectViewer_android.Classes.Fragments.Phone.Content.ViewsFragment.Views view)
        {
            if (ScreenFragment != ScreenFragments.Main)
            {
                ScreenFragment = ScreenFragments.Main;
                ShowMainScreen();
            }

            // SwitchView assigns Views again and also stores the destination view.
            mainFragment.ContentFragment = MainFragment.ContentFragments.Views;
            mainFragment.SwitchView(view);
        }
    }
}
