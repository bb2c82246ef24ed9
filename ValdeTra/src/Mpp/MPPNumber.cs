/*
 * Holds a decimal number tied to an MPPFile and prints it with at most two decimals. Every
 * constructor ends in Init. The text form parses with the current culture and throws on
 * unparseable text; the file-only form starts at zero.
 */
using System.Globalization;

namespace ValdeTra.Mpp
{
    public class MPPNumber : MPPField
    {
        /// <summary>
        /// Read once from the current culture when the type initializes, so later culture changes
        /// do not update it.
        /// </summary>
        public static string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

        public decimal Number
        {
            get
            {
                return m_number;
            }
            set
            {
                m_number = value;
            }
        }

        #region fields
        private decimal m_number;
        private MPPFile m_file;
        #endregion

        #region properties
        public MPPFile ParentFile{
            get { return m_file; }
        }
        #endregion

        #region constructors
        public MPPNumber(MPPFile _file, string _number) { Init(_file, decimal.Parse(_number)); }
        public MPPNumber(MPPFile _file, decimal _number) { Init(_file, _number); }
        public MPPNumber(MPPFile _file, double _mppnumber) { Init(_file, MPPUtility.getDecimal2(_mppnumber)); }
        public MPPNumber(MPPFile _file) { Init(_file, 0m); }
        #endregion

        public void Init(MPPFile _file, decimal _number)
        {
            m_file = _file;
            m_number = _number;
        }

        public override string ToString()
        {
            // Extra digits are rounded, so 3.456 prints 3.46 and 2 prints 2.
            return m_number.ToString("0.##");
        }
    }
}
