using System.Collections.Generic;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>The currency the file's costs are shown in.</summary>
    public class CurrencySettings
    {
        private readonly MPPFile m_file;

        public CurrencySettings(MPPFile file)
        {
            m_file = file;
        }

        public string CurrencySymbol
        {
            get { return m_file.CurrencyFormat.CurrencySymbol; }
        }

        public int CurrencyDigits
        {
            get { return m_file.CurrencyFormat.CurrencyDecimalDigits; }
        }

        /// <summary>Where the symbol stands: 0 "$1", 1 "1$", 2 "$ 1", 3 "1 $".</summary>
        public int SymbolPosition
        {
            get { return m_file.CurrencyFormat.CurrencyPositivePattern; }
        }

        /// <summary>The ISO code of the currency, as the file names it (USD when it names none).</summary>
        internal string CurrencyCode { get; set; } = "USD";

        public string getCurrencyName()
        {
            return CurrencyCode;
        }
    }

    public partial class MPPFile
    {
        private CurrencySettings m_currencySettings;

        /// <summary>The tables of the file's views.</summary>
        public List<Table> Tables { get; } = new List<Table>();

        /// <summary>The file's task and resource filters.</summary>
        public List<Filter> Filters { get; } = new List<Filter>();

        /// <summary>Report settings by report name (the filter a report uses, ...).</summary>
        public Hashtable Reports { get; } = new Hashtable();

        public CurrencySettings CurrencySettings
        {
            get { return m_currencySettings ?? (m_currencySettings = new CurrencySettings(this)); }
        }
    }
}
