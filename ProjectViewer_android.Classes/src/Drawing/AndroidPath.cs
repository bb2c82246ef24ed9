/*
 * Implements GraphicsPath on an Android Path. The line and polygon methods draw into the native
 * path and also append their points to the inherited Points list, so the two records of the shape
 * grow together. GetBounds reads only the native path. Dispose frees that path, after which
 * GetBounds returns an empty rectangle.
 */
using AlveTra.PseudoDrawing;

namespace ProjectViewer_android.Classes.Drawing
{
    internal class AndroidPath : GraphicsPath
    {
        /// <summary>
        /// The native path receives every MoveTo and LineTo. GetBounds reuses rect as the output of
        /// ComputeBounds, so no RectF is allocated per call.
        /// </summary>
        Android.Graphics.Path path = new Android.Graphics.Path();
        Android.Graphics.RectF rect = new Android.Graphics.RectF();

        #region ctor

        public AndroidPath()
        {
        }
        #endregion

        #region GraphicsPath overridden
        public override void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
        }

        /// <summary>
        /// Each line starts a new contour with MoveTo, so consecutive lines are not joined. Both
        /// endpoints go into Points, so two calls add four points.
        /// </summary>
        public override void AddLine(float x1, float y1, float x2, float y2)
        {
            this.Points.Add(new PointF(x1, y1));
            this.path.MoveTo(x1, y1);
            this.Points.Add(new PointF(x2, y2));
            this.path.LineTo(x2, y2);

        }

        /// <summary>
        /// Moves to the first point, draws to each following one, then draws back to the first to
        /// outline the polygon. A triangle gives one MoveTo and three LineTo calls and adds three
        /// points. An empty array adds nothing.
        /// </summary>
        public override void AddPolygon(Point[] points)
        {
            if (points.Length > 0)
            {
                this.path.MoveTo(points[0].X, points[0].Y);
            }
            for (int i = 1; i < points.Length; i++)
            {
                this.path.LineTo(points[i].X, points[i].Y);
            }
            if (points.Length > 0)
            {
                path.LineTo(points[0].X, points[0].Y);
            }

            foreach (Point item in points)
            {
                this.Points.Add(new PointF(item.X, item.Y));
            }
        }

        /// <summary>
        /// Works the same as the integer overload, for float points.
        /// </summary>
        public override void AddPolygon(PointF[] points)
        {
            if (points.Length > 0)
            {
                this.path.MoveTo(points[0].X, points[0].Y);
            }
            for (int i = 1; i < points.Length; i++)
            {
                this.path.LineTo(points[i].X, points[i].Y);
            }
            if (points.Length > 0)
            {
                path.LineTo(points[0].X, points[0].Y);
            }

            foreach (PointF item in points)
            {
                this.Points.Add(new PointF(item.X, item.Y));
            }
        }

        public override void CloseFigure()
        {
            this.path.Close();
        }

        public override void Dispose()
        {
            if (path != null)
            {
                path.Dispose();
                path = null;
            }
        }

        /// <summary>
        /// Returns a zero rectangle for a disposed or empty path. Otherwise ComputeBounds, with
        /// exact set to false, fills rect, which is converted to left, top, width and height.
        /// </summary>
        public override AlveTra.RectangleF GetBounds()
        {
            if ((this.path == null) || (this.path.IsEmpty))
            {
                return new AlveTra.RectangleF(0, 0, 0, 0);
            }
            this.path.ComputeBounds(this.rect, false);
            return new AlveTra.RectangleF(rect.Left, rect.Top, rect.Width(), rect.Height());
        }
        #endregion
    }
}
