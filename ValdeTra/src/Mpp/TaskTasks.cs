/*
 * Derives scheduling values for a project task: it rolls up summary tasks from their children,
 * computes slacks and runs forward passes that set early start and finish dates, with a separate
 * pass for as-late-as-possible tasks. The static helpers walk a task sequence and call the
 * matching instance method on each task in the order given. Each instance method reads the dates
 * already stored on the task's predecessors, successors, parent and children, and writes back to
 * the task's own date fields. So the order of the sequence decides which neighbour values each
 * task sees. Durations and lags are turned into minutes by dividing MppValue by 10.
 */
using ValdeTra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Class that represents a Task object from an MS Project file, as defined in Table 2.23 of the Book
    /// 
    /// </summary>
    public partial class Task : ValdeTra.Support.Collections.ICloneable, IDisposable
    {
        /// <summary>
        /// Calculates the values of a summary task from its children: percentages, durations, work,
        /// actual start and finish dates and the stop and resume dates.
        /// </summary>
        /// <param name="RecalculateParents">Whether the parent tasks are recalculated as well</param>
        public void CalculateSummaryPDM(bool RecalculateParents)
        {
            // Do this just to the Uppermost Summary Task
            if (m_children.Any(t => t.OutlineLevel == OutlineLevel)) return;
            // The rollup below runs only for summary tasks. The early return above already stopped
            // the call when any child has this task's OutlineLevel. Non-summary tasks go straight
            // on to the parent recalculation and SetMetrics.
            if (m_Summary.Bool)
            {
                // A manual summary keeps its own Duration and derives its actual and remaining
                // durations from its percent complete. An automatic summary recomputes durations
                // from its children through SetDuration.
                if (IsManual)
                {
                    //Manual summary Tasks!
                    //Duration, Estimated, Work set in SetDuration()

                    //set % complete manually 
                    SetSummaryPercent();

                    if (PercentComplete != null)  // MS Project Compatibility OK
                    {
                        // Actual duration is Duration × percent ÷ 100, rounded to two decimals,
                        // truncated by the int cast, and kept in the same duration units. For
                        // example, 4801 × 33% = 1584.33, which gives 1584.
                        ActualDuration = new MPPDuration(this.ParentFile, (int)Math.Round(this.Duration.MppValue * (double)this.PercentComplete.Percent / 100.0, 2), this.Duration.TypeAsInt);
                        // Remaining duration is whatever is left of Duration after the actual
                        // part. For example, 4800 − 1200 = 3600.
                        RemainingDuration = this.Duration - this.ActualDuration;
                    }
                    SetAssignments();
                    SetWorkCost();
                }
                else
                {
                    //Begin automatic summary task
                    Estimated.Bool = ChildTasks.Any(task => !task.IsManual && task.Estimated.Bool);
                    // The estimated flag above is true when any automatic child is estimated. The
                    // summary percent is set before the duration, assignments and work/cost steps
                    // that follow.
                    SetSummaryPercent();
                    SetDuration();
                    SetAssignments();
                    SetWorkCost();
                    // Percent work complete is actual work ÷ work × 100. It is read after
                    // SetWorkCost has run in this branch. Zero work gives 0 instead of dividing by
                    // zero. For example, 12 of 40 gives 30.
                    m_PercentWorkComplete.Percent = m_Work.MppValue > 0 ? (decimal)( (m_ActualWork.MppValue / m_Work.MppValue)* 100.0 ) : 0; // 19.48 PDM
                }

                //End automatic summary task

                if (RemainingDuration.Duration != this.Duration.Duration
				    && ((DateTime)ActualStart == DateTime.MinValue || (DateTime)ActualStart == DateTime.MaxValue))
                {
                    // This runs when the remaining duration differs from the duration (some
                    // progress) and ActualStart is unset, where MinValue or MaxValue count as
                    // unset. The summary then takes its planned Start as its actual start. This
                    // applies when there is no work or some work has been done.
                    if ((Work.Work == 0 || RemainingWork.Work != Work.Work))
                    {
                        ActualStart.Date = (DateTime)Start;
                        // A fully complete summary also copies its planned Finish into
                        // ActualFinish in the same step.
                        if (PercentComplete.IsCompleted)
                        {
                            ActualFinish.Date = (DateTime)Finish;
                        }
                    }
                }
                else if (RemainingDuration.Duration == this.Duration.Duration
                    && RemainingWork.Work == Work.Work
                    && !IsManual)
                {
                    // This path covers an automatic summary with no recorded progress. Its actual
                    // start becomes the earliest actual start among its direct children, skipping
                    // children whose actual start is null or MinValue.
                    IEnumerable<DateTime> start = from task in m_children
                                                  where task.ActualStart != null && task.ActualStart.Date != DateTime.MinValue
                                                  select task.ActualStart.Date;

                    if (start.Count() > 0)
                    {
                        // Ordering by ticks and taking the first gives the minimum date. With no
                        // started child, the else branch clears ActualStart to MinValue.
                        ActualStart.Date = start.OrderBy(date => date.Ticks).First();
                    }
                    else { ActualStart.Date = DateTime.MinValue; }
                }

                // For automatic summaries, a complete task with no actual finish gets Finish. An
                // incomplete one has its actual finish cleared. A complete one that already has an
                // actual finish keeps it. After that, any started direct child sets ActualStart to
                // the planned Start, which overrides the earliest-child date chosen above.
                if (!IsManual)
                {
                    if (PercentComplete.IsCompleted
                        && ((DateTime)ActualFinish == DateTime.MinValue || (DateTime)ActualFinish == DateTime.MaxValue))
                    {
                        ActualFinish.Date = (DateTime)Finish;
                    }
                    else if (!PercentComplete.IsCompleted)
                    {
                        ActualFinish.Date = DateTime.MinValue;
                    }

                    //Obtiene la fecha actual de start de los hijos
                    bool started = m_children.Any(t => t.ActualStart != null && t.ActualStart.Date != DateTime.MinValue);
                    // if any child task has started, the summary task has started too
                    if (started) ActualStart.Date = (DateTime)Start;
                }
                // The stop date defaults to the actual start. If children that share that same
                // actual start have a Stop date, the earliest of those dates is used instead.
                var hardStart = ActualStart.Date;
                var hardStops = from task in m_children
                                where task.Stop != null && task.Stop.Date !=DateTime.MinValue && task.ActualStart.Date == ActualStart.Date
                                select task.Stop.Date;

                if (hardStops.Count() > 0) hardStart = hardStops.Min();

                m_Stop.Date = hardStart;
                // Resume is always set equal to Stop here.
                m_Resume.Date = m_Stop.Date;

            }
            // The m_parent != this check keeps a task that is its own parent from recursing
            // forever. Each parent repeats the rollup with the same flag, so the chain climbs
            // until a parent has no parent. It also stops early if a parent returns at its
            // outline-level check.
            if (m_parent != null && m_parent != this && RecalculateParents)
            {
                m_parent.CalculateSummaryPDM(RecalculateParents);
            }

            // SetMetrics runs for summary and non-summary tasks alike. It does not run only when
            // the outline-level check at the top returned early.
            SetMetrics(false, true);
        }

        /// <summary>
        /// Calculates the slacks of all Task objects. These slacks involve values such as StartSlack, FreeSlack, FinishSlask and TotalSlack.
        /// </summary>
        public void ComputeSlacks()
        {
            // This single calendar measures every slack below.
            MPXCalendar cal = GetCalendar(false); // OK 18.54

            // Any exception is caught and ignored. Slack fields assigned before the failure keep
            // their new values, and the rest keep their previous ones.
            try
            {
                DateTime start = EarlyStart.Date;
                DateTime lateStart = LateStart.Date;
                DateTime finish = EarlyFinish.Date;
                DateTime lateFinish = LateFinish.Date;

                // With a leveling delay on an automatic task, the start is rebuilt backwards from
                // the early finish. For must-start-on, must-finish-on and as-late-as-possible
                // constraints it comes back unchanged.
                start = ComputeDelayedStartPDM(start, finish, cal);

                // Start slack is the calendar span from early start to late start, and finish
                // slack the span from early finish to late finish. Both can be negative when the
                // early date is after the late date.
                StartSlack = new MPPDuration(ParentFile, cal.getTimeSpan(start, lateStart, true));
                FinishSlack = new MPPDuration(ParentFile, cal.getTimeSpan(finish, lateFinish, true));


                // Negative slack is kept only when hasSuccessorDeadline is set. Otherwise both
                // slacks are clamped to zero.
                if (!hasSuccessorDeadline)
                {
                    if (StartSlack.Span() < TimeSpan.Zero) StartSlack = new MPPDuration(ParentFile, TimeSpan.Zero);
                    if (FinishSlack.Span() < TimeSpan.Zero) FinishSlack = new MPPDuration(ParentFile, TimeSpan.Zero);
                }

                // For an untouched task (0%), total slack is the smaller of the two slacks. With
                // any progress it is finish slack. For example, start 2d and finish 3d gives 2d at
                // 0% but 3d at 10%.
                if (StartSlack.Span() < FinishSlack.Span() && PercentComplete.Percent == 0)
                {
                    TotalSlack = StartSlack;
                }
                else
                {
                    TotalSlack = FinishSlack;
                }

                // A task with no successors gets free slack equal to its total slack.
                if (Successors.Count() == 0)
                {
                    FreeSlack = TotalSlack;
                }
                else
                {
                    // Free slack is the smallest calendar gap across all successors. Each gap runs
                    // from this task's date in the link, moved by the link lag through getDate, to
                    // the successor's early date. Finish-finish links go finish to finish,
                    // finish-start go finish to start, start-finish go start to finish, and
                    // start-start go start to start.
                    double? minSuccessor = null;
                    foreach (MPPRelation item in Successors)
                    {
                        // A relation type not handled in the switch leaves this gap at 0, and that
                        // 0 still competes for the minimum.
                        double successor = 0;
                        switch (item.Type)
                        {
                            case RelationEnum.FINISH_FINISH:
                                successor = ((cal.getDurationInMinutes(getDate(cal, EarlyFinish.Date, item.Duration, 1), item.RelTask.EarlyFinish.Date)).Duration);
                                break;
                            case RelationEnum.FINISH_START:
                                successor = ((cal.getDurationInMinutes(getDate(cal, EarlyFinish.Date, item.Duration, 1), item.RelTask.EarlyStart.Date)).Duration);
                                break;
                            case RelationEnum.START_FINISH:
                                successor = ((cal.getDurationInMinutes(getDate(cal, EarlyStart.Date, item.Duration, 1), item.RelTask.EarlyFinish.Date)).Duration);
                                break;
                            case RelationEnum.START_START:
                                successor = ((cal.getDurationInMinutes(getDate(cal, EarlyStart.Date, item.Duration, 1), item.RelTask.EarlyStart.Date)).Duration); // OK 18:54
                                break;
                        }
                        // The first successor always seeds the minimum. Later ones replace it only
                        // when strictly smaller.
                        if ((!minSuccessor.HasValue) || (successor < minSuccessor))
                        {
                            minSuccessor = successor;
                        }
                    }
                    if (!minSuccessor.HasValue)
                    {
                        FreeSlack = TotalSlack;
                    }
                    else
                    {
                        // The minimum gap in minutes becomes the free slack as is. Unlike start
                        // and finish slack, it is not clamped at zero.
                        FreeSlack = new MPPDuration(ParentFile, TimeSpan.FromMinutes(minSuccessor.Value));
                    }
                }
                // A completed task always gets zero free slack, whatever the successors give.
                if (PercentComplete.IsCompleted) FreeSlack = new MPPDuration(ParentFile, TimeSpan.FromMinutes(0)); //PDM_18:56
                // All four slacks are re-expressed in the unit type of the task's Duration, after
                // the minutes-based values above.
                StartSlack.ChangeUnits(Duration.Type);
                FinishSlack.ChangeUnits(Duration.Type);
                FreeSlack.ChangeUnits(Duration.Type);
                TotalSlack.ChangeUnits(Duration.Type);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets the start and finish dates for all Task objects passed
        /// </summary>
        /// <param name="projectFile">File whose tasks are scheduled</param>
        /// <param name="tasks">Tasks of a file</param>
        public static void SetScheduledDatesPDM(MPPFile projectFile, IEnumerable<Task> tasks)
        {
            // Tasks are processed strictly in the sequence's order, one instance call each.
            foreach (Task task in tasks)
            {
                task.SetScheduledDatesPDM();
            }
        }
        /// <summary>
        /// Gets the number of tasks in project file and if this is more than 0, sets early starting and finishing dates for each one.
        /// </summary>
        /// <param name="projectFile">File whose tasks have attribute Early dates</param>
        /// <param name="tasks">Tasks of a file</param>
        public static void SetEarlyDatesPDM(MPPFile projectFile, IEnumerable<Task> tasks)
        {
            // An empty sequence returns at once. Otherwise each task runs its forward pass in the
            // given order and reads the early dates already stored on its predecessors, parent and
            // subtasks.
            if (tasks.Count() == 0) return;

            foreach (Task task in tasks)
            {
                task.SetEarlyDatesPDM();
            }
        }

        public static void SetEarlyDatesPDM_ALAP(MPPFile projectFile, IEnumerable<Task> tasks)
        {
            if (tasks.Count() == 0) return;

            // The flags are set for every task before any task is processed. The per-task pass
            // filters predecessors on hasPredecessorALAP, so a predecessor later in the sequence
            // must already be flagged. A null ConstraintType gives a false flag.
            foreach (Task task in tasks)
                task.hasPredecessorALAP = task.ConstraintType?.Type == ConstraintTypeEnum.AS_LATE_AS_POSSIBLE;

            foreach (Task task in tasks)
            {
                task.SetEarlyDatesPDM_ALAP();
            }
        }

        public void ComputeEarlyDatesPDM(out DateTime earlyStart, out DateTime earlyFinish, ref bool schedulingConflict, out bool shouldRespectConstraint, DateTime calculatedStart, DateTime calculatedFinish, bool getDateFromSummary = true)
        {
            // Both outputs start at MinValue, and each predecessor can only push them later.
            // shouldRespectConstraint stays true only when no predecessor is considered.
            earlyStart = DateTime.MinValue;
            earlyFinish = DateTime.MinValue;
            shouldRespectConstraint = true;
            var calendar = GetCalendar(false); // OK - 18.54

            // This is the task's own duration in minutes, not a link lag. It turns a start into a
            // finish. For example, MppValue 4800 gives 480 minutes.
            var lagToUse = TimeSpan.FromMinutes(Duration.MppValue / 10.0);

            foreach (var specificPredecessor in GetAllPredecessors2PDM())
            {
                // An active task skips missing or inactive predecessors. An inactive task
                // considers all of them.
                if (IsActive && (specificPredecessor.RelTask == null || !specificPredecessor.RelTask.IsActive))
                    continue;

                // Any predecessor that gets this far tells the caller that link dates, not
                // constraints, drove the result.
                shouldRespectConstraint = false;

                DateTime constrainedByPredecessorStart = DateTime.MinValue;
                DateTime constrainedByPredecessorFinish = DateTime.MinValue;

                var predStart = (DateTime)specificPredecessor.RelTask.EarlyStart;
                var predFinish = (DateTime)specificPredecessor.RelTask.EarlyFinish;

                switch (specificPredecessor.Type)
                {
                    // The link lag is applied to the predecessor's early finish. An elapsed lag is
                    // added as plain clock time. Otherwise it is moved along the calendar and, for
                    // tasks with non-zero duration, snapped by calendar.getStart. The finish then
                    // adds the task's own duration.
                    case RelationEnum.FINISH_START:                     // Effect of -> I am a successor
                        {
                            // First compute early start
                            if (specificPredecessor.Duration.IsElapsed())
                            {
                                constrainedByPredecessorStart = predFinish + TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0);
                            }
                            else
                            {
                                constrainedByPredecessorStart = getDate(calendar, predFinish,
                                    TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0), false, false);
                                if (Duration.MppValue != 0)
                                {
                                    constrainedByPredecessorStart = calendar.getStart(constrainedByPredecessorStart);
                                }
                            }
                            // Then compute early finish
                            constrainedByPredecessorFinish = getDate(calendar, constrainedByPredecessorStart, lagToUse, false, true);
                            break;
                        }
                    // This works like finish-start but measures from the predecessor's early
                    // start. Snapping here depends on Duration.Duration > 0 instead of MppValue.
                    case RelationEnum.START_START:
                        {
                            // First compute early start
                            if (specificPredecessor.Duration.IsElapsed())
                            {
                                constrainedByPredecessorStart = predStart + TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0);
                            }
                            else
                            {
                                constrainedByPredecessorStart = getDate(calendar, predStart,
                                    TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0), false, true);
                                if (Duration.Duration > 0)
                                {
                                    constrainedByPredecessorStart = calendar.getStart(constrainedByPredecessorStart);
                                }
                            }
                            // Then compute early finish
                            constrainedByPredecessorFinish = getDate(calendar, constrainedByPredecessorStart, lagToUse, false, true);
                            break;
                        }
                    // The lagged predecessor start gives this task's finish. The start is then
                    // found by walking the task's own duration backwards on the calendar.
                    case RelationEnum.START_FINISH:
                        {
                            if (specificPredecessor.Duration.IsElapsed())
                            {
                                constrainedByPredecessorFinish = predStart + TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0);
                            }
                            else
                            {
                                constrainedByPredecessorFinish = getDate(calendar, predStart, TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0), false, true);
                            }
                            // Siempre se ejecuta la siguiente línea de código
                            constrainedByPredecessorStart = getDate(calendar, constrainedByPredecessorFinish, lagToUse.Negate(), false, true);
                            break;
                        }
                    // The lagged predecessor finish gives this task's finish. The start is walked
                    // back by the duration, and the finish is rebuilt forward from that start.
                    case RelationEnum.FINISH_FINISH:                    // Effect of -> I am a successor
                        {
                            // First compute early finish
                            if (specificPredecessor.Duration.IsElapsed())
                            {
                                constrainedByPredecessorFinish = predFinish + TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0);
                            }
                            else
                            {
                                constrainedByPredecessorFinish = getDate(calendar, predFinish, TimeSpan.FromMinutes(specificPredecessor.Duration.MppValue / 10.0), false, true);
                            }
                            // Then compute early start
                            constrainedByPredecessorStart = getDate(calendar, constrainedByPredecessorFinish, lagToUse.Negate(), false, true);
                            constrainedByPredecessorFinish = getDate(calendar, constrainedByPredecessorStart, lagToUse, false, true);
                            // If the rebuilt finish is earlier than calculatedFinish (the caller's
                            // current finish), the start is reset to MinValue, so this link cannot
                            // win the comparison below.
                            if (constrainedByPredecessorFinish < calculatedFinish)  //  OK 14.59
                            {
                                constrainedByPredecessorStart = DateTime.MinValue;
                            }
                            break;
                        }
                }
                // The latest constrained start wins, and its finish travels with it. On equal
                // starts the earlier predecessor's finish is kept.
                if (earlyStart < constrainedByPredecessorStart)
                {
                    earlyStart = constrainedByPredecessorStart;
                    earlyFinish = constrainedByPredecessorFinish;
                }
            }

            // With getDateFromSummary, the start is never earlier than the parent's early start,
            // and the finish is recomputed from it.
            if (getDateFromSummary && ParentTask != null)
            {
                if (ParentTask.EarlyStart.Date > earlyStart)
                {
                    earlyStart = ParentTask.EarlyStart.Date;
                    earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                }
            }
        }

        /// <summary>
        /// Computes the early start date for for a task linked by FS with its predecessor
        /// </summary>
        /// <param name="calendar">Calendar for this task</param>
        /// <param name="predFinish">Predecessor task finish date</param>
        /// <param name="lag">Lag (or duration) between task and backward task.</param>
        /// <returns>Date marking the beginning of my task depending on finish date of backward task</returns>
        public DateTime CoumputeEarlyStartPDM_FS(MPXCalendar calendar, MPPDate predFinish, MPPDuration lag)
        {
            // This repeats the finish-start branch of ComputeEarlyDatesPDM on its own and returns
            // only the start. The as-late-as-possible pass uses it.
            DateTime trueStart;

            // First compute early start
            if (lag.IsElapsed())
            {
                // An elapsed lag is plain clock time. For example, lag MppValue 600 adds 60
                // minutes.
                trueStart = predFinish.Date + TimeSpan.FromMinutes(lag.MppValue / 10.0);
            }
            else
            {
                trueStart = getDate(calendar, (DateTime)predFinish,
                    TimeSpan.FromMinutes(lag.MppValue / 10.0), false, false);
                if (Duration.MppValue != 0)
                {
                    trueStart = calendar.getStart(trueStart);
                }
            }
            return trueStart;

        }
        /// <summary>
        /// Computes a new Start date for the calling task based at its finish date and calendar
        /// </summary>
        /// <param name="start">Original start date for a task</param>
        /// <param name="finish">Finish date for a task</param>
        /// <param name="calendar">Calendar for this task</param>
        /// <returns>A DateTime, computed from parameters, marking the beginning of a delayed task</returns>
        private DateTime ComputeDelayedStartPDM(DateTime start, DateTime finish, MPXCalendar calendar = null)
        {
            // Tasks pinned by must-start-on, must-finish-on or as-late-as-possible keep the start
            // they were given.
            if (ConstraintType.Type == ConstraintTypeEnum.MUST_FINISH_ON ||
                ConstraintType.Type == ConstraintTypeEnum.MUST_START_ON ||
                ConstraintType.Type == ConstraintTypeEnum.AS_LATE_AS_POSSIBLE) return start;  // DEPENDE DEL CONSTRAINT
            else
            {
                // Only automatic tasks with a leveling delay are moved. The start becomes the
                // finish minus the duration on the calendar, snapped to a working start. A
                // calendar is fetched when none is passed.
                if (hasLevelingDelay && !IsManual)
                {
                    if (calendar == null) calendar = GetCalendar(false); // OK 18:55
                    var nDuration = TimeSpan.FromMinutes(m_Duration.MppValue / 10);
                    start = getDate(calendar, finish, nDuration.Negate(), false, true);

                    start = calendar.getStart(start);
                }
                return start;
            }
        }
        /// <summary>
        /// Computes a new Finish date for the calling task based at its start date and calendar
        /// </summary>
        /// <param name="calendar">Calendar for this task</param>
        /// <param name="start">Start date (by now) for a task</param>
        /// <param name="finish">Finish date (by now) for a task</param>
        /// <returns>A DateTime, computed from start date, marking the finish of a delayed task</returns>
        private DateTime ComputeDelayedEarlyFinishPDM(MPXCalendar calendar, DateTime start, DateTime finish)
        {
            // The constraint exclusions are the same as in ComputeDelayedStartPDM, and those tasks
            // return the finish unchanged.
            if (ConstraintType.Type == ConstraintTypeEnum.MUST_FINISH_ON ||
                    ConstraintType.Type == ConstraintTypeEnum.MUST_START_ON
                    || ConstraintType.Type == ConstraintTypeEnum.AS_LATE_AS_POSSIBLE) return finish;
            else
            {
                if (hasLevelingDelay && !IsManual)
                {
                    var nDuration = TimeSpan.FromMinutes(m_Duration.MppValue / 10);
                    var nLevDelay = LevelingDelay.Span();
                    // The leveling delay is added to the start as plain clock time, then the
                    // finish is walked forward by the duration and snapped with getFinish. The
                    // shifted start stays local, so only the finish reflects the delay.
                    start = start.Add(nLevDelay);
                    finish = getDate(calendar, start, nDuration, false, true);

                    finish = calendar.getFinish(finish);

                    // A finish-no-later-than constraint still caps the delayed finish at the
                    // constraint date.
                    if (ConstraintType.Type == ConstraintTypeEnum.FINISH_NO_LATER_THAN)
                        if (ConstraintDate.Date < finish)
                            finish = ConstraintDate.Date;
                }
                return finish;
            }
        }
        internal void SetEarlyDatesPDM()
        {
            // Exceptions are swallowed. EarlyStart and EarlyFinish are written only at the end, so
            // a failure leaves them as they were.
            try
            {
                if (m_isnull) return;
                if (IsSubproject) return;

                bool constraintFromDates = false;
                bool respectDelayedConstraint = false;
                bool dependableFinishDate = false;
                MPXCalendar calendar = GetCalendar(false); // OK 17.08

                DateTime earlyStart = EarlyStart.Date;
                DateTime earlyFinish = EarlyFinish.Date;

                // PDM 17:10
                var lagToUse = TimeSpan.FromMinutes(m_Duration.MppValue / 10);

                // parentLeveled stays true while the dates come from a default such as the project
                // start rather than a link, a manual ancestor or actual dates. Later it lets
                // start-no-earlier-than, finish-no-earlier-than and finish-no-later-than
                // constraints replace even a date that already satisfies them.
                var parentLeveled = true;
                var predLeveled = false;
                var schedulingConflict = false;

                bool manualSchedulingMode = IsManual;

                // For a manual summary with a placeholder, the start comes from the project header
                // when the parent's ID is 0, and from the parent's early start otherwise. The
                // finish adds the task's duration.
                if (Summary.Bool && manualSchedulingMode && HasPlaceholder) {
                    if (ParentTask.ID == 0)
                    {
                        earlyStart = ParentFile.ProjectHeader.StartDate;
                    } else
                    {
                        earlyStart = ParentTask.EarlyStart.Date;
                    }
                    earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                }
                else if (manualSchedulingMode && !HasPlaceholder)
                {
                    // A manual task without a placeholder keeps its entered Start and Finish as
                    // its early dates.
                    earlyStart = Start.Date;
                    earlyFinish = Finish.Date;
                }
                else if (Summary.Bool)
                {
                    // Manual summaries were taken by the branches above, so this branch rolls up
                    // an automatic summary from all its subtasks.
                    List<Task> subtasks = GetAllSubtasksPDMTest();

                    // A summary with no subtasks starts at the project start snapped to the
                    // calendar and runs for its own duration.
                    if (subtasks.Count() == 0)
                    {
                        earlyStart = calendar.getStart(ParentFile.ProjectHeader.StartDate);
                        earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                    }
                    else
                    {
                        // A child counts when it is not a start placeholder, has an early start,
                        // and is active (an inactive summary counts inactive children too). The
                        // summary start is the earliest child early start plus that child's
                        // leveling delay span.
                        var start = from task in subtasks
                                    where !task.PlaceholderStart && (task.IsActive || !IsActive) && task.EarlyStart.Date != DateTime.MinValue
                                    select task;

                        if (start.Count() > 0)
                        {
                            earlyStart = start
                                .Select(task => { if (task.hasLevelingDelay) { return task.EarlyStart.Date.Add(task.LevelingDelay.Span()); } else return task.EarlyStart.Date; })
                                .OrderBy(date => date).First();
                        }

                        // The finish is the latest qualifying child early finish, with no leveling
                        // delay added.
                        var finish = subtasks.Where(task => !task.PlaceholderFinish && (task.IsActive || !IsActive) && task.EarlyFinish.Date != DateTime.MinValue);
                        if (finish.Count() > 0)
                        {
                            earlyFinish = finish.OrderByDescending(task => task.EarlyFinish.Date).First().EarlyFinish.Date;
                        }
                        // If no child gave a usable date, the start falls back to the project
                        // start snapped to the calendar. A missing finish is then derived from
                        // that start and the task's duration.
                        if (earlyStart == DateTime.MinValue || earlyStart == DateTime.MaxValue)
                        {
                            earlyStart = calendar.getStart(ParentFile.ProjectHeader.StartDate);
                        }
                        if (earlyFinish == DateTime.MinValue || earlyFinish == DateTime.MaxValue)
                        {
                            earlyFinish = GetDateStartingFrom(earlyStart, lagToUse);
                        }
                    }
                }
                else if (manualSchedulingMode && HasPlaceholder && !ParentTask.HasPlaceholder)
                {
                    // A manual placeholder task under a parent without a placeholder is placed
                    // like a manual placeholder summary.
                    if (ParentTask.ID == 0)
                    {
                        earlyStart = ParentFile.ProjectHeader.StartDate;
                    }
                    else
                    {
                        earlyStart = ParentTask.EarlyStart.Date;
                    }
                    earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);

                }
                else
                {
                    // For the remaining tasks, this climbs the ancestors to the first one that
                    // either is manual with fixed dates or is automatic with a predecessor that is
                    // not a placeholder. That ancestor's early start becomes the default start.
                    Task manualTask = ParentTask;
                    Task lowestManualTask = null;
                    while (manualTask != null)
                    {
                        if (manualTask.IsManual && !manualTask.HasPlaceholder)
                        {
                            lowestManualTask = manualTask;
                            parentLeveled = false;
                            break;
                        }
                        if (!manualTask.IsManual)
                        {
                            if (manualTask.Predecessors.Count() > 0)
                            {
                                foreach (MPPRelation rel in manualTask.Predecessors)
                                {
                                    if (!rel.RelTask.HasPlaceholder)
                                    {
                                        parentLeveled = false;
                                        lowestManualTask = manualTask;
                                        break;
                                    }
                                }
                                if (lowestManualTask != null) break;
                            }

                        }
                        manualTask = manualTask.ParentTask;
                    }
                    // If no such ancestor is found, or its early start is unset, the project start
                    // is used.
                    if (lowestManualTask != null && lowestManualTask.EarlyStart.Date != DateTime.MinValue)
                    {
                        earlyStart = lowestManualTask.EarlyStart.Date;
                    }
                    else
                    {
                        earlyStart = ParentFile.ProjectHeader.StartDate;
                    }
                    earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                }

                // This second walk starts at the task itself and decides whether links drive the
                // dates (autoPred). It follows the first predecessor when all predecessors are
                // inactive, and otherwise steps up through the parents.
                Task manualPredTask = this;
                bool autoPred = false;
                bool autoA = false;

                while (manualPredTask != null)
                {
                    if (manualPredTask.Predecessors.Count() > 0)
                    {
                        bool hasActiveEnd = false;
                        foreach (MPPRelation rel in manualPredTask.Predecessors)
                        {
                            if (rel.RelTask.IsActive)
                            {
                                hasActiveEnd = true;
                                if (!rel.RelTask.HasPlaceholder)
                                {
                                    // autoA means the walk already crossed a task whose
                                    // predecessors are all inactive. The start is then forced to
                                    // this predecessor's planned Finish, not worked out through
                                    // the link rules.
                                    if (autoA)
                                    {
                                        // enforce linearity
                                        earlyStart = rel.RelTask.Finish.Date;
                                        earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                                        autoPred = false;
                                        parentLeveled = false;
                                        break;
                                    }
                                    else
                                    {
                                        autoPred = true;
                                        parentLeveled = false;
                                        break;
                                    }
                                }
                            }

                        }
                        // With no active predecessor, the walk marks autoA and moves to the first
                        // predecessor only, ignoring any others.
                        if (!hasActiveEnd)
                        {
                            autoA = true;
                            manualPredTask = manualPredTask.Predecessors[0].RelTask;
                            continue;
                        }

                        // Links were found, so the walk ends. A task whose active predecessors are
                        // all placeholders falls through to its parent.
                        if (autoPred) break;
                    }
                    else if (manualPredTask.IsManual)
                    {
                        autoPred = false;
                        break;
                    }

                    manualPredTask = manualPredTask.ParentTask;
                }

                // always compute
                if (!manualSchedulingMode && !Summary.Bool && (!(manualSchedulingMode && HasPlaceholder)))
                {

                    // For automatic non-summary tasks with a live link, ComputeEarlyDatesPDM
                    // replaces both dates and also overwrites parentLeveled with its
                    // shouldRespectConstraint result. The start is then kept no earlier than a
                    // manual ancestor's early start.
                    if (autoPred)
                    {
                        // v301_work-around
                        ComputeEarlyDatesPDM(out earlyStart, out earlyFinish, ref schedulingConflict, out parentLeveled, earlyStart, earlyFinish, true);
                        Task manParent = GetManualParent();
                        if (manParent != null && earlyStart < manParent.EarlyStart.Date)
                        {
                            earlyStart = manParent.EarlyStart.Date;
                            earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                        }
                    }
                    // If no link produced a start, it falls back to a manual ancestor's Start or
                    // the project start, moved to the next working day. It is marked parentLeveled
                    // so constraints apply in full.
                    if (earlyStart == DateTime.MinValue)
                    {
                        Task manParent = GetManualParent();
                        earlyStart = ParentFile.ProjectHeader.StartDate;
                        if (manParent != null) earlyStart = manParent.Start.Date;
                        earlyStart = calendar.getNextWorkingDay(earlyStart);
                        earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                        parentLeveled = true;
                    }
                }

                // Both flags are still false at this point, so in practice only manual mode skips
                // the constraint step.
                if (!manualSchedulingMode && !(constraintFromDates & respectDelayedConstraint))
                {
                    // This can only be the case of tasks with NO successors
                    bool needs_extra = true;
                    // A must-start-on constraint pins the start to the constraint date.
                    // needs_extra = false keeps that start from being snapped at the end of this
                    // block.
                    if (m_ConstraintType.Type == ConstraintTypeEnum.MUST_START_ON)
                    {
                        earlyStart = (DateTime)m_ConstraintDate;
                        earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                        needs_extra = false;
                    }
                    // The start moves to the constraint date when it is earlier than that date. It
                    // also moves when the parent is manual and the task has no predecessors, or
                    // when the date is only a default. In those last two cases even a later start
                    // is pulled back to the constraint date.
                    if (m_ConstraintType.Type == ConstraintTypeEnum.START_NO_EARLIER_THAN && !constraintFromDates)
                    {
                        if (earlyStart < (DateTime)m_ConstraintDate || (ParentTask != null && ParentTask.IsManual && Predecessors.Count() == 0) || parentLeveled)
                        {
                            earlyStart = (DateTime)m_ConstraintDate;
                            earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                        }
                    };
                    // Start-no-later-than only ever caps the start. It never moves it later.
                    if (m_ConstraintType.Type == ConstraintTypeEnum.START_NO_LATER_THAN && !constraintFromDates)
                    {
                        if (earlyStart > (DateTime)m_ConstraintDate)
                        {
                            earlyStart = (DateTime)m_ConstraintDate;
                            earlyFinish = getDate(calendar, earlyStart, lagToUse, false, true);
                        }
                    }
                    // Must-finish-on pins the finish and walks the start back by the duration.
                    if (m_ConstraintType.Type == ConstraintTypeEnum.MUST_FINISH_ON)
                    {
                        earlyFinish = (DateTime)m_ConstraintDate;
                        earlyStart = getDate(calendar, earlyFinish, lagToUse.Negate(), false, true);
                    }
                    // Finish-no-earlier-than follows the same rules as start-no-earlier-than,
                    // applied to the finish. The start is then derived backwards.
                    if (m_ConstraintType.Type == ConstraintTypeEnum.FINISH_NO_EARLIER_THAN)
                    {
                        if (earlyFinish < (DateTime)m_ConstraintDate || (ParentTask != null && ParentTask.IsManual && Predecessors.Count() == 0) || parentLeveled)
                        {
                            earlyFinish = (DateTime)m_ConstraintDate;
                            earlyStart = getDate(calendar, earlyFinish, lagToUse.Negate(), false, true);
                        }
                    };
                    // Finish-no-later-than caps the finish, or replaces a finish that is only a
                    // default.
                    if (m_ConstraintType.Type == ConstraintTypeEnum.FINISH_NO_LATER_THAN)
                    {
                        if (earlyFinish > (DateTime)m_ConstraintDate || parentLeveled)
                        {
                            earlyFinish = (DateTime)m_ConstraintDate;
                            earlyStart = getDate(calendar, earlyFinish, lagToUse.Negate(), false, true);
                        }
                    }
                    // For non-summary, non-milestone tasks with positive duration, the start is
                    // snapped to a working start unless must-start-on pinned it.
                    if (lagToUse.Ticks > 0 && needs_extra && !Summary.Bool && !Milestone.Bool)
                        earlyStart = calendar.getStart(earlyStart);
                }

                // A summary only widens its span with actual dates: an earlier actual start or a
                // later actual finish replaces the computed one.
                if (Summary.Bool)
                {
                    if (ActualStart.Date != DateTime.MinValue && ActualStart.Date < earlyStart)
                    {
                        earlyStart = ActualStart.Date;
                        constraintFromDates = true;
                    }
                    if (ActualFinish.Date != DateTime.MinValue && ActualFinish.Date > earlyFinish)
                    {
                        earlyFinish = ActualFinish.Date;
                        dependableFinishDate = true;
                    }
                }
                else
                {
                    // For other tasks an actual start always replaces the computed start. If the
                    // actual start is earlier, the finish is cleared so it is rebuilt from the
                    // actual start below.
                    if (ActualStart.Date != DateTime.MinValue)
                    {
                        if (ActualStart.Date < earlyStart)
                        {
                            earlyFinish = DateTime.MinValue;
                        }
                        parentLeveled = false;
                        earlyStart = ActualStart.Date;
                        constraintFromDates = true;
                    }
                    // An actual finish always replaces the computed finish and marks it as fixed,
                    // so it is not rebuilt below.
                    if (ActualFinish.Date != DateTime.MinValue)
                    {
                        parentLeveled = false;
                        earlyFinish = ActualFinish.Date;
                        dependableFinishDate = true;
                    }
                }
                // The finish is rebuilt when it was cleared, or when an actual start moved the
                // start without an actual finish to match. hardDate is the start plus the task's
                // duration.
                if (earlyFinish == DateTime.MinValue
                     || (constraintFromDates && !dependableFinishDate))
                {
                    DateTime hardDate = getDate(calendar, earlyStart, lagToUse, false, true);

                    if (respectDelayedConstraint)
                        hardDate = calendar.getStart(earlyFinish);

                    if (!manualSchedulingMode)
                    {
                        // When the finish is rebuilt, finish constraints still apply.
                        // Must-finish-on always pins the finish. Finish-no-earlier-than and
                        // finish-no-later-than apply when hardDate breaks them or the date is only
                        // a default.
                        if (ConstraintType.Type == ConstraintTypeEnum.MUST_FINISH_ON)
                        {
                            earlyFinish = ConstraintDate.Date;
                            earlyStart = getDate(calendar, earlyFinish, lagToUse.Negate(), false, true);
                            if (lagToUse.Ticks > 0 && !Summary.Bool && !Milestone.Bool)
                                earlyStart = calendar.getStart(earlyStart);
                        }
                        else if (ConstraintType.Type == ConstraintTypeEnum.FINISH_NO_EARLIER_THAN)
                        {
                            if (hardDate < ConstraintDate.Date || parentLeveled)
                            {
                                earlyFinish = ConstraintDate.Date;
                                earlyStart = getDate(calendar, earlyFinish, lagToUse.Negate(), false, true);
                                if (lagToUse.Ticks > 0 && !Summary.Bool && !Milestone.Bool)
                                    earlyStart = calendar.getStart(earlyStart);
                            }
                        }
                        else if (ConstraintType.Type == ConstraintTypeEnum.FINISH_NO_LATER_THAN)
                        {
                            if (hardDate > ConstraintDate.Date || parentLeveled)
                            {
                                earlyFinish = ConstraintDate.Date;
                                earlyStart = getDate(calendar, earlyFinish, lagToUse.Negate(), false, true);
                                if (lagToUse.Ticks > 0 && !Summary.Bool && !Milestone.Bool)
                                    earlyStart = calendar.getStart(earlyStart);
                            }
                        }
                        else if (earlyFinish < hardDate) earlyFinish = hardDate;
                        // Without a default-driven date, the finish is never left before start
                        // plus duration.
                        if (!parentLeveled && (earlyFinish == DateTime.MinValue || earlyFinish < hardDate))
                            earlyFinish = hardDate;
                    }
                    else
                    {
                        // A manual task's finish is extended to at least start plus duration.
                        if (earlyFinish < hardDate) earlyFinish = hardDate;
                    }
                }
                // Manual tasks keep the computed dates in ScheduledStart and ScheduledFinish.
                // Their early dates come from the entered Start and Finish when ManualStartText or
                // ManualFinishText is null.
                if (manualSchedulingMode)
                {
                    // both default to MinValues
                    ScheduledStart.Date = earlyStart;
                    ScheduledFinish.Date = earlyFinish;

                    if (ManualStartText == null)
                    {
                        EarlyStart.Date = Start.Date;
                    }
                    else
                    {
                        EarlyStart.Date = earlyStart;
                    }
                    if (ManualFinishText == null)
                    {
                        EarlyFinish.Date = Finish.Date;
                    }
                    else
                    {
                        // This is done to make sure we don't orphan the early finish date
                        EarlyFinish.Date = getDate(calendar, EarlyStart.Date, lagToUse, false, true);
                    }
                }
                else
                {
                    // An automatic task's finish is shifted for the leveling delay, while its
                    // start is stored without that delay.
                    earlyFinish = ComputeDelayedEarlyFinishPDM(calendar, earlyStart, earlyFinish);
                    EarlyStart.Date = earlyStart;
                    EarlyFinish.Date = earlyFinish;
                }
            }
            catch (Exception)
            {
            }
        }

        internal void SetEarlyDatesPDM_ALAP()
        {
            // Exceptions are swallowed, and the early dates are written only at the end.
            try
            {
                // Criterios de exclusión
                if (m_isnull || IsSubproject || IsManual || !IsActive) return;
                // Only automatic, active, non-subproject tasks constrained as-late-as-possible
                // with no progress are moved. A non-summary task whose parent has predecessors is
                // left alone.
                if (m_ConstraintType.Type != ConstraintTypeEnum.AS_LATE_AS_POSSIBLE) return;
                if (m_PercentComplete.Percent > 0) return;
                if (!IsSummary && m_parent?.Predecessors?.Count > 0) return;
                // Criterios de fecha
                DateTime earlyStart = EarlyStart.Date;
                DateTime earlyFinish = EarlyFinish.Date;

                // En caso de tratarse de una tarea sumario, tendré que obtener estas fechas a partir de LS y LF de los hijos
                if (Summary.Bool)
                {
                    // A summary is moved only if some automatic subtask is as-late-as-possible.
                    // Only active subtasks that are not start placeholders are used.
                    List<Task> subtasks = GetAllSubtasksPDMTest(); // OK (18.58)
                    if (!subtasks.Any(t => t.ConstraintType.Type == ConstraintTypeEnum.AS_LATE_AS_POSSIBLE && !t.IsManual)) return;
                    List<Task> subtasksTrue = subtasks.Where(task => !task.PlaceholderStart && task.IsActive).ToList();
                    // Each child contributes its late start when it is as-late-as-possible and its
                    // early start otherwise. The earliest of these becomes both the summary's
                    // early start and its LateStart.
                    var start = from task in subtasksTrue
                                where !task.PlaceholderStart && task.IsActive
                                select task.ConstraintType.Type != ConstraintTypeEnum.AS_LATE_AS_POSSIBLE ? task.EarlyStart.Date : task.LateStart.Date;
                    start = start.Where(date => date != DateTime.MinValue);
                    if (start.Count() > 0)
                    {
                        earlyStart = start.Min();
                        m_LateStart.Date = earlyStart;
                    }
                    // Likewise, the latest of the children's late or early finishes becomes both
                    // the summary's early finish and its LateFinish.
                    var finish = from task in subtasksTrue
                                 where !task.PlaceholderFinish && task.IsActive
                                 select task.ConstraintType.Type != ConstraintTypeEnum.AS_LATE_AS_POSSIBLE ? task.EarlyFinish.Date : task.LateFinish.Date;
                    finish = finish.Where(date => date != DateTime.MinValue);
                    if (finish.Count() > 0)
                    {
                        earlyFinish = finish.Max();
                        m_LateFinish.Date = earlyFinish;
                    }
                }
                else
                {
                    // No es resumen, obtengo la fecha informando desde el campo de la antecesora
                    MPXCalendar calendar = GetCalendar(false); // OK (18.58)
                    // Only finish-start predecessors that are active and flagged
                    // hasPredecessorALAP count. Each gives a start from its LateFinish, or its
                    // EarlyFinish when it is not as-late-as-possible, plus the link lag.
                    IEnumerable<MPPRelation> lateFinishPredecessors = (m_Predecessors.ToList().Cast<MPPRelation>()).Where(r => r.Type == RelationEnum.FINISH_START && r.RelTask.IsActive && r.RelTask.hasPredecessorALAP);
                    IEnumerable<DateTime> isolatedEarlyStart = lateFinishPredecessors.Select(r => CoumputeEarlyStartPDM_FS(calendar,
                        r.RelTask.ConstraintType.Type == ConstraintTypeEnum.AS_LATE_AS_POSSIBLE ? r.RelTask.LateFinish : r.RelTask.EarlyFinish, r.Duration));
                    // With no such predecessor, the task keeps its current early dates.
                    if (isolatedEarlyStart.Count() == 0) return;
                    DateTime candidateEarlyStart = isolatedEarlyStart.Max();
                    // The latest candidate start is used, and only when it moves the task later.
                    // The finish adds the task's own duration on the calendar.
                    if (candidateEarlyStart > earlyStart)
                    {
                        var nDuration = TimeSpan.FromMinutes(m_Duration.MppValue / 10);
                        earlyStart = candidateEarlyStart;
                        earlyFinish = getDate(calendar, earlyStart, nDuration, false, true);
                        hasPredecessorALAP = true;
                    }
                }
                // The dates are written back even when nothing changed, for example for a summary
                // whose children gave no usable dates.
                EarlyStart.Date = earlyStart;
                EarlyFinish.Date = earlyFinish;
            }
            catch (Exception)
            {
            }
        }
    }
}
