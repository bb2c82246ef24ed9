using System;
using System.Globalization;
using System.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// What the Options and Project Information dialogs and the Project ribbon change on a file:
    /// the project start, the baseline, the units and the currency format.
    /// </summary>
    public partial class MPPFile
    {
        /// <summary>
        /// Moves the project start; the tasks' constraint dates move by the same number of days,
        /// and the schedule follows.
        /// </summary>
        public void SetStartDate(DateTime date)
        {
            int days = (date - ProjectHeader.StartDate).Days;
            foreach (Task t in AllTasks.Cast<Task>().Where(t => t != null && !t.IsNull && t.ConstraintDate != null))
                if (t.ConstraintDate.Date != DateTime.MinValue && t.ConstraintDate.Date != DateTime.MaxValue)
                    t.ConstraintDate.Date = t.ConstraintDate.Date.AddDays(days);
            ProjectHeader.StartDate = date;
            EarliestStart = date.Date;
            CalculateProject();
        }

        /// <summary>
        /// Saves every task's and resource's current start, finish, duration, work and cost as its
        /// baseline, or with clear empties the baseline.
        /// </summary>
        public void SetBaselineAll(bool clear)
        {
            foreach (Task t in AllTasks.Cast<Task>().Where(t => t != null && !t.IsNull))
            {
                t.BaselineStart = new MPPDate(this, clear ? DateTime.MinValue : t.Start.Date);
                t.BaselineFinish = new MPPDate(this, clear ? DateTime.MinValue : t.Finish.Date);
                t.BaselineDuration = clear ? new MPPDuration(this, TimeSpan.Zero) : new MPPDuration(this, t.Duration.MppValue, t.Duration.Type);
                t.BaselineWork = new MPPWork(this, clear || t.Work == null ? 0 : t.Work.MppValue);
                t.BaselineCost = new MPPCost(this, clear || t.Cost == null ? 0m : t.Cost.Cost);
            }
            foreach (Resource r in AllResources)
            {
                r.BaselineWork = new MPPWork(this, clear || r.Work == null ? 0 : r.Work.MppValue);
                r.BaselineCost = new MPPCost(this, clear || r.Cost == null ? 0m : r.Cost.Cost);
            }
        }

        /// <summary>
        /// After the options changed: durations are shown in the new duration unit, and a new day,
        /// week or month length reschedules the project (durations keep their amounts).
        /// </summary>
        public void UpdateUnits(bool durationUnitsChanged, bool workUnitsChanged, bool configurationChanged)
        {
            foreach (Task t in AllTasks.Cast<Task>().Where(t => t != null && !t.IsNull && t.Duration != null))
            {
                if (durationUnitsChanged && !t.Duration.IsElapsed())
                    t.Duration.ChangeUnits(Options.Schedule.DurationTypeUnits);
            }
            if (configurationChanged)
                CalculateProject();
        }

        /// <summary>Takes the symbol given (none keeps the file's) into the currency format.</summary>
        public void UpdateCurrencyFormat(string symbol)
        {
            if (!string.IsNullOrEmpty(symbol))
                CurrencyFormat.CurrencySymbol = symbol;
        }
    }

    public partial class DateTimeSettings
    {
        /// <summary>Sets the default start time from the time of day of the date.</summary>
        public DateTime setDefaultStartTime
        {
            get { return DateTime.MinValue + DefaultStartTime; }
            set { DefaultStartTime = value.TimeOfDay; }
        }

        public DateTime setDefaultEndTime
        {
            get { return DateTime.MinValue + DefaultEndTime; }
            set { DefaultEndTime = value.TimeOfDay; }
        }
    }
}
