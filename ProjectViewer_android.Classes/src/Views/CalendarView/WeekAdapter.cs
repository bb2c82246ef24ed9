/*
 * Lays out a project's tasks as bars on a scrolling list of week rows, one row per adapter
 * position. The constructor picks the working calendar and runs Init. Init aligns the project span
 * to whole weeks, splits each task into per-week segments with a fixed row through Gen and
 * GetSubRow, and sizes the scroll range and the day cells from the calendar view's width. Adapter
 * positions count weeks from minDate, while the segment table counts weeks from startDate, so
 * binding turns a position into a date and back through GetWeek. Binding hides the pooled task
 * views of a recycled row, draws that week's segments, then restores day and task selection from
 * selectedDay and selectedTask, which the click handlers update.
 */
using System;
using System.Globalization;
using Java.Util;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using AndroidX.Core.Content;

using Velvario;

using Object = Java.Lang.Object;
using Path = Android.Graphics.Path;
using Rect = Android.Graphics.Rect;
using ArrayList = ValdeTra.Support.Collections.ArrayList;
using ProjectViewer_android.Classes.Views.CalendarDayHeaderWrapper;
using ProjectViewer_android.Classes.AndroidHelper;
using Android.Views;
using Android.Widget;
using ValdeTra;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;

namespace ProjectViewer_android.Classes.Views.CalendarView
{
    public class WeekAdapter : RecyclerView.Adapter
    {
        private CalendarView calendarView;
        private LinearLayout selectedDayView;
        /// <summary>
        /// Date of the last tapped day cell; binding selects the cell whose date equals it exactly,
        /// so recycled rows keep the selection.
        /// </summary>
        private DateTime selectedDay;
        private MPPFile mFile;
        private MPXCalendar mpxCalendar;
        private CultureInfo culture;
        private int mSelectedID = -1;
        private Task selectedTask;
        /// <summary>
        /// Segment lists indexed by weeks since startDate; the entry for a week with no segments
        /// stays null.
        /// </summary>
        private ArrayList[] weekTasks;
        /// <summary>
        /// Rows of occupied intervals for GetSubRow, in days since startDate, so a task keeps one
        /// row across all its weeks.
        /// </summary>
        private ArrayList order;
        /// <summary>
        /// True when the chosen calendar equals a newly built MPXCalendar; GetDistance then maps
        /// hours onto an eight-hour working day.
        /// </summary>
        internal bool hoursAsStandard;

        /// <summary>
        /// Built once by SetMoreTaskImagePath; this class only exposes it and its paint.
        /// </summary>
        public Path MoreTaskButtonPath { get; set; }
        public Paint MoreTaskButtonPaint { get; set; }

        public int SelectedID
        {
            get { return mSelectedID; }
            set { mSelectedID = value; }
        }

        /// <summary>
        /// Number of adapter positions, the weeks from minDate to maxDate; set by Init.
        /// </summary>
        public int TotalWeeks { get; set; }

        /// <summary>
        /// Weeks the project itself spans, from startDate to finishDate rounded up; set by Init.
        /// </summary>
        public int TotalProjectWeeks { get; set; }

        /// <summary>
        /// Largest number of segments that fit on screen in any single week; each WeekViewHolder
        /// gets this many pooled task views.
        /// </summary>
        public int MaxTasksPerWeek { get; set; }

        public Task SelectedTask
        {
            get { return selectedTask; }
            set
            {
                selectedTask = value;
                {
                    // Mirrors the choice into the activity-wide selection as well.
                    AppActivity.appActivity.SelectedTaskOrResource = value;
                }

            }
        }

        private DateTime startDate;
        private DateTime finishDate;
        private int weeks;
        private DateTime minDate;
        private DateTime maxDate;
        /// <summary>
        /// Row height: one seventh of the view width scaled by the zoom factor; it also decides how
        /// many segment rows fit.
        /// </summary>
        public int dayHeight;
        /// <summary>
        /// Whole pixels per day; a segment's Start and Duration in days are multiplied by it.
        /// </summary>
        public int dayWidth;
        /// <summary>
        /// Calendar view width in px when Init ran; used as the width of each week row.
        /// </summary>
        private int side;
        private bool isRendered;

        public WeekAdapter(CalendarView calendarView, MPPFile mPPFile)
        {
            mFile = mPPFile;
            this.calendarView = calendarView;

            // -1 means no calendar was chosen, so the project calendar is used.
            if (CalendarView.SelectedCalendar == -1)
            {
                mpxCalendar = mFile.GetProjectCalendar();
            }
            else
            {
                mpxCalendar = mFile.getCalendarByUniqueID(CalendarView.SelectedCalendar);
            }

            // Day headers are formatted with the device's default language.
            string language = Locale.Default.Language;
            culture = new CultureInfo(language);
            Init();
            SetMoreTaskImagePath();
        }

        protected WeekAdapter(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.calendar_week, parent, false);

            // Set the view's size, margins, paddings and layout parameters
            WeekViewHolder vh = new WeekViewHolder(calendarView, v, dayHeight, side, MaxTasksPerWeek);
            return vh;
        }

        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            WeekViewHolder vh = holder as WeekViewHolder;

            // Seven consecutive dates starting at minDate plus seven days per position.
            DateTime[] weekDays = GetWeekDays(position);

            // Child 0 of the wrapper holds one column per day; each column's header and content
            // are refreshed because the holder may have shown another week.
            for (int i = 0, max = ((ViewGroup)((LinearLayout)vh.Wrapper.GetChildAt(0))).ChildCount; i < max; i++)
            {
                // The first of a month shows the month abbreviation before the day number; other
                // days show only the two-digit day.
                vh.DayHeader[i].Day.Text = weekDays[i].ToString(GetDayFormat(weekDays[i]), culture);
                vh.DayHeader[i].Day.Date = weekDays[i];
                vh.DayHeader[i].Calendar = calendarView;
                vh.DayHeader[i].MpxCalendar = mpxCalendar;
                // Cleared here; DrawTasks sets it again for days whose segments don't fit.
                vh.DayHeader[i].SurplusTasks.IsSurplusTasks = false;

                vh.DayContent[i].Calendar = calendarView;
                vh.DayContent[i].MpxCalendar = mpxCalendar;

                // Days the chosen calendar marks as non-working get the grey background.
                if (WorkingDay(vh.DayHeader[i].Day.Date))
                {
                    vh.DayContent[i].SetBackgroundColor(Color.White);
                }
                else
                {
                    vh.DayContent[i].SetBackgroundColor(Color.WhiteSmoke);
                }
            }


            // Children after index 0 are the pooled task views; hiding them all first stops a
            // recycled row from showing the previous week's bars.
            for (int i = 1, max = vh.Wrapper.ChildCount; i < max; i++)
            {
                vh.Wrapper.GetChildAt(i).Visibility = ViewStates.Gone;
            }

            // DrawTasks maps the week's first date back to an index into weekTasks.
            DrawTasks(vh, weekDays[0]);


            // The title follows the first visible row, not the one being bound, and uses the last
            // day of that week, so a week that crosses into a new month shows the new month.
            int week = ((LinearLayoutManager)calendarView.CalendarLayoutManager).FindFirstVisibleItemPosition();

            if (week != -1)
            {
                calendarView.MonthAndYear.Text = GetWeekDay(week, 6).ToString("MMMM yyyy");
            }

            for (int i = 0, max = ((ViewGroup)((LinearLayout)vh.Wrapper.GetChildAt(0))).ChildCount; i < max; i++)
            {
                // A day cell is selected only when its date equals selectedDay exactly, time part
                // included.
                if (DateTime.Compare(((ICalendarDay)((ViewGroup)((LinearLayout)(((ViewGroup)vh.Wrapper.GetChildAt(0)).GetChildAt(i))).GetChildAt(0))).GetDate(), selectedDay) != 0)
                {
                    ((LinearLayout)(((ViewGroup)vh.Wrapper.GetChildAt(0)).GetChildAt(i))).Selected = false;
                }
                else
                {
                    ((LinearLayout)(((ViewGroup)vh.Wrapper.GetChildAt(0)).GetChildAt(i))).Selected = true;
                }
            }


            // Same week index as DrawTasks used; selection is applied only when that index lies
            // inside weekTasks and a task is selected.
            int j = GetWeek(minDate.AddDays(7 * position));
            if (j >= 0 && j < weekTasks.Length && selectedTask != null)
            {
                for (int i = 1, max = (vh.Wrapper).ChildCount; i < max; i++)
                {
                    // Hidden views are skipped; they may still hold a task from an earlier bind.
                    if (vh.Wrapper.GetChildAt(i).Visibility != ViewStates.Gone)
                    {
                        if (((CalendarTaskTextView)vh.Wrapper.GetChildAt(i)).Task == selectedTask)
                        {

                            vh.Wrapper.GetChildAt(i).Selected = true;
                        }
                        else
                        {
                            vh.Wrapper.GetChildAt(i).Selected = false;
                        }
                    }
                }
            }
        }


        public override int ItemCount => TotalWeeks;




        /// <summary>
        /// Tap handler for a day column: moves the selected state from the previous column to this
        /// one and records the date of the column's header.
        /// </summary>
        public void SelectDayClick(object sender, EventArgs args)
        {
            if (selectedDayView != null)
            {
                ((LinearLayout)selectedDayView).Selected = false;
            }

            selectedDayView = (LinearLayout)sender;
            ((LinearLayout)selectedDayView).Selected = true;
            selectedDay = ((ICalendarDay)((ViewGroup)((LinearLayout)sender).GetChildAt(0))).GetDate();

        }

        /// <summary>
        /// Tap handler for a task bar: stores its task, then updates only the rows on screen; other
        /// rows pick up the selection when they are bound.
        /// </summary>
        public void SelectTaskClick(object sender, EventArgs args)
        {
            SelectedTask = ((CalendarTaskTextView)sender).Task;

            int indexFirst = ((LinearLayoutManager)calendarView.CalendarLayoutManager).FindFirstVisibleItemPosition();
            int indexLast = ((LinearLayoutManager)calendarView.CalendarLayoutManager).FindLastVisibleItemPosition();

            for (int i = indexFirst; i <= indexLast; i++)
            {
                // Each view in the visible range is a week row whose children after index 0 are
                // task views.
                FrameLayout viewHolder = (FrameLayout)calendarView.CalendarLayoutManager.FindViewByPosition(i);
                for (int k = 1, max = ((ViewGroup)viewHolder).ChildCount; k < max; k++)
                {
                    if (((ViewGroup)viewHolder).GetChildAt(k).Visibility != ViewStates.Gone)
                    {
                        if (((CalendarTaskTextView)((ViewGroup)viewHolder).GetChildAt(k)).Task == selectedTask)
                        {
                            ((ViewGroup)viewHolder).GetChildAt(k).Selected = true;
                        }
                        else
                        {
                            ((ViewGroup)viewHolder).GetChildAt(k).Selected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once from the constructor, and the order matters: Gen and GetWeek need the
        /// week-aligned startDate and the sized weekTasks array, and GetMaxTasksPerWeek needs both
        /// weekTasks and dayHeight.
        /// </summary>
        private void Init()
        {
            startDate = mFile.EarliestStart;
            finishDate = mFile.ProjectHeader.FinishDate;
            MPXCalendar hc = new MPXCalendar();
            if (mpxCalendar != null && mpxCalendar.SameCalendar(hc))
            {
                hoursAsStandard = true;
            }
            // Dates within 100 years of the DateTime limits are treated as unset and replaced by
            // today.
            if (startDate.CompareTo(DateTime.MinValue.AddYears(100)) <= 0 || finishDate.CompareTo(DateTime.MinValue.AddYears(100)) <= 0 || startDate.CompareTo(DateTime.MaxValue.AddYears(-100)) >= 0 || finishDate.CompareTo(DateTime.MaxValue.AddYears(-100)) >= 0)
            {
                startDate = DateTime.Today;
                finishDate = startDate;
            }
            // Task dates can lie outside the project header dates, so the span is widened before
            // it is aligned to weeks.
            RecalculateStartFinish();
            // Moves back to the first day of its week, then drops the time so that day differences
            // are whole days.
            startDate = startDate.AddDays(-1 * ShiftedDayOfWeek(startDate));
            startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, 0);
            // Moves forward to the last day of its week. Example: a finish 10 days after a
            // week-aligned start has shift 3, so it moves to day 13, and weeks = 13 / 7 + 1 = 2.
            finishDate = finishDate.AddDays(-1 * ShiftedDayOfWeek(finishDate) + 6);
            weeks = finishDate.Subtract(startDate).Days / 7 + 1;
            weekTasks = new ArrayList[weeks];
            order = new ArrayList();
            ArrayList tasks = mFile.ActiveViewData.AllTasks;
            Gen(tasks);
            mSelectedID = -1;

            // Printing limits the rows to the project plus one year; on screen the range is padded
            // 100 years each way so the user can scroll far from the project.
            if (calendarView.ForPrint)
            {
                minDate = startDate;
                maxDate = finishDate.AddYears(1);
            }
            else
            {
                minDate = startDate.AddYears(-100);
                maxDate = finishDate.AddYears(100);
            }
            // Both ends are aligned to the week start so that each position begins on the
            // project's week start day.
            minDate = minDate.AddDays(-1 * ShiftedDayOfWeek(minDate));
            maxDate = maxDate.AddDays(-1 * ShiftedDayOfWeek(maxDate));
            // Example: startDate on day 0 and finishDate on day 13 give ceil(13 / 7.0) = 2 weeks.
            TotalProjectWeeks = (int)Math.Ceiling(finishDate.Subtract(startDate).Days / 7.0d);
            TotalWeeks = (int)Math.Ceiling(maxDate.Subtract(minDate).Days / 7.0d);
            // Opens on the week that holds startDate; startDate and minDate are both week starts
            // at midnight, so their difference is a whole number of weeks.
            calendarView.CalendarLayoutManager.ScrollToPosition(startDate.Subtract(minDate).Days / 7);
            _ = calendarView.Resources.DisplayMetrics;
            // Width is read at this moment; a view that has not been laid out yet reports 0.
            side = calendarView.Width;
            // Example: a width of 700 px gives dayWidth 100 and, at zoom 1.5, dayHeight 150.
            dayHeight = (int)((side / 7) * AppActivity.zoomScale);
            dayWidth = (int)(side / 7);

            // Needs both dayHeight and the filled weekTasks, so it comes last.
            MaxTasksPerWeek = GetMaxTasksPerWeek();
        }

        private DateTime[] GetWeekDays(int week)
        {
            DateTime[] weekDays = new DateTime[7];
            for (int i = 0; i < 7; i++)
            {
                weekDays[i] = minDate.AddDays(7 * week + i);
            }

            return weekDays;
        }

        /// <summary>
        /// Date of day 0 to 6 within adapter position week, counted from minDate, not startDate.
        /// </summary>
        public DateTime GetWeekDay(int week, int day)
        {
            return minDate.AddDays(7 * week + day);
        }

        private string GetDayFormat(DateTime day)
        {
            string dayFormat = "dd";
            if (day.Day == 1)
            {
                dayFormat = "MMM dd";
            }
            return dayFormat;
        }

        private bool WorkingDay(DateTime date)
        {
            return mpxCalendar.isWorkingDate(date);
        }

        /**
		 * Widens startDate and finishDate so that all tasks fit in.
		 */
        private void RecalculateStartFinish()
        {
            ArrayList al = mFile.ActiveViewData.AllTasks;
            for (int i = 0; i < (al.Count); i++)
            {
                // Compares full ticks but stores only the date part, so startDate moves to
                // midnight of the earliest task start and finishDate to midnight of the latest
                // finish day.
                if (startDate.Ticks > (((Task)al[i]).Start.Ticks))
                {
                    startDate = (((Task)al[i]).Start.Date);
                }
                if (finishDate.Ticks < (((Task)al[i]).Finish.Ticks))
                {
                    finishDate = (((Task)al[i]).Finish.Date);
                }
            }
        }

        /// <summary>
        /// Builds the paint and a closed polygon for the more-tasks marker; the seven dp points
        /// trace a down-pointing arrow, a stem from x 12 to 18 above a head from x 6 to 24 whose
        /// tip is at (15, 16).
        /// </summary>
        private void SetMoreTaskImagePath()
        {
            MoreTaskButtonPaint = new Paint();
            MoreTaskButtonPaint.Color = Color.Black;
            MoreTaskButtonPaint.SetStyle(Paint.Style.Fill);
            MoreTaskButtonPaint.TextSize = Classes.AndroidHelper.Convertor.SpToPx(18);
            MoreTaskButtonPaint.AntiAlias = true;

            int y1 = Classes.AndroidHelper.Convertor.DpToPx(4);
            int y2 = Classes.AndroidHelper.Convertor.DpToPx(10);
            int x1 = Classes.AndroidHelper.Convertor.DpToPx(12);
            int x2 = Classes.AndroidHelper.Convertor.DpToPx(18);
            int[] xPoints = {x1, x2, x2, Classes.AndroidHelper.Convertor.DpToPx(24),
				Classes.AndroidHelper.Convertor.DpToPx(15), Classes.AndroidHelper.Convertor.DpToPx(6), x1};

            int[] yPoints = {y1, y1, y2, y2, Classes.AndroidHelper.Convertor.DpToPx(16), y2, y2};

            MoreTaskButtonPath = new Path();
            MoreTaskButtonPath.MoveTo(xPoints[0], yPoints[0]);
            for (int i = 1; i < xPoints.Length; i++)
            {
                MoreTaskButtonPath.LineTo(xPoints[i], yPoints[i]);
            }

            // Closes the outline back at the first point.
            MoreTaskButtonPath.LineTo(xPoints[0], yPoints[0]);
        }

        /// <summary>
        /// Days from the project's week start day to date, 0 to 6; adding 7 before the modulo keeps
        /// the result non-negative. Example: a day value of 3 with a week start value of 1 gives (3
        /// + 6) % 7 = 2.
        /// </summary>
        private int ShiftedDayOfWeek(DateTime date)
        {
            return ((int)(date.DayOfWeek) + (7 - (int)(mFile.ProjectHeader.WeekStartDay))) % 7;
        }

        /**
		 * Computes the position and the length of every task in the calendar.
		 * Position is the row of the week in which the task is drawn.
		 * Length is computed from the dates of the task.
		 */
        private void Gen(ArrayList Tasks)
        {

            // Tasks are placed in list order, so earlier tasks claim the lower rows first.
            foreach (Task mpptask in Tasks)
            {
                // Summary tasks are skipped, except the project summary (UniqueID 0) when the
                // header asks for it to be shown.
                if (!(mpptask.Summary.Bool) || ((mpptask.UniqueID == 0) && mFile.ProjectHeader.ShowProjectSummaryTask))
                {

                    if (!(mpptask.IsNull))
                    {
                        CTask task = new CTask();
                        task.MPPTask = mpptask;
                        // The week index counts from startDate; a start before startDate gives -1,
                        // and the range check then drops the task.
                        int week = GetWeek(task.MPPTask.Start.Date);
                        DateTime weekStart = GetWeekStart(week);
                        if (week >= 0 && week < (weekTasks.Length))
                        {
                            task.ID = mpptask.ID;
                            TaskType type;
                            if (mpptask.UniqueID == 0)
                                type = TaskType.ProjectSummary;
                            else if (mpptask.Milestone.Bool)
                                type = TaskType.Milestone;
                            else
                                type = TaskType.Normal;
                            task.Type = type;
                            // A milestone fills its whole start day: Start is whole days from the
                            // week start and Finish is one day later.
                            if (task.MPPTask.Milestone.Bool)
                            {
                                task.Start = (task.MPPTask.Start.Date.Subtract(weekStart).Days);
                                task.Duration = 1.0;
                                task.Finish = (task.Start + task.Duration);
                            }
                            else
                            {
                                // Other tasks use fractional days from the week start, so Finish
                                // can exceed 7 when the task runs into later weeks, while Duration
                                // is clipped to the end of this week.
                                task.Start = (GetDistance(weekStart, task.MPPTask.Start));
                                task.Finish = (GetDistance(weekStart, task.MPPTask.Finish));
                                // Example: Start 5.0 and Finish 16.5 give Duration 7 - 5 = 2.
                                task.Duration = ((task.Finish <= 7.0) ? task.Finish : 7.0) - task.Start;
                            }
                            // The row is reserved over the whole span, so the continuation
                            // segments below reuse it without clashing.
                            task.SubRow = (GetSubRow(task.Start, task.Finish, week, task.ID));
                            if (weekTasks[week] == null)
                            {
                                weekTasks[week] = (new ArrayList());
                            }
                            weekTasks[week].Add(task);
                            double finish;
                            // Adds one segment per further week, each starting at day 0 with
                            // Finish reduced by 7. Continuing the example, Finish 16.5 yields a
                            // segment with Finish 9.5 and Duration 7 in the next week and one with
                            // Finish 2.5 and Duration 2.5 after it; the loop stops at -4.5.
                            for (finish = (task.Finish - 7.0); finish > 0.0; finish -= 7.0)
                            {
                                CTask task2 = new CTask();
                                week++;
                                if (weekTasks[week] == null)
                                {
                                    weekTasks[week] = (new ArrayList());
                                }
                                task2.MPPTask = (task.MPPTask);
                                task2.Start = (0.0);
                                task2.Finish = (finish);
                                task2.Duration = ((task2.Finish <= 7.0) ? task2.Finish : 7.0) - task2.Start;
                                task2.SubRow = (task.SubRow);
                                task2.Type = (task.Type);
                                task2.Splits = (task.Splits);
                                task2.ID = (task.ID);
                                weekTasks[week].Add(task2);
                            }
                        }
                    }
                }
            }
        }

        /**
        * Returns number of weeks since start.
        */
        private int GetWeek(DateTime date)
        {
            // Whole weeks by truncation: day 13 gives 1 and day 14 gives 2.
            if (date < startDate)
                return -1;
            return date.Subtract(startDate).Days / 7;
        }

        /**
        * Returns start date of chosen week.
        */
        private DateTime GetWeekStart(int week)
        {
            DateTime weekStart = startDate.AddDays(week * 7);
            weekStart = new DateTime(weekStart.Year, weekStart.Month, weekStart.Day, 0, 0, 0, 0);
            return weekStart;
        }

        /**
        * Returns the first row in which the task overlaps no other task.
        */
        private int GetSubRow(double Start, double Finish, int Week, int ID)
        {
            int result = -1;
            int rowCounter = 0;
            // Week-relative days are turned into days since startDate so that intervals from
            // different weeks can be compared.
            double start = Start + Week * 7;
            double finish = Finish + Week * 7;
            // order holds one list per row; rows are tried from 0 upward, and the first with no
            // overlap wins.
            foreach (ArrayList al in order)
            {
                bool addB = true;
                foreach (SR sr in al)
                {
                    // Intervals that only touch do not overlap: a row holding 3 to 10 accepts 10
                    // to 12.
                    if (!((start >= sr.Finish) || (finish <= sr.Start)))
                    {
                        addB = false;
                    }
                }
                if (addB)
                {
                    SR temp = new SR();
                    temp.Start = start;
                    temp.Finish = finish;
                    temp.SubRow = rowCounter;
                    temp.ID = ID;
                    al.Add(temp);
                    result = rowCounter;
                    break;
                }
                rowCounter++;
            }
            // No row had room, so a new row is appended, and its index, equal to the number of
            // rows checked, is returned.
            if (result == (-1))
            {
                ArrayList temp = new ArrayList();
                SR sr = new SR();
                sr.Start = start;
                sr.Finish = finish;
                sr.SubRow = rowCounter;
                sr.ID = ID;
                temp.Add(sr);
                order.Add(temp);
                result = rowCounter;
            }
            return result;
        }

        /**
		 * Computes the days from start to date, plus the part of the day given by the hour.
		 */
        private double GetDistance(DateTime start, DateTime date)
        {
            // Whole elapsed days, truncated, between the midnight week start and date.
            double result = date.Subtract(start).Days;

            // With a non-standard calendar the hour is added as a fraction of 24, and only if the
            // calendar's entry for that weekday is positive; a null calendar takes the standard
            // branch.
            if (mpxCalendar != null && !hoursAsStandard)
            {
                int dayOfWeek = (int)(date.DayOfWeek);

                if (mpxCalendar.Days[dayOfWeek] > 0)
                {
                    result += (date.Hour / 24.0D);
                }
            }
            else
            {
                // Standard branch: counts worked hours in two 4-hour blocks starting at 8 and 13,
                // out of 8, and ignores minutes. Example: hour 15 gives min(7, 4) = 4 plus 15 - 13
                // = 2, so 6 / 8 = 0.75; hour 17 or later gives a full day.
                double diff = date.Hour - 8;

                diff = (diff < 4) ? ((diff > 0) ? diff : 0) : 4;

                diff += (date.Hour - 13 < 4) ? ((date.Hour - 13 > 0) ? date.Hour - 13 : 0) : 4;

                result += (diff / 8.0D);
            }

            return result;
        }

        private int GetMaxTasksPerWeek()
        {
            int maxTask;

            {
                int maxTasks = 0;

                // Rows that fit below the 22 dp day header at 21 dp each. Example: dayHeight 150
                // px where 1 dp is 1 px gives (150 - 22) / 21 = 6.
                maxTask = (dayHeight - Convertor.DpToPx(22)) / Convertor.DpToPx(21);
                for (int i = 0; i < (weekTasks.Length); i++)
                {
                    if (weekTasks[i] != null)
                    {
                        int tasks = 0;
                        // Counts only the segments whose row fits, so the result is the most bars
                        // any week shows, not the number of rows.
                        foreach (CTask t in weekTasks[i])
                        {
                            if (t.SubRow < maxTask)
                            {
                                tasks++;
                            }
                        }
                        if (tasks > maxTasks)
                        {
                            maxTasks = tasks;
                        }
                    }
                }
                // The per-row capacity is replaced by that count, which sizes the view pool of
                // every holder.
                maxTask = maxTasks;
            }

            return maxTask;
        }

        /**
		 * Places the tasks of the week in the week row
		 * and marks the days that have tasks which don't fit.
		 */
        private void DrawTasks(WeekViewHolder vh, DateTime date)
        {

            // date is the first day of an adapter week; GetWeek turns it into the weekTasks index,
            // and weeks outside the project draw nothing.
            int week = GetWeek(date);
            bool[] surplus = new bool[7];
            // Same capacity formula as GetMaxTasksPerWeek, so with the same dayHeight the bars
            // drawn in a week do not exceed the pool size computed there.
            int maxTasks = (dayHeight - Convertor.DpToPx(22)) / Convertor.DpToPx(21);
            if (week >= 0 && week < (weekTasks.Length) && weekTasks[week] != null)
            {
                int viewCounter = 0;
                foreach (CTask task in weekTasks[week])
                {
                    if (task.SubRow < maxTasks)
                    {
                        // Example: with dayWidth 100, a segment with Start 5.0 and Duration 2 sits
                        // at x 500 and is 200 px wide.
                        int left = (int)(dayWidth * task.Start);
                        // Row 0 sits 22 dp down, just below the day header, and each further row
                        // adds 21 dp for a 20 dp bar.
                        int top = Convertor.DpToPx(22) + task.SubRow * Convertor.DpToPx(21);
                        int width = (int)(dayWidth * task.Duration);
                        string name = task.MPPTask.Name;

                        // Pooled views are handed out in segment order; views left over stay
                        // hidden from the bind's earlier pass.
                        CalendarTaskTextView viewTask = vh.Tasks[viewCounter++];
                        viewTask.Task = task.MPPTask;
                        viewTask.Calendar = calendarView;
                        viewTask.Gravity = GravityFlags.Center;
                        viewTask.Visibility = ViewStates.Visible;
                        viewTask.SetY(top);
                        viewTask.SetX(left);
                        // Summary and normal bars show the task duration after the name; milestone
                        // bars show only the name.
                        switch (task.Type)
                        {
                            case TaskType.ProjectSummary:
                                viewTask.SetTextColor(ContextCompat.GetColorStateList(calendarView.Context, Resource.Color.colorWhite));
                                viewTask.Type = TaskType.ProjectSummary;
                                viewTask.LayoutParameters.Width = width;
                                viewTask.LayoutParameters.Height = Convertor.DpToPx(20);
                                viewTask.Background = ContextCompat.GetDrawable(calendarView.Context, Resource.Drawable.task_project_summary);
                                viewTask.Text = name + ", " + task.MPPTask.Duration.ToString(AppActivity.lang);
                                break;
                            case TaskType.Milestone:
                                viewTask.SetTextColor(Color.White);
                                viewTask.Type = TaskType.Milestone;
                                viewTask.LayoutParameters.Width = width;
                                viewTask.LayoutParameters.Height = Convertor.DpToPx(20);
                                viewTask.Background = ContextCompat.GetDrawable(calendarView.Context, Resource.Drawable.task_milestone);
                                viewTask.Text = name;
                                break;
                            case TaskType.Normal:
                                viewTask.SetTextColor(Color.Black);
                                viewTask.Type = TaskType.Normal;
                                viewTask.LayoutParameters.Width = width;
                                viewTask.LayoutParameters.Height = Convertor.DpToPx(20);
                                viewTask.Background = ContextCompat.GetDrawable(calendarView.Context, Resource.Drawable.task_normal);
                                viewTask.Text = name + ", " + task.MPPTask.Duration.ToString(AppActivity.lang);
                                break;
                        }
                    }

                    // Segments that don't fit are added to the view's overflow list, and their
                    // days are flagged.
                    if (task.SubRow >= maxTasks)
                    {
                        calendarView.OverflowTasks.Add(task.MPPTask);
                        // Flags the days from floor(Start) to floor(Finish), capped at 6 because a
                        // continuation segment's Finish can exceed 7. Example: Start 0 and Finish
                        // 9.5 flag all seven days.
                        int start = (int)Math.Floor(task.Start);
                        int finish = (int)Math.Floor(task.Finish);
                        if (finish > 6)
                        {
                            finish = 6;
                        }
                        for (int i = start; i <= finish; i++)
                        {
                            surplus[i] = true;
                        }
                    }
                }
                for (int i = 0; i < 7; i++)
                {
                    if (surplus[i])
                    {
                        vh.DayHeader[i].SurplusTasks.IsSurplusTasks = true;
                    }
                }
            }
        }

        /// <summary>
        /// One week's piece of a task: Start and Finish in days from that week's start, Duration
        /// clipped to the week, and the row it is drawn in.
        /// </summary>
        private class CTask
        {
            public Task MPPTask;
            public double Start;
            public double Finish;
            public double Duration;
            public int ID;
            public TaskType Type;
            public ArrayList Splits;
            public int SubRow;
        }

        /// <summary>
        /// An interval occupying a row, in days since startDate, as stored in order.
        /// </summary>
        public class SR
        {
            public double Start;
            public double Finish;
            public int SubRow;
            public int ID;
        }
    }
}
