/*
 * Value types and small classes in the shape of System.Drawing, so shared screen code can describe
 * points, sizes, colours, brushes, pens, fonts, images and text layout without a platform drawing
 * library, and the Graphics subclasses take them as arguments. Only Point defines its own
 * equality; the other structs keep the default field-by-field struct equality. Color stores four
 * bytes and every FromArgb overload ends in the four-int one, which truncates each channel.
 * ControlPaint and GraphicsPath are hooks that the platform fills in.
 */
using System;

namespace AlveTra.PseudoDrawing
{
  public struct Point
  {
    public int X;
    public int Y;

    public Point(int x, int y)
    {
      X = x;
      Y = y;
    }

    /// <summary>
    /// Two points are equal when both coordinates match.
    /// </summary>
    public static bool operator ==(Point a, Point b)
    {
      return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(Point a, Point b)
    {
      return !(a == b);
    }

    public override bool Equals(object obj)
    {
      // Equals reuses operator ==, so the two always agree; null or any non-Point gives false.
      return obj is Point && (Point)obj == this;
    }

    public override int GetHashCode()
    {
      // X * 31 + Y; for (2, 5) that is 67. Equal points always hash the same, while (0, 31) and
      // (1, 0) collide, which hashing allows.
      return X * 31 + Y;
    }
  }

  public struct PointF
  {
    public float X;
    public float Y;

    public PointF(float x, float y)
    {
      X = x;
      Y = y;
    }
  }

  public struct Size
  {
    public int Width;
    public int Height;

    public Size(int width, int height)
    {
      Width = width;
      Height = height;
    }
  }

  public struct SizeF
  {
    public float Width;
    public float Height;

    public SizeF(float width, float height)
    {
      Width = width;
      Height = height;
    }
  }

  /// <summary>
  /// ARGB colour.
  /// </summary>
  public struct Color
  {
    public byte A;
    public byte R;
    public byte G;
    public byte B;

    public static Color FromArgb(int a, int r, int g, int b)
    {
      // Each int is cast to byte and keeps only its low 8 bits, so 256 becomes 0 and -1 becomes
      // 255; nothing checks the range.
      return new Color { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b };
    }

    public static Color FromArgb(int r, int g, int b)
    {
      // Alpha 255 makes the colour fully opaque.
      return FromArgb(255, r, g, b);
    }

    /// <summary>
    /// From a packed 0xAARRGGBB value.
    /// </summary>
    public static Color FromArgb(int argb)
    {
      // Each shift moves one channel into the low byte and the mask drops the rest, including the
      // sign bits that >> carries in for a negative int; unchecked((int)0xFF336699) gives A 255, R
      // 0x33, G 0x66, B 0x99.
      return FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
    }

    /// <summary>
    /// Alpha 0 with white channels.
    /// </summary>
    public static Color Transparent { get { return FromArgb(0, 255, 255, 255); } }
    public static Color Black { get { return FromArgb(0, 0, 0); } }
    public static Color White { get { return FromArgb(255, 255, 255); } }
    /// <summary>
    /// The named colours are built anew on each get; they are values, so nothing can change a
    /// shared instance.
    /// </summary>
    public static Color DarkGreen { get { return FromArgb(0, 100, 0); } }
  }

  public static class SystemColors
  {
    /// <summary>
    /// Fixed to white; no system setting is read.
    /// </summary>
    public static Color Window { get { return Color.White; } }
  }

  public class Brush
  {
    /// <summary>
    /// With the parameterless constructor Color stays all zero bytes, which is black with alpha 0.
    /// </summary>
    public Color Color;

    public Brush()
    {
    }

    public Brush(Color color)
    {
      Color = color;
    }
  }

  public enum HatchStyle
  {
    Horizontal = 0,
    Vertical = 1,
    ForwardDiagonal = 2,
    BackwardDiagonal = 3,
    BackwardDiagonalSingle = 4,
    BackwardDiagonalBrush = 5,
    SmallCheckerBoard = 6,
    OutlinedDiamond = 7,
    Horizontal2 = 8,
    LightVertical = 9,
    LightDownwardDiagonal = 10,
    InvertedForwardDiagonal = 11,
    PlusGray30 = 12
  }

  /// <summary>
  /// A patterned brush: the pattern in the fore colour over the brush's (back) colour.
  /// </summary>
  public class HatchBrush : Brush
  {
    /// <summary>
    /// There is no constructor for these: they are set after construction and otherwise stay
    /// Horizontal and an all-zero colour.
    /// </summary>
    public HatchStyle mHS;
    public Color mFore;
  }

  public class Pen
  {
    public Color Color;
    /// <summary>
    /// Dash and gap lengths; null draws a solid line.
    /// </summary>
    public float[] DashPattern;

    public Pen(Color color)
    {
      Color = color;
    }
  }

  public class Font
  {
    public string Name;
    public float Size;
    public bool Bold;
    public bool Italic;

    public Font(string name, float size)
    {
      Name = name;
      Size = size;
    }
  }

  public class Image
  {
    public int Width { get; set; }
    public int Height { get; set; }
  }

  public class Bitmap : Image
  {
  }

  public class ImageList
  {
    public Image[] Images;
  }

  public enum StringAlignment
  {
    Near = 0,
    Center = 1,
    Far = 2
  }

  /// <summary>
  /// Flags, so values can be combined with |.
  /// </summary>
  [Flags]
  public enum StringFormatFlags
  {
    None = 0,
    NoWrap = 0x1000
  }

  public enum StringTrimming
  {
    None = 0,
    EllipsisCharacter = 3
  }

  public class StringFormat
  {
    public StringAlignment Alignment;
    public StringAlignment LineAlignment;
    public StringFormatFlags FormatFlags;
    public StringTrimming Trimming;
  }

  public enum CombineMode
  {
    Replace,
    Intersect,
    Union,
    Xor,
    Exclude,
    Complement
  }

  public enum GraphicsUnit
  {
    Pixel = 2
  }

  /// <summary>
  /// Reversible (XOR) lines such as the column-resize guide; the platform draws them through
  /// OnDrawReversibleLine, and nothing is drawn while it is unset.
  /// </summary>
  public static class ControlPaint
  {
    /// <summary>
    /// A single static delegate: assigning it replaces any earlier handler, while += chains
    /// handlers.
    /// </summary>
    public static Action<Point, Point, Color> OnDrawReversibleLine;

    public static void DrawReversibleLine(Point start, Point end, Color backColor)
    {
      OnDrawReversibleLine?.Invoke(start, end, backColor);
    }
  }

  /// <summary>
  /// A shape outline; the platform's path records the same points in Points.
  /// </summary>
  public abstract class GraphicsPath
  {
    /// <summary>
    /// Starts empty and is public and mutable; the base class never adds to it, so only subclasses
    /// or callers fill it.
    /// </summary>
    public System.Collections.Generic.List<PointF> Points = new System.Collections.Generic.List<PointF>();

    public abstract void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle);
    public abstract void AddLine(float x1, float y1, float x2, float y2);
    public abstract void AddPolygon(Point[] points);
    public abstract void AddPolygon(PointF[] points);
    public abstract void CloseFigure();
    public abstract void Dispose();
    /// <summary>
    /// Gives the bounds as a float rectangle, worked out by the subclass.
    /// </summary>
    public abstract AlveTra.RectangleF GetBounds();
  }
}
