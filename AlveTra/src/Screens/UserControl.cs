using System;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;

namespace AlveTra.Screens
{
  /// <summary>
  /// A control that takes pointer input. The platform view hands on its touches as mouse events,
  /// keeps MouseButtons and MousePosition up to date and tells where the control sits on screen
  /// (ScreenLocation), so points convert between control and screen coordinates.
  /// </summary>
  public class UserControl : Control
  {
    public MouseButtons MouseButtons;
    public Point MousePosition;
    public Point ScreenLocation;
    public bool Focused;
    /// <summary>
    /// Repaints part of the control; without it the whole control is repainted.
    /// </summary>
    public Action<AlveTra.Rectangle> OnInvalidateRect;

    /// <summary>
    /// The part of the control shown on screen; the platform sets it when it paints.
    /// </summary>
    public AlveTra.Rectangle ClientRectangle { get; set; }

    public override void Focus()
    {
      Focused = true;
    }

    public Point PointToScreen(Point p)
    {
      return new Point(p.X + ScreenLocation.X, p.Y + ScreenLocation.Y);
    }

    public Point PointToClient(Point p)
    {
      return new Point(p.X - ScreenLocation.X, p.Y - ScreenLocation.Y);
    }

    public void Invalidate(AlveTra.Rectangle rect)
    {
      if (OnInvalidateRect != null)
        OnInvalidateRect(rect);
      else
        Invalidate(false);
    }

    public void Update()
    {
      Invalidate(false);
    }
  }
}
