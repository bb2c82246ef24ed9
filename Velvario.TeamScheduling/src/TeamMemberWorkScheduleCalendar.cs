using System;
using System.Collections.Generic;
using System.Linq;
using Velvario.TeamScheduling.API.Models;
using Holiday = UPSClient_PCL.Models.TemplateOptions.Holiday;

namespace Velvario.TeamScheduling
{
    /// <summary>
    ///     The assignments and time offs of one team member, across the team's projects.
    /// </summary>
    public class TeamMemberWorkScheduleCalendar
    {
        /// <summary>
        ///     The member's email, lower case.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        ///     The member's time offs.
        /// </summary>
        public List<Holiday> TimeOffs { get; set; } = new List<Holiday>();

        private AssignmentInfo[] m_Assignments = new AssignmentInfo[0];
        private Dictionary<int, TaskInfo> m_TasksById = new Dictionary<int, TaskInfo>();

        /// <summary>
        ///     Keeps the member's assignments of the given projects, and their tasks.
        /// </summary>
        public void SetProjects(ProjectInfo[] projects)
        {
            var assignments = new List<AssignmentInfo>();
            m_TasksById = new Dictionary<int, TaskInfo>();
            foreach (var project in projects ?? new ProjectInfo[0])
            {
                if (project?.Assignments == null) continue;
                foreach (var assignment in project.Assignments)
                {
                    if (!string.Equals(assignment.Email, Email, StringComparison.OrdinalIgnoreCase)) continue;
                    assignments.Add(assignment);
                    var task = project.Tasks?.FirstOrDefault(t => t.Id == assignment.TeamTaskId);
                    if (task != null) m_TasksById[task.Id] = task;
                }
            }
            m_Assignments = assignments.ToArray();
        }

        /// <summary>
        ///     The end of an assignment's finish day: StartDate and FinishDate are days (the plan's
        ///     dates without their times), so a one-day assignment starts and finishes on one day.
        /// </summary>
        private static DateTime End(AssignmentInfo a)
        {
            return a.FinishDate.Date.AddDays(1);
        }

        private IEnumerable<AssignmentInfo> Overlapping(DateTime start, DateTime finish)
        {
            return m_Assignments.Where(a => a.StartDate < finish && End(a) > start);
        }

        /// <summary>
        ///     Overallocated when, at some moment of the period, the units of the member's
        ///     assignments add up to more than 100%.
        /// </summary>
        public bool IsOverallocated(DateTime start, DateTime finish, out AssignmentInfo[] overlappedAssignments)
        {
            overlappedAssignments = Overlapping(start, finish).ToArray();
            foreach (var a in overlappedAssignments)
            {
                var moment = a.StartDate > start ? a.StartDate : start;
                var load = overlappedAssignments.Where(o => o.StartDate <= moment && End(o) > moment).Sum(o => o.Peak);
                if (load > 1.0) return true;
            }
            return false;
        }

        public bool IsOverlappingTimeOffHoliday(DateTime start, DateTime finish, out Holiday[] timeOffs)
        {
            timeOffs = TimeOffs.Where(h => h.StartDate < finish && h.FinishDate > start).ToArray();
            return timeOffs.Length > 0;
        }

        public bool IsInTimeOff(DateTime start, DateTime finish)
        {
            return TimeOffs.Any(h => h.StartDate <= start && h.FinishDate >= finish);
        }

        /// <summary>
        ///     Time off first, then weekends, then the day's assignment load.
        /// </summary>
        public Models.DayStatusValues GetDayStatus(DateTime day, out string details)
        {
            var start = day.Date;
            var finish = start.AddDays(1);
            if (IsInTimeOff(start, finish))
            {
                details = "Time off";
                return Models.DayStatusValues.TimeOff;
            }
            if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
            {
                details = "Non-working day";
                return Models.DayStatusValues.NonWorking;
            }
            var assignments = Overlapping(start, finish).ToArray();
            if (assignments.Length == 0)
            {
                details = "Free";
                return Models.DayStatusValues.Free;
            }
            var names = assignments.Select(a => m_TasksById.TryGetValue(a.TeamTaskId, out var t) ? t.Name : null)
                                   .Where(n => n != null).Distinct();
            details = string.Join(", ", names);
            return IsOverallocated(start, finish, out _) ? Models.DayStatusValues.Overallocated : Models.DayStatusValues.Assigned;
        }
    }
}
