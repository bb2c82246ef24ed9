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

namespace Tests
{
    // Starts the app as the device stand-in (stubs/AndroidHost) does: AppActivity through the Android stand-in's
    // lifecycle, then taps on views by their resource ids. The sample plan is 010's Assets/InitResources/sample.mpp.
    public class AppStartTests
    {
        static readonly string[] SampleTasks = { "Gather requirements", "Write specification", "Develop", "Release" };

        static Activity Start(bool phone)
        {
            // a new process on the device: no main activity of an earlier start
            foreach (var activity in Host.Activities.ToArray())
                activity.Finish();
            if (AppActivity.TabletActivity != null)
                AppActivity.TabletActivity = null;
            if (AppActivity.PhoneActivity != null)
                AppActivity.PhoneActivity = null;
            Host.ScreenWidth = phone ? 1080 : 1920;
            Host.ScreenHeight = phone ? 1920 : 1200;
            Host.Density = phone ? 3f : 1.5f;
            Host.AppAssembly = typeof(AppActivity).Assembly;
            Host.Launch(typeof(AppActivity));
            Until(() => Host.CurrentActivity is TabletMainActivity || Host.CurrentActivity is PhoneMainActivity);
            return Host.CurrentActivity;
        }

        /// <summary>Runs the UI queue until the condition holds (the app loads files on workers that post back).</summary>
        static void Until(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "the app did not get there in 30 s");
                if (UiQueue.RunPending() == 0)
                    Thread.Sleep(10);
            }
        }

        static void Tap(Activity activity, int id)
        {
            activity.FindViewById<View>(id).PerformClick();
            UiQueue.RunPending();
        }

        static string GridText(GanttFragment gantt)
        {
            var stream = new MemoryStream();
            gantt.ExportToCsv(new StreamWriter(stream));
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static IEnumerable<string> Texts(View view)
        {
            if (view is TextView text)
                yield return text.Text;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var t in Texts(group.GetChildAt(i)))
                        yield return t;
        }

        [Fact]
        public void TabletStartsOnTheBlankProjectsGanttChart()
        {
            var tablet = (TabletMainActivity)Start(false);

            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);
            Assert.Equal("Gantt Chart", AppActivity.MPPFile.ActiveViewData.Name);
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
            Until(() => phone.FindViewById<View>(Resource.Id.openTabButton) != null);
            Tap(phone, Resource.Id.openTabButton);
            Tap(phone, Resource.Id.open_sample_btn);

            Until(() => Texts(phone.Window.DecorView).Contains(SampleTasks[0]));
            Assert.All(SampleTasks, name => Assert.Contains(name, Texts(phone.Window.DecorView)));
        }
    }
}
