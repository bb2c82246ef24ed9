/*
 * Edits the sample plan by driving the tablet activity through taps, ribbon buttons and dialog
 * controls, then checks the plan model reached through AppActivity.MPPFile. Every test starts with
 * OpenSample. TapCell finds a row by its task or resource name and a column by its title, then
 * sends a tap to the grid at that cell's centre. EditCell taps the same cell twice to open its
 * editor, and TypeIntoCell types into that editor and clears its focus so the grid takes the
 * value. Touch waits before each down/up pair so that taps in a row are not read as a double tap.
 * The plan and the settings are shared statically through AppActivity, so the date-format test
 * restores its setting in a finally block.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using AlveTra.GridControl;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid;
using ProjectViewer_android.Classes.Layouts.EditTextWithSpinner;
using ProjectViewer_android.Classes.Helpers;
using ProjectViewer_android.Classes.Pickers;
using ProjectViewer_android.Classes.Views.GanttChartView;
using ValdeTra.Mpp;
using Resource = ProjectViewer_android.Resource;
using Xunit;
using static Tests.AppDevice;
using static Tests.AppViewJobsTests;
using MppTask = ValdeTra.Mpp.Task;

namespace Tests
{
    // Editing the plan on the tablet, over the sample plan (see AppViewJobsTests): the grid's
    // editors, Task Information, the task structure, the clipboard, undo, the Resource Sheet,
    // Change Working Time and Options.
    public class EditingJobsTests
    {
        /// <summary>
        /// The Resource Names cell edits through a MultipleEditList whose click shows a list of
        /// resources. The test checks the Anna Berg entry, closes the list, and then moves the
        /// focus so the cell is committed. It asserts both the task's text field and its single
        /// assignment, so the text and the assignment list must agree.
        /// </summary>
        [Fact]
        public void DropDownCellAssignsTheCheckedResource()
        {
            var tablet = OpenSample();

            var editor = (MultipleEditList)EditCell(tablet, "Release", "Resource Names");
            editor.RequestFocus();
            editor.PerformClick();
            // Single fails if the first window holds no ListView or more than one.
            var list = Tree(Windows().First()).OfType<ListView>().Single();
            // The item is found by its shown text, not by a fixed position. GetChildAt reaches
            // only rows that are laid out, so Anna Berg must be among the visible rows.
            int anna = Enumerable.Range(0, list.ChildCount).First(i => ((TextView)list.GetChildAt(i)).Text == "Anna Berg");
            list.PerformItemClick(list.GetChildAt(anna), anna, anna);
            // The list is dismissed before the grid is tapped, so the tap reaches the grid and not
            // the dialog.
            Host.Dialogs.Last().Dismiss();
            TapCell(tablet, "Design", "Task Name"); // a tap elsewhere on the grid ends the editing

            Assert.Equal("Anna Berg", Task("Release").ResourceNames);
            Assert.Equal("Anna Berg", Task("Release").ResourceAssignments.Cast<ResourceAssignment>().Single().ResourceName);
        }

        /// <summary>
        /// Covers three ways a constraint gets set: a type and a date in Task Information, a type
        /// alone in Task Information, and a type typed through SetField as a cell edit would send
        /// it.
        /// </summary>
        [Fact]
        public void ConstraintPickedInTaskInformationIsSaved()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Develop", "Task Name");
            TapTop(Resource.Id.ribbonTaskInformation);
            var dialog = Windows().First();
            var type = dialog.FindViewById<Spinner>(Resource.Id.task_info_advanced_constraint_type);
            // The Range(0, 8) lookups below depend on this count of eight constraint types.
            Assert.Equal(8, type.Adapter.Count);
            type.SetSelection(Enumerable.Range(0, 8).First(i => type.Adapter.GetItem(i).ToString() == "Start No Earlier Than"));
            // The assertions below expect Develop's start to land exactly on this picker value.
            dialog.FindViewById<CustomDateTimePicker>(Resource.Id.task_info_advanced_constraint_date_picker).DateTime = new DateTime(2025, 3, 24, 8, 0, 0);
            TapTop(Resource.Id.button_ok);

            var develop = Task("Develop");
            // ConstraintType is a wrapper; its Type member holds the enum value.
            Assert.Equal(ConstraintTypeEnum.START_NO_EARLIER_THAN, develop.ConstraintType.Type);
            Assert.Equal(new DateTime(2025, 3, 24, 8, 0, 0), develop.Start.Date);
            // the resources are kept as they were, without units
            Assert.Equal("Ben Carter,Chris Dale", develop.ResourceNames);

            // a type picked while the date still shows NA is kept, with the task's start as its date
            Thread.Sleep(1000); // Task Information opens at most once a second (AppActivity.CanOpenInfoDialog)
            // Second path: the date picker is left untouched, so only the type changes before OK.
            TapCell(tablet, "Test", "Task Name");
            TapTop(Resource.Id.ribbonTaskInformation);
            type = Windows().First().FindViewById<Spinner>(Resource.Id.task_info_advanced_constraint_type);
            type.SetSelection(Enumerable.Range(0, 8).First(i => type.Adapter.GetItem(i).ToString() == "Start No Earlier Than"));
            TapTop(Resource.Id.button_ok);
            // One tuple comparison checks the type and the date together. The expected date is
            // Test's own start, read after OK.
            Assert.Equal((ConstraintTypeEnum.START_NO_EARLIER_THAN, Task("Test").Start.Date), (Task("Test").ConstraintType.Type, Task("Test").ConstraintDate.Date));

            // a date-bound type typed into a cell takes the task's start as its date, and the task stays
            var start = Task("Release").Start.Date;
            // SetField takes the same display text the constraint-type column shows.
            Task("Release").SetField(FieldConstants.TASK_CONSTRAINT_TYPE, "Must Start On");
            // The constraint date must equal the start read before the edit, and the start itself
            // must not move.
            Assert.Equal((start, start), (Task("Release").ConstraintDate.Date, Task("Release").Start.Date));
            Thread.Sleep(1000); // the next dialog opens only a second later (AppActivity.CanOpenInfoDialog)
        }

        /// <summary>
        /// Inserts a recurring task from the ribbon while Release is selected. It sets the name, a
        /// duration with its unit, a weekly day and a monthly pattern, then edits the result a
        /// second time.
        /// </summary>
        [Fact]
        public void RecurringTaskTakesItsNameAndUnit()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Release", "Task Name");
            TapTop(Resource.Id.ribbonTaskInsert);
            TapTop(Resource.Id.ribbonTaskInsertRecurringBtn);
            var dialog = Windows().First();
            var unit = dialog.FindViewById<Spinner>(Resource.Id.recurring_task_duration_unit);
            // The unit spinner opens on days.
            Assert.Equal("days", unit.SelectedItem.ToString());
            dialog.FindViewById<EditText>(Resource.Id.recurring_task_name).Text = "Weekly review";
            dialog.FindViewById<IncrementerDecrementerDoubleLayout>(Resource.Id.recurring_task_duration).Value = 2;
            // The occurrence duration is read back below as "2 hrs", so position 1 of this spinner
            // is expected to be hours.
            unit.SetSelection(1);
            dialog.FindViewById<Switch>(Resource.Id.recurring_task_weekly_recurrence_monday_switch).Checked = true;
            // the monthly "third Wednesday" choice is kept with the pattern
            dialog.FindViewById<Spinner>(Resource.Id.recurring_task_monthly_recurrence_order_spinner).SetSelection(2);
            // The final assertion expects both stored indexes to be one above these spinner
            // positions. Order position 2 is stored as 3, and day position 2 is stored as 3, which
            // is (int)DayOfWeek.Wednesday.
            dialog.FindViewById<Spinner>(Resource.Id.recurring_task_monthly_recurrence_day_of_the_week_spinner).SetSelection(2);
            TapTop(Resource.Id.recurring_task_ok_btn);
            // some occurrences fall on the company holiday: they are moved
            TapText("OK");

            // The new summary task carries the dialog's name, and its occurrences are numbered
            // from 1.
            var summary = Task("Weekly review");
            Assert.True(summary.Summary.Bool);
            Assert.Equal("Weekly review 1", summary.ChildTasks[0].Name);
            Assert.Equal("2 hrs", summary.ChildTasks[0].Duration.ToString());
            // Inserting next to Release must leave Release's own name unchanged.
            Assert.Equal("Release", Task("Release").Name);

            // an edit keeps the started occurrence and drops the old ones that have not started
            summary.ChildTasks[0].SetField(FieldConstants.TASK_PERCENT_COMPLETE, "50");
            Thread.Sleep(1000); // the dialog opens at most once a second (AppActivity.CanOpenInfoDialog)
            // Opens the recurring dialog on the summary through the grid control, as a double tap
            // would. The two OK taps after it answer the prompts that follow the regenerated
            // pattern.
            Gantt(tablet).ScreenControl.GetGridControl().ShowReccuringTaskInfo(summary);
            Settle();
            TapTop(Resource.Id.recurring_task_ok_btn);
            TapText("OK");
            TapText("OK");
            // Only the occurrence marked 50 percent complete remains, still under its first name.
            Assert.Equal("Weekly review 1", summary.ChildTasks.Cast<MppTask>().Single().Name);
            Assert.Equal((3, (int)DayOfWeek.Wednesday), (summary.RecurringTask.MonthlyBoxFirstLastComboIndex, summary.RecurringTask.MonthlyBoxDayComboIndex));
            Thread.Sleep(1000); // the next dialog opens only a second later (AppActivity.CanOpenInfoDialog)
        }

        /// <summary>
        /// Runs once with an end-by date and once with an end-after count. Both ranges must produce
        /// the same three occurrences.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AYearlyRecurringTaskOnFebruary29ComesEveryYear(bool endBy)
        {
            var tablet = OpenSample();

            TapCell(tablet, "Release", "Task Name");
            TapTop(Resource.Id.ribbonTaskInsert);
            TapTop(Resource.Id.ribbonTaskInsertRecurringBtn);
            var dialog = Windows().First();
            dialog.FindViewById<EditText>(Resource.Id.recurring_task_name).Text = "Leap";
            // Clicking the yearly label switches the pattern. Settle lets that switch take effect
            // before the yearly controls are set.
            dialog.FindViewById<TextView>(Resource.Id.recurring_task_yearly_recurrence_label).PerformClick();
            Settle();
            dialog.FindViewById<Switch>(Resource.Id.recurring_task_yearly_recurrence_on_switch).Checked = true;
            // The yearly "on" date is a leap day, and the range start is earlier in the same year.
            dialog.FindViewById<CustomDateTimePicker>(Resource.Id.recurring_task_yearly_recurrence_on_datepicker).DateTime = new DateTime(2028, 2, 29, 8, 0, 0);
            dialog.FindViewById<CustomDateTimePicker>(Resource.Id.recurring_task_range_of_recurrence_start_datepicker).DateTime = new DateTime(2028, 2, 1, 8, 0, 0);
            // the range ends by a date, or after three occurrences
            if (endBy)
            {
                dialog.FindViewById<Switch>(Resource.Id.recurring_task_range_of_recurrence_end_by_switch).Checked = true;
                dialog.FindViewById<CustomDateTimePicker>(Resource.Id.recurring_task_range_of_recurrence_end_by_datepicker).DateTime = new DateTime(2030, 12, 31, 17, 0, 0);
            }
            else
            {
                dialog.FindViewById<Switch>(Resource.Id.recurring_task_range_of_recurrence_end_after_switch).Checked = true;
                dialog.FindViewById<IncrementerDecrementerLayout>(Resource.Id.recurring_task_range_of_recurrence_occurences_incrementer).Value = 3;
            }
            TapTop(Resource.Id.recurring_task_ok_btn);
            // The confirmation is tapped only if some open window shows an OK text, so the test
            // passes whether or not a prompt appears.
            if (Windows().SelectMany(Tree).OfType<TextView>().Any(t => t.Text == "OK"))
                TapText("OK");
            // Frame is called before the occurrences are counted.
            Frame(tablet);

            // 2/29/2028, then the last day of February in 2029 and 2030
            Assert.Equal(3, Task("Leap").ChildTasks.Count);
        }

        /// <summary>
        /// Pressing OK in Options with nothing changed must leave the duration unit at days and
        /// Develop's duration text at 5 days.
        /// </summary>
        [Fact]
        public void OptionsOkKeepsTheDurations()
        {
            var tablet = OpenSample();

            Options(tablet);
            TapTop(Resource.Id.okButton);
            // Waits until the host reports no dialogs, so the assertions run after the dialog has
            // closed.
            Until(() => Host.Dialogs.Count == 0);

            Assert.Equal(TimeUnitsEnum.DAYS, AppActivity.MPPFile.Options.Schedule.DurationTypeUnits);
            Assert.Equal("5 days", Task("Develop").Duration.ToString());
        }

        /// <summary>
        /// Each Indent moves the selected row one level deeper under the task above it. Release
        /// goes to level 2 and then to level 3, where Test is its parent.
        /// </summary>
        [Fact]
        public void IndentTwiceMovesTheSameTaskTwoLevels()
        {
            var tablet = OpenSample();

            // A null column taps the row header, which selects the whole row for the ribbon
            // commands.
            TapCell(tablet, "Release", null);
            TapTop(Resource.Id.ribbonTaskIndent);
            TapTop(Resource.Id.ribbonTaskIndent);

            Assert.Equal(3, Task("Release").OutlineLevel);
            Assert.Equal("Test", Task("Release").ParentTask.Name);
            Assert.Equal(2, Task("Test").OutlineLevel);

            // an outline level two steps up moves it one parent level, and it gets that level
            Task("Release").SetField(FieldConstants.TASK_OUTLINELEVEL, "1");
            // Writing level 1 to a task at level 3 moves it up only one parent level. It lands at
            // level 2 under Build, not at level 1.
            Assert.Equal((2, "Build"), (Task("Release").OutlineLevel, Task("Release").ParentTask.Name));
        }

        /// <summary>
        /// Indents Test under Develop, its predecessor. The dates asserted here must match what the
        /// links produce once the link between summary and subtask is gone.
        /// </summary>
        [Fact]
        public void IndentUnderAPredecessorKeepsTheFinishItsLinksGive()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Test", null);
            TapTop(Resource.Id.ribbonTaskIndent);

            // Develop, now Test's summary, loses its link to Test; its own link from Review still holds for Test
            Assert.Empty(Task("Test").Predecessors);
            Assert.Equal(new DateTime(2025, 3, 12, 8, 0, 0), Task("Test").Start.Date);
            Assert.Equal(new DateTime(2025, 3, 14, 17, 0, 0), AppActivity.MPPFile.ProjectHeader.FinishDate);
        }

        [Fact]
        public void IndentUnderASiblingWithTheSamePredecessorKeepsTheSiblingsLink()
        {
            var tablet = OpenSample();
            // The predecessor field takes a task's visible ID, so Test gets the same predecessor
            // Develop has.
            Task("Test").SetField(FieldConstants.TASK_PREDECESSORS, Task("Review specification").VisibleID.ToString());

            TapCell(tablet, "Test", null);
            TapTop(Resource.Id.ribbonTaskIndent);

            // After the indent, Develop is Test's summary and still keeps its own single link from
            // Review specification.
            Assert.Equal("Develop", Task("Test").ParentTask.Name);
            Assert.Equal("Review specification", Task("Develop").Predecessors.Single().RelTask.Name);
        }

        /// <summary>
        /// Outdenting Develop makes the task below it, Test, a subtask. Develop must keep only its
        /// own predecessor link, and its start and the project finish must hold the asserted
        /// values.
        /// </summary>
        [Fact]
        public void OutdentThatAdoptsASubtaskKeepsTheTasksOwnLink()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Develop", null);
            TapTop(Resource.Id.ribbonTaskOutdent);

            Assert.Equal("Develop", Task("Test").ParentTask.Name);
            Assert.Equal("Review specification", Task("Develop").Predecessors.Single().RelTask.Name);
            Assert.Equal(new DateTime(2025, 3, 12, 8, 0, 0), Task("Develop").Start.Date);
            Assert.Equal(new DateTime(2025, 3, 14, 17, 0, 0), AppActivity.MPPFile.ProjectHeader.FinishDate);
        }

        /// <summary>
        /// Outdenting Review specification adopts no subtask. Single in each assertion ensures
        /// every link is kept exactly once and is not duplicated on either side.
        /// </summary>
        [Fact]
        public void OutdentThatAdoptsNoSubtaskKeepsItsLinksOnce()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Review specification", null);
            TapTop(Resource.Id.ribbonTaskOutdent);

            Assert.Equal("Write specification", Task("Review specification").Predecessors.Single().RelTask.Name);
            Assert.Equal("Review specification", Task("Develop").Predecessors.Single().RelTask.Name);
            Assert.Equal("Review specification", Task("Write specification").Successors.Single().RelTask.Name);
        }

        /// <summary>
        /// The outdent makes Review specification a child of Write specification. Undo must restore
        /// the old parent, the outline level and the duration, and Redo must apply the outdent
        /// again.
        /// </summary>
        [Fact]
        public void UndoOfAnOutdentRestoresTheParent()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Write specification", null);
            TapTop(Resource.Id.ribbonTaskOutdent);
            Assert.Equal("Write specification", Task("Review specification").ParentTask.Name);

            TapTop(Resource.Id.ribbonTaskUndo);
            Assert.Equal("Design", Task("Review specification").ParentTask.Name);
            Assert.Equal(2, Task("Write specification").OutlineLevel);
            Assert.Equal("2 days", Task("Write specification").Duration.ToString());

            TapTop(Resource.Id.ribbonTaskRedo);
            Assert.Equal("Write specification", Task("Review specification").ParentTask.Name);
        }

        /// <summary>
        /// Covers where the focus lands after two normal inserts, after Task Information OK on a
        /// renamed task, and after OK on a blank row.
        /// </summary>
        [Fact]
        public void InsertAndTaskInformationOkKeepTheFocusedRow()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Develop", "Task Name");
            // Each insert opens a popup, which must be dismissed before the next ribbon tap.
            for (int i = 0; i < 2; i++)
            {
                TapTop(Resource.Id.ribbonTaskInsert);
                TapTop(Resource.Id.ribbonTaskInsertNormalBtn);
                Host.Popups.Single().Dismiss();
            }
            // the focus stays on the new task's row: the second goes there too, above Develop
            Assert.Equal(new[] { "Build", "", "", "Develop" }, GridNames(tablet).Skip(4).Take(4));
            // Position 5 is the first blank row, directly below Build.
            Assert.Equal(5, Focused(tablet).Index);

            TapCell(tablet, "Test", "Task Name");
            TapTop(Resource.Id.ribbonTaskInformation);
            Windows().First().FindViewById<EditText>(Resource.Id.task_info_general_name_input).Text = "Test all";
            TapTop(Resource.Id.button_ok);
            Frame(tablet);
            // The focused row's Tag is the renamed task object itself, so the name reads back
            // through it.
            Assert.Equal("Test all", ((MppTask)Focused(tablet).Tag).Name);
            // Task Information opens on it again
            Assert.Same(Task("Test all"), AppActivity.appActivity.SelectedTaskOrResource);

            // on a blank row, OK in Task Information (a double tap on its row) closes it
            Thread.Sleep(1000); // Task Information opens at most once a second (AppActivity.CanOpenInfoDialog)
            TapTop(Resource.Id.ribbonTaskInsert);
            TapTop(Resource.Id.ribbonTaskInsertNullBtn);
            Host.Popups.Single().Dismiss();
            // Single fails unless exactly one task in the file is a null task, namely the one just
            // inserted.
            var blank = AppActivity.MPPFile.AllTasks.Cast<MppTask>().Single(task => task.IsNull);
            // Calls the grid's Task Information directly, as a double tap on the blank row would.
            Gantt(tablet).ScreenControl.GetGridControl().ShowTaskInfo(blank, null);
            Settle();
            TapTop(Resource.Id.button_ok);
            // Checks that no dialog the host tracks is still showing, not that the list is empty.
            Assert.Empty(Host.Dialogs.Where(dialog => dialog.IsShowing));
            Thread.Sleep(1000); // the next dialog opens only a second later (AppActivity.CanOpenInfoDialog)
        }

        /// <summary>
        /// Clears the width field in the column-definition dialog and presses OK. The dialog must
        /// stay open and the column must keep its title.
        /// </summary>
        [Fact]
        public void ColumnDefinitionWithoutAWholeNumberWidthStaysOpen()
        {
            var tablet = OpenSample();
            var grid = Gantt(tablet).ScreenControl.GetGridControl();

            // Column 2 is the one whose title is asserted as Duration below.
            grid.ShowColumnDefinition(2, false); // a double tap on the column's header
            Settle();
            // The width control is searched for its first EditText, so this clears the editable
            // text inside it.
            Tree(Windows().First().FindViewById<View>(Resource.Id.width)).OfType<EditText>().First().Text = "";
            TapTop(Resource.Id.okButtonTextView);

            // The OK button is still found in the first window, which shows the dialog did not
            // close.
            Assert.NotNull(Windows().First().FindViewById<View>(Resource.Id.okButtonTextView));
            Assert.Equal("Duration", grid.TColumns[2].Title);
        }

        /// <summary>
        /// Task Information OK on Release must write its half-day lag back unchanged.
        /// </summary>
        [Fact]
        public void TaskInformationOkKeepsAHalfDayLag()
        {
            var tablet = OpenSample();
            // The predecessor text is Test's visible ID followed by a finish-to-start link and a
            // lag of 0.5 days.
            Task("Release").SetField(FieldConstants.TASK_PREDECESSORS, Task("Test").VisibleID + "FS+0.5 days");
            // The lag is read back as text before the dialog opens, so the comparison below uses
            // the same formatting on both sides.
            var lag = Task("Release").Predecessors.Single().Duration.ToString();

            TapCell(tablet, "Release", "Task Name");
            TapTop(Resource.Id.ribbonTaskInformation);
            TapTop(Resource.Id.button_ok);
            Frame(tablet);

            Assert.Equal(lag, Task("Release").Predecessors.Single().Duration.ToString());
            Thread.Sleep(1000); // Task Information opens at most once a second (AppActivity.CanOpenInfoDialog)
        }

        [Fact]
        public void UndoAfterTaskInformationOkRestoresTheOldName()
        {
            var tablet = OpenSample();

            // Changes both the name and the notes in one Task Information OK. A single Undo must
            // then revert both.
            TapCell(tablet, "Develop", "Task Name");
            TapTop(Resource.Id.ribbonTaskInformation);
            Windows().First().FindViewById<EditText>(Resource.Id.task_info_general_name_input).Text = "Develop code";
            Windows().First().FindViewById<EditText>(Resource.Id.task_info_notes_notes_input).Text = "Check the build";
            TapTop(Resource.Id.button_ok);
            TapTop(Resource.Id.ribbonTaskUndo);

            // The task is fetched by unique ID 6 rather than by name, so the lookup finds the same
            // task whichever name it holds.
            var develop = AppActivity.MPPFile.getTaskByUniqueID(6);
            // Null notes count as empty, so the check passes whether Undo restores null or an
            // empty string.
            Assert.Equal(("Develop", ""), (develop.Name, develop.NotesText ?? ""));
        }

        /// <summary>
        /// Sorts by Duration and then by Start. The second key decides the order only among tasks
        /// whose durations are equal.
        /// </summary>
        [Fact]
        public void SortThenByOrdersTasksOfEqualDurationByStart()
        {
            var tablet = OpenSample();

            Tap(tablet, Resource.Id.projectMenuBtn);
            TapTop(Resource.Id.ribbonSort);
            TapTop(Resource.Id.buttonSortTasksMore);
            // Each spinner is set by matching its item text, not by a fixed position.
            foreach (var (id, field) in new[] { (Resource.Id.FirstColumnSpinner, "Duration"), (Resource.Id.SecondColumnSpinner, "Start") })
            {
                var spinner = Windows().First().FindViewById<Spinner>(id);
                spinner.SetSelection(Enumerable.Range(0, spinner.Adapter.Count).First(i => spinner.Adapter.GetItem(i).ToString() == field));
            }
            TapTop(Resource.Id.sortByOKButton);

            // Gather requirements and Test take 3 days; they start on 3/3 and 3/20
            Assert.Equal(new[] { "Release", "Review specification", "Write specification", "Gather requirements", "Test", "Develop", "Design", "Build" }, GridNames(tablet));
        }

        /// <summary>
        /// First pastes a copied name cell onto another task's Duration cell. Then it pastes a
        /// copied whole row onto another row, where the copy is inserted above that row.
        /// </summary>
        [Fact]
        public void PastedCellTakesTheTargetFieldAndPastedRowGoesAbove()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Develop", "Task Name");
            TapTop(Resource.Id.ribbonTaskCopy);
            TapCell(tablet, "Test", "Duration");
            TapTop(Resource.Id.ribbonTaskPaste);
            // After the cell paste, Test is still found under its own name and its duration still
            // reads 3 days.
            Assert.NotNull(Task("Test"));
            Assert.Equal("3 days", Task("Test").Duration.ToString());

            // Null columns tap the row headers, so whole rows are copied and pasted.
            TapCell(tablet, "Release", null);
            TapTop(Resource.Id.ribbonTaskCopy);
            TapCell(tablet, "Design", null);
            TapTop(Resource.Id.ribbonTaskPaste);

            var names = GridNames(tablet);
            Assert.Equal("Release", names[names.IndexOf("Design") - 1]);
            // First takes the earliest Release in AllTasks, which the test treats as the pasted
            // copy above Design. The copy is expected to be As Soon As Possible.
            var copy = AppActivity.MPPFile.AllTasks.Cast<MppTask>().First(t => t.Name == "Release");
            Assert.Equal(ConstraintTypeEnum.AS_SOON_AS_POSSIBLE, copy.ConstraintType.Type);
            Assert.Equal(2, AppActivity.MPPFile.AllTasks.Cast<MppTask>().Count(t => t.Name == "Release"));
        }

        [Fact]
        public void UndoOfADeleteBringsTheTaskBackAndRedoDeletesItAgain()
        {
            var tablet = OpenSample();
            // This edit is made before the delete. Undo of the delete must not roll it back.
            Task("Develop").SetField(FieldConstants.TASK_DURATION, "4 days");

            TapCell(tablet, "Test", null);
            TapTop(Resource.Id.ribbonTaskDelete);
            Assert.Null(Task("Test"));

            TapTop(Resource.Id.ribbonTaskUndo);
            Assert.Contains("Test", GridNames(tablet));
            // Undo also restores Release's link from Test.
            Assert.Equal("Test", Task("Release").Predecessors.Single().RelTask.Name);
            // the edit before the delete stays
            Assert.Equal("4 days", Task("Develop").Duration.ToString());

            TapTop(Resource.Id.ribbonTaskRedo);
            Assert.Null(Task("Test"));
        }

        [Fact]
        public void ResourceSheetTakesATypedRateAndAPickedType()
        {
            var tablet = OpenSample();
            Tap(tablet, Resource.Id.resourceSheetBtn);
            Frame(tablet);

            // Typing a standard rate of 60 into Anna Berg's cell changes the cost of the tasks she
            // is assigned to.
            TypeIntoCell(tablet, "Anna Berg", "Standard Rate", "60");

            var anna = AppActivity.MPPFile.AllResources.Cast<ValdeTra.Mpp.Resource>().First(r => r.Name == "Anna Berg");
            Assert.Equal(60m, anna.StandardRate.Cost);
            // Gather requirements: 3 days of 8 hours
            Assert.Equal(24 * 60m, Task("Gather requirements").Cost.Cost);

            // the type is picked from its list
            ((SingleEditList)EditCell(tablet, "Anna Berg", "Type")).CurrentItem = "Material";
            // Tapping another cell commits the Type pick made through the list editor.
            TapCell(tablet, "Ben Carter", "Initials");
            Assert.True(anna.IsMaterial());
        }

        /// <summary>
        /// Develop already has Ben Carter and Chris Dale. Adding a cost resource through the
        /// Resource Names text must give that assignment no work and leave the task's total work as
        /// it was.
        /// </summary>
        [Fact]
        public void ACostResourceGivenThroughResourceNamesHasNoWork()
        {
            OpenSample();
            // The resource is added with the Cost type before the text refers to it.
            var travel = GanttOutputTests.AddResource("Travel", MPPResourceTypeEnum.Cost);

            Assert.True(Task("Develop").SetField(FieldConstants.TASK_RESOURCE_NAMES, "Ben Carter,Chris Dale,Travel"));

            var assignment = Task("Develop").ResourceAssignments.Cast<ResourceAssignment>().Single(a => a.Resource == travel);
            Assert.Equal(TimeSpan.Zero, assignment.Work.Span());
            // Develop's 5 days of 8 hours for each of its two work resources gives 5 × 8 × 2 = 80
            // hours.
            Assert.Equal(80, Task("Develop").Work.Span().TotalHours);
        }

        /// <summary>
        /// A material resource gets a label and a rate of 5. An amount typed in brackets with that
        /// label must read back the same way and be costed as amount times rate.
        /// </summary>
        [Fact]
        public void AMaterialAmountTypedInResourceNamesReadsBackAndCostsItsAmount()
        {
            OpenSample();
            var cement = GanttOutputTests.AddResource("Cement", MPPResourceTypeEnum.Material);
            cement.MaterialLabel = "bags";
            cement.StandardRate = new MPPCost(AppActivity.MPPFile, 5m);

            Assert.True(Task("Test").SetField(FieldConstants.TASK_RESOURCE_NAMES, "Ben Carter,Cement[20 bags]"));

            Assert.Equal("Ben Carter,Cement[20 bags]", Task("Test").ResourceNames);
            // 20 bags at 5 each gives 100.
            Assert.Equal(100m, cement.ResourceAssignments.Cast<ResourceAssignment>().Single().Cost.Cost);
        }

        /// <summary>
        /// A bracketed number with no label, given to a work resource, is read as percent units.
        /// </summary>
        [Fact]
        public void ABareAmountTypedOnAWorkResourceIsAPercent()
        {
            OpenSample();

            Assert.True(Task("Develop").SetField(FieldConstants.TASK_RESOURCE_NAMES, "Ben Carter[50],Chris Dale"));

            var ben = Task("Develop").ResourceAssignments.Cast<ResourceAssignment>().Single(a => a.ResourceName == "Ben Carter");
            Assert.Equal(50m, ben.Units.Percent);
        }

        /// <summary>
        /// Travel is named in the Resource Names text while it is not a cost resource. Changing its
        /// type to Cost later in Resource Information must remove its work from the task.
        /// </summary>
        [Fact]
        public void AResourceMadeACostResourceAfterItIsAssignedDoesNoWork()
        {
            var tablet = OpenSample();
            Assert.True(Task("Develop").SetField(FieldConstants.TASK_RESOURCE_NAMES, "Ben Carter,Chris Dale,Travel"));
            Tap(tablet, Resource.Id.resourceSheetBtn);

            TapCell(tablet, "Travel", "Name");
            Tap(tablet, Resource.Id.resourceMenuBtn);
            TapTop(Resource.Id.ribbonResourceInformation);
            var type = Windows().First().FindViewById<Spinner>(Resource.Id.ri_type);
            // The Cost item is found by its text in the type spinner.
            type.SetSelection(Enumerable.Range(0, type.Adapter.Count).First(i => type.Adapter.GetItem(i).ToString() == "Cost"));
            TapTop(Resource.Id.ri_ok_button);

            var travel = Task("Develop").ResourceAssignments.Cast<ResourceAssignment>().Single(a => a.ResourceName == "Travel");
            Assert.True(travel.Resource.IsCost());
            Assert.Equal(TimeSpan.Zero, travel.Work.Span());
            // Again 5 days × 8 hours × 2 work resources = 80 hours. Travel adds nothing.
            Assert.Equal(80, Task("Develop").Work.Span().TotalHours);
        }

        /// <summary>
        /// A null row name targets the first blank row below the plan. A name typed there adds task
        /// 9, and the refused values typed after it add no further task.
        /// </summary>
        [Fact]
        public void ANameTypedIntoTheBlankRowBelowThePlanAddsATaskAndARefusedValueNone()
        {
            var tablet = OpenSample();

            TypeIntoCell(tablet, null, "Task Name", "Handover");

            Assert.Equal(9, Task("Handover").ID);
            Assert.Contains("Handover", GridNames(tablet));

            TypeIntoCell(tablet, null, "Duration", "abc");

            // Duration "abc" is refused, so the highest ID stays 9.
            Assert.Equal(9, AppActivity.MPPFile.AllTasks.Cast<Task>().Max(t => t.ID));

            // a predecessor that names no task
            TypeIntoCell(tablet, null, "Predecessors", "99");

            // A predecessor ID that names no task likewise adds no task.
            Assert.Equal(9, AppActivity.MPPFile.AllTasks.Cast<Task>().Max(t => t.ID));
        }

        [Fact]
        public void UndoOfANameTypedIntoTheBlankRowLeavesThePlansTasksAsTheyWere()
        {
            var tablet = OpenSample();
            var before = AppActivity.MPPFile.AllTasks.Count;

            // Undo right after adding a task on the blank row must remove it and restore the
            // original task count.
            TypeIntoCell(tablet, null, "Task Name", "Handover");
            TapTop(Resource.Id.ribbonTaskUndo);

            Assert.Null(Task("Handover"));
            Assert.Equal(before, AppActivity.MPPFile.AllTasks.Count);
        }

        /// <summary>
        /// Adds an exception to the project calendar in Change Working Time. OK must then
        /// reschedule Develop.
        /// </summary>
        [Fact]
        public void CalendarExceptionReschedulesOnOk()
        {
            var tablet = OpenSample();

            Tap(tablet, Resource.Id.projectMenuBtn);
            TapTop(Resource.Id.ribbonProjectChangeWorkingTime);
            var dialog = Host.Dialogs.Last();
            // the calendar list picks its calendar once laid out, and the grid shows it
            Draw(dialog.Window.DecorView);
            Draw(dialog.Window.DecorView);
            var grid = Tree(dialog.Window.DecorView).OfType<ChangeWorkingTimeGrid>().Single();
            // a second tap on the start cell of the first empty row opens its date picker
            var start = Tree(grid).OfType<TextView>().Where(t => t.Text == "").ElementAt(1);
            // The first touch focuses the cell and the second opens its date picker.
            Touch(grid, start);
            Touch(grid, start);
            var picker = Tree(grid).OfType<EditableDateTimePicker>().Single();
            picker.Text = "03/12/2025";
            Draw(dialog.Window.DecorView);
            // Touching the Company holiday cell moves the focus off the picker, which commits the
            // typed date as a second exception.
            Touch(grid, Tree(grid).OfType<TextView>().First(t => t.Text == "Company holiday"));
            Assert.Equal(2, AppActivity.MPPFile.GetProjectCalendar().Exceptions.Count);
            TapText("OK");

            Assert.Equal(new DateTime(2025, 3, 13, 8, 0, 0), Task("Develop").Start.Date);
        }

        /// <summary>
        /// Picks a date format in Options, checks that the grid shows it, then checks that a Task
        /// Information OK with no edits adds no constraint.
        /// </summary>
        [Fact]
        public void DateFormatChosenInOptionsShowsInTheGrid()
        {
            var tablet = OpenSample();
            // The current default is saved first so that the finally block can put it back for
            // later tests.
            int format = AppActivity.OptionsViewDate.Default;
            try
            {
                Options(tablet);
                var spinner = Windows().First().FindViewById<Spinner>(Resource.Id.comboDateFormat);
                spinner.SetSelection(Enumerable.Range(0, spinner.Adapter.Count).First(i => spinner.Adapter.GetItem(i).ToString() == "1/28/2002"));
                TapTop(Resource.Id.okButton);
                Until(() => Host.Dialogs.Count == 0);
                Frame(tablet);
                // GridText is expected to hold a row joined by commas with the name, duration,
                // start and finish in the new format.
                Assert.Contains("Gather requirements,3 days,3/3/2025,3/5/2025", GridText(Gantt(tablet)));
                // Task Information shows its dates so too: OK with nothing changed sets no date
                TapCell(tablet, "Gather requirements", "Task Name");
                TapTop(Resource.Id.ribbonTaskInformation);
                TapTop(Resource.Id.button_ok);
                Assert.Equal(ConstraintTypeEnum.AS_SOON_AS_POSSIBLE, Task("Gather requirements").ConstraintType.Type);
            }
            finally
            {
                // Restores both the view default and the stored setting and saves them, even if an
                // assertion above fails.
                AppActivity.OptionsViewDate.Default = AppActivity.Settings.DateFormat = format;
                AppActivity.Settings.SaveOptions();
            }
        }

        /// <summary>
        /// The Options dialog, as the backstage's Options button opens it over the views (the
        /// button itself fails on the Android stand-in, whose fragment transactions run at once:
        /// the backstage has no fragment manager left when the button shows the dialog).
        /// </summary>
        static void Options(TabletMainActivity tablet)
        {
            // OptionsDialog is looked up by name in the app's assembly. It is built with the file,
            // the activity and the settings as constructor arguments, then shown through the
            // activity's fragment manager.
            var type = typeof(AppActivity).Assembly.GetType("ProjectViewer_android.OptionsDialog");
            ((DialogFragment)Activator.CreateInstance(type, AppActivity.MPPFile, tablet, AppActivity.Settings)).Show(tablet.FragmentManager, "Options Dialog");
            Settle();
        }

        /// <summary>The focused row of the shown grid, and its position.</summary>
        static (object Tag, int Index) Focused(TabletMainActivity tablet)
        {
            var grid = Gantt(tablet).ScreenControl.GetGridControl();
            // The index is the focused row's position in TRows. The Insert test compares it with
            // positions in the grid names.
            return (grid.FocusedCell.PRow.Tag, grid.TRows.IndexOf(grid.FocusedCell.PRow));
        }

        /// <summary>Two taps on a cell of the shown grid (the second on the focused cell) open its editor.</summary>
        static View EditCell(TabletMainActivity tablet, string name, string column)
        {
            // The first tap focuses the cell. The second, on the now-focused cell, opens the
            // editor, and EditControl of the returned grid view is that editor.
            TapCell(tablet, name, column);
            return TapCell(tablet, name, column).EditControl;
        }

        /// <summary>Types the text into the cell's editor and leaves it, as the user does; the grid takes the value.</summary>
        static void TypeIntoCell(TabletMainActivity tablet, string name, string column, string text)
        {
            var control = EditCell(tablet, name, column);
            // Some editors are an EditText themselves; others wrap one and hand it out through
            // IEditControl.
            var editor = control as EditText ?? ((ProjectViewer_android.Interfaces.IEditControl)control).GetEditText();
            editor.RequestFocus();
            editor.Text = text;
            // Clearing the focus is the step that makes the grid take the typed text. Settle then
            // lets that commit run.
            editor.ClearFocus();
            Settle();
        }

        /// <summary>A tap on the cell of the task's or resource's row (null: the first blank row below them) in the column with that title (null: the row header).</summary>
        static NewGridControl TapCell(TabletMainActivity tablet, string name, string column)
        {
            // Frame runs before the search, so the grid of the current fragment is laid out when
            // its cells are measured.
            Frame(tablet);
            var view = Tree(tablet.ViewsScreen.CurrentFragment.View).OfType<NewGridControl>().First();
            var grid = view.gridControl;
            // Rows are matched by the name of their Tag, which can be a task or a resource. The
            // first match wins, so a duplicated name resolves to the upper row.
            var row = name == null ? grid.TRowsEmpty[0] : grid.TRows.Cast<TRow>().First(r => (r.Tag as MppTask)?.Name == name || (r.Tag as ValdeTra.Mpp.Resource)?.Name == name);
            // A column is found by its title. A null column selects cell 0, the row header.
            var cell = row.Cells[column == null ? 0 : grid.TColumns.IndexOf(grid.TColumns.Cast<TColumn>().First(c => c.Title == column))];
            var at = grid.GetCellLocation(cell);
            // The cell's centre is scaled into view coordinates. For example, a cell at (100, 40),
            // 80 wide and 20 high, with scale 2 is tapped at (280, 100).
            Touch(view, (at.X + cell.Width / 2f) * view.Scale, (at.Y + cell.Height / 2f) * view.Scale);
            return view;
        }

        /// <summary>A tap on the view (its middle, in screen coordinates) given to the grid that takes it.</summary>
        static void Touch(View grid, View target)
        {
            var at = new int[2];
            target.GetLocationOnScreen(at);
            // The target's screen position plus half its size gives its centre, which is
            // dispatched to the grid view.
            Touch(grid, at[0] + target.Width / 2f, at[1] + target.Height / 2f);
        }

        static void Touch(View view, float x, float y)
        {
            Thread.Sleep(300); // not a double tap
            long time = Environment.TickCount64;
            // The down and up events share one point and are 50 ms apart, with no meta keys, so
            // the grid sees a single short tap.
            view.DispatchTouchEvent(MotionEvent.Obtain(time, time, MotionEventActions.Down, x, y, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(time, time + 50, MotionEventActions.Up, x, y, 0));
            Settle();
        }

        static void Draw(View window)
        {
            // The bitmap matches the host's screen size and is disposed when the method ends.
            // Drawing the window into it runs the drawing that these views need.
            using var bitmap = Android.Graphics.Bitmap.CreateBitmap(Host.ScreenWidth, Host.ScreenHeight, Android.Graphics.Bitmap.Config.Argb8888);
            window.Draw(new Android.Graphics.Canvas(bitmap));
            Settle();
        }
    }
}
