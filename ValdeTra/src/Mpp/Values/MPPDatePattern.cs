using System;
using System.Globalization;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>A label format of a timescale tier: its ID and how it shows a sample date.</summary>
    public class TimescaleSample
    {
        public int ID { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// The date patterns of a file's timescale, in the file's language: the label formats each
    /// unit offers and the base width of a unit.
    /// </summary>
    public class MPPDatePattern
    {
        private readonly Lang m_lang;

        /// <summary>
        /// The label formats of each unit (UnitsTypes 0 minutes to 8 years), .NET patterns; a
        /// label's ID is unit * 100 + its index.
        /// </summary>
        private static readonly string[][] s_labels =
        {
            new[] { "m", "h:mm tt", "ddd h:mm tt" },
            new[] { "h tt", "h:mm tt", "ddd h tt", "MMM d h tt" },
            new[] { "ddd d", "dddd", "ddd", "d", "M/d", "MMM d", "MMM d, \\'yy" },
            new[] { "MMM d, \\'yy", "MMM d", "M/d", "d", "ddd M/d/yy" },
            new[] { "MMM d", "M/d", "d" },
            new[] { "MMMM yyyy", "MMM \\'yy", "MMMM", "MMM", "MM" },
            new[] { "yyyy", "\\'yy", "" },
            new[] { "yyyy", "\\'yy", "" },
            new[] { "yyyy", "\\'yy" }
        };

        /// <summary>The label index each unit takes by default on the bottom, middle and top tier.</summary>
        private static readonly int[][] s_defaults =
        {
            new[] { 0, 1, 2 }, new[] { 0, 0, 2 }, new[] { 2, 0, 5 }, new[] { 1, 0, 0 }, new[] { 0, 0, 0 },
            new[] { 3, 1, 0 }, new[] { 0, 0, 0 }, new[] { 0, 0, 0 }, new[] { 1, 0, 0 }
        };

        /// <summary>The base width in pixels of one column of each unit.</summary>
        private static readonly int[] s_sizes = { 20, 20, 20, 40, 20, 40, 40, 40, 40 };

        public MPPDatePattern(Lang lang)
        {
            m_lang = lang;
        }

        /// <summary>The default label ID of the unit on tier 1 (bottom), 2 (middle) or 3 (top).</summary>
        public int GetTimescaleDefaultID(int tier, UnitsTypes units)
        {
            int unit = Unit(units);
            return unit * 100 + s_defaults[unit][Math.Max(1, Math.Min(3, tier)) - 1];
        }

        /// <summary>The label formats of the unit, each with the sample date written in it.</summary>
        public ArrayList GetTimescaleSamples(UnitsTypes units)
        {
            int unit = Unit(units);
            var samples = new ArrayList();
            var sample = new DateTime(2002, 1, 28, 12, 33, 0);
            for (int i = 0; i < s_labels[unit].Length; i++)
                samples.Add(new TimescaleSample { ID = unit * 100 + i, Text = s_labels[unit][i].Length == 0 ? Period(sample, units) : sample.ToString(s_labels[unit][i], CultureInfo.CurrentCulture) });
            return samples;
        }

        /// <summary>The base width of a column of the timescale's lowest shown tier.</summary>
        public int GetSize(Timescale timescale)
        {
            return s_sizes[Unit(timescale.Show > 1 ? timescale.BottomTier.Units : timescale.MiddleTier.Units)];
        }

        private static int Unit(UnitsTypes units)
        {
            return Math.Max(0, Math.Min(8, (int)units));
        }

        /// <summary>A quarter or half written by its number: "Qtr 1", "H1".</summary>
        private static string Period(DateTime date, UnitsTypes units)
        {
            return units == UnitsTypes.Quarters ? "Qtr " + ((date.Month - 1) / 3 + 1) : "H" + ((date.Month - 1) / 6 + 1);
        }
    }
}
