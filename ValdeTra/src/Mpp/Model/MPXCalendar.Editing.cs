using System;
using System.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The kind of a weekday in a calendar: non-working, working with the default times, or
    /// working with times of its own.
    /// </summary>
    public enum MPXCalendarDay
    {
        Nonworking = 0,
        Default = 1,
        Nondefault = 2
    }

    /// <summary>
    /// Editing of a calendar's work week and exceptions (the Change Working Time dialogs). A day
    /// that neither the calendar nor a base calendar sets is a default day: Monday to Friday with
    /// the default times, Saturday and Sunday non-working (so a new MPXCalendar() is the default
    /// week).
    /// </summary>
    public partial class MPXCalendar
    {
        /// <summary>The kind of each weekday, Days[0] Sunday to Days[6] Saturday.</summary>
        public int[] Days
        {
            get { return Enumerable.Range(1, 7).Select(d => (int)GetWorkingDay(d)).ToArray(); }
        }

        /// <summary>The kind of weekday 1 (Sunday) to 7 (Saturday).</summary>
        public MPXCalendarDay GetWorkingDay(int day)
        {
            var hours = DayHours(day - 1);
            if (hours.IntervalTotal == 0) return MPXCalendarDay.Nonworking;
            return hours.SameHours(DefaultDay(day - 1)) ? MPXCalendarDay.Default : MPXCalendarDay.Nondefault;
        }

        /// <summary>Makes weekday 1 (Sunday) to 7 (Saturday) a working day, with the default times when it had none.</summary>
        public void SetWorkingDay(int day, MPXCalendarDay kind)
        {
            if (Hours[day - 1] == null)
            {
                Hours[day - 1] = new MPXCalendarHours(ParentFile, this);
                Hours[day - 1].CopyFrom(DayHours(day - 1));
            }
            if (Hours[day - 1].IntervalTotal == 0)
                Hours[day - 1].SetDefaultIntervals();
            ClearCalendarHoursCache();
        }

        /// <summary>Makes weekday 1 (Sunday) to 7 (Saturday) a non-working day.</summary>
        public void SetNonWorkingDay(int day)
        {
            Hours[day - 1] = new MPXCalendarHours(ParentFile, this);
            ClearCalendarHoursCache();
        }

        /// <summary>Whether weekday index 0 (Sunday) to 6 has the same working times in both calendars.</summary>
        public bool SameDay(int index, MPXCalendar other)
        {
            return DayHours(index).SameHours(other.DayHours(index));
        }

        /// <summary>Whether every weekday has the same working times in both calendars.</summary>
        public bool SameCalendar(MPXCalendar other)
        {
            return Enumerable.Range(0, 7).All(i => SameDay(i, other));
        }

        /// <summary>A copy with its own weekday hours and exceptions.</summary>
        public object Clone()
        {
            var copy = new MPXCalendar(ParentFile) { Name = Name, UniqueID = UniqueID, BaseCalendar = BaseCalendar };
            for (int i = 0; i < 7; i++)
            {
                if (Hours[i] == null) continue;
                copy.Hours[i] = new MPXCalendarHours(ParentFile, copy);
                copy.Hours[i].CopyFrom(Hours[i]);
            }
            foreach (var e in Exceptions)
            {
                var c = new MPXCalendarException(ParentFile, copy)
                {
                    Name = e.Name, FromDate = e.FromDate, ToDate = e.ToDate, IsWorking = e.IsWorking,
                    Units = e.Units, Every = e.Every, WeekDays = e.WeekDays, YearDate = e.YearDate
                };
                c.CopyFrom(e);
                copy.Exceptions.Add(c);
            }
            return copy;
        }

        /// <summary>
        /// A new exception added to the calendar at the position (at the end for -1).
        /// </summary>
        public MPXCalendarException addCalendarException(int index)
        {
            var e = new MPXCalendarException(ParentFile, this);
            Exceptions.Insert(index < 0 || index > Exceptions.Count ? Exceptions.Count : index, e);
            ClearCalendarHoursCache();
            return e;
        }

        /// <summary>The hours of weekday index 0 to 6: the calendar's, its base's, or the default day's.</summary>
        private MPXCalendarHours DayHours(int index)
        {
            if (Hours[index] != null) return Hours[index];
            return BaseCalendar != null ? BaseCalendar.DayHours(index) : DefaultDay(index);
        }

        private MPXCalendarHours DefaultDay(int index)
        {
            var hours = new MPXCalendarHours(ParentFile, this);
            if (index != (int)DayOfWeek.Sunday && index != (int)DayOfWeek.Saturday)
                SetDefaultHours(hours, ParentFile);
            return hours;
        }
    }

    public partial class MPPFile
    {
        /// <summary>A new base calendar with the default week, named as given.</summary>
        public MPXCalendar AddBaseCalendar(string name)
        {
            var calendar = MPXCalendar.CreateStandard(this, name, NextCalendarID());
            Calendars.Add(calendar);
            return calendar;
        }

        /// <summary>A new base calendar with the week and exceptions of the given one.</summary>
        public MPXCalendar AddCopyOfBaseCalendar(MPXCalendar source, string name)
        {
            var calendar = (MPXCalendar)source.Clone();
            calendar.Name = name;
            calendar.UniqueID = NextCalendarID();
            calendar.ParentFile = this;
            Calendars.Add(calendar);
            return calendar;
        }

        internal int NextCalendarID()
        {
            return Calendars.Count == 0 ? 1 : Calendars.Max(c => c.UniqueID) + 1;
        }
    }
}
