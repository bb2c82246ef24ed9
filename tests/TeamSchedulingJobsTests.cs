/*
 * Drives team scheduling as the app does. Providers for the signed-in email, token, open plan and
 * team emails are set, scheduling is switched on and told the sign-in changed, and a
 * single-threaded SynchronizationContext runs the posted work until DataChanged fires. PollTheTeam
 * loads a local subscription server with one team update holding another project and points the
 * service URL at it for the poll. The resulting TeamCalendar is then checked for per-day status
 * and overallocation. Teardown switches scheduling off, unhooks the handler and puts back the
 * context and URL.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SubscriptionService;
using UPSClient_PCL;
using ValdeTra.Mpp;
using Velvario.TeamScheduling;
using Velvario.TeamScheduling.API.Models;
using Velvario.TeamScheduling.Models;
using Xunit;

namespace Tests
{
    // Team scheduling as the app drives it: it sets the providers, turns it on and tells it the sign-in
    // changed, on a UI thread; the poll asks the subscription service (here its stand-in) for the team's updates.
    public class TeamSchedulingJobsTests
    {
        const string Anna = "anna@example.com", Bob = "bob@example.com";

        // A Monday ahead (a plan gives the team only its assignments from three months back on).
        static readonly DateTime Day = DateTime.Today.AddDays(8 - (int)DateTime.Today.DayOfWeek);

        // The app's UI thread: what is posted to it runs in turn on the thread that runs it.
        sealed class UiThread : SynchronizationContext
        {
            /// <summary>
            /// Only Post is overridden. Send keeps the base behaviour of running the callback at
            /// once on the caller's thread.
            /// </summary>
            private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) { queue.Add((d, state)); }

            /// <summary>
            /// Checks done before every wait, then takes at most one callback with a 50 ms timeout
            /// and runs it on the calling thread. Work posted by that callback runs on later turns.
            /// The test fails if done is still false after 30 s.
            /// </summary>
            internal void RunUntil(Func<bool> done)
            {
                var end = DateTime.UtcNow.AddSeconds(30);
                while (!done())
                {
                    Assert.True(DateTime.UtcNow < end, "no team scheduling update in 30 s");
                    if (queue.TryTake(out var work, 50))
                        work.Item1(work.Item2);
                }
            }
        }

        // Signs in as the app would and runs the UI thread until the team data has changed once.
        static TeamWorkScheduleCalendar Poll(string email, string token, MPPFile plan)
        {
            TeamSchedulingAppInterop.UpsEmailProvider = () => email;
            TeamSchedulingAppInterop.UpsTokenProvider = () => token;
            TeamSchedulingAppInterop.ProjectFileProvider = () => plan;
            TeamSchedulingAppInterop.TeamMembersEmailProvider = () => new[] { Anna, Bob };
            // The handler is hooked and the context installed before Active and OnUpsInfoChanged.
            // That way, whatever they post lands in this queue and the first change is counted.
            int changes = 0;
            EventHandler changed = (s, e) => changes++;
            var previous = SynchronizationContext.Current;
            var ui = new UiThread();
            SynchronizationContext.SetSynchronizationContext(ui);
            TeamWorkSchedule.Instance.DataChanged += changed;
            try
            {
                TeamWorkSchedule.Active = true;
                TeamWorkSchedule.Instance.OnUpsInfoChanged();
                // Returns after the first DataChanged, reading TeamCalendar while this context is
                // still current.
                ui.RunUntil(() => changes > 0);
                return TeamWorkSchedule.Instance.TeamCalendar;
            }
            finally
            {
                TeamWorkSchedule.Active = false;
                TeamWorkSchedule.Instance.DataChanged -= changed;
                SynchronizationContext.SetSynchronizationContext(previous);
                // Only the plan provider is cleared. The email, token and members providers keep
                // this call's lambdas until the next Poll replaces them.
                TeamSchedulingAppInterop.ProjectFileProvider = null;
            }
        }

        // The team's other project, as the service keeps it: Anna audits all of Day, Bob reviews half of the next day.
        static TeamWorkScheduleCalendar PollTheTeam(MPPFile plan)
        {
            // Task and assignment Ids are negative, and each assignment points at its task through
            // TeamTaskId. Each assignment spans a single day: the first on Day with Peak 1, the
            // second on the following day with Peak 0.5.
            var project = new ProjectInfo
            {
                GUID = "file-2", Name = "Office", UpdatedAt = DateTime.UtcNow,
                Tasks = new[] { new TaskInfo { Id = -1, TaskUniqueId = 1, Name = "Audit" }, new TaskInfo { Id = -2, TaskUniqueId = 2, Name = "Review" } },
                Assignments = new[]
                {
                    new AssignmentInfo { Id = -1, Email = Anna, TeamTaskId = -1, StartDate = Day, FinishDate = Day, Peak = 1 },
                    new AssignmentInfo { Id = -2, Email = Bob, TeamTaskId = -2, StartDate = Day.AddDays(1), FinishDate = Day.AddDays(1), Peak = 0.5 },
                },
            };
            ProjectInfo.SetProjectId(project, 7);
            using (var server = SubscriptionServer.Start(0))
            {
                // The update list is held under the token t-team, the same token the poll signs in
                // with. Override sends the client to the server's BaseUrl until the finally clears
                // it.
                server.HoldTeamUpdates("t-team", JsonConvert.SerializeObject(new[] { new UpdateResponse { Type = UpdateTypes.New, Project = project } }));
                UpsServiceUrls.Override = server.BaseUrl;
                try { return Poll("lead@example.com", "t-team", plan); }
                finally { UpsServiceUrls.Override = null; }
            }
        }

        [Fact]
        public void PollMakesTheMembersSchedules()
        {
            var team = PollTheTeam(null);

            // The first member is assigned on Day with the task name as details, and free the next
            // day. The second member counts as assigned on the next day even at half peak.
            Assert.Equal(DayStatusValues.Assigned, team.GetDayStatus(Anna, Day, out string details));
            Assert.Equal("Audit", details);
            Assert.Equal(DayStatusValues.Free, team.GetDayStatus(Anna, Day.AddDays(1), out _));
            Assert.Equal(DayStatusValues.Assigned, team.GetDayStatus(Bob, Day.AddDays(1), out details));
            Assert.Equal("Review", details);
        }

        [Fact]
        public void TaskOnADayAnotherProjectFillsIsOverallocated()
        {
            string d = Day.ToString("yyyy-MM-dd");
            // The local plan has one 8-hour task on Day, assigned to a work resource. That
            // resource's email differs from the team member's only in letter case, and the
            // overallocation below shows the two are still matched.
            string xml = "<Project xmlns=\"http://schemas.microsoft.com/project\"><Title>Local</Title>" +
                $"<StartDate>{d}T08:00:00</StartDate><Tasks><Task><UID>0</UID><ID>0</ID><Name>Local</Name><OutlineLevel>0</OutlineLevel><Summary>1</Summary></Task>" +
                $"<Task><UID>1</UID><ID>1</ID><Name>Install</Name><OutlineLevel>1</OutlineLevel><Start>{d}T08:00:00</Start><Finish>{d}T17:00:00</Finish><Duration>PT8H0M0S</Duration></Task></Tasks>" +
                "<Resources><Resource><UID>1</UID><ID>1</ID><Name>Anna</Name><Type>1</Type><EmailAddress>Anna@example.com</EmailAddress></Resource></Resources>" +
                $"<Assignments><Assignment><UID>1</UID><TaskUID>1</TaskUID><ResourceUID>1</ResourceUID><Start>{d}T08:00:00</Start><Finish>{d}T17:00:00</Finish><Units>1</Units></Assignment></Assignments></Project>";
            var plan = new MPPFile(new Lang(), false, null, false, false);
            plan.ImportFromXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            plan.PostProcessing();

            var team = PollTheTeam(plan);

            // From Day to the next day, the local task and the team's task overlap. So two entries
            // come back, and Day's details name both tasks.
            Assert.True(team.IsOverallocated(Anna, Day, Day.AddDays(1), out var overlapped));
            Assert.Equal(2, overlapped.Length);
            Assert.Equal(DayStatusValues.Overallocated, team.GetDayStatus(Anna, Day, out string details));
            Assert.Contains("Install", details);
            Assert.Contains("Audit", details);
        }

        [Fact]
        public void NoRequestWithoutEmailAndToken()
        {
            // A listener answers 200 with an empty list. Neither the poll without a token nor the
            // one without an email may send it a request. Poll still returns, so DataChanged fires
            // without any request being made.
            using (var ups = new UpsListener(200, "[]"))
            {
                Poll(Anna, null, null);
                Poll(null, "t-team", null);

                Assert.False(ups.Request.IsCompleted);
            }
        }
    }
}
