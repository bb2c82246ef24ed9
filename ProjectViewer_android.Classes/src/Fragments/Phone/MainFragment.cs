/*
 * Holds the phone main screen's choice between backstage and views content, starting at Backstage.
 * SwitchView and the left-button handler update that choice. SwitchView also passes the
 * destination view to its ViewsFragment. Both then call ShowContentFragment, as does OnResume each
 * time the fragment returns to the foreground.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage;
using ProjectViewer_android.Classes.Fragments.Phone.Content;

namespace ProjectViewer_android.Classes.Fragments.Phone
{
    public class MainFragment : Fragment
    {
        public enum ContentFragments
        {
            None,
            Backstage,
            Views
        }

        /// <summary>
        /// Both content fragments are created along with the MainFragment and kept for its
        /// lifetime.
        /// </summary>
        private BackstageFragment backstageFragment = new BackstageFragment();
        private ViewsFragment viewsFragment = new ViewsFragment();

        public ContentFragments ContentFragment { get; set; } = ContentFragments.Backstage;

        /// <summary>
        /// Static, so every MainFragment instance shares them; only code inside this class can
        /// assign them.
        /// </summary>
        public static ImageButton LeftButton { get; private set; }
        public static ImageButton RightButton { get; private set; }

        public static TextView Title { get; private set; }
        public static TextView SubTitle { get; private set; }

        public MainFragment()
        {

        }

        public override void OnResume()
        {
            base.OnResume();

            ShowContentFragment();
        }
        private void ShowContentFragment()
        {

        }

        private void LeftButton_Click(object sender, System.EventArgs e)
        {
            ContentFragment = ContentFragments.Backstage;
            ShowContentFragment();           
        }

        public void SwitchView(ViewsFragment.Views destinationView)
        {
            if (ContentFragment != ContentFragments.Views)
            {
                ContentFragment = ContentFragments.Views;
            }

            // The destination is stored even when Views was already selected, so moving between
            // views follows the same path.
            viewsFragment.CurrentView = destinationView;
            ShowContentFragment();
        }
    }
}
