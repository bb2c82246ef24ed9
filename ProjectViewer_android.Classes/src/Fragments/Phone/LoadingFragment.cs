/*
 * Loading screen showing an app logo and a status message. The message is kept in a field so that
 * SetMessage works both before and after the view exists: OnCreateView copies the stored text into
 * the TextView, and later calls update the TextView directly. OnViewCreated picks the logo and, on
 * universal tablet builds, hides the sign-in top view.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ProjectViewer_android.Classes.Fragments.Phone
{
    public class LoadingFragment : Fragment
    {
        private string message;
        private TextView messageTextView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = inflater.Inflate(Resource.Layout.LoadingFragmentLayout, container, false);

            messageTextView = root.FindViewById<TextView>(Resource.Id.Message_TextView);
            // A message set before the view was created is applied here.
            messageTextView.Text = message;

            return root;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.Applogo_ImageView);

            // Precedence: a non-universal viewer build first, then the Plan 365 flag, then the
            // viewer flag. If none matches, the layout's default image is kept.
            if (!AppActivity.IsUniversal && AppActivity.IsProjectViewer)
            {
                imageView.SetImageResource(Resource.Drawable.applogo);               
            }
            else if (AppActivity.IsProjectPlan365)
            {
                imageView.SetImageResource(Resource.Drawable.ProjectPlan365AppLogo);
            }
            else if (AppActivity.IsProjectViewer)
            {
                imageView.SetImageResource(Resource.Drawable.projectViewerAppLogo);
            }

            // The null-conditional call skips hiding when SignInTopView has not been created.
            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet && AppActivity.IsUniversal)
                TabletMainActivity.SignInTopView?.Hide();
        }

        public void SetMessage(string message)
        {
            this.message = message;
            // messageTextView stays null until OnCreateView runs. Until then only the field is
            // updated, and OnCreateView applies it later.
            if (messageTextView != null)
            {
                messageTextView.Text = message;
            }
        }
    }
}
