using Android.Util;

namespace ProjectViewer_android.Classes.AndroidHelper
{
    /// <summary>
    /// Converts dp and sp sizes to pixels with the density of the device's screen.
    /// </summary>
    public static class Convertor
    {
        private static DisplayMetrics Metrics => (Application.Activity ?? (Android.Content.Context)Android.App.Application.Context).Resources.DisplayMetrics;

        public static int DpToPx(int dp)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Metrics);
        }

        public static float SpToPx(float sp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Sp, sp, Metrics);
        }
    }

    /// <summary>
    /// The same conversions written on the number (12.DpToPx()).
    /// </summary>
    public static class ConvertorExtensions
    {
        public static int DpToPx(this int dp)
        {
            return Convertor.DpToPx(dp);
        }

        public static float SpToPx(this int sp)
        {
            return Convertor.SpToPx(sp);
        }
    }
}
