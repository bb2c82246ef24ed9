using System;
using AlveTra.Common.DrawShape;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Screens;
using ValdeTra.Mpp;
using ArrayList = ValdeTra.Support.Collections.ArrayList;

namespace AlveTra.Gantt_Chart
{
  /// <summary>
  /// The chart half of a Gantt screen: the timescale header over the bars. The horizontal scroll
  /// bar moves the chart by whole bottom-tier units.
  /// </summary>
  public class GanttControl : UserControl
  {
    public delegate int ShowZoomGanttDelegate(Timescale timescale, MPPDatePattern datePattern, ArrayList tasks, DateTime earliestStart, DateTime projectFinish, int widthZoom, bool usage);

    public ScreenGantt gantt;
    public HScrollBarAdv hScrollBar = new HScrollBarAdv();
    public Control panelTasks = new Control();
    public PanelDB panelHeader = new PanelDB();
    public DrawHeader mHeader;
    public Action<Task> OnShowBarStyleDialog;
    public Action<Task> OnShowTaskInfoDialog;
    public ShowZoomGanttDelegate ShowZoomGantt;
    SGanttChart m_Chart;

    public GanttControl(SGanttChart chart)
    {
      m_Chart = chart;
      gantt = new ScreenGantt(chart.gridControl);
      hScrollBar.Name = "hScrollBar";
      hScrollBar.ValueChanged += delegate { RefreshItems(true); };
    }

    /// <summary>
    /// Takes the view's timescale again, keeping the scroll position when asked.
    /// </summary>
    public void RefreshItems(bool keepScroll)
    {
      ViewData view = m_Chart.View;
      MPPFile file = m_Chart.mFile;
      if (view == null || file == null)
        return;
      if (!keepScroll)
      {
        hScrollBar.RaiseEvents = false;
        hScrollBar.Value = 0;
        hScrollBar.RaiseEvents = true;
      }
      gantt.SetTimescale(view, file.EarliestStart, hScrollBar.Value);
      // one header for the timescale view that drew it at set-up; it follows the chart's start date
      if (mHeader == null)
        mHeader = new DrawHeader(view, view.Timescale, gantt.StartDate, file.EarliestStart, file.ProjectHeader.FinishDate, file.DatePattern, this);
      else
        mHeader.SetDate(gantt.StartDate);
      Invalidate(true);
    }

    /// <summary>
    /// A double tap on a task's bar (at the point in chart units) opens the task's information.
    /// </summary>
    public void OnDoubleClick(MouseEventArgs e)
    {
      Task task = gantt.TaskAt(e.X, e.Y);
      if (task != null)
        OnShowTaskInfoDialog?.Invoke(task);
    }

    /// <summary>
    /// After the zoom dialog the chart starts the given number of units after the earliest start.
    /// </summary>
    public void AfterShowZoom(int unitOffset)
    {
      hScrollBar.Value = unitOffset;
      RefreshItems(true);
    }

    public override void Invalidate(bool invalidateChildren = false)
    {
      base.Invalidate(invalidateChildren);
      if (invalidateChildren)
      {
        panelTasks.Invalidate();
        panelHeader.Invalidate();
      }
    }

    public void Dispose()
    {
      OnInvalidate = null;
    }
  }
}
