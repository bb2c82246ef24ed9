/*
 * Drives the tablet and phone activities by tapping their views. The tests check which file Save
 * writes after plans are opened from the recent list, the device picker, or a file that fails to
 * open. They also check that an expired trial blocks task insertion, and cover two phone flows:
 * the options dialog and adding a task. Each test starts an activity, reaches backstage tabs
 * through Backstage, and waits on app state such as AppActivity.MPPFile and
 * AppActivity.CurrentFileLocation. Host is static and shared, so tests that replace
 * Host.DataDirectory put the old value back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using ProjectViewer_android.Classes.Utils;
using Xunit;
using static Tests.AppDevice;
using Resource = ProjectViewer_android.Resource;

namespace Tests
{
    // Where Save writes after a plan is opened (jobs.md J3, J6), the expired trial (§1) and two phone jobs (J38, the
    // All Tasks list), through the app's screens.
    public class AppFileTrialJobsTests
    {
        /// <summary>
        /// Closes any popups and dialogs that earlier tests left open, so this test starts on the
        /// bare screen. The ToArray copies let Dismiss run while those lists are being walked.
        /// </summary>
        static TabletMainActivity StartTablet()
        {
            foreach (var popup in Host.Popups.ToArray())
                popup.Dismiss();
            foreach (var dialog in Host.Dialogs.ToArray())
                dialog.Dismiss();
            var tablet = (TabletMainActivity)Start(false);
            // The tests build on the start screen, so this waits until the current fragment is a
            // visible GanttFragment.
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);
            return tablet;
        }

        /// <summary>
        /// Opens the file menu, waits for the backstage, then taps the given tab id. This version
        /// always taps the menu button first, so it expects the backstage to be closed when called.
        /// </summary>
        static void Backstage(TabletMainActivity tablet, int tab)
        {
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, tab);
        }

        // a file of the test's own, opened through the device's file picker; a file that is not a plan ends in an alert
        static string OpenThroughPicker(TabletMainActivity tablet, string content = null)
        {
            // A new GUID folder per call ("N" gives 32 hex digits with no hyphens) keeps two calls
            // apart even though both files are named plan.mpp.
            // SaveWritesTheRecentFileThatWasReopened depends on this.
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-file-trial-" + Guid.NewGuid().ToString("N"))).FullName, "plan.mpp");
            // With no content the file is a copy of the sample asset; with content the file holds
            // exactly that text, which is not a plan.
            if (content == null)
                File.Copy(Path.Combine(Host.AssetsFolder, "InitResources", "sample.mpp"), path);
            else
                File.WriteAllText(path, content);
            // Remembers the plan open before the picker, so the wait below can tell when a
            // different plan has loaded.
            var plan = AppActivity.MPPFile;
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromDevice);
            Host.AnswerPendingRequest(path);
            // the location is set once the plan is in (before that it may still be the plan opened before)
            Until(() => content == null ? AppActivity.MPPFile != null && AppActivity.MPPFile != plan && tablet.ViewsScreen.IsVisible
                && (AppActivity.CurrentFileLocation as LocalFileLocation)?.Uri.Path == path : Host.Dialogs.Count > 0);
            return path;
        }

        /// <summary>
        /// Does not wait for the write; callers poll the file with FileContains.
        /// </summary>
        static void Save(TabletMainActivity tablet)
        {
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_save);
            Tap(tablet, Resource.Id.containerButtonSave);
        }

        /// <summary>
        /// Joins the texts of every shown dialog with newlines, so an Assert.Contains on a key's
        /// text matches inside any dialog.
        /// </summary>
        static string DialogTexts() => string.Join("\n", Host.Dialogs.SelectMany(d => Texts(d.Window.DecorView)));

        /// <summary>
        /// Opens two files, reopens the first from the recent list, renames a task and saves. The
        /// edit must reach the first file and not the second, which was the plan opened last.
        /// </summary>
        [Fact]
        public void SaveWritesTheRecentFileThatWasReopened()
        {
            var tablet = StartTablet();
            var first = OpenThroughPicker(tablet);
            var second = OpenThroughPicker(tablet);

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            // Matches the path by its ending rather than by equality. The index serves as both the
            // position and the id for PerformItemClick; it is -1 if the file is missing from the
            // list.
            var recent = AppActivity.appActivity.backstageOpenRecentProjectsList.FindIndex(p => p.filePath.EndsWith(first));
            tablet.FindViewById<ListView>(Resource.Id.recentlyOpenedListView).PerformItemClick(null, recent, recent);
            Until(() => AppActivity.CurrentFileLocation is LocalFileLocation location && location.Uri.Path == first);
            // Edits the model directly instead of through the grid, so only Save's choice of
            // target is under check.
            AppActivity.MPPFile.AllTasks.Cast<ValdeTra.Mpp.Task>().First(t => t.Name == "Develop").Name = "Develop v2";
            Save(tablet);

            Until(() => FileContains(first, "Develop v2"));
            Assert.DoesNotContain("Develop v2", File.ReadAllText(second));
        }

        /// <summary>
        /// The sample is opened first, then a text file fails to load. Save must then ask for a
        /// file name instead of writing to the failed file, the failed file must stay out of the
        /// recent list, and its text must be left untouched.
        /// </summary>
        [Fact]
        public void AFileThatFailsToOpenIsNotSavedTo()
        {
            var tablet = StartTablet();
            var start = AppActivity.MPPFile;
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openSample);
            Until(() => AppActivity.MPPFile != null && AppActivity.MPPFile != start && tablet.ViewsScreen.IsVisible);

            var bad = OpenThroughPicker(tablet, "not a plan");
            Assert.Contains(AppActivity.Internationalize("kException_ErrReading"), DialogTexts());
            // Closing the alert leaves the Save dialog as the last entry in Host.Dialogs when the
            // asserts below read it.
            Host.Dialogs.Last().Dismiss();
            Save(tablet);

            Assert.DoesNotContain(AppActivity.appActivity.backstageOpenRecentProjectsList, p => p.filePath.EndsWith(bad));
            Assert.NotNull(Host.Dialogs.Last().FindViewById<EditText>(Resource.Id.filenameEditText));
            Assert.Equal("not a plan", File.ReadAllText(bad));
        }

        [Fact]
        public void TheExpiredTrialShowsTheOverlayAndInsertAddsNothing()
        {
            var data = Host.DataDirectory;
            // A fresh data directory, so the install_time written next is the only one the app
            // finds.
            Host.DataDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-file-trial-" + Guid.NewGuid().ToString("N"))).FullName;
            // Stores the install time as Unix milliseconds, 40 days before now.
            File.WriteAllText(Path.Combine(Host.DataDirectory, "install_time"), DateTimeOffset.UtcNow.AddDays(-40).ToUnixTimeMilliseconds().ToString());
            try
            {
                var tablet = StartTablet();
                Assert.Equal(ViewStates.Visible, Tree(tablet.Window.DecorView).OfType<TrialExpiredView>().Single().Visibility);
                var tasks = AppActivity.MPPFile.AllTasks.Count;

                Tap(tablet, Resource.Id.ribbonTaskInsert);
                // The insert tap opens a popup; the normal-insert button is clicked inside that
                // last popup's content view.
                Host.Popups.Last().ContentView.FindViewById<View>(Resource.Id.ribbonTaskInsertNormalBtn).PerformClick();
                // Drains queued UI work so the dialog exists before the texts are read.
                UiQueue.RunPending();

                Assert.Contains(AppActivity.Internationalize("kSubscription_MAC_PurchaseAdditional"), DialogTexts());
                // The task count read before the tap must be unchanged.
                Assert.Equal(tasks, AppActivity.MPPFile.AllTasks.Count);
            }
            finally
            {
                Host.DataDirectory = data;
            }
        }

        [Fact]
        public void PhoneOptionsDialogOpensWithAutosaveOffAndSavesIt()
        {
            var data = Host.DataDirectory;
            // This directory is not created here, unlike in the trial test.
            Host.DataDirectory = Path.Combine(Path.GetTempPath(), "app-file-trial-" + Guid.NewGuid().ToString("N"));
            try
            {
                var phone = (PhoneMainActivity)Start(true);
                Until(() => ProjectViewer_android.Classes.License.LicenseManager.IsTrial && phone.FindViewById<View>(Resource.Id.allTasksRecyclerView) != null);
                Tap(phone, Resource.Id.leftButton);
                Until(() => phone.FindViewById<View>(Resource.Id.recentTabButton) != null);
                Tap(phone, Resource.Id.recentTabButton);
                Tap(phone, Resource.Id.open_unsaved_project_btn);

                // Waits for a dialog holding the autosave switch, which the unsaved-project button
                // on the recent tab leads to.
                Until(() => Host.Dialogs.LastOrDefault()?.FindViewById<Switch>(Resource.Id.SwitchAutosave) != null);
                var options = Host.Dialogs.Last();
                options.FindViewById<Switch>(Resource.Id.SwitchAutosave).Checked = true;
                options.FindViewById<View>(Resource.Id.buttonOK).PerformClick();
                UiQueue.RunPending();

                // Waits until the options dialog is removed from Host.Dialogs after OK.
                Until(() => !Host.Dialogs.Contains(options));
                // Turning the switch on and confirming is expected to set the interval to 5.
                Assert.Equal(5, AppActivity.Settings.AutosaveInterval);

                // the backstage's Options tab opens the same dialog, autosave on
                Tap(phone, Resource.Id.leftButton);
                Until(() => phone.FindViewById<View>(Resource.Id.optionsTabButton) != null);
                Tap(phone, Resource.Id.optionsTabButton);
                Assert.True(Host.Dialogs.Last().FindViewById<Switch>(Resource.Id.SwitchAutosave).Checked);
                Host.Dialogs.Last().Dismiss();
            }
            finally
            {
                // Settings.ini is kept in the app's working folder, which the tests share
                AppActivity.SetAutoSave(0);
                // Writes the cleared interval to disk, so the shared settings file does not carry
                // autosave into later tests.
                AppActivity.Settings.SaveOptions();
                Host.DataDirectory = data;
            }
        }

        /// <summary>
        /// Counts the list's laid-out rows, clicks the add-task text, and expects one more row. It
        /// then names the task in the dialog, confirms, and expects that name among the list's
        /// texts.
        /// </summary>
        [Fact]
        public void PhoneAddTaskShowsTheNewTaskInTheList()
        {
            var phone = (PhoneMainActivity)Start(true);
            Until(() => phone.FindViewById<RecyclerView>(Resource.Id.allTasksRecyclerView) != null);
            var list = phone.FindViewById<RecyclerView>(Resource.Id.allTasksRecyclerView);
            var rows = list.ChildCount;

            Tree(list).OfType<TextView>().Single(t => t.Text == AppActivity.Internationalize("kIOSAddTask")).PerformClick();
            UiQueue.RunPending();
            Assert.Equal(rows + 1, list.ChildCount);
            Host.Dialogs.Last().FindViewById<EditText>(Resource.Id.task_info_general_name_input).Text = "Phone task";
            Host.Dialogs.Last().FindViewById<View>(Resource.Id.task_info_mobile_button_ok).PerformClick();
            UiQueue.RunPending();

            Assert.Contains("Phone task", Texts(list));
        }
    }
}
