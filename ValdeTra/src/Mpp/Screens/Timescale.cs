using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The timescale over a view's chart: up to three tiers (Show is how many are shown, from the
    /// middle tier down), the column size in percent, and the first day of the week and month of
    /// the fiscal year that units start on. Height is the header's height in pixels.
    /// </summary>
    public class Timescale
    {
        /// <summary>
        /// One tier of a timescale: its unit and how many units one column spans.
        /// </summary>
        public class Tier
        {
            public UnitsTypes Units { get; set; }
            public int Count { get; set; } = 1;
            /// <summary>The date label format of the tier (an MPPDatePattern timescale ID).</summary>
            public int Label { get; set; }

            public Tier(UnitsTypes units, int count)
            {
                Units = units;
                Count = count;
            }
        }

        /// <summary>Height of one tier's band.</summary>
        public const int TierHeight = 14;
        public const int mTierHeight = TierHeight;

        public Tier TopTier { get; set; } = new Tier(UnitsTypes.Months, 1);
        public Tier MiddleTier { get; set; } = new Tier(UnitsTypes.Weeks, 1);
        public Tier BottomTier { get; set; } = new Tier(UnitsTypes.Days, 1);
        /// <summary>Number of tiers shown: 1 (middle), 2 (middle and bottom) or 3.</summary>
        public int Show { get; set; } = 2;
        /// <summary>Column width in percent.</summary>
        public int Size { get; set; } = 100;
        /// <summary>First day of the week (0 Sunday).</summary>
        public int WeekStart { get; set; }
        /// <summary>First month of the fiscal year (1 January).</summary>
        public int BottomYearStartMonth { get; set; } = 1;

        /// <summary>
        /// Rows of header height: at least the tiers shown; a fixed height keeps more rows when
        /// tiers are hidden.
        /// </summary>
        public int HeightRows { get; set; } = 2;
        public bool HeightFixed { get; set; }

        public int Height { get { return HeightRows * TierHeight + 2; } }

        /// <summary>The tiers shown: the middle one always, then the bottom, then the top.</summary>
        public bool ShowMiddleTier { get { return Show >= 1; } }
        public bool ShowBottomTier { get { return Show >= 2; } }
        public bool ShowTopTier { get { return Show >= 3; } }

        static Tier CopyOf(Tier tier)
        {
            return new Tier(tier.Units, tier.Count) { Label = tier.Label };
        }

        public object Clone()
        {
            Timescale clone = new Timescale();
            clone.Copy(this);
            return clone;
        }

        /// <summary>Takes every setting of the other timescale.</summary>
        public void Copy(Timescale other)
        {
            TopTier = CopyOf(other.TopTier);
            MiddleTier = CopyOf(other.MiddleTier);
            BottomTier = CopyOf(other.BottomTier);
            Show = other.Show;
            Size = other.Size;
            WeekStart = other.WeekStart;
            BottomYearStartMonth = other.BottomYearStartMonth;
            HeightRows = other.HeightRows;
            HeightFixed = other.HeightFixed;
        }
    }
}
