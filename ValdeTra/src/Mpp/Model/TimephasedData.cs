using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// An assignment's work over time: the assignment works its calendar's working time from its
    /// start to its finish.
    /// </summary>
    public class TimephasedData
    {
        private readonly ResourceAssignment m_assignment;
        private readonly MPXCalendar m_calendar;

        public TimephasedData(ResourceAssignment assignment, MPXCalendar calendar)
        {
            m_assignment = assignment;
            m_calendar = calendar;
        }

        /// <summary>
        /// The hours the assignment works in [start, finish) (the calendar hours when elapsed),
        /// not weighted by its units. A material assignment uses its units evenly over its time,
        /// so for it this is the interval's share of that time (its units times it is the
        /// material used in the interval).
        /// </summary>
        public MPXDuration GetDurationForInterval(DateTime start, DateTime finish, bool elapsed)
        {
            DateTime from = start > m_assignment.Start.Date ? start : m_assignment.Start.Date;
            DateTime to = finish < m_assignment.Finish.Date ? finish : m_assignment.Finish.Date;
            if (to <= from)
                return new MPXDuration(0, 1);
            TimeSpan span = elapsed ? to - from : m_calendar.getTimeSpan(from, to, true);
            if (m_assignment.Resource != null && m_assignment.Resource.IsMaterial())
            {
                TimeSpan whole = elapsed ? m_assignment.Finish.Date - m_assignment.Start.Date
                    : m_calendar.getTimeSpan(m_assignment.Start.Date, m_assignment.Finish.Date, true);
                return new MPXDuration(whole.Ticks > 0 ? (double)span.Ticks / whole.Ticks : 0, 1);
            }
            return new MPXDuration(span.TotalHours, 1);
        }
    }
}
