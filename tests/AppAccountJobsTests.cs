/*
 * Drives the app through its account screens and the phone's save-to-device flow, then checks the
 * licence state, the dialogs and the file written. Tests that read the licence wrap their body in
 * OnNewDevice, which points Host.DataDirectory at a new temporary folder and restores the earlier
 * folder afterwards. OnNewDevice can also seed an install_time file to age the install.
 * StartTablet and AccountTab build on AppDevice's Start, Until and Tap, so each tap waits until
 * the UI queue has reached the screen it needs. The restore test also hands the app the address of
 * a server started for the test and clears that address in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions.Provider;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using SubscriptionService;
using UPSClient_PCL;
using ValdeTra.Mpp;
using Xunit;
using static Tests.AppDevice;
using Resource = ProjectViewer_android.Resource;

namespace Tests
{
    // The account jobs (jobs.md §2 G: J48, J53, J54) and the phone's Save As. Each test that reads the licence
    // starts on a new device: a fresh data folder (preferences and the stand-in's install_time).
    public class AppAccountJobsTests
    {
        /// <summary>
        /// The sample plan's task names: the first one on screen shows the sample has loaded, and
        /// all four must come back from a saved file.
        /// </summary>
        static readonly string[] SampleTasks = { "Gather requirements", "Write specification", "Develop", "Release" };

        /// <summary>
        /// Returns what test returns, so the body can be passed as an expression; callers that need
        /// nothing back return 0. The temp folder is only created when installedDaysAgo is
        /// positive, and it is not deleted afterwards.
        /// </summary>
        static T OnNewDevice<T>(Func<T> test, int installedDaysAgo = 0)
        {
            // Kept so the finally block can put it back even when an assertion inside test throws,
            // which keeps later tests on the run-wide folder.
            var data = Host.DataDirectory;
            Host.DataDirectory = Path.Combine(Path.GetTempPath(), "app-account-jobs-" + Guid.NewGuid().ToString("N"));
            try
            {
                // With the default of 0 there is no install_time, so the app sees a first start;
                // otherwise the install moment is written as Unix milliseconds that many days
                // back, e.g. 31 gives now minus 31 days.
                if (installedDaysAgo > 0)
                {
                    // The folder must exist before install_time can be written into it.
                    Directory.CreateDirectory(Host.DataDirectory);
                    File.WriteAllText(Path.Combine(Host.DataDirectory, "install_time"),
                        DateTimeOffset.UtcNow.AddDays(-installedDaysAgo).ToUnixTimeMilliseconds().ToString());
                }
                return test();
            }
            finally
            {
                Host.DataDirectory = data;
            }
        }

        /// <summary>
        /// Returns only once the Gantt fragment is current and visible, so later taps reach the
        /// main screen.
        /// </summary>
        static TabletMainActivity StartTablet()
        {
            var tablet = (TabletMainActivity)Start(false);
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);
            return tablet;
        }

        /// <summary>
        /// The wait between the taps is needed because the account button belongs to the backstage,
        /// which shows only after the file menu tap is handled.
        /// </summary>
        static TabletMainActivity AccountTab()
        {
            var tablet = StartTablet();
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, Resource.Id.content_backstage_actionButtons_account);
            return tablet;
        }

        static void Press(View root, string text)
        {
            // Only visible buttons with exactly this text count; First throws when none matches,
            // which fails the test.
            Tree(root).OfType<Button>().First(b => b.Text == text && b.Visibility == ViewStates.Visible).PerformClick();
            UiQueue.RunPending();
        }

        /// <summary>
        /// Every TextView text of every open dialog, one per line, so one search covers all
        /// dialogs.
        /// </summary>
        static string DialogTexts() => string.Join("\n", Host.Dialogs.SelectMany(d => Texts(d.Window.DecorView)));

        [Fact]
        public void RestoreAsksTheServerAndTheLicenceStaysUnpaid()
        {
            using (var server = SubscriptionServer.Start(0))
            {
                // The override is set before the app calls the service and cleared before the
                // using block stops the server.
                UpsServiceUrls.Override = server.BaseUrl;
                try
                {
                    OnNewDevice(() =>
                    {
                        var tablet = AccountTab();
                        // The user is signed in through the provider directly, before the account
                        // tab is tapped again.
                        UPSHelper.Provider.SetSignInInformation(new UniversalPlatform.SignInInformation("user@example.com", "token-1", signedIn: true));
                        Tap(tablet, Resource.Id.content_backstage_actionButtons_account);
                        // Set to closed so that the wait below can end only when the restore's
                        // answer sets it back.
                        TrialBarView.WasClosed = true;

                        Press(tablet.Window.DecorView, AppActivity.Internationalize("kUPS_RestoreSubscription"));

                        // the server's answer reopens the trial bar; a failed call shows the access problem instead
                        Until(() => !TrialBarView.WasClosed);
                        Assert.DoesNotContain(AppActivity.Internationalize("kUPS_AccessSubscriptionProblem"), DialogTexts());
                        // The server's answer grants no purchase: the licence stays unpaid and the
                        // provider reports the "Trial" subscription.
                        Assert.False(LicenseManager.HasPurchasedLicense);
                        Assert.Equal("Trial", UPSHelper.Provider.SubscriptionName);
                        Assert.Contains("user@example.com", Texts(tablet.Window.DecorView));
                        return 0;
                    });
                }
                finally
                {
                    // Cleared in finally so a failed assertion does not leave later tests pointed
                    // at a server that is about to stop.
                    UpsServiceUrls.Override = null;
                }
            }
        }

        [Fact]
        public void TheLocalTrialRunsThirtyDaysThenTheExpiredViewShows()
        {
            OnNewDevice(() =>
            {
                var tablet = StartTablet();
                Until(() => LicenseManager.IsTrial);
                // A new device has no install_time; the range accepts 29 as well as 30 remaining
                // days.
                Assert.InRange(LicenseManager.RemainingDays, 29, 30);
                Assert.Equal(ViewStates.Gone, new TrialExpiredView(tablet, null).Visibility);
                return 0;
            });

            // Installed 31 days ago: the licence is inactive, and a new TrialExpiredView is
            // visible and shows the expired text.
            OnNewDevice(() =>
            {
                var tablet = StartTablet();
                Assert.False(LicenseManager.HasActiveLicense);
                var expired = new TrialExpiredView(tablet, null);
                Assert.Equal(ViewStates.Visible, expired.Visibility);
                Assert.Contains(AppActivity.Internationalize("kTrial_Expired"), Texts(expired));
                return 0;
            }, installedDaysAgo: 31);
        }

        [Fact]
        public void AboutShowsTheLicenceInformation()
        {
            OnNewDevice(() =>
            {
                var tablet = AccountTab();
                Until(() => LicenseManager.IsTrial);

                // The button's text is the localized About word, a space and the application name.
                Press(tablet.Window.DecorView, AppActivity.Internationalize("kFRMAbout") + " " + AppActivity.ApplicationName);

                var about = DialogTexts();
                Assert.Contains(AppActivity.ApplicationName + " for Android", about);
                Assert.Contains("Universal Platform", about);
                Assert.Contains(LicenseManager.LicenseDatesString, about);
                return 0;
            });
        }

        [Fact]
        public void PhoneSavesTheSampleAsADeviceFileThatLoadsBack()
        {
            // Phone layout; this test runs in the run-wide data folder. Each Until is needed
            // because the menu and its tabs exist only after the tap before them is handled.
            var phone = (PhoneMainActivity)Start(true);
            Until(() => phone.FindViewById<View>(Resource.Id.allTasksRecyclerView) != null);
            Tap(phone, Resource.Id.leftButton);
            Until(() => phone.FindViewById<View>(Resource.Id.openTabButton) != null);
            Tap(phone, Resource.Id.openTabButton);
            Tap(phone, Resource.Id.open_sample_btn);
            Until(() => Texts(phone.Window.DecorView).Contains(SampleTasks[0]));

            Tap(phone, Resource.Id.leftButton);
            Until(() => phone.FindViewById<View>(Resource.Id.saveAsTabButton) != null);
            Tap(phone, Resource.Id.saveAsTabButton);
            Tap(phone, Resource.Id.containerButtonSaveToDevice);
            // A new name each run, so a file left by an earlier run cannot end the wait below.
            var name = "phone-" + Guid.NewGuid().ToString("N");
            var dialog = Host.Dialogs.Last();
            dialog.FindViewById<EditText>(Resource.Id.filenameEditText).Text = name;
            dialog.FindViewById<View>(Resource.Id.saveBtn).PerformClick();
            UiQueue.RunPending();

            var path = Path.Combine(Host.ExternalStorage, Android.OS.Environment.DirectoryDownloads, name + ".mpp");
            // Waits for the closing tag; FileContains is false while the file is missing or still
            // open for writing.
            Until(() => FileContains(path, "</Project>"));
            // The saved file is read back as XML into a new MPPFile, and PostProcessing runs
            // before AllTasks is read.
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(path))
                file.ImportFromXML(stream);
            file.PostProcessing();
            Assert.All(SampleTasks, n => Assert.Contains(n, file.AllTasks.Cast<Task>().Select(t => t.Name)));
        }
    }
}
