using System;
using AlveTra.Gantt_Chart;
using AlveTra.PseudoDrawing;
using ValdeTra.Mpp;

namespace AlveTra.Screens
{
  /// <summary>
  /// The Gantt chart screen: the task grid with the bars chart beside it, both scrolled together.
  /// </summary>
  public class SGanttChart : ScreenControl
  {
    public AlveTra.GridControl.GridControl gridControl;
    public GanttControl ganttControl;
    public Action<Task> ShowTaskInfo;
    public Action<Task> ShowTaskInfoNotes;
    public Action<Task, bool> ShowRecurringTaskInfo;

    public SGanttChart()
    {
      gridControl = new AlveTra.GridControl.GridControl();
      gridControl.ScreenControlParent = this;
      gridControl.ShowTaskInfo = (task, field) =>
      {
        if (field is int && (int)field == FieldConstants.TASK_NOTES)
          ShowTaskInfoNotes?.Invoke(task);
        else
          ShowTaskInfo?.Invoke(task);
      };
      gridControl.ShowReccuringTaskInfo = task => ShowRecurringTaskInfo?.Invoke(task, false);
      ganttControl = new GanttControl(this);
      ganttControl.OnShowTaskInfoDialog = task => ShowTaskInfo?.Invoke(task);
      gridControl.AfterExpand += delegate { ScrollRangeUpdate(); ganttControl.Invalidate(true); };
      gridControl.AfterCollapse += delegate { ScrollRangeUpdate(); ganttControl.Invalidate(true); };
    }

    public override AlveTra.GridControl.GridControl GetGridControl()
    {
      return gridControl;
    }

    public override void Fill(MPPFile file, string viewName)
    {
      base.Fill(file, viewName);
      ganttControl.RefreshItems(false);
    }

    public override void RefreshScreen(bool refill)
    {
      base.RefreshScreen(refill);
      ganttControl.RefreshItems(true);
    }

    public override void ScrollVTo(int index)
    {
      base.ScrollVTo(index);
      ganttControl.Invalidate(true);
    }

    /// <summary>
    /// The zoom dialog picks the timescale and the first unit to show; it fits the time asked for
    /// into the chart's width in the units the chart draws in (the bars' panel, once drawn).
    /// </summary>
    public override void ShowZoom()
    {
      if (ganttControl.ShowZoomGantt == null)
        return;
      int width = ganttControl.panelTasks.Width > 0 ? ganttControl.panelTasks.Width : ganttControl.Width;
      // "Selected tasks" fits the selected rows' tasks; all of them when none is selected
      ValdeTra.Support.Collections.ArrayList tasks = new ValdeTra.Support.Collections.ArrayList();
      foreach (AlveTra.GridControl.TRow row in gridControl.GetSelectedRows())
        if (row.Tag is Task)
          tasks.Add(row.Tag);
      int offset = ganttControl.ShowZoomGantt(View.Timescale, mFile.DatePattern, tasks.Count > 0 ? tasks : AllTasks, mFile.EarliestStart, mFile.ProjectHeader.FinishDate, width, false);
      // int.MinValue: the dialog has not been answered yet; its OK hands the offset on itself.
      if (offset != int.MinValue)
        ganttControl.AfterShowZoom(offset);
    }

    /// <summary>
    /// The x in the chart of its first lowest-tier unit of the project's start: the printout
    /// starts there, wherever the chart is scrolled to.
    /// </summary>
    float PrintStartX
    {
      get
      {
        Timescale.Tier tier = AlveTra.Common.DrawShape.ScreenGantt.LowestTier(View.Timescale);
        return ganttControl.gantt.GetX(AlveTra.Common.DrawShape.ScreenGantt.UnitStart(mFile.EarliestStart, tier.Units));
      }
    }

    /// <summary>
    /// From the project's start to the end of the lowest-tier unit of its finish.
    /// </summary>
    protected override float ChartPrintWidth
    {
      get
      {
        if (ganttControl.mHeader == null)
          return 0;
        Timescale.Tier tier = AlveTra.Common.DrawShape.ScreenGantt.LowestTier(View.Timescale);
        DateTime end = AlveTra.Common.DrawShape.ScreenGantt.AddUnits(AlveTra.Common.DrawShape.ScreenGantt.UnitStart(mFile.ProjectHeader.FinishDate, tier.Units), tier.Units, Math.Max(1, tier.Count));
        return ganttControl.gantt.GetX(end) - PrintStartX;
      }
    }

    /// <summary>
    /// The timescale over the bars of the page's rows, from the x of shift after the project's
    /// start on.
    /// </summary>
    protected override void PrintChart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow, float shift)
    {
      shift += PrintStartX;
      g.Save();
      g.SetClip(new AlveTra.RectangleF(ox, oy, width, height));
      ganttControl.mHeader?.DrawAt(g, ox, oy, width, true, shift);
      ganttControl.gantt.DrawPart(g, ox, oy + gridControl.TColumns.Height, width, height - gridControl.TColumns.Height, firstRow, endRow, shift);
      g.Restore();
    }

    const float LegendItemWidth = 160, LegendItemHeight = 16;

    int LegendColumns(float width)
    {
      return Math.Max(1, (int)(width / LegendItemWidth));
    }

    /// <summary>
    /// A line of LegendItemHeight for each LegendColumns of the view's bar styles.
    /// </summary>
    protected override float LegendHeight
    {
      get
      {
        Velvario.Print.Margins margins = PageSettings.GetMargins();
        float width = PageSettings.PrinterSettings.DefaultPageSettings.PaperSize.Width - margins.Left - margins.Right;
        int styles = View.BarStyles.Count;
        return styles == 0 ? 0 : (float)Math.Ceiling(styles / (double)LegendColumns(width)) * LegendItemHeight + 8;
      }
    }

    /// <summary>
    /// Each bar style of the view: a sample of its bar and its name.
    /// </summary>
    protected override void PrintLegend(Graphics g, AlveTra.RectangleF rect)
    {
      int columns = LegendColumns(rect.Width);
      int i = 0;
      foreach (BarStyleGanttChart style in View.BarStyles)
      {
        float x = rect.X + i % columns * LegendItemWidth;
        float y = rect.Y + 4 + i / columns * LegendItemHeight;
        ganttControl.gantt.DrawSample(g, style, x + 4, y + 3, 36, LegendItemHeight - 6);
        g.DrawString(style.Style_Name, LegendFont, LegendBrush, new AlveTra.RectangleF(x + 48, y, LegendItemWidth - 48, LegendItemHeight), new StringFormat());
        i++;
      }
      g.DrawRectangle(new Pen(Color.Black), rect);
    }

    static readonly Font LegendFont = new Font("Arial", 7.9f);
    static readonly Brush LegendBrush = new Brush(Color.Black);

    /// <summary>
    /// Scrolls the chart so the focused task's bar starts at its left edge.
    /// </summary>
    public override void ScrollToTask()
    {
      Task task = gridControl.FocusedCell != null ? gridControl.FocusedCell.PRow.Tag as Task : null;
      if (task == null || task.IsNull)
        return;
      Timescale timescale = View.Timescale;
      Timescale.Tier tier = timescale.Show > 1 ? timescale.BottomTier : timescale.MiddleTier;
      float unitWidth = ganttControl.gantt.PixelsPerDay * (float)AlveTra.Common.DrawShape.ScreenGantt.UnitDays(tier.Units) * Math.Max(1, tier.Count);
      float x = ganttControl.gantt.GetX(task.Start.Date);
      ganttControl.hScrollBar.Value = Math.Max(0, ganttControl.hScrollBar.Value + (int)Math.Floor(x / unitWidth));
    }

    public override void ZoomChanged()
    {
      ganttControl.RefreshItems(true);
    }
  }
}
