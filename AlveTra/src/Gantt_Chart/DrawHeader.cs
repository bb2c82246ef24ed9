using System;
using System.Globalization;
using AlveTra.Common.DrawShape;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using ValdeTra.Mpp;

namespace AlveTra.Gantt_Chart
{
  /// <summary>
  /// A panel that the platform double-buffers; repaint requests go through OnInvalidate.
  /// </summary>
  public class PanelDB : Panel
  {
  }

  /// <summary>
  /// Background of a timescale header: the band of bottom-tier units from a date.
  /// </summary>
  public abstract class DrawHeadBack
  {
    protected DateTime m_Date;

    public void SetDate(DateTime date)
    {
      m_Date = date;
    }

    public abstract void Draw(Graphics g, bool drawBackground);
  }

  /// <summary>
  /// The timescale header over a Gantt chart or usage grid: the tiers shown (the middle one, the
  /// bottom one under it, the top one over them), each unit a cell with its label, starting at
  /// the set date.
  /// </summary>
  public class DrawHeader : DrawHeadBack
  {
    static readonly Font HeaderFont = new Font("Arial", 7.9f);
    static readonly Brush TextBrush = new Brush(Color.Black);
    static readonly Brush BackBrush = new Brush(Color.FromArgb(240, 240, 240));
    static readonly Pen LinePen = new Pen(Color.FromArgb(192, 192, 192));

    readonly ViewData m_View;
    readonly Timescale m_Timescale;

    public DrawHeader(ViewData view, Timescale timescale, DateTime date, DateTime earliestStart, DateTime projectFinish, MPPDatePattern datePattern, object owner)
    {
      m_View = view;
      m_Timescale = timescale;
      m_Date = date;
    }

    public override void Draw(Graphics g, bool drawBackground)
    {
      DrawAt(g, 0, 0, g.Clip.Width, drawBackground);
    }

    /// <summary>
    /// Paints the header with its top left corner at (ox, oy), as wide as width, from the x of
    /// shift on.
    /// </summary>
    internal void DrawAt(Graphics g, float ox, float oy, float width, bool drawBackground, float shift = 0)
    {
      System.Collections.Generic.List<Timescale.Tier> tiers = new System.Collections.Generic.List<Timescale.Tier>();
      if (m_Timescale.ShowTopTier)
        tiers.Add(m_Timescale.TopTier);
      tiers.Add(m_Timescale.MiddleTier);
      if (m_Timescale.ShowBottomTier)
        tiers.Add(m_Timescale.BottomTier);
      float tierHeight = m_Timescale.Height / (float)tiers.Count;
      if (drawBackground)
        g.FillRectangle(BackBrush, new AlveTra.RectangleF(ox, oy, width, m_Timescale.Height));
      for (int i = 0; i < tiers.Count; i++)
        DrawTier(g, tiers[i], ox, oy + i * tierHeight, tierHeight, width, shift);
    }

    /// <summary>
    /// Cells of one tier; the x of a date uses the lowest tier's pixels per day, as the chart does.
    /// </summary>
    void DrawTier(Graphics g, Timescale.Tier tier, float ox, float y, float height, float width, float shift)
    {
      float pixelsPerDay = ScreenGantt.PixelsPerDayOf(m_Timescale);
      DateTime start = ScreenGantt.UnitStart(m_Date, ScreenGantt.LowestTier(m_Timescale).Units);
      DateTime unit = ScreenGantt.UnitStart(start.AddDays(shift / pixelsPerDay), tier.Units);
      StringFormat format = new StringFormat { Alignment = StringAlignment.Center };
      while (true)
      {
        DateTime next = ScreenGantt.AddUnits(unit, tier.Units, Math.Max(1, tier.Count));
        float x1 = (float)((unit - start).TotalDays * pixelsPerDay) - shift;
        float x2 = (float)((next - start).TotalDays * pixelsPerDay) - shift;
        if (x1 >= width)
          break;
        AlveTra.RectangleF cell = new AlveTra.RectangleF(ox + x1, y, x2 - x1, height);
        g.DrawRectangle(LinePen, cell);
        g.DrawString(Label(unit, tier.Units), HeaderFont, TextBrush, cell, format);
        unit = next;
      }
    }

    static string Label(DateTime date, UnitsTypes units)
    {
      switch (units)
      {
        case UnitsTypes.Minutes: return date.ToString("HH:mm", CultureInfo.CurrentCulture);
        case UnitsTypes.Hours: return date.ToString("HH", CultureInfo.CurrentCulture);
        case UnitsTypes.Days: return date.ToString("ddd", CultureInfo.CurrentCulture).Substring(0, 1);
        case UnitsTypes.Weeks: return date.ToString("MMM d, yy", CultureInfo.CurrentCulture);
        case UnitsTypes.Months: return date.ToString("MMM", CultureInfo.CurrentCulture);
        case UnitsTypes.Quarters: return "Q" + ((date.Month - 1) / 3 + 1);
        case UnitsTypes.Halves: return "H" + (date.Month <= 6 ? 1 : 2);
        case UnitsTypes.Years: return date.Year.ToString(CultureInfo.CurrentCulture);
        default: return date.Day.ToString(CultureInfo.CurrentCulture);
      }
    }
  }
}
