/*
 * Declares the abstract drawing surface that screen code paints through, with overloads for
 * drawing, filling, measuring, clipping and transforming, and PaintEventArgs, which pairs one
 * surface with the area to repaint. Callers hold only the base type, so every abstract member
 * added here must be implemented by each subclass. The one concrete member, the rectangle
 * DrawImage, turns its argument into floats and forwards to a float overload. The clip fields are
 * plain data that the base class neither reads nor updates.
 */
using System;

namespace AlveTra.PseudoDrawing
{
  /// <summary>
  /// The drawing surface that the screens paint on; each platform implements it (Android:
  /// AndroidGraphics over a Canvas). Coordinates are logical units.
  /// </summary>
  public abstract class Graphics : IDisposable
  {
    /// <summary>
    /// Plain public fields: nothing in this class reads them or keeps them in step with SetClip, so
    /// a subclass or caller must set them itself.
    /// </summary>
    public AlveTra.Rectangle Clip;
    public AlveTra.Rectangle ClipBounds;
    public AlveTra.Rectangle VisibleClipBounds;

    /// <summary>
    /// Abstract, so each subclass decides what it releases; IDisposable lets a surface be used in a
    /// using block.
    /// </summary>
    public abstract void Dispose();
    public abstract void Clear(Color color);

    public abstract void DrawEllipse(Pen pen, int x, int y, int width, int height);
    public abstract void DrawEllipse(Pen pen, float x, float y, float width, float height);
    public abstract void FillEllipse(Brush brush, int x, int y, int width, int height);
    public abstract void FillEllipse(Brush brush, float x, float y, float width, float height);

    public abstract void DrawImage(Image image, int x, int y);
    public abstract void DrawImage(Image image, float x, float y);
    public abstract void DrawImage(Image image, float x, float y, float width, float height);
    public abstract void DrawImage(Image image, int x, int y, AlveTra.Rectangle srcRect, GraphicsUnit srcUnit);
    public abstract void DrawImage(Image image, float x, float y, AlveTra.RectangleF srcRect, GraphicsUnit srcUnit);

    /// <summary>
    /// Draws the image scaled into the rectangle.
    /// </summary>
    public virtual void DrawImage(Image image, AlveTra.Rectangle rect)
    {
      // Each int is widened to float and the scaled float overload does the work, so subclasses
      // implement scaling once; for example (10, 20, 30, 40) becomes DrawImage(image, 10f, 20f,
      // 30f, 40f).
      DrawImage(image, (float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
    }

    public abstract void DrawImageUnscaled(Bitmap image, int x, int y);

    public abstract void DrawLine(Pen pen, float x1, float y1, float x2, float y2);

    public abstract void DrawLines(Pen pen, Point[] points);
    public abstract void DrawLines(Pen pen, PointF[] points);
    public abstract void DrawPolygon(Pen pen, Point[] points);
    public abstract void DrawPolygon(Pen pen, PointF[] points);
    public abstract void FillPolygon(Brush brush, Point[] points);
    public abstract void FillPolygon(Brush brush, PointF[] points);
    public abstract void DrawRectangle(Pen pen, AlveTra.Rectangle rect);
    public abstract void DrawRectangle(Pen pen, AlveTra.RectangleF rect);
    public abstract void FillRectangle(Brush brush, AlveTra.Rectangle rect);
    public abstract void FillRectangle(Brush brush, AlveTra.RectangleF rect);

    public abstract void DrawString(string text, Font font, Brush brush, Point point);
    public abstract void DrawString(string text, Font font, Brush brush, PointF point);
    /// <summary>
    /// forPrinting and isUsingFontForPrinting default to 0 and false, so screen callers can leave
    /// them out; what they change is up to the subclass.
    /// </summary>
    public abstract void DrawString(string text, Font font, Brush brush, AlveTra.RectangleF rect, StringFormat format, int forPrinting = 0, bool isUsingFontForPrinting = false);
    /// <summary>
    /// A null format, the default, leaves the layout choice to the subclass.
    /// </summary>
    public abstract void DrawString(string text, Font font, Brush brush, float x, float y, float width, float height, StringFormat format = null);

    public abstract void FillPie(Brush brush, AlveTra.Rectangle rect, float startAngle, float sweepAngle);
    public abstract void FillPie(Brush brush, AlveTra.RectangleF rect, float startAngle, float sweepAngle);
    public abstract void DrawArc(Pen pen, AlveTra.Rectangle rect, float startAngle, float sweepAngle);
    public abstract void DrawArc(Pen pen, AlveTra.RectangleF rect, float startAngle, float sweepAngle);
    public abstract void DrawPath(Pen pen, GraphicsPath graphicsPath);
    public abstract void FillPath(Brush brush, GraphicsPath graphicsPath);

    /// <summary>
    /// These are instance methods, not static ones, so an existing surface is needed to get a
    /// surface over a bitmap or image.
    /// </summary>
    public abstract Graphics FromImage(Bitmap bitmapForGraphics);
    public abstract Graphics FromImage(Image image);

    public abstract int MeasureHeight(Font font);
    public abstract float MeasureHeightFloat(Font font, bool isUsingFontForPrinting = false);
    public abstract SizeF MeasureString(string text, Font font);
    public abstract SizeF MeasureString(string text, Font font, int width);
    public abstract SizeF MeasureString(string text, Font font, float width);
    public abstract SizeF MeasureString(string text, Font font, int maxValue, StringFormat stringFormat);
    /// <summary>
    /// Besides the size, the two out values hand back counts that the subclass sets.
    /// </summary>
    public abstract SizeF MeasureString(string text, Font font, SizeF size, StringFormat stringFormat, out int mCharsCount, out int mLinesCount);

    public abstract void SetClip(AlveTra.RectangleF clip);
    /// <summary>
    /// With the default Replace the rectangle becomes the new clip; the other CombineMode values
    /// combine it with the current clip as the subclass implements them.
    /// </summary>
    public abstract void SetClip(AlveTra.Rectangle oldClip, CombineMode combineMode = CombineMode.Replace);

    /// <summary>
    /// Offsets later drawing; it stays in force until Restore or another transform changes it.
    /// </summary>
    public abstract void TranslateTransform(int x, int y);
    public abstract void TranslateTransform(float x, float y);
    public abstract void RotateTransform(float rotate);
    /// <summary>
    /// Save and Restore take no token, so calls must pair up; the Gantt print path saves, sets a
    /// clip, draws and restores.
    /// </summary>
    public abstract void Save();
    public abstract void Restore();
  }

  /// <summary>
  /// A repaint: the graphics to draw on and the area to repaint.
  /// </summary>
  public class PaintEventArgs : EventArgs
  {
    public Graphics Graphics;
    public AlveTra.Rectangle ClipRectangle;

    /// <summary>
    /// Only stores the two values; the receiver paints on graphics, within clipRectangle.
    /// </summary>
    public PaintEventArgs(Graphics graphics, AlveTra.Rectangle clipRectangle)
    {
      Graphics = graphics;
      ClipRectangle = clipRectangle;
    }
  }
}
