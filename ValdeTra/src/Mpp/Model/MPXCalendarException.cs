using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A calendar exception: the days from FromDate to ToDate (whole days) are non-working, or,
    /// when IsWorking, working with this exception's own hours instead of the week's.
    /// </summary>
    public class MPXCalendarException : MPXCalendarHours
    {
        public string Name { get; set; }
        private DateTime m_fromDate, m_toDate, m_yearDate;
        private bool m_isWorking;
        private RecurrenceType m_units = RecurrenceType.Day;
        private int m_every = 1;
        private RecurrenceDays m_weekDays;

        // A change of the days the exception covers, or of its kind, changes the calendar's
        // working days, so the hours the calendar found for each date are forgotten.
        public DateTime FromDate { get { return m_fromDate; } set { m_fromDate = value; Changed(); } }
        public DateTime ToDate { get { return m_toDate; } set { m_toDate = value; Changed(); } }
        public bool IsWorking { get { return m_isWorking; } set { m_isWorking = value; Changed(); } }

        /// <summary>How the exception recurs within its date range.</summary>
        public enum RecurrenceType
        {
            Day,
            Week,
            Month,
            Year
        }

        /// <summary>Weekdays of a weekly exception.</summary>
        [Flags]
        public enum RecurrenceDays : byte
        {
            Sunday = 1,
            Monday = 2,
            Tuesday = 4,
            Wednesday = 8,
            Thursday = 16,
            Friday = 32,
            Saturday = 64
        }

        /// <summary>Every day of the range (Day), the WeekDays of every week (Week), or YearDate's day each year (Year).</summary>
        public RecurrenceType Units { get { return m_units; } set { m_units = value; Changed(); } }
        /// <summary>Every how many days or weeks.</summary>
        public int Every { get { return m_every; } set { m_every = value; Changed(); } }
        public RecurrenceDays WeekDays { get { return m_weekDays; } set { m_weekDays = value; Changed(); } }
        /// <summary>The month and day of a yearly exception.</summary>
        public DateTime YearDate { get { return m_yearDate; } set { m_yearDate = value; Changed(); } }

        public MPXCalendarException(MPPFile file, MPXCalendar calendar) : base(file, calendar)
        {
            Name = "";
        }

        private void Changed()
        {
            ParentCalendar?.ClearCalendarHoursCache();
        }

        public RecurrenceDays fromDayOfWeek(DayOfWeek day)
        {
            return (RecurrenceDays)(1 << (int)day);
        }

        /// <summary>
        /// True when the day of the given date lies within the exception's date range and is one
        /// of its recurrences.
        /// </summary>
        public bool Contains(DateTime date)
        {
            var day = date.Date;
            if (day < FromDate.Date || day > ToDate.Date) return false;
            int every = Math.Max(1, Every);
            switch (Units)
            {
                case RecurrenceType.Week:
                    int weeks = (int)((day.AddDays(-(int)day.DayOfWeek) - FromDate.Date.AddDays(-(int)FromDate.DayOfWeek)).TotalDays / 7);
                    return weeks % every == 0 && WeekDays.HasFlag(fromDayOfWeek(day.DayOfWeek));
                case RecurrenceType.Year:
                    var yearDate = YearDate == DateTime.MinValue ? FromDate : YearDate;
                    return day.Month == yearDate.Month && day.Day == yearDate.Day;
                default:
                    return (int)(day - FromDate.Date).TotalDays % every == 0;
            }
        }
    }
}
