/*
 * Exercises the tablet's views, sorting, filters, zoom and task editing, plus a few phone menus,
 * on the sample plan opened fresh by OpenSample or OpenSampleOnPhone. Input goes through real view
 * calls: TapTop and TapText click the topmost matching view across Windows(), TapCell sends touch
 * events to a grid cell's scaled centre, and EditCell taps twice to get the cell's editor. Settle
 * drains the UI queue around a short sleep so queued layout runs. Frame also draws the decor view
 * into a bitmap, since the grid takes its size when drawn. Results are read back from the model
 * through Task and from the grid through GridNames and GridText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AlveTra.GridControl;
using AlveTra.Screens;
using ProjectViewer_android;
using ProjectViewer_android.Classes.Fragments.Tablet;
using ProjectViewer_android.Classes.Fragments.Views;
using ProjectViewer_android.Classes.Subscriptions;
using ProjectViewer_android.Classes.Views.GanttChartView;
using Xunit;
using static Tests.AppDevice;
using MppTask = ValdeTra.Mpp.Task;

namespace Tests
{
    // The view, arranging and editing jobs on the tablet, over the sample plan (010's Assets/InitResources/sample.mpp):
    // Design (Gather requirements, Write specification, Review specification), Build (Develop, Test), Release.
    public class AppViewJobsTests
    {
        [Fact]
        public void EachViewButtonShowsItsViewOverTheSample()
        {
            var tablet = OpenSample();
            // Each entry holds a button id, the view and fragment type it should show, and a name
            // expected in the grid's text. Null skips the grid check for the calendar and the
            // network diagram.
            var views = new (int Button, ViewsFragment.Views View, Type Fragment, string Item)[]
            {
                (Resource.Id.trackingGanttBtn, ViewsFragment.Views.TrackingGantt, typeof(TrackingGanttFragment), "Gather requirements"),
                (Resource.Id.taskSheetBtn, ViewsFragment.Views.TaskSheet, typeof(TaskSheetFragment), "Gather requirements"),
                (Resource.Id.resourceSheetBtn, ViewsFragment.Views.ResourceSheet, typeof(ResourceSheetFragment), "Anna Berg"),
                (Resource.Id.calendarBtn, ViewsFragment.Views.Calendar, typeof(CalendarFragment), null),
                (Resource.Id.networkDiagramBtn, ViewsFragment.Views.NetworkDiagram, typeof(NetworkDiagramFragment), null),
                (Resource.Id.taskUsageBtn, ViewsFragment.Views.TaskUsage, typeof(TaskUsageFragment), "Gather requirements"),
                (Resource.Id.resourceUsageBtn, ViewsFragment.Views.ResourceUsage, typeof(ResourceUsageFragment), "Anna Berg"),
                (Resource.Id.ganttChartBtn, ViewsFragment.Views.GanttChart, typeof(GanttFragment), "Gather requirements"),
            };
            foreach (var view in views)
            {
                Tap(tablet, view.Button);
                // Draws after each switch so the new fragment's grid has a size before it is read.
                Frame(tablet);

                var fragment = tablet.ViewsScreen.CurrentFragment;
                Assert.Equal(view.View, tablet.ViewsScreen.CurrentView);
                Assert.IsType(view.Fragment, fragment);
                Assert.True(fragment.IsVisible);
                // The title bar must show the active view's name.
                Assert.Equal(tablet.FindViewById<TextView>(Resource.Id.title).Text, AppActivity.MPPFile.ActiveViewData.Name);
                if (view.Item != null)
                {
                    // The fragment types differ, so ScreenControl is looked up by name through
                    // reflection; a fragment without that property makes GetValue fail here.
                    var screen = (ScreenControl)fragment.GetType().GetProperty("ScreenControl").GetValue(fragment);
                    Assert.True(screen.GetGridControl().ToString().Contains(view.Item), view.View + ": " + screen.GetGridControl().ToString());
                }
            }
        }

        [Fact]
        public void DoubleTapOnACalendarDayOpensItsDialogAndTheScreenIdles()
        {
            var tablet = OpenSample();
            Tap(tablet, Resource.Id.calendarBtn);
            Frame(tablet);
            // each day's header shows its day number
            var headers = Tree(tablet.Window.DecorView).OfType<ProjectViewer_android.Classes.Views.CalendarDayHeaderWrapper.CalendarDayHeaderWrapper>().Select(wrapper => wrapper.Day).ToList();
            Assert.NotEmpty(headers);
            Assert.All(headers, header => Assert.Matches("^[0-9]+$", header.Text));

            var day = Tree(tablet.Window.DecorView).OfType<ProjectViewer_android.Classes.Views.CalendarView.CalendarDayTextView>().First();
            // Two Down/Up pairs on the same point, 100 ms apart, with each Up 50 ms after its
            // Down, so the second tap counts as a double tap.
            long time = Environment.TickCount64;
            foreach (var at in new[] { time, time + 100 })
            {
                day.DispatchTouchEvent(MotionEvent.Obtain(at, at, MotionEventActions.Down, 10, 10, 0));
                day.DispatchTouchEvent(MotionEvent.Obtain(at, at + 50, MotionEventActions.Up, 10, 10, 0));
            }

            // Exactly one dialog and an empty UI queue: the double tap opened a single dialog and
            // nothing is left queued.
            Until(() => Host.Dialogs.Count == 1 && UiQueue.Count == 0);
            Assert.Equal("Timescale", Windows().First().FindViewById<TextView>(Resource.Id.tvCalendarTitle).Text);
        }

        [Fact]
        public void SortByNameReordersTheGrid()
        {
            var tablet = OpenSample();

            Tap(tablet, Resource.Id.projectMenuBtn);
            TapTop(Resource.Id.ribbonSort);
            TapTop(Resource.Id.buttonTaskByName);

            var names = GridNames(tablet);
            Assert.Equal(8, names.Count);
            // Compares the grid's order with the same names sorted by the current culture, so any
            // row out of place fails.
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);
        }

        [Fact]
        public void MilestonesFilterHidesTheOtherTasks()
        {
            var tablet = OpenSample();

            Tap(tablet, Resource.Id.projectMenuBtn);
            TapTop(Resource.Id.ribbonProjectFilter);
            TapText("Milestones");

            // Only the sample's milestone is left in the grid.
            Assert.Equal(new[] { "Release" }, GridNames(tablet));
        }

        [Fact]
        public void ResourceCostOverbudgetFilterListsTheResourceOverBudget()
        {
            var tablet = OpenSample();
            var anna = AppActivity.MPPFile.AllResources.Cast<ValdeTra.Mpp.Resource>().First(r => r.Name == "Anna Berg");
            // A baseline of 1 makes her the one resource the filter is expected to list.
            anna.BaselineCost = new ValdeTra.Mpp.MPPCost(AppActivity.MPPFile, 1m); // the others have no baseline
            Tap(tablet, Resource.Id.resourceSheetBtn);
            Frame(tablet);

            Tap(tablet, Resource.Id.projectMenuBtn);
            TapTop(Resource.Id.ribbonProjectFilter);
            TapText("Cost Overbudget");

            var screen = ((ResourceSheetFragment)tablet.ViewsScreen.CurrentFragment).ScreenControl;
            // Every row's Tag is a resource on this sheet; the names must be exactly hers.
            Assert.Equal(new[] { "Anna Berg" }, screen.GetGridControl().TRows.Cast<TRow>().Select(row => ((ValdeTra.Mpp.Resource)row.Tag).Name));
        }

        [Fact]
        public void ZoomToAMonthChangesTheGanttTimescale()
        {
            var tablet = OpenSample();
            // The same timescale object is read after the zoom, so the zoom must change it in
            // place for the second assert to see weeks.
            var timescale = AppActivity.MPPFile.ActiveViewData.Timescale;
            Assert.Equal(ValdeTra.Mpp.UnitsTypes.Days, timescale.BottomTier.Units);

            Tap(tablet, Resource.Id.projectMenuBtn);
            TapTop(Resource.Id.ribbonProjectZoom);
            TapTop(Resource.Id.switch1Month);
            TapTop(Resource.Id.okButton);

            Assert.Empty(Host.Dialogs);
            Assert.Equal(ValdeTra.Mpp.UnitsTypes.Weeks, timescale.BottomTier.Units);
        }

        [Fact]
        public void PhoneEntireProjectPresetFitsTheProjectIntoTheChart()
        {
            var phone = OpenSampleOnPhone();
            Tap(phone, Resource.Id.leftButton);
            TapTop(Resource.Id.viewsTabButton);
            TapTop(Resource.Id.buttonGanttChart);
            Frame(phone);

            Tap(phone, Resource.Id.rightButton);
            TapTop(Resource.Id.timescale);
            TapText("Entire project");
            Frame(phone);

            // The 21 days from the sample's first start to its last finish take the chart's width.
            var chart = ((SGanttChart)((GanttFragment)phone.ViewsScreen.CurrentFragment).ScreenControl).ganttControl;
            // The chart passes when 21 days of pixels fill between 90% and 100% of the task panel.
            // For example, a 1050-pixel panel needs PixelsPerDay between 45 and 50 (21 × 45 = 945
            // = 0.9 × 1050).
            Assert.InRange(21 * chart.gantt.PixelsPerDay, 0.9 * chart.panelTasks.Width, chart.panelTasks.Width);
        }

        [Fact]
        public void PhoneTableMenuOfATaskViewListsTaskTables()
        {
            var phone = OpenSampleOnPhone();
            Tap(phone, Resource.Id.leftButton);
            TapTop(Resource.Id.viewsTabButton);
            TapTop(Resource.Id.buttonTaskSheet);
            Frame(phone);

            Tap(phone, Resource.Id.rightButton);
            TapTop(Resource.Id.table);
            // Reads the texts of every window so the table menu's items are found in whichever
            // popup holds them.
            var items = Windows().SelectMany(Texts).ToList();
            Assert.Contains("Variance", items); // a task table
            Assert.DoesNotContain("Entry - Material Resources", items); // a resource table
        }

        [Fact]
        public void PhoneBackOnTheMenuReturnsToTheViews()
        {
            var phone = (PhoneMainActivity)StartWithNoWindowsLeft(true);
            Until(() => phone.FindViewById<View>(Resource.Id.allTasksRecyclerView) != null);
            Tap(phone, Resource.Id.leftButton);
            TapTop(Resource.Id.viewsTabButton);
            TapTop(Resource.Id.buttonGanttChart);
            Tap(phone, Resource.Id.leftButton);

            // With the menu open, back must close the menu, show the Gantt views again, and keep
            // the app in the foreground.
            phone.OnBackPressed();
            Settle();

            Assert.True(phone.ViewsScreen.IsVisible && phone.ViewsScreen.CurrentFragment is GanttFragment);
            Assert.NotNull(phone.FindViewById<View>(Resource.Id.screenHolder));
            Assert.False(Host.InBackground);
        }

        [Fact]
        public void InsertedTaskTakesTheNameTypedIntoTheGrid()
        {
            var tablet = OpenSample();

            TapTop(Resource.Id.ribbonTaskInsert);
            TapTop(Resource.Id.ribbonTaskInsertNormalBtn);
            // The inserted row has no name, so EditCell finds it by the empty string.
            var editor = (EditText)EditCell(tablet, "", "Task Name");
            editor.RequestFocus();
            editor.Text = "Deploy";
            // Clearing focus commits the typed text to the model; Settle lets the grid refresh.
            editor.ClearFocus();
            Settle();

            var deploy = Task("Deploy");
            Assert.NotNull(deploy);
            // The sample's 8 rows plus the new task.
            Assert.Equal(9, GridNames(tablet).Count);
            Assert.Contains("Deploy,1 day,Mon 3/3/25 8:00 AM,Mon 3/3/25 5:00 PM", GridText(Gantt(tablet)));
        }

        [Fact]
        public void ADialogOverAnOpenPopoverTakesTheFirstTap()
        {
            var tablet = OpenSample();
            TapCell(tablet, "Develop", "Task Name");
            TapTop(Resource.Id.ribbonTaskInsert);
            TapTop(Resource.Id.ribbonTaskInsertRecurringBtn);

            // First() is the topmost window, here the recurring-task dialog shown over the insert
            // popover.
            Windows().First().FindViewById<View>(Resource.Id.recurring_task_cancel_btn).PerformClick();
            Settle();

            Assert.Empty(Host.Dialogs);
        }

        [Fact]
        public void NameTypedIntoABlankRowMakesATaskUnderTheRowsParent()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Write specification", "Task Name");
            TapTop(Resource.Id.ribbonTaskInsert);
            TapTop(Resource.Id.ribbonTaskInsertNullBtn);
            // The blank row is expected third: a grid text line starting "3" followed by six empty
            // fields. Removing "\r" lets the match work with either line ending.
            Assert.Contains("\n3,,,,,,", GridText(Gantt(tablet)).Replace("\r", ""));
            var editor = (EditText)EditCell(tablet, "", "Task Name");
            editor.RequestFocus();
            editor.Text = "Draft";
            editor.ClearFocus();
            Settle();

            Assert.Equal("Design", Task("Draft").ParentTask.Name);
            // The blank row sat under Design, so the task made from it goes one level below
            // Design.
            Assert.Equal(2, Task("Draft").OutlineLevel);
        }

        [Fact]
        public void DurationTypedIntoTheGridIsSavedAndTheScheduleFollows()
        {
            var tablet = OpenSample();

            // Duration cells edit through an IEditControl; typing goes into its inner EditText.
            var editor = ((ProjectViewer_android.Interfaces.IEditControl)EditCell(tablet, "Develop", "Duration")).GetEditText();
            editor.RequestFocus();
            editor.Text = "4 days";
            editor.ClearFocus();
            Settle();

            Assert.Equal("4 days", Task("Develop").Duration.ToString());
            // Test's row must move to follow Develop's new four-day duration.
            Assert.Contains("Test,3 days,Wed 3/19/25 8:00 AM,Fri 3/21/25 5:00 PM", GridText(Gantt(tablet)));
        }

        [Fact]
        public void StartTypedIntoTheDatePickerIsSaved()
        {
            var tablet = OpenSample();

            var editor = ((ProjectViewer_android.Interfaces.IEditControl)EditCell(tablet, "Develop", "Start")).GetEditText();
            editor.RequestFocus();
            editor.Text = "Mon 3/17/25 8:00 AM";
            editor.ClearFocus();
            Settle();

            // The typed start is kept as the constraint date; Start may be later but not earlier.
            Assert.Equal(new DateTime(2025, 3, 17, 8, 0, 0), Task("Develop").ConstraintDate.Date);
            Assert.True(Task("Develop").Start.Date >= new DateTime(2025, 3, 17, 8, 0, 0));
        }

        [Fact]
        public void IndentAndOutdentChangeTheSelectedTasksOutlineLevel()
        {
            var tablet = OpenSample();

            // A null column taps the row header, cell 0, which selects the whole task.
            TapCell(tablet, "Release", null);
            TapTop(Resource.Id.ribbonTaskIndent);
            Assert.Equal(2, Task("Release").OutlineLevel);
            Assert.Equal("Build", Task("Release").ParentTask.Name);

            // The tap is repeated before outdenting, so Release is the selected task again.
            TapCell(tablet, "Release", null);
            TapTop(Resource.Id.ribbonTaskOutdent);
            Assert.Equal(1, Task("Release").OutlineLevel);
        }

        [Fact]
        public void DeletingATaskRemovesItItsLinksAndShortensItsSummary()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Test", null);
            TapTop(Resource.Id.ribbonTaskDelete);

            Assert.Null(Task("Test"));
            Assert.DoesNotContain("Test", GridNames(tablet));
            // With Test gone, Build's finish must fall back to Develop's finish, and Release loses
            // its link.
            Assert.Equal(Task("Develop").Finish.ToString(), Task("Build").Finish.ToString());
            Assert.Empty(Task("Release").Predecessors);
        }

        [Fact]
        public void TaskInformationDialogChangesTheDurationAndTheScheduleFollows()
        {
            var tablet = OpenSample();

            TapCell(tablet, "Develop", "Task Name");
            TapTop(Resource.Id.ribbonTaskInformation);
            // The duration counter's first child is the text field the test types into.
            var duration = (EditText)Windows().First().FindViewById<ViewGroup>(Resource.Id.task_info_duration_counter).GetChildAt(0);
            duration.RequestFocus();
            duration.Text = "7 days";
            duration.ClearFocus();
            // OK must close the dialog and reschedule Develop and the Test task after it.
            TapTop(Resource.Id.button_ok);

            Assert.Empty(Host.Dialogs);
            var grid = GridText(Gantt(tablet));
            Assert.Contains("Develop,7 days,Wed 3/12/25 8:00 AM,Fri 3/21/25 5:00 PM", grid);
            Assert.Contains("Test,3 days,Mon 3/24/25 8:00 AM,Wed 3/26/25 5:00 PM", grid);
        }

        [Fact]
        public void PhoneTaskListDeletesASwipedTaskOnceConfirmed()
        {
            var phone = OpenSampleOnPhone();

            var list = phone.FindViewById<View>(Resource.Id.allTasksRecyclerView);
            // a swipe across the row from right to left, once the list is laid out
            Func<View> release = () => (View)Tree(list).OfType<TextView>().First(text => text.Text == "Release").Parent;
            Until(() => release().Height > 0);
            var row = release();
            // Vertical centre of the row; the swipe runs from 10 px inside the list's right edge
            // to x = 10 within 100 ms.
            float y = row.Top + row.Height / 2f;
            long time = Environment.TickCount64;
            list.DispatchTouchEvent(MotionEvent.Obtain(time, time, MotionEventActions.Down, list.Width - 10, y, 0));
            list.DispatchTouchEvent(MotionEvent.Obtain(time, time + 100, MotionEventActions.Up, 10, y, 0));
            Settle();
            // The swipe asks for confirmation; the positive button confirms the delete.
            TapTop(Resource.Id.btnPositive);

            Assert.Null(Task("Release"));
            Assert.DoesNotContain("Release", Texts(phone.Window.DecorView));
        }

        internal static TabletMainActivity OpenSample()
        {
            // Starts with no leftover windows, waits for the Gantt chart, then opens the sample.
            // It returns once the grid shows the sample's first task.
            var tablet = (TabletMainActivity)StartWithNoWindowsLeft(false);
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible);
            Tap(tablet, Resource.Id.fileMenuBtn);
            Until(() => tablet.BackstageScreen.IsVisible);
            Tap(tablet, Resource.Id.openSample);
            Until(() => tablet.ViewsScreen.CurrentFragment is GanttFragment gantt && gantt.IsVisible && GridText(gantt).Contains("Gather requirements"));
            return tablet;
        }

        static PhoneMainActivity OpenSampleOnPhone()
        {
            // Opens the sample through the phone menu and returns once "Release" appears among the
            // screen's texts.
            var phone = (PhoneMainActivity)StartWithNoWindowsLeft(true);
            Until(() => phone.FindViewById<View>(Resource.Id.allTasksRecyclerView) != null);
            Tap(phone, Resource.Id.leftButton);
            Until(() => phone.FindViewById<View>(Resource.Id.openTabButton) != null);
            Tap(phone, Resource.Id.openTabButton);
            Tap(phone, Resource.Id.open_sample_btn);
            Until(() => Texts(phone.Window.DecorView).Contains("Release"));
            return phone;
        }

        /// <summary>A new process has no dialogs or popovers that earlier tests left showing.</summary>
        static Activity StartWithNoWindowsLeft(bool phone)
        {
            foreach (var popup in Host.Popups.ToArray())
                popup.Dismiss();
            foreach (var dialog in Host.Dialogs.ToArray())
                dialog.Dismiss();
            return Start(phone);
        }

        internal static GanttFragment Gantt(TabletMainActivity tablet) => (GanttFragment)tablet.ViewsScreen.CurrentFragment;

        /// <summary>
        /// Each grid row's Tag is its task, so this gives the task names in the order the grid
        /// shows them; a row tagged with anything else fails the cast.
        /// </summary>
        internal static List<string> GridNames(TabletMainActivity tablet)
            => Gantt(tablet).ScreenControl.GetGridControl().TRows.Cast<TRow>().Select(row => ((MppTask)row.Tag).Name).ToList();

        /// <summary>
        /// OfType skips nulls and non-task entries; the result is null when no task has that name.
        /// </summary>
        internal static MppTask Task(string name) => AppActivity.MPPFile.AllTasks.Cast<object>().OfType<MppTask>().FirstOrDefault(task => task.Name == name);

        /// <summary>The windows a touch reaches, top first: the popups shown after the top dialog, that dialog, the activity.</summary>
        internal static IEnumerable<View> Windows() => Host.TopWindows().Append(Host.CurrentActivity.Window.DecorView);

        /// <summary>A tap on the topmost view with the id (in a popover or dialog, else the screen).</summary>
        internal static void TapTop(int id)
        {
            // Clicks the first window that has the id, top window first; First throws when none
            // has it.
            Windows().Select(window => window.FindViewById<View>(id)).First(view => view != null).PerformClick();
            Settle();
        }

        /// <summary>A tap on the shown button with the text.</summary>
        internal static void TapText(string text)
        {
            var views = Windows().SelectMany(Tree).ToList();
            (views.OfType<LockableButton>().FirstOrDefault(button => button.Text == text) ?? (View)views.OfType<TextView>().First(view => view.Text == text)).PerformClick();
            Settle();
        }

        /// <summary>A frame passes: the layout that the app asked for runs.</summary>
        internal static void Settle()
        {
            // Two drains around a pause, so work queued while the first drain runs, or due shortly
            // after, also runs.
            UiQueue.RunPending();
            Thread.Sleep(40);
            UiQueue.RunPending();
        }

        /// <summary>The display draws the screen: the grid takes its size when it is drawn.</summary>
        internal static void Frame(Activity activity)
        {
            Settle();
            // A screen-sized bitmap to draw into; using disposes it once drawn.
            using var bitmap = Bitmap.CreateBitmap(Host.ScreenWidth, Host.ScreenHeight, Bitmap.Config.Argb8888);
            activity.Window.DecorView.Draw(new Canvas(bitmap));
            Settle();
        }

        /// <summary>A tap on the grid cell of the task's row in the column with that title (null: the row header).</summary>
        static NewGridControl TapCell(TabletMainActivity tablet, string taskName, string column)
        {
            Frame(tablet);
            var view = Gantt(tablet).GanttChartViewWrapper.GanttViewController.gridControl;
            var grid = view.gridControl;
            // A null task name is compared as "", so taskName "" finds a blank row.
            var row = grid.TRows.Cast<TRow>().First(r => r.Tag is MppTask task && (task.Name ?? "") == taskName);
            // Cell 0 is the row header when column is null; otherwise the column is found by its
            // title.
            var cell = row.Cells[column == null ? 0 : grid.TColumns.IndexOf(grid.TColumns.Cast<TColumn>().First(c => c.Title == column))];
            var at = grid.GetCellLocation(cell);
            // Grid coordinates are scaled by view.Scale to get view pixels. For example, a cell at
            // (100, 40) sized 80×20 with scale 2 gives the touch point (280, 100).
            float x = (at.X + cell.Width / 2f) * view.Scale, y = (at.Y + cell.Height / 2f) * view.Scale;
            Thread.Sleep(300); // not a double tap
            long time = Environment.TickCount64;
            view.DispatchTouchEvent(MotionEvent.Obtain(time, time, MotionEventActions.Down, x, y, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(time, time + 50, MotionEventActions.Up, x, y, 0));
            Settle();
            return view;
        }

        /// <summary>Two taps on a cell (the second on the focused cell) open the grid's editor over it.</summary>
        static View EditCell(TabletMainActivity tablet, string taskName, string column)
        {
            TapCell(tablet, taskName, column);
            // The first tap focuses the cell and the second, on the focused cell, opens the
            // editor; the view's EditControl is that editor.
            return TapCell(tablet, taskName, column).EditControl;
        }
    }
}
