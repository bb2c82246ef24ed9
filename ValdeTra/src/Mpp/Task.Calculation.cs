namespace ValdeTra.Mpp
{
    using System;
#if (PocketPC)
    using OpenNETCF.Collections;
    using OpenNETCF.ComponentModel;
#else
    using ValdeTra.Support.Collections;
#endif
    using System.Collections.Generic;
    using ValdeTra.Support;
    using System.Linq;

    public partial class Task : Support.Collections.ICloneable, IDisposable
    {
        internal DateTime getFinishWork(DateTime start, TimeSpan work)
        {
            List<IntervalItem> intervals = new List<IntervalItem>();

            double remaining = work.Ticks;
            DateTime result = start;
            while (remaining > 0)
            {
                double available = 0;
                Boolean hasWorkAssignment = false;
                foreach (ResourceAssignment ra1 in m_assignments)
                {
                    if ((ra1.Resource == null) || !ra1.Resource.IsWork()) continue;
                    hasWorkAssignment = true;
                    available += ra1.getRemainingWork(start);
                    if (available > remaining)
                        break;
                }
                if (!hasWorkAssignment)
                    return m_Finish.Date;
                if (available < remaining)
                {
                    remaining -= available;
                    start = start.Date.AddDays(1);
                }
                else
                {
                    foreach (ResourceAssignment ra1 in m_assignments)
                    {
                        if ((ra1.Resource == null) || !ra1.Resource.IsWork()) continue;
                        addIntervals(start, ra1, intervals);
                    }
                    processIntervals(intervals);
                    IntervalItem last = null;
                    double reduction = remaining;
                    foreach (IntervalItem ii in intervals)
                    {
                        if (ii.Type == IntervalItemTypes.Start)
                            last = ii;
                        else
                        {
                            TimeSpan ts = (ii.DateValue).Subtract(last.DateValue);
                            double value = ts.Ticks * last.PeakValue;
                            if (value < reduction)
                                reduction -= value;
                            else
                            {
                                result = last.DateValue.AddTicks((long)(reduction / last.PeakValue));
                                remaining = 0;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        internal static void addIntervals(DateTime start, ResourceAssignment ra, List<IntervalItem> intervals)
        {
            DateTime finish = start.Date.AddDays(1);
            MPXCalendarHours wt1 = null;
            wt1 = ra.Calendar.getCalHours(start);
            if (wt1.IntervalTotal > 0)
            {
                intervals.AddRange(getInterval(start, finish, wt1.FromTime1, wt1.ToTime1, wt1.Interval1, (double)ra.AssignmentPeakUnits));
                intervals.AddRange(getInterval(start, finish, wt1.FromTime2, wt1.ToTime2, wt1.Interval2, (double)ra.AssignmentPeakUnits));
                intervals.AddRange(getInterval(start, finish, wt1.FromTime3, wt1.ToTime3, wt1.Interval3, (double)ra.AssignmentPeakUnits));
            }
        }

        internal static List<IntervalItem> getInterval(DateTime start, DateTime finish, DateTime from, DateTime to, double total,
            double peak)
        {
            List<IntervalItem> Intervals = new List<IntervalItem>();

            if (total > 0)
            {
                DateTime fromDateTime;
                DateTime toDateTime;

                TimeSpan fromTimeSpan = from.Subtract(DateTime.MinValue);
                TimeSpan toTimeSpan = to.Subtract(DateTime.MinValue);

                fromDateTime = start.Date.Add(fromTimeSpan);
                toDateTime = start.Date.Add(toTimeSpan);

                if (start < toDateTime)
                {
                    if (start > fromDateTime) fromDateTime = start;
                    if (toDateTime > finish) toDateTime = finish;
                    if (toDateTime > fromDateTime)
                    {
                        Intervals.Add(new IntervalItem(fromDateTime, peak, IntervalItemTypes.Start));
                        Intervals.Add(new IntervalItem(toDateTime, peak, IntervalItemTypes.Finish));
                    }
                }
            }

            return Intervals;
        }

        internal static void processIntervals(List<IntervalItem> intervals)
        {
            List<IntervalItem> newIntervals = new List<IntervalItem>();
            if (intervals.Count >= 2)
            {
                Boolean First = true;

                intervals.Sort(new IntervalItemComparer());

                double peak = 0;
                DateTime lastDate = DateTime.MinValue;
                foreach (IntervalItem ii in intervals)
                {
                    if (First)
                    {
                        peak = ii.PeakValue;
                        lastDate = ii.DateValue;
                        First = false;
                    }
                    else
                    {
                        DateTime currentDate = ii.DateValue;

                        if ((currentDate.Ticks > lastDate.Ticks) && (peak > 0))
                        {
                            newIntervals.Add(new IntervalItem(lastDate, peak, IntervalItemTypes.Start));
                            newIntervals.Add(new IntervalItem(currentDate, peak, IntervalItemTypes.Finish));
                        }

                        lastDate = currentDate;

                        if (ii.Type == IntervalItemTypes.Start)
                            peak += ii.PeakValue;
                        else
                            peak -= ii.PeakValue;

                    }
                }

                intervals.Clear();

                intervals.AddRange(newIntervals);
            }
        }

        internal void SetPeak()
        {
            foreach (ResourceAssignment ra in m_assignments)
                ra.SetPeak();
        }

        internal void SetAssignments()
        {
            DateTime startSplit, finishSplit;

            foreach (ResourceAssignment ae in m_assignments)
            {
                startSplit = ae.hasStartSplit ? ae.startSplit.FinishDate : (DateTime)m_Start;
                finishSplit = ae.hasFinishSplit ? ae.finishSplit.StartDate : (DateTime)m_Finish;
                ae.Start = new MPPDate(m_parentfile, startSplit);
                ae.Finish = new MPPDate(m_parentfile, finishSplit);
                ae.SetWork();
                ae.SetCost();
            }
        }

        internal void SetAssignmentsCost()
        {
            foreach (ResourceAssignment ae in m_assignments)
            {
                ae.SetCost();
            }
        }

        internal void SetWorkCost(Boolean RecalculateParents)
        {
            SetWorkCost();

            if (RecalculateParents)
            {
                Task p = this.m_parent;
                while (p != null)
                {
                    p.SetWorkCost();
                    if (p != p.m_parent) p = p.m_parent;
                    else break;
                }
            }

        }

        internal void SetWorkCost()
        {
            TimeSpan work = new TimeSpan(), actualWork;
            Decimal cost = 0, actualCost = 0;
            foreach (ResourceAssignment ae in m_assignments)
            {
                ae.SetProgress();

                if (ae.Resource != null)
                {
                    ae.Resource.SetWorkCost();
                    ae.Resource.SetStartFinish();
                    ae.Resource.SetTPD();
                }

                if ((ae.Resource == null) || ae.Resource.IsWork())
                    work += ae.Work.Span();

                cost += ae.Cost.Cost;

                actualCost += ae.ActualCost.Cost;
            }

            if (m_Summary.Bool)
            {
                actualWork = TimeSpan.FromSeconds(Math.Round(work.TotalSeconds * (double)m_PercentWorkComplete.Percent / 100.0));

                foreach (Task t in ChildTasks)
                {
                    if (t.m_Active != null && this.m_Active != null && t.m_Active.Bool != this.m_Active.Bool) {  // ignore inactive childs
                        continue;
                    }
                    work += t.Work.Span();
                    cost += t.Cost.Cost;
                    actualWork += t.ActualWork.Span();
                    actualCost += t.ActualCost.Cost;
                }


                if (actualWork.Ticks == 0 && PercentComplete.Percent == 100) // to make sure the actual work for completed summaries gets a value
                {
                    actualWork = work;
                }
                
                m_Work = new MPPWork(m_parentfile, work);
                m_ActualWork = new MPPWork(m_parentfile, actualWork);

                m_Cost = new MPPCost(m_parentfile, cost + m_FixedCost.Cost);
                m_ActualCost = new MPPCost(m_parentfile, actualCost + m_FixedCost.Cost * m_PercentComplete.Percent / 100);

            }
            else
            {
                if (m_ResourceNames.Count() > 0) { 
                    m_Work = new MPPWork(m_parentfile, work);
                }

                actualWork = new TimeSpan((long)(work.Ticks * m_PercentWorkComplete.Percent / 100));

                if (actualWork.Ticks == 0 && PercentComplete.Percent == 100)  // to make sure the actual work for a completed task gets a value
                    actualWork = work;
              
                m_ActualWork = new MPPWork(m_parentfile, actualWork);
                m_Cost = new MPPCost(m_parentfile, cost + m_FixedCost.Cost);
                m_ActualCost = new MPPCost(m_parentfile, actualCost + m_FixedCost.Cost * m_PercentComplete.Percent / 100);
            }
            m_RemainingWork = new MPPWork(m_parentfile, work - actualWork);
            m_RemainingCost = new MPPCost(m_parentfile, m_Cost.Cost - m_ActualCost.Cost);

            InvalidateEvFields();
            if (!ParentFile.IsImportDone)
            {
                SetEV();
            }
        }


        internal void SetSummary()
        {
            Boolean isSummary = (ChildTasks.Count > 0);
            if (m_Summary.Bool != isSummary)
            {
                m_Summary.Bool = isSummary;
                m_PercentComplete.IsFromSummary = isSummary;

                if (isSummary)
                {
                    SetMode();

                    // Summary tasks must always be autoScheduled
                    m_Type.TaskType = MPPTaskTypeEnum.FIXED_DURATION;
                    m_ConstraintType.Type = ConstraintTypeEnum.AS_SOON_AS_POSSIBLE;
                    this.m_ConstraintDate.Date = DateTime.MinValue;

                    // Summary tasks cannot have predecessors or successors
                    foreach (MPPRelation rel in m_Predecessors)
                    {
                        MPPRelation otherRel = rel.RelTask.Successors.RelationForTask(this);
                        rel.RelTask.Successors.remove(otherRel);
                    }
                    m_Predecessors.removeAll();

                    foreach (MPPRelation rel in m_Successors)
                    {
                        MPPRelation otherRel = rel.RelTask.Predecessors.RelationForTask(this);
                        rel.RelTask.Predecessors.remove(otherRel);
                    }
                    m_Successors.removeAll();

                    foreach (ResourceAssignment ra in ResourceAssignments.ToList())
                    {
                        if (ra.Resource != null)
                        {
                            ra.SetPeak();
                        }
                        else {
                            ra.Remove();  // remove assignments without a resource
                        }
                    }
                    m_Milestone.Bool = false;
                    m_splits.Clear();
                    PhysicalPercentComplete.Percent = Decimal.Zero;
                    EarnedValueMethod.EarnedValueMethod = MPPEarnedValueMethodEnum.PERCENT_COMPLETE;
                    ClearLevelingDelay();
                }
                else
                {
                    m_Type.TaskType = m_parentfile.DefaultSettings.DefaultTaskType;
                    if (ResourceAssignments.Count == 0)
                    {
                        this.m_Work = new MPPWork(m_parentfile, 0);
                        CreateAssignment(null, -1);
                    }
                }
            }
        }

        private Task AboveSameLevel()
        {
            Task prevSibling = null;
            foreach (Task c1 in ParentFile.AllTasks)
            {
                if (c1 == this)
                    break;
                if ((!c1.IsNull) && (c1.OutlineLevel == OutlineLevel))
                    prevSibling = c1;
            }
            return prevSibling;
        }

        private Task AboveTask()
        {
            return (Task)m_parentfile.AllTasks[m_parentfile.AllTasks.IndexOf(this) - 1];
        }

        private void BelowSameLevel(Task oldParent)
        {
            ArrayList childIDs = new ArrayList(oldParent.m_children.OrderBy(x => x.ID));

            foreach (Task c1 in childIDs)
            {
                if ((c1.ID > this.ID) && (!c1.IsNull))
                    if (c1.OutlineLevel > this.OutlineLevel)
                    {
                        c1.m_parent = this;
                        oldParent.m_children.Remove(c1);
                        this.m_children.Add(c1);
                    }
                    else break;
            }
        }

        public void SetChildrenOutline(Int32 step)
        {
            foreach (Task c1 in m_children)
            {
                c1.m_OutlineLevel += step;
                c1.m_OutlineLevelOriginal = c1.m_OutlineLevel;
                c1.CheckPredecessors();
                c1.SetChildrenOutline(step);
            }
        }

        public void CalculateSummary(Boolean RecalculateParents)
        {
            if (m_children.Any(t => t.OutlineLevel == this.OutlineLevel)) return;

            DateTime Start = DateTime.MaxValue;
            DateTime Finish = DateTime.MinValue;
            DateTime EarlyStart = DateTime.MaxValue;
            DateTime EarlyFinish = DateTime.MinValue;
            DateTime LateStart = DateTime.MaxValue;
            DateTime LateFinish = DateTime.MinValue;

            double totalSlack = Double.MaxValue;

            if (m_Summary.Bool)
            {
                Boolean isStartPusher, isFinishPusher;
                MPXCalendar calendar1 = this.GetCalendar();

                m_Critical.Bool = false;
                m_Estimated.Bool = false;
                foreach (Task c1 in m_children)
                {
                    isStartPusher = isFinishPusher = true;
                    if (c1.IsManual)
                    {
                        if (c1.Summary.Bool)
                        {
                            if (c1.ScheduledStart.Date < Start) Start = c1.ScheduledStart.Date;
                            if (c1.ScheduledFinish.Date > Finish) Finish = c1.ScheduledFinish.Date;
                        }
                        else
                        {
                            isStartPusher = !c1.PlaceholderStart;
                            isFinishPusher = !c1.PlaceholderFinish;
                        }
                    }
                    if (isStartPusher)
                    {
                        if (c1.Start.Date < Start) Start = c1.Start.Date;
                        if (c1.EarlyStart.Date < EarlyStart) EarlyStart = c1.EarlyStart.Date;
                        if (c1.LateStart.Date < LateStart) LateStart = c1.LateStart.Date;
                    }
                    if (isFinishPusher)
                    {
                        if (c1.Finish.Date > Finish) Finish = c1.Finish.Date;
                        if (c1.EarlyFinish.Date > EarlyFinish) EarlyFinish = c1.EarlyFinish.Date;
                        if (c1.LateFinish.Date > LateFinish) LateFinish = c1.LateFinish.Date;
                    }

                    m_Critical.Bool |= c1.Critical.Bool;
                    m_Estimated.Bool |= c1.Estimated.Bool;

                    if (c1.TotalSlack.MppValue < totalSlack) totalSlack = c1.TotalSlack.MppValue;
                }

                if (Start != DateTime.MaxValue && Finish != DateTime.MinValue)
                {
                    if (IsManual)
                    {
                        m_ScheduledStart.Date = Start;
                        m_ScheduledFinish.Date = Finish;
                        SetSummaryPercent();
                    }
                    else
                    {
                        m_Start.Date = Start;
                        m_Finish.Date = Finish;
                        m_EarlyStart.Date = EarlyStart;
                        m_EarlyFinish.Date = EarlyFinish;
                        m_LateStart.Date = LateStart;
                        m_LateFinish.Date = LateFinish;
                        m_TotalSlack.SetMPPValue(totalSlack);

                        SetSummaryPercent();

                        SetDuration();
                        SetWorkCost();

                        m_PercentWorkComplete.Percent = m_Work.MppValue > 0 ? (decimal)(m_ActualWork.MppValue / m_Work.MppValue * 100) : 0;

                        ActualStart.Date = m_PercentComplete.Percent > 0 ? Start : DateTime.MinValue;
                        ActualFinish.Date = m_PercentComplete.IsCompleted ? Finish : DateTime.MinValue;

                        m_Stop.Date = calendar1.getDate(m_ActualStart.Date, m_ActualDuration);
                        m_Resume.Date = m_Stop.Date;
                    }
                }
            }
            if ((m_parent != null) && (m_parent != this) && RecalculateParents)
            {
                m_parent.CalculateSummary(RecalculateParents);
            }
            SetMetrics(false, true);
        }

        internal void CalculateSummary()
        {
            DateTime Start = DateTime.MaxValue;
            DateTime Finish = DateTime.MinValue;
            DateTime EarlyStart = DateTime.MaxValue;
            DateTime EarlyFinish = DateTime.MinValue;
            DateTime LateStart = DateTime.MaxValue;
            DateTime LateFinish = DateTime.MinValue;

            if (m_Summary.Bool && !IsManual)
            {
                MPXCalendar calendar1 = GetCalendar();
                
                foreach (Task c1 in m_children)
                {
                    if (c1.m_Active != null && this.m_Active != null && c1.m_Active.Bool != this.m_Active.Bool) {   // ignore inactive childs
                        continue;
                    }

                    if (c1.Summary.Bool && c1.IsManual)
                    {
                        if (c1.ScheduledStart.Date < Start) Start = c1.ScheduledStart.Date;
                        if (c1.ScheduledFinish.Date > Finish) Finish = c1.ScheduledFinish.Date;
                    }

                    if (c1.EarlyStart.Date < EarlyStart) EarlyStart = c1.EarlyStart.Date;
                    if (c1.EarlyFinish.Date > EarlyFinish) EarlyFinish = c1.EarlyFinish.Date;
                    if (c1.LateStart.Date < LateStart) LateStart = c1.LateStart.Date;
                    if (c1.LateFinish.Date > LateFinish) LateFinish = c1.LateFinish.Date;
                }
                if (Start != DateTime.MaxValue) m_Start.Date = Start;
                if (Finish != DateTime.MinValue) m_Finish.Date = Finish;
                if (EarlyStart != DateTime.MaxValue) m_EarlyStart.Date = EarlyStart;
                if (EarlyFinish != DateTime.MinValue) m_EarlyFinish.Date = EarlyFinish;
                if (LateStart != DateTime.MaxValue) m_LateStart.Date = LateStart;
                if (LateFinish != DateTime.MinValue) m_LateFinish.Date = LateFinish;
            }
        }

        internal void MoveManual(DateTime newValue, Boolean onlyPlaceholders = false)
        {
            if (IsManual && !IsFixed)
            {
                if (!onlyPlaceholders || (PlaceholderStart && PlaceholderFinish))
                {
                    m_Start.Date = newValue;
                    SetFinish();
                    DateTime earlyStart = DateTime.MinValue, earlyFinish = DateTime.MinValue;
                    Boolean isBlocked = false, isPushed = false;
                    ComputeEarlyDatesPDM(out earlyStart, out earlyFinish, ref isBlocked, out isPushed, DateTime.MinValue, (DateTime)m_Finish, false);
                    if (earlyStart != DateTime.MinValue)
                    {
                        m_Start.Date = m_EarlyStart.Date = earlyStart;
                        m_Finish.Date = m_EarlyFinish.Date = earlyFinish;
                    }
                    SetMetrics();
                }
            }
        }

        internal DateTime getDate(MPXCalendar calendar, DateTime date, MPPDuration duration, Int32 direction = 1)
        {
            if ((date == DateTime.MinValue) || (date == DateTime.MaxValue))
            {
                return date;
            }
            else if (duration.IsElapsed())
            {
                return date.AddMinutes(duration.MppValue / 10 * direction);
            }
            else return getDate(calendar, date, TimeSpan.FromMinutes(duration.MppValue / 10 * direction), false);
        }

        internal DateTime getDate(MPXCalendar calendar, DateTime date, TimeSpan span, Boolean ignoreType = false, Boolean useSplit = true)
        {
            return hasSplit && (!IsFixedDuration || ignoreType) && useSplit ? calendar.getDate(date, span, m_splits) : calendar.getDate(date, span);
        }

        private void SetStart()
        {
            MPXCalendar calendar1 = GetCalendar();

            m_Start.Date = getDate(calendar1, m_Finish.Date, m_Duration.Span().Negate());
        }

        internal DateTime GetDateStartingFrom(DateTime startingDate, TimeSpan span)
        {
            MPXCalendar calendar1 = GetCalendar();

            if (IsManual && !calendar1.isWorkingDate(startingDate))
            {
                MPXCalendarException mce1 = calendar1.getDayException(startingDate);
                calendar1.Exceptions.Add(mce1);
                calendar1.ClearCalendarHoursCache();
            }
            return getDate(calendar1, startingDate, span, false);
        }

        internal DateTime getFinish(Boolean ignoreType = false)
        {
            MPXCalendar calendar = GetCalendar();

            if (IsManual && !calendar.isWorkingDate((DateTime)m_Start))
            {
                MPXCalendarException mce1 = calendar.getDayException((DateTime)m_Start);
                calendar.Exceptions.Add(mce1);
                calendar.ClearCalendarHoursCache();
            }
            return getDate(calendar, m_Start.Date, m_Duration.Span(), ignoreType, true);
        }

        internal void SetFinish(Boolean ignoreType = false)
        {
            m_Finish.Date = getFinish(ignoreType);
        }

        internal MPPDuration GetDurationTo(DateTime finishDate)
        {
            MPPDuration duration1;
            TimeUnitsEnum unit1 = m_Summary.Bool ? ParentFile.Options.Schedule.DurationTypeUnits : m_Duration.Type;
            if (hasSplit && !IsFixedDuration)
            {
                MPXCalendar calendar1 = GetCalendar();

                if (IsManual)
                {
                    if (!calendar1.isWorkingDate((DateTime)m_Start))
                    {
                        MPXCalendarException mce1 = calendar1.getDayException((DateTime)m_Start);
                        calendar1.Exceptions.Add(mce1);
                        calendar1.ClearCalendarHoursCache();
                    }
                    if (!calendar1.isWorkingDate((DateTime)m_Finish))
                    {
                        MPXCalendarException mce1 = calendar1.getDayException((DateTime)m_Finish);
                        calendar1.Exceptions.Add(mce1);
                        calendar1.ClearCalendarHoursCache();
                    }
                }
                TimeSpan ts = calendar1.getDuration((DateTime)m_Start, finishDate, m_splits);
                duration1 = new MPPDuration(ParentFile, ts, unit1, false);
            }
            else
            {
                MPXCalendar calendar1 = GetCalendar(true);

                duration1 = new MPPDuration(ParentFile, m_Start.Date, finishDate, calendar1, MPPUtility.getDurationUnits(unit1), m_Estimated.Bool);
            }
            return duration1;
        }

        internal MPPDuration GetDuration()
        {
            MPXCalendar calendar1 = GetCalendar();

            if (IsManual)
            {
                if (!calendar1.isWorkingDate((DateTime)m_Start))
                {
                    MPXCalendarException mce1 = calendar1.getDayException((DateTime)m_Start);
                    calendar1.Exceptions.Add(mce1);
                    calendar1.ClearCalendarHoursCache();
                }
                if (!calendar1.isWorkingDate((DateTime)m_Finish))
                {
                    MPXCalendarException mce1 = calendar1.getDayException((DateTime)m_Finish);
                    calendar1.Exceptions.Add(mce1);
                    calendar1.ClearCalendarHoursCache();
                }
            }
            TimeUnitsEnum unit1 = m_Summary.Bool ? m_parentfile.Options.Schedule.DurationTypeUnits : m_Duration.Type;
            TimeSpan ts = calendar1.getDuration((DateTime)m_Start, (DateTime)m_Finish, m_splits);
            return new MPPDuration(ParentFile, ts, unit1, false);
        }

        public void SetDuration()
        {
            MPXCalendar calendar1 = GetCalendar(true);
            TimeUnitsEnum unit1 = m_Summary.Bool ? m_parentfile.Options.Schedule.DurationTypeUnits : m_Duration.Type;
            if (hasSplit && !IsFixedDuration) m_Duration = GetDuration();
            else m_Duration = new MPPDuration(ParentFile, m_Start.Date, m_Finish.Date, calendar1, MPPUtility.getDurationUnits(unit1), m_Estimated.Bool);
            if (hasSplit) UpdateSplits();
            SetActualAndRemainingDuration();
        }


        internal Boolean hasBaseline
        {
            get
            {
                return m_BaselineStart != null && m_BaselineFinish != null && m_BaselineStart.Date != DateTime.MinValue && m_BaselineFinish.Date != DateTime.MinValue;
            }
        }

        internal Boolean hasBaselineAny
        {
            get
            {
                return hasBaselineStart || hasBaselineFinish || hasBaselineDuration || hasBaselineWork || hasBaselineCost;
            }
        }

        internal Boolean hasBaselineStart
        {
            get
            {
                return m_BaselineStart != null && m_BaselineStart.Date != DateTime.MinValue;
            }
        }

        internal Boolean hasBaselineFinish
        {
            get
            {
                return m_BaselineFinish != null && m_BaselineFinish.Date != DateTime.MinValue;
            }
        }

        internal Boolean hasBaselineDuration
        {
            get
            {
                return m_BaselineDuration != null && m_BaselineDuration.Duration != 0;
            }
        }

        internal Boolean hasBaselineCost
        {
            get
            {
                return m_BaselineCost != null && m_BaselineCost.Cost != 0;
            }
        }

        internal Boolean hasBaselineWork
        {
            get
            {
                return m_BaselineWork != null && m_BaselineWork.Work != 0;
            }
        }

        public void SetMetrics(Boolean metricsOnly = false, Boolean linksColorReset = true)
        {
            if (IsNull)
                return;

            DateTime earliest = ParentFile.EarliestStart.Date;
            Metrics.Start = (m_Start.Date - earliest).TotalDays;
            Metrics.Finish = (m_Finish.Date - earliest).TotalDays;

            Metrics.CompleteThrough = Metrics.Start + ((Metrics.Finish - Metrics.Start) * (double)PercentComplete.Percent / 100);
            if (Metrics.CompleteThrough == Metrics.Start) Metrics.CompleteThrough = double.NaN;

            SetSplitDates();
            Metrics.Splits = new double[Splits.Count];
            Int32 i = 0;
            foreach (DateTime s1 in Splits)
            {
                Metrics.Splits[i++] = (s1 - earliest).TotalDays;
            }

            if (m_Deadline.Date != DateTime.MinValue) Metrics.Deadline = (m_Deadline.Date - earliest).TotalDays;
            else Metrics.Deadline = double.NaN;

            if (hasBaseline)
            {
                Metrics.BaselineStart = (m_BaselineStart.Date - earliest).TotalDays;
                Metrics.BaselineFinish = (m_BaselineFinish.Date - earliest).TotalDays;
            }
            else
            {
                Metrics.BaselineStart = double.NaN;
                Metrics.BaselineFinish = double.NaN;
            }

            if (!metricsOnly)
            {
                TooltipText = BaselineTooltipText = "";
                if (linksColorReset)
                {
                    LinkColorReset();
                }
            }
        }

        public TextStyleEx GetTextStyle(ViewData view, Int32 field = 0xFFFF)
        {
            TextStyleEx textStyle1 = null;
            TextStyle textStyle2 = null;
            Format format1 = null;

            Task t = this;
            if (t.Styles.Contains(view.Name))
            {
                format1 = (Format)t.Styles[view.Name];
            }

            if (format1 != null)
            {
                if (format1.HasTextStyles)
                    if (format1.TextStyles.ContainsKey(field)) textStyle1 = (TextStyleEx)format1.TextStyles[field];
                    else if (format1.TextStyles.ContainsKey(0xFFFF)) textStyle1 = (TextStyleEx)format1.TextStyles[0xFFFF];
            }
            if (!t.IsNull)
            {
                if (view.ScreenType == ScreenTypes.TIMELINE)
                {
                    TextStyleEx tse1 = new TextStyleEx("Arial", (float)8, unchecked((int)0xff000000), false, false, false, false) { backColor = unchecked((int)0xffdfebf7), darkBackColor = unchecked((int)0xffa9c9e7) };
                    textStyle2 = new TextStyle(tse1);
                }
                else
                {
                    if (t.Critical.Bool) textStyle2 = view.TextStyles[3];
                    else textStyle2 = view.TextStyles[2];

                    if (t.Milestone.Bool) textStyle2 = view.TextStyles[5];
                    if (t.Summary.Bool) textStyle2 = view.TextStyles[4];

                    if ((t.UniqueID == 0) || t.IsSubproject)
                    {
                        if (view.TextStyles.ElementAtOrDefault(14) != null)
                        {
                            textStyle2 = view.TextStyles[14];
                        }
                    }
                    if (t.Marked.Bool) textStyle2 = view.TextStyles[13];
                    if (t.ExternalTask.Bool) textStyle2 = view.TextStyles[TASK_RTF_NOTES];

                    if (t.Active != null && !t.Active.Bool)
                    {
                        if (view.TextStyles.Length > 18)
                        {
                            textStyle2 = view.TextStyles[18];
                        }
                    }

                    if (t.Highlighted.Contains(view.Name))
                    {
                        textStyle2 = view.TextStyles[0];
                    }
                }
            }

            if (textStyle1 == null || textStyle1.Cleared) // no styles: ignore textStyle1
            {
                if (textStyle2 != null) textStyle1 = new TextStyleEx(textStyle2);
                else textStyle1 = new TextStyleEx();
            }
            else if (textStyle2 != null)
            {
                if (textStyle1.isTextColorUnset || textStyle1.isBackColorUnset)
                {
                    textStyle1 = new TextStyleEx(textStyle1, textStyle2);
                }
            }
            return textStyle1;
        }

        public void SetTextStyle(ViewData view, TextStyleEx style, Int32 field = 0xFFFF)
        {
            Format format1;
            Task t = this;
            if (t.Styles.Contains(view.Name))
            {
                format1 = (Format)t.Styles[view.Name];
            }
            else
            {
                format1 = new Format();
                t.Styles.Add(view.Name, format1);
            }
            format1.SetTextStyle(style, field);
        }

        public void ClearFormatting(ViewData view, Int32 field = 0xFFFF)
        {
            Format format1;
            Task t = this;
            if (t.Styles.Contains(view.Name))
            {
                format1 = (Format)t.Styles[view.Name];
            }
            else
            {
                format1 = new Format();
                t.Styles.Add(view.Name, format1);
            }
            format1.ClearFormatting(field);
        }

        internal void LinkColorReset()
        {
            foreach (ViewData v1 in m_parentfile.Views.Values)
            {
                if (v1.ScreenType == ScreenTypes.GANTT_CHART) SetLinksColor(m_parentfile, v1.Name);
            }
        }

        internal void SetSummaryPercent()
        {
            List<Task> subtasks = GetAllChildren();
            if (subtasks.Count == 0) return;

            double totalWork = 0, totalActualWork = 0, totalDuration = 0, totalActualDuration = 0;
            Boolean anyInactive = true, anyZeroDur = true, isSummaryInactive = false;
            foreach (Task task1 in subtasks)
            {
                // skip inactive tasks
                if (task1.Active != null && !task1.Active.Bool) continue;

                isSummaryInactive = true;
                if (task1.Duration.MppValue != 0)
                {
                    anyZeroDur = false;
                }
                totalWork += task1.Duration.MppValue;
                totalActualWork += task1.ActualDuration.MppValue;
                totalDuration += task1.Work.MppValue;
                totalActualDuration += task1.ActualWork.MppValue;

                if (task1.PercentComplete.Percent < 100) anyInactive = false;
            }

            if (totalWork>0)
            {
                m_PercentComplete.Percent = (decimal)(totalActualWork / totalWork * 100);
                Boolean isCompleted = ((!IsManual && Math.Abs(totalActualDuration - totalDuration) < 0.0001) || (IsManual && totalWork == totalActualWork));
                m_PercentComplete.CanShow100Percent = anyInactive && isCompleted;
            }
            else
            {
                if (anyZeroDur && anyInactive && IsActive && isSummaryInactive)
                {
                    m_PercentComplete.Percent = 100;
                    m_PercentComplete.CanShow100Percent = true;
                }
                else
                {
                    m_PercentComplete.Percent = 0;
                    m_PercentComplete.CanShow100Percent = false;
                }
            }
        }

        internal void SetPercent(MPPPercent mValue)
        {
            if (m_Active != null && !m_Active.Bool) return;

            MPXCalendar calendar1 = this.GetCalendar();

            m_PercentComplete.Percent = mValue.Percent; 
            m_PercentWorkComplete.Percent = mValue.Percent;
            m_ActualStart.Date = mValue.Percent > 0 ? m_Start.Date : DateTime.MinValue;
            m_ActualFinish.Date = mValue.Percent == 100 ? m_Finish.Date : DateTime.MinValue;

            SetActualAndRemainingDuration();

            if (m_Type.TaskType == MPPTaskTypeEnum.FIXED_DURATION)
                m_Stop.Date = calendar1.getDate(m_ActualStart.Date, m_ActualDuration);
            else
                m_Stop.Date = calendar1.getDate(m_ActualStart.Date, m_ActualDuration.Span(), m_splits);
  
            m_Resume.Date = m_Stop.Date != DateTime.MinValue ? calendar1.getNextWorkingDate(m_Stop.Date) : DateTime.MinValue;
            
            if (mValue.Percent > 0) ClearLevelingDelay();

        }

        internal void RefreshProgress()
        {
            SetPercent(m_PercentComplete);
        }

        internal void UpdatePercentCompleteAfterEditingFinishDate(MPPDuration oldDuration, Boolean callSetDuration = false)
        {
            if (m_PercentComplete.Percent > 0)
            {
                if (callSetDuration)
                {
                    this.SetDuration();
                }
                MPPDuration newDuration = GetDuration();
                if (newDuration.MppValue != 0)
                {
                    m_PercentComplete.Percent = m_PercentComplete.Percent * (Decimal)(oldDuration.MppValue > 0 ? oldDuration.MppValue / newDuration.MppValue : 0);
                
                    if (m_PercentComplete.Percent >= 100)
                    {
                        m_PercentComplete.Percent = 100;
                    }
                }
                SetPercent(m_PercentComplete);
            }
        }

        private List<Task> GetAllChildren()
        {
            List<Task> subtasks = new List<Task>();
            if (Summary.Bool)
            {
                Boolean start = false;
                foreach (Task t1 in m_parentfile.AllTasks)
                {
                    if (t1.IsNull) continue;

                    if (start)
                    {
                        if (t1.OutlineLevel > this.OutlineLevel)
                        {
                            if (!t1.Summary.Bool) subtasks.Add(t1);
                        }
                        else break;
                    }
                    if (t1 == this) start = true;
                }
            }
            return subtasks;
        }

        private List<Task> GetAllChildrenSummariesIncluded()
        {
            List<Task> subtasks = new List<Task>();
            if (Summary.Bool)
            {
                Boolean start = false;
                foreach (Task t1 in m_parentfile.AllTasks)
                {
                    if (t1.IsNull) continue;

                    if (start)
                    {
                        if (t1.OutlineLevel > this.OutlineLevel)
                        {
                            subtasks.Add(t1);
                        }
                        else break;
                    }
                    if (t1 == this) start = true;
                }
            }
            return subtasks;
        }

    }
}
