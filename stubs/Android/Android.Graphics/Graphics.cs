// Stand-in for the Android platform (Android.Graphics): drawing is handed on to SkiaSharp, so it gives real pixels; see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	/// <summary>An ARGB colour.</summary>
	public struct Color : IEquatable<Color>
	{
		readonly int argb;

		public Color (int argb) { this.argb = argb; }
		public Color (int r, int g, int b) : this (255 << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255)) { }
		public Color (int r, int g, int b, int a) : this ((a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255)) { }

		public byte A => (byte) (argb >> 24);
		public byte R => (byte) (argb >> 16);
		public byte G => (byte) (argb >> 8);
		public byte B => (byte) argb;
		public int ToArgb () => argb;

		public static Color Argb (int alpha, int red, int green, int blue) => new Color (red, green, blue, alpha);
		public static Color Rgb (int red, int green, int blue) => new Color (red, green, blue);
		public static int GetRedComponent (int color) => (color >> 16) & 255;
		public static int GetGreenComponent (int color) => (color >> 8) & 255;
		public static int GetBlueComponent (int color) => color & 255;

		/// <summary>
		/// Android's parseColor also accepts the spellings grey, lightgrey and darkgrey, but this
		/// stub has no entries for them, so ParseColor throws on those names.
		/// </summary>
		static readonly Dictionary<string, int> named = new Dictionary<string, int> (StringComparer.OrdinalIgnoreCase) {
			["black"] = unchecked ((int) 0xFF000000), ["darkgray"] = unchecked ((int) 0xFF444444), ["gray"] = unchecked ((int) 0xFF888888),
			["lightgray"] = unchecked ((int) 0xFFCCCCCC), ["white"] = -1, ["red"] = unchecked ((int) 0xFFFF0000), ["green"] = unchecked ((int) 0xFF00FF00),
			["blue"] = unchecked ((int) 0xFF0000FF), ["yellow"] = unchecked ((int) 0xFFFFFF00), ["cyan"] = unchecked ((int) 0xFF00FFFF),
			["magenta"] = unchecked ((int) 0xFFFF00FF), ["aqua"] = unchecked ((int) 0xFF00FFFF), ["fuchsia"] = unchecked ((int) 0xFFFF00FF),
			["lime"] = unchecked ((int) 0xFF00FF00), ["maroon"] = unchecked ((int) 0xFF800000), ["navy"] = unchecked ((int) 0xFF000080),
			["olive"] = unchecked ((int) 0xFF808000), ["purple"] = unchecked ((int) 0xFF800080), ["silver"] = unchecked ((int) 0xFFC0C0C0),
			["teal"] = unchecked ((int) 0xFF008080), ["transparent"] = 0,
		};

		/// <summary>"#RRGGBB", "#AARRGGBB" or a colour name, as Android's Color.parseColor reads them.</summary>
		public static Color ParseColor (string colorString)
		{
			if (colorString != null && colorString.StartsWith ("#", StringComparison.Ordinal)) {
				var hex = colorString.Substring (1);
				if ((hex.Length == 6 || hex.Length == 8) && long.TryParse (hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
					return new Color (unchecked ((int) (hex.Length == 6 ? value | 0xFF000000 : value)));
			} else if (colorString != null && named.TryGetValue (colorString, out var color)) {
				return new Color (color);
			}
			throw new ArgumentException ("Unknown color");
		}

		public static Color Transparent => new Color (0);
		public static Color Black => new Color (unchecked ((int) 0xFF000000));
		public static Color White => new Color (-1);
		public static Color Red => new Color (255, 0, 0);
		public static Color Green => new Color (0, 128, 0);
		public static Color Blue => new Color (0, 0, 255);
		public static Color Gray => new Color (128, 128, 128);
		public static Color Yellow => new Color (255, 255, 0);
		public static Color Aqua => new Color (0, 255, 255);
		public static Color Fuchsia => new Color (255, 0, 255);
		public static Color Lime => new Color (0, 255, 0);
		public static Color Maroon => new Color (128, 0, 0);
		public static Color Navy => new Color (0, 0, 128);
		public static Color Olive => new Color (128, 128, 0);
		public static Color Purple => new Color (128, 0, 128);
		public static Color Silver => new Color (192, 192, 192);
		public static Color Teal => new Color (0, 128, 128);
		public static Color WhiteSmoke => new Color (245, 245, 245);

		public static implicit operator int (Color color) => color.argb;
		public static bool operator == (Color a, Color b) => a.argb == b.argb;
		public static bool operator != (Color a, Color b) => a.argb != b.argb;
		public bool Equals (Color other) => argb == other.argb;
		public override bool Equals (object obj) => obj is Color c && c.argb == argb;
		public override int GetHashCode () => argb;
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "Color [A={0}, R={1}, G={2}, B={3}]", A, R, G, B);

		internal SKColor ToSK () => new SKColor ((uint) argb);
	}

	public class Point : Java.Lang.Object
	{
		public Point () { }
		public Point (int x, int y) { X = x; Y = y; }
		public int X { get; set; }
		public int Y { get; set; }
	}

	public class PointF : Java.Lang.Object
	{
		public PointF () { }
		public PointF (float x, float y) { X = x; Y = y; }
		public float X { get; set; }
		public float Y { get; set; }
	}

	public class Rect : Java.Lang.Object
	{
		public Rect () { }
		public Rect (int left, int top, int right, int bottom) { Set (left, top, right, bottom); }
		public Rect (Rect r) { Set (r.Left, r.Top, r.Right, r.Bottom); }

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width () => Right - Left;
		public int Height () => Bottom - Top;
		public bool IsEmpty => Left >= Right || Top >= Bottom;
		public void Set (int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public bool Contains (int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

		public void Union (Rect r)
		{
			if (r.IsEmpty)
				return;
			if (IsEmpty) {
				Set (r.Left, r.Top, r.Right, r.Bottom);
				return;
			}
			Set (Math.Min (Left, r.Left), Math.Min (Top, r.Top), Math.Max (Right, r.Right), Math.Max (Bottom, r.Bottom));
		}

		public override string ToString () => "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
		internal SKRect ToSK () => new SKRect (Left, Top, Right, Bottom);
	}

	public class RectF : Java.Lang.Object
	{
		public RectF () { }
		public RectF (float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public float Width () => Right - Left;
		public float Height () => Bottom - Top;
		public bool IsEmpty => Left >= Right || Top >= Bottom;
		public void Set (float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public bool Contains (float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
		public bool Contains (RectF r) => !IsEmpty && Left <= r.Left && Top <= r.Top && Right >= r.Right && Bottom >= r.Bottom;
		public bool Intersects (float left, float top, float right, float bottom) => Left < right && left < Right && Top < bottom && top < Bottom;
		internal SKRect ToSK () => new SKRect (Left, Top, Right, Bottom);
	}

	[Flags]
	public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	public class Typeface : Java.Lang.Object
	{
		internal readonly SKTypeface SK;
		Typeface (SKTypeface sk, TypefaceStyle style) { SK = sk; Style = style; }

		public TypefaceStyle Style { get; }
		internal bool IsBold => (Style & TypefaceStyle.Bold) != 0;
		internal static readonly Typeface Default = new Typeface (SKTypeface.Default, TypefaceStyle.Normal);

		static SKFontStyle FontStyle (TypefaceStyle style) => new SKFontStyle ((style & TypefaceStyle.Bold) != 0 ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
			SKFontStyleWidth.Normal, (style & TypefaceStyle.Italic) != 0 ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);

		public static Typeface Create (string familyName, TypefaceStyle style) => new Typeface (SKTypeface.FromFamilyName (familyName, FontStyle (style)) ?? SKTypeface.Default, style);
		public static Typeface Create (Typeface family, TypefaceStyle style) => new Typeface (SKTypeface.FromFamilyName (family?.SK.FamilyName, FontStyle (style)) ?? SKTypeface.Default, style);
	}

	public class PathEffect : Java.Lang.Object
	{
		internal SKPathEffect SK;
	}

	public class DashPathEffect : PathEffect
	{
		public DashPathEffect (float[] intervals, float phase) { SK = SKPathEffect.CreateDash (intervals, phase); }
	}

	public class Shader : Java.Lang.Object
	{
		public sealed class TileMode : Java.Lang.Object
		{
			TileMode () { }
			public static readonly TileMode Repeat = new TileMode ();
		}
	}

	public class PorterDuff : Java.Lang.Object
	{
		public sealed class Mode : Java.Lang.Object
		{
			internal readonly SKBlendMode SK;
			Mode (SKBlendMode sk) { SK = sk; }
			public static readonly Mode SrcIn = new Mode (SKBlendMode.SrcIn);
		}
	}

	public class Region : Java.Lang.Object
	{
		public sealed class Op : Java.Lang.Object
		{
			internal readonly SKClipOperation? SK;
			Op (SKClipOperation? sk) { SK = sk; }
			public static readonly Op Intersect = new Op (SKClipOperation.Intersect);
			/// <summary>Replace, Union and Xor widen the clip; the canvas keeps the new rectangle alone.</summary>
			public static readonly Op Replace = new Op (null);
			public static readonly Op Union = new Op (null);
			public static readonly Op Xor = new Op (null);
		}
	}


	/// <summary>Paint settings, kept in an SKPaint.</summary>
	public class Paint : Java.Lang.Object
	{
		internal readonly SKPaint SK = new SKPaint { TextSize = 12, IsAntialias = false, Color = SKColors.Black };
		Typeface typeface = Typeface.Default;
		PathEffect pathEffect;
		PaintFlags flags;

		public Paint () { }
		public Paint (PaintFlags flags) { Flags = flags; }

		public PaintFlags Flags {
			get => flags;
			// Only AntiAlias and FakeBoldText reach the SKPaint here. UnderlineText is drawn by
			// Canvas.DrawText, while StrikeThruText, Dither and FilterBitmap are kept in the flags
			// but change nothing. Android, by contrast, draws a strike-through line for
			// StrikeThruText.
			set { flags = value; SK.IsAntialias = (value & PaintFlags.AntiAlias) != 0; SK.FakeBoldText = (value & PaintFlags.FakeBoldText) != 0; }
		}
		public bool AntiAlias { get => (flags & PaintFlags.AntiAlias) != 0; set => Flags = value ? flags | PaintFlags.AntiAlias : flags & ~PaintFlags.AntiAlias; }
		public bool UnderlineText => (flags & PaintFlags.UnderlineText) != 0;
		public Color Color { get => new Color ((int) (uint) SK.Color); set => SK.Color = value.ToSK (); }
		public float TextSize { get => SK.TextSize; set => SK.TextSize = value; }
		public float StrokeWidth { get => SK.StrokeWidth; set => SK.StrokeWidth = value; }
		public Typeface Typeface => typeface;
		public void SetARGB (int a, int r, int g, int b) => SK.Color = new SKColor ((byte) r, (byte) g, (byte) b, (byte) a);
		public void SetStyle (Style style) => SK.Style = style.SK;
		public Typeface SetTypeface (Typeface tf) { typeface = tf ?? Typeface.Default; SK.Typeface = typeface.SK; SK.FakeBoldText = typeface.IsBold && !typeface.SK.IsBold; return tf; }
		public PathEffect SetPathEffect (PathEffect effect) { pathEffect = effect; SK.PathEffect = effect?.SK; return effect; }
		public float MeasureText (string text) => text == null ? 0 : SK.MeasureText (text);

		public void GetTextBounds (string text, int start, int end, Rect bounds)
		{
			var r = new SKRect ();
			SK.MeasureText (text.Substring (start, end - start), ref r);
			bounds.Set ((int) Math.Floor (r.Left), (int) Math.Floor (r.Top), (int) Math.Ceiling (r.Right), (int) Math.Ceiling (r.Bottom));
		}

		/// <summary>How many characters of text fit in maxWidth (from the start when measureForwards).</summary>
		public int BreakText (string text, bool measureForwards, float maxWidth, float[] measuredWidth)
		{
			if (!measureForwards) {
				int n = 0;
				while (n < text.Length && SK.MeasureText (text.Substring (text.Length - n - 1)) <= maxWidth)
					n++;
				if (measuredWidth != null && measuredWidth.Length > 0)
					measuredWidth[0] = SK.MeasureText (text.Substring (text.Length - n));
				return n;
			}
			long count = SK.BreakText (text, maxWidth, out float measured);
			if (measuredWidth != null && measuredWidth.Length > 0)
				measuredWidth[0] = measured;
			return (int) count;
		}

		public FontMetrics GetFontMetrics ()
		{
			var m = SK.FontMetrics;
			return new FontMetrics { Top = m.Top, Ascent = m.Ascent, Descent = m.Descent, Bottom = m.Bottom, Leading = m.Leading };
		}

		public sealed class Style : Java.Lang.Object
		{
			internal readonly SKPaintStyle SK;
			Style (SKPaintStyle sk) { this.SK = sk; }
			public static readonly Style Fill = new Style (SKPaintStyle.Fill);
			public static readonly Style Stroke = new Style (SKPaintStyle.Stroke);
		}

		public class FontMetrics : Java.Lang.Object
		{
			public float Top;
			public float Ascent;
			public float Descent;
			public float Bottom;
			public float Leading;
		}
	}

	public class Path : Java.Lang.Object
	{
		internal readonly SKPath SK = new SKPath ();

		public void MoveTo (float x, float y) => SK.MoveTo (x, y);
		public void LineTo (float x, float y) => SK.LineTo (x, y);
		public void Close () => SK.Close ();
		public void Reset () => SK.Reset ();
		public bool IsEmpty => SK.IsEmpty;
		public void ComputeBounds (RectF bounds, bool exact)
		{
			var r = exact ? SK.TightBounds : SK.Bounds;
			bounds.Set (r.Left, r.Top, r.Right, r.Bottom);
		}
		protected override void Dispose (bool disposing) { if (disposing) SK.Dispose (); }
	}

	/// <summary>Pixels in an SKBitmap.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		internal readonly SKBitmap SK;
		internal Bitmap (SKBitmap sk) { SK = sk; }

		public int Width => SK.Width;
		public int Height => SK.Height;

		public static Bitmap CreateBitmap (int width, int height, Config config)
			=> new Bitmap (new SKBitmap (new SKImageInfo (width, height, config.SK, SKAlphaType.Premul)));

		/// <summary>Writes the pixels as PNG (or JPEG/WebP) into the stream.</summary>
		public bool Compress (CompressFormat format, int quality, Stream stream)
		{
			using (var image = SKImage.FromBitmap (SK))
			using (var data = image.Encode (format.SK, quality)) {
				if (data == null)
					return false;
				data.SaveTo (stream);
				return true;
			}
		}

		protected override void Dispose (bool disposing) { if (disposing) SK.Dispose (); }

		public sealed class Config : Java.Lang.Object
		{
			internal readonly SKColorType SK;
			Config (SKColorType sk) { SK = sk; }
			public static readonly Config Argb8888 = new Config (SKColorType.Rgba8888);
			public static readonly Config Argb4444 = new Config (SKColorType.Argb4444);
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			internal readonly SKEncodedImageFormat SK;
			CompressFormat (SKEncodedImageFormat sk) { SK = sk; }
			public static readonly CompressFormat Png = new CompressFormat (SKEncodedImageFormat.Png);
		}
	}

	public static class BitmapFactory
	{
		/// <summary>Decodes the drawable's image file from the app's Resources folder.</summary>
		public static Bitmap DecodeResource (Android.Content.Res.Resources res, int id)
		{
			var file = Drawables.Drawable.ImageFile (id);
			// The Resources argument is not used, and the image is decoded at its file's own size,
			// whereas Android's decodeResource scales it to the screen density.
			return file == null ? null : DecodeFile (file);
		}

		public static Bitmap DecodeFile (string pathName)
		{
			var sk = SKBitmap.Decode (pathName);
			return sk == null ? null : new Bitmap (sk);
		}

	}

	[Flags]
	public enum SaveFlags { Matrix = 1, Clip = 2, All = 31 }

	/// <summary>Draws on an SKCanvas: a bitmap's, a PDF page's, or a view snapshot's.</summary>
	public class Canvas : Java.Lang.Object
	{
		internal readonly SKCanvas SK;
		readonly int width, height;

		public Canvas (Bitmap bitmap) : this (new SKCanvas (bitmap.SK), bitmap.Width, bitmap.Height) { }
		internal Canvas (SKCanvas canvas, int width, int height)
		{
			SK = canvas;
			this.width = width;
			this.height = height;
			Handle = (IntPtr) canvas.Handle;
		}

		public int Width => width;
		public int Height => height;

		public int Save () => SK.Save ();
		/// <summary>
		/// The flags are ignored, so matrix and clip are both saved, whereas Android's save(int)
		/// saves only what the flags name.
		/// </summary>
		public int Save (SaveFlags saveFlags) => SK.Save ();
		public void Restore () => SK.Restore ();
		public void Translate (float dx, float dy) => SK.Translate (dx, dy);
		public void Scale (float sx, float sy) => SK.Scale (sx, sy);
		public void Scale (float sx, float sy, float px, float py) => SK.Scale (sx, sy, px, py);
		public void Rotate (float degrees) => SK.RotateDegrees (degrees);

		public bool ClipRect (Rect rect) => Clip (rect.ToSK (), Region.Op.Intersect);
		public bool ClipRect (RectF rect) => Clip (rect.ToSK (), Region.Op.Intersect);
		public bool ClipRect (int left, int top, int right, int bottom) => Clip (new SKRect (left, top, right, bottom), Region.Op.Intersect);
		public bool ClipRect (float left, float top, float right, float bottom) => Clip (new SKRect (left, top, right, bottom), Region.Op.Intersect);
		public bool ClipRect (Rect rect, Region.Op op) => Clip (rect.ToSK (), op);
		public bool ClipRect (RectF rect, Region.Op op) => Clip (rect.ToSK (), op);
		public bool ClipRect (float left, float top, float right, float bottom, Region.Op op) => Clip (new SKRect (left, top, right, bottom), op);

		bool Clip (SKRect rect, Region.Op op)
		{
			// Replace, Union and Xor carry no operation, so they fall to SkiaSharp's default
			// ClipRect operation, Intersect. They therefore narrow the clip just as Intersect
			// does, whereas Android replaces or widens the clip with them on the versions that
			// still accept them.
			if (op.SK.HasValue)
				SK.ClipRect (rect, op.SK.Value);
			else
				SK.ClipRect (rect);
			return !SK.LocalClipBounds.IsEmpty;
		}

		public void DrawARGB (int a, int r, int g, int b) => SK.DrawColor (new SKColor ((byte) r, (byte) g, (byte) b, (byte) a), SKBlendMode.SrcOver);
		public void DrawRect (Rect r, Paint paint) => SK.DrawRect (r.ToSK (), paint.SK);
		public void DrawRect (RectF r, Paint paint) => SK.DrawRect (r.ToSK (), paint.SK);
		public void DrawRect (float left, float top, float right, float bottom, Paint paint) => SK.DrawRect (new SKRect (left, top, right, bottom), paint.SK);
		public void DrawOval (RectF oval, Paint paint) => SK.DrawOval (oval.ToSK (), paint.SK);
		public void DrawOval (float left, float top, float right, float bottom, Paint paint) => SK.DrawOval (new SKRect (left, top, right, bottom), paint.SK);
		public void DrawLine (float startX, float startY, float stopX, float stopY, Paint paint) => SK.DrawLine (startX, startY, stopX, stopY, paint.SK);
		public void DrawPath (Path path, Paint paint) => SK.DrawPath (path.SK, paint.SK);

		public void DrawText (string text, float x, float y, Paint paint)
		{
			if (string.IsNullOrEmpty (text))
				return;
			SK.DrawText (text, x, y, paint.SK);
			if (paint.UnderlineText)
				SK.DrawLine (x, y + 1, x + paint.MeasureText (text), y + 1, paint.SK);
		}

		public void DrawBitmap (Bitmap bitmap, float left, float top, Paint paint) => SK.DrawBitmap (bitmap.SK, left, top, paint?.SK);
		public void DrawBitmap (Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
			if (src == null)
				SK.DrawBitmap (bitmap.SK, dst.ToSK (), paint?.SK);
			else
				SK.DrawBitmap (bitmap.SK, src.ToSK (), dst.ToSK (), paint?.SK);
		}
		public void DrawBitmap (Bitmap bitmap, Rect src, RectF dst, Paint paint)
		{
			if (src == null)
				SK.DrawBitmap (bitmap.SK, dst.ToSK (), paint?.SK);
			else
				SK.DrawBitmap (bitmap.SK, src.ToSK (), dst.ToSK (), paint?.SK);
		}
	}
}
