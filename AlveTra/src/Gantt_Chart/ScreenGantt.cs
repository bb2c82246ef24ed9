using System;
using System.Collections.Generic;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using ValdeTra.Mpp;

namespace AlveTra.Common.DrawShape
{
  /// <summary>
  /// Draws the Gantt chart beside the grid: the bars of each task row with the view's bar
  /// styles, placed by their dates on the timescale (x = days from StartDate times the pixels per
  /// day of the timescale's lowest shown tier), and the links from each predecessor's bar to its
  /// successor's.
  /// </summary>
  public class ScreenGantt
  {
    /// <summary>
    /// Makes the platform's path for drawn shapes; the platform sets it.
    /// </summary>
    public static Func<GraphicsPath> CreateGraphicsPath;

    static readonly Pen LinkPen = new Pen(Color.FromArgb(31, 73, 125));
    static readonly Pen GridPen = new Pen(Color.FromArgb(230, 230, 230));

    readonly AlveTra.GridControl.GridControl m_Grid;
    ViewData m_View;
    public Timescale mTimescale;
    /// <summary>
    /// The date at the chart's left edge.
    /// </summary>
    public DateTime StartDate;
    public float PixelsPerDay = 20;

    public ScreenGantt(AlveTra.GridControl.GridControl grid)
    {
      m_Grid = grid;
    }

    /// <summary>
    /// Takes the view's timescale and bar styles: the chart starts at the first lowest-tier unit
    /// of the project's earliest start, moved on by the scrolled units.
    /// </summary>
    public void SetTimescale(ViewData view, DateTime earliestStart, int scrolledUnits)
    {
      m_View = view;
      mTimescale = view.Timescale;
      Timescale.Tier tier = LowestTier(mTimescale);
      PixelsPerDay = PixelsPerDayOf(mTimescale);
      StartDate = AddUnits(UnitStart(earliestStart, tier.Units), tier.Units, tier.Count * scrolledUnits);
    }

    /// <summary>
    /// The lowest tier shown: the bottom one, or the middle one when it is shown alone.
    /// </summary>
    internal static Timescale.Tier LowestTier(Timescale timescale)
    {
      return timescale.Show > 1 ? timescale.BottomTier : timescale.MiddleTier;
    }

    internal static float PixelsPerDayOf(Timescale timescale)
    {
      Timescale.Tier tier = LowestTier(timescale);
      return UnitWidth(tier.Units) * timescale.Size / 100f / (float)UnitDays(tier.Units) / Math.Max(1, tier.Count);
    }

    /// <summary>
    /// Column width in pixels of one unit at 100%.
    /// </summary>
    internal static int UnitWidth(UnitsTypes units)
    {
      switch (units)
      {
        case UnitsTypes.Weeks:
        case UnitsTypes.Months:
        case UnitsTypes.Quarters:
        case UnitsTypes.Halves:
        case UnitsTypes.Years:
          return 40;
        default:
          return 20;
      }
    }

    internal static double UnitDays(UnitsTypes units)
    {
      switch (units)
      {
        case UnitsTypes.Minutes: return 1.0 / 1440;
        case UnitsTypes.Hours: return 1.0 / 24;
        case UnitsTypes.Weeks: return 7;
        case UnitsTypes.Thirdsofmonths: return 365.0 / 36;
        case UnitsTypes.Months: return 365.0 / 12;
        case UnitsTypes.Quarters: return 365.0 / 4;
        case UnitsTypes.Halves: return 365.0 / 2;
        case UnitsTypes.Years: return 365;
        default: return 1;
      }
    }

    internal static DateTime UnitStart(DateTime date, UnitsTypes units)
    {
      switch (units)
      {
        case UnitsTypes.Minutes: return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
        case UnitsTypes.Hours: return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
        case UnitsTypes.Weeks: return date.Date.AddDays(-(int)date.DayOfWeek);
        case UnitsTypes.Thirdsofmonths: return new DateTime(date.Year, date.Month, date.Day < 11 ? 1 : date.Day < 21 ? 11 : 21);
        case UnitsTypes.Months: return new DateTime(date.Year, date.Month, 1);
        case UnitsTypes.Quarters: return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
        case UnitsTypes.Halves: return new DateTime(date.Year, date.Month <= 6 ? 1 : 7, 1);
        case UnitsTypes.Years: return new DateTime(date.Year, 1, 1);
        default: return date.Date;
      }
    }

    internal static DateTime AddUnits(DateTime date, UnitsTypes units, int count)
    {
      switch (units)
      {
        case UnitsTypes.Minutes: return date.AddMinutes(count);
        case UnitsTypes.Hours: return date.AddHours(count);
        case UnitsTypes.Weeks: return date.AddDays(7 * count);
        case UnitsTypes.Thirdsofmonths: return date.AddDays(10 * count);
        case UnitsTypes.Months: return date.AddMonths(count);
        case UnitsTypes.Quarters: return date.AddMonths(3 * count);
        case UnitsTypes.Halves: return date.AddMonths(6 * count);
        case UnitsTypes.Years: return date.AddYears(count);
        default: return date.AddDays(count);
      }
    }

    public float GetX(DateTime date)
    {
      return (float)((date - StartDate).TotalDays * PixelsPerDay);
    }

    /// <summary>
    /// The box of a task row's bars at the row's top y: from the task's start to its finish, as
    /// high as the view's bars (at most half the row) and centred; a milestone is a square around
    /// its date.
    /// </summary>
    public AlveTra.RectangleF GetBarRectangle(Task task, float y, float rowHeight)
    {
      float left = GetX(task.Start.Date);
      float right = GetX(task.Finish.Date);
      float height = Math.Min(m_View != null ? m_View.GLayout.BarHeight : 12, rowHeight / 2);
      float top = y + (rowHeight - height) / 2;
      if (task.Milestone.Bool)
        return new AlveTra.RectangleF(left - height / 2, top, height, height);
      return new AlveTra.RectangleF(left, top, Math.Max(1, right - left), height);
    }

    /// <summary>
    /// Paints the bars of the visible rows (from the grid's first scrolled-in row) and the links
    /// between them.
    /// </summary>
    public void Draw(Graphics g, int height)
    {
      DrawPart(g, 0, 0, g.Clip.Width, height, Math.Max(0, m_Grid.vScrollBar_Value), int.MaxValue);
    }

    /// <summary>
    /// The task whose bar is at the point (chart coordinates, rows from the grid's first
    /// scrolled-in row), or null.
    /// </summary>
    public Task TaskAt(float x, float y)
    {
      float top = 0;
      for (int i = Math.Max(0, m_Grid.vScrollBar_Value); i < m_Grid.TRows.Count && top <= y; i++)
      {
        TRow row = m_Grid.TRows[i];
        if (!row.Visible)
          continue;
        Task task = row.Tag as Task;
        if (y < top + row.Height)
        {
          if (task == null || row.Tag2 != null || task.IsNull)
            return null;
          AlveTra.RectangleF bar = GetBarRectangle(task, top, row.Height);
          return x >= bar.X - 4 && x <= bar.Right + 4 ? task : null;
        }
        top += row.Height;
      }
      return null;
    }

    /// <summary>
    /// Paints the bars of the visible rows from firstRow up to (not including) endRow with the
    /// first row's top at oy and the chart's x of shift at ox.
    /// </summary>
    internal void DrawPart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, float shift = 0)
    {
      Dictionary<Task, AlveTra.RectangleF> bars = new Dictionary<Task, AlveTra.RectangleF>();
      float y = oy;
      for (int i = firstRow; i < m_Grid.TRows.Count && i < endRow && y < oy + height; i++)
      {
        TRow row = m_Grid.TRows[i];
        if (!row.Visible)
          continue;
        g.DrawLine(GridPen, ox, y + row.Height, ox + width, y + row.Height);
        Task task = row.Tag as Task;
        if (task != null && row.Tag2 == null && !task.IsNull)
        {
          AlveTra.RectangleF bar = GetBarRectangle(task, y, row.Height);
          bar.X += ox - shift;
          bars[task] = bar;
          DrawBars(g, task, bar, ox - shift);
        }
        y += row.Height;
      }
      foreach (KeyValuePair<Task, AlveTra.RectangleF> successor in bars)
      {
        foreach (MPPRelation relation in successor.Key.Predecessors)
        {
          AlveTra.RectangleF from;
          if (relation.RelTask == null || !bars.TryGetValue(relation.RelTask, out from))
            continue;
          MPPColor? color = m_View != null ? relation.RelTask.GetLinksColor(m_View.Name) : null;
          DrawLink(g, color.HasValue ? new Pen(ToColor(color.Value)) : LinkPen, from, successor.Value);
        }
      }
    }

    /// <summary>
    /// The task's bars, one for each span of dates that a style fitting the task draws (the
    /// last such style of the span, as Microsoft Project's styles do), in the order of the
    /// styles; box is the task's bar box, x0 the x of StartDate.
    /// </summary>
    void DrawBars(Graphics g, Task task, AlveTra.RectangleF box, float x0)
    {
      if (m_View == null)
        return;
      List<BarStyleGanttChart> styles = new List<BarStyleGanttChart>();
      foreach (BarStyleGanttChart style in m_View.BarStyles)
      {
        if (!Task.CheckStyleGantt(task, style.Style_ShowForTasks, style.Style_HideForTasks))
          continue;
        int same = styles.FindIndex(s => s.Style_From == style.Style_From && s.Style_To == style.Style_To && s.Style_Row == style.Style_Row);
        if (same >= 0)
          styles[same] = style;
        else
          styles.Add(style);
      }
      foreach (BarStyleGanttChart style in styles)
      {
        DateTime? from = FieldDate(task, style.Style_From);
        DateTime? to = FieldDate(task, style.Style_To);
        if (from == null || to == null || to < from)
          continue;
        float left = x0 + GetX(from.Value);
        float right = x0 + GetX(to.Value);
        DrawMiddle(g, style, left, Math.Max(right, left + 1), box.Y, box.Height);
        DrawEnd(g, style.Start_Shape, Brush(style.Start_Color, style.Color_RGB), left, box.Y, box.Height);
        DrawEnd(g, style.End_Shape, Brush(style.End_Color, style.Color_RGB), right, box.Y, box.Height);
      }
    }

    /// <summary>
    /// The style's bar from left to left + width in the box at top, for a legend.
    /// </summary>
    internal void DrawSample(Graphics g, BarStyleGanttChart style, float left, float top, float width, float height)
    {
      left += height / 2;
      width -= height;
      float right = style.Style_From == style.Style_To ? left + width / 2 : left + width;
      if (style.Style_From != style.Style_To)
        DrawMiddle(g, style, left, right, top, height);
      DrawEnd(g, style.Start_Shape, Brush(style.Start_Color, style.Color_RGB), style.Style_From == style.Style_To ? right : left, top, height);
      DrawEnd(g, style.End_Shape, Brush(style.End_Color, style.Color_RGB), right, top, height);
    }

    /// <summary>
    /// The date a bar style runs from or to; null when the task has none.
    /// </summary>
    static DateTime? FieldDate(Task task, int field)
    {
      MPPDate date;
      switch (field)
      {
        case FieldConstants.TASK_START: date = task.Start; break;
        case FieldConstants.TASK_FINISH: date = task.Finish; break;
        case FieldConstants.TASK_BASELINE_START: date = task.BaselineStart; break;
        case FieldConstants.TASK_BASELINE_FINISH: date = task.BaselineFinish; break;
        case FieldConstants.TASK_DEADLINE: date = task.Deadline; break;
        // Complete through: the end of the done part of the bar.
        case 119:
        case 372:
          decimal done = task.PercentComplete != null ? task.PercentComplete.Percent : 0;
          if (done <= 0)
            return null;
          return task.Start.Date + TimeSpan.FromTicks((long)((task.Finish.Date - task.Start.Date).Ticks * (double)done / 100));
        default: return null;
      }
      return date == null || date.Date == DateTime.MinValue ? (DateTime?)null : date.Date;
    }

    static Color ToColor(MPPColor color)
    {
      return Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    static Brush Brush(int color, int colorRGB)
    {
      return new Brush(ToColor(MPPColors.GetColor(color, colorRGB)));
    }

    /// <summary>
    /// The bar between the dates in the style's middle shape (PjBarShape: 1 the whole box, 2 its
    /// top half, 3 its middle third, 4 its bottom half, 5 to 7 a line at its top, middle or
    /// bottom) and pattern (0 hollow).
    /// </summary>
    static void DrawMiddle(Graphics g, BarStyleGanttChart style, float left, float right, float top, float height)
    {
      float y, h;
      switch (style.Middle_Shape)
      {
        case 1: y = top; h = height; break;
        case 2: y = top; h = height / 2; break;
        case 3: y = top + height / 3; h = height / 3; break;
        case 4: y = top + height / 2; h = height / 2; break;
        case 5: y = top; h = 2; break;
        case 6: y = top + height / 2 - 1; h = 2; break;
        case 7: y = top + height - 2; h = 2; break;
        default: return;
      }
      AlveTra.RectangleF rect = new AlveTra.RectangleF(left, y, right - left, h);
      Color color = ToColor(MPPColors.GetColor(style.Middle_Color, style.Color_RGB));
      if (style.Middle_Pattern == 0)
        g.DrawRectangle(new Pen(color), rect);
      else
        g.FillRectangle(new Brush(color), rect);
    }

    /// <summary>
    /// A shape at the bar's end (PjBarEndShape: 1 house, 2 upside-down house, 3 diamond) as high
    /// as the box, centred on x.
    /// </summary>
    static void DrawEnd(Graphics g, int shape, Brush brush, float x, float top, float height)
    {
      float half = height / 2;
      switch (shape)
      {
        case 1:
          g.FillPolygon(brush, new[] { new PointF(x, top), new PointF(x + half, top + half), new PointF(x + half, top + height), new PointF(x - half, top + height), new PointF(x - half, top + half) });
          break;
        case 2:
          g.FillPolygon(brush, new[] { new PointF(x - half, top), new PointF(x + half, top), new PointF(x + half, top + half), new PointF(x, top + height), new PointF(x - half, top + half) });
          break;
        case 3:
          g.FillPolygon(brush, new[] { new PointF(x, top), new PointF(x + half, top + half), new PointF(x, top + height), new PointF(x - half, top + half) });
          break;
      }
    }

    /// <summary>
    /// Finish-to-start elbow: out of the predecessor's end, down to the successor's row, into its
    /// start with an arrow head.
    /// </summary>
    static void DrawLink(Graphics g, Pen pen, AlveTra.RectangleF from, AlveTra.RectangleF to)
    {
      float x1 = from.Right;
      float y1 = from.Y + from.Height / 2;
      float x2 = Math.Max(to.X, x1 + 4);
      float y2 = to.Y;
      g.DrawLine(pen, x1, y1, x2, y1);
      g.DrawLine(pen, x2, y1, x2, y2);
      g.FillPolygon(new Brush(pen.Color), new[] { new PointF(x2 - 3, y2 - 4), new PointF(x2 + 3, y2 - 4), new PointF(x2, y2) });
    }
  }
}
