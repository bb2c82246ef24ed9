/*
 * Checks that the sample project survives reading from XML and round trips through XML or MPP
 * saves. AssertProject is the one list of values each round trip must keep: header, outline,
 * durations, links, resources, assignments and calendar exceptions. Further tests cover edits that
 * must persist through a save (new resources, assignment ids, currency, recurrence), failures on
 * bad input or an unknown format, undo, and loading the blank start file the way the app does.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ValdeTra.Mpp;
using Xunit;

namespace Tests
{
    public class ValdeTraFileTests
    {
        // Data/project.xml: "Planning" (Survey 2 days at 50%, then Layout 3 days after a 1-day
        // lag) and the milestone "Move" after Layout; Anna (calendar based on Standard) works on
        // both tasks; Friday 7 March 2025 is a non-working exception of the Standard calendar.
        static MPPFile Load(Stream stream)
        {
            // Import then PostProcessing on a new file. The stream stays owned by the caller.
            var file = new MPPFile(new Lang(), false, null, false, false);
            file.ImportFromXML(stream);
            file.PostProcessing();
            return file;
        }

        static MPPFile LoadProject()
        {
            // The using disposes the file stream once Load has returned.
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml")))
                return Load(stream);
        }

        static void AssertProject(MPPFile file)
        {
            Assert.Equal("Office Move", file.ProjectHeader.ProjectTab);
            Assert.Equal(new DateTime(2025, 3, 3, 8, 0, 0), file.ProjectHeader.StartDate);

            // Tasks are looked up by unique ID: 1 is the summary, 2 and 3 its children, 4 the
            // milestone. The summary's parent must be the project task, and its ChildTasks must
            // keep outline order.
            var planning = file.getTaskByUniqueID(1);
            var survey = file.getTaskByUniqueID(2);
            var layout = file.getTaskByUniqueID(3);
            Assert.Same(file.ProjectTask, planning.ParentTask);
            Assert.True(planning.Summary.Bool);
            Assert.Equal(new[] { survey, layout }, planning.ChildTasks);
            Assert.Equal(2.0, survey.Duration.Duration);
            Assert.Equal(50m, survey.PercentComplete.Percent);
            Assert.Equal(new DateTime(2025, 3, 11, 17, 0, 0), layout.Finish.Date);
            // The predecessor text reads task ID 2, finish-to-start, plus a one-day lag. The
            // successor link on the other task points back to the same Task object, so links are
            // resolved in both directions.
            Assert.Equal("2FS+1 day", layout.Predecessors.ToString());
            Assert.Same(layout, survey.Successors[0].RelTask);
            Assert.True(file.getTaskByUniqueID(4).Milestone.Bool);

            var anna = file.AllResources.Cast<Resource>().Single(r => r.Name == "Anna");
            Assert.Equal("anna@example.com", anna.EmailAddress);
            Assert.Equal("Standard", anna.ResourceCalendar.BaseCalendar.Name);
            Assert.True(file.AllResources.Cast<Resource>().Single(r => r.Name == "Boxes").IsMaterial());
            Assert.Equal("Work", anna.Type.ToString());
            var onLayout = anna.ResourceAssignments.Cast<ResourceAssignment>().Single(a => a.Task == layout);
            Assert.Equal(50m, onLayout.Units.Percent);
            Assert.Equal(TimeSpan.FromHours(12), onLayout.Work.Span());
            Assert.Equal(600m, onLayout.Cost.Cost);

            var calendar = file.GetProjectCalendar();
            // The non-working Friday belongs to the Standard calendar. The resource calendar,
            // based on Standard, must report it as non-working too.
            Assert.False(calendar.isWorkingDate(new DateTime(2025, 3, 7)));
            Assert.True(calendar.isWorkingDate(new DateTime(2025, 3, 6)));
            Assert.False(anna.ResourceCalendar.isWorkingDate(new DateTime(2025, 3, 7)));
        }

        [Fact]
        public void ImportFromXmlReadsTheProject()
        {
            AssertProject(LoadProject());
        }

        [Fact]
        public void SavedXmlLoadsBackWithTheSameValues()
        {
            string contentType;
            // Save returns a stream together with its content type, and that stream is read
            // straight back by Load.
            var saved = LoadProject().Save("XML", out contentType);
            Assert.Equal("text/xml", contentType);
            AssertProject(Load(saved));
        }

        [Fact]
        public void SavedMppLoadsBackThroughReprocess()
        {
            string contentType;
            var saved = LoadProject().Save("MPP", out contentType);
            Assert.Equal("application/vnd.ms-project", contentType);
            // The MPP case reads back through the constructor that takes a file name, followed by
            // Reprocess, instead of ImportFromXML.
            var file = new MPPFile("project.mpp", 0, new Lang(), null);
            file.Reprocess(saved);
            AssertProject(file);
        }

        [Fact]
        public void ResourceTypedIntoResourceNamesSurvivesSaveAndReopen()
        {
            var file = LoadProject();
            // Naming an unknown resource in Resource Names creates it. After an MPP round trip it
            // has UniqueID 3 and is the resource of the task's last assignment.
            Assert.True(file.getTaskByUniqueID(2).SetField(FieldConstants.TASK_RESOURCE_NAMES, "Anna,Carl"));
            string contentType;
            var reopened = new MPPFile("project.mpp", 0, new Lang(), null);
            reopened.Reprocess(file.Save("MPP", out contentType));
            var carl = reopened.AllResources.Cast<Resource>().Single(r => r.Name == "Carl");
            Assert.Equal("Anna,Carl", reopened.getTaskByUniqueID(2).ResourceNames);
            Assert.Equal(3, carl.UniqueID);
            Assert.Same(carl, reopened.getTaskByUniqueID(2).ResourceAssignments.Cast<ResourceAssignment>().Last().Resource);
        }

        [Fact]
        public void AssignmentsMadeInTheAppSaveWithTheirOwnUIDs()
        {
            var file = LoadProject();
            Assert.True(file.getTaskByUniqueID(2).SetField(FieldConstants.TASK_RESOURCE_NAMES, "Anna,Carl,Dora"));
            string contentType;
            // Two new resources make two new assignments. After an XML save and reload, no two
            // assignments share an AssignmentUniqueID.
            var uids = Load(file.Save("XML", out contentType)).AllResourceAssignments.Cast<ResourceAssignment>().Select(a => a.AssignmentUniqueID).ToList();
            Assert.Equal(uids.Count, uids.Distinct().Count());
        }

        [Fact]
        public void EuroSurvivesSaveAndReopen()
        {
            var file = LoadProject();
            // The currency is stored as an index into CURRENCIES. Name, symbol and position must
            // all come back as set.
            file.CurrencySettings.CurrencyName = Array.IndexOf(CurrencySettings.CURRENCIES, "EUR");
            file.CurrencySettings.CurrencySymbol = "€";
            file.CurrencySettings.SymbolPosition = 3;
            string contentType;
            var reopened = Load(file.Save("XML", out contentType)).CurrencySettings;
            Assert.Equal(("EUR", "€", 3), (reopened.getCurrencyName(), reopened.CurrencySymbol, reopened.SymbolPosition));
        }

        [Fact]
        public void RecurringTaskSurvivesSaveAndReopen()
        {
            var file = LoadProject();
            var planning = file.getTaskByUniqueID(1);
            planning.Recurring = new MPPBool(file, true);
            // Only the summary task is made recurring, with two occurrences, a weekday pattern
            // string and a start. Count, pattern and start must all survive the save.
            planning.RecurringTask = new RecurringTask(file) { Name = "Planning", NumberOfOccurrences = 2, WeeklyBoxDayOfWeekIndex = "0100000", StartDate = new DateTime(2025, 3, 3, 8, 0, 0) };
            string contentType;
            var reopened = Load(file.Save("MPP", out contentType)).getTaskByUniqueID(1);
            Assert.True(reopened.Recurring.Bool);
            var pattern = reopened.RecurringTask;
            Assert.Equal((2, "0100000", new DateTime(2025, 3, 3, 8, 0, 0)), (pattern.NumberOfOccurrences, pattern.WeeklyBoxDayOfWeekIndex, pattern.StartDate));
        }

        [Theory]
        [InlineData("")]
        [InlineData("<Tasks><Task/></Tasks>")]
        public void EmptyOrForeignXmlFailsToRead(string xml)
        {
            // Both an empty stream and XML without a Project root fail with MPXException carrying
            // the key kException_ErrReading as its message.
            var e = Assert.Throws<MPXException>(() => Load(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
            Assert.Equal("kException_ErrReading", e.Message);
        }

        [Fact]
        public void UndoPutsBackAnEditedField()
        {
            var file = LoadProject();
            var layout = file.getTaskByUniqueID(3);
            // Changing the duration to 5d moves the finish two working days later. One Undo
            // restores the loaded finish and leaves a redo available.
            Assert.True(layout.SetField(FieldConstants.TASK_DURATION, "5d"));
            Assert.Equal(new DateTime(2025, 3, 13, 17, 0, 0), layout.Finish.Date);
            file.undoManager.Undo();
            Assert.Equal(new DateTime(2025, 3, 11, 17, 0, 0), layout.Finish.Date);
            Assert.True(file.undoManager.CanRedo);
        }

        [Fact]
        public void BlankStartFileLoadedAsTheAppDoesHasTheStandardViews()
        {
            // As AppActivity.GetGlobalMPP and LoadFile: the global from start<lang>.dat, then the
            // blank file read against it.
            var lang = new Lang();
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "English.xml")))
                lang.LoadLangFile(stream);
            string start = Path.Combine(AppContext.BaseDirectory, "Assets", "starten.dat");
            // The same start file is read twice. First it fills the global file through SetGlobal,
            // then the blank file through Reprocess, with the global passed to that file's
            // constructor.
            var global = new MPPFile("Global.xml", 0, lang, null);
            using (var stream = File.OpenRead(start))
                global.SetGlobal(stream, lang, new OptionsViewDate(lang));
            var file = new MPPFile("empty", 0, lang, global);
            using (var stream = File.OpenRead(start))
                file.Reprocess(stream);

            // Views are keyed by display name: the Gantt view by the language's value for its key,
            // the resource usage view by its English name.
            var gantt = file.Views[lang.ValueForKey("kView_Gantt_Chart")];
            Assert.Equal(ScreenTypes.GANTT_CHART, gantt.ScreenType);
            // The Gantt view must belong to the blank file itself, not to the global one it was
            // read against.
            Assert.Same(file, gantt.mFile);
            Assert.Equal(new[] { FieldConstants.TASK_ID, FieldConstants.TASK_NAME, FieldConstants.TASK_DURATION, FieldConstants.TASK_START,
                FieldConstants.TASK_FINISH, FieldConstants.TASK_PREDECESSORS, FieldConstants.TASK_RESOURCE_NAMES }, gantt.Table.Columns.Select(c => c.FieldType));
            Assert.Equal(ClassType.Resource, file.Views["Resource Usage"].Filter.Type);
            Assert.Equal(8, file.Views.Count);
        }

        [Fact]
        public void SaveInAnUnknownFormatFails()
        {
            string contentType;
            // An unsupported format name throws MPXException with the key kException_SAVE_WRITE
            // instead of returning a stream.
            var e = Assert.Throws<MPXException>(() => LoadProject().Save("PDF", out contentType));
            Assert.Equal("kException_SAVE_WRITE", e.Message);
        }
    }
}
