using System;
using System.Globalization;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A date and time field of a task, resource or assignment. DateTime.MinValue stands for
    /// "no date" (NA).
    /// </summary>
    public class MPPDate : MPPField
    {
        private DateTime m_date;
        private MPPFile m_file;

        public MPPDate(MPPFile _file, DateTime _date)
        {
            m_file = _file;
            m_date = _date;
        }

        /// <summary>
        /// No date (NA).
        /// </summary>
        public MPPDate(MPPFile _file) : this(_file, DateTime.MinValue) { }

        public DateTime Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        public MPPFile ParentFile
        {
            get { return m_file; }
        }

        public static implicit operator DateTime(MPPDate d)
        {
            return d.m_date;
        }

        public long Ticks
        {
            get { return m_date.Ticks; }
        }

        /// <summary>"NA" for no date, otherwise the culture's short date.</summary>
        public string ToShortDateString()
        {
            if (m_date == DateTime.MinValue || m_date == DateTime.MaxValue)
                return "NA";
            return m_date.ToString("d", CultureInfo.CurrentCulture);
        }

        public string ToShortDate()
        {
            return ToShortDateString();
        }

        /// <summary>
        /// The date in a view date format (an OptionsViewDate number; 255, a table's default, is
        /// the file's format in use). A number that is no format shows the short date and time.
        /// </summary>
        public string ToString(int dateFormat)
        {
            OptionsViewDate options = m_file != null ? m_file.OptionsViewDate : null;
            if (options == null)
                return ToString();
            return options.GetDate(m_date, dateFormat == 255 ? options.Default : dateFormat, m_file);
        }

        /// <summary>
        /// "NA" for no date, otherwise the date in the project's format in use (as the grid shows
        /// it), or without a file the short date and time of the current culture.
        /// </summary>
        public override string ToString()
        {
            if (m_file != null && m_file.OptionsViewDate != null)
                return m_file.OptionsViewDate.GetDefaultDate(m_date, m_file);
            if (m_date == DateTime.MinValue || m_date == DateTime.MaxValue)
                return "NA";
            return m_date.ToString("g", CultureInfo.CurrentCulture);
        }
    }
}
