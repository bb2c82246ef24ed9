using System;
using System.Collections.Generic;
using AlveTra.PseudoDrawing;
using AlveTra.Screens;
using ValdeTra.Mpp;

namespace AlveTra.GridControl
{
  /// <summary>
  /// One column of the grid, made from a column of the view's table. Its width in pixels is the
  /// table column's width in characters times WidthMultiplier.
  /// </summary>
  public class TColumn
  {
    /// <summary>
    /// Pixels per character of a table column's width.
    /// </summary>
    public static int WidthMultiplier = 8;
    public static ImageList ColumnImages;

    public GridControl ParentGrid;
    public Column Column;
    public string Title;
    public bool Selected;
    public TColumnButtonBase RightButton;
    public List<TCell> Cells = new List<TCell>();
    int m_Width;

    /// <summary>
    /// True for a column of a resource table (its titles are resource field titles).
    /// </summary>
    public bool ResourceColumn;

    public TColumn(GridControl parentGrid, Column column, bool resourceColumn)
    {
      ParentGrid = parentGrid;
      Column = column;
      ResourceColumn = resourceColumn;
      m_Width = column.Width * WidthMultiplier;
      SetTitle();
    }

    public int FieldType { get { return Column.FieldType; } }

    public int Height { get { return ParentGrid.TColumns.Height; } }

    public int Width
    {
      get { return m_Width; }
      set
      {
        m_Width = Math.Max(0, value);
        Column.Width = m_Width / WidthMultiplier;
      }
    }

    /// <summary>
    /// Width that the title and every cell's text need, measured with the grid's graphics.
    /// </summary>
    public int TextWidth
    {
      get
      {
        Font font = new Font("Arial", 8f);
        float width = TCell.GraphicsForMeasurement.MeasureString(Title, font).Width;
        foreach (TCell cell in Cells)
        {
          float w = TCell.GraphicsForMeasurement.MeasureString(cell.Text, font).Width + cell.Indent;
          if (w > width)
            width = w;
        }
        return (int)Math.Ceiling(width) + 4;
      }
    }

    /// <summary>
    /// The column's own title, or else the field's title from the file's task or resource column
    /// titles.
    /// </summary>
    public void SetTitle()
    {
      if (!string.IsNullOrEmpty(Column.Title))
        Title = Column.Title;
      else
      {
        MPPFile file = ParentGrid.mFile ?? Global.app.mFile;
        string title = null;
        if (file != null)
          title = ResourceColumn ? file.Column_Titles.RESOURCE_COLUMNS[FieldType] : file.Column_Titles.TASK_COLUMNS[FieldType];
        Title = title ?? string.Empty;
      }
    }

    public void RightButton_Activate(bool active, int x, int y, bool setPosition)
    {
      if (RightButton == null)
        return;
      RightButton.ButtonVisible = active;
      if (setPosition)
        RightButton.SetNewPosition(x, y, Width, Height);
    }

    public override string ToString()
    {
      return Title;
    }
  }
}
