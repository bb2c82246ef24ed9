/*
 * Drives the collaboration manager as its caller would: each test gets its own folder and hub
 * server, and the hub URLs point at that server until Dispose clears them. Start builds the app's
 * start project into a collaborative Gantt chart, wires no-op screens into the manager and joins
 * the plan as Ann. Until then polls, under the manager's lock, for the hub's replies to show in
 * the plan. The tests check that edits, inserts and indents come back through the hub and that a
 * second raw client's edit reaches Ann. They also check that a wrong password leaves the plan
 * unloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AlveTra.Collaborative_Gantt_Chart;
using AlveTra.Dialogs;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using CollaborationHub;
using CollaborationService.Shared.Models;
using Microsoft.AspNet.SignalR.Client;
using ValdeTra.Mpp;
using Xunit;

namespace Tests
{
    // 005's CollaborationManager, driven as its caller would, against the hub stand-in started here
    // over a folder holding Data/project.xml as "plan.xml" (Planning, Survey, Layout, Move).
    public class CollaborationHubTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder and hub;
        /// the GUID keeps folders apart.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid().ToString("N"));
        readonly HubServer hub;

        /// <summary>The caller's status bar, connect dialog and auto-close dialog.</summary>
        class Screens : ICollaborationInfo, ICollaborationInfoDialog, ITaskUpdateAutoCloseSessionDialog
        {
            /// <summary>
            /// The only member that keeps a value; every other member does nothing, so the
            /// manager's calls to its UI pass without showing anything.
            /// </summary>
            public List<NameAndColor> NameAndColors { get; set; }
            public void SetRightText(string text) { }
            public void RefreshOnlineUsers() { }
            public bool ConnectIsShown { set { } }
            public void SetMainText(string text) { }
            public void SetActionOnCancel(Action action) { }
            public void SetActionOnConnect(Action action) { }
            public void ShowDialogNonBlocking() { }
            public void CloseDialog() { }
            public void Initalize(int seconds) { }
            public void SetActionOnYes(Action action) { }
            public void SetActionOnNo(Action action) { }
            public void ShowDialog() { }
        }

        public CollaborationHubTests()
        {
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml"), Path.Combine(folder, "plan.xml"));
            hub = HubServer.Start(0, folder);
            // Every hub URL goes to this server until Dispose sets the override back to null.
            CollaborationHubUrls.Override = hub.BaseUrl;
        }

        public void Dispose()
        {
            CollaborationHubUrls.Override = null;
            hub.Dispose();
        }

        /// <summary>Starts the manager on the plan over the app's start project shown in a collaborative Gantt chart.</summary>
        static (CollaborationManager, MPPFile, CollaborativeGanttChart) Start(string fileId)
        {
            // The global language and the measuring graphics are set before the file and chart are
            // built, as the chart measures text through them.
            AlveTra.Global.lang = new Lang();
            Measurement.Graphics = new AlveTraScreenTests.MeasureGraphics();
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "starten.dat")))
                file.Reprocess(stream);
            // The first Gantt chart view becomes the active view, and the app's global file points
            // at this plan, the one the manager works on.
            var view = file.ActiveViewData = file.Views.Values.First(v => v.ScreenType == ScreenTypes.GanttChart);
            AlveTra.Global.app.mFile = file;
            // Running main-thread work inline makes hub callbacks update the chart at once on the
            // calling thread.
            var chart = new CollaborativeGanttChart { View = view, InvokeOnMainThread = action => action() };
            // The grid gets a size before Fill so it has room to lay out its rows.
            chart.gridControl.Size = new Size(800, 600);
            chart.Fill(file, view.Name);
            var screens = new Screens();
            var manager = CollaborationManager.Instance;
            manager.InvokeOnMainThread = action => action();
            manager.Init(chart, screens, screens, screens);
            manager.Start(file, "Ann", fileId, 300);
            return (manager, file, chart);
        }

        static void Until(Func<bool> condition)
        {
            // Up to 400 tries 50 ms apart, about 20 seconds in all, before the test fails.
            for (int i = 0; i < 400; i++)
            {
                try
                {
                    // Holding MppLocker keeps the check from reading the plan while the manager
                    // applies a hub change; a condition that throws counts as not yet true.
                    lock (CollaborationManager.MppLocker)
                        if (condition()) return;
                }
                catch (Exception) { }
                Thread.Sleep(50);
            }
            Assert.Fail("timed out");
        }

        /// <summary>
        /// First throws if no task has that unique ID.
        /// </summary>
        static Task TaskOf(MPPFile file, int uniqueId) => file.AllTasks.Cast<Task>().First(t => t.UniqueID == uniqueId);

        [Fact]
        public void TheManagerCoEditsAPlanWithAnotherClient()
        {
            var (manager, file, chart) = Start("plan.xml");
            // Layout exists only in plan.xml, so its row shows the hub's plan has replaced the
            // start project.
            Until(() => chart.gridControl.TRows.Any(r => (r.Tag as Task)?.Name == "Layout"));

            // An edit on the manager's plan goes to the hub, is saved there and comes back.
            TaskOf(file, 2).SetField(FieldConstants.TASK_NAME, "Site survey");
            Until(() => TaskOf(file, 2).Name == "Site survey");
            // The file on disk holding the new name shows the hub saved the edit and did not only
            // echo it.
            Assert.Contains("Site survey", File.ReadAllText(Path.Combine(folder, "plan.xml")));

            // An insert goes to the hub as well: no filter is on, though the summary task is hidden.
            int tasks = file.AllTasks.Count;
            manager.AddTaskAbove(4, 1, false);
            // The count rising by one shows the insert came back from the hub into the plan.
            Until(() => file.AllTasks.Count == tasks + 1);

            // A raw SignalR client joins the same file as Bob, as a second user's app would;
            // disposing it ends Bob's connection.
            using (var second = new HubConnection(hub.BaseUrl + "/collaborationservice"))
            {
                var proxy = second.CreateHubProxy("mppHub");
                second.Start().Wait();
                // A positive user ID means the join was accepted.
                Assert.True(proxy.Invoke<JoinMppResult>("JoinMpp", "plan.xml", "Bob", false, null).Result.UserId > 0);
                Until(() => manager.OnlineUsers.Values.Any(u => u.Name == "Bob"));
                proxy.Invoke("SetField", 4, FieldConstants.TASK_NAME, "Move in", null, null).Wait();
                // Bob's rename of task 4 must arrive through the hub in Ann's plan.
                Until(() => TaskOf(file, 4).Name == "Move in");
            }
            manager.DisconnectAndExitFromTaskUpdate();
        }

        [Fact]
        public void IndentMakesTheTaskASubtaskAndKeepsItsLinks()
        {
            var (manager, file, chart) = Start("plan.xml");
            Until(() => chart.gridControl.TRows.Any(r => (r.Tag as Task)?.Name == "Move"));

            // Task 4, Move, must become a level-2 subtask of Planning and keep its link from
            // Layout.
            manager.Indent(new List<int> { 4 });
            Until(() => TaskOf(file, 4).OutlineLevel == 2);
            Assert.Equal("Planning", TaskOf(file, 4).ParentTask.Name);
            Assert.Contains(TaskOf(file, 4).Predecessors, r => r.RelTask.Name == "Layout");
            manager.DisconnectAndExitFromTaskUpdate();
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            // With this password file beside the plan, the answer "guess" given below must be
            // refused.
            File.WriteAllText(Path.Combine(folder, "plan.xml.password"), "secret");
            string warning = null;
            // The handlers go in before Start so they are in place whenever the manager asks for a
            // password or shows a warning.
            CollaborationManager.Instance.RequestPassword = (provided, notProvided) => provided("guess");
            CollaborationManager.Instance.ShowWarning = text => warning = text;

            var (manager, file, chart) = Start("plan.xml");

            Until(() => warning != null);
            Assert.Equal("kException_IncorectPass", warning);
            // No Layout task and InCollaboration false show the hub's plan was never loaded and no
            // session began.
            Assert.Empty(file.AllTasks.Cast<Task>().Where(t => t.Name == "Layout"));
            Assert.False(AlveTra.Global.app.InCollaboration);
        }
    }
}
