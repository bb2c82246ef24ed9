using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A working-time calendar: the hours of each weekday (Hours[0] is Sunday ... Hours[6] is
    /// Saturday) and dated exceptions. A resource calendar names a BaseCalendar; its days whose
    /// Hours entry is null, and the base's exceptions, come from the base.
    /// All spans handled here are working time: getDate(date, 8h) on an 8-hour day ends a day later.
    /// </summary>
    public partial class MPXCalendar
    {
        private const int MaxDays = 36500;
        private readonly Dictionary<DateTime, MPXCalendarHours> m_cache = new Dictionary<DateTime, MPXCalendarHours>();

        public string Name { get; set; }
        public int UniqueID { get; set; }
        public MPPFile ParentFile { get; set; }
        public MPXCalendar BaseCalendar { get; set; }
        public bool IsBaseCalendar { get { return BaseCalendar == null; } }
        public MPXCalendarHours[] Hours { get; private set; }
        public List<MPXCalendarException> Exceptions { get; private set; }

        public MPXCalendar() : this(null)
        {
        }

        public MPXCalendar(MPPFile file)
        {
            ParentFile = file;
            Name = "";
            Hours = new MPXCalendarHours[7];
            Exceptions = new List<MPXCalendarException>();
        }

        /// <summary>
        /// A "Standard" calendar: Monday to Friday, 8:00-12:00 and 13:00-17:00.
        /// </summary>
        internal static MPXCalendar CreateStandard(MPPFile file, string name, int uniqueID)
        {
            var c = new MPXCalendar(file) { Name = name, UniqueID = uniqueID };
            for (int d = 0; d < 7; d++)
            {
                c.Hours[d] = new MPXCalendarHours(file, c);
                if (d != (int)DayOfWeek.Sunday && d != (int)DayOfWeek.Saturday)
                    SetDefaultHours(c.Hours[d], file);
            }
            return c;
        }

        internal static void SetDefaultHours(MPXCalendarHours h, MPPFile file)
        {
            var start = file != null ? file.DateTimeSettings.DefaultStartTime : TimeSpan.FromHours(8);
            var end = file != null ? file.DateTimeSettings.DefaultEndTime : TimeSpan.FromHours(17);
            // An hour's break at noon when the working day spans it, as in the standard calendar.
            if (start < TimeSpan.FromHours(12) && end > TimeSpan.FromHours(13))
            {
                h.SetInterval(start, TimeSpan.FromHours(12), 1);
                h.SetInterval(TimeSpan.FromHours(13), end, 2);
            }
            else h.SetInterval(start, end, 1);
        }

        /// <summary>The calendar's name, as lists of calendars show it.</summary>
        public override string ToString()
        {
            return Name;
        }

        public MPXCalendarException addCalendarException()
        {
            var e = new MPXCalendarException(ParentFile, this);
            Exceptions.Add(e);
            ClearCalendarHoursCache();
            return e;
        }

        /// <summary>
        /// Forgets the working hours found for each date, here and in the calendars based on this
        /// one, after the week or the exceptions changed.
        /// </summary>
        public void ClearCalendarHoursCache()
        {
            m_cache.Clear();
            if (ParentFile != null)
                foreach (var c in ParentFile.Calendars)
                    if (c.BaseCalendar == this) c.m_cache.Clear();
        }

        /// <summary>
        /// The weekday hours, day 1 (Sunday) to 7 (Saturday), taken from the base calendar when
        /// this calendar does not set them, or the default day when no calendar does.
        /// </summary>
        public MPXCalendarHours getCalendarHours(int day)
        {
            return DayHours(day - 1);
        }

        /// <summary>
        /// The hours that apply to the day of the given date: an exception's (none when it is a
        /// non-working exception), otherwise the weekday's.
        /// </summary>
        public MPXCalendarHours getCalHours(DateTime date)
        {
            MPXCalendarHours h;
            var day = date.Date;
            if (m_cache.TryGetValue(day, out h)) return h;
            var e = FindException(day);
            if (e != null) h = e.IsWorking ? e : new MPXCalendarHours(ParentFile, this);
            else h = getCalendarHours((int)day.DayOfWeek + 1);
            m_cache[day] = h;
            return h;
        }

        private MPXCalendarException FindException(DateTime day)
        {
            // The exception added last wins, so a day made working for a manual task overrides
            // an older non-working exception on the same day.
            for (int i = Exceptions.Count - 1; i >= 0; i--)
                if (Exceptions[i] != null && Exceptions[i].Contains(day)) return Exceptions[i];
            return BaseCalendar != null ? BaseCalendar.FindException(day) : null;
        }

        public bool isWorkingDate(DateTime date)
        {
            return getCalHours(date).IntervalTotal > 0;
        }

        public bool IsWorkingDate(DateTime date, out MPXCalendarHours hours)
        {
            hours = getCalHours(date);
            return hours.IntervalTotal > 0;
        }

        /// <summary>
        /// A working exception for the day of the date, with the calendar's default hours. The
        /// caller adds it to Exceptions to make that day workable.
        /// </summary>
        public MPXCalendarException getDayException(DateTime date)
        {
            var e = new MPXCalendarException(ParentFile, this) { FromDate = date.Date, ToDate = date.Date, IsWorking = true };
            var model = Enumerable.Range(1, 7).Select(getCalendarHours).FirstOrDefault(h => h.IntervalTotal > 0);
            if (model != null) e.CopyFrom(model);
            else SetDefaultHours(e, ParentFile);
            return e;
        }

        private List<Tuple<DateTime, DateTime>> Ranges(DateTime day)
        {
            return getCalHours(day).Ranges().Select(r => Tuple.Create(day.Date + r.Item1, day.Date + r.Item2)).ToList();
        }

        /// <summary>
        /// The first working moment at or after the date.
        /// </summary>
        public DateTime getStart(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue) return date;
            var day = date.Date;
            for (int i = 0; i < MaxDays; i++, day = day.AddDays(1))
            {
                foreach (var r in Ranges(day))
                    if (r.Item2 > date) return r.Item1 > date ? r.Item1 : date;
            }
            return date;
        }

        /// <summary>
        /// The last working moment at or before the date.
        /// </summary>
        public DateTime getFinish(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue) return date;
            var day = date.Date;
            for (int i = 0; i < MaxDays; i++, day = day.AddDays(-1))
            {
                var ranges = Ranges(day);
                for (int k = ranges.Count - 1; k >= 0; k--)
                    if (ranges[k].Item1 < date) return ranges[k].Item2 < date ? ranges[k].Item2 : date;
            }
            return date;
        }

        /// <summary>
        /// The date itself when its day is a working day, else the same time on the next working
        /// day; then moved to the first working moment from there.
        /// </summary>
        public DateTime getNextWorkingDay(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue) return date;
            var d = date;
            for (int i = 0; i < MaxDays && !isWorkingDate(d); i++) d = d.AddDays(1);
            return getStart(d);
        }

        /// <summary>
        /// The first working moment after the date (where work resumes).
        /// </summary>
        public DateTime getNextWorkingDate(DateTime date)
        {
            return getStart(date);
        }

        /// <summary>
        /// The date reached by adding a working-time span (a negative span goes back).
        /// </summary>
        public DateTime getDate(DateTime date, TimeSpan span)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue || span == TimeSpan.Zero) return date;
            var remaining = span.Duration();
            var day = date.Date;
            if (span > TimeSpan.Zero)
            {
                for (int i = 0; i < MaxDays; i++, day = day.AddDays(1))
                    foreach (var r in Ranges(day))
                    {
                        if (r.Item2 <= date) continue;
                        var s = r.Item1 < date ? date : r.Item1;
                        var avail = r.Item2 - s;
                        if (avail >= remaining) return s + remaining;
                        remaining -= avail;
                    }
            }
            else
            {
                for (int i = 0; i < MaxDays; i++, day = day.AddDays(-1))
                {
                    var ranges = Ranges(day);
                    for (int k = ranges.Count - 1; k >= 0; k--)
                    {
                        var r = ranges[k];
                        if (r.Item1 >= date) continue;
                        var e = r.Item2 > date ? date : r.Item2;
                        var avail = e - r.Item1;
                        if (avail >= remaining) return e - remaining;
                        remaining -= avail;
                    }
                }
            }
            // A calendar without working time: the span is added as elapsed time.
            return date + span;
        }

        /// <summary>
        /// As getDate, for a task with splits: splits holds pairs (offset, length) in working
        /// time from the date; no work is done for length once offset is reached.
        /// </summary>
        public DateTime getDate(DateTime date, TimeSpan span, List<TimeSpan> splits)
        {
            if (splits == null || span <= TimeSpan.Zero) return getDate(date, span);
            var total = span;
            for (int i = 0; i + 1 < splits.Count; i += 2)
                if (splits[i] < total) total += splits[i + 1];
            return getDate(date, total);
        }

        public DateTime getDate(DateTime date, MPPDuration duration)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue || duration == null) return date;
            if (duration.IsElapsed()) return date.AddMinutes(duration.MppValue / 10);
            return getDate(date, duration.Span());
        }

        /// <summary>
        /// Working time from start to finish; negative when finish is before start.
        /// </summary>
        /// <summary>The working hours from the moment given to the end of its day.</summary>
        public double GetHoursTillDayEnd(DateTime date)
        {
            return getTimeSpan(date, date.Date.AddDays(1), true).TotalHours;
        }

        public TimeSpan getTimeSpan(DateTime start, DateTime finish, bool signed = true)
        {
            if (start == finish || start == DateTime.MinValue || finish == DateTime.MinValue
                || start == DateTime.MaxValue || finish == DateTime.MaxValue) return TimeSpan.Zero;
            bool negative = finish < start;
            DateTime a = negative ? finish : start, b = negative ? start : finish;
            var total = TimeSpan.Zero;
            for (var day = a.Date; day <= b.Date; day = day.AddDays(1))
                foreach (var r in Ranges(day))
                {
                    var s = r.Item1 < a ? a : r.Item1;
                    var e = r.Item2 > b ? b : r.Item2;
                    if (e > s) total += e - s;
                }
            return negative && signed ? total.Negate() : total;
        }

        /// <summary>
        /// Working time from start to finish less the split pauses that fall within it.
        /// </summary>
        public TimeSpan getDuration(DateTime start, DateTime finish, List<TimeSpan> splits)
        {
            var work = getTimeSpan(start, finish, true);
            if (splits == null) return work;
            for (int i = 0; i + 1 < splits.Count; i += 2)
            {
                var s = splits[i] < TimeSpan.Zero ? TimeSpan.Zero : splits[i];
                var e = splits[i] + splits[i + 1] > work ? work : splits[i] + splits[i + 1];
                if (e > s) work -= e - s;
            }
            return work;
        }

        /// <summary>
        /// The working time between two dates as a duration in minutes.
        /// </summary>
        public MPPDuration getDurationInMinutes(DateTime start, DateTime finish)
        {
            return new MPPDuration(ParentFile, getTimeSpan(start, finish, true), TimeUnitsEnum.Minutes, false);
        }
    }
}
