/*
 * Wraps the grid's columns: the constructor makes one TColumn for each column of the view's table,
 * in table order. The collection offers a count, an indexer, enumeration and the underlying list.
 * Dispose releases every header button before it empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValdeTra.Mpp;

namespace AlveTra.GridControl
{
  /// <summary>
  /// The grid's columns, one per column of the view's table, under a header of Height pixels.
  /// </summary>
  public class TColumnsCollection : IEnumerable<TColumn>
  {
    readonly List<TColumn> m_Columns = new List<TColumn>();
    public int Height;

    public TColumnsCollection(GridControl parentGrid, Table table, int height)
    {
      Height = height;
      // Every column gets the table's ResourceFlag, so one collection holds only task columns or
      // only resource columns.
      foreach (Column column in table.Columns)
        m_Columns.Add(new TColumn(parentGrid, column, table.ResourceFlag));
    }

    public int Count { get { return m_Columns.Count; } }

    public TColumn this[int index] { get { return m_Columns[index]; } }

    public int IndexOf(TColumn column)
    {
      return m_Columns.IndexOf(column);
    }

    /// <summary>
    /// Returns the internal list itself, so changes made through it change this collection.
    /// </summary>
    public List<TColumn> GetList()
    {
      return m_Columns;
    }

    public IEnumerator<TColumn> GetEnumerator()
    {
      return m_Columns.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return m_Columns.GetEnumerator();
    }

    public void DisposeRightButtons()
    {
      foreach (TColumn column in m_Columns)
      {
        if (column.RightButton != null)
        {
          column.RightButton.Dispose();
          // Clearing the field after disposing means a second call skips this button.
          column.RightButton = null;
        }
      }
    }

    public void Dispose()
    {
      // Buttons are disposed before Clear, while the columns can still be reached.
      DisposeRightButtons();
      m_Columns.Clear();
    }
  }
}
