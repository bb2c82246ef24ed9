/*
 * Implements the library's abstract drawing surface on top of an Android Canvas. Each call takes
 * coordinates in logical units and multiplies them by a per-instance scale before drawing. Drawing
 * uses one of three reused Paint objects, whose color is set again on every call. Polygons are
 * built into Android paths taken from a static pool shared by all instances and handed back after
 * drawing. Text is drawn at a size set by screen density and scale rather than by the font's own
 * size, while the MeasureString overloads measure at the font size. Hatch brushes become either
 * tinted drawable tiles or solid fills, depending on the style.
 */
using Android.Graphics;
using Android.Text;
using ProjectViewer_android.Classes;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Drawing;
using ProjectViewer_android.Classes.Utils;
using System;
using System.Collections.Concurrent;
using System.Text;
using PointF = AlveTra.PseudoDrawing.PointF;

namespace ProjectViewer_android.Classes.Drawing
{
    /// <summary>
    /// Every public drawing call multiplies its coordinates by scale. Image sizes are kept in their
    /// own pixel units and are only shrunk when zoomed out.
    /// </summary>
    public class AndroidGraphics : AlveTra.PseudoDrawing.Graphics, IDisposable
    {
        /// <summary>
        /// A minimal pool that hands back any stored item, or a new one from the generator when the
        /// bag is empty. Items are stored as given, with no reset and no size limit, so each taker
        /// must clear an item before use.
        /// </summary>
        public class ObjectPool<T>
        {
            /// <summary>
            /// A ConcurrentBag, so taking and returning may happen from several threads.
            /// </summary>
            private ConcurrentBag<T> _objects;
            private Func<T> _objectGenerator;

            public ObjectPool(Func<T> objectGenerator)
            {
                // A null generator is rejected here, so GetObject can always fall back to it.
                if (objectGenerator == null) throw new ArgumentNullException("objectGenerator");
                _objects = new ConcurrentBag<T>();
                _objectGenerator = objectGenerator;
            }

            /// <summary>
            /// TryTake gives no order guarantee; any stored item may come back.
            /// </summary>
            public T GetObject()
            {
                T item;
                if (_objects.TryTake(out item)) return item;
                return _objectGenerator();
            }

            public void PutObject(T item)
            {
                _objects.Add(item);
            }
        }

        /// <summary>
        /// Multiplier from logical units to canvas pixels, set in Init. FillRectangle sets it to 1
        /// for a moment while drawing hatch tiles.
        /// </summary>
        public float scale;
        /// <summary>
        /// strokePaint draws outlines, fillPaint draws solid areas and textPaint draws and measures
        /// text. Each draw call sets the color it needs first, so no color carries over from an
        /// earlier call.
        /// </summary>
        Paint strokePaint = new Paint(PaintFlags.AntiAlias), fillPaint = new Paint(PaintFlags.AntiAlias), textPaint = new Paint(PaintFlags.AntiAlias), measurePaint = new Paint();
        /// <summary>
        /// The Canvas constructor sizes this to the canvas, but every MeasureString call overwrites
        /// it with the text's tight bounds. After any measurement it no longer holds the canvas
        /// size.
        /// </summary>
        Rect bounds = new Rect();
        /// <summary>
        /// Only AdjustTextToWidth uses this, to cut text down to what fits.
        /// </summary>
        private StringBuilder textBuilder = new StringBuilder();
        /// <summary>
        /// Scratch rectangles for Clear, DrawRectangle and FillRectangle. Each is refilled with
        /// scaled corners right before each DrawRect, so no new Rect is made per call.
        /// </summary>
        private Rect returnedRect = new Rect();
        private RectF returnedRectF = new RectF();
        /// <summary>
        /// Static, so all instances share it. CreatePath takes paths from it, and DrawPolygon and
        /// FillPolygon return them once drawn.
        /// </summary>
        private static readonly ObjectPool<Android.Graphics.Path> objpool;
        /// <summary>
        /// Static cache shared by all instances. It supplies typefaces by name and style for
        /// drawing, and font metrics for the height measurements.
        /// </summary>
        private static readonly FontsCache fontsCache2;

        /// <summary>
        /// Every draw method except Clear uses this directly, so it must be assigned before
        /// drawing. The parameterless constructor leaves it unset.
        /// </summary>
        public Canvas Canvas { get; set; }
        /// <summary>
        /// When false, both SetClip overloads return at once, leaving the canvas and the stored
        /// clip bounds untouched.
        /// </summary>
        public bool UseSetClip;

        public override void Dispose()
        {
        }

        /// <summary>
        /// Leaves Canvas null and bounds empty. FromImage builds instances this way.
        /// </summary>
        public AndroidGraphics() : base()
        {
            Init();
        }

        /// <summary>
        /// Runs once, before the class is first used. Besides building the shared pool and font
        /// cache, it installs the factory through which ScreenGantt creates its paths as
        /// AndroidPath objects.
        /// </summary>
        static AndroidGraphics()
        {
            objpool = new ObjectPool<Android.Graphics.Path>(() => new Android.Graphics.Path());
            fontsCache2 = new FontsCache();
            AlveTra.Common.DrawShape.ScreenGantt.CreateGraphicsPath = () => new AndroidPath();
        }

        /// <summary>
        /// Both instance constructors call this, so scale and the paint styles are fixed at
        /// construction. Later changes to the zoom settings do not reach an existing instance.
        /// </summary>
        private void Init()
        {
            // For example, density 2, zoomScale 1.5 and normalizedScale 1 give a scale of 3, so a
            // logical point (10, 4) lands at pixel (30, 12).
            float scale = AppActivity.appActivity.Resources.DisplayMetrics.Density;
            scale *= AppActivity.zoomScale;
            scale *= AppActivity.normalizedScale;
            this.scale = scale;

            fillPaint.SetStyle(Paint.Style.Fill);
            strokePaint.SetStyle(Paint.Style.Stroke);
            // A stroke width equal to scale makes every outline one logical unit wide, for example
            // 3 pixels at scale 3, whatever the pen's own width.
            strokePaint.StrokeWidth = scale;
            fillPaint.StrokeWidth = scale;
        }


        /// <summary>
        /// bounds takes the canvas size in pixels before Init sets up scale and the paints.
        /// </summary>
        public AndroidGraphics(Canvas canvas) : base()
        {
            this.Canvas = canvas;
            bounds = new Rect(0, 0, Canvas.Width, Canvas.Height);
            Init();
        }

        /// <summary>
        /// Fills the current Clip rectangle, not the whole canvas. Clip is kept in logical units by
        /// SetClip, so it is scaled here like any draw call.
        /// </summary>
        public override void Clear(AlveTra.PseudoDrawing.Color color)
        {
            // Returns without drawing when there is no canvas or its native peer is gone, which
            // makes this the one draw call that tolerates a missing canvas.
            if (Canvas == null || Canvas.Handle == IntPtr.Zero) return;
            fillPaint.SetARGB(color.A, color.R, color.G, color.B);
            // Corners are truncated to whole pixels; for example Clip.Left 2.5 at scale 3 becomes
            // 7.
            returnedRect.Left = (int)(this.Clip.Left * scale);
            returnedRect.Top = (int)(this.Clip.Top * scale);
            returnedRect.Right = (int)(this.Clip.Right * scale);
            returnedRect.Bottom =  (int)(this.Clip.Bottom * scale);
            Canvas.DrawRect(returnedRect, fillPaint);
        }  

        /// <summary>
        /// Converts the integer arguments and forwards them to the float overload, so both share
        /// one code path.
        /// </summary>
        public override void DrawEllipse(AlveTra.PseudoDrawing.Pen pen, int x, int y, int width, int height)
        {
            DrawEllipse(pen, (float)x, (float)y, (float)width, (float)height);
        }

        /// <summary>
        /// Position and size are both scaled. For example, x 10 and width 20 at scale 2 give an
        /// oval from pixel 20 to pixel 60, outlined with strokePaint.
        /// </summary>
        public override void DrawEllipse(AlveTra.PseudoDrawing.Pen pen, float x, float y, float width, float height)
        {
            float x1 = x * scale;
            float y1 = y * scale;
            strokePaint.SetARGB(pen.Color.A, pen.Color.R, pen.Color.G, pen.Color.B);
            Canvas.DrawOval(x1, y1, x1 + width * scale, y1 + height * scale, strokePaint);
        }

        /// <summary>
        /// Draws the drawable at its own pixel size at the scaled position, centred vertically in a
        /// row UniversalRowHeight units tall. It is shrunk only when zoomed out.
        /// </summary>
        public override void DrawImage(AlveTra.PseudoDrawing.Image mImage, int x, int y)
        {
            AndroidImage aimage = (AndroidImage)mImage;
            var mWidth = mImage.Width;
            var mHeight = mImage.Height;
            // Since scale is density × zoomScale × normalizedScale, this holds for positive values
            // exactly when zoomScale is below 1.
            if (scale < AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale)
            {
                // The divisor works out to 1 / zoomScale. For example, density 2, normalizedScale
                // 1 and zoomScale 0.5 give scale 1 and divisor 2, so a 40-pixel image becomes 20.
                mHeight = (int)(mHeight / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
                mWidth = (int)(mWidth / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
            }
            // The top is y*scale + (rowHeight*scale − mHeight)/2 − 6, with integer division. For
            // example, rowHeight 20, scale 2 and mHeight 20 give y*2 + 10 − 6. The size is added
            // to the position unscaled, because mWidth and mHeight are already pixels.
            aimage.Image.SetBounds((int)(x * scale), (int)(y * scale) + (int)((AppActivity.UniversalRowHeight * scale) - mHeight) / 2 - 6, (int)mWidth + (int)(x * scale), (int)mHeight + (int)(y * scale) + (int)((AppActivity.UniversalRowHeight * scale) - mHeight) / 2 - 6);
            aimage.Image.Draw(Canvas);
        }

        public override void DrawImage(AlveTra.PseudoDrawing.Image mImage, float x, float y, float width, float height)
        {
            AndroidImage aimage = (AndroidImage)mImage;
            // Images less than 5 × density pixels tall are stretched to the given width and
            // height. Those values are taken as pixels and not scaled, so only the top-left corner
            // moves with scale.
            if (mImage.Height < AppActivity.appActivity.Resources.DisplayMetrics.Density * 5)
                aimage.Image.SetBounds((int)(x * scale), (int)(y * scale), (int)width + (int)(x * scale), (int)height + (int)(y * scale));
            else
            {
                // Larger images are centred vertically in the active view's timescale row height
                // instead of UniversalRowHeight.
                int scaledHeight = AppActivity.MPPFile.ActiveViewData.Timescale.Height;
                if (scale < AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale)
                {
                    // The same zoomed-out shrink as the other overloads, applied to the requested
                    // size rather than the image's own size.
                    height = (int)(height / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
                    width = (int)(width / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
                }
                // The same centring as the first overload but with an offset of 3. For example,
                // scaledHeight 20 at scale 2 and height 24 give y*2 + (40 − 24)/2 − 3 = y*2 + 5.
                aimage.Image.SetBounds((int)(x * scale), (int)(y * scale) + (int)((scaledHeight * scale) - height) / 2 - 3, (int)width + (int)(x * scale), (int)height + (int)(y * scale) + (int)((scaledHeight * scale) - height) / 2 - 3);
            }
            aimage.Image.Draw(Canvas);
        }

        /// <summary>
        /// srcRect only supplies the row height to centre in; nothing is cropped from the image,
        /// and srcUnit is not used.
        /// </summary>
        public override void DrawImage(AlveTra.PseudoDrawing.Image mImage, int x, int y, AlveTra.Rectangle srcRect, AlveTra.PseudoDrawing.GraphicsUnit srcUnit)
        {
            AndroidImage aimage = (AndroidImage)mImage;
           
            var mWidth = mImage.Width;
            var mHeight = mImage.Height;
            if (scale < AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale)
            {
                mHeight = (int)(mHeight / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
                mWidth = (int)(mWidth / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
            }
            // For example, srcRect.Height 15 at scale 2 with mHeight 20 places the top at y*2 +
            // (30 − 20)/2 − 3 = y*2 + 2.
            aimage.Image.SetBounds((int)(x * scale), (int)(y * scale) + (int)((srcRect.Height * scale) - mHeight) / 2 - 3, (int)mWidth + (int)(x * scale), (int)mHeight + (int)(y * scale) + (int)((srcRect.Height * scale) - mHeight) / 2 - 3);
            aimage.Image.Draw(Canvas);
        }

        /// <summary>
        /// Same as the integer srcRect overload, with float coordinates truncated to pixels in
        /// SetBounds.
        /// </summary>
        public override void DrawImage(AlveTra.PseudoDrawing.Image mImage, float x, float y, AlveTra.RectangleF srcRect, AlveTra.PseudoDrawing.GraphicsUnit srcUnit)
        {
            AndroidImage aimage = (AndroidImage)mImage;
           var mWidth = mImage.Width;
            var mHeight = mImage.Height;
            if (scale < AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale)
            {
                mHeight = (int)(mHeight / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
                mWidth = (int)(mWidth / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
            }
            aimage.Image.SetBounds((int)(x * scale), (int)(y * this.scale) + (int)((srcRect.Height * this.scale) - mHeight) / 2 - 3, (int)mWidth + (int)(x * this.scale), (int)mHeight + (int)(y * this.scale) + (int)((srcRect.Height * this.scale) - mHeight) / 2 - 3);
            aimage.Image.Draw(Canvas);
        }

        /// <summary>
        /// With no row to centre in, the image is centred on y itself.
        /// </summary>
        public override void DrawImage(AlveTra.PseudoDrawing.Image mImage, float x, float y)
        {
            AndroidImage aimage = (AndroidImage)mImage;

            var mWidth = mImage.Width;
            var mHeight = mImage.Height;
            if (scale < AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale)
            {
                mHeight = (int)(mHeight / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
                mWidth = (int)(mWidth / (AppActivity.appActivity.Resources.DisplayMetrics.Density * AppActivity.normalizedScale / scale));
            }
            // For example, y 10, scale 2 and mHeight 20 give a top of 20 − 10 − 3 = 7 and a bottom
            // of 27.
            aimage.Image.SetBounds((int)(x * scale), (int)(y * scale) + (int)(-mHeight) / 2 - 3, (int)mWidth + (int)(x * scale), (int)mHeight + (int)(y * scale) + (int)(-mHeight) / 2 - 3);
            aimage.Image.Draw(Canvas);
        }

        /// <summary>
        /// Endpoints are multiplied by scale. The pen's color is used but not its dash pattern, and
        /// the width comes from strokePaint, which is scale pixels.
        /// </summary>
        public override void DrawLine(AlveTra.PseudoDrawing.Pen pen, float x1, float y1, float x2, float y2)
        {
            strokePaint.SetARGB(pen.Color.A, pen.Color.R, pen.Color.G, pen.Color.B);

            if (y1 != y2)
                Canvas.DrawLine(x1 * scale, y1 * scale, x2 * scale, y2 * scale, strokePaint);
            else
            {
                Canvas.DrawLine(x1 * scale, y1 * scale, x2 * scale, y2 * scale, strokePaint);
            }
        }

        /// <summary>
        /// Builds a closed outline from the points in pixel units, in a path taken from the shared
        /// pool. The callers in this class hand it back with PutObject once drawn. For example,
        /// (0,0), (10,0), (10,10) at scale 2 moves to (0,0), draws lines to (20,0) and (20,20),
        /// then back to (0,0).
        /// </summary>
        public Android.Graphics.Path CreatePath(AlveTra.PseudoDrawing.Point[] map)
        {
            Android.Graphics.Path p = objpool.GetObject();
            // Pooled paths come back with their old contour, so they must be reset before reuse.
            p.Reset();
            // An empty array yields an empty path, which draws nothing.
            if (map.Length == 0)
                return p;
            var map0 = map[0];
            p.MoveTo(map0.X * scale, map0.Y * scale);

            for (int i = 1; i < map.Length; i++)
            {
                p.LineTo(map[i].X * scale, map[i].Y * scale);
            }
            // The outline is closed by a line back to the first point.
            p.LineTo(map0.X * scale, map0.Y * scale);
            return p;
        }

        /// <summary>
        /// Same as the integer overload, for float points.
        /// </summary>
        public Android.Graphics.Path CreatePath(AlveTra.PseudoDrawing.PointF[] points)
        {
            Android.Graphics.Path p = objpool.GetObject();
            p.Reset();
            if (points.Length == 0)
                return p;
            PointF point = points[0];
            p.MoveTo(point.X * scale, point.Y * scale);

            for (int i = 1; i < points.Length; i++)
            {
                p.LineTo(points[i].X * scale, points[i].Y * scale);
            }
            p.LineTo(point.X * scale, point.Y * scale);
            return p;
        }

        /// <summary>
        /// Strokes the closed outline from CreatePath with the pen's color and, if it has one, its
        /// dash pattern.
        /// </summary>
        public override void DrawPolygon(AlveTra.PseudoDrawing.Pen pen, AlveTra.PseudoDrawing.Point[] map)
        {
            Android.Graphics.Path p = CreatePath(map);

            strokePaint.SetARGB(pen.Color.A, pen.Color.R, pen.Color.G, pen.Color.B);

            if (pen.DashPattern != null)
            {
                // Dash lengths are copied to floats as given and not multiplied by scale, so
                // dashes keep the same pixel length at every zoom. The phase is 0.
                float[] fpattern = new float[pen.DashPattern.Length];
                for (int i = 0; i < pen.DashPattern.Length; i++)
                    fpattern[i] = pen.DashPattern[i];

                strokePaint.SetPathEffect(new DashPathEffect(fpattern, 0));
            }

            Canvas.DrawPath(p, strokePaint);
            // The path goes back to the pool, and the dash effect is cleared from the shared
            // strokePaint, so later lines, ellipses and rectangles draw solid.
            objpool.PutObject(p);
            strokePaint.SetPathEffect(null);
        }

        /// <summary>
        /// Same as the integer overload, for float points.
        /// </summary>
        public override void DrawPolygon(AlveTra.PseudoDrawing.Pen pen, AlveTra.PseudoDrawing.PointF[] pts)
        {
            Android.Graphics.Path p = CreatePath(pts);
            strokePaint.SetARGB(pen.Color.A, pen.Color.R, pen.Color.G, pen.Color.B);

            if (pen.DashPattern != null)
            {
                float[] fpattern = new float[pen.DashPattern.Length];
                for (int i = 0; i < pen.DashPattern.Length; i++)
                    fpattern[i] = pen.DashPattern[i];

                strokePaint.SetPathEffect(new DashPathEffect(fpattern, 0));
            }

            Canvas.DrawPath(p, strokePaint);
            objpool.PutObject(p);
            strokePaint.SetPathEffect(null);
        }

        /// <summary>
        /// Corners are scaled and truncated; for example rect.Left 5 at scale 1.5 gives pixel 7.
        /// </summary>
        public override void DrawRectangle(AlveTra.PseudoDrawing.Pen pen, AlveTra.Rectangle rect)
        {
            strokePaint.SetARGB(pen.Color.A, pen.Color.R, pen.Color.G, pen.Color.B);
            returnedRect.Left = (int)(rect.Left * scale);
            returnedRect.Top = (int)(rect.Top * scale);
            returnedRect.Right = (int)(rect.Right * scale);
            returnedRect.Bottom = (int)(rect.Bottom * scale);
            Canvas.DrawRect(returnedRect, strokePaint);
        }

        /// <summary>
        /// Keeps fractional pixel corners, unlike the integer overload.
        /// </summary>
        public override void DrawRectangle(AlveTra.PseudoDrawing.Pen pen, AlveTra.RectangleF rect)
        {
            strokePaint.SetARGB(pen.Color.A, pen.Color.R, pen.Color.G, pen.Color.B);
            returnedRectF.Left = rect.Left * scale;
            returnedRectF.Top = rect.Top * scale;
            returnedRectF.Right = (rect.Right) * scale;
            returnedRectF.Bottom = (rect.Bottom) * scale;
            Canvas.DrawRect(returnedRectF, strokePaint);
        }

        /// <summary>
        /// Draws at a fixed size set by density and scale; font.Size is not used here.
        /// </summary>
        public override void DrawString(string text, AlveTra.PseudoDrawing.Font font, AlveTra.PseudoDrawing.Brush brush, AlveTra.PseudoDrawing.Point point)
        {
            if (text != null && text.Length != 0)
            {
                // Bold wins over Italic, so a bold italic font draws as Bold only.
                TypefaceStyle style = TypefaceStyle.Normal;
                if (font.Bold)
                    style = TypefaceStyle.Bold;
                else if (font.Italic)
                    style = TypefaceStyle.Italic;
                textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, style));

                // The size depends only on density and scale, so every font draws the same size at
                // a given zoom.
                textPaint.TextSize = AndroidHelper.Convertor.SpToPx(6f * (2 / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale;

                textPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

                // Android's DrawText takes y as the text baseline, so point.Y marks the baseline,
                // not the top.
                Canvas.DrawText(text, point.X * scale, point.Y * scale, textPaint);
            }
        }

        /// <summary>
        /// Same as the Point overload, with float coordinates.
        /// </summary>
        public override void DrawString(string text, AlveTra.PseudoDrawing.Font font, AlveTra.PseudoDrawing.Brush brush, AlveTra.PseudoDrawing.PointF point)
        {
            if (text != null && text.Length != 0)
            {
                TypefaceStyle style = TypefaceStyle.Normal;
                if (font.Bold)
                    style = TypefaceStyle.Bold;
                else if (font.Italic)
                    style = TypefaceStyle.Italic;
                textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, style));

                textPaint.TextSize = AndroidHelper.Convertor.SpToPx(6f * (2 / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale;

                textPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

                Canvas.DrawText(text, point.X * scale, point.Y * scale, textPaint);
            }
        }

        /// <summary>
        /// Fits the text into rect: text too wide is cut to what fits, then placed by the
        /// alignment. The baseline sits (height − font.Size)/2 above the bottom.
        /// </summary>
        public override void DrawString(string text, AlveTra.PseudoDrawing.Font font, AlveTra.PseudoDrawing.Brush brush, AlveTra.RectangleF rect, AlveTra.PseudoDrawing.StringFormat format, int forPrinting = 0, bool isUsingFontForPrinting = false)
        {
            if (text != null && text.Length != 0)
            {
                TypefaceStyle style = TypefaceStyle.Normal;
                if (font.Bold == true)
                    style = TypefaceStyle.Bold;
                else if (font.Italic == true)
                    style = TypefaceStyle.Italic;
                textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, style));

                textPaint.TextSize = AndroidHelper.Convertor.SpToPx(6f * (2 / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale;

                textPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

                // The width is measured at the drawing size, so the comparison with the scaled
                // rect width is in pixels.
                float textWidth = textPaint.MeasureText(text);
                if (rect.Width * scale < textWidth)
                {
                    AdjustTextToWidth(ref text, (rect.Width * scale));
                    // The width is measured again after truncation, because centring and right
                    // alignment depend on the shortened text.
                    textWidth = textPaint.MeasureText(text);
                }
                // Centre: for example rect X 10, Width 50, scale 2 and textWidth 60 start at 20 +
                // (100 − 60)/2 = 40. The baseline for Y 10, Height 20 and font.Size 10 is 60 − (40
                // − 20)/2 = 50.
                if (format.Alignment == AlveTra.PseudoDrawing.StringAlignment.Center)
                    Canvas.DrawText(text, (float)(rect.X * scale + (rect.Width * scale - textWidth) / 2), ((rect.Y * scale + rect.Height * scale) - ((rect.Height * scale) - font.Size * scale) / 2), textPaint);
                else if (format.Alignment == AlveTra.PseudoDrawing.StringAlignment.Near)
                    Canvas.DrawText(text, (float)(rect.X * scale), ((rect.Y * scale + rect.Height * scale) - ((rect.Height * scale) - font.Size * scale) / 2), textPaint);
                else
                {
                    // Any alignment other than Center and Near right-aligns the text, leaving 4 ×
                    // scale pixels of space at the right edge.
                    Canvas.DrawText(text, (float)(rect.X * scale + (rect.Width * scale - textWidth) - (4 * scale)), ((rect.Y * scale + rect.Height * scale) - ((rect.Height * scale) - font.Size * scale) / 2), textPaint);
                }
            }
        }

        /// <summary>
        /// Same layout as the rectangle overload. A null format lays the text out as Near, on the
        /// left.
        /// </summary>
        public override void DrawString(string text, AlveTra.PseudoDrawing.Font font, AlveTra.PseudoDrawing.Brush brush, float x, float y, float width, float height, AlveTra.PseudoDrawing.StringFormat format = null)
        {
            if (string.IsNullOrEmpty(text))
                return;
            TypefaceStyle style = TypefaceStyle.Normal;
            if (font.Bold == true)
                style = TypefaceStyle.Bold;
            else if (font.Italic == true)
                style = TypefaceStyle.Italic;
            textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, style));

            textPaint.TextSize = AndroidHelper.Convertor.SpToPx(6f * (2 / AppActivity.appActivity.Resources.DisplayMetrics.Density)) * scale;

            textPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

            float textWidth = textPaint.MeasureText(text);
            if (width * scale < textWidth)
            {
                AdjustTextToWidth(ref text, (width * scale));
                textWidth = textPaint.MeasureText(text);
            }
            if (format != null && format.Alignment == AlveTra.PseudoDrawing.StringAlignment.Center)
                Canvas.DrawText(text, (float)(x * scale + (width * scale - textWidth) / 2), ((y * scale + height * scale) - ((height * scale) - font.Size * scale) / 2), textPaint);
            else if (format == null || format.Alignment == AlveTra.PseudoDrawing.StringAlignment.Near)
                Canvas.DrawText(text, (float)(x * scale), ((y * scale + height * scale) - ((height * scale) - font.Size * scale) / 2), textPaint);
            else
            {
                Canvas.DrawText(text, (float)(x * scale + (width * scale - textWidth) - (4 * scale)), ((y * scale + height * scale) - ((height * scale) - font.Size * scale) / 2), textPaint);
            }
        }

        /// <summary>
        /// BreakText measures forward and returns how many leading characters fit in width. The
        /// rest is cut off with no ellipsis. For example, if only 5 characters of "Schedule" fit,
        /// the result is "Sched". The result is written back through text and also returned.
        /// </summary>
        private string AdjustTextToWidth(ref string text, float width)
        {
            var charsCount = textPaint.BreakText(text, true, width, null);
            textBuilder.Clear();
            textBuilder.Insert(0, text);
            // charsCount is at most text.Length, so the count removed is zero or more.
            textBuilder.Remove(charsCount, (text.Length - charsCount));
            text = textBuilder.ToString();
            return text;
        }

        /// <summary>
        /// Converts the integer arguments and forwards them to the float overload.
        /// </summary>
        public override void FillEllipse(AlveTra.PseudoDrawing.Brush brush, int x, int y, int width, int height)
        {
            FillEllipse(brush, (float)x, (float)y, (float)width, (float)height);
        }

        /// <summary>
        /// Like DrawEllipse, but filled with fillPaint in the brush's color.
        /// </summary>
        public override void FillEllipse(AlveTra.PseudoDrawing.Brush brush, float x, float y, float width, float height)
        {
            float x1 = x * scale;
            float y1 = y * scale;
            fillPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
            Canvas.DrawOval(x1, y1, x1 + width * scale, y1 + height * scale, fillPaint);
        }

        /// <summary>
        /// Fills the closed outline from CreatePath, then returns the path to the pool.
        /// </summary>
        public override void FillPolygon(AlveTra.PseudoDrawing.Brush brush, AlveTra.PseudoDrawing.Point[] map)
        {
            Android.Graphics.Path p = CreatePath(map);

            fillPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

            Canvas.DrawPath(p, fillPaint);
            objpool.PutObject(p);
        }

        /// <summary>
        /// Same as the integer overload, for float points.
        /// </summary>
        public override void FillPolygon(AlveTra.PseudoDrawing.Brush brush, AlveTra.PseudoDrawing.PointF[] pts)
        {
            Android.Graphics.Path p = CreatePath(pts);
            fillPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

            Canvas.DrawPath(p, fillPaint);
            objpool.PutObject(p);
        }

        /// <summary>
        /// Maps a hatch style to the index used in a drawable name, or for the solid-fill case in
        /// FillRectangle. No style maps to 11, and any style not listed gives −1.
        /// </summary>
        private int GetPattern(AlveTra.PseudoDrawing.HatchStyle style)
        {
            switch (style)
            {
                case AlveTra.PseudoDrawing.HatchStyle.Horizontal: //0
                    return 0;
                case AlveTra.PseudoDrawing.HatchStyle.ForwardDiagonal: //4
                    return 1;
                case AlveTra.PseudoDrawing.HatchStyle.BackwardDiagonal: //9
                    return 2;
                case AlveTra.PseudoDrawing.HatchStyle.SmallCheckerBoard: //12
                    return 3;
                case AlveTra.PseudoDrawing.HatchStyle.OutlinedDiamond: //14
                    return 4;
                case AlveTra.PseudoDrawing.HatchStyle.Vertical: // 18
                    return 5;
                case AlveTra.PseudoDrawing.HatchStyle.Horizontal2: // 19
                    return 6;
                case AlveTra.PseudoDrawing.HatchStyle.BackwardDiagonalBrush: // 10
                    return 7;
                case AlveTra.PseudoDrawing.HatchStyle.LightVertical: // 24
                    return 8;
                case AlveTra.PseudoDrawing.HatchStyle.LightDownwardDiagonal: // 25
                    return 9;
                case AlveTra.PseudoDrawing.HatchStyle.InvertedForwardDiagonal: //48
                    return 10;
                case AlveTra.PseudoDrawing.HatchStyle.BackwardDiagonalSingle: //3
                    return 12;
                case AlveTra.PseudoDrawing.HatchStyle.PlusGray30: //17
                    return 13;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// A hatch brush leads to one of three outcomes: a tinted pattern tile, a solid fill, or
        /// nothing. Any other brush is a plain solid fill.
        /// </summary>
        public override void FillRectangle(AlveTra.PseudoDrawing.Brush brush, AlveTra.Rectangle rect)
        {
            int x = rect.X, y = rect.Y, w = rect.Width, h = rect.Height;

            if (brush is AlveTra.PseudoDrawing.HatchBrush)
            {
                AlveTra.PseudoDrawing.HatchBrush hbrush = (AlveTra.PseudoDrawing.HatchBrush)brush;
                int pattern = GetPattern(hbrush.mHS);

                // The tile is tinted with the hatch foreground color.
                var background = Android.Graphics.Color.Argb(hbrush.mFore.A, hbrush.mFore.R, hbrush.mFore.G, hbrush.mFore.B);

                // GetPattern returns 2 through 10 in this range. Indices 0 and −1 match neither
                // branch, so those styles draw nothing.
                if (pattern > 1 && pattern < 12)
                {
                    // An empty or negative size draws no tile.
                    if (w > 0 && h > 0)
                    {
                        // The drawable name ends in the index; for example index 5 gives
                        // "@drawable/MiddlePattern5".
                        var patternDrawable = global::Velvario.Web.Utils.createColoredImage("@drawable/MiddlePattern" + pattern, background);
                        var pixelRect = new AlveTra.Rectangle((int)(x * scale), (int)(y * scale), (int)(w * scale), (int)(h * scale));
                        AndroidImage aimage = new AndroidImage();
                        aimage.Image = patternDrawable;
                        aimage.Height = aimage.Image.IntrinsicHeight;
                        // The wrapper reports the drawable's intrinsic size, so base.DrawImage
                        // sees the tile's own pixel size.
                        aimage.Width = aimage.Image.IntrinsicWidth;

                        // pixelRect is already in pixels, so `scale` is set to 1 for the base call
                        // to stop it being scaled a second time. It is restored right after. An
                        // exception here would leave `scale` at 1.
                        float tmpScale = scale;
                        scale = 1;
                        base.DrawImage(aimage, pixelRect);
                        scale = tmpScale;
                    }
                }
                else if (pattern == 1 || pattern >= 12)
                {
                    fillPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
                    returnedRect.Left = (int)(rect.Left * scale);
                    returnedRect.Top = (int)(rect.Top * scale);
                    returnedRect.Right = (int)(rect.Right * scale);
                    returnedRect.Bottom = (int)(rect.Bottom * scale);
                    Canvas.DrawRect(returnedRect, fillPaint);
                }
                return;
            }
            // Non-hatch brushes: solid fill of the scaled, truncated rectangle.
            fillPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
            returnedRect.Left = (int)(rect.Left * scale);
            returnedRect.Top = (int)(rect.Top * scale);
            returnedRect.Right = (int)(rect.Right * scale);
            returnedRect.Bottom = (int)(rect.Bottom * scale);
            Canvas.DrawRect(returnedRect, fillPaint);
        }

        public override void FillRectangle(AlveTra.PseudoDrawing.Brush brush, AlveTra.RectangleF rect)
        {
            float x = rect.X, y = rect.Y, w = rect.Width, h = rect.Height;

            if (brush is AlveTra.PseudoDrawing.HatchBrush)
            {
                AlveTra.PseudoDrawing.HatchBrush hbrush = (AlveTra.PseudoDrawing.HatchBrush)brush;
                int pattern = GetPattern(hbrush.mHS);

                var background = Android.Graphics.Color.Argb(hbrush.mFore.A, hbrush.mFore.R, hbrush.mFore.G, hbrush.mFore.B);

                if (pattern > 1 && pattern < 12)
                {
                    if (w > 0 && h > 0)
                    {
                        var patternDrawable = global::Velvario.Web.Utils.createColoredImage("@drawable/MiddlePattern" + pattern, background);
                        // The float rectangle is truncated to whole pixels here, since the base
                        // call takes an integer rectangle.
                        var pixelRect = new AlveTra.Rectangle((int)(x * scale), (int)(y * scale), (int)(w * scale), (int)(h * scale));
                        AndroidImage aimage = new AndroidImage();
                        aimage.Image = patternDrawable;
                        aimage.Height = aimage.Image.IntrinsicHeight;
                        aimage.Width = aimage.Image.IntrinsicWidth;

                        // The same temporary reset of scale to 1 as in the integer overload, for
                        // the same reason.
                        float tmpScale = scale;
                        scale = 1;
                        base.DrawImage(aimage, pixelRect);
                        scale = tmpScale;
                    }
                }
                else if (pattern == 1 || pattern >= 12)
                {
                    fillPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
                    // Solid-fill hatch branch: unlike the tile path, it keeps fractional pixel
                    // corners.
                    returnedRectF.Left = rect.Left * scale;
                    returnedRectF.Top = rect.Top * scale;
                    returnedRectF.Right = rect.Right * scale;
                    returnedRectF.Bottom = rect.Bottom * scale;
                    Canvas.DrawRect(returnedRectF, fillPaint);
                }
                return;
            }
            fillPaint.SetARGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
            returnedRectF.Left = rect.Left * scale;
            returnedRectF.Top = rect.Top * scale;
            returnedRectF.Right = rect.Right * scale;
            returnedRectF.Bottom = rect.Bottom * scale;
            Canvas.DrawRect(returnedRectF, fillPaint);
        }

        /// <summary>
        /// The bitmap argument is not used. The returned instance has no Canvas and cannot draw
        /// until one is assigned.
        /// </summary>
        public override AlveTra.PseudoDrawing.Graphics FromImage(AlveTra.PseudoDrawing.Bitmap bitmapForGraphics)
        {
            return new AndroidGraphics();
        }

        /// <summary>
        /// Always uses the Normal style, whatever the font's Bold or Italic flags. The height is
        /// the absolute gap between the metrics' Top and Bottom, truncated to an int.
        /// </summary>
        public override int MeasureHeight(AlveTra.PseudoDrawing.Font font)
        {
            var fontMetrics = fontsCache2.GetFontMetrics(font.Name, TypefaceStyle.Normal, font.Size);
            return Math.Abs((int)(fontMetrics.Top - fontMetrics.Bottom));
        }

        /// <summary>
        /// Same as MeasureHeight but keeps the fraction.
        /// </summary>
        public override float MeasureHeightFloat(AlveTra.PseudoDrawing.Font font, bool isUsingFontForPrinting = false)
        {
            var fontMetrics = fontsCache2.GetFontMetrics(font.Name, TypefaceStyle.Normal, font.Size);
            return Math.Abs(fontMetrics.Top - fontMetrics.Bottom);
        }

        /// <summary>
        /// Width is the advance from MeasureText; height comes from the tight bounds that
        /// GetTextBounds writes into the shared bounds field.
        /// </summary>
        public override AlveTra.PseudoDrawing.SizeF MeasureString(string text, AlveTra.PseudoDrawing.Font font)
        {
            if (!string.IsNullOrEmpty(text))
            {
                textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, TypefaceStyle.Normal));
                // This overload alone measures at 1.2 × font.Size; for example a size-10 font
                // measures at 12. The others use font.Size as given.
                textPaint.TextSize = font.Size * 1.2f;
                var widthLength = textPaint.MeasureText(text);
                textPaint.GetTextBounds(text, 0, text.Length, bounds);
                return new AlveTra.PseudoDrawing.SizeF(widthLength, bounds.Height());
            }
            return new AlveTra.PseudoDrawing.SizeF(0, 0);
        }

        /// <summary>
        /// The returned width is capped at width; for example a measured 80 with width 50 gives 50.
        /// The height is not capped.
        /// </summary>
        public override AlveTra.PseudoDrawing.SizeF MeasureString(string text, AlveTra.PseudoDrawing.Font font, int width)
        {
            if (text != null && text.Length != 0)
            {
                textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, TypefaceStyle.Normal));
                textPaint.TextSize = font.Size;
                var widthLength = textPaint.MeasureText(text);
                textPaint.GetTextBounds(text, 0, text.Length, bounds);
                return new AlveTra.PseudoDrawing.SizeF(Math.Min(widthLength, width), bounds.Height());
            }
            return new AlveTra.PseudoDrawing.SizeF(0, 0);
        }

        /// <summary>
        /// maxValue and stringFormat are not used. The width is the tight-bounds width × 1.15; for
        /// example 40 becomes 46.
        /// </summary>
        public override AlveTra.PseudoDrawing.SizeF MeasureString(string text, AlveTra.PseudoDrawing.Font font, int maxValue, AlveTra.PseudoDrawing.StringFormat stringFormat)
        {
            if (!string.IsNullOrEmpty(text))
            {
                textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, TypefaceStyle.Normal));
                textPaint.TextSize = font.Size;
                textPaint.GetTextBounds(text, 0, text.Length, bounds);
                return new AlveTra.PseudoDrawing.SizeF(bounds.Width() * 1.15f, bounds.Height());
            }
            return new AlveTra.PseudoDrawing.SizeF(0, 0);
        }

        /// <summary>
        /// Reports one line in every case. If the measured height is more than size.Height, the
        /// character count is 1; otherwise it is text.Length + 1, for example 5 for "Task".
        /// </summary>
        public override AlveTra.PseudoDrawing.SizeF MeasureString(string text, AlveTra.PseudoDrawing.Font font, AlveTra.PseudoDrawing.SizeF size, AlveTra.PseudoDrawing.StringFormat stringFormat, out int mCharsCount, out int mLinesCount)
        {
            var result = MeasureString(text, font, (int)size.Width);
            if (result.Height > size.Height)
            {
                mCharsCount = 1;
                mLinesCount = 1;
            }
            else
            {
                mCharsCount = text.Length + 1;
                mLinesCount = 1;
            }
            return result;
        }

        /// <summary>
        /// Same as the int-width overload, with a float cap.
        /// </summary>
        public override AlveTra.PseudoDrawing.SizeF MeasureString(string text, AlveTra.PseudoDrawing.Font font, float width)
        {
            if (text != null && text.Length != 0)
            {
                textPaint.SetTypeface(fontsCache2.GetTypeFace(font.Name, TypefaceStyle.Normal));
                textPaint.TextSize = font.Size;
                var widthLength = textPaint.MeasureText(text);
                textPaint.GetTextBounds(text, 0, text.Length, bounds);
                return new AlveTra.PseudoDrawing.SizeF(Math.Min(widthLength, width), bounds.Height());
            }
            return new AlveTra.PseudoDrawing.SizeF(0, 0);
        }

        private void ResetClip()
        {
            Canvas.Restore();
        }

        public override void DrawImageUnscaled(AlveTra.PseudoDrawing.Bitmap image, int x, int y)
        {
            throw new NotImplementedException();
        }

        public override AlveTra.PseudoDrawing.Graphics FromImage(AlveTra.PseudoDrawing.Image image)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clips the canvas only when UseSetClip is true, and stores the rectangle in logical units
        /// as ClipBounds, VisibleClipBounds and Clip, which Clear uses.
        /// </summary>
        public override void SetClip(AlveTra.RectangleF clip)
        {
            if (!UseSetClip)
                return;
            // The clip rect is multiplied by `scale` before it goes to the canvas, like the draw calls.
            Canvas.ClipRect(clip.Left * scale, clip.Top * scale, clip.Right * scale, clip.Bottom * scale);
            // Android's ClipRect with no op intersects with the current clip, so each call can
            // only narrow it. Widening again needs a Restore to an earlier Save.
            this.ClipBounds = new AlveTra.Rectangle(clip.X, clip.Y, clip.Width, clip.Height);
            this.VisibleClipBounds = new AlveTra.Rectangle(clip.X, clip.Y, clip.Width, clip.Height);
            this.Clip = new AlveTra.Rectangle(clip.X, clip.Y, clip.Width, clip.Height);
        }

        /// <summary>
        /// Stores oldClip as the current clip bounds, then applies it to the canvas with the
        /// Android region op matching combineMode.
        /// </summary>
        public override void SetClip(AlveTra.Rectangle oldClip, AlveTra.PseudoDrawing.CombineMode combineMode = AlveTra.PseudoDrawing.CombineMode.Replace)
        {
            if (UseSetClip)
            {
                this.ClipBounds = oldClip;
                this.VisibleClipBounds = oldClip;
                this.Clip = oldClip;
                var combineMode2 = Region.Op.Replace;
                // Complement maps to Xor, and Intersect and Union to their Android namesakes. Any
                // other mode keeps the Replace op and is applied.
                switch (combineMode)
                {
                    case AlveTra.PseudoDrawing.CombineMode.Complement:
                        combineMode2 = Region.Op.Xor;
                        break;
                    case AlveTra.PseudoDrawing.CombineMode.Intersect:
                        combineMode2 = Region.Op.Intersect;
                        break;
                    case AlveTra.PseudoDrawing.CombineMode.Replace:
                        combineMode2 = Region.Op.Replace;
                        // Replace returns here, so only the stored bounds change and the canvas
                        // clip is left as it was.
                        return;
                    case AlveTra.PseudoDrawing.CombineMode.Union:
                        combineMode2 = Region.Op.Union;
                        break;
                    default:
                        break;
                }
                // The clip is scaled and truncated to whole pixels, as the rectangle draws are.
                Canvas.ClipRect(new Rect((int)(oldClip.Left * scale), (int)(oldClip.Top * scale), (int)(oldClip.Right * scale), (int)(oldClip.Bottom * scale)), combineMode2);
            }
        }

        public override void FillPie(AlveTra.PseudoDrawing.Brush brush, AlveTra.Rectangle rect, float startAngle, float sweepAngle)
        {
            throw new NotImplementedException("Android Graphics");
        }

        public override void FillPie(AlveTra.PseudoDrawing.Brush brush, AlveTra.RectangleF rect, float startAngle, float sweepAngle)
        {
            throw new NotImplementedException("Android Graphics");
        }

        public override void DrawArc(AlveTra.PseudoDrawing.Pen pen, AlveTra.Rectangle rect, float startAngle, float sweepAngle)
        {
            throw new NotImplementedException("Android Graphics");
        }

        public override void DrawArc(AlveTra.PseudoDrawing.Pen pen, AlveTra.RectangleF rect, float startAngle, float sweepAngle)
        {
            throw new NotImplementedException("Android Graphics");
        }

        public override void DrawPath(AlveTra.PseudoDrawing.Pen pen, AlveTra.PseudoDrawing.GraphicsPath graphicsPath)
        {
            throw new NotImplementedException("Android Graphics");
        }

        public override void FillPath(AlveTra.PseudoDrawing.Brush brush, AlveTra.PseudoDrawing.GraphicsPath graphicsPath)
        {
            throw new NotImplementedException("Android Graphics");
        }

        public override void TranslateTransform(int x, int y)
        {
        }

        public override void TranslateTransform(float x, float y)
        {
        }

        /// <summary>
        /// Pushes the canvas clip and transform state; each Save needs a matching Restore.
        /// </summary>
        public override void Save()
        {
            Canvas.Save();
        }

        public override void Restore()
        {
            // Pops the state from the last Save, undoing any clipping and rotation applied since
            // then.
            Canvas.Restore();
        }

        public override void RotateTransform(float rotate)
        {
            // Rotates the canvas by the given degrees around its origin. Every later draw is
            // affected until a Restore.
            Canvas.Rotate(rotate);
        }

        public override void DrawLines(AlveTra.PseudoDrawing.Pen pen, AlveTra.PseudoDrawing.Point[] points)
        {
            throw new NotImplementedException();
        }

        public override void DrawLines(AlveTra.PseudoDrawing.Pen pen, AlveTra.PseudoDrawing.PointF[] pointF)
        {
            throw new NotImplementedException();
        }
    }
}
