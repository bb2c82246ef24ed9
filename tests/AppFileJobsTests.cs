/*
 * Exercises the tablet backstage's file jobs (new, open, save, save as, the recent list, export,
 * print, account) and the report menu. Each test checks what the grid shows, the file AppActivity
 * reports as current, or what the written file holds. Most tests open the sample either from a
 * copied asset through the file picker (OpenDeviceCopy) or with the backstage's openSample button.
 * ShownGrid renders the visible Gantt grid as CSV text for assertions to search. Jobs that write a
 * file open a save dialog, which SaveFileAs fills with a unique name; LoadBack parses the result
 * into an MPPFile so task names can be compared. Every step either waits in Until or runs the UI
 * queue before the test asserts, since the app posts its work there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.Utils;
using ValdeTra.Mpp;
using Xunit;
using static Tests.AppDevice;
using Resource = ProjectViewer_android.Resource;

namespace Tests
{
    // The file and output jobs of the tablet's backstage (jobs.md §2 A, F, G): the sample plan is 010's
    // Assets/InitResources/sample.mpp; files go to the stand-in's storage (Host.ExternalStorage).
    public class AppFileJobsTests
    {
        /// <summary>
        /// The sample plan's task names: the first one in the grid shows the sample is in, and all
        /// four are checked after saves and exports.
        /// </summary>
        static readonly string[] SampleTasks = { "Gather requirements", "Write specification", "Develop", "Release" };

        /// <summary>
        /// Returns only once a visible Gantt fragment is current, so backstage taps reach a
        /// laid-out screen.
        /// </summary>
        static TabletMainActivity StartTablet()
        {
            var tablet = (TabletMainActivity)Start(false);
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);
            return tablet;
        }

        /// <summary>
        /// An empty string unless a visible GanttFragment is current, so waits can use != "" to
        /// mean a grid is showing.
        /// </summary>
        static string ShownGrid(TabletMainActivity tablet) =>
            tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible ? GridText(gantt) : "";

        /// <summary>
        /// Opens the backstage, then the tab with the given id; the wait keeps the tab tap from
        /// running before the backstage is visible.
        /// </summary>
        static void Backstage(TabletMainActivity tablet, int tab)
        {
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, tab);
        }

        // taps the view that shows this text: the tap goes to it or to the nearest parent that listens
        static void TapText(View root, string text)
        {
            // The first TextView anywhere under root whose text matches exactly; First throws when
            // there is none.
            View view = Tree(root).First(v => v is TextView t && t.Text == text);
            // PerformClick returns false when nothing handles the click, so the loop climbs to
            // parents; it stops at the first one that handles it, or at the top of the tree.
            while (!view.PerformClick() && view.Parent is View parent)
                view = parent;
            UiQueue.RunPending();
        }

        /// <summary>
        /// The dialog opened last; Last throws when no dialog is open.
        /// </summary>
        static Dialog TopDialog => Host.Dialogs.Last();

        // answers the save dialog the job opened with a new file name; returns the path it writes
        static string SaveFileAs(string extension)
        {
            // A new name per call, so the returned path cannot already hold a file from an earlier
            // run.
            var name = "job-" + Guid.NewGuid().ToString("N");
            var dialog = TopDialog;
            dialog.FindViewById<EditText>(Resource.Id.filenameEditText).Text = name;
            dialog.FindViewById<View>(Resource.Id.saveBtn).PerformClick();
            UiQueue.RunPending();
            // The path is built from the name and extension rather than read back from the app;
            // callers read it or wait on it.
            return Path.Combine(Host.ExternalStorage, Android.OS.Environment.DirectoryDownloads, name + extension);
        }

        static MPPFile LoadBack(string path)
        {
            // The file is parsed as XML into a new MPPFile, and PostProcessing runs before callers
            // read AllTasks.
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(path))
                file.ImportFromXML(stream);
            file.PostProcessing();
            return file;
        }

        /// <summary>
        /// Cast throws if any entry of AllTasks is not a Task.
        /// </summary>
        static IEnumerable<string> TaskNames(MPPFile file) => file.AllTasks.Cast<Task>().Select(t => t.Name);

        // a copy of the sample in a temp folder, opened through the device's file picker
        internal static string OpenDeviceCopy(TabletMainActivity tablet, string name = "plan.mpp")
        {
            // A unique folder per call, so the location check below can only match this copy,
            // whatever file name is used.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-file-jobs-" + Guid.NewGuid().ToString("N"))).FullName;
            var path = Path.Combine(folder, name);
            // The name sets only the extension the app sees: "plan.xml" puts the same sample
            // content under an .xml name.
            File.Copy(Path.Combine(Host.AssetsFolder, "InitResources", "sample.mpp"), path);
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            Tap(tablet, Resource.Id.openFromDevice);
            // The openFromDevice tap must leave exactly one picker request, which is then answered
            // with the copy's path.
            Assert.Single(Host.PendingRequests);
            Host.AnswerPendingRequest(path);
            // the grid may still show the plan of the test before; the location is set once this plan is in
            Until(() => (AppActivity.CurrentFileLocation as LocalFileLocation)?.Uri.Path == path);
            // Then the grid itself has to show the sample's first task before the path is
            // returned.
            Until(() => ShownGrid(tablet).Contains(SampleTasks[0]));
            return path;
        }

        [Fact]
        public void NewBlankProjectReplacesTheOpenPlan()
        {
            var tablet = StartTablet();
            OpenDeviceCopy(tablet);

            // After Blank Project the grid must be showing and lack the sample; every visible task
            // then has an empty name and no file location is current.
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_new);
            TapText(tablet.Window.DecorView, "Blank Project");

            Until(() => ShownGrid(tablet) != "" && !ShownGrid(tablet).Contains(SampleTasks[0]));
            Assert.DoesNotContain(AppActivity.MPPFile.ActiveViewData.GetVisibleTasks(), task => !string.IsNullOrEmpty(task.Name));
            Assert.Null(AppActivity.CurrentFileLocation);
        }

        [Fact]
        public void NewFromTemplateOpensTheTemplatesTasks()
        {
            var tablet = StartTablet();

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_new);
            // The template's grid must show "Pre-construction" and "Closeout", and its recent
            // entry is recorded with the location "assets".
            TapText(tablet.Window.DecorView, "Commercial Construction");

            Until(() => ShownGrid(tablet).Contains("Pre-construction"));
            Assert.Contains("Closeout", ShownGrid(tablet));
            Assert.Equal("assets", AppActivity.appActivity.backstageOpenRecentProjectsList[0].location);
        }

        [Fact]
        public void OpensADeviceFileThroughThePicker()
        {
            var tablet = StartTablet();

            var path = OpenDeviceCopy(tablet);

            Assert.All(SampleTasks, name => Assert.Contains(name, ShownGrid(tablet)));
            // The current location is the copy's path, and the first recent entry's location is
            // "device".
            Assert.Equal(path, ((LocalFileLocation)AppActivity.CurrentFileLocation).Uri.Path);
            Assert.Equal("device", AppActivity.appActivity.backstageOpenRecentProjectsList[0].location);
        }

        [Fact]
        public void SaveWritesTheEditBackToTheOpenedFile()
        {
            var tablet = StartTablet();
            var path = OpenDeviceCopy(tablet);
            // The task is renamed in the model, not through the UI, so the save below has to write
            // the model back to the opened path.
            AppActivity.MPPFile.AllTasks.Cast<Task>().First(t => t.Name == "Develop").Name = "Develop v2";

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_save);
            Tap(tablet, Resource.Id.containerButtonSave);

            // Waits until the new name is in the file, then parses it to check the whole plan
            // still loads with the renamed task.
            Until(() => FileContains(path, "Develop v2"));
            Assert.Contains("Develop v2", TaskNames(LoadBack(path)));
        }

        [Fact]
        public void SaveAsWritesANewFileInDownloads()
        {
            var tablet = StartTablet();
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            // openSample loads the sample without the picker, so there is no device location until
            // Save As writes one.
            Tap(tablet, Resource.Id.openSample);
            Until(() => ShownGrid(tablet).Contains(SampleTasks[0]));

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_saveAs);
            Tap(tablet, Resource.Id.containerButtonSaveToDevice);
            var path = SaveFileAs(".mpp");

            // The current location moves to the new file once it is written; only then is the file
            // parsed.
            Until(() => AppActivity.CurrentFileLocation is LocalFileLocation location && location.Path == path);
            Assert.All(SampleTasks, name => Assert.Contains(name, TaskNames(LoadBack(path))));
        }

        [Fact]
        public void ReopensADeviceFileFromTheRecentList()
        {
            var tablet = StartTablet();
            OpenDeviceCopy(tablet);
            // A blank project replaces the plan first, so the sample can only come back through
            // the recent list.
            Backstage(tablet, Resource.Id.content_backstage_actionButtons_new);
            TapText(tablet.Window.DecorView, "Blank Project");
            Until(() => ShownGrid(tablet) != "" && !ShownGrid(tablet).Contains(SampleTasks[0]));

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            var recent = tablet.FindViewById<ListView>(Resource.Id.recentlyOpenedListView);
            // Clicks the first entry of the recent list; no item view is passed.
            recent.PerformItemClick(null, 0, 0);
            UiQueue.RunPending();

            Until(() => ShownGrid(tablet).Contains(SampleTasks[0]));
        }

        [Fact]
        public void ARecentEntryWhoseFileIsGoneIsRemoved()
        {
            var tablet = StartTablet();
            // The copy is deleted right after it opens, so the recent entry now points at a
            // missing file; the entry is kept to check its removal.
            File.Delete(OpenDeviceCopy(tablet));
            var entry = AppActivity.appActivity.backstageOpenRecentProjectsList[0];

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_open);
            tablet.FindViewById<ListView>(Resource.Id.recentlyOpenedListView).PerformItemClick(null, 0, 0);
            UiQueue.RunPending();

            // The exact toast text is expected, and the entry must leave the recent list.
            Assert.Equal("File removed or permissions expired.", Host.Toasts.Last());
            Assert.DoesNotContain(entry, AppActivity.appActivity.backstageOpenRecentProjectsList);
        }

        [Fact]
        public void ADeviceXmlFileOpensAsXmlAndCannotBeExportedAsMpp()
        {
            var tablet = StartTablet();
            // The sample opened under an .xml name: the plan reports IsXML, Export to MPP is
            // disabled and Export to XML stays enabled.
            OpenDeviceCopy(tablet, "plan.xml");

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_export);

            Assert.True(AppActivity.MPPFile.IsXML);
            Assert.False(tablet.FindViewById<View>(Resource.Id.containerButtonExportToMpp).Enabled);
            Assert.True(tablet.FindViewById<View>(Resource.Id.containerButtonExportToXml).Enabled);
        }

        [Fact]
        public void AnXmlPlanHandedOverByAnotherAppSavesAsXml()
        {
            // The same .xml copy as above, but handed in through Start's view argument, as another
            // app would hand it over, instead of through the picker.
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-file-jobs-" + Guid.NewGuid().ToString("N"))).FullName, "plan.xml");
            File.Copy(Path.Combine(Host.AssetsFolder, "InitResources", "sample.mpp"), path);
            var tablet = (TabletMainActivity)Start(false, path);
            // the grid may still show the plan of the test before; the location is set once this plan is in
            Until(() => (AppActivity.CurrentFileLocation as LocalFileLocation)?.Uri.Path == path);
            AppActivity.MPPFile.AllTasks.Cast<Task>().First(t => t.Name == "Develop").Name = "Develop v2";

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_save);
            Tap(tablet, Resource.Id.containerButtonSave);

            // Save writes back to the .xml path, and the plan still reports IsXML afterwards.
            Until(() => FileContains(path, "Develop v2"));
            Assert.True(AppActivity.MPPFile.IsXML);
        }

        [Fact]
        public void ExportsTheGanttChartToPdf()
        {
            var tablet = StartTablet();

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_export);
            Tap(tablet, Resource.Id.containerButtonExportToPdf);
            var path = SaveFileAs(".pdf");

            // Checks only that the file starts with the five-byte PDF signature.
            Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 5));
        }

        [Fact]
        public void ExportsTheGridAsCsvAndTheProjectAsXml()
        {
            var tablet = StartTablet();
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, Resource.Id.openSample);
            Until(() => ShownGrid(tablet).Contains(SampleTasks[0]));

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_export);
            // Both exports start from the same export tab, and each is answered by its own save
            // dialog; the CSV is searched as text and the XML is parsed back.
            Tap(tablet, Resource.Id.containerButtonExportToExcel);
            var csv = File.ReadAllText(SaveFileAs(".csv"));
            Tap(tablet, Resource.Id.containerButtonExportToXml);
            var xml = LoadBack(SaveFileAs(".xml"));

            Assert.All(SampleTasks, name => Assert.Contains(name, csv));
            Assert.All(SampleTasks, name => Assert.Contains(name, TaskNames(xml)));
        }

        [Fact]
        public void ReportMenuShowsTheChosenReportsHtml()
        {
            var tablet = StartTablet();
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, Resource.Id.openSample);
            Until(() => ShownGrid(tablet).Contains(SampleTasks[0]));

            Tap(tablet, Resource.Id.reportMenuBtn);
            Tap(tablet, Resource.Id.ribbonReportCurrentActivities);
            var dialog = TopDialog;
            // The report is picked by the text of its unstarted-tasks key in m_Reports, then
            // confirmed with button_Select.
            TapText(dialog.Window.DecorView, AppActivity.m_Reports.ReportsKeys[CylaNex.ReportsStandardEnum.UnstartedTasks].ToString());
            dialog.FindViewById<View>(Resource.Id.button_Select).PerformClick();
            UiQueue.RunPending();

            Until(() => tablet.ViewsScreen.CurrentFragment is ReportFragment report && report.IsVisible);
            // The report fragment's WebView must hold a sample task name, "Release", in its HTML.
            var html = tablet.FindViewById<WebView>(Resource.Id.contentView).Html;
            Assert.Contains("Release", html);
        }

        [Fact]
        public void PrintIsRefusedInTheTrial()
        {
            // a first start on a new device: the local 30-day trial, whatever earlier runs left in the data folder
            var data = Host.DataDirectory;
            // The folder is not created here; the finally block restores the run-wide folder even
            // when an assertion fails.
            Host.DataDirectory = Path.Combine(Path.GetTempPath(), "app-file-jobs-" + Guid.NewGuid().ToString("N"));
            try
            {
                var tablet = StartTablet();
                Until(() => ProjectViewer_android.Classes.License.LicenseManager.IsTrial);
                // Counted before the tap, so the equality below shows that the refusal added no
                // print job.
                var jobs = Host.PrintJobs.Count;

                Backstage(tablet, Resource.Id.content_backstage_actionButtons_print);
                Tap(tablet, Resource.Id.print_btn);

                // The refusal is shown as this exact toast.
                Assert.Equal("This feature is not available in the active subscription plan.", Host.Toasts.Last());
                Assert.Equal(jobs, Host.PrintJobs.Count);
            }
            finally
            {
                Host.DataDirectory = data;
            }
        }

        [Fact]
        public void AProductKeyIsRefused()
        {
            var tablet = StartTablet();

            Backstage(tablet, Resource.Id.content_backstage_actionButtons_account);
            TapText(tablet.Window.DecorView, "Product Key");
            var dialog = TopDialog;
            // Single throws unless the Product Key dialog holds exactly one EditText.
            Tree(dialog.Window.DecorView).OfType<EditText>().Single().Text = "ABCD-1234-EFGH-5678";
            Tree(dialog.Window.DecorView).OfType<Button>().First(b => b.Text == AppActivity.Internationalize("kLicense_Register")).PerformClick();
            UiQueue.RunPending();

            Assert.Contains("Error type:", string.Join("\n", Host.Dialogs.SelectMany(d => Texts(d.Window.DecorView))));
            // After the refusal a dialog shows "Error type:" and the stored product key stays an
            // empty string.
            Assert.Equal("", ProjectViewer_android.Classes.License.LicenseManager.ProductKey);
        }
    }
}
