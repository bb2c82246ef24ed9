using System;
using AlveTra.PseudoDrawing;
using ValdeTra.Mpp;

namespace AlveTra.GridControl
{
  /// <summary>
  /// One cell: the field of its column for the item of its row. The text is read from the task,
  /// resource or assignment, and text written to it is set on that item's field.
  /// </summary>
  public class TCell
  {
    /// <summary>
    /// The editor a cell's field is edited with.
    /// </summary>
    public enum InputType
    {
      None,
      TextBox,
      UpDown,
      WorkUpDown,
      CompleteUpDown,
      DatePicker,
      ComboBoxWithCheckBox,
      ComboBoxWithText
    }

    /// <summary>
    /// Graphics that text is measured with; the platform sets it.
    /// </summary>
    public static Graphics GraphicsForMeasurement;
    static readonly Font MeasureFont = new Font("Arial", 8f);

    public TColumn PColumn;
    public TRow PRow;
    public object Tag;
    public bool Selected;
    public bool Focused;
    public bool IsPlaceHolderShown;
    public bool ConcurentEditable;
    public bool ShouldRefreshSubproject;
    public string TooltipInCollaborative;
    public Color CollaborationColor = Color.Transparent;
    string m_Text = string.Empty;

    public TCell(TColumn column, TRow row, object tag)
    {
      PColumn = column;
      PRow = row;
      Tag = tag;
      column.Cells.Add(this);
    }

    public int Width { get { return PColumn.Width; } }
    public int Height { get { return PRow.Height; } }

    ResourceAssignment Assignment { get { return PRow.Tag2 as ResourceAssignment; } }

    /// <summary>
    /// The cell is in the outline column: the task name, or the resource name.
    /// </summary>
    bool IsOutlineColumn
    {
      get
      {
        int fieldId = PColumn.FieldType;
        return PColumn.ResourceColumn ? fieldId == 1 : fieldId == FieldConstants.TASK_NAME;
      }
    }

    public bool ShowPlusMinus { get { return IsOutlineColumn; } }

    /// <summary>
    /// Outlining by dragging works on task names only.
    /// </summary>
    public bool DisableOutline { get { return !IsOutlineColumn || !(PRow.Tag is Task) || PRow.Tag2 != null; } }

    public int Indent { get { return IsOutlineColumn ? PRow.Indent : 0; } }

    public string Text
    {
      get
      {
        int fieldId = PColumn.FieldType;
        int datePattern = PColumn.ParentGrid.DatePattern;
        ResourceAssignment assignment = Assignment;
        if (assignment != null)
        {
          ClassType classType = PColumn.ResourceColumn ? ClassType.Resource : ClassType.Task;
          return assignment.GetAssignmentFieldText(fieldId, assignment, classType, datePattern, assignment.ParentFile.Lang);
        }
        // a blank row shows empty cells (and its number)
        if (Tag is Task && ((Task)Tag).IsNull && fieldId != FieldConstants.TASK_ID)
          return string.Empty;
        if (Tag is Task)
          return ((Task)Tag).GetTaskFieldText(fieldId, datePattern, ((Task)Tag).ParentFile.Lang);
        if (Tag is Resource)
          return ((Resource)Tag).GetResourceFieldText(fieldId, datePattern, ((Resource)Tag).ParentFile.Lang);
        return m_Text;
      }
      set
      {
        int fieldId = PColumn.FieldType;
        if (Assignment != null)
          Assignment.SetField(fieldId, value);
        else if (Tag is Task)
          ((Task)Tag).SetField(fieldId, value);
        else if (Tag is Resource)
          ((Resource)Tag).SetField(fieldId, value);
        else if (PColumn.ParentGrid.ScreenControlParent != null)
          PColumn.ParentGrid.ScreenControlParent.AddItemWithField(fieldId, value);
        else
          m_Text = value;
      }
    }

    /// <summary>
    /// The value an editor starts from: the date of a date field.
    /// </summary>
    public object parametersForEditor
    {
      get
      {
        if (EditControlType != InputType.DatePicker)
          return null;
        Task task = (Task)Tag;
        return PColumn.FieldType == FieldConstants.TASK_START ? task.Start.Date : task.Finish.Date;
      }
    }

    /// <summary>
    /// The editor for the cell's field; None where the field cannot be edited.
    /// </summary>
    public InputType EditControlType
    {
      get
      {
        int fieldId = PColumn.FieldType;
        if (Tag is Task && !MPPFile.IsFieldEditable(ClassType.Task, fieldId, (Task)Tag, ScreenTypes.NONE, false))
          return InputType.None;
        // Fields chosen from a list: a task's calendar, mode and resources, a resource's base calendar.
        if (PRow.Tag2 == null && Tag is Task && !PColumn.ResourceColumn)
        {
          if (fieldId == FieldConstants.TASK_CALENDARGUID || fieldId == FieldConstants.TASK_MODE)
            return InputType.ComboBoxWithText;
          if (fieldId == FieldConstants.TASK_RESOURCE_NAMES)
            return InputType.ComboBoxWithCheckBox;
        }
        if (PRow.Tag2 == null && Tag is Resource && (fieldId == FieldConstants.RESOURCE_BASE_CALENDAR || fieldId == FieldConstants.RESOURCE_TYPE))
          return InputType.ComboBoxWithText;
        switch (fieldId)
        {
          case FieldConstants.TASK_DURATION:
          case FieldConstants.TASK_ACTUAL_DURATION:
          case FieldConstants.TASK_REMAINING_DURATION:
          case FieldConstants.TASK_BASELINE_DURATION:
            return PColumn.ResourceColumn ? InputType.TextBox : InputType.UpDown;
          case FieldConstants.TASK_WORK:
          case FieldConstants.TASK_ACTUAL_WORK:
          case FieldConstants.TASK_REMAINING_WORK:
          case FieldConstants.TASK_BASELINE_WORK:
            return PColumn.ResourceColumn ? InputType.TextBox : InputType.WorkUpDown;
          case FieldConstants.TASK_PERCENT_COMPLETE:
            return PColumn.ResourceColumn ? InputType.TextBox : InputType.CompleteUpDown;
          case FieldConstants.TASK_START:
          case FieldConstants.TASK_FINISH:
            return PColumn.ResourceColumn || !(Tag is Task) ? InputType.TextBox : InputType.DatePicker;
          default:
            return InputType.TextBox;
        }
      }
    }

    public bool isHyperlink
    {
      get { return !PColumn.ResourceColumn && PColumn.FieldType == FieldConstants.TASK_HYPERLINK && Text.Length > 0; }
    }

    public bool HasHyperlink { get { return isHyperlink; } }

    /// <summary>
    /// The point (relative to the cell) lies on the link's text.
    /// </summary>
    public bool OverHyperlink(Point point)
    {
      SizeF size = GraphicsForMeasurement.MeasureString(Text, MeasureFont);
      return point.X >= Indent && point.X <= Indent + size.Width && point.Y >= 0 && point.Y <= Height;
    }

    /// <summary>
    /// The whole text is shown as a tooltip when it does not fit in the cell.
    /// </summary>
    public bool ShowTooltip()
    {
      return GraphicsForMeasurement.MeasureString(Text, MeasureFont).Width + Indent > Width;
    }

    public string Tooltip { get { return Text; } }

    /// <summary>
    /// Makes the row tall enough for the cell's text.
    /// </summary>
    public void EnlargeTheRowToFitLargeFonts(bool invalidate)
    {
      int height = (int)Math.Ceiling(GraphicsForMeasurement.MeasureHeightFloat(MeasureFont)) + 4;
      if (height > PRow.Height)
      {
        PRow.Height = height;
        if (invalidate)
          PColumn.ParentGrid.Invalidate(true);
      }
    }

    /// <summary>
    /// A grid cell has no hover behaviour of its own.
    /// </summary>
    public void OnMouseMove(int x, int y)
    {
    }

    public void OnMouseLeave()
    {
    }

    /// <summary>
    /// Drops the reference to the row's item.
    /// </summary>
    public void Dispose()
    {
      Tag = null;
    }
  }
}
