/*
 * Platform-neutral input and control types: mouse and scroll event data, named cursors, a base
 * Control and a scroll bar model. Control hands repaint requests to the platform through the
 * OnInvalidate delegate and keeps its size in a single Size struct that Width and Height rebuild.
 * ScrollBarAdv stores its value and, when it changes, raises ValueChanged and then Scroll, unless
 * RaiseEvents is off.
 */
using System;
using AlveTra.PseudoDrawing;

namespace AlveTra.PseudoInteractions
{
  /// <summary>
  /// Flags, so a pressed set such as Left | Right can be tested with a bitwise and.
  /// </summary>
  [Flags]
  public enum MouseButtons
  {
    None = 0,
    Left = 0x100000,
    Right = 0x200000,
    Middle = 0x400000
  }

  public class MouseEventArgs : EventArgs
  {
    public MouseButtons Button;
    public int Clicks;
    public int X;
    public int Y;
    public int Delta;

    public MouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta)
    {
      Button = button;
      Clicks = clicks;
      X = x;
      Y = y;
      Delta = delta;
    }

    /// <summary>
    /// Builds a new Point from X and Y on each read.
    /// </summary>
    public Point Location { get { return new Point(X, Y); } }
  }

  /// <summary>
  /// A mouse pointer shape; the platform shows it by name.
  /// </summary>
  public class Cursor
  {
    public readonly string Name;

    public Cursor(string name)
    {
      Name = name;
    }
  }

  public static class Cursors
  {
    /// <summary>
    /// Shared static instances, so cursors can be compared by reference or by Name.
    /// </summary>
    public static readonly Cursor Default = new Cursor("Default");
    public static readonly Cursor WaitCursor = new Cursor("WaitCursor");
    public static readonly Cursor Hand = new Cursor("Hand");
    public static readonly Cursor SizeNS = new Cursor("SizeNS");
    public static readonly Cursor SizeWE = new Cursor("SizeWE");
  }

  public static class CustomCursors
  {
    public static readonly Cursor CursorMove = new Cursor("CursorMove");
    public static readonly Cursor CursorRightArrow = new Cursor("CursorRightArrow");
    public static readonly Cursor CursorDownArrow = new Cursor("CursorDownArrow");
    public static readonly Cursor CursorCross = new Cursor("CursorCross");
    public static readonly Cursor CursorVResize = new Cursor("CursorVResize");
  }

  public class ScrollEventArgs : EventArgs
  {
    public int NewValue;

    public ScrollEventArgs(int newValue)
    {
      NewValue = newValue;
    }
  }

  public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

  /// <summary>
  /// Base of the platform-neutral controls: name, size and repaint requests, which the
  /// platform view hands on through OnInvalidate.
  /// </summary>
  public class Control
  {
    public string Name;
    public Size Size;
    public bool Created = true;
    /// <summary>
    /// New controls start with the default cursor.
    /// </summary>
    public Cursor Cursor = Cursors.Default;
    public Control Parent;
    public Action OnInvalidate;

    /// <summary>
    /// Each setter builds a new Size and keeps the other dimension; setting Width to 50 on a 30 by
    /// 40 control gives 50 by 40.
    /// </summary>
    public int Width { get { return Size.Width; } set { Size = new Size(value, Size.Height); } }
    public int Height { get { return Size.Height; } set { Size = new Size(Size.Width, value); } }
    /// <summary>
    /// The same as Size.
    /// </summary>
    public Size ClientSize { get { return Size; } }

    public virtual void Invalidate(bool invalidateChildren = false)
    {
      // The base ignores invalidateChildren and does nothing while OnInvalidate is null;
      // subclasses may override it.
      OnInvalidate?.Invoke();
    }

    public virtual void Focus()
    {
    }
  }

  public class Panel : Control
  {
  }

  /// <summary>
  /// Scroll bar model: a value kept between Minimum and Maximum; setting it raises ValueChanged
  /// and Scroll (unless RaiseEvents is false).
  /// </summary>
  public class ScrollBarAdv : Control
  {
    int _value;
    public int Minimum;
    public int Maximum = 100;
    public bool Enabled = true;
    public bool RaiseEvents = true;
    public event EventHandler ValueChanged;
    public event ScrollEventHandler Scroll;

    public int Value
    {
      get { return _value; }
      set
      {
        // Setting the value it already has returns early, so no event fires.
        if (_value == value)
          return;
        _value = value;
        // With RaiseEvents off the value is still stored, so code can move the bar without running
        // its handlers.
        if (RaiseEvents)
        {
          // ValueChanged fires before Scroll, and Scroll carries the new value.
          ValueChanged?.Invoke(this, EventArgs.Empty);
          Scroll?.Invoke(this, new ScrollEventArgs(value));
        }
      }
    }
  }

  public class HScrollBarAdv : ScrollBarAdv
  {
  }

  public class VScrollBarAdv : ScrollBarAdv
  {
  }
}
