using Android.App;
using Android.Content.Res;
using Android.Util;
using System;
using System.Net.NetworkInformation;

namespace ProjectViewer_android.Classes.AndroidHelper
{
    /// <summary>
    /// The running main activity and the device's screen: tablet or phone, and the screen size in
    /// pixels and dp.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// A device counts as a tablet when the smaller side of its screen is at least 600 dp.
        /// </summary>
        private const int TabletSmallestWidthDp = 600;

        public static Activity Activity { get; private set; }

        public static bool IsTablet { get; private set; }

        public static bool IsPhone => !IsTablet;

        public static ScreenSize Screen { get; } = new ScreenSize();

        public static bool HasInternet
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable();
                }
                catch (NetworkInformationException)
                {
                    return false;
                }
            }
        }

        public static void Initialize(Activity activity)
        {
            Activity = activity;
            UpdateIsTablet(activity);
        }

        public static void UpdateIsTablet(Activity activity)
        {
            DisplayMetrics metrics = activity.Resources.DisplayMetrics;
            Screen.Update(metrics);
            IsTablet = Math.Min(Screen.Width.Dp, Screen.Height.Dp) >= TabletSmallestWidthDp;
        }

        /// <summary>
        /// The screen turns with the device, so its size is read again.
        /// </summary>
        public static void OnScreenConfigurationChanged(Configuration newConfig)
        {
            if (Activity != null)
                Screen.Update(Activity.Resources.DisplayMetrics);
        }

        public class ScreenSize
        {
            public Dimension Width { get; private set; } = new Dimension(0, 0);
            public Dimension Height { get; private set; } = new Dimension(0, 0);

            internal void Update(DisplayMetrics metrics)
            {
                Width = new Dimension(metrics.WidthPixels, (int)(metrics.WidthPixels / metrics.Density));
                Height = new Dimension(metrics.HeightPixels, (int)(metrics.HeightPixels / metrics.Density));
            }
        }

        public class Dimension
        {
            public Dimension(int px, int dp)
            {
                Px = px;
                Dp = dp;
            }

            public int Px { get; }
            public int Dp { get; }
        }
    }
}
