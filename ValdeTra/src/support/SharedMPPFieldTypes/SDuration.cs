/*
 * Holds an MPPDuration as a plain amount and unit so it can pass through JSON, then rebuilds the
 * duration against the receiving file.
 */
using ValdeTra.Mpp;

namespace ValdeTra.support.SharedMPPFieldTypes
{
    /// <summary>
    /// An MPPDuration as plain values, for sending between collaborating clients.
    /// </summary>
    public class SDuration
    {
        public double MppDuration { get; set; }
        public TimeUnitsEnum Type { get; set; }

        /// <summary>
        /// Lets JObject.ToObject&lt;SDuration&gt; create the object and then fill its properties.
        /// </summary>
        public SDuration()
        {
        }

        public SDuration(MPPDuration mppDuration)
        {
            MppDuration = mppDuration.MppValue;
            Type = mppDuration.Type;
        }

        public MPPDuration GetMPPDuration(MPPFile file)
        {
            // The unit is sent as the enum and handed back as its int value.
            return new MPPDuration(file, MppDuration, (int)Type);
        }
    }
}
