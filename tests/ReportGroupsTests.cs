/*
 * Checks that, for each report group the app's report menus can open, the Android report-choosing
 * dialog offers at least one report. Each offered report must also have a catalogue key and build
 * from the sample project. The project is loaded and post-processed once, and the catalogue is
 * built over it. The dialog class is reached by reflection and made anew for each group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CylaNex;
using ValdeTra.Mpp;
using Velvario.Print;
using Xunit;

namespace Tests
{
    public class ReportGroupsTests
    {
        // Each report button of the tablet ribbon and the phone backstage opens ChooseReportDialog on one group; the
        // dialog must offer tiles for it that the report catalogue names and builds.
        [Fact]
        public void EveryReportMenuGroupOffersReportsThatTheCatalogueBuilds()
        {
            Global.lang = new Lang();
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml")))
                file.ImportFromXML(stream);
            file.PostProcessing();
            var reports = new HReports(file, new AdvancedPrintSettings(SettingType.AllSetting, (ScreenTypes)(-1), new ViewData { mFile = file }), Global.lang);

            // The dialog is looked up by its full name in the Android app's assembly. If that
            // class is renamed or moved, GetType returns null and the next GetField call fails.
            var dialogType = typeof(ProjectViewer_android.AppActivity).Assembly.GetType("ProjectViewer_android.Classes.Dialogs.Report.ChooseReportDialog");
            var groups = new[] { rpGroups.rpLocalStandardReports, rpGroups.rpRunningSchedule, rpGroups.rpCosts, rpGroups.rpAssignments, rpGroups.rpResources,
                rpGroups.rpOverview, rpGroups.rpCurrentActivities, rpGroups.rpAssigments, rpGroups.rpWorkload };
            foreach (var group in groups)
            {
                // The dialog is built with the group and null, then its reportsInGroup field is
                // read directly. The field must stay a List of ReportsStandardEnum for this cast
                // to succeed.
                var offered = (List<ReportsStandardEnum>)dialogType.GetField("reportsInGroup").GetValue(Activator.CreateInstance(dialogType, group, null));
                Assert.NotEmpty(offered);
                foreach (var report in offered)
                {
                    Assert.NotNull(reports.ReportsKeys[report]);
                    Assert.NotNull(reports.GetReport(report));
                }
            }
        }
    }
}
