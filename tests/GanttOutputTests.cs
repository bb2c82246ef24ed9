/*
 * Drives the tablet app over its sample plan and checks what it puts out. It reads the pixel
 * colours of the Gantt bars after style, critical-path and baseline commands, and the chart's
 * response to a double tap and a sideways drag. It also reads the drawing operations of exported
 * and printed PDFs, a CSV line and several reports' data. OpenSample opens the plan, Chart finds
 * the current fragment's Gantt control, ChartColours renders the window and gathers the bars
 * panel's pixels, PdfPages inflates a PDF's content streams, and ReportHtml runs a report from the
 * ribbon. Some tests change the plan through its file before opening a view or report.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Graphics;
using Android.Print;
using Android.Views;
using Android.Webkit;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.Views.GanttChartView;
using SkiaSharp;
using Xunit;
using static Tests.AppDevice;
using static Tests.AppViewJobsTests;
using MppTask = ValdeTra.Mpp.Task;
using Path = System.IO.Path;
using Resource = ProjectViewer_android.Resource;

namespace Tests
{
    // The Gantt chart's drawing, its print pages and the reports' data, on the tablet over the sample plan (010's
    // Assets/InitResources/sample.mpp): Design, Build (Develop by Ben Carter and Chris Dale, Test), Release, one chain.
    public class GanttOutputTests
    {
        /// <summary>
        /// One frame after opening lets the chart lay out before tests read it.
        /// </summary>
        static TabletMainActivity OpenSample()
        {
            var tablet = AppViewJobsTests.OpenSample();
            Frame(tablet);
            return tablet;
        }

        /// <summary>
        /// The tracking Gantt and the plain Gantt reach their control by different paths; any other
        /// fragment makes the cast throw.
        /// </summary>
        static NewGanttControl Chart(TabletMainActivity tablet)
        {
            var fragment = tablet.ViewsScreen.CurrentFragment;
            return fragment is TrackingGanttFragment tracking
                ? ((NewGanttChartViewController)tracking.Controller).ganttControl
                : ((GanttFragment)fragment).GanttChartViewWrapper.GanttViewController.ganttControl;
        }

        /// <summary>The colours of the bars panel's pixels as the display draws it.</summary>
        static HashSet<SKColor> ChartColours(TabletMainActivity tablet)
        {
            // The first frame may create views anew; the second lets them draw at their size.
            Frame(tablet);
            Frame(tablet); // a view made anew takes its size in the first frame
            // The whole window is drawn into a screen-sized ARGB bitmap, then passed through PNG
            // so SkiaSharp can read it pixel by pixel as SKColor.
            using var bitmap = Bitmap.CreateBitmap(Host.ScreenWidth, Host.ScreenHeight, Bitmap.Config.Argb8888);
            tablet.Window.DecorView.Draw(new Canvas(bitmap));
            var png = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, png);
            png.Position = 0;
            using var screen = SKBitmap.Decode(png);
            var chart = new Rect();
            // GetGlobalVisibleRect gives the panel in window coordinates, the bitmap's own, so the
            // loops read that panel alone.
            Chart(tablet).GetChildAt(1).GetGlobalVisibleRect(chart); // the bars under the timescale
            // A set keeps each colour once; the tests only ask whether a colour is present.
            var colours = new HashSet<SKColor>();
            for (int x = chart.Left; x < chart.Right; x++)
                for (int y = chart.Top; y < chart.Bottom; y++)
                    colours.Add(screen.GetPixel(x, y));
            return colours;
        }

        /// <summary>The drawing operations of each page of a PDF (Skia writes them deflated).</summary>
        static List<string> PdfPages(byte[] pdf)
        {
            // Latin-1 maps each byte to one character, so a match's index is also its byte offset
            // in the PDF.
            var text = Encoding.Latin1.GetString(pdf);
            var pages = new List<string>();
            // "endstream" also matches; its following bytes fail to inflate and the catch skips
            // them.
            foreach (Match m in Regex.Matches(text, "stream\r?\n"))
            {
                // The stream data is zlib-wrapped, so its two header bytes are skipped for
                // DeflateStream, which reads raw deflate; the slice runs to the file's end, and
                // inflating stops where the deflate data ends.
                var deflated = new MemoryStream(pdf, m.Index + m.Length + 2, pdf.Length - m.Index - m.Length - 2);
                try
                {
                    var ops = new StreamReader(new DeflateStream(deflated, CompressionMode.Decompress), Encoding.Latin1).ReadToEnd();
                    // Only streams using the rectangle operator " re" count as pages, which leaves
                    // out fonts and other streams that draw no rectangles.
                    if (ops.Contains(" re"))
                        pages.Add(ops);
                }
                catch (InvalidDataException)
                {
                }
            }
            return pages;
        }

        static string ReportHtml(TabletMainActivity tablet, int group, string report)
        {
            // The report menu, then the group's button, opens the dialog that lists that group's
            // reports.
            Tap(tablet, Resource.Id.reportMenuBtn);
            Tap(tablet, group);
            var dialog = Host.Dialogs.Last();
            // The report is picked by its shown title, then Select runs it; RunPending flushes the
            // queued work that brings in the report fragment.
            Tree(dialog.Window.DecorView).OfType<Android.Widget.TextView>().First(t => t.Text == report).PerformClick();
            dialog.FindViewById<View>(Resource.Id.button_Select).PerformClick();
            UiQueue.RunPending();
            Until(() => tablet.ViewsScreen.CurrentFragment is ReportFragment r && r.IsVisible);
            // The HTML is read only once the report fragment is visible.
            return tablet.FindViewById<WebView>(Resource.Id.contentView).Html;
        }

        // Gantt chart

        [Fact]
        public void BarsTakeTheChosenStyleAndCriticalPathPaintsTheCriticalBarsRed()
        {
            var tablet = OpenSample();
            var style = new SKColor(231, 178, 127); // Gantt Chart Style 11
            // Checking the colour absent first shows it comes from choosing the style.
            Assert.DoesNotContain(style, ChartColours(tablet));

            Tap(tablet, Resource.Id.formatMenuBtn);
            Tap(tablet, Resource.Id.ribbonFormatViewRightGantt11);
            Assert.Contains(style, ChartColours(tablet));

            Tap(tablet, Resource.Id.projectMenuBtn);
            Tap(tablet, Resource.Id.ribbonProjectCriticalPath);
            var colours = ChartColours(tablet);
            Assert.Contains(new SKColor(255, 0, 0), colours);
            // With every task critical, no bar keeps the style colour once the critical bars turn
            // red.
            Assert.DoesNotContain(style, colours); // every task of the sample is critical
        }

        [Fact]
        public void SetBaselineDrawsBaselineBarsOnTheTrackingGantt()
        {
            var tablet = OpenSample();
            Tap(tablet, Resource.Id.trackingGanttBtn);
            var gray = new SKColor(128, 128, 128);
            // Gray is checked absent first so that its later presence comes from setting the
            // baseline.
            Assert.DoesNotContain(gray, ChartColours(tablet));

            Tap(tablet, Resource.Id.projectMenuBtn);
            Tap(tablet, Resource.Id.ribbonProjectBaseline);
            TapTop(Resource.Id.buttonSetBaseline);

            Assert.Contains(gray, ChartColours(tablet));
        }

        [Fact]
        public void ADoubleTapOnABarOpensItsTask()
        {
            var tablet = OpenSample();
            var chart = Chart(tablet);
            var grid = chart.sGanttChart.gridControl;
            var rows = grid.TRows.Cast<AlveTra.GridControl.TRow>().Where(r => r.Visible).ToList();
            var row = rows.First(r => (r.Tag as MppTask)?.Name == "Develop");
            // The bar's top is the summed height of the visible rows above Develop, where the
            // chart draws that row.
            var bar = chart.ganttControl.gantt.GetBarRectangle((MppTask)row.Tag, rows.TakeWhile(r => r != row).Sum(r => r.Height), row.Height);
            var view = chart.GetChildAt(1);
            // The bar's centre is in chart units; multiplying by Scale gives the view's pixel
            // position for the touch.
            float x = (bar.X + bar.Width / 2) * chart.Scale, y = (bar.Y + bar.Height / 2) * chart.Scale;
            long time = System.Environment.TickCount64;
            // Two down-up pairs 100 ms apart, each lasting 50 ms, make a double tap on one point.
            foreach (var at in new[] { time, time + 100 })
            {
                view.DispatchTouchEvent(MotionEvent.Obtain(at, at, MotionEventActions.Down, x, y, 0));
                view.DispatchTouchEvent(MotionEvent.Obtain(at, at + 50, MotionEventActions.Up, x, y, 0));
            }
            // RunPending lets the queued tap handling open the task's dialog.
            UiQueue.RunPending();

            // The newest dialog's texts must include Develop, the task under the tap.
            Assert.Contains("Develop", AppDevice.Texts(Host.Dialogs.Last().Window.DecorView));
        }

        [Fact]
        public void ASidewaysDragMovesTheTimescalesFirstDate()
        {
            var tablet = OpenSample();
            var chart = Chart(tablet);
            // Child 0 is the timescale; its drawing as PNG bytes is compared before and after the
            // drag.
            System.Func<byte[]> timescale = () =>
            {
                Frame(tablet);
                var view = chart.GetChildAt(0);
                using var bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
                view.Draw(new Canvas(bitmap));
                var png = new MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, png);
                return png.ToArray();
            };
            var before = timescale();

            var bars = chart.GetChildAt(1);
            long time = System.Environment.TickCount64;
            // The drag goes 500 pixels left, from x 600 to x 100 at y 100, within 100 ms.
            bars.DispatchTouchEvent(MotionEvent.Obtain(time, time, MotionEventActions.Down, 600, 100, 0));
            bars.DispatchTouchEvent(MotionEvent.Obtain(time, time + 50, MotionEventActions.Move, 100, 100, 0));
            bars.DispatchTouchEvent(MotionEvent.Obtain(time, time + 100, MotionEventActions.Up, 100, 100, 0));

            // A nonzero horizontal scroll value and a changed timescale image both show the first
            // shown date moved.
            Assert.NotEqual(0, chart.ganttControl.hScrollBar.Value);
            Assert.NotEqual(before, timescale());
        }

        // Print and export

        /// <summary>The pages of a PDF export of the sample's Task Usage view.</summary>
        static List<string> TaskUsagePdfPages()
        {
            var tablet = OpenSample();
            Tap(tablet, Resource.Id.taskUsageBtn);
            Frame(tablet);
            Frame(tablet); // the usage screen sizes its grid in its first two draws
            return ExportedPdfPages(tablet);
        }

        /// <summary>The pages of the shown view exported to PDF from the backstage.</summary>
        static List<string> ExportedPdfPages(TabletMainActivity tablet)
        {
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, Resource.Id.content_backstage_actionButtons_export);
            Tap(tablet, Resource.Id.containerButtonExportToPdf);
            var dialog = Host.Dialogs.Last();
            // A fresh GUID name keeps the test from reading a PDF left by an earlier export.
            dialog.FindViewById<Android.Widget.EditText>(Resource.Id.filenameEditText).Text = "view-" + System.Guid.NewGuid().ToString("N");
            // ReadAllBytes below fails unless the export wrote this file: the Downloads folder of
            // external storage, the typed name and ".pdf".
            var path = Path.Combine(Host.ExternalStorage, Android.OS.Environment.DirectoryDownloads, dialog.FindViewById<Android.Widget.EditText>(Resource.Id.filenameEditText).Text + ".pdf");
            dialog.FindViewById<View>(Resource.Id.saveBtn).PerformClick();
            // RunPending runs the queued save before the file is read.
            UiQueue.RunPending();
            return PdfPages(File.ReadAllBytes(path));
        }

        [Fact]
        public void AGanttPdfPageHoldsTheBars()
        {
            // PDF writes colour parts from 0 to 1, so 84/255 ≈ .3294, 141/255 ≈ .5529 and 212/255
            // ≈ .8314; rg sets the fill colour.
            var tablet = OpenSample();

            // the Task bars' blue (84, 141, 212) fills rectangles
            Assert.Contains(ExportedPdfPages(tablet), page => page.Contains(".3294 .5529 .8314 rg"));
        }

        /// <summary>
        /// 192/255 ≈ .7529, and RG sets the stroke colour that lines are drawn in.
        /// </summary>
        [Fact]
        public void ATaskUsagePdfPageHoldsTheTimePhasedPart()
        {
            // the timescale's cell lines (192, 192, 192) over the work per period
            Assert.Contains(TaskUsagePdfPages(), page => page.Contains(".7529 .7529 .7529 RG"));
        }

        [Fact]
        public void ATaskUsagePdfGoesOnWithTheLaterWeeksOnASecondPageAcross()
        {
            // the sample's weeks are wider than the room beside the grid: each page's timescale (its lines 192, 192, 192)
            // starts at its own week, the second page's at a later one than the first's
            var firstWeeks = TaskUsagePdfPages().Select(page => Regex.Match(page, @"\.7529 \.7529 \.7529 RG.*?Tm(.*?)ET", RegexOptions.Singleline).Groups[1].Value);
            // The regex takes, on each page, the text between the first Tm after the grey stroke
            // colour and the next ET, the first timescale label; pages without that colour give an
            // empty string, dropped here, and exactly two different labels must remain.
            Assert.Equal(2, firstWeeks.Where(week => week.Length > 0).Distinct().Count());
        }

        [Fact]
        public void PageSetupsLeftMarginMovesTheGridPrint()
        {
            var tablet = OpenSample();
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, Resource.Id.content_backstage_actionButtons_print);
            Tap(tablet, Resource.Id.page_setup_btn);
            var dialog = Host.Dialogs.Last();
            // The left margin is typed as 2, in inches, as the expected x below shows.
            dialog.FindViewById<ProjectViewer_android.Classes.Layouts.UpAndDown.SimpleUpAndDown>(Resource.Id.pageSetup_margins_leftMarginsComp).Text = "2";
            dialog.FindViewById<View>(Resource.Id.okBtn).PerformClick();
            UiQueue.RunPending();

            // what the print service's layout and write steps do with the view's print view
            var print = ((GanttFragment)tablet.ViewsScreen.CurrentFragment).GetPrintView();
            print.PrintAttributes = new PrintAttributes.Builder().SetMediaSize(PrintAttributes.MediaSize.IsoA4).Build();
            var pdf = new MemoryStream();
            print.PrintToPdf().WriteTo(pdf);

            // the grid's first header cell starts 2 inches in (the page's points are enlarged 1.2 times, then drawn at 0.8)
            var page = PdfPages(pdf.ToArray())[0];
            // 2 inches are 144 points and 144 × 1.2 = 172.8; the regex reads the whole-number x of
            // the first rectangle after the 0.8 scale matrix, which must be 172.
            Assert.Equal("172", Regex.Match(page.Substring(page.IndexOf(".80000001 0 0 .80000001 0 0 cm")), @"\n(\d+) \d+ \d+ \d+ re").Groups[1].Value);
        }

        [Fact]
        public void CsvExportQuotesAFieldHoldingTheSeparator()
        {
            var tablet = OpenSample();

            // GridText gives the grid's CSV export as text, and the line holding Develop carries
            // its two resource names.
            var develop = GridText((GanttFragment)tablet.ViewsScreen.CurrentFragment).Split('\n').First(line => line.Contains("Develop"));

            // Develop's resource field holds the list separator between Ben Carter and the next
            // name, so it must open with a quote.
            Assert.Contains("\"Ben Carter" + System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator, develop);
        }

        // Reports

        [Fact]
        public void OverallocatedResourcesReportListsTheOverallocatedResource()
        {
            var tablet = OpenSample();
            var chris = AppActivity.MPPFile.AllResources.Cast<ValdeTra.Mpp.Resource>().First(r => r.Name == "Chris Dale");
            // 50% max units against full-time work on Develop and Test overallocates Chris Dale;
            // reprocessResourceData updates the allocation before the report is built.
            chris.MaxUnits = new ValdeTra.Mpp.MPPPercent(AppActivity.MPPFile, 50m); // assigned full time to Develop and Test
            AppActivity.MPPFile.reprocessResourceData();

            var html = ReportHtml(tablet, Resource.Id.ribbonReportAssignments, "Overallocated Resources");

            Assert.Contains("Chris Dale", html);
            Assert.DoesNotContain("Ben Carter", html);
        }

        [Fact]
        public void CashFlowTotalOfTheSampleEqualsItsCost()
        {
            var tablet = OpenSample();

            ReportHtml(tablet, Resource.Id.ribbonReportCosts, "Cash Flow");

            // The report's last item is its total row, and that row's last value the grand total,
            // which must equal the cost of task 0, the project summary.
            var total = (PrileFen.CashFlowReport.CFItem)((PrileFen.CashFlowReport)ReportFragment.Report).Items.Cast<object>().Last();
            Assert.Equal(AppActivity.MPPFile.AllTasks.Cast<object>().OfType<MppTask>().Single(t => t.UniqueID == 0).Cost.Cost, total.values.Last());
        }

        /// <summary>The cost resource Travel, $500 on Develop (a 5-day task over two weeks).</summary>
        static void AddTravelToDevelop()
        {
            var file = AppActivity.MPPFile;
            var travel = AddResource("Travel", ValdeTra.Mpp.MPPResourceTypeEnum.Cost);
            // CalculateProject rolls the $500 into the task and plan costs before a report reads
            // them.
            AppViewJobsTests.Task("Develop").addResourceAssignment(travel).Cost = new ValdeTra.Mpp.MPPCost(file, 500m);
            file.CalculateProject();
        }

        /// <summary>A new resource of the open plan, of that name and type, on no task yet.</summary>
        internal static ValdeTra.Mpp.Resource AddResource(string name, ValdeTra.Mpp.MPPResourceTypeEnum type)
        {
            var file = AppActivity.MPPFile;
            var resource = file.addResource();
            resource.Name = name;
            resource.Type = new ValdeTra.Mpp.MPPResourceType(file, type);
            // The type is set through a new MPPResourceType over the open file.
            return resource;
        }

        [Fact]
        public void CashFlowTotalEqualsThePlansCostWithACostResourceOnATwoWeekTask()
        {
            var tablet = OpenSample();
            // The $500, spread over a task that spans two weeks, must still add up to the plan's
            // cost in the report.
            AddTravelToDevelop();

            ReportHtml(tablet, Resource.Id.ribbonReportCosts, "Cash Flow");

            var total = (PrileFen.CashFlowReport.CFItem)((PrileFen.CashFlowReport)ReportFragment.Report).Items.Cast<object>().Last();
            Assert.Equal(AppActivity.MPPFile.AllTasks.Cast<object>().OfType<MppTask>().Single(t => t.UniqueID == 0).Cost.Cost, total.values.Last());
        }

        [Fact]
        public void CashFlowTotalEqualsThePlansCostWithAMaterialResource()
        {
            var tablet = OpenSample();
            var file = AppActivity.MPPFile;
            var cement = AddResource("Cement", ValdeTra.Mpp.MPPResourceTypeEnum.Material);
            cement.StandardRate = new ValdeTra.Mpp.MPPCost(file, 5m);
            // 20 bags at $5 on Test, a three-day task
            AppViewJobsTests.Task("Test").addResourceAssignment(cement).SetUnits(2000);
            file.CalculateProject();

            ReportHtml(tablet, Resource.Id.ribbonReportCosts, "Cash Flow");

            var total = (PrileFen.CashFlowReport.CFItem)((PrileFen.CashFlowReport)ReportFragment.Report).Items.Cast<object>().Last();
            var plan = AppActivity.MPPFile.AllTasks.Cast<object>().OfType<MppTask>().Single(t => t.UniqueID == 0).Cost.Cost;
            // 20 bags at $5 add $100 to the plan, whose cost must then be 6900.
            Assert.Equal(6900m, plan);
            // Spreading the cost over periods can leave fractions of a cent, so the total is
            // rounded to 2 places.
            Assert.Equal(plan, System.Math.Round(total.values.Last(), 2)); // the report shows cents
        }

        [Fact]
        public void ACostResourcesUsageRowHasNoWork()
        {
            var tablet = OpenSample();
            AddTravelToDevelop();
            var develop = AppViewJobsTests.Task("Develop");

            Tap(tablet, Resource.Id.taskUsageBtn);
            Frame(tablet);
            Frame(tablet); // the usage screen sizes its grid in its first two draws
            // Tag2 of a usage tree row holds the assignment shown on it.
            var usage = (Velvario.HPV_Solo.Screens.Task_Usage.STaskUsage)((TaskUsageFragment)tablet.ViewsScreen.CurrentFragment).ScreenControl;
            var travel = usage.mppTree.TRows.First(r => (r.Tag2 as ValdeTra.Mpp.ResourceAssignment)?.ResourceName == "Travel");
            // Over Develop's whole span, from its start day to the day after its finish, the
            // Travel row shows an empty string, not 0.
            Assert.Equal("", usage.taskUsage.GetText(travel, develop.Start.Date.Date, develop.Finish.Date.Date.AddDays(1)));

            ReportHtml(tablet, Resource.Id.ribbonReportWorkload, "Task Usage");
            // Single also fails if Travel is on more than one assignment row; each of its
            // per-period hours must be 0.
            var row = ((CylaNex.UsageReport)ReportFragment.Report).Items.Cast<CylaNex.UsageReport.CFItem>().Single(r => r.assignment?.ResourceName == "Travel");
            Assert.All(row.values, hours => Assert.Equal(0m, hours));
        }

        [Fact]
        public void SlippingTasksReportListsTheSlippedTask()
        {
            var tablet = OpenSample();
            var develop = AppViewJobsTests.Task("Develop");
            // A baseline finish one day before the finish makes Develop late against its baseline.
            develop.BaselineFinish = new ValdeTra.Mpp.MPPDate(AppActivity.MPPFile, develop.Finish.Date.AddDays(-1)); // the others have no baseline

            ReportHtml(tablet, Resource.Id.ribbonReportCurrentActivities, "Slipping Tasks");

            // The grid's rows must be Develop alone.
            Assert.Equal(new[] { "Develop" }, ((CylaNex.SimpleReport)ReportFragment.Report).mGrid.TRows.Select(r => ((MppTask)r.Tag).Name));
        }

        [Fact]
        public void ResourceMaterialReportListsOnlyMaterialResources()
        {
            var tablet = OpenSample();
            AddResource("Cement", ValdeTra.Mpp.MPPResourceTypeEnum.Material);

            // GenerateReport is called directly, so no dialog opens; the report fragment still
            // appears only after the queued work runs.
            ProjectViewer_android.Classes.Report.ReportUtils.GenerateReport(CylaNex.ReportsStandardEnum.ResourceMaterial); // as the Custom reports list's Select does
            UiQueue.RunPending();
            Until(() => tablet.ViewsScreen.CurrentFragment is ReportFragment r && r.IsVisible);

            // Cement, the only material resource, must be the single row; the sample's other
            // resources stay out.
            Assert.Equal(new[] { "Cement" }, ((CylaNex.SimpleReport)ReportFragment.Report).mGrid.TRows.Select(r => ((ValdeTra.Mpp.Resource)r.Tag).Name));
        }

        [Fact]
        public void CriticalTasksReportListsTheSamplesCriticalTasks()
        {
            var tablet = OpenSample();

            var html = ReportHtml(tablet, Resource.Id.ribbonReportOverview, "Critical Tasks");

            // Each of the three task names must appear somewhere in the report's HTML.
            Assert.All(new[] { "Gather requirements", "Develop", "Test" }, name => Assert.Contains(name, html));
        }
    }
}
