/*
 * Checks the first screens after start: the tablet shows a Gantt chart of a plan with no named
 * visible tasks, the tablet's backstage opens the sample, and the phone's menu opens the sample
 * and lists its tasks. Both sample checks look for the names in SampleTasks in the shown text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Fragments.Views;
using Xunit;
using static Tests.AppDevice;

namespace Tests
{
    // The sample plan is 010's Assets/InitResources/sample.mpp.
    public class AppStartTests
    {
        /// <summary>
        /// Only some of the sample's task names; the checks use Contains, so row order and the
        /// other rows do not matter.
        /// </summary>
        static readonly string[] SampleTasks = { "Gather requirements", "Write specification", "Develop", "Release" };

        [Fact]
        public void TabletStartsOnTheBlankProjectsGanttChart()
        {
            var tablet = (TabletMainActivity)Start(false);

            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);
            Assert.Equal("Gantt Chart", AppActivity.MPPFile.ActiveViewData.Name);
            // Passes when no visible task has a non-empty name, including when there are no
            // visible tasks at all.
            Assert.DoesNotContain(AppActivity.MPPFile.ActiveViewData.GetVisibleTasks(), task => !string.IsNullOrEmpty(task.Name));
        }

        [Fact]
        public void TabletOpensTheSampleFromTheOpenBackstage()
        {
            var tablet = (TabletMainActivity)Start(false);
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);

            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, Resource.Id.openSample);

            // Waits for the first name so the grid is read once the sample has loaded, then checks
            // every name against that one reading.
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible && GridText(gantt).Contains(SampleTasks[0]));
            var grid = GridText((GanttFragment)tablet.ViewsScreen.CurrentFragment);
            Assert.All(SampleTasks, name => Assert.Contains(name, grid));
        }

        [Fact]
        public void PhoneListsTheSamplesTasks()
        {
            var phone = (PhoneMainActivity)Start(true);
            Until(() => phone.FindViewById<View>(Resource.Id.allTasksRecyclerView) != null);

            Tap(phone, Resource.Id.leftButton);
            // The phone's menu builds its tabs after the tap, so this waits for the open tab
            // before tapping it.
            Until(() => phone.FindViewById<View>(Resource.Id.openTabButton) != null);
            Tap(phone, Resource.Id.openTabButton);
            Tap(phone, Resource.Id.open_sample_btn);

            Until(() => Texts(phone.Window.DecorView).Contains(SampleTasks[0]));
            Assert.All(SampleTasks, name => Assert.Contains(name, Texts(phone.Window.DecorView)));
        }
    }
}
