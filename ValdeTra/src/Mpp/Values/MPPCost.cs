/*
 * Holds a decimal cost tied to a file whose currency format is used for both parsing and printing;
 * without a file, the current culture's format applies. Text parsing sets correct and inrange
 * together. Subtraction keeps the left operand's file.
 */
using System.Globalization;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A cost, printed and read in the file's currency format.
    /// </summary>
    public class MPPCost : MPPField
    {
        private decimal m_cost;
        private MPPFile m_file;

        public MPPCost(MPPFile _file, decimal _cost)
        {
            m_file = _file;
            m_cost = _cost;
        }

        public MPPCost(MPPFile _file) : this(_file, 0m) { }

        public MPPCost(MPPFile _file, double _cost) : this(_file, (decimal)_cost) { }

        public MPPCost(MPPFile _file, long _cost) : this(_file, (decimal)_cost) { }

        /// <summary>
        /// Reads "$1,200.50", "1200.5" or "-30"; text that is not an amount leaves cost 0 and
        /// correct false.
        /// </summary>
        public MPPCost(MPPFile _file, string _cost)
        {
            m_file = _file;
            // NumberStyles.Currency accepts the format's currency symbol, group separators and a
            // sign. With a "$" format, "$1,200.50" reads as 1200.50; on failure TryParse leaves
            // m_cost at 0.
            correct = decimal.TryParse(_cost, NumberStyles.Currency, Format(_file), out m_cost);
            inrange = correct;
        }

        public decimal Cost
        {
            get { return m_cost; }
            set { m_cost = value; }
        }

        private static NumberFormatInfo Format(MPPFile file)
        {
            return file?.CurrencyFormat ?? NumberFormatInfo.CurrentInfo;
        }

        public static MPPCost operator -(MPPCost a, MPPCost b)
        {
            // The result takes a's file, so it prints in a's currency format whatever b's file is.
            return new MPPCost(a.m_file, a.m_cost - b.m_cost);
        }

        public override string ToString()
        {
            return m_cost.ToString("C", Format(m_file));
        }
    }
}
