/*
 * Fragment for the options tab of the phone backstage. Both overrides only forward to the base
 * Fragment, whose OnCreateView returns null, so this tab inflates no layout and shows no view.
 */
using Android.OS;
using Android.Views;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Net;
using ProjectViewer_android.Classes.Utils;
using ValdeTra.src.support.Tracking;

namespace ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage
{
    public class OptionsTabFragment : Fragment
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
