// Stand-in for the Android platform (Android.Graphics.Drawables and .Pdf): drawing is handed on to SkiaSharp; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using SkiaSharp;

namespace Android.Graphics.Drawables
{
	public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

	/// <summary>Something that draws itself into its bounds.</summary>
	public class Drawable : Java.Lang.Object
	{
		public Rect Bounds { get; } = new Rect ();
		internal SKColorFilter Filter;
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;

		public void SetBounds (int left, int top, int right, int bottom) => Bounds.Set (left, top, right, bottom);
		public virtual void Draw (Canvas canvas) { }
		public void SetColorFilter (Color color, PorterDuff.Mode mode) => Filter = SKColorFilter.CreateBlendMode (color.ToSK (), mode.SK);

		/// <summary>The image file (png/jpg) of a drawable or mipmap resource in the app's Resources/drawable* or mipmap* folders, or null.</summary>
		internal static string ImageFile (int id)
		{
			var kind = Content.Res.ResourceTable.NameOf ("Drawable", id) != null ? "Drawable" : "Mipmap";
			var name = Content.Res.ResourceTable.NameOf (kind, id)?.ToLowerInvariant ();
			if (name == null)
				return null;
			var root = App.Host.ResourcesFolder;
			if (!Directory.Exists (root))
				return null;
			foreach (var dir in Directory.GetDirectories (root, kind.ToLowerInvariant () + "*"))
				foreach (var ext in new[] { ".png", ".jpg", ".9.png" })
					if (File.Exists (System.IO.Path.Combine (dir, name + ext)))
						return System.IO.Path.Combine (dir, name + ext);
			return null;
		}

		/// <summary>The drawable of a resource id: an image file, a colour, or (for XML drawables) an empty drawable.</summary>
		internal static Drawable FromResource (int id)
		{
			var file = ImageFile (id);
			if (file != null)
				return new BitmapDrawable (BitmapFactory.DecodeFile (file));
			if (Content.Res.ResourceTable.NameOf ("Color", id) != null)
				return new ColorDrawable (new Color (Content.Res.Resources.Instance.GetColor (id)));
			if (Content.Res.ResourceTable.NameOf ("Color", id, true) is string platformColor)
				return new ColorDrawable (Color.ParseColor (platformColor));
			if (id == Android.Resource.Color.Transparent)
				return new ColorDrawable (Color.Transparent);
			if (Content.Res.ResourceTable.NameOf ("Drawable", id) == null && Content.Res.ResourceTable.NameOf ("Mipmap", id) == null && Content.Res.ResourceTable.NameOf ("Drawable", id, true) == null)
				throw new Content.Res.Resources.NotFoundException ("Drawable resource ID #0x" + id.ToString ("x"));
			// XML drawables are not parsed: shapes, selectors and layer lists come back as a
			// Drawable that draws nothing, where Android inflates them.
			return new Drawable ();
		}

		internal static Drawable FromResourceOrNull (int id) => id == 0 ? null : FromResource (id);
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable () { }
		public ColorDrawable (Color color) { Color = color; }
		public Color Color { get; set; }

		public override void Draw (Canvas canvas)
		{
			using (var paint = new SKPaint { Color = Color.ToSK (), ColorFilter = Filter })
				canvas.SK.DrawRect (Bounds.ToSK (), paint);
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable (Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public Shader.TileMode TileModeX { get; set; }
		public Shader.TileMode TileModeY { get; set; }
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;

		public override void Draw (Canvas canvas)
		{
			if (Bitmap == null)
				return;
			// TileModeX and TileModeY are ignored: the bitmap is stretched to Bounds, where
			// Android repeats or mirrors it once a tile mode is set.
			using (var paint = new SKPaint { ColorFilter = Filter })
				canvas.SK.DrawBitmap (Bitmap.SK, Bounds.ToSK (), paint);
		}
	}

	public class GradientDrawable : Drawable
	{
		Color fill = Color.Transparent, stroke = Color.Transparent;
		int strokeWidth;
		float[] radii;

		public ShapeType Shape { get; private set; }
		public void SetShape (ShapeType shape) => Shape = shape;
		public void SetColor (int argb) => fill = new Color (argb);
		public void SetStroke (int width, int color) { strokeWidth = width; stroke = new Color (color); }
		public void SetCornerRadii (float[] radii) => this.radii = radii;

		public override void Draw (Canvas canvas)
		{
			var rect = Bounds.ToSK ();
			using (var path = new SKPath ()) {
				// Line and Ring shapes fall through and draw as rectangles; Android draws a
				// horizontal line and a ring.
				if (Shape == ShapeType.Oval)
					path.AddOval (rect);
				else if (radii != null) {
					var rr = new SKRoundRect ();
					rr.SetRectRadii (rect, new[] { new SKPoint (radii[0], radii[1]), new SKPoint (radii[2], radii[3]), new SKPoint (radii[4], radii[5]), new SKPoint (radii[6], radii[7]) });
					path.AddRoundRect (rr);
				} else
					path.AddRect (rect);
				using (var paint = new SKPaint { Color = fill.ToSK (), IsAntialias = true, ColorFilter = Filter })
					canvas.SK.DrawPath (path, paint);
				if (strokeWidth > 0)
					using (var paint = new SKPaint { Color = stroke.ToSK (), Style = SKPaintStyle.Stroke, StrokeWidth = strokeWidth, IsAntialias = true })
						canvas.SK.DrawPath (path, paint);
			}
		}
	}

	/// <summary>Drawables by view state; it draws the state-less one (the view's default look).</summary>
	public class StateListDrawable : Drawable
	{
		readonly List<KeyValuePair<int[], Drawable>> states = new List<KeyValuePair<int[], Drawable>> ();

		public void AddState (int[] stateSet, Drawable drawable) => states.Add (new KeyValuePair<int[], Drawable> (stateSet, drawable));

		Drawable Current {
			get {
				foreach (var pair in states)
					if (pair.Key.Length == 0)
						return pair.Value;
				return null;
			}
		}

		public override void Draw (Canvas canvas)
		{
			var current = Current;
			if (current == null)
				return;
			current.SetBounds (Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
			current.Draw (canvas);
		}
	}
}

namespace Android.Graphics.Pdf
{
	/// <summary>A PDF written by SkiaSharp: pages are drawn on a Canvas, WriteTo saves the file.</summary>
	public class PdfDocument : Java.Lang.Object
	{
		readonly SKDynamicMemoryWStream stream = new SKDynamicMemoryWStream ();
		readonly SKDocument document;
		bool closed;
		SKData data;

		public PdfDocument () { document = SKDocument.CreatePdf (stream); }

		public Page StartPage (PageInfo pageInfo)
		{
			var canvas = document.BeginPage (pageInfo.PageWidth, pageInfo.PageHeight);
			return new Page (new Canvas (canvas, pageInfo.PageWidth, pageInfo.PageHeight), pageInfo);
		}

		public void FinishPage (Page page) => document.EndPage ();

		public void WriteTo (Stream output)
		{
			Close ();
			data.SaveTo (output);
		}

		public void Close ()
		{
			if (closed)
				return;
			document.Close ();
			data = stream.DetachAsData ();
			closed = true;
		}

		public class Page : Java.Lang.Object
		{
			internal Page (Canvas canvas, PageInfo info) { Canvas = canvas; Info = info; }
			public Canvas Canvas { get; }
			public PageInfo Info { get; }
		}

		public class PageInfo : Java.Lang.Object
		{
			PageInfo (int width, int height, int number) { PageWidth = width; PageHeight = height; PageNumber = number; }
			public int PageWidth { get; }
			public int PageHeight { get; }
			public int PageNumber { get; }

			public class Builder : Java.Lang.Object
			{
				readonly int width, height, number;
				public Builder (int pageWidth, int pageHeight, int pageNumber) { width = pageWidth; height = pageHeight; number = pageNumber; }
				public PageInfo Create () => new PageInfo (width, height, number);
			}
		}
	}

	public enum PdfRenderMode { ForDisplay = 1, ForPrint = 2 }

	/// <summary>Reads a PDF's pages and their sizes. It has no PDF rasteriser: a rendered page is white at the page's size.</summary>
	public sealed class PdfRenderer : Java.Lang.Object
	{
		readonly List<SKSize> pages = new List<SKSize> ();

		public PdfRenderer (Android.OS.ParcelFileDescriptor input)
		{
			var text = File.ReadAllText (input.FileDescriptor.Path, System.Text.Encoding.Latin1);
			foreach (Match page in Regex.Matches (text, @"/Type\s*/Page\b(?!s)(?:(?!endobj).)*?/MediaBox\s*\[\s*([\d.\-]+)\s+([\d.\-]+)\s+([\d.\-]+)\s+([\d.\-]+)", RegexOptions.Singleline)) {
				float w = float.Parse (page.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) - float.Parse (page.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
				float h = float.Parse (page.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture) - float.Parse (page.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
				pages.Add (new SKSize (w, h));
			}
		}

		public int PageCount => pages.Count;
		/// <summary>
		/// No check that a page is already open; Android allows one open page at a time and throws
		/// otherwise.
		/// </summary>
		public Page OpenPage (int index) => new Page (pages[index]);
		public void Close () { }

		public sealed class Page : Java.Lang.Object
		{
			internal Page (SKSize size) { Width = (int) size.Width; Height = (int) size.Height; }
			public int Width { get; }
			public int Height { get; }
			public void Render (Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode) => destination.SK.Erase (SKColors.White);
			public void Close () { }
		}
	}
}

namespace Android.Graphics
{
	public class Matrix : Java.Lang.Object { }
}

namespace Android.Graphics.Pdf.Models { static class NamespaceMarker { } }
