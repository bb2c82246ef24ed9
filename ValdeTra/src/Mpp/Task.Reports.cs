/*
 * Computes a task's variances from its baseline. Start and finish variances are working time in
 * days on the task's calendar. Duration, work and cost variances are plain differences that are
 * null when either side is missing.
 */
using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The variances of a task from its baseline (zero while it has no baseline).
    /// </summary>
    public partial class Task
    {
        /// <summary>Working time from the baseline start to the start, in days.</summary>
        public MPPDuration StartVariance
        {
            get { return DateVariance(m_BaselineStart, m_Start); }
        }

        public MPPDuration FinishVariance
        {
            get { return DateVariance(m_BaselineFinish, m_Finish); }
        }

        public MPPDuration DurationVariance
        {
            get { return m_Duration != null && m_BaselineDuration != null ? m_Duration - m_BaselineDuration : null; }
        }

        public MPPWork WorkVariance
        {
            // Work is rebuilt from the difference of the raw stored values, not by subtracting
            // MPPWork objects.
            get { return m_Work != null && m_BaselineWork != null ? new MPPWork(m_parentfile, m_Work.MppValue - m_BaselineWork.MppValue) : null; }
        }

        public MPPCost CostVariance
        {
            get { return m_Cost != null && m_BaselineCost != null ? m_Cost - m_BaselineCost : null; }
        }

        private MPPDuration DateVariance(MPPDate baseline, MPPDate date)
        {
            // A missing date or one at MinValue counts as unset and gives zero days, not null.
            if (baseline == null || date == null || baseline.Date == DateTime.MinValue || date.Date == DateTime.MinValue)
                return new MPPDuration(m_parentfile, 0, (int)TimeUnitsEnum.DAYS);
            return new MPPDuration(m_parentfile, baseline.Date, date.Date, GetCalendar(false), TimeUnitsEnum.DAYS, false);
        }
    }
}
