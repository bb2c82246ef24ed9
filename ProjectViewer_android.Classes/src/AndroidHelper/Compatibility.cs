/*
 * Wraps Android APIs that changed between platform versions behind static methods, grouped like
 * the framework classes. Color, drawable and color-state-list lookups pass straight to AndroidX
 * ContextCompat. The time picker and global layout listener calls check Build.VERSION.SdkInt at
 * run time: they call the newer member when the device has it and the older one otherwise.
 * AggressiveInlining asks the JIT to inline each of these small wrappers.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core;
using AndroidX.Core.Content;
using Java.Lang;
using System.Runtime.CompilerServices;
using Context = Android.Content.Context;
using ViewTreeObserver = Android.Views.ViewTreeObserver;
using VT = Android.Views;

namespace ProjectViewer_android.Classes.AndroidHelper
{
    public static class Compatibility
    {
        /// <summary>
        /// This nested Context class hides the Context alias inside Compatibility, so the
        /// parameters spell out Android.Content.Context in full.
        /// </summary>
        public static class Context
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static Android.Graphics.Color GetColor(Android.Content.Context context, int id)
            {
                // ContextCompat returns a packed ARGB int, which is wrapped in an
                // Android.Graphics.Color struct.
                return new Android.Graphics.Color(ContextCompat.GetColor(context, id));
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Context context, int id)
            {
                return ContextCompat.GetDrawable(context, id);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static ColorStateList GetColorStateList(Android.Content.Context context, int id)
            {
                return ContextCompat.GetColorStateList(context, id);
            }
        }

        public static class TimePicker
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void SetCurrentMinute(Android.Widget.TimePicker timePicker, int m)
            {
                // The Hour and Minute properties exist from API 23 (M) on; older devices use
                // CurrentHour and CurrentMinute, which take a boxed Java Integer.
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
                    timePicker.Minute = m;
                else
                    timePicker.CurrentMinute = new Java.Lang.Integer(m);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static int GetCurrentMinute(Android.Widget.TimePicker timePicker)
            {
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
                    return timePicker.Minute;

                // The older getter returns a Java Integer, and casting it to Number and calling
                // IntValue unboxes it to a C# int.
                return ((Number)timePicker.CurrentMinute).IntValue();
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static void SetCurrentHour(Android.Widget.TimePicker timePicker, int h)
            {
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
                    timePicker.Hour = h;
                else
                    timePicker.CurrentHour = new Java.Lang.Integer(h);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public static int GetCurrentHour(Android.Widget.TimePicker timePicker)
            {
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
                    return timePicker.Hour;

                return ((Number)timePicker.CurrentHour).IntValue();
            }
        }

        public static class View
        {
            public static class ViewTreeObserver
            {
                [MethodImpl(MethodImplOptions.AggressiveInlining)]
                public static void RemoveOnGlobalLayoutListener(VT.ViewTreeObserver viewTreeObserver, VT.ViewTreeObserver.IOnGlobalLayoutListener onGlobalLayoutListener)
                {
                    // RemoveOnGlobalLayoutListener exists from API 16 (JellyBean) on; earlier
                    // versions have only RemoveGlobalOnLayoutListener.
                    if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBean)
                        viewTreeObserver.RemoveOnGlobalLayoutListener(onGlobalLayoutListener);
                    else
                    {
                        viewTreeObserver.RemoveGlobalOnLayoutListener(onGlobalLayoutListener);
                    }
                }
            }
        }
    }
}
