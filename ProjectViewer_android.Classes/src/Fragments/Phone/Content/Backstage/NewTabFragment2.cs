/*
 * Declares a fragment whose two overrides only pass through to the base Fragment; the base
 * OnCreateView returns null, so the fragment shows no view of its own.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
    public class NewTabFragment2 : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
