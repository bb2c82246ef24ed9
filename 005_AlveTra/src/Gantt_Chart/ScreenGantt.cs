using System;
using System.Collections.Generic;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using ValdeTra.Mpp;

namespace AlveTra.Common.DrawShape
{
  /// <summary>
  /// Draws the Gantt chart beside the grid: one bar per task row, placed by its dates on the
  /// timescale (x = days from StartDate times the pixels per day of the timescale's bottom tier),
  /// and the links from each predecessor's bar to its successor's.
  /// </summary>
  public class ScreenGantt
  {
    /// <summary>
    /// Makes the platform's path for drawn shapes; the platform sets it.
    /// </summary>
    public static Func<GraphicsPath> CreateGraphicsPath;

    static readonly Brush TaskBrush = new Brush(Color.FromArgb(84, 141, 212));
    static readonly Brush ProgressBrush = new Brush(Color.FromArgb(31, 73, 125));
    static readonly Brush SummaryBrush = new Brush(Color.Black);
    static readonly Pen LinkPen = new Pen(Color.FromArgb(31, 73, 125));
    static readonly Pen GridPen = new Pen(Color.FromArgb(230, 230, 230));

    readonly AlveTra.GridControl.GridControl m_Grid;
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
    /// Takes the view's timescale: the chart starts at the first bottom-tier unit of the
    /// project's earliest start, moved on by the scrolled units.
    /// </summary>
    public void SetTimescale(ViewData view, DateTime earliestStart, int scrolledUnits)
    {
      mTimescale = view.Timescale;
      Timescale.Tier tier = mTimescale.Show > 1 ? mTimescale.BottomTier : mTimescale.MiddleTier;
      PixelsPerDay = UnitWidth(tier.Units) * mTimescale.Size / 100f / (float)UnitDays(tier.Units) / Math.Max(1, tier.Count);
      StartDate = AddUnits(UnitStart(earliestStart, tier.Units), tier.Units, tier.Count * scrolledUnits);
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
    /// The bar of a task row at the row's top y: from its start to its finish, a third of the row
    /// high and centred; a milestone is a square around its date.
    /// </summary>
    public AlveTra.RectangleF GetBarRectangle(Task task, float y, float rowHeight)
    {
      float left = GetX(task.Start.Date);
      float right = GetX(task.Finish.Date);
      float height = rowHeight / 3;
      if (task.Milestone.Bool)
        return new AlveTra.RectangleF(left - height, y + height, 2 * height, height);
      return new AlveTra.RectangleF(left, y + height, Math.Max(1, right - left), height);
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
    /// Paints the bars of the visible rows from firstRow up to (not including) endRow with the
    /// chart's left edge at ox and the first row's top at oy.
    /// </summary>
    internal void DrawPart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow)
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
          bar.X += ox;
          bars[task] = bar;
          DrawBar(g, task, bar);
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
          DrawLink(g, from, successor.Value);
        }
      }
    }

    void DrawBar(Graphics g, Task task, AlveTra.RectangleF bar)
    {
      if (task.Milestone.Bool)
      {
        float cx = bar.X + bar.Width / 2;
        float cy = bar.Y + bar.Height / 2;
        g.FillPolygon(SummaryBrush, new[] { new PointF(cx, bar.Y), new PointF(bar.Right, cy), new PointF(cx, bar.Bottom), new PointF(bar.X, cy) });
      }
      else if (task.Summary.Bool)
      {
        g.FillRectangle(SummaryBrush, new AlveTra.RectangleF(bar.X, bar.Y, bar.Width, bar.Height / 2));
        g.FillPolygon(SummaryBrush, new[] { new PointF(bar.X, bar.Y), new PointF(bar.X + bar.Height / 2, bar.Y), new PointF(bar.X, bar.Bottom) });
        g.FillPolygon(SummaryBrush, new[] { new PointF(bar.Right, bar.Y), new PointF(bar.Right - bar.Height / 2, bar.Y), new PointF(bar.Right, bar.Bottom) });
      }
      else
      {
        g.FillRectangle(TaskBrush, bar);
        float done = bar.Width * (float)task.PercentComplete.Percent / 100f;
        if (done > 0)
          g.FillRectangle(ProgressBrush, new AlveTra.RectangleF(bar.X, bar.Y + bar.Height / 3, done, bar.Height / 3));
      }
    }

    /// <summary>
    /// Finish-to-start elbow: out of the predecessor's end, down to the successor's row, into its
    /// start with an arrow head.
    /// </summary>
    static void DrawLink(Graphics g, AlveTra.RectangleF from, AlveTra.RectangleF to)
    {
      float x1 = from.Right;
      float y1 = from.Y + from.Height / 2;
      float x2 = Math.Max(to.X, x1 + 4);
      float y2 = to.Y;
      g.DrawLine(LinkPen, x1, y1, x2, y1);
      g.DrawLine(LinkPen, x2, y1, x2, y2);
      g.FillPolygon(new Brush(LinkPen.Color), new[] { new PointF(x2 - 3, y2 - 4), new PointF(x2 + 3, y2 - 4), new PointF(x2, y2) });
    }
  }
}
