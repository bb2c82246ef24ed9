/*
 * Integer and float rectangles stored as a corner plus a size; Right and Bottom are X + Width and
 * Y + Height, so (10, 20, 30, 40) gives Right 40 and Bottom 60. The float constructor truncates
 * toward zero, so (1.9f, -1.9f, 5.5f, 2.2f) becomes (1, -1, 5, 2). Rectangle converts implicitly
 * to RectangleF, with no conversion back. Nothing rejects a negative Width or Height.
 */
using System;

namespace AlveTra
{
  /// <summary>
  /// Integer rectangle of the platform-neutral drawing layer (System.Drawing look-alike).
  /// </summary>
  public struct Rectangle
  {
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public Rectangle(int x, int y, int width, int height)
    {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }

    /// <summary>
    /// The (int) casts truncate toward zero instead of rounding.
    /// </summary>
    public Rectangle(float x, float y, float width, float height)
      : this((int)x, (int)y, (int)width, (int)height)
    {
    }

    public int Left { get { return X; } }
    public int Top { get { return Y; } }
    public int Right { get { return X + Width; } }
    public int Bottom { get { return Y + Height; } }

    /// <summary>
    /// Implicit, so a Rectangle can be passed wherever a RectangleF is expected, for example to the
    /// RectangleF overloads of Graphics.
    /// </summary>
    public static implicit operator RectangleF(Rectangle r)
    {
      return new RectangleF(r.X, r.Y, r.Width, r.Height);
    }
  }

  /// <summary>
  /// Floating-point rectangle of the platform-neutral drawing layer.
  /// </summary>
  public struct RectangleF
  {
    public float X;
    public float Y;
    public float Width;
    public float Height;

    public RectangleF(float x, float y, float width, float height)
    {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }

    public float Left { get { return X; } }
    public float Top { get { return Y; } }
    public float Right { get { return X + Width; } }
    public float Bottom { get { return Y + Height; } }
  }
}
