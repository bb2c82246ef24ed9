/*
 * Runs the sign-in flows against local servers. SignInStandIns starts a CloudServer and a
 * SubscriptionServer once for the whole class and maps the web view's sign-in host to the
 * subscription server. Each AppSignInJobsTests instance points CloudServiceUrls and UpsServiceUrls
 * at those servers and gives the device a fresh data directory, and Dispose undoes all three.
 * Tests drive dialogs by their shown text through TapText and Type. PlanIn seeds cloud folders
 * with a copy of the sample whose first task is renamed, so a plan loaded from the cloud can be
 * told apart from the local sample.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CloudServices;
using PrinoZa;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using SubscriptionService;
using UPSClient_PCL;
using Xunit;
using static Tests.AppDevice;
using Resource = ProjectViewer_android.Resource;

namespace Tests
{
    /// <summary>
    /// Both stand-ins, started once for these tests: the web view reaches the subscription service's sign-in page
    /// through ANDROID_STANDIN_HOSTS, which the Android stand-in reads on the process's first page fetch (no other
    /// tests fetch pages).
    /// </summary>
    public class SignInStandIns : IDisposable
    {
        /// <summary>
        /// The cloud server keeps its files in a fresh temp folder, which Dispose deletes after
        /// both servers are disposed.
        /// </summary>
        public readonly CloudServer Cloud = CloudServer.Start(0, Path.Combine(Path.GetTempPath(), "sign-in-cloud-" + Guid.NewGuid().ToString("N")));
        public readonly SubscriptionServer Ups = SubscriptionServer.Start(0);

        public SignInStandIns()
        {
            // The value takes the form host=url and maps the sign-in page's host to the
            // subscription server's base URL.
            Environment.SetEnvironmentVariable("ANDROID_STANDIN_HOSTS", "www.accounts-portal.example=" + Ups.BaseUrl);
        }

        public void Dispose()
        {
            Cloud.Dispose();
            Ups.Dispose();
            Directory.Delete(Cloud.Folder, true);
        }
    }

    // The sign-in jobs from the app's start (jobs.md §2 B, G): the account's sign-in page and the clouds' sign-in
    // in the app's web view, against the stand-ins; each test on a new device (fresh preferences).
    public class AppSignInJobsTests : IClassFixture<SignInStandIns>, IDisposable
    {
        /// <summary>
        /// CloudTask begins with FirstTask, so a check on FirstTask would match both plans.
        /// ShowsCloudPlan therefore looks for CloudTask, which the local sample lacks.
        /// </summary>
        const string FirstTask = "Gather requirements", CloudTask = "Gather requirements in the cloud";
        readonly SignInStandIns standIns;
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the directory in
        /// use before the constructor replaces it; Dispose restores it.
        /// </summary>
        readonly string data = Host.DataDirectory;

        public AppSignInJobsTests(SignInStandIns standIns)
        {
            this.standIns = standIns;
            // xUnit builds a new instance for each test, so every test gets these overrides and
            // its own data directory; the directory is not created here.
            CloudServiceUrls.Override = standIns.Cloud.BaseUrl;
            UpsServiceUrls.Override = standIns.Ups.BaseUrl;
            Host.DataDirectory = Path.Combine(Path.GetTempPath(), "app-sign-in-jobs-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Host.DataDirectory = data;
            CloudServiceUrls.Override = null;
            UpsServiceUrls.Override = null;
        }

        static TabletMainActivity StartTablet()
        {
            var tablet = (TabletMainActivity)Start(false);
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);
            return tablet;
        }

        /// <summary>
        /// Taps the file menu only when the backstage is hidden, so this can be called again while
        /// the backstage is already up.
        /// </summary>
        static void Backstage(TabletMainActivity tablet, int tab)
        {
            if (!tablet.BackstageScreen.IsVisible)
                Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, tab);
        }

        /// <summary>
        /// The last dialog's decor view if any dialog is shown, otherwise the activity's. Shows,
        /// TapText and Type only look inside this one window.
        /// </summary>
        static View TopWindow => Host.Dialogs.Count > 0 ? Host.Dialogs.Last().Window.DecorView : Host.CurrentActivity.Window.DecorView;

        /// <summary>
        /// Compares whole texts exactly, so a partial match does not count.
        /// </summary>
        static bool Shows(string text) => Tree(TopWindow).OfType<TextView>().Any(t => t.Text == text);

        // taps the shown text as the device does: a list item is clicked as an item, else the view or its parents
        static void TapText(string text)
        {
            // Waits for the text to appear, then takes the first TextView that shows it.
            Until(() => Shows(text));
            View view = Tree(TopWindow).OfType<TextView>().First(t => t.Text == text);
            // Walks up the parents. If a ListView is found, the row that is its direct child is
            // clicked as an item, so the list's item handler runs. For example, text in the list's
            // third child gives PerformItemClick(row, 2, 2).
            for (View item = view; item.Parent is View parent; item = parent)
                if (parent is ListView list)
                {
                    int position = Enumerable.Range(0, list.ChildCount).First(i => list.GetChildAt(i) == item);
                    list.PerformItemClick(item, position, position);
                    UiQueue.RunPending();
                    return;
                }
            // Without a list, PerformClick is tried on the view and then each parent until one
            // returns true, meaning it had a click handler, or there is no parent left.
            while (!view.PerformClick() && view.Parent is View up)
                view = up;
            UiQueue.RunPending();
        }

        // types into the only text field of the top dialog
        static void Type(string text)
        {
            // Single throws if the top window has more than one text field.
            Until(() => Tree(TopWindow).OfType<EditText>().Any());
            Tree(TopWindow).OfType<EditText>().Single().Text = text;
        }

        /// <summary>
        /// The last WebView in any dialog, or null when none is shown. The sign-in test reads null
        /// as the sign-in dialog having closed.
        /// </summary>
        static WebView Page() => Host.Dialogs.SelectMany(d => Tree(d.Window.DecorView)).OfType<WebView>().LastOrDefault();

        /// <summary>
        /// Null while no user information is loaded, which the sign-in test uses to tell a failed
        /// submit from a successful one.
        /// </summary>
        static string SignedInEmail => UPSHelper.Provider.UserInformation?.Email;

        static bool ShowsCloudPlan(TabletMainActivity tablet) =>
            tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible && GridText(gantt).Contains(CloudTask);

        // the sample plan, its first task renamed, as plan.mpp in a folder of the cloud stand-in
        string PlanIn(string folder)
        {
            // The folder may be nested, for example "sharepoint/sites/team"; CreateDirectory makes
            // every missing level.
            var path = Path.Combine(standIns.Cloud.Folder, folder, "plan.mpp");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Reads the sample as text and replaces the first task's name before writing the copy.
            File.WriteAllText(path, File.ReadAllText(Path.Combine(Host.AssetsFolder, "InitResources", "sample.mpp")).Replace(FirstTask, CloudTask));
            return path;
        }

        /// <summary>
        /// An empty password must keep the form up with its prompt and leave no user signed in. The
        /// real password must close the page, sign the user in, and leave only dialogs that were
        /// open before. The address must then appear at least twice on the account tab, and the
        /// Drive365 open must show the business-subscription text.
        /// </summary>
        [Fact]
        public void SubscriptionSignInShowsTheUserAndTheLicenceStaysInForce()
        {
            var tablet = StartTablet();
            // A snapshot taken before sign-in, so that Host.Dialogs.All(earlier.Contains) holds
            // only once every dialog opened along the way is gone.
            var earlier = Host.Dialogs.ToList();
            Tree(tablet.Window.DecorView).OfType<Button>().First(b => b.Text == "Sign In").PerformClick();
            Until(() => Page()?.Form() != null);

            Page().SubmitForm(new Dictionary<string, string> { ["Email"] = "user@example.com", ["Password"] = "" });
            Until(() => Page().Html.Contains("Enter your email and password"));
            Assert.NotNull(Page().Form());
            Assert.Null(SignedInEmail);

            Page().SubmitForm(new Dictionary<string, string> { ["Email"] = "user@example.com", ["Password"] = "secret" });
            // the sign-in and the subscription's loading dialogs are gone
            Until(() => Page() == null && SignedInEmail != null && Host.Dialogs.All(earlier.Contains));
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_account);
            Until(() => Tree(tablet.Window.DecorView).OfType<TextView>().Count(t => t.Text == "user@example.com") >= 2);

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromDrive365);
            Until(() => Shows(AppActivity.Internationalize("kDrive365_NeedBusinessSubscription")));
        }

        /// <summary>
        /// Lists the cloud folder, opens plan.mpp, and checks that a token was stored in the
        /// preferences. It then saves a copy under a new name and expects that copy beside the
        /// original, holding the renamed task.
        /// </summary>
        [Fact]
        public void DropboxSignInListsOpensAndSavesAsANewName()
        {
            var plan = PlanIn("dropbox");
            var tablet = StartTablet();
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromDropBox);

            TapText("plan.mpp");
            Until(() => ShowsCloudPlan(tablet));
            Assert.NotNull(AppActivity.appActivity.GetPreferences(FileCreationMode.Private).GetString("dropboxToken", null));

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_saveAs);
            Tap(tablet, Resource.Id.saveOnDropboxBtn);
            Type("plan-copy.mpp");
            TapText("Save");
            var copy = Path.Combine(Path.GetDirectoryName(plan), "plan-copy.mpp");
            Until(() => FileContains(copy, CloudTask));
        }

        /// <summary>
        /// A local copy is opened first and then an unreadable cloud file fails to open. Save must
        /// write the local copy, leave the bad file's text unchanged, and keep it out of the recent
        /// list.
        /// </summary>
        [Fact]
        public void AFailedDropboxOpenLeavesSaveOnThePlansOwnFile()
        {
            // Changes the path's file name to bad.mpp; PlanIn also writes plan.mpp, so the folder
            // lists both files.
            var bad = PlanIn("dropbox").Replace("plan.mpp", "bad.mpp");
            File.WriteAllText(bad, "no plan");
            var tablet = StartTablet();
            var local = AppFileJobsTests.OpenDeviceCopy(tablet);
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromDropBox);
            TapText("bad.mpp");
            Until(() => Shows("The file cannot be read."));

            AppActivity.MPPFile.AllTasks.Cast<ValdeTra.Mpp.Task>().First(t => t.Name == FirstTask).Name = "Edited";
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_save);
            Tap(tablet, Resource.Id.containerButtonSave);

            Until(() => FileContains(local, "Edited"));
            Assert.Equal("no plan", File.ReadAllText(bad));
            Assert.DoesNotContain(AppActivity.appActivity.backstageOpenRecentProjectsList, p => p.title == "bad.mpp");
        }

        [Fact]
        public void SharePointSignInOpensAPlanOfTheSite()
        {
            // PlanIn places the plan under sharepoint/sites/team, and the site address typed below
            // ends in /sites/team.
            PlanIn("sharepoint/sites/team");
            var tablet = StartTablet();
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromSharePoint);
            Type(standIns.Cloud.BaseUrl + "/sites/team");
            TapText("Ok");

            TapText("plan.mpp");
            Until(() => ShowsCloudPlan(tablet));
        }

        /// <summary>
        /// An empty site address must show an error. After that alert is dismissed, opening again
        /// must show the address prompt instead of reusing the empty address.
        /// </summary>
        [Fact]
        public void EmptySharePointAddressBringsTheAddressPromptBack()
        {
            var tablet = StartTablet();
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromSharePoint);
            Type("");
            TapText("Ok");

            // the page fails: the app shows the error and forgets the address
            Until(() => Shows("Error"));
            Host.Dialogs.Last().Dismiss();
            Tap(tablet, Resource.Id.openFromSharePoint);
            Until(() => Shows("Type in the Sharepoint Online server URL"));
        }

        /// <summary>
        /// After an empty address, the next open must prompt for the URL again. A real address is
        /// then typed and the server title text is expected to appear.
        /// </summary>
        [Fact]
        public void EmptyProjectOnlineAddressBringsTheAddressPromptBack()
        {
            var tablet = StartTablet();
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromProjectOnline);
            Type("");
            TapText(AppActivity.Internationalize("kOK"));

            Tap(tablet, Resource.Id.openFromProjectOnline);
            Until(() => Shows(AppActivity.Internationalize("kProjectOnline_Url")));
            Type(standIns.Cloud.BaseUrl + "/sites/pwa");
            TapText(AppActivity.Internationalize("kOK"));
            Until(() => Shows("Project Server: /"));
        }
    }
}
