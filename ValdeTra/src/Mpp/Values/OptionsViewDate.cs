using System;
using System.Globalization;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// One of Microsoft Project's date formats: its number and the .NET pattern that writes it
    /// ("/" is the culture's date separator).
    /// </summary>
    public class DateFormat
    {
        public DateFormat(int id, string pattern)
        {
            ID = id;
            Pattern = pattern;
        }

        public int ID { get; }

        public string Pattern { get; }

        public override string ToString()
        {
            return Pattern;
        }
    }

    /// <summary>The date formats by number.</summary>
    public class DateFormatList : SortedList<int, DateFormat>
    {
        public bool Contains(int id)
        {
            return ContainsKey(id);
        }
    }

    /// <summary>
    /// The date display options of the views: the date formats Microsoft Project offers (by its
    /// numbers, 0 "1/28/02 12:33 PM" to 20 "1/28/2002"), which is in use, and the culture's date
    /// order and separator.
    /// </summary>
    public class OptionsViewDate
    {
        private readonly Lang m_lang;

        public OptionsViewDate(Lang lang)
        {
            m_lang = lang;
            // Numeric dates follow the culture's order: M/d, d/M or y/M/d.
            string md = Order == 1 || Order == 2 ? "d/M" : "M/d";
            string mdy = Order == 4 || Order == 5 ? "yy/M/d" : md + "/yy";
            string mdyyyy = Order == 4 || Order == 5 ? "yyyy/M/d" : md + "/yyyy";
            string[] patterns =
            {
                mdy + " h:mm tt", mdy, "MMMM d, yyyy h:mm tt", "MMMM d, yyyy", "MMM d h:mm tt", "MMM d, \\'yy", "MMMM d", "MMM d",
                "ddd " + mdy + " h:mm tt", "ddd " + mdy, "ddd MMM d, \\'yy", "ddd h:mm tt", md, "d", "h:mm tt", "ddd MMM d", "ddd " + md,
                "ddd d", null, null, mdyyyy
            };
            for (int id = 0; id < patterns.Length; id++)
            {
                if (patterns[id] == null) continue;
                Patterns[id] = new DateFormat(id, patterns[id]);
                OrderList[OrderList.Count] = id;
            }
        }

        /// <summary>The formats by number.</summary>
        public DateFormatList Patterns { get; } = new DateFormatList();

        /// <summary>The format numbers in the order they are listed (by list position).</summary>
        public SortedList<int, int> OrderList { get; } = new SortedList<int, int>();

        /// <summary>The number of the date format in use.</summary>
        public int Default { get; set; }

        /// <summary>The date the format list shows each format with (Monday 28 January 2002, 12:33 PM).</summary>
        public DateTime DateTemplate { get; } = new DateTime(2002, 1, 28, 12, 33, 0);

        /// <summary>
        /// The culture's order of month, day and year: 0 MDY, 1 DMY, 2 DYM, 3 MYD, 4 YMD, 5 YDM
        /// (7 when it cannot be told).
        /// </summary>
        public int Order
        {
            get
            {
                DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
                string[] parts = info.ShortDatePattern.Split(info.DateSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) return 7;
                string order = new string(new[] { char.ToUpper(parts[0].Trim()[0]), char.ToUpper(parts[1].Trim()[0]), char.ToUpper(parts[2].Trim()[0]) });
                int index = Array.IndexOf(new[] { "MDY", "DMY", "DYM", "MYD", "YMD", "YDM" }, order);
                return index < 0 ? 7 : index;
            }
        }

        /// <summary>The culture's date separator.</summary>
        public string Separator
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator; }
        }

        /// <summary>The format number listed at the position.</summary>
        public int GetID(int position)
        {
            return OrderList[position];
        }

        /// <summary>The date written in the format of that number ("NA" for no date).</summary>
        public string GetDate(DateTime date, int id, MPPFile file)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
                return "NA";
            DateFormat format;
            if (!Patterns.TryGetValue(id, out format))
                return date.ToString("g", CultureInfo.CurrentCulture);
            return date.ToString(format.Pattern, CultureInfo.CurrentCulture);
        }

        /// <summary>The date written in the format in use.</summary>
        public string GetDefaultDate(DateTime date, MPPFile file)
        {
            return GetDate(date, Default, file);
        }
    }
}
