using System;
using System.Collections;
using System.Collections.Generic;
using ValdeTra.Mpp;

namespace AlveTra.GridControl
{
  /// <summary>
  /// The grid's rows. Built from the view's items in display order: tasks under their summary
  /// tasks by outline level, resources; usage screens add a row per assignment under its task or
  /// resource. Rows under a collapsed row are hidden.
  /// </summary>
  public class TRowsCollection : IEnumerable<TRow>
  {
    readonly List<TRow> m_Rows = new List<TRow>();
    readonly GridControl m_Grid;
    readonly TColumnsCollection m_Columns;
    public int Highlight = -1;

    /// <summary>
    /// An empty collection, filled with blank rows by Add(null).
    /// </summary>
    public TRowsCollection(GridControl parentGrid, TColumnsCollection columns)
    {
      m_Grid = parentGrid;
      m_Columns = columns;
    }

    public TRowsCollection(GridControl parentGrid, ValdeTra.Support.Collections.ArrayList items, TColumnsCollection columns, bool showProjectSummaryTask)
      : this(parentGrid, items, columns, showProjectSummaryTask, ScreenTypes.GanttChart)
    {
    }

    public TRowsCollection(GridControl parentGrid, ValdeTra.Support.Collections.ArrayList items, TColumnsCollection columns, bool showProjectSummaryTask, ScreenTypes screenType)
      : this(parentGrid, columns)
    {
      if (items == null)
        return;
      List<TRow> outline = new List<TRow>();
      foreach (object item in items)
      {
        Task task = item as Task;
        if (task != null)
        {
          if (task.UniqueID == 0 && !showProjectSummaryTask)
            continue;
          // The parent is the nearest row above with a lower outline level.
          while (outline.Count > 0 && ((Task)outline[outline.Count - 1].Tag).OutlineLevel >= task.OutlineLevel)
            outline.RemoveAt(outline.Count - 1);
          TRow parent = outline.Count > 0 ? outline[outline.Count - 1] : null;
          TRow row = AddRow(task, parent, null);
          outline.Add(row);
          if (screenType == ScreenTypes.TaskUsage)
          {
            foreach (ResourceAssignment assignment in task.ResourceAssignments)
              AddRow(assignment.Resource, row, assignment);
            row.Expanded = !task.Collapsed;
          }
          else if (task.Summary.Bool || task.IsSubproject)
            row.Expanded = !task.Collapsed;
        }
        else
        {
          Resource resource = (Resource)item;
          TRow row = AddRow(resource, null, null);
          if (screenType == ScreenTypes.ResourceUsage)
          {
            foreach (ResourceAssignment assignment in resource.ResourceAssignments)
              AddRow(assignment.Task, row, assignment);
            row.Expanded = !resource.CollapsedInResourceUsage;
          }
        }
      }
    }

    TRow AddRow(object tag, TRow parent, object tag2)
    {
      TRow row = new TRow(m_Grid, tag, m_Columns.GetList(), parent, tag2);
      if (parent != null)
        row.Visible = parent.Visible && parent.Expanded;
      m_Rows.Add(row);
      return row;
    }

    public int Count { get { return m_Rows.Count; } }

    public TRow this[int index] { get { return m_Rows[index]; } }

    public int IndexOf(TRow row)
    {
      return m_Rows.IndexOf(row);
    }

    /// <summary>
    /// Adds a row for the item; null adds a blank row.
    /// </summary>
    public void Add(object item)
    {
      AddRow(item, null, null);
    }

    public List<TRow> GetList()
    {
      return m_Rows;
    }

    public IEnumerator<TRow> GetEnumerator()
    {
      return m_Rows.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return m_Rows.GetEnumerator();
    }

    public void Dispose()
    {
      foreach (TRow row in m_Rows)
        row.Dispose();
      m_Rows.Clear();
    }
  }
}
