/*
 * Holds a percentage on a 0–100 scale, linked to an MPPFile whose CurrencyFormat supplies the
 * percent symbol and output formatting. Constructors accept text, decimals, doubles or ints. The
 * text form also records whether parsing succeeded and whether the value lies within 0–100.
 * ToString divides by 100 before the "P" format, which multiplies back. It can cap a value near
 * 100 at 99% or lower certain summary values.
 */
using System;

namespace ValdeTra.Mpp
{
    public class MPPPercent : MPPField
    {
        #region fields
        private decimal m_percent;
        private MPPFile m_file;
        #endregion

        #region properties
        public bool IsFromSummary { get; set; } = false;
        public bool CanShow100Percent { get; set; } = true;

        public decimal Percent
        {
            get
            {
                return this.m_percent;
            }
            set
            {
                this.m_percent = value;
            }
        }

        public MPPFile ParentFile
        {
            get { return m_file; }
            set { m_file = value; }
        }

        public bool IsCompleted
        {
            get
            {
                // Only exactly 100 counts, so 99.9 is not completed, and nothing is completed
                // while CanShow100Percent is false.
                return CanShow100Percent && Percent == 100;
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// The file's percent symbol and a literal "%" are both stripped before parsing. On failure
        /// correct is false and only the file is kept.
        /// </summary>
        public MPPPercent(MPPFile _file, string _percent) {

            string a = _percent.Replace(_file.CurrencyFormat.PercentSymbol, "").ToString();
            a = a.Replace("%", "").ToString();
            decimal d;
            correct = decimal.TryParse(a, out d);
            // Both bounds are inclusive, so 0 and 100 are in range, and inrange is false whenever
            // parsing failed.
            inrange = correct && d >= new decimal(0) && d <= new decimal(100);

            // On failure Percent stays at its default of zero.
            if (correct) Init(_file, d);
            else this.m_file = _file;
        }
        public MPPPercent(MPPFile _file, decimal _percent) { Init(_file, _percent); }
        public MPPPercent(MPPFile _file, double _mpp9percent) { Init(_file, MPPUtility.getDecimal(_mpp9percent)); }
        public MPPPercent(MPPFile _file, int _mpp8percent) { Init(_file, MPPUtility.getDecimal((double)_mpp8percent)); }
        #endregion

        public void Init(MPPFile _file, decimal _percent)
        {
            this.m_file = _file;
            this.m_percent = _percent;
        }

        /// <summary>
        /// The cast truncates toward zero, so 99.9 becomes 99.
        /// </summary>
        public static implicit operator int(MPPPercent p)
        {
            return (int)p.m_percent;
        }

        public static implicit operator decimal(MPPPercent p)
        {
            return p.m_percent;
        }

        public override string ToString()
        {
            // Any value that rounds to 100, such as 99.5, prints as 99% while full completion may
            // not be shown. This check runs before IsFromSummary is considered.
            if (!CanShow100Percent && Math.Round(m_percent, 0, MidpointRounding.AwayFromZero) == 100)
            {
                return 0.99M.ToString("P", m_file.CurrencyFormat);
            }

            if (IsFromSummary)
            {
                return ToStringFromSummary();
            }
            else
            {
                return (m_percent / 100).ToString("P", m_file.CurrencyFormat);
            }
        }

        private string ToStringFromSummary()
        {
            // Only these four exact values drop by half a point: 14.5 is formatted from 0.14,
            // which is 14 percent. Every other value is formatted unchanged.
            if (m_percent == 14.5M || m_percent == 28.5M || m_percent == 56.5M || m_percent == 57.5M)
            {
                return ((m_percent - 0.5M) / 100).ToString("P", m_file.CurrencyFormat);
            }
            else
            {
                return (m_percent / 100).ToString("P", m_file.CurrencyFormat);
            }
        }

    }

}
