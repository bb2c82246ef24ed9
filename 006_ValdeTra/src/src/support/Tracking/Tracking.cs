using System;
using System.Diagnostics;

namespace ValdeTra.src.support.Tracking
{
    /// <summary>
    /// Usage tracking of the engine: how long edits take. Entries go to the trace listeners.
    /// </summary>
    public static class Tracking
    {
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
