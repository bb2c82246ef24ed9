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
    /// The zoom dialog picks the timescale and the first unit to show.
    /// </summary>
    public override void ShowZoom()
    {
      if (ganttControl.ShowZoomGantt == null)
        return;
      int offset = ganttControl.ShowZoomGantt(View.Timescale, mFile.DatePattern, AllTasks, mFile.EarliestStart, mFile.ProjectHeader.FinishDate, ganttControl.Width, false);
      // int.MinValue: the dialog has not been answered yet; its OK hands the offset on itself.
      if (offset != int.MinValue)
        ganttControl.AfterShowZoom(offset);
    }

    /// <summary>
    /// The timescale over the bars of the page's rows.
    /// </summary>
    protected override void PrintChart(Graphics g, float ox, float oy, float width, float height, int firstRow, int endRow)
    {
      ganttControl.mHeader?.DrawAt(g, ox, oy, width, true);
      g.Save();
      g.SetClip(new AlveTra.RectangleF(ox, oy, width, height));
      ganttControl.gantt.DrawPart(g, ox, oy + gridControl.TColumns.Height, width, height - gridControl.TColumns.Height, firstRow, endRow);
      g.Restore();
    }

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
