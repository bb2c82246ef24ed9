/*
 * Loads the sample plan Data/project.xml through the MPP library with the English language file.
 * It then checks that MppConvertor's project model keeps the plan's task tree, links, dates,
 * resources and assignments.
 */
using System;
using System.IO;
using System.Linq;
using CollaborationService.Shared.Convertors;
using ValdeTra.Mpp;
using Xunit;

namespace Tests
{
    public class CollaborationConvertorTests
    {
        [Fact]
        public void LoadedFileBecomesItsModels()
        {
            var lang = new Lang();
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "English.xml")))
                lang.LoadLangFile(stream);
            // The file is built over the language, so the language must be loaded first;
            // PostProcessing runs after the XML import and before the model is taken.
            var file = new MPPFile(lang, false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml")))
                file.ImportFromXML(stream);
            file.PostProcessing();

            var model = new MppConvertor(file).GetProjectModel();

            var planning = model.TasksModel.Single(t => t.UniqueID == 1);
            Assert.Equal(new[] { 2, 3 }, planning.Children);
            var layout = model.TasksModel.Single(t => t.UniqueID == 3);
            Assert.Equal("Layout", layout.Name);
            Assert.Equal(1, layout.ParentTaskUniqueId);
            // Layout follows task 2 finish-to-start with a one-day lag.
            Assert.Equal("2FS+1 day", layout.Predecessors);
            Assert.Equal(new DateTime(2025, 3, 11, 17, 0, 0), layout.Finish);

            var anna = model.ResourcesModel.Single(r => r.Name == "Anna");
            Assert.Equal("anna@example.com", anna.EmailAddress);
            Assert.Equal(2, anna.CalendarId);
            // Single fails unless exactly one assignment sits on Layout.
            var onLayout = model.ResourceAssignmentsModel.Single(a => a.TaskUniqueId == 3);
            Assert.Equal(anna.UniqueId, onLayout.ResourceUniqueId);
            Assert.Equal(600m, onLayout.Cost);
        }
    }
}
