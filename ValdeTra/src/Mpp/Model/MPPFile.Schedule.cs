using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Scheduling of the whole project with the precedence diagram method of the Task parts
    /// (TaskTasks.cs, Task.Calculation.cs): a forward pass for the early dates, a backward pass for the late
    /// dates, then slacks, critical tasks and the summaries.
    /// </summary>
    public partial class MPPFile
    {
        public void CalculateProject()
        {
            var tasks = AllTasks.Cast<Task>().Where(t => t != null && !t.IsNull).ToList();
            if (tasks.Count == 0) return;

            var leaves = OrderByLinks(tasks.Where(t => !t.Summary.Bool).ToList());
            // Deepest summaries first, so each one is rolled up from finished subtasks.
            var summaries = tasks.Where(t => t.Summary.Bool).OrderByDescending(t => t.OutlineLevel).ToList();

            // A summary's dates come from its subtasks only, so its old dates must not act as a floor.
            foreach (var s in summaries)
                if (!s.IsManual)
                {
                    s.EarlyStart.Date = DateTime.MinValue;
                    s.EarlyFinish.Date = DateTime.MinValue;
                }

            // Forward pass.
            foreach (var t in leaves)
            {
                t.SetEarlyDatesPDM();
                t.SetScheduledDatesPDM();
            }
            foreach (var s in summaries)
            {
                s.SetEarlyDatesPDM();
                s.SetScheduledDatesPDM();
            }

            // Backward pass.
            var projectFinish = leaves.Select(t => t.EarlyFinish.Date).DefaultIfEmpty(ProjectHeader.StartDate).Max();
            for (int i = leaves.Count - 1; i >= 0; i--)
                SetLateDates(leaves[i], projectFinish);
            foreach (var s in summaries)
                s.CalculateSummary();

            // Tasks scheduled as late as possible move up to their late dates.
            Task.SetEarlyDatesPDM_ALAP(this, leaves);
            Task.SetScheduledDatesPDM(this, leaves);

            foreach (var t in leaves)
            {
                t.ComputeSlacks();
                t.Critical.Bool = !t.PercentComplete.IsCompleted && t.TotalSlack.Span() <= TimeSpan.Zero;
                t.SetActualAndRemainingDuration();
                t.SetAssignments();
                t.SetWorkCost();
                t.SetMetrics(false, true);
            }
            foreach (var s in summaries)
                s.CalculateSummary(false);

            ProjectHeader.FinishDate = tasks.Select(t => t.Finish.Date).Max();
        }

        /// <summary>The late finish is the earliest date that every successor link allows.</summary>
        private static void SetLateDates(Task task, DateTime projectFinish)
        {
            var calendar = task.GetCalendar(false);
            var duration = task.Duration.Span();
            var lateFinish = projectFinish;
            foreach (MPPRelation rel in task.Successors)
            {
                var succ = rel.RelTask;
                if (succ == null || !succ.IsActive) continue;
                DateTime finish;
                switch (rel.Type)
                {
                    case RelationEnum.START_START:
                        finish = task.getDate(calendar, task.getDate(calendar, succ.LateStart.Date, rel.Duration, -1), duration, false, true);
                        break;
                    case RelationEnum.FINISH_FINISH:
                        finish = task.getDate(calendar, succ.LateFinish.Date, rel.Duration, -1);
                        break;
                    case RelationEnum.START_FINISH:
                        finish = task.getDate(calendar, task.getDate(calendar, succ.LateFinish.Date, rel.Duration, -1), duration, false, true);
                        break;
                    default:
                        finish = task.getDate(calendar, succ.LateStart.Date, rel.Duration, -1);
                        break;
                }
                if (finish < lateFinish) lateFinish = finish;
            }
            if (task.Deadline.Date != DateTime.MinValue && task.Deadline.Date < lateFinish)
                lateFinish = task.Deadline.Date;
            // A task with work ends at the last working moment, not at the next day's start.
            if (duration > TimeSpan.Zero) lateFinish = calendar.getFinish(lateFinish);
            task.LateFinish.Date = lateFinish;
            task.LateStart.Date = duration == TimeSpan.Zero ? lateFinish : task.getDate(calendar, lateFinish, duration.Negate(), false, true);
        }

        /// <summary>Puts every predecessor before its successors; tasks in a loop keep the file's order.</summary>
        private static List<Task> OrderByLinks(List<Task> tasks)
        {
            var pending = new HashSet<Task>(tasks);
            var ordered = new List<Task>(tasks.Count);
            bool progress = true;
            while (pending.Count > 0 && progress)
            {
                progress = false;
                foreach (var t in tasks)
                {
                    if (!pending.Contains(t)) continue;
                    if (t.GetAllPredecessors2PDM().Any(r => pending.Contains(r.RelTask) && r.RelTask != t)) continue;
                    pending.Remove(t);
                    ordered.Add(t);
                    progress = true;
                }
            }
            ordered.AddRange(tasks.Where(pending.Contains));
            return ordered;
        }
    }

    /// <summary>Entry point of the scheduling engine for the task edits.</summary>
    public static class PDM
    {
        public static void CalculateProject(MPPFile file)
        {
            file.CalculateProject();
        }
    }

    /// <summary>One end of a working interval of an assignment, with its units.</summary>
    public class IntervalItem
    {
        public DateTime DateValue;
        public double PeakValue;
        public IntervalItemTypes Type;

        public IntervalItem(DateTime dateValue, double peakValue, IntervalItemTypes type)
        {
            DateValue = dateValue;
            PeakValue = peakValue;
            Type = type;
        }
    }

    /// <summary>Orders interval ends by date, a finish before a start at the same moment.</summary>
    public class IntervalItemComparer : IComparer<IntervalItem>
    {
        public int Compare(IntervalItem x, IntervalItem y)
        {
            int c = x.DateValue.CompareTo(y.DateValue);
            if (c != 0) return c;
            return (x.Type == IntervalItemTypes.Finish ? 0 : 1).CompareTo(y.Type == IntervalItemTypes.Finish ? 0 : 1);
        }
    }
}
