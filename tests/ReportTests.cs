/*
 * Builds each kind of report over the sample project and checks its rows, totals, HTML and CSV
 * against values the project data fixes. LoadProject imports the XML and runs PostProcessing on a
 * new file before any report is built. Settings wraps that file in the print settings handed to
 * each report. TaskList builds and initialises a table report under a given filter name. Each test
 * loads its own file, so a filter added in one test stays out of the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CylaNex;
using PrileFen;
using ValdeTra.Mpp;
using Velvario.Print;
using Xunit;

namespace Tests
{
    // Data/project.xml: summary "Planning" with Survey (3-4 March 2025, Anna 16 h) and Layout
    // (6-11 March, Anna 50%, 12 h, after Survey), the milestone Move (11 March); Boxes is a
    // material resource; Friday 7 March is a non-working day.
    public class ReportTests
    {
        /// <summary>
        /// Global.lang is set before the file is made, and the catalogue test later passes the same
        /// Global.lang to HReports.
        /// </summary>
        static MPPFile LoadProject()
        {
            Global.lang = new Lang();
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml")))
                file.ImportFromXML(stream);
            file.PostProcessing();
            return file;
        }

        static AdvancedPrintSettings Settings(MPPFile file)
        {
            return new AdvancedPrintSettings(SettingType.AllSetting, (ScreenTypes)(-1), new ViewData { mFile = file });
        }

        /// <summary>
        /// The filter is passed by name only, which is why the filter test first adds a filter of
        /// that name to the file's Filters. Init runs here, so callers can read mGrid straight
        /// away.
        /// </summary>
        static SimpleReport TaskList(MPPFile file, string filter)
        {
            var def = new SimpleReport.rpDefinition { Name = "Tasks", Table = "Entry", Filter = filter };
            var details = new SimpleReport.rpDetails { AssignmentsSchedule = true, TaskPredecessors = true };
            // The first sort criterion is the task start, which gives the row order checked in the
            // next test.
            var sort = new Sort { Sort_Criteria_1 = FieldConstants.TASK_START, Sort_Criteria_2 = 23 };
            var report = new SimpleReport(file, Settings(file), def, details, sort);
            report.Init();
            return report;
        }

        [Fact]
        public void ReportCatalogueKeepsStandardReportWhereRiskReportSharesItsName()
        {
            var file = LoadProject();
            var reports = new HReports(file, Settings(file), Global.lang);

            // Two reports share the name key. Name-to-report lookup must give the standard
            // completed-tasks report, yet the risk report still maps back to that same key.
            // Building by that key must then return a report.
            Assert.Equal(ReportsStandardEnum.CompletedTasks, reports.ReportsNames["kFRMRep_CompletedTasks"]);
            Assert.Equal("kFRMRep_CompletedTasks", reports.ReportsKeys[ReportsStandardEnum.RiskCompleted]);
            Assert.NotNull(reports.GetReport("kFRMRep_CompletedTasks"));
        }

        [Fact]
        public void TaskListReportListsTasksByStartWithTheirDetails()
        {
            var report = TaskList(LoadProject(), "All Tasks");

            // Each grid row's Tag holds its Task, and the rows follow task start order: the two
            // tasks, then the milestone.
            Assert.Equal(new[] { "Survey", "Layout", "Move" }, report.mGrid.TRows.Select(r => ((Task)r.Tag).Name));
            var survey = report.mGrid.TRows[0];
            // The schedule and predecessor lists exist only because TaskList turns on
            // AssignmentsSchedule and TaskPredecessors. The first row lists its single assigned
            // resource, and the second lists its one predecessor.
            Assert.Equal("Anna", survey._RepSchedules.Single().sName);
            Assert.Equal("Survey", report.mGrid.TRows[1]._RepPredecessors.Single().sName);
            // The angle brackets make the check require the resource name as the whole text of an
            // HTML element, not just anywhere in the page.
            Assert.Contains(">Anna<", report.AsHtmlPackage(new MPPSize(800, 1000)).contentHtml);
        }

        [Fact]
        public void TaskListReportKeepsOnlyTasksPassingItsFilter()
        {
            var file = LoadProject();
            // A one-row filter on task name that only Layout matches, so the report keeps a single
            // row.
            var filter = new Filter { Name = "Critical", Type = ClassType.Task };
            filter.Rows.Add(new Filter.Row { Field = FieldConstants.TASK_NAME, Value = "Layout" });
            file.Filters.Add(filter);

            Assert.Equal(new[] { "Layout" }, TaskList(file, "Critical").mGrid.TRows.Select(r => ((Task)r.Tag).Name));
        }

        [Fact]
        public void SummaryReportCountsTasksAndResourcesByStatus()
        {
            var file = LoadProject();
            var report = new SummaryReport(file, Settings(file), new SummaryReport.rpDefinition { Name = "Summary" });

            // Not started plus in progress equals the total (2 + 3 = 5), so no task is counted as
            // completed. For resources, 1 work plus 1 material gives the total of 2.
            Assert.Equal(2, report.mTask_NotStarted);
            Assert.Equal(3, report.mTask_InProgress);
            Assert.Equal(5, report.mTask_Total);
            Assert.Equal(1, report.mRes_Work);
            Assert.Equal(1, report.mRes_Material);
            Assert.Equal(2, report.mRes_Total);
        }

        [Fact]
        public void TaskUsageReportBooksWorkInTheWeeksItIsDoneAndTotalsIt()
        {
            var file = LoadProject();
            var report = new UsageReport(file, Settings(file), new UsageReport.rpDefinition { Name = "Task Usage" });

            // Weeks of Sunday 2, 9 and 16 March (the week after the finish's day), then the total
            Assert.Equal(4, report.HItems.Count);
            // The last item is the totals row. Each Layout day at 50% of an 8-hour day adds 4 h,
            // so the first week is 16 + 4 = 20 and the second 4 + 4 = 8. The third week is 0, and
            // the final value is their sum, 28.
            var total = (UsageReport.CFItem)report.Items[report.Items.Count - 1];
            Assert.Equal("Total", total.name);
            // Survey 16 h and Layout's Thursday (4 h at 50%), then Layout's Monday and Tuesday
            Assert.Equal(new[] { 20m, 8m, 0m, 28m }, total.values);
        }

        [Fact]
        public void CashFlowReportTotalsEqualTheSumOfTheTaskRows()
        {
            var file = LoadProject();
            var report = new CashFlowReport(file, Settings(file), new CashFlowReport.rpDefinition { Name = "Cash Flow" });

            var rows = report.Items.Cast<CashFlowReport.CFItem>().ToList();
            // Trim is needed because row names may carry outline indentation. Survey's cost must
            // fall in the first column and none in the second.
            var survey = rows.Single(r => r.name.Trim() == "Survey");
            Assert.True(survey.values[0] > 0);
            Assert.Equal(0m, survey.values[1]);
            // Only visible rows that carry a task are summed, using each row's last column. The
            // sum must equal the last column of the final row, the grand total.
            var taskTotals = rows.Where(r => r.task != null && !r.hidden).Sum(r => r.values[r.values.Length - 1]);
            Assert.Equal(taskTotals, rows.Last().values[rows.Last().values.Length - 1]);
            // printing renders the report that the screen showed: it comes out the same again
            var shown = report.AsHtmlPackage(new MPPSize(800, 1000)).contentHtml;
            Assert.Equal(shown, report.AsHtmlPackage(new MPPSize(800, 1000)).contentHtml);
        }

        [Fact]
        public void WhoDoesWhatWhenListsResourcesWithTheirAssignmentsPerWorkingDay()
        {
            var file = LoadProject();
            var report = new WhoDoesWhatWhenReport(file, Settings(file), new WhoDoesWhatWhenReport.rpDefinition { Name = "WDWW" }, ClassType.Resource);

            // Items interleave each resource with its assignments. The work resource comes first,
            // followed by the tasks it works on, then the material resource with none listed.
            Assert.Equal(new[] { "Anna", "Survey", "Layout", "Boxes" }, report.Items.Cast<object>()
                .Select(o => o is Resource ? ((Resource)o).Name : ((ResourceAssignment)o).Task.Name));

            var csv = new MemoryStream();
            report.ExportCSV(csv);
            // The fourth line of the CSV, index 3, is the Layout row. Fields are split on the
            // report's CommaInternational separator, not a fixed comma.
            string[] layout = Encoding.UTF8.GetString(csv.ToArray()).Split('\n')[3].TrimEnd('\r').Split(report.CommaInternational);
            // Columns from 3 March: Layout works 6 and 10 March, not on Friday 7 (non-working)
            int first = (int)(report.StartDate.Date - new DateTime(2025, 3, 3)).TotalDays + 1;
            Assert.NotEqual("", layout[first + 3]);
            Assert.Equal("", layout[first + 4]);
        }

        [Fact]
        public void WorkingDaysReportShowsWeekdayHoursAndExceptions()
        {
            var file = LoadProject();
            string html = new WorkingDays(file, Settings(file), new WorkingDays.rpDefinition { Name = "Working Days" })
                .AsHtmlPackage(new MPPSize(800, 1000)).contentHtml;

            // The expected time range is built with ToShortTimeString, so it matches the current
            // culture's format whatever machine runs the test.
            string monday = new DateTime(2025, 3, 3, 8, 0, 0).ToShortTimeString() + " - " + new DateTime(2025, 3, 3, 12, 0, 0).ToShortTimeString();
            Assert.Contains(">Standard<", html);
            Assert.Contains(monday, html);
            // The exception row pairs the exception's name and date with the status key
            // kNonworking, exactly as it appears in the HTML.
            Assert.Contains("<td>Staff day " + new DateTime(2025, 3, 7).ToShortDateString() + "</td><td>kNonworking</td>", html);
        }

        [Fact]
        public void ReportsOverAProjectWithoutTasksAreEmpty()
        {
            Global.lang = new Lang();
            // Passing true and importing nothing leaves a project without tasks. Both reports must
            // still build, and their HTML must still close the table and the document.
            var file = new MPPFile(new Lang(), true, null, false, false);

            var list = TaskList(file, "All Tasks");
            Assert.Empty(list.mGrid.TRows);
            Assert.Contains("</table>", list.AsHtmlPackage(new MPPSize(800, 1000)).contentHtml);

            var usage = new UsageReport(file, Settings(file), new UsageReport.rpDefinition { Name = "Task Usage" });
            Assert.Empty(usage.Items);
            Assert.EndsWith("</body></html>", usage.AsHtmlPackage(new MPPSize(800, 1000)).contentHtml);
        }
    }
}
