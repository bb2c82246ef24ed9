/*
 * Checks that an email the team data does not know falls back to the open project's calendar. With
 * the file provider set to a loaded schedule, a new calendar reports one day working and another
 * non-working, and names the Standard calendar in the details.
 */
using System;
using ValdeTra.Mpp;
using Velvario.TeamScheduling;
using Velvario.TeamScheduling.Models;
using Xunit;

namespace Tests
{
    public class TeamSchedulingTests
    {
        [Fact]
        public void UnknownMemberFollowsTheProjectCalendar()
        {
            MPPFile file = ValdeTraScheduleTests.LoadSchedule();
            TeamSchedulingAppInterop.ProjectFileProvider = () => file;
            var calendar = new TeamWorkScheduleCalendar();

            Assert.Equal(DayStatusValues.Working, calendar.GetDayStatus("someone@example.com", new DateTime(2025, 1, 6), out _));
            Assert.Equal(DayStatusValues.NonWorking, calendar.GetDayStatus("someone@example.com", new DateTime(2025, 1, 8), out string details));
            Assert.Contains("Standard", details);
        }
    }
}
