using System;
using System.Diagnostics;

namespace ValdeTra.src.support.Tracking
{
    /// <summary>
    /// Usage tracking of the engine: how long edits take, and the errors the app meets. Entries go
    /// to the trace listeners.
    /// </summary>
    public static class Tracking
    {
        private static bool s_crashesTrackingEnabled = true;

        /// <summary>Turns the recording of errors on or off.</summary>
        public static void SetCrashesTrackingEnabled(bool enabled)
        {
            s_crashesTrackingEnabled = enabled;
        }

        /// <summary>Records an error with its details (name and value pairs), unless error tracking is off.</summary>
        public static void TrackError(Exception error, System.Collections.Generic.IDictionary<string, string> properties = null)
        {
            if (!s_crashesTrackingEnabled || error == null) return;
            Trace.WriteLine("Error " + error.GetType().Name + ": " + error.Message
                + (properties == null ? "" : " " + string.Join(", ", properties)));
        }

        /// <summary>
        /// Records one task field edit: the field, the time it took (recalculation included) and
        /// whether the file came from the desktop planner.
        /// </summary>
        public static void Track_Task_SetField(int field, TimeSpan duration, bool isFromHPP)
        {
            Trace.WriteLine(string.Format("Task_SetField field={0} ms={1:0} fromHPP={2}", field, duration.TotalMilliseconds, isFromHPP));
        }
    }
}
