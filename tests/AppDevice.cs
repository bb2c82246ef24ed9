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

// The tests share process-wide state (the app and its device, Global.lang, the stand-ins' address settings):
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the app as the device stand-in (stubs/AndroidHost) does: AppActivity through the Android stand-in's
    // lifecycle, then taps on views by their resource ids.
    internal static class AppDevice
    {
        /// <summary>
        /// A fresh install for this test run: the device runs the app in its own data folder (Settings.ini, the crash
        /// and recovery copies), so nothing that an earlier run left behind reaches it, and under the device's locale.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void FreshInstall()
        {
            Host.DataDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-device-" + Guid.NewGuid().ToString("N"))).FullName;
            Directory.SetCurrentDirectory(Host.DataDirectory);
            Host.SetDefaultLocale();
        }

        /// <summary>Starts the app; with <paramref name="view"/>, as another app hands that file over (ACTION_VIEW).</summary>
        internal static Activity Start(bool phone, string view = null)
        {
            // each test starts without the crash or recovery copy that an earlier one may have left
            File.Delete(AppActivity.GetCrashFilePath());
            File.Delete(AppActivity.GetRecoveryFilePath());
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
            Host.Launch(typeof(AppActivity), view == null ? null : new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.FromFile(new Java.IO.File(view))));
            Until(() => Host.CurrentActivity is TabletMainActivity || Host.CurrentActivity is PhoneMainActivity);
            return Host.CurrentActivity;
        }

        /// <summary>Runs the UI queue until the condition holds (the app loads files on workers that post back); then the next
        /// frame lays the screen out, as it does before the user can touch what shows.</summary>
        internal static void Until(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "the app did not get there in 30 s");
                if (UiQueue.RunPending() == 0)
                    Thread.Sleep(10);
            }
            ViewTreeObserver.PerformTraversal();
        }

        /// <summary>Whether the file holds the text; false while the app's worker still has it open for writing.</summary>
        internal static bool FileContains(string path, string text)
        {
            try { return File.Exists(path) && File.ReadAllText(path).Contains(text); }
            catch (IOException) { return false; }
        }

        internal static void Tap(Activity activity, int id)
        {
            activity.FindViewById<View>(id).PerformClick();
            UiQueue.RunPending();
        }

        internal static string GridText(GanttFragment gantt)
        {
            var stream = new MemoryStream();
            gantt.ExportToCsv(new StreamWriter(stream));
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>The view and every view under it.</summary>
        internal static IEnumerable<View> Tree(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in Tree(group.GetChildAt(i)))
                        yield return child;
        }

        internal static IEnumerable<string> Texts(View view)
        {
            if (view is TextView text)
                yield return text.Text;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var t in Texts(group.GetChildAt(i)))
                        yield return t;
        }
    }
}
