/*
 * Draws one task box of a network diagram on an Android canvas. Each instance wraps a project
 * task, classifies it into a TaskType, and draws it with a Shape taken from a static table indexed
 * by that type. The shape table, outline icons, label prefixes, text paints and the pixel box size
 * are static and shared by every instance. They are built on the first construction, while Shapes
 * and TextPaint are still null, so the zoom given then fixes the box size that Draw uses. Draw
 * turns the grid position into pixels, then draws the shape, the expand/collapse icon, four text
 * rows via DrawTextLine and the completion slash. Parent and Children links form a tree that
 * drives visibility, block height and the column shifting in SetPositionAndChildrenForPredecessor.
 */
using System;
using System.Collections.Generic;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using PointF = Android.Graphics.PointF;
using Task = ValdeTra.Mpp.Task;

namespace ProjectViewer_android
{
    /// <summary>
    /// One box per task; the Zoom passed to Draw scales pens, icons and text thresholds, but the
    /// box size comes from the static taskRectSize.
    /// </summary>
    public class NetworkDiagramTask
    {
        // Fields.
        public int PositionX;
        /// <summary>
        /// PositionX and PositionY are grid cells, not pixels. PositionPixels spaces cells 1.4 box
        /// widths and heights apart.
        /// </summary>
        public int PositionY;
        public int InitialPositionX;
        public int InitialPositionY;

        /// <summary>
        /// Localized label prefixes, each ending in a space. They are set by GenerateTextPaint and
        /// prepended to the field values in DrawTextLine.
        /// </summary>
        private static string m_Start;
        private static string m_ID;
        private static string m_Finish;
        private static string m_Duration;
        private static string m_MileStart;
        private static string m_Res;
        private static string m_Comp;
        /// <summary>
        /// Sample text that FontForHeight measures for glyph bounds. It is only assigned in
        /// GenerateTextPaint, which must run before FontForHeight.
        /// </summary>
        private static string alphabet;
        /// <summary>
        /// Keys for the fields dictionary, matching the cases in SelectedField.GetFieldValue. They
        /// are assigned in GenerateTextPaint.
        /// </summary>
        private static string name;
        private static string start;
        private static string visibleID;
        private static string finish;
        private static string duration;
        private static string milestoneStart;
        private static string resourceNames;
        private static string percentComplete;

        /// <summary>
        /// Expand and collapse icons, decoded once together with the Shapes table.
        /// </summary>
        private static Bitmap plusBitmap;
        private static Bitmap minusBitmap;

        /// <summary>
        /// Pixel sizes computed once in GenerateTextPaint from its zoom. Draw passes taskRectSize
        /// for every box.
        /// </summary>
        private static NetworkDiagram.Size textPaintSize;
        private static NetworkDiagram.Size taskRectSize;

        /// <summary>
        /// Bold paint used only for the task name row; its color is reset on every DrawTextLine
        /// call.
        /// </summary>
        private static TextPaint textPaintBold;

        // Properties.
        public static Shape[] Shapes { get; set; }

        private bool selected;
        /// <summary>
        /// When true and not printing, the box, divider, slash and text colors are replaced by
        /// ContrastingColor of the normal colors.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Maps each field key to a SelectedField bound to this task; it is rebuilt on every
        /// Initialize.
        /// </summary>
        private Dictionary<string, SelectedField> fields;

        /// <summary>
        /// A root task is visible. Any other task is visible only if its parent is visible and not
        /// collapsed. This recurses up to the root, so one collapsed ancestor hides the whole
        /// subtree.
        /// </summary>
        public bool Visible
        {
            get { return Parent == null || (Parent.Visible && !Parent.collapsed); }
        }

        /// <summary>
        /// Rows spanned by this task's subtree: the deepest descendant PositionY, minus its own,
        /// plus one. For example, PositionY 2 with a grandchild at row 5 gives 4.
        /// </summary>
        public float BlockHeight
        {
            get { return (ChildMaxYPosition(this) - PositionY) + 1; }
        }

        public NetworkDiagramTask Parent { get; set; }

        /// <summary>
        /// Walks up to the nearest visible ancestor. A root counts as visible, so the loop stops at
        /// the latest there. Calling it on a root task fails because Parent is null.
        /// </summary>
        public NetworkDiagramTask VisibleParent
        {
            get
            {
                var visibleParent = Parent;
                while (!visibleParent.Visible)
                    visibleParent = visibleParent.Parent;
                return visibleParent;
            }
        }

        public Task MppTask { get; set; }
        /// <summary>
        /// Used as an index into Shapes, so the numeric values of TaskType must follow the order of
        /// the table built in Initialize.
        /// </summary>
        public TaskType TaskType { get; set; }
        /// <summary>
        /// Shared plain-text paint; while it is null, Initialize calls GenerateTextPaint.
        /// </summary>
        public static TextPaint TextPaint { get; set; }

        /// <summary>
        /// Untyped lists; every element is cast to NetworkDiagramTask when read.
        /// </summary>
        public ArrayList Children { get; set; } = new ArrayList();
        public ArrayList LinesFromPredecessors { get; set; } = new ArrayList();
        public ArrayList LinesToSuccessors { get; set; } = new ArrayList();

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public bool ForPrint { get; private set; }

        // Fields For private properties.
        private bool collapsed
        {
            // Mirrors the task's own collapsed flag; it hides children through Visible and selects
            // the plus icon in Draw.
            get { return MppTask.Collapsed; }
        }
        /// <summary>
        /// The icon appears only when the project header enables outline symbols and the task is a
        /// summary or a subproject.
        /// </summary>
        private bool hasPlusMinus
        {
            get
            {
                if (MppTask.ParentFile.ProjectHeader.ShowOutlineSymbol == false) return false;
                return MppTask.Summary.Bool || MppTask.IsSubproject;
            }
        }
        
        // Fields for private properties.
        private float height = -1;
        /// <summary>
        /// A leaf yields 1. Otherwise the value is the largest child offset plus that child's
        /// Height, computed recursively. The result passes through Math.Min(1, …), so it never
        /// exceeds 1.
        /// </summary>
        private float Height
        {
            get
            {
                if (Children.Count == 0)
                    return height = 1;

                height = 0;
                foreach (NetworkDiagramTask child in Children)
                    if (height < child.PositionY - PositionY + child.Height)
                        height = child.PositionY - PositionY + child.Height;
                return Math.Min(1, height);
            }
        }

        /// <summary>
        /// Scratch rectangle reused by Draw and DrawTextLine. Each use sets all four edges before
        /// drawing, so no previous values carry over.
        /// </summary>
        private RectF recycledRect = new RectF();

        /// <summary>
        /// paint must exist before Initialize, which sets anti-aliasing on it.
        /// </summary>
        public NetworkDiagramTask(Task mppTask, 
            float zoom, 
            bool forPrint)
        {
            ForPrint = forPrint;
            paint = new Paint();
            MppTask = mppTask;
            Initialize(zoom);
        }
        /// <summary>
        /// Can be called again to reclassify the task and rebuild its fields. The zoom matters only
        /// when the static text paints are still missing.
        /// </summary>
        public void Initialize(float zoom)
        {
            paint.AntiAlias = true;
            Color lightCyan = new Color(224, 255, 255);
            Color lightGray = new Color(211, 211, 211);
            // The shape table and both icons are created together, guarded only by Shapes being
            // null.
            if (Shapes == null)
            {
                // Entries follow TaskType order. Critical entries use a red border of width 2,
                // non-critical ones blue of width 1. Milestones are hexagons, summaries and
                // subprojects parallelograms, and subprojects have a light gray fill.
                Shapes = new Shape[8]
                {
                    new Shape(TaskType.Critical, Shape.TaskShape.Rectangle, Color.Red, Color.White, 2),
                    new Shape(TaskType.Noncritical, Shape.TaskShape.Rectangle, Color.Blue, lightCyan, 1),
                    new Shape(TaskType.CriticalMilestone, Shape.TaskShape.Hexagon, Color.Red, Color.White, 2),
                    new Shape(TaskType.NoncriticalMilestone, Shape.TaskShape.Hexagon, Color.Blue, lightCyan, 1),
                    new Shape(TaskType.CriticalSummary, Shape.TaskShape.Parallelogram,Color.Red,Color.White,2), 
                    new Shape(TaskType.NoncriticalSummary, Shape.TaskShape.Parallelogram, Color.Blue, lightCyan,1),
                    new Shape(TaskType.CriticalSubProject, Shape.TaskShape.Parallelogram, Color.Red, lightGray,2),
                    new Shape(TaskType.NoncriticalSubProject, Shape.TaskShape.Parallelogram, Color.Blue, lightGray,1)
                };
                
                plusBitmap = Android.Graphics.BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.plus_icon);
                minusBitmap = Android.Graphics.BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.minus_icon);
            }

            // Must run before Draw, which indexes Shapes by TaskType.
            DetermineType();

            // Runs before the dictionary below, because the key strings are only assigned in
            // GenerateTextPaint and a Dictionary rejects null keys.
            if (TextPaint == null)
                GenerateTextPaint(zoom);

            fields = new Dictionary<string, SelectedField>(8)
            {
                { name, new SelectedField(this, name) },
                { start, new SelectedField(this, start) },
                { visibleID, new SelectedField(this, visibleID) },
                { finish, new SelectedField(this, finish) },
                { duration, new SelectedField(this, duration) },
                { milestoneStart, new SelectedField(this, milestoneStart) },
                { resourceNames, new SelectedField(this, resourceNames) },
                { percentComplete, new SelectedField(this, percentComplete) }
            };
        }

        /// <summary>
        /// Skips a missing task, or one whose IsNull check returns true or throws. Exceptions
        /// raised while drawing are shown as a short toast instead of reaching the caller.
        /// </summary>
        public void Draw(Canvas canvas, Paint paint, Point Offset, float Zoom, bool IsPrinting)
        {
            if (MppTask == null) return;
            try { if (MppTask.IsNull) return; } catch { return; }
           
            try
            {
                // Writes the pixel origin into the shared taskPositionX/Y fields using the static
                // box size. The Zoom argument is not used by PositionPixels.
                PositionPixels(Offset, Zoom, ref taskPositionX, ref taskPositionY, taskRectSize);
                // The selection highlight is turned off while printing.
                Shapes[(int)TaskType].Draw(canvas,paint, taskPositionX, taskPositionY, taskRectSize, Zoom, MppTask, this.selected && !IsPrinting);

                // Draw plus-minus sign.
                float taskRectLeftCoordinate = taskRectSize.Width * 0.1f;
                // The icon and the slash are anchored at 10% and 90% of the box width; for a
                // 250-pixel box that is 25 and 225.
                float taskRectRightCoordinate = taskRectSize.Width * 0.9f;
                // The icon is shown only on screen, never when printing.
                if (hasPlusMinus && !IsPrinting)
                {
                    // Bitmap pixels are scaled by Zoom/100, so at zoom 100 the icon is drawn at
                    // its decoded size.
                    float sizeMultiplier = Zoom * 0.01F;
                    Bitmap bitmap;
                    if(this.collapsed)
                        bitmap = plusBitmap;
                    else
                        bitmap = minusBitmap;

                    recycledRect.Left = taskPositionX + taskRectLeftCoordinate ;
                    // The icon sits above the box top with a 3-pixel gap; its bottom edge is 3
                    // pixels above taskPositionY.
                    recycledRect.Top = taskPositionY - bitmap.Height * sizeMultiplier - 3;
                    recycledRect.Right = taskPositionX + taskRectLeftCoordinate + bitmap.Width * sizeMultiplier ;
                    recycledRect.Bottom = taskPositionY - 3;

                    canvas.DrawBitmap(bitmap, null, recycledRect,paint);
                }
                // Draw lines above, middle, and below for each task box.
                for (int i = 0; i < 4; i++)
                    DrawTextLine(canvas,i, taskPositionX, taskPositionY, taskRectSize, Zoom, MppTask, IsPrinting);
                // Draw completion slash.
                try
                {
                    // Only 1–100 percent draws a slash. At exactly 100 a second, crossing line is
                    // added, forming an X.
                    if (MppTask.PercentComplete.Percent > 0 && MppTask.PercentComplete.Percent <= 100)
                    {
                        // Only the pen's color is used; the paint keeps whatever stroke width it
                        // already has.
                        var pen = Shapes[(int)this.TaskType].ForePen; // Just grab the task Pen for its color info.
                        if (this.selected && !IsPrinting)
                            pen = new NetworkDiagram.Pen(ContrastingColor(pen.Color), pen.Width);

                        paint.Color = pen.Color;
                        // Diagonal from the top at 10% width to the bottom at 90% width.
                        canvas.DrawLine(taskPositionX + taskRectLeftCoordinate, taskPositionY, taskPositionX + taskRectRightCoordinate, taskPositionY + taskRectSize.Height, paint);
                        if (MppTask.PercentComplete.Percent == 100)
                        {
                            canvas.DrawLine(taskPositionX + taskRectRightCoordinate, taskPositionY, taskPositionX + taskRectLeftCoordinate, taskPositionY + taskRectSize.Height, paint);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This inner catch keeps the shape and text already drawn when only the
                    // completion step fails.
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.Message, ToastLength.Short).Show();
                }
            }
            catch (Exception ex) { Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.Message, ToastLength.Short).Show(); }
        }
        /// <summary>
        /// crt selects one of four rows (0–3), each a quarter of the box height further down; with
        /// a box height of 72, row 2 starts 36 pixels below the top. p2 is the left anchor (10% of
        /// width + 2), p3 the right (90% − 2), and pCenter the middle plus Zoom × 0.1.
        /// </summary>
        public void DrawTextLine(Canvas canvas, int crt, float pX, float pY, NetworkDiagram.Size s, float Zoom, Task mTask, bool IsPrinting)
        {
            try
            {
                pCenterX = pX;
                pCenterY = pY;
                p2X = pX;
                p2Y = pY;
                p3X = pX;
                p3Y = pY;

                float lineHeight = crt * s.Height * 0.25f;

                pCenterX += s.Width * 0.5f + Zoom * 0.1f;
                pCenterY += lineHeight;
                p2X += s.Width * 0.1f + 2;
                p2Y += lineHeight;
                p3X += s.Width * 0.9f - 2;
                p3Y += lineHeight;

                // Dividers are drawn above rows 1–3, never above row 0. For milestones row 1 is
                // also skipped, so the name keeps a half-height area.
                if (crt != 0 && (crt != 1 || ((TaskType != TaskType.CriticalMilestone) && (TaskType != TaskType.NoncriticalMilestone))))
                {
                    // Draw a dividing line.
                    var pen = new NetworkDiagram.Pen((NetworkDiagram.Pen)Shapes[(int)TaskType].ForePen.Clone());
                    // A task highlighted in the active view takes its divider color from the box
                    // style at index 13; a value of 255 leaves the shape's pen unchanged.
                    if (mTask.Highlighted.Contains(AppActivity.MPPFile.ActiveViewData.Name))
                    {
                        ValdeTra.Mpp.BoxStyleNetworkDiagram boxStyle =
                            (ValdeTra.Mpp.BoxStyleNetworkDiagram)AppActivity.MPPFile.ActiveViewData.BoxStyles[13];
                        if (boxStyle.Color != 255)
                            pen = new NetworkDiagram.Pen(
                                GetColor(boxStyle.Color),
                                0);
                    }
                    // Scale the pen.
                    pen.Width = Math.Max(1, pen.Width * Zoom / 100);

                    if (this.selected && !IsPrinting)
                        pen = new NetworkDiagram.Pen(ContrastingColor(pen.Color), pen.Width);

                    paint.Color = pen.Color;
                    // Uses the same zoom threshold that hides rows 1–3 below.
                    if (Zoom > 60) // Adjust as necessary.
                        canvas.DrawLine(p2X, p2Y, p3X, p3Y, paint);
                    // The disposed pen is always a clone or a newly built pen, never the shared
                    // Shape.ForePen.
                    pen.Dispose();
                }

                // Text gray darkens as zoom rises: zoom 20 gives 140, zoom 60 gives 20, and zoom
                // 67 or more clamps to 0 (black).
                int colorID = Math.Max(0, 200 - 3 * (int)Zoom);
                Color color = new Color((int)Color.Rgb(colorID, colorID, colorID));
                if (selected && !IsPrinting)
                    color = new Color((int)ContrastingColor(color));
                TextPaint.Color = color;
                textPaintBold.Color = color;

                switch (crt)
                {
                    // Row 0 holds the bold task name. Milestone name areas are half the box height
                    // instead of a quarter. Bottom lies above Top in these rectangles;
                    // DrawTextFields computes height as Top minus Bottom.
                    case 0: // Draw Task Name
                        switch (this.TaskType)
                        {
                            case TaskType.Critical:
                            case TaskType.Noncritical:
                            case TaskType.CriticalSummary:
                            case TaskType.NoncriticalSummary:
                            case TaskType.CriticalSubProject:
                            case TaskType.NoncriticalSubProject:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width*0.8f;
                                recycledRect.Bottom = p2Y - s.Height * 0.25f;
                                DrawTextFields(MppTask.Name, recycledRect, textPaintBold, canvas,Zoom);
                                break;
                            case TaskType.CriticalMilestone:
                            case TaskType.NoncriticalMilestone:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width * 0.8f;
                                recycledRect.Bottom = p2Y - s.Height * 0.50f;
                                DrawTextFields(MppTask.Name, recycledRect, textPaintBold, canvas, Zoom);
                                break;
                        }
                        break;
                    // Rows 1–3 are left empty at Zoom 60 or below. Row 1 puts the start date on
                    // the left and the ID in the right half; milestones draw nothing here.
                    case 1: // Draw Start and ID
                        if (Zoom <= 60) break;
                        switch(this.TaskType)
                        {
                             case TaskType.Critical:
                             case TaskType.Noncritical:
                             case TaskType.CriticalSummary:
                             case TaskType.NoncriticalSummary:
                             case TaskType.CriticalSubProject:
                             case TaskType.NoncriticalSubProject:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width*0.4f;
                                recycledRect.Bottom = p2Y - s.Height * 0.25f;
                                DrawTextFields(m_Start + MppTask.Start.ToShortDate(), recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                recycledRect.Left = pCenterX;
                                recycledRect.Top = pCenterY;
                                // The right column starts at pCenterX, which is Zoom × 0.1 right
                                // of the box middle, so this width subtracts the same amount to
                                // end at 90%.
                                recycledRect.Right = pCenterX + s.Width * 0.4f - Zoom * 0.1f;
                                recycledRect.Bottom = pCenterY - s.Height * 0.25f;
                                DrawTextFields( m_ID + MppTask.VisibleID.ToString(), recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                break;
                        // There is no Start/ID line for Milestones 
                        }
                        break;
                    // Row 2 shows finish and duration for ordinary boxes. Milestones show their
                    // start date here across 80% of the width under the milestone label.
                    case 2: // Draw Finish and Duration
                        if (Zoom <= 60) break;
                        switch (this.TaskType)
                        {
                            case TaskType.Critical:
                            case TaskType.Noncritical:
                            case TaskType.CriticalSummary:
                            case TaskType.NoncriticalSummary:
                            case TaskType.CriticalSubProject:
                            case TaskType.NoncriticalSubProject:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width*0.4f;
                                recycledRect.Bottom = p2Y - s.Height*0.25f;
                                DrawTextFields(m_Finish + MppTask.Finish.ToShortDate(), recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                recycledRect.Left = pCenterX;
                                recycledRect.Top = pCenterY;
                                recycledRect.Right = pCenterX + s.Width * 0.4f - Zoom*0.1f;
                                recycledRect.Bottom = pCenterY - s.Height * 0.25f;
                                // Duration text is formatted with the app's current language
                                // setting.
                                string _t = MppTask.Duration.ToString(AppActivity.lang);
                                DrawTextFields(m_Duration + _t, recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                break;
                            case TaskType.CriticalMilestone:
                            case TaskType.NoncriticalMilestone:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width * 0.8f;
                                recycledRect.Bottom = p2Y - s.Height * 0.25f;
                                DrawTextFields(m_MileStart + MppTask.Start.ToShortDate(), recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                break;
                        }
                        // Milestone gets MilestoneStart
                        break;
                    // Row 3 shows resources for plain tasks, the ID for milestones, and percent
                    // complete for summaries and subprojects.
                    case 3: // Draw Resource
                        if (Zoom <= 60) break;
                        switch (this.TaskType)
                        {
                            case TaskType.Critical:
                            case TaskType.Noncritical:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width * 0.8f;
                                recycledRect.Bottom = p2Y - s.Height * 0.25f;
                                // ResourceNames is cast through object to string before
                                // concatenation.
                                object temp = MppTask.ResourceNames;
                                DrawTextFields(m_Res + (string)temp, recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                break;
                            case TaskType.CriticalMilestone:
                            case TaskType.NoncriticalMilestone:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width * 0.8f;
                                recycledRect.Bottom = p2Y - s.Height * 0.25f;
                                DrawTextFields(m_ID + MppTask.VisibleID.ToString(), recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                break;
                            case TaskType.CriticalSummary:
                            case TaskType.NoncriticalSummary:
                            case TaskType.CriticalSubProject:
                            case TaskType.NoncriticalSubProject:
                                recycledRect.Left = p2X;
                                recycledRect.Top = p2Y;
                                recycledRect.Right = p2X + s.Width * 0.8f;
                                recycledRect.Bottom = p2Y - s.Height * 0.25f;
                                // If PercentComplete is null, the conditional access yields null
                                // and only the label is drawn.
                                DrawTextFields( m_Comp + MppTask.PercentComplete?.ToString(), recycledRect, NetworkDiagramTask.TextPaint, canvas, Zoom);
                                break;
                        }
                        break;
                }
            } catch (Exception ex) { 
                Toast.MakeText(Android.App.Application.Context, ex.Message, ToastLength.Short).Show(); }
        }

        /// <summary>
        /// 3.5 and 1.008 are 1.4 times the 2.5 and 0.72 box factors, so this box matches
        /// PositionPixels without the offset. For example, PositionX 2, PositionY 3 and zoom 100
        /// give left 700, top 302.4, size 250 × 72.
        /// </summary>
        public bool WithinCanvas(RectF visibleDiagram, float zoom)
        {
            // Check this against bounds of the panel.
            float minX = PositionX * 3.5f * zoom;
            float minY = PositionY * 1.008f * zoom;
            float maxX = 2.5f * zoom;
            float maxY = 0.72f * zoom;

            // Android's RectF.Intersects takes left, top, right and bottom.
            if (visibleDiagram.Intersects(minX, minY, minX + maxX, minY + maxY))
                return true;
            return false;
        }

        /// <summary>
        /// Sets every static label, key, size and paint. It must run before any Draw or before
        /// Initialize builds the fields dictionary.
        /// </summary>
        public static void GenerateTextPaint(float zoom)
        {
            #region Static Local Variables
            m_Start = AppActivity.Internationalize("kFRMNetwork_Start") + " ";
            m_ID = AppActivity.Internationalize("kFRMNetwork_ID") + " ";
            m_Finish = AppActivity.Internationalize("kFRMNetwork_Finish") + " ";
            m_Duration = AppActivity.Internationalize("kFRMNetwork_Dur") + " ";
            m_MileStart = AppActivity.Internationalize("kFRMNetwork_MileStart") + " ";
            m_Res = AppActivity.Internationalize("kFRMNetwork_Res") + " ";
            m_Comp = AppActivity.Internationalize("kFRMNetwork_Compl") + " ";
            alphabet = "ABCDEFGHIJKLMOPQRSTUVWXYZabcdefghijklmnopqrstuvwyz";
            name = "Name";
            start = "Start";
            visibleID = "VisibleID";
            finish = "Finish";
            duration = "Duration";
            milestoneStart = "MilestoneStart";
            resourceNames = "ResourceNames";
            percentComplete = "PercentComplete";

            // Both sizes get the box dimensions, e.g. zoom 100 gives 250 × 72.
            textPaintSize = new NetworkDiagram.Size(0f, 0f);
            taskRectSize = new NetworkDiagram.Size(0f, 0f);
            StaticSizePixels(zoom, taskRectSize);
            StaticSizePixels(zoom, textPaintSize);
            // Target glyph height is 20/90 of the box height; for 72 that is 16.
            float lineHeight = textPaintSize.Height * (20.0F / 90.0F);

            TextPaint = new TextPaint() 
                {  AntiAlias = true};
            textPaintBold = new TextPaint() 
                { AntiAlias = true};

            // Both paints must exist before FontForHeight sets their size and typeface; each then
            // starts black.
            FontForHeight(lineHeight, zoom, false, TextPaint);
            TextPaint.Color= Color.Black;
            FontForHeight(lineHeight, zoom, true, textPaintBold);
            textPaintBold.Color = Color.Black;
            #endregion Static Local Variables
        }

        /// <summary>
        /// Cells are 1.4 box sizes apart. With PositionX 2 and width 250, pX is 700 plus Offset.X.
        /// The Zoom parameter is not used.
        /// </summary>
        public void PositionPixels(Android.Graphics.Point Offset, float Zoom, 
            ref float pX, ref float pY, NetworkDiagram.Size s)
        {
            pX = PositionX * s.Width * 1.4f;
            pY = PositionY * s.Height * 1.4f;
            pX = pX + Offset.X;
            pY = pY + Offset.Y;
        }

        /// <summary>
        /// Same formula as StaticSizePixels, filling the Size passed in.
        /// </summary>
        public void SizePixels(float Zoom, NetworkDiagram.Size s)
        {
            s.Width = 2.5f * Zoom;
            s.Height = 0.72f * Zoom;
        }
        public static void StaticSizePixels(float Zoom, NetworkDiagram.Size s)
        {
            s.Width = 2.5f * Zoom;
            s.Height = 0.72f * Zoom;
        }

        /// <summary>
        /// Recursive maximum PositionY over the task and all its descendants; a leaf returns its
        /// own row.
        /// </summary>
        public static float ChildMaxYPosition(NetworkDiagramTask nTask)
        {
            float maxy = nTask.PositionY;
            if (nTask.Children.Count == 0)
                return nTask.PositionY;
            foreach (NetworkDiagramTask nticks in nTask.Children)
                maxy = Math.Max(ChildMaxYPosition(nticks), maxy);
            return maxy;
        }

        /// <summary>
        /// Starts at font size Zoom/10 (10 at zoom 100) and steps down by 0.25 until the alphabet's
        /// bounds are shorter than height. It stops at the first fit, leaving that size and
        /// typeface on textP. If no size down to 3 fits, it falls back to size 1.
        /// </summary>
        public static void FontForHeight(float height, float Zoom, bool Bold, TextPaint textP)
        {
            Typeface font = null;
            for (float fsize = Zoom * 0.10F; fsize >= 3; fsize -= 0.25F)
            {
                // Each attempt creates a new typeface, so the previous attempt's typeface is
                // disposed first.
                if (font != null) font.Dispose();
                font = Typeface.Create("Tahoma", Bold?TypefaceStyle.Bold:TypefaceStyle.Normal);
                textP.TextSize = fsize;
                textP.SetTypeface(font);
                Rect r = new Rect();
                textP.GetTextBounds(alphabet, 0, alphabet.Length, r);
                if (r.Height() < height)
                {
                    return;
                }
            }
            // Last try
            font = Typeface.Create("Tahoma", Bold ? TypefaceStyle.Bold : TypefaceStyle.Normal);
            textP.TextSize = 1.0f;
            textP.SetTypeface(font);
    }

        /// <summary>
        /// Casts because Children is an untyped list; an index outside the list throws.
        /// </summary>
        public NetworkDiagramTask Child(int i)
        {
            return (NetworkDiagramTask)Children[i];
        }
        /// <summary>
        /// Later checks override earlier ones, so subproject beats summary, which beats milestone.
        /// Criticality picks the critical or non-critical family. A null task stays Critical.
        /// </summary>
        public void DetermineType()
        {
            TaskType = TaskType.Critical;
            if (MppTask != null)
            {
                if (MppTask.Critical.Bool)
                {
                    TaskType = TaskType.Critical;
                    if (MppTask.Milestone.Bool)
                    {
                        TaskType = TaskType.CriticalMilestone;
                    }
                    if (MppTask.Summary.Bool)
                    {
                        TaskType = TaskType.CriticalSummary;
                    }
                    if (MppTask.IsSubproject) 
                    {
                        TaskType = TaskType.CriticalSubProject;
                    }
                }
                else
                {
                    TaskType = TaskType.Noncritical;
                    if (MppTask.Milestone.Bool)
                    {
                        TaskType = TaskType.NoncriticalMilestone;
                    }
                    if (MppTask.Summary.Bool)
                    {
                        TaskType = TaskType.NoncriticalSummary;
                    }
                    if (MppTask.IsSubproject) 
                    {
                        TaskType = TaskType.NoncriticalSubProject;
                    }
                }
            }
        }
        /// <summary>
        /// Keeps this task at least one column right of pred; for example, pred at column 3 moves
        /// this task from 2 to 4. When it moves, its children are pushed recursively with this task
        /// as their predecessor, then the diagram resolves overlaps. A task already to the right is
        /// left alone, and its children are not visited.
        /// </summary>
        public void SetPositionAndChildrenForPredecessor(NetworkDiagram ndiag, NetworkDiagramTask pred)
        {
            if (PositionX <= pred.PositionX)
            {
                PositionX = pred.PositionX + 1;
                foreach (NetworkDiagramTask ntask in Children)
                {
                    ntask.SetPositionAndChildrenForPredecessor(ndiag, this);
                }
                ndiag.SetOnPositionNotOccupied(this);
            }
        }

        /// <summary>
        /// Maps palette indices 0–15 to named colors and 255 to white; any other value becomes
        /// black.
        /// </summary>
        public static Color GetColor(int mColor)
        {
            Color fromColor;
            switch (mColor)
            {
                case 0: fromColor = Color.Black; break;
                case 1: fromColor = Color.Red; break;
                case 2: fromColor = Color.Yellow; break;
                case 3: fromColor = Color.Lime; break;
                case 4: fromColor = Color.Aqua; break;
                case 5: fromColor = Color.Blue; break;
                case 6: fromColor = Color.Fuchsia; break;
                case 7: fromColor = Color.White; break;
                case 8: fromColor = Color.Maroon; break;
                case 9: fromColor = Color.Green; break;
                case 10: fromColor = Color.Olive; break;
                case 11: fromColor = Color.Navy; break;
                case 12: fromColor = Color.Purple; break;
                case 13: fromColor = Color.Teal; break;
                case 14: fromColor = Color.Gray; break;
                case 15: fromColor = Color.Silver; break;
                case 255:fromColor = Color.White;break;
                default: fromColor = Color.Black; break;
            }
            return fromColor;
        }

        /// <summary>
        /// XOR with 0x00FFFFFF flips the red, green and blue bits and keeps alpha; red (255,0,0)
        /// becomes cyan (0,255,255).
        /// </summary>
        public static Color ContrastingColor(Color color)
        {
            int invert = (unchecked((int)0x00FFFFFF)) ^ color.ToArgb();
            ValdeTra.Mpp.MPPColor mppC = new ValdeTra.Mpp.MPPColor();
            mppC = ValdeTra.Mpp.MPPColor.FromArgb(invert);
            return Color.Argb(mppC.A,mppC.R,mppC.G,mppC.B);
        }

        // Fields for public methods.
        private Paint paint;
        /// <summary>
        /// Scratch anchor points that DrawTextLine overwrites on every call.
        /// </summary>
        private float pCenterX, pCenterY, p2X, p2Y, p3X, p3Y;
        /// <summary>
        /// Box origin written by PositionPixels in Draw and read by the rest of that call.
        /// </summary>
        private float taskPositionX, taskPositionY;

        #region public class SelectedField
        /// <summary>
        /// Pairs a task with one of the field keys; GetFieldValue maps the key to the task's
        /// formatted value.
        /// </summary>
        public class SelectedField
        {
            public NetworkDiagramTask ParentTask;
            public string PropertyName;

            public SelectedField() {}
            public SelectedField(NetworkDiagramTask p, string n)
            {
                ParentTask = p;
                PropertyName = n;
            }

            /// <summary>
            /// Keys are matched by exact string, and an unknown key yields an empty string.
            /// </summary>
            private string GetFieldValue()
            {
                switch (PropertyName)
                {
                    case "Name":
                        return ParentTask.MppTask.Name;
                    case "VisibleID":
                        return ParentTask.MppTask.VisibleID.ToString();
                    case "Start":
                        return ParentTask.MppTask.Start.ToShortDateString();
                    case "Finish":
                        return ParentTask.MppTask.Finish.ToShortDateString();
                    case "ResourceNames":
                        return (string)ParentTask.MppTask.ResourceNames;
                    case "MilestoneStart":
                        return ParentTask.MppTask.Start.ToShortDateString();
                    case "Duration":
                        return ParentTask.MppTask.Duration.ToString(AppActivity.lang);
                    case "PercentComplete":
                        return ParentTask.MppTask.PercentComplete.ToString();
                    default:
                        return "";
                }
            }
        }
        #endregion


        #region public class Shape{...}
        /// <summary>
        /// Drawing style for one TaskType. Every task of that type shares the same instance,
        /// including its scratch rectangle and point arrays.
        /// </summary>
        public class Shape
        {
            public enum TaskShape
            {
                Rectangle,
                RoundRectangle,
                Parallelogram,
                Hexagon
            }
            public TaskType taskType;
            public TaskShape shape;
            public Color ForeColor;
            public Color BackColor;
            public NetworkDiagram.Pen ForePen;
            public Color BackBrush;
            public int LineWidth;
            private NetworkDiagram.Pen BorderPen;

            private RectF recycledRect = new RectF();

            /// <summary>
            /// Point arrays reused by the parallelogram and hexagon cases; each draw overwrites
            /// every point.
            /// </summary>
            private readonly PointF[] pts_cached_4 = new PointF[4] { new PointF(), new PointF(), new PointF(), new PointF() };
            private readonly PointF[] pts_cached_6 = new PointF[6] { new PointF(), new PointF(), new PointF(), new PointF(), new PointF(), new PointF() };

            public Shape(TaskType _taskType, TaskShape _shape, Color _ForeColor, Color _BackColor, int _LineWidth)
            {
                taskType = _taskType;
                shape = _shape;
                ForeColor = _ForeColor;
                BackColor = _BackColor;
                LineWidth = _LineWidth;
                ForePen = new NetworkDiagram.Pen(ForeColor, LineWidth);
                BorderPen = new NetworkDiagram.Pen(ForeColor, LineWidth);
                BackBrush = BackColor;
            }

            public void Draw(Canvas canvas, Paint paint, float WhereX, float WhereY, NetworkDiagram.Size HowBig, float Zoom, ValdeTra.Mpp.Task mTask, bool Selected)
            {
                // A task highlighted in the active view takes its colors from the box style at
                // index 13, unless a color value is 255.
                bool changedColor = mTask.Highlighted.Contains(AppActivity.MPPFile.ActiveViewData.Name);
                Color origBrush = BackBrush;
                // The originals are restored at the end, so per-task overrides do not carry over
                // to the next task using this shared Shape.
                NetworkDiagram.Pen origPen = ForePen;

                if (changedColor)
                {
                    ValdeTra.Mpp.BoxStyleNetworkDiagram boxStyle =
                        (ValdeTra.Mpp.BoxStyleNetworkDiagram)AppActivity.MPPFile.ActiveViewData.BoxStyles[13];
                    if (boxStyle.BackgroundColor != 255)
                        BackBrush = new Color((int)NetworkDiagramTask.GetColor(boxStyle.BackgroundColor));
                    if (boxStyle.Color != 255)
                        ForePen = new NetworkDiagram.Pen(NetworkDiagramTask.GetColor(boxStyle.Color), origPen.Width);
                }
                // Selection inverts whichever colors are then in effect, including highlight
                // overrides.
                if (Selected)
                {
                    ForePen = new NetworkDiagram.Pen(ContrastingColor(ForePen.Color), origPen.Width);
                    BackBrush = new Color((int)ContrastingColor(BackBrush));
                }
                // Outlines use BorderPen's color, which Draw never overrides; only the fill shows
                // highlight and selection.
                switch (shape)
                {
                    case TaskShape.Rectangle:
                        recycledRect.Left = WhereX;
                        recycledRect.Top = WhereY;
                        recycledRect.Right = WhereX + HowBig.Width;
                        recycledRect.Bottom = WhereY + HowBig.Height;
                        DrawRectangleWithBorder(canvas, paint, recycledRect, BorderPen.Color, BackBrush, 0);
                        break;

                    // Draws the same plain rectangle with Top and Bottom swapped; the radius
                    // passed is 0.
                    case TaskShape.RoundRectangle:
                        recycledRect.Left = WhereX;
                        recycledRect.Top = WhereY + HowBig.Height;
                        recycledRect.Right = WhereX + HowBig.Width;
                        recycledRect.Bottom = WhereY ;
                        DrawRectangleWithBorder(canvas, paint, recycledRect, BorderPen.Color, BackBrush, 0);
                        break;

                    // The top edge is shifted right by 10% of the width and the bottom edge left.
                    // For width 250 the top runs 25–250 and the bottom 0–225.
                    case TaskShape.Parallelogram:
                        pts_cached_4[0].X = WhereX + HowBig.Width * 0.1f;
                        pts_cached_4[0].Y = WhereY;
                        pts_cached_4[1].X = WhereX + HowBig.Width;
                        pts_cached_4[1].Y = WhereY;
                        pts_cached_4[2].X = WhereX + HowBig.Width * 0.9f;
                        pts_cached_4[2].Y = WhereY + HowBig.Height;
                        pts_cached_4[3].X = WhereX;
                        pts_cached_4[3].Y = WhereY + HowBig.Height;
                        DrawPolygon(canvas,paint, pts_cached_4, BackBrush, BorderPen.Color);
                        break;

                    case TaskShape.Hexagon:
                            // Flat top and bottom between 10% and 90% of the width, with side tips
                            // at mid-height.
                            pts_cached_6[0].X = WhereX + HowBig.Width * 0.1f;
                            pts_cached_6[0].Y = WhereY;
                            pts_cached_6[1].X = WhereX + HowBig.Width * 0.9f;
                            pts_cached_6[1].Y = WhereY;
                            pts_cached_6[2].X = WhereX + HowBig.Width;
                            pts_cached_6[2].Y = WhereY + HowBig.Height / 2.0f;
 	                        pts_cached_6[3].X = WhereX + HowBig.Width * 0.9f;
                            pts_cached_6[3].Y = WhereY + HowBig.Height;
                            pts_cached_6[4].X = WhereX + HowBig.Width * 0.1f;
                            pts_cached_6[4].Y = WhereY + HowBig.Height;
 	                        pts_cached_6[5].X = WhereX;
                            pts_cached_6[5].Y = WhereY + HowBig.Height * 0.5f;
                            DrawPolygon(canvas,paint, pts_cached_6, BackBrush, BorderPen.Color);
                        break;
                }
                BackBrush = origBrush;
                ForePen = origPen;
            }

            /// <summary>
            /// Fills, then strokes. It leaves paint in Stroke style with the border color, which
            /// later lines drawn with the same paint inherit. The radius is not used.
            /// </summary>
            public void DrawRectangleWithBorder(Canvas canvas, Paint paint, RectF rectangle, Color border, Color fill, float radius)
            {
                paint.SetStyle(Paint.Style.Fill);
                paint.Color = fill;
                canvas.DrawRect(rectangle, paint);
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = border;
                canvas.DrawRect(rectangle, paint);
            }

            /// <summary>
            /// Closes the outline back to the first point, fills it, strokes it, and disposes the
            /// path.
            /// </summary>
            private void DrawPolygon(Canvas canvas, Paint paint, PointF[] pts, Color fill, Color border)
            {
                Path path = new Path();
                path.MoveTo(pts[0].X, pts[0].Y);
                for (int i = 1; i < pts.Length; i++)
                {
                    path.LineTo(pts[i].X, pts[i].Y);
                }
                path.LineTo(pts[0].X, pts[0].Y);
                paint.SetStyle(Paint.Style.Fill);
                paint.Color = fill;
                canvas.DrawPath(path, paint);
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = border;
                canvas.DrawPath(path, paint);
                path.Dispose();
            }
        }
        #endregion public class Shape{...}

        /// <summary>
        /// Milestone text may use twice the rectangle width at zoom 90 or more; below 90 the
        /// doubling is undone. Text wider than the limit is truncated. The baseline is the
        /// rectangle top plus the text size plus half the spare height; Top 100, height 18 and size
        /// 10 give 114.
        /// </summary>
        public void DrawTextFields(string text, RectF lr, TextPaint textPaint, Canvas canvas, float zoom)
        {
            float width = lr.Right - lr.Left;
            if (this.TaskType == TaskType.CriticalMilestone || this.TaskType == TaskType.NoncriticalMilestone)
            {
                width *= 2;
                if (zoom < 90) width /= 2; // okay...lets try this as a dynamic way of fixing width issues of milestone on zoom

            }
            // Shorten string if needed.
            if (textPaint.MeasureText(text) > width)
                text = AdjustTextToWidth(ref text, width);
            float height = lr.Top - lr.Bottom;
            canvas.DrawText(text, lr.Left, lr.Top + textPaint.TextSize + (height-textPaint.TextSize) / 2,textPaint);
        }
        /// <summary>
        /// BreakText counts how many characters fit; the string keeps all but the last three of
        /// those and gets "...". If 20 fit, 17 remain plus the ellipsis. It measures with the
        /// static TextPaint, not the paint passed to DrawTextFields. Fewer than three fitting
        /// characters makes Remove throw, which DrawTextLine's catch shows as a toast.
        /// </summary>
        private string AdjustTextToWidth(ref string text, float width)
        {
            int fits = TextPaint.BreakText(text, true, width, null);
            text = text.Remove(fits - 3);
            text = text + "...";
            return text;
        }
    }
}
