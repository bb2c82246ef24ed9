using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Work of a task, resource or assignment. Like a duration it is held as MppValue, tenths of
    /// a minute, with the unit it is shown in (hours unless told otherwise). For a material
    /// resource the amount is a quantity shown with its material label ("10 tons").
    /// </summary>
    public class MPPWork : MPPField
    {
        private double m_mppValue;
        private TimeUnitsEnum m_type = TimeUnitsEnum.HOURS;
        private MPPFile m_file;

        public string ResourceMaterialLabel { get; set; } = "";

        /// <summary>
        /// Parses text such as "8", "8h", "2 days" or "1.5 wks"; a number without unit is hours.
        /// </summary>
        public MPPWork(MPPFile _file, string _work)
        {
            m_file = _file;
            decimal amount;
            TimeUnitsEnum units;
            correct = MPPUtility.ParseAmount(_work, TimeUnitsEnum.HOURS, out amount, out units) && !MPPUtility.IsElapsed(units);
            inrange = correct && amount >= 0;
            if (!correct)
                return;
            m_type = MPPUtility.getDurationUnits(units);
            m_mppValue = (double)amount * MPPUtility.MinutesPerUnit(_file, m_type) * 10;
        }

        public MPPWork(MPPFile _file, TimeSpan _work)
        {
            m_file = _file;
            m_mppValue = _work.TotalMinutes * 10;
        }

        public MPPWork(MPPFile _file) : this(_file, TimeSpan.Zero) { }

        /// <summary>
        /// A stored value in tenths of a minute, shown in hours.
        /// </summary>
        public MPPWork(MPPFile _file, double _mppValue)
        {
            m_file = _file;
            m_mppValue = _mppValue;
        }

        /// <summary>
        /// A stored value with the amount it shows and its unit, as kept by SWork; the amount
        /// follows from the stored value and the unit.
        /// </summary>
        public MPPWork(MPPFile _file, double _mppValue, decimal _work, TimeUnitsEnum _type)
        {
            m_file = _file;
            m_mppValue = _mppValue;
            m_type = _type;
        }

        /// <summary>A stored value in tenths of a minute.</summary>
        public MPPWork(MPPFile _file, long _mppValue) : this(_file, (double)_mppValue)
        {
        }

        /// <summary>An amount of work in hours.</summary>
        public MPPWork(MPPFile _file, decimal _hours) : this(_file, (double)_hours * 600)
        {
        }

        /// <summary>The work as the language shows it.</summary>
        public string ToString(Lang lang)
        {
            return ToString();
        }

        public double MppValue
        {
            get { return m_mppValue; }
        }

        public TimeUnitsEnum Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// The amount in the work's own unit, for example 16 for "16 hrs".
        /// </summary>
        public decimal Work
        {
            get { return (decimal)(m_mppValue / 10 / MPPUtility.MinutesPerUnit(m_file, m_type)); }
        }

        public TimeSpan Span()
        {
            return TimeSpan.FromMinutes(m_mppValue / 10);
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(ResourceMaterialLabel))
                return Math.Round(Work, 2, MidpointRounding.AwayFromZero).ToString("0.##") + " " + ResourceMaterialLabel;
            return MPPUtility.FormatAmount(Work, m_type);
        }
    }
}
