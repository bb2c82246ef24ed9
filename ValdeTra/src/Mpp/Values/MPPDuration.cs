using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A duration (task duration, slack, lag, leveling delay). It is held as MppValue, tenths of a
    /// minute (4800 is 480 minutes, one 8-hour day), with the unit it is shown in. Working units
    /// convert through the file's hours per day, hours per week and days per month; elapsed units
    /// are calendar time.
    /// </summary>
    public class MPPDuration : MPPField
    {
        private double m_mppValue;
        private TimeUnitsEnum m_type;
        private MPPFile m_file;

        /// <summary>
        /// Parses text such as "5", "5d", "2.5 hrs", "3 edays" or "1w?". A number without unit
        /// takes the file's default duration unit (days when none is set).
        /// </summary>
        public MPPDuration(MPPFile _file, string _duration) : this(_file, _duration, null)
        {
        }

        /// <summary>
        /// As the plain text constructor; when elapsedByDefault is true a number without unit is
        /// taken in the elapsed form of the default unit ("2" is 2 elapsed days).
        /// </summary>
        public MPPDuration(MPPFile _file, string _duration, bool? elapsedByDefault)
        {
            m_file = _file;
            TimeUnitsEnum defaultUnits = _file?.Options?.Schedule?.DurationTypeUnits ?? TimeUnitsEnum.DAYS;
            if (elapsedByDefault == true && !MPPUtility.IsElapsed(defaultUnits))
                defaultUnits = (TimeUnitsEnum)((int)MPPUtility.getDurationUnits(defaultUnits) + MPPUtility.ElapsedStep);
            decimal amount;
            TimeUnitsEnum units;
            correct = MPPUtility.ParseAmount(_duration, defaultUnits, out amount, out units);
            if (!correct)
            {
                m_type = defaultUnits;
                inrange = false;
                return;
            }
            m_type = units;
            m_mppValue = (double)amount * MPPUtility.MinutesPerUnit(_file, units) * 10;
            inrange = Math.Abs(m_mppValue) <= int.MaxValue;
        }

        /// <summary>
        /// A time span shown in the file's default duration unit.
        /// </summary>
        public MPPDuration(MPPFile _file, TimeSpan _span)
            : this(_file, _span, _file?.Options?.Schedule?.DurationTypeUnits ?? TimeUnitsEnum.DAYS, false)
        {
        }

        public MPPDuration(MPPFile _file, TimeSpan _span, TimeUnitsEnum _type, bool _estimated)
        {
            m_file = _file;
            m_mppValue = _span.TotalMinutes * 10;
            m_type = _estimated ? (TimeUnitsEnum)((int)MPPUtility.getDurationUnits(_type) + 32) : MPPUtility.getDurationUnits(_type);
        }

        /// <summary>
        /// The working time between start and finish on the calendar.
        /// </summary>
        public MPPDuration(MPPFile _file, DateTime _start, DateTime _finish, MPXCalendar _calendar, TimeUnitsEnum _type, bool _estimated)
            : this(_file, _calendar.getTimeSpan(_start, _finish, true), _type, _estimated)
        {
        }

        /// <summary>
        /// A stored value in tenths of a minute with its unit code (a TimeUnitsEnum value).
        /// </summary>
        public MPPDuration(MPPFile _file, double _mppValue, int _type)
        {
            m_file = _file;
            m_mppValue = _mppValue;
            m_type = (TimeUnitsEnum)_type;
        }

        public MPPDuration(MPPFile _file, double _mppValue, TimeUnitsEnum _type) : this(_file, _mppValue, (int)_type) { }

        /// <summary>A copy of the duration.</summary>
        public MPPDuration(MPPFile _file, MPPDuration _duration) : this(_file, _duration.m_mppValue, _duration.m_type) { }

        public double MppValue
        {
            get { return m_mppValue; }
        }

        public TimeUnitsEnum Type
        {
            get { return m_type; }
        }

        public int TypeAsInt
        {
            get { return (int)m_type; }
        }

        /// <summary>
        /// The amount in the duration's own unit, for example 5 for "5 days".
        /// </summary>
        public double Duration
        {
            get { return m_mppValue / 10 / MPPUtility.MinutesPerUnit(m_file, m_type); }
            set { m_mppValue = value * MPPUtility.MinutesPerUnit(m_file, m_type) * 10; }
        }

        public MPPFile ParentFile
        {
            get { return m_file; }
        }

        public bool IsElapsed()
        {
            return MPPUtility.IsElapsed(m_type);
        }

        public TimeSpan Span()
        {
            return TimeSpan.FromMinutes(m_mppValue / 10);
        }

        public void SetMPPValue(double value)
        {
            m_mppValue = value;
        }

        /// <summary>
        /// Lengthens (or with a negative span shortens) the duration, keeping its unit.
        /// </summary>
        public void Change(TimeSpan diff)
        {
            m_mppValue += diff.TotalMinutes * 10;
        }

        /// <summary>
        /// Shows the same length in another unit; an estimated duration stays estimated.
        /// </summary>
        public void ChangeUnits(TimeUnitsEnum units)
        {
            TimeUnitsEnum plain = MPPUtility.getDurationUnits(units);
            m_type = MPPUtility.IsEstimated(m_type) ? (TimeUnitsEnum)((int)plain + 32) : plain;
        }

        public static MPPDuration operator -(MPPDuration a, MPPDuration b)
        {
            return new MPPDuration(a.m_file, a.m_mppValue - b.m_mppValue, (int)a.m_type);
        }

        public override string ToString()
        {
            return MPPUtility.FormatAmount((decimal)Duration, m_type);
        }

        /// <summary>The duration as the language shows it.</summary>
        public string ToString(Lang lang)
        {
            return ToString();
        }
    }
}
