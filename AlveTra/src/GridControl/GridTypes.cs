using System;
using AlveTra.PseudoDrawing;

namespace AlveTra.GridControl
{
  public delegate void ChangedEventHandler(object sender);

  /// <summary>
  /// Field ids the grid uses besides the view's own fields.
  /// </summary>
  public static class FieldId
  {
    public const int FIELD_NONE = 65535;
    public const int FIELD_PREDECESSORS = ValdeTra.Mpp.FieldConstants.TASK_PREDECESSORS;
  }

  /// <summary>
  /// The graphics that grid text is measured with when no screen is drawing; the platform sets it.
  /// </summary>
  public static class Measurement
  {
    public static Graphics Graphics;
  }

  /// <summary>
  /// Images of the indicators column; the platform loads them. tasktype: calendar, completed,
  /// inserted project, master project, non intersecting, recurring; miscellaneous: deadline,
  /// hyperlink, leveling, note; constraint: start no earlier, must finish on, not scheduled.
  /// </summary>
  public static class Indicators
  {
    public static ImageList tasktype;
    public static ImageList miscellaneous;
    public static ImageList constraint;
  }

  /// <summary>Images of a task's status: complete, on schedule, late.</summary>
  public static class StatusIndicators
  {
    public static ImageList taskstatus;
  }

  /// <summary>Images of a task's mode: auto scheduled, manually scheduled.</summary>
  public static class ModeIndicators
  {
    public static ImageList taskMode;
  }

  /// <summary>Images of the custom fields' graphical indicators.</summary>
  public static class GraphicalIndicatorsImages
  {
    public static ImageList Images;
  }

  /// <summary>The outline box images: collapsed (right) and expanded (down).</summary>
  public static class PlusMinus
  {
    public static ImageList TriangleImages;
  }
}
