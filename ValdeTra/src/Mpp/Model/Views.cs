using System;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A text style of a view's item kind (TextStyles[2] normal tasks, [3] critical, [4] summary,
    /// [5] milestone, ...). Colours are ARGB.
    /// </summary>
    public partial class TextStyle
    {
        public string FontName { get; set; } = "Arial";
        public float FontSize { get; set; } = 8;
        public int color { get; set; } = unchecked((int)0xff000000);
        public int backColor { get; set; } = unchecked((int)0xffffffff);
        public int backPattern { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }

        public TextStyle()
        {
        }

        public TextStyle(TextStyleEx style)
        {
            FontName = style.FontName;
            FontSize = style.FontSize;
            color = style.color;
            backColor = style.backColor;
            backPattern = style.backPattern;
            Bold = style.Bold;
            Italic = style.Italic;
            Underline = style.Underline;
        }
    }

    /// <summary>
    /// The text style of one task row or cell. A colour that was never given is "unset" and is
    /// taken from the view's style; a Cleared style stands for "formatting removed".
    /// </summary>
    public partial class TextStyleEx
    {
        public string FontName { get; set; } = "Arial";
        public float FontSize { get; set; } = 8;
        public int color { get; set; } = unchecked((int)0xff000000);
        public int backColor { get; set; } = unchecked((int)0xffffffff);
        public int darkBackColor { get; set; } = unchecked((int)0xffffffff);
        public int backPattern { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikethrough { get; set; }
        public bool isTextColorUnset { get; set; } = true;
        public bool isBackColorUnset { get; set; } = true;
        public bool isStyleUnset { get; set; } = true;
        public bool Cleared { get; set; }

        public TextStyleEx()
        {
        }

        public TextStyleEx(string fontName, float fontSize, int textColor, bool bold, bool italic, bool underline, bool strikethrough)
        {
            FontName = fontName;
            FontSize = fontSize;
            color = textColor;
            Bold = bold;
            Italic = italic;
            Underline = underline;
            Strikethrough = strikethrough;
            isTextColorUnset = isStyleUnset = false;
        }

        public TextStyleEx(TextStyle style)
        {
            FontName = style.FontName;
            FontSize = style.FontSize;
            color = style.color;
            backColor = darkBackColor = style.backColor;
            backPattern = style.backPattern;
            Bold = style.Bold;
            Italic = style.Italic;
            Underline = style.Underline;
            isTextColorUnset = isBackColorUnset = isStyleUnset = false;
        }

        /// <summary>
        /// The style with its unset colours taken from the view's style.
        /// </summary>
        public TextStyleEx(TextStyleEx style, TextStyle viewStyle)
        {
            FontName = style.FontName;
            FontSize = style.FontSize;
            Bold = style.Bold;
            Italic = style.Italic;
            Underline = style.Underline;
            Strikethrough = style.Strikethrough;
            isStyleUnset = style.isStyleUnset;
            color = style.isTextColorUnset ? viewStyle.color : style.color;
            if (style.isBackColorUnset)
            {
                backColor = darkBackColor = viewStyle.backColor;
                backPattern = viewStyle.backPattern;
            }
            else
            {
                backColor = style.backColor;
                darkBackColor = style.darkBackColor;
                backPattern = style.backPattern;
            }
            isTextColorUnset = isBackColorUnset = false;
        }
    }

    /// <summary>A column of a view's table.</summary>
    public partial class Column
    {
        public int FieldType { get; set; }
        public string Title { get; set; } = "";
        /// <summary>Width in characters.</summary>
        public int Width { get; set; } = 10;
        /// <summary>0 left, 1 centre, 2 right.</summary>
        public int AlignData { get; set; }

        /// <summary>
        /// True for the task date fields that mean a finish: a date entered without a time gets
        /// the end of the working day.
        /// </summary>
        public static bool IsTaskFinishDate(int field)
        {
            switch (field)
            {
                case FieldConstants.TASK_FINISH:
                case FieldConstants.TASK_ACTUAL_FINISH:
                case FieldConstants.TASK_BASELINE_FINISH:
                case FieldConstants.TASK_DEADLINE:
                case FieldConstants.TASK_FINISH1:
                case FieldConstants.TASK_FINISH2:
                case FieldConstants.TASK_FINISH3:
                case FieldConstants.TASK_FINISH4:
                case FieldConstants.TASK_FINISH5:
                case FieldConstants.TASK_FINISH6:
                case FieldConstants.TASK_FINISH7:
                case FieldConstants.TASK_FINISH8:
                case FieldConstants.TASK_FINISH9:
                case FieldConstants.TASK_FINISH10:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>A Gantt bar style given to one task.</summary>
    public partial class BarStyleGanttChartEx
    {
    }

    /// <summary>
    /// A task's formatting in one view: text styles by field id (0xFFFF is the whole row), bar
    /// styles and the number of Gantt rows.
    /// </summary>
    public class Format
    {
        public const int AllFields = 0xFFFF;

        public Hashtable TextStyles { get; set; } = new Hashtable();
        public bool HasTextStyles { get; set; }
        public ArrayList BarStyles { get; set; } = new ArrayList();
        public bool HasBarStyles { get; set; }
        public int Rows { get; set; } = 1;

        public void SetTextStyle(TextStyleEx style, int field)
        {
            TextStyles[field] = style;
            HasTextStyles = true;
        }

        /// <summary>
        /// Removes the formatting of the field (of every field for the whole row): a Cleared
        /// style stands in its place so the view's style shows.
        /// </summary>
        public void ClearFormatting(int field)
        {
            if (field == AllFields) TextStyles.Clear();
            TextStyles[field] = new TextStyleEx { Cleared = true };
            HasTextStyles = true;
        }
    }

    /// <summary>
    /// A view of the project (Gantt chart, task sheet ...) with its text styles.
    /// </summary>
    public partial class ViewData
    {
        public MPPFile mFile { get; set; }
        public string Name { get; set; } = "";
        public ScreenTypes ScreenType { get; set; }
        public bool HasNoGroup { get; set; } = true;
        /// <summary>The styles of the item kinds, by index (see TextStyle).</summary>
        public TextStyle[] TextStyles { get; set; } = Enumerable.Range(0, 19).Select(i => new TextStyle()).ToArray();

        /// <summary>
        /// Rebuilds the tasks rolled up onto their summaries: each task marked Rollup is shown on
        /// every summary above it. With show false the roll-ups are only cleared.
        /// </summary>
        public void SetRollupTasks(bool show)
        {
            if (mFile == null) return;
            foreach (Task t in mFile.AllTasks) t.RollupTasks.Clear();
            if (!show) return;
            foreach (Task t in mFile.AllTasks)
            {
                if (t.IsNull || t.Rollup == null || !t.Rollup.Bool) continue;
                for (var p = t.ParentTask; p != null && p != t; p = p.ParentTask) p.RollupTasks.Add(t);
            }
        }
    }
}
