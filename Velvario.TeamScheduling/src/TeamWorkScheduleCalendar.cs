using System;
using System.Collections.Generic;
using System.Linq;
using Velvario.TeamScheduling.API.Models;
using System.Globalization;
using ValdeTra.Mpp;

namespace Velvario.TeamScheduling
{
    /// <summary>
    ///     Manages the calendar of team members.
    /// </summary>
    public class TeamWorkScheduleCalendar
    {
        /// <summary>
        ///     The first day of the week.
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get
            {
                //Fist day is exposed by global template
                MPPFile currentMppProject = TeamSchedulingAppInterop.GetProjectFile();
                // WeekStartDay of the open file is cast straight to DayOfWeek, so its numbering
                // must match Sunday = 0; with no file open the current culture decides.
                return currentMppProject == null ? CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek : (DayOfWeek)currentMppProject.ProjectHeader.WeekStartDay;
            }
        }

        #region Data
        private Dictionary<string, TeamMemberWorkScheduleCalendar> m_TeamMemberCalendarsByEmail = new Dictionary<string, TeamMemberWorkScheduleCalendar>();

        /// <summary>
        ///     Sets team member emails.
        /// </summary>
        /// <param name="teamMembersEmail">List of team member emails.</param>
        public void SetTeamMembers(string[] teamMembersEmail)
        {
            // Replacing the members drops every calendar, so project data must be pushed again
            // through SetTeamSchedulingData to repopulate them.
            m_TeamMemberCalendarsByEmail.Clear();

            if (teamMembersEmail == null)
                return;

            foreach (var email in teamMembersEmail)
            {
                // Keys are lower-cased here and on lookup, so email matching ignores case; a null
                // entry in the array throws, and duplicates collapse into one calendar.
                var key = email.ToLower();
                m_TeamMemberCalendarsByEmail[key] = new TeamMemberWorkScheduleCalendar()
                {
                    Email = key,
                };
            }
        }

        /// <summary>
        ///     Sets team scheduling data.
        /// </summary>
        /// <param name="projects">List of projects to assign to team members.</param>
        public void SetTeamSchedulingData(ProjectInfo[] projects)
        {
            // Projects are pushed only to members already registered; emails not set through
            // SetTeamMembers never get a calendar.
            foreach (var entry in m_TeamMemberCalendarsByEmail)
            {
                entry.Value.SetProjects(projects);
            }
        }
        #endregion

        #region Calendar
        public TeamMemberWorkScheduleCalendar GetTeamMemberCalendar(string email)
        {
            // Null or empty emails return no calendar, which makes every query below take its
            // "unknown member" path.
            if (string.IsNullOrEmpty(email))
            {
                return null;
            }
            TeamMemberWorkScheduleCalendar teamMemberCalendar = null;
            m_TeamMemberCalendarsByEmail.TryGetValue(email.ToLower(), out teamMemberCalendar);
            return teamMemberCalendar;
        }
        #endregion

        #region Queries
        /// <summary>
        ///     Determines whether the team member is overallocated for the specified time period.
        /// </summary>
        /// <param name="email">The team member email's address.</param>
        /// <param name="start">The start time.</param>
        /// <param name="finish">The finish time.</param>
        /// <param name="overlappedAssignments">Outputs all the overlapped assignment, if exist.</param>
        /// <returns>True if the team member is overallocated.</returns>
        public bool IsOverallocated(string email, DateTime start, DateTime finish, out AssignmentInfo[] overlappedAssignments)
        {
            TeamMemberWorkScheduleCalendar teamMemberCalendar = GetTeamMemberCalendar(email);
            if (teamMemberCalendar == null)
            {
                // An unknown member is reported as not overallocated with an empty, non-null list,
                // so callers can iterate it without a null check.
                overlappedAssignments = new AssignmentInfo[0];
                return false;
            }

            return teamMemberCalendar.IsOverallocated(start, finish, out overlappedAssignments);
        }

        /// <summary>
        ///     Determines whether the team member has time offs (non-working days) in the specified time period.
        /// </summary>
        /// <param name="email">The team member email's address.</param>
        /// <param name="start">The start time.</param>
        /// <param name="finish">The finish time.</param>
        /// <returns>True if the team memeber has time offs.</returns>
        public bool IsOverlappingTimeOffHoliday(string email, DateTime start, DateTime finish, out UPSClient_PCL.Models.TemplateOptions.Holiday[] timeOffs)
        {
            TeamMemberWorkScheduleCalendar teamMemberCalendar = GetTeamMemberCalendar(email);
            if (teamMemberCalendar == null)
            {
                timeOffs = new UPSClient_PCL.Models.TemplateOptions.Holiday[0];
                return false;
            }

            return teamMemberCalendar.IsOverlappingTimeOffHoliday(start, finish, out timeOffs);
        }

        /// <summary>
        ///     Determines whether the team member is on a time off entirely within the specified period of time.
        /// </summary>
        /// <param name="email">The team member email's address.</param>
        /// <param name="start">The start time.</param>
        /// <param name="finish">The finish time.</param>
        /// <returns>True if the team member is on a time off within the specified time range.</returns>
        public bool IsInTimeOff(string email, DateTime start, DateTime finish)
        {
            TeamMemberWorkScheduleCalendar teamMemberCalendar = GetTeamMemberCalendar(email);
            if (teamMemberCalendar == null)
            {
                return false;
            }

            return teamMemberCalendar.IsInTimeOff(start, finish);
        }

        /// <summary>
        ///     Gets the working status of the specified day.
        /// </summary>
        /// <param name="email">The team member email's address.</param>
        /// <param name="day">The day on which to return the working status.</param>
        /// <param name="details">Outputs detailed description of the working status.</param>
        /// <returns>The status of the day.</returns>
        public Models.DayStatusValues GetDayStatus(string email, DateTime day, out string details)
        {
            TeamMemberWorkScheduleCalendar teamMemberCalendar = GetTeamMemberCalendar(email);
            if (teamMemberCalendar == null)
            {
                // The fallback order for an unknown member is the open project's calendar first,
                // then plain weekends; only the weekend case clears details.
                details = "Unable to fetch team scheduling data!";

                //Workaround -current project does not get updated data from the server
                //Try get status from local project calendar
                MPPFile currentMppProject = TeamSchedulingAppInterop.GetProjectFile();
                if (currentMppProject != null)
                {
                    MPXCalendar projectCalendar = currentMppProject.GetProjectCalendar();
                    details = $"Based on '{projectCalendar.Name}' project calendar!";
                    return projectCalendar.IsWorkingDate(day, out MPXCalendarHours _) ? Models.DayStatusValues.Working : Models.DayStatusValues.NonWorking;
                }
                else 
                //Use weekends if all rest failed
                {
                    details = "";
                    // This weekend test ignores FirstDayOfWeek and the culture, always treating
                    // Saturday and Sunday as non-working.
                    return IsWeekend(day) ? Models.DayStatusValues.NonWorking : Models.DayStatusValues.Working;
                }
            }
            return teamMemberCalendar.GetDayStatus(day, out details);
        }

        private static bool IsWeekend(DateTime day)
        {
            var weekday = day.DayOfWeek;
            return weekday == DayOfWeek.Saturday || weekday == DayOfWeek.Sunday;
        }
        #endregion
    }
}
