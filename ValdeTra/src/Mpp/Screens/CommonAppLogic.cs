using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>Task fields by name, for the bar texts.</summary>
    public enum TaskFieldEnum
    {
        MPPTaskFieldStart = FieldConstants.TASK_START,
        MPPTaskFieldFinish = FieldConstants.TASK_FINISH
    }

    /// <summary>
    /// The 16 colours of Microsoft Project's colour index (0 black .. 15 silver, 16 automatic).
    /// </summary>
    public static class MPPColors
    {
        static readonly int[] Palette =
        {
            0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF,
            0x800000, 0x008000, 0x808000, 0x000080, 0x800080, 0x008080, 0x808080, 0xC0C0C0
        };

        /// <summary>
        /// The colour of an index; automatic (16) is black; any other value is the colour given
        /// as RGB (colorRGB when the index is not a colour of its own, else the value itself,
        /// packed with red in the lowest byte and alpha in the highest, as the Format ribbon
        /// packs a bar colour).
        /// </summary>
        public static MPPColor GetColor(int colorIndex, int colorRGB)
        {
            if (colorIndex >= 0 && colorIndex < Palette.Length)
                return MPPColor.FromArgb(unchecked((int)0xFF000000) | Palette[colorIndex]);
            if (colorIndex == 16)
                return MPPColor.Black;
            if (colorIndex > 16 && colorIndex < 256)
                return MPPColor.FromArgb(unchecked((int)0xFF000000) | (colorRGB & 0xFFFFFF));
            int alpha = (colorIndex >> 24) & 0xFF;
            return MPPColor.FromArgb(alpha == 0 ? 255 : alpha, colorIndex & 0xFF, (colorIndex >> 8) & 0xFF, (colorIndex >> 16) & 0xFF);
        }
    }

    /// <summary>
    /// A field's title in the file: its own name, or the custom name the user gave it.
    /// </summary>
    public partial class ColumnTitle
    {
        public string Name { get; set; }
        public string CustomName { get; set; }
        public bool HasCustom { get { return !string.IsNullOrEmpty(CustomName); } }
    }

    /// <summary>The style of a group heading row.</summary>
    public class GroupStyle
    {
        public TextStyle Style { get; set; }
    }

    public partial class TextStyle
    {
        /// <summary>The RGB of the text when color is not a colour index.</summary>
        public int colorRGB { get; set; }

        public TextStyle(string fontName, float fontSize, int color, int backColor, int backPattern, bool bold, bool italic, bool underline)
        {
            FontName = fontName;
            FontSize = fontSize;
            this.color = color;
            this.backColor = backColor;
            this.backPattern = backPattern;
            Bold = bold;
            Italic = italic;
            Underline = underline;
        }

        public TextStyle(string fontName, float fontSize, int color, int backColor, int backPattern, bool bold, bool italic, bool underline, int colorRGB)
            : this(fontName, fontSize, color, backColor, backPattern, bold, italic, underline)
        {
            this.colorRGB = colorRGB;
        }

        /// <summary>The text colour.</summary>
        public MPPColor CellColor { get { return MPPColors.GetColor(color, colorRGB); } }
    }

    public partial class TextStyleEx
    {
        public int colorRGB { get; set; }
    }

    public partial class Column
    {
        /// <summary>The table the column belongs to.</summary>
        public Table Parent { get; set; }
        /// <summary>0 left, 1 centre, 2 right.</summary>
        public int AlignTitle { get; set; } = 1;
        public bool TextWrapping { get; set; }
        /// <summary>An enterprise extra field (titled from the file's extra fields).</summary>
        public bool IsExtra { get; set; }

        public Column()
        {
        }

        /// <summary>A column of the table showing the field; the title wraps when textWrapping.</summary>
        public Column(Table parent, int fieldType, int width, int alignData, int alignTitle, string title, bool textWrapping)
        {
            Parent = parent;
            FieldType = fieldType;
            Width = width;
            AlignData = alignData;
            AlignTitle = alignTitle;
            Title = title;
            TextWrapping = textWrapping;
        }
    }

    public partial class DateTimeSettings
    {
        public DateTime DefaultStartTimeAsDate { get { return DateTime.MinValue.Date + DefaultStartTime; } }
        public DateTime DefaultEndTimeAsDate { get { return DateTime.MinValue.Date + DefaultEndTime; } }
    }

    public partial class GanttLayout
    {
        /// <summary>Date format of the bar texts; 255 is the file's default format.</summary>
        public int DateFormatType { get; set; } = 255;
        public bool AlwaysRollup { get; set; }
        public bool HideRollup { get; set; }
        public bool ShowSplit { get; set; } = true;
        public bool RoundBars { get; set; }
    }

    public partial class MPPFile
    {
        /// <summary>The titles of the task and resource fields, by field id.</summary>
        public Dictionary<int, ColumnTitle> ColumnsTask { get { return ColumnsTaskTitle.ToDictionary(c => c.ID); } }
        public Dictionary<int, ColumnTitle> ColumnsResource { get { return ColumnsResourceTitle.ToDictionary(c => c.ID); } }
        /// <summary>The custom fields (CustomField) by field id.</summary>
        public Hashtable Task_Custom_Fields { get; } = new Hashtable();
        public Hashtable Resource_Custom_Fields { get; } = new Hashtable();
        public Hashtable Resource_Enterprise_Extra_Fields { get; } = new Hashtable();
    }

    public partial class MPXCalendar
    {
        /// <summary>Calendar days (working or not) from the first date to the second.</summary>
        public double getFullDistance(DateTime from, DateTime to)
        {
            return (to - from).TotalDays;
        }
    }

    public partial class Resource
    {
        /// <summary>The views (by name) the resource is highlighted in.</summary>
        public List<string> Highlighted { get; } = new List<string>();
        public GroupStyle GroupStyle { get; set; }
    }

    public partial class Task
    {
        public GroupStyle GroupStyle { get; set; }
        /// <summary>The task's row is hidden in the view.</summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// The conditions of a bar style's "show for" and "hide for" task lists, as bits.
        /// </summary>
        [Flags]
        public enum StyleTaskFlags : long
        {
            Normal = 0x1,
            Milestone = 0x2,
            Summary = 0x4,
            Critical = 0x8,
            Noncritical = 0x10,
            Marked = 0x20,
            Unmarked = 0x40,
            Finished = 0x80,
            InProgress = 0x100,
            NotFinished = 0x200,
            NotStarted = 0x400,
            Split = 0x800,
            ProjectSummary = 0x1000,
            External = 0x2000,
            Rolledup = 0x4000000
        }

        static StyleTaskFlags Flags(Task task)
        {
            StyleTaskFlags flags = 0;
            bool milestone = task.Milestone.Bool;
            bool summary = task.Summary.Bool;
            if (!milestone && !summary) flags |= StyleTaskFlags.Normal;
            if (milestone) flags |= StyleTaskFlags.Milestone;
            if (summary) flags |= StyleTaskFlags.Summary;
            flags |= task.Critical.Bool ? StyleTaskFlags.Critical : StyleTaskFlags.Noncritical;
            flags |= task.Marked.Bool ? StyleTaskFlags.Marked : StyleTaskFlags.Unmarked;
            decimal done = task.PercentComplete.Percent;
            if (done >= 100) flags |= StyleTaskFlags.Finished;
            else flags |= StyleTaskFlags.NotFinished;
            if (done > 0 && done < 100) flags |= StyleTaskFlags.InProgress;
            if (done == 0) flags |= StyleTaskFlags.NotStarted;
            if (task.Metrics.Splits != null && task.Metrics.Splits.Length > 0) flags |= StyleTaskFlags.Split;
            if (task.UniqueID == 0) flags |= StyleTaskFlags.ProjectSummary;
            if (task.ExternalTask.Bool) flags |= StyleTaskFlags.External;
            if (task.Rollup.Bool) flags |= StyleTaskFlags.Rolledup;
            return flags;
        }

        /// <summary>
        /// A bar style applies to the task when the task meets every condition of the show list
        /// and none of the hide list.
        /// </summary>
        public static bool CheckStyleGantt(Task task, long showForTasks, long hideForTasks)
        {
            long flags = (long)Flags(task);
            return (flags & showForTasks) == showForTasks && (flags & hideForTasks) == 0;
        }

        static double Metric(Task task, int field)
        {
            switch (field)
            {
                case FieldConstants.TASK_START: return task.Metrics.Start;
                case FieldConstants.TASK_FINISH: return task.Metrics.Finish;
                case FieldConstants.TASK_BASELINE_START: return task.Metrics.BaselineStart;
                case FieldConstants.TASK_BASELINE_FINISH: return task.Metrics.BaselineFinish;
                case FieldConstants.TASK_DEADLINE: return task.Metrics.Deadline;
                // Complete through: the end of the progress bar.
                case 119:
                case 372: return task.Metrics.CompleteThrough;
                default: return double.NaN;
            }
        }

        /// <summary>
        /// Where a bar from one date field to another is drawn, in pixels (step per day) from the
        /// project's earliest start; false when a field has no date to draw (or, when ordered,
        /// the bar would end before it starts).
        /// </summary>
        public static bool SetDrawStartFinish(Task task, out double drawStart, out double drawFinish, int fromField, int toField, float step, bool ordered)
        {
            double from = Metric(task, fromField);
            double to = Metric(task, toField);
            drawStart = from * step;
            drawFinish = to * step;
            if (double.IsNaN(from) || double.IsNaN(to))
                return false;
            return !ordered || to >= from;
        }
    }
}
