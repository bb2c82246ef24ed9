using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// One tier of a timescale: its unit and how many units one column spans.
    /// </summary>
    public class TimescaleTier
    {
        public UnitsTypes Units { get; set; }
        public int Count { get; set; } = 1;

        public TimescaleTier(UnitsTypes units, int count)
        {
            Units = units;
            Count = count;
        }
    }

    /// <summary>
    /// The timescale over a view's chart: up to three tiers (Show is how many are shown, from the
    /// middle tier down), the column size in percent, and the first day of the week and month of
    /// the fiscal year that units start on. Height is the header's height in pixels.
    /// </summary>
    public class Timescale
    {
        /// <summary>Height of one tier's band.</summary>
        public const int TierHeight = 14;

        public TimescaleTier TopTier { get; set; } = new TimescaleTier(UnitsTypes.Months, 1);
        public TimescaleTier MiddleTier { get; set; } = new TimescaleTier(UnitsTypes.Weeks, 1);
        public TimescaleTier BottomTier { get; set; } = new TimescaleTier(UnitsTypes.Days, 1);
        /// <summary>Number of tiers shown: 1 (middle), 2 (middle and bottom) or 3.</summary>
        public int Show { get; set; } = 2;
        /// <summary>Column width in percent.</summary>
        public int Size { get; set; } = 100;
        /// <summary>First day of the week (0 Sunday).</summary>
        public int WeekStart { get; set; }
        /// <summary>First month of the fiscal year (1 January).</summary>
        public int BottomYearStartMonth { get; set; } = 1;

        public int Height { get { return Show * TierHeight + 2; } }
    }
}
