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
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public bool IsWorking { get; set; }

        public MPXCalendarException(MPPFile file, MPXCalendar calendar) : base(file, calendar)
        {
            Name = "";
        }

        /// <summary>
        /// True when the day of the given date lies within the exception's date range.
        /// </summary>
        public bool Contains(DateTime date)
        {
            return date.Date >= FromDate.Date && date.Date <= ToDate.Date;
        }
    }
}
