namespace AlveTra.GridControl
{
  /// <summary>
  /// A button drawn at the right of a column header (such as the autofilter button); each
  /// platform supplies the control.
  /// </summary>
  public abstract class TColumnButtonBase
  {
    public abstract bool ButtonVisible { get; set; }
    public abstract int FieldType { get; set; }
    public abstract void SetNewPosition(int x, int y, int w, int h);
    public abstract void Dispose();
  }
}
