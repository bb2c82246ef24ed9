using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The project's summary information (MSPDI project header).
    /// </summary>
    public class ProjectHeader
    {
        public string ProjectTab { get; set; } = "";
        public string Company { get; set; } = "";
        public string Manager { get; set; } = "";
        public string Author { get; set; } = "";
        public string Comments { get; set; } = "";
        public DateTime StartDate { get; set; } = DateTime.Today.AddHours(8);
        public DateTime FinishDate { get; set; } = DateTime.Today.AddHours(17);
        public DateTime StatusDate { get; set; } = DateTime.MinValue;
        /// <summary>The name of the project calendar.</summary>
        public string Calendar { get; set; } = "Standard";
        /// <summary>0 is Sunday.</summary>
        public int WeekStartDay { get; set; }
        public bool ShowProjectSummaryTask { get; set; }
        /// <summary>The date the reports are "as of" (MSPDI CurrentDate).</summary>
        public DateTime CurrentDate { get; set; } = DateTime.Today.AddHours(8);
        /// <summary>The month the fiscal year starts in (1 is January).</summary>
        public int FiscalYear { get; set; } = 1;
        /// <summary>Scheduled from the start date (tasks as soon as possible), else from the finish date.</summary>
        public bool StartSoon { get; set; } = true;
        public bool ShowExternalPredecessors { get; set; } = true;
        public bool ShowExternalSuccessors { get; set; } = true;
        /// <summary>Summary tasks show their expand and collapse symbol.</summary>
        public bool ShowOutlineSymbol { get; set; } = true;
        public int Priority { get; set; } = 500;
        /// <summary>The status date (StatusDate).</summary>
        public DateTime DateStatus { get { return StatusDate; } }
    }

    /// <summary>
    /// Calendar options: how many working hours make a day, a week and how many days a month.
    /// </summary>
    public class DefaultSettings
    {
        public double DefaultHoursInDay { get; set; } = 8;
        public double DefaultHoursInWeek { get; set; } = 40;
        public double DefaultDaysPerMonth { get; set; } = 20;
        public MPPTaskTypeEnum DefaultTaskType { get; set; } = MPPTaskTypeEnum.FIXED_UNITS;
        public MPPTaskModeEnum DefaultTaskMode { get; set; } = MPPTaskModeEnum.Automatic;
    }

    /// <summary>
    /// The default start and end times of a working day.
    /// </summary>
    public partial class DateTimeSettings
    {
        public TimeSpan DefaultStartTime { get; set; } = TimeSpan.FromHours(8);
        public TimeSpan DefaultEndTime { get; set; } = TimeSpan.FromHours(17);
    }

    /// <summary>
    /// Project options: the schedule units that new durations and work are entered in, and how
    /// time unit labels are shown.
    /// </summary>
    public class ProjectOptions
    {
        public class ScheduleOptions
        {
            public TimeUnitsEnum DurationTypeUnits { get; set; } = TimeUnitsEnum.DAYS;
            public TimeUnitsEnum WorkTypeUnits { get; set; } = TimeUnitsEnum.HOURS;
        }

        /// <summary>
        /// How time unit labels are written: each TimeUnits_ value picks one of the language's
        /// label sets (kDate_0_ "d", kDate_1_ "day", kDate_2_ "day" in full words).
        /// </summary>
        public class EditOptions
        {
            public int TimeUnits_Minutes { get; set; } = 1;
            public int TimeUnits_Hours { get; set; } = 1;
            public int TimeUnits_Days { get; set; } = 2;
            public int TimeUnits_Weeks { get; set; } = 1;
            public int TimeUnits_Months { get; set; } = 1;
            public int TimeUnits_Years { get; set; } = 1;
            public bool TimeUnits_AddSpaceBeforeLabel { get; set; } = true;
        }

        public ScheduleOptions Schedule { get; } = new ScheduleOptions();

        public EditOptions Edit { get; } = new EditOptions();
    }
}
