using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using ValdeTra.Mpp;

namespace AlveTra.GridControl
{
  /// <summary>
  /// One row of the grid: a task, a resource or (with Tag2 set) an assignment under its parent
  /// row, or a blank row when Tag is null. Collapsing a row hides every row under it.
  /// </summary>
  public class TRow
  {
    /// <summary>
    /// Pixels of indent per outline level.
    /// </summary>
    public static int IndentStep = 20;
    /// <summary>
    /// Room before the text of an outline row for its plus/minus box.
    /// </summary>
    const int PlusMinusWidth = 16;

    public GridControl ParentGrid;
    public object Tag;
    public object Tag2;
    public TRow Parent;
    public List<TRow> Children = new List<TRow>();
    public List<TCell> Cells = new List<TCell>();
    public int Height;
    public bool Visible = true;
    public bool Selected;
    public bool External;
    public bool ConcurentEditable;
    /// <summary>
    /// Lines the row takes in a network diagram.
    /// </summary>
    public int Rows = 1;
    bool m_Expanded = true;

    public TRow(GridControl parentGrid, object tag, List<TColumn> columns, TRow parent, object tag2)
    {
      ParentGrid = parentGrid;
      Tag = tag;
      Tag2 = tag2;
      Parent = parent;
      if (parent != null)
        parent.Children.Add(this);
      ViewData view = parentGrid.mView;
      Height = view == null ? DefaultHeight : Math.Max(view.MinRowHeight, view.GLayout.BarHeight);
      foreach (TColumn column in columns)
        Cells.Add(new TCell(column, this, tag2 ?? tag));
    }

    const int DefaultHeight = 18;

    /// <summary>
    /// Outline level: a task's outline level; a resource 1 and an assignment one more than its
    /// parent row.
    /// </summary>
    public int Level
    {
      get
      {
        if (Tag2 != null && Parent != null)
          return Parent.Level + 1;
        if (Tag is Task)
          return ((Task)Tag).OutlineLevel;
        return Tag == null ? 0 : 1;
      }
    }

    /// <summary>
    /// Highest level the row may be outlined to: one below the row above it.
    /// </summary>
    public int LevelMax
    {
      get
      {
        int index = ParentGrid.TRows.IndexOf(this);
        return index > 0 ? ParentGrid.TRows[index - 1].Level + 1 : 1;
      }
    }

    /// <summary>
    /// A subproject whose tasks are not loaded yet.
    /// </summary>
    public bool MustLoadSubProject
    {
      get { return Tag is Task && ((Task)Tag).IsSubproject && !((Task)Tag).IsSubprojectLoaded; }
    }

    public bool HasPlusMinus { get { return Children.Count > 0 || MustLoadSubProject; } }

    /// <summary>
    /// Pixels before the text in the outline column.
    /// </summary>
    public int Indent { get { return Math.Max(0, Level) * IndentStep + PlusMinusWidth; } }

    /// <summary>
    /// Number of rows under this one, at every depth.
    /// </summary>
    public int NumberOfChildren
    {
      get
      {
        int count = 0;
        foreach (TRow child in Children)
          count += 1 + child.NumberOfChildren;
        return count;
      }
    }

    public bool Expanded
    {
      get { return m_Expanded; }
      set
      {
        m_Expanded = value;
        foreach (TRow child in Children)
          child.SetShown(Visible && value);
      }
    }

    void SetShown(bool shown)
    {
      Visible = shown;
      foreach (TRow child in Children)
        child.SetShown(shown && m_Expanded);
    }

    public void Dispose()
    {
      foreach (TCell cell in Cells)
        cell.Dispose();
      Cells.Clear();
      Children.Clear();
    }

    /// <summary>
    /// The row as a line of CSV: the cells' texts joined with the list separator, a text that
    /// holds the separator, a quote or a line break quoted (its quotes doubled).
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
      for (int i = 0; i < Cells.Count; i++)
      {
        if (i > 0)
          sb.Append(separator);
        string text = Cells[i].Text ?? "";
        if (text.Contains(separator) || text.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
          text = "\"" + text.Replace("\"", "\"\"") + "\"";
        sb.Append(text);
      }
      sb.Append(Environment.NewLine);
      return sb.ToString();
    }
  }
}
