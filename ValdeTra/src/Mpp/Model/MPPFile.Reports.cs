using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
            set { m_file.CurrencyFormat.CurrencySymbol = value; }
        }

        public int CurrencyDigits
        {
            get { return m_file.CurrencyFormat.CurrencyDecimalDigits; }
            set { m_file.CurrencyFormat.CurrencyDecimalDigits = value; }
        }

        /// <summary>Where the symbol stands: 0 "$1", 1 "1$", 2 "$ 1", 3 "1 $".</summary>
        public int SymbolPosition
        {
            get { return m_file.CurrencyFormat.CurrencyPositivePattern; }
            set { m_file.CurrencyFormat.CurrencyPositivePattern = value; }
        }

        /// <summary>The currency as its position in CURRENCIES.</summary>
        public int CurrencyName
        {
            get { return Array.IndexOf(CURRENCIES, CurrencyCode); }
            set { if (value >= 0 && value < CURRENCIES.Length) CurrencyCode = CURRENCIES[value]; }
        }

        private static readonly Dictionary<string, string> s_symbols = ReadCurrencies();

        /// <summary>The ISO codes of the currencies the system's regions use, in order.</summary>
        public static readonly string[] CURRENCIES = s_symbols.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray();

        /// <summary>Each currency's symbol, by ISO code.</summary>
        public static IReadOnlyDictionary<string, string> GetCurrenciesDictionary()
        {
            return s_symbols;
        }

        private static Dictionary<string, string> ReadCurrencies()
        {
            var symbols = new Dictionary<string, string> { { "USD", "$" } };
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    var region = new RegionInfo(culture.Name);
                    if (!string.IsNullOrEmpty(region.ISOCurrencySymbol) && !symbols.ContainsKey(region.ISOCurrencySymbol))
                        symbols[region.ISOCurrencySymbol] = region.CurrencySymbol;
                }
                catch (ArgumentException)
                {
                }
            }
            return symbols;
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
