/*
 * Holds a units value kept on a percent scale, tied to an MPPFile whose CurrencyFormat supplies
 * the percent symbol and output format. The text constructor strips the symbol, parses, and flags
 * success and a 0 to 1,000,000,000 range. The double constructor scales its input by 100. ToString
 * divides by 100 for the "P" format.
 */
using System;

namespace ValdeTra.Mpp
{
    public class MPPUnits : MPPField
    {
        #region fields
        private decimal m_percent;
        private MPPFile m_file;
        #endregion

        #region properties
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
        #endregion

        #region constructors
        public MPPUnits(MPPFile _file, string _percent) {

            string a = _percent.Replace(_file.CurrencyFormat.PercentSymbol, "");
            a = a.Replace("%", "");
            decimal d;
            correct = decimal.TryParse(a, out d);
            inrange = correct && d >= new decimal(0) && d <= new decimal(1000000000);

            if (correct) Init(_file, d);
            else this.m_file = _file;
        }
        /// <summary>
        /// A double of 1.5 is stored as 150 and shown as 150 percent, matching the text input
        /// "150%".
        /// </summary>
        public MPPUnits(MPPFile _file, double _percent) { Init(_file, (decimal)_percent * 100); }
        #endregion

        public void Init(MPPFile _file, decimal _percent)
        {
            this.m_file = _file;
            this.m_percent = _percent;
        }

        public override string ToString()
        {
            return (m_percent / 100).ToString("P", m_file.CurrencyFormat);
        }
    }

}
