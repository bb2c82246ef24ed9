using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>Interval 1 to 3 of a day's working hours.</summary>
    public enum IntervalType
    {
        First = 1,
        Second = 2,
        Third = 3
    }

    /// <summary>
    /// The working hours of one day: up to three intervals. Times are kept as DateTime.MinValue
    /// plus the time of day (an interval ending at midnight ends a day later); each Interval is
    /// the interval's length in minutes (0 when unused).
    /// </summary>
    public class MPXCalendarHours
    {
        public MPPFile ParentFile { get; set; }
        public MPXCalendar ParentCalendar { get; set; }

        public DateTime FromTime1 { get; set; }
        public DateTime ToTime1 { get; set; }
        public DateTime FromTime2 { get; set; }
        public DateTime ToTime2 { get; set; }
        public DateTime FromTime3 { get; set; }
        public DateTime ToTime3 { get; set; }

        public double Interval1 { get { return Length(FromTime1, ToTime1); } }
        public double Interval2 { get { return Length(FromTime2, ToTime2); } }
        public double Interval3 { get { return Length(FromTime3, ToTime3); } }
        public double IntervalTotal { get { return Interval1 + Interval2 + Interval3; } }

        public MPXCalendarHours(MPPFile file, MPXCalendar calendar)
        {
            ParentFile = file;
            ParentCalendar = calendar;
            FromTime1 = ToTime1 = FromTime2 = ToTime2 = FromTime3 = ToTime3 = DateTime.MinValue;
        }

        private static double Length(DateTime from, DateTime to)
        {
            return Math.Max(0, (to - from).TotalMinutes);
        }

        /// <summary>
        /// Sets interval 1 to 3 (by its number) from two times of day.
        /// </summary>
        public void SetInterval(TimeSpan from, TimeSpan to, int number)
        {
            // A "to" of 00:00 is midnight at the end of the day.
            DateTime f = DateTime.MinValue.Add(from), t = DateTime.MinValue.Add(to == TimeSpan.Zero ? TimeSpan.FromDays(1) : to);
            switch (number)
            {
                case 1: FromTime1 = f; ToTime1 = t; break;
                case 2: FromTime2 = f; ToTime2 = t; break;
                case 3: FromTime3 = f; ToTime3 = t; break;
            }
        }

        /// <summary>Sets an interval from the times of day of two dates.</summary>
        public void SetInterval(DateTime from, DateTime to, IntervalType number)
        {
            SetInterval(from.TimeOfDay, to.TimeOfDay, (int)number);
        }

        /// <summary>No working time: every interval emptied.</summary>
        public void ClearIntervals()
        {
            FromTime1 = ToTime1 = FromTime2 = ToTime2 = FromTime3 = ToTime3 = DateTime.MinValue;
            ParentCalendar?.ClearCalendarHoursCache();
        }

        /// <summary>The file's default working day (8:00-12:00 and 13:00-17:00 by default).</summary>
        public void SetDefaultIntervals()
        {
            ClearIntervals();
            MPXCalendar.SetDefaultHours(this, ParentFile);
        }

        /// <summary>Same working intervals as the other hours.</summary>
        internal bool SameHours(MPXCalendarHours other)
        {
            var a = Ranges();
            var b = other.Ranges();
            return a.Count == b.Count && !a.Where((r, i) => !r.Equals(b[i])).Any();
        }

        /// <summary>
        /// The working intervals as (from, to) times of day, in order, leaving out empty ones.
        /// </summary>
        internal List<Tuple<TimeSpan, TimeSpan>> Ranges()
        {
            var list = new List<Tuple<TimeSpan, TimeSpan>>();
            Add(list, FromTime1, Interval1);
            Add(list, FromTime2, Interval2);
            Add(list, FromTime3, Interval3);
            list.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            return list;
        }

        private static void Add(List<Tuple<TimeSpan, TimeSpan>> list, DateTime from, double minutes)
        {
            if (minutes > 0)
                list.Add(Tuple.Create(from.TimeOfDay, from.TimeOfDay + TimeSpan.FromMinutes(minutes)));
        }

        internal void CopyFrom(MPXCalendarHours other)
        {
            FromTime1 = other.FromTime1; ToTime1 = other.ToTime1;
            FromTime2 = other.FromTime2; ToTime2 = other.ToTime2;
            FromTime3 = other.FromTime3; ToTime3 = other.ToTime3;
        }
    }
}
