/*
 * Exercises the model's editing rules with the English language file loaded, so validators report
 * real unit labels and messages. Blank files, built with true and nothing imported, serve the
 * validator, calendar and notes tests. The sample project serves the filter, paste and task-type
 * tests. Each test builds its own file.
 */
using System;
using System.IO;
using System.Linq;
using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.support.CopyPasteCutDelete;
using ValdeTra.support.Validators;
using Xunit;

namespace Tests
{
    // The model's editing rules the app's dialogs and grid rest on: duration and percent input,
    // recurring calendar exceptions, filters with asked values, copy and paste of cells, notes.
    public class ValdeTraEditingTests
    {
        /// <summary>
        /// Each call makes a new Lang and reads the English file from the output Assets folder.
        /// </summary>
        static Lang English()
        {
            var lang = new Lang();
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "English.xml")))
                lang.LoadLangFile(stream);
            return lang;
        }

        static MPPFile LoadProject()
        {
            var file = new MPPFile(English(), false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml")))
                file.ImportFromXML(stream);
            file.PostProcessing();
            return file;
        }

        [Fact]
        public void DurationInputTakesTheLanguageUnitsAndLagsMayBeNegative()
        {
            var file = new MPPFile(English(), true, null, false, false);
            // "2.5 hours" parses to 2.5 with the plural hour label. A bare number parses but
            // leaves the singular label null.
            var duration = new DurationValidator(file).GetValidatedUserInput("2.5 hours");
            Assert.Equal(2.5f, duration.Time);
            // Shown with the label set the options choose for hours (kDate_1_: "hr", "hrs").
            Assert.Equal("hrs", duration.TimeUnit.PluralTimeUnit);
            Assert.Null(new DurationValidator(file).GetValidatedUserInput("3").TimeUnit.SingularTimeUnit);
            // A negative duration is rejected with the English message. The lag validator accepts
            // the same text as −1.
            var e = Assert.Throws<FormatException>(() => new DurationValidator(file).GetValidatedUserInput("-1 d"));
            Assert.Equal("The duration is not valid.", e.Message);
            Assert.Equal(-1f, new LagValidator(file).GetValidatedUserInput("-1 d").Time);
            // Percent input loses its sign and comes back as plain text; 150 is rejected.
            Assert.Equal("50", new CompleteValidator(file.Lang).GetValidatedUserInput("50%"));
            Assert.Throws<FormatException>(() => new CompleteValidator(file.Lang).GetValidatedUserInput("150"));
        }

        [Fact]
        public void WeeklyExceptionStopsWorkOnlyOnItsWeekdays()
        {
            var file = new MPPFile(English(), true, null, false, false);
            var calendar = file.GetProjectCalendar();
            // A weekly exception over two weeks, limited to Wednesdays by fromDayOfWeek. In the
            // second week the Wednesday stops working, while the Thursday after it still works.
            var exception = calendar.addCalendarException(-1);
            exception.FromDate = new DateTime(2025, 3, 3);
            exception.ToDate = new DateTime(2025, 3, 16);
            exception.Units = MPXCalendarException.RecurrenceType.Week;
            exception.WeekDays = exception.fromDayOfWeek(DayOfWeek.Wednesday);
            Assert.False(calendar.isWorkingDate(new DateTime(2025, 3, 12)));
            Assert.True(calendar.isWorkingDate(new DateTime(2025, 3, 13)));
        }

        [Fact]
        public void FilterComparesTheDateAskedOfTheUser()
        {
            var file = LoadProject();
            // The row compares each task's finish with a date held as a Value; a task passes only
            // if its finish is later.
            var row = new Filter.Row { Field = FieldConstants.TASK_FINISH, Test = "is greater than" };
            row.Values.Add(new FilterValue { ValueType = FilterValue.ValueTypes.Value, Value = new DateTime(2025, 3, 10) });
            var filter = new Filter { Type = ClassType.Task };
            filter.Rows.Add(row);
            Assert.True(filter.Passes(file.getTaskByUniqueID(3)));   // Layout ends 11 March
            Assert.False(filter.Passes(file.getTaskByUniqueID(2)));  // Survey ends before
        }

        [Fact]
        public void PastedCellsAreUndoneTogether()
        {
            var file = LoadProject();
            // The sheet view is built by hand over the Entry table. Its AllTasks is set to the
            // file's list, so the BitMatrix row indexes taken from file.AllTasks select the right
            // tasks.
            var view = new ViewData { mFile = file, Name = "Sheet", ScreenType = ScreenTypes.TASK_SHEET, Table = new Table("Entry", false, file.Lang) };
            view.AllTasks = file.AllTasks;
            var survey = file.getTaskByUniqueID(2);
            var layout = file.getTaskByUniqueID(3);
            // Selections are BitMatrix cells keyed by task index and column index. Copying one
            // name cell gives clipboard text holding just that name.
            int nameColumn = view.Table.Columns.FindIndex(c => c.FieldType == FieldConstants.TASK_NAME);
            var copied = new BitMatrix();
            copied[file.AllTasks.IndexOf(survey), nameColumn] = true;
            var data = CopyPasteManager.ClipboardDataForSelection(view, copied);
            Assert.Equal("Survey", data.UnicodeText);

            var target = new BitMatrix();
            target[file.AllTasks.IndexOf(layout), nameColumn] = true;
            // Pasting onto the other task's name cell renames it, and a single Undo brings the old
            // name back.
            CopyPasteManager.Paste(data, view, target);
            Assert.Equal("Survey", layout.Name);
            file.undoManager.Undo();
            Assert.Equal("Layout", layout.Name);
        }

        [Fact]
        public void NotesComeBackFromTheirRtf()
        {
            var file = new MPPFile(English(), true, null, false, false);
            // Text with braces, a newline and accented letters must come back unchanged after
            // GetNotesRTF and then RtfToText.
            Assert.Equal("Line {1}\nÉté", MPPFile.RtfToText(file.GetNotesRTF("Line {1}\nÉté")));
        }

        [Fact]
        public void AFixedWorkTaskGivenOnlyAMaterialKeepsItsFinish()
        {
            var file = LoadProject();
            var task = file.AllTasks.Cast<Task>().Single(t => t.Name == "Survey");
            // After the switch to Fixed Work, naming only the material resource, with 3 in
            // brackets, must leave the finish at the loaded end of the task's second working day.
            Assert.True(task.SetField(FieldConstants.TASK_TYPE, "Fixed Work"));
            Assert.True(task.SetField(FieldConstants.TASK_RESOURCE_NAMES, "Boxes[3]"));
            Assert.Equal(new DateTime(2025, 3, 4, 17, 0, 0), task.Finish.Date);
        }
    }
}
