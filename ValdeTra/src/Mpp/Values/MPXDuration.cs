using System;

namespace ValdeTra.Mpp
{
    /// <summary>How an MPXDuration's value is shown.</summary>
    public enum DurationType
    {
        mwpDuration,
        /// <summary>
        /// The value is a work (in tenths of minutes) times 100, shown as a percentage of a working
        /// day: 480000 (8 hours) is "100%" with the standard 8-hour day.
        /// </summary>
        mwpPercentComplete
    }

    /// <summary>
    /// A plain amount of time in a unit, as the timephased data gives it: 2.5 hours, or a
    /// percentage.
    /// </summary>
    public class MPXDuration
    {
        // MPX unit codes: 0 minutes, 1 hours, 2 days, 3 weeks, 4 months
        private static readonly TimeUnitsEnum[] s_mpxUnits = { TimeUnitsEnum.MINUTES, TimeUnitsEnum.HOURS, TimeUnitsEnum.DAYS, TimeUnitsEnum.WEEKS, TimeUnitsEnum.MONTHS };

        private readonly TimeUnitsEnum m_units;
        private readonly DurationType m_durationType;

        public double Duration { get; set; }

        /// <summary>A duration in MPX units (1 is hours).</summary>
        public MPXDuration(double duration, int mpxUnits)
        {
            Duration = duration;
            m_units = s_mpxUnits[mpxUnits];
            m_durationType = DurationType.mwpDuration;
        }

        /// <summary>A value of the given TimeUnitsEnum type shown as durationType says.</summary>
        public MPXDuration(int type, double value, DurationType durationType)
        {
            Duration = value;
            m_units = (TimeUnitsEnum)type;
            m_durationType = durationType;
        }

        public string ToString(Lang lang, MPPFile file)
        {
            if (m_durationType == DurationType.mwpPercentComplete)
                return MPPUtility.FormatAmount((decimal)(Duration / (MPPUtility.MinutesPerUnit(file, TimeUnitsEnum.DAYS) * 10)), TimeUnitsEnum.PERCENT);
            return MPPUtility.FormatAmount((decimal)Duration, m_units);
        }
    }

    /// <summary>A width and a height.</summary>
    public class MPPSize
    {
        public float Width { get; set; }
        public float Height { get; set; }

        public MPPSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>The resource types, as the reports name them.</summary>
    public static class ExtResourceType
    {
        // The Cash Flow's "Work" assignments are those whose cost is spread over the task as a
        // whole (cost resources): a work resource's cost comes from its time-phased hours at its rate.
        public const MPPResourceTypeEnum Work = MPPResourceTypeEnum.Cost;
    }
}
