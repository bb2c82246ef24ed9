/*
 * Builds the data a Gantt chart view draws from tasks in the active view of their parent file. For
 * each task it works out the pixel position and width of its bars, and their colours, shapes, end
 * bullets and text labels. GanttBarViewModelPackage's constructor picks one view bar style and
 * computes one bar. GanttBarsViewModelPackage computes a list: one bar per matching view style,
 * plus rolled-up bars from a summary task's rollup tasks. Both scale day-based task positions by
 * step (pixels per day) on top of a base offset derived from startDate and projectStart. Styling
 * comes from a matching entry in the task's own per-view Format, or else from the view's bar
 * style.
 */
namespace Velvario.CommonAppLogic
{
    using ValdeTra.Mpp;
    using ValdeTra.Support.Collections;
    using System;
    using System.Collections.Generic;
    using Math = System.Math;
    /// <summary>
    /// Container the chart is drawn from; the parameterless constructor fills nothing, so every
    /// field below is assigned by whoever builds the package.
    /// </summary>
    public class GanttChartViewModelPackage : IViewModelPackage
    {
        public TimescaleViewModelPackage timescalePackage;
        public GanttBackgroundViewModelPackage backgroundPackage;
        /// <summary>
        /// Flat list of single bars, each of the nested type that carries one bar's geometry and
        /// styling.
        /// </summary>
        public List<GanttBarViewModelPackage> bars = new List<GanttBarViewModelPackage>();
        /// <summary>
        /// Per-task groups: each entry holds every bar produced for one task by
        /// GanttBarsViewModelPackage.
        /// </summary>
        public List<GanttBarsViewModelPackage> allBars = new List<GanttBarsViewModelPackage>();
        public List<GanttLinkViewModelPackage> links = new List<GanttLinkViewModelPackage>();
        /// <summary>
        /// Chart width; no code in this class assigns it.
        /// </summary>
        public int width;
        /// <summary>
        /// Connection between two bars, with the relation kind and colour to draw it in; it holds
        /// references to bar packages rather than to tasks.
        /// </summary>
        public class GanttLinkViewModelPackage : IViewModelPackage
        {
            public GanttBarViewModelPackage first;
            public GanttBarViewModelPackage last;
            public ValdeTra.Mpp.RelationEnum linkType;
            public ValdeTra.Mpp.MPPColor color;
        }
        public class GanttBarViewModelPackage : IViewModelPackage
        {
            public Task task;
            /// <summary>
            /// Hidden bars are still created and kept in the lists, so a renderer has to check this
            /// flag itself.
            /// </summary>
            public bool hidden = false;
            /// <summary>
            /// Left edge in pixels, measured from startDate: the base offset plus the bar's own
            /// start scaled by step.
            /// </summary>
            public int offset;
            /// <summary>
            /// Width in pixels; only the task-based constructor enforces its minimum of 4.
            /// </summary>
            public int width;
            /// <summary>
            /// Set to 0 when the task's Start field renders as empty text, so no start bullet is
            /// drawn.
            /// </summary>
            public int startBulletShape;
            public MPPColor startBulletColor;
            public int barShape;
            public int barPattern;
            public MPPColor barColor;
            public int endBulletShape;
            public MPPColor endBulletColor;
            public int startBulletType;
            public int endBulletType;
            /// <summary>
            /// Label texts stay null when no style is found; the left and right labels also stay
            /// null when the matching Start or Finish field text is empty.
            /// </summary>
            public string textBarLeft;
            public string textBarRight;
            public string textBarTop;
            public string textBarBottom;
            public string textBarInside;
            /// <summary>
            /// Used by GanttBarsViewModelPackage, which assigns every field directly after it has
            /// computed the geometry itself.
            /// </summary>
            internal GanttBarViewModelPackage()
            {
            }

            /// <summary>
            /// Builds one bar for the task. step is pixels per day. startHourMetric and
            /// finishHourMetric are the fractions of a day where working time begins and ends; on
            /// day or coarser tiers, that working span is stretched to fill the whole day cell. A
            /// null or HideBar task returns early with offset, width and styling left at their
            /// defaults.
            /// </summary>
            internal GanttBarViewModelPackage(Task task, float step, DateTime startDate, DateTime projectStart, double startHourMetric, double finishHourMetric)
            {
                this.task = task;
                // hidden is set before the early return, so a hidden bar carries the task but no
                // geometry or styling.
                if (task.HideBar)
                    hidden = true;
                if (task.IsNull || task.HideBar)
                    return;
                ViewData activeView = task.ParentFile.ActiveViewData;
                TextStyle[] textStyles = activeView.TextStyles;
                // The view's bar styles are scanned in order; their sequence decides which style
                // wins below.
                ArrayList barStyles = new ArrayList(activeView.BarStyles);
                Format format = (Format) task.Styles[activeView.Name];
                BarStyleGanttChart ganttStyle = null;
                BarStyleGanttChartEx ganttStyleEx = null;
                foreach (BarStyleGanttChart barStyle in barStyles)
                {
                    if ((barStyle.Style_Row < 1) && (barStyle.Style_ShowForTasks != 0L))
                    {
                        if (task.Milestone.Bool || ((barStyle.Style_From == 35) && (barStyle.Style_To == 36)))
                        {
                            if (Task.CheckStyleGantt(task, barStyle.Style_ShowForTasks, barStyle.Style_HideForTasks))
                            {
                                ganttStyle = barStyle;
                            }
                        }
                    }
                }

                // It's possible that format(Styles) doesn't have BarStyles, which also means it
                // doesn't have StyleToFormat.
                if ((format != null) && format.HasBarStyles)
                {
                    // Takes the first non-null entry of the task's own format whose Bar_Type
                    // equals the chosen view style's. If no view style was chosen, the first
                    // non-null entry is taken regardless of type.
                    foreach (BarStyleGanttChartEx barStyle in format.BarStyles)
                    {
                        if (barStyle == null)
                            continue;

                        if ((ganttStyle == null) || (barStyle.Bar_Type == ganttStyle.Bar_Type))
                        {
                            ganttStyleEx = barStyle;
                            break;
                        }
                    }
                }
                // Fallback copies the view style's fields into the extended type, so the styling
                // code below reads one kind of object. With neither style found, the bar keeps its
                // geometry but no styling.
                if ((ganttStyleEx == null) && (ganttStyle != null))
                    ganttStyleEx = new BarStyleGanttChartEx(ganttStyle.Start_Shape, ganttStyle.Start_Type, ganttStyle.Start_Color, ganttStyle.Middle_Shape, ganttStyle.Middle_Pattern, ganttStyle.Middle_Color, ganttStyle.End_Shape, ganttStyle.End_Type, ganttStyle.End_Color, ganttStyle.Bar_Left, ganttStyle.Bar_Right, ganttStyle.Bar_Top, ganttStyle.Bar_Bottom, ganttStyle.Bar_Inside, ganttStyle.Bar_Type, ganttStyle.Color_RGB);
                // The visible tier decides units: the bottom tier, unless it is hidden, in which
                // case the middle tier is used.
                ValdeTra.Mpp.Timescale.Tier tier = task.ParentFile.ActiveViewData.Timescale.BottomTier;
                if (!task.ParentFile.ActiveViewData.Timescale.ShowBottomTier)
                    tier = task.ParentFile.ActiveViewData.Timescale.MiddleTier;
                double start = task.Metrics.Start;
                double finish = task.Metrics.Finish;
                // Day or coarser tiers: only working hours fill a day cell. Example with working
                // hours 0.3333 to 0.7083 of a day: start 5.5 becomes 5 + (0.5 - 0.3333) / 0.375 =
                // 5.444. Finish 7.7083 uses base Ceiling(6.7083) = 7 and fraction 0.7083, so it
                // becomes 8.0.
                if (tier.Units != UnitsTypes.Hour)
                {
                    MPXCalendar cal = task.GetCalendar(false);
                    start = Math.Floor(start) + (start - Math.Floor(start) - startHourMetric) / (finishHourMetric - startHourMetric);
                    // Ceiling(finish - 1) makes a whole-number finish count as the end of the
                    // previous day: 8.0 gives base 7 and fraction 1.0, not base 8 and fraction 0.
                    finish = Math.Ceiling(finish - 1) + (finish - Math.Ceiling(finish - 1) - startHourMetric) / (finishHourMetric - startHourMetric);
                    // Base offset is the calendar distance between the two dates returned by
                    // getFullDistance, scaled by step and truncated to int.
                    offset = (int) ((cal.getFullDistance(startDate, projectStart)) * step);
                }
                else
                {
                    // Hour tier: elapsed days minus projectStart's hour-of-day fraction (minutes
                    // ignored). For projectStart 3 days and 8 hours after startDate, that is 3.333
                    // - 0.333 = 3.0 days; with step 20 the offset is 60 px.
                    offset = (int) (((projectStart - startDate).TotalDays - (projectStart.Hour / 24.0)) * step);
                }
                // Each edge is truncated separately before subtracting. With offset 60 and step
                // 20, start 5.444 gives 60 + 108 = 168, finish 8.0 gives 60 + 160 = 220, so the
                // width is 52.
                int finishOffset = offset;
                offset += (int) (start * step);
                finishOffset += (int) (finish * step);
                width = finishOffset - (offset);
                // Keeps zero-length and very short bars, such as milestones, visible as at least 4
                // px.
                if (width < 4)
                    width = 4;
                // Everything below is styling only; without a style the bar keeps its geometry and
                // default colours, shapes and null texts.
                if (ganttStyleEx != null)
                {
                    barColor = MPPColors.GetColor(ganttStyleEx.Middle_Color, ganttStyleEx.Color_RGB);
                    barShape = ganttStyleEx.Middle_Shape;
                    barPattern = ganttStyleEx.Middle_Pattern;
                    // A layout date format of 255 defers to the file's default date option; the
                    // result is reused for every label.
                    int dateFormat = task.ParentFile.ActiveViewData.GLayout.DateFormatType == 255 ? task.ParentFile.OptionsViewDate.Default : task.ParentFile.ActiveViewData.GLayout.DateFormatType;
                    textBarTop = task.GetTaskFieldText(ganttStyleEx.Bar_Top, dateFormat, task.ParentFile.Lang);
                    textBarBottom = task.GetTaskFieldText(ganttStyleEx.Bar_Bottom, dateFormat, task.ParentFile.Lang);
                    textBarInside = task.GetTaskFieldText(ganttStyleEx.Bar_Inside, dateFormat, task.ParentFile.Lang);
                    startBulletShape = ganttStyleEx.Start_Shape;

                    // A task with no Start text gets no start bullet and no left label; the Finish
                    // check below does the same for the end bullet and the right label.
                    if (task.GetTaskFieldText((int) TaskFieldEnum.MPPTaskFieldStart, dateFormat, task.ParentFile.Lang) == string.Empty)
                        startBulletShape = 0;
                    else
                        textBarLeft = task.GetTaskFieldText(ganttStyleEx.Bar_Left, dateFormat, task.ParentFile.Lang);
                    startBulletColor = MPPColors.GetColor(ganttStyleEx.Start_Color, ganttStyleEx.Color_RGB);
                    endBulletShape = ganttStyleEx.End_Shape;
                    if (task.GetTaskFieldText((int) TaskFieldEnum.MPPTaskFieldFinish, dateFormat, task.ParentFile.Lang) == string.Empty)
                        endBulletShape = 0;
                    else
                        textBarRight = task.GetTaskFieldText(ganttStyleEx.Bar_Right, dateFormat, task.ParentFile.Lang);
                    endBulletColor = MPPColors.GetColor(ganttStyleEx.End_Color, ganttStyleEx.Color_RGB);
                    startBulletType = ganttStyleEx.Start_Type;
                    endBulletType = ganttStyleEx.End_Type;
                }
            }
        }

        /// <summary>
        /// Background data: fill pattern and colour, integer pairs of offsets for nonworking
        /// intervals, and offsets of vertical separators. The lists start empty and nothing here
        /// fills them.
        /// </summary>
        public class GanttBackgroundViewModelPackage : IViewModelPackage
        {
            public int pattern;
            public int color;
            public List<Tuple<int, int>> nonworkingIntervalsOffsets = new List<Tuple<int, int>>();
            public List<int> verticalSeparatorsOffsets = new List<int>();
        }

        /// <summary>
        /// All bars for one task. A task can get several bars, one per view style that applies, and
        /// a summary task also gets the bars rolled up from its rollup tasks.
        /// </summary>
        public class GanttBarsViewModelPackage : IViewModelPackage
        {
            public Task task;
            public List<GanttBarViewModelPackage> Bars { get; set; } = new List<GanttBarViewModelPackage>();
            /// <summary>
            /// The base offset is computed first, exactly as in the single-bar constructor. Every
            /// bar's pixel position is that offset plus a drawStart relative to it. Null tasks, and
            /// hidden tasks that are not recurring, return with Bars empty.
            /// </summary>
            public GanttBarsViewModelPackage(Task task, float step, DateTime startDate, DateTime projectStart, double startHourMetric, double finishHourMetric)
            {
                this.task = task;
                int offset;
                ValdeTra.Mpp.Timescale.Tier tier = task.ParentFile.ActiveViewData.Timescale.BottomTier;
                if (!task.ParentFile.ActiveViewData.Timescale.ShowBottomTier)
                    tier = task.ParentFile.ActiveViewData.Timescale.MiddleTier;
                double start = task.Metrics.Start;
                double finish = task.Metrics.Finish;
                if (tier.Units != UnitsTypes.Hour)
                {
                    MPXCalendar cal = task.GetCalendar(false);
                    start = Math.Floor(start) + (start - Math.Floor(start) - startHourMetric) / (finishHourMetric - startHourMetric);
                    finish = Math.Ceiling(finish - 1) + (finish - Math.Ceiling(finish - 1) - startHourMetric) / (finishHourMetric - startHourMetric);
                    offset = (int) (cal.getFullDistance(startDate, projectStart) * step);
                }
                else
                {   
                    offset = (int)(((projectStart - startDate).TotalDays - (projectStart.Hour / 24.0)) * step);
                }
                // Hidden recurring tasks still produce bars; those from the task's own styles are
                // marked hidden below.
                if (task.IsNull || (task.HideBar && !task.Recurring.Bool))
                    return;
                ViewData activeView = task.ParentFile.ActiveViewData;
                TextStyle[] textStyles = activeView.TextStyles;
                ArrayList barStyles = new ArrayList(activeView.BarStyles);
                Format format = (Format) task.Styles[activeView.Name];
                BarStyleGanttChart ganttStyle = null;
                BarStyleGanttChartEx ganttStyleEx = null;
                // Rounding below snaps draw positions to multiples of stepCopy, which are whole
                // days in pixels.
                float stepCopy = step;
                // Every view style is tried, with no early exit. Styles that apply to the task add
                // a bar each. Styles that do not apply may still add rollup bars through the else
                // branch.
                foreach (BarStyleGanttChart barStyle in barStyles)
                {
                    if (Task.CheckStyleGantt(task, barStyle.Style_ShowForTasks, barStyle.Style_HideForTasks))
                    {
                        // With both AlwaysRollup and HideRollup set, a collapsed summary draws
                        // none of its own bars and keeps only the rolled-up ones.
                        if (activeView.GLayout.AlwaysRollup
                            && activeView.GLayout.HideRollup
                            && task.Summary.Bool
                            && task.Collapsed)
                        {
                            continue;
                        }
                        // SetDrawStartFinish turns the style's From/To fields into pixel positions
                        // relative to the base offset; a false result means this style draws
                        // nothing for the task.
                        if (!Task.SetDrawStartFinish(task, out double drawStart, out double drawFinish, barStyle.Style_From, barStyle.Style_To, step, true))
                        {
                            continue;
                        }
                        // Only row-0 styles are drawn here; rows below are not produced.
                        if (barStyle.Style_Row != 0)
                        {
                            continue;
                        }
                        // Bar type 2 is dropped unless the layout's ShowSplit option is on.
                        if (barStyle.Bar_Type == 2 && !activeView.GLayout.ShowSplit)
                        {
                            continue;
                        }
                        double[] splits = task.Metrics.Splits;
                        // Snapping applies only when RoundBars is on and the bottom tier is Day or
                        // coarser; this test reads BottomTier even when the middle tier is the one
                        // shown.
                        if (activeView.GLayout.RoundBars && activeView.Timescale.BottomTier.Units >= UnitsTypes.Day)
                        {
                            // Zero-length bars and non-summary milestones collapse to a point
                            // rounded up to the next day edge. With step 20, drawFinish 130: 130 /
                            // 20 = 6.5, truncated to 6, which differs, so it becomes 7 × 20 = 140,
                            // and drawStart = 140.
                            if (drawStart == drawFinish || (task.Milestone.Bool && !task.Summary.Bool))
                            {
                                drawFinish = (int)(((int)(drawFinish / stepCopy) + ((int)(drawFinish / stepCopy) != (drawFinish / stepCopy) ? 1 : 0)) * stepCopy);
                                drawStart = drawFinish;
                            }
                            else
                            {
                                //StyleToFormat for task's end time beeing Finish or ActualFinish
                                if (task.Finish.Date.Hour == task.ParentFile.DateTimeSettings.DefaultEndTimeAsDate.Hour
                                    && task.Finish.Date.Minute == task.ParentFile.DateTimeSettings.DefaultEndTimeAsDate.Minute)
                                {
                                    // A finish at the file's default end time is rounded up to the
                                    // day edge, except for To values 119, 372 and 35, which are
                                    // handled separately.
                                    if (barStyle.Style_To != 119
                                        && barStyle.Style_To != 372
                                        && barStyle.Style_To != 35)
                                    {
                                        drawFinish = (((int) (drawFinish / stepCopy) + ((int)(drawFinish / stepCopy) != (drawFinish / stepCopy) ? 1 : 0)) * stepCopy);
                                    }
                                    // For To 119 or 372, the unfinished part of the last day is
                                    // added in proportion to percent complete. For Metrics.Finish
                                    // 7.25, step 20 and 50%: (1 - 0.25) × 20 / 100 × 50 = 7.5 px;
                                    // a whole-number finish adds 0.
                                    if (barStyle.Style_To == 119
                                        || barStyle.Style_To == 372)
                                    {
                                        drawFinish += (int)task.Metrics.Finish == task.Metrics.Finish ? 0 :
                                            ((1 - task.Metrics.Finish + (int)task.Metrics.Finish) * stepCopy / 100.0 * (double)task.PercentComplete.Percent);
                                    }
                                    // To 35 rounds the finish down to the day edge instead.
                                    if (barStyle.Style_To == 35)
                                    {
                                        drawFinish = ((int)(drawFinish / stepCopy)) * stepCopy;
                                    }
                                }
                                //StyleToFormat for task's start time beeing Start
                                if ((task.Start.Date.Hour == task.ParentFile.DateTimeSettings.DefaultStartTimeAsDate.Hour
                                    || task.Start.Date.Hour == task.ParentFile.DateTimeSettings.DefaultStartTimeAsDate.Hour - 1)
                                    && task.Start.Date.Minute == task.ParentFile.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                {
                                    if (barStyle.Style_From == 36)
                                    {
                                        drawStart = ((int)(drawStart / stepCopy) + ((int)(drawStart / stepCopy) != (drawStart / stepCopy) ? 1 : 0)) * stepCopy;
                                    }
                                    else
                                    {
                                        // Truncation rounds toward zero, so a negative position
                                        // needs its own branch to round down. With step 20, 30
                                        // becomes 20, while -30 gives -1.5, truncated to -1, then
                                        // -2, so -40.
                                        if (drawStart >= 0)
                                        {
                                            drawStart = (int)(drawStart / stepCopy) * stepCopy;
                                        }
                                        else
                                        {
                                            drawStart = ((int)(drawStart / stepCopy) + ((int)(drawStart / stepCopy) != (drawStart / stepCopy) ? -1 : 0)) * stepCopy;
                                        }
                                    }
                                }
                                // Builds a rounded copy of the split points in pairs: even entries
                                // go up and odd entries go down. The code reads i + 1, so it
                                // relies on the array length being even.
                                if (task.Metrics.Splits != null)
                                {
                                    splits = new double[task.Metrics.Splits.Length];
                                    for (int i = 0; i < splits.Length; i += 2)
                                    {
                                        splits[i] = Math.Ceiling(task.Metrics.Splits[i]);
                                        splits[i + 1] = Math.Floor(task.Metrics.Splits[i + 1]);
                                    }
                                }
                            }
                        }
                        // Remembered so the format lookup below matches this style's Bar_Type.
                        ganttStyle = barStyle;

                        // Geometry is truncated to int. Unlike the single-bar constructor, there
                        // is no 4 px minimum width here.
                        GanttBarViewModelPackage package = new GanttBarViewModelPackage();
                        package.task = task;
                        package.offset = (int) (offset + drawStart);
                        if (task.HideBar)
                            package.hidden = true;
                        package.width = (int)(drawFinish - drawStart);
                        // Reset for each style, so a format entry matched for an earlier style
                        // cannot carry over.
                        ganttStyleEx = null;

                        // It's possible that format(Styles) doesn't have BarStyles, which also means it
                        // doesn't have StyleToFormat.
                        if ((format != null) && format.HasBarStyles)
                        {
                            foreach (BarStyleGanttChartEx barStyle2 in format.BarStyles)
                            {
                                if (barStyle2 == null)
                                    continue;

                                if ((ganttStyle == null) || (barStyle2.Bar_Type == ganttStyle.Bar_Type))
                                {
                                    ganttStyleEx = barStyle2;
                                    break;
                                }
                            }
                        }
                        if ((ganttStyleEx == null) && (ganttStyle != null))
                            ganttStyleEx = new BarStyleGanttChartEx(ganttStyle.Start_Shape, ganttStyle.Start_Type, ganttStyle.Start_Color, ganttStyle.Middle_Shape, ganttStyle.Middle_Pattern, ganttStyle.Middle_Color, ganttStyle.End_Shape, ganttStyle.End_Type, ganttStyle.End_Color, ganttStyle.Bar_Left, ganttStyle.Bar_Right, ganttStyle.Bar_Top, ganttStyle.Bar_Bottom, ganttStyle.Bar_Inside, ganttStyle.Bar_Type, ganttStyle.Color_RGB);
                        // ganttStyle is non-null here, so the fallback above always supplies a
                        // style and every style reaching this point adds a bar.
                        if (ganttStyleEx != null)
                        {
                            package.barColor = MPPColors.GetColor(ganttStyleEx.Middle_Color, ganttStyleEx.Color_RGB);
                            package.barShape = ganttStyleEx.Middle_Shape;
                            package.barPattern = ganttStyleEx.Middle_Pattern;
                            int dateFormat = task.ParentFile.ActiveViewData.GLayout.DateFormatType == 255 ? task.ParentFile.OptionsViewDate.Default : task.ParentFile.ActiveViewData.GLayout.DateFormatType;
                            package.textBarTop = task.GetTaskFieldText(ganttStyleEx.Bar_Top, dateFormat, task.ParentFile.Lang);
                            package.textBarBottom = task.GetTaskFieldText(ganttStyleEx.Bar_Bottom, dateFormat, task.ParentFile.Lang);
                            package.textBarInside = task.GetTaskFieldText(ganttStyleEx.Bar_Inside, dateFormat, task.ParentFile.Lang);
                            package.startBulletShape = ganttStyleEx.Start_Shape;

                            if (task.GetTaskFieldText((int) TaskFieldEnum.MPPTaskFieldStart, dateFormat, task.ParentFile.Lang) == string.Empty)
                                package.startBulletShape = 0;
                            else
                                package.textBarLeft = task.GetTaskFieldText(ganttStyleEx.Bar_Left, dateFormat, task.ParentFile.Lang);
                            package.startBulletColor = MPPColors.GetColor(ganttStyleEx.Start_Color, ganttStyleEx.Color_RGB);
                            package.endBulletShape = ganttStyleEx.End_Shape;
                            if (task.GetTaskFieldText((int) TaskFieldEnum.MPPTaskFieldFinish, dateFormat, task.ParentFile.Lang) == string.Empty)
                                package.endBulletShape = 0;
                            else
                                package.textBarRight = task.GetTaskFieldText(ganttStyleEx.Bar_Right, dateFormat, task.ParentFile.Lang);
                            package.endBulletColor = MPPColors.GetColor(ganttStyleEx.End_Color, ganttStyleEx.Color_RGB);
                            package.startBulletType = ganttStyleEx.Start_Type;
                            package.endBulletType = ganttStyleEx.End_Type;
                            Bars.Add(package);
                        }
                    }
                    else
                    {
                        // A style that does not apply to the task is used only for rollup when bit
                        // 0x4000000 is set in ShowForTasks; the two constants in the comparison
                        // are the same value.
                        if ((barStyle.Style_ShowForTasks & 0x4000000L) != (long) 67108864)
                        {
                            continue;
                        }
                        // Rollup bars come only from summary tasks, and only when the summary is
                        // marked Rollup or the layout always rolls up.
                        if (!task.Summary.Bool)
                        {
                            continue;
                        }
                        if (!task.Rollup.Bool && !activeView.GLayout.AlwaysRollup)
                        {
                            continue;
                        }
                        // With AlwaysRollup and HideRollup both set, rolled-up bars appear only
                        // while the summary is collapsed, which mirrors the skip of its own bars
                        // above.
                        if (activeView.GLayout.AlwaysRollup
                            && activeView.GLayout.HideRollup
                            && !task.Collapsed)
                        {
                            continue;
                        }
                        // Null entries fall into the empty branch and produce nothing.
                        foreach (Task rollupTask in task.RollupTasks)
                        {
                            if (rollupTask.IsNull)
                            {
                            }
                            else
                            {
                                // Rollup tasks without a parent or with UniqueID -1 are skipped.
                                if (rollupTask.ParentTask == null
                                    || rollupTask.UniqueID == -1)
                                {
                                    continue;
                                }
                                // Rollup tasks under another recurring parent are skipped; rollup
                                // tasks of this task itself stay even when it is recurring.
                                if (rollupTask.ParentTask.Recurring != null
                                    && rollupTask.ParentTask.Recurring.Bool
                                    && rollupTask.ParentTask != task)
                                {
                                    continue;
                                }
                                // Each rollup task must be marked Rollup unless the layout always
                                // rolls up.
                                if (!rollupTask.Rollup.Bool && !activeView.GLayout.AlwaysRollup)
                                {
                                    continue;
                                }
                                // The rollup bit is cleared before the rollup task is checked, so
                                // it is tested against the style's other show flags only.
                                long showForTasks = barStyle.Style_ShowForTasks & (~ (long) (67108864));
                                long hideForTasks = barStyle.Style_HideForTasks;
                                Format rollupFormat = (Format)rollupTask.Styles[activeView.Name];
                                if (!Task.CheckStyleGantt(rollupTask, showForTasks, hideForTasks))
                                {
                                    continue;
                                }
                                // StyleToFormat & SummaryStyleToFormat
                                if (!Task.SetDrawStartFinish(rollupTask, out double drawStart, out double drawFinish, barStyle.Style_From, barStyle.Style_To, step, true))
                                {
                                    continue;
                                }
                                if (barStyle.Bar_Type == 2 && !activeView.GLayout.ShowSplit)
                                {
                                    continue;
                                }

                                MPPFile file = task.ParentFile;
                                
                                // StyleToFormat
                                if (activeView.GLayout.RoundBars)
                                {
                                    // Point bars snap down to the day edge when the rollup task
                                    // starts at the default start time, and otherwise snap up to
                                    // the next edge; both ends then coincide.
                                    if (drawStart == drawFinish || rollupTask.Milestone.Bool)
                                    {
                                        //StyleToFormat (part of MPPStyleEnumGanttFinish)
                                        if (rollupTask.Start.Date.Hour == file.DateTimeSettings.DefaultStartTimeAsDate.Hour
                                            && rollupTask.Start.Date.Minute == file.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                        {
                                            drawStart = (int)((int)(drawStart / stepCopy) * stepCopy);
                                            drawFinish = drawStart;
                                        }
                                        // SummaryStyleToFormat
                                        else
                                        {
                                            drawFinish = (((int)(drawFinish / stepCopy) + ((int)(drawFinish / stepCopy) != (drawFinish / stepCopy) ? 1 : 0)) * stepCopy);
                                            drawStart = drawFinish;
                                        }
                                    }
                                    else
                                    {
                                        // SummaryStyleToFormat
                                        //StyleToFormat for figuring out finish for StyleToFormat
                                        if (rollupTask.Finish.Date.Hour == file.DateTimeSettings.DefaultEndTimeAsDate.Hour
                                            && rollupTask.Finish.Date.Minute == file.DateTimeSettings.DefaultEndTimeAsDate.Minute)
                                        {
                                            drawFinish = (((int)(drawFinish / stepCopy) + ((int)(drawFinish / stepCopy) != (drawFinish / stepCopy) ? 1 : 0)) * stepCopy);
                                        }
                                        // StyleToFormat for start (part of MPPStyleEnumGanttFinish)
                                        if (rollupTask.Start.Date.Hour == file.DateTimeSettings.DefaultStartTimeAsDate.Hour
                                            && rollupTask.Start.Date.Minute == file.DateTimeSettings.DefaultStartTimeAsDate.Minute)
                                        {
                                            drawStart = (int)(drawStart / stepCopy) * stepCopy;
                                        }
                                    }
                                }
                                // The lookup uses the rollup task's own format and the view
                                // style's Bar_Type. With no match, the else branch styles the bar
                                // straight from the view style, so a bar is added either way.
                                ganttStyleEx = null;
                                // It's possible that format(Styles) doesn't have BarStyles, which also means it
                                // doesn't have StyleToFormat.
                                if ((rollupFormat != null) && rollupFormat.HasBarStyles)
                                {
                                    foreach (BarStyleGanttChartEx barStyle2 in rollupFormat.BarStyles)
                                    {
                                        if (barStyle2 == null)
                                            continue;

                                        if (barStyle2.Bar_Type == barStyle.Bar_Type) {
                                            ganttStyleEx = barStyle2;
                                            break;
                                        }
                                    }
                                }
                                // The bar belongs to the summary task, while its texts below are
                                // read from the rollup task.
                                GanttBarViewModelPackage package = new GanttBarViewModelPackage();
                                package.task = task;
                                package.offset = (int) (offset + drawStart);
                                // Tasks reaching here are either visible or recurring, so this
                                // condition is never true and rollup bars are never marked hidden.
                                if (task.HideBar && !task.Recurring.Bool)
                                    package.hidden = true;
                                package.width = (int) (drawFinish - drawStart);
                                if (ganttStyleEx != null)
                                {
                                    package.barColor = MPPColors.GetColor(ganttStyleEx.Middle_Color, ganttStyleEx.Color_RGB);
                                    package.barShape = ganttStyleEx.Middle_Shape;
                                    package.barPattern = ganttStyleEx.Middle_Pattern;
                                    // Date format and language come from the rollup task's parent
                                    // file.
                                    int dateFormat = rollupTask.ParentFile.ActiveViewData.GLayout.DateFormatType == 255 ? rollupTask.ParentFile.OptionsViewDate.Default : rollupTask.ParentFile.ActiveViewData.GLayout.DateFormatType;
                                    package.textBarTop = rollupTask.GetTaskFieldText(ganttStyleEx.Bar_Top, dateFormat, rollupTask.ParentFile.Lang);
                                    package.textBarBottom = rollupTask.GetTaskFieldText(ganttStyleEx.Bar_Bottom, dateFormat, rollupTask.ParentFile.Lang);
                                    package.textBarInside = rollupTask.GetTaskFieldText(ganttStyleEx.Bar_Inside, dateFormat, rollupTask.ParentFile.Lang);
                                    package.startBulletShape = ganttStyleEx.Start_Shape;

                                    if (rollupTask.GetTaskFieldText((int) TaskFieldEnum.MPPTaskFieldStart, dateFormat, rollupTask.ParentFile.Lang) == string.Empty)
                                        package.startBulletShape = 0;
                                    else
                                        package.textBarLeft = rollupTask.GetTaskFieldText(ganttStyleEx.Bar_Left, dateFormat, rollupTask.ParentFile.Lang);
                                    package.startBulletColor = MPPColors.GetColor(ganttStyleEx.Start_Color, ganttStyleEx.Color_RGB);
                                    package.endBulletShape = ganttStyleEx.End_Shape;
                                    if (rollupTask.GetTaskFieldText((int) TaskFieldEnum.MPPTaskFieldFinish, dateFormat, rollupTask.ParentFile.Lang) == string.Empty)
                                        package.endBulletShape = 0;
                                    else
                                        package.textBarRight = rollupTask.GetTaskFieldText(ganttStyleEx.Bar_Right, dateFormat, rollupTask.ParentFile.Lang);
                                    package.endBulletColor = MPPColors.GetColor(ganttStyleEx.End_Color, ganttStyleEx.Color_RGB);
                                    package.startBulletType = ganttStyleEx.Start_Type;
                                    package.endBulletType = ganttStyleEx.End_Type;
                                    Bars.Add(package);
                                }
                                else
                                {
                                    package.barColor = MPPColors.GetColor(barStyle.Middle_Color, barStyle.Color_RGB);
                                    package.barShape = barStyle.Middle_Shape;
                                    package.barPattern = barStyle.Middle_Pattern;
                                    int dateFormat = rollupTask.ParentFile.ActiveViewData.GLayout.DateFormatType == 255 ? rollupTask.ParentFile.OptionsViewDate.Default : rollupTask.ParentFile.ActiveViewData.GLayout.DateFormatType;
                                    package.textBarTop = rollupTask.GetTaskFieldText(barStyle.Bar_Top, dateFormat, rollupTask.ParentFile.Lang);
                                    package.textBarBottom = rollupTask.GetTaskFieldText(barStyle.Bar_Bottom, dateFormat, rollupTask.ParentFile.Lang);
                                    package.textBarInside = rollupTask.GetTaskFieldText(barStyle.Bar_Inside, dateFormat, rollupTask.ParentFile.Lang);
                                    package.startBulletShape = barStyle.Start_Shape;

                                    if (rollupTask.GetTaskFieldText((int)TaskFieldEnum.MPPTaskFieldStart, dateFormat, rollupTask.ParentFile.Lang) == string.Empty)
                                        package.startBulletShape = 0;
                                    else
                                        package.textBarLeft = rollupTask.GetTaskFieldText(barStyle.Bar_Left, dateFormat, rollupTask.ParentFile.Lang);
                                    package.startBulletColor = MPPColors.GetColor(barStyle.Start_Color, barStyle.Color_RGB);
                                    package.endBulletShape = barStyle.End_Shape;
                                    if (rollupTask.GetTaskFieldText((int)TaskFieldEnum.MPPTaskFieldFinish, dateFormat, rollupTask.ParentFile.Lang) == string.Empty)
                                        package.endBulletShape = 0;
                                    else
                                        package.textBarRight = rollupTask.GetTaskFieldText(barStyle.Bar_Right, dateFormat, rollupTask.ParentFile.Lang);
                                    package.endBulletColor = MPPColors.GetColor(barStyle.End_Color, barStyle.Color_RGB);
                                    package.startBulletType = barStyle.Start_Type;
                                    package.endBulletType = barStyle.End_Type;
                                    this.Bars.Add(package);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates an empty package; the lists start empty and every other field stays at its
        /// default until a caller assigns it.
        /// </summary>
        public GanttChartViewModelPackage() { }
    }
}
