using System;
using AlveTra.PseudoDrawing;
using Velvario.Print;

namespace AlveTra.Screens
{
  /// <summary>
  /// A screen that can be printed page by page.
  /// </summary>
  public interface IPrintable
  {
    AdvancedPrintSettings PageSettings { get; }
    int NumberOfPages { get; }
    void ResetPagesCounters();
    void PrintPage(PrintPageEventArgs e, int pageIndex);
  }

  /// <summary>
  /// A print job starts.
  /// </summary>
  public class PrintEventArgs : EventArgs
  {
  }

  /// <summary>
  /// One page to print: where to draw, the page and the part of it inside the margins.
  /// </summary>
  public class PrintPageEventArgs : EventArgs
  {
    public Graphics Graphics;
    public PageSettings PageSettings;
    public AlveTra.RectangleF MarginBounds;
    public AlveTra.RectangleF PageBounds;
  }
}
