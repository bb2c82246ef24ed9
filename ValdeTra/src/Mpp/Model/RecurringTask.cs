using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The recurrence pattern of a recurring task (the summary task of its occurrences), as the
    /// Recurring Task Information dialog sets it: the occurrences' duration, the pattern
    /// (RecurranceType 1 daily, 4 weekly, 8 monthly, 16 yearly) with each pattern's choices, the
    /// range (LengthRadioIndex 1: ends by FinishDate, 0: after NumberOfOccurrences) and the
    /// calendar the occurrences are scheduled with.
    /// </summary>
    public class RecurringTask
    {
        private readonly MPPFile m_parentfile;

        public RecurringTask(MPPFile file)
        {
            m_parentfile = file;
        }

        public string Name { get; set; } = "";
        /// <summary>The occurrences' duration in tenths of a minute, and its unit (a TimeUnitsEnum number as text).</summary>
        public int Duration { get; set; }
        public string DurationType { get; set; } = ((int)TimeUnitsEnum.DAYS).ToString();
        public int RecurranceType { get; set; } = 4;
        public DateTime StartDate { get; set; }
        public DateTime FinishDate { get; set; }
        public int LengthRadioIndex { get; set; } = 1;
        public int NumberOfOccurrences { get; set; }
        public string CalendarName { get; set; } = "None";

        /// <summary>Daily: every DailyBoxComboIndex days (DailyBoxRadioIndex 1: working days only).</summary>
        public int DailyBoxComboIndex { get; set; } = 1;
        public int DailyBoxRadioIndex { get; set; }

        /// <summary>Weekly: every WeeklyBoxComboIndex weeks on the days marked "1" in WeeklyBoxDayOfWeekIndex (Sunday first).</summary>
        public int WeeklyBoxComboIndex { get; set; } = 1;
        public string WeeklyBoxDayOfWeekIndex { get; set; } = "0000000";

        /// <summary>
        /// Monthly: day MonthlyBoxDayIndex of every MonthlyBoxTopRadioFrequencyComboIndex months
        /// (MonthlyBoxRadioIndex 0), or the MonthlyBoxFirstLastComboIndex-th (1 first .. 5 last)
        /// weekday MonthlyBoxDayComboIndex of every MonthlyBoxBottomRadioFrequencyComboIndex
        /// months (1).
        /// </summary>
        public int MonthlyBoxRadioIndex { get; set; }
        public int MonthlyBoxDayIndex { get; set; } = 1;
        public int MonthlyBoxTopRadioFrequencyComboIndex { get; set; } = 1;
        public int MonthlyBoxFirstLastComboIndex { get; set; } = 1;
        public int MonthlyBoxDayComboIndex { get; set; }
        public int MonthlyBoxBottomRadioFrequencyComboIndex { get; set; } = 1;

        /// <summary>
        /// Yearly: on YearlyBoxDate's day and month (YearlyBoxRadioIndex 1), or the
        /// YearlyBoxFirstLastComboIndex-th weekday YearlyBoxDayComboIndex of month
        /// YearlyBoxMonthComboIndex (0).
        /// </summary>
        public int YearlyBoxRadioIndex { get; set; } = 1;
        public DateTime YearlyBoxDate { get; set; }
        public int YearlyBoxFirstLastComboIndex { get; set; } = 1;
        public int YearlyBoxDayComboIndex { get; set; }
        public int YearlyBoxMonthComboIndex { get; set; } = 1;
    }
}
